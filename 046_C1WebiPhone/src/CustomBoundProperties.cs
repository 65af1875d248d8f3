/*
 * Supplies designer attributes whose description and category text come from the assembly's
 * embedded resource strings, plus two HtmlLink subclasses and a string-to-HorizontalAlign type
 * converter. Both attributes ask LocalizationHelper, which builds one shared resource loader on
 * first use and returns null for keys it cannot find, so each attribute falls back to its own
 * default or the raw key.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

[AttributeUsageAttribute(AttributeTargets.All)]
internal class LocalizedDescriptionAttribute : DescriptionAttribute
{
	/// <summary>
	/// Key looked up on every read of Description, so the text follows the loader's current
	/// culture.
	/// </summary>
	private readonly string _ResKey;
	private readonly string _Default;
	public LocalizedDescriptionAttribute(string ResKey)
	{
		_ResKey = ResKey;
		// Seeding DescriptionValue with the key makes base.Description return the key itself when
		// no resource string exists.
		this.DescriptionValue = ResKey;
	}

	public LocalizedDescriptionAttribute(string resKey, string defaultResult)
	{
		_ResKey = resKey;
		this.DescriptionValue = resKey;
		// Optional second fallback, used before the raw key when the resource lookup returns null.
		this._Default = defaultResult;
	}

	public override string Description
	{
		get
		{
			// Lookup order is resource string, then explicit default, then the key; e.g. a missing
			// key with default "Width" yields "Width".
			string stringTable = LocalizationHelper.GetString2(_ResKey);
			if (stringTable != null)
				return stringTable;

			if (_Default != null)
				return _Default;

			return base.Description;
		}
	}
}

[AttributeUsageAttribute(AttributeTargets.All)]
internal class LocalizedCategoryAttribute : CategoryAttribute
{

	public LocalizedCategoryAttribute(string category)
		: base(category)
	{
	}

	/// <summary>
	/// CategoryAttribute calls this to translate its category name; an unknown name is returned
	/// unchanged so the category still shows.
	/// </summary>
	protected override string GetLocalizedString(string value)
	{
		string stringTable = LocalizationHelper.GetString2(value);

		if (stringTable != null)
			return stringTable;
		else
			return value;
	}
}

internal class LocalizationHelper
{
	/// <summary>
	/// Static and shared by every caller; it stays null until C1BaseLoader is first read.
	/// </summary>
	private static C1.Web.iPhone.Localization.C1ResourceLoader _loader;

	internal static string GetString2(string Key)
	{
		return C1BaseLoader.GetString(Key);
	}
	internal static string GetStringForCulture(string Key, System.Globalization.CultureInfo culture)
	{
		return C1BaseLoader.GetString(Key, culture);
	}

	private static C1.Web.iPhone.Localization.C1ResourceLoader C1BaseLoader
	{
		get
		{
			if (_loader == null)
			{
				_loader = new C1.Web.iPhone.Localization.C1ResourceLoader("C1.Web.iPhone.Localization.Resources.C1iPhone",
					 System.Reflection.Assembly.GetExecutingAssembly());
			}
			return _loader;
		}
	}
}

internal class ThemedStyleLink : HtmlLink
{
	internal string StyleName;
}

internal class ControlStyleLink : HtmlLink
{
	internal ControlStyleLink()
	{
	}
}

class HorizontalAlignConverter : TypeConverter
{
	public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
	{
		if (sourceType == typeof(string))
		{
			return true;
		}
		return base.CanConvertFrom(context, sourceType);
	}

	/// <summary>
	/// Matching is case-insensitive, so "center" or "CENTER" both give HorizontalAlign.Center; any
	/// other string or a non-string value goes to the base TypeConverter.
	/// </summary>
	public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
	{
		if (value is string)
		{
			string str = (string)value;
			if (str.Equals("Center", StringComparison.InvariantCultureIgnoreCase))
			{
				return HorizontalAlign.Center;
			}
			if (str.Equals("Justify", StringComparison.InvariantCultureIgnoreCase))
			{
				return HorizontalAlign.Justify;
			}
			if (str.Equals("Left", StringComparison.InvariantCultureIgnoreCase))
			{
				return HorizontalAlign.Left;
			}
			if (str.Equals("NotSet", StringComparison.InvariantCultureIgnoreCase))
			{
				return HorizontalAlign.NotSet;
			}
			if (str.Equals("Right", StringComparison.InvariantCultureIgnoreCase))
			{
				return HorizontalAlign.Right;
			}
		}
		return base.ConvertFrom(context, culture, value);
	}
}
