using System;
using System.Collections;
using System.Collections.Generic;
using C1.LiveLinq.Optimization.LogicalOperators;

namespace C1.LiveLinq
{
  /// <summary>
  /// Keeps one result (such as a view row) for each item of an observable source and passes the
  /// source's changes on as changes of the results. Items added or removed here are written
  /// through to the source collection, whose own notice then updates the results.
  /// </summary>
  internal abstract class Materialized<TSource, TResult> : IObservableSource<TResult>
  {
    protected readonly IObservableSource<TSource> _source;
    protected readonly Func<TSource, TResult> _resultCreator;
    protected readonly Func<TResult, TSource> _sourceFunc;

    /// <summary>
    /// The results made here for items that are being added to the source; the add notice takes
    /// the top one back instead of making another.
    /// </summary>
    protected readonly UpdateStack<TResult> _updates = new UpdateStack<TResult>();

    /// <summary>
    /// When false, the source's modification notices are not passed on; the results then report
    /// their own changes.
    /// </summary>
    internal bool _allowItemListening = true;

    private bool _initialized;

    protected Materialized(IObservableSource<TSource> source, Func<TSource, TResult> resultFunc, Func<TResult, TSource> sourceFunc, bool deferredInitialization)
    {
      Argument.NotNull(source, "source");
      _source = source;
      _resultCreator = resultFunc;
      _sourceFunc = sourceFunc;
    }

    /// <summary>
    /// Called by the derived constructor once its own fields are set.
    /// </summary>
    protected void FinishCreation(bool deferredInitialization)
    {
      if (!deferredInitialization)
        Init();
    }

    public void Init()
    {
      if (_initialized)
        return;
      _initialized = true;
      RebuildCore();
      _source.Changed += OnSourceChanged;
    }

    /// <summary>
    /// Builds the results anew from the source, raising no notice.
    /// </summary>
    public void Rebuild()
    {
      RebuildCore();
    }

    protected abstract void RebuildCore();

    protected abstract ICollection<TResult> Items { get; }

    internal abstract bool ContainsSourceItem(TSource item);

    protected abstract void ProcessAdded(TSource source, int ordinal);

    protected abstract void ProcessRemoved(TSource source, int ordinal);

    protected abstract SourceChangeEventArgs<TResult> CreateEventArg(TSource source, SourceChangeType changeType, int sourceOrdinal);

    public abstract OperatorOrder Order { get; }

    public abstract bool SupportsItemOrdinals { get; }

    private void OnSourceChanged(object sender, SourceChangeEventArgs<TSource> e)
    {
      switch (e.ChangeType)
      {
        case SourceChangeType.Add:
          ProcessAdded(e.Item, e.Ordinal);
          break;
        case SourceChangeType.Remove:
          ProcessRemoved(e.Item, e.Ordinal);
          break;
        case SourceChangeType.Modify:
          // A modification of an item that was never added has no result to report on.
          if (_allowItemListening && ContainsSourceItem(e.Item))
            OnChanged(CreateEventArg(e.Item, SourceChangeType.Modify, e.Ordinal));
          break;
        default:
          RebuildCore();
          OnChanged(SourceChangeEventArgs<TResult>.Reset);
          break;
      }
    }

    public event EventHandler<SourceChangeEventArgs<TResult>> Changed;

    protected void OnChanged(SourceChangeEventArgs<TResult> e)
    {
      var handler = Changed;
      if (handler != null)
        handler(this, e);
    }

    private ICollection<TSource> SourceCollection
    {
      get { return _source as ICollection<TSource>; }
    }

    /// <summary>
    /// True when the source is no collection that can be changed.
    /// </summary>
    public bool IsReadOnly
    {
      get { return SourceCollection == null || SourceCollection.IsReadOnly; }
    }

    /// <summary>
    /// Adds the item to the source; its result is made first and used when the source reports
    /// the addition.
    /// </summary>
    public void Add(TSource item)
    {
      _updates.Push(_resultCreator(item), -1);
      try
      {
        SourceCollection.Add(item);
      }
      finally
      {
        _updates.Pop();
      }
    }

    public bool Remove(TResult result)
    {
      return SourceCollection.Remove(_sourceFunc(result));
    }

    public void Clear()
    {
      SourceCollection.Clear();
    }

    public bool Contains(TResult result)
    {
      return Items.Contains(result);
    }

    public int Count
    {
      get { return Items.Count; }
    }

    public IEnumerator<TResult> GetEnumerator()
    {
      return Items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    public virtual void EnableItemOrdinals()
    {
      _source.EnableItemOrdinals();
    }

    public bool IsDeletedStateAvailable
    {
      get { return DeletedStateOf<TSource>.IsAvailable(_source); }
    }

    public Func<TResult> CreateNew
    {
      get { return null; }
    }
  }
}
