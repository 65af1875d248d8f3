using System;

namespace C1.C1Schedule
{
	/// <summary>
	/// One recurrence rule read from an iCal RRULE or EXRULE line, before it is applied to the
	/// <see cref="RecurrencePattern"/> of an appointment.
	/// </summary>
	internal class ICalPattern
	{
		internal ICalPattern()
		{
			RecurrenceType = RecurrenceTypeEnum.Weekly;
			Interval = 1;
			Instance = WeekOfMonthEnum.First;
			PatternEndDate = DateTime.MaxValue;
			StartTime = DateTime.MinValue;
			WeekStart = DayOfWeek.Monday;
		}

		internal ICalPattern(ICalPattern source)
		{
			RecurrenceType = source.RecurrenceType;
			Interval = source.Interval;
			Occurrences = source.Occurrences;
			PatternEndDate = source.PatternEndDate;
			WeekStart = source.WeekStart;
			DayOfWeekMask = source.DayOfWeekMask;
			Instance = source.Instance;
			DayOfMonth = source.DayOfMonth;
			MonthOfYear = source.MonthOfYear;
			StartTime = source.StartTime;
		}

		internal RecurrenceTypeEnum RecurrenceType { get; set; }
		internal int Interval { get; set; }
		/// <summary>The COUNT of the rule; 0 when it has none.</summary>
		internal int Occurrences { get; set; }
		/// <summary>The UNTIL of the rule; DateTime.MaxValue when it has none.</summary>
		internal DateTime PatternEndDate { get; set; }
		internal DayOfWeek WeekStart { get; set; }
		internal WeekDaysEnum DayOfWeekMask { get; set; }
		internal WeekOfMonthEnum Instance { get; set; }
		/// <summary>The day of the month; 0 takes the day of the appointment's start.</summary>
		internal int DayOfMonth { get; set; }
		/// <summary>The month; 0 takes the month of the appointment's start.</summary>
		internal int MonthOfYear { get; set; }
		/// <summary>The time of day of the occurrences; DateTime.MinValue keeps the appointment's.</summary>
		internal DateTime StartTime { get; set; }

		/// <summary>
		/// Applies the rule to the pattern of an appointment whose start and end are already set.
		/// </summary>
		internal void FillPattern(RecurrencePattern pattern, CalendarInfo info)
		{
			pattern.Info = info;
			DateTime start = pattern.ParentAppointment.Start;
			pattern.RecurrenceType = RecurrenceType;
			pattern.Interval = Interval;
			if (DayOfWeekMask != WeekDaysEnum.None)
				pattern.DayOfWeekMask = DayOfWeekMask;
			pattern.Instance = Instance;
			pattern.DayOfMonth = DayOfMonth > 0 ? DayOfMonth : start.Day;
			pattern.MonthOfYear = MonthOfYear > 0 ? MonthOfYear : start.Month;
			pattern.StartTime = StartTime != DateTime.MinValue ? start.Date.Add(StartTime.TimeOfDay) : start;
			pattern.PatternStartDate = start.Date;
			if (Occurrences > 0)
				pattern.Occurrences = Occurrences;
			else if (PatternEndDate != DateTime.MaxValue)
				pattern.PatternEndDate = PatternEndDate;
			else
				pattern.NoEndDate = true;
		}
	}
}
