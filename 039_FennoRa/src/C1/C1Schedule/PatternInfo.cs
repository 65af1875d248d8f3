/*
 * Converts between iCalendar recurrence-rule text and the scheduler's recurrence patterns, in both
 * directions. ReadPattern splits an RRULE value into key/value parts and collects them in a
 * private PatternInfo instance. GeneratePatterns checks that combination through ValidatePattern
 * and turns it into one or more ICalPattern objects appended to the caller's list.
 * WriteReccurrence goes the other way: it writes an RRULE line plus EXDATE and RDATE lines for a
 * RecurrencePattern. The nested ByDayPattern holds one parsed BYDAY entry, and both directions
 * share the number and weekday helpers.
 */
using System;
using System.Collections.Generic;
using C1.C1Schedule;

namespace C1.C1Schedule
{
    /// <summary>
    /// Contains convenient structure for containing information about what is stored in 'Value' field iCalendar property. 
    /// Can be used either to parse ical string and or to generate ical string from existing appointment.
	/// </summary>
    internal class PatternInfo
    {

        /// <summary>
        /// Starts from the defaults used when a rule omits a part: weekly frequency and empty BY
        /// lists, so a rule without FREQ is read as weekly.
        /// </summary>
        private PatternInfo()
        {
            _recurrenceType = RecurrenceTypeEnum.Weekly;
            _times = new List<DateTime>();
            _byDayList = new List<ByDayPattern>();
            _byMonthDayList = new List<int>();
            _byMonthList = new List<int>();
            _bySetPosList = new List<int>();
        }
        
        
        #region parsing
        
        /// <summary>
        /// Returns false on the first part it cannot accept; otherwise GeneratePatterns decides the
        /// result, and only that step adds to list. Keys and FREQ values are matched
        /// case-insensitively, and keys the switch does not name are ignored. For example
        /// "FREQ=MONTHLY;BYDAY=-1FR" sets Monthly and one BYDAY entry with instance 5 on Friday.
        /// </summary>
        internal static bool ReadPattern(string str, List<ICalPattern> list)
        {
            PatternInfo info = new PatternInfo();

            string[] splitted = str.Split(new Char[] { ';' });
            foreach (string element in splitted)
            {
                string[] keyVal = element.Split(new Char[] { '=' });
                
                // Each part is expected as KEY=VALUE, with keyVal[1] holding the value text.
                switch (keyVal[0].ToUpper())
                {
                    case "FREQ":
                        switch (keyVal[1].ToUpper())
                        {
                            case "WEEKLY":
                                info._recurrenceType = RecurrenceTypeEnum.Weekly; break;
                            case "MONTHLY":
                                info._recurrenceType = RecurrenceTypeEnum.Monthly; break;
                            case "YEARLY":
                                info._recurrenceType = RecurrenceTypeEnum.Yearly; break;
                            case "DAILY":
                                info._recurrenceType = RecurrenceTypeEnum.Daily; break;
                            default:
                                return false;
                        }
                        break;

                    case "UNTIL":
                        // UNTIL is parsed with an empty time zone id; a successful parse replaces
                        // the DateTime.MaxValue sentinel that GeneratePatterns checks to see
                        // whether an end date was given.
                        if (!ICalUtils.ParseTime(keyVal[1].ToUpper().Trim(), "", out info._patternEndDate)) return false;
                        break;
                    case "COUNT":
                        // A COUNT of 0 reads the same as no COUNT, because GeneratePatterns treats
                        // an _occurrences of 0 as unset.
                        if (!int.TryParse(keyVal[1], out info._occurrences)) return false;
                        break;
                    case "INTERVAL":
                        if (!int.TryParse(keyVal[1], out info._interval)) return false;
                        break;


                    // more complicated - can modify the specified time
                    case "BYSECOND":
                        {
                            // Every listed second must be within 0..59; one bad value rejects the
                            // whole rule.
                            string[] just_seconds_str = keyVal[1].Split(new Char[] { ',' });
                            int sec = 0;
                            List<int> secs = new List<int>();
                            foreach (string s in just_seconds_str)
                            {
                                if (ParseNumber(s, 0, 59, false, out sec))
                                    secs.Add(sec);
                                else return false;

                            }
                            // Here continue moves on to the next rule part and skips the expansion
                            // when no values were read.
                            if (secs.Count <= 0)
                                continue;

                            // Only entries present before this part are expanded: each gets one
                            // appended copy per listed second and is itself shifted by the first
                            // listed second.
                            int count = info._times.Count;
                            for (int i = 0; i < count; i++)
                            {
                                for (int j = 0; j < secs.Count; j++)
                                {
                                    info._times.Add(info._times[i].AddSeconds(secs[j]));
                                }
                                info._times[i] = info._times[i].AddSeconds(secs[0]);
                            }
                        }
                        break;

                    case "BYMINUTE":
                        {

                            string[] just_minutes_str = keyVal[1].Split(new Char[] { ',' });
                            int min = 0;
                            List<int> mins = new List<int>();
                            foreach (string s in just_minutes_str)
                            {
                                if (ParseNumber(s, 0, 59, false, out min))
                                    mins.Add(min);
                                else return false;
                            }
                            if (mins.Count <= 0)
                                continue;

                            int count = info._times.Count; // to avoid re-evaluation
                            for (int i = 0; i < count; i++)
                            {
                                for (int j = 0; j < mins.Count; j++)
                                {
                                    info._times.Add(info._times[i].AddMinutes(mins[j]));
                                }
                                info._times[i] = info._times[i].AddMinutes(mins[0]);
                            }
                        }
                        break;
                    case "BYHOUR":
                        {
                            // Hours must be within 0..23; the expansion works the same way as for
                            // BYMINUTE and BYSECOND.
                            string[] just_hours_str = keyVal[1].Split(new Char[] { ',' });
                            int hr = 0;
                            List<int> hrs = new List<int>();
                            foreach (string s in just_hours_str)
                            {
                                if (ParseNumber(s, 0, 23, false, out hr))
                                    hrs.Add(hr);
                                else return false;
                            }
                            if (hrs.Count <= 0)
                                continue;

                            int count = info._times.Count; // to avoid re-evaluation
                            for (int i = 0; i < count; i++)
                            {
                                for (int j = 0; j < hrs.Count; j++)
                                {
                                    info._times.Add(info._times[i].AddHours(hrs[j]));
                                }
                                info._times[i] = info._times[i].AddHours(hrs[0]);
                            }
                        }
                        break;

                    case "BYDAY":
                        {
                            string[] str_vals = keyVal[1].Split(new Char[] { ',' });
                            foreach (string s in str_vals)
                            {
                                // Entries that FromString cannot read come back as null and are
                                // skipped without failing the rule.
                                ByDayPattern p = ByDayPattern.FromString(s);
                                if (p != null)
                                    info._byDayList.Add(p);
                            }
                        }
                        break;

                    case "BYMONTHDAY":
                        // Day-of-month values are limited to 1..31; a bad value rejects the rule
                        // even though earlier values are already in the list.
                        if (!ParseNumberList(keyVal[1], 1, 31, info._byMonthDayList, true))
                            return false;
                        break;

                    // Either of these parts makes ReadPattern reject the whole rule.
                    case "BYYEARDAY":
                    case "BYWEEKNO":
                        // not supported
                        return false;

                    case "BYMONTH":
                        // Months must be in 1..12, and -1 is not accepted here.
                        if (!ParseNumberList(keyVal[1], 1, 12, info._byMonthList, false))
                            return false;
                        break;

                    case "BYSETPOS":
                        // BYSETPOS accepts 1..5, or -1, which ParseNumber turns into 5, and only a
                        // single value; GeneratePatterns reads just _bySetPosList[0].
                        if (!ParseNumberList(keyVal[1], 1, 5, info._bySetPosList, true)
                            || info._bySetPosList.Count > 1)
                            return false;
                        break;

                    case "WKST":
                        {
                            DayOfWeek d = DayOfWeek.Monday;
                            // An unknown weekday code rejects the rule; without WKST the week
                            // start stays Monday.
                            if (!GetDayOfWeekFromICalStr(keyVal[1], out d))
                                return false;
                            info._weekStart = d;
                            break;
                        }
                }
            }

            return GeneratePatterns(info, list);
        }
        
        
        
        /// <summary>
        /// Rejects BY combinations the generated patterns cannot express, per frequency. Weekly
        /// allows only BYDAY, and only entries with instance 1, so "2MO" fails. Daily allows none
        /// of the BY lists. Monthly forbids BYMONTH. When BYSETPOS is present, Monthly and Yearly
        /// both require BYDAY instance 1, because the position then comes from BYSETPOS. Any other
        /// recurrence type passes unchecked.
        /// </summary>
        private static bool ValidatePattern(PatternInfo info)
        {
            switch (info._recurrenceType)
            {
                case RecurrenceTypeEnum.Weekly:
                    if (info._byMonthDayList.Count > 0
                        || info._byMonthList.Count > 0
                        || info._bySetPosList.Count > 0)
                        return false;
                    foreach (ByDayPattern p in info._byDayList)
                    {
                        if (p.Instance != 1)
                            return false;
                    }
                    break;
                case RecurrenceTypeEnum.Daily:
                    if (info._byDayList.Count > 0
                        || info._byMonthDayList.Count > 0
                        || info._byMonthList.Count > 0
                        || info._bySetPosList.Count > 0)
                        return false;
                    break;
                case RecurrenceTypeEnum.Monthly:
                    if (info._byMonthList.Count > 0) return false;
                    if (info._bySetPosList.Count > 0)
                    {
                        foreach (ByDayPattern p in info._byDayList)
                        {
                            if (p.Instance != 1)
                                return false;
                        }
                    }
                    break;
                case RecurrenceTypeEnum.Yearly:
                    if (info._bySetPosList.Count > 0)
                    {
                        foreach (ByDayPattern p in info._byDayList)
                        {
                            if (p.Instance != 1)
                                return false;
                        }
                    }
                    break;
            }
            return true;
        }
        
        
        
        /// <summary>
        /// Builds the base pattern p first, then adds further patterns for list values that p alone
        /// cannot hold; the BY lists in info are consumed by RemoveAt as they are used. Returns
        /// false when validation fails, and also when more than one pattern results and COUNT was
        /// given, so a count is never spread over several patterns.
        /// </summary>
        private static bool GeneratePatterns(PatternInfo info, List<ICalPattern> list)
        {
            if (!ValidatePattern(info)) return false;

            List<ICalPattern> pattern_list = new List<ICalPattern>(); 
            ICalPattern p = new ICalPattern();
            pattern_list.Add(p);

            // COUNT takes precedence: when a rule gives both COUNT and UNTIL, only Occurrences is
            // set. UNTIL is used only when parsing replaced the MaxValue sentinel.
            if (info._occurrences != 0)
            {
                p.Occurrences = info._occurrences;
            }
            else if (info._patternEndDate != DateTime.MaxValue)
            {
                p.PatternEndDate = info._patternEndDate;
            }
            
            p.Interval = info._interval;
            p.WeekStart = info._weekStart;
            p.RecurrenceType = info._recurrenceType;
            int countBefore;
            switch (info._recurrenceType)
            {
                case RecurrenceTypeEnum.Weekly:
                    // Weekly combines every BYDAY entry into one mask; an empty BYDAY list gives
                    // WeekDaysEnum.None.
                    p.DayOfWeekMask = ByDayPattern.GetDayOfWeekMask(info._byDayList);
                    break;
                case RecurrenceTypeEnum.Monthly:
                    // With BYSETPOS the rule becomes a single MonthlyNth pattern. Its Instance is
                    // the set position cast to WeekOfMonthEnum, and its mask joins all BYDAY days,
                    // so "BYDAY=MO,TU;BYSETPOS=2" gives one pattern over Monday and Tuesday with
                    // position 2.
                    if (info._bySetPosList.Count > 0)
                    {
                        p.RecurrenceType = RecurrenceTypeEnum.MonthlyNth;
                        p.Instance = (WeekOfMonthEnum)info._bySetPosList[0];
                        p.DayOfWeekMask = ByDayPattern.GetDayOfWeekMask(info._byDayList);
                    }
                    else if (info._byDayList.Count > 0)
                    {
                        // Without BYSETPOS, each BYDAY entry becomes its own pattern because each
                        // entry carries its own instance. An instance other than First switches
                        // that pattern to MonthlyNth. For "BYDAY=MO,-1FR", p covers Monday and a
                        // second pattern covers Friday with instance value 5.
                        p.DayOfWeekMask = PatternInfo.GetDayOfWeekMask(info._byDayList[0].DayOfWeek);
                        p.Instance = (WeekOfMonthEnum)info._byDayList[0].Instance;
                        if (p.Instance != WeekOfMonthEnum.First) p.RecurrenceType = RecurrenceTypeEnum.MonthlyNth;
                        info._byDayList.RemoveAt(0);
                        while (info._byDayList.Count > 0)
                        {
                            ICalPattern tmp_p = new ICalPattern(p);
                            tmp_p.DayOfWeekMask = PatternInfo.GetDayOfWeekMask(info._byDayList[0].DayOfWeek);
                            tmp_p.Instance = (WeekOfMonthEnum)info._byDayList[0].Instance;
                            if (tmp_p.Instance != WeekOfMonthEnum.First) tmp_p.RecurrenceType = RecurrenceTypeEnum.MonthlyNth;
                            pattern_list.Add(tmp_p);
                            info._byDayList.RemoveAt(0);
                        }
                    }
                    else if (info._byMonthDayList.Count > 0)
                    {
                        // Reached only without BYSETPOS and BYDAY. Each further day of month gets
                        // its own pattern built from p, so "BYMONTHDAY=1,15" yields two patterns
                        // with DayOfMonth 1 and 15.
                        p.DayOfMonth = info._byMonthDayList[0];
                        info._byMonthDayList.RemoveAt(0);
                        while (info._byMonthDayList.Count > 0)
                        {
                            ICalPattern tmp_p = new ICalPattern(p);
                            tmp_p.DayOfMonth = info._byMonthDayList[0];
                            pattern_list.Add(tmp_p);
                            info._byMonthDayList.RemoveAt(0);
                        }
                    }
                    break;
                case RecurrenceTypeEnum.Yearly:
                    if (info._bySetPosList.Count > 0)
                    {
                        // Handled the same way as the monthly case, with YearlyNth in place of
                        // MonthlyNth.
                        p.RecurrenceType = RecurrenceTypeEnum.YearlyNth;
                        p.Instance = (WeekOfMonthEnum)info._bySetPosList[0];
                        p.DayOfWeekMask = ByDayPattern.GetDayOfWeekMask(info._byDayList);
                    }
                    else if (info._byDayList.Count > 0)
                    {
                        p.DayOfWeekMask = PatternInfo.GetDayOfWeekMask(info._byDayList[0].DayOfWeek);
                        p.Instance = (WeekOfMonthEnum)info._byDayList[0].Instance;
                        if (p.Instance != WeekOfMonthEnum.First) p.RecurrenceType = RecurrenceTypeEnum.YearlyNth;
                        info._byDayList.RemoveAt(0);
                        while (info._byDayList.Count > 0)
                        {
                            ICalPattern tmp_p = new ICalPattern(p);
                            tmp_p.DayOfWeekMask = PatternInfo.GetDayOfWeekMask(info._byDayList[0].DayOfWeek);
                            tmp_p.Instance = (WeekOfMonthEnum)info._byDayList[0].Instance;
                            if (tmp_p.Instance != WeekOfMonthEnum.First) tmp_p.RecurrenceType = RecurrenceTypeEnum.YearlyNth;
                            pattern_list.Add(tmp_p);
                            info._byDayList.RemoveAt(0);
                        }
                    }

                    // Unlike the monthly branch, BYMONTHDAY and BYMONTH are applied here even
                    // after BYDAY or BYSETPOS was used. Each extra value gets a pattern built from
                    // p as it stands at that point.
                    if (info._byMonthDayList.Count > 0)
                    {
                        p.DayOfMonth = info._byMonthDayList[0];
                        info._byMonthDayList.RemoveAt(0);
                        while (info._byMonthDayList.Count > 0)
                        {
                            ICalPattern tmp_p = new ICalPattern(p);
                            tmp_p.DayOfMonth = info._byMonthDayList[0];
                            pattern_list.Add(tmp_p);
                            info._byMonthDayList.RemoveAt(0);
                        }
                    }

                    if (info._byMonthList.Count > 0)
                    {
                        // For example "BYMONTH=3,9" sets MonthOfYear 3 on p and adds one more
                        // pattern with MonthOfYear 9.
                        p.MonthOfYear = info._byMonthList[0];
                        info._byMonthList.RemoveAt(0);
                        while (info._byMonthList.Count > 0)
                        {
                            ICalPattern tmp_p = new ICalPattern(p);
                            tmp_p.MonthOfYear = info._byMonthList[0];
                            pattern_list.Add(tmp_p);
                            info._byMonthList.RemoveAt(0);
                        }
                    }
                    break;
            }
            if (info._times.Count > 0)
            {
                foreach (ICalPattern elem in list)
                {
                    elem.StartTime = info._times[0];
                }
            }
            if (info._times.Count > 1)
            {
                countBefore = list.Count;
                for (int i = 1; i < info._times.Count; i++)
                {
                    for (int j = 0; j < countBefore; j++)
                    {
                        ICalPattern tmp_p = new ICalPattern(list[j]);
                        tmp_p.StartTime = info._times[i];
                        list.Add(tmp_p);
                    }
                }
            }
            // This check comes after the fan-out above, since only then is the number of patterns
            // known.
            if(pattern_list.Count > 1 && info._occurrences > 0)
            {
                return false;
            }
            // The generated patterns are appended only after every check has passed, so a rejected
            // rule adds none of them.
            list.AddRange(pattern_list);

            return true;
        }
        
        
        
        
        /// <summary>
        /// maps .Net DayOfWeek to the corresponding WeekDaysEnum value
        /// </summary>
        /// <param name="day">the day of week to map</param>
        /// <returns>the corresponding WeekDaysEnum value</returns>
        public  static WeekDaysEnum GetDayOfWeekMask(DayOfWeek day)
        {
            // The switch names all seven days, so None comes back only for a value outside
            // DayOfWeek's defined range.
            switch (day)
            {
                case DayOfWeek.Friday: return WeekDaysEnum.Friday;
                case DayOfWeek.Monday: return WeekDaysEnum.Monday;
                case DayOfWeek.Saturday: return WeekDaysEnum.Saturday;
                case DayOfWeek.Sunday: return WeekDaysEnum.Sunday;
                case DayOfWeek.Thursday: return WeekDaysEnum.Thursday;
                case DayOfWeek.Tuesday: return WeekDaysEnum.Tuesday;
                case DayOfWeek.Wednesday: return WeekDaysEnum.Wednesday;
            }
            return WeekDaysEnum.None;

        }
        
        
        
        
        /// <summary>
        /// Trims and lower-cases before parsing, so " 12 " is accepted. A value passes when it lies
        /// within lowLimit..highLimit, or when it is -1 and last is true. With limits 1..5 and last
        /// true, "-1" yields 5, while "0" or "6" yields false. After a failed range check, result
        /// still holds the parsed number.
        /// </summary>
        private static bool ParseNumber(string str, int lowLimit, int highLimit, bool last, out int result)
        {
            str = str.ToLower().Trim();
            if (int.TryParse(str, out result)) {
                if ((last && result == -1) || (result >= lowLimit && result <= highLimit)) {
                    if (result == -1) result = 5; // -1 is just how lastday is represented sometimes
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Parses string in iCalendar format into the list.
        /// </summary>
        /// <param name="str">string containing numbers separated by iCal list representation</param>
        /// <param name="lowLimit">the lowest valid number</param>
        /// <param name="highLimit">the highest valid number</param>
        /// <param name="list">retreived list of ints if any</param>
        /// <param name="last">if 'true' then '-1' is allowed and corresponds to '5'. It is used to denote the last week day etc.</param>
        private static bool ParseNumberList(string str, int lowLimit, int highLimit, List<int> list, bool last)
        {
            // Stops at the first bad value and returns false, leaving the values already parsed in
            // list. An empty string splits into one empty element, which does not parse, so an
            // empty value list is rejected.
            string[] str_list = str.Split(new char[] { ',' });
            int num = 0;
            foreach (string s in str_list)
            {
                if (ParseNumber(s, lowLimit, highLimit, last, out num))
                {
                    list.Add(num);
                }
                else return false;
            }
            return true;
        }
        
        /// <summary>
        /// gets the DayOfWeek from TWO symbol string. Case insesitive.
        /// </summary>
        /// <param name="str">two symbol iCal weekday string</param>
        /// <param name="day">the resulting day of week</param>
        private static bool GetDayOfWeekFromICalStr(string str, out DayOfWeek day)
        {

            // day is Monday whenever false is returned, since an out parameter must be assigned.
            // Codes are trimmed and upper-cased first, so " fr" is read as Friday.
            day = DayOfWeek.Monday;
            str = str.ToUpper().Trim();
            switch (str)
            {
                case "MO": day = DayOfWeek.Monday; break;
                case "SU": day = DayOfWeek.Sunday; break;
                case "TU": day = DayOfWeek.Tuesday; break;
                case "WE": day = DayOfWeek.Wednesday; break;
                case "TH": day = DayOfWeek.Thursday; break;
                case "FR": day = DayOfWeek.Friday; break;
                case "SA": day = DayOfWeek.Saturday; break;
                default: return false;
            }
            return true;
        }
        #endregion

        #region writing
        
        
        internal static void WriteReccurrence(System.IO.StreamWriter sw, RecurrencePattern pat)
        {
            // Builds the whole RRULE on one line: FREQ with its type-specific BY parts, then
            // INTERVAL and the end condition. Weekly on Monday and Wednesday with Interval 2 and
            // Occurrences 10 gives "RRULE:FREQ=WEEKLY;BYDAY=MO,WE;INTERVAL=2;COUNT=10".
            string rec_str = "RRULE:FREQ=";
            switch (pat.RecurrenceType)
            {
                case RecurrenceTypeEnum.Daily:
                    rec_str += "DAILY";
                    break;
                case RecurrenceTypeEnum.Monthly:
                    rec_str += "MONTHLY";
                    rec_str += ";BYMONTHDAY=" + pat.DayOfMonth.ToString();
                    break;
                case RecurrenceTypeEnum.MonthlyNth:
                    rec_str += "MONTHLY";
                    rec_str += GetPosition(pat);
                    rec_str += GetByDayList(pat.GetDaysOfWeek());
                    break;
                // Workdays is written as a weekly rule over the working days from pat.Info rather
                // than the pattern's own days.
                case RecurrenceTypeEnum.Workdays:
                    rec_str += "WEEKLY";
                    rec_str += GetByDayList(pat.Info.WorkDays);
                    break;
                case RecurrenceTypeEnum.Weekly:
                    rec_str += "WEEKLY";
                    rec_str += GetByDayList(pat.GetDaysOfWeek());
                    break;
                case RecurrenceTypeEnum.Yearly:
                    rec_str += "YEARLY";
                    rec_str += ";BYMONTHDAY=" + pat.DayOfMonth.ToString();
                    rec_str += ";BYMONTH=" + pat.MonthOfYear.ToString();
                    break;
                case RecurrenceTypeEnum.YearlyNth:
                    rec_str += "YEARLY";
                    rec_str += ";BYMONTH=" + pat.MonthOfYear.ToString();
                    rec_str += GetPosition(pat);
                    rec_str += GetByDayList(pat.GetDaysOfWeek());
                    break;
            }
            // INTERVAL is written only above 1, matching the parser's default of 1 when INTERVAL
            // is absent.
            if (pat.Interval > 1)
            {
                rec_str += ";INTERVAL=" + pat.Interval.ToString();
            }
            if (!pat.NoEndDate)
            {
                // COUNT is written when Occurrences is positive, and UNTIL with the end date
                // otherwise; neither is written when NoEndDate is set.
                if (pat.Occurrences > 0)
                {
                    rec_str += ";COUNT=" + pat.Occurrences.ToString();
                }
                else
                {
                    rec_str += ";UNTIL=" +
                        ICalUtils.GetDTString(pat.PatternEndDate);
                }
            }

            sw.WriteLine(rec_str);

            // Removed occurrences and exceptions share one EXDATE line. Each entry keeps its own
            // date but takes the time of day of the parent appointment's start. The Substring cuts
            // the trailing comma.
            if (pat.RemovedOccurrences.Count > 0 || pat.Exceptions.Count > 0)
            {
                string ex_d = "EXDATE;TZID=" + ICalUtils.LocalTZID + ":";
                foreach (Appointment o in pat.RemovedOccurrences)
                {
                    ex_d += ICalUtils.GetDTString(o.Start.Date.Add(pat.ParentAppointment.Start.TimeOfDay)) + ",";
                }
                foreach (Appointment o in pat.Exceptions)
                {
                    ex_d += ICalUtils.GetDTString(o.Start.Date.Add(pat.ParentAppointment.Start.TimeOfDay)) + ",";
                }
                sw.WriteLine(ex_d.Substring(0, ex_d.Length - 1));
            }
            
            if (pat.Exceptions.Count > 0)
            {
                // Exceptions also go on an RDATE line with their own full start date and time,
                // after their EXDATE entries above.
                string rdate_str = "RDATE;TZID=" + ICalUtils.LocalTZID + ":";

                foreach (C1.C1Schedule.Appointment a in pat.Exceptions)
                {
                    rdate_str += ICalUtils.GetDTString(a.Start) + ",";
                }
                sw.WriteLine(rdate_str.Substring(0, rdate_str.Length - 1));
            }

        }
        
        
        
        private static string GetByDayList(List<DayOfWeek> list)
        {
            // Days are appended in alphabetical order of their two-letter codes, whatever their
            // order in list. Each is followed by a comma that the final Substring removes, so
            // Sunday, Monday and Saturday give ";BYDAY=MO,SA,SU".
            string return_string = ";BYDAY=";
            if (list.Contains(DayOfWeek.Friday)) return_string += "FR,";
            if (list.Contains(DayOfWeek.Monday)) return_string += "MO,";
            if (list.Contains(DayOfWeek.Saturday)) return_string += "SA,";
            if (list.Contains(DayOfWeek.Sunday)) return_string += "SU,";
            if (list.Contains(DayOfWeek.Thursday)) return_string += "TH,";
            if (list.Contains(DayOfWeek.Tuesday)) return_string += "TU,";
            if (list.Contains(DayOfWeek.Wednesday)) return_string += "WE,";

            return_string = return_string.Substring(0, return_string.Length - 1);

            return return_string;
        }
        
        
        
        internal static string GetByDay(DayOfWeek day)
        {

            // Returns the two-letter iCalendar code for a weekday, and an empty string for a value
            // outside the seven named days.
            switch (day)
            {
                case DayOfWeek.Friday: return "FR";
                case DayOfWeek.Monday: return "MO";
                case DayOfWeek.Saturday: return "SA";
                case DayOfWeek.Sunday: return "SU";
                case DayOfWeek.Thursday: return "TH";
                case DayOfWeek.Tuesday: return "TU";
                case DayOfWeek.Wednesday: return "WE";
            }
            return string.Empty;
        }
        
        
        
        private static string GetPosition(RecurrencePattern pattern)
        {
            string prop_val_str;
            // Last is written as -1, which ParseNumber maps back to 5 when BYSETPOS is read; every
            // other instance is written as its numeric value.
            if (pattern.Instance == WeekOfMonthEnum.Last)
                prop_val_str = ";BYSETPOS=-1";
            else prop_val_str = ";BYSETPOS=" +
                                                        ((int)pattern.Instance).ToString();
            return prop_val_str;

        }
        
        
        #endregion


        /// <summary>
        /// abstracts a single value of the BYDAY property, i.e. an optional instance number followed by a two letter weekday.
        /// </summary>
        private class ByDayPattern
        {
            private ByDayPattern()
            {
            }
            
            /// <summary>
            /// Text longer than two characters is split: the last two characters are the weekday
            /// code and the rest is a number that must be 1..4 or -1. So "2TU" gives instance 2 on
            /// Tuesday, "-1FR" gives instance 5 on Friday, "TU" keeps the default instance 1, and
            /// "5MO" or an unknown code gives null.
            /// </summary>
            public static ByDayPattern FromString(string str)
            {
                ByDayPattern p = new ByDayPattern();
                if (str.Length > 2)
                {
                    int res = 0;
                    string str_num = str.Substring(0, str.Length - 2);
                    if (PatternInfo.ParseNumber(str_num, 1, 4, true, out res)) p._instance = res;
                    else return null;
                    str = str.Substring(str.Length - 2, 2);
                }
                DayOfWeek day = DayOfWeek.Sunday; // worst case value
                if (PatternInfo.GetDayOfWeekFromICalStr(str, out day))
                    p._dayOfWeek = day;
                else return null;

                return p;
            }
            
            public int Instance
            {
                get { return _instance; }
            }
            
            public DayOfWeek DayOfWeek
            {
                get { return _dayOfWeek; }
            }
            
            /// <summary>
            /// turns iCal by_day enum list into corresponding mask in scheduler representation
            /// </summary>
            public static WeekDaysEnum GetDayOfWeekMask(List<ByDayPattern> list)
            {
                // ORs each entry's weekday into one flag set; an empty list gives None, and a
                // repeated day has no further effect.
                WeekDaysEnum return_value = WeekDaysEnum.None;
                foreach (ByDayPattern o in list)
                {
                    return_value |= PatternInfo.GetDayOfWeekMask(o.DayOfWeek);
                }
                return return_value;
            }
            
            private DayOfWeek _dayOfWeek;
            /// <summary>
            /// 1 is the instance of an entry without a number prefix, and the value ValidatePattern
            /// requires for weekly rules.
            /// </summary>
            private int _instance = 1;
        }
        
        private RecurrenceTypeEnum _recurrenceType;
        /// <summary>
        /// 0 means no COUNT was given.
        /// </summary>
        private int _occurrences;
        /// <summary>
        /// MaxValue marks that no UNTIL was given.
        /// </summary>
        private DateTime _patternEndDate = DateTime.MaxValue;
        private DayOfWeek _weekStart = DayOfWeek.Monday;
        /// <summary>
        /// Stays 1 when INTERVAL is absent.
        /// </summary>
        private int _interval = 1;
        /// <summary>
        /// Start times that BYHOUR, BYMINUTE and BYSECOND expand; each expansion works on the
        /// entries present when that rule part is read.
        /// </summary>
        private List<DateTime> _times;
        private List<ByDayPattern> _byDayList;
        private List<int> _byMonthDayList;
        private List<int> _byMonthList;
        /// <summary>
        /// Holds at most one value once ReadPattern has accepted the rule.
        /// </summary>
        private List<int> _bySetPosList;
    }
}
