using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FennoRa.Extended.PropertyGrid
{
    /// <summary>
    /// Converts between a <see cref="Thickness"/> property and the text of
    /// <see cref="StringEditor"/> ("1,2,3,4", or one number for all four sides).
    /// </summary>
    internal class ThicknessConverter : IValueConverter
    {
        private static readonly System.Windows.ThicknessConverter _converter = new System.Windows.ThicknessConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? string.Empty : _converter.ConvertToString(null, culture, value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return _converter.ConvertFromString(null, culture, value as string ?? string.Empty);
        }
    }
}
