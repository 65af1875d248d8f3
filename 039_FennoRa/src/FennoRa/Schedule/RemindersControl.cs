using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using C1.C1Schedule;

namespace FennoRa.Schedule
{
	/// <summary>
	/// Derives from the base ListBox and contains a collection of items.
	/// This listbox contains reminder items which are displayed in the Show Reminders Dialog.
	/// </summary>
	public class RemindersListBox : ListBox
	{
		#region ** ctor

		/// <summary>
		/// Initializes a new instance of the RemindersListBox control.
		/// </summary>
		public RemindersListBox()
		{
		}

		#endregion

		#region ** public Properties

		/// <summary>
		/// Identifies the <see cref="FirstColumnWidth"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty FirstColumnWidthProperty =
			DependencyProperty.Register(
				"FirstColumnWidth",
				typeof(double),
				typeof(RemindersListBox),
				new PropertyMetadata(0d)
			);

		/// <summary>
		/// Identifies the <see cref="SecondColumnWidth"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SecondColumnWidthProperty =
			DependencyProperty.Register(
				"SecondColumnWidth",
				typeof(double),
				typeof(RemindersListBox),
				new PropertyMetadata(0d)
			);

		/// <summary>
		/// Gets or sets the width of the first column in the items control.
		/// </summary>
		public double FirstColumnWidth
		{
			get
			{
				return (double)GetValue(FirstColumnWidthProperty);
			}
			set
			{
				SetValue(FirstColumnWidthProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the width of the second column in the items control.
		/// </summary>
		public double SecondColumnWidth
		{
			get
			{
				return (double)GetValue(SecondColumnWidthProperty);
			}
			set
			{
				SetValue(SecondColumnWidthProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the Scheduler associated with the reminders list.
		/// </summary>
		public C1Scheduler Scheduler 
		{ 
			get; 
			set; 
		}

		#endregion

		#region ** overrides

		/// <summary>
		/// Generates the control for a parameter representing itself.
		/// </summary>
		protected override DependencyObject GetContainerForItemOverride()
		{
			// Each container keeps a reference to this list so that its refresh can reach the
			// scheduler's culture.
			return new ReminderListBoxItem(this);
		}

		/// <summary>
		/// Called when the value of the Items property changes.
		/// This causes the ItemsCollection object and EventArgs object to be passed to this override method.
		/// </summary>
		protected override void OnItemsChanged(global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			base.OnItemsChanged(e);
		}

		#endregion

		#region ** public methods

		/// <summary>
		/// Refreshes the list of reminders.
		/// </summary>
		public void RefreshData()
		{
			foreach (Reminder r in Items)
			{
				// Items without a generated container give null here and are skipped, so only
				// realized rows are refreshed.
				ReminderListBoxItem remindersListBoxItem = ItemContainerGenerator.ContainerFromItem(r) as ReminderListBoxItem;
				if (remindersListBoxItem != null)
				{
					remindersListBoxItem.RefreshData();
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// Represents a selectable item inside a RemindersListBox.
	/// </summary>
	public class ReminderListBoxItem : ListBoxItem
	{
		private RemindersListBox _owner;

		/// <summary>
		/// Gets the associated RemindersListBox that contains the ReminderListBoxItem.
		/// </summary>
		public RemindersListBox Owner
		{
			get { return _owner; }
		}
		
		internal ReminderListBoxItem(RemindersListBox owner)
		{
			
			
			_owner = owner;
		}

		internal void RefreshData()
		{
			IList<DependencyObject> tbs = new List<DependencyObject>();
			// Only TextBlocks whose Tag holds a DateTime are rewritten; every other text in the
			// row is left as it is.
			VTreeHelper.GetChildrenOfType(this, typeof(TextBlock), ref tbs);
			foreach (TextBlock tb in tbs)
			{
				// Owner.Scheduler must be set before this runs, since its culture is read for
				// every tagged TextBlock.
				if(tb.Tag is DateTime)
					tb.Text = GetReminderDueInTime((DateTime)tb.Tag,  Owner.Scheduler.CalendarHelper.Culture);// Due in time
			}
		}

		private static string GetReminderDueInTime(DateTime appStart, CultureInfo culture)
		{
			DateTime now = DateTime.UtcNow.ToLocalTime();
            // A 57 second tolerance applies both ways. With a start of 10:00:00, at 10:00:30 the
            // text is "now", and at 10:01:00 it is 60 s overdue. Upcoming spans include the 57 s,
            // so a start of 10:05:00 seen at 10:00:00 gives 5:57, shown as 5 minutes.
            DateTime nowPlusTolerance = appStart.AddSeconds(57);
			int value = 0;
			TimeSpan span;
			bool overdue = false;
            if (nowPlusTolerance < now)
			{
				span = now - appStart;
				overdue = true;
			}
			else
			{
                span = nowPlusTolerance - now;
			}

			string format = "";
            // Anything within the tolerance, overdue or not, reads as "now".
            if (span <= TimeSpan.FromSeconds(57))
			{
				return FennoRa.Schedule.Resources.C1_Schedule_ShowReminders.Now;
			}

			// Units are truncated from days down to minutes, and a unit is used only if its whole
			// count is above zero. A span of 58 or 59 s matches no unit, so format stays empty and
			// an empty string is returned.
			value = (int)span.TotalDays;
			if (value > 0)
			{
				if (overdue)
					format = value == 1 ? FennoRa.Schedule.Resources.C1_Schedule_ShowReminders.OneDayOverdue : FennoRa.Schedule.Resources.C1_Schedule_ShowReminders.NDaysOverdue;
				else
					format = value == 1 ? FennoRa.Schedule.Resources.C1_Schedule_TimeStrings.OneDay : FennoRa.Schedule.Resources.C1_Schedule_TimeStrings.NDays;
			}
			else
			{
				value = (int)span.TotalHours;
				if (value > 0)
				{
					if (overdue)
						format = value == 1 ? FennoRa.Schedule.Resources.C1_Schedule_ShowReminders.OneHourOverdue : FennoRa.Schedule.Resources.C1_Schedule_ShowReminders.NHoursOverdue;
					else
						format = value == 1 ? FennoRa.Schedule.Resources.C1_Schedule_TimeStrings.OneHour : FennoRa.Schedule.Resources.C1_Schedule_TimeStrings.NHours;
				}
				else
				{
					value = (int)span.TotalMinutes;
					if (value > 0)
					{
						if (overdue)
							format = value == 1 ? FennoRa.Schedule.Resources.C1_Schedule_ShowReminders.OneMinuteOverdue : FennoRa.Schedule.Resources.C1_Schedule_ShowReminders.NMinutesOverdue;
						else
							format = value == 1 ? FennoRa.Schedule.Resources.C1_Schedule_TimeStrings.OneMinute : FennoRa.Schedule.Resources.C1_Schedule_TimeStrings.NMinutes;
					}
				}
			}

			// Single-unit resources may carry no placeholder; those are returned unformatted.
			if (format.Contains("{0}"))
				format = string.Format(format, value);

			return format;
		}
	}
}
