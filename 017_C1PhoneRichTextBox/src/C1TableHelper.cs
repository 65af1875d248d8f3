/*
 * Lays a table's cells onto a grid where cell slots sit at odd row and column indices and border
 * slots sit at the even indices between them. The constructor walks row groups, rows and cells in
 * document order. It places each cell in the next free slot and fills every slot its spans cover.
 * It then offers borders from cells, rows, row groups and finally the table, and each border slot
 * keeps the winning BorderSide. GetBorder and GetCellSpacing read these resolved borders.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using C1.Phone.RichTextBox.Documents;
using System;

namespace C1.Phone.RichTextBox
{
    public class C1TableHelper
    {
        private bool _collapseBorders;

        public C1TableHelper(C1Table el) : this(el, true)
        {
        }

        /// <summary>
        /// Holds C1TableCell objects at (2r+1, 2c+1) and BorderSide objects at the even positions.
        /// Rows grow on demand and can differ in length.
        /// </summary>
        private List<List<object>> _grid = new List<List<object>>();
        private List<C1TableCell> _colSpanCells = new List<C1TableCell>();
        /// <summary>
        /// Indexed by table row. True means a page break falls before that row.
        /// </summary>
        private List<bool> _pageBreak = new List<bool>();

        internal C1TableHelper(C1Table el, bool collapseBorders)
        {
            Table = el;
            _collapseBorders = collapseBorders;
            var rowIndex = 0;

            foreach (var group in GroupSequences<C1TableRowGroup>(el.Children))
            {
                var groupStart = rowIndex;

                foreach (var row in GroupSequences<C1TableRow>(group.Value))
                {
                    var colIndex = 0;

                    foreach (C1TextElement element in row.Value)
                    {
                        var cell = element as C1TableCell;
                        if (cell == null)
                        {
                            continue;
                        }

                        // Scroll to the next free spot.
                        for (; this[rowIndex, colIndex] != null; colIndex++)
                        {
                        }

                        var colSpan = cell.ColumnSpan;
                        int rowSpan = cell.RowSpan;

                        // Scan this span and add cell value.
                        int offset;
                        // Stops early at a slot already taken, for example by a row span from
                        // above, so offset ends as the number of columns actually filled. Each
                        // filled column is written down all rowSpan rows.
                        for (offset = 0; offset < colSpan && this[rowIndex, colIndex + offset] == null; offset++)
                        {
                            for (int i = 0; i < rowSpan; i++)
                            {
                                this[rowIndex + i, colIndex + offset] = cell;
                            }
                        }

                        if (offset > 1)
                        {
                            _colSpanCells.Add(cell);
                        }

                        // Cell borders are offered before row, group and table borders. A stored
                        // border is replaced only by one that compares greater, so the order
                        // decides only full ties.
                        CollapseBorders(rowIndex, colIndex, rowSpan, offset, cell);

                        colIndex += offset;
                    }

                    if (row.Key != null)
                    {
                        // A row's borders span from column 0 to colIndex, the slot just past its
                        // last placed cell.
                        CollapseBorders(rowIndex, 0, 1, colIndex, row.Key);
                    }

                    rowIndex++;
                }

                if (group.Key != null)
                {
                    var maxWidth = 0;
                    // Reads cell row 2i+1 of each row in the group. A last cell in column c plus
                    // its right border at 2c+2 gives 2c+3 entries, so (Count-1)/2 yields c+1
                    // columns; for example, 7 entries give 3 columns.
                    for (int i = groupStart; i < rowIndex && 2 * i + 1 < _grid.Count; i++)
                    {
                        maxWidth = Math.Max((_grid[2 * i + 1].Count - 1) / 2, maxWidth);
                    }

                    CollapseBorders(groupStart, 0, rowIndex - groupStart, maxWidth, group.Key);
                }

            }

            // Halving drops the trailing border row: three rows with a bottom border fill grid
            // rows 0 to 6, so 7 / 2 = 3.
            RowCount = _grid.Count / 2;
            ColumnCount = _grid.Any()
                             ? _grid.Max(r => r.Count) / 2
                             : 0;
            CollapseBorders(0, 0, RowCount, ColumnCount, el);
            _colSpanCells = _colSpanCells.OrderBy(c => c.ColumnSpan).ToList();
        }

        internal IEnumerable<C1TableCell> ColSpanCells
        {
            get { return _colSpanCells; }
        }

        /// <summary>
        /// Walks every slot, so a cell spanning several slots is returned once per slot it covers.
        /// </summary>
        public IEnumerable<C1TableCell> Cells
        {
            get
            {
                foreach (var rowOrBorder in _grid)
                {
                    foreach (var cellOrBorder in rowOrBorder)
                    {
                        var cell = cellOrBorder as C1TableCell;
                        if (cell != null)
                        {
                            yield return cell;
                        }
                    }
                }
            }
        }

        public int RowCount { get; private set; }

        public int ColumnCount { get; private set; }

        public C1Table Table { get; private set; }

        public C1TableCell this[int row, int col]
        {
            get
            {
                int outRow, outCol;
                FixCellCoord(row, col, out outRow, out outCol);

                return RawGet(outRow, outCol) as C1TableCell;
            }
            private set
            {
                int outRow, outCol;
                FixCellCoord(row, col, out outRow, out outCol);
                RawSet(outRow, outCol, value);
            }
        }

        internal Thickness GetCellSpacing(bool collapse, Size spacing, int row, int col)
        {
            var cell = this[row, col];

            // Expand 'outwards' to extents of this cell.
            int startRow = row;
            int endRow = row;
            int startColumn = col;
            int endColumn = col;
            // The walks follow only the given row and column. This is enough because a spanning
            // cell fills a full rectangle of slots.
            while (cell == this[startRow - 1, col])
            {
                startRow--;
            }

            while (cell == this[endRow + 1, col])
            {
                endRow++;
            }
            while (cell == this[row, startColumn - 1])
            {
                startColumn--;
            }

            while (cell == this[row, endColumn + 1])
            {
                endColumn++;
            }

            // Returns this cell's share of the gap toward (r+dr, c+dc). With collapsed borders the
            // share is half the border thickness, rounded down on the left or top side when col or
            // row is past 0 and rounded up otherwise. A border of 3 therefore gives 2 to the cell
            // on its left and 1 to the cell on its right.
            Func<int, int, int, int, double> getCorner = (r, c, dr, dc) =>
                                                         {
                                                             if (collapse)
                                                             {
                                                                 var thickness = this.GetBorder(r, c, r + dr, c + dc).Thickness / 2.0;
                                                                 return (dc < 0 && col > 0) || (dr < 0 && row > 0)
                                                                            ? Math.Floor(thickness)
                                                                            : Math.Ceiling(thickness);
                                                             }
                                                             else
                                                             {
                                                                 // Without collapse, the full spacing is used at the
                                                                 // table edge. Between two cells the spacing is
                                                                 // split: a width of 5 gives 3 to the left cell's
                                                                 // right side and 2 to the right cell's left side.
                                                                 var thickness = dr != 0 ? spacing.Height : spacing.Width;
                                                                 if (this[r + dr, c + dc] != null)
                                                                 {
                                                                     thickness = dr < 0 || dc < 0 ? Math.Floor(thickness / 2.0) : Math.Ceiling(thickness / 2.0);
                                                                 }
                                                                 return thickness;
                                                             }
                                                         };
            Thickness cellSpacing = new Thickness();
            // Each side takes the largest share along the rows or columns it spans.
            for (int r = startRow; r <= endRow; r++)
            {
                cellSpacing.Left = Math.Max(cellSpacing.Left, getCorner(r, startColumn, 0, -1));
                cellSpacing.Right = Math.Max(cellSpacing.Right, getCorner(r, endColumn, 0, 1));
            }

            for (int c = startColumn; c <= endColumn; c++)
            {
                cellSpacing.Top = Math.Max(cellSpacing.Top, getCorner(startRow, c, -1, 0));
                cellSpacing.Bottom = Math.Max(cellSpacing.Bottom, getCorner(endRow, c, 1, 0));
            }

            return cellSpacing;
        }

        /// <summary>
        /// Returns null inside a spanned cell, where both slots hold the same cell. It also returns
        /// null when no border was stored for that slot.
        /// </summary>
        internal BorderSide GetBorder(int row1, int col1, int row2, int col2)
        {
            var cell = this[row1, col1];
            if (cell != null && cell == this[row2, col2])
            {
                return null;
            }

            int outRow, outCol;
            FixBorderCoord(row1, col1, row2, col2, out outRow, out outCol);
            return RawGet(outRow, outCol) as BorderSide;
        }

        /// <summary>
        /// Offers a border on each outer edge of the given block of rows and columns. Returning
        /// early also skips the page-break recording below.
        /// </summary>
        private void CollapseBorders(int rowStart, int colStart, int rowSpan, int colSpan, C1TextElement source)
        {
            if (!_collapseBorders)
                return;

            for (var row = rowStart; row < rowStart + rowSpan; row++)
            {
                CollapseBorder(row, colStart, row, colStart - 1, new BorderSide(source, Dock.Left));
                CollapseBorder(row, colStart + colSpan - 1, row, colStart + colSpan, new BorderSide(source, Dock.Right));
            }

            for (var col = colStart; col < colStart + colSpan; col++)
            {
                CollapseBorder(rowStart, col, rowStart - 1, col, new BorderSide(source, Dock.Top));
                CollapseBorder(rowStart + rowSpan - 1, col, rowStart + rowSpan, col, new BorderSide(source, Dock.Bottom));
            }

            // A break after the block is stored as a break before the row that follows it.
            if (source.GetValue<PageBreak>(C1Block.PageBreakAfterProperty) == PageBreak.Always)
            {
                SetPageBreakBefore(rowStart + rowSpan);
            }
            
            if (source.GetValue<PageBreak>(C1Block.PageBreakBeforeProperty) == PageBreak.Always)
            {
                SetPageBreakBefore(rowStart);
            }
        }

        private void CollapseBorder(int row1, int col1, int row2, int col2, BorderSide border)
        {
            int outRow, outCol;
            FixBorderCoord(row1, col1, row2, col2, out outRow, out outCol);
            var currentBorder = RawGet(outRow, outCol) as BorderSide;
            if (currentBorder == null || border.CompareTo(currentBorder) > 0)
            {
                RawSet(outRow, outCol, border);
            }
        }

        private void SetPageBreakBefore(int row)
        {
            while (row >= _pageBreak.Count)
            {
                _pageBreak.Add(false);
            }

            _pageBreak[row] = true;
        }

        internal bool PageBreaksBefore(int row)
        {
            return row < _pageBreak.Count && _pageBreak[row];
        }

        private void RawSet(int row, int col, object value)
        {
            while(_grid.Count <= row)
            {
                _grid.Add(new List<object>());
            }

            var rowList = _grid[row];
            while (rowList.Count <= col)
            {
                rowList.Add(null);
            }
            rowList[col] = value;
        }

        /// <summary>
        /// Out-of-range positions, negative ones included, read as null. This lets the span walks
        /// in GetCellSpacing step past the table edge.
        /// </summary>
        private object RawGet(int row, int col)
        {
            if(row >= 0 && row < _grid.Count)
            {
                var rowList = _grid[row];
                if(col >= 0 && col < rowList.Count)
                {
                    return rowList[col];
                }
            }
            return null;
        }

        private static void FixCellCoord(int row, int col, out int outRow, out int outCol)
        {
            outRow = row * 2 + 1;
            outCol = col * 2 + 1;
        }

        /// <summary>
        /// The two positions are neighbours, so summing them lands on the border between their
        /// slots. For example, (2,1) and (2,2) give (5,4), and (0,c) with (-1,c) gives row 0.
        /// </summary>
        private static void FixBorderCoord(int row1, int col1, int row2, int col2, out int outRow, out int outCol)
        {
            outRow = row1 + row2 + 1;
            outCol = col1 + col2 + 1;
        }

        /// <summary>
        /// The predicate joins two elements only when neither is a T. Each T is returned with its
        /// children under its own key, and other elements are returned as they are under a null
        /// key.
        /// </summary>
        private static IEnumerable<KeyValuePair<T, IEnumerable<C1TextElement>>> GroupSequences<T>(IEnumerable<C1TextElement> els)
            where T : C1TextElement
        {
            return Algorithms.GroupSequences(els, (e1, e2) => !(e1 is T) && !(e2 is T))
                .Select(group => ((group.First() is T)
                    ? new KeyValuePair<T, IEnumerable<C1TextElement>>(group.First() as T, group.First().Children.Select(x => x))
                    : new KeyValuePair<T, IEnumerable<C1TextElement>>(default(T), group)));
        }
    }
}
