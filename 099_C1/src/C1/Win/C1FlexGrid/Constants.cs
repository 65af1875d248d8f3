using System; using C1.Win.C1FlexGrid.Util; namespace C1.Win.C1FlexGrid {

/// <summary>
/// Specifies how the aggregation methods should calculate the aggregate.
/// </summary>
[Flags]
public enum AggregateFlags
{
	/// <summary>
	/// Default aggregation. The nodes are skipped, but the values 
	/// of all child nodes are used to calculate the parent.
	/// </summary>
	None			= 0,

	/// <summary>
	/// Exclude nodes from the aggregation. This is useful when
	/// grouping by multiple columns. The group nodes in the first
	/// column would contain totals for that group only, while the 
	/// other group rows would contain subtotals for the corresponding
	/// subgroups.
	/// </summary>
	ExcludeNodes	= 1,

	/// <summary>
	/// Aggregate date ranges.
	/// </summary>
	AggregateDates	= 2
}


/// <summary>
/// The AggregateEnum enumeration defines the different methods of aggregation.
/// </summary>
public enum AggregateEnum 
{
	/// <summary>
	/// No aggregation. No aggregate or grand total row.
	/// </summary>
	None			= 0,
	/// <summary>
	/// The aggregate for a row is empty.
	/// </summary>
	Clear			= 1,
	/// <summary>
	/// The aggregate row is the sum of the rows above.
	/// </summary>
	Sum				= 2,
	/// <summary>
	/// The aggregate row represents the percentage of the total represented by the rows above.
	/// </summary>
	Percent			= 3,
	/// <summary>
	/// The aggregate row is a count of the items in the rows above.
	/// </summary>
	Count			= 4,
	/// <summary>
	/// The aggregate row is the average of the rows above.
	/// </summary>
	Average			= 5,
	/// <summary>
	/// The aggregate row represents the maximum from the rows above.
	/// </summary>
	Max				= 6,
	/// <summary>
	/// The aggregate row represents the minimum from the rows above.
	/// </summary>
	Min				= 7,
	/// <summary>
	/// The aggregate row is the standard deviation of the cells above.
	/// </summary>
	Std				= 8,
	/// <summary>
	/// The aggregate row is the variance of the rows above.
	/// </summary>
	Var				= 9,
	/// <summary>
	/// The aggregate row is the standard deviation of the cells above.
	/// </summary>
	StdPop			= 10,
	/// <summary>
	/// The aggregate row is the variance of the rows above.
	/// </summary>
	VarPop			= 11
}

/// <summary>
/// The AllowDraggingEnum enumeration defines whether rows and columns can be dragged.
/// </summary>
public enum AllowDraggingEnum
{
	/// <summary>
	/// No dragging. The user cannot drag rows or columns with the mouse.
	/// </summary>
	None			= 0, 
	/// <summary>
	/// Columns can be dragged with the mouse.
	/// </summary>
	Columns			= 1, 
	/// <summary>
	/// Rows can be dragged with the mouse.
	/// </summary>
	Rows			= 2, 
	/// <summary>
	/// Both rows and columns can be dragged with the mouse.
	/// </summary>
	Both			= 3
};

/// <summary>
/// The AllowFreezingEnum enumeration defines whether rows and columns can be frozen.
/// </summary>
public enum AllowFreezingEnum
{
	/// <summary>
	/// No freezing. The columns cannot be frozen by the user.
	/// </summary>
	None			= 0, 
	/// <summary>
	/// Freezing is done to columns. The columns can be frozen with the mouse. The columns always
	/// appear at the left side of the grid.
	/// </summary>
	Columns			= 1, 
	/// <summary>
	/// Freezing is enabled to the rows. The rows can be frozen with the mouse. The rows always
	/// appear at the top side of the grid.
	/// </summary>
	Rows			= 2, 
	/// <summary>
	/// Both rows and columns can be frozen.
	/// </summary>
	Both			= 3
};

/// <summary>
/// The AllowMergingEnum enumeration defines how cells can be merged.
/// </summary>
public enum AllowMergingEnum
{
	/// <summary>
	/// No merging.
	/// </summary>
	None			= 0, 
	/// <summary>
	/// Merging is allowed for fixed and non-fixed cells, free form. 
	/// </summary>
	Free			= 1, 
	/// <summary>
	/// Merging is allowed for fixed and non-fixed cells, restricted to rows (no columnspan).
	/// </summary>
	RestrictRows	= 2, 
	/// <summary>
	/// Merging is allowed for fixed and non-fixed cells, restricted to columns (no rowspan).
	/// </summary>
	RestrictCols	= 3, 
	/// <summary>
	/// Merging is allowed for fixed and non-fixed cells, restricted to the same row and column span.
	/// </summary>
	RestrictAll		= 4, 
	/// <summary>
	/// Merging is allowed for fixed cells only, free form.
	/// </summary>
	FixedOnly		= 5,
	/// <summary>
	/// Merging is allowed for non-fixed cells, restricted to rows (no columnspan); cells "spill"
	/// their contents onto adjacent cells if they are empty. This applies to cells throughout
	/// the same row in a range of merged cells. Columns may be moved around or hidden, and the
	/// merging of cells will adjust to follow the original cell layout.
	/// </summary>
	Spill			= 6,
	/// <summary>
	/// Merging is done automatically for all cells containing a node in the Tree node column.
	/// Merging of all the other cells is <b>not</b> allowed.
	/// </summary>
	Nodes			= 7

};

/// <summary>
/// The AutoSizeFlags enumeration defines autosizing options.
/// </summary>
[Flags]
public enum AutoSizeFlags
{
	/// <summary>
	/// Standard autosize. Fits every column/row according to its contents.
	/// </summary>
	None			= 0,
	/// <summary>
	/// All columns/rows have the same width/height. The widest column determines the size of the rest of the columns.
	/// </summary>
	SameSize		= 1,	
	/// <summary>
	/// Do not take hidden rows and columns into account.
	/// </summary>
	IgnoreHidden	= 2,
	/// <summary>
	/// Do not expand column sizes for merged cells.
	/// </summary>
	IgnoreMerged	= 4
}

/// <summary>
/// The AutoSearch enumeration defines the options of auto-searching when typing.
/// </summary>
public enum AutoSearchEnum 
{ 
	/// <summary>
	/// No auto-searching.
	/// </summary>
	None		= 0, 
	/// <summary>
	/// When typing, finds the first row that starts with the typed text, starting searching from the top row.
	/// Typing is canceled after a timeout period,or when row selection changes.
	/// </summary>
	FromTop		= 1, 
	/// <summary>
	/// When typing, finds the first row that starts with the typed text, starting searching from the current row.
	/// Typing is canceled after a timeout period.
	/// </summary>
	FromCursor	= 2,	
};
}
namespace C1.Win.C1FlexGrid { using C1.Win.C1FlexGrid.Util.Styles;


/// <summary>
/// The AllowResizingEnum enumeration defines whether rows and columns can be resized.
/// </summary>
public enum AllowResizingEnum 
{ 
	/// <summary>
	/// No resizing is allowed. The user cannot change the size of rows or columns with the mouse. 
	/// </summary>
	None			= 0, 
	/// <summary>
	/// Columns can be resized with the mouse.
	/// </summary>
	Columns			= 1, 
	/// <summary>
	/// Rows can be resized with the mouse.
	/// </summary>
	Rows			= 2, 
	/// <summary>
	/// Both columns and rows can be resized with the mouse.
	/// </summary>
	Both			= 3, 	
	/// <summary>
	/// All rows are resized at once when the user resizes a row with the mouse (uniform size).
	/// </summary>
	RowsUniform		= 4,
	/// <summary>
	/// All rows and all columns are resized at once when the user resizes a row or column with the mouse (uniform sizes).
	/// </summary>
	BothUniform		= 5
};

/// <summary>
/// The AllowSortingEnum enumeration defines whether and how columns can be sorted.
/// </summary>
public enum AllowSortingEnum
{
	/// <summary>
	/// No sorting is allowed.
	/// </summary>
	None			= 0, 
	/// <summary>
	/// One column can be sorted: selecting another column for sorting removes the sorting on the current one.
	/// </summary>
	SingleColumn	= 1, 
	/// <summary>
	/// Multiple columns can be sorted: the user can sort by more than one column by holding down the CTRL key.
	/// </summary>
	MultiColumn		= 2
};

/// <summary>
/// The DrawModeEnum enumeration defines whether the cells of a C1FlexGrid control are drawn by Windows or by you.
/// </summary>
public enum DrawModeEnum
{
	/// <summary>
	/// The cells are drawn by the grid (the default).
	/// </summary>
	Normal			= 0,
	/// <summary>
	/// You draw the cells in response to the OnDrawCell method or the OwnerDrawCell event.
	/// </summary>
	OwnerDraw		= 1
};

/// <summary>
/// The DrawCellFlags enumeration defines which parts of the cell to draw when using owner-draw.
/// </summary>
[Flags]
public enum DrawCellFlags
{
	/// <summary>
	/// Draw the background.
	/// </summary>
	Background		= 1,
	/// <summary>
	/// Draw borders and lines.
	/// </summary>
	Border			= 2,
	/// <summary>
	/// Draw the content.
	/// </summary>
	Content			= 4,
	/// <summary>
	/// Draw the borders, background, and content (everything).
	/// </summary>
	All				= 255
};

/// <summary>
/// Specifies the look of the grid's built-in styles.
/// </summary>
public enum VisualStyle
{
	/// <summary>
	/// The system colors.
	/// </summary>
	System,
	/// <summary>
	/// Silver headers with a warm highlight.
	/// </summary>
	Office2010Silver
}

/// <summary>
/// Indicates the action taken when the ENTER or TAB key moves the selection.
/// </summary>
public enum KeyActionEnum
{
	/// <summary>
	/// Pressing the ENTER key does nothing.
	/// </summary>
	None			= 0,
	/// <summary>
	/// The selection moves to the next row, in the same column.
	/// When the cursor reaches the end of the column, and the TAB key
	/// is pressed again, the selection moves to the first cell of 
	/// the next column.
	/// </summary>
	MoveDown		= 1,
	/// <summary>
	/// The selection moves to the next column, in the same row.
	/// When the cursor reaches the end of the row, and the TAB key
	/// is pressed again, the selection moves to the first cell of 
	/// the next row.
	/// </summary>
	MoveAcross		= 2
};

/// <summary>
/// The HighlightEnum enumeration defines when to highlight the current row or column.
/// </summary>
public enum HighLightEnum
{
	/// <summary>
	/// Never highlight the row or column.
	/// </summary>
	Never			= 0,
	/// <summary>
	/// Always highlight the row or column.
	/// </summary>
	Always			= 1,
	/// <summary>
	/// Highlight the row or column only when the C1FlexGrid control has the focus.
	/// </summary>
	WithFocus		= 2
};

/// <summary>
/// The SelectionModeEnum enumeration defines the selection mode.
/// </summary>
public enum SelectionModeEnum 
{ 
	/// <summary>
	/// The default highlighting is based on the AllowSelection and HighLight properties.
	/// Setting the Row or Col properties causes single cell selection. Setting the 
	/// Row2 or Col2 properties causes a cell range selection.
	/// </summary>
	Default		= 0, 
	/// <summary>
	/// Individual cells can be selected. The active selection is always a single cell.
	/// </summary>
	Cell		= 1, 
	/// <summary>
	/// A range of cells can be selected. The active selection can be a single cell or a range.
	/// </summary>
	CellRange	= 2, 
	/// <summary>
	/// Entire rows can be selected. The active selection can be one row or multiple rows.
	/// </summary>
	Row			= 3,
	/// <summary>
	/// Entire ranges of rows can be selected. The active selection may be one row or multiple rows.
	/// </summary>
	RowRange	= 4, 
  	/// <summary>
	/// Entire columns can be selected. The active selection may be one column or multiple columns.
	/// </summary>
	Column		= 5, 
	/// <summary>
	/// Entire ranges of columns can be selected. The active selection may be one column or multiple columns.
	/// </summary>
	ColumnRange	= 6,
	/// <summary>
	/// The selected row is highlighted. Multi selections with 
	/// the CONTROL and SHIFT keys allow for non-contiguous and contiguous selection. Blank spaces appear between
	/// cells, and the highlight appears between the blank spaces. This mode is good for showing
	/// cells that appear in a ListBox control.
	/// </summary>
	ListBox		= 7
};

/// <summary>
/// The ShowButtonsEnum enumeration defines whether the drop-down buttons
/// are shown even when not editing or when they don't have the focus. 
/// </summary>
public enum ShowButtonsEnum
{
	/// <summary>
	/// Show the buttons only when the cell editor is active.
	/// </summary>
	WhenEditing		= 0,
	/// <summary>
	/// Show the buttons whenever the cell is active, even when it does not have the focus.
	/// </summary>
	WithFocus		= 1,
	/// <summary>
	/// Show the buttons on all active buttoned cells.
	/// </summary>
	Always			= 2
};

/// <summary>
/// The SortFlags enumeration defines how the C1FlexGrid control sorts rows.
/// </summary>
[Flags]
public enum SortFlags
{
	/// <summary>
	/// No sorting.
	/// </summary>
	None			= 0,
	/// <summary>
	/// Sorts each column in ascending order, from A to Z by default, or from 0 to 9 if the column contains numbers.
	/// A column containing text can also be sorted in reverse order, that is from Z to A. 
	/// </summary>
	Ascending		= 1,
	/// <summary>
	/// Sorts each column in descending order, from Z to A for character values or from 9 to 0 for number values.
	/// Columns containing text can also be sorted in reserve order (from A to Z) by setting AscendingFirst.
	/// </summary>
	Descending		= 2,
	/// <summary>
	/// Sort rows using the values displayed in cells, according to the actual value and data type.
	/// For example, if you have a column of dates, and these dates are formatted as DD-MM-YYYY, only the actual
	/// day will be taken into account (this prevents sorting by the month). Decimal numbers may also
	/// be sorted considering only the decimal part, using respectively the DecimalNumbers or the DecimalNumbersReverse.
	/// </summary>
	AsDisplayed		= 4,
	/// <summary>
	/// Sorting case insensitive. 
	/// </summary>
	IgnoreCase		= 8,
	/// <summary>
	/// Use column-specific sort flags. 
	/// </summary>
	UseColSort		= 16
};

/// <summary>
/// The TextAlignEnum enumeration defines the alignment of the content of a cell.
/// </summary>
public enum TextAlignEnum
{
	/// <summary>
	/// Aligned to the left edge, with the text occupying just enough space to fit its content.
	/// </summary>
	LeftTop			= 0,
	/// <summary>
	/// Aligned to the left edge, centered vertically, with the text occupying just enough space to fit its content.
	/// </summary>
	LeftCenter		= 1,
	/// <summary>
	/// Aligned to the left edge, located at the bottom edge, with the text occupying just enough space to fit its content.
	/// </summary>
	LeftBottom		= 2,
	/// <summary>
	/// Centered horizontally, located at the top edge, with the text occupying just enough space to fit its content.
	/// </summary>
	CenterTop		= 3,
	/// <summary>
	/// Centered horizontally and vertically, with the text occupying just enough space to fit its content.
	/// </summary>
	CenterCenter	= 4,
	/// <summary>
	/// Centered horizontally, located at the bottom edge, with the text occupying just enough space to fit its content.
	/// </summary>
	CenterBottom	= 5,
	/// <summary>
	/// Aligned to the right edge, located at the top edge, with the text occupying just enough space to fit its content.
	/// </summary>
	RightTop		= 6,
	/// <summary>
	/// Aligned to the right edge, centered vertically, with the text occupying just enough space to fit its content.
	/// </summary>
	RightCenter		= 7,
	/// <summary>
	/// Aligned to the right edge, located at the bottom edge, with the text occupying just enough space to fit its content.
	/// </summary>
	RightBottom		= 8,
	/// <summary>
	/// Default alignment - values are left-aligned, numbers are right aligned.
	/// </summary>
	GeneralTop		= 9,
	/// <summary>
	/// Default alignment - values are left-aligned, numbers are right aligned,
    /// content is centered vertically.
	/// </summary>
	GeneralCenter	= 10,
	/// <summary>
	/// Default alignment - values are left-aligned, numbers are right aligned,
	/// content is located at the bottom edge.
	/// </summary>
	GeneralBottom	= 11,
};

/// <summary>
/// The TextEffectEnum enumeration defines the 3D effect applied to the text of a cell.
/// </summary>
public enum TextEffectEnum 
{
	/// <summary>
	/// The contents are displayed flat, in the same colors used to draw the background.
	/// </summary>
	Flat	= 0,
	/// <summary>
	/// The contents are displayed with a 3D effect, with the text appearing to be lifted off the background.
	/// </summary>
	Raised	= 1,
	/// <summary>
	/// The contents are displayed with a 3D effect, with the text appearing to be pressed into the background.
	/// </summary>
	Inset	= 2
};

/// <summary>
/// The ImageAlignEnum enumeration defines the alignment of the image inside a cell.
/// </summary>
public enum ImageAlignEnum
{
	/// <summary>
	/// Aligned to the left edge, located at the top edge, with the image
	/// displayed at its normal size.
	/// </summary>
	LeftTop			= 0,
	/// <summary>
	/// Aligned to the left edge, centered vertically, with the image
	/// displayed at its normal size.
	/// </summary>
	LeftCenter		= 1,
	/// <summary>
	/// Aligned to the left edge, located at the edge, with the image
	/// displayed at its normal size.
	/// </summary>
	LeftBottom		= 2,
	/// <summary>
	/// Centered horizontally, located at the top edge, with the image
	/// displayed at its normal size.
	/// </summary>
	CenterTop		= 3,
	/// <summary>
	/// Centered vertically and horizontally, with the image
	/// displayed at its normal size.
	/// </summary>

	CenterCenter	= 4,
	/// <summary>
	/// Centered horizontally, located at the bottom edge, with the image
	/// displayed at its normal size.
	/// </summary>

	CenterBottom	= 5,
	/// <summary>
	/// Aligned to the right edge, located at the top edge, with the image
	/// displayed at its normal size.
	/// </summary>
	RightTop		= 6,
	/// <summary>
	/// Aligned to the right edge, centered vertically, with the image
	/// displayed at its normal size.
	/// </summary>
	RightCenter		= 7,
	/// <summary>
	/// Aligned to the right edge, located at the bottom edge, with the image
	/// displayed at its normal size.
	/// </summary>
	RightBottom		= 8,
	/// <summary>
	/// Fits the image keeping its proportions.
	/// </summary>
	Scale			= 9,
	/// <summary>
	/// Enlarges the image vertically and horizontally to fit empty space
	/// around the image. If the cell is also empty, the image is enlarged 
	/// to fill the entire cell area.
	/// </summary>
	Stretch			= 10,
	/// <summary>
	/// The image is repeated both vertically and horizontally to fill any
	/// cell covered with one or more empty area.
	/// </summary>
	Tile			= 11,
	/// <summary>
	/// Does not display the image, but uses it to determine the height of the row and width of the column.
	/// </summary>
	Hide			= 12
};

/// <summary>
/// The BorderDirEnum enumeration defines which cell borders are drawn.
/// </summary>
public enum BorderDirEnum
{
	/// <summary>
	/// Horizontal and vertical borders.
	/// </summary>
	Both			= 0,
	/// <summary>
	/// Horizontal borders only.
	/// </summary>
	Horizontal		= 1,
	/// <summary>
	/// Vertical borders only.
	/// </summary>
	Vertical		= 2
};

/// <summary>
/// The BorderStyle enumeration defines the appearance and style of the cell editor and the borders around cells.
/// </summary>
public enum BorderStyleEnum 
{ 
	/// <summary>
	/// None. The cell by design has no border, a flat border is used.
	/// </summary>
	None			= 0,
	/// <summary>
	/// Flat border style.
    /// </summary>
	Flat			= 1,
	/// <summary>
	/// Double-flat border style, used in the cell editor.
	/// </summary>
	Double			= 2,
	/// <summary>
	/// Raised or 3D border, rim is yellow (control color).
	/// </summary>
	Raised			= 3,
	/// <summary>
	/// Sunken or 3D border, rim is gray (control shadow color).
	/// </summary>
	Inset			= 4,
	/// <summary>
	/// Chiseled or 3D border, rim is gray (control shadow color).
	/// </summary>
	Groove			= 5,
	/// <summary>
	/// Inset or 3D border, rim is white (highlight color).
	/// </summary>
	Fillet			= 6,
	/// <summary>
	/// Dotted-line border used to indicate the focus rectangle.
	/// </summary>
	Dotted			= 7
};

/// <summary>
/// The ClearFlags enumeration defines what is cleared from a range of cells.
/// </summary>
[Flags]
public enum ClearFlags
{
	/// <summary>
	/// Clear the cell content.
	/// </summary>
	Content			= 1,
	/// <summary>
	/// Clear the cell style.
	/// </summary>
	Style			= 2,
	/// <summary>
	/// Clear the user data.
	/// </summary>
	UserData		= 4,
	/// <summary>
	/// Clear everything.
	/// </summary>
	All				= 65535
};

/// <summary>
/// The StyleElementFlags enumeration defines the elements of a cell style.
/// </summary>
[Flags]
public enum StyleElementFlags
{
	/// <summary>
	/// No element.
	/// </summary>
	None			= 0,
	/// <summary>
	/// The font.
	/// </summary>
	Font			= 1,
	/// <summary>
	/// The background color.
	/// </summary>
	BackColor		= 2,
	/// <summary>
	/// The foreground color.
	/// </summary>
	ForeColor		= 4,
	/// <summary>
	/// The margins.
	/// </summary>
	Margins			= 8,
	/// <summary>
	/// The border.
	/// </summary>
	Border			= 16,
	/// <summary>
	/// The text alignment.
	/// </summary>
	TextAlign		= 32,
	/// <summary>
	/// The text effect.
	/// </summary>
	TextEffect		= 64,
	/// <summary>
	/// The image alignment.
	/// </summary>
	ImageAlign		= 128,
	/// <summary>
	/// The image spacing.
	/// </summary>
	ImageSpacing	= 256,
	/// <summary>
	/// The text trimming.
	/// </summary>
	Trimming		= 512,
	/// <summary>
	/// The word wrapping.
	/// </summary>
	WordWrap		= 1024,
	/// <summary>
	/// All elements.
	/// </summary>
	All				= 65535
};

/// <summary>
/// The EditorTypeEnum enumeration defines how a character affects or doesn't affect the editor.
/// </summary>
internal enum EditorTypeEnum 
{ 
	/// <summary>
	/// No effect. The character causes no editing action to occur.
	/// </summary>
	None			= 0, 
	/// <summary>
	/// The character is accepted. The editor is activated with the character.
	/// </summary>
	TextBox			= 1,
	/// <summary>
	/// The character activates the editor in a drop-down list or combo box.
	/// </summary>
	DropDown		= 2, 
	/// <summary>
	/// The character activates the editor in a popup or detail editor.
	/// </summary>
	PopUp			= 3,
	/// <summary>
	/// The character activates the editor in a popup or detail editor, and activates
	/// an incremental search in the list of choices.
	/// </summary>
	PopEdit			= 4,
	/// <summary>
	/// The character activates a checkbox editor that works for an editor type that
	/// requires a value of TRUE/FALSE (such as binary).
	/// </summary>
	Checkbox		= 5,
	/// <summary>
	/// The character toggles the value of the text in the cell (used in a checkbox flexgrid cell).
	/// </summary>
	ToggleText		= 6
};

/// <summary>
/// Allows defining the style of the focus rectangle.
/// </summary>
public enum FocusRectEnum
{
	/// <summary>
	/// No focus rectangle.
	/// </summary>
	None			= 0,
	/// <summary>
	/// Light border.
	/// </summary>
	Light			= 1,
	/// <summary>
	/// Dark border.
	/// </summary>
	Heavy			= 2,
	/// <summary>
	/// Solid border, thickness depends on the current column
	/// width and row height.
	/// </summary>
	Solid			= 3,
	/// <summary>
	/// Raised border.
	/// </summary>
	Raised			= 4,
	/// <summary>
	/// Inset border.
	/// </summary>
	Inset			= 5
};

/// <summary>
/// The FileFormatEnum enumeration defines the format to use when saving a grid to a file.
/// </summary>
public enum FileFormatEnum
{
	/// <summary>
	/// Comma-delimited text file.
	/// </summary>
	TextComma		= 0,
	/// <summary>
	/// Tab-delimited text file.
	/// </summary>
	TextTab			= 1,
	/// <summary>
	/// Custom-delimited text file.
	/// </summary>
	TextCustom		= 2
};

/// <summary>
/// The GridChangedTypeEnum enumeration defines the reason for a grid changed event.
/// </summary>
public enum GridChangedTypeEnum
{
	/// <summary>
	/// A grid-changed event was not triggered by the user. (Not in use.)
	/// </summary>
	None			= 0,
	/// <summary>
	/// An event was triggered because of a grid change.
	/// </summary>
	GridChanged		= 1,
	/// <summary>
	/// The layout was changed.
	/// </summary>
	LayoutChanged	= 2,
	/// <summary>
	/// Part of the grid has been repainted. 
	/// </summary>
	RepaintGrid		= 3,
	/// <summary>
	/// A group of cells has been repainted.
	/// </summary>
	RepaintCell		= 4,
	/// <summary>
	/// A range of cells has been repainted.
	/// </summary>
	RepaintRange	= 5,
	/// <summary>
	/// One or more rows are collapsed.
	/// </summary>
	BeforeCollapse	= 6,
	/// <summary>
	/// One or more rows were collapsed.
	/// </summary>
	AfterCollapse	= 7,
	/// <summary>
	/// One or more rows are made visible.
	/// </summary>
	EnsureVisible	= 8,
	/// <summary>
	/// The selection is changed.
	/// </summary>
	Select			= 9,
	/// <summary>
	/// Row moving has occurred.
	/// </summary>
	RowMoved		= 10,
	/// <summary>
	/// A row was added.
	/// </summary>
	RowAdded		= 11,
	/// <summary>
	/// A row was removed.
	/// </summary>
	RowRemoved		= 12,
	/// <summary>
	/// A row was selected.
	/// </summary>
	RowSelected		= 13,
	/// <summary>
	/// A column was moved.
	/// </summary>
	ColMoved		= 14,
	/// <summary>
	/// A column was added.
	/// </summary>
	ColAdded		= 15,
	/// <summary>
	/// A column was removed.
	/// </summary>
	ColRemoved		= 16,
	/// <summary>
	/// A column was selected.
	/// </summary>
	ColSelected		= 17,
	/// <summary>
	/// Before the selection changed.
	/// </summary>
	BeforeSelChange	= 18,
	/// <summary>
	/// After the selection changed.
	/// </summary>
	AfterSelChange	= 19
};

/// <summary>
/// The HitTestTypeEnum enumeration defines where user input was detected and is
/// used in the Hit event.
/// </summary>
public enum HitTestTypeEnum
{
	/// <summary>
	/// There was no detected user input.
	/// </summary>
	None			= 0,
	/// <summary>
	/// There was a detected hit on a cell.
	/// </summary>
	Cell			= 1,
	/// <summary>
	/// There was a detected hit on a column header.
	/// </summary>
	ColumnHeader	= 2,
	/// <summary>
	/// There was a detected hit on a column resizing area.
	/// </summary>
	ColumnResize	= 3,
	/// <summary>
	/// There was a detected hit on a column splitter freezing area.
	/// </summary>
	ColumnFreeze	= 4,
	/// <summary>
	/// There was a detected hit on a row header.
	/// </summary>
	RowHeader		= 5,
	/// <summary>
	/// There was a detected hit on a row resizing area.
	/// </summary>
	RowResize		= 6,
	/// <summary>
	/// There was a detected hit on a row splitter freezing area.
	/// </summary>
	RowFreeze		= 7,
	/// <summary>
	/// There was a detected hit on a checkbox.
	/// </summary>
	Checkbox		= 8,
	/// <summary>
	/// There was a detected hit on a drop-down button.
	/// </summary>
	EditButton		= 9,
	/// <summary>
	/// There was a detected hit on a tree node bar.
	/// </summary>
	OutlineBar		= 10,
	/// <summary>
	/// There was a detected hit on a tree node.
	/// </summary>
	OutlineTree		= 11,
};

/// <summary>
/// The NodeMoveEnum enumeration defines how a node in the tree should be moved.
/// </summary>
public enum NodeMoveEnum
{
	/// <summary>
	/// Move the node in one level.
	/// </summary>
	In				= 0,
	/// <summary>
	/// Move the node out one level.
	/// </summary>
	Out				= 1,
	/// <summary>
	/// Move the node up one position.
	/// </summary>
	Up				= 2,
	/// <summary>
	/// Move the node down one position.
	/// </summary>
	Down			= 3,
	/// <summary>
	/// Move the node to the first position.
	/// </summary>
	First			= 4,
	/// <summary>
	/// Move the node to the last position.
	/// </summary>
	Last			= 5,
	/// <summary>
	/// Move the node to make it a child of the indicated node.
	/// </summary>
	ChildOf			= 6
};

/// <summary>
/// The NodeTypeEnum enumeration defines the position of a node relative to another
/// for the Node.Move method.
/// </summary>
public enum NodeTypeEnum
{
	/// <summary>
	/// Indicates the root node of a hierarchical structure. It has no parent or siblings.
	/// </summary>
	Root			= 0,
	/// <summary>
	/// Indicates that the node has a parent node, and that it is both the first
	/// and last sibling below its parent.
	/// </summary>
	Parent			= 1,
	/// <summary>
	/// Indicates that the node has a parent node, and is the first sibling of other nodes
	/// below its parent (it may or may not be the last sibling).
	/// </summary>
	FirstChild		= 2,
	/// <summary>
	/// Indicates that the node has a parent node, and that it is the last sibling below its
	/// parent (it may or may not be the first siblingd).
	/// </summary>
	LastChild		= 3,
	/// <summary>
	/// Indicates that the node has a parent node, and that it is the first sibling below its parent.
	/// This type is not set in current versions.
	/// </summary>
	FirstSibling	= 4,
	/// <summary>
	/// Indicates that the node has a parent node, and that it is the last sibling below its parent.
	/// This type is not set in current versions.
	/// </summary>
	LastSibling		= 5,
	/// <summary>
	/// Indicates that the node has a parent node and a following sibling node below its parent.
	/// </summary>
	NextSibling		= 6,
	/// <summary>
	/// Indicates that the node has a parent node and a previous sibling node below its parent.
	/// </summary>
	PreviousSibling	= 7
};

/// <summary>
/// The SubtotalPositionEnum enumeration defines the position of subtotal rows
/// relative to the data.
/// </summary>
public enum SubtotalPositionEnum
{
	/// <summary>
	/// Display a subtotal row above the selected row.
	/// </summary>
	AboveData		= 0,
	/// <summary>
	/// Display a subtotal row below the selected row.
	/// </summary>
	BelowData		= 1
};

/// <summary>
/// The CellStyleEnum enumeration defines the enumeration of the predefined cell styles.
/// </summary>
public enum CellStyleEnum
{
	/// <summary>
	/// The style is the Style.Normal style.
	/// </summary>
	Normal,
	/// <summary>
	/// The style is the Style.Alternate style.
	/// </summary>
    Alternate,
	/// <summary>
	/// The style is the Style.Fixed style.
	/// </summary>
	Fixed,
	/// <summary>
	/// The style is the Style.Highlight style.
	/// </summary>
	Highlight,
	/// <summary>
	/// The style is the Style.Focus style.
	/// </summary>
	Focus,
	/// <summary>
	/// The style is the Style.Search style.
	/// </summary>
	Search,
	/// <summary>
	/// The style is the Style.Frozen style.
	/// </summary>
	Frozen,
	/// <summary>
	/// The style is the Style.EmptyArea style.
	/// </summary>
	EmptyArea,
	/// <summary>
	/// The style is the Style.GrandTotal style.
	/// </summary>
	GrandTotal,
	/// <summary>
	/// The style is the Style.Subtotal0 style.
	/// </summary>
	Subtotal0,
	/// <summary>
	/// The style is the Style.Subtotal1 style.
	/// </summary>
	Subtotal1,
	/// <summary>
	/// The style is the Style.Subtotal2 style.
	/// </summary>
	Subtotal2,
	/// <summary>
	/// The style is the Style.Subtotal3 style.
	/// </summary>
	Subtotal3,
	/// <summary>
	/// The style is the Style.Subtotal4 style.
	/// </summary>
	Subtotal4,
	/// <summary>
	/// The style is the Style.Subtotal5 style.
	/// </summary>
	Subtotal5,
	/// <summary>
	/// Not used as index, just used to calculate the index of
	/// the first custom style (the last of user-defined styles).
	/// </summary>
	FirstCustomStyle
};

/// <summary>
/// The CheckEnum enumeration defines the values of a cell that may contain a TS Checkbox.
/// </summary>
public enum CheckEnum
{
	/// <summary>
	/// No checkbox.
	/// </summary>
	None					= 0,
	/// <summary>
	/// The value is TRUE.
	/// </summary>
	Checked					= 1,
	/// <summary>
	/// The value is FALSE. 
	/// </summary>
	Unchecked				= 2,
	/// <summary>
	/// TS model restricted to two values: the value represents TRUE.
	/// </summary>
	TSChecked				= 3,
	/// <summary>
	/// TS model restricted to two values: the value represents FALSE.
	/// </summary>
	TSUnchecked				= 4,
	/// <summary>
	/// TS model restricted to tree values: the cell contains a NULL value.
	/// </summary>
	TSGrayed				= 5
};

#region C++-specific
/// <summary>
/// None is -1, so the valid glyphs count from zero.
/// </summary>
internal enum GlyphEnum
{
    None = -1,
    Ascending = 0,
    Descending = 1,
    Checked = 2,
    Unchecked = 3,
    Grayed = 4,
    Collapsed = 5,
    Expanded = 6
};

//----------------------------------------------------------
[Flags]
internal enum RowColFlags : short
{
    /// <summary>
    /// The values are distinct single bits, so they can be combined within the short backing type.
    /// </summary>
    None = 0,
    Hidden = 1,
    Selected = 2,
    NoDrag = 4,
    NoSort = 8,
    NoResize = 16,
    NoEdit = 32,
    Merge = 64,
    ImageAndText = 128,
    IsNode = 256,
    Node = IsNode,
    Collapsed = 512
};

internal enum MoveCursorEnum
{
    None,
    CellPrev,
    CellNext,
    CellUp,
    CellDown,
    CellLeft,
    CellRight,
    PageUp,
    PageDown,
    PageLeft,
    PageRight,
    HomeUp,
    EndDown,
    HomeLeft,
    EndRight,
    // the names the keyboard handler uses
    Up = CellUp, Down = CellDown, Previous = CellPrev, Next = CellNext, Left = CellLeft, Right = CellRight,
    HomeCol = HomeUp, EndCol = EndDown, HomeRow = HomeLeft, EndRow = EndRight
};

//-------------------------------------------------------
// TreeStyle flags:
[Flags]
public enum TreeStyleFlags
{
    None = 0x0,
    Lines = 0x1,
    Symbols = 0x2,
    ButtonBar = 0x4,         // reserved.
    Leaf = 0x8,          // reserved.
    /// <summary>
    /// Complete is 0x7, which is Lines, Symbols and ButtonBar together.
    /// </summary>
    Complete = 0x7,
    Simple = Lines | Symbols,
    CompleteLeaf = Complete | Leaf,
    SimpleLeaf = Simple | Leaf
};
#endregion
}
