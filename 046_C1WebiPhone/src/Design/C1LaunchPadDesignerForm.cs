/*
 * Provides a design-time editor form that shows a launch pad control as a tree: the root, a Pages
 * group holding each page and its items, and a ToolbarItems group holding toolbar items. Each tree
 * node carries a C1NodeInfo whose ItemType decides which commands, drag targets and paste targets
 * are allowed. FillAvailableControlItems registers one settings entry per kind in
 * _itemsInfoByItemType, and SyncUI reads that table. Copy serializes an element into a memory
 * buffer, and Paste reads it back into a freshly created element that Insert adds to the owning
 * collection. Label edits are written back to the element's ID or Text property.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.IO;
using System.Windows.Forms;
using C1.Web.iPhone.Properties;
using C1.Web.iPhone.C1LaunchPad;

namespace C1.Web.iPhone.Design
{
	/// <summary>
	/// Summary description for C1LaunchPadDesignerForm.
	/// </summary>
	public class C1LaunchPadDesignerForm : C1BaseItemEditorForm
	{
		#region Common

		private const string NEW_LINE = "\r\n";
		/// <summary>
		/// The control being edited. LoadControl reads its collections, and the XML save and load
		/// methods delegate to it.
		/// </summary>
		private C1LaunchPad.C1LaunchPad _launchPad;

		#region Private types

		/// <summary>
		/// Node kinds. Pages and ToolbarItems are grouping nodes for the control's two collections,
		/// and LaunchPad is the single root.
		/// </summary>
		private enum ItemType
		{
			Item,
			Page,
			Pages,
			ToolbarItems,
			LaunchPad
		}
		#endregion

		#region Constructor

		public C1LaunchPadDesignerForm(C1LaunchPad.C1LaunchPad launchPad)
			: base(launchPad)
		{
			_launchPad = launchPad;
			InitializeComponent();
		}
		#endregion

		#region UI

		protected override bool AllowControlPreview
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region Load, Save

		/// <summary>
		/// Tests the object against the types in order and falls back to LaunchPad for anything
		/// else, including null and the pages collection, because no branch returns Pages.
		/// </summary>
		private ItemType GetItemType(object obj)
		{
			ItemType itemType = ItemType.Item;

			if (obj is C1LaunchPage)
			{
				itemType = ItemType.Page;
			}
			else if (obj is C1LaunchPadItem)
			{
				itemType = ItemType.Item;
			}
			else if (obj is C1LaunchPadItemCollection)
			{
				itemType = ItemType.ToolbarItems;
			}
			else
			{
				itemType = ItemType.LaunchPad;
			}
			return itemType;
		}

		/// <summary>
		/// Rebuilds the whole tree from the model: root, then Pages with each page and its items,
		/// then ToolbarItems with its items. BeginUpdate and EndUpdate bracket the work so the view
		/// repaints once.
		/// </summary>
		protected override void LoadControl(TreeView mainTreeView)
		{
			mainTreeView.BeginUpdate();
			mainTreeView.Nodes.Clear();

			TreeNode root = CreateTreeNode(ItemType.LaunchPad, _launchPad);
			TreeNode pages = CreateTreeNode(ItemType.Pages, _launchPad.Pages);
			root.Nodes.Add(pages);

			TreeNode pageNode;
			TreeNode itemNode;
			foreach (C1LaunchPage page in _launchPad.Pages)
			{
				pageNode = CreateTreeNode(ItemType.Page, page);
				pages.Nodes.Add(pageNode);

				foreach (C1LaunchPadItem item in page.Items)
				{
					itemNode = CreateTreeNode(ItemType.Item, item);
					pageNode.Nodes.Add(itemNode);
				}
			}
			{
				TreeNode toolItems = CreateTreeNode(ItemType.ToolbarItems, _launchPad.ToolbarItems);
				root.Nodes.Add(toolItems);
				foreach (C1LaunchPadItem item in _launchPad.ToolbarItems)
				{
					itemNode = CreateTreeNode(ItemType.Item, item);
					toolItems.Nodes.Add(itemNode);
				}
				// The root is added only after its subtree is built, so it becomes the view's only
				// top node, which the next line selects.
				mainTreeView.Nodes.Add(root);
				// FirstNode is a root node
				mainTreeView.SelectedNode = mainTreeView.Nodes[0];
				mainTreeView.ExpandAll();
				mainTreeView.EndUpdate();
			}
		}

		/// <summary>
		/// Picks the label per kind. The root shows its ID, or the registered default text when the
		/// ID is null, so a null ID displays "C1LaunchPad". A page shows its ID, an item shows its
		/// Text, and the two groups show fixed names.
		/// </summary>
		private TreeNode CreateTreeNode(ItemType itemType, object obj)
		{
			TreeNode treeNode = new TreeNode();
			C1ItemInfo itemInfo = GetItemInfo(itemType);
			string nodeText = "unknown";
			switch (itemType)
			{
				case ItemType.LaunchPad:
					C1.Web.iPhone.C1LaunchPad.C1LaunchPad root = (C1LaunchPad.C1LaunchPad)obj;
					nodeText = root.ID == null ? itemInfo.DefaultNodeText : root.ID.ToString();

					break;
				case ItemType.Pages:
					nodeText = "Pages";
					break;
				case ItemType.ToolbarItems:
					nodeText = "ToolbarItems";
					break;
				case ItemType.Page:
					C1LaunchPage page = (C1LaunchPage)obj;
					nodeText = page.ID;
					break;
				case ItemType.Item:
					C1LaunchPadItem item = (C1LaunchPadItem)obj;
					nodeText = item.Text;
					break;
			}

			// GetItemInfo returns null when no entry matches, in which case the node is tagged
			// with a null ItemInfo.
			C1NodeInfo nodeInfo = new C1NodeInfo(obj, itemInfo, nodeText);
			SetNodeAttributes(treeNode, nodeInfo);
			return treeNode;
		}

		/// <summary>
		/// Registers five entries, one per ItemType, both in the returned list and in
		/// _itemsInfoByItemType keyed by kind. Only Page and Item are Visible, only Item is
		/// Default, and LaunchPad and Item disable child items.
		/// </summary>
		protected override List<C1ItemInfo> FillAvailableControlItems()
		{
			List<C1ItemInfo> list = new List<C1ItemInfo>();
			C1ItemInfo itemInfo = new C1ItemInfo();
			#region C1LaunchPad

			itemInfo.ItemType = ItemType.LaunchPad;
			itemInfo.EnableChildItems = false;
			itemInfo.NodeImage = Resources.GroupIco;
			itemInfo.DefaultNodeText = "C1LaunchPad";
			itemInfo.ContextMenuStripText = "LaunchPad";
			itemInfo.Visible = false;
			itemInfo.Default = false;
			_itemsInfoByItemType[ItemType.LaunchPad] = itemInfo;
			list.Add(itemInfo);
			#endregion

			#region Pages

			itemInfo = new C1ItemInfo();
			itemInfo.ItemType = ItemType.Pages;
			itemInfo.EnableChildItems = true;
			itemInfo.NodeImage = Resources.GroupIco;
			itemInfo.ContextMenuStripText = "Pages";
			itemInfo.DefaultNodeText = "Pages";
			itemInfo.Visible = false;
			itemInfo.Default = false;
			_itemsInfoByItemType[ItemType.Pages] = itemInfo;
			list.Add(itemInfo);
			#endregion

			#region C1LaunchPage

			itemInfo = new C1ItemInfo();
			itemInfo.ItemType = ItemType.Page;
			itemInfo.EnableChildItems = true;
			itemInfo.NodeImage = Resources.GroupIco;
			itemInfo.ContextMenuStripText = "LaunchPage";
			itemInfo.DefaultNodeText = "C1LaunchPage";
			itemInfo.Visible = true;
			itemInfo.Default = false;
			_itemsInfoByItemType[ItemType.Page] = itemInfo;
			list.Add(itemInfo);
			#endregion

			#region ToolbarItems

			itemInfo = new C1ItemInfo();
			itemInfo.ItemType = ItemType.ToolbarItems;
			itemInfo.EnableChildItems = true;
			itemInfo.NodeImage = Resources.GroupIco;
			itemInfo.ContextMenuStripText = "ToolbarItems";
			itemInfo.DefaultNodeText = "ToolbarItems";
			itemInfo.Visible = false;
			itemInfo.Default = false;
			_itemsInfoByItemType[ItemType.ToolbarItems] = itemInfo;
			list.Add(itemInfo);
			#endregion

			#region C1LaunchPadItem

			itemInfo = new C1ItemInfo();
			itemInfo.ItemType = ItemType.Item;
			itemInfo.EnableChildItems = false;
			itemInfo.NodeImage = Resources.RootItemIco;
			itemInfo.ContextMenuStripText = "LaunchPadItem";
			itemInfo.DefaultNodeText = "C1LaunchPadItem";
			itemInfo.Visible = true;
			itemInfo.Default = true;
			_itemsInfoByItemType[ItemType.Item] = itemInfo;
			list.Add(itemInfo);
			#endregion

			return list;
		}

		#endregion

		#region UI events

		/// <summary>
		/// Filters drops before the base copy. The two groups are never dragged, a page may only
		/// land on Pages, and an item only on a page or on ToolbarItems. Every other pair passes to
		/// the base.
		/// </summary>
		protected override void CopyDrag(TreeNode sourceNode, TreeNode destinationNode)
		{
			ItemType sourceItemType = (ItemType)((C1NodeInfo)sourceNode.Tag).ItemInfo.ItemType;
			ItemType destinationItemType = (ItemType)((C1NodeInfo)destinationNode.Tag).ItemInfo.ItemType;
			if (sourceItemType == ItemType.ToolbarItems ||
				sourceItemType == ItemType.Pages ||
				(sourceItemType == ItemType.Page && destinationItemType != ItemType.Pages)  ||
				(sourceItemType == ItemType.Item && destinationItemType != ItemType.ToolbarItems && destinationItemType != ItemType.Page) )
			{
				return;
			}
			base.CopyDrag(sourceNode, destinationNode);
		}

		/// <summary>
		/// Applies the same drop rules as CopyDrag before the base move.
		/// </summary>
		protected override void MoveDrag(TreeNode sourceNode, TreeNode destinationNode)
		{
			ItemType sourceItemType = (ItemType)((C1NodeInfo)sourceNode.Tag).ItemInfo.ItemType;
			ItemType destinationItemType = (ItemType)((C1NodeInfo)destinationNode.Tag).ItemInfo.ItemType;
			if (sourceItemType == ItemType.ToolbarItems ||
				sourceItemType == ItemType.Pages ||
				(sourceItemType == ItemType.Page && destinationItemType != ItemType.Pages) ||
				(sourceItemType == ItemType.Item && destinationItemType != ItemType.ToolbarItems && destinationItemType != ItemType.Page))
			{
				return;
			}
			base.MoveDrag(sourceNode, destinationNode);
		}

		/// <summary>
		/// Sets the command flags from the selected kind before base.SyncUI. Add is allowed on the
		/// groups and on pages. Insert, copy, cut, delete and move up or down are allowed on pages
		/// and items, and rename on everything except the two groups.
		/// </summary>
		protected override void SyncUI(C1ItemInfo itemInfo, C1ItemInfo parentItemInfo, C1ItemInfo previousItemInfo)
		{
			AllowAdd = (ItemType)itemInfo.ItemType == ItemType.Pages ||
				(ItemType)itemInfo.ItemType == ItemType.ToolbarItems ||
				(ItemType)itemInfo.ItemType == ItemType.Page;

			AllowInsert = (ItemType)itemInfo.ItemType == ItemType.Page ||
				(ItemType)itemInfo.ItemType == ItemType.Item;

			AllowChangeType = false;

			AllowCopy = (ItemType)itemInfo.ItemType == ItemType.Page ||
				(ItemType)itemInfo.ItemType == ItemType.Item;

			AllowCut = (ItemType)itemInfo.ItemType == ItemType.Page ||
				(ItemType)itemInfo.ItemType == ItemType.Item;


			// Paste is allowed only for the pairs the drag rules also accept: a copied page onto
			// Pages, or a copied item onto a page or onto ToolbarItems.
			if (_clipboardItemInfo != null)
			{
				if ( ((ItemType)itemInfo.ItemType == ItemType.Pages && (ItemType)_clipboardItemInfo.ItemType == ItemType.Page)
					|| ((ItemType)itemInfo.ItemType == ItemType.Page && (ItemType)_clipboardItemInfo.ItemType == ItemType.Item)
					|| ((ItemType)itemInfo.ItemType == ItemType.ToolbarItems && (ItemType)_clipboardItemInfo.ItemType == ItemType.Item  ) )
				{
					AllowPaste = true;
				}
				else
				{
					AllowPaste = false;
				}
			}
			else
			{
				AllowPaste = false;
			}

			AllowDelete = (ItemType)itemInfo.ItemType == ItemType.Page ||
				(ItemType)itemInfo.ItemType == ItemType.Item;

			AllowRename = (ItemType)itemInfo.ItemType != ItemType.Pages &&
				(ItemType)itemInfo.ItemType != ItemType.ToolbarItems;

			AllowMoveUp = (ItemType)itemInfo.ItemType == ItemType.Page ||
				(ItemType)itemInfo.ItemType == ItemType.Item;

			AllowMoveDown = (ItemType)itemInfo.ItemType == ItemType.Page ||
				(ItemType)itemInfo.ItemType == ItemType.Item;

			AllowMoveLeft = false;
			AllowMoveRight = false;

			base.SyncUI(itemInfo, parentItemInfo, previousItemInfo);

			#region Hide menu items

			Dictionary<object, bool> allowsChilds = new Dictionary<object, bool>();
			Dictionary<object, bool> allowsSiblings = new Dictionary<object, bool>();
			// Item is the default for what Add, Insert and Change create, and the switch overrides
			// it per kind. For example, with a page selected, Add creates an Item and Insert
			// creates a Page.
			_lastAddedItemInfo = (C1ItemInfo)_itemsInfoByItemType[ItemType.Item];
			_lastInsertedItemInfo = (C1ItemInfo)_itemsInfoByItemType[ItemType.Item];
			_lastChangedItemInfo = (C1ItemInfo)_itemsInfoByItemType[ItemType.Item];

			switch ((ItemType)itemInfo.ItemType)
			{
				case ItemType.Pages:
					allowsChilds[ItemType.Item] = true;
					allowsSiblings[ItemType.Item] = true;
					_lastAddedItemInfo = (C1ItemInfo)_itemsInfoByItemType[ItemType.Page];
					break;
				case ItemType.ToolbarItems:
				case ItemType.Item:
					allowsChilds[ItemType.Page] = true;
					allowsSiblings[ItemType.Page] = true;
					_lastAddedItemInfo = (C1ItemInfo)_itemsInfoByItemType[ItemType.Item];
					_lastInsertedItemInfo = (C1ItemInfo)_itemsInfoByItemType[ItemType.Item];
					break;
				case ItemType.Page:
					allowsChilds[ItemType.Page] = true;
					allowsSiblings[ItemType.Item] = true;
					_lastAddedItemInfo = (C1ItemInfo)_itemsInfoByItemType[ItemType.Item];
					_lastInsertedItemInfo = (C1ItemInfo)_itemsInfoByItemType[ItemType.Page];
					break;
			}
			// The dictionaries, keyed by ItemType, tell the base which context-menu entries stay
			// visible. A LaunchPad selection leaves both empty.
			HideContextMenuItemsByItemType(allowsChilds, allowsSiblings, null);
			#endregion // End of Hide menu items
		}

		/// <summary>
		/// Errors from SaveLayout are shown in a message box instead of propagating.
		/// </summary>
		protected override void SaveToXML(string fileName)
		{
			try
			{
				_launchPad.SaveLayout(fileName);
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(this, ex.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Errors are reported the same way. This method does not rebuild the tree itself.
		/// </summary>
		protected override void LoadFromXML(string fileName)
		{
			try
			{
				_launchPad.LoadLayout(fileName);

			}
			catch (System.Exception ex)
			{
				MessageBox.Show(this, ex.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Matches the owner and element types in order and inserts at the index. A
		/// C1LaunchPadItemCollection is tested before the general
		/// Collection&lt;C1LaunchPadItem&gt;.
		/// </summary>
		protected override void Insert(object item, object ownerItem, int destinationIndex)
		{
			try
			{
				// Paste passes -1, which this maps to 0, so a pasted element goes to the front of
				// its owner's collection.
				if (destinationIndex == -1)
				{
					destinationIndex = 0;
				}

				if (ownerItem is Collection<C1LaunchPage> && item is C1LaunchPage)
				{
					((Collection<C1LaunchPage>)ownerItem).Insert(destinationIndex, (C1LaunchPage)item);
				}
				else if (ownerItem is C1LaunchPage && item is C1LaunchPadItem)
				{
					((C1LaunchPage)ownerItem).Items.Insert(destinationIndex, (C1LaunchPadItem)item);
				}
				else if (ownerItem is C1LaunchPadItemCollection && item is C1LaunchPadItem)
				{
					((C1LaunchPadItemCollection)ownerItem).Insert(destinationIndex, (C1LaunchPadItem)item);
				}
				else if (ownerItem is Collection<C1LaunchPadItem> && item is C1LaunchPadItem)
				{
					((Collection<C1LaunchPadItem>)ownerItem).Insert(destinationIndex, (C1LaunchPadItem)item);
				}
				else
				{
					// Shows both runtime types when no owner and element pair matches.
					MessageBox.Show("Can't insert item, dest:" + ownerItem.GetType() + ", src:" + item.GetType());
				}
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// Uses the same owner and element matching as Insert. If no pair matches or Remove throws,
		/// the model is silently left unchanged.
		/// </summary>
		protected override void Delete(object item, object ownerItem)
		{
			try
			{
				if (ownerItem is Collection<C1LaunchPage> && item is C1LaunchPage)
				{
					((Collection<C1LaunchPage>)ownerItem).Remove((C1LaunchPage)item);
				}
				else if (ownerItem is C1LaunchPage && item is C1LaunchPadItem)
				{
					((C1LaunchPage)ownerItem).Items.Remove((C1LaunchPadItem)item);
				}
				else if (ownerItem is C1LaunchPadItemCollection && item is C1LaunchPadItem)
				{
					((C1LaunchPadItemCollection)ownerItem).Remove((C1LaunchPadItem)item);
				}
				else if (ownerItem is Collection<C1LaunchPadItem> && item is C1LaunchPadItem)
				{
					((Collection<C1LaunchPadItem>)ownerItem).Remove((C1LaunchPadItem)item);
				}
			}
			catch (System.Exception)
			{
			}
		}

		#endregion

		#region Clipboard

		/// <summary>
		/// Creates the buffer lazily and reuses it. SetLength(0) drops the previous copy, so a
		/// shorter serialization leaves no trailing bytes.
		/// </summary>
		protected override void Copy(object item, C1ItemInfo itemInfo)
		{
			if (_clipboardDataBuffer == null)
				_clipboardDataBuffer = new MemoryStream();
			C1LaunchPadSerializer designerSerializer = new C1LaunchPadSerializer(item);
			_clipboardDataBuffer.SetLength(0);
			designerSerializer.SaveLayout(_clipboardDataBuffer);
			// Remembering the copied kind is what lets SyncUI decide AllowPaste.
			_clipboardItemInfo = itemInfo;
			ClipboardData = true;
		}

		System.IO.MemoryStream _clipboardDataBuffer;
		C1ItemInfo _clipboardItemInfo;
		/// <summary>
		/// Creates a new element of the copied kind, named uniquely among the destination's
		/// children. It overwrites the element from the buffer, adds it to the model through
		/// Insert, then builds its tree node, and for a page one child node per item.
		/// </summary>
		protected override void Paste(TreeNode destinationNode)
		{
			try
			{
				// CreateNodeInfo returns null for kinds other than Page and Item, and the
				// resulting exception here is caught and shown.
				C1NodeInfo nodeInfo = CreateNodeInfo(_clipboardItemInfo, destinationNode.Nodes);
				C1LaunchPadSerializer pasteSerializer = new C1LaunchPadSerializer(nodeInfo.Element);
				// Copy leaves the stream positioned at its end, so it is rewound before reading.
				_clipboardDataBuffer.Seek(0, System.IO.SeekOrigin.Begin);

				pasteSerializer.LoadLayout(_clipboardDataBuffer, LayoutType.All);
				Insert(nodeInfo.Element, ((C1NodeInfo)destinationNode.Tag).Element, -1);

				TreeNode mainNode = CreateTreeNode((ItemType)_clipboardItemInfo.ItemType, nodeInfo.Element);
				switch ((ItemType)nodeInfo.ItemInfo.ItemType)
				{
					case ItemType.Page:
						C1LaunchPage page = (C1LaunchPage)nodeInfo.Element;
						foreach (C1LaunchPadItem item in page.Items)
						{
							TreeNode itemNode = CreateTreeNode(ItemType.Item, item);
							mainNode.Nodes.Add(itemNode);
						}
						break;
				}
				destinationNode.Nodes.Add(mainNode);
				destinationNode.ExpandAll();
			}
			catch (System.Exception ex)
			{
				MessageBox.Show("[e0122]" + ex.Message + "," + ex.StackTrace);
			}
		}
		#endregion

		#region Nodes

		private Hashtable _itemsInfoByItemType = new Hashtable();
		/// <summary>
		/// Linear search of ItemsInfo that returns the first entry of the kind, or null when none
		/// matches.
		/// </summary>
		private C1ItemInfo GetItemInfo(ItemType itemType)
		{
			foreach (C1ItemInfo item in ItemsInfo)
			{
				if ((ItemType)item.ItemType == itemType)
					return item;
			}
			return null;
		}

		/// <summary>
		/// Only Page and Item produce a new element. The page's ID or the item's Text is set to the
		/// generated name, and every other kind returns null.
		/// </summary>
		protected override C1NodeInfo CreateNodeInfo(C1ItemInfo itemInfo, TreeNodeCollection nodesList)
		{
			object item = null;
			ItemType itemType = (ItemType)itemInfo.ItemType;
			// The name is derived from the kind's DefaultNodeText so it stays distinct from the
			// names already in nodesList.
			string id = GetNextItemTextId(itemInfo.DefaultNodeText, nodesList);
			switch (itemType)
			{
				case ItemType.Page:
					item = new C1LaunchPage();
					((C1LaunchPage)item).ID = id;
					break;

				case ItemType.Item:
					item = new C1LaunchPadItem();
					((C1LaunchPadItem)item).Text = id;
					break;
			}

			if (item != null)
			{
				return new C1NodeInfo(item, itemInfo, id);
			}

			return null;
		}

		#endregion

		#region PropertyGrid

		/// <summary>
		/// For items, only properties whose label contains "text", compared in lower case, reach
		/// the base handler, so "Text" passes. Pages and the root always pass through.
		/// </summary>
		protected override void OnPropertyGridPropertyValueChanged(GridItem changedGridItem, TreeNode selectedNode)
		{
			object element = ((C1NodeInfo)selectedNode.Tag).Element;
			if (element is C1LaunchPadItem && !changedGridItem.Label.ToLower().Contains("text"))
			{
				return;
			}
			base.OnPropertyGridPropertyValueChanged(changedGridItem, selectedNode);
		}
		#endregion

		#region TreeView events

		protected override void OnTreeViewAfterLabelEdit(NodeLabelEditEventArgs e, TreeNode selectedNode)
		{
			// CancelEdit is a property and cannot be passed by ref, so it goes through a local and
			// is copied back.
			bool cancelEdit = e.CancelEdit;
			FinishLabelEdit(e.Node, e.Label, ref cancelEdit);
			e.CancelEdit = cancelEdit;
		}
		
		/// <summary>
		/// A null label means the edit produced no new text, so the text falls back to the
		/// element's current ID or Text. An empty item text is regenerated from the default text,
		/// unique among the node's siblings, or among its children when it has no parent.
		/// </summary>
		private void FinishLabelEdit(TreeNode node, string text, ref bool cancelEdit)
		{
			string txt = "";
			string fieldName = "ID";
			object item = ((C1NodeInfo)node.Tag).Element;
			C1ItemInfo itemInfo = ((C1NodeInfo)node.Tag).ItemInfo;

			#region Update Text
			//Update node.Text
			if (text != null)
			{
				txt = text;
			}
			else if (item is C1LaunchPad.C1LaunchPad)
			{
				txt = (((C1LaunchPad.C1LaunchPad)item).ID == null ? "" : ((C1LaunchPad.C1LaunchPad)item).ID.ToString());
			}
			else if (item is C1LaunchPage)
			{
				txt = (((C1LaunchPage)item).ID == null ? "" : ((C1LaunchPage)item).ID.ToString());
			}
			else if (item is C1LaunchPadItem)
			{
				txt = ((C1LaunchPadItem)item).Text;
				if (string.IsNullOrEmpty(txt))
				{
					if (node.Parent == null)
						txt = GetNextItemTextId(itemInfo.DefaultNodeText, node.Nodes);
					else
						txt = GetNextItemTextId(itemInfo.DefaultNodeText, node.Parent.Nodes);
				}
			}
			#endregion

			//Update item property
			if (item is C1LaunchPad.C1LaunchPad)
			{
				fieldName = "ID";
			}
			else if (item is C1LaunchPage)
			{
				fieldName = "ID";
			}			
			else if (item is C1LaunchPadItem)
			{
				fieldName = "Text";
			}
			// Writes through TypeDescriptor by property name: Text for items and ID for everything
			// else.
			System.ComponentModel.TypeDescriptor.GetProperties(item)[fieldName].SetValue(item, txt);
			RefreshPropertyGrid();

			// The node label is updated only after the property has been written.
			node.Text = txt;
		}

		#endregion

		#region Code borrowed from auto-generated code

		/// <summary>
		/// Disposes the designer-created container when disposing, then the base form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		System.ComponentModel.IContainer components;
		/// <summary>
		/// Sets the form's scaling, client size, name and localized title.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// C1LaunchPadDesignerForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(492, 516);
			this.Name = "C1LaunchPad Designer Form";
			this.Text = C1Localizer.GetString("C1LaunchPad.DesignerForm.Text");
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#endregion
	}
}
