/*
 * Hosts a WinForms design-time editor that shows a control's items as a tree, the selected item's
 * properties in a grid and, optionally, an HTML preview. Tool bar buttons and context menu entries
 * add, insert, delete, move, cut, copy, paste, rename and retype items. Each command acts on the
 * selected tree node and calls the overridable Insert, Delete, Copy or Paste to change the control
 * first, then moves the TreeNode to match, so the tree and the control stay in the same order. On
 * load the derived editor supplies its item kinds and builds the tree. Every selection change
 * feeds the grid, calls SyncUI with the new, parent and previous item kinds, and refreshes the
 * preview.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Util.Localization;

namespace C1.Web.iPhone.Design
{
	/// <summary>
	/// The base of the item editors: a tree of the control's items, a property grid for the
	/// selected item, a tool bar and a context menu that add, insert, delete, move, copy and paste
	/// items, and load or save the layout. The derived editor knows its item kinds
	/// (FillAvailableControlItems), builds the tree (LoadControl) and changes the control
	/// (CreateNodeInfo, Insert, Delete, Copy, Paste); SyncUI says which commands the selected
	/// item allows.
	/// </summary>
	public class C1BaseItemEditorForm : Form
	{
		/// <summary>
		/// True while an editor is shown as a dialog.
		/// </summary>
		internal static bool isInModalMode;

		/// <summary>
		/// These are the kinds that the tool bar Add, Insert and ChangeType commands reuse. OnLoad
		/// sets all three to the kind marked Default, and each successful Add or Insert replaces
		/// the matching one.
		/// </summary>
		protected C1ItemInfo _lastAddedItemInfo;
		protected C1ItemInfo _lastInsertedItemInfo;
		protected C1ItemInfo _lastChangedItemInfo;

		private readonly object _control;
		private readonly TreeView _tree = new TreeView();
		private readonly PropertyGrid _grid = new PropertyGrid();
		private readonly ImageList _images = new ImageList();
		private readonly ToolStrip _toolBar = new ToolStrip();
		private readonly ContextMenuStrip _menu = new ContextMenuStrip();
		private readonly Panel _additionalOptions = new Panel();
		/// <summary>
		/// Stays null when AllowControlPreview is false, and UpdatePreview checks for that.
		/// </summary>
		private readonly WebBrowser _preview;
		/// <summary>
		/// Maps a command name to its tool bar button and its context menu entry, so Enable
		/// switches both together.
		/// </summary>
		private readonly Dictionary<string, ToolStripItem[]> _commands = new Dictionary<string, ToolStripItem[]>();
		/// <summary>
		/// Holds the per-kind Add and Insert menu entries built in OnLoad; their Tag holds the
		/// C1ItemInfo of their kind.
		/// </summary>
		private readonly List<ToolStripMenuItem> _addItems = new List<ToolStripMenuItem>();
		private readonly List<ToolStripMenuItem> _insertItems = new List<ToolStripMenuItem>();
		/// <summary>
		/// Holds the kind of the item selected before the current one, which is passed to SyncUI.
		/// </summary>
		private C1ItemInfo _previousItemInfo;
		private List<C1ItemInfo> _itemsInfo = new List<C1ItemInfo>();
		/// <summary>
		/// Set by the derived editor through ClipboardData once its Copy stored something; it gates
		/// Paste.
		/// </summary>
		private bool _clipboardData;

		public C1BaseItemEditorForm() : this(null) { }

		public C1BaseItemEditorForm(object control)
		{
			_control = control;
			Size = new Size(760, 520);
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			ShowInTaskbar = false;

			_tree.Dock = DockStyle.Fill;
			_tree.HideSelection = false;
			_tree.LabelEdit = true;
			_tree.AllowDrop = true;
			_tree.ImageList = _images;
			_tree.ContextMenuStrip = _menu;
			_grid.Dock = DockStyle.Fill;
			_additionalOptions.Dock = DockStyle.Bottom;
			_additionalOptions.Visible = false;

			SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, SplitterDistance = 260 };
			split.Panel1.Controls.Add(_tree);
			// With a preview, the right side splits into the grid above and a WebBrowser below;
			// otherwise the grid fills it.
			if (AllowControlPreview)
			{
				SplitContainer right = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
				_preview = new WebBrowser { Dock = DockStyle.Fill };
				right.Panel1.Controls.Add(_grid);
				right.Panel2.Controls.Add(_preview);
				split.Panel2.Controls.Add(right);
			}
			else
			{
				split.Panel2.Controls.Add(_grid);
			}

			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Top };
			Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 36 };
			ok.Location = new Point(buttons.Width - ok.Width - 8, 6);
			buttons.Controls.Add(ok);
			AcceptButton = ok;

			// Add and Insert on the tool bar repeat the last kind used, while the per-kind menu
			// entries are added in OnLoad. Cut is a copy followed by a delete.
			AddCommand("Add", delegate { AddItem(_lastAddedItemInfo); });
			AddCommand("Insert", delegate { InsertItem(_lastInsertedItemInfo); });
			AddCommand("Delete", delegate { DeleteSelected(); });
			AddCommand("Cut", delegate { CopySelected(); DeleteSelected(); });
			AddCommand("Copy", delegate { CopySelected(); });
			AddCommand("Paste", delegate { if (SelectedNode != null) Paste(SelectedNode); });
			AddCommand("Rename", delegate { if (SelectedNode != null) SelectedNode.BeginEdit(); });
			// MoveUp and MoveDown shift the node among its siblings; MoveLeft and MoveRight change
			// its nesting level.
			AddCommand("MoveUp", delegate { MoveSelected(-1); });
			AddCommand("MoveDown", delegate { MoveSelected(1); });
			AddCommand("MoveLeft", delegate { MoveLeftRight(true); });
			AddCommand("MoveRight", delegate { MoveLeftRight(false); });
			AddCommand("ChangeType", delegate { ChangeSelectedType(); });
			_toolBar.Items.Add(new ToolStripSeparator());
			_toolBar.Items.Add(C1Localizer.GetString("Load"), null, delegate { LoadLayoutFile(); });
			_toolBar.Items.Add(C1Localizer.GetString("Save"), null, delegate { SaveLayoutFile(); });

			// Docked controls added later are laid out first, so the buttons, option panel and
			// tool bar take their edges before the split container fills the rest.
			Controls.Add(split);
			Controls.Add(_additionalOptions);
			Controls.Add(_toolBar);
			Controls.Add(buttons);

			_tree.AfterSelect += delegate { OnSelectionChanged(); };
			_tree.AfterLabelEdit += delegate(object s, NodeLabelEditEventArgs e) { OnTreeViewAfterLabelEdit(e, e.Node); };
			_grid.PropertyValueChanged += delegate(object s, PropertyValueChangedEventArgs e) { OnPropertyGridPropertyValueChanged(e.ChangedItem, SelectedNode); };
			_tree.ItemDrag += delegate(object s, ItemDragEventArgs e) { _tree.DoDragDrop(e.Item, DragDropEffects.Move | DragDropEffects.Copy); };
			// Holding Ctrl (key state bit 8) makes the drag a copy; otherwise it is a move.
			_tree.DragOver += delegate(object s, DragEventArgs e) { e.Effect = (e.KeyState & 8) != 0 ? DragDropEffects.Copy : DragDropEffects.Move; };
			_tree.DragDrop += OnTreeDragDrop;
		}

		#region ** what the derived editors use

		/// <summary>
		/// These write-only switches are set by the derived SyncUI for the selected item; each one
		/// enables or disables the command's tool bar button and menu entry together.
		/// </summary>
		protected bool AllowAdd { set { Enable("Add", value); } }
		protected bool AllowInsert { set { Enable("Insert", value); } }
		protected bool AllowChangeType { set { Enable("ChangeType", value); } }
		protected bool AllowCopy { set { Enable("Copy", value); } }
		protected bool AllowCut { set { Enable("Cut", value); } }
		protected bool AllowDelete { set { Enable("Delete", value); } }
		protected bool AllowRename { set { Enable("Rename", value); } }
		protected bool AllowMoveUp { set { Enable("MoveUp", value); } }
		protected bool AllowMoveDown { set { Enable("MoveDown", value); } }
		protected bool AllowMoveLeft { set { Enable("MoveLeft", value); } }
		protected bool AllowMoveRight { set { Enable("MoveRight", value); } }

		/// <summary>
		/// Sets whether Paste is allowed for the selected item; it is enabled once something was
		/// copied.
		/// </summary>
		protected bool AllowPaste
		{
			set { Enable("Paste", value && _clipboardData); }
		}

		/// <summary>
		/// Gets or sets whether something was copied.
		/// </summary>
		protected bool ClipboardData
		{
			get { return _clipboardData; }
			set { _clipboardData = value; }
		}

		/// <summary>
		/// Gets the item kinds of the editor.
		/// </summary>
		protected List<C1ItemInfo> ItemsInfo
		{
			get { return _itemsInfo; }
		}

		/// <summary>
		/// Gets the panel under the tree where an editor shows extra options.
		/// </summary>
		protected Panel AdditionalOptionsPanel
		{
			get { return _additionalOptions; }
		}

		protected TreeNode SelectedNode
		{
			get { return _tree.SelectedNode; }
		}

		protected void SetNodeAttributes(TreeNode node, C1NodeInfo nodeInfo)
		{
			SetNodeAttributes(node, nodeInfo.NodeText, nodeInfo);
		}

		/// <summary>
		/// The element must be a C1NodeInfo, because it becomes the node's Tag, which every command
		/// later casts back. A kind's image is added to the image list only when IndexOf does not
		/// find it, so nodes reusing that image share one index.
		/// </summary>
		protected void SetNodeAttributes(TreeNode node, string nodeText, object nodeElement)
		{
			C1NodeInfo nodeInfo = (C1NodeInfo)nodeElement;
			node.Text = nodeText;
			node.Tag = nodeInfo;
			Image image = nodeInfo.ItemInfo == null ? null : nodeInfo.ItemInfo.NodeImage;
			if (image != null)
			{
				int index = _images.Images.IndexOf(image);
				if (index < 0)
				{
					_images.Images.Add(image);
					index = _images.Images.Count - 1;
				}
				node.ImageIndex = node.SelectedImageIndex = index;
			}
		}

		/// <summary>
		/// Gets the first text of the form prefix1, prefix2, ... that no node of the list has.
		/// </summary>
		protected string GetNextItemTextId(string prefix, TreeNodeCollection nodes)
		{
			HashSet<string> used = new HashSet<string>();
			if (nodes != null)
			{
				foreach (TreeNode node in nodes)
				{
					used.Add(node.Text);
				}
			}
			// For prefix Item and nodes Item1 and Item3, the loop stops at 2 and returns Item2;
			// with null or empty nodes it returns Item1.
			int i = 1;
			while (used.Contains(prefix + i))
			{
				i++;
			}
			return prefix + i;
		}

		/// <summary>
		/// Redraws the grid and the preview after the derived editor changed an item outside the
		/// grid.
		/// </summary>
		protected void RefreshPropertyGrid()
		{
			_grid.Refresh();
			UpdatePreview();
		}

		/// <summary>
		/// Shows the add and insert menu entries of the item kinds that the selected item allows.
		/// </summary>
		protected void HideContextMenuItemsByItemType(Dictionary<object, bool> visibleByItemType, Dictionary<object, bool> enabledByItemType, Dictionary<object, bool> insertByItemType)
		{
			// An Add entry stays visible and enabled unless its kind maps to false, so a missing
			// dictionary or kind counts as allowed. Insert entries are left as they are when
			// insertByItemType is null; otherwise they are shown only for kinds that map to true.
			bool value;
			foreach (ToolStripMenuItem item in _addItems)
			{
				C1ItemInfo info = (C1ItemInfo)item.Tag;
				item.Visible = visibleByItemType == null || !visibleByItemType.TryGetValue(info.ItemType, out value) || value;
				item.Enabled = enabledByItemType == null || !enabledByItemType.TryGetValue(info.ItemType, out value) || value;
			}
			foreach (ToolStripMenuItem item in _insertItems)
			{
				C1ItemInfo info = (C1ItemInfo)item.Tag;
				item.Visible = insertByItemType == null ? item.Visible : insertByItemType.TryGetValue(info.ItemType, out value) && value;
			}
		}

		#endregion

		#region ** what the derived editors override

		protected virtual bool AllowControlPreview
		{
			get { return true; }
		}

		protected virtual List<C1ItemInfo> FillAvailableControlItems()
		{
			return new List<C1ItemInfo>();
		}

		protected virtual void LoadControl(TreeView mainTreeView) { }

		/// <summary>
		/// Returning null makes Add, Insert and ChangeType do nothing.
		/// </summary>
		protected virtual C1NodeInfo CreateNodeInfo(C1ItemInfo itemInfo, TreeNodeCollection nodesList)
		{
			return null;
		}

		/// <summary>
		/// Called before the tree changes; destinationIndex is the position in the destination's
		/// child list, equal to its count for an append.
		/// </summary>
		protected virtual void Insert(object item, object destinationItem, int destinationIndex) { }

		/// <summary>
		/// ownerItem is the parent node's element, or null for a root node.
		/// </summary>
		protected virtual void Delete(object item, object ownerItem) { }

		protected virtual void Copy(object item, C1ItemInfo itemInfo) { }

		protected virtual void Paste(TreeNode destinationNode) { }

		protected virtual void LoadFromXML(string fileName) { }

		protected virtual void SaveToXML(string fileName) { }

		protected virtual void ShowPreviewHtml(WebBrowser previewer) { }

		/// <summary>
		/// Moves the dragged item into the node it was dropped on.
		/// </summary>
		protected virtual void MoveDrag(TreeNode sourceNode, TreeNode destinationNode)
		{
			// The control is changed first, then the node, with its subtree, is moved to the end
			// of the destination's children.
			C1NodeInfo source = (C1NodeInfo)sourceNode.Tag;
			Delete(source.Element, ParentElement(sourceNode));
			sourceNode.Remove();
			Insert(source.Element, ((C1NodeInfo)destinationNode.Tag).Element, destinationNode.Nodes.Count);
			destinationNode.Nodes.Add(sourceNode);
			_tree.SelectedNode = sourceNode;
		}

		/// <summary>
		/// Pastes a copy of the dragged item into the node it was dropped on.
		/// </summary>
		protected virtual void CopyDrag(TreeNode sourceNode, TreeNode destinationNode)
		{
			// Goes through the same Copy and Paste overrides as the menu commands, so it replaces
			// whatever was copied before.
			C1NodeInfo source = (C1NodeInfo)sourceNode.Tag;
			Copy(source.Element, source.ItemInfo);
			Paste(destinationNode);
		}

		protected virtual void OnTreeViewAfterLabelEdit(NodeLabelEditEventArgs e, TreeNode selectedNode) { }

		protected virtual void OnPropertyGridPropertyValueChanged(GridItem changedGridItem, TreeNode selectedNode)
		{
			UpdatePreview();
		}

		/// <summary>
		/// Updates the tool bar and the menu after the Allow properties were set for the selected
		/// item.
		/// </summary>
		protected virtual void SyncUI(C1ItemInfo itemInfo, C1ItemInfo parentItemInfo, C1ItemInfo previousItemInfo)
		{
			ToolStripItem[] paste;
			// Paste is switched off while nothing was copied; TryGetValue checks for the entry
			// first, because Enable indexes _commands directly.
			if (!_clipboardData && _commands.TryGetValue("Paste", out paste))
			{
				Enable("Paste", false);
			}
			// The &= can only turn Add entries off, so an entry disabled earlier stays disabled. A
			// kind without EnableChildItems, or no kind at all, disables every Add entry.
			bool childItems = itemInfo != null && itemInfo.EnableChildItems;
			foreach (ToolStripMenuItem item in _addItems)
			{
				item.Enabled &= childItems;
			}
		}

		#endregion

		#region ** the form's own work

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// A null list from the override is treated as empty.
			_itemsInfo = FillAvailableControlItems() ?? new List<C1ItemInfo>();
			foreach (C1ItemInfo info in _itemsInfo)
			{
				if (!info.Visible)
				{
					continue;
				}
				// A fresh local for each iteration, so each menu handler keeps its own kind.
				C1ItemInfo current = info;
				ToolStripMenuItem add = new ToolStripMenuItem(C1Localizer.GetString("Add") + " " + info.ContextMenuStripText, info.NodeImage, delegate { AddItem(current); }) { Tag = info };
				ToolStripMenuItem insert = new ToolStripMenuItem(C1Localizer.GetString("Insert") + " " + info.ContextMenuStripText, info.NodeImage, delegate { InsertItem(current); }) { Tag = info };
				_addItems.Add(add);
				_insertItems.Add(insert);
				_menu.Items.Add(add);
				_menu.Items.Add(insert);
				// When several kinds are Default, the last one wins.
				if (info.Default)
				{
					_lastAddedItemInfo = _lastInsertedItemInfo = _lastChangedItemInfo = info;
				}
			}
			LoadControl(_tree);
			// Selects the first root if LoadControl selected nothing; setting SelectedNode raises
			// AfterSelect.
			if (_tree.SelectedNode == null && _tree.Nodes.Count > 0)
			{
				_tree.SelectedNode = _tree.Nodes[0];
			}
			// Called explicitly so the grid and commands are set up even when the selection did
			// not change.
			OnSelectionChanged();
		}

		protected override void OnShown(EventArgs e)
		{
			// isInModalMode is static and shared by every editor; it records whether this one was
			// opened with ShowDialog, until it closes.
			isInModalMode = Modal;
			base.OnShown(e);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			isInModalMode = false;
			base.OnFormClosed(e);
		}

		private void AddCommand(string name, EventHandler handler)
		{
			string text = C1Localizer.GetString(name);
			ToolStripButton button = new ToolStripButton(text, null, handler) { DisplayStyle = ToolStripItemDisplayStyle.Text };
			ToolStripMenuItem item = new ToolStripMenuItem(text, null, handler);
			_toolBar.Items.Add(button);
			_menu.Items.Add(item);
			_commands[name] = new ToolStripItem[] { button, item };
		}

		private void Enable(string name, bool enabled)
		{
			// Throws KeyNotFoundException for a name that AddCommand did not register; every Allow
			// setter uses a registered name.
			foreach (ToolStripItem item in _commands[name])
			{
				item.Enabled = enabled;
			}
		}

		private static object ParentElement(TreeNode node)
		{
			return node.Parent == null ? null : ((C1NodeInfo)node.Parent.Tag).Element;
		}

		private void OnSelectionChanged()
		{
			TreeNode node = SelectedNode;
			// Nodes without a C1NodeInfo tag leave the grid and commands unchanged.
			C1NodeInfo info = node == null ? null : node.Tag as C1NodeInfo;
			if (info == null)
			{
				return;
			}
			_grid.SelectedObject = info.Element;
			C1ItemInfo parentInfo = node.Parent == null ? null : ((C1NodeInfo)node.Parent.Tag).ItemInfo;
			// The previous kind is passed before it is overwritten, so SyncUI can compare the old
			// and new selection.
			SyncUI(info.ItemInfo, parentInfo, _previousItemInfo);
			_previousItemInfo = info.ItemInfo;
			UpdatePreview();
		}

		private void UpdatePreview()
		{
			if (_preview != null)
			{
				ShowPreviewHtml(_preview);
			}
		}

		private TreeNode NewNode(C1NodeInfo nodeInfo)
		{
			TreeNode node = new TreeNode();
			SetNodeAttributes(node, nodeInfo);
			return node;
		}

		private void AddItem(C1ItemInfo itemInfo)
		{
			// The new item becomes the last child of the selected node, appended at
			// parent.Nodes.Count in both the control and the tree, and is then selected.
			TreeNode parent = SelectedNode;
			if (parent == null || itemInfo == null)
			{
				return;
			}
			C1NodeInfo nodeInfo = CreateNodeInfo(itemInfo, parent.Nodes);
			if (nodeInfo != null)
			{
				Insert(nodeInfo.Element, ((C1NodeInfo)parent.Tag).Element, parent.Nodes.Count);
				TreeNode node = NewNode(nodeInfo);
				parent.Nodes.Add(node);
				_lastAddedItemInfo = itemInfo;
				_tree.SelectedNode = node;
			}
		}

		private void InsertItem(C1ItemInfo itemInfo)
		{
			// Inserts before the selected node among its siblings; a root node has no parent to
			// insert into, so nothing happens.
			TreeNode before = SelectedNode;
			if (before == null || before.Parent == null || itemInfo == null)
			{
				return;
			}
			TreeNode parent = before.Parent;
			C1NodeInfo nodeInfo = CreateNodeInfo(itemInfo, parent.Nodes);
			if (nodeInfo != null)
			{
				int index = before.Index;
				Insert(nodeInfo.Element, ((C1NodeInfo)parent.Tag).Element, index);
				TreeNode node = NewNode(nodeInfo);
				parent.Nodes.Insert(index, node);
				_lastInsertedItemInfo = itemInfo;
				_tree.SelectedNode = node;
			}
		}

		private void DeleteSelected()
		{
			TreeNode node = SelectedNode;
			// Root nodes cannot be deleted.
			if (node != null && node.Parent != null)
			{
				Delete(((C1NodeInfo)node.Tag).Element, ParentElement(node));
				node.Remove();
				RefreshPropertyGrid();
			}
		}

		private void CopySelected()
		{
			TreeNode node = SelectedNode;
			if (node != null)
			{
				C1NodeInfo info = (C1NodeInfo)node.Tag;
				Copy(info.Element, info.ItemInfo);
			}
		}

		// moves the selected item among its siblings
		private void MoveSelected(int offset)
		{
			TreeNode node = SelectedNode;
			if (node == null || node.Parent == null)
			{
				return;
			}
			TreeNode parent = node.Parent;
			// With three children and the node at index 2, MoveUp gives 1, so the node is removed
			// and reinserted at 1. MoveDown gives 3, which is out of range, so nothing moves. The
			// index counts positions after removal, so moving a from 0 to 1 in a, b, c yields b,
			// a, c.
			int index = node.Index + offset;
			if (index < 0 || index >= parent.Nodes.Count)
			{
				return;
			}
			object element = ((C1NodeInfo)node.Tag).Element;
			Delete(element, ((C1NodeInfo)parent.Tag).Element);
			node.Remove();
			Insert(element, ((C1NodeInfo)parent.Tag).Element, index);
			parent.Nodes.Insert(index, node);
			_tree.SelectedNode = node;
		}

		// left: after the parent, in the grand parent; right: into the previous sibling
		private void MoveLeftRight(bool left)
		{
			TreeNode node = SelectedNode;
			if (node == null || node.Parent == null)
			{
				return;
			}
			// Moving left needs a grandparent; moving right needs a previous sibling.
			TreeNode target = left ? node.Parent.Parent : node.PrevNode;
			if (target == null)
			{
				return;
			}
			// Left places the node right after its former parent; right appends it as the last
			// child of the previous sibling. The index is read before Remove, which does not
			// change the parent's own Index.
			int index = left ? node.Parent.Index + 1 : target.Nodes.Count;
			object element = ((C1NodeInfo)node.Tag).Element;
			Delete(element, ParentElement(node));
			node.Remove();
			Insert(element, ((C1NodeInfo)target.Tag).Element, index);
			target.Nodes.Insert(index, node);
			_tree.SelectedNode = node;
		}

		// replaces the selected item by a new item of the last chosen kind
		private void ChangeSelectedType()
		{
			TreeNode node = SelectedNode;
			if (node == null || node.Parent == null || _lastChangedItemInfo == null)
			{
				return;
			}
			TreeNode parent = node.Parent;
			int index = node.Index;
			// The replacement is created while the old node is still in the list. Then the old
			// node and its subtree are removed, and the new node takes its index.
			C1NodeInfo nodeInfo = CreateNodeInfo(_lastChangedItemInfo, parent.Nodes);
			if (nodeInfo != null)
			{
				Delete(((C1NodeInfo)node.Tag).Element, ((C1NodeInfo)parent.Tag).Element);
				node.Remove();
				Insert(nodeInfo.Element, ((C1NodeInfo)parent.Tag).Element, index);
				TreeNode newNode = NewNode(nodeInfo);
				parent.Nodes.Insert(index, newNode);
				_tree.SelectedNode = newNode;
			}
		}

		private void OnTreeDragDrop(object sender, DragEventArgs e)
		{
			TreeNode source = (TreeNode)e.Data.GetData(typeof(TreeNode));
			TreeNode destination = _tree.GetNodeAt(_tree.PointToClient(new Point(e.X, e.Y)));
			if (source == null || destination == null || source == destination)
			{
				return;
			}
			// Walks up from the drop target, so a node cannot be dropped into itself or into one
			// of its descendants.
			for (TreeNode n = destination; n != null; n = n.Parent)
			{
				if (n == source)
				{
					return;
				}
			}
			if (e.Effect == DragDropEffects.Copy)
			{
				CopyDrag(source, destination);
			}
			else
			{
				MoveDrag(source, destination);
			}
		}

		private void LoadLayoutFile()
		{
			using (OpenFileDialog dialog = new OpenFileDialog { Filter = "XML|*.xml" })
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					LoadFromXML(dialog.FileName);
					// After loading, the tree is rebuilt from the control, and the selection
					// handler reapplies the grid and command state.
					LoadControl(_tree);
					OnSelectionChanged();
				}
			}
		}

		private void SaveLayoutFile()
		{
			using (SaveFileDialog dialog = new SaveFileDialog { Filter = "XML|*.xml" })
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					SaveToXML(dialog.FileName);
				}
			}
		}

		#endregion
	}
}
