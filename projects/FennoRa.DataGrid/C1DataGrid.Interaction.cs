/*
 * Handles the grid's on-screen interaction: it finds the template parts, computes column widths
 * and the viewport's extent, and turns scroll-bar, wheel and header drag events into viewport
 * moves, grouping or column moves. It keeps a pool of row, row-header and cell presenters, so rows
 * and cells that scroll out of view give their presenters to rows and cells that scroll in. It
 * also handles click and keyboard selection, keeps SelectedItem and SelectedIndex in step with the
 * selection, edits cells through an IEditableCollectionView, and shows the column filter popup.
 * Shared state is the current, anchor and editing cells plus the viewport. ComputeColumnWidths
 * must run before GetColumnLeft and IsColumnInView, because it sets each column's HorizontalOffset
 * and FrozenWidth.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace FennoRa.DataGrid
{
    public partial class C1DataGrid
    {
        /// <summary>
        /// Template parts, set in OnApplyTemplate; each is null when the template lacks it or has
        /// an element of another type, so every use checks for null first.
        /// </summary>
        internal DataGridRowsPanel _rowsPanel;
        internal DataGridRowsHeaderPanel _rowsHeaderPanel;
        internal DataGridColumnsHeaderPanel _columnsHeaderPanel;
        private DataGridGroupingPresenter _groupingPresenter;
        private ScrollBar _verticalScrollBar;
        private ScrollBar _horizontalScrollBar;
        private Popup _filterPopup;
        /// <summary>
        /// The cell with keyboard focus; selection and editing both move it.
        /// </summary>
        private DataGridCell _currentCell;
        /// <summary>
        /// Where a Shift range starts; only a click without a range moves it, so successive Shift
        /// clicks all extend from the same cell.
        /// </summary>
        private DataGridCell _anchorCell;
        /// <summary>
        /// The one cell being edited, or null; EndEdit clears it.
        /// </summary>
        private DataGridCell _editingCell;
        /// <summary>
        /// True while OnSelectionChanged writes SelectedItem and SelectedIndex, so their change
        /// handlers do not select again.
        /// </summary>
        private bool _syncingSelection;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The old scroll bars are unhooked before the parts are read again, so a template
            // applied a second time leaves no handler on a discarded bar and never hooks a bar
            // twice.
            if (_verticalScrollBar != null)
                _verticalScrollBar.Scroll -= OnScrollBarScroll;
            if (_horizontalScrollBar != null)
                _horizontalScrollBar.Scroll -= OnScrollBarScroll;
            _rowsPanel = GetTemplateChild("RowsPanel") as DataGridRowsPanel;
            _rowsHeaderPanel = GetTemplateChild("RowsHeaderPanel") as DataGridRowsHeaderPanel;
            _columnsHeaderPanel = GetTemplateChild("ColumnsHeaderPanel") as DataGridColumnsHeaderPanel;
            _groupingPresenter = GetTemplateChild("GroupingPresenter") as DataGridGroupingPresenter;
            _verticalScrollBar = GetTemplateChild("VerticalScrollBar") as ScrollBar;
            _horizontalScrollBar = GetTemplateChild("HorizontalScrollBar") as ScrollBar;
            if (_verticalScrollBar != null)
                _verticalScrollBar.Scroll += OnScrollBarScroll;
            if (_horizontalScrollBar != null)
                _horizontalScrollBar.Scroll += OnScrollBarScroll;
            // The parts may be new, so their visibility and layout are set again.
            InvalidateLayoutOfParts();
        }

        #region layout

        /// <summary>Lays the rows, headers and grouping panel out again.</summary>
        internal void InvalidateLayoutOfParts()
        {
            // HeadersVisibility is a set of flags: with Column|Row both header panels show, with
            // Row only the column headers collapse.
            if (_columnsHeaderPanel != null)
                _columnsHeaderPanel.Visibility = (HeadersVisibility & DataGridHeadersVisibility.Column) != 0 ? Visibility.Visible : Visibility.Collapsed;
            if (_rowsHeaderPanel != null)
                _rowsHeaderPanel.Visibility = (HeadersVisibility & DataGridHeadersVisibility.Row) != 0 ? Visibility.Visible : Visibility.Collapsed;
            if (_rowsPanel != null)
                _rowsPanel.InvalidateMeasure();
            if (_rowsHeaderPanel != null)
                _rowsHeaderPanel.InvalidateMeasure();
            if (_columnsHeaderPanel != null)
                _columnsHeaderPanel.InvalidateMeasure();
            if (_groupingPresenter != null)
                _groupingPresenter.Update();
            // Loaded rows also rebuild their cells, because a change of widths or indent moves
            // every cell.
            foreach (var row in _rows.Where(r => r.Presenter != null))
                row.Presenter.InvalidateCells();
        }

        /// <summary>The width of the area before the columns where the rows of groups are indented.</summary>
        internal double LeadingWidth
        {
            get
            {
                // Without grouped columns there are no group rows to indent, so no leading area is
                // reserved.
                if (_groupedColumns.Count == 0)
                    return 0;
                // An absolute LeadingColumnWidth wins; otherwise one indent for each grouped
                // column, e.g. 2 grouped columns with IndentWidth 20 give 40.
                return LeadingColumnWidth.IsAbsolute ? LeadingColumnWidth.Value : _groupedColumns.Count * IndentWidth;
            }
        }

        /// <summary>The width of the frozen columns.</summary>
        internal double FrozenWidth { get; private set; }

        /// <summary>The rows laid out in view at the last layout, with their tops.</summary>
        internal List<KeyValuePair<DataGridRow, double>> LayoutRows = new List<KeyValuePair<DataGridRow, double>>();

        /// <summary>
        /// Gives the columns their widths for the width of the rows' area: fixed ones their width,
        /// Auto ones the widest content seen, star ones their share of the room left.
        /// </summary>
        internal void ComputeColumnWidths(double availableWidth)
        {
            var columns = DisplayedColumns;
            double fixedWidth = 0, stars = 0;
            // The first pass sums the star weights and sizes the other columns, so the second pass
            // knows the room left for the stars.
            foreach (var column in columns)
            {
                var width = GetWidthSetting(column);
                if (width.IsStar)
                    stars += width.Value;
                else
                {
                    // An Auto column gets the widest content seen, but at least 40 before the
                    // clamp.
                    column.ActualWidth = Clamp(column, width.IsAbsolute ? width.Value : Math.Max(column.AutoWidth, 40));
                    fixedWidth += column.ActualWidth;
                }
            }
            // For example, 500 available, 40 leading and 160 fixed leave 300; columns of 1* and 2*
            // then get 100 and 200. When the width is unconstrained, room is infinite and star
            // columns fall back to their MinWidth.
            double room = Math.Max(0, availableWidth - LeadingWidth - fixedWidth);
            double offset = 0, frozen = 0;
            for (int i = 0; i < columns.Count; i++)
            {
                var column = columns[i];
                var width = GetWidthSetting(column);
                if (width.IsStar)
                    column.ActualWidth = Clamp(column, double.IsInfinity(room) || stars == 0 ? column.MinWidth : room * width.Value / stars);
                // Offsets run in display order from 0. The frozen width is the right edge of the
                // last frozen column: with FrozenColumnCount 2 and widths 80 and 60 it is 140.
                column.HorizontalOffset = offset;
                offset += column.ActualWidth;
                if (i < FrozenColumnCount)
                    frozen = offset;
            }
            FrozenWidth = frozen;
            // With no limit on width, the view is as wide as all the content, so nothing scrolls
            // horizontally.
            double viewWidth = double.IsInfinity(availableWidth) ? offset + LeadingWidth : availableWidth;
            _viewport.Extent = new Size(offset + LeadingWidth, _viewport.Extent.Height);
            _viewport.Size = new Size(viewWidth, _viewport.Size.Height);
            // The current offset is passed again, so the viewport works it out against the new
            // extent and size.
            if (_viewport.HorizontalOffset > 0)
                _viewport.ScrollToHorizontalOffset(_viewport.HorizontalOffset);
            // -1 means no column is in view; the loop below sets the first and last displayed
            // indexes seen.
            _viewport.FirstVisibleColumn = _viewport.LastVisibleColumn = -1;
            foreach (var column in columns)
            {
                if (IsColumnInView(column))
                {
                    if (_viewport.FirstVisibleColumn < 0)
                        _viewport.FirstVisibleColumn = column.DisplayIndex;
                    _viewport.LastVisibleColumn = column.DisplayIndex;
                }
            }
            UpdateScrollBars();
        }

        private DataGridLength GetWidthSetting(DataGridColumn column)
        {
            // ReadLocalValue tells a width set on the column apart from its default; without one,
            // the grid's ColumnWidth applies.
            return column.ReadLocalValue(DataGridColumn.WidthProperty) != DependencyProperty.UnsetValue ? column.Width : ColumnWidth;
        }

        private double Clamp(DataGridColumn column, double width)
        {
            // The lower bound is the larger of the column's and the grid's minimum, the upper the
            // smaller of the two maximums. The minimum is applied last, so it wins when the bounds
            // cross: with min 50 and max 200, 30 gives 50 and 250 gives 200.
            return Math.Max(Math.Max(column.MinWidth, MinColumnWidth), Math.Min(width, Math.Min(column.MaxWidth, MaxColumnWidth)));
        }

        internal bool IsFrozen(DataGridColumn column)
        {
            // The frozen columns are the first FrozenColumnCount by display index.
            return column.DisplayIndex < FrozenColumnCount;
        }

        /// <summary>The left of a column in the rows' area (frozen columns do not scroll).</summary>
        internal double GetColumnLeft(DataGridColumn column)
        {
            // For example, leading 40, offset 300 and horizontal scroll 120 put a scrolling column
            // at 220; a frozen column ignores the scroll.
            return LeadingWidth + (IsFrozen(column) ? column.HorizontalOffset : column.HorizontalOffset - _viewport.HorizontalOffset);
        }

        internal bool IsColumnInView(DataGridColumn column)
        {
            if (column.Visibility != Visibility.Visible)
                return false;
            // Frozen visible columns always count as in view.
            if (IsFrozen(column))
                return true;
            double left = GetColumnLeft(column);
            // A scrolling column is in view when its right edge passes the frozen area and its
            // left edge is before the view's right edge; columns scrolled behind the frozen ones
            // are out.
            return left + column.ActualWidth > LeadingWidth + FrozenWidth && left < _viewport.Size.Width;
        }

        internal void UpdateScrollBars()
        {
            Update(_verticalScrollBar, VerticalScrollBarVisibility, _viewport.Extent.Height, _viewport.Size.Height, _viewport.VerticalOffset);
            Update(_horizontalScrollBar, HorizontalScrollBarVisibility, _viewport.Extent.Width, _viewport.Size.Width, _viewport.HorizontalOffset);
        }

        private static void Update(ScrollBar bar, ScrollBarVisibility visibility, double extent, double size, double offset)
        {
            // With an infinite size, the viewport size is not yet known and the bar is left alone.
            if (bar == null || double.IsInfinity(size))
                return;
            // For example, extent 1000 and size 400 give a maximum of 600, with a page of 400.
            double max = Math.Max(0, extent - size);
            bar.Maximum = max;
            bar.ViewportSize = size;
            bar.LargeChange = size;
            bar.SmallChange = 24;
            bar.Value = offset;
            // Auto shows the bar only when there is something to scroll.
            bar.Visibility = visibility == ScrollBarVisibility.Visible || (visibility == ScrollBarVisibility.Auto && max > 0) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnScrollBarScroll(object sender, ScrollEventArgs e)
        {
            // In deferred mode, dragging the thumb does not scroll; the viewport moves on the
            // other scroll events, such as the one raised when the drag ends.
            if (ScrollMode == DataGridScrollMode.Deferred && e.ScrollEventType == ScrollEventType.ThumbTrack)
                return;
            if (sender == _verticalScrollBar)
                _viewport.ScrollToVerticalOffset(e.NewValue);
            else
                _viewport.ScrollToHorizontalOffset(e.NewValue);
        }

        internal void OnViewportScrolled()
        {
            // An open filter popup is closed, because scrolling moves the header it hangs under.
            CloseFilter();
            InvalidateLayoutOfParts();
            UpdateScrollBars();
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (e.Handled)
                return;
            // Each wheel notch scrolls three steps, 72 pixels with the default step of 24.
            // Math.Sign uses only the direction of Delta: a positive delta (wheel away) lowers the
            // offset, scrolling up.
            double step = VerticalScrollStep.IsAbsolute ? VerticalScrollStep.Value : 24;
            _viewport.ScrollToVerticalOffset(_viewport.VerticalOffset - Math.Sign(e.Delta) * step * 3);
            e.Handled = true;
        }

        /// <summary>Scrolls a row into view.</summary>
        public void ScrollIntoView(DataGridRow row)
        {
            // When the row was not laid out, the default pair has a null key.
            var laid = LayoutRows.FirstOrDefault(p => p.Key == row);
            // A row already wholly in view leaves the scroll where it is.
            if (laid.Key != null && laid.Value >= 0 && laid.Value + row.ActualHeight <= _viewport.Size.Height)
                return;
            double top = 0;
            // The offset is the sum of the estimated heights of the visible rows above it,
            // skipping the frozen top rows, which do not scroll. A row not found sums every
            // visible row.
            foreach (var r in _rows.Skip(FrozenTopRowsCount).Where(r => r.IsVisible))
            {
                if (r == row)
                    break;
                top += _rowsPanel != null ? _rowsPanel.EstimateHeight(r) : 24;
            }
            _viewport.ScrollToVerticalOffset(top);
        }

        /// <summary>
        /// A column header was dragged and dropped: on the grouping panel it groups by the column,
        /// over the headers it moves the column there; a grouped column's header dragged out of the
        /// grouping panel ungroups it.
        /// </summary>
        internal void OnColumnHeaderDropped(DataGridColumn column, DataGridColumnHeaderPresenter header, MouseEventArgs e)
        {
            // A grouped column's header dropped over the column headers is passed to GroupBy with
            // no direction; dropped anywhere else, nothing happens.
            if (header.IsGroupingHeader)
            {
                if (_columnsHeaderPanel != null && IsOver(_columnsHeaderPanel, e))
                    GroupBy(column, DataGridSortDirection.None, true);
                return;
            }
            // Dropped on the grouping panel, the column is grouped ascending when both the grid
            // and the column allow it.
            if (_groupingPresenter != null && ShowGroupingPanel && IsOver(_groupingPresenter, e))
            {
                if (CanUserGroup && column.CanUserGroup)
                    GroupBy(column, DataGridSortDirection.Ascending, true);
                return;
            }
            if (_columnsHeaderPanel != null && CanUserReorderColumns && column.CanUserMove && IsOver(_columnsHeaderPanel, e))
            {
                double x = e.GetPosition(_columnsHeaderPanel).X;
                // The target is the column under the drop, found with the same left edges as the
                // layout, so scrolled and frozen columns are hit where they show.
                var target = DisplayedColumns.FirstOrDefault(c => IsColumnInView(c) && x >= GetColumnLeft(c) && x < GetColumnLeft(c) + c.ActualWidth);
                if (target != null && target != column)
                    column.DisplayIndex = target.DisplayIndex;
            }
        }

        private static bool IsOver(FrameworkElement element, MouseEventArgs e)
        {
            var p = e.GetPosition(element);
            // Left and top edges count as inside, right and bottom edges do not.
            return p.X >= 0 && p.Y >= 0 && p.X < element.ActualWidth && p.Y < element.ActualHeight;
        }

        #endregion

        #region recycling

        /// <summary>
        /// Row presenters, headers and cell contents are pooled by recycling key, so an element
        /// goes back only to a row or cell of the same kind. Cell presenters are all alike and
        /// share one stack.
        /// </summary>
        private readonly Dictionary<object, Stack<DataGridRowPresenter>> _rowPresenterPool = new Dictionary<object, Stack<DataGridRowPresenter>>();
        private readonly Dictionary<object, Stack<DataGridRowHeaderPresenter>> _rowHeaderPool = new Dictionary<object, Stack<DataGridRowHeaderPresenter>>();
        private readonly Dictionary<object, Stack<FrameworkElement>> _cellContentPool = new Dictionary<object, Stack<FrameworkElement>>();
        private readonly Stack<DataGridCellPresenter> _cellPresenterPool = new Stack<DataGridCellPresenter>();

        private static T Pop<T>(Dictionary<object, Stack<T>> pool, object key)
        {
            Stack<T> stack;
            // A null key or an empty stack gives default(T), so the caller builds a new element.
            return key != null && pool.TryGetValue(key, out stack) && stack.Count > 0 ? stack.Pop() : default(T);
        }

        private static void Push<T>(Dictionary<object, Stack<T>> pool, object key, T item)
        {
            // An element without a key is not kept.
            if (key == null)
                return;
            Stack<T> stack;
            if (!pool.TryGetValue(key, out stack))
                pool[key] = stack = new Stack<T>();
            stack.Push(item);
        }

        /// <summary>Gives a row in view a presenter (a kept one of its kind, else a new one).</summary>
        internal DataGridRowPresenter LoadRowPresenter(DataGridRow row)
        {
            // A row that already has a presenter keeps it, so calling this again is harmless.
            if (row.Presenter != null)
                return row.Presenter;
            var key = row.GetRowPresenterRecyclingKey();
            // A reused presenter takes the new key, grid and row binding before Load, just like a
            // new one.
            var presenter = Pop(_rowPresenterPool, key) ?? row.CreateRowPresenter();
            presenter.RecyclingKey = key;
            presenter.DataGrid = this;
            row.Presenter = presenter;
            row.BindRowPresenter(presenter);
            presenter.Load();
            return presenter;
        }

        /// <summary>Takes the presenter from a row that left the view and keeps it for reuse.</summary>
        internal void UnloadRowPresenter(DataGridRow row)
        {
            var presenter = row.Presenter;
            if (presenter == null)
                return;
            // The cells go back to their pools first, then the presenter is unbound and kept under
            // the key it was loaded with.
            presenter.ClearCells();
            presenter.Unload();
            row.UnbindRowPresenter(presenter);
            row.Presenter = null;
            Push(_rowPresenterPool, presenter.RecyclingKey, presenter);
        }

        internal DataGridRowHeaderPresenter LoadRowHeaderPresenter(DataGridRow row)
        {
            if (row.HeaderPresenter != null)
                return row.HeaderPresenter;
            var key = row.GetRowHeaderPresenterRecyclingKey();
            var presenter = Pop(_rowHeaderPool, key) ?? row.CreateRowHeaderPresenter();
            presenter.RecyclingKey = key;
            presenter.Row = row;
            row.HeaderPresenter = presenter;
            return presenter;
        }

        internal void UnloadRowHeaderPresenter(DataGridRow row)
        {
            var presenter = row.HeaderPresenter;
            if (presenter == null)
                return;
            presenter.Row = null;
            row.HeaderPresenter = null;
            Push(_rowHeaderPool, presenter.RecyclingKey, presenter);
        }

        /// <summary>
        /// The presenters are taken out of their panels before they are pooled, because the unload
        /// methods do not touch the panels.
        /// </summary>
        private void ReleaseRowPresenters(DataGridRow row)
        {
            if (row.Presenter != null && _rowsPanel != null)
                _rowsPanel.Children.Remove(row.Presenter);
            UnloadRowPresenter(row);
            if (row.HeaderPresenter != null && _rowsHeaderPanel != null)
                _rowsHeaderPanel.Children.Remove(row.HeaderPresenter);
            UnloadRowHeaderPresenter(row);
        }

        /// <summary>Makes the presenter of a cell in view with the row's content for the column.</summary>
        internal DataGridCellPresenter LoadCellPresenter(DataGridRow row, DataGridColumn column)
        {
            // A reused presenter may still hold the style of its last column, so the style is
            // either set or cleared.
            var presenter = _cellPresenterPool.Count > 0 ? _cellPresenterPool.Pop() : new DataGridCellPresenter();
            presenter.DataGrid = this;
            presenter.Cell = new DataGridCell(row, column);
            var style = row.GetCellPresenterStyle(column);
            if (style != null)
                presenter.Style = style;
            else
                presenter.ClearValue(StyleProperty);
            var key = row.GetCellContentRecyclingKey(column);
            // The content is pooled by a key from the row and column, so only content of the same
            // kind is reused, and it is bound to the new row.
            var content = Pop(_cellContentPool, key) ?? row.CreateCellContent(column);
            presenter.ContentRecyclingKey = key;
            row.BindCellContent(content, column);
            presenter.Content = content;
            presenter.UpdateState();
            // LoadedCellPresenter is raised once the content is bound and the state set, so
            // handlers see the finished cell.
            if (LoadedCellPresenter != null)
                LoadedCellPresenter(this, new DataGridCellEventArgs(presenter.Cell));
            return presenter;
        }

        internal void UnloadCellPresenter(DataGridCellPresenter presenter)
        {
            var cell = presenter.Cell;
            if (cell == null)
                return;
            // An edit on a cell leaving the view is cancelled, not committed.
            if (_editingCell != null && _editingCell.Equals(cell))
                EndEdit(false);
            if (UnloadedCellPresenter != null)
                UnloadedCellPresenter(this, new DataGridCellEventArgs(cell));
            // The content is unbound and pooled apart from the presenter, which goes to its own
            // stack with its cell cleared.
            var content = presenter.Content as FrameworkElement;
            presenter.Content = null;
            if (content != null)
            {
                cell.Row.UnbindCellContent(content, cell.Column);
                Push(_cellContentPool, presenter.ContentRecyclingKey, content);
            }
            presenter.Cell = null;
            _cellPresenterPool.Push(presenter);
        }

        /// <summary>Shows a column again in the loaded rows and header.</summary>
        internal void RefreshColumn(DataGridColumn column, bool cellPresenters, bool headerPresenter, bool cellContent)
        {
            foreach (var row in _rows.Where(r => r.Presenter != null))
            {
                // With cellPresenters, the column's cells are removed so the next layout rebuilds
                // them; otherwise cellContent only rebinds them. Both flags true means removal
                // only.
                if (cellPresenters)
                    row.Presenter.RemoveCell(column);
                else if (cellContent)
                    row.Presenter.RebindCells(column);
            }
            if (headerPresenter && _columnsHeaderPanel != null)
                _columnsHeaderPanel.Refresh(column);
            InvalidateLayoutOfParts();
        }

        #endregion

        #region selection

        public DataGridCell CurrentCell
        {
            get { return _currentCell; }
            set
            {
                // Setting the current cell moves neither the selection nor the anchor; it only
                // refreshes the loaded rows' states.
                _currentCell = value;
                UpdatePresenterStates();
            }
        }

        public DataGridRow CurrentRow
        {
            get { return _currentCell != null ? _currentCell.Row : null; }
        }

        public DataGridColumn CurrentColumn
        {
            get { return _currentCell != null ? _currentCell.Column : null; }
        }

        /// <summary>
        /// Selects after a click on a cell, as the selection mode says: with Ctrl the cell, row or
        /// column is added or taken away, with Shift the range from the last one clicked is selected.
        /// </summary>
        internal void Select(DataGridCell cell, bool control, bool shift)
        {
            var mode = SelectionMode;
            var before = _selection.SelectedRows.ToList();
            bool multi = mode == DataGridSelectionMode.MultiRow || mode == DataGridSelectionMode.MultiColumn || mode == DataGridSelectionMode.MultiRange;
            // Shift makes a range only when there is an anchor and the mode allows more than one
            // item; in the single modes, Shift acts like a plain click.
            bool range = shift && _anchorCell != null && mode != DataGridSelectionMode.SingleCell && mode != DataGridSelectionMode.SingleRow && mode != DataGridSelectionMode.SingleColumn;
            if (mode != DataGridSelectionMode.None && cell.Row.IsSelectable && cell.Column.IsSelectable)
            {
                // A plain click clears and then toggles, leaving only the clicked item. Ctrl in a
                // multi mode keeps the rest, so the toggle adds or removes one. A Shift range
                // clears first, except Ctrl+Shift in MultiRange, which adds the range to the
                // selection.
                if (!(control && multi) || range)
                {
                    if (!(range && control && mode == DataGridSelectionMode.MultiRange))
                        _selection.Clear();
                }
                if (range)
                    SelectRange(_anchorCell, cell);
                else if (_selection.IsRowMode)
                {
                    // In row modes only item rows toggle; group and new rows are never selected
                    // this way.
                    if (cell.Row.Type == DataGridRowType.Item)
                        _selection.Toggle(cell.Row);
                }
                else if (_selection.IsColumnMode)
                    _selection.Toggle(cell.Column);
                else
                    _selection.Toggle(cell);
            }
            if (!range)
                _anchorCell = cell;
            // The field is set directly; OnSelectionChanged refreshes the states below.
            _currentCell = cell;
            var after = _selection.SelectedRows.ToList();
            // The rows compared before and after give the added and removed lists for
            // SelectionChanged.
            OnSelectionChanged(after.Except(before).ToList(), before.Except(after).ToList());
            if (cell.Column.EditOnSelection)
                BeginEdit(cell);
        }

        private void SelectRange(DataGridCell from, DataGridCell to)
        {
            // For example, anchor at row 5, display column 3 and a click at row 2, column 1 cover
            // rows 2 to 5 and columns 1 to 3; in cell mode that adds 4 × 3 = 12 cells.
            int r0 = Math.Min(from.Row.Index, to.Row.Index), r1 = Math.Max(from.Row.Index, to.Row.Index);
            int c0 = Math.Min(from.Column.DisplayIndex, to.Column.DisplayIndex), c1 = Math.Max(from.Column.DisplayIndex, to.Column.DisplayIndex);
            var rows = _rows.Where(r => r.Index >= r0 && r.Index <= r1 && r.Type == DataGridRowType.Item && r.IsSelectable).ToList();
            var columns = DisplayedColumns.Where(c => c.DisplayIndex >= c0 && c.DisplayIndex <= c1 && c.IsSelectable).ToList();
            if (_selection.IsRowMode)
                rows.ForEach(_selection.Add);
            else if (_selection.IsColumnMode)
                columns.ForEach(_selection.Add);
            else
            {
                foreach (var row in rows)
                    foreach (var column in columns)
                        _selection.Add(new DataGridCell(row, column));
            }
        }

        /// <summary>Selects a row (as a click on its header does).</summary>
        internal void SelectRow(DataGridRow row, bool control, bool shift)
        {
            // Without any displayed column no cell can be made, so nothing is selected.
            var column = DisplayedColumns.FirstOrDefault();
            if (column == null)
                return;
            // Row and column modes go through Select; the cell modes below select every selectable
            // cell of the row.
            if (_selection.IsRowMode || _selection.IsColumnMode)
            {
                Select(new DataGridCell(row, column), control, shift);
                return;
            }
            var before = _selection.SelectedRows.ToList();
            // Without Ctrl the row replaces the selection; with Ctrl it is added.
            if (!control)
                _selection.Clear();
            foreach (var c in DisplayedColumns.Where(c => c.IsSelectable))
                _selection.Add(new DataGridCell(row, c));
            _currentCell = new DataGridCell(row, column);
            var after = _selection.SelectedRows.ToList();
            OnSelectionChanged(after.Except(before).ToList(), before.Except(after).ToList());
        }

        private void ClearSelection()
        {
            var before = _selection.SelectedRows.ToList();
            _selection.Clear();
            OnSelectionChanged(new DataGridRow[0], before);
        }

        private void OnSelectionChanged(IList<DataGridRow> added, IList<DataGridRow> removed)
        {
            UpdatePresenterStates();
            _syncingSelection = true;
            // SelectedItem and SelectedIndex follow the selected item row with the lowest index,
            // or become null and -1.
            var first = _selection.SelectedRows.Where(r => r.Type == DataGridRowType.Item).OrderBy(r => r.Index).FirstOrDefault();
            SelectedItem = first != null ? first.DataItem : null;
            SelectedIndex = first != null ? first.Index : -1;
            _syncingSelection = false;
            // When details show only for selected rows, the row heights change, so the layout is
            // redone.
            if (RowDetailsVisibilityMode == DataGridRowDetailsVisibilityMode.VisibleWhenSelected)
                InvalidateLayoutOfParts();
            // The event is raised only when the selected rows differ.
            if ((added.Count > 0 || removed.Count > 0) && SelectionChanged != null)
                SelectionChanged(this, new DataGridSelectionChangedEventArgs(added, removed));
        }

        private void OnSelectedIndexChanged()
        {
            if (_syncingSelection)
                return;
            int index = SelectedIndex;
            // An index outside the rows clears the selection.
            var row = index >= 0 && index < _rows.Count ? _rows[index] : null;
            SelectOnly(row);
        }

        private void OnSelectedItemChanged()
        {
            if (!_syncingSelection)
                SelectOnly(GetRowFromItem(SelectedItem));
        }

        private void SelectOnly(DataGridRow row)
        {
            // Selecting from outside acts as a plain click on the row's first displayed column.
            var column = DisplayedColumns.FirstOrDefault();
            if (row == null || column == null)
                ClearSelection();
            else
                Select(new DataGridCell(row, column), false, false);
        }

        private void UpdatePresenterStates()
        {
            foreach (var row in _rows.Where(r => r.Presenter != null))
                row.Presenter.UpdateState();
        }

        #endregion

        #region editing

        /// <summary>Starts editing a cell; false when the grid, row or column does not allow it.</summary>
        public bool BeginEdit(DataGridCell cell)
        {
            // A pending edit is committed first; when it cannot be, the new edit does not start.
            if (_editingCell != null && !EndEdit(true))
                return false;
            var row = cell.Row;
            if (!IsEditingRowsAllowed || !row.IsEditable || cell.Column.IsReadOnly || (row.Type != DataGridRowType.Item && row.Type != DataGridRowType.New))
                return false;
            // Item rows are put into edit on the view unless their item is already its current
            // edit item.
            var editable = _view as IEditableCollectionView;
            if (row.Type == DataGridRowType.New)
            {
                if (!IsAddingNewRowsAllowed)
                    return false;
                // The new row gets its item from AddNew on its first edit, then is refreshed to
                // show it.
                if (row.DataItem == null)
                {
                    row.DataItem = editable.AddNew();
                    row.Refresh(true, false, true);
                }
            }
            else if (editable != null && editable.CurrentEditItem != row.DataItem)
                editable.EditItem(row.DataItem);
            ScrollIntoView(row);
            // The row is scrolled in and laid out first, so its presenter and the cell's presenter
            // exist before they are looked up.
            UpdateLayout();
            var presenter = row.Presenter != null ? row.Presenter[cell.Column] : null;
            var element = cell.Column.CreateCellEditingContent(row);
            if (presenter == null || element == null)
                return false;
            _editingCell = cell;
            _currentCell = cell;
            presenter.BeginEdit(element);
            return true;
        }

        /// <summary>
        /// Ends the edit of the current cell: with commit the value goes to the item and the row's
        /// edit is committed (CommittingRowEdit may cancel it; CommittedRowEdit follows); false when
        /// the item refused the value.
        /// </summary>
        public bool EndEdit(bool commit)
        {
            var cell = _editingCell;
            if (cell == null)
                return true;
            var presenter = cell.Presenter;
            var element = presenter != null ? presenter.EditingElement : null;
            // The column may refuse the value; then the edit stays open and false is returned.
            if (element != null && !cell.Column.EndEdit(element, commit))
                return false;
            if (commit)
            {
                var args = new DataGridEditingRowEventArgs(cell.Row);
                if (CommittingRowEdit != null)
                    CommittingRowEdit(this, args);
                // A CommittingRowEdit handler that cancels turns the commit into a cancel.
                commit = !args.Cancel;
            }
            // The editing cell is cleared before the presenter leaves edit.
            _editingCell = null;
            if (presenter != null)
                presenter.EndEdit();
            var editable = _view as IEditableCollectionView;
            if (editable != null)
            {
                if (cell.Row.Type == DataGridRowType.New)
                {
                    if (commit)
                        editable.CommitNew();
                    else
                        editable.CancelNew();
                    // After the commit or cancel, the new row is emptied and refreshed, ready for
                    // the next item.
                    cell.Row.DataItem = null;
                    cell.Row.Refresh(true, false, true);
                }
                else if (editable.IsEditingItem)
                {
                    // Cancel is called only when the view can cancel.
                    if (commit)
                        editable.CommitEdit();
                    else if (editable.CanCancelEdit)
                        editable.CancelEdit();
                }
            }
            if (commit && CommittedRowEdit != null)
                CommittedRowEdit(this, new DataGridRowEventArgs(cell.Row));
            // Focus goes back to the grid from the editor.
            Focus();
            return true;
        }

        /// <summary>Removes the items of the selected rows from the items source.</summary>
        public void RemoveSelectedRows()
        {
            var editable = _view as IEditableCollectionView;
            // Nothing is removed unless removing rows is allowed; each selected item is then
            // removed through the editable view.
            if (!IsRemovingRowsAllowed)
                return;
            foreach (var item in SelectedItems)
                editable.Remove(item);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Keys that the base or an editor already handled are left alone.
            if (e.Handled)
                return;
            var cell = _currentCell;
            switch (e.Key)
            {
                case Key.F2:
                    // F2 counts as handled only when editing starts.
                    e.Handled = cell != null && BeginEdit(cell);
                    break;
                case Key.Escape:
                    e.Handled = _editingCell != null && EndEdit(false);
                    break;
                case Key.Enter:
                    // Enter commits an edit, or else moves down a row.
                    if (_editingCell != null)
                        e.Handled = EndEdit(true);
                    else
                        e.Handled = MoveCurrent(1, 0);
                    break;
                case Key.Delete:
                    // Delete removes rows only outside an edit, so the editor keeps the key.
                    if (_editingCell == null)
                    {
                        RemoveSelectedRows();
                        e.Handled = true;
                    }
                    break;
                case Key.Up:
                    e.Handled = _editingCell == null && MoveCurrent(-1, 0);
                    break;
                case Key.Down:
                    e.Handled = _editingCell == null && MoveCurrent(1, 0);
                    break;
                case Key.Left:
                    e.Handled = _editingCell == null && MoveCurrent(0, -1);
                    break;
                case Key.Right:
                    e.Handled = _editingCell == null && MoveCurrent(0, 1);
                    break;
                case Key.Tab:
                    // Tab commits any edit first, then moves right (left with Shift); it is
                    // handled only if the move happens.
                    e.Handled = (_editingCell == null || EndEdit(true)) && MoveCurrent(0, (Keyboard.Modifiers & ModifierKeys.Shift) != 0 ? -1 : 1);
                    break;
            }
        }

        /// <summary>Moves the current cell by rows and columns (over the rows in view), selecting it.</summary>
        private bool MoveCurrent(int rows, int columns)
        {
            var visibleRows = _rows.Where(r => r.IsVisible).ToList();
            var displayed = DisplayedColumns;
            if (visibleRows.Count == 0 || displayed.Count == 0)
                return false;
            int r = _currentCell != null ? visibleRows.IndexOf(_currentCell.Row) : 0;
            int c = _currentCell != null ? displayed.IndexOf(_currentCell.Column) : 0;
            // A current row or column that is no longer shown gives -1, which Math.Max turns into
            // 0. Moves stop at the edges: from the last of 5 rows, +1 stays at index 4.
            r = Math.Max(0, Math.Min(visibleRows.Count - 1, Math.Max(r, 0) + rows));
            c = Math.Max(0, Math.Min(displayed.Count - 1, Math.Max(c, 0) + columns));
            var cell = new DataGridCell(visibleRows[r], displayed[c]);
            // Holding Shift while moving extends a range from the anchor.
            Select(cell, false, (Keyboard.Modifiers & ModifierKeys.Shift) != 0);
            ScrollIntoView(cell.Row);
            return true;
        }

        #endregion

        #region filter drop-down

        /// <summary>
        /// Opens a column's filter under its header: the first time, the column's kind of filter is
        /// made and FilterLoading may replace it; the filter shows the column's state, then
        /// FilterOpened is raised.
        /// </summary>
        public void ShowFilter(DataGridColumn column, FrameworkElement placementTarget)
        {
            // The filter is made once for a column and kept, so later openings reuse it.
            if (column.Filter == null)
            {
                var args = new DataGridColumnEditableValueEventArgs<IDataGridFilter>(column, column.CreateFilter());
                if (FilterLoading != null)
                    FilterLoading(this, args);
                // A FilterLoading handler may replace args.Value, and the column keeps whatever is
                // left there.
                column.Filter = args.Value;
            }
            var filter = column.Filter;
            var element = filter as UIElement;
            // A filter that is not a UIElement cannot be shown in the popup.
            if (element == null)
                return;
            // The filter is loaded from the column's state each time it opens, so it shows the
            // filter in force.
            filter.Load(column.FilterState);
            if (_filterPopup == null)
                _filterPopup = new Popup { StaysOpen = false, Placement = PlacementMode.Bottom, AllowsTransparency = true };
            _filterPopup.Child = element;
            _filterPopup.PlacementTarget = placementTarget ?? this;
            _filterPopup.IsOpen = true;
            if (FilterOpened != null)
                FilterOpened(this, new DataGridColumnValueEventArgs<IDataGridFilter>(column, filter));
        }

        internal void CloseFilter()
        {
            if (_filterPopup != null && _filterPopup.IsOpen)
            {
                _filterPopup.IsOpen = false;
                // The child is cleared, so the filter element is free to be hosted again the next
                // time the popup opens.
                _filterPopup.Child = null;
            }
        }

        #endregion
    }
}
