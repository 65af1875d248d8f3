using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using C1.Util;

#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
	/// <summary>
	/// Implements selection in the <see cref="C1FlexGrid"/> control.
	/// </summary>
	internal class SelectionHandler
	{
		C1FlexGrid _grid;
		CellRange _sel = new CellRange(-1, 0);
		SelectionMode _selMode = SelectionMode.CellRange;
		CellRangeDictionary _invCells = new CellRangeDictionary();

		internal SelectionHandler(C1FlexGrid grid)
		{
			_grid = grid;
		}

		#region ** object model
		/// <summary>
		/// Gets or sets a value indicating the type of selection allowed, and whether
		/// multiple ranges can be selected.
		/// </summary>
		public SelectionMode SelectionMode
		{
			get
			{
				return _selMode;
			}
			set
			{
				if (value != _selMode)
				{
					_selMode = value;
					_grid.Invalidate(); // new behavior --> must do a full invalidate
				}
			}
		}

		/// <summary>
		/// Gets or sets the range of cells that are selected in the grid.
		/// </summary>
		public CellRange Selection
		{
			get
			{
				return _sel;
			}
			set
			{
				Select(value.Row, value.Column, value.Row2, value.Column2, true);
			}
		}

		/// <summary>
		/// Selects the specified range of cells.
		/// </summary>
		/// <param name="row">Row index of one corner of the cell range.</param>
		/// <param name="col">Column index of one corner of the cell range.</param>
		/// <param name="row2">Row index of the opposite corner of the cell range.</param>
		/// <param name="col2">Column index of the opposite corner of the cell range.</param>
		/// <param name="scrollIntoView">Whether to scroll the new selection into view.</param>
		public void Select(int row, int col, int row2, int col2, bool scrollIntoView)
		{
			// old selection/new selection
			var oldSel = _sel;
			var newSel = new CellRange(row, col, row2, col2);

			// keep selection within reasonable bounds
			newSel.Row = Math.Min(newSel.Row, _grid.Rows.Count - 1);
			newSel.Row2 = Math.Min(newSel.Row2, _grid.Rows.Count - 1);

			// adjust selection to match selection model
			newSel = AdjustSelection(newSel, false);

			// get out if nothing changed
			if (newSel == _sel)
			{
				if (scrollIntoView)
				{
					_grid.ScrollIntoView(newSel.Row, newSel.Column);
				}
				return;
			}

			// raise the SelectionChanging event
			var e = new CellRangeEventArgs(_grid.Cells, newSel);
			_grid.OnSelectionChanging(e);
			if (e.Cancel)
			{
				return;
			}

			// do not allow selection while editing
			if (_grid.ActiveEditor != null)
			{
				return;
			}

			// update selection
			_sel = newSel;

			// update selected rows in ListBox mode
			if (_grid.SelectionMode == SelectionMode.ListBox)
			{
				var rows = _grid.Rows;
				// In ListBox mode every row's Selected flag is rewritten to match the new range,
				// and rows outside the range are cleared.
				for (int r = 0; r < rows.Count; r++)
				{
					rows[r].SetFlag(RowColFlags.Selected, newSel.ContainsRow(r));
				}
			}
            _grid.UpdateSelectedItems(false);
			// update scroll position
			if (scrollIntoView)
			{
				_grid.ScrollIntoView(newSel.Row, newSel.Column);
			}

			// invalidate cells whose selection state has changed
			foreach (var rng in GetRangeDelta(oldSel, newSel).Keys)
			{
				UpdateRangeBrushes(rng);
			}

			// update header backgrounds
			if (_grid.ColumnHeaderSelectedBackground != null)
			{
				UpdateHeaderBackground(true);
			}
			if (_grid.RowHeaderSelectedBackground != null)
			{
				UpdateHeaderBackground(false);
			}

			// update marquee
			_grid.UpdateMarquee();

			// done
			_grid.OnSelectionChanged(e);

		}

		public void UpdateRowSelection()
		{
			//called in BindListColumns
			if (_grid.SelectionMode == SelectionMode.ListBox)
			{
				for (int row = _sel.TopRow; row <= _sel.BottomRow
					&& row > -1 && row < _grid.Rows.Count; row++)
				{
					_grid.Rows[row].Selected = true;
				}
			}
		}

		public void UpdateRangeBrushes(CellRange rng)
		{
			if (!_grid.IsRangeValid(rng))
				return;

			foreach (var root in rng.Cells)
			{
				var merged = _grid.GetMergedRange(_grid.Cells, root);
				if (!_grid.Columns[merged.Column].IsVisible ||
					!_grid.Rows[merged.Row].IsVisible)
					continue;
				// Off-screen cells are skipped unless they lie in a frozen row or column, which is
				// always visible.
				if (!_grid.ViewRange.Intersects(merged)
					&& merged.Row >= _grid.Rows.Frozen && merged.Column >= _grid.Columns.Frozen)
					continue;

				var factory = _grid.GetCellFactory();
				// A new cell is built only as a template. Its brushes are copied onto the live
				// element and the template is then disposed, so the visual tree is not rebuilt.
				var pnl = factory.CreateCell(_grid, CellType.Cell, merged) as Border;
				if (pnl != null)
				{
					var old = _grid.Cells.GetCellElement(merged) as Border;
					if (old != null)
						CopyBrushes(old, pnl);
					factory.DisposeCell(_grid, CellType.Cell, pnl);
				}
			}
		}

		/// <summary>
		/// Copies brushes from one panel to another (used to update cell styling without recreating the element).
		/// </summary>
		private void CopyBrushes(DependencyObject dst, DependencyObject src)
		{
			// must have the same types
			if (src == null || dst == null || src.GetType() != dst.GetType())
				return;

			// copy known properties
			var t = dst.GetType();
			// Dependency properties are found through their public static fields. Polygon inherits
			// its brush fields, so the base classes are searched for it.
			var flags = BindingFlags.Public | BindingFlags.Static;
			if (typeof(Polygon).IsAssignableFrom(t))
				flags |= BindingFlags.FlattenHierarchy;
			foreach (var fi in t.GetFields(flags))
			{
				var prop = fi.GetValue(null) as DependencyProperty;
				if (prop != null)
				{
					var sv = src.ReadLocalValue(prop);
					var brush = sv as Brush;
					if (brush != null)
					{
						dst.SetValue(prop, brush);
					}
				}
			}

			// drill into inner stuff
			if (src is System.Windows.Controls.Border && dst is System.Windows.Controls.Border)
			{
				CopyBrushes(((System.Windows.Controls.Border)dst).Child, ((System.Windows.Controls.Border)src).Child);
			}
			if (src is Panel && dst is Panel)
			{
				var sc = ((Panel)src).Children;
				var dc = ((Panel)dst).Children;
				// Child panels are matched by position, so only identical structures are walked.
				if (sc.Count == dc.Count)
				{
					for (int i = 0; i < sc.Count; i++)
					{
						CopyBrushes(dc[i], sc[i]);
					}
				}
			}
		}

		private void UpdateHeaderBackground(bool columns)
		{
			GridPanel pnlHeader = columns ? _grid.ColumnHeaders : _grid.RowHeaders;
			var back = columns ? _grid.ColumnHeaderBackground : _grid.RowHeaderBackground;
			var backSelected = columns ? _grid.ColumnHeaderSelectedBackground : _grid.RowHeaderSelectedBackground;
			// Headers must be laid out before their cells can be enumerated.
			pnlHeader.UpdateLayout();
			foreach (UIElement child in pnlHeader.Children)
			{
				var border = child as Border;
				if (border != null)
				{
					var rng = new CellRange(border);
					// A row header cell in column 0 that shows a validation error keeps its error
					// styling and is not recolored.
					if (columns || rng.Column != 0 || !_grid.ShowErrors || _grid.ErrorStyle == null || String.IsNullOrEmpty(_grid.Rows[rng.Row].GetErrors(null)))
					{
						if (columns)
							rng.Row = -1;
						else
							rng.Column = -1;
						border.Background = GetSelectedState(rng) == SelectedState.None ? back : backSelected;
					}
				}
			}
		}
		public SelectedState GetSelectedState(CellRange rng)
		{
			var sel = _grid.Selection;

			// need special case to handle merged cells: 
			//if cursor falls within merged range, return Cursor
			if (rng.Contains(sel.Row, sel.Column))
			{
				return SelectedState.Cursor;
			}

			// test if row or column is fully selected
			if (_grid.Rows.IsSelected(rng.Row) || _grid.Columns.IsSelected(rng.Column))
			{
				return SelectedState.Selected;
			}

			// adjust selection to match selection model
			sel = AdjustSelection(sel, true);

			// check row/column headers
			if (rng.Row < 0 && sel.ContainsColumn(rng.Column) || rng.Column < 0 && sel.ContainsRow(rng.Row))
			{
				return SelectedState.Selected;
			}

			if (_grid.SelectionMode == SelectionMode.ListBox)
			{
				return SelectedState.None;
			}
			if (!rng.Intersects(sel))
			{
				return SelectedState.None;
			}

			// select range within grid
			return SelectedState.Selected;
		}
		#endregion

		#region ** implementation
		public void MoveSelection(SelMove rowMove, SelMove colMove, bool extend, double pageSize)
		{
			// move the selection
			var rows = _grid.Rows;
			var cols = _grid.Columns;

			// find direction of movement (clipped later)
			var refCell = GetReferenceCell(rowMove, colMove, extend);

			// special case tab/shift-tab
			if (colMove == SelMove.NextCell)
			{
				int col = cols.FindVisibleCell(refCell.Column, SelMove.Next, pageSize);
				int row = refCell.Row;
				// If there is no next column, Tab wraps to the first visible column of the next
				// visible row. Next from 0 and then Previous yields column 0 when it is visible.
				if (col == refCell.Column)
				{
					row = rows.FindVisibleCell(row, SelMove.Next, pageSize);
					if (row > refCell.Row)
					{
						col = cols.FindVisibleCell(0, SelMove.Next, pageSize);
						col = cols.FindVisibleCell(col, SelMove.Previous, pageSize);
					}
				}

				_grid.Select(row, col, true);
			} // special case tab/shift-tab
			else if (colMove == SelMove.PreviousCell)
			{
				int col = cols.FindVisibleCell(refCell.Column, SelMove.Previous, pageSize);
				int row = refCell.Row;
				if (col == refCell.Column)
				{
					row = rows.FindVisibleCell(row, SelMove.Previous, pageSize);
					if (row < refCell.Row)
					{
						col = cols.FindVisibleCell(cols.Count - 1, SelMove.Previous, pageSize);
						col = cols.FindVisibleCell(col, SelMove.Next, pageSize);
					}
				}

				_grid.Select(row, col, true);
			} 
			else
			{
				// apply selection move in rows/cols
				var row = rows.FindVisibleCell(refCell.Row, rowMove, pageSize);
				var col = cols.FindVisibleCell(refCell.Column, colMove, pageSize);

				// update selection
				if (extend)
				{
					var sel = _grid.Selection;
					_grid.Select(row, col, sel.Row2, sel.Column2, true);
				}
				else
				{
					_grid.Select(row, col, true);
				}

				// keep panels aligned when using keyboard (TP 129205)
				var pos = _grid.ScrollPosition;
				// Moving from the scrolled area into a frozen row or column resets that scroll
				// offset so the panes line up.
				if (refCell.Row >= _grid.Rows.Frozen && row < _grid.Rows.Frozen)
				{
					pos.Y = 0;
				}
				if (refCell.Column >= _grid.Columns.Frozen && col < _grid.Columns.Frozen)
				{
					pos.X = 0;
				}
				_grid.ScrollPosition = pos;
			}

			if (_grid.ActiveEditor == null)
			{
				C1.Util.Util.SetFocus(_grid);
			}
		}

		internal CellRange AdjustSelection(CellRange rng, bool invalidating)
		{
			// adjust selection based on selection mode
			switch (SelectionMode)
			{
				case SelectionMode.Cell:
					rng = new CellRange(rng.Row, rng.Column);
					break;

				case SelectionMode.Row:
					// Row mode keeps one row. When invalidating, ranges cover all columns so
					// entire rows are restyled.
					rng.Row2 = rng.Row;
					if (invalidating)
					{
						rng.Column = 0;
						rng.Column2 = _grid.Columns.Count - 1;
					}
					break;

				case SelectionMode.RowRange:
				case SelectionMode.ListBox:
					if (invalidating)
					{
						rng.Column = 0;
						rng.Column2 = _grid.Columns.Count - 1;
					}
					break;
			}

			// clip to the range of cells in view
			if (invalidating)
			{
				var viewRng = _grid.ViewRange;

				// When panes are frozen the clip range starts at 0, so frozen cells outside the
				// scrolled view stay included.
				if (_grid.Columns.Frozen > 0)
				{
					viewRng.Column = 0;
				}
				if (_grid.Rows.Frozen > 0)
				{
					viewRng.Row = 0;
				}

				rng = rng.Intersection(viewRng);
			}

			// return adjusted range
			return rng;
		}
		private CellRangeDictionary GetRangeDelta(CellRange r1, CellRange r2)
		{
			// build dictionary containing all cells that are on one range but not on the other
			_invCells.Clear();
			// Both cursor cells are always included because their cursor state changes even when
			// the ranges overlap.
			_invCells[new CellRange(r1.Row, r1.Column)] = null;
			_invCells[new CellRange(r2.Row, r2.Column)] = null;

			// add invalidated cells
			r1 = AdjustSelection(r1, true);
			r2 = AdjustSelection(r2, true);

			// add minuend cells
			foreach (var rng in r1.Cells)
			{
				if (!r2.Contains(rng))
				{
					_invCells[rng] = null;
				}
			}

			// add subtrahend cells
			foreach (var rng in r2.Cells)
			{
				if (!r1.Contains(rng))
				{
					_invCells[rng] = null;
				}
			}

			// done
			return _invCells;
		}


    CellRange GetReferenceCell(SelMove rowMove, SelMove colMove, bool extend)
		{
			var sel = _grid.Selection;
			var refCell = new CellRange(sel.Row, sel.Column);
            refCell = _grid.GetMergedRange(_grid.Cells, refCell);

			// expand cell reference for keynav: use the bottom/right corners for Down/Right;
			// use the top/left corners for Up/Left (Excel 2007 only)
			switch (rowMove)
			{
				case SelMove.None:
					refCell.Row = sel.Row;
					break;
				case SelMove.Next:
				case SelMove.NextCell:
					// When moving down or right from a merged cell, start at its far edge so the
					// move leaves the merged range.
					refCell.Row = refCell.BottomRow;
					break;
			}
			switch (colMove)
			{
				case SelMove.None:
					refCell.Column = sel.Column;
					break;
				case SelMove.Next:
				case SelMove.NextCell:
					refCell.Column = refCell.RightColumn;
					break;
			}

			// done
			return refCell;
		}
		#endregion
	}

	internal class UnboundRowStorage : Dictionary<Column, object>
	{
		Row _row;

		public UnboundRowStorage(Row row)
		{
			_row = row;
		}
		public bool SetValue(Column col, object value)
		{
			// update column values

			object current;
			// Returns false when the value does not change, so callers can skip change
			// notifications.
			if (TryGetValue(col, out current) && object.Equals(current, value))
			{
				return false;
			}

			var canConvertValue = _row.Rows.CellType == CellType.Cell && col.Columns.CellType == CellType.Cell;

			// For NewRowTemplate, do not check value type change immediately because ItemType is not always determined.
			//     e.g.   _grid.ItemsSource = new ObservableCollection<Data>();
			//            then NewRowTemplate = new Data{Index = 1} will convert 1 to double.
			//            This is because when ItemsSource is empty (ItemsSourceType is null), new row's DataItem is dynamic.
			if (_row.Rows.Grid.ItemsSource != null && _row.DataItem == null) canConvertValue = false;

			// if column has a DataType and the new value is set for a Cell row, try to convert the value to the column data type.

			if (canConvertValue && value != null)
			{
				var dataType = col.DataType;

				// rows' DataType is default to object. No point convert value to object.
				if (dataType != null && dataType != typeof(object))
				{
					// A value that cannot be converted to the column's DataType is rejected and
					// the stored value is left unchanged.
					if (col.TryChangeType(ref value))
					{
						this[col] = value;
						return true;
					}
					return false;
				}
			}

			// otherwise, simply assign the value
			this[col] = value;
			return true;
		}
	}
}
