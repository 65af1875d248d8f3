/*
 * Handles the scheduler's teardown, its theme and view-style switching, its appearance templates,
 * and its settings and calendar-helper plumbing. Dispose detaches every storage event handler,
 * disposes the group items and the data storage, and clears cached state. A theme change first
 * records which of the five view styles is showing. It then reloads styles and default templates
 * from schedulerResources, re-applies the matching view style and restores a locally set interval
 * scale, while _themeChanging keeps the per-style change callbacks from switching views on their
 * own. Swapping the CalendarHelper unhooks the old helper, syncs Start and End with the new one,
 * refreshes localized defaults, and queues one rebuild through CallRebuildAsync.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using C1.C1Schedule;
using C1.Util.Localization;
using FennoRa.Schedule.Resources;
using ScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility;


namespace FennoRa.Schedule
{
    /// <summary>
    /// Represents a UI control that display appointments, events and other activities. 
    /// </summary>
    [TemplatePart(Name = "PART_GroupNavigationScrollBar", Type = typeof(ScrollBar))]
    [TemplatePart(Name = "PART_C1SchedulerScrollBar", Type = typeof(ScrollBar))]
    public partial class C1Scheduler : Control, ICoverPaneHost, IDisposable
    {
        /// <summary>
        /// Removes this control's handlers from the storage's reminder, bolded-date, appointment,
        /// collection and synchronization events, so that storage activity no longer reaches the
        /// control. Dispose calls it before disposing the storage itself. Each line must name the
        /// same handler method that was attached, because -= only removes a matching delegate.
        /// </summary>
        private void DetachFromStorage()
        {
            // Reminder lifecycle events: add, fire, change, snooze and remove each have their own
            // handler.
            _dataStorage.Reminders.ReminderAdd -= Reminders_ReminderAdd;
            _dataStorage.Reminders.ReminderFire -= Reminders_ReminderFire;
            _dataStorage.Reminders.ReminderChange -= Reminders_ReminderChange;
            _dataStorage.Reminders.ReminderSnooze -= Reminders_ReminderSnooze;
            _dataStorage.Reminders.ReminderRemove -= Reminders_ReminderRemove;

            // Bolded dates come from the Days collection of the storage, not from the appointment
            // collection.
            _dataStorage.Days.BoldedDatesChanged -= Days_BoldedDatesChanged;

            // Appointment-level events are taken from _appCollection rather than directly from
            // _dataStorage, so they are detached there.
            _appCollection.AppointmentAdded -= Appointments_AppointmentAdded;
            _appCollection.AppointmentChanged -= Appointments_AppointmentChanged;
            _appCollection.AppointmentRemoved -= Appointments_AppointmentRemoved;
            _appCollection.AppointmentCustomAction -= Appointments_AppointmentCustomAction;
            _appCollection.AppointmentRecurrenceStateChanged -= Appointments_AppointmentRecurrenceStateChanged;

            ((INotifyCollectionChanged)_dataStorage.CategoryStorage.Categories).CollectionChanged -= Categories_CollectionChanged;
            ((INotifyCollectionChanged)_dataStorage.ContactStorage.Contacts).CollectionChanged -= Contacts_CollectionChanged;
            ((INotifyCollectionChanged)_dataStorage.OwnerStorage.Contacts).CollectionChanged -= Owners_CollectionChanged;
            ((INotifyCollectionChanged)_dataStorage.ResourceStorage.Resources).CollectionChanged -= Resources_CollectionChanged;

            // One shared handler, DataSourceItemSynchronized_EH, is attached to seven separate
            // storages, so each storage needs its own removal line.
            _dataStorage.AppointmentStorage.DataSourceItemSynchronized -= DataSourceItemSynchronized_EH;
            _dataStorage.CategoryStorage.DataSourceItemSynchronized -= DataSourceItemSynchronized_EH;
            _dataStorage.ContactStorage.DataSourceItemSynchronized -= DataSourceItemSynchronized_EH;
            _dataStorage.OwnerStorage.DataSourceItemSynchronized -= DataSourceItemSynchronized_EH;
            _dataStorage.LabelStorage.DataSourceItemSynchronized -= DataSourceItemSynchronized_EH;
            _dataStorage.ResourceStorage.DataSourceItemSynchronized -= DataSourceItemSynchronized_EH;
            _dataStorage.StatusStorage.DataSourceItemSynchronized -= DataSourceItemSynchronized_EH;
        }

        /// <summary>
        /// Releases all resources used by this <see cref="C1Scheduler"/>.
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) releases managed state as well. SuppressFinalize then tells the
            // runtime that no finalizer call is needed for this instance.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag is set first, even when disposing is false or there is no storage.
            // The full teardown below only runs when disposing is true and _dataStorage exists.
            _isDisposed = true;
            if (disposing && _dataStorage != null)
            {
                // Drops cached references to cover-pane and hit-test objects so they are not kept
                // alive by this control.
                _lastCoverPaneActionElement = null;
                _processDataObjectActionHitTest = null;
                LayoutUpdated -= C1Scheduler_LayoutUpdated;
                _groupBy = string.Empty;
                // Setting _isUpdating makes callbacks that test it, such as
                // OnAlternatingBackgroundChanged, skip their interval rebuilds while the remaining
                // state is being torn down.
                _isUpdating = true;
                DisposeScrolling();
                // Each nested property setter is removed from the nearest Panel ancestor found in
                // the visual tree. A setter with no Panel ancestor is left where it is.
                foreach (NestedPropertySetter nestedPropertySetter in _nestedSetters)
                {
                    Panel panel = VTreeHelper.GetParentOfType(nestedPropertySetter, typeof(Panel)) as Panel;
                    if (panel != null)
                    {
                        panel.Children.Remove(nestedPropertySetter);
                    }
                }
                // A new delegate over the same method compares equal to the one registered
                // earlier, so RemoveHandler removes the registered double-click handler.
                this.RemoveHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(DoubleClickMouseLeftButtonDown));
                VisualIntervalPanel = null;
                // Handlers must be detached before _dataStorage.Dispose below, so that events
                // raised during storage disposal do not reach the half-cleared control.
                DetachFromStorage();
                // The visible subset is cleared first. Then each group item and the total group
                // are disposed, and only then is the owning list emptied.
                _visibleGroupItems.Clear();
                foreach (SchedulerGroupItem schedulerGroupItem in _groupItems)
                {
                    schedulerGroupItem.Dispose();
                }
                _totalGroup.Dispose();
                _groupItems.Clear();
                _activeRemindersInternal.Clear();
                _coverPanes.Clear();
                // The storage is disposed only after its handlers are gone and the group items
                // that may refer to it have been disposed.
                _dataStorage.Dispose();
                schedulerResources = null;
                ClearWindows();
                // BeginUpdate is called only when no update is already open, so Clear runs inside
                // an update of _visibleDates. The update is not ended here.
                if (!_visibleDates.InUpdate)
                {
                    _visibleDates.BeginUpdate();
                }
                _visibleDates.Clear();
                // ClearValue removes any local value, so both selection properties fall back to
                // their default values.
                ClearValue(SelectedVisualIntervalProperty);
                ClearValue(SelectedIntervalAppointmentProperty);
            }
        }

        #region Properties and events

        #region Theme resources properties
        ///<summary>
        /// <para>Gets or sets a <see cref="T:System.Windows.Media.Brush"/> object used to color current day.</para>
        ///</summary>
        [C1Category("Brushes")]
        [C1Description("C1Scheduler.TodayBackground ", "Gets or sets a Brush object used to color current day.")]
        public Brush TodayBackground
        {
            // Plain dependency-property wrapper. Styles and bindings set the value through
            // TodayBackgroundProperty, not through this setter.
            get { return (Brush)GetValue(TodayBackgroundProperty); }
            set { SetValue(TodayBackgroundProperty, value); }
        }
        ///<summary>
        /// <para>Gets or sets a <see cref="T:System.Windows.Media.Brush"/> object that is the face color of a control
        /// (Time Ruler, Month View header, etc.).</para>
        ///</summary>
        [C1Category("Brushes")]
        [C1Description("C1Scheduler.ControlBackground", "Gets or sets a Brush object that is the face color of a control (Time Ruler, Month View header, etc.).")]
        public Brush ControlBackground
        {
            get { return (Brush)GetValue(ControlBackgroundProperty); }
            set { SetValue(ControlBackgroundProperty, value); }
        }
        ///<summary>
        /// <para>Gets or sets a <see cref="T:System.Windows.Media.Brush"/> object that is the text color in a control
        /// (Time Ruler, Month View header, etc.).</para>
        ///</summary>
        [C1Category("Brushes")]
        [C1Description("C1Scheduler.ControlForeground", "Gets or sets a Brush object that is the text color in a control (Time Ruler, Month View header, etc.).")]
        public Brush ControlForeground
        {
            get { return (Brush)GetValue(ControlForegroundProperty); }
            set { SetValue(ControlForegroundProperty, value); }
        }

        ///<summary>
        /// <para>Gets or sets a <see cref="T:System.Windows.Media.Brush"/> object used as a foreground for appointment elements.</para>
        ///</summary>
        [C1Category("Brushes")]
        [C1Description("C1Scheduler.AppointmentForeground", "Gets or sets a Brush object used as a foreground for appointment elements.")]
        public Brush AppointmentForeground
        {
            get { return (Brush)GetValue(AppointmentForegroundProperty); }
            set { SetValue(AppointmentForegroundProperty, value); }
        }
        ///<summary>
        /// <para>Gets or sets a <see cref="T:System.Windows.Media.Brush"/> object used as background for working 
        /// hours and days of alternating months.</para>
        ///</summary>
        [C1Category("Brushes")]
        [C1Description("C1Scheduler.AlternatingBackground", "Gets or sets a Brush object used as background for working hours and days of alternating months.")]
        public Brush AlternatingBackground
        {
            get { return (Brush)GetValue(AlternatingBackgroundProperty); }
            set { SetValue(AlternatingBackgroundProperty, value); }
        }
        /// <summary>
        /// A new alternating brush is only visible after the intervals are rebuilt, so the rebuild
        /// runs with false right away. While _isUpdating is set (for example during Dispose), the
        /// rebuild is skipped.
        /// </summary>
        private static void OnAlternatingBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scheduler = d as C1Scheduler;
            if (!scheduler._isUpdating)
            {
                scheduler.RebuildVisualIntervals(false);
            }
        }
        ///<summary>
        /// <para>Gets or sets a <see cref="T:System.Windows.Media.Brush"/> object used to highlight currently 
        /// selected day.</para>
        ///</summary>
        [C1Category("Brushes")]
        [C1Description("C1Scheduler.SelectedBackground", "Gets or sets a Brush object used to highlight currently selected day.")]
        public Brush SelectedBackground
        {
            get { return (Brush)GetValue(SelectedBackgroundProperty); }
            set { SetValue(SelectedBackgroundProperty, value); }
        }

        ///<summary>
        /// <para>Gets or sets a ResourceDictionary object containing Scheduler theme resources.</para>
        ///</summary>
        [C1Category("Appearance")]
        [C1Description("C1Scheduler.Theme", "Gets or sets a ResourceDictionary object containing Scheduler theme resources.")]
        public ResourceDictionary Theme
        {
            get { return (ResourceDictionary)GetValue(ThemeProperty); }
            set { SetValue(ThemeProperty, value); }
        }
        /// <summary>
        /// Static dependency-property callback that forwards to the instance overload with the same
        /// event arguments.
        /// </summary>
        private static void OnThemeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
             ((C1Scheduler)d).OnThemeChanged(e);
        }
        /// <summary>
        /// Applies a newly assigned Theme. It remembers the current view and the local scale,
        /// reloads styles and templates, re-applies the same kind of view, then updates already
        /// open windows.
        /// </summary>
        private void OnThemeChanged(DependencyPropertyChangedEventArgs e)
        {
            // suspend eventHandlers for all dependency properties
            bool needEndUpdate = false;
            // Encodes which view style is showing: 0 Month, 1 Week, 2 Working week, 3 One day, 4
            // Time line. The value stays -1 when Theme or Style is null or Style is a custom
            // style.
            int option = -1;
            // While set, each OnXxxStyleChanged callback returns right after its null fallback.
            // Reassigning the five styles in InvalidateStyles therefore does not switch views one
            // style at a time.
            _themeChanging = true;
            // A batch is opened only if none is open. needEndUpdate records that this call owns
            // the batch and must close it.
            if (!_isUpdating)
            {
                needEndUpdate = true;
                BeginUpdate();
            }

            TimeSpan? visScale = null;

            // Only a locally set VisualIntervalScale is saved. Example: a user-set 15-minute scale
            // survives the theme swap even if the new style sets 30 minutes, because the value is
            // restored after ChangeStyle.
            if (ReadLocalValue(VisualIntervalScaleProperty) != DependencyProperty.UnsetValue)
            {
                visScale = VisualIntervalScale;
            }

            // The view is identified by reference equality with the current five style objects.
            // This must happen before InvalidateStyles replaces them, or no comparison would
            // match.
            if (Theme != null && Style != null)
            {
                if (Style == MonthStyle)
                {
                    option = 0;
                }
                else if (Style == WeekStyle)
                {
                    option = 1;
                }
                else if (Style == WorkingWeekStyle)
                {
                    option = 2;
                }
                else if (Style == OneDayStyle)
                {
                    option = 3;
                }
                else if (Style == TimeLineStyle)
                {
                    option = 4;
                }
            }
            // A null Theme is replaced by the default theme dictionary, so that InvalidateStyles
            // has a dictionary to load styles and templates from.
            if (Theme == null)
            {
                SetValue(ThemeProperty, C1SchedulerResources.DefaultTheme);
            }
            // Reloads the five view styles and the default templates from the (possibly new)
            // theme.
            InvalidateStyles();
            // Removing the local scale lets the newly applied style set its own value. The saved
            // local value is put back afterwards.
            ClearValue(VisualIntervalScaleProperty);
            // Re-applies the new style object for the same kind of view that was showing. With
            // option -1, Style is left as it was.
            switch (option)
            {
                case 0:
                    ChangeStyle(MonthStyle);
                    break;
                case 1:
                    ChangeStyle(WeekStyle);
                    break;
                case 2:
                    ChangeStyle(WorkingWeekStyle);
                    break;
                case 3:
                    ChangeStyle(OneDayStyle);
                    break;
                case 4:
                    ChangeStyle(TimeLineStyle);
                    break;
            }

            // Restores the user's scale over whatever the new style set, so a theme change does
            // not reset it.
            if (visScale != null)
            {
                VisualIntervalScale = (TimeSpan)visScale;
            }
            // The flag is cleared before EndUpdate, so style changes made from then on switch
            // views normally.
            _themeChanging = false;
            // If this call opened the batch, EndUpdate closes it. Otherwise the caller's batch is
            // still open, and the intervals are rebuilt directly with true.
            if (needEndUpdate)
            {
                EndUpdate();
            }
            else
                RebuildVisualIntervals(true);

            // invalidate template of already open windows
            if (_remindersWindow != null || _appointmentWindows.Count > 0)
            {
                // Windows that are already open keep their old template unless they are restyled.
                // The style is looked up in the new theme, and nothing changes when the theme has
                // no window style.
                var style = GetC1WindowStyle(Theme);
                if (style != null)
                {
                    if (_remindersWindow != null)
                    {
                        // The deferred lambda captures this local copy, so it uses the window that
                        // was open now even if _remindersWindow changes before the call runs.
                        var remWindow = _remindersWindow;
                        PlatformIndependent.C1BeginInvoke(remWindow, () => remWindow.Style = style);
                    }

                    foreach (var window in _appointmentWindows)
                    {
                        var wnd = window;
                        // The style is assigned through each window's own dispatcher queue rather
                        // than inline, one deferred call per window.
                        PlatformIndependent.C1BeginInvoke(wnd, () => wnd.Style = style);
                    }
                }
            }
        }

        /// <summary>
        /// invalidates default styles to provide a way to update default style when theme has changed
        /// </summary>
        private void InvalidateStyles()
        {
            // Templates flagged as theme defaults are cleared so the new theme can supply them.
            // Clearing raises the template change callback, which recomputes the flag against
            // schedulerResources before its theme is switched. Custom templates are left
            // untouched.
            if (_defaultIntervalAppointmentTemplate)
            {
                ClearValue(IntervalAppointmentTemplateProperty);
            }
            if (_defaultGroupHeaderTemplate)
            {
                ClearValue(GroupHeaderTemplateProperty);
            }
            // The theme must be given to schedulerResources first, because the five style reads
            // that follow come from it. Each assignment also raises the matching OnXxxStyleChanged
            // callback.
            schedulerResources.Theme = Theme;
            MonthStyle = schedulerResources.MonthStyle;
            WorkingWeekStyle = schedulerResources.WorkingWeekStyle;
            WeekStyle = schedulerResources.WeekStyle;
            TimeLineStyle = schedulerResources.TimeLineStyle;
            OneDayStyle = schedulerResources.OneDayStyle;

            // Dialog templates are filled only when null, so a user-assigned template survives. A
            // template filled from an earlier theme also stays in place on later theme changes.
            if (EditAppointmentTemplate == null)
            {
                EditAppointmentTemplate = schedulerResources.EditAppointmentTemplate;
            }
            if (ShowRemindersTemplate == null)
            {
                ShowRemindersTemplate = schedulerResources.ShowRemindersTemplate;
            }
            if (EditRecurrenceTemplate == null)
            {
                EditRecurrenceTemplate = schedulerResources.EditRecurrenceTemplate;
            }
            if (SelectFromListTemplate == null)
            {
                SelectFromListTemplate = schedulerResources.SelectFromListTemplate;
            }
            // Unlike the dialog templates, this one is replaced when it is flagged as default as
            // well as when it is null. After the assignment, the change callback sets the flag to
            // true again, because the template now equals the resources' instance.
            if (_defaultIntervalAppointmentTemplate || IntervalAppointmentTemplate == null)
            {
                IntervalAppointmentTemplate = schedulerResources.IntervalAppointmentTemplate;
            }
            // Follows the same rule as the interval appointment template, using the group-header
            // flag.
            if (_defaultGroupHeaderTemplate || GroupHeaderTemplate == null)
            {
                GroupHeaderTemplate = schedulerResources.GroupHeaderTemplate;
            }
        }

        ///<summary>
        /// <para>Gets or sets a Style object that defines a UI representation of the 
        /// C1Scheduler control in a Day View mode.</para>
        ///</summary>
        [C1Category("View")]
        [C1Description("C1Scheduler.OneDayStyle", "Gets or sets a Style object that defines a UI representation of the control in a Day View mode.")]
        public Style OneDayStyle
        {
            get { return (Style)GetValue(OneDayStyleProperty); }
            set { SetValue(OneDayStyleProperty, value); }
        }
        /// <summary>
        /// Sets the fallback, then applies the change to the live view. Assigning null stores the
        /// theme's default instead, and that SetValue raises this callback again with a non-null
        /// value. Example: while Style is the old OneDayStyle, assigning a new one calls
        /// ChangeStyle with the new style. A first assignment, where OldValue is null, does not
        /// switch the view.
        /// </summary>
        private static void OnOneDayStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // set the default style if the OneDayStyle property is set to null
            var scheduler = (C1Scheduler)d;
            if (scheduler.OneDayStyle == null)
            {
                scheduler.SetValue(OneDayStyleProperty, scheduler.schedulerResources.OneDayStyle);
            }
            // During a theme change, OnThemeChanged re-applies the right view itself, using the
            // option it recorded.
            if (scheduler._themeChanging)
            {
                return;
            }
            // reset control's style immediately if user changed
            // style that was set originally
            if (e.OldValue != null && scheduler.Style == e.OldValue)
            {
                scheduler.ChangeStyle(scheduler.OneDayStyle);
            }
        }
        ///<summary>
        /// <para>Gets or sets a Style object that defines a UI representation of the 
        /// C1Scheduler control in a Work Week View mode.</para>
        ///</summary>
        [C1Category("View")]
        [C1Description("C1Scheduler.WorkingWeekStyle", "Gets or sets a Style object that defines a UI representation of the control in a Work Week View mode.")]
        public Style WorkingWeekStyle
        {
            get { return (Style)GetValue(WorkingWeekStyleProperty); }
            set { SetValue(WorkingWeekStyleProperty, value); }
        }
        /// <summary>
        /// Same rule as OnOneDayStyleChanged: a null value falls back to the theme's style, and the
        /// view switches only if the old style was the one showing.
        /// </summary>
        private static void OnWorkingWeekStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scheduler = (C1Scheduler)d;
            if (scheduler.WorkingWeekStyle == null)
            {
                scheduler.SetValue(WorkingWeekStyleProperty, scheduler.schedulerResources.WorkingWeekStyle);
            }
            if (scheduler._themeChanging)
            {
                return;
            }
            if (e.OldValue != null && scheduler.Style == e.OldValue)
            {
                scheduler.ChangeStyle(scheduler.WorkingWeekStyle);
            }
        }
        ///<summary>
        /// <para>Gets or sets a Style object that defines a UI representation of the 
        /// C1Scheduler control in a Week View mode.</para>
        ///</summary>
        [C1Category("View")]
        [C1Description("C1Scheduler.WeekStyle", "Gets or sets a Style object that defines a UI representation of the control in a Week View mode.")]
        public Style WeekStyle
        {
            get { return (Style)GetValue(WeekStyleProperty); }
            set { SetValue(WeekStyleProperty, value); }
        }
        /// <summary>
        /// Same rule for the week view: null falls back to the theme's WeekStyle, and the view
        /// switches only if the previous WeekStyle was the active Style.
        /// </summary>
        private static void OnWeekStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scheduler = (C1Scheduler) d;
            if (scheduler.WeekStyle == null)
            {
                scheduler.SetValue(WeekStyleProperty, scheduler.schedulerResources.WeekStyle);
            }
            if (scheduler._themeChanging)
            {
                return;
            }
            if (e.OldValue != null && scheduler.Style == e.OldValue)
            {
                scheduler.ChangeStyle(scheduler.WeekStyle);
            }
        }
        ///<summary>
        /// <para>Gets or sets a Style object that defines a UI representation of the 
        /// C1Scheduler control in a Time Line mode.</para>
        ///</summary>
        [C1Category("View")]
        [C1Description("C1Scheduler.TimeLineStyle", "Gets or sets a Style object that defines a UI representation of the control in a Time Line mode.")]
        public Style TimeLineStyle
        {
            get { return (Style)GetValue(TimeLineStyleProperty); }
            set { SetValue(TimeLineStyleProperty, value); }
        }
        /// <summary>
        /// Same rule for the time line view: null falls back to the resources' style, and the view
        /// is re-applied only when the old style was active.
        /// </summary>
        private static void OnTimeLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scheduler = (C1Scheduler) d;
            if (scheduler.TimeLineStyle == null)
            {
                scheduler.SetValue(TimeLineStyleProperty, scheduler.schedulerResources.TimeLineStyle);
            }
            if (scheduler._themeChanging)
            {
                return;
            }
            if (e.OldValue != null && scheduler.Style == e.OldValue)
            {
                scheduler.ChangeStyle(scheduler.TimeLineStyle);
            }
        }
        ///<summary>
        /// <para>Gets or sets a Style object that defines a UI representation of the 
        /// C1Scheduler control in a Month View mode.</para>
        ///</summary>
        [C1Category("View")]
        [C1Description("C1Scheduler.MonthStyle", "Gets or sets a Style object that defines a UI representation of the control in a Month View mode.")]
        public Style MonthStyle
        {
            get { return (Style)GetValue(MonthStyleProperty); }
            set { SetValue(MonthStyleProperty, value); }
        }
        /// <summary>
        /// Same rule for the month view: a null value is replaced from schedulerResources, and the
        /// view switches only when the previous MonthStyle was showing.
        /// </summary>
        private static void OnMonthStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scheduler = (C1Scheduler)d;
            if (scheduler.MonthStyle == null)
            {
                scheduler.SetValue(MonthStyleProperty, scheduler.schedulerResources.MonthStyle);
            }
            if (scheduler._themeChanging)
            {
                return;
            }
            if (e.OldValue != null && scheduler.Style == e.OldValue)
            {
                scheduler.ChangeStyle(scheduler.MonthStyle);
            }
        }

        /// <summary>
        /// <para>Gets or sets a DataTemplate to be used for visual interval panels and elements.</para>
        /// </summary>
        [Browsable(false)]
        public DataTemplate VisualIntervalTemplate
        {
            get { return (DataTemplate)GetValue(VisualIntervalTemplateProperty); }
            set { SetValue(VisualIntervalTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets custom DataTemplate that used for visual interval panels
        /// </summary>
        [Browsable(false)]
        public DataTemplate VisualIntervalPanel
        {
            get { return (DataTemplate)GetValue(VisualIntervalPanelProperty); }
            set { SetValue(VisualIntervalPanelProperty, value); }
        }

        ///<summary>
        /// <para>Gets or sets a DataTemplate that defines a UI representation of an 
        ///  <see cref="IntervalAppointment"/> object.</para>
        ///</summary>
        [C1Category("View")]
        [C1Description("C1Scheduler.IntervalAppointmentTemplate", "Gets or sets a DataTemplate that defines a UI representation of an IntervalAppointment object.")]
        public DataTemplate IntervalAppointmentTemplate
        {
            get { return (DataTemplate)GetValue(IntervalAppointmentTemplateProperty); }
            set { SetValue(IntervalAppointmentTemplateProperty, value); }
        }
        private static void OnIntervalAppointmentTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1Scheduler)d).OnIntervalAppointmentTemplateChanged();
        }
        /// <summary>
        /// The flag is true only when the template is the very instance held by schedulerResources
        /// (reference comparison). InvalidateStyles uses it to decide whether a theme change may
        /// replace the template.
        /// </summary>
        private void OnIntervalAppointmentTemplateChanged()
        {
            _defaultIntervalAppointmentTemplate = IntervalAppointmentTemplate == schedulerResources.IntervalAppointmentTemplate;
        }

        ///<summary>
        /// <para>Gets or sets a DataTemplate that defines a UI representation of a group header.</para>
        ///</summary>
        [C1Category("View")]
        [C1Description("C1Scheduler.GroupHeaderTemplate", "Gets or sets a DataTemplate that defines a UI representation of the SchedulerGroupItem header.")]
        public DataTemplate GroupHeaderTemplate
        {
            get { return (DataTemplate)GetValue(GroupHeaderTemplateProperty); }
            set { SetValue(GroupHeaderTemplateProperty, value); }
        }
        private static void OnGroupHeaderTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1Scheduler)d).OnGroupHeaderTemplateChanged();
        }
        /// <summary>
        /// Marks whether the group header template is the theme's own instance, which
        /// InvalidateStyles replaces on a theme change.
        /// </summary>
        private void OnGroupHeaderTemplateChanged()
        {
            _defaultGroupHeaderTemplate = GroupHeaderTemplate == schedulerResources.GroupHeaderTemplate;
        }

        ///<summary>
        /// <para>Gets or sets a DataTemplate that defines a UI for the &quot;Edit Appointment&quot; dialog.</para>
        ///</summary>
        [C1Category("View")]
        [C1Description("C1Scheduler.EditAppointmentTemplate", "Gets or sets a DataTemplate that defines a UI for the Edit Appointment dialog.")]
        public DataTemplate EditAppointmentTemplate
        {
            get { return (DataTemplate)GetValue(EditAppointmentTemplateProperty); }
            set { SetValue(EditAppointmentTemplateProperty, value); }
        }
        ///<summary>
        /// <para>Gets or sets a DataTemplate that defines a UI for the &quot;Edit Recurrence&quot; dialog.</para>
        ///</summary>
        [C1Category("View")]
        [C1Description("C1Scheduler.EditRecurrenceTemplate", "Gets or sets a DataTemplate that defines a UI for the Edit Recurrence dialog.")]
        public DataTemplate EditRecurrenceTemplate
        {
            get { return (DataTemplate)GetValue(EditRecurrenceTemplateProperty); }
            set { SetValue(EditRecurrenceTemplateProperty, value); }
        }
        ///<summary>
        /// <para>Gets or sets a DataTemplate that defines a UI for the &quot;Show Reminders&quot; dialog.</para>
        ///</summary>
        [C1Category("View")]
        [C1Description("C1Scheduler.ShowRemindersTemplate", "Gets or sets a DataTemplate that defines a UI for the Show Reminders dialog.")]
        public DataTemplate ShowRemindersTemplate
        {
            get { return (DataTemplate)GetValue(ShowRemindersTemplateProperty); }
            set { SetValue(ShowRemindersTemplateProperty, value); }
        }
        ///<summary>
        /// <para>Gets or sets a DataTemplate that defines a UI for &quot;Select Resources&quot;, &quot;Select Categories&quot; and &quot;Select Contacts&quot; dialogs.</para>
        ///</summary>
        [C1Category("View")]
        [C1Description("C1Scheduler.SelectFromListTemplate", "Gets or sets a DataTemplate that defines a UI for Select Resources, Select Categories and Select Contacts dialogs.")]
        public DataTemplate SelectFromListTemplate
        {
            get { return (DataTemplate)GetValue(SelectFromListTemplateProperty); }
            set { SetValue(SelectFromListTemplateProperty, value); }
        }
        #endregion

        #region VisualIntervalGroupStyles

        ///<summary>
        /// <para>Gets a collection of special styles for the visual interval group headers.</para>
        ///</summary>
        [Browsable(false)]
        public IntervalGroupStyleCollection VisualIntervalGroupStyles
        {
            get { return (IntervalGroupStyleCollection)GetValue(VisualIntervalGroupStylesProperty); }
            set { SetValue(VisualIntervalGroupStylesProperty, value); }
        }

        #endregion

        #region ViewStyleSelector

        ///<summary>
        /// <para>Gets or sets custom <see cref="C1StyleSelector"/> for different custom styles.</para>
        ///</summary>
        [Browsable(false)]
        public C1StyleSelector ViewStyleSelector
        {
            get { return (C1StyleSelector)GetValue(ViewStyleSelectorProperty); }
            set { SetValue(ViewStyleSelectorProperty, value); }
        }


        #endregion

        /// <summary>
        /// Finds the window style in a theme dictionary. A string key is tried first, then a type
        /// key. Any exception from the type-key lookup is swallowed, so that path can only produce
        /// a Style or null.
        /// </summary>
        private Style GetC1WindowStyle(ResourceDictionary theme)
        {
            if (theme != null)
            {
                if (theme.Contains("FennoRa.C1Window"))
                {
                    return (Style)Theme["FennoRa.C1Window"];
                }
                else
                {
                    try
                    {
                        if (theme.Contains(typeof(FennoRa.C1Window)))
                            return Theme[typeof(FennoRa.C1Window)] as Style;
                    }
                    catch
                    {
                    }
                }
            }
            // Reached when the theme is null or neither key is present. The caller then leaves
            // open windows unstyled.
            return null;
        }

        #region Settings
        ///<summary>
        /// <para>Gets or sets a C1SchedulerSettings object, which provides a way to control the user interface.</para>
        ///</summary>
        [C1Category("Behavior")]
        [C1Description("C1Scheduler.Settings", "Gets or sets C1Scheduler settings.")]
        public C1SchedulerSettings Settings
        {
            get { return (C1SchedulerSettings)GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }
        private static void OnSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1Scheduler)d).OnSettingsChanged(e);
        }
        /// <summary>
        /// A null Settings value is replaced with a fresh default C1SchedulerSettings. That
        /// SetValue raises this callback again with a non-null value, which ends the recursion.
        /// </summary>
        private void OnSettingsChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                SetValue(SettingsProperty, new C1SchedulerSettings());
            }
        }
        #endregion

        #region CalendarHelper

        ///<summary>
        /// <para>Gets or sets the <see cref="CalendarHelper"/> object which provides calendar-dependant 
        /// properties.</para>
        ///</summary>
        [C1Category("Calendar")]
        [C1Description("C1Scheduler.CalendarHelper", "Gets or sets the CalendarHelper object which provides calendar-dependant properties.")]
        public CalendarHelper CalendarHelper
        {
            get { return (CalendarHelper)GetValue(CalendarHelperProperty); }
            set { SetValue(CalendarHelperProperty, value); }
        }

        /// <summary>
        /// Reacts to changes on the current calendar helper. A new WeekStart clears VisualStartTime
        /// so it is evaluated again. A new Culture refreshes the localized defaults and group
        /// captions. Every property change then schedules one rebuild.
        /// </summary>
        void CalendarHelper_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WeekStart")
            {
                ClearValue(VisualStartTimeProperty);
            }
            if (e.PropertyName == "Culture")
            {
                RefreshCalendarDependantValues();
                // Only groups that have an Owner get a new display name, copied from the owner's
                // MenuCaption.
                foreach (var group in _groupItems)
                {
                    if (group.Owner != null)
                    {
                        group.DisplayName = group.Owner.MenuCaption;
                    }
                }
            }
            CallRebuildAsync();
        }

        /// <summary>
        /// Coalesces rebuild requests. While a request is queued (_rebuildOp is not null) or a
        /// rebuild is running, further calls do nothing. Example: three helper property changes in
        /// one dispatcher turn produce a single RebuildVisualIntervals(true).
        /// </summary>
        private void CallRebuildAsync()
        {
            if (!_rebuildingIntervals && _rebuildOp == null)
            {
                _rebuildOp = Dispatcher.BeginInvoke(() =>
                {
                    // The pending handle is cleared before rebuilding, so requests made after this
                    // point can queue a new rebuild.
                    _rebuildOp = null;
                    RebuildVisualIntervals(true);
                });
            }
        }

        /// <summary>
        /// Resets culture-dependent defaults: categories, labels and statuses are refreshed, and
        /// the three texts are set from the localized strings only when flagged as default or when
        /// empty. Text a user has set is kept.
        /// </summary>
        private void RefreshCalendarDependantValues()
        {
            // update all categories to default
            _dataStorage.CategoryStorage.Categories.RefreshDefaults();
            _dataStorage.LabelStorage.Labels.RefreshDefaults();
            _dataStorage.StatusStorage.Statuses.RefreshDefaults();
            if (_defaultPrevText || string.IsNullOrEmpty(PreviousAppointmentText))
            {
                SetValue(PreviousAppointmentTextProperty, C1_Schedule_MiscStrings.PreviousAppointment);
            }
            if (_defaultNextText || string.IsNullOrEmpty(NextAppointmentText))
            {
                SetValue(NextAppointmentTextProperty, C1_Schedule_MiscStrings.NextAppointment);
            }
            if (_defaultEmptyGroupName || string.IsNullOrEmpty(EmptyGroupName))
            {
                SetValue(EmptyGroupNameProperty, C1_Schedule_MiscStrings.EmptyGroupName);
            }
        }

        private static void OnCalendarHelperChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1Scheduler)d).OnCalendarHelperChanged(e);
        }
        /// <summary>
        /// Swaps the calendar helper. The old one is unhooked, a missing one is created, and a new
        /// one is bound to this control, synchronised with Start and End, and subscribed.
        /// </summary>
        private void OnCalendarHelperChanged(DependencyPropertyChangedEventArgs e)
        {
            // The old helper is deactivated and unsubscribed first, so it no longer raises
            // rebuilds on this control.
            var helper = e.OldValue as CalendarHelper;
            if (helper != null)
            {
                // reset eventhandlers for old object      
                helper.Deactivate();
                helper.PropertyChanged -= CalendarHelper_PropertyChanged;
            }
            // set and initialize CalendarHelper property if either is not set correctly
            if (CalendarHelper == null && GetBindingExpression(CalendarHelperProperty) == null)
            {
                // Applies only when the value is null and not bound. The created helper's SetValue
                // raises this callback again, which then takes the else branch with that helper. A
                // null value coming from a binding is left as is.
                SetValue(CalendarHelperProperty, new CalendarHelper(DataStorage.Info));
            }
            else
            {
                CalendarHelper helperNew = CalendarHelper;
                if (helperNew != null) // if was explicitly assigned to null
                {
                    // Binds the helper to this control before any dates are exchanged with it.
                    helperNew.SetOwner(this);
                    // reset some values and reevaluate them from CalendarInfo
                    ClearValue(VisualStartTimeProperty);
                    // Set C1Scheduler's properties Start and End to new values
                    // from the calendar helper, or vice versa, if values present.
                    if (ReadLocalValue(StartProperty) != DependencyProperty.UnsetValue)
                    {
                        // A local Start value wins and is pushed into the helper. Otherwise Start
                        // is copied from the helper's FirstDate, which makes it a local value from
                        // then on.
                        helperNew.FirstDate = Start;
                    }
                    else
                    {
                        Start = helperNew.FirstDate;
                    }
                    // Same rule for End: a locally set End overrides the helper's LastDate;
                    // otherwise End takes the helper's value.
                    if (ReadLocalValue(EndProperty) != DependencyProperty.UnsetValue)
                    {
                        helperNew.LastDate = End;
                    }
                    else
                    {
                        End = helperNew.LastDate;
                    }
                    // set some default values for specified culture
                    RefreshCalendarDependantValues();
                    // rebuild visual intervals with new values
                    CallRebuildAsync();
                    // init new helper
                    helperNew.PropertyChanged += CalendarHelper_PropertyChanged;
                }
            }
        }

        #region DayViewDayHeaderFormat

        ///<summary>
        /// <para>Gets or sets format string used to display day header in a Day view.</para>
        ///</summary>
        [C1Category("Calendar")]
        [C1Description("C1Scheduler.DayViewDayHeaderFormat", "Gets or sets format string used to display day header in a Day view.")]
        [DefaultValue("dddd MMM d")]
        public string DayViewDayHeaderFormat
        {
            // Standard .NET date format string. "dddd MMM d" gives the full weekday name, the
            // abbreviated month name and the day number without a leading zero.
            get { return (string)GetValue(DayViewDayHeaderFormatProperty); }
            set { SetValue(DayViewDayHeaderFormatProperty, value); }
        }

        #endregion

        #region WeekViewDayHeaderFormat
        ///<summary>
        /// <para>Gets or sets format string used to display day header in a Week view.</para>
        ///</summary>
        [C1Category("Calendar")]
        [C1Description("C1Scheduler.WeekViewDayHeaderFormat", "Gets or sets format string used to display day header in a Week view.")]
        [DefaultValue("D")]
        public string WeekViewDayHeaderFormat
        {
            // "D" is the standard long-date pattern, so the header text follows the current
            // culture's long date format.
            get { return (string)GetValue(WeekViewDayHeaderFormatProperty); }
            set { SetValue(WeekViewDayHeaderFormatProperty, value); }
        }

        #endregion

        #endregion

        #endregion
    }
}
