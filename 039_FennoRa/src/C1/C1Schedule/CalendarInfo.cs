/*
 * Holds the calendar settings a schedule works with: week start, working days and hours, time-slot
 * size, the allowed date range, holidays and working weekend days, display formats and how
 * DateTime values are stored. Setters compare with the current value and raise PropertyChanged
 * only on a real change, while the date-range setters and SetRange also raise SelectedDaysChanged.
 * Culture falls back from the instance CultureInfo to the shared static Culture, which WeekStart,
 * GetWeekOfYear and the default date format read. Internal helpers answer working-day,
 * working-hour and week-number questions and convert times, and CopyFrom clones another instance
 * and reports one blanket change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using FennoRa.Schedule.Resources;
using C1.Util.Localization;

namespace C1.C1Schedule
{
	/// <summary>
	/// Represents calendar-specific properties.
	/// </summary>
	public class CalendarInfo : INotifyPropertyChanged
	{
		/// <summary>
		/// Stores a DayOfWeek as int, or 7 to mean no explicit week start, in which case WeekStart
		/// follows the culture's FirstDayOfWeek.
		/// </summary>
		int weekStart;
		TimeSpan timeScale;
		WorkDays workDays;
		TimeSpan startDayTime;
		TimeSpan endDayTime;
		List<DateTime> holidays;
		List<DateTime> exceptions;
		string dateFormat;
		string timeFormat;
		DateTime firstDate;
		/// <summary>
		/// Set when FirstDate is assigned anything other than DateTime.MinValue;
		/// ShouldSerializeFirstDate reports it so only an explicitly chosen first date is
		/// serialized.
		/// </summary>
		bool firstDateChaged;
		DateTime lastDate;
		bool lastDateChaged;
		/// <summary>
		/// Exclusive end of the range: midnight of the day after lastDate, kept in step by
		/// SetLastDate.
		/// </summary>
		DateTime lastTime;
		DateTimeKind dateTimeKind;
		CultureInfo cultureInfo;
		static CultureInfo ci;

		/// <summary>
		/// Fired when the range of selected days was changed.
		/// </summary>
		[C1Description("CalendarInfo.SelectedDaysChanged", "Fired when the range of selected days was changed.")]
		public event EventHandler SelectedDaysChanged;

		void OnSelectedDaysChanged()
		{
			if(SelectedDaysChanged != null)
				SelectedDaysChanged(this, null);
		}

		/// <summary>
		/// Fired when the property of CalendarInfo object was changed.
		/// </summary>
		[C1Description("CalendarInfo.PropertyChanged", "Fired when the property of CalendarInfo object was changed.")]
		public event PropertyChangedEventHandler PropertyChanged;

		internal void OnPropertyChanged(string name)
		{
			if(PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Defaults: week start from the culture (sentinel 7), 30-minute slots, working hours 7:00
		/// to 19:00, and a range from one year before today to one year after; no events are raised
		/// here.
		/// </summary>
		internal CalendarInfo()
		{
			weekStart = 7;
			timeScale = TimeSpan.FromMinutes(30);
			workDays = new WorkDays(this);
			workDays.Add(DayOfWeek.Monday);
			// Builds Monday through Friday by adding the day after each previous one; the Saturday
			// check wraps to Sunday because DayOfWeek.Saturday + 1 is 7, which is not a defined
			// day.
			for(int i = 0; i < 4; i++)
			{
				if(workDays[i] == DayOfWeek.Saturday)
					workDays.Add(DayOfWeek.Sunday);
				else workDays.Add(workDays[i] + 1);
			}
			startDayTime = TimeSpan.FromHours(7);
			endDayTime = TimeSpan.FromHours(19);
			firstDate = DateTime.Today.AddYears(-1);
			SetLastDate(DateTime.Today.AddYears(1));
			holidays = new List<DateTime>();
			exceptions = new List<DateTime>();
			// Reads the culture once at construction, so later culture changes do not alter this
			// format.
			dateFormat = CultureInfo.DateTimeFormat.ShortDatePattern;
			timeFormat = "t";
		}

		/// <summary>
		/// Default culture used by calendars without their own culture.
		/// </summary>
		public static CultureInfo Culture
		{
			get
			{
				// Caches CurrentCulture on first read, so later changes to the thread culture are
				// not seen; assigning null makes the next read cache the then-current culture.
				return ci ?? (ci = CultureInfo.CurrentCulture);
			}
			set
			{
				ci = value;
			}
		}

		/// <summary>
		/// Holds culture-specific information used by C1Schedule components.
		/// </summary>
		[C1Category("CalendarInfo")]
		[C1Description("CalendarInfo.CultureInfo", "Holds culture-specific information used by C1Schedule components.")]
		[DefaultValue(typeof(CultureInfo), "")]
		public CultureInfo CultureInfo
		{
			get
			{
				// A null field means inherit the static Culture, and setting null restores that
				// inheritance.
				return cultureInfo ?? Culture;
			}
			set
			{
				cultureInfo = value;
				// Raised on every assignment, even when the value is unchanged.
				OnPropertyChanged("CultureInfo");
			}
		}

		#region Format strings
		/// <summary>
		/// Format string to display dates in appointments and built-in dialogs.
		/// </summary>
        [C1Description("CalendarInfo.DateFormatString", "Format string to display dates in appointments and built-in dialogs.")]
        [C1Category("CalendarInfo")]
        [DefaultValue("d")]
        public string DateFormatString
		{
			get
			{
				return dateFormat;
			}
			set
			{
				if(dateFormat != value)
				{
					dateFormat = value;
					OnPropertyChanged("DateFormatString");
				}
			}
		}

		/// <summary>
		/// Format string to display times in appointments and built-in dialogs.
		/// </summary>
        [C1Category("CalendarInfo")]
        [DefaultValue("t")]
        [C1Description("CalendarInfo.TimeFormatString", "Format string to display times in appointments and built-in dialogs.")]
        public string TimeFormatString
		{
			get
			{
				return timeFormat;
			}
			set
			{
				if(timeFormat != value)
				{
					timeFormat = value;
					OnPropertyChanged("TimeFormatString");
				}
			}
		}
		#endregion

        #region Working Days Properties
        /// <summary>
        /// The first working day of the week.
        /// </summary>
        [C1Description("CalendarInfo.WeekStart", "The first working day of the week.")]
        [C1Category("CalendarInfo")]
        public DayOfWeek WeekStart
		{
			get
			{
				if(weekStart == 7)
					return CultureInfo.DateTimeFormat.FirstDayOfWeek;
				return (DayOfWeek) weekStart;
			}
			set
			{
				if(weekStart != (int)value)
				{
					weekStart = (int)value;
					OnPropertyChanged("WeekStart");
				}
			}
		}

		/// <summary>
		/// Steps back one day at a time, at most six, to the latest WeekStart on or before day,
		/// dropping the time part; with WeekStart Monday, a Thursday returns the Monday three days
		/// earlier and a Monday returns itself.
		/// </summary>
		internal DateTime GetFirstWeekDay(DateTime day)
		{
			day = day.Date;
			while(day.DayOfWeek != WeekStart)
				day = day.AddDays(-1);
			return day;
		}

		/// <summary>
		/// The list of working days of a week.
		/// </summary>
        [C1Category("CalendarInfo")]
        [C1Description("CalendarInfo.WorkDays", "The list of working days of a week.")]
        public WorkDays WorkDays
        {
            get
            {
                // Recreates an empty list bound to this instance if null was assigned.
                return workDays ?? (workDays = new WorkDays(this));
            }
            set
            {
                if (workDays != value)
                {
                    workDays = value;
                    if (value != null)
                    {
                        // Sorting and setting info bind the assigned list to this instance, so its
                        // AddRange raises WorkDays changes here.
                        workDays.Sort();
                        workDays.info = this;
                    }
                    OnPropertyChanged("WorkDays");
                }
            }
        }


        [DefaultValue(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool NoWorkingDays 
        {
            get 
            {
                return WorkDays.Count == 0;
            }
            set
            {
                // Only true acts, clearing the working days; assigning false leaves them as they
                // are.
                if (value)
                {
                    WorkDays.Clear();
                    OnPropertyChanged("WorkDays");
                }
            }
        }
        #endregion

        #region TimeScale Properties
        /// <summary>
        /// The default time interval for displaying time slots.
        /// </summary>
        [C1Description("CalendarInfo.TimeInterval", "The default time interval for displaying time slots.")]
        [DefaultValue(TimeScaleEnum.ThirtyMinutes)]
        [C1Category("CalendarInfo")]
        public TimeScaleEnum TimeInterval
		{
			get
			{
				// The total minutes are cast straight to the enum, so its underlying values are
				// read as minute counts.
				return (TimeScaleEnum)(int)timeScale.TotalMinutes;
			}
			set
			{
				if(timeScale.TotalMinutes != (int)value)
				{
					timeScale = TimeSpan.FromMinutes((int)value);
					// Listeners see the name TimeScale, not TimeInterval.
					OnPropertyChanged("TimeScale");
				}
			}
		}

		/// <summary>
		/// The default time interval for displaying time slots.
		/// </summary>
		public TimeSpan TimeScale
		{
			get
			{
				return timeScale;
			}
			set
			{
				if(timeScale != value)
				{
					// Snaps the requested length to a supported slot of 5, 6, 10, 15, 20, 30, 60
					// or 120 minutes by thresholds between them; 120 or more stays at 120.
					// Example: 40 minutes is below 45, giving 30; 50 gives 60; 3 gives 5.
					double d = value.TotalMinutes;
					int r = 120;
					if(d < 5.5)
					{
						r = 5;
					}
					else if(d < 8)
					{
						r = 6;
					}
					else if(d < 13.5)
					{
						r = 10;
					}
					else if(d < 17.5)
					{
						r = 15;
					}
					else if(d < 25)
					{
						r = 20;
					}
					else if(d < 45)
					{
						r = 30;
					}
					else if(d < 120)
					{
						r = 60;
					}
					// Compares the snapped value, so a request that rounds to the current scale
					// raises nothing.
					if(timeScale.TotalMinutes != r)
					{
						timeScale = TimeSpan.FromMinutes(r);
						OnPropertyChanged("TimeScale");
					}
				}
			}
		}
		#endregion

		#region Working Hours Properties
		/// <summary>
		/// The start time of the working day.
		/// </summary>
        [C1Description("CalendarInfo.StartDayTime", "The start time of the working day.")]
        [C1Category("CalendarInfo")]
        public TimeSpan StartDayTime
		{
			get
			{
				return startDayTime;
			}
			set
			{
				if(startDayTime != value)
				{
					startDayTime = value;
					OnPropertyChanged("StartDayTime");
				}
			}
		}

		/// <summary>
		/// The end time of the working day.
		/// </summary>
        [C1Category("CalendarInfo")]
        [C1Description("CalendarInfo.EndDayTime", "The end time of the working day.")]
        public TimeSpan EndDayTime
		{
			get
			{
				return endDayTime;
			}
			set
			{
				if(endDayTime != value)
				{
					endDayTime = value;
					OnPropertyChanged("EndDayTime");
				}
			}
		}
		#endregion
		#region Date Range Properties

		/// <summary>
		/// The minimum date allowed.
		/// </summary>
        [C1Description("CalendarInfo.FirstDate", "The minimum date allowed.")]
        [C1Category("CalendarInfo")]
        public DateTime FirstDate
		{
			get
			{
				return firstDate;
			}
			set
			{
				DateTime d = value.Date;
				if(firstDate != d)
				{
                    // DateTime.MinValue acts as a reset: it clears the serialize flag and
                    // substitutes one year before today.
                    firstDateChaged = value != DateTime.MinValue;
                    if (value == DateTime.MinValue) d = DateTime.Today.AddYears(-1);
					// Keeps LastDate after FirstDate by moving it one month past the new first
					// date through the LastDate setter, whose events fire before this setter's;
					// e.g. a first date ten days after the current last date makes the last date
					// first date plus one month.
					if(LastDate <= d)
						LastDate = d.AddMonths(1);
					firstDate = d;
					OnSelectedDaysChanged();
					OnPropertyChanged("FirstDate");
				}
			}
		}

		protected internal bool ShouldSerializeFirstDate()
		{
			return firstDateChaged;
		}

		/// <summary>
		/// The maximum date allowed.
		/// </summary>
        [C1Category("CalendarInfo")]
        [C1Description("CalendarInfo.LastDate", "The maximum date allowed.")]
        public DateTime LastDate
		{
			get
			{
				return lastDate;
			}
			set
			{
				DateTime d = value.Date;
				if(lastDate != d)
				{
                    // MinValue resets to one year after today; a date before FirstDate becomes
                    // FirstDate plus one month, while a date equal to FirstDate is kept.
                    lastDateChaged = value != DateTime.MinValue;
                    if (d == DateTime.MinValue) d = DateTime.Today.AddYears(1);
					if(d < firstDate)
						d = firstDate.AddMonths(1);
					SetLastDate(d);
					OnSelectedDaysChanged();
					OnPropertyChanged("LastDate");
				}
			}
		}

		protected internal bool ShouldSerializeLastDate()
		{
			return lastDateChaged;
		}

		/// <summary>
		/// All assignments of lastDate go through here so lastTime stays exactly one day after it.
		/// </summary>
		void SetLastDate(DateTime value)
		{
			lastDate = value.Date;
			lastTime = lastDate.AddDays(1);
		}
		internal DateTime LastTime
		{
			get
			{
				return lastTime;
			}
		}
		/// <summary>
		/// Sets both ends without the clamping, MinValue handling or serialize flags of the public
		/// setters and raises only SelectedDaysChanged, once, if either end moved; nothing here
		/// orders the two ends.
		/// </summary>
		internal void SetRange(DateTime start, DateTime end)
		{
			bool wasChanged = false;
			if(firstDate != start.Date)
			{
				firstDate = start.Date;
				wasChanged = true;
			}
			if(lastDate != end.Date)
			{
				SetLastDate(end);
				wasChanged = true;
			}
			if(wasChanged)
				OnSelectedDaysChanged();
		}
		#endregion

		#region Holidays And Weekend Exception Lists
		/// <summary>
		/// The list of holidays.
		/// </summary>
        [C1Description("CalendarInfo.Holidays", "The list of holidays.")]
        [C1Category("CalendarInfo")]
        public List<DateTime> Holidays
		{
			// Returns the live list; editing it raises no events.
			get
			{
				return holidays;
			}
		}

		/// <summary>
		/// The list of working weekend days.
		/// </summary>
        [C1Category("CalendarInfo")]
        [C1Description("CalendarInfo.WeekendExceptions", "The list of working weekend days.")]
        public List<DateTime> WeekendExceptions
		{
			get
			{
				return exceptions;
			}
		}

        #endregion

        #region Other Properties

        /// <summary>
        /// DateTime kind.
        /// </summary>
        [C1Description("CalendarInfo.DateTimeKind", "DateTime kind.")]
        [C1Category("CalendarInfo")]
        [DefaultValue(DateTimeKind.Unspecified)]
        public DateTimeKind DateTimeKind
		{
			get
			{
				return dateTimeKind;
			}
			set
			{
				if(dateTimeKind != value)
				{
					dateTimeKind = value;
					OnPropertyChanged("DateTimeKind");
				}
			}
		}
		#endregion

		#region Internal Methods
		/// <summary>
		/// Uses the culture's calendar and week rule with this instance's WeekStart. A result above
		/// 52 becomes 1 when the date a week later is week 2, so final days of a year that belong
		/// to the next year's first week report 1 rather than 53.
		/// </summary>
		internal int GetWeekOfYear(DateTime date)
		{
			int week = CultureInfo.Calendar.GetWeekOfYear(date.Date, CultureInfo.DateTimeFormat.CalendarWeekRule, WeekStart);
			if(week > 52)
			{
				if(CultureInfo.Calendar.GetWeekOfYear(
					date.Date.AddDays(7),
					CultureInfo.DateTimeFormat.CalendarWeekRule,
					WeekStart) == 2)
					week = 1;
			}
			return week;
		}
		/// <summary>
		/// Working if the weekday is a work day or the date is a weekend exception, unless it is
		/// also a holiday, since holidays win. Lookups compare whole DateTime values, so list
		/// entries only match when stored at midnight.
		/// </summary>
		internal bool IsWorkingDay(DateTime day)
        {
			day = day.Date;
			if (!WorkDays.Contains(day.DayOfWeek) && !exceptions.Contains(day))
				return false;
			if(holidays.Contains(day))
				return false;
			return true;
		}
		/// <summary>
		/// Only the time of day of start is tested. When end is not after start the day wraps past
		/// midnight and the test becomes an OR: with 22:00 to 06:00, 23:00 and 03:00 count but
		/// 12:00 doesn't; equal start and end make every time working.
		/// </summary>
		internal bool IsWorkingInterval(DateTime start, DateTime end)
		{
			TimeSpan p = start.TimeOfDay;
			if(endDayTime > startDayTime)
				return p >= startDayTime && p < endDayTime;
			return p >= startDayTime || p < endDayTime;
		}
		/// <summary>
		/// With UTC storage the value is converted with ToUniversalTime; for any other DateTimeKind
		/// it is returned unchanged.
		/// </summary>
		internal DateTime ToDataSourceTime(DateTime source)
		{
			if(dateTimeKind == DateTimeKind.Utc)
			{
				if(source.Kind == DateTimeKind.Unspecified)
					DateTime.SpecifyKind(source, DateTimeKind.Local);
				return source.ToUniversalTime();
			}
			return source;
		}
		/// <summary>
		/// Unspecified values are read as UTC when storage is UTC and as local otherwise, then
		/// converted to local time; values with a known Kind are converted directly.
		/// </summary>
		internal DateTime ToLocalTime(DateTime source)
		{
			DateTime res = source;
			if(source.Kind == DateTimeKind.Unspecified)
			{
				if(dateTimeKind == DateTimeKind.Utc)
					res = DateTime.SpecifyKind(source, DateTimeKind.Utc);
				else
					res = DateTime.SpecifyKind(source, DateTimeKind.Local);
			}
			return res.ToLocalTime();
		}

		/// <summary>
		/// Writes fields directly so no per-property events fire, then raises one PropertyChanged
		/// with an empty name, which INotifyPropertyChanged listeners treat as all properties
		/// changed. Reading WeekStart and CultureInfo resolves the source's fallbacks, so the copy
		/// gets a fixed week start and culture. Serialize flags are not copied and
		/// SelectedDaysChanged is not raised.
		/// </summary>
		internal void CopyFrom(CalendarInfo info)
		{
			weekStart = (int)info.WeekStart;
			timeScale = info.TimeScale;
			dateTimeKind = info.DateTimeKind;
			// Lists are refilled in place, so references already handed out keep pointing at the
			// current contents.
			WorkDays.Clear();
			WorkDays.AddRange(info.WorkDays);
			startDayTime = info.StartDayTime;
			endDayTime = info.EndDayTime;
            firstDate = info.FirstDate;
			Holidays.Clear();
			Holidays.AddRange(info.Holidays);
			WeekendExceptions.Clear();
			WeekendExceptions.AddRange(info.WeekendExceptions);
			dateFormat = info.DateFormatString;
			timeFormat = info.TimeFormatString;
			// Goes through SetLastDate so lastTime follows; the range is taken as is, without the
			// setters' checks.
			SetLastDate(info.LastDate);
			cultureInfo = info.CultureInfo;
			OnPropertyChanged("");
		}

        /// <summary>
        /// Static helpers use the shared Culture, not any instance culture.
        /// </summary>
        internal static string GetDayOfWeekName(DayOfWeek day)
		{
			return GetDayOfWeekName(day, Culture);
		}

        internal static string GetDayOfWeekName(DayOfWeek day, CultureInfo culture)
		{
            return culture.DateTimeFormat.GetDayName(day);
		}

		internal static string GetMonthName(int month)
		{
			return GetMonthName(month, Culture);
		}

		internal static string GetMonthName(int month, CultureInfo culture)
		{
            return culture.DateTimeFormat.GetMonthName(month);
		}

		internal static string GetGenitiveMonthName(int month, CultureInfo culture)
		{
            // month is 1-based while MonthGenitiveNames is 0-based with 13 entries, so 1 to 13 are
            // accepted.
            return culture.DateTimeFormat.MonthGenitiveNames[month - 1];
		}
		internal string GetGenitiveMonthName(int month)
		{
			return GetGenitiveMonthName(month, CultureInfo);
		}

		internal static string GetInstanceName(WeekOfMonthEnum instance)
		{
			// Uses the localizer's UI culture rather than Culture.
			var culture = C1Localizer.CurrentUICulture;
			return GetInstanceName(instance, culture);
		}

		internal static string GetInstanceName(WeekOfMonthEnum instance, CultureInfo culture)
		{
			// The first switch fixes the English word for the value and returns an empty string
			// for anything other than First to Fourth and Last; the second picks the localized
			// resource text.
			string lang = culture.TwoLetterISOLanguageName;
			string englishName = "", res = "";
			switch (instance)
			{
				case WeekOfMonthEnum.First:
					englishName = "first";
					break;
				case WeekOfMonthEnum.Second:
					englishName = "second";
					break;
				case WeekOfMonthEnum.Third:
					englishName = "third";
					break;
				case WeekOfMonthEnum.Fourth:
					englishName = "fourth";
					break;
				case WeekOfMonthEnum.Last:
					englishName = "last";
					break;
				default:
					return "";
			}
			switch (instance)
			{
				case WeekOfMonthEnum.First:
					res = C1_Schedule_MiscStrings.First;
					break;
				case WeekOfMonthEnum.Second:
					res = C1_Schedule_MiscStrings.Second;
					break;
				case WeekOfMonthEnum.Third:
					res = C1_Schedule_MiscStrings.Third;
					break;
				case WeekOfMonthEnum.Fourth:
					res = C1_Schedule_MiscStrings.Fourth;
					break;
				case WeekOfMonthEnum.Last:
					res = C1_Schedule_MiscStrings.Last;
					break;
			}
			// French text equal to "second" is returned as the word.
			if (res == "second" && lang == "fr")
				return res;
			// For languages other than English and Japanese, text identical to the English word is
			// treated as untranslated and the enum's numeric value is returned instead, e.g.
			// "third" under a German culture yields the number of WeekOfMonthEnum.Third.
			if (!(lang == "en" || lang == "ja") && res.Equals(englishName))
				return ((int)instance).ToString();
			return res;
		}

		/// <summary>
		/// Parses with the invariant culture so a stored string reads the same under any current
		/// culture, then marks the result Local.
		/// </summary>
		internal static DateTime ParseTime(string source)
		{
			DateTime t = DateTime.Parse(source, CultureInfo.InvariantCulture);
			return DateTime.SpecifyKind(t, DateTimeKind.Local);
		}
		#endregion
	}
}
