/*
 * Handles mouse input on the ribbon design surface: selecting elements, opening in-place text
 * editors, toggling check boxes, and dragging tabs, groups and items to reorder them live.
 * Mouse-down arms a drag by storing the point and enabling the context's idle timer. Once the
 * pointer moves beyond the system drag size, OnMouseMove saves the original owner, collection and
 * index, swaps the Escape command for Drag_Canceled and sets the adorner-dirty flag. Each later
 * move then shifts the element between collections, bracketed by component change notifications.
 * Mouse-up or Escape calls Drag, which restores the Escape command and, on cancel, moves the
 * element back to its saved place.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using C1.Framework;
using C1.Win.C1Ribbon;

namespace C1.Win.C1Ribbon.Design
{
    /// <summary>
    /// This class provides behavior for drag/drop in C1Ribbon.
    /// </summary>
    internal class RibbonDesignBehavior : Behavior
    {
        private RibbonDesignContext m_EC;
        /// <summary>
        /// The point where the drag was armed; OnMouseMove compares the pointer against it using
        /// SystemInformation.DragSize.
        /// </summary>
        private Point m_ptMouseDown;
        /// <summary>
        /// The KeyCancel command that was registered before the drag started; it is removed for the
        /// drag and added back by Drag.
        /// </summary>
        private MenuCommand m_menuCommand;
        /// <summary>
        /// The Escape command that routes to Drag_Canceled; it is created on the first drag and
        /// reused after that.
        /// </summary>
        private MenuCommand m_menuCommand2;
        /// <summary>
        /// Position captured when a drag starts, which Drag uses to undo a cancelled drag. For a
        /// tab only m_oldIndex is assigned, and m_oldCollectionType is assigned only for items.
        /// </summary>
        private RibbonElement m_oldOwner;
        private int m_oldIndex;
        private RibbonItemListKind m_oldCollectionType;
        /// <summary>
        /// Set when a double-click has run a designer default action, so the mouse-up that follows
        /// neither ends a drag nor opens an editor; that mouse-up clears it.
        /// </summary>
        private bool m_clicked;

        /// <summary>
        /// This is the constructor of the class.
        /// </summary>
        /// <param name="EC">The Design time ribbon.</param>
        public RibbonDesignBehavior(RibbonDesignContext EC)
        {
            m_EC = EC;
        }

        /// <summary>
        /// This method handles the mouse down event.
        /// </summary>
        /// <param name="g">The glyph.</param>
        /// <param name="button">The pressed button.</param>
        /// <param name="mouseLoc">The mouse location.</param>
        public override bool OnMouseDown(Glyph g, MouseButtons button, Point mouseLoc)
        {
            // The glyph's target item is cleared first. Only a click that newly selects an element
            // stores that element as the target, and OnMouseUp then skips in-place editing for it,
            // so editing needs a click on an element that is already in GetGroups.
            RibbonElement hitControl = m_EC.GetCurrentGroup();
            ((RibbonDesignGlyph)g).SetTargetItem(null);
            if (hitControl != null)
            {
                if ((button & MouseButtons.Left) == MouseButtons.Left || (button & MouseButtons.Right) == MouseButtons.Right)
                {
                    bool found = false;
                    // Reference search: the selection is changed only when the hit element is not
                    // already in the context's GetGroups collection.
                    foreach (RibbonElement component in m_EC.GetGroups())
                    {
                        if (object.ReferenceEquals(component, hitControl))
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        // The selection is cleared, then the element chosen by ResolveQatItem is
                        // selected. The context's hovered and selected items are set only while
                        // the call is made and are reset to null right afterwards.
                        m_EC.GetSelectionService().SetSelectedComponents(new IComponent[0], SelectionTypes.Replace);
                        m_EC.SetHoveredItem(hitControl);
                        m_EC.SetSelectedItem(m_EC.ResolveQatItem(hitControl));

                        m_EC.GetSelectionService().SetSelectedComponents(new IComponent[] { (IComponent)m_EC.GetSelectedItem() }, SelectionTypes.Replace);
                        m_EC.SetHoveredItem(null);
                        m_EC.SetSelectedItem(null);

                        ((RibbonDesignGlyph)g).SetTargetItem(hitControl);
                    }
                }
            }
            // Every press starts with no drag: the timer is off and the adorner is clean.
            m_EC.SetIdleTimerEnabled(false);
            m_EC.SetAdornerDirty(false);
            if (RibbonDesignContext.IsDesignTimeActive())
            {
                if ((button & MouseButtons.Left) == MouseButtons.Left && hitControl != null)
                {
                    RibbonItem item = hitControl as RibbonItem;
                    // Because && binds tighter than ||, this reads as: a movable item whose parent
                    // is not a RibbonQat, or any tab, or any group. OnMouseMove repeats the same
                    // test.
                    if (item != null && !(item.GetParent() is RibbonQat) && item.GetItemKind().IsMovable() || (hitControl is RibbonTab || hitControl is RibbonGroup))
                    {
                        // Arms the drag. OnMouseMove treats IsIdleTimerEnabled as the sign that a
                        // drag may begin.
                        m_ptMouseDown = mouseLoc;
                        m_EC.SetIdleTimerEnabled(true);
                    }
                }
            }
            return base.OnMouseDown(g, button, mouseLoc);
        }

        /// <summary>
        /// This method handles the mouse double click event.
        /// </summary>
        /// <param name="g">The glyph.</param>
        /// <param name="button">The pressed button.</param>
        /// <param name="mouseLoc">The mouse location.</param>
        public override bool OnMouseDoubleClick(Glyph g, MouseButtons button, Point mouseLoc)
        {
            if ((button & MouseButtons.Left) == MouseButtons.Left)
            {
                // ResolveQatItem maps the element under the cursor to the component whose designer
                // runs its default action. Nothing happens if the component has no default event
                // or no ComponentDesigner.
                Component component = m_EC.ResolveQatItem(m_EC.GetCurrentGroup()) as Component;
                if (component != null)
                {
                    EventDescriptor defaultEvent = TypeDescriptor.GetDefaultEvent(component);
                    if (defaultEvent != null)
                    {
                        ComponentDesigner designer = m_EC.GetDesignerHost().GetDesigner(component) as ComponentDesigner;
                        if (designer != null)
                        {
                            designer.DoDefaultAction();
                            // Marks the double-click as handled so the next left mouse-up is
                            // ignored.
                            this.m_clicked = true;
                        }
                    }
                }
            }

            return base.OnMouseDoubleClick(g, button, mouseLoc);
        }

        /// <summary>
        /// This method handles the mouse up event.
        /// </summary>
        /// <param name="g">The glyph.</param>
        /// <param name="button">The pressed button.</param>
        public override bool OnMouseUp(Glyph g, MouseButtons button)
        {
            // Only the left button is handled; for other buttons the target item is simply
            // cleared.
            if ((button & MouseButtons.Left) == MouseButtons.Left)
            {
                // Disarms the drag whatever happens next.
                m_EC.SetIdleTimerEnabled(false);
                if (this.m_clicked)
                {
                    this.m_clicked = false;
                }
                else if (m_EC.IsAdornerDirty())
                {
                    // The adorner being dirty means a drag crossed the threshold; Drag(true) ends
                    // it and keeps the element where it is now.
                    Drag(true);
                }
                else
                {
                    RibbonElement hitControl = m_EC.GetCurrentGroup();
                    // No editor is opened when this click's mouse-down has just selected the
                    // element, which OnMouseDown recorded as the glyph's target.
                    if (hitControl != null && !object.ReferenceEquals(hitControl, ((RibbonDesignGlyph)g).GetTargetItem()))
                    {
                        if (RibbonDesignContext.IsDesignTimeActive())
                        {
                            bool found = false;
                            // Editing also needs the element to be in GetGroups.
                            for (int i = 0; i < m_EC.GetGroups().Count; i++)
                            {
                                if (object.ReferenceEquals(m_EC.GetGroups()[i], hitControl))
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (found)
                            {
                                ViewElement par = m_EC.GetCurrentGroup().GetViewElement();
                                // Elements hosted in a PopupHost are never edited here.
                                if (!(m_EC.GetHostElement(par) is PopupHost))
                                {
                                    // Chooses by view element type: a selection target or caption
                                    // element edits its owner's Text, and an item context edits
                                    // its text or label, or toggles a check box, depending on
                                    // which part of it is under the cursor.
                                    if (par is RibbonSelectionTarget)
                                    {
                                        RibbonSelectionTarget btn = (RibbonSelectionTarget)par;
                                        if (m_EC.IsCursorOverSelectionTarget(btn))
                                        {
                                            // The editor opens only if the text part is visible,
                                            // and it is placed over that part's bounds within the
                                            // root control.
                                            if (btn.GetTextElement().IsVisible())
                                            {
                                                Rectangle rect = m_EC.GetRootControl().GetElementBounds(btn.GetTextElement());
                                                m_EC.ShowInplaceEditor("Text", rect, RibbonQatHelper.GetText(btn.GetOwnerItem()));
                                            }
                                        }
                                    }
                                    else if (par is RibbonCaptionElement)
                                    {
                                        RibbonCaptionElement btn = (RibbonCaptionElement)par;
                                        if (m_EC.IsCursorOverElement(btn.GetCaptionElement()))
                                        {
                                            Rectangle rect = m_EC.GetRootControl().GetElementBounds(btn.GetCaptionElement());
                                            m_EC.ShowInplaceEditor("Text", rect, RibbonQatHelper.GetText(btn.GetOwnerItem()));
                                        }
                                    }
                                    else if (par is RibbonItemContext)
                                    {
                                        RibbonItemContext obj = (RibbonItemContext)par;
                                        if (m_EC.IsCursorOverItem(obj))
                                        {
                                            // Each known context type prepares its text area for
                                            // editing; DoEvents then handles queued window
                                            // messages before the text bounds are measured.
                                            if (obj is TextItemContext)
                                            {
                                                ((TextItemContext)obj).PrepareTextEdit();
                                            }
                                            else if (obj is DropDownItemContext)
                                            {
                                                ((DropDownItemContext)obj).PrepareTextEdit();
                                            }
                                            else if (obj is SpinItemContext)
                                            {
                                                ((SpinItemContext)obj).PrepareTextEdit();
                                            }
                                            else if (obj is PickerItemContext)
                                            {
                                                ((PickerItemContext)obj).PrepareTextEdit();
                                            }
                                            Application.DoEvents();
                                            Rectangle rect = obj.GetTextBounds(m_EC.GetRootControl());
                                            m_EC.ShowInplaceEditor("Text", rect, obj.GetText());
                                        }
                                        else if (m_EC.IsCursorOverItemArea(obj))
                                        {
                                            // When the cursor is over the item area and not over
                                            // its text, the Label is edited instead.
                                            Rectangle rect = obj.GetLabelBounds(m_EC.GetRootControl());
                                            m_EC.ShowInplaceEditor("Label", rect, obj.GetLabel());
                                        }
                                        else if (m_EC.IsCursorOverTarget(obj))
                                        {
                                            // When the cursor is over the target area, Checked is
                                            // inverted through its PropertyDescriptor, so the
                                            // change goes through the component's property rather
                                            // than the field.
                                            RibbonCheckBox checkBox = (RibbonCheckBox)m_EC.GetCurrentGroup();
                                            PropertyDescriptor property = m_EC.GetProperty(checkBox, "Checked");
                                            property.SetValue(checkBox, !checkBox.Checked);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            ((RibbonDesignGlyph)g).SetTargetItem(null);
            return base.OnMouseUp(g, button);
        }

        /// <summary>
        /// This method handles the mouse leave event.
        /// </summary>
        /// <param name="g">The glyph.</param>
        public override bool OnMouseLeave(Glyph g)
        {
            // Clears the hover border when the pointer leaves the glyph.
            m_EC.SetHoverElement(null);
            return base.OnMouseLeave(g);
        }

        /// <summary>
        /// This method handles the mouse move event.
        /// </summary>
        /// <param name="g">The glyph.</param>
        /// <param name="button">The pressed button.</param>
        /// <param name="mouseLoc">The mouse location.</param>
        public override bool OnMouseMove(Glyph g, MouseButtons button, Point mouseLoc)
        {
            RibbonElement ctrl = m_EC.GetCurrentGroup();
            // There is nothing to hover or drag when no element is current, or when the current
            // element is the status bar itself.
            if (ctrl == null || ctrl is C1StatusBar)
            {
                return base.OnMouseMove(g, button, mouseLoc);
            }
            ViewElement picked = m_EC.GetHostElement(ctrl.GetViewElement());
            // left button not pressed: update the hover border
            if ((button & MouseButtons.Left) != MouseButtons.Left)
            {
                RibbonHoverElement hover = picked as RibbonHoverElement;
                // A hover element is shown only while the cursor is over its owner; otherwise the
                // hover is cleared.
                if (!(m_EC.IsCursorOverOwner(hover)))
                {
                    hover = null;
                }
                m_EC.SetHoverElement(hover);
            }
            else
            {
                // left button pressed
                m_EC.SetHoverElement(null);
                // The root view, used for hit testing and cast to C1Ribbon for tab operations.
                XView view = m_EC.GetRootControl();

                // draggable tab/group/item here
                if (m_EC.IsIdleTimerEnabled() == true)
                {
                    int curIndex;
                    PropertyDescriptor propertyToSet = null;
                    PropertyDescriptor propertyToGet = null;
                    RibbonItem item = ctrl as RibbonItem;

                    // Until a drag starts, the same movability test as in OnMouseDown is applied,
                    // and the drag begins once either axis reaches the drag size. For example,
                    // with a 4×4 drag size and a press at (10,10), moving to (13,12) keeps
                    // waiting, while moving to (14,10) starts the drag because |14−10| = 4.
                    if (!m_EC.IsAdornerDirty())
                    {
                        if (item != null && !(item.GetParent() is RibbonQat) && item.GetItemKind().IsMovable() || (ctrl is RibbonTab || ctrl is RibbonGroup))
                        {
                            Size dragSize = SystemInformation.DragSize;
                            if (Math.Abs(mouseLoc.X - m_ptMouseDown.X) >= dragSize.Width || Math.Abs(mouseLoc.Y - m_ptMouseDown.Y) >= dragSize.Height)
                            {
                                m_EC.GetDesignHost().Show();
                                IMenuCommandService menuCommands = m_EC.GetMenuCommandService();
                                // While dragging, Escape is taken over: any existing KeyCancel
                                // command is removed and saved in m_menuCommand, and the drag's
                                // own command is added in its place.
                                m_menuCommand = menuCommands.FindCommand(MenuCommands.KeyCancel);
                                if (m_menuCommand2 == null)
                                {
                                    m_menuCommand2 = new MenuCommand(new EventHandler(Drag_Canceled), MenuCommands.KeyCancel);
                                }
                                if (m_menuCommand != null)
                                {
                                    menuCommands.RemoveCommand(m_menuCommand);
                                }
                                menuCommands.AddCommand(m_menuCommand2);
                                // Records where the element started so a cancel can restore it.
                                if (ctrl is RibbonTab)
                                {
                                    m_oldIndex = ((C1Ribbon)view).Tabs.IndexOf((RibbonTab)ctrl);
                                }
                                else if (ctrl is RibbonGroup)
                                {
                                    RibbonGroup group = (RibbonGroup)ctrl;
                                    RibbonTab tab = group.GetTab();
                                    m_oldOwner = tab;
                                    m_oldIndex = tab.Groups.IndexOf(group);
                                }
                                else if (ctrl is RibbonItem)
                                {
                                    m_oldOwner = ((RibbonItem)ctrl).GetParent();
                                    // For a status bar the Items list stands for the left pane
                                    // (see the LeftPaneItems mapping below), so an item not found
                                    // there is looked up in RightPaneItems.
                                    m_oldCollectionType = RibbonItemListKind.Items;
                                    RibbonItemCollection ic = (RibbonItemCollection)m_oldOwner.GetItems(RibbonItemListKind.Items);
                                    m_oldIndex = ic.IndexOf(item);
                                    if (m_oldIndex < 0 && m_oldOwner is C1StatusBar)
                                    {
                                        m_oldCollectionType = RibbonItemListKind.RightPaneItems;
                                        ic = (RibbonItemCollection)m_oldOwner.GetItems(RibbonItemListKind.RightPaneItems);
                                        m_oldIndex = ic.IndexOf(item);
                                    }
                                }
                                // From here on the drag is live; later moves skip the threshold
                                // test and go straight to the moving code below.
                                m_EC.SetAdornerDirty(true);
                            }
                        }
                    }
                    if (m_EC.IsAdornerDirty())
                    {
                        // Converts the pointer into view coordinates by subtracting the adorner
                        // offset. For example, offset (20,30) and pointer (120,80) give (100,50).
                        Point orgPos = m_EC.GetAdornerOffset();
                        Point mousePos = new Point(mouseLoc.X - orgPos.X, mouseLoc.Y - orgPos.Y);
                        ViewElement picktemp = view.HitTest(mousePos);
                        // Climbs to the nearest IHitElement ancestor; its target is the element
                        // under the pointer, or null over empty space.
                        while (!(picktemp is IHitElement) && picktemp != null)
                        {
                            picktemp = picktemp.GetParent();
                        }
                        RibbonElement hitControl = null;
                        if (picktemp != null)
                        {
                            hitControl = ((IHitElement)picktemp).GetTarget();
                        }

                        C1StatusBar statusBar = m_EC.GetRibbonControl() as C1StatusBar;
                        // The status bar branch is used only when the root control is a
                        // C1StatusBar and the dragged element is an item.
                        if (statusBar != null && item != null)
                        {
                            RibbonElement targetOwner = null;
                            RibbonItemListKind targettcollectionType = RibbonItemListKind.Items;
                            int newIndex = 0;
                            // Over empty space or a top-level element, the pane bounds decide
                            // where the item goes. It is appended to that pane, at index Count (so
                            // index 3 for a pane holding 3 items), and only when it is not already
                            // in that pane.
                            if (hitControl == null || hitControl.GetParent() == null)
                            {
                                if (((XView)statusBar).GetElementBounds(statusBar.GetPanes().GetLeftPane()).Contains(mousePos))
                                {
                                    if (statusBar.LeftPaneItems.IndexOf(item) < 0)
                                    {
                                        targetOwner = statusBar;
                                        newIndex = ((System.Collections.CollectionBase)statusBar.LeftPaneItems).Count;
                                    }
                                }
                                else if (((XView)statusBar).GetElementBounds(statusBar.GetPanes().GetRightPane()).Contains(mousePos))
                                {
                                    if (statusBar.RightPaneItems.IndexOf(item) < 0)
                                    {
                                        targetOwner = statusBar;
                                        targettcollectionType = RibbonItemListKind.RightPaneItems;
                                        newIndex = ((System.Collections.CollectionBase)statusBar.RightPaneItems).Count;
                                    }
                                }
                            }
                            else if (hitControl is RibbonItem)
                            {
                                // Over an item, the destination is that item's owner at the
                                // hovered item's index, taken from Items or else RightPaneItems.
                                // If the item is found in neither list there is no destination.
                                RibbonItem hitItem = (RibbonItem)hitControl;
                                targetOwner = hitControl.GetParent();

                                RibbonItemCollectionBase ic = targetOwner.GetItems(RibbonItemListKind.Items);
                                int index = ic.IndexOf(hitItem);
                                if (index >= 0)
                                {
                                    newIndex = index;
                                }
                                else
                                {
                                    ic = targetOwner.GetItems(RibbonItemListKind.RightPaneItems);
                                    index = ic.IndexOf(hitItem);
                                    if (index >= 0)
                                    {
                                        targettcollectionType = RibbonItemListKind.RightPaneItems;
                                        newIndex = index;
                                    }
                                    else
                                    {
                                        targetOwner = null;
                                    }
                                }
                            }
                            // The move is allowed only into the status bar or into an item whose
                            // kind can host the dragged kind; && binds tighter than ||.
                            if (targetOwner is C1StatusBar || targetOwner is RibbonItem && ((RibbonItem)targetOwner).GetItemKind().CanHost(item.GetItemKind()))
                            {
                                RibbonElement sourceOwner = item.GetParent();
                                RibbonItemListKind sourceCollectionType = RibbonItemListKind.Items;
                                int oldIndex = 0;
                                RibbonItemCollectionBase ic = sourceOwner.GetItems(RibbonItemListKind.Items);
                                oldIndex = ic.IndexOf(item);
                                // The item's current place is found the same way: first Items,
                                // then RightPaneItems.
                                if (oldIndex < 0)
                                {
                                    ic = sourceOwner.GetItems(RibbonItemListKind.RightPaneItems);
                                    oldIndex = ic.IndexOf(item);
                                    if (oldIndex >= 0)
                                    {
                                        sourceCollectionType = RibbonItemListKind.RightPaneItems;
                                    }
                                }

                                // Nothing is done when owner, collection and index are all
                                // unchanged, so hovering the item's own slot is a no-op.
                                if (!object.ReferenceEquals(sourceOwner, targetOwner) || oldIndex != newIndex || sourceCollectionType != targettcollectionType)
                                {
                                    // The status bar maps Items and RightPaneItems to its
                                    // LeftPaneItems and RightPaneItems properties. Any other owner
                                    // gets a descriptor only for Items; otherwise the descriptor
                                    // stays null and the move is skipped.
                                    if (object.ReferenceEquals(sourceOwner, statusBar))
                                    {
                                        propertyToSet = m_EC.GetProperty(statusBar, sourceCollectionType == RibbonItemListKind.Items ? "LeftPaneItems" : "RightPaneItems");
                                    }
                                    else if (sourceCollectionType == RibbonItemListKind.Items)
                                    {
                                        propertyToSet = m_EC.GetProperty((Component)sourceOwner, "Items");
                                    }
                                    if (object.ReferenceEquals(targetOwner, statusBar))
                                    {
                                        propertyToGet = m_EC.GetProperty(statusBar, targettcollectionType == RibbonItemListKind.Items ? "LeftPaneItems" : "RightPaneItems");
                                    }
                                    else if (targettcollectionType == RibbonItemListKind.Items)
                                    {
                                        propertyToGet = m_EC.GetProperty((Component)targetOwner, "Items");
                                    }
                                    if (oldIndex >= 0 && propertyToSet != null && propertyToGet != null)
                                    {
                                        // If the change is refused, the method returns true with
                                        // nothing moved.
                                        if (!m_EC.NotifyComponentChanging((Component)sourceOwner, propertyToSet))
                                        {
                                            return true;
                                        }
                                        ic.SetSuspended(true);
                                        ic.RemoveAt(oldIndex);
                                        ic.SetSuspended(false);

                                        // ic still points at the source list. When the destination
                                        // is a different owner or list, the source's Changed is
                                        // raised before the destination's Changing and ic is
                                        // switched to the destination list.
                                        if (!object.ReferenceEquals(sourceOwner, targetOwner) || sourceCollectionType != targettcollectionType)
                                        {
                                            m_EC.NotifyComponentChanged((Component)sourceOwner, propertyToSet);
                                            m_EC.NotifyComponentChanging((Component)targetOwner, propertyToGet);
                                            ic = targetOwner.GetItems(targettcollectionType);
                                        }

                                        // newIndex is applied after the removal. For example, in
                                        // A,B,C,D with A dragged over C (newIndex 2): removing A
                                        // leaves B,C,D, and inserting at 2 gives B,C,A,D.
                                        ic.Insert(newIndex, item);

                                        m_EC.NotifyComponentChanged((Component)targetOwner, propertyToGet);
                                    }
                                }
                            }
                        }
                        else if (hitControl is RibbonTab)
                        {
                            RibbonTab tab = (RibbonTab)hitControl;
                            // Dragging a tab over another tab reorders the tabs, and nothing is
                            // moved if IsPropertyNullOrChanged returns false. The index is read
                            // before the removal: in T0,T1,T2, T0 over T2 gives T1,T2,T0, and T2
                            // over T0 gives T2,T0,T1.
                            if (ctrl is RibbonTab && !object.ReferenceEquals(hitControl, ctrl))
                            {
                                RibbonTabCollection tabs = ((C1Ribbon)view).Tabs;
                                int newIndex = tabs.IndexOf(tab);
                                if (!m_EC.IsPropertyNullOrChanged("Tabs"))
                                {
                                    return true;
                                }
                                tabs.SetSuspended(true);
                                tabs.Remove((RibbonTab)ctrl);
                                tabs.SetSuspended(false);

                                tabs.Insert(newIndex, (RibbonTab)ctrl);

                                m_EC.NotifyPropertyChanged("Tabs");
                            }
                            else
                            {
                                ((C1Ribbon)view).SelectedTab = tab;
                                // Any other drag over a tab selects that tab. A dragged group
                                // moves into the tab only if the tab has no groups, where it is
                                // appended; tabs that already have groups take groups through the
                                // RibbonGroup branch below.
                                if (ctrl is RibbonGroup)
                                {
                                    if (tab.Groups.Count == 0)
                                    {
                                        RibbonGroup group = (RibbonGroup)ctrl;
                                        RibbonTab sourceTab = group.GetTab();
                                        propertyToSet = m_EC.GetProperty(sourceTab, "Groups");
                                        propertyToGet = m_EC.GetProperty(tab, "Groups");
                                        if (propertyToSet != null && propertyToGet != null)
                                        {
                                            if (!m_EC.NotifyComponentChanging(sourceTab, propertyToSet))
                                            {
                                                return true;
                                            }
                                            sourceTab.Groups.SetSuspended(true);
                                            sourceTab.Groups.Remove(group);

                                            sourceTab.Groups.SetSuspended(false);

                                            m_EC.NotifyComponentChanged(sourceTab, propertyToSet);
                                            m_EC.NotifyComponentChanging(tab, propertyToGet);
                                            tab.Groups.Add(group);

                                            m_EC.NotifyComponentChanged(tab, propertyToGet);
                                        }
                                    }
                                }
                            }
                        }
                        else if (ctrl is RibbonGroup)
                        {
                            // Walks up from nested items to their group, so hovering any item
                            // inside a group counts as hovering that group.
                            while (hitControl is RibbonItem)
                            {
                                hitControl = ((RibbonItem)hitControl).GetParent();
                            }

                            RibbonGroup group = hitControl as RibbonGroup;
                            if (group != null && !object.ReferenceEquals(hitControl, ctrl))
                            {
                                // Here oldTab is the tab of the hovered group and curIndex is that
                                // group's index; newTab is the dragged group's own tab. The group
                                // leaves newTab and is inserted into oldTab at curIndex.
                                RibbonTab oldTab = group.GetTab();
                                curIndex = oldTab.Groups.IndexOf(group);
                                group = (RibbonGroup)ctrl;
                                RibbonTab newTab = group.GetTab();
                                propertyToSet = m_EC.GetProperty(newTab, "Groups");
                                propertyToGet = m_EC.GetProperty(oldTab, "Groups");
                                if (propertyToSet != null && propertyToGet != null)
                                {
                                    if (!m_EC.NotifyComponentChanging(newTab, propertyToSet))
                                    {
                                        return true;
                                    }
                                    // When the tabs differ, Changing is raised for both before the
                                    // move and Changed for both after it; within one tab there is
                                    // a single pair.
                                    if (!object.ReferenceEquals(oldTab, newTab))
                                    {
                                        m_EC.NotifyComponentChanging(oldTab, propertyToGet);
                                    }
                                    newTab.Groups.SetSuspended(true);
                                    newTab.Groups.Remove(group);

                                    newTab.Groups.SetSuspended(false);

                                    oldTab.Groups.Insert(curIndex, group);

                                    m_EC.NotifyComponentChanged(newTab, propertyToSet);
                                    if (!object.ReferenceEquals(oldTab, newTab))
                                    {
                                        m_EC.NotifyComponentChanged(oldTab, propertyToGet);
                                    }
                                }
                            }
                        }
                        else if (item != null && hitControl is RibbonItem && !object.ReferenceEquals(hitControl, ctrl))
                        {
                            // An item dragged over a different item. sourceOwner is the hovered
                            // item's owner, which is the destination, and targetOwner is the
                            // dragged item's current owner.
                            RibbonItem hitItem = (RibbonItem)hitControl;
                            RibbonElement sourceOwner = hitItem.GetParent();
                            if (ctrl is RibbonToolBar)
                            {
                                // A dragged toolbar climbs to the outermost item above the hovered
                                // one, so it is placed beside that top-level item and not inside a
                                // nested one.
                                while (sourceOwner is RibbonItem)
                                {
                                    hitItem = (RibbonItem)sourceOwner;
                                    sourceOwner = hitItem.GetParent();
                                }
                            }
                            // The destination must be a group, or an item whose kind can host the
                            // dragged kind.
                            if (sourceOwner is RibbonGroup || sourceOwner is RibbonItem && ((RibbonItem)sourceOwner).GetItemKind().CanHost(item.GetItemKind()))
                            {
                                RibbonItemCollection ic = (RibbonItemCollection)sourceOwner.GetItems(RibbonItemListKind.Items);
                                // The hovered item's index is read before the removal and used as
                                // the insert position.
                                int index = ic.IndexOf(hitItem);

                                RibbonElement targetOwner = item.GetParent();
                                propertyToSet = m_EC.GetProperty((Component)targetOwner, "Items");
                                propertyToGet = m_EC.GetProperty((Component)sourceOwner, "Items");
                                if (propertyToSet != null && propertyToGet != null)
                                {
                                    if (!m_EC.NotifyComponentChanging((Component)targetOwner, propertyToSet))
                                    {
                                        return true;
                                    }
                                    // ic is fetched again from the dragged item's own owner so
                                    // that the removal happens there.
                                    ic = (RibbonItemCollection)targetOwner.GetItems(RibbonItemListKind.Items);
                                    ic.SetSuspended(true);
                                    ic.Remove(item);
                                    ic.SetSuspended(false);
                                    if (!object.ReferenceEquals(targetOwner, sourceOwner))
                                    {
                                        m_EC.NotifyComponentChanged((Component)targetOwner, propertyToSet);
                                        m_EC.NotifyComponentChanging((Component)sourceOwner, propertyToGet);
                                        ic = (RibbonItemCollection)sourceOwner.GetItems(RibbonItemListKind.Items);
                                    }

                                    ic.Insert(index, item);

                                    m_EC.NotifyComponentChanged((Component)sourceOwner, propertyToGet);
                                }
                            }
                        }
                        else if (item != null && hitControl is RibbonGroup)
                        {
                            // An item dragged over a group moves only when the group has no items,
                            // where it is appended; groups that have items take items through the
                            // item-over-item branch.
                            RibbonGroup group = (RibbonGroup)hitControl;
                            if (group.Items.Count == 0)
                            {
                                RibbonElement oldOwner = item.GetParent();
                                propertyToSet = m_EC.GetProperty((Component)oldOwner, "Items");
                                propertyToGet = m_EC.GetProperty(group, "Items");
                                if (propertyToSet != null && propertyToGet != null)
                                {
                                    if (!m_EC.NotifyComponentChanging((Component)oldOwner, propertyToSet))
                                    {
                                        return true;
                                    }
                                    RibbonItemCollection oldItems = (RibbonItemCollection)oldOwner.GetItems(RibbonItemListKind.Items);
                                    oldItems.SetSuspended(true);
                                    oldItems.Remove(item);
                                    oldItems.SetSuspended(false);

                                    m_EC.NotifyComponentChanged((Component)oldOwner, propertyToSet);
                                    m_EC.NotifyComponentChanging(group, propertyToGet);
                                    group.Items.Add(item);
                                    m_EC.NotifyComponentChanged(group, propertyToGet);
                                }
                            }
                        }
                    }
                }
            }
            return base.OnMouseMove(g, button, mouseLoc);
        }

        /// <summary>
        /// Runs when Escape is pressed during a drag and cancels it.
        /// </summary>
        private void Drag_Canceled(object sender, EventArgs e)
        {
            Drag(false);
        }

        /// <summary>
        /// Ends a drag. It restores Escape by removing the drag's command and adding back the saved
        /// one if nothing is registered under KeyCancel, turns the timer off, and with mouseup
        /// false moves the element back to the position saved when the drag started.
        /// </summary>
        private void Drag(bool mouseup)
        {
            IMenuCommandService cs = m_EC.GetMenuCommandService();
            cs.RemoveCommand(m_menuCommand2);
            m_EC.SetIdleTimerEnabled(false);
            if (m_menuCommand != null && cs.FindCommand(MenuCommands.KeyCancel) == null)
            {
                cs.AddCommand(m_menuCommand);
            }
            if (mouseup == false)
            {
                XView view = m_EC.GetRootControl();

                RibbonElement ctrl = m_EC.GetCurrentGroup();
                PropertyDescriptor propertyToSet = null;
                PropertyDescriptor propertyToGet = null;

                C1StatusBar status = m_EC.GetRibbonControl() as C1StatusBar;
                // For a status bar the item's current place is found first in Items, then in
                // RightPaneItems, in the same way as during the drag.
                if (status != null)
                {
                    RibbonItem item = (RibbonItem)ctrl;
                    RibbonElement curOwner = item.GetParent();
                    RibbonItemListKind curCollectionType = RibbonItemListKind.Items;
                    int curIndex = 0;
                    RibbonItemCollectionBase ic = curOwner.GetItems(RibbonItemListKind.Items);
                    curIndex = ic.IndexOf(item);
                    if (curIndex < 0)
                    {
                        ic = curOwner.GetItems(RibbonItemListKind.RightPaneItems);
                        curIndex = ic.IndexOf(item);
                        if (curIndex >= 0)
                        {
                            curCollectionType = RibbonItemListKind.RightPaneItems;
                        }
                    }

                    // && binds tighter than ||: the item is restored when its owner differs, or
                    // its index differs, or its list differs while both indices are valid.
                    if (!object.ReferenceEquals(curOwner, m_oldOwner) || curIndex != m_oldIndex || curCollectionType != m_oldCollectionType && curIndex >= 0 && m_oldIndex >= 0)
                    {
                        // The descriptors are chosen in the same way as during the drag; if either
                        // one is null, nothing is restored.
                        if (object.ReferenceEquals(curOwner, status))
                        {
                            propertyToSet = m_EC.GetProperty(status, curCollectionType == RibbonItemListKind.Items ? "LeftPaneItems" : "RightPaneItems");
                        }
                        else if (curCollectionType == RibbonItemListKind.Items)
                        {
                            propertyToSet = m_EC.GetProperty((Component)curOwner, "Items");
                        }
                        if (object.ReferenceEquals(m_oldOwner, status))
                        {
                            propertyToGet = m_EC.GetProperty(status, m_oldCollectionType == RibbonItemListKind.Items ? "LeftPaneItems" : "RightPaneItems");
                        }
                        else if (m_oldCollectionType == RibbonItemListKind.Items)
                        {
                            propertyToGet = m_EC.GetProperty((Component)m_oldOwner, "Items");
                        }
                        if (propertyToSet != null && propertyToGet != null)
                        {
                            m_EC.NotifyComponentChanging((Component)curOwner, propertyToSet);
                            ic.SetSuspended(true);
                            ic.RemoveAt(curIndex);
                            ic.SetSuspended(false);

                            if (!object.ReferenceEquals(curOwner, m_oldOwner) || curCollectionType != m_oldCollectionType)
                            {
                                m_EC.NotifyComponentChanged((Component)curOwner, propertyToSet);
                                m_EC.NotifyComponentChanging((Component)m_oldOwner, propertyToGet);
                                ic = m_oldOwner.GetItems(m_oldCollectionType);
                            }

                            // m_oldIndex is applied after the removal. For example, if A moved
                            // from index 0 to 2 (B,C,A,D), removing index 2 leaves B,C,D, and
                            // inserting at 0 gives A,B,C,D back.
                            ic.Insert(m_oldIndex, item);

                            m_EC.NotifyComponentChanged((Component)m_oldOwner, propertyToGet);
                        }
                    }
                }
                else if (ctrl is RibbonTab)
                {
                    RibbonTabCollection tabs = ((C1Ribbon)view).Tabs;
                    int curIndex = tabs.IndexOf((RibbonTab)ctrl);
                    // A tab is moved back only if its index changed, and only when
                    // IsPropertyNullOrChanged allows it; the Tabs change is reported afterwards.
                    if (curIndex != m_oldIndex)
                    {
                        if (!m_EC.IsPropertyNullOrChanged("Tabs"))
                        {
                            return;
                        }
                        tabs.SetSuspended(true);
                        tabs.RemoveAt(curIndex);
                        tabs.SetSuspended(false);

                        tabs.Insert(m_oldIndex, (RibbonTab)ctrl);

                        m_EC.NotifyPropertyChanged("Tabs");
                    }
                }
                else if (ctrl is RibbonGroup)
                {
                    RibbonGroup group = (RibbonGroup)ctrl;

                    RibbonTab curTab = group.GetTab();
                    // m_oldOwner holds the group's original tab, which was recorded when the drag
                    // began.
                    RibbonTab oldTab = (RibbonTab)m_oldOwner;
                    int curIndex = curTab.Groups.IndexOf(group);
                    if (!object.ReferenceEquals(curTab, oldTab) || curIndex != m_oldIndex)
                    {
                        propertyToSet = m_EC.GetProperty(curTab, "Groups");
                        propertyToGet = m_EC.GetProperty(oldTab, "Groups");
                        if (propertyToSet != null && propertyToGet != null)
                        {
                            if (!m_EC.NotifyComponentChanging(curTab, propertyToSet))
                            {
                                return;
                            }
                            // Notifications are paired as in the move: both tabs get notified when
                            // they differ, and a single tab gets one pair.
                            if (!object.ReferenceEquals(curTab, oldTab))
                            {
                                m_EC.NotifyComponentChanging(oldTab, propertyToGet);
                            }

                            curTab.Groups.SetSuspended(true);
                            curTab.Groups.RemoveAt(curIndex);

                            curTab.Groups.SetSuspended(false);

                            oldTab.Groups.Insert(m_oldIndex, group);

                            m_EC.NotifyComponentChanged(curTab, propertyToSet);
                            if (!object.ReferenceEquals(curTab, oldTab))
                            {
                                m_EC.NotifyComponentChanged(oldTab, propertyToGet);
                            }
                        }
                    }
                }
                else if (ctrl is RibbonItem)
                {
                    RibbonItem item = (RibbonItem)ctrl;
                    RibbonElement curOwner = item.GetParent();
                    // An ordinary item is restored through the Items lists of its current owner
                    // and its original owner.
                    RibbonItemCollection ic = (RibbonItemCollection)curOwner.GetItems(RibbonItemListKind.Items);
                    int curIndex = ic.IndexOf(item);
                    if (!object.ReferenceEquals(curOwner, m_oldOwner) || curIndex != m_oldIndex)
                    {
                        propertyToSet = m_EC.GetProperty((Component)curOwner, "Items");
                        propertyToGet = m_EC.GetProperty((Component)m_oldOwner, "Items");
                        if (propertyToSet != null && propertyToGet != null)
                        {
                            m_EC.NotifyComponentChanging((Component)curOwner, propertyToSet);
                            ic.SetSuspended(true);
                            ic.RemoveAt(curIndex);
                            ic.SetSuspended(false);

                            // When the owners differ, the current owner's Changed is raised before
                            // the original owner's Changing, and ic is switched to the original
                            // owner's Items.
                            if (!object.ReferenceEquals(curOwner, m_oldOwner))
                            {
                                m_EC.NotifyComponentChanged((Component)curOwner, propertyToSet);
                                m_EC.NotifyComponentChanging((Component)m_oldOwner, propertyToGet);
                                ic = (RibbonItemCollection)m_oldOwner.GetItems(RibbonItemListKind.Items);
                            }

                            ic.Insert(m_oldIndex, item);

                            m_EC.NotifyComponentChanged((Component)m_oldOwner, propertyToGet);
                        }
                    }
                }
            }
            // Clears the drag flag so the next press starts fresh; DropIndicatorGlyph also paints
            // only while this flag is clear.
            m_EC.SetAdornerDirty(false);
        }
    }
}
