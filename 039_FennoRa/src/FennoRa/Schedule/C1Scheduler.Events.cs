using System;

namespace FennoRa.Schedule
{
    // the delegates that the scheduler's events with explicit add and remove accessors keep
    public partial class C1Scheduler
    {
        private EventHandler<AppointmentActionEventArgs> an;
        private EventHandler<AppointmentActionEventArgs> ao;
        private EventHandler<ReminderActionEventArgs> ap;
        private EventHandler<ReminderActionEventArgs> aq;
        private EventHandler<ReminderActionEventArgs> ar;
        private EventHandler<ReminderActionEventArgs> at;
        private EventHandler<ReminderActionEventArgs> au;
        private EventHandler<DateTimePropertyChangeEventArgs> av;
        private EventHandler<DateTimePropertyChangeEventArgs> aw;
        private EventHandler<DateTimePropertyChangeEventArgs> ax;
        private EventHandler<PropertyChangeEventArgsBase> ay;
    }
}
