/*
 * Converts between an enum property and the names that EnumEditor lists: a source value becomes
 * the listed name, and a selected name is parsed back to the enum.
 */
using System;
using System.Reflection;
using System.Windows.Data;

namespace FennoRa.Extended.PropertyGrid
{
	internal class EnumValueConverter : IValueConverter
	{
		Type _enumType;
		EnumEditor _enumEditor;

		public EnumValueConverter(EnumEditor enumEditor)
		{
			_enumType = enumEditor._selectedGroup.Properties[0].PropertyInfo.PropertyType.GetNonNullableType();
			_enumEditor = enumEditor;
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Source -> Target
			// When the value of object changed
			if (value == null) return null;

			// Matching is done by string, so a value whose ToString is "Italic" selects the item
			// "Italic"; a value with no listed name gives null.
			var index = _enumEditor.Items.IndexOf(value.ToString());
			if (index < 0)
				return null;
			else
				return _enumEditor.Items[index];
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Target -> Source
			// When the selected item changed
			try
			{
				// Parsing ignores case. The blank item listed for nullable enums, or a non-string
				// item, fails to parse and returns null.
				return Enum.Parse(_enumType, value as string, true);
			}
			catch
			{
				return null;
			}
		}
	}
}
