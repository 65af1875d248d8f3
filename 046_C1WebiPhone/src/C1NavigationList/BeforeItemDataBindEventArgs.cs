namespace C1.Web.iPhone.C1NavigationList
{
    using System.ComponentModel;
    using System.Web.UI;

    /// <summary>
    /// Provides data for <see cref="M:C1.Web.iPhone.C1NavigationList.C1NavigationList.BeforeItemDataBind" /> event.
    /// </summary>
    public class BeforeItemDataBindEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Only the item can be replaced after construction; the data item stays fixed.
        /// </summary>
        private IHierarchyData _dataItem;
        private C1NavigationListItem _item;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:C1.Web.iPhone.C1NavigationList.BeforeItemDataBindEventArgs" /> class.
        /// </summary>
        /// <param name="item">The <see cref="T:C1.Web.iPhone.C1NavigationList.C1NavigationListItem" /> that is to be bound to its data.</param>
        /// <param name="dataItem">The <see cref="T:System.Web.UI.IHierarchyData" />  that is to be bound to this item.</param>
        public BeforeItemDataBindEventArgs(C1NavigationListItem item, IHierarchyData dataItem)
        {
            // Arguments are stored as given, including null, with no validation.
            this._item = item;
            this._dataItem = dataItem;
        }

        /// <summary>
        /// Gets the hierarchical data item that is about to be bound to the current listitem.
        /// </summary>
        public IHierarchyData DataItem
        {
            // Cancel, inherited from CancelEventArgs, starts false; a handler sets it true to skip
            // binding this data item.
            get
            {
                return this._dataItem;
            }
        }

        /// <summary>
        /// Gets the <see cref="T:C1.Web.iPhone.C1NavigationList.C1NavigationListItem" /> being bound.
        /// </summary>
        public C1NavigationListItem Item
        {
            get
            {
                return this._item;
            }
            // A handler may swap in a different list item before binding, and whoever raised the
            // event reads back whichever item is stored here.
            set
            {
                this._item = value;
            }
        }
    }
}
