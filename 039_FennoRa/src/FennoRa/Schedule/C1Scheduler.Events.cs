/*
 * Declares private delegate fields in one part of the partial scheduler class, grouped by argument
 * type: appointment actions, reminder actions, date-time changes and the selected appointment.
 */
using System;

namespace FennoRa.Schedule
{
    // the delegates that the scheduler's events with explicit add and remove accessors keep
    public partial class C1Scheduler
    {
        /// <summary>
        /// Each field stays null until a handler is combined into it, so code invoking it has to
        /// check for null first.
        /// </summary>
        private EventHandler<AppointmentActionEventArgs> _appointmentRecurrenceStateChanged;
        private EventHandler<AppointmentActionEventArgs> _appointmentCustomAction;
        private EventHandler<ReminderActionEventArgs> _reminderFire;
        private EventHandler<ReminderActionEventArgs> _reminderAdded;
        private EventHandler<ReminderActionEventArgs> _reminderChanged;
        private EventHandler<ReminderActionEventArgs> _reminderSnoozed;
        private EventHandler<ReminderActionEventArgs> _reminderRemoved;
        /// <summary>
        /// These three share DateTimePropertyChangeEventArgs.
        /// </summary>
        private EventHandler<DateTimePropertyChangeEventArgs> _startChanged;
        private EventHandler<DateTimePropertyChangeEventArgs> _endChanged;
        private EventHandler<DateTimePropertyChangeEventArgs> _selectedDateTimeChanged;
        private EventHandler<PropertyChangeEventArgsBase> _selectedAppointmentChanged;
    }
}
