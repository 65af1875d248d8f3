/*
 * Serializer for the LaunchPad control that tells the shared base serializer how to add and clear
 * items in the collection types the control exposes. Each hook checks the collection's runtime
 * type, performs the operation and returns true to mark it handled; any other collection is passed
 * to the base class.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using System.Collections.ObjectModel;

namespace C1.Web.iPhone.C1LaunchPad {
  /// <summary>
  /// Defines the class that will be used to serialize the C1LaunchPad control.
  /// </summary>
  public class C1LaunchPadSerializer : C1BaseSerializer<C1LaunchPad, C1LaunchPadItem, C1LaunchPad> {
    public C1LaunchPadSerializer(object obj) : base(obj) { }

    #region ** private methods

    protected override bool OnAddItem(object collection, object item) {
      if (collection is C1LaunchPadItemCollection) {
        ((C1LaunchPadItemCollection)collection).Add((C1LaunchPadItem)item);
        return true;
      } else if (collection is Collection<C1LaunchPadItem>) {
        ((Collection<C1LaunchPadItem>)collection).Add((C1LaunchPadItem)item);
        return true;
      } else if (collection is Collection<C1LaunchPage>) {
        ((Collection<C1LaunchPage>)collection).Add((C1LaunchPage)item);
        return true;
      } else
        return base.OnAddItem(collection, item);
    }

    protected override bool OnClearItems(object collection) {
      if (collection is C1LaunchPadItemCollection) {
        ((C1LaunchPadItemCollection)collection).Clear();
        return true;
      } else if (collection is Collection<C1LaunchPadItem>) {
        ((Collection<C1LaunchPadItem>)collection).Clear();
        return true;
      } else if (collection is Collection<C1LaunchPage>) {
        ((Collection<C1LaunchPage>)collection).Clear();
        return true;
      } else {
        return base.OnClearItems(collection);
      }

    }

    #endregion
  };
}
