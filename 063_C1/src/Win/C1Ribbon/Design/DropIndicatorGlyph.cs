/*
 * Draws a drop-indicator image on the design surface to mark the left or right pane of a status
 * bar. The state has two stages: RefreshPaneState works out whether an indicator is wanted and on
 * which pane, and ApplyPaneState later copies that into the drawn state and invalidates the
 * affected areas. Paint uses only the drawn state, and the glyph registers itself with the context
 * when it is created.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using C1.Framework;
using C1.Win.C1Ribbon;


namespace C1.Win.C1Ribbon.Design
{
    internal class DropIndicatorGlyph : Glyph
    {
        private RibbonDesignContext m_EC;
        private Rectangle m_rectDragAvilable;
        /// <summary>
        /// The pending state set by RefreshPaneState; the two fields below hold the state last
        /// applied by ApplyPaneState, which is the state Paint draws.
        /// </summary>
        private bool m_DragAvilable;
        private bool m_DragAvilableRight;
        private bool m_DrawDragAvilable;
        private bool m_DrawDragAvilableRight;

        public DropIndicatorGlyph(RibbonDesignContext EC) : base(null)
        {
            m_EC = EC;
            // Registers with the context so the context can reach this glyph.
            m_EC.SetItemGlyph(this);
        }
        internal bool IsVisible()
        {
            return m_DrawDragAvilable;
        }

        internal bool IsRightPane()
        {
            return m_DrawDragAvilableRight;
        }

        public override Rectangle Bounds
        {
            get
            {
                return m_rectDragAvilable;
            }
        }

        internal void RefreshPaneState()
        {
            bool dragAv = false;
            bool dragAvR = false;
            // When the hovered element is the status bar itself, the pending element kind decides:
            // Label gives the left pane, Separator the right, and any other kind gives no
            // indicator.
            if (m_EC.GetCurrentGroup() is C1StatusBar)
            {
                if (m_EC.GetPendingState() == RibbonElementKind.Label)
                {
                    dragAv = true;
                    dragAvR = false;
                }
                else if (m_EC.GetPendingState() == RibbonElementKind.Separator)
                {
                    dragAv = true;
                    dragAvR = true;
                }
            }
            else if (m_EC.GetCurrentGroup() != null)
            {
                RibbonElement parent = m_EC.GetCurrentGroup();
                RibbonElement gParent = parent.GetParent();
                // Walks up until parent is a direct child of the status bar; the pane that holds
                // that top-level item decides the side. With no status bar ancestor, no indicator
                // is wanted.
                while (gParent != null && !(gParent is C1StatusBar))
                {
                    parent = gParent;
                    gParent = parent.GetParent();
                }
                if (gParent != null)
                {
                    C1StatusBar status = (C1StatusBar)gParent;
                    if (status.LeftPaneItems.IndexOf((RibbonItem)parent) >= 0)
                    {
                        dragAv = true;
                        dragAvR = false;
                    }
                    else if (status.RightPaneItems.IndexOf((RibbonItem)parent) >= 0)
                    {
                        dragAv = true;
                        dragAvR = true;
                    }
                }
            }
            // MarkActivity is called only when the pending state actually changes, so repeated
            // calls for the same hover do nothing.
            if (dragAv != m_DragAvilable || dragAvR != m_DragAvilableRight)
            {
                m_DragAvilable = dragAv;
                m_DragAvilableRight = dragAvR;
                m_EC.MarkActivity();
            }
        }

        internal void ApplyPaneState()
        {
            if (m_DrawDragAvilable != m_DragAvilable || m_DrawDragAvilableRight != m_DragAvilableRight)
            {
                bool beforeDraw = m_DrawDragAvilable;
                m_DrawDragAvilable = m_DragAvilable;
                m_DrawDragAvilableRight = m_DragAvilableRight;
                // The old bounds are invalidated before they are replaced, so the previous image
                // gets erased.
                if (beforeDraw)
                {
                    m_EC.InvalidateRectangle(m_rectDragAvilable);
                }
                if (m_DrawDragAvilable == false)
                {
                    m_rectDragAvilable = Rectangle.Empty;
                }
                else
                {
                    m_rectDragAvilable = m_EC.GetStatusBarGlyphBounds(m_DrawDragAvilableRight, true);
                    m_EC.InvalidateRectangle(m_rectDragAvilable);
                }
            }
        }

        public override void Paint(PaintEventArgs pe)
        {
            // Nothing is painted while the context's adorner-dirty flag is set.
            if (m_EC.IsAdornerDirty() == false)
            {
                Rectangle rectDragAvilable = m_rectDragAvilable;
                if (m_DrawDragAvilable == true && rectDragAvilable.IntersectsWith(pe.ClipRectangle))
                {
                    pe.Graphics.DrawImage(RibbonCursors.DropIndicatorImage, rectDragAvilable);
                }
            }
        }

        /// <summary>
        /// Returning null means this glyph never reports a hit or supplies a cursor.
        /// </summary>
        public override Cursor GetHitTest(Point p)
        {
            return null;
        }
    }
}
