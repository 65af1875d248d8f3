/*
 * Edits the items of a tab bar controller or a segmented-buttons control in a tree-based editor
 * form. FillAvailableControlItems declares two node kinds, the control as root and its items as
 * children, and LoadControl builds the tree from the control's Items. SyncUI enables commands by
 * the selected node's kind, while CreateNodeInfo, Insert and Delete create and remove items
 * through the designer host and the Items collection. Copy serializes an item into a memory stream
 * that Paste reads back into a freshly created item, so Copy must run before Paste.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using C1.Web.iPhone.C1TabBarController;
using C1.Web.iPhone.Properties;

namespace C1.Web.iPhone.Design
{
	/// <summary>
	/// Whether the edited control is a C1TabBarController or a C1SegmentedButtons decides the item
	/// class, names and menu texts used throughout.
	/// </summary>
	public class C1TabBarControllerDesignerForm : C1BaseItemEditorForm
	{
		#region ** fields

		private const string NEW_LINE = "\r\n";
		private	C1.Web.iPhone.C1TabBarController.C1TabBarControllerBase _tabBarControllerBase;

		// Buffer for copying items.
		MemoryStream _clipboardDataBuffer = null;
		/// <summary>
		/// Copy sets both this and the buffer, and Paste reads both.
		/// </summary>
		C1ItemInfo _clipboardItemInfo = null;

		#region ** Form Elements

		private System.ComponentModel.IContainer components;

		#endregion ** Form Elements

		#endregion ** fields

		#region ** Constructors

		/// <summary>
		/// Any exception during setup is shown in a message box instead of escaping. A control of
		/// neither known type keeps the name and title set in InitializeComponent.
		/// </summary>
		public C1TabBarControllerDesignerForm(C1.Web.iPhone.C1TabBarController.C1TabBarControllerBase tabBarControllerBase) : base(tabBarControllerBase)
		{
			try
			{
				this._tabBarControllerBase = tabBarControllerBase;

				InitializeComponent();

				if (this._tabBarControllerBase is C1.Web.iPhone.C1TabBarController.C1TabBarController)
				{
					this.Name = "C1TabBarControllerDesignerForm";
					this.Text = C1Localizer.GetString("C1TabBarController.DesignerForm.Text");
				}
				else if (this._tabBarControllerBase is C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButtons)
				{
					this.Name = "C1SegmentedButtonsDesignerForm";
					this.Text = C1Localizer.GetString("C1SegmentedButtons.DesignerForm.Text");
				}

			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		#endregion ** Constructors

 		#region ** Initializations

		protected override bool AllowControlPreview
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Updates are wrapped in BeginUpdate and EndUpdate so the rebuild repaints once. The root
		/// node shows the control's ID, or the default node text when the ID is null; each child
		/// shows its item's Text.
		/// </summary>
		protected override void LoadControl(TreeView mainTreeView)
		{
			mainTreeView.BeginUpdate();

			mainTreeView.Nodes.Clear();

			TreeNode node = new TreeNode();
			C1ItemInfo itemInfo = GetItemInfo(GetItemType(this._tabBarControllerBase));
			string nodeText;

			nodeText = this._tabBarControllerBase.ID == null ? itemInfo.DefaultNodeText : this._tabBarControllerBase.ID.ToString();

			C1NodeInfo nodeInfo = new C1NodeInfo(this._tabBarControllerBase, itemInfo, nodeText);
			SetNodeAttributes(node, nodeInfo);

			foreach (C1.Web.iPhone.C1TabBarController.C1TabBarItemBase item in this._tabBarControllerBase.Items)
			{
				TreeNode childNode = new TreeNode();
				nodeText = item.Text;
				itemInfo = GetItemInfo(GetItemType(item));
				nodeInfo = new C1NodeInfo(item, itemInfo, nodeText);
				SetNodeAttributes(childNode, nodeInfo);
				node.Nodes.Add(childNode);
			}

			mainTreeView.Nodes.Add(node);

			// Nodes were cleared above, so index 0 is the root just added.
			mainTreeView.SelectedNode = mainTreeView.Nodes[0]; // We add root node ourselves.

			mainTreeView.ExpandAll();

			mainTreeView.EndUpdate();
		}

		/// <summary>
		/// Linear search returning the first entry whose type matches, or null when none does.
		/// </summary>
		private C1ItemInfo GetItemInfo(ItemType itemType)
		{
			foreach (C1ItemInfo itemInfo in this.ItemsInfo)
			{
				if ((ItemType)itemInfo.ItemType == itemType)
				{
					return itemInfo;
				}
			}
			return null;
		}

		/// <summary>
		/// Any object that is not an item, the control itself included, counts as TabBarController;
		/// None is never returned.
		/// </summary>
		private ItemType GetItemType(object obj)
		{
			ItemType itemType = ItemType.Item;

			if (obj is C1.Web.iPhone.C1TabBarController.C1TabBarItemBase)
			{
				itemType = ItemType.Item;
			}
			else
			{
				itemType = ItemType.TabBarController;
			}
			return itemType;
		}

		/// <summary>
		/// The item entry starts with EnableChildItems true, but both known control types set it to
		/// false, so items cannot hold children. The item entry is visible and default, while the
		/// controller entry is neither.
		/// </summary>
		protected override List<C1ItemInfo> FillAvailableControlItems()
		{
			List<C1ItemInfo> availableItems = new List<C1ItemInfo>();

			C1ItemInfo generalItemInfo = new C1ItemInfo();
			generalItemInfo.ItemType = ItemType.Item;
			generalItemInfo.EnableChildItems = true;
			generalItemInfo.NodeImage = Resources.RootItemIco;
			if (this._tabBarControllerBase is C1.Web.iPhone.C1TabBarController.C1TabBarController)
			{
				generalItemInfo.ContextMenuStripText = "TabBarItem";
				generalItemInfo.DefaultNodeText = "C1TabBarItem";
				generalItemInfo.EnableChildItems = false;
			}
			else if (this._tabBarControllerBase is C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButtons)
			{
				generalItemInfo.ContextMenuStripText = "SegmentedButton";
				generalItemInfo.DefaultNodeText = "C1SegmentedButton";
				generalItemInfo.EnableChildItems = false;
			}
			generalItemInfo.Visible = true;
			generalItemInfo.Default = true;
			availableItems.Add(generalItemInfo);

			generalItemInfo = new C1ItemInfo();
			generalItemInfo.ItemType = ItemType.TabBarController;
			generalItemInfo.EnableChildItems = true;
			generalItemInfo.NodeImage = Resources.GroupIco;
			if (this._tabBarControllerBase is C1.Web.iPhone.C1TabBarController.C1TabBarController)
			{
				generalItemInfo.DefaultNodeText = "C1TabBarController";
				generalItemInfo.ContextMenuStripText = "TabBarController";
			}
			else if (this._tabBarControllerBase is C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButtons)
			{
				generalItemInfo.DefaultNodeText = "C1SegmentedButtons";
				generalItemInfo.ContextMenuStripText = "SegmentedButtons";
			}
			generalItemInfo.Visible = false;
			generalItemInfo.Default = false;
			availableItems.Add(generalItemInfo);

			return availableItems;
		}

		/// <summary>
		/// The root accepts Add and Paste; items accept Insert, Copy, Cut and Delete. Type changes
		/// and all four move directions are off, and renaming is allowed for both kinds.
		/// </summary>
		protected override void SyncUI(C1ItemInfo itemInfo, C1ItemInfo parentItemInfo, C1ItemInfo previousItemInfo)
		{
			AllowAdd = (ItemType)itemInfo.ItemType == ItemType.TabBarController;
			AllowInsert = (ItemType)itemInfo.ItemType == ItemType.Item;
			AllowChangeType = false;
			AllowCopy = (ItemType)itemInfo.ItemType == ItemType.Item;
			AllowPaste = (ItemType)itemInfo.ItemType == ItemType.TabBarController;
			AllowCut = (ItemType)itemInfo.ItemType == ItemType.Item;
			AllowDelete = (ItemType)itemInfo.ItemType == ItemType.Item;
			AllowRename = true;
			AllowMoveUp = false;
			AllowMoveDown = false;
			AllowMoveLeft = false;
			AllowMoveRight = false;

			base.SyncUI(itemInfo, parentItemInfo, previousItemInfo);
		}

		#endregion ** Initializations

		#region ** Events Implementations

		/// <summary>
		/// Reads the designer host from the control's Site, so the control must be sited. The host
		/// creates the item as a component, a C1TabBarItem or a C1SegmentedButton by control type,
		/// and its text comes from GetNextItemTextId over the sibling nodes. Returns null when
		/// there is no host.
		/// </summary>
		protected override C1NodeInfo CreateNodeInfo(C1ItemInfo itemInfo, TreeNodeCollection nodesList)
		{
			IDesignerHost designerHost = (IDesignerHost)this._tabBarControllerBase.Site.GetService(typeof(IDesignerHost));
			if (designerHost != null)
			{
				C1.Web.iPhone.C1TabBarController.C1TabBarItemBase item = null;
				if (this._tabBarControllerBase is C1.Web.iPhone.C1TabBarController.C1TabBarController)
				{
					item = (C1.Web.iPhone.C1TabBarController.C1TabBarItemBase)designerHost.CreateComponent(typeof(C1.Web.iPhone.C1TabBarController.C1TabBarItem));
				}
				else if (this._tabBarControllerBase is C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButtons)
				{
					item = (C1.Web.iPhone.C1TabBarController.C1TabBarItemBase)designerHost.CreateComponent(typeof(C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButton));
				}
				string nodeText = GetNextItemTextId(itemInfo.DefaultNodeText, nodesList);
				item.Text = nodeText;
				return new C1NodeInfo(item, itemInfo, nodeText);
			}
			return null;
		}

 		/// <summary>
 		/// Edits to the root always pass on. For an item, only a change whose grid label contains
 		/// "text", ignoring case, reaches the base handler: a label such as "Text" passes, one such
 		/// as "Width" stops here.
 		/// </summary>
 		protected override void OnPropertyGridPropertyValueChanged(GridItem changedGridItem, TreeNode selectedNode)
		{
			object selectedNodeObject = ((C1NodeInfo)selectedNode.Tag).Element;
			if (selectedNodeObject is C1.Web.iPhone.C1TabBarController.C1TabBarItemBase && !changedGridItem.Label.ToLower().Contains("text"))
			{
				return;
			}
			base.OnPropertyGridPropertyValueChanged(changedGridItem, selectedNode);
		}

		/// <summary>
		/// CancelEdit is a property, so it is copied into a local that FinishLabelEdit can take by
		/// ref, then copied back.
		/// </summary>
		protected override void OnTreeViewAfterLabelEdit(NodeLabelEditEventArgs e, TreeNode selectedNode)
		{
			bool cancelEdit = e.CancelEdit;

			FinishLabelEdit(e.Node, e.Label, ref cancelEdit);

			e.CancelEdit = cancelEdit;
		}

		/// <summary>
		/// Picks the value to store: the typed label if there is one. Otherwise, for a null label,
		/// as the tree view reports for a cancelled edit, it uses the control's ID or the item's
		/// current Text. An item with empty text gets the next default name among its sibling
		/// nodes.
		/// </summary>
		private void FinishLabelEdit(TreeNode node, string text, ref bool cancelEdit)
		{
			// input: new node label
			// [output: updated node label]
			
			string propertyValue = "";
			string propertyName = "ID";

			object editedObject = ((C1NodeInfo)node.Tag).Element;
			C1ItemInfo itemInfo = ((C1NodeInfo)node.Tag).ItemInfo;

			if (text != null)
			{
				propertyValue = text;
			}
			else if (editedObject is C1.Web.iPhone.C1TabBarController.C1TabBarControllerBase)
			{
				propertyValue = ((C1.Web.iPhone.C1TabBarController.C1TabBarControllerBase)editedObject).ID == null ? "" : ((C1.Web.iPhone.C1TabBarController.C1TabBarControllerBase)editedObject).ID.ToString();
			}
			else if (editedObject is C1.Web.iPhone.C1TabBarController.C1TabBarItemBase)
			{
				if (!string.IsNullOrEmpty(((C1.Web.iPhone.C1TabBarController.C1TabBarItemBase)editedObject).Text))
				{
					propertyValue = ((C1.Web.iPhone.C1TabBarController.C1TabBarItemBase)editedObject).Text;
				}
				if (string.IsNullOrEmpty(propertyValue))
				{
					// A node without a parent is the root, so its own children serve as the
					// siblings.
					if (node.Parent == null)
					{
						propertyValue = GetNextItemTextId(itemInfo.DefaultNodeText, node.Nodes);
					}
					else
					{
						propertyValue = GetNextItemTextId(itemInfo.DefaultNodeText, node.Parent.Nodes);
					}
				}
			}

			// Roots store into ID and items into Text; any other element keeps the initial ID.
			if (editedObject is C1.Web.iPhone.C1TabBarController.C1TabBarControllerBase)
			{
				propertyName = "ID";
			}
			else if (editedObject is C1.Web.iPhone.C1TabBarController.C1TabBarItemBase)
			{
				propertyName = "Text";
			}

			// Written through the property descriptor; the grid is then refreshed and the node
			// text set to the stored value so all three agree.
			TypeDescriptor.GetProperties(editedObject)[propertyName].SetValue(editedObject, propertyValue);

			RefreshPropertyGrid();

			node.Text = propertyValue;
		}

		#endregion ** Events Implementations

		#region ** Functionality

		/// <summary>
		/// Errors from SaveLayout are shown in a message box owned by this form rather than thrown.
		/// </summary>
		protected override void SaveToXML(string fileName)
		{
			try
			{
				this._tabBarControllerBase.SaveLayout(fileName);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		protected override void LoadFromXML(string fileName)
		{
			try
			{
				this._tabBarControllerBase.LoadLayout(fileName);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// An index of -1 becomes 0, placing the item first. Only an item going into a control is
		/// inserted; other pairs show a message naming both types, and exceptions raised by the
		/// insertion are caught without a message.
		/// </summary>
		protected override void Insert(object item, object ownerItem, int destinationIndex)
		{
			try
			{
				if (destinationIndex == -1)
				{
					destinationIndex = 0;
				}
				if (ownerItem is C1.Web.iPhone.C1TabBarController.C1TabBarControllerBase && item is C1.Web.iPhone.C1TabBarController.C1TabBarItemBase)
				{
					((C1.Web.iPhone.C1TabBarController.C1TabBarControllerBase)ownerItem).Items.Insert(destinationIndex, (C1.Web.iPhone.C1TabBarController.C1TabBarItemBase)item);
				}
				else
				{
					MessageBox.Show("Can't insert item, dest:" + ownerItem.GetType() + ", src:" + item.GetType());
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Removes from the edited control's Items whatever ownerItem is passed; failures show the
		/// message and stack trace.
		/// </summary>
		protected override void Delete(object item, object ownerItem)
		{
			try
			{
				_tabBarControllerBase.Items.Remove((C1.Web.iPhone.C1TabBarController.C1TabBarItemBase)item);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message + "," + ex.StackTrace);
			}
		}

		/// <summary>
		/// The buffer is created once and reused. SetLength(0) drops the bytes from the previous
		/// copy so a shorter layout leaves none behind, and the item info is kept so Paste can
		/// create an item of the same kind.
		/// </summary>
		protected override void Copy(object item, C1ItemInfo itemInfo)
		{
			if (_clipboardDataBuffer == null)
			{
				_clipboardDataBuffer = new MemoryStream();
			}

			// make body

			C1.Web.iPhone.C1TabBarController.C1TabBarControllerSerializer controlSerializer = new C1.Web.iPhone.C1TabBarController.C1TabBarControllerSerializer(item);
			_clipboardDataBuffer.SetLength(0);
			controlSerializer.SaveLayout(_clipboardDataBuffer);

			_clipboardItemInfo = itemInfo;

			ClipboardData = true;
		}

		/// <summary>
		/// Creates a new item through CreateNodeInfo, then loads the copied layout over it with
		/// LayoutType.All. The item is appended at index Items.Count of the destination node's
		/// control, and a matching tree node is added and expanded.
		/// </summary>
		protected override void Paste(TreeNode destinationNode)
		{
			// to keep this method in one place and in sync with copy - we await destinationNode param not destinationItem param because we need it anyway

			// create item of same type as copied item
			C1NodeInfo destinationNodeInfo = CreateNodeInfo(_clipboardItemInfo, destinationNode.Nodes);
			
			// read item from buffer
			C1.Web.iPhone.C1TabBarController.C1TabBarControllerSerializer controlSerializer = new C1.Web.iPhone.C1TabBarController.C1TabBarControllerSerializer(destinationNodeInfo.Element);
			// Rewinds so reading starts at the first byte written by Copy.
			_clipboardDataBuffer.Seek(0, SeekOrigin.Begin);
			controlSerializer.LoadLayout(_clipboardDataBuffer, LayoutType.All);

			// add on destination node
			C1.Web.iPhone.C1TabBarController.C1TabBarItemBase item = (C1.Web.iPhone.C1TabBarController.C1TabBarItemBase)destinationNodeInfo.Element;
			C1.Web.iPhone.C1TabBarController.C1TabBarControllerBase ownerItem = (C1.Web.iPhone.C1TabBarController.C1TabBarControllerBase)((C1NodeInfo)destinationNode.Tag).Element;
			Insert(item, ownerItem, ownerItem.Items.Count);

			// add designer node
			TreeNode childNode = new TreeNode();

			string nodeText = item.Text;
			C1ItemInfo itemInfo = GetItemInfo(GetItemType(item));
			C1NodeInfo childNodeInfo = new C1NodeInfo(item, itemInfo, nodeText);
			SetNodeAttributes(childNode, childNodeInfo);
			destinationNode.Nodes.Add(childNode);
			destinationNode.ExpandAll();
		}

		#endregion ** Functionality

		
		/// <summary>
		/// Disposes the components container when it exists, then lets the base form release the
		/// rest.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Node kinds; ItemInfo.ItemType values are cast to this enum before every comparison.
		/// </summary>
		private enum ItemType
		{
			None,
			Item,
			TabBarController
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// C1TabBarControllerDesignerForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(492, 516);
			this.Name = "C1TabBarController Designer Form";
			this.Text = C1Localizer.GetString("C1TabBarController.DesignerForm.Text");
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
