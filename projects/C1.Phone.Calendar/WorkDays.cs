using System;
using System.Collections.Generic;

namespace C1.Phone.Calendar
{
    /// <summary>
    /// The days of the week that are work days (the others are shown as weekend days).
    /// </summary>
    public class WorkDays : List<DayOfWeek>
    {
        /// <summary>
        /// Monday to Friday.
        /// </summary>
        public WorkDays()
            : base(new[] { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday })
        {
        }
    }
}
