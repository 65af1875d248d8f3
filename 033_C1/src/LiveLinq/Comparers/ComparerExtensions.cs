using System;
using System.Collections.Generic;
using System.Globalization;

namespace C1.LiveLinq.Comparers
{
    /// <summary>
    /// Builds the comparers that sort views and check orders: from comparisons and key
    /// selectors, reversed, and chained.
    /// </summary>
    internal static class ComparerExtensions
    {
        /// <summary>
        /// Compares with each comparer in turn; the first that finds a difference decides.
        /// </summary>
        internal sealed class CompositeComparer<T> : IComparer<T>
        {
            private readonly IComparer<T>[] _comparers;

            public CompositeComparer(params IComparer<T>[] comparers)
            {
                _comparers = comparers;
            }

            public int Compare(T x, T y)
            {
                foreach (var comparer in _comparers)
                {
                    int result = comparer.Compare(x, y);
                    if (result != 0)
                        return result;
                }
                return 0;
            }
        }

        private sealed class ComparisonComparer<T> : IComparer<T>
        {
            private readonly Comparison<T> _comparison;

            public ComparisonComparer(Comparison<T> comparison)
            {
                _comparison = comparison;
            }

            public int Compare(T x, T y)
            {
                return _comparison(x, y);
            }
        }

        public static IComparer<T> CreateComparer<T>(this Comparison<T> comparison)
        {
            return new ComparisonComparer<T>(comparison);
        }

        public static IComparer<T> Negate<T>(this IComparer<T> comparer)
        {
            return new ComparisonComparer<T>((x, y) => comparer.Compare(y, x));
        }

        /// <summary>
        /// Compares items by the keys that the selector gives them.
        /// </summary>
        public static IComparer<TItem> Project<TItem, TKey>(this IComparer<TKey> comparer, Func<TItem, TKey> keySelector)
        {
            return new ComparisonComparer<TItem>((x, y) => comparer.Compare(keySelector(x), keySelector(y)));
        }

        /// <summary>
        /// The comparer that uses the second comparer where the first finds no difference.
        /// </summary>
        public static IComparer<T> Add<T>(this IComparer<T> first, IComparer<T> second)
        {
            return new CompositeComparer<T>(first, second);
        }

        /// <summary>
        /// The natural order of T; strings go by the culture's rules. With nullsFirst a null
        /// sorts before every value, otherwise after.
        /// </summary>
        public static IComparer<T> GetDefaultComparer<T>(bool nullsFirst, CultureInfo culture)
        {
            IComparer<T> comparer = typeof(T) == typeof(string)
                ? (IComparer<T>)(object)StringComparer.Create(culture, false)
                : Comparer<T>.Default;
            if (typeof(T).IsValueType && Nullable.GetUnderlyingType(typeof(T)) == null)
                return comparer;
            int nullOrder = nullsFirst ? -1 : 1;
            return new ComparisonComparer<T>((x, y) =>
            {
                if (x == null)
                    return y == null ? 0 : nullOrder;
                if (y == null)
                    return -nullOrder;
                return comparer.Compare(x, y);
            });
        }

        public static IComparer<T> CreateItemComparer<T, TKey>(this Func<T, TKey> keySelector, CultureInfo culture)
        {
            return keySelector.CreateItemComparer(true, culture);
        }

        public static IComparer<T> CreateItemComparer<T, TKey>(this Func<T, TKey> keySelector, bool ascending, CultureInfo culture)
        {
            var comparer = GetDefaultComparer<TKey>(true, culture).Project(keySelector);
            return ascending ? comparer : comparer.Negate();
        }
    }
}
