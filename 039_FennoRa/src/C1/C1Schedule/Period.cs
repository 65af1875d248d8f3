/*
 * Reads iCalendar period values, written either start/end or start/duration, into Period objects
 * with a start and an end. ParsePeriodList splits a comma-separated list and passes each entry to
 * FromString.
 */
using System;
using System.Collections.Generic;

namespace C1.C1Schedule
{
    /// <summary>
    /// Convenience internal type for parsing and creating FREEBUSY properties.
	/// </summary>
    internal class Period
    {

        private Period()
        {
            _start = _end = DateTime.MinValue;
        }

        public DateTime Start
        {
            get { return _start; }
        }
        
        public DateTime End
        {
            get { return _end; }
        }
        
        /// <summary>
        /// Returns null without a '/' or when the start does not parse. The second part is tried as
        /// a time first, and only then as a duration added to the start.
        /// </summary>
        internal static Period FromString(string value, string tzid)
        {
            Period p = new Period();
            string[] splitted = value.Split(new Char[] { '/' });
            if (splitted.Length < 2)
                return null;
            if (!ICalUtils.ParseTime(splitted[0], tzid, out p._start))
                return null;
            if (!ICalUtils.ParseTime(splitted[1], tzid, out p._end))
            {
                TimeSpan ts;
                if (!ICalUtils.ParseDuration(splitted[1], out ts))
                    return null;
                p._end = p._start + ts;
            }
            return p;
        }

        /// <summary>
        /// Keeps every period that parses and skips the rest; returns false if any entry failed.
        /// </summary>
        internal static bool ParsePeriodList(string value, List<Period> list, string tzid)
        {
            bool result = true;
            string[] splitted = value.Split(new Char[] { ',' });
            foreach (string s in splitted)
            {
                Period p = FromString(s, tzid);
                if (p != null)
                    list.Add(p);
                else result = false;
            }
            return result;
        }

        private DateTime _start;
        private DateTime _end;
    }
}
