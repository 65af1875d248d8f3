using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Changes signs of a Thickness values to opposite.
    /// </summary>
    public class ChangeThicknessSignConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Changes signs of a Thickness value to opposite.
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
        /// Changes signs of a Thickness value to opposite.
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

        private static object GetConverted(object val)
        {
            if (val is Thickness)
            {
                Thickness th = (Thickness)val;
                // Every side is negated, so margin 4,2,4,2 becomes -4,-2,-4,-2.
                return new Thickness(-th.Left, -th.Top, -th.Right, -th.Bottom);
            }
            // Non-Thickness input leaves the target unchanged instead of writing a wrong-typed
            // value.
            return BindingUtils.DoNothing;
        }
        #endregion
        /// <summary>
        /// Gets an instance of the ChangeThicknessSignConverter class.
        /// </summary>
        public static readonly ChangeThicknessSignConverter Default = new ChangeThicknessSignConverter();
    }
}
