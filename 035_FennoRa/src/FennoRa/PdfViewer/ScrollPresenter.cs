/*
 * Presents scrollable content: each child is measured with unlimited room, then arranged shifted
 * by the current offsets and clipped to the panel's bounds. Measure records the available width
 * that nested C1PagesPanel instances read to wrap their rows, invalidates those panels when that
 * width changes, and decides vertical scroll-bar visibility from the content height. Arrange
 * publishes extent, viewport, scrollable range and horizontal visibility as dependency properties,
 * then raises Arranged. A flag that is cleared on size change and after each layout update stops
 * the vertical bar from being toggled back and forth within one layout cycle.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FennoRa.PdfViewer
{
    internal class ScrollPresenter : Panel
    {
        public ScrollPresenter()
        {
            // A size change or a finished layout update clears the flag that freezes the vertical
            // bar, so the next measure decides it afresh.
            SizeChanged += new SizeChangedEventHandler(OnSizeChanged);
            LayoutUpdated += delegate { _triedWithoutScroll = false; };
        }

        /// <summary>
        /// Changing either scroll-bar policy or the wrapping mode invalidates measure, since
        /// vertical visibility is decided during measure.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty =
          DependencyProperty.Register("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollPresenter),
            new PropertyMetadata(ScrollBarVisibility.Auto,
              (s, e) => { (s as Panel).InvalidateMeasure(); }));

        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
            set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }

        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
          DependencyProperty.Register("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollPresenter),
            new PropertyMetadata(ScrollBarVisibility.Auto, (DependencyObject s, DependencyPropertyChangedEventArgs e) => { (s as Panel).InvalidateMeasure(); }));

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        public static readonly DependencyProperty TextWrappingProperty =
          DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(ScrollPresenter),
            new PropertyMetadata(TextWrapping.Wrap, (s, e) => { (s as Panel).InvalidateMeasure(); }));

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        /// <summary>
        /// Viewport, extent and scrollable sizes have private setters and are refreshed only in
        /// ArrangeOverride.
        /// </summary>
        public static readonly DependencyProperty ViewportWidthProperty =
          DependencyProperty.Register("ViewportWidth", typeof(double), typeof(ScrollPresenter), new PropertyMetadata(0.0));

        public double ViewportWidth
        {
            get { return (double)GetValue(ViewportWidthProperty); }
            private set { SetValue(ViewportWidthProperty, value); }
        }

        public static readonly DependencyProperty ViewportHeightProperty =
          DependencyProperty.Register("ViewportHeight", typeof(double), typeof(ScrollPresenter), new PropertyMetadata(0.0));

        public double ViewportHeight
        {
            get { return (double)GetValue(ViewportHeightProperty); }
            private set { SetValue(ViewportHeightProperty, value); }
        }

        public static readonly DependencyProperty ExtentWidthProperty =
          DependencyProperty.Register("ExtentWidth", typeof(double), typeof(ScrollPresenter), new PropertyMetadata(0.0));

        public double ExtentWidth
        {
            get { return (double)GetValue(ExtentWidthProperty); }
            private set { SetValue(ExtentWidthProperty, value); }
        }

        public static readonly DependencyProperty ExtentHeightProperty =
          DependencyProperty.Register("ExtentHeight", typeof(double), typeof(ScrollPresenter), new PropertyMetadata(0.0));

        public double ExtentHeight
        {
            get { return (double)GetValue(ExtentHeightProperty); }
            private set { SetValue(ExtentHeightProperty, value); }
        }

        public static readonly DependencyProperty ScrollableWidthProperty =
          DependencyProperty.Register("ScrollableWidth", typeof(double), typeof(ScrollPresenter), new PropertyMetadata(0.0));

        public double ScrollableWidth
        {
            get { return (double)GetValue(ScrollableWidthProperty); }
            private set { SetValue(ScrollableWidthProperty, value); }
        }

        public static readonly DependencyProperty ScrollableHeightProperty =
          DependencyProperty.Register("ScrollableHeight", typeof(double), typeof(ScrollPresenter), new PropertyMetadata(0.0));

        public double ScrollableHeight
        {
            get { return (double)GetValue(ScrollableHeightProperty); }
            private set { SetValue(ScrollableHeightProperty, value); }
        }

        /// <summary>
        /// An offset change needs only a new arrange, because the child keeps its measured size and
        /// is just placed at a different position.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty =
          DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(ScrollPresenter),
            new PropertyMetadata(0.0, (s, e) => { (s as ScrollPresenter).InvalidateArrange(); }));

        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        public static readonly DependencyProperty VerticalOffsetProperty =
          DependencyProperty.Register("VerticalOffset", typeof(double), typeof(ScrollPresenter),
            new PropertyMetadata(0.0, (s, e) => { (s as ScrollPresenter).InvalidateArrange(); }));

        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }

        public static readonly DependencyProperty ComputedHorizontalScrollBarVisibilityProperty =
          DependencyProperty.Register("ComputedHorizontalScrollBarVisibility", typeof(Visibility), typeof(ScrollPresenter),
            new PropertyMetadata(Visibility.Collapsed));

        public Visibility ComputedHorizontalScrollBarVisibility
        {
            get { return (Visibility)GetValue(ComputedHorizontalScrollBarVisibilityProperty); }
            set { SetValue(ComputedHorizontalScrollBarVisibilityProperty, value); }
        }

        public static readonly DependencyProperty ComputedVerticalScrollBarVisibilityProperty =
          DependencyProperty.Register("ComputedVerticalScrollBarVisibility", typeof(Visibility), typeof(ScrollPresenter),
            new PropertyMetadata(Visibility.Visible));

        public Visibility ComputedVerticalScrollBarVisibility
        {
            get { return (Visibility)GetValue(ComputedVerticalScrollBarVisibilityProperty); }
            set { SetValue(ComputedVerticalScrollBarVisibilityProperty, value); }
        }

        /// <summary>
        /// Width last offered to MeasureOverride; a nested C1PagesPanel reads it to wrap its rows,
        /// because the child itself is measured with infinite width.
        /// </summary>
        internal double AvailableWidth { get; private set; }

        /// <summary>
        /// Trace: the bar starts Visible and the content fits, so it becomes Collapsed. The next
        /// measure raises this flag and, with the content no longer fitting, makes the bar Visible.
        /// Every later measure then leaves it Visible until the flag is cleared.
        /// </summary>
        bool _triedWithoutScroll;

        public void ScrollIntoView(Rect r)
        {
            // Scrolls the least distance that brings r into view. It aligns the near edge if r
            // starts before the offset, and the far edge otherwise. Example: VerticalOffset 0,
            // ViewportHeight 500 and r spanning 800 to 1100 give VerticalOffset 600.
            if (HorizontalOffset > r.Left)
                HorizontalOffset = r.Left;
            else if (HorizontalOffset < r.Right - ViewportWidth)
                HorizontalOffset = r.Right - ViewportWidth;

            if (VerticalOffset > r.Top)
                VerticalOffset = r.Top;
            else if (VerticalOffset < r.Bottom - ViewportHeight && ViewportHeight > 0)
                VerticalOffset = r.Bottom - ViewportHeight;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // A new width invalidates nested C1PagesPanel instances so they rewrap; AvailableWidth
            // is stored before the children are measured below, so they read the new value.
            if (AvailableWidth != availableSize.Width)
            {
                InvalidateMeasure(this);
            }

            AvailableWidth = availableSize.Width;

            Size contentSize = new Size();

            foreach (UIElement child in Children)
            {
                // With unlimited room the desired size is the full content size; when there are
                // several children, the rounded-up size of the last one is kept.
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                var de = child.DesiredSize;
                contentSize = new Size(Math.Ceiling(de.Width), Math.Ceiling(child.DesiredSize.Height));
            }

            _triedWithoutScroll |= ComputedVerticalScrollBarVisibility == Visibility.Collapsed;
            if (!_triedWithoutScroll || ComputedVerticalScrollBarVisibility == Visibility.Collapsed)
            {
                ComputedVerticalScrollBarVisibility = ComputeVisibility(VerticalScrollBarVisibility, availableSize.Height, contentSize.Height);
            }

            // Example: 613 by 2401 content in an 800 by 600 space makes the vertical bar Visible
            // under Auto, and the method returns 613 by 600.
            contentSize.Width = Math.Min(availableSize.Width, contentSize.Width);
            contentSize.Height = Math.Min(availableSize.Height, contentSize.Height);
            return contentSize;
        }

        /// <summary>
        /// Walks the visual tree depth first and invalidates each C1PagesPanel it finds without
        /// descending into it.
        /// </summary>
        private void InvalidateMeasure(UIElement element)
        {
            var pdfPage = element as C1PagesPanel;
            if (pdfPage != null)
            {
                pdfPage.InvalidateMeasure();
                return;
            }
            int childrenCount = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < childrenCount; i++)
            {
                var uiElement = VisualTreeHelper.GetChild(element, i) as UIElement;
                if (uiElement != null)
                {
                    InvalidateMeasure(uiElement);
                }
            }
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // Clipping to the arranged bounds hides the parts of the child that the offsets push
            // outside.
            Clip = new RectangleGeometry() { Rect = new Rect(new Point(), arrangeSize) };

            foreach (UIElement child in Children)
            {
                // The child is placed at the negated offsets, rounded to whole units, and gets at
                // least the viewport size so it fills the visible area.
                Point arrangePoint = new Point(-Math.Round(HorizontalOffset), -Math.Round(VerticalOffset));
                child.Arrange(new Rect(arrangePoint,
                  new Size(Math.Max(child.DesiredSize.Width, arrangeSize.Width),
                    Math.Max(child.DesiredSize.Height, arrangeSize.Height))));

                ExtentWidth = child.RenderSize.Width;
                ExtentHeight = child.RenderSize.Height;
            }

            ViewportWidth = arrangeSize.Width;
            ViewportHeight = arrangeSize.Height;

            // Horizontal visibility is decided here from the extent, while vertical visibility is
            // decided in measure.
            ComputedHorizontalScrollBarVisibility = ComputeVisibility(HorizontalScrollBarVisibility, ViewportWidth, ExtentWidth);

            // Both ranges are clamped at 0 when the content is smaller than the viewport.
            ScrollableWidth = Math.Max(ExtentWidth - ViewportWidth, 0);
            ScrollableHeight = Math.Max(ExtentHeight - ViewportHeight, 0);

            // Raised only after every derived value is updated, so handlers see a consistent
            // extent, viewport and scrollable range.
            if (Arranged != null)
                Arranged(this, EventArgs.Empty);

            return arrangeSize;
        }

        private static Visibility ComputeVisibility(ScrollBarVisibility scrollVisibility, double size, double contentSize)
        {
            // Visible always shows the bar, and Auto shows it only when the content is strictly
            // larger, so equal sizes give Collapsed; any other policy collapses it.
            if (scrollVisibility != ScrollBarVisibility.Visible
                && (scrollVisibility != ScrollBarVisibility.Auto || !(size < contentSize)))
            {
                return Visibility.Collapsed;
            }
            else
            {
                return Visibility.Visible;
            }
        }

        public event EventHandler Arranged;

        private void OnSizeChanged(object s, EventArgs e)
        {
            _triedWithoutScroll = false;
        }
    }
}
