/*
 * Passes values through unchanged when converting. When converting back to a Nullable type, it
 * turns an empty string into null, so a cleared cell can hold null.
 */
using System;
using System.Windows.Data;

namespace FennoRa.FlexGrid
{
    /// <summary>
    /// Represents the class that supports empty string as null value for unconvertable value types
    /// </summary>
    internal class ValueTypeConverter: IValueConverter
    {
        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != null && targetType.IsGenericType && 
                targetType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                string s = value as string;
                // Only the empty string maps to null; whitespace or other text passes through
                // unchanged.
                if (s == string.Empty)
                {
                    return null;
                }
            }
            return value;
        }

        #endregion
    }
}
