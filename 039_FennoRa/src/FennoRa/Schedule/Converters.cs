/*
 * Two one-way binding converters that turn C1 scheduler enum values into display text. Each
 * exposes a shared Default instance for use without declaring a resource, and each ConvertBack
 * throws NotSupportedException, so they only suit one-way bindings.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using FennoRa.Schedule.Resources;

namespace FennoRa.Schedule
{
	/// <summary>
	/// WeekOfMonthEnumToStringConverter class.
	/// </summary>
	public class WeekOfMonthEnumToStringConverter : IValueConverter
	{
		/// <summary>
		/// Gets default converter instance.
		/// </summary>
		public static readonly WeekOfMonthEnumToStringConverter Default = new WeekOfMonthEnumToStringConverter();

		#region IValueConverter Members
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// An unset or null source yields an empty string instead of an exception, so a cleared
			// or not-yet-bound value shows as blank text.
			if (value == DependencyProperty.UnsetValue || value == null)
				return "";
			// Any other type also yields an empty string, which guards the cast on the next line.
			if (!(value is C1.C1Schedule.WeekOfMonthEnum))
				return "";
			// The name comes from CalendarInfo.GetInstanceName, using the culture the binding
			// supplies.
			return C1.C1Schedule.CalendarInfo.GetInstanceName((C1.C1Schedule.WeekOfMonthEnum)value, culture);
		}
		/// <summary>
		/// Not supported: the text cannot be turned back into the enum.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
		#endregion
	}

	/// <summary>
	/// WeekDaysEnumToStringConverter class.
	/// </summary>
	public class WeekDaysEnumToStringConverter : IValueConverter
	{
		/// <summary>
		/// Gets default converter instance.
		/// </summary>
		public static readonly WeekDaysEnumToStringConverter Default = new WeekDaysEnumToStringConverter();

		#region IValueConverter Members
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == DependencyProperty.UnsetValue || value == null)
				return "";
			if (!(value is C1.C1Schedule.WeekDaysEnum))
				return "";
			// The seven single days are mapped onto System.DayOfWeek so that
			// CalendarInfo.GetDayOfWeekName can name them in the binding culture. The three group
			// values read resource strings instead.
			switch ((C1.C1Schedule.WeekDaysEnum)value)
			{
				case C1.C1Schedule.WeekDaysEnum.Sunday:
					return C1.C1Schedule.CalendarInfo.GetDayOfWeekName(DayOfWeek.Sunday, culture);
				case C1.C1Schedule.WeekDaysEnum.Friday:
					return C1.C1Schedule.CalendarInfo.GetDayOfWeekName(DayOfWeek.Friday, culture);
				case C1.C1Schedule.WeekDaysEnum.Monday:
					return C1.C1Schedule.CalendarInfo.GetDayOfWeekName(DayOfWeek.Monday, culture);
				case C1.C1Schedule.WeekDaysEnum.Saturday:
					return C1.C1Schedule.CalendarInfo.GetDayOfWeekName(DayOfWeek.Saturday, culture);
				case C1.C1Schedule.WeekDaysEnum.Thursday:
					return C1.C1Schedule.CalendarInfo.GetDayOfWeekName(DayOfWeek.Thursday, culture);
				case C1.C1Schedule.WeekDaysEnum.Tuesday:
					return C1.C1Schedule.CalendarInfo.GetDayOfWeekName(DayOfWeek.Tuesday, culture);
				case C1.C1Schedule.WeekDaysEnum.Wednesday:
					return C1.C1Schedule.CalendarInfo.GetDayOfWeekName(DayOfWeek.Wednesday, culture);
				case C1.C1Schedule.WeekDaysEnum.WeekendDays:
					return C1_Schedule_MiscStrings.Weekend;
				case C1.C1Schedule.WeekDaysEnum.EveryDay:
					return C1_Schedule_MiscStrings.Day;
				case C1.C1Schedule.WeekDaysEnum.WorkDays:
					return C1_Schedule_MiscStrings.Weekday;
			}
			// A value that matches no case falls back to the enum's own ToString text, which is
			// not localized.
			return value.ToString();
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
		#endregion
	}

}
