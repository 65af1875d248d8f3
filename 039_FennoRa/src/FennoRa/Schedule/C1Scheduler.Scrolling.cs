/*
 * Connects the scheduler's template scroll bars, its touch drag helper and its inner scroll
 * viewers to navigation commands, and keeps the bars' thumbs in step with the scheduler's visible
 * time range and visible group items. A Scroll event on the time bar runs a start-time command,
 * and one on the group bar runs a group-navigation command. After each command the bar is
 * re-synced from scheduler state, so the thumb shows where the scheduler actually ended up. The
 * shared _synchingWithScheduler flag makes both Scroll handlers return early while the code itself
 * is moving a bar. The static constructor registers the control's dependency properties and
 * commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using C1.C1Schedule;
using FennoRa.Data;
using C1.Util.Localization;

namespace FennoRa.Schedule
{
    public partial class C1Scheduler : Control, ICoverPaneHost, IDisposable
    {
        /// <summary>
        /// Turns a user action on the time scroll bar into one start-time command. Arrow clicks and
        /// track clicks map to the small and large increment or decrement commands. Thumb releases
        /// and jumps to either end map to SetRelativeStartTimeCommand, whose parameter is a
        /// fraction of the scrollable range.
        /// </summary>
        private void _scrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            // Ignores events raised while a bar is being re-synced from the scheduler, so a
            // programmatic move is not turned back into navigation.
            if (_synchingWithScheduler || sender == null) return;
            var type = e.ScrollEventType;
            object parameter = null;
            C1Command command = null;
            switch (type)
            {
                case ScrollEventType.SmallDecrement:
                    command = DecrementStartTimeSmallCommand;
                    break;
                case ScrollEventType.LargeDecrement:
                    command = DecrementStartTimeLargeCommand;
                    break;
                case ScrollEventType.SmallIncrement:
                    command = IncrementStartTimeSmallCommand;
                    break;
                case ScrollEventType.LargeIncrement:
                    command = IncrementStartTimeLargeCommand;
                    break;
                case ScrollEventType.EndScroll:
                case ScrollEventType.ThumbPosition:
                    command = SetRelativeStartTimeCommand;
                    // The thumb value is divided by the bar's range; with Minimum 0 and Maximum 1,
                    // a thumb released at 0.25 asks for a start a quarter of the way through the
                    // range.
                    parameter = _scrollBar.Value / (_scrollBar.Maximum - _scrollBar.Minimum);
                    break;
                case ScrollEventType.First:
                    command = SetRelativeStartTimeCommand;
                    // A jump to the first end maps to fraction 0 and a jump to the last end maps
                    // to 1, the two ends of the relative range.
                    parameter = 0;
                    break;
                case ScrollEventType.Last:
                    command = SetRelativeStartTimeCommand;
                    parameter = 1;
                    break;
                // Only ThumbTrack is left for this branch, so dragging the thumb runs no command;
                // the view moves when the thumb is released.
                default:
                    break;
            }
            if (command != null)
            {
                // Raised before the command runs so that any Scroll events the command causes are
                // ignored by the guard above.
                _synchingWithScheduler = true;
                try
                {
                    command.Execute(parameter, this);
                }
                finally
                {
                    // Runs in finally, so the thumb snaps to the scheduler's real position even if
                    // the command throws or clamps the requested start. The sync call clears the
                    // flag in its own finally; the next line keeps it cleared.
                    SynchScrollBarWithScheduler(_scrollBar);
                    _synchingWithScheduler = false;
                }
            }
        }

        /// <summary>
        /// Lets the drag helper start a drag only for touch input. Mouse and other pointer drags
        /// are cancelled, so they keep their normal behaviour and do not scroll the view.
        /// </summary>
        private void OnDragStarting(object sender, C1DragStartingEventArgs e)
        {
            
            if (e.PointerDeviceType != C1PointerDeviceType.Touch)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Stores the drag direction and the visual start time at the moment the drag begins, so
        /// later drag events can measure from that starting point.
        /// </summary>
        private void OnDragStarted(object sender, C1DragStartedEventArgs e)
        {
            _direction = e.Direction;
            _initialVisualStartTime = VisualStartTime;
        }

        /// <summary>
        /// Turns a user action on the group scroll bar into group navigation. Arrow clicks move by
        /// one group, and track clicks pass "Page". Jumps to either end pass "Home" or "End". A
        /// thumb release is turned into a signed number of groups to move from the current first
        /// visible group.
        /// </summary>
        private void _groupScrollBar_Scroll(object sender, ScrollEventArgs e) {
            if (_synchingWithScheduler || sender == null) return;
            ScrollEventType type = e.ScrollEventType;
            object parameter = null;
            C1Command command = null;
            switch (type) {
                case ScrollEventType.SmallDecrement:
                    command = NavigateToPreviousGroupCommand;
                    break;
                case ScrollEventType.LargeDecrement:
                    command = NavigateToPreviousGroupCommand;
                    parameter = "Page";
                    break;
                case ScrollEventType.SmallIncrement:
                    command = NavigateToNextGroupCommand;
                    break;
                case ScrollEventType.LargeIncrement:
                    command = NavigateToNextGroupCommand;
                    parameter = "Page";
                    break;
                case ScrollEventType.EndScroll:
                case ScrollEventType.ThumbPosition: {
                        int count = 0;
                        int index = 0;
                        // Requires at least one visible group item; the first one marks the
                        // current scroll position.
                        SchedulerGroupItem firstItem = _visibleGroupItems[0];
                        // Counts the checked groups and finds the zero-based position of the first
                        // visible group among them. Unchecked groups take no position.
                        foreach(SchedulerGroupItem item in _groupItems)
                        {
                            if (item.IsChecked)
                            {
                                count++;
                                if (item == firstItem)
                                {
                                    index = count - 1;
                                }
                            }
                        }
                        // Turns the count into the number of positions the first visible group can
                        // move through, never below zero. For example, 5 checked groups with 2
                        // visible gives 3.
                        count = Math.Max(count - _visibleGroupItems.Count, 0);
                        // Maps the thumb fraction onto those positions and truncates. With range 0
                        // to 1, a value of 0.7 and 3 positions, 2.1 becomes position 2.
                        int newPage = (int)(_groupScrollBar.Value * count / (_groupScrollBar.Maximum - _groupScrollBar.Minimum));
                        // The parameter is the signed offset from the current position. Going from
                        // index 0 to position 2 gives +2 and the next-group command. Going from
                        // index 3 to position 2 gives -1 and the previous-group command. An offset
                        // of 0 also selects the previous-group command, with 0 as its parameter.
                        parameter = newPage - index;
                        command = (int)parameter > 0 ? NavigateToNextGroupCommand : NavigateToPreviousGroupCommand;
                    }
                    break;
                case ScrollEventType.First:
                    command = NavigateToPreviousGroupCommand;
                    parameter = "Home";
                    break;
                case ScrollEventType.Last:
                    command = NavigateToNextGroupCommand;
                    parameter = "End";
                    break;
                default:
                    break;
            }
            if (command != null) {
                _synchingWithScheduler = true;
                try {
                    command.Execute(parameter, this);
                }
                finally {
                    // As with the time bar, re-syncing in finally snaps the group thumb to the
                    // group the scheduler actually shows.
                    SynchScrollBarWithScheduler(_groupScrollBar);
                    _synchingWithScheduler = false;
                }
            }
        }

        #region VisibleGroupItems manipulations
        /// <summary>
        /// Sizes the group bar from the ratio of visible groups to checked groups, then positions
        /// its thumb. For example, 2 visible of 6 checked gives a ViewportSize of about 0.333. When
        /// every checked group fits within GroupPageSize, Maximum drops to 0 and the bar has no
        /// range to scroll; otherwise the range is 0 to 1.
        /// </summary>
        private void UpdateGroupScrollBar()
        {
            // The group bar is an optional template part; without it there is nothing to size.
            if (_groupScrollBar == null) return;
            int count = 0;
            foreach(SchedulerGroupItem item in _groupItems)
            {
                if (item.IsChecked)
                {
                    count++;
                }
            }
            // Counted as one when no group is checked, so the viewport ratio never divides by
            // zero.
            if (count == 0)
            {
                count = 1;
            }
            _groupScrollBar.ViewportSize = (double)_visibleGroupItems.Count / (double)count;
            _groupScrollBar.Maximum = count <= GroupPageSize ? 0 : 1;
            SynchScrollBarWithScheduler(_groupScrollBar);
        }
        #endregion

        #region SynchScrollBarWithScheduler
        /// <summary>
        /// Shorthand for re-syncing the time scroll bar.
        /// </summary>
        private void SynchScrollBarWithScheduler()
        {
            SynchScrollBarWithScheduler(_scrollBar);
        }

        /// <summary>
        /// Places a bar's thumb at the fraction l1 / l2, where l1 is how far the view has moved
        /// from its start and l2 is how far it can move. For the time bar both are measured in
        /// ticks from Start. For the group bar, l1 is the first visible group's position among the
        /// checked groups and l2 is the checked count minus the visible count.
        /// </summary>
        private void SynchScrollBarWithScheduler(ScrollBar scrollBar)
        {
            // Does nothing without a bar, without any visible dates, or while the bar is outside
            // the visual tree.
            if (scrollBar == null || VisibleDates.Count == 0 || !PlatformIndependent.IsInVisualTree(scrollBar)) return;
            // Raised so the Scroll handlers return early for anything raised while Value is set
            // below.
            _synchingWithScheduler = true;
            try
            {
                double position = -1;
                long l1;
                if (scrollBar == _scrollBar)
                {
                    // The time bar's offset is the distance in ticks from Start to the current
                    // visual start; it is zero or negative when the view starts at or before
                    // Start.
                    l1 = (VisualStartTime - Start).Ticks;
                }
                else
                {
                    int count = 0;
                    int index = 0;
                    // The same precondition as in the group Scroll handler applies: at least one
                    // visible group item must exist.
                    SchedulerGroupItem firstItem = _visibleGroupItems[0];
                    foreach (SchedulerGroupItem item in _groupItems)
                    {
                        if (item.IsChecked)
                        {
                            count++;
                            if (item == firstItem)
                            {
                                index = count - 1;
                            }
                        }
                    }
                    l1 = index;
                }
                // An offset at or before the start puts the thumb at the beginning without
                // computing the scrollable length.
                if (l1 <= 0)
                {
                    position = 0.0;
                }
                else
                {
                    long l2;
                    if (scrollBar == _scrollBar)
                    {
                        DateTime adjustedStart = Start;
                        DateTime adjustedEnd = End;
                        // In MonthStyle both ends are first passed through
                        // DateTimeUtils.GetFirstWeekDate with CalendarHelper.WeekStart, and seven
                        // days are added to the end, so the range is counted in whole weeks.
                        if (Style == MonthStyle)
                        {
                            adjustedStart = DateTimeUtils.GetFirstWeekDate(adjustedStart, CalendarHelper.WeekStart);
                            adjustedEnd = DateTimeUtils.GetFirstWeekDate(adjustedEnd, CalendarHelper.WeekStart).AddDays(7);
                        }
                        // The scrollable length is the whole range minus the visible span. With
                        // Start on Jan 1, End on Jan 31 and a 7-day span, this gives 23 days. A
                        // visual start on Jan 12 has l1 of 11 days, so the position is 11/23,
                        // about 0.478.
                        l2 = (adjustedEnd - adjustedStart.Add(VisualTimeSpan)).Ticks;
                        // The time bar's viewport is the share of the range's days that are
                        // visible; 7 visible dates in a 30-day range give about 0.233.
                        _scrollBar.ViewportSize = (double)VisibleDates.Count / (adjustedEnd - adjustedStart).Days;
                    }
                    else
                    {
                        // The group bar can scroll through as many positions as there are checked
                        // groups beyond those already visible.
                        l2 = _groupItems.Count(item=>item.IsChecked) - _visibleGroupItems.Count;
                    }

                    // When everything already fits in view there is nothing to scroll, so the
                    // thumb stays at the start and no division by zero occurs.
                    if (l2 <= 0)
                    {
                        position = 0.0;
                    }
                    else
                    {
                        position = (double)l1 / (double)l2;
                    }
                }
                // Applies only finite, non-negative fractions. A fraction above 1 is not clamped
                // here; the bar's own Value coercion to its Minimum–Maximum range applies.
                if (!double.IsNaN(position) && !double.IsInfinity(position) && position >= 0.0)
                {
                    // Maps the fraction onto the bar's range; on a 0-to-1 bar, 0.478 becomes a
                    // Value of 0.478.
                    scrollBar.Value = scrollBar.Minimum + (scrollBar.Maximum - scrollBar.Minimum) * position;
                }
            }
            finally
            {
                // Cleared in finally so a failure while computing the position cannot leave both
                // Scroll handlers muted.
                _synchingWithScheduler = false;
            }
        }
        #endregion
		#region Initialize and Dispose Scrolling
        /// <summary>
        /// Finds the scrolling template parts and attaches the handlers, and it is safe to call
        /// again. It first detaches everything from earlier parts, so re-applying the template
        /// neither leaves handlers on old elements nor adds duplicates.
        /// </summary>
        private void InitializeScrolling()
        {
            DisposeScrolling();
            _synchingWithScheduler = false;
            // A template without a part of this name yields null, and the time bar, its sync and
            // the drag helper are all skipped.
            _scrollBar = GetTemplateChild("PART_C1SchedulerScrollBar") as ScrollBar;
            if (_scrollBar != null)
            {
                _scrollBar.Scroll += new ScrollEventHandler(_scrollBar_Scroll);
                SynchScrollBarWithScheduler(_scrollBar);
                // The drag axis follows the bar: a vertical bar scrolls with up and down drags, a
                // horizontal bar with left and right drags.
                C1DragHelperMode mode = (_scrollBar.Orientation == Orientation.Vertical) ? C1DragHelperMode.DragUpDownEvents : C1DragHelperMode.DragLeftRightEvents;
                _dragHelper = new C1DragHelper(this, mode, GESTURE_THRESHOLD, false, true, false, false);
                _dragHelper.DragStarting += new EventHandler<C1DragStartingEventArgs>(OnDragStarting);
                _dragHelper.DragStarted += new EventHandler<C1DragStartedEventArgs>(OnDragStarted);
                _dragHelper.DragDelta += new EventHandler<C1DragDeltaEventArgs>(OnDragDelta);
            }

            _groupScrollBar = GetTemplateChild("PART_GroupNavigationScrollBar") as ScrollBar;
            if (_groupScrollBar != null)
            {
                _groupScrollBar.Scroll += new ScrollEventHandler(_groupScrollBar_Scroll);
                // Sets the group bar's viewport and range and places its thumb from the current
                // groups.
                UpdateGroupScrollBar();
            }

            IList<DependencyObject> list = new List<DependencyObject>();
            // Collects every ScrollViewer below the scheduler. Each one gets the mouse-wheel
            // handler and is kept in _scrollViewers so DisposeScrolling can detach it later.
            VTreeHelper.GetChildrenOfType(this, typeof(ScrollViewer), ref list);
            foreach(ScrollViewer sv in list)
            {
                sv.MouseWheel += new MouseWheelEventHandler(sv_MouseWheel);
                _scrollViewers.Add(sv);
            }

        }

        /// <summary>
        /// Undoes InitializeScrolling and leaves the part fields null. Removing handlers with new
        /// delegate instances works because delegates are equal when their target and method match.
        /// </summary>
        private void DisposeScrolling()
        {
            if (_dragHelper != null)
            {
                _dragHelper.DragStarting -= new EventHandler<C1DragStartingEventArgs>(OnDragStarting);
                _dragHelper.DragStarted -= new EventHandler<C1DragStartedEventArgs>(OnDragStarted);
                _dragHelper.DragDelta -= new EventHandler<C1DragDeltaEventArgs>(OnDragDelta);
                // The helper is finalized before the reference is dropped, after its events are
                // detached.
                _dragHelper.FinalizeDrag(); 
                _dragHelper = null;
            }
            if (_scrollBar != null)
            {
                _scrollBar.Scroll -= new ScrollEventHandler(_scrollBar_Scroll);
                _scrollBar = null;
            }
            if (_groupScrollBar != null)
            {
                _groupScrollBar.Scroll -= new ScrollEventHandler(_groupScrollBar_Scroll);
                _groupScrollBar = null;
            }
            foreach(ScrollViewer sv in _scrollViewers)
            {
                sv.MouseWheel -= new MouseWheelEventHandler(sv_MouseWheel);
            }
            // Emptied so the next initialization starts with only the viewers it finds then.
            _scrollViewers.Clear();
        }
        #endregion

        /// <summary>
        /// Gets or sets the height of the All-Day area in a Day View.
        /// </summary>
        [DefaultValue(true)]
        [C1Description("C1Scheduler.AllDayAreaHeight", "Determines the height of All-Day area in a Day View.")]
        [C1Category("Layout")]
        public double AllDayAreaHeight
        {
            // Backed by AllDayAreaHeightProperty, which the static constructor registers with a
            // default of 54.
            get { return (double)GetValue(AllDayAreaHeightProperty); }
            set { SetValue(AllDayAreaHeightProperty, value); }
        }

        /// <summary>
        /// Registers every dependency property and command of the control once, when the type is
        /// first used. Defaults built from DateTime.Today are taken at that moment: Start one year
        /// before, End one year after, and SelectedDateTime today. These defaults do not move
        /// forward in a long-running process.
        /// </summary>
        static C1Scheduler()
        {
            IsGroupedProperty = DependencyProperty.Register("IsGrouped", typeof(bool), typeof(C1Scheduler), new PropertyMetadata(false));
            SelectedGroupItemProperty = DependencyProperty.Register("SelectedGroupItem", typeof(SchedulerGroupItem), typeof(C1Scheduler), new PropertyMetadata((PropertyChangedCallback)null));
            // GroupPageSize defaults to 2; UpdateGroupScrollBar compares the checked group count
            // with it to decide whether the group bar has any range.
            GroupPageSizeProperty = DependencyProperty.Register("GroupPageSize", typeof(int), typeof(C1Scheduler), new PropertyMetadata(2, new PropertyChangedCallback(OnGroupPageSizeChanged)));
            CanNavigateNextGroupProperty = DependencyProperty.Register("CanNavigateNextGroup", typeof(bool), typeof(C1Scheduler), new PropertyMetadata(false));
            CanNavigatePreviousGroupProperty = DependencyProperty.Register("CanNavigatePreviousGroup", typeof(bool), typeof(C1Scheduler), new PropertyMetadata(false));
            IsTotalGroupItemEnabledProperty = DependencyProperty.Register("IsTotalGroupItemEnabled", typeof(bool), typeof(C1Scheduler), new PropertyMetadata(false));
            NavigateToPreviousGroupCommand = new C1Command("NavigateToPreviousGroup", typeof(C1Scheduler));
            NavigateToNextGroupCommand = new C1Command("NavigateToNextGroup", typeof(C1Scheduler));
            HideGroupCommand = new C1Command("HideGroupCommand", typeof(C1Scheduler));
            SelectedDateTimeProperty = DependencyProperty.Register("SelectedDateTime", typeof(DateTime), typeof(C1Scheduler), new PropertyMetadata(DateTime.Today.Date, new PropertyChangedCallback(OnSelectedDateTimeChanged)));
            SelectedDateTimeIntervalProperty = DependencyProperty.Register("SelectedDateTimeInterval", typeof(DateTimeInterval), typeof(C1Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnSelectedDateTimeIntervalPropertyChanged)));
            SelectedVisualIntervalProperty = DependencyProperty.Register("SelectedVisualInterval", typeof(VisualInterval), typeof(C1Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnSelectedVisualIntervalChanged)));
            SelectedIntervalAppointmentProperty = DependencyProperty.Register("SelectedIntervalAppointment", typeof(IntervalAppointment), typeof(C1Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnSelectedIntervalAppointmentChanged)));
            SelectedAppointmentProperty = DependencyProperty.Register("SelectedAppointment", typeof(Appointment), typeof(C1Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnSelectedAppointmentChanged)));
            VisualIntervalGroupDescriptionsProperty = DependencyProperty.Register("VisualIntervalGroupDescriptions", typeof(IntervalGroupDescriptionCollection), typeof(C1Scheduler), null);
            VisibleDatesProperty = DependencyProperty.Register("VisibleDates", typeof(DateList), typeof(C1Scheduler), new PropertyMetadata((PropertyChangedCallback)null));
            // VisualStartTime starts at DateTime.MinValue; SynchScrollBarWithScheduler treats any
            // start at or before Start as thumb position 0.
            VisualStartTimeProperty = DependencyProperty.Register("VisualStartTime", typeof(DateTime), typeof(C1Scheduler), new PropertyMetadata(DateTime.MinValue, new PropertyChangedCallback(OnVisualStartTimeChanged)));
            VisualEndTimeProperty = DependencyProperty.Register("VisualEndTime", typeof(DateTime), typeof(C1Scheduler), null);
            VisualIntervalScaleProperty = DependencyProperty.Register("VisualIntervalScale", typeof(TimeSpan), typeof(C1Scheduler), new PropertyMetadata(TimeSpan.FromMinutes(30), new PropertyChangedCallback(OnVisualIntervalScaleChanged)));
            // VisualTimeSpan starts at zero; the time bar's scrollable length is the range minus
            // this span.
            VisualTimeSpanProperty = DependencyProperty.Register("VisualTimeSpan", typeof(TimeSpan), typeof(C1Scheduler), new PropertyMetadata(TimeSpan.FromDays(0), new PropertyChangedCallback(OnVisualTimeSpanChanged)));
            StartProperty = DependencyProperty.Register("Start", typeof(DateTime), typeof(C1Scheduler), new PropertyMetadata(DateTime.Today.AddYears(-1), new PropertyChangedCallback(OnStartChanged)));
            EndProperty = DependencyProperty.Register("End", typeof(DateTime), typeof(C1Scheduler), new PropertyMetadata(DateTime.Today.AddYears(1), new PropertyChangedCallback(OnEndChanged)));
            AllDayAreaHeightProperty = DependencyProperty.Register("AllDayAreaHeight", typeof(double), typeof(C1Scheduler), new PropertyMetadata(54d));
            HasVisibleAppointmentsProperty = DependencyProperty.Register("HasVisibleAppointments", typeof(bool), typeof(C1Scheduler), new PropertyMetadata(false));
            BoldedDatesProperty = DependencyProperty.Register("BoldedDates", typeof(DateList), typeof(C1Scheduler), new PropertyMetadata((PropertyChangedCallback)null));
            ActiveRemindersProperty = DependencyProperty.Register("ActiveReminders", typeof(ReadOnlyObservableCollection<Reminder>), typeof(C1Scheduler), null);
            LargeStartTimeChangeProperty = DependencyProperty.Register("LargeStartTimeChange", typeof(TimeSpan), typeof(C1Scheduler), new PropertyMetadata((PropertyChangedCallback)null));
            // A small start-time step defaults to seven days.
            SmallStartTimeChangeProperty = DependencyProperty.Register("SmallStartTimeChange", typeof(TimeSpan), typeof(C1Scheduler), new PropertyMetadata(TimeSpan.FromDays(7)));
            DecrementStartTimeSmallCommand = new C1Command("DecrementStartTimeSmall", typeof(C1Scheduler));
            DecrementStartTimeLargeCommand = new C1Command("DecrementStartTimeLarge", typeof(C1Scheduler));
            IncrementStartTimeSmallCommand = new C1Command("IncrementStartTimeSmall", typeof(C1Scheduler));
            IncrementStartTimeLargeCommand = new C1Command("IncrementStartTimeLarge", typeof(C1Scheduler));
            // The command the time bar runs with a 0-to-1 fraction on thumb release or on a jump
            // to either end.
            SetRelativeStartTimeCommand = new C1Command("SetRelativeStartTime", typeof(C1Scheduler));
            NavigateToPreviousAppointmentCommand = new C1Command("NavigateToPreviousAppointment", typeof(C1Scheduler));
            NavigateToNextAppointmentCommand = new C1Command("NavigateToNextAppointment", typeof(C1Scheduler));
            EditAppointmentDialogCommand = new C1Command("EditAppointmentDialog", typeof(C1Scheduler));
            NewAppointmentDialogCommand = new C1Command("NewAppointmentDialog", typeof(C1Scheduler));
            EditRecurrenceDialogCommand = new C1Command("EditRecurrenceDialog", typeof(C1Scheduler));
            SelectFromListDialogCommand = new C1Command("SelectFromListDialog", typeof(C1Scheduler));
            DeleteAppointmentCommand = new C1Command("DeleteAppointment", typeof(C1Scheduler));
            ChangeStyleCommand = new C1Command("ChangeStyle", typeof(C1Scheduler));
            ImportCommand = new C1Command("Import", typeof(C1Scheduler));
            ExportCommand = new C1Command("Export", typeof(C1Scheduler));
            DismissCommand = new C1Command("Dismiss", typeof(C1Scheduler));
            SnoozeCommand = new C1Command("Snooze", typeof(C1Scheduler));
            TodayBackgroundProperty = DependencyProperty.Register("TodayBackground", typeof(Brush), typeof(C1Scheduler), new PropertyMetadata((PropertyChangedCallback)null));
            ControlBackgroundProperty = DependencyProperty.Register("ControlBackground", typeof(Brush), typeof(C1Scheduler), new PropertyMetadata((PropertyChangedCallback)null));
            ControlForegroundProperty = DependencyProperty.Register("ControlForeground", typeof(Brush), typeof(C1Scheduler), new PropertyMetadata((PropertyChangedCallback)null));
            AppointmentForegroundProperty = DependencyProperty.Register("AppointmentForeground", typeof(Brush), typeof(C1Scheduler), new PropertyMetadata((PropertyChangedCallback)null));
            AlternatingBackgroundProperty = DependencyProperty.Register("AlternatingBackground", typeof(Brush), typeof(C1Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnAlternatingBackgroundChanged)));
            SelectedBackgroundProperty = DependencyProperty.Register("SelectedBackground", typeof(Brush), typeof(C1Scheduler), new PropertyMetadata((PropertyChangedCallback)null));
            ThemeProperty = DependencyProperty.Register("Theme", typeof(ResourceDictionary), typeof(C1Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnThemeChanged)));
            OneDayStyleProperty = DependencyProperty.Register("OneDayStyle", typeof(Style), typeof(C1Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnOneDayStyleChanged)));
            WorkingWeekStyleProperty = DependencyProperty.Register("WorkingWeekStyle", typeof(Style), typeof(C1Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnWorkingWeekStyleChanged)));
            WeekStyleProperty = DependencyProperty.Register("WeekStyle", typeof(Style), typeof(C1Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnWeekStyleChanged)));
            TimeLineStyleProperty = DependencyProperty.Register("TimeLineStyle", typeof(Style), typeof(C1Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnTimeLineStyleChanged)));
            MonthStyleProperty = DependencyProperty.Register("MonthStyle", typeof(Style), typeof(C1Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnMonthStyleChanged)));
            VisualIntervalTemplateProperty = DependencyProperty.Register("VisualIntervalTemplate", typeof(DataTemplate), typeof(C1Scheduler), new PropertyMetadata((PropertyChangedCallback)null));
            VisualIntervalPanelProperty = DependencyProperty.Register("VisualIntervalPanel", typeof(DataTemplate), typeof(C1Scheduler), new PropertyMetadata((PropertyChangedCallback)null));
            IntervalAppointmentTemplateProperty = DependencyProperty.Register("IntervalAppointmentTemplate", typeof(DataTemplate), typeof(C1Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnIntervalAppointmentTemplateChanged)));
            GroupHeaderTemplateProperty = DependencyProperty.Register("GroupHeaderTemplate", typeof(DataTemplate), typeof(C1Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnGroupHeaderTemplateChanged)));
            EditAppointmentTemplateProperty = DependencyProperty.Register("EditAppointmentTemplate", typeof(DataTemplate), typeof(C1Scheduler), new PropertyMetadata(null, null));
            EditRecurrenceTemplateProperty = DependencyProperty.Register("EditRecurrenceTemplate", typeof(DataTemplate), typeof(C1Scheduler), new PropertyMetadata(null, null));
            ShowRemindersTemplateProperty = DependencyProperty.Register("ShowRemindersTemplate", typeof(DataTemplate), typeof(C1Scheduler), new PropertyMetadata(null, null));
            SelectFromListTemplateProperty = DependencyProperty.Register("SelectFromListTemplate", typeof(DataTemplate), typeof(C1Scheduler), new PropertyMetadata(null, null));
            VisualIntervalGroupStylesProperty = DependencyProperty.Register("VisualIntervalGroupStyles", typeof(IntervalGroupStyleCollection), typeof(C1Scheduler), null);
            ViewStyleSelectorProperty = DependencyProperty.Register("ViewStyleSelector", typeof(C1StyleSelector), typeof(C1Scheduler), new PropertyMetadata((PropertyChangedCallback)null));
            SettingsProperty = DependencyProperty.Register("Settings", typeof(C1SchedulerSettings), typeof(C1Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnSettingsChanged)));
            CalendarHelperProperty = DependencyProperty.Register("CalendarHelper", typeof(CalendarHelper), typeof(C1Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnCalendarHelperChanged)));
            DayViewDayHeaderFormatProperty = DependencyProperty.Register("DayViewDayHeaderFormat", typeof(string), typeof(C1Scheduler), new PropertyMetadata("dddd MMM d"));
            WeekViewDayHeaderFormatProperty = DependencyProperty.Register("WeekViewDayHeaderFormat", typeof(string), typeof(C1Scheduler), new PropertyMetadata("D"));
            MonthViewDayHeaderMonthFormatProperty = DependencyProperty.Register("MonthViewDayHeaderMonthFormat", typeof(string), typeof(C1Scheduler), new PropertyMetadata("MMMM"));
            MonthViewDayHeaderDayFormatProperty = DependencyProperty.Register("MonthViewDayHeaderDayFormat", typeof(string), typeof(C1Scheduler), new PropertyMetadata("%d"));
            MonthViewHeaderFormatProperty = DependencyProperty.Register("MonthViewHeaderFormat", typeof(string), typeof(C1Scheduler), new PropertyMetadata("dddd"));
            TimeFormatProperty = DependencyProperty.Register("TimeFormat", typeof(string), typeof(C1Scheduler), new PropertyMetadata(""));
            PreviousAppointmentTextProperty = DependencyProperty.Register("PreviousAppointmentText", typeof(string), typeof(C1Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnPrevNextChanged)));
            NextAppointmentTextProperty = DependencyProperty.Register("NextAppointmentText", typeof(string), typeof(C1Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnPrevNextChanged)));
            EmptyGroupNameProperty = DependencyProperty.Register("EmptyGroupName", typeof(string), typeof(C1Scheduler), new PropertyMetadata(null, new PropertyChangedCallback(OnEmptyGroupNameChanged)));
            IsDragDropDisabledProperty = DependencyProperty.Register("IsDragDropDisabled", typeof(bool), typeof(C1Scheduler), new PropertyMetadata(false));
            IsInPlaceEditingDisabledProperty = DependencyProperty.Register("IsInPlaceEditingDisabled", typeof(bool), typeof(C1Scheduler), new PropertyMetadata(false));
            ShowWorkTimeOnlyProperty = DependencyProperty.Register("ShowWorkTimeOnly", typeof(bool), typeof(C1Scheduler), new PropertyMetadata(false, new PropertyChangedCallback(OnShowWorkTimeOnlyChanged)));
            // Command registration is skipped when the design-mode property's default is true,
            // which is how design surfaces report design mode.
            if (!(bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                RegisterCommands();
            }
        }

        #region Public Properties

        /// <summary>
        /// Gets an C1ScheduleStorage object.
        /// </summary>
        [C1Category("Data")]
        [C1Description("C1Scheduler.DataStorage", "The C1ScheduleStorage object.")]
        public C1ScheduleStorage DataStorage
        {
            // Returns the stored storage object; the property has no setter.
            get { return _dataStorage; }
        }
       
        /// <summary>
        /// Gets the current list of all active reminders.
        /// </summary>
        [Browsable(false)]
        public ReadOnlyObservableCollection<Reminder> ActiveReminders
        {
            // Read from its dependency property; the public surface has no setter.
            get { return (ReadOnlyObservableCollection<Reminder>)GetValue(ActiveRemindersProperty); }
        }

        #endregion

        /// <summary>
        /// Returns the intervals of the first visible group item, so it needs at least one visible
        /// group item.
        /// </summary>
        [Browsable(false)]
        [Obsolete("Use corresponding property of the SchedulerGroupItem class.")]
        public VisualIntervalCollection VisualIntervals
        {
            get { return _visibleGroupItems[0].VisualIntervals; }
        }
    }
}
