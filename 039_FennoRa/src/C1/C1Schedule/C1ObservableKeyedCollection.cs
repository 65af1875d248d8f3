/*
 * Adds the same change notifications to a KeyedCollection, so items can also be found by the key
 * that a derived class returns from GetKeyForItem. Every mutating override performs the base
 * operation first, so the key lookup is already updated when listeners run. It then raises Add,
 * Remove, Replace or Reset through OnCollectionChanged. Subscriptions use the same lock-free
 * compare-and-swap accessors as the non-keyed collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace C1.C1Schedule
{
	/// <summary>
	/// Provides the base class for a generic collection that can notify about its changes and access item by item key.
	/// </summary>
	/// <typeparam name="TKey">The type of the keys in the keyed collection.</typeparam>
	/// <typeparam name="TItem">The type of the elements in the collection.</typeparam>
	public abstract class C1ObservableKeyedCollection<TKey, TItem> : KeyedCollection<TKey, TItem>, INotifyCollectionChanged
	{
		// Fields...
		private NotifyCollectionChangedEventHandler collectionChangedHandler;

		// Events...
		private event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add
			{
				// The delegate is stored only if the field is unchanged since it was read;
				// otherwise the loop rebuilds from the value CompareExchange returned, so
				// concurrent adds are not lost.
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
				// Mirrors add with Delegate.Remove; an unknown handler leaves the list unchanged.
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

		// Constructors...
		protected C1ObservableKeyedCollection() : this(null, 0)
		{
		}

		/// <summary>
		/// A null comparer makes the base use the default equality comparer for TKey. A threshold
		/// of 0 builds the key dictionary as soon as the first item is added.
		/// </summary>
		protected C1ObservableKeyedCollection(IEqualityComparer<TKey> comparer) : this(comparer, 0)
		{
		}

		protected C1ObservableKeyedCollection(IEqualityComparer<TKey> comparer, int dictionaryCreationThreshold) : base(comparer, dictionaryCreationThreshold) { }

		// Methods...
		protected override void ClearItems()
		{
			// Reset carries no items, so listeners must re-read the whole collection.
			base.ClearItems();
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		protected override void InsertItem(int index, TItem item)
		{
			base.InsertItem(index, item);
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
		}

		protected override void RemoveItem(int index)
		{
			// The old item is read before removal; after the base call the index would refer to
			// the following item.
			TItem oldItem = this[index];
			base.RemoveItem(index);
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldItem, index));
		}

		protected override void SetItem(int index, TItem item)
		{
			// Replace args carry both the new and the old item, and the old one must be fetched
			// before the base overwrites it.
			TItem oldItem = this[index];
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
