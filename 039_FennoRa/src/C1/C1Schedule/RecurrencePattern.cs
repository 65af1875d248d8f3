using System;
using System.Globalization;
using System.Xml;
using System.ComponentModel;
using System.Collections.Generic;
using FennoRa.Schedule.Resources;
using System.Windows;
using C1.Util.Localization;

namespace C1.C1Schedule
{
	/// <summary>
	/// Contains the description of recurring appointment.
	/// </summary>
	/// <remarks>
	/// This class does not contain any information about appointment properties, except those related to recurrence.
	/// If you want to create new recurring appointment, <see cref="Appointment"/> class will create default recurrence pattern for you.
	/// Use <see cref="AppointmentList.CreateRecurrence"/> method to create custom recurrence pattern.
	/// 
	/// <see cref="Appointment.State"/> property of the appointment, returned by <see cref="AppointmentCollection.Days"/> collection,
	/// determines whether it is modifiable or not. More information about appointment states can be found in the 
	/// description to <see cref="AppointmentState"/> enumeration.
	/// 
	/// Follow the next link for recurrence pattern example: <see cref="C1Schedule.AppointmentList.CreateRecurrence(AppointmentState)"/>
	/// </remarks>
	public class RecurrencePattern : INotifyPropertyChanged
	{
		#region Static fields and const values
		private static DateTime MaxDate;
		#endregion
		#region Fields
		private Appointment _owner;

		private RecurrenceTypeEnum _recurrenceType;
		private int _interval;
		private int _occurrences;
		internal int _adjustedOccurrences;
		private WeekDaysEnum _dayOfWeekMask;
		private int _dayOfMonth;
		private int _monthOfYear;
		private bool _noEndDate;
		private AppointmentList _exceptions;
		private AppointmentList _removed;
		private WeekOfMonthEnum _instance;

		private DateTime _start;
		private TimeSpan _duration;

		private DateTime _patternStartDate;
		private DateTime _patternEndDate;
		private DateTime _patternReferencePoint;

		private List<DayOfWeek> _listDays;
		private bool _changed;
		private string _description;

		private CalendarInfo _info;
		private int count;
		private bool _countingBeforeFirstDate;
		#endregion

		#region Static constructor
		static RecurrencePattern()
		{
			MaxDate = DateTime.MaxValue.Date;
		}
		#endregion

		#region Constructor
		internal RecurrencePattern(Appointment owner)
		{
			_owner = owner;
			_recurrenceType = RecurrenceTypeEnum.Weekly;
			_dayOfWeekMask = WeekDaysEnum.None;
			_interval = 1;
			_instance = WeekOfMonthEnum.First;
			_dayOfMonth = 1;
			_monthOfYear = 1;
			_noEndDate = true;
			_start = owner.Start;
			_patternStartDate = _start.Date;
			// The default end is two months after the start, used when the pattern is not
			// open-ended.
			_patternEndDate = _patternStartDate.AddMonths(2);
			// Relies on WeekDaysEnum names matching DayOfWeek names, so the start's weekday
			// becomes the default mask.
			_dayOfWeekMask = (WeekDaysEnum)Enum.Parse(typeof(WeekDaysEnum), Enum.GetName(typeof(DayOfWeek), _start.DayOfWeek), true);
			_duration = owner.Duration;
			_occurrences = 0;
			_exceptions = new AppointmentList(owner.ParentCollection);
			_removed = new AppointmentList(owner.ParentCollection);
			_info = Info; // needed for getting description values
			_listDays = new List<DayOfWeek>();
			_description = "";
			_changed = true;
		}
		#endregion

		#region Properties
		internal Appointment Owner
		{
			get { return _owner; }
			set
			{
				_owner = value;
				// Exception lists follow the new owner's collection, or none when it is detached.
				_exceptions.ParentCollection = _removed.ParentCollection = _owner == null ? null : _owner.ParentCollection;
				foreach (Appointment exc in _exceptions)
					exc.ParentRecurrence = _owner;
				foreach (Appointment rem in _removed)
					rem.ParentRecurrence = _owner;
			}
		}
		internal CalendarInfo Info
		{
			get
			{
				// Loaded once from the owner's collection; a new value makes the cached day list
				// and count stale.
				if (_info == null && _owner.ParentCollection != null)
				{
					_info = _owner.ParentCollection.CalendarInfo;
					SetDirty();
				}
				return _info;
			}
			set
			{
				if (_info != value)
				{
					_info = value;
					SetDirty();
				}
			}
		}

		/// <summary>
		/// Gets <see cref="Appointment"/> which is owner for the recurrence pattern.
		/// </summary>
		public Appointment ParentAppointment
		{
			get { return _owner; }
		}

		/// <summary>
		/// Gets recurrence pattern description.
		/// </summary>
		/// <remarks>
		/// Depending on the localizer settings and calendar information,
		/// this property can return values in one of the following formats.
		/// <para/>
		/// <b>English:</b><br/>
		/// Every {N} days [since 08.04.2006 00:00:00 until 08.12.2006 01:00:00]<br/>
		/// On working days [since 08.04.2006 00:00:00 until 08.12.2006 01:00:00]<br/>
		/// Monthly on day {DayOfMonth} [since 08.04.2006 00:00:00 until 08.12.2006 01:00:00]<br/>
		/// Monthly on the {N}th {Day/Weekday/Weekend day/**} [since 08.04.2006 00:00:00 until 08.12.2006 01:00:00]<br/>
		/// Weekly on **[since 08.04.2006 00:00:00 until 08.12.2006 01:00:00]<br/>
		/// Yearly on * of **[since 08.04.2006 00:00:00 until 08.12.2006 01:00:00]<br/>
		/// Yearly on the * {Day/Weekday/Weekend day/**} of **[since 08.04.2006 00:00:00 until 08.12.2006 01:00:00]<br/>
		/// Pattern is invalid<br/>
		/// <para/>
		/// <b>French:</b><br/>
		/// Tous les {N} jours [depuis 08.04.2006 00:00:00 jusqu'à 08.12.2006 01:00:00]<br/>
		/// Jours ouvrables [depuis 08.04.2006 00:00:00 jusqu'à 08.12.2006 01:00:00]<br/>
		/// Eachmois le {DayOfMonth}e jour du mois [depuis 08.04.2006 00:00:00 jusqu'à 08.12.2006 01:00:00]<br/>
		/// Chaque mois le {N}e {jour/jour ouvrable/jour du weekend /**} [depuis 08.04.2006 00:00:00 jusqu'à 08.12.2006 01:00:00]<br/>
		/// Chaque semaine le ** [depuis 08.04.2006 00:00:00 jusqu'à 08.12.2006 01:00:00]<br/>
		/// Chaque année le * de ** [depuis 08.04.2006 00:00:00 jusqu'à 08.12.2006 01:00:00]<br/>
		/// Chaque année le {N} {jour/jour ouvrable/jour du weekend/*} de ** [depuis 08.04.2006 00:00:00 jusqu'à 08.12.2006 01:00:00]<br/>
		/// Le modèle n'est pas valide<br/>
		/// We use the culture info you can set to the <b>CalendarInfo</b> and <b>Calendar</b> properties.
		/// In the description above:
		/// <list type="bullet">
		/// <item><description>Features in the curly brackets are values, that can vary depending on the settings:
		/// 1) all properties you set to the pattern itself ({N}, {DayOfMonth}, ...),
		/// 2) localizer settings and 3) calendar you use (**).</description></item>
		/// <item><description>Features in the brackets are basic strings, that can vary depending on the settings.</description></item>
		/// <item><description>Features in the braces ({Day/Weekday/.../*}) are sets of strings, from which we use
		/// one of the strings, depending on the values you set to the appropriate pattern properties.</description></item>
		/// </list>
		/// The main idea is that you can define the localization you want by:
		/// 1) Localizer and <see cref="Appointment.Description"/>&lt;Language&gt; properties.
		/// 2) Assigning the <see cref="CalendarInfo"/> of appropriate culture to the <see cref="C1.Schedule.CalendarDataSource.CalendarInfo"/> property.
		/// 3) Assigning the required <see cref="Calendars"/> object to the <see cref="Calendar"/> property of the calendar information object.
		/// </remarks>
		public string Description
		{
			get
			{
				return GetDescription((Info ?? new CalendarInfo()).CultureInfo);
			}
		}

		/// <summary>
		/// Gets recurrence pattern description using specified culture settings.
		/// </summary>
		/// <param name="culture">The culture information object to be used.</param>
		/// <returns>See <see cref="Description"/> to get the development of this method.</returns>
		public string GetDescription(CultureInfo culture)
		{
			// A pending recount also resets _description, so the text is rebuilt from current
			// values.
			if (_changed)
				Count(); // actualize _description
			if (_description.Length == 0)
			{
				switch (RecurrenceType)
				{
					case RecurrenceTypeEnum.Daily:
						if (_interval == 1)
							_description = C1_Schedule_MiscStrings.Daily;
						else
							_description = string.Format(C1_Schedule_MiscStrings.EveryNDay, _interval.ToString(culture));
						break;
					case RecurrenceTypeEnum.Workdays:
						_description = C1_Schedule_MiscStrings.OnWorkingDays;
						break;
					case RecurrenceTypeEnum.Monthly:
						if (_interval == 1)
							_description = string.Format(C1_Schedule_MiscStrings.Monthly, _dayOfMonth.ToString(culture));
						else
							_description = string.Format(C1_Schedule_MiscStrings.EveryNMonth, _interval.ToString(culture), _dayOfMonth.ToString(culture));
						break;
					case RecurrenceTypeEnum.MonthlyNth:
						if (_listDays.Count == 0)
							return GetIncorrectPatternMessage(culture);
						if (_interval == 1)
							_description = string.Format(C1_Schedule_MiscStrings.MonthlyOnTheNWeekday, CalendarInfo.GetInstanceName(_instance, culture), GetDayOfWeekMaskDescription(culture));
						else
							_description = string.Format(C1_Schedule_MiscStrings.EveryNMonthOnTheNWeekday, _interval.ToString(culture), CalendarInfo.GetInstanceName(_instance, culture), GetDayOfWeekMaskDescription(culture));
						break;
					case RecurrenceTypeEnum.Weekly:
						if (_interval == 1)
							_description = string.Format(C1_Schedule_MiscStrings.Weekly, GetDayOfWeekMaskDescription(true, culture));
						else
							_description = string.Format(C1_Schedule_MiscStrings.EveryNWeek, _interval.ToString(culture), GetDayOfWeekMaskDescription(true, culture));
						break;
					case RecurrenceTypeEnum.Yearly:
						_description = string.Format(C1_Schedule_MiscStrings.Yearly, _dayOfMonth.ToString(culture), CalendarInfo.GetMonthName(_monthOfYear, culture));
						break;
					case RecurrenceTypeEnum.YearlyNth:
						if (_listDays.Count == 0)
							return GetIncorrectPatternMessage(culture);
						_description = string.Format(C1_Schedule_MiscStrings.YearlyNth, CalendarInfo.GetInstanceName(_instance, culture), GetDayOfWeekMaskDescription(culture), CalendarInfo.GetMonthName(_monthOfYear, culture));
						break;
				}
				if (NoEndDate)
					_description += string.Format(C1_Schedule_MiscStrings.Since, PatternStartDate.ToShortDateString(), StartTime.ToShortTimeString(), EndTime.ToShortTimeString());
				else if (Occurrences > 0)
					_description += string.Format(C1_Schedule_MiscStrings.SinceNTimes, PatternStartDate.ToShortDateString(), StartTime.ToShortTimeString(), EndTime.ToShortTimeString(), Occurrences.ToString(culture));
				else
					_description += string.Format(C1_Schedule_MiscStrings.SinceUntil, PatternStartDate.ToShortDateString(), PatternEndDate.ToShortDateString(), StartTime.ToShortTimeString(), EndTime.ToShortTimeString());
			}
			return _description;
		}

		private string GetIncorrectPatternMessage(CultureInfo culture)
		{
			return C1_Schedule_MiscStrings.IncorrectPattern;
		}

		/// <summary>
		/// Gets recurrence pattern description using specified calendar information.
		/// </summary>
		/// <param name="calendarInfo">The calendar information object to be used.</param>
		/// <returns>See <see cref="Description"/> to get the development of this method.</returns>
		public string GetDescription(CalendarInfo calendarInfo)
		{
			Info = calendarInfo;
			return Description;
		}

		internal string GetDayOfWeekMaskDescription(CultureInfo culture)
		{
			return GetDayOfWeekMaskDescription(false, culture);
		}

		internal string GetDayOfWeekMaskDescription(bool enumeration, CultureInfo culture)
		{
			string result = "";
			if (_listDays.Count == 0)
				return result;

			string delimiter = ", ";
			if (culture.TwoLetterISOLanguageName == "ja")
				delimiter = "/";
			if (!enumeration)
			{
				// Seven listed days are named as a day even when the mask is not EveryDay.
				if (_dayOfWeekMask == WeekDaysEnum.EveryDay || _listDays.Count == 7)
					result = C1_Schedule_MiscStrings.Day;
				else if (_dayOfWeekMask == WeekDaysEnum.WorkDays)
					result = C1_Schedule_MiscStrings.Weekday;
				else if (_dayOfWeekMask == WeekDaysEnum.WeekendDays)
					result = C1_Schedule_MiscStrings.Weekend;
				else
					enumeration = true;
			}
			if (enumeration)
			{
				foreach (DayOfWeek day in _listDays)
					result += CalendarInfo.GetDayOfWeekName(day, culture) + delimiter;
				// Removes the delimiter added after the last day.
				result = result.Substring(0, result.Length - delimiter.Length);
			}

			return result;
		}

		/// <summary>
		/// Gets or sets the type of recurrence applied to the parent appointment.
		/// </summary>
		/// <remarks>
		/// Note that by default this property gets <b>RecurrenceTypeEnum.Weekly</b> value,
		/// not <b>None</b> value.
		/// </remarks>
		public RecurrenceTypeEnum RecurrenceType
		{
			get { return _recurrenceType; }
			set
			{
				if (_recurrenceType != value)
				{
					_recurrenceType = value;
					OnPropertyChanged("RecurrenceType");
				}
			}
		}
		/// <summary>
		/// Gets or sets the interval between the occurrences based on a selected recurrence type property.
		/// </summary>
		/// <remarks>
		/// For example, if the <see cref="RecurrenceType"/> is <b>RecurrenceTypeEnum.Daily</b>,
		/// this property indicates the number of days between appointment occurrences, if it is <b>RecurrenceTypeEnum.Monthly</b>,
		/// this property indicates the number of months between appointment occurrences.
		/// </remarks>
		public int Interval
		{
			get { return _interval; }
			set
			{
				if (_interval != value)
				{
					// Clamped to 1..999.
					_interval = value < 1 ? 1 : value;
					if (_interval > 999)
						_interval = 999;
					OnPropertyChanged("Interval");
				}
			}
		}
		/// <summary>
		/// Gets or sets end time of recurring appointment occurrences.
		/// </summary>
		public DateTime EndTime
		{
			get { return _start + _duration; }
			set
			{
				if (value < _start)
					ThrowInvalidTime();
				_duration = value - _start;
				OnPropertyChanged("EndTime");
				OnPropertyChanged("Duration");
			}
		}
		private void ThrowInvalidTime()
		{
			throw new ArgumentException(C1_Schedule_Exceptions.StartEndValidationFailed);
		}
		/// <summary>
		/// Gets or sets start time of recurring appointment occurrences.
		/// </summary>
		/// <remarks>
		/// Start time combines with <see cref="PatternStartDate"/> property to form the date and
		/// time of the first appointment occurrence.
		/// </remarks>
		public DateTime StartTime
		{
			get { return _start; }
			set
			{
				if (_start != value)
				{
					_start = value;
					OnPropertyChanged("StartTime");
					OnPropertyChanged("EndTime");
				}
			}
		}

		/// <summary>
		/// Gets or sets the value determining the duration of the newly recurring appointment.
		/// </summary>
		public TimeSpan Duration
		{
			get { return _duration; }
			set
			{
				if (_duration != value)
				{
					// Only checks that start + value stays in the DateTime range; an out-of-range
					// result is reported as an invalid duration.
					try
					{
						DateTime date = _start + value;
					}
					catch (ArgumentOutOfRangeException)
					{
						throw new ArgumentException(C1Localizer.GetString("The duration is incorrect."));
					}
					_duration = value;
					OnPropertyChanged("Duration");
					OnPropertyChanged("EndTime");
				}
			}
		}
		/// <summary>
		/// Gets or sets the date this recurrence pattern want to start from.
		/// </summary>
		public DateTime PatternStartDate
		{
			get { return _patternStartDate; }
			set
			{
				if (_patternStartDate != value.Date)
				{
					_patternStartDate = value.Date;
					OnPropertyChanged("PatternStartDate");
					// A later start than the end pushes the end to two months after the new start,
					// without the public end setter, so the occurrence limit is kept.
					if (value > PatternEndDate)
						SetPatternEndDate(_patternStartDate.AddMonths(2));
				}
			}
		}
		/// <summary>
		/// Gets or sets the date, from which this recurrence pattern does not want to produce
		/// new appointment occurrences.
		/// </summary>
		public DateTime PatternEndDate
		{
			get 
			{
				// An end of MaxDate means the count-limited end is still unknown; Count finds it.
				if (Occurrences > 0 && !NoEndDate && _patternEndDate == MaxDate)
					Count();
				return _patternEndDate; 
			}
			set
			{
				if (value < _patternStartDate)
					ThrowInvalidTime();
				bool update = (Occurrences != 0);
				// Setting an explicit end always turns off the occurrence limit and the open end.
				_occurrences = 0;
				bool changing = (_patternEndDate != value.Date);
				if (changing)
				{
					bool updateNed = NoEndDate;
					_noEndDate = false;
					_patternEndDate = value.Date;
					OnPropertyChanged("PatternEndDate");
					if (updateNed)
						OnPropertyChanged("NoEndDate");
				}
				if (update)
					OnPropertyChanged("Occurrences");
			}
		}
		private void SetPatternEndDate(DateTime value)
		{
			if (_patternEndDate != value.Date)
			{
				_patternEndDate = value.Date;
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs("PatternEndDate"));
			}
		}
		/// <summary>
		/// Gets or sets the number of appointments, stopping from creating new appointments.
		/// </summary>
		/// <remarks>
		/// This limit is 'hard' - it is turned on, when 
		/// <see cref="NoEndDate"/> == <b>false</b>,
		/// <see cref="PatternEndDate"/> == <b>DateTime.MaxValue</b>,
		/// <see cref="Occurrences"/> >= 1.
		/// </remarks>
		public int Occurrences
		{
			get { return _occurrences; }
			set
			{
				if (_occurrences != value)
				{
					_occurrences = value;
					bool upDateAction = _noEndDate;
					// A positive count turns off the open end; zero or less turns it back on.
					if (_occurrences <= 0)
						_noEndDate = true;
					else
						_noEndDate = false;
					upDateAction = (upDateAction != _noEndDate);
					OnPropertyChanged("Occurrences");
					if (upDateAction)
						OnPropertyChanged("NoEndDate");
				}

			}
		}
		/// <summary>
		/// Applicable to <see cref="RecurrenceTypeEnum.MonthlyNth"/>
		/// and <see cref="RecurrenceTypeEnum.YearlyNth"/> recurrence patterns.
		/// Defines the number of the first, second, third or fourth day of the week per month
		/// which the appointment occurs.
		/// </summary>
		public WeekOfMonthEnum Instance
		{
			get { return _instance; }
			set
			{
				if (_instance != value)
				{
					_instance = value;
					OnPropertyChanged("Instance");
				}
			}
		}
		/// <summary>
		/// Applicable to <see cref="RecurrenceTypeEnum.MonthlyNth"/>, <see cref="RecurrenceTypeEnum.Weekly"/>
		/// and <see cref="RecurrenceTypeEnum.YearlyNth"/> recurrence patterns.
		/// Combination of values of <see cref="WeekDays"/> indicates the days of the week on
		/// which an appointment occurs.
		/// </summary>
		public WeekDaysEnum DayOfWeekMask
		{
			get { return _dayOfWeekMask; }
			set
			{
				if (_dayOfWeekMask != value)
				{
					// Emptied so the stale list is never read; Count refills it from the new mask.
					_listDays.Clear();
					_dayOfWeekMask = value;
					OnPropertyChanged("DayOfWeekMask");
				}
			}
		}
		/// <summary>
		/// Applicable to <see cref="RecurrenceTypeEnum.Monthly"/> and <see cref="RecurrenceTypeEnum.Yearly"/> recurrence patterns.
		/// Defines the day of the month according to the interval of <see cref="Interval"/> property, and interval of months, defined by the <see cref="MonthOfYear"/> property,
		/// which the appointment occurs.
		/// </summary>
		public int DayOfMonth
		{
			get { return _dayOfMonth; }
			set
			{
				if (_dayOfMonth != value)
				{
					// Clamped to 1..31; short months are handled by IsValidDate.
					_dayOfMonth = value < 1 ? 1 : value;
					if (_dayOfMonth > 31)
						_dayOfMonth = 31;
					OnPropertyChanged("DayOfMonth");
				}
			}
		}
		/// <summary>
		/// Applicable to <see cref="RecurrenceTypeEnum.Yearly"/> and <see cref="RecurrenceTypeEnum.YearlyNth"/> recurrence patterns.
		/// Defines the month according to the interval of year(s), defined by the <see cref="Interval"/> property, which the appointment occurs.
		/// </summary>
		public int MonthOfYear
		{
			get { return _monthOfYear; }
			set
			{
				if (_monthOfYear != value)
				{
					_monthOfYear = value < 1 ? 1 : value;
					if (_monthOfYear > 12)
						_monthOfYear = 12;
					OnPropertyChanged("MonthOfYear");
				}
			}
		}
		/// <summary>
		/// Indicates whether the recurring appointment will produce infinite set of occurrences.
		/// <b>false</b> means, that, if <see cref="Occurrences"/> != 0,
		/// <see cref="PatternEndDate"/> == <b>DateTime.MaxValue</b>; in other
		/// case appointment will only expand until the date, defined by <see cref="PatternEndDate"/> property.
		/// 
		/// <b>true</b> means that appointment will be 'eternal', but it depends on
		/// start/end dates of the pattern, if they are not infinite too (<see cref="PatternStartDate"/> and <see cref="PatternEndDate"/> properties).
		/// </summary>
		public bool NoEndDate
		{
			get { return _noEndDate; }
			set
			{
				if (_noEndDate != value)
				{
					bool update = false;
					if (value)
					{
						update = (_occurrences != 0);
						_occurrences = 0;
					}
					_noEndDate = value;
					OnPropertyChanged("NoEndDate");
					if (update)
						OnPropertyChanged("Occurrences");
				}
			}
		}
		/// <summary>
		/// Gets collection of the recurring appointment exceptions.
		/// </summary>
		public AppointmentList Exceptions
		{
			get { return _exceptions; }
		}
		/// <summary>
		/// Gets collection of the recurring appointment occurrences, that were removed without changing the <see cref="Appointment.RecurrenceState"/> and <see cref="AppointmentCollection.Days"/>.
		/// </summary>
		public AppointmentList RemovedOccurrences
		{
			get { return _removed; }
		}
		#endregion

		#region Implementation of the pattern
		/// <summary>
		/// Returns the occurrence for a day, or null when the day was removed or does not match.
		/// Lookup order: occurrence already in the day cache, then stored exceptions, then a new
		/// occurrence built from the owner. A found or new item is registered in the day
		/// collection, and its reminder and action go to the collection.
		/// </summary>
		internal Appointment GetOccurrence(DateTime startDate, CalendarInfo info)
		{
			startDate = startDate.Date;
			// A removed date must stay empty, so it is checked before the cache and before
			// creating anything.
			if (_removed.Count > 0)
			{
				foreach (Appointment occ in _removed)
				{
					if (occ.Start.Date == startDate)
						return null;
				}
			}
			Appointment res = null;
			AppointmentCollection coll = _owner.ParentCollection;
			DayCollection days = coll.Days;
			res = days[startDate].GetOccurrence(_owner);
			if (res == null)	// search in exceptions
			{
				foreach (Appointment exc in _exceptions)
				{
					if (exc.Start.Date == startDate)
					{
						days.AddAppointment(exc);
						res = exc;
						break;
					}
				}
			}
			if (res == null && IsValid(startDate, info))
			{
				// positive, need to create an appointment
				Appointment resApp = _owner.CopyForPattern();
				// The occurrence keeps the pattern's time of day on the requested date.
				resApp.SetStart(startDate.Add(_start.TimeOfDay));
				resApp.SetDuration(_duration);
				resApp.RecurrenceState = RecurrenceStateEnum.Occurrence;
				if (_owner.Reminder != null)
					resApp.SetReminder();
				resApp.SetAction(_owner.Action);
				resApp.ParentRecurrence = _owner;

				days.AddAppointment(resApp);
				res = resApp;
			}
			if (res != null)
			{
				res.ParentCollection = res.ParentCollection ?? coll;
				if (res.Reminder != null)
					coll.Reminders.Add(res.Reminder);
				if (res.Action != null)
					coll.Actions.Add(res.Action);
			}
			return res;
		}
		/// <summary>
		/// Reads the pattern from XML and returns true when any value differs from the current one.
		/// Missing elements take the same defaults that ToXml leaves out, so the two must stay
		/// matched. Exceptions and removed occurrences are always replaced.
		/// </summary>
		internal bool FromXml(XmlReader reader)
		{
			bool changedPattern = false;

			// Removes the current exceptions and removed occurrences from the day cache before the
			// XML copies are added.
			Cleanup();

			reader.Read();
			RecurrenceTypeEnum recurrenceType = RecurrenceTypeEnum.Weekly;
			int interval = 1;
			int occurrences = 0;
			WeekDaysEnum weekDaysMask = WeekDaysEnum.None;
			int dayOfMonth = 1;
			int monthOfYear = 1;
			int adjustedOccurrences = 0;
			bool noEndDate = true;
			WeekOfMonthEnum instance = WeekOfMonthEnum.First;

			while ((reader.Read() && reader.NodeType == XmlNodeType.Element))
			{
				switch (reader.Name)
				{
					case "RecurrenceType":
						recurrenceType = (RecurrenceTypeEnum)(int.Parse(XmlExchanger.ReadStringValue(reader), CultureInfo.InvariantCulture));
						break;
					case "Interval":
						interval = int.Parse(XmlExchanger.ReadStringValue(reader), CultureInfo.InvariantCulture);
						break;
					case "Occurrences":
						occurrences = int.Parse(XmlExchanger.ReadStringValue(reader), CultureInfo.InvariantCulture);
						break;
					case "DayOfWeekMask":
						weekDaysMask = (WeekDaysEnum)int.Parse(XmlExchanger.ReadStringValue(reader), CultureInfo.InvariantCulture);
						break;
					case "DayOfMonth":
						dayOfMonth = int.Parse(XmlExchanger.ReadStringValue(reader), CultureInfo.InvariantCulture);
						break;
					case "MonthOfYear":
						monthOfYear = int.Parse(XmlExchanger.ReadStringValue(reader), CultureInfo.InvariantCulture);
						break;
					case "NoEndDate":
						noEndDate = bool.Parse(XmlExchanger.ReadStringValue(reader));
						break;
					case "Instance":
						instance = (WeekOfMonthEnum)int.Parse(XmlExchanger.ReadStringValue(reader), CultureInfo.InvariantCulture);
						break;
					case "Start":
						DateTime start = CalendarInfo.ParseTime(XmlExchanger.ReadStringValue(reader));
						if (start != _start)
						{
							_start = start;
							changedPattern = true;
						}
						break;
					case "Duration":
						long dura = long.Parse(XmlExchanger.ReadStringValue(reader), CultureInfo.InvariantCulture);
						if (_duration.Ticks != dura)
						{
							_duration = TimeSpan.FromTicks(dura);
							changedPattern = true;
						}
						break;
					case "StartDate":
						DateTime startDate = DateTime.Parse(XmlExchanger.ReadStringValue(reader), CultureInfo.InvariantCulture);
						if (startDate.Date != _patternStartDate)
						{
							_patternStartDate = startDate.Date;
							changedPattern = true;
						}
						break;
					case "EndDate":
						DateTime endDate = DateTime.Parse(XmlExchanger.ReadStringValue(reader), CultureInfo.InvariantCulture);
						if (endDate.Date != _patternEndDate)
						{
							_patternEndDate = endDate.Date;
							changedPattern = true;
						}
						break;
					case "AdjustedOccurrences":
						adjustedOccurrences = int.Parse(XmlExchanger.ReadStringValue(reader), CultureInfo.InvariantCulture);
						break;
					case "Exceptions":
						// read exceptions
						using (XmlReader subTree = reader.ReadSubtree())
						{
							subTree.Read();
							while (subTree.Read() && subTree.NodeType == XmlNodeType.Element)
							{
								Appointment exc = new Appointment();
								exc.BeginEdit();
								exc.ParentCollection = _owner.ParentCollection;
								exc.ParentRecurrence = _owner;
								exc.RecurrenceState = RecurrenceStateEnum.Exception;
								using (XmlReader excReader = subTree.ReadSubtree())
								{
									exc.FromXml(excReader);
								}
								// An exception read for a date that already has one replaces it,
								// so each date keeps one exception.
								for (int i = Exceptions.Count - 1; i >= 0; i--)
								{
									if (Exceptions[i].Start.Date == exc.Start.Date && Exceptions[i].ParentRecurrence == _owner)
									{
										_owner.ParentCollection.Days.RemoveAppointment(Exceptions[i]);
										Exceptions.RemoveAt(i);
									}
								}
								_exceptions.Add(exc);
								// DayCollection for appointment is filled, add it to the appointment days
								_owner.ParentCollection.Days.AddAppointment(exc);
							}
						}
						break;
					case "Removed":
						using (XmlReader subTreeRem = reader.ReadSubtree())
						{
							subTreeRem.Read();
							while (subTreeRem.Read() && subTreeRem.NodeType == XmlNodeType.Element)
							{
								Appointment rem = new Appointment();
								rem.BeginEdit();
								rem.RecurrenceState = RecurrenceStateEnum.Removed;
								rem.ParentCollection = _owner.ParentCollection;
								rem.ParentRecurrence = _owner;
								using (XmlReader remReader = subTreeRem.ReadSubtree())
								{
									rem.FromXml(remReader);
								}
								_removed.Add(rem);
								// DayCollection for appointment is filled, add it to the appointment days
								_owner.ParentCollection.Days.AddAppointment(rem);
							}
						}
						break;
				}
			}
			// Simple fields are applied after the loop so the change flag compares the final
			// values against the old ones.
			if (recurrenceType != _recurrenceType)
			{
				_recurrenceType = recurrenceType;
				changedPattern = true;
			}
			if (interval != _interval)
			{
				_interval = interval;
				changedPattern = true;
			}
			if (occurrences != _occurrences)
			{
				_occurrences = occurrences;
				changedPattern = true;
			}
			if (weekDaysMask != _dayOfWeekMask)
			{
				_dayOfWeekMask = weekDaysMask;
				changedPattern = true;
			}
			if (dayOfMonth != _dayOfMonth)
			{
				_dayOfMonth = dayOfMonth;
				changedPattern = true;
			}
			if (monthOfYear != _monthOfYear)
			{
				_monthOfYear = monthOfYear;
				changedPattern = true;
			}
			if (noEndDate != _noEndDate)
			{
				_noEndDate = noEndDate;
				changedPattern = true;
			}
			if (instance != _instance)
			{
				_instance = instance;
				changedPattern = true;
			}
			if (adjustedOccurrences != _adjustedOccurrences)
			{
				_adjustedOccurrences = adjustedOccurrences;
				changedPattern = true;
			}

			if (changedPattern)
				OnDeserialized();
			return changedPattern;
		}

		/// <summary>
		/// Values equal to the defaults used by FromXml are left out, which keeps the output short.
		/// Start, duration and both pattern dates are always written.
		/// </summary>
		internal void ToXml(XmlWriter writer)
		{
			writer.WriteStartElement("RecurrencePattern");
			if (_recurrenceType != RecurrenceTypeEnum.Weekly)
				writer.WriteElementString("RecurrenceType", ((int)_recurrenceType).ToString(CultureInfo.InvariantCulture));
			if (_interval != 1)
				writer.WriteElementString("Interval", _interval.ToString(CultureInfo.InvariantCulture));
			if (_occurrences != 0)
				writer.WriteElementString("Occurrences", _occurrences.ToString(CultureInfo.InvariantCulture));
			if (_dayOfWeekMask != WeekDaysEnum.None)
				writer.WriteElementString("DayOfWeekMask", ((int)_dayOfWeekMask).ToString(CultureInfo.InvariantCulture));
			if (_dayOfMonth != 1)
				writer.WriteElementString("DayOfMonth", _dayOfMonth.ToString(CultureInfo.InvariantCulture));
			if (_monthOfYear != 1)
				writer.WriteElementString("MonthOfYear", _monthOfYear.ToString(CultureInfo.InvariantCulture));
			if (!_noEndDate)
				writer.WriteElementString("NoEndDate", _noEndDate.ToString(CultureInfo.InvariantCulture));
			if (_instance != WeekOfMonthEnum.First)
				writer.WriteElementString("Instance", ((int)_instance).ToString(CultureInfo.InvariantCulture));
			// In UTC mode the start time is written through the data-source conversion in RFC1123
			// form; otherwise in the invariant format.
			if (Info != null && _info.DateTimeKind == DateTimeKind.Utc)
			{
				writer.WriteElementString("Start", _info.ToDataSourceTime(_start).ToString("r", CultureInfo.InvariantCulture));
			}
			else
			{
				writer.WriteElementString("Start", _start.ToString(CultureInfo.InvariantCulture));
			}
			writer.WriteElementString("Duration", _duration.Ticks.ToString(CultureInfo.InvariantCulture));
			writer.WriteElementString("StartDate", _patternStartDate.ToString(CultureInfo.InvariantCulture));
			writer.WriteElementString("EndDate", _patternEndDate.ToString(CultureInfo.InvariantCulture));
			if (_adjustedOccurrences > 0)
				writer.WriteElementString("AdjustedOccurrences", _adjustedOccurrences.ToString(CultureInfo.InvariantCulture));

			if (_exceptions.Count > 0)
			{
				writer.WriteStartElement("Exceptions");
				foreach (Appointment exc in _exceptions)
				{
					exc.ToXml(writer);
				}
				writer.WriteEndElement();
			}
			if (_removed.Count > 0)
			{
				writer.WriteStartElement("Removed");
				foreach (Appointment rem in _removed)
				{
					rem.ToXml(writer);
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}
		private void OnDeserialized()
		{
			_listDays = new List<DayOfWeek>();
			SetDirty();
		}

		internal List<DayOfWeek> GetDaysOfWeek()
		{
			if (_changed)
				Count();
			return _listDays;
		}

		/// <summary>
		/// Like IsValidDate, but also applies the occurrence limit and has a side effect: each
		/// match is counted, and the match that reaches Occurrences + _adjustedOccurrences becomes
		/// _patternEndDate. Dates should therefore be asked in ascending order after a recount.
		/// </summary>
		internal bool IsValid(DateTime date, CalendarInfo info)
		{
			Info = info;
			date = date.Date;
			if (_changed)
				Count(); // recount before the test
			if (date < PatternStartDate.Date || 
				(!NoEndDate && date > _patternEndDate.Date))
				return false;
			// Dates before info.FirstDate are rejected except during the pre-count walk in Count.
			if (!_countingBeforeFirstDate && date < info.FirstDate)
				return false;
			// Once the limit is reached every later date is refused.
			if (Occurrences > 0 &&
				!NoEndDate && count >= Occurrences + _adjustedOccurrences)
				return false;

			bool valid = IsValidDate(date, info);
			if (valid && Occurrences > 0 && !NoEndDate)
			{
				count++;
				if (Occurrences + _adjustedOccurrences == count)
					_patternEndDate = date.Date;
			}
			return valid;
		}
		internal bool IsValidDate(DateTime date, CalendarInfo info)
		{
			Info = info;
			date = date.Date;
			if (date < PatternStartDate.Date ||
				(!NoEndDate && date > _patternEndDate.Date))
				return false;
			
			bool ok = false;
			switch (RecurrenceType)
			{
				case RecurrenceTypeEnum.Daily:
					// Matches every _interval days from the pattern start. Example: interval 3
					// from the 1st gives the 1st, 4th and 7th.
					if ((date - PatternStartDate.Date).TotalDays % _interval == 0)
						ok = true;
					break;
				case RecurrenceTypeEnum.Workdays:
					ok = info.IsWorkingDay(date);
					break;
				case RecurrenceTypeEnum.Monthly:
					// Month distance from the pattern start. Example: start in November, date in
					// March of the next year gives (1 * 12) + 3 - 11 = 4, so interval 2 matches.
					if (((date.Year - PatternStartDate.Year) * 12 + date.Month - PatternStartDate.Month) % _interval == 0)
					{
						int days = info.CultureInfo.Calendar.GetDaysInMonth(date.Year, date.Month);
						// A day past the month end falls back to the last day. Example: DayOfMonth
						// 31 in a 30-day month matches the 30th.
						int day = _dayOfMonth > days ? days : _dayOfMonth;
						if (date.Day == day)
							ok = true;
					}
					break;
				case RecurrenceTypeEnum.MonthlyNth:
					if (((date.Year - PatternStartDate.Year) * 12 + date.Month - PatternStartDate.Month) % _interval == 0)
					{
						if (DayOfWeekMask == WeekDaysEnum.WorkDays)
							ok = info.IsWorkingDay(date) && IsValidInstance(date, info);
						else if (DayOfWeekMask == WeekDaysEnum.WeekendDays)
							ok = !info.IsWorkingDay(date) && IsValidInstance(date, info);
						else
							ok = (_listDays.Count > 0 && _listDays.Contains(date.DayOfWeek) && IsValidInstance(date, info));
					}
					break;
				case RecurrenceTypeEnum.Weekly:
					// True for the first week of each interval block measured from
					// _patternReferencePoint. Example: interval 2 gives weeks 0, 2, 4 after the
					// reference point.
					if ((date - _patternReferencePoint).TotalDays % (7 * _interval) < 7)
						ok = _listDays.Contains(date.DayOfWeek);
					break;
				case RecurrenceTypeEnum.Yearly:
					if (date.Month == _monthOfYear)
					{
						int days = info.CultureInfo.Calendar.GetDaysInMonth(date.Year, date.Month);
						int day = _dayOfMonth > days ? days : _dayOfMonth;
						if (date.Day == day)
							ok = true;
					}
					break;
				case RecurrenceTypeEnum.YearlyNth:
					if (date.Month == _monthOfYear)
					{
						if (DayOfWeekMask == WeekDaysEnum.WorkDays)
							ok = info.IsWorkingDay(date) && IsValidInstance(date, info);
						else if (DayOfWeekMask == WeekDaysEnum.WeekendDays)
							ok = !info.IsWorkingDay(date) && IsValidInstance(date, info);
						else
							ok = (_listDays.Count > 0 && _listDays.Contains(date.DayOfWeek) && IsValidInstance(date, info));
					}
					break;
			}
			return ok;
		}

		/// <summary>
		/// Lists the matching dates in [start, end) clipped to the pattern range. Each date goes
		/// through IsValid, so the occurrence count advances as a side effect.
		/// </summary>
		internal List<DateTime> GetValidDates(DateTime start, DateTime end, CalendarInfo info)
		{
			List<DateTime> list = new List<System.DateTime>();
			DateTime s = start.Date < _patternStartDate ? _patternStartDate : start.Date;
			DateTime e = end.Date > _patternEndDate ? _patternEndDate : end.Date;
			// Equal bounds would give an empty loop, so the end is pushed one minute on to let the
			// single day be checked.
			e = s == e ? s.AddMinutes(1) : e;
			// An open-ended pattern is limited to one year from the start so the loop ends.
			if (e == MaxDate)
				e = s.AddYears(1);
			while (s < e)
			{
				if (IsValid(s, info))
					list.Add(s);
				s = s.AddDays(1);
			}
			return list;
		}

		/// <summary>
		/// Checks that the date is the _instance-th matching day of its month, or the last one for
		/// WeekOfMonthEnum.Last. First the date must be inside the window where that instance can
		/// fall, then no other matching day may lie between the window start and the date.
		/// </summary>
		private bool IsValidInstance(DateTime date, CalendarInfo info)
		{
			bool ok = false;
			if (_instance == WeekOfMonthEnum.Last)
			{
				// First day of the next month; the last instance must fall in the final seven days
				// before it.
				DateTime startDate = new DateTime(date.AddMonths(1).Year, date.AddMonths(1).Month, 1);
				DateTime current = startDate.Subtract(TimeSpan.FromDays(7));
				if (date >= current)
					ok = true;
				// Any later matching day in the month means this one is not the last.
				current = date.AddDays(1);
				while (current < startDate)
				{
					if (DayOfWeekMask == WeekDaysEnum.WorkDays)
					{
						if (info.IsWorkingDay(current))
						{
							ok = false;
							break;
						}
					}
					else if (DayOfWeekMask == WeekDaysEnum.WeekendDays)
					{
						if (!info.IsWorkingDay(current))
						{
							ok = false;
							break;
						}
					}
					else if (_listDays.Contains(current.DayOfWeek))
					{
						ok = false;
						break;
					}
					current = current.AddDays(1);
				}
			}
			else
			{
				DateTime startDate;
				DateTime endDate;
				if (DayOfWeekMask == WeekDaysEnum.EveryDay)
				{
					// For every day the nth instance is simply day n of the month.
					startDate = new DateTime(date.Year, date.Month, (int)_instance);
					endDate = startDate.AddDays(1);
				}
				else if (DayOfWeekMask == WeekDaysEnum.WorkDays)
				{
					int cnt = 0;
					// Starts the day before the 1st so the first step lands on the 1st; steps
					// until the nth working day is found.
					startDate = new DateTime(date.Year, date.Month, 1).AddDays(-1);
					while (cnt < (int)_instance)
					{
						startDate = startDate.AddDays(1);
						if (info.IsWorkingDay(startDate))
							cnt++;
					}
					endDate = startDate.AddDays(1);
				}
				else if (DayOfWeekMask == WeekDaysEnum.WeekendDays)
				{
					int cnt = 0;
					startDate = new DateTime(date.Year, date.Month, 1).AddDays(-1);
					while (cnt < (int)_instance)
					{
						startDate = startDate.AddDays(1);
						if (!info.IsWorkingDay(startDate))
							cnt++;
					}
					endDate = startDate.AddDays(1);
				}
				else
				{
					// Named days: the nth occurrence falls in days 7(n-1)+1 through 7n. Example:
					// Third gives the 15th to the 21st.
					startDate = new DateTime(date.Year, date.Month, 1).AddDays((((int)_instance) - 1) * 7);
					endDate = startDate.AddDays(7);
				}

				if (date >= startDate && date < endDate)
					ok = true;
				// Scans back from the day before the date; an earlier matching day in the window
				// means the date is a later instance.
				endDate = date.AddDays(-1);
				while (startDate < endDate)
				{
					if (DayOfWeekMask == WeekDaysEnum.WorkDays)
					{
						if (info.IsWorkingDay(endDate))
						{
							ok = false;
							break;
						}
					}
					else if (DayOfWeekMask == WeekDaysEnum.WeekendDays)
					{
						if (!info.IsWorkingDay(endDate))
						{
							ok = false;
							break;
						}
					}
					else if (_listDays.Contains(endDate.DayOfWeek))
					{
						ok = false;
						break;
					}
					endDate = endDate.AddDays(-1);
				}
			}
			return ok;
		}

		/// <summary>
		/// Rebuilds cached state: clears the description, expands the day mask into a sorted day
		/// list, sets the weekly reference point and, for occurrence-limited patterns, walks days
		/// forward until IsValid fixes the end date. The count starts at exceptions plus removed
		/// occurrences, so those already count against the limit.
		/// </summary>
		private void Count()
		{
			// Cleared first because IsValid, called below, would otherwise call Count again and
			// recurse.
			_changed = false;
			CalendarInfo info = Info ?? new CalendarInfo();
			_description = "";
			count = Exceptions.Count + RemovedOccurrences.Count;
			_listDays.Clear();
			switch (_dayOfWeekMask)
			{
				case (WeekDaysEnum.EveryDay):
					for (int i = 0; i < 7; i++)
						_listDays.Add((DayOfWeek)i);
					break;
				case (WeekDaysEnum.WorkDays):
					foreach (DayOfWeek workDay in info.WorkDays)
						_listDays.Add(workDay);
					break;
				case (WeekDaysEnum.WeekendDays):
					for (int i = 0; i < 7; i++)
					{
						if (!info.WorkDays.Contains((DayOfWeek)i))
							_listDays.Add((DayOfWeek)i);
					}
					break;
				default:
					Type weekType = typeof(DayOfWeek);
					foreach (DayOfWeek day in new DayOfWeek[] { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday })
					{
						if ((_dayOfWeekMask & (WeekDaysEnum)Enum.Parse(typeof(WeekDaysEnum), Enum.GetName(weekType, day), true)) != WeekDaysEnum.None)
							_listDays.Add(day);
					}
					break;
			}
			_listDays.Sort();
			if (RecurrenceType == RecurrenceTypeEnum.Workdays || RecurrenceType == RecurrenceTypeEnum.Weekly)
			{
				// Moves the start back to the first day of its week. Example: start on a Thursday
				// (4) with WeekStart Monday (1) gives a point three days earlier, so weekly
				// interval blocks begin on a week boundary.
				_patternReferencePoint = PatternStartDate.Date.Subtract(TimeSpan.FromDays(((int)PatternStartDate.DayOfWeek - (int)info.WeekStart + 7) % 7));
				// A weekly pattern with no days can never match, so the end date is set at once
				// instead of letting the loop below run forever.
				if (Occurrences > 0 && !NoEndDate && _listDays.Count == 0 && RecurrenceType == RecurrenceTypeEnum.Weekly)
					_patternEndDate = PatternStartDate.Date;
			}
			if (Occurrences > 0 && !NoEndDate && _listDays.Count == 0 && (RecurrenceType == RecurrenceTypeEnum.MonthlyNth || RecurrenceType == RecurrenceTypeEnum.YearlyNth))
				_patternEndDate = PatternStartDate.Date;
			if (Occurrences > 0)
			{
				// Days before info.FirstDate are not otherwise checked, so they are walked here
				// with the flag set to let IsValid count them toward the limit.
				if (PatternStartDate.Date < info.FirstDate && !_countingBeforeFirstDate)
				{
					_countingBeforeFirstDate = true;
					for (DateTime start = PatternStartDate.Date; start < info.FirstDate; start = start.AddDays(1))
						IsValid(start, info);
					_countingBeforeFirstDate = false;
				}
				if (Occurrences > 0 && !NoEndDate)
				{
					// The exceptions and removed occurrences are taken out for the forward walk
					// and the full count is restored after, so the stored end date lands on the
					// date of the Occurrences + _adjustedOccurrences match.
					int saveCount = count;
					count -= Exceptions.Count + RemovedOccurrences.Count;
					DateTime daysValid = PatternStartDate.Date < info.FirstDate ? info.FirstDate : PatternStartDate.Date;
					// Ends only when IsValid sets _patternEndDate to the date of the last allowed
					// occurrence; a pattern that never matches keeps this loop running.
					while (_patternEndDate == MaxDate)
					{
						IsValid(daysValid, info);
						daysValid = daysValid.AddDays(1);
					}
					count = saveCount;
				}
			}
		}
		/// <summary>
		/// The clone gets its own exception lists and no owner, so changing it does not touch the
		/// original's day cache.
		/// </summary>
		internal RecurrencePattern Copy()
		{
			RecurrencePattern rp = (RecurrencePattern)MemberwiseClone();
			rp._listDays = new List<DayOfWeek>();
			rp._exceptions = Exceptions.Clone();
			rp._removed = RemovedOccurrences.Clone();
			rp.Owner = null;
			rp.SetDirty();
			return rp;
		}
		/// <summary>
		/// Copies all settings, then replaces this pattern's exceptions. Cleanup runs while the old
		/// lists are still in place so their items leave the day cache.
		/// </summary>
		internal void CopyFrom(RecurrencePattern pattern)
		{
			_listDays = new List<DayOfWeek>();
			_info = pattern.Info;
			_recurrenceType = pattern.RecurrenceType;
			_interval = pattern.Interval;
			_occurrences = pattern.Occurrences;
			_adjustedOccurrences = pattern._adjustedOccurrences;
			_dayOfWeekMask = pattern.DayOfWeekMask;
			_dayOfMonth = pattern.DayOfMonth;
			_monthOfYear = pattern.MonthOfYear;
			_noEndDate = pattern.NoEndDate;
			_instance = pattern.Instance;
			_start = pattern.StartTime;
			_duration = pattern.Duration;
			_patternStartDate = pattern.PatternStartDate;
			_patternEndDate = pattern.PatternEndDate;

			Cleanup();
			_exceptions = pattern.Exceptions.Clone();
			_removed = pattern.RemovedOccurrences.Clone();

			SetDirty();
			OnPropertyChanged("Description");
		}

		/// <summary>
		/// Marks for recount. A pattern limited by count gets MaxDate as its end so that Count
		/// searches for the real end date again.
		/// </summary>
		internal void SetDirty()
		{
			_changed = true;
			count = 0;
			if (Occurrences > 0 && !NoEndDate)
				_patternEndDate = MaxDate;
		}
		internal void SetDirty(bool cleanupExceptions)
		{
			if (cleanupExceptions)
			{
				_adjustedOccurrences = 0;
				Cleanup();
			}
			SetDirty();
		}

		internal void Cleanup()
		{
			if (_owner != null)
			{
				AppointmentCollection coll = _owner.ParentCollection;
				if (coll != null)
				{
					DayCollection days = coll.Days;

					foreach (Appointment appExc in _exceptions)
						days.RemoveAppointment(appExc);
					foreach (Appointment remApp in _removed)
						days.RemoveAppointment(remApp);
				}
			}
			_exceptions.Clear();
			_removed.Clear();
		}
		#endregion

		#region INotifyPropertyChanged Members
		event PropertyChangedEventHandler PropertyChanged;
		event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
		{
			add { PropertyChanged += value; }
			remove { PropertyChanged -= value; }
		}
		/// <summary>
		/// Raises the <see cref="E:PropertyChanged" /> event.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Only the first change after a recount clears exceptions and removed occurrences;
			// later changes before the next recount keep them. The description notification never
			// clears anything.
			SetDirty(!_changed && propertyName != "Description");
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			// Every property change is followed by one extra Description notification; passing
			// "Description" here stops the recursion.
			if (propertyName != "Description")
			{
				_description = "";
				OnPropertyChanged("Description");
			}
		}
		#endregion
	}
}
