using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// Replacements for FlowReadOnlyModel. We have different ones for different
    /// advantages (runs are simple to compute layout for, for example), they all
    /// pretty much have the same interface, and can be nested.
    /// </summary>
    public abstract class C1TextElementView
    {
        Point _origin;
        uint _originGeneration;
        Size _containerSize;
        uint _containerSizeGeneration;
        Func<Point> _oldDeferredRelativeOrigin;
        Func<Point> _deferredRelativeOrigin;

        // Children live within their parent's box. This property defines
        // the upper left corner of appearance. A massive hack that promotes
        // horrible coding. "Updated" upon layout happens by creating a new
        // delegate returning the new, and very same constant value.
        internal Func<Point> DeferredRelativeOrigin
        {
            get
            {
                return _deferredRelativeOrigin;
            }
            set
            {
                // The previous delegate is kept so UndoRelativeOrigin can bring it back after a
                // trial layout.
                _oldDeferredRelativeOrigin = _deferredRelativeOrigin;
                _deferredRelativeOrigin = value;
            }
        }

        List<C1TextElementView> _children = new List<C1TextElementView>();

        protected C1TextElementView(C1RichTextViewManager viewManager, C1TextElement element)
        {
            ViewManager = viewManager;
            Element = element;
            Content = this;
            // Both delegates start at (0,0), so an origin read before any layout never fails.
            _deferredRelativeOrigin = _oldDeferredRelativeOrigin =
                () => new Point();
        }

        public C1RichTextViewManager ViewManager { get; private set; }
        // Cut down on memory footprint by using the data model object instead
        // of replicated attributes.
        public C1TextElement Element { get; private set; }
        // Views are in a tree; this is the parent of the current view.
        public C1TextElementView Parent { get; private set; }
        // Location of this element within its parent
        public Point RelativeOrigin { get { return DeferredRelativeOrigin(); } }
        // Node location as computed by the parent element. This depends on all the
        // various other constant points changing. Do not try to edit children's boxes.
        public Point Origin
        {
            get
            {
                // During layout the origin is always recomputed, since parents may move; outside
                // layout it is cached once per generation.
                if (ViewManager.InLayout || ViewManager.LayoutGeneration != _originGeneration)
                {
                    if (Parent != null)
                    {
                        // The position is absolute: the parent's origin plus this view's offset,
                        // resolved up the tree.
                        Point origin = Parent.Origin;
                        Point relative = RelativeOrigin;
                        _origin = new Point(relative.X + origin.X,
                                            relative.Y + origin.Y);
                    }
                    else
                        _origin = RelativeOrigin;
                    _originGeneration = ViewManager.LayoutGeneration;
                }
                return _origin;
            }
        }
        // The size needed for this view in its container. This should be the size
        // of the contained text, plus any box overhead, or simply the size of
        // the container itself if the view is to occupy as much space as possible.
        public Size DesiredSize { get; protected set; }
        // When multiple views represent the same object, there is a primary object to
        // whom event forwarding should go, and various other utility operations
        // considered thus.
        public C1TextElementView Content { get; protected set; }
        public IEnumerable<C1TextElementView> Children { get { return _children; } }

        // The height of a full-size line containing this text element
        internal virtual double LineFragmentHeight { get { return DesiredSize.Height; } }
        // Minimum width of container for enough space to display this element
        internal virtual double MinimumWidth { get { return 0; } }
        // The preferred width of a container of this element is the width of
        // the text content if available
        internal virtual double PreferredWidth { get { return 0; }}

        // Return the finest-grained text container holding the specified position
        internal virtual C1TextPointer GetPositionFromPoint(Point point)
        {
            // Content equal to this marks a leaf view; otherwise queries go to the primary content
            // view.
            if (Content == this)
                return Element.ContentStart;
            return Content.GetPositionFromPoint(point);
        }

        // Compute the formatting element enclosing the press element
        internal virtual C1TextElement GetElementFromPoint(Point point)
        {
            if (Content == this)
                return Element;
            return Content.GetElementFromPoint(point);
        }

        // Return a rectangle representing the screen location of the text
        // position specified (a zero-width rectangle, only using X and Y)
        internal virtual Rect GetRectFromPosition(C1TextPointer position)
        {
            if (Content == this)
                return new Rect(Origin, Origin);
            return Content.GetRectFromPosition(position);
        }

        // Get a new text position in the line below the specified point
        internal virtual C1TextPointer GetPositionInNextLine(LogicalDirection dir, C1TextPointer position, float xCoord)
        {
            if (Content == this)
                return position;
            return Content.GetPositionInNextLine(dir, position, xCoord);
        }

        // Find the line containing the specified text position
        internal virtual C1Line GetLine(C1TextPointer position)
        {
            if (Content == this)
                return null;
            return Content.GetLine(position);
        }

        // Entry point for layout. The point of layout is the width of a container and
        // child elements must fit neatly in that space, wrapping or resizing (or both)
        // when necessary.
        internal virtual void Layout(LayoutContext context)
        {
        }

        // An entry point for inline layout, as opposed to the "floating" layout
        // at the beginning of this file
        internal virtual C1TextPointer LayoutInline(C1Line line, C1TextPointer position, LayoutContext context)
        {
            // Collapsed renders as a zero-size line
            if (Element.IsCollapsed)
            {
                // A collapsed element sits at (0,0) and adds no fragment to the line.
                DeferredRelativeOrigin = () => new Point();
                Layout(context);
                // Offset 1 past ContentEnd steps just past this element's closing position.
                return Element.ContentEnd.GetPositionAtOffset(1);
            }
            
            // I don't understand why this occurs - but it causes a runaway lines
            // bug and so I'm resolving it.
            if (position == Element.ContentStart)
            {
                C1Block block = Element as C1Block;

                // If we append another show-on-a-new-line element, just wrap
                if (line.Fragments.Count() > 0 && block != null)
                {
                    line.ForceBreak = true;
                    return position;
                }

                // Create a line fragment to measure our line space
                C1LineFragment thisLine = null;
                // Until the fragment exists the origin falls back to the end of the line; once
                // added it follows the fragment's final place in the line.
                DeferredRelativeOrigin = () => thisLine == null ? new Point(line.Width, line.RelativeTop) :
                    new Point(line.RelativeLeft + thisLine.RelativeLeft, line.RelativeTop + thisLine.RelativeTop);
                // Layout must run before the fragment is made, because the fragment width comes
                // from DesiredSize.
                Layout(context);
                thisLine = new C1LineFragment(this)
                        { Width = DesiredSize.Width, StartOffset = 0, Length = Element.ContentEnd.Offset};

                line.Add(thisLine);

                // Blocks always new-line, but inlines default to not new-lining.
                line.CanSpanPresenters = line.ForceBreak =
                    block != null;

                if (block != null)
                {
                    // When several blocks are adjacent, PageBreaks cannot be cleanly separated
                    // so, we need to look at the preceding block, as well
                    C1Block nextBlock = block.PreviousSibling as C1Block;
                    // A page break is forced either before this block or after the block just
                    // before it.
                    line.ForcePageBreak =
                        block.PageBreakBefore == PageBreak.Always ||
                        (nextBlock != null && nextBlock.PageBreakAfter == PageBreak.Always);
                }
                else
                    line.ForcePageBreak = false;
            }
            return Element.ContentEnd.GetPositionAtOffset(1);
        }

        // Get the available size that this view has to compute its layout
        internal virtual Size GetChildAvailableSize(C1TextElementView child, double height)
        {
            return GetAvailableSize(height);
        }

        internal Size GetAvailableSize(double height)
        {
            if (Parent != null)
                return Parent.GetChildAvailableSize(this, height);
            return ViewManager.GetAvailableSize(height);
        }

        // Get the total size of this BoxView as it relates to its containment.
        internal virtual Size GetChildContainerSize(C1TextElementView child, double height)
        {
            Size size = GetContainerSize(height);
            // The container width is inherited but the height always equals the child's own
            // desired height.
            size.Height = child.DesiredSize.Height;
            return size;
        }

        internal Size GetContainerSize(double height)
        {
            // Like Origin, this is recomputed throughout layout and cached once per generation
            // otherwise.
            if (ViewManager.InLayout || ViewManager.LayoutGeneration != _containerSizeGeneration)
            {
                if (Parent == null)
                {
                    Size size = ViewManager.GetAvailableSize(height);
                    // At the root an unbounded width falls back to the desired width; a finite
                    // width is never narrower than the desired width.
                    _containerSize = new Size(size.Width < double.PositiveInfinity ? Math.Max(size.Width, DesiredSize.Width) : DesiredSize.Width, DesiredSize.Height);
                }
                else
                    _containerSize = Parent.GetChildContainerSize(this, height);
                _containerSizeGeneration = ViewManager.LayoutGeneration;
            }
            return _containerSize;
        }

        // A way to invalidate a range going forward. This returns the new bottom Y position
        // of the first invalid view. Used to set the top Y position of the following view,
        // if any.
        internal virtual double InvalidateLayout(C1TextRange range)
        {
            // Views that wrap other content pass invalidation to their primary content view.
            if (Content != this)
                return Content.InvalidateLayout(range);

            // A range starting after this element leaves it intact, so its bottom edge is returned
            // as is.
            if (range.Start >= Element.ContentEnd)
            {
                Point origin = Origin;
                return origin.Y + DesiredSize.Height;
            }

            int index = 0;

            // When the range starts inside a descendant, invalidation starts from the direct child
            // that holds it.
            if (range.Start > Element.ContentStart)
            {
                C1TextElement element = range.Start.Element;
                // Narrow down to the direct child from the query element
                if (element == Element)
                    index = range.Start.Offset;
                else
                {
                    // Climbs until the parent is this element; it assumes the start lies inside
                    // this element.
                    while (element.Parent != Element)
                        element = element.Parent;
                    index = element.Index;
                }
            }

            double previousY = Origin.Y;
            // Children are visited in order until one starts after the range end.
            for (int i = index; i < _children.Count && _children[i].Element.ContentStart <= range.End; i++)
            {
                double newY = _children[i].InvalidateLayout(range);
                // The top Y position of the first invalid view is its parents top Y position
                if (i == index) previousY = newY;
            }
            return previousY;
        }

        internal void UndoRelativeOrigin()
        {
            _deferredRelativeOrigin = _oldDeferredRelativeOrigin;
        }

        // Container ("block") paint method
        internal void Paint(C1PaintingContext context)
        {
            if (Element.Visibility == C1Visibility.Visible)
                PaintOverride(context);
        }


        internal virtual void PaintOverride(C1PaintingContext context)
        {
            foreach (C1TextElementView view in Children)
                view.Paint(context);
        }

        // Entry point for various inline elements with text runs. Not used in
        // BoxViews and such views.
        internal void PaintInline(C1PaintingContext context, C1Line line, int start)
        {
            if (Element.Visibility == C1Visibility.Visible)
                PaintInlineOverride(context, line, start);
        }

        // Inline elements with text (not pure layout components, though they may also
        // present in the view hierarchy) override this for rendering content.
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

        internal void RemoveChild(C1TextElementView child)
        {
            // Parent is cleared on removal so a detached view no longer resolves its origin or
            // sizes through this tree.
            child.Parent = null;
            _children.Remove(child);
        }

        internal void RemoveChildAt(int index)
        {
            _children[index].Parent = null;
            _children.RemoveAt(index);
        }

        internal void ClearChildren()
        {
            foreach (C1TextElementView child in _children)
                child.Parent = null;
            _children.Clear();
        }

        /// <summary>
        /// Finds the child view that contains the child TextElement
        /// (bubbling upwards if necessary).
        /// </summary>
        /// <param name="descendant">The element that probably is a child of this view's element.</param>
        internal C1TextElementView FindChildView(C1TextElement descendant)
        {
            C1TextElement current = descendant;
            // Climbs to the ancestor that is a direct child of this element; a null result means
            // it is not a descendant.
            while (current != null && current.Parent != Element)
                current = current.Parent;
            return ViewManager.GetView(current);
        }
    }
}
