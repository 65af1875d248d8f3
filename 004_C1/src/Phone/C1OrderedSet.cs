using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
  /// <summary>
  /// Represents a collection of ordered integer values
  /// </summary>
  public class C1OrderedSet : IOrderedSet<int>
  {
    private List<Range<int>> ranges;

    #region Initialization

    /// <summary>
    /// Initializes a new instance of the <see cref="C1OrderedSet" /> class.
    /// </summary>
    public C1OrderedSet()
    {
      this.ranges = new List<Range<int>>();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="C1OrderedSet" /> class 
    /// based on the specified <see cref="C1OrderedSet" />.
    /// </summary>
    /// <param name="set">Existing set to clone from.</param>
    public C1OrderedSet(C1OrderedSet set)
      : this()
    {
      foreach (var range in set.ranges)
      {
        this.ranges.Add(new Range<int>(range.LowerBound, range.UpperBound));
      }
    }
    #endregion Initialization
    #region Implementation of IOrderedSet<int>

    /// <summary>
    /// Gets selected index by position including ranges.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <returns>Correct index in reguards with ranges.</returns>
    public int this[int index]
    {
      get
      {
        // Looks up the n-th value in ascending order by walking range lengths. For example, with
        // [2-4] and [8-9], position 3 gives 8 and position 5 gives -1.
        int offset = 0;
        foreach (var range in this.ranges)
        {
          int rangeLength = range.Length;
          if (offset + rangeLength > index)
          {
            return index - offset + range.LowerBound;
          }
          else
          {
            offset += rangeLength;
          }
        }
        return -1;
      }
    }

    /// <summary>
    /// Adds an int item to the set.
    /// </summary>
    /// <param name="item">The int to add.</param>
    public void Add(int item)
    {
      this.Add(new Range<int>(item, item));
    }

    internal void Add(Range<int> range)
    {
      this.ranges.Add(range);
      // Sorting and merging keep the ranges ordered and non-overlapping, and Count and the indexer
      // rely on that.
      this.Coalesce();
      this.JoinRanges();
    }

    /// <summary>
    /// Adds a set of ints to this set. The union of the two sets will then contain all ints found in both sets.
    /// </summary>
    /// <param name="set">The set to add.</param>
    public void Add(C1OrderedSet set)
    {
      foreach (var range in set.ranges)
      {
        this.Add(range);
      }
    }
    /// <summary>
    /// Adds an interval of ints to the set.
    /// </summary>
    /// <param name="from">One end of the interval.</param>
    /// <param name="to">The other end of the interval.</param>
    public void AddRange(int from, int to)
    {
      // Bounds are put in order before the range is stored, so from and to may come in either
      // order.
      this.ranges.Add(
          from < to ?
          new Range<int>(from, to) :
          new Range<int>(to, from));
      this.JoinRanges();
    }
    /// <summary>
    /// Removes all ints and all ints intervals from the set.
    /// </summary>
    public void Clear()
    {
      this.ranges.Clear();
    }
    /// <summary>
    /// Determines whether the set contains the specified int.
    /// </summary>
    /// <param name="item">The int to check for.</param>
    /// <returns>
    /// true if the specified item exists in the current set; otherwise, false.
    /// </returns>
    public bool Contains(int item)
    {
      foreach (var range in this.ranges)
      {
        if (item.CompareTo(range.LowerBound) >= 0 && item.CompareTo(range.UpperBound) <= 0)
        {
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Copies the contents of the set to an array.
    /// </summary>
    /// <param name="array">An array into which to copy the set.</param>
    /// <param name="arrayIndex">The position within the array at which to start the copy.</param>
    public void CopyTo(int[] array, int arrayIndex)
    {
      int index = arrayIndex;
      foreach (var item in this)
      {
        if (index < array.Length)
        {
          array[index++] = item;
        }
      }
    }

    /// <summary>
    /// Gets a value indicating the number of int values in the set, stepping down any intervals.
    /// </summary>
    public int Count
    {
      get
      {
        int count = 0;
        foreach (var range in this.ranges)
        {
          count += range.UpperBound - range.LowerBound + 1;
        }
        return count;
      }
    }
    /// <summary>
    /// Gets a value indicating whether the set is read-only.
    /// </summary>
    public bool IsReadOnly
    {
      get { return false; }
    }
    /// <summary>
    /// Removes the specified int from the set.
    /// </summary>
    /// <param name="item">The int to remove.</param>
    /// <returns>true if the specified item was removed; false if it did not exist.</returns>
    public bool Remove(int item)
    {
      return this.Remove(new Range<int>(item, item));
    }
    /// <summary>
    /// Removes an entire interval of ints from the set. Part of any existing interval will be kept.
    /// </summary>
    /// <param name="from">One end of the interval.</param>
    /// <param name="to">The other end of the interval.</param>
    public bool RemoveRange(int from, int to)
    {
      return this.Remove(new Range<int>(from, to));
    }

    internal bool Remove(Range<int> addedRange)
    {
      for (int i = 0; i < this.ranges.Count; )
      {
        Range<int> range = this.ranges[i];
        // Each range is replaced by what is left after the removed range is taken out, which can
        // be zero, one or two pieces. i moves past the inserted pieces only.
        Range<int>[] substractedRanges =
          range.Substract(addedRange, number => number + 1, number => number - 1).ToArray();
        this.ranges.RemoveAt(i);
        foreach (Range<int> substractedRange in substractedRanges)
        {
          this.ranges.Insert(i, substractedRange);
          i++;
        }
      }
      // Always returns true, even when nothing was removed.
      return true;
    }
    /// <summary>
    /// Removes a set of ints from this set.
    /// </summary>
    /// <param name="removedItems">The set to remove.</param>
    public bool Remove(C1OrderedSet removedItems)
    {
      if (removedItems.ranges.Count > 0)
      {
        foreach (Range<int> range in removedItems.ranges)
        {
          this.Remove(range);
        }
      }
      return true;
    }

    internal void Shift(int from, int to)
    {
      Range<int> shiftingRange = new Range<int>(from, to);
      for (int i = 0; i < this.ranges.Count; )
      {
        Range<int> range = this.ranges[i];
        // Ranges wholly below the insert point stay where they are.
        if (range.UpperBound >= shiftingRange.LowerBound)
        {
          this.ranges.RemoveAt(i);
          Range<int>[] shiftedRanges;
          // A range that straddles the insert point is split. For example, inserting [5,5] into
          // [3,7] gives [3,4] and [6,8].
          if (range.LowerBound < shiftingRange.LowerBound)
          {
            shiftedRanges = new Range<int>[]
            {
              new Range<int>(range.LowerBound, shiftingRange.LowerBound - 1),
              new Range<int>(shiftingRange.UpperBound + 1, shiftingRange.UpperBound + 1 + 
              (range.UpperBound - shiftingRange.LowerBound))
            };
          }
          else
          {
            // Ranges at or after the insert point move up by the inserted length.
            shiftedRanges = new Range<int>[]
            {
              new Range<int>(range.LowerBound + shiftingRange.Length, range.UpperBound + shiftingRange.Length)
            };
          }
          foreach (Range<int> shiftedRange in shiftedRanges)
          {
            this.ranges.Insert(i, shiftedRange);
            i++;
          }
        }
        else
        {
          i++;
        }
      }
    }

    internal void Shrink(int from, int to)
    {
      Range<int> shrink = new Range<int>(from, to);
      for (int i = 0; i < this.ranges.Count; )
      {
        Range<int> range = this.ranges[i];
        if (range.UpperBound >= shrink.LowerBound)
        {
          this.ranges.RemoveAt(i);
          Range<int>[] shrinkedRanges;
          // For example, shrinking [4,4] out of [2,6] gives [2,5], and out of [2,4] gives [2,3].
          if (range.LowerBound < shrink.LowerBound)
          {
            if (range.UpperBound <= shrink.UpperBound)
            {
              shrinkedRanges = new Range<int>[]
              {
                new Range<int>(range.LowerBound, shrink.LowerBound - 1)
              };
            }
            else
            {
              shrinkedRanges = new Range<int>[]
              {
                new Range<int>(range.LowerBound, range.UpperBound - shrink.Length)
              };
            }
          }
          else if (range.LowerBound <= shrink.UpperBound)
          {
            // A range inside the removed span disappears. One that runs past it keeps its tail,
            // moved down to start at the removed span's lower bound.
            if (range.UpperBound <= shrink.UpperBound)
            {
              shrinkedRanges = new Range<int>[] { };
            }
            else
            {
              shrinkedRanges = new Range<int>[]
              {
                new Range<int>(shrink.LowerBound, shrink.LowerBound + (range.UpperBound - shrink.UpperBound - 1))
              };
            }
          }
          else
          {
            // Ranges wholly after the removed span move down by its length.
            shrinkedRanges = new Range<int>[]
            {
              new Range<int>(range.LowerBound - shrink.Length, range.UpperBound - shrink.Length)
            };
          }
          foreach (Range<int> shrinkedRange in shrinkedRanges)
          {
            this.ranges.Insert(i, shrinkedRange);
            i++;
          }
        }
        else
        {
          i++;
        }
      }
      // Shrinking can leave ranges touching end to end, so they are merged here.
      this.JoinRanges();
    }

    /// <summary>
    /// Returns an enumerator that iterates through the set.
    /// </summary>
    /// <returns>
    /// A System.Collections.Generic.IEnumerator`1 that can be used to iterate through the set.
    /// </returns>
    public IEnumerator<int> GetEnumerator()
    {
      return new OrderedSetEnumerator(this);
    }
    #endregion
    #region Implementation of IEnumerable

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
    #endregion
    #region Implementation

    private void Coalesce()
    {
      Range<int> current = null;
      this.ranges.Sort();
      // A copy is iterated because the list is changed inside the loop.
      foreach (Range<int> range in this.ranges.ToArray())
      {
        if (current == null)
        {
          current = range;
        }
        else if (current.IsContiguousWith(range))
        {
          Range<int> newCurrent = current | range;
          int index = this.ranges.IndexOf(current);
          this.ranges.Remove(current);
          this.ranges.Remove(range);
          this.ranges.Insert(index, newCurrent);
          current = newCurrent;
        }
        else
        {
          current = range;
        }
      }
    }

    /// <summary>
    /// The caller has already made sure the ranges are adjacent. The first branch handles range1
    /// sitting just below range2, and the other branch the reverse.
    /// </summary>
    private static Range<int> Join(Range<int> range1, Range<int> range2)
    {
      if (range1.UpperBound + 1 == range2.LowerBound)
      {
        return new Range<int>(range1.LowerBound, range2.UpperBound);
      }
      else
      {
        return new Range<int>(range2.LowerBound, range1.UpperBound);
      }
    }

    private static bool IsJoinableWith(Range<int> range1, Range<int> range2)
    {
      return range1.UpperBound + 1 == range2.LowerBound || range2.UpperBound + 1 == range1.LowerBound;
    }

    private void JoinRanges()
    {
      for (int i = 0; i < this.ranges.Count; i++)
      {
        Range<int> range1 = this.ranges[i];
        for (int j = i + 1; j < this.ranges.Count; )
        {
          Range<int> range2 = this.ranges[j];
          // j is not advanced after a join, so the grown range1 is checked again against the range
          // now at j.
          if (IsJoinableWith(range1, range2))
          {
            int index1 = this.ranges.IndexOf(range1);
            int index2 = this.ranges.IndexOf(range2);
            Range<int> joinedRange = Join(range1, range2);
            this.ranges.RemoveAt(index2);
            this.ranges.RemoveAt(index1);
            this.ranges.Insert(index1, joinedRange);
            range1 = joinedRange;
          }
          else
          {
            j++;
          }
        }
      }
      this.Coalesce();
    }
    #endregion

    /// <summary>
    /// Returns a string listing the values of the set.
    /// </summary>
    /// <returns>A string representation of the set.</returns>
    public override string ToString()
    {
      string text = "[";
      int count = 0;
      foreach (int item in this)
      {
        if (count > 0)
        {
          text += ",";
        }
        // Output is cut off after eleven values to keep the text short for large sets.
        if (count > 10)
        {
          text += "...";
          break;
        }
        text += item.ToString();
        count++;
      }
      text += "]";
      return text;
    }
  }
}
