/*
 * Holds a scroll presenter around a pages panel and mirrors the presenter's extent, viewport,
 * offsets and scroll bar visibility into dependency properties that the viewer binds to. After
 * each arrange, the presenter's values are copied in and the current page number is worked out
 * from where the pages sit. Writing HorizontalOffset or VerticalOffset goes the other way and
 * scrolls the presenter, which is how page navigation moves the view. Changes to the view mode,
 * page separation or view size recompute the fitting zoom, unless layout is suspended. Derived
 * classes supply the text, selection, saving, printing and page size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FennoRa.PdfViewer
{
    /// <summary>
    /// What the viewer shows: the base of the PDF source and the report viewer's HTML source. It
    /// holds the content (a <see cref="ScrollPresenter"/> around the <see cref="PagesPanel"/>), the
    /// view state that the viewer binds to its own properties of the same names, and the members
    /// each kind of document fills in (text, selection, saving, printing, pages).
    /// </summary>
    internal abstract class DocumentSource : DependencyObject
    {
        private readonly ScrollPresenter _scrollPresenter = new ScrollPresenter();
        private readonly C1PagesPanel _pagesPanel = new C1PagesPanel();
        /// <summary>
        /// Set by SuspendLayout and cleared by ContinueLayout; while it is set, UpdateFit still
        /// sets the panel's column count but leaves Zoom alone.
        /// </summary>
        private bool _isLayoutSuspended;

        protected DocumentSource()
        {
            // the presenter reports its extent and viewport after each arrange; the offsets that
            // it was scrolled to (ScrollIntoView) come back the same way
            _scrollPresenter.Arranged += (s, e) => UpdateFromPresenter();
            // Refits on every size change, so the fitting view modes follow the window as it is
            // resized.
            _scrollPresenter.SizeChanged += (s, e) => UpdateFit();
        }

        #region content

        internal ScrollPresenter ScrollPresenter
        {
            get { return _scrollPresenter; }
        }

        internal C1PagesPanel PagesPanel
        {
            get { return _pagesPanel; }
        }

        /// <summary>
        /// The element the viewer places in its content part.
        /// </summary>
        internal FrameworkElement Content { get; set; }

        internal bool AutoContentRotation { get; set; }

        /// <summary>
        /// Pages in one row: two in the two-page view, else as many as the panel placed.
        /// </summary>
        internal int PageColumns
        {
            // A Columns value above zero wins; otherwise the panel's ActualColumns is used, with a
            // floor of 1, so callers never divide by or compare against zero columns (Columns 0
            // and ActualColumns 0 give 1).
            get { return _pagesPanel.Columns > 0 ? _pagesPanel.Columns : Math.Max(_pagesPanel.ActualColumns, 1); }
        }

        #endregion

        #region what each kind of document provides

        internal abstract string FileExtension { get; }
        internal abstract string Text { get; }
        internal abstract int SelectionStart { get; }
        internal abstract int SelectionLength { get; }
        internal abstract void Select(int start, int length, PdfPagesList pages = null);
        /// <summary>
        /// Text index of the first character in view, where a search starts.
        /// </summary>
        internal abstract int ViewportStart { get; }
        internal abstract void SaveDocument(Stream stream);
        internal abstract void PrintDocument(string documentName);
        internal abstract Size ActualPageSize { get; }
        internal abstract string GetSelectedText();
        internal abstract void ClipboardCopy();
        internal abstract IList<FrameworkElement> GetPages();

        internal virtual void OnPageTemplateChanged(DataTemplate old)
        {
        }

        internal virtual void OnSelectionBackgroundChanged(Brush old)
        {
        }

        internal virtual void OnPageSizeChanged(Size old)
        {
        }

        /// <summary>
        /// While suspended (a zoom in progress), pages are not laid out again.
        /// </summary>
        internal virtual void SuspendLayout()
        {
            _isLayoutSuspended = true;
        }

        internal virtual void ContinueLayout()
        {
            _isLayoutSuspended = false;
            // Applies, in one pass, any fit that was skipped while suspended.
            UpdateFit();
        }

        #endregion

        #region navigation

        internal void GoToPage(int pageNumber)
        {
            GoToDestination(pageNumber, 0);
        }

        /// <summary>
        /// Scrolls page <paramref name="pageNumber"/> (1-based) to the top of the view, moved down by
        /// <paramref name="topOffset"/> (unzoomed screen units from the page top).
        /// </summary>
        internal void GoToDestination(int pageNumber, double topOffset)
        {
            // An out-of-range page number is ignored and no view state changes; the page must
            // exist both in PageCount and among the panel's children, since the two can differ
            // while pages are being created.
            if (pageNumber < 1 || pageNumber > PageCount || pageNumber > _pagesPanel.Children.Count)
            {
                return;
            }
            var page = _pagesPanel.Children[pageNumber - 1];
            // The page's top-left corner in panel coordinates; topOffset is scaled by Zoom to
            // match, e.g. origin.Y 1200, topOffset 50 and Zoom 1.5 give 1275, then clamped to the
            // range 0 to ScrollableHeight.
            var origin = page.TransformToVisual(_pagesPanel).Transform(new Point());
            VerticalOffset = Math.Min(Math.Max(origin.Y + topOffset * Zoom, 0), ScrollableHeight);
            // Only a multi-column layout moves horizontally to the page's left edge; with one
            // column the current horizontal position is kept.
            if (PageColumns > 1)
            {
                HorizontalOffset = Math.Min(Math.Max(origin.X, 0), ScrollableWidth);
            }
            // Set directly, so the number is the requested page even if clamping leaves an earlier
            // page's bottom in view.
            PageNumber = pageNumber;
        }

        /// <summary>
        /// The page number is the first page whose bottom lies below the top of the view.
        /// </summary>
        internal void UpdatePageNumber()
        {
            // An empty document reports page 0.
            if (PageCount == 0)
            {
                PageNumber = 0;
                return;
            }
            int number = 0;
            // Bounded by both the panel's children and PageCount, as in GoToDestination.
            for (int i = 0; i < _pagesPanel.Children.Count && i < PageCount; i++)
            {
                var page = _pagesPanel.Children[i];
                // The page's bottom edge in panel coordinates, the same space as VerticalOffset.
                var bottom = page.TransformToVisual(_pagesPanel).Transform(new Point(0, page.RenderSize.Height)).Y;
                number = i + 1;
                // The 1-unit margin counts a page whose bottom is within one unit of the view's
                // top as scrolled past. For example, at offset 1000 a page 1 bottom of 1000.5 is
                // skipped and page 2, with its bottom at 2000, becomes the number. If no page
                // qualifies, the last page checked is kept.
                if (bottom > VerticalOffset + 1)
                {
                    break;
                }
            }
            // With no children to check, number stays 0 and the previous PageNumber is left
            // unchanged.
            if (number > 0)
            {
                PageNumber = number;
            }
        }

        /// <summary>
        /// Fits the zoom to the view for the fitting view modes, from the size of a page and its
        /// separation: one page whole, the page width, or two pages side by side.
        /// </summary>
        internal void UpdateFit()
        {
            // Set before the early returns, so switching to or from the two-page view changes the
            // column count even in Normal mode or while suspended.
            _pagesPanel.Columns = ViewMode == ViewMode.TwoPages ? 2 : 1;
            // Normal mode keeps the user's zoom; nothing is fitted while suspended or with no
            // pages.
            if (_isLayoutSuspended || ViewMode == ViewMode.Normal || PageCount == 0)
            {
                return;
            }
            var page = ActualPageSize;
            // A page's footprint includes the separation on both sides, so the fitted pages and
            // their gaps fill the view together.
            var width = page.Width + PageSeparation.Left + PageSeparation.Right;
            var height = page.Height + PageSeparation.Top + PageSeparation.Bottom;
            var viewWidth = _scrollPresenter.ActualWidth;
            var viewHeight = _scrollPresenter.ActualHeight;
            // A NaN or non-positive page size, or a view with no width yet (before the first
            // layout), leaves Zoom unchanged.
            if (width <= 0 || height <= 0 || viewWidth <= 0 || double.IsNaN(width) || double.IsNaN(height))
            {
                return;
            }
            switch (ViewMode)
            {
                case ViewMode.OnePage:
                    // Takes the smaller of the width and height ratios. For example, a view of
                    // 800×600 and a footprint of 612×792 give 1.307 and 0.758, so the zoom is
                    // 0.758. A zero view height falls back to fitting the width only.
                    Zoom = Math.Min(viewWidth / width, viewHeight > 0 ? viewHeight / height : double.MaxValue);
                    break;
                case ViewMode.FitWidth:
                    // With the same sizes, 800 / 612 ≈ 1.307; the height may overflow and scroll.
                    Zoom = viewWidth / width;
                    break;
                case ViewMode.TwoPages:
                    // Two footprints side by side: 800 / 1224 ≈ 0.654.
                    Zoom = viewWidth / (2 * width);
                    break;
            }
        }

        /// <summary>
        /// Sizes and scrollable ranges are copied before the offsets. UpdatePageNumber runs last
        /// because it reads the freshly copied VerticalOffset.
        /// </summary>
        private void UpdateFromPresenter()
        {
            ViewportWidth = _scrollPresenter.ViewportWidth;
            ViewportHeight = _scrollPresenter.ViewportHeight;
            ExtentWidth = _scrollPresenter.ExtentWidth;
            ExtentHeight = _scrollPresenter.ExtentHeight;
            ScrollableWidth = _scrollPresenter.ScrollableWidth;
            ScrollableHeight = _scrollPresenter.ScrollableHeight;
            ComputedHorizontalScrollBarVisibility = _scrollPresenter.ComputedHorizontalScrollBarVisibility;
            ComputedVerticalScrollBarVisibility = _scrollPresenter.ComputedVerticalScrollBarVisibility;
            // Writing the offsets here fires their change callbacks only if they differ, and those
            // callbacks hand the presenter the value it has just reported.
            HorizontalOffset = _scrollPresenter.HorizontalOffset;
            VerticalOffset = _scrollPresenter.VerticalOffset;
            UpdatePageNumber();
        }

        #endregion

        #region events

        internal event EventHandler<RequestNavigateEventArgs> RequestNavigate;

        /// <summary>
        /// Does nothing when there are no subscribers.
        /// </summary>
        internal void OnRequestNavigate(RequestNavigateEventArgs e)
        {
            if (RequestNavigate != null)
            {
                RequestNavigate(this, e);
            }
        }

        internal event EventHandler<TextBlockAddedEventArgs> TextBlockAdded;

        /// <summary>
        /// Does nothing when there are no subscribers.
        /// </summary>
        internal void OnTextBlockAdded(TextBlockAddedEventArgs e)
        {
            if (TextBlockAdded != null)
            {
                TextBlockAdded(this, e);
            }
        }

        #endregion

        #region view state (bound to the viewer's properties of the same names)

        /// <summary>
        /// Registers a property owned by DocumentSource whose type is inferred from the default
        /// value. When a typed callback is given, it is wrapped to receive the instance and the old
        /// value; the new value is read from the property itself.
        /// </summary>
        private static DependencyProperty Register<T>(string name, T defaultValue, Action<DocumentSource, T> changed = null)
        {
            return DependencyProperty.Register(name, typeof(T), typeof(DocumentSource),
                new PropertyMetadata(defaultValue, changed == null ? (PropertyChangedCallback)null :
                    (d, e) => changed((DocumentSource)d, (T)e.OldValue)));
        }

        public static readonly DependencyProperty IsFlowingProperty = Register("IsFlowing", false);
        public static readonly DependencyProperty PageCountProperty = Register("PageCount", 0);
        public static readonly DependencyProperty PageNumberProperty = Register("PageNumber", 0);
        public static readonly DependencyProperty ZoomProperty = Register<double>("Zoom", 1.0);
        /// <summary>
        /// A change of view mode refits at once, which also sets the column count.
        /// </summary>
        public static readonly DependencyProperty ViewModeProperty = Register("ViewMode", ViewMode.Normal, (s, old) => s.UpdateFit());
        /// <summary>
        /// The default of NaN by NaN marks an unset size; derived classes get the old value to
        /// compare against.
        /// </summary>
        public static readonly DependencyProperty PageSizeProperty = Register("PageSize", new Size(double.NaN, double.NaN), (s, old) => s.OnPageSizeChanged(old));
        public static readonly DependencyProperty PageMarginProperty = Register("PageMargin", new Thickness());
        public static readonly DependencyProperty SelectionBackgroundProperty = Register<Brush>("SelectionBackground", null, (s, old) => s.OnSelectionBackgroundChanged(old));
        public static readonly DependencyProperty PageTemplateProperty = Register<DataTemplate>("PageTemplate", null, (s, old) => s.OnPageTemplateChanged(old));
        /// <summary>
        /// The separation enters the fit calculation, so changing it refits.
        /// </summary>
        public static readonly DependencyProperty PageSeparationProperty = Register("PageSeparation", new Thickness(), (s, old) => s.UpdateFit());
        /// <summary>
        /// Forwarded to the presenter, which decides the computed visibilities reported back
        /// through UpdateFromPresenter.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = Register("HorizontalScrollBarVisibility", ScrollBarVisibility.Auto,
            (s, old) => s._scrollPresenter.HorizontalScrollBarVisibility = s.HorizontalScrollBarVisibility);
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = Register("VerticalScrollBarVisibility", ScrollBarVisibility.Auto,
            (s, old) => s._scrollPresenter.VerticalScrollBarVisibility = s.VerticalScrollBarVisibility);
        /// <summary>
        /// Output only: written from the presenter after each arrange, not pushed back to it.
        /// </summary>
        public static readonly DependencyProperty ComputedHorizontalScrollBarVisibilityProperty = Register("ComputedHorizontalScrollBarVisibility", Visibility.Collapsed);
        public static readonly DependencyProperty ComputedVerticalScrollBarVisibilityProperty = Register("ComputedVerticalScrollBarVisibility", Visibility.Visible);
        /// <summary>
        /// The explicit double type argument is needed, since the literal 0 alone would register an
        /// int property and the double setters would be rejected.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty = Register<double>("HorizontalOffset", 0,
            (s, old) => s._scrollPresenter.HorizontalOffset = s.HorizontalOffset);
        /// <summary>
        /// Pushing the new offset into the presenter is what scrolls the view when GoToDestination
        /// or a binding sets it.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty = Register<double>("VerticalOffset", 0,
            (s, old) => s._scrollPresenter.VerticalOffset = s.VerticalOffset);
        /// <summary>
        /// ScrollableWidth, ScrollableHeight, the extents and the viewport sizes are outputs filled
        /// from the presenter; GoToDestination clamps offsets to the scrollable ranges.
        /// </summary>
        public static readonly DependencyProperty ScrollableWidthProperty = Register<double>("ScrollableWidth", 0);
        public static readonly DependencyProperty ScrollableHeightProperty = Register<double>("ScrollableHeight", 0);
        public static readonly DependencyProperty ExtentWidthProperty = Register<double>("ExtentWidth", 0);
        public static readonly DependencyProperty ExtentHeightProperty = Register<double>("ExtentHeight", 0);
        public static readonly DependencyProperty ViewportWidthProperty = Register<double>("ViewportWidth", 0);
        public static readonly DependencyProperty ViewportHeightProperty = Register<double>("ViewportHeight", 0);

        public bool IsFlowing { get { return (bool)GetValue(IsFlowingProperty); } set { SetValue(IsFlowingProperty, value); } }
        public int PageCount { get { return (int)GetValue(PageCountProperty); } set { SetValue(PageCountProperty, value); } }
        public int PageNumber { get { return (int)GetValue(PageNumberProperty); } set { SetValue(PageNumberProperty, value); } }
        public double Zoom { get { return (double)GetValue(ZoomProperty); } set { SetValue(ZoomProperty, value); } }
        public ViewMode ViewMode { get { return (ViewMode)GetValue(ViewModeProperty); } set { SetValue(ViewModeProperty, value); } }
        public Size PageSize { get { return (Size)GetValue(PageSizeProperty); } set { SetValue(PageSizeProperty, value); } }
        public Thickness PageMargin { get { return (Thickness)GetValue(PageMarginProperty); } set { SetValue(PageMarginProperty, value); } }
        public Brush SelectionBackground { get { return (Brush)GetValue(SelectionBackgroundProperty); } set { SetValue(SelectionBackgroundProperty, value); } }
        public DataTemplate PageTemplate { get { return (DataTemplate)GetValue(PageTemplateProperty); } set { SetValue(PageTemplateProperty, value); } }
        public Thickness PageSeparation { get { return (Thickness)GetValue(PageSeparationProperty); } set { SetValue(PageSeparationProperty, value); } }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); } set { SetValue(HorizontalScrollBarVisibilityProperty, value); } }
        public ScrollBarVisibility VerticalScrollBarVisibility { get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); } set { SetValue(VerticalScrollBarVisibilityProperty, value); } }
        public Visibility ComputedHorizontalScrollBarVisibility { get { return (Visibility)GetValue(ComputedHorizontalScrollBarVisibilityProperty); } set { SetValue(ComputedHorizontalScrollBarVisibilityProperty, value); } }
        public Visibility ComputedVerticalScrollBarVisibility { get { return (Visibility)GetValue(ComputedVerticalScrollBarVisibilityProperty); } set { SetValue(ComputedVerticalScrollBarVisibilityProperty, value); } }
        public double HorizontalOffset { get { return (double)GetValue(HorizontalOffsetProperty); } set { SetValue(HorizontalOffsetProperty, value); } }
        public double VerticalOffset { get { return (double)GetValue(VerticalOffsetProperty); } set { SetValue(VerticalOffsetProperty, value); } }
        public double ScrollableWidth { get { return (double)GetValue(ScrollableWidthProperty); } set { SetValue(ScrollableWidthProperty, value); } }
        public double ScrollableHeight { get { return (double)GetValue(ScrollableHeightProperty); } set { SetValue(ScrollableHeightProperty, value); } }
        public double ExtentWidth { get { return (double)GetValue(ExtentWidthProperty); } set { SetValue(ExtentWidthProperty, value); } }
        public double ExtentHeight { get { return (double)GetValue(ExtentHeightProperty); } set { SetValue(ExtentHeightProperty, value); } }
        public double ViewportWidth { get { return (double)GetValue(ViewportWidthProperty); } set { SetValue(ViewportWidthProperty, value); } }
        public double ViewportHeight { get { return (double)GetValue(ViewportHeightProperty); } set { SetValue(ViewportHeightProperty, value); } }

        #endregion
    }
}
