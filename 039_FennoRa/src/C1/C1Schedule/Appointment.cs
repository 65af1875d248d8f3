using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Xml;
using FennoRa.Schedule.Resources;

namespace C1.C1Schedule
{
	/// <summary>
	/// Represents an appointment: a single one, the master of a recurring series, one of its
	/// occurrences, an occurrence changed by the user (exception) or one removed from the series.
	/// </summary>
	public class Appointment : BasePersistableObject
	{
		#region fields
		private DateTime _start;
		private TimeSpan _duration;
		private bool _allDayEvent;
		private string _subject = string.Empty;
		private string _body = string.Empty;
		private string _location = string.Empty;
		private string _customData = string.Empty;
		private string _appointmentType = string.Empty;
		private bool _private;
		private ImportanceEnum _importance = ImportanceEnum.Normal;
		private SensitivityEnum _sensitivity = SensitivityEnum.Normal;
		private Label _label;
		private Status _busyStatus;
		private Contact _owner;
		private CategoryList _categories;
		private ContactList _links;
		private ResourceList _resources;
		private bool _reminderSet;
		private bool _reminderPlaySound = true;
		private bool _reminderOverrideDefault;
		private TimeSpan _reminderTimeBeforeStart = TimeSpan.FromMinutes(15);
		private Reminder _reminder;
		private Action _action;
		private RecurrenceStateEnum _recurrenceState = RecurrenceStateEnum.NotRecurring;
		private RecurrencePattern _pattern;
		private Appointment _parentRecurrence;
		private AppointmentCollection _parentCollection;
		private object _tag;
		/// <summary>Whether the appointment stands in its collection.</summary>
		internal bool _inCollection;
		private Appointment _saved;
		#endregion

		#region ctors
		/// <summary>
		/// Creates an appointment that starts at the next half hour and lasts half an hour.
		/// </summary>
		public Appointment()
		{
			DateTime now = DateTime.Now;
			_start = now.Date.AddMinutes(Math.Ceiling(now.TimeOfDay.TotalMinutes / 30) * 30);
			_duration = TimeSpan.FromMinutes(30);
			_categories = new CategoryList((CategoryCollection)null);
			_links = new ContactList((ContactCollection)null);
			_resources = new ResourceList((ResourceCollection)null);
			AttachLists();
		}

		/// <summary>
		/// Creates an appointment with the specified start and end.
		/// </summary>
		public Appointment(DateTime start, DateTime end)
			: this()
		{
			if (end < start)
				throw new ArgumentException(C1_Schedule_Exceptions.StartEndValidationFailed);
			_start = start;
			_duration = end - start;
		}

		/// <summary>
		/// Creates an appointment with the specified start and duration.
		/// </summary>
		public Appointment(DateTime start, TimeSpan duration)
			: this(start, start + duration)
		{
		}
		#endregion

		#region times
		/// <summary>
		/// Gets or sets the start of the appointment; the duration is kept.
		/// </summary>
		public DateTime Start
		{
			get { return _start; }
			set
			{
				if (_start != value)
				{
					Relocate(delegate { _start = value; });
					OnPropertyChanged("Start");
					OnPropertyChanged("End");
				}
			}
		}

		/// <summary>
		/// Gets or sets the end of the appointment; it may not be earlier than the start.
		/// </summary>
		public DateTime End
		{
			get { return _start + _duration; }
			set
			{
				if (value < _start)
					throw new ArgumentException(C1_Schedule_Exceptions.StartEndValidationFailed);
				if (End != value)
				{
					Relocate(delegate { _duration = value - _start; });
					OnPropertyChanged("End");
					OnPropertyChanged("Duration");
				}
			}
		}

		/// <summary>
		/// Gets or sets the duration of the appointment.
		/// </summary>
		public TimeSpan Duration
		{
			get { return _duration; }
			set
			{
				if (value < TimeSpan.Zero)
					throw new ArgumentException(C1_Schedule_Exceptions.StartEndValidationFailed);
				if (_duration != value)
				{
					Relocate(delegate { _duration = value; });
					OnPropertyChanged("Duration");
					OnPropertyChanged("End");
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the appointment lasts whole days.
		/// </summary>
		public bool AllDayEvent
		{
			get { return _allDayEvent; }
			set
			{
				if (_allDayEvent != value)
				{
					_allDayEvent = value;
					if (value)
					{
						Relocate(delegate
						{
							DateTime end = End;
							_start = _start.Date;
							DateTime endDate = end.Date < end ? end.Date.AddDays(1) : end.Date;
							if (endDate <= _start)
								endDate = _start.AddDays(1);
							_duration = endDate - _start;
						});
						OnPropertyChanged("Start");
						OnPropertyChanged("End");
						OnPropertyChanged("Duration");
					}
					OnPropertyChanged("AllDayEvent");
				}
			}
		}

		/// <summary>
		/// Gets whether the appointment lasts whole days or covers more than one day.
		/// </summary>
		public bool IsAllDayOrMultiDay
		{
			get { return _allDayEvent || _start.Date != LastDay; }
		}

		/// <summary>
		/// The last day the appointment covers (an end at midnight belongs to the day before).
		/// </summary>
		internal DateTime LastDay
		{
			get
			{
				DateTime end = End;
				return end > _start && end == end.Date ? end.AddDays(-1).Date : end.Date;
			}
		}

		/// <summary>
		/// Sets both times at once (as read from a data source).
		/// </summary>
		internal void SetTimes(DateTime start, DateTime end)
		{
			Relocate(delegate
			{
				_start = start;
				_duration = end - start;
			});
			OnPropertyChanged("Start");
			OnPropertyChanged("End");
			OnPropertyChanged("Duration");
		}

		internal void SetStart(DateTime start)
		{
			_start = start;
		}

		internal void SetDuration(TimeSpan duration)
		{
			_duration = duration;
		}

		/// <summary>
		/// Changes the times of an appointment kept in the days of its collection, keeping the
		/// days and its reminder in step.
		/// </summary>
		private void Relocate(System.Action change)
		{
			DayCollection days = _parentCollection != null ? _parentCollection.Days : null;
			bool listed = days != null && days.Holds(this);
			if (listed)
				days.RemoveAppointment(this);
			change();
			if (listed)
				days.AddAppointment(this);
			if (_recurrenceState == RecurrenceStateEnum.Master && _pattern != null)
				_pattern.SetDirty();
			if (_reminder != null)
				_reminder.Reschedule();
		}
		#endregion

		#region properties
		/// <summary>
		/// Gets or sets the subject of the appointment.
		/// </summary>
		public string Subject
		{
			get { return _subject; }
			set { if (_subject != value) { _subject = value ?? string.Empty; OnPropertyChanged("Subject"); } }
		}

		/// <summary>
		/// Gets or sets the text of the appointment.
		/// </summary>
		public string Body
		{
			get { return _body; }
			set { if (_body != value) { _body = value ?? string.Empty; OnPropertyChanged("Body"); } }
		}

		/// <summary>
		/// Gets or sets the location of the appointment.
		/// </summary>
		public string Location
		{
			get { return _location; }
			set { if (_location != value) { _location = value ?? string.Empty; OnPropertyChanged("Location"); } }
		}

		/// <summary>
		/// Gets or sets custom data kept with the appointment.
		/// </summary>
		public string CustomData
		{
			get { return _customData; }
			set { if (_customData != value) { _customData = value ?? string.Empty; OnPropertyChanged("CustomData"); } }
		}

		/// <summary>
		/// Gets or sets a custom type name of the appointment.
		/// </summary>
		public string AppointmentType
		{
			get { return _appointmentType; }
			set { if (_appointmentType != value) { _appointmentType = value ?? string.Empty; OnPropertyChanged("AppointmentType"); } }
		}

		/// <summary>
		/// Gets or sets whether the appointment is private.
		/// </summary>
		public bool Private
		{
			get { return _private; }
			set { if (_private != value) { _private = value; OnPropertyChanged("Private"); } }
		}

		/// <summary>
		/// Gets or sets the importance of the appointment.
		/// </summary>
		public ImportanceEnum Importance
		{
			get { return _importance; }
			set { if (_importance != value) { _importance = value; OnPropertyChanged("Importance"); } }
		}

		/// <summary>
		/// Gets or sets the sensitivity of the appointment.
		/// </summary>
		public SensitivityEnum Sensitivity
		{
			get { return _sensitivity; }
			set { if (_sensitivity != value) { _sensitivity = value; OnPropertyChanged("Sensitivity"); } }
		}

		/// <summary>
		/// Gets or sets the label of the appointment.
		/// </summary>
		public Label Label
		{
			get { return _label; }
			set { if (_label != value) { _label = value; OnPropertyChanged("Label"); } }
		}

		/// <summary>
		/// Gets or sets the availability status shown for the appointment's time.
		/// </summary>
		public Status BusyStatus
		{
			get { return _busyStatus; }
			set { if (_busyStatus != value) { _busyStatus = value; OnPropertyChanged("BusyStatus"); } }
		}

		/// <summary>
		/// Gets or sets the owner of the appointment.
		/// </summary>
		public Contact Owner
		{
			get { return _owner; }
			set { if (_owner != value) { _owner = value; OnPropertyChanged("Owner"); } }
		}

		/// <summary>
		/// Gets the categories of the appointment.
		/// </summary>
		public CategoryList Categories
		{
			get { return _categories; }
		}

		/// <summary>
		/// Gets the contacts linked to the appointment.
		/// </summary>
		public ContactList Links
		{
			get { return _links; }
		}

		/// <summary>
		/// Gets the resources of the appointment.
		/// </summary>
		public ResourceList Resources
		{
			get { return _resources; }
		}

		/// <summary>
		/// Gets or sets an object kept with the appointment; it is not saved.
		/// </summary>
		public object Tag
		{
			get { return _tag; }
			set { _tag = value; }
		}

		/// <summary>
		/// Gets the custom action of the appointment, if one is set.
		/// </summary>
		public Action Action
		{
			get { return _action; }
		}

		internal void SetAction(Action action)
		{
			_action = action == null ? null : new Action(this, action);
		}

		private void AttachLists()
		{
			((INotifyCollectionChanged)_categories).CollectionChanged += List_CollectionChanged;
			((INotifyCollectionChanged)_links).CollectionChanged += List_CollectionChanged;
			((INotifyCollectionChanged)_resources).CollectionChanged += List_CollectionChanged;
		}

		private void List_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			OnPropertyChanged(sender == _categories ? "Categories" : sender == _links ? "Links" : "Resources");
		}
		#endregion

		#region reminder
		/// <summary>
		/// Gets or sets whether a reminder is set for the appointment.
		/// </summary>
		public bool ReminderSet
		{
			get { return _reminderSet; }
			set
			{
				if (_reminderSet != value)
				{
					_reminderSet = value;
					if (value)
						SetReminder();
					else
						ClearReminder();
					OnPropertyChanged("ReminderSet");
				}
			}
		}

		/// <summary>
		/// Gets or sets how long before the start the reminder comes due.
		/// </summary>
		public TimeSpan ReminderTimeBeforeStart
		{
			get { return _reminderTimeBeforeStart; }
			set
			{
				if (_reminderTimeBeforeStart != value)
				{
					_reminderTimeBeforeStart = value;
					if (_reminder != null)
						_reminder.Reschedule();
					OnPropertyChanged("ReminderTimeBeforeStart");
				}
			}
		}

		/// <summary>
		/// Gets or sets whether a sound is played when the reminder comes due.
		/// </summary>
		public bool ReminderPlaySound
		{
			get { return _reminderPlaySound; }
			set { if (_reminderPlaySound != value) { _reminderPlaySound = value; OnPropertyChanged("ReminderPlaySound"); } }
		}

		/// <summary>
		/// Gets or sets whether the reminder of the appointment overrides the default reminder settings.
		/// </summary>
		public bool ReminderOverrideDefault
		{
			get { return _reminderOverrideDefault; }
			set { if (_reminderOverrideDefault != value) { _reminderOverrideDefault = value; OnPropertyChanged("ReminderOverrideDefault"); } }
		}

		/// <summary>
		/// Gets the reminder of the appointment; null when no reminder is set.
		/// </summary>
		public Reminder Reminder
		{
			get { return _reminder; }
		}

		/// <summary>
		/// Creates the reminder of the appointment and hands it to the collection's reminders.
		/// A recurring master gets none: each of its occurrences gets its own.
		/// </summary>
		internal void SetReminder()
		{
			_reminderSet = true;
			if (_reminder == null)
				_reminder = new Reminder(this);
			if (_recurrenceState != RecurrenceStateEnum.Master && _recurrenceState != RecurrenceStateEnum.Removed
				&& _parentCollection != null && _parentCollection.Contains(this))
				_parentCollection.Reminders.Add(_reminder);
		}

		private void ClearReminder()
		{
			Reminder reminder = _reminder;
			_reminder = null;
			if (reminder != null && _parentCollection != null)
				_parentCollection.Reminders.Remove(reminder);
		}
		#endregion

		#region recurrence
		/// <summary>
		/// Gets or sets the recurrence state of the appointment. A single appointment set to
		/// <see cref="RecurrenceStateEnum.Master"/> gets a recurrence pattern, a master set to
		/// <see cref="RecurrenceStateEnum.NotRecurring"/> loses it; an appointment set to
		/// NotRecurring belongs to no series.
		/// </summary>
		public RecurrenceStateEnum RecurrenceState
		{
			get { return _recurrenceState; }
			set
			{
				if (_recurrenceState == value)
					return;
				RecurrenceStateEnum old = _recurrenceState;
				_recurrenceState = value;
				if (value == RecurrenceStateEnum.NotRecurring)
				{
					_parentRecurrence = null;
					if (old == RecurrenceStateEnum.Master)
					{
						_recurrenceState = RecurrenceStateEnum.Master;
						ClearRecurrencePattern();
						return;
					}
				}
				else if (value == RecurrenceStateEnum.Master && _parentRecurrence == null && _pattern == null)
				{
					_recurrenceState = old;
					GetRecurrencePattern();
					return;
				}
				OnPropertyChanged("RecurrenceState");
				OnPropertyChanged("IsRecurring");
				if (_parentCollection != null && _parentCollection.Contains(this))
				{
					_parentCollection.RefreshDays(this);
					_parentCollection.OnAppointmentRecurrenceStateChanged(this);
				}
			}
		}

		/// <summary>
		/// Makes an occurrence an exception of its series, or removes it from the series; the series has changed.
		/// </summary>
		private void ChangeInSeries(RecurrenceStateEnum value)
		{
			RecurrencePattern pattern = _parentRecurrence.GetRecurrencePattern();
			if (_recurrenceState == RecurrenceStateEnum.Exception)
				pattern.Exceptions.Remove(this);
			if (value == RecurrenceStateEnum.Exception)
				pattern.Exceptions.Add(this);
			else
			{
				pattern.RemovedOccurrences.Add(this);
				if (_parentCollection != null)
				{
					_parentCollection.Days.RemoveAppointment(this);
					if (_action != null)
						_parentCollection.Actions.Remove(_action);
				}
				ClearReminder();
			}
			RecurrenceState = value;
			_parentRecurrence.SetDirty();
		}

		/// <summary>
		/// Gets whether the appointment is the master of a recurring series.
		/// </summary>
		public bool IsRecurring
		{
			get { return _recurrenceState == RecurrenceStateEnum.Master && _pattern != null; }
		}

		/// <summary>
		/// Gets the master of the series this appointment belongs to; null for a single appointment or a master.
		/// </summary>
		public Appointment ParentRecurrence
		{
			get { return _parentRecurrence; }
			internal set { _parentRecurrence = value; }
		}

		/// <summary>
		/// Returns the recurrence pattern of the appointment, making it the master of a series
		/// (weekly on the start's day by default) when it has none.
		/// </summary>
		public RecurrencePattern GetRecurrencePattern()
		{
			if (_parentRecurrence != null)
				return _parentRecurrence.GetRecurrencePattern();
			if (_pattern == null)
			{
				bool listed = _parentCollection != null && _parentCollection.Contains(this);
				if (listed)
					_parentCollection.Days.RemoveAppointment(this);
				ClearReminder();
				_pattern = new RecurrencePattern(this);
				((System.ComponentModel.INotifyPropertyChanged)_pattern).PropertyChanged += Pattern_PropertyChanged;
				if (_recurrenceState != RecurrenceStateEnum.Master)
				{
					_recurrenceState = RecurrenceStateEnum.Master;
					OnPropertyChanged("RecurrenceState");
					OnPropertyChanged("IsRecurring");
					if (listed)
						_parentCollection.OnAppointmentRecurrenceStateChanged(this);
				}
			}
			return _pattern;
		}

		/// <summary>
		/// Removes the recurrence pattern; the appointment becomes a single one again.
		/// </summary>
		public void ClearRecurrencePattern()
		{
			if (_pattern == null)
				return;
			ClearOccurrences();
			_pattern.Cleanup();
			((System.ComponentModel.INotifyPropertyChanged)_pattern).PropertyChanged -= Pattern_PropertyChanged;
			_pattern = null;
			bool listed = _parentCollection != null && _parentCollection.Contains(this);
			if (_recurrenceState == RecurrenceStateEnum.Master)
			{
				_recurrenceState = RecurrenceStateEnum.NotRecurring;
				if (listed)
				{
					_parentCollection.Days.AddAppointment(this);
					if (_reminderSet)
						SetReminder();
					_parentCollection.OnAppointmentRecurrenceStateChanged(this);
				}
				OnPropertyChanged("RecurrenceState");
				OnPropertyChanged("IsRecurring");
			}
		}

		private void Pattern_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Description")
				return;
			ClearOccurrences();
			OnPropertyChanged("RecurrencePattern");
		}

		/// <summary>
		/// Forgets the generated occurrences of a master so they are made again from its pattern.
		/// </summary>
		internal void ClearOccurrences()
		{
			if (_parentCollection != null)
				_parentCollection.ClearOccurrences(this);
		}

		/// <summary>
		/// Copies the recurrence of the specified appointment (or its absence) to this one.
		/// </summary>
		public void CopyPatternFrom(Appointment appointment)
		{
			if (appointment == null)
				throw new ArgumentNullException("appointment");
			if (appointment._pattern == null)
			{
				ClearRecurrencePattern();
				return;
			}
			RecurrencePattern pattern = GetRecurrencePattern();
			ClearOccurrences();
			pattern.CopyFrom(appointment._pattern);
			pattern.Owner = this;
			OnPropertyChanged("RecurrencePattern");
		}

		/// <summary>
		/// Makes a new occurrence of this master; its times are set by the caller.
		/// </summary>
		internal Appointment CopyForPattern()
		{
			Appointment app = new Appointment();
			app.CopyProperties(this);
			app._parentCollection = _parentCollection;
			app._parentRecurrence = this;
			app._recurrenceState = RecurrenceStateEnum.Occurrence;
			return app;
		}
		#endregion

		#region collection
		/// <summary>
		/// Gets or sets the collection the appointment belongs to.
		/// </summary>
		public AppointmentCollection ParentCollection
		{
			get { return _parentCollection; }
			set
			{
				_parentCollection = value;
				if (_pattern != null)
					_pattern.Owner = this;
			}
		}

		/// <summary>
		/// Deletes the appointment: an occurrence or exception is removed from its series, any other
		/// appointment from its collection.
		/// </summary>
		public void Delete()
		{
			if (_parentRecurrence != null && (_recurrenceState == RecurrenceStateEnum.Occurrence || _recurrenceState == RecurrenceStateEnum.Exception))
			{
				ChangeInSeries(RecurrenceStateEnum.Removed);
			}
			else if (_parentCollection != null)
				_parentCollection.Remove(this);
		}

		/// <summary>
		/// Gets whether the appointment belongs to the group of the specified owner, when
		/// appointments are grouped by "Category", "Contact", "Owner" or "Resource". The group of
		/// a null owner holds the appointments that have no such value.
		/// </summary>
		public bool IsGroupMember(BaseObject owner, string groupBy)
		{
			Appointment app = _parentRecurrence ?? this;
			switch (groupBy)
			{
				case "Category":
					return owner == null ? app._categories.Count == 0 : app._categories.Contains(owner as Category);
				case "Contact":
					return owner == null ? app._links.Count == 0 : app._links.Contains(owner as Contact);
				case "Owner":
					return owner == null ? app._owner == null : app._owner == owner;
				case "Resource":
					return owner == null ? app._resources.Count == 0 : app._resources.Contains(owner as Resource);
			}
			return true;
		}

		/// <summary>
		/// Moves the appointment from the group of one owner to the group of another.
		/// </summary>
		public void SetOwner(BaseObject newOwner, BaseObject oldOwner, string groupBy)
		{
			switch (groupBy)
			{
				case "Category":
					if (oldOwner is Category)
						_categories.Remove((Category)oldOwner);
					if (newOwner is Category)
						_categories.Add((Category)newOwner);
					break;
				case "Contact":
					if (oldOwner is Contact)
						_links.Remove((Contact)oldOwner);
					if (newOwner is Contact)
						_links.Add((Contact)newOwner);
					break;
				case "Owner":
					Owner = newOwner as Contact;
					break;
				case "Resource":
					if (oldOwner is Resource)
						_resources.Remove((Resource)oldOwner);
					if (newOwner is Resource)
						_resources.Add((Resource)newOwner);
					break;
			}
		}
		#endregion

		#region edit
		/// <summary>
		/// Ends an edit session. An occurrence changed in it becomes an exception of its series.
		/// </summary>
		public override void EndEdit()
		{
			if (EditLevel == 1 && IsDirty && _recurrenceState == RecurrenceStateEnum.Occurrence && _parentRecurrence != null && _saved != null)
			{
				if (!SameData(_saved))
					ChangeInSeries(RecurrenceStateEnum.Exception);
			}
			base.EndEdit();
			if (!IsEdit)
				_saved = null;
		}

		/// <summary>
		/// Ends the edit sessions and restores the appointment as it was when the first began.
		/// </summary>
		public override void CancelEdit()
		{
			base.CancelEdit();
			_saved = null;
		}

		internal override void SaveState()
		{
			_saved = new Appointment();
			_saved.CopyProperties(this);
			_saved._start = _start;
			_saved._duration = _duration;
			_saved._allDayEvent = _allDayEvent;
		}

		internal override void RestoreState()
		{
			if (_saved == null)
				return;
			Appointment saved = _saved;
			Relocate(delegate
			{
				_start = saved._start;
				_duration = saved._duration;
			});
			_allDayEvent = saved._allDayEvent;
			CopyProperties(saved);
			OnPropertyChanged("");
		}

		private bool SameData(Appointment other)
		{
			return _start == other._start && _duration == other._duration && _allDayEvent == other._allDayEvent
				&& _subject == other._subject && _body == other._body && _location == other._location
				&& _customData == other._customData && _appointmentType == other._appointmentType
				&& _private == other._private && _importance == other._importance && _sensitivity == other._sensitivity
				&& _label == other._label && _busyStatus == other._busyStatus && _owner == other._owner
				&& _reminderSet == other._reminderSet && _reminderTimeBeforeStart == other._reminderTimeBeforeStart
				&& _categories.IsEqualTo(other._categories) && _links.IsEqualTo(other._links) && _resources.IsEqualTo(other._resources);
		}

		/// <summary>
		/// Marks the appointment changed; outside of an edit session the change is reported at once.
		/// </summary>
		internal new void SetDirty()
		{
			if (_recurrenceState == RecurrenceStateEnum.Master && _pattern != null)
				ClearOccurrences();
			base.SetDirty();
		}

		internal override void OnChanged()
		{
			base.OnChanged();
			if (_parentCollection != null)
				_parentCollection.OnAppointmentChanged(this);
		}
		#endregion

		#region copy
		/// <summary>
		/// Returns a new appointment with the same data, recurrence included; it belongs to no collection.
		/// </summary>
		public Appointment Copy()
		{
			Appointment app = new Appointment();
			app.CopyFrom(this, true);
			app._recurrenceState = _recurrenceState;
			app._parentRecurrence = _parentRecurrence;
			app._parentCollection = _parentCollection;
			return app;
		}

		/// <summary>
		/// Copies the data of the specified appointment to this one.
		/// </summary>
		/// <param name="appointment">The appointment to copy.</param>
		/// <param name="copyId">Whether the identifier is copied too.</param>
		public void CopyFrom(Appointment appointment, bool copyId)
		{
			if (appointment == null)
				throw new ArgumentNullException("appointment");
			if (copyId)
			{
				SetId(appointment.Id);
				SetIndex(appointment.Index);
			}
			Appointment source = appointment;
			Relocate(delegate
			{
				_start = source._start;
				_duration = source._duration;
			});
			_allDayEvent = appointment._allDayEvent;
			CopyProperties(appointment);
			if (appointment._pattern != null)
				CopyPatternFrom(appointment);
			else if (_pattern != null && _recurrenceState == RecurrenceStateEnum.Master)
				ClearRecurrencePattern();
			if (_reminderSet && _reminder == null)
				SetReminder();
			else if (!_reminderSet && _reminder != null)
				ClearReminder();
			base.SetDirty();
			OnPropertyChanged("");
		}

		/// <summary>
		/// Copies everything but the identifier, times and recurrence.
		/// </summary>
		private void CopyProperties(Appointment app)
		{
			_subject = app._subject;
			_body = app._body;
			_location = app._location;
			_customData = app._customData;
			_appointmentType = app._appointmentType;
			_private = app._private;
			_importance = app._importance;
			_sensitivity = app._sensitivity;
			_label = app._label;
			_busyStatus = app._busyStatus;
			_owner = app._owner;
			_reminderSet = app._reminderSet;
			_reminderPlaySound = app._reminderPlaySound;
			_reminderOverrideDefault = app._reminderOverrideDefault;
			_reminderTimeBeforeStart = app._reminderTimeBeforeStart;
			_action = app._action == null ? null : new Action(this, app._action);
			CopyList(_categories, app._categories);
			CopyList(_links, app._links);
			CopyList(_resources, app._resources);
		}

		private static void CopyList<T>(BaseList<T> target, BaseList<T> source) where T : BasePersistableObject
		{
			if (target.IsEqualTo(source))
				return;
			target.Clear();
			target.Owner = source.Owner;
			foreach (T item in source)
				target.Add(item);
		}
		#endregion

		#region xml
		internal override void ToXml(XmlWriter writer)
		{
			writer.WriteStartElement("Appointment");
			WritePropertiesXml(writer, true);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes the data of the appointment as elements of the current element.
		/// </summary>
		internal void WritePropertiesXml(XmlWriter writer, bool withTimes)
		{
			base.ToXml(writer);
			CultureInfo ci = CultureInfo.InvariantCulture;
			if (withTimes)
			{
				writer.WriteElementString("Start", _start.ToString("o", ci));
				writer.WriteElementString("Duration", _duration.Ticks.ToString(ci));
			}
			if (_allDayEvent)
				writer.WriteElementString("AllDayEvent", "true");
			WriteText(writer, "Subject", _subject);
			WriteText(writer, "Body", _body);
			WriteText(writer, "Location", _location);
			WriteText(writer, "CustomData", _customData);
			WriteText(writer, "AppointmentType", _appointmentType);
			if (_private)
				writer.WriteElementString("Private", "true");
			writer.WriteElementString("Importance", ((int)_importance).ToString(ci));
			writer.WriteElementString("Sensitivity", ((int)_sensitivity).ToString(ci));
			if (_label != null)
				writer.WriteElementString("Label", _label.Id.ToString());
			if (_busyStatus != null)
				writer.WriteElementString("BusyStatus", _busyStatus.Id.ToString());
			if (_owner != null)
				writer.WriteElementString("Owner", _owner.Id.ToString());
			WriteIds(writer, "Categories", _categories);
			WriteIds(writer, "Links", _links);
			WriteIds(writer, "Resources", _resources);
			if (_reminderSet)
			{
				writer.WriteElementString("ReminderSet", "true");
				writer.WriteElementString("ReminderTimeBeforeStart", _reminderTimeBeforeStart.Ticks.ToString(ci));
			}
			if (!_reminderPlaySound)
				writer.WriteElementString("ReminderPlaySound", "false");
			writer.WriteElementString("RecurrenceState", ((int)_recurrenceState).ToString(ci));
			if (_recurrenceState == RecurrenceStateEnum.Master && _pattern != null)
				_pattern.ToXml(writer);
		}

		private static void WriteText(XmlWriter writer, string name, string value)
		{
			if (!string.IsNullOrEmpty(value))
				writer.WriteElementString(name, value);
		}

		private static void WriteIds<T>(XmlWriter writer, string name, BaseList<T> list) where T : BasePersistableObject
		{
			if (list.Count == 0)
				return;
			writer.WriteStartElement(name);
			foreach (T item in list)
				writer.WriteElementString("Id", item.Id.ToString());
			writer.WriteEndElement();
		}

		internal override void FromXml(XmlReader reader)
		{
			base.FromXml(reader);
			if (_pattern != null)
				_pattern.SetDirty();
		}

		internal override bool ReadXmlElement(XmlReader reader)
		{
			CultureInfo ci = CultureInfo.InvariantCulture;
			switch (reader.Name)
			{
				case "Start":
					_start = DateTime.Parse(XmlExchanger.ReadStringValue(reader), ci, DateTimeStyles.RoundtripKind);
					return true;
				case "Duration":
					_duration = TimeSpan.FromTicks(long.Parse(XmlExchanger.ReadStringValue(reader), ci));
					return true;
				case "AllDayEvent":
					_allDayEvent = bool.Parse(XmlExchanger.ReadStringValue(reader));
					return true;
				case "Subject":
					_subject = XmlExchanger.ReadStringValue(reader);
					return true;
				case "Body":
					_body = XmlExchanger.ReadStringValue(reader);
					return true;
				case "Location":
					_location = XmlExchanger.ReadStringValue(reader);
					return true;
				case "CustomData":
					_customData = XmlExchanger.ReadStringValue(reader);
					return true;
				case "AppointmentType":
					_appointmentType = XmlExchanger.ReadStringValue(reader);
					return true;
				case "Private":
					_private = bool.Parse(XmlExchanger.ReadStringValue(reader));
					return true;
				case "Importance":
					_importance = (ImportanceEnum)int.Parse(XmlExchanger.ReadStringValue(reader), ci);
					return true;
				case "Sensitivity":
					_sensitivity = (SensitivityEnum)int.Parse(XmlExchanger.ReadStringValue(reader), ci);
					return true;
				case "Label":
					_label = Find<Label>(XmlExchanger.ReadStringValue(reader), s => s.LabelStorage.Labels);
					return true;
				case "BusyStatus":
					_busyStatus = Find<Status>(XmlExchanger.ReadStringValue(reader), s => s.StatusStorage.Statuses);
					return true;
				case "Owner":
					_owner = Find<Contact>(XmlExchanger.ReadStringValue(reader), s => s.OwnerStorage.Contacts);
					return true;
				case "Categories":
					ReadIds(reader, _categories, s => s.CategoryStorage.Categories);
					return true;
				case "Links":
					ReadIds(reader, _links, s => s.ContactStorage.Contacts);
					return true;
				case "Resources":
					ReadIds(reader, _resources, s => s.ResourceStorage.Resources);
					return true;
				case "ReminderSet":
					_reminderSet = bool.Parse(XmlExchanger.ReadStringValue(reader));
					return true;
				case "ReminderTimeBeforeStart":
					_reminderTimeBeforeStart = TimeSpan.FromTicks(long.Parse(XmlExchanger.ReadStringValue(reader), ci));
					return true;
				case "ReminderPlaySound":
					_reminderPlaySound = bool.Parse(XmlExchanger.ReadStringValue(reader));
					return true;
				case "RecurrenceState":
					RecurrenceStateEnum state = (RecurrenceStateEnum)int.Parse(XmlExchanger.ReadStringValue(reader), ci);
					if (_parentRecurrence == null || state == RecurrenceStateEnum.NotRecurring || state == RecurrenceStateEnum.Master)
						_recurrenceState = state;
					return true;
				case "RecurrencePattern":
					if (_pattern == null)
					{
						_pattern = new RecurrencePattern(this);
						((System.ComponentModel.INotifyPropertyChanged)_pattern).PropertyChanged += Pattern_PropertyChanged;
					}
					_recurrenceState = RecurrenceStateEnum.Master;
					using (XmlReader patternReader = reader.ReadSubtree())
					{
						_pattern.FromXml(patternReader);
					}
					return true;
			}
			return base.ReadXmlElement(reader);
		}

		private T Find<T>(string id, Func<C1ScheduleStorage, BaseCollection<T>> collection) where T : BasePersistableObject
		{
			C1ScheduleStorage storage = _parentCollection != null ? _parentCollection.ScheduleStorage : null;
			if (storage == null || string.IsNullOrEmpty(id))
				return null;
			return collection(storage)[new Guid(id)];
		}

		private void ReadIds<T>(XmlReader reader, BaseList<T> list, Func<C1ScheduleStorage, BaseCollection<T>> collection) where T : BasePersistableObject
		{
			list.Clear();
			using (XmlReader ids = reader.ReadSubtree())
			{
				ids.Read();
				while (ids.Read() && ids.NodeType == XmlNodeType.Element)
				{
					T item = Find(XmlExchanger.ReadStringValue(ids), collection);
					if (item != null)
						list.Add(item);
				}
			}
		}
		#endregion

		/// <summary>
		/// Returns the subject of the appointment.
		/// </summary>
		public override string ToString()
		{
			return _subject;
		}
	}
}
