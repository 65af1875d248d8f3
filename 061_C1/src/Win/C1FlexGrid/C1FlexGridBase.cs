/*
 * Declares the abstract grid control built on ScrollableControl and the public surface it offers:
 * cell indexers, data binding, subtotals, row insertion and removal, file save and load,
 * autosizing, selection, sorting and a large set of events. Most method bodies are empty. Every
 * property getter returns null or 0, and every setter and event accessor discards what it
 * receives, so no grid state is kept between calls. Several Windows Forms overrides forward to the
 * base class, and the integer Select overloads fill in defaults before calling the five-argument
 * form. Attributes decide how each member appears in the property grid and whether the designer
 * writes it to code.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Text;
using C1.Util.Licensing;
using C1.Win.C1FlexGrid.Util.BaseControls;
using Microsoft.CompactFramework.Design;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// C1FlexGridBase implements a flat grid control capable of rendering a
	/// flat view of any data source.
	/// </summary>
	[DesktopCompatible(true)]
	public abstract class C1FlexGridBase : C1.Win.C1FlexGrid.Util.BaseControls.ScrollableControl
	{
		#region ** constructor & initialization
		/// <summary>
		/// Runs the ScrollableControl and Control constructors and sets up no grid state of its
		/// own.
		/// </summary>
		public C1FlexGridBase ()
		{
		}

		#endregion

		#region ** licensing
		/// <summary>
		/// Browsable(false) keeps this off the property grid. Content tells the designer to
		/// serialize the members of the returned object rather than the reference, but the getter
		/// returns null, so there is nothing to write.
		/// </summary>
		[Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public C1.Util.Licensing.ProviderInfo LicensingInformation
		{
			get
			{
				return null;
			}
		}
		#endregion
		
		#region ** owner-drawn support
		/// <summary>
		/// Set-only and hidden from both the property grid and designer serialization; the assigned
		/// string is discarded.
		/// </summary>
		[Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string SupportInfo
		{
			set 
			{
			}
		}
		#endregion

		/// <summary>
		/// Set-only indexer: grid[r, c] = value compiles but reading grid[r, c] does not, because
		/// no get accessor exists. Neither index is checked and the value is discarded.
		/// </summary>
		public object this [int row, int col]
		{
			set 
			{

			}
		}
 
		/// <summary>
		/// Same as the integer indexer but names the column with a string; the name is not looked
		/// up and the value is discarded.
		/// </summary>
		public object this [int row, string col]
		{
			set 
			{
			}
		}

		#region ** data binding

		/// <summary>
		/// Takes the source and member together. Neither argument is stored, and the DataSource and
		/// DataMember setters keep nothing either, so binding by either path leaves the grid as it
		/// was.
		/// </summary>
		public void SetDataBinding(object dataSource, string dataMemeber)
		{
		}

		#endregion

		#region ** subtotals
		/// <summary>
		/// The four Subtotal overloads run from this fullest form, with flags and caption, down to
		/// the aggregate alone. None calls another, so changing one body leaves the other three as
		/// they are.
		/// </summary>
		public void Subtotal(AggregateEnum aggregate, 
			int group0, int group1, int column, int flags, string caption)
		{

		}
		public void Subtotal(AggregateEnum aggregate, 
			int group0, int group1, int column, string caption)
		{

		}
		public void Subtotal(AggregateEnum aggregate, 
			int group0, int group1, int column)
		{

		}
		public void Subtotal(AggregateEnum aggregate)
		{

		}
		#endregion

		#region ** Additem/Remove item support
		/// <summary>
		/// The four AddItem and two RemoveItem overloads do not call each other, and none inserts
		/// or removes a row; Rows still returns null afterwards.
		/// </summary>
		public void AddItem(string item)
		{

		}
		public void AddItem(string item, int index)
		{

		}
		public void AddItem(object[] items)
		{

		}
		public void AddItem(object[] items, int index, int scrollInto)
		{

		}
		public void RemoveItem()
		{

		}
		public void RemoveItem(int row)
		{

		}
		#endregion

		#region ** save/load grid

		/// <summary>
		/// SaveGrid and LoadGrid each drop trailing arguments, from the Encoding form down to file
		/// name and format. The shorter forms do not forward to the longer ones, and no file is
		/// opened, read or written.
		/// </summary>
		public void SaveGrid(string fileName, 
			FileFormatEnum format, bool all, Encoding encoding)
		{
		}
		public void SaveGrid(string fileName, FileFormatEnum format, bool all)
		{
		}
		public void SaveGrid(string fileName, FileFormatEnum format)
		{
		}
		public void LoadGrid(string fileName, 
			FileFormatEnum format, bool all, Encoding encoding)
		{
		}
		public void LoadGrid(string fileName, FileFormatEnum format, bool all)
		{
		}
		public void LoadGrid(string fileName, FileFormatEnum format)
		{
		}

		#endregion

		#region ** layout management

		protected void InitView()
		{

		}

		/// <summary>
		/// SetScrollSize and UpdateViewRange are virtual so derived grids can replace them, while
		/// InitView above is not; none of the three calls the others.
		/// </summary>
		protected virtual void SetScrollSize()
		{

		}

		protected virtual void UpdateViewRange()
		{

		}	

		protected override void OnParentChanged(EventArgs e)
		{
			// ScrollableControl does not override OnParentChanged, so this reaches
			// Control.OnParentChanged, which raises ParentChanged.
			base.OnParentChanged (e);
		}

		#endregion 

		#region ** drawing

		protected override void OnPaint(PaintEventArgs pe)
		{
			// base.OnPaint runs ScrollableControl.OnPaint, which calls DrawBorders before
			// Control.OnPaint raises Paint. DrawGrid and DrawRow are not called on this path.
			base.OnPaint (pe);
		}

		protected override void OnResize(EventArgs e)
		{
			// base.OnResize reaches ScrollableControl.OnResize, whose body is empty and does not
			// call Control.OnResize, so the Resize event is not raised from here.
			base.OnResize (e);
		}

		/// <summary>
		/// Empty and without a base call, so Control.OnPaintBackground never fills the client area
		/// with BackColor before OnPaint runs.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pe)
		{

		}

		/// <summary>
		/// Virtual drawing hooks that take the same PaintEventArgs as OnPaint, with DrawRow adding
		/// a row index; nothing in this class calls them.
		/// </summary>
		protected virtual void DrawGrid(PaintEventArgs pe)
		{
		}

		protected virtual void DrawRow(PaintEventArgs pe, int row)
		{
		}

		#endregion

		#region ** miscellaneous
		/// <summary>
		/// SetCellCheck is virtual while SetCellStyle and SetCellImage are not, so only the check
		/// setter can be replaced in a derived grid. None of the three records anything against the
		/// cell.
		/// </summary>
		public virtual void SetCellCheck ( int Row, int Col, CheckEnum check )
		{

		}

		public void SetCellStyle(int row, int col, CellStyle style)
		{
		}

		public void SetCellImage(int row, int col, Image image)
		{
		}
		#endregion

		#region ** autosizing
		/// <summary>
		/// The seven autosizing methods are virtual and do not call one another. Overriding this
		/// full AutoSizeCols form alone leaves the shorter forms, AutoSizeCol and the AutoSizeRows
		/// family with their own empty bodies.
		/// </summary>
		public virtual void AutoSizeCols(int col0, int col1, int row0, int row1, int saVextra,
			AutoSizeFlags flags)
		{

		}
		public virtual void AutoSizeCols()
		{

		}
		public virtual void AutoSizeCols(int col0, int col1, int saVextra)
		{

		}
		public virtual void AutoSizeCols(int col)
		{

		}
		public virtual void AutoSizeCol(int col)
		{

		}
		public virtual void AutoSizeCol(int col, int saVextra)
		{

		}
		public virtual void AutoSizeRows(int row0, int row1, int col0, int col1, 
			int saHextra, AutoSizeFlags flags)
		{

		}
		public virtual void AutoSizeRows()
		{

		}
		public virtual void AutoSizeRow(int row)
		{

		}
		#endregion

		#region ** event handlers
		protected override void OnGotFocus(EventArgs e)
		{
			// ScrollableControl does not override the focus handlers, so forwarding to base lets
			// Control raise GotFocus here and LostFocus below.
			base.OnGotFocus (e);
		}
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus (e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			// The key overrides reach Control directly, so KeyUp, KeyDown and KeyPress are raised
			// as usual.
			base.OnKeyUp (e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress (e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// base.OnMouseDown goes to ScrollableControl.OnMouseDown, whose body is empty and does
			// not call Control.OnMouseDown, so MouseDown is not raised. OnMouseMove below takes
			// the same path and MouseMove is not raised either.
			base.OnMouseDown (e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
		}

		#endregion

		#region ** selection
		/// <summary>
		/// The two CellRange overloads and the five-integer form have empty bodies, and the
		/// CellRange forms do not forward to the integer forms.
		/// </summary>
		public void Select(CellRange range, bool Show)
		{

		}
		public void Select(CellRange range)
		{

		}
		/// <summary>
		/// The three shorter integer overloads funnel into this one, so code placed here applies to
		/// all four. The argument order matches the Row, Col, RowSel and ColSel properties.
		/// </summary>
		public void Select(int row, int col, int rowSel, int colSel, bool Show)
		{

		}

		public void Select ( int row, int col, int rowSel, int colSel )
		{
			// Defaults show to true: Select(2, 3, 5, 4) becomes Select(2, 3, 5, 4, true).
			Select(row, col, rowSel, colSel, true);
		}
		public void Select(int row, int col, bool show)
		{
			// Single-cell form: the cell is passed as both corners, so Select(4, 1, false) becomes
			// Select(4, 1, 4, 1, false).
			Select(row, col, row, col, show);
		}
		public void Select(int row, int col)
		{
			// Single cell with show defaulting to true: Select(4, 1) becomes Select(4, 1, 4, 1,
			// true).
			Select(row, col, row, col, true);
		}
		#endregion

		#region ** sorting

		/// <summary>
		/// The five Sort overloads are virtual and do not call one another, and ShowSortAt is not
		/// virtual. None of them reorders rows, raises BeforeSort or AfterSort, or calls the
		/// IComparer it is given.
		/// </summary>
		public virtual void Sort (SortFlags order, int col) 
		{
		}

		public virtual void Sort (SortFlags order, int col0, int col1) 
		{
		}

		public virtual void Sort(SortFlags order, CellRange sortColumns) 
		{
		}
		public virtual void Sort(int row0, int row1, IComparer comp)
		{
		}
		public virtual void Sort (IComparer comp) 
		{
		}
		public void ShowSortAt(SortFlags order, int col) 
		{
		}
		#endregion

		#region ** miscellaneous

		/// <summary>
		/// Virtual, so a derived grid can supply its own scrolling to a cell.
		/// </summary>
		public virtual void ShowCell(int row, int col)
		{
		}

		/// <summary>
		/// These Invalidate overloads add cell-based forms beside Control.Invalidate. The cell and
		/// four-corner forms are non-virtual and do not forward to the virtual CellRange form, so
		/// overriding that form leaves them untouched, and none marks any area for repaint.
		/// </summary>
		public void Invalidate(int row, int col)
		{

		}

		public void Invalidate(int row, int col, int rowSel, int colSel )
		{
		}

		public virtual void Invalidate(CellRange range)
		{
		}

		/// <summary>
		/// The five Clear overloads shrink from an explicit CellRange to no arguments. They do not
		/// forward to each other, and none clears any cell.
		/// </summary>
		public void Clear(ClearFlags flags, CellRange range)
		{
		}
		public void Clear(ClearFlags flags, int row, int col, int rowSel, int colSel)
		{
		}
		public void Clear(ClearFlags flags, int row, int col)
		{
		}
		public void Clear(ClearFlags flags)
		{
		}
		public void Clear()
		{
		}
		#endregion

		#region ** notifications

		/// <summary>
		/// MouseRow and MouseCol return 0 wherever the pointer is. Being virtual, derived grids can
		/// override them.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Gets the row under the cursor.")]
		public virtual int MouseRow
		{
			get
			{ return 0 ; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Gets the column under the cursor.")]
		public virtual int MouseCol
		{
			get
			{ return 0; }
		}

		// redraw
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Behavior")]
		[Browsable(false)]
		[Description("Gets or sets whether the control should display its contents.")]
		public bool Redraw
		{
			// Set-only: Redraw = false compiles but reading Redraw does not. The flag is not kept,
			// so painting goes on as before.
			set 
			{
			}		
		}


		/// <summary>
		/// The description ties this mode to OwnerDrawCell, but that event's add accessor keeps no
		/// handler, so no handler is called whatever mode is set.
		/// </summary>
		[Category("Behavior")] 
		[Description("Specifies whether the control should fire the OwnerDrawCell event.")]
		public DrawModeEnum DrawMode
		{
			set
			{
			}
		}

		#endregion


		#region ** Accessibility
		/// <summary>
		/// ClipSeparators and Clip are set-only strings hidden from the designer. Neither parses
		/// the assigned text nor changes any cell.
		/// </summary>
		[Browsable(false)]
		[Description("Gets or sets the characters to be used as separators in Clip strings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ClipSeparators
		{
			set
			{
			}
		}
		[Browsable(false)]
		[Description("Gets or sets the contents of the selected range.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Clip
		{
			set
			{
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Returns a reference to the cell editor control that is currently active.")]
		public Control Editor
		{
			// Returns null in every state, so callers must check for null before using the editor
			// control.
			get
			{
				return null ;
			}
		}
		/// <summary>
		/// ComboList and EditMask are set-only and store nothing, and OnSetupEditor does not read
		/// them.
		/// </summary>
		[Browsable(false)]
		[Description("Gets or sets the list of items to be used by the drop-down editor.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ComboList
		{
			set
			{
			}
		}
		[Browsable(false)]
		[Description("Gets or sets the mask to be used by the editor.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string EditMask
		{
			set
			{
			}
		}

		// Tree
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Layout")]
		[Description("Controls the appearance of the grid tree (outline column).")]
		public GridTree Tree
		{
			// Content serialization with a getter that returns null leaves the designer nothing to
			// write, though Browsable(true) still lists Tree under Layout.
			get
			{
				return null ;
			}
		}
		// data binding
		[Description("The member of the data source that is bound to the grid.")]	
		[DefaultValue("")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public string DataMember
		{
			// EditorBrowsable(Never) hides this from IntelliSense in other assemblies, and
			// Browsable(false) hides it from the property grid. DefaultValue("") makes an empty
			// member name the value the designer skips writing.
			set
			{
			}
		}

		/// <summary>
		/// RefreshProperties.Repaint makes the property grid redraw after a change, and the Editor
		/// attribute names the data source picker from System.Design as its UITypeEditor. The
		/// assigned source is not stored.
		/// </summary>
		[DefaultValue(null)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Category("Data")]
		[Editor("System.Windows.Forms.Design.DataSourceListEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
		[Description("The data source that is bound to the grid.")]
		public object DataSource
		{
			set
			{
			}
		}



		// autoresize columns when filling the grid
		[DefaultValue(true)]
		[Description("Gets or sets whether column widths are automatically adjusted when data is loaded.")]
		[Category("Data")]
		public bool AutoResize
		{
			// DefaultValue(true) only tells the designer when to skip writing the property. It
			// does not set a starting value, and the setter keeps nothing.
			set
			{
			}
		}

		[Category("Behavior")]
		[Description("Gets or sets whether subtotals (node rows) appear above or below the data.")]
		public SubtotalPositionEnum SubtotalPosition
		{
			// Set-only, and the Subtotal overloads do not read it, so the assigned position has no
			// effect on where node rows go.
			set
			{
			}
		}


		/// <summary>
		/// Only the set accessor is overridden, so reading Font still goes through Control.Font.
		/// Because this setter does not call base, the value read back is unchanged by an
		/// assignment, and BackColor and ForeColor below work the same way.
		/// </summary>
		public override Font Font
		{
			set
			{
			}
		}

		public override Color BackColor
		{
			set
			{
			}
		}

		public override Color ForeColor
		{
			set
			{
			}
		}
		#endregion

		#region ** Front-End properties

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string Text
		{
			// Overrides only the setter and hides Text from the property grid and serialization.
			// Reading Text returns Control.Text, which an assignment here leaves as it was.
			set
			{
			}
		}

		/// <summary>
		/// The Allow and display properties in this region are set-only and keep no value. The
		/// DefaultValue attributes on AllowEditing and ShowSort (true) and on ShowCursor and
		/// ExtendLastCol (false) only guide designer serialization.
		/// </summary>
		[Category("Behavior")] 
		[Browsable(true)]
		[Description("Allow the user to resize rows and/or columns with the mouse.")]
		public AllowResizingEnum AllowResizing
		{
			set
			{
			}
		}

		[Category("Behavior")] 
		[Browsable(true)]
		[Description("Allow the user to freeze rows and/or columns with the mouse.")]
		public AllowFreezingEnum AllowFreezing
		{
			set
			{
			}
		}
		
		[Category("Behavior")] 
		[Browsable(true)]
		[Description("Allow the user to drag rows and/or columns.")]
		public AllowDraggingEnum AllowDragging
		{
			set
			{
			}
		}
		[Category("Appearance")] 
		[Browsable(true)]
		[Description("Gets or sets when to highlight selected cells.")]
		public HighLightEnum HighLight
		{
			set
			{
			}
		}
		[Category("Appearance")] 
		[Browsable(true)]
		[Description("Gets or sets the type of focus rectangle to display.")]
		public FocusRectEnum FocusRect
		{
			set
			{
			}
		}
		[Category("Behavior")] 
		[Browsable(true)]
		[Description("Allow the user to edit grid contents.")]
		[DefaultValue(true)]
		public bool AllowEditing
		{
			set
			{
			}
		}
		[Category("Appearance")] 
		[Browsable(true)]
		[Description("Draw combo buttons on cells without the cursor.")]
		public ShowButtonsEnum ShowButtons
		{
			set
			{
			}
		}
		[Category("Appearance")] 
		[Browsable(true)]
		[DefaultValue(false)]
		[Description("Show DB-style cursor on fixed column.")]
		public bool ShowCursor
		{
			set
			{
			}
		}

		[Category("Appearance")] 
		[Browsable(true)]
		[Description("Show sorting glyph (triangle) on the headers of sorted columns.")]
		[DefaultValue(true)]
		public bool ShowSort
		{
			set
			{
			}
		}
		[Category("Behavior")] 
		[Browsable(true)]
		[Description("Allow the user to sort columns by clicking on the header cell.")]
		public AllowSortingEnum AllowSorting
		{
			set
			{
			}
		}
		
		[Category("Layout")] 
		[Browsable(true)]
		[Description("Determines whether the last column should be extended to fill the control.")]
		[DefaultValue(false)]
		public bool ExtendLastCol
		{
			set
			{
			}
		}

		[Category("Layout")] 
		[Description("Row collection.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
		[Browsable(true)]
		public RowCollection Rows
		{
			// ExpandableObjectConverter lets the property grid expand the collection, and Content
			// serialization writes its members, but the getter returns null, so code reading Rows
			// must guard against null.
			get
			{
				return null;
			}
		}
		[Category("Layout")] 
		[Description("Column collection.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
		[Browsable(true)]
		public ColumnCollection Cols
		{
			// Same attributes and null result as Rows, applied to the column collection.
			get
			{
				return null;
			}
		}
		/// <summary>
		/// Row, Col, RowSel and ColSel are set-only. Assignments are not passed to Select, so they
		/// neither move the cursor nor raise selection events.
		/// </summary>
		[Browsable(false)]
		[Description("Gets or sets the row that contains the cursor.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Row
		{
			set
			{
			}
		}
		[Browsable(false)]
		[Description("Gets or sets the column that contains the cursor.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Col
		{
			set
			{
			}
		}
		[Browsable(false)]
		[Description("Gets or sets the last row in the current selection.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int RowSel
		{
			set
			{
			}
		}
		[Browsable(false)]
		[Description("Gets or sets the last column in the current selection.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ColSel
		{
			set
			{
			}
		}

		/// <summary>
		/// LeftCol and TopRow can be assigned but not read. RightCol and BottomRow below can be
		/// read but not assigned, and they return 0.
		/// </summary>
		[Browsable(false)]
		[Description("Gets or sets the first visible column in the scrollable area.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int LeftCol
		{
			set
			{
			}
		}

		[Browsable(false)]
		[Description("Gets or sets the first visible row in the scrollable area.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int TopRow
		{
			set
			{
			}
		}

		[Browsable(false)]
		[Description("Gets the last visible column in the scrollable area.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int RightCol
		{
			get
			{
				return 0;
			}
		}
		[Browsable(false)]
		[Description("Gets the last visible row in the scrollable area.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int BottomRow
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Set-only, and the Select overloads do not consult it.
		/// </summary>
		[Category("Behavior")] 
		[Browsable(true)]
		[Description("Gets or sets the grid selection mode.")]
		public SelectionModeEnum SelectionMode
		{
			set
			{
			}
		}


		/// <summary>
		/// Returns the selected range (Row, Col, RowSel, ColSel) in normalized form.
		/// </summary>
		[Browsable(false)]
		[Description("Returns the selected range (Row, Col, RowSel, ColSel) in normalized form.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual CellRange Selection
		{
			// Virtual and returning null, so dereferencing the result throws
			// NullReferenceException unless a derived grid overrides it.
			get
			{ return null;}
		}

		/// <summary>
		/// Returns the anchor point of the selected range (Row, Col).
		/// </summary>
		[Browsable(false)]
		[Description("Returns the anchor point of the selected range (Row, Col).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual CellRange CursorCell
		{
			// Like Selection, this returns null unless overridden.
			get
			{ return null;}
		}

		/// <summary>
		/// Browsable but hidden from serialization, while StyleInfo below is hidden from the
		/// property grid but marked Visible for serialization.
		/// </summary>
		[Category("Appearance")]
		[Description("Style collection.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
		[Browsable(true)]
		public CellStyleCollection Styles
		{
			get
			{ return null;}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string StyleInfo
        {
            set
            {
            }
        }

		/// <summary>
		/// Set-only; no key handler reads it, so typing performs no search.
		/// </summary>
		[Category("Behavior")] 
		[Browsable(true)]
		[Description("Gets or sets whether the grid will automatically search for items as the user types.")]
		public AutoSearchEnum AutoSearch
		{
			set
			{
			}
		}

		/// <summary>
		/// DefaultValue(1.0) is a double literal, matching the property type the designer compares
		/// it against.
		/// </summary>
		[Category("Behavior")] 
		[Browsable(true)]
		[Description("Gets or sets the delay (in seconds) before the AutoSearch buffer is cleared.")]
		[DefaultValue(1.0)]
		public double AutoSearchDelay
		{
			set
			{
			}
		}

		/// <summary>
		/// KeyActionEnter and KeyActionTab are set-only, and OnKeyDown only forwards to base
		/// without reading them.
		/// </summary>
		[Category("Behavior")] 
		[Browsable(true)]
		[Description("Gets or sets the action to be performed when the Enter key is pressed.")]
		public KeyActionEnum KeyActionEnter
		{
			set
			{
			}
		}

		[Category("Behavior")] 
		[Browsable(true)]
		[Description("Gets or sets the action to be performed when the Tab key is pressed.")]
		public KeyActionEnum KeyActionTab
		{
			set
			{
			}
		}

		/// <summary>
		/// Virtual and set-only, so a derived grid can intercept the assigned image; the base
		/// setter keeps nothing.
		/// </summary>
		[Category("Appearance")]
		[Browsable(true)]
		[Description("Gets or sets the image to be used in cell buttons.")]
		public virtual Image CellButtonImage
		{
			set
			{
			}
		}
		#endregion

		#region ** events
		/// <summary>
		/// Every event in this region uses explicit add and remove accessors with empty bodies.
		/// Subscribed handlers are dropped, the event name cannot be invoked inside the class, and
		/// removing a handler has no effect.
		/// </summary>
		public event GridChangedEventHandler GridChanged
		{
			add
			{
			}
			remove
			{
			}
		}

		public event BeforeMouseDownEventHandler BeforeMouseDown
		{
			add
			{
			}	
			remove
			{
			}
		}

		/// <summary>
		/// The protected internal On methods are virtual hooks callable within the assembly and
		/// from derived grids. None raises its matching event, since those events keep no handlers.
		/// </summary>
		protected internal virtual void OnBeforeDragRowCol(DragRowColEventArgs e)
		{
		}

		protected internal virtual void OnAfterDragRowCol(DragRowColEventArgs e)
		{
		}

		public event DragRowColEventHandler BeforeDragRow
		{
			add
			{
			}	
			remove
			{
			}
		}

		public event DragRowColEventHandler AfterDragRow
		{
			add
			{
			}	
			remove
			{
			}
		}

		public event DragRowColEventHandler BeforeDragColumn
		{
			add
			{
			}	
			remove
			{
			}
		}

		public event DragRowColEventHandler AfterDragColumn
		{
			add
			{
			}	
			remove
			{
			}
		}

		public event SortColEventHandler BeforeSort
		{
			add
			{
			}	
			remove
			{
			}
		}
		public event SortColEventHandler AfterSort
		{
			add
			{
			}	
			remove
			{
			}
		}

		/// <summary>
		/// One hook serves both BeforeAutosizeRow and BeforeAutosizeColumn, both typed
		/// RowColEventHandler.
		/// </summary>
		protected internal virtual void OnBeforeAutosizeRowCol(RowColEventArgs e)
		{
		}

		public event RowColEventHandler BeforeAutosizeRow
		{
			add
			{
			}	
			remove
			{
			}
		}

		public event RowColEventHandler BeforeAutosizeColumn
		{
			add
			{
			}	
			remove
			{
			}
		}

		/// <summary>
		/// The resize hooks share one RowColEventArgs type for rows and columns, matching the four
		/// resize events below.
		/// </summary>
		protected internal virtual void OnBeforeResizeRowCol(RowColEventArgs e)
		{
		}

		protected internal virtual void OnAfterResizeRowCol(RowColEventArgs e)
		{
		}

		public event RowColEventHandler BeforeResizeRow
		{
			add
			{
			}	
			remove
			{
			}
		}
		public event RowColEventHandler AfterResizeRow
		{
			add
			{
			}	
			remove
			{
			}
		}
		public event RowColEventHandler BeforeResizeColumn
		{
			add
			{
			}	
			remove
			{
			}
		}
		public event RowColEventHandler AfterResizeColumn
		{
			add
			{
			}	
			remove
			{
			}
		}

		/// <summary>
		/// The freeze hooks pair with BeforeFreezeRow and Column and AfterFreezeRow and Column,
		/// again sharing RowColEventArgs.
		/// </summary>
		protected internal virtual void OnBeforeFreezeRowCol(RowColEventArgs e)
		{
		}

		protected internal virtual void OnAfterFreezeRowCol(RowColEventArgs e)
		{
		}

		public event RowColEventHandler BeforeFreezeRow
		{
			add
			{
			}	
			remove
			{
			}
		}

		public event RowColEventHandler AfterFreezeRow
		{
			add
			{
			}	
			remove
			{
			}
		}
		public event RowColEventHandler BeforeFreezeColumn
		{
			add
			{
			}	
			remove
			{
			}
		}
		public event RowColEventHandler AfterFreezeColumn
		{
			add
			{
			}	
			remove
			{
			}
		}

		public event RangeEventHandler BeforeScroll
		{
			add
			{
			}	
			remove
			{
			}
		}
		public event RangeEventHandler AfterScroll
		{
			add
			{
			}	
			remove
			{
			}
		}

		public event RowColEventHandler BeforeScrollTip
		{
			add
			{
			}	
			remove
			{
			}
		}

		public event RangeEventHandler BeforeRowColChange
		{
			add
			{
			}	
			remove
			{
			}
		}
		public event RangeEventHandler AfterRowColChange
		{
			add
			{
			}	
			remove
			{
			}
		}
		/// <summary>
		/// Parameterless, unlike the RangeEventHandler of BeforeSelChange; OnAfterSelChange below
		/// has the same shape.
		/// </summary>
		protected internal virtual void OnBeforeSelChange()
		{

		}
		public event RangeEventHandler BeforeSelChange
		{
			add
			{
			}	
			remove
			{
			}
		}
		protected internal virtual void OnAfterSelChange()
		{

		}
		public event RangeEventHandler AfterSelChange
		{
			add
			{
			}	
			remove
			{
			}
		}
		
		public event EventHandler RowColChange
		{
			add
			{
			}	
			remove
			{
			}
		}
		public event EventHandler SelChange
		{
			add
			{
			}	
			remove
			{
			}
		}

		public event EventHandler LeaveCell
		{
			add
			{
			}	
			remove
			{
			}
		}

		public event EventHandler EnterCell
		{
			add
			{
			}	
			remove
			{
			}
		}

		public event RowColEventHandler StartEdit
		{
			add
			{
			}	
			remove
			{
			}
		}

		public event RowColEventHandler BeforeEdit
		{
			add
			{
			}	
			remove
			{
			}
		}

		/// <summary>
		/// Takes the cell as two ints rather than event args, while AfterEdit is a
		/// RowColEventHandler; the same split holds for OnCellButtonClick, OnSetupEditor and
		/// OnCellChanged.
		/// </summary>
		protected internal virtual void OnAfterEdit(int row, int col)
		{
		}

		public event RowColEventHandler AfterEdit
		{
			add
			{
			}	
			remove
			{
			}
		}

		protected internal virtual void OnCellButtonClick(int row, int col)
		{
		}
		public event RowColEventHandler CellButtonClick
		{
			add
			{
			}	
			remove
			{
			}
		}

		protected internal virtual void OnSetupEditor(int row, int col)
		{

		}

		public event RowColEventHandler SetupEditor
		{
			add
			{
			}	
			remove
			{
			}
		}

		public event ValidateEditEventHandler ValidateEdit
		{
			add
			{
			}	
			remove
			{
			}
		}

		protected internal virtual void OnChangeEdit()
		{

		}

		public event EventHandler ChangeEdit
		{
			add
			{
			}	
			remove
			{
			}
		}

		public event KeyEditEventHandler KeyDownEdit
		{
			add
			{
			}	
			remove
			{
			}
		}
		public event KeyEditEventHandler KeyUpEdit
		{
			add
			{
			}	
			remove
			{
			}
		}

		public event KeyPressEditEventHandler KeyPressEdit
		{
			add
			{
			}	
			remove
			{
			}
		}

		protected internal virtual void OnCellChanged(int row, int col)
		{
		}
		public event RowColEventHandler CellChanged
		{
			add
			{
			}	
			remove
			{
			}
		}

		/// <summary>
		/// Takes ListChangedEventArgs, matching the ListChangedEventHandler type of
		/// AfterDataRefresh.
		/// </summary>
		protected internal virtual void OnDataRefresh(System.ComponentModel.ListChangedEventArgs e)
		{
		}

		public event System.ComponentModel.ListChangedEventHandler AfterDataRefresh
		{
			add
			{
			}	
			remove
			{
			}
		}

		protected internal virtual void OnBeforeCollapse(int row)
		{

		}

		public event RowColEventHandler BeforeCollapse
		{
			add
			{
			}	
			remove
			{
			}
		}

		protected internal virtual void OnAfterCollapse(int row)
		{

		}

		public event RowColEventHandler AfterCollapse
		{
			add
			{
			}	
			remove
			{
			}
		}


		/// <summary>
		/// Carries the failing exception and a show flag; it neither rethrows nor displays the
		/// exception.
		/// </summary>
		protected internal virtual void OnGridError(int row, int col, 
			Exception e, bool show)
		{
		}


		public event GridErrorEventHandler GridError
		{
			add
			{
			}	
			remove
			{
			}
		}

		public event OwnerDrawCellEventHandler OwnerDrawCell
		{
			add
			{
			}	
			remove
			{
			}
		}

		protected internal virtual void OnComboCloseUp(int row, int col)
		{
		}						

		public event RowColEventHandler ComboCloseUp
		{
			add
			{
			}	
			remove
			{
			}
		}

		protected internal virtual void OnComboDropDown(int row, int col)
		{
		}						

		public event RowColEventHandler ComboDropDown
		{
			add
			{
			}	
			remove
			{
			}
		}
		#endregion

		#region ** overrides
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// ScrollableControl does not override OnMouseUp, so this reaches Control.OnMouseUp and
			// raises MouseUp, unlike MouseDown and MouseMove.
			base.OnMouseUp (e);
		}
        /// <summary>
        /// Overrides the ScrollableControl scroll hooks without calling base, so any code placed in
        /// the base versions is skipped on this grid.
        /// </summary>
        protected override void OnScroll(System.Windows.Forms.ScrollBars scrollBars)
        {
      
        }

        protected override void OnScrollTip(int nTrack)
        {
      
        }
       /// <summary>
       /// Control.OnBindingContextChanged is not called, so the BindingContextChanged event is not
       /// raised.
       /// </summary>
       protected override void OnBindingContextChanged(EventArgs e)
        {

        }

		#endregion
	}
}
