/*
 * Turns a source collection's CollectionChanged notifications into SourceChangeEventArgs raised
 * through Changed, and turns property changes on its items into Modify events. A property-change
 * listener is kept attached to every item currently in the source: it is attached to the items
 * present at construction, attached and detached as items are added and removed, and rebuilt on
 * Reset. Enumeration reads the source directly, typed when possible.
 */
using System;
using System.Collections.Specialized;
using C1.LiveLinq.Listeners;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;

namespace C1.LiveLinq.Collections.Adapters
{
	/// <summary>
	/// Base class for creating observable wrappers around INotifyCollectionChanged objects.
	/// </summary>
	class ObservableAdapter<T> : IObservableSource<T>, IListAdapter
    {
		internal readonly INotifyCollectionChanged _source;
		private readonly PropertyChangeListener<T> _itemListener;

		/// <summary>
		/// Gets the source collection that this object relies on.
		/// </summary>
		public object OriginalList
		{
			get { return _source;  }
		}

		/// <summary>
		/// Constructs a new ObservableAdapter.
		/// </summary>
		/// <param name="source">Source collection notifies all changes on itself using INotifyCollectionChanged.</param>
		/// <param name="itemListener">PropertyChangeListener for observing collection item changes. Can be null.</param>
		public ObservableAdapter(INotifyCollectionChanged source, PropertyChangeListener<T> itemListener)
		{
			Argument.NotNull(source, "source");

			source.CollectionChanged += source_CollectionChanged;
			_source = source;

			// A null listener is replaced with the default one, so _itemListener is never null
			// afterwards.
			this._itemListener = itemListener ?? PropertyChangeListener<T>.CreateDefault();
			_itemListener.PropertyChanged += _itemListener_PropertyChanged;

			// The source must also be enumerable; otherwise this cast throws InvalidCastException.
			foreach (T item in (IEnumerable)source)
			{
				_itemListener.StartListening(item);
			}
		}

		private void _itemListener_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Notifications whose sender is not a T are ignored.
			if (sender is T)
			{
				T item = (T)sender;
				OnChanged(new SourceChangeEventArgs<T>(item, SourceChangeType.Modify, FindOrdinal(item)));
			}
		}

		/// <summary>
		/// -1 means no ordinal is known; derived classes may return a real position.
		/// </summary>
		protected virtual int FindOrdinal(T item)
		{
			return -1;
		}

		private void source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:

					// Old items are handled before new ones, so a Replace yields its Remove events
					// before its Add events. Every removed item reports OldStartingIndex: removing
					// two items at index 3 gives two Remove events with ordinal 3, matching the
					// shift after each removal.
					if (e.OldItems != null)
					{
						foreach (T item in e.OldItems)
						{
							_itemListener.StopListening(item);
							OnChanged(new SourceChangeEventArgs<T>(item, SourceChangeType.Remove, e.OldStartingIndex));
						}
					}
					
					if (e.NewItems != null) 
					{
						// Ordinals count up from NewStartingIndex: adding two items at index 5
						// reports 5 and then 6.
						var ordinal = e.NewStartingIndex;

						foreach (T item in e.NewItems)
						{
							_itemListener.StartListening(item);
							OnChanged(new SourceChangeEventArgs<T>(item, SourceChangeType.Add, ordinal++));
						}
					}

					break;

				// Every listener is dropped and then reattached by enumerating the current
				// contents, and a single Reset event replaces any per-item events.
				case NotifyCollectionChangedAction.Reset:
					_itemListener.Clear();

					foreach (T item in this)
					{
						_itemListener.StartListening(item);
					}

					OnChanged(SourceChangeEventArgs<T>.Reset);
					break;
			}
		}

	    public event EventHandler<SourceChangeEventArgs<T>> Changed;

		private void OnChanged(SourceChangeEventArgs<T> e)
		{
			// Reading the delegate into a local keeps an unsubscribe between the null check and
			// the call from causing a null invocation.
			var c = Changed;
			if (c != null) c(this, e);
		}

	    public virtual void EnableItemOrdinals() { }

		public virtual bool SupportsItemOrdinals { get { return false; } }

		/// Whether source supports enumeration, which also contains deleted items.
		public bool IsDeletedStateAvailable { get { return true; } }

	    public Func<T> CreateNew { get; set; }
	    /// <summary>
	    /// The explicit implementation exposes the settable property to interface callers as
	    /// read-only.
	    /// </summary>
	    Func<T> IObservableSource<T>.CreateNew { get { return CreateNew; } }

	    #region IEnumerable

		public IEnumerator<T> GetEnumerator()
		{
			// Cast<T> throws InvalidCastException only while enumerating, when it reaches an
			// element that is not a T.
			var enumerable = _source as IEnumerable<T> ?? ((IEnumerable)_source).Cast<T>();
			return enumerable.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return ((IEnumerable)_source).GetEnumerator();
		}

		#endregion IEnumerable
	}
}
