using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
    /// <summary>
    /// A grid that shows the items of a data source (or unbound values) in rows and columns, with
    /// sorting, grouping, editing, merging and filtering.
    /// </summary>
    /// <remarks>
    /// The grid is made of six <see cref="GridPanel"/> objects: <see cref="Cells"/>,
    /// <see cref="ColumnHeaders"/>, <see cref="RowHeaders"/>, <see cref="TopLeftCells"/>,
    /// <see cref="ColumnFooters"/> and <see cref="BottomLeftCells"/>. The panels share their
    /// rows and columns: the cells' <see cref="Rows"/> are also the row headers' rows, and the
    /// cells' <see cref="Columns"/> are also the column headers' and footers' columns. The
    /// default template (Themes/generic.xaml) holds a grid named "_root" that the panels are
    /// placed in, and the two scroll bars "_sbVertical" and "_sbHorizontal".
    /// </remarks>
    public partial class C1FlexGrid : Control
    {
        #region ** fields

        GridPanel _cells, _colHdrs, _rowHdrs, _topLeft, _colFtrs, _bottomLeft;
        ScrollBar _sbV, _sbH;
        Grid _root;
        Point _scrollPos;
        Size _viewport;
        ICellFactory _cellFactory;
        CellFactory _defaultCellFactory = new CellFactory();
        IMergeManager _mergeManager = new MergeManager();
        IValueConverter _groupHeaderConverter = new GroupHeaderConverter();
        CellStyle _errorStyle;
        Border _marquee;
        SelectionHandler _selHandler;
        EditHandler _editHandler;
        MouseHandler _mouseHandler;
        KeyboardHandler _keyHandler;
        AddNewHandler _addNewHandler;
        CultureInfo _ci;
        XmlLanguage _ciLanguage;

        #endregion

        #region ** ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1FlexGrid"/> class.
        /// </summary>
        public C1FlexGrid()
        {
            // the panels and the rows and columns they share
            _cells = new GridPanel(this, CellType.Cell, 22, 80);
            _colHdrs = new GridPanel(this, CellType.ColumnHeader, 22, 80);
            _rowHdrs = new GridPanel(this, CellType.RowHeader, 22, 22);
            _topLeft = new GridPanel(this, CellType.TopLeft, 22, 22);
            _colFtrs = new GridPanel(this, CellType.ColumnFooter, 22, 80);
            _bottomLeft = new GridPanel(this, CellType.BottomLeft, 22, 22);
            _colHdrs.Columns = _cells.Columns;
            _colFtrs.Columns = _cells.Columns;
            _rowHdrs.Rows = _cells.Rows;
            _topLeft.Rows = _colHdrs.Rows;
            _topLeft.Columns = _rowHdrs.Columns;
            _bottomLeft.Rows = _colFtrs.Rows;
            _bottomLeft.Columns = _rowHdrs.Columns;
            _colHdrs.Rows.Add(new Row());
            _rowHdrs.Columns.Add(new Column());
            foreach (var panel in Panels)
            {
                panel.ClipToBounds = true;
            }

            // scroll bars (replaced by the template's)
            _sbV = new ScrollBar { Orientation = Orientation.Vertical };
            _sbH = new ScrollBar { Orientation = Orientation.Horizontal };

            // error style and selection marquee
            _errorStyle = new CellStyle { BorderBrush = new SolidColorBrush(Color.FromArgb(0xff, 0xdc, 0x00, 0x0c)), BorderThickness = new Thickness(1) };
            _marquee = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(2), IsHitTestVisible = false, Visibility = Visibility.Collapsed };
            _marquee.SetValue(Panel.ZIndexProperty, 2);
            _cells.Children.Add(_marquee);

            // behaviour
            _selHandler = new SelectionHandler(this);
            _editHandler = new EditHandler(this);
            _mouseHandler = new MouseHandler(this);
            _keyHandler = new KeyboardHandler(this);
            _addNewHandler = new AddNewHandler(this);
            AddHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>(OnValidationError));

            // the default template (Themes/generic.xaml), whose settings need the parts above
            DefaultStyleKey = typeof(C1FlexGrid);
        }

        #endregion

        #region ** template

        /// <summary>
        /// Places the panels and scroll bars in the template's "_root" grid.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (_root != null)
            {
                foreach (var panel in Panels)
                {
                    _root.Children.Remove(panel);
                }
            }
            _root = GetTemplateChild("_root") as Grid;
            if (_root != null)
            {
                Place(_topLeft, 0, 0);
                Place(_colHdrs, 0, 1);
                Place(_rowHdrs, 1, 0);
                Place(_cells, 1, 1);
                Place(_bottomLeft, 2, 0);
                Place(_colFtrs, 2, 1);
            }
            var sbV = GetTemplateChild("_sbVertical") as ScrollBar;
            var sbH = GetTemplateChild("_sbHorizontal") as ScrollBar;
            if (sbV != null) _sbV = sbV;
            if (sbH != null) _sbH = sbH;
            _sbV.Scroll -= OnScrollBarScroll;
            _sbH.Scroll -= OnScrollBarScroll;
            _sbV.Scroll += OnScrollBarScroll;
            _sbH.Scroll += OnScrollBarScroll;
            UpdateHeadersVisibility();
        }

        void Place(GridPanel panel, int row, int col)
        {
            Grid.SetRow(panel, row);
            Grid.SetColumn(panel, col);
            _root.Children.Add(panel);
        }

        /// <summary>
        /// Arranges the template, then fits star-sized columns and the scroll bars to the space
        /// that the cells got.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var size = base.ArrangeOverride(finalSize);
            var slot = LayoutInformation.GetLayoutSlot(_cells);
            _viewport = slot.IsEmpty ? new Size(0, 0) : new Size(slot.Width, slot.Height);
            if (_viewport.Width > 0)
            {
                Columns.UpdateStarSizes(_viewport.Width);
            }
            UpdateScrollBars();
            return size;
        }

        /// <summary>
        /// Creates the grid's automation peer (from FennoRa.Automation when it is deployed).
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1FlexGrid)) ?? base.OnCreateAutomationPeer();
        }

        /// <summary>
        /// Creates the automation peers of the grid and its parts; a part whose peer is not named
        /// after its type gives the peer's name.
        /// </summary>
        internal static class AutomationPeerFactory
        {
            internal static AutomationPeer CreateAutomationPeer(FrameworkElement owner, Type type, string name = null)
            {
#if FENNORA
                return global::FennoRa.AutomationPeerFactory.CreateAutomationPeer(owner, type, name ?? type.Name);
#else
                return null; // the phone has no automation assembly: the default peers serve
#endif
            }
        }

        #endregion

        #region ** panels

        /// <summary>Gets the panel with the data cells.</summary>
        public GridPanel Cells { get { return _cells; } }
        /// <summary>Gets the panel with the column headers.</summary>
        public GridPanel ColumnHeaders { get { return _colHdrs; } }
        /// <summary>Gets the panel with the row headers.</summary>
        public GridPanel RowHeaders { get { return _rowHdrs; } }
        /// <summary>Gets the panel at the top left corner, above the row headers.</summary>
        public GridPanel TopLeftCells { get { return _topLeft; } }
        /// <summary>Gets the panel with the column footers.</summary>
        public GridPanel ColumnFooters { get { return _colFtrs; } }
        /// <summary>Gets the panel at the bottom left corner, below the row headers.</summary>
        public GridPanel BottomLeftCells { get { return _bottomLeft; } }

        /// <summary>Gets the rows of the grid.</summary>
        public RowCollection Rows { get { return _cells.Rows; } }
        /// <summary>Gets the columns of the grid.</summary>
        public ColumnCollection Columns { get { return _cells.Columns; } }

        GridPanel[] Panels
        {
            get { return new[] { _cells, _colHdrs, _rowHdrs, _topLeft, _colFtrs, _bottomLeft }; }
        }

        /// <summary>
        /// Gets or sets the value of a data cell.
        /// </summary>
        public object this[int row, int col]
        {
            get { return _cells[row, col]; }
            set { _cells[row, col] = value; }
        }

        /// <summary>
        /// Gets or sets the number of rows that do not scroll.
        /// </summary>
        public int FrozenRows
        {
            get { return Rows.Frozen; }
            set { Rows.Frozen = value; }
        }

        /// <summary>
        /// Gets the range of data cells that is in view.
        /// </summary>
        public CellRange ViewRange
        {
            get { return _cells.ViewRange; }
        }

        /// <summary>
        /// Causes every visible cell of every panel to be created again.
        /// </summary>
        public void Invalidate()
        {
            foreach (var panel in Panels)
            {
                panel.Invalidate();
            }
        }

        /// <summary>
        /// Causes a range of data cells to be created again.
        /// </summary>
        public void Invalidate(CellRange rng)
        {
            _cells.Invalidate(rng);
        }

        /// <summary>
        /// Gets whether a range lies within the data cells.
        /// </summary>
        public bool IsRangeValid(CellRange rng)
        {
            return rng.IsValid && rng.BottomRow < Rows.Count && rng.RightColumn < Columns.Count;
        }

        void UpdateHeadersVisibility()
        {
            var hv = HeadersVisibility;
            var col = (hv & HeadersVisibility.Column) != 0 ? Visibility.Visible : Visibility.Collapsed;
            var row = (hv & HeadersVisibility.Row) != 0 ? Visibility.Visible : Visibility.Collapsed;
            _colHdrs.Visibility = col;
            _rowHdrs.Visibility = _bottomLeft.Visibility = row;
            _topLeft.Visibility = col == Visibility.Visible && row == Visibility.Visible ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region ** cells

        /// <summary>
        /// Gets or sets the factory that creates the cells (null uses the default <see cref="FlexGrid.CellFactory"/>).
        /// </summary>
        public ICellFactory CellFactory
        {
            get { return _cellFactory; }
            set
            {
                if (value != _cellFactory)
                {
                    _cellFactory = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the object that decides which cells merge (null merges none).
        /// </summary>
        public IMergeManager MergeManager
        {
            get { return _mergeManager; }
            set
            {
                _mergeManager = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the converter that makes the text of group rows from their groups.
        /// </summary>
        public IValueConverter GroupHeaderConverter
        {
            get { return _groupHeaderConverter; }
            set
            {
                _groupHeaderConverter = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the style applied to cells with validation errors (when <see cref="ShowErrors"/> is true).
        /// </summary>
        public CellStyle ErrorStyle
        {
            get { return _errorStyle; }
            set
            {
                _errorStyle = value;
                Invalidate();
            }
        }

        internal ICellFactory GetCellFactory()
        {
            return _cellFactory ?? _defaultCellFactory;
        }

        internal FrameworkElement CreateCell(GridPanel panel, CellRange rng)
        {
            return GetCellFactory().CreateCell(this, panel.CellType, rng);
        }

        internal void DisposeCell(GridPanel panel, FrameworkElement cell)
        {
            GetCellFactory().DisposeCell(this, panel.CellType, cell);
        }

        /// <summary>
        /// Gets the range of cells of a panel that a cell merges with: the cell being edited keeps
        /// the editor's range, group rows spread their header over empty cells, and the other
        /// cells merge as <see cref="AllowMerging"/> and the merge manager decide.
        /// </summary>
        internal CellRange GetMergedRange(GridPanel panel, CellRange rng)
        {
            if (_mergeManager == null || rng.Row < 0 || rng.Column < 0 ||
                rng.Row >= panel.Rows.Count || rng.Column >= panel.Columns.Count)
            {
                return rng;
            }
            var ct = panel.CellType;
            var merging = AllowMerging;
            bool merge;
            switch (ct)
            {
                case CellType.Cell:
                    merge = (merging & AllowMerging.Cells) != 0 || panel.Rows[rng.Row] is GroupRow ||
                        (ActiveEditor != null && EditorRange.Contains(rng));
                    break;
                case CellType.ColumnHeader:
                    merge = (merging & AllowMerging.ColumnHeaders) != 0;
                    break;
                case CellType.RowHeader:
                    merge = (merging & AllowMerging.RowHeaders) != 0;
                    break;
                case CellType.TopLeft:
                    merge = (merging & AllowMerging.AllHeaders) != 0;
                    break;
                default:
                    merge = false;
                    break;
            }
            return merge ? _mergeManager.GetMergedRange(this, ct, rng) : rng;
        }

        /// <summary>
        /// Gets the culture used to format and parse values (from the grid's Language).
        /// </summary>
        internal CultureInfo GetCultureInfo()
        {
            if (_ci == null || _ciLanguage != Language)
            {
                _ciLanguage = Language;
                _ci = C1.Util.Util.GetEquivalentCulture(Language) ?? CultureInfo.CurrentCulture;
            }
            return _ci;
        }

        #endregion

        #region ** automatic sizes

        /// <summary>
        /// Sizes a column to fit the cells and header that are in view.
        /// </summary>
        public void AutoSizeColumn(int col, double extra)
        {
            var size = Math.Max(_cells.AutoSizeColumn(col, extra, false), _colHdrs.AutoSizeColumn(col, extra, false));
            if (size > 0)
            {
                Columns[col].Width = new GridLength(size);
            }
        }

        /// <summary>
        /// Sizes a row to fit the cells and header that are in view.
        /// </summary>
        public void AutoSizeRow(int row, double extra)
        {
            var size = Math.Max(_cells.AutoSizeRow(row, extra, false), _rowHdrs.AutoSizeRow(row, extra, false));
            if (size > 0)
            {
                Rows[row].Height = size;
            }
        }

        /// <summary>
        /// Sizes a row header column to fit its cells.
        /// </summary>
        public void AutoSizeFixedColumn(int col, double extra)
        {
            var size = Math.Max(_rowHdrs.AutoSizeColumn(col, extra, false), _topLeft.AutoSizeColumn(col, extra, false));
            if (size > 0)
            {
                _rowHdrs.Columns[col].Width = new GridLength(size);
            }
        }

        /// <summary>
        /// Sizes a column header row to fit its cells.
        /// </summary>
        public void AutoSizeFixedRow(int row, double extra)
        {
            var size = Math.Max(_colHdrs.AutoSizeRow(row, extra, false), _topLeft.AutoSizeRow(row, extra, false));
            if (size > 0)
            {
                _colHdrs.Rows[row].Height = size;
            }
        }

        /// <summary>
        /// Shares the width that the cells have among the star-sized columns again.
        /// </summary>
        internal void UpdateStarSizes()
        {
            if (_viewport.Width > 0)
            {
                Columns.UpdateStarSizes(_viewport.Width);
            }
        }

        #endregion

        #region ** scrolling

        /// <summary>
        /// Occurs before the scroll position changes.
        /// </summary>
        public event EventHandler ScrollPositionChanging;

        /// <summary>
        /// Occurs after the scroll position changed.
        /// </summary>
        public event EventHandler ScrollPositionChanged;

        /// <summary>
        /// Gets or sets the scroll position: the offset of the scrolling cells, zero or negative
        /// (scrolling down by 100 pixels gives Y = -100).
        /// </summary>
        public Point ScrollPosition
        {
            get { return _scrollPos; }
            set
            {
                var max = GetMaxScroll();
                value.X = Math.Max(-max.Width, Math.Min(0, value.X));
                value.Y = Math.Max(-max.Height, Math.Min(0, value.Y));
                if (value != _scrollPos)
                {
                    if (ScrollPositionChanging != null) ScrollPositionChanging(this, EventArgs.Empty);
                    _scrollPos = value;
                    _cells.ScrollPosition = value;
                    _colHdrs.ScrollPosition = _colFtrs.ScrollPosition = new Point(value.X, 0);
                    _rowHdrs.ScrollPosition = new Point(0, value.Y);
                    UpdateScrollBars();
                    UpdateMarquee();
                    if (ScrollPositionChanged != null) ScrollPositionChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Scrolls the grid so that a cell is in view (-1 leaves that direction as it is).
        /// </summary>
        public void ScrollIntoView(int row, int col)
        {
            var pos = _scrollPos;
            if (row >= Rows.Frozen && row < Rows.Count && _viewport.Height > 0)
            {
                pos.Y = Reveal(pos.Y, Rows.GetItemPosition(row), Rows.GetItemSize(row), Rows.GetFrozenSize(), _viewport.Height);
            }
            if (col >= Columns.Frozen && col < Columns.Count && _viewport.Width > 0)
            {
                pos.X = Reveal(pos.X, Columns.GetItemPosition(col), Columns.GetItemSize(col), Columns.GetFrozenSize(), _viewport.Width);
            }
            ScrollPosition = pos;
        }

        // the scroll offset that shows the item from 'start' to 'start + size'
        static double Reveal(double offset, double start, double size, double frozen, double view)
        {
            if (start + offset < frozen)
            {
                return frozen - start;
            }
            if (start + size + offset > view)
            {
                return Math.Min(view - start - size, frozen - start);
            }
            return offset;
        }

        internal ScrollBar ScrollBarVertical
        {
            get { return _sbV; }
        }

        Size GetMaxScroll()
        {
            return new Size(
                Math.Max(0, Columns.GetTotalSize() - _viewport.Width),
                Math.Max(0, Rows.GetTotalSize() - _viewport.Height));
        }

        void UpdateScrollBars()
        {
            var max = GetMaxScroll();
            Update(_sbV, max.Height, _viewport.Height - Rows.GetFrozenSize(), Rows.DefaultSize, -_scrollPos.Y);
            Update(_sbH, max.Width, _viewport.Width - Columns.GetFrozenSize(), Columns.DefaultSize, -_scrollPos.X);
#if !FENNORA
            ApplyScrollBarVisibility();
#endif
            if (-_scrollPos.X > max.Width || -_scrollPos.Y > max.Height)
            {
                ScrollPosition = _scrollPos; // clamped to the new extent
            }
        }

        static void Update(ScrollBar sb, double max, double view, double small, double value)
        {
            sb.Maximum = max;
            sb.ViewportSize = Math.Max(0, view);
            sb.LargeChange = Math.Max(small, view);
            sb.SmallChange = small;
            sb.Value = Math.Min(value, max);
            sb.Visibility = max > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        void OnScrollBarScroll(object sender, ScrollEventArgs e)
        {
            ScrollPosition = new Point(-_sbH.Value, -_sbV.Value);
        }

        #endregion

        #region ** marquee

        /// <summary>
        /// Gets the element drawn around the selection when <see cref="ShowMarquee"/> is true.
        /// </summary>
        public Border Marquee
        {
            get { return _marquee; }
        }

        /// <summary>
        /// Moves the marquee to the selection (or hides it).
        /// </summary>
        internal void UpdateMarquee()
        {
            var sel = Selection;
            if (ShowMarquee && IsRangeValid(sel))
            {
                var rc = _cells.GetCellRect(GetMergedRange(_cells, new CellRange(sel.TopRow, sel.LeftColumn, sel.BottomRow, sel.RightColumn)));
                if (!rc.IsEmpty)
                {
                    _marquee.Visibility = Visibility.Visible;
                    _marquee.Measure(rc.Size);
                    _marquee.Arrange(rc);
                    return;
                }
            }
            _marquee.Visibility = Visibility.Collapsed;
        }

        #endregion
    }
}
