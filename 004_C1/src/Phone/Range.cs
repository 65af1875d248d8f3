using System;
using System.Collections.Generic;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// A closed range of values, both bounds included.
    /// </summary>
    public class Range<T> : IComparable<Range<T>> where T : IComparable<T>
    {
        public Range(T lowerBound, T upperBound)
        {
            LowerBound = lowerBound;
            UpperBound = upperBound;
        }

        public T LowerBound { get; private set; }

        public T UpperBound { get; private set; }

        /// <summary>
        /// Gets the number of values in a range of integers.
        /// </summary>
        public int Length
        {
            get { return Convert.ToInt32(UpperBound) - Convert.ToInt32(LowerBound) + 1; }
        }

        /// <summary>
        /// Whether the two ranges overlap or touch, so that they join into one range.
        /// </summary>
        public bool IsContiguousWith(Range<T> other)
        {
            return LowerBound.CompareTo(other.UpperBound) <= 0 && other.LowerBound.CompareTo(UpperBound) <= 0
                || Convert.ToInt64(UpperBound) + 1 == Convert.ToInt64(other.LowerBound)
                || Convert.ToInt64(other.UpperBound) + 1 == Convert.ToInt64(LowerBound);
        }

        /// <summary>
        /// The smallest range that holds both ranges.
        /// </summary>
        public static Range<T> operator |(Range<T> a, Range<T> b)
        {
            return new Range<T>(a.LowerBound.CompareTo(b.LowerBound) <= 0 ? a.LowerBound : b.LowerBound,
                a.UpperBound.CompareTo(b.UpperBound) >= 0 ? a.UpperBound : b.UpperBound);
        }

        /// <summary>
        /// Orders ranges by their lower, then their upper bound.
        /// </summary>
        public int CompareTo(Range<T> other)
        {
            int result = LowerBound.CompareTo(other.LowerBound);
            return result != 0 ? result : UpperBound.CompareTo(other.UpperBound);
        }

        public bool Contains(T value)
        {
            return LowerBound.CompareTo(value) <= 0 && value.CompareTo(UpperBound) <= 0;
        }

        /// <summary>
        /// Gets what is left of this range once the values of another are taken out: none, one or
        /// two ranges, in order.
        /// </summary>
        /// <param name="other">The range to take out.</param>
        /// <param name="next">Gives the value that follows a value.</param>
        /// <param name="previous">Gives the value that precedes a value.</param>
        public IEnumerable<Range<T>> Substract(Range<T> other, Func<T, T> next, Func<T, T> previous)
        {
            if (other.UpperBound.CompareTo(LowerBound) < 0 || UpperBound.CompareTo(other.LowerBound) < 0)
            {
                yield return this;
                yield break;
            }
            if (LowerBound.CompareTo(other.LowerBound) < 0)
            {
                yield return new Range<T>(LowerBound, previous(other.LowerBound));
            }
            if (other.UpperBound.CompareTo(UpperBound) < 0)
            {
                yield return new Range<T>(next(other.UpperBound), UpperBound);
            }
        }
    }
}
