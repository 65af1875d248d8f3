/*
 * Produces a month-name label for an interval header, but only at a month boundary. When the
 * interval starts on the first day of a month or on its scheduler's first visible date, it returns
 * the full month name in the interval's culture. Every other case, including a missing interval or
 * scheduler, gives an empty string.
 */
using System;
using System.Windows.Data;


namespace FennoRa.Schedule
{
    public class MonthToStringConverter : IValueConverter
    {
        // Methods
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            var interval = value as VisualInterval;
            if ( interval != null )
            {
                DateTime date = interval.StartTime.Date;
                if ( interval.Scheduler != null )
                {
                    var dates = interval.Scheduler.VisibleDates;
                    if ( date.Day == 1 || ( dates.Count > 0 && date == dates[ 0 ].Date ) )
                    {
                        return date.ToString( "MMMM", interval.Culture );
                    }
                }
            }
            return string.Empty;
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            return "";
        }

        public static readonly MonthToStringConverter Default = new MonthToStringConverter();
    }
}
