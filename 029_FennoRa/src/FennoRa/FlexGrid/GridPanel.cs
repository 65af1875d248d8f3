#region "Using-directives"

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using C1.Util;
#if (SILVERLIGHT)
using System.Linq.Expressions; 
#endif

#if (!SILVERLIGHT && !WPF)
using System.Windows.Forms; 
#endif
#endregion

#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
	/// <summary>Defines a panel that implements virtual rendering for the grid's cells.</summary>
    public class GridPanel : Panel
    {
#region "Create a custom AutomationPeer for c1flexgrid cells" 

        private AutomationPeer _peer = null;

        // Creates a custom AutomationPeer for the panel, falling back to the default one.
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (this._peer == null)
            {
                this._peer = C1FlexGrid.AutomationPeerFactory.CreateAutomationPeer(this, typeof(GridPanel), "C1FlexGridPanel");
            }
            return this._peer != null ?
                this._peer : 
                base.OnCreateAutomationPeer();
        }
#endregion

        private C1FlexGrid _grid;
        private RowCollection _rows;
        private ColumnCollection _cols;
        private CellRange _viewRange;
        private CellType _cellType;
        private Point _scrollPos;
        private CellRangeDictionary _cells;
        private CellRangeDictionary _showCells;
        private List<CellRange> _removeCells;

        // grid constructor
        internal GridPanel(C1FlexGrid grid, CellType cellType, int rowHeight, int colWidth)
        {
            _grid = grid;
            _cellType = cellType;
            _cells = new CellRangeDictionary();
            _showCells = new CellRangeDictionary();
            _removeCells = new List<CellRange>();

            _viewRange = CellRange.Empty;

            // create row/col collections
            Rows = new RowCollection(this, rowHeight);
            Columns = new ColumnCollection(this, colWidth);

            // panel should grow/shrink to accomodate cells 
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
        }

        /// <summary>
        /// Gets the <see cref="C1FlexGrid"/> that owns the panel.
        /// </summary>
        public C1FlexGrid Grid
        {
            get { return _grid; }
        }
        /// <summary>
        /// Gets or sets the collection of rows that belong to the panel.
        /// </summary>
        public RowCollection Rows
        {
            get { return _rows; }
            set
            {
                if (_rows != null)
                {
                    _rows.CollectionChanged -= new NotifyCollectionChangedEventHandler(_rowsCols_CollectionChanged);
                }
                _rows = value;
                if (_rows != null)
                {
                    _rows.CollectionChanged += new NotifyCollectionChangedEventHandler(_rowsCols_CollectionChanged);
                }
                _cells.Clear();
                Children.Clear();
            }
        }
        /// <summary>
        /// Gets or sets the collection of columns that belong to the panel.
        /// </summary>
        public ColumnCollection Columns
        {
            get { return _cols; }
            set
            {
                if (_cols != null)
                {
                    _cols.CollectionChanged -= new NotifyCollectionChangedEventHandler(_rowsCols_CollectionChanged);
                }
                _cols = value;
                if (_cols != null)
                {
                    _cols.CollectionChanged += new NotifyCollectionChangedEventHandler(_rowsCols_CollectionChanged);
                }
                _cells.Clear();
                Children.Clear();
            }
        }
        /// <summary>
        /// Gets the <see cref="CellType"/> of the panel.
        /// </summary>
        public CellType CellType
        {
            get { return _cellType; }
        }
        /// <summary>
        /// Returns a <see cref="HitTestInfo"/> object with information about where a given mouse event occured.
        /// </summary>
        /// <returns>A <see cref="HitTestInfo"/> object with details about the given point.</returns>
        public HitTestInfo HitTest(RoutedEventArgs e)
        {
            return new HitTestInfo(this, e);
        }
        /// <summary>Returns the automatic size for a column.</summary>
        /// <remarks>
        /// This method measures the cells that currently exist in each column and 
        /// returns the maximum size needed to display the content of those cells
        /// using their current font size, style and borders.
        /// </remarks>
        /// <param name="col">Index of the column to measure.</param>
        /// <param name="extra">Extra border size to add to the cells.</param>
        /// <param name="allCells">Measure all cells in the column.</param>
        /// <returns>A double representing the recommended size for the column.</returns>
        public double AutoSizeColumn(int col, double extra, bool allCells)
        {
            // initialize size
            double size = -1.0;

            if (allCells)
            {
                _viewRange = new CellRange(0, 0, this.Rows.Count - 1, this.Columns.Count - 1);
                // measure all cells in the column
                for (int r = 0; r < this.Rows.Count; r++)
                {
                    // compute height as sum of row heights
                    double rowHeight = this.Rows[r].ActualHeight;
                    if (rowHeight > 0)
                    {
                        // if the cell is part of a merged range, take that into account
                        CellRange rngMerge = _grid.GetMergedRange(this, new CellRange(r, col));
                        if (rngMerge.RowSpan > 1)
                        {
                            rowHeight = 0;
                            for (int y = rngMerge.Row; y <= rngMerge.Row2; y++)
                            {
                                rowHeight += this.Rows[y].ActualHeight;
                            }
                        }

                        // measure the cell
                        Size sz = this.MeasureCell(r, col, double.PositiveInfinity, rowHeight);

                        // update optimal size
                        size = Math.Max(size, sz.Width / rngMerge.ColumnSpan + extra);
                    }
                }

                // measured all cells, need to update ViewRange
                this.UpdateViewRange();
            }
            else
            {
                // just measure the view range
                foreach (CellRange rng in _cells.Keys)
                {
                    // check column range
                    if (rng.Column == col)
                    {
                        // measure existing cells 
                        FrameworkElement cell = _cells[rng];
                        if (cell != null)
                        {
                            // compute cell size honoring MaxWidth/Height
                            Size sz = GetDesiredSize(cell, new Size(double.PositiveInfinity, cell.MaxHeight));

                            // compute width as average for multi-columns ranges
                            size = Math.Max(size, sz.Width / rng.ColumnSpan + extra);
                        }
                    }
                }
            }

            // honor constraints
            return Math.Ceiling(size);
        }
        /// <summary>Returns the automatic size for a row.</summary>
        /// <remarks>
        /// This method measures the cells that currently exist in each column and 
        /// returns the maximum size needed to display the content of those cells
        /// using their current font size, style and borders.
        /// </remarks>
        /// <param name="row">Index of the row to measure.</param>
        /// <param name="extra">Extra border size to add to the cells.</param>
        /// <param name="allCells">Measure all cells in the row.</param>
        /// <returns>A double representing the recommended size for the row.</returns>
        public double AutoSizeRow(int row, double extra, bool allCells)
        {
            // initialize size
            double size = -1.0;

            if (allCells)
            {
                // measure all cells in the row
                for (int c = 0; c < this.Columns.Count; c++)
                {
                    // compute column width 
                    double colWidth = this.Columns[c].ActualWidth;
                    if (colWidth > 0)
                    {
                        // if the cell is part of a merged range, take that into account
                        CellRange rngMerge = _grid.GetMergedRange(this, new CellRange(row, c));
                        if (rngMerge.ColumnSpan > 1)
                        {
                            colWidth = 0;
                            for (int x = rngMerge.Column; x <= rngMerge.Column2; x++)
                            {
                                colWidth += this.Columns[x].ActualWidth;
                            }
                        }

                        // compute size
                        Size sz = this.MeasureCell(row, c, colWidth, double.PositiveInfinity);

                        // update optimal size
                        size = Math.Max(size, sz.Height / rngMerge.RowSpan + extra);
                    }
                }
            }
            else
            {
                // just measure the view range
                foreach (CellRange rng in _cells.Keys)
                {
                    // check row range
                    if (rng.Row == row)
                    {
                        // measure existing cells 
                        FrameworkElement cell = _cells[rng];
                        if (cell != null)
                        {
                            // compute cell size honoring MaxWidth/Height
                            Size sz = GetDesiredSize(cell, new Size(cell.MaxWidth, double.PositiveInfinity));

                            // compute height as average for multi-row ranges
                            size = Math.Max(size, sz.Height / rng.RowSpan + extra);
                        }
                    }
                }
            }

            // honor constraints
            return Math.Ceiling(size);
        }
        /// <summary>Gets the rectangle that represents the position and size of a range of cells.</summary>
        /// <param name="rng">A <see cref="CellRange"/> that specifies the cells.</param>
        /// <returns>A <see cref="Rect"/> object with the position and size of the given cells.</returns>
        public Rect GetCellRect(CellRange rng)
        {
            return GetCellRect(rng, false, true);
        }
        /// <summary>Gets the rectangle that represents the position and size of a cell.</summary>
        /// <param name="row">A row index.</param>
        /// <param name="col">A column index.</param>
        /// <returns>A <see cref="Rect"/> object with the position and size of the given cell.</returns>
        public Rect GetCellRect(int row, int col)
        {
            return GetCellRect(row, col, false, true);
        }
        /// <summary>
        /// Gets the element that corresponds to a range of cells.
        /// </summary>
        /// <param name="rng">Range of cells to retrieve.</param>
        /// <returns>A FrameworkElement object that represents the cells, or null if the cells are not visible.</returns>
        public FrameworkElement GetCellElement(CellRange rng)
        {
            FrameworkElement fe = null;
            _cells.TryGetValue(rng, out fe); 
            return fe;
        }
        /// <summary>
        /// Gets or sets the value in a given cell.
        /// </summary>
        public object this[int row, Column col]
        {
            get { return this.Rows[row][col]; }
            set
            { 
                this.Rows[row][col] = value;
                if (this.CellType != FlexGrid.CellType.Cell) 
                {
                    // for formatted cells, the change may affect neighboring cells, so update them all
                    Invalidate(new CellRange(row, col.Index));
                }
            }
        }
        /// <summary>
        /// Gets or sets the value in a given cell.
        /// </summary>
        public object this[int row, int col]
        {
            get { return this[row, Columns[col]]; }
            set { this[row, Columns[col]] = value; }
        }
        /// <summary>
        /// Gets or sets the value in a given cell.
        /// </summary>
        public object this[int row, string colName]
        {
            get { return this[row, Columns[colName]]; }
            set { this[row, Columns[colName]] = value; }
        }
        /// <summary>
        /// Gets the formatted value of a grid cell.
        /// </summary>
        /// <remarks>
        /// This method returns the cell value formatted based on the 
        /// column's <see cref="Column.Converter"/> and <see cref="Column.Format"/>.
        /// It is the same value that is displayed in the grid by default.
        /// </remarks>
        /// <param name="row">Row that contains the cell.</param>
        /// <param name="col">Column that contains the cell.</param>
        /// <returns>The formatted cell value.</returns>
        public object GetDataFormatted(int row, int col)
        {
            return Rows[row].GetDataFormatted(Columns[col]);
        }
        /// <summary>
        /// Gets the raw (unformatted) value of a grid cell.
        /// </summary>
        /// <remarks>
        /// This method returns the result of calling the binding on the desired cell.
        /// It is similar to using the indexer property to read values from the grid.
        /// </remarks>
        /// <param name="row">Row that contains the cell.</param>
        /// <param name="col">Column that contains the cell.</param>
        /// <returns>The cell value.</returns>
        public object GetDataRaw(int row, int col)
        {
            return Rows[row].GetDataRaw(Columns[col]);
        }
        /// <summary>
        /// Invalidates a range of visible cells, causing them to update.
        /// </summary>
        public void Invalidate()
        {
            Invalidate(CellRange.Empty);
        }
        /// <summary>
        /// Invalidates a range of visible cells, causing them to update.
        /// </summary>
        public void Invalidate(CellRange rng)
        {
            // invalidate all rows/cols if range is not completely valid
            if (rng.Row < 0)
            {
                rng.Row = 0;
                rng.Row2 = Rows.Count - 1;
            }
            if (rng.Column < 0)
            {
                rng.Column = 0;
                rng.Column2 = Columns.Count - 1;
            }

            // even though these cells are not visible, they may be affected by merging...
            if ((rng.IsValid == false || ViewRange.Intersects(rng) || Columns.IsFrozen(rng.LeftColumn) || Rows.IsFrozen(rng.TopRow)))
            {

                _removeCells.Clear();
                foreach (CellRange cr in _cells.Keys)
                {
                    if (cr.IsValid == false || cr.Intersects(rng))
                    {
                        _removeCells.Add(cr);
                    }
                }
                for (var i = 0; i < _removeCells.Count; i++)
                {
                    RemoveCell(_removeCells[i]);
                }

                // if no cells were removed, we just need to re-arrange the cells
                if (_removeCells.Count == 0)
                {
                    InvalidateArrange();
                    UpdateViewRange();
                }
            }
        }
        internal bool IsEmpty()
        {
            return _cells.Count == 0;
        }
        Size MeasureCell(int row, int col, double colWidth, double rowHeight)
        {
            // create factory
            ICellFactory factory = _grid.GetCellFactory();

            // measure cell
            FrameworkElement cell = factory.CreateCell(_grid, CellType, new CellRange(row, col));
            Children.Add(cell);
            cell.Measure(new Size(colWidth, rowHeight));
            Size sz = cell.DesiredSize;
            Children.Remove(cell);

            // dispose of cell
            factory.DisposeCell(_grid, CellType, cell);

            return sz;
        }
        internal CellRange ViewRange
        {
            get { return _viewRange; }
        }
        internal Point ScrollPosition
        {
            get { return _scrollPos; }
            set
            {
                // make sure the value is valid
                if (value.X > 0)
                {
                    value.X = 0;
                }
                if (value.Y > 0)
                {
                    value.Y = 0;
                }

                // update scroll position
                if (value != _scrollPos)
                {
                    _scrollPos = value;
                    InvalidateArrange();
                    UpdateViewRange();
                }
            }
        }
        internal bool UpdateViewRange()
        {
            CellRange old = _viewRange;
            _viewRange = GetViewRange(ScrollPosition);
            if (_viewRange != old)
            {
                InvalidateArrange();
                return true;
            }
            return false;
        }
        // get visible range of cells given a scroll position
        internal CellRange GetViewRange(Point scrollPosition)
        {
            // start with currently available size (do not use ActualWidth)
            Size sz = this.DesiredSize;

            // get the size of the frozen portion of the panel
            double frozenWid = this.Columns.GetFrozenSize();
            double frozenHei = this.Rows.GetFrozenSize();

            // start with frozen cells
            var rng = new CellRange(this.Rows.Frozen, this.Columns.Frozen);

            // add a portion of the scrolling area?
            if (frozenHei < sz.Height)
            {
                rng.Row = this.Rows.GetItemAt(frozenHei - scrollPosition.Y);
                rng.Row2 = Math.Min(this.Rows.GetItemAt(sz.Height - scrollPosition.Y - 1), this.Rows.Count - 1);
            }

            // add a portion of the scrolling area?
            if (frozenWid < sz.Width)
            {
                rng.Column = this.Columns.GetItemAt(frozenWid - scrollPosition.X);
                rng.Column2 = Math.Min(this.Columns.GetItemAt(sz.Width - scrollPosition.X - 1), this.Columns.Count - 1);
            }

            // done
            return rng;
        }
        internal Rect GetCellRect(CellRange rng, bool clipToView, bool honorGroups)
        {
            var rc = GetCellRect(rng.TopRow, rng.LeftColumn, clipToView, honorGroups);
            if (!rng.IsSingleCell)
            {
                var rc2 = GetCellRect(rng.BottomRow, rng.RightColumn, clipToView, honorGroups);
                rc.Union(rc2);
            }
            return rc;
        }
        internal Rect GetCellRect(int row, int col, bool clipToView, bool honorGroups)
        {
            // make sure there are valid rows and columns
            if (col < 0)
            {
                col = 0;
            }
            if (row < 0)
            {
                row = 0;
            }
            if (row >= Rows.Count || col >= Columns.Count)
            {
                return Rect.Empty;
            }

            // compensate for scrolling if not frozen
            var scroll = new Point(0, 0);

            if (!Columns.IsFrozen(col))
            {
                scroll.X = _scrollPos.X;
            }
            if (!Rows.IsFrozen(row))
            {
                scroll.Y = _scrollPos.Y;
            }

            // scroll header groups to the left when necessary: 
            // 1. Scrolling horizontally
            // 2. Row is a GroupRow
            // 3. GrouRow headers are frozen
            bool rowGroupHeadersFrozen = false;
            rowGroupHeadersFrozen = _grid.AreRowGroupHeadersFrozen;
			if (honorGroups && this.CellType == CellType.Cell && _grid != null && Rows[row] is GroupRow)
            {
                if (rowGroupHeadersFrozen && _grid.GetChildItemsPropertyInfo() == null)
                {
                    scroll.X = 0;
                }
            }

            // calculate rectangle
            Rect rc = new Rect(
                _cols.GetItemPosition(col) + scroll.X,
                _rows.GetItemPosition(row) + scroll.Y,
                _cols.GetItemSize(col),
                _rows.GetItemSize(row));


            // clip frozen cells, adjust size
            if (clipToView)
            {
                // cells in the top-left corner Not frozen, 
                // but clipped by grid's frozen cells
                if (!Rows.IsFrozen(row))
                {
                    double ht = Rows.GetFrozenSize();
                    if (rc.Y < ht)
                    {
                        double bot = rc.Bottom;
                        rc.Y = ht;
                        rc.Height = Math.Max(0, (bot - rc.Y));
                    }
                }
                if (!Columns.IsFrozen(col))
                {
                    double wid = Columns.GetFrozenSize();
                    if (rc.X < wid)
                    {
                        double right = rc.Right;
                        rc.X = wid;
                        rc.Width = Math.Max(0, (right - rc.X));
                    }
                }
            }

            // done
            return rc;
        }
        internal double Indent
        {
            get { return _cols.Indent; }
            set { _cols.Indent = value; }
        }
        internal void ActivateEditor(FrameworkElement editor, CellRange rng)
        {
            // merge the range
            rng = _grid.GetMergedRange(this, rng);

            // add, measure and arrange the element
            RemoveCell(rng);
            AddCell(editor, rng);
            UpdateLayout();
        }

        #region ** implementation

        void _rowsCols_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateMeasure();
            Invalidate();
            UpdateViewRange();
        }
        protected override Size MeasureOverride(Size availableSize)
        {
            // the panel contains all the cells (fixed, frozen and scrolling)
            // so it always has the size of the full grid.
            return new Size(this._cols.GetTotalSize(), this._rows.GetTotalSize());
        }
        
        protected override Size ArrangeOverride(Size finalSize)
        {
            // make sure we are validated
            UpdateViewRange();

            // build new cell dictionary of cells that are visible
            _showCells.Clear();


            bool rowGroupHeadersFrozen = false;
                rowGroupHeadersFrozen = _grid.AreRowGroupHeadersFrozen;
			bool rowGroupHeaderAdjust =  _grid != null && rowGroupHeadersFrozen == true && _grid.GetChildItemsPropertyInfo() == null;

            foreach (int r in this.Rows.EnumerateVisibleElements(_viewRange.TopRow, _viewRange.BottomRow))
            {
                int l = rowGroupHeaderAdjust && this.Rows[r] is GroupRow
                    ? 0
                    : _viewRange.LeftColumn;

                foreach (int c in this.Columns.EnumerateVisibleElements(l, _viewRange.RightColumn))
                {
                    CellRange rng = this._grid.GetMergedRange(this, new CellRange(r, c));
                    this._showCells[rng] = null;
                }
            }

            // add currently active editor (handling check boxes as a special case
            // because they should allow clicking when the rectangle's not active)
            if (this.CellType == FlexGrid.CellType.Cell && _grid != null && _grid.ActiveEditor != null)
            {
                var ae = _grid.ActiveEditor as Border;
                if (ae != null && !(ae.Child is CheckBox))
                {
                    var cr = new CellRange(ae);
                    _showCells[cr] = null;
                }
            }

            // remove cells that are not visible
            _removeCells.Clear();
            foreach (CellRange cr in _cells.Keys)
            {
                if (!_showCells.ContainsKey(cr))
                {
                    _removeCells.Add(cr);
                }
            }
            foreach (CellRange cr in _removeCells)
            {
                RemoveCell(cr);
            }

            // create cells that aren't there yet
            foreach (CellRange cr in _showCells.Keys)
            {
                CreateCell(cr);
            }

            // position all cells that have been created so far
            foreach (var kvp in _cells)
            {
                CellRange rng = kvp.Key;
                FrameworkElement cell = kvp.Value;

                // hide cells that don't belong to the grid [TFS 37007]
                if (rng.Row < 0 || rng.Row >= Rows.Count ||
                    rng.Column < 0 || rng.Column >= Columns.Count)
                {
                    cell.Visibility = Visibility.Collapsed;
                    continue;
                }

                // get cell rectangle
                Rect rc = GetCellRect(rng);

                // set cell's MaxWidth/Height because their size is calculated
                // independently of the rows/cols collections (cheap word wrap+ellipsis)(TFS 20655)
                var fe = cell as FrameworkElement;
                if (fe != null)
                {
                    fe.MaxWidth = rc.Width;
                    fe.MaxHeight = rc.Height;
                }


                // clip cells in frozen areas so they don't overlap when scrolling
                if (Rows.Frozen > 0 || Columns.Frozen > 0)
                {
                    cell.Clip = null;
                    if (!Columns.IsFrozen(rng.Column) || !Rows.IsFrozen(rng.Row))
                    {
                        // start with cell size
                        var clip = new Rect(0, 0, rc.Width, rc.Height);

                        // clip in the horizontal direction
                        if (!Columns.IsFrozen(rng.Column))
                        {
                            double wid = Columns.GetFrozenSize();
                            if (wid > 0 && rc.X < wid)
                            {
                                clip.X = wid - rc.X;
                            }
                        }

                        // clip in the vertical direction
                        if (!Rows.IsFrozen(rng.Row))
                        {
                            double ht = Rows.GetFrozenSize();
                            if (ht > 0 && rc.Y < ht)
                            {
                                clip.Y = ht - rc.Y;
                            }
                        }

                        // create Geometry object 
                        if (clip.X > 0 || clip.Y > 0)
                        {
                            cell.Clip = new RectangleGeometry() { Rect = clip };
                        }
                    }
                }

                // measure and position cell
                cell.Measure(new Size(rc.Width, rc.Height));
                cell.Arrange(rc);
            }

            // done arranging, return the opiginal size to preserve the unconstrained
            // layout when the scroll bars appear/disappear on the grid.
            return new Size(_cols.GetTotalSize(), _rows.GetTotalSize());
        }
        // gets the desired size of a cell, given a max size and honoring cell MaxWidth/Height
        static Size GetDesiredSize(FrameworkElement cell, Size maxSize)
        {
            // save maximum Width/Height values
            var cx = cell.MaxWidth;
            var cy = cell.MaxHeight;

            // adjust cell's max width/height so we don't hit ourselves
            cell.MaxWidth = double.PositiveInfinity;
            cell.MaxHeight = double.PositiveInfinity;

            // measure the cell
            cell.Measure(maxSize);
            Size sz = cell.DesiredSize;

            // restore cell's max width/height
            cell.MaxWidth = cx;
            cell.MaxHeight = cy;

            // done
            return sz;
        }
        void CreateCell(CellRange rng)
        {
            // don't have that cell yet?
            if (!_cells.ContainsKey(rng))
            {
                // create the cell
                FrameworkElement cell = _grid.CreateCell(this, rng);
                AddCell(cell, rng);
            }
        }
        void AddCell(FrameworkElement cell, CellRange rng)
        {
            // doesn't hurt to reset both when we index the cell model
            cell.SetValue(System.Windows.Controls.Grid.RowProperty, rng.TopRow);
            cell.SetValue(System.Windows.Controls.Grid.ColumnProperty, rng.LeftColumn);

            // proper merging
            cell.SetValue(System.Windows.Controls.Grid.RowSpanProperty, Math.Abs(rng.RowSpan));
            cell.SetValue(System.Windows.Controls.Grid.ColumnSpanProperty, Math.Abs(rng.ColumnSpan));

            // add to the panel
            Children.Add(cell);

            // save row/col for faster access later
            _cells[rng] = cell;
        }
        void RemoveCell(CellRange rng)
        {
            // get reference to cell
            FrameworkElement cell;
            if (_cells.TryGetValue(rng, out cell))
            {
                // remove it
                _cells.Remove(rng);
                Children.Remove(cell);
                _grid.DisposeCell(this, cell);
            }
        }

        #endregion
    }
}
