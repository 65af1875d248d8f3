/*
 * For each table in the document that has a table view, draws a dashed blue guide line along every
 * cell-grid edge whose border is zero thick or has an invisible brush. It visits every row and
 * column boundary, including the outer ones, and looks up the border on each edge through the
 * view's cell grid. Each guide line goes onto one canvas, which is then painted once at the table
 * view's origin. PaintInline draws nothing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    public class C1GridlinesPainter : IRichTextPainter
    {
        public void Paint(C1PaintingContext context)
        {
            foreach (var table in context.ViewManager.Document.EnumerateSubtree().OfType<C1Table>())
            {
                var view = context.ViewManager.GetView(table).Content as C1TableView;
                if (view != null)
                {
                    PaintBorders(context, view);
                }
            }
        }

        private void PaintBorders(C1PaintingContext context, C1TableView tableView)
        {
            var helper = tableView.CellGrid;
            // With no rows or columns there are no edges to draw, and the loops below would index
            // empty lists.
            if (helper == null || helper.RowCount == 0 || helper.ColumnCount == 0)
            {
                return;
            }

            var borderCanvas = new Canvas();

            // The first row or column rounds its coordinate up and the others round it down,
            // keeping the line inside the table, and the stroke is then shifted by 0.5. For
            // example, row 1 at top 10 arrives as 9.5, floors to 9 and draws at Y 9.5. A shape
            // wider than tall is drawn horizontally.
            Action<int, int, Point, Size> paintOverlay = (row, col, o, s) =>
            {
                o.X = col == 0 ? Math.Ceiling(o.X) : Math.Floor(o.X);
                o.Y = row == 0 ? Math.Ceiling(o.Y) : Math.Floor(o.Y);

                bool isHorizontal = s.Width > s.Height;
                var overlayLine = new Line
                {
                    Stroke = new SolidColorBrush(Color.FromArgb(0xFF, 0x63, 0x9A, 0xE7)),
                    StrokeDashArray = new DoubleCollection { 3, 1 },
                    StrokeThickness = 1,
                    X1 = o.X + (isHorizontal ? 0 : 0.5),
                    Y1 = o.Y + (isHorizontal ? 0.5 : 0),
                    X2 = o.X + (isHorizontal ? s.Width : 0.5),
                    Y2 = o.Y + (isHorizontal ? 0.5 : s.Height)
                };

                borderCanvas.Children.Add(overlayLine);
            };

            var rows = tableView.Rows.ToList();
            var columns = tableView.Columns.ToList();

            // Both loops run one past the last index so the bottom and right outer edges are
            // visited. There the position comes from the previous row's Top plus its height, e.g.
            // Top 40 plus height 20 gives 60.
            for (int row = 0; row <= rows.Count; ++row)
            {
                double top = (row < helper.RowCount) ? rows[row].Top : rows[row - 1].Top + rows[row - 1].CalcHeight;
                for (int col = 0; col <= columns.Count; ++col)
                {
                    double left = (col < helper.ColumnCount) ? columns[col].Left : columns[col - 1].Left + columns[col - 1].CalcWidth;

                    // This looks up the edge shared with the cell above (bottomTop) and the one to
                    // the left (rightLeft). At the outer edges an index of -1 or one past the end
                    // is passed, and a null result draws nothing.
                    var bottomTop = helper.GetBorder(row - 1, col, row, col);
                    var rightLeft = helper.GetBorder(row, col - 1, row, col);

                    if (bottomTop != null)
                    {
                        if (bottomTop.Thickness == 0 || !bottomTop.Source.BorderBrush.IsVisible())
                        {
                            // On the extra column there is no cell to span, so the segment gets
                            // width 0; the row case below does the same with height.
                            int w = col < columns.Count ? columns[col].CalcWidth : 0;
                            paintOverlay(row, col, new Point(left, top - 0.5), new Size(w, 1));
                        }
                    }
                    if (rightLeft != null)
                    {
                        if (rightLeft.Thickness == 0 || !rightLeft.Source.BorderBrush.IsVisible())
                        {
                            int h = row < rows.Count ? rows[row].CalcHeight : 0;
                            paintOverlay(row, col, new Point(left - 0.5, top), new Size(1, h));
                        }
                    }
                }
            }

            // The line coordinates above are relative to the table view, so the whole canvas is
            // placed at its origin in a single call.
            context.Presenter.Paint(tableView.Origin.X, tableView.Origin.Y, true, borderCanvas);
        }

        public void PaintInline(C1PaintingContext context, C1Line line)
        {
        }

        public event EventHandler<RichTextPainterChangeEventArgs> PainterChanged;
    }
}
