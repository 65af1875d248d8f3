/*
 * Gives .NET strings, StringBuilder, Dictionary and Exception the lowercase Java-style method
 * names that the rest of the parser calls, each one forwarding to the matching .NET member.
 * Integer supplies Java's constant and hex formatting in the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace nu.validator.htmlparser.impl
{
	static class Extensions
	{
		/*************** java.lang.String ***************/

		public static string intern(this string str)
		{
			return string.Intern(str);
		}

		public static int length(this string str)
		{
			return str.Length;
		}

		public static char charAt(this string str, int i)
		{
			return str[i];
		}

		public static bool equals(this string str, string str2)
		{
			return str.Equals(str2);
		}

		public static char[] toCharArray(this string str)
		{
			return str.ToCharArray();
		}

		/*************** java.lang.StringBuilder ***************/

		public static StringBuilder append(this StringBuilder stringBuilder, char c)
		{
			return stringBuilder.Append(c);
		}

		public static string toString(this StringBuilder stringBuilder)
		{
			return stringBuilder.ToString();
		}

		public static bool startsWith(this string str, string value)
		{
			// Ordinal comparison matches character codes exactly, so the current culture cannot
			// change the result as it can with the plain StartsWith(string).
			return str.StartsWith(value, StringComparison.Ordinal);
		}

		/*************** java.util.Map ***************/

		public static U get<T, U>(this Dictionary<T, U> dictionary, T key)
		{
			U value;
			// A missing key yields default(U), meaning null for reference types or 0 for int, so a
			// missing key and a stored default value look the same to callers.
			if (dictionary.TryGetValue(key, out value))
				return value;
			else
				return default(U);
		}

		public static U put<T, U>(this Dictionary<T, U> dictionary, T key, U value)
		{
			// The previous value (or default when the key is new) is read before the indexer
			// assignment, which adds or overwrites without throwing on an existing key.
			U oldVal = get(dictionary, key);
			dictionary[key] = value;
			return oldVal;
		}

		public static void clear<T, U>(this Dictionary<T, U> dictionary)
		{
			dictionary.Clear();
		}

		public static string getMessage(this Exception ex)
		{
			return ex.Message;
		}


		public static long currentTimeMillis()
		{
			// Measured from the local clock; the cast drops fractional milliseconds.
			return (long)(DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds;
		}
	}

	static class Integer
	{
		public const int MAX_VALUE = int.MaxValue;
		public static string toHexString(int value)
		{
			// "X" gives uppercase digits with no prefix, and negatives print as their 32-bit two's
			// complement, e.g. 255 gives "FF" and -1 gives "FFFFFFFF".
			return value.ToString("X", CultureInfo.InvariantCulture);
		}
	}
}
