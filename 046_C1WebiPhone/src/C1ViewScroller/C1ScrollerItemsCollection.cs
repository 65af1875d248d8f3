namespace C1.Web.iPhone.C1ViewScroller
{
    /// <summary>
    /// List of C1ScrollerItem.
    /// </summary>
	public class C1ScrollerItemsCollection : C1ObservableItemCollection<C1ViewScroller, C1ScrollerItem>, IJsonEmptiable
    {
        /// <summary>
        /// Initializes a new instance of the C1ScrollerItemsCollection class.
        /// </summary>
        public C1ScrollerItemsCollection(C1ViewScroller owner) : base(owner) { }

        /// <summary>
        /// Removes all child items from the collection.
        /// </summary>
        public void Clear()
        {
            // Raises Cleared once, not ItemRemoved for each item.
            ClearItems();
        }

        /// <summary>
        /// Adds a C1ScrollerItem to the end of the collection.
        /// </summary>
        /// <param name="child">The <see cref="C1ScrollerItem"/> to add.</param>
        public void Add(C1ScrollerItem child)
        {
            // Null is ignored silently. Insert itself would fail on null when it calls
            // SetScroller.
            if (child != null)
            {
                Insert(Count, child);
            }
        }

        /// <summary>
        /// Inserts a child item into the collection.
        /// </summary>
        /// <param name="index">The location within the collection.</param>
        /// <param name="child">C1ScrollerItem to insert in the collection.</param>
        public void Insert(int index, C1ScrollerItem child)
        {
			// The item is attached before insertion, so ItemAdded handlers already see its owner
			// set.
			child.SetScroller(Owner);
            // An empty collection always puts the item at 0, whatever index is passed.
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
        /// Removes a child item from the collection.
        /// </summary>
        /// <param name="child">The C1ScrollerItem to remove.</param>
        public void Remove(C1ScrollerItem child)
        {
            // An item not in the collection gives -1, and RemoveItem rejects that with
            // ArgumentOutOfRangeException.
            RemoveAt(IndexOf(child));
        }

        /// <summary>
        /// Removes the child item at the specified index.
        /// </summary>
        /// <param name="index">Zero-based index of the item to remove.</param>
        public void RemoveAt(int index)
        {
            // The removed item keeps its owner reference.
            RemoveItem(index);
        }

        protected override void SetItem(int index, C1ScrollerItem item)
        {
            if (item != null)
            {
                item.SetScroller(Owner);
            }
            base.SetItem(index, item);
        }

        public bool IsEmpty
        {
            get { return Count <= 0; }
        }
    }
}
