namespace C1.Web.iPhone.C1NavigationList
{
    using System;

    /// <summary>
    /// Provides data for the <see cref="M:C1.Web.iPhone.C1NavigationList.C1NavigationList.ItemDeleting" /> event.
    /// </summary>
    public class ItemDeleteEventArgs : EventArgs
    {
        /// <summary>
        /// The item has no setter, so handlers cannot redirect the deletion to another entry.
        /// </summary>
        private C1NavigationListItem _item;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:C1.Web.iPhone.C1NavigationList.ItemDeleteEventArgs" /> class.
        /// </summary>
        /// <param name="item">The <see cref="T:C1.Web.iPhone.C1NavigationList.C1NavigationListItem" /> containing the button that raised the event.</param>
        public ItemDeleteEventArgs(C1NavigationListItem item)
        {
            // Stored as given; a null item is not rejected here.
            this._item = item;
        }

        /// <summary>
        /// Gets a value that indicates the listitem being deleted from the navigation list.
        /// </summary>
        public C1NavigationListItem Item
        {
            get
            {
                return this._item;
            }
        }
    }

}
