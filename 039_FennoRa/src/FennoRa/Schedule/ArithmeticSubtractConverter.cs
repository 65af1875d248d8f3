using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Substracts arithmetically parameter value from converted value.
    /// </summary>
    public class ArithmeticSubtractConverter : IValueConverter
    {
        /// <summary>
        /// Substracts arithmetically parameter value from converted value.
        /// </summary>
        /// <param name="value">Source value.</param>
        /// <param name="targetType">Target type. Usually ignored.</param>
        /// <param name="parameter">Converter parameter. Usually ignored.</param>
        /// <param name="culture">Culture to be used during value conversion.</param>
        /// <returns>The result of the conversion.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // NaN marks an operand that could not be read; any missing side gives NaN.
            double left = double.NaN,
                   right = double.NaN;

            IConvertible convertible = value as IConvertible;
            if (convertible != null)
                left = convertible.ToDouble(CultureInfo.InvariantCulture);
            
            convertible = parameter as IConvertible;
            if (convertible != null)
                right = convertible.ToDouble(CultureInfo.InvariantCulture);

            if (double.IsNaN(left) == false && double.IsNaN(right) == false)
            {
                // Never produces a negative or zero result from subtraction: 10 minus 4 gives 6,
                // but 3 minus 4 returns 3 unchanged.
                if (left > right)
                    return left - right;
                else
                    return left;
            }
            return double.NaN;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Gets an instance of the ArithmeticSubtractConverter class.
        /// </summary>
        public static readonly ArithmeticSubtractConverter Default = new ArithmeticSubtractConverter();
    }
}
