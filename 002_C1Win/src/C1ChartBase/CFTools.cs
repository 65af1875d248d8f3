using System;
using System.ComponentModel;
using System.Drawing;

namespace C1.Util
{
	/// <summary>
	/// Small helpers the chart shares: rounding to pixels, angles, and the invariant text form
	/// of the values that the chart's serializer writes as plain strings.
	/// </summary>
	internal class CFTools
	{
		internal const double DEG2RAD = Math.PI / 180.0;

		internal static int Round(float f)
		{
			return (int)Math.Round(f);
		}

		internal static int Round(double d)
		{
			return (int)Math.Round(d);
		}

		/// <summary>
		/// The interface of that name that the type implements, or null.
		/// </summary>
		internal static Type GetInterface(Type type, string name)
		{
			return type.GetInterface(name);
		}

		/// <summary>
		/// True for the values written as one string: primitives, strings, enums, dates,
		/// decimals, colors, fonts, points, sizes and images.
		/// </summary>
		internal static bool IsSimpleType(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime)
				|| type == typeof(decimal) || type == typeof(Color) || type == typeof(Font)
				|| type == typeof(Point) || type == typeof(Size) || type == typeof(PointF) || typeof(Image).IsAssignableFrom(type);
		}

		internal static bool IsSimpleType(object o)
		{
			return o != null && IsSimpleType(o.GetType());
		}

		internal static string ConvertToInvariantString(object o)
		{
			if (o is Color)
			{
				// named colors keep their names; others are written as their ARGB parts
				Color c = (Color)o;
				if (c.IsNamedColor || c.IsEmpty)
					return TypeDescriptor.GetConverter(typeof(Color)).ConvertToInvariantString(c);
				return string.Format("{0},{1},{2},{3}", c.A, c.R, c.G, c.B);
			}
			return TypeDescriptor.GetConverter(o.GetType()).ConvertToInvariantString(o);
		}

		internal static object ConvertFromInvariantString(Type type, string s)
		{
			if (type == typeof(string))
				return s;
			return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(s);
		}
	}
}
