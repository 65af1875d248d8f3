/*
 * Extension methods return a Point's X and Y as ints, the cast cutting toward zero (3.7 gives 3).
 */
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.Extended
{
    internal static class Helpers
    {
        internal static int X(this Point p)
        {
            return (int)p.X;
        }

        internal static int Y(this Point p)
        {
            return (int)p.Y;
        }
    }
}
