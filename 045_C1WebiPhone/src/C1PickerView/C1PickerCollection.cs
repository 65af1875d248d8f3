using System.Linq;
using System.Web;
using System.Web.UI;
using C1.Web.iPhone;
using System;

namespace C1.Web.iPhone.C1PickerView
{
    /// <summary>
    /// Represents collection of C1PickerView pickers.
    /// </summary>
    public class C1PickerCollection : C1ObservableItemCollection<C1PickerView, C1Picker>, IJsonEmptiable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1PickerCollection"/> class.
        /// </summary>
        /// <param name="owner">The owner of the collection.</param>
        public C1PickerCollection(C1PickerView owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Clears the collection.
        /// </summary>
        public void Clear()
        {
            ClearItems();
        }

        /// <summary>
        /// Adds item to the collection.
        /// </summary>
        /// <param name="child">The picker.</param>
        public void Add(C1Picker child)
        {
            if (child != null)
            {
                // Null pickers are ignored, and appending uses the current Count as the index.
                Insert(Count, child);
            }
        }

        /// <summary>
        /// Inserts the item into the collection at the given index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="child">The child.</param>
        public void Insert(int index, C1Picker child)
        {
            // The owner and index are set before the insert, so the picker always knows its view.
            child.SetOwner(Owner, index);
            // When the collection is empty, the picker goes to position 0 whatever index was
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
        /// Removes item from the collection.
        /// </summary>
        /// <param name="child">The child.</param>
        public void Remove(C1Picker child)
        {
            RemoveAt(IndexOf(child));
        }

        /// <summary>
        /// Removes item at the specified interval from the collection.
        /// </summary>
        /// <param name="index">The index.</param>
        public void RemoveAt(int index)
        {
            RemoveItem(index);
        }

        /// <summary>
        /// Returns true if collection is empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Serves IJsonEmptiable so an empty collection can be treated as empty when
                // serialized.
                return this.Count <= 0;
            }
        }
    }
}
