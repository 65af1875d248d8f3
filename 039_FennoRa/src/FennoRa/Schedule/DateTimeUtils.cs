/*
 * Date and week helpers for the schedule. They resolve the culture an element displays in, put a
 * Gregorian calendar on it, and map DayOfWeek to WeekDaysEnum. They also rotate the week so a
 * chosen first day comes first. GetFirstWeekDate builds on GetOrderedWeekDays to find the start of
 * the week that contains a date.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;
using C1.C1Schedule;

namespace FennoRa.Schedule
{
    internal class DateTimeUtils
    {
        /// <summary>
        /// Fixed reference order that GetOrderedWeekDays rotates; a day's index here is its offset
        /// from Monday.
        /// </summary>
        public static readonly DayOfWeek[] MondayBasedDaysOfWeek = new DayOfWeek[]
        {
            DayOfWeek.Monday,
            DayOfWeek.Tuesday,
            DayOfWeek.Wednesday,
            DayOfWeek.Thursday,
            DayOfWeek.Friday,
            DayOfWeek.Saturday,
            DayOfWeek.Sunday
        };

        public static DateTimeFormatInfo GetCurrentDateTimeFormat()
        {
            return GetGregorianCulture(CultureInfo.CurrentCulture).DateTimeFormat;
        }
        public static DateTimeFormatInfo GetCurrentDateTimeFormat(FrameworkElement element)
        {
            return GetGregorianCulture( GetCulture(element)).DateTimeFormat;
        }

        internal static XmlLanguage GetLanguage(FrameworkElement element)
        {
            return element.GetValue(FrameworkElement.LanguageProperty) as XmlLanguage;
        }
        internal static CultureInfo GetCulture(FrameworkElement element)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // A null element, or one whose Language is not an XmlLanguage, yields the current
            // culture.
            if (element != null)
            {
                XmlLanguage language = DateTimeUtils.GetLanguage(element);
                if (language != null)
                {
                    try
                    {
                        // Falls back to "en-us" only when the constructor throws
                        // InvalidOperationException or ArgumentException; other exceptions propagate.
                        culture = new CultureInfo(language.IetfLanguageTag);
                    }
                    catch (InvalidOperationException)
                    {
                        culture = new CultureInfo("en-us");
                    }
                    catch (ArgumentException)
                    {
                        culture = new CultureInfo("en-us");
                    }
                }
            }
            return culture;
        }
        public static CultureInfo GetGregorianCulture(CultureInfo culture)
        {
            // Cultures whose default calendar is already Gregorian are returned unchanged, not
            // copied.
            if (culture.Calendar is GregorianCalendar)
                return culture;

            GregorianCalendar inner = null;
            // Keeps the last Gregorian optional calendar seen, but stops at the first one of the
            // Localized type, so a localized variant wins when present.
            foreach (Calendar cal in culture.OptionalCalendars)
            {
                if (cal is GregorianCalendar)
                {
                    inner = cal as GregorianCalendar;
                    if (inner.CalendarType == GregorianCalendarTypes.Localized)
                        break;
                }
            }
            // A new CultureInfo is built so its DateTimeFormat can take a different calendar;
            // without any Gregorian optional calendar, the invariant culture is paired with a new
            // GregorianCalendar.
            CultureInfo gregorian = inner == null ?
                new CultureInfo(CultureInfo.InvariantCulture.Name) :
                new CultureInfo(culture.Name);
            DateTimeFormatInfo dti = gregorian.DateTimeFormat;
            dti.Calendar = (Calendar)(inner ?? new GregorianCalendar());

            return gregorian;
        }
        internal static WeekDaysEnum ToWeekDaysEnum(DayOfWeek weekDay)
        {
            switch (weekDay)
            {
                case DayOfWeek.Monday:      return WeekDaysEnum.Monday;
                case DayOfWeek.Tuesday:     return WeekDaysEnum.Tuesday;
                case DayOfWeek.Wednesday:   return WeekDaysEnum.Wednesday;
                case DayOfWeek.Thursday:    return WeekDaysEnum.Thursday;
                case DayOfWeek.Friday:      return WeekDaysEnum.Friday;
                case DayOfWeek.Saturday:    return WeekDaysEnum.Saturday;
                // Any value other than Monday through Saturday maps to Sunday.
                default:                    return WeekDaysEnum.Sunday;
            }
        }

        public static DayOfWeek[] GetOrderedWeekDays(CultureInfo culture)
        {
            return GetOrderedWeekDays(culture.DateTimeFormat.FirstDayOfWeek);
        }
        public static DayOfWeek[] GetOrderedWeekDays(DayOfWeek firstDayOfWeek)
        {
            DayOfWeek[] days = new DayOfWeek[7];

            // Example with Sunday first: shift is 6, so index 0 reads (0+6)%7 = 6, Sunday, and
            // index 1 reads 7%7 = 0, Monday.
            int shift = Array.IndexOf(MondayBasedDaysOfWeek, firstDayOfWeek);
            for (int dayIdx = 0; dayIdx < 7; ++dayIdx)
            {
                int newDayIdx = (dayIdx + shift) % 7;
                days[dayIdx] = MondayBasedDaysOfWeek[newDayIdx];
            }

            return days;
        }
        public static DateTime GetFirstWeekDate(DateTime forDate, DayOfWeek firstDayOfWeek)
        {
            DayOfWeek[] weekDays = DateTimeUtils.GetOrderedWeekDays(firstDayOfWeek);
            // shift is how many days forDate lies after the week's first day; e.g. with Monday
            // first, a Wednesday gives 2, so two days back and .Date give Monday at midnight.
            int shift = Array.IndexOf(weekDays, forDate.DayOfWeek);
            // DateTime.MinValue is returned as is, since stepping back from it could leave the
            // DateTime range and throw.
            if (forDate == DateTime.MinValue)
                return forDate;
            return (forDate - TimeSpan.FromDays(shift)).Date;
        }
    }
}
