/*
 * Provides in-place quicksort and binary-search extension methods over IList<T> and T[]. QuickSort
 * partitions a range around its middle element and recurses into each side. The searches expect
 * data sorted by the same comparer and return a matching index, or the complemented insertion
 * point when absent; ForInsert variants undo that complement, and FixPositionOfOrderedList uses
 * them to re-place one changed item.
 */
using SmartAssembly.Attributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using C1.LiveLinq.Tracking;
using C1.LiveLinq.Tracking.Expressions;
using C1.LiveLinq.Utils;
using System.Linq.Expressions;
using C1.LiveLinq.Tracking.Linq;
using System.Linq;
using Expression = System.Linq.Expressions.Expression;


namespace C1.LiveLinq
{
  [DoNotPrune]
  [DoNotObfuscate]
  static class Algorithms
  {
    public static void QuickSort<T>(this IList<T> list)
    {
      QuickSort(list, Comparer<T>.Default);
    }
    public static void QuickSort<T>(this IList<T> list, IComparer<T> comparer)
    {
      Argument.NotNull(list, "list");
      Argument.NotNull(comparer, "comparer");
      // Lists of zero or one item are already sorted; returning here also keeps right from
      // becoming -1.
      if (list.Count < 2)
      {
        return;
      }
      QuickSort(list, comparer, 0, list.Count - 1);
    }
    internal static void QuickSort<T>(
        this IList<T> list, IComparer<T> comparer,
        int left, int right)
    {
      if (left == right)
      {
        return;
      }
      var i = left;
      var j = right;
      // Middle index as an offset from i so i + j cannot overflow; i=2, j=7 gives m=4.
      var m = i + ((j - i) >> 1);
      var pivot = list[m];
      while (i < j)
      {
        while (comparer.Compare(list[i], pivot) < 0)
        {
          i++;
        }
        while (comparer.Compare(list[j], pivot) > 0)
        {
          j--;
        }
        // Swap the out-of-order pair and step past both; when the scans meet on one element it
        // swaps with itself, pushing i past j.
        if (i <= j)
        {
          var tmp = list[i];
          list[i] = list[j];
          list[j] = tmp;
          i++;
          j--;
        }
      }
      // Recurse only into sides left..j and i..right that still hold two or more elements.
      if (left < j)
      {
        QuickSort(list, comparer, left, j);
      }
      if (i < right)
      {
        QuickSort(list, comparer, i, right);
      }
    }
    #region Binary search and post-binary fixups

    /// <summary>
    /// Buffers and sorts the sequence, returning the buffer's Items and Count as an
    /// array-plus-count pair.
    /// </summary>
    static void ToSortedArray<T>(this IEnumerable<T> sequence, IComparer<T> comparer, out T[] array, out int count)
    {
      var buffer = new Buffer<T>(sequence);
      buffer.Sort(comparer);
      array = buffer.Items;
      count = buffer.Count;
    }

    // array is sorted by comparer.
    // found -> index of item
    // not found -> invert index for insert
    internal static int BinarySearchForInsert<T>(this T[] array, int startAt, int count, IComparer<T> comparer, T item)
    {
      var ordinal = array.BinarySearch(startAt, count, comparer, item);
      if (ordinal < 0)
      {
        // A negative result is the complemented insertion point; either way the index returned
        // keeps the array ordered if item is inserted there.
        ordinal = ~ordinal;
      }
      return ordinal;
    }
    // array is sorted by comparer.
    // found -> index of item
    // not found -> invert index for insert
    internal static int BinarySearch<T>(this T[] array, int startAt, int count, IComparer<T> comparer, T item)
    {
      var length = array.Length;
      if (count < 1)
      {
        return ~startAt;
      }
      var left = startAt;
      var right = startAt + count - 1;
      int compared;
      // An item greater than the last element is placed after it without entering the loop;
      // startAt 0 and count 3 give ~3.
      if ((compared = comparer.Compare(item, array[right])) > 0)
      {
        return ~(right + 1);
      }
      // With [1,3,5] and item 4: middle 1 holds 3, so left=2; middle 2 holds 5, so right=1; the
      // loop ends returning ~2 = -3. With duplicates any equal index may come back.
      do
      {
        var ordinal = left + ((right - left) >> 1);
        compared = comparer.Compare(item, array[ordinal]);
        if (compared == 0)
        {
          return ordinal;
        }
        else if (compared > 0)
        {
          left = ordinal + 1;
        }
        else
        {
          right = ordinal - 1;
        }
      } while (left <= right);
      return ~left;
    }
    internal static int BinarySearchForInsert<T>(this IList<T> list, T item)
    {
      return list.BinarySearchForInsert(Comparer<T>.Default, item);
    }
    [DoNotObfuscate]
    [DoNotPrune]
    internal static int BinarySearchForInsert<T>(this IList<T> list, IComparer<T> comparer, T item)
    {
      return list.BinarySearchForInsert(0, list.Count, comparer, item);
    }
    internal static int BinarySearchForInsert<T>(this IList<T> list, int startAt, int count, IComparer<T> comparer, T item)
    {
      var ordinal = list.BinarySearch(startAt, count, comparer, item);
      if (ordinal < 0)
      {
        ordinal = ~ordinal;
      }
      return ordinal;
    }
    [DoNotPrune]
    [DoNotObfuscate]
    internal static int BinarySearch<T, TKey>(this IList<T> list, TKey key, Func<T, TKey> keySelector)
    {
      var comparer = Comparer<TKey>.Default;
      // Compares key with each element's key in item-versus-element order, so the list must be
      // sorted ascending by keySelector.
      return list.BinarySearch(0, list.Count, x => comparer.Compare(key, keySelector(x)));
    }
    // returns negative value if item is not in the list.
    // if so the result is bitwise complement of the insertion ordinal
    internal static int BinarySearch<T>(this IList<T> list, IComparer<T> comparer, T item)
    {
      return list.BinarySearch(0, list.Count, comparer, item);
    }

    // expects list to be sorted by the given comparer
    // returns negative value if item is not in the list.
    // if so the result is bitwise complement of the insertion ordinal
    internal static int BinarySearch<T>(this IList<T> list, int startAt, int count, IComparer<T> comparer, T item)
    {
      return list.BinarySearch(startAt, count, x => comparer.Compare(item, x));
    }
    /// <summary>
    /// compare(x) gives the sign of the sought value relative to x; the steps match the array
    /// overload above.
    /// </summary>
    internal static int BinarySearch<T>(this IList<T> list, int startAt, int count, Func<T, int> compare)
    {
      if (count < 1)
      {
        return ~startAt;
      }
      var left = startAt;
      var right = startAt + count - 1;
      int compared;
      if ((compared = compare(list[right])) > 0)
      {
        return ~(right + 1);
      }
      do
      {
        var ordinal = left + ((right - left) >> 1);
        compared = compare(list[ordinal]);
        if (compared == 0)
        {
          return ordinal;
        }
        else if (compared > 0)
        {
          left = ordinal + 1;
        }
        else
        {
          right = ordinal - 1;
        }
      } while (left <= right);
      return ~left;
    }

    internal static int BinarySearchWithNonUniqueKeys<T>(this IList<T> list, IComparer<T> comparer, T item)
    {
      return list.BinarySearchWithNonUniqueKeys(0, list.Count, comparer, item);
    }
    internal static int BinarySearchWithNonUniqueKeys<T>(this IList<T> list, int startAt, int count, IComparer<T> comparer, T item)
    {
      return list.BinarySearchWithNonUniqueKeys(startAt, count, comparer, item, EqualityComparer<T>.Default);
    }
    internal static int BinarySearchWithNonUniqueKeys<T>(this IList<T> list, int startAt, int count, IComparer<T> comparer, T item, IEqualityComparer<T> equalityComparer)
    {
      // One comparer-equal element is found first; -1 (~0) is returned when none exists, which,
      // unlike BinarySearch, is not an insertion point.
      var mid = list.BinarySearch(startAt, count, comparer, item);
      if (mid < 0)
      {
        return ~0;
      }
      // Scan the run of comparer-equal elements forward from mid, then backward from mid - 1,
      // returning the first that equalityComparer also accepts.
      int i = mid;
      do
      {
        if (equalityComparer.Equals(list[i], item))
        {
          return i;
        }
        i++;
      } while (i < startAt + count && comparer.Compare(list[i], item) == 0);
      i = mid - 1;
      while (i >= startAt && comparer.Compare(list[i], item) == 0)
      {
        if (equalityComparer.Equals(list[i], item))
        {
          return i;
        }
        i--;
      }
      return ~0;
    }
    internal static int FixPositionOfOrderedList<T>(this IList<T> list, int ordinal, IComparer<T> comparer)
    {
      var item = list[ordinal];
      // The item stays put when neither neighbour is out of order with it; ends check only their
      // one neighbour.
      if ((ordinal == 0 || comparer.Compare(item, list[ordinal - 1]) >= 0)
        && (ordinal == list.Count - 1 || comparer.Compare(item, list[ordinal + 1]) <= 0))
      {
        return ordinal;
      }
      // Otherwise remove, search and reinsert: [1,4,6] with item 0 changed to 7 fails the check,
      // [4,6] yields slot 2, and 2 is returned for [4,6,7].
      list.RemoveAt(ordinal);
      ordinal = list.BinarySearchForInsert(comparer, item);
      list.Insert(ordinal, item);
      return ordinal;
    }
    #endregion

  }
}
