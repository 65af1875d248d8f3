using C1.Web.iPhone;

namespace C1.Web.iPhone.C1TabBarController
{
    /// <summary>
    /// Represents the derived serializer used to serialize and de-serialize C1TabBarController. <br />
    /// Serializer classes bridge WidgetDesigner object containing the unserialized widget design state(ObjectWidget) and the actual design control in the development environment.
    /// </summary>
    public class C1TabBarControllerSerializer : C1BaseSerializer<C1TabBarController, C1TabBarItem, C1TabBarController>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:C1TabBarControllerSerializer"/> class.
        /// </summary>
        /// <param name="obj">The OwnerControl which associated with the WidgetDesigner.</param>
        public C1TabBarControllerSerializer(object obj)
            : base(obj) { }

        /// <summary>
        /// Save the specific item to the specific collection.
        /// The method will be called by the parent class.
        /// </summary>
        /// <param name="collection">
        /// The collection object where an item will be added in.
        /// </param>
        /// <param name="item">
        /// The item which need to be added into collection object.
        /// </param>
        /// <returns>
        /// True: add item successfully.
        /// False: add item unsuccessfully.
        /// </returns>
        protected override bool OnAddItem(object collection, object item)
        {
            // A C1TabBarItemCollection is also matched by this first check, so the branch below is
            // reached only when this one did not match.
            if (collection is C1TabBarItemCollectionBase)
            {
                ((C1TabBarItemCollectionBase)collection).Add((C1TabBarItemBase)item);
                return true;
            }

            if (collection is C1TabBarItemCollection)
            {
                ((C1TabBarItemCollection)collection).Add((C1TabBarItem)item);
                return true;
            }

            // Any other collection is passed to the base serializer.
            return base.OnAddItem(collection, item);
        }


        /// <summary>
        /// Clear all items in collection object.
        /// </summary>
        /// <param name="collection">
        /// The collection object where will be cleared.
        /// </param>
        /// <returns>
        /// The collection object which all items have been cleared in.
        /// </returns>
        protected override bool OnClearItems(object collection)
        {
            // This also catches C1TabBarItemCollection before the more specific check below.
            if (collection is C1TabBarItemCollectionBase)
            {
                ((C1TabBarItemCollectionBase)collection).Clear();
                return true;
            }

            if (collection is C1TabBarItemCollection)
            {
                ((C1TabBarItemCollection)collection).Clear();
                return true;
            }
            
            return base.OnClearItems(collection);
        }
    }
}
