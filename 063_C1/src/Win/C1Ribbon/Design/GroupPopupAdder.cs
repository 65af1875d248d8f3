namespace C1.Win.C1Ribbon.Design
{
	using System.Drawing;
	using System.Windows.Forms;

	using C1.Framework;

	/// <summary>
	/// Designer for C1Ribbon Group that appends new items to the group
	/// </summary>
	internal class GroupPopupAdder : RibbonGroupDesigner2 {
		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="group">RibbonGroup</param>
		internal GroupPopupAdder(RibbonGroup group) : base(group) {}
		#endregion

		#region Override method
		/// <summary>
		/// Can show or not.
		/// </summary>
		/// <returns></returns>
		internal override bool CanShow() {
			// The bar is hidden when the group cannot be removed or when the cursor is over an
			// adorner.
			if (!designer.ContainsGroup(this.OwnerGroup) || designer.IsCursorOverAnyAdorner())
				return false;
			
			ViewElement tab = this.OwnerGroup.GetViewElement();
			PopupHost calcObject = designer.GetHostElement(tab) as PopupHost;
			// When the tab is measured inside a popup host, the popup is the container. Otherwise
			// the ribbon that holds the tab is.
			ViewElement parent = calcObject == null ? tab.GetParent() : calcObject;
			return designer.IsCursorOverElement(parent);
		}
		
		/// <summary>
		/// Used for showing popup floatie.
		/// </summary>
		/// <returns></returns>
		internal override System.Drawing.Point GetPopupLocation() {
			ViewElement tab = this.OwnerGroup.GetViewElement();
			PopupHost calcObject = designer.GetHostElement(tab) as PopupHost;
			
			ViewElement parent = calcObject == null ? tab.GetParent() : calcObject;
			XView xview = designer.GetRootControl();

			Rectangle rect = xview.GetElementBounds(parent);
			// The bar is anchored at the bottom-left corner of that container, in screen
			// coordinates.
			return xview.PointToScreen(new System.Drawing.Point(rect.X, rect.Bottom));
		}

		/// <summary>
		/// Add item to current group
		/// </summary>
		/// <param name="insertingItem">Inserting item</param>
		/// <returns>bool</returns>
		internal override bool TryInsertItem(RibbonItem insertingItem) {
			// The item is initialised against the group's items before the change is announced. If
			// the designer then refuses the change, the caller disposes the item.
			insertingItem.Init();

			// notify
			if (!designer.NotifyComponentChanging(this.OwnerGroup, this.ItemsDescriptor)) {
				return false;
			}
			
			// embed to item
			this.OwnerGroup.Items.Add(insertingItem);
			designer.NotifyComponentChanged(this.OwnerGroup, this.ItemsDescriptor);

			return true;
		}
		#endregion
	}
}
