/*
 * Enumerates exactly one item: the first MoveNext returns true and every later call returns false
 * until Reset.
 */
using System.Collections;
using System.Collections.Generic;

namespace C1.LiveLinq
{
  internal class OnceEnumerator<T> : IEnumerator<T>
  {
    #region Fields

    bool _moved;
    readonly T _item;

    #endregion

    #region Constructors

    public OnceEnumerator(T item)
      : base()
    {
      _item = item;
    }

    #endregion

    public T Current
    {
      // Position is not checked, so the item is returned even before MoveNext or after the end.
      get { return _item; }
    }

    public void Dispose()
    {
    }

    object IEnumerator.Current
    {
      get { return _item; }
    }

    public bool MoveNext()
    {
      if (_moved)
        return false;

      _moved = true;
      return true;
    }

    public void Reset()
    {
      _moved = false;
    }
  }
}
