/*
 * Maps a rich-text document onto a tree of element views and lays that tree out across a chain of
 * presenter pages. Text changes from the document and change events from a style override or
 * painter lower two validity marks (a document position and a height). They also queue ranges for
 * re-layout. Queries such as hit tests or caret rectangles call AssertLayout, which reruns Layout
 * only when the asked-for position or height is past those marks. Layout fixes each presenter's
 * page height, and PresenterLayoutUpdated adds or removes pages until their heights cover the
 * content's desired height.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    public sealed class C1RichTextViewManager : IDisposable
    {
        /// <summary>
        /// Factories keyed by exact element type. CreateView walks an element's base types to find
        /// the nearest registered one.
        /// </summary>
        private Dictionary<Type, Func<C1TextElement, C1TextElementView>> _viewTypes;
        /// <summary>
        /// One view per live element. SynchronizeViewTree keeps this in step with the document, and
        /// GetView returns null for elements not in it.
        /// </summary>
        private Dictionary<C1TextElement, C1TextElementView> _views = new Dictionary<C1TextElement, C1TextElementView>();
        private ObservableCollection<C1RichTextPresenterSource> _presenters = new ObservableCollection<C1RichTextPresenterSource>();
        private C1Document _document;
        /// <summary>
        /// Layout is valid only up to this position. Null means nothing is valid, which forces the
        /// next AssertLayout(position) to run Layout.
        /// </summary>
        private C1TextPointer _maxValidPosition;
        private IStyleOverride _styleOverride;
        private IRichTextPainter _painter;

        internal bool InLayout;
        /// <summary>
        /// Layout is valid for y values up to this height. Invalidation only lowers it, and
        /// ValidateLayout only raises it.
        /// </summary>
        private double _maxValidHeight = Double.PositiveInfinity;
        /// <summary>
        /// Ranges whose views still need to be told to re-layout. They are flushed by
        /// ApplyDeferredInvalidateLayout.
        /// </summary>
        private RangeList<C1TextRange, C1TextPointer> _deferredInvalidateLayout = new RangeList<C1TextRange, C1TextPointer>((s, e) => new C1TextRange(s, e), r => r.Start, r => r.End);
        /// <summary>
        /// Incremented after every Layout pass, so a changed value shows that a new layout has run.
        /// </summary>
        internal uint LayoutGeneration = 1;

        public C1RichTextViewManager()
        {
            InitializeViewTypes();
            // Starts with one presenter at index 0; PresenterLayoutUpdated adds more when the
            // content outgrows it.
            _presenters.Add(new C1RichTextPresenterSource(this, 0));
            this.TabSize = 4;
        }
                
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            if (_document != null)
            {
                _document.TextChanging -= DocumentTextChanging;
                _document.PreviewTextChanged -= DocumentTextChanged;
            }
            foreach (C1RichTextPresenterSource presenter in _presenters)
            {
                presenter.Dispose();
            }
            this._views.Clear();
            this.StyleOverride = null;
            this.Painter = null;
        }

        public C1Document Document
        {
            get { return this._document; }
            // The value must be non-null, because its ContentRange is read right away. The view
            // tree is rebuilt from scratch: all views, queued ranges and the valid position are
            // discarded first.
            set
            {
                if (this._document != null)
                {
                    this._document.TextChanging -= DocumentTextChanging;
                    this._document.PreviewTextChanged -= DocumentTextChanged;
                }

                this._document = value;
                this._maxValidPosition = null;
                this._deferredInvalidateLayout.Clear();
                this._views.Clear();

                // The root view is created directly because SynchronizeViewTree expects the parent
                // view of the range start to exist already.
                CreateView(_document);
                SynchronizeViewTree(_document.ContentRange, Enumerable.Empty<C1TextElement>());

                this._document.TextChanging += DocumentTextChanging;
                this._document.PreviewTextChanged += DocumentTextChanged;
            }
        }

        public int TabSize { get; set; }

        public ReadOnlyObservableCollection<C1RichTextPresenterSource> Presenters
        {
            // Returns a new read-only wrapper on each call; it still reflects later additions and
            // removals.
            get { return new ReadOnlyObservableCollection<C1RichTextPresenterSource>(this._presenters); }
        }

        public object PresenterInfo { get; set; }

        internal bool SinglePresenter
        {
            get { return _presenters.Count == 1; }
        }

        public IRichTextPainter Painter
        {
            get { return this._painter; }
            set
            {
                if (this._painter != null)
                    this._painter.PainterChanged -= PainterChanged;
                _painter = value;
                if (this._painter != null)
                    this._painter.PainterChanged += PainterChanged;
            }
        }

        private void PainterChanged(object sender, RichTextPainterChangeEventArgs e)
        {
            // A painter change invalidates the affected range just as an edit would.
            this.InvalidateLayout(e.Range);
        }

        public IStyleOverride StyleOverride
        {
            get { return this._styleOverride; }
            set
            {
                if (this._styleOverride != null)
                    this._styleOverride.StylesChanged -= StyleOverrideChanged;
                _styleOverride = value;
                if (this._styleOverride != null)
                    this._styleOverride.StylesChanged += StyleOverrideChanged;
            }
        }

        private void StyleOverrideChanged(object sender, StyleOverrideChangeEventArgs e)
        {
            this.InvalidateLayout(e.Range);
        }

        internal Dictionary<C1TextElement, C1TextElementView> Views
        {
            get {  return this._views; }
        }

        public C1TextPointer GetPositionFromPoint(Point point)
        {
            AssertLayout(point.Y);
            return GetView(this._document).GetPositionFromPoint(point);
        }

        public C1TextElement GetElementFromPoint(Point point)
        {
            AssertLayout(point.Y);
            return GetView(this._document).GetElementFromPoint(point);
        }

        public Rect GetRectFromPosition(C1TextPointer position)
        {
            // Collapsed elements have no layout, so the position climbs out to just before each
            // collapsed ancestor until a laid-out element or the root is reached.
            while (position.Element.IsCollapsed && !position.Element.IsRoot)
                position = position.Element.ContentStart.GetPositionAtOffset(-1);
            AssertLayout(position);
            return GetView(this._document).GetRectFromPosition(position);
        }

        public C1Line GetLine(C1TextPointer position)
        {
            AssertLayout(position);
            return GetView(Document).GetLine(position);
        }
        
        internal C1TextPointer GetPositionInNextLine(LogicalDirection dir, C1TextPointer position, float xCoord)
        {
            var rect = GetRectFromPosition(position);
            // Layout must reach one line height below the current line so that the next line
            // exists. For example, a rect with bottom 40 and height 20 requires valid layout to y
            // = 60.
            AssertLayout(rect.Bottom + rect.Height);
            return GetView(Document).GetPositionInNextLine(dir, position, xCoord);
        }

        public Point GetRelativePointFromPoint(UIElement root, Point point)
        {
            AssertLayout(point.Y);
            int i = 0;
            // Converts a document y into a presenter-local y by subtracting floored page heights.
            // The last presenter takes any remainder. For example, pages of 100 and 100 with y =
            // 130 give presenter 1 and y = 30.
            while (i < this._presenters.Count - 1 && point.Y >= Math.Floor(this._presenters[i].AvailableSize.Height))
            {
                point.Y -= Math.Floor(this._presenters[i].AvailableSize.Height);
                i++;
            }
            try
            {
                if (i < this._presenters.Count)
                    return this._presenters[i].Instance.TransformToVisual(root).Transform(point);
            }
            catch (Exception) { }
            return point;
        }

        public Point GetPointFromRelativePoint(UIElement root, Point point)
        {
            return GetPoint(root, el =>
            {
                if (root == el)
                    return point;
                try
                {
                    return root.TransformToVisual(el).Transform(point);
                }
                catch (ArgumentException) { }
                // An unreachable element gets an infinitely distant point, so it never wins the
                // nearest-presenter search in GetPoint.
                return new Point(Double.PositiveInfinity, Double.PositiveInfinity);
            });
        }

        private Point GetPoint(UIElement root, Func<UIElement, Point> pointRelativeTo)
        {
            // Hit-tests at the point in top-level coordinates and climbs the visual tree to the
            // enclosing presenter, if any.
            var element = root.HitTestProjectionWorkaround(pointRelativeTo(root.GetTopMostParent())).FirstOrDefault() as FrameworkElement;
            while (element != null && !(element is C1RichTextPresenter))
                element = VisualTreeHelper.GetParent(element) as FrameworkElement;
            var presenter = element as C1RichTextPresenter;
            if (presenter == null) // look for the most appropriate presenter by distance
            {
                // Distance from a coordinate to the interval [0, length], and zero inside it. For
                // example, -5 gives 5, 120 with length 100 gives 20, and 50 gives 0. Summing x and
                // y gives a Manhattan distance to the presenter's box.
                Func<double, double, double> getAbsoluteDistance = (value, length) => value < 0 ? -value : Math.Max(value - length, 0);
                double minDistance = Double.PositiveInfinity;
                foreach (C1RichTextPresenterSource src in this._presenters)
                {
                    if (src.Instance != null)
                    {
                        var p = pointRelativeTo(src.Instance);
                        var distance = getAbsoluteDistance(p.X, src.Instance.ActualWidth) + getAbsoluteDistance(p.Y, src.Instance.ActualHeight);
                        if (distance < minDistance)
                        {
                            minDistance = distance;
                            presenter = src.Instance;
                        }
                    }
                }
            }
            if (presenter != null)
            {
                var result = pointRelativeTo(presenter); // convert point to presenter-relative
                // Presenter-local y plus the presenter's Top (set in Paint) yields a y in
                // whole-document coordinates.
                result.Y += presenter.Source.Top; // apply presenter top shift
                return result;
            }
            // Returns the origin when no presenter has an instance.
            return new Point();
        }

        internal C1RichTextPresenterSource GetPresenterAtHeight(double height)
        {
            // Chooses the first page whose bottom lies below the height; heights beyond every page
            // fall to the last presenter.
            return _presenters.FirstOrDefault(p => height < p.Top + p.AvailableSize.Height) ?? _presenters.Last();
        }

        internal int MostVisiblePresenterIndex
        {
            get
            {
                double maxVisibileArea = 0;
                var presenterIndex = -1;
                for (int i = 0; i < _presenters.Count; i++)
                {
                    var presenter = _presenters[i].Instance;
                    if (presenter != null)
                    {
                        double area;
                        Rect rect = presenter.Clip;
                        // Visibility is judged by clip area. The result is -1 when no presenter
                        // has an instance or a positive clip area.
                        area = rect.Width * presenter.Clip.Height;
                        if (area > maxVisibileArea)
                        {
                            maxVisibileArea = area;
                            presenterIndex = i;
                        }
                    }
                }
                return presenterIndex;
            }
        }

		private void DocumentTextChanging(object sender, C1TextChangedEventArgs e)
        {
            // Runs before the document changes: the root view invalidates the affected range and
            // returns the height from which layout is stale. Queued ranges are flushed as well.
            InvalidateUpToHeight(GetView(Document).InvalidateLayout(e.Range));
            ApplyDeferredInvalidateLayout();
        }
		
        private void DocumentTextChanged(object sender, C1TextChangedEventArgs e)
        {
            // Runs after the change: it creates or reattaches views for the new content, drops
            // views of removed elements, and marks layout invalid from the range start onward.
            SynchronizeViewTree(e.Range, e.OldElements);
            this.InvalidateUpToPosition(e.Range.Start);
            InvalidatePresenters();
        }

        private void AssertLayout(C1TextPointer position)
        {
            // Queued ranges are flushed into the view tree before the position check, so that any
            // layout this call triggers sees every pending invalidation.
            ApplyDeferredInvalidateLayout();
            if (!ValidLayout(position))
                Layout();
        }

        private void AssertLayout(double y)
        {
            if (!ValidLayout(y))
                Layout();
        }

        internal void InvalidateLayout(C1TextRange range)
        {
            // The position mark is lowered at once; the view-level invalidation waits in the queue
            // until the next flush.
            InvalidateUpToPosition(range.Start);
            this._deferredInvalidateLayout.Add(range);
            InvalidatePresenters();
        }

        private void ApplyDeferredInvalidateLayout()
        {
            foreach (var range in this._deferredInvalidateLayout)
            {
                // Each root-view invalidation returns a height, and the lowest one becomes the new
                // valid height.
                InvalidateUpToHeight(GetView(Document).InvalidateLayout(range));
            }
            this._deferredInvalidateLayout.Clear();
        }

        internal void ValidateLayout(C1TextPointer position, double height)
        {
            // Layout passes ContentEnd with infinity here, which marks the whole document valid.
            this._maxValidHeight = Math.Max(this._maxValidHeight, height);
            if (this._maxValidPosition == null || position > _maxValidPosition)
                this._maxValidPosition = position;
        }

        private void InvalidateUpToPosition(C1TextPointer position)
        {
            // A change at the very start invalidates everything. Any other position only ever
            // lowers the mark, never raises it.
            if (position == Document.ContentStart) // invalidate all
            {
                _maxValidPosition = null;
            }
            else if (this._maxValidPosition != null && position < _maxValidPosition)
            {
                this._maxValidPosition = position;
            }
        }

        private void InvalidateUpToHeight(double height)
        {
            this._maxValidHeight = Math.Min(height, this._maxValidHeight);
        }

        internal bool ValidLayout(C1TextPointer position)
        {
            return _maxValidPosition != null && position <= _maxValidPosition;
        }

        private bool ValidLayout(double height)
        {
            return height <= _maxValidHeight;
        }

        private void InvalidatePresenters()
        {
            foreach (C1RichTextPresenterSource presenter in this._presenters)
            {
                presenter.SchedulePaint();
            }
            // Only the first presenter is remeasured; measuring is what drives the next layout
            // pass.
            _presenters.First().InvalidateMeasure();
        }

        /// <summary>
        /// Returns the space left on the page containing the given content height. For example,
        /// pages of 100 and 100 with height 150 give (width, 50). Beyond the last page, pages of
        /// the last non-empty size repeat: height 250 gives 50, and height 200 gives a fresh 100.
        /// </summary>
        internal Size GetAvailableSize(double height)
        {
            Size nonEmptySize = new Size();
            foreach (C1RichTextPresenterSource presenter in _presenters)
            {
                Size size = presenter.AvailableSize;
                size = new Size(Math.Floor(size.Width), Math.Floor(size.Height));
                // A zero-sized page copies the size of the previous non-empty page, and its
                // floored size is written back. If the first page is empty, layout gets an
                // unbounded height.
                if (size.Width == 0 || size.Height == 0)
                {
                    if (nonEmptySize.Width == 0 || nonEmptySize.Height == 0)
                    {
                        return new Size(0, double.PositiveInfinity);
                    }
                    else
                    {
                        presenter.AvailableSize = size;
                        size = nonEmptySize;
                    }
                }
                nonEmptySize = size;
                if (height < size.Height)
                {
                    return new Size(size.Width, size.Height - height);
                }
                else
                {
                    height -= size.Height;
                }
            }
            while (height >= 0)
                height -= nonEmptySize.Height;
            // Height is now zero or negative, so its negation is the room left on the repeated
            // page.
            return new Size(nonEmptySize.Width, -height);
        }

        /// <summary>
        /// Mirrors GetAvailableSize but returns the top of the page holding the height. For
        /// example, pages of 100 and 100 with height 250: the loop leaves height 50 and top 200,
        /// the while loop gives top 300, and 300 - 100 = 200.
        /// </summary>
        internal double GetPresenterTop(double height)
        {
            double top = 0;
            Size nonEmptySize = new Size();
            foreach (C1RichTextPresenterSource presenter in _presenters)
            {
                Size size = presenter.AvailableSize;
                size = new Size(Math.Floor(size.Width), Math.Floor(size.Height));
                if (size.Width == 0 || size.Height == 0)
                {
                    if (nonEmptySize.Width == 0 || nonEmptySize.Height == 0)
                    {
                        // An empty first page puts every height on page top 0.
                        return top;
                    }
                    else
                    {
                        size = nonEmptySize;
                    }
                }
                nonEmptySize = size;
                if (height < size.Height)
                {
                    return top;
                }
                height -= size.Height;
                top += size.Height;
            }
            while (height >= 0)
            {
                height -= nonEmptySize.Height;
                top += nonEmptySize.Height;
            }
            return top - nonEmptySize.Height;
        }

        internal Size PresenterMeasure(C1RichTextPresenterSource presenter, bool needsLayout)
        {
            if (needsLayout)
                Layout();
            Size a = presenter.AvailableSize;
            Size s = GetView(Document).DesiredSize;
            // Width is at least the content width when the available width is finite. Height is
            // the floored page height, or the content height when unbounded.
            return new Size(
                a.Width < Double.PositiveInfinity ? Math.Max(s.Width, Math.Floor(a.Width)) : s.Width,
                a.Height < Double.PositiveInfinity ? Math.Floor(a.Height) : s.Height
            );
        }

        internal void Layout()
        {
            // InLayout stays true for the whole pass so views can tell they are being called
            // during layout.
            InLayout = true;
            ApplyDeferredInvalidateLayout();
            // The layout context carries this manager, which views use for page sizes through
            // GetAvailableSize and GetPresenterTop.
            GetView(Document).Layout(new LayoutContext(this));
            this.ValidateLayout(Document.ContentEnd, Double.PositiveInfinity);
            foreach (C1RichTextPresenterSource presenter in _presenters)
            {
                presenter.NeedsLayout = false;
            }
            InLayout = false;
            LayoutGeneration++;
        }

        internal void PresenterLayoutUpdated()
        {
            Size available = _presenters.Last().AvailableSize;
            // A zero page height would never shrink desiredHeight, so the method stops here.
            if (available.Height == 0)
                return;
            Size desired = GetView(Document).DesiredSize;
            double desiredHeight = desired.Height;
            int index = 0;
            // Adds pages, sized like the last one, until their floored heights cover the content.
            // For example, desired 250 with pages of 100 stops at index 3 after adding a third
            // page.
            while (desiredHeight > 0)
            {
                if (index >= _presenters.Count)
                    _presenters.Add(new C1RichTextPresenterSource(this, _presenters.Count) { AvailableSize = available });
                desiredHeight -= Math.Floor(_presenters[index].AvailableSize.Height);
                
                index++;
            }
            // Pages past the covering count are disposed and removed, but at least one presenter
            // is always kept.
            while (index < this._presenters.Count && _presenters.Count > 1) // delete unnecessary presenters
            {
                _presenters[_presenters.Count - 1].Dispose();
                _presenters.RemoveAt(_presenters.Count - 1);
            }
        }

        internal void Paint(C1RichTextPresenterSource presenter, Rect viewport)
        {
            double top = 0;
            foreach (C1RichTextPresenterSource p in _presenters)
            {
                // Page tops are recomputed from unfloored available heights before every paint.
                p.Top = top;
                top += p.AvailableSize.Height;
            }
            // Clips the viewport to the presenter's own page, then shifts it into document
            // coordinates for the view tree.
            viewport.Height = Math.Min(viewport.Height, presenter.AvailableSize.Height - viewport.Y);
            viewport.Y += presenter.Top;
            var context = new C1PaintingContext(presenter, viewport);
            GetView(Document).Paint(context);
            if (Painter != null)
                Painter.Paint(context);
        }

        public void InvalidatePaint()
        {
            foreach (C1RichTextPresenterSource presenter in this._presenters)
            {
                presenter.SchedulePaint();
            }
        }

        /// <summary>
        /// Lazy: each presenter is measured and painted onto its own Canvas only when enumeration
        /// reaches it. Presenters.Count is reread on every step, so pages added by LayoutUpdated
        /// are also rendered.
        /// </summary>
        public IEnumerable<UIElement> OfflinePaint(Size presenterSize)
        {
            for (int i = 0; i < Presenters.Count; i++)
            {
                var presenter = Presenters[i];
                var canvas = new Canvas();
                presenter.InvalidateMeasure();
                // Measure and paint repeat until the presenter no longer needs layout, with an
                // unbounded paint rectangle so the whole page is drawn.
                while (presenter.NeedsLayout)
                {
                    presenter.Measure(presenterSize);
                    presenter.Paint(new Rect(new Point(), new Size(Double.PositiveInfinity, Double.PositiveInfinity)), canvas);
                }
                presenter.LayoutUpdated();
                yield return canvas;
            }
        }

        public C1TextElementView GetView(C1TextElement element)
        {
            C1TextElementView view;
            this._views.TryGetValue(element, out view);
            return view;
        }

        private void InitializeViewTypes()
        {
            this._viewTypes = new Dictionary<Type, Func<C1TextElement, C1TextElementView>>
            { 
                { typeof(C1Document), el => new C1BoxView                       (new C1FlowView(this, el)) },
                { typeof(C1Paragraph), el => new C1BoxView                      (new C1FlowView(this, el)) },
                { typeof(C1Run), el => new C1RunView                            (this, el) },
                { typeof(C1Span), el => new C1SpanView                          (this, el) },
                { typeof(C1InlineUIContainer), el => new C1BoxView              (new C1UIContainerView(this, el)) { Expand = false } },
                { typeof(C1BlockUIContainer), el => new C1BoxView               (new C1UIContainerView(this, el)) },
                { typeof(C1ListItem), el => new C1BoxView                       (new C1ListItemView(this, el)) },
                { typeof(C1Table), el => new C1BoxView                          (new C1TableView(this, el)) { Expand = false, TableBorder = true } },
                { typeof(C1TableRow), el => new C1TableRowView                  (this, el) },
                { typeof(C1TableRowGroup), el => new C1TableRowView             (this, el) },
                { typeof(C1TableCell), el => new C1TableCellView                (this, el) },
                { typeof(C1Block), el => new C1BoxView                          (new C1FlowView(this, el)) },
            };
        }

        /// <summary>
        /// Walks a pointer from the range start and compares each element's children with its
        /// view's children. It creates views for new children, reattaches moved ones, and removes
        /// views that no longer match. The loop continues past range.End until a child's existing
        /// view is confirmed in place, so changes that shift later siblings are also repaired.
        /// </summary>
        private void SynchronizeViewTree(C1TextRange range, IEnumerable<C1TextElement> oldElements)
        {
            C1TextPointer pointer = range.Start;
            bool used;
            do
            {
                used = false;
                C1TextElementView parent = GetView(pointer.Element);
                if (pointer.Offset < pointer.Element.Children.Count)
                {
                    var childElement = pointer.Element.Children[pointer.Offset];
                    var childView = GetView(childElement);
                    if (childView == null) // create view
                    {
                        childView = CreateView(childElement);
                        parent.Content.InsertChild(pointer.Offset, childView);
                        pointer = pointer.GetPositionAtOffset(1);
                    }
                    else if (childView.Parent != parent.Content) // move view
                    {
                        if (childView.Parent != null) childView.Parent.RemoveChild(childView);
                        parent.Content.InsertChild(pointer.Offset, childView);
                        // A moved view keeps its subtree, so the pointer skips past the child
                        // instead of entering it.
                        pointer = new C1TextPointer(pointer.Element, pointer.Offset + 1);
                    }
                    else if (pointer.Offset < parent.Content.Children.Count())
                    {
                        if (parent.Content.Children.ElementAt(pointer.Offset).Element == childElement)
                        {
                            pointer = pointer.GetPositionAtOffset(1);
                            used = true;
                        }
                        else
                        {
                            // A mismatched view is removed without moving the pointer, so the same
                            // offset is checked again against the next view.
                            parent.Content.RemoveChildAt(pointer.Offset);
                        }
                    }
                    else
                    {
                        pointer = pointer.GetPositionAtOffset(1);
                    }
                }
                else
                {
                    if (pointer.Offset < parent.Content.Children.Count())
                    {
                        // Views left over after the element's last child belong to removed
                        // content.
                        parent.Content.RemoveChildAt(pointer.Offset); // delete remaining views
                    }
                    else
                    {
                        pointer = pointer.Element.ContentEnd.GetPositionAtOffset(1); // root
                    }
                }
            } while (pointer != null && (pointer <= range.End || !used));
            // Removed elements lose their dictionary entries only after the walk, so moved views
            // can still be found during it.
            foreach (C1TextElement e in oldElements)
                this._views.Remove(e);
        }

        private C1TextElementView CreateView(C1TextElement element)
        {
            for (var type = element.GetType(); type != null; type = type.BaseType)
            {
                Func<C1TextElement, C1TextElementView> ctor = null;
                this._viewTypes.TryGetValue(type, out ctor);
                if (ctor != null)
                {
                    var view = ctor(element);
                    this._views[element] = view;
                    return view;
                }
            }
            // Reached when no type in the element's type hierarchy has a registered factory.
            throw new ArgumentException("Unknown view for element type: " + element.GetType());
        }
    }

    public interface IStyleOverride
    {
        IEnumerable<C1RangeStyle> GetStyles(C1TextRange range);
        /// <summary>
        /// Raising this re-lays out the event's range through InvalidateLayout.
        /// </summary>
        event EventHandler<StyleOverrideChangeEventArgs> StylesChanged;
    }

    public interface IRichTextPainter
    {
        /// <summary>
        /// Called after the view tree paints into the same context.
        /// </summary>
        void Paint(C1PaintingContext context);
        void PaintInline(C1PaintingContext context, C1Line line);
        event EventHandler<RichTextPainterChangeEventArgs> PainterChanged;
    }

    public enum TextViewMode { Draft, Print }

    public enum NavigationMode { Never, Always }
    public enum ReturnMode { Default, HardLineBreak, SoftLineBreak }
    public enum ClipboardMode { PlainText, RichText }
    /// <summary>
    /// Insert is an alias of Add, so the two compare equal.
    /// </summary>
    public enum TextChangedAction { Add, Insert = Add, Remove, Replace, StyleChange, Reset }

    [Flags]
    public enum C1BorderFlags
    {
        None        = 0,
        Left        = 1,
        Top         = 2,
        Bottom      = 4,
        Right       = 8,
        Horizontal  = 16,
        Vertical    = 32,
        /// <summary>
        /// Outside combines the four edges and Inside the inner horizontal and vertical lines, so
        /// All sets every flag.
        /// </summary>
        Outside     = Left | Top | Bottom | Right,
        Inside      = Horizontal | Vertical,
        All         = Outside | Inside
    }

    public enum C1PaintLayer
    {
        BelowBackground,
        Background,
        AboveBackground,
        BelowText,
        Text,
        AboveText
    }
}
