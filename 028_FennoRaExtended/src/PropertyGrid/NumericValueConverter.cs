using System;
using System.Globalization;
using System.Windows.Data;

namespace FennoRa.Extended.PropertyGrid
{
    /// <summary>
    /// Converts between a numeric property of any type and the double value of the numeric box in
    /// <see cref="NumericEditor"/>. NaN in the box stands for null (an empty nullable value).
    /// </summary>
    internal class NumericValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Source -> Target: the property's value as a double.
            if (value == null)
                return double.NaN;
            return System.Convert.ToDouble(value, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Target -> Source: the box's double in the property's type. A value that the type
            // cannot hold (NaN for an integer) throws, and the binding shows it as an error.
            var type = Nullable.GetUnderlyingType(targetType);
            if (value == null || (type != null && value is double && double.IsNaN((double)value)))
                return null;
            return System.Convert.ChangeType(value, type ?? targetType, culture);
        }
    }
}
