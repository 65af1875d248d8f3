using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace FennoRa.Schedule
{

    /// <summary>
    /// Changes sign of a numeric values to opposite.
    /// </summary>
    public class ChangeSignConverter : IValueConverter
    {

        #region IValueConverter Members

        /// <summary>
        /// Changes sign of a numeric value to opposite.
        /// </summary>
        /// <param name="value">Source value.</param>
        /// <param name="targetType">Target type. Usually ignored.</param>
        /// <param name="parameter">Converter parameter. Usually ignored.</param>
        /// <param name="culture">Culture to be used during value conversion.</param>
        /// <returns>The result of the conversion.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return GetConverted(value);
        }

        /// <summary>
        /// Changes sign of a numeric value to opposite.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="sourceType">Source type.</param>
        /// <param name="parameter">Converter parameter. Usually ignored.</param>
        /// <param name="culture">Culture to be used during value conversion.</param>
        /// <returns>The result of the conversion.</returns>
        public object ConvertBack(object value, Type sourceType, object parameter, CultureInfo culture)
        {
            return GetConverted(value);
        }

        /// <summary>
        /// Types not listed, such as byte, pass through unchanged; null stays null.
        /// </summary>
        private static object GetConverted(object val)
        {
            if (val == null)
                return null;

            if (val is float)
                return -((float)val);

            if (val is double)
                return -((double)val);

            // Unary minus promotes short to int, so the result is boxed as int, not short.
            if (val is short)
                return -((short)val);

            if (val is int)
                return -((int)val);

            // Negating long.MinValue overflows and yields long.MinValue again in an unchecked
            // context.
            if (val is long)
                return -((long)val);

            if (val is ushort)
                return -((ushort)val);

            // Unary minus promotes uint to long, so 5u becomes -5L.
            if (val is uint)
                return -((uint)val);

            if (val is decimal)
                return -((decimal)val);

            return val;
        }
        #endregion
        /// <summary>
        /// Gets an instance of the ChangeSignConverter class.
        /// </summary>
        public static readonly ChangeSignConverter Default = new ChangeSignConverter();
    }
}
