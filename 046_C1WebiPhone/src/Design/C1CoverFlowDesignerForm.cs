/*
 * An item editor dialog for the covers of a C1CoverFlow, filling in the overrides of
 * C1BaseItemEditorForm. The tree has one root node for the control and one child node per cover.
 * Two C1ItemInfo entries describe these two item kinds, and SyncUI enables the commands that suit
 * the selected kind. Selecting a cover shows two template editor panels for its front and back
 * content; these are saved before each selection change and when the form closes. Copy serializes
 * a cover into a memory buffer, and Paste builds a new cover from that buffer and appends it to
 * Covers. Edits act directly on the live control.
 */
namespace C1.Web.iPhone.Design
{
	#region Using region...

	using System;
	using System.Windows.Forms;
	using System.Collections;
	using System.Drawing;
	using System.Web.UI;
	using System.IO;
	using C1.Web.iPhone.C1CoverFlow;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Collections.Generic;

	#endregion

	/// <summary>
	/// Item editor form for the C1CoverFlow control.
	/// </summary>
	public class C1CoverFlowDesignerForm : C1BaseItemEditorForm
	{
		#region Private fields...

		#region - Consts

		private const string NEW_LINE = "\r\n";

		#endregion - Consts

		private C1.Web.iPhone.C1CoverFlow.C1CoverFlow	_coverFlow;
		private C1CoverFlowDesigner		_controlDesigner;
		/// <summary>
		/// Filled by FillAvailableControlItems; SyncUI reads the Cover entry from it to preset the
		/// last used add, insert and change actions.
		/// </summary>
		private Hashtable				_itemsInfoByItemType = new Hashtable(); // Hashtable of C1ItemInfo objects by item type
		C1TemplateEditorPanel			_templateEditorPanel_FrontCoverContent;
		C1TemplateEditorPanel			_templateEditorPanel_BackCoverContent;

		/// <summary>
		/// One buffer is reused for every copy. Paste reads it from the start, so Copy must have
		/// run at least once before Paste.
		/// </summary>
		private MemoryStream			_clipboardDataBuffer;
		private C1ItemInfo				_clipboardItemInfo;

		private System.ComponentModel.IContainer components = null;

		#endregion

		#region Constructors...

		public C1CoverFlowDesignerForm(C1.Web.iPhone.C1CoverFlow.C1CoverFlow launchPad, C1CoverFlowDesigner controlDesigner) : base(launchPad)
		{
			// store owners and designer
			this._controlDesigner = controlDesigner;
			this._coverFlow = launchPad;

			InitializeComponent();
		}
		#endregion

		#region Protected members...

		protected override bool AllowControlPreview 
		{
			get {return false; }
		}


		/// <summary>
		/// Maps a C1Cover to Cover and any other object, null included, to CoverFlow.
		/// </summary>
		private ItemType GetItemType(object obj)
		{
			ItemType retValue = ItemType.Cover;  // default

			if (obj is C1Cover)
			{
				retValue = ItemType.Cover;
			}
			else
			{
				// default type
				retValue = ItemType.CoverFlow;
			}

			return retValue;
		}


		/// <summary>
		/// BeginUpdate and EndUpdate hold off redrawing while the tree is rebuilt. The root node is
		/// selected and all nodes are expanded, so every cover is visible.
		/// </summary>
		protected override void LoadControl(TreeView mainTreeView)
		{
			mainTreeView.BeginUpdate();

			// clear the list of nodes 
			mainTreeView.Nodes.Clear();

			// add tree nodes for cover flow component
			TreeNode root = CreateTreeNode(ItemType.CoverFlow, _coverFlow);
			foreach (C1Cover item in _coverFlow.Covers)
			{
				TreeNode node = CreateTreeNode(ItemType.Cover, item);
				root.Nodes.Add(node);
			}
			mainTreeView.Nodes.Add(root);
			mainTreeView.SelectedNode = mainTreeView.Nodes[0];
			mainTreeView.ExpandAll();

			mainTreeView.EndUpdate();
		}


		/// <summary>
		/// The root's text is its ID, or the default "C1CoverFlow" when ID is null. A cover's text
		/// is its Text value, which may be empty. Any other kind keeps "unknown".
		/// </summary>
		private TreeNode CreateTreeNode(ItemType itemType, object obj)
		{
			TreeNode node = new TreeNode();
			C1ItemInfo itemInfo = GetItemInfo(itemType);
			string nodeText = "unknown";

			// get node text
			switch (itemType)
			{
				case ItemType.CoverFlow:
					C1CoverFlow flow = (C1CoverFlow)obj;
					nodeText = flow.ID == null ? itemInfo.DefaultNodeText : flow.ID.ToString();
					break;
				case ItemType.Cover:
					C1Cover cover = (C1Cover)obj;
					nodeText = cover.Text;
					break;
			}

			// initialize and set node attributes
			C1NodeInfo nodeInfo = new C1NodeInfo(obj, itemInfo, nodeText);
			SetNodeAttributes(node, nodeInfo);

			// return the created tree node
			return node;
		}

		/// <summary>
		/// The CoverFlow entry is hidden, is not the default and cannot have child items. Cover is
		/// visible and is the default. Each entry is also stored by kind so it can be looked up
		/// later.
		/// </summary>
		protected override List<C1ItemInfo> FillAvailableControlItems()
		{
			// array of items
			List<C1ItemInfo> list = new List<C1ItemInfo>();

			// FIRST ITEM: General
			C1ItemInfo item = new C1ItemInfo();
			item.ItemType = ItemType.CoverFlow;
			item.EnableChildItems = false; // this will not allow adding child elements to the specified type (the "Add Child" context menu will be disabled)
			item.NodeImage = C1.Web.iPhone.Properties.Resources.GroupIco;
			item.DefaultNodeText = "C1CoverFlow";
			item.ContextMenuStripText = "CoverFlow";
			item.Visible = false;
			item.Default = false;
			list.Add(item);
			this._itemsInfoByItemType[ItemType.CoverFlow] = item; // add to hashtable

			// SECOND ITEM: Cover
			item = new C1ItemInfo();
			item.ItemType = ItemType.Cover;
			item.EnableChildItems = false;
			item.NodeImage = C1.Web.iPhone.Properties.Resources.PickerItemIco;
			item.ContextMenuStripText = "Cover";
			item.DefaultNodeText = "Cover";
			item.Visible = true;
			item.Default = true;
			list.Add(item);
			this._itemsInfoByItemType[ItemType.Cover] = item; // add to hashtable

			return list;
		}


		/// <summary>
		/// The root allows only Add and Paste. A cover allows Insert, Copy, Cut, Delete and Move
		/// up/down. Rename is allowed for both, while type changes and left/right moves are always
		/// off.
		/// </summary>
		protected override void SyncUI(
			C1ItemInfo itemInfo, 
			C1ItemInfo parentItemInfo, 
			C1ItemInfo previousItemInfo)
		{
			// setup available designer UI buttons
			this.AllowAdd = ((ItemType)itemInfo.ItemType == ItemType.CoverFlow);
			this.AllowInsert = ((ItemType)itemInfo.ItemType == ItemType.Cover);
			this.AllowChangeType = false;

			this.AllowCopy = ((ItemType)itemInfo.ItemType == ItemType.Cover);
			this.AllowCut = ((ItemType)itemInfo.ItemType == ItemType.Cover);
			this.AllowPaste = ((ItemType)itemInfo.ItemType == ItemType.CoverFlow);
            this.AllowDelete = ((ItemType)itemInfo.ItemType == ItemType.Cover);
			this.AllowRename = true;

			this.AllowMoveUp = ((ItemType)itemInfo.ItemType == ItemType.Cover);
			this.AllowMoveDown = ((ItemType)itemInfo.ItemType == ItemType.Cover);
			this.AllowMoveLeft = false;
			this.AllowMoveRight = false;

			// call base method to do main sync operations
			base.SyncUI(itemInfo, parentItemInfo, previousItemInfo);

			// initialize last used actions, for convenience usage (measure item as default action)
			this._lastAddedItemInfo = (C1ItemInfo)this._itemsInfoByItemType[ItemType.Cover];
			this._lastInsertedItemInfo = (C1ItemInfo)this._itemsInfoByItemType[ItemType.Cover];
			this._lastChangedItemInfo = (C1ItemInfo)this._itemsInfoByItemType[ItemType.Cover];

			// Template edits are pushed into the previously inspected cover before the panels are
			// switched to the new selection.
			this.SaveAndFreeTemplateProperties();
			
			C1Cover cover = ((C1NodeInfo)SelectedNode.Tag).Element as C1Cover;

			if (null != cover)
			{
				// The panels are created on the first cover selection and then reused by changing
				// InspectedObject.
				if (null == _templateEditorPanel_FrontCoverContent)
				{
					// NOTE: ITemplate serializer relies on IDesignerHost service being available.

					SplitContainer sc = new SplitContainer();

					// try to get designer host to pass to serializer
					IDesignerHost objDesignerHost = (IDesignerHost) _coverFlow.Site.GetService(typeof(IDesignerHost));
					this._templateEditorPanel_FrontCoverContent = new C1TemplateEditorPanel(cover, "FrontCoverContent", objDesignerHost);
					this._templateEditorPanel_BackCoverContent = new C1TemplateEditorPanel(cover, "BackCoverContent", objDesignerHost);

					sc.Panel1.Controls.Add(this._templateEditorPanel_FrontCoverContent);
					sc.Panel2.Controls.Add(this._templateEditorPanel_BackCoverContent);

					sc.Dock = DockStyle.Fill;
					sc.Orientation = Orientation.Vertical;
					sc.Height = 180;

					this.AdditionalOptionsPanel.Controls.Clear();
					this.AdditionalOptionsPanel.Controls.Add(sc);
					// The options panel is 180 pixels tall plus the split container's vertical
					// margin. The splitter is placed at half the panel width, so a width of 400
					// gives 200, putting front content on the left and back content on the right.
					this.AdditionalOptionsPanel.Height = 180 + sc.Margin.Vertical;
					sc.SplitterDistance = this.AdditionalOptionsPanel.Width / 2;
					this.AdditionalOptionsPanel.Visible = true;
				}
				else
				{
					this._templateEditorPanel_FrontCoverContent.InspectedObject = cover;
					this._templateEditorPanel_BackCoverContent.InspectedObject = cover;
					this.AdditionalOptionsPanel.Visible = true;
				}
			}
			else
			{
				// When the root is selected there is no cover, so the template panels are hidden.
				this.AdditionalOptionsPanel.Visible = false;
			}
		}

		/// <summary>
		/// This saves the templates of the last selected cover, which SyncUI would otherwise only
		/// save on the next selection change.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			this.SaveAndFreeTemplateProperties();
			base.OnClosing (e);
		}


        private void SaveAndFreeTemplateProperties()
        {
            if (null != this._templateEditorPanel_FrontCoverContent)
            {
                this._templateEditorPanel_FrontCoverContent.Save();
            }

            if (null != this._templateEditorPanel_BackCoverContent)
            {
                this._templateEditorPanel_BackCoverContent.Save();
            }
        }


		/// <summary>
		/// Keeps the node text in step with the grid: the root follows ID, and a cover follows Name
		/// or Text, whichever was edited.
		/// </summary>
		protected override void OnPropertyGridPropertyValueChanged(GridItem changedGridItem, TreeNode selectedNode)
		{
			object element = ((C1NodeInfo)selectedNode.Tag).Element;
			if (element != null)
			{
				if (element is C1CoverFlow
					&& changedGridItem.PropertyDescriptor.Name == "ID"
					&& selectedNode.Text != changedGridItem.Value.ToString())
				{
					selectedNode.Text = changedGridItem.Value.ToString();
				}
				if (element is C1Cover
					&& changedGridItem.PropertyDescriptor.Name == "Name"
					&& selectedNode.Text != changedGridItem.Value.ToString())
				{
					selectedNode.Text = changedGridItem.Value.ToString();
				}

				if (element is C1Cover
					&& changedGridItem.PropertyDescriptor.Name == "Text"
					&& selectedNode.Text != changedGridItem.Value.ToString())
				{
					selectedNode.Text = changedGridItem.Value.ToString();
				}

			}
		}

		/// <summary>
		/// Failures are shown in a message box and not rethrown, so the form stays open.
		/// </summary>
		protected override void SaveToXML(string fileName)
		{
			try 
			{
				this._coverFlow.SaveLayout(fileName);
			}
			catch (Exception e)
			{
				MessageBox.Show(this, e.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}


		protected override void LoadFromXML(string fileName)
		{
			try 
			{
				this._coverFlow.LoadLayout(fileName);
			}
			catch (Exception e)
			{
				MessageBox.Show(this, e.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}


		/// <summary>
		/// A destinationIndex of -1 means append; with 3 covers, the new cover goes in at index 3.
		/// Any other owner or item pair only shows a message. Exceptions are swallowed.
		/// </summary>
		protected override void Insert(object item, object ownerItem, int destinationIndex)
		{
			try
			{
				// NOTE:
				// covers are only inserted into the cover flow control's Covers collection.
				if (ownerItem is C1CoverFlow && item is C1Cover)
				{
					((C1CoverFlow)ownerItem).Covers.Insert(
						destinationIndex == -1 ? ((C1CoverFlow)ownerItem).Covers.Count : destinationIndex, 
						(C1Cover)item);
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
		/// Removes the cover at the position given by its Index, which must match where it actually
		/// sits in Covers.
		/// </summary>
		protected override void Delete(object item, object ownerItem)
		{
			try
			{
                if (ownerItem is C1CoverFlow && item is C1Cover)
				{
					((C1CoverFlow)ownerItem).Covers.RemoveAt(((C1Cover)item).Index);
				}
				else
				{
					MessageBox.Show("Can't remove item, dest:" + ownerItem.GetType() + ", src:" + item.GetType() + ", " + ((C1Cover)item).Index);
				}
			}
			catch (Exception)
			{
			}
		}

		// called when copying a C1Cover
		protected override void Copy(object item, C1ItemInfo itemInfo)
		{
			if (this._clipboardDataBuffer == null)
			{
                this._clipboardDataBuffer = new MemoryStream();
			}

            // SetLength(0) truncates the earlier copy, so no bytes from a longer previous cover
            // remain after the new data.
            C1CoverFlowSerializer coverFlowSerializer = new C1CoverFlowSerializer(item, _coverFlow);
            this._clipboardDataBuffer.SetLength(0);
            coverFlowSerializer.SaveLayout(this._clipboardDataBuffer);

            this._clipboardItemInfo = itemInfo;
            ClipboardData = true;
		}

		// called when pasting a C1Cover
		protected override void Paste(TreeNode destinationNode)
		{
			// CreateNodeInfo makes a new cover named with the next free default text among the
			// destination's children. The copied layout is then loaded into it. The Seek is needed
			// because Copy leaves the stream position at the end.
			C1NodeInfo nodeInfo = this.CreateNodeInfo(this._clipboardItemInfo, destinationNode.Nodes);
            C1CoverFlowSerializer coverFlowSerializer = new C1CoverFlowSerializer(nodeInfo.Element, _coverFlow);
			this._clipboardDataBuffer.Seek(0, System.IO.SeekOrigin.Begin);
            coverFlowSerializer.LoadLayout(this._clipboardDataBuffer, LayoutType.All);

			// The cover is appended to Covers and its tree node is added last, so the tree order
			// matches the collection.
			this.Insert(nodeInfo.Element, ((C1NodeInfo)destinationNode.Tag).Element, -1);

			TreeNode node = this.CreateTreeNode((ItemType)this._clipboardItemInfo.ItemType, nodeInfo.Element);
			destinationNode.Nodes.Add(node);

			// expand node
			destinationNode.ExpandAll();
		}


		/// <summary>
		/// This is a linear search of the base ItemsInfo list and returns null when no entry has
		/// that kind.
		/// </summary>
		private C1ItemInfo GetItemInfo(ItemType itemType)
		{
			foreach (C1ItemInfo info in this.ItemsInfo)
			{
				if ((ItemType)info.ItemType == itemType)
				{
					return info;
				}
			}

			// not found
			return null;
		}


		/// <summary>
		/// Only Cover creates an element; for CoverFlow the result is null, so no node is made.
		/// </summary>
		protected override C1NodeInfo CreateNodeInfo(C1ItemInfo itemInfo, TreeNodeCollection nodesList)
		{
			object element = null;

			ItemType objType = (ItemType)itemInfo.ItemType;
			string objName = this.GetNextItemTextId(itemInfo.DefaultNodeText, nodesList);
			switch (objType)
			{
				case ItemType.Cover:
					element = new C1Cover();
					((C1Cover)element).Text = objName;
					break;
			}

			if (element != null)
			{
				return new C1NodeInfo(element, itemInfo, objName);
			}
			else
			{
				return null;
			}
		}


		protected override void OnTreeViewAfterLabelEdit(NodeLabelEditEventArgs e, TreeNode selectedNode)
		{
			bool cancelEdit = e.CancelEdit;
			FinishLabelEdit(e.Node, e.Label, ref cancelEdit);
			e.CancelEdit = cancelEdit;
		}



		/// <summary>
		/// A null label means the user cancelled or left the text unchanged. In that case the text
		/// is rebuilt: the root uses its ID or an empty string, and a cover uses its Text or else
		/// the next free default name among its siblings. The value is written through a
		/// PropertyDescriptor, with ID for the root and Text for a cover. The grid and the node are
		/// then refreshed.
		/// </summary>
		private void FinishLabelEdit(TreeNode node,  string text, ref bool cancelEdit)
		{
			// Convert default text
			string txt = "";
			string propertyToEditName = "ID";
			object element = ((C1NodeInfo)node.Tag).Element;
			C1ItemInfo itemInfo = ((C1NodeInfo)node.Tag).ItemInfo;

			if (text != null) 
			{
				// Set value to edited text.
				txt = text;
			}
			else 
			{
				if (element is C1CoverFlow)
				{
					txt = ((C1CoverFlow)element).ID == null ? "" : ((C1CoverFlow)element).ID.ToString();
				} 
				else if (element is C1Cover)
				{
					txt = ((C1Cover)element).Text;
					if (!string.IsNullOrEmpty(((C1Cover)element).Text))
					{
						txt = ((C1Cover)element).Text;
					}

					if (string.IsNullOrEmpty(txt))
					{
						if (node.Parent == null)
						{
							txt = this.GetNextItemTextId(itemInfo.DefaultNodeText, node.Nodes);
						}
						else
						{
							txt = this.GetNextItemTextId(itemInfo.DefaultNodeText, node.Parent.Nodes);
						}
					}
				}
			}

			if (element is C1CoverFlow)
			{
				propertyToEditName = "ID";
			}
			else if (element is C1Cover)
			{
				propertyToEditName = "Text";
			}
		
		    PropertyDescriptorCollection pds = TypeDescriptor.GetProperties(element);
			pds[propertyToEditName].SetValue(element, txt);

			// Refresh property grid after editing node text.
			this.RefreshPropertyGrid();
			node.Text = txt;
		}

		#endregion Protected members...

		#region - Designer form code - private members

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion - Designer form code - private members

		/// <summary>
		/// Kinds of item shown in the tree; the values are stored as C1ItemInfo.ItemType and cast
		/// back.
		/// </summary>
		enum ItemType
		{
			Cover,
			CoverFlow
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>

		private void InitializeComponent()
		{
			this.SuspendLayout();

			// 
			// C1CoverFlowDesignerForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(492, 516);
			this.Name = "C1CoverFlow Designer Form";
			this.Text = LocalizationHelper.GetString2("C1CoverFlow.DesignerForm.Text");

			this.ResumeLayout  (false);
			this.PerformLayout ();
			
		}

		#endregion Windows Form Designer generated code
	}
}
