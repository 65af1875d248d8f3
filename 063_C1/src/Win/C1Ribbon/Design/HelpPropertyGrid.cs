/*
 * Extends PropertyGrid with a right-click menu holding Reset and Description commands. The
 * constructor builds either a ContextMenuStrip (OS major version below 6) or a legacy ContextMenu,
 * and only that menu's item fields are ever assigned. Each menu's opening event refreshes the item
 * states through one shared routine. Reset restores the selected property's default value on its
 * owning object and reports the change when a change service is available. Description toggles the
 * help pane.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace C1.Win.C1Ribbon.Design
{
	internal class HelpPropertyGrid : PropertyGrid
	{
		private ToolStripMenuItem _tsmiReset;
		private ToolStripMenuItem _tsmiDescription;
		private System.Windows.Forms.MenuItem _miReset;
		private MenuItem _miDescription;

		public HelpPropertyGrid()
		{
			if (Environment.OSVersion.Version.Major < 6)
			{
				ContextMenuStrip = GetToolStripMenu();
			}
			else
			{
				ContextMenu = GetMenu();
			}
		}

		#region Menu

		private ContextMenuStrip GetToolStripMenu()
		{
			ContextMenuStrip cms = new ContextMenuStrip();

			ToolStripSeparator ptsSeparator = new ToolStripSeparator();

			_tsmiReset = new ToolStripMenuItem();
			_tsmiDescription = new ToolStripMenuItem();

			cms.Items.AddRange(new ToolStripItem[] {
				_tsmiReset,
				ptsSeparator,
				_tsmiDescription
			});

			_tsmiReset.Text = C1.Util.Localization.LocalizedStrings.GetString("&Reset");
			_tsmiDescription.Text = C1.Util.Localization.LocalizedStrings.GetString("&Description");

			cms.Opening += cm_Opening;

			_tsmiReset.Click += tsmiResetValue_Click;
			_tsmiDescription.Click += tsmiDescription_Click;

			return cms;
		}

		private System.Windows.Forms.ContextMenu GetMenu()
		{
			System.Windows.Forms.ContextMenu cm = new System.Windows.Forms.ContextMenu();

			System.Windows.Forms.MenuItem separator5 = new System.Windows.Forms.MenuItem();
			_miReset = new System.Windows.Forms.MenuItem();
			_miDescription = new System.Windows.Forms.MenuItem();
			cm.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {_miReset, separator5, _miDescription});
			_miReset.Text = C1.Util.Localization.LocalizedStrings.GetString("&Reset");
			_miDescription.Text = C1.Util.Localization.LocalizedStrings.GetString("&Description");
			separator5.Text = "-";
			
			cm.Popup += cm_Popup;
			_miReset.Click += tsmiResetValue_Click;
			_miDescription.Click += tsmiDescription_Click;

			return cm;
		}
		#endregion

		#region CM event handlers

		/// <summary>
		/// isMsmenu picks which item set to update. It must match the menu built in the
		/// constructor, because the other set's fields stay null.
		/// </summary>
		private void SetupContextMenuCommands(bool isMsmenu)
		{
			bool canReset = false;
			GridItem gi = this.SelectedGridItem;
			if (gi != null && gi.GridItemType == GridItemType.Property)
			{
				GridItem giParent = gi.Parent;
				PropertyDescriptor pd = gi.PropertyDescriptor;

				// A top-level property (under the root or a category) belongs to the selected
				// objects: a single selection is tested alone, and a multi-selection is passed as
				// the array. A nested property belongs to its parent grid item's value.
				if (giParent.GridItemType == GridItemType.Root ||
					giParent.GridItemType == GridItemType.Category)
				{
					object[] ob = this.SelectedObjects;
					if (ob.Length == 1)
					{
						canReset = pd.CanResetValue(ob[0]);
					}
					else
					{
						canReset = pd.CanResetValue(ob);
					}
				}
				else if (giParent.GridItemType == GridItemType.Property)
				{
					canReset = pd.CanResetValue(giParent.Value);
				}
			}

			if (!isMsmenu)
			{
				_tsmiReset.Enabled = canReset;
				_tsmiDescription.Checked = HelpVisible;
			}
			else
			{
				_miReset.Enabled = canReset;
				_miDescription.Checked = HelpVisible;
			}
		}

		private void cm_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			SetupContextMenuCommands(false);
		}

		private void cm_Popup(object sender, EventArgs e)
		{
			SetupContextMenuCommands(true);
		}

		private void tsmiResetValue_Click(object sender, EventArgs e)
		{
			GridItem item = this.SelectedGridItem;
			if (item != null && item.GridItemType == GridItemType.Property)
			{
				GridItem parentItem = item.Parent;
				PropertyDescriptor pd = item.PropertyDescriptor;

				object ob = null;
				if (parentItem.GridItemType == GridItemType.Root ||
					parentItem.GridItemType == GridItemType.Category)
				{
					object[] obs = this.SelectedObjects;
					if (obs.Length == 1)
					{
						ob = obs[0];
					}
					else
					{
						ob = obs;
					}
				}
				else if (parentItem.GridItemType == GridItemType.Property)
				{
					ob = parentItem.Value;
				}
				if (ob != null)
				{
					// When the grid is sited and the site offers IComponentChangeService, the
					// reset is wrapped in changing and changed notifications carrying the old and
					// new values.
					IComponentChangeService cs = null;
					if (this.Site != null)
					{
						cs = (IComponentChangeService)this.Site.GetService(typeof(IComponentChangeService));
					}
					if (cs != null)
					{
						cs.OnComponentChanging(ob, pd);
					}
					object oldValue = pd.GetValue(ob);
					pd.ResetValue(ob);
					if (cs != null)
					{
						cs.OnComponentChanged(ob, pd, oldValue, pd.GetValue(ob));
					}
					// PropertyValueChanged is raised even without a change service. Refresh then
					// redraws the grid with the new value.
					this.OnPropertyValueChanged(new PropertyValueChangedEventArgs(item, oldValue));
				}
				this.Refresh();
			}
		}

		private void tsmiDescription_Click(object sender, EventArgs e)
		{
			// The Description check mark is read back from HelpVisible each time the menu opens.
			HelpVisible = !HelpVisible;
		}
		#endregion

	}
}
