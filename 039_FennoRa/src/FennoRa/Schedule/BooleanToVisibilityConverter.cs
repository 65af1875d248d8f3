using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Converts boolean values into visibility and back.
    /// </summary>
    public class BooleanToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Create a new instance of the BooleanToVisibilityConverter class.
        /// </summary>
        public BooleanToVisibilityConverter()
        { }
        #region IValueConverter Members
        /// <summary>
        /// Converts boolean values into visibility states.
        /// </summary>
        /// <param name="value">Source value.</param>
        /// <param name="targetType">Target type. Usually ignored.</param>
        /// <param name="parameter">Converter parameter. Usually ignored.</param>
        /// <param name="culture">Culture to be used during value conversion.</param>
        /// <returns>The result of the conversion.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((value is bool) == false)
                return Visibility.Visible;

            // Any non-null parameter, of whatever value, inverts the mapping.
            if (parameter != null)
                value = !(bool)value;

            if ((bool)value == true)
                return Visibility.Visible;
            else
                return Visibility.Collapsed;
        }

        /// <summary>
        /// Converts visibility states into boolean values.
        /// </summary>
        /// <param name="value">Source value.</param>
        /// <param name="targetType">Target type. Usually ignored.</param>
        /// <param name="parameter">Converter parameter. Usually ignored.</param>
        /// <param name="culture">Culture to be used during value conversion.</param>
        /// <returns>The result of the conversion.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Inverse of Convert: Visible maps to true unless a parameter requested inversion.
            // Throws if value is not a Visibility.
            if ((Visibility)value == Visibility.Visible)
                return parameter == null;
            return parameter != null;
        }
        #endregion

        /// <summary>
        /// Gets an instance of the BooleanToVisibilityConverter class.
        /// </summary>
        public static readonly BooleanToVisibilityConverter Default = new BooleanToVisibilityConverter();
    }
}
