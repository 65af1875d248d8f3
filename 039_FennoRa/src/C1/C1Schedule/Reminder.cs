using System;
using System.ComponentModel;
using System.Threading;

namespace C1.C1Schedule
{
	/// <summary>
	/// The reminder of an appointment: it comes due <see cref="Appointment.ReminderTimeBeforeStart"/>
	/// before the appointment starts, or when a snooze ends.
	/// </summary>
	public class Reminder
	{
		private readonly Appointment _parent;
		private DateTime _nextReminderDate;
		private bool _snoozed;
		private bool _isActive;

		internal Reminder(Appointment parent)
		{
			_parent = parent;
		}

		/// <summary>
		/// Gets the appointment of the reminder.
		/// </summary>
		public Appointment ParentAppointment
		{
			get { return _parent; }
		}

		/// <summary>
		/// Gets the time the reminder comes due.
		/// </summary>
		public DateTime NextReminderDate
		{
			get { return _snoozed ? _nextReminderDate : _parent.Start - _parent.ReminderTimeBeforeStart; }
		}

		/// <summary>
		/// Gets or sets whether the reminder has come due and is shown to the user.
		/// </summary>
		public bool IsActive
		{
			get { return _isActive; }
			set { _isActive = value; }
		}

		internal RegisteredWaitHandle Handle { get; set; }

		internal ReminderCollection Collection { get; set; }

		/// <summary>
		/// Puts the reminder off for the specified time.
		/// </summary>
		public void Snooze(TimeSpan delay)
		{
			_nextReminderDate = DateTime.Now + delay;
			_snoozed = true;
			_isActive = false;
			if (Collection != null)
				Collection.Snoozed(this);
		}

		/// <summary>
		/// Dismisses the reminder: the appointment no longer has one.
		/// </summary>
		public void Dismiss()
		{
			_isActive = false;
			if (_parent.Reminder == this)
				_parent.ReminderSet = false;
			if (Collection != null)
				Collection.Remove(this);
		}

		/// <summary>
		/// Schedules the reminder again after the times of its appointment have changed.
		/// </summary>
		internal void Reschedule()
		{
			_snoozed = false;
			if (Collection != null)
				Collection.Changed(this);
		}
	}

	/// <summary>
	/// The reminders of the appointments of a schedule. Each one waits on the thread pool until
	/// it comes due, then <see cref="ReminderFire"/> is raised (at once for one already due).
	/// </summary>
	public class ReminderCollection : C1ObservableCollection<Reminder>, IDisposable
	{
		private readonly WaitOrTimerCallback _callBack;
		private AutoResetEvent _ev;
		private bool _disposed;

		internal ReminderCollection()
		{
			_callBack = new WaitOrTimerCallback(WaitProc);
			_ev = new AutoResetEvent(false);
		}

		/// <summary>
		/// Occurs when a reminder has been added.
		/// </summary>
		public event EventHandler<ReminderEventArgs> ReminderAdd;

		/// <summary>
		/// Occurs when a reminder has been scheduled anew.
		/// </summary>
		public event EventHandler<ReminderEventArgs> ReminderChange;

		/// <summary>
		/// Occurs when a reminder comes due; raised on a thread-pool thread.
		/// </summary>
		public event EventHandler<ReminderEventArgs> ReminderFire;

		/// <summary>
		/// Occurs when a reminder has been removed.
		/// </summary>
		public event EventHandler<ReminderEventArgs> ReminderRemove;

		/// <summary>
		/// Occurs when a reminder has been snoozed.
		/// </summary>
		public event EventHandler<ReminderEventArgs> ReminderSnooze;

		private void Raise(EventHandler<ReminderEventArgs> handler, Reminder reminder)
		{
			if (handler != null)
				handler(this, new ReminderEventArgs(reminder));
		}

		/// <summary>
		/// Adds a reminder (once) and schedules it.
		/// </summary>
		protected override void InsertItem(int index, Reminder item)
		{
			if (item == null)
				return;
			lock (Items)
			{
				if (Items.Contains(item))
					return;
				base.InsertItem(index, item);
				item.Collection = this;
				Schedule(item);
			}
			Raise(ReminderAdd, item);
		}

		/// <summary>
		/// Removes a reminder and stops its wait.
		/// </summary>
		protected override void RemoveItem(int index)
		{
			Reminder item;
			lock (Items)
			{
				item = Items[index];
				Unschedule(item);
				item.Collection = null;
				base.RemoveItem(index);
			}
			Raise(ReminderRemove, item);
		}

		/// <summary>
		/// Removes all reminders.
		/// </summary>
		protected override void ClearItems()
		{
			Reminder[] items;
			lock (Items)
			{
				items = new Reminder[Items.Count];
				Items.CopyTo(items, 0);
				foreach (Reminder item in items)
				{
					Unschedule(item);
					item.Collection = null;
				}
				base.ClearItems();
			}
			foreach (Reminder item in items)
				Raise(ReminderRemove, item);
		}

		internal void Changed(Reminder item)
		{
			lock (Items)
			{
				if (!Items.Contains(item))
					return;
				Schedule(item);
			}
			Raise(ReminderChange, item);
		}

		internal void Snoozed(Reminder item)
		{
			lock (Items)
			{
				if (!Items.Contains(item))
					return;
				Schedule(item);
			}
			Raise(ReminderSnooze, item);
		}

		private void Schedule(Reminder item)
		{
			Unschedule(item);
			if (_disposed)
				return;
			TimeSpan delay = item.NextReminderDate - DateTime.Now;
			if (delay < TimeSpan.Zero)
				delay = TimeSpan.Zero;
			if (delay.TotalMilliseconds < int.MaxValue)
				item.Handle = ThreadPool.RegisterWaitForSingleObject(_ev, _callBack, item, delay, true);
		}

		private static void Unschedule(Reminder item)
		{
			if (item.Handle != null)
			{
				item.Handle.Unregister(null);
				item.Handle = null;
			}
		}

		private void WaitProc(object state, bool timedOut)
		{
			Reminder reminder = (Reminder)state;
			lock (Items)
			{
				if (!Items.Contains(reminder))
					return;
				reminder.Handle = null;
			}
			Raise(ReminderFire, reminder);
		}

		/// <summary>
		/// Stops every wait.
		/// </summary>
		public void Dispose()
		{
			if (_disposed)
				return;
			lock (Items)
			{
				foreach (Reminder item in Items)
					Unschedule(item);
				_disposed = true;
			}
			_ev.Close();
			_ev = null;
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Provides data for the events of a <see cref="ReminderCollection"/>.
	/// </summary>
	public class ReminderEventArgs : EventArgs
	{
		private readonly Reminder _reminder;

		/// <summary>
		/// Creates the event data for the specified reminder.
		/// </summary>
		public ReminderEventArgs(Reminder reminder)
		{
			_reminder = reminder;
		}

		/// <summary>
		/// Gets the reminder.
		/// </summary>
		public Reminder Reminder
		{
			get { return _reminder; }
		}
	}

	/// <summary>
	/// Provides data for a cancelable reminder event.
	/// </summary>
	public class CancelReminderEventArgs : CancelEventArgs
	{
		private readonly Reminder _reminder;

		/// <summary>
		/// Creates the event data for the specified reminder.
		/// </summary>
		public CancelReminderEventArgs(Reminder reminder)
		{
			_reminder = reminder;
		}

		/// <summary>
		/// Gets the reminder.
		/// </summary>
		public Reminder Reminder
		{
			get { return _reminder; }
		}
	}

	/// <summary>
	/// A custom action of an appointment, carried out (by the handler of
	/// <see cref="AppointmentCollection.AppointmentCustomAction"/>) when the appointment starts.
	/// </summary>
	public class Action
	{
		private readonly Appointment _parent;

		internal Action(Appointment parent, Action source)
		{
			_parent = parent;
			ActionType = source.ActionType;
			Command = source.Command;
		}

		/// <summary>
		/// Gets the appointment of the action.
		/// </summary>
		public Appointment ParentAppointment
		{
			get { return _parent; }
		}

		/// <summary>
		/// Gets or sets what kind of action is carried out.
		/// </summary>
		public ActionTypeEnum ActionType { get; set; }

		/// <summary>
		/// Gets or sets the file to run or the address to open.
		/// </summary>
		public string Command { get; set; }

		internal RegisteredWaitHandle Handle { get; set; }
	}
}
