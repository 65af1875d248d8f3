namespace FennoRa.FlexGrid
{
    /// <summary>
    /// Specifies behavior if new objects when a dragged row or column is dropped.
    /// </summary>
    public enum AllowDragging
    {
        /// <summary>
        /// Users may not drag any rows or columns.
        /// </summary>
        None = 0,
        /// <summary>
        /// Users may reorder columns but may not drag rows.
        /// </summary>
        Columns = 1,
        /// <summary>
        /// Users may reorder rows but may not drag columns.
        /// </summary>
        Rows = 2,
        /// <summary>
        /// Users may drag both rows and columns.
        /// </summary>
        Both = 3
    }
    /// <summary>
    /// Specifies whether and how cells may overlap with their neighbors.
    /// </summary>
    [System.Flags]
    public enum AllowMerging
    {
        /// <summary>
        /// Cells do not merge, even if they contain the same value.
        /// </summary>
        None,
        /// <summary>
        /// The grid merges cells containing the same value in <see cref="CellType.Cell"/> panel.
        /// </summary>
        Cells = 1,
        /// <summary>
        /// The grid merges cells in the <see cref="CellType.ColumnHeader"/> panel only when the column captions are identical.
        /// </summary>
        ColumnHeaders = 2,
        /// <summary>
        /// The grid merges cells in the <see cref="CellType.RowHeader"/> panel only when the row captions are identical.
        /// </summary>
        RowHeaders = 4,
        /// <summary>
        /// The grid merges cells in the header panels only when the column/row captions are identical.
        /// </summary>
        AllHeaders = ColumnHeaders | RowHeaders,
        /// <summary>
        /// The grid merges cells in all panels, but it not included merging in <see cref="CellType.ColumnFooter"/> panels.
        /// </summary>
        All = None | Cells | AllHeaders
    }
    /// <summary>
    /// Specifies behavior if users can resize columns and rows with the mouse.
    /// </summary>
    public enum AllowResizing
    {
        /// <summary>
        /// Users may not resize any rows or columns.
        /// </summary>
        None = 0,
        /// <summary>
        /// Users may resize columns but may not resize rows.
        /// </summary>
        Columns = 1,
        /// <summary>
        /// Users may resize rows but may not resize columns.
        /// </summary>
        Rows = 2,
        /// <summary>
        /// Users may resize both rows and columns.
        /// </summary>
        Both = 3
    }
    /// <summary>
    /// Specifies the type of cell.
    /// </summary>
    public enum CellType
    {
        /// <summary>
        /// No cell (may be returned by hit-test method).
        /// </summary>
        None,
        /// <summary>
        /// Cell in <see cref="C1FlexGrid.Cells"/> panel.
        /// </summary>
        Cell,
        /// <summary>
        /// Cell in <see cref="C1FlexGrid.ColumnHeader"/> panel.
        /// </summary>
        ColumnHeader,
        /// <summary>
        /// Cell in <see cref="C1FlexGrid.RowHeader"/> panel.
        /// </summary>
        RowHeader,
        /// <summary>
        /// Cell in <see cref="C1FlexGrid.TopLeft"/> panel.
        /// </summary>
        TopLeft,
        /// <summary>
        /// Cell in <see cref="C1FlexGrid.BottomRight"/> panel.
        /// </summary>
        BottomRight,
        /// <summary>
        /// Cell in <see cref="C1FlexGrid.ColumnFooter"/> panel.
        /// </summary>
        ColumnFooter,
        /// <summary>
        /// Cell in <see cref="C1FlexGrid.BottomLeft"/> panel.
        /// </summary>
        BottomLeft,
    }
    /// <summary>
    /// Specifies the format to include column headers when copying data to the clipboard.
    /// </summary>
    public enum ClipboardCopyMode
    {
        /// <summary>
        /// None of the headers.
        /// </summary>
        None,
        /// <summary>
        /// Exclude all of the headers.
        /// </summary>
        ExcludeHeader,
        /// <summary>
        /// Include all of the headers.
        /// </summary>
        IncludeAllHeaders,
        /// <summary>
        /// Include column headers.
        /// </summary>
        IncludeColumnHeaders,
        /// <summary>
        /// Include row headers.
        /// </summary>
        IncludeRowHeaders
    }
    /// <summary>
    /// Specifies in which directions scrolling is deferred.
    /// </summary>
    [System.Flags]
    public enum DeferScrolling
    {
        /// <summary>
        /// Disable defer scrolling.
        /// </summary>
        None = 0,
        /// <summary>
        /// Enable defer vertical scrolling.This behavior is a bit like double-buffering; it gives the user the feeling that scrolling happens instantaneously.
        /// </summary>
        DeferVertical = 1,
        /// <summary>
        /// Enable defer horizontal scrolling.This behavior is a bit like double-buffering; it gives the user the feeling that scrolling happens instantaneously.
        /// </summary>
        DeferHorizontal = 2,
        /// <summary>
        /// Enable defer vertical and horizontal scrolling.This behavior is a bit like double-buffering; it gives the user the feeling that scrolling happens instantaneously.
        /// </summary>
        DeferBoth = 3,
    }
    /// <summary>
    /// Specifies the format in which to copy (or save) the grid's contents.
    /// </summary>
    public enum FileFormat
    {
        /// <summary>
        /// Comma Separated Values format.
        /// </summary>
        Csv,
        /// <summary>
        /// The same format that a C1FlexGrid uses the Clip property in Visual Basic 6.0.
        /// </summary>
        Text,
        /// <summary>
        /// HTML format.
        /// </summary>
        Html
    }
    /// <summary>
    /// Specifies which visible lines to draw between cells.
    /// </summary>
    [System.Flags]
    public enum GridLinesVisibility
    {
        /// <summary>
        /// Hide all grid lines.
        /// </summary>
        None = 0,
        /// <summary>
        /// Horizontal grid lines are drawn between cells.
        /// </summary>
        Horizontal = 1,
        /// <summary>
        /// Vertical grid lines are drawn between cells.
        /// </summary>
        Vertical = 2,
        /// <summary>
        /// Both horizontal and vertical grid lines are drawn between cells.
        /// </summary>
        All = 3
    }
    /// <summary>
    /// Specifies the alignment of grouped rows corresponding to a group when the Subtotal method performs an aggregate operation.
    /// </summary>
    public enum GroupRowPosition  
    {
        /// <summary>
        /// Group rows are shown above the data that they summarize.
        /// </summary>
        AboveData,
        /// <summary>
        /// Group rows are shown below the data that they summarize.
        /// </summary>
        BelowData,
        /// <summary>
        /// No group rows.
        /// </summary>
        None
    }
    /// <summary>
    /// Specifies which headers are visible in the grid.
    /// </summary>
    [System.Flags]
    public enum HeadersVisibility
    {
        /// <summary>
        /// Do not show headers in the grid.
        /// </summary>
        None = 0,
        /// <summary>
        /// Show <see cref="C1FlexGrid.ColumnHeader"/> panel in the grid.
        /// </summary>
        Column = 1,
        /// <summary>
        /// Show <see cref="C1FlexGrid.RowHeader"/> panel in the grid.
        /// </summary>
        Row = 2,
        /// <summary>
        /// Show <see cref="C1FlexGrid.ColumnHeader"/> and <see cref="C1FlexGrid.RowHeader"/> panels in the grid.
        /// </summary>
        All = 3
    }
    /// <summary>
    /// Specifies options used when saving the grid's contents.
    /// </summary>
    [System.Flags]
    public enum SaveOptions
    {
        /// <summary>
        /// None of the options.
        /// </summary>
        None,
        /// <summary>
        /// Include column headers in saved file.
        /// </summary>
        SaveColumnHeaders = 0x01,
        /// <summary>
        /// Include column footers in saved file.
        /// </summary>
        SaveColumnFooters = 0x02,
        /// <summary>
        /// Include row headers in saved file.
        /// </summary>
        SaveRowHeaders = 0x04,
        /// <summary>
        /// Include <see cref="C1FlexGrid.ColumnHeader"/> and <see cref="C1FlexGrid.RowHeader"/> panels in saved file.
        /// </summary>
        SaveHeaders = 0x07,
        /// <summary>
        /// Save data for the visible rows only.
        /// </summary>
        VisibleRows = 0x08,
        /// <summary>
        /// Save data for the visible columns only.
        /// </summary>
        VisibleColumns = 0x10,
        /// <summary>
        /// Save data for the visible cells only.
        /// </summary>
        VisibleOnly = 0x18,
        /// <summary>
        /// Save data as it appears (formatted numbers and dates) rather than in its underlying internal format.
        /// </summary>
        Formatted = 0x20
    }
    /// <summary>
    /// Specifies how the grid should resize the rows and columns when the control is printed.
    /// </summary>
    public enum ScaleMode
    {
        /// <summary>
        /// Do not resize rows or columns.
        /// </summary>
        ActualSize,
        /// <summary>
        /// Resize columns to fit the page.If all the columns do not fit the page horizontally, the grid will break them into independent pages.
        /// </summary>
        PageWidth,
        /// <summary>
        /// Resize columns and rows so that no more than one page is generated.
        /// </summary>
        SinglePage,
        /// <summary>
        /// Resize columns and rows so that they fit the selected area.
        /// </summary>
        Selection,
    }
    /// <summary>
    /// Specifies which cells in the grid are selected.
    /// </summary>
    public enum SelectedState
    {
        /// <summary>
        /// Not selected.
        /// </summary>
        None,
        /// <summary>
        /// The cell is marked as selected (it may be part of a larger selection area).
        /// </summary>
        Selected,
        /// <summary>
        /// The current cell must be within the selected area.
        /// </summary>
        Cursor
    }
    /// <summary>
    /// Specifies which cells are highlighted when the user selects a range of the grid.
    /// </summary>
    public enum SelectionMode
    {
        /// <summary>
        /// Highlight the current cell only.
        /// </summary>
        Cell,
        /// <summary>
        /// Highlight any range of selected cells.
        /// </summary>
        CellRange,
        /// <summary>
        /// When a cell is selected, highlight all the cells in the same row.
        /// </summary>
        Row,
        /// <summary>
        /// When cells are selected using the mouse or the keyboard, highlight all the cells in the same row.
        /// </summary>
        RowRange,
        /// <summary>
        /// Use "multi-select" mode similar to a <see cref="System.Windows.Controls.ListBox"/> control.
        /// </summary>
        ListBox
    }
}
