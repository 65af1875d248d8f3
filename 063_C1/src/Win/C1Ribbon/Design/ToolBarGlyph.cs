/*
 * Highlights the toolbar that holds the designer's current group by drawing the selection image
 * over its label bounds. It uses the same two steps as the toggle group glyph: UpdateSelection
 * stores a pending toolbar and calls MarkActivity on a change, and ApplySelection commits it and
 * invalidates the old and new areas. Nothing is painted while the adorner is dirty or when the
 * bounds fall outside the clip.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using System.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using C1.Win.C1Ribbon.Design;

namespace C1.Win.C1Ribbon.Design
{
	internal class ToolBarGlyph : Glyph
	{
		private RibbonDesignContext designer;
		private RibbonToolBar pendingToolBar;
		private RibbonToolBar currentToolBar;
		private Rectangle glyphBounds = Rectangle.Empty;

		public ToolBarGlyph(RibbonDesignContext context)
			: base(null)
		{
			designer = context;
			designer.SetOverlayA(this);
		}

		internal RibbonToolBar GetCurrentToolBar()
		{
			return currentToolBar;
		}

		public override Rectangle Bounds
		{
			get
			{
				return glyphBounds;
			}
		}

		internal void UpdateSelection()
		{
			RibbonElement tempElement = null;
			// The toolbar is searched for at most two levels up: the current group's parent, then
			// its grandparent. For example, if the parent is a toggle group whose parent is a
			// toolbar, that toolbar is chosen. A toolbar three levels up is not found, and the
			// result is null.
			if (designer.GetCurrentGroup() != null && designer.GetPendingState() == RibbonElementKind.None)
			{
				tempElement = designer.GetCurrentGroup().GetParent();
				if (tempElement != null && !(tempElement is RibbonToolBar))
				{
					tempElement = tempElement.GetParent();
					if (!(tempElement is RibbonToolBar))
					{
						tempElement = null;
					}
				}
			}
			if (!object.ReferenceEquals(tempElement, pendingToolBar))
			{
				pendingToolBar = tempElement as RibbonToolBar;
				designer.MarkActivity();
			}
		}

		internal void ApplySelection()
		{
			if (!object.ReferenceEquals(pendingToolBar, currentToolBar))
			{
				RibbonToolBar oldtoolBar = currentToolBar;
				currentToolBar = pendingToolBar;

				if (oldtoolBar != null)
				{
					designer.InvalidateRectangle(glyphBounds);
				}
				if (currentToolBar == null)
				{
					glyphBounds = System.Drawing.Rectangle.Empty;
					return;
				}

				glyphBounds = designer.GetLabelGlyphBounds(currentToolBar, true);
				designer.InvalidateRectangle(glyphBounds);
			}
		}

		public override void Paint(PaintEventArgs args)
		{
			if (!designer.IsAdornerDirty())
			{
				Rectangle bounds = glyphBounds;

				if (currentToolBar != null && 
					bounds.IntersectsWith(args.ClipRectangle)
				)
				{
					args.Graphics.DrawImage(C1.Win.C1Ribbon.RibbonCursors.SelectionGlyph, bounds);
				}
			}
		}

		public override Cursor GetHitTest(Point p)
		{
			return null;
		}
	}
}
