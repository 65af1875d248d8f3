using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using FennoRa.RichTextBox.Documents;

namespace FennoRa.RichTextBox
{
  internal static class Algorithms
  {
    /// <summary>
    /// Returns range of values that intersect current range.
    /// </summary>
    /// <typeparam name="T">Container type.</typeparam>
    /// <typeparam name="T2">Type of container value (should be comparable).</typeparam>
    /// <param name="list">Container.</param>
    /// <param name="itemStart">Function that returns start value of item.</param>
    /// <param name="itemEnd">Function that returns end value of item.</param>
    /// <param name="start">Start value of current range.</param>
    /// <param name="end">End value of current range.</param>
    /// <returns>Intersected range.</returns>
    /// <remarks>
    /// If start and end ranges are equal and intersect existing range, method return range of items that contain given one (or empty if thereis no such elements).
    /// </remarks>
    public static IEnumerable<T> FindRange<T, T2>(IList<T> list, Func<T, T2> itemStart, Func<T, T2> itemEnd, T2 start, T2 end)
        where T2: IComparable<T2>
    {
      // FindValue returns -1 when the list starts after start; clamping to 0 begins the scan at
      // the first item instead of skipping everything.
      int start_pos = Math.Max(FindValue(list, itemStart, itemEnd, start), 0);

      for (int i = start_pos; i < list.Count; i++)
      {
        var item = list[i];
        // Items are assumed sorted by start, so the first item beginning at or after end (after end
        // when start equals end) ends the scan. Example: starts 0, 5, 10 with end 10 yield the first two.
        if (itemStart(item).CompareTo(end) > 0 || (itemStart(item).CompareTo(end) == 0 && start.CompareTo(end) != 0)) break;

        yield return item;
      }
    }

    public static int FindValue<T, T2>(IList<T> list, Func<T, T2> itemStart, Func<T, T2> itemEnd, T2 value)
        where T2: IComparable<T2>
    {
      // Binary search over items sorted by start; returns the index of the item containing value,
      // -1 if value lies before the first item, or Count if after the last or not found.
      T last = list.LastOrDefault();

      if (list.Count==0 || itemEnd(last).CompareTo(value) < 0) return list.Count;
      if (itemStart(list.First()).CompareTo(value) > 0) return -1;

      int left = 0;
      int right = list.Count;

      while (right - left > 0)
      {
        int pos = (left + right) / 2;
        T item = list[pos];

        // An item is treated as covering up to the next item's start, so gaps between items belong
        // to the earlier one; the last item uses its own end.
        T2 next = pos < list.Count - 1 ? itemStart(list[pos+1]) : itemEnd(item);
        var val = value.CompareTo(next);
        // A value equal to the next start belongs to the next item, except at the last item, where
        // it still counts as inside.
        if (val > 0 || (val == 0 && !item.Equals(last)))
        {
          // With one slot left, setting left to right ends the loop rather than looping forever on
          // the same pos.
          if (right - left > 1)
            left = pos;
          else
            left = right; // stop
        }
        else if (itemStart(item).CompareTo(value) > 0) right = pos;
        else return pos;
      }

      return list.Count; // not found
    }

    [SuppressMessage("ReSharper", "ConditionIsAlwaysTrueOrFalse")]
    private struct RangesEnumerator
    {
      IEnumerator<C1TextRange> enumerator;
      bool hadNext;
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
        // Positions the walker on the first range, or on an empty final gap when the sequence is
        // empty.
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
            // HasNext goes false only after the trailing gap is consumed; Start = End leaves an
            // empty segment.
            HasNext = false;
            Start = End;
          }
        }
      }
    }

    /// <summary>
    /// Yields the parts covered by exactly one of the two sorted range sequences; both sequences
    /// must belong to the same document.
    /// </summary>
    internal static IEnumerable<C1TextRange> SymmetricDifference(IEnumerable<C1TextRange> ranges1, IEnumerable<C1TextRange> ranges2)
    {
      var range1 = new RangesEnumerator(ranges1);
      var range2 = new RangesEnumerator(ranges2);

      // If either sequence is empty the difference is just both inputs concatenated.
      if (!(range1.HasNext && range2.HasNext))
      {
        foreach (var range in ranges1)
          yield return range;
        foreach (var range in ranges2)
          yield return range;
        yield break;
      }

      while (true)
      {
        if (range2.HasNext)
        {
          // Swapping keeps range1 as the segment that starts first, so only it advances each pass.
          if (!range1.HasNext || range2.Start < range1.Start)
          {
            var ts = range1;
            range1 = range2;
            range2 = ts;
          }
        }

        if (range1.End > range2.End)
        {
          // Equal Inside flags mean both are inside or both outside, so the stretch before the
          // other segment starts is covered by exactly one side.
          if (range1.Inside == range2.Inside && range1.Start != range2.Start)
            yield return new C1TextRange(range1.Start, range2.Start);
        }
        else if (range1.End < range2.Start)
        {
          if (range1.Inside == range2.Inside)
            yield return new C1TextRange(range1.Start, range1.End);
        }
        else
        {
          if (range1.Inside == range2.Inside && range1.Start != range2.Start)
            yield return new C1TextRange(range1.Start, range2.Start);
        }

        range1.MoveNext();

        if (!range1.HasNext && !range2.HasNext) break;
      }
    }

    /// <summary>
    /// Splits a sequence into runs where each adjacent pair satisfies compare; e.g. 1,2,3,7,8 with
    /// b == a + 1 gives [1,2,3] and [7,8]. Empty input yields no groups.
    /// </summary>
    public static IEnumerable<IEnumerable<T>> GroupSequences<T>(this IEnumerable<T> enumerable, Func<T, T, bool> compare)
    {
      IEnumerator<T> enumerator = enumerable.GetEnumerator();
      bool hasNext = enumerator.MoveNext();
      while (hasNext)
      {
        var sequence = new List<T>();
        T value;
        do
        {
          value = enumerator.Current;
          sequence.Add(value);
        }
        while ((hasNext = enumerator.MoveNext()) && compare(value, enumerator.Current));

        yield return sequence;
      }
    }
  }
}
