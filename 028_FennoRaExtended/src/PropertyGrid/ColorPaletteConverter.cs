/*
 * Binding converter that turns a bound ColorPalette into the editor's own list item with the same
 * theme name, so the combo box can select it; edits pass back unchanged.
 */
using System;
using System.Windows.Data;
using System.Reflection;
using System.Globalization;

namespace FennoRa.Extended.PropertyGrid
{
	internal class ColorPaletteConverter : IValueConverter
	{
		Type _enumType;
		ColorPaletteEditor _colorPaletteEditor;

		public ColorPaletteConverter(ColorPaletteEditor colorPaletteEditor)
		{
			// Reads the editor's selected group, so the group must already hold at least one
			// property when this runs.
			_enumType = colorPaletteEditor._selectedGroup.Properties[0].PropertyInfo.PropertyType.GetNonNullableType();
			_colorPaletteEditor = colorPaletteEditor;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var paletteId = value as ColorPalette;
			if (paletteId == null) return null;
			// Input that is not a ColorPalette, or a theme name with no listed palette, gives
			// null.
			return _colorPaletteEditor.FindPalette(paletteId.ThemeName);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}
	}
}
