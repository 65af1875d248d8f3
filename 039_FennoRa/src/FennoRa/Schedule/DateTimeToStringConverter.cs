using System;
using System.Windows.Data;
using System.Globalization;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Convert a DateTime to the string value.
    /// </summary>
    public class DateTimeToStringConverter : IValueConverter
    {
        /// <summary>
        /// Create a new instance of the DateTimeToStringConverter class.
        /// </summary>
        public DateTimeToStringConverter()
        { }

        #region IValueConverter Members
        /// <summary>
        /// Converts a DateTime into a string.
        /// </summary>
        /// <param name="value">Source value.</param>
        /// <param name="targetType">Target type. Usually ignored.</param>
        /// <param name="parameter">Converter parameter. Usually ignored.</param>
        /// <param name="culture">Culture to be used during value conversion.</param>
        /// <returns>The result of the conversion.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-DateTime input, including null, shows as empty text.
            if ((value is DateTime) == false)
                return "";

            DateTime dt = (DateTime)value;
            string toStringParam = parameter as string;
            if (DataValueUtils.EmptyOrSpaceString(toStringParam))
                return dt.ToString(culture);
            return dt.ToString(toStringParam, culture);
        }
        /// <summary>
        /// Converts a string into a DateTime.
        /// </summary>
        /// <param name="value">Source value.</param>
        /// <param name="targetType">Target type. Usually ignored.</param>
        /// <param name="parameter">Converter parameter. Usually ignored.</param>
        /// <param name="culture">Culture to be used during value conversion.</param>
        /// <returns>The result of the conversion.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string parseParam = parameter as string;
            DateTime result;
            // Unparsable text leaves the source untouched instead of raising a binding error.
            if (DataValueUtils.EmptyOrSpaceString(parseParam))
            {
                if (DateTime.TryParse(value as string, culture, System.Globalization.DateTimeStyles.AllowWhiteSpaces | System.Globalization.DateTimeStyles.AllowWhiteSpaces, out result) == false)
                    return BindingUtils.DoNothing;
                return result;
            }

            // When a parameter is given, the text must match that exact format.
            if (DateTime.TryParseExact(value as string, parseParam, culture, System.Globalization.DateTimeStyles.AllowWhiteSpaces | System.Globalization.DateTimeStyles.AllowWhiteSpaces, out result) == false)
                return BindingUtils.DoNothing;
            return result;
        }
        #endregion

        /// <summary>
        /// Gets an instance of the DateTimeToStringConverter class.
        /// </summary>
        public static readonly DateTimeToStringConverter Default = new DateTimeToStringConverter();
    }
}
