/*
 * Provides the design-time action popup for a single ribbon tab, shown while the cursor is over
 * the tab and not over any adorner, and opened just below it. Pasted tab data inserts a new tab in
 * front of this one, pasted group data appends a group to this tab, and pasted item data is
 * refused. Each change runs in a designer transaction that is cancelled when the designer refuses
 * the change and committed otherwise, followed by ResetGroup. Deleting clears the selection, then
 * removes, clears and disposes the tab. Extra popup buttons open image, text and component
 * settings forms for the tab.
 */
#region Using

using System;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using C1.Framework;
using C1.Util.Design.Floaties;
using C1.Util.Localization;
#endregion

namespace C1.Win.C1Ribbon.Design
{
	internal class RibbonTabActionList : RibbonActionsFloatie
	{
		internal RibbonTabActionList(RibbonTab tab)
		{
			this.m_tab = tab;
		}

		internal override ViewElement TargetElement
		{
			get
			{
				return this.m_tab.GetViewElement();
			}
		}

		internal override bool CanShow()
		{
			return designer.IsCursorOverElement(this.m_tab.GetViewElement()) && 
					designer.ContainsGroup(this.m_tab) &&
					!designer.IsCursorOverAnyAdorner();
		}
		
		internal override Point GetPopupLocation()
		{
			Rectangle bounds = designer.GetRootControl().GetElementBounds(this.m_tab.GetViewElement());
			return ((Control)designer.GetRootControl()).PointToScreen(new Point(bounds.X, bounds.Y + bounds.Height));
		}

		/// <summary>
		/// The "Tab" element attribute is written before the tab saves its own content, marking the
		/// data as a tab.
		/// </summary>
		protected override void WriteItemXml(XmlTextWriter writer)
		{
			XmlAttributeReader.WriteAttribute(writer, "element", "Tab", string.Empty);
			this.m_tab.Save(writer);
		}

		/// <summary>
		/// If the Tabs property check fails, the new tab is disposed, the transaction is cancelled
		/// and null is returned. Inserting at this tab's index puts the new tab in front of it:
		/// with this tab at index 2, the new tab takes 2 and this one moves to 3. Load runs after
		/// insertion and notification, and the new tab is selected only after the commit.
		/// </summary>
		protected override RibbonTab CreateTab(XmlNode node)
		{
			DesignerTransaction transaction = designer.GetDesignerHost().CreateTransaction();
			RibbonTab newTab = base.CreateTab(node);

			C1Ribbon ribbon = (C1Ribbon)(object)designer.GetRootControl();
			RibbonTabCollection tabs = ribbon.Tabs;

			if (!designer.IsPropertyNullOrChanged("Tabs"))
			{
				newTab.Dispose();
				transaction.Cancel();
				return null;
			}

			tabs.Insert(tabs.IndexOf(this.m_tab), newTab);
			designer.NotifyPropertyChanged("Tabs");
			newTab.Load(node);
			transaction.Commit();
			ribbon.SelectedTab = newTab;
			designer.ResetGroup();
			return newTab;
		}

		/// <summary>
		/// A refused change notification on the Groups property disposes the new group, cancels the
		/// transaction and returns null. Otherwise the group is appended after the existing groups
		/// and then loaded.
		/// </summary>
		protected override RibbonGroup CreateGroup(XmlNode node)
		{
			DesignerTransaction transaction = designer.GetDesignerHost().CreateTransaction();
			RibbonGroup newGroup = base.CreateGroup(node);
			PropertyDescriptor prop = TypeDescriptor.GetProperties(this.m_tab).Find("Groups", false);
			if (!designer.NotifyComponentChanging(this.m_tab, prop))
			{
				newGroup.Dispose();
				transaction.Cancel();
				return null;
			}
			this.m_tab.Groups.Add(newGroup);
			designer.NotifyComponentChanged(this.m_tab, prop);
			newGroup.Load(node);
			transaction.Commit();
			designer.ResetGroup();
			return newGroup;
		}

		/// <summary>
		/// Items cannot be pasted directly onto a tab, so this always returns null.
		/// </summary>
		protected override RibbonItem CreateItem(XmlNode node)
		{
			return null;
		}

		/// <summary>
		/// The selection is emptied and RemovingTab is called before the transaction opens. The
		/// early return after a failed Tabs check skips ResetGroup. An exception during removal
		/// cancels the transaction and is swallowed, and ResetGroup still runs.
		/// </summary>
		protected override void DeleteItems()
		{
			DesignerTransaction transaction;
			designer.GetSelectionService().SetSelectedComponents(new IComponent[] { }, SelectionTypes.Replace);
			C1Ribbon ribbon = (C1Ribbon)(object)designer.GetRootControl();
			ribbon.RemovingTab(this.m_tab);			
			transaction = designer.GetDesignerHost().CreateTransaction();
			if (!designer.IsPropertyNullOrChanged("Tabs"))
			{
				transaction.Cancel();
				return;
			}
			try
			{
				ribbon.Tabs.Remove(this.m_tab);
				designer.NotifyPropertyChanged("Tabs");
				designer.ClearTab(this.m_tab);
				this.m_tab.Dispose();
				transaction.Commit();
			}
			catch
			{
				transaction.Cancel();
			}
			designer.ResetGroup();
		}

		internal override void CreatePopup()
		{
			this.popup = new PopupFloatie(this);
			this.popup.HelpVisibleChanged += OnHelpVisibleChanged;
			// The base menu is built first. "Add Group" is then inserted at index 0 and a
			// separator at index 1, so both sit above the base entries.
			this.BuildMenuItems(false);
			ToolStripMenuItem newGroupAction = new ToolStripMenuItem();
			newGroupAction.Image = RibbonCursors.NewGroup;
			newGroupAction.Click += OnClickNewGroup;
			newGroupAction.Text = LocalizedStrings.GetString("Add Group");
			this.dropDownButton.DropDown.Items.Insert(0, newGroupAction);

			this.dropDownButton.DropDown.Items.Insert(1, new ToolStripSeparator());

			ToolStripButton imageAdd = new ToolStripButton();
			imageAdd.Image = RibbonCursors.ImageAdd;
			imageAdd.Click += OnClickImageSetting;
			imageAdd.ToolTipText = LocalizedStrings.GetString("Change Image");
			this.popup.Items.Add(imageAdd);

			ToolStripButton textBrush = new ToolStripButton();
			textBrush.Image = RibbonCursors.TextBrush;
			textBrush.Click += OnClickText;
			textBrush.ToolTipText = LocalizedStrings.GetString("Text Settings");
			this.popup.Items.Add(textBrush);

			ToolStripButton settingsButton = new ToolStripButton();
			settingsButton.Image = RibbonCursors.MiscSettings;
			settingsButton.Click += OnClickTabSetting;
			settingsButton.ToolTipText = LocalizedStrings.GetString("Miscellaneous Settings");
			this.popup.Items.Add(settingsButton);
		}

		/// <summary>
		/// Paste is enabled only when the clipboard holds data in the ribbon's own format, and the
		/// state is re-evaluated on every show.
		/// </summary>
		protected override void ShowActions()
		{
			designer.GetDesignHost().Show();
			this.pasteItem.Enabled = false;
			if (Clipboard.ContainsData(RibbonActionsFloatie.ClipboardFormat))
			{
				this.pasteItem.Enabled = true;
			}
			designer.GetDesignHost().SetDropDownVisible(true);
		}

		private void OnClickNewGroup(object sender, EventArgs e)
		{
			C1Ribbon ribbon = (C1Ribbon)(object)designer.GetRootControl();
			// The tab is selected and then read back. If SelectedTab comes back null, the method
			// stops before opening any transaction.
			ribbon.SelectedTab = this.m_tab;
			RibbonTab newTab = ribbon.SelectedTab;
			if (newTab == null)
			{
				return;
			}
			PropertyDescriptor prop = TypeDescriptor.GetProperties(newTab).Find("Groups", false);
			DesignerTransaction transaction = designer.GetDesignerHost().CreateTransaction();
			if (!designer.NotifyComponentChanging(newTab, prop))
			{				
				transaction.Cancel();
				return;
			}
			// The group is created and initialized only after the change notification has been
			// accepted, so a refused change leaves nothing to dispose.
			RibbonGroup group = new RibbonGroup();
			group.Init();
			newTab.Groups.Add(group);
			designer.NotifyComponentChanged(newTab, prop);
			transaction.Commit();
			ribbon.UpdateLayout();
			designer.ResetGroup();
		}

		private void OnClickImageSetting(object sender, EventArgs e)
		{
			EditCommand image = new ImageFloatie(this.m_tab);
			designer.GetDesignHost().AttachFloatie(this.popup, sender as ToolStripItem, image);
		}

		private void OnClickText(object sender, EventArgs e)
		{
			designer.GetDesignHost().AttachFloatie(this.popup, sender as ToolStripItem, new TabGroupTextFloatieForm(this.m_tab));
		}

		private void OnClickTabSetting(object sender, EventArgs e)
		{
			designer.GetDesignHost().AttachFloatie(this.popup, sender as ToolStripItem, new ComponentFloatieTarget(this.m_tab));
		}

		/// <summary>
		/// The tab this popup acts on, set once in the constructor.
		/// </summary>
		private RibbonTab m_tab;
	}
}
