/*
 * Description attribute that looks up its text through ControlLocalizer.GetDescription the first
 * time Description is read, and keeps the stored text when no translation exists.
 */
namespace C1.Util.Localization
{
	using System;
	using System.Resources;
	using System.ComponentModel;

	#region ** class LocalizedDescriptionAttribute
	[AttributeUsage(AttributeTargets.All)]
	internal class LocalizedDescriptionAttribute : DescriptionAttribute
	{
		#region ** fields
		private string _locString = null;
		#endregion

		public LocalizedDescriptionAttribute(string description)
			: base(description)
		{
			_locString = description;			
			this.DescriptionValue = description;
		}

		/// <summary>
		/// Here the lookup key and the text shown without a translation can differ; the
		/// one-argument constructor uses the description for both.
		/// </summary>
		public LocalizedDescriptionAttribute(string resourceCultureInvariantKey, string englishText)
			: base()
		{
			_locString = resourceCultureInvariantKey;
			this.DescriptionValue = englishText;
		}

		public override string Description
		{
			get
			{
				if (_locString != null)
				{
					// then try get localized version
					string locValue = ControlLocalizer.GetDescription(_locString);
					if (locValue != null)
					{
						DescriptionValue = locValue;
					}
					// Clearing the key makes the lookup run only once; later reads return whatever
					// DescriptionValue holds at that point.
					_locString = null; // save resources
				}

				return base.Description; 
			}
		}
	}
	#endregion // class LocalizedDescriptionAttribute
}
