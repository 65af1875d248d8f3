/*
 * Keeps a source's mapped results in a List that stays in step with the source. The base class
 * calls ProcessAdded, ProcessRemoved and CreateEventArg as source items change, and calls
 * RebuildCore to refill the list from scratch. A result is matched to its source item by mapping
 * it back through _sourceFunc and comparing with default equality. The list interfaces read this
 * list directly, but Add and Remove are routed through the base; indexer sets and Insert throw
 * NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using C1.LiveLinq.Optimization.LogicalOperators;

namespace C1.LiveLinq
{
  /// <summary>
  /// The results kept as a list. When an order is kept, an added item goes to the position that
  /// the source reports for it; otherwise it is appended. Every notice carries the result's
  /// position in this list.
  /// </summary>
  internal class MaterializedList<TSource, TResult> : Materialized<TSource, TResult>, IList<TResult>, IList
  {
    /// <summary>
    /// Indexes into this list are the positions reported in every change notice.
    /// </summary>
    private readonly List<TResult> _items = new List<TResult>();
    /// <summary>
    /// When null, additions ignore the ordinal and append.
    /// </summary>
    private readonly OperatorOrder _order;

    public MaterializedList(IObservableSource<TSource> source, Func<TSource, TResult> resultFunc, Func<TResult, TSource> sourceFunc, OperatorOrder order)
      : this(source, resultFunc, sourceFunc, order, false)
    {
    }

    public MaterializedList(IObservableSource<TSource> source, Func<TSource, TResult> resultFunc, Func<TResult, TSource> sourceFunc, OperatorOrder order, bool deferredInitialization)
      : base(source, resultFunc, sourceFunc, deferredInitialization)
    {
      _order = order;
      FinishCreation(deferredInitialization);
    }

    public override OperatorOrder Order
    {
      get { return _order; }
    }

    public override bool SupportsItemOrdinals
    {
      get { return true; }
    }

    protected override ICollection<TResult> Items
    {
      get { return _items; }
    }

    public TResult this[int index]
    {
      get { return _items[index]; }
    }

    /// <summary>
    /// The position of the result of a source item: the reported ordinal when it holds that
    /// item, else found by search; -1 when the item has no result.
    /// </summary>
    private int FindIndex(TSource item, int ordinal)
    {
      // The reported ordinal is tried first as a cheap hit, and the linear scan runs only on a
      // miss. The scan returns the first match, so with duplicate source items the lowest index
      // wins: for ordinal 2 holding another item, with matches at 4 and 6, the result is 4.
      var comparer = EqualityComparer<TSource>.Default;
      if (ordinal >= 0 && ordinal < _items.Count && comparer.Equals(_sourceFunc(_items[ordinal]), item))
        return ordinal;
      for (int i = 0; i < _items.Count; i++)
      {
        if (comparer.Equals(_sourceFunc(_items[i]), item))
          return i;
      }
      return -1;
    }

    internal override bool ContainsSourceItem(TSource item)
    {
      return FindIndex(item, -1) >= 0;
    }

    protected override void ProcessAdded(TSource source, int ordinal)
    {
      // When the last pending update maps back to this same source item, its result is reused
      // rather than created again.
      TResult result = _updates.LastIs(source, _sourceFunc) ? _updates.Last.Item : _resultCreator(source);
      // A negative ordinal, or one above Count, falls back to appending: with 3 items, ordinal 5
      // inserts at 3.
      int index = _order != null && ordinal >= 0 && ordinal <= _items.Count ? ordinal : _items.Count;
      _items.Insert(index, result);
      OnChanged(new SourceChangeEventArgs<TResult>(result, SourceChangeType.Add, index));
    }

    protected override void ProcessRemoved(TSource source, int ordinal)
    {
      int index = FindIndex(source, ordinal);
      // A removal for a source item that has no result throws rather than being ignored.
      if (index < 0)
        throw ExceptionBuilder.ItemIsNotAdded(source);
      var result = _items[index];
      _items.RemoveAt(index);
      OnChanged(new SourceChangeEventArgs<TResult>(result, SourceChangeType.Remove, index));
    }

    protected override SourceChangeEventArgs<TResult> CreateEventArg(TSource source, SourceChangeType changeType, int sourceOrdinal)
    {
      int index = FindIndex(source, sourceOrdinal);
      if (index < 0)
        throw ExceptionBuilder.ItemIsNotAdded(source);
      return new SourceChangeEventArgs<TResult>(_items[index], changeType, index);
    }

    /// <summary>
    /// Recreates every result in the source's enumeration order, without using ordinals; this
    /// method itself raises no notice.
    /// </summary>
    protected override void RebuildCore()
    {
      _items.Clear();
      foreach (TSource item in _source)
        _items.Add(_resultCreator(item));
    }

    #region IList<TResult>

    TResult IList<TResult>.this[int index]
    {
      get { return _items[index]; }
      set { throw new NotSupportedException(); }
    }

    public int IndexOf(TResult result)
    {
      return _items.IndexOf(result);
    }

    void IList<TResult>.Insert(int index, TResult item)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Removes the item of the result at the index from the source.
    /// </summary>
    public void RemoveAt(int index)
    {
      // Removal goes through the base's Remove by result, not by index.
      Remove(_items[index]);
    }

    void ICollection<TResult>.Add(TResult result)
    {
      // Maps the result back to its source item and adds that item to the source.
      Add(_sourceFunc(result));
    }

    public void CopyTo(TResult[] array, int arrayIndex)
    {
      _items.CopyTo(array, arrayIndex);
    }

    #endregion

    #region IList

    object IList.this[int index]
    {
      get { return _items[index]; }
      set { throw new NotSupportedException(); }
    }

    int IList.Add(object value)
    {
      ((ICollection<TResult>)this).Add((TResult)value);
      // The position is found by result equality after the add, so it is -1 when the result is not
      // in the list at that point.
      return IndexOf((TResult)value);
    }

    bool IList.Contains(object value)
    {
      // A null or wrongly typed value is never contained.
      return value is TResult && Contains((TResult)value);
    }

    int IList.IndexOf(object value)
    {
      return value is TResult ? IndexOf((TResult)value) : -1;
    }

    void IList.Insert(int index, object value)
    {
      throw new NotSupportedException();
    }

    void IList.Remove(object value)
    {
      // Null values and values that are not TResult are ignored.
      if (value is TResult)
        Remove((TResult)value);
    }

    bool IList.IsFixedSize
    {
      get { return IsReadOnly; }
    }

    void ICollection.CopyTo(Array array, int index)
    {
      ((ICollection)_items).CopyTo(array, index);
    }

    object ICollection.SyncRoot
    {
      get { return ((ICollection)_items).SyncRoot; }
    }

    bool ICollection.IsSynchronized
    {
      get { return false; }
    }

    #endregion
  }
}
