/*
 * Picks the background brush for an interval header by month parity. A VisualInterval in an
 * even-numbered month gets the configurable alternate brush. In an odd month it gets the converter
 * parameter or, failing that, the scheduler's alternating background. Default is a shared
 * instance, and each instance starts with the same static white brush.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;


namespace FennoRa.Schedule
{
    /// <summary>
    /// Represents a class to convert a background of an interval header to a brush.
    /// </summary>
    public class AlternateMonthBrushConverter : IValueConverter
    {
        public Brush AlternateMonthBrush
        {
            get { return _alternateMonthBrush; }
            set { _alternateMonthBrush = value; }
        }

        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            var interval = value as VisualInterval;
            if ( interval != null )
            {
                // Month runs 1 to 12: month 4 gives 0 and takes the alternate brush, while month 5
                // gives 1 and falls through to the next branches.
                if ( interval.StartTime.Month % 2 == 0 )
                {
                    return AlternateMonthBrush;
                }
                else if ( parameter != null )
                {
                    return parameter;
                }
                else if ( interval.Scheduler != null )
                {
                    return interval.Scheduler.AlternatingBackground;
                }
            }
            // Non-interval values, and odd months with neither a parameter nor a scheduler, fall
            // back to the parameter, which may be null.
            return parameter;
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            return "";
        }

        private static SolidColorBrush defaultAlternateBrush = new SolidColorBrush(Colors.White);

        public static readonly AlternateMonthBrushConverter Default = new AlternateMonthBrushConverter();

        private Brush _alternateMonthBrush = defaultAlternateBrush;
    }
}
