/*
 * Exposes the scheduler's appointment, reminder and selection events through accessors over
 * backing delegate fields, each raised by a protected virtual On* method. The constructor builds
 * the data storage, calendar helper, settings, group collections, date lists and reminder
 * collections, publishes several of them through dependency properties, and puts seven storages
 * into initialization mode before Initialize runs. Its ICoverPaneHost implementation keeps a list
 * of registered appointment panes. It decides where a drag may land, and builds data contexts for
 * dragged chunks from the time span of the covered elements. Cancelling a cover pane action
 * reverts the appointment's edit and redraws every pane.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using FennoRa.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.Windows.Input;
using C1.C1Schedule;
using FennoRa.DateTimeEditors;
using C1.Util.Localization;
using System.ComponentModel;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Represents a control for scheduling and hold appointments, events and meetings.
    /// </summary>
    public partial class C1Scheduler : Control, ICoverPaneHost, IDisposable
    {
        #region Members
        private string _groupBy = "";
        private List<ScrollViewer> _scrollViewers = new List<ScrollViewer>();
        private List<C1Window> _appointmentWindows = new List<C1Window>();
        /// <summary>
        /// Register fills this list only with non-null appointment panes that are not already in
        /// it. GetRegisteredPanes hands out copies, so callers never hold the list itself.
        /// </summary>
        private readonly Collection<ICoverElementsPane> _coverPanes = new Collection<ICoverElementsPane>();
        private bool _isUpdating = true;
        private bool _needHonorFirstVisibleTime = true;
        private C1SchedulerResources schedulerResources = new C1SchedulerResources();
        private bool _defaultPrevText = true;
        private bool _defaultNextText = true;
        private bool _defaultEmptyGroupName = true;
        #endregion Members

        #region Events
        /// <summary>
        /// Occurs when Appointment.RecurrenceState is changed. Fired only by UI.
        /// </summary>
        [C1Category("Appointment")]
        [C1Description("C1Scheduler.AppointmentRecurrenceStateChanged", "Occurs when Appointment.RecurrenceState is changed.")]
        public event EventHandler<AppointmentActionEventArgs> AppointmentRecurrenceStateChanged
        {
            // Subscribers go into a separate delegate field rather than a field-like event, so the
            // matching On* method reads that field directly to raise the event.
            add { _appointmentRecurrenceStateChanged += value; }
            remove { _appointmentRecurrenceStateChanged -= value; }
        }
        /// <summary>
        /// Raises the AppointmentRecurrenceStateChanged event.
        /// </summary>
        protected virtual void OnAppointmentRecurrenceStateChanged(AppointmentActionEventArgs e)
        {
            // The delegate is copied to a local before the null check. If another thread removes
            // the last handler between the check and the call, the local still holds the old list,
            // so no NullReferenceException is thrown. Every On* method below follows the same
            // pattern.
            var a = _appointmentRecurrenceStateChanged;
            if (a != null)
            {
                a(this, e);
            }
        }

        /// <summary>
        /// Fires when a custom action of an appointment executes. Fired only by UI.
        /// </summary>
        [C1Category("Appointment")]
        [C1Description("C1Scheduler.AppointmentCustomAction", "Fired when a custom action of an Appointment executes.")]
        public event EventHandler<AppointmentActionEventArgs> AppointmentCustomAction
        {
            // Subscribers of AppointmentCustomAction are kept in _appointmentCustomAction and
            // invoked by OnAppointmentCustomAction.
            add { _appointmentCustomAction += value; }
            remove { _appointmentCustomAction -= value; }
        }
        /// <summary>
        /// Raises the AppointmentCustomAction event.
        /// </summary>
        protected virtual void OnAppointmentCustomAction(AppointmentActionEventArgs e)
        {
            var a = _appointmentCustomAction;
            if (a != null)
            {
                a(this, e);
            }
        }

        /// <summary>
        /// Fires before the Reminder execution.
        /// </summary>
        [C1Category("Reminder")]
        [C1Description("C1Scheduler.ReminderFire", "Fired before the Reminder is executed.")]
        public event EventHandler<ReminderActionEventArgs> ReminderFire
        {
            // Reminder events each have their own backing field, so a handler of one reminder
            // event never runs for another.
            add { _reminderFire += value; }
            remove { _reminderFire -= value; }
        }
        /// <summary>
        /// Fires before the Reminder execution.
        /// </summary>
        protected virtual void OnReminderFire(ReminderActionEventArgs e)
        {
            // Derived classes can override this to act before or instead of the subscribers.
            // Skipping the base call suppresses the event entirely.
            var a = _reminderFire;
            if (a != null)
            {
                a(this, e);
            }
        }

        /// <summary>
        /// Fires after the Reminder is added.
        /// </summary>
        [C1Category("Reminder")]
        [C1Description("C1Scheduler.ReminderAdded", "Fired after Reminder is added.")]
        public event EventHandler<ReminderActionEventArgs> ReminderAdded
        {
            add { _reminderAdded += value; }
            remove { _reminderAdded -= value; }
        }
        /// <summary>
        /// Fires after the Reminder is added.
        /// </summary>
        protected virtual void OnReminderAdded(ReminderActionEventArgs e)
        {
            var a = _reminderAdded;
            if (a != null)
            {
                a(this, e);
            }
        }

        /// <summary>
        /// Fires after the Reminder is changed.
        /// </summary>
        [C1Category("Reminder")]
        [C1Description("C1Scheduler.ReminderChanged", "Fired after Reminder is changed.")]
        public event EventHandler<ReminderActionEventArgs> ReminderChanged
        {
            add { _reminderChanged += value; }
            remove { _reminderChanged -= value; }
        }
        /// <summary>
        /// Fires after the Reminder is changed.
        /// </summary>
        protected virtual void OnReminderChanged(ReminderActionEventArgs e)
        {
            var a = _reminderChanged;
            if (a != null)
            {
                a(this, e);
            }
        }

        /// <summary>
        /// Fires when Reminder is snoozed. Fired only by UI.
        /// </summary>
        [C1Category("Reminder")]
        [C1Description("C1Scheduler.ReminderSnooze", "Fired when Reminder is snoozed.")]
        public event EventHandler<ReminderActionEventArgs> ReminderSnooze
        {
            // The backing field is named _reminderSnoozed although the event is ReminderSnooze.
            // OnReminderSnooze reads that same field.
            add { _reminderSnoozed += value; }
            remove { _reminderSnoozed -= value; }
        }
        /// <summary>
        /// Fires when Reminder is snoozed. Fired only by UI.
        /// </summary>
        protected virtual void OnReminderSnooze(ReminderActionEventArgs e)
        {
            var a = _reminderSnoozed;
            if (a != null)
            {
                a(this, e);
            }
        }

        /// <summary>
        /// Fires when Reminder is removed. Fired only by UI.
        /// </summary>
        [C1Category("Reminder")]
        [C1Description("C1Scheduler.ReminderRemoved", "Fired when Reminder is removed.")]
        public event EventHandler<ReminderActionEventArgs> ReminderRemoved
        {
            add { _reminderRemoved += value; }
            remove { _reminderRemoved -= value; }
        }
        /// <summary>
        /// Fires when Reminder is removed. Fired only by UI.
        /// </summary>
        protected virtual void OnReminderRemoved(ReminderActionEventArgs e)
        {
            var a = _reminderRemoved;
            if (a != null)
            {
                a(this, e);
            }
        }

        /// <summary>
        /// Occurs when the Start property value has been changed.
        /// </summary>
        [C1Category("Selection")]
        [C1Description("C1Scheduler.StartChanged", "Occurs when the Start property value has been changed.")]
        public event EventHandler<DateTimePropertyChangeEventArgs> StartChanged
        {
            // StartChanged, EndChanged and SelectedDateTimeChanged carry
            // DateTimePropertyChangeEventArgs. SelectedAppointmentChanged below uses the more
            // general PropertyChangeEventArgsBase.
            add { _startChanged += value; }
            remove { _startChanged -= value; }
        }
        /// <summary>
        /// Occurs when the Start property value has been changed.
        /// </summary>
        protected virtual void OnStartChanged(DateTimePropertyChangeEventArgs e)
        {
            var a = _startChanged;
            if (a != null)
            {
                a(this, e);
            }
        }

        /// <summary>
        /// Occurs when the End property value has been changed.
        /// </summary>
        [C1Category("Selection")]
        [C1Description("C1Scheduler.EndChanged", "Occurs when the End property value has been changed.")]
        public event EventHandler<DateTimePropertyChangeEventArgs> EndChanged
        {
            add { _endChanged += value; }
            remove { _endChanged -= value; }
        }
        /// <summary>
        /// Occurs when the End property value has been changed.
        /// </summary>
        protected virtual void OnEndChanged(DateTimePropertyChangeEventArgs e)
        {
            var a = _endChanged;
            if (a != null)
            {
                a(this, e);
            }
        }

        /// <summary>
        /// Occurs when the SelectedDateTime property value has been changed.
        /// </summary>
        [C1Category("Selection")]
        [C1Description("C1Scheduler.SelectedDateTimeChanged", "Occurs when the SelectedDateTime property value has been changed.")]
        public event EventHandler<DateTimePropertyChangeEventArgs> SelectedDateTimeChanged
        {
            add { _selectedDateTimeChanged += value; }
            remove { _selectedDateTimeChanged -= value; }
        }
        /// <summary>
        /// Occurs when the SelectedDateTime property value has been changed.
        /// </summary>
        protected virtual void OnSelectedDateTimeChanged(DateTimePropertyChangeEventArgs e)
        {
            var a = _selectedDateTimeChanged;
            if (a != null)
            {
                a(this, e);
            }
        }

        /// <summary>
        /// Occurs when the SelectedAppointment property value has been changed.
        /// </summary>
        [C1Category("Selection")]
        [C1Description("C1Scheduler.SelectedAppointmentChanged", "Occurs when the SelectedAppointment property value has been changed.")]
        public event EventHandler<PropertyChangeEventArgsBase> SelectedAppointmentChanged
        {
            // The event is declared with the base argument type, so handlers cannot rely on a more
            // specific argument class without casting.
            add { _selectedAppointmentChanged += value; }
            remove { _selectedAppointmentChanged -= value; }
        }
        /// <summary>
        /// Occurs when the SelectedAppointment property value has been changed.
        /// </summary>
        protected virtual void OnSelectedAppointmentChanged(PropertyChangeEventArgsBase e)
        {
            var a = _selectedAppointmentChanged;
            if (a != null)
            {
                a(this, e);
            }
        }
        #endregion Events

        #region ctor
        /// <summary>
        /// Set default scheduler properties, internal storages and collections.
        /// </summary>
        public C1Scheduler()
        {
            // The default value of IsInDesignModeProperty's metadata is true only inside a visual
            // designer. So DefaultStyleKey is assigned here only at design time, letting the
            // designer find the control's default style.
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                DefaultStyleKey = typeof(C1Scheduler);
            }

            // The storage is created first because the CalendarHelper below takes its Info, and
            // _appCollection is taken from its appointment storage.
            _dataStorage = new C1ScheduleStorage(this);
            SetValue(CalendarHelperProperty, new CalendarHelper(_dataStorage.Info));
            SetValue(SettingsProperty, new C1SchedulerSettings());
            // A single group item with a null key is added to both _groupItems and
            // _visibleGroupItems as the same instance. The scheduler thus starts with exactly one
            // group before any grouping is applied.
            _totalGroup = SchedulerGroupItem.CreateTotalGroup(this);
            _groupItems = new SchedulerGroupItemCollection();
            SchedulerGroupItem group = new SchedulerGroupItem(this, null);
            _groupItems.Add(group);

            _visibleGroupItems = new SchedulerGroupItemCollection();
            _visibleGroupItems.Add(group);

            _appCollection = _dataStorage.AppointmentStorage.Appointments;

            // The nested setter collection is given this scheduler as its owner.
            _nestedSetters = new NestedPropertySetterCollection(this);

            // These DateList instances are stored in fields and then set as the values of
            // VisibleDatesProperty and BoldedDatesProperty. Code changing the fields' contents
            // changes what those properties expose.
            _visibleDates = new DateList();
            _boldedDates = new DateList();

            // The internal observable collection is the one code changes, for example in
            // ClearActiveReminder. ActiveReminders exposes only a read-only wrapper over it, so
            // consumers see every change but cannot add or remove reminders.
            _activeRemindersInternal = new ObservableCollection<C1.C1Schedule.Reminder>();
            _activeReminders = new ReadOnlyObservableCollection<C1.C1Schedule.Reminder>(_activeRemindersInternal);

            SetValue(VisibleDatesProperty, _visibleDates);
            SetValue(BoldedDatesProperty, _boldedDates);
            SetValue(ActiveRemindersProperty, _activeReminders);

            ((ISupportInitialize)_dataStorage.AppointmentStorage).BeginInit();
            ((ISupportInitialize)_dataStorage.CategoryStorage).BeginInit();
            ((ISupportInitialize)_dataStorage.ContactStorage).BeginInit();
            ((ISupportInitialize)_dataStorage.OwnerStorage).BeginInit();
            ((ISupportInitialize)_dataStorage.LabelStorage).BeginInit();
            ((ISupportInitialize)_dataStorage.ResourceStorage).BeginInit();
            ((ISupportInitialize)_dataStorage.StatusStorage).BeginInit();

            // Loaded is hooked before Initialize runs, so the handler is in place by the time the
            // control is added to a visual tree.
            this.Loaded += new RoutedEventHandler(C1Scheduler_Loaded);


            // Initialize is called last, after the storages, group collections, date lists and
            // reminder collections above all exist.
            Initialize();
        }
        #endregion ctor

        #region Private methods
        /// <summary>
        /// A null reminder returns at once. Otherwise the reminder leaves the active list if it is
        /// there. When removeFromAppointment is true, the reminder's parent appointment is looked
        /// up through FindAppointmentInAppointmentWindow and its ReminderSet flag is cleared. If no
        /// appointment is found, only the active list changes.
        /// </summary>
        void ClearActiveReminder(C1.C1Schedule.Reminder reminder, bool removeFromAppointment)
        {
            if (reminder == null)
            {
                return;
            }

            if (_activeRemindersInternal.Contains(reminder))
            {
                _activeRemindersInternal.Remove(reminder);
            }

            if (removeFromAppointment)
            {
                var a = this.FindAppointmentInAppointmentWindow(reminder.ParentAppointment);
                if (a != null)
                {
                    a.ReminderSet = false;
                }
            }
        }
        #endregion Private methods

        #region ICoverPaneHost Members
        void ICoverPaneHost.Register(ICoverElementsPane pane)
        {
            // Null panes, duplicates and panes that IsAppointmentsPane rejects are silently
            // ignored. Only a real addition marks the cover panes dirty.
            if (pane != null && !_coverPanes.Contains(pane) && IsAppointmentsPane(pane))
            {
                _coverPanes.Add(pane);
                CoverPanesDirty(false);
            }
        }

        /// <summary>
        /// Removing a pane that was never registered does nothing, since Collection.Remove just
        /// returns false. Unregistering does not mark panes dirty the way Register does.
        /// </summary>
        void ICoverPaneHost.Unregister(ICoverElementsPane pane)
        {
            if (pane != null)
            {
                _coverPanes.Remove(pane);
            }
        }

        /// <summary>
        /// A new list is returned, so callers may iterate it while panes register or unregister
        /// without changing the host's collection.
        /// </summary>
        IList<ICoverElementsPane> ICoverPaneHost.GetRegisteredPanes()
        {
            return new List<ICoverElementsPane>(_coverPanes);
        }

        /// <summary>
        /// A point outside every pane is never valid. Otherwise the drop is refused only when three
        /// things hold together: the target pane differs, its owner differs, and the action is not
        /// Move. For example, resizing into another owner's pane returns false, while a move there,
        /// or any action into another pane of the same owner, returns true.
        /// </summary>
        bool ICoverPaneHost.IsValidDragPoint(Point point, ICoverElementsPane pane, CoverPaneChunkActionEnum action)
        {
            ICoverElementsPane activePane = this.GetActivePane(point, null);
            if (activePane == null)
            {
                return false;
            }
            if (activePane != pane && activePane.Owner != pane.Owner && action != CoverPaneChunkActionEnum.Move)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// External drag sources are never accepted; this host always answers false.
        /// </summary>
        bool ICoverPaneHost.CheckForExternalDragging(MouseEventArgs e, object dataObject)
        {
            return false;
        }

        /// <summary>
        /// With no data object, no covered elements, a non-appointment pane or a data object that
        /// is not an Appointment, the base object is returned unchanged. Otherwise the result wraps
        /// the appointment in an IntervalAppointment spanning every covered element.
        /// </summary>
        object ICoverPaneHost.GetChunkDataContext(ICoverElementsPane pane, object baseDataObject, ICollection<FrameworkElement> coveredElements)
        {
            if (baseDataObject == null || coveredElements == null || coveredElements.Count == 0 || !IsAppointmentsPane(pane))
            {
                return baseDataObject;
            }
            Appointment appointment = baseDataObject as Appointment;
            if (appointment == null)
            {
                return baseDataObject;
            }

            // The two values start at opposite extremes, so the first covered element with a time
            // range replaces both.
            DateTime minStart = DateTime.MaxValue;
            DateTime maxStart = DateTime.MinValue;
            bool anyVisible = false;
            VisualInterval vInt;
            Appointment app;
            DateTime start;
            DateTime end;
            foreach (FrameworkElement el in coveredElements)
            {
                // Each element's range is reset to these sentinels. An element whose DataContext
                // is neither a VisualInterval nor an Appointment then keeps a MaxValue start and a
                // MinValue end. Once anyVisible is true, those values reach the comparisons but
                // can never lower minStart or raise maxStart.
                start = DateTime.MaxValue;
                end = DateTime.MinValue;
                if ((vInt = el.DataContext as VisualInterval) != null)
                {
                    start = vInt.StartTime;
                    end = vInt.EndTime;
                    anyVisible = true;
                }
                else if ((app = el.DataContext as Appointment) != null)
                {
                    start = app.Start;
                    end = app.End;
                    anyVisible = true;
                }

                // anyVisible stays true after the first element with a time range. Later elements
                // without one pass here harmlessly because of their sentinel values.
                if (anyVisible)
                {
                    if (start < minStart)
                    {
                        minStart = start;
                    }
                    // Despite its name, maxStart collects the latest end time. For example,
                    // covered elements at 09:00–10:00 and 13:00–14:00 give minStart 09:00 and
                    // maxStart 14:00.
                    if (end > maxStart)
                    {
                        maxStart = end;
                    }
                }
            }
            // If no covered element carried a VisualInterval or an Appointment, there is no span
            // to build, so the base object is returned unchanged.
            if (!anyVisible)
            {
                return baseDataObject;
            }
            // With the values above, the interval starts at 09:00 and lasts 14:00 − 09:00 = 5
            // hours. It is created for the group item that _groupItems returns for the pane's
            // owner.
            VisualInterval vi = new VisualInterval(this, _groupItems[pane.Owner], minStart, maxStart - minStart, false);
            return new IntervalAppointment(vi, appointment);
        }

        /// <summary>
        /// Only chunks whose DataContext is an IntervalAppointment, such as those built by
        /// GetChunkDataContext, get IntervalAppointmentTemplate. Every other chunk gets null from
        /// this method.
        /// </summary>
        DataTemplate ICoverPaneHost.GetChunkDataTemplate(CoverElementChunk chunk)
        {
            if (chunk.DataContext is IntervalAppointment)
            {
                return this.IntervalAppointmentTemplate;
            }
            return null;
        }

        /// <summary>
        /// A refresh request from any pane marks the cover panes dirty with the same false argument
        /// Register uses.
        /// </summary>
        void ICoverPaneHost.RequestRefresh(ICoverElementsPane pane)
        {
            CoverPanesDirty(false);
        }

        /// <summary>
        /// The processing flag is cleared first, so the host no longer treats a cover pane action
        /// as in progress. The data object is used as an Appointment directly or unwrapped from an
        /// IntervalAppointment. After CancelEdit reverts the appointment, every pane is marked
        /// dirty and redrawn so it shows the restored values.
        /// </summary>
        void ICoverPaneHost.CancelDataObjectAction(object dataObject)
        {
            _processingCoverPaneAction = false;
            Appointment appointment = dataObject as Appointment ?? ((IntervalAppointment)dataObject).Appointment;
            if (appointment != null)
            {
                appointment.CancelEdit();
                SetAllPanesDirty();
                UpdateCoverPanes();
            }
        }
        #endregion ICoverPaneHost Members
    }
}
