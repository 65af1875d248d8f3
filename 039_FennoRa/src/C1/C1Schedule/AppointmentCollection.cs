using System;
using System.Collections.Generic;

namespace C1.C1Schedule
{
	/// <summary>
	/// The appointments of a schedule storage. Recurring masters stand in it; their occurrences
	/// are made from the pattern when a range of time is asked for (<see cref="GetOccurrences(DateTime, DateTime)"/>)
	/// and kept in <see cref="Days"/>.
	/// </summary>
	public class AppointmentCollection : BaseCollection<Appointment>
	{
		private readonly C1ScheduleStorage _scheduleStorage;
		private readonly ReminderCollection _reminders;
		private readonly ActionCollection _actions;
		private readonly CalendarInfo _info;

		internal AppointmentCollection(AppointmentStorage owner, C1ScheduleStorage scheduleStorage, ReminderCollection reminders,
			CalendarInfo info, ActionCollection actions)
			: base(owner)
		{
			_scheduleStorage = scheduleStorage;
			_reminders = reminders;
			_info = info;
			_actions = actions;
		}

		#region events
		/// <summary>
		/// Occurs when an appointment has been added.
		/// </summary>
		public event EventHandler<AppointmentEventArgs> AppointmentAdded;

		/// <summary>
		/// Occurs when an appointment has been changed.
		/// </summary>
		public event EventHandler<AppointmentEventArgs> AppointmentChanged;

		/// <summary>
		/// Occurs when an appointment has been removed.
		/// </summary>
		public event EventHandler<AppointmentEventArgs> AppointmentRemoved;

		/// <summary>
		/// Occurs when the recurrence state of an appointment has changed.
		/// </summary>
		public event EventHandler<AppointmentEventArgs> AppointmentRecurrenceStateChanged;

		/// <summary>
		/// Occurs when the custom action of an appointment comes due.
		/// </summary>
		public event CancelAppointmentEventHandler AppointmentCustomAction;

		internal void OnAppointmentChanged(Appointment app)
		{
			if (AppointmentChanged != null)
				AppointmentChanged(this, new AppointmentEventArgs(app));
		}

		internal void OnAppointmentRecurrenceStateChanged(Appointment app)
		{
			if (AppointmentRecurrenceStateChanged != null)
				AppointmentRecurrenceStateChanged(this, new AppointmentEventArgs(app));
		}

		internal void OnAppointmentCustomAction(Action action, CancelAppointmentEventArgs e)
		{
			if (AppointmentCustomAction != null)
				AppointmentCustomAction(action, e);
		}
		#endregion

		#region properties
		internal C1ScheduleStorage ScheduleStorage
		{
			get { return _scheduleStorage; }
		}

		/// <summary>
		/// Gets the storage that keeps the collection.
		/// </summary>
		public AppointmentStorage ParentStorage
		{
			get { return (AppointmentStorage)OwnerInternal; }
		}

		/// <summary>
		/// Gets the days that hold the appointments and occurrences made so far.
		/// </summary>
		public DayCollection Days
		{
			get { return _scheduleStorage.Days; }
		}

		/// <summary>
		/// Gets the reminders of the appointments.
		/// </summary>
		public ReminderCollection Reminders
		{
			get { return _reminders; }
		}

		/// <summary>
		/// Gets the custom actions of the appointments.
		/// </summary>
		public ActionCollection Actions
		{
			get { return _actions; }
		}

		/// <summary>
		/// Gets the calendar information used to expand recurrences.
		/// </summary>
		public CalendarInfo CalendarInfo
		{
			get { return _info; }
		}
		#endregion

		#region occurrences
		/// <summary>
		/// Returns the appointments and occurrences that take place in the specified range of time.
		/// </summary>
		public AppointmentList GetOccurrences(DateTime start, DateTime end)
		{
			AppointmentList list = new AppointmentList(this);
			foreach (Appointment app in GetItems())
				AddOccurrences(list, app, start, end);
			return list;
		}

		/// <summary>
		/// Returns the specified appointment, or the occurrences of the specified recurring appointment,
		/// that take place in the specified range of time.
		/// </summary>
		public AppointmentList GetOccurrences(Appointment appointment, DateTime start, DateTime end)
		{
			AppointmentList list = new AppointmentList(this);
			if (appointment != null)
				AddOccurrences(list, appointment, start, end);
			return list;
		}

		private void AddOccurrences(AppointmentList list, Appointment app, DateTime start, DateTime end)
		{
			if (app.RecurrenceState == RecurrenceStateEnum.Master && app.IsRecurring)
			{
				RecurrencePattern pattern = app.GetRecurrencePattern();
				DateTime date = (start - pattern.Duration).Date;
				if (date < pattern.PatternStartDate)
					date = pattern.PatternStartDate;
				for (; date < end; date = date.AddDays(1))
				{
					Appointment occurrence = pattern.GetOccurrence(date, _info);
					if (occurrence != null && Intersects(occurrence, start, end))
						list.Add(occurrence);
				}
			}
			else if (app.RecurrenceState != RecurrenceStateEnum.Removed && Intersects(app, start, end))
				list.Add(app);
		}

		private static bool Intersects(Appointment app, DateTime start, DateTime end)
		{
			if (app.Duration == TimeSpan.Zero)
				return app.Start >= start && app.Start < end;
			return app.Start < end && app.End > start;
		}

		/// <summary>
		/// Makes the occurrences of the calendar's range of dates again.
		/// </summary>
		/// <param name="clear">Whether the occurrences made before are dropped first.</param>
		public void RefreshData(bool clear)
		{
			if (clear)
			{
				foreach (Appointment app in GetItems())
				{
					if (app.IsRecurring)
						ClearOccurrences(app);
				}
			}
			RefreshData(_info.FirstDate, _info.LastTime);
		}

		/// <summary>
		/// Makes the occurrences of the specified range of time, so that its days hold them.
		/// </summary>
		public void RefreshData(DateTime start, DateTime end)
		{
			Days.BeginUpdate();
			try
			{
				for (DateTime date = start.Date; date < end; date = date.AddDays(1))
					Days[date].Loaded = true;
				GetOccurrences(start, end);
			}
			finally
			{
				Days.EndUpdate();
			}
		}

		/// <summary>
		/// Drops the occurrences made from the pattern of a master (exceptions and removed occurrences stay).
		/// </summary>
		internal void ClearOccurrences(Appointment master)
		{
			foreach (Appointment occurrence in Days.RemoveOccurrences(master))
			{
				if (occurrence.Reminder != null)
					_reminders.Remove(occurrence.Reminder);
				if (occurrence.Action != null)
					_actions.Remove(occurrence.Action);
			}
		}

		/// <summary>
		/// Puts an appointment back into the days its state asks for.
		/// </summary>
		internal void RefreshDays(Appointment app)
		{
			Days.RemoveAppointment(app);
			if (app.RecurrenceState == RecurrenceStateEnum.NotRecurring)
				Days.AddAppointment(app);
		}
		#endregion

		#region overrides
		/// <summary>
		/// Adds an appointment; it joins the days, and its reminder and action are scheduled.
		/// </summary>
		protected override void InsertItem(int index, Appointment item)
		{
			if (Contains(item.Id))
				return;
			item.ParentCollection = this;
			base.InsertItem(index, item);
			item._inCollection = true;
			if (item.RecurrenceState == RecurrenceStateEnum.NotRecurring)
			{
				Days.AddAppointment(item);
				if (item.ReminderSet)
					item.SetReminder();
				if (item.Action != null)
					_actions.Add(item.Action);
			}
			if (AppointmentAdded != null)
				AppointmentAdded(this, new AppointmentEventArgs(item));
		}

		/// <summary>
		/// Removes an appointment with its occurrences, reminders and actions.
		/// </summary>
		protected override void RemoveItem(int index)
		{
			Appointment item = this[index];
			Release(item);
			base.RemoveItem(index);
			item._inCollection = false;
			if (AppointmentRemoved != null)
				AppointmentRemoved(this, new AppointmentEventArgs(item));
		}

		/// <summary>
		/// Removes all appointments.
		/// </summary>
		protected override void ClearItems()
		{
			Days.ClearAppointments();
			_reminders.Clear();
			_actions.Clear();
			foreach (Appointment item in Items)
				item._inCollection = false;
			base.ClearItems();
		}

		private void Release(Appointment item)
		{
			if (item.IsRecurring)
			{
				ClearOccurrences(item);
				RecurrencePattern pattern = item.GetRecurrencePattern();
				foreach (Appointment exc in pattern.Exceptions)
				{
					Days.RemoveAppointment(exc);
					if (exc.Reminder != null)
						_reminders.Remove(exc.Reminder);
				}
				foreach (Appointment rem in pattern.RemovedOccurrences)
					Days.RemoveAppointment(rem);
			}
			Days.RemoveAppointment(item);
			if (item.Reminder != null)
				_reminders.Remove(item.Reminder);
			if (item.Action != null)
				_actions.Remove(item.Action);
		}
		#endregion
	}

	/// <summary>
	/// Orders appointments by start, longer ones first at the same start.
	/// </summary>
	public class AppointmentComparer : Comparer<Appointment>
	{
		private static AppointmentComparer _default;

		/// <summary>
		/// Gets the default comparer.
		/// </summary>
		public static new AppointmentComparer Default
		{
			get { return _default ?? (_default = new AppointmentComparer()); }
		}

		/// <summary>
		/// Compares two appointments by start, then by duration (longer first), then by subject.
		/// </summary>
		public override int Compare(Appointment x, Appointment y)
		{
			if (ReferenceEquals(x, y))
				return 0;
			if (x == null)
				return -1;
			if (y == null)
				return 1;
			int result = x.Start.CompareTo(y.Start);
			if (result == 0)
				result = y.Duration.CompareTo(x.Duration);
			if (result == 0)
				result = string.Compare(x.Subject, y.Subject, StringComparison.CurrentCulture);
			return result;
		}
	}

	/// <summary>
	/// The days of a schedule: for each date, the appointments and occurrences that take place on it.
	/// The dates that hold any appointment are kept in a list of bolded dates.
	/// </summary>
	public class DayCollection
	{
		private readonly Dictionary<DateTime, Day> _days = new Dictionary<DateTime, Day>();
		private readonly CalendarInfo _info;
		private int _updating;
		private bool _boldedChanged;
		internal AppointmentCollection _parentCollection;
		internal readonly DateList _boldedDates = new DateList();

		internal DayCollection(CalendarInfo info)
		{
			_info = info;
		}

		/// <summary>
		/// Occurs when the list of dates holding appointments has changed.
		/// </summary>
		public event EventHandler BoldedDatesChanged;

		/// <summary>
		/// Gets the day of the specified date (made when it is first asked for).
		/// </summary>
		public Day this[DateTime date]
		{
			get
			{
				date = date.Date;
				Day day;
				if (!_days.TryGetValue(date, out day))
				{
					day = new Day(this, date);
					_days.Add(date, day);
				}
				return day;
			}
		}

		/// <summary>
		/// Gets whether the day of the specified date has been made or loaded.
		/// </summary>
		public bool Contains(DateTime date)
		{
			Day day;
			return _days.TryGetValue(date.Date, out day) && (day.Loaded || day.Appointments.Count > 0);
		}

		internal void BeginUpdate()
		{
			_updating++;
		}

		internal void EndUpdate()
		{
			if (_updating > 0 && --_updating == 0 && _boldedChanged)
				OnBoldedDatesChanged();
		}

		private void OnBoldedDatesChanged()
		{
			_boldedChanged = true;
			if (_updating > 0)
				return;
			_boldedChanged = false;
			if (BoldedDatesChanged != null)
				BoldedDatesChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Adds an appointment to each day it covers.
		/// </summary>
		internal void AddAppointment(Appointment app)
		{
			for (DateTime date = app.Start.Date; date <= app.LastDay; date = date.AddDays(1))
			{
				Day day = this[date];
				if (day.Appointments.Contains(app))
					continue;
				day.Appointments.Add(app);
				if (app.RecurrenceState != RecurrenceStateEnum.Removed)
					UpdateBolded(day);
			}
		}

		/// <summary>
		/// Removes an appointment from every day that holds it.
		/// </summary>
		internal void RemoveAppointment(Appointment app)
		{
			foreach (Day day in _days.Values)
			{
				if (day.Appointments.Remove(app))
					UpdateBolded(day);
			}
		}

		/// <summary>
		/// Gets whether any day holds the appointment.
		/// </summary>
		internal bool Holds(Appointment app)
		{
			DateTime date = app.Start.Date;
			Day day;
			return _days.TryGetValue(date, out day) && day.Appointments.Contains(app);
		}

		/// <summary>
		/// Removes the occurrences made from the pattern of a master and returns them.
		/// </summary>
		internal List<Appointment> RemoveOccurrences(Appointment master)
		{
			List<Appointment> removed = new List<Appointment>();
			foreach (Day day in _days.Values)
			{
				bool changed = false;
				for (int i = day.Appointments.Count - 1; i >= 0; i--)
				{
					Appointment app = day.Appointments[i];
					if (app.ParentRecurrence == master && app.RecurrenceState == RecurrenceStateEnum.Occurrence)
					{
						day.Appointments.RemoveAt(i);
						if (!removed.Contains(app))
							removed.Add(app);
						changed = true;
					}
				}
				if (changed)
					UpdateBolded(day);
			}
			return removed;
		}

		/// <summary>
		/// Forgets every day.
		/// </summary>
		internal void ClearAppointments()
		{
			_days.Clear();
			if (_boldedDates.Count > 0)
			{
				_boldedDates.Clear();
				OnBoldedDatesChanged();
			}
		}

		private void UpdateBolded(Day day)
		{
			bool bolded = false;
			foreach (Appointment app in day.Appointments)
			{
				if (app.RecurrenceState != RecurrenceStateEnum.Removed)
				{
					bolded = true;
					break;
				}
			}
			if (bolded == _boldedDates.Contains(day.Date))
				return;
			if (bolded)
				_boldedDates.Add(day.Date);
			else
				_boldedDates.Remove(day.Date);
			OnBoldedDatesChanged();
		}
	}

	/// <summary>
	/// One date of a <see cref="DayCollection"/> and the appointments that take place on it.
	/// </summary>
	public class Day
	{
		private readonly DateTime _date;
		private readonly List<Appointment> _appointments = new List<Appointment>();

		internal Day(DayCollection owner, DateTime date)
		{
			_date = date;
		}

		/// <summary>
		/// Gets the date of the day.
		/// </summary>
		public DateTime Date
		{
			get { return _date; }
		}

		/// <summary>
		/// Gets the appointments of the day.
		/// </summary>
		public List<Appointment> Appointments
		{
			get { return _appointments; }
		}

		/// <summary>
		/// Whether the occurrences of the day have been made.
		/// </summary>
		internal bool Loaded { get; set; }

		/// <summary>
		/// Returns the occurrence or exception of the specified master that the day holds.
		/// </summary>
		internal Appointment GetOccurrence(Appointment master)
		{
			foreach (Appointment app in _appointments)
			{
				if (app.ParentRecurrence == master && app.RecurrenceState != RecurrenceStateEnum.Removed && app.Start.Date == _date)
					return app;
			}
			return null;
		}
	}
}
