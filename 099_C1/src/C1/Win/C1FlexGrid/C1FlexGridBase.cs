using System;
using System.Data;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

using C1.Util;
using C1.Util.Licensing;
using C1.Win.C1FlexGrid.Util;
using C1.Win.C1FlexGrid.Util.Styles;

namespace C1.Win.C1FlexGrid
{
    /// <summary>
    /// Common base class for C1FlexGrid and Subgrid classes
    /// </summary>
    public abstract class C1FlexGridBase : Util.BaseControls.ScrollableControl
    {
        //--------------------------------------------------------------------------------
        #region ** static stuff

        // glyphs for checkboxes, sort arrows, etc.
        internal static List<Bitmap> _glyphs;
        internal static StyleContext _staticStyles;
        internal static Style _glyphStyle;

        // points used to draw the row cursor (>)
        static Point[] _ptCursor = new Point[3];

        /// <summary>
        /// Initialize static members.
        /// </summary>
        static C1FlexGridBase()
        {
            // load resources once (all instances share the same glyphs)
            string[] glyphNames = new string[] {
                "Ascending",
                "Descending",
                "Checked", "Unchecked", "Grayed",
                "Collapsed", "Expanded" };

            _glyphs = new List<Bitmap>();
            foreach (string name in glyphNames)
            {
                _glyphs.Add(GetImageResource(name));
            }

            _staticStyles = new StyleContext();
            // Red pixels in glyph bitmaps are drawn transparent.
            _staticStyles.TransparentColor = Color.Red;
            Style s = _staticStyles.AddStyle("Button");
            s.SetAttribute("AlignHorz", AlignHorzEnum.Center);
            s.SetAttribute("AlignVert", AlignVertEnum.Center);
            s.SetAttribute("Wrap", false);
            s.SetAttribute("Trimming", StringTrimming.None);
            s.SetAttribute("AlignImage", AlignImageEnum.CenterCenter);
            s.SetAttribute("Opaque", false);
            _glyphStyle = s;
        }

        // gets a bitmap from the assembly
        static Bitmap GetImageResource(string bmpName)
        {
            // get 16x16 version on large fonts, 13x13 on medium fonts, 9x9 on small fonts
            string sz = string.Empty;
            // Glyph size follows the scroll bar height: 25 or more picks the large set, 15 or more
            // the medium, else the unsuffixed small set.
            int szClient = C1.Util.SystemInformation.HorizontalScrollBarHeight;
            if (szClient >= 25) sz = "L";
            else if (szClient >= 15) sz = "M";

            // get assembly
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();

            // search for matching resource
            foreach (string resName in asm.GetManifestResourceNames())
            {
                if (resName.EndsWith(bmpName + sz + ".bmp"))
                    return new Bitmap(asm.GetManifestResourceStream(resName));
            }

            // not found, return small version
            foreach (string resName in asm.GetManifestResourceNames())
            {
                if (resName.EndsWith(bmpName + ".bmp"))
                    return new Bitmap(asm.GetManifestResourceStream(resName));
            }

            // no matching resources
            return null;
        }

        #endregion

        //--------------------------------------------------------------------------------
        #region ** fields

        // object model
        internal GridModel _grid;

        // handlers
        internal GridMouseHandler _mouseHandler;
        internal GridKbdHandler _kbdHandler;
        internal GridEditHandler _editHandler;

        // last sort for mouse (incremental ascending, descending, or none)
        internal Column _mouseSortCol;

        // visible range
        internal CellRange _viewRange;

        // highlight selected cells
        internal HighLightEnum _highLight;

        // allow interactive operations
        internal FocusRectEnum _focusRect;       // type of focus rectangle to draw around cursor cell;
        internal AllowResizingEnum _allowResizing; // row/col resizing, "all" or "none"
        internal AllowFreezingEnum _allowFreezing; // row/col freezing, "all" or "none"
        internal AllowDraggingEnum _allowDragging; // row/col dragging, "all" or "none"
        internal AllowSortingEnum _allowSorting; // mouse sorting, "across" or "ownly"
        internal DrawModeEnum _drawMode;        // drawing mode
        internal ShowButtonsEnum _showButtons;    // buttons on editable cells
        internal bool _showCursor;                // draw ">" on current row
        internal bool _showSort;                  // draw glyph to indicate sort order
        internal bool _allowEditing;              // allow interactive editing
        internal bool _extendLastCol;             // extends last column to grid width
        internal bool _autoClipboard;             // cut, copy and paste with the keyboard
        internal bool _autoGenerateColumns = true; // create a column for each bound field
        internal VisualStyle _visualStyle;
        ToolTip _cellLabel;                       // shows truncated cell text under the mouse

        // AutoResize column widths after DataSource update.
        internal bool _autoResize;

        // buttons 3D or flat?
        internal bool _flatStyle;

        ProviderInfo _licProvider;

        // re-entrancy guards
        internal bool _validating;
        bool _refreshing;
        bool _cancelScroll;

        // keyboard modifiers from the last key event
        internal bool _control;
        internal bool _shift;

        // time of the last left click (for double-click detection)
        DateTime _lastClick = DateTime.MinValue;
        
        #endregion

        //--------------------------------------------------------------------------------
        #region ** ctor

        /// <summary>
        /// Initializes a new instance of a <see cref="C1FlexGridBase"/>, providing
        /// default/initial values to each property.
        /// </summary>
        public C1FlexGridBase()
        {
            // create model and wire change events
            _grid = new GridModel(50, 10, 1, 1);

            // when grid is created, _designMode is false (grid is not parented)
            _grid._designMode = true;
            _grid._view = this;

            // create handlers
            _mouseHandler = new GridMouseHandler(this);
            _kbdHandler = new GridKbdHandler(this);
            _editHandler = new GridEditHandler(this);

            // wire grid events
            _grid.OnGridChanged += OnGridChanged;

            // initialize styles
            // NOTE: Font is needed to measure text, do it before anything else!
            Styles.Normal.Font = this.Font;
            base.BackColor = Styles.Normal.BackColor;
            OnFontChanged();

            // initialize properties
            AllowEditing = true;
            AllowSorting = AllowSortingEnum.SingleColumn;
            AllowResizing = AllowResizingEnum.Columns;
            AllowDragging = AllowDraggingEnum.Columns;
            AutoResize = true;
            HighLight = HighLightEnum.Always;
            FocusRect = FocusRectEnum.Light;
            DrawMode = DrawModeEnum.Normal;
            ShowButtons = ShowButtonsEnum.WithFocus;
            ShowCursor = false;
            ShowSort = true;

            // new buttons look different from the old "flat" style in .NET Standard edition
            _flatStyle = true;
            _mouseSortCol = null;

            _licProvider = new ProviderInfo(typeof(C1FlexGridBase), this);
        }
        #endregion

		//--------------------------------------------------------------------------------
		#region ** licensing information
        /// <summary>
        /// Gets the licensing information.
        /// </summary>
        public ProviderInfo LicensingInformation
        {
            get
            {
                return _licProvider;
            }
        }
		#endregion

		//--------------------------------------------------------------------------------
		#region ** common properties

		/// <summary>
		/// Gets or sets support information used in C1Report generation.
		/// </summary>
		public string SupportInfo
		{
			get
			{
				return String.Empty; ;
			}
			set
			{
			}
		}
		/// <summary>
		/// Determines whether SupportInfo should be persisted.
		/// </summary>
		/// <returns>A value indicating whether to persist SupportInfo.</returns>
		public bool ShouldSerializeSupportInfo()
		{
			return false;
		}

		/// <summary>
		/// Gets or sets the text contained in the cell with the specified
        /// row and column indices.
        /// For more information see <see cref="GetData"/> and <see cref="SetData"/>.
		/// </summary>
		public object this[int row, int col]
		{
			get { return GetData(row, col); }
			set { SetData(row, col, value); }
		}

		/// <summary>
		/// Gets or sets the text contained in the cell with the specified
		/// row index and column name.
		/// For more information see <see cref="GetData"/> and <see cref="SetData"/>.
		/// </summary>
		public object this[int row, string colName]
		{
			get { return GetData(row, Cols[colName].Index); }
			set { SetData(row, Cols[colName].Index, value); }
		}

		/// <summary>
		/// Occurs when the grid object model changes.
		/// </summary>
        public event GridChangedEventHandler GridChanged;

		/// <summary>
		/// Occurs before processing a mouse event in case user interaction via click cancelled.
		/// </summary>
        public event BeforeMouseDownEventHandler BeforeMouseDown;

		/// <summary>
		/// Occurs before the control allows dragging a row.
		/// </summary>
        public event DragRowColEventHandler BeforeDragRow;

		/// <summary>
		/// Occurs after the control drags a row.
		/// </summary>
        public event DragRowColEventHandler AfterDragRow;
        
        /// <summary>
		/// Occurs before the control allows dragging a column.
		/// </summary>
        public event DragRowColEventHandler BeforeDragColumn;

		/// <summary>
		/// Occurs after the control drags a column.
		/// </summary>
        public event DragRowColEventHandler AfterDragColumn;

		/// <summary>
		/// Occurs before the control sorts all rows by the values of the cells in a particular column.
		/// </summary>
        public event SortColEventHandler BeforeSort;

		/// <summary>
		/// Occurs after the control sorts all rows by the values of the cells in a particular column.
		/// </summary>
        public event SortColEventHandler AfterSort;

		/// <summary>
		/// Occurs before the control sizes a row to fit the widest cell.
		/// </summary>
        public event RowColEventHandler BeforeAutosizeRow;

		/// <summary>
		/// Occurs before the control sizes a column to fit the widest cell.
		/// </summary>
        public event RowColEventHandler BeforeAutosizeColumn;

		/// <summary>
		/// Occurs before the control adjusts the height of a row.
		/// </summary>
        public event RowColEventHandler BeforeResizeRow;

		/// <summary>
		/// Occurs after the control adjusts the height of a row.
		/// </summary>
        public event RowColEventHandler AfterResizeRow;

		/// <summary>
		/// Occurs before the control adjusts the width of a column.
		/// </summary>
        public event RowColEventHandler BeforeResizeColumn;

		/// <summary>
		/// Occurs after the control adjusts the width of a column.
		/// </summary>
        public event RowColEventHandler AfterResizeColumn;

		/// <summary>
		/// Occurs before the control sets the Frozen property in a row.
		/// </summary>
        public event RowColEventHandler BeforeFreezeRow;

		/// <summary>
		/// Occurs after the control sets the Frozen property in a row.
		/// </summary>
        public event RowColEventHandler AfterFreezeRow;

		/// <summary>
		/// Occurs before the control sets the Frozen property in a column.
		/// </summary>
        public event RowColEventHandler BeforeFreezeColumn;

		/// <summary>
		/// Occurs after the control sets the Frozen property in a column.
		/// </summary>
        public event RowColEventHandler AfterFreezeColumn;
        /// <summary>
		/// Occurs before the content of the grid scrolls.
		/// </summary>
        public event RangeEventHandler BeforeScroll;

		/// <summary>
		/// Occurs after the content of the grid scrolls.
		/// </summary>
        public event RangeEventHandler AfterScroll;

		/// <summary>
		/// Occurs when the scroll box that shows a tip is shown.
		/// </summary>
        public event RowColEventHandler BeforeScrollTip;

		/// <summary>
		/// Occurs before the current cell changes.
		/// </summary>
        public event RangeEventHandler BeforeRowColChange;

		/// <summary>
		/// Occurs after the current cell changes.
		/// </summary>
        public event RangeEventHandler AfterRowColChange;

		/// <summary>
		/// Occurs before the selection changes.
		/// </summary>
        public event RangeEventHandler BeforeSelChange;

		/// <summary>
		/// Occurs after the selection changes.
		/// </summary>
        public event RangeEventHandler AfterSelChange;

		/// <summary>
		/// Occurs when the cell focus moves to a new position, either with the mouse or with the keyboard.
		/// </summary>
        public event EventHandler RowColChange;

		/// <summary>
		/// Occurs when the range of selected cells changes.
		/// </summary>
        public event EventHandler SelChange;

		/// <summary>
		/// Occurs when the user moves to another column, row, or cell range.
		/// </summary>
        public event EventHandler LeaveCell;

		/// <summary>
		/// Occurs when the user moves to another column, row, or cell range.
		/// </summary>
        public event EventHandler EnterCell;

		/// <summary>
		/// Occurs when the user selects a cell and chooses to edit its contents.
		/// </summary>
        public event RowColEventHandler StartEdit;

		/// <summary>
		/// Occurs when the user begins to modify the contents of a cell.
		/// </summary>
        public event RowColEventHandler BeforeEdit;

		/// <summary>
		/// Occurs after the user modifies the contents of a cell.
		/// </summary>
        public event RowColEventHandler AfterEdit;

		/// <summary>
		/// Occurs when the user clicks on the button cell.
		/// </summary>
        public event RowColEventHandler CellButtonClick;

		/// <summary>
		/// Occurs before the user begins to modify the contents of a cell to specify the content of the editor control.
		/// </summary>
        public event RowColEventHandler SetupEditor;

		/// <summary>
		/// Occurs before validating the edited content.
		/// </summary>
        public event ValidateEditEventHandler ValidateEdit;

		/// <summary>
		/// Occurs when the selection in a combobox editor changes.
		/// </summary>
        public event EventHandler ChangeEdit;

		/// <summary>
		/// Occurs when the user presses a key while editing down.
		/// </summary>
        public event KeyEditEventHandler KeyDownEdit;

		/// <summary>
		/// Occurs when the user releases a key while editing down.
		/// </summary>
        public event KeyEditEventHandler KeyUpEdit;

		/// <summary>
		/// Occurs when the user presses a key which generates a character while editing.
		/// </summary>
        public event KeyPressEditEventHandler KeyPressEdit;

		/// <summary>
		/// Occurs after a cell's contents have changed.
		/// </summary>
        public event RowColEventHandler CellChanged;

		/// <summary>
		/// Occurs after the data displayed in the grid is filled from the data source.
		/// </summary>
        public event ListChangedEventHandler AfterDataRefresh;

		/// <summary>
		/// Occurs before the node is collapsed or expanded.
		/// </summary>
        public event RowColEventHandler BeforeCollapse;

		/// <summary>
		/// Occurs after the node is collapsed or expanded.
		/// </summary>
        public event RowColEventHandler AfterCollapse;

		/// <summary>
		/// Occurs when an exception occurs in the grid.
		/// </summary>
        public event GridErrorEventHandler GridError;

		// ownerDraw
		/// <summary>
		/// Occurs when DrawMode is OwnerDraw and the cell needs to be drawn.
		/// </summary>
        public event OwnerDrawCellEventHandler OwnerDrawCell;

        #endregion

        //--------------------------------------------------------------------------------
        #region ** event handling

        // raise events from derived class and from dragging

        /// <summary>
        /// Occurs when the user starts dragging a row or column.
        /// Raises the <see cref="BeforeDragRow"/> and <see cref="BeforeDragColumn"/> events,
        /// depending on the area clicked.
        /// </summary>
        /// <param name="e">An <see cref="DragRowColEventArgs"/> that contains the event data.</param>
        protected internal virtual void OnBeforeDragRowCol(DragRowColEventArgs e)
        {
            if (e.Col > -1 && BeforeDragColumn != null)
                BeforeDragColumn(this, e);

            if (e.Row > -1 && BeforeDragRow != null)
                BeforeDragRow(this, e);
        }

        /// <summary>
        /// Occurs when the user stops dragging a row or column.
        /// Raises the <see cref="AfterDragRow"/> and <see cref="AfterDragColumn"/> events,
        /// depending on the area clicked.
        /// </summary>
        /// <param name="e">An <see cref="DragRowColEventArgs"/> that contains the event data.</param>
        protected internal virtual void OnAfterDragRowCol(DragRowColEventArgs e)
        {
            if (e.Col > -1 && AfterDragColumn != null)
                AfterDragColumn(this, e);

            if (e.Row > -1 && AfterDragRow != null)
                AfterDragRow(this, e);
        }

        /// <summary>
        /// Occurs when the user double-clicks a cell separator to autosize a row or column.
        /// Raises the <see cref="BeforeAutosizeRow"/> and <see cref="BeforeAutosizeColumn"/> events,
        /// depending on the area double-clicked.
        /// </summary>
        /// <param name="e">An <see cref="RowColEventArgs"/> that contains the event data.</param>
        protected internal virtual void OnBeforeAutosizeRowCol(RowColEventArgs e)
        {
            if (e.Col > -1 && BeforeAutosizeColumn != null)
                BeforeAutosizeColumn(this, e);

            if (e.Row > -1 && BeforeAutosizeRow != null)
                BeforeAutosizeRow(this, e);
        }

        /// <summary>
        /// Occurs when the user drags a cell separator to resize a row or column.
        /// Raises the <see cref="BeforeResizeRow"/> and <see cref="BeforeResizeColumn"/> events,
        /// depending on the area dragged.
        /// </summary>
        /// <param name="e">An <see cref="RowColEventArgs"/> that contains the event data.</param>
        protected internal virtual void OnBeforeResizeRowCol(RowColEventArgs e)
        {
            if (e.Col > -1 && BeforeResizeColumn != null)
                BeforeResizeColumn(this, e);

            if (e.Row > -1 && BeforeResizeRow != null)
                BeforeResizeRow(this, e);
        }

        /// <summary>
        /// Occurs when the user stops dragging a cell separator to resize a row or column.
        /// Raises the <see cref="AfterResizeRow"/> and <see cref="AfterResizeColumn"/> events,
        /// depending on the area dragged.
        /// </summary>
        /// <param name="e">An <see cref="RowColEventArgs"/> that contains the event data.</param>
        protected internal virtual void OnAfterResizeRowCol(RowColEventArgs e)
        {
            if (e.Col > -1 && AfterResizeColumn != null)
                AfterResizeColumn(this, e);

            if (e.Row > -1 && AfterResizeRow != null)
                AfterResizeRow(this, e);
        }

        /// <summary>
        /// Occurs when the user clicks a fixed cell to freeze a row or column.
        /// Raises the <see cref="BeforeFreezeRow"/> and <see cref="BeforeFreezeColumn"/> events,
        /// depending on the area clicked.
        /// </summary>
        /// <param name="e">An <see cref="RowColEventArgs"/> that contains the event data.</param>
        protected internal virtual void OnBeforeFreezeRowCol(RowColEventArgs e)
        {
            if (e.Col > -1 && BeforeFreezeColumn != null)
                BeforeFreezeColumn(this, e);

            if (e.Row > -1 && BeforeFreezeRow != null)
                BeforeFreezeRow(this, e);
        }

        /// <summary>
        /// Occurs after the user clicks a fixed cell to freeze a row or column.
        /// Raises the <see cref="AfterFreezeRow"/> and <see cref="AfterFreezeColumn"/> events,
        /// depending on the area clicked.
        /// </summary>
        /// <param name="e">An <see cref="RowColEventArgs"/> that contains the event data.</param>
        protected internal virtual void OnAfterFreezeRowCol(RowColEventArgs e)
        {
            if (e.Col > -1 && AfterFreezeColumn != null)
                AfterFreezeColumn(this, e);

            if (e.Row > -1 && AfterFreezeRow != null)
                AfterFreezeRow(this, e);
        }

        /// <summary>
		/// Occurs before the selection is about to change and raises the BeforeSelChange /
        /// BeforeRowColChange events.
        /// </summary>
        protected internal virtual void OnBeforeSelChange()
        {
            // check what's changing
            CellRange rgOld = SelHandler._oldRange;
            CellRange rgNew = SelHandler._newRange;
            // The cursor cell is the r1/c1 corner, so a change there is a row/col change; a change
            // only in r2/c2 just resizes the selection.
            bool rowcolChanged = rgOld.r1 != rgNew.r1 || rgOld.c1 != rgNew.c1;
            bool selChanged = rgOld.r2 != rgNew.r2 || rgOld.c2 != rgNew.c2;

            // handle BeforeRowColChange/BeforeSelChange
            RangeEventArgs e = null;
            if (selChanged || rowcolChanged)
            {
                e = new RangeEventArgs(rgOld, rgNew);
            }

            // Reset the cancel flag each time so a previous cancellation does not block this
            // change.
            SelHandler._selCancel = false;
            if (rowcolChanged)
            {
                if (LeaveCell != null)
                {// also raise standard event
                    LeaveCell(this, EventArgs.Empty);
                }
                if (BeforeRowColChange != null)
                {
                    BeforeRowColChange(this, e);
                    // Cancel from BeforeRowColChange skips BeforeSelChange entirely; the flag is
                    // read by the selection handler to abort the move.
                    SelHandler._selCancel = e.Cancel;
                }
            }
            if (SelHandler._selCancel)
            {
                return;
            }
            if (rowcolChanged || selChanged)
            {
                if (BeforeSelChange != null)
                {
                    BeforeSelChange(this, e);
                    SelHandler._selCancel = e.Cancel;
                }
            }
        }

        /// <summary>
        /// Occurs after the selection changes.
        /// Raises the AfterSelChange / AfterRowColChange events.
        /// </summary>
        protected internal virtual void OnAfterSelChange()
        {
            // check what's changing
            CellRange rgOld = SelHandler._oldRange;
            CellRange rgNew = SelHandler._newRange;
            bool rowcolChanged = rgOld.r1 != rgNew.r1 || rgOld.c1 != rgNew.c1;
            bool selChanged = rgOld.r2 != rgNew.r2 || rgOld.c2 != rgNew.c2;

            // handle AfterRowColChange/AfterSelChange
            RangeEventArgs e = null;
            if (selChanged || rowcolChanged)
            {
                e = new RangeEventArgs(rgOld, rgNew);
            }
            if (rowcolChanged)
            {
                if (EnterCell != null)
                { // also raise standard event
                    EnterCell(this, EventArgs.Empty);
                }
                if (RowColChange != null)
                { // also raise standard event
                    RowColChange(this, EventArgs.Empty);
                }
                if (AfterRowColChange != null)
                {
                    AfterRowColChange(this, e);
                }
            }
            if (selChanged || rowcolChanged)
            {
                if (SelChange != null)
                {// also raise standard event
                    SelChange(this, EventArgs.Empty);
                }
                if (AfterSelChange != null)
                {
                    AfterSelChange(this, e);
                }
            }
        }

        // raise events from grid (transactions)
        internal bool CanStartEdit(int row, int col)
        {
            if (!this.AllowEditing || _grid.IsBadRowCol(row, col))
            {
                return false;
            }
            if (!this.Cols[col].AllowEditing || !this.Rows[row].AllowEditing)
            {
                return false;
            }
            if (BeforeEdit != null)
            {
                RowColEventArgs e = new RowColEventArgs(row, col);
                BeforeEdit(this, e);
                if (e.Cancel)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Occurs after the user modifies the contents of a cell.
        /// Raises the <see cref="AfterEdit"/> event.
        /// </summary>
        /// <param name="row">The index of the row to edit.</param>
        /// <param name="col">The index of the column to edit.</param>
        protected internal virtual void OnAfterEdit(int row, int col)
        {
            if (AfterEdit != null)
            {
                AfterEdit(this, new RowColEventArgs(row, col));
            }
        }
        /// <summary>
        /// Occurs before the user begins to modify the contents of a cell to specify
        /// the content of the editor control.
        /// Raises the <see cref="SetupEditor"/> event.
        /// </summary>
        /// <param name="row">The index of the row to edit.</param>
        /// <param name="col">The index of the column to edit.</param>
        protected internal virtual void OnSetupEditor(int row, int col)
        {
            if (SetupEditor != null)
            {
                SetupEditor(this, new RowColEventArgs(row, col));
            }
        }
        /// <summary>
        /// Occurs when the selection in a combobox editor changes.
        /// Raises the <see cref="ChangeEdit"/> event.
        /// </summary>
        protected internal virtual void OnChangeEdit()
        {
            if (ChangeEdit != null)
            {
                ChangeEdit(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Occurs after the user clicks on the button cell.
        /// Raises the <see cref="CellButtonClick"/> event.
        /// </summary>
        /// <param name="row">The index of the row to edit.</param>
        /// <param name="col">The index of the column to edit.</param>
        protected internal virtual void OnCellButtonClick(int row, int col)
        {
            if (CellButtonClick != null)
            {
                CellButtonClick(this, new RowColEventArgs(row, col));
            }
        }
        /// <summary>
        /// Occurs when the user releases a key while editing down.
        /// Raises the <see cref="KeyUpEdit"/> event.
        /// </summary>
        /// <param name="row">The index of the row to edit.</param>
        /// <param name="col">The index of the column to edit.</param>
        /// <param name="e">An <see cref="KeyEditEventArgs"/> that contains the event data.</param>
        protected internal virtual bool OnKeyUpEdit(int row, int col, KeyEventArgs e)
        {
            if (KeyUpEdit == null)
            {
                return false;
            }
            KeyEditEventArgs eArgs = new KeyEditEventArgs(row, col, e);
            KeyUpEdit(this, eArgs);
            return eArgs.Handled;
        }
        /// <summary>
        /// Occurs when the user presses a key while editing down.
        /// Raises the <see cref="KeyDownEdit"/> event.
        /// </summary>
        /// <param name="row">The index of the row to edit.</param>
        /// <param name="col">The index of the column to edit.</param>
        /// <param name="e">An <see cref="KeyEditEventArgs"/> that contains the event data.</param>
        protected internal virtual bool OnKeyDownEdit(int row, int col, KeyEventArgs e)
        {
            if (KeyDownEdit == null)
            {
                return false;
            }
            KeyEditEventArgs eArgs = new KeyEditEventArgs(row, col, e);
            KeyDownEdit(this, eArgs);
            return eArgs.Handled;
        }
        /// <summary>
        /// Occurs when the user releases a key while editing down.
        /// Raises the <see cref="KeyPressEdit"/> event.
        /// </summary>
        /// <param name="row">The index of the row to edit.</param>
        /// <param name="col">The index of the column to edit.</param>
        /// <param name="e">An <see cref="KeyPressEditEventArgs"/> that contains the event data.</param>
        protected internal virtual bool OnKeyPressEdit(int row, int col, KeyPressEventArgs e)
        {
            if (KeyPressEdit == null)
            {
                return false;
            }
            KeyPressEditEventArgs eArgs = new KeyPressEditEventArgs(row, col, e);
            KeyPressEdit(this, eArgs);
            return eArgs.Handled;
        }
        /// <summary>
        /// Occurs when the user selects a cell and chooses to edit its contents.
        /// Raises the <see cref="StartEdit"/> event.
        /// </summary>
        /// <param name="row">The index of the row to edit.</param>
        /// <param name="col">The index of the column to edit.</param>
        /// <returns>True if started edit successfully, false otherwise.</returns>
        protected internal virtual bool OnStartEdit(int row, int col)
        {
            if (StartEdit == null)
            {
                return false;
            }
            RowColEventArgs e = new RowColEventArgs(row, col);
            StartEdit(this, e);
            Invalidate(row, col);
            // Returns the handler's Cancel flag, not success, despite the documented return value.
            return e.Cancel;
        }
        /// <summary>
        /// Occurs before validating the edited content.
        /// Raises the <see cref="ValidateEdit"/> event.
        /// </summary>
        /// <param name="row">The index of the row to edit.</param>
        /// <param name="col">The index of the column to edit.</param>
        /// <param name="valid">Whether the current value is valid.</param>
        /// <returns>True to cancel edit, false to accept.</returns>
        protected internal virtual bool OnValidateEdit(int row, int col, bool valid)
        {
            if (ValidateEdit == null)
            {
                // With no handler, the edit is cancelled exactly when the value is invalid.
                return !valid;
            }
            CheckEnum newValue = GetNextCheckValue(row, col);
            ValidateEditEventArgs e = new ValidateEditEventArgs(row, col, newValue);
            e.Cancel = !valid;
            // Re-entrant validation (a ValidateEdit handler triggering another edit) is refused by
            // returning true, which cancels the inner edit.
            if (_validating)
            {
                return true;
            }
            // The guard is not reset if the handler throws, so an exception here leaves later
            // validations cancelled.
            _validating = true;
            ValidateEdit(this, e);
            _validating = false;
            return e.Cancel;
        }
        internal bool OnValidateEdit(int row, int col)
        {
            return OnValidateEdit(row, col, true);
        }

        // handle data-bindings

        /// <summary>
        /// Occurs after the data displayed in the grid is filled from the data source.
        /// </summary>
        /// <param name="e">A <see cref="ListChangedEventHandler"/> that contains the event data.</param>
        protected internal virtual void OnDataRefresh(ListChangedEventArgs e)
        {
            if (AfterDataRefresh != null)
            {
                AfterDataRefresh(this, e);
            }
        }
        /// <summary>
        /// Occurs after a cell's contents have changed.
        /// </summary>
        /// <param name="row">The index of the changed row.</param>
        /// <param name="col">The index of the changed column.</param>
        protected internal virtual void OnCellChanged(int row, int col)
        {
            if (CellChanged != null)
            {
                CellChanged(this, new RowColEventArgs(row, col));
            }
        }
        /// <summary>
        /// Occurs before the node is collapsed or expanded.
        /// </summary>
        /// <param name="row">The index of the row representing the node to be collapsed or expanded..</param>
        protected internal virtual void OnBeforeCollapse(int row)
        {
            if (BeforeCollapse == null)
            {
                return;
            }
            RowColEventArgs eA = new RowColEventArgs(row, _grid._tree.Column);
            BeforeCollapse(this, eA);
            _grid._tree._cancel = eA.Cancel;
        }
        /// <summary>
        /// Occurs after the node is collapsed or expanded.
        /// </summary>
        /// <param name="row">The index of the row representing the node that has been collapsed or expanded.</param>
        protected internal virtual void OnAfterCollapse(int row)
        {
            if (AfterCollapse == null)
            {
                return;
            }
            RowColEventArgs eA = new RowColEventArgs(row, _grid._tree.Column);
            AfterCollapse(this, eA);
        }
        /// <summary>
        /// Occurs when an exception occurs in the grid.
        /// Raises the <see cref="GridError"/> event.
        /// </summary>
        /// <param name="row">The index of the row where exception occurred.</param>
        /// <param name="col">The index of the column index where the exception occurred.</param>
        /// <param name="exception">The exception that was caught.</param>
        /// <param name="handled">To become true when grid option is handled as SetStyle argument, otherwise false.</param>
        protected internal virtual void OnGridError(int row, int col, Exception exception, bool handled)
        {
            if (GridError != null)
            {
                GridErrorEventArgs eArgs = new GridErrorEventArgs(row, col, exception, handled);
                GridError(this, eArgs);
                handled = eArgs.Handled;
            }
            // When no handler exists, handled keeps the caller's value; passing false rethrows the
            // exception to the caller.
            if (!handled)
            {
                throw exception;
            }
        }

        #endregion

        //--------------------------------------------------------------------------------
        #region ** ComboB ox interaction
        // raise events from derived class
        /// <summary>
        /// Occurs after the drop-down list closes.
        /// </summary>
        public event RowColEventHandler ComboCloseUp;
        /// <summary>
        /// Occurs before a combo drop-down window appears.
        /// </summary>
        public event RowColEventHandler ComboDropDown;
        /// <summary>
        /// Occurs before a combo drop-down window appears.
        /// Raises the <see cref="ComboDropDown"/> event.
        /// </summary>
        /// <param name="col">Column index associated to combobox.</param>
        protected internal virtual void OnComboDropDown(int row, int col)
        {
            if (ComboDropDown != null )
            {
                ComboDropDown(this, new RowColEventArgs(row, col));
            }
        }
        /// <summary>
        /// Occurs after the drop-down list closes.
        /// Raises the <see cref="ComboCloseUp"/> event.
        /// </summary>
        /// <param name="col">Column index associated to combobox.</param>
        protected internal virtual void OnComboCloseUp(int row, int col)
        {
            if (ComboCloseUp != null)
            {
                ComboCloseUp(this, new RowColEventArgs(row, col));
            }
        }
        #endregion

        //--------------------------------------------------------------------------------
        #region ** styles

        /// <summary>
		/// Gets or sets the text associated with the control.
		/// </summary>
		public override string Text
		{
			get { return base.Text; }
            set { base.Text = value; }
        }

        /// <summary>
        /// Gets a clone of the <see cref="C1.Win.C1FlexGrid.CellStyle"/> for
        /// a cell in the grid.
        /// </summary>
        /// <param name="row">The index of the row that contains the cell.</param>
        /// <param name="col">The index of the column that contains the cell.</param>
        /// <returns>The style for the specified cell.</returns>
        public CellStyle GetCellStyle(int row, int col)
		{
            Style s = _grid.GetCellStyle(row, col);
            if (s == null) return null;
            return new CellStyle(s);
		}

        /// <summary>
        /// Sets the style to be used when rendering a cell in the grid.
        /// </summary>
        /// <param name="row">The index of the row in the grid.</param>
        /// <param name="col">The index of the column in the grid.</param>
        /// <param name="newStyle">A <see cref="CellStyle"/> or a <see cref="CellRange"/>.</param>
        /// <remarks>Use this method to assign styles to cells or ranges.
        /// Use <see cref="CellRange.Style"/> to set styles for ranges.</remarks>
        public void SetCellStyle(int row, int col, CellStyle newStyle)
		{
            Style s = (newStyle == null) ? null : newStyle._style;
            _grid.SetCellStyle(row, col, s);
        }

        /// <summary>
        /// Sets the style of a cell to the style of <see cref="Styles"/> with the given name.
        /// </summary>
        public void SetCellStyle(int row, int col, string styleName)
        {
            SetCellStyle(row, col, Styles[styleName]);
        }

        /// <summary>
        /// Gets the <see cref="C1.Win.C1FlexGrid.CellStyle"/> that will be used to render the
        /// content of a cell of the grid.
        /// </summary>
        /// <param name="row">The index of the row of the cell.</param>
        /// <param name="col">The index of the column of the cell.</param>
        /// <returns>The style that will be used to render a cell of the display.</returns>
        /// <remarks>
        /// The <see cref="CellStyle"/> used to render a cell of C1FlexGrid is a combination of the styles
        /// that have been applied. If no style has been applied to a particular cell, then the default styles
        /// of the parent row, column and grid are used.<BR/>
        /// This function returns the style that would be applied to a particular cell,
        /// taking heritage into account.
        /// </remarks>
        public CellStyle GetCellStyleDisplay(int row, int col)
		{
            Style s = GetStyleDisplay(row, col);
            return new CellStyle(s);
		}
        /// <summary>
        /// Gets the image assigned to a cell in the grid.
        /// </summary>
        /// <param name="row">The index of the row that contains the cell that contains the image.</param>
        /// <param name="col">The index of the column that contains the cell that contains the image.</param>
        /// <returns>
        /// The <see cref="Image"/> assigned to the cell, or a null reference (Nothing in Visual Basic) if 
        /// the cell is not assigned an image.
        /// </returns>
        public System.Drawing.Image GetCellImage(int row, int col)
        {
            return _grid.GetCellImage(row, col);
        }
        /// <summary>
        /// Assigns a <see cref="System.Drawing.Image"/> to a cell in the grid.
        /// </summary>
        /// <param name="row">The index of the row that contains the cell to be assigned the image.</param>
        /// <param name="col">The index of the column that contains the cell to be assigned the image.</param>
        /// <param name="newImage">
        /// An <see cref="System.Drawing.Image"/> representing the image to be assigned to the cell, or null
        /// (Nothing in Visual Basic) to clear a previously assigned image.
        /// </param>
        public void SetCellImage(int row, int col, System.Drawing.Image newImage)
        {
            _grid.SetCellImage(row, col, newImage);
        }
        #endregion

        //--------------------------------------------------------------------------------
        #region ** highlighting and row/col sizing and dragging properties

        /// <summary>
        /// Gets or sets a value indicating whether the user can drag cell separators
        /// with the mouse to resize columns, rows, neither, or both.
        /// </summary>
		public AllowResizingEnum AllowResizing
		{
			get { return _allowResizing; }
			set
			{
				_allowResizing = value;
			}
		}

		/// <summary>
		/// Determines whether AllowResizing should be persisted.
		/// </summary>
		/// <returns>A value indicating whether to persist AllowResizing.</returns>
		public bool ShouldSerializeAllowResizing()
		{
            return _allowResizing != AllowResizingEnum.Columns;
		}

        /// <summary>
        /// Gets or sets a value indicating whether the user can freeze rows or columns by
        /// dragging cell separators with the mouse.
        /// </summary>
        [DefaultValue(AllowFreezingEnum.None)]
        public AllowFreezingEnum AllowFreezing
        {
            get { return _allowFreezing; }
			set
			{
                _allowFreezing = value;
			}
		}

		/// <summary>
		/// Determines whether AllowFreezing should be persisted.
		/// </summary>
		/// <returns>A value indicating whether to persist AllowFreezing.</returns>
		public bool ShouldSerializeAllowFreezing()
		{
            return _allowFreezing !=  AllowFreezingEnum.None;
		}

        /// <summary>
        /// Gets or sets a value indicating whether the user can drag rows or columns with the
        /// mouse.
        /// </summary>
		public AllowDraggingEnum AllowDragging
		{
			get { return _allowDragging; }
			set
			{
				_allowDragging = value;
			}
		}

		/// <summary>
		/// Determines whether AllowDragging should be persisted.
		/// </summary>
		/// <returns>A value indicating whether to persist AllowDragging.</returns>
		public bool ShouldSerializeAllowDragging()
		{
            return _allowDragging != AllowDraggingEnum.Columns;
		}

        /// <summary>
        /// Gets or sets a value that determines whether the object highlights selected cells.
        /// </summary>
        public HighLightEnum HighLight
        {
            get { return _highLight; }
            set
            {
                if (_highLight != value)
                {
                    _highLight = value;
                    Invalidate();
                }
            }
        }
		/// <summary>
		/// Determines whether HighLight should be persisted.
		/// </summary>
		/// <returns>A value indicating whether to persist HighLight.</returns>
		public bool ShouldSerializeHighLight()
		{
            return _highLight != HighLightEnum.Always;
        }

        /// <summary>
        /// Gets or sets a value indicating the appearance of the focus rectangle
        /// for the current cell.
        /// </summary>
		public FocusRectEnum FocusRect
		{
			get { return _focusRect; }
			set
			{
				if (_focusRect != value)
				{
					_focusRect = value;
					Invalidate(SelHandler.GetCursor());
				}
			}
		}
		/// <summary>
		/// Determines whether FocusRect should be persisted.
		/// </summary>
		/// <returns>A value indicating whether to persist FocusRect.</returns>
		public bool ShouldSerializeFocusRect()
		{
            return _focusRect != FocusRectEnum.Light;
        }
        #endregion

        //--------------------------------------------------------------------------------
        #region ** editing properties

        /// <summary>
		/// Gets or sets a value indicating whether the user can edit the
		/// contents of cells of the control.
		/// </summary>
        public bool AllowEditing
		{
			get { return _allowEditing; }
			set { _allowEditing = value; }
		}

        /// <summary>
        /// Gets or sets a value indicating when buttons with ellipses appear
        /// to the right of grid cells.
        /// </summary>
        public ShowButtonsEnum ShowButtons
        {
            get { return _showButtons; }
            set
            {
                _showButtons = value;
                Invalidate();
            }
        }
		/// <summary>
		/// Determines whether ShowButtons should be persisted.
		/// </summary>
		/// <returns>A value indicating whether to persist ShowButtons.</returns>
		public bool ShouldSerializeShowButtons()
		{
            return this.ShowButtons != ShowButtonsEnum.WithFocus;
		}
        /// <summary>
        /// Gets or sets a value that determines whether
        /// the grid draws a &gt; sign in the current row.
        /// </summary>
        [DefaultValue(false)]
        public bool ShowCursor
        {
            get { return _showCursor; }
            set
            {
                _showCursor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether
        /// to draw a sort glyph next to the column sorting chosen by clicking on a column header.
        /// </summary>
        [DefaultValue(true)]
        public bool ShowSort
        {
            get { return _showSort; }
            set
            {
                _showSort = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets whether the user can click column header for autosort data at this column and press Ctrl for mutiple sort.
        /// AllowSortingEnum values determine this property value.
        /// </summary>
        public AllowSortingEnum AllowSorting
        {
            get { return _allowSorting; }
            set
            {
                _allowSorting = value;
                Invalidate();
            }
        }

		/// <summary>
		/// Determines whether AllowSorting should be persisted.
		/// </summary>
		/// <returns>A value indicating whether to persist AllowSorting.</returns>
		public bool ShouldSerializeAllowSorting()
		{
            return AllowSorting != AllowSortingEnum.SingleColumn;
		}

        /// <summary>
        /// Gets or sets a value indicating whether to extend the last column to fill the grid
        /// client area.
        /// </summary>
        [DefaultValue(false)]
        public bool ExtendLastCol
        {
            get { return _extendLastCol; }
            set
            {
                if (_extendLastCol != value)
                {
                    _extendLastCol = value;
                    Invalidate();
                }
            }
        }
        #endregion

        //--------------------------------------------------------------------------------
        #region ** selection / navigation properties

        /// <summary>
		/// Gets or sets the row that contains the cell with the focus.
		/// </summary>
        public int Row
        {
            get { return SelHandler._range.r1; }
            set { Select(value, this.Col); }
        }

        /// <summary>
        /// Gets or sets the column that contains the cell with the focus.
        /// </summary>
        public int Col
        {
            get { return SelHandler._range.c1; }
            set { Select(this.Row, value); }
        }

        /// <summary>
        /// Gets or sets the bottom row of the selection.
        /// </summary>
        /// <value>A zero-based value that represents the index of the bottom row of the selection.</value>
        public int RowSel
        {
            get { return SelHandler._range.r2; }
            set { ExtendSelection(value, this.ColSel, false); }
        }

        /// <summary>
        /// Gets or sets the last column of the selection.
        /// </summary>
        public int ColSel
        {
            get { return SelHandler._range.c2; }
            set { ExtendSelection(this.RowSel, value, false); }
        }

        /// <summary>
        /// Gets the <see cref="C1.Win.C1FlexGrid.RowCollection"/> object that represents
        /// all of the rows contained in the control.
        /// </summary>
        public RowCollection Rows
        {
            get { return _grid._rows; }
        }

        /// <summary>
        /// Gets the <see cref="C1.Win.C1FlexGrid.ColumnCollection"/> object that represents
        /// all of the columns contained in the control.
        /// </summary>
        public ColumnCollection Cols
        {
            get { return _grid._cols; }
        }

        /// <summary>
        /// Gets or sets the first visible column on the left side of a scrollable C1FlexGrid control.
        /// </summary>
        public int LeftCol
        {
            get { return _viewRange.c1; }
            set
            {
                int fx = Cols.Fixed + Cols.Frozen;
                if (value < fx) value = fx;
                if (value >= Cols.Count) value = Cols.Count - 1;
                // Still below the fixed area after clamping means every column is fixed or frozen,
                // so there is nothing to scroll to.
                if (value < fx) return;
                // Offset is measured from the first scrollable column, e.g. Left 400 minus 100
                // gives a scroll of 300 pixels.
                int left = Cols[value].Left - Cols[fx].Left;
                // Clamp so the last column ends at the right edge instead of leaving blank space
                // past it.
                int max = ScrollBarHorz.Maximum - ClientRectangle.Width + 1;
                if (left > max) left = max;
                this.ScrollPosition = new Point(-left, ScrollPosition.Y);
            }
        }
        /// <summary>
        /// Gets or sets the top visible row in a scrollable control.
        /// </summary>
        public int TopRow
        {
            get { return _viewRange.r1; }
            set
            {
                int fy = Rows.Fixed + Rows.Frozen;
                if (value < fy) value = fy;
                if (value >= Rows.Count) value = Rows.Count - 1;
                if (value < fy) return;
                // Offset from the first scrollable row; negated below because ScrollPosition is
                // negative when scrolled.
                int top = Rows[value].Top - Rows[fy].Top;
                int max = ScrollBarVert.Maximum - ClientRectangle.Height + 1;
                if (top > max) top = max;
                this.ScrollPosition = new Point(ScrollPosition.X, -top);
            }
        }

        /// <summary>
        /// Gets the index of the rightmost column in the view range.
        /// </summary>
        public int RightCol
        {
            get { return _viewRange.c2; }
        }

        /// <summary>
        /// Gets the index of the last row in the view range.
        /// </summary>
        public int BottomRow
        {
            get { return _viewRange.r2; }
        }
        #endregion

        //--------------------------------------------------------------------------------
        #region ** binding methods (Get/Set data)

        /// <summary>
        /// Sets the content of a cell to a given value.
        /// </summary>
        /// <param name="row">The index of the row to modify.</param>
        /// <param name="col">The index of the column to modify.</param>
        /// <param name="data">An <see cref="Object"/> containing the value to be set.</param>
        /// <param name="coerce">If true, converts the string to the data type of the cell.</param>
        /// <returns>Returns true if the value could be set successfully, otherwise false.</returns>
        public virtual bool SetData(int row, int col, object data, bool coerce)
        {
            return SetDataInternal(row, col, data, coerce);
        }

        /// <summary>
        /// Sets the content of a range of cells to a given value.
        /// </summary>
        /// <param name="rg">The range of cells to modify.</param>
        /// <param name="data">The value to be set.</param>
        /// <param name="coerce">If true, converts the string to the data type of the cell.</param>
        /// <returns>Returns true if the value could be set successfully, otherwise false.</returns>
        public virtual bool SetData(CellRange rg, object data, bool coerce)
        {
            bool ok = true;
            // Normalized so r1<=r2 and c1<=c2; every cell is still attempted after a failure.
            rg.Normalize();
            for (int r = rg.r1; r <= rg.r2; r++)
                for (int c = rg.c1; c <= rg.c2; c++)
                {
                    if ( !SetDataInternal(r, c, data, coerce) )
                    {	// follow previous behavior, but remember the problem
                        ok = false;
                    }
                }
            return ok;
        }

        /// <summary>
        /// Sets the content of a cell to a given value.
        /// </summary>
        /// <param name="row">The index of the row to modify.</param>
        /// <param name="col">The index of the column to modify.</param>
        /// <param name="data">The value to be set.</param>
        public virtual bool SetData(int row, int col, object data)
        {
            return SetData(row, col, data, true);
        }

        /// <summary>
        /// Sets the content of a range of cells to a given value.
        /// </summary>
        /// <param name="rg">The range of cells to modify.</param>
        /// <param name="data">The value to be set.</param>
        public virtual bool SetData(CellRange rg, object data)
        {
            return SetData(rg, data, true);
        }

        /// <summary>
        /// Gets the contents of a cell.
        /// </summary>
        /// <param name="row">The index of the row to set.</param>
        /// <param name="col">The index of the column to set.</param>
        /// <returns>An <see cref="Object"/> containing the value of the cell.</returns>
        public virtual object GetData(int row, int col)
        {
            return _grid.GetData(row, col);
        }

        /// <summary>
        /// Gets the contents of a cell.
        /// </summary>
        /// <param name="row">The index of the row to set.</param>
        /// <param name="colName">The name of the column to set.</param>
        /// <returns>An <see cref="Object"/> containing the value of the cell.</returns>
        public virtual object GetData(int row, string colName)
        {
            return GetData(row, Cols[colName].Index);
        }

        /// <summary>
        /// Gets the contents of a cell as a display string.
        /// </summary>
        /// <param name="row">The index of the row to set.</param>
        /// <param name="col">The index of the column to set.</param>
        /// <returns>A <see cref="string"/> value representing the text of the cell.</returns>
        public virtual string GetDataDisplay(int row, int col)
        {
            return _grid.GetDataDisplay(row, col);
        }

        /// <summary>
        /// Gets the contents of a cell as a display string.
        /// </summary>
        /// <param name="row">The index of the row to set.</param>
        /// <param name="colName">The name of the column to set.</param>
        /// <returns>A <see cref="string"/> containing the text of the cell.</returns>
        public virtual string GetDataDisplay(int row, string colName)
        {
            return GetDataDisplay(row, Cols[colName].Index);
        }
        #endregion

        //--------------------------------------------------------------------------------
        #region ** selection methods

        /// <summary>
        /// Gets or sets a value that determines which cells are selected when
        /// the user navigates using the arrow keys.
        /// </summary>
        public SelectionModeEnum SelectionMode
        {
            get { return SelHandler.SelectionMode; }
            set
            {
                SelHandler.SelectionMode = value;
            }
        }
		/// <summary>
		/// Determines whether SelectionMode should be persisted.
		/// </summary>
		/// <returns>A value indicating whether to persist SelectionMode.</returns>
		public bool ShouldSerializeSelectionMode()
		{
			return SelectionMode != SelectionModeEnum.Default;
		}

        /// <summary>
        /// Selects a range of cells.
        /// </summary>
        /// <param name="rg">The <see cref="CellRange"/> to select.</param>
        /// <param name="show">Flag to indicate whether should show section or not.</param>
        public void Select(CellRange rg, bool show)
        {
            SelHandler.Select(this, rg, show);
        }

        /// <summary>
        /// Selects a range of cells.
        /// </summary>
        /// <param name="rg">The <see cref="CellRange"/> to select.</param>
        public void Select(CellRange rg)
        {
            Select(rg, true);
        }

        /// <summary>
        /// Selects a range of cells.
        /// </summary>
        /// <param name="row">The index of the row that contains the first cell to select.</param>
        /// <param name="col">The index of the column that contains the first cell to select.</param>
        /// <param name="rowSel">The index of the row that contains the last cell to select.</param>
        /// <param name="colSel">The index of the column that contains the last cell to select.</param>
        /// <param name="show">Flag to indicate whether should show section or not.</param>
        public void Select(int row, int col, int rowSel, int colSel, bool show)
        {
            Select( new CellRange( _grid, row, col, rowSel, colSel ), show);
        }

        /// <summary>
        /// Selects a range of cells.
        /// </summary>
        /// <param name="row">The index of the row that contains the first cell to select.</param>
        /// <param name="col">The index of the column that contains the first cell to select.</param>
        /// <param name="rowSel">The index of the row that contains the last cell to select.</param>
        /// <param name="colSel">The index of the column that contains the last cell to select.</param>
        public void Select(int row, int col, int rowSel, int colSel)
        {
            Select(row, col, rowSel, colSel, true);
        }

        /// <summary>
        /// Sets the range of selected cells to a single cell.
        /// </summary>
        /// <param name="row">The index of the row to select.</param>
        /// <param name="col">The index of the column to select.</param>
        /// <param name="show">Flag to indicate whether should show section or not.</param>
        public void Select(int row, int col, bool show)
        {
            Select(row, col, row, col, show);
        }

        /// <summary>
        /// Sets the range of selected cells to a single cell.
        /// </summary>
        /// <param name="row">The index of the row to select.</param>
        /// <param name="col">The index of the column to select.</param>
        public void Select(int row, int col)
        {
            Select(row, col, true);
        }

        internal void Select(Point pt, bool show)
        {
            Select(pt.Y, pt.X, show);
        }

        internal void Select(Point pt)
        {
            Select(pt, true);
        }

        internal void ExtendSelection(int row, int col, bool show)
        {
            CellRange rg = SelHandler.GetRange();
            Select(rg.r1, rg.c1, row, col, show);
        }

        internal void ExtendSelection(Point cell, bool show)
        {
            ExtendSelection(cell.Y, cell.X, show);
        }

        // select cells in the selection, so the 'select' action
        // won't affect the other rows (used by checkboxes and
        // dragging with ListBox selMode).
        internal void SelectList(int row, int col, bool select, RowCollection selRows)
        {
            SelHandler.SelectList(this, row, col, select, selRows);
        }

        // returns true if the selection or the cursor is on the grid
        internal bool HasCursor()
        {
            return SelHandler.HasCursor();
        }

        /// <summary>
        /// Sorts the C1FlexGrid using a particular order, using a particular column.
        /// </summary>
        /// <param name="order">One of the <see cref="SortFlags"/> values.</param>
        /// <param name="col">The index of the column used for sorting.</param>
        public virtual void Sort(SortFlags order, int col)
        {
            Sort(order, col, col);
            // Shows the glyph on the sort column again after the range overload cleared it.
            ShowSortAt(order, col);
        }
        
        /// <summary>
        /// Sorts the C1FlexGrid using a particular order, using a particular column.
        /// </summary>
        /// <param name="order">One of the <see cref="SortFlags"/> values.</param>
        /// <param name="col1">The index of the first column used for sorting.</param>
        /// <param name="col2">The index of the last column used for sorting.</param>
        public virtual void Sort(SortFlags order, int col1, int col2)
        {
            Sort(order, new CellRange(_grid, Rows.Fixed, col1, Rows.Count - 1, col2));
            ShowSortAt(order, col1);
        }

        /// <summary>
        /// Sorts the grid using a particular order, using a given range of cells.
        /// </summary>
        /// <param name="order">One of the <see cref="SortFlags"/> values.</param>
        /// <param name="rg">The cell range to be sorted.</param>
        public virtual void Sort(SortFlags order, CellRange rg)
        {
            _grid.Sort(order, rg);
            // Range sorts clear the glyph since they need not match any column.
            ShowSortAt(order, -1);
        }
        /// <summary>
        /// Sorts rows within the specified range of rows using a given <see cref="T:IComparer"/> object.
        /// </summary>
        /// <param name="index">The index of row to start sorting.</param>
        /// <param name="count">The height of range of rows to sort.</param>
        /// <param name="compare">The custom method to use when comparing elements.</param>
        public virtual void Sort(int index, int count, IComparer compare)
        {
            _grid.Sort(index, count, compare);
            ShowSortAt(SortFlags.None, -1);
        }
        /// <summary>
        /// Sorts the rows of the C1FlexGrid using a given <see cref="T:IComparer"/> object.
        /// </summary>
        /// <param name="compare">The implementation of the T:IComparer to use when comparing elements.</param>
        public virtual void Sort(IComparer compare)
        {
            _grid.Sort(Rows.Fixed, Rows.Count - Rows.Fixed, compare);
            ShowSortAt(SortFlags.None, -1);
        }

        /// <summary>
        /// Shows a sort glyph on a column header in the control.
        /// </summary>
        /// <param name="order">One of the <see cref="SortFlags"/> values.</param>
        /// <param name="col">The index of the column header to which to add the glyph, or -1 to show no glyph</param>
        public void ShowSortAt(SortFlags order, int col)
        {
            _grid.ShowSortAt(order, col);
        }
        #endregion

        //--------------------------------------------------------------------------------
        #region ** navigation methods

        /// <summary>
        /// Gets the range of selected cells.
        /// </summary>
        public virtual CellRange Selection
        {
            get
            {
                CellRange rg = SelHandler.GetRange();
                rg.Normalize();
                return rg;
            }
        }

        /// <summary>
        /// Gets the range of cells that has the current focus.
        /// </summary>
        public virtual CellRange CursorCell
        {
            get
            {
                CellRange rg = SelHandler.GetRange();
                // The cursor is the anchor corner of the selection, collapsed to one cell.
                rg.r2 = rg.r1;
                rg.c2 = rg.c1;
                return rg;
            }
        }

        /// <summary>
        /// Ensures that a cell is visible, scrolling the contents of the control if necessary.
        /// </summary>
        /// <param name="row">The index of the row that contains the cell.</param>
        /// <param name="col">The index of the column that contains the cell.</param>
        public virtual void ShowCell(int row, int col)
        {
            // check whether cell is already visible (don't use GetCellRange to avoid off-screen)
            if (col > _viewRange.c1 && col < _viewRange.c2 &&
                row > _viewRange.r1 && row < _viewRange.r2) return;

            // get the size of the cell and the client rectangle
            Rectangle rcSz = GetCellRectDisplay(row, col);
            Rectangle rc = rcSz;
            Rectangle rcClient = this.ClientRectangle;

            // extra code to make sure scrollable cells aren't covered by fixed ones
            int fxCol = Cols.Fixed + Cols.Frozen;
            if (col >= fxCol)
            {
                int lastFixedCol = Cols[fxCol].Left;
                // Scrollable cells must not end up under fixed/frozen columns, so the left edge is
                // pushed to the first scrollable column.
                if (rc.X < lastFixedCol) rc.X = lastFixedCol;

                // If the cell overflows on the right, shift it left; the fixed-column check above
                // runs first so a wide cell keeps its left edge visible.
                if (rc.Right > rcClient.Right)
                    rc.X -= rc.Right - rcClient.Right;
            }

            // bring the cell into view (do column last because it
            // may be wider than screen and we want it visible)
            // (this leaves topleft corner of the cell accessible)
            int fyRow = Rows.Fixed + Rows.Frozen;
            if (row >= fyRow)
            {
                int lastFixedRow = Rows[fyRow].Top;
                if (rc.Y < lastFixedRow) rc.Y = lastFixedRow;

                if (rc.Bottom > rcClient.Bottom)
                    rc.Y -= rc.Bottom - rcClient.Bottom;
            }

            // set new scroll position
            // (handles both view change and EnsureVisible calls)
            if (rc.X != rcSz.X || rc.Y != rcSz.Y)
            {
                Point scrlPos = this.ScrollPosition;
                scrlPos.Offset(rc.X - rcSz.X, rc.Y - rcSz.Y);
                this.ScrollPosition = scrlPos;
            }
        }

        /// <summary>
        /// Invalidates a cell, causing it to be redrawn.
        /// </summary>
        /// <param name="row">The index of the row to invalidate.</param>
        /// <param name="col">The index of the column to invalidate</param>
        public void Invalidate(int row, int col)
        {
            Invalidate(new CellRange(_grid, row, col));
        }

        /// <summary>
        /// Invalidates a range of cells, causing them to be redrawn.
        /// </summary>
        /// <param name="row1">The index of the starting row to invalidate.</param>
        /// <param name="col1">The index of the starting column to invalidate.</param>
        /// <param name="row2">The index of the ending row to invalidate.</param>
        /// <param name="col2">The index of the ending column to invalidate.</param>
        public void Invalidate(int row1, int col1, int row2, int col2)
        {
            Invalidate(new CellRange(_grid, row1, col1, row2, col2));
        }

        /// <summary>
        /// Invalidates a range of cells, causing them to be redrawn.
        /// </summary>
        /// <param name="rg">The <see cref="CellRange"/> to be invalidated.</param>
        public virtual void Invalidate(CellRange rg)
        {
            // No invalidation while Redraw is off; the whole grid is repainted when it is turned
            // back on.
            if (!Redraw) return;
            Rectangle rc = GetCellRectDisplay(rg.r1, rg.c1);
            if (!rg.IsSingleCell)
                rc = Rectangle.Union(rc, GetCellRectDisplay(rg.r2, rg.c2));

            Invalidate(rc);
        }

        internal void Invalidate(Point pt)
        {
            Invalidate(new CellRange(_grid, pt.Y, pt.X));
        }
        #endregion

        //--------------------------------------------------------------------------------
        #region ** appearance properties and methods

        /// <summary>
        /// Gets a <see cref="CellStyleCollection"/> containing the styles available to format
        /// cells in the grid.
        /// </summary>
        public CellStyleCollection Styles
        {
            get { return _grid._styles; }
        }
        /// <summary>
        /// Gets or sets the styles associated to this grid, in string format.
        /// </summary>
        public string StyleInfo
        {
            get
            {
                return this.Styles.BuildString(false);
            }
            set
            {
                Styles.ParseString(value);
            }
        }

        /// <summary>
        /// Gets or sets the look of the built-in styles (headers, highlight, empty area).
        /// </summary>
        [DefaultValue(VisualStyle.System)]
        public VisualStyle VisualStyle
        {
            get { return _visualStyle; }
            set
            {
                _visualStyle = value;
                Styles.ApplyVisualStyle(value);
            }
        }

        /// <summary>
        /// Gets or sets the column layout in string format: the column count, fixed and frozen
        /// columns, minimum, maximum and default width, then "Columns:" and the settings of each
        /// column.
        /// </summary>
        public string ColumnInfo
        {
            get
            {
                ColumnCollection cols = Cols;
                return string.Format("{0},{1},{2},{3},{4},{5},Columns:{6}", cols.Count, cols.Fixed, cols.Frozen,
                    cols.MinSize, cols.MaxSize, cols.DefaultSize, cols.BuildString(false));
            }
            set
            {
                string[] parts = value.Split(new char[] { ',' }, 7);
                ColumnCollection cols = Cols;
                cols.Count = int.Parse(parts[0]);
                cols.Fixed = int.Parse(parts[1]);
                cols.Frozen = int.Parse(parts[2]);
                cols.MinSize = int.Parse(parts[3]);
                cols.MaxSize = int.Parse(parts[4]);
                cols.DefaultSize = int.Parse(parts[5]);
                cols.ParseString(parts[6].Substring(parts[6].IndexOf(':') + 1));
            }
        }
        #endregion

        //--------------------------------------------------------------------------------
        #region ** keyboard / drag&drop / autosort / mouse properties

        /// <summary>
        /// Gets or sets a value that detemines whether and how the grid searches
        /// for text typed by the user.
        /// </summary>
        public AutoSearchEnum AutoSearch
        {
            get { return _kbdHandler.AutoSearch; }
            set { _kbdHandler.AutoSearch = value; }
        }
		/// <summary>
		/// Determines whether AutoSearch should be persisted.
		/// </summary>
		/// <returns>A value indicating whether to persist AutoSearch.</returns>
		public bool ShouldSerializeAutoSearch()
		{
            return AutoSearch != AutoSearchEnum.None;
        }

		/// <summary>
		/// Gets or sets the delay used by the automatic search.
		/// </summary>
        [DefaultValue(1.0)]
        public double AutoSearchDelay
		{
			get { return _kbdHandler.AutoSearchDelay; }
			set { _kbdHandler.AutoSearchDelay = value; }
		}

        /// <summary>
        /// Gets or sets whether the grid cuts, copies and pastes the selection with the
        /// clipboard keys (CTRL+X, CTRL+C or CTRL+INSERT, CTRL+V or SHIFT+INSERT).
        /// </summary>
        [DefaultValue(false)]
        public bool AutoClipboard
        {
            get { return _autoClipboard; }
            set { _autoClipboard = value; }
        }

        /// <summary>
        /// Gets or sets whether the full text of a cell that does not fit is shown in a label
        /// when the mouse is over it.
        /// </summary>
        [DefaultValue(false)]
        public bool ShowCellLabels
        {
            get { return _cellLabel != null; }
            set
            {
                if (value == ShowCellLabels)
                    return;
                if (value)
                {
                    _cellLabel = new ToolTip();
                }
                else
                {
                    _cellLabel.Dispose();
                    _cellLabel = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that determines the type of automatic action
        /// the ENTER key will perform when it is pressed.
        /// </summary>
        public KeyActionEnum KeyActionEnter
        {
            get { return _kbdHandler._actionEnter; }
            set { _kbdHandler._actionEnter = value; }
        }
		/// <summary>
		/// Determines whether KeyActionEnter should be persisted.
		/// </summary>
		/// <returns>A value indicating whether to persist KeyActionEnter.</returns>
		public bool ShouldSerializeKeyActionEnter()
		{
            return KeyActionEnter != KeyActionEnum.MoveDown;
		}

        /// <summary>
        /// Gets or sets a value that determines the type of automatic action TAB key
        /// will perform when it is pressed.
        /// </summary>
        public KeyActionEnum KeyActionTab
        {
            get { return _kbdHandler._actionTab; }
            set { _kbdHandler._actionTab = value; }
        }
		/// <summary>
		/// Determines whether KeyActionTab should be persisted.
		/// </summary>
		/// <returns>A value indicating whether to persist KeyActionTab.</returns>
		public bool ShouldSerializeKeyActionTab()
		{
            return KeyActionTab != KeyActionEnum.None;
		}

        /// <summary>
        /// Gets or sets an image to use in all editable button cells.
        /// </summary>
        public virtual Image CellButtonImage
        {
            get { return _grid.ButtonImage; }
            set { _grid.ButtonImage = value; }
        }
		/// <summary>
		/// Determines whether CellButtonImage should be persisted.
		/// </summary>
		/// <returns>A value indicating whether to persist CellButtonImage.</returns>
		public bool ShouldSerializeCellButtonImage()
		{
            return CellButtonImage != null;
		}

        /// <summary>
		/// Gets which row (if any) is visually displayed under the mouse cursor.
		/// </summary>
        public virtual int MouseRow
        {
            get
            {
                Point pt = this.PointToClient(Control.MousePosition);
                pt = GetCellAt(pt.X, pt.Y, true);
                if (pt.Y >= 0)
                    return pt.Y;
                return -1;
            }
        }

        /// <summary>
		/// Gets which column (if any) is visually displayed under the mouse cursor.
		/// </summary>
        public virtual int MouseCol
        {
            get
            {
                Point pt = this.PointToClient(Control.MousePosition);
                pt = GetCellAt(pt.X, pt.Y, true);
                if (pt.X >= 0)
                    return pt.X;
                return -1;
            }
        }

        /// <summary>
        /// Returns a value that indicates what part of the grid is at the specified coordinates.
        /// </summary>
        /// <param name="x">The horizontal coordinate to test.</param>
        /// <param name="y">The vertical coordinate to test.</param>
        /// <returns>One of the <see cref="HitTestInfo"/> values.</returns>
        public HitTestInfo HitTest(int x, int y)
        {
            return _mouseHandler.HitTest(x, y);
        }

        #endregion

        //--------------------------------------------------------------------------------
        #region ** indexing / lookup methods

        /// <summary>
        /// Gets the size and position of a cell, optionally bringing it into view.
        /// </summary>
        /// <param name="row">The index of the row that contains the cell to be measured.</param>
        /// <param name="col">The index of the column that contains the cell to be measured.</param>
        /// <param name="show">If true, scroll the contents of the grid so the cell is visible.</param>
        /// <returns>A <see cref="Rectangle"/> that contains the size  and position of the cell.</returns>
        public Rectangle GetCellRect(int row, int col, bool show)
        {
            if (show) ShowCell(row, col);
            return GetCellRectDisplay(row, col, true, true);
        }
		/// <summary>
		/// <para>Searches the grid for a given string.</para>
		/// </summary>
		/// <param name="strFind">The <see cref="string"/> to search for.</param>
		/// <param name="rowStart">The zero-based index of the row where the search should start.</param>
		/// <param name="col">The zero-based column index of the column to be searched, or search all columns if -1.</param>
		/// <param name="caseSensitive">Whether the search is case-sensitive.</param>
		/// <param name="fullMatch">If <b>True</b>, the string must fully match the cell</param>
		/// <param name="wrap">Whether to wrap the search to the start of the control if the end is reached.</param>
		/// <returns>The index of the row containing the string if found, otherwise -1.</returns>
        public virtual int FindRow(string strFind, int rowStart, int col, bool caseSensitive, bool fullMatch, bool wrap)
        {
            return _grid.FindRow(strFind, rowStart, col, caseSensitive, fullMatch, wrap);
        }
		/// <summary>
		/// Searches the grid for the cell having the specified value.
		/// </summary>
		/// <param name="objFind">An object containing the value to be searched, can be a string to be contained in the cell.</param>
		/// <param name="rowStart">The zero-based index of the row where the search should start.</param>
		/// <param name="col">The zero-based column index of the column to be searched, or search all columns if -1.</param>
		/// <param name="wrap">Whether to wrap the search to the start of the control if the end is reached.</param>
        /// <returns>The index of the row containing the string if found, otherwise -1.</returns>
        public virtual int FindRow(object objFind, int rowStart, int col, bool wrap)
        {
            return _grid.FindRow(objFind, rowStart, col, wrap);
        }
        #endregion

        //--------------------------------------------------------------------------------
        #region ** enable fast loading, ownerdraw, clipping and copy/paste, in-place editor

        /// <summary>
        /// Gets or sets a value indicating whether the control is drawn or updated during
        /// changes.
        /// </summary>
        public bool Redraw
        {
            get { return _grid == null ? false : _grid.Redraw; }
            set
            {
                if (_grid != null) _grid.Redraw = value;
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the control draws itself or
        /// raises an event to allow the application to draw the grid cells.
        /// </summary>
        public DrawModeEnum DrawMode
        {
            get { return _drawMode; }
            set
            {
                if (_drawMode != value)
                {
                    _drawMode = value;
                    Invalidate();
                }
            }
        }
		/// <summary>
		/// Determines whether DrawMode should be persisted.
		/// </summary>
		/// <returns>A value indicating whether to persist DrawMode.</returns>
		public bool ShouldSerializeDrawMode()
		{
            return DrawMode != DrawModeEnum.Normal;
        }

        /// <summary>
        /// Gets or sets the characters used to separate columns and rows when set
        /// or retrieving the <see cref="Clip"/> property.
        /// </summary>
        /// <remarks>
        /// Clip strings contain two characters of text that are used to separate the grid columns
        /// and rows when the cells are extracted or replaced in a <see cref="Clip"/> string.
        /// This string has <b>two</b> characters, which must be different from each other.
        /// </remarks>
        public string ClipSeparators
        {
            get { return _grid._clipSeparators; }
            set
            {
                // check that it has two characters and they are distinct
                if (value == null || value.Length != 2 || value[0] == value[1])
                {
                    throw new ArgumentException("ClipSeparators must be a string with two distinct characters.");
                }

                // valid, save it
                _grid._clipSeparators = value;
            }
        }

        /// <summary>
		/// Gets or sets a string that can be set on the clipboard provided with the cut, copy,
		/// and paste methods, and returned through the system clipboard.
		/// </summary>
		public string Clip
		{
			get
			{
                if (SelectionMode != SelectionModeEnum.ListBox)
                {
                    return _grid.GetClipRange(SelHandler.GetRange(), false);
                }
                else
                {
                    return _grid.GetClipSelRows(false);
                }
			}
			set
			{
				_grid.SetClipRange(SelHandler.GetRange(), value, false);
			}
		}

        /// <summary>
        /// Clears the specified cells in a <see cref="CellRange"/>.
        /// </summary>
        /// <param name="clear">A <see cref="ClearFlags"/> that specifies what to clear.</param>
        /// <param name="rg">The <see cref="CellRange"/> to modify.</param>
        public void Clear(ClearFlags clear, CellRange rg)
        {
            _grid.Clear(clear, rg);
        }

        /// <summary>
		/// Clears the specified cells in the specified range of cells.
		/// </summary>
		/// <param name="clear">The values to clear.</param>
		/// <param name="row1">The index of the first row to clear.</param>
		/// <param name="col1">The index of the first column to clear.</param>
		/// <param name="row2">The index of the last row to clear.</param>
		/// <param name="col2">The index of the last column to clear.</param>
		public void Clear(ClearFlags clear, int row1, int col1, int row2, int col2)
        {
            Clear(clear, new CellRange(_grid, row1, col1, row2, col2));
        }

        /// <summary>
        /// Erases the contents of a single cell in the grid.
        /// </summary>
        /// <param name="clear">The values to clear.</param>
        /// <param name="row">The index of the row to clear.</param>
        /// <param name="col">The index of the column to clear.</param>
        public void Clear(ClearFlags clear, int row, int col)
        {
            Clear(clear, new CellRange(_grid, row, col, row, col));
        }

        /// <summary>
        /// Erases the contents of a range of cells in the grid.
        /// </summary>
        /// <param name="clear">The setting to clear.</param>
        public void Clear(ClearFlags clear)
        {
            Clear(clear, new CellRange(_grid, 0, 0, Rows.Count - 1, Cols.Count - 1));
        }

        /// <summary>
        /// Erases the contents of the grid.
        /// </summary>
        public void Clear()
        {
            Clear(ClearFlags.All);
        }

        /// <summary>
        /// Retrieves a <see cref="CellRange"/> object that represents the specified
        /// range of cells in the control.
        /// </summary>
        /// <param name="row">The index of the first row of the range.</param>
        /// <param name="col">The index of the first column of the range.</param>
        /// <returns>A <see cref="CellRange"/> object that represents the specified range of cells in the control.</returns>
        public CellRange GetCellRange(int row, int col)
        {
            return new CellRange(_grid, row, col);
        }

        /// <summary>
        /// Retrieves a <see cref="CellRange"/> object that represents the specified
        /// range of cells in the control.
        /// </summary>
        /// <param name="row1">The index of the first row of the range.</param>
        /// <param name="col1">The index of the first column of the range.</param>
        /// <param name="row2">The index of the second row of the range.</param>
        /// <param name="col2">The index of the second column of the range.</param>
        /// <returns>
        /// A <see cref="CellRange"/> object that represents the specified range of cells in the control.
        /// </returns>
        public CellRange GetCellRange(int row1, int col1, int row2, int col2)
        {
            return new CellRange(_grid, row1, col1, row2, col2);
        }

        /// <summary>
        /// Gets a reference to the editor control (TextBox or ComboBox) currently active
        /// while editing a cell in the grid.
        /// </summary>
        /// <remarks>
        /// Use Editor to access the editor control so you can cancel events, modify colors, limit
        /// the number of characters that can be entered, and so forth.<BR/>
        /// If there is no editor control active, Editor returns a null reference.
        /// </remarks>
        public Control Editor
        {
            get { return (Control)EditHandler._editor; }
        }

        /// <summary>
        /// Gets or sets the drop-down list for a combo box.
        /// </summary>
        /// <remarks>
        /// Use ComboList to set the editing control in the grid to a combo box.<BR/>
        /// When you set the ComboList property for a string, the grid shows a combo box when the user
        /// edits the cell. You can use the wildcard '|' character to specify multiple entries in the drop-down
        /// list. The displayed cell content is the current combo edit text. If there is a match between this text
        /// and an item in the combo's list (case-insensitive), that item is shown as the current one in the combo
        /// box. When the user chooses an item from the list, C1FlexGrid copies it to the grid's current cell. You can
        /// change this behavior using the C1FlexGrid's ValidateEdit, ChangeEdit and KeyDownEdit events.<BR/>
        /// You can also use setDrop-down list if you don't specify a ComboList for the cell to make
        /// the editor control a 'read-only' combo box. Do this by handling the SetupEditor event and changing
        /// or clearing the SetDropDowns parameters.<BR/>
        /// <b>NOTE:</b> <seealso cref="ComboList"/> might take precedence over a
        /// ValueList defined in columns marked as enumerations.
        /// </remarks>
        public string ComboList
        {
            get { return _grid._comboList; }
            // Empty strings are stored as null so an empty list means no combo.
            set { _grid._comboList = (value != null && value.Length > 0) ? value : null; }
        }

        /// <summary>
        /// Gets or sets the format masks that are applied to entries using the edit control.
        /// </summary>
        /// <remarks>
        /// If the EditMask string is null or empty, the grid will use the <C1FlexGrid.Column.Format /> as
        /// the edit mask for the appropriate cells. The grid requires an inplace edit mask so it can properly
        /// interpret the characters that have been entered when you set the Format property. If you set the value
        /// of this property to a non-empty string, any existing format is overridden. Set this property to null
        /// (Nothing in Visual Basic) to resume using Format as the edit mask.
        /// </remarks>
        public string EditMask
        {
            get { return _grid._editMask; }
            set { _grid._editMask = (value != null && value.Length > 0) ? value : null; }
        }

		/// <summary>
		/// Starts an editing session on a specified cell.
		/// </summary>
		/// <param name="row">The index of the row that contains the cell.</param>
		/// <param name="col">The index of the column that contains the cell.</param>
		/// <param name="key">A character to use to initialize the editor, or '\0' to use the cell content.</param>
		/// <param name="force">force editor to start.</param>
		/// <returns>Returns true if the edit operation starts successfully, false otherwise.</returns>
		internal virtual bool StartEditing(int row, int col, char key, bool force)
		{
			// The cell is selected first so the editor opens on the cursor cell.
			Select(row, col, true);
			return EditHandler.StartEditing(row, col, key, force);
		}
        /// <summary>
        /// Starts an editing session on a specified cell.
        /// </summary>
        /// <param name="row">The index of the row that contains the cell.</param>
        /// <param name="col">The index of the column that contains the cell.</param>
        /// <param name="key">A character to use to initialize the editor, or '\0' to use the cell content.</param>
		/// <returns>Returns true if the edit operation starts successfully, false otherwise.</returns>
        public virtual bool StartEditing(int row, int col, char key)
        {
			return StartEditing(row, col, key, true);
        }

        /// <summary>
        /// Starts an editing session on a specified cell.
        /// </summary>
        /// <param name="row">The index of the row that contains the cell.</param>
        /// <param name="col">The index of the column that contains the cell.</param>
		/// <returns>Returns true if the edit operation starts successfully, false otherwise.</returns>
        public bool StartEditing(int row, int col)
        {
			// '\r' is passed as the start key, the same as pressing Enter.
			return StartEditing(row, col, '\r');
        }

        /// <summary>
        /// Starts an editing session on the current cell.
        /// </summary>
		/// <returns>Returns true if the edit operation starts successfully, false otherwise.</returns>
        public bool StartEditing()
        {
            return StartEditing(this.Row, this.Col);
        }

        /// <summary>
        /// Closes the editor when it is editing a cell.
        /// </summary>
        /// <param name="cancel">Cancel the edit action.</param>
        /// <returns>True if the editing ended successfully, false if event was cancelled.</returns>
        public bool FinishEditing(bool cancel)
        {
            return EditHandler.FinishEditing(cancel);
        }

        /// <summary>
        /// Closes the editor when it is editing a cell.
        /// </summary>
        /// <returns>True if the editing ended successfully, false if event was cancelled.</returns>
        public bool FinishEditing()
        {
            return FinishEditing(false);
        }

        /// <summary>
        /// Starts an editing session on a given cell, optionally using a
        /// mouse action to determine how the selection within the cell is defined.
        /// </summary>
        internal virtual bool StartEditing(int row, int col, Point ptMouse, bool dblClick)
        {
            return EditHandler.StartEditing(row, col, ptMouse, dblClick);
        }

        #endregion

        //--------------------------------------------------------------------------------
        #region ** tree support

        /// <summary>
		/// Gets the <see cref="C1.Win.C1FlexGrid.GridTree"/> object that allows
		/// you to display hierarchical data in the colun specified by the
		/// <see cref="C1.Win.C1FlexGrid.GridTree.Column"/> property.
		/// </summary>
        public GridTree Tree
        {
            get { return _grid._tree; }
        }

        #endregion

        //--------------------------------------------------------------------------------
        #region ** bind to a data source

        /// <summary>
        /// Gets or sets the specific list in the data source to which
        /// to bind to a grid.
        /// </summary>
        public string DataMember
        {
            get { return _grid.GetDataMember(); }
			set { _grid.SetDataMember(this, value); }
        }
		/// <summary>
		/// Determines whether DataMember should be persisted.
		/// </summary>
		/// <returns>A value indicating whether to persist DataMember.</returns>
		public bool ShouldSerializeDataMember()
		{
            return this.DataMember != string.Empty;
        }

        /// <summary>
		/// Gets or sets a <see cref="C1.Win.C1FlexGrid.C1FlexGridBase"/> or <see cref="GridModel"/>
		/// source of grid content, which in general need to be some kind of data source.
        /// </summary>
        public object DataSource
        {
            get { return _grid.GetDataSource(); }
            set
            {
                // Connect sub-grid to external grid (designer assumes this behavior with this code!)
                if (value is C1FlexGridBase || value is GridModel)
                {
                    // Accept null or grid model
                    GridModel gridmodel = (value is C1FlexGridBase)
                        ? ((C1FlexGridBase)value)._grid : (GridModel)value;

                    // Swallow, if same
                    if (gridmodel == _grid) return;

                    // Rebind list
                    if (gridmodel == null)
                        gridmodel = new GridModel(50, 10, 1, 1);

                    // Unbind grid 
                    if (_grid != null)
                        _grid.OnGridChanged -= OnGridChanged;

                    // Assign sub-grid datasource
                    _grid = gridmodel;

                    // Bind grid
                    if (_grid != null)
                        _grid.OnGridChanged += OnGridChanged;

                    // Scroll grid sizes will have changed
                    SetScrollSize();
                }
                // Bind new list to grid
                else _grid.SetDataSource(this, value);
            }
        }
        
        /// <summary>
		/// Determines whether DataSource should be persisted.
		/// </summary>
		/// <returns>A value indicating whether to persist DataSource.</returns>
		public bool ShouldSerializeDataSource()
		{
            return this.DataSource != null;
        }
        
        protected override void OnBindingContextChanged(EventArgs e)
        {
            // Refreshing data can change the binding context again, so re-entry is blocked.
            if (!_refreshing)
            {
                _refreshing = true;
                _grid._dataSource.RefreshData(this, true);
                _refreshing = false;
            }
        }

        /// <summary>
        /// Binds a grid to a data source and specifies the data member to bind to.
        /// </summary>
        /// <param name="dataSource">The source of the grid content.</param>
        /// <param name="dataMember">The specific list in the data source to which to bind to.</param>
        public void SetDataBinding(object dataSource, string dataMember)
        {
            _grid.SetDataBinding(this, dataSource, dataMember);
        }
        #endregion

		//--------------------------------------------------------------------------------
		#region ** autosizing options

		/// <summary>
		/// Gets or sets whether binding to a data source creates a column for each field; when
		/// false, the grid keeps its columns and shows the fields whose names they carry.
		/// </summary>
		[DefaultValue(true)]
		public bool AutoGenerateColumns
		{
			get { return _autoGenerateColumns; }
			set { _autoGenerateColumns = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the column widths
		/// should be resized after reattaching to the DataSource.
		/// </summary>
		[DefaultValue(true)]
        public bool AutoResize
		{
			get { return _autoResize; }
			set 
			{ 
				_autoResize = value; 
			}
		}

		#endregion

        //--------------------------------------------------------------------------------
        #region ** aggregates and subtotals

        /// <summary>
        /// Gets an aggregate value for the range of cells specified.
        /// </summary>
        /// <param name="function">One of the <see cref="AggregateEnum"/> values.</param>
        /// <param name="rg">The <see cref="CellRange"/> to be evaluated.</param>
        /// <param name="flags">The flags to describe some aggregate settings.</param>
        /// <returns>The value of the specified aggregate.</returns>
        public double Aggregate(AggregateEnum function, CellRange rg, AggregateFlags flags)
        {
            return _grid.Aggregate(function, rg, flags);
        }
        /// <summary>
        /// Gets and aggregate value for all the selected cells (if only one cell is selected, the
        /// aggregate is calculated for the whole grid).
        /// </summary>
        /// <param name="function">One of the <see cref="AggregateEnum"/> values.</param>
        /// <param name="flags">The flags to describe some aggregate settings.</param>
        /// <returns>The value of the specified aggregate.</returns>
        public double Aggregate(AggregateEnum function, AggregateFlags flags)
        {
            CellRange rg = this.Selection;
            // no grid column list for list box mode
            if (SelectionMode == SelectionModeEnum.ListBox)
                rg.r1 = rg.r2 = -1;
            // calc aggregate of selection
            return Aggregate(function, rg, flags);
        }
        /// <summary>
		/// Gets an aggregate for a range of cells specified in the parameters.
		/// </summary>
		/// <param name="function">One of the <see cref="AggregateEnum"/> values.</param>
		/// <param name="r1">The index of the first row of the range.</param>
		/// <param name="c1">The index of the first column of the range.</param>
		/// <param name="r2">The index of the second row of the range.</param>
		/// <param name="c2">The index of the second column of the range.</param>
		/// <param name="flags">The flags to describe some aggregate settings.</param>
		/// <returns>The value of the aggregate.</returns>
		public double Aggregate(AggregateEnum function, int r1, int c1, int r2, int c2, AggregateFlags flags)
		{
			CellRange rg = new CellRange(_grid, r1, c1, r2, c2);
			return Aggregate(function, rg, flags);
		}
        /// <summary>
		/// Gets an aggregate value for the range of cells specified.
		/// </summary>
		/// <param name="function">One of the <see cref="AggregateEnum"/> values.</param>
		/// <param name="rg">The <see cref="CellRange"/> to be evaluated.</param>
        /// <returns>The value of the specified aggregate.</returns>
        public double Aggregate(AggregateEnum function, CellRange rg)
        {
            return Aggregate(function, rg, AggregateFlags.None);
        }
        /// <summary>
        /// Gets and aggregate value for all the selected cells (if only one cell is selected, the
        /// aggregate is calculated for the whole grid).
        /// </summary>
		/// <param name="function">One of the <see cref="AggregateEnum"/> values.</param>
        /// <returns>The value of the specified aggregate.</returns>
        public double Aggregate(AggregateEnum function)
        {
            return Aggregate(function, AggregateFlags.None);
        }
        
        /// <summary>
		/// Gets an aggregate value for the range of cells specified.
		/// </summary>
		/// <param name="function">One of the <see cref="AggregateEnum"/> values.</param>
		/// <param name="r1">The index of the first row of the range.</param>
		/// <param name="c1">The index of the first column of the range.</param>
		/// <param name="r2">The index of the second row of the range.</param>
		/// <param name="c2">The index of the second column of the range.</param>
		/// <remarks>Defaults to AggregateFlags.None.</remarks>
        /// <returns>The value of the specified aggregate.</returns>
        public double Aggregate(AggregateEnum function, int r1, int c1, int r2, int c2)
        {
            return Aggregate(function, r1, c1, r2, c2, AggregateFlags.None);
        }

        /// <summary>
        /// Adds subtotal rows to the grid.
        /// </summary>
        /// <param name="function">One of the <see cref="AggregateEnum"/> aggregate functions, defined in the <strong>C1.Win.C1FlexGrid</strong> namespace.</param>
        /// <param name="level">Level of the outline getting subtotalled on (use -1 for all outlines).</param>
        /// <param name="groupFrom">First column used to generate subtotal groups.</param>
        /// <param name="groupTo">Last column used to generate subtotal groups.
        /// If groupFrom == groupTo, creates a group when a whole column changes.
        /// If groupFrom != groupTo, groups together cells that are different in groupFrom..groupTo and
        /// repeated in prior columns.</param>
        /// <param name="totalOn">Column containing result of aggregation (-1 = each column).</param>
        /// <param name="caption">Text used to initialize cell area in subtotal rows.</param>
        public void Subtotal(AggregateEnum function, int level, int groupFrom, int groupTo, int totalOn, string caption)
        {
            _grid.Subtotal(function, level, groupFrom, groupTo, totalOn, caption);
        }

        /// <summary>
        /// Adds subtotal rows to the grid.
        /// </summary>
        /// <param name="function">One of the <see cref="AggregateEnum"/> aggregate functions, defined in the <strong>C1.Win.C1FlexGrid</strong> namespace.</param>
        /// <param name="level">Level of the outline getting subtotalled on (use -1 for all outlines).</param>
        /// <param name="groupOn">Columns containing groups to be totalled (-1 for grand total).</param>
        /// <param name="totalOn">Column containing result of aggregation (-1 = each column).</param>
        /// <param name="caption">Text used to initialize cell area in subtotal rows.</param>
        public void Subtotal(AggregateEnum function, int level, int groupOn, int totalOn, string caption)
        {
            // Groups start at the first scrollable column, or column 0 when grouping on a fixed
            // column; -1 means a grand total.
            int groupFrom = groupOn >= Cols.Fixed ? Cols.Fixed : 0;
            if (groupOn == -1)
                groupFrom = -1;
            Subtotal(function, level, groupFrom, groupOn, totalOn, caption);
        }

        /// <summary>
        /// Adds subtotal rows to the grid.
        /// </summary>
        /// <param name="function">One of the <see cref="AggregateEnum"/> aggregate functions, defined in the <strong>C1.Win.C1FlexGrid</strong> namespace.</param>
        /// <param name="level">Level of the outline getting subtotalled on (use -1 for all outlines).</param>
        /// <param name="groupOn">Columns containing groups to be totalled (-1 for grand total).</param>
        /// <param name="totalOn">Column containing result of aggregation (-1 = each column).</param>
        public void Subtotal(AggregateEnum function, int level, int groupOn, int totalOn)
        {
            int groupFrom = groupOn >= Cols.Fixed ? Cols.Fixed : 0;
            if (groupOn == -1)
                groupFrom = -1;
            Subtotal(function, level, groupFrom, groupOn, totalOn, null);
        }

        /// <summary>
        /// Adds grand total to the grid.
        /// </summary>
        /// <param name="function">One of the <see cref="AggregateEnum"/> aggregate functions, defined in the <strong>C1.Win.C1FlexGrid</strong> namespace.</param>
        public void Subtotal(AggregateEnum function)
        {
            Subtotal(function, -1, -1, -1, -1, null);
        }

        /// <summary>
        /// Gets or sets a value indicating where to add the subtotal rows with respect to the data.
        /// </summary>
        public SubtotalPositionEnum SubtotalPosition 
        {
            get { return _grid.SubtotalPosition; }
            set { _grid.SubtotalPosition = value; }
        }
		/// <summary>
		/// Determines whether SubtotalPosition should be persisted.
		/// </summary>
		/// <returns>A value indicating whether to persist SubtotalPosition.</returns>
		public bool ShouldSerializeSubtotalPosition()
		{
            return this.SubtotalPosition != SubtotalPositionEnum.AboveData;
		}
		#endregion

        //--------------------------------------------------------------------------------
        #region ** additem / removeitem

        /// <summary>
        /// Adds an item to a <see cref="C1FlexGridBase"/> at the end of the grid, where item is a
        /// tab-delimited set of column values.
        /// </summary>
        /// <param name="item">The string to add to the grid.</param>
        public void AddItem(string item)
        {
            this.AddItem(item, Rows.Count);
        }

        /// <summary>
        /// Adds an item to a <see cref="C1FlexGridBase"/> at a specified index location in the
        /// grid, where item is a tab-delimited set of column values.
        /// </summary>
        /// <param name="item">The string to add to the grid.</param>
        /// <param name="index">The location to add the string in the grid.</param>
        public void AddItem(string item, int index)
        {
            // insert new row
            this.Rows.Insert(index);

            // validate item
            if (item == null) return;

            // create the new row
            string[] arItem = item.Split(new char[] { ClipSeparators[0] });
            int cnt = Math.Min(arItem.Length, this.Cols.Count);
            for (int c = 0; c < cnt; c++)
                this.SetData(index, c, arItem[c], true);
        }

        /// <summary>
        /// Adds an item to a <see cref="C1FlexGridBase"/> at the end of the grid; item is an
        /// array of objects, which are the new row data.
        /// </summary>
        /// <param name="items">An array of objects to add to add.</param>
        public void AddItem(object[] items)
        {
            this.AddItem(items, Rows.Count, 0);
        }

        /// <summary>
        /// Adds an item to a <see cref="C1FlexGridBase"/> at a specified index location in the
        /// grid; item is an array of objects, which are the new row data.
        /// </summary>
        /// <param name="items">An array of objects to add to add.</param>
        /// <param name="rowIndex">The location to add the array of objects in the grid.</param>
        /// <param name="colIndex">The index of the column in the row at which to start data assignment.</param>
        public void AddItem(object[] items, int rowIndex, int colIndex)
        {
            this.Rows.Insert(rowIndex);
            for (int i = 0; i < items.Length; i++)
            {
                int col = colIndex + i;
                // Values past the last column are dropped.
                if (col >= this.Cols.Count)
                    break;

                this.SetData(rowIndex, col, items[i], true);
            }
        }

        /// <summary>
        /// Removes the last item from the grid.
        /// </summary>
        public void RemoveItem()
        {
            this.RemoveItem(Rows.Count - 1);
        }

        /// <summary>
        /// Removes an item at any location in the grid.
        /// </summary>
        /// <param name="index">The index of the item to remove.</param>
        public void RemoveItem(int index)
        {
            this.Rows.Remove( index );
        }

        #endregion

        //--------------------------------------------------------------------------------
        #region ** file load & save methods

        // v 1.x and beta 2.0 compatible methods
        /// <summary>
        /// Saves a grid to a file using the specified format.
        /// </summary>
        /// <param name="fileName">The name of the file to create.</param>
        /// <param name="format">One of the <see cref="FileFormatEnum"/> values.</param>
        /// <param name="fixedCells">Whether the fixed cells are saved to the file.</param>
        /// <param name="encoding">The System.Text.Encoding object to use to save files with string format.</param>
        public void SaveGrid(string fileName, FileFormatEnum format, bool fixedCells, System.Text.Encoding encoding)
        {
            GridSaveLoad.SaveGrid(this, fileName, format, fixedCells, encoding);
        }

        /// <summary>
        /// Saves a grid to a file using the specified format.
        /// </summary>
        /// <param name="fileName">The name of the file to create.</param>
        /// <param name="format">One of the <see cref="FileFormatEnum"/> values.</param>
        /// <param name="fixedCells">Whether the fixed cells are saved to the file.</param>
        public void SaveGrid(string fileName, FileFormatEnum format, bool fixedCells)
        {
            GridSaveLoad.SaveGrid(this, fileName, format, fixedCells, System.Text.Encoding.ASCII);
        }

        /// <summary>
        /// Saves a grid to a file using the specified format.
        /// </summary>
        /// <param name="fileName">The name of the file to create.</param>
        /// <param name="format">One of the <see cref="FileFormatEnum"/> values.</param>
        public void SaveGrid(string fileName, FileFormatEnum format)
        {
            GridSaveLoad.SaveGrid(this, fileName, format, false, System.Text.Encoding.ASCII);
        }

        /// <summary>
        /// Loads a grid from a file using the specified format.
        /// </summary>
        /// <param name="fileName">The name of the file to create.</param>
        /// <param name="format">One of the <see cref="C1.Win.C1FlexGrid.FileFormatEnum"/> values.</param>
        /// <param name="fixedCells">Whether the fixed cells are saved to the file.</param>
        /// <param name="encoding">The <see cref="T:System.Text.Encoding"/> object to use to load files with string-based formats.</param>
        public void LoadGrid(string fileName, FileFormatEnum format, bool fixedCells, System.Text.Encoding encoding)
        {
            GridSaveLoad.LoadGrid(this, fileName, format, fixedCells, encoding);
        }

        /// <summary>
        /// Loads a grid from a file using the specified format.
        /// </summary>
        /// <param name="fileName">The name of the file to create.</param>
        /// <param name="format">One of the <see cref="C1.Win.C1FlexGrid.FileFormatEnum"/> values.</param>
        /// <param name="fixedCells">Whether the fixed cells are saved to the file.</param>
        /// <remarks>
        /// <b>LoadGrid</b> uses an ASCII encoding when loading string-based files.
        /// </remarks>
        public void LoadGrid(string fileName, FileFormatEnum format, bool fixedCells)
        {
            GridSaveLoad.LoadGrid(this, fileName, format, fixedCells, System.Text.Encoding.ASCII);
        }

        /// <summary>
        /// Loads a grid from a file using the specified format.
        /// </summary>
        /// <param name="fileName">The name of the file to create.</param>
        /// <param name="format">One of the <see cref="C1.Win.C1FlexGrid.FileFormatEnum"/> values.</param>
        /// <remarks>
        /// <b>LoadGrid</b> uses an unfixed state and an ASCII encoding when loading string-based files.
        /// </remarks>
        public void LoadGrid(string fileName, FileFormatEnum format)
        {
            GridSaveLoad.LoadGrid(this, fileName, format, false, System.Text.Encoding.ASCII);
        }

        #endregion

        //--------------------------------------------------------------------------------
        #region ** virtual interface

        // handle grid-changed events
        internal virtual void OnGridChanged(object sender, GridChangedEventArgs e)
        {
            switch (e.GridChangedType)
            {
                case GridChangedTypeEnum.RepaintGrid:
                    if (this.Redraw)
                    { // varrow changes LB selection, don't refresh
                        this.Invalidate();
                    }
                    break;

                case GridChangedTypeEnum.ColSelected: // new in 2.0
                    if (this.Redraw && e.c1 <= RightCol && e.c2 >= LeftCol)
                    {
                        Invalidate(Rows.Fixed, e.c1, BottomRow, e.c2);
                    }
                    break;

                case GridChangedTypeEnum.RowSelected: // new in 2.0
                    if (this.Redraw && e.r1 <= BottomRow && e.r2 >= TopRow)
                    {
                        Invalidate(e.r1, this.Cols.Fixed, e.r2, RightCol);
                    }
                    break;

                case GridChangedTypeEnum.BeforeSelChange: // new in 2.0
                    OnBeforeSelChange();
                    break;

                case GridChangedTypeEnum.AfterSelChange: // new in 2.0
                    OnAfterSelChange();
                    break;

                case GridChangedTypeEnum.BeforeCollapse: // new in 2.0
                    OnBeforeCollapse(e.r1);
                    break;

                case GridChangedTypeEnum.AfterCollapse: // new in 2.0
                    OnAfterCollapse(e.r1);
                    // After raising AfterCollapse, fall into the default branch so scroll size is
                    // recomputed, since collapsing changes which rows are visible.
                    goto default; // fall-through

                case GridChangedTypeEnum.RepaintCell: // new in 2.0
                    OnCellChanged(e.r1, e.c1);
                    // A single-cell change raises CellChanged and then reuses the range repaint
                    // logic below.
                    goto case GridChangedTypeEnum.RepaintRange; // fall-through

                case GridChangedTypeEnum.RepaintRange: // new in 2.0
                    if (this.Visible && this.Redraw)
                    {
                        // A negative column means the whole row span changed, so every column from
                        // 0 to Count-1 is repainted.
                        if (e.c1 < 0)
                        {
                            Invalidate(e.r1, 0, e.r2, Cols.Count - 1);
                        }
                        else
                        {
                            Invalidate(e.r1, e.c1, e.r2, e.c2);
                            // also refresh row-header cell if showCursor, bug you98376.
                            if (_showCursor && Cols.Fixed > 0)
                            {
                                Invalidate(e.r1, 0, e.r2, 0);
                            }
                        }
                    }
                    break;

                // Moving or adding rows invalidates any sort order; bound grids refresh the glyph
                // from the data source, unbound grids clear it.
                case GridChangedTypeEnum.RowMoved:
                case GridChangedTypeEnum.RowAdded:
                    if (_grid.IsDataBound())
                    {
                        _grid._dataSource.UpdateSortGlyph();
                    }
                    else
                    {
                        ShowSortAt(SortFlags.None, -1);
                    }
                    // update layout
                    goto default; // fall-through

                // Any change not listed (and the cases that jump here) may have altered row or
                // column sizes, so the scroll extent is rebuilt before repainting.
                default:
                    if (this.Redraw)
                    {
                        this.SetScrollSize();
                        this.Invalidate();
                    }
                    break;

                // These cases follow the default label in source order but are still matched by
                // value; placement after default does not make them unreachable.
                case GridChangedTypeEnum.EnsureVisible:
                    ShowCell(e.r1, e.c1);
                    break;

                case GridChangedTypeEnum.Select: // new in 2.0
                    Select(e.r1, e.c1);
                    break;
            }

            // notify listeners
            if (GridChanged != null) GridChanged(this, e);
        }

        // initialize view size and range
        protected void InitView()
        {
            ScrollPosition = new Point(0, 0);
            SetScrollSize();
            Invalidate();
        }

        // update scrolling view
        protected virtual void SetScrollSize()
        {
            if (!Redraw) return;

            // scroll includes all the cells in the grid
            Size sz = new Size(0, 0);
            int n = Cols.Count;
            if (n > 0)
            {
                sz.Width = Cols[n - 1].Right;
                if (Cols.Fixed > 0) sz.Width -= Cols[Cols.Fixed - 1].Right;
            }
            n = Rows.Count;
            if (n > 0)
            {
                sz.Height = Rows[n - 1].Bottom;
                if (Rows.Fixed > 0) sz.Height -= Rows[Rows.Fixed - 1].Bottom;
            }
            ScrollSize = sz;

            // update the _viewRange
            UpdateViewRange();
            ScrollBarVert.SmallChange = Rows.DefaultSize;
            ScrollBarHorz.SmallChange = Cols.DefaultSize / 2;
        }

        // *** new in 2.0
        // for internal access to handlers
        internal GridSelHandler SelHandler
        {
            get { return _grid._selHandler; }
        }

        internal GridEditHandler EditHandler
        {
            get { return _editHandler; }
        }

        // ** mouse

        // get the cell corresponding to a point on the screen
        internal virtual Point GetCellAt(int x, int y, bool fixedOK)
        {
            int ir, c;

            // get cell from console coordinates
            Point pt = new Point(-1, -1);

            // include fixed cells if desired
            if (fixedOK)
            { // see GetCellRectDisplay to understand why check the frozen cells here
                // Fixed and frozen rows do not scroll, so they are tested against raw client
                // coordinates first.
                int n = Rows.Fixed + Rows.Frozen;
                for (ir = 0; ir < n; ir++)
                {
                    if (Rows[ir].Bottom > y)
                    {
                        pt.Y = ir;
                        break;
                    }
                }
            }

            // not found or fixed not OK, locate row by hand
            if (pt.Y < 0)
            {
                // Scrollable rows are found in content coordinates; ScrollPosition.Y is zero or
                // negative, so subtracting adds the scrolled distance.
                pt.Y = Rows.GetItemAt(y - ScrollPosition.Y);
            }

            // include fixed cells if desired
            if (fixedOK)
            { // see GetCellRectDisplay to understand why check the frozen cells here
                int n = Cols.Fixed + Cols.Frozen;
                for (c = 0; c < n; c++)
                {
                    if (Cols[c].Right > x)
                    {
                        pt.X = c;
                        break;
                    }
                }
            }

            // not found or fixed not OK, locate row by hand
            if (pt.X < 0)
            {
                pt.X = Cols.GetItemAt(x - ScrollPosition.X);
            }

            // handle extendLastCol
            if (pt.X < 0 && _extendLastCol && x > 0)
            {
                pt.X = Cols.GetLastVisible();
            }

            // done
            return pt;
        }

        // get the cell corresponding to a point on the screen
        internal virtual Point GetCellAt(int x, int y)
        {
            return GetCellAt(x, y, true);
        }

        // ** keyboard / navigation

        // move selection using the keyboard
        internal virtual void MoveSelection(MoveCursorEnum move, bool extend)
        {
            CellRange rg = SelHandler.GetRange();
            // When extending, movement starts from the far corner so repeated Shift+arrow keeps
            // growing the range.
            int row = extend ? rg.r2 : rg.r1;
            int col = extend ? rg.c2 : rg.c1;
            MoveSelection(move, extend, row, col);
        }

        // move selection using the keyboard
        internal virtual void MoveSelection(MoveCursorEnum move, bool extend, int row, int col)
        {
            int c;
            switch (move)
            {
                case MoveCursorEnum.CellPrev:
                    c = Previous(Cols, col);
                    // If there is no previous column, wrap to the last column of the previous row.
                    if (c != col)
                    {
                        col = c;
                        goto case MoveCursorEnum.None; // fall through
                    }
                    // wrap to prev row
                    c = Previous(Rows, row);
                    if (c != row)
                    {
                        row = c;
                        col = Last(Cols);
                        goto case MoveCursorEnum.None; // fall through
                    }
                    // wrap at top
                    goto case MoveCursorEnum.None; // fall through

                // If there is no next column, wrap to the first column of the next row; at the
                // bottom the cursor stays put.
                case MoveCursorEnum.CellNext:
                    c = Next(Cols, col);
                    if (c != col)
                    {
                        col = c;
                        goto case MoveCursorEnum.None; // fall through
                    }
                    // wrap to next row
                    c = Next(Rows, row);
                    if (c != row)
                    {
                        row = c;
                        col = First(Cols);
                        goto case MoveCursorEnum.None; // fall through
                    }
                    // wrap at bottom
                    goto case MoveCursorEnum.None; // fall through

                case MoveCursorEnum.CellUp:
                    row = Previous(Rows, row);
                    goto case MoveCursorEnum.None; // fall through

                case MoveCursorEnum.CellDown:
                    row = Next(Rows, row);
                    goto case MoveCursorEnum.None; // fall through

                case MoveCursorEnum.PageUp:
                    row = PreviousPage(Rows, row, true);
                    goto case MoveCursorEnum.None; // fall through

                case MoveCursorEnum.PageDown:
                    row = NextPage(Rows, row, true);
                    goto case MoveCursorEnum.None; // fall through

                case MoveCursorEnum.PageLeft:
                    col = PreviousPage(Cols, col, false);
                    goto case MoveCursorEnum.None; // fall through

                case MoveCursorEnum.PageRight:
                    col = NextPage(Cols, col, false);
                    goto case MoveCursorEnum.None; // fall through

                case MoveCursorEnum.HomeUp:
                    row = First(Rows);
                    goto case MoveCursorEnum.None; // fall through

                case MoveCursorEnum.EndDown:
                    row = Last(Rows);
                    goto case MoveCursorEnum.None; // fall through

                case MoveCursorEnum.HomeLeft:
                    col = First(Cols);
                    goto case MoveCursorEnum.None; // fall through

                case MoveCursorEnum.EndRight:
                    col = Last(Cols);
                    goto case MoveCursorEnum.None; // fall through

                case MoveCursorEnum.CellLeft:
                    c = Previous(Cols, col);
                    // At the first column, Left is handed to the tree so it can collapse a node or
                    // move to its parent.
                    if (c == col)
                    { // try tree collapse
                        row = _grid._tree.HandleKey(row, MoveCursorEnum.CellLeft);
                    }
                    else
                    { // move to previous cell
                        col = c;
                    }
                    goto case MoveCursorEnum.None; // fall through

                case MoveCursorEnum.CellRight:
                    c = Next(Cols, col);
                    if (c == col)
                    { // try tree expand
                        row = _grid._tree.HandleKey(row, MoveCursorEnum.CellRight);
                    }
                    else
                    { // move to next cell
                        col = c;
                    }
                    goto case MoveCursorEnum.None; // fall through

                case MoveCursorEnum.None:
                default:
                    // Extending keeps the anchor (r1,c1) and moves only the far corner.
                    if (extend)
                    { // extending selection?
                        CellRange rg = SelHandler.GetRange();
                        rg.r2 = row;
                        rg.c2 = col;
                        SelHandler.Select(this, rg, true);
                    }
                    else
                    { // not extending selection
                        SelHandler.Select(this, new CellRange(_grid, row, col), true);
                    }
                    break;
            }
        }

        internal int First(RowColCollection coll)
        {
            int cnt = coll.Fixed;
            // Skip hidden items after the fixed ones; returns Count if every scrollable item is
            // hidden.
            while (cnt < coll.Count && coll[cnt].SizeDisplay == 0)
                cnt++;
            return cnt;
        }

        internal int Last(RowColCollection coll)
        {
            int cnt = coll.Count - 1;
            // Never goes below Fixed, even if all scrollable items are hidden.
            while (cnt > coll.Fixed && coll[cnt].SizeDisplay == 0)
                cnt--;
            return cnt;
        }

        internal int Previous(RowColCollection coll, int item)
        {
            for (int i = item - 1; i >= coll.Fixed; i--)
                if (coll[i].SizeDisplay > 0)
                    return i;
            // Returns the same index when there is no visible item before it, which callers use to
            // detect the start.
            return item;
        }

        internal int Next(RowColCollection coll, int item)
        {
            // Values below -1 are passed back unchanged.
            if (item < -1) return item;

            for (int i = item + 1; i < coll.Count; i++)
                if (coll[i].SizeDisplay > 0)
                    return i;

            return item;
        }

        internal int NextPage(RowColCollection coll, int item, bool vertical)
        {
            if (item < -1) return item;

            // get height or width of scroll area
            Rectangle rcView = this.ScrollRectangle;
            int ptCli = vertical ? rcView.Height : rcView.Width;

            int ptRow = 0; int target = -1;
            for (int i = item; i < coll.Count; i++)
            {
                ptRow += coll[i].SizeDisplay;
                if (ptRow >= ptCli)
                {
                    // Stop one item before the one that overflows the page, but never move
                    // backwards; e.g. 20-pixel rows on a 100-pixel view from row 5 give row 8.
                    target = Math.Max(item, i - 1);
                    break;
                }
            }

            // The page reached past the end, so go to the last item.
            if (target < 0)
            {
                target = coll.Count - 1;
            }

            // skip hidden items
            while (coll[target].SizeDisplay == 0 && target > coll.Fixed)
                target--;

            return target;
        }

        internal int PreviousPage(RowColCollection coll, int item, bool vertical)
        {
            // get height or width of scroll area
            Rectangle rcView = this.ScrollRectangle;
            int ptCli = vertical ? rcView.Height : rcView.Width;

            int ptRow = 0; int target = -1;
            for (int i = item; i >= coll.Fixed; i--)
            {
                ptRow += coll[i].SizeDisplay;
                if (ptRow >= ptCli)
                {
                    // Mirror of NextPage: stop one item after the overflowing one, never past the
                    // start item.
                    target = Math.Min(item, i + 1);
                    break;
                }
            }

            if (target < 0)
            {
                target = coll.Fixed;
            }

            // skip hidden items
            while (coll[target].SizeDisplay == 0 && target < coll.Count - 1)
                target++;

            return target;
        }

        internal virtual int CheckNodeChildren(int row, int col, int level)
        {            
            // onLoadTree interface isn't implemented, use the original
            // child checking system        
            return _grid.CheckNodeChildren(row, level);
        }

        // for scrolling in the control. Modified for v1.x full flexgrid support - 20031107
        internal virtual Rectangle GetCellRectDisplay(int row, int col, bool clipHorz, bool clipVert)
        {
            // Out-of-range indexes give an empty rectangle; negative indexes leave that dimension
            // as the full client area.
            if (col >= Cols.Count || row >= Rows.Count)
                return System.Drawing.Rectangle.Empty;

            // get view rectangle
            Rectangle rcView = this.ClientRectangle;

            // get cell rectangle (in real coordinates)
            Rectangle rc = rcView;
            if (col > -1)
            {
                rc.X = Cols[col].Left;
                rc.Width = Cols[col].WidthDisplay;
            }
            if (row > -1)
            {
                rc.Y = Rows[row].Top;
                rc.Height = Rows[row].HeightDisplay;
            }

            // apply clipping (frozen cells do not move)
            int fyRow = Rows.Fixed + Rows.Frozen;
            int fxCol = Cols.Fixed + Cols.Frozen;
            // Fixed and frozen cells keep their position; only scrollable cells are offset by the
            // scroll position.
            if (row >= fyRow)
            {
                rc.Y += ScrollPosition.Y;
            }
            if (col >= fxCol)
            {
                rc.X += ScrollPosition.X;
            }

            // clip cells against non-visible area
            if (clipHorz)
            {
                if (col >= fxCol)
                {
                    int viewLeft = Cols[fxCol].Left;
                    if (rc.X < viewLeft)
                    {
                        // Trim the part hidden under the frozen area; width cannot go negative.
                        rc.Width -= (viewLeft - rc.X);
                        rc.X = viewLeft;
                        if (rc.Width < 0) rc.Width = 0;
                    }
                }
                if (rc.Right > rcView.Right)
                {
                    // The rectangle is trimmed to end 3 pixels past the client edge, not exactly
                    // at it.
                    rc.Width -= rc.Right - rcView.Right - 3;
                }
            }

            if (clipVert)
            {
                if (row >= fyRow)
                {
                    int viewTop = Rows[fyRow].Top;
                    if (rc.Y < viewTop)
                    {
                        rc.Height -= (viewTop - rc.Y);
                        rc.Y = viewTop;
                        if (rc.Height < 0) rc.Height = 0;
                    }
                }
                if (rc.Bottom > rcView.Bottom)
                {
                    rc.Height -= rc.Bottom - rcView.Bottom - 3;
                }
            }

            // handle extendLastCol
            if (this._extendLastCol && rc.Right < rcView.Right)
            {
                int colLast = Cols.GetLastVisible();
                if (col == colLast) rc.Width = rcView.Right - rc.Left;
                // Columns after the stretched last column are moved just past the right edge so
                // they are not drawn.
                if (col > colLast) rc.X = rcView.Right + 1;
            }

            // done
            return rc;
        }

        internal virtual Rectangle GetCellRectDisplay(int row, int col, bool clip)
        {
            return GetCellRectDisplay(row, col, clip, clip);
        }

        internal virtual Rectangle GetCellRectDisplay(int row, int col)
        {
            return GetCellRectDisplay(row, col, false, false);
        }

        internal virtual Rectangle GetCellRectEditor(int row, int col)
        {
            // get cell display range (no clipping)
            Rectangle rc = GetCellRectDisplay(row, col, true, true);

            // clip it against screen rect if it's not a frozen cell
            if (!_grid.IsCellFrozen(row, col))
            {
                rc.Intersect(this.ScrollRectangle);
            }

            // trim indent when tree is on
            int indent = _grid._tree.GetCellIndent(row, col);
            // Tree indent is skipped on cells 12 pixels wide or narrower, which would otherwise
            // get zero or negative width.
            if (indent > 0 && rc.Width > 12)
            {
                rc.X += indent;
                rc.Width -= indent;
            }

            // and we are done
            return rc;
        }

        internal virtual bool ExtendCol(int col)
        {
            return _extendLastCol && col == Cols.GetLastVisible();
        }

        internal virtual Rectangle ScrollRectangle
        {
            get
            {
                // modified for v1.x - 20031107
                Rectangle rc = this.ClientRectangle;
                if (_grid != null)
                {
                    RowColCollection coll = this.Cols;
                    int n = coll.Fixed + coll.Frozen;
                    if (n > 0)
                    {
                        // The scroll area starts where the last fixed or frozen item ends.
                        rc.X = coll[n - 1].End;
                        rc.Width -= rc.X;
                    }

                    coll = this.Rows;
                    n = coll.Fixed + coll.Frozen;
                    if (n > 0)
                    {
                        rc.Y = coll[n - 1].End;
                        rc.Height -= rc.Y;
                    }
                }
                return rc;
            }
        }

        // ** painting methods/properties

        // test for cursor and selection
        internal virtual bool IsCellCursor(int row, int col)
        {
            return _grid.IsCellCursor(row, col);
        }

        internal virtual bool IsCellFixed(int row, int col)
        {
            return _grid.IsCellFixed(row, col);
        }

        internal virtual bool IsCellHighlighted(int row, int col)
        {
            // not if it is a fixed cell
            if (_grid.IsCellFixed(row, col))
            {
                return false;
            }
            // must be in the selection
            if (!_grid.IsCellSelected(row, col))
            {
                return false;
            }
            // not when not highlighted
            if (HighLight == HighLightEnum.Never)
            {
                return false;
            }
            // not when 'withfocus' but no focus
            if (HighLight == HighLightEnum.WithFocus && !Focused)
            {
                return false;
            }
            // cursor:
            if (_grid.IsCellCursor(row, col))
            {
                // not when focus rect is drawn around cell
                if (_focusRect != FocusRectEnum.None && Focused)
                {
                    return false;
                }
                // not when there is an editor on
                if (Editor != null)
                {
                    return false;
                }
            }
            // all done, return true if no opposition
            return true;
        }

        // mouse sorting
        internal void MouseSort(int col)
        {
            // (B48) ignore sorting operation if there are no rows to sort and triger an AssertionFailedException
            if (Rows.Count <= Rows.Fixed) return;

            // create event arguments
            SortColEventArgs e = new SortColEventArgs(col, SortFlags.None);

            // get column's current sort
            Column c = Cols[col];
            // Sort ascending on the first click of a column, or when the same column is currently
            // descending; otherwise the second click on the same column flips it to descending.
            bool _ascending = (c != _grid._mouseSortCol || (c.Sort & SortFlags.Descending) != 0);

            // show ascending glyph (incremental sort)
            e.Order = (_ascending)
                ? (e.Order | SortFlags.Ascending) & ~SortFlags.Descending
                : (e.Order | SortFlags.Descending) & ~SortFlags.Ascending;

            // allow user to cancel the sort
            if (BeforeSort != null)
            {
                BeforeSort(this, e);

                // bail if cancelled or user set sort column to none
                if (e.Cancel || e.Order == SortFlags.None) return;

                // if handled, glyph will already have been set
                if (e.Handled)
                {
                    _grid.ShowSortAt(e.Order, col);
                    return;
                }
            }

            // get first column in group to be sorted
            int cg = col;
            // In multi-column mode every column from the first scrollable one up to the clicked
            // one becomes part of the sort key, with unsorted ones defaulting to ascending.
            if (AllowSorting == AllowSortingEnum.MultiColumn)
            {
                cg = Cols.Fixed;
                for (int i = Cols.Fixed; i < col; i++)
                    if (Cols[i].Sort == SortFlags.None)
                        Cols[i].Sort = SortFlags.Ascending;
            }

            // update column sort for mouse HD clicks
            c.Sort = e.Order;

            // sort
            if (_grid.IsDataBound())
            { // finish editing before sorting
                // Any open edit is committed before the bound source sorts, so the edited value is
                // not lost.
                FinishEditing();
                _grid._dataSource.OnLostFocus();

                _grid._dataSource.Sort(SortFlags.UseColSort, cg, col);
            }
            else
            {
                Sort(SortFlags.UseColSort, cg, col);
            }

            // show the result of the row's sorting
            ShowCell(Row, -1);

            // notify listeners that sort is done
            if (AfterSort != null)
                AfterSort(this, e);
        }

        // *** internal (for scrolling and virtual mode only)
        protected virtual void UpdateViewRange()
        {
            // NOTE: _viewRange is not updated while Redraw is off, for performance.

            // update _viewRange (used for scrolling)
            if (!Redraw || _grid == null) return;

            CellRange rg = new CellRange(_grid, -1, -1);

            // find visible rows
            int fyRow = Rows.Fixed + Rows.Frozen;
            Rectangle rcView = this.ScrollRectangle;
            if (fyRow < Rows.Count)
            {
                int ptTop = Rows[fyRow].Top - ScrollPosition.Y;
                rg.r1 = Rows.GetItemAt(ptTop);
                rg.r2 = Rows.GetItemAt(ptTop + rcView.Height);
                // GetItemAt returns negative past the last row, in which case the view runs to the
                // end.
                if (rg.r2 < 0) rg.r2 = Rows.Count - 1;
                // A view range ending in the fixed area means nothing scrollable is visible, so
                // both ends are set to the first scrollable row.
                if (rg.r2 < Rows.Fixed) rg.r1 = rg.r2 = fyRow;
            }

            // find visible columns
            int fxCol = Cols.Fixed + Cols.Frozen;
            if (fxCol < Cols.Count)
            {
                int ptLeft = Cols[fxCol].Left - ScrollPosition.X;
                rg.c1 = Cols.GetItemAt(ptLeft);
                rg.c2 = Cols.GetItemAt(ptLeft + rcView.Width);
                if (rg.c2 < 0) rg.c2 = Cols.Count - 1;
                if (rg.c2 < fxCol) rg.c1 = rg.c2 = fxCol;
            }

            // done
            _viewRange = rg;

            // keep editor positioned
            if (EditHandler.IsActive())
            { // avoid flickering caused by deferred scrolling
                // Flush pending paint before moving the editor so it does not flicker behind the
                // scroll.
                this.Update();
                EditHandler.UpdatePosition();
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            _grid._designMode = this.DesignMode;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (Redraw)
            {
                DrawBorders(e);
                DrawGrid(e);
                base.OnPaint(e);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            UpdateViewRange();
            base.OnResize(e);
        }

        /// <summary>
        /// Left empty on purpose: DrawGrid fills every area, and erasing first would flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // background is painted by DrawGrid
        }

        protected virtual void DrawGrid(PaintEventArgs e)
        {
            // paint grid on e.Graphics
            Graphics g = e.Graphics;
            CellStyle cs;

            // paint empty areas
            if (Rows.Count == 0 || Cols.Count == 0)
            {
                cs = Styles[CellStyleEnum.EmptyArea];
                g.FillRectangle(cs.BackColorBrush, ClientRectangle);
                return;
            }

            // rows
            int fxRow = Rows.Fixed + Rows.Frozen;
            int r1 = Math.Max(fxRow, TopRow);
            int r2 = Math.Min(BottomRow, Rows.Count - 1);

            // fixed rows
            for (int r = 0; r < fxRow; r++)
            {
                DrawRow(e, r);
            }

            // exclude fixed bottom row
            if (fxRow > 0 && fxRow < Rows.Count)
            {
                Rectangle rcSz;
                // When no column is in view, fxRow-1 is used as the column index for measuring the
                // fixed block.
                int rightCol = RightCol < 0 ? fxRow - 1 : RightCol;
                rcSz = GetCellRectDisplay(fxRow - 1, rightCol, false, false);
                rcSz.Width = rcSz.Right;
                rcSz.Height = rcSz.Bottom;
                rcSz.Location = Point.Empty;
                // After fixed rows are drawn, their area is clipped out so scrolled rows cannot
                // paint over them.
                ExcludeClip(g, rcSz);
            }
            // regular rows
            for (int r = r1; r <= r2; r++)
            {
                DrawRow(e, r);
            }

            // empty areas below and right of last cell
            Rectangle rcEmpty, rcLast;
            rcEmpty = ClientRectangle; // empty region
            rcLast = GetCellRectDisplay(Rows.Count - 1, Cols.Count - 1, false, false); // last cell in grid
            // With ExtendLastCol the last column reaches the client edge, so no empty area is
            // filled on the right.
            if (_extendLastCol) rcLast.Width = rcEmpty.Width - rcLast.Left;
            if (rcLast.Right < rcEmpty.Right || rcLast.Bottom < rcEmpty.Bottom)
            {
                cs = Styles[CellStyleEnum.EmptyArea];
                Brush brsh = cs.BackColorBrush;
                Brush brdr = cs.BorderBrush;

                // empty area to the right
                if (rcLast.Right < rcEmpty.Right)
                {
                    int hh = rcEmpty.Right - rcLast.Right;
                    g.FillRectangle(brsh, rcLast.Right, 0, hh, rcEmpty.Height);
                    if (brdr != null)
                        g.FillRectangle(brdr, rcLast.Right, 0, 1, rcLast.Bottom + 1);
                }

                // empty area at bottom
                if (rcLast.Bottom < rcEmpty.Bottom)
                {
                    int hh = rcEmpty.Bottom - rcLast.Bottom;
                    g.FillRectangle(brsh, 0, rcLast.Bottom, rcEmpty.Width, hh);
                    if (brdr != null)
                        g.FillRectangle(brdr, 0, rcLast.Bottom, rcLast.Right, 1);
                }
            }
        }

        // paint a row of cells
        protected virtual void DrawRow(PaintEventArgs e, int row)
        {
            // no cells? 1.2.6 handle zero rows
            if (Cols.Count == 0 || Rows[row].HeightDisplay == 0)
                return;

            // get rectangle for displaying cells (view coordinates)
            Rectangle rcRow = _grid.GetCellRect(row, 0);
            int fyRow = Rows.Fixed + Rows.Frozen;
            if (row >= fyRow)
            {
                rcRow.Y += this.ScrollPosition.Y;
            }

            // draw fixed columns up to Cols.Fixed
            int n = Cols.Fixed + Cols.Frozen;
            for (int c = 0; c < n; c++)
            {
                DrawCell(e, row, c);
            }

            // exclude fixed right border
            if (n > 0 && n < Cols.Count)
            {
                rcRow = _grid.GetCellRect(row, 0); // need to create new rectangle
                if (row >= fyRow)
                {
                    rcRow.Y += ScrollPosition.Y;
                }
                rcRow.Width = Cols[n].Left;
                // Same as for rows: clip out fixed and frozen columns before drawing scrollable
                // cells beside them.
                ExcludeClip(e.Graphics, rcRow);
            }

            // draw regular columns
            if (LeftCol > -1 && RightCol > -1)
            {
                for (int c = LeftCol; c <= RightCol; c++)
                {
                    DrawCell(e, row, c);
                }
            }
        }

        // paint a cell
        protected virtual int DrawCell(PaintEventArgs e, int row, int col)
        {
            // get the cell rectangle and fill it
            Rectangle rc = GetCellRectDisplay(row, col);
            // Skip cells off to the right, empty, or outside the damaged region.
            if (rc.Left > ClientRectangle.Right || rc.IsEmpty)
                return col;
            if (rc.IntersectsWith(e.ClipRectangle) == false)
                return col;

            // get the style and content string
            Image img;
            CheckEnum chk;
            string str = GetDataDisplay(row, col, out img, out chk);

            // get the cell's style
            Style s = this.GetStyleDisplay(row, col);

            // draw the whole cell
            this.DrawCell(e.Graphics, row, col, s, rc, str, img, chk);

            // done drawing this cell
            return col;
        }

        // renders the cell's content with a given style

        // new for Grid, do overridable drawing bit
        internal virtual void DrawCell(
            Graphics g, int row, int col, Style s, Rectangle rc, string str, Image img, CheckEnum chk)
        {
            // check whether this cell is the cursor,
            bool isCursor = IsCellCursor(row, col);

            // get drop down borders right
            if (CellHasButton(row, col) && CellHasEditor(row, col))
            {
                EditorTypeEnum editorType = EditHandler.GetEditorType(row, col);
                ButtonState state = (_flatStyle) ? ButtonState.Flat : ButtonState.Normal;
                Rectangle rcButton;

                switch (editorType)
                {
                    case EditorTypeEnum.DropDown:
                        // bail after if cursor is active
                        if (isCursor && Editor != null)
                        {
                            str = null;
                            img = null;
                            break;
                        }

                        // handle combo-ds
                        rcButton = EditHandler.GetButtonRect(rc);
                        if (rcButton.Width > 0)
                        {
                            ControlPaint.DrawComboButton(g, rcButton, state);
                        }

                        // The content area shrinks by the button width, less one pixel that the
                        // border shares.
                        rc.Width -= rcButton.Width - 1;
                        break;

                    case EditorTypeEnum.PopUp:
                    case EditorTypeEnum.PopEdit:
                        // handle ellipsis button
                        rcButton = EditHandler.GetButtonRect(rc);
                        if (rcButton.Width > 0)
                        {
                            ControlPaint.DrawButton(g, rcButton, state);
                            if (CellButtonImage != null)
                                _glyphStyle.Render(g, rcButton, CellButtonImage);
                            else
                                _glyphStyle.Render(g, rcButton, "...");
                        }

                        rc.Width -= rcButton.Width - 1;
                        break;
                }
            }

            // get checkbox information
            Image glyph = GetCheckImage(chk);
            if (glyph != null)
            {
                img = glyph;
                // For cells that show their value as a check box, the glyph replaces the text.
                if (_grid.ShowValueAsCheck(row, col))
                {
                    str = null;
                }
            }

            // do everything from the cell background onward
            DrawCellBody(g, row, col, s, rc, str, img);

            // draw grid line below last frozen row and to right of last frozen column
            if (Rows.Frozen > 0 && row == (Rows.Fixed + Rows.Frozen) - 1)
            {
                g.FillRectangle(SystemBrushes.ControlDark, rc.X, rc.Bottom - 1, rc.Width + 1, 1);
            }

            if (Cols.Frozen > 0 && col == (Cols.Fixed + Cols.Frozen) - 1)
            {
                g.FillRectangle(SystemBrushes.ControlDark, rc.Right - 1, rc.Y, 1, rc.Height);
            }

            // draw focus rectangle around current cell
            if (isCursor && _focusRect != FocusRectEnum.None && Focused && !IsCellFixed(row, col))
            {
                // work on content rectangle
                rc = s.GetContentRectangle(rc);

                // trim indent when tree is on
                int indent = _grid._tree.GetCellIndent(row, col);
                if (indent > 0 && rc.Width > 12)
                {
                    rc = s.GetTextRectangle(rc, img);
                    rc.X += indent;
                    rc.Width -= indent;
                }

                // draw with selected method
                switch (_focusRect)
                {
                    case FocusRectEnum.Light:
                        ControlPaint.DrawFocusRectangle(g, rc);
                        break;

                    case FocusRectEnum.Heavy:
                        ControlPaint.DrawFocusRectangle(g, rc);
                        rc.Inflate(-1, -1);
                        ControlPaint.DrawFocusRectangle(g, rc);
                        break;

                    case FocusRectEnum.Solid:
                        rc.Width -= 1;
                        rc.Height -= 1;
                        // Pen is disposed right after drawing; the brush comes from the style and
                        // is not owned here.
                        Pen p = new Pen(Styles.Highlight.BackColor);
                        g.DrawRectangle(p, rc);
                        p.Dispose();
                        break;

                    case FocusRectEnum.Inset:
                        Win32.DrawBorder3D(g, rc, Border3DStyle.SunkenInner);
                        break;

                    case FocusRectEnum.Raised:
                        Win32.DrawBorder3D(g, rc, Border3DStyle.RaisedOuter);
                        break;
                }
            }
        }

        // used by DrawCell and GridEditHandler.OnSetup
        internal virtual void DrawCellBody(
            Graphics g, int row, int col, Style s, Rectangle rc, string str, Image img)
        {
            // OWNERDRAW SUPPORT
            if (_drawMode == DrawModeEnum.OwnerDraw && OwnerDrawCell != null)
            {
                CellStyle cs = new CellStyle(s);
                OwnerDrawCellEventArgs e = new OwnerDrawCellEventArgs(this, g, row, col, cs, rc, str, img);
                OwnerDrawCell(this, e);
                if (e.Handled) return;
                // A handler that changed the event's style or content without Handled gets the
                // cell drawn with those changes.
                if (e._dirty) { e.DrawCell(); return; }
            }

            // default cell rendering
            DrawCellBase(g, row, col, s, rc, str, img, DrawCellFlags.All);
        }

        // NOTE: this is used internally by C1FlexGrid (CellBody part of DrawCell) and C1SubGrid/PdfFlexGrid
        //-------------------------------------------------------------------------
        // Cannot expose this method (Style parameter), its a known issue.
        internal virtual void DrawCellBase(
            Graphics g, int row, int col, Style s, Rectangle rc, string str, Image img,
            DrawCellFlags flags)
        {
            // cache important stuff
            int wTree = _grid._tree.TreeWidth(col);

            // support tree icons
            if (row == 0 && Rows.Fixed > 0 && wTree > 0 && _grid._tree.IsFlagSet(TreeStyleFlags.ButtonBar))
            {
                _grid._tree.DrawButtonBar(g, s, rc, str, img);
                return;
            }

            // SORT ARROWS (GLYPHS)
            if (_showSort && row == 0 && Rows.Fixed > 0
                && (object)Cols[col] == (object)_grid._mouseSortCol
                && rc.Width > 12 && rc.Height > 10)
            {
                if ((_grid._mouseSortCol.Sort & (SortFlags.Ascending | SortFlags.Descending)) != 0)
                {
                    // get bitmap
                    SortFlags sort = _grid._mouseSortCol.Sort;
                    Bitmap sortGlyph = ((sort & SortFlags.Ascending) != 0) ? _glyphs[(int)GlyphEnum.Ascending] : _glyphs[(int)GlyphEnum.Descending];
                    int width = sortGlyph.Width + 6;

                    Margins padding = (Margins)s.GetAttribute("Padding");
                    // Padding is widened so text leaves room for the sort glyph, then restored
                    // because the style object is shared.
                    padding.Right += width;
                    s.Render(g, rc, str, img, (RenderFlags)flags); // draw normal
                    padding.Right -= width;

                    rc.X = rc.Right - width;
                    rc.Width = width;

                    // Red is drawn transparent, matching the TransparentColor set for the shared
                    // glyph style.
                    CFGraphics.DrawImage(g, sortGlyph, rc, Color.Red); // overlay glyph
                    return;
                }
            }

            // CENTERED CURSOR (>)
            if (_showCursor && col == 0 && row == Row
                && Cols.Fixed > 0 && rc.Width > 12 && rc.Height > 10)
            {
                // get pointers
                int d = (Rows.DefaultSize - 2) / 3;
                _ptCursor[0].X = _ptCursor[1].X = 5;
                _ptCursor[2].X = _ptCursor[0].X + d;
                _ptCursor[2].Y = rc.Y + rc.Height / 2 - 1;
                _ptCursor[0].Y = _ptCursor[2].Y + d;
                _ptCursor[1].Y = _ptCursor[2].Y - d;

                Margins padding = (Margins)s.GetAttribute("Padding");
                // Reserve 12 pixels on the left for the arrow and restore the shared padding
                // afterwards.
                padding.Left += 12;
                s.Render(g, rc, str, img, (RenderFlags)flags); // draw normal
                padding.Left -= 12;

                Brush br = (Brush)s.GetAttribute("ForeColor");
                g.FillPolygon(br, _ptCursor); // overlay cursor (>)
                return;
            }

            // tree display
            if (wTree > 0 && rc.Width > 12)
            {
                Node nd = Rows[row].Node;
                if (nd != null && nd.Level >= 0)
                {
                    // Indent grows by one step per level, with level 0 already indented once; e.g.
                    // level 2 with Indent 12 gives 36 pixels.
                    int indent = (nd.Level + 1) * _grid._tree.Indent;

                    Margins padding = (Margins)s.GetAttribute("Padding");
                    padding.Left += indent;
                    s.Render(g, rc, str, img, (RenderFlags)flags); // draw normal
                    padding.Left -= indent;

                    _grid._tree.DrawNode(this, g, rc, nd, row);
                    return;
                }
            }

            // regular cell (no special decorations, sort, cursor or tree)
            s.Render(g, rc, str, img, (RenderFlags)flags);
        }

        //-------------------------------------------------------------------------
        // Cannot expose this method (Style parameter), its a known issue.
        // returns true if a cell should have editor buttons (without looking at AllowEditing, etc)
        internal bool CellHasEditor(int row, int col)
        {
            // If this cell can be edited?
            if (!this.AllowEditing || !Cols[col].AllowEditing || !Rows[row].AllowEditing)
            { // check column and row properties
                return false;
            }
            if (_grid.IsCellFixed(row, col))
            { // always return false for fixed cells
                return false;
            }

            // Let's see if we can start editing this cell, w/o actually editing it.
            if (BeforeEdit == null)
            {
                return true; // no handler, we can edit
            }

            RowColEventArgs e = new RowColEventArgs(row, col);
            BeforeEdit(this, e);
            return !e.Cancel;
        }

        // returns true if a cell is active and has the editor button
        internal bool CellHasButton(int row, int col)
        {
            // always draw on cursor cell if not editing (?)
            bool isCursor = IsCellCursor(row, col);
            bool isTextBox = (Editor is TextBox);
            // A non-text editor open on the cursor cell draws its own button, so the grid draws
            // none.
            if (isCursor && Editor != null && !isTextBox)
            {
                return false;
            }

            // check ShowButtons: Always, WithFocus, or WhenEditing
            switch (_showButtons)
            {
                case ShowButtonsEnum.Always:
                    return true;

                case ShowButtonsEnum.WithFocus:
                    return isCursor;

                case ShowButtonsEnum.WhenEditing:
                    return isCursor && isTextBox;
            }

            // default should not happen, but specifies no buttons
            return false;
        }

        /// <summary>
        /// Gets the cell style to use on display. Applies when TreeNode styles are defined (Level 0, Level 1, ...)
        /// or when the cell is a subtotal row.
        /// What is actually applied is the result from the parent's chain.
        /// </summary>
        /// <param name="row">The index of the row that contains the cell with which the Style is associated.</param>
        /// <param name="col">The index of the column that contains the cell with which the Style is associated.</param>
        /// <returns>The <see cref="Style"/> to use when displaying this cell.</returns>
        /// <remarks><b>GetStyleDisplay</b> controls the heritable attributes assigned to styles (such as Font and ForeColor).</remarks>
        internal virtual Style GetStyleDisplay(int row, int col)
        {
            // get the cell's display style
            Style s = _grid.GetStyleDisplay(row, col);

            // add search style to signal search in progress
            if (_kbdHandler.IsSearching() && IsCellCursor(row, col))
            {
                // Search, then selection highlight, then focus: the first that applies wins,
                // layered on the cell's own style.
                return _grid.GetStyle(CellStyleEnum.Search).SetParent(s, false);
            }

            // highlight cell if it's part of the selection (but not cursor cell)
            if (IsCellHighlighted(row, col))
            {
                return _grid.GetStyle(CellStyleEnum.Highlight).SetParent(s, false);
            }

            // add a 'focus' look to cursor cell if requested
            if (IsCellCursor(row, col) && Focused)
            {
                return _grid.GetStyle(CellStyleEnum.Focus).SetParent(s, false);
            }

            // go with the flow
            return s;
        }

        /// <summary>
        /// Gets the text representation of the content of a cell
        /// </summary>
        /// <param name="row">The index of the row to get.</param>
        /// <param name="col">The index of the column to get.</param>
        /// <param name="img">[out] The <see cref="Image"/> shown in the cell.</param>
        /// <param name="chk">[out] A checkbox value.</param>
        /// <returns>A text value corresponding to the contents of the cell.</returns>
        internal string GetDataDisplay(int row, int col, out Image img, out CheckEnum chk)
        {
            return _grid.GetDataDisplay(row, col, out img, out chk);
        }

        internal bool SetDataInternal(int row, int col, object data, bool coerce)
        {
            bool ok = _grid.SetData(row, col, data, coerce);
            // A failed set is reported through GridError as already handled, so it does not throw
            // unless a handler clears Handled.
            if (!ok)
            { // Here we treat the following usual situation: user enters an improper value into a cell.
                // Event ValidateEdit will be raised. If the value is not set by the user, grid will try to convert
                // it to the Column.DataType. EditMask will be ignored in this conversion. As a result there will be
                // FormatException. Let's make this exception as an OnGridError event.
                string sMsg = string.Format("Cannot assign value '{0}' to column {1}.", data, col);
                System.Exception ex = new ArgumentException(sMsg);
                OnGridError(row, col, ex, true);
            }
            return ok;
        }

        /// <summary>
        /// Gets a checkbox value (checked, unchecked, grayed) assigned to a cell in the grid.
        /// </summary>
        /// <remarks>The <see cref="GetCellCheck"/> and <see cref="SetCellCheck"/> methods are a faster way to
        /// show and set checkboxes than calling GetCheckBox and SetCheckBox.</remarks>
        /// <param name="row">The index of the row that contains the cell from which to retrieve the value.</param>
        /// <param name="col">The index of the column that contains the cell from which to retrieve the value.</param>
        /// <returns>A <see cref="C1.Win.C1FlexGrid.CheckEnum"/> value that indicates the value of the checkbox.</returns>
        public virtual CheckEnum GetCellCheck(int row, int col)
        {
            return _grid.GetCellCheck(row, col);
        }

        /// <summary>
        /// Sets a checkbox in a cell to a checkbox enumeration value.
        /// </summary>
        /// <param name="row">The index of the row to be set.</param>
        /// <param name="col">The index of the column to be set.</param>
        /// <param name="check">One of the <see cref="C1.Win.C1FlexGrid.CheckEnum"/> values.</param>
        public virtual void SetCellCheck(int row, int col, CheckEnum check)
        {
            _grid.SetCellCheck(row, col, check);
        }

        // adjust checkbox values after double-click (extend checking)
        internal virtual void ToggleCellCheck(int row, int col, bool extend)
        {
            // get next check value
            CheckEnum check = GetNextCheckValue(row, col);
            // Cells without a check box cannot be toggled.
            if (check == CheckEnum.None)
            {
                return;
            }

            // extend to selected rows
            if (extend && SelectionMode == SelectionModeEnum.ListBox && Rows[row].Selected)
            { // LB: extend to selected rows
                // In ListBox mode all selected rows get the same new value as the clicked cell,
                // skipping rows with no check box there.
                for (int r = Rows.Fixed; r < Rows.Count; r++)
                {
                    if (Rows[r].Selected && GetCellCheck(r, col) != CheckEnum.None)
                    {
                        SetCellCheck(r, col, check);
                    }
                }
                return;
            }

            // extend to selected cells
            CellRange rg = this.Selection;

            // Otherwise the value spreads over the selected block only if the clicked cell lies
            // inside it.
            if (extend && SelectionMode != SelectionModeEnum.ListBox && rg.Contains(row, col))
            { // extend to selected cells
                for (int r = rg.r1; r <= rg.r2; r++)
                {
                    for (int c = rg.c1; c <= rg.c2; c++)
                    {
                        if (GetCellCheck(r, c) != CheckEnum.None)
                        {
                            SetCellCheck(r, c, check);
                        }
                    }
                }
                return;
            }

            // default: toggle a single cell
            SetCellCheck(row, col, check);
        }

        // toggle single checkboxes
        internal void ToggleCellCheck(int row, int col)
        {
            ToggleCellCheck(row, col, false);
        }

        internal CheckEnum GetNextCheckValue(CheckEnum chk)
        {
            // Two-state boxes alternate; three-state boxes cycle unchecked, grayed, checked.
            switch (chk)
            {
                case CheckEnum.Checked:
                    return CheckEnum.Unchecked;
                case CheckEnum.Unchecked:
                    return CheckEnum.Checked;

                case CheckEnum.TSChecked:
                    return CheckEnum.TSUnchecked;
                case CheckEnum.TSUnchecked:
                    return CheckEnum.TSGrayed;
                case CheckEnum.TSGrayed:
                    return CheckEnum.TSChecked;
            }
            // not a checkbox?
            return CheckEnum.None;
        }

        internal CheckEnum GetNextCheckValue(int row, int col)
        {
            return GetNextCheckValue(GetCellCheck(row, col));
        }

        // returns an image to display a checkbox with the given value
        internal Image GetCheckImage(CheckEnum chk)
        {
            GlyphEnum gl = GlyphEnum.None;

            switch (chk)
            {
                case CheckEnum.None:
                    return null;
                case CheckEnum.Checked:
                    gl = GlyphEnum.Checked;
                    break;
                case CheckEnum.Unchecked:
                    gl = GlyphEnum.Unchecked;
                    break;
                case CheckEnum.TSChecked:
                    gl = GlyphEnum.Checked;
                    break;
                case CheckEnum.TSUnchecked:
                    gl = GlyphEnum.Unchecked;
                    break;
                case CheckEnum.TSGrayed:
                    gl = GlyphEnum.Grayed;
                    break;
            }
            // The glyph index follows the order of the names loaded in the static constructor.
            return _glyphs[(int)gl];
        }

        internal Rectangle GetCheckRect(int row, int col, Style s, Rectangle rc)
        {
            // get rectangle available for image (shifted after indent if there's a tree)
            int indent = _grid._tree.GetCellIndent(row, col);
            if (indent > 0 && rc.Width > 12)
            {
                rc.X += indent;
                rc.Width -= indent;
            }
            return s.GetImageRectangle(rc, _glyphs[(int)GlyphEnum.Checked]);
        }

        // ** auto-size
        public virtual void AutoSizeCols(int row1, int col1, int row2, int col2, int extraSpace, AutoSizeFlags flags)
        {
            bool wasRedraw = this.Redraw;

            // avoid extra repaint when not autosizing a single column
            if (col1 != col2) this.Redraw = false;
            try
            {
                // work on Graphics
                using (Graphics g = this.CreateGraphics())
                {
                    AutoSizeCols(g, row1, col1, row2, col2, extraSpace, flags);
                }
            }
            finally
            {
                Redraw = wasRedraw;
            }
        }

        public virtual void AutoSizeCols()
        {
            AutoSizeCols(4);
        }

        public virtual void AutoSizeCols(int col1, int col2, int extraSpace)
        {
            AutoSizeCols(0, col1, Rows.Count - 1, col2, extraSpace, AutoSizeFlags.IgnoreHidden);
        }

        public virtual void AutoSizeCols(int extraSpace)
        {
            AutoSizeCols(0, 0, Rows.Count - 1, Cols.Count - 1, extraSpace, AutoSizeFlags.IgnoreHidden);
        }

        public virtual void AutoSizeCol(int col)
        {
            AutoSizeCol(col, 4);
        }

        public virtual void AutoSizeCol(int col, int extraSpace)
        {
            AutoSizeCols(0, col, Rows.Count - 1, col, extraSpace, AutoSizeFlags.IgnoreHidden);
        }

        public virtual void AutoSizeRows(int row1, int col1, int row2, int col2, int extra, AutoSizeFlags flags)
        {
            // work on Graphics
            using (Graphics g = this.CreateGraphics())
            {
                AutoSizeRows(g, row1, col1, row2, col2, extra, flags);
            }
        }

        public virtual void AutoSizeRows()
        {
            AutoSizeRows(0, 0, Rows.Count - 1, Cols.Count - 1, 0, AutoSizeFlags.IgnoreHidden);
        }

        public virtual void AutoSizeRow(int row)
        {
            AutoSizeRows(row, 0, row, Cols.Count - 1, 0, AutoSizeFlags.IgnoreHidden);
        }

        // auto-size and auto-size helpers

        internal virtual void AutoSizeCols(Graphics g, int row1, int col1, int row2, int col2, int extra, AutoSizeFlags flags)
        {
            if (row2 > Rows.Count - 1) row2 = Rows.Count - 1;
            if (col2 > Cols.Count - 1) col2 = Cols.Count - 1;

            // check style?
            bool bIgnoreHidden = (flags & AutoSizeFlags.IgnoreHidden) != 0;
            bool bSameSize = (flags & AutoSizeFlags.SameSize) != 0;

            // mx is the widest cell seen; it resets per column unless SameSize applies one width
            // to all.
            int mx = -1;                // calc maximum as we go along
            for (int c = col1; c <= col2; c++)
            {
                // determine size of this column
                if (!bIgnoreHidden || Cols[c].WidthDisplay != 0)
                {
                    // measure tree indent if any
                    int wTree = _grid._tree.TreeWidth(c);

                    for (int r = row1; r <= row2; r++)
                    {
                        // determine size of this cell
                        if (!bIgnoreHidden || Rows[r].HeightDisplay != 0)
                        {
                            Image img;
                            CheckEnum chk;
                            string str = GetDataDisplay(r, c, out img, out chk);

                            // for v1.x - 20031204
                            // calc only non-empty cells (performance)
                            if (img != null || str.Length != 0)
                            {
                                Style s = GetStyleDisplay(r, c);
                                int cellWidth = s.GetWidth(g, str, img) + wTree;
                                if (cellWidth > mx) mx = cellWidth;
                            }
                        }
                    }
                    if (!bSameSize && mx > -1)
                    {
                        Cols[c].Width = mx + extra;
                        mx = -1;
                    }
                }
            }

            if (bSameSize && mx > -1)
            {
                for (int c = col1; c <= col2; c++)
                    Cols[c].Width = mx + extra;
            }
        }

        internal virtual void AutoSizeRows(Graphics g, int row1, int col1, int row2, int col2, int extra, AutoSizeFlags flags)
        {
            if (row2 > Rows.Count - 1) row2 = Rows.Count - 1;
            if (col2 > Cols.Count - 1) col2 = Cols.Count - 1;

            // check style?
            bool bIgnoreHidden = (flags & AutoSizeFlags.IgnoreHidden) != 0;
            bool bSameSize = (flags & AutoSizeFlags.SameSize) != 0;

            int mx = -1;                    // calc maximum as we go along
            for (int r = row1; r <= row2; r++)
            {
                for (int c = col1; c <= col2; c++)
                {
                    // determine size of this row
                    if (!bIgnoreHidden || Cols[c].WidthDisplay != 0)
                    {
                        // determine size of this cell
                        Image img;
                        CheckEnum chk;
                        string str = GetDataDisplay(r, c, out img, out chk);

                        // for v1.x - 20031204
                        // calc only non-empty cells (performance)
                        if (img != null || (str != null && str.Length != 0))
                        {
                            Style s = GetStyleDisplay(r, c);
                            int cy = s.GetHeight(g, Cols[c].WidthDisplay, str, img);
                            if (cy > mx) mx = cy;
                        }
                    }
                }
                if (!bSameSize && mx > -1)
                {
                    int cy = mx + extra;
                    // A result at or below the default height becomes -1, which leaves the row at
                    // its default size.
                    if (cy <= Rows.DefaultSize) cy = -1; // don't shrink below normal size
                    Rows[r].Height = cy;
                    mx = -1;
                }
            }

            if (bSameSize && mx > -1)
            {
                int cy = mx + extra;
                if (cy <= Rows.DefaultSize) cy = -1; // don't shrink below normal size
                for (int r = row1; r <= row2; r++)
                {
                    Rows[r].Height = cy;
                }
            }
        }

        // ** end of internals

        #endregion

        //--------------------------------------------------------------------------------
        #region ** internal event handling methods

        protected override void OnGotFocus(EventArgs e)
        {
            if (HighLight == HighLightEnum.WithFocus)
            {
                Invalidate();
            }
            else
            {
                Invalidate(SelHandler.GetCursor());
            }
            base.OnGotFocus(e);
        }
        protected override void OnLostFocus(EventArgs e)
        {
            _mouseHandler.ResetMouse();

            // Losing focus to the grid's own editor keeps the current painting and binding state.
            if (Editor != null && Editor.Focused)
            {
                return;
            }
            if (HighLight == HighLightEnum.WithFocus)
            {
                Invalidate();
            }
            else
            {
                Invalidate(SelHandler.GetCursor());
            }
            if (_grid.IsDataBound())
            {
                _grid._dataSource.OnLostFocus();
            }
            base.OnLostFocus(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            _control = e.Control;
            _shift = e.Shift;
            base.OnKeyUp(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            _control = e.Control;
            _shift = e.Shift;
            base.OnKeyDown(e);
            if (e.Handled)
            {
                return;
            }
            _mouseHandler.CancelDragResize();
            if (_kbdHandler.OnKeyDown(e))
            {
                Update();
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.Handled)
            {
                return;
            }
            _kbdHandler.OnKeyPress(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            bool cancel = false;
            if (BeforeMouseDown != null)
            {
                BeforeMouseDownEventArgs ea = new BeforeMouseDownEventArgs(e);
                BeforeMouseDown(this, ea);
                cancel = ea.Cancel;
            }
            // A cancelled BeforeMouseDown or an edit that cannot be committed ends the click and
            // releases mouse capture.
            if (cancel || !FinishEditing())
            {
                Capture = false;
                return;
            }

            if ((e.Button & MouseButtons.Left) != 0)
            {
                if (!Focused) Focus();
                // Double clicks are detected by timing here: a second down within DoubleClickTime
                // counts as a double click, and the stored time is then reset so a third click
                // starts a new pair.
                if ((DateTime.Now - _lastClick).TotalMilliseconds < C1.Util.SystemInformation.DoubleClickTime)
                {
                    _mouseHandler.HandleDown(e);
                    _mouseHandler.HandleDoubleClick();
                    _lastClick = DateTime.MinValue;
                }
                else
                {
                    _mouseHandler.HandleDown(e);
                    _lastClick = DateTime.Now;
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            _mouseHandler.HandleMove(e);
            if (_cellLabel != null)
            {
                UpdateCellLabel(e.X, e.Y);
            }
            base.OnMouseMove(e);
        }

        // shows the text of the cell under the mouse when it is wider than the cell
        void UpdateCellLabel(int x, int y)
        {
            string text = null;
            Point cell = GetCellAt(x, y, true);
            if (cell.X >= 0 && cell.Y >= 0)
            {
                text = GetDataDisplay(cell.Y, cell.X);
                Font font = GetCellStyleDisplay(cell.Y, cell.X).Font ?? Font;
                if (TextRenderer.MeasureText(text, font).Width <= GetCellRect(cell.Y, cell.X, false).Width)
                {
                    text = null;
                }
            }
            if (_cellLabel.GetToolTip(this) != (text ?? string.Empty))
            {
                _cellLabel.SetToolTip(this, text);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _mouseHandler.HandleUp();
            base.OnMouseUp(e);
        }

        protected override void OnScroll(ScrollBars sb)
        {
            // update the _viewRange (could be deferred
            CellRange oldRange = _viewRange;
            UpdateViewRange();
            CellRange newRange = _viewRange;

            // get the grid client rect
            Rectangle rcClient = ClientRectangle;

            // redraw horizontal scrolling elements
            if (sb == ScrollBars.Horizontal)
            {
                // Only the scrollable part, plus one pixel, is repainted; fixed rows or columns
                // did not move.
                int left = ScrollRectangle.Left - 1;
                rcClient.X += left;
                rcClient.Width -= left;
            }

            // redraw vertical scrolling elements
            else if (sb == ScrollBars.Vertical)
            {
                int top = ScrollRectangle.Top - 1;
                rcClient.Y += top;
                rcClient.Height -= top;
            }

            // execute the scroll if deferred
            this.Invalidate(rcClient);

            // notify listeners that we have scrolled
            if (_cancelScroll)
            {
                return;
            }
            if (BeforeScroll == null && AfterScroll == null)
            {
                return;
            }

            RangeEventArgs eArgs = new RangeEventArgs(oldRange, newRange);
            if (BeforeScroll != null)
            {
                BeforeScroll(this, eArgs);
            }
            // A cancelled scroll restores the old top row and left column; _cancelScroll stops
            // that restore from raising events again.
            if (eArgs.Cancel)
            {
                _cancelScroll = true;
                this.TopRow = oldRange.r1;
                this.LeftCol = oldRange.c1;
                _cancelScroll = false;
                return;
            }
            if (AfterScroll != null)
            {
                AfterScroll(this, eArgs);
            }
        }

        // show tips when scrolling
        protected override void OnScrollTip(int newValue)
        {
            if (BeforeScrollTip == null)
            {
                return;
            }
            if (Rows.Count <= Rows.Fixed)
            { // 1.2.6 handles zero rows
                return;
            }
            int fyRow = Rows.Fixed + Rows.Frozen;
            if (fyRow >= Rows.Count)
            { // all rows are frozen
                return;
            }
            // The tip row is found from the middle of the first scrollable row shifted by the new
            // scroll value, then moved past hidden rows.
            int ptRow = (Rows[fyRow].Top + Rows[fyRow].Bottom) / 2 + newValue;
            fyRow = Rows.GetItemAt(ptRow);
            while (fyRow < Rows.Count - 1 && Rows[fyRow].HeightDisplay == 0)
            {
                fyRow++;
            }
            BeforeScrollTip(this, new RowColEventArgs(fyRow, LeftCol));
        }

        // defer scrolling
        protected override Rectangle GetScrollRectangle()
        {
            return ScrollRectangle;
        }

        // ** property overrides that emulate Control styles

        public override Font Font
        {
            get
            {
                // before grid created (parent _grid.OnGridChanged interface)
                if (_grid != null)
                {
                    return Styles.Normal.Font;
                }
                return base.Font;
            }
            set
            {
                if (base.Font != value)
                {
                    base.Font = value;
                    OnFontChanged();
                }
            }
        }

        private void OnFontChanged()
        {
            if (_grid != null)
            {
                CellStyle cs = Styles.Normal;
                cs.Font = base.Font;

                // set row size based on font
                Graphics g = CreateGraphics();
                // Row height comes from measured text height plus margins and 3 pixels; e.g.
                // 13-pixel text and 2+2 margins give 20, and columns default to five times that,
                // 100.
                int hText = (int)g.MeasureString("Hj", cs.Font).Height;
                g.Dispose();

                int hMargins = cs.Margins.Top + cs.Margins.Bottom;
                Rows.DefaultSize = hText + hMargins + 3;
                Cols.DefaultSize = 5 * Rows.DefaultSize;

                // let grid grow first if necessary
                SetScrollSize();
            }
        }

        public override Color BackColor
        {
            get
            {
                // before grid created (grid.OnGridChanged requires Color)
                if (_grid != null)
                {
                    return Styles.Normal.BackColor;
                }
                return base.BackColor;
            }
            set
            {
                if (base.BackColor != value)
                {
                    base.BackColor = value;
                }
                // Only pushed into the styles when they differ, so the setter called from the
                // constructor with the style's own colour does nothing.
                if (_grid != null && base.BackColor != Styles.Normal.BackColor)
                {
                    Styles.Normal.BackColor = value;
                    Styles.Alternate.BackColor = value;
                    Invalidate();
                }
            }
        }

        public override Color ForeColor
        {
            get
            {
                // before grid created (grid.OnGridChanged requires Color)
                if (_grid != null)
                {
                    return Styles.Normal.ForeColor;
                }
                return base.ForeColor;
            }
            set
            {
                if (base.ForeColor != value)
                {
                    base.ForeColor = value;
                }
                if (_grid != null && base.ForeColor != Styles.Normal.ForeColor)
                {
                    Styles.Normal.ForeColor = value;
                    Styles.Alternate.ForeColor = value;
                    Invalidate();
                }
            }
        }
        #endregion
    }
}
