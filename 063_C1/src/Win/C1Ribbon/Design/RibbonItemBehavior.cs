/*
 * Drives the design-time floatie for one ribbon item: it decides when the popup may show and
 * where, builds its toolbar buttons, and carries out the edits those buttons and the base menu
 * request. Attach stores whatever the design context resolves for the item as parentItem, and
 * TargetItem then redirects saving, deleting, adding children, the image, text and misc editors,
 * and all QAT actions to that object when it exists. Every structural change runs inside a
 * designer transaction, bracketed by component-changing and component-changed notifications where
 * the code makes them, and ends with ResetGroup. RibbonControlHostBehavior reuses this logic with
 * copy and paste turned off and a smaller popup.
 */
namespace C1.Win.C1Ribbon.Design
{
  using System;
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.Drawing;
  using System.Windows.Forms;
  using System.Xml;
  using C1.Framework;
  using C1.Util.Design.Floaties;
  using C1.Util.Localization;
  using C1.Win.C1Ribbon;

  /// <summary>
  /// Provides the business logic for the floatie associated with a child control of a ribbon.
  /// </summary>
  internal class RibbonItemBehavior : RibbonActionsFloatie
  {
    /// <summary>
    /// The element this floatie was built for; its view element drives visibility, popup placement
    /// and containment checks, even when TargetItem points elsewhere.
    /// </summary>
    protected RibbonItem item;
    /// <summary>
    /// Set only in Attach; while it is null, TargetItem falls back to item.
    /// </summary>
    protected RibbonItem parentItem;
    /// <summary>
    /// These four buttons are created together in CreatePopup, and only when the view element
    /// allows the QAT; otherwise all four stay null.
    /// </summary>
    protected ToolStripButton addToQatButton;
    protected ToolStripButton removeFromQatButton;
    protected ToolStripButton addToHotItemsButton;
    protected ToolStripButton removeFromHotItemsButton;

    internal RibbonItemBehavior(RibbonItem item)
    {
      this.item = item;
      // List items keep their current design selectability; every other item type is made
      // selectable on the design surface.
      if (!(this.item is RibbonListItem))
      {
        this.item.GetViewElement().SetDesignSelectable(true);
      }
    }

    /// <summary>
    /// Uses item, not TargetItem, so the adorned element is always the one the floatie was created
    /// for.
    /// </summary>
    internal override ViewElement TargetElement
    {
      get
      {
        return this.item.GetViewElement();
      }
    }

    /// <summary>
    /// Returns the item the floatie works on: the parent item if there is one, otherwise the item itself.
    /// </summary>
    internal RibbonItem TargetItem
    {
      get
      {
        if (parentItem == null)
          return item;
        return parentItem;
      }
    }

    internal override bool CanShow()
    {
      // All four conditions must hold: the item has a parent, the cursor is over its view element,
      // the designer contains it, and no adorner is under the cursor.
      return ((RibbonElement)this.item).GetParent() != null && designer.IsCursorOverElement(this.item.GetViewElement()) && designer.ContainsGroup(this.item) && !designer.IsCursorOverAnyAdorner();
    }

    internal override void Attach(RibbonDesignContext context)
    {
      base.Attach(context);
      // The as-cast yields null when the resolved object is null or not a RibbonItem, leaving
      // TargetItem equal to item.
      this.parentItem = context.ResolveQatItem(this.item) as RibbonItem;
    }

    internal override Point GetPopupLocation()
    {
      // The popup opens at the bottom-left corner of the item, e.g. bounds (10, 20, 50, 22) give
      // the client point (10, 42), which is then converted to screen coordinates.
      Rectangle r = designer.GetRootControl().GetElementBounds(this.item.GetViewElement());
      return designer.GetRootControl().PointToScreen(new Point(r.X, r.Y + r.Height));
    }

    protected override void WriteItemXml(XmlTextWriter writer)
    {
      // Tags the clipboard XML as an item element before TargetItem writes its own content.
      XmlAttributeReader.WriteAttribute(writer, "element", "Item", string.Empty);
      this.TargetItem.Save(writer);
    }

    protected override void DeleteItems()
    {
      RibbonItem target = this.TargetItem;
      RibbonElement owner = target.GetParent();
      // Items with no owner or locked items cannot be deleted; the method returns before
      // ResetGroup.
      if (owner == null || target.IsLocked)
        return;
      // On a status bar the Items list is searched first and paired with the LeftPaneItems
      // property for notifications; if the target is not found there, the RightPaneItems list and
      // property are used instead.
      C1StatusBar statusBar = designer.GetRibbonControl() as C1StatusBar;
      int index = -1;
      RibbonItemCollectionBase items = owner.GetItems(RibbonItemListKind.Items);
      PropertyDescriptor property;
      if (statusBar != null)
      {
        index = items.IndexOf(target);
        if (index >= 0)
        {
          property = TypeDescriptor.GetProperties(owner).Find("LeftPaneItems", false);
        }
        else
        {
          items = owner.GetItems(RibbonItemListKind.RightPaneItems);
          property = TypeDescriptor.GetProperties(owner).Find("RightPaneItems", false);
          index = items.IndexOf(target);
        }
      }
      else
      {
        property = TypeDescriptor.GetProperties(owner).Find("Items", false);
        // Index stays -1 when the owner has no item list or no Items property, so nothing is
        // removed.
        if (items != null && property != null)
          index = items.IndexOf(target);
      }
      if (index >= 0)
      {
        DesignerTransaction dt = designer.GetDesignerHost().CreateTransaction();
        // A refused change notification cancels the transaction and skips ResetGroup.
        if (!designer.NotifyComponentChanging((Component)owner, property))
        {
          dt.Cancel();
          return;
        }
        // Order: remove, notify, clear the item's design-surface collections, dispose, then
        // commit; any exception cancels the whole transaction and is not rethrown.
        try
        {
          items.RemoveAt(index);
          designer.NotifyComponentChanged((Component)owner, property);
          target.ClearCollectionsOnDesignSurface((IDesignerContext)designer.GetDesignHost());
          target.Dispose();
          dt.Commit();
        }
        catch
        {
          dt.Cancel();
        }
      }
      // Runs after a successful or failed removal and also when the target was not found.
      designer.ResetGroup();
    }

    protected override RibbonTab CreateTab(XmlNode node)
    {
      // New tabs can only be created when the root control is a C1Ribbon.
      C1Ribbon ribbon = designer.GetRootControl() as C1Ribbon;
      if (ribbon == null)
        return null;
      DesignerTransaction dt = designer.GetDesignerHost().CreateTransaction();
      // The tab is built before the property check, so it must be disposed if that check fails.
      RibbonTab tab = base.CreateTab(node);
      RibbonTabCollection tabs = ribbon.Tabs;
      // The new tab goes before the item's tab, e.g. an item on the tab at index 2 puts the new
      // tab at 2 and shifts the old one to 3; an item with no tab appends at the end.
      int index = this.item.GetTab() != null ? tabs.IndexOf(this.item.GetTab()) : tabs.Count;
      if (!designer.IsPropertyNullOrChanged("Tabs"))
      {
        tab.Dispose();
        dt.Cancel();
        return null;
      }
      tabs.Insert(index, tab);
      designer.NotifyPropertyChanged("Tabs");
      // Contents are loaded from the XML only after the tab is inserted and the change is
      // announced.
      tab.Load(node);
      dt.Commit();
      // Selecting the tab after commit brings the newly created tab into view.
      ribbon.SelectedTab = tab;
      designer.ResetGroup();
      return tab;
    }

    protected override RibbonGroup CreateGroup(XmlNode node)
    {
      RibbonTab tab = this.item.GetTab();
      // A group can only be created when the item lies on a tab.
      if (tab == null)
        return null;
      DesignerTransaction dt = designer.GetDesignerHost().CreateTransaction();
      RibbonGroup group = base.CreateGroup(node);
      RibbonGroupCollection groups = tab.Groups;
      PropertyDescriptor property = TypeDescriptor.GetProperties(tab).Find("Groups", false);
      if (!designer.NotifyComponentChanging(tab, property))
      {
        group.Dispose();
        dt.Cancel();
        return null;
      }
      // The new group is inserted at the index of the item's group, ahead of it.
      groups.Insert(groups.IndexOf(this.item.GetGroup()), group);
      designer.NotifyComponentChanged(tab, property);
      group.Load(node);
      dt.Commit();
      designer.ResetGroup();
      return group;
    }

    /// <summary>
    /// Two placements: as a child of TargetItem when the item's view element can contain the new
    /// one, otherwise as a sibling inserted before the item in its parent's list.
    /// </summary>
    protected override RibbonItem CreateItem(XmlNode node)
    {
      RibbonItem newItem = base.CreateItem(node);
      RibbonItemCollectionBase items;
      if (this.item.GetViewElement().CanContain(newItem.GetViewElement()))
      {
        RibbonItem target = this.TargetItem;
        items = target.GetItems(RibbonItemListKind.Items);
        PropertyDescriptor property = TypeDescriptor.GetProperties(target).Find("Items", false);
        // With no item list or no Items property, control falls through to the final dispose and
        // null return.
        if (items != null && property != null)
        {
          DesignerTransaction dt = designer.GetDesignerHost().CreateTransaction();
          if (!designer.NotifyComponentChanging(target, property))
          {
            newItem.Dispose();
            dt.Cancel();
            return null;
          }
          items.Add(newItem);
          designer.NotifyComponentChanged(target, property);
          newItem.Load(node);
          dt.Commit();
          designer.ResetGroup();
          return newItem;
        }
      }
      else
      {
        // Sibling case: the new item takes the item's position in its parent.
        RibbonElement parent = ((RibbonElement)this.item).GetParent();
        C1StatusBar statusBar = designer.GetRibbonControl() as C1StatusBar;
        int index = -1;
        items = parent.GetItems(RibbonItemListKind.Items);
        PropertyDescriptor property;
        // Same pane lookup as DeleteItems: the Items list paired with LeftPaneItems first, then
        // RightPaneItems.
        if (statusBar != null)
        {
          index = items.IndexOf(this.item);
          if (index >= 0)
          {
            property = TypeDescriptor.GetProperties(parent).Find("LeftPaneItems", false);
          }
          else
          {
            items = parent.GetItems(RibbonItemListKind.RightPaneItems);
            property = TypeDescriptor.GetProperties(parent).Find("RightPaneItems", false);
            index = items.IndexOf(this.item);
          }
        }
        else
        {
          // A parent item must itself be able to contain the new item; a parent that is neither an
          // item nor a group rejects it outright, disposing the new item.
          if (parent is RibbonItem)
          {
            if (!((RibbonItem)parent).GetViewElement().CanContain(newItem.GetViewElement()))
            {
              newItem.Dispose();
              return null;
            }
          }
          else if (!(parent is RibbonGroup))
          {
            newItem.Dispose();
            return null;
          }
          property = TypeDescriptor.GetProperties(parent).Find("Items", false);
          if (items != null && property != null)
            index = items.IndexOf(this.item);
        }
        if (index >= 0)
        {
          DesignerTransaction dt = designer.GetDesignerHost().CreateTransaction();
          if (!designer.NotifyComponentChanging((Component)parent, property))
          {
            newItem.Dispose();
            dt.Cancel();
            return null;
          }
          // Inserting at the item's index places the new item before it, e.g. item at 3 means new
          // item at 3 and the item moves to 4.
          items.Insert(index, newItem);
          designer.NotifyComponentChanged((Component)parent, property);
          newItem.Load(node);
          dt.Commit();
          designer.ResetGroup();
          return newItem;
        }
      }
      // Every path that did not insert disposes the new item and returns null.
      newItem.Dispose();
      return null;
    }

    protected override void RefreshSelection()
    {
      base.RefreshSelection();
      // The QAT and hot-item buttons exist only when the item allowed the QAT in CreatePopup. The
      // null checks keep the update from running when they were never built.
      if (this.addToQatButton != null)
        this.UpdateQatButtons();
      if (this.addToHotItemsButton != null)
        this.UpdateMenuButtons();
    }

    /// <summary>
    /// Shows exactly one of the add and remove QAT buttons, chosen by whether TargetItem is already
    /// in Qat.Items; both are hidden when the root is not a C1Ribbon. Needs the buttons to exist,
    /// which RefreshSelection checks.
    /// </summary>
    internal virtual void UpdateQatButtons()
    {
      C1Ribbon ribbon = designer.GetRootControl() as C1Ribbon;
      if (ribbon == null)
      {
        this.addToQatButton.Visible = false;
        this.removeFromQatButton.Visible = false;
        return;
      }
      if (ribbon.Qat.Items.Contains(this.TargetItem))
      {
        this.addToQatButton.Visible = false;
        this.removeFromQatButton.Visible = true;
        return;
      }
      this.removeFromQatButton.Visible = false;
      this.addToQatButton.Visible = true;
    }

    /// <summary>
    /// Same pattern as UpdateQatButtons, but membership is checked in Qat.MenuItems to choose
    /// between the hot-item buttons.
    /// </summary>
    internal virtual void UpdateMenuButtons()
    {
      C1Ribbon ribbon = designer.GetRootControl() as C1Ribbon;
      if (ribbon == null)
      {
        this.addToHotItemsButton.Visible = false;
        this.removeFromHotItemsButton.Visible = false;
        return;
      }
      // This check uses TargetItem, as the add and remove handlers do.
      if (ribbon.Qat.MenuItems.Contains(this.TargetItem))
      {
        this.addToHotItemsButton.Visible = false;
        this.removeFromHotItemsButton.Visible = true;
        return;
      }
      this.removeFromHotItemsButton.Visible = false;
      this.addToHotItemsButton.Visible = true;
    }

    internal override void CreatePopup()
    {
      this.popup = new PopupFloatie(this);
      this.popup.HelpVisibleChanged += new EventHandler(this.OnHelpVisibleChanged);
      // The base menu entries are built only for items whose parent is not the QAT; the argument
      // tells BuildMenuItems whether the item is a control host.
      if (!(this.item.GetParent() is RibbonQat))
      {
        BuildMenuItems(this.item is RibbonControlHost);
      }
      // Only view elements that allow images get the change-image button.
      if (this.item.GetViewElement().IsImageAllowed())
      {
        ToolStripButton changeImageBtn = new ToolStripButton();
        changeImageBtn.Image = RibbonCursors.GetChangeImageImage();
        changeImageBtn.Click += new EventHandler(this.changeImageButtonClicked);
        changeImageBtn.ToolTipText = LocalizedStrings.GetString("Change Image");
        this.popup.Items.Add(changeImageBtn);
      }
      // Progress bars and track bars get no text settings button.
      if (!(this.item is RibbonProgressBar || this.item is RibbonTrackBar))
      {
        ToolStripButton textButton = new ToolStripButton();
        textButton.Image = RibbonCursors.GetTextSettingsImage();
        textButton.Click += new EventHandler(this.textSettingsButtonClicked);
        textButton.ToolTipText = LocalizedStrings.GetString("Text Settings");
        this.popup.Items.Add(textButton);
      }
      ToolStripButton miscButton = new ToolStripButton();
      miscButton.Image = RibbonCursors.GetMiscSettingsImage();
      miscButton.Click += new EventHandler(this.miscSettingsButtonClicked);
      miscButton.ToolTipText = LocalizedStrings.GetString("Miscellaneous Settings");
      this.popup.Items.Add(miscButton);
      // Both pairs are added to the popup here; which button of each pair is visible is left to
      // the Update methods.
      if (this.item.GetViewElement().IsQatAllowed())
      {
        this.addToQatButton = new ToolStripButton();
        this.addToQatButton.Image = RibbonCursors.GetAddToQatImage();
        this.addToQatButton.Click += new EventHandler(this.AddToQatClick);
        this.addToQatButton.ToolTipText = LocalizedStrings.GetString("Add to Quick Access Toolbar");
        this.popup.Items.Add(this.addToQatButton);
        this.removeFromQatButton = new ToolStripButton();
        this.removeFromQatButton.Image = RibbonCursors.GetRemoveFromQatImage();
        this.removeFromQatButton.Click += new EventHandler(this.RemoveFromQatClick);
        this.removeFromQatButton.ToolTipText = LocalizedStrings.GetString("Remove from Quick Access Toolbar");
        this.popup.Items.Add(this.removeFromQatButton);
        this.addToHotItemsButton = new ToolStripButton();
        this.addToHotItemsButton.Image = RibbonCursors.GetAddToHotItemsImage();
        this.addToHotItemsButton.Click += new EventHandler(this.AddToQatMenuButtonClicked);
        this.addToHotItemsButton.ToolTipText = LocalizedStrings.GetString("Add to Hot Item List");
        this.popup.Items.Add(this.addToHotItemsButton);
        this.removeFromHotItemsButton = new ToolStripButton();
        this.removeFromHotItemsButton.Image = RibbonCursors.GetRemoveFromHotItemsImage();
        this.removeFromHotItemsButton.Click += new EventHandler(this.RemoveFromQatMenuButtonClicked);
        this.removeFromHotItemsButton.ToolTipText = LocalizedStrings.GetString("Remove from Hot Item List");
        this.popup.Items.Add(this.removeFromHotItemsButton);
      }
    }

    #region Metodi

    #region GestoriEventi

    #region Gestori

    /// <summary>
    /// Chiamato quando l'utente desidera modificare l'immagine dell'ogetto.
    /// </summary>
    private void changeImageButtonClicked(object sender, EventArgs e)
    {
      EditCommand cc;
      RibbonItem item = this.TargetItem;
      // Items whose view element offers a large image get ChangeImageCommand; all others get
      // ImageFloatie.
      if (item.GetViewElement().IsLargeImageAvailable())
      {
        cc = new ChangeImageCommand(item);
      }
      else
      {
        cc = new ImageFloatie(item);
      }
      designer.GetDesignHost().AttachFloatie(this.popup, sender as ToolStripItem, cc);
    }

    /// <summary>
    /// Chiamato quando l'utente desidera modificare le impostazioni di testo.
    /// </summary>
    private void textSettingsButtonClicked(object sender, EventArgs e)
    {
      RibbonItem item = this.TargetItem;
      
      // These five editable types use TextFloatie; every other item uses TextFloatieForm.
      if (item is RibbonComboBox ||
        item is RibbonDatePicker ||
        item is RibbonNumericBox ||
        item is RibbonTextBox ||
        item is RibbonTimePicker)
      {
        designer.GetDesignHost().AttachFloatie(this.popup, sender as ToolStripItem, new TextFloatie(item));
        return;
      }
      designer.GetDesignHost().AttachFloatie(this.popup, sender as ToolStripItem, new TextFloatieForm(item));
    }

    /// <summary>
    /// Chiamato quando l'utente desidera modificare le impostazioni secondarie.
    /// </summary>
    private void miscSettingsButtonClicked(object sender, EventArgs e)
    {
      RibbonItem item = this.TargetItem;

      // The first matching type picks the misc editor; anything not listed gets the generic
      // ComponentFloatieTarget.
      if (item is RibbonToggleButton)
      {
        designer.GetDesignHost().AttachFloatie(this.popup, sender as ToolStripItem, new ToggleButtonFloatieForm((RibbonToggleButton)item));
      }
      else if (item is RibbonComboBox || item is RibbonTextBox)
      {
        designer.GetDesignHost().AttachFloatie(this.popup, sender as ToolStripItem, new ComboEditMiscFloatie(item));
      }
      else if (item is RibbonProgressBar)
      {
        designer.GetDesignHost().AttachFloatie(this.popup, sender as ToolStripItem, new ProgressBarFloatieForm((RibbonProgressBar)item));
      }
      else if (item is RibbonTrackBar)
      {
        designer.GetDesignHost().AttachFloatie(this.popup, sender as ToolStripItem, new TrackBarFloatieForm((RibbonTrackBar)item));
      }
      else
      {
        //To other common controls a general configuration may be applied:
        designer.GetDesignHost().AttachFloatie(this.popup, sender as ToolStripItem, new ComponentFloatieTarget(item));
      }
    }

    #endregion Gestori

    #region GestoriQAT
    /// <summary>
    /// Add to QAT.
    /// </summary>
    protected void AddToQatClick(object sender, EventArgs e)
    {
      C1Ribbon ribbon = designer.GetRootControl() as C1Ribbon;
      // Nothing happens unless the root is a C1Ribbon; the add is wrapped in a transaction and the
      // buttons are refreshed afterwards.
      if (ribbon != null)
      {
        DesignerTransaction dt = designer.GetDesignerHost().CreateTransaction();
        ribbon.Qat.Items.Add(this.TargetItem);
        dt.Commit();
        UpdateQatButtons();
      }
    }

    /// <summary>
    /// Remove from QAT.
    /// </summary>
    protected void RemoveFromQatClick(object sender, EventArgs e)
    {
      C1Ribbon ribbon = designer.GetRootControl() as C1Ribbon;
      if (ribbon == null)
        return;
      RibbonQatItemCollection items = ribbon.Qat.Items;
      //Remove from qat:
      int index = items.IndexOf(this.TargetItem);
      RibbonItem current = null;
      if (index >= 0)
      {
        // Inside one transaction the QAT entry is restored in the designer, detached from the QAT,
        // removed and disposed, in that order.
        DesignerTransaction dt = designer.GetDesignerHost().CreateTransaction();
        current = items[index];
        designer.RestoreItem(current);
        current.DetachFromQat();
        items.RemoveAt(index);
        current.Dispose();
        dt.Commit();
      }
      // current is null when TargetItem was not in the QAT, so the refresh still runs; it is
      // skipped only when the removed and disposed entry is this floatie's own item.
      if (!object.ReferenceEquals(current, this.item))
        UpdateQatButtons();
    }
    #endregion GestoriQAT

    #region GestoriQATMenu
    /// <summary>
    /// Add to Qat menu.
    /// </summary>
    private void AddToQatMenuButtonClicked(object sender, EventArgs e)
    {
      C1Ribbon ribbon = designer.GetRootControl() as C1Ribbon;
      if (ribbon != null)
      {
        // Mirrors AddToQatClick but targets the QAT menu list and refreshes the hot-item buttons.
        DesignerTransaction dt = designer.GetDesignerHost().CreateTransaction();
        ribbon.Qat.MenuItems.Add(this.TargetItem);
        dt.Commit();
        UpdateMenuButtons();
      }
    }

    /// <summary>
    /// Remove from Qat menu.
    /// </summary>
    private void RemoveFromQatMenuButtonClicked(object sender, EventArgs e)
    {
      C1Ribbon ribbon = designer.GetRootControl() as C1Ribbon;
      if (ribbon == null)
        return;
      RibbonQatItemCollection items = ribbon.Qat.MenuItems;
      int index = items.IndexOf(this.TargetItem);
      if (index >= 0)
      {
        // Unlike QAT removal, no RestoreItem call precedes detaching, removing and disposing the
        // entry.
        DesignerTransaction dt = designer.GetDesignerHost().CreateTransaction();
        RibbonItem current = items[index];
        current.DetachFromQat();
        items.RemoveAt(index);
        current.Dispose();
        dt.Commit();
      }
      // The hot-item buttons are refreshed whether or not an entry was removed.
      UpdateMenuButtons();
    }
    #endregion GestoriQATMenu

    #endregion GestoriEventi
    #endregion Metodi
  }

  /// <summary>
  /// Provides the business logic for the floatie associated with a control host of a ribbon.
  /// </summary>
  internal class RibbonControlHostBehavior : RibbonItemBehavior
  {
    private RibbonControlHost controlHost;

    internal RibbonControlHostBehavior(RibbonControlHost host) : base(host)
    {
      controlHost = host;
    }

    /// <summary>
    /// Control hosts cannot be copied or pasted through the floatie.
    /// </summary>
    protected override bool CanCopy()
    {
      return false;
    }

    protected override bool CanPaste()
    {
      return false;
    }

    /// <summary>
    /// Replaces the base popup: BuildMenuItems with true, then only text and misc buttons, with no
    /// image or QAT buttons.
    /// </summary>
    internal override void CreatePopup()
    {
      this.popup = new PopupFloatie(this);
      this.popup.HelpVisibleChanged += new EventHandler(this.OnHelpVisibleChanged);
      BuildMenuItems(true);
      ToolStripButton textButton = new ToolStripButton();
      textButton.Image = RibbonCursors.GetTextSettingsImage();
      textButton.Click += new EventHandler(this.TextSettingsClick);
      textButton.ToolTipText = LocalizedStrings.GetString("Text Settings");
      this.popup.Items.Add(textButton);
      ToolStripButton miscButton = new ToolStripButton();
      miscButton.Image = RibbonCursors.GetMiscSettingsImage();
      miscButton.Click += new EventHandler(this.MiscSettingsClick);
      miscButton.ToolTipText = LocalizedStrings.GetString("Miscellaneous Settings");
      this.popup.Items.Add(miscButton);
    }

    private void TextSettingsClick(object sender, EventArgs e)
    {
      // Works on item directly rather than TargetItem, unlike the base class handlers.
      designer.GetDesignHost().AttachFloatie(this.popup, sender as ToolStripItem, new TextFloatieForm(this.item));
    }

    private void MiscSettingsClick(object sender, EventArgs e)
    {
      designer.GetDesignHost().AttachFloatie(this.popup, sender as ToolStripItem, new ComponentFloatieTarget(this.item));
    }
  }
}
