using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using FennoRa;

namespace C1.C1Schedule
{
	/// <summary>
	/// Represents the base typed collection.
	/// </summary>
	/// <typeparam name="T">Type of items of this collection.</typeparam>
	public class BaseCollection<T> : C1ObservableKeyedCollection<Guid, T> where T : BasePersistableObject
	{
		/// <summary>
		/// Kept only so derived classes can reach it through OwnerInternal; this class never reads
		/// it.
		/// </summary>
		readonly object _owner;

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseCollection&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="owner">The owner of this collection.</param>
		public BaseCollection(object owner)
		{
			this._owner = owner;
		}

		EventHandler<BaseCollectionEventArgs<T>> ItemAddedEvent;
		internal event EventHandler<BaseCollectionEventArgs<T>> ItemAdded
		{
			add
			{
				EventHandler<BaseCollectionEventArgs<T>> initialValue, newValue;

				// Retries until no other thread has swapped the delegate between the read and the
				// exchange, so concurrent subscriptions are never lost.
				do
				{
					initialValue = ItemAddedEvent;
					newValue = System.Delegate.Combine(initialValue, value) as EventHandler<BaseCollectionEventArgs<T>>;
				}
				while ((object)System.Threading.Interlocked.CompareExchange<EventHandler<BaseCollectionEventArgs<T>>>
						   (ref ItemAddedEvent, newValue, initialValue) != (object)initialValue);
			}
			remove
			{
				EventHandler<BaseCollectionEventArgs<T>> initialValue, newValue;

				do
				{
					initialValue = ItemAddedEvent;
					newValue = System.Delegate.Remove(initialValue, value) as EventHandler<BaseCollectionEventArgs<T>>;
				}
				while ((object)System.Threading.Interlocked.CompareExchange<EventHandler<BaseCollectionEventArgs<T>>>
						   (ref ItemAddedEvent, newValue, initialValue) != (object)initialValue);
			}
		}

		void OnItemAdded(object sender, BaseCollectionEventArgs<T> e)
		{
			// Only the null check guards the raise; without it an unsubscribed event would throw
			// NullReferenceException.
			if (ItemAddedEvent != null)
				this.ItemAddedEvent(this, e);
		}

		EventHandler<BaseCollectionEventArgs<T>> ItemChangedEvent;
		internal event EventHandler<BaseCollectionEventArgs<T>> ItemChanged
		{
			add
			{
				EventHandler<BaseCollectionEventArgs<T>> initialValue, newValue;

				do
				{
					initialValue = ItemChangedEvent;
					newValue = System.Delegate.Combine(initialValue, value) as EventHandler<BaseCollectionEventArgs<T>>;
				}
				while ((object)System.Threading.Interlocked.CompareExchange<EventHandler<BaseCollectionEventArgs<T>>>
						   (ref ItemChangedEvent, newValue, initialValue) != (object)initialValue);
			}
			remove
			{
				EventHandler<BaseCollectionEventArgs<T>> initialValue, newValue;

				do
				{
					initialValue = ItemChangedEvent;
					newValue = System.Delegate.Remove(initialValue, value) as EventHandler<BaseCollectionEventArgs<T>>;
				}
				while ((object)System.Threading.Interlocked.CompareExchange<EventHandler<BaseCollectionEventArgs<T>>>
						   (ref ItemChangedEvent, newValue, initialValue) != (object)initialValue);
			}
		}

		internal void OnItemChanged(object sender, BaseCollectionEventArgs<T> e)
		{
			if (ItemChangedEvent != null)
				this.ItemChangedEvent(this, e);
		}

		EventHandler<BaseCollectionEventArgs<T>> ItemRemovedEvent;
		internal event EventHandler<BaseCollectionEventArgs<T>> ItemRemoved
		{
			add
			{
				EventHandler<BaseCollectionEventArgs<T>> initialValue, newValue;

				do
				{
					initialValue = ItemRemovedEvent;
					newValue = System.Delegate.Combine(initialValue, value) as EventHandler<BaseCollectionEventArgs<T>>;
				}
				while ((object)System.Threading.Interlocked.CompareExchange<EventHandler<BaseCollectionEventArgs<T>>>
						   (ref ItemRemovedEvent, newValue, initialValue) != (object)initialValue);
			}
			remove
			{
				EventHandler<BaseCollectionEventArgs<T>> initialValue, newValue;

				do
				{
					initialValue = ItemRemovedEvent;
					newValue = System.Delegate.Remove(initialValue, value) as EventHandler<BaseCollectionEventArgs<T>>;
				}
				while ((object)System.Threading.Interlocked.CompareExchange<EventHandler<BaseCollectionEventArgs<T>>>
						   (ref ItemRemovedEvent, newValue, initialValue) != (object)initialValue);
			}
		}

		void OnItemRemoved(object sender, BaseCollectionEventArgs<T> e)
		{
			if (ItemRemovedEvent != null)
				this.ItemRemovedEvent(this, e);
		}

		/// <summary>
		/// Exposes the owner passed to the constructor, which may be null.
		/// </summary>
		protected internal object OwnerInternal
		{
			get
			{
				return _owner;
			}
		}

		/// <summary>
		/// Adds item to the collection.
		/// </summary>
		/// <param name="item">Item to add.</param>
		/// <returns>Index of inserted item in collection.</returns>
		public int Add(T item)
		{
			// Adding an item already present returns its existing index instead of adding it
			// again.
			int i = base.IndexOf(item);
			if (i < 0)
			{
				base.Add(item);
				// Re-read after adding because InsertItem silently skips an item whose Id is
				// already held by another instance, leaving -1 in that case.
				i = base.IndexOf(item);
			}
			return i;
		}

		/// <summary>
		/// Checks whether the list contains an item with specified index.
		/// </summary>
		/// <param name="index">Index to check.</param>
		/// <returns>true, if the list contains an item with specified index; otherwise false</returns>
		public bool Contains(int index)
		{
			// Searches the items' stored Index values, not list positions, so it is only accurate
			// after RefreshIndices.
			foreach (T item in this.Items)
			{
				if (item.Index == index)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Gets an item with specified identifier.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <returns>Item with the specified identifier, or null if there is no such items in the collection.</returns>
		public T this[Guid key]
		{
			get
			{
				// Checks first so a missing key returns null instead of throwing
				// KeyNotFoundException.
				if (base.Contains(key))
					return base[key];
				return null;
			}
		}

		/// <summary>
		/// Refreshes item indices based on their position in the collection.
		/// </summary>
		internal void RefreshIndices()
		{
			foreach (T item in this.Items)
			{
				// IndexOf scans the list for each item, so this is quadratic in the item count.
				item.SetIndex(this.IndexOf(item));
			}
		}

		/// <summary>
		/// Gets item with a specific index.
		/// </summary>
		/// <param name="index">An index of an object in this collection.</param>
		/// <returns>Item from this collection with a specific index. If there is no item with a corresponding index, returns null.</returns>
		internal T FindByIndex(int index)
		{
			foreach (T item in this.Items)
			{
				if (item.Index == index)
					return item;
			}
			return null;
		}

		/// <summary>
		/// Returns the array of the items stored in this collection.
		/// </summary>
		/// <returns>The array of the items stored in this collection.</returns>
		internal T[] GetItems()
		{
			T[] items = new T[this.Items.Count];
			this.Items.CopyTo(items, 0);
			return items;
		}

		/// <summary>
		/// Adds range of items to this collection. Previous collection data will be removed.
		/// </summary>
		/// <param name="items">Items to add.</param>
		public virtual void AddRange(T[] items)
		{
			// Clears first, so AddRange replaces the contents rather than appending; removal
			// events fire for every old item.
			this.Clear();
			foreach (T item in items)
			{
				this.Add(item);
			}
		}

		/// <summary>
		/// Adds range of items to this collection. Previous collection data will be removed.
		/// </summary>
		/// <param name="items">Items to add.</param>
		public void AddRange(object[] items)
		{
			// The cast throws InvalidCastException unless the array's runtime type is T[] or a
			// subtype; an object[] holding T items is not enough.
			this.AddRange((T[])items);
		}

		#region overrides

		/// <summary>
		/// Inserts an element into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="item">The object to insert.</param>
		/// <exception cref="T:System.ArgumentOutOfRangeException">
		/// <paramref name="index"/> is less than zero.
		/// -or-
		/// <paramref name="index"/> is greater than <see cref="P:System.Collections.ObjectModel.Collection`1.Count"/>.
		/// </exception>
		protected override void InsertItem(int index, T item)
		{
			// Duplicate Ids are dropped without error or event, keeping one item per key.
			if (this.Contains(item.Id))
				return;

			// The item is inserted before the handler is attached and the event raised, so
			// subscribers already see it in the collection.
			base.InsertItem(index, item);

			((System.ComponentModel.INotifyPropertyChanged)item).PropertyChanged += BaseCollection_PropertyChanged;
			// Raised for every insertion, including those made through Add and AddRange.
			OnItemAdded(this, new BaseCollectionEventArgs<T>(item));
		}

		void BaseCollection_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Any property change on any held item is reported as a change of that item; the
			// property name is not passed on.
			OnItemChanged(this, new BaseCollectionEventArgs<T>((T)sender));
		}

		/// <summary>
		/// When overridden in a derived class, extracts the key from the specified element.
		/// </summary>
		/// <param name="item">The element from which to extract the key.</param>
		/// <returns>The key for the specified element.</returns>
		protected override Guid GetKeyForItem(T item)
		{
			return item.Id;
		}

		/// <summary>
		/// Removes the element at the specified index of the collection.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		/// <exception cref="T:System.ArgumentOutOfRangeException">
		/// <paramref name="index"/> is less than zero.
		/// -or-
		/// <paramref name="index"/> is equal to or greater than <see cref="P:System.Collections.ObjectModel.Collection`1.Count"/>.
		/// </exception>
		protected override void RemoveItem(int index)
		{
			// Taken before removal so the handler can be detached and the removed item passed to
			// subscribers.
			T item = this[index];
			((System.ComponentModel.INotifyPropertyChanged)item).PropertyChanged -= BaseCollection_PropertyChanged;
			base.RemoveItem(index);
			// Raised after removal, so subscribers no longer find the item in the collection.
			OnItemRemoved(this, new BaseCollectionEventArgs<T>(item));
		}

		#endregion
	}
}
