using System;
using System.Windows;
using C1.Util.Localization;

namespace FennoRa.Schedule
{
	/// <summary>
	/// Defines the C1Scheduler configuration.
	/// </summary>
	public class C1SchedulerSettings : DependencyObject
	{
		/// <summary>
		/// Initializes a new instance of the C1SchedulerSettings class.
		/// </summary>
		public C1SchedulerSettings()
		{
			// Keep these values in step with the DefaultValue attributes below. Designers compare
			// against those attributes to decide what counts as changed. These are plain CLR
			// auto-properties, not dependency properties, so setting one raises no change
			// notification and none can be a binding target.
			AllowContactsEditing = true;
			AllowContactsMultiSelection = true;
			AllowResourcesEditing = true;
			AllowResourcesMultiSelection = true;
			AllowCategoriesEditing = true;
			AllowCategoriesMultiSelection = true;
			// Size takes width, then height: 540 by 420. Nothing here checks that this is at least
			// AppointmentDialogMinSize (512 by 400).
			AppointmentDialogSize = new Size(540, 420);
			AppointmentDialogMinSize = new Size(512, 400);
			// Zero is the start of the day. Unlike the other settings, this property has no
			// DefaultValue attribute.
			FirstVisibleTime = TimeSpan.FromMinutes(0);
			AutoScrollToFirstAppointment = false;
			SetReminder = true;
			// 15 minutes, matching the "0:15:00" DefaultValue. It applies only while SetReminder
			// is true.
			ReminderTimeBeforeStart = TimeSpan.FromMinutes(15);
			UseMouseWheelForGroupNavigation = false;
		}

		#region AllowContactsEditing
		/// <summary>
		/// Determines whether end-user has permission to edit Contacts.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Scheduler.AllowContactsEditing", "Determines whether end-user has permission to edit Contacts.")]
		[System.ComponentModel.DefaultValue(true)]
		public bool AllowContactsEditing
		{
			get;
			set;
		}
		#endregion

		#region AllowContactsMultiSelection
		/// <summary>
		/// Determines whether multiple Contact objects might be assigned to the single Appointment object.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Scheduler.AllowContactsMultiSelection", "Determines whether multiple Contact objects might be assigned to the single Appointment object.")]
		[System.ComponentModel.DefaultValue(true)]
		public bool AllowContactsMultiSelection
		{
			get;
			set;
		}
		#endregion

		#region AllowResourcesEditing
		/// <summary>
		/// Determines whether end-user has permission to edit Resources.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Scheduler.AllowResourcesEditing", "Determines whether end-user has permission to edit Resources.")]
		[System.ComponentModel.DefaultValue(true)]
		public bool AllowResourcesEditing
		{
			get;
			set;
		}
		#endregion

		#region AllowResourcesMultiSelection
		/// <summary>
		/// Determines whether multiple Resource objects might be assigned to the single Appointment object.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Scheduler.AllowResourcesMultiSelection", "Determines whether multiple Resource objects might be assigned to the single Appointment object.")]
		[System.ComponentModel.DefaultValue(true)]
		public bool AllowResourcesMultiSelection
		{
			get;
			set;
		}
		#endregion

		#region AllowCategoriesEditing
		/// <summary>
		/// Determines whether end-user has permission to edit Categories.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Scheduler.AllowCategoriesEditing", "Determines whether end-user has permission to edit Categories.")]
		[System.ComponentModel.DefaultValue(true)]
		public bool AllowCategoriesEditing
		{
			get;
			set;
		}
		#endregion

		#region AllowCategoriesMultiSelection
		/// <summary>
		/// Determines whether multiple Category objects might be assigned to the single Appointment object.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Scheduler.AllowCategoriesMultiSelection", "Determines whether multiple Category objects might be assigned to the single Appointment object.")]
		[System.ComponentModel.DefaultValue(true)]
		public bool AllowCategoriesMultiSelection
		{
			get;
			set;
		}
		#endregion

		#region AppointmentDialogSize
		/// <summary>
		/// Gets or sets the size of the Appointment dialog.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Scheduler.AppointmentDialogSize", "Gets or sets the size of the Appointment dialog.")]
		[System.ComponentModel.DefaultValue(typeof(Size), "540, 420")]
		public Size AppointmentDialogSize
		{
			get;
			set;
		} 
		#endregion

		#region AppointmentDialogMinSize
		/// <summary>
		/// Gets or sets the minimum size of the Appointment dialog.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Scheduler.AppointmentDialogMinSize", "Gets or sets the minimum size of the Appointment dialog.")]
		[System.ComponentModel.DefaultValue(typeof(Size), "512, 400")]
		public Size AppointmentDialogMinSize
		{
			get;
			set;
		}
		#endregion

		#region FirstVisibleTime
		/// <summary>
		/// The first visible time.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Scheduler.FirstVisibleTime", "The first visible time.")]
		public TimeSpan FirstVisibleTime
		{
			get;
			set;
		}
		#endregion

		#region AutoScrollToFirstAppointment
		/// <summary>
		/// Determines whether control scrolls itself to the first appointment in a view.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Scheduler.AutoScrollToFirstAppointment", "Determines whether control scrolls itself to the first appointment in a view.")]
		[System.ComponentModel.DefaultValue(false)]
		public bool AutoScrollToFirstAppointment
		{
			get;
			set;
		}
		#endregion

		#region SetReminder
		/// <summary>
		/// Determines whether reminder should be set for the newly created appointments.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Scheduler.SetReminder", "Determines whether reminder should be set for the newly created appointments.")]
		[System.ComponentModel.DefaultValue(true)]
		public bool SetReminder
		{
			get;
			set;
		}
		#endregion

		#region ReminderTimeBeforeStart
		/// <summary>
		/// The default value for the Appointment.ReminderTimeBeforeStart property.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Scheduler.ReminderTimeBeforeStart", "The default value for the Appointment.ReminderTimeBeforeStart property.")]
		[System.ComponentModel.DefaultValue(typeof(TimeSpan), "0:15:00")]
		public TimeSpan ReminderTimeBeforeStart
		{
			get;
			set;
		}
		#endregion

		#region UseMouseWheelForGroupNavigation
		/// <summary>
		/// Determines whether mouse wheel in the TimeLine view should be used for group navigation.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Scheduler.UseMouseWheelForGroupNavigation", "Determines whether mouse wheel in the TimeLine view should be used for group navigation.")]
		[System.ComponentModel.DefaultValue(false)]
		public bool UseMouseWheelForGroupNavigation
		{
			get;
			set;
		}
		#endregion
	}//C1SchedulerSettings
}
