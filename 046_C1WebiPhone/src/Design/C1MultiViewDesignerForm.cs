/*
 * Provides a Windows Forms tree editor for one multi-view control and its views. LoadControl
 * builds a two-level tree, with the multi-view as the single root and one child per view, and tags
 * each node with a C1NodeInfo holding the element and its item info from
 * FillAvailableControlItems. SyncUI enables commands according to whether the selected item is a
 * view or the multi-view. Copy serializes a view into an in-memory buffer that Paste later loads
 * into a newly created view, so Paste depends on an earlier Copy. Label edits are written back to
 * the element's ID or Text through its property descriptor.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace C1.Web.iPhone.Design
{
    using C1.Web.iPhone.C1MultiView;

    public class C1MultiViewDesignerForm : C1BaseItemEditorForm
    {
        private const string NEW_LINE = "\r\n";
        /// <summary>
        /// The control being edited; tree building, inserts, deletes and XML load/save all act on
        /// it.
        /// </summary>
        private C1MultiView _multiPage;
        /// <summary>
        /// Created on the first Copy and reused afterwards; it holds only the most recently copied
        /// item.
        /// </summary>
        private MemoryStream _clipboardDataBuffer;
        /// <summary>
        /// Item info of the last copied element, which Paste uses to create and type the new node.
        /// </summary>
        private C1ItemInfo _clipboardItemInfo;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// These values are stored in C1ItemInfo.ItemType and cast back for comparison; GetItemType
        /// never yields None.
        /// </summary>
        private enum ItemType
        {
            None,
            View,        // C1View
            MultiView    // C1MultiView

        }

        public C1MultiViewDesignerForm(C1MultiView multiPage)
            : base(multiPage)
        {
            // _multiPage is assigned before InitializeComponent, so it is set even if layout setup
            // throws; that error is shown in a message box instead of propagating.
            try
            {
                _multiPage = multiPage;

                InitializeComponent();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }


        }

        protected override bool AllowControlPreview
        {
            get
            {
                return false;
            }
        }



        /// <summary>
        /// Clearing the nodes first lets this rebuild the whole tree on each call, and
        /// BeginUpdate/EndUpdate keep the view from repainting during the rebuild.
        /// </summary>
        protected override void LoadControl(TreeView mainTreeView)
        {
            mainTreeView.BeginUpdate();

            mainTreeView.Nodes.Clear();

            TreeNode pageNode = new TreeNode();
            // GetItemType returns MultiView here, so the root takes the hidden MultiView entry's
            // image and its fallback text "C1MultiView" when ID is null.
            C1ItemInfo itemInfo = GetItemInfo(GetItemType(_multiPage));
            string nodeText = (_multiPage.ID == null) ? itemInfo.DefaultNodeText : _multiPage.ID.ToString();
            C1NodeInfo nodeInfo = new C1NodeInfo(_multiPage, itemInfo, nodeText);
            SetNodeAttributes(pageNode, nodeInfo);
            foreach (C1View item in _multiPage.Views)
            {
                TreeNode node = new TreeNode();

                // View nodes show the view's Text, not its ID.
                nodeText = item.Text;

                itemInfo = GetItemInfo(GetItemType(item));

                nodeInfo = new C1NodeInfo(item, itemInfo, nodeText);

                SetNodeAttributes(node, nodeInfo);

                pageNode.Nodes.Add(node);
            }

            mainTreeView.Nodes.Add(pageNode);
            // The root is always at index 0 because the node list was cleared above.
            mainTreeView.SelectedNode = mainTreeView.Nodes[0];
            mainTreeView.ExpandAll();

            mainTreeView.EndUpdate();
        }

        /// <summary>
        /// Returns the first ItemsInfo entry whose stored type equals itemType, or null when none
        /// matches.
        /// </summary>
        private C1ItemInfo GetItemInfo(ItemType itemType)
        {
            foreach (C1ItemInfo itemInfo in ItemsInfo)
            {
                if ((ItemType)itemInfo.ItemType == itemType)
                {
                    return itemInfo;
                }
            }
            return null;
        }

        private ItemType GetItemType(Object obj)
        {
            // Starting from View means any object that is neither a C1View nor a C1MultiView is
            // classed as a View.
            ItemType type = ItemType.View;
            if (obj is C1View)
            {
                type = ItemType.View;
            }
            else if (obj is C1MultiView)
            {
                type = ItemType.MultiView;
            }
            return type;
        }

        /// <summary>
        /// Two entries: View is visible and the default, and MultiView is neither; LoadControl
        /// still uses the MultiView entry's image and default text for the root.
        /// </summary>
        protected override System.Collections.Generic.List<C1ItemInfo> FillAvailableControlItems()
        {
            System.Collections.Generic.List<C1ItemInfo> result = new System.Collections.Generic.List<C1ItemInfo>();

            //Add root item info
            C1ItemInfo rootItem = new C1ItemInfo();
            rootItem.ItemType = ItemType.View;
            rootItem.EnableChildItems = true;
            rootItem.ContextMenuStripText = "View";
            rootItem.NodeImage = Properties.Resources.RootItemIco;
            rootItem.DefaultNodeText = "C1View";
            rootItem.Visible = true;
            rootItem.Default = true;

            result.Add(rootItem);

            //Add group-item info
            rootItem = new C1ItemInfo();
            rootItem.ItemType = ItemType.MultiView;
            rootItem.EnableChildItems = true;
            rootItem.ContextMenuStripText = "MultiView";
            rootItem.NodeImage = Properties.Resources.GroupIco;
            rootItem.DefaultNodeText = "C1MultiView";
            rootItem.Visible = false;
            rootItem.Default = false;

            result.Add(rootItem);

            return result;
        }

        protected override void SyncUI(C1ItemInfo itemInfo, C1ItemInfo parentItemInfo, C1ItemInfo previousItemInfo)
        {
            // With the root multi-view selected, only add, paste and rename are enabled; with a
            // view selected, copy, cut, delete, rename and move up/down are enabled; insert, type
            // change and left/right moves stay off in both cases.
            AllowAdd = ((ItemType)itemInfo.ItemType == ItemType.MultiView);

            AllowInsert = false;

            AllowChangeType = false;

            AllowCopy = ((ItemType)itemInfo.ItemType == ItemType.View);

            AllowPaste = ((ItemType)itemInfo.ItemType == ItemType.MultiView);

            AllowCut = ((ItemType)itemInfo.ItemType == ItemType.View);

            AllowDelete = ((ItemType)itemInfo.ItemType == ItemType.View);

            AllowRename = true;

            AllowMoveUp = ((ItemType)itemInfo.ItemType == ItemType.View);
            AllowMoveDown = ((ItemType)itemInfo.ItemType == ItemType.View);

            AllowMoveLeft = false;
            AllowMoveRight = false;

            //Lets the base members take their share of updating our UI controls
            //including updating (refreshing) the menus.
            base.SyncUI(itemInfo, parentItemInfo, previousItemInfo);
        }

        protected override void Copy(Object item, C1ItemInfo itemInfo)
        {
            if (_clipboardDataBuffer == null)
            {
                _clipboardDataBuffer = new MemoryStream();
            }

            C1MultiViewSerializer lSerializer = new C1MultiViewSerializer(item, _multiPage);
            // Truncating before saving discards the previous copy, so a shorter item does not
            // leave stale bytes behind.
            _clipboardDataBuffer.SetLength(0);
            lSerializer.SaveLayout(_clipboardDataBuffer);

            _clipboardItemInfo = itemInfo;

            //Update state of the paste-menu-item.
            ClipboardData = true;
        }

        protected override void Paste(TreeNode destinationNode)
        {
            // The new view is created empty with generated text, and the stored layout is then
            // loaded over it.
            C1NodeInfo nodeInfo = CreateNodeInfo(_clipboardItemInfo, destinationNode.Nodes);

            C1MultiViewSerializer lSerializer = new C1MultiViewSerializer(nodeInfo.Element, _multiPage);
            // SaveLayout left the stream position at the end, so it is rewound before reading.
            _clipboardDataBuffer.Seek(0, SeekOrigin.Begin);
            lSerializer.LoadLayout(_clipboardDataBuffer, LayoutType.All);
            Insert(nodeInfo.Element, ((C1NodeInfo)destinationNode.Tag).Element, -1);

            // The node is built after loading, so its text reflects the Text restored from the
            // buffer.
            TreeNode newNode = CreateTreeNode((ItemType)_clipboardItemInfo.ItemType, nodeInfo.Element);

            //Check "Clicked Before" or "Inside"?

            C1View view;
            // Pasting onto a view inserts before it. For example, pasting on the view at index 2
            // gives the new view index 2 and moves the target to 3, so inserting the node at
            // view.Index keeps the tree order matching Views.
            if (((C1NodeInfo)destinationNode.Tag).Element is C1View)
            {
                view = nodeInfo.Element as C1View;
                if (view != null)
                {
                    //insert root item BEFORE the destination
                    destinationNode = destinationNode.Parent;
                    destinationNode.Nodes.Insert(view.Index, newNode);

                    destinationNode.ExpandAll();
                    newNode.TreeView.SelectedNode = newNode;
                }
            }
            else
            {
                // Pasting onto the root appends the node at the end of its children.
                destinationNode.Nodes.Add(newNode);
                destinationNode.ExpandAll();
            }
        }

        private TreeNode CreateTreeNode(ItemType itemType, Object obj)
        {
            TreeNode node = new TreeNode();

            C1ItemInfo itemInfo = GetItemInfo(itemType);

            // This text remains only for an item type with no case below.
            string nodeText = "unknown";
            switch (itemType)
            {
                case ItemType.MultiView:
                    {
                        C1MultiView page = (C1MultiView)obj;
                        nodeText = (page.ID == null) ? itemInfo.DefaultNodeText : page.ID.ToString();
                        break;
                    }
                case ItemType.View:
                    {
                        C1View view = (C1View)obj;
                        nodeText = view.Text;
                        break;
                    }
            }
            C1NodeInfo nodeInfo = new C1NodeInfo(obj, itemInfo, nodeText);
            SetNodeAttributes(node, nodeInfo);

            return node;
        }

        protected override C1NodeInfo CreateNodeInfo(C1ItemInfo itemInfo, TreeNodeCollection nodesList)
        {
            // Requires _multiPage to be sited; returns null when no designer host is available.
            IDesignerHost host = (IDesignerHost)_multiPage.Site.GetService(typeof(IDesignerHost));
            if (host != null)
            {
                // A C1View is created whatever itemInfo says, and creating it through the host
                // adds it to the design container.
                C1View view = (C1View)host.CreateComponent(typeof(C1View));
                // The text is derived from the item's default text and the destination's existing
                // nodes.
                string text = GetNextItemTextId(itemInfo.DefaultNodeText, nodesList);
                view.Text = text;
                return new C1NodeInfo(view, itemInfo, text);
            }
            return null;
        }

        /// <summary>
        /// Add an item on page
        /// </summary>
        /// <param name="pageView">item that need adding(searching in designer or creating new )</param>
        /// <param name="destinationItem">destination item(BEFORE or INSIDE)</param>
        protected override void Insert(object pageView, object destinationItem, int destinationIndex)
        {
            try
            {
                // When the destination is a view, the new view goes into _multiPage.Views at that
                // view's index, placing it before the view; otherwise the destination multi-view's
                // index is used. Errors are shown with their stack trace, not rethrown.
                if (destinationItem is C1View)
                {
                    _multiPage.Views.AddAt(((C1View)destinationItem).Index, (C1View)pageView);
                }
                else
                {
                    ((C1MultiView)destinationItem).Views.AddAt(destinationIndex, (C1View)pageView);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + "," + e.StackTrace);
            }
        }

        /// <summary>
        /// Remove item from page
        /// </summary>
        /// <param name="item">item to remove</param>
        /// <param name="ownerItem">its owner item</param>
        protected override void Delete(object item, object ownerItem)
        {
            try
            {
                // Removal always targets _multiPage's Controls collection; ownerItem is not
                // consulted.
                _multiPage.Controls.Remove((C1View)item);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + "," + e.StackTrace);
            }
        }

        protected override void SaveToXML(string fileName)
        {
            try
            {
                // Layout save and load delegate to the control, and any failure appears in an
                // error dialog owned by this form.
                _multiPage.SaveLayout(fileName);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(this, e.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void LoadFromXML(string fileName)
        {

            try
            {
                _multiPage.LoadLayout(fileName);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(this, e.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void OnTreeViewAfterLabelEdit(NodeLabelEditEventArgs e, TreeNode selectedNode)
        {
            // CancelEdit is a property and cannot be passed by ref, so it is copied to a local and
            // written back after the edit is processed.
            bool cancelEdit = e.CancelEdit;
            FinishLabelEdit(e.Node, e.Label, ref cancelEdit);
            e.CancelEdit = cancelEdit;
        }

        /// <summary>
        /// Label is null when the user cancels the edit; the value then falls back to the
        /// multi-view's current ID, or "" if it has none, or to the view's current Text. An empty
        /// view Text is replaced by a name generated from the default text and the node's siblings,
        /// or from its own children when it has no parent.
        /// </summary>
        private void FinishLabelEdit(TreeNode node, string text, ref bool cancelEdit)
        {
            string value = "";
            string key = "ID";

            Object objct = ((C1NodeInfo)node.Tag).Element;
            C1ItemInfo info = ((C1NodeInfo)node.Tag).ItemInfo;

            if (text != null)
            {
                value = text;
            }
            else if (objct is C1MultiView)
            {
                value = (((C1MultiView)(objct)).ID == null) ? "" : ((C1MultiView)(objct)).ID.ToString();
            }
            else if (objct is C1View)
            {
                if (String.IsNullOrEmpty(((C1View)(objct)).Text) == false)
                {
                    value = ((C1View)(objct)).Text;
                }

                if (String.IsNullOrEmpty(value))
                {
                    if (node.Parent == null)
                    {
                        value = GetNextItemTextId(info.DefaultNodeText, node.Nodes);
                    }
                    else
                    {
                        value = GetNextItemTextId(info.DefaultNodeText, node.Parent.Nodes);
                    }
                }
            }

            // The multi-view is renamed through ID and a view through Text; any other element
            // keeps the key "ID".
            if (objct is C1MultiView)
            {
                key = "ID";
            }
            else if (objct is C1View)
            {
                key = "Text";
            }


            // Setting the value through the property descriptor lets the designer track the
            // change; the property grid and node text are then updated to match.
            TypeDescriptor.GetProperties(objct)[key].SetValue(objct, value);
            RefreshPropertyGrid();
            node.Text = value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // C1MultiViewDesignerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(492, 516);
            this.Name = "C1MultiView Designer Form";
            this.Text = C1Localizer.GetString("C1MultiView.DesignerForm.Text");
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
