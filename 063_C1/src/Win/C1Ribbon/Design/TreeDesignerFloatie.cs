/*
 * Provides a designer popup with a checkbox tree that mirrors the ribbon's elements: the
 * application menu, the config toolbar, every tab with its groups and items, and the QAT items.
 * Toggling a checkbox sets the element's Visible property, and selecting a node selects that
 * element in the designer. Dragging a node moves the tree node live while the mouse moves; the
 * ribbon's own collections change only on mouse up, with change notifications around each change.
 * The bottom-right grip of the content panel resizes the popup. Two glyphs draw an overlay image
 * over the QAT or config toolbar that holds the group currently under the designer's focus.
 */
using System;
using System.Drawing;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Windows.Forms.Design.Behavior;
using System.ComponentModel.Design;
using System.ComponentModel;

using C1.Framework;
using C1.Util.Localization;
using C1.Win.C1Ribbon;

namespace C1.Win.C1Ribbon.Design
{
	#region TreeDesignerFloatie

	internal class TreeDesignerFloatie : EditCommand
	{
		private C1Ribbon _ribbon;
		/// <summary>
		/// Node whose Tag is the element selected in the designer when the tree was built; it is
		/// selected once loading finishes.
		/// </summary>
		private TreeNode _selected;
		/// <summary>
		/// Offset from the cursor to the popup's bottom-right corner, taken at mouse down on the
		/// size grip.
		/// </summary>
		private Point _sizingOrigin;
		/// <summary>
		/// Node being dragged, or null when no drag is in progress; UpdateUI does nothing while it
		/// is set.
		/// </summary>
		private TreeNode _treeDragNode;
		/// <summary>
		/// Collection that currently holds the dragged node and its index there; both track each
		/// live move in _tree_MouseMove.
		/// </summary>
		private TreeNodeCollection _treeDragCollection;
		private int _treeDragIndex;
		/// <summary>
		/// _sizeGripSelected means the cursor is over the grip, and _sizing means a resize drag is
		/// in progress.
		/// </summary>
		private bool _sizing;
		private bool _sizeGripSelected;
		/// <summary>
		/// Set while LoadValues syncs the checkboxes, so _tree_AfterCheck ignores check changes
		/// made by code.
		/// </summary>
		private bool _updating;
		private bool _initiallyLoaded;
		private IContainer components;
		private TreeView _tree;
		private ImageList _images;

		public TreeDesignerFloatie()
		{
			InitializeComponent();

			captionLabel.Text = LocalizedStrings.GetString("Hide/Show Ribbon Items");
		}

		public TreeDesignerFloatie(C1Ribbon control)
			: this()
		{
			// The ribbon is stored both in the inherited component field and in _ribbon.
			component = control;

			_ribbon = control;

			// The image list starts empty, so these glyphs get indexes 0 to 19 in this order, and
			// CreateNode's default indexes refer to them; images added later for custom element
			// images come after index 19.
			ImageList.ImageCollection imgs = _images.Images;

			imgs.Add(RibbonCursors.GlyphButton);
			imgs.Add(RibbonCursors.GlyphListItem);
			imgs.Add(RibbonCursors.GlyphGallery);
			imgs.Add(RibbonCursors.GlyphColorPicker);
			imgs.Add(RibbonCursors.GlyphSplitButton);
			imgs.Add(RibbonCursors.GlyphDatePicker);
			imgs.Add(RibbonCursors.GlyphComboBox);
			imgs.Add(RibbonCursors.GlyphDropDown);
			imgs.Add(RibbonCursors.GlyphSeparator);
			imgs.Add(RibbonCursors.GlyphToggleGroup);
			imgs.Add(RibbonCursors.GlyphItemContainer);
			imgs.Add(RibbonCursors.GlyphCheckBox);
			imgs.Add(RibbonCursors.GlyphTextBox);
			imgs.Add(RibbonCursors.GlyphLabel);
			imgs.Add(RibbonCursors.GlyphToggleButton);
			imgs.Add(RibbonCursors.GlyphButtonEllipse);
			imgs.Add(RibbonCursors.GlyphProgressBar);
			imgs.Add(RibbonCursors.GlyphTrackBar);
			imgs.Add(RibbonCursors.GlyphNumericBox);
			imgs.Add(RibbonCursors.GlyphTimePicker);
		}

		private void CreateNode(TreeNodeCollection c, RibbonTab tab)
		{
			TreeNode tn = new TreeNode();
			tn.Text = RibbonQatHelper.GetElementName(tab);
			tn.Tag = tab;
			// Index 0 is the first glyph added in the constructor; the tab's own image, if any, is
			// appended and used instead.
			int imageIndex = 0;
			if (tab.Image != null)
				imageIndex = _images.Images.Add(tab.Image, Color.Transparent);
			tn.ImageIndex = tn.SelectedImageIndex = imageIndex;
			c.Add(tn);
			if (object.ReferenceEquals(host.GetSelectedItem(), tab))
				_selected = tn;
			foreach (RibbonGroup grp in tab.Groups)
				CreateNode(tn.Nodes, grp);
		}

		private void CreateNode(TreeNodeCollection c, RibbonGroup grp)
		{
			TreeNode tn = new TreeNode();
			tn.Text = RibbonQatHelper.GetElementName(grp);
			tn.Tag = grp;
			int imageIndex = 1;
			if (grp.Image != null)
				imageIndex = _images.Images.Add(grp.Image, Color.Transparent);
			tn.ImageIndex = tn.SelectedImageIndex = imageIndex;
			c.Add(tn);
			if (object.ReferenceEquals(host.GetSelectedItem(), grp))
				_selected = tn;
			foreach (RibbonItem item in grp.Items)
				CreateNode(tn.Nodes, item);
		}

		private void CreateNode(TreeNodeCollection c, RibbonItem item)
		{
			TreeNode tn = new TreeNode();
			tn.Text = RibbonQatHelper.GetElementName(item);
			tn.Tag = item;
			// The first matching type test wins, so reordering the tests can change the glyph of
			// an item that matches more than one. An item with a SmallImage always uses that
			// image, and an item matching no test keeps index 15.
			int imageIndex = 15;
			if (item.SmallImage != null)
				imageIndex = _images.Images.Add(item.SmallImage, Color.Transparent);
			else if (item is RibbonListItem)
				imageIndex = 1;
			else if (item is RibbonGallery)
				imageIndex = 2;
			else if (item is RibbonColorPicker || item is RibbonColorPickerItem)
				imageIndex = 3;
			else if (item is RibbonSplitButton)
				imageIndex = 4;
			else if (item is RibbonDatePicker)
				imageIndex = 5;
			else if (item is RibbonComboBox)
				imageIndex = 6;
			else if (item is RibbonDropDownBase)
				imageIndex = 7;
			else if (item is RibbonSeparator)
				imageIndex = 8;
			else if (item is RibbonToggleGroup)
				imageIndex = 9;
			else if (item is RibbonItemContainer)
				imageIndex = 10;
			else if (item is RibbonCheckBox)
				imageIndex = 11;
			else if (item is RibbonTextBox)
				imageIndex = 12;
			else if (item is RibbonLabel)
				imageIndex = 13;
			else if (item is RibbonToggleButton)
				imageIndex = 14;
			else if (item is RibbonButton || item is RibbonGalleryItem)
				imageIndex = 15;
			else if (item is RibbonProgressBar)
				imageIndex = 16;
			else if (item is RibbonTrackBar)
				imageIndex = 17;
			else if (item is RibbonNumericBox)
				imageIndex = 18;
			else if (item is RibbonTimePicker)
				imageIndex = 19;
			tn.ImageIndex = tn.SelectedImageIndex = imageIndex;
			c.Add(tn);
			if (object.ReferenceEquals(host.GetSelectedItem(), item))
				_selected = tn;
			// Color pickers and date pickers get no child nodes. Combo boxes skip their Items but
			// still list QatItems. Only the application menu also lists its LeftPaneItems.
			if (!(item is RibbonColorPicker || item is RibbonDatePicker))
			{
				RibbonElement item_ = item;
				if (!(item is RibbonComboBox))
				{
					RibbonItemCollectionBase items = item_.GetItems(RibbonItemListKind.Items); // Items
					if (items != null)
						foreach (RibbonItem child in items)
							CreateNode(tn.Nodes, child);
				}
				if (item is RibbonApplicationMenu)
				{
					RibbonItemCollectionBase items = item_.GetItems(RibbonItemListKind.LeftPaneItems);
					if (items != null)
						foreach (RibbonItem child in items)
							CreateNode(tn.Nodes, child);
				}
				RibbonItemCollectionBase qatItems = item_.GetItems(RibbonItemListKind.QatItems);
				if (qatItems != null)
					foreach (RibbonItem child in qatItems)
						CreateNode(tn.Nodes, child);
			}
		}

		/// <summary>
		/// The checkbox shows the element's own Visible value. The text is grayed when any ancestor
		/// is hidden. For example, a hidden tab shows unchecked in normal color, while its groups
		/// and items are drawn gray whatever their own state.
		/// </summary>
		private void UpdateTree(TreeNode tn, bool disable)
		{
			bool v = false;
			if (tn.Tag is RibbonItem)
				v = ((RibbonItem)tn.Tag).Visible;
			else if (tn.Tag is RibbonGroup)
				v = ((RibbonGroup)tn.Tag).Visible;
			else if (tn.Tag is RibbonTab)
				v = ((RibbonTab)tn.Tag).Visible;

			tn.Checked = v;
			tn.ForeColor = disable ? SystemColors.GrayText : SystemColors.WindowText;
			disable |= !v;

			foreach (TreeNode child in tn.Nodes)
				UpdateTree(child, disable);
		}

		protected override void LoadValues()
		{
			TreeNodeCollection nodes = _tree.Nodes;

			// The tree is built only once per popup; later calls only resync checkboxes and
			// colors, which keeps the user's expand and drag state.
			if (!_initiallyLoaded)
			{
				// new floatie
				_tree.BeginUpdate();
				nodes.Clear();
				// The top level always begins with the application menu at index 0 and the config
				// toolbar at index 1, then the tabs, then the QAT items; _tree_MouseUp depends on
				// that offset of 2.
				CreateNode(nodes, _ribbon.ApplicationMenu);
				CreateNode(nodes, _ribbon.ConfigToolBar);
				foreach (RibbonTab tab in _ribbon.Tabs)
					CreateNode(nodes, tab);
				foreach (RibbonItem item in _ribbon.Qat.Items)
					CreateNode(nodes, item);
				_tree.EndUpdate();

				if (_selected != null)
					_tree.SelectedNode = _selected;
				_initiallyLoaded = true;
				// Collapsing after setting SelectedNode leaves only the top level shown.
				_tree.CollapseAll();
			}

			_updating = true;
			foreach (TreeNode tn in nodes)
				UpdateTree(tn, false);
			_updating = false;
		}

		private void _tree_AfterCheck(object sender, TreeViewEventArgs e)
		{
			if (_updating)
				return;

			// The value is set through the property descriptor obtained from the host instead of a
			// direct assignment. When that raises InvalidOperationException, the error is reported
			// and the UI is not refreshed.
			Component comp = (Component)e.Node.Tag;
			PropertyDescriptor pd = host.GetProperty(comp, "Visible");

			try
			{
				pd.SetValue(comp, e.Node.Checked);
			}
			catch (InvalidOperationException ex)
			{
				host.GetDesignHost().ReportError(ex);
				return;
			}

			RefreshState();

			// Changing SelectedNode raises AfterSelect, which runs UpdateUI; the direct call is
			// needed only when the node was already selected.
			if (_tree.SelectedNode != e.Node)
			{
				_tree.SelectedNode = e.Node;
				// will call UpdateUI
			}
			else
				UpdateUI(e.Node.Tag);
		}

		private void _tree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			UpdateUI(e.Node.Tag);
		}

		private void UpdateUI(object tag)
		{
			// Selection changes during building or dragging must not reach the designer;
			// _tree_MouseUp calls this once the drag ends.
			if (!_initiallyLoaded || _treeDragNode != null)
				return;

			RibbonElement config = null;
			host.SetSelectedItem(null);

			if (tag is RibbonItem)
			{
				RibbonItemContext ri = ((RibbonItem)tag).GetViewElement();
				// Follows DesignerSkipAttribute links up through each PopupHolder until it reaches
				// an element without the attribute; that element's target becomes the designer
				// selection.
				while (true)
				{
					DesignerSkipAttribute subItem = ri.GetAttribute(typeof(DesignerSkipAttribute)) as DesignerSkipAttribute;
					if (subItem == null)
						break;
					ri = subItem.PopupHolder;
				}
				host.SetSelectedItem(((IHitElement)ri).GetTarget());
				config = ((IHitElement)ri).GetTarget();
			}
			else if (tag is RibbonGroup)
			{
				RibbonGroup rb = (RibbonGroup)tag;
				config = rb;
				host.SetSelectedItem(rb);
			}
			else if (tag is RibbonTab)
			{
				RibbonTab rt = (RibbonTab)tag;
				config = rt;
				host.SetSelectedItem(rt);
			}
			// The selection service is used only when the ribbon is sited. A selected item whose
			// Owner is unsited is cleared afterwards.
			if (config != null && _ribbon.Site != null)
				host.GetSelectionService().SetSelectedComponents(new IComponent[] { (IComponent)config }, SelectionTypes.Replace);
			if (host.GetSelectedItem() != null && host.GetSelectedItem().Owner.Site == null)
				host.SetSelectedItem(null);
			host.GetRootControl().Invalidate();
		}

		private void _tree_ItemDrag(object sender, ItemDragEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
				return;

			_treeDragNode = (TreeNode)e.Item;

			// The application menu and config toolbar are fixed at the top of the tree and cannot
			// be dragged.
			if (_treeDragNode.Tag is RibbonApplicationMenu || _treeDragNode.Tag is RibbonConfigToolBar)
			{
				_treeDragNode = null;
				return;
			}
			Cursor = RibbonCursors.DragCursor;

			TreeNode node = _treeDragNode.Parent;
			if (node != null)
				_treeDragCollection = node.Nodes;
			else
				_treeDragCollection = _tree.Nodes;

			// The starting collection and index are recorded, so every later move knows where to
			// remove the node from.
			_treeDragIndex = _treeDragCollection.IndexOf(_treeDragNode);
		}

		private bool _treeIsAccessibleNode(TreeNode node)
		{
			// The application menu and config toolbar nodes accept only a dragged RibbonItem that
			// is not a RibbonToolBar and whose view element IsRibbonBar.
			if (node.Tag is RibbonApplicationMenu || node.Tag is RibbonConfigToolBar)
			{
				RibbonItem item = _treeDragNode.Tag as RibbonItem;
				if (item != null && !(item is RibbonToolBar))
					return item.GetViewElement().IsRibbonBar;
				return false;
			}
			// Walks up from the hovered node; meeting the dragged node means the target is the
			// dragged node or one of its descendants.
			while (node != null)
			{
				if (object.ReferenceEquals(node, _treeDragNode))
					return false; // do not drag node on its child (or itself)
				node = node.Parent;
			}
			return true;
		}

		/// <summary>
		/// A null node means the top level, which accepts only tabs. A tab accepts only groups. A
		/// group accepts items whose view element IsRibbonBar. Font combo boxes and color pickers
		/// accept nothing. Other items decide through CanContain on their view elements.
		/// </summary>
		private bool _treeCanBeDroppedTo(TreeNode node)
		{
			if (node == null)
				return _treeDragNode.Tag is RibbonTab;
			if (node.Tag is RibbonTab)
				return _treeDragNode.Tag is RibbonGroup;
			if (node.Tag is RibbonGroup)
			{
				RibbonItem item = _treeDragNode.Tag as RibbonItem;
				return item != null && item.GetViewElement().IsRibbonBar;
			}
			if (node.Tag is RibbonFontComboBox || node.Tag is RibbonColorPicker)
				return false;
			RibbonItem item1 = node.Tag as RibbonItem;
			RibbonItem item2 = _treeDragNode.Tag as RibbonItem;
			return item1 != null && item2 != null && item1.GetViewElement().CanContain(item2.GetViewElement());
		}

		private void _tree_MouseMove(object sender, MouseEventArgs e)
		{
			if (_treeDragNode != null)
			{
				// Releasing the button outside the tree never raises MouseUp here, so a move
				// without the left button ends the drag with no change to the model.
				if ((e.Button & MouseButtons.Left) != MouseButtons.Left)
				{
					Cursor = Cursors.Arrow;
					_treeDragNode = null;
					return;
				}
				TreeNode nodeAtCursor = _tree.GetNodeAt(e.X, e.Y);

				if (nodeAtCursor != null && _treeIsAccessibleNode(nodeAtCursor))
				{
					TreeNode node = nodeAtCursor.Parent;
					TreeNodeCollection collection = (node != null) ? node.Nodes : _tree.Nodes;
					// Within the same collection the node is removed, then inserted at the hovered
					// index. With [A,B,X,C,D], dragging X over C (3) gives [A,B,C,X,D], and over B
					// (1) gives [A,X,B,C,D], so the node lands after the target when moving down
					// and before it when moving up.
					if (object.ReferenceEquals(collection, _treeDragCollection))
					{
						int newIndex = collection.IndexOf(nodeAtCursor);
						collection.RemoveAt(_treeDragIndex);
						collection.Insert(newIndex, _treeDragNode);
						_treeDragIndex = newIndex;
					}
					else
					{
						// Three fallbacks are tried in turn: beside the hovered node, as the
						// hovered node's first child, or as the first child of its first child.
						// For example, a group dragged over another tab lands beside that tab's
						// groups or first inside the tab.
						if (_treeCanBeDroppedTo(node))
						{
							_treeDragCollection.RemoveAt(_treeDragIndex);
							_treeDragCollection = collection;
							_treeDragIndex = collection.IndexOf(nodeAtCursor);
							collection.Insert(_treeDragIndex, _treeDragNode);

						}
						else if (_treeCanBeDroppedTo(nodeAtCursor))
						{
							_treeDragCollection.RemoveAt(_treeDragIndex);
							_treeDragCollection = nodeAtCursor.Nodes;
							_treeDragIndex = 0;
							_treeDragCollection.Insert(0, _treeDragNode);
						}
						else if (nodeAtCursor.Nodes.Count > 0 && _treeCanBeDroppedTo(nodeAtCursor.Nodes[0]))
						{
							_treeDragCollection.RemoveAt(_treeDragIndex);
							_treeDragCollection = nodeAtCursor.Nodes[0].Nodes;
							_treeDragIndex = 0;
							_treeDragCollection.Insert(0, _treeDragNode);
						}
						else
							return;
					}
				}
				// Keeps the dragged node highlighted; UpdateUI ignores this because a drag is in
				// progress.
				_tree.SelectedNode = _treeDragNode;
			}
			else
			{
				// The mouse moved from the content panel into the tree, so the size-grip cursor is
				// dropped.
				if (_sizeGripSelected)
				{
					_sizeGripSelected = false;
					Cursor = Cursors.Arrow;
				}
			}
		}

		private void _tree_MouseUp(object sender, MouseEventArgs e)
		{
			if (_treeDragNode != null)
			{
				object tag = _treeDragNode.Tag;
				TreeNode node = _treeDragNode.Parent;

				PropertyDescriptor owner = null;
				PropertyDescriptor otherOwner = null;

				// The tree holds the two fixed nodes before the tabs, so top-level index i maps to
				// Tabs index i - 2. For example, a tab dropped at tree index 3 goes to Tabs index
				// 1.
				if (tag is RibbonTab && node == null)
				{
					RibbonTab tab = (RibbonTab)tag;
					int oldIndex = _ribbon.Tabs.IndexOf(tab);
					if (oldIndex != _treeDragIndex - 2)
					{
						owner = host.GetProperty(_ribbon, "Tabs");
						// If the change service refuses, the handler returns and the ribbon
						// collections stay as they were.
						if (!host.NotifyComponentChanging(_ribbon, owner))
							return;
						_ribbon.Tabs.RemoveAt(oldIndex);
						_ribbon.Tabs.Insert(_treeDragIndex - 2, tab);
						host.NotifyComponentChanged(_ribbon, owner);
					}
				}
				else if (node != null)
				{
					if (tag is RibbonGroup && node.Tag is RibbonTab)
					{
						// handle move group to another tab
						RibbonGroup grp = (RibbonGroup)tag;
						RibbonTab tab1 = grp.GetTab();
						RibbonTab tab2 = (RibbonTab)node.Tag;

						int oldIndex = tab1.Groups.IndexOf(grp);
						// The tree index after the move is the target index in the model, since
						// both use RemoveAt followed by Insert in the same order. Nothing is
						// written when the group stays at the same place in the same tab.
						if (!object.ReferenceEquals(tab1, tab2) || oldIndex != _treeDragIndex)
						{
							owner = host.GetProperty(tab1, "Groups");
							if (!host.NotifyComponentChanging(tab1, owner))
								return;
							if (!object.ReferenceEquals(tab1, tab2))
							{
								otherOwner = host.GetProperty(tab2, "Groups");
								if (!host.NotifyComponentChanging(tab2, otherOwner))
									return;
							}
							// Both owners are told they are changing before the move, and both get
							// a changed notice after it.
							tab1.Groups.RemoveAt(oldIndex);
							tab2.Groups.Insert(_treeDragIndex, grp);

							host.NotifyComponentChanged(tab1, owner);
							if (!object.ReferenceEquals(tab1, tab2))
								host.NotifyComponentChanged(tab2, otherOwner);
						}
					}
					else if (tag is RibbonItem)
					{
						RibbonItem item = (RibbonItem)tag;
						RibbonElement parent = item.GetParent();
						RibbonItemCollectionBase parentItems = null; // shifting from
						RibbonItemCollectionBase items = null; // shifting to

						// Only groups, item containers, galleries and drop-downs are resolved as
						// source or destination. If either cannot be resolved, the model is left
						// as is.
						if (parent is RibbonGroup)
							parentItems = ((RibbonGroup)parent).Items;
						else if (parent is RibbonItemContainer)
							parentItems = ((RibbonItemContainer)parent).Items;
						else if (parent is RibbonGallery)
							parentItems = ((RibbonGallery)parent).Items;
						else if (parent is RibbonDropDownBase)
							parentItems = ((RibbonDropDownBase)parent).Items;

						if (node.Tag is RibbonGroup)
							items = ((RibbonGroup)node.Tag).Items;
						else if (node.Tag is RibbonItemContainer)
							items = ((RibbonItemContainer)node.Tag).Items;
						else if (node.Tag is RibbonGallery)
							items = ((RibbonGallery)node.Tag).Items;
						else if (node.Tag is RibbonDropDownBase)
							items = ((RibbonDropDownBase)node.Tag).Items;

						if (parentItems != null && items != null)
						{
							int oldIndex = parentItems.IndexOf(item);
							if (!object.ReferenceEquals(items, parentItems) || oldIndex != _treeDragIndex)
							{
								owner = host.GetProperty((Component)parent, "Items");
								if (!host.NotifyComponentChanging((Component)parent, owner))
									return;
								if (!object.ReferenceEquals(items, parentItems))
								{
									otherOwner = host.GetProperty((Component)node.Tag, "Items");
									if (!host.NotifyComponentChanging((Component)node.Tag, otherOwner))
										return;
								}
								parentItems.RemoveAt(oldIndex);
								items.Insert(_treeDragIndex, item);

								host.NotifyComponentChanged((Component)parent, owner);
								if (!object.ReferenceEquals(items, parentItems))
									host.NotifyComponentChanged((Component)node.Tag, otherOwner);
							}
						}
					}
				}
				// The drag node is cleared before UpdateUI, which skips its work while a drag is
				// active, so the final selection follows the dropped element.
				node = _treeDragNode;
				Cursor = Cursors.Arrow;
				_treeDragNode = null;
				UpdateUI(node.Tag); // will update selection
			}
		}

		private Rectangle _sizingRect()
		{
			Rectangle r = contentPanel.ClientRectangle;
			// A 14 by 15 grip set 16 pixels in from the panel's bottom-right. For the 306 by 243
			// panel it starts at (290, 227).
			return new Rectangle(r.Right - 16, r.Bottom - 16, 13 + 1, 14 + 1);
		}

		private void _textBox_Paint(object sender, PaintEventArgs e)
		{
			Rectangle r = _sizingRect();
			if (e.ClipRectangle.IntersectsWith(r))
				ControlPaint.DrawSizeGrip(e.Graphics, contentPanel.BackColor, r);
		}

		private void _textBox_MouseMove(object sender, MouseEventArgs e)
		{
			// With the left button up, the cursor only tracks whether the grip is hovered. With it
			// down during a resize, the popup follows the mouse.
			if ((e.Button & MouseButtons.Left) != MouseButtons.Left)
			{
				if (_sizingRect().Contains(e.Location))
				{
					if (!_sizeGripSelected)
					{
						_sizeGripSelected = true;
						Cursor = Cursors.SizeNWSE;
					}
				}
				else
				{
					if (_sizeGripSelected)
					{
						_sizeGripSelected = false;
						Cursor = Cursors.Arrow;
					}
				}
			}
			else
			{
				if (_sizing)
				{
					Rectangle r = _sizingRect();
					// Keeps the offset taken at mouse down. If Width is 366 and the click is at X
					// 350, the offset is 16, so moving to X 400 gives width 416. Both the old and
					// the new grip areas are repainted.
					Size = new Size(e.Location.X + _sizingOrigin.X, e.Location.Y + _sizingOrigin.Y);
					contentPanel.Invalidate(r);
					contentPanel.Invalidate(_sizingRect());
				}
			}
		}

		private void _textBox_MouseDown(object sender, MouseEventArgs e)
		{
			// A resize starts only when the grip was hovered at press time.
			if (_sizeGripSelected)
			{
				_sizingOrigin.X = Width - e.Location.X;
				_sizingOrigin.Y = Height - e.Location.Y;
				_sizing = true;
			}
		}

		private void _textBox_MouseUp(object sender, MouseEventArgs e)
		{
			_sizing = false;
		}

		#region Control Designer Code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// The image list is created empty here; the glyph indexes used by CreateNode depend on
		/// that. The tree is anchored on all sides, so it grows with the grip resize.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._tree = new System.Windows.Forms.TreeView();
			this._images = new System.Windows.Forms.ImageList(this.components);
			this.captionPanel.SuspendLayout();
			this.contentPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// _header
			// 
			this.captionPanel.Size = new System.Drawing.Size(306, 19);
			// 
			// _textBox
			// 
			this.contentPanel.Controls.Add(this._tree);
			this.contentPanel.Size = new System.Drawing.Size(306, 243);
			this.contentPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this._textBox_MouseDown);
			this.contentPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this._textBox_MouseMove);
			this.contentPanel.Paint += new System.Windows.Forms.PaintEventHandler(this._textBox_Paint);
			this.contentPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this._textBox_MouseUp);
			this.contentPanel.Controls.SetChildIndex(this.resetLink, 0);
			this.contentPanel.Controls.SetChildIndex(this._tree, 0);
			// 
			// _label
			// 
			this.resetLink.Location = new System.Drawing.Point(3, 155);
			this.resetLink.TabIndex = 1;
			this.resetLink.Visible = false;
			// 
			// _resetButton
			// 
			this.captionLabel.Size = new System.Drawing.Size(288, 15);
			// 
			// _tree
			// 
			this._tree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this._tree.CheckBoxes = true;
			this._tree.ImageIndex = 0;
			this._tree.ImageList = this._images;
			this._tree.Location = new System.Drawing.Point(12, 15);
			this._tree.Name = "elementsTree";
			this._tree.SelectedImageIndex = 0;
			this._tree.Size = new System.Drawing.Size(282, 216);
			this._tree.TabIndex = 0;
			this._tree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this._tree_AfterCheck);
			this._tree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this._tree_AfterSelect);
			this._tree.MouseUp += new System.Windows.Forms.MouseEventHandler(this._tree_MouseUp);
			this._tree.MouseMove += new System.Windows.Forms.MouseEventHandler(this._tree_MouseMove);
			this._tree.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this._tree_ItemDrag);
			// 
			// _images
			// 
			this._images.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this._images.ImageSize = new System.Drawing.Size(16, 16);
			this._images.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// TreeDesignerFloatieForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(366, 262);
			this.Name = "TreeDesignerFloatieForm";
			this.captionPanel.ResumeLayout(false);
			this.contentPanel.ResumeLayout(false);
			this.contentPanel.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
	}

	#endregion

	#region ConfigToolBarGlyph : Glyph

	/// <summary>
	/// Registers itself as an overlay of the design context. UpdateTarget picks the config toolbar
	/// that is the parent or grandparent of the current group, or null. It does so only when no
	/// element state is pending, and marks activity on change. ApplyTarget then commits that
	/// choice, repaints the old and new bounds, and Paint draws the overlay image there. GetHitTest
	/// returns null, so the glyph never takes the mouse.
	/// </summary>
	internal class ConfigToolBarGlyph : Glyph
	{
		private RibbonDesignContext _behavior;
		private RibbonConfigToolBar _cfgToolBar, _selectedCfgToolBar;
		private Rectangle _bounds = Rectangle.Empty;

		public ConfigToolBarGlyph(RibbonDesignContext behavior)
			: base(null)
		{
			_behavior = behavior;
			_behavior.SetOverlayD(this);
		}

		internal RibbonConfigToolBar GetCurrentToolBar() { return _selectedCfgToolBar; }

		public override Rectangle Bounds { get { return _bounds; } }

		internal void UpdateTarget()
		{
			RibbonElement ri = null;
			if (_behavior.GetCurrentGroup() != null && _behavior.GetPendingState() == RibbonElementKind.None)
			{
				ri = _behavior.GetCurrentGroup().GetParent();
				if (ri != null && !(ri is RibbonConfigToolBar))
				{
					ri = ri.GetParent();
					if (!(ri is RibbonConfigToolBar))
						ri = null;
				}
			}
			if (!object.ReferenceEquals(ri, _cfgToolBar))
			{
				// The cast is safe because the code above leaves ri either null or a
				// RibbonConfigToolBar.
				_cfgToolBar = (RibbonConfigToolBar)ri;
				_behavior.MarkActivity();
			}
		}

		internal void ApplyTarget()
		{
			if (!object.ReferenceEquals(_cfgToolBar, _selectedCfgToolBar))
			{
				RibbonConfigToolBar oldCcb = _selectedCfgToolBar;
				_selectedCfgToolBar = _cfgToolBar;
				if (oldCcb != null)
					_behavior.InvalidateRectangle(_bounds);
				if (_selectedCfgToolBar == null)
				{
					_bounds = Rectangle.Empty;
					return;
				}
				_bounds = _behavior.GetLabelGlyphBounds(_selectedCfgToolBar, true);
				_behavior.InvalidateRectangle(_bounds);
			}
		}

		public override void Paint(PaintEventArgs pe)
		{
			// Nothing is drawn while the adorner is dirty, and nothing when no toolbar is selected
			// or its bounds miss the clip area.
			if (!_behavior.IsAdornerDirty())
			{
				Rectangle r = _bounds;
				if (_selectedCfgToolBar != null && r.IntersectsWith(pe.ClipRectangle))
					pe.Graphics.DrawImage(RibbonCursors.QatTextBox, r);
			}
		}

		public override Cursor GetHitTest(Point p)
		{
			return null;
		}
	}

	#endregion

	#region QatGlyph : Glyph

	/// <summary>
	/// Works like ConfigToolBarGlyph, but looks for a RibbonQat as the current group's parent or
	/// grandparent and registers as the other overlay through SetOverlayC.
	/// </summary>
	internal class QatGlyph : Glyph
	{
		private RibbonDesignContext _behavior;
		private RibbonQat _qat, _selectedQat;
		private Rectangle _bounds = Rectangle.Empty;

		public QatGlyph(RibbonDesignContext behavior)
			: base(null)
		{
			_behavior = behavior;
			_behavior.SetOverlayC(this);
		}

		internal RibbonQat GetCurrentQat() { return _selectedQat; }

		public override Rectangle Bounds { get { return _bounds; } }

		internal void UpdateTarget()
		{
			RibbonElement ri = null;
			if (_behavior.GetCurrentGroup() != null && _behavior.GetPendingState() == RibbonElementKind.None)
			{
				ri = _behavior.GetCurrentGroup().GetParent();
				if (ri != null && !(ri is RibbonQat))
				{
					ri = ri.GetParent();
					if (!(ri is RibbonQat))
						ri = null;
				}
			}
			if (!object.ReferenceEquals(ri, _qat))
			{
				_qat = (RibbonQat)ri;
				_behavior.MarkActivity();
			}
		}

		internal void ApplyTarget()
		{
			// The old bounds are invalidated before being replaced; otherwise the previous overlay
			// image would stay on screen.
			if (!object.ReferenceEquals(_qat, _selectedQat))
			{
				RibbonQat oldQat = _selectedQat;
				_selectedQat = _qat;
				if (oldQat != null)
					_behavior.InvalidateRectangle(_bounds);
				if (_selectedQat == null)
				{
					_bounds = Rectangle.Empty;
					return;
				}
				_bounds = _behavior.GetLabelGlyphBounds(_selectedQat, true);
				_behavior.InvalidateRectangle(_bounds);
			}
		}

		public override void Paint(PaintEventArgs pe)
		{
			if (!_behavior.IsAdornerDirty())
			{
				Rectangle r = _bounds;
				if (_selectedQat != null && r.IntersectsWith(pe.ClipRectangle))
					pe.Graphics.DrawImage(RibbonCursors.QatTextBox, r);
			}
		}

		public override Cursor GetHitTest(Point p)
		{
			return null;
		}
	}


	#endregion
}
