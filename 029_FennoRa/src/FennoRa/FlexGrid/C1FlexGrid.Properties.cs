using System.Windows;
using System.Windows.Media;

#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
    // the grid's appearance and behaviour settings
    public partial class C1FlexGrid
    {
        /// <summary>Identifies the <see cref="RowBackground"/> dependency property.</summary>
        public static readonly DependencyProperty RowBackgroundProperty =
            DependencyProperty.Register("RowBackground", typeof(Brush), typeof(C1FlexGrid), new PropertyMetadata((Brush)null, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the background of data rows.</summary>
        public Brush RowBackground
        {
            get { return (Brush)GetValue(RowBackgroundProperty); }
            set { SetValue(RowBackgroundProperty, value); }
        }

        /// <summary>Identifies the <see cref="AlternatingRowBackground"/> dependency property.</summary>
        public static readonly DependencyProperty AlternatingRowBackgroundProperty =
            DependencyProperty.Register("AlternatingRowBackground", typeof(Brush), typeof(C1FlexGrid), new PropertyMetadata((Brush)null, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the background of every second data row (null uses RowBackground).</summary>
        public Brush AlternatingRowBackground
        {
            get { return (Brush)GetValue(AlternatingRowBackgroundProperty); }
            set { SetValue(AlternatingRowBackgroundProperty, value); }
        }

        /// <summary>Identifies the <see cref="GroupRowBackground"/> dependency property.</summary>
        public static readonly DependencyProperty GroupRowBackgroundProperty =
            DependencyProperty.Register("GroupRowBackground", typeof(Brush), typeof(C1FlexGrid), new PropertyMetadata((Brush)null, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the background of group rows.</summary>
        public Brush GroupRowBackground
        {
            get { return (Brush)GetValue(GroupRowBackgroundProperty); }
            set { SetValue(GroupRowBackgroundProperty, value); }
        }

        /// <summary>Identifies the <see cref="GroupRowForeground"/> dependency property.</summary>
        public static readonly DependencyProperty GroupRowForegroundProperty =
            DependencyProperty.Register("GroupRowForeground", typeof(Brush), typeof(C1FlexGrid), new PropertyMetadata((Brush)null, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the text colour of group rows.</summary>
        public Brush GroupRowForeground
        {
            get { return (Brush)GetValue(GroupRowForegroundProperty); }
            set { SetValue(GroupRowForegroundProperty, value); }
        }

        /// <summary>Identifies the <see cref="NewRowBackground"/> dependency property.</summary>
        public static readonly DependencyProperty NewRowBackgroundProperty =
            DependencyProperty.Register("NewRowBackground", typeof(Brush), typeof(C1FlexGrid), new PropertyMetadata((Brush)null, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the background of the new-row template.</summary>
        public Brush NewRowBackground
        {
            get { return (Brush)GetValue(NewRowBackgroundProperty); }
            set { SetValue(NewRowBackgroundProperty, value); }
        }

        /// <summary>Identifies the <see cref="GridLinesBrush"/> dependency property.</summary>
        public static readonly DependencyProperty GridLinesBrushProperty =
            DependencyProperty.Register("GridLinesBrush", typeof(Brush), typeof(C1FlexGrid), new PropertyMetadata((Brush)null, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the colour of the lines between data cells.</summary>
        public Brush GridLinesBrush
        {
            get { return (Brush)GetValue(GridLinesBrushProperty); }
            set { SetValue(GridLinesBrushProperty, value); }
        }

        /// <summary>Identifies the <see cref="HeaderGridLinesBrush"/> dependency property.</summary>
        public static readonly DependencyProperty HeaderGridLinesBrushProperty =
            DependencyProperty.Register("HeaderGridLinesBrush", typeof(Brush), typeof(C1FlexGrid), new PropertyMetadata((Brush)null, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the colour of the lines between header cells.</summary>
        public Brush HeaderGridLinesBrush
        {
            get { return (Brush)GetValue(HeaderGridLinesBrushProperty); }
            set { SetValue(HeaderGridLinesBrushProperty, value); }
        }

        /// <summary>Identifies the <see cref="ColumnHeaderBackground"/> dependency property.</summary>
        public static readonly DependencyProperty ColumnHeaderBackgroundProperty =
            DependencyProperty.Register("ColumnHeaderBackground", typeof(Brush), typeof(C1FlexGrid), new PropertyMetadata((Brush)null, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the background of column headers.</summary>
        public Brush ColumnHeaderBackground
        {
            get { return (Brush)GetValue(ColumnHeaderBackgroundProperty); }
            set { SetValue(ColumnHeaderBackgroundProperty, value); }
        }

        /// <summary>Identifies the <see cref="ColumnHeaderForeground"/> dependency property.</summary>
        public static readonly DependencyProperty ColumnHeaderForegroundProperty =
            DependencyProperty.Register("ColumnHeaderForeground", typeof(Brush), typeof(C1FlexGrid), new PropertyMetadata((Brush)null, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the text colour of column headers.</summary>
        public Brush ColumnHeaderForeground
        {
            get { return (Brush)GetValue(ColumnHeaderForegroundProperty); }
            set { SetValue(ColumnHeaderForegroundProperty, value); }
        }

        /// <summary>Identifies the <see cref="ColumnHeaderSelectedBackground"/> dependency property.</summary>
        public static readonly DependencyProperty ColumnHeaderSelectedBackgroundProperty =
            DependencyProperty.Register("ColumnHeaderSelectedBackground", typeof(Brush), typeof(C1FlexGrid), new PropertyMetadata((Brush)null, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the background of the headers of selected columns.</summary>
        public Brush ColumnHeaderSelectedBackground
        {
            get { return (Brush)GetValue(ColumnHeaderSelectedBackgroundProperty); }
            set { SetValue(ColumnHeaderSelectedBackgroundProperty, value); }
        }

        /// <summary>Identifies the <see cref="RowHeaderBackground"/> dependency property.</summary>
        public static readonly DependencyProperty RowHeaderBackgroundProperty =
            DependencyProperty.Register("RowHeaderBackground", typeof(Brush), typeof(C1FlexGrid), new PropertyMetadata((Brush)null, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the background of row headers.</summary>
        public Brush RowHeaderBackground
        {
            get { return (Brush)GetValue(RowHeaderBackgroundProperty); }
            set { SetValue(RowHeaderBackgroundProperty, value); }
        }

        /// <summary>Identifies the <see cref="RowHeaderForeground"/> dependency property.</summary>
        public static readonly DependencyProperty RowHeaderForegroundProperty =
            DependencyProperty.Register("RowHeaderForeground", typeof(Brush), typeof(C1FlexGrid), new PropertyMetadata((Brush)null, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the text colour of row headers.</summary>
        public Brush RowHeaderForeground
        {
            get { return (Brush)GetValue(RowHeaderForegroundProperty); }
            set { SetValue(RowHeaderForegroundProperty, value); }
        }

        /// <summary>Identifies the <see cref="RowHeaderSelectedBackground"/> dependency property.</summary>
        public static readonly DependencyProperty RowHeaderSelectedBackgroundProperty =
            DependencyProperty.Register("RowHeaderSelectedBackground", typeof(Brush), typeof(C1FlexGrid), new PropertyMetadata((Brush)null, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the background of the headers of selected rows.</summary>
        public Brush RowHeaderSelectedBackground
        {
            get { return (Brush)GetValue(RowHeaderSelectedBackgroundProperty); }
            set { SetValue(RowHeaderSelectedBackgroundProperty, value); }
        }

        /// <summary>Identifies the <see cref="TopLeftCellBackground"/> dependency property.</summary>
        public static readonly DependencyProperty TopLeftCellBackgroundProperty =
            DependencyProperty.Register("TopLeftCellBackground", typeof(Brush), typeof(C1FlexGrid), new PropertyMetadata((Brush)null, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the background of the top left cells.</summary>
        public Brush TopLeftCellBackground
        {
            get { return (Brush)GetValue(TopLeftCellBackgroundProperty); }
            set { SetValue(TopLeftCellBackgroundProperty, value); }
        }

        /// <summary>Identifies the <see cref="BottomRightCellBackground"/> dependency property.</summary>
        public static readonly DependencyProperty BottomRightCellBackgroundProperty =
            DependencyProperty.Register("BottomRightCellBackground", typeof(Brush), typeof(C1FlexGrid), new PropertyMetadata((Brush)null, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the background of the bottom right cells.</summary>
        public Brush BottomRightCellBackground
        {
            get { return (Brush)GetValue(BottomRightCellBackgroundProperty); }
            set { SetValue(BottomRightCellBackgroundProperty, value); }
        }

        /// <summary>Identifies the <see cref="CursorBackground"/> dependency property.</summary>
        public static readonly DependencyProperty CursorBackgroundProperty =
            DependencyProperty.Register("CursorBackground", typeof(Brush), typeof(C1FlexGrid), new PropertyMetadata((Brush)null, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the background of the current cell.</summary>
        public Brush CursorBackground
        {
            get { return (Brush)GetValue(CursorBackgroundProperty); }
            set { SetValue(CursorBackgroundProperty, value); }
        }

        /// <summary>Identifies the <see cref="CursorForeground"/> dependency property.</summary>
        public static readonly DependencyProperty CursorForegroundProperty =
            DependencyProperty.Register("CursorForeground", typeof(Brush), typeof(C1FlexGrid), new PropertyMetadata((Brush)null, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the text colour of the current cell (null uses SelectionForeground).</summary>
        public Brush CursorForeground
        {
            get { return (Brush)GetValue(CursorForegroundProperty); }
            set { SetValue(CursorForegroundProperty, value); }
        }

        /// <summary>Identifies the <see cref="SelectionBackground"/> dependency property.</summary>
        public static readonly DependencyProperty SelectionBackgroundProperty =
            DependencyProperty.Register("SelectionBackground", typeof(Brush), typeof(C1FlexGrid), new PropertyMetadata((Brush)null, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the background of selected cells.</summary>
        public Brush SelectionBackground
        {
            get { return (Brush)GetValue(SelectionBackgroundProperty); }
            set { SetValue(SelectionBackgroundProperty, value); }
        }

        /// <summary>Identifies the <see cref="SelectionForeground"/> dependency property.</summary>
        public static readonly DependencyProperty SelectionForegroundProperty =
            DependencyProperty.Register("SelectionForeground", typeof(Brush), typeof(C1FlexGrid), new PropertyMetadata((Brush)null, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the text colour of selected cells.</summary>
        public Brush SelectionForeground
        {
            get { return (Brush)GetValue(SelectionForegroundProperty); }
            set { SetValue(SelectionForegroundProperty, value); }
        }

        /// <summary>Identifies the <see cref="EditorBackground"/> dependency property.</summary>
        public static readonly DependencyProperty EditorBackgroundProperty =
            DependencyProperty.Register("EditorBackground", typeof(Brush), typeof(C1FlexGrid), new PropertyMetadata((Brush)null, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the background of the cell being edited.</summary>
        public Brush EditorBackground
        {
            get { return (Brush)GetValue(EditorBackgroundProperty); }
            set { SetValue(EditorBackgroundProperty, value); }
        }

        /// <summary>Identifies the <see cref="EditorForeground"/> dependency property.</summary>
        public static readonly DependencyProperty EditorForegroundProperty =
            DependencyProperty.Register("EditorForeground", typeof(Brush), typeof(C1FlexGrid), new PropertyMetadata((Brush)null, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the text colour of the cell being edited.</summary>
        public Brush EditorForeground
        {
            get { return (Brush)GetValue(EditorForegroundProperty); }
            set { SetValue(EditorForegroundProperty, value); }
        }

        /// <summary>Identifies the <see cref="HeaderFontWeight"/> dependency property.</summary>
        public static readonly DependencyProperty HeaderFontWeightProperty =
            DependencyProperty.Register("HeaderFontWeight", typeof(FontWeight?), typeof(C1FlexGrid), new PropertyMetadata((FontWeight?)null, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the font weight of header text.</summary>
        public FontWeight? HeaderFontWeight
        {
            get { return (FontWeight?)GetValue(HeaderFontWeightProperty); }
            set { SetValue(HeaderFontWeightProperty, value); }
        }

        /// <summary>Identifies the <see cref="GridLinesVisibility"/> dependency property.</summary>
        public static readonly DependencyProperty GridLinesVisibilityProperty =
            DependencyProperty.Register("GridLinesVisibility", typeof(GridLinesVisibility), typeof(C1FlexGrid), new PropertyMetadata(GridLinesVisibility.All, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets which lines are drawn between data cells.</summary>
        public GridLinesVisibility GridLinesVisibility
        {
            get { return (GridLinesVisibility)GetValue(GridLinesVisibilityProperty); }
            set { SetValue(GridLinesVisibilityProperty, value); }
        }

        /// <summary>Identifies the <see cref="AllowMerging"/> dependency property.</summary>
        public static readonly DependencyProperty AllowMergingProperty =
            DependencyProperty.Register("AllowMerging", typeof(AllowMerging), typeof(C1FlexGrid), new PropertyMetadata(AllowMerging.None, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets which panels merge neighbouring cells with the same content.</summary>
        public AllowMerging AllowMerging
        {
            get { return (AllowMerging)GetValue(AllowMergingProperty); }
            set { SetValue(AllowMergingProperty, value); }
        }

        /// <summary>Identifies the <see cref="ShowSort"/> dependency property.</summary>
        public static readonly DependencyProperty ShowSortProperty =
            DependencyProperty.Register("ShowSort", typeof(bool), typeof(C1FlexGrid), new PropertyMetadata(true, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets whether the column headers show the sort direction.</summary>
        public bool ShowSort
        {
            get { return (bool)GetValue(ShowSortProperty); }
            set { SetValue(ShowSortProperty, value); }
        }

        /// <summary>Identifies the <see cref="ShowErrors"/> dependency property.</summary>
        public static readonly DependencyProperty ShowErrorsProperty =
            DependencyProperty.Register("ShowErrors", typeof(bool), typeof(C1FlexGrid), new PropertyMetadata(true, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets whether cells and row headers show the data items' validation errors.</summary>
        public bool ShowErrors
        {
            get { return (bool)GetValue(ShowErrorsProperty); }
            set { SetValue(ShowErrorsProperty, value); }
        }

        /// <summary>Identifies the <see cref="ShowOutlineBar"/> dependency property.</summary>
        public static readonly DependencyProperty ShowOutlineBarProperty =
            DependencyProperty.Register("ShowOutlineBar", typeof(bool), typeof(C1FlexGrid), new PropertyMetadata(false, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets whether the column header shows a button for each group level.</summary>
        public bool ShowOutlineBar
        {
            get { return (bool)GetValue(ShowOutlineBarProperty); }
            set { SetValue(ShowOutlineBarProperty, value); }
        }

        /// <summary>Identifies the <see cref="TreeIndent"/> dependency property.</summary>
        public static readonly DependencyProperty TreeIndentProperty =
            DependencyProperty.Register("TreeIndent", typeof(double), typeof(C1FlexGrid), new PropertyMetadata(16.0, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets the indent of each group or tree level.</summary>
        public double TreeIndent
        {
            get { return (double)GetValue(TreeIndentProperty); }
            set { SetValue(TreeIndentProperty, value); }
        }

        /// <summary>Identifies the <see cref="AreRowGroupHeadersFrozen"/> dependency property.</summary>
        public static readonly DependencyProperty AreRowGroupHeadersFrozenProperty =
            DependencyProperty.Register("AreRowGroupHeadersFrozen", typeof(bool), typeof(C1FlexGrid), new PropertyMetadata(false, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets whether group row headers stay in view when the grid scrolls sideways.</summary>
        public bool AreRowGroupHeadersFrozen
        {
            get { return (bool)GetValue(AreRowGroupHeadersFrozenProperty); }
            set { SetValue(AreRowGroupHeadersFrozenProperty, value); }
        }

        /// <summary>Identifies the <see cref="IsReadOnly"/> dependency property.</summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(C1FlexGrid), new PropertyMetadata(false, (d, e) => { var g = (C1FlexGrid)d; g.Invalidate(); }));
        /// <summary>Gets or sets whether the cells can't be edited.</summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>Identifies the <see cref="AllowSorting"/> dependency property.</summary>
        public static readonly DependencyProperty AllowSortingProperty =
            DependencyProperty.Register("AllowSorting", typeof(bool), typeof(C1FlexGrid), new PropertyMetadata(true));
        /// <summary>Gets or sets whether clicking a column header sorts the rows.</summary>
        public bool AllowSorting
        {
            get { return (bool)GetValue(AllowSortingProperty); }
            set { SetValue(AllowSortingProperty, value); }
        }

        /// <summary>Identifies the <see cref="AllowResizing"/> dependency property.</summary>
        public static readonly DependencyProperty AllowResizingProperty =
            DependencyProperty.Register("AllowResizing", typeof(AllowResizing), typeof(C1FlexGrid), new PropertyMetadata(AllowResizing.Both));
        /// <summary>Gets or sets whether the user can resize rows and columns.</summary>
        public AllowResizing AllowResizing
        {
            get { return (AllowResizing)GetValue(AllowResizingProperty); }
            set { SetValue(AllowResizingProperty, value); }
        }

        /// <summary>Identifies the <see cref="AllowDragging"/> dependency property.</summary>
        public static readonly DependencyProperty AllowDraggingProperty =
            DependencyProperty.Register("AllowDragging", typeof(AllowDragging), typeof(C1FlexGrid), new PropertyMetadata(AllowDragging.Columns));
        /// <summary>Gets or sets whether the user can move rows and columns.</summary>
        public AllowDragging AllowDragging
        {
            get { return (AllowDragging)GetValue(AllowDraggingProperty); }
            set { SetValue(AllowDraggingProperty, value); }
        }

        /// <summary>Identifies the <see cref="AllowAddNew"/> dependency property.</summary>
        public static readonly DependencyProperty AllowAddNewProperty =
            DependencyProperty.Register("AllowAddNew", typeof(bool), typeof(C1FlexGrid), new PropertyMetadata(false, (d, e) => { var g = (C1FlexGrid)d; g._addNewHandler.UpdateNewRowTemplate(); }));
        /// <summary>Gets or sets whether a template row adds new items to the view.</summary>
        public bool AllowAddNew
        {
            get { return (bool)GetValue(AllowAddNewProperty); }
            set { SetValue(AllowAddNewProperty, value); }
        }

        /// <summary>Identifies the <see cref="NewRowPosition"/> dependency property.</summary>
        public static readonly DependencyProperty NewRowPositionProperty =
            DependencyProperty.Register("NewRowPosition", typeof(NewRowPosition), typeof(C1FlexGrid), new PropertyMetadata(NewRowPosition.Bottom, (d, e) => { var g = (C1FlexGrid)d; g._addNewHandler.UpdateNewRowTemplate(); }));
        /// <summary>Gets or sets where the new-row template is.</summary>
        public NewRowPosition NewRowPosition
        {
            get { return (NewRowPosition)GetValue(NewRowPositionProperty); }
            set { SetValue(NewRowPositionProperty, value); }
        }

        /// <summary>Identifies the <see cref="AutoComplete"/> dependency property.</summary>
        public static readonly DependencyProperty AutoCompleteProperty =
            DependencyProperty.Register("AutoComplete", typeof(bool), typeof(C1FlexGrid), new PropertyMetadata(true));
        /// <summary>Gets or sets whether the editor of a text column suggests the column's values.</summary>
        public bool AutoComplete
        {
            get { return (bool)GetValue(AutoCompleteProperty); }
            set { SetValue(AutoCompleteProperty, value); }
        }

        /// <summary>Identifies the <see cref="KeyActionEnter"/> dependency property.</summary>
        public static readonly DependencyProperty KeyActionEnterProperty =
            DependencyProperty.Register("KeyActionEnter", typeof(KeyAction), typeof(C1FlexGrid), new PropertyMetadata(KeyAction.MoveDown));
        /// <summary>Gets or sets where the Enter key moves the selection.</summary>
        public KeyAction KeyActionEnter
        {
            get { return (KeyAction)GetValue(KeyActionEnterProperty); }
            set { SetValue(KeyActionEnterProperty, value); }
        }

        /// <summary>Identifies the <see cref="KeyActionTab"/> dependency property.</summary>
        public static readonly DependencyProperty KeyActionTabProperty =
            DependencyProperty.Register("KeyActionTab", typeof(KeyAction), typeof(C1FlexGrid), new PropertyMetadata(KeyAction.MoveAcross));
        /// <summary>Gets or sets where the Tab key moves the selection.</summary>
        public KeyAction KeyActionTab
        {
            get { return (KeyAction)GetValue(KeyActionTabProperty); }
            set { SetValue(KeyActionTabProperty, value); }
        }

        /// <summary>Identifies the <see cref="ClipboardCopyMode"/> dependency property.</summary>
        public static readonly DependencyProperty ClipboardCopyModeProperty =
            DependencyProperty.Register("ClipboardCopyMode", typeof(ClipboardCopyMode), typeof(C1FlexGrid), new PropertyMetadata(ClipboardCopyMode.ExcludeHeader));
        /// <summary>Gets or sets what Ctrl+C copies.</summary>
        public ClipboardCopyMode ClipboardCopyMode
        {
            get { return (ClipboardCopyMode)GetValue(ClipboardCopyModeProperty); }
            set { SetValue(ClipboardCopyModeProperty, value); }
        }

        /// <summary>Identifies the <see cref="ClipboardPasteMode"/> dependency property.</summary>
        public static readonly DependencyProperty ClipboardPasteModeProperty =
            DependencyProperty.Register("ClipboardPasteMode", typeof(ClipboardPasteMode), typeof(C1FlexGrid), new PropertyMetadata(ClipboardPasteMode.Cells));
        /// <summary>Gets or sets whether Ctrl+V pastes into the cells.</summary>
        public ClipboardPasteMode ClipboardPasteMode
        {
            get { return (ClipboardPasteMode)GetValue(ClipboardPasteModeProperty); }
            set { SetValue(ClipboardPasteModeProperty, value); }
        }

        /// <summary>Identifies the <see cref="SelectionMode"/> dependency property.</summary>
        public static readonly DependencyProperty SelectionModeProperty =
            DependencyProperty.Register("SelectionMode", typeof(SelectionMode), typeof(C1FlexGrid), new PropertyMetadata(SelectionMode.CellRange, (d, e) => { var g = (C1FlexGrid)d; g._selHandler.SelectionMode = g.SelectionMode; }));
        /// <summary>Gets or sets which cells a selection covers.</summary>
        public SelectionMode SelectionMode
        {
            get { return (SelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        /// <summary>Identifies the <see cref="HeadersVisibility"/> dependency property.</summary>
        public static readonly DependencyProperty HeadersVisibilityProperty =
            DependencyProperty.Register("HeadersVisibility", typeof(HeadersVisibility), typeof(C1FlexGrid), new PropertyMetadata(HeadersVisibility.All, (d, e) => { var g = (C1FlexGrid)d; g.UpdateHeadersVisibility(); }));
        /// <summary>Gets or sets which header panels are shown.</summary>
        public HeadersVisibility HeadersVisibility
        {
            get { return (HeadersVisibility)GetValue(HeadersVisibilityProperty); }
            set { SetValue(HeadersVisibilityProperty, value); }
        }

        /// <summary>Identifies the <see cref="GroupRowPosition"/> dependency property.</summary>
        public static readonly DependencyProperty GroupRowPositionProperty =
            DependencyProperty.Register("GroupRowPosition", typeof(GroupRowPosition), typeof(C1FlexGrid), new PropertyMetadata(GroupRowPosition.AboveData, (d, e) => { var g = (C1FlexGrid)d; if (g._view != null) g.LoadRows(); }));
        /// <summary>Gets or sets where group rows are shown.</summary>
        public GroupRowPosition GroupRowPosition
        {
            get { return (GroupRowPosition)GetValue(GroupRowPositionProperty); }
            set { SetValue(GroupRowPositionProperty, value); }
        }

        /// <summary>Identifies the <see cref="ShowMarquee"/> dependency property.</summary>
        public static readonly DependencyProperty ShowMarqueeProperty =
            DependencyProperty.Register("ShowMarquee", typeof(bool), typeof(C1FlexGrid), new PropertyMetadata(false, (d, e) => { var g = (C1FlexGrid)d; g.UpdateMarquee(); }));
        /// <summary>Gets or sets whether a frame is drawn around the selection.</summary>
        public bool ShowMarquee
        {
            get { return (bool)GetValue(ShowMarqueeProperty); }
            set { SetValue(ShowMarqueeProperty, value); }
        }
    }
}
