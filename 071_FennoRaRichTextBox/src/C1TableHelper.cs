/*
 * Builds a grid model of a C1Table, laying cells out row by row with their row and column spans
 * into one jagged list. Odd indices hold cells and even indices hold the border between
 * neighbours. When collapsing is on, each cell, then its row, row group and finally the table
 * offers a BorderSide for every edge of its rectangle, and the strongest one per edge is kept;
 * page-break flags are gathered in the same pass. Callers then read cells, spanning cells,
 * collapsed borders and cell spacing by cell coordinates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using FennoRa.RichTextBox.Documents;
using System.Linq;

namespace FennoRa.RichTextBox
{
  /// <summary>
  /// Arranges the cells of the specified <see cref="C1Table"/> into a grid.
  /// </summary>
  public class C1TableHelper
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="C1TableHelper"/> class.
    /// </summary>
    /// <param name="el">The <see cref="C1Table"/> to format.</param>
    public C1TableHelper(C1Table el)
      : this(el, true)
    { }

    /// <summary>
    /// Uses doubled coordinates (see FixCellCoord and FixBorderCoord). Rows are jagged and grow on
    /// demand, and entries that were never set read as null.
    /// </summary>
    private List<List<object>> _grid = new List<List<object>>();
    /// <summary>
    /// Cells that really took more than one column; reordered by ColumnSpan at the end of the
    /// constructor.
    /// </summary>
    private List<C1TableCell> _colSpanCells = new List<C1TableCell>();
    private List<bool> _pageBreak = new List<bool>();
    private bool _collapseBorders;

    internal C1TableHelper(C1Table el, bool collapseBorders)
    {
      Table = el;
      _collapseBorders = collapseBorders;
      int ri = 0;
      // For each group (header/footer/body)
      foreach (var group in GroupSequences<C1TableRowGroup>(el.Children))
      {
        int firstRow = ri;
        // For each row
        foreach (var row in GroupSequences<C1TableRow>(group.Value))
        {
          int ci = 0;
          // For each cell
          foreach (var cell in row.Value)
          {
            var tcell = cell as C1TableCell;
            if (tcell != null)
            {
              // Move to next free column in the current row
              for (; this[ri, ci] != null; ci++) { }
              int colSpan = tcell.ColumnSpan;
              int rowSpan = tcell.RowSpan;
              int i = 0;
              // The span stops at the first occupied column, so i counts the columns really taken.
              // Example: a cell with ColumnSpan 3 starting at column 1, where column 2 is filled
              // from above, takes only column 1 and i is 1.
              for (; i < colSpan && this[ri, ci + i] == null; i++)
              {
                // Place the cell (which may span several rows)
                for (int j = 0; j < rowSpan; j++)
                  this[ri + j, ci + i] = tcell;
              }
              if (i > 1)
                _colSpanCells.Add(tcell);
              CollapseBorders(ri, ci, rowSpan, i, cell);
              ci += i;
            }
          }
          if (row.Key != null)
            CollapseBorders(ri, 0, 1, ci, row.Key);
          ri++;
        }
        if (group.Key != null)
        {
          // We need to compute the total number of columns used in this group
          int groupColCount = 0;
          // The group's width is read from the grid rows that hold this group's cells (inner index
          // 2i+1). The bound check skips rows past the grid's end.
          for (int i = firstRow; i < ri && 2 * i + 1 < _grid.Count; i++)
            groupColCount = Math.Max((_grid[2 * i + 1].Count - 1) / 2, groupColCount);
          CollapseBorders(firstRow, 0, ri - firstRow, groupColCount, group.Key);
        }
      }
      // Integer halving of the inner size. With n rows, entries reach index 2n-1 for cells or 2n
      // when a bottom border is stored, and both give n.
      RowCount = _grid.Count / 2;
      ColumnCount = _grid.Any() ? _grid.Max(r => r.Count) / 2 : 0;
      CollapseBorders(0, 0, RowCount, ColumnCount, el);
      _colSpanCells = _colSpanCells.OrderBy(c => c.ColumnSpan).ToList();
    }

    internal IEnumerable<C1TableCell> ColSpanCells { get { return _colSpanCells; } }

    /// <summary>
    /// Gets the cells in this <see cref="C1TableHelper"/>.
    /// </summary>
    public IEnumerable<C1TableCell> Cells
    {
      get
      {
        foreach (var row in _grid)
          foreach (var cell in row)
          {
            C1TableCell tCell = cell as C1TableCell;
            if (tCell != null)
              yield return tCell;
          }
      }
    }

    /// <summary>
    /// Gets the number of rows in the table.
    /// </summary>
    public int RowCount { get; private set; }

    /// <summary>
    /// Gets the number of columns in the table.
    /// </summary>
    public int ColumnCount { get; private set; }

    /// <summary>
    /// Gets the <see cref="C1Table"/> that this <see cref="C1TableHelper"/> refers to.
    /// </summary>
    public C1Table Table { get; private set; }

    /// <summary>
    /// Gets the cell at the specified row and column.
    /// </summary>
    /// <param name="row">The row of the cell to retrieve.</param>
    /// <param name="col">The column of the cell to retrieve.</param>
    /// <returns>The cell at the specified row and column.</returns>
    public C1TableCell this[int row, int col]
    {
      get
      {
        int innerRow, innerCol;
        FixCellCoord(row, col, out innerRow, out innerCol);
        return RawGet(innerRow, innerCol) as C1TableCell;
      }
      private set
      {
        int innerRow, innerCol;
        FixCellCoord(row, col, out innerRow, out innerCol);
        RawSet(innerRow, innerCol, value);
      }
    }

    /// <summary>
    /// Returns the space each side of the cell at (row, col) needs, taking the whole rectangle it
    /// spans; a cell must exist there. The span is found by walking outwards while neighbours are
    /// the same cell. Each side is the largest value over the cells along that edge.
    /// </summary>
    internal Thickness GetCellSpacing(bool collapse, Size spacing, int row, int col)
    {
      var cell = this[row, col];
      int minRow = row, maxRow = row, minCol = col, maxCol = col;
      while (cell == this[minRow - 1, col]) minRow--;
      while (cell == this[maxRow + 1, col]) maxRow++;
      while (cell == this[row, minCol - 1]) minCol--;
      while (cell == this[row, maxCol + 1]) maxCol++;
      Func<int, int, int, int, double> borderWidth = (r, c, dr, dc) =>
        {
          // Collapsed mode uses half the shared border. The left or top side of an inner cell
          // rounds down and every other side rounds up, so a 3-wide border splits as 2 on the left
          // cell's right side and 1 on the right cell's left side.
          if (collapse)
          {
            double width = GetBorder(r, c, r + dr, c + dc).Thickness / 2;
            return (dc < 0 && col > 0) || (dr < 0 && row > 0) ? Math.Floor(width) : Math.Ceiling(width);
          }
          else
          {
            // In separate mode, spacing is split with a neighbour: right and bottom round up, left
            // and top round down, so spacing 5 gives 3 and 2. At an outer edge the full spacing is
            // used.
            double width = (dr != 0) ? spacing.Height : spacing.Width;
            if (this[r + dr, c + dc] != null)
              width = (dr >= 0 && dc >= 0) ? Math.Ceiling(width / 2) : Math.Floor(width / 2);
            return width;
          }
        };
      Thickness spacingResult = new Thickness();
      for (int ri = minRow; ri <= maxRow; ri++)
      {
        spacingResult.Left = Math.Max(spacingResult.Left, borderWidth(ri, minCol, 0, -1));
        spacingResult.Right = Math.Max(spacingResult.Right, borderWidth(ri, maxCol, 0, 1));
      }
      for (int ci = minCol; ci <= maxCol; ci++)
      {
        spacingResult.Top = Math.Max(spacingResult.Top, borderWidth(minRow, ci, -1, 0));
        spacingResult.Bottom = Math.Max(spacingResult.Bottom, borderWidth(maxRow, ci, 1, 0));
      }
      return spacingResult;
    }

    internal BorderSide GetBorder(int row1, int col1, int row2, int col2)
    {
      // Two positions inside one spanned cell share no border, so the result is null. Otherwise it
      // is the stored BorderSide, or null if none was recorded.
      var c = this[row1, col1];
      if (c != null && c == this[row2, col2])
        return null;
      int innerRow, innerCol;
      FixBorderCoord(row1, col1, row2, col2, out innerRow, out innerCol);
      return RawGet(innerRow, innerCol) as BorderSide;
    }

    private void CollapseBorders(int rowStart, int colStart, int rowSpan, int colSpan, C1TextElement source)
    {
      // With collapsing off this returns first, so page breaks are not recorded either.
      if (!_collapseBorders) return;
      for (int row = rowStart; row < rowStart + rowSpan; row++)
      {
        // Each edge is offered for the boundary between the rectangle's outer cells and the cells
        // just outside it, which may lie at index -1 or past the end.
        CollapseBorder(row, colStart, row, colStart - 1, new BorderSide(source, Dock.Left));
        CollapseBorder(row, colStart + colSpan - 1, row, colStart + colSpan, new BorderSide(source, Dock.Right));
      }
      for (int col = colStart; col < colStart + colSpan; col++)
      {
        CollapseBorder(rowStart, col, rowStart - 1, col, new BorderSide(source, Dock.Top));
        CollapseBorder(rowStart + rowSpan - 1, col, rowStart + rowSpan, col, new BorderSide(source, Dock.Bottom));
      }
      if (source.GetValue<PageBreak>(C1Block.PageBreakAfterProperty) == PageBreak.Always)
        SetPageBreakBefore(rowStart + rowSpan);
      if (source.GetValue<PageBreak>(C1Block.PageBreakBeforeProperty) == PageBreak.Always)
        SetPageBreakBefore(rowStart);
    }

    private void CollapseBorder(int row1, int col1, int row2, int col2, BorderSide border)
    {
      int innerRow, innerCol;
      FixBorderCoord(row1, col1, row2, col2, out innerRow, out innerCol);
      var oldBorder = RawGet(innerRow, innerCol) as BorderSide;
      // Only a strictly greater side replaces the one already stored.
      if (oldBorder == null || border.CompareTo(oldBorder) > 0)
        RawSet(innerRow, innerCol, border);
    }

    private void SetPageBreakBefore(int row)
    {
      while (row >= _pageBreak.Count)
        _pageBreak.Add(false);
      _pageBreak[row] = true;
    }

    internal bool PageBreaksBefore(int row)
    {
      return row < _pageBreak.Count && _pageBreak[row];
    }

    private void RawSet(int row, int col, object value)
    {
      while (_grid.Count <= row)
        _grid.Add(new List<object>());
      var rowObj = _grid[row];
      while (rowObj.Count <= col)
        rowObj.Add(null);
      rowObj[col] = value;
    }

    /// <summary>
    /// Any out-of-range index, negative ones included, reads as null, which lets callers probe past
    /// the table's edges.
    /// </summary>
    private object RawGet(int row, int col)
    {
      if (row >= 0 && row < _grid.Count)
      {
        var rowObj = _grid[row];
        if (col >= 0 && col < rowObj.Count)
          return rowObj[col];
      }
      return null;
    }

    /// <summary>
    /// Cell (r, c) lives at (2r+1, 2c+1).
    /// </summary>
    private static void FixCellCoord(int row, int col, out int outRow, out int outCol)
    { outRow = row * 2 + 1; outCol = col * 2 + 1; }

    /// <summary>
    /// The sum of two adjacent cell coordinates plus one lands between them. Example: the border
    /// between (0,0) and (0,1) is at (1, 2), and the top border of row 0, between (-1,0) and (0,0),
    /// is at (0, 1).
    /// </summary>
    private static void FixBorderCoord(int row1, int col1, int row2, int col2, out int outRow, out int outCol)
    { outRow = row1 + row2 + 1; outCol = col1 + col2 + 1; }

    private static IEnumerable<KeyValuePair<T, IEnumerable<C1TextElement>>> GroupSequences<T>(IEnumerable<C1TextElement> els)
      where T : C1TextElement
    {
      // The predicate joins only neighbours that are both non-T. Each T element's pair therefore
      // has the element as key and its children as value, while runs of other elements get a null
      // key and are still laid out.
      return Algorithms.GroupSequences<C1TextElement>(els, (e1, e2) => !(e1 is T) && !(e2 is T))
        .Select(
          group => (group.First() is T)
            ? new KeyValuePair<T, IEnumerable<C1TextElement>>(group.First() as T, group.First().Children)
            : new KeyValuePair<T, IEnumerable<C1TextElement>>(null, group)
        );
    }
  }

  /// <summary>
  /// One side of a cell, row, group or table border, with its thickness taken from the source's
  /// BorderThickness on that side.
  /// </summary>
  internal class BorderSide : IComparable<BorderSide>
  {
    private static readonly List<Type> _typePrecedence
      = new List<Type> { typeof(C1Table), typeof(C1TableRowGroup), typeof(C1TableRow), typeof(C1TableCell) };

    public Dictionary<C1RichTextPresenterSource, KeyValuePair<uint, System.Windows.Shapes.Rectangle>> Lines
      = new Dictionary<C1RichTextPresenterSource, KeyValuePair<uint, System.Windows.Shapes.Rectangle>>();

    public BorderSide(C1TextElement source, Dock side)
    {
      Source = source;
      Side = side;
      switch (Side)
      {
        case Dock.Left: Thickness = Source.BorderThickness.Left; break;
        case Dock.Right: Thickness = Source.BorderThickness.Right; break;
        case Dock.Top: Thickness = Source.BorderThickness.Top; break;
        case Dock.Bottom: Thickness = Source.BorderThickness.Bottom; break;
      }
    }

    public C1TextElement Source { get; private set; }

    public Dock Side { get; private set; }

    public double Thickness { get; private set; }

    /// <summary>
    /// Orders by thickness first and then by element type, where a cell beats a row, a row beats a
    /// group and a group beats the table; unlisted types rank lowest. After that, the element whose
    /// content starts earlier ranks higher.
    /// </summary>
    public int CompareTo(BorderSide other)
    {
      var order = Thickness.CompareTo(other.Thickness);
      if (order != 0) return order;
      order = _typePrecedence.IndexOf(Source.GetType()).CompareTo(_typePrecedence.IndexOf(other.Source.GetType()));
      if (order != 0) return order;
      return -Source.ContentStart.CompareTo(other.Source.ContentStart);
    }
  }

}
