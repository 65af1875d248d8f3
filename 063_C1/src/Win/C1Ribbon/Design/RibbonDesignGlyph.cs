/*
 * Draws the design-time adorner for a ribbon or status bar, and on each hit test works out which
 * element, and which editable part of it, lies under the mouse. All state lives in the shared
 * RibbonDesignContext. The constructor registers the glyph with it. GetHitTest writes the hovered
 * element, part and status text back to it and refreshes the other overlays. Paint reads the
 * hovered element and the element list from it to draw a frame and handles. Points move between
 * the adorner window and the root control by the context's adorner offset or by the behavior
 * service's translation.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using System.ComponentModel.Design;

using C1.Win.C1Ribbon;
using C1.Framework;
using C1.Util.Localization;


namespace C1.Win.C1Ribbon.Design
{
	/// <summary>
	/// Covers the whole root control, so it sees every hit test over it and paints hover and handle
	/// marks for any element inside.
	/// </summary>
	internal class RibbonDesignGlyph : Glyph
    {
        /// <summary>
        /// Shared design context; the hover element, part, status text and the other overlays are
        /// all read and written through it.
        /// </summary>
        private RibbonDesignContext _behBehavior;
        /// <summary>
        /// Element set through SetTargetItem; GetHitTest never offers editable parts for it,
        /// because it is skipped in the membership check.
        /// </summary>
        private RibbonElement _itmTargetItem;

        #region Construction
        /// <summary>
        /// The base Glyph gets a new behavior built on the same context, and the context keeps this
        /// glyph so that others can reach it.
        /// </summary>
        public RibbonDesignGlyph(RibbonDesignContext behavior)
            : base(new RibbonDesignBehavior(behavior))
        {
            _behBehavior = behavior;
            _behBehavior.SetOverlayE(this);
        }
        /// <summary>
        /// Root control's display rectangle moved into adorner-window coordinates by the context's
        /// offset, so it lines up with what Paint draws.
        /// </summary>
        public override Rectangle Bounds
        {
            get
            {
                Rectangle r = ((System.Windows.Forms.Control)_behBehavior.GetRootControl()).DisplayRectangle;
                r.Offset(_behBehavior.GetAdornerOffset());
                return r;
            }

        }
        #endregion

        #region Properties
        #region TargetItem
        internal RibbonElement GetTargetItem()
        {
            return _itmTargetItem;
        }

        internal void SetTargetItem(RibbonElement value)
        {
            _itmTargetItem = value;
        }
        #endregion
        #endregion

        #region Methods
        #region Private Stuff
        /// <summary>
        /// dx and dy are the adorner offset that moves control coordinates into the adorner window.
        /// </summary>
        private void DrawItemFrame(Graphics graphics, RibbonElement item, int dx, int dy)
        {
            ViewElement xobject = _behBehavior.GetHostElement(item.GetViewElement());
            // Quick access items get no frame while the ribbon's QAT is hidden, because their
            // bounds would not match anything on screen.
            if (xobject is QuickAccessItem && _behBehavior.GetRibbonControl() is C1Ribbon &&
                !((RibbonItem)((C1Ribbon)_behBehavior.GetRibbonControl()).Qat).Visible)
                return;

            if (xobject.IsVisible() && xobject.GetAttribute(typeof(DesignerSkipAttribute)) == null)
            {
                Rectangle r = _behBehavior.GetRootControl().GetElementBounds(xobject);
                // DrawRectangle covers Width + 1 by Height + 1 pixels, so subtracting one keeps
                // the outline inside the element's bounds.
                graphics.DrawRectangle(SystemPens.WindowFrame, r.X + dx, r.Y + dy, r.Width - 1, r.Height - 1);
            }
        }

        /// <summary>
        /// Draws eight handles, at the four corners and the four edge midpoints; each is a 3x3 fill
        /// inside a 4x4 outline.
        /// </summary>
        private void DrawBadge(Graphics graphics, Rectangle rect)
        {
            // Moves the origin up and left by one so a 3x3 fill is centred on each corner pixel.
            rect.X = rect.X - 1;
            rect.Y = rect.Y - 1;
            // Half-size is taken from the unshifted width and height; the shifts only move X and
            // Y. For (10,20,40,30) the fills land at x = 9, 29, 49 and y = 19, 34, 49.
            int rectX2 = rect.Width / 2;
            int rectY2 = rect.Height / 2;
            Brush fill = SystemBrushes.Window;
            graphics.FillRectangle(fill, rect.X, rect.Y, 3, 3);
            graphics.FillRectangle(fill, rect.X + rectX2, rect.Y, 3, 3);
            graphics.FillRectangle(fill, rect.X + rect.Width, rect.Y, 3, 3);
            graphics.FillRectangle(fill, rect.X + rect.Width, rect.Y + rectY2, 3, 3);
            graphics.FillRectangle(fill, rect.X + rect.Width, rect.Y + rect.Height, 3, 3);
            graphics.FillRectangle(fill, rect.X + rectX2, rect.Y + rect.Height, 3, 3);
            graphics.FillRectangle(fill, rect.X, rect.Y + rect.Height, 3, 3);
            graphics.FillRectangle(fill, rect.X, rect.Y + rectY2, 3, 3);

            // A second shift of one puts each 4x4 outline, which spans five pixels, one pixel
            // around its 3x3 fill; in the example the outlines start at x = 8, 28, 48.
            rect.X = rect.X - 1;
            rect.Y = rect.Y - 1;
            Pen draw = SystemPens.WindowFrame;
            graphics.DrawRectangle(draw, rect.X, rect.Y, 4, 4);
            graphics.DrawRectangle(draw, rect.X + rectX2, rect.Y, 4, 4);
            graphics.DrawRectangle(draw, rect.X + rect.Width, rect.Y, 4, 4);
            graphics.DrawRectangle(draw, rect.X + rect.Width, rect.Y + rectY2, 4, 4);
            graphics.DrawRectangle(draw, rect.X + rect.Width, rect.Y + rect.Height, 4, 4);
            graphics.DrawRectangle(draw, rect.X + rectX2, rect.Y + rect.Height, 4, 4);
            graphics.DrawRectangle(draw, rect.X, rect.Y + rect.Height, 4, 4);
            graphics.DrawRectangle(draw, rect.X, rect.Y + rectY2, 4, 4);
        }
        #endregion
        #endregion

        #region GlyphImplementation Override

        /// <summary>
        /// Frames the element under the cursor and puts handles around each selected element; nothing
        /// is drawn while an element is being dragged.
        /// </summary>
        public override void Paint(PaintEventArgs pe)
        {
            // While the context reports the adorner dirty, nothing is painted.
            if (_behBehavior.IsAdornerDirty())
                return;
            Point offset = _behBehavior.GetAdornerOffset();
            // The status bar itself is never framed as a hovered element, though its panes can set
            // it as the current element.
            if (_behBehavior.GetCurrentGroup() != null && !(_behBehavior.GetCurrentGroup() is C1StatusBar))
                DrawItemFrame(pe.Graphics, _behBehavior.GetCurrentGroup(), offset.X, offset.Y);
            // Every listed element that is visible gets handles, with bounds moved into adorner
            // coordinates before drawing.
            foreach (RibbonElement item in _behBehavior.GetGroups())
            {
                ViewElement xobject = _behBehavior.GetHostElement(item.GetViewElement());
                if (xobject.IsVisible())
                {
                    Rectangle r = _behBehavior.GetRootControl().GetElementBounds(xobject);
                    r.Offset(offset);
                    DrawBadge(pe.Graphics, r);
                }
            }
        }

        /// <summary>
        /// Returns the cursor for point p, given in adorner-window coordinates, and records in the
        /// context which element and part are hovered.
        /// </summary>
        public override Cursor GetHitTest(Point p)
        {
            // While the idle timer runs, hover tracking is skipped entirely and the stored hover
            // state is left as it was.
            if (_behBehavior.IsIdleTimerEnabled())
                if (_behBehavior.IsAdornerDirty())
                    return RibbonCursors.SelectCursor;
                else
                return Cursors.Arrow;

            // Element and part found at this point are compared with the stored ones at the end,
            // so work is only done on a change.
            RibbonElement curHoverItem = null;
            RibbonElementKind eHoveredPart = RibbonElementKind.None;
            RibbonElement lastHoverItem = _behBehavior.GetCurrentGroup();
            RibbonElementKind eLastHoveredPart = _behBehavior.GetPendingState();
            string status = null;
            Cursor cursor = null;

            XView view = _behBehavior.GetRootControl();
            bool visible = true;
            // If the root control or any parent is hidden, no hit test is done; the hover stays
            // null and any previous hover is cleared below.
            for (Control c = view; c != null; c = c.Parent)
            {
                if (!c.Visible)
                {
                    visible = false;
                    break;                        
                }
            }
            if (visible)
            {
                // Turns p into client coordinates of the root control; the pane bounds tests
                // further down rely on p being in this space.
                Point hitPoint = _behBehavior.GetBehaviorService().ControlToAdornerWindow(view);
                p.X -= hitPoint.X;
                p.Y -= hitPoint.Y;
                ViewElement xo = view.HitTest(p);
                // Climbs from the deepest hit element to the first one that can name a target.
                while (xo != null && !(xo is IHitElement))
                    xo = xo.GetParent();
                // A hit inside a popup is credited to the element that owns the popup, which also
                // blocks group caption editing below.
                PopupHost op = xo as PopupHost;
                if (op != null)
                    xo = op.GetOwnerElement();

                if (xo != null)
                {
                    curHoverItem = ((IHitElement)xo).GetTarget();
                    // Only tabs, groups and items count as hover targets; anything else is treated
                    // as empty space.
                    if (!(curHoverItem is RibbonTab ||
                        curHoverItem is RibbonGroup ||
                        curHoverItem is RibbonItem))

                        curHoverItem = null;
                }

                if (curHoverItem != null)
                {
                    bool ItemAdded = false;
                    // True only when the hovered element is in the context's element list and is
                    // not the target item; only then are editable parts offered.
                    if (!object.ReferenceEquals(curHoverItem, _itmTargetItem))
                        for (int n = 0; n < _behBehavior.GetGroups().Count; n++)
                            if (object.ReferenceEquals(_behBehavior.GetGroups()[n], curHoverItem))
                            {
                                ItemAdded = true;
                                break;
                            }

                    // Only the selected tab can be hovered; any other tab is dropped, with a hint
                    // that clicking switches pages.
                    if (curHoverItem is RibbonTab)
                    {
                        RibbonTab sel = ((C1Ribbon)(Object)view).SelectedTab;
                        if (sel == null || !object.ReferenceEquals(curHoverItem, sel))
                        {
                            curHoverItem = null;
                            status = LocalizedStrings.GetString("Click to switch tab page");
                        }
                        else if (ItemAdded && _behBehavior.IsCursorOverElement(((RibbonTab)curHoverItem).GetCaptionElement()))
                        {
                            eHoveredPart = RibbonElementKind.Button;
                            status = LocalizedStrings.GetString("Click to edit tab caption");
                            cursor = Cursors.IBeam;
                        }
                        else
                        {
                            status = sel.ToString();
                            cursor = Cursors.Arrow;
                        }
                    }
                    else if (curHoverItem is RibbonGroup)
                    {
                        RibbonGroup group = (RibbonGroup)curHoverItem;
                        // Group caption editing is offered only outside popups.
                        if (ItemAdded && op == null && _behBehavior.IsCursorOverElement(group.GetCaptionElement()))
                        {
                            eHoveredPart = RibbonElementKind.Gallery;
                            status = LocalizedStrings.GetString("Click to edit group caption");
                            cursor = Cursors.IBeam;
                        }
                        else
                        {
                            status = group.ToString();
                            cursor = Cursors.Arrow;
                        }
                    }
                    else if (curHoverItem is RibbonItem)
                    {
                        RibbonItem item = (RibbonItem)curHoverItem;
                        // Item parts are tested in a fixed order, item area, then item, then
                        // target, and the first match wins, so overlapping regions resolve to the
                        // earlier part.
                        if (ItemAdded && _behBehavior.IsCursorOverItemArea(item.GetViewElement()))
                        {
                            eHoveredPart = RibbonElementKind.Menu;
                            status = LocalizedStrings.GetString("Click to edit item label");
                            cursor = Cursors.IBeam;
                        }
                        else
                            if (ItemAdded && _behBehavior.IsCursorOverItem(item.GetViewElement()))
                            {
                                eHoveredPart = RibbonElementKind.Group;
                                status = LocalizedStrings.GetString("Click to edit item text");
                                cursor = Cursors.IBeam;
                            }
                        else
                        if (ItemAdded && _behBehavior.IsCursorOverTarget(item.GetViewElement()))
                        {
                            eHoveredPart = RibbonElementKind.Tab;
                            status = LocalizedStrings.GetString("Click to modify state of the check box");
                            cursor = Cursors.Arrow;
                        }
                        else
                        if (item is RibbonQatGroupButton)
                        {
                            status = ((RibbonQatGroupButton)item).InnerGroup.ToString();
                            cursor = Cursors.Arrow;
                        }
                        else
                        {
                            status = item.ToString();
                            cursor = Cursors.Arrow;
                        }
                    }
                }

                // On a status bar, and only when no editable part was found, the hover may fall to
                // the left or right pane.
                if (_behBehavior.GetRibbonControl() is C1StatusBar && eHoveredPart == RibbonElementKind.None)
                {
                    bool showRP = false;
                    bool wantStatusbarProperties = false;
                    bool isRightPanePlaceholder = false;
                    // Over the item glyph, the glyph decides whether the right pane is meant; the
                    // placeholder flag stays false.
                    if (_behBehavior.IsCursorOverGlyph(_behBehavior.GetItemGlyph()))
                    {
                        wantStatusbarProperties = _behBehavior.GetItemGlyph().IsRightPane();
                        showRP = true;
                    }
                    else if (curHoverItem == null)
                    {
                        // With nothing hovered, p is checked against the left pane and then the
                        // right pane. A point in the left pane gives Label and in the right pane
                        // gives Separator, and either one marks a placeholder.
                        C1StatusBar sb = (C1StatusBar)_behBehavior.GetRootControl();
                        StatusBarPaneSet size = sb.GetPanes();
                        Rectangle r = sb.GetElementBounds(size.GetLeftPane());
                        if (r.Contains(p))
                        {
                            isRightPanePlaceholder = true;
                            wantStatusbarProperties = false;
                            showRP = true;
                        }
                        else
                        {
                            r = sb.GetElementBounds(size.GetRightPane());
                            if (r.Contains(p))
                            {
                                isRightPanePlaceholder = true;
                                wantStatusbarProperties = true;
                                showRP = true;
                            }
                        }
                    }
                    if (showRP)
                    {
                        // The status bar itself becomes the hovered element, with the part telling
                        // which pane.
                        curHoverItem = (RibbonElement)(object)_behBehavior.GetRibbonControl();
                        if (!wantStatusbarProperties)
                        {
                            eHoveredPart = RibbonElementKind.Label;
                            status = LocalizedStrings.GetString("C1StatusBar LeftPaneItems");
                        }
                        else
                        {
                            eHoveredPart = RibbonElementKind.Separator;
                            status = LocalizedStrings.GetString("C1StatusBar RightPaneItems");
                        }
                        // The pending activity is true only when a pane was hit directly and not
                        // through the item glyph.
                        _behBehavior.SetActivityPending(isRightPanePlaceholder);
                        cursor = Cursors.Arrow;
                    }
                }
                
                // Still nothing specific: the overlays are checked in the order B, A, C, D and the
                // first one under the cursor supplies the element. The part stays None.
                if (eHoveredPart == RibbonElementKind.None)
                {
                    RibbonItem gl = null;
                    if (_behBehavior.IsCursorOverGlyph(_behBehavior.GetOverlayB()))
                        gl = _behBehavior.GetOverlayB().GetCurrentGroup();
                    else if (_behBehavior.IsCursorOverGlyph(_behBehavior.GetOverlayA()))
                        gl = _behBehavior.GetOverlayA().GetCurrentToolBar();
                    else if (_behBehavior.IsCursorOverGlyph(_behBehavior.GetOverlayC()))
                        gl = _behBehavior.GetOverlayC().GetCurrentQat();
                    else if (_behBehavior.IsCursorOverGlyph(_behBehavior.GetOverlayD()))
                        gl = _behBehavior.GetOverlayD().GetCurrentToolBar();
                    if (gl != null)
                    {
                        curHoverItem = gl;
                        _behBehavior.SetActivityPending(false);
                        status = curHoverItem.ToString();
                        cursor = Cursors.Arrow;
                    }
                }
                    
            }

            // Context updates, overlay refreshes and invalidation happen only when the element or
            // the part changed, which keeps repaint traffic down while the mouse moves inside one
            // part.
            if (!object.ReferenceEquals(curHoverItem, lastHoverItem) ||
                    eHoveredPart != eLastHoveredPart)
            {
                _behBehavior.SetCurrentGroup(curHoverItem);
                _behBehavior.SetPendingState(eHoveredPart);
                if (_behBehavior.GetOverlayB() != null)
                    _behBehavior.GetOverlayB().UpdateSelection();
                if (_behBehavior.GetOverlayA() != null)
                    _behBehavior.GetOverlayA().UpdateSelection();
                if (_behBehavior.GetOverlayC() != null)
                    _behBehavior.GetOverlayC().UpdateTarget();
                if (_behBehavior.GetOverlayD() != null)
                    _behBehavior.GetOverlayD().UpdateTarget();
                if (_behBehavior.GetItemGlyph() != null)
                    _behBehavior.GetItemGlyph().RefreshPaneState();
                // The old element is repainted only when the element itself changed; a part change
                // on the same element repaints just that element.
                if (lastHoverItem != null && !object.ReferenceEquals(curHoverItem, lastHoverItem))
                    _behBehavior.InvalidateOwner(lastHoverItem);
                if (curHoverItem != null)
                    _behBehavior.InvalidateOwner(curHoverItem);
            }

            // Status is pushed on every call, including null when nothing is hovered.
            _behBehavior.SetGroupNameChanged(status);
            // May be null when no element or part was found.
            return cursor;
        }
        #endregion
    }
}
