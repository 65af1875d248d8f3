using System;
using System.Collections.Generic;

#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
    /// <summary>
    /// Represents a range of cells in a <see cref="C1FlexGrid"/>: an anchor cell
    /// (<see cref="Row"/>, <see cref="Column"/>) and an opposite corner
    /// (<see cref="Row2"/>, <see cref="Column2"/>), which may lie above or left of the anchor.
    /// </summary>
    /// <remarks>
    /// An index of -1 stands for "no row" or "no column"; a range with row -1 and a valid column
    /// refers to the whole column (and the other way round), as in <see cref="GridPanel.Invalidate(CellRange)"/>.
    /// </remarks>
    public partial struct CellRange
    {
        int _row, _col, _row2, _col2;

        /// <summary>
        /// A range that refers to no cell (all indices are -1).
        /// </summary>
        public static readonly CellRange Empty = new CellRange(-1, -1, -1, -1);

        /// <summary>
        /// Initializes a new instance of the <see cref="CellRange"/> structure with a single cell.
        /// </summary>
        public CellRange(int row, int col) : this(row, col, row, col)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CellRange"/> structure with two corners.
        /// </summary>
        public CellRange(int row, int col, int row2, int col2)
        {
            _row = row;
            _col = col;
            _row2 = row2;
            _col2 = col2;
        }

        /// <summary>Gets or sets the row of the anchor cell.</summary>
        public int Row { get { return _row; } set { _row = value; } }
        /// <summary>Gets or sets the column of the anchor cell.</summary>
        public int Column { get { return _col; } set { _col = value; } }
        /// <summary>Gets or sets the row of the opposite corner.</summary>
        public int Row2 { get { return _row2; } set { _row2 = value; } }
        /// <summary>Gets or sets the column of the opposite corner.</summary>
        public int Column2 { get { return _col2; } set { _col2 = value; } }

        /// <summary>Gets the index of the top row in the range.</summary>
        public int TopRow { get { return Math.Min(_row, _row2); } }
        /// <summary>Gets the index of the bottom row in the range.</summary>
        public int BottomRow { get { return Math.Max(_row, _row2); } }
        /// <summary>Gets the index of the leftmost column in the range.</summary>
        public int LeftColumn { get { return Math.Min(_col, _col2); } }
        /// <summary>Gets the index of the rightmost column in the range.</summary>
        public int RightColumn { get { return Math.Max(_col, _col2); } }
        /// <summary>Gets the number of rows in the range.</summary>
        public int RowSpan { get { return BottomRow - TopRow + 1; } }
        /// <summary>Gets the number of columns in the range.</summary>
        public int ColumnSpan { get { return RightColumn - LeftColumn + 1; } }

        /// <summary>
        /// Gets a value indicating whether all four indices refer to real rows and columns.
        /// </summary>
        public bool IsValid
        {
            get { return _row > -1 && _col > -1 && _row2 > -1 && _col2 > -1; }
        }

        /// <summary>
        /// Gets a value indicating whether the range contains exactly one cell.
        /// </summary>
        public bool IsSingleCell
        {
            get { return _row == _row2 && _col == _col2; }
        }

        /// <summary>
        /// Enumerates the single cells of the range, row by row.
        /// </summary>
        public IEnumerable<CellRange> Cells
        {
            get
            {
                int top = TopRow, bottom = BottomRow, left = LeftColumn, right = RightColumn;
                for (int r = top; r <= bottom; r++)
                {
                    for (int c = left; c <= right; c++)
                    {
                        yield return new CellRange(r, c);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the range to a single cell.
        /// </summary>
        public void SetRange(int row, int col)
        {
            _row = _row2 = row;
            _col = _col2 = col;
        }

        /// <summary>Gets whether the range contains a cell.</summary>
        public bool Contains(int row, int col)
        {
            return ContainsRow(row) && ContainsColumn(col);
        }

        /// <summary>Gets whether the range contains every cell of another range.</summary>
        public bool Contains(CellRange rng)
        {
            return TopRow <= rng.TopRow && BottomRow >= rng.BottomRow &&
                LeftColumn <= rng.LeftColumn && RightColumn >= rng.RightColumn;
        }

        /// <summary>Gets whether a row lies within the range.</summary>
        public bool ContainsRow(int row)
        {
            return row >= TopRow && row <= BottomRow;
        }

        /// <summary>Gets whether a column lies within the range.</summary>
        public bool ContainsColumn(int col)
        {
            return col >= LeftColumn && col <= RightColumn;
        }

        /// <summary>Gets whether the range shares at least one cell with another range.</summary>
        public bool Intersects(CellRange rng)
        {
            return rng.TopRow <= BottomRow && rng.BottomRow >= TopRow &&
                rng.LeftColumn <= RightColumn && rng.RightColumn >= LeftColumn;
        }

        /// <summary>
        /// Gets the cells that both ranges contain, or <see cref="Empty"/> when they share none.
        /// </summary>
        public CellRange Intersection(CellRange rng)
        {
            if (!Intersects(rng))
            {
                return Empty;
            }
            return new CellRange(
                Math.Max(TopRow, rng.TopRow), Math.Max(LeftColumn, rng.LeftColumn),
                Math.Min(BottomRow, rng.BottomRow), Math.Min(RightColumn, rng.RightColumn));
        }

        /// <summary>Compares two ranges index by index.</summary>
        public static bool operator ==(CellRange a, CellRange b)
        {
            return a._row == b._row && a._col == b._col && a._row2 == b._row2 && a._col2 == b._col2;
        }

        /// <summary>Compares two ranges index by index.</summary>
        public static bool operator !=(CellRange a, CellRange b)
        {
            return !(a == b);
        }

        /// <summary>Compares this range with another object.</summary>
        public override bool Equals(object obj)
        {
            return obj is CellRange && this == (CellRange)obj;
        }

        /// <summary>Gets a hash code from the four indices (ranges are dictionary keys).</summary>
        public override int GetHashCode()
        {
            return ((_row * 397 ^ _col) * 397 ^ _row2) * 397 ^ _col2;
        }

        /// <summary>Gets the range as "(row, col)-(row2, col2)".</summary>
        public override string ToString()
        {
            return string.Format("({0}, {1})-({2}, {3})", _row, _col, _row2, _col2);
        }
    }
}
