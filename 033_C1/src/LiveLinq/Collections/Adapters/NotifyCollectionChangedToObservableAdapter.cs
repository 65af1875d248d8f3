/*
 * Wraps a collection that raises INotifyCollectionChanged so it is both an observable source,
 * through the base class, and a generic list whose members all forward to that collection. The
 * collection is used directly when it implements IList<T>; otherwise a ListAdapter<T> built over
 * its non-generic IList stands in. Modify events carry an ordinal of -1 until EnableItemOrdinals
 * is called, and after that they carry the item's IndexOf position.
 */
using System;
using System.Collections.Specialized;
using C1.LiveLinq.Listeners;
using System.Collections.Generic;
using System.Linq;
using SmartAssembly.Attributes;
using System.Collections;

namespace C1.LiveLinq.Collections.Adapters
{
	[DoNotPrune]
	[DoNotObfuscate]
	class NotifyCollectionChangedToObservableAdapter<T> : ObservableAdapter<T>, IList<T>
	{
		private IList<T> _list;
		private bool _provideItemOrdinals;
	
        /// <summary>
        /// Constructs a new NotifyCollectionChangedToObservableAdapter.
        /// </summary>
        /// <param name="source">Source collection.</param>
        /// <param name="itemListener">Listener for observing collection item changes. Can be null.</param>
        public NotifyCollectionChangedToObservableAdapter(INotifyCollectionChanged source, PropertyChangeListener<T> itemListener)
			: base(source, itemListener)
		{
			// A source that implements neither IList<T> nor IList makes the cast below throw
			// InvalidCastException.
			_list = source as IList<T>;
			if (_list == null)
            {
			    _list = new ListAdapter<T>((IList) source);
			}
		}

	    /// <summary>
	    /// IndexOf searches the list, so with duplicates the position of the first equal item is
	    /// reported.
	    /// </summary>
	    protected override int FindOrdinal(T item)
	    {
	        if (_provideItemOrdinals)
	            return IndexOf(item);

	        return base.FindOrdinal(item);
	    }

	    /// <summary>
	    /// Ordinals are not supplied until EnableItemOrdinals sets the flag read by FindOrdinal.
	    /// </summary>
	    public override bool SupportsItemOrdinals { get { return true; } }

	    public override void EnableItemOrdinals()
	    {
	        _provideItemOrdinals = true;
	    }

		#region IList<T> members

		public int IndexOf(T item)
		{
			return _list.IndexOf(item);
		}

		public void Insert(int index, T item)
		{
			_list.Insert(index, item);
		}

		public void RemoveAt(int index)
		{
			_list.RemoveAt(index);
		}

		public T this[int index]
		{
			get { return _list[index]; }
			set { _list[index] = value; }
		}

		public void Add(T item)
		{
			_list.Add(item);
		}

		public void Clear()
		{
			_list.Clear();
		}

		public bool Contains(T item)
		{
			return _list.Contains(item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			_list.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get { return _list.Count; }
		}

		public bool IsReadOnly
		{
			get { return _list.IsReadOnly; }
		}

		public bool Remove(T item)
		{
			return _list.Remove(item);
		}

		#endregion IList<T> members
	}
}
