/*
 * Draws dashed one-pixel guide lines along table cell edges whose border has zero thickness or an
 * invisible brush, so borderless tables still show their grid. Paint walks every C1Table in the
 * document and takes its laid-out C1TableView. For each view, PaintBorders builds one Canvas of
 * Line shapes, and the presenter paints that canvas at the table view's origin. PaintInline draws
 * nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Linq;
using FennoRa.RichTextBox.Documents;

namespace FennoRa.RichTextBox
{
  /// <summary>
  /// Paints gridlines in tables with visible BorderThickness.
  /// </summary>
  public class C1GridlinesPainter : IRichTextPainter
  {
    /// <summary>
    /// Paints this painter object with the specified context.
    /// </summary>
    /// <param name="context">The context to paint.</param>
    public void Paint(C1PaintingContext context)
    {
      foreach (var table in context.ViewManager.Document.EnumerateSubtree().OfType<C1Table>())
      {
        C1TableView tableView = context.ViewManager.GetView(table).Content as C1TableView;
        if (tableView != null)
          PaintBorders(context, tableView);
      }
    }

    private void PaintBorders(C1PaintingContext context, C1TableView tableView)
    {
      var cellGrid = tableView.CellGrid;
      // Test if all rows are out of view
      if (cellGrid == null || cellGrid.RowCount == 0 || cellGrid.ColumnCount == 0)
        return;
      Canvas borderCanvas = new Canvas();
      // Each gridline is snapped to whole pixels and then shifted by 0.5, so a 1-pixel stroke
      // fills one pixel instead of blurring across two. The first row and column round up and the
      // rest round down. Example: origin X 10.7 in column 2 floors to 10, so a vertical line sits
      // at X 10.5.
      Action<int, int, Point, Size> drawGridline = (row, col, origin, size) =>
        {
          origin.X = (col == 0) ? Math.Ceiling(origin.X) : Math.Floor(origin.X);
          origin.Y = (row == 0) ? Math.Ceiling(origin.Y) : Math.Floor(origin.Y);
          // Orientation comes from the size alone, since edges are passed as (width, 1) or (1,
          // height).
          bool horiz = size.Width > size.Height;
          var line = new Line { Stroke = new SolidColorBrush(Color.FromArgb(255, 0x63, 0x9a, 0xe7)), StrokeThickness = 1, StrokeDashArray = new DoubleCollection { 3, 1 } };
          line.X1 = origin.X + (horiz ? 0 : 0.5);
          line.Y1 = origin.Y + (horiz ? 0.5 : 0);
          line.X2 = origin.X + (horiz ? size.Width : 0.5);
          line.Y2 = origin.Y + (horiz ? 0.5 : size.Height);
          borderCanvas.Children.Add(line);
        };
      var rows = tableView.Rows.ToList();
      var cols = tableView.Columns.ToList();
      // Both loops run one past the last row and column so the bottom and right outer edges also
      // get lines. Those positions are the previous row's Top plus CalcHeight, or the previous
      // column's Left plus CalcWidth.
      for (int row = 0; row <= rows.Count; row++)
      {
        double top = (row < cellGrid.RowCount) ? rows[row].Top : rows[row - 1].Top + rows[row - 1].CalcHeight;
        for (int col = 0; col <= cols.Count; col++)
        {
          double left = (col < cellGrid.ColumnCount) ? cols[col].Left : cols[col - 1].Left + cols[col - 1].CalcWidth;
          // tBorder is the edge shared with the cell above and lBorder the edge shared with the
          // cell to the left. GetBorder gives null between two parts of one spanned cell, so no
          // line is drawn inside merged cells.
          var tBorder = cellGrid.GetBorder(row - 1, col, row, col);
          var lBorder = cellGrid.GetBorder(row, col - 1, row, col);
          if (tBorder != null && (tBorder.Thickness == 0 || !tBorder.Source.BorderBrush.IsVisible()))
            drawGridline(row, col, new Point(left, top - 0.5), new Size(col < cols.Count ? cols[col].CalcWidth : 0, 1));
          if (lBorder != null && (lBorder.Thickness == 0 || !lBorder.Source.BorderBrush.IsVisible()))
            drawGridline(row, col, new Point(left - 0.5, top), new Size(1, row < rows.Count ? rows[row].CalcHeight : 0));
        }
      }
      context.Presenter.Paint(tableView.Origin.X, tableView.Origin.Y, true, borderCanvas);
    }
    /// <summary>
    /// Paints the background of the specified line.
    /// </summary>
    /// <param name="context">Represents the output context.</param>
    /// <param name="line">The line to paint.</param>
    public void PaintInline(C1PaintingContext context, C1Line line)
    { }

    /// <summary>
	  /// Occurs when the text target has changed.
	  /// </summary>
    public event EventHandler<RichTextPainterChangeEventArgs> PainterChanged;
  }
}
