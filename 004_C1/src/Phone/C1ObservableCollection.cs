using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Observable collection with a pre-change CollectionChanging notification.
    /// </summary>
    /// <typeparam name="T">The type of items the collection holds.</typeparam>
    internal class C1ObservableCollection<T> : Collection<T>, INotifyCollectionChanged
    {
		
        #region CollectionChanging event (public)

        /// <summary>
        /// Occurs when the collection changes, before the collection actually changes.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanging;

       

        /// <summary>
        /// Raises the <see cref="CollectionChanging"/> event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        private void OnCollectionChanging(NotifyCollectionChangedEventArgs e)
        {
            // Handlers run before the change is applied, so they still see the old contents.
            if (CollectionChanging != null)
            {
                CollectionChanging(this, e);
            }
        }

        #endregion

        #region CollectionChanged event (public)
        /// <summary>
        /// Occurs when the collection changes, after the collection changes.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        

        /// <summary>
        /// Raises the <see cref="CollectionChanged"/> event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, e);
            }
        }


        /// <summary>
        /// Remove all items from the collection and adds new ones
        /// </summary>
        /// <param name="newItems">Collection the items to add.</param>
        public void ResetItems(IEnumerable<T> newItems)
        {
            //Notify that the entire list is about to be replaced
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            // Calls the base methods directly so the overrides below raise no per-item events;
            // listeners get one Reset pair, sharing the same arguments instance, around the whole
            // swap.
            OnCollectionChanging(args);
            base.ClearItems();
            // If enumerating newItems throws, the list is already cleared and CollectionChanging
            // raised, but CollectionChanged is not raised.
            foreach (var item in newItems)
            {
                // Inserting at Count appends, keeping the source order.
                base.InsertItem(Count, item);
            }
            OnCollectionChanged(args);
        }
        #endregion

        #region protected overrides

        /// <summary>
        /// Removes all elements from the <see cref="T:System.Collections.ObjectModel.Collection`1"/>.
        /// </summary>
        protected override void ClearItems()
        {
            NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            OnCollectionChanging(args);
            base.ClearItems();
            OnCollectionChanged(args);
        }

        /// <summary>
        /// Inserts the specified item.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="item">The item.</param>
        protected override void InsertItem(int index, T item)
        {
            NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index);
            OnCollectionChanging(args);
            base.InsertItem(index, item);
            OnCollectionChanged(args);
        }

        /// <summary>
        /// Removes the item at the specified index.
        /// </summary>
        /// <param name="index">The index of the item that is about to be removed.</param>
        protected override void RemoveItem(int index)
        {
            // Read before removal so the arguments carry the removed item; an out-of-range index
            // throws here, before any event is raised.
            T item = this[index];
			NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index);
			OnCollectionChanging(args);
			base.RemoveItem(index);
            OnCollectionChanged(args);
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="item">The new value for the element at the specified index.</param>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// 	<paramref name="index"/> is less than zero.
        /// -or-
        /// <paramref name="index"/> is equal to or greater than <see cref="P:System.Collections.ObjectModel.Collection`1.Count"/>.
        /// </exception>
	    protected override void SetItem(int index, T item)
        {
            // The old item is captured first so Replace arguments hold both values; a bad index
            // throws before any event.
            T originalItem = this[index];
			NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, originalItem, index);
			OnCollectionChanging(args);
			base.SetItem(index, item);
            OnCollectionChanged(args);
        }

        #endregion

    }
}
