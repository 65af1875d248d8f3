using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    /// <summary>
    /// Represents a rectangular range of cells in a <see cref="C1FlexGrid"/> control.
    /// </summary>
	public struct CellRange
	{
		#region fields

		internal GridModel _grid;
		/// <summary>
		/// Index of first row (a.k.a. top row) in the cell range.
		/// </summary>
		public int r1;
		/// <summary>
		/// Index of first column (a.k.a. left column) in the cell range.
		/// </summary>
		public int c1;
		/// <summary>
		/// Index of second row (a.k.a. bottom row) in the cell range.
		/// </summary>
		public int r2;
		/// <summary>
		/// Index of second column (a.k.a. right column) in the cell range.
		/// </summary>
		public int c2;

		#endregion

		#region constructor

		/// <summary>
		/// Single-cell range: both corners point at the same cell, so TopRow equals BottomRow and
		/// LeftCol equals RightCol.
		/// </summary>
		internal CellRange(GridModel grid, int row, int col)
		{
			_grid = grid;
			r1 = r2 = row;
			c1 = c2 = col;
		}

		/// <summary>
		/// A negative row2 or col2 collapses that dimension onto row1 or col1, so (5, 2, -1, -1)
		/// becomes the single cell (5, 2).
		/// </summary>
		internal CellRange(GridModel grid, int row1, int col1, int row2, int col2)
		{
			_grid = grid;
			r1 = row1;
			c1 = col1;
			r2 = (row2 >= 0) ? row2 : row1;
			c2 = (col2 >= 0) ? col2 : col1;
		}

		#endregion

		#region public

        /// <summary>
        /// Gets a value indicating whether the current cell range represents a single cell.
        /// </summary>
		public bool IsSingleCell
		{
			get { return r1 == r2 && c1 == c2; }
		}

        /// <summary>
        /// Gets a value indicating whether the cell range is valid.
        /// </summary>
        /// <remarks>
        /// A cell range is valid if r1, r2, c1, and c2 are non-negative 
        /// and represent cells that can really exist within the grid.
        /// </remarks>
		public bool IsValid
		{
			get
			{
				// Negative coordinates are the "empty range" marker written by Delta, so they fail
				// here before the grid is asked about them.
				if (r1 < 0 || r2 < 0 || c1 < 0 || c2 < 0 || _grid == null)
				{
					return false;
				}
				// All four corners are checked against the grid, so a range that was valid can
				// stop being valid once rows or columns are removed.
				if (_grid.IsBadCol(c1) || _grid.IsBadCol(c2) ||
					_grid.IsBadRow(r1) || _grid.IsBadRow(r2))
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Returns true if the CellRange contains the specified row.
		/// </summary>
		/// <param name="row">Row index.</param>
		/// <returns>True if the CellRange contains the specified row.</returns>
		public bool ContainsRow(int row)
		{
			if (r1 < 0 || r2 < 0)
			{
				return false;
			}

			// The two comparisons let an unnormalized range match, so r1 = 7, r2 = 3 still
			// contains row 5.
			return (row >= r1 && row <= r2) || (row >= r2 && row <= r1);
		}
		/// <summary>
		/// Returns true if the CellRange contains the specified column.
		/// </summary>
		/// <param name="col">Column index.</param>
		/// <returns>True if the CellRange contains the specified column.</returns>
		public bool ContainsCol(int col)
		{
			if (c1 < 0 || c2 < 0)
			{
				return false;
			}
			// As in ContainsRow, either corner order is accepted.
			return (col >= c1 && col <= c2) || (col >= c2 && col <= c1);
		}

        /// <summary>
        /// Gets a value indicating whether a specified cell lies in the cell range.
        /// </summary>
        /// <param name="row">Index of the row that contains the cell.</param>
        /// <param name="col">Index of the column that contains the cell.</param>
        /// <returns>True if cell lies in the cell range, false otherwise.</returns>
		public bool Contains(int row, int col)
		{
			return ContainsRow(row) && ContainsCol(col);
		}

		/// <summary>
        /// Gets the index of the first row (a.k.a. the top row) in the cell range. 
		/// </summary>
		public int TopRow
		{
			get
			{
				// r1 and r2 may be in either order because Normalize is never called on this
				// instance implicitly; the Top/Bottom/Left/Right properties are the
				// order-independent view.
				if (r1 > r2)
				{
					return r2;
				}
				return r1;
			}
		}

		/// <summary>
        /// Gets the index of the last row (a.k.a. the bottom row) in the cell range. 
		/// </summary>
		public int BottomRow
		{
			get
			{
				if (r2 < r1)
				{
					return r1;
				}
				return r2;
			}
		}

		/// <summary>
        /// Gets the index of the first column (a.k.a. the left column) in the cell range. 
		/// </summary>
		public int LeftCol
		{
			get
			{
				if (c1 > c2)
				{
					return c2;
				}
				return c1;
			}
		}

		/// <summary>
        /// Gets the index of the last column (a.k.a. the right column) in the cell range. 
		/// </summary>
		public int RightCol
		{
			get
			{
				if (c2 < c1)
				{
					return c1;
				}
				return c2;
			}
		}

		/// <summary>
        /// Ensures the cell range is ordered properly by exchanging coordinates if necessary.
		/// </summary>
        /// <remarks>
        /// The method ensures r1 and c1 are always less than or equal to r2 and c2
        /// </remarks>
		public void Normalize()
		{
			// This mutates the struct in place; calling it on a copy, such as a property getter
			// result, leaves the original unchanged.
			if (r1 > r2)
			{
				int temp = r1;
				r1 = r2;
				r2 = temp;
			}
			if (c1 > c2)
			{
				int temp = c1;
				c1 = c2;
				c2 = temp;
			}
		}

		/// <summary>
		/// Every accessor that reads or writes through _grid calls this first, except the Style
		/// setter.
		/// </summary>
		internal void AssertValid()
		{
			if (!IsValid)
			{
				throw new Exception("Invalid CellRange for this operation");
			}
		}

		/// <summary>
        /// Returns a <see cref="CellRange"/> that represents the cells within the CellRange that are not common with another CellRange
		/// </summary>
		/// <param name="rg">Another <see cref="CellRange"/> to compare with current CellRange.</param>
		/// <returns>A <see cref="CellRange"/> representing the non‐intersection cells.
		/// This range includes only the uncommon cells and is valid only if both CellRange objects
        /// have the same row or column bounds and only differ in the other dimension.</returns>
		internal CellRange Delta(CellRange rg)
		{
			// rg is a copy, so normalizing and editing it never touches the caller's range.
			rg.Normalize();

			// With equal columns and a shared top edge, the result is the row strip between the
			// two bottoms: this = rows 2-8, rg = rows 2-5 gives rows 5-8. The shared edge row
			// itself is included.
			if (rg.c1 == LeftCol && rg.c2 == RightCol)
			{
				if (rg.r1 == TopRow)
				{
					rg.r1 = Math.Min(rg.r2, BottomRow);
					rg.r2 = Math.Max(rg.r2, BottomRow);
					return rg;
				}
				// Shared bottom edge: this = rows 2-8, rg = rows 4-8 gives rows 2-4.
				if (rg.r2 == BottomRow)
				{
					rg.r2 = Math.Max(rg.r1, TopRow);
					rg.r1 = Math.Min(rg.r1, TopRow);
					return rg;
				}
			}
			// Same handling along columns when the row bounds match exactly.
			if (rg.r1 == TopRow && rg.r2 == BottomRow)
			{
				if (rg.c1 == LeftCol)
				{
					rg.c1 = Math.Min(rg.c2, RightCol);
					rg.c2 = Math.Max(rg.c2, RightCol);
					return rg;
				}
				if (rg.c2 == RightCol)
				{
					rg.c2 = Math.Max(rg.c1, LeftCol);
					rg.c1 = Math.Min(rg.c1, LeftCol);
					return rg;
				}
			}
			// Ranges that share neither a full edge pair nor an edge fall through to all -1, which
			// IsValid and ContainsRow treat as empty.
			rg.r1 = rg.r2 = rg.c1 = rg.c2 = -1;
			return rg;
		}

		/// <summary>
        /// Gets or sets the content of the CellRange object.
		/// </summary>
		/// <value>When getting, the value of the first cell in the CellRange; 
        /// when setting, the value assigned to every cell in the CellRange.</value>
		public object Data
		{
			get
			{
				AssertValid();
				// Reads only the first corner (r1, c1), not TopRow/LeftCol, so for an unnormalized
				// range the getter reads a different cell from the top-left one.
				return _grid.GetData(r1, c1);
			}
			set
			{
				AssertValid();
				// Writing visits every cell in top-left to bottom-right order regardless of corner
				// order.
				for (int r = TopRow; r <= BottomRow; r++)
				{
					for (int c = LeftCol; c <= RightCol; c++)
					{
						_grid.SetData(r, c, value);
					}
				}
			}
		}

		/// <summary>
        /// Gets a string representing the contents of the first cell in the CellRange.
		/// </summary>
        public string DataDisplay
		{
			get
			{
				AssertValid();
				return _grid.GetDataDisplay(r1, c1);
			}
		}

        /// <summary>
        /// Gets a new <see cref="CellStyle"/> object that can be used to set the style of the <see cref="CellRange"/>.
        /// </summary>
		/// <remarks>
        /// If the first cell already has a style, that style is returned; otherwise a new style
        /// is created and assigned to every cell in the range.
        /// The <see cref="CellRange.StyleNew"/> always returns a new instance of the <see cref="CellStyle"/> class.
        /// </remarks>
        public CellStyle StyleNew
		{
			get
			{
				AssertValid();
				// An existing style on the first cell is returned as is and the other cells are
				// left unchanged; only when it has none is one shared new style created and
				// assigned to the whole range.
				Util.Styles.Style s = _grid.GetCellStyle(r1, c1);
				if (s != null)
				{
					return new CellStyle(s);
				}
				// A single style object is shared by all cells in the range, so later edits to it
				// affect every one of those cells.
				s = _grid._styles.AddInternal();
				for (int r = TopRow; r <= BottomRow; r++)
				{
                    for (int c = LeftCol; c <= RightCol; c++)
 				    {
 				        _grid.SetCellStyle(r, c, s);
					}
				}
				return new CellStyle(s);
			}
		}

        /// <summary>
        /// Gets or sets a <see cref="CellStyle"/> that applies to the cells of the <see cref="CellRange"/>.
        /// </summary>
        /// <value>
        /// Properties of the <see cref="CellStyle"/> object returned from the <see cref="C1FlexGrid.Styles"/> property will determine the formatting.
        /// You can use <see cref="CellRange.StyleNew"/> to create new <see cref="CellStyle"/> or change properties of the current style to change the range formatting.
        /// </value>
		public CellStyle Style
		{
			get
			{
				AssertValid();
				Util.Styles.Style s = _grid.GetCellStyle(r1, c1);
				if (s == null)
				{
					return null;
				}
				return new CellStyle(s);
			}
			set
			{
				// Assigning null writes null to each cell. This setter does not call AssertValid,
				// so a range with negative bounds runs zero iterations.
				Util.Styles.Style s = (value != null) ? value._style : null;
				for (int r = TopRow; r <= BottomRow; r++)
				{
					for (int c = LeftCol; c <= RightCol; c++)
 				    {
 				        _grid.SetCellStyle(r, c, s);
					}
				}
			}
		}

		/// <summary>
        /// Returns a <see cref="CellStyle"/> object that is the effective style for the first cell in the <see cref="CellRange"/>.
		/// </summary>
		/// <value>Effective style used to display the first cell.</value>
		public CellStyle StyleDisplay
		{
			get
			{
				AssertValid();
				Util.Styles.Style s = _grid.GetStyleDisplay(r1, c1);
				// Always wraps a style, unlike Style, which returns null when the cell has none.
				return new CellStyle(s);
			}
		}

		/// <summary>
        /// Gets or sets a value indicating whether the elements in the range are displayed with check boxes in the <see cref="C1FlexGrid"/> control.
		/// </summary>
        /// <value><see cref="CheckEnum"/> value indicating whether the elements are displayed with checkboxes
        /// and the state of those check boxes.</value>
        /// <remarks>
        /// Use the <see cref="CellRange.Checkbox"/> property to decide whether to display a check box in the cells,
        /// If <see cref="CellRange.Checkbox"/> is set to <c>CheckEnum.Checked</c>, it means cell is checked.
        /// If <see cref="CellRange.Checkbox"/> is set to <c>CheckEnum.Unchecked</c>, it means cell is unchecked.
        /// If <see cref="CellRange.Checkbox"/> is set to <c>CheckEnum.TsChecked</c>, it means cell is rendered as three state checkbox and is checked.
        /// If <see cref="CellRange.Checkbox"/> is set to <c>CheckEnum.TsUnchecked</c>, it means cell is rendered as three state checkbox and is unchecked.
        /// If <see cref="CellRange.Checkbox"/> is set to <c>CheckEnum.TsGrayed</c>, it means cell is rendered as three state checkbox and is grayed.
        /// </remarks>
		public CheckEnum Checkbox
		{
			get
			{
				AssertValid();
				return _grid.GetCellCheck(r1, c1);
			}
			set
			{
				AssertValid();
				for (int r = TopRow; r <= BottomRow; r++)
				{
 				    for (int c = LeftCol; c <= RightCol; c++)
 				    {
						_grid.SetCellCheck(r, c, value);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the image to display in a particular cell.
		/// </summary>
		public Image Image
		{
			get
			{
				AssertValid();
				return _grid.GetCellImage(r1, c1);
			}
			set
			{
				AssertValid();
				for (int r = TopRow; r <= BottomRow; r++)
				{
 				    for (int c = LeftCol; c <= RightCol; c++)
 				    {
						_grid.SetCellImage(r, c, value);
					}
				}
			}
		}

		/// <summary>
        /// Gets or sets any arbitrary value that the application may wish to store with the cells in the cell range.
		/// </summary>
		public object UserData
		{
			get
			{
				AssertValid();
				return _grid.GetCellUserData(r1, c1);
			}
			set
			{
				AssertValid();
 				for (int r = TopRow; r <= BottomRow; r++)
 				{
 				    for (int c = LeftCol; c <= RightCol; c++)
 				    {
 				        _grid.SetCellUserData(r, c, value);
					}
				}
			}
		}

        /// <summary>
        /// Gets or sets the data in the cell range in text format (see remarks).
        /// </summary>
        /// <remarks>
        /// When getting the <see cref="CellRange.Clip"/> property, the returned string will consist of TAB-separated 
        /// columns and CR-LF-separated rows.
        /// Setting the <see cref="CellRange.Clip"/> property updates the cells with the data specified in the supplied string
        /// using the same format: TAB-separated columns and CR-LF-separated rows.<br/>
        /// The string is TAB-delimited rather than comma-delimited because many cells may contain comma-delimited numbers.
        /// </remarks>
        /// <example>
        /// The following code puts a valid 4 columns, 2 rows string into the <see cref="CellRange"/> starting at cell (2, 2):
        /// <code>
        /// //initialize the clip string
        /// string clipString = "a\tb\tc\td\n1\t2\t3\t4";
        /// //set the CellRange location
        /// CellRange cell1 = this.c1FlexGrid1.GetCellRange(2, 2);
        /// //set the clip string to CellRange object
        /// cell1.Clip = clipString;
        /// </code>
        /// </example>
		public string Clip
		{
			get 
			{
				AssertValid();
				// The false flag is passed unchanged to the grid's clip routines for both reading
				// and writing.
				return _grid.GetClipRange(this, false);
			}
			set
			{
				AssertValid();
				_grid.SetClipRange(this, value, false);
			}
		}

        /// <summary>
        /// Clears the contents of this <see cref="CellRange"/> based on the specified value.
        /// </summary>
        /// <param name="clear">A bitwise combination of the <see cref="C1.Win.C1FlexGrid.ClearFlags"/> values specifying what to clear from the cells.</param>
        /// <remarks>
        /// Using this method to clear <c>ClearFlags.Content</c> does not work when the grid is bound.
        /// Local values do not have meaning when a grid is bound because the data is held by the data source.
        /// </remarks>
		public void Clear(ClearFlags clear)
		{
			AssertValid();
			// The whole rectangle is cleared cell by cell with the same flags.
			for (int r = TopRow; r <= BottomRow; r++)
			{
 				for (int c = LeftCol; c <= RightCol; c++)
 				{
					_grid.ClearCell(r, c, clear);
				}
			}
		}

		/// <summary>
		/// Gets a <see cref="String"/> that represent the current <see cref="CellRange"/> object.
		/// </summary>
		/// <returns>A <see cref="String"/> that represent the current <see cref="CellRange"/> object.</returns>
		public override string ToString()
		{
			// Prints the raw corners as stored, not normalized.
			return string.Format("CellRange: ({0},{1})-({2},{3})", r1, c1, r2, c2);
		}
		#endregion
	}
}
