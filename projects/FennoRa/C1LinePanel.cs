/*
 * Holds two panels. C1LinePanel stacks its children along one axis with a fixed gap. C1HyperPanel
 * takes the arrangement of its C1WrapPanel base and animates each child from its previous position
 * to its new one. It remembers where each child was in a private attached property written after
 * every arrange, so the first arrange of a child only records its position.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FennoRa
{
    /// <summary>
    /// Lines its children up one after another with <see cref="Spacing"/> between them.
    /// </summary>
    public class C1LinePanel : Panel
    {
        /// <summary>
        /// Both properties set AffectsMeasure, so changing either re-runs measure and then arrange.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(C1LinePanel), new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty SpacingProperty = DependencyProperty.Register("Spacing", typeof(double), typeof(C1LinePanel), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            bool horizontal = Orientation == Orientation.Horizontal;
            double length = 0, thickness = 0;
            foreach (UIElement child in InternalChildren)
            {
                // The length along the line is unbounded so each child reports its natural length;
                // the cross axis is limited to the available size.
                child.Measure(horizontal ? new Size(double.PositiveInfinity, availableSize.Height) : new Size(availableSize.Width, double.PositiveInfinity));
                // A gap is counted after every child, collapsed ones included.
                length += (horizontal ? child.DesiredSize.Width : child.DesiredSize.Height) + Spacing;
                thickness = Math.Max(thickness, horizontal ? child.DesiredSize.Height : child.DesiredSize.Width);
            }
            // Removes the gap counted after the last child, and Max keeps an empty panel at 0
            // instead of −Spacing. Example: widths 30, 40 and 50 with Spacing 5 give 135 − 5 =
            // 130.
            length = Math.Max(0, length - Spacing);
            return horizontal ? new Size(length, thickness) : new Size(thickness, length);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            bool horizontal = Orientation == Orientation.Horizontal;
            double offset = 0;
            foreach (UIElement child in InternalChildren)
            {
                var size = child.DesiredSize;
                // Each child gets its desired length and the panel's full cross size. Nothing
                // wraps or shrinks when the total exceeds finalSize.
                child.Arrange(horizontal ? new Rect(offset, 0, size.Width, finalSize.Height) : new Rect(0, offset, finalSize.Width, size.Height));
                offset += (horizontal ? size.Width : size.Height) + Spacing;
            }
            return finalSize;
        }
    }

    /// <summary>
    /// Wraps its children in lines and, when the layout changes, moves each child to its new
    /// place in an animation instead of jumping there.
    /// </summary>
    public class C1HyperPanel : C1WrapPanel
    {
        public static readonly DependencyProperty AnimationDurationProperty = DependencyProperty.Register("AnimationDuration", typeof(Duration), typeof(C1HyperPanel), new PropertyMetadata(new Duration(TimeSpan.FromMilliseconds(300))));

        /// <summary>
        /// Gets or sets how long a child takes to move to its new place.
        /// </summary>
        public Duration AnimationDuration
        {
            get { return (Duration)GetValue(AnimationDurationProperty); }
            set { SetValue(AnimationDurationProperty, value); }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var size = base.ArrangeOverride(finalSize);
            foreach (UIElement child in InternalChildren)
            {
                // This is the offset the base arrange just gave the child, relative to this panel.
                var offset = VisualTreeHelper.GetOffset(child);
                // ReadLocalValue returns DependencyProperty.UnsetValue when nothing was stored,
                // and the as-cast turns that into null, so a child's first arrange starts no
                // animation.
                var last = child.ReadLocalValue(LastOffsetProperty) as Vector?;
                child.SetValue(LastOffsetProperty, offset);
                if (last.HasValue && last.Value != offset)
                {
                    var translate = child.RenderTransform as TranslateTransform;
                    if (translate == null)
                    {
                        // Any other kind of RenderTransform on the child is replaced by the new
                        // TranslateTransform.
                        child.RenderTransform = translate = new TranslateTransform();
                    }
                    // The animation starts at the old place relative to the new one and slides to
                    // 0. Example: moving from (0, 0) to (100, 20) animates X from −100 and Y from
                    // −20.
                    var from = last.Value - offset;
                    // BeginAnimation replaces any animation already running on that property.
                    translate.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(from.X, 0, AnimationDuration));
                    translate.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(from.Y, 0, AnimationDuration));
                }
            }
            return size;
        }

        /// <summary>
        /// This attached property is set on the children, not on the panel. Its default is never
        /// used, because the value is read with ReadLocalValue.
        /// </summary>
        private static readonly DependencyProperty LastOffsetProperty = DependencyProperty.RegisterAttached("LastOffset", typeof(Vector), typeof(C1HyperPanel), new PropertyMetadata(new Vector()));
    }
}
