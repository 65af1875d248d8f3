/*
 * Provides a Windows Forms design-time editor for a navigation list control. It mirrors the list's
 * nested items in a TreeView, enables commands by item kind and writes edits back onto the
 * control. FillAvailableControlItems registers one C1ItemInfo per item kind. GetItemType and
 * CreateNewItem map between live items and the ItemType enum, and GetItemInfo joins the two, so a
 * new kind needs an entry in all three. LoadControl and IterateChildNodes build the tree from
 * _menu, and each node's Tag holds a C1NodeInfo whose Element is the live item; Insert, Delete,
 * Paste and FinishLabelEdit work on that item. Copy serializes an item into a reused MemoryStream
 * and keeps its C1ItemInfo, so Paste can rebuild it as a new item of the same kind.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Web.UI.Design;
using System.Web.UI;
using System.IO;

namespace C1.Web.iPhone.Design
{
    public class C1NavigationListDesignerForm : C1BaseItemEditorForm
    {
        /// <summary>
        /// Values of this enum are stored in and cast back from C1ItemInfo.ItemType. GetItemType
        /// never returns None, and FillAvailableControlItems registers no entry for it.
        /// </summary>
        internal enum ItemType
        {
            None,
            C1NavigationList,
            C1NavigationListItem,
            C1NavigationListButtonItem,
            C1NavigationListGroupItem,
            C1NavigationListHeaderItem,
            C1NavigationListInputItem,
            C1NavigationListLinkItem,
            C1NavigationListOptionItem,
            C1NavigationListSliderItem,
            C1NavigationListSwitchItem,
            C1NavigationListTextItem,
            C1NavigationListOptionListItem
        }
        /// <summary>
        /// Separates the lines of the HTML document built in ShowPreviewHtml.
        /// </summary>
        private const string NEW_LINE = "\r\n";

        private ControlDesigner _controlDesigner;
        /// <summary>
        /// The control being edited. LoadControl reads its item tree, ShowPreviewHtml renders it,
        /// and SaveToXML and LoadFromXML pass file names straight to its layout methods.
        /// </summary>
        private C1NavigationList.C1NavigationList _menu;
        /// <summary>
        /// Serialized layout of the most recently copied item. The first Copy creates it, and later
        /// copies reuse it, so only the last copy can be pasted.
        /// </summary>
        private Stream _clipboardData;
        /// <summary>
        /// Item kind of the last copied item. Paste uses it to create the concrete item type before
        /// loading the layout. While it is null, SyncUI disables Paste.
        /// </summary>
        private C1ItemInfo _clipboardItemInfo;

        /// <summary>
        /// Indicates if we can show the control in iFrame.
        /// </summary>
        protected override bool AllowControlPreview
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Maps a live object to its ItemType by testing the known classes in a fixed order, and
        /// the first match wins. Anything that matches none of them, null included since "is" is
        /// false for null, falls back to C1NavigationListItem. LoadControl, IterateChildNodes and
        /// GetItemInfo rely on this to pick each node's icon and default text.
        /// </summary>
        internal static ItemType GetItemType(object item)
        {
            // The fallback value, kept when no more specific class matches below.
            ItemType type = ItemType.C1NavigationListItem;

            if (item is C1NavigationList.C1NavigationList)
            {
                type = ItemType.C1NavigationList;
            }
            else if (item is C1NavigationList.C1NavigationListButtonItem)
            {
                type = ItemType.C1NavigationListButtonItem;
            }
            else if (item is C1NavigationList.C1NavigationListGroupItem)
            {
                type = ItemType.C1NavigationListGroupItem;
            }
            else if (item is C1NavigationList.C1NavigationListHeaderItem)
            {
                type = ItemType.C1NavigationListHeaderItem;
            }
            else if (item is C1NavigationList.C1NavigationListInputItem)
            {
                type = ItemType.C1NavigationListInputItem;
            }
            else if (item is C1NavigationList.C1NavigationListLinkItem)
            {
                type = ItemType.C1NavigationListLinkItem;
            }
            else if (item is C1NavigationList.C1NavigationListOptionItem)
            {
                type = ItemType.C1NavigationListOptionItem;
            }
            else if (item is C1NavigationList.C1NavigationListSliderItem)
            {
                type = ItemType.C1NavigationListSliderItem;
            }
            else if (item is C1NavigationList.C1NavigationListSwitchItem)
            {
                type = ItemType.C1NavigationListSwitchItem;
            }
            else if (item is C1NavigationList.C1NavigationListTextItem)
            {
                type = ItemType.C1NavigationListTextItem;
            }
            else if (item is C1NavigationList.C1NavigationListOptionListItem)
            {
                type = ItemType.C1NavigationListOptionListItem;
            }
            // For example, a C1NavigationListHeaderItem returns C1NavigationListHeaderItem, and a
            // plain C1NavigationListItem keeps the initial value.
            return type;
        }

        /// <summary>
        /// Creates an empty item whose concrete class matches itemInfo.ItemType. It is the inverse
        /// of GetItemType for every child kind. itemInfo must be non-null, because ItemType is read
        /// from it before any check. CreateNodeInfo uses it for Add and Insert, and Paste uses it
        /// for the clipboard kind.
        /// </summary>
        internal static C1NavigationList.C1NavigationListItem CreateNewItem(C1ItemInfo itemInfo)
        {
            C1NavigationList.C1NavigationListItem item = null;
            if ((ItemType)itemInfo.ItemType == ItemType.C1NavigationListButtonItem)
            {
                item = new C1NavigationList.C1NavigationListButtonItem();
            }
            else if ((ItemType)itemInfo.ItemType == ItemType.C1NavigationListGroupItem)
            {
                item = new C1NavigationList.C1NavigationListGroupItem();
            }
            else if ((ItemType)itemInfo.ItemType == ItemType.C1NavigationListHeaderItem)
            {
                item = new C1NavigationList.C1NavigationListHeaderItem();
            }
            else if ((ItemType)itemInfo.ItemType == ItemType.C1NavigationListInputItem)
            {
                item = new C1NavigationList.C1NavigationListInputItem();
            }
            else if ((ItemType)itemInfo.ItemType == ItemType.C1NavigationListLinkItem)
            {
                item = new C1NavigationList.C1NavigationListLinkItem();
            }
            else if ((ItemType)itemInfo.ItemType == ItemType.C1NavigationListOptionItem)
            {
                item = new C1NavigationList.C1NavigationListOptionItem();
            }
            else if ((ItemType)itemInfo.ItemType == ItemType.C1NavigationListSliderItem)
            {
                item = new C1NavigationList.C1NavigationListSliderItem();
            }
            else if ((ItemType)itemInfo.ItemType == ItemType.C1NavigationListSwitchItem)
            {
                item = new C1NavigationList.C1NavigationListSwitchItem();
            }
            else if ((ItemType)itemInfo.ItemType == ItemType.C1NavigationListTextItem)
            {
                item = new C1NavigationList.C1NavigationListTextItem();
            }
            else if ((ItemType)itemInfo.ItemType == ItemType.C1NavigationListOptionListItem)
            {
                item = new C1NavigationList.C1NavigationListOptionListItem();
            }
            // None, C1NavigationListItem and the root kind C1NavigationList match no branch above,
            // so each of them produces a plain C1NavigationListItem. So when CreateNodeInfo is
            // given the root kind, it returns a list item, not a new list control.
            if (item == null)
            {
                item = new C1NavigationList.C1NavigationListItem();
            }
            return item;
        }

        /// <summary>
        /// Add here all custom controls that allow you to manipulate nodes.
        /// Every time you add a node the common node properties are added in "ItemsInfo".
        /// </summary>
        protected override List<C1ItemInfo> FillAvailableControlItems()
        {
            // Builds one C1ItemInfo for each ItemType except None, 12 in all. Each is added both
            // to the returned list and to _itemsInfoByItemType, so SyncUI can look an entry up by
            // kind. Each kind appears once, so GetItemInfo's first-match search is unambiguous.
            // EnableChildItems is true only for the list item, the root, Group and Link, and
            // EnableMoveRight reads that flag.
            List<C1ItemInfo> menuItemsInfo = new List<C1ItemInfo>();

            //Add the common node properties, this could be seen as a template buttons to trigger insert and sync actions.
            C1ItemInfo itemInfo = new C1ItemInfo();
            // Plain list item entry. It is the only entry with Default set to true, and it accepts
            // children.
            itemInfo.ItemType = ItemType.C1NavigationListItem;
            itemInfo.EnableChildItems = true;
            itemInfo.ContextMenuStripText = "List Item";
            itemInfo.NodeImage = C1.Web.iPhone.Properties.Resources.LinkItemIco;
            itemInfo.DefaultNodeText = "ListItem";
            itemInfo.Visible = true;
            itemInfo.Default = true;
            menuItemsInfo.Add(itemInfo);
            // The keys are ItemType values boxed as objects. SyncUI reads back the option item
            // entry with the same enum key.
            _itemsInfoByItemType[ItemType.C1NavigationListItem] = itemInfo;

            // Root entry for the list control itself. It is the only entry with Visible false, and
            // LoadControl uses it for the root node's image and for its fallback text when the
            // control has no ID.
            itemInfo = new C1ItemInfo();
            itemInfo.ItemType = ItemType.C1NavigationList;
            itemInfo.EnableChildItems = true;
            itemInfo.ContextMenuStripText = "C1NavigationList";
            itemInfo.NodeImage = C1.Web.iPhone.Properties.Resources.RootItemIco;
            itemInfo.DefaultNodeText = "C1NavigationList";
            itemInfo.Visible = false;
            itemInfo.Default = false;
            menuItemsInfo.Add(itemInfo);
            _itemsInfoByItemType[ItemType.C1NavigationList] = itemInfo;

            // Button items take no children, so EnableMoveRight refuses to move an item under a
            // button.
            itemInfo = new C1ItemInfo();
            itemInfo.ItemType = ItemType.C1NavigationListButtonItem;
            itemInfo.EnableChildItems = false;
            itemInfo.ContextMenuStripText = "Button Item";
            itemInfo.NodeImage = C1.Web.iPhone.Properties.Resources.SwitchButtonIco;
            itemInfo.DefaultNodeText = "ButtonItem";
            itemInfo.Visible = true;
            itemInfo.Default = false;
            menuItemsInfo.Add(itemInfo);
            _itemsInfoByItemType[ItemType.C1NavigationListButtonItem] = itemInfo;

            // Groups accept children, so a node right after a group can be moved into it.
            itemInfo = new C1ItemInfo();
            itemInfo.ItemType = ItemType.C1NavigationListGroupItem;
            itemInfo.EnableChildItems = true;
            itemInfo.ContextMenuStripText = "Group";
            itemInfo.NodeImage = C1.Web.iPhone.Properties.Resources.GroupIco;
            itemInfo.DefaultNodeText = "Group";
            itemInfo.Visible = true;
            itemInfo.Default = false;
            menuItemsInfo.Add(itemInfo);
            _itemsInfoByItemType[ItemType.C1NavigationListGroupItem] = itemInfo;

            // Header items take no children.
            itemInfo = new C1ItemInfo();
            itemInfo.ItemType = ItemType.C1NavigationListHeaderItem;
            itemInfo.EnableChildItems = false;
            itemInfo.ContextMenuStripText = "Header Item";
            itemInfo.NodeImage = C1.Web.iPhone.Properties.Resources.HeaderIco;
            itemInfo.DefaultNodeText = "Header";
            itemInfo.Visible = true;
            itemInfo.Default = false;
            menuItemsInfo.Add(itemInfo);
            _itemsInfoByItemType[ItemType.C1NavigationListHeaderItem] = itemInfo;

            itemInfo = new C1ItemInfo();
            itemInfo.ItemType = ItemType.C1NavigationListInputItem;
            itemInfo.EnableChildItems = false;
            itemInfo.ContextMenuStripText = "Input Item";
            itemInfo.NodeImage = C1.Web.iPhone.Properties.Resources.InputItemIco;
            itemInfo.DefaultNodeText = "Input";
            itemInfo.Visible = true;
            itemInfo.Default = false;
            menuItemsInfo.Add(itemInfo);
            _itemsInfoByItemType[ItemType.C1NavigationListInputItem] = itemInfo;

            // Link items accept children, like groups and plain list items.
            itemInfo = new C1ItemInfo();
            itemInfo.ItemType = ItemType.C1NavigationListLinkItem;
            itemInfo.EnableChildItems = true;
            itemInfo.ContextMenuStripText = "Link Item";
            itemInfo.NodeImage = C1.Web.iPhone.Properties.Resources.LinkItemIco;
            itemInfo.DefaultNodeText = "LinkItem";
            itemInfo.Visible = true;
            itemInfo.Default = false;
            menuItemsInfo.Add(itemInfo);
            _itemsInfoByItemType[ItemType.C1NavigationListLinkItem] = itemInfo;

            // Option items are the only kind SyncUI lets be pasted into an option list.
            itemInfo = new C1ItemInfo();
            itemInfo.ItemType = ItemType.C1NavigationListOptionItem;
            itemInfo.EnableChildItems = false;
            itemInfo.ContextMenuStripText = "Option Item";
            itemInfo.NodeImage = C1.Web.iPhone.Properties.Resources.OptionItemIco;
            itemInfo.DefaultNodeText = "OptionItem";
            itemInfo.Visible = true;
            itemInfo.Default = false;
            menuItemsInfo.Add(itemInfo);
            _itemsInfoByItemType[ItemType.C1NavigationListOptionItem] = itemInfo;

            // Slider items take no children and share the list item icon.
            itemInfo = new C1ItemInfo();
            itemInfo.ItemType = ItemType.C1NavigationListSliderItem;
            itemInfo.EnableChildItems = false;
            itemInfo.ContextMenuStripText = "Slider Item";
            itemInfo.NodeImage = C1.Web.iPhone.Properties.Resources.LinkItemIco;
            itemInfo.DefaultNodeText = "SliderItem";
            itemInfo.Visible = true;
            itemInfo.Default = false;
            menuItemsInfo.Add(itemInfo);
            _itemsInfoByItemType[ItemType.C1NavigationListSliderItem] = itemInfo;

            itemInfo = new C1ItemInfo();
            itemInfo.ItemType = ItemType.C1NavigationListSwitchItem;
            itemInfo.EnableChildItems = false;
            itemInfo.ContextMenuStripText = "Switch Item";
            itemInfo.NodeImage = C1.Web.iPhone.Properties.Resources.SwitchButtonIco;
            itemInfo.DefaultNodeText = "SwitchItem";
            itemInfo.Visible = true;
            itemInfo.Default = false;
            menuItemsInfo.Add(itemInfo);
            _itemsInfoByItemType[ItemType.C1NavigationListSwitchItem] = itemInfo;

            itemInfo = new C1ItemInfo();
            itemInfo.ItemType = ItemType.C1NavigationListTextItem;
            itemInfo.EnableChildItems = false;
            itemInfo.ContextMenuStripText = "Text Item";
            itemInfo.NodeImage = C1.Web.iPhone.Properties.Resources.TextItemIco;
            itemInfo.DefaultNodeText = "TextItem";
            itemInfo.Visible = true;
            itemInfo.Default = false;
            menuItemsInfo.Add(itemInfo);
            _itemsInfoByItemType[ItemType.C1NavigationListTextItem] = itemInfo;

            // EnableChildItems is false for the option list, so EnableMoveRight never moves a node
            // under it. SyncUI still allows Add and Paste of option items onto it.
            itemInfo = new C1ItemInfo();
            itemInfo.ItemType = ItemType.C1NavigationListOptionListItem;
            itemInfo.EnableChildItems = false;
            itemInfo.ContextMenuStripText = "Option list";
            itemInfo.NodeImage = C1.Web.iPhone.Properties.Resources.OptionItemsIco;
            itemInfo.DefaultNodeText = "Optionlist";
            itemInfo.Visible = true;
            itemInfo.Default = false;
            menuItemsInfo.Add(itemInfo);
            _itemsInfoByItemType[ItemType.C1NavigationListOptionListItem] = itemInfo;

            // The returned list holds the same C1ItemInfo instances as _itemsInfoByItemType, so
            // both views share each entry.
            return menuItemsInfo;
        }

        /// <summary>
        /// Called to sync the 'Move up', 'Move down', 'Move left', 'Move right', 'Insert', 'Delete' buttons and its menu entries.
        /// </summary>
        protected override void SyncUI(C1ItemInfo itemInfo, C1ItemInfo parentItemInfo, C1ItemInfo previousItemInfo)
        {
            // Add, meaning a new child, is allowed on the root and on the four kinds that hold
            // children, including the option list. For example, a selected Header item gets
            // AllowAdd false.
            AllowAdd = EnableActionByItemType(itemInfo, new ItemType[] { ItemType.C1NavigationList,
                                                                         ItemType.C1NavigationListItem,
                                                                         ItemType.C1NavigationListLinkItem,
                                                                         ItemType.C1NavigationListGroupItem,
                                                                         ItemType.C1NavigationListOptionListItem});
            // Insert, meaning a new sibling, is allowed for every kind except the root, since the
            // root has no siblings.
            AllowInsert = EnableActionByItemType(itemInfo, new ItemType[] { ItemType.C1NavigationListItem,
                                                                            ItemType.C1NavigationListButtonItem,
                                                                            ItemType.C1NavigationListGroupItem,
                                                                            ItemType.C1NavigationListHeaderItem,
                                                                            ItemType.C1NavigationListInputItem,
                                                                            ItemType.C1NavigationListLinkItem,
                                                                            ItemType.C1NavigationListOptionItem,
                                                                            ItemType.C1NavigationListSliderItem,
                                                                            ItemType.C1NavigationListSwitchItem,
                                                                            ItemType.C1NavigationListTextItem,
                                                                            ItemType.C1NavigationListOptionListItem});
            // Changing the type follows the same rule as Insert: every kind except the root.
            AllowChangeType = EnableActionByItemType(itemInfo, new ItemType[] { ItemType.C1NavigationListItem,
                                                                                ItemType.C1NavigationListButtonItem,
                                                                                ItemType.C1NavigationListGroupItem,
                                                                                ItemType.C1NavigationListHeaderItem,
                                                                                ItemType.C1NavigationListInputItem,
                                                                                ItemType.C1NavigationListLinkItem,
                                                                                ItemType.C1NavigationListOptionItem,
                                                                                ItemType.C1NavigationListSliderItem,
                                                                                ItemType.C1NavigationListSwitchItem,
                                                                                ItemType.C1NavigationListTextItem,
                                                                                ItemType.C1NavigationListOptionListItem});
            // Copy, Cut and Delete exclude only the root, so the control node itself can never be
            // removed or put on the clipboard.
            AllowCopy = EnableActionByItemType(itemInfo, new ItemType[] { ItemType.C1NavigationListItem,
                                                                          ItemType.C1NavigationListButtonItem,
                                                                          ItemType.C1NavigationListGroupItem,
                                                                          ItemType.C1NavigationListHeaderItem,
                                                                          ItemType.C1NavigationListInputItem,
                                                                          ItemType.C1NavigationListLinkItem,
                                                                          ItemType.C1NavigationListOptionItem,
                                                                          ItemType.C1NavigationListSliderItem,
                                                                          ItemType.C1NavigationListSwitchItem,
                                                                          ItemType.C1NavigationListTextItem,
                                                                          ItemType.C1NavigationListOptionListItem});
            // First pass for Paste: only nodes that can hold children. The clipboard check below
            // can turn it off again.
            AllowPaste = EnableActionByItemType(itemInfo, new ItemType[] { ItemType.C1NavigationList,
                                                                         ItemType.C1NavigationListItem,
                                                                         ItemType.C1NavigationListGroupItem,
                                                                         ItemType.C1NavigationListLinkItem,
                                                                         ItemType.C1NavigationListOptionListItem});
            AllowCut = EnableActionByItemType(itemInfo, new ItemType[] { ItemType.C1NavigationListItem,
                                                                         ItemType.C1NavigationListButtonItem,
                                                                         ItemType.C1NavigationListGroupItem,
                                                                         ItemType.C1NavigationListHeaderItem,
                                                                         ItemType.C1NavigationListInputItem,
                                                                         ItemType.C1NavigationListLinkItem,
                                                                         ItemType.C1NavigationListOptionItem,
                                                                         ItemType.C1NavigationListSliderItem,
                                                                         ItemType.C1NavigationListSwitchItem,
                                                                         ItemType.C1NavigationListTextItem,
                                                                         ItemType.C1NavigationListOptionListItem});
            AllowDelete = EnableActionByItemType(itemInfo, new ItemType[] { ItemType.C1NavigationListItem,
                                                                           ItemType.C1NavigationListButtonItem,
                                                                           ItemType.C1NavigationListGroupItem,
                                                                           ItemType.C1NavigationListHeaderItem,
                                                                           ItemType.C1NavigationListInputItem,
                                                                           ItemType.C1NavigationListLinkItem,
                                                                           ItemType.C1NavigationListOptionItem,
                                                                           ItemType.C1NavigationListSliderItem,
                                                                           ItemType.C1NavigationListSwitchItem,
                                                                           ItemType.C1NavigationListTextItem,
                                                                           ItemType.C1NavigationListOptionListItem});
            // Rename excludes only the root. The root's label is still written to its ID when
            // FinishLabelEdit runs.
            AllowRename = EnableActionByItemType(itemInfo, new ItemType[] { ItemType.C1NavigationListItem,
                                                                            ItemType.C1NavigationListButtonItem,
                                                                            ItemType.C1NavigationListGroupItem,
                                                                            ItemType.C1NavigationListHeaderItem,
                                                                            ItemType.C1NavigationListInputItem,
                                                                            ItemType.C1NavigationListLinkItem,
                                                                            ItemType.C1NavigationListOptionItem,
                                                                            ItemType.C1NavigationListOptionListItem,
                                                                            ItemType.C1NavigationListSliderItem,
                                                                            ItemType.C1NavigationListSwitchItem,
                                                                            ItemType.C1NavigationListTextItem});
            // Moving up and down is never restricted by kind.
            AllowMoveUp  = EnableMoveUp();
            AllowMoveDown = EnableMoveDown();
            // For example, an item whose parent is a Group can move left, and an item directly
            // under the root cannot.
            AllowMoveLeft = EnableMoveLeft(itemInfo, parentItemInfo);
            // Moving right depends only on whether the previous sibling accepts children. For
            // example, a Header after a Link can move right, and one after a Button cannot.
            AllowMoveRight = EnableMoveRight(itemInfo, previousItemInfo);

            // The clipboard decides last, because it can only narrow the Paste flag set above.
            if (_clipboardItemInfo != null)
            {
                /*
                 * Only Option items can be pasted into an Option List item.
                 * */
                if ((ItemType)itemInfo.ItemType == ItemType.C1NavigationListOptionListItem && (ItemType)_clipboardItemInfo.ItemType != ItemType.C1NavigationListOptionItem)
                { 
                    // For example, with a copied Button item and an option list selected, Paste is
                    // disabled; with a copied Option item it stays enabled.
                    AllowPaste = false;
                }
            }
            else
            {
                // Nothing has been copied yet, so there is nothing to paste on any node.
                AllowPaste = false;
            }

            // Runs only after every Allow flag above has its final value, so the base class
            // receives the complete state.
            base.SyncUI(itemInfo, parentItemInfo, previousItemInfo);
            /*
             * UI Hints:
             * 
             * If current node is an OptionListItem we can only add Optionitems in the toolstrip and a context menu.
             * If current node is an OptionItem and current node parent is an OptionListItem we cannot add any item in the toolstrip and context menu.
             * */
            Dictionary<object, bool> hintItemsVisibleByItem = new Dictionary<object, bool>();
            Dictionary<object, bool> hintItemsEnabledByItem = new Dictionary<object, bool>();
            Dictionary<object, bool> hintAllowInsert = new Dictionary<object, bool>();
            // Only an option list and an option item produce hints. Both mark every child kind
            // except OptionItem, which matches the rule that an option list holds only option
            // items.
            switch ((ItemType)itemInfo.ItemType)
            {
                // An option list is selected, so the next Add is preset to the option item kind.
                case ItemType.C1NavigationListOptionListItem:
                    hintItemsVisibleByItem[ItemType.C1NavigationListButtonItem] = true;
                    hintItemsVisibleByItem[ItemType.C1NavigationListGroupItem] = true;
                    hintItemsVisibleByItem[ItemType.C1NavigationListHeaderItem] = true;
                    hintItemsVisibleByItem[ItemType.C1NavigationListInputItem] = true;
                    hintItemsVisibleByItem[ItemType.C1NavigationListItem] = true;
                    hintItemsVisibleByItem[ItemType.C1NavigationListLinkItem] = true;
                    hintItemsVisibleByItem[ItemType.C1NavigationListOptionListItem] = true;
                    hintItemsVisibleByItem[ItemType.C1NavigationListSliderItem] = true;
                    hintItemsVisibleByItem[ItemType.C1NavigationListSwitchItem] = true;
                    hintItemsVisibleByItem[ItemType.C1NavigationListTextItem] = true;
                    // The cast assumes FillAvailableControlItems has already filled the table.
                    // Without that entry, the cast yields null.
                    _lastAddedItemInfo = (C1ItemInfo)_itemsInfoByItemType[ItemType.C1NavigationListOptionItem];
                    break;
                // An option item is selected. The visibility hints are the same as above, and the
                // enabled and insert hints are added only when the parent is an option list.
                case ItemType.C1NavigationListOptionItem:
                    hintItemsVisibleByItem[ItemType.C1NavigationListButtonItem] = true;
                    hintItemsVisibleByItem[ItemType.C1NavigationListGroupItem] = true;
                    hintItemsVisibleByItem[ItemType.C1NavigationListHeaderItem] = true;
                    hintItemsVisibleByItem[ItemType.C1NavigationListInputItem] = true;
                    hintItemsVisibleByItem[ItemType.C1NavigationListItem] = true;
                    hintItemsVisibleByItem[ItemType.C1NavigationListLinkItem] = true;
                    hintItemsVisibleByItem[ItemType.C1NavigationListOptionListItem] = true;
                    hintItemsVisibleByItem[ItemType.C1NavigationListSliderItem] = true;
                    hintItemsVisibleByItem[ItemType.C1NavigationListSwitchItem] = true;
                    hintItemsVisibleByItem[ItemType.C1NavigationListTextItem] = true;
                    // parentItemInfo is dereferenced here, so this case expects a non-null parent
                    // for an option item.
                    if ((ItemType)parentItemInfo.ItemType == ItemType.C1NavigationListOptionListItem)
                    {
                        hintItemsEnabledByItem[ItemType.C1NavigationListButtonItem] = true;
                        hintItemsEnabledByItem[ItemType.C1NavigationListGroupItem] = true;
                        hintItemsEnabledByItem[ItemType.C1NavigationListHeaderItem] = true;
                        hintItemsEnabledByItem[ItemType.C1NavigationListInputItem] = true;
                        hintItemsEnabledByItem[ItemType.C1NavigationListItem] = true;
                        hintItemsEnabledByItem[ItemType.C1NavigationListLinkItem] = true;
                        hintItemsEnabledByItem[ItemType.C1NavigationListOptionListItem] = true;
                        hintItemsEnabledByItem[ItemType.C1NavigationListSliderItem] = true;
                        hintItemsEnabledByItem[ItemType.C1NavigationListSwitchItem] = true;
                        hintItemsEnabledByItem[ItemType.C1NavigationListTextItem] = true;
                        hintAllowInsert[ItemType.C1NavigationListButtonItem] = true;
                        hintAllowInsert[ItemType.C1NavigationListGroupItem] = true;
                        hintAllowInsert[ItemType.C1NavigationListHeaderItem] = true;
                        hintAllowInsert[ItemType.C1NavigationListInputItem] = true;
                        hintAllowInsert[ItemType.C1NavigationListItem] = true;
                        hintAllowInsert[ItemType.C1NavigationListLinkItem] = true;
                        hintAllowInsert[ItemType.C1NavigationListOptionListItem] = true;
                        hintAllowInsert[ItemType.C1NavigationListSliderItem] = true;
                        hintAllowInsert[ItemType.C1NavigationListSwitchItem] = true;
                        hintAllowInsert[ItemType.C1NavigationListTextItem] = true;
                    }
                    // This presets the next Insert, not the next Add, because siblings of an
                    // option item are also option items.
                    _lastInsertedItemInfo = (C1ItemInfo)_itemsInfoByItemType[ItemType.C1NavigationListOptionItem];
                    break;
            }

            // The three tables together tell the base class which toolstrip and context menu
            // entries to adjust for the current node.
            HideContextMenuItemsByItemType(hintItemsVisibleByItem, hintItemsEnabledByItem, hintAllowInsert);
        }

        /// <summary>
        /// Created by a field initializer, which in C# runs before any constructor body, the base
        /// constructor included. FillAvailableControlItems fills it, and SyncUI reads it.
        /// </summary>
        private Hashtable _itemsInfoByItemType = new Hashtable();

        /// <summary>
        /// Creates the designer form for the given control.
        /// </summary>
        /// <param name="menu">Menu control to sincronize with the designer form.</param>
        /// <param name="controlDesigner">Designer to check is the control is being previewed in design view.</param>
        public C1NavigationListDesignerForm(C1NavigationList.C1NavigationList menu, ControlDesigner controlDesigner)
            : base(menu)
        {
            // The base constructor has already run with menu before this block. An exception from
            // here is shown as a message and not rethrown, so the form object still exists.
            try
            {
                _controlDesigner = controlDesigner;
                _menu = menu;
                InitializeComponent();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Wired to Load in InitializeComponent, and it does nothing.
        /// </summary>
        private void C1NavigationListDesignerForm_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Here we should sincronize the control nodes with the designer form nodes in mainTreeView.
        /// </summary>
        /// <param name="mainTreeView"></param>
        protected override void LoadControl(TreeView mainTreeView)
        {
            // BeginUpdate and EndUpdate bracket the whole rebuild, so the tree repaints once, not
            // once for each added node.
            mainTreeView.BeginUpdate();

            //Clear all the nodes.
            mainTreeView.Nodes.Clear();

            //In this method we iterate throug all control menu items to create the control structure in the tree view on the left
            //Add here all the control node sincronization (for selected node after load, node labels, etc..

            String nodeText;
            // Declared once and reused for the root and for each top-level item below.
            Object nodeElement;
            C1ItemInfo itemInfo;
            //Add the root
            TreeNode rootTreeNode = new TreeNode();
            // The root always maps to the C1NavigationList entry, whose text is used only when the
            // control has no ID.
            itemInfo = GetItemInfo(GetItemType(_menu));
            // The root node shows the control's ID; for example, an ID of "navList" becomes the
            // label. Without an ID, the node shows the entry's default text.
            nodeText = _menu.ID == null ? itemInfo.DefaultNodeText : _menu.ID.ToString();
            nodeElement = new C1NodeInfo(_menu, itemInfo, nodeText);
            SetNodeAttributes(rootTreeNode, nodeText, nodeElement);

            // Top-level items become children of the root node, and IterateChildNodes adds each
            // item's subtree before the node itself is attached.
            foreach (C1NavigationList.C1NavigationListItem item in _menu.Items)
            {
                TreeNode treeNode = new TreeNode();
                nodeText = item.Text;
                itemInfo = GetItemInfo(GetItemType(item));
                nodeElement = new C1NodeInfo(item, itemInfo, nodeText);
                // SetNodeAttributes stores nodeElement as the node's data. Later handlers read the
                // item back from the node's Tag as a C1NodeInfo.
                SetNodeAttributes(treeNode, nodeText, nodeElement);
                IterateChildNodes(treeNode, item);
                rootTreeNode.Nodes.Add(treeNode);
            }

            mainTreeView.Nodes.Add(rootTreeNode);
            // Index 0 always exists here, because the root node was added on the previous line. So
            // the root starts out selected.
            mainTreeView.SelectedNode = mainTreeView.Nodes[0];
            // Expands every level, so the full item tree is visible after loading.
            mainTreeView.ExpandAll();
            mainTreeView.EndUpdate();
        }

        /// <summary>
        /// Iterates recursively over the childs.  
        /// </summary>
        private void IterateChildNodes(TreeNode menuItemNode, C1NavigationList.C1NavigationListItem item)
        {
            // Clears the node's existing children first, so calling this on a filled node rebuilds
            // its subtree and does not duplicate it.
            menuItemNode.Nodes.Clear();
            // Depth-first: each child's own subtree is built by the recursive call before the
            // child node is attached to menuItemNode.
            string nodeText;
            Object nodeElement;
            C1ItemInfo itemInfo;
            foreach (C1NavigationList.C1NavigationListItem childItem in item.Items)
            {
                TreeNode treeNode = new TreeNode();
                nodeText = childItem.Text;
                itemInfo = GetItemInfo(GetItemType(childItem));
                nodeElement = new C1NodeInfo(childItem, itemInfo, nodeText);
                SetNodeAttributes(treeNode, nodeText, nodeElement);

                // Recursion ends at items whose Items collection is empty.
                IterateChildNodes(treeNode, childItem);

                menuItemNode.Nodes.Add(treeNode);
            }
        }

        /// <summary>
        /// Linear search of ItemsInfo for the first entry whose kind equals itemType. It returns
        /// null when no entry matches. With the entries built by FillAvailableControlItems, each
        /// kind has exactly one match.
        /// </summary>
        private C1ItemInfo GetItemInfo(ItemType itemType)
        {
            foreach (C1ItemInfo itemInfo in ItemsInfo)
            {
                if ((ItemType)itemInfo.ItemType == itemType)
                    return itemInfo;
            }
            return null;
        }

        /// <summary>
        /// Returns true when the selected node's kind is one of the given types. A null itemInfo,
        /// for example when nothing is selected, returns false, which turns the action off. The
        /// loop does not stop early and ORs every comparison. Equals compares the stored ItemType
        /// value with each boxed enum member, and FillAvailableControlItems stores ItemType
        /// members.
        /// </summary>
        private bool EnableActionByItemType(C1ItemInfo itemInfo, ItemType[] types)
        {
            bool enableAction = false;
            if (itemInfo != null)
            {
                foreach (ItemType itemType in types)
                {
                    enableAction |= itemInfo.ItemType.Equals(itemType);
                } 
            }
            return enableAction;
        }

        /// <summary>
        /// Single out the logic in order to make it easaly changable by user: 
        /// If the element has a parent other than the root element then we can move it to the left
        /// </summary>
        private bool EnableMoveLeft(C1ItemInfo itemInfo, C1ItemInfo parenItemInfo)
        {
            // A null parent means the node is the root. A root parent means the node is already at
            // the top level, so in both cases there is no level to move out to.
            if (parenItemInfo == null || ((ItemType)parenItemInfo.ItemType).Equals(ItemType.C1NavigationList))
                return false;
            return true;
        }

        /// <summary>
        /// Single out the logic in order to make it easaly changable by user: 
        /// If the element has a valid previous element that supports childs them we can move it to the right
        /// </summary>
        private bool EnableMoveRight(C1ItemInfo itemInfo, C1ItemInfo previousItemInfo)
        {
            // A null previousItemInfo means the node is the first among its siblings, so nothing
            // exists to move it into.
            if (previousItemInfo != null &&
                previousItemInfo.EnableChildItems)
                return true;
            return false;
        }

        /// <summary>
        /// At all times we can move node up and seeing that node parent is visible this happens.
        /// </summary>
        private bool EnableMoveUp()
        {
            // Returns a constant, so SyncUI always enables Move Up regardless of the node.
            return true;
        }

        /// <summary>
        /// At all times we can move node down and seeing that node parent is visible this happens.
        /// </summary>
        private bool EnableMoveDown()
        {
            // Returns a constant, like EnableMoveUp.
            return true;
        }

        /// <summary>
        /// Used by the copy, paste, insert and add menu items.
        /// When added or inserted a new itemInfo should be created to sincronize with the control one, use the itemInfo passed by parameter to do so.
        /// </summary>
        protected override C1NodeInfo CreateNodeInfo(C1ItemInfo itemInfo, TreeNodeCollection nodesList)
        {
            // The text is written to both the new item and its C1NodeInfo, so the tree label and
            // the control agree from the moment of creation.
            C1NodeInfo nodeInfo;
            string nodeText;
            //Please notice that CreateNewItem will create the appropriate control item based on the control passed by parameter.
            C1NavigationList.C1NavigationListItem item = CreateNewItem(itemInfo);
            /*
             * The root element keeps its default text, any other element gets the next free text id among its siblings.
             * */
            if ((ItemType)itemInfo.ItemType == ItemType.C1NavigationList)
            {
                // Only reached when itemInfo is the root kind. CreateNewItem has then produced a
                // plain list item that is given the root's default text.
                nodeText = itemInfo.DefaultNodeText;
            }
            else
            {
                // nodesList is the collection the new node will join, so its sibling labels decide
                // the next free text for this kind's default text.
                nodeText = GetNextItemTextId(itemInfo.DefaultNodeText, nodesList);
            }
            item.Text = nodeText;
            nodeInfo = new C1NodeInfo(item, itemInfo, nodeText);
            nodeInfo.NodeText = nodeText;
            return nodeInfo;
        }

        /// <summary>
        /// After the node is created the insert in the control children collection is done here.
        /// </summary>
        protected override void Insert(object item, object destinationItem, int destinationIndex)
        {
            // destinationItem must implement IC1NavigationListItemCollectionOwner; otherwise the
            // cast fails. destinationIndex is the position in that owner's Items collection. A
            // failure is reported in a message box with the stack trace and is not rethrown, so
            // callers see no exception.
            try
            {
                ((C1NavigationList.IC1NavigationListItemCollectionOwner)destinationItem).Items.Insert(destinationIndex, (C1NavigationList.C1NavigationListItem)item);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + "," + e.StackTrace);
            }
        }

        /// <summary>
        /// Removes the item from its parent collection.
        /// </summary>
        protected override void Delete(object item, object ownerItem)
        {
            // The item is removed from the Items collection of the owner it reports through its
            // Owner property. Failures are shown in a message box and not rethrown.
            try
            {
                ((C1NavigationList.IC1NavigationListItemCollectionOwner)item).Owner.Items.Remove((C1NavigationList.C1NavigationListItem)item);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + "," + e.StackTrace);
            }
        }

        /// <summary>
        /// Get the selected control item and itemsInfo and call serializer serialization just like Cut or Copy.
        /// </summary>
        protected override void Copy(object item, C1ItemInfo itemInfo)
        {
            // The stream is created on first use and kept for the form's lifetime, so each copy
            // overwrites the previous one.
            if (_clipboardData == null)
            {
                _clipboardData = new MemoryStream();
            }
            Copy(_clipboardData, item);
            // The kind is stored with the bytes, so Paste can create the matching concrete class,
            // and SyncUI can restrict pasting into option lists.
            _clipboardItemInfo = itemInfo;
            // Tells the base class that clipboard content now exists.
            ClipboardData = true;
        }
        /// <summary>
        /// Serializes the target into the buffer.
        /// </summary>
        private void Copy(Stream buffer, object target)
        {
            // The serializer is bound to the object being copied, so only that item and whatever
            // the serializer writes for it go into the buffer.
            C1NavigationList.C1NavigationListSerializer serializer = new C1NavigationList.C1NavigationListSerializer(target);
            // Truncates the buffer before writing. Otherwise a shorter layout copied after a
            // longer one would leave stale trailing bytes.
            buffer.SetLength(0);
            serializer.SaveLayout(buffer);
        }

        /// <summary>
        /// Get the selected control item and call the serializer de-serialization with the node in the designer form to paste it after.
        /// </summary>
        protected override void Paste(TreeNode destinationNode)
        {
            // Both the buffer and the item kind come from the last Copy. SyncUI disables Paste
            // until a Copy has stored a kind.
            Paste(_clipboardData, destinationNode);
        }

        /// <summary>
        /// Get the selected control item and call the serializer de-serialization with the node in the designer form to paste it after.
        /// </summary>
        private void Paste(Stream buffer, TreeNode destNode)
        {
            // Each paste creates a new item, so pasting the same copy twice gives two independent
            // items.
            C1NavigationList.C1NavigationListItem newItem = CreateNewItem(_clipboardItemInfo);
            C1NavigationList.C1NavigationListSerializer serializer = new C1NavigationList.C1NavigationListSerializer(newItem);
            // SaveLayout left the stream positioned at its end, so it is rewound before reading.
            // Without this, LoadLayout would start at the end of the data.
            buffer.Seek(0, SeekOrigin.Begin);
            serializer.LoadLayout(buffer, LayoutType.All);
            // The destination node's Tag carries the live item or root. It must own an Items
            // collection, since the new item is appended at the end of that collection and not at
            // a chosen index.
            Object destNodeElement = ((C1NodeInfo)destNode.Tag).Element;
            ((C1NavigationList.IC1NavigationListItemCollectionOwner)destNodeElement).Items.Add(newItem);

            //Update tree view control.
            C1NodeInfo nodeInfo = new C1NodeInfo(newItem, _clipboardItemInfo, newItem.Text);
            TreeNode node = new TreeNode();
            SetNodeAttributes(node, nodeInfo.NodeText, nodeInfo);
            // Builds the pasted item's subtree from its own Items, because the layout may have
            // brought children with it.
            IterateChildNodes(node, newItem);
            destNode.Nodes.Add(node);
            // Expands the destination fully, so the pasted node and its children are visible.
            destNode.ExpandAll();
        }

        /// <summary>
        /// Update the preview with the updated control.
        /// </summary>
        protected override void ShowPreviewHtml(WebBrowser previewer)
        {
            try
            {
                // Set before rendering, so the control treats the coming render as a new preview.
                _menu.IsPreviewDirty = true;
                string ctrlRender = "";

                // RenderControl writes into the StringBuilder through the StringWriter wrapped by
                // the HtmlTextWriter, and ToString then collects the whole markup.
                StringBuilder outputString = new StringBuilder();
                StringWriter stringWriter = new StringWriter(outputString);
                HtmlTextWriter textWriter = new HtmlTextWriter(stringWriter);
                _menu.RenderControl(textWriter);
                ctrlRender = outputString.ToString();

                string documentStr = "";

                // Wraps the rendered markup in a minimal XHTML Transitional page with an empty
                // head. The page's lines are separated by NEW_LINE.
                documentStr += "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">" + NEW_LINE;
                documentStr += "<html  xmlns=\"http://www.w3.org/1999/xhtml\">" + NEW_LINE;
                documentStr += "<head>" + NEW_LINE;
                documentStr += "</head>" + NEW_LINE;
                documentStr += "<body>" + NEW_LINE;
                documentStr += ctrlRender + NEW_LINE;
                documentStr += "</body>" + NEW_LINE;
                documentStr += "</html>" + NEW_LINE;

                // Writes the page directly into the browser's current document.
                previewer.Document.Write(documentStr);
            }
            catch (Exception e)
            {
                // The message includes whether previewer.Document was null, which separates a
                // missing document from a rendering failure.
                MessageBox.Show("previewer.Document="+ (previewer.Document == null)+"?"+e.Message + ",,,," + e.StackTrace);
            }
        }

        /// <summary>
        /// Save layout to an xml file.
        /// </summary>
        protected override void SaveToXML(string fileName)
        {
            try
            {
                // The file name goes straight to the control. Errors appear in an error box owned
                // by this form and are not rethrown.
                _menu.SaveLayout(fileName);
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Load layout from an xml file.
        /// </summary>
        protected override void LoadFromXML(string fileName)
        {
            try
            {
                // Same error handling as SaveToXML: the message is shown and not rethrown.
                _menu.LoadLayout(fileName);
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Only refresh the text of the node while editing it after a property of the text property descriptor changed from the combo, typically the same code than OnTreeViewLabelEdit but with a few
        /// validation checks.
        /// </summary>
        protected override void OnPropertyGridPropertyValueChanged(GridItem changedGridItem, TreeNode selectedNode)
        {
            //An item's ID and the root's Text do not affect the treeview label, so the node is not refreshed for them.
            Object node = ((C1NodeInfo)selectedNode.Tag).Element;
            // For a null Element, and for every property not filtered out below, the base handler
            // runs. For example, editing an item's Text or the root's ID reaches it.
            if (node != null)
            {
                if (node is C1NavigationList.C1NavigationListItem)
                {
                    // An item's label comes from its Text, so an ID change leaves the node
                    // untouched.
                    if (changedGridItem.PropertyDescriptor.Name == "ID")
                    {
                        return;
                    }
                }
                else if (node is C1NavigationList.C1NavigationList && changedGridItem.PropertyDescriptor.Name == "Text")
                {
                    // The root's label comes from its ID, so a Text change on the root is ignored
                    // here.
                    return;
                }
            }
            // Every change not returned above goes to the base class, which refreshes the node.
            base.OnPropertyGridPropertyValueChanged(changedGridItem, selectedNode);
        }
        /// <summary>
        /// Only refresh the text of the node if its text was changed typically the same code than OnPropertyGridPropertyValueChanged but without the validation check.
        /// </summary>
        protected override void OnTreeViewAfterLabelEdit(NodeLabelEditEventArgs e, TreeNode selectedNode)
        {
            // Copied into a local variable because a property cannot be passed by ref. The value
            // is written back after FinishLabelEdit.
            bool cancelEdit = e.CancelEdit;
            // e.Label is null when the user cancels the edit, and FinishLabelEdit then rebuilds
            // the label from the item's current values.
            FinishLabelEdit(e.Node, e.Label, ref cancelEdit);
            e.CancelEdit = cancelEdit;
        }

        /// <summary>
        /// Updates the node underlying object text or id.
        /// </summary>
        private void FinishLabelEdit(TreeNode node, string text, ref bool cancelEdit)
        {
            // These defaults apply when the element is neither the root nor an item. In that case
            // the new label is written to a property named Text.
            string labelText = "";
            string propertyName = "Text";
            Object item = ((C1NodeInfo)node.Tag).Element;
            C1ItemInfo itemInfo = ((C1NodeInfo)node.Tag).ItemInfo;
            // A non-null label, even an empty one, is written unchanged.
            if (text != null)
            {
                labelText = text; //We come from TreeView.AfterLabelEdit
            }
            else
            {
                // For a cancelled edit on the root, the label returns to its ID, or to an empty
                // string when no ID is set.
                if (item is C1NavigationList.C1NavigationList)
                {
                    labelText = ((C1NavigationList.C1NavigationList)item).ID == null ? "" : ((C1NavigationList.C1NavigationList)item).ID.ToString();
                }
                else if (item is C1NavigationList.C1NavigationListItem)
                {
                    if (!String.IsNullOrEmpty(((C1NavigationList.C1NavigationListItem)item).Text))
                    {
                        labelText = ((C1NavigationList.C1NavigationListItem)item).Text;
                    }
                    // An item with an empty Text gets a generated label, so its node never ends up
                    // blank.
                    if (String.IsNullOrEmpty(labelText))
                    {
                        if (node.Parent == null)
                        {
                            // A node without a parent has no siblings, so its own child nodes are
                            // used as the set of existing labels.
                            labelText = GetNextItemTextId(itemInfo.DefaultNodeText, node.Nodes);
                        }
                        else
                        {
                            // Usual case: the generated text is the next free one among the node's
                            // siblings, based on the kind's default text, for example "Header" for
                            // a header item.
                            labelText = GetNextItemTextId(itemInfo.DefaultNodeText, node.Parent.Nodes);
                        }
                    }
                }
            }
            // The root's label is its ID, and an item's label is its Text. This matches what
            // LoadControl shows for each.
            if (item is C1NavigationList.C1NavigationList)
            {
                propertyName = "ID";
            }
            else if (item is C1NavigationList.C1NavigationListItem)
            {
                propertyName = "Text";
            }
            //Performs a builtin Invoke to setter in control thus updated the underlying property.
            TypeDescriptor.GetProperties(item)[propertyName].SetValue(item, labelText);
            RefreshPropertyGrid();
            node.Text = labelText;
        }

        /// <summary>
        /// Free resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when it is non-null and the call comes from Dispose
            // rather than a finalizer. The base class then releases its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region [Invisible Controls and Code Region]

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // C1NavigationListDesignerForm
            // 
            this.Load += new System.EventHandler(this.C1NavigationListDesignerForm_Load);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(492, 516);
            this.Name = "NavigationListDesignerForm";
            this.Text = C1Localizer.GetString("C1NavigationList.DesignerForm.Text");
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region Designer Controls

        /// <summary>
        /// Container for designer-created components. Dispose releases it only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components;


        #endregion

        #endregion
    }
}
