/*
 * Represents one displayed time slot of the scheduler, the half-open span from a start time to
 * start plus a timescale, and tracks which appointments overlap it. Callers add, refresh or remove
 * appointments through the internal methods. Each accepted appointment, or the parent recurrence
 * of a recurrence exception, is watched through a property-changed listener. Every addition,
 * removal and reported change recomputes two status brushes exposed as dependency properties for
 * binding, and ClearAppointments and Dispose detach the listeners and reset those brushes.
 */
using C1.C1Schedule;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace FennoRa.Schedule
{
    /// <summary>
    /// Defines a calendar interval.
    /// </summary>
    public class VisualInterval : DependencyObject, INotifyPropertyChanged, IPropertyChangedListener
    {
        #region fields

        private readonly DateTime _start;
        private readonly DateTime _end;
        private readonly TimeSpan _timescale;
        private SchedulerGroupItem _ownerGroup;
        /// <summary>
        /// The end-time info objects are built from the scheduler's calendar helper on first read
        /// and then cached.
        /// </summary>
        private DateTimeInfo _endTimeInfo;
        private DateTime _inclusiveEndTime;
        private DateTimeInfo _inclusiveEndTimeInfo;
        /// <summary>
        /// This is the backing list of per-interval appointment wrappers. _appointments exposes it
        /// through the public collection type, and only the public constructor creates that
        /// wrapper.
        /// </summary>
        private readonly ObservableCollection<IntervalAppointment> _appointmentsInternal = new ObservableCollection<IntervalAppointment>();
        private readonly IntervalAppointmentCollection _appointments;
        [CLSCompliant(false)]
        protected internal C1Scheduler _scheduler;
        [CLSCompliant(false)]
        protected internal bool _isDisposed;
        /// <summary>
        /// A recurrence exception adds a listener on its parent recurrence, so one source can
        /// appear several times; UnsubscribeAppointmentEvents removes every listener whose source
        /// matches.
        /// </summary>
        private List<WeakPropertyChangedListener> _listeners;

        #endregion fields

        #region ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="VisualInterval"/> class.
        /// </summary>
        public VisualInterval(C1Scheduler scheduler, SchedulerGroupItem ownerGroup, DateTime startTime, TimeSpan timescale)
            : this(scheduler, ownerGroup, startTime, timescale, true)
        {
            _appointments = new IntervalAppointmentCollection(_appointmentsInternal);
        }

        /// <summary>
        /// Both scheduler and ownerGroup must be non-null, because the owner group's Owner is read
        /// and the scheduler's calendar helper builds StartTimeInfo here. The end is the start plus
        /// the timescale: 09:00 with 30 minutes gives 09:30.
        /// </summary>
        internal VisualInterval( C1Scheduler scheduler, SchedulerGroupItem ownerGroup, DateTime startTime, TimeSpan timescale, bool setBinding )
        {            
            _scheduler = scheduler;
            _ownerGroup = ownerGroup;
            Owner = ownerGroup.Owner;
            _start = startTime;
            _end = _start.Add( timescale );
            _timescale = timescale;
            _listeners = new List<WeakPropertyChangedListener>();

            // The start-time info is stored in a dependency property, which Dispose later clears.
            SetValue( StartTimeInfoProperty, new DateTimeInfo( _start, scheduler.CalendarHelper ) );
        }

        public SchedulerGroupItem OwnerGroup
        {
            get { return _ownerGroup; }
        }

        internal BaseObject Owner
        {
            get;
            private set;
        }

        public virtual ReadOnlyObservableCollection<object> Items
        {
            // A plain interval has no child items and returns null; VisualIntervalGroup overrides
            // this with its group's items.
            get { return null; }
        }

        /// <summary>
        /// Gets the scheduler control that contains the interval.
        /// </summary>
        public C1Scheduler Scheduler
        {
            get { return _scheduler; }
        }

        /// <summary>
        /// Gets the start time of the interval.
        /// </summary>
        public DateTime StartTime
        {
            get { return _start; }
        }

        /// <summary>
        /// Gets the timescale of the interval.
        /// </summary>
        public TimeSpan TimeScale
        {
            get { return _timescale; }
        }

        /// <summary>
        /// Gets a value indicating the end time of the interval.
        /// </summary>
        public DateTime EndTime
        {
            get { return _end; }
        }

        /// <summary>
        /// Gets a value representing the inclusive end time of the interval.
        /// </summary>
        public DateTime InclusiveEndTime
        {
            get
            {
                if (_inclusiveEndTimeInfo == null)
                {
                    // This is the last tick inside the interval, so an interval ending 09:30 has
                    // 09:29:59.9999999 as its inclusive end. DateTime.MinValue is kept as is,
                    // because subtracting a tick from it would throw.
                    _inclusiveEndTime = _end != DateTime.MinValue ? _end - TimeSpan.FromTicks( 1 ) : _end;
                }
                return _inclusiveEndTime;
            }
        }

        /// <summary>
        /// Gets the current culture that applies to this instance of the FennoRa.Schedule.VisualInterval class.
        /// </summary>
        public CultureInfo Culture
        {
            get
            {
                if ( _scheduler == null )
                {
                    // Without a scheduler, as after Dispose, the current thread culture is used.
                    return CultureInfo.CurrentCulture;
                }
                else
                {
                    return _scheduler.CalendarHelper.Culture;
                }
            }
        }

        private static readonly DependencyProperty StartTimeInfoProperty =
          DependencyProperty.Register( "StartTimeInfo", typeof( DateTimeInfo ), typeof( VisualInterval ), new PropertyMetadata( null ) );

        /// <summary>
        /// Gets a FennoRa.DateTimeInfo object associated with the start time of
        /// the interval.
        /// </summary>
        public DateTimeInfo StartTimeInfo
        {
            get
            {
                return (DateTimeInfo)GetValue( StartTimeInfoProperty );
            }
        }

        /// <summary>
        /// Gets a FennoRa.DateTimeInfo object associated with the end time of
        /// the interval.
        /// </summary>
        public DateTimeInfo EndTimeInfo
        {
            get
            {
                // The scheduler must be set on the first read; later reads return the cached
                // object.
                return _endTimeInfo ?? ( _endTimeInfo = new DateTimeInfo( _end, _scheduler.CalendarHelper ) );
            }
        }

        /// <summary>
        /// Gets a FennoRa.DateTimeInfo object associated with the inclusive end time of the interval.
        /// </summary>
        public DateTimeInfo InclusiveEndTimeInfo
        {
            get
            {
                return _inclusiveEndTimeInfo ?? ( _inclusiveEndTimeInfo = new DateTimeInfo( InclusiveEndTime, _scheduler.CalendarHelper ) );
            }
        }

        public static readonly DependencyProperty IsSelectedProperty =
          DependencyProperty.Register( "IsSelected", typeof( bool ), typeof( VisualInterval ), new PropertyMetadata( false ) );

        /// <summary>
        /// Gets or sets a value indicating whether this interval is selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return (bool)GetValue( IsSelectedProperty );
            }
            set
            {
                SetValue( IsSelectedProperty, value );
            }
        }

        /// <summary>
        /// Gets an index of current interval in VisualIntervals collection.
        /// Returns -1 if wasn't found.
        /// </summary>
        public int Index
        {
            get
            {
                if ( _scheduler != null )
                {
                    // The scheduler check also covers a disposed interval, since Dispose nulls
                    // both the scheduler and the owner group. IndexOf is a linear scan of the
                    // owner's intervals.
                    return _ownerGroup.VisualIntervals.IndexOf( this );
                }

                return -1;
            }
        }

        /// <summary>
        /// Gets a collection of FennoRa.Schedule.IntervalAppointment objects. Provides access to all appointments visible in this interval.
        /// </summary>
        public IntervalAppointmentCollection Appointments
        {
            get { return _appointments; }
        }

        private static readonly DependencyProperty StatusBrushProperty =
          DependencyProperty.Register( "StatusBrush", typeof( Brush ), typeof( VisualInterval ), new PropertyMetadata( new SolidColorBrush( Colors.Transparent ) ) );

        /// <summary>
        /// Gets a Brush for a Status of the very first Appointment, belongs to this interval and didn't have a Free Status. 
        /// </summary>
        public Brush StatusBrush
        {
            get
            {
                return (Brush)GetValue( StatusBrushProperty );
            }
        }

        private static readonly DependencyProperty TotalStatusBrushProperty =
          DependencyProperty.Register( "TotalStatusBrush", typeof( Brush ), typeof( VisualInterval ), new PropertyMetadata( new SolidColorBrush( Colors.Transparent ) ) );

        /// <summary>
        /// Gets a Brush for a most significant Status from all Appointments, belongs to this interval and didn't have a Free Status.
        /// </summary>
        public Brush TotalStatusBrush
        {
            get
            {
                return (Brush)GetValue( TotalStatusBrushProperty );
            }
        }

        internal bool HasAppointments
        {
            get
            {
                return _appointmentsInternal.Count > 0;
            }
        }

        /// <summary>
        /// Determines whether this interval contains a specified time.
        /// </summary>
        /// <param name="time">A time.</param>
        /// <returns>true if this interval contains a specified time; otherwise false.</returns>
        public bool ContainsTime( System.DateTime time )
        {
            // The span is half-open: StartTime counts as inside and EndTime does not, so adjacent
            // slots never both contain the same time.
            return time >= _start && time < EndTime;
        }
        #endregion ctor

        #region Methods

        internal bool AddAppointment( Appointment appointment )
        {
            // For an appointment already held, the result is true unless it is an all-day event,
            // and nothing is added or subscribed again.
            if ( _appointments.Contains( appointment ) )
            {
                return !appointment.AllDayEvent;
            }

            if ( appointment.RecurrenceState == RecurrenceStateEnum.Removed )
            {
                return false;
            }

            // This is the overlap test against [start, end). With a 09:00–09:30 interval, an
            // 08:00–09:00 appointment is rejected because it ends at the start, a zero-length
            // appointment at 09:00 is accepted, and one starting at 09:30 is rejected.
            if ( ( appointment.Duration.Ticks > 0 && appointment.End <= _start )
                || appointment.End < _start
                || appointment.Start >= _end )
            {
                return false;
            }

            // A recurrence exception is watched through its parent recurrence rather than itself,
            // and RemoveAppointment unsubscribes the same way.
            if ( appointment.RecurrenceState == RecurrenceStateEnum.Exception )
            {
                SubscribeAppointmentEvents( appointment.ParentRecurrence );
            }
            else
            {
                SubscribeAppointmentEvents( appointment );
            }

            _appointmentsInternal.Add( new IntervalAppointment( this, appointment ) );
            // Every successful addition recomputes both status brushes.
            RefreshBrush();

            return true;
        }

        internal bool RemoveAppointment( Appointment appointment )
        {
            bool result = false;

            // The loop walks backwards so that RemoveAt does not shift entries that are still to
            // be visited.
            for ( int i = _appointmentsInternal.Count - 1; i >= 0; i-- )
            {
                var app = _appointmentsInternal[ i ].Appointment;
                // This removes entries for the appointment itself and for occurrences whose parent
                // recurrence is the given appointment. It also removes any occurrence whose parent
                // recurrence reports it is no longer in its collection, even when that occurrence
                // is unrelated to the argument.
                if ( app == appointment || app.ParentRecurrence == appointment || ( app.ParentRecurrence != null && !app.ParentRecurrence._inCollection ) )
                {
                    if ( app.RecurrenceState == RecurrenceStateEnum.Exception )
                    {
                        UnsubscribeAppointmentEvents( app.ParentRecurrence );
                    }
                    else
                    {
                        UnsubscribeAppointmentEvents( app );
                    }
                    _appointmentsInternal.RemoveAt( i );
                    result = true;
                }
            }
            // The brushes are recomputed even when nothing was removed.
            RefreshBrush();
            return result;
        }

        /// <summary>
        /// This decides between removal and addition with the same tests AddAppointment uses. An
        /// appointment moved out of the interval is dropped, one moved in is added, and one still
        /// inside reaches AddAppointment's already-held branch.
        /// </summary>
        internal bool RefreshAppointment( Appointment appointment )
        {
            if ( appointment.RecurrenceState == RecurrenceStateEnum.Removed )
            {
                return RemoveAppointment( appointment );
            }

            if ( ( appointment.Duration.Ticks > 0 && appointment.End <= _start )
                || appointment.End < _start
                || appointment.Start >= _end )
            {
                return RemoveAppointment( appointment );
            }

            return AddAppointment( appointment );
        }

        internal void ClearAppointments()
        {
            // Listeners are disconnected before the list is emptied, so the appointments stop
            // notifying this interval.
            foreach (WeakPropertyChangedListener l in _listeners)
            {
                l.Disconnect();
            }
            _listeners.Clear();
            _appointmentsInternal.Clear();
            // Clearing the values restores the transparent default brushes.
            ClearStatusBrush();
            ClearTotalStatusBrush();
        }

        internal virtual void CollectAppointments( AppointmentsCoverPane pane, AppointmentFilterEnum filter, ref List<Appointment> contextApps )
        {
            int appsCount = _appointmentsInternal.Count;
            for ( int i = 0; i < appsCount; i++ )
            {
                Appointment app = _appointmentsInternal[ i ].Appointment;
                // This skips appointments already gathered and those the pane's filter rejects. An
                // appointment spanning several sibling intervals is therefore added once, since
                // contextApps is shared across calls and only grows here.
                if ( !contextApps.Contains( app ) && pane.IsPaneAppointment( app, filter ) )
                {
                    contextApps.Add( app );
                }
            }
        }

        internal virtual void Dispose()
        {
            // Dispose releases appointments and listeners and resets the brushes before dropping
            // its references. Afterwards Index returns -1 and Culture falls back to the current
            // culture.
            ClearAppointments();
            ClearValue( IsSelectedProperty );
            ClearValue( StartTimeInfoProperty );
            _ownerGroup = null;
            _scheduler = null;
            _isDisposed = true;
        }

        private void RefreshBrush()
        {
            int appsCount = _appointmentsInternal.Count;
            // Among non-Free statuses, fastestMatchStatus ends as the one the scheduler's Compare
            // ranks highest among all-day or multi-day appointments, and it feeds StatusBrush.
            // topMatchStatus is the highest among all appointments and feeds TotalStatusBrush.
            Status fastestMatchStatus = null;
            Status topMatchStatus = null;
            for ( int i = 0; i < appsCount; i++ )
            {
                Appointment app = _appointmentsInternal[ i ].Appointment;
                Status appointmentStatus = app.BusyStatus;
                // Appointments without a status, or with a Free status, never affect either brush.
                if (appointmentStatus != null && appointmentStatus.StatusType != StatusTypeEnum.Free )
                {
                    if (_scheduler.Compare( appointmentStatus, topMatchStatus ) > 0 )
                    {
                        topMatchStatus = appointmentStatus;
                    }
                    if ( app.IsAllDayOrMultiDay && _scheduler.Compare( appointmentStatus, fastestMatchStatus ) > 0 )
                    {
                        fastestMatchStatus = appointmentStatus;
                    }
                }
            }

            // When nothing qualifies, clearing the value brings back the transparent default
            // instead of leaving the previous brush.
            if ( fastestMatchStatus != null )
            {
                SetStatusBrush( fastestMatchStatus.Brush.Brush );
            }
            else
            {
                ClearStatusBrush();
            }

            if ( topMatchStatus != null )
            {
                SetTotalStatusBrush( topMatchStatus.Brush.Brush );
            }
            else
            {
                ClearTotalStatusBrush();
            }
        }

        private void ClearStatusBrush()
        {
            ClearValue( StatusBrushProperty );
        }

        private void ClearTotalStatusBrush()
        {
            ClearValue( TotalStatusBrushProperty );
        }

        private void SetStatusBrush( Brush brush )
        {
            SetValue( StatusBrushProperty, brush );
        }

        private void SetTotalStatusBrush( Brush brush )
        {
            SetValue( TotalStatusBrushProperty, brush );
        }

        private void SubscribeAppointmentEvents( Appointment app )
        {
            // This adds a listener for the appointment's property changes, which arrive at
            // OnPropertyChanged below.
            _listeners.Add(WeakPropertyChangedListener.CreateIfNecessary(app, this));
        }

        private void UnsubscribeAppointmentEvents( Appointment app )
        {
            for ( int i = _listeners.Count - 1; i >= 0; i-- )
            {
                // Every matching listener is removed, because several exceptions of one recurrence
                // can each have added a listener for the parent.
                if ( _listeners[ i ].Source == app )
                {
                    _listeners[ i ].Disconnect();
                    _listeners.RemoveAt( i );
                }
            }
        }
        #endregion Methods

        #region implement INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        void IPropertyChangedListener.OnPropertyChanged( object sender, PropertyChangedEventArgs args )
        {
            // Any property change of a watched appointment, whichever property it is, recomputes
            // both brushes.
            RefreshBrush();
        }

        #endregion implement INotifyPropertyChanged
    }
}
