using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

using C1.Web.iPhone.C1ViewScroller;
using C1.Web.iPhone.Properties;
using System.Web.UI;
using C1.Web.iPhone.Design;

namespace C1.Web.iPhone.Design
{

    /// <summary>
    /// Tree-based editor for a C1ViewScroller. The root node is the control and its children are
    /// its items, with one level only.
    /// </summary>
    public class C1ViewScrollerDesignerForm : C1BaseItemEditorForm
    {
        #region ** fields

        C1.Web.iPhone.C1ViewScroller.C1ViewScroller _pickerView;
        MemoryStream _clipboardDataBuffer;
        C1ItemInfo _clipboardItemInfo;

        /// <summary>
        /// Maps each ItemType to its C1ItemInfo. Filled by FillAvailableControlItems and read by
        /// SyncUI.
        /// </summary>
        Hashtable _itemsInfoByItemType = new Hashtable();
        const string NEW_LINE = "\r\n";
        private System.ComponentModel.IContainer components;

        #endregion

        #region ** constructor

        public C1ViewScrollerDesignerForm(C1.Web.iPhone.C1ViewScroller.C1ViewScroller launchPad) : base(launchPad)
        {
            _pickerView = launchPad;
            InitializeComponent();
        }
        #endregion


        #region ** methods

        /// <summary>
        /// Gets a value indicating whether allow to open Control Markup dialog.
        /// </summary>
        protected override bool AllowControlPreview
        {
            get
            {
                return false;
            }
        }
        #region ** helpers

        /// <summary>
        /// Defines the type of the control items.
        /// </summary>
        private enum ItemType
        {
            Item,
            ViewScroller
        }

        /// <summary>
        /// Anything that is not a C1ScrollerItem is treated as the control itself.
        /// </summary>
        private ItemType GetItemType(object obj)
        {
            ItemType itemType = ItemType.Item;
            if (obj is C1ScrollerItem)
            {
                itemType = ItemType.Item;
            }
            else
            {
                itemType = ItemType.ViewScroller;
            }
            return itemType;
        }

        /// <summary>
        /// Loads the specified control and fills the tree by child elements .
        /// </summary>
        /// <param name="mainTreeView">The tree to fill.</param>
        protected override void LoadControl(TreeView mainTreeView)
        {
            // Rebuilds the whole tree from the control's items, keeping their order. The control
            // node is selected first.
            mainTreeView.BeginUpdate();
            mainTreeView.Nodes.Clear();
            TreeNode controlNode = CreateTreeNode(ItemType.ViewScroller, _pickerView);
            foreach (C1ScrollerItem item in _pickerView.Items)
            {
                TreeNode itemNode = CreateTreeNode(ItemType.Item, item);
                controlNode.Nodes.Add(itemNode);
            }
            mainTreeView.Nodes.Add(controlNode);
            mainTreeView.SelectedNode = mainTreeView.Nodes[0];
            mainTreeView.ExpandAll();
            mainTreeView.EndUpdate();
        }

        private TreeNode CreateTreeNode(ItemType itemType, object obj)
        {
            TreeNode node = new TreeNode();
            C1ItemInfo itemInfo = GetItemInfo(itemType);
            string text = "unknown";
            switch (itemType)
            {
                case ItemType.ViewScroller:
                    C1.Web.iPhone.C1ViewScroller.C1ViewScroller control = (C1.Web.iPhone.C1ViewScroller.C1ViewScroller)obj;
                    // A null ID shows the default text "C1ViewScroller".
                    text = control.ID == null ? itemInfo.DefaultNodeText : control.ID.ToString();
                    break;
                case ItemType.Item:
                    C1ScrollerItem item = (C1ScrollerItem)obj;
                    text = item.Text;
                    break;
            }

            // populate base tag properties
            C1NodeInfo nodeInfo = new C1NodeInfo(obj, itemInfo, text);
            SetNodeAttributes(node, nodeInfo);

            return node;
        }


        /// <summary>
        /// Gets the list of registered types for those items
        /// are allowed to be inserted, deleted etc.
        /// </summary>
        /// <returns>Returns list of <see cref="C1ItemInfo">ItemInfo</see> objects.</returns>
        protected override List<C1ItemInfo> FillAvailableControlItems()
        {
            List<C1ItemInfo> availableItems = new List<C1ItemInfo>();
            C1ItemInfo item;
            // control

            item = new C1ItemInfo();
            item.ItemType = ItemType.ViewScroller;
            item.EnableChildItems = false;
            item.NodeImage = Resources.GroupIco;
            item.DefaultNodeText = "C1ViewScroller";
            item.ContextMenuStripText = "ViewScroller";
            // The control's own entry is hidden and is not a default, so the user can only add the
            // Item type.
            item.Visible = false;
            item.Default = false;
            availableItems.Add(item);
            _itemsInfoByItemType[ItemType.ViewScroller] = item;

            // item

            item = new C1ItemInfo();
            item.ItemType = ItemType.Item;
            item.EnableChildItems = false;
            item.NodeImage = Resources.PickerItemIco;
            item.ContextMenuStripText = "Item";
            item.DefaultNodeText = "Item";
            item.Visible = true;
            item.Default = true;
            availableItems.Add(item);
            _itemsInfoByItemType[ItemType.Item] = item;
            
            return availableItems;
        }



        /// <summary>
        /// Updates the controls on data changes (depending on context node).
        /// </summary>
        /// <param name="itemInfo">The context node tag.</param>
        /// <param name="parentItemInfo">The parent node tag.</param>
        /// <param name="previousItemInfo">The previous sibling node tag.</param>
        protected override void SyncUI(C1ItemInfo itemInfo, C1ItemInfo parentItemInfo, C1ItemInfo previousItemInfo)
        {
            // Items are added or pasted only under the control node. Only item nodes can be
            // inserted next to, copied, cut, deleted or moved. Nesting and type changes are off.
            AllowAdd = (ItemType)itemInfo.ItemType == ItemType.ViewScroller;
            AllowInsert = (ItemType)itemInfo.ItemType == ItemType.Item;
            AllowChangeType = false;
            AllowCopy = (ItemType)itemInfo.ItemType == ItemType.Item;
            AllowCut = (ItemType)itemInfo.ItemType == ItemType.Item;
            AllowPaste = (ItemType)itemInfo.ItemType == ItemType.ViewScroller;
            AllowDelete = (ItemType)itemInfo.ItemType == ItemType.Item;
            // Also allows renaming the control node.
            AllowRename = (ItemType)itemInfo.ItemType != ItemType.ViewScroller;
            AllowMoveUp = (ItemType)itemInfo.ItemType == ItemType.Item;
            AllowMoveDown = (ItemType)itemInfo.ItemType == ItemType.Item;
            AllowMoveLeft = false;
            AllowMoveRight = false;

            base.SyncUI(itemInfo, parentItemInfo, previousItemInfo);

            // Runs after base.SyncUI, so that "last used" type always falls back to Item, the only
            // creatable type.
            _lastAddedItemInfo = (C1ItemInfo)_itemsInfoByItemType[ItemType.Item];
            _lastInsertedItemInfo = (C1ItemInfo)_itemsInfoByItemType[ItemType.Item];
            _lastChangedItemInfo = (C1ItemInfo)_itemsInfoByItemType[ItemType.Item];
        }



        /// <summary>
        /// Performs custom logic on PropertyValueChanged event.
        /// </summary>
        /// <param name="changedGridItem">The grid item whose value has changed.</param>
        /// <param name="selectedNode">The currently selected tree node.</param>
        protected override void OnPropertyGridPropertyValueChanged(GridItem changedGridItem, TreeNode selectedNode)
        {
            object controlElement = ((C1NodeInfo)selectedNode.Tag).Element;
            if (controlElement != null)
            {
                // change node name for ViewScroller
                if (controlElement is C1.Web.iPhone.C1ViewScroller.C1ViewScroller && changedGridItem.PropertyDescriptor.Name == "ID")
                {
                    if (selectedNode.Text != changedGridItem.Value.ToString())
                    {
                        selectedNode.Text = changedGridItem.Value.ToString();
                    }
                }
                // change node name for ScrollerItem
                if (controlElement is C1ScrollerItem && changedGridItem.PropertyDescriptor.Name == "Name")
                {
                    if (selectedNode.Text != changedGridItem.Value.ToString())
                    {
                        selectedNode.Text = changedGridItem.Value.ToString();
                    }
                }
                // change node name for Item
                if (controlElement is C1ScrollerItem && changedGridItem.PropertyDescriptor.Name == "Text")
                {
                    if (selectedNode.Text != changedGridItem.Value.ToString())
                    {
                        selectedNode.Text = changedGridItem.Value.ToString();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Performs custom XML save action.
        /// </summary>
        protected override void SaveToXML(string fileName)
        {
            try
            {
                // Load and save errors are shown to the user, not thrown, so the dialog stays
                // open.
                _pickerView.SaveLayout(fileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Performs custom XML load action.
        /// </summary>
        protected override void LoadFromXML(string fileName)
        {
            try
            {
                _pickerView.LoadLayout(fileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Inserts the new control element in associated item.
        /// </summary>
        /// <param name="item">The control element to be inserted.</param>        
        /// <param name="ownerItem">The control element to be used as owner.</param>
        /// <param name="destinationIndex">Index of destination item.</param>
        protected override void Insert(object item, object ownerItem, int destinationIndex)
        {
            try
            {
                // An index of -1 means append at the end of the control's item list.
                if (ownerItem is C1.Web.iPhone.C1ViewScroller.C1ViewScroller && item is C1ScrollerItem)
                {
                    ((C1.Web.iPhone.C1ViewScroller.C1ViewScroller)ownerItem).Items.Insert(destinationIndex == -1 ? ((C1.Web.iPhone.C1ViewScroller.C1ViewScroller)ownerItem).Items.Count : destinationIndex, (C1ScrollerItem)item);
                }
                else
                {
                    MessageBox.Show("Can't insert item, dest:" + ownerItem.GetType() + ", src:" + item.GetType());
                }
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Removes the specified control element from the associated item list.
        /// </summary>
        /// <param name="item">The control element to be removed.</param>        
        /// <param name="ownerItem">The control element to be used as owner.</param>
        protected override void Delete(object item, object ownerItem)
        {
            try
            {
                if (ownerItem is C1.Web.iPhone.C1ViewScroller.C1ViewScroller && item is C1ScrollerItem)
                {
                    ((C1.Web.iPhone.C1ViewScroller.C1ViewScroller)ownerItem).Items.RemoveAt(((C1ScrollerItem)item).Index);
                }
                else
                {
                    // This message casts item to C1ScrollerItem, so a non-item here throws and the
                    // catch below swallows it.
                    MessageBox.Show("Can't remove item, dest:" + ownerItem.GetType() + ", src:" + item.GetType() + ", " + ((C1ScrollerItem)item).Index);
                }
            }
            catch(Exception)
            {
            }
        }


        /// <summary>
        /// Copy the specified control element.
        /// </summary>
        /// <param name="item">The control element to copy.</param>
        /// <param name="itemInfo">The <see cref="C1ItemInfo"/> instance.</param>
        protected override void Copy(object item, C1ItemInfo itemInfo)
        {
            // Copy serializes the item into a reused in-memory buffer instead of keeping a
            // reference. Each paste then builds a fresh, independent item.
            if (_clipboardDataBuffer == null)
            {
                _clipboardDataBuffer = new MemoryStream();
            }
            C1.Web.iPhone.C1ViewScroller.C1ViewScrollerSerializer layout = new C1.Web.iPhone.C1ViewScroller.C1ViewScrollerSerializer(item);
            // Truncates the buffer so an earlier, longer copy leaves no bytes behind.
            _clipboardDataBuffer.SetLength(0);
            layout.SaveLayout(_clipboardDataBuffer);
            _clipboardItemInfo = itemInfo;
            ClipboardData = true;
        }

        /// <summary>
        /// Pastes the specified control node in context node.
        /// </summary>
        /// <param name="destinationNode">The destination node.</param>
        protected override void Paste(TreeNode destinationNode)
        {
            // create node info and bind control element
            C1NodeInfo nodeInfo = CreateNodeInfo(_clipboardItemInfo, destinationNode.Nodes);
            C1.Web.iPhone.C1ViewScroller.C1ViewScrollerSerializer layout = new C1.Web.iPhone.C1ViewScroller.C1ViewScrollerSerializer(nodeInfo.Element);
            // The buffer is left at its end after saving or an earlier paste, so it is rewound
            // before every load.
            _clipboardDataBuffer.Seek(0, SeekOrigin.Begin);
            layout.LoadLayout(_clipboardDataBuffer, LayoutType.All);

            // Index -1 appends, so the new tree node is added last to match it.
            Insert(nodeInfo.Element, ((C1NodeInfo)destinationNode.Tag).Element, -1);
            
            // create and append tree node
            TreeNode newNode = CreateTreeNode((ItemType)_clipboardItemInfo.ItemType, nodeInfo.Element);

            destinationNode.Nodes.Add(newNode);
            destinationNode.ExpandAll();
        }

        /// <summary>
        /// Gets the itemInfo by type.
        /// </summary>
        /// <param name="itemType">Type of the item.</param>
        /// <returns>Returns the <see cref="C1ItemInfo"/> instance.</returns>
        private C1ItemInfo GetItemInfo(ItemType itemType)
        {
            foreach (C1ItemInfo info in ItemsInfo)
            {
                if ((ItemType)info.ItemType == itemType)
                {
                    return info;
                }
            }
            // Null when the type is not registered. CreateTreeNode then fails when it reads
            // DefaultNodeText.
            return null;
        }

        /// <summary>
        /// Creates the node info and instantiates the specified control element.
        /// </summary>
        /// <param name="itemInfo">The <see cref="C1ItemInfo"/> instance.</param>
        /// <param name="nodesList"><see cref="TreeNodeCollection"/> instance specified the list of nodes to create default node text.</param>
        /// <returns>Returns the <see cref="C1NodeInfo"/> instance.</returns>
        protected override C1NodeInfo CreateNodeInfo(C1ItemInfo itemInfo, TreeNodeCollection nodesList)
        {
            object element = null;

            ItemType itemType = (ItemType)itemInfo.ItemType;
            
            // Gets the next unused numbered text based on the type's default text among the
            // sibling nodes.
            string defaultNodeText = GetNextItemTextId(itemInfo.DefaultNodeText, nodesList);

            switch (itemType)
            {
                case ItemType.Item:

                    element = new C1ScrollerItem();
                    ((C1ScrollerItem)element).Text = defaultNodeText;
                    break;
            }
            if (element != null)
            {
                return new C1NodeInfo(element, itemInfo, defaultNodeText);
            }
            else
            {
                // Only items can be created. The control type yields null.
                return null;
            }
        }

        protected override void OnTreeViewAfterLabelEdit(NodeLabelEditEventArgs e, TreeNode selectedNode)
        {
            bool newCancelEdit = e.CancelEdit;
            FinishLabelEdit(e.Node, e.Label, ref newCancelEdit);
            e.CancelEdit = newCancelEdit;
        }

        private void FinishLabelEdit(TreeNode node, string text, ref bool cancelEdit)
        {
            string newText = "";
            // The edited property is ID for the control and Text for an item.
            string propText = "ID";
            object element = ((C1NodeInfo)node.Tag).Element;
            C1ItemInfo item = ((C1NodeInfo)node.Tag).ItemInfo;

            // A null label means the edit was cancelled, so the element's current value is written
            // back unchanged.
            if (text != null)
            {
                newText = text;
            }
            else
            {
                if (element is C1.Web.iPhone.C1ViewScroller.C1ViewScroller)
                {
                    newText = ((C1.Web.iPhone.C1ViewScroller.C1ViewScroller)element).ID == null ? "" : ((C1.Web.iPhone.C1ViewScroller.C1ViewScroller)element).ID.ToString();
                }
                else if (element is C1ScrollerItem)
                {
                    newText = ((C1ScrollerItem)element).Text;
                }
            }

            if (element is C1.Web.iPhone.C1ViewScroller.C1ViewScroller)
            {
                propText = "ID";
            }
            else if (element is C1ScrollerItem)
            {
                propText = "Text";
            }

            // Set through the property descriptor, so the designer's change handling sees the new
            // value.
            TypeDescriptor.GetProperties(element)[propText].SetValue(element, newText);

            RefreshPropertyGrid();

            node.Text = newText;
        }
        #endregion

        #region ** Control Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region ** Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // C1ViewScrollerDesignerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(492, 516);
            this.Name = "C1ViewScroller Designer Form";
            this.Text = C1Localizer.GetString("C1ViewScroller.DesignerForm.Text");
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion

    }
}
