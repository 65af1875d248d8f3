#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
	using System;
	using System.Diagnostics;

	/// <summary>
	/// Keeps the debugger from stepping into these checks, so a failure shows up at the calling
	/// line.
	/// </summary>
	[DebuggerStepThrough]
	internal static class RangeAssert
	{
		public static void IsFalse(string paramName, bool condition)
		{
			if (condition)
				throw new ArgumentException(paramName);
		}

		public static void IsTrue(string paramName, bool condition)
		{
			if (!condition)
				throw new ArgumentException(paramName);
		}

		public static void NotNull(string paramName, object value)
		{
			if (value == null)
				throw new ArgumentNullException(paramName);
		}

		public static void NotNull(object value)
		{
			if (value == null)
				throw new ArgumentNullException();
		}

		public static void NotEmpty(string paramName, string value)
		{
			RangeAssert.NotEmpty(paramName, value, false);
		}

		public static void NotEmpty(string value)
		{
			RangeAssert.NotEmpty((string) null, value, false);
		}

		public static void NotEmpty(string value, bool trim)
		{
			RangeAssert.NotEmpty((string) null, value, trim);
		}

		public static void NotEmpty(string paramName, string value, bool trim)
		{
			// A null string passes every NotEmpty overload. Only a non-null empty string throws,
			// or a whitespace-only one when trim is set ("  " trims to "").
			if (value != null)
			{
				if (trim)
					RangeAssert.NotEmpty(paramName, value.Trim(), false);
				else if (value.Length == 0)
					throw new ArgumentException(paramName);
			}
		}

		public static void NotEmpty<T>(T[] values)
		{
			RangeAssert.NotEmpty<T>(null, values);
		}

		public static void NotEmpty<T>(string paramName, T[] values)
		{
			// A null array passes. Only a zero-length array throws.
			if (values != null && values.Length == 0)
				throw new ArgumentException(paramName);
		}
	}
}
