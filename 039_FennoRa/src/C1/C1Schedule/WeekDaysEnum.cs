using System;
using System.ComponentModel;
using System.Globalization;

namespace C1.C1Schedule
{
	/// <summary>
	/// Specifies days of the week; the values combine.
	/// </summary>
	[Flags]
	public enum WeekDaysEnum
	{
		/// <summary>No day.</summary>
		None = 0,
		/// <summary>Sunday.</summary>
		Sunday = 1,
		/// <summary>Monday.</summary>
		Monday = 2,
		/// <summary>Tuesday.</summary>
		Tuesday = 4,
		/// <summary>Wednesday.</summary>
		Wednesday = 8,
		/// <summary>Thursday.</summary>
		Thursday = 16,
		/// <summary>Friday.</summary>
		Friday = 32,
		/// <summary>Saturday.</summary>
		Saturday = 64,
		/// <summary>The working days (the calendar's work days when a pattern uses it).</summary>
		WorkDays = Monday | Tuesday | Wednesday | Thursday | Friday,
		/// <summary>The weekend days (the days that are not work days when a pattern uses it).</summary>
		WeekendDays = Saturday | Sunday,
		/// <summary>Every day.</summary>
		EveryDay = WorkDays | WeekendDays
	}

	/// <summary>
	/// Converts a day of the week from and to its name: names in the given culture are tried
	/// first, then English; anything else falls through to the enum's own parsing.
	/// </summary>
	public class DayOfWeekConverter : EnumConverter
	{
		/// <summary>
		/// The seven days of the week, Sunday first.
		/// </summary>
		public static readonly DayOfWeek[] AllWeekDays = new DayOfWeek[] {
			DayOfWeek.Sunday, DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday,
			DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday };

		/// <summary>
		/// Creates the converter.
		/// </summary>
		public DayOfWeekConverter()
			: base(typeof(DayOfWeek))
		{
		}

		/// <summary>
		/// Reads a day name, ignoring case and surrounding spaces.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string s = value as string;
			if (s != null)
			{
				s = s.Trim().ToLower();
				foreach (CultureInfo ci in new CultureInfo[] { culture ?? CultureInfo.CurrentCulture, CultureInfo.InvariantCulture })
				{
					foreach (DayOfWeek day in AllWeekDays)
					{
						if (ci.DateTimeFormat.GetDayName(day).ToLower() == s)
							return day;
					}
				}
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Writes the name of a day in the given culture.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is DayOfWeek)
				return (culture ?? CultureInfo.CurrentCulture).DateTimeFormat.GetDayName((DayOfWeek)value);
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
