/*
 * Converts change kinds between the RowChangeType and SourceChangeType enumerations in both
 * directions, as extension methods, and provides a generic swap of two variables. The two
 * conversions are not exact inverses, because RowChangeType has a Replace value that
 * SourceChangeType lacks.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace C1.LiveLinq.LiveViews
{
    static class HelperExtensions
    {
        public static SourceChangeType ToSourceChangeType(this RowChangeType changeType)
        {
            switch (changeType)
            {
                case RowChangeType.Add:
                    return SourceChangeType.Add;
                case RowChangeType.Modify:
                case RowChangeType.Replace:     // map replace to modify
                    return SourceChangeType.Modify;
                case RowChangeType.Remove:
                    return SourceChangeType.Remove;
                case RowChangeType.Reset:
                    return SourceChangeType.Reset;

                // Any value outside the cases listed, such as an integer cast to the enum, throws
                // rather than passing through unmapped.
                default:
                    throw new ArgumentOutOfRangeException("changeType");
            }
        }
        /// <summary>
        /// Never yields RowChangeType.Replace, so a Replace converted there and back comes out as
        /// Modify.
        /// </summary>
        public static RowChangeType ToRowChangeType(this SourceChangeType changeType)
        {
            switch (changeType)
            {
                case SourceChangeType.Add:
                    return RowChangeType.Add;
                case SourceChangeType.Modify:
                    return RowChangeType.Modify;
                case SourceChangeType.Remove:
                    return RowChangeType.Remove;
                case SourceChangeType.Reset:
                    return RowChangeType.Reset;

                default:
                    throw new ArgumentOutOfRangeException("changeType");
            }
        }
        /// <summary>
        /// Exchanges the caller's two variables through a temporary; both are passed by reference,
        /// so the change shows at the call site.
        /// </summary>
        public static void Swap<T>(ref T a, ref T b)
        {
            var temp = a;
            a = b;
            b = temp;
        }
    }
}
