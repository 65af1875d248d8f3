using System;
using System.Windows.Controls;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Defines an interval between two <see cref="System.DateTime"/> values.
    /// </summary>
    public class DateTimeInterval
    {
        #region ctors
        /// <summary>
        /// Create a new instance of the DateTimeInterval object.
        /// </summary>
        /// <param name="start">Start date for the interval.</param>
        /// <param name="end">End date for the interval.</param>
        public DateTimeInterval(DateTime start, DateTime end)
        {
            // No ordering is enforced here; End may be set before Start.
            _start  = start;
            _end    = end;
        }
        #endregion


        #region object model

        /// <summary>
        /// Gets or sets start date for the interval.
        /// </summary>
        public DateTime Start
        {
            get { return _start; }
            set { _start = value; }
        }
        /// <summary>
        /// Gets or sets end date for the interval.
        /// </summary>
        public DateTime End
        {
            get { return _end; }
            set { _end = value; }
        }
        /// <summary>
        /// Gets a value indicating whether a current instance represents the whole number of days.
        /// </summary>
        public bool IsFullDay
        {
            // True only when End is strictly after Start and both fall exactly on midnight, so 1
            // Jan 00:00 to 3 Jan 00:00 counts as two full days; an empty interval with Start equal
            // to End does not.
            get { return _end > _start && _start == _start.Date && _end == _end.Date; }
        }
        #endregion

        #region fields
        private DateTime _start;
        private DateTime _end;
        #endregion
    }
}
