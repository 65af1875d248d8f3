/*
 * Helpers for doubles in which NaN means "not specified", for tolerance-based comparisons, and for
 * converting degrees to radians.
 */
using System;
using System.Windows;

namespace FennoRa.Carousel
{
    internal static class NumberUtils
    {
        public const double NotSpecifiedDouble = double.NaN;
        private const double EqualityVariance = 1E-10;

        public static Size NotSpecifiedSize
        {
            get
            {
                return _notSpecifiedSize;
            }
        }

        public static bool IsSpecifiedDouble(double d)
        {
            // NaN and both infinities all count as unspecified, so each dimension of
            // NotSpecifiedSize fails this check.
            return !double.IsNaN(d) && !double.IsInfinity(d);
        }

        public static bool ApproxEqual(double d1, double d2)
        {
            // The tolerance is absolute rather than relative: 1.0 and 1.0 + 5e-11 compare equal,
            // and NaN never equals anything.
            return Math.Abs(d1 - d2) < EqualityVariance;
        }

        public static bool ApproxEqualOrLess(double d1, double d2)
        {
            return ApproxEqual(d1, d2) || d1 < d2;
        }

        public static bool ApproxEqualOrGreater(double d1, double d2)
        {
            return ApproxEqual(d1, d2) || d1 > d2;
        }

        public static double DegreeToRadian(double degrees)
        {
            // For example, 180 degrees gives Math.PI and 90 gives Math.PI / 2.
            return (degrees * Math.PI) / 180.0;
        }

        private static readonly Size _notSpecifiedSize = new Size(NotSpecifiedDouble, NotSpecifiedDouble);
    }
}
