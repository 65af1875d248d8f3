/*
 * Declares the grid control's public surface: its settings as dependency properties, its events,
 * and the column and row collections it owns for its whole life. Every setting registered through
 * the Register helper turns a per-grid action into a change callback. A change therefore calls
 * InvalidateLayoutOfParts, calls RebuildRows, calls a handler of its own, or triggers nothing
 * here. The constructor builds the selection and viewport around the grid and subscribes to
 * Columns, TopRows and BottomRows, so edits to those collections reach the grid without further
 * calls. Read-only properties expose these objects or derive fresh lists, such as the shown
 * columns and selected items, on each read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace FennoRa.DataGrid
{
    /// <summary>
    /// A grid of the items of a list: a row per item (grouped under group rows when columns are
    /// grouped) and a column per property, with sorting, grouping, filtering, selection and
    /// editing; rows of its own (summary and filter rows) stand above and below the items.
    /// </summary>
    [TemplatePart(Name = "ColumnsHeaderPanel", Type = typeof(DataGridColumnsHeaderPanel))]
    [TemplatePart(Name = "RowsHeaderPanel", Type = typeof(DataGridRowsHeaderPanel))]
    [TemplatePart(Name = "RowsPanel", Type = typeof(DataGridRowsPanel))]
    [TemplatePart(Name = "GroupingPresenter", Type = typeof(DataGridGroupingPresenter))]
    [TemplatePart(Name = "VerticalScrollBar", Type = typeof(ScrollBar))]
    [TemplatePart(Name = "HorizontalScrollBar", Type = typeof(ScrollBar))]
    public partial class C1DataGrid : Control
    {
        #region dependency properties

        /// <summary>
        /// Registers a property owned by C1DataGrid. When changed is null no callback is attached
        /// at all. Otherwise the callback casts the owner and hands only the grid to changed,
        /// dropping the old and new values, so every handler has to read the current value itself.
        /// </summary>
        private static DependencyProperty Register(string name, Type type, object defaultValue, Action<C1DataGrid> changed)
        {
            return DependencyProperty.Register(name, type, typeof(C1DataGrid), new PropertyMetadata(defaultValue, changed == null ? null : new PropertyChangedCallback((d, e) => changed((C1DataGrid)d))));
        }

        /// <summary>
        /// Two shared callbacks: Layout for settings that only affect sizes and looks, Rebuild for
        /// settings that call RebuildRows. The lambdas capture nothing, so one static delegate of
        /// each serves every grid instance.
        /// </summary>
        private static readonly Action<C1DataGrid> Layout = g => g.InvalidateLayoutOfParts();
        private static readonly Action<C1DataGrid> Rebuild = g => g.RebuildRows();

        /// <summary>
        /// A new source goes to its own handler, OnItemsSourceChanged, rather than the shared
        /// Rebuild action; the default is null.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = Register("ItemsSource", typeof(IEnumerable), null, g => g.OnItemsSourceChanged());
        /// <summary>
        /// Any change of AutoGenerateColumns, on or off, calls GenerateColumns; it does not call
        /// RebuildRows from here.
        /// </summary>
        public static readonly DependencyProperty AutoGenerateColumnsProperty = Register("AutoGenerateColumns", typeof(bool), true, g => g.GenerateColumns());
        /// <summary>
        /// Like IsReadOnly and NewRowVisibility, this setting calls RebuildRows on change, whereas
        /// most size and look settings only call InvalidateLayoutOfParts.
        /// </summary>
        public static readonly DependencyProperty CanUserAddRowsProperty = Register("CanUserAddRows", typeof(bool), true, Rebuild);
        /// <summary>
        /// This and the other permissions with a null action register no change callback, so
        /// changing them starts no rebuild or relayout from this class; CanUserFilter is the one
        /// permission that relayouts.
        /// </summary>
        public static readonly DependencyProperty CanUserEditRowsProperty = Register("CanUserEditRows", typeof(bool), true, null);
        public static readonly DependencyProperty CanUserFilterProperty = Register("CanUserFilter", typeof(bool), true, Layout);
        public static readonly DependencyProperty CanUserFreezeColumnsProperty = Register("CanUserFreezeColumns", typeof(DataGridColumnFreezing), DataGridColumnFreezing.None, null);
        public static readonly DependencyProperty CanUserGroupProperty = Register("CanUserGroup", typeof(bool), false, null);
        public static readonly DependencyProperty CanUserRemoveRowsProperty = Register("CanUserRemoveRows", typeof(bool), true, null);
        public static readonly DependencyProperty CanUserReorderColumnsProperty = Register("CanUserReorderColumns", typeof(bool), true, null);
        public static readonly DependencyProperty CanUserResizeColumnsProperty = Register("CanUserResizeColumns", typeof(bool), true, null);
        public static readonly DependencyProperty CanUserResizeRowsProperty = Register("CanUserResizeRows", typeof(bool), true, null);
        public static readonly DependencyProperty CanUserSortProperty = Register("CanUserSort", typeof(bool), true, null);
        public static readonly DependencyProperty CanUserToggleDetailsProperty = Register("CanUserToggleDetails", typeof(bool), true, null);
        public static readonly DependencyProperty ColumnHeaderClickActionProperty = Register("ColumnHeaderClickAction", typeof(DataGridColumnHeaderClickAction), DataGridColumnHeaderClickAction.Sort, null);
        /// <summary>
        /// From here the size settings relayout the parts on change; no coerce or validate callback
        /// is registered, so any double, negative or NaN included, is stored as given.
        /// </summary>
        public static readonly DependencyProperty ColumnHeaderHeightProperty = Register("ColumnHeaderHeight", typeof(double), 24.0, Layout);
        public static readonly DependencyProperty ColumnWidthProperty = Register("ColumnWidth", typeof(DataGridLength), DataGridLength.Auto, Layout);
        /// <summary>
        /// The defaults bound column widths to at least 20 and no upper limit; nothing here keeps
        /// MinColumnWidth below MaxColumnWidth.
        /// </summary>
        public static readonly DependencyProperty MinColumnWidthProperty = Register("MinColumnWidth", typeof(double), 20.0, Layout);
        public static readonly DependencyProperty MaxColumnWidthProperty = Register("MaxColumnWidth", typeof(double), double.PositiveInfinity, Layout);
        public static readonly DependencyProperty RowHeightProperty = Register("RowHeight", typeof(DataGridLength), DataGridLength.Auto, Layout);
        /// <summary>
        /// Row heights default to no lower bound (0) and no upper bound (positive infinity).
        /// </summary>
        public static readonly DependencyProperty MinRowHeightProperty = Register("MinRowHeight", typeof(double), 0.0, Layout);
        public static readonly DependencyProperty MaxRowHeightProperty = Register("MaxRowHeight", typeof(double), double.PositiveInfinity, Layout);
        public static readonly DependencyProperty GroupRowHeightProperty = Register("GroupRowHeight", typeof(DataGridLength), DataGridLength.Auto, Layout);
        public static readonly DependencyProperty RowHeaderWidthProperty = Register("RowHeaderWidth", typeof(double), 20.0, Layout);
        public static readonly DependencyProperty IndentWidthProperty = Register("IndentWidth", typeof(double), 20.0, Layout);
        public static readonly DependencyProperty LeadingColumnWidthProperty = Register("LeadingColumnWidth", typeof(DataGridLength), DataGridLength.Auto, Layout);
        /// <summary>
        /// Frozen counts default to 0 (nothing frozen) and are plain ints with no coercion, so a
        /// value larger than the number of columns or rows is stored unchanged.
        /// </summary>
        public static readonly DependencyProperty FrozenColumnCountProperty = Register("FrozenColumnCount", typeof(int), 0, Layout);
        public static readonly DependencyProperty FrozenTopRowsCountProperty = Register("FrozenTopRowsCount", typeof(int), 0, Layout);
        public static readonly DependencyProperty FrozenBottomRowsCountProperty = Register("FrozenBottomRowsCount", typeof(int), 0, Layout);
        public static readonly DependencyProperty GridLinesVisibilityProperty = Register("GridLinesVisibility", typeof(DataGridGridLinesVisibility), DataGridGridLinesVisibility.All, Layout);
        public static readonly DependencyProperty HeadersVisibilityProperty = Register("HeadersVisibility", typeof(DataGridHeadersVisibility), DataGridHeadersVisibility.All, Layout);
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = Register("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), ScrollBarVisibility.Auto, Layout);
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = Register("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), ScrollBarVisibility.Auto, Layout);
        public static readonly DependencyProperty VerticalScrollStepProperty = Register("VerticalScrollStep", typeof(DataGridLength), DataGridLength.Auto, null);
        /// <summary>
        /// ScrollMode, IsLoading and VerticalScrollStep have no change callback here.
        /// </summary>
        public static readonly DependencyProperty ScrollModeProperty = Register("ScrollMode", typeof(DataGridScrollMode), DataGridScrollMode.RealTime, null);
        public static readonly DependencyProperty IsLoadingProperty = Register("IsLoading", typeof(bool), false, null);
        public static readonly DependencyProperty IsReadOnlyProperty = Register("IsReadOnly", typeof(bool), false, Rebuild);
        public static readonly DependencyProperty NewRowVisibilityProperty = Register("NewRowVisibility", typeof(DataGridNewRowVisibility), DataGridNewRowVisibility.Bottom, Rebuild);
        public static readonly DependencyProperty RowDetailsTemplateProperty = Register("RowDetailsTemplate", typeof(DataTemplate), null, Layout);
        public static readonly DependencyProperty RowDetailsVisibilityModeProperty = Register("RowDetailsVisibilityMode", typeof(DataGridRowDetailsVisibilityMode), DataGridRowDetailsVisibilityMode.Collapsed, Layout);
        /// <summary>
        /// Changing SelectionMode calls ClearSelection, so rows selected under the old mode are not
        /// carried into the new one.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty = Register("SelectionMode", typeof(DataGridSelectionMode), DataGridSelectionMode.MultiRow, g => g.ClearSelection());
        /// <summary>
        /// SelectedIndex and SelectedItem are registered directly rather than through Register, but
        /// their callbacks likewise pass only the grid to the handler. The defaults, -1 and null,
        /// mean nothing is selected.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(C1DataGrid), new PropertyMetadata(-1, (d, e) => ((C1DataGrid)d).OnSelectedIndexChanged()));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(C1DataGrid), new PropertyMetadata(null, (d, e) => ((C1DataGrid)d).OnSelectedItemChanged()));
        public static readonly DependencyProperty ShowFluidMouseOverProperty = Register("ShowFluidMouseOver", typeof(bool), true, null);
        public static readonly DependencyProperty ShowGroupingPanelProperty = Register("ShowGroupingPanel", typeof(bool), false, null);
        public static readonly DependencyProperty ShowValidationIndicatorsProperty = Register("ShowValidationIndicators", typeof(bool), true, Layout);
        public static readonly DependencyProperty ShowVerticalFreezingSeparatorProperty = Register("ShowVerticalFreezingSeparator", typeof(bool), true, Layout);
        public static readonly DependencyProperty VerticalFreezingSeparatorWidthProperty = Register("VerticalFreezingSeparatorWidth", typeof(double), 4.0, Layout);
        /// <summary>
        /// The brushes default to null and register no change callback, so changing one starts no
        /// relayout from this class.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty = Register("HeaderBackground", typeof(Brush), null, null);
        public static readonly DependencyProperty HeaderForegroundProperty = Register("HeaderForeground", typeof(Brush), null, null);
        public static readonly DependencyProperty RowBackgroundProperty = Register("RowBackground", typeof(Brush), null, null);
        public static readonly DependencyProperty RowForegroundProperty = Register("RowForeground", typeof(Brush), null, null);
        public static readonly DependencyProperty AlternatingRowBackgroundProperty = Register("AlternatingRowBackground", typeof(Brush), null, null);
        public static readonly DependencyProperty AlternatingRowForegroundProperty = Register("AlternatingRowForeground", typeof(Brush), null, null);
        public static readonly DependencyProperty MouseOverBrushProperty = Register("MouseOverBrush", typeof(Brush), null, null);
        public static readonly DependencyProperty PressedBrushProperty = Register("PressedBrush", typeof(Brush), null, null);
        public static readonly DependencyProperty SelectedBackgroundProperty = Register("SelectedBackground", typeof(Brush), null, null);
        public static readonly DependencyProperty HorizontalGridLinesBrushProperty = Register("HorizontalGridLinesBrush", typeof(Brush), null, null);
        public static readonly DependencyProperty VerticalGridLinesBrushProperty = Register("VerticalGridLinesBrush", typeof(Brush), null, null);
        /// <summary>
        /// Unlike brushes, a change of any of the three styles relayouts the parts.
        /// </summary>
        public static readonly DependencyProperty ColumnHeaderStyleProperty = Register("ColumnHeaderStyle", typeof(Style), null, Layout);
        public static readonly DependencyProperty CellStyleProperty = Register("CellStyle", typeof(Style), null, Layout);
        public static readonly DependencyProperty RowStyleProperty = Register("RowStyle", typeof(Style), null, Layout);

        #endregion

        /// <summary>
        /// The collections are readonly and created with the grid, so a reference taken from
        /// Columns, Rows, TopRows or BottomRows stays the grid's live collection for its lifetime.
        /// </summary>
        private readonly DataGridColumnCollection _columns = new DataGridColumnCollection();
        private readonly DataGridRowCollection _rows = new DataGridRowCollection();
        private readonly DataGridRowCollection _topRows = new DataGridRowCollection();
        private readonly DataGridRowCollection _bottomRows = new DataGridRowCollection();
        /// <summary>
        /// Assigned in the constructor because both need this grid instance, which a field
        /// initializer cannot reference.
        /// </summary>
        private readonly DataGridSelection _selection;
        private readonly DataGridViewport _viewport;

        static C1DataGrid()
        {
            // Points the default style key at C1DataGrid so the theme style for this type supplies
            // the template with the named parts listed on the class. Without this, the control
            // would get the base class's default style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1DataGrid), new FrameworkPropertyMetadata(typeof(C1DataGrid)));
        }

        /// <summary>
        /// The selection and viewport are created before any collection handler is hooked up. Rows
        /// itself gets no handler here; only Columns, TopRows and BottomRows are watched.
        /// </summary>
        public C1DataGrid()
        {
            _selection = new DataGridSelection(this);
            _viewport = new DataGridViewport(this);
            _columns.CollectionChanged += OnColumnsChanged;
            // The handlers ignore the event arguments: an add, remove, move or reset in TopRows or
            // BottomRows all lead to one full RebuildRows.
            _topRows.CollectionChanged += (s, e) => RebuildRows();
            _bottomRows.CollectionChanged += (s, e) => RebuildRows();
            // Lets the grid itself take keyboard focus, not only the editors inside it.
            Focusable = true;
        }

        #region events

        /// <summary>Raised before the grid makes a row; a handler may hand in its own row.</summary>
        public event EventHandler<DataGridCreatingRowEventArgs> CreatingRow;

        /// <summary>Raised after an edit of a row has been written to its item.</summary>
        public event EventHandler<DataGridRowEventArgs> CommittedRowEdit;

        /// <summary>Raised before an edit of a row is written to its item; a handler may cancel it.</summary>
        public event EventHandler<DataGridEditingRowEventArgs> CommittingRowEdit;

        /// <summary>Raised when a cell comes into view (its presenter shows the cell).</summary>
        public event EventHandler<DataGridCellEventArgs> LoadedCellPresenter;

        /// <summary>Raised when a cell leaves the view (before its presenter is kept for reuse).</summary>
        public event EventHandler<DataGridCellEventArgs> UnloadedCellPresenter;

        /// <summary>Raised the first time a column's filter is shown; a handler may hand in another filter.</summary>
        public event EventHandler<DataGridColumnEditableValueEventArgs<IDataGridFilter>> FilterLoading;

        /// <summary>Raised each time a column's filter drop-down opens.</summary>
        public event EventHandler<DataGridColumnValueEventArgs<IDataGridFilter>> FilterOpened;

        public event EventHandler<DataGridSelectionChangedEventArgs> SelectionChanged;

        /// <summary>Raised for each column made for a property of the items.</summary>
        public event EventHandler<DataGridAutoGeneratingColumnEventArgs> AutoGeneratingColumn;

        /// <summary>Raised when the columns for the items' properties have been made.</summary>
        public event EventHandler AutoGeneratedColumns;

        #endregion

        #region properties

        /// <summary>
        /// These wrappers only read and write the dependency properties. XAML and bindings set the
        /// properties directly, so logic placed in a setter here would be skipped; change handling
        /// belongs in the registered callbacks.
        /// </summary>
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public bool AutoGenerateColumns { get { return (bool)GetValue(AutoGenerateColumnsProperty); } set { SetValue(AutoGenerateColumnsProperty, value); } }
        public bool CanUserAddRows { get { return (bool)GetValue(CanUserAddRowsProperty); } set { SetValue(CanUserAddRowsProperty, value); } }
        public bool CanUserEditRows { get { return (bool)GetValue(CanUserEditRowsProperty); } set { SetValue(CanUserEditRowsProperty, value); } }
        public bool CanUserFilter { get { return (bool)GetValue(CanUserFilterProperty); } set { SetValue(CanUserFilterProperty, value); } }
        /// <summary>
        /// Lets CanUserFreezeColumns be written as text in XAML, converted by
        /// DataGridColumnFreezingTypeConverter.
        /// </summary>
        [TypeConverter(typeof(DataGridColumnFreezingTypeConverter))]
        public DataGridColumnFreezing CanUserFreezeColumns { get { return (DataGridColumnFreezing)GetValue(CanUserFreezeColumnsProperty); } set { SetValue(CanUserFreezeColumnsProperty, value); } }
        public bool CanUserGroup { get { return (bool)GetValue(CanUserGroupProperty); } set { SetValue(CanUserGroupProperty, value); } }
        public bool CanUserRemoveRows { get { return (bool)GetValue(CanUserRemoveRowsProperty); } set { SetValue(CanUserRemoveRowsProperty, value); } }
        public bool CanUserReorderColumns { get { return (bool)GetValue(CanUserReorderColumnsProperty); } set { SetValue(CanUserReorderColumnsProperty, value); } }
        public bool CanUserResizeColumns { get { return (bool)GetValue(CanUserResizeColumnsProperty); } set { SetValue(CanUserResizeColumnsProperty, value); } }
        public bool CanUserResizeRows { get { return (bool)GetValue(CanUserResizeRowsProperty); } set { SetValue(CanUserResizeRowsProperty, value); } }
        public bool CanUserSort { get { return (bool)GetValue(CanUserSortProperty); } set { SetValue(CanUserSortProperty, value); } }
        public bool CanUserToggleDetails { get { return (bool)GetValue(CanUserToggleDetailsProperty); } set { SetValue(CanUserToggleDetailsProperty, value); } }
        public DataGridColumnHeaderClickAction ColumnHeaderClickAction { get { return (DataGridColumnHeaderClickAction)GetValue(ColumnHeaderClickActionProperty); } set { SetValue(ColumnHeaderClickActionProperty, value); } }
        public double ColumnHeaderHeight { get { return (double)GetValue(ColumnHeaderHeightProperty); } set { SetValue(ColumnHeaderHeightProperty, value); } }
        /// <summary>The width of the columns whose own is not set.</summary>
        public DataGridLength ColumnWidth { get { return (DataGridLength)GetValue(ColumnWidthProperty); } set { SetValue(ColumnWidthProperty, value); } }
        public double MinColumnWidth { get { return (double)GetValue(MinColumnWidthProperty); } set { SetValue(MinColumnWidthProperty, value); } }
        public double MaxColumnWidth { get { return (double)GetValue(MaxColumnWidthProperty); } set { SetValue(MaxColumnWidthProperty, value); } }
        public DataGridLength RowHeight { get { return (DataGridLength)GetValue(RowHeightProperty); } set { SetValue(RowHeightProperty, value); } }
        public double MinRowHeight { get { return (double)GetValue(MinRowHeightProperty); } set { SetValue(MinRowHeightProperty, value); } }
        public double MaxRowHeight { get { return (double)GetValue(MaxRowHeightProperty); } set { SetValue(MaxRowHeightProperty, value); } }
        public DataGridLength GroupRowHeight { get { return (DataGridLength)GetValue(GroupRowHeightProperty); } set { SetValue(GroupRowHeightProperty, value); } }
        public double RowHeaderWidth { get { return (double)GetValue(RowHeaderWidthProperty); } set { SetValue(RowHeaderWidthProperty, value); } }
        /// <summary>The indentation of each level of groups.</summary>
        public double IndentWidth { get { return (double)GetValue(IndentWidthProperty); } set { SetValue(IndentWidthProperty, value); } }
        /// <summary>The width of the area before the columns where grouped rows are indented (Auto: an indentation per grouped column).</summary>
        public DataGridLength LeadingColumnWidth { get { return (DataGridLength)GetValue(LeadingColumnWidthProperty); } set { SetValue(LeadingColumnWidthProperty, value); } }
        public int FrozenColumnCount { get { return (int)GetValue(FrozenColumnCountProperty); } set { SetValue(FrozenColumnCountProperty, value); } }
        public int FrozenTopRowsCount { get { return (int)GetValue(FrozenTopRowsCountProperty); } set { SetValue(FrozenTopRowsCountProperty, value); } }
        public int FrozenBottomRowsCount { get { return (int)GetValue(FrozenBottomRowsCountProperty); } set { SetValue(FrozenBottomRowsCountProperty, value); } }
        public DataGridGridLinesVisibility GridLinesVisibility { get { return (DataGridGridLinesVisibility)GetValue(GridLinesVisibilityProperty); } set { SetValue(GridLinesVisibilityProperty, value); } }
        public DataGridHeadersVisibility HeadersVisibility { get { return (DataGridHeadersVisibility)GetValue(HeadersVisibilityProperty); } set { SetValue(HeadersVisibilityProperty, value); } }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); } set { SetValue(HorizontalScrollBarVisibilityProperty, value); } }
        public ScrollBarVisibility VerticalScrollBarVisibility { get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); } set { SetValue(VerticalScrollBarVisibilityProperty, value); } }
        /// <summary>How far a wheel notch scrolls (Auto: a row).</summary>
        public DataGridLength VerticalScrollStep { get { return (DataGridLength)GetValue(VerticalScrollStepProperty); } set { SetValue(VerticalScrollStepProperty, value); } }
        public DataGridScrollMode ScrollMode { get { return (DataGridScrollMode)GetValue(ScrollModeProperty); } set { SetValue(ScrollModeProperty, value); } }
        /// <summary>Whether the items are being loaded (the grid shows that it is busy).</summary>
        public bool IsLoading { get { return (bool)GetValue(IsLoadingProperty); } set { SetValue(IsLoadingProperty, value); } }
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        public DataGridNewRowVisibility NewRowVisibility { get { return (DataGridNewRowVisibility)GetValue(NewRowVisibilityProperty); } set { SetValue(NewRowVisibilityProperty, value); } }
        public DataTemplate RowDetailsTemplate { get { return (DataTemplate)GetValue(RowDetailsTemplateProperty); } set { SetValue(RowDetailsTemplateProperty, value); } }
        public DataGridRowDetailsVisibilityMode RowDetailsVisibilityMode { get { return (DataGridRowDetailsVisibilityMode)GetValue(RowDetailsVisibilityModeProperty); } set { SetValue(RowDetailsVisibilityModeProperty, value); } }
        public DataGridSelectionMode SelectionMode { get { return (DataGridSelectionMode)GetValue(SelectionModeProperty); } set { SetValue(SelectionModeProperty, value); } }
        /// <summary>The index in Rows of the first selected row, or -1.</summary>
        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }
        /// <summary>The item of the first selected row, or null.</summary>
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public bool ShowFluidMouseOver { get { return (bool)GetValue(ShowFluidMouseOverProperty); } set { SetValue(ShowFluidMouseOverProperty, value); } }
        /// <summary>Whether the panel where columns are dropped to group by them is shown.</summary>
        public bool ShowGroupingPanel { get { return (bool)GetValue(ShowGroupingPanelProperty); } set { SetValue(ShowGroupingPanelProperty, value); } }
        public bool ShowValidationIndicators { get { return (bool)GetValue(ShowValidationIndicatorsProperty); } set { SetValue(ShowValidationIndicatorsProperty, value); } }
        public bool ShowVerticalFreezingSeparator { get { return (bool)GetValue(ShowVerticalFreezingSeparatorProperty); } set { SetValue(ShowVerticalFreezingSeparatorProperty, value); } }
        public double VerticalFreezingSeparatorWidth { get { return (double)GetValue(VerticalFreezingSeparatorWidthProperty); } set { SetValue(VerticalFreezingSeparatorWidthProperty, value); } }
        public Brush HeaderBackground { get { return (Brush)GetValue(HeaderBackgroundProperty); } set { SetValue(HeaderBackgroundProperty, value); } }
        public Brush HeaderForeground { get { return (Brush)GetValue(HeaderForegroundProperty); } set { SetValue(HeaderForegroundProperty, value); } }
        public Brush RowBackground { get { return (Brush)GetValue(RowBackgroundProperty); } set { SetValue(RowBackgroundProperty, value); } }
        public Brush RowForeground { get { return (Brush)GetValue(RowForegroundProperty); } set { SetValue(RowForegroundProperty, value); } }
        public Brush AlternatingRowBackground { get { return (Brush)GetValue(AlternatingRowBackgroundProperty); } set { SetValue(AlternatingRowBackgroundProperty, value); } }
        public Brush AlternatingRowForeground { get { return (Brush)GetValue(AlternatingRowForegroundProperty); } set { SetValue(AlternatingRowForegroundProperty, value); } }
        public Brush MouseOverBrush { get { return (Brush)GetValue(MouseOverBrushProperty); } set { SetValue(MouseOverBrushProperty, value); } }
        public Brush PressedBrush { get { return (Brush)GetValue(PressedBrushProperty); } set { SetValue(PressedBrushProperty, value); } }
        public Brush SelectedBackground { get { return (Brush)GetValue(SelectedBackgroundProperty); } set { SetValue(SelectedBackgroundProperty, value); } }
        public Brush HorizontalGridLinesBrush { get { return (Brush)GetValue(HorizontalGridLinesBrushProperty); } set { SetValue(HorizontalGridLinesBrushProperty, value); } }
        public Brush VerticalGridLinesBrush { get { return (Brush)GetValue(VerticalGridLinesBrushProperty); } set { SetValue(VerticalGridLinesBrushProperty, value); } }
        public Style ColumnHeaderStyle { get { return (Style)GetValue(ColumnHeaderStyleProperty); } set { SetValue(ColumnHeaderStyleProperty, value); } }
        public Style CellStyle { get { return (Style)GetValue(CellStyleProperty); } set { SetValue(CellStyleProperty, value); } }
        public Style RowStyle { get { return (Style)GetValue(RowStyleProperty); } set { SetValue(RowStyleProperty, value); } }

        public DataGridColumnCollection Columns
        {
            // Returns the same collection object on every read. Adding, removing or replacing
            // columns reaches OnColumnsChanged through the constructor's subscription.
            get { return _columns; }
        }

        /// <summary>All the rows, in the order they are shown: TopRows, the groups and items (with the new row), BottomRows.</summary>
        public DataGridRowCollection Rows
        {
            get { return _rows; }
        }

        /// <summary>Rows of the application above the items (summary or filter rows).</summary>
        public DataGridRowCollection TopRows
        {
            get { return _topRows; }
        }

        /// <summary>Rows of the application below the items.</summary>
        public DataGridRowCollection BottomRows
        {
            get { return _bottomRows; }
        }

        public DataGridSelection Selection
        {
            // The one selection object built in the constructor; SelectedItems below is derived
            // from its SelectedRows.
            get { return _selection; }
        }

        public DataGridViewport Viewport
        {
            get { return _viewport; }
        }

        /// <summary>The items of the selected rows.</summary>
        public IList<object> SelectedItems
        {
            // Built fresh on each read. Only selected rows whose Type is Item contribute their
            // DataItem, so selected rows of any other type add nothing. The result is a new list:
            // adding to it selects nothing. Example: one selected row of another type plus two
            // selected Item rows give a list of two data items, in the order SelectedRows yields
            // them.
            get { return _selection.SelectedRows.Where(r => r.Type == DataGridRowType.Item).Select(r => r.DataItem).ToList(); }
        }

        /// <summary>The columns in display order, the hidden ones left out.</summary>
        internal IList<DataGridColumn> DisplayedColumns
        {
            // Keeps only columns whose Visibility is Visible, so Hidden and Collapsed columns both
            // drop out, then sorts by DisplayIndex. OrderBy is stable, so columns with equal
            // DisplayIndex keep their collection order. Example: A (DisplayIndex 2), B (0,
            // Collapsed), C (1) give C, A.
            get { return _columns.Where(c => c.Visibility == Visibility.Visible).OrderBy(c => c.DisplayIndex).ToList(); }
        }

        /// <summary>The area of the rows, in the grid's coordinates.</summary>
        public Rect BodyRect
        {
            get
            {
                // With no rows panel, or while it is not visible, there is no body area, and
                // Rect.Empty is returned rather than a zero-sized rectangle at the origin.
                if (_rowsPanel == null || !_rowsPanel.IsVisible)
                    return Rect.Empty;
                // Maps the panel's own bounds, from (0,0) to its RenderSize, into grid
                // coordinates, so the offset caused by headers, the grouping panel or borders is
                // included.
                return _rowsPanel.TransformToAncestor(this).TransformBounds(new Rect(_rowsPanel.RenderSize));
            }
        }

        /// <summary>Whether the grid or one of its parts has the keyboard focus.</summary>
        public bool Focused
        {
            // Based on IsKeyboardFocusWithin, so focus in an editor inside a cell counts as well
            // as focus on the grid element itself.
            get { return IsKeyboardFocusWithin; }
        }

        #endregion

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Asks AutomationPeerFactory for a peer first and falls back to the base control's
            // peer when that returns null.
            return AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1DataGrid)) ?? base.OnCreateAutomationPeer();
        }
    }
}
