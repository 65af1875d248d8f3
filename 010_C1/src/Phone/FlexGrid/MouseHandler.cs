using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using C1.Util;

namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Handles all mouse-related events in the grid.
    /// </summary>
    internal class MouseHandler
    {
        //--------------------------------------------------------------------------
        #region ** fields

        const int WHEEL_SCROLLLINES = 3;    // number of lines to scroll with the wheel (one notch)
        /// <summary>
        /// Wheel notch size; a delta of 120 is one notch, or WHEEL_SCROLLLINES lines.
        /// </summary>
        const int WHEEL_DELTA = 120;        // width of one wheel notch in WHEEL_DELTA units
        const int SCROLL_DELAY = 100;       // time to wait before scrolling rows at the edge while dragging the mouse
        const int THRESHOLD = 3;            // threshold in pixels before the mouse is considered to really move
        const int AUTOSIZE_EXTRA = 6;       // a little extra room when autosizing

        C1FlexGrid _grid;                 // owner
        
        HitTestInfo _htMove;              // mouse position
        HitTestInfo _htDragStarted;                     // where the mouse was pressed
        C1DragHelper _dragHelper;           // track mouse movements

        /// <summary>
        /// Touch panning sets the scroll position from this saved start plus the total drag
        /// translation, so rounding errors do not build up between deltas.
        /// </summary>
        Point _startScrollPosition;         // scroll position when drag starting (for touch, mouse panning never starts over selected cell.)
        /// <summary>
        /// A touch drag that starts on a selected single cell extends the selection instead of
        /// panning.
        /// </summary>
        bool _startOverSelectedCell;        //  mouse drag starting (for touch, mouse panning never starts over selected cell.)

        C1.Util.Timer _tmScroll;             // auto-scroll timer

        CellRange _cellResize;            // cell being resized/by double-clicked
                        
        CellRange _dragTarget;            // dragging onto this cell range

        // listbox selection
        bool _lbSelState;                               // true to select, false to unselect
        /// <summary>
        /// Only rows that were selected are stored; a missing key means the row was not selected.
        /// </summary>
        Dictionary<int, bool> _lbSelRows;               // original selection state for all rows

        //--------------------------------------------------------------------------
        #endregion

        //--------------------------------------------------------------------------
        #region ** ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseHandler"/> class.
        /// </summary>
        /// <param name="grid">Owner control.</param>
        internal MouseHandler(C1FlexGrid grid)
        {
            _grid = grid;

            // initialize cell ranges
            _cellResize = _dragTarget = CellRange.Empty;
                        
            // initialize timers
            _tmScroll = new C1.Util.Timer();
            // The timer keeps drag-selecting while the pointer is held still near an edge.
            _tmScroll.Tick += new EventHandler(OnDragTimerTick);
            _tmScroll.Interval = TimeSpan.FromMilliseconds(SCROLL_DELAY);

            // A 1-pixel threshold makes a drag start almost at once.
            var threshold = 1;

            // Rail modes lock a drag to one axis once it has a clear direction.
            _dragHelper = new C1DragHelper(_grid, C1DragHelperMode.TranslateX | C1DragHelperMode.TranslateY | C1DragHelperMode.Inertia |
                                                                        C1DragHelperMode.TranslateRailX | C1DragHelperMode.TranslateRailY, threshold, false, false, false, false);

            _dragHelper.DragStarting += new EventHandler<C1DragStartingEventArgs>(OnDragStarting);
            _dragHelper.DragStarted += new EventHandler<C1DragStartedEventArgs>(OnDragStarted);
            _dragHelper.DragDelta += new EventHandler<C1DragDeltaEventArgs>(OnDragDelta);
            _dragHelper.DragCompleted += new EventHandler<C1DragCompletedEventArgs>(OnDragCompleted);
            _dragHelper.DragInertiaStarted += new EventHandler<C1DragInertiaStartedEventArgs>(OnDragInertiaStarted);

            var tapHelper = new C1TapHelper(_grid, false);
            tapHelper.Tapped += OnTapped;
            tapHelper.DoubleTapped += OnDoubleTapped;

			_grid.MouseLeftButtonDown += new MouseButtonEventHandler(OnMouseLeftButtonDown);
		}

		//------------------------------------------------------------------------
		#endregion

		//------------------------------------------------------------------------
		#region ** internals

		/// <summary>
		/// Gets a value that determines whether the grid is handling a mouse event right now.
		/// </summary>
		internal bool IsMouseDown
		{
			// Set when a drag starts and cleared when it completes.
			get { return (_htDragStarted != null); }
		}

		#endregion
		//------------------------------------------------------------------------
		#region ** drag and drop event handlers

		void OnDragStarting(object sender, C1DragStartingEventArgs e)
		{
            var hti = _grid.HitTest(e.OriginalEventArgs);

            // column headers drag horizontally, row headers vertically
            if (hti.CellType == CellType.ColumnHeader)
                e.Mode = C1DragHelperMode.TranslateX |
                    C1DragHelperMode.Inertia;

            if (hti.CellType == CellType.RowHeader)
                e.Mode = C1DragHelperMode.TranslateY |
                    C1DragHelperMode.Inertia;

            // While a resize is under way, keep capture on press and use no threshold so the first
            // movement already counts.
            if (_cellResize != CellRange.Empty)
            {
                // For header cells. When a drag gesture is completed and the point is
                // back inside of the DragHelper's source ui element bounds
                // the source ui element no longer has mouse capture. That is, the DragCompleted event is raised,
                // but the mouse capture is released anyway.
                e.CaptureElementOnPointerPressed = true;

                e.InitialThreshold = 0;
            }
		}

		void OnDragStarted(object sender, C1DragStartedEventArgs e)
        {
            Point startingPosition = e.Origin;
            // e.Origin is in root coordinates; the inverse transform maps it into grid coordinates
            // for the hit test.
            GeneralTransform generalTransform = _grid.C1TransformToVisual(null);  // root element
            GeneralTransform inverted = generalTransform.Inverse;
            startingPosition = inverted.Transform(startingPosition);

			// get information about the tap position
			HitTestInfo ht = _grid.HitTest(startingPosition);
			_htDragStarted = ht;

			if (e.PointerDeviceType == C1PointerDeviceType.Touch)
			{
				_startScrollPosition = _grid.ScrollPosition;
				_startOverSelectedCell = (_htDragStarted.CellType == CellType.Cell && _htDragStarted.CellRange.IsSingleCell && _grid.GetSelectedState(_htDragStarted.CellRange) != SelectedState.None);
			}

			// not resizing
            if (_cellResize.Row == -1)
            {
                // start auto-scrolling if necessary
                // (touch only pans when not over a selected cell)
				if (e.PointerDeviceType == C1PointerDeviceType.Mouse ||
					_startOverSelectedCell)
				{
					// A touch drag on a selected cell starts the selection at that cell, since no
					// mouse-down did it.
					if (e.PointerDeviceType == C1PointerDeviceType.Touch)
                        HandleSelection(Kbd.IsShiftPressed(), true, _htDragStarted, _htDragStarted);
					_tmScroll.Start();
				}
			}
        }


        void OnDragDelta(object sender, C1DragDeltaEventArgs e)
        {
			if (e.PointerDeviceType == C1PointerDeviceType.Touch && !_startOverSelectedCell)
			{
				// Scroll positions are zero or negative, so each axis is clamped at 0 to stop
				// dragging past the top-left edge.
				_grid.ScrollPosition = new Point(Math.Min(_startScrollPosition.X + e.CumulativeTranslation.X, 0), Math.Min(_startScrollPosition.Y + e.CumulativeTranslation.Y, 0));
				return;
			}

            // Inertial deltas come after release and must not change the selection.
            if (!e.IsInertial)
            {
                if (_htDragStarted != null && _htDragStarted.Panel != null)
                {
                    _htMove = _htDragStarted.Panel.HitTest(e.OriginalEventArgs);

                    if (_htMove != null && _htDragStarted != null && _htDragStarted.CellType != CellType.None)
                    {
                        HandleDrag(e.OriginalEventArgs, _htDragStarted, _htMove);
                    }
                }
            }
        }

		void OnDragCompleted(object sender, C1DragCompletedEventArgs e)
		{
			_tmScroll.Stop();
			_htDragStarted = null;
		}

		void OnDragInertiaStarted(object sender, C1DragInertiaStartedEventArgs e)
		{
			// stop drag-select when scrolling
			if (e.PointerDeviceType == C1PointerDeviceType.Mouse || _startOverSelectedCell)
			{
				_tmScroll.Stop();
			}
		}

		#endregion

		//------------------------------------------------------------------------
		#region ** mouse and pointer events

        void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!e.Handled)
            {
                HandleClick(e, false);

                // After a user touches (or clicks) an editor UI element, the grid shouldn't take focus.
                var position = C1InputEventArgs.GetPosition(e, null);
                // Focus is left with the active editor when the press landed inside it, so typing
                // still goes to the editor.
                if (!C1.Util.Util.ContainsFocus(_grid) || _grid.ActiveEditor == null ||
                !Extensions.HitTestProjectionWorkaround(_grid, position).Contains(_grid.ActiveEditor))
                    C1.Util.Util.SetFocus(_grid);

                e.Handled = true;
            }
        }

        void OnTapped(object sender, C1TappedEventArgs e)
        {
            HandleClick(e.OriginalEventArgs, true);
        }

        void OnDoubleTapped(object sender, C1TappedEventArgs e)
        {
            HandleDoubleClick(e);
        }

		#endregion

        //------------------------------------------------------------------------
        #region ** event handlers

        // this allows us to keep scrolling even when mouse has not moved
        void OnDragTimerTick(object sender, EventArgs e)
        {
            // On a tick the drag is replayed with a fresh hit test of the last move position so
            // selection and scrolling go on without new pointer events.
            if (_htMove != null && _htMove.Panel != null)
            {
                _htMove = _htMove.Panel.HitTest(_htMove.MouseEventArgs);
                HandleDrag(_htMove.MouseEventArgs, _htDragStarted, _htMove);
            }
        }
        #endregion

        //------------------------------------------------------------------------
        #region ** implementation
        void HandleDrag(RoutedEventArgs e, HitTestInfo htDown, HitTestInfo htMove)
        {
            if (htMove != null && htDown != null)
            {
                if (htDown.CellType != CellType.None)
                {
                    var  hit = htMove;
                    var ht = hit.CellType;

                    var delta = GetMouseDelta(htDown, e);

                    // extend selection
                    if (ht == CellType.Cell || ht == CellType.RowHeader)
                    {
                        HandleSelection(true, false, htDown, htMove);
                    }
                }
            }
        }

        /// <summary>
        /// extend keeps the selection's far corner (Row2, Column2) and moves the anchor to the hit
        /// cell; starting saves the list-box state once per gesture.
        /// </summary>
        void HandleSelection(bool extend, bool starting, HitTestInfo htDown, HitTestInfo htMove)
        {
            // build the list of cells to be selected
            CellRange r = _grid.Selection;
            var ht = htMove.CellType;
            // Hit indexes of -1 are clamped to 0 so Select gets valid rows and columns.
            int row = Math.Max(htMove.Row, 0);
            int col = Math.Max(htMove.Column, 0);

            if (htDown.Row > -1)
            {
                // listbox-style selection
                if (_grid.SelectionMode == SelectionMode.ListBox)
                {
                    // save listbox selection state
                    if (starting)
                    {
                        // save original selection state
                        _lbSelRows = null;

                        // control is pressed: listbox-style selection
                        if (Kbd.IsControlPressed())
                        {
                            // save listbox selection mode to apply over several rows
                            _lbSelState = !_grid.Rows[row].Selected;

                            // save original row selection state
                            _lbSelRows = new Dictionary<int, bool>();
                            for (int i = 0; i < _grid.Rows.Count; i++)
                            {
                                if (_grid.Rows[i].Selected)
                                {
                                    _lbSelRows[i] = true;
                                }
                            }
                        }
                    }

                    // use listbox-style selection if we saved the rows
                    if (_lbSelRows != null)
                    {
                        int row1 = Math.Min(row, htDown.Row);
                        int row2 = Math.Max(row, htDown.Row);
                        for (int i = 0; i < _grid.Rows.Count; i++)
                        {
                            // Rows inside the span get the saved state and rows outside go back to
                            // their original state, so dragging back undoes earlier changes.
                            // Dragging from row 2 to row 5 sets rows 2..5.
                            _grid.Rows[i].Selected = i >= row1 && i <= row2 ? _lbSelState : _lbSelRows.ContainsKey(i);
                        }
                        return;
                    }
                }

                if (ht == CellType.RowHeader)
                {
                    // A row header selects from column 0 through the last column.
                    int c = _grid.Columns.Count - 1;
                    if (extend)
                        _grid.Select(row, 0, r.Row2, c, true);
                    else
                        _grid.Select(row, 0, row, c, true);
                    return;
                }
                else if (htDown.Column > -1)
                {
                    if (extend)
                        _grid.Select(row, col, r.Row2, r.Column2, true);
                    else
                        _grid.Select(row, col);

                }

            }
        }
        Point GetMouseDelta(HitTestInfo htDown, RoutedEventArgs e)
        {
            var d = htDown.Point;
            var p = C1.Util.Util.GetPosition(e, htDown.Panel);
            return new Point(p.X - d.X, p.Y - d.Y);
        }
        #endregion

        //------------------------------------------------------------------------
        #region ** event handlers implementation
        void HandleClick(RoutedEventArgs e, bool isClick)
        {
            var ht = _grid.HitTest(e);
            var ptrDeviceType = C1InputEventArgs.GetPointerType(e);
            switch (ht.CellType)
            {
                // handle cell selection
                case CellType.Cell:
                case CellType.RowHeader:
                    // start selection on mouse down or tap
                    // - touch: mouse is pressed when we get mouse down and
                    //          the mouse is down when we get the click,
                    //          so we need to do selection on the click or
                    //          we can't start selecting with touch.
                    // - mouse: the grid captures the mouse, and after the 
                    //          mouse goes up the captured element no longer exists,
                    //          so we need to select on mouse down.
                    if ((isClick && ptrDeviceType == C1PointerDeviceType.Touch) ||
                        (!isClick && ptrDeviceType != C1PointerDeviceType.Touch && (ht.CellType == CellType.Cell || _cellResize.Row == -1)))
                    {
						HandleSelection(Kbd.IsShiftPressed(), true, ht, ht);
                    }
                    break;

                // handle sorting
                case CellType.ColumnHeader:
                    // Corner cells (Column -1) and clicks just after a column resize do not sort.
                    if (isClick &&
                        ht.Column > -1 &&  // not for the corner cell
                        _cellResize.Column == -1)   // not right after resizing
                    {
                        HandleSort(ht);
                    }
                    break;

                // handle select all
                case CellType.TopLeft:
                    if (isClick)
                    {
                        _grid.SelectAll();
                    }
                    break;
            }

            // emit click
            if (isClick)
            {
                _grid.OnClick(e);
            }
        }
        void HandleDoubleClick(C1TappedEventArgs e)
        {
            _grid.OnDoubleClick(e.OriginalEventArgs);
        }
        void HandleSort(HitTestInfo htDown)
        {
            if (AllowSortColumn(htDown))
            {
                // get column and collection view that will be sorted
                Column col = _grid.Columns[htDown.Column];
                ListSortDirection dir = ListSortDirection.Ascending;
                ICollectionView cv = _grid.CollectionView;
                SortDescriptionCollection sdList = cv.SortDescriptions;

                // get bound field name
                string boundPropName = col.BoundPropertyName;
                if (!string.IsNullOrEmpty(boundPropName))
                {
                    // this hack makes the grid cycle between ascending and descending sorts
                    foreach (SortDescription sd in sdList)
                    {
                        // A column already sorted ascending flips to descending; any other state
                        // sorts ascending.
                        if (sd.PropertyName == boundPropName && sd.Direction == ListSortDirection.Ascending)
                        {
                            dir = ListSortDirection.Descending;
                            break;
                        }
                    }

                    // EMIT SortingColumn event
                    var e = new CellRangeEventArgs(htDown.Panel, htDown.CellRange);
                    _grid.OnSortingColumn(e);

                    // SORT
                    if (!e.Cancel)
                    {
                        // The data in the grid may not be sortable, 
                        // even if 'IsSortable' property on the CollectionView returns true.
                        try
                        {
                            // With Control held every sort is cleared and none is added, so
                            // Control-click removes sorting.
                            var isControlKeyHold = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
                            // Reset all sorting; unless control is held, sort by boundPropName only.
                            sdList.Clear();
                            if (!isControlKeyHold)
                            {
                                sdList.Add(new SortDescription(boundPropName, dir));
                            }
                        }
                        catch { }

                        // EMIT SortedColumn event
                        _grid.OnSortedColumn(e);
                    }
                }
            }
        }
        bool AllowSortColumn(HitTestInfo ht)
        {
            var cv = _grid.CollectionView;

            // make sure we are not editing
            _grid.FinishEditing();
            if (_grid.ActiveEditor != null)
                return false;

            // make sure we are not editing or adding a row
            var iecv = cv as IEditableCollectionView;
            if (iecv != null)
            {
                // Pending adds and edits are committed first; if either is still open afterwards,
                // sorting is refused.
                if (iecv.IsAddingNew) iecv.CommitNew();
                if (iecv.IsEditingItem) iecv.CommitEdit();
                if (iecv.IsAddingNew || iecv.IsEditingItem)
                    return false;
            }

            // validate
            return cv != null &&
                cv.CanSort &&
                _grid.AllowSorting &&
                _grid.ActiveEditor == null &&
                ht.Column > -1 &&
                _grid.Columns[ht.Column].AllowSorting;
        }
        #endregion

        //------------------------------------------------------------------------
        #region ** objects

        static SolidColorBrush _brHighlight = new SolidColorBrush(Color.FromArgb(0x80, 0xff, 0xd7, 0x8c));
        static SolidColorBrush _brInsert = new SolidColorBrush(Color.FromArgb(0x80, 0x00, 0x00, 0x00));
        #endregion
    }
}
