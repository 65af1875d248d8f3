/*
 * Flows its children in rows from left to right, starting a new row after Columns children or,
 * when Columns is 0, when the next child would overflow the available width. Inside a
 * ScrollPresenter it wraps against that presenter's recorded width rather than its own measure
 * constraint, because the presenter measures it with infinite width. Measure and arrange share one
 * Layout routine, so placement and reported size always agree, and each pass updates ActualColumns
 * as a side effect.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.PdfViewer
{
    internal class C1PagesPanel:Panel
    {
        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register("Columns", typeof(int), typeof(C1PagesPanel), 
            new PropertyMetadata(0, new PropertyChangedCallback(OnColumnsChanged)));

        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        private static void OnColumnsChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var panel = sender as Panel;
            if (panel != null)
            {
                panel.InvalidateMeasure();
            }
        }

        public static readonly DependencyProperty ActualColumnsProperty =
            DependencyProperty.Register("ActualColumns", typeof(int), typeof(C1PagesPanel),
            new PropertyMetadata(1));

        public int ActualColumns
        {
            get { return (int)GetValue(ActualColumnsProperty); }
            set { SetValue(ActualColumnsProperty, value); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Uses the first ScrollPresenter among the ancestors returned by GetAllParents; with
            // none, the measure constraint's width is used as is.
            var parent = this.GetAllParents().FirstOrDefault(el => el is ScrollPresenter) as ScrollPresenter;
            return Layout(parent != null ? parent.AvailableWidth : availableSize.Width, true);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            return Layout(finalSize.Width, false);
        }

        private Size Layout(double availableWidth, bool measure)
        {
            // x is the top edge of the current row and grows by each finished row's height; rect
            // holds the width and tallest height of the row being filled.
            double x = 0, maxWidth = 0;
            var rect = new Size();
            int column = 0, curColumns = 0;
            foreach (UIElement child in Children)
            {
                if (measure)
                {
                    child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                }
                // Example with Columns 0 and availableWidth 500: children 200, 200 and 200 wide
                // fill the first row to 400; the third would reach 600, so it starts a new row.
                // The rect.Width > 0 test keeps a single over-wide child from leaving an empty row
                // in front of it.
                if (((Columns > 0) && (Columns == column)) ||
                    ((Columns == 0) && (rect.Width + child.DesiredSize.Width > availableWidth) && (rect.Width > 0)))
                {
                    // break line
                    x += rect.Height;
                    maxWidth = Math.Max(maxWidth, rect.Width);
                    rect = new Size();
                    curColumns=Math.Max(curColumns, column);
                    column = 0;
                }

                if (!measure)
                {
                    child.Arrange(new Rect(new Point(rect.Width, x), child.DesiredSize));
                }
                
                column++;
                rect.Width += child.DesiredSize.Width;
                rect.Height = Math.Max(rect.Height, child.DesiredSize.Height);
            }

            ActualColumns = curColumns;
            
            return new Size(Math.Max(maxWidth, rect.Width), x + rect.Height);
        }
    }
}
