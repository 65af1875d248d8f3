/*
 * Highlights the toggle group that holds the designer's current group by drawing the selection
 * image over its label area. Selection happens in two steps. UpdateSelection records a pending
 * group and calls MarkActivity when it changes. ApplySelection later commits it and invalidates
 * the old and new bounds so both repaint. Nothing is painted while the adorner is dirty.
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
	internal class ToggleGroupGlyph : Glyph
	{
		private RibbonDesignContext designer;
		private RibbonToggleGroup pendingGroup;
		private RibbonToggleGroup currentGroup;
		private Rectangle glyphBounds = Rectangle.Empty;

		public ToggleGroupGlyph(RibbonDesignContext context)
			: base(null)
		{
			designer = context;
			designer.SetOverlayB(this);
		}

		internal RibbonToggleGroup GetCurrentGroup()
		{
			return currentGroup;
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
			RibbonToggleGroup toggleGroup = null;
			// A toggle group is chosen only when there is a current group, its direct parent is a
			// toggle group, and no pending state is set. Otherwise the pending group becomes null.
			if (designer.GetCurrentGroup() != null && designer.GetPendingState() == RibbonElementKind.None)
			{
				toggleGroup = designer.GetCurrentGroup().GetParent() as RibbonToggleGroup;
			}
			if (!object.ReferenceEquals(toggleGroup, pendingGroup))
			{
				pendingGroup = toggleGroup;
				designer.MarkActivity();
			}
		}

		internal void ApplySelection()
		{
			if (!object.ReferenceEquals(pendingGroup, currentGroup))
			{
				RibbonToggleGroup oldgroup = currentGroup;
				currentGroup = pendingGroup;

				// Invalidates the old bounds before they are replaced, so the previous highlight
				// is erased.
				if (oldgroup != null)
				{
					designer.InvalidateRectangle(glyphBounds);
				}
				if (currentGroup == null)
				{
					glyphBounds = System.Drawing.Rectangle.Empty;
					return;
				}

				glyphBounds = designer.GetLabelGlyphBounds(currentGroup, true);
				designer.InvalidateRectangle(glyphBounds);
			}
		}

		public override void Paint(PaintEventArgs args)
		{
			if (!designer.IsAdornerDirty())
			{
				Rectangle bounds = glyphBounds;

				if (currentGroup != null &&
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
