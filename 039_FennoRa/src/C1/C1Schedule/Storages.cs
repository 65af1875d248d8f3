using System;
using System.Globalization;
using System.IO;
using System.Windows.Media;
using System.Xml;
using C1.Util.Localization;
using FennoRa.Schedule.Resources;

namespace C1.C1Schedule
{
	#region mappings
	/// <summary>
	/// The mappings of <see cref="Appointment"/> properties: Subject, Body, Location, Start and End
	/// (both required), and AppointmentProperties, an XML text that keeps every other property
	/// (recurrence, exceptions, reminder, label, status, categories, ...).
	/// </summary>
	public class AppointmentMappingCollection : MappingCollectionBase<Appointment>
	{
		private readonly MappingInfo _subject;
		private readonly MappingInfo _body;
		private readonly MappingInfo _location;
		private readonly MappingInfo _start;
		private readonly MappingInfo _end;
		private readonly MappingInfo _properties;

		/// <summary>
		/// Creates the mappings, none of them bound.
		/// </summary>
		public AppointmentMappingCollection()
		{
			_subject = Add(typeof(Appointment), typeof(string), "Subject", false, string.Empty);
			_body = Add(typeof(Appointment), typeof(string), "Body", false, string.Empty);
			_location = Add(typeof(Appointment), typeof(string), "Location", false, string.Empty);
			_start = Add(typeof(Appointment), typeof(DateTime), "Start", true, DateTime.Today);
			_end = Add(typeof(Appointment), typeof(DateTime), "End", true, DateTime.Today);
			_properties = Add(typeof(Appointment), typeof(string), "AppointmentProperties", false, string.Empty);
		}

		/// <summary>Binds <see cref="Appointment.Subject"/>.</summary>
		[C1Category("Mapping")]
		public MappingInfo SubjectMapping { get { return _subject; } }

		/// <summary>Binds <see cref="Appointment.Body"/>.</summary>
		[C1Category("Mapping")]
		public MappingInfo BodyMapping { get { return _body; } }

		/// <summary>Binds <see cref="Appointment.Location"/>.</summary>
		[C1Category("Mapping")]
		public MappingInfo LocationMapping { get { return _location; } }

		/// <summary>Binds <see cref="Appointment.Start"/>.</summary>
		[C1Category("Mapping")]
		public MappingInfo StartMapping { get { return _start; } }

		/// <summary>Binds <see cref="Appointment.End"/>.</summary>
		[C1Category("Mapping")]
		public MappingInfo EndMapping { get { return _end; } }

		/// <summary>Binds the other properties of an appointment, kept as XML text.</summary>
		[C1Category("Mapping")]
		public MappingInfo AppointmentProperties { get { return _properties; } }

		private CalendarInfo Info
		{
			get { return ScheduleStorage != null ? ScheduleStorage.Info : null; }
		}

		internal override Appointment NewItem()
		{
			Appointment app = new Appointment();
			if (ScheduleStorage != null)
				app.ParentCollection = ScheduleStorage.AppointmentStorage.Appointments;
			return app;
		}

		internal override bool ReadObject(Appointment internalObject, object boundObject, bool raiseChanged, bool dirty)
		{
			foreach (MappingInfo info in this)
			{
				if (info.Required && !info.IsMapped)
					throw new InvalidOperationException(C1_Schedule_Exceptions.MappingRequired + " " + info.PropertyName);
			}
			string text = ReadString(_properties, boundObject);
			if (text != null && text.Length > 0)
			{
				using (XmlReader reader = XmlReader.Create(new StringReader(text), XmlExchanger._readerSettings))
				{
					string before = Snapshot(internalObject);
					internalObject.FromXml(reader);
					dirty |= before != Snapshot(internalObject);
				}
			}
			dirty |= Read(_subject, boundObject, internalObject.Subject, v => internalObject.Subject = v);
			dirty |= Read(_body, boundObject, internalObject.Body, v => internalObject.Body = v);
			dirty |= Read(_location, boundObject, internalObject.Location, v => internalObject.Location = v);
			object start = _start.GetPropertyValue(boundObject);
			object end = _end.GetPropertyValue(boundObject);
			if (start != null && end != null)
			{
				DateTime s = ToLocal((DateTime)start);
				DateTime e = ToLocal((DateTime)end);
				if (s != internalObject.Start || e != internalObject.End)
				{
					internalObject.SetTimes(s, e < s ? s : e);
					dirty = true;
				}
			}
			return base.ReadObject(internalObject, boundObject, raiseChanged, dirty);
		}

		internal override void WriteObject(Appointment internalObject, object boundObject)
		{
			base.WriteObject(internalObject, boundObject);
			_subject.SetPropertyValue(boundObject, internalObject.Subject);
			_body.SetPropertyValue(boundObject, internalObject.Body);
			_location.SetPropertyValue(boundObject, internalObject.Location);
			_start.SetPropertyValue(boundObject, ToSource(internalObject.Start));
			_end.SetPropertyValue(boundObject, ToSource(internalObject.End));
			if (_properties.IsMapped)
				_properties.SetPropertyValue(boundObject, Snapshot(internalObject));
		}

		/// <summary>
		/// The XML text of the properties that no other mapping binds.
		/// </summary>
		private static string Snapshot(Appointment app)
		{
			StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
			using (XmlWriter writer = XmlWriter.Create(sw, XmlExchanger._writerSettings))
			{
				writer.WriteStartElement("AppointmentProperties");
				app.WritePropertiesXml(writer, false);
				writer.WriteEndElement();
			}
			return sw.ToString();
		}

		private static string ReadString(MappingInfo info, object boundObject)
		{
			object value = info.GetPropertyValue(boundObject);
			return value == null ? null : value.ToString();
		}

		private static bool Read(MappingInfo info, object boundObject, string current, Action<string> set)
		{
			string value = ReadString(info, boundObject);
			if (value == null || value == current)
				return false;
			set(value);
			return true;
		}

		private DateTime ToLocal(DateTime value)
		{
			return Info == null ? value : Info.ToLocalTime(value);
		}

		private DateTime ToSource(DateTime value)
		{
			return Info == null ? value : Info.ToDataSourceTime(value);
		}
	}

	/// <summary>
	/// The mappings of the named schedule objects: Text, MenuCaption and Color.
	/// </summary>
	public class BaseObjectMappingCollection<T> : MappingCollectionBase<T>
		where T : BaseObject, new()
	{
		private readonly MappingInfo _text;
		private readonly MappingInfo _caption;
		private readonly MappingInfo _color;

		/// <summary>
		/// Creates the mappings, none of them bound.
		/// </summary>
		public BaseObjectMappingCollection()
		{
			_text = Add(typeof(BaseObject), typeof(string), "Text", false, string.Empty);
			_caption = Add(typeof(BaseObject), typeof(string), "MenuCaption", false, string.Empty);
			_color = Add(typeof(BaseObject), typeof(Color), "Color", false, PlatformIndependenceHelper.GetColor(0));
		}

		/// <summary>Binds <see cref="BaseObject.Text"/>.</summary>
		[C1Category("Mapping")]
		public MappingInfo TextMapping { get { return _text; } }

		/// <summary>Binds <see cref="BaseObject.MenuCaption"/>.</summary>
		[C1Category("Mapping")]
		public MappingInfo CaptionMapping { get { return _caption; } }

		/// <summary>Binds <see cref="BaseObject.Color"/>.</summary>
		[C1Category("Mapping")]
		public MappingInfo ColorMapping { get { return _color; } }

		internal override bool ReadObject(T internalObject, object boundObject, bool raiseChanged, bool dirty)
		{
			object text = _text.GetPropertyValue(boundObject);
			if (text != null && (string)text != internalObject.Text)
			{
				internalObject.Text = (string)text;
				dirty = true;
			}
			object caption = _caption.GetPropertyValue(boundObject);
			if (caption != null && (string)caption != internalObject.MenuCaption)
			{
				internalObject.MenuCaption = (string)caption;
				dirty = true;
			}
			object color = _color.GetPropertyValue(boundObject);
			if (color != null && (Color)color != internalObject.Color)
			{
				internalObject.Color = (Color)color;
				dirty = true;
			}
			return base.ReadObject(internalObject, boundObject, raiseChanged, dirty);
		}

		internal override void WriteObject(T internalObject, object boundObject)
		{
			base.WriteObject(internalObject, boundObject);
			_text.SetPropertyValue(boundObject, internalObject.Text);
			_caption.SetPropertyValue(boundObject, internalObject.MenuCaption);
			_color.SetPropertyValue(boundObject, internalObject.Color);
		}
	}
	#endregion

	#region storages
	/// <summary>
	/// Keeps the appointments of a schedule, standing alone or bound to a data source.
	/// </summary>
	public class AppointmentStorage : BaseStorage<Appointment, AppointmentMappingCollection>
	{
		internal AppointmentStorage(C1ScheduleStorage scheduleStorage, ReminderCollection reminders,
			StatusCollection statuses, LabelCollection labels, CategoryCollection categories,
			ResourceCollection resources, ContactCollection contacts, ContactCollection owners,
			CalendarInfo info, ActionCollection actions)
			: base(scheduleStorage)
		{
			Objects = new AppointmentCollection(this, scheduleStorage, reminders, info, actions);
		}

		/// <summary>
		/// Gets the appointments.
		/// </summary>
		public AppointmentCollection Appointments
		{
			get { return (AppointmentCollection)Objects; }
		}
	}

	/// <summary>
	/// Keeps the categories of a schedule.
	/// </summary>
	public class CategoryStorage : BaseStorage<Category, BaseObjectMappingCollection<Category>>
	{
		internal CategoryStorage(C1ScheduleStorage scheduleStorage)
			: base(scheduleStorage)
		{
			Objects = new CategoryCollection(this);
		}

		/// <summary>
		/// Gets the categories.
		/// </summary>
		public CategoryCollection Categories
		{
			get { return (CategoryCollection)Objects; }
		}
	}

	/// <summary>
	/// Keeps the contacts (or the owners) of a schedule.
	/// </summary>
	public class ContactStorage : BaseStorage<Contact, BaseObjectMappingCollection<Contact>>
	{
		internal ContactStorage(C1ScheduleStorage scheduleStorage)
			: base(scheduleStorage)
		{
			Objects = new ContactCollection(this);
		}

		/// <summary>
		/// Gets the contacts.
		/// </summary>
		public ContactCollection Contacts
		{
			get { return (ContactCollection)Objects; }
		}
	}

	/// <summary>
	/// Keeps the labels of a schedule.
	/// </summary>
	public class LabelStorage : BaseStorage<Label, BaseObjectMappingCollection<Label>>
	{
		internal LabelStorage(C1ScheduleStorage scheduleStorage)
			: base(scheduleStorage)
		{
			Objects = new LabelCollection(this);
		}

		/// <summary>
		/// Gets the labels.
		/// </summary>
		public LabelCollection Labels
		{
			get { return (LabelCollection)Objects; }
		}
	}

	/// <summary>
	/// Keeps the resources of a schedule.
	/// </summary>
	public class ResourceStorage : BaseStorage<Resource, BaseObjectMappingCollection<Resource>>
	{
		internal ResourceStorage(C1ScheduleStorage scheduleStorage)
			: base(scheduleStorage)
		{
			Objects = new ResourceCollection(this);
		}

		/// <summary>
		/// Gets the resources.
		/// </summary>
		public ResourceCollection Resources
		{
			get { return (ResourceCollection)Objects; }
		}
	}

	/// <summary>
	/// Keeps the availability statuses of a schedule.
	/// </summary>
	public class StatusStorage : BaseStorage<Status, BaseObjectMappingCollection<Status>>
	{
		internal StatusStorage(C1ScheduleStorage scheduleStorage)
			: base(scheduleStorage)
		{
			Objects = new StatusCollection(this);
		}

		/// <summary>
		/// Gets the statuses.
		/// </summary>
		public StatusCollection Statuses
		{
			get { return (StatusCollection)Objects; }
		}
	}
	#endregion

	/// <summary>
	/// Provides data for <see cref="BaseStorage{T, TMappingCollection}.DataSourceItemSynchronized"/>.
	/// </summary>
	public class ItemSynchronizedEventArgs : EventArgs
	{
		internal ItemSynchronizedEventArgs(object storage, BasePersistableObject item, object sourceItem, SynchronizationActionEnum action)
		{
			Storage = storage;
			Item = item;
			SourceItem = sourceItem;
			Action = action;
		}

		/// <summary>Gets the storage whose object was synchronized.</summary>
		public object Storage { get; private set; }

		/// <summary>Gets the synchronized schedule object.</summary>
		public BasePersistableObject Item { get; private set; }

		/// <summary>Gets the data source item.</summary>
		public object SourceItem { get; private set; }

		/// <summary>Gets what was done to the data source item.</summary>
		public SynchronizationActionEnum Action { get; private set; }
	}
}
