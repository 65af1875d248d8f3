using System;
using C1.Win.C1FlexGrid.Util;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Keeps the current selection range for one grid model, plus the row and column objects at its
	/// corners so the range can follow them after rows or columns move.
	/// </summary>
	internal class GridSelHandler
	{
		internal GridModel _grid;
		internal SelectionModeEnum _mode;
		/// <summary>
		/// r1/c1 is the cursor cell; r2/c2 is the extended end. -2 marks no selection.
		/// </summary>
		internal CellRange _range;

		// storage
		internal RowCol _row;
		/// <summary>
		/// Corner objects kept by SaveRange and used by ValidateIndex to relocate indices after
		/// inserts or deletes.
		/// </summary>
		internal RowCol _rowsel;
		internal RowCol _col;
		internal RowCol _colsel;

		// selection changing
		internal CellRange _oldRange;
		/// <summary>
		/// Pending range, read by handlers of BeforeSelChange; they may set _selCancel to veto the
		/// change.
		/// </summary>
		internal CellRange _newRange;
		internal bool _selCancel;

		internal GridSelHandler(GridModel grid)
		{
			_grid = grid;
			_mode = SelectionModeEnum.Default;
			_range = new CellRange(_grid, -2, -2);
		}
		internal SelectionModeEnum SelectionMode
		{
			get{ return _mode; }
			set 
			{
				if (_mode == value)
					return;
				// ListBox mode keeps selection in per-row flags, so they are cleared when leaving
				// it or they would keep drawing as selected.
				if (_mode == SelectionModeEnum.ListBox)
				{
					RowCollection rows = _grid._rows;
					for (int r = 0; r < _grid._rows.Count; r++)
						rows[r].SetFlags(RowColFlags.Selected, false);
				}
				_mode = value;
				_grid.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}

		internal void Select(C1FlexGridBase view, CellRange newRange, bool show)
		{
			// from view's point of view, row & col selection are the same (equal) 
			if (newRange.Equals(_range))
				return;

			// check values
			if (IsBadRange(newRange))
				throw new IndexOutOfRangeException("Invalid parameters for Select method.");

			// do nothing if finish editing failed (e.g. user hit escape or pressed ctrl+tab)
			if (!view.FinishEditing())
				return;

			// store new range
			_oldRange = _range;
			_newRange = newRange;

			// notify views that selection is about to change
			_grid.NotifyViews(GridChangedTypeEnum.BeforeSelChange);
			// A BeforeSelChange handler set the cancel flag; the range and flags stay unchanged.
			if (_selCancel)
				return;

			// change "selected" flags if necessary
			if (_mode == SelectionModeEnum.ListBox)
			{
				// r1..r2 span the first and last rows whose flag changed, so one notification
				// repaints them; -1 means none changed.
				int r1 = -1, r2 = -1;
				RowCollection rows = _grid._rows;
				for (int r = 0; r < rows.Count; r++)
				{
					bool sel = newRange.ContainsRow(r);
					if (rows[r].ChangeFlags(RowColFlags.Selected, sel))
					{
						if (r1 < 0)
							r1 = r;
						r2 = r;
					}
				}
				_grid.NotifyViews(GridChangedTypeEnum.RowSelected, r1, -1, r2, -1);
			}

			// check whether selection did _not_ change
			if (newRange.Equals(_range))
			{
				if (show)
					view.ShowCell(_range.r2, _range.c2);
				return;
			}

			// refresh cells that _were_ selected
			switch (_mode)
			{
				case SelectionModeEnum.ListBox:
					_grid.NotifyViews(GridChangedTypeEnum.RepaintRange, _range.r1, _range.c1);
					_grid.NotifyViews(GridChangedTypeEnum.RepaintRange, newRange.r1, newRange.c1);
					break;

				case SelectionModeEnum.Row:
				case SelectionModeEnum.RowRange:
					// Row modes highlight full rows, so the repaint covers all scrollable columns,
					// not just the range columns.
					int c1 = view.Cols.Fixed, c2 = view.Cols.Count - 1;
					_grid.NotifyViews(GridChangedTypeEnum.RepaintRange, _range.r1, c1, _range.r2, c2);
					_grid.NotifyViews(GridChangedTypeEnum.RepaintRange, newRange.r1, c1, newRange.r2, c2);
					break;

				case SelectionModeEnum.Column:
				case SelectionModeEnum.ColumnRange:
					int r1b = view.Rows.Fixed, r2b = view.Rows.Count - 1;
					_grid.NotifyViews(GridChangedTypeEnum.RepaintRange, r1b, _range.c1, r2b, _range.c2);
					_grid.NotifyViews(GridChangedTypeEnum.RepaintRange, r1b, newRange.c1, r2b, newRange.c2);
					break;

				default:
					// build regions to repaint when changing selection
					CellRange rg = _range.Delta(newRange);
					if (rg.IsValid)
						_grid.NotifyViews(GridChangedTypeEnum.RepaintRange, rg);
					else
					{
						_grid.NotifyViews(GridChangedTypeEnum.RepaintRange, _range);
						_grid.NotifyViews(GridChangedTypeEnum.RepaintRange, newRange);
					}
					break;
			}

			// change range and values
			SaveRange(newRange);

			// notify views that selection changed
			_grid.NotifyViews(GridChangedTypeEnum.AfterSelChange);
			if (show)
				view.ShowCell(_range.r2, _range.c2);
		}

		/// <summary>
		/// ListBox-style row selection. With no row list, only the given row is toggled; otherwise
		/// rows from the anchor to the given row get the select value, and rows dropped from the
		/// old span revert to their state in selRows.
		/// </summary>
		internal void SelectList(C1FlexGridBase view, int row, int col, bool select, RowCollection selRows)
		{
			GridModel grid = _grid;
			RowCollection rows = grid._rows;

			// do nothing if finish editing failed (e.g. user hit escape or pressed ctrl+tab)
			if (!view.FinishEditing())
				return;

			// do simple range selection if no list
			if (selRows == null)
			{
				// store new range
				_oldRange = _newRange = _range;
				// The column range is left as is; only the rows move to the clicked row.
				_newRange.r1 = _newRange.r2 = row;

				// notify views that selection is about to change
				_grid.NotifyViews(GridChangedTypeEnum.BeforeSelChange);
				if (_selCancel)
					return;

				// change rows' "selected" flags
				grid.NotifyViews(GridChangedTypeEnum.RowSelected, _range.r1, -1, _range.r2, -1);
				_range.r1 = _range.r2 = row;
				// A click on a fixed column leaves the selected columns unchanged.
				if (col >= grid._cols.Fixed)
					_range.c1 = _range.c2 = col;
				SaveRange(_range);
				rows[row].Selected = select;

				// notify views that selection changed
				_grid.NotifyViews(GridChangedTypeEnum.AfterSelChange);
				return;
			}
			
			// handle list range selection
			int r1 = -1;
			int r2 = -1;

			// store new range
			_oldRange = _newRange = _range;
			_newRange.r2 = row;

			// notify views that selection is about to change
			_grid.NotifyViews(GridChangedTypeEnum.BeforeSelChange);
			if (_selCancel)
				return;

			// unselect rows that were selected and are out of the new range
			for (int r = _range.TopRow; r <= _range.BottomRow; r++)
			{
				if (!_newRange.ContainsRow(r))
				{
					// Rows leaving the span go back to whether they were in the list saved before
					// the extension.
					bool sel = selRows.Contains(rows[r]);
					if (rows[r].ChangeFlags(RowColFlags.Selected, sel))
					{
						if (r1 < 0)
							r1 = r;
						r2 = r;
					}
				}
			}

			// store new range
			SaveRange(_newRange);

			// select rows and update range
			for (int r = _range.TopRow; r <= _range.BottomRow; r++)
			{
				if (rows[r].ChangeFlags(RowColFlags.Selected, select))
				{
					if (r1 < 0)
						r1 = r;
					r2 = r;
				}
			}

			// repaint grid and notify views
			grid.NotifyViews(GridChangedTypeEnum.RowSelected, r1, -1, r2, -1);
			_grid.NotifyViews(GridChangedTypeEnum.AfterSelChange);

			// show new control
			view.ShowCell(row, col);
		}

		internal bool IsCellSelected(int row, int col)
		{
			// Row and column modes never highlight fixed cells; Cell, CellRange and Default do not
			// check this.
			bool fixed_ = _grid.IsCellFixed(row, col);

			// these modes define their own selection areas
			switch (_mode)
			{
				case SelectionModeEnum.Cell:
					if (row == _range.r1 && col == _range.c1)
						return true;
					break;

				case SelectionModeEnum.CellRange:
					if (_range.Contains(row, col))
						return true;
					break;

				case SelectionModeEnum.Default:
					// draw selection (careful with row/col range!)
					if (_range.Contains(row, col))
						return true;
					break;

				case SelectionModeEnum.Row:
					if (row == _range.r1 && !fixed_)
						return true;
					break;

				case SelectionModeEnum.RowRange:
					if (_range.ContainsRow(row) && !fixed_)
						return true;
					break;

				case SelectionModeEnum.Column:
					if (col == _range.c1 && !fixed_)
						return true;
					break;

				case SelectionModeEnum.ColumnRange:
					if (_range.ContainsCol(col) && !fixed_)
						return true;
					break;
			}

			// check individual rows/cols selection (ignores fixed area)
			GridModel grid = _grid;
			// Cells outside the mode's range can still be selected through row or column flags, as
			// in ListBox mode.
			return (!grid.IsCellFixed(row, col) && (grid._rows[row].Selected || grid._cols[col].Selected));
		}

		/// <summary>
		/// Only modes whose repaint is limited to the changed range allow the partial invalidate;
		/// row and column modes repaint whole bands.
		/// </summary>
		internal bool FastInvalidateOK()
		{
			switch (_mode)
			{
				// neither Row nor Column selection modes are OK!
				case SelectionModeEnum.Default:
				case SelectionModeEnum.Cell:
				case SelectionModeEnum.CellRange:
					return true;

				default:
					return false;
			}
		}
		internal bool CanExtend()
		{
			switch (_mode)
			{
				case SelectionModeEnum.Cell:
				case SelectionModeEnum.Row:
				case SelectionModeEnum.Column:
					return false;

				default:
					return true;
			}
		}
		internal bool IsCellCursor(int row, int col)
		{
			return (row == _range.r1 && col == _range.c1);
		}
		internal bool HasCursor()
		{
			return !_grid.IsBadRowCol(_range.r1, _range.c1);
		}
		internal CellRange GetRange()
		{
			return _range;
		}
		internal System.Drawing.Point GetCursor()
		{
			return new System.Drawing.Point(_range.c1, _range.r1);
		}

		internal bool IsBadRange(CellRange rg)
		{
			// -2 means no selection and -1 a new row or column; anything lower is rejected.
			if (rg.r1 < -2 || rg.c1 < -2 || rg.r2 < -2 || rg.c2 < -2)
				return true;
			GridModel g = _grid;
			int mx = g._rows.Count - 1;
			if (rg.r1 > mx || rg.r2 > mx)
				return true;
			mx = g._cols.Count - 1;
			if (rg.c1 > mx || rg.c2 > mx)
				return true;
			return false;
		}

		/// <summary>
		/// Re-syncs the range after rows or columns changed, and raises selection events only if an
		/// index moved.
		/// </summary>
		internal void Validate()
		{
			// validate range, check whether it changed
			_newRange = _oldRange = _range;
			GridModel g = _grid;
			ValidateIndex(g._rows, ref _newRange.r1, ref _row);
			ValidateIndex(g._rows, ref _newRange.r2, ref _rowsel);
			ValidateIndex(g._cols, ref _newRange.c1, ref _col);
			ValidateIndex(g._cols, ref _newRange.c2, ref _colsel);
			if (!_newRange.Equals(_oldRange))
			{
				_grid.NotifyViews(GridChangedTypeEnum.BeforeSelChange);
				_range = _newRange;
				_grid.NotifyViews(GridChangedTypeEnum.AfterSelChange);
			}
		}
		internal void ValidateIndex(RowColCollection coll, ref int index, ref RowCol item)
		{
			// new rows/columns
			if (index == -1)
			{
				item = null;
				return;
			}

			// avoid selecting fixed rows/cols
			if (index < coll.Fixed && coll.Count > coll.Fixed)
			{
				index = coll.Fixed;
				item = coll[index];
				return;
			}

			// check item
			if (index >= 0 && index < coll.Count && coll[index] == item)
				return;

			// try to locate item in collection
			if (item != null)
			{
				int i = coll._items.IndexOf(item);
				if (i > -1)
				{
					index = i;
					return;
				}
			}

			// can't find it, replace it with last one
			if (index >= coll.Count)
			{
				index = coll.Count - 1;
				if (index <= coll.Fixed)
					index = -2;
			}
			item = (index > -1) ? coll[index] : null;
		}

		internal void SaveRange(CellRange rg)
		{
			GridModel g = _grid;
			_range = rg;
			_row = g.IsBadRow(rg.r1) ? null : g._rows[rg.r1];
			_rowsel = g.IsBadRow(rg.r2) ? null : g._rows[rg.r2];
			_col = g.IsBadCol(rg.c1) ? null : g._cols[rg.c1];
			_colsel = g.IsBadCol(rg.c2) ? null : g._cols[rg.c2];
		}
	}
}
