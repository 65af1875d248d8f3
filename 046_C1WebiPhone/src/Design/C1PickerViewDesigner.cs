/*
 * Gives a C1PickerView design-time support: a designer, a smart tag with an "OpenBuilder" action,
 * and a tree-based editor form. OpenBuilder records the current list of pickers and shows the form
 * through ShowControlEditorForm, which wraps the edit in a designer transaction; on any result
 * other than OK the recorded list is put back. The form shows three levels (the picker view, its
 * pickers and each picker's items). Every tree node carries a C1NodeInfo that points at the live
 * object, so edits in the tree or the property grid change the control directly. Copy and paste
 * work by serializing an element into an in-memory stream with C1PickerViewSerializer and
 * deserializing it into a newly created element.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using System.Web.UI;
using C1.Web.iPhone.C1PickerView;
using System.Drawing;

namespace C1.Web.iPhone.Design
{
    using C1PickerView = global::C1.Web.iPhone.C1PickerView.C1PickerView;

    /// <summary>
    /// Tells the design host to give this designer a preview instance of the control to render.
    /// </summary>
    [SupportsPreviewControl(true)]
    public class C1PickerViewDesigner : ControlDesigner
    {
        private C1PickerView _pickerView;
        private DesignerActionListCollection _actions;

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            this._pickerView = (C1PickerView)component;
        }


        public override DesignerActionListCollection ActionLists
        {
            get
            {
                if (_actions == null)
                {
                    _actions = new DesignerActionListCollection();
                    _actions.AddRange(base.ActionLists);
                    _actions.Add(new C1PickerViewActionList(this));
                }

                return _actions;
            }
        }

        /// <summary>
        /// The snapshot holds only the picker references and their order. If the form is cancelled,
        /// membership and order are restored, but changes made inside a picker (its name or items)
        /// are not undone.
        /// </summary>
        public void OpenBuilder()
        {     
            var pickers = new System.Collections.Generic.List<C1Picker>();
            foreach (C1Picker picker in _pickerView.Pickers)
            {
                pickers.Add(picker);
            }     
            var form = new C1PickerViewDesignerForm(_pickerView);
            var res = ShowControlEditorForm(_pickerView, form);
            // Clearing and re-adding in the recorded order puts the Pickers collection back
            // exactly as it was before the form opened.
            if (!res)
            {
                _pickerView.Pickers.Clear();
                foreach (var picker in pickers)
                {
                    _pickerView.Pickers.Add(picker);
                }
            }
            
        }


        /// <summary>
        /// Shows an editor form for a component and returns true only for DialogResult.OK. For a
        /// sited component the edit runs inside an "EditControl" transaction: OK commits it and
        /// raises ComponentChanged, and any other result cancels it. With no IUIService the result
        /// is treated as None, so the transaction is cancelled. An unsited component gets a plain
        /// modal ShowDialog.
        /// </summary>
        public bool ShowControlEditorForm(object control, Form editorForm)
        {
            DialogResult result;
            IServiceProvider site = ((System.ComponentModel.IComponent)control).Site;
            if (site != null)
            {
                IDesignerHost host = (IDesignerHost)site.GetService(typeof(IDesignerHost));
                DesignerTransaction transaction = host.CreateTransaction("EditControl");

                try
                {
                    System.Windows.Forms.Design.IUIService uiService;
                    IComponentChangeService changeService;
                    uiService = (System.Windows.Forms.Design.IUIService)site.GetService(typeof(System.Windows.Forms.Design.IUIService));
                    changeService = (IComponentChangeService)site.GetService(typeof(IComponentChangeService));
                    if (uiService != null)
                    {
                        // The changing notification is raised before the dialog opens, so the host
                        // sees the component's state before any edits.
                        changeService.OnComponentChanging(control, null);
                        result = uiService.ShowDialog(editorForm);
                    }
                    else
                    {
                        result = DialogResult.None;
                    }
                    if (result == DialogResult.OK)
                    {
                        changeService.OnComponentChanged(control, null, null, null);
                        transaction.Commit();
                    }
                    else
                    {
                        transaction.Cancel();
                    }
                }
                finally
                {
                    // The transaction is disposed even if showing the form throws.
                    if (transaction != null)
                    {

                        ((IDisposable)transaction).Dispose();
                    }
                }

            }
            else
            {
                result = editorForm.ShowDialog();
            }

            // The form is disposed on every path, so a caller cannot reuse it after this call.
            editorForm.Dispose();

            editorForm = null;

            return result == DialogResult.OK;
        }

        public override string GetDesignTimeHtml(DesignerRegionCollection regions)
        {
            return base.GetDesignTimeHtml(regions);
        }
        /// <summary>
        /// Raises a changing/changed pair with no member descriptor for the whole picker view, so
        /// the host treats it as modified.
        /// </summary>
        internal void NotifyChanged()
        {
            if (_pickerView == null)
                return;

            IComponentChangeService cs = (IComponentChangeService)GetService(typeof(IComponentChangeService));
            if (cs != null)
            {
                cs.OnComponentChanging(_pickerView, null);
                cs.OnComponentChanged(_pickerView, null, null, null);
            }
        }
    }

    /// <summary>
    /// Smart-tag list for the picker view: one "OpenBuilder" command followed by the base items.
    /// </summary>
    class C1PickerViewActionList : BaseDesignerActionList
    {
        C1PickerView _tabBarControllerBase;
        DesignerActionItemCollection _actions;

        public C1PickerViewActionList(C1PickerViewDesigner designer)
            : base (designer)
        {
            this._tabBarControllerBase = Component as C1PickerView;
        }


        /// <summary>
        /// Called by name through the DesignerActionMethodItem below, so the method name must keep
        /// matching the "OpenBuilder" string passed there.
        /// </summary>
        public void OpenBuilder()
        {
            var designer = Designer as C1PickerViewDesigner;
           
            designer.OpenBuilder();
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            if (_actions == null)
            {
                _actions = new DesignerActionItemCollection();
                // The final true also exposes the command as a designer verb, in addition to its
                // place in the smart-tag panel.
                _actions.Add(new DesignerActionMethodItem(this, "OpenBuilder", C1Localizer.GetString("C1PickerView.SmartTag.OpenBuilder"), "", C1Localizer.GetString("C1PickerView.SmartTag.OpenBuilderDescription"), true));
                this.AddBaseSortedActionItems(_actions);
            }
            return _actions;
        }
    }

    public class C1PickerViewDesignerForm : C1BaseItemEditorForm
    {
        #region ** c-tor and fields

        private const string NEW_LINE = "\r\n";
        /// <summary>
        /// The three tree levels. Each value is stored in C1ItemInfo.ItemType as an object and cast
        /// back wherever it is compared.
        /// </summary>
        enum ItemType
        {
            Item,
            Picker,
            PickerView
        }

        /// <summary>
        /// Maps each ItemType to its C1ItemInfo. It is filled by FillAvailableControlItems and read
        /// with casts in SyncUI, so it must be filled before SyncUI runs.
        /// </summary>
        Hashtable _itemsInfoByItemType = new Hashtable();
        private C1PickerView _pickerView;
		private System.IO.MemoryStream _clipboardDataBuffer;
        private C1ItemInfo _clipboardItemInfo;
        private System.ComponentModel.IContainer components;

        

        public C1PickerViewDesignerForm(C1PickerView launchPad)
            : base(launchPad)
        {
            _pickerView = launchPad;
            InitializeComponent();
        }

        #endregion

        #region ** methods

        #region methods - overriden

        /// <summary>
        /// Returning false means the form shows no live preview of the control.
        /// </summary>
        protected override bool AllowControlPreview
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Anything that is neither a C1PickerItem nor a C1Picker, including null, is classed as
        /// PickerView.
        /// </summary>
        private ItemType GetItemType(object obj)
        {
            ItemType itemType = ItemType.Item;
            if (obj is C1PickerItem)
            {
                itemType = ItemType.Item;
            }
            else if (obj is C1Picker)
            {
                itemType = ItemType.Picker;
            }
            else
            {
                itemType = ItemType.PickerView;
            }

            return itemType;
        }

        /// <summary>
        /// Rebuilds the whole tree: one root for the picker view, one child per picker and one
        /// grandchild per item. The root is then selected and everything is expanded. BeginUpdate
        /// and EndUpdate keep the tree from redrawing once per added node.
        /// </summary>
        protected override void LoadControl(TreeView mainTreeView)
        {
            mainTreeView.BeginUpdate();
            mainTreeView.Nodes.Clear();

            TreeNode node = CreateTreeNode(ItemType.PickerView, _pickerView);

            foreach (C1Picker picker in _pickerView.Pickers)
            {
                TreeNode childNode = CreateTreeNode(ItemType.Picker, picker);
                node.Nodes.Add(childNode);
                LoadC1PickerItemChildNodes(childNode, picker);
            }         
            
            mainTreeView.Nodes.Add(node);
            mainTreeView.SelectedNode = mainTreeView.Nodes[0];
            mainTreeView.ExpandAll();           

            mainTreeView.EndUpdate();
        }

        /// <summary>
        /// Existing children are cleared first, so calling this again on a picker node does not
        /// duplicate its item nodes.
        /// </summary>
        private void LoadC1PickerItemChildNodes(TreeNode pickerNode, C1Picker picker)
        {
            pickerNode.Nodes.Clear();
            foreach (C1PickerItem item in picker.Items)
            {
                TreeNode childNode = CreateTreeNode(ItemType.Item, item);
                pickerNode.Nodes.Add(childNode);
            }
        }
        /// <summary>
        /// The node's text comes from the property that each level displays: ID for the picker
        /// view, Name for a picker and Text for an item. These are the same properties that label
        /// editing and the property grid handler keep in sync.
        /// </summary>
        private TreeNode CreateTreeNode(ItemType itemType, object obj)
        {
            TreeNode treeNode = new TreeNode();

            C1ItemInfo itemInfo = GetItemInfo(itemType);
            string nodeText = "unknown";
            switch (itemType)
            {
                case ItemType.PickerView:
                    C1PickerView pickerView = (C1PickerView)obj;
                    // A null ID falls back to the descriptor's default text, "C1PickerView".
                    nodeText = (object)pickerView.ID == null ? itemInfo.DefaultNodeText : pickerView.ID.ToString();
                    break;
                case ItemType.Picker:
                    C1Picker picker = (C1Picker)obj;
                    nodeText = picker.Name;
                    break;
                case ItemType.Item:
                    C1PickerItem item = (C1PickerItem)obj;
                    nodeText = item.Text;
                    break;

            }

            C1NodeInfo nodeInfo = new C1NodeInfo(obj, itemInfo, nodeText);
            SetNodeAttributes(treeNode, nodeInfo);

            return treeNode;
        }

        /// <summary>
        /// Builds the three item descriptors and records each one in _itemsInfoByItemType. The
        /// picker view descriptor is marked not visible and not able to take child items. Pickers
        /// are visible and can take child items. Items are visible and are the only descriptor
        /// marked as the default.
        /// </summary>
        protected override System.Collections.Generic.List<C1ItemInfo> FillAvailableControlItems()
        {
            var itemsInfo = new System.Collections.Generic.List<C1ItemInfo>();

            C1ItemInfo pickerViewInfo = new C1ItemInfo();
            pickerViewInfo.ItemType = ItemType.PickerView;
            pickerViewInfo.EnableChildItems = false;
            pickerViewInfo.NodeImage = C1.Web.iPhone.Properties.Resources.GroupIco;
            pickerViewInfo.DefaultNodeText = "C1PickerView";
            pickerViewInfo.ContextMenuStripText = "PickerView";
            pickerViewInfo.Visible = false;
            pickerViewInfo.Default = false;
            itemsInfo.Add(pickerViewInfo);
            _itemsInfoByItemType[ItemType.PickerView] = pickerViewInfo;

            C1ItemInfo pickerInfo = new C1ItemInfo();
            pickerInfo.ItemType = ItemType.Picker;
            pickerInfo.EnableChildItems = true;
            pickerInfo.NodeImage = C1.Web.iPhone.Properties.Resources.PickerIco;
            pickerInfo.DefaultNodeText = "Picker";
            pickerInfo.ContextMenuStripText = "Picker";
            pickerInfo.Visible = true;
            pickerInfo.Default = false;
            itemsInfo.Add(pickerInfo);
            _itemsInfoByItemType[ItemType.Picker] = pickerInfo;

            C1ItemInfo pickerItemInfo = new C1ItemInfo();
            pickerItemInfo.ItemType = ItemType.Item;
            pickerItemInfo.EnableChildItems = false;
            pickerItemInfo.NodeImage = C1.Web.iPhone.Properties.Resources.PickerItemIco;
            pickerItemInfo.ContextMenuStripText = "Item";
            pickerItemInfo.DefaultNodeText = "Item";
            pickerItemInfo.Visible = true;
            pickerItemInfo.Default = true;
            itemsInfo.Add(pickerItemInfo);
            _itemsInfoByItemType[ItemType.Item] = pickerItemInfo;

            return itemsInfo;
        }

        /// <summary>
        /// Sets which commands apply to the selected level. For example, with a Picker selected,
        /// Add, Insert, Copy, Cut, Delete, Rename and both moves are enabled, and Paste is enabled
        /// only if the clipboard holds an Item. With the root selected, only Add is enabled, and
        /// Paste only if the clipboard holds a Picker. Change-type and left/right moves are always
        /// off.
        /// </summary>
        protected override void SyncUI(C1ItemInfo itemInfo, C1ItemInfo parentItemInfo, C1ItemInfo previousItemInfo)
        {
            AllowAdd = ((ItemType)itemInfo.ItemType) == ItemType.PickerView || ((ItemType)itemInfo.ItemType) == ItemType.Picker;
            AllowInsert = ((ItemType)itemInfo.ItemType) == ItemType.Picker || ((ItemType)itemInfo.ItemType) == ItemType.Item;
            AllowChangeType = false;
            AllowCopy = ((ItemType)itemInfo.ItemType) == ItemType.Picker || ((ItemType)itemInfo.ItemType) == ItemType.Item;
            AllowCut = ((ItemType)itemInfo.ItemType) == ItemType.Picker || ((ItemType)itemInfo.ItemType) == ItemType.Item;
            // Paste is allowed only where the copied element fits as a direct child: an Item under
            // a Picker, or a Picker under the picker view.
            if (_clipboardItemInfo != null && ((((ItemType)itemInfo.ItemType) == ItemType.Picker && ((ItemType)_clipboardItemInfo.ItemType) == ItemType.Item)
                || (((ItemType)itemInfo.ItemType) == ItemType.PickerView && ((ItemType)_clipboardItemInfo.ItemType) == ItemType.Picker)))
            {
                AllowPaste = true;
            }
            else
            {
                AllowPaste = false;
            }
            AllowDelete = ((ItemType)itemInfo.ItemType) == ItemType.Picker || ((ItemType)itemInfo.ItemType) == ItemType.Item;
            AllowRename = ((ItemType)itemInfo.ItemType) != ItemType.PickerView;
            AllowMoveUp = ((ItemType)itemInfo.ItemType) == ItemType.Picker || ((ItemType)itemInfo.ItemType) == ItemType.Item;
            AllowMoveDown = ((ItemType)itemInfo.ItemType) == ItemType.Picker || ((ItemType)itemInfo.ItemType) == ItemType.Item;
            AllowMoveLeft = false;
            AllowMoveRight = false;


            // The flags above are set before the base call, which uses them. The last-used
            // descriptors are assigned after it and default to the Item descriptor.
            base.SyncUI(itemInfo, parentItemInfo, previousItemInfo);

            _lastAddedItemInfo = (C1ItemInfo)_itemsInfoByItemType[ItemType.Item];
            _lastInsertedItemInfo = (C1ItemInfo)_itemsInfoByItemType[ItemType.Item];
            _lastChangedItemInfo = (C1ItemInfo)_itemsInfoByItemType[ItemType.Item];

            var allowedItems = new System.Collections.Generic.Dictionary<object, bool>();
            var recommendItems = new System.Collections.Generic.Dictionary<object, bool>();

            // Overrides per level which descriptor is used for the next add or insert, and which
            // types the context menu allows and recommends.
            switch ((ItemType)itemInfo.ItemType)
            {
                case ItemType.PickerView:
                    allowedItems[ItemType.Item] = true;
                    recommendItems[ItemType.Item] = true;
                    _lastAddedItemInfo = (C1ItemInfo)_itemsInfoByItemType[ItemType.Picker];
                    break;
                case ItemType.Picker:
                    allowedItems[ItemType.Picker] = true;
                    recommendItems[ItemType.Item] = true;
                    _lastAddedItemInfo = (C1ItemInfo)_itemsInfoByItemType[ItemType.Item];
                    _lastInsertedItemInfo = (C1ItemInfo)_itemsInfoByItemType[ItemType.Picker];
                    break;
                case ItemType.Item:
                    allowedItems[ItemType.Picker] = true;
                    recommendItems[ItemType.Picker] = true;
                    _lastInsertedItemInfo = (C1ItemInfo)_itemsInfoByItemType[ItemType.Item];
                    break;
            }
            // Both dictionaries are keyed by ItemType and decide which context-menu entries stay
            // visible.
            HideContextMenuItemsByItemType(allowedItems, recommendItems, null);
        }

        /// <summary>
        /// After a property-grid edit, the node's text is updated only when the changed property is
        /// the one that level displays and its new value differs from the current text.
        /// </summary>
        protected override void OnPropertyGridPropertyValueChanged(GridItem changedGridItem, TreeNode selectedNode)
        {

            // Perform node text accordingly to selected item properties
            object element = ((C1NodeInfo)selectedNode.Tag).Element;

            // no element -> no additional operation to be performed
           if (element == null)
                return;

            if (element is C1.Web.iPhone.C1PickerView.C1PickerView &&
                changedGridItem.PropertyDescriptor.Name == "ID"
                && selectedNode.Text != changedGridItem.Value.ToString())
            {
                selectedNode.Text = changedGridItem.Value.ToString();
            }
            if (element is C1Picker && changedGridItem.PropertyDescriptor.Name == "Name"
                && selectedNode.Text != changedGridItem.Value.ToString())
            {
                selectedNode.Text = changedGridItem.Value.ToString();
            }

            if (element is C1PickerItem && changedGridItem.PropertyDescriptor.Name == "Text"
                && selectedNode.Text != changedGridItem.Value.ToString())
            {
                selectedNode.Text = changedGridItem.Value.ToString();
            }
        }

        /// <summary>
        /// Writes the live control's layout to the file. Any failure is shown in a message box and
        /// not rethrown.
        /// </summary>
        protected override void SaveToXML(string fileName)
        {
            try
            {
                _pickerView.SaveLayout(fileName);
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message, null,
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Loads the layout from the file into the live control. Any failure is shown in a message
        /// box and not rethrown.
        /// </summary>
        protected override void LoadFromXML(string fileName)
        {
            try
            {
                _pickerView.LoadLayout(fileName);
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message, null,
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Adds an element under its parent. A destinationIndex of -1 appends, so with three
        /// pickers it inserts at index 3. Only a picker under a picker view, or an item under a
        /// picker, is accepted; any other pairing shows a message. Exceptions are swallowed.
        /// </summary>
        protected override void Insert(object item, object ownerItem, int destinationIndex)
        {
            try
            {
                if ((ownerItem is C1PickerView) && (item is C1Picker))
                {
                    ((C1PickerView)ownerItem).Pickers.Insert(
                        destinationIndex == -1 ? ((C1PickerView)ownerItem).Pickers.Count : destinationIndex,
                        (C1Picker)item);
                }
                else if ((ownerItem is C1Picker) && (item is C1PickerItem))
                {
                    ((C1Picker)ownerItem).Items.Insert(
                        destinationIndex == -1 ? ((C1Picker)ownerItem).Items.Count : destinationIndex,
                        (C1PickerItem)item);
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
        /// Removes an element from its parent, accepting the same two parent/child pairings as
        /// Insert. Any other pairing shows a message, and exceptions are swallowed.
        /// </summary>
        protected override void Delete(object item, object ownerItem)
        {
            try
            {
                if ((ownerItem is C1PickerView) && (item is C1Picker))
                {
                    ((C1PickerView)ownerItem).Pickers.Remove((C1Picker)item);
                }
                else if ((ownerItem is C1Picker) && (item is C1PickerItem))
                {
                    ((C1Picker)ownerItem).Items.Remove((C1PickerItem)item);
                }
                else
                {
                    MessageBox.Show("Can't remove item, dest:" + ownerItem.GetType() + ", src:" + item.GetType());
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The stream is created once and reused for every copy.
        /// </summary>
        protected override void Copy(object item, C1ItemInfo itemInfo)
        {
            if (_clipboardDataBuffer == null)
            {
                _clipboardDataBuffer = new System.IO.MemoryStream();
            }

            C1PickerViewSerializer serializer = new C1PickerViewSerializer(item);
            // Truncating to zero means a shorter new payload cannot be followed by leftover bytes
            // from an earlier copy.
            _clipboardDataBuffer.SetLength(0);

            //Serialize into the stream.
            serializer.SaveLayout(_clipboardDataBuffer);

            // The descriptor is kept so that SyncUI and Paste know what type of element the buffer
            // holds.
            _clipboardItemInfo = itemInfo;

            ClipboardData = true;
        }

        /// <summary>
        /// Creates a fresh element of the copied type with a generated name that does not clash
        /// with the destination's children. The buffered data is then loaded over it, the element
        /// is appended to the destination's object, and a matching node is built. This depends on
        /// Copy having run first, since it reads _clipboardItemInfo and _clipboardDataBuffer.
        /// </summary>
        protected override void Paste(TreeNode destinationNode)
        {
            C1NodeInfo nodeInfo = CreateNodeInfo(_clipboardItemInfo, destinationNode.Nodes);
            // Deserialize
            C1PickerViewSerializer serializer = new C1PickerViewSerializer(nodeInfo.Element);
            // The stream position is reset to the start before loading, because serializing during
            // Copy leaves it at the end of the data.
            _clipboardDataBuffer.Seek(0, System.IO.SeekOrigin.Begin);
            serializer.LoadLayout(_clipboardDataBuffer, LayoutType.All);

            Insert(nodeInfo.Element, ((C1NodeInfo)destinationNode.Tag).Element, -1);
            TreeNode node = CreateTreeNode((ItemType)_clipboardItemInfo.ItemType, nodeInfo.Element);

            // Only a pasted picker needs child nodes built for its deserialized items.
            switch ((ItemType)nodeInfo.ItemInfo.ItemType)
            {
                case ItemType.Picker:
                    LoadC1PickerItemChildNodes(node, (C1Picker)nodeInfo.Element);
                    break;
                case ItemType.Item:
                    break;
                
            }

            destinationNode.Nodes.Add(node);
            destinationNode.ExpandAll();
        }

        /// <summary>
        /// Finds a descriptor by a linear scan of ItemsInfo, returning null if none matches the
        /// type.
        /// </summary>
        private C1ItemInfo GetItemInfo(ItemType itemType)
        {
            foreach (C1ItemInfo info in ItemsInfo)
            {
                if (((ItemType)info.ItemType) == itemType)
                {
                    return info;
                }
            }

            return null;
        }

        /// <summary>
        /// Creates a new element, a picker or an item, named with a text not already used in
        /// nodesList. For the PickerView type no element is built, and null is returned.
        /// </summary>
        protected override C1NodeInfo CreateNodeInfo(C1ItemInfo itemInfo, System.Windows.Forms.TreeNodeCollection nodesList)
        {
            object item = null;
            string id;

            ItemType itemType = (ItemType)itemInfo.ItemType;
            id = GetNextItemTextId(itemInfo.DefaultNodeText, nodesList);

            // Construct new item content, if applicable
            switch (itemType)
            {
                case ItemType.Picker:
                    item = new C1Picker(){ Name = id };
                    break;
                case ItemType.Item:
                    item = new C1PickerItem() { Text = id };
                    break;
            }

            if (item != null)
            {
                
                return new C1NodeInfo(item, itemInfo, id);
            }
            else
            {
                return null;
            }

        }
        /// <summary>
        /// CancelEdit is passed by reference so FinishLabelEdit can change it, then written back to
        /// the event.
        /// </summary>
        protected override void OnTreeViewAfterLabelEdit(NodeLabelEditEventArgs e, TreeNode selectedNode)
        {
            bool cancelEdit = e.CancelEdit;

            FinishLabelEdit(e.Node, e.Label, ref cancelEdit);

            e.CancelEdit = cancelEdit;
        }

        /// <summary>
        /// Applies a finished label edit to the element. A null label falls back to the element's
        /// current value, and a picker with an empty name gets a generated one. The value is then
        /// written to the level's property through its PropertyDescriptor, the grid is refreshed,
        /// and the node text is set to match.
        /// </summary>
        private void FinishLabelEdit(TreeNode node, string text, ref bool cancelEdit)
        {
            System.ComponentModel.PropertyDescriptorCollection propertyDescriptors;
            string newText = "";
            string propertyName = "ID";


            object element = ((C1NodeInfo)node.Tag).Element;

            C1ItemInfo nodeItemInfo = ((C1NodeInfo)node.Tag).ItemInfo;

            if (text != null)
            {
                newText = text;
            }
            else if (element is C1PickerView)
            {
                newText = ((C1PickerView)element).ID == null ? "" : ((C1PickerView)element).ID.ToString();
            }
            else if (element is C1Picker)
            {
                newText = ((C1Picker)element).Name;
                if (string.IsNullOrEmpty(newText))
                {
                    if (node.Parent == null)
                    {
                        newText = GetNextItemTextId(nodeItemInfo.DefaultNodeText, node.Nodes);
                    }
                    else
                    {
                        newText = GetNextItemTextId(nodeItemInfo.DefaultNodeText, node.Parent.Nodes);
                    }
                }
            }
            else if (element is C1PickerItem)
            {
                newText = ((C1PickerItem)element).Text;
            }

            if (element is C1PickerView)
            {
                propertyName = "ID";
            }
            else if (element is C1Picker)
            {
                propertyName = "Name";
            }
            else if (element is C1PickerItem)
            {
                propertyName = "Text";
            }
            // The property chosen above is the one each level displays, so the node text and the
            // property stay the same.
            propertyDescriptors = TypeDescriptor.GetProperties(element);
            propertyDescriptors[propertyName].SetValue(element, newText);

            RefreshPropertyGrid();

            // update node text
            node.Text = newText;
        }


        #endregion

        #region methods - control lifecycle

        /// <summary>
        /// Disposes the form's component container before the base form cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
        #region methods - component designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // C1PickerViewDesignerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(492, 516);
            this.Name = "C1PickerView Designer Form";
            this.Text = C1Localizer.GetString("C1PickerView.DesignerForm.Text");
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #endregion
    }
}
