using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Data;
using System.ComponentModel;

#if FENNORA
namespace FennoRa.RichTextBox
#else
namespace C1.Phone.RichTextBox
#endif
{
    /// <summary>
    /// Draws thin overlay scroll indicators as two rectangles, laid out manually in
    /// ArrangeOverride. Every geometry property re-arranges on change.
    /// </summary>
    public class ScrollBars : Panel
    {
        private Rectangle _horizontal;
        private Rectangle _vertical;

        public static readonly DependencyProperty ViewportWidthProperty = DependencyProperty.Register("ViewportWidth", typeof(double), typeof(ScrollBars), new PropertyMetadata(0.0, OnPropertyChange));

        public static readonly DependencyProperty ViewportHeightProperty = DependencyProperty.Register("ViewportHeight", typeof(double), typeof(ScrollBars), new PropertyMetadata(0.0, OnPropertyChange));

        public static readonly DependencyProperty ExtentWidthProperty = DependencyProperty.Register("ExtentWidth", typeof(double), typeof(ScrollBars), new PropertyMetadata(0.0, OnPropertyChange));

        public static readonly DependencyProperty ExtentHeightProperty = DependencyProperty.Register("ExtentHeight", typeof(double), typeof(ScrollBars), new PropertyMetadata(0.0, OnPropertyChange));

        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(ScrollBars), new PropertyMetadata(0.0, OnPropertyChange));

        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(ScrollBars), new PropertyMetadata(0.0, OnPropertyChange));

        public static readonly DependencyProperty ComputedHorizontalScrollBarVisibilityProperty = DependencyProperty.Register("ComputedHorizontalScrollBarVisibility", typeof(Visibility), typeof(ScrollBars), new PropertyMetadata(Visibility.Collapsed, OnPropertyChange));

        public static readonly DependencyProperty ComputedVerticalScrollBarVisibilityProperty = DependencyProperty.Register("ComputedVerticalScrollBarVisibility", typeof(Visibility), typeof(ScrollBars), new PropertyMetadata(Visibility.Visible, OnPropertyChange));

        /// <summary>
        /// Default is a half-transparent black fill. Brush has no change callback because the
        /// rectangles bind Fill to it directly.
        /// </summary>
        public static readonly DependencyProperty BrushProperty = DependencyProperty.Register("Brush", typeof(Brush), typeof(ScrollBars), new PropertyMetadata(new SolidColorBrush(Color.FromArgb(128,0,0,0))));

        public static readonly DependencyProperty BarWidthProperty = DependencyProperty.Register("BarWidth", typeof(double), typeof(ScrollBars), new PropertyMetadata(3.0, OnPropertyChange));

        public static readonly DependencyProperty BarMarginProperty = DependencyProperty.Register("BarMargin", typeof(double), typeof(ScrollBars), new PropertyMetadata(1.0, OnPropertyChange));

        public double ViewportWidth
        {
            get { return (double)GetValue(ViewportWidthProperty); }
            private set { SetValue(ViewportWidthProperty, value); }
        }

        public double ViewportHeight
        {
            get { return (double)GetValue(ViewportHeightProperty); }
            private set { SetValue(ViewportHeightProperty, value); }
        }

        public double ExtentWidth
        {
            get { return (double)GetValue(ExtentWidthProperty); }
            private set { SetValue(ExtentWidthProperty, value); }
        }

        public double ExtentHeight
        {
            get { return (double)GetValue(ExtentHeightProperty); }
            private set { SetValue(ExtentHeightProperty, value); }
        }

        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }

        public Visibility ComputedHorizontalScrollBarVisibility
        {
            get { return (Visibility)GetValue(ComputedHorizontalScrollBarVisibilityProperty); }
            set { SetValue(ComputedHorizontalScrollBarVisibilityProperty, value); }
        }

        public Visibility ComputedVerticalScrollBarVisibility
        {
            get { return (Visibility)GetValue(ComputedVerticalScrollBarVisibilityProperty); }
            set { SetValue(ComputedVerticalScrollBarVisibilityProperty, value); }
        }

        public Brush Brush
        {
            get { return (Brush)GetValue(BrushProperty); }
            set { SetValue(BrushProperty, value); }
        }

        public double BarWidth
        {
            get { return (double)GetValue(BarWidthProperty); }
            set { SetValue(BarWidthProperty, value); }
        }

        public double BarMargin
        {
            get { return (double)GetValue(BarMarginProperty); }
            set { SetValue(BarMarginProperty, value); }
        }

        private static void OnPropertyChange(object s, DependencyPropertyChangedEventArgs a)
        {
            ((ScrollBars)s).InvalidateArrange();
        }


        protected override Size ArrangeOverride(Size finalSize)
        {

            if (DesignerProperties.GetIsInDesignMode(this))
                return base.ArrangeOverride(finalSize);
            // The rectangles are created lazily on the first arrange, so the design surface never
            // gets children.
            if (_horizontal == null)
                _horizontal = CreateRectangle();
            if (_vertical == null)
                _vertical = CreateRectangle();
            _horizontal.Visibility = ComputedHorizontalScrollBarVisibility;
            _vertical.Visibility = ComputedVerticalScrollBarVisibility;
            // Thumb position and length are proportional to the offset and viewport over the
            // extent. For example, with an extent of 1000, a viewport of 250, an offset of 500 and
            // a height of 400, the thumb starts at 200 and is 100 long. A zero extent skips
            // arranging to avoid dividing by zero.
            if (ExtentHeight > 0)
                _vertical.Arrange(new Rect(
                    finalSize.Width-BarWidth-BarMargin, VerticalOffset / ExtentHeight * finalSize.Height,
                    BarWidth, ViewportHeight / ExtentHeight * finalSize.Height));
            if (ExtentWidth > 0)
                _horizontal.Arrange(new Rect(
                    HorizontalOffset / ExtentWidth * finalSize.Width, finalSize.Height - BarWidth - BarMargin,
                    ViewportWidth / ExtentWidth * finalSize.Width, BarWidth));
            return base.ArrangeOverride(finalSize);
        }

        private Rectangle CreateRectangle()
        {
            var r = new Rectangle();
            r.SetBinding(Rectangle.FillProperty, new Binding() { Source = this, Path = new PropertyPath("Brush")  });
            Children.Add(r);
            return r;
        }
    }

    /// <summary>
    /// Scrolling host that measures its child unconstrained, clips to its own bounds and shifts the
    /// child by the offsets. It publishes extent, viewport and visibility values for ScrollBars to
    /// bind to.
    /// </summary>
    public class ScrollPresenter : Panel
    {
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyProperty.Register("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollPresenter), new PropertyMetadata(ScrollBarVisibility.Auto, (s, e) => (s as Panel).InvalidateMeasure()));

        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.Register("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollPresenter), new PropertyMetadata(ScrollBarVisibility.Auto, (s, e) => (s as Panel).InvalidateMeasure()));

        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(ScrollPresenter), new PropertyMetadata(TextWrapping.Wrap, (s, e) => (s as Panel).InvalidateMeasure()));

        public static readonly DependencyProperty ViewportWidthProperty = DependencyProperty.Register("ViewportWidth", typeof(double), typeof(ScrollPresenter), new PropertyMetadata(0.0));

        public static readonly DependencyProperty ViewportHeightProperty = DependencyProperty.Register("ViewportHeight", typeof(double), typeof(ScrollPresenter), new PropertyMetadata(0.0));

        public static readonly DependencyProperty ExtentWidthProperty = DependencyProperty.Register("ExtentWidth", typeof(double), typeof(ScrollPresenter), new PropertyMetadata(0.0));

        public static readonly DependencyProperty ExtentHeightProperty = DependencyProperty.Register("ExtentHeight", typeof(double), typeof(ScrollPresenter), new PropertyMetadata(0.0));

        public static readonly DependencyProperty ScrollableWidthProperty = DependencyProperty.Register("ScrollableWidth", typeof(double), typeof(ScrollPresenter), new PropertyMetadata(0.0));

        public static readonly DependencyProperty ScrollableHeightProperty = DependencyProperty.Register("ScrollableHeight", typeof(double), typeof(ScrollPresenter), new PropertyMetadata(0.0));

        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(ScrollPresenter), new PropertyMetadata(0.0, (s, e) => { var sp = s as ScrollPresenter; sp.InvalidateArrange(); }));

        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(ScrollPresenter), new PropertyMetadata(0.0, (s, e) => { var sp = s as ScrollPresenter; sp.InvalidateArrange(); }));

        public static readonly DependencyProperty ComputedHorizontalScrollBarVisibilityProperty = DependencyProperty.Register("ComputedHorizontalScrollBarVisibility", typeof(Visibility), typeof(ScrollPresenter), new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty ComputedVerticalScrollBarVisibilityProperty = DependencyProperty.Register("ComputedVerticalScrollBarVisibility", typeof(Visibility), typeof(ScrollPresenter), new PropertyMetadata(Visibility.Visible));


        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
            set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        public double ViewportWidth
        {
            get { return (double)GetValue(ViewportWidthProperty); }
            private set { SetValue(ViewportWidthProperty, value); }
        }

        public double ViewportHeight
        {
            get { return (double)GetValue(ViewportHeightProperty); }
            private set { SetValue(ViewportHeightProperty, value); }
        }

        public double ExtentWidth
        {
            get { return (double)GetValue(ExtentWidthProperty); }
            private set { SetValue(ExtentWidthProperty, value); }
        }

        public double ExtentHeight
        {
            get { return (double)GetValue(ExtentHeightProperty); }
            private set { SetValue(ExtentHeightProperty, value); }
        }

        public double ScrollableWidth
        {
            get { return (double)GetValue(ScrollableWidthProperty); }
            private set { SetValue(ScrollableWidthProperty, value); }
        }

        public double ScrollableHeight
        {
            get { return (double)GetValue(ScrollableHeightProperty); }
            private set { SetValue(ScrollableHeightProperty, value); }
        }

        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }

        public Visibility ComputedHorizontalScrollBarVisibility
        {
            get { return (Visibility)GetValue(ComputedHorizontalScrollBarVisibilityProperty); }
            set { SetValue(ComputedHorizontalScrollBarVisibilityProperty, value); }
        }

        public Visibility ComputedVerticalScrollBarVisibility
        {
            get { return (Visibility)GetValue(ComputedVerticalScrollBarVisibilityProperty); }
            set { SetValue(ComputedVerticalScrollBarVisibilityProperty, value); }
        }
                

        /// <summary>
        /// Guards against layout oscillation, where showing the vertical bar changes the wrapping
        /// and then the need for the bar. It is reset after every completed layout pass.
        /// </summary>
        private bool _triedWithoutScroll;
        /// <summary>
        /// Width offered by the parent, saved before the child is measured. C1PagesPanel reads it
        /// because the child itself is measured with infinite width.
        /// </summary>
        internal double AvailableWidth { get; private set; }

        public ScrollPresenter()
        {
            LayoutUpdated += (s, e) => _triedWithoutScroll = false;
        }

        public event EventHandler Arranged;

        public void ScrollIntoView(Rect r)
        {
            // Scrolls the least needed to bring r into view. The left and top edges win when r is
            // larger than the viewport.
            if (HorizontalOffset > r.Left)
            {
                HorizontalOffset = r.Left;
            }
            else if (HorizontalOffset < r.Right - ViewportWidth)
            {
                HorizontalOffset = r.Right - ViewportWidth;
            }
            if (VerticalOffset > r.Top)
            {
                VerticalOffset = r.Top;
            }
            else if (VerticalOffset < r.Bottom - ViewportHeight && ViewportHeight > 0)
            {
                VerticalOffset = r.Bottom - ViewportHeight;
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // A width change forces a re-measure of the nested text presenter or pages panel.
            // Their own measure may be cached, since the unbounded size given to them does not
            // change.
            if (AvailableWidth != availableSize.Width)
            {
                InvalidateMeasure(this);
            }
            AvailableWidth = availableSize.Width;
            Size extent = new Size();
            foreach (UIElement element in Children)
            {
                element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                var s = element.DesiredSize;
                // Only the last child decides the extent. Sizes are rounded up so fractional
                // content does not cause a bar for under a pixel.
                extent = new Size(Math.Ceiling(s.Width), Math.Ceiling(element.DesiredSize.Height));
            }


            // Once the bar has been collapsed in a pass, it may only be recomputed while still
            // collapsed. A visible bar is not hidden again until the next LayoutUpdated.
            _triedWithoutScroll = _triedWithoutScroll || (ComputedVerticalScrollBarVisibility == Visibility.Collapsed);
            if (!_triedWithoutScroll || ComputedVerticalScrollBarVisibility == Visibility.Collapsed)
            {
                ComputedVerticalScrollBarVisibility = ComputeVisibility(VerticalScrollBarVisibility, availableSize.Height, extent.Height);
            }
            // The reported size is clamped to the space available; the overflow is reached by
            // scrolling.
            extent.Width = Math.Min(availableSize.Width, extent.Width);
            extent.Height = Math.Min(availableSize.Height, extent.Height);
            return extent;
        }

        /// <summary>
        /// Walks the visual tree down to the first presenter or pages panel on each branch and
        /// stops there. Deeper descendants are left to them.
        /// </summary>
        private void InvalidateMeasure(UIElement element)
        {
            var p = element as C1RichTextPresenter;
            if (p != null)
            {
                p.InvalidateMeasure();
                return;
            }
            var p1 = element as C1PagesPanel;
            if (p1 != null)
            {
                p1.InvalidateMeasure();
                return;
            }

            int n = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < n; i++)
            {
                UIElement child = VisualTreeHelper.GetChild(element, i) as UIElement;
                if (child != null)
                {
                    InvalidateMeasure(child);
                }
            }
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // Clips content that extends past the viewport.
            var g = new RectangleGeometry() { Rect = new Rect(new Point(), arrangeSize) };
            this.Clip = g;
            // If content shrank below the current offset, the offset is clamped and the child
            // arranged again. The second pass always ends, since then offset equals
            // ScrollableHeight.
            while (true)
            {
                double offset = VerticalOffset;
                foreach (UIElement element in Children)
                {
                    // Offsets are rounded to whole pixels so text is not drawn blurred at
                    // fractional positions.
                    Point listLocation = new Point(-Math.Round(HorizontalOffset), -Math.Round(offset));
                    // Never arranged smaller than the viewport, so short content still fills it.
                    element.Arrange(new Rect(listLocation, new Size(Math.Max(element.DesiredSize.Width, arrangeSize.Width), Math.Max(element.DesiredSize.Height, arrangeSize.Height))));
                    ExtentWidth = element.RenderSize.Width;
                    ExtentHeight = element.RenderSize.Height;
                }
                ViewportWidth = arrangeSize.Width;
                ViewportHeight = arrangeSize.Height;
                ComputedHorizontalScrollBarVisibility = ComputeVisibility(HorizontalScrollBarVisibility, ViewportWidth, ExtentWidth);
                // According to msdn, the scrollable size must be at lease 0  
                ScrollableWidth = Math.Max(ExtentWidth - ViewportWidth, 0);
                ScrollableHeight = Math.Max(ExtentHeight - ViewportHeight, 0);
                // Only the vertical offset is clamped; the horizontal offset is not checked
                // against ScrollableWidth.
                if (offset <= ScrollableHeight)
                {
                    break;
                }
                else
                {
                    VerticalOffset = ScrollableHeight;
                }
            }
            if (Arranged != null)
            {
                Arranged(this, EventArgs.Empty);
            }
            return arrangeSize;
        }

        private static Visibility ComputeVisibility(ScrollBarVisibility scrollVisibility, double size, double contentSize)
        {
            // Visible always shows the bar, Auto only when content exceeds the size, and Hidden or
            // Disabled never.
            return ((scrollVisibility == ScrollBarVisibility.Visible) || ((scrollVisibility == ScrollBarVisibility.Auto) && (size < contentSize))) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
