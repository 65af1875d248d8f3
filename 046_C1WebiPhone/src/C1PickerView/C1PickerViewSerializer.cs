/*
 * Lets the shared designer serializer rebuild picker markup: when it meets a picker collection or
 * a picker-item collection, it adds or clears through that collection's own methods, so each child
 * gets its owner and index, and any other collection falls through to the base handling.
 */
using System.Web.UI;
using C1.Web.iPhone;
using System.Web;
using C1.Web.iPhone.C1PickerView;

namespace C1.Web.iPhone.C1PickerView
{
    /// <summary>
    /// Serializes a C1 Pickerview control's design-time state to markup inside an ascx/aspx file
    /// when users work within the designer.
    /// </summary>
    public class C1PickerViewSerializer : C1BaseSerializer<C1PickerView, C1PickerItem, C1PickerView>
    {
        public C1PickerViewSerializer(object obj)
            : base(obj)
        {
        }

        /// <summary>
        /// Returns true once the item is handled here; the cast throws if the item's type doesn't
        /// match the collection.
        /// </summary>
        protected override bool OnAddItem(object collection, object item)
        {
            if (collection is C1PickerCollection)
            {
                ((C1PickerCollection)collection).Add((C1Picker)item);
                return true;
            }
            if (collection is C1PickerItemCollection)
            {
                ((C1PickerItemCollection)collection).Add((C1PickerItem)item);
                return true;
            }
            return base.OnAddItem(collection, item);
        }

        /// <summary>
        /// Follows the same rule as OnAddItem: true when handled here, otherwise the base result.
        /// </summary>
        protected override bool OnClearItems(object collection)
        {
            if (collection is C1PickerCollection)
            {
                ((C1PickerCollection)collection).Clear();
                return true;
            }
            if (collection is C1PickerItemCollection)
            {
                ((C1PickerItemCollection)collection).Clear();
                return true;
            }
            return base.OnClearItems(collection);
        }
    }
}
