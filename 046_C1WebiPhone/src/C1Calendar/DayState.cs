using System;

namespace C1.Web.iPhone.C1Calendar
{
	/// <summary>
	/// The state of a day in the month view; the values are the bits of <see cref="BitFlags"/>
	/// that the calendar renderer sets, and the client reads them from the day's daytype.
	/// </summary>
	[Flags]
	public enum DayState
	{
		None = 0,
		WeekEnd = 1,
		OtherMonth = 2,
		OutOfRange = 4,
		Today = 8,
		CustomDay = 16,
		Disabled = 32,
		Selected = 64,
		Gap = 128
	}
}

namespace C1.Web.iPhone
{
	/// <summary>
	/// Eight flag bits.
	/// </summary>
	[Flags]
	public enum BitFlags
	{
		None = 0,
		First = 1,
		Second = 2,
		Third = 4,
		Fourth = 8,
		Fifth = 16,
		Sixth = 32,
		Seventh = 64,
		Eighth = 128
	}
}
