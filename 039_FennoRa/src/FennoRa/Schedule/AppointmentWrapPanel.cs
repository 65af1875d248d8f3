using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Represents the wrap panel for <see cref="Appointment"/>
    /// </summary>
    public class AppointmentWrapPanel : C1WrapPanel
    {
        /// <summary>
        /// Set when arrangement gives any child less width than it asked for. It is reset at the
        /// start of every arrange pass.
        /// </summary>
        internal bool _clipped;

        /// <summary>
        /// Gets a value whether last child will automatically dock to the end of the panel.
        /// </summary>
        public bool DockLastChildToEnd
        {
            get { return (bool)GetValue(DockLastChildToEndProperty); }
            set { SetValue(DockLastChildToEndProperty, value); }
        }

        /// <summary>
        /// <see cref="DependencyProperty"/> that identifies <see cref="DockLastChildToEnd"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DockLastChildToEndProperty =
            DependencyProperty.Register("DockLastChildToEnd", typeof(bool), typeof(AppointmentWrapPanel), new PropertyMetadata(false, OnDockLastChildToEndChanged));

        /// <summary>
        /// Docking only changes arrangement, not measurement, so invalidating the arrange pass is
        /// enough.
        /// </summary>
        static void OnDockLastChildToEndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var apl = (AppointmentWrapPanel)d;
            apl.InvalidateArrange();
        }

        /// <summary>
        /// Content arrangement.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            _clipped = false;

            if (Orientation == Orientation.Vertical)
            {
                int firstInLine = 0;
                // A NaN ItemWidth or ItemHeight means each child's DesiredSize is used instead.
                double itemWidth = ItemWidth, itemHeight = ItemHeight;        // size have already been measured, use measured values here.
                double accumY = 0;
                var size = new Size();

                bool useItemWidth = !double.IsNaN(itemWidth);
                bool useItemHeight = !double.IsNaN(itemHeight);

                int arrangeIndex = 0;                  // This is the current index for the item
                int arrangeCount = Children.Count;

                UIElement dockedChild = null;
                Rect exclude = Rect.Empty;

                // arrangeIndex is still 0 here, so this only checks that there is at least one
                // child.
                if (DockLastChildToEnd && arrangeIndex < arrangeCount)
                {
                    // arrange the last child to the end of the last line,
                    // excluding the area (as a Rect) in arrange logic
                    var last = Children[arrangeCount - 1];
                    if (last.Visibility == Visibility.Visible)
                    {
                        dockedChild = last;
                        arrangeCount--;
                        // The last child is pinned to the bottom-right corner. For example, a
                        // 200x100 panel and a 50x20 child give x=150, y=80, and
                        // exclude=(150,80,50,20). A child larger than the panel gets x=0 or y=0.
                        double x = Math.Max(0, finalSize.Width - dockedChild.DesiredSize.Width);
                        double y = Math.Max(0, finalSize.Height - dockedChild.DesiredSize.Height);
                        exclude = new Rect(x, y, Math.Max(0, finalSize.Width - x), Math.Max(0, finalSize.Height - y));
                        dockedChild.Arrange(exclude);
                    }
                }

                for (; arrangeIndex < arrangeCount; arrangeIndex++)
                {
                    var child = Children[arrangeIndex];

                    if (child.Visibility != Visibility.Visible)
                        continue;

                    double sizeX = useItemWidth ? itemWidth : child.DesiredSize.Width;
                    double sizeY = useItemHeight ? itemHeight : child.DesiredSize.Height;     // need to meet vertical size as well. 

                    // The item would run into the docked area. Wrapping stops, and the remaining
                    // items join the current line, where arrangeLine squeezes them against
                    // exclude.X.
                    if (!exclude.IsEmpty && accumY + size.Height + sizeY > exclude.Y && size.Width + sizeX > exclude.X)
                    {
                        if (size.Height == 0 && size.Width == 0)
                        {
                            size = new Size(exclude.X, sizeY);
                        }

                        // just reach exclude area, arrange line and exit.
                        break;
                    }
                    else if (size.Width + sizeX > finalSize.Width) // need to switch to another line
                    {
                        // There is no room for another line. The remaining items stay on the
                        // current line and are clipped to the panel width.
                        if (accumY + size.Height + sizeY > finalSize.Height) // next line will exceed panel bounds, exit
                        {
                            break;
                        }

                        // Arranges items from firstInLine up to, but not including, arrangeIndex
                        // at the current vertical offset.
                        arrangeLine(accumY, size.Height, firstInLine, arrangeIndex, useItemWidth, itemWidth, finalSize, Rect.Empty);

                        accumY += size.Height;
                        size = new Size(sizeX, sizeY);

                        // we need to break the line if the item we want to add width larger than width available
                        if (sizeX > finalSize.Width)
                        {
                            // An item wider than the panel gets a line of its own and is clipped
                            // to the panel width. The next line starts after it.
                            arrangeLine(accumY, sizeY, arrangeIndex, arrangeIndex + 1, useItemWidth, itemWidth, finalSize, Rect.Empty);
                            accumY += sizeY;
                            size = new Size();
                            firstInLine = arrangeIndex + 1;
                            continue;
                        }

                        firstInLine = arrangeIndex;
                    }
                    else // continue to accumulate a line
                    {
                        size.Width += sizeX;
                        size.Height = Math.Max(sizeY, size.Height);
                    }
                }

                // arrange the line if it's not empty
                if (firstInLine < Children.Count)
                {
                    // Ends at arrangeCount, so the docked child is never arranged twice. Passing
                    // exclude clips items that reach the docked area.
                    arrangeLine(accumY, size.Height, firstInLine, arrangeCount, useItemWidth, itemWidth, finalSize, exclude);
                }

                return finalSize;
            }
            else
            {
                // Horizontal orientation uses the base layout, so DockLastChildToEnd has no effect
                // there.
                return base.ArrangeOverride(finalSize);
            }
        }

        private void arrangeLine(double y, double height, int start, int end, bool useItemWidth, double itemWidth, Size constraint, Rect exclude)
        {
            double x = 0;
            // Cuts the line at the panel bottom. For example, y=90, height=20 and a panel height
            // of 100 give 10. The result is never negative.
            double insideHeight = Math.Max(0, y + height > constraint.Height ? constraint.Height - y : height);

            for (int i = start; i < end; i++)
            {
                var child = Children[i];
                if (child.Visibility != Visibility.Visible)
                    continue;

                double sizeX = useItemWidth ? itemWidth : child.DesiredSize.Width;
                // adjust the location if required:
                if (!exclude.IsEmpty && x + sizeX > exclude.X && y + height > exclude.Y)
                {
                    sizeX = exclude.X - x;
                    _clipped = true;
                    sizeX = Math.Max(0, sizeX);
                }
                else if (x + sizeX > constraint.Width) // still need to clip when the exclude region is empty
                {
                    sizeX = constraint.Width - x;
                    _clipped = true;
                    sizeX = Math.Max(0, sizeX);
                }

                // Every child in a line gets the full line height, not just its own height.
                child.Arrange(new Rect(x, y, sizeX, insideHeight));
                x += sizeX;
            }
        }

        /// <summary>
        /// Measures the child elements of a <see cref="C1WrapPanel"/> in anticipation of 
        /// arranging them during the <see cref="ArrangeOverride(Size)"/> pass.
        /// </summary>
        /// <param name="constraint">An upper limit <see cref="T:System.Windows.Size"/>
        /// that should not be exceeded.
        /// </param>
        /// <returns>The <see cref="T:System.Windows.Size"/> that represents the desired size of the element.
        /// </returns>
        protected override Size MeasureOverride(Size constraint)
        {
            if (Orientation == Orientation.Vertical)
            {
                // optimization: no need to try to measure each child if we don't know about the panel space
                if (double.IsInfinity(constraint.Height) || double.IsInfinity(constraint.Width))
                {
                    return base.MeasureOverride(constraint);
                }

                var children = Children;

                var childrenCount = children.Count;
                for (int i = 0; i < childrenCount; i++)
                {
                    var child = children[i];

                    if (child.Visibility == Visibility.Visible)
                        child.Measure(constraint);
                }

                // this is very important optimization:
                // no need to retrieve actual size of each child
                // we do only know that we want this size for our bounds:
                return constraint;
            }

            return base.MeasureOverride(constraint);
        }
    }
}
