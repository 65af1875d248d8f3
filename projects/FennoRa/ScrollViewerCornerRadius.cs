using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FennoRa
{
    /// <summary>
    /// A part of a scroll viewer's template that shapes a piece of the template after the rounded
    /// corners of the scroll viewer: it reads <see cref="CornerRadius"/> (and which scroll bars
    /// show) and gives an output that a part of the template binds to.
    /// </summary>
    public abstract class ScrollViewerCornerRadiusBase : FrameworkElement
    {
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(ScrollViewerCornerRadiusBase), new PropertyMetadata(new CornerRadius(), OnInputChanged));
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.Register("VerticalScrollBarVisibility", typeof(Visibility), typeof(ScrollViewerCornerRadiusBase), new PropertyMetadata(Visibility.Collapsed, OnInputChanged));
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyProperty.Register("HorizontalScrollBarVisibility", typeof(Visibility), typeof(ScrollViewerCornerRadiusBase), new PropertyMetadata(Visibility.Collapsed, OnInputChanged));

        protected ScrollViewerCornerRadiusBase()
        {
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Gets or sets the corner radius of the scroll viewer.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public Visibility VerticalScrollBarVisibility
        {
            get { return (Visibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        public Visibility HorizontalScrollBarVisibility
        {
            get { return (Visibility)GetValue(HorizontalScrollBarVisibilityProperty); }
            set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }

        /// <summary>
        /// Computes the output from the inputs.
        /// </summary>
        protected abstract void Update();

        protected static void OnInputChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ScrollViewerCornerRadiusBase)d).Update();
        }
    }

    /// <summary>
    /// Gives the corner radius of the content of a scroll viewer: the corners next to a shown
    /// scroll bar are square.
    /// </summary>
    public class ScrollViewerCornerRadiusBuilder : ScrollViewerCornerRadiusBase
    {
        public static readonly DependencyProperty OutputProperty = DependencyProperty.Register("Output", typeof(CornerRadius), typeof(ScrollViewerCornerRadiusBuilder), new PropertyMetadata(new CornerRadius()));

        public CornerRadius Output
        {
            get { return (CornerRadius)GetValue(OutputProperty); }
            set { SetValue(OutputProperty, value); }
        }

        protected override void Update()
        {
            var r = CornerRadius;
            bool vertical = VerticalScrollBarVisibility == Visibility.Visible;
            bool horizontal = HorizontalScrollBarVisibility == Visibility.Visible;
            Output = new CornerRadius(r.TopLeft, vertical ? 0 : r.TopRight, vertical || horizontal ? 0 : r.BottomRight, horizontal ? 0 : r.BottomLeft);
        }
    }

    /// <summary>
    /// Gives the corner radius of a scroll bar of a scroll viewer: it takes the corners of the
    /// side that it lies on, except the corner that it shares with the other scroll bar.
    /// </summary>
    public class ScrollBarCornerRadiusBuilder : ScrollViewerCornerRadiusBase
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(ScrollBarCornerRadiusBuilder), new PropertyMetadata(Orientation.Vertical, OnInputChanged));
        public static readonly DependencyProperty OutputProperty = DependencyProperty.Register("Output", typeof(CornerRadius), typeof(ScrollBarCornerRadiusBuilder), new PropertyMetadata(new CornerRadius()));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public CornerRadius Output
        {
            get { return (CornerRadius)GetValue(OutputProperty); }
            set { SetValue(OutputProperty, value); }
        }

        protected override void Update()
        {
            var r = CornerRadius;
            if (Orientation == Orientation.Vertical)
            {
                bool corner = HorizontalScrollBarVisibility == Visibility.Visible;
                Output = new CornerRadius(0, r.TopRight, corner ? 0 : r.BottomRight, 0);
            }
            else
            {
                bool corner = VerticalScrollBarVisibility == Visibility.Visible;
                Output = new CornerRadius(0, 0, corner ? 0 : r.BottomRight, r.BottomLeft);
            }
        }
    }

    /// <summary>
    /// Gives the clip of the content of a scroll viewer: a rectangle of <see cref="ClipWidth"/>
    /// by <see cref="ClipHeight"/> with the rounded corners that are not next to a scroll bar.
    /// </summary>
    public class ScrollViewerContentPresenterClip : ScrollViewerCornerRadiusBase
    {
        public static readonly DependencyProperty ClipWidthProperty = DependencyProperty.Register("ClipWidth", typeof(double), typeof(ScrollViewerContentPresenterClip), new PropertyMetadata(0.0, OnInputChanged));
        public static readonly DependencyProperty ClipHeightProperty = DependencyProperty.Register("ClipHeight", typeof(double), typeof(ScrollViewerContentPresenterClip), new PropertyMetadata(0.0, OnInputChanged));
        public static readonly DependencyProperty OutputProperty = DependencyProperty.Register("Output", typeof(Geometry), typeof(ScrollViewerContentPresenterClip), new PropertyMetadata(null));

        public double ClipWidth
        {
            get { return (double)GetValue(ClipWidthProperty); }
            set { SetValue(ClipWidthProperty, value); }
        }

        public double ClipHeight
        {
            get { return (double)GetValue(ClipHeightProperty); }
            set { SetValue(ClipHeightProperty, value); }
        }

        public Geometry Output
        {
            get { return (Geometry)GetValue(OutputProperty); }
            set { SetValue(OutputProperty, value); }
        }

        protected override void Update()
        {
            var r = CornerRadius;
            bool vertical = VerticalScrollBarVisibility == Visibility.Visible;
            bool horizontal = HorizontalScrollBarVisibility == Visibility.Visible;
            double w = ClipWidth, h = ClipHeight;
            double tl = r.TopLeft, tr = vertical ? 0 : r.TopRight, br = vertical || horizontal ? 0 : r.BottomRight, bl = horizontal ? 0 : r.BottomLeft;
            var figure = new PathFigure { StartPoint = new Point(tl, 0), IsClosed = true };
            figure.Segments.Add(new LineSegment(new Point(w - tr, 0), false));
            figure.Segments.Add(new ArcSegment(new Point(w, tr), new Size(tr, tr), 0, false, SweepDirection.Clockwise, false));
            figure.Segments.Add(new LineSegment(new Point(w, h - br), false));
            figure.Segments.Add(new ArcSegment(new Point(w - br, h), new Size(br, br), 0, false, SweepDirection.Clockwise, false));
            figure.Segments.Add(new LineSegment(new Point(bl, h), false));
            figure.Segments.Add(new ArcSegment(new Point(0, h - bl), new Size(bl, bl), 0, false, SweepDirection.Clockwise, false));
            figure.Segments.Add(new LineSegment(new Point(0, tl), false));
            figure.Segments.Add(new ArcSegment(new Point(tl, 0), new Size(tl, tl), 0, false, SweepDirection.Clockwise, false));
            Output = new PathGeometry(new[] { figure });
        }
    }
}
