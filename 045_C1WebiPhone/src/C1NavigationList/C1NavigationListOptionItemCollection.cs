using System;
using System.Collections.Generic;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;


namespace C1.Web.iPhone.C1NavigationList
{
    /// <summary>
    /// Collection of C1NavigationListOptionItem objects.
    /// </summary>
    public class C1NavigationListOptionItemCollection : IList<C1NavigationListOptionItem>, IList
    {
        /// <summary>
        /// This collection holds no items of its own; it is a typed view over the owner's Items
        /// collection, so adding or removing here changes the owner's items directly.
        /// </summary>
        private C1NavigationListItemCollection _itemsOwner;

        /// <summary>
        /// Creates new instance of the C1NavigationListOptionItemCollection class
        /// </summary>
        /// <param name="owner">owner</param>
        public C1NavigationListOptionItemCollection(C1NavigationListOptionListItem owner)
        {
            // The owner must be non-null because the constructor reads owner.Items right away; a
            // null owner raises HttpException instead of a NullReferenceException.
            if (owner == null)
            {
                throw new HttpException("owner parameter for C1NavigationListOptionItemCollection can not be null");
            }

            // The owner's Items reference is captured once at construction, so later calls always
            // go to that same collection.
            _itemsOwner =  owner.Items;
        }

        #region IList<C1NavigationListOptionItem> Members

        /// <summary>
        /// Return the index of the item.
        /// </summary>
        /// <param name="item">Item, which index is searching for.</param>
        /// <returns>Index of the item.</returns>
        public int IndexOf(C1NavigationListOptionItem item)
        {
            return _itemsOwner.IndexOf(item);
        }

        /// <summary>
        /// Insert item on the specified index.
        /// </summary>
        /// <param name="index">index</param>
        /// <param name="item">item</param>
        public void Insert(int index, C1NavigationListOptionItem item)
        {
            _itemsOwner.Insert(index, item);
        }

        /// <summary>
        /// Removes the item at the specified index.
        /// </summary>
        /// <param name="index">index</param>
        public void RemoveAt(int index)
        {
            _itemsOwner.RemoveAt(index);
        }

        /// <summary>
        /// Gets or sets the item at the specified index.
        /// </summary>
        public C1NavigationListOptionItem this[int index]
        {
            get
            {
                // This cast assumes every item in the owner's collection is an option item; an
                // item of any other type placed there through the shared collection makes the
                // indexer throw InvalidCastException.
                return (C1NavigationListOptionItem)_itemsOwner[index];
            }
            set
            {
                _itemsOwner[index] = value;
            }
        }

        #endregion

        #region ICollection<C1NavigationListOptionItem> Members

        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        /// <param name="item">Item to add</param>
        public void Add(C1NavigationListOptionItem item)
        {
            _itemsOwner.Add(item);
        }

        /// <summary>
        /// Removes all the items of the collection.
        /// </summary>
        public void Clear()
        {
            _itemsOwner.Clear();
        }

        /// <summary>
        /// Is the current item contained in the collection.
        /// </summary>
        /// <param name="item">Item to look for.</param>
        /// <returns>true if contained, or false otherwise</returns>
        public bool Contains(C1NavigationListOptionItem item)
        {
            return _itemsOwner.Contains(item);
        }

        /// <summary>
        /// Copies the contents of the collection to a managed array.
        /// </summary>
        /// <param name="array">The array to which the contents of the collection should be copied.</param>
        /// <param name="arrayIndex">The index at which to start copying.</param>
        public void CopyTo(C1NavigationListOptionItem[] array, int arrayIndex)
        {
            _itemsOwner.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Number of items that are currently contained within the collection.
        /// </summary>
        public int Count
        {
            get 
            {
                return _itemsOwner.Count;
            }
        }

        /// <summary>
        /// Boolean if the collection is read only.
        /// </summary>
        public bool IsReadOnly
        {
            get 
            {
                // The cast selects the generic ICollection implementation of the underlying
                // collection, because the owner collection is typed on C1NavigationListItem rather
                // than on option items.
                return ((ICollection<C1NavigationListItem>)_itemsOwner).IsReadOnly;
            }
        }

        /// <summary>
        /// Removes an item from the collection.
        /// </summary>
        /// <param name="item">Item to remove</param>
        /// <returns> false if not contained in the collection, true if successfully removed.</returns>
        public bool Remove(C1NavigationListOptionItem item)
        {
            // Goes through the base-item ICollection.Remove, so the result reports whether the
            // underlying items collection actually held the item.
            return ((ICollection<C1NavigationListItem>)_itemsOwner).Remove(item);
        }

        #endregion

        #region IEnumerable<C1NavigationListItem> Members

        /// <summary>
        /// Returns an enumerator to iterate through the collection.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<C1NavigationListOptionItem> GetEnumerator()
        {
            // Each item of the underlying collection is cast to the option-item type as it is
            // yielded.
            foreach (C1NavigationListOptionItem item in _itemsOwner)
            {
                yield return item;
            }
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator to iterate through the collection.
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _itemsOwner.GetEnumerator();
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// Copies the contents of the collection to a managed array.
        /// </summary>
        /// <param name="array">The array to which the contents of the collection should be copied.</param>
        /// <param name="index">The index at which to start copying.</param>
        public void CopyTo(System.Array array, int index)
        {
            // The non-generic ICollection members rely on the underlying collection implementing
            // ICollection; if it does not, the "as" cast yields null and the call throws.
            System.Collections.ICollection collection = _itemsOwner as System.Collections.ICollection;
            collection.CopyTo(array, index);
        }

        /// <summary>
        /// Boolean if the collection is synchronized within different threads.
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                System.Collections.ICollection collection = _itemsOwner as System.Collections.ICollection;
                return collection.IsSynchronized;
            }
        }

        /// <summary>
        /// An object that the collection can be synchronized with between threads.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                System.Collections.ICollection collection = _itemsOwner as System.Collections.ICollection;
                return collection.SyncRoot;
            }
        }

        #endregion

        #region IList Members

        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        /// <param name="value">Item to add</param>
        /// <returns>position of the new item added</returns>
        public int Add(object value)
        {
            // The non-generic IList members forward to the underlying collection's own IList
            // implementation, so type checks on object values happen there.
            return ((IList)_itemsOwner).Add(value);
        }

        /// <summary>
        /// Is the current item contained in the collection.
        /// </summary>
        /// <param name="value">Item to look for.</param>
        /// <returns>true if contained, or false otherwise</returns>
        public bool Contains(object value)
        {
            return ((IList)_itemsOwner).Contains(value);
        }

        /// <summary>
        /// Return the index of the item.
        /// </summary>
        /// <param name="value">Item, which index is searching for.</param>
        /// <returns>Index of the item.</returns>
        public int IndexOf(object value)
        {
            return ((IList)_itemsOwner).IndexOf(value);
        }

        /// <summary>
        /// Insert item on the specified index.
        /// </summary>
        /// <param name="index">index</param>
        /// <param name="value">value</param>
        public void Insert(int index, object value)
        {
            ((IList)_itemsOwner).Insert(index, value);
        }

        /// <summary>
        /// Boolean indicating if the collection has a fixed size.
        /// </summary>
        public bool IsFixedSize
        {
            get 
            {
                return ((IList)_itemsOwner).IsFixedSize;
            }
        }

        /// <summary>
        /// Removes an item from the collection.
        /// </summary>
        /// <param name="value">Item to remove</param>
        public void Remove(object value)
        {
            ((IList)_itemsOwner).Remove(value);
        }

        /// <summary>
        /// Gets or sets the item at the specified index.
        /// </summary>
        object IList.this[int index]
        {
            get
            {
                return ((IList)_itemsOwner)[index];
            }
            set
            {
                ((IList)_itemsOwner)[index] = value;
            }
        }

        #endregion
    }
}
