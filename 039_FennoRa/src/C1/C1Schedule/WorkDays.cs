using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace C1.C1Schedule
{
	/// <summary>
	/// Represents a collection of working days with corresponding methods.
	/// </summary>
	public class WorkDays : List<DayOfWeek>
	{
		/// <summary>
		/// The calendar to notify. It is null for instances made with the public constructor until
		/// they are assigned to CalendarInfo.WorkDays.
		/// </summary>
		internal CalendarInfo info;
		internal WorkDays(CalendarInfo info)
		{
			this.info = info;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WorkDays"/> class.
		/// </summary>
		public WorkDays()
		{
		}

        /// <summary>
        /// Adds a range of days.
        /// </summary>
        /// <param name="items">List of working days.</param>
        public void AddRange(DayOfWeek[] items)
		{
			// Replaces the contents instead of appending, then sorts and notifies once.
			Clear();
			foreach(DayOfWeek item in items)
				Add(item);
			Sort();
			if(info != null)
				info.OnPropertyChanged("WorkDays");
		}

        /// <summary>
        /// Returns comma-separated list of days.
        /// </summary>
        /// <returns>Comma-separated list of days.</returns>
		public override string ToString()
		{
			char separator = ',';
			DayOfWeekConverter converter = new DayOfWeekConverter();
			CultureInfo culture = CultureInfo.CurrentCulture;
			StringBuilder sb = new StringBuilder();
			foreach(DayOfWeek day in this)
			{
				// Names come from the current culture, not from the owning calendar's culture.
				sb.Append((string)converter.ConvertTo(null, culture, day, typeof(string)));
				sb.Append(separator);
			}
			// Drops the trailing separator. An empty collection gives an empty string.
			if(sb.Length > 0)
				sb.Remove(sb.Length - 1, 1);
			return sb.ToString();
		}
	}
}
