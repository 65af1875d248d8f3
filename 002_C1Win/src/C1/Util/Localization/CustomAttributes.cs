using System;
using System.ComponentModel;
namespace C1.Util.Localization
{
	/// <summary>
	/// Description attribute that supports localization.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)] 
	internal class C1DescriptionAttribute : DescriptionAttribute
	{
		private string _key;
		public C1DescriptionAttribute(string key)
		{
			_key = key;
			// The key is stored as the description so that a lookup miss in the Description getter
			// still returns the key text.
			DescriptionValue = key; // don't delay this look up, because we don't have our table at the moment
		}

		public C1DescriptionAttribute(string key, string description)
		{
			_key = key;
			DescriptionValue = description;
		}

		public override string Description
		{
			get
			{
				// _key doubles as the "not yet looked up" flag; once cleared, later reads return
				// the cached text without touching the localizer.
				if (_key!=null)
				{
					string s = C1Localizer.GetStringDescription(_key);
					if (s != null)
					{
						DescriptionValue = s;
					}
					// ensure that we only look this up once per attribute instance
					_key = null;
				}
				return base.Description;
			}
		}
	}

	/// <summary>
	/// Category attribute that supports localization.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)] 
	internal class C1CategoryAttribute : CategoryAttribute
	{
		private string _value;

		public C1CategoryAttribute(string name) : base(name)
		{
		}

		protected override string GetLocalizedString(string value)
		{
			// A non-null _value means this instance has already resolved its category, so the
			// table is consulted at most once.
			if (_value!=null)
			{
				return _value;
			}
			
			_value = C1Localizer.GetStringCategory(value);
			// Falls back to the unlocalized name when the table has no entry, which also makes a
			// second call skip the lookup.
			if (_value==null) 
			{
				_value = value;
			}
			return _value;
		}
	}
}
