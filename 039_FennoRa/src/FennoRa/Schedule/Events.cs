using System;
using System.Windows;
using C1.C1Schedule;


namespace FennoRa.Schedule
{
    /// <summary>
    /// Provides data for the AppointmentAdded event.
    /// </summary>
    public class AppointmentActionEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Protected so that AddingAppointmentEventArgs can replace the appointment.
        /// </summary>
        [CLSCompliant(false)]
        protected C1.C1Schedule.Appointment _appointment;

        /// <summary>
        /// Initializes a new instance of the FennoRa.Schedule.AppointmentActionEventArgs class.
        /// </summary>
        /// <param name="appointment">A C1.C1Schedule.Appointment object that caused the event.</param>
        public AppointmentActionEventArgs(Appointment appointment)
        {
            this._appointment = appointment;
        }

        /// <summary>
        /// Gets the C1.C1Schedule.Appointment object that caused the event.
        /// </summary>
        public Appointment Appointment
        {
            get
            {
                return _appointment;
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the event was handled.
        /// </summary>
        public bool Handled
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Provides data for the <see cref="C1Scheduler.AppointmentAdding"/> event.
    /// </summary>
    public class AddingAppointmentEventArgs : AppointmentActionEventArgs
    {
        
        /// <summary>
        /// A handler can substitute the appointment through the setter. The base Appointment
        /// property reads the same field, so it sees the replacement too.
        /// </summary>
        public AddingAppointmentEventArgs(Appointment appointment) : base( appointment )
        {}
        
        /// <summary>
        /// Gets and sets the value of the <see cref="Appointment"/> property.
        /// </summary>
        public new Appointment Appointment
        {
            get { return _appointment; }
            set { _appointment = value; }
        }
    }

    /// <summary>
    /// Provides data for <i>ReminderAdded</i> and <i>ReminderRemoved</i> events.
    /// </summary>
    public class ReminderActionEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Fixed at construction.
        /// </summary>
        private readonly Reminder _reminder;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReminderActionEventArgs"/> class.
        /// </summary>
        public ReminderActionEventArgs(Reminder reminder)
        {
            _reminder = reminder;
        }

        /// <summary>
        /// Gets the <see cref="C1.C1Schedule.Reminder"/> object that have caused the event.
        /// </summary>
        public Reminder Reminder
        {
            get { return _reminder; }
        }

        /// <summary>
        /// Gets or sets whether the event has been handled.
        /// </summary>
        public bool Handled
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Defines a class that provides data for the PropertyChanged event.
    /// </summary>
    public class PropertyChangeEventArgsBase : RoutedEventArgs
    {
        private readonly DependencyProperty _property;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyChangeEventArgsBase"/> class.
        /// </summary>
        public PropertyChangeEventArgsBase( DependencyProperty property )
        {
            // Identifies which dependency property changed.
            _property = property;
        }

        /// <summary>
        /// Gets a dependency property.
        /// </summary>
        public DependencyProperty Property
        {
            get { return _property; }
        }
    }

    /// <summary>
    /// Defines a class that provides data for the DateTime PropertyChanged event.
    /// </summary>
    public class DateTimePropertyChangeEventArgs : PropertyChangeEventArgsBase
    {
        /// <summary>
        /// Old and new values are captured at construction and cannot be changed.
        /// </summary>
        private readonly DateTime _oldValue;
        private readonly DateTime _newValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimePropertyChangeEventArgs"/> class.
        /// </summary>
        public DateTimePropertyChangeEventArgs( DependencyProperty property, DateTime oldValue, DateTime newValue )
            : base( property )
        {
            _oldValue = oldValue;
            _newValue = newValue;
        }

        /// <summary>
        /// Gets the previous property value.
        /// </summary>
        public DateTime OldValue
        {
            get { return _oldValue; }
        }

        /// <summary>
        /// Gets the new property value.
        /// </summary>
        public DateTime NewValue
        {
            get { return _newValue; }
        }
    }

    /// <summary>
    /// Provides data for the <i>BeforeViewChanging</i> and <i>BeforeViewChange</i> events.
    /// </summary>
    public class BeforeViewChangeEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Style and Dates are settable so that handlers can change the scale and dates of the view
        /// about to be shown. The parameterless constructor leaves both null.
        /// </summary>
        private Style _style;
        private DateTime[] _dates;

        internal BeforeViewChangeEventArgs()
        {}

        internal BeforeViewChangeEventArgs(Style style, DateTime[] dates)
        {
            _style = style;
            // The caller's array is kept by reference, so later changes to its elements are seen
            // on both sides.
            _dates = dates;
        }

        /// <summary>
        /// Gets or sets a time scale <i>Style</i>.
        /// </summary>
        public Style Style
        {
            get { return _style; }
            set {_style = value;}
        }

        /// <summary>
        /// Gets or sets a time interval displayed in a view.
        /// </summary>
        public DateTime[] Dates
        {
            get { return _dates; }
            set {_dates = value;}
        }

        /// <summary>
        /// Gets or sets whether the event has been handled.
        /// </summary>
        public bool Handled
        {
            get;
            set;
        }
    }
}
