/*
 * Shows one appointment interval as a templated control. Setting IntervalAppointment runs Update,
 * which binds IsSelected two-way to the interval, hooks a weak listener on the appointment and
 * fills the read-only all-day, recurrence and label-brush properties; the listener keeps them
 * current afterwards. A click on an unselected appointment selects it through the scheduler. A
 * click on one that is already selected starts a 400 ms timer, and when the timer fires the
 * subject TextBox gets focus for in-place editing. A second click within 400 ms and 2 px cancels
 * that timer and opens the edit dialog instead. The tooltip only shows text while the wrap panel
 * reports its content as clipped.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using C1.C1Schedule;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Represents the presentation of an <see cref="IntervalAppointment"/>.
    /// </summary>
    [TemplatePart(Name = "PART_AppointmentWrapPanel", Type = typeof(AppointmentWrapPanel))]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Selected", GroupName = "SelectionStates")]
    [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    [TemplatePart(Name = "PART_Subject", Type = typeof(TextBox))]
    [TemplateVisualState(Name = "Unselected", GroupName = "SelectionStates")]
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    public class IntervalAppointmentPresenter : Control, IPropertyChangedListener
    {
        /// <summary>
        /// Identifies the <see cref="IsReadOnly"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(IntervalAppointmentPresenter),
                new PropertyMetadata(false, OnIsReadOnlyChanged));

        /// <summary>
        /// Identifies the <see cref="IntervalAppointment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IntervalAppointmentProperty =
            DependencyProperty.Register("IntervalAppointment", typeof(IntervalAppointment), typeof(IntervalAppointmentPresenter),
                new PropertyMetadata(null, OnIntervalAppointmentChanged));

        /// <summary>
        /// Identifies the <see cref="IsSelected"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(IntervalAppointmentPresenter),
                new PropertyMetadata(false, OnIsSelectedChanged));

        /// <summary>
        /// Identifies the <see cref="IsNotAllDayEvent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsNotAllDayEventProperty =
            DependencyProperty.Register("IsNotAllDayEvent", typeof(bool), typeof(IntervalAppointmentPresenter), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="ShowTimeBorderThickness"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowTimeBorderThicknessProperty =
            DependencyProperty.Register("ShowTimeBorderThickness", typeof(Thickness), typeof(IntervalAppointmentPresenter), new PropertyMetadata(new Thickness()));

        /// <summary>
        /// Private registration, so only UpdateLabelBrush sets it; templates read it through the
        /// LabelBrush getter. Until the first update it holds the transparent brush given in the
        /// metadata.
        /// </summary>
        private static readonly DependencyProperty LabelBrushProperty =
            DependencyProperty.Register("LabelBrush", typeof(Brush), typeof(IntervalAppointmentPresenter), new PropertyMetadata(new SolidColorBrush(Colors.Transparent)));

        /// <summary>
        /// Identifies the <see cref="IsOccurrence"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsOccurrenceProperty =
            DependencyProperty.Register("IsOccurrence", typeof(bool), typeof(IntervalAppointmentPresenter), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="IsException"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsExceptionProperty =
            DependencyProperty.Register("IsException", typeof(bool), typeof(IntervalAppointmentPresenter), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="TextWrapping"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(IntervalAppointmentPresenter), new PropertyMetadata(TextWrapping.Wrap));

        /// <summary>
        /// Holds the pending delayed start of in-place editing. It is null when nothing is pending:
        /// StartEditing creates it and StopTimer clears it.
        /// </summary>
        DispatcherTimer _timer;
        TextBox _box;
        AppointmentWrapPanel _wrapPanel;
        /// <summary>
        /// _lastPos and _lastTime record the last single click for double-click detection.
        /// _lastTime starts at DateTime.MinValue, so the first click can never count as the second
        /// half of a double click.
        /// </summary>
        Point _lastPos;
        DateTime _lastTime;
        /// <summary>
        /// The listener attached to the current Appointment, kept so Update can disconnect it when
        /// the interval appointment changes.
        /// </summary>
        private WeakPropertyChangedListener _propertyChangedListener;
        /// <summary>
        /// Created once and reused; its content is rebuilt each time it opens, in _tip_Opened.
        /// </summary>
        private ToolTip _tip;

        /// <summary>
        /// Creates a new instance of the <see cref="IntervalAppointmentPresenter"/> class.
        /// </summary>
        public IntervalAppointmentPresenter()
        {
            DefaultStyleKey = typeof(IntervalAppointmentPresenter);
            // This handler unsubscribes itself, so its setup runs only on the first load.
            Loaded += new RoutedEventHandler(IntervalAppointmentPresenter_Loaded);
            _tip = new ToolTip();
            _tip.Opened += new RoutedEventHandler(_tip_Opened);
            // Attaching the tooltip now makes it open on hover, but it stays empty until
            // _tip_Opened decides whether it has anything to show.
            ToolTipService.SetToolTip(this, _tip);
        }

        /// <summary>
        /// Gets or sets whether the <see cref="IntervalAppointment"/> cannot be edited.
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="IntervalAppointment"/>.
        /// </summary>
        public IntervalAppointment IntervalAppointment
        {
            get { return (IntervalAppointment)GetValue(IntervalAppointmentProperty); }
            set { SetValue(IntervalAppointmentProperty, value); }
        }

        /// <summary>
        /// Gets the <see cref="C1.C1Schedule.Appointment"/> represented by the <see cref="IntervalAppointment"/>.
        /// </summary>
        public Appointment Appointment
        {
            get
            {
                if (IntervalAppointment != null)
                {
                    return IntervalAppointment.Appointment;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets or sets whether the <see cref="IntervalAppointment"/> is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the border thickness to use when start or end time of the <see cref="IntervalAppointment"/> is shown.
        /// </summary>
        public Thickness ShowTimeBorderThickness
        {
            get { return (Thickness)GetValue(ShowTimeBorderThicknessProperty); }
            set { SetValue(ShowTimeBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating how the body text wraps.
        /// </summary>
        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        /// <summary>
        /// Gets whether the <see cref="IntervalAppointment"/> is not an all day event.
        /// </summary>
        public bool IsNotAllDayEvent
        {
            // Has no setter; Update and the AllDayEvent branch of the property-changed handler
            // keep it at the negation of Appointment.AllDayEvent.
            get { return (bool)GetValue(IsNotAllDayEventProperty); }
        }

        /// <summary>
        /// Gets whether the <see cref="IntervalAppointment"/> is an occurrence of a recurring <see cref="C1.C1Schedule.Appointment"/>.
        /// </summary>
        public bool IsOccurrence
        {
            // IsOccurrence and IsException are written only by UpdateRecurrenceProperties.
            get { return (bool)GetValue(IsOccurrenceProperty); }
        }

        /// <summary>
        /// Gets whether the <see cref="IntervalAppointment"/> contains exceptions.
        /// </summary>
        public bool IsException
        {
            get { return (bool)GetValue(IsExceptionProperty); }
        }

        /// <summary>
        /// Gets the <see cref="Brush"/> that corresponds to the <see cref="C1.C1Schedule.AppointmentLabel"/> represented by the <see cref="IntervalAppointment"/>.
        /// </summary>
        public Brush LabelBrush
        {
            get { return (Brush)GetValue(LabelBrushProperty); }
        }

        private TextBox Subject
        {
            // Looks up the part lazily and caches the first non-null result. Before the template
            // is applied, GetTemplateChild yields null, so the lookup is retried on the next
            // access.
            get { return _box ?? (_box = GetTemplateChild("PART_Subject") as TextBox); }
        }

        private AppointmentWrapPanel AppointmentWrapPanel
        {
            get { return _wrapPanel ?? (_wrapPanel = GetTemplateChild("PART_AppointmentWrapPanel") as AppointmentWrapPanel); }
        }

        /// <summary>
        /// Called on a click on an already selected appointment. Stopping any old timer first means
        /// at most one delayed edit is pending. No timer starts when the control is read-only, the
        /// part is missing, or the subject box already has focus.
        /// </summary>
        internal void StartEditing()
        {
            StopTimer();
            if (!IsReadOnly && Subject != null)
            {
                lock (Subject)
                {
                    if (!Subject.HasFocus())
                    {
                        _timer = new DispatcherTimer();
                        _timer.Tick += new EventHandler(OnTimeout);
                        // Same length as the double-click window in OnMouseLeftButtonDown. A
                        // second click within it stops this timer before OnTimeout runs, so a
                        // double click opens the dialog instead of entering edit mode.
                        _timer.Interval = TimeSpan.FromMilliseconds(400);
                        _timer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Deselecting also cancels a pending edit, so an appointment that lost selection never
        /// switches to in-place editing afterwards.
        /// </summary>
        private void ChangeVisualStateSelection()
        {
            if (IsSelected)
            {
                VisualStateHelper.GoToState(this, "Selected", false);
            }
            else
            {
                StopTimer();
                VisualStateHelper.GoToState(this, "Unselected", false);
            }
        }

        private void ChangeVisualStateFocus(bool focus)
        {
            if (focus)
            {
                VisualStateHelper.GoToState(this, "Focused", false);
            }
            else
            {
                VisualStateHelper.GoToState(this, "Unfocused", false);
            }
        }

        /// <summary>
        /// Mouse-over states use transitions (true), while selection and focus states switch
        /// immediately (false).
        /// </summary>
        private void ChangeVisualStateMouseOver(bool mouseOver)
        {
            if (mouseOver)
            {
                VisualStateHelper.GoToState(this, "MouseOver", true);
            }
            else
            {
                VisualStateHelper.GoToState(this, "Normal", true);
            }
        }

        /// <summary>
        /// Gets invoked whenever the mouse enters this <see cref="IntervalAppointmentPresenter"/>.
        /// </summary>
        /// <param name="e"><see cref="MouseEventArgs"/>.</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            ChangeVisualStateMouseOver(true);
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Gets invoked whenever the mouse leaves this <see cref="IntervalAppointmentPresenter"/>.
        /// </summary>
        /// <param name="e"><see cref="MouseEventArgs"/>.</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            ChangeVisualStateMouseOver(false);
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Shows the tooltip only when there is an appointment and the wrap panel reports clipped
        /// content; otherwise it is closed at once. Parts are joined with newlines only between
        /// non-empty pieces. For example, a timed appointment with a subject and no location gives
        /// the short time, a newline and the subject, while an all-day appointment with only a
        /// location gives just the location.
        /// </summary>
        void _tip_Opened(object sender, RoutedEventArgs e)
        {
            _tip.Content = null;
            var ap = Appointment;
            if (ap != null && AppointmentWrapPanel != null && AppointmentWrapPanel._clipped)
            {
                ToolTipService.SetPlacementTarget(this, IntervalAppointment.Interval.Scheduler);
                string text = "";
                if (!ap.AllDayEvent)
                    text += ap.Start.ToString("t", IntervalAppointment.Interval.Culture);
                if (!string.IsNullOrEmpty(ap.Subject))
                {
                    if (text.Length > 0) text += "\n";
                    text += ap.Subject;
                }
                if (!string.IsNullOrEmpty(ap.Location))
                {
                    if (text.Length > 0) text += "\n";
                    text += ap.Location;
                }
                _tip.Content = text;
            }
            else
                _tip.IsOpen = false;
        }

        /// <summary>
        /// Runs once, after the template's TextBoxes are in the visual tree. Read-only and
        /// selection state are applied again here because the property callbacks may have run
        /// before those parts existed.
        /// </summary>
        void IntervalAppointmentPresenter_Loaded(object sender, RoutedEventArgs e)
        {
            if (IntervalAppointment != null)
            {
                ToolTipService.SetPlacementTarget(this, IntervalAppointment.Interval.Scheduler);
            }
            Loaded -= new RoutedEventHandler(IntervalAppointmentPresenter_Loaded);
            SetIsReadonly(IsReadOnly);
            ChangeVisualStateSelection();
        }

        private static void OnIntervalAppointmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntervalAppointmentPresenter presenter = (IntervalAppointmentPresenter)d;
            // Rebuilds the binding, listener and derived properties for the new value; a null
            // value just clears the old state.
            presenter.Update();
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntervalAppointmentPresenter presenter = (IntervalAppointmentPresenter)d;
            presenter.ChangeVisualStateSelection();
        }

        /// <summary>
        /// Called by the weak listener for the appointment's property changes. Only AllDayEvent,
        /// Label and RecurrenceState are acted on; other names are ignored.
        /// </summary>
        void IPropertyChangedListener.OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "AllDayEvent")
            {
                SetValue(IsNotAllDayEventProperty, !Appointment.AllDayEvent);
            }
            if (args.PropertyName == "Label")
            {
                UpdateLabelBrush();
            }
            if (args.PropertyName == "RecurrenceState")
            {
                UpdateRecurrenceProperties();
            }
        }

        private void Update()
        {
            // Tears down the previous appointment's listener and clears the old selection binding
            // before any new one is set. ClearValue is only reached when a listener existed, which
            // is the case whenever a previous non-null IntervalAppointment was handled.
            if (_propertyChangedListener != null)
            {
                _propertyChangedListener.Disconnect();
                _propertyChangedListener = null;
                ClearValue(IsSelectedProperty);
            }

            if (IntervalAppointment != null)
            {
                // Two-way, so setting IsSelected on the presenter writes back to
                // IsSelectedAppointment and changes from the model move the presenter. Either
                // direction runs OnIsSelectedChanged and updates the visual state.
                Binding b = new Binding().From(IntervalAppointment, x => x.IsSelectedAppointment);
                b.Mode = BindingMode.TwoWay;
                SetBinding(IsSelectedProperty, b);

                _propertyChangedListener = WeakPropertyChangedListener.CreateIfNecessary(Appointment, this);
                // The initial values are set here; later changes arrive through the listener
                // connected just above.
                SetValue(IsNotAllDayEventProperty, !IntervalAppointment.Appointment.AllDayEvent);
                UpdateRecurrenceProperties();
                UpdateLabelBrush();
            }
        }

        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntervalAppointmentPresenter intervalAppointmentPresenter = (IntervalAppointmentPresenter)d;
            intervalAppointmentPresenter.SetIsReadonly(intervalAppointmentPresenter.IsReadOnly);
        }

        /// <summary>
        /// Walks the visual tree and sets the flag on every TextBox descendant. Before the template
        /// is applied it finds none, which is why the Loaded handler repeats the call.
        /// </summary>
        private void SetIsReadonly(bool value)
        {
            IList<DependencyObject> textBoxes = new List<DependencyObject>();
            VTreeHelper.GetChildrenOfType(this, typeof(TextBox), ref textBoxes);
            foreach (TextBox textBox in textBoxes)
            {
                textBox.IsReadOnly = value;
            }
        }

        private void UpdateLabelBrush()
        {
            // A label whose back color is white counts as no label. In that case the interval's
            // owner group background is used, or the scheduler background when there is no group.
            if (this.Appointment != null && this.Appointment.Label != null && this.Appointment.Label.Brush.BackColor != Colors.White)
            {
                SetValue(LabelBrushProperty, this.Appointment.Label.Brush.Brush);
            }
            else
            {
                if (this.IntervalAppointment.Interval.OwnerGroup != null)
                {
                    SetValue(LabelBrushProperty, this.IntervalAppointment.Interval.OwnerGroup.Background);
                }
                else
                {
                    SetValue(LabelBrushProperty, this.IntervalAppointment.Interval.Scheduler.Background);
                }
            }
        }

        private void UpdateRecurrenceProperties()
        {
            // Without an appointment the state counts as not recurring, which clears both flags.
            RecurrenceStateEnum recurrenceState = RecurrenceStateEnum.NotRecurring;
            if (Appointment != null)
            {
                recurrenceState = Appointment.RecurrenceState;
            }

            // Exception and Occurrence are mutually exclusive; any other recurrence state clears
            // both flags.
            switch (recurrenceState)
            {
                case RecurrenceStateEnum.Exception:
                    SetValue(IsExceptionProperty, true);
                    SetValue(IsOccurrenceProperty, false);
                    break;

                case RecurrenceStateEnum.Occurrence:
                    SetValue(IsExceptionProperty, false);
                    SetValue(IsOccurrenceProperty, true);
                    break;

                default:
                    SetValue(IsExceptionProperty, false);
                    SetValue(IsOccurrenceProperty, false);
                    break;
            }
        }

        /// <summary>
        /// Gets invoked whenever the left mouse button is pressed while the mouse pointer is over this <see cref="IntervalAppointmentPresenter"/>.
        /// </summary>
        /// <param name="e"><see cref="MouseButtonEventArgs"/>.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Focus moves to the presenter on every press, before selection and double-click
            // handling.
            Focus();

            if (IntervalAppointment != null)
            {
                C1Scheduler s = IntervalAppointment.Interval.Scheduler;
                // Compares appointments, not intervals, so clicking another interval of the
                // selected appointment counts as already selected and does not change
                // SelectedIntervalAppointment.
                var wasSelected = (Appointment == s.SelectedAppointment);
                if (!wasSelected)
                {
                    s.SelectedIntervalAppointment = IntervalAppointment;
                }

                DateTime now = DateTime.Now;
                Point pos = e.GetPosition(this);

                // check for double mouse click
                const int maxMilliseconds = 400;
                const int maxPxDiff = 2;
                double dx = _lastPos.X - pos.X;
                double dy = _lastPos.Y - pos.Y;
                // The squared distance is compared with 2 squared to avoid a square root. Example:
                // a press at (10,10) and then one at (11,11) 300 ms later gives dx = dy = -1, sum
                // 2 <= 4, so it is a double click; at (13,10) the sum is 9 > 4, so it is a new
                // single click.
                if (now.Subtract(_lastTime).TotalMilliseconds <= maxMilliseconds && dx * dx + dy * dy <= maxPxDiff * maxPxDiff)
                {
                    // it's a DBL-click

                    // cancel editing mode start
                    StopTimer();

                    // This branch does not update _lastTime or _lastPos.
                    s.EditAppointmentDialog(Appointment);
                }
                else
                {
                    // Only a click on an already selected appointment schedules editing; the first
                    // click just selects.
                    if (wasSelected)
                    {
                        // start editing appointment after some time
                        StartEditing();
                    }

                    // remember time stamp for double click verification
                    _lastTime = now;
                    _lastPos = pos;
                }
            }
        }

        /// <summary>
        /// Handles the <see cref="UIElement.KeyUp"/> event.
        /// </summary>
        /// <param name="e"><see cref="KeyEventArgs"/>.</param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            // Enter ends in-place editing: it cancels any pending timer and moves focus back to
            // the presenter. That takes focus from the subject box, and Subject_LostFocus then
            // restores its state.
            if (e.Key == Key.Enter && Subject != null)
            {
                lock (Subject)
                {
                    StopTimer();
                    Focus();
                }
            }
        }

        /// <summary>
        /// The timer is one-shot: it is stopped before anything else. The subject box is made
        /// visible if needed. LostFocus is hooked before Focus is requested so the end of editing
        /// is caught. If Focus fails, the hook is removed and visibility goes back to its template
        /// value by clearing the local value.
        /// </summary>
        void OnTimeout(object sender, EventArgs e)
        {
            StopTimer();
            if (Subject != null)
            {
                lock (Subject)
                {
                    if (!Subject.HasFocus())
                    {
                        if (Subject.Visibility != Visibility.Visible)
                            Subject.Visibility = Visibility.Visible;
                        Subject.LostFocus += new RoutedEventHandler(Subject_LostFocus);
                        bool b = Subject.Focus();
                        if (!b)
                        {
                            Subject.LostFocus -= new RoutedEventHandler(Subject_LostFocus);
                            Subject.ClearValue(VisibilityProperty);
                        }
                        else
                            ChangeVisualStateFocus(true);
                    }
                }
            }
        }

        /// <summary>
        /// Ends in-place editing: it unhooks itself, so it runs once per edit session, drops the
        /// local Visibility so the template value applies again, and shows the Unfocused state.
        /// </summary>
        void Subject_LostFocus(object sender, RoutedEventArgs e)
        {
            StopTimer();
            if (Subject != null)
            {
                lock (Subject)
                {
                    Subject.LostFocus -= new RoutedEventHandler(Subject_LostFocus);
                    Subject.ClearValue(VisibilityProperty);
                    ChangeVisualStateFocus(false);
                }
            }
        }

        /// <summary>
        /// Unhooks Tick before stopping so a stale timer cannot call OnTimeout; it does nothing
        /// when no timer is pending.
        /// </summary>
        private void StopTimer()
        {
            if (_timer != null)
            {
                _timer.Tick -= new EventHandler(OnTimeout);
                _timer.Stop();
                _timer = null;
            }
        }
    }
}
