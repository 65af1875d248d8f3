namespace C1.Web.iPhone.C1NavigationList
{
    using System;
    using System.Web.UI;

    /// <summary>
    /// Provides data for the <see cref="M:C1.Web.iPhone.C1NavigationList.C1NavigationList.ItemDataBound" /> event.
    /// </summary>
    public class ItemDataBoundEventArgs : EventArgs
    {
        /// <summary>
        /// Both fields are set only in the constructor and never change, so handlers of the bound
        /// event see exactly the item and data passed in.
        /// </summary>
        private IHierarchyData _dataItem;
        private C1NavigationListItem _item;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:C1.Web.iPhone.C1NavigationList.ItemDataBoundEventArgs" /> class.
        /// </summary>
        /// <param name="item">The <see cref="T:C1.Web.iPhone.C1NavigationList.C1NavigationListItem" /> that was just bound to its data.</param>
        /// <param name="dataItem">The <see cref="T:System.Web.UI.IHierarchyData" /> that was bound to this item.</param>
        public ItemDataBoundEventArgs(C1NavigationListItem item, IHierarchyData dataItem)
        {
            // No null check is made; a null item or data item is stored as given and returned as
            // null.
            this._item = item;
            this._dataItem = dataItem;
        }

        /// <summary>
        /// Gets the hierarchical data item for the bound listitem.
        /// </summary>
        public IHierarchyData DataItem
        {
            get
            {
                return this._dataItem;
            }
        }

        /// <summary>
        /// Gets binding that is being processed.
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
