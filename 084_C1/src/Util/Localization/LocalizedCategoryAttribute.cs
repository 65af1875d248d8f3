/*
 * Category attribute whose displayed text is looked up through ControlLocalizer.GetCategory, with
 * the category given to the constructor as the key.
 */
namespace C1.Util.Localization
{
	using System;
	using System.Resources;
	using System.ComponentModel;

	#region ** class LocalizedCategoryAttribute
	[AttributeUsage(AttributeTargets.All)]
	internal class LocalizedCategoryAttribute : CategoryAttribute
	{
		public LocalizedCategoryAttribute(string category)
			: base(category)
		{
		}

		protected override string GetLocalizedString(string value)
		{
			string locString = ControlLocalizer.GetCategory(value);
			// GetCategory returns null when there is no entry, so the untranslated category is
			// shown.
			if (locString == null)
			{
				return value;
			}
			return locString;
		}
	}
	#endregion // class LocalizedCategoryAttribute
}
