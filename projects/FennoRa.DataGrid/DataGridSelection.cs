using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FennoRa.DataGrid
{
    /// <summary>
    /// What is selected in the grid: rows, columns or cells, after the grid's selection mode.
    /// </summary>
    public class DataGridSelection
    {
        private readonly C1DataGrid _dataGrid;
        private readonly List<DataGridRow> _rows = new List<DataGridRow>();
        private readonly List<DataGridColumn> _columns = new List<DataGridColumn>();
        private readonly List<DataGridCell> _cells = new List<DataGridCell>();

        internal DataGridSelection(C1DataGrid dataGrid)
        {
            _dataGrid = dataGrid;
        }

        public DataGridSelectionMode Mode
        {
            get { return _dataGrid.SelectionMode; }
        }

        internal bool IsRowMode
        {
            get { return Mode == DataGridSelectionMode.SingleRow || Mode == DataGridSelectionMode.MultiRow; }
        }

        internal bool IsColumnMode
        {
            get { return Mode == DataGridSelectionMode.SingleColumn || Mode == DataGridSelectionMode.MultiColumn; }
        }

        /// <summary>The selected rows (in a cell mode, the rows that have a selected cell).</summary>
        public IList<DataGridRow> SelectedRows
        {
            get { return new ReadOnlyCollection<DataGridRow>(IsRowMode ? _rows : _cells.Select(c => c.Row).Distinct().ToList()); }
        }

        public IList<DataGridColumn> SelectedColumns
        {
            get { return new ReadOnlyCollection<DataGridColumn>(_columns); }
        }

        /// <summary>The selected cells (in a row or column mode, the cells of the selected rows or columns).</summary>
        public IList<DataGridCell> SelectedCells
        {
            get
            {
                if (IsRowMode)
                    return _rows.SelectMany(r => _dataGrid.DisplayedColumns.Select(c => new DataGridCell(r, c))).ToList();
                if (IsColumnMode)
                    return _dataGrid.Rows.Where(r => r.Type == DataGridRowType.Item).SelectMany(r => _columns.Select(c => new DataGridCell(r, c))).ToList();
                return new ReadOnlyCollection<DataGridCell>(_cells);
            }
        }

        internal bool IsSelected(DataGridRow row)
        {
            return IsRowMode ? _rows.Contains(row) : false;
        }

        internal bool IsSelected(DataGridCell cell)
        {
            if (IsRowMode)
                return _rows.Contains(cell.Row);
            if (IsColumnMode)
                return _columns.Contains(cell.Column);
            return _cells.Contains(cell);
        }

        internal bool IsEmpty
        {
            get { return _rows.Count == 0 && _columns.Count == 0 && _cells.Count == 0; }
        }

        internal void Clear()
        {
            _rows.Clear();
            _columns.Clear();
            _cells.Clear();
        }

        internal void Toggle(DataGridRow row)
        {
            if (!_rows.Remove(row))
                _rows.Add(row);
        }

        internal void Add(DataGridRow row)
        {
            if (!_rows.Contains(row))
                _rows.Add(row);
        }

        internal void Toggle(DataGridColumn column)
        {
            if (!_columns.Remove(column))
                _columns.Add(column);
        }

        internal void Add(DataGridColumn column)
        {
            if (!_columns.Contains(column))
                _columns.Add(column);
        }

        internal void Toggle(DataGridCell cell)
        {
            if (!_cells.Remove(cell))
                _cells.Add(cell);
        }

        internal void Add(DataGridCell cell)
        {
            if (!_cells.Contains(cell))
                _cells.Add(cell);
        }

        /// <summary>Drops what no longer stands in the grid (rows of items removed or filtered out).</summary>
        internal void Retain(ICollection<DataGridRow> rows)
        {
            _rows.RemoveAll(r => !rows.Contains(r));
            _cells.RemoveAll(c => !rows.Contains(c.Row) || c.Column.DataGrid != _dataGrid);
            _columns.RemoveAll(c => c.DataGrid != _dataGrid);
        }
    }

    /// <summary>
    /// The part of the grid in view: its scroll offsets and size, and the first and last rows and
    /// columns shown (their indexes in Rows, and their display indexes).
    /// </summary>
    public class DataGridViewport
    {
        private readonly C1DataGrid _dataGrid;

        internal DataGridViewport(C1DataGrid dataGrid)
        {
            _dataGrid = dataGrid;
            FirstVisibleRow = LastVisibleRow = FirstVisibleColumn = LastVisibleColumn = -1;
        }

        public double HorizontalOffset { get; private set; }

        public double VerticalOffset { get; private set; }

        /// <summary>The size of the rows' area.</summary>
        public System.Windows.Size Size { get; internal set; }

        /// <summary>The scrollable width and height of the rows' area.</summary>
        public System.Windows.Size Extent { get; internal set; }

        public int FirstVisibleRow { get; internal set; }

        public int LastVisibleRow { get; internal set; }

        public int FirstVisibleColumn { get; internal set; }

        public int LastVisibleColumn { get; internal set; }

        public void ScrollToHorizontalOffset(double offset)
        {
            offset = System.Math.Max(0, System.Math.Min(offset, Extent.Width - Size.Width));
            if (double.IsNaN(offset) || offset == HorizontalOffset)
                return;
            HorizontalOffset = offset;
            _dataGrid.OnViewportScrolled();
        }

        public void ScrollToVerticalOffset(double offset)
        {
            offset = System.Math.Max(0, System.Math.Min(offset, Extent.Height - Size.Height));
            if (double.IsNaN(offset) || offset == VerticalOffset)
                return;
            VerticalOffset = offset;
            _dataGrid.OnViewportScrolled();
        }
    }
}
