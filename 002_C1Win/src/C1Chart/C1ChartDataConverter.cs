using System;
using System.Collections;
using System.Globalization;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// Turns the values a chart is given (numbers, dates, strings, and arrays of them) into the
	/// doubles that the chart keeps, and back into a requested type. Dates are kept as OLE
	/// automation dates.
	/// </summary>
	internal class C1ChartDataConverter
	{
		internal static readonly double DblMinOADate = new DateTime(100, 1, 1).ToOADate();
		internal static readonly double DblMaxOADate = DateTime.MaxValue.ToOADate();

		private double m_value = double.NaN;
		private double[] m_values;

		internal C1ChartDataConverter(object o)
		{
			fromObject(o);
		}

		internal double DoubleVal
		{
			get { return m_value; }
		}

		internal DateTime DateVal
		{
			get { return DateTime.FromOADate(Math.Max(DblMinOADate, Math.Min(DblMaxOADate, m_value))); }
		}

		internal double[] DoubleValArray
		{
			get { return m_values; }
		}

		/// <summary>
		/// Takes a single value or an array; null and values that are no number give NaN.
		/// </summary>
		internal void fromObject(object o)
		{
			m_values = null;
			if (o is Array)
			{
				Array a = (Array)o;
				m_values = new double[a.Length];
				for (int i = 0; i < a.Length; i++)
					m_values[i] = toDouble(a.GetValue(i));
				m_value = m_values.Length > 0 ? m_values[0] : double.NaN;
			}
			else
				m_value = toDouble(o);
		}

		private static double toDouble(object o)
		{
			if (o == null || o is DBNull)
				return double.NaN;
			if (o is DateTime)
				return ((DateTime)o).ToOADate();
			if (o is TimeSpan)
				return ((TimeSpan)o).TotalDays;
			if (o is string)
			{
				double d;
				if (double.TryParse((string)o, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
					return d;
				DateTime dt;
				if (DateTime.TryParse((string)o, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
					return dt.ToOADate();
				return double.NaN;
			}
			if (o is IConvertible)
			{
				try { return Convert.ToDouble(o, CultureInfo.InvariantCulture); }
				catch (Exception) { return double.NaN; }
			}
			return double.NaN;
		}

		private static object fromDouble(double d, Type t)
		{
			if (t == typeof(double) || t == typeof(object))
				return d;
			if (t == typeof(DateTime))
				return DateTime.FromOADate(Math.Max(DblMinOADate, Math.Min(DblMaxOADate, d)));
			if (t == typeof(TimeSpan))
				return TimeSpan.FromDays(d);
			if (t == typeof(string))
				return d.ToString(CultureInfo.InvariantCulture);
			if (double.IsNaN(d))
				return Activator.CreateInstance(t);
			return Convert.ChangeType(t == typeof(float) ? _toFloat(d, true, false) : d, t, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The value, or the array, as the given type; an array type gives an array.
		/// </summary>
		internal object toObject(Type t)
		{
			Type et = t.IsArray ? t.GetElementType() : t;
			if (m_values == null && !t.IsArray)
				return fromDouble(m_value, et);
			double[] src = m_values != null ? m_values : new double[] { m_value };
			Array a = Array.CreateInstance(et, src.Length);
			for (int i = 0; i < src.Length; i++)
				a.SetValue(fromDouble(src[i], et), i);
			return a;
		}

		/// <summary>
		/// A double as a float for drawing: values past the float range are held at its ends.
		/// </summary>
		internal static float _toFloat(double d, bool clamp, bool nanAsZero)
		{
			if (double.IsNaN(d))
				return nanAsZero ? 0f : float.NaN;
			if (clamp)
			{
				if (d > float.MaxValue) return float.MaxValue;
				if (d < -float.MaxValue) return -float.MaxValue;
			}
			return (float)d;
		}

		internal static double _fromFloat(float f, bool clamp, bool nanAsZero)
		{
			if (float.IsNaN(f))
				return nanAsZero ? 0d : double.NaN;
			return f;
		}
	}
}
