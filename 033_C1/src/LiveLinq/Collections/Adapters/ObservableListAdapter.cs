/*
 * Presents an observable source as a typed list: list operations run through the base adapter over
 * the source viewed as an IList, while change events, ordinal support and item creation are
 * forwarded to that same source.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace C1.LiveLinq.Collections.Adapters
{
  internal class ObservableListAdapter<T> : ListAdapter<T>, IObservableSource<T>
  {
    readonly IObservableSource<T> _source;

    /// <summary>
    /// One object is kept twice: the base class keeps it as an IList for reading and writing items,
    /// and this field keeps it typed for the observable members.
    /// </summary>
    internal ObservableListAdapter(IObservableSource<T> source)
      : base(source as IList)
    {
      _source = source;
    }

    public event EventHandler<SourceChangeEventArgs<T>> Changed
    {
      add { _source.Changed += value; }
      remove { _source.Changed -= value; }
    }

    public void EnableItemOrdinals()
    {
      _source.EnableItemOrdinals();
    }

    public bool SupportsItemOrdinals
    {
      get { return _source.SupportsItemOrdinals; }
    }

    public bool IsDeletedStateAvailable
    {
      get { return DeletedStateOf<T>.IsAvailable(_source); }
    }

    public Func<T> CreateNew
    {
      get { return _source.CreateNew; }
    }

  }
}
