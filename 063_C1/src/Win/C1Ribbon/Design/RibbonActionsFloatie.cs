/*
 * Base for design-time floaties that sit beside a ribbon element and offer an actions drop-down
 * with cut, copy, paste and delete. Subclasses supply the target element, the visibility test, the
 * position and the popup contents. Attach must run first, because it stores the design context and
 * calls CreatePopup, and later members rely on both. Menu clicks pass through the CanCopy,
 * CanPaste and CanDelete checks to overridable hooks. Clipboard data travels as XML text under a
 * private format name. The IFloatieHost members let the floatie host ask about activity,
 * visibility and location, and report when the floatie is shown or hidden.
 */
using System;
using C1.Util.Design.Floaties;
using C1.Framework;
using System.Windows.Forms;
using C1.Util.Localization;
using System.IO;
using System.Xml;
using System.ComponentModel.Design;
using System.Drawing;

namespace C1.Win.C1Ribbon.Design
{
	internal abstract class RibbonActionsFloatie : IFloatieHost, IDisposable
	{
		/// <summary>
		/// Set by Attach. Most members dereference it, so they need Attach to have run.
		/// </summary>
		protected RibbonDesignContext designer;
		protected ToolStripDropDownButton dropDownButton;
		protected PopupFloatie popup;

		internal ToolStripMenuItem cutItem;
		internal ToolStripMenuItem copyItem;
		internal ToolStripMenuItem pasteItem;
		internal ToolStripMenuItem deleteItem;

		/// <summary>
		/// Custom clipboard format name. Copied XML is stored under it, and paste looks for data
		/// under it.
		/// </summary>
		internal static readonly string ClipboardFormat = "C1Ribbon Format";

		internal abstract ViewElement TargetElement { get; }
		internal abstract bool CanShow();
		internal abstract Point GetPopupLocation();
		internal abstract void CreatePopup();

		/// <summary>
		/// Disposes the popup and clears the field, so a later Attach builds a new popup.
		/// </summary>
		public void Dispose()
		{
			if (popup != null)
			{
				popup.Dispose();
				popup = null;
			}
		}

		internal virtual void Attach(RibbonDesignContext context)
		{
			designer = context;
			// CreatePopup must assign popup before it is used on the next line. The popup is created
			// only once per instance.
			if (popup == null)
			{
				this.CreatePopup();
				popup.AutoPopupDelay = TimeSpan.Zero;
			}
		}

		/// <summary>
		/// Mirrors the popup's help visibility into the designer's suppressed flag. While
		/// suppressed, it also publishes a display name for the current group. A status bar gives a
		/// left or right pane label, chosen by the item glyph. A QAT group button gives its inner
		/// group's text. Any other group gives its own ToString, and no group gives an empty
		/// string.
		/// </summary>
		internal void OnHelpVisibleChanged(object sender, EventArgs args)
		{
			designer.SetSuppressed(((PopupFloatie)sender).HelpVisible);
			if (designer.IsSuppressed())
			{
				object currentGroup = designer.GetCurrentGroup();
				string groupName = string.Empty;
				if (currentGroup is C1StatusBar)
				{
					if (!designer.GetItemGlyph().IsRightPane())
					{
						groupName = LocalizedStrings.GetString("C1StatusBar LeftPaneItems");
					}
					else
					{
						groupName = LocalizedStrings.GetString("C1StatusBar RightPaneItems");
					}
				}
				else if (currentGroup is RibbonQatGroupButton)
				{
					groupName = ((RibbonQatGroupButton)currentGroup).InnerGroup.ToString();
				}
				else if (currentGroup != null)
				{
					groupName = currentGroup.ToString();
				}
				designer.SetGroupNameChanged(groupName);
			}
		}

		/// <summary>
		/// Needs the popup to exist, because CreateDropDownButton adds the button to it. With
		/// deleteOnly true, only the Delete entry is built, and this call creates no cut, copy or
		/// paste items.
		/// </summary>
		internal void BuildMenuItems(bool deleteOnly)
		{
			this.CreateDropDownButton();

			if (!deleteOnly)
			{
				cutItem = new ToolStripMenuItem();
				cutItem.Image = C1.Win.C1Ribbon.RibbonCursors.GetCutImage();
				cutItem.Click += new EventHandler(this.OnCutClick);
				cutItem.Text = LocalizedStrings.GetString("Cut");
				cutItem.ShortcutKeys = Keys.X | Keys.Control;
				dropDownButton.DropDown.Items.Add(cutItem);

				copyItem = new ToolStripMenuItem();
				copyItem.Image = C1.Win.C1Ribbon.RibbonCursors.GetCopyImage();
				copyItem.Click += new EventHandler(this.OnCopyClick);
				copyItem.Text = LocalizedStrings.GetString("Copy");
				copyItem.ShortcutKeys = Keys.C | Keys.Control;
				dropDownButton.DropDown.Items.Add(copyItem);

				pasteItem = new ToolStripMenuItem();
				pasteItem.Image = C1.Win.C1Ribbon.RibbonCursors.GetPasteImage();
				pasteItem.Click += new EventHandler(OnPasteClick);
				pasteItem.Text = LocalizedStrings.GetString("Paste");
				pasteItem.ShortcutKeys = Keys.V | Keys.Control;
				dropDownButton.DropDown.Items.Add(pasteItem);
			}

			deleteItem = new ToolStripMenuItem();
			deleteItem.Image = C1.Win.C1Ribbon.RibbonCursors.GetDeleteImage();
			deleteItem.Click += new EventHandler(OnDeleteClick);
			deleteItem.Text = LocalizedStrings.GetString("Delete");
			deleteItem.ShortcutKeys = Keys.Delete;
			dropDownButton.DropDown.Items.Add(deleteItem);
		}

		/// <summary>
		/// Adds the actions button to the popup. Opening its drop-down shows the design host and
		/// marks the host's drop-down as visible; closing it clears that flag.
		/// </summary>
		protected void CreateDropDownButton()
		{
			dropDownButton = new ToolStripDropDownButton();
			dropDownButton.Image = C1.Win.C1Ribbon.RibbonCursors.GetActionsImage();
			dropDownButton.DropDownOpening += new EventHandler(this.OnDropDownOpening);
			dropDownButton.DropDownClosed += new EventHandler(this.OnDropDownClosed);
			dropDownButton.ToolTipText = LocalizedStrings.GetString("Actions");
			popup.Items.Add(dropDownButton);
		}

		private void OnDropDownOpening(object sender, EventArgs args)
		{
			this.ShowActions();
		}

		private void OnDropDownClosed(object sender, EventArgs args)
		{
			this.HideActions();
		}

		protected virtual void ShowActions()
		{
			designer.GetDesignHost().Show();
			designer.GetDesignHost().SetDropDownVisible(true);
		}

		protected virtual void HideActions()
		{
			designer.GetDesignHost().SetDropDownVisible(false);
		}

		/// <summary>
		/// Cut needs both copy and delete to be allowed. In this handler and the three below, any
		/// exception from the hooks is caught and shown in a message box with a localized failure
		/// prefix, so it does not escape the click.
		/// </summary>
		private void OnCutClick(object sender, EventArgs args)
		{
			try
			{
				if (this.CanCopy() && this.CanDelete())
				{
					this.CutItems();
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(LocalizedStrings.GetString("Cut failed:\n") + e.Message);
			}
		}

		private void OnCopyClick(object sender, EventArgs args)
		{
			try
			{
				if (this.CanCopy())
				{
					this.CopyToClipboard();
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(LocalizedStrings.GetString("Copy failed:\n") + e.Message);
			}
		}

		private void OnPasteClick(object sender, EventArgs args)
		{
			try
			{
				if (this.CanPaste())
				{
					this.PasteFromClipboard();
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(LocalizedStrings.GetString("Paste failed:\n") + e.Message);
			}
		}

		private void OnDeleteClick(object sender, EventArgs args)
		{
			try
			{
				if (this.CanDelete())
				{
					this.DeleteItems();
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(LocalizedStrings.GetString("Delete failed:\n") + e.Message);
			}
		}

		protected virtual bool CanCopy()
		{
			return true;
		}

		protected virtual bool CanPaste()
		{
			return true;
		}

		protected virtual bool CanDelete()
		{
			return true;
		}

		/// <summary>
		/// Copies first so the data is on the clipboard before the items are removed. If copying
		/// throws, nothing is deleted.
		/// </summary>
		protected virtual void CutItems()
		{
			this.CopyToClipboard();
			this.DeleteItems();
		}

		/// <summary>
		/// Hook for subclasses to write the selected elements inside the ribbon root element. The
		/// base writes nothing.
		/// </summary>
		protected virtual void WriteItemXml(XmlTextWriter writer)
		{
		}

		/// <summary>
		/// Serializes into an in-memory string: a ribbon root element wrapping whatever
		/// WriteItemXml emits. With the base hook, the stored text is only an empty ribbon element.
		/// </summary>
		protected virtual void CopyToClipboard()
		{
			StringWriter writer = new StringWriter();
			XmlTextWriter xmlWriter = new XmlTextWriter(writer);
			xmlWriter.WriteStartElement("ribbon");
			this.WriteItemXml(xmlWriter);
			xmlWriter.WriteEndElement();
			xmlWriter.Close();
			Clipboard.SetData(ClipboardFormat, writer.ToString());
		}

		/// <summary>
		/// Builds a bare tab whose Name comes from the node's id attribute, with an empty string
		/// when the attribute is missing.
		/// </summary>
		protected virtual RibbonTab CreateTab(XmlNode node)
		{
			RibbonTab tab = new RibbonTab();
			tab.Name = XmlAttributeReader.GetAttribute(node, "id", string.Empty);
			return tab;
		}

		protected virtual RibbonGroup CreateGroup(XmlNode node)
		{
			RibbonGroup group = new RibbonGroup();
			group.Name = XmlAttributeReader.GetAttribute(node, "id", string.Empty);
			return group;
		}

		protected virtual RibbonItem CreateItem(XmlNode node)
		{
			return RibbonItem.FromXml(node);
		}

		/// <summary>
		/// Returns quietly when the clipboard lacks this format or holds an empty string. The
		/// root's element attribute picks the kind: Item, Group or Tab. Only the first element
		/// child goes to the matching Create method, and other kinds create nothing. The ribbon
		/// layout is refreshed after parsing.
		/// </summary>
		protected virtual void PasteFromClipboard()
		{
			if (!Clipboard.ContainsData(ClipboardFormat))
			{
				return;
			}
			string xml = Clipboard.GetData(ClipboardFormat) as string;
			if (string.IsNullOrEmpty(xml))
			{
				return;
			}
			StringReader reader = new StringReader(xml);
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(reader);
			XmlNode node = doc.SelectSingleNode("ribbon");
			string elementKind = XmlAttributeReader.GetAttribute(node, "element", string.Empty);
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element)
				{
					if (elementKind == "Item")
					{
						this.CreateItem(child);
					}
					else if (elementKind == "Group")
					{
						this.CreateGroup(child);
					}
					else if (elementKind == "Tab")
					{
						this.CreateTab(child);
					}
					break;
				}
			}
			designer.GetRibbonControl().UpdateLayout();
		}

		protected virtual void DeleteItems()
		{
		}

		/// <summary>
		/// Both help toggles do nothing until a popup exists.
		/// </summary>
		internal void HideHelp()
		{
			if (popup != null)
			{
				popup.ShowHelp = false;
			}
		}

		internal void ShowHelp()
		{
			if (popup != null)
			{
				popup.ShowHelp = true;
			}
		}

		/// <summary>
		/// Called when the host shows the floatie; the base closes the host's main floatie.
		/// </summary>
		protected virtual void RefreshSelection()
		{
			designer.GetDesignHost().CloseMainFloatie();
		}

		protected virtual void OnHidden()
		{
		}

		#region Implementation of IFloatieHost

		Control IFloatieHost.Control
		{
			get
			{
				return designer.GetRootControl();
			}
		}

		bool IFloatieHost.IsActive()
		{
			bool isActive = false;
			// The floatie is active only at design time, with no in-place editor shown, a clean adorner and
			// no hover. A hidden owner control also hides it.
			if (RibbonDesignContext.IsDesignTimeActive() && 
				!designer.GetDesignHost().IsInplaceFormVisible() && 
				!designer.IsAdornerDirty() && 
				!designer.IsHoverActive()
			)
			{
				// A target that is not an item context, or that has no owner control, counts as
				// active.
				RibbonItemContext item = this.TargetElement as RibbonItemContext;
				if (item != null && item.GetOwnerControl() != null)
				{
					isActive = item.GetOwnerControl().Visible;
				}
				else
				{
					isActive = true;
				}
			}
			return isActive;
		}

		Form IFloatieHost.HostForm()
		{
			return designer.GetRootControl().FindForm();
		}

		IDesignerEventService IFloatieHost.DesignerEventService()
		{
			return designer.GetDesignerEventService();
		}

		/// <summary>
		/// Visibility and location come from the subclass's CanShow and GetPopupLocation. Opacity
		/// is fixed at fully opaque.
		/// </summary>
		bool IFloatieHost.IsVisible()
		{
			return this.CanShow();
		}

		Point IFloatieHost.Location()
		{
			return this.GetPopupLocation();
		}

		double IFloatieHost.Opacity()
		{
			return 1;
		}

		void IFloatieHost.Show()
		{
			this.RefreshSelection();
		}

		void IFloatieHost.Hide()
		{
			this.OnHidden();
		}

		#endregion
	}
}
