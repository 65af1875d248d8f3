/*
 * Appends items into fixed-size arrays kept in a list, adding a new array whenever the last one is
 * full. Items are read back in insertion order by splitting an index into a page number and an
 * offset. Items can be added, or all cleared at once, but not removed one by one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace C1.LiveLinq.DataStructures
{
  /// <summary>
  /// A growing sequence stored in pages of fixed size, so adding never copies the items already
  /// held.
  /// </summary>
  internal class PagedSequence<T> : ICollection<T>
  {
    private const int PageSize = 256;
    private readonly List<T[]> _pages = new List<T[]>();
    private int _count;

    public int Count
    {
      get { return _count; }
    }

    public void Add(T item)
    {
      // A count that is a multiple of the page size means every page is full. For example, with
      // 256 items the 257th needs a second page.
      if (_count % PageSize == 0)
        _pages.Add(new T[PageSize]);
      _pages[_count / PageSize][_count % PageSize] = item;
      _count++;
    }

    public void Clear()
    {
      _pages.Clear();
      _count = 0;
    }

    public bool Contains(T item)
    {
      var comparer = EqualityComparer<T>.Default;
      foreach (var x in this)
      {
        if (comparer.Equals(x, item))
          return true;
      }
      return false;
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
      foreach (var x in this)
        array[arrayIndex++] = x;
    }

    public bool IsReadOnly
    {
      get { return false; }
    }

    public bool Remove(T item)
    {
      throw new NotSupportedException();
    }

    public IEnumerator<T> GetEnumerator()
    {
      for (int i = 0; i < _count; i++)
        yield return _pages[i / PageSize][i % PageSize];
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
