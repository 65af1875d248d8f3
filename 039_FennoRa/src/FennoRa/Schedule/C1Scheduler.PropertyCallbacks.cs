/*
 * Property-change callbacks and coercion rules for the scheduler keep the selected date, the
 * selected visual interval, the selected interval appointment and the selected appointment in step
 * with each other. They also keep the visible range (VisualStartTime, VisualTimeSpan, Start, End)
 * inside the calendar bounds. Two shared fields, _selStartDateInitiator and
 * _selIntervalDateInitiator, record which property started a change, so the paired callback does
 * not push the value back and recurse. Changes to the visible range end in RebuildVisualIntervals.
 * It regenerates the visible dates, rebuilds every visible group's intervals, places the
 * appointment occurrences and then marks the cover panes dirty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;


using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

using C1.C1Schedule;


namespace FennoRa.Schedule
{
  #region C1Scheduler

  /// <summary>
  /// C1Scheduler is a specialized <see cref="Control"/> which allows for the interactive scheduling and
  /// regulation of end user appointments along with the display and organization of daily, weekly and monthly views. 
  /// Eg, One Day, Work Week, Month and Week views where appointments can thoroughly customized. 
  /// Appointments may also be displayed and edited in the subview, a part of the scheduler 
  /// that is occupied by the DayView style. 
  /// </summary>
  public partial class C1Scheduler : Control, IDisposable, ICoverPaneHost
  {
    #region dependency properties

    #region SelectedDateTime
    /// <summary>
    /// WPF calls this static callback; it forwards to the instance overload below.
    /// </summary>
    private static void OnSelectedDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((C1Scheduler)d).OnSelectedDateTimeChanged(e);
    }
    /// <summary>
    /// Handles a new SelectedDateTime by first enforcing the coercion rules, then syncing
    /// VisualStartTime and SelectedVisualInterval, then raising the public change event and
    /// updating the scroll bar.
    /// </summary>
    private void OnSelectedDateTimeChanged(DependencyPropertyChangedEventArgs e)
    {
      object newValue = CoerceSelectedDateTime(SelectedDateTime);
      // If coercion moves the value, setting it re-enters this method with the final value, so the
      // rest of the work runs only once, for the coerced value.
      if ((DateTime)newValue != SelectedDateTime)
      {
        SetValue(SelectedDateTimeProperty, (DateTime)newValue);
        return;
      }
      // VisualStartTime is skipped when it started this change, because it has already moved the
      // selection into its own range.
      if (_selStartDateInitiator != VisualStartTimeProperty)
      {
        // Marking SelectedDateTime as the initiator makes CoerceVisualStartTime keep the current
        // start while the new date still falls inside it. The try/finally clears the mark even if
        // SetValue throws.
        _selStartDateInitiator = SelectedDateTimeProperty;
        try
        {
          SetValue(VisualStartTimeProperty, (DateTime)CoerceVisualStartTime(VisualStartTime));
        }
        finally
        {
          _selStartDateInitiator = null;
        }
      }
      if (_selIntervalDateInitiator != SelectedVisualIntervalProperty)
      {
        _selIntervalDateInitiator = SelectedDateTimeProperty;
        try
        {
          // Falls back to the first visible group when none is selected, so at least one visible
          // group item is needed here; the interval is looked up by the selected date.
          SetValue(SelectedVisualIntervalProperty, SelectedGroupItem == null
            ? _visibleGroupItems[0].VisualIntervals[SelectedDateTime]
            : SelectedGroupItem.VisualIntervals[SelectedDateTime]);
        }
        finally
        {
          _selIntervalDateInitiator = null;
        }
      }
      // The typed event carries both the old value from WPF and the final coerced value.
      OnSelectedDateTimeChanged(new DateTimePropertyChangeEventArgs(SelectedDateTimeProperty, (DateTime)e.OldValue, SelectedDateTime));
      SynchScrollBarWithScheduler();
    }
    /// <summary>
    /// Ignores baseValue while one of the synced properties is driving the change and reads the
    /// live property values instead. In every other case it passes baseValue through.
    /// </summary>
    private object CoerceSelectedDateTime(object baseValue)
    {
      // Clamps the selection into the visible range. Example: with a range from Monday 00:00 to
      // the next Monday 00:00 and a 30-minute scale, a selection on the following Tuesday becomes
      // Sunday 23:30, the start of the last visible interval.
      if (_selStartDateInitiator == VisualStartTimeProperty)
      {
        DateTime selDate = SelectedDateTime;
        DateTime visStart = VisualStartTime;
        DateTime visEnd = VisualEndTime;
        if (selDate < visStart)
        {
          return visStart;
        }
        if (selDate >= visEnd)
        {
          return visEnd - VisualIntervalScale;
        }
        return selDate;
      }
      // Snaps the date to the start of the newly selected interval; a null interval leaves the
      // date unchanged.
      if (_selIntervalDateInitiator == SelectedVisualIntervalProperty)
      {
        VisualInterval interval = SelectedVisualInterval;
        if (interval == null)
        {
          return SelectedDateTime;
        }
        return interval.StartTime;
      }
      return baseValue;
    }
    #endregion

    #region SelectedDateTimeInterval
    /// <summary>
    /// Only notifies listeners, passing null event args; the value itself is set by
    /// UpdateSelectedDateTimeInterval.
    /// </summary>
    private static void OnSelectedDateTimeIntervalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      C1Scheduler sched = (C1Scheduler)d;
      if (sched.SelectedDateTimeIntervalChanged != null)
      {
        sched.SelectedDateTimeIntervalChanged(sched, null);
      }
    }

    /// <summary>
    /// Builds the smallest range that covers all the given intervals. It starts from
    /// SelectedVisualInterval, or from the first list item if no interval is selected. Example:
    /// intervals 10:00–10:30 and 11:00–11:30 give 10:00–11:30, gap included.
    /// </summary>
    internal void UpdateSelectedDateTimeInterval(IList selectedVisualIntervals)
    {
      DateTimeInterval interval = null;
      if (SelectedVisualInterval != null)
      {
        interval = new DateTimeInterval(SelectedVisualInterval.StartTime, SelectedVisualInterval.EndTime);
      }
      else if (selectedVisualIntervals.Count > 0)
      {
        VisualInterval first = (VisualInterval)selectedVisualIntervals[0];
        interval = new DateTimeInterval(first.StartTime, first.EndTime);
      }
      // With no selected interval and an empty list, interval stays null and the property keeps
      // its previous value.
      if (interval != null)
      {
        foreach (VisualInterval visualInterval in selectedVisualIntervals)
        {
          if (visualInterval.StartTime < interval.Start)
          {
            interval.Start = visualInterval.StartTime;
          }
          if (visualInterval.EndTime > interval.End)
          {
            interval.End = visualInterval.EndTime;
          }
        }
        SetValue(SelectedDateTimeIntervalProperty, interval);
      }
    }
    #endregion

    #region SelectedVisualInterval
    private static void OnSelectedVisualIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((C1Scheduler)d).OnSelectedVisualIntervalChanged(e);
    }
    /// <summary>
    /// Unless the change came from SelectedDateTime, a new interval clears the interval-appointment
    /// selection and snaps SelectedDateTime to the interval start. The initiator mark stops that
    /// date change from looking the interval up again.
    /// </summary>
    private void OnSelectedVisualIntervalChanged(DependencyPropertyChangedEventArgs e)
    {
      if (_selIntervalDateInitiator != SelectedDateTimeProperty)
      {
        _selIntervalDateInitiator = SelectedVisualIntervalProperty;
        try
        {
          SelectedIntervalAppointment = null;
          SetValue(SelectedDateTimeProperty, (DateTime)CoerceSelectedDateTime(SelectedDateTime));
        }
        finally
        {
          _selIntervalDateInitiator = null;
        }
      }
    }
    #endregion 

    #region SelectedIntervalAppointment
    private static void OnSelectedIntervalAppointmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((C1Scheduler)d).OnSelectedIntervalAppointmentChanged(e);
    }
    /// <summary>
    /// Moves the IsSelected flag from the old interval appointment to the new one and keeps
    /// SelectedAppointment pointing at the same underlying appointment. The checks avoid setting
    /// values that are already in place.
    /// </summary>
    private void OnSelectedIntervalAppointmentChanged(DependencyPropertyChangedEventArgs e)
    {
      IntervalAppointment newApp = (IntervalAppointment)e.NewValue;
      IntervalAppointment oldApp = (IntervalAppointment)e.OldValue;
      if (oldApp != null && oldApp.IsSelected)
      {
        oldApp.IsSelected = false;
      }
      if (newApp != null)
      {
        if (!newApp.IsSelected)
        {
          newApp.IsSelected = true;
        }
        if (newApp.Appointment != SelectedAppointment)
        {
          SelectedAppointment = newApp.Appointment;
        }
        // Selecting a piece of an appointment also selects the group that owns its interval.
        newApp.Interval.OwnerGroup.IsSelected = true;
        return;
      }
      // Clearing the interval appointment clears SelectedAppointment; that callback then finds
      // SelectedIntervalAppointment already null.
      SelectedAppointment = null;
    }
    #endregion

    #region SelectedAppointment
    private static void OnSelectedAppointmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((C1Scheduler)d).OnSelectedAppointmentChanged(e);
    }
    /// <summary>
    /// A null appointment clears the interval-appointment selection. Each cover pane then updates
    /// the per-piece selection flags before the public event is raised.
    /// </summary>
    private void OnSelectedAppointmentChanged(DependencyPropertyChangedEventArgs e)
    {
      Appointment newApp = (Appointment)e.NewValue;
      if (newApp == null && SelectedIntervalAppointment != null)
      {
        SelectedIntervalAppointment = null;
      }
      foreach (CoverElementsPane pane in _coverPanes)
      {
        UpdateSelectedAppointments(newApp, GetCoverPaneIntervalAppointments(pane));
      }

      OnSelectedAppointmentChanged(new PropertyChangeEventArgsBase(SelectedAppointmentProperty));
    }
    /// <summary>
    /// Sets IsSelectedAppointment on every interval appointment of newApp and clears it on all
    /// others. It remembers the first matching piece so that piece can become
    /// SelectedIntervalAppointment.
    /// </summary>
    private void UpdateSelectedAppointments(Appointment newApp, System.Collections.IEnumerable intAppEnumeration)
    {
      IntervalAppointment selApp = null;
      foreach (IntervalAppointment app in intAppEnumeration)
      {
        if (app.Appointment == newApp)
        {
          if (selApp == null)
          {
            selApp = app;
          }
          if (!app.IsSelectedAppointment)
          {
            app.IsSelectedAppointment = true;
          }
        }
        else
        {
          if (app.IsSelectedAppointment)
          {
            app.IsSelectedAppointment = false;
          }
        }
      }
      if (newApp != null)
      {
        // Because this runs once per pane, the first pane with a matching piece sets the
        // selection. Later panes then find SelectedIntervalAppointment already belongs to newApp
        // and leave it alone.
        if (selApp != null && (SelectedIntervalAppointment == null ||
          SelectedIntervalAppointment.Appointment != newApp))
        {
          SelectedIntervalAppointment = selApp;
        }
      }
      else
      {
        SelectedIntervalAppointment = null;
      }
    }
    #endregion

    #region VisualStartTime
    /// <summary>
    /// Enforces the coercion rules, derives VisualEndTime from the start and span, pulls the
    /// selection into the new range, then rebuilds intervals and visible dates. A coerced value
    /// re-enters this method through SetValue and returns early here.
    /// </summary>
    private void OnVisualStartTimeChanged(DependencyPropertyChangedEventArgs e)
    {
      object newValue = CoerceVisualStartTime(VisualStartTime);
      if ((DateTime)newValue != VisualStartTime)
      {
        SetValue(VisualStartTimeProperty, (DateTime)newValue);
        return;
      }
      DateTime newVSTimeValue = VisualStartTime;
      SetValue(VisualEndTimeProperty, newVSTimeValue + VisualTimeSpan);
      if (_selStartDateInitiator != SelectedDateTimeProperty)
      {
        _selStartDateInitiator = VisualStartTimeProperty;
        try
        {
          // The VisualStartTime mark makes CoerceSelectedDateTime clamp the date into the new
          // range. It also makes OnSelectedDateTimeChanged skip setting VisualStartTime back.
          SelectedDateTime = (DateTime)CoerceSelectedDateTime(SelectedDateTime);
        }
        finally
        {
          _selStartDateInitiator = null;
        }
      }
      RebuildVisualIntervals(true);
    }

    /// <summary>
    /// Changes to the visible dates made by the rebuild itself are ignored. An outside change sets
    /// _visibleDatesChanged so InvalidateRepresentation derives a view from the new dates, and it
    /// rebuilds at once unless an update batch is open.
    /// </summary>
    private void _visibleDates_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (_rebuildingIntervals) return;
      _visibleDatesChanged = true;
      if (!_isUpdating)
      {
        RebuildVisualIntervals(false);
      }
      _needHonorFirstVisibleTime = true;
    }

    /// <summary>
    /// Picks a start for the visible range and then clamps it so the range fits between Start and
    /// the calendar's last time.
    /// </summary>
    private object CoerceVisualStartTime(object baseValue)
    {

      object curValue = GetValue(VisualStartTimeProperty);
      object minDate = DateTime.MinValue;
      TimeSpan timeSpan = VisualTimeSpan;
      object newValue = DateTime.Today;

      // Determine the topmost visual time in case when this property is not set explicitly.
      if (baseValue.Equals(minDate) || _selStartDateInitiator == SelectedDateTimeProperty)
      {
        // The start is recomputed when the property was never set, or when the selected date has
        // left [current start, current start + span). Otherwise the current start is kept, so
        // moving the selection within the view does not scroll it.
        bool needRecalculateViableTime = false;
        var selDate = this.SelectedDateTime;
        if (_selStartDateInitiator != SelectedDateTimeProperty || curValue.Equals(minDate))
        {
          needRecalculateViableTime = true;
        }
        else
        {
          var curDate = (DateTime)curValue;

          needRecalculateViableTime = selDate < curDate || selDate >= curDate + timeSpan;

          if (!needRecalculateViableTime)
          {
            newValue = curDate;
          }
        }

        if (needRecalculateViableTime)
        {
          // Views of a week or longer begin on the calendar's week start; shorter views begin at
          // midnight of the selected date.
          if (timeSpan.TotalDays >= 7)
          {
            newValue = DateTimeUtils.GetFirstWeekDate(selDate, CalendarHelper.WeekStart);
          }
          else
          {
            newValue = selDate.Date;
          }
        }
      }
      else if (!baseValue.Equals(minDate))
      {
        newValue = baseValue;
      }
      else
      {
        newValue = curValue;
      }

      if (newValue != minDate)
      {
        DateTime visStart = (DateTime)newValue;
        bool checkStartDate = false;
        // When the range would run past the last calendar time, it is pulled back to finish at
        // End. For week-sized spans, start is set to End plus seven days and the span is
        // subtracted. Example: a 7-day span gives End itself, which the week snap below then moves
        // to the first day of End's week.
        if (visStart.Add(timeSpan) > CalendarHelper.Info.LastTime)
        {
          if (timeSpan.TotalDays >= 7)
          {
            DateTime start = DateTimeUtils.GetFirstWeekDate(this.End, CalendarHelper.WeekStart);
            if (start < End.AddDays(1))
              start = End.AddDays(7);
            visStart = start.Subtract(timeSpan);
          }
          else
          {
            // For spans shorter than a week, the range is made to end at the midnight after End; a
            // one-day span therefore starts at End.
            visStart = End.AddDays(1).Subtract(timeSpan);
          }
          checkStartDate = true;
        }

        // The range never starts before Start. Both adjustments set checkStartDate, so week-long
        // views are then snapped to a week start.
        if (visStart < Start)
        {
          visStart = Start;
          checkStartDate = true;
        }

        if (checkStartDate && timeSpan.TotalDays >= 7)
        {
          visStart = DateTimeUtils.GetFirstWeekDate(visStart, CalendarHelper.WeekStart); 
        }

        return visStart;
      }

      return newValue;
    }
    #endregion

    #region VisualTimeSpan
    private static void OnVisualTimeSpanChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((C1Scheduler)d).OnVisualTimeSpanChanged(e);
    }
    /// <summary>
    /// Applies a new span by moving VisualEndTime first. It then re-coerces the start, because a
    /// longer span may no longer fit before End, and rebuilds the intervals.
    /// </summary>
    private void OnVisualTimeSpanChanged(DependencyPropertyChangedEventArgs e)
    {
      // VisualEndTime is set here directly because setting VisualStartTime to an unchanged value
      // would not run its callback.
      SetValue(VisualEndTimeProperty, VisualStartTime + (TimeSpan)e.NewValue);
      SetValue(VisualStartTimeProperty, (DateTime)CoerceVisualStartTime(VisualStartTime));
      RebuildVisualIntervals(true);
    }
    #endregion

    #region VisualIntervalScale
    /// <summary>
    /// In TimeLine style, outside a style switch, a finer scale can make the span too long. A
    /// changed span is assigned, and its callback rebuilds, so this returns to avoid a second
    /// rebuild.
    /// </summary>
    static void OnVisualIntervalScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      C1Scheduler sched = d as C1Scheduler;
      if (sched.Style == sched.TimeLineStyle && !sched._startChangeStyle)
      {
        TimeSpan newTimeSpan = sched.UpdateVisualTimeSpan(sched.VisualTimeSpan);
        if (newTimeSpan != sched.VisualTimeSpan)
        {
          sched.VisualTimeSpan = newTimeSpan;
          return;
        }
      }
      // Otherwise only the intervals are rebuilt; the visible dates stay as they are.
      sched.RebuildVisualIntervals(false);
    }

    /// <summary>
    /// Limits how many scale steps fit into the span. Above 336 steps, the span becomes floor(scale
    /// minutes × 0.23) days. Example: a 60-minute scale over 30 days gives 720 steps, so the span
    /// becomes 13 days.
    /// </summary>
    private TimeSpan UpdateVisualTimeSpan(TimeSpan sp)
    {
      int intervalCount = (int)(sp.TotalMinutes / VisualIntervalScale.TotalMinutes);
      int newTimeSpanDays;

      if (intervalCount > 336)
      {
        newTimeSpanDays = (int)(VisualIntervalScale.TotalMinutes * 0.23);
        // A scale under about four and a half minutes gives zero days; the span is then one day
        // and the scale is forced to 5 minutes.
        if (newTimeSpanDays == 0)
        {
          newTimeSpanDays = 1;
          VisualIntervalScale = TimeSpan.FromMinutes(5);
        }
        sp = TimeSpan.FromDays(newTimeSpanDays);
      }
      return sp;
    }


    #endregion

    #region Start
    /// <summary>
    /// A Start that coerces differently is set again, and that nested call does the remaining work.
    /// An accepted value becomes the calendar's first date, raises the typed event, reloads
    /// appointment data once the control is loaded and updates the scroll bar.
    /// </summary>
    private static void OnStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      C1Scheduler sched = (C1Scheduler)d;
      // required to adjust our Start value.
      DateTime start = (DateTime)sched.CoerceStart(e.NewValue);
      if (start != (DateTime)e.NewValue)
      {
        sched.SetValue(StartProperty, start);
        return;
      }

      sched.CalendarHelper.FirstDate = (DateTime)e.NewValue;
      sched.OnStartChanged(new DateTimePropertyChangeEventArgs(StartProperty, (DateTime)e.OldValue, (DateTime)e.NewValue));

      if (sched.IsLoaded)
      {
        sched._appCollection.RefreshData(true);
      }

      sched.SynchScrollBarWithScheduler();
    }
    /// <summary>
    /// Null, non-DateTime, MinValue and MaxValue are replaced by the calendar's current first date,
    /// so an unset Start keeps that bound.
    /// </summary>
    private object CoerceStart(object baseValue)
    {
      if (baseValue == null ||
        !(baseValue is DateTime) ||
        (DateTime)baseValue == DateTime.MinValue || (DateTime)baseValue == DateTime.MaxValue)
      {
        return this.CalendarHelper.FirstDate;
      }
      return baseValue;
    }
    #endregion

    #region End
    /// <summary>
    /// Mirrors OnStartChanged for the end bound: it rejects values that coerce differently, stores
    /// the value as the calendar's last date, raises the event, reloads data when loaded and
    /// updates the scroll bar.
    /// </summary>
    private static void OnEndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      C1Scheduler sched = (C1Scheduler)d;
      // required to adjust our End value.
      DateTime end = (DateTime)sched.CoerceEnd(e.NewValue);
      if (end != (DateTime)e.NewValue)
      {
        sched.SetValue(EndProperty, end);
        return;
      }

      sched.CalendarHelper.LastDate = (DateTime)e.NewValue;
      sched.OnEndChanged(new DateTimePropertyChangeEventArgs(EndProperty, (DateTime)e.OldValue, (DateTime)e.NewValue));
      if (sched.IsLoaded)
      {
        sched._appCollection.RefreshData(true);
      }

      sched.SynchScrollBarWithScheduler();
    }

    /// <summary>
    /// Same rules as CoerceStart, with the calendar's last date as the fallback.
    /// </summary>
    private object CoerceEnd(object baseValue)
    {
      if (baseValue == null ||
        !(baseValue is DateTime) ||
        (DateTime)baseValue == DateTime.MinValue || (DateTime)baseValue == DateTime.MaxValue)
      {
        return this.CalendarHelper.LastDate;
      }
      return baseValue;
    }
    #endregion

    #endregion dependency properties

    #region visual intervals
    /// <summary>
    /// Clears the cached hit-test and action targets, which point into the intervals that are about
    /// to be replaced. It then returns early inside an update batch, during a rebuild already in
    /// progress, or before initialization.
    /// </summary>
    private void RebuildVisualIntervals(bool rebuildVisibleDates)
    {
      _processDataObjectActionHitTest = null;
      _lastCoverPaneActionElement = null;
      if (_isUpdating || _rebuildingIntervals || !IsInitialized)
      {
        return;
      }
      // While this flag is set, collection-change notifications and nested property callbacks that
      // reach this method do nothing.
      _rebuildingIntervals = true;
      this.CalendarHelper.InvalidateCulture(this);
      if (!_visibleDates.InUpdate)
      {
        _visibleDates.BeginUpdate();
      }
      InvalidateRepresentation(rebuildVisibleDates);
      // Both selections refer to intervals that are about to be replaced, so they are cleared
      // before the rebuild.
      ClearValue(SelectedVisualIntervalProperty);
      ClearValue(SelectedIntervalAppointmentProperty);
      try
      {
        // The total group is batched when it is about to be rebuilt or still holds intervals from
        // an earlier build.
        if (IsTotalGroupItemEnabled || _totalGroup.VisualIntervals.Count > 0)
        {
          _totalGroup.BeginUpdate();
        }
        if (IsTotalGroupItemEnabled)
        {
          _totalGroup.RebuildVisualIntervals();
        }
        foreach (SchedulerGroupItem group in _visibleGroupItems)
        {
          group.BeginUpdate();
          group.RebuildVisualIntervals();
        }
        // Only occurrences inside the new visible range are placed into the freshly built
        // intervals.
        AppointmentList occurrences = _appCollection.GetOccurrences(VisualStartTime, VisualEndTime);
        int count = occurrences.Count;
        for (int i = 0; i < count; i++)
        {
          AddAppointmentToIntervals(occurrences[i]);
        }
      }
      finally
      {
        _totalGroup.EndUpdate();
        // EndUpdate runs on every group item, not only the visible ones, and the flag is cleared
        // in finally so a failed rebuild does not block later ones.
        foreach (SchedulerGroupItem group in _groupItems)
        {
          group.EndUpdate();
        }
        _visibleDates.EndUpdate();
        _rebuildingIntervals = false;
        SynchScrollBarWithScheduler();
      }
      foreach (ICoverElementsPane pane in _coverPanes)
      {
        pane.UpdateHostElements();
      }
      C1Scheduler_LayoutUpdated(null, null);
      // This must follow the finally block, because UpdateHasVisibleAppointments returns early
      // while _rebuildingIntervals is set.
      UpdateHasVisibleAppointments();
      foreach (ICoverElementsPane pane in _coverPanes)
      {
        pane.IsDirty = true;
      }
      // Passing false flags the panes for redraw without forcing an arrange pass here.
      CoverPanesDirty(false);
    }

    /// <summary>
    /// Works in one of two modes. It either regenerates the visible dates from VisualStartTime and
    /// VisualEndTime, or it turns an outside edit of the date list into a view style and range.
    /// </summary>
    private void InvalidateRepresentation(bool rebuildVisibleDates)
    {
      if (rebuildVisibleDates || _visibleDates.Count == 0)
      {
        _visibleDates.Clear();
        if (_selStartDateInitiator == null && Style != OneDayStyle && Style != TimeLineStyle)
        {
          // Unless selection syncing is in progress, multi-day styles start on a week boundary.
          // The property callback this triggers returns early from RebuildVisualIntervals because
          // the rebuild flag is set.
          VisualStartTime = DateTimeUtils.GetFirstWeekDate(VisualStartTime, this.CalendarHelper.WeekStart);
        }
        if (Style == WorkingWeekStyle)
        {
          DateTime day = VisualStartTime.Date;
          // Working-week style lists only the working days among the seven days starting at
          // VisualStartTime.
          for (int i = 0; i < 7; i++)
          {
            if (this.CalendarHelper.Info.IsWorkingDay(day))
            {
              _visibleDates.Insert(_visibleDates.Count, day);
            }
            day += TimeSpan.FromDays(1);
          }
          return;
        }
        DateTime visualEnd = VisualEndTime;
        TimeSpan oneDay = TimeSpan.FromDays(1);
        DateTime current = VisualStartTime.Date;
        // One midnight per day while before VisualEndTime. Example: a Monday 00:00 start with a
        // 7-day span lists Monday through Sunday.
        while (current < visualEnd)
        {
          _visibleDates.Insert(_visibleDates.Count, current);
          current += oneDay;
        }
        return;
      }
      // Derives the view from the edited dates. first, last, count and span, the day distance from
      // first to last inclusive, describe the selection, and count is less than span when there
      // are gaps.
      if (_visibleDatesChanged)
      {
        List<DateTime> dates = new List<DateTime>();
        dates.AddRange(_visibleDates);
        BeforeViewChangeEventArgs args = new BeforeViewChangeEventArgs();
        DateTime first = dates[0];
        DateTime last = dates[dates.Count - 1];
        int count = dates.Count;
        int span = last.Subtract(first).Days + 1;
        DayOfWeek weekStart = this.CalendarHelper.WeekStart;
        DateTime minDate = this.CalendarHelper.FirstDate;
        DateTime minWeekStart = DateTimeUtils.GetFirstWeekDate(minDate, weekStart);
        DateTime maxDate = this.CalendarHelper.LastDate;
        bool wholeWeeks = false;
        if (ViewStyleSelector != null)
        {
          args.Style = ViewStyleSelector.SelectStyle(this, this);
          // A style selector decides the style; the range counts as whole weeks only if it starts
          // on the week start and spans a multiple of seven days.
          wholeWeeks = dates[0].DayOfWeek == weekStart && span % 7 == 0;
        }
        else if (span <= 7 && Style == TimeLineStyle)
        {
          // TimeLine keeps short selections, but trailing dates are dropped until the date count
          // fits the capped span.
          TimeSpan timeSpan = UpdateVisualTimeSpan(TimeSpan.FromDays(count));
          while (timeSpan.TotalDays < dates.Count)
          {
            dates.RemoveAt(dates.Count - 1);
          }
          last = dates[dates.Count - 1];
          count = dates.Count;
          args.Style = TimeLineStyle;
        }
        else if (first.DayOfWeek == weekStart && count == span && span % 7 == 0)
        {
          // Gap-free selections made of whole weeks become Week style for exactly seven days and
          // Month style for longer ranges.
          if (span == 7)
          {
            args.Style = WeekStyle;
          }
          else
          {
            args.Style = MonthStyle;
          }
          wholeWeeks = true;
        }
        else if (count >= 14)
        {
          args.Style = MonthStyle;
          // Selections of 14 or more dates are widened to whole weeks. Example: with Monday as
          // week start, Wednesday through the Thursday 16 days later moves first back two days.
          // That gives span 18, so last moves 3 days to Sunday and count becomes 21.
          first = DateTimeUtils.GetFirstWeekDate(first, weekStart);
          span = last.Subtract(first).Days + 1;
          int remainder = span % 7;
          if (remainder != 0)
          {
            last = last.AddDays(7 - remainder);
          }
          count = (last - first).Days + 1;
          wholeWeeks = true;
        }
        else
        {
          args.Style = OneDayStyle;
        }

        // A range past the calendar's last date is moved back. Whole weeks end on the last day of
        // the week holding that date, with count kept. Otherwise both ends shift back by the
        // overshoot.
        if (last > maxDate)
        {
          if (wholeWeeks)
          {
            last = DateTimeUtils.GetFirstWeekDate(maxDate.AddDays(7), weekStart).AddDays(-1);
            first = last.AddDays(-count + 1);
          }
          else
          {
            int backShift = (maxDate - last).Days;
            first = first.AddDays(backShift);
            last = last.AddDays(backShift);
          }
        }
        // A range before the first date moves up. Whole weeks start on the week holding that date
        // and keep their length only if it still ends before the last date. Otherwise only first
        // moves, which shortens the range.
        if (first < minDate)
        {
          if (wholeWeeks)
          {
            first = minWeekStart;
            DateTime newLast = first.AddDays(count - 1);
            if (newLast < maxDate)
            {
              last = newLast;
            }
          }
          else
          {
            first = minDate;
          }
        }
        // The range is kept at least one day long.
        if (first >= last)
        {
          last = first.AddDays(1);
        }

        // For whole weeks, the date list is regenerated as every day from first to last. Otherwise
        // the original dates are shifted by the same offset, which keeps any gaps, and those after
        // last are dropped.
        if (dates.Count != count || dates[0] != first || dates[count - 1] != last)
        {
          List<DateTime> newDates = new List<DateTime>();
          if (wholeWeeks)
          {
            for (; first <= last; first = first.AddDays(1))
            {
              newDates.Add(first);
            }
          }
          else
          {
            int offset = (first - dates[0]).Days;
            foreach (DateTime date in dates)
            {
              DateTime shifted = date.AddDays(offset);
              if (shifted <= last)
              {
                newDates.Add(shifted);
              }
            }
          }
          dates = newDates;
        }

        // Style and Dates are read back from args after the event, so handlers see the proposed
        // view. Setting Handled leaves the visible dates untouched.
        args.Dates = dates.ToArray();
        OnBeforeViewChange(args);
        if (args.Handled)
        {
          return;
        }
        _visibleDates.Clear();
        ChangeStyle(args.Style);
        foreach (DateTime date in args.Dates)
        {
          _visibleDates.Add(date);
        }
        // The visible range is rebuilt from the final dates: span = day after the last date −
        // first date.
        VisualStartTime = _visibleDates[0];
        VisualTimeSpan = _visibleDates[_visibleDates.Count - 1].AddDays(1) - VisualStartTime;
      }
    }

    /// <summary>
    /// Offers the appointment to every visible group and flags the cover panes of each group that
    /// accepted it. The total group receives it only if at least one visible group did.
    /// </summary>
    private bool AddAppointmentToIntervals(Appointment app)
    {
      bool added = false;
      foreach (SchedulerGroupItem group in _visibleGroupItems)
      {
        bool groupAdded = group.AddAppointmentToIntervals(app);
        if (groupAdded)
        {
          SetGroupPanesDirty(group.Owner);
        }
        added = groupAdded || added;
      }
      if (IsTotalGroupItemEnabled && added)
      {
        _totalGroup.AddAppointmentToIntervals(app);
      }
      return added;
    }

    /// <summary>
    /// Removes the appointment from the total group unconditionally, then from each visible group,
    /// flagging the panes of groups that held it.
    /// </summary>
    private bool RemoveAppointmentFromIntervals(Appointment app)
    {
      bool removed = false;
      _totalGroup.RemoveAppointmentFromIntervals(app);
      foreach (SchedulerGroupItem group in _visibleGroupItems)
      {
        bool groupRemoved = group.RemoveAppointmentFromIntervals(app);
        if (groupRemoved)
        {
          SetGroupPanesDirty(group.Owner);
        }
        removed = groupRemoved || removed;
      }
      return removed;
    }

    /// <summary>
    /// The add is written on the left of || so it runs even when the removal already reported a
    /// change.
    /// </summary>
    private bool RefreshAppointmentInIntervals(Appointment app)
    {
      bool changed = RemoveAppointmentFromIntervals(app);
      changed = AddAppointmentToIntervals(app) || changed;
      return changed;
    }

    /// <summary>
    /// Copies the storage's bolded dates into the local collection inside one update batch.
    /// </summary>
    private void Days_BoldedDatesChanged(object sender, EventArgs e)
    {
      _boldedDates.BeginUpdate();
      _boldedDates.Clear();
      List<DateTime> dates = _dataStorage.Days._boldedDates.Items;
      int count = dates.Count;
      for (int i = 0; i < count; i++)
      {
        _boldedDates.Add(dates[i]);
      }
      _boldedDates.EndUpdate();
    }
    #endregion

    #region cover panes
    /// <summary>
    /// Records that cover panes need a redraw. It requests an arrange pass only when forced and no
    /// batch or rebuild is running.
    /// </summary>
    private void CoverPanesDirty(bool forceLayoutProcess)
    {
      _coverPanesNeedRedraw = true;
      if (forceLayoutProcess && !_isUpdating && !_rebuildingIntervals)
      {
        InvalidateArrange();
      }
    }

    /// <summary>
    /// Flags only the panes whose Owner is the given group owner.
    /// </summary>
    private void SetGroupPanesDirty(object owner)
    {
      foreach (ICoverElementsPane pane in _coverPanes)
      {
        if (pane.Owner == owner)
        {
          pane.IsDirty = true;
        }
      }
    }

    private void SetAllPanesDirty()
    {
      foreach (ICoverElementsPane pane in _coverPanes)
      {
        pane.IsDirty = true;
      }
    }
    #endregion

    #region HasVisibleAppointments
    /// <summary>
    /// Skipped while initializing, updating or rebuilding. A visible bolded date makes the
    /// scheduler-level flag true. Each appointment on such a date sets the flag on the groups it
    /// belongs to under _groupBy.
    /// </summary>
    private void UpdateHasVisibleAppointments()
    {
      if (!IsInitialized || _isUpdating || _rebuildingIntervals)
      {
        return;
      }
      DayCollection days = _dataStorage.Days;
      List<DateTime> boldedDates = days._boldedDates.Items;
      int count = _visibleDates.Count;
      bool hasAppointments = false;
      List<SchedulerGroupItem> groups = new List<SchedulerGroupItem>(_visibleGroupItems);
      for (int i = 0; i < count; i++)
      {
        DateTime date = _visibleDates[i];
        if (boldedDates.Contains(date))
        {
          hasAppointments = true;
          List<Appointment> appointments = days[date].Appointments;
          foreach (Appointment app in appointments)
          {
            for (int j = groups.Count - 1; j >= 0; j--)
            {
              SchedulerGroupItem group = groups[j];
              if (app.IsGroupMember(group.Owner, _groupBy))
              {
                group.SetValue(SchedulerGroupItem.HasVisibleAppointmentsProperty, true);
                // Matched groups leave the pending list, so each group is set at most once; the
                // groups still pending afterwards are set to false.
                groups.RemoveAt(j);
              }
            }
          }
        }
      }
      foreach (SchedulerGroupItem rest in groups)
      {
        rest.SetValue(SchedulerGroupItem.HasVisibleAppointmentsProperty, false);
      }
      SetValue(HasVisibleAppointmentsProperty, hasAppointments);
    }
    #endregion //HasVisibleAppointments

    #region storage
    /// <summary>
    /// Calls DetachFromStorage and then subscribes to the storage's reminder, appointment,
    /// bolded-date and collection events. The same synchronization handler serves all seven
    /// storages listed below.
    /// </summary>
    private void AttachToStorage()
    {
      DetachFromStorage();
      _dataStorage.Reminders.ReminderAdd += Reminders_ReminderAdd;
      _dataStorage.Reminders.ReminderFire += Reminders_ReminderFire;
      _dataStorage.Reminders.ReminderChange += Reminders_ReminderChange;
      _dataStorage.Reminders.ReminderSnooze += Reminders_ReminderSnooze;
      _dataStorage.Reminders.ReminderRemove += Reminders_ReminderRemove;
      _appCollection.AppointmentAdded += Appointments_AppointmentAdded;
      _appCollection.AppointmentChanged += Appointments_AppointmentChanged;
      _appCollection.AppointmentRemoved += Appointments_AppointmentRemoved;
      _appCollection.AppointmentCustomAction += new CancelAppointmentEventHandler(Appointments_AppointmentCustomAction);
      _appCollection.AppointmentRecurrenceStateChanged += Appointments_AppointmentRecurrenceStateChanged;
      _dataStorage.Days.BoldedDatesChanged += Days_BoldedDatesChanged;
      ((INotifyCollectionChanged)_dataStorage.CategoryStorage.Categories).CollectionChanged += Categories_CollectionChanged;
      ((INotifyCollectionChanged)_dataStorage.ContactStorage.Contacts).CollectionChanged += Contacts_CollectionChanged;
      ((INotifyCollectionChanged)_dataStorage.OwnerStorage.Contacts).CollectionChanged += Owners_CollectionChanged;
      ((INotifyCollectionChanged)_dataStorage.ResourceStorage.Resources).CollectionChanged += Resources_CollectionChanged;
      _dataStorage.AppointmentStorage.DataSourceItemSynchronized += new DataSourceItemSynchronizedEventHandler(DataSourceItemSynchronized_EH);
      _dataStorage.CategoryStorage.DataSourceItemSynchronized += new DataSourceItemSynchronizedEventHandler(DataSourceItemSynchronized_EH);
      _dataStorage.ContactStorage.DataSourceItemSynchronized += new DataSourceItemSynchronizedEventHandler(DataSourceItemSynchronized_EH);
      _dataStorage.OwnerStorage.DataSourceItemSynchronized += new DataSourceItemSynchronizedEventHandler(DataSourceItemSynchronized_EH);
      _dataStorage.LabelStorage.DataSourceItemSynchronized += new DataSourceItemSynchronizedEventHandler(DataSourceItemSynchronized_EH);
      _dataStorage.ResourceStorage.DataSourceItemSynchronized += new DataSourceItemSynchronizedEventHandler(DataSourceItemSynchronized_EH);
      _dataStorage.StatusStorage.DataSourceItemSynchronized += new DataSourceItemSynchronizedEventHandler(DataSourceItemSynchronized_EH);
    }
    #endregion

  }
  #endregion

}
