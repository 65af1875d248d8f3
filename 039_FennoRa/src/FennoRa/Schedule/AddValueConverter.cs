using System;
using System.Windows.Data;
using System.Globalization;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Adds integer delta to a number.
    /// </summary>
    public abstract class AddValueConverter : IValueConverter
    {
        /// <summary>
        /// Overwritten by every constructor; the initializer value is never observed.
        /// </summary>
        private int _delta = 1;

        /// <summary>
        /// Creates a new instance of <see cref="AddValueConverter"/> that adds specified value.
        /// </summary>
        /// <param name="delta">Value to add.</param>
        protected AddValueConverter(int delta)
        {
            _delta = delta;
        }

        #region IValueConverter interface
        /// <summary>
        /// Adds the delta to the value.
        /// </summary>
        /// <param name="value">Source value.</param>
        /// <param name="targetType">Target type. Usually ignored.</param>
        /// <param name="parameter">Converter parameter. Usually ignored.</param>
        /// <param name="culture">Culture to be used during value conversion.</param>
        /// <returns>The result of the conversion.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-convertible values pass through unchanged rather than failing the binding.
            return ConvertValue(value, _delta, culture);
        }
        /// <summary>
        /// Subtracts the delta from the value.
        /// </summary>
        /// <param name="value">Source value.</param>
        /// <param name="targetType">Target type. Usually ignored.</param>
        /// <param name="parameter">Converter parameter. Usually ignored.</param>
        /// <param name="culture">Culture to be used during value conversion.</param>
        /// <returns>The result of the conversion.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack subtracts the same delta, so the pair round-trips: 5 becomes 6 and back
            // to 5.
            return ConvertValue(value, -_delta, culture);
        }
        #endregion
        #region utility methods
        private static object ConvertValue(object value, int delta, CultureInfo culture)
        {
            IConvertible convertible = value as IConvertible;
            if (convertible != null)
                return convertible.ToInt32(culture) + delta;
            return value;
        }
        #endregion
    }

    /// <summary>
    /// Converter to increment a number.
    /// </summary>
    public class IncrementConverter : AddValueConverter
    {
        /// <summary>
        /// Creates a new instance of <see cref="IncrementConverter"/>.
        /// </summary>
        public IncrementConverter() : base(1) { }

        /// <summary>
        /// Gets a default value of the <see cref="IncrementConverter"/> class.
        /// </summary>
        public static readonly IncrementConverter Default = new IncrementConverter();
    }

    /// <summary>
    /// Converter to decrement a number.
    /// </summary>
    public class DecrementConverter : AddValueConverter
    {
        /// <summary>
        /// Creates a new instance of the <see cref="DecrementConverter"/>.
        /// </summary>
        public DecrementConverter() : base(-1) { }

        /// <summary>
        /// Gets a default value of the <see cref="DecrementConverter"/> class.
        /// </summary>
        public static readonly DecrementConverter Default = new DecrementConverter();
    }
}
