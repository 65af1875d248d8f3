using System;
using C1.C1Schedule;
using System.ComponentModel;
using System.Windows;
using System.Globalization;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Represents formatting and week information defining a <see cref="DateTime"/> object.
    /// </summary>
    public class DateTimeInfo : INotifyPropertyChanged
    {
        #region events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        readonly DateTime _baseDateTime;
        readonly CalendarHelper _helper;

        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeInfo"/> class with the specified date and time, and specified <see cref="CalendarHelper"/> object.
        /// </summary>
        public DateTimeInfo(DateTime baseDateTime, CalendarHelper helper)
        {
            if (helper == null)
                throw new ArgumentNullException("helper");

            _baseDateTime = baseDateTime;
            _helper = helper;
        }

        /// <summary>
        /// Returns the base date.
        /// </summary>
        public DateTime BaseDateTime
        {
            get { return _baseDateTime; }
        }

        /// <summary>
        /// Returns the full name of the month corresponding to the base date.
        /// </summary>
        public string MonthFullName
        {
            get
            {
                // Uses the culture's own calendar month names, unlike
                // CalendarHelper.FullMonthNames, which uses the Gregorian variant.
                return _helper.Culture.DateTimeFormat.GetMonthName(_baseDateTime.Month);
            }
        }

        /// <summary>
        /// Gets the year in the corresponding date.
        /// </summary>
        /// <remarks>We remove seporators and month pattern. 
        /// We also replace some symbols to make it like: 
        /// c# format value: yyyy for 4 digit year, yy for 2-digit year.</remarks>
        public string Year
        {
            get
            {
                // Only the year part of the culture's year-month pattern is kept. "MMMM yyyy"
                // gives "yyyy". "yyyy/MM" gives "yyyy/", and the slash is then removed. Lowercase
                // "m" is not searched because it means minutes.
                string format = _helper.Culture.DateTimeFormat.YearMonthPattern;
                // Get Month position 
                int m = format.IndexOf("M");
                // get year position
                int y = format.IndexOf("y", StringComparison.OrdinalIgnoreCase);
                if (y >= 0)
                {
                    // Get Year part from pattern
                    if (m >= 0)
                    {
                        if (m < y)
                            // for cultures like it-IT, es-ES
                            format = format.Substring(y);
                        else
                            // for cultures like en-US, en-GB, de-DE
                            format = format.Substring(y, m - y);
                    }
                    // clean some symbols that differs with .net framework and .NET 2.0 Compact Framework
                    format = format.Replace(",", "");
                    format = format.Replace("/", "");
                    return _baseDateTime.ToString(format.Trim(), _helper.Culture);
                }

                // The pattern has no year part, so the plain year number is used.
                return _baseDateTime.Year.ToString(_helper.Culture);
            }
        }

        /// <summary>
        /// Returns the <see cref="CalendarHelper"/> object.
        /// </summary>
        public CalendarHelper CalendarHelper
        {
            get { return _helper; }
        }

        /// <summary>
        /// Gets the week of the year for the corresponding date.
        /// </summary>
        public int WeekOfYear
        {
            get
            {
                CultureInfo ci = _helper.Culture;
                // Uses the culture's week rule but the helper's WeekStart, not the culture's first
                // day of week.
                return ci.Calendar.GetWeekOfYear(_baseDateTime, ci.DateTimeFormat.CalendarWeekRule, _helper.WeekStart);
            }
        }

        /// <summary>
        /// Gets the week of the year for the corresponding date.
        /// </summary>
        public int WeekOfYearFullWeek
        {
            get
            {
                // Always uses the FirstFullWeek rule. Dates before the first full week get the
                // last week number of the previous year.
                return _helper.Culture.Calendar.GetWeekOfYear(_baseDateTime, CalendarWeekRule.FirstFullWeek, _helper.WeekStart);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the corresponding DateTime value is called a weekend day.
        /// </summary>
        public bool IsWeekend
        {
            get
            {
                // Anything Info does not count as a working day is reported as a weekend.
                return !_helper.Info.IsWorkingDay(_baseDateTime);
            }
        }
    }
}
