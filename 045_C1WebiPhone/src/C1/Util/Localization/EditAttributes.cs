/*
 * Supplies designer description and category attributes whose text is looked up through
 * C1Localizer by key, falling back to the key or the given text when the lookup returns null.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI;


namespace C1.Util.Localization
{
	[AttributeUsage (AttributeTargets.All)]
	internal class C1DescriptionAttribute : System.ComponentModel.DescriptionAttribute
	{
		private string _key;

		public C1DescriptionAttribute(String key) 
			: base(key)
		{           
			this._key = key;
		}

		public C1DescriptionAttribute(String key, String description)
		{
			this._key = key;
			base.DescriptionValue = description;
		}

		public override String Description 
		{
			get 
			{
				// The lookup runs only once per attribute instance: clearing _key afterwards makes
				// later reads return the stored DescriptionValue, even when the lookup found
				// nothing.
				if (_key != null)
				{
					String description = C1Localizer.GetStringDescription (_key);
					if (description != null)
					{
						DescriptionValue = description;
					}
					_key = null;
				}

				return base.Description;
			}
		}
	}

	[AttributeUsage (AttributeTargets.All)]
	internal class C1CategoryAttribute : System.ComponentModel.CategoryAttribute
	{
		public C1CategoryAttribute(String name)
			: base (name)
		{}

		protected override String GetLocalizedString (String value)
		{
			String name = C1Localizer.GetStringCategory (value);
			return name != null ? name : value;
		}
	}
}
