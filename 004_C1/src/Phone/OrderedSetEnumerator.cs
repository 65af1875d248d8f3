using System;
using System.Collections;
using System.Collections.Generic;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
  /// <summary>
  /// Iterates through the values of a <see cref="C1OrderedSet" />.
  /// </summary>
  internal class OrderedSetEnumerator : IEnumerator<int>
  {
    private C1OrderedSet _set;
    private int _current = -1;

    public OrderedSetEnumerator(C1OrderedSet set)
    {
      this._set = set;
    }

    public int Current
    {
      get
      {
        // Before the first MoveNext, Current returns -1.
        if (this._current >= 0)
        {
          return this._set[this._current];
        }
        return -1;
      }
    }

    public void Dispose()
    {
    }

    object IEnumerator.Current
    {
      get { return this.Current; }
    }

    public bool MoveNext()
    {
      // Each step goes through the set's indexer and walks the ranges again, so a full pass costs
      // ranges times values.
      if (this._current + 1 < this._set.Count)
      {
        this._current++;
        return true;
      }
      return false;
    }

    public void Reset()
    {
      this._current = -1;
    }
  }
}
