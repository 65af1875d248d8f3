/*
 * Lays out the grid's parts. The rows panel measures the frozen top rows, the scrolled rows picked
 * from the vertical offset, and the frozen bottom rows, and records each row with its y in the
 * grid's LayoutRows. The row header panel and both ArrangeOverride methods read that list, so the
 * rows panel's measure has to run first; it invalidates the header panel for that reason. The
 * column header panel and the cells panel place their presenters at the columns' left edges. Where
 * a scrolled column starts under the frozen columns, both clip away the part that lies left of the
 * frozen edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FennoRa.DataGrid
{
    /// <summary>
    /// The rows' area: it gives the rows in view their presenters (kept ones of their kind, when
    /// there are), lays them out from the vertical offset, and hands the presenters of the rows that
    /// left the view back to the grid. Frozen top and bottom rows stay in place.
    /// </summary>
    public class DataGridRowsPanel : Panel
    {
        /// <summary>
        /// Height used for a row that has not been measured yet and has no absolute height setting;
        /// it feeds the scroll extent and the search for the first scrolled row in view.
        /// </summary>
        private const double EstimatedRowHeight = 24;

        public DataGridRowsPanel()
        {
            // Rows placed partly above the top (negative y) or past the bottom are cut off at the
            // panel's edges.
            ClipToBounds = true;
            // A panel with a null background is not hit-testable in its empty areas; a transparent
            // brush makes the whole panel receive mouse input.
            Background = Brushes.Transparent;
        }

        public C1DataGrid DataGrid
        {
            // Null when the panel is not in a grid's template; MeasureOverride and ArrangeOverride
            // then do nothing.
            get { return TemplatedParent as C1DataGrid; }
        }

        /// <summary>
        /// Prefers the height the row got when last measured, then an absolute height setting, then
        /// the 24-pixel estimate. Example: an unmeasured row with an auto height gives 24; the same
        /// row after a measure to 40 gives 40.
        /// </summary>
        internal double EstimateHeight(DataGridRow row)
        {
            if (row.ActualHeight > 0)
                return row.ActualHeight;
            var setting = row.ActualHeightSetting;
            return setting.IsAbsolute ? setting.Value : EstimatedRowHeight;
        }

        /// <summary>
        /// Loads the row's presenter through the grid, measures it, clamps the result and stores it
        /// on the row. Example: auto height, desired 60, details 30, MinRowHeight 20, MaxRowHeight
        /// 100 gives ActualHeight 60 and 30 without details; with MaxRowHeight 40 it gives 40 and
        /// 10.
        /// </summary>
        private double MeasureRow(C1DataGrid grid, DataGridRow row, double width)
        {
            var presenter = grid.LoadRowPresenter(row);
            // An element that already has this panel as its parent cannot be added a second time,
            // so only a new presenter is added.
            if (presenter.Parent != this)
                Children.Add(presenter);
            var setting = row.ActualHeightSetting;
            // An absolute height is passed as the measure height; otherwise the presenter may take
            // any height it asks for.
            presenter.Measure(new Size(width, setting.IsAbsolute ? setting.Value : double.PositiveInfinity));
            double height = setting.IsAbsolute ? setting.Value : presenter.DesiredSize.Height;
            // The grid's row limits also apply to absolute heights.
            height = Math.Max(grid.MinRowHeight, Math.Min(grid.MaxRowHeight, height));
            row.ActualHeight = height;
            row.ActualHeightWithoutDetails = height - presenter.DetailsHeight;
            return height;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var grid = DataGrid;
            if (grid == null)
                return new Size();
            // Column widths are computed for this width before any row is measured, since the
            // cells are measured against them.
            grid.ComputeColumnWidths(availableSize.Width);
            // With no width limit, the grid's horizontal extent is used as the row width.
            double width = double.IsInfinity(availableSize.Width) ? grid.Viewport.Extent.Width : availableSize.Width;
            var visible = grid.Rows.Where(r => r.IsVisible).ToList();
            // Frozen counts are clamped to the rows there are. Example: 5 visible rows,
            // FrozenTopRowsCount 3, FrozenBottomRowsCount 4 gives 3 top and min(4, 2) = 2 bottom
            // rows, and no scrolled rows. Negative counts become 0.
            int topCount = Math.Min(Math.Max(0, grid.FrozenTopRowsCount), visible.Count);
            int bottomCount = Math.Min(Math.Max(0, grid.FrozenBottomRowsCount), visible.Count - topCount);
            var scrolled = visible.GetRange(topCount, visible.Count - topCount - bottomCount);
            // The extent first uses estimates, because most scrolled rows are not measured in this
            // pass.
            double extent = scrolled.Sum(r => EstimateHeight(r));
            // With no height limit, the panel asks for the estimated height of all visible rows.
            double height = double.IsInfinity(availableSize.Height) ? visible.Sum(r => EstimateHeight(r)) : availableSize.Height;

            var layout = new List<KeyValuePair<DataGridRow, double>>();
            double y = 0;
            foreach (var row in visible.Take(topCount))
            {
                layout.Add(new KeyValuePair<DataGridRow, double>(row, y));
                y += MeasureRow(grid, row, width);
            }
            double topHeight = y;
            var bottom = visible.Skip(topCount + scrolled.Count).ToList();
            // Bottom rows are measured before the scrolled rows, because their total height
            // decides how much space the scrolled rows get.
            var bottomHeights = bottom.Select(r => MeasureRow(grid, r, width)).ToList();
            double bottomHeight = bottomHeights.Sum();
            double scrollHeight = Math.Max(0, height - topHeight - bottomHeight);

            grid.Viewport.Size = new Size(width, scrollHeight);
            grid.Viewport.Extent = new Size(grid.Viewport.Extent.Width, extent);
            // The offset is kept within 0 and extent minus view height; when the rows are shorter
            // than the view, the upper bound is negative and the offset becomes 0.
            double offset = Math.Max(0, Math.Min(grid.Viewport.VerticalOffset, extent - scrollHeight));
            int i = 0;
            double acc = 0;
            // Skips whole scrolled rows that end at or above the offset. Example: rows of 24 and
            // an offset of 50 skip two rows (acc 48), and the third starts at topHeight - 2, 2
            // pixels above the scroll area.
            while (i < scrolled.Count && acc + EstimateHeight(scrolled[i]) <= offset)
                acc += EstimateHeight(scrolled[i++]);
            y = topHeight + acc - offset;
            // A row is added while its top lies above the end of the scroll area, so the last one
            // can reach past it.
            while (i < scrolled.Count && y < topHeight + scrollHeight)
            {
                var row = scrolled[i++];
                layout.Add(new KeyValuePair<DataGridRow, double>(row, y));
                y += MeasureRow(grid, row, width);
            }
            // Bottom rows are stacked up from the panel's bottom edge using the heights measured
            // before.
            y = height - bottomHeight;
            for (int b = 0; b < bottom.Count; b++)
            {
                layout.Add(new KeyValuePair<DataGridRow, double>(bottom[b], y));
                y += bottomHeights[b];
            }
            // measured heights replace the estimates of the extent
            grid.Viewport.Extent = new Size(grid.Viewport.Extent.Width, scrolled.Sum(r => EstimateHeight(r)));

            // Presenters whose row is not laid out this time are removed and given back to the
            // grid; the list is copied first because Children changes inside the loop.
            var shown = new HashSet<DataGridRow>(layout.Select(p => p.Key));
            foreach (var presenter in Children.OfType<DataGridRowPresenter>().Where(p => p.Row == null || !shown.Contains(p.Row)).ToList())
            {
                Children.Remove(presenter);
                if (presenter.Row != null)
                    grid.UnloadRowPresenter(presenter.Row);
            }
            // ArrangeOverride and the row header panel place their elements from this list.
            grid.LayoutRows = layout;
            // A row counts as in view when any part of it lies between 0 and the panel height; a
            // row at y = -2 with height 24 counts. Frozen rows are included.
            var indexes = layout.Where(p => p.Value + p.Key.ActualHeight > 0 && p.Value < height).Select(p => p.Key.Index).ToList();
            grid.Viewport.FirstVisibleRow = indexes.Count > 0 ? indexes.Min() : -1;
            grid.Viewport.LastVisibleRow = indexes.Count > 0 ? indexes.Max() : -1;
            grid.UpdateScrollBars();
            if (grid._rowsHeaderPanel != null)
                grid._rowsHeaderPanel.InvalidateMeasure();
            // With a finite height, the panel asks for no height and takes what it is given; its
            // width is limited to the columns' extent.
            return new Size(double.IsInfinity(availableSize.Width) ? width : Math.Min(width, grid.Viewport.Extent.Width), double.IsInfinity(availableSize.Height) ? height : 0);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var grid = DataGrid;
            if (grid != null)
            {
                // Each laid-out row gets the full width at its recorded y and its measured height;
                // rows with no presenter are skipped.
                foreach (var pair in grid.LayoutRows)
                {
                    if (pair.Key.Presenter != null)
                        pair.Key.Presenter.Arrange(new Rect(0, pair.Value, finalSize.Width, pair.Key.ActualHeight));
                }
            }
            return finalSize;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // the grid scrolls (its own handler)
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // When the factory gives no peer for this type, the base implementation's peer is
            // used.
            return AutomationPeerFactory.CreateAutomationPeer(this, typeof(DataGridRowsPanel)) ?? base.OnCreateAutomationPeer();
        }
    }

    /// <summary>The row headers of the rows in view, beside them.</summary>
    public class DataGridRowsHeaderPanel : Panel
    {
        public DataGridRowsHeaderPanel()
        {
            ClipToBounds = true;
        }

        public C1DataGrid DataGrid
        {
            get { return TemplatedParent as C1DataGrid; }
        }

        /// <summary>
        /// Drops header presenters of rows that are no longer laid out, then loads one for each
        /// laid-out row and sizes it to the row header width and the row's height. It reads the
        /// LayoutRows the rows panel wrote in its own measure.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            var grid = DataGrid;
            if (grid == null)
                return new Size();
            var shown = new HashSet<DataGridRow>(grid.LayoutRows.Select(p => p.Key));
            // The list is copied because Children is changed inside the loop.
            foreach (var presenter in Children.OfType<DataGridRowHeaderPresenter>().Where(p => p.Row == null || !shown.Contains(p.Row)).ToList())
            {
                Children.Remove(presenter);
                if (presenter.Row != null)
                    grid.UnloadRowHeaderPresenter(presenter.Row);
            }
            foreach (var pair in grid.LayoutRows)
            {
                var presenter = grid.LoadRowHeaderPresenter(pair.Key);
                if (presenter.Parent != this)
                    Children.Add(presenter);
                // State is refreshed before measuring, because a presenter may be reused from
                // another row.
                presenter.UpdateState();
                presenter.Measure(new Size(grid.RowHeaderWidth, pair.Key.ActualHeight));
            }
            return new Size(grid.RowHeaderWidth, 0);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var grid = DataGrid;
            if (grid != null)
            {
                // Headers are arranged at the same y and height as their rows.
                foreach (var pair in grid.LayoutRows)
                {
                    if (pair.Key.HeaderPresenter != null)
                        pair.Key.HeaderPresenter.Arrange(new Rect(0, pair.Value, finalSize.Width, pair.Key.ActualHeight));
                }
            }
            return finalSize;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return AutomationPeerFactory.CreateAutomationPeer(this, typeof(DataGridRowsHeaderPanel)) ?? base.OnCreateAutomationPeer();
        }
    }

    /// <summary>The headers of the columns in view, over their cells.</summary>
    public class DataGridColumnsHeaderPanel : Panel
    {
        /// <summary>
        /// One header presenter for each column in view, kept across measures; a presenter leaves
        /// here once its column leaves the view.
        /// </summary>
        private readonly Dictionary<DataGridColumn, DataGridColumnHeaderPresenter> _headers = new Dictionary<DataGridColumn, DataGridColumnHeaderPresenter>();

        public DataGridColumnsHeaderPanel()
        {
            ClipToBounds = true;
        }

        public C1DataGrid DataGrid
        {
            get { return TemplatedParent as C1DataGrid; }
        }

        /// <summary>
        /// Refreshes a column's header only if it is in view; otherwise it does nothing.
        /// </summary>
        internal void Refresh(DataGridColumn column)
        {
            DataGridColumnHeaderPresenter header;
            if (_headers.TryGetValue(column, out header))
                header.Update();
        }

        internal DataGridColumnHeaderPresenter GetHeader(DataGridColumn column)
        {
            DataGridColumnHeaderPresenter header;
            return _headers.TryGetValue(column, out header) ? header : null;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var grid = DataGrid;
            if (grid == null)
                return new Size();
            // Column widths are computed for this width before the headers are chosen and
            // measured.
            grid.ComputeColumnWidths(availableSize.Width);
            // Headers of columns that left the view or belong to another grid are removed; with
            // Column set to null, their Update does nothing further.
            foreach (var pair in _headers.Where(p => p.Key.DataGrid != grid || !grid.IsColumnInView(p.Key)).ToList())
            {
                Children.Remove(pair.Value);
                pair.Value.Column = null;
                _headers.Remove(pair.Key);
            }
            // A NaN ColumnHeaderHeight means auto: headers are measured with no height limit and
            // the tallest one sets the row height.
            double fixedHeight = grid.ColumnHeaderHeight;
            double height = 0;
            bool grew = false;
            foreach (var column in grid.DisplayedColumns.Where(grid.IsColumnInView))
            {
                DataGridColumnHeaderPresenter header;
                if (!_headers.TryGetValue(column, out header))
                {
                    // DataGrid is assigned before Column, because the Column setter calls Update,
                    // which needs the grid.
                    header = new DataGridColumnHeaderPresenter { DataGrid = grid };
                    header.Column = column;
                    _headers[column] = header;
                    Children.Add(header);
                }
                header.Update();
                header.Measure(new Size(double.PositiveInfinity, double.IsNaN(fixedHeight) ? double.PositiveInfinity : fixedHeight));
                // A column's AutoWidth only grows. Example: AutoWidth 50 and a header that wants
                // 72 gives AutoWidth 72, and the widths are computed again once, after the loop.
                if (header.DesiredSize.Width > column.AutoWidth)
                {
                    column.AutoWidth = header.DesiredSize.Width;
                    grew = true;
                }
                height = Math.Max(height, header.DesiredSize.Height);
            }
            if (grew)
                grid.ComputeColumnWidths(availableSize.Width);
            // The panel asks for no width; its width comes from the layout around it.
            return new Size(0, double.IsNaN(fixedHeight) ? height : fixedHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var grid = DataGrid;
            if (grid != null)
            {
                // X where the scrolled columns begin, after the leading area and the frozen
                // columns.
                double frozenEdge = grid.LeadingWidth + grid.FrozenWidth;
                foreach (var pair in _headers)
                {
                    double left = grid.GetColumnLeft(pair.Key);
                    pair.Value.Arrange(new Rect(left, 0, pair.Key.ActualWidth, finalSize.Height));
                    // Frozen headers are drawn above scrolled ones that pass under them.
                    Panel.SetZIndex(pair.Value, grid.IsFrozen(pair.Key) ? 1 : 0);
                    // Cuts off the part of a scrolled header left of the frozen edge. Example:
                    // edge 100, header at 80 with width 60 keeps a 40-pixel clip starting 20
                    // pixels in; a header at 20 with width 60 gets a clip of width max(0, 60 - 80)
                    // = 0.
                    pair.Value.Clip = !grid.IsFrozen(pair.Key) && left < frozenEdge ? new RectangleGeometry(new Rect(frozenEdge - left, 0, Math.Max(0, pair.Key.ActualWidth - (frozenEdge - left)), finalSize.Height)) : null;
                }
            }
            return finalSize;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return AutomationPeerFactory.CreateAutomationPeer(this, typeof(DataGridColumnsHeaderPanel)) ?? base.OnCreateAutomationPeer();
        }
    }

    /// <summary>
    /// The cells of a row presenter: a cell presenter for each column in view where the row shows
    /// a cell, at the column's left; the freezing separator after the frozen columns.
    /// </summary>
    public class DataGridCellsPanel : Panel
    {
        /// <summary>
        /// Created the first time it is needed, then kept and collapsed while not shown.
        /// </summary>
        private DataGridVerticalFreezingSeparatorPresenter _separator;

        public DataGridRowPresenter RowPresenter
        {
            get { return TemplatedParent as DataGridRowPresenter; }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var presenter = RowPresenter;
            var grid = presenter != null ? presenter.DataGrid : null;
            if (grid == null || presenter.Row == null)
                return new Size();
            // Brings the cell presenters in line with the columns in view before they are
            // measured.
            presenter.EnsureCells(this);
            double height = 0;
            bool grew = false;
            foreach (var cell in presenter.CellPresenters)
            {
                var column = cell.Column;
                // Cells of auto-width columns are measured with no width limit, so their natural
                // width is found.
                cell.Measure(new Size(column.Width.IsAuto ? double.PositiveInfinity : column.ActualWidth, availableSize.Height));
                // A wider cell raises its column's AutoWidth; the layout of the grid's parts is
                // posted to the dispatcher instead of running inside this row's measure.
                if (cell.DesiredSize.Width > column.AutoWidth)
                {
                    column.AutoWidth = cell.DesiredSize.Width;
                    grew = true;
                }
                height = Math.Max(height, cell.DesiredSize.Height);
            }
            if (grew)
                grid.Dispatcher.BeginInvoke(new Action(grid.InvalidateLayoutOfParts));
            // The separator shows only with at least one frozen column and when both the grid and
            // the row allow it.
            bool separator = grid.FrozenColumnCount > 0 && grid.ShowVerticalFreezingSeparator && presenter.Row.ShowVerticalFreezingSeparator;
            if (separator && _separator == null)
            {
                _separator = new DataGridVerticalFreezingSeparatorPresenter { DataGrid = grid };
                Children.Add(_separator);
            }
            if (_separator != null)
            {
                _separator.Visibility = separator ? Visibility.Visible : Visibility.Collapsed;
                _separator.Measure(new Size(grid.VerticalFreezingSeparatorWidth, availableSize.Height));
            }
            // With no width limit, the panel asks for the grid's horizontal extent; its height is
            // that of the tallest cell.
            return new Size(double.IsInfinity(availableSize.Width) ? grid.Viewport.Extent.Width : availableSize.Width, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var presenter = RowPresenter;
            var grid = presenter != null ? presenter.DataGrid : null;
            if (grid == null)
                return finalSize;
            double frozenEdge = grid.LeadingWidth + grid.FrozenWidth;
            foreach (var cell in presenter.CellPresenters)
            {
                var column = cell.Column;
                double left = grid.GetColumnLeft(column);
                // Cells use the column's left and width, not the order of Children.
                cell.Arrange(new Rect(left, 0, column.ActualWidth, finalSize.Height));
                bool frozen = grid.IsFrozen(column);
                Panel.SetZIndex(cell, frozen ? 1 : 0);
                // Same clipping as the column headers: the part of a scrolled cell left of the
                // frozen edge is cut off.
                cell.Clip = !frozen && left < frozenEdge ? new RectangleGeometry(new Rect(frozenEdge - left, 0, Math.Max(0, column.ActualWidth - (frozenEdge - left)), finalSize.Height)) : null;
            }
            if (_separator != null)
                _separator.Arrange(new Rect(frozenEdge, 0, grid.VerticalFreezingSeparatorWidth, finalSize.Height));
            return finalSize;
        }
    }

    /// <summary>The grouped columns' headers in the grouping panel, side by side.</summary>
    public class DataGridGroupingPanel : StackPanel
    {
        public DataGridGroupingPanel()
        {
            Orientation = Orientation.Horizontal;
        }
    }
}
