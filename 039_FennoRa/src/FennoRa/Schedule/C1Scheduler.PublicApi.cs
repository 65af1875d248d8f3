using System;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using C1.C1Schedule;
using C1.Util.Localization;
using FennoRa.DateTimeEditors;

namespace FennoRa.Schedule
{
	#region C1Scheduler
	public partial class C1Scheduler : Control, ICoverPaneHost, IDisposable
	{
		#region Public properties/fields

		[Obsolete("Use corresponding property of the SchedulerGroupItem class.")]
		[Browsable(false)]
		public VisualIntervalCollection VisualIntervalGroups
		{
			get { return _visibleGroupItems[0].VisualIntervalGroups; }
		}

		/// <summary>
		/// Gets the collection view of the visual intervals of the first visible group item.
		/// </summary>
		[Obsolete("Use corresponding property of the SchedulerGroupItem class.")]
		[Browsable(false)]
		public PagedCollectionView VisualIntervalsView
		{
			get { return _visibleGroupItems[0].VisualIntervalsView; }
		}

		/// <summary>
		/// Gets or sets the start of the selected interval.
		/// </summary>
		[Browsable(false)]
		public DateTime SelectedDateTime
		{
			get { return (DateTime)GetValue(SelectedDateTimeProperty); }
			set { SetValue(SelectedDateTimeProperty, value); }
		}

		/// <summary>
		/// Gets the current selected interval.
		/// </summary>
		[Browsable(false)]
		public DateTimeInterval SelectedDateTimeInterval
		{
			get { return (DateTimeInterval)GetValue(SelectedDateTimeIntervalProperty); }
		}

		/// <summary>
		/// Gets or sets selected appointment interval.
		/// </summary>
		[Browsable(false)]
		public IntervalAppointment SelectedIntervalAppointment
		{
			get { return (IntervalAppointment)GetValue(SelectedIntervalAppointmentProperty); }
			set { SetValue(SelectedIntervalAppointmentProperty, value); }
		}

		/// <summary>
		/// Gets or sets selected appointment.
		/// </summary>
		[Browsable(false)]
		public Appointment SelectedAppointment
		{
			get { return (Appointment)GetValue(SelectedAppointmentProperty); }
			set { SetValue(SelectedAppointmentProperty, value); }
		}

		/// <summary>
		/// Gets or sets the start of the visual interval.
		/// </summary>
		[Browsable(false)]
		public DateTime VisualStartTime
		{
			get { return (DateTime)GetValue(VisualStartTimeProperty); }
			set { SetValue(VisualStartTimeProperty, value); }
		}

		/// <summary>
		/// Gets the list of currently visible dates.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Scheduler.VisibleDates", "Gets the list of currently visible dates.")]
		[Browsable(false)]
		public DateList VisibleDates
		{
			get { return (DateList)GetValue(VisibleDatesProperty); }
		}

		/// <summary>
		/// Gets or sets the visual time span.
		/// </summary>
		[Browsable(false)]
		public TimeSpan VisualTimeSpan
		{
			get { return (TimeSpan)GetValue(VisualTimeSpanProperty); }
			set { SetValue(VisualTimeSpanProperty, value); }
		}

		/// <summary>
		/// Gets the end of the visual interval.
		/// </summary>
		[Browsable(false)]
		public DateTime VisualEndTime
		{
			get { return (DateTime)GetValue(VisualEndTimeProperty); }
		}

		/// <summary>
		/// Gets or sets the scale of VisualIntervals.
		/// </summary>
		[Browsable(false)]
		public TimeSpan VisualIntervalScale
		{
			get { return (TimeSpan)GetValue(VisualIntervalScaleProperty); }
			set { SetValue(VisualIntervalScaleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the overall period of time that can be represented by the control.
		/// </summary>
		[C1Category("Calendar")]
		[C1Description("C1Scheduler.Start", "Defines a beginning of an overall period of time that can be represented by the control.")]
		[TypeConverter(typeof(DateTimeTypeConverter))]
		public DateTime Start
		{
			get { return (DateTime)GetValue(StartProperty); }
			set { SetValue(StartProperty, value); }
		}

		/// <summary>
		/// Indicates whether the <see cref="Start"/> property should be persisted.
		/// </summary>
		/// <returns><b>True</b> if the property has been set, otherwise <b>false</b>.</returns>
		protected internal bool ShouldSerializeStart()
		{
			return ReadLocalValue(StartProperty) != DependencyProperty.UnsetValue;
		}

		/// <summary>
		/// Gets or sets the overall period of time that can be represented by the control.
		/// </summary>
		[C1Category("Calendar")]
		[C1Description("C1Scheduler.End", "Defines an end of an overall period of time that can be represented by the control.")]
		[TypeConverter(typeof(DateTimeTypeConverter))]
		public DateTime End
		{
			get { return (DateTime)GetValue(EndProperty); }
			set { SetValue(EndProperty, value); }
		}

		/// <summary>
		/// Indicates whether the <see cref="End"/> property should be persisted.
		/// </summary>
		/// <returns><b>True</b> if the property has been set, otherwise <b>false</b>.</returns>
		protected internal bool ShouldSerializeEnd()
		{
			return ReadLocalValue(EndProperty) != DependencyProperty.UnsetValue;
		}

		/// <summary>
		/// Gets or sets scheduler group description.
		/// </summary>
		[Browsable(false)]
		public IntervalGroupDescriptionCollection VisualIntervalGroupDescriptions
		{
			get { return (IntervalGroupDescriptionCollection)GetValue(VisualIntervalGroupDescriptionsProperty); }
			set { SetValue(VisualIntervalGroupDescriptionsProperty, value); }
		}

		/// <summary>
		/// Gets or sets the largest time difference.
		/// </summary>
		[Browsable(false)]
		public TimeSpan LargeStartTimeChange
		{
			get { return (TimeSpan)GetValue(LargeStartTimeChangeProperty); }
			set { SetValue(LargeStartTimeChangeProperty, value); }
		}

		/// <summary>
		/// Gets or sets the smallest time difference.
		/// </summary>
		[Browsable(false)]
		public TimeSpan SmallStartTimeChange
		{
			get { return (TimeSpan)GetValue(SmallStartTimeChangeProperty); }
			set { SetValue(SmallStartTimeChangeProperty, value); }
		}

		/// <summary>
		/// Gets if there are any appointments in the visual interval
		/// </summary>
		[Browsable(false)]
		public bool HasVisibleAppointments
		{
			get { return (bool)GetValue(HasVisibleAppointmentsProperty); }
		}

		/// <summary>
		/// Gets the list of bolded dates.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1Scheduler.BoldedDates", "Gets the list of bolded dates.")]
		[Browsable(false)]
		public DateList BoldedDates
		{
			get { return (DateList)GetValue(BoldedDatesProperty); }
		}

		/// <summary>
		/// Gets or sets the selected visual interval.
		/// </summary>
		[Browsable(false)]
		public VisualInterval SelectedVisualInterval
		{
			get { return (VisualInterval)GetValue(SelectedVisualIntervalProperty); }
			set { SetValue(SelectedVisualIntervalProperty, value); }
		}

		#endregion Public properties/fields

		#region Method extentions

		/// <summary>
		/// Decrements visual range's start time by smallest time change.
		/// </summary>
		public void DecrementStartTimeSmall()
		{
			ShiftStartTime(-SmallStartTimeChange);
		}

		/// <summary>
		/// Decrements visual range's start time by largest time change.
		/// </summary>
		public void DecrementStartTimeLarge()
		{
			// When no local large change has been set, a large step moves by one whole visible
			// span, so the view pages without overlap or gap.
			if (ReadLocalValue(LargeStartTimeChangeProperty) == DependencyProperty.UnsetValue)
				ShiftStartTime(-VisualTimeSpan);
			else
				ShiftStartTime(-LargeStartTimeChange);
		}

		/// <summary>
		/// Increments visual range's start time by smallest time change.
		/// </summary>
		public void IncrementStartTimeSmall()
		{
			ShiftStartTime(SmallStartTimeChange);
		}

		/// <summary>
		/// Increments visual range's start time by largest time change.
		/// </summary>
		public void IncrementStartTimeLarge()
		{
			// Same rule as the decrement: an unset large change means one full visible span.
			if (ReadLocalValue(LargeStartTimeChangeProperty) == DependencyProperty.UnsetValue)
				ShiftStartTime(VisualTimeSpan);
			else
				ShiftStartTime(LargeStartTimeChange);
		}

		/// <summary>
		/// Sets the visual interval start time based on control <see cref="C1Scheduler.Start">Start</see> and
		/// <see cref="C1Scheduler.End">End</see> properties and entered coefficient.
		/// </summary>
		/// <param name="coefficient">Coefficient that represents realtive value of distance from the control
		/// <see cref="C1Scheduler.Start">Start</see> property to the visual start time between control
		/// <see cref="C1Scheduler.Start">Start</see> and <see cref="C1Scheduler.End">End</see>.</param>
		public void SetRelativeStartTime(double coefficient)
		{
			// An inverted Start..End range gives no meaningful position, so nothing is shifted.
			if (Start > End)
				return;

			// correct value of the coefficient to the range
			if (coefficient < 0)
				coefficient = 0;
			else if (coefficient > 1)
				coefficient = 1;

			// calculate the time value based on the value of the coefficient
			DateTime newConstPoint = Start.AddTicks((long)((End - Start).Ticks * coefficient));

			// shift visual interval to the total closest VisualIntervalDuration point
			// that lies in the interval between result time from previous step and current visual interval start time
			TimeSpan sc = SmallStartTimeChange;
			// The new start moves only by whole multiples of the small time change, so the visual
			// start keeps its alignment to that grid.
			TimeSpan tsDiff = newConstPoint - VisualStartTime;
			// Integer division truncates toward zero, so a negative remainder would land after the
			// target; stepping one more back keeps the new start at or before it. Example: a
			// 45-minute step back with a 30-minute small change gives -1, then -2, a 60-minute
			// shift.
			long i = (long)(tsDiff.Ticks / sc.Ticks);
			if (i < 0 && tsDiff.Ticks % sc.Ticks != 0)
				i--;
			VisualStartTime = VisualStartTime.AddTicks(i * sc.Ticks);
		}

		///<overloads>
		///The method will open the appointment dialog.
		///</overloads>
		/// <summary>
		/// The method will open the appointment dialog.
		/// </summary>
		/// <param name="appointment">An appointment to edit.</param>
		public void EditAppointmentDialog(Appointment appointment)
		{
			var ea = new AppointmentActionEventArgs(appointment);
			OnUserEditingAppointment(ea);
			if (ea.Handled)
				return;
			// Occurrences of a recurring series first ask whether to edit the occurrence or the
			// series; nothing happens if no dialog can be shown.
			if (appointment.ParentRecurrence == null)
			{
				EditAppointmentInternal(appointment);
			}
			else
			{
				if (CanShowDialog() && CanShowAppointment())
				{
					ShowRecChoiceDialog(appointment, false);
				}
			}
		}

		private void EditSilentAppointmentDialog(Appointment appointment)
		{
			var ea = new AppointmentActionEventArgs(appointment);
			OnUserEditingAppointment(ea);
			if (ea.Handled)
				return;
			EditAppointmentInternal(appointment);
		}

		/// <summary>
		/// The method will open the appointment dialog.
		/// </summary>
		/// <param name="forInterval">Visual interval to select the date and time and group for a new appointment.</param>
		public void NewAppointmentDialog(VisualInterval forInterval)
		{
			NewAppointmentDialog(forInterval.StartTime, forInterval.EndTime, forInterval.Owner);
		}

		/// <summary>
		/// Creates a new appointment for in-place editing.
		/// </summary>
		/// <param name="forInterval">Visual interval to select the date and time and group for a new appointment.</param>
		internal void NewInplaceAppointment(VisualInterval forInterval)
		{
			if (IsInPlaceEditingDisabled)
				return;
			DateTime start = forInterval.StartTime;
			DateTime end = forInterval.EndTime;
			// An existing selection takes precedence over the clicked interval for the new
			// appointment's times.
			if (SelectedDateTimeInterval != null)
			{
				start = SelectedDateTimeInterval.Start;
				end = SelectedDateTimeInterval.End;
			}
			var appointment = new Appointment();
			appointment.ReminderSet = Settings.SetReminder;
			appointment.ReminderTimeBeforeStart = Settings.ReminderTimeBeforeStart;
			appointment.Start = start;
			appointment.End = end;
			// A range that starts and ends at midnight and covers at least one day becomes an
			// all-day appointment.
			if (start == start.Date && end == end.Date && end > start)
			{
				appointment.AllDayEvent = true;
			}
			appointment.ParentCollection = _appCollection;
			appointment.SetOwner(forInterval.Owner, null, _groupBy);
			InitializeAppointmentByPane(appointment);
			AddingAppointmentEventArgs ae = new AddingAppointmentEventArgs(appointment);
			OnUserAddingAppointment(ae);
			if (ae.Handled)
				return;
			// A handler may replace the appointment or set it to null to cancel adding it.
			appointment = ae.Appointment;
			if (appointment == null)
				return;
			_appCollection.Add(appointment);
			SelectedAppointment = appointment;
			// The new appointment receives focus later so in-place editing can start on it.
			_needFocusSelectedAppointment = true;
		}


		/// <overloads>
		/// The method opens new appoinment dialog.
		/// </overloads>
		/// <summary>
		/// The method opens new appoinment dialog.
		/// </summary>
		public void NewAppointmentDialog()
		{
			DateTime start = (SelectedDateTimeInterval != null) ? SelectedDateTimeInterval.Start : DateTime.Now;
			DateTime end = (SelectedDateTimeInterval != null) ? SelectedDateTimeInterval.End : start.Add(VisualIntervalScale);
			NewAppointmentDialog(start, end, (SelectedGroupItem != null) ? SelectedGroupItem.Owner : null);
		}

		/// <summary>
		/// The method opens new appoinment dialog.
		/// </summary>
		/// <param name="start">Appointment start.</param>
		/// <param name="end">Appointment end</param>
		/// <param name="allDayEvent">Specifies if start and end are to be ignored and allDayEvent flag will define duration.</param>
		public void NewAppointmentDialog(DateTime start, DateTime end, bool? allDayEvent)
		{
			NewAppointmentDialog(start, end, allDayEvent, (SelectedGroupItem != null) ? SelectedGroupItem.Owner : null);
		}

		/// <summary>
		/// The method opens new appoinment dialog.
		/// </summary>
		/// <param name="start">Appointment start.</param>
		/// <param name="end">Appointment end</param>
		/// <param name="allDayEvent">Specifies if start and end are to be ignored and allDayEvent flag will define duration.</param>
		/// <param name="groupOwner">Appointment group owner.</param>
		public void NewAppointmentDialog(DateTime start, DateTime end, bool? allDayEvent, BaseObject groupOwner)
		{
			var appointment = new Appointment();
			appointment.ReminderSet = Settings.SetReminder;
			appointment.ReminderTimeBeforeStart = Settings.ReminderTimeBeforeStart;
			appointment.Start = start;
			appointment.End = end;
			if (allDayEvent != null && allDayEvent == true)
			{
				appointment.AllDayEvent = true;
			}
			appointment.ParentCollection = _appCollection;
			appointment.SetOwner(groupOwner, null, _groupBy);
			InitializeAppointmentByPane(appointment);
			AddingAppointmentEventArgs ae = new AddingAppointmentEventArgs(appointment);
			OnUserAddingAppointment(ae);
			if (ae.Handled)
				return;
			appointment = ae.Appointment;
			if (appointment == null)
				return;
			// The parent collection is set again because the handler may have supplied a different
			// appointment object.
			appointment.ParentCollection = _appCollection;
			EditAppointmentInternal(appointment);
		}

		/// <summary>
		/// Initializes the appointment by the scheduler pane that contains the focused element.
		/// </summary>
		/// <param name="appointment">An appointment to initialize.</param>
		private void InitializeAppointmentByPane(Appointment appointment)
		{
			FrameworkElement fe = Keyboard.FocusedElement as FrameworkElement;
			if (fe != null)
			{
				VisualInterval vi = fe.DataContext as VisualInterval;
				// Only when the focused cell starts at the appointment's start is its pane used to
				// initialize the appointment; the first pane whose canvas contains the cell wins.
				if (vi != null && vi.StartTime == appointment.Start)
				{
					foreach (ICoverElementsPane pane in _coverPanes)
					{
						AppointmentsCoverPane appointmentsPane = pane as AppointmentsCoverPane;
						Canvas cnv = appointmentsPane.ElementsCanvas;
						try
						{
							GeneralTransform gt = fe.TransformToVisual(cnv);
							// A point just inside the cell's top-left corner is checked against
							// each pane's canvas bounds.
							Point pt = gt.Transform(new Point(2, 2));
							if (pt.X < 0 || pt.X > cnv.ActualWidth || pt.Y < 0 || pt.Y > cnv.ActualHeight)
								continue;
							appointmentsPane.InitializeAppointment(appointment);
							return;
						}
						catch { } // can be exception if there are no any transformations
					}
				}
			}
		}

		/// <summary>
		/// The method opens new appoinment dialog.
		/// </summary>
		/// <param name="start">Appointment start.</param>
		/// <param name="end">Appointment end</param>
		public void NewAppointmentDialog(DateTime start, DateTime end)
		{
			NewAppointmentDialog(start, end, (SelectedGroupItem != null) ? SelectedGroupItem.Owner : null);
		}

		/// <summary>
		/// The method opens new appoinment dialog.
		/// </summary>
		/// <param name="start">Appointment start.</param>
		/// <param name="end">Appointment end.</param>
		/// <param name="groupOwner">Appointment group owner.</param>
		public void NewAppointmentDialog(DateTime start, DateTime end, BaseObject groupOwner)
		{
			// if the range only fills a whole number of days and spans at least a whole day, it's an all-day appointment
			if (start == start.Date && end == end.Date && end > start)
				NewAppointmentDialog(start, end, true, groupOwner);
			else
				NewAppointmentDialog(start, end, false, groupOwner);
		}

		/// <summary>
		/// The method will delete current selected appointment.
		/// </summary>
		public void DeleteAppointment()
		{
			Appointment app = SelectedAppointment;
			if (app != null)
			{
				DeleteAppointment(app);
			}
		}

		/// <summary>
		/// Deletes appointment passed in the parameters.
		/// </summary>
		/// <param name="appointment">An appointment pending to delete.</param>
		public void DeleteAppointment(Appointment appointment)
		{
			if (appointment != null)
			{
				var ea = new AppointmentActionEventArgs(appointment);
				OnUserDeletingAppointment(ea);
				if (ea.Handled)
					return;
				// A recurring occurrence is not deleted directly; the user chooses between
				// occurrence and series.
				if (appointment.ParentRecurrence == null)
				{
					appointment.Delete();
					CloseAppointmentForms(appointment);
				}
				else
				{
					if (CanShowDialog())
					{
						ShowRecChoiceDialog(appointment, true);
					}
				}
			}
		}

		/// <summary>
		/// Returns true if navigating to the previous appointment is available.
		/// </summary>
		/// <returns>Is navigaton to the previous allowed.</returns>
		public bool NavigateToPreviousAppointment()
		{
			return NavigateToAppointment(null, true, null);
		}

		/// <summary>
		/// Returns true if navigating to the previous appointment is available.
		/// </summary>
		/// <returns>Is navigaton to the previous allowed.</returns>
		/// <param name="owner">Filter by group owner.</param>
		public bool NavigateToPreviousAppointment(BaseObject owner)
		{
			return NavigateToAppointment(owner, true, null);
		}

		/// <summary>
		/// Returns true if navigating to the next appointment is available.
		/// </summary>
		/// <returns>Is navigaton to the next allowed.</returns>
		public bool NavigateToNextAppointment()
		{
			return NavigateToAppointment(null, false, null);
		}

		/// <summary>
		/// Returns true if navigating to the next appointment is available.
		/// </summary>
		/// <returns>Is navigaton to the next allowed.</returns>
		/// <param name="owner">Filter by group owner.</param>
		public bool NavigateToNextAppointment(BaseObject owner)
		{
			return NavigateToAppointment(owner, false, null);
		}

		/// <summary>
		/// Returns true if navigating to the appointment is available.
		/// </summary>
		/// <param name="previous">Indicates whether the direction is previous.</param>
		/// <param name="startTime">Indicates the point from. Next to <see cref="C1Scheduler.SelectedDateTime">SelectedDateTime</see> if null.</param>
		/// <returns>Is navigaton to the next allowed.</returns>
		public bool NavigateToAppointment(bool previous, DateTime? startTime)
		{
			return NavigateToAppointment(null, previous, startTime);
		}

		/// <summary>
		/// Returns true if navigating to the appointment is available.
		/// </summary>
		/// <param name="owner">Filter by group owner.</param>
		/// <param name="previous">Indicates whether the direction is previous.</param>
		/// <param name="startTime">Indicates the point from. Next to <see cref="C1Scheduler.SelectedDateTime">SelectedDateTime</see> if null.</param>
		/// <returns>Is navigaton to the next allowed.</returns>
		public bool NavigateToAppointment(BaseObject owner, bool previous, DateTime? startTime)
		{
			// Without an owner and with the empty group item hidden, appointments of every group
			// qualify; otherwise the owner's group item is selected first and only its members
			// match.
			bool ignoreOwner = owner == null && !ShowEmptyGroupItem;
			if (!ignoreOwner)
				_groupItems[owner].IsSelected = true;
			DateTime dt = startTime.HasValue ? startTime.Value : SelectedDateTime;
			TimeSpan syncStep = TimeSpan.FromDays(30);
			TimeSpan maxStep = TimeSpan.FromDays(400);
			DateTime from = dt, date = from;
			DayCollection days = DataStorage.Days;
			C1.C1Schedule.DateList bolded = days._boldedDates;
			if (previous)
			{
				// The search walks back in 30-day windows for at most 400 days, loading each
				// window's data before its bolded dates are read, so appointments outside the
				// loaded range are still found.
				for (DateTime to = from - syncStep; to >= dt - maxStep; to -= syncStep)
				{
					// A window's data is only requested when its boundary day is not already in
					// the day collection.
					if (!days.Contains(to))
						_appCollection.RefreshData(to, to + syncStep);
					// Each inner pass moves one bolded date further back; a date with no matching
					// appointment becomes the new starting point for the next lookup.
					while (date >= to)
					{
						date = bolded.GetPreviousDate(from);
						// MinValue means no earlier bolded date exists; from then on date stays
						// below to, which ends the inner loop.
						if (date != DateTime.MinValue)
						{
							var apps = days[date].Appointments;
							foreach (Appointment app in apps)
							{
								if (ignoreOwner || app.IsGroupMember(owner, _groupBy))
								{
									// The update is only opened and closed here when no outer
									// update is in progress, so a caller's BeginUpdate/EndUpdate
									// pair is not ended early.
									bool isUpdating = !_isUpdating;
									if (isUpdating)
										BeginUpdate();
									SelectedDateTime = app.Start;
									if (isUpdating)
										EndUpdate();
									return true;
								}
							}
						}
						from = date;
					}
				}
			}
			else
			{
				// Forward search mirrors the backward one: 30-day windows up to 400 days ahead of
				// the start point.
				for (DateTime to = from + syncStep; to < dt + maxStep; to += syncStep)
				{
					if (!days.Contains(to))
						_appCollection.RefreshData(to - syncStep, to);
					while (date < to)
					{
						date = bolded.GetNextDate(from);
						// MaxValue means no later bolded date exists, which ends the inner loop
						// for this window.
						if (date != DateTime.MaxValue)
						{
							var apps = days[date].Appointments;
							foreach (Appointment app in apps)
							{
								if (ignoreOwner || app.IsGroupMember(owner, _groupBy))
								{
									bool isUpdating = !_isUpdating;
									if (isUpdating)
										BeginUpdate();
									SelectedDateTime = app.Start;
									if (isUpdating)
										EndUpdate();
									return true;
								}
							}
						}
						from = date;
					}
				}
			}
			// No matching appointment within the 400-day range in that direction.
			return false;
		}

		internal static void ScrollIntoView(ScrollViewer sv, FrameworkElement elem, bool forceTopLeft)
		{
			// The element's position is mapped into scroll content coordinates by adding the
			// current offsets.
			Point windowsCoordinate = elem.TransformToVisual(sv).Transform(new Point(sv.HorizontalOffset, sv.VerticalOffset));
			Rect rect = new Rect(windowsCoordinate, new Point(windowsCoordinate.X + elem.ActualWidth, windowsCoordinate.Y + elem.ActualHeight));
			ScrollIntoView(sv, rect, forceTopLeft);
		}

		internal static void ScrollIntoView(ScrollViewer sv, Rect r, bool forceTopLeft)
		{
			// Scrolls the minimum needed to show the rectangle, or aligns its top-left edge when
			// forced or when it starts before the viewport.
			if (sv.HorizontalOffset > r.Left || forceTopLeft)
				sv.ScrollToHorizontalOffset(r.Left);
			else if (sv.HorizontalOffset < r.Right - sv.ViewportWidth)
				sv.ScrollToHorizontalOffset(r.Right - sv.ViewportWidth);
			if (sv.VerticalOffset > r.Top || forceTopLeft)
				sv.ScrollToVerticalOffset(r.Top);
			else if (sv.VerticalOffset < r.Bottom - sv.ViewportHeight)
				sv.ScrollToVerticalOffset(r.Bottom - sv.ViewportHeight);
		}

		/// <summary>
		/// Brings time into view to the region where it is displayed.
		/// </summary>
		/// <param name="time">Time to bring maximum close to the zero coordinate.</param>
		/// <param name="forceTopLeft">Brings the visual interval region with a specific time to the left top corner if the value is set to true.</param>
		public void BringTimeIntoView(DateTime time, bool forceTopLeft)
		{
			FrameworkElement vip = FindUIForTime(time);
			if (vip != null)
			{
				ScrollViewer sv = (ScrollViewer)VTreeHelper.GetParentOfType(vip, typeof(ScrollViewer), this);
				// Scroll viewers with both bars collapsed cannot scroll, so the search moves up to
				// the next enclosing scroll viewer.
				while (sv != null)
				{
					if (sv.ComputedVerticalScrollBarVisibility == Visibility.Collapsed && sv.ComputedHorizontalScrollBarVisibility == Visibility.Collapsed)
					{
						sv = (ScrollViewer)VTreeHelper.GetParentOfType(sv, typeof(ScrollViewer), this);
						continue;
					}
					ScrollIntoView(sv, vip, forceTopLeft);
					return;
				}
			}
		}

		/// <summary>
		/// Finds UI (VisualIntervalPresenter) that corresponds to the specified time.
		/// </summary>
		/// <param name="time">Time to find.</param>
		/// <returns>Instance of VisualIntervalPresenter class.</returns>
		public FrameworkElement FindUIForTime(DateTime time)
		{
			#region Select cover pane element
			// For scales shorter than a day, the all-day event pane is skipped so the time slot
			// cell is found instead.
			bool allDayEventsSelected = VisualIntervalScale.TotalDays < 1.0d;
			for (int cp = 0; cp < _coverPanes.Count; cp++)
			{
				ICoverElementsPane coverPane = _coverPanes[cp];
				if (allDayEventsSelected && AppointmentFilterEnum.Event == AppointmentsCoverPane.GetAppointmentFilter((FrameworkElement)coverPane))
					continue;
				List<FrameworkElement> elems = coverPane.HostElementsList;
				for (int i = 0; i < elems.Count; i++)
				{
					VisualInterval vi = elems[i].DataContext as VisualInterval;
					if (vi != null && vi.StartTime <= time && time < vi.EndTime)
					{
						FrameworkElement ret = elems[i];
						// The enclosing presenter is returned when present so the whole interval
						// cell is scrolled into view.
						DependencyObject presenter = VTreeHelper.GetParentOfType(ret, typeof(VisualIntervalPresenter));
						if (presenter != null)
							return presenter as FrameworkElement;
						return ret;
					}
				}
			}
			#endregion Select cover pane element
			return null;
		}

		/// <summary>
		/// Gets corresponding date time of the current point.
		/// </summary>
		/// <param name="scheduler">Current scheduler.</param>
		/// <param name="location">Current mouse location.</param>
		/// <returns>Corresponding nullable date time value</returns>
		public static DateTime? GetDateTimeAtPoint(C1Scheduler scheduler, Point location)
		{
			// The first interval presenter under the point supplies the time; null when the point
			// is over no interval.
			IEnumerable<UIElement> list = scheduler.HitTest(location);
			foreach (UIElement uie in list)
			{
				if (uie is VisualIntervalPresenter)
					return ((VisualIntervalPresenter)uie).Interval.StartTime;
			}
			return null;
		}


		/// <summary>
		/// 	<para>Switches the scheduler into new style.</para>
		/// 	<para>
		/// 		Style could be passed as following:
		/// 		<list type="bullet">
		/// 			<item><description>a style itself;</description></item>
		/// 			<item><description>a style name;</description></item>
		/// 			<item><description>a style resource key.</description></item>
		/// 		</list>
		/// 	</para>
		/// 	<para>
		/// 		Style name could be one of the following:
		/// 		<list type="bullet">
		/// 			<item><description>OneDayStyle</description></item>
		/// 			<item><description>WeekStyle</description></item>
		/// 			<item><description>WorkingWeekStyle</description></item>
		/// 			<item><description>MonthStyle</description></item>
		/// 			<item><description>TimeLineStyle</description></item>
		/// 		</list>
		/// 	</para>
		/// </summary>
		/// <param name="styleOrKey">The style to set.</param>
		public void ChangeStyle(object styleOrKey)
		{
			ChangeStyle(styleOrKey, SelectedDateTime);
		}

		internal void ChangeStyle(object styleOrKey, DateTime newSelectedDateTime)
		{
			if (styleOrKey == null)
				return;
			Style style = styleOrKey as Style;
			if (style == null)
			{
				// A string argument is matched against the built-in style names; any other
				// argument is then used as a theme resource key.
				string s = styleOrKey as string;
				switch (s)
				{
					case "OneDayStyle":
						style = OneDayStyle;
						break;
					case "WeekStyle":
						style = WeekStyle;
						break;
					case "WorkingWeekStyle":
						style = WorkingWeekStyle;
						break;
					case "MonthStyle":
						style = MonthStyle;
						break;
					case "TimeLineStyle":
						style = TimeLineStyle;
						break;
				}
			}
			if (style == null)
				style = schedulerResources.TryFindThemeResource(styleOrKey) as Style;

			// Exit if component not Loaded.
			if (!IsLoaded)
			{
				Style = style;
				return;
			}
			bool raiseEvents = Style != style;
			bool isUpdating = !_isUpdating;
			if (isUpdating)
				BeginUpdate();
			_startChangeStyle = true;
			TimeSpan? oldInterval = null,
					  newVisualTimeSpan = null;
			DateTime? newStartTime = null;
			// A locally set scale is remembered so that a sub-day scale survives the switch when
			// the new style also uses one.
			if (ReadLocalValue(VisualIntervalScaleProperty) != DependencyProperty.UnsetValue)
				oldInterval = VisualIntervalScale;
			if (style == TimeLineStyle)
			{
				if (Style != TimeLineStyle)
				{
					// Switching into the timeline from a day-or-longer scale shows one day
					// starting at midnight of the selected date; otherwise the current span and
					// start are kept.
					if (VisualIntervalScale.Days >= 1)
					{
						newVisualTimeSpan = TimeSpan.FromDays(1);
						newStartTime = newSelectedDateTime.Date;
					}
				}
				if (newVisualTimeSpan == null)
				{
					newVisualTimeSpan = VisualTimeSpan;
					newStartTime = VisualStartTime;
				}
			}
			// These values are cleared before the style is applied so the new style's setters take
			// effect.
			ClearValue(VisualIntervalScaleProperty);
			ClearValue(VisualTimeSpanProperty);
			ClearValue(LargeStartTimeChangeProperty);
			Style = style;
			ClearValue(VisualStartTimeProperty);
			SelectedDateTime = newSelectedDateTime;
			if (oldInterval != null && oldInterval.Value.TotalDays < 1d)
			{
				if (VisualIntervalScale.TotalDays < 1d)
					VisualIntervalScale = oldInterval.Value;
			}

			if (newVisualTimeSpan != null)
			{
				TimeSpan ts = newVisualTimeSpan.Value;
				ts = UpdateVisualTimeSpan(newVisualTimeSpan.Value);
				VisualTimeSpan = ts;
				VisualStartTime = newStartTime.Value;
			}
			// StyleChanged is raised only when the style actually changed.
			if (raiseEvents)
				OnStyleChanged();
			_startChangeStyle = false;
			if (isUpdating)
				EndUpdate();
		}

		/// <summary>
		/// Begins the update of the scheduler and prevents changing the values of the VisualStartTime and SelectedDateTime properties .
		/// </summary>
		public void BeginUpdate()
		{
			_isUpdating = true;
			if (!_visibleDates.InUpdate)
				_visibleDates.BeginUpdate();
			// Visible dates are cleared and selections dropped until EndUpdate rebuilds the visual
			// intervals.
			_visibleDates.Clear();
			foreach (SchedulerGroupItem groupItem in _groupItems)
				groupItem.BeginUpdate();
			ClearValue(SelectedVisualIntervalProperty);
			ClearValue(SelectedIntervalAppointmentProperty);
			_visibleDatesChanged = false;
		}

		/// <summary>
		/// Ends the update of the scheduler and allows changing the values of the VisualStartTime and SelectedDateTime.
		/// </summary>
		public void EndUpdate()
		{
			_isUpdating = false;
			// The rebuild is told whether visible dates changed during the update.
			RebuildVisualIntervals(!_visibleDatesChanged);
			_visibleDatesChanged = false;
		}
		#endregion Method extentions

		#region Internal properties/fields

		internal void AddLogicalChildInternal(object child)
		{
		}

		/// <summary>
		/// Gets the collection of nested properties setters.
		/// </summary>
		[C1Category("Data")]
		[C1Description("C1Scheduler.DataStorage", "The C1ScheduleStorage object.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public NestedPropertySetterCollection NestedSetters
		{
			get { return _nestedSetters; }
		}

		#endregion Internal properties/fields
		private static void RegisterCommands()
		{
			CommandManager.RegisterClassCommandBinding(typeof(C1Scheduler), new CommandBinding(DecrementStartTimeSmallCommand, OnSimpleCommand));
			CommandManager.RegisterClassCommandBinding(typeof(C1Scheduler), new CommandBinding(DecrementStartTimeLargeCommand, OnSimpleCommand));
			CommandManager.RegisterClassCommandBinding(typeof(C1Scheduler), new CommandBinding(IncrementStartTimeSmallCommand, OnSimpleCommand));
			CommandManager.RegisterClassCommandBinding(typeof(C1Scheduler), new CommandBinding(IncrementStartTimeLargeCommand, OnSimpleCommand));
			CommandManager.RegisterClassCommandBinding(typeof(C1Scheduler), new CommandBinding(NavigateToPreviousAppointmentCommand, OnSimpleCommand));
			CommandManager.RegisterClassCommandBinding(typeof(C1Scheduler), new CommandBinding(NavigateToNextAppointmentCommand, OnSimpleCommand));
			CommandManager.RegisterClassCommandBinding(typeof(C1Scheduler), new CommandBinding(ImportCommand, OnSimpleCommand));
			CommandManager.RegisterClassCommandBinding(typeof(C1Scheduler), new CommandBinding(SetRelativeStartTimeCommand, OnCommand));
			CommandManager.RegisterClassCommandBinding(typeof(C1Scheduler), new CommandBinding(EditAppointmentDialogCommand, OnCommand));
			CommandManager.RegisterClassCommandBinding(typeof(C1Scheduler), new CommandBinding(DeleteAppointmentCommand, OnCommand));
			CommandManager.RegisterClassCommandBinding(typeof(C1Scheduler), new CommandBinding(EditRecurrenceDialogCommand, OnCommand));
			CommandManager.RegisterClassCommandBinding(typeof(C1Scheduler), new CommandBinding(NewAppointmentDialogCommand, OnCommand));
			CommandManager.RegisterClassCommandBinding(typeof(C1Scheduler), new CommandBinding(SelectFromListDialogCommand, OnCommand));
			CommandManager.RegisterClassCommandBinding(typeof(C1Scheduler), new CommandBinding(ExportCommand, OnCommand));
			CommandManager.RegisterClassCommandBinding(typeof(C1Scheduler), new CommandBinding(ChangeStyleCommand, OnChangeStyleCommand));
			CommandManager.RegisterClassCommandBinding(typeof(C1Scheduler), new CommandBinding(DismissCommand, OnReminderCommand));
			CommandManager.RegisterClassCommandBinding(typeof(C1Scheduler), new CommandBinding(SnoozeCommand, OnReminderCommand));
			CommandManager.RegisterClassCommandBinding(typeof(C1Scheduler), new CommandBinding(NavigateToPreviousGroupCommand, OnGroupCommand, OnCanExecutePreviousGroupCommand));
			CommandManager.RegisterClassCommandBinding(typeof(C1Scheduler), new CommandBinding(NavigateToNextGroupCommand, OnGroupCommand, OnCanExecuteNextGroupCommand));
			CommandManager.RegisterClassCommandBinding(typeof(C1Scheduler), new CommandBinding(HideGroupCommand, OnGroupCommand));
		}
	}
	#endregion C1Scheduler
}
