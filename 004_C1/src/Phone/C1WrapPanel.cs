using System;
using System.Windows;
using System.Windows.Controls;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Lays its children out one after another and starts a new line when a line is full or a
    /// child asks for a line break before or after it.
    /// </summary>
    public class C1WrapPanel : Panel
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(C1WrapPanel), new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.Register("ItemWidth", typeof(double), typeof(C1WrapPanel), new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register("ItemHeight", typeof(double), typeof(C1WrapPanel), new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty BreakLineProperty = DependencyProperty.RegisterAttached("BreakLine", typeof(BreakLine), typeof(C1WrapPanel), new FrameworkPropertyMetadata(BreakLine.None, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of each child (NaN for its own width).
        /// </summary>
        public double ItemWidth
        {
            get { return (double)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the height of each child (NaN for its own height).
        /// </summary>
        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }

        public static BreakLine GetBreakLine(DependencyObject element)
        {
            return (BreakLine)element.GetValue(BreakLineProperty);
        }

        public static void SetBreakLine(DependencyObject element, BreakLine value)
        {
            element.SetValue(BreakLineProperty, value);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var childConstraint = new Size(double.IsNaN(ItemWidth) ? constraint.Width : ItemWidth, double.IsNaN(ItemHeight) ? constraint.Height : ItemHeight);
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(childConstraint);
            }
            return Layout(constraint, false);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Layout(finalSize, true);
            return finalSize;
        }

        // places the children line by line; u runs along a line, v across the lines
        private Size Layout(Size size, bool arrange)
        {
            bool horizontal = Orientation == Orientation.Horizontal;
            double limit = horizontal ? size.Width : size.Height;
            double u = 0, v = 0, lineThickness = 0, extent = 0;
            int lineStart = 0;
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                var child = InternalChildren[i];
                var itemSize = GetItemSize(child);
                double length = horizontal ? itemSize.Width : itemSize.Height;
                var breakLine = GetBreakLine(child);
                bool breakBefore = u > 0 && (u + length > limit || (breakLine & BreakLine.Before) != 0
                    || i > 0 && (GetBreakLine(InternalChildren[i - 1]) & BreakLine.After) != 0);
                if (breakBefore)
                {
                    if (arrange)
                    {
                        ArrangeLine(lineStart, i, v, lineThickness, horizontal);
                    }
                    v += lineThickness;
                    u = lineThickness = 0;
                    lineStart = i;
                }
                u += length;
                extent = Math.Max(extent, u);
                lineThickness = Math.Max(lineThickness, horizontal ? itemSize.Height : itemSize.Width);
            }
            if (arrange)
            {
                ArrangeLine(lineStart, InternalChildren.Count, v, lineThickness, horizontal);
            }
            v += lineThickness;
            return horizontal ? new Size(extent, v) : new Size(v, extent);
        }

        private void ArrangeLine(int start, int end, double v, double thickness, bool horizontal)
        {
            double u = 0;
            for (int i = start; i < end; i++)
            {
                var child = InternalChildren[i];
                var itemSize = GetItemSize(child);
                child.Arrange(horizontal ? new Rect(u, v, itemSize.Width, thickness) : new Rect(v, u, thickness, itemSize.Height));
                u += horizontal ? itemSize.Width : itemSize.Height;
            }
        }

        private Size GetItemSize(UIElement child)
        {
            return new Size(double.IsNaN(ItemWidth) ? child.DesiredSize.Width : ItemWidth, double.IsNaN(ItemHeight) ? child.DesiredSize.Height : ItemHeight);
        }
    }
}
