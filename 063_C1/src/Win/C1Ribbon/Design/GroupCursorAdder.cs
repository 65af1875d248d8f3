namespace C1.Win.C1Ribbon.Design
{
	using System.Drawing;
	using System.Windows.Forms;
	using System.ComponentModel;

	using C1.Framework;

	/// <summary>
	/// Designer for C1Ribbon Group that inserts new items at the cursor position
	/// </summary>
	internal class GroupCursorAdder : RibbonGroupDesigner2 {
		#region Fields
		private Point newRibbonItemLocation;
		#endregion
		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="group">RibbonGroup</param>
		internal GroupCursorAdder(RibbonGroup group) : base(group) {}
		#endregion

		#region Override method

		/// <summary>
		/// Can show or not.
		/// </summary>
		/// <returns></returns>
		internal override bool CanShow() {
			ViewElement tab = this.OwnerGroup.GetViewElement();
			// This adder only applies to the current group on a tab shown directly, not one inside
			// a popup host, which GroupPopupAdder handles instead.
			if (!object.ReferenceEquals(designer.GetCurrentGroup(), this.OwnerGroup) || !designer.ContainsGroup(this.OwnerGroup) || designer.IsCursorOverAnyAdorner() || designer.GetHostElement(tab) is PopupHost) {
				return false;
			}
			return designer.IsCursorOverElement(tab);
		}

		/// <summary>
		/// Used for showing popup floatie.
		/// </summary>
		/// <returns></returns>
		internal override System.Drawing.Point GetPopupLocation() {
			// The cursor position is saved when the bar opens, and TryInsertItem later uses it as
			// the insert point.
			this.newRibbonItemLocation = Cursor.Position;
			return new Point(this.newRibbonItemLocation.X, this.newRibbonItemLocation.Y); 
		}

		/// <summary>
		/// Add item to current group
		/// </summary>
		/// <param name="insertingItem">Inserting item</param>
		/// <returns>bool</returns>
		internal override bool TryInsertItem(RibbonItem insertingItem) {
			Point clientPoint = ((Control)this.designer.GetRootControl()).PointToClient(this.newRibbonItemLocation);

			// The point is converted into coordinates relative to the group. For example, a click
			// at client (130, 40) on a group at (100, 20) gives x 30 and y 20.
			Rectangle groupRect = ((ViewElement)this.OwnerGroup.GetViewElement()).GetRect(this.designer.GetRootControl().RootObject);
			int x = clientPoint.X - groupRect.X;
			int y = clientPoint.Y - groupRect.Y;

			RibbonItemCollection items = this.OwnerGroup.Items;
			int insertPosition= -1;

			// The loop remembers the last item that begins at or left of x and ends left of x or
			// above y. For example, items spanning 0–20 and 20–40 with x = 30 give index 0, so the
			// new item goes in at index 1.
			for (int i = 0 ; i < items.Count ; i++) {
				Rectangle itemRect = ((ViewElement)items[i].GetViewElement()).LogicalBounds;
				if ((itemRect.X <= x)) {
					if (itemRect.Right < x || itemRect.Bottom < y) {
						insertPosition= i;
					}
				}
			}

			// When no item matches, the index stays at -1 and the item is inserted at 0.
			return this.AddItem(insertPosition + 1, insertingItem);
		}

		/// <summary>
		/// Add item to current group
		/// </summary>
		/// <param name="insertingItem">Inserting item</param>
		/// <returns>bool</returns>
		private bool AddItem(int insertAt, RibbonItem insertingItem) {
			insertingItem.Init();

			// notify
			if (!designer.NotifyComponentChanging(this.OwnerGroup, this.ItemsDescriptor)) {
				return false;
			}
			
			// embed to item
			this.OwnerGroup.Items.Insert(insertAt, insertingItem);
			designer.NotifyComponentChanged(this.OwnerGroup, this.ItemsDescriptor);

			return true;
		}
		#endregion
	}
}
