/*
 * Drives a modal dialog that picks and orders the entries of a Quick Access Toolbar collection,
 * either its Items or its MenuItems depending on the constructor flag. The constructor loads
 * twenty fixed icons into imageList1. FillTree then mirrors the owning ribbon's application menu,
 * config toolbar, tabs, groups, items and QAT items into the left tree, and FillExistingItems
 * copies the target collection's current entries into the right list. Gray text on a tree node
 * marks it as not addable or already listed, and DoAddItem and the remove button flip that color.
 * After OK the caller reads CollectResultItems.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using C1.Win.C1Ribbon;
using C1.Util.Localization;

namespace C1.Win.C1Ribbon.Design
{
	/// <summary>
	/// Summary description for QatItemsEditorForm.
	/// </summary>
  #region class QatItemsEditorForm
  internal class QatItemsEditorForm : System.Windows.Forms.Form
  {
    #region fields

    /// <summary>
    /// Stays null after the parameterless constructor, which does not call FillTree; FillTree casts
    /// it to RibbonItem to reach the owning C1Ribbon.
    /// </summary>
    private RibbonQat _qat = null;
    /// <summary>
    /// Target collection, either Items or MenuItems of _qat; FillExistingItems reads its current
    /// entries to seed the list.
    /// </summary>
    private RibbonQatItemCollection _qatItems = null;
    /// <summary>
    /// True when editing MenuItems; separators are then grayed in the tree and cannot be added.
    /// </summary>
    private bool _isQatMenuItems;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TreeView _tree;
    private System.Windows.Forms.Button btnAddExisting;
    private System.Windows.Forms.ListBox _qatListbox;
    private System.Windows.Forms.Button btnUp;
    private System.Windows.Forms.Button btnDown;
    private System.Windows.Forms.Button btnRemove;
    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label lblQatList;
    private System.Windows.Forms.ImageList imageList1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.ToolTip toolTip1;

    #endregion

    #region .ctors

    /// <summary>
    /// Sets localized captions only; the tree stays empty until the two-argument constructor runs
    /// FillTree.
    /// </summary>
    public QatItemsEditorForm()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
			this.btnOK.Text = LocalizedStrings.GetString("OK");
			this.btnCancel.Text = LocalizedStrings.GetString("Cancel");
			this.label1.Text = LocalizedStrings.GetString("Existing Items");
			this.lblQatList.Text = LocalizedStrings.GetString("QAT Items");
			this.Text = LocalizedStrings.GetString("QAT Items Collection Editor");

		}

  	/// <summary>
  	/// Chains to the parameterless constructor for layout, then replaces the caption, list label
  	/// and tooltips to suit the chosen collection.
  	/// </summary>
  	public QatItemsEditorForm(RibbonQat qat, bool isQatMenuItems)
  		: this()
  	{
  		_qat = qat;
			_isQatMenuItems = isQatMenuItems;
			if (!isQatMenuItems)
			{
				_qatItems = qat.Items;
				this.Text = LocalizedStrings.GetString("QAT Items Collection Editor");
				this.lblQatList.Text = LocalizedStrings.GetString("QAT Items");
				this.toolTip1.SetToolTip(this.btnAddExisting, LocalizedStrings.GetString("Add to Quick Access Toolbar"));
				this.toolTip1.SetToolTip(this.btnRemove, LocalizedStrings.GetString("Remove from Quick Access Toolbar"));
			}
			else
			{
				_qatItems = qat.MenuItems;
				this.Text = LocalizedStrings.GetString("QAT MenuItems Collection Editor");
				this.lblQatList.Text = LocalizedStrings.GetString("QAT MenuItems");
				this.toolTip1.SetToolTip(this.btnAddExisting, LocalizedStrings.GetString("Add to Hot Item List"));
				this.toolTip1.SetToolTip(this.btnRemove, LocalizedStrings.GetString("Remove from Hot Item List"));
			}
			this.toolTip1.SetToolTip(this.btnDown, LocalizedStrings.GetString("Move Down"));
			this.toolTip1.SetToolTip(this.btnUp, LocalizedStrings.GetString("Move Up"));

			// The order of these twenty Add calls fixes indexes 0 to 19, which the FillNode
			// overloads hard-code (for example 5 for date pickers and 15 as the item fallback).
			// Inserting an image here shifts every later index, and images that FillNode adds
			// later land after index 19.
			ImageList.ImageCollection ic = this.imageList1.Images;
			ic.Add(RibbonCursors.QatItems());
			ic.Add(RibbonCursors.ListBoxItem());
			ic.Add(RibbonCursors.GalleryItem());
			ic.Add(RibbonCursors.ColorPicker());
			ic.Add(RibbonCursors.SplitButton());
      ic.Add(RibbonCursors.DatePicker());
			ic.Add(RibbonCursors.ComboBox());
			ic.Add(RibbonCursors.DropDownButton());
			ic.Add(RibbonCursors.Separator());
			ic.Add(RibbonCursors.ToggleGroup());
			ic.Add(RibbonCursors.ItemContainer());
      ic.Add(RibbonCursors.CheckBox());
      ic.Add(RibbonCursors.TextBox());
      ic.Add(RibbonCursors.Label());
      ic.Add(RibbonCursors.ToggleButton());
      ic.Add(RibbonCursors.Button());
      ic.Add(RibbonCursors.ProgressBar());
      ic.Add(RibbonCursors.TrackBar());
      ic.Add(RibbonCursors.NumericBox());
      ic.Add(RibbonCursors.TimePicker());

			// Runs last because FillNode may append images after the fixed ones and reads
			// _isQatMenuItems for graying.
			FillTree();
    }

    #endregion

    #region public methods

    /// <summary>
    /// Walks the list top to bottom, so the result keeps the user's order. Item tags are added as
    /// clones, group tags as the same object, and any other tag is skipped; an empty list gives an
    /// empty ArrayList.
    /// </summary>
    internal ArrayList CollectResultItems()
    {
      int count = _qatListbox.Items.Count;
      ArrayList objs = new ArrayList(count);
      for (int i = 0; i < count; i++)
      {
        QatItemsEditorForm.QatListItem lbi = (QatItemsEditorForm.QatListItem)_qatListbox.Items[i];
        RibbonItem item = lbi.GetTag() as RibbonItem;
        if (item != null)
        {
          objs.Add(item.Clone());
          continue;
        }
        RibbonGroup grp = lbi.GetTag() as RibbonGroup;
        if (grp != null)
				{
					objs.Add(grp);
        }
      }
      return objs;
    }
    #endregion

    #region methods
    /// <summary>
    /// Adds the tab node grayed, so a tab itself cannot be added, then recurses into its groups. A
    /// tab image is appended to imageList1 and its new index used; otherwise index 0 is used.
    /// </summary>
    private void FillNode(TreeNodeCollection nodes, RibbonTab tab)
    {
      TreeNode node = new TreeNode();
      node.Text = RibbonQatHelper.GetElementName(tab);
			node.Tag = tab;
			int imgIndex = 0;
			if (tab.Image != null)
			{
				imgIndex = imageList1.Images.Add(tab.Image, Color.Transparent);
			}
			node.ImageIndex = imgIndex;
			node.SelectedImageIndex = imgIndex;
      node.ForeColor = SystemColors.GrayText;

      nodes.Add(node);

      foreach (RibbonGroup group in tab.Groups)
      {
        FillNode(node.Nodes, group);
      }
    }

    /// <summary>
    /// Adds the group node without graying it, so whole groups can be added. Its icon index is 1
    /// unless the group has its own image, which is appended.
    /// </summary>
    private void FillNode(TreeNodeCollection nodes, RibbonGroup group)
    {
      TreeNode node = new TreeNode();
      node.Text = RibbonQatHelper.GetElementName(group);
      node.Tag = group;
			int imgIndex = 1;
			if (group.Image != null)
			{
				imgIndex = imageList1.Images.Add(group.Image, Color.Transparent);
			}
			node.ImageIndex = imgIndex;
			node.SelectedImageIndex = imgIndex;

			nodes.Add(node);

      foreach (RibbonItem item in group.Items)
      {
				FillNode(node.Nodes, item);
      }
    }

    /// <summary>
    /// Adds an item node and recurses into its child lists. Without a SmallImage, the icon index
    /// comes from the first matching type test, so a type that passes several tests gets the
    /// earlier index; an item matching none keeps 15.
    /// </summary>
    private void FillNode(TreeNodeCollection nodes, RibbonItem item)
    {
      TreeNode node = new TreeNode();
      node.Text = RibbonQatHelper.GetElementName(item);
			node.Tag = item;
			int imgIndex = 15;
			if (item.SmallImage != null)
			{
				imgIndex = imageList1.Images.Add(item.SmallImage, Color.Transparent);
			}
			else
			{
				if (item is RibbonListItem)
				{
					imgIndex = 1;
				}
				else if (item is RibbonGallery)
				{
					imgIndex = 2;
				}
				else if (item is RibbonColorPicker || item is RibbonColorPickerItem)
				{
					imgIndex = 3;
				}
				else if (item is RibbonSplitButton)
				{
					imgIndex = 4;
				}
        else if (item is RibbonDatePicker)
        {
          imgIndex = 5;
        }
				else if (item is RibbonComboBox)
				{
					imgIndex = 6;
				}
				else if (item is RibbonDropDownBase)
				{
					imgIndex = 7;
				}
				else if (item is RibbonSeparator)
				{
					imgIndex = 8;
				}
				else if (item is RibbonToggleGroup)
				{
					imgIndex = 9;
				}
				else if (item is RibbonItemContainer)
				{
					imgIndex = 10;
				}
        else if (item is RibbonCheckBox)
        {
          imgIndex = 11;
        }
        else if (item is RibbonTextBox)
        {
          imgIndex = 12;
        }
        else if (item is RibbonLabel)
        {
          imgIndex = 13;
        }
        else if (item is RibbonToggleButton)
				{
          imgIndex = 14;
        }
				else if (item is RibbonButton || item is RibbonGalleryItem)
				{
					imgIndex = 15;
        }
        else if (item is RibbonProgressBar)
        {
          imgIndex = 16;
        }
        else if (item is RibbonTrackBar)
        {
          imgIndex = 17;
        }
        else if (item is RibbonNumericBox)
        {
          imgIndex = 18;
        }
        else if (item is RibbonTimePicker)
        {
          imgIndex = 19;
        }
      }
			node.ImageIndex = imgIndex;
			node.SelectedImageIndex = imgIndex;

      nodes.Add(node);

      // do not check QAT items
			if (!item.CanBeAddedToQat || (item is RibbonSeparator && _isQatMenuItems))
      {
        node.ForeColor = SystemColors.GrayText;
      }

			// Color pickers and date pickers are shown without children, combo boxes skip the
			// right-pane list, and only the application menu adds its left pane. Children appear
			// in the order right pane, left pane, then main items.
			if (!(item is RibbonColorPicker) && !(item is RibbonDatePicker))
			{
				RibbonElement rci = item;
				RibbonItemCollectionBase ricb;
				if (!(item is RibbonComboBox))
				{
					// right panel
					ricb = rci.GetItems(RibbonItemListKind.RightPaneItems);
					if (ricb != null)
					{
						foreach (RibbonItem child in ricb)
						{
							FillNode(node.Nodes, child);
						}
					}
				}
				if (item is RibbonApplicationMenu)
				{
					// left panel
					ricb = rci.GetItems(RibbonItemListKind.LeftPaneItems);
					if (ricb != null)
					{
						foreach (RibbonItem child in ricb)
						{
							FillNode(node.Nodes, child);
						}
					}
				}
				// main
				ricb = rci.GetItems(RibbonItemListKind.Items);
				if (ricb != null)
				{
					foreach (RibbonItem child in ricb)
					{
						FillNode(node.Nodes, child);
					}
				}
			}
    }

		/// <summary>
		/// Depth-first search that tests each node before its children. It returns the first node
		/// whose tag equals item, or null when none does, so when an item sits under several nodes
		/// the earliest in tree order wins.
		/// </summary>
		private TreeNode FindNode(TreeNodeCollection nodes, RibbonItem item)
		{
			TreeNode tnRet = null;
			foreach (TreeNode node in nodes)
			{
				RibbonItem temp = node.Tag as RibbonItem;
				if (temp != null && temp == item)
				{
					tnRet = node;
					break;
				}
				else
				{
					// look for item among children
					tnRet = FindNode(node.Nodes, item);
					if (tnRet != null)
					{
						break;
					}
				}
			}
			return tnRet;
		}

		/// <summary>
		/// Same search as the item overload, matching tags against a group; used for toolbar group
		/// buttons.
		/// </summary>
		private TreeNode FindNode(TreeNodeCollection nodes, RibbonGroup group)
		{
			TreeNode tnRet = null;
			foreach (TreeNode node in nodes)
			{
				RibbonGroup temp = node.Tag as RibbonGroup;
				if (temp != null && temp == group)
				{
					tnRet = node;
					break;
				}
				else
				{
					// look for group among children
					tnRet = FindNode(node.Nodes, group);
					if (tnRet != null)
					{
						break;
					}
				}
      }
			return tnRet;
		}

		/// <summary>
		/// Does nothing for a null node (FindNode found nothing) or a gray node. Otherwise it
		/// appends the node to the list and grays it, so the same node cannot be listed twice.
		/// </summary>
		private void DoAddItem(TreeNode node)
		{
			if (node == null)
        return;

      if (node.ForeColor == SystemColors.GrayText)
        return;

      _qatListbox.Items.Add(new QatItemsEditorForm.QatListItem(node));
      node.ForeColor = SystemColors.GrayText;
    }

    #endregion
    /// <summary>
    /// Needs _qat to be set. BeginUpdate and EndUpdate wrap the bulk insert, and FillExistingItems
    /// must follow the tree build because it locates entries by their nodes' tags.
    /// </summary>
    private void FillTree()
    {
      C1Ribbon ribbon = (C1Ribbon)((RibbonItem)this._qat).Owner;
      TreeNodeCollection nodes = this._tree.Nodes;
      this._tree.BeginUpdate();
      nodes.Clear();

      //application menu
      this.FillNode(nodes, ribbon.ApplicationMenu);
      this.FillNode(nodes, ribbon.ConfigToolBar);
      foreach (RibbonTab tab in ribbon.Tabs)
      {
        this.FillNode(nodes, tab);
			}
			foreach (RibbonItem item in ribbon.Qat.Items)
			{
				this.FillNode(nodes, item);
			}

			FillExistingItems();

      this._tree.EndUpdate();
      this._tree.CollapseAll();
    }

		/// <summary>
		/// A toolbar group button is matched to the node of its InnerGroup, and other entries to
		/// their own node, so the list starts in the collection's current order.
		/// </summary>
		private void FillExistingItems()
		{
			foreach (RibbonItem item in _qatItems)
			{
				TreeNode tn;
				if (item is RibbonQatGroupButton)
				{
					tn = FindNode(this._tree.Nodes, ((RibbonQatGroupButton)item).InnerGroup);
				}
				else
				{
					tn = FindNode(this._tree.Nodes, item);
				}
				DoAddItem(tn);
			}
		}

    #region QatListItem private class
    /// <summary>
    /// List entry that wraps a tree node; the node supplies the tag read by CollectResultItems, the
    /// icon index used for drawing and the displayed text.
    /// </summary>
    internal class QatListItem
    {
      private TreeNode _treenode;
      public QatListItem(TreeNode treeNode)
      {
        _treenode = treeNode;
      }

      public TreeNode GetNode()
      {
        return this._treenode;
      }

      public object GetTag()
      {
        return this._treenode.Tag; 
      }

      public override string ToString()
      {
        return this._treenode.Text;
      }
    }

    #endregion
    #region eventhandlers
    private void OnSelectedListItemChanged(object sender, System.EventArgs e)
    {
      this.UpdateButtons();
    }

    /// <summary>
    /// e.Index is negative when there is no item to paint. The icon is looked up in imageList1 by
    /// the node's ImageIndex and drawn 2 pixels in; the text starts 2 pixels after the icon, so for
    /// a 16-pixel icon it is 20 pixels further right.
    /// </summary>
    private void OnDrawListItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
    {
      if (e.Index < 0)
        return;

      QatListItem lbi = this._qatListbox.Items[e.Index] as QatListItem;
      Image img = this.imageList1.Images[lbi.GetNode().ImageIndex];

      e.DrawBackground();			
      Point pt = e.Bounds.Location;
      pt.Offset(2, 2);
      e.Graphics.DrawImage(img, pt);
      Brush brush = new System.Drawing.SolidBrush(e.ForeColor);

      try
      {
        pt.Offset(img.Width + 2, 0);
        e.Graphics.DrawString(lbi.ToString(), e.Font, brush, pt);
      }
      finally
      {
        brush.Dispose();
      }
    }

    /// <summary>
    /// Fixed 20-pixel rows leave room for a 16-pixel icon drawn at a 2-pixel offset.
    /// </summary>
    private void _listbox_MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
    {
      e.ItemHeight = 20;
    }

    private void OnTreeviewItemSelectionChanged(object sender, TreeViewEventArgs e)
    {
      // Add is enabled only while a non-gray node is selected.
      this.btnAddExisting.Enabled = e.Node != null && e.Node.ForeColor != SystemColors.GrayText; ;
    }

    private void OnBtnAddExistingClick(object sender, System.EventArgs e)
    {
      DoAddItem(this._tree.SelectedNode);
      this._tree.Focus();
    }

    /// <summary>
    /// Ungrays the removed node so it can be added again, then selects the entry now at the same
    /// position or the new last one. For example, removing index 2 of 3 entries selects index 1.
    /// Any exception from setting the selection is caught and ignored.
    /// </summary>
    private void OnBtnRemoveClick(object sender, System.EventArgs e)
    {
      int index = this._qatListbox.SelectedIndex;
      if (index >= 0)
      {
        QatItemsEditorForm.QatListItem item = (QatItemsEditorForm.QatListItem)this._qatListbox.SelectedItem;
        item.GetNode().ForeColor = SystemColors.ControlText;
        this._qatListbox.Items.Remove(item);
        try
        {
          if (index >= this._qatListbox.Items.Count)
            index = this._qatListbox.Items.Count - 1;
          this._qatListbox.SelectedIndex = index;
        }
        catch (Exception)
        {			
        }
			}
      this._qatListbox.Focus();
    }

    /// <summary>
    /// Removes and reinserts the selection one slot earlier (index 3 moves to 2). Reselecting by
    /// object keeps the moved entry selected, and UpdateButtons refreshes the arrows.
    /// </summary>
    private void OnMoveItemUp(object sender, System.EventArgs e)
    {
      int index = this._qatListbox.SelectedIndex;
      if (index > 0)
      {
        object item = this._qatListbox.SelectedItem;
        this._qatListbox.Items.Remove(item);
        this._qatListbox.Items.Insert(index - 1, item);
        this._qatListbox.SelectedItem = item;
        this.UpdateButtons();
        this._qatListbox.Focus();
      }
    }

    /// <summary>
    /// Mirror of OnMoveItemUp; the guard excludes an empty selection and the last entry.
    /// </summary>
    private void OnMoveItemDown(object sender, System.EventArgs e)
    {
      int index = this._qatListbox.SelectedIndex;
      if (index >= 0 && index < this._qatListbox.Items.Count - 1)
      {
        object item = this._qatListbox.SelectedItem;
        this._qatListbox.Items.Remove(item);
        this._qatListbox.Items.Insert(index + 1, item);
        this._qatListbox.SelectedItem = item;
        this.UpdateButtons();
        this._qatListbox.Focus();
      }
    }

    #endregion

    #region utils

    /// <summary>
    /// With no selection, all three buttons are disabled; otherwise Up is disabled only at the top
    /// and Down only at the bottom.
    /// </summary>
    private void UpdateButtons()
    {
      if (this._qatListbox.SelectedIndex >= 0)
      {
        this.btnUp.Enabled = this._qatListbox.SelectedIndex > 0;
        this.btnDown.Enabled = this._qatListbox.SelectedIndex < this._qatListbox.Items.Count - 1;
        this.btnRemove.Enabled = true;
      }
      else
      {
        this.btnUp.Enabled = false;
        this.btnDown.Enabled = false;
        this.btnRemove.Enabled = false;
      }
    }

    #endregion

    #region Windows Form Designer generated code

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The list box uses OwnerDrawVariable, so OnDrawListItem and _listbox_MeasureItem paint it. OK
    /// and Cancel set the DialogResult that the caller checks before reading CollectResultItems.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QatItemsEditorForm));
      this._tree = new System.Windows.Forms.TreeView();
      this.imageList1 = new System.Windows.Forms.ImageList(this.components);
      this.btnAddExisting = new System.Windows.Forms.Button();
      this._qatListbox = new System.Windows.Forms.ListBox();
      this.btnOK = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.lblQatList = new System.Windows.Forms.Label();
      this.btnRemove = new System.Windows.Forms.Button();
      this.btnDown = new System.Windows.Forms.Button();
      this.btnUp = new System.Windows.Forms.Button();
      this.label2 = new System.Windows.Forms.Label();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.SuspendLayout();
      // 
      // _tree
      // 
      this._tree.ImageIndex = 0;
      this._tree.ImageList = this.imageList1;
      this._tree.Location = new System.Drawing.Point(16, 30);
      this._tree.Name = "treeView1";
      this._tree.SelectedImageIndex = 0;
      this._tree.Size = new System.Drawing.Size(266, 257);
      this._tree.TabIndex = 0;
      this._tree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnTreeviewItemSelectionChanged);
      // 
      // imageList1
      // 
      this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
      this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
      this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // btnAddExisting
      // 
      this.btnAddExisting.Enabled = false;
      this.btnAddExisting.Location = new System.Drawing.Point(288, 140);
      this.btnAddExisting.Name = "btnAddExisting";
      this.btnAddExisting.Size = new System.Drawing.Size(33, 27);
      this.btnAddExisting.TabIndex = 1;
      this.btnAddExisting.Text = ">";
      this.btnAddExisting.UseVisualStyleBackColor = true;
      this.btnAddExisting.Click += new System.EventHandler(this.OnBtnAddExistingClick);
      // 
      // _qatListbox
      // 
      this._qatListbox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
      this._qatListbox.FormattingEnabled = true;
      this._qatListbox.Location = new System.Drawing.Point(327, 30);
      this._qatListbox.Name = "listBox1";
      this._qatListbox.Size = new System.Drawing.Size(230, 257);
      this._qatListbox.TabIndex = 2;
      this._qatListbox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.OnDrawListItem);
      this._qatListbox.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this._listbox_MeasureItem);
      this._qatListbox.SelectedIndexChanged += new System.EventHandler(this.OnSelectedListItemChanged);
      // 
      // btnOK
      // 
      this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnOK.Location = new System.Drawing.Point(430, 322);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(80, 25);
      this.btnOK.TabIndex = 7;
      this.btnOK.UseVisualStyleBackColor = true;
      // 
      // btnCancel
      // 
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(516, 322);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(80, 25);
      this.btnCancel.TabIndex = 8;
      this.btnCancel.UseVisualStyleBackColor = true;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(16, 10);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(0, 13);
      this.label1.TabIndex = 9;
      // 
      // lblQatList
      // 
      this.lblQatList.AutoSize = true;
      this.lblQatList.Location = new System.Drawing.Point(327, 10);
      this.lblQatList.Name = "lblQatList";
      this.lblQatList.Size = new System.Drawing.Size(0, 13);
      this.lblQatList.TabIndex = 10;
      // 
      // btnRemove
      // 
      this.btnRemove.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnRemove.BackgroundImage")));
      this.btnRemove.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
      this.btnRemove.Enabled = false;
      this.btnRemove.Location = new System.Drawing.Point(563, 140);
      this.btnRemove.Name = "btnRemove";
      this.btnRemove.Size = new System.Drawing.Size(33, 27);
      this.btnRemove.TabIndex = 5;
      this.btnRemove.UseVisualStyleBackColor = true;
      this.btnRemove.Click += new System.EventHandler(this.OnBtnRemoveClick);
      // 
      // btnDown
      // 
      this.btnDown.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnDown.BackgroundImage")));
      this.btnDown.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
      this.btnDown.Enabled = false;
      this.btnDown.Location = new System.Drawing.Point(563, 63);
      this.btnDown.Name = "btnDown";
      this.btnDown.Size = new System.Drawing.Size(33, 27);
      this.btnDown.TabIndex = 4;
      this.btnDown.UseVisualStyleBackColor = true;
      this.btnDown.Click += new System.EventHandler(this.OnMoveItemDown);
      // 
      // btnUp
      // 
      this.btnUp.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnUp.BackgroundImage")));
      this.btnUp.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
      this.btnUp.Enabled = false;
      this.btnUp.Location = new System.Drawing.Point(563, 30);
      this.btnUp.Name = "btnUp";
      this.btnUp.Size = new System.Drawing.Size(33, 27);
      this.btnUp.TabIndex = 3;
      this.btnUp.UseVisualStyleBackColor = true;
      this.btnUp.Click += new System.EventHandler(this.OnMoveItemUp);
      // 
      // label2
      // 
      this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.label2.Location = new System.Drawing.Point(16, 306);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(580, 2);
      this.label2.TabIndex = 11;
      // 
      // QatItemsEditorForm
      // 
      this.AcceptButton = this.btnOK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(609, 361);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.lblQatList);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.btnRemove);
      this.Controls.Add(this.btnDown);
      this.Controls.Add(this.btnUp);
      this.Controls.Add(this._qatListbox);
      this.Controls.Add(this.btnAddExisting);
      this.Controls.Add(this._tree);
      this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "QatItemsEditorForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

  }
  #endregion
}
