//
using C1.Web.iPhone;
using C1.Web.iPhone.C1MultiView;

namespace C1.Web.iPhone.C1MultiView
{
    /// <summary>
    /// This class is used by WebControlDesigner when loading/serializing a C1MultiView control ($serialization)
    /// </summary>
    public class C1MultiViewSerializer : C1BaseSerializer<C1MultiView, C1View, C1MultiView>
    {
        /// <summary>
        /// Initializes the specified object being serialized.
        /// </summary>
        public C1MultiViewSerializer(object obj) : base(obj) { }
        /// <summary>
        /// Initializes the specified object being serialized in context of OwnerControl.
        /// </summary>
        public C1MultiViewSerializer(object objectToSerialize, C1MultiView ownerMultiView)
            : base(objectToSerialize, ownerMultiView) { }

        #region Abstract method implementaions - ObjectItem to C1View casting

        /// <summary>
        /// Save the specific item to the specific collection. The method will be called by
        /// the parent class.
        /// </summary>
        /// <param name="collection">
        /// The collection object where an item will be added in.
        /// </param>
        /// <param name="item">
        /// The item which need to be added into collection object.
        /// </param>
        /// <returns>
        /// True: add item successfully
        /// False: add item unsuccessfully
        /// </returns>
        protected override bool OnAddItem(object collection, object item)
        {
            // Goes through the collection's Add so the type check and owner assignment take place;
            // the cast throws if the item is not a C1View.
            if (collection is C1ViewCollection)
            {
                ((C1ViewCollection)collection).Add(((C1View)item));
                return true;
            }
            // Collections of other types are left to the base serializer.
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
            // Clearing through the collection also resets SelectedIndex to -1.
            if (collection is C1ViewCollection)
            {
                ((C1ViewCollection)collection).Clear();
                return true;
            }
            return base.OnClearItems(collection);
        }
        #endregion
    }
}
