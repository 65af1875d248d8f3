/*
 * Applies the control template, finishes first-load setup, and drives drag and resize of
 * appointments across cover panes. ProcessDataObjectAction hit-tests the pointer and finds the
 * target pane. During a drag it builds a preview list of interval presenters; on finish it edits
 * the appointment inside BeginEdit/EndEdit or CancelEdit, raising a before-drop or before-resize
 * event. UpdateCoverPanes rebuilds each dirty pane from the appointment-to-element pairs made by
 * CollectElementsForAppointments, then scrolls to the first visible time and focuses a pending
 * selected appointment. Reminder and appointment-collection handlers update the intervals and mark
 * panes dirty, sharing flags such as _needHonorFirstVisibleTime and _paneUpdating.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using C1.C1Schedule;
using FennoRa;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Time scheduler.
    /// </summary>
    public partial class C1Scheduler : Control, ICoverPaneHost, IDisposable
    {
        #region Events
        /// <summary> Raised when template is changed.</summary>
        internal event EventHandler TemplateChanged;
        /// <summary> Raised when selection date changed </summary>
        internal event EventHandler SelectedDateTimeIntervalChanged;
        #endregion

        #region Initialization
        #region ApplyTemplate
        /// <summary> Builds the visual tree for the <b>C1Scheduler</b>. </summary>
        public override void OnApplyTemplate()
        {
            // clear our setting
            if (_defaultIntervalAppointmentTemplate || ReadLocalValue(IntervalAppointmentTemplateProperty) == DependencyProperty.UnsetValue)
            {
                // Dropping a default or absent local value lets the new template or style supply
                // one; if none comes through, the null check after base.OnApplyTemplate restores
                // the resource default.
                ClearValue(IntervalAppointmentTemplateProperty);
            }
            // Same rule as for the appointment template: a default or absent local value is
            // cleared so the template or style can provide the group header template.
            if (_defaultGroupHeaderTemplate || ReadLocalValue(GroupHeaderTemplateProperty) == DependencyProperty.UnsetValue)
            {
                ClearValue(GroupHeaderTemplateProperty);
            }

            // Each nested setter is detached from its nearest Panel ancestor before the template
            // is rebuilt; a setter with no Panel ancestor is left where it is.
            foreach (NestedPropertySetter setter in _nestedSetters)
            {
                Panel parent = VTreeHelper.GetParentOfType(setter, typeof(Panel)) as Panel;
                if (parent != null)
                    parent.Children.Remove(setter);
            }

            // apply the template
            base.OnApplyTemplate();

            // Fallback to the shared scheduler resources when neither a local value nor the
            // template supplied an appointment template.
            if (IntervalAppointmentTemplate == null)
                IntervalAppointmentTemplate = schedulerResources.IntervalAppointmentTemplate;

            if (GroupHeaderTemplate == null)
                GroupHeaderTemplate = schedulerResources.GroupHeaderTemplate;

            // initialize scrolling support
            InitializeScrolling();
            // One-time first-load work: batch initialization is ended on all seven storages, then
            // the style is applied and the visual intervals are rebuilt with the true argument.
            if (!IsLoaded)
            {
                _isLoaded = true;

                ((ISupportInitialize)DataStorage.AppointmentStorage).EndInit();
                ((ISupportInitialize)DataStorage.CategoryStorage).EndInit();
                ((ISupportInitialize)DataStorage.ContactStorage).EndInit();
                ((ISupportInitialize)DataStorage.OwnerStorage).EndInit();
                ((ISupportInitialize)DataStorage.LabelStorage).EndInit();
                ((ISupportInitialize)DataStorage.ResourceStorage).EndInit();
                ((ISupportInitialize)DataStorage.StatusStorage).EndInit();

                OnStyleChanged();

                RebuildVisualIntervals(true);
            }

            // Requests a scroll to Settings.FirstVisibleTime on the next HonorFirstVisibleTime
            // call, which UpdateCoverPanes makes after redrawing the panes.
            _needHonorFirstVisibleTime = true;

            // Listeners get null event args, so handlers must not read from them.
            if (TemplateChanged != null)
            {
                TemplateChanged(this, null);
            }
        }

        /// <summary>
        /// Runs on every layout pass: culture data is invalidated each time, while the pane redraw
        /// runs only when requested and no update or interval rebuild is in progress. If the
        /// control is busy, the flag stays set and a later pass retries.
        /// </summary>
        private void C1Scheduler_LayoutUpdated(object sender, EventArgs e)
        {
            this.CalendarHelper.InvalidateCulture(this);

            if (_coverPanesNeedRedraw && !_isUpdating && !_rebuildingIntervals)
            {
                // The flag is cleared before redrawing so a redraw that sets it again schedules
                // another pass instead of being lost.
                _coverPanesNeedRedraw = false;
                UpdateCoverPanes();
            }
        }

        #endregion ApplyTemplate
        #endregion

        #region DateTime Selection
        // Synchronize visible interval
        private void HonorFirstVisibleTime()
        {
            // Does nothing until a request is pending and at least one date is visible, so
            // _visibleDates[0] is always valid below.
            if (_needHonorFirstVisibleTime && _visibleDates.Count > 0)
            {
                // With a scale of one day or more, outside the time line style, there is no time
                // of day to scroll to. The method returns without clearing the flag, so the
                // request stays pending.
                if (VisualIntervalScale.TotalDays >= 1 && Style != TimeLineStyle)
                    return; // nothing to do

                // The time line style anchors to the selected date; other styles use the first
                // visible date. Example: with FirstVisibleTime of 8 hours, adjust is 08:00 on that
                // date.
                DateTime firstDate = Style == TimeLineStyle ? SelectedDateTime.Date : _visibleDates[0];
                DateTime adjust = firstDate.Add(Settings.FirstVisibleTime);
                // Only scrolls forward: if the view already starts at or after the target time, it
                // stays where it is.
                if (adjust > VisualStartTime)
                    BringTimeIntoView(adjust, true);

                // synchronize first appointments if possible
                if (Settings.AutoScrollToFirstAppointment)
                {
                    // The range ends one day after the last visible date, so occurrences on the
                    // last visible day are included.
                    AppointmentList appList = _appCollection.GetOccurrences(_visibleDates[0],
                        _visibleDates[_visibleDates.Count - 1].AddDays(1));

                    appList.Sort();   // sort them by Start time and TimeScale to guarantee same viewable order

                    // Scrolls to the earliest timed appointment in sorted order. All-day events
                    // are skipped because they occupy no time-of-day position.
                    for (int i = 0, count = appList.Count; i < count; i++)
                    {
                        Appointment elt = appList[i];
                        if (!elt.AllDayEvent)
                        {
                            BringTimeIntoView(elt.Start, false);
                            break;
                        }
                    }
                }
                // done
                _needHonorFirstVisibleTime = false;
            }
        }

        /// <summary>
        /// Static dependency property callback that forwards the change to the instance method on
        /// the scheduler whose property changed.
        /// </summary>
        private static void OnVisualStartTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1Scheduler)d).OnVisualStartTimeChanged(e);
        }
        #endregion

        #region Cover Panes
        #region ICoverPaneHost Members

        /// <summary>
        /// ICoverPane action
        /// </summary>
        /// <param name="pane">ICoverElementsPane that is initiator of action</param>
        /// <param name="dataObject">dataObject (appointment or list of...)</param>
        /// <param name="action">action</param>
        /// <param name="newPoint">Point where action is going on</param>
        /// <param name="finishAction">Finish action or not</param>
        void ICoverPaneHost.ProcessDataObjectAction(ICoverElementsPane pane, object dataObject,
            CoverPaneChunkActionEnum action, Point newPoint, bool finishAction)
        {
            // The _processingCoverPaneAction flag blocks re-entry while an action is being
            // processed. Panes that do not hold appointments and the None action are ignored.
            if (_processingCoverPaneAction || pane == null || !IsAppointmentsPane(pane) ||
                action == CoverPaneChunkActionEnum.None)
                return;

            _processingCoverPaneAction = true;
            try
            {
                // Cleared before hit testing so that, after the test, a non-null value always
                // comes from this call's callback.
                _processDataObjectActionHitTest = null;
                VisualTreeHelper.HitTest(this, null, AppointmentHostHitTestResultCallback, new PointHitTestParameters(newPoint));
                // During a drag, a point over no interval is simply ignored. On finish, the
                // element remembered from the last successful hit is used instead.
                if (_processDataObjectActionHitTest == null && !finishAction)
                    return;
                if (_processDataObjectActionHitTest != null)
                    _lastCoverPaneActionElement = _processDataObjectActionHitTest;

                // _lastCoverPaneActionElement persists between calls, so releasing the pointer
                // outside any interval drops onto the interval last touched.
                FrameworkElement fe = (FrameworkElement)_lastCoverPaneActionElement;
                if (fe == null)
                    return;

                VisualInterval fromItem = fe.DataContext as VisualInterval;
                if (fromItem == null)
                    return;

                // A dataObject that is not an Appointment is cast to IntervalAppointment and its
                // Appointment is used.
                Appointment app = dataObject as Appointment;
                if (app == null)
                    app = ((IntervalAppointment)dataObject).Appointment;

                // livePane is null when the point lies outside the control or inside no matching
                // pane.
                ICoverElementsPane livePane = GetActivePane(newPoint, fe);
                // Finishing outside every pane abandons the whole action: the edit is undone and
                // all panes are redrawn.
                if (finishAction && livePane == null)
                {
                    app.CancelEdit();
                    SetAllPanesDirty();
                    UpdateCoverPanes();
                    return;
                }

                // The edit starts on the first call of a drag and stays open across later calls
                // until the finish path ends or cancels it.
                if (!app.IsEdit)
                    app.BeginEdit();

                if (livePane != null && livePane != pane)   // action is going on other pane
                {
                    // Crossing into another group is allowed only for Move, which reassigns the
                    // owner from the source pane's owner to the target's, using _groupBy. Resizing
                    // across groups is refused, and on finish the edit is cancelled.
                    if (livePane.Owner != pane.Owner)     // drop on other group
                    {
                        if (action == CoverPaneChunkActionEnum.Move)
                        {
                            app.SetOwner((BaseObject)livePane.Owner, (BaseObject)pane.Owner, _groupBy);
                            ((AppointmentsCoverPane)livePane).InitializeAppointment(app);
                        }
                        else
                        {
                            if (finishAction)
                            {   // resize is active on other group: finish current action
                                app.CancelEdit();
                                pane.IsDirty = true;
                            }

                            return;     // resize not allowed on other groups
                        }
                    }

                    // The source pane either finishes or hands the running action to the target
                    // pane. From here on, pane refers to the target, so the rest of the method
                    // works against it.
                    if (finishAction)
                        pane.FinishDataObjectAction();
                    else
                        pane.ContinueDataObjectAction(app, pane, livePane);

                    pane = livePane;
                }
                if (!this.HasFocus())
                    Focus();

                // Finish path: the appointment's times are set from the interval under the
                // pointer, listeners may veto the change, and the edit is then committed or
                // cancelled in the finally block.
                if (finishAction)   // finalize chunk action
                {
                    // EndEdit()/CancelEdit this single common place:
                    bool success = true;
                    try
                    {
                        switch (action)
                        {
                            // Example: appointment 10:00–11:00 resized onto an interval starting
                            // 09:30 gives 09:30–11:00. Onto an interval starting 11:30 (at or
                            // after End), the duration collapses to zero at 11:00. End is saved
                            // first and written back after Start is assigned.
                            case CoverPaneChunkActionEnum.ResizeBeginning:
                                // start resize from begining of interval presenter
                                if (fromItem.StartTime >= app.End)
                                {
                                    // cut off - reset duration to zero
                                    DateTime d = app.End;
                                    app.Start = d;
                                    app.End = d;
                                }
                                else
                                {
                                    // normal behaviour
                                    DateTime d = app.End;
                                    app.Start = fromItem.StartTime;
                                    app.End = d;
                                }
                                break;
                            // Example: appointment 10:00–11:00 dropped on an interval ending 12:00
                            // gives End 12:00. On an interval ending 09:30 (before Start), End
                            // becomes Start, leaving a zero-length appointment.
                            case CoverPaneChunkActionEnum.ResizeEnding:
                                // end resize to ending son interval presenter
                                if (fromItem.EndTime < app.Start)   // alternation through start
                                {
                                    // cut off - reset duration to zero
                                    app.End = app.Start;
                                }
                                else
                                {
                                    // normal behaviour
                                    app.End = fromItem.EndTime;
                                }
                                break;
                            // Move: with KeepTimesAtDrop on the target pane or the hit element,
                            // only the date changes. For example, a 14:30 appointment dropped on
                            // an interval starting 09:00 on another day starts at 14:30 that day.
                            // Otherwise Start takes the interval's start, and restricted panes
                            // also adjust AllDayEvent or Duration.
                            default:
                                // default move action
                                if (AppointmentsCoverPane.GetKeepTimesAtDrop((FrameworkElement)pane) || AppointmentsCoverPane.GetKeepTimesAtDrop(fe))
                                {
                                    // do nothing with time of app.Start in pane, just preserve it:
                                    app.Start = fromItem.StartTime.Date.Add(app.Start.TimeOfDay);
                                }
                                else if (AppointmentsCoverPane.GetAppointmentFilter((FrameworkElement)pane) == AppointmentFilterEnum.All)
                                {
                                    // default behavior: appointments of each type can be dragged and dropped into any other pane
                                    app.Start = fromItem.StartTime;
                                }
                                else
                                {
                                    // In an Event-only pane the appointment becomes all-day. In
                                    // other restricted panes, an appointment of 24 hours or more
                                    // is shrunk to the interval's TimeScale so it fits a timed
                                    // slot.
                                    app.Start = fromItem.StartTime;
                                    if (AppointmentsCoverPane.GetAppointmentFilter((FrameworkElement)pane) == AppointmentFilterEnum.Event)
                                    {
                                        // only Events can be dragged and dropped into this type of pane
                                        app.AllDayEvent = true;
                                    }
                                    else
                                    {
                                        // only Appointments and Meetings can be dragged and dropped into this type of pane
                                        if (app.Duration.TotalHours >= 24)
                                        {
                                            // set timespan of Interval presenter in this pane
                                            app.Duration = fromItem.TimeScale;
                                        }
                                    }
                                }
                                ((AppointmentsCoverPane)pane).InitializeAppointment(app);
                                break;
                        }

                        if (success)
                        {
                            // Move raises the before-drop event; every other action raises the
                            // before-resize event, with the already-modified appointment.
                            AppointmentActionEventArgs args;
                            if (action == CoverPaneChunkActionEnum.Move)
                            {
                                args = new AppointmentActionEventArgs(app);
                                OnBeforeAppointmentDrop(args);
                            }
                            else
                            {
                                args = new AppointmentActionEventArgs(app);
                                OnBeforeAppointmentResize(args);
                            }

                            // The target pane is marked dirty whether or not the change is vetoed.
                            pane.IsDirty = true;
                            // A handler setting Handled vetoes the change: the edit is undone and
                            // every pane is redrawn. The return still passes through both finally
                            // blocks, so the redraw and guard reset happen.
                            if (args.Handled)
                            {
                                app.CancelEdit();

                                foreach (ICoverElementsPane p in _coverPanes)
                                    p.IsDirty = true;

                                success = false;
                                return;
                            }
                        }
                    }
                    catch { success = false; }
                    finally
                    {
                        // An exception from the time changes or from a handler leaves success
                        // false and is swallowed, so the edit is cancelled instead of committed.
                        if (success)
                            app.EndEdit();
                        else
                            app.CancelEdit();
                    }

                    // After a committed or cancelled finish, the group item of the target pane's
                    // owner becomes selected. A vetoed change returns before reaching this line.
                    _groupItems[pane.Owner].IsSelected = true;
                }
                else    // show pseudo action
                {
                    // Preview path: the appointment is left unchanged. A start–end range is
                    // computed, and the contiguous presenters covering it are passed to the pane
                    // for drawing.
                    List<FrameworkElement> allPresenters = pane.HostElementsList;

                    DateTime start;
                    DateTime end;

                    switch (action)
                    {
                        // If the pointer is past the appointment's end, the preview is anchored at
                        // the interval holding End, so the preview shows zero length instead of a
                        // negative range. Without a matching interval, no preview is drawn.
                        case CoverPaneChunkActionEnum.ResizeBeginning:
                            if (fromItem.StartTime > app.End)
                            {
                                fe = FindUIForTime(app.End);
                                if (fe == null || !(fe.DataContext is VisualInterval))
                                    return;
                                fromItem = (VisualInterval)fe.DataContext;
                            }
                            start = fromItem.StartTime;
                            end = app.End;
                            break;
                        case CoverPaneChunkActionEnum.ResizeEnding:
                            // Mirror of the case above: a pointer before the start anchors to the
                            // interval that holds Start.
                            if (fromItem.EndTime < app.Start)
                            {
                                fe = FindUIForTime(app.Start);
                                if (fe == null || !(fe.DataContext is VisualInterval))
                                    return;
                                fromItem = (VisualInterval)fe.DataContext;
                            }
                            end = fromItem.EndTime;
                            start = app.Start;
                            break;
                        // Move preview follows the finish rules. A timed appointment over an Event
                        // pane, or an all-day or multi-day one over an Appointment pane, spans
                        // just the hovered interval. Otherwise the duration is kept: a 90-minute
                        // appointment over a 10:00 interval previews 10:00–11:30.
                        default:
                            if (AppointmentsCoverPane.GetKeepTimesAtDrop((FrameworkElement)pane) || AppointmentsCoverPane.GetKeepTimesAtDrop(fe))
                            {
                                start = fromItem.StartTime.Date.Add(app.Start.TimeOfDay);
                                end = start + app.Duration;
                            }
                            else
                            {
                                start = fromItem.StartTime;
                                AppointmentFilterEnum filter = AppointmentsCoverPane.GetAppointmentFilter((FrameworkElement)pane);
                                bool allDay = app.IsAllDayOrMultiDay;
                                if (!allDay && filter == AppointmentFilterEnum.Event)
                                {
                                    end = fromItem.EndTime;
                                }
                                else if (allDay && filter == AppointmentFilterEnum.Appointment)
                                {
                                    end = fromItem.EndTime;
                                }
                                else
                                {
                                    end = start + app.Duration;
                                }
                            }
                            break;
                    }
                    List<FrameworkElement> presenters = new List<FrameworkElement>();

                    // When the element is not found, ~index - 1 picks the presenter just before
                    // the insertion point. Non-ending actions clamp that to 0. For ResizeEnding,
                    // -1 makes the loop below start at 0 only for a zero-length range; otherwise
                    // it collects nothing.
                    int index = allPresenters.BinarySearch(fe, ElementWithIntervalComparer.Default);
                    if (index < 0)
                    {
                        index = ~index - 1;
                        // for resize, calculate index on which mouse is over
                        if (action != CoverPaneChunkActionEnum.ResizeEnding)
                        {
                            // for start resize, check index on zero bound
                            if (index < 0)
                                index = 0;
                        }
                    }

                    int nextIndex = index;
                    // Ending resizes walk backward from the hovered presenter toward Start; other
                    // actions walk forward toward End.
                    int incr = (action == CoverPaneChunkActionEnum.ResizeEnding ? -1 : 1);
                    // For a zero-length range while walking backward, starting one element later
                    // makes the presenter that begins at start the first one checked.
                    if (incr < 0 && start == end)
                    {
                        nextIndex += 1; // we need get item with the same data context as start for zero interval
                    }
                    int count = allPresenters.Count;
                    // Collects presenters overlapping [start, end) and stops at the first one
                    // outside it. Example: 10:00–11:00 with 30-minute intervals takes 10:00–10:30
                    // and 10:30–11:00, then stops at 11:00–11:30 because its StartTime is not
                    // before end.
                    for (int i = nextIndex; i >= 0 && i < count; i += incr)
                    {
                        FrameworkElement presenter = allPresenters[i];
                        VisualInterval vi = (VisualInterval)presenter.DataContext;

                        // are above or below?
                        if (vi.EndTime <= start || vi.StartTime >= end)
                        {
                            // include this element for resize action if zero interval
                            if (action == CoverPaneChunkActionEnum.ResizeBeginning && vi.StartTime == start
                                && start == end)
                            {
                                presenters.Add(presenter);
                            }
                            // for zero interval for resize we also need previous element too!
                            if (action == CoverPaneChunkActionEnum.ResizeEnding && vi.StartTime == start
                                && start == end)
                            {
                                presenters.Add(presenter);
                            }
                            break;
                        }

                        // got it ?
                        presenters.Add(presenter);
                    }

                    // if we walked backwards then order is wrong
                    if (incr < 0)
                        presenters.Reverse();


                    pane.UpdateObjectUI(dataObject, presenters);
                }
            }
            finally
            {
                // Runs on every exit path, including early returns, so panes are redrawn and the
                // re-entry guard is always released.
                UpdateCoverPanes();
                _processingCoverPaneAction = false;
            }
        }
        #endregion
        #region Cover elements
        /// <summary>
        /// Hit-test callback: the first hit element that has a CoverElementsPane orientation set
        /// and a VisualInterval as DataContext is stored, and the test stops there. WPF reports
        /// hits from the top of the z-order down.
        /// </summary>
        private HitTestResultBehavior AppointmentHostHitTestResultCallback(HitTestResult result)
        {
            FrameworkElement fe = result.VisualHit as FrameworkElement;
            if (fe != null)
            {
                if (CoverElementsPane.GetOrientation(fe) != null && fe.DataContext is VisualInterval)
                {
                    _processDataObjectActionHitTest = fe;
                    return HitTestResultBehavior.Stop;
                }
            }

            return HitTestResultBehavior.Continue;
        }

        /// <summary>
        /// Returns the pane under the point, or null if the point is outside the control. Each
        /// pane's bounds run from its CoordinatesRoot origin, mapped into scheduler coordinates,
        /// over the pane's own size. When the proposed element names a pane, only the pane with
        /// that name is considered.
        /// </summary>
        private ICoverElementsPane GetActivePane(Point point, FrameworkElement proposedFE)
        {
            Rect hostRect = new Rect(0, 0, ActualWidth, ActualHeight);
            if (!hostRect.Contains(point))
                return null;

            ICoverElementsPane negativePane = null;
            for (int i = 0; i < _coverPanes.Count; i++)
            {
                ICoverElementsPane pane = _coverPanes[i];
                FrameworkElement elt = pane as FrameworkElement;
                GeneralTransform transform = pane.CoordinatesRoot.TransformToVisual(this);
                Rect r = new Rect(transform.Transform(new Point(0, 0)), transform.Transform(
                    new Point(elt.ActualWidth, elt.ActualHeight)));

                if (r.Contains(point))
                {
                    if (proposedFE != null)
                    {
                        string paneName = CoverElementsPane.GetPaneName(proposedFE);
                        if (!string.IsNullOrEmpty(paneName))
                        {
                            if (!paneName.Equals(pane.PaneName))
                                continue;
                        }
                    }

                    // A pane whose bounds start at non-negative coordinates is returned at once. A
                    // pane that is partly scrolled above or left of the control is remembered, and
                    // the last such pane is the fallback.
                    if (r.Left >= 0 && r.Top >= 0)
                        return pane; // normal behavior

                    negativePane = pane;
                }
            }

            // we can be outside pane if start resize action is for zero pane
            return negativePane;
        }

        /// <summary>
        /// _paneUpdating stops nested refreshes triggered from within a pane update. Panes are
        /// updated from the end of the list to the start.
        /// </summary>
        private void UpdateCoverPanes()
        {
            if (_paneUpdating || _coverPanes.Count == 0) return;
            _paneUpdating = true;
            for (int i = _coverPanes.Count - 1; i >= 0; i--)
            {
                UpdateCoverPane(_coverPanes[i]);
            }
            _paneUpdating = false;
            // Runs after the panes are rebuilt, so scrolling sees the current interval layout.
            HonorFirstVisibleTime();

            // our appointment is added, the appPresenters initialized, now find and focus it
            if (_needFocusSelectedAppointment && SelectedAppointment != null)
            {
                // Focuses the selected appointment in the first pane whose cover elements contain
                // it, using that element's first chunk, and makes the chunk's IntervalAppointment
                // the selection.
                CoverElement ce = null;
                foreach (CoverElementsPane p in _coverPanes)
                {
                    if (p.DataCoverElements.Contains(SelectedAppointment))
                    {
                        ce = p.DataCoverElements[(object)SelectedAppointment];
                        break;
                    }
                }

                if (ce != null && ce.Chunks.Count > 0)
                {
                    CoverElementChunk chunk = ce.Chunks[0];
                    // in Silverlight the ApplyTemplate do not call automatically on the first call, in case the Chunk is not declared
                    // in a visual tree we need to force it manually
                    chunk.ApplyTemplate();
                    chunk.Focus();
                    SelectedIntervalAppointment = (IntervalAppointment)chunk.DataContext;

                    if (VisualTreeHelper.GetChildrenCount(chunk) > 0)
                    {
                        ContentPresenter cp = VisualTreeHelper.GetChild(chunk, 0) as ContentPresenter;
                        if (cp != null)
                        {
                            // The presenter lookup and StartEditing run inside a delegate passed
                            // to PlatformIndependent.C1BeginInvoke rather than inline. If no
                            // IntervalAppointmentPresenter is found, editing does not start.
                            PlatformIndependent.C1BeginInvoke(this, new System.Action(() =>
                            {
                                IntervalAppointmentPresenter iap = VTreeHelper.GetChildOfType(cp, typeof(IntervalAppointmentPresenter)) as IntervalAppointmentPresenter;
                                if (iap != null)
                                    iap.StartEditing();
                            }));

                        }

                    }
                }
                // Cleared even when no chunk was found, so the focus attempt happens once per
                // request.
                _needFocusSelectedAppointment = false;
            }
        }

        /// <summary>
        /// Skipped while the control is uninitialized, updating or rebuilding intervals, or when
        /// the pane is not dirty. Otherwise the pane receives fresh appointment-to-element pairs
        /// through SetData.
        /// </summary>
        private void UpdateCoverPane(ICoverElementsPane pane)
        {
            if (!IsInitialized || _isUpdating || _rebuildingIntervals || !pane.IsDirty)
                return;

            List<KeyValuePair<object, IList<FrameworkElement>>> objectElements = new List<KeyValuePair<object, IList<FrameworkElement>>>();

            CollectElementsForAppointments(pane, objectElements);

            pane.SetData(objectElements);
        }

        /// <summary> OnKeyDown processing. </summary>
        /// <param name="e">Event args.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (e.Handled || e.OriginalSource is TextBox)
                return;

            if (e.Key == Key.Escape)
            {
                for (int index = 0; index < _coverPanes.Count; index++)
                {
                    ICoverElementsPane pane = _coverPanes[index];
                    pane.CancelDataObjectAction();
                }

                UpdateCoverPanes();
            }
            else if (e.Key == Key.Delete || (e.Key == Key.D && KeyboardUtil.Ctrl))
            {
                DeleteAppointment();
            }
        }
        #endregion
        #region Objects and DataObjects
        /// <summary>
        /// Only AppointmentsCoverPane hosts produce pairs. Each host element with a VisualInterval
        /// contributes the appointments that pass the pane's filter, and the element is added to
        /// each appointment's list in host order. Example: an appointment covering the elements at
        /// index 2 and 3 gets one pair holding both elements.
        /// </summary>
        private void CollectElementsForAppointments(ICoverElementsPane pane,
            IList<KeyValuePair<object, IList<FrameworkElement>>> objectElements)
        {
            AppointmentsCoverPane host = pane as AppointmentsCoverPane;
            if (host != null)
            {
                List<FrameworkElement> list = pane.HostElementsList;
                AppointmentFilterEnum filter = AppointmentsCoverPane.GetAppointmentFilter((FrameworkElement)pane);

                for (int elementCount = list.Count, index = 0; index < elementCount; index++)
                {
                    FrameworkElement fe = list[index];
                    VisualInterval interval = fe.DataContext as VisualInterval;

                    if (interval != null)
                    {
                        List<Appointment> appts = new List<Appointment>();
                        interval.CollectAppointments(host, filter, ref appts);

                        int appointmentCount = appts.Count;
                        if (appointmentCount > 0)
                        {
                            // Sorting with AppointmentComparison fixes the order in which new
                            // appointments get their pairs within each interval.
                            appts.Sort(AppointmentComparison);

                            for (int i = 0; i < appointmentCount; i++)
                            {
                                Appointment app = appts[i];

                                IList<FrameworkElement> elements = null;
                                // A linear search keeps one pair per appointment. The ==
                                // comparison matches by object reference, so only the same
                                // Appointment instance is merged.
                                for (int pairCount = objectElements.Count, j = 0; j < pairCount; j++)
                                {
                                    KeyValuePair<object, IList<FrameworkElement>> pair = objectElements[j];
                                    if (pair.Key == app)
                                    {
                                        elements = objectElements[j].Value;
                                        break;
                                    }
                                }

                                if (elements == null)
                                {
                                    elements = new List<FrameworkElement>();
                                    objectElements.Add(new KeyValuePair<object, IList<FrameworkElement>>(app, elements));
                                }

                                elements.Add(list[index]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lazy iterator: the chunk contexts are read only when enumerated, and only
        /// IntervalAppointment items are yielded. A null pane yields an empty sequence.
        /// </summary>
        private static IEnumerable GetCoverPaneIntervalAppointments(ICoverElementsPane pane)
        {
            if (pane != null)
            {
                IList ctxtList = pane.GetChunksDataContexts();
                for (int i = 0; i < ctxtList.Count; i++)
                {
                    if (ctxtList[i] is IntervalAppointment)
                    {
                        yield return ctxtList[i];
                    }
                }
            }
        }

        /// <summary>
        /// A pane holds appointments when its ContentKind is a Type assignable to
        /// IntervalAppointment or Appointment. A null pane or a non-Type ContentKind gives false.
        /// </summary>
        private static bool IsAppointmentsPane(ICoverElementsPane pane)
        {
            if (pane != null)
            {
                Type t = pane.ContentKind as Type;
                if (t != null)
                    return typeof(IntervalAppointment).IsAssignableFrom(t) || typeof(Appointment).IsAssignableFrom(t);
            }
            return false;
        }
        #endregion
        #endregion

        #region Reminders
        /// <summary>
        /// Queues the delegate with two arguments on the control's dispatcher and returns without
        /// waiting for it to run.
        /// </summary>
        private void BeginInvoke(Delegate method, object arg1, object arg2)
        {
            Dispatcher.BeginInvoke(method, arg1, arg2);
        }

        /// <summary>
        /// Called off the UI thread, the handler queues itself on the dispatcher and returns; the
        /// queued call does the work. The reminder is marked active and added once to
        /// _activeRemindersInternal before listeners are notified.
        /// </summary>
        private void Reminders_ReminderFire(object sender, ReminderEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                BeginInvoke(new EventHandler<ReminderEventArgs>(Reminders_ReminderFire), sender, e);
                return;
            }
            Reminder reminder = e.Reminder;
            reminder.IsActive = true;

            if (!_activeRemindersInternal.Contains(reminder)) _activeRemindersInternal.Add(reminder);

            ReminderActionEventArgs args = new ReminderActionEventArgs(reminder);
            OnReminderFire(args);
            // Handled suppresses both the reminder window and the sound, but the reminder stays
            // active and listed.
            if (args.Handled) return;

            ShowReminder(reminder);

            // Sound plays only when the appointment asks for it, the reminders window exists and
            // hosts a ShowRemindersControl, and ReminderOverrideDefault is off.
            if (reminder.ParentAppointment.ReminderPlaySound && _remindersWindow != null)
            {
                ShowRemindersControl control = _remindersWindow.Content as ShowRemindersControl;
                if (control != null && !reminder.ParentAppointment.ReminderOverrideDefault)
                {
                    control.PlaySound();
                }
            }
        }

        /// <summary>
        /// Marshals to the UI thread the same way as ReminderFire, then only notifies listeners.
        /// </summary>
        private void Reminders_ReminderAdd(object sender, ReminderEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                BeginInvoke(new EventHandler<ReminderEventArgs>(Reminders_ReminderAdd), sender, e);
                return;
            }
            Reminder reminder = e.Reminder;
            OnReminderAdded(new ReminderActionEventArgs(reminder));
        }

        private void Reminders_ReminderChange(object sender, ReminderEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                BeginInvoke(new EventHandler<ReminderEventArgs>(Reminders_ReminderChange), sender, e);
                return;
            }
            // A changed reminder is taken out of the active set with false before listeners are
            // told.
            ClearActiveReminder(e.Reminder, false);
            OnReminderChanged(new ReminderActionEventArgs(e.Reminder));
        }

        private void Reminders_ReminderSnooze(object sender, ReminderEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                BeginInvoke(new EventHandler<ReminderEventArgs>(Reminders_ReminderSnooze), sender, e);
                return;
            }
            Reminder reminder = e.Reminder;
            // A snoozed reminder is cleared only when it is no longer active.
            if (!reminder.IsActive)
                ClearActiveReminder(reminder, false);
            OnReminderSnooze(new ReminderActionEventArgs(reminder));
        }

        private void Reminders_ReminderRemove(object sender, ReminderEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                BeginInvoke(new EventHandler<ReminderEventArgs>(Reminders_ReminderRemove), sender, e);
                return;
            }
            // Removal clears the reminder with true, unlike the change and snooze handlers, which
            // pass false.
            ClearActiveReminder(e.Reminder, true);
            OnReminderRemoved(new ReminderActionEventArgs(e.Reminder));
        }
        #endregion

        #region AppointmentCollection Change Events
        /// <summary>
        /// The appointment is always removed from the intervals and re-added only if it no longer
        /// recurs. Writing Add(...) || needUpdate makes Add run even when removal already reported
        /// a change.
        /// </summary>
        private void Appointments_AppointmentRecurrenceStateChanged(object sender, AppointmentEventArgs e)
        {
            Appointment ai = e.Appointment;
            bool needUpdate = RemoveAppointmentFromIntervals(ai);
            if (ai.RecurrenceState == RecurrenceStateEnum.NotRecurring)
            {
                needUpdate = AddAppointmentToIntervals(ai) || needUpdate;
            }

            if (needUpdate)
            {
                UpdateHasVisibleAppointments();
                CoverPanesDirty(true);
            }
            OnAppointmentRecurrenceStateChanged(new AppointmentActionEventArgs(ai));
        }

        private void Appointments_AppointmentRemoved(object sender, AppointmentEventArgs e)
        {
            Appointment ai = e.Appointment;
            // close all appt forms that are editing this app
            CloseAppointmentForms(ai);

            // a recurring app will kill all child reminders
            if (ai.IsRecurring)
            {
                // Reminders whose parent appointment belongs to this series are gathered first and
                // cleared afterwards, so ClearActiveReminder never changes the list while it is
                // being indexed.
                List<Reminder> reminders = new List<Reminder>();
                for (int i = 0; i < _activeRemindersInternal.Count; i++)
                {
                    Reminder reminder = _activeRemindersInternal[i];
                    if (reminder.ParentAppointment.ParentRecurrence == ai)
                    {
                        reminders.Add(reminder);
                    }
                }
                for (int i = 0; i < reminders.Count; i++)
                {
                    ClearActiveReminder(reminders[i], true);
                }
            }
            else
            {
                ClearActiveReminder(ai.Reminder, true);
            }

            // Unlike the other handlers, removal always refreshes visibility and marks panes
            // dirty, whatever RemoveAppointmentFromIntervals returns.
            RemoveAppointmentFromIntervals(ai);
            UpdateHasVisibleAppointments();
            CoverPanesDirty(true);

            OnAppointmentDeleted(new AppointmentActionEventArgs(ai));
        }

        private void Appointments_AppointmentChanged(object sender, AppointmentEventArgs e)
        {
            // _skipAppChangedEvent suppresses both the interval refresh and the AppointmentChanged
            // notification.
            if (_skipAppChangedEvent)
                return;

            bool needUpdate = false;

            // An occurrence is mapped to its series, so listeners receive the series appointment
            // rather than the occurrence that changed.
            Appointment realApp = e.Appointment.ParentRecurrence ?? e.Appointment;
            // For a series, every displayed occurrence is removed and the occurrences in the
            // visible range are re-added, since a change can add, move or drop occurrences.
            if (realApp.IsRecurring)
            {
                // we need to update visibility, so will remove all appointments first
                needUpdate = RemoveAppointmentFromIntervals(realApp);
                AppointmentList occurrences = _appCollection.GetOccurrences(realApp, VisualStartTime, VisualEndTime);
                int count = occurrences.Count;
                for (int i = 0; i < count; i++)
                {
                    needUpdate = AddAppointmentToIntervals(occurrences[i]) || needUpdate;
                }
            }
            else
            {
                needUpdate = RefreshAppointmentInIntervals(realApp); // if any displayed appointment has changed, update
            }

            if (needUpdate)
            {
                UpdateHasVisibleAppointments();
                CoverPanesDirty(true);
            }
            OnAppointmentChanged(new AppointmentActionEventArgs(realApp));
        }

        private void Appointments_AppointmentAdded(object sender, AppointmentEventArgs e)
        {
            // Only occurrences inside the visible range are placed. The event is raised with the
            // added appointment even when none is visible.
            AppointmentList occurrences = _appCollection.GetOccurrences(e.Appointment, VisualStartTime, VisualEndTime);
            int count = occurrences.Count;
            bool needUpdate = false;
            for (int i = 0; i < count; i++)
            {
                needUpdate = AddAppointmentToIntervals(occurrences[i]) || needUpdate;
            }

            if (needUpdate)
            {
                UpdateHasVisibleAppointments();
                CoverPanesDirty(true);
            }
            OnAppointmentAdded(new AppointmentActionEventArgs(e.Appointment));
        }

        private void Appointments_AppointmentCustomAction(object sender, CancelAppointmentEventArgs e)
        {
            // Marshals to the UI thread, then forwards only the appointment to listeners; the
            // cancel flag of the incoming args is not passed on.
            if (!Dispatcher.CheckAccess())
            {
                BeginInvoke(new EventHandler<CancelAppointmentEventArgs>(Appointments_AppointmentCustomAction), sender, e);
                return;
            }
            AppointmentActionEventArgs args = new AppointmentActionEventArgs(e.Appointment);
            OnAppointmentCustomAction(args);
        }
        #endregion

        #region New Appointment Command
        /// <summary>
        /// The parameter picks the dialog: a DateTimeInterval gives its start and end, and a
        /// VisualInterval is passed as is. Any other value, including null, opens the default
        /// dialog.
        /// </summary>
        private void NewAppointmentCommand(object parameter)
        {
            DateTimeInterval di = parameter as DateTimeInterval;
            if (di != null)
            {
                NewAppointmentDialog(di.Start, di.End);
            }
            else
            {
                VisualInterval vi = parameter as VisualInterval;
                if (vi != null)
                {
                    NewAppointmentDialog(vi);
                }
                else
                {
                    NewAppointmentDialog();
                }
            }
        }
        #endregion
    }
}
