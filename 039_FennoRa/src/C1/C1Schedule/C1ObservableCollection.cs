/*
 * Wraps a generic Collection<T> so that every insert, removal, replacement and clear raises
 * CollectionChanged after the base list has changed. Each override runs the base operation and
 * then passes matching NotifyCollectionChangedEventArgs to OnCollectionChanged. Subscribers attach
 * through the explicit interface event, which forwards to a private event whose accessors update
 * the handler field without locks.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace C1.C1Schedule
{
	/// <summary>
	/// Provides the base class for a generic collection that can notify its changes.
	/// </summary>
	/// <typeparam name="T">The type of elements.</typeparam>
	public class C1ObservableCollection<T> : Collection<T>, INotifyCollectionChanged
	{
		// Fields...
		private NotifyCollectionChangedEventHandler collectionChangedHandler;

		// Events...
		private event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add
			{
				// Compare-and-swap loop: the combined delegate is stored only if the field still
				// holds the value it was built from; otherwise CompareExchange returns the newer
				// value and the loop retries with it, so no concurrent subscription is lost.
				NotifyCollectionChangedEventHandler lastHandler = this.collectionChangedHandler;
				NotifyCollectionChangedEventHandler comparand, current;
				do
				{
					comparand = lastHandler;
					current = (NotifyCollectionChangedEventHandler)Delegate.Combine(comparand, value);
					lastHandler = System.Threading.Interlocked.CompareExchange<NotifyCollectionChangedEventHandler>(
						ref collectionChangedHandler, current, comparand);
				}
				while (lastHandler != comparand);
			}
			remove
			{
				// Same retry loop as add, using Delegate.Remove; removing a handler that was never
				// added leaves the delegate list unchanged.
				NotifyCollectionChangedEventHandler lastHandler = this.collectionChangedHandler;
				NotifyCollectionChangedEventHandler comparand, current;
				do
				{
					comparand = lastHandler;
					current = (NotifyCollectionChangedEventHandler)Delegate.Remove(comparand, value);
					lastHandler = System.Threading.Interlocked.CompareExchange<NotifyCollectionChangedEventHandler>(
						ref collectionChangedHandler, current, comparand);
				}
				while (lastHandler != comparand);
			}
		}
		event NotifyCollectionChangedEventHandler INotifyCollectionChanged.CollectionChanged
		{
			add { CollectionChanged += value; }
			remove { CollectionChanged -= value; }
		}

		public C1ObservableCollection()
		{
		}

		public C1ObservableCollection(IList<T> list) : base(list)
		{
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			// Reset carries no items, so listeners must re-read the whole collection.
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
		}

		protected override void RemoveItem(int index)
		{
			// The item is captured before the base call, because afterwards the index refers to
			// the next element or is out of range.
			T oldItem = this[index];
			base.RemoveItem(index);
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldItem, index));
		}

		protected override void SetItem(int index, T item)
		{
			T oldItem = this[index];
			base.SetItem(index, item);
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index));
		}

		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (collectionChangedHandler != null)
				collectionChangedHandler(this, e);
		}
	}
}
