using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using C1.Util.Localization;
using FennoRa.Schedule;
using FennoRa.Schedule.Resources;

namespace C1.C1Schedule
{
	/// <summary>
	/// Represents C1Schedule storage services.
	/// </summary>
	public class C1ScheduleStorage
	{
		private readonly C1Scheduler _scheduler;

		private AppointmentStorage _appointmentStorage;
		private ResourceStorage	_resourceStorage;
		private StatusStorage _statusStorage;
		private LabelStorage _labelStorage;
		private CategoryStorage _categoryStorage;
		private ContactStorage _contactStorage;
		private ContactStorage _ownerStorage;
		private ActionCollection _actions;
		private ReminderCollection _reminders;
		private CalendarInfo _info;
		private DayCollection _days;

		private EventHandler _appointmentsLoaded;
		internal event EventHandler AppointmentsLoaded
		{
			add
			{
				// Lock-free add and remove: the swap is retried until the delegate was not
				// replaced by another thread in between.
				EventHandler previous = _appointmentsLoaded;
				EventHandler current = _appointmentsLoaded;
				do
				{
					previous = current;
					current = System.Threading.Interlocked.CompareExchange(ref _appointmentsLoaded, (EventHandler)Delegate.Combine(previous, value), previous);
				} while (current != previous);
			}
			remove
			{
				EventHandler previous = _appointmentsLoaded;
				EventHandler current = _appointmentsLoaded;
				do
				{
					previous = current;
					current = System.Threading.Interlocked.CompareExchange(ref _appointmentsLoaded, (EventHandler)Delegate.Remove(previous, value), previous);
				} while (current != previous);
			}
		}
		internal void OnAppointmentsLoaded()
		{
			// Raised with null arguments; handlers must not rely on the EventArgs.
			if (_appointmentsLoaded != null)
				_appointmentsLoaded(this, null);
		}

		/// <summary>
		/// Constructor for design time.
		/// </summary>
		internal C1ScheduleStorage()
		{
			// The design-time instance has no scheduler, so Scheduler returns null here.
			InitializeComponent();
		}
		
		/// <summary>
		/// Creates an instance of <see cref="C1ScheduleStorage"/> class.
		/// </summary>
		/// <param name="scheduler"><see cref="C1Scheduler"/> object on which C1ScheduleStorage object is created.</param>
		internal C1ScheduleStorage(C1Scheduler scheduler)
		{
			_scheduler = scheduler;
			InitializeComponent();
		}

		/// <summary>
		/// Gets C1Scheduler object that contains this storage.
		/// </summary>
		public C1Scheduler Scheduler
		{
			get
			{
				return _scheduler;
			}
		}

		internal bool DesignMode
		{
			get
			{
				// A new Border is created on each call just to query design mode, which is not a
				// static flag here.
				return DesignerProperties.GetIsInDesignMode(new Border());
			}
		}
		
		/// <summary>
		/// Gets the <see cref="ContactStorage" /> object.
		/// </summary>
		[C1Description("Storage.ContactStorage", "The ContactStorage object.")]
		public ContactStorage ContactStorage
		{
			get
			{
				return _contactStorage;
			}
		}

		/// <summary>
		/// Gets the <see cref="ContactStorage" /> object hosting appointment owners.
		/// </summary>
		[C1Description("Storage.OwnerStorage", "The ContactStorage object to keep appointment owners.")]
		public ContactStorage OwnerStorage
		{
			get
			{
				return _ownerStorage;
			}
		}
		
		/// <summary>
		/// Gets the <see cref="AppointmentStorage" />  object.
		/// </summary>
		[C1Description("Storage.AppointmentStorage", "The AppointmentStorage object.")]
		public AppointmentStorage AppointmentStorage
		{
			get
			{
				return _appointmentStorage;
			}
		}

		/// <summary>
		/// Gets the <see cref="LabelStorage" /> object.
		/// </summary>
		[C1Description("Storage.LabelStorage", "The LabelStorage object.")]
		public LabelStorage LabelStorage
		{
			get
			{
				return _labelStorage;
			}
		}

		/// <summary>
		/// Gets the <see cref="ResourceStorage" /> object.
		/// </summary>
		[C1Description("Storage.ResourceStorage", "The ResourceStorage object.")]
		public ResourceStorage ResourceStorage
		{
			get
			{
				return _resourceStorage;
			}
		}

		/// <summary>
		/// Gets the <see cref="StatusStorage" /> object.
		/// </summary>
		[C1Description("Storage.StatusStorage", "The StatusStorage object.")]
		public StatusStorage StatusStorage
		{
			get
			{
				return _statusStorage;
			}
		}

		/// <summary>
		/// Gets the <see cref="CategoryStorage" /> object.
		/// </summary>
		[C1Description("Storage.CategoryStorage", "The CategoryStorage object.")]
		public CategoryStorage CategoryStorage
		{
			get
			{
				return _categoryStorage;
			}
		}

		/// <summary>
		/// Gets the collection of appointment reminders.
		/// </summary>
		public ReminderCollection Reminders
		{
			get
			{
				return _reminders;
			}
		}

		/// <summary>
		/// Gets the collection of actions executed by schedule users.
		/// </summary>
		public ActionCollection Actions
		{
			get
			{
				return _actions;
			}
		}

		/// <summary>
		/// Gets <see cref="CalendarInfo"/> object containing calendar information (such as first day of a week etc.).
		/// </summary>
		internal CalendarInfo Info
		{
			get
			{
				return _info;
			}
		}
	
		internal DayCollection Days
		{
			get
			{
				return _days;
			}
		}

		/// <summary>
		/// Clears all information stored and returns the storage to the initial state.
		/// </summary>
		public void Clear()
		{
			// Day caches are cleared first so no day keeps references to removed appointments.
			// Bound storages are left as they are because their data belongs to the source.
			_days.ClearAppointments();
			if (!_appointmentStorage.BoundMode)
				_appointmentStorage.Appointments.Clear();
			if (!_categoryStorage.BoundMode)
				_categoryStorage.Categories.LoadDefaults();
			if (!_contactStorage.BoundMode)
				_contactStorage.Contacts.Clear();
			if (!_ownerStorage.BoundMode)
				_ownerStorage.Contacts.Clear();
			if (!_labelStorage.BoundMode)
				_labelStorage.Labels.LoadDefaults();
			if (!_resourceStorage.BoundMode)
				_resourceStorage.Resources.Clear();
			if (!_statusStorage.BoundMode)
				_statusStorage.Statuses.LoadDefaults();
		}

		/// <summary>
		/// Exports all existing appointments to the stream.
		/// </summary>
		/// <param name="stream">The stream to export to.</param>
		/// <param name="format">File format.</param>
		public void Export(Stream stream, FileFormatEnum format)
		{
			C1ScheduleExchanger exchanger = CreateExchanger(format);
			exchanger.Export(stream);
		}
		/// <summary>
		/// Exports the specified appointments to the stream.
		/// </summary>
		/// <param name="stream">The stream to export to.</param>
		/// <param name="appointments"><see cref="Appointment"/> objects to be exported.</param>
		/// <param name="format">File format.</param>
		public void Export(Stream stream, IList<Appointment> appointments, FileFormatEnum format)
		{
			C1ScheduleExchanger exchanger = CreateExchanger(format);
			exchanger.Export(stream, appointments);
		}
		/// <summary>
		/// Imports appointments from the stream.
		/// </summary>
		/// <param name="stream">The stream to import from.</param>
		/// <param name="format">File format.</param>
		public void Import(Stream stream, FileFormatEnum format)
		{
			try
			{
				// Day updates are batched around the import, and EndUpdate runs even when the
				// import throws, so the days are never left suspended.
				_days.BeginUpdate();
				C1ScheduleExchanger exchanger = CreateExchanger(format);
				exchanger.Import(stream);
			}
			finally
			{
				_days.EndUpdate();
			}
		}

		/// <summary>
		/// Exchanger factory method.
		/// </summary>
		/// <param name="format">Format exchanger should handle.</param>
		/// <returns>Exchanger descender.</returns>
		private C1ScheduleExchanger CreateExchanger(FileFormatEnum format)
		{
			C1ScheduleExchanger exchanger = null;
			switch (format)
			{
				case FileFormatEnum.iCal:
					exchanger = new ICalExchanger(this);
					break;
				case FileFormatEnum.XML:
					exchanger = new XmlExchanger(this);
					break;
				default:
					// Only iCal and XML are supported; any other format throws ArgumentException.
					throw new ArgumentException(C1_Schedule_Exceptions.FormatNotSupported, format.ToString());
			}
			return exchanger;
		}

		internal void Dispose()
		{
			// Nothing is disposed in design mode. The appointment storage is disposed last, after
			// the lists it references.
			if (!DesignMode)
			{
				_actions.Dispose();
				_reminders.Dispose();
				_resourceStorage.Dispose();
				_statusStorage.Dispose();
				_contactStorage.Dispose();
				_ownerStorage.Dispose();
				_labelStorage.Dispose();
				_categoryStorage.Dispose();
				_appointmentStorage.Dispose();
			}
		}

		/// <summary>
		/// Order matters here: the appointment storage takes the lists of the other storages, so
		/// those must exist first, and Days needs the appointments collection afterwards. Owners
		/// use a second ContactStorage separate from contacts.
		/// </summary>
		private void InitializeComponent()
		{
			_reminders = new ReminderCollection();
			_actions = new ActionCollection();

			_info = new CalendarInfo();
			_days = new DayCollection(_info);

			_resourceStorage = new ResourceStorage(this);
			_statusStorage = new StatusStorage(this);
			_contactStorage = new ContactStorage(this);
			_ownerStorage = new ContactStorage(this);
			_labelStorage = new LabelStorage(this);
			_categoryStorage = new CategoryStorage(this);

			_appointmentStorage = new AppointmentStorage(this, 
				_reminders, _statusStorage.Statuses, _labelStorage.Labels, _categoryStorage.Categories,
				_resourceStorage.Resources, _contactStorage.Contacts, _ownerStorage.Contacts, _info, _actions);

			_days._parentCollection = _appointmentStorage.Appointments;
		}
	}
}
