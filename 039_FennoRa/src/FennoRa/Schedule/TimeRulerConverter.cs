using System;
using System.Globalization;
using System.Windows.Data;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Converts time rulers (hours and minutes) for column header of <see cref="Views.C1SchedulerDayView"/> and <see cref="Views.C1SchedulerWeekView"/> 
    /// into the appropriate format.
    /// </summary>
    public class TimeRulerConverter : IValueConverter
    {
        /// <summary>
        /// Gets the static instance of this converter.
        /// </summary>
        public static readonly TimeRulerConverter Default = new TimeRulerConverter();

#region System.Windows.IValueConverter Members

        /// <summary>
        /// Converts a <see cref="DateTimeInfo"/> value to the format Hours and Minutes.
        /// </summary>
        /// <param name="value">A <see cref="DateTimeInfo"/> object.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The converter parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>String that represent Hours and Minutes.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = "";

            // Null or unset input gives an empty string.
            if (value == null || value == System.Windows.DependencyProperty.UnsetValue)
                return result;

            DateTimeInfo dti = value as DateTimeInfo;
            if (dti != null)
            {
                // Culture is taken from the helper, not the converter's culture argument. The
                // designator is lowercased, so 13:00 gives "pm" in a culture whose designator is
                // "PM".
                result = dti.BaseDateTime.ToString(
                    "tt", dti.CalendarHelper.Culture).ToLower();
                // An empty result means the culture has no AM/PM designator, and the empty string
                // is returned.
                if (!string.IsNullOrEmpty(result))
                {
                    // With parameter "tt" the designator is returned for every hour. Otherwise it
                    // is kept only at midnight and noon, and other hours show "00". For example,
                    // 12:00 gives "pm" and 15:00 gives "00".
                    if (parameter == null || !parameter.ToString().Equals(
                        "tt", StringComparison.OrdinalIgnoreCase))
                    {
                        if (dti.BaseDateTime.Hour != 0 && dti.BaseDateTime.Hour != 12)
                            result = "00";
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// This method will be not implemented.
        /// </summary>
        /// <param name="value">N/A.</param>
        /// <param name="targetType">N/A.</param>
        /// <param name="parameter">N/A.</param>
        /// <param name="culture">N/A.</param>
        /// <returns>N/A.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
