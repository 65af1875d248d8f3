using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1FlexGrid.Util.Styles;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Turns raw mouse events on a grid into resize, freeze, drag, sort, edit, tree and selection
	/// actions, keeping the operation in progress in _state between down, move and up.
	/// </summary>
	internal class GridMouseHandler
	{
		/// <summary>
		/// Width in pixels of the zone around a border that counts as a resize or freeze hit; it
		/// also sets the marquee thickness.
		/// </summary>
		internal const int MOUSE_THRESHOLD_SIZE = 3; // can't be zero--too accurate
		/// <summary>
		/// Distance in pixels from the scroll area edge that starts auto-scroll while dragging.
		/// </summary>
		internal const int MOUSE_THRESHOLD_SCRL = 3; // can't be zero--too accurate
		internal const int MOUSE_THRESHOLD_DRAG = 10; // can't be zero--start dragging prematurely
		/// <summary>
		/// Timer interval in milliseconds for re-running drag handling while the mouse is outside
		/// the scroll area.
		/// </summary>
		internal const int MOUSE_TIMER_DELAY = 50;

		internal enum MouseStateEnum
		{
			None,
			PreOLEDrag,
			PreResizingRow,
			PreResizingCol,
			ResizingRow,
			ResizingCol,
			PreFreezingRow,
			PreFreezingCol,
			FreezingRow,
			FreezingCol,
			PreDraggingRow,
			PreDraggingCol,
			DraggingRow,
			DraggingCol,
			Selecting,
			SelectingRows,
			SelectingCols,
			SelectingList,
		}

		protected C1FlexGridBase _view;
		protected MouseStateEnum _state;
		protected HitTestInfo _htDown, _htDrag;
		protected Rectangle _scroll;
		protected int _dragTarget;
		protected int _dragMin, _dragMax;
		protected Timer _scrollTimer;
		protected RowCollection _listSelection;
		protected bool _listSelect;
		protected Marquee _marquee;
		/// <summary>
		/// Set on mouse down and cleared once the drag leaves the frozen area.
		/// </summary>
		protected bool _frozenRow, _frozenCol; // this field indicate that one of the first selected cells is frozen

		internal GridMouseHandler(C1FlexGridBase view)
		{
			_view = view;
			_scrollTimer = new Timer();
			_scrollTimer.Interval = MOUSE_TIMER_DELAY;
			_scrollTimer.Enabled = false;
			_scrollTimer.Tick += TimerTick;
			_marquee = new Marquee(view);
		}

		// external entry point for mouse down
		// returns true if event was handled
		internal bool HandleDown(MouseEventArgs e)
		{
			// hit-test for interesting mouse behavior
			_htDown = _htDrag = HitTest(e.X, e.Y);
			switch (_htDown.Type)
			{
			case HitTestTypeEnum.RowFreeze:
				_state = MouseStateEnum.PreFreezingRow;
				if (HandleDownFreezing())return true;
				break;

			case HitTestTypeEnum.ColumnFreeze:
				_state = MouseStateEnum.PreFreezingCol;
				if (HandleDownFreezing())return true;
				break;

			case HitTestTypeEnum.RowResize:
				_state = MouseStateEnum.PreResizingRow;
				if (HandleDownResizing())return true;
				break;

			case HitTestTypeEnum.ColumnResize:
				_state = MouseStateEnum.PreResizingCol;
				if (HandleDownResizing())return true;
				break;

			case HitTestTypeEnum.Checkbox:
			case HitTestTypeEnum.EditButton:
				if (HandleDownEditor(false))return true;
				break;

			case HitTestTypeEnum.OutlineBar:
			case HitTestTypeEnum.OutlineTree:
				if (HandleDownTree()) return true;
				break;

			case HitTestTypeEnum.ColumnHeader:
			case HitTestTypeEnum.RowHeader:
				if (HandleDownHeaders())return true;
				break;

			// regular cells do selections
			}
			if (HandleDownSelection())
			{
				// The timer keeps selection drags scrolling when the mouse is held still outside
				// the grid.
				_scrollTimer.Enabled = true;
				return true;
			}
			return false;
		}

		// respond to clicking on freeze bars
		internal bool HandleDownFreezing()
		{
			if (_htDown.Type == HitTestTypeEnum.ColumnFreeze)
			{
				RowColEventArgs e = new RowColEventArgs(-1, _view.Cols.Frozen);
				_view.OnBeforeFreezeRowCol(e);
				if (!e.Cancel)
				{
					_state = MouseStateEnum.FreezingCol;
					UpdateFreezeCol(true);
					return true;
				}
			}

			if (_htDown.Type == HitTestTypeEnum.RowFreeze)
			{
				RowColEventArgs e = new RowColEventArgs(_view.Rows.Frozen, -1);
				_view.OnBeforeFreezeRowCol(e);
				if (!e.Cancel)
				{
					_state = MouseStateEnum.FreezingRow;
					UpdateFreezeRow(true);
					return true;
				}
			}
			return false;
		}

		// respond to clicking on resize dividers
		internal bool HandleDownResizing()
		{
			if (_htDown.Type == HitTestTypeEnum.ColumnResize)
			{
				RowColEventArgs e = new RowColEventArgs(-1, _htDown.Column);
				_view.OnBeforeResizeRowCol(e);
				if (!e.Cancel)
				{
					_state = MouseStateEnum.ResizingCol;
					UpdateResizeCol(true);
					return true;
				}
			}
			
			if (_htDown.Type == HitTestTypeEnum.RowResize)
			{
				RowColEventArgs e = new RowColEventArgs(_htDown.Row, -1);
				_view.OnBeforeResizeRowCol(e);
				if (!e.Cancel)
				{
					_state = MouseStateEnum.ResizingRow;
					UpdateResizeRow(true);
					return true;
				}
			}
			return false;
		}
		// respond to clicks in cells with edit buttons or checkboxes
		internal bool HandleDownEditor(bool dblClick)
		{
			int row = _htDown.Row, col = _htDown.Column;
			// Invalid coordinates, e.g. -1 from a miss, are rejected before any editor lookup.
			if (_view._grid.IsBadRowCol(row, col))return false;

			EditorTypeEnum edit = _view.EditHandler.GetEditorType(row, col);
			if (edit != EditorTypeEnum.Checkbox)
			{
				// ignore fixed cells unless they're check boxes
				if (_view._grid.IsCellFixed(row, col))return false;

				// ignore clicks away from buttons that are always shown
				if (!dblClick && !_view.CellHasButton(row, col))return false;
			}

			// in a cell that can be edited
			Point pt = new Point(_htDown.X, _htDown.Y);
			if (!_view.StartEditing(row, col, pt, dblClick))return false;

			// cancel any grid operation in progress
			ResetMouse();
			return true;
		}
		// respond to clicking on outline bar or symbols
		internal bool HandleDownTree()
		{
			int outLevel = GetOutlineButton(_htDown.X, _htDown.Y, _htDown.Row, _htDown.Column);
			if (outLevel > -1)
			{
				_view._grid._tree.Show(outLevel);
				return true;
			}
			
			bool treeClick = GetTreeButton(_htDown.X, _htDown.Y, _htDown.Row, _htDown.Column);
			if (treeClick)
			{
				Node nd = _view.Rows[_htDown.Row].Node;
				nd.Collapsed = !nd.Collapsed;
				return true;
			}
			return false;
		}
		// clicking on a column header prepares dragging or sorting,
		// clicking on a row header prepares dragging
		internal bool HandleDownHeaders()
		{
			// Misses report -1, which must not reach the Allow checks that index collections.
			if (_htDown.Column < 0 || _htDown.Row < 0)return false;

			if (_htDown.Type == HitTestTypeEnum.ColumnHeader)
			{
				// A column header is worth tracking if it can be dragged or sorted; mouse-up tells
				// which.
				if (!AllowDragCol(_htDown.Column) && !AllowSortCol(_htDown.Column))return false;
				_state = MouseStateEnum.PreDraggingCol;
				return true;
			}

			if (_htDown.Type == HitTestTypeEnum.RowHeader)
			{
				if (!AllowDragRow(_htDown.Row))return false;
				_state = MouseStateEnum.PreDraggingRow;
				return true;
			}
			return false;
		}

		// handle mouse clicks in cells
		internal bool HandleDownSelection()
		{
			CellRange r = new CellRange(_view._grid, _htDown.Row, _htDown.Column);
			if (r.r1 < 0 || r.c1 < 0) return false;

			// shift-click extends selection, control-click selects a range
			bool extend = _view._shift;
			bool ctrl = _view._control;

			// overwrite range for fixed cells
			bool frow = _view.Rows.IsFixed(r.r1);
			bool fcol = _view.Cols.IsFixed(r.c1);
			if (frow)
			{
				r.r1 = _view.Rows.Fixed;
				r.r2 = _view.Rows.Count - 1;
				// Keeps r1 <= r2 when every row is fixed, so the range never inverts.
				if (r.r1 > r.r2) r.r1 = r.r2;
			}
			if (fcol)
			{
				r.c1 = _view.Cols.Fixed;
				r.c2 = _view.Cols.Count - 1;
				if (r.c1 > r.c2) r.c1 = r.c2;
			}
			// Remember whether the first selected cell is in a frozen column, so dragging keeps
			// hit-testing frozen cells until the mouse leaves the frozen area.
			_frozenCol = !fcol && _view.Cols.IsFrozen(_htDown.Column);
			_frozenRow = !frow && _view.Rows.IsFrozen(_htDown.Row);

			switch (_view.SelectionMode)
			{
			case SelectionModeEnum.Cell:
			case SelectionModeEnum.CellRange:
				// A header click in cell modes keeps the current row instead of selecting the
				// whole span set above.
				if (frow) r.r1 = r.r2 = _view.Row;
				if (fcol) r.c1 = r.c2 = _view.Col;
				break;

			case SelectionModeEnum.Row:
			case SelectionModeEnum.RowRange:
			case SelectionModeEnum.ListBox:
				// Row-type selection modes ignore clicks on column headers.
				if (frow) return false;
				if (fcol) r.c1 = r.c2 = _view.Col;
				break;

			case SelectionModeEnum.Column:
			case SelectionModeEnum.ColumnRange:
				// Column-type selection modes ignore clicks on row headers.
				if (fcol) return false;
				if (frow) r.r1 = r.r2 = _view.Row;
				break;

			case SelectionModeEnum.Default:
				// clicked fixed cell?
				if (frow && fcol)
				{
					// don't let user move program focus to a fixed cell
					// but do accept OLE drag
					if (r.IsValid)_view.Select(r, false);
					return true;
				}
				break;
			}

			// ctrl-click sets selection type to listbox
			if (ctrl && _view.SelectionMode == SelectionModeEnum.ListBox)
			{
				_state = MouseStateEnum.SelectingList;
				_listSelection = _view.Rows.GetSelection();
				// The new state is the opposite of the clicked row's state, and the whole drag
				// applies that same state.
				_listSelect = !_view.Rows[_htDown.Row].Selected;
				_view.SelectList(_htDown.Row, _view.Col, _listSelect, null);
				return true;
			}

			_state = MouseStateEnum.Selecting;
			if (frow) _state = MouseStateEnum.SelectingCols;
			if (fcol) _state = MouseStateEnum.SelectingRows;

			// With no scrollable rows or columns the range becomes -1 so that neither Select nor
			// ExtendSelection gets a fixed index.
			if (_view.Rows.Count == _view.Rows.Fixed) r.r1 = r.r2 = -1;
			if (_view.Cols.Count == _view.Cols.Fixed) r.c1 = r.c2 = -1;

			if (extend && _view.SelHandler.CanExtend())
			{
				_view.ExtendSelection(r.r1, r.c1, false);
			}
			else if (r.IsValid)
			{
				_view.Select(r, false);
			}
			return true;
		}

		// handle mouse-moved event
		// return true to supress standard processing
		internal bool HandleMove(MouseEventArgs e)
		{
			// While the mouse is captured a move is a drag; otherwise it only sets a Pre state for
			// hover feedback such as the resize cursor.
			if (_view.Capture)return HandleDrag(e);

			// cancel previous mouse operation
			if (_state != MouseStateEnum.None)ResetMouse();

			HitTestInfo h = HitTest(e.X, e.Y);
			switch (h.Type)
			{
			case HitTestTypeEnum.ColumnFreeze:
				_state = MouseStateEnum.PreFreezingCol;
				return true;

			case HitTestTypeEnum.RowFreeze:
				_state = MouseStateEnum.PreFreezingRow;
				return true;

			case HitTestTypeEnum.ColumnResize:
				_state = MouseStateEnum.PreResizingCol;
				return true;

			case HitTestTypeEnum.RowResize:
				_state = MouseStateEnum.PreResizingRow;
				return true;
			}
			return false;
		}

		// handle mouse drag
		// return true to supress standard processing
		internal bool HandleDrag(MouseEventArgs e)
		{
			_htDrag = HitTest(e.X, e.Y);
			switch (_state)
			{
				case MouseStateEnum.ResizingCol:
					UpdateResizeCol(false);
					return true;

				case MouseStateEnum.ResizingRow:
					UpdateResizeRow(false);
					return true;

				case MouseStateEnum.FreezingCol:
					UpdateFreezeCol(false);
					return true;

				case MouseStateEnum.FreezingRow:
					UpdateFreezeRow(false);
					return true;

				case MouseStateEnum.DraggingCol:
					int cols = 0;
					if (_scroll.Right - e.X < MOUSE_THRESHOLD_SCRL)cols = 1;
					if (e.X - _scroll.Left < MOUSE_THRESHOLD_SCRL)cols = -1;
					// After a successful scroll the state was reset to a Pre state, so the
					// recursive call restarts the drag from the new scroll position.
					if (cols != 0 && ScrollWhileDragging(cols, 0))return HandleDrag(e);
					UpdateDragCol(false);
					return true;

				case MouseStateEnum.DraggingRow:
					int rows = 0;
					if (_scroll.Bottom - e.Y < MOUSE_THRESHOLD_SCRL)rows = 1;
					if (e.Y - _scroll.Top < MOUSE_THRESHOLD_SCRL)rows = -1;
					if (rows != 0 && ScrollWhileDragging(0, rows))return HandleDrag(e);
					UpdateDragRow(false);
					return true;

				case MouseStateEnum.PreDraggingCol:
					// Dragging starts only after the mouse moves more than MOUSE_THRESHOLD_DRAG
					// pixels, so a plain click stays a click and can sort.
					if (AllowDragCol(_htDown.Column) &&	Math.Abs(e.X - _htDown.X) > MOUSE_THRESHOLD_DRAG)
					{
						_scroll = _view.ScrollRectangle;
						UpdateDragCol(true);
						return true;
					}
					break;

				case MouseStateEnum.PreDraggingRow:
					if (AllowDragRow(_htDown.Row) &&	Math.Abs(e.Y - _htDown.Y) > MOUSE_THRESHOLD_DRAG)
					{
						_scroll = _view.ScrollRectangle;
						UpdateDragRow(true);
						return true;
					}
					break;
			}
			return HandleDragSelection();
		}

		// handle a drag of the mouse while selecting cells
		internal bool HandleDragSelection()
		{
			Point ptr = _view.GetCellAt(_htDrag.X, _htDrag.Y, true);
			Point pt = _view.GetCellAt(_htDrag.X, _htDrag.Y, false);
			// Frozen areas are tested with the first GetCellAt variant while the selection started
			// there; otherwise the scrolled position is used.
			pt.X = _frozenCol ? ptr.X : pt.X;
			pt.Y = _frozenRow ? ptr.Y : pt.Y;
			if (_frozenCol && !_view.Cols.IsFrozen(pt.X))_frozenCol = false;
			if (_frozenRow && !_view.Rows.IsFrozen(pt.Y))_frozenRow = false;
			// Values below -1 are taken as beyond the far end and clamp to the last index.
			if (pt.X < -1)pt.X = _view.Cols.Count - 1;	// in case of right-to-left
			if (pt.Y < -1)pt.Y = _view.Rows.Count - 1;	// in case of right-to-left							
			// Clamp to the first non-fixed index so dragging over headers never selects fixed
			// cells.
			if (pt.Y < _view.Rows.Fixed)pt.Y = _view.Rows.Fixed;
			if (pt.X < _view.Cols.Fixed)pt.X = _view.Cols.Fixed;
			bool ext = _view.SelHandler.CanExtend();			
			switch (_state)
			{
				case MouseStateEnum.Selecting:
					if (ext)
						_view.ExtendSelection(pt, true);
					else
						_view.Select(pt, true);
					return true;

				case MouseStateEnum.SelectingList:
					_view.SelectList(pt.Y, pt.X, _listSelect, _listSelection);
					return true;

				case MouseStateEnum.SelectingRows:
					if (ext)
						_view.ExtendSelection(pt.Y, _view.ColSel, false);
					else
						_view.Select(pt.Y, _view.Col, true);
					_view.ShowCell(_view.RowSel, -1);
					return true;

				case MouseStateEnum.SelectingCols:
					if (ext)
						_view.ExtendSelection(_view.RowSel, pt.X, false);
					else
						_view.Select(_view.Row, pt.X, true);
					_view.ShowCell(-1, _view.ColSel);
					return true;

				default:
					return false;
			}
		}

		// handle mouse-up
		// return true to supress standard processing
		internal bool HandleUp()
		{
			if (_state == MouseStateEnum.ResizingCol)
			{
				// done resizing column.
				RowColEventArgs e = new RowColEventArgs(-1, _htDown.Column);

				// drag distance determines new column width
				int size = _view.Cols[_htDown.Column].WidthDisplay + (_htDrag.X - _htDown.X);
				// Width is clamped to at least 1, since zero or negative drags would hide or
				// invert the column.
				if (size < 1)size = 1; // allow 'thin' columns
			
				// hide/show all?
				AllowResizingEnum ar = _view.AllowResizing;
				// In BothUniform mode the width becomes the default and -1 resets the column to
				// it.
				if (ar == AllowResizingEnum.BothUniform)
				{
					_view.Cols.DefaultSize = size;
					ResizeCol(_htDown.Column, -1);
				}
				else
				{
					ResizeCol(_htDown.Column, size);
				}

				// done
			ResetMouse();
				_view.OnAfterResizeRowCol(e);
				return true;
			}

			if (_state == MouseStateEnum.ResizingRow)
			{
				// done resizing row.
				RowColEventArgs e = new RowColEventArgs(_htDown.Row, -1);

				// drag distance determines new row height
				int size = _view.Rows[_htDown.Row].HeightDisplay + (_htDrag.Y - _htDown.Y);
				if (size < 1)size = 1; // allow 'thin' rows

				// hide/show all?
				AllowResizingEnum ar = _view.AllowResizing;
				// Both uniform modes apply to rows, unlike columns where only BothUniform does.
				if (ar == AllowResizingEnum.RowsUniform || ar == AllowResizingEnum.BothUniform)
				{
					_view.Rows.DefaultSize = size;
					ResizeRow(_htDown.Row, -1);
				}
				else
				{
					ResizeRow(_htDown.Row, size);
				}

				// done
				ResetMouse();
				_view.OnAfterResizeRowCol(e);
				return true;
			}
			if (_state == MouseStateEnum.FreezingCol)
			{
				// done freezing columns
				_view.Cols.Frozen = _dragTarget - _view.Cols.Fixed;

				// done
				RowColEventArgs e = new RowColEventArgs(-1, _view.Cols.Frozen);
				ResetMouse();
				_view.OnAfterFreezeRowCol(e);
				return true;
			}

			if (_state == MouseStateEnum.FreezingRow)
			{
				// done freezing rows
				_view.Rows.Frozen = _dragTarget - _view.Rows.Fixed;

				// done
				RowColEventArgs e = new RowColEventArgs(_view.Rows.Frozen, -1);
				ResetMouse();
				_view.OnAfterFreezeRowCol(e);
				return true;
			}

			if (_state == MouseStateEnum.DraggingCol)
			{
				// done dragging columns
				int col = _htDown.Column;
				int target = _dragTarget;
				// A target equal to col or col + 1 drops the column next to itself, which is no
				// move; e.g. column 3 with target 3 or 4 does nothing.
				if (target != col && target != col + 1)
				{
					// Targets are insertion points counted before the column is removed, so a
					// target past the source shifts down by one; e.g. column 2 dragged to target 5
					// moves to position 4.
					if (target > col)target--;
					DragRowColEventArgs e = new DragRowColEventArgs(-1, col, target);
					_view.OnBeforeDragRowCol(e);
					if (!e.Cancel)
					{
						_view.Cols.Move(e.Col, e.Position);
						_view.OnAfterDragRowCol(e);
					}
				}

				// done
				_view.Invalidate();
				ResetMouse();
				return true;
			}

			if (_state == MouseStateEnum.DraggingRow)
			{
				// done dragging rows
				int row = _htDown.Row;
				int target = _dragTarget;
				if (target != row && target != row + 1)
				{
					// Same insertion-point adjustment as for columns.
					if (target > row) target--;
					DragRowColEventArgs e = new DragRowColEventArgs(row, -1, target);
					_view.OnBeforeDragRowCol(e);
					if (!e.Cancel)
					{
						_view.Rows.Move(e.Row, e.Position);
						_view.OnAfterDragRowCol(e);
					}
				}

				// done
				_view.Invalidate();
				ResetMouse();
				return true;
			}

			// A header click without a drag sorts, but only when the mouse comes up on the same
			// column and some cells can scroll.
			if (_state == MouseStateEnum.PreDraggingCol &&
				_htDrag.Column == _htDown.Column &&
				AllowSortCol(_htDown.Column) && HasScrollableCells())
			{
				_view.MouseSort(_htDown.Column);
				ResetMouse();
				return true;
			}

			if (_state == MouseStateEnum.Selecting)
			{
				CellRange r = _view.SelHandler.GetRange();
				_view.ShowCell(r.r2, r.c2);
				ResetMouse();
				return true;
			}

			// A header click that was neither a drag nor a sort falls back to a normal selection
			// click.
			if (_state == MouseStateEnum.PreDraggingCol || _state == MouseStateEnum.PreDraggingRow)
			{
				HandleDownSelection();
				ResetMouse();
				return true;
			}

			ResetMouse();
			return false;
		}

		// handle double-click events
		internal bool HandleDoubleClick()
		{
			// Double-clicking a resize divider auto-sizes; reset first so the pending resize isn't
			// applied on mouse-up.
			if (_htDown.Type == HitTestTypeEnum.ColumnResize)
			{
				ResetMouse();
				RowColEventArgs e = new RowColEventArgs(-1, _htDown.Column);
				_view.OnBeforeAutosizeRowCol(e);
				if (e.Cancel)return true;
				_view.AutoSizeCol(_htDown.Column);
				_view.OnAfterResizeRowCol(e);
				return true;
			}

			if (_htDown.Type == HitTestTypeEnum.RowResize)
			{
				ResetMouse();
				RowColEventArgs e = new RowColEventArgs(_htDown.Row, -1);
				_view.OnBeforeAutosizeRowCol(e);
				if (e.Cancel)return true;
				_view.AutoSizeRow(_htDown.Row);
				AllowResizingEnum ar = _view.AllowResizing;
				if (ar == AllowResizingEnum.RowsUniform || ar == AllowResizingEnum.BothUniform)
				{
					// Uniform row modes spread the auto-sized height to all rows through
					// DefaultSize.
					_view.Rows.DefaultSize = _view.Rows[_htDown.Row].HeightDisplay;
					ResizeRow(_htDown.Row, -1);
				}
				_view.OnAfterResizeRowCol(e);
				return true;
			}

			if (HandleDownEditor(true))return true;

			ResetMouse();
			return false;
		}

		// scrolling while dragging
		internal void TimerTick(object sender, EventArgs e)
		{
			// see if mouse button is still pressed
			// and we still have focus and mouse is captured
			if (_state == MouseStateEnum.None || !_view.Focused || !_view.Capture)
			{
				_scrollTimer.Enabled = false;
				return;
			}

			// get mouse position
			Point pt = _view.PointToClient(Control.MousePosition);
			// Auto-scroll only when the pointer is outside the scroll area; inside, normal move
			// events are enough.
			if (_view.ScrollRectangle.Contains(pt.X, pt.Y))return;

			// re-do mouse move handling
			HandleMove(new MouseEventArgs(Control.MouseButtons, 0, pt.X, pt.Y, 0));
		}

		//-----------------------------------------------------------------------------------------
		// hit-test helpers

		// hit-test a position within the grid
		internal HitTestInfo HitTest(int x, int y)
		{
			Point p = new Point(x, y);

			// default to "cell" type
			p = _view.GetCellAt(x, y, true);
			int row = p.Y;
			int col = p.X;
			HitTestTypeEnum type = HitTestTypeEnum.None;

			if (row > -1 && col > -1)
			{
				type = HitTestTypeEnum.Cell;

				// check for column resizing
				// row<Fixed means we are over a column header
				int res;
				// Rows below Fixed are column headers, so only they can carry column resize
				// dividers.
				if (row < _view.Rows.Fixed)
				{
					type = HitTestTypeEnum.ColumnHeader;
					res = GetResizeCol(x, y);
					if (res >= 0)
					{
						type = HitTestTypeEnum.ColumnResize;
						col = res;
					}
				}

				// check for row resizing
				// col<Fixed means we are over a row header
				if (col < _view.Cols.Fixed && type != HitTestTypeEnum.ColumnResize)
				{
					if (type == HitTestTypeEnum.Cell)type = HitTestTypeEnum.RowHeader;
					res = GetResizeRow(x, y);
					if (res >= 0)
					{
						type = HitTestTypeEnum.RowResize;
						row = res;
					}
				}

				// freeze columns?
				if (GetFreezeCol(x, y) > -1)
				{
					type = HitTestTypeEnum.ColumnFreeze;
				}

				// freeze rows?
				else if (GetFreezeRow(x, y) > -1)
				{
					type = HitTestTypeEnum.RowFreeze;
				}

				// check for hitting stuff on a regular cell
				Rectangle r;
				EditorTypeEnum edit;
				Style s;

				switch (type)
				{
					case HitTestTypeEnum.Cell:
					case HitTestTypeEnum.ColumnHeader:
					case HitTestTypeEnum.RowHeader:
					edit = _view.EditHandler.GetEditorType(row, col);
					switch (edit)
					{
						// check for hit on checkbox
						case EditorTypeEnum.Checkbox:
							s = _view.GetStyleDisplay(row, col);
							r = _view.GetCellRect(row, col, false);
							r = _view.GetCheckRect(row, col, s, r);
							if (r.Contains(x, y))
								type = HitTestTypeEnum.Checkbox;
							break;

						// check for hit on edit button
						case EditorTypeEnum.DropDown:
						case EditorTypeEnum.PopUp:
						case EditorTypeEnum.PopEdit:
							// Edit buttons are hit-tested only in regular cells, not in headers.
							if (type == HitTestTypeEnum.Cell && _view.CellHasButton(row, col))
							{
								Rectangle rc = _view.GetCellRect(row, col, false);
								rc = _view._editHandler.GetButtonRect(rc);
								if (rc.Contains(x, y)) type = HitTestTypeEnum.EditButton;
							}
							break;
					}

					// check for hit on outline tree buttons
					if (GetOutlineButton(x, y, row, col) > -1)
					{
						type = HitTestTypeEnum.OutlineBar;
					}
					else if (GetTreeButton(x, y, row, col))
					{
						type = HitTestTypeEnum.OutlineTree;
					}
					break;

					default:
						// hit resize or freeze area
						break;
				}
			}
			return new HitTestInfo(x, y, row, col, type);
		}

		// get outline button at a position
		internal int GetOutlineButton(int x, int y, int row, int col)
		{
			// hit in outline bar?
			GridTree tree = _view._grid._tree;
			if (tree.TreeWidth(col) == 0) return -1;
			if (!tree.IsFlagSet(TreeStyleFlags.ButtonBar)) return -1;
			// The outline bar exists only in row 0 and only when there is a fixed row.
			if (row > 0 || _view.Rows.Fixed == 0) return -1;			

			// outline bar has buttons
			Rectangle rc = _view.GetCellRectDisplay(row, col);
			int end = _view.Rows._maxNodeLevel;
			// Levels run 0 to _maxNodeLevel + 1, one button more than the deepest node level.
			for (int lvl = 0; lvl <= end + 1; lvl++)
			{
				if (tree.GetButtonRect(rc, lvl).Contains(x, y))
				{
					return lvl;
				}
			}
			return -1;
		}

		// get tree button at a position
		// row must be normal, col must be fixed
		internal bool GetTreeButton(int x, int y, int row, int col)
		{
			// hit in tree symbol area?
			GridTree tree = _view._grid._tree;
			if (tree.TreeWidth(col) == 0)return false;
			if (!tree.IsFlagSet(TreeStyleFlags.Symbols))return false;
			if (row < 0)return false;

			// must be a node
			Row r = _view.Rows[row];
			if (!r.IsNode) return false;
			Node nd = r.Node;

			// check button rect (depends on node's level)
			Rectangle rc = _view.GetCellRectDisplay(row, col);
			rc = tree.GetSymbolRect(rc, nd.Level);
			return rc.Contains(x, y);
		}

		// resize a row or set to 'auto'
		internal void ResizeRow(int row, int size)
		{
			CellRange s = _view.Selection;
			// When whole rows are selected and include this row, all of them get the size; -1
			// resets to default.
			if (s.c1 == _view.Cols.Fixed && s.c2 == _view.Cols.Count - 1 && s.ContainsRow(row))
			{
				for (row = s.r1; row <= s.r2; row++)
					_view.Rows[row].Height = size;
			}
			else
			{
				_view.Rows[row].Height = size;
			}
		}

		// resize a column or set to 'auto'
		internal void ResizeCol(int col, int size)
		{
			CellRange s = _view.Selection;
			// When whole columns are selected and include this one, all of them get the size.
			if (s.r1 == _view.Rows.Fixed && s.r2 == _view.Rows.Count - 1 && s.ContainsCol(col))
			{
				for (col = s.c1; col <= s.c2; col++)
					_view.Cols[col].Width = size;
			}
			else
			{
				_view.Cols[col].Width = size;
			}
		}

		// reset mouse operations
		internal void ResetMouse()
		{
			_marquee.Reset();
			_state = MouseStateEnum.None;
			_scrollTimer.Enabled = false;
			_listSelection = null;
		}

		// cancel interactive resizing
		internal void CancelDragResize()
		{
			switch (_state)
			{
				case MouseStateEnum.ResizingRow:
				case MouseStateEnum.ResizingCol:
				case MouseStateEnum.FreezingRow:
				case MouseStateEnum.FreezingCol:
				case MouseStateEnum.PreDraggingRow:
				case MouseStateEnum.PreDraggingCol:
				case MouseStateEnum.DraggingRow:
				case MouseStateEnum.DraggingCol:
					ResetMouse();
					break;
			}
		}

		// utilities for mouse handling

		// check for scrollable rows
		protected bool HasScrollableCells()
		{
			RowColCollection rows = _view.Rows;
			if (rows.Count > rows.Fixed + rows.Frozen)return true;

			RowColCollection cols = _view.Cols;
			if (cols.Count > cols.Fixed + cols.Frozen)return true;
			
			return false;
		}

		// get target column when resizing (checks for AllowResizing)
		protected int GetResizeCol(int x, int y)
		{
			AllowResizingEnum ar = _view.AllowResizing;
			if (ar == AllowResizingEnum.Columns		|| 
				ar == AllowResizingEnum.Both		|| 
				ar == AllowResizingEnum.BothUniform)
			{
				Point p = _view.GetCellAt(x, y);
				if (p.X < 0 || p.Y < 0 || p.Y >= _view.Rows.Fixed) return -1;

				int col = -1;
				Rectangle rc = _view.GetCellRectDisplay(p.Y, p.X);
				// Near the right border this column resizes; near the left border the previous one
				// does.
				if (rc.Right - x < MOUSE_THRESHOLD_SIZE) col = p.X;
				if (x - rc.X < MOUSE_THRESHOLD_SIZE) col = p.X - 1;
				while (col > 0 && _view.Cols[col].SizeDisplay == 0)col--;
				if (col < 0 || !_view.Cols[col].AllowResizing) return -1;
				// A column for which ExtendCol is true cannot be resized.
				if (_view.ExtendCol(col)) return -1;
				return col;
			}
			return -1;
		}

		// get target row when resizing (checks for AllowResizing)
		protected int GetResizeRow(int x, int y)
		{
			AllowResizingEnum ar = _view.AllowResizing;
			if (ar != AllowResizingEnum.Rows			&& 
				ar != AllowResizingEnum.Both			&& 
				ar != AllowResizingEnum.RowsUniform		&& 
				ar != AllowResizingEnum.BothUniform)
				return -1;

			Point p = _view.GetCellAt(x, y);
			if (p.X < 0 || p.Y < 0 || p.X >= _view.Cols.Fixed) return -1;

			int row = -1;
			Rectangle rc = _view.GetCellRectDisplay(p.Y, p.X);
			// The bottom edge uses a fixed 5-pixel zone rather than MOUSE_THRESHOLD_SIZE.
			if (rc.Bottom - y < 5)row = p.Y;
			if (y - rc.Y < MOUSE_THRESHOLD_SIZE)row = p.Y - 1;
			while (row > 0 && _view.Rows[row].SizeDisplay == 0)row--;
			if (row <= -1 || !_view.Rows[row].AllowResizing) return -1;
			return row;
		}

		// get target column when freezing (checks for AllowFreezing)
		protected int GetFreezeCol(int x, int y)
		{
			AllowFreezingEnum af = _view.AllowFreezing;
			if (af == AllowFreezingEnum.Columns || af == AllowFreezingEnum.Both)
			{
				RowColCollection cols = _view.Cols;
				Point p = _view.GetCellAt(x, y);
				// Only the right edge of the last frozen (or last fixed) column is a freeze bar.
				if (p.X != cols.Fixed + cols.Frozen - 1) return -1;
				if (p.Y < cols.Fixed) return -1;

				int col = -1;
				if (_view.GetCellRectDisplay(p.Y, p.X).Right - x < MOUSE_THRESHOLD_SIZE)col = p.X;
				if (_view.ExtendCol(col)) return -1;
				return col;
			}
			return -1;
		}

		// get target row when freezing (checks for AllowFreezing)
		protected int GetFreezeRow(int x, int y)
		{
			AllowFreezingEnum af = _view.AllowFreezing;
			if (af != AllowFreezingEnum.Rows && af != AllowFreezingEnum.Both) return -1;

			RowColCollection rows = _view.Rows;
			Point p = _view.GetCellAt(x, y);
			if (p.Y != rows.Fixed + rows.Frozen - 1) return -1;
			// Compares the column against the fixed row count, as the code stands.
			if (p.X < rows.Fixed) return -1;

			int row = -1;
			if (_view.GetCellRectDisplay(p.Y, p.X).Bottom - y < MOUSE_THRESHOLD_SIZE) row = p.Y;
			return row;
		}

		// update marquee: column resizing
		protected void UpdateResizeCol(bool start)
		{
			Rectangle rc;
			if (start)
			{
				// update cell size when starting
				// double cell width to show outside of window
				rc = _view.GetCellRectDisplay(0, _htDown.Column, true);
				rc.Y = 0; rc.Width = rc.Width + (_view.ClientRectangle.Right - rc.Right);
				rc.Height = _view.Rows[_view.Rows.Fixed - 1].Bottom;
			}

			// update marquee position
			rc = _view.ClientRectangle;
			rc.X = _htDrag.X - 1;
			rc.Width = MOUSE_THRESHOLD_SIZE;

			// update marquee
			_marquee.Update(rc);
		}

		// update marquee: row resizing
		protected void UpdateResizeRow(bool start)
		{
			Rectangle rc;
			if (start && _view.Rows.Fixed > 0)
			{
				// update cell size when starting
				// double cell height to show outside of window
				rc = _view.GetCellRectDisplay(_htDown.Row, 0, true);
				rc.X = 0; rc.Height = rc.Height + (_view.ClientRectangle.Bottom - rc.Bottom);
				rc.Width = _view.Cols[_view.Rows.Fixed - 1].Right;
			}

			// update marquee position
			rc = _view.ClientRectangle;
			rc.Y = _htDrag.Y - 1;
			rc.Height = MOUSE_THRESHOLD_SIZE;

			// update marquee
			_marquee.Update(rc);
		}

		// update marquee: column dragging
		protected void UpdateDragCol(bool start)
		{
			Rectangle rc;
			if (start && _view.Rows.Fixed > 0)
			{
				// figure out minimum and maximum positions when dragging columns
				for (_dragMax = _dragMin = _htDown.Column; _dragMin > _view.Cols.Fixed; _dragMin--)
				{
					if (!AllowDragCol(_dragMin - 1))break;
				}
				for (; _dragMax < _view.Cols.Count - 1; _dragMax++)
				{
					if (AllowDragCol(_dragMax + 1))continue;
					break;
				}
				// With only the clicked column movable there is nowhere to drop, so the state
				// stays PreDraggingCol and mouse-up can still sort.
				if (_dragMax == _dragMin) return;

				// initialize marquee
				_state = MouseStateEnum.DraggingCol;
				rc = _view.GetCellRectDisplay(0, _htDown.Column, true);
				rc.Height = _view.Rows[_view.Rows.Fixed - 1].Bottom;
				rc.Intersect(_view.ClientRectangle);
				rc = _view.RectangleToScreen(rc);
				ControlPaint.FillReversibleRectangle(rc, SystemColors.ControlLightLight);
			}

			// figure out target position
			_dragTarget = GetTargetCol(true);

			// update marquee position
			rc = _view.ClientRectangle;
			rc.Width = MOUSE_THRESHOLD_SIZE;
			// Target 0 leaves the marquee at the client left edge; otherwise it sits on the right
			// border of the column before the target.
			if (_dragTarget > 0)
			{
				Rectangle rcCell = _view.GetCellRectDisplay(0, _dragTarget - 1, true);
				rc.X = rcCell.Right - 1;
			}

			// update marquee
			_marquee.Update(rc);
		}

		// update marquee: row dragging
		protected void UpdateDragRow(bool start)
		{
			Rectangle rc, rcMin, rcMax;
			if (start)
			{
				// figure out minimum and maximum positions when dragging rows
				for (_dragMax = _dragMin = _htDown.Row; _dragMin > _view.Rows.Fixed; _dragMin--)
				{
					if (AllowDragRow(_dragMin - 1))continue;
					break;
				}
				for (; _dragMax < _view.Rows.Count - 1; _dragMax++)
				{
					if (!AllowDragRow(_dragMax + 1))break;
				}
				// With only the clicked row movable there is nowhere to drop, so the state stays
				// PreDraggingRow.
				if (_dragMax == _dragMin) return;
																																   
				// initialize marquee
				_state = MouseStateEnum.DraggingRow;
				rcMin = _view.GetCellRectDisplay(_dragMin, 0, true);
				rcMax = _view.GetCellRectDisplay(_dragMax, _view.Cols.Fixed - 1, true);
				rc = Rectangle.Union(rcMin, rcMax);		
				// Only the clicked row's header is highlighted; the union above is not used.
				rc = _view.GetCellRectDisplay(_htDown.Row, 0, true);
				rc.Width = _view.Cols[_view.Cols.Fixed - 1].Right;
				rc.Intersect(_view.ClientRectangle);
				rc = _view.RectangleToScreen(rc);
				ControlPaint.FillReversibleRectangle(rc, SystemColors.Window);
			}

			// figure out target position
			_dragTarget = GetTargetRow(true);

			// update marquee position
			rc = _view.ClientRectangle;
			rc.Height = MOUSE_THRESHOLD_SIZE;
			if (_dragTarget > 0)
			{
				Rectangle rcCell = _view.GetCellRectDisplay(_dragTarget - 1, 0, true);
				rc.Y = rcCell.Bottom - 1;
			}

			// update marquee
			_marquee.Update(rc);
		}

		// update marquee: column freezing
		protected void UpdateFreezeCol(bool start)
		{
			if (start)
			{
				_dragMin = _view.Cols.Fixed;
				_dragMax = _view.Cols.Count - 1;
				// Scroll to the start so the freeze marquee can reach every column.
				_view.LeftCol = 0;
			}

			// calculate freeze position and update marquee
			_dragTarget = GetTargetCol(false);
			Rectangle rc = _view.ClientRectangle;
			rc.Width = MOUSE_THRESHOLD_SIZE;
			if (_dragTarget > 0)
			{
				rc.X = _view.GetCellRectDisplay(0, _dragTarget - 1, true).Right - 1;
			}
			_marquee.Update(rc);
		}

		// update marquee: row freezing
		protected void UpdateFreezeRow(bool start)
		{
			if (start)
			{
				_dragMin = _view.Rows.Fixed;
				_dragMax = _view.Rows.Count - 1;
				_view.TopRow = 0;
			}

			// calculate freeze position and update marquee
			_dragTarget = GetTargetRow(false);
			Rectangle rc = _view.ClientRectangle;
			rc.Height = MOUSE_THRESHOLD_SIZE;
			if (_dragTarget > 0)
			{
				rc.Y = _view.GetCellRectDisplay(_dragTarget - 1, 0, true).Bottom - 1;
			}
			_marquee.Update(rc);
		}

		// get target position for dragging columns
		protected int GetTargetCol(bool dragging)
		{
			// Dragging scans from the first visible scrollable column; freezing scans from the
			// first non-fixed one.
			int i = dragging ? _view.LeftCol : _view.Cols.Fixed;
			for (; i < _view.Cols.Count; i++)
			{
				Rectangle rc = _view.GetCellRectDisplay(0, i, true);
				// The target is the first column whose midpoint lies right of the mouse, so
				// dropping on the right half of a column inserts after it.
				if (_htDrag.X < rc.Left + rc.Width/2)break;
			}
			// Clamps to _dragMin.._dragMax + 1, where _dragMax + 1 means "after the last movable
			// column", so non-draggable neighbours are never passed.
			if (i > _dragMax) i = _dragMax + 1;
			if (i < _dragMin) i = _dragMin;
			return i;
		}

		// get target position for dragging rows
		protected int GetTargetRow(bool dragging)
		{
			int i = dragging ? _view.TopRow : _view.Rows.Fixed;
			for (; i < _view.Rows.Count; i++)
			{
				Rectangle rc = _view.GetCellRectDisplay(i, 0, true);
				if (_htDrag.Y < rc.Top + rc.Height/2)break;
			}
			if (i > _dragMax) i = _dragMax + 1;
			if (i < _dragMin) i = _dragMin;
			return i;
		}

		// test for dragging columns
		protected bool AllowDragCol(int col)
		{
			AllowDraggingEnum ad = _view.AllowDragging;
			if (ad == AllowDraggingEnum.Columns || ad == AllowDraggingEnum.Both)
			{
				return _view.Cols[col].AllowDragging;
			}
			return false;
		}

		// test for dragging rows
		protected bool AllowDragRow(int row)
		{
			AllowDraggingEnum ad = _view.AllowDragging;
			if (ad != AllowDraggingEnum.Rows && ad != AllowDraggingEnum.Both) return false;
			return _view.Rows[row].AllowDragging;
		}

		// test for sorting on mouse-clicks
		protected bool AllowSortCol(int col)
		{
			if (_view.AllowSorting == AllowSortingEnum.None)return false;
			if (col < _view.Cols.Fixed)return false;
			return _view.Cols[col].AllowSorting;
		}

		// scroll as the user is dragging the mouse (manually calculate threshold)
		// user could have slowed down, we still need to keep scrolling
		protected bool ScrollWhileDragging(int cols, int rows)
		{
			Point ptOrg = _view.ScrollPosition;

			// horizontal scrolling
			int end = Math.Abs(cols) * 120;
			// Horizontal steps are 12 pixels up to 120 per column unit, so one call scrolls at
			// most 10 steps, e.g. d = 1, 13, 25 ... 109.
			const int delta = 12;
			for (int d = 1; d < end; d += delta)
			{
				int l = ptOrg.X - d * cols;
				_view.ScrollPosition = new Point(l, ptOrg.Y);
				// The view clamps the scroll position, so a value that didn't stick means the edge
				// was reached and further steps would do nothing.
				if (_view.ScrollPosition.X != l)break;
				_view.Update();
			}
			// vertical scrolling
			const int delta1 = 8;
			end = Math.Abs(rows) * 80;
			for (int d = 1; d < end; d += delta1)
			{
				int t = ptOrg.Y - d * rows;
				_view.ScrollPosition = new Point(ptOrg.X, t);
				if (_view.ScrollPosition.Y != t)break;
				_view.Update();
			}

			// no scrolling done?
			if (_view.ScrollPosition == ptOrg)return false;

			// allow re-calculate target position (we just scrolled)
			_state = _view.ScrollPosition.X != ptOrg.X ? MouseStateEnum.PreDraggingCol : MouseStateEnum.PreDraggingRow;
			return true;
		}
	}
}
