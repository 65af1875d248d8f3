/*
 * Converts a boxed value in place to a requested type, turning null and DBNull into each other as
 * the flags say. Failure is reported as a returned exception instead of being thrown;
 * ConvertToType wraps the same logic and throws that exception.
 */
using System;
using System.Windows;

namespace FennoRa.Schedule
{
    internal static class DataValueUtils
    {
        /// <summary>
        /// True for null, empty, or whitespace-only text such as three spaces.
        /// </summary>
        internal static bool EmptyOrSpaceString(this string s)
        {
            return string.IsNullOrEmpty(s) || string.IsNullOrEmpty(s.Trim());
        }

        internal static void ConvertToType(ref object value, Type type, System.Globalization.CultureInfo cultureInfo)
        {
            Exception ex = TryConvertToType(ref value, type, cultureInfo);
            if (ex != null)
                throw ex;
        }

        internal static Exception TryConvertToType(ref object value, Type type, System.Globalization.CultureInfo cultureInfo)
        {
            return TryConvertToType(ref value, type, cultureInfo, true, false);
        }

        /// <summary>
        /// Returns null both on success and when the value is left untouched, including values that
        /// are not IConvertible.
        /// </summary>
        internal static Exception TryConvertToType(ref object value, Type type, System.Globalization.CultureInfo cultureInfo, bool nullToDbNull, bool dbNullToNull)
        {
            Exception ex = null;
            try
            {
                if (value == null)
                {
                    if (nullToDbNull)
                        value = Convert.DBNull;
                    return null;
                }
                if (value.Equals(Convert.DBNull))
                {
                    if (dbNullToNull)
                        value = null;
                    return null;
                }

                Type sourceType = value.GetType();
                // A value already of the target type, or of a class derived from it, is kept as
                // is.
                if (sourceType == type || sourceType.IsSubclassOf(type))
                    return null;

                if (type == typeof(TimeSpan))
                {
                    if (sourceType == typeof(string))
                    {
                        value = TimeSpan.Parse((string)value);
                        return null;
                    }

                    // Non-string values are read as ticks with the invariant culture, e.g.
                    // 600000000 becomes one minute; if that conversion throws, the value stays
                    // unchanged and no error is reported.
                    try
                    {
                        long ticks = Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture);
                        value = TimeSpan.FromTicks(ticks);
                    }
                    catch
                    {
                    }

                    return null;
                }

                if (value is IConvertible)
                    value = Convert.ChangeType(value, type, cultureInfo);
            }
            catch (Exception exception)
            {
                ex = exception;
            }
            return ex;
        }
    }
}
