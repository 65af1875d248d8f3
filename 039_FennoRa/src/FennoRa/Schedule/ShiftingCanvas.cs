using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Represents a panel with the children pinned to the starting top left corner or to the top right corner, depending on
    /// visibility of that corner for the containing ScrollViewer. <see cref="ShiftingCanvas"/> behaves like a <see cref="Canvas"/>,
    /// but it's MinWidth is set to the width of the content.
    /// </summary>
    public class ShiftingCanvas : Canvas
    {
        /// <summary>
        /// Identifies the <see cref="HorizontalContentAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalContentAlignmentProperty =
            DependencyProperty.Register("HorizontalContentAlignment", typeof(HorizontalAlignment), typeof(ShiftingCanvas),
            new PropertyMetadata(HorizontalAlignment.Left));

        /// <summary>
        /// The scroll viewer whose scrolling repositions the children. It is null when not
        /// attached.
        /// </summary>
        private ScrollViewer _scv;

        /// <summary>
        /// Gets or sets the horizontal alignment of the children.
        /// </summary>
        public HorizontalAlignment HorizontalContentAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); }
            set { SetValue(HorizontalContentAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets or sets how many containing <see cref="ScrollViewer"/> controls should be skipped before applying positioning based on scrolling changes.
        /// </summary>
        public int SkipScrollViewers { get; set; }

        /// <summary>
        /// Creates a new instance of the <see cref="ShiftingCanvas"/> class.
        /// </summary>
        public ShiftingCanvas()
        {
            Loaded += new RoutedEventHandler(ShiftingCanvas_Loaded);
            Unloaded += new RoutedEventHandler(ShiftingCanvas_Unloaded);
            SkipScrollViewers = 0;
        }

        void ShiftingCanvas_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_scv != null)
            {
                _scv.LayoutUpdated -= new EventHandler(scv_LayoutUpdated);
                _scv = null;
            }
        }

        /// <summary>
        /// MinWidth grows to the widest child's ActualWidth. Walking up the tree, the first
        /// SkipScrollViewers scroll viewers and any with a hidden or disabled horizontal scroll bar
        /// are passed over, and the first remaining one is attached. If none is found, positions
        /// are never updated.
        /// </summary>
        void ShiftingCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            var coll = Children;
            foreach (FrameworkElement el in coll)
            {
                el.InvalidateMeasure();
                if (ActualWidth < el.ActualWidth && MinWidth < el.ActualWidth)
                {
                    MinWidth = el.ActualWidth;
                }
            }
            int skipped = 0;
            for (var r = VTreeHelper.GetParentOfType(this, typeof(ScrollViewer)) as ScrollViewer; r != null; )
            {
                skipped++;
                if (skipped <= SkipScrollViewers ||
                    r.HorizontalScrollBarVisibility == ScrollBarVisibility.Hidden
                    || r.HorizontalScrollBarVisibility == ScrollBarVisibility.Disabled)
                    r = (ScrollViewer)VTreeHelper.GetParentOfType(r, typeof(ScrollViewer), this);
                else
                {
                    _scv = r;
                    _scv.LayoutUpdated += new EventHandler(scv_LayoutUpdated);
                    UpdatePostitions();
                    return;
                }
            }
        }

        void scv_LayoutUpdated(object sender, EventArgs e)
        {
            UpdatePostitions();
        }

        /// <summary>
        /// left and right are the canvas edges in the scroll viewer's coordinates, and scVW is the
        /// visible width.
        /// </summary>
        private void UpdatePostitions()
        {
            try
            {
                GeneralTransform gt = this.TransformToVisual(_scv);
                var coll = Children;
                double left, right, scVW;
                left = gt.Transform(new Point(0, 0)).X;
                right = gt.Transform(new Point(ActualWidth, 0)).X;
                scVW = _scv.ViewportWidth;
                foreach (FrameworkElement c in coll)
                {
                    if (c.Visibility == Visibility.Collapsed)
                        continue;

                    double dx = 0;

                    if (HorizontalContentAlignment == HorizontalAlignment.Left)
                    {
                        // display starting point
                        if (left < 0 && right > 0)
                        {
                            // Shifts the child to the visible start, e.g. with left = -100 it
                            // moves 100 px right. If the child no longer fits in what is left
                            // (canvas 300, child 250: 300 - 100 = 200 < 250), its position is left
                            // unchanged.
                            dx = -left;
                            if (ActualWidth - dx < c.ActualWidth)
                                continue;
                        }
                    }
                    else
                    {
                        // display end point
                        dx = ActualWidth - c.ActualWidth;
                        if (left < scVW && right > scVW)
                        {
                            // The child is pulled left by the part hidden past the viewport, but
                            // never below 0. For example, with canvas 300, child 80, viewport 200,
                            // left 0 and right 300: 220 - 100 = 120.
                            dx -= (right - scVW);
                            if (dx < 0)
                                dx = 0;
                        }
                    }
                    c.SetValue(Canvas.LeftProperty, dx);
                }
            }
            catch (SystemException)
            {
                // sometimes "General Exception" SystemException, floating point underflow, shows up
                ShiftingCanvas_Unloaded(null, null);
            }
        }

    }
}
