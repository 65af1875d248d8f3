/*
 * Exposes a view's rows as a non-generic list of row values for data binding. Reads and removals
 * go to the view's row collection, which also supplies the fixed-size, read-only and
 * synchronization settings, while Add, Insert and the indexer setter throw NotSupportedException.
 * Each instance adds itself to the view's listeners when built and removes itself on Dispose or
 * finalization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using C1.LiveLinq.Listeners;

namespace C1.LiveLinq.LiveViews
{
  internal class BaseBindableItemList<T> : IList, IDisposable
  {
    protected readonly ViewImpl<T> _view;
    protected readonly ViewRowCollection _rows;
    private bool _itemsAreEnhanced;

    IList List
    {
      get { return _rows; }
    }

    public BaseBindableItemList(ViewImpl<T> view, bool itemsAreEnhanced)
    {
      _view = view;
      _rows = view.FrontEnd.RowCollection;
      _itemsAreEnhanced = itemsAreEnhanced;

      _view.Listeners.Add(this);
    }

    ~BaseBindableItemList()
    {
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// Both Dispose and the finalizer run this, and both remove the list from the view's listeners;
    /// only the explicit call suppresses finalization.
    /// </summary>
    protected void Dispose(bool disposing)
    {
      if (disposing)
        GC.SuppressFinalize(this);

      _view.Listeners.Remove(this);
    }

    #region IList Members

    public int Add(object value)
    {
      throw new NotSupportedException();
    }

    public void Clear()
    {
      _rows.Clear();
    }

    public bool Contains(object value)
    {
      return IndexOf(value) >= 0;
    }

    /// <summary>
    /// Scans rows in order and returns the first whose value matches by Object.Equals, so null
    /// matches a row holding null; Contains and Remove rely on this.
    /// </summary>
    public int IndexOf(object value)
    {
      for (int i = 0; i < _rows.Count; i++ )
        if (Object.Equals(this[i], value))
          return i;
      return -1;
    }

    public void Insert(int index, object value)
    {
      throw new NotSupportedException();
    }

    public bool IsFixedSize
    {
      get { return List.IsFixedSize; }
    }

    public bool IsReadOnly
    {
      get { return List.IsReadOnly; }
    }

    public void Remove(object value)
    {
      var index = IndexOf(value);
      if (index >= 0)
        RemoveAt(index);
    }

    public void RemoveAt(int index)
    {
      _rows.RemoveAt(index);
    }

    public object this[int index]
    {
      get
      {
        return _rows[index].Value;
      }
      set   // Should never be called for read-only items.
      {
        throw new NotSupportedException();
      }
    }

    #endregion

    #region ICollection Members

    public void CopyTo(Array array, int index)
    {
      CollectionExtensions.CheckCopyToArgs(array, index, Count);
      for (int i = 0; i < Count; i++ )
        array.SetValue(this[i], index + i);
    }

    public int Count
    {
      get { return _rows.Count; }
    }

    public bool IsSynchronized
    {
      get { return List.IsSynchronized; }
    }

    public object SyncRoot
    {
      get { return List.SyncRoot; }
    }

    #endregion

    #region IEnumerable Members

    /// <summary>
    /// The indexer reads Value instead, so indexing an error row can throw where enumerating it
    /// does not.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
      foreach (var row in _rows)
        // If row is a DataError, then row.Value throws an error.
        yield return row.ValueInternal; 
    }

    #endregion

    /// <summary>
    /// New items need both the rows' permission and a CreateNewItem on the view.
    /// </summary>
    public bool AllowNew
    {
      get { return _rows.AllowNew && _view.CreateNewItem != null; }
    }

    public bool AllowEdit
    {
      get { return _rows.AllowEdit; }
    }

    public bool AllowRemove
    {
      get { return _rows.AllowRemove; }
    }
  }
}
