/*
 * Base of the view tree: each view represents one text element, holds ordered children with
 * back-links to their parent, and lazily derives its absolute origin and container size. Those
 * derived values are cached against the view manager's layout generation but recomputed on every
 * read while layout runs. A view's position relative to its parent is given by a function, so that
 * an inline's origin can be settled after its line fragment exists. Hit-testing and line queries
 * forward to Content when Content is another view. Painting skips elements that are not visible
 * and otherwise recurses into children.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System;
using FennoRa.RichTextBox.Documents;

namespace FennoRa.RichTextBox
{
	/// <summary>
	/// Encapsulates the layout of a group of text inlines.
	/// </summary>
	public abstract class C1TextElementView
	{
		private List<C1TextElementView> _children = new List<C1TextElementView>();

		private Point _origin;
		/// <summary>
		/// Generation stamps saying which layout pass the cached origin and container size belong
		/// to.
		/// </summary>
		private uint _originGeneration;
		private Size _containerSize;
		private uint _containerSizeGeneration;

		/// <summary>
		/// Only one previous function is kept, so UndoRelativeOrigin restores a single step.
		/// </summary>
		private Func<Point> _oldDeferredRelativeOrigin;
		private Func<Point> _deferredRelativeOrigin;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="viewManager">The <see cref="C1RichTextViewManager"/> managing the view.</param>
		/// <param name="element">The <see cref="C1TextElement"/> being represented by the view.</param>
		protected C1TextElementView(C1RichTextViewManager viewManager, C1TextElement element)
		{
			ViewManager = viewManager;
			Element = element;
			Content = this;
			_deferredRelativeOrigin = _oldDeferredRelativeOrigin = () => new Point();
		}

		/// <summary>
		/// Gets the <see cref="C1RichTextViewManager"/> managing the view.
		/// </summary>
		public C1RichTextViewManager ViewManager { get; private set; }

		/// <summary>
		/// Gets the <see cref="C1TextElement"/> being represented by the view.
		/// </summary>
		public C1TextElement Element { get; private set; }

		/// <summary>
		/// Gets the parent <see cref="C1TextElementView"/>.
		/// </summary>
		public C1TextElementView Parent { get; private set; }

		/// <summary>
		/// Gets the position relative to the <see cref="Parent"/>.
		/// </summary>
		public Point RelativeOrigin { get { return DeferredRelativeOrigin(); } }

		internal Func<Point> DeferredRelativeOrigin
		{
			get
			{
				return _deferredRelativeOrigin;
			}
			set
			{
				// Each assignment remembers the replaced function for UndoRelativeOrigin.
				_oldDeferredRelativeOrigin = _deferredRelativeOrigin;
				_deferredRelativeOrigin = value;
			}
		}

		/// <summary>
		/// Gets the explicit or computed absolute position within the content view.
		/// </summary>
		public Point Origin
		{
			get
			{
				// Recomputes by walking up the parent chain and summing relative origins, e.g. a
				// parent at (10, 50) and a relative origin of (5, 3) give (15, 53).
				if (ViewManager.InLayout || ViewManager.LayoutGeneration != _originGeneration)
				{
					if (Parent != null)
					{
						var po = Parent.Origin;
						var ro = RelativeOrigin;
						_origin = new Point(ro.X + po.X, ro.Y + po.Y);
					}
					else
						_origin = RelativeOrigin;
					_originGeneration = ViewManager.LayoutGeneration;
				}
				return _origin;
			}
		}

		/// <summary>
		/// Gets the size of the rectangle defined by this view.
		/// </summary>
		public Size DesiredSize { get; protected set; }

		/// <summary>
		/// Gets the content view.
		/// </summary>
		public C1TextElementView Content { get; protected set; }

		/// <summary>
		/// Gets the read-only collection of child elements.
		/// </summary>
		public IEnumerable<C1TextElementView> Children { get { return _children; } }

		internal virtual double LineFragmentHeight { get { return DesiredSize.Height; } }

		internal virtual double MinimumWidth { get { return 0.0d; } }

		internal virtual double PreferredWidth { get { return 0.0d; } }

		internal virtual C1TextPointer GetPositionFromPoint(Point point)
		{
			// Content == this means there is nothing to forward to, and these fallbacks answer for
			// the element as a whole.
			return Content == this ? Element.ContentStart : Content.GetPositionFromPoint(point);
		}

		internal virtual C1TextElement GetElementFromPoint(Point point)
		{
			return Content == this ? Element : Content.GetElementFromPoint(point);
		}

		internal virtual System.Windows.Rect GetRectFromPosition(C1TextPointer position)
		{
			return Content == this ? new Rect(Origin, Origin) : Content.GetRectFromPosition(position);
		}

		internal virtual C1TextPointer GetPositionInNextLine(LogicalDirection dir, C1TextPointer position, float xCoord)
		{
			return Content == this ? position : Content.GetPositionInNextLine(dir, position, xCoord);
		}

		internal virtual C1Line GetLine(C1TextPointer position)
		{
			return Content == this ? null : Content.GetLine(position);
		}

		internal virtual void Layout(LayoutContext context) { }

		internal virtual C1TextPointer LayoutInline(C1Line line, C1TextPointer position, LayoutContext context)
		{
			// A collapsed element is laid out at (0,0) and skipped by returning the position one
			// past its end.
			if (Element.IsCollapsed)
			{
				DeferredRelativeOrigin = () => new Point();
				Layout(context);
				return Element.ContentEnd.GetPositionAtOffset(1);
			}

			if (position == Element.ContentStart)
			{
				var block = Element as FennoRa.RichTextBox.Documents.C1Block;
				// A block must start its own line: if the line already holds fragments, it forces
				// a break and returns the position unconsumed.
				if (line.Fragments.Count() > 0 && block != null)
				{
					line.ForceBreak = true;
					return position;
				}

				C1LineFragment fragment = null;
				// The closure reads the captured fragment variable. During Layout it is still
				// null, so the origin sits at the line's current end, and once the fragment is
				// assigned the origin follows the fragment's offsets.
				DeferredRelativeOrigin = () => fragment == null
					? new Point(line.Width, line.RelativeTop)
					: new Point(line.RelativeLeft + fragment.RelativeLeft, line.RelativeTop + fragment.RelativeTop);
				Layout(context);

				fragment = new C1LineFragment(this) { Width = DesiredSize.Width, StartOffset = 0, Length = Element.ContentEnd.Offset };
				line.Add(fragment);

				// Blocks end the line and may span presenters. A page break is forced by this
				// block's PageBreakBefore or the preceding sibling block's PageBreakAfter being
				// Always.
				line.CanSpanPresenters = line.ForceBreak = block != null;
				if (block != null)
				{
					var previousBlock = (block.PreviousSibling as FennoRa.RichTextBox.Documents.C1Block);
					line.ForcePageBreak = block.PageBreakBefore == PageBreak.Always || previousBlock != null && previousBlock.PageBreakAfter == PageBreak.Always;
				}
				else
					line.ForcePageBreak = false;
			}
			// The whole element is consumed as one unit, whichever position was passed in.
			return Element.ContentEnd.GetPositionAtOffset(1);
		}

		internal virtual Size GetChildAvailableSize(C1TextElementView child, double height)
		{
			return GetAvailableSize(height);
		}

		internal Size GetAvailableSize(double height)
		{
			return Parent == null ? ViewManager.GetAvailableSize(height) : Parent.GetChildAvailableSize(this, height);
		}

		internal virtual Size GetChildContainerSize(C1TextElementView child, double height)
		{
			// The child gets this view's container width but its own desired height.
			var containerSizeHeight = GetContainerSize(height);
			containerSizeHeight.Height = child.DesiredSize.Height;
			return containerSizeHeight;
		}

		internal Size GetContainerSize(double height)
		{
			if (ViewManager.InLayout || ViewManager.LayoutGeneration != _containerSizeGeneration)
			{
				if (Parent == null)
				{
					var available = ViewManager.GetAvailableSize(height);
					// At the root, a finite available width is widened to at least the desired
					// width, while an infinite one falls back to the desired width.
					_containerSize = new Size(available.Width < Double.PositiveInfinity ? Math.Max(available.Width, DesiredSize.Width) : DesiredSize.Width, DesiredSize.Height);
				}
				else
					_containerSize = Parent.GetChildContainerSize(this, height);

				_containerSizeGeneration = ViewManager.LayoutGeneration;
			}
			return _containerSize;
		}

		/// <summary>
		/// Returns a y coordinate: the bottom of this view when the range starts past its end,
		/// otherwise the value from the first child invalidated, or Origin.Y if no child is
		/// reached.
		/// </summary>
		internal virtual double InvalidateLayout(C1TextRange range)
		{
			if (Content != this)
				return Content.InvalidateLayout(range);

			if (range.Start >= Element.ContentEnd)
				return Origin.Y + DesiredSize.Height;

			var start = 0;

			if (range.Start > Element.ContentStart)
			{
				FennoRa.RichTextBox.Documents.C1TextElement element = range.Start.Element;
				if (element == Element)
				{
					// Here the range start's offset is used directly as the child index.
					start = range.Start.Offset;
				}
				else
				{
					// Walks up to the direct child of this element and uses its index.
					while (element.Parent != Element)
					{
						element = element.Parent;
					}
					start = element.Index;
				}
			}

			var dy = Origin.Y;
			// Children are visited in order until one starts after the range end.
			for (var index = start; index < _children.Count && _children[index].Element.ContentStart <= range.End; index++)
			{
				var y = _children[index].InvalidateLayout(range);
				if (index == start)
					dy = y;
			}
			return dy;
		}

		internal void UndoRelativeOrigin()
		{
			// Rolls back the last DeferredRelativeOrigin assignment.
			_deferredRelativeOrigin = _oldDeferredRelativeOrigin;
		}

		internal void Paint(C1PaintingContext context)
		{
			// A non-visible element paints nothing, including its children.
			if (Element.Visibility == C1Visibility.Visible)
				PaintOverride(context);
		}

		internal virtual void PaintOverride(C1PaintingContext context)
		{
			foreach (C1TextElementView child in Children)
				child.Paint(context);
		}

		internal void PaintInline(C1PaintingContext context, C1Line line, int start)
		{
			if (Element.Visibility == C1Visibility.Visible)
				PaintInlineOverride(context, line, start);
		}

		/// <summary>
		/// The default ignores the line and start and paints the view as a block.
		/// </summary>
		internal virtual void PaintInlineOverride(C1PaintingContext context, C1Line line, int start)
		{
			Paint(context);
		}

		internal void AddInternalChild(C1TextElementView child)
		{
			_children.Add(child);
			child.Parent = this;
		}

		internal void InsertChild(int index, C1TextElementView child)
		{
			_children.Insert(index, child);
			child.Parent = this;
		}

		/// <summary>
		/// Removes a child from the collection.
		/// </summary>
		/// <param name="child">The child to remove.</param>
		internal void RemoveChild(C1TextElementView child)
		{
			child.Parent = null;
			_children.Remove(child);
		}

		/// <summary>
		/// Removes a child from the collection.
		/// </summary>
		/// <param name="index">The index of the child to remove.</param>
		internal void RemoveChildAt(int index)
		{
			_children[index].Parent = null;
			_children.RemoveAt(index);
		}

		/// <summary>
		/// Clears the collection of child elements.
		/// </summary>
		internal void ClearChildren()
		{
			foreach (var child in _children)
				child.Parent = null;
			_children.Clear();
		}

		/// <summary>
		/// Finds the direct child of <see cref="Element"/> containing <c>descendant</c>.
		/// </summary>
		/// <param name="descendant">Actually descendant.</param>
		/// <returns>The matching view.</returns>
		internal C1TextElementView FindChildView(FennoRa.RichTextBox.Documents.C1TextElement descendant)
		{
			// Climbs the descendant's ancestors until one is a direct child of this element; if
			// none is, null is passed to GetView.
			var child = descendant;
			while (child != null && child.Parent != Element)
				child = child.Parent;
			return ViewManager.GetView(child);
		}
	}
}
