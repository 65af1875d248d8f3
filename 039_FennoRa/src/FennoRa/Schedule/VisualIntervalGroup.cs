using C1.C1Schedule;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;


namespace FennoRa.Schedule
{
    /// <summary>
    /// Defines a group header interval that can contain other nested intervals, possibly a header interval.
    /// </summary>
    /// <remarks>
    /// Depending on the grouping level, a group header interval can contain a collection of FennoRa.Schedule.VisualInterval objects or a collection of FennoRa.Schedule.VisualIntervalGroup objects.
    /// </remarks>
    public class VisualIntervalGroup : VisualInterval
    {
        #region fields

        /// <summary>
        /// A group interval holds child intervals rather than appointments, and appointment queries
        /// are forwarded to those children.
        /// </summary>
        private CollectionViewGroup _group;
        private readonly VisualIntervalCollection _visualIntervals = new VisualIntervalCollection();

        #endregion fields

        #region ctor

        /// <summary>
        /// Goes through the internal base constructor, so the group's own Appointments is null.
        /// </summary>
        internal VisualIntervalGroup(C1Scheduler scheduler, SchedulerGroupItem ownerGroup, DateTime startTime, TimeSpan timeScale, CollectionViewGroup group)
            : base(scheduler, ownerGroup, startTime, timeScale, true)
        {
            _group = group;
        }

        /// <summary>
        /// Gets multiple sets of two interlocked CollectionViewGroup objects that have multi-level grouping.
        /// </summary>
        public CollectionViewGroup Group
        {
            get { return _group; }
        }

        public override ReadOnlyObservableCollection<object> Items
        {
            get
            {
                // Reads from the CollectionViewGroup, which Dispose sets to null.
                return _group.Items;
            }
        }

        /// <summary>
        /// Gets FennoRa.Schedule.VisualIntervalGroup objects.
        /// </summary>
        public VisualIntervalCollection VisualIntervals
        {
            get { return _visualIntervals; }
        }

        #endregion fields

        #region Methods

        /// <summary>
        /// Only nested groups are disposed; plain child intervals are just removed from the
        /// collection. This override does not call base.Dispose, so it resets only IsSelected, the
        /// group and the scheduler.
        /// </summary>
        internal override void Dispose()
        {
            foreach ( var interval in _visualIntervals )
            {
                if ( interval is VisualIntervalGroup )
                {
                    interval.Dispose();
                }
            }
            _visualIntervals.Clear();
            ClearValue( IsSelectedProperty );
            _group = null;
            _scheduler = null;
            _isDisposed = true;
        }

        /// <summary>
        /// Every child shares one contextApps list, so an appointment is collected once across the
        /// whole group.
        /// </summary>
        internal override void CollectAppointments( AppointmentsCoverPane pane, AppointmentFilterEnum filter, ref System.Collections.Generic.List<Appointment> contextApps )
        {
            for ( int i = 0, count = _visualIntervals.Count; i < count; i++ )
            {
                _visualIntervals[ i ].CollectAppointments( pane, filter, ref contextApps );
            }
        }

        #endregion Methods
    }
}
