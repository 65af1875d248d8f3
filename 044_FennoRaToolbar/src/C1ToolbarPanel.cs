using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.Toolbar
{
    /// <summary>
    /// Panel for arranging C1ToolbarGroup controls.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class C1ToolbarPanel : Panel
    {
        #region ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="C1ToolbarPanel" /> class.
        /// </summary>
        public C1ToolbarPanel()
        {           
        }
        #endregion

        /// <summary>
        /// Measure panel's child elements.
        /// </summary>
        /// <param name="availableSize">Size available for panel's child elements during the measure pass</param>
        /// <returns>Desired size for the panel</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Sum of the minimum widths of all children, so each child can leave room for the ones
            // after it.
            int count = this.Children.Count;
            double minWidths=0d;
            for (int i = 0; i < count; i++)
            {
                FrameworkElement e = this.Children[i] as FrameworkElement;
                if (e != null)
                    minWidths += e.MinWidth;
            }
            Size desired = new Size();

            for (int i=0;i<count;i++)
            {
                FrameworkElement e = this.Children[i] as FrameworkElement;
                // With the current child removed, minWidths holds only the minimum widths of the
                // children still to come.
                if (e != null)
                    minWidths -= e.MinWidth;
                UIElement child = Children[i];
                // Each child gets what is left after earlier children and the minimums of later
                // ones, but never less than its own minimum; e.g. 300 available, 100 used, later
                // minimums 80, gives 120.
                double width = Math.Max(e.MinWidth, availableSize.Width - minWidths - desired.Width);

                Size nextDesired = new Size(width,double.PositiveInfinity);
                child.Measure(nextDesired);
                desired.Width += child.DesiredSize.Width;
                desired.Height = Math.Max(desired.Height, child.DesiredSize.Height);
            }

            return desired;
        }

        /// <summary>
        /// Arrange panel's child elements.
        /// </summary>
        /// <param name="finalSize">Size available for panel's child elements 
        /// during the arrange pass</param>
        /// <returns>Size to arrange panel as part of the final layout</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            int count = this.Children.Count;
            double x = 0;
            double y = 0;
            for (int i=0;i<count;i++)
            {
                UIElement child = Children[i];
                // Every child is given the full panel height, so strips line up side by side.
                child.Arrange(new Rect(x, y, child.DesiredSize.Width, this.DesiredSize.Height));
                x += child.DesiredSize.Width;
            }

            return finalSize;
        }

    }
}
