using System.Linq;
using System.Web;
using System.Web.UI;
using C1.Web.iPhone;
using System;

namespace C1.Web.iPhone.C1PickerView
{
    /// <summary>
    /// Represents collection of picker items.
    /// </summary>
    public class C1PickerItemCollection : C1ObservableItemCollection<C1Picker, C1PickerItem>, IJsonEmptiable
    {
        #region construction

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Picker which contains this collection.</param>
        public C1PickerItemCollection(C1Picker owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Removes all items of the collection.
        /// </summary>
        public void Clear()
        {
            ClearItems();
        }

        /// <summary>
        /// Adds new item to the end of the collection.
        /// </summary>
        /// <param name="child">Item to be added.</param>
        public void Add(C1PickerItem child)
        {
            // Null items are ignored, and appending uses the current Count as the index.
            if (child != null)
            {
                Insert(Count, child);
            }
        }

        /// <summary>
        /// Inserts new item to the specified collection position.
        /// </summary>
        /// <param name="index">Index where new item is to be inserted.</param>
        /// <param name="child">Item to be added.</param>
        public void Insert(int index, C1PickerItem child)
        {
            // The owner is set before the insert so TextFormat and image paths resolve for the new
            // item.
            child.SetOwner(Owner, index);
            // When the collection is empty, the item goes to position 0 whatever index was
            // requested.
            if (Count == 0)
            {
                InsertItem(0, child);
            }
            else
            {
                InsertItem(index, child);
            }
        }

        /// <summary>
        /// Removes specified item from the collection.
        /// </summary>
        /// <param name="child">Item to be removed.</param>
        public void Remove(C1PickerItem child)
        {
            RemoveAt(IndexOf(child));
        }

        /// <summary>
        /// Removes the item at the specified position.
        /// </summary>
        /// <param name="index">The zero-based index of the object to remove.</param>
        public void RemoveAt(int index)
        {
            RemoveItem(index);
        }

        /// <summary>
        /// Gets whether collection is empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Serves IJsonEmptiable so an empty item list can be treated as empty when
                // serialized.
                return this.Count <= 0;
            }
        }

        #endregion
    }
}
