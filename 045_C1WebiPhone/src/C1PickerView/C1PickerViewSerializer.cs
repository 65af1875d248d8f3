using C1.Web.iPhone;

namespace C1.Web.iPhone.C1PickerView
{
    /// <summary>
    /// Serializer used to serialize the C1PickerView control.
    /// </summary>
    public class C1PickerViewSerializer : C1BaseSerializer<C1PickerView, C1PickerItem, C1PickerView>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="obj">Object to be serialized.</param>
        public C1PickerViewSerializer(object obj)
            : base(obj)
        {
        }

        #region overrides

        /// <summary>
        /// Container for the method <see cref="IJsonRestore.OnAddItem"/>
        /// </summary>
        protected override bool OnAddItem(object collection, object item)
        {
            // Restored pickers and items go through the collections' own Add, so each gets its
            // owner and index set. Other collection types fall back to the base serializer.
            if (collection is C1PickerCollection)
            {
                ((C1PickerCollection)collection).Add((C1Picker)item);
                return true;
            }
            else if (collection is C1PickerItemCollection)
            {
                ((C1PickerItemCollection)collection).Add((C1PickerItem)item);
                return true;
            }

            return base.OnAddItem(collection, item);
        }

        /// <summary>
        /// Container for the method <see cref="IJsonRestore.OnClearItems"/>
        /// </summary>
        /// <param name="collection">Collection to clear.</param>
        protected override bool OnClearItems(object collection)
        {
            // Clearing goes through the typed Clear methods. Other collection types fall back to
            // the base serializer.
            if (collection is C1PickerCollection)
            {
                ((C1PickerCollection)collection).Clear();
                return true;
            }
            else if (collection is C1PickerItemCollection)
            {
                ((C1PickerItemCollection)collection).Clear();
                return true;
            }

            return base.OnClearItems(collection);
        }
        #endregion
    }
}
