/*
 * Turns pointer and keyboard input on the grid into selection, scrolling, row and column resizing,
 * row and column reordering, and header-click sorting. The constructor subscribes a drag helper, a
 * tap helper and grid events. The drag callbacks record the hit-test at drag start, send each
 * movement through HandleDrag, and on completion commit any resize or move before clearing state.
 * _cellResize is recomputed by GetResizeCell on every pointer move, press and tap, and it decides
 * whether the next drag resizes instead of selecting. ResetMouseState has to run after each drag,
 * so the drag rectangles are removed and the anchors are cleared before the next gesture starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using C1.Util;

namespace FennoRa.FlexGrid
{
    /// <summary>
    /// One instance serves one grid and keeps a single set of in-progress pointer fields, so only
    /// one gesture is tracked at a time.
    /// </summary>
    internal class MouseHandler
    {
        /// <summary>
        /// One wheel notch reports 120 delta units and scrolls 3 lines in OnWheelChanged.
        /// </summary>
        private const int WHEEL_SCROLLLINES = 3;
        private const int WHEEL_DELTA = 120;
        private const int SCROLL_DELAY = 100; // speed of scrolling while selecting

        /// <summary>
        /// Pixel distance from a border that counts as a resize grip for the mouse, and the
        /// movement a header drag must exceed before a row or column move begins.
        /// </summary>
        private const int MOUSE_THRESHOLD = 3;
        private const int TOUCH_THRESHOLD = 16;                      // 1/8"
        /// <summary>
        /// Wider resize grip used by GetResizeCell for every pointer type other than the mouse.
        /// </summary>
        private const int RESIZE_TOUCH_THRESHOLD = 30;
        /// <summary>
        /// Extra size passed to every auto-size call made on double-click.
        /// </summary>
        private const int AUTOSIZE_EXTRA = 6;

        private C1FlexGrid _grid;
        /// <summary>
        /// _htDragStarted anchors the current drag and is non-null only between drag start and
        /// ResetMouseState. _htMove is the latest hit-test during the drag, which the scroll timer
        /// replays.
        /// </summary>
        private HitTestInfo _htMove, _htDragStarted;
        private C1DragHelper _dragHelper;
        /// <summary>
        /// The touch pan adds the cumulative translation to this start value, not to the current
        /// position.
        /// </summary>
        private Point _startScrollPosition;     // Used for touch panning
        private bool _startOverSelectedCell;    // Used for touch panning

        /// <summary>
        /// Fires every 100 ms during a selecting drag and re-runs HandleDrag.
        /// </summary>
        private C1.Util.Timer _tmScroll;

        /// <summary>
        /// _cellResize holds the row or column whose border is under the pointer. _dragTarget holds
        /// the insertion index while a row or column is being moved.
        /// </summary>
        private CellRange _cellResize, _dragTarget;
        /// <summary>
        /// Both rectangles exist only while a header move is in progress. _rcInsert also stores the
        /// source index in its Grid.Row or Grid.Column value, and HandleRowColDrag reads that value
        /// back.
        /// </summary>
        private Rectangle _rcHighlight, _rcInsert;
        /// <summary>
        /// Size of the row or column when the resize began. Drag deltas are added to this fixed
        /// size, so repeated delta events do not compound.
        /// </summary>
        private Size _szCell;
        /// <summary>
        /// Static brushes, shared by all instances, with half-transparent fills for the highlight
        /// and the insertion bar.
        /// </summary>
        private static SolidColorBrush _brHighlight = new SolidColorBrush(System.Windows.Media.Color.FromArgb(128, 255, 215, 140));
        private static SolidColorBrush _brInsert = new SolidColorBrush(System.Windows.Media.Color.FromArgb((128), (0), (0), (0)));
        /// <summary>
        /// _cursor is the grid's own cursor, saved before the first override. _hasCursor tells
        /// whether an override is active.
        /// </summary>
        private bool _hasCursor;
        private Cursor _cursor;

        /// <summary>
        /// ListBox Ctrl-drag state: the value applied to rows inside the dragged range, and a
        /// snapshot of the rows that were selected before the drag.
        /// </summary>
        private bool _lbSelState;
        private Dictionary<int, bool> _lbSelRows;

        internal MouseHandler(C1FlexGrid grid)
        {
            _grid = grid;

            // No resize border and no move target until the first pointer event runs
            // GetResizeCell.
            _cellResize = _dragTarget = CellRange.Empty;

            _tmScroll = new C1.Util.Timer();
            _tmScroll.Tick += OnDragTimerTick;
            _tmScroll.Interval = TimeSpan.FromMilliseconds(100);

            // Free two-axis translation with rails and inertia. OnDragStarting narrows this to one
            // axis over headers.
            const C1DragHelperMode mode = C1DragHelperMode.TranslateXY | C1DragHelperMode.Inertia |
                C1DragHelperMode.TranslateRailX | C1DragHelperMode.TranslateRailY;
            int initialThreshold = 1;
            // A 1-pixel threshold lets drag events begin almost immediately after the press.
            _dragHelper = new C1DragHelper(_grid, mode, initialThreshold, false, false, false, false);
            _dragHelper.DragStarting += OnDragStarting;
            _dragHelper.DragStarted += OnDragStarted;
            _dragHelper.DragDelta += OnDragDelta;
            _dragHelper.DragCompleted += OnDragCompleted;
            _dragHelper.DragInertiaStarted += OnDragInertiaStarted;

            var tapHelper = new C1TapHelper(_grid, false);
            tapHelper.Tapped += OnTapped;
            tapHelper.DoubleTapped += OnDoubleTapped;

            grid.KeyDown += OnKeyDown;
            grid.MouseWheel += OnWheelChanged;
            grid.MouseMove += OnMouseMove;
            // handledEventsToo is true, so this handler runs even after a child such as an editor
            // has handled the press. OnMouseLeftButtonDown then branches on e.Handled.
            grid.AddHandler(Control.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown), true);
        }

        /// <summary>
        /// True from drag start until ResetMouseState clears the anchor.
        /// </summary>
        internal bool IsMouseDown
        {
            get { return _htDragStarted != null; }
        }

        #region DragHelper
        private void OnDragStarting(Object sender, C1DragStartingEventArgs e)
        {
            var ht = _grid.HitTest(e.OriginalEventArgs);
            // Dragging on a column header only translates horizontally, and dragging on a row
            // header only vertically.
            if (ht.CellType == CellType.ColumnHeader) { e.Mode = C1DragHelperMode.TranslateX | C1DragHelperMode.Inertia; }
            if (ht.CellType == CellType.RowHeader) { e.Mode = C1DragHelperMode.TranslateY | C1DragHelperMode.Inertia; }

            // _cellResize was set by the preceding move or press. When a border is grabbed with a
            // non-touch pointer, the pointer is captured on press and the drag starts after 1
            // pixel, so the border follows the pointer from the start.
            if (_cellResize != CellRange.Empty && e.PointerDeviceType != C1PointerDeviceType.Touch)
            {
                e.CaptureElementOnPointerPressed = true;
                e.InitialThreshold = 1;
            }
        }

        private void OnDragStarted(Object sender, C1DragStartedEventArgs e)
        {
            // e.Origin is relative to the top-most parent. Inverting the grid-to-parent transform
            // maps it back into grid coordinates for the hit-test.
            var point = _grid.C1TransformToVisual(_grid.GetTopMostParent()).Inverse.Transform(e.Origin);
            _htDragStarted = _grid.HitTest(point);

            if (e.PointerDeviceType == C1PointerDeviceType.Touch)
            {
                _startScrollPosition = _grid.ScrollPosition;
                // A touch drag that begins on a selected single cell or row header extends the
                // selection. Any other touch drag pans.
                _startOverSelectedCell = (_htDragStarted.CellType == CellType.Cell || _htDragStarted.CellType == CellType.RowHeader) && _htDragStarted.CellRange.IsSingleCell
                    && _grid.GetSelectedState(_htDragStarted.CellRange) != SelectedState.None;
            }

            // Unless a row border is being resized, mouse drags and touch drags that start on a
            // selection run the auto-scroll timer. Touch first re-anchors the selection on the
            // start cell.
            if (_cellResize.Row == -1)
            {
                if (e.PointerDeviceType == C1PointerDeviceType.Mouse ||
                    _startOverSelectedCell)
                {
                    if (e.PointerDeviceType == C1PointerDeviceType.Touch)
                        HandleSelection(Kbd.IsShiftPressed(), true, _htDragStarted, _htDragStarted);
                    _tmScroll.Start();
                }
            }
        }

        private void OnDragDelta(Object sender, C1DragDeltaEventArgs e)
        {
            // Touch Scrolling
            // handle here, because we don't get delta information in 'OnWheelChanged'
            if (e.PointerDeviceType == C1PointerDeviceType.Touch && !_startOverSelectedCell)
            {
                // The pan is cumulative from the start position, and both axes are capped at 0.
                // For example, a start of (0,-200) with a translation of (0,50) gives (0,-150),
                // while a translation of (0,300) gives (0,0).
                _grid.ScrollPosition = new Point(Math.Min(_startScrollPosition.X + e.CumulativeTranslation.X, 0), Math.Min(_startScrollPosition.Y + e.CumulativeTranslation.Y, 0));
            }
            else if (!e.IsInertial && _htDragStarted != null && _htDragStarted.Panel != null)
            {
                // The hit-test runs on the panel where the drag began, so coordinates stay
                // relative to that panel after the pointer leaves it. The result is also kept for
                // the timer.
                _htMove = _htDragStarted.Panel.HitTest(e.OriginalEventArgs);
                HandleDrag(e.OriginalEventArgs, _htDragStarted, _htMove);
            }
        }

        private void OnDragInertiaStarted(Object sender, C1DragInertiaStartedEventArgs e)
        {
            // Once the pointer is released, the timer stops, so a flick's inertia does not keep
            // extending a selection.
            if (e.PointerDeviceType == C1PointerDeviceType.Mouse || _startOverSelectedCell)
                _tmScroll.Stop();
        }

        private void OnDragCompleted(Object sender, C1DragCompletedEventArgs e)
        {
            _tmScroll.Stop();

            if (_htDragStarted != null)
            {
                // A finished resize raises the resized event. A resize made on a header is then
                // copied to the other rows or columns that are fully selected.
                if (_cellResize.Row > -1 || _cellResize.Column > -1)
                {
                    if (_cellResize.Row > -1)
                    {
                        _grid.OnResizedRow(new CellRangeEventArgs(_htDragStarted.Panel, _cellResize));
                        if (_htDragStarted.Panel.CellType == CellType.RowHeader)
                        {
                            ResizeSelectedRows(false);
                        }
                    }
                    else if (_cellResize.Column > -1 && _htDragStarted.Panel != null)
                    {
                        _grid.OnResizedColumn(new CellRangeEventArgs(_htDragStarted.Panel, _cellResize));
                        if (_htDragStarted.Panel.CellType == CellType.ColumnHeader)
                        {
                            ResizeSelectedColumns(false);
                        }
                    }
                }
                else if (_rcInsert != null && _htDragStarted.CellType != CellType.None)
                {
                    HandleRowColDrag(_htDragStarted);
                }
            }

            // State is cleared first, and then the cursor is re-evaluated for the border under the
            // release point.
            ResetMouseState(e.OriginalEventArgs);
            HandleMove(_grid.HitTest(e.OriginalEventArgs));
        }
        #endregion

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e) 
        {
            // the client had its chance to handle the event: the tunnelling
            // PreviewMouseLeftButtonDown ran before this handler, with the same event data

            var ht = _grid.HitTest(e);
            // A null element yields the position relative to the root, which the projection
            // hit-test expects.
            var pos = e.GetPosition(null);

            // if the event was already handled (e.g. by an embedded control), let it do its thing
            if (e.Handled)
            {
                // only do something if the cell is not selected yet
                if (ht.CellType == CellType.Cell && _grid.GetSelectedState(ht.CellRange) == SelectedState.None && _grid.ActiveEditor == null)
                    HandleClick(e, false);
                return;
            }

            // if the click went to our grid, select our control to capture the keyboard
            if (!e.Handled)
            {
                // Focus moves to the grid unless the grid already holds focus and the press landed
                // on the open editor, so clicking inside an editor keeps its caret.
                if (!C1.Util.Util.ContainsFocus(_grid) || _grid.ActiveEditor == null ||
                    !_grid.HitTestProjectionWorkaround(pos).Contains(_grid.ActiveEditor))
                    C1.Util.Util.SetFocus(_grid);
            
                // handle the event here
                HandleClick(e, false);
                // Marks the press as consumed by the grid after the selection or resize anchor has
                // been set.
                e.Handled = true;
            }
        }

        private void OnTapped(Object sender, C1TappedEventArgs e)
        {
            // isClick is true, so tap-only actions run here: sorting, select-all, touch selection
            // and the grid's Click event.
            HandleClick(e.OriginalEventArgs, true);

            // don't take the focus away from an active editor that was tapped
            var pos = e.GetPosition(null);
            if (C1.Util.Util.ContainsFocus(_grid))
            {
                if (_grid.ActiveEditor != null &&
                _grid.HitTestProjectionWorkaround(pos).Contains(_grid.ActiveEditor))
                {
                    return;
                }
            }
            C1.Util.Util.SetFocus(_grid);
        }
        private void OnDoubleTapped(Object sender, C1TappedEventArgs e)
        {
            // The handled flag is set whether or not a header was auto-sized.
            HandleDoubleClick(e);
            e.Handled = true;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // While a drag is anchored, the cursor is left alone so it stays as a resize or hand
            // cursor.
            if (_htDragStarted == null || _htDragStarted.Panel == null)
            {
                var ht = _grid.HitTest(e);
                HandleMove(ht);
            }
        }

        private void OnKeyDown(Object sender, KeyEventArgs e)
        {
            // Escape abandons any resize, move or selecting drag. Passing null also restores the
            // cursor.
            if (e.Key == Key.Escape) { ResetMouseState(null); }
        }

        private void OnWheelChanged(Object sender, MouseWheelEventArgs e)
        {
            var ctrlDown = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            var shift = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
            var delta = e.Delta;
            if (!e.Handled && !ctrlDown) // and NOT zooming
            {
                // Integer arithmetic: a delta of 120 gives 3 lines and -240 gives -6. A delta of
                // 30 gives 90/120 = 0, which becomes 1 through Math.Sign, so small deltas still
                // scroll. Shift makes 3 lines into 30.
                var lines = delta * WHEEL_SCROLLLINES / WHEEL_DELTA;
                if (lines == 0) lines = Math.Sign(delta);
                if (shift) lines *= 10;

                var pt = _grid.ScrollPosition;
                pt.Y += lines * _grid.ScrollBarVertical.SmallChange;
                _grid.ScrollPosition = pt;
            }
        }

        private void OnDragTimerTick(Object sender, EventArgs e)
        {
            // Re-running the last drag with a fresh hit test on each tick keeps extending and
            // scrolling the selection while the pointer rests past the grid edge.
            if (_htMove != null && _htMove.Panel != null)
            {
                // The stored event args keep the last pointer position. After the grid scrolls,
                // the same position hits a different cell, which extends the selection further.
                _htMove = _htMove.Panel.HitTest(_htMove.MouseEventArgs);
                HandleDrag(_htMove.MouseEventArgs, _htDragStarted, _htMove);
            }
        }

		// handle mouse drag
		private void HandleDrag(RoutedEventArgs e, HitTestInfo htDown, HitTestInfo htMove)
		{
			// no drag start point or no coordinates?
			if (htMove == null || htDown == null || htDown.CellType == CellType.None)
				return;

			// get mouse coordinates and determine what type of cell we're dragging
			var htCurrent = htMove;
			// The cell type under the pointer now, not at the press, chooses between moving and
			// selecting.
			var ct = htCurrent.CellType;
			// Offset from the press point, measured in the panel where the press happened.
			var mouseDelta = GetMouseDelta(htDown, e);

			// resizing a column?
			if (_cellResize.Column > -1)
			{
				// Width is the original width plus the offset, clamped at 0. For example, 80 with
				// +20 gives 100, and 80 with -100 gives 0.
				var x = (int)Math.Max(0, _szCell.Width + mouseDelta.X);
				htDown.Panel.Columns[_cellResize.Column].Width = new GridLength(x);
				_grid.OnResizingColumn(new CellRangeEventArgs(htDown.Panel, _cellResize));
				// The cell area is re-measured so the cells follow the new width while dragging.
				_grid.Cells.InvalidateMeasure();
				return;
			}

			// resizing a row?
			if (_cellResize.Row > -1)
			{
				var y = (int)Math.Max(0, _szCell.Height + mouseDelta.Y);
				// Unlike column widths, row heights are set as a plain pixel value.
				htDown.Panel.Rows[_cellResize.Row].Height = y;
				_grid.OnResizingRow(new CellRangeEventArgs(htDown.Panel, _cellResize));
				return;
			}

			// dragging a column?
			if (ct == CellType.ColumnHeader)
			{
				var cr = htCurrent.CellRange;
				if (cr.IsValid && AllowDragColumn(htCurrent))
				{
					// A move begins once per drag, after more than 3 px of horizontal travel while
					// still over the pressed column, and only if no DraggingColumn handler cancels
					// it.
					if (_rcInsert == null && Math.Abs(mouseDelta.X) > MOUSE_THRESHOLD && htCurrent.Column == htDown.Column)
					{
						var ce = new CellRangeEventArgs(htDown.Panel, htDown.CellRange);
						_grid.OnDraggingColumn(ce);
						if (!ce.Cancel)
						{
							CreateDragRects(htCurrent.CellRange, htDown);
							this.SetCursor(Cursors.Hand);
						}
					}
					// Each later movement repositions the insertion bar and updates the target.
					if (_rcInsert != null)
					{
						UpdateDragTargetCell(e, htDown);
					}
					// An allowed column-header drag always returns here, so it never turns into a
					// selection.
					return;
				}
			}

			// dragging a row?
			if (ct == CellType.RowHeader)
			{
				var cr = htCurrent.CellRange;
				if (cr.IsValid && AllowDragRow(htCurrent))
				{
					// Same rule as for columns, using vertical travel and the pressed row.
					if (_rcInsert == null && Math.Abs(mouseDelta.Y) > MOUSE_THRESHOLD && htCurrent.Row == htDown.Row)
					{
						var ce = new CellRangeEventArgs(htDown.Panel, htDown.CellRange);
						_grid.OnDraggingRow(ce);
						if (!ce.Cancel)
						{
							CreateDragRects(htCurrent.CellRange, htDown);
							this.SetCursor(Cursors.Hand);
						}
					}
					if (_rcInsert != null)
					{
						UpdateDragTargetCell(e, htDown);
					}
					return;
				}
			}

			// dragging a cell or row header? (selecting)
			if (_rcInsert == null && (ct == CellType.Cell || ct == CellType.RowHeader))
			{
				HandleSelection(true, false, htDown, htMove);
				return;
			}
		}

		// perform mouse selection
		private void HandleSelection(bool extend, bool starting, HitTestInfo htDown, HitTestInfo htMove)
		{
			// get some variables
			var sel = _grid.Selection;
			var ct = htMove.CellType;
			// Negative indices from a pointer beyond the top or left edge clamp to the first row
			// or column.
			var dr = Math.Max(htMove.Row, 0);
			var dc = Math.Max(htMove.Column, 0);

			// allow selection
            if (htDown.Row > -1)
            {
				// ListBox selection mode
				if (_grid.SelectionMode == SelectionMode.ListBox)
				{
					if (starting)
					{
						_lbSelRows = null;
						if (Kbd.IsControlPressed())
						{
							// The new state is the opposite of the pressed row's current state, so
							// Ctrl-dragging from a selected row deselects the range.
							_lbSelState = !_grid.Rows[dr].Selected;
							_lbSelRows = new Dictionary<int, bool>();
							for (var r = 0; r < _grid.Rows.Count; r++)
							{
								if (_grid.Rows[r].Selected)
								{
									_lbSelRows[r] = true;
								}
							}
						}
					}

					// select items in the range from the last click
					// NOTE: this sets their Selected flag directly to 
					//       avoid getting into initial selection flags.
					if (_lbSelRows != null)
					{
						// Rows in the dragged span take the chosen state, and every other row
						// reverts to the snapshot. For example, with rows 1 and 5 selected,
						// Ctrl-drag from row 2 to row 4 selects 1 through 5. Dragging back to row
						// 3 restores row 4 to unselected.
						var r0 = Math.Min(dr, htDown.Row);
						var r1 = Math.Max(dr, htDown.Row);
						for (var r = 0; r < _grid.Rows.Count; r++)
						{
							_grid.Rows[r].Selected = r >= r0 && r <= r1 ? _lbSelState : _lbSelRows.ContainsKey(r);
						}
						return;
					}
				}

				// dragging in the row header selects rows
				if (htMove.CellType == CellType.RowHeader) // dragging in the row header selects rows
				{
					// Row-header selection always spans every column. When extending, sel.Row2
					// stays as the fixed end and the pointer row moves the other end.
					var c1 = _grid.Columns.Count - 1;
					if (extend)
					{
						_grid.Select(dr, 0, sel.Row2, c1, true);
						return;
					}

					_grid.Select(dr, 0, dr, c1, true);
					return;
                }

                // dragging in a cell selects cells
                if (htDown.Column > -1) // only if anchor was in a valid column
                {
					if (extend)
					{
						// Extending keeps (Row2, Column2) fixed and moves the other corner to the
						// pointer cell. Without extend, a single cell is selected.
						_grid.Select(dr, dc, sel.Row2, sel.Column2, true);
						return;
					}

					_grid.Select(dr, dc);
					return;
                }
            }
		}

		// get the mouse delta, from mouse down, in document coordinates
		private Point GetMouseDelta(HitTestInfo htDown, RoutedEventArgs e)
		{
			// htDown.Point is in the press panel's coordinates, so the current position is read in
			// the same panel.
			var p0 = htDown.Point;
			var p1 = C1.Util.Util.GetPosition(e, htDown.Panel);
			return new Point(p1.X - p0.X, p1.Y - p0.Y);
		}

		// handle clicking the mouse (without dragging)
        private void HandleClick(RoutedEventArgs e, bool isClick)
        {
            // ignore click if we just dragged a column/row edge
            var ht = _grid.HitTest(e);
	        var iptr = e.GetPointerType();
            // Recomputed at the press point so the drag that may follow knows whether it is a
            // resize.
            _cellResize = GetResizeCell(ht);

            switch (ht.CellType)
            {
                case CellType.Cell:
                case CellType.RowHeader:
                    // Touch selects only on a tap and other pointers only on button down, so a
                    // cell is never selected twice. A mouse press on a row-header border skips
                    // selection, so the resize drag does not also select.
                    if (isClick && iptr == C1PointerDeviceType.Touch || 
                        !isClick && iptr != C1PointerDeviceType.Touch && 
                        (ht.CellType == FennoRa.FlexGrid.CellType.Cell || _cellResize.Row == -1))
						HandleSelection(Kbd.IsShiftPressed(), true, ht, ht);
                    break;
                case CellType.ColumnHeader:
                    // A header click sorts only when the press is not on a column border.
                    if (isClick && ht.Column > -1 && _cellResize.Column == -1) // sort on click
                        HandleSort(ht);
                    break;
                case CellType.TopLeft:
                    if (isClick)
                        _grid.SelectAll();
                    break;
            }
            if (isClick)
                _grid.OnClick(e as MouseButtonEventArgs);
        }

        private void HandleDoubleClick(C1TappedEventArgs e)
        {
            // The client sees the double-click first and can set Handled to suppress auto-sizing.
            _grid.OnDoubleClick(e.OriginalEventArgs as MouseButtonEventArgs);

            // if the client didn't handle it, auto-size rows/columns on header double-click
            if (e.Handled) return;
            var ht = _grid.HitTest(e.OriginalEventArgs);
            if (ht == null || ht.Panel == null) return;

            // get the resize cell, fire event
            _cellResize = GetResizeCell(ht);
            var rng = _cellResize;
            var p = ht.Panel;
            var ce = new CellRangeEventArgs(p, rng);
            if (ht.CellType == CellType.ColumnHeader && rng.Column > -1)
            {
                _grid.AutoSizeColumn(rng.Column, AUTOSIZE_EXTRA);
                _grid.OnResizedColumn(ce);

                // resize selected columns after double-click
                ResizeSelectedColumns(true);

                e.Handled = true;
            }
            else if (ht.CellType == CellType.RowHeader && rng.Row > -1)
            {
                _grid.AutoSizeRow(rng.Row, AUTOSIZE_EXTRA);
                _grid.OnResizedRow(ce);

                // resize selected rows after double-click
                ResizeSelectedRows(true);

                e.Handled = true;
            }
            else if (ht.CellType == CellType.TopLeft)
            {
                // The top-left corner can auto-size both a fixed row and a fixed column at once.
                if (rng.Row > -1)
                {
                    _grid.AutoSizeFixedRow(rng.Row, AUTOSIZE_EXTRA);
                    _grid.OnResizedRow(ce);
                    e.Handled = true;
                }
                if (rng.Column > -1)
                {
                    _grid.AutoSizeFixedColumn(rng.Column, AUTOSIZE_EXTRA);
                    _grid.OnResizedColumn(ce);
                    e.Handled = true;
                }
            }
        }

        private void HandleMove(HitTestInfo htMove)
        {
            // set resizing cursor if over column or row border
            _cellResize = GetResizeCell(htMove);
            // A row border takes precedence over a column border. Off any border, null restores
            // the saved cursor.
            var cursor = _cellResize.Row > -1 ? Cursors.SizeNS : _cellResize.Column > -1 ? Cursors.SizeWE : null;
            SetCursor(cursor);
        }

        private void HandleRowColDrag(HitTestInfo htDown)
        {
            // commit any pending edits
            _grid.FinishEditing();
            // Only a move with a valid target changes anything. The source index was stored on the
            // insertion bar by CreateDragRects.
            if (htDown.CellType == CellType.ColumnHeader && _dragTarget.Column > -1)
            {
                // save selection
                var sel = _grid.Selection;
                // Column objects are saved instead of indices, so their new Index values rebuild
                // the same selection after the move.
                var c0 = sel.Column > -1 ? _grid.Columns[sel.Column] : null;
                var c1 = sel.Column2 > -1 ? _grid.Columns[sel.Column2] : null;

                // move column
                var cIns = (int)_rcInsert.GetValue(Grid.ColumnProperty);
                var cDst = _dragTarget.Column;
                // The target is an insertion point counted before removal, so a later target
                // shifts down by one. For example, moving column 2 before column 5 puts it at
                // index 4, while moving column 5 before column 2 puts it at 2.
                if (cDst > cIns) cDst--;
                htDown.Panel.Columns.MoveElement(cIns, cDst);
                _grid.OnDraggedColumn(new CellRangeEventArgs(htDown.Panel, new CellRange(-1, cDst)));

                // restore selection
                if (c0 != null && c1 != null)
                    _grid.Select(sel.Row, c0.Index, sel.Row2, c1.Index, false);
            }
            else if (htDown.CellType == CellType.RowHeader && _dragTarget.Row > -1)
            {
                // save selection
                var sel = _grid.Selection;
                var r0 = sel.Row > -1 ? _grid.Rows[sel.Row] : null;
                var r1 = sel.Row2 > -1 ? _grid.Rows[sel.Row2] : null;

                // move row
                var rIns = (int)_rcInsert.GetValue(Grid.RowProperty);
                // Same index adjustment as for columns. For example, moving row 1 before row 4
                // puts it at index 3.
                var rDst = _dragTarget.Row;
                if (rDst > rIns) rDst--;
                htDown.Panel.Rows.MoveElement(rIns, rDst);
                _grid.OnDraggedRow(new CellRangeEventArgs(htDown.Panel, new CellRange(rDst, -1)));

                // restore selection
                if (r0 != null && r1 != null)
                    _grid.Select(r0.Index, sel.Column, r1.Index, sel.Column2, false);
            }
        }

        private void HandleSort(HitTestInfo htDown)
        {
            if (AllowSortColumn(htDown))
            {
                // get the collection view, column binding, direction
                var cv = _grid.CollectionView;
                var col = _grid.Columns[htDown.Column];
                // The default is ascending. An existing ascending description on this property
                // switches to descending, so repeated clicks toggle the direction.
                var dir = ListSortDirection.Ascending;
                var descs = cv.SortDescriptions;
                var propName = col.BoundPropertyName;
                // Columns without a bound property name never sort.
                if (!string.IsNullOrEmpty(propName))
                {
                    // detect current sort
                    // NOTE: _grid.SortColumn returns 'no column' when there are multiple SDs for the same column
                    foreach (var sd in descs) 
                    {
                        if (sd.PropertyName == propName && (sd.Direction == ListSortDirection.Ascending))
                        {
                            dir = ListSortDirection.Descending;
                            break;
                        }
                    }
                    {   // sort only on valid properties                    
                        var ce = new CellRangeEventArgs(htDown.Panel, htDown.CellRange);
                        _grid.OnSortingColumn(ce);
                        if (!ce.Cancel)
                        {
                            try
                            {
                                // create a new single-item sort description for this column
                                descs.Clear();
                                if (!Kbd.IsControlPressed())
                                {
                                    descs.Add(new SortDescription(propName, dir));
                                }
                            }
                            catch
                            {
                                // * don't respond to invalid sorting
                                // * don't break
                            }
                            // Raised even when the view rejected the sort and the exception was
                            // swallowed.
                            _grid.OnSortedColumn(ce);
                        }
                    }
                }
            }
        }

        private void ResetMouseState(RoutedEventArgs e)
        {
            // local function clears local attributes.
            if (_rcHighlight != null)
            {
                // The rectangles were added to the anchor's panel, so they must be removed before
                // the anchor is cleared on the next lines.
                _htDragStarted.Panel.Children.Remove(_rcHighlight);
                _rcHighlight = null;
            }
            if (_rcInsert != null)
            {
                _htDragStarted.Panel.Children.Remove(_rcInsert);
                _rcInsert = null;
            }

            _cellResize = _dragTarget = CellRange.Empty;
            _htMove = _htDragStarted = null;

            _tmScroll.Stop();

            // Ends the helper's gesture too, which matters when Escape arrives mid-drag.
            _dragHelper.Complete();

            // After a completed drag, the caller's HandleMove sets the cursor next. Only the
            // Escape path restores it here.
            if (e != null) return;
            SetCursor(null);
        }

        private void SetCursor(Cursor c)
        {
            // Only the first override saves the grid's cursor. For example, with Arrow saved,
            // SetCursor(SizeWE) then SetCursor(Hand) keep Arrow saved, and SetCursor(null)
            // restores it and clears the flag so the next override saves again.
            if (!_hasCursor)
            {
                _cursor = _grid.Cursor;
                _hasCursor = true;
            }
            _grid.Cursor = c == null ? _cursor : c;
            _hasCursor = c != null;
        }

        private CellRange GetResizeCell(HitTestInfo ht)
        {
            var cr = CellRange.Empty;
            var iptr = ht.MouseEventArgs.GetPointerType();
            // Any pointer other than the mouse gets the 30 px grip.
            var thr = iptr == C1PointerDeviceType.Mouse ? MOUSE_THRESHOLD : RESIZE_TOUCH_THRESHOLD;

            // check columns
            if (ht.CellType == CellType.ColumnHeader || ht.CellType == CellType.TopLeft)
            {
                // Near a column's left edge, the border belongs to the previous column, so column
                // 0 has no left grip. For example, with the rect at X=100, a mouse at 102 resizes
                // column c-1.
                if (Math.Abs(ht.Point.X - ht.Rect.X) <= thr && ht.Column > 0)
                {
                    int c = GetResizableColumn(ht.Panel, Math.Max(0, ht.Column - 1));
                    var col = ht.Panel.Columns[c];
                    cr.Column = col.AllowResizing ? c : -1;
                }
                else if (Math.Abs(ht.Point.X - ht.Rect.Right) <= thr)
                {
                    int c = GetResizableColumn(ht.Panel, ht.Column);
                    var col = ht.Panel.Columns[c];
                    cr.Column = col.AllowResizing ? c : -1;
                }
            }

            // check rows             
            if (ht.CellType == CellType.RowHeader || ht.CellType == CellType.TopLeft)
            {
                if (Math.Abs(ht.Point.Y - ht.Rect.Y) <= thr)
                {
                    // Near a row's top edge, the search goes upward to the nearest visible row,
                    // skipping hidden ones. Row 0's top edge yields nothing.
                    for (var r = ht.Row - 1; r > -1; r--)
                    {
                        var row = ht.Panel.Rows[r];
                        if (row.IsVisible)
                        {
                            cr.Row = row.AllowResizing ? r : -1;
                            break;
                        }
                    }
                }
                else if (Math.Abs(ht.Point.Y - ht.Rect.Bottom) <= thr)
                {
                    // Near the bottom edge, the border belongs to this row.
                    int r = ht.Row;
                    var row = ht.Panel.Rows[r];
                    cr.Row = row.AllowResizing ? r : -1;
                }
            }

            // check user settings for what we're allowed to resize
            switch (_grid.AllowResizing)
            {
                // The grid setting clears the axes it does not allow. Any other value leaves both
                // results as found.
                case AllowResizing.Rows:
                    cr.Column = -1;
                    break;
                case AllowResizing.Columns:
                    cr.Row = -1;
                    break;
                case AllowResizing.None:
                    cr.Row = -1;
                    cr.Column = -1;
                    break;
            }

            // save original size of element being resized (to calculate drag value, see 141045)
            if (cr.Column > -1) _szCell.Width = ht.Panel.Columns.GetItemSize(cr.Column, false);
            if (cr.Row > -1) _szCell.Height = ht.Panel.Rows.GetItemSize(cr.Row, false);

            // done
            return cr;
        }

        // Finds the column we want to resize when the mouse is on the borders between two columns.
        private int GetResizableColumn(GridPanel p, int c)
        {
            // Walks right across columns no wider than 3 px and returns the last visible resizable
            // one before the first wider column. For example, with c=2, a zero-width column 3 and
            // a 50 px column 4, it returns 3, so the border drag reopens the collapsed column.
            int resizable = c;
            for (int i = c + 1; i < p.Columns.Count; i++)
            {
                Column col = p.Columns[i];
                if (col.ActualWidth > 3)
                    return resizable;

                if (col.Visible && col.AllowResizing)
                {
                    resizable = i;
                }
            }
            return resizable;
        }

        private void ResizeSelectedRows(bool autoSize)
        {
            // resize all selected rows (142024)
            if (_grid.SelectionMode == SelectionMode.ListBox)
            {
                // In ListBox mode, every row flagged Selected takes the change.
                for (var r = 0; r < _grid.Rows.Count; r++)
                {
                    if (_grid.Rows[r].Selected)
                    {
                        ResizeSelectedRow(r, autoSize);
                    }
                }
                return;
            }

            var sel = _grid.Selection;
            // Otherwise rows follow only when the selection covers whole rows and includes the
            // resized row.
            if (sel.ContainsRow(_cellResize.Row) &&
                sel.LeftColumn == 0 && sel.RightColumn == _grid.Columns.Count - 1)
            {
                for (var r = sel.TopRow; r <= sel.BottomRow; r++)
                {
                    ResizeSelectedRow(r, autoSize);
                }
            }
        }
        private void ResizeSelectedRow(int r, Boolean auto)
        {
            var src = _cellResize.Row;
            // The source row already has its size, so it is skipped. Each other row gets the
            // source height, or its own auto-size, between resizing and resized events.
            if (r != src)
            {
                var cre = new CellRangeEventArgs(_grid.Cells, new CellRange(r, -1));
                _grid.OnResizingRow(cre);
                if (auto)
                    _grid.AutoSizeRow(r, AUTOSIZE_EXTRA);
                else
                {
                    _grid.Rows[r].Height = _grid.Rows[src].Height;
                }
                _grid.OnResizedRow(cre);
            }
        }

        private void ResizeSelectedColumns(bool autoSize)
        {
            // resize all selected columns
            var src = _cellResize.Column;
            var sel = _grid.Selection;
            // Columns follow only when the selection spans every row and includes the resized
            // column.
            if (sel.ContainsColumn(src) &&
                sel.TopRow == 0 && sel.BottomRow == _grid.Rows.Count - 1)
            {
                for (var c = sel.LeftColumn; c <= sel.RightColumn; c++)
                {
                    if (c != src)
                    {
                        var ce = new CellRangeEventArgs(_grid.Cells, new CellRange(-1, c));
                        _grid.OnResizingColumn(ce);
                        if (autoSize)
                            _grid.AutoSizeColumn(c, AUTOSIZE_EXTRA);
                        else
                        {
                            // Copies the source width to each other selected column, between
                            // resizing and resized events.
                            _grid.Columns[c].Width = _grid.Columns[src].Width;
                        }
                        _grid.OnResizedColumn(ce);
                    }
                }
            }
        }

        private CellRange UpdateDragTargetCell(RoutedEventArgs e, HitTestInfo htDown)
        {
            var p = htDown.Panel;
            var htCurrent = p.HitTest(e);
            switch (htCurrent.CellType)
            {
                case CellType.ColumnHeader:
                    // Scrolling the hovered header into view lets the move reach frozen and
                    // off-screen positions.
                    _grid.ScrollIntoView(-1, htCurrent.Column); // scroll into place so it works for frozen columns
                    var colIns = (int)_rcInsert.GetValue(Grid.ColumnProperty);
                    var colTgt = GetValidDestination(p.Columns, colIns, htCurrent.Column);
                    var colRect = p.GetCellRect(htDown.Row, colTgt);
                    // Past the cell's midpoint, the bar sits on the right edge and the target
                    // moves one later. The 3 px bar starts 2 px before the border so it straddles
                    // it.
                    if (htCurrent.Point.X > colRect.X + colRect.Width / 2)
                    {
                        colRect.X = colRect.Right - 2;
                        colTgt++;
                    }
                    else
                    {
                        colRect.X = colRect.X - 2;
                    }
                    colRect.Width = 3;
                    _rcInsert.Arrange(colRect);
                    _dragTarget.SetRange(-1, colTgt);
                    break;
                case CellType.RowHeader:
                    _grid.ScrollIntoView(htCurrent.Row, -1); // scroll into place so it works for frozen rows
                    var rowIns = (int)_rcInsert.GetValue(Grid.RowProperty);
                    var rowTgt = GetValidDestination(p.Rows, rowIns, htCurrent.Row);
                    var rowRect = p.GetCellRect(rowTgt, htDown.Column);
                    // Same midpoint rule vertically: in the lower half, the bar goes on the bottom
                    // edge and the target becomes the next row.
                    if (htCurrent.Point.Y > rowRect.Y + rowRect.Height / 2)
                    {
                        rowRect.Y = rowRect.Bottom - 2;
                        rowTgt++;
                    }
                    else
                    {
                        rowRect.Y = rowRect.Y - 2;
                    }
                    rowRect.Height = 3;
                    _rcInsert.Arrange(rowRect);
                    _dragTarget.SetRange(rowTgt, -1);
                    break;
            }

            var selRng = new CellRange(_rcHighlight);
            _rcHighlight.Arrange(p.GetCellRect(selRng));

            return _dragTarget;
        }

        private int GetValidDestination(IList items, int src, int dst)
        {
            // A forward move stops before the first item that disallows dragging. For example,
            // with src 2, dst 6 and item 4 locked, the result is 3.
            for (var i = src; i < dst; i++)
            {
                if (!((RowCol)items[i + 1]).AllowDragging) dst = i;
            }
            // A backward move stops after a locked item. For example, with src 5, dst 1 and item 3
            // locked, the result is 4.
            for (var i = src; i > dst && i > -1; i--)
            {
                if (!((RowCol)items[i - 1]).AllowDragging) dst = i;
            }
            return dst;
        }

        private void CreateDragRects(CellRange rng, HitTestInfo htDown)
        {
            var p = htDown.Panel;
            // Pass 0 creates the highlight and pass 1 the insertion bar. Both start on the dragged
            // cell, above the cells at ZIndex 1.
            for (var i = 0; i < 2; i++)
            {
                var rect = new Rectangle();
                rect.SetValue(Canvas.ZIndexProperty, 1);
                rect.SetValue(Grid.ColumnProperty, rng.Column);
                rect.SetValue(Grid.RowProperty, rng.Row);
                if (i == 0)
                {
                    _rcHighlight = rect;
                    rect.Fill = _brHighlight;
                }
                else
                {
                    _rcInsert = rect;
                    rect.Fill = _brInsert;
                }
                p.Children.Add(rect);
            }
        }
        private bool AllowDragColumn(HitTestInfo ht)
        {
            if (_grid.AllowDragging != AllowDragging.Columns && _grid.AllowDragging != AllowDragging.Both)
                return false;

            var col = _grid.Columns[ht.Column];
            return col.AllowDragging;
        }
        private bool AllowDragRow(HitTestInfo ht)
        {
            // Rows cannot be moved while the grid has a collection view.
            if (_grid.CollectionView != null)
                return false;

            if (_grid.AllowDragging != AllowDragging.Rows && _grid.AllowDragging != AllowDragging.Both)
                return false;

            var row = _grid.Rows[ht.Row];
            return row.AllowDragging;
        }
        private bool AllowSortColumn(HitTestInfo ht)
        {
            var cv = _grid.CollectionView;
            // The edit is committed first, so a still-open editor means the commit failed and
            // sorting is refused.
            _grid.FinishEditing(); // set column if editing

            // avoid sorting errors (103355)
            if (_grid.ActiveEditor != null)
            {
                return false;
            }

            // this really belongs to CollectionView... (SortingCancelEventArgs<T>)
            var ecv = cv as IEditableCollectionView;
            if (ecv != null)
            {
                // Pending add or edit transactions in the view are committed. If either is still
                // pending afterwards, sorting is refused.
                if (ecv.IsAddingNew)
                {
                    ecv.CommitNew();
                }
                if (ecv.IsEditingItem)
                {
                    ecv.CommitEdit();
                }
                if (ecv.IsAddingNew || ecv.IsEditingItem)
                {
                    return false;
                }
            }

            // Sorting also needs a sortable view, sorting enabled on both the grid and the column,
            // and a real column index.
            return cv != null && cv.CanSort && _grid.AllowSorting && _grid.ActiveEditor == null && ht.Column > -1 &&
                _grid.Columns[ht.Column].AllowSorting;
        }
    }
}
