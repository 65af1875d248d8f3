using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;

#if FENNORA
namespace FennoRa.RichTextBox
#else
namespace C1.Phone.RichTextBox
#endif
{
    /// <summary>
    /// Lays out pages left to right in rows. Columns greater than 0 fixes the number per row; 0
    /// wraps on the available width.
    /// </summary>
    public class C1PagesPanel : Panel
    {
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof(int), typeof(C1PagesPanel), new PropertyMetadata(0, OnColumnsChanged));

        public static readonly DependencyProperty ActualColumnsProperty = DependencyProperty.Register("ActualColumns", typeof(int), typeof(C1PagesPanel), new PropertyMetadata(1));

        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        private static void OnColumnsChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var p = sender as Panel;
            if (p!=null)
            {
                p.InvalidateMeasure();
            }
        }

        public int ActualColumns
        {
            get { return (int)GetValue(ActualColumnsProperty); }
            set { SetValue(ActualColumnsProperty, value); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Inside a ScrollPresenter the measure width is infinite, so wrapping uses the width
            // the presenter was offered instead.
            var element = this.GetAllParents().FirstOrDefault(el => el is ScrollPresenter) as ScrollPresenter;
            return this.Layout(element != null ? element.AvailableWidth : availableSize.Width, true);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            return this.Layout(finalSize.Width, false);
        }

        /// <summary>
        /// The same pass serves measure and arrange: measure sizes the children, arrange places
        /// them. Both must break rows identically.
        /// </summary>
        private Size Layout(double availableWidth, bool measure = false)
        {
            double height = 0;
            double maxWidth = 0;
            Size size = new Size();
            int column = 0;
            int maxColumn = 0;
            foreach (UIElement child in this.Children)
            {
                if (measure)
                {
                    child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                }
                // A new row starts after Columns items, or in wrap mode when the next child would
                // overflow. A single oversize child still takes a row of its own, since a break
                // needs a non-empty row.
                if (Columns > 0 && Columns == column || (Columns == 0 && (size.Width + child.DesiredSize.Width > availableWidth && size.Width > 0)))
                {
                    height += size.Height;
                    maxWidth = Math.Max(maxWidth, size.Width);
                    size = new Size();
                    maxColumn = Math.Max(maxColumn, column);
                    column = 0;
                }
                if (!measure)
                {
                    child.Arrange(new Rect(new Point(size.Width, height), child.DesiredSize));
                }
                column++;
                size.Width = size.Width + child.DesiredSize.Width;
                size.Height = Math.Max(size.Height, child.DesiredSize.Height);
            }
            // Counts items in the fullest row, the last row included. With no children, this is 0.
            ActualColumns = Math.Max(maxColumn, column);
            // Width is the widest row, and height is the sum of the row heights. Each row's height
            // is its tallest child.
            return new Size(Math.Max(maxWidth, size.Width), height + size.Height);
        }
    }
}
