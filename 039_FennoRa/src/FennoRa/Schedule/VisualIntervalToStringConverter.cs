/*
 * Formats an interval's start time as text in the interval's culture, with the format chosen by
 * the converter parameter. A few known names select the matching header format from the scheduler.
 * An empty parameter selects the culture's short date pattern, and any other string is used as the
 * format itself. Without an interval or a scheduler it returns an empty string.
 */
using C1.C1Schedule;
using System;
using System.Windows.Data;


namespace FennoRa.Schedule
{
    /// <summary>
    /// Represents a class to convert a start time of an interval to a string.
    /// </summary>
    public class VisualIntervalToStringConverter : IValueConverter
    {
        // Methods
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            var interval = value as VisualInterval;
            if ( interval != null )
            {
                var scheduler = interval.Scheduler;
                if ( scheduler != null )
                {
                    string format;
                    // The parameter is cast rather than converted, so a non-string parameter
                    // throws InvalidCastException, while a null parameter reaches the default
                    // branch.
                    switch ( ( (string)(parameter) ) )
                    {
                        case "DayViewDayHeaderFormat":
                            format = scheduler.DayViewDayHeaderFormat;
                            break;
                        case "WeekViewDayHeaderFormat":
                            format = scheduler.WeekViewDayHeaderFormat;
                            break;
                        case "MonthViewDayHeaderMonthFormat":
                            format = scheduler.MonthViewDayHeaderMonthFormat;
                            break;
                        case "MonthViewDayHeaderDayFormat":
                            format = scheduler.MonthViewDayHeaderDayFormat;
                            break;
                        case "MonthViewHeaderFormat":
                            format = scheduler.MonthViewHeaderFormat;
                            break;

                        default:
                            // For example, a parameter of HH:mm formats a 14:05 start as 14:05,
                            // while a null or empty parameter gives the short date pattern.
                            format = string.IsNullOrEmpty( (string)parameter ) ? interval.Culture.DateTimeFormat.ShortDatePattern : (string)parameter;
                            break;
                    }

                    return interval.StartTime.ToString( format, interval.Culture );
                }
            }
            return string.Empty;
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            return "";
        }

        public static readonly VisualIntervalToStringConverter Default = new VisualIntervalToStringConverter();
    }
}
