/*
 * Binary search and sweep helpers for ranges sorted by start and not overlapping. FindValue
 * locates the range holding a position, and FindRange walks forward from it. SymmetricDifference
 * sweeps two sorted C1TextRange sequences, turning each one into alternating inside and outside
 * segments through RangesEnumerator. GroupSequences splits a sequence into runs of neighbours that
 * a comparer accepts.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    internal static class Algorithms
    {
        /// <summary>
        /// Range can be empty.
        /// </summary>
        public static IEnumerable<T> FindRange<T,T2>(IList<T> list, Func<T, T2> itemStart, Func<T, T2> itemEnd, T2 start, T2 end) where T2 : IComparable<T2>
        {
            // FindValue gives -1 before the first range, which is clamped to 0, and Count past the
            // last end, which yields nothing.
            for (int INDEX = System.Math.Max(FindValue<T,T2>(list, itemStart, itemEnd, start), 0), INDEX1 = INDEX; INDEX1 < list.Count; INDEX1++)
            {
                T item = list[INDEX1];
                // A range that begins exactly at end is included only for an empty query: over
                // [0,3),[5,8), the query [2,5) yields only [0,3), while [5,5) yields [5,8).
                if (itemStart(item).CompareTo(end) > 0 || (itemStart(item).CompareTo(end) == 0 && start.CompareTo(end) != 0))
                    break;

                yield return item;
            }
        }

        public static int FindValue<T, T2>(IList<T> list, Func<T, T2> itemStart, Func<T, T2> itemEnd, T2 value) where T2 : IComparable<T2>
        {
            var lastItem = list.LastOrDefault();

            // An empty list or a value after the last end gives Count, and a value before the
            // first start gives -1; a value equal to the last end still counts as inside the last
            // range.
            if (list.Count == 0 || itemEnd(lastItem).CompareTo(value) < 0)
                return list.Count;

            var first = itemStart(list.First());
            if (first.CompareTo(value) > 0)
                return -1;

            int lower = 0;
            int upper = list.Count;
            while (upper - lower > 0)
            {
                // Each probe compares value with the next range's start, or with its own end for
                // the last range, so a value in a gap resolves to the earlier range: over
                // [0,3),[5,8), 4 gives 0 and 5 gives 1.
                var test = (lower + upper) / 2;
                var current = list[test];

                T2 t = (test < list.Count - 1) ?
                    itemStart(list[test + 1]) : itemEnd(current);

                int result = value.CompareTo(t);
                // Equality with the next start moves right, because that position opens the next
                // range.
                if (result > 0 || result == 0 && !current.Equals(lastItem))
                {
                    if (upper - lower > 1)
                    {
                        lower = test;
                    }
                    else
                    {
                        lower = upper;
                    }
                }
                else if (itemStart(current).CompareTo(value) > 0)
                {
                    upper = test;
                }
                else
                {
                    return test;
                }
            }

            return list.Count;
        }

        public static IEnumerable<IEnumerable<T>> GroupSequences<T>(this IEnumerable<T> enumerable, Func<T, T, bool> compare)
        {
            var enumerator = enumerable.GetEnumerator();

            bool hasNext = enumerator.MoveNext();
            while (hasNext)
            {
                var sequence = new List<T>();
                T value;
                bool innerHasNext;

                do
                {
                    // The item that fails compare is not lost: the enumerator still points at it,
                    // so it opens the next run, e.g. 1,2,3,5,6 with b==a+1 gives [1,2,3] and
                    // [5,6].
                    value = enumerator.Current;
                    sequence.Add(value);
                }
                while ((hasNext = innerHasNext = enumerator.MoveNext()) && compare(value, enumerator.Current));

                yield return sequence;
            }
        }

        /// <summary>
        /// Each range is a segment with Inside true, and each gap up to the next range's start has
        /// Inside false. After the last range comes a gap to the document's ContentEnd, then a
        /// final step sets HasNext false with Start equal to End.
        /// </summary>
        private struct RangesEnumerator
        {
            private IEnumerator<C1TextRange> enumerator;
            private bool hadNext;

            public bool HasNext;
            public bool Inside;
            public C1TextPointer Start;
            public C1TextPointer End;

            public RangesEnumerator(IEnumerable<C1TextRange> ranges)
            {
                enumerator = ranges.GetEnumerator();

                Inside = false;
                HasNext = true;
                hadNext = enumerator.MoveNext();

                Start = End = null;

                // Called once here so the first range, not a gap, is current; with no ranges,
                // HasNext is false at once.
                MoveNext();
            }

            public void MoveNext()
            {
                if (Inside)
                {
                    Inside = false;
                    Start = End;
                    hadNext = enumerator.MoveNext();
                    End = hadNext ? enumerator.Current.Start : Start.Element.Root.ContentEnd;
                }
                else
                {
                    if (hadNext)
                    {
                        Inside = true;
                        Start = enumerator.Current.Start;
                        End = enumerator.Current.End;
                    }
                    else
                    {
                        Inside = true;
                        HasNext = false;
                        Start = End;
                    }
                }
            }
        }

        internal static IEnumerable<C1TextRange> SymmetricDifference(IEnumerable<C1TextRange> ranges1, IEnumerable<C1TextRange> ranges2)
        {
            var re1 = new RangesEnumerator(ranges1);
            var re2 = new RangesEnumerator(ranges2);

            // With either input empty, the difference is both inputs yielded in turn.
            if (!re1.HasNext || !re2.HasNext)
            {
                foreach (var range in ranges1)
                    yield return range;

                foreach (var range in ranges2)
                    yield return range;

                yield break;
            }

            while(re1.HasNext || re2.HasNext)
            {
                if(re2.HasNext)
                    if (!re1.HasNext || re2.Start < re1.Start)
                    {
                        var re = re1;
                        re1 = re2;
                        re2 = re;
                    }

                // Segments alternate, so the span just before re2.Start lies in re2's opposite
                // state; equal Inside flags therefore mean exactly one input covers that span, and
                // it is yielded.
                if(re1.End > re2.End)
                {
                    if (re1.Inside == re2.Inside && re1.Start != re2.Start)
                    {
                        yield return new C1TextRange(re1.Start, re2.Start);
                    }
                }
                else if(re1.End < re2.Start)
                {
                    if (re1.Inside == re2.Inside)
                    {
                        yield return new C1TextRange(re1.Start, re1.End);
                    }
                }
                else
                {
                    if (re1.Inside == re2.Inside && re1.Start != re2.Start)
                    {
                        yield return new C1TextRange(re1.Start, re2.Start);
                    }
                }

                // Only re1 advances; the rest of an overlap is settled on later passes after the
                // swap.
                re1.MoveNext();
            }
        }
    }
}
