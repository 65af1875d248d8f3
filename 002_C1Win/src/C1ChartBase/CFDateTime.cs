/*
 * Converts between DateTime and OLE Automation dates, which count days as a double from 30
 * December 1899. Values out of range are clamped instead of throwing.
 */
using System;

namespace C1.Win.C1ChartBase
{
	internal class CFDateTime
	{
		private static DateTime BaseOADate = new DateTime(1899, 12, 30, 0, 0, 0, 0);

		public static double ToOADate(DateTime dt)
		{
			long ticks = dt.Ticks - BaseOADate.Ticks;
			// 864000000000 is the tick count of one day (10,000,000 ticks per second × 86,400
			// seconds).
			return ticks / 864000000000.0;
		}

		public static DateTime FromOADate(double d)
		{
			double start = d;
			// The value is first clamped to the chart converter's OA range, and later to
			// DateTime's own limits.
			if (d < C1.Win.C1Chart.C1ChartDataConverter.DblMinOADate)
				start = C1.Win.C1Chart.C1ChartDataConverter.DblMinOADate;
			else if (d > C1.Win.C1Chart.C1ChartDataConverter.DblMaxOADate) 
				start = C1.Win.C1Chart.C1ChartDataConverter.DblMaxOADate;
			start *= 864000000000.0;
			long ticks = (long)Math.Round(BaseOADate.Ticks + start);
			if (ticks < DateTime.MinValue.Ticks)
				return DateTime.MinValue;
			if (ticks >= DateTime.MaxValue.Ticks)
				return DateTime.MaxValue;
			return new DateTime(ticks);
		}
	}
}
