/*
 * Groups the scheduler's view into pages of group items, and turns group navigation commands,
 * mouse wheel input and touch drags into paging, scrolling or start-time shifts. GroupBy,
 * ShowEmptyGroupItem and the storage collection handlers call UpdateGroups, which rebuilds
 * _groupItems from the chosen storage and fills the first page of _visibleGroupItems. Navigation
 * runs OnGroupNavigationCommand, then UpdateVisibleGroups, then NavigateToGroup, which refills the
 * page from a clamped index. Both rebuild paths end with RebuildVisualIntervals, UpdateCanNavigate
 * and UpdateGroupScrollBar, in that order, because UpdateCanNavigate reads the first and last
 * visible items. The input handlers set _synchingWithScheduler around the changes they cause.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using C1.Util.Localization;

namespace FennoRa.Schedule
{
    [TemplatePart(Name = "PART_GroupNavigationScrollBar", Type = typeof(ScrollBar))]
    [ContentProperty("NestedSetters")]
    [TemplatePart(Name = "PART_C1SchedulerScrollBar", Type = typeof(ScrollBar))]
    public partial class C1Scheduler : Control, ICoverPaneHost, IDisposable
    {
        #region ** internal fields

        private const double GESTURE_THRESHOLD = 20d;

        // grouping
        private bool _showEmptyGroup;
        /// <summary>
        /// All group items. Index 0 is the empty group item: UpdateGroups keeps and reuses it,
        /// while it disposes and replaces every other item.
        /// </summary>
        private SchedulerGroupItemCollection _groupItems;
        /// <summary>
        /// The current page. It holds up to GroupPageSize checked items in _groupItems order, or
        /// _groupItems[0] alone when a rebuild added none.
        /// </summary>
        private SchedulerGroupItemCollection _visibleGroupItems;
        /// <summary>
        /// Re-entrancy guard: while it is set, UpdateGroups returns at once, so a call made during
        /// a rebuild is ignored.
        /// </summary>
        private bool _updatingGroups;

        // scroll bars
        private ScrollBar _scrollBar;
        /// <summary>
        /// Group navigation scroll bar. The timeline mouse-wheel path pages groups only while this
        /// bar exists and is enabled.
        /// </summary>
        private ScrollBar _groupScrollBar;

        // processing scroll bar changes
        private bool _synchingWithScheduler;

        // touch dragging
        private C1DragHelper _dragHelper;
        /// <summary>
        /// Direction of the current drag. IsCrossSlide compares it with the scroll bar's
        /// orientation.
        /// </summary>
        private C1DragDirection _direction;
        /// <summary>
        /// Base time that OnDragDelta offsets by the whole cumulative translation, so each delta
        /// computes its target from this base rather than from the previous step.
        /// </summary>
        private DateTime _initialVisualStartTime;

        private bool _needFocusSelectedAppointment;

        private C1Window _remindersWindow;
        private bool _isLoaded;
        private Point _lastPos;
        private DateTime _lastTime;
        private bool _attached;

        // flag used to avoid second AppointmentChanged event when handling AppointmentInfo for cover pane
        private bool _skipAppChangedEvent;

        // ** events
        private C1.C1Schedule.DataSourceItemSynchronizedEventHandler _dataSourceItemSynchronized;
        private EventHandler<BeforeViewChangeEventArgs> _beforeViewChange;
        private EventHandler<RoutedEventArgs> _templateChanged;
        private EventHandler<AppointmentActionEventArgs> _editingAppointment;
        private EventHandler<AppointmentActionEventArgs> _creatingAppointment;
        private EventHandler<AppointmentActionEventArgs> _deletingAppointment;
        private EventHandler<AppointmentActionEventArgs> _editingAppointmentDialog;
        private EventHandler<AppointmentActionEventArgs> _editingRecurrenceDialog;
        private EventHandler<AddingAppointmentEventArgs> _addingNewAppointment;
        private EventHandler<AppointmentActionEventArgs> _addingNewAppointmentDialog;
        private EventHandler<AppointmentActionEventArgs> _appointmentClosing;
        private EventHandler<AppointmentActionEventArgs> _appointmentConfirmed;
        private EventHandler<AppointmentActionEventArgs> _editingAppointmentSeries;
        private EventHandler<AppointmentActionEventArgs> _deletingAppointmentSeries;
        private EventHandler<AppointmentActionEventArgs> _deletingAppointmentDialog;
        private EventHandler<ReminderActionEventArgs> _reminderDismiss;
        private EventHandler<ReminderActionEventArgs> _reminderSnooze;
        private EventHandler<ReminderActionEventArgs> _reminderClosing;
        private EventHandler<ReminderActionEventArgs> _reminderDismissing;
        private EventHandler<ReminderActionEventArgs> _reminderSnoozing;
        private EventHandler<DateTimePropertyChangeEventArgs> _selectedDateTimeChanging;
        private EventHandler<DateTimePropertyChangeEventArgs> _visualStartTimeChanging;
        private EventHandler<DateTimePropertyChangeEventArgs> _selectedDateTimeIntervalChanging;
        private EventHandler<PropertyChangeEventArgsBase> _selectedIntervalAppointmentChanging;

        // dates to show on scheduler
        private readonly DateList _visibleDates;
        private readonly DateList _boldedDates;

        private DependencyProperty _selStartDateInitiator;
        private DependencyProperty _selIntervalDateInitiator;

        // data storage and collections
        private readonly C1.C1Schedule.C1ScheduleStorage _dataStorage;
        private readonly C1.C1Schedule.AppointmentCollection _appCollection;
        private readonly NestedPropertySetterCollection _nestedSetters;

        private DependencyObject _processDataObjectActionHitTest;
        private bool _processingCoverPaneAction;

        // cover pane visual controls
        private DependencyObject _lastCoverPaneActionElement;

        // styling properties
        private bool _startChangeStyle;

        // flags
        private bool _rebuildingIntervals;
        private bool _visibleDatesChanged;
        private bool _coverPanesNeedRedraw;
        private bool _paneUpdating;

        private readonly ObservableCollection<C1.C1Schedule.Reminder> _activeRemindersInternal;
        private readonly ReadOnlyObservableCollection<C1.C1Schedule.Reminder> _activeReminders;

        private SchedulerGroupItem _totalGroup;

        private EventHandler _selectionChanged;
        private EventHandler _themeChanged;

        private bool _isDisposed;
        private bool _themeChanging;

        private bool _defaultIntervalAppointmentTemplate;
        private bool _defaultGroupHeaderTemplate;

        private DispatcherOperation _rebuildOp;

        #region ** string comparison

        private Comparison<C1.C1Schedule.Appointment> _appointmentComparison;
        private Comparison<C1.C1Schedule.Status> _statusComparison;

        #endregion

        #endregion

        #region ** dependency properties and commands

        // grouping
        public static readonly DependencyProperty IsGroupedProperty;
        public static readonly DependencyProperty SelectedGroupItemProperty;
        public static readonly DependencyProperty GroupPageSizeProperty;
        public static readonly DependencyProperty CanNavigateNextGroupProperty;
        public static readonly DependencyProperty CanNavigatePreviousGroupProperty;
        public static readonly DependencyProperty IsTotalGroupItemEnabledProperty;
        public static readonly C1Command NavigateToPreviousGroupCommand;
        public static readonly C1Command NavigateToNextGroupCommand;
        public static readonly C1Command HideGroupCommand;

        // selection and visible range
        public static readonly DependencyProperty SelectedDateTimeProperty;
        public static readonly DependencyProperty SelectedDateTimeIntervalProperty;
        public static readonly DependencyProperty SelectedVisualIntervalProperty;
        public static readonly DependencyProperty SelectedIntervalAppointmentProperty;
        public static readonly DependencyProperty SelectedAppointmentProperty;
        public static readonly DependencyProperty VisualIntervalGroupDescriptionsProperty;
        public static readonly DependencyProperty VisibleDatesProperty;
        public static readonly DependencyProperty VisualStartTimeProperty;
        public static readonly DependencyProperty VisualEndTimeProperty;
        public static readonly DependencyProperty VisualIntervalScaleProperty;
        public static readonly DependencyProperty VisualTimeSpanProperty;
        public static readonly DependencyProperty StartProperty;
        public static readonly DependencyProperty EndProperty;
        public static readonly DependencyProperty AllDayAreaHeightProperty;
        public static readonly DependencyProperty HasVisibleAppointmentsProperty;
        public static readonly DependencyProperty BoldedDatesProperty;
        public static readonly DependencyProperty ActiveRemindersProperty;
        public static readonly DependencyProperty LargeStartTimeChangeProperty;
        public static readonly DependencyProperty SmallStartTimeChangeProperty;

        // commands
        public static readonly C1Command DecrementStartTimeSmallCommand;
        public static readonly C1Command DecrementStartTimeLargeCommand;
        public static readonly C1Command IncrementStartTimeSmallCommand;
        public static readonly C1Command IncrementStartTimeLargeCommand;
        public static readonly C1Command SetRelativeStartTimeCommand;
        public static readonly C1Command NavigateToPreviousAppointmentCommand;
        public static readonly C1Command NavigateToNextAppointmentCommand;
        public static readonly C1Command EditAppointmentDialogCommand;
        public static readonly C1Command NewAppointmentDialogCommand;
        public static readonly C1Command EditRecurrenceDialogCommand;
        public static readonly C1Command SelectFromListDialogCommand;
        public static readonly C1Command DeleteAppointmentCommand;
        public static readonly C1Command ChangeStyleCommand;
        public static readonly C1Command ImportCommand;
        public static readonly C1Command ExportCommand;
        public static readonly C1Command DismissCommand;
        public static readonly C1Command SnoozeCommand;

        #region ** themes & styles

        public static readonly DependencyProperty TodayBackgroundProperty;
        public static readonly DependencyProperty ControlBackgroundProperty;
        public static readonly DependencyProperty ControlForegroundProperty;
        public static readonly DependencyProperty AppointmentForegroundProperty;
        public static readonly DependencyProperty AlternatingBackgroundProperty;
        public static readonly DependencyProperty SelectedBackgroundProperty;
        public static readonly DependencyProperty ThemeProperty;

        #endregion

        #region ** UI Templates

        public static readonly DependencyProperty OneDayStyleProperty;
        public static readonly DependencyProperty WorkingWeekStyleProperty;
        public static readonly DependencyProperty WeekStyleProperty;
        public static readonly DependencyProperty TimeLineStyleProperty;
        public static readonly DependencyProperty MonthStyleProperty;
        public static readonly DependencyProperty VisualIntervalTemplateProperty;
        public static readonly DependencyProperty VisualIntervalPanelProperty;
        public static readonly DependencyProperty IntervalAppointmentTemplateProperty;
        public static readonly DependencyProperty GroupHeaderTemplateProperty;
        public static readonly DependencyProperty EditAppointmentTemplateProperty;
        public static readonly DependencyProperty EditRecurrenceTemplateProperty;
        public static readonly DependencyProperty ShowRemindersTemplateProperty;
        public static readonly DependencyProperty SelectFromListTemplateProperty;
        public static readonly DependencyProperty VisualIntervalGroupStylesProperty;
        public static readonly DependencyProperty ViewStyleSelectorProperty;

        #endregion

        #region ** UI Properties

        public static readonly DependencyProperty SettingsProperty;
        public static readonly DependencyProperty CalendarHelperProperty;

        #endregion

        #region ** Localization

        public static readonly DependencyProperty DayViewDayHeaderFormatProperty;
        public static readonly DependencyProperty WeekViewDayHeaderFormatProperty;
        public static readonly DependencyProperty MonthViewDayHeaderMonthFormatProperty;
        public static readonly DependencyProperty MonthViewDayHeaderDayFormatProperty;
        public static readonly DependencyProperty MonthViewHeaderFormatProperty;
        public static readonly DependencyProperty TimeFormatProperty;
        public static readonly DependencyProperty PreviousAppointmentTextProperty;
        public static readonly DependencyProperty NextAppointmentTextProperty;
        public static readonly DependencyProperty EmptyGroupNameProperty;

        #endregion

        #region ** Restriction properties

        public static readonly DependencyProperty IsDragDropDisabledProperty;
        public static readonly DependencyProperty IsInPlaceEditingDisabledProperty;
        public static readonly DependencyProperty ShowWorkTimeOnlyProperty;

        #endregion

        #endregion

        #region ** grouping

        /// <summary>
        /// Gets a value indicating whether the scheduler is grouped.
        /// </summary>
        [Browsable(false)]
        public bool IsGrouped
        {
            get { return (bool)GetValue(IsGroupedProperty); }
            private set { SetValue(IsGroupedProperty, value); }
        }

        /// <summary>
        /// Gets the selected group item.
        /// </summary>
        [Browsable(false)]
        public SchedulerGroupItem SelectedGroupItem
        {
            get { return (SchedulerGroupItem)GetValue(SelectedGroupItemProperty); }
            internal set { SetValue(SelectedGroupItemProperty, value); }
        }

        /// <summary>
        /// Determines the maximum number of GroupItems displayed in UI.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("C1Scheduler.GroupPageSize", "Determines the maximum number of GroupItems displayed in UI.")]
        public int GroupPageSize
        {
            get { return (int)GetValue(GroupPageSizeProperty); }
            set { SetValue(GroupPageSizeProperty, value); }
        }

        /// <summary>
        /// Re-pages from the current first visible group using the new page size. Increment 0 with
        /// a null home keeps the start index.
        /// </summary>
        private static void OnGroupPageSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1Scheduler)d).UpdateVisibleGroups(0, null);
        }

        /// <summary>
        /// Gets a value indicating whether navigation to the next group is possible.
        /// </summary>
        [Browsable(false)]
        public bool CanNavigateNextGroup
        {
            get { return (bool)GetValue(CanNavigateNextGroupProperty); }
            private set { SetValue(CanNavigateNextGroupProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether navigation to the previous group is possible.
        /// </summary>
        [Browsable(false)]
        public bool CanNavigatePreviousGroup
        {
            get { return (bool)GetValue(CanNavigatePreviousGroupProperty); }
            private set { SetValue(CanNavigatePreviousGroupProperty, value); }
        }

        /// <summary>
        /// Determines whether the total group is enabled.
        /// </summary>
        [C1Description("C1Scheduler.IsTotalGroupItemEnabled", "Determines whether the total group is enabled.")]
        [C1Category("Behavior")]
        public bool IsTotalGroupItemEnabled
        {
            get { return (bool)GetValue(IsTotalGroupItemEnabledProperty); }
            set { SetValue(IsTotalGroupItemEnabledProperty, value); }
        }

        /// <summary>
        /// Routes the three group commands. HideGroup unchecks the item passed as parameter, or the
        /// selected group item when the parameter is not a SchedulerGroupItem. The two navigation
        /// commands go to OnGroupNavigationCommand.
        /// </summary>
        private static void OnGroupCommand(object target, ExecutedRoutedEventArgs args)
        {
            C1Scheduler scheduler = (C1Scheduler)target;
            if (Extensions.HasFocus(scheduler))
            {
                scheduler.Focus();
            }
            if (args.Command == HideGroupCommand)
            {
                SchedulerGroupItem item = args.Parameter as SchedulerGroupItem ?? scheduler.SelectedGroupItem;
                if (item != null)
                {
                    item.IsChecked = false;
                }
            }
            else
            {
                scheduler.OnGroupNavigationCommand(args.Command, args.Parameter);
            }
        }

        private void OnGroupNavigationCommand(ICommand command, object parameter)
        {
            // For either command, an int parameter is a relative step from the current first
            // visible group; for example, 3 moves the page start three items forward.
            if (parameter is int)
            {
                UpdateVisibleGroups((int)parameter, null);
                return;
            }
            if (command == NavigateToPreviousGroupCommand)
            {
                // String modes: "Page" steps back by a full GroupPageSize and "Home" jumps to the
                // first group. Any other string, including null, steps back by one.
                string mode = (string)parameter;
                switch (mode)
                {
                    case "Page":
                        UpdateVisibleGroups(-GroupPageSize, null);
                        return;
                    case "Home":
                        UpdateVisibleGroups(0, true);
                        return;
                }
                UpdateVisibleGroups(-1, null);
                return;
            }
            if (command == NavigateToNextGroupCommand)
            {
                // "Page" steps forward a full page and "End" jumps to the last group;
                // NavigateToGroup then back-fills the page from earlier items so it stays full.
                // Anything else steps forward by one.
                string mode = (string)parameter;
                switch (mode)
                {
                    case "Page":
                        UpdateVisibleGroups(GroupPageSize, null);
                        return;
                    case "End":
                        UpdateVisibleGroups(0, false);
                        return;
                }
                UpdateVisibleGroups(1, null);
            }
        }

        /// <summary>
        /// Enables the previous-group command from CanNavigatePreviousGroup, which
        /// UpdateCanNavigate keeps current. A target that is not a scheduler leaves CanExecute
        /// untouched.
        /// </summary>
        private static void OnCanExecutePreviousGroupCommand(object target, CanExecuteRoutedEventArgs args)
        {
            C1Scheduler scheduler = target as C1Scheduler;
            if (scheduler != null)
            {
                args.CanExecute = scheduler.CanNavigatePreviousGroup;
            }
        }

        /// <summary>
        /// Enables the next-group command from CanNavigateNextGroup, in the same way as the
        /// previous-group handler.
        /// </summary>
        private static void OnCanExecuteNextGroupCommand(object target, CanExecuteRoutedEventArgs args)
        {
            C1Scheduler scheduler = target as C1Scheduler;
            if (scheduler != null)
            {
                args.CanExecute = scheduler.CanNavigateNextGroup;
            }
        }

        /// <summary>
        /// Gets or sets the type of grouping.
        /// </summary>
        [DefaultValue("")]
        [C1Category("Behavior")]
        [C1Description("C1Scheduler.GroupBy", "Gets or sets the type of grouping.")]
        public string GroupBy
        {
            get { return _groupBy; }
            set
            {
                // Only a real change triggers a rebuild. UpdateGroups accepts "Category",
                // "Contact", "Owner", "Resource" or an empty key, and throws NotSupportedException
                // for anything else; by then _groupBy already holds the new value.
                if (_groupBy != value)
                {
                    _groupBy = value;
                    UpdateGroups();
                }
            }
        }

        /// <summary>
        /// Determines whether to show an empty group item.
        /// </summary>
        [C1Category("Behavior")]
        [DefaultValue(false)]
        [C1Description("C1Scheduler.ShowEmptyGroupItem", "Determines whether to show an empty group item.")]
        public bool ShowEmptyGroupItem
        {
            get { return _showEmptyGroup; }
            set
            {
                // The rebuild copies the new value into the empty group item's IsChecked, which
                // decides whether that item can be paged in.
                if (_showEmptyGroup != value)
                {
                    _showEmptyGroup = value;
                    UpdateGroups();
                }
            }
        }

        /// <summary>
        /// Gets the collection of all group items.
        /// </summary>
        [Browsable(false)]
        public SchedulerGroupItemCollection GroupItems
        {
            get { return _groupItems; }
        }

        /// <summary>
        /// Gets the collection of currently visible group items.
        /// </summary>
        [Browsable(false)]
        public SchedulerGroupItemCollection VisibleGroupItems
        {
            get { return _visibleGroupItems; }
        }

        /// <summary>
        /// Gets the total group item.
        /// </summary>
        [Browsable(false)]
        public SchedulerGroupItem TotalGroupItem
        {
            get { return _totalGroup; }
        }

        /// <summary>
        /// Shows the page of groups starting at the specified group index.
        /// </summary>
        public void NavigateToGroup(int index)
        {
            // Without a grouping key there is only the single empty-group page, so there is
            // nothing to navigate.
            if (string.IsNullOrEmpty(_groupBy))
            {
                return;
            }
            // BeginUpdate on the visible list batches the refill until the EndUpdate below. Each
            // item still on the page also gets BeginUpdate before the list is cleared.
            _visibleGroupItems.BeginUpdate();
            int lastIndex = _groupItems.Count - 1;
            index = Math.Max(0, index);
            // Clamps the start into [0, lastIndex]; for example, -2 becomes 0, and 9 with five
            // items becomes 4.
            index = Math.Min(index, lastIndex);
            foreach (SchedulerGroupItem item in _visibleGroupItems)
            {
                item.BeginUpdate();
            }
            _visibleGroupItems.Clear();
            int i = index;
            // Fills forward from index, skipping unchecked items, until the page is full or the
            // list ends.
            for (; i <= lastIndex && _visibleGroupItems.Count < GroupPageSize; i++)
            {
                SchedulerGroupItem item = _groupItems[i];
                if (item.IsChecked)
                {
                    _visibleGroupItems.Add(item);
                }
            }
            // If the list ended before the page was full, fills backwards from index - 1 by
            // inserting at the front, so a page near the end stays full. Example: five items,
            // items 1 to 4 checked, page size 2, index 4. The forward pass adds item 4, the
            // backward pass inserts item 3, and the page is [3, 4].
            if (_visibleGroupItems.Count < GroupPageSize && i >= 0)
            {
                for (i = index - 1; i >= 0 && _visibleGroupItems.Count < GroupPageSize; i--)
                {
                    SchedulerGroupItem item = _groupItems[i];
                    if (item.IsChecked)
                    {
                        _visibleGroupItems.Insert(0, item);
                    }
                }
            }
            // No checked item was found, so the empty group item is shown and the page is not
            // empty.
            if (_visibleGroupItems.Count == 0)
            {
                _visibleGroupItems.Add(_groupItems[0]);
            }
            // A selected group that is no longer on the page loses its selection.
            if (SelectedGroupItem != null && !_visibleGroupItems.Contains(SelectedGroupItem))
            {
                SelectedGroupItem.IsSelected = false;
                SelectedGroupItem = null;
            }
            // Intervals are rebuilt while the update is still open. Navigation state and the
            // scroll bar are refreshed afterwards from the new first and last items.
            RebuildVisualIntervals(false);
            _visibleGroupItems.EndUpdate();
            UpdateCanNavigate();
            UpdateGroupScrollBar();
        }

        private void Categories_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Each storage handler rebuilds only when grouping uses that storage, so edits to
            // other collections are ignored.
            if (_groupBy == "Category")
            {
                UpdateGroups();
            }
        }

        private void Contacts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_groupBy == "Contact")
            {
                UpdateGroups();
            }
        }

        private void Owners_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_groupBy == "Owner")
            {
                UpdateGroups();
            }
        }

        private void Resources_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_groupBy == "Resource")
            {
                UpdateGroups();
            }
        }

        /// <summary>
        /// Computes a new page start and hands it to NavigateToGroup. A home of true means the
        /// first group, false means the last, and null means a step of increment from the current
        /// first visible item's index (0 when the page is empty).
        /// </summary>
        internal void UpdateVisibleGroups(int increment = 0, bool? home = null)
        {
            if (string.IsNullOrEmpty(_groupBy))
            {
                return;
            }
            int index = 0;
            int lastIndex = _groupItems.Count - 1;
            if (_visibleGroupItems.Count > 0)
            {
                index = _groupItems.IndexOf(_visibleGroupItems[0]);
            }
            if (home.HasValue)
            {
                index = home.Value ? 0 : lastIndex;
            }
            else
            {
                index += increment;
            }
            index = Math.Max(0, index);
            index = Math.Min(index, lastIndex);
            // When stepping backwards, keeps moving back past unchecked items so the page starts
            // on a checked one. Example: first visible at 3 with increment -1 gives 2; if item 2
            // is unchecked, the loop lands on 1. Forward steps need no walk, because
            // NavigateToGroup's forward pass skips unchecked items.
            if (increment < 0)
            {
                while (index > 0 && !_groupItems[index].IsChecked)
                {
                    index--;
                }
            }
            // NavigateToGroup clamps again and fills the page from this index.
            NavigateToGroup(index);
        }

        private void UpdateGroups()
        {
            if (_updatingGroups)
            {
                return;
            }
            _updatingGroups = true;
            // IsGrouped is true exactly when a grouping key is set.
            SetValue(IsGroupedProperty, !string.IsNullOrEmpty(_groupBy));
            // The empty group item survives rebuilds. Its IsChecked follows ShowEmptyGroupItem, so
            // it is paged in only when that option is on.
            _groupItems[0].IsChecked = ShowEmptyGroupItem;
            _groupItems.BeginUpdate();
            _visibleGroupItems.BeginUpdate();
            // Removes from the end down to index 1 so RemoveAt does not shift the indexes still to
            // visit; each removed item is disposed.
            for (int i = _groupItems.Count - 1; i >= 1; i--)
            {
                _groupItems[i].Dispose();
                _groupItems.RemoveAt(i);
            }
            _visibleGroupItems.Clear();
            // Ungrouped: the page is just the empty group item.
            if (string.IsNullOrEmpty(_groupBy))
            {
                _visibleGroupItems.Add(_groupItems[0]);
            }
            else
            {
                // Appends one group item per entry of the matching storage, in storage order,
                // after the empty item.
                switch (_groupBy)
                {
                    case "Category":
                        foreach (C1.C1Schedule.Category category in DataStorage.CategoryStorage.Categories)
                        {
                            _groupItems.Add(new SchedulerGroupItem(this, category));
                        }
                        break;
                    case "Contact":
                        foreach (C1.C1Schedule.Contact contact in DataStorage.ContactStorage.Contacts)
                        {
                            _groupItems.Add(new SchedulerGroupItem(this, contact));
                        }
                        break;
                    case "Owner":
                        foreach (C1.C1Schedule.Contact owner in DataStorage.OwnerStorage.Contacts)
                        {
                            _groupItems.Add(new SchedulerGroupItem(this, owner));
                        }
                        break;
                    case "Resource":
                        foreach (C1.C1Schedule.Resource resource in DataStorage.ResourceStorage.Resources)
                        {
                            _groupItems.Add(new SchedulerGroupItem(this, resource));
                        }
                        break;
                    default:
                        throw new NotSupportedException("In the current version supported grouping by Resource, Contact, Category or Owner only");
                }
                // First page: the first GroupPageSize checked items from the start of the list.
                for (int i = 0; i < _groupItems.Count && _visibleGroupItems.Count < GroupPageSize; i++)
                {
                    SchedulerGroupItem item = _groupItems[i];
                    if (item.IsChecked)
                    {
                        _visibleGroupItems.Add(item);
                    }
                }
                if (_visibleGroupItems.Count == 0)
                {
                    _visibleGroupItems.Add(_groupItems[0]);
                }
            }
            if (SelectedGroupItem != null && !_visibleGroupItems.Contains(SelectedGroupItem))
            {
                SelectedGroupItem.IsSelected = false;
                SelectedGroupItem = null;
            }
            RebuildVisualIntervals(false);
            // Closes the visible list's update before the full list's, then clears the guard
            // before UpdateCanNavigate and UpdateGroupScrollBar run.
            _visibleGroupItems.EndUpdate();
            _groupItems.EndUpdate();
            _updatingGroups = false;
            UpdateCanNavigate();
            UpdateGroupScrollBar();
        }

        /// <summary>
        /// Sets CanNavigatePreviousGroup and CanNavigateNextGroup, and shows the previous and next
        /// buttons on the first and last visible items.
        /// </summary>
        internal void UpdateCanNavigate()
        {
            int count = _groupItems.Count;
            foreach (SchedulerGroupItem item in _visibleGroupItems)
            {
                // Clears the buttons on every visible item first, so only the current first and
                // last item can end up showing one.
                item.ShowNextButton = item.ShowPreviousButton = false;
            }
            CanNavigateNextGroup = false;
            CanNavigatePreviousGroup = false;
            // When ungrouped or when the page is empty, both flags stay false.
            if (_visibleGroupItems.Count == 0 || !IsGrouped)
            {
                return;
            }
            SchedulerGroupItem first = _visibleGroupItems[0];
            int index = _groupItems.IndexOf(first);
            // Previous is possible only if some checked item lies before the first visible one.
            // With items [0 unchecked, 1 checked, 2 checked] and page [1, 2], it stays false.
            if (index > 0)
            {
                for (int i = index - 1; i >= 0; i--)
                {
                    if (_groupItems[i].IsChecked)
                    {
                        CanNavigatePreviousGroup = true;
                        first.ShowPreviousButton = true;
                        break;
                    }
                }
            }
            SchedulerGroupItem last = _visibleGroupItems[_visibleGroupItems.Count - 1];
            index = _groupItems.IndexOf(last);
            // Next likewise needs a checked item after the last visible one; the first such item
            // found ends the method.
            if (index < count - 1)
            {
                for (int i = index + 1; i < count; i++)
                {
                    if (_groupItems[i].IsChecked)
                    {
                        CanNavigateNextGroup = true;
                        last.ShowNextButton = true;
                        return;
                    }
                }
            }
        }

        #endregion

        #region ** mouse wheel and touch

        /// <summary>
        /// Wheel handler for a scroll viewer. In order, it defers to a nested scrollable viewer,
        /// scrolls vertically, pages groups in the timeline view, or scrolls horizontally.
        /// </summary>
        private void sv_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null)
            {
                return;
            }
            FrameworkElement source = e.OriginalSource as FrameworkElement;
            if (source != null)
            {
                // If the pointer is over a different inner ScrollViewer that shows a scroll bar
                // and has more content than its viewport, the method returns and leaves the event
                // unhandled.
                ScrollViewer innerViewer = VTreeHelper.GetParentOfType(source, typeof(ScrollViewer)) as ScrollViewer;
                if (innerViewer != null && innerViewer != scrollViewer)
                {
                    if (innerViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible || innerViewer.ComputedHorizontalScrollBarVisibility == Visibility.Visible)
                    {
                        if (innerViewer.ExtentHeight > innerViewer.ViewportHeight || innerViewer.ExtentWidth > innerViewer.ViewportWidth)
                        {
                            return;
                        }
                    }
                }
            }
            if (scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
            {
                // Wheel up gives a positive Delta, which lowers the offset. The result is clamped
                // to [0, ScrollableHeight]; for example, offset 50 with Delta 120 gives -70, which
                // becomes 0.
                double verticalOffset = scrollViewer.VerticalOffset - e.Delta;
                if (verticalOffset > scrollViewer.ScrollableHeight)
                {
                    verticalOffset = scrollViewer.ScrollableHeight;
                }
                else if (verticalOffset < 0d)
                {
                    verticalOffset = 0d;
                }
                scrollViewer.ScrollToVerticalOffset(verticalOffset);
                return;
            }
            // In the timeline view with wheel group navigation on, wheel down (negative Delta)
            // goes to the next group and wheel up goes to the previous one.
            if (Style == TimeLineStyle && Settings.UseMouseWheelForGroupNavigation && _groupScrollBar != null && _groupScrollBar.IsEnabled)
            {
                C1Command command = e.Delta < 0 ? NavigateToNextGroupCommand : NavigateToPreviousGroupCommand;
                // The flag stays set while the command runs. The finally block resynchronises the
                // group scroll bar and clears the flag, even if the command throws.
                _synchingWithScheduler = true;
                try
                {
                    command.Execute(null, this);
                }
                finally
                {
                    SynchScrollBarWithScheduler(_groupScrollBar);
                    _synchingWithScheduler = false;
                }
                e.Handled = true;
                return;
            }
            // Otherwise scrolls horizontally with the same sign and clamping; for example, offset
            // 300 with Delta -120 gives 420, capped at ScrollableWidth.
            double horizontalOffset = scrollViewer.HorizontalOffset - e.Delta;
            if (horizontalOffset > scrollViewer.ScrollableWidth)
            {
                horizontalOffset = scrollViewer.ScrollableWidth;
            }
            else if (horizontalOffset < 0d)
            {
                horizontalOffset = 0d;
            }
            scrollViewer.ScrollToHorizontalOffset(horizontalOffset);
        }

        /// <summary>
        /// Shifts the visible start time when the mouse wheel is rotated.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (_scrollBar != null)
            {
                // Shifts by whole wheel notches of SmallStartTimeChange days: Delta 240 with a
                // two-day small change gives 2 notches and a shift of -4 days. Integer division
                // drops partial notches, so a Delta below 120 in size gives no shift, and only the
                // Days part of the change counts.
                TimeSpan shift = TimeSpan.FromDays(-SmallStartTimeChange.Days * (e.Delta / 120));
                _synchingWithScheduler = true;
                ShiftStartTime(shift);
            }
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// A touch drag moves VisualStartTime in whole days, or in whole weeks in month view. Mouse
        /// drags, cross-slides and a missing scroll bar are ignored.
        /// </summary>
        private void OnDragDelta(object sender, C1DragDeltaEventArgs e)
        {
            if (e.PointerDeviceType != C1PointerDeviceType.Touch || _scrollBar == null || IsCrossSlide)
            {
                return;
            }
            double days;
            if (_scrollBar.Orientation == Orientation.Horizontal)
            {
                // Converts pixels to days by treating the scroll bar's length as all visible
                // dates. Width 700, 7 dates and a 250-pixel drag give 2.5 days.
                days = e.CumulativeTranslation.X * _visibleDates.Count / _scrollBar.ActualWidth;
            }
            else
            {
                days = e.CumulativeTranslation.Y * _visibleDates.Count / _scrollBar.ActualHeight;
            }
            DateTime startTime;
            if (Style == MonthStyle)
            {
                // Month view rounds to whole weeks and switches at four days: 2.5 gives (int)5.5 /
                // 7 * 7 = 0, 4 gives 7, and -4 gives -7.
                int weekDays = (int)(days + Math.Sign(days) * 3) / 7 * 7;
                startTime = _initialVisualStartTime.AddDays(-weekDays);
                // A target less than a week from the current start counts as no change.
                if (Math.Abs((startTime - VisualStartTime).TotalDays) < 7d)
                {
                    return;
                }
            }
            else
            {
                // Other views round to whole days with a 0.4 bias away from zero: 2.5 gives 2, 0.6
                // gives 1, and -0.6 gives -1.
                int dayCount = (int)(days + Math.Sign(days) * 0.4);
                // The start moves opposite to the drag, counted from _initialVisualStartTime.
                startTime = _initialVisualStartTime.AddDays(-dayCount);
                if (Math.Abs((startTime - VisualStartTime).TotalDays) < 1d)
                {
                    return;
                }
            }
            _synchingWithScheduler = true;
            VisualStartTime = startTime;
        }

        /// <summary>
        /// True when the drag runs across the scroll bar's orientation, such as a vertical drag
        /// over a horizontal bar.
        /// </summary>
        private bool IsCrossSlide
        {
            get
            {
                return (_scrollBar.Orientation == Orientation.Horizontal && _direction == C1DragDirection.Vertical)
                    || (_scrollBar.Orientation == Orientation.Vertical && _direction == C1DragDirection.Horizontal);
            }
        }

        #endregion
    }
}
