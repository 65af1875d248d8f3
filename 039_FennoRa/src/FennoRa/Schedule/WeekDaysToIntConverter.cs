/*
 * Reduces a WeekDaysEnum value to a single selectable entry. The three group values pass through,
 * and any other combination collapses to the first day it contains, checked Monday to Sunday.
 * ConvertBack turns a boxed int into WeekDaysEnum and returns other values unchanged.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Converter to use when we need to convert
    /// WeekDaysEnum values into integer values and back
    /// </summary>
    public class WeekDaysToIntConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a WeekDaysEnum; another type makes this cast throw.
            C1.C1Schedule.WeekDaysEnum selWeek = (C1.C1Schedule.WeekDaysEnum)value;
            switch (selWeek)
            {
                // Only an exact match of one of these group values is returned whole instead of
                // being reduced to a day.
                case C1.C1Schedule.WeekDaysEnum.EveryDay:
                case C1.C1Schedule.WeekDaysEnum.WorkDays:
                case C1.C1Schedule.WeekDaysEnum.WeekendDays:
                    return selWeek;
                default:
                    // Example: Tuesday | Thursday fails the Monday test and matches Tuesday, so
                    // Tuesday is returned; a value with none of the seven day bits gives None.
                    if ((selWeek & C1.C1Schedule.WeekDaysEnum.Monday) != 0)
                        return C1.C1Schedule.WeekDaysEnum.Monday;
                    else if ((selWeek & C1.C1Schedule.WeekDaysEnum.Tuesday) != 0)
                        return C1.C1Schedule.WeekDaysEnum.Tuesday;
                    else if ((selWeek & C1.C1Schedule.WeekDaysEnum.Wednesday) != 0)
                        return C1.C1Schedule.WeekDaysEnum.Wednesday;
                    else if ((selWeek & C1.C1Schedule.WeekDaysEnum.Thursday) != 0)
                        return C1.C1Schedule.WeekDaysEnum.Thursday;
                    else if ((selWeek & C1.C1Schedule.WeekDaysEnum.Friday) != 0)
                        return C1.C1Schedule.WeekDaysEnum.Friday;
                    else if ((selWeek & C1.C1Schedule.WeekDaysEnum.Saturday) != 0)
                        return C1.C1Schedule.WeekDaysEnum.Saturday;
                    else if ((selWeek & C1.C1Schedule.WeekDaysEnum.Sunday) != 0)
                        return C1.C1Schedule.WeekDaysEnum.Sunday;
                    else
                        return C1.C1Schedule.WeekDaysEnum.None;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed int is cast; strings and other types pass through as received.
            if (value is int)
                return (C1.C1Schedule.WeekDaysEnum)value;

            return value;
        }
        #endregion
        /// <summary>
        /// Default property of the WeekDaysToIntConverter class.
        /// </summary>
        public static readonly WeekDaysToIntConverter Default = new WeekDaysToIntConverter();
    }
}
