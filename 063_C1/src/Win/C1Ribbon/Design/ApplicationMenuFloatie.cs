/*
 * Supplies the design-time floatie shown under the ribbon's application menu, built on the shared
 * actions floatie. Its popup holds three buttons, for the image, the text settings and other
 * settings. Each click hands the design host a separate editor, anchored at the clicked button.
 * Copy, paste and delete are turned off, so the inherited clipboard and delete handlers stop at
 * their checks and do nothing for this menu.
 */
using System;
using C1.Util.Design.Floaties;
using C1.Framework;
using System.Windows.Forms;
using C1.Util.Localization;

namespace C1.Win.C1Ribbon.Design
{
	internal class ApplicationMenuFloatie : RibbonActionsFloatie
	{
		private RibbonApplicationMenu menu;

		internal ApplicationMenuFloatie(RibbonApplicationMenu applicationMenu)
		{
			menu = applicationMenu;
		}

		internal override ViewElement TargetElement
		{
			get { return menu.GetViewElement(); }
		}

		protected override bool CanCopy()
		{
			return false;
		}

		protected override bool CanPaste()
		{
			return false;
		}

		protected override bool CanDelete()
		{
			return false;
		}

		/// <summary>
		/// Shown only while the cursor is over the menu's element, the designer holds the menu as a
		/// group, and no adorner is under the cursor.
		/// </summary>
		internal override bool CanShow()
		{
			return designer.IsCursorOverElement(menu.GetViewElement()) && designer.ContainsGroup(menu) && !designer.IsCursorOverAnyAdorner();
		}

		/// <summary>
		/// Places the popup at the bottom-left corner of the menu element, converted from root
		/// control coordinates to screen coordinates.
		/// </summary>
		internal override System.Drawing.Point GetPopupLocation()
		{
			System.Drawing.Rectangle itemBounds = designer.GetRootControl().GetElementBounds(menu.GetViewElement());
			return designer.GetRootControl().PointToScreen(new System.Drawing.Point(itemBounds.X, itemBounds.Y + itemBounds.Height));
		}

		/// <summary>
		/// Runs once, from Attach. No actions drop-down is built here, so only these three setting
		/// buttons appear in the popup.
		/// </summary>
		internal override void CreatePopup()
		{
			popup = new PopupFloatie(this);
			popup.HelpVisibleChanged += new EventHandler(this.OnHelpVisibleChanged);
			ToolStripButton button = new ToolStripButton();
			button.Image = C1.Win.C1Ribbon.RibbonCursors.GetChangeImageImage();
			button.Click += new EventHandler(this.OnChangeImageClick);
			button.ToolTipText = LocalizedStrings.GetString("Change Image");
			popup.Items.Add(button);
			ToolStripButton button2 = new ToolStripButton();
			button2.Image = C1.Win.C1Ribbon.RibbonCursors.GetTextSettingsImage();
			button2.Click += new EventHandler(OnTextSettingsClick);
			button2.ToolTipText = LocalizedStrings.GetString("Text Settings");
			popup.Items.Add(button2);
			ToolStripButton button3 = new ToolStripButton();
			button3.Image = C1.Win.C1Ribbon.RibbonCursors.GetMiscSettingsImage();
			button3.Click += new EventHandler(OnMiscSettingsClick);
			button3.ToolTipText = LocalizedStrings.GetString("Miscellaneous Settings");
			popup.Items.Add(button3);
		}

		private void OnChangeImageClick(object sender, EventArgs args)
		{
			EditCommand command = new ChangeImageCommand(menu);
			designer.GetDesignHost().AttachFloatie(popup, sender as ToolStripItem, command);
		}

		private void OnTextSettingsClick(object sender, EventArgs args)
		{
			designer.GetDesignHost().AttachFloatie(popup, sender as ToolStripItem, new TextFloatieForm(menu));
		}

		private void OnMiscSettingsClick(object sender, EventArgs args)
		{
			designer.GetDesignHost().AttachFloatie(popup, sender as ToolStripItem, new ComponentFloatieTarget(menu));
		}
	}
}
