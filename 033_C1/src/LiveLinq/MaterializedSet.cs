/*
 * Keeps an unordered set of results, one per distinct source item, keyed by the source item in a
 * dictionary. ProcessAdded and ProcessRemoved update the dictionary and raise OnChanged with
 * ordinal -1, because this set does not track positions. When the newest entry on the _updates
 * stack maps back through _sourceFunc to the added source, ProcessAdded reuses that entry's result
 * instead of calling _resultCreator. RebuildCore clears the dictionary and refills it from
 * _source.
 */
using System;
using System.Windows;
using System.Xml.Linq;
using System.Windows.Threading;
using System.Collections.Generic;
using C1.LiveLinq.Optimization.LogicalOperators;

namespace C1.LiveLinq
{
  #region MaterializedSet<TSource, TResult>
  internal class MaterializedSet<TSource, TResult> : Materialized<TSource, TResult>
  {
    #region Declarations

    /// <summary>
    /// Maps each source item to its single result, with keys compared by the default equality
    /// comparer, so equal source items share one entry.
    /// </summary>
    internal Dictionary<TSource, TResult> _items = new Dictionary<TSource, TResult>();
    #endregion

    public MaterializedSet(IObservableSource<TSource> source, Func<TSource, TResult> resultFunc, Func<TResult, TSource> sourceFunc,
                             bool deferredInitialization)
      : base(source, resultFunc, sourceFunc, deferredInitialization)
    {
      FinishCreation(deferredInitialization);
    }

    public MaterializedSet(IObservableSource<TSource> source, Func<TSource, TResult> resultFunc, Func<TResult, TSource> sourceFunc)
      : this(source, resultFunc, sourceFunc, false)
    {
    }

    internal override bool ContainsSourceItem(TSource item)
    {
      return _items.ContainsKey(item);
    }

    protected override void ProcessAdded(TSource source, int ordinal)
    {
      // A source that is already present is ignored, so adding it a second time raises no second
      // Add event.
      if (_items.ContainsKey(source))
        return;

      TResult sin = _updates.LastIs(source, _sourceFunc) ? _updates.Last.Item : _resultCreator(source);
      var args = new SourceChangeEventArgs<TResult>(sin, SourceChangeType.Add, -1);

      // The item stored here is the one carried by the event args, so the dictionary and the event
      // always refer to the same result object.
      _items.Add(source, args.Item);
      OnChanged(args);
    }

    protected override SourceChangeEventArgs<TResult> CreateEventArg(TSource source, SourceChangeType changeType, int sourceOrdinal)
    {
      TResult sin;
      if (!_items.TryGetValue(source, out sin))
        throw ExceptionBuilder.ItemIsNotAdded(source);
      return new SourceChangeEventArgs<TResult>(sin, changeType, -1);
    }

    protected override void ProcessRemoved(TSource source, int ordinal)
    {
      TResult sin;
      // A missing source throws instead of returning quietly, so only items that were added may be
      // reported as removed.
      if (!_items.TryGetValue(source, out sin))
        throw ExceptionBuilder.ItemIsNotAdded(source);
      _items.Remove(source);
      OnChanged(new SourceChangeEventArgs<TResult>(sin, SourceChangeType.Remove, -1));
    }

    protected override ICollection<TResult> Items
    {
      // The values follow the dictionary's own enumeration order, which has no link to the order
      // of the source.
      get { return _items.Values; }
    }

    public override OperatorOrder Order
    {
      get { return null; }
    }

    public override bool SupportsItemOrdinals
    {
      get { return false; }
    }

    protected override void RebuildCore()
    {
      _items.Clear();
      // Unlike ProcessAdded, Dictionary.Add here throws if _source yields the same item twice.
      foreach (TSource source in _source)
        _items.Add(source, _resultCreator(source));
    }
  }
  #endregion
}
