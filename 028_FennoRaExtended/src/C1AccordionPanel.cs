/*
 * Stacks C1AccordionItem children one after another along the axis set by ExpandDirection, each
 * one stretched across the panel. Measure and arrange first pass sizes through OrientedSize, so
 * the code works in a vertical frame where Height is the stacking axis, and converts back on the
 * way out. Collapsed items get their natural height. Expanded items get either their natural
 * height or, with Fill, an equal share of the space the collapsed items leave. ArrangeOverride
 * reads the DesiredSize values that measure set, and a change to Fill or ExpandDirection
 * invalidates measure.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.Extended
{
    /// <summary>
    /// Internal panel for C1Accordion control. 
    /// </summary>
    public class C1AccordionPanel : Panel
    {

        #region // Methods

        #region // Override Methods

        protected override Size MeasureOverride(Size availableSize)
        {
            bool fill = this.Fill; // cache dependency property.

            double maxWidth = 0.0;
            double heightSum = 0.0;

            availableSize = this.OrientedSize(availableSize);
            // This is the space left on the stacking axis after the collapsed items; it can go
            // negative, or stay infinite when the panel is offered unlimited height.
            double paneHeight = availableSize.Height; 

            // Every child must be a C1AccordionItem, since the foreach casts each one.
            foreach (C1AccordionItem item in this.Children)
            {
                if (!item.IsExpanded)
                {
                    // Collapsed items are offered unlimited height, so DesiredSize reports their
                    // natural height.
                    Size questSize = new Size(availableSize.Width, double.PositiveInfinity);
                    item.Measure(this.OrientedSize(questSize));
                    Size itemSize = this.OrientedSize(item.DesiredSize);
                    maxWidth = Math.Max(maxWidth, itemSize.Width);
                    heightSum += itemSize.Height;
                    paneHeight -= itemSize.Height;
                }
            }

            // With Fill, expanded items are offered equal shares of the remainder. The remainder is
            // clamped to 0 when collapsed items already overflow.
            int expandedCount = this.Children.Cast<C1AccordionItem>().Count(item => item.IsExpanded);
            // For example, an available height of 300 with collapsed items of 40 and 40 leaves
            // 220, so two expanded items are offered 110 each; Max(1, …) keeps the division
            // defined when nothing is expanded.
            double fillHeight = Math.Max(0.0, paneHeight) / Math.Max(1, expandedCount);
            foreach (C1AccordionItem item in this.Children)
            {
                if (item.IsExpanded)
                {
                    // Without Fill the offer is unbounded, so expanded items report their full
                    // content height.
                    double height = fill ? fillHeight : double.PositiveInfinity;
                    var maxSize = this.OrientedSize(new Size(availableSize.Width, height));
                    item.Measure(maxSize);

                    Size itemSize = this.OrientedSize(item.DesiredSize);
                    maxWidth = Math.Max(maxWidth, itemSize.Width);
                    heightSum += itemSize.Height;
                }
            }

            // Width is the widest child and height is the plain sum, which can exceed the
            // available height when content overflows.
            var newSize = new Size(maxWidth, heightSum);
            return this.OrientedSize(newSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            bool fill = this.Fill; // Cache dependency property.
            double y = 0.0;
            finalSize = this.OrientedSize(finalSize);

            // Collapsed items keep their measured height. Under Fill expanded items share the
            // remainder equally, e.g. a final height of 300 with collapsed items of 40 and 40 gives
            // 220 to a single expanded item. Without Fill, expanded items use their desired height.
            double fixedHeightSum = this.Children.Cast<C1AccordionItem>().Where(item => !item.IsExpanded).Sum(item => this.OrientedSize(item.DesiredSize).Height);
            int expandedCount = this.Children.Cast<C1AccordionItem>().Count(item => item.IsExpanded);
            double fillHeight = Math.Max(0.0, finalSize.Height - fixedHeightSum) / Math.Max(1, expandedCount);

            foreach (C1AccordionItem item in this.Children)
            {
                double height = (item.IsExpanded && fill) ? fillHeight : this.OrientedSize(item.DesiredSize).Height;
                Size itemFinalSize = new Size(finalSize.Width, height);

                // Items are placed from the start of the axis in child order. Up is handled
                // exactly like Down, since orientation only swaps coordinates and never reverses
                // order.
                item.Arrange(new Rect(this.OrientedPoint(new Point(0.0, y)), this.OrientedSize(itemFinalSize)));
                y += itemFinalSize.Height;
            }

            // The panel claims the whole final size, even when the items take less.
            return this.OrientedSize(finalSize);
        }
        #endregion

        #region // Oriented Size/Point Methods
        // Reorient Size by Expand Direction.
        private Size OrientedSize(Size size)
        {
            // Down and Up keep the size as it is, and any other direction swaps width and height.
            // The swap undoes itself, so the same call converts back out of the vertical frame.
            return ((this.ExpandDirection == C1ExpandDirection.Down || this.ExpandDirection == C1ExpandDirection.Up) ? size : new Size(size.Height, size.Width));
        }

        // Reorient Point by Expand Direction.
        private Point OrientedPoint(Point point)
        {
            return ((this.ExpandDirection == C1ExpandDirection.Down || this.ExpandDirection == C1ExpandDirection.Up) ? point : new Point(point.Y, point.X));
        }
        #endregion

        #endregion

        #region // DependencyProperty

        #region // Fill
        /// <summary>
        /// No explicit default is given, so Fill starts as false and expanded items take their
        /// natural height.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(bool), typeof(C1AccordionPanel),
                    new PropertyMetadata(OnFillPropertyChanged));

        public bool Fill
        {
            get { return (bool)GetValue(FillProperty); }
            set { this.SetValue(FillProperty, value); }
        }

        private static void OnFillPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as C1AccordionPanel;
            var oldValue = (bool)e.OldValue;
            var newValue = (bool)e.NewValue;

            if (newValue != oldValue)
            {
                // Invalidating measure also leads to a new arrange, where the fill heights are
                // worked out again.
                panel.InvalidateMeasure();
            }
        }
        #endregion

        #region // ExpandDirection
        public static readonly DependencyProperty ExpandDirectionProperty =
            DependencyProperty.Register("ExpandDirection", typeof(C1ExpandDirection), typeof(C1AccordionPanel),
                new PropertyMetadata(C1ExpandDirection.Down, OnExpandDirectionPropertyChanged));


        public C1ExpandDirection ExpandDirection
        {
            get { return (C1ExpandDirection)GetValue(ExpandDirectionProperty); }
            set { this.SetValue(ExpandDirectionProperty, value); }
        }

        private static void OnExpandDirectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as C1AccordionPanel;
            var oldValue = (C1ExpandDirection)e.OldValue;
            var newValue = (C1ExpandDirection)e.NewValue;

            if (newValue != oldValue)
            {
                // A direction change flips the axes used by both passes, so layout is redone from
                // measure.
                panel.InvalidateMeasure();
            }
        }
        #endregion
        #endregion
    }
}
