using System;
using System.Windows;

namespace FennoRa.Chart3D
{
    /// <summary>
    /// The axes' and legend's helpers: degrees, "nice" numbers for tick spacing and label
    /// precision (as the suite's other charts compute them), and the size an element asks for.
    /// </summary>
    internal static class Utils
    {
        /// <summary>Radians in a degree.</summary>
        public const double PIdiv180 = Math.PI / 180;

        /// <summary>
        /// The number of decimals for labels of a range: the negated power of ten of the range, plus
        /// one where the range's leading part is under 3.
        /// </summary>
        public static int NicePrecision(double range)
        {
            if (range <= 0d)
                return 0;
            int expon = (int)SignedFloor(Math.Log10(range));
            double frac = range / Math.Pow(10, expon);
            if (frac < 3)
                expon = -expon + 1;
            return expon;
        }

        /// <summary>
        /// Rounds x, in units of 10^exp, to 1, 2, 5 or 10 units: to the nearest when round is true,
        /// else up.
        /// </summary>
        public static double NiceNumber(double x, int exp, bool round)
        {
            if (x == 0)
                return x;
            if (x < 0)
                x = -x;
            double fraction = x / Math.Pow(10, exp);
            double nice = 10;
            if (round)
            {
                if (fraction < 1.5)
                    nice = 1;
                else if (fraction < 3)
                    nice = 2;
                else if (fraction < 7)
                    nice = 5;
            }
            else if (fraction <= 1)
                nice = 1;
            else if (fraction <= 2)
                nice = 2;
            else if (fraction <= 5)
                nice = 5;
            return nice * Math.Pow(10, exp);
        }

        /// <summary>Rounds x up to 1, 2, 5 or 10 times its own power of ten.</summary>
        public static double NiceTickNumber(double x)
        {
            if (x == 0)
                return x;
            if (x < 0)
                x = -x;
            int expon = (int)SignedFloor(Math.Log10(x));
            double fraction = x / Math.Pow(10, expon);
            double nice = 10;
            if (fraction <= 1)
                nice = 1;
            else if (fraction <= 2)
                nice = 2;
            else if (fraction <= 5)
                nice = 5;
            return nice * Math.Pow(10, expon);
        }

        /// <summary>The size that an element (a label not yet laid out) asks for.</summary>
        public static Size GetSize(UIElement element)
        {
            element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return element.DesiredSize;
        }

        // the floor towards zero
        static double SignedFloor(double value)
        {
            return value < 0 ? Math.Ceiling(value) : Math.Floor(value);
        }
    }
}
