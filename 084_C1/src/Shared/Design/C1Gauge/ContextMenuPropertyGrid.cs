/*
 * Extends the property grid with a right-click menu offering reset of the selected property,
 * categorized or alphabetical sorting, and toggling of the description panel. The constructor
 * builds one of two equivalent menus, a classic ContextMenu or a ContextMenuStrip, and only the
 * fields of the menu it built are non-null. Both menus share the same click handlers, and each
 * refreshes its checked and enabled states through UpdateState just before it shows. Reset goes
 * through IComponentChangeService from the grid's site when one exists, so the change is reported
 * to the designer.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace C1.Shared.Design.C1Gauge
{
	/// <summary>
	/// PropertyGrid with custom context menu.
	/// </summary>
	internal class ContextMenuPropertyGrid : PropertyGrid
	{
		private ToolStripMenuItem m_resetMenuStrip;
		private ToolStripMenuItem m_categoryMenuStrip;
		private ToolStripMenuItem m_alphaMenuStrip;
		private ToolStripMenuItem m_helpMenuStrip;
		private ContextMenuStrip m_menuStrip;
		private MenuItem m_resetMenu;
		private MenuItem m_categoryMenu;
		private MenuItem m_alphaMenu;
		private MenuItem m_helpMenu;
		private ContextMenu m_menu;

		/// <summary>
		/// Constructs an instance of ContextMenuPropertyGrid object.
		/// </summary>
		public ContextMenuPropertyGrid()
		{
			// An OS major version of 6 or higher selects the classic ContextMenu, and anything
			// lower selects the ContextMenuStrip; the item fields of the other menu stay null, so
			// UpdateState must be called with the matching flag.
			if (System.Environment.OSVersion.Version.Major >= 6)
			{
				this.m_menu = CreateContextMenu();
				this.ContextMenu = m_menu;
			}
			else
			{
				m_menuStrip = CreateContextMenuStrip();
				this.ContextMenuStrip = m_menuStrip;
			}
		}

		/// <summary>
		/// Overridden Dispose method.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// The menu that was not built is null and is skipped by its check.
			base.Dispose(disposing);

			if (disposing)
			{
				if (m_menuStrip != null)
				{
					m_menuStrip.Dispose();
					m_menuStrip = null;
				}
				if (m_menu != null)
				{
					m_menu.Dispose();
					m_menu = null;
				}
			}
		}

		#region MenuStrip

		/// <summary>
		/// Constructs context(popup) menu.
		/// </summary>
		/// <returns></returns>
		private ContextMenuStrip CreateContextMenuStrip()
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			ToolStripSeparator sep1 = new ToolStripSeparator();
			ToolStripSeparator sep2 = new ToolStripSeparator();
			m_resetMenuStrip = new ToolStripMenuItem();
			m_helpMenuStrip = new ToolStripMenuItem();
			m_categoryMenuStrip = new ToolStripMenuItem();
			m_alphaMenuStrip = new ToolStripMenuItem();
			// Item order is reset, separator, the two sort choices, separator, help toggle; both
			// menus use the same layout.
			menu.Items.AddRange(
				new ToolStripItem[] { m_resetMenuStrip, sep1, 
					m_categoryMenuStrip, m_alphaMenuStrip, 
					sep2, m_helpMenuStrip});
			m_resetMenuStrip.Text = GaugeDesignStrings.ResetText;
			m_categoryMenuStrip.Text = GaugeDesignStrings.CategorizedText;
			m_alphaMenuStrip.Text = GaugeDesignStrings.AlphabeticText;
			m_helpMenuStrip.Text = GaugeDesignStrings.DescriptionText;

			// Opening fires before every display, so check marks and the reset state always
			// reflect the grid at that moment.
			menu.Opening += new CancelEventHandler(OnContextMenuStripOpening);
			m_resetMenuStrip.Click += new EventHandler(onClickResetMenuStrip);
			m_categoryMenuStrip.Click += new EventHandler(onClickCategoryMenuStrip);
			m_alphaMenuStrip.Click += new EventHandler(onClickAlphaMenuStrip);
			m_helpMenuStrip.Click += new EventHandler(onClickHelpMenuStrip);

			return menu;
		}

		/// <summary>
		/// Updates each menuStrip item in the popup menu.
		/// </summary>
		/// <param name="fIsPopup">
		/// Indicates whether container menu is popup menu or not.
		/// </param>
		private void UpdateState(bool fIsPopup)
		{
			// Should the command of the selected property be enabled?
			bool resetEnabled = false;
			// resetEnabled stays false unless the selected row is a property, so category rows and
			// an empty selection disable Reset.
			GridItem item = base.SelectedGridItem;
			if (item != null && item.GridItemType == GridItemType.Property)
			{
				GridItem parent = item.Parent;
				PropertyDescriptor targetProp = item.PropertyDescriptor;
				// A top-level property (parent is root or category) is tested against
				// SelectedObject, while a nested property (parent is an expanded property) is
				// tested against the parent's value, the object that actually holds it; any other
				// parent type leaves Reset disabled.
				if (parent.GridItemType == GridItemType.Root ||
					parent.GridItemType == GridItemType.Category)
					resetEnabled = targetProp.CanResetValue(this.SelectedObject);
				else if (parent.GridItemType == GridItemType.Property)
					resetEnabled = targetProp.CanResetValue(parent.Value);
			}

			// True only from the classic menu's Popup handler; passing the wrong flag would touch
			// the null fields of the menu that was never built.
			if (fIsPopup)
			{
				// Ordinary menu
				m_resetMenu.Enabled = resetEnabled;
				// Each sort item is checked only for its exact PropertySort value, so for example
				// PropertySort.NoSort leaves both unchecked.
				m_categoryMenu.Checked = 
					(base.PropertySort == PropertySort.CategorizedAlphabetical);
				m_alphaMenu.Checked = 
					(base.PropertySort == PropertySort.Alphabetical);
				m_helpMenu.Checked = base.HelpVisible;
			}
			else
			{
				// ContextMenuStrip
				m_resetMenuStrip.Enabled = resetEnabled;
				m_categoryMenuStrip.Checked = 
					(base.PropertySort == PropertySort.CategorizedAlphabetical);
				m_alphaMenuStrip.Checked = 
					(base.PropertySort == PropertySort.Alphabetical);
				m_helpMenuStrip.Checked = base.HelpVisible;
			}
		}

		/// <summary>
		/// Updates the menu state before the menu opens.
		/// </summary>
		private void OnContextMenuStripOpening(object sender, CancelEventArgs e)
		{
			UpdateState(false);
		}

		#endregion MenuStrip

		#region WinMenu

		/// <summary>
		/// Constructs context(popup) menu.
		/// </summary>
		/// <returns></returns>
		private ContextMenu CreateContextMenu()
		{
			ContextMenu menu = new ContextMenu();
			MenuItem sep1 = new MenuItem();
			MenuItem sep2 = new MenuItem();
			m_resetMenu = new MenuItem();
			m_helpMenu = new MenuItem();
			m_categoryMenu = new MenuItem();
			m_alphaMenu = new MenuItem();

			// A MenuItem whose text is "-" is drawn by Windows Forms as a separator line.
			sep1.Text = "-";
			sep2.Text = "-";
			menu.MenuItems.AddRange(
				new MenuItem[] { m_resetMenu, sep1, 
					m_categoryMenu, m_alphaMenu, 
					sep2, m_helpMenu });
			m_resetMenu.Text = GaugeDesignStrings.ResetText;
			m_categoryMenu.Text = GaugeDesignStrings.CategorizedText;
			m_alphaMenu.Text = GaugeDesignStrings.AlphabeticText;
			m_helpMenu.Text = GaugeDesignStrings.DescriptionText;

			// Popup fires before the menu is shown, matching the Opening event used by the strip
			// version.
			menu.Popup += new EventHandler(OnContextMenuOpening);
			// The classic items reuse the strip handlers, so both menus behave identically.
			m_resetMenu.Click += new EventHandler(onClickResetMenuStrip);
			m_categoryMenu.Click += new EventHandler(onClickCategoryMenuStrip);
			m_alphaMenu.Click += new EventHandler(onClickAlphaMenuStrip);
			m_helpMenu.Click += new EventHandler(onClickHelpMenuStrip);

			return menu;
		}

		/// <summary>
		/// Updates the menu state before the menu pops up.
		/// </summary>
		private void OnContextMenuOpening(object sender, EventArgs e)
		{
			UpdateState(true);
		}

		#endregion WinMenu

		/// <summary>
		/// Resets the value which grid item has.
		/// </summary>
		private void onClickResetMenuStrip(object sender, EventArgs e)
		{
			GridItem item = base.SelectedGridItem;
			if (item != null && item.GridItemType == GridItemType.Property)
			{
				GridItem parent = item.Parent;
				PropertyDescriptor targetProp = item.PropertyDescriptor;
				// resetComp becomes the object that holds the property; targetTypeConverterProp is
				// set only for a nested property and names the parent property through which the
				// change is reported.
				object targetComp = this.SelectedObject;
				PropertyDescriptor targetTypeConverterProp = null;
				object resetComp = null;
				if (parent.GridItemType == GridItemType.Root ||
					parent.GridItemType == GridItemType.Category)
					resetComp = targetComp;
				else if (parent.GridItemType == GridItemType.Property)
				{
					targetTypeConverterProp = parent.PropertyDescriptor;
					resetComp = parent.Value;
				}

				// For a parent of any other type resetComp stays null and nothing is reset, but
				// the grid is still refreshed.
				if (resetComp != null)
				{
					// An unsited grid has no change service, so the reset then happens directly
					// without notification.
					IComponentChangeService componentChangeSvc = base.Site == null ? null :
						(IComponentChangeService)base.Site.GetService(typeof(IComponentChangeService));
					if (componentChangeSvc != null)
					{
						// For a nested property the change is reported on the selected object
						// through its parent property with null old and new values, so resetting a
						// sub-property of property P reports that P of the selected object
						// changed.
						if (targetTypeConverterProp != null)
						{
							componentChangeSvc.OnComponentChanging(
								targetComp, targetTypeConverterProp);
							targetProp.ResetValue(resetComp);
							componentChangeSvc.OnComponentChanged(
								targetComp, targetTypeConverterProp, null, null);
						}
						else
						{
							componentChangeSvc.OnComponentChanging(
								resetComp, targetProp);
							// The value before the reset and the value after it are both read so
							// listeners receive the real old and new values.
							object prvValue = targetProp.GetValue(resetComp);
							targetProp.ResetValue(resetComp);
							componentChangeSvc.OnComponentChanged(
								resetComp, targetProp, prvValue, targetProp.GetValue(resetComp));
						}
					}
					else
						targetProp.ResetValue(resetComp);
				}

				// Redraws the rows so the reset value appears; this runs even when nothing was
				// reset.
				this.Refresh();
			}
		}
		/// <summary>
		/// Changes the sort state into categoryView state.
		/// </summary>
		private void onClickCategoryMenuStrip(object sender, EventArgs e)
		{
			// The check marks follow this value the next time the menu opens.
			base.PropertySort = PropertySort.CategorizedAlphabetical;
		}
		/// <summary>
		/// Changes the sort state into AlphabeticalView state.
		/// </summary>
		private void onClickAlphaMenuStrip(object sender, EventArgs e)
		{
			base.PropertySort = PropertySort.Alphabetical;
		}
		/// <summary>
		/// Switches on or off the visibility of the help panel.
		/// </summary>
		private void onClickHelpMenuStrip(object sender, EventArgs e)
		{
			// Toggles the description panel; UpdateState shows the state as the help item's check
			// mark.
			base.HelpVisible = !base.HelpVisible;
		}
	}
}
