/*
 * Shows rows, cells and headers and turns mouse input on them into grid calls. A row presenter
 * copies its row's state into dependency properties for its template, and keeps a cell presenter
 * per column in view, loaded from the grid and returned to it when removed. A cell presenter swaps
 * its content for an editing element between BeginEdit and EndEdit, keeping the display content to
 * rebind afterwards. A column header presenter captures the mouse on press and decides on release
 * whether the gesture was a drag or a click, which sorts, turns a group's direction or selects.
 * The grouping presenter rebuilds its header presenters in grouping mode on each Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace FennoRa.DataGrid
{
    /// <summary>
    /// Shows a row: its cells (in the Cells part) and its details. The grid reuses presenters
    /// between rows of the same kind as they scroll in and out of view.
    /// </summary>
    [TemplatePart(Name = "Cells", Type = typeof(DataGridCellsPanel))]
    [TemplatePart(Name = "Details", Type = typeof(DataGridDetailsPresenter))]
    public class DataGridRowPresenter : Control
    {
        /// <summary>
        /// Dependency properties set from the row's state for the template to react to;
        /// ShowHorizontalGridLine starts true.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(DataGridRowPresenter), new PropertyMetadata(false));
        public static readonly DependencyProperty IsAlternateProperty = DependencyProperty.Register("IsAlternate", typeof(bool), typeof(DataGridRowPresenter), new PropertyMetadata(false));
        public static readonly DependencyProperty IsCurrentProperty = DependencyProperty.Register("IsCurrent", typeof(bool), typeof(DataGridRowPresenter), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowHorizontalGridLineProperty = DependencyProperty.Register("ShowHorizontalGridLine", typeof(bool), typeof(DataGridRowPresenter), new PropertyMetadata(true));

        /// <summary>
        /// Cell presenters of this row, one per column in view where the row has a cell; the cells
        /// panel measures and arranges these.
        /// </summary>
        private readonly Dictionary<DataGridColumn, DataGridCellPresenter> _cells = new Dictionary<DataGridColumn, DataGridCellPresenter>();
        private DataGridCellsPanel _cellsPanel;
        /// <summary>
        /// Optional template part; when it is missing, details are not shown and DetailsHeight is
        /// 0.
        /// </summary>
        private DataGridDetailsPresenter _details;
        private DataGridRow _row;

        public DataGridRowPresenter()
        {
            DefaultStyleKey = typeof(DataGridRowPresenter);
        }

        public bool IsSelected { get { return (bool)GetValue(IsSelectedProperty); } set { SetValue(IsSelectedProperty, value); } }
        /// <summary>Whether the row takes the alternating colours (every second row of its group).</summary>
        public bool IsAlternate { get { return (bool)GetValue(IsAlternateProperty); } set { SetValue(IsAlternateProperty, value); } }
        public bool IsCurrent { get { return (bool)GetValue(IsCurrentProperty); } set { SetValue(IsCurrentProperty, value); } }
        public bool ShowHorizontalGridLine { get { return (bool)GetValue(ShowHorizontalGridLineProperty); } set { SetValue(ShowHorizontalGridLineProperty, value); } }

        public C1DataGrid DataGrid { get; internal set; }

        /// <summary>The row shown, or null while the presenter is kept for reuse.</summary>
        public DataGridRow Row
        {
            get { return _row; }
            internal set { _row = value; }
        }

        internal object RecyclingKey { get; set; }

        /// <summary>The presenter of the row's cell in a column, while it is in view.</summary>
        public DataGridCellPresenter this[DataGridColumn column]
        {
            get
            {
                DataGridCellPresenter cell;
                return column != null && _cells.TryGetValue(column, out cell) ? cell : null;
            }
        }

        internal IEnumerable<DataGridCellPresenter> CellPresenters
        {
            get { return _cells.Values; }
        }

        internal double DetailsHeight
        {
            // The rows panel subtracts this from the row's height to get the height without
            // details.
            get { return _details != null && _details.Visibility == Visibility.Visible ? _details.DesiredSize.Height : 0; }
        }

        public override void OnApplyTemplate()
        {
            // Cells of the old template belong to the old cells panel, so they are removed and
            // given back before the new parts are found; the next measure of the new cells panel
            // loads them again.
            ClearCells();
            base.OnApplyTemplate();
            _cellsPanel = GetTemplateChild("Cells") as DataGridCellsPanel;
            _details = GetTemplateChild("Details") as DataGridDetailsPresenter;
            // State is applied after the parts are found, so the new details part gets it.
            UpdateState();
        }

        /// <summary>Called when the presenter starts showing its row.</summary>
        protected internal virtual void Load()
        {
            UpdateState();
        }

        /// <summary>Called when the presenter stops showing its row (before it is kept for reuse).</summary>
        protected internal virtual void Unload()
        {
        }

        /// <summary>Updates what shows the row's state: selection, alternation, details.</summary>
        internal virtual void UpdateState()
        {
            var row = _row;
            var grid = DataGrid;
            if (row == null || grid == null)
                return;
            IsSelected = row.IsSelected;
            IsCurrent = grid.CurrentRow == row;
            // Only item rows alternate: LocalIndex 0, 2, 4 are not alternate, 1, 3, 5 are.
            IsAlternate = row.Type == DataGridRowType.Item && row.LocalIndex % 2 == 1;
            ShowHorizontalGridLine = (grid.GridLinesVisibility & DataGridGridLinesVisibility.Horizontal) != 0;
            if (_details != null)
            {
                // Details show only with a template and for an item row, when the row asks for
                // them, the grid shows them always, or the grid shows them for selected rows and
                // this one is selected. IsSelected is set just above, so the order of these steps
                // matters.
                bool show = grid.RowDetailsTemplate != null && row.Type == DataGridRowType.Item &&
                    (row.DetailsVisibility == Visibility.Visible || grid.RowDetailsVisibilityMode == DataGridRowDetailsVisibilityMode.Visible ||
                     (grid.RowDetailsVisibilityMode == DataGridRowDetailsVisibilityMode.VisibleWhenSelected && IsSelected));
                _details.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                // Template and content are cleared while details are hidden, so hidden details
                // hold no content.
                _details.ContentTemplate = show ? grid.RowDetailsTemplate : null;
                _details.Content = show ? row.DataItem : null;
            }
            foreach (var cell in _cells.Values)
                cell.UpdateState();
        }

        /// <summary>Gives the cells panel a cell presenter for each column in view where the row has a cell.</summary>
        internal void EnsureCells(DataGridCellsPanel panel)
        {
            var grid = DataGrid;
            // Removes cells whose column belongs to another grid, left the view, or no longer has
            // a cell in this row; the keys are copied because RemoveCell changes the dictionary.
            // The row must be set, which the cells panel checks before calling.
            foreach (var column in _cells.Keys.Where(c => c.DataGrid != grid || !grid.IsColumnInView(c) || !_row.HasCellPresenter(c)).ToList())
                RemoveCell(column);
            // Cells are added in the order of the displayed columns and only for columns that have
            // none yet.
            foreach (var column in grid.DisplayedColumns)
            {
                if (_cells.ContainsKey(column) || !grid.IsColumnInView(column) || !_row.HasCellPresenter(column))
                    continue;
                var cell = grid.LoadCellPresenter(_row, column);
                _cells[column] = cell;
                panel.Children.Add(cell);
            }
        }

        internal void RemoveCell(DataGridColumn column)
        {
            DataGridCellPresenter cell;
            if (!_cells.TryGetValue(column, out cell))
                return;
            _cells.Remove(column);
            // The cell is removed from whatever panel holds it, which after a template change can
            // be the old cells panel.
            var panel = VisualTreeHelper.GetParent(cell) as Panel;
            if (panel != null)
                panel.Children.Remove(cell);
            if (DataGrid != null)
                DataGrid.UnloadCellPresenter(cell);
        }

        internal void ClearCells()
        {
            foreach (var column in _cells.Keys.ToList())
                RemoveCell(column);
        }

        /// <summary>Binds the content of the cells (of a column, or all) to the row anew.</summary>
        internal void RebindCells(DataGridColumn column)
        {
            // A null column rebinds every cell of the row.
            foreach (var cell in _cells.Values.Where(c => column == null || c.Column == column))
                cell.Rebind();
        }

        internal void InvalidateCells()
        {
            // Both the cells panel and the presenter are invalidated, so the cells and the row
            // height are measured again.
            if (_cellsPanel != null)
                _cellsPanel.InvalidateMeasure();
            InvalidateMeasure();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Clicks on cells of item and new rows are handled by the cell presenter first, so
            // this mostly sees clicks elsewhere on the row. Only item rows are selected; Ctrl and
            // Shift are passed on as the two flags.
            if (!e.Handled && DataGrid != null && _row != null && _row.Type == DataGridRowType.Item)
            {
                DataGrid.SelectRow(_row, (Keyboard.Modifiers & ModifierKeys.Control) != 0, (Keyboard.Modifiers & ModifierKeys.Shift) != 0);
                e.Handled = true;
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return AutomationPeerFactory.CreateAutomationPeer(this, typeof(DataGridRowPresenter)) ?? base.OnCreateAutomationPeer();
        }
    }

    /// <summary>A row presenter that shows the mouse over it and its selection (rows of the application, such as the summary row).</summary>
    public class DataGridSelectableRowPresenter : DataGridRowPresenter
    {
        public DataGridSelectableRowPresenter()
        {
            DefaultStyleKey = typeof(DataGridSelectableRowPresenter);
        }
    }

    /// <summary>The presenter of the new row.</summary>
    public class DataGridNewRowPresenter : DataGridRowPresenter
    {
        public DataGridNewRowPresenter()
        {
            DefaultStyleKey = typeof(DataGridNewRowPresenter);
        }
    }

    /// <summary>
    /// Shows a group row: the button that collapses and expands the group (the ToggleButton part)
    /// and the group's text, indented by the group's level.
    /// </summary>
    [TemplatePart(Name = "ToggleButton", Type = typeof(DataGridToggleGroupButton))]
    public class DataGridGroupRowPresenter : DataGridRowPresenter
    {
        public static readonly DependencyProperty GroupTextProperty = DependencyProperty.Register("GroupText", typeof(string), typeof(DataGridGroupRowPresenter), new PropertyMetadata(null));
        public static readonly DependencyProperty IndentProperty = DependencyProperty.Register("Indent", typeof(Thickness), typeof(DataGridGroupRowPresenter), new PropertyMetadata(default(Thickness)));
        public static readonly DependencyProperty IsCollapsedProperty = DependencyProperty.Register("IsCollapsed", typeof(bool), typeof(DataGridGroupRowPresenter), new PropertyMetadata(false));

        private DataGridToggleGroupButton _toggle;

        public DataGridGroupRowPresenter()
        {
            DefaultStyleKey = typeof(DataGridGroupRowPresenter);
        }

        public string GroupText { get { return (string)GetValue(GroupTextProperty); } set { SetValue(GroupTextProperty, value); } }
        /// <summary>The margin that indents the group's header by its level.</summary>
        public Thickness Indent { get { return (Thickness)GetValue(IndentProperty); } set { SetValue(IndentProperty, value); } }
        public bool IsCollapsed { get { return (bool)GetValue(IsCollapsedProperty); } set { SetValue(IsCollapsedProperty, value); } }

        /// <summary>
        /// Unhooks the old toggle button before the template changes, so a discarded button no
        /// longer toggles the group.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (_toggle != null)
                _toggle.Click -= OnToggle;
            base.OnApplyTemplate();
            _toggle = GetTemplateChild("ToggleButton") as DataGridToggleGroupButton;
            if (_toggle != null)
                _toggle.Click += OnToggle;
        }

        private void OnToggle(object sender, RoutedEventArgs e)
        {
            // Changes the group row itself; the presenter's IsCollapsed follows on its next
            // UpdateState.
            var group = Row as DataGridGroupRow;
            if (group != null)
                group.IsCollapsed = !group.IsCollapsed;
        }

        internal override void UpdateState()
        {
            base.UpdateState();
            var group = Row as DataGridGroupRow;
            if (group == null || DataGrid == null)
                return;
            GroupText = group.GetGroupText();
            IsCollapsed = group.IsCollapsed;
            // Example: a group at Level 2 with IndentWidth 16 gets a left margin of 32.
            Indent = new Thickness(group.Level * DataGrid.IndentWidth, 0, 0, 0);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // A double click toggles the group. The base is not called and every left press is
            // marked handled, so a group row is never selected by the row presenter's click
            // handling.
            if (e.ClickCount == 2)
                OnToggle(this, e);
            e.Handled = true;
        }
    }

    /// <summary>The button of a group row that collapses and expands the group.</summary>
    public class DataGridToggleGroupButton : ToggleButton
    {
        public DataGridToggleGroupButton()
        {
            DefaultStyleKey = typeof(DataGridToggleGroupButton);
        }
    }

    /// <summary>Shows the details of a row (the grid's RowDetailsTemplate) under its cells.</summary>
    public class DataGridDetailsPresenter : ContentControl
    {
        public DataGridDetailsPresenter()
        {
            DefaultStyleKey = typeof(DataGridDetailsPresenter);
        }
    }

    /// <summary>
    /// Shows a cell: the content its row makes for the column (or the editing element while the
    /// cell is edited), its selection and whether it is the current cell.
    /// </summary>
    public class DataGridCellPresenter : ContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(DataGridCellPresenter), new PropertyMetadata(false));
        public static readonly DependencyProperty IsCurrentProperty = DependencyProperty.Register("IsCurrent", typeof(bool), typeof(DataGridCellPresenter), new PropertyMetadata(false));
        public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register("IsEditing", typeof(bool), typeof(DataGridCellPresenter), new PropertyMetadata(false));
        public static readonly DependencyProperty HasErrorProperty = DependencyProperty.Register("HasError", typeof(bool), typeof(DataGridCellPresenter), new PropertyMetadata(false));

        /// <summary>
        /// Holds the cell's normal content while the editing element sits in Content; null when not
        /// editing.
        /// </summary>
        private object _displayContent;

        public DataGridCellPresenter()
        {
            DefaultStyleKey = typeof(DataGridCellPresenter);
        }

        public bool IsSelected { get { return (bool)GetValue(IsSelectedProperty); } set { SetValue(IsSelectedProperty, value); } }
        public bool IsCurrent { get { return (bool)GetValue(IsCurrentProperty); } set { SetValue(IsCurrentProperty, value); } }
        public bool IsEditing { get { return (bool)GetValue(IsEditingProperty); } set { SetValue(IsEditingProperty, value); } }
        /// <summary>Whether an error of the row names the cell's column (shown when the grid shows validation).</summary>
        public bool HasError { get { return (bool)GetValue(HasErrorProperty); } set { SetValue(HasErrorProperty, value); } }

        public C1DataGrid DataGrid { get; internal set; }

        /// <summary>The cell shown, or null while the presenter is kept for reuse.</summary>
        public DataGridCell Cell { get; internal set; }

        public DataGridRow Row
        {
            // Row and Column come from Cell, so both are null while the presenter is kept for
            // reuse.
            get { return Cell != null ? Cell.Row : null; }
        }

        public DataGridColumn Column
        {
            get { return Cell != null ? Cell.Column : null; }
        }

        internal object ContentRecyclingKey { get; set; }

        /// <summary>The element that edits the cell while it is edited.</summary>
        public FrameworkElement EditingElement
        {
            get { return IsEditing ? Content as FrameworkElement : null; }
        }

        internal void UpdateState()
        {
            var cell = Cell;
            if (cell == null || DataGrid == null)
                return;
            // Selection and current state come from the grid's selection and current cell.
            IsSelected = DataGrid.Selection.IsSelected(cell);
            IsCurrent = cell.Equals(DataGrid.CurrentCell);
            var name = cell.Column.Name;
            // Each error's ColumnNames is split at commas and trimmed, and matched by exact,
            // case-sensitive name. Example: "Name, Price" marks the cell in column Price; errors
            // with no ColumnNames mark no cell.
            HasError = DataGrid.ShowValidationIndicators && cell.Row.Errors.Any(e => e.ColumnNames != null && e.ColumnNames.Split(',').Any(n => n.Trim() == name));
            // Only a right border is drawn, 1 pixel wide when vertical grid lines are on.
            BorderThickness = new Thickness(0, 0, (DataGrid.GridLinesVisibility & DataGridGridLinesVisibility.Vertical) != 0 ? 1 : 0, 0);
        }

        internal void BeginEdit(FrameworkElement editingElement)
        {
            // The display content is kept so EndEdit can put it back.
            _displayContent = Content;
            Content = editingElement;
            IsEditing = true;
            // Focus is posted to the dispatcher rather than set at once, after the editing element
            // has been put in Content.
            Dispatcher.BeginInvoke(new Action(() => editingElement.Focus()));
        }

        internal void EndEdit()
        {
            // The display content is restored and bound again, so it shows the value as it is
            // after the edit.
            Content = _displayContent;
            _displayContent = null;
            IsEditing = false;
            Rebind();
        }

        internal void Rebind()
        {
            // While editing, the kept display content is rebound rather than the editing element.
            var content = (IsEditing ? _displayContent : Content) as FrameworkElement;
            if (content == null || Cell == null)
                return;
            Cell.Row.UnbindCellContent(content, Cell.Column);
            Cell.Row.BindCellContent(content, Cell.Column);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Presses are ignored while editing, so they reach the editing element.
            if (e.Handled || Cell == null || DataGrid == null || IsEditing)
                return;
            if (Cell.Row.Type == DataGridRowType.Item || Cell.Row.Type == DataGridRowType.New)
            {
                // The grid takes keyboard focus before selecting, with Ctrl and Shift passed as
                // the two flags.
                DataGrid.Focus();
                DataGrid.Select(Cell, (Keyboard.Modifiers & ModifierKeys.Control) != 0, (Keyboard.Modifiers & ModifierKeys.Shift) != 0);
                // A double click begins editing; in the new row, any click does.
                if (e.ClickCount == 2 || Cell.Row.Type == DataGridRowType.New)
                    DataGrid.BeginEdit(Cell);
                e.Handled = true;
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return AutomationPeerFactory.CreateAutomationPeer(this, typeof(DataGridCellPresenter)) ?? base.OnCreateAutomationPeer();
        }
    }

    /// <summary>The frame that marks the current cell.</summary>
    public class DataGridFocusPresenter : Control
    {
        public DataGridFocusPresenter()
        {
            DefaultStyleKey = typeof(DataGridFocusPresenter);
            // Not hit-testable, so clicks pass through the frame to the cell under it.
            IsHitTestVisible = false;
        }
    }

    /// <summary>
    /// The line after the frozen columns; when the grid lets the user freeze columns, dragging it
    /// over the columns sets how many are frozen.
    /// </summary>
    public class DataGridVerticalFreezingSeparatorPresenter : Control
    {
        public DataGridVerticalFreezingSeparatorPresenter()
        {
            DefaultStyleKey = typeof(DataGridVerticalFreezingSeparatorPresenter);
        }

        public C1DataGrid DataGrid { get; internal set; }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Dragging is only possible when the grid lets the user freeze columns on the left;
            // capturing the mouse makes the release arrive here wherever it happens.
            if (DataGrid != null && DataGrid.CanUserFreezeColumns == DataGridColumnFreezing.Left)
            {
                CaptureMouse();
                e.Handled = true;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (!IsMouseCaptured)
                return;
            ReleaseMouseCapture();
            var grid = DataGrid;
            // X of the release in the rows panel, measured from where the columns start.
            double x = e.GetPosition(grid._rowsPanel).X - grid.LeadingWidth;
            // Counts columns whose middle lies left of the release; for scrolled columns the
            // horizontal offset is added to compare in content coordinates. Example: three columns
            // of 100 with no scroll and a release at 160 have middles 50, 150, 250, so 2 columns
            // become frozen.
            grid.FrozenColumnCount = grid.DisplayedColumns.Count(c => c.HorizontalOffset + c.ActualWidth / 2 < x + (grid.IsFrozen(c) ? 0 : grid.Viewport.HorizontalOffset));
            e.Handled = true;
        }
    }

    /// <summary>
    /// The header of a column: its header content, its sort direction, the button that opens its
    /// filter (FilterButton part) and the grip that resizes it (Resizer part). A click sorts by the
    /// column; dragging it moves it among the columns or, dropped on the grouping panel, groups by it.
    /// In the grouping panel, a click turns the group's direction and the Ungroup part ungroups.
    /// </summary>
    [TemplatePart(Name = "FilterButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "Resizer", Type = typeof(Thumb))]
    [TemplatePart(Name = "UngroupButton", Type = typeof(ButtonBase))]
    public class DataGridColumnHeaderPresenter : ContentControl
    {
        public static readonly DependencyProperty SortStateProperty = DependencyProperty.Register("SortState", typeof(DataGridSortDirection), typeof(DataGridColumnHeaderPresenter), new PropertyMetadata(DataGridSortDirection.None));
        public static readonly DependencyProperty IsFilteredProperty = DependencyProperty.Register("IsFiltered", typeof(bool), typeof(DataGridColumnHeaderPresenter), new PropertyMetadata(false));
        public static readonly DependencyProperty CanFilterProperty = DependencyProperty.Register("CanFilter", typeof(bool), typeof(DataGridColumnHeaderPresenter), new PropertyMetadata(false));
        public static readonly DependencyProperty IsGroupingHeaderProperty = DependencyProperty.Register("IsGroupingHeader", typeof(bool), typeof(DataGridColumnHeaderPresenter), new PropertyMetadata(false));

        private ButtonBase _filterButton;
        private ButtonBase _ungroupButton;
        private Thumb _resizer;
        /// <summary>
        /// Where the left press happened, or null when no press started on this header; _dragging
        /// turns true once the mouse has moved far enough.
        /// </summary>
        private Point? _pressed;
        private bool _dragging;
        private DataGridColumn _column;

        public DataGridColumnHeaderPresenter()
        {
            DefaultStyleKey = typeof(DataGridColumnHeaderPresenter);
        }

        public DataGridSortDirection SortState { get { return (DataGridSortDirection)GetValue(SortStateProperty); } set { SetValue(SortStateProperty, value); } }
        public bool IsFiltered { get { return (bool)GetValue(IsFilteredProperty); } set { SetValue(IsFilteredProperty, value); } }
        public bool CanFilter { get { return (bool)GetValue(CanFilterProperty); } set { SetValue(CanFilterProperty, value); } }
        /// <summary>Whether the header stands in the grouping panel (for a grouped column).</summary>
        public bool IsGroupingHeader { get { return (bool)GetValue(IsGroupingHeaderProperty); } set { SetValue(IsGroupingHeaderProperty, value); } }

        public C1DataGrid DataGrid { get; internal set; }

        public DataGridColumn Column
        {
            get { return _column; }
            internal set
            {
                // Setting the column refreshes the header at once.
                _column = value;
                Update();
            }
        }

        internal void Update()
        {
            var column = _column;
            if (column == null || DataGrid == null)
                return;
            // In the grouping panel, GroupHeader is shown, falling back to Header when it is null.
            Content = IsGroupingHeader ? column.GroupHeader ?? column.Header : column.Header;
            var style = column.GetColumnHeaderPresenterStyle();
            // A column's header style is applied only in the column header row; grouping headers
            // keep the default style.
            if (style != null && !IsGroupingHeader)
                Style = style;
            else
                ClearValue(StyleProperty);
            // In the grouping panel, the arrow shows the group's direction instead of the sort
            // direction.
            SortState = IsGroupingHeader ? column.GroupState : column.SortState;
            IsFiltered = column.FilterState != null;
            // Filtering needs the grid and the column to allow it, filtering allowed on the grid's
            // rows, and a filter member path; grouping headers never offer it.
            CanFilter = !IsGroupingHeader && DataGrid.CanUserFilter && column.CanUserFilter && DataGrid.IsFilteringRowsAllowed && !string.IsNullOrEmpty(column.ActualFilterMemberPath);
        }

        public override void OnApplyTemplate()
        {
            // Handlers of the old template parts are removed before the new parts are found.
            if (_filterButton != null)
                _filterButton.Click -= OnFilterClick;
            if (_ungroupButton != null)
                _ungroupButton.Click -= OnUngroupClick;
            if (_resizer != null)
                _resizer.DragDelta -= OnResize;
            base.OnApplyTemplate();
            _filterButton = GetTemplateChild("FilterButton") as ButtonBase;
            _ungroupButton = GetTemplateChild("UngroupButton") as ButtonBase;
            _resizer = GetTemplateChild("Resizer") as Thumb;
            if (_filterButton != null)
                _filterButton.Click += OnFilterClick;
            if (_ungroupButton != null)
                _ungroupButton.Click += OnUngroupClick;
            if (_resizer != null)
                _resizer.DragDelta += OnResize;
        }

        private void OnFilterClick(object sender, RoutedEventArgs e)
        {
            if (_column != null && DataGrid != null)
                DataGrid.ShowFilter(_column, this);
        }

        private void OnUngroupClick(object sender, RoutedEventArgs e)
        {
            if (_column != null && DataGrid != null)
                DataGrid.GroupBy(_column, DataGridSortDirection.None, true);
        }

        private void OnResize(object sender, DragDeltaEventArgs e)
        {
            var column = _column;
            // Resizing needs the grid and the column to allow it and does nothing on grouping
            // headers.
            if (column == null || DataGrid == null || !DataGrid.CanUserResizeColumns || !column.CanUserResize || IsGroupingHeader)
                return;
            // Example: ActualWidth 120 and a change of -150 give max(MinWidth, -30), so the column
            // stops at MinWidth.
            column.Width = new DataGridLength(Math.Max(column.MinWidth, column.ActualWidth + e.HorizontalChange));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Handled || _column == null)
                return;
            // The press is recorded and the mouse captured, so moves and the release arrive even
            // outside the header.
            _pressed = e.GetPosition(this);
            _dragging = false;
            CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_pressed == null || _dragging)
                return;
            var delta = e.GetPosition(this) - _pressed.Value;
            // A move beyond the system's drag distance on either axis turns the press into a drag
            // for the rest of the gesture.
            if (Math.Abs(delta.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(delta.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                _dragging = true;
                Cursor = Cursors.Hand;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Only a release that follows a press on this header is handled.
            if (_pressed == null)
                return;
            _pressed = null;
            ReleaseMouseCapture();
            ClearValue(CursorProperty);
            var grid = DataGrid;
            var column = _column;
            if (grid == null || column == null)
                return;
            e.Handled = true;
            // A drag is handed to the grid as a drop; otherwise a grouping header turns its
            // group's direction (Ascending to Descending, anything else to Ascending), and a
            // column header sorts or selects, as the grid's click action says.
            if (_dragging)
                grid.OnColumnHeaderDropped(column, this, e);
            else if (IsGroupingHeader)
                grid.GroupBy(column, column.GroupState == DataGridSortDirection.Ascending ? DataGridSortDirection.Descending : DataGridSortDirection.Ascending, true);
            else if (grid.ColumnHeaderClickAction == DataGridColumnHeaderClickAction.Sort)
            {
                // Sorting flips Ascending to Descending and anything else to Ascending; Ctrl is
                // passed as the third argument.
                if (grid.CanUserSort && column.CanUserSort && grid.IsSortingRowsAllowed)
                    grid.SortBy(column, column.SortState == DataGridSortDirection.Ascending ? DataGridSortDirection.Descending : DataGridSortDirection.Ascending, (Keyboard.Modifiers & ModifierKeys.Control) != 0);
            }
            else if (column.IsSelectable)
            {
                // Selects the column's cell in the first item row; nothing happens when there is
                // no item row.
                var row = grid.Rows.FirstOrDefault(r => r.Type == DataGridRowType.Item);
                if (row != null)
                    grid.Select(new DataGridCell(row, column), (Keyboard.Modifiers & ModifierKeys.Control) != 0, (Keyboard.Modifiers & ModifierKeys.Shift) != 0);
            }
            // Cleared for the next press; OnMouseLeftButtonDown also clears it.
            _dragging = false;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return AutomationPeerFactory.CreateAutomationPeer(this, typeof(DataGridColumnHeaderPresenter)) ?? base.OnCreateAutomationPeer();
        }
    }

    /// <summary>The header of a row: it marks the current row and a row with errors; a click selects the row.</summary>
    public class DataGridRowHeaderPresenter : ContentControl
    {
        public static readonly DependencyProperty IsCurrentProperty = DependencyProperty.Register("IsCurrent", typeof(bool), typeof(DataGridRowHeaderPresenter), new PropertyMetadata(false));
        public static readonly DependencyProperty HasErrorsProperty = DependencyProperty.Register("HasErrors", typeof(bool), typeof(DataGridRowHeaderPresenter), new PropertyMetadata(false));

        public DataGridRowHeaderPresenter()
        {
            DefaultStyleKey = typeof(DataGridRowHeaderPresenter);
        }

        public bool IsCurrent { get { return (bool)GetValue(IsCurrentProperty); } set { SetValue(IsCurrentProperty, value); } }
        public bool HasErrors { get { return (bool)GetValue(HasErrorsProperty); } set { SetValue(HasErrorsProperty, value); } }

        /// <summary>The row whose header this is, or null while it is kept for reuse.</summary>
        public DataGridRow Row { get; internal set; }

        internal object RecyclingKey { get; set; }

        internal void UpdateState()
        {
            var row = Row;
            if (row == null || row.DataGrid == null)
                return;
            // State is read from the row's grid, so a header with no row or grid keeps its last
            // state.
            IsCurrent = row.DataGrid.CurrentRow == row;
            // Errors are marked only when the grid shows validation indicators.
            HasErrors = row.DataGrid.ShowValidationIndicators && row.Errors.Count > 0;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            var row = Row;
            // Only item rows are selected from their header.
            if (e.Handled || row == null || row.DataGrid == null || row.Type != DataGridRowType.Item)
                return;
            row.DataGrid.Focus();
            row.DataGrid.SelectRow(row, (Keyboard.Modifiers & ModifierKeys.Control) != 0, (Keyboard.Modifiers & ModifierKeys.Shift) != 0);
            e.Handled = true;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return AutomationPeerFactory.CreateAutomationPeer(this, typeof(DataGridRowHeaderPresenter)) ?? base.OnCreateAutomationPeer();
        }
    }

    /// <summary>
    /// The grouping panel over the headers: the headers of the grouped columns (GroupingPanel
    /// part), or a hint that columns are dropped there to group by them.
    /// </summary>
    [TemplatePart(Name = "GroupingPanel", Type = typeof(DataGridGroupingPanel))]
    public class DataGridGroupingPresenter : Control
    {
        public static readonly DependencyProperty HasGroupsProperty = DependencyProperty.Register("HasGroups", typeof(bool), typeof(DataGridGroupingPresenter), new PropertyMetadata(false));
        /// <summary>
        /// The hint text defaults to the library's resource string.
        /// </summary>
        public static readonly DependencyProperty EmptyTextProperty = DependencyProperty.Register("EmptyText", typeof(string), typeof(DataGridGroupingPresenter), new PropertyMetadata(FennoRa.DataGrid.Resources.FennoRa_DataGrid.GroupingPanel_Empty));

        private DataGridGroupingPanel _panel;

        public DataGridGroupingPresenter()
        {
            DefaultStyleKey = typeof(DataGridGroupingPresenter);
        }

        public bool HasGroups { get { return (bool)GetValue(HasGroupsProperty); } set { SetValue(HasGroupsProperty, value); } }
        public string EmptyText { get { return (string)GetValue(EmptyTextProperty); } set { SetValue(EmptyTextProperty, value); } }

        public C1DataGrid DataGrid
        {
            get { return TemplatedParent as C1DataGrid; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _panel = GetTemplateChild("GroupingPanel") as DataGridGroupingPanel;
            Update();
        }

        /// <summary>Shows the grouped columns' headers again.</summary>
        internal void Update()
        {
            var grid = DataGrid;
            if (grid == null || _panel == null)
                return;
            var grouped = grid.GroupedColumns;
            // HasGroups lets the template show either the headers or the hint.
            HasGroups = grouped.Length > 0;
            // The headers are built anew on each Update; the old presenters are discarded.
            _panel.Children.Clear();
            foreach (var column in grouped)
                _panel.Children.Add(new DataGridColumnHeaderPresenter { DataGrid = grid, IsGroupingHeader = true, Column = column });
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return AutomationPeerFactory.CreateAutomationPeer(this, typeof(DataGridGroupingPresenter)) ?? base.OnCreateAutomationPeer();
        }
    }
}
