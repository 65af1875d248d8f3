using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FennoRa.FlexGrid
{
    using C1.Util;

    public class CellFactory : ICellFactory
    {
		//---------------------------------------------------------------
		#region ** static fields

		// constants
		static Thickness _padding = new Thickness(4, 0, 4, 0);
        static Thickness _bdrError = new Thickness(4);
        static Thickness _bdrFixed = new Thickness(0, 0, 1, 1);
        static Thickness _bdrV	   = new Thickness(0, 0, 1, 0);
        static Thickness _bdrH	   = new Thickness(0, 0, 0, 1);
        static Thickness _bdrA	   = new Thickness(0, 0, 1, 1);
        static Thickness _bdrN     = Util.ThicknessEmpty;

		// common brushes
		static Brush _brBlack	    = new SolidColorBrush(Colors.Black);
		static Brush _brWhite		= new SolidColorBrush(Colors.White);
		static Brush _brError		= new SolidColorBrush(Color.FromArgb(0xff, 0xdc, 0x00, 0x0c));
		static Brush _brBlue		= new SolidColorBrush(Color.FromArgb(0xff, 0x64, 0x96, 0xc8));
        static Brush _brOpaque      = new SolidColorBrush(Color.FromArgb(0x80, 0x00, 0x00, 0x00));
        static Brush _brTransparent = new SolidColorBrush(Colors.Transparent);

		// error image
		static BitmapImage _imgError = null;

		// selection style used to customize cell appearance (see CustomizeSelectedStyle)
		static CellStyle _csSelected = new CellStyle();
		#endregion

		//---------------------------------------------------------------
		#region ** utilities: style, fonts, pooling

		/// <summary>
		/// Creates a cell of the given type and initializes it with values 
		/// from the given grid/row/column.
		/// </summary>
		/// <param name="grid">FlexGrid that will own the cell.</param>
		/// <param name="cellType">Type of cell to create.</param>
		/// <param name="rng">CellRange that contains the cell's row and column index.</param>
		/// <returns>A FrameworkElement that represents the cell.</returns>
		public virtual FrameworkElement CreateCell(C1FlexGrid grid, CellType cellType, CellRange rng)
        {
            // create basic border cell (including color & style)
            var bdr = CreateCellBorder(grid, cellType, rng);

            // if it's an out-of-range cell, return as is
            if (!rng.IsValid) return bdr;

            // append cell-specific content
            switch (cellType)
            {
                case CellType.Cell:         CreateCellContent(grid, bdr, rng); break;
                case CellType.ColumnHeader: CreateColumnHeaderContent(grid, bdr, rng); break;
                case CellType.ColumnFooter: CreateColumnFooterContent(grid, bdr, rng); break;
                case CellType.RowHeader:    CreateRowHeaderContent(grid, bdr, rng); break;
                case CellType.TopLeft:      CreateTopLeftContent(grid, bdr, rng); break;
                case CellType.BottomLeft:   CreateBottomLeftContent(grid, bdr, rng); break;
            }

            // customize cell appearance (cursor, selected, etc)
            CustomizeCellStyle(grid, cellType, rng, bdr, false);

            // done
            return bdr;
        }

		/// <summary>
		/// Creates a cell editor for the given cell location.
		/// </summary>
		/// <param name="grid">C1FlexGrid that will own the editor.</param>
		/// <param name="cellType">Type of cell to be edited.</param>
		/// <param name="rng">Range that identifies the cell to be edited.</param>
		/// <returns>An appropriate editor for the given cell.</returns>
        public virtual FrameworkElement CreateCellEditor(C1FlexGrid grid, CellType cellType, CellRange rng)
        {
            // create basic border cell (including color & style)
            var bdr = CreateCellBorder(grid, cellType, rng);
            // Set before CustomizeCellStyle, which may override it again with the cursor colours
            // for the editor.
            if (grid.EditorBackground != null) bdr.Background = grid.EditorBackground;

            // if it's an out-of-range cell, return as is
            if (!grid.IsRangeValid(rng)) return bdr;

            // create content, different for cell types
            CreateCellContentEditor(grid, bdr, rng);

            // customize cell appearance (cursor, selected, etc)
            CustomizeCellStyle(grid, cellType, rng, bdr, true);

            // add group glyph when editing group headers
            var gr = grid.Rows[rng.Row] as GroupRow;
            // The glyph is added only in the first visible column (or earlier), matching where
            // AddTreeIcon places it on non-editing cells, so the editor lines up with the
            // displayed cell.
            if (gr != null && rng.Column <= grid.Columns.FirstVisibleIndex) 
            {
                var brush = GetForegroundBrush(grid, gr, rng, grid.GroupRowForeground);
                var ftree = GetGlyphTree(gr, gr.IsCollapsed, brush);

                // change cell content
                var content = bdr.Child;
                // The glyph goes in the auto-sized column 0 and the editor fills the remaining
                // column.
                SetBorderContent(bdr, ftree, content, 0);
            }

            // done
            return bdr;
        }

		/// <summary>
		/// Applies given styles to a cell in a FlexGrid.
		/// </summary>
		/// <param name="grid">C1FlexGrid that owns the cell.</param>
		/// <param name="cellType">Cell type.</param>
		/// <param name="rng">Cell range.</param>
		/// <param name="bdr">Cell's border.</param>
		public virtual void ApplyCellStyles(C1FlexGrid grid, CellType cellType, CellRange rng, Border bdr)
		{
			// overridden by subclasses to customize cell appearance
		}

		/// <summary>
		/// Removes the content from the input cell allowing the element 
		/// to be reused later.
		/// </summary>
		/// <param name="grid">C1FlexGrid that owns the cell.</param>
		/// <param name="cellType">Type of cell to be disposed.</param>
		/// <param name="cell">An element that represents the cell.</param>
		public virtual void DisposeCell(C1FlexGrid grid, CellType cellType, FrameworkElement cell)
		{
            var bdr = cell as Border;
            if (bdr != null)
            {
                // clear any bindings
                if (bdr.Child is TextBlock)
                {
                    // Only the bound property of the known simple editors is cleared, which is
                    // cheaper than walking the tree; other content falls back to cancelling all
                    // bindings under the border.
                    bdr.Child.ClearValue(TextBlock.TextProperty);
                }
                else if (bdr.Child is CheckBox)
                {
                    bdr.Child.ClearValue(CheckBox.IsCheckedProperty);
                }
                else if (bdr.Child is TextBox)
                {
                    bdr.Child.ClearValue(TextBox.TextProperty);
                }
                else
                {
                    Util.CancelBindings(bdr);
                }

                // cancel events and content
                bdr.MouseLeftButtonDown -= bdr_MouseLeftButtonDown;
                // Detaching the child and the handler lets the border be pooled and reused without
                // keeping the old content or a duplicate handler when CreateCellContent attaches
                // it again.
                bdr.Child = null;
            }
		}
		#endregion

		//---------------------------------------------------------------
		#region ** static utilities: cell border/padding

		/// <summary>
		/// Creates an empty Border instance to be used as a grid cell.
		/// </summary>
		/// <param name="grid">C1FlexGrid that will own the border.</param>
		/// <param name="cellType">Cell type.</param>
		/// <param name="rng">Cell range.</param>
		/// <returns>An empty Border instance.</returns>
		public virtual Border CreateCellBorder(C1FlexGrid grid, CellType cellType, CellRange rng)
		{
			var bdr = new Border();

			switch (cellType)
			{
				case CellType.Cell:
                    // row
                    var row = grid.Rows[rng.Row];
                    
                    // cell data context is the data item
					bdr.DataContext = row.DataItem;

                    // background
                    var isAlt = grid.Rows[rng.Row].VisibleIndex % 2 == 0;
                    // Rows whose visible index is even, and merged cells spanning more than one
                    // row, keep RowBackground; only odd visible rows get AlternatingRowBackground,
                    // and only when it is set. Row 0 is plain, row 1 is alternate.
                    bdr.Background =
                        isAlt || rng.RowSpan > 1 || grid.AlternatingRowBackground == null
                            ? grid.RowBackground
                            : grid.AlternatingRowBackground;
                    // Group and new-row backgrounds are applied after the alternating choice so
                    // they override it; the new-row check comes last and wins if both apply.
                    if (row is GroupRow && grid.GroupRowBackground != null)
                    {
                        bdr.Background = grid.GroupRowBackground;
                    }
                    if (row is NewRowTemplate && grid.NewRowBackground != null)
                    {
                        bdr.Background = grid.NewRowBackground;
                    }

                    // border thickness/color
                    bdr.BorderThickness = GetBorderThickness(grid, rng);
					bdr.BorderBrush = grid.GridLinesBrush;

					// padding
					bdr.Padding = GetCellPadding(grid, grid.Cells, rng);
					break;

                case CellType.ColumnHeader:
                case CellType.ColumnFooter:
                    bdr.BorderThickness = _bdrFixed;
					bdr.BorderBrush = grid.HeaderGridLinesBrush;
					bdr.Padding = cellType == CellType.ColumnHeader
								? GetCellPadding(grid, grid.ColumnHeaders, rng)
								: GetCellPadding(grid, grid.ColumnFooters, rng);
                    // Footers always use ColumnHeaderBackground; headers switch to the selected
                    // brush only when that brush is set and some cell in the column is selected.
                    // Row -1 in the range stands for the whole column.
                    bdr.Background = cellType == CellType.ColumnFooter || grid.ColumnHeaderSelectedBackground == null || grid.GetSelectedState(new CellRange(-1, rng.Column)) == SelectedState.None
						? grid.ColumnHeaderBackground
						: grid.ColumnHeaderSelectedBackground;
                    break;

				case CellType.RowHeader:
				case CellType.BottomLeft:
					bdr.BorderThickness = _bdrFixed;
					bdr.BorderBrush = grid.HeaderGridLinesBrush;
					bdr.Padding = _padding;
					// BottomLeft cells always use RowHeaderBackground; row headers switch to the
					// selected brush only when it is set and the row has a selection. Column -1
					// stands for the whole row.
					bdr.Background = cellType == CellType.BottomLeft || grid.RowHeaderSelectedBackground == null || grid.GetSelectedState(new CellRange(rng.Row, -1)) == SelectedState.None
						? grid.RowHeaderBackground
						: grid.RowHeaderSelectedBackground;
					break;

				case CellType.TopLeft:
					bdr.Background = grid.TopLeftCellBackground;
					bdr.BorderThickness = _bdrFixed;
					bdr.BorderBrush = grid.HeaderGridLinesBrush;
					bdr.Padding = _padding;
					break;

                case CellType.BottomRight:
                    bdr.Background = grid.BottomRightCellBackground;
                    break;
            }

			// change transparent cell backgrounds to improve hit testing
			if (bdr.Background == null)
			{
				bdr.Background = _brTransparent;
			}

			// apply language
			bdr.Language = grid.Language;

			// done
			return bdr;
		}

		/// <summary>
		/// Gets the cell's padding value.
		/// </summary>
		/// <param name="grid">C1FlexGrid that owns the cell.</param>
		/// <param name="panel">Grid panel that contains the cell.</param>
		/// <param name="rng">Cell range.</param>
		/// <returns>AThickness value that defines the padding for that cell.</returns>
		public virtual Thickness GetCellPadding(C1FlexGrid grid, GridPanel panel, CellRange rng)
		{
			// padding depends on tree indentation
			var padding = _padding;
			// MaxGroupLevel of -1 means no grouping, so the default padding is kept unchanged.
			if (grid.Rows.MaxGroupLevel > -1)
			{
				// get group row
				var gr = panel.Rows[rng.Row] as GroupRow;

				// compute indentation
				if (rng.Column <= panel.Columns.FirstVisibleIndex)
				{
					// Group rows indent by their own level, clamped to at least 0; data rows
					// indent one level past the deepest group. With MaxGroupLevel 1 and TreeIndent
					// 16, a data row gets 4 + 16 * 2 = 36 left padding.
					var level = gr != null
						? Math.Max(0, gr.Level)
						: grid.Rows.MaxGroupLevel + 1;
					padding.Left += grid.TreeIndent * level;
				}
			}

			// done
			return padding;
		}

		/// <summary>
		/// Gets the border thickness to be used for the given cell.
		/// </summary>
		/// <param name="grid">C1FlexGrid that owns the cell.</param>
		/// <param name="rng">Cell range.</param>
		/// <returns>An appropriate border thickness value.</returns>
		public virtual Thickness GetBorderThickness(C1FlexGrid grid, CellRange rng)
	    {
	        switch (grid.GridLinesVisibility)
	        {
		        case GridLinesVisibility.Horizontal:
			        return _bdrH;

		        case GridLinesVisibility.Vertical:
					// vertical mode: only draw bottom borders on group rows
					var gr = grid.Rows[rng.Row] as GroupRow;
			        // In vertical mode, group rows in flat (non-tree) grids also get a bottom line
			        // so groups stay visually separated; tree rows get vertical lines only.
			        return gr != null && grid.GetChildItemsPropertyInfo() == null ? _bdrA : _bdrV;

		        case GridLinesVisibility.None:
			        return _bdrN;
	        }
	        // Reached for GridLinesVisibility.All or any unlisted value: right and bottom lines.
	        return _bdrA;
	    }
		#endregion

		//---------------------------------------------------------------
		#region ** static utilities: cell content

		// build ColumnHeader cell
		/// <summary>
		/// Creates a header cell and initializes it with values from the given grid.
		/// </summary>
		/// <param name="grid">FlexGrid that will own the cell.</param>
		/// <param name="bdr">Border that represents the cell.</param>
		/// <param name="rng">CellRange that contains the cell's row and column index.</param>
        public virtual void CreateColumnHeaderContent(C1FlexGrid grid, Border bdr, CellRange rng)
		{
			// build header cell content
			var ch = new TextBlock();
			ch.VerticalAlignment = VerticalAlignment.Center;
			bdr.Child = ch;

			// set content text to grid's ColumnHeaders content (if not null)
            var content = grid.ColumnHeaders[rng.Row, rng.Column];
			if (content != null)
			{
				ch.Text = content.ToString();
			}

			// adjust header text for auto-generated columns
			if (string.IsNullOrEmpty(ch.Text) && rng.Row == 0)
			{
				// Falls back to the column's own header only for the first header row, and only
				// when the header panel supplied no text.
				ch.Text = grid.Columns[rng.Column].GetHeader() ?? string.Empty;
			}

			// apply style to header
            if (grid.ColumnHeaderForeground != null) ch.Foreground = grid.ColumnHeaderForeground;
			if (grid.HeaderFontWeight != null) ch.FontWeight = (FontWeight)grid.HeaderFontWeight;

			// apply header DataTemplates
			var col = grid.Columns[rng.Column];
			if (col.HeaderTemplate != null)
			{
				// Templates supply their own spacing, so the default horizontal padding is removed
				// before the template is loaded.
				bdr.Padding = GetTemplatePadding(bdr.Padding);
				bdr.Child = GetTemplatedCell(col.HeaderTemplate);
			}

			// apply column/row styles
            ApplyCellStyles(grid, grid.ColumnHeaders, rng, bdr, false);

			// apply tooltip to column headers
			ToolTipService.SetToolTip(bdr, col.ToolTip);

			// [sorting] add sort symbol
			if (grid.ShowSort && IsSortSymbolRow(grid, rng))
			{
				// get grid that owns the columns
				Column sample = (grid.Columns.Count > 0) ? grid.Columns[0] : null;
				// When columns belong to another grid, such as a frozen or linked panel, sort
				// state is read from that grid so arrows match its sort.
				var grd = (sample != null ? sample.Grid : grid);

				// get sort for this column
				var sort = grd.GetColumnSort(rng.Column);

				// build sort glyph
				if (sort != null)
				{
					// get sort glyph
					var glyph = GetGlyphSort((ListSortDirection)sort, ch.Foreground);

					// change cell content
					var child = bdr.Child;
					// Column 1 is auto-sized, so the arrow hugs the right edge and the header text
					// takes the rest.
					SetBorderContent(bdr, child, glyph, 1);
				}
			}

            // [outline bar]
			if (grid.ShowOutlineBar && rng.Row == grid.ColumnHeaders.Rows.Count - 1 && rng.Column <= grid.Columns.FirstVisibleIndex)
		    {
				// MaxGroupLevel is zero-based, so levels is the number of group levels; -1 (no
				// groups) gives 0 and no bar is built.
				var levels = grid.Rows.MaxGroupLevel + 1;
				var flat = grid.GetChildItemsPropertyInfo() == null;
				if (!flat)
				{
					// when in tree mode, depth must be subtracted 1 because
					// the level 0 is the tree structure, not the outline
					levels--;
				}
				if (levels > 0)
				{
					BuildOutlineBar(bdr, grid, levels);
				}
			}
		}

        // customize cell type according to state
        private void CustomizeCellStyle(C1FlexGrid grid, CellType cellType, CellRange rng, Border bdr, bool editor)
        {
            if (cellType == CellType.Cell)
            {
	            // _csSelected is a shared static style that is refilled on every call; this is
	            // only correct while cells are built one at a time on the UI thread.
	            switch (grid.GetSelectedState(rng))
	            {
					case SelectedState.Cursor:
			            _csSelected.Background = editor && grid.EditorBackground != null ? grid.EditorBackground : grid.CursorBackground;
			            // Editor foreground wins while editing; otherwise the cursor foreground,
			            // falling back to the selection foreground when unset.
			            _csSelected.Foreground = editor && grid.EditorForeground != null ? grid.EditorForeground : grid.CursorForeground != null ? grid.CursorForeground : grid.SelectionForeground;
			            _csSelected.Apply(bdr);
			            break;

					case SelectedState.Selected:
			            _csSelected.Background = grid.SelectionBackground;
			            _csSelected.Foreground = grid.SelectionForeground;
			            _csSelected.Apply(bdr);
			            break;
	            }
            }

			// [wijmo2 19465] Change content alignment for left-most groups
	        if (cellType == CellType.Cell && grid.Rows[rng.Row] is GroupRow && rng.Column == 0)
	        {
				var content = bdr.Child as FrameworkElement;
				if (content != null)
				{
					content.HorizontalAlignment = HorizontalAlignment.Left;
				}
			}

			// apply cell styles to final result
            ApplyCellStyles(grid, cellType, rng, bdr);
        }

        // build outline cell
        private void BuildOutlineBar(Border bdr, C1FlexGrid grid, int levels)
        {
            // get element we'll insert into the grid
            var content = bdr.Child as FrameworkElement;
            if (content != null)
            {
                // remove element from border
                bdr.Child = null;
                
                // create grid and add columns, setting column for content
                var g = new Grid();
                // The loop runs through levels inclusive, so there are levels + 1 buttons,
                // numbered 1 to levels + 1; the content goes in column levels + 1, after them.
                for (int level = 0; level <= levels; level++)
                {
                    var colDef = new ColumnDefinition();
                    g.ColumnDefinitions.Add(colDef);
                    colDef.MinWidth = grid.TreeIndent;
                    colDef.Width = new GridLength(1, GridUnitType.Auto);

                    var e = BuildOutlineButton(grid, level);
                    e.SetValue(Grid.ColumnProperty, level);
                    g.Children.Add(e);
                }
                var colDef2 = new ColumnDefinition();
                g.ColumnDefinitions.Add(colDef2);
                content.SetValue(Grid.ColumnProperty, levels + 1);
                content.Margin = _padding;
                g.Children.Add(content);
                bdr.Padding = _padding;

                // assign grid to border
                bdr.Child = g;
            }
        }

        // build outline cell
        private FrameworkElement BuildOutlineButton(C1FlexGrid grid, int level)
        {
            // dimensions
            var bdr = new Border()
            {
                Background = _brTransparent,
                BorderThickness = new Thickness(0, 0, 1, 0),
                BorderBrush = grid.HeaderGridLinesBrush,
            };

            // tap handling
            C1TapHelper th = new C1TapHelper(bdr, false); th.Tapped += (s, e) =>
			{
				// prevent bubbling event (maybe pops the tooltip up) 
				e.Handled = true;

				// toggle the groups
				var level_zero_based = level;
				// The level is captured per button by the closure, so each button collapses to its
				// own level.
				grid.CollapseGroupsToLevel(level_zero_based);
			};

            // hover handling
            bdr.MouseEnter += (s, e) =>
            {
                var txt = bdr.Child as TextBlock;
                txt.Opacity = 1;
            };
            bdr.MouseLeave += (s, e) =>
            {
                var txt = bdr.Child as TextBlock;
                txt.Opacity = 0.4;
            };

            // content
			var content = new TextBlock();
			content.Opacity = 0.4;
			content.Foreground = grid.Foreground;
			content.Text = string.Format("{0}", level + 1);
			content.VerticalAlignment = VerticalAlignment.Center;
			content.TextAlignment = TextAlignment.Left;
			content.Margin = new Thickness(6, 0, 6, 0);
			bdr.Child = content;
			return bdr;
        }

        // add glyph to cell content
        // autoCol defines which column is auto (0: left col, 1 right col)
        // note: always gets the dimensions right (as opposed to visual state managers)
        private void SetBorderContent(Border bdr, UIElement e1, UIElement e2, int autoCol)
        {
            // build content decorated with glyph
            var grid = new Grid();
			grid.Background = _brTransparent;
			grid.ColumnDefinitions.Add(new ColumnDefinition());
			grid.ColumnDefinitions.Add(new ColumnDefinition());
            // Only the autoCol column sizes to content; the other column is star-sized and takes
            // the remaining width.
            grid.ColumnDefinitions[autoCol].Width = new GridLength(1, GridUnitType.Auto);

            // add both
            bdr.Child = null;
            grid.Children.Add(e1);
            grid.Children.Add(e2);

            // set second column
            e2.SetValue(Grid.ColumnProperty, 1);

            // assign grid as new border's child
            bdr.Child = grid;
        }

	    /// <summary>
	    /// Determines whether the given range represents a sort symbol row.
	    /// </summary>
	    /// <param name="grid">Grid that owns the range.</param>
	    /// <param name="rng">Range to be tested.</param>
	    /// <returns>True if the range represents a sort symbol row.</returns>
	    public virtual bool IsSortSymbolRow(C1FlexGrid grid, CellRange rng)
	    {
		    // Uses BottomRow so that a header merged over several rows still counts when it
		    // reaches the last header row.
		    return rng.BottomRow == grid.ColumnHeaders.Rows.Count - 1;
	    }

		// build RowHeader cell
		/// <summary>
		/// Creates a row header cell and initializes it with 
		/// values from the given grid of cell types.
		/// </summary>
		/// <param name="grid">FlexGrid that will own the cell.</param>
		/// <param name="bdr">Border that represents the cell.</param>
		/// <param name="rng">CellRange that contains the cell's row and column index.</param>
		public virtual void CreateRowHeaderContent(C1FlexGrid grid, Border bdr, CellRange rng)
        {
        	var content = grid.RowHeaders[rng.Row, rng.Column];
			var isAdd = false;

			// create the new row placeholder
			if (content == null && grid.RowHeaders.Rows[rng.Row] is NewRowTemplate)
			{
				isAdd = true;
				content = "*";
			}

			if (content != null)
			{
				// build new content
				var ch = new TextBlock();
				ch.VerticalAlignment = VerticalAlignment.Center;
				ch.Text = content.ToString();
				bdr.Child = ch;

				// customize new row
				if (isAdd)
				{
					ch.HorizontalAlignment = HorizontalAlignment.Center;
					ch.VerticalAlignment = VerticalAlignment.Bottom;
					ch.FontWeight = FontWeights.Bold;
				}

				// apply foreground and font properties
				if (grid.RowHeaderForeground != null) ch.Foreground = grid.RowHeaderForeground;
				if (grid.HeaderFontWeight != null) ch.FontWeight = (FontWeight)grid.HeaderFontWeight;
			}

			// [validation] show error if required
			if (grid.ShowErrors && rng.Column == 0)
			{
				// A null column asks the row for its row-level errors rather than for one column's
				// errors.
				var error = grid.Rows[rng.Row].GetErrors(null);
				if (!string.IsNullOrEmpty(error))
				{
					// create error image/text (in the first column)
					var img = new Image();
					img.VerticalAlignment = VerticalAlignment.Center;
					img.HorizontalAlignment = HorizontalAlignment.Center;
					img.Stretch = Stretch.None;
					img.Source = GetErrorImage();
					bdr.Child = img;

					// set error tooltip
					SetErrorTip(grid, bdr, error);
				}
			}

			// apply cell styles
			ApplyCellStyles(grid, grid.RowHeaders, rng, bdr, false);
        }

		// lazily-create error image
		/// <summary>
		/// Gets an image to show validation error icons.
		/// </summary>
		/// <returns>A BitmapImage object containing the error image.</returns>
		public virtual BitmapImage GetErrorImage()
		{
			// The image is loaded once and shared by all cells. If no resource name ends in
			// "ErrorIcon.png", an empty bitmap is cached and returned.
			if (_imgError == null)
			{
				_imgError = new BitmapImage();
				var asm = typeof(C1FlexGrid).Assembly;
				foreach (var resName in asm.GetManifestResourceNames())
				{
					if (resName.EndsWith("ErrorIcon.png"))
					{
						_imgError.SetSource(asm.GetManifestResourceStream(resName));
						break;
					}
				}
			}
			return _imgError;
		}

		// build TopLeft cell
		/// <summary>
		/// Creates a top-left header cell and initializes it with 
		/// values from the given grid of top-left cells.
		/// </summary>
		/// <param name="grid">FlexGrid that will own the cell.</param>
		/// <param name="bdr">Border that represents the cell.</param>
		/// <param name="rng">CellRange that contains the cell's row and column index.</param>
		public virtual void CreateTopLeftContent(C1FlexGrid grid, Border bdr, CellRange rng)
        {
        	var content = grid.TopLeftCells[rng.Row, rng.Column];
			if (content != null)
			{
				// build new content
				var tc = new TextBlock();
				tc.VerticalAlignment = VerticalAlignment.Center;
				tc.Text = content.ToString();
				bdr.Child = tc;

				// apply foreground and font properties
				if (grid.ColumnHeaderForeground != null) tc.Foreground = grid.ColumnHeaderForeground;
				if (grid.HeaderFontWeight != null) tc.FontWeight = (FontWeight)grid.HeaderFontWeight;
			}

			// apply cell styles
			ApplyCellStyles(grid, grid.TopLeftCells, rng, bdr, false);
		}

		// build regular cell
		/// <summary>
		/// Creates a regular data cell and initializes it with 
		/// values from the grid's cells panel.
		/// </summary>
		/// <param name="grid">FlexGrid that will own the cell.</param>
		/// <param name="bdr">Border that represents the cell.</param>
		/// <param name="rng">CellRange that contains the cell's row and column index.</param>
		public virtual void CreateCellContent(C1FlexGrid grid, Border bdr, CellRange rng)
        {
			CreateCellContent(grid, grid.Cells, bdr, rng);
        }

		/// <summary>
		/// Creates a Footer cell and initializes it with the given panel details.
		/// </summary>
		/// <param name="grid">FlexGrid that will own the cell.</param>
		/// <param name="bdr">Border that represents the cell.</param>
		/// <param name="rng">CellRange that contains the cell's row and column index.</param>
		public virtual void CreateColumnFooterContent(C1FlexGrid grid, Border bdr, CellRange rng)
        {
			CreateCellContent(grid, grid.ColumnFooters, bdr, rng);
        }

		/// <summary>
		/// Creates the BottomLeft cell and initializes it with the given panel details.
		/// </summary>
		/// <param name="grid">FlexGrid that will own the cell.</param>
		/// <param name="bdr">Border that represents the cell.</param>
		/// <param name="rng">CellRange that contains the cell's row and column index.</param>
		public virtual void CreateBottomLeftContent(C1FlexGrid grid, Border bdr, CellRange rng)
        {
			CreateCellContent(grid, grid.BottomLeftCells, bdr, rng);
        }

		private void CreateCellContent(C1FlexGrid grid, GridPanel panel, Border bdr, CellRange rng)
		{
			var r = panel.Rows[rng.Row];
			var c = panel.Columns[rng.Column];

			// group row (if any)
			var gr = r as GroupRow;

			// show data item templates
			if (r.DataItem != null && c.CellTemplate != null && panel.CellType == CellType.Cell)
			{
				bdr.Padding = GetTemplatePadding(bdr.Padding);
				bdr.Child = GetTemplatedCell(c.CellTemplate);

				// apply styles and adorners
				ApplyCellStyles(grid, panel, rng, bdr, false);
				AddTreeIcon(grid, rng, bdr);
				return;
			}

			// cell content from binding OR group header OR cell value
			Binding binding = (r.DataItem != null ? c.Binding : null);
			object val = (r.DataItem != null ? null : panel[rng.Row, rng.Column]);
			var tree = grid.GetChildItemsPropertyInfo() != null;

			// [tree view][170100][119498] for tree mode
			// always show children, not groups
			if (gr != null && gr.Group != null && val == null && !tree)
			{
				// show group header content using binding/converter and group object
				if (rng.Column <= grid.Columns.FirstVisibleIndex)
				{
					binding = new Binding();
					binding.Source = gr.Group;
					binding.Converter = grid.GroupHeaderConverter;
					// The row is passed as the converter parameter so the converter can format the
					// header for that row.
					binding.ConverterParameter = r;
				}
			}

			// ** create cell's visual element
			// get cell's effective foreground brush
			var brush = GetForegroundBrush(grid, r, rng, grid.Foreground);
			
			// cell data type
			var type = c.DataType;
			
			TextBlock tb = null;
			CheckBox cb = null;
			
			// check boxes are shown on regular rows and on tree rows
			if (gr == null || tree)
			{
				// [content] boolean values
				// built after the tree glyph to make sure it shows up
				// only for cell panel; (see bug 15589)
				if (panel.CellType == CellType.Cell &&
					(type == typeof(bool) || type == typeof(bool?)))
				{
					cb = new CheckBox();
					cb.IsThreeState = (type == typeof(bool?));
					cb.HorizontalAlignment = HorizontalAlignment.Center;
					cb.VerticalAlignment = VerticalAlignment.Center;
					// The display check box ignores input; clicks are routed through
					// bdr_MouseLeftButtonDown so that editing and selection stay in sync with the
					// grid.
					cb.IsHitTestVisible = false;
					cb.IsTabStop = false;
					if (brush != null) cb.Foreground = brush;
					bdr.Child = cb;

					// [content] add checkbox to cell
					if (binding != null)
					{
						cb.SetBinding(CheckBox.IsCheckedProperty, binding);
					}
					else
					{
						// A non-bool value becomes null, which shows as unchecked or
						// indeterminate.
						cb.IsChecked = val as bool?;
					}
					bdr.MouseLeftButtonDown += new MouseButtonEventHandler(bdr_MouseLeftButtonDown);
				}
			}

			// check boxes are handled above, all other types default to text
			if (cb == null)
			{
				// create cell content
				tb = new TextBlock();
				tb.VerticalAlignment = VerticalAlignment.Center;
				if (brush != null) tb.Foreground = brush;
				bdr.Child = tb;

				// content from binding
				if (binding != null)
				{
					tb.SetBinding(TextBlock.TextProperty, binding);
					// Right alignment is based on the column's declared type for bound cells, but
					// on the runtime value type for stored values.
					if (AlignRight(gr, c, c.DataType))
					{
						tb.HorizontalAlignment = HorizontalAlignment.Right;
						tb.TextAlignment = TextAlignment.Right;
					}
				}

				// content from value
				else if (val != null)
				{
					tb.Text = r.GetDataFormatted(c);
					if (AlignRight(gr, c, val.GetType()))
					{
						tb.HorizontalAlignment = HorizontalAlignment.Right;
						tb.TextAlignment = TextAlignment.Right;
					}
				}
			}

			// apply styles and adorners
			ApplyCellStyles(grid, panel, rng, bdr, false);

			// add tree icons and drop-down buttons to cells
			if (panel.CellType == CellType.Cell)
			{
				AddTreeIcon(grid, rng, bdr);
				// The drop-down button is shown only on editable text cells whose converter has at
				// least one value.
				if (tb != null && grid.AllowEditing(rng.Row, rng.Column))
				{
					var cvc = c.ValueConverter as ColumnValueConverter;
					if (cvc != null && cvc.Values != null && cvc.Values.Count > 0)
					{
						ShowDropDownButton(grid, bdr);
					}
				}
			}
		}

	    private Brush GetForegroundBrush(C1FlexGrid grid, Row r, CellRange rng, Brush defBrush)
	    {
		    var brush = r.Foreground;
		    if (r is GroupRow && brush == null)
		    {
			    brush = grid.GroupRowForeground;
		    }
		    return brush ?? defBrush;
	    }

	    private void AddTreeIcon(C1FlexGrid grid, CellRange rng, Border bdr)
	    {
			// [TREE VIEW] add child items control
		    var gr = grid.Rows[rng.Row] as GroupRow;
		    if (gr != null && rng.Column <= grid.Columns.FirstVisibleIndex)
		    {
			    var defBrush = grid.GroupRowForeground ?? grid.Foreground;

			    // current or default foregound brush
			    var brush = GetForegroundBrush(grid, gr, rng, defBrush);

			    // create the glyph to be inserted
			    var ftree = GetGlyphTree(gr, gr.IsCollapsed, brush);

			    // change cell content
			    var content = bdr.Child;
			    SetBorderContent(bdr, ftree, content, 0);
		    }
	    }

	    // decides whether cell content should be right aligned
	    // numeric value AND no value list (ignored by Treeview at the moment)
	    private bool AlignRight(Row r, Column c, Type t)
	    {
			// The first visible column of a group row carries the tree glyph and header text, so
			// it is never right-aligned.
			if (r is GroupRow && c.Grid != null && c.Index <= c.Grid.Columns.FirstVisibleIndex)
			{
				return false;
			}
			// [wijmo2 19471] all content in details rows must be right aligned
			if (C1FlexGrid.IsNumeric(t))
			{
				var cvt = c.ValueConverter as ColumnValueConverter;
				// Numeric columns that have a value list show list text, so they keep the default
				// left alignment.
				if (cvt == null || cvt.Values == null)
				{
					return true;
				}
			}
			return false;
	    }

	    // show a dropdown button in the current cell
		private void ShowDropDownButton(C1FlexGrid grid, Border bdr)
		{
			var content = bdr.Child;

			// create panel with two columns: content and dropdown buton
			var pnl = new Grid();
			pnl.Background = null;
			pnl.ColumnDefinitions.Add(new ColumnDefinition());
			pnl.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

			// insert dropdown button
			var btn = C1FlexComboBox.CreateDropDownButton();
			btn.SetValue(Grid.ColumnProperty, 1);
			btn.MouseLeftButtonDown += (s, e) =>
			{
				// get cell containing the button
				var cell = new CellRange(bdr);

				// select the cell without showing editor
				grid.Select(cell, false);

				// we need to give SL a chance to reset the focus and start the edit operation...
				var cmb = GetComboBox(grid);
				if (cmb != null)
				{
					// Deferred so Silverlight can settle focus after Select; the combo box is
					// fetched again inside because the editor may have been replaced by then.
					grid.Dispatcher.BeginInvoke(() =>
					{
						cmb = GetComboBox(grid);
						if (cmb != null)
						{
							cmb.IsDroppedDown = !cmb.IsDroppedDown;
						}
					});
				}
			};

			// create cell content
			bdr.Padding = new Thickness(bdr.Padding.Left, 0, bdr.Padding.Right - 2, 0);
			bdr.Child = pnl;
			pnl.Children.Add(content);
			pnl.Children.Add(btn);
		}
		private C1FlexComboBox GetComboBox(C1FlexGrid grid)
		{
			// Starts editing when no editor is active, so getting the combo box can have the side
			// effect of opening an editor.
			if (grid.ActiveEditor == null) 
				grid.StartEditing(true);
			var bdrEditor = grid.ActiveEditor as Border;
			var cmb = bdrEditor != null ? bdrEditor.Child as C1FlexComboBox : null;
			if (cmb != null)
				Util.SetFocus(cmb);
			return cmb;
		}

		/// <summary>
		/// Handles the mouseleftbuttondown event in order to handle checkbox merge items. Avoid bubbling down to the grid.
		/// </summary>
		/// <param name="sender">Sender is the cell.</param>
		/// <param name="e">Event data.</param>
		void bdr_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var bdr = sender as Border;
			var chk = Util.GetFirstChildOfType<CheckBox>(bdr);
			if (chk != null)
			{
				var grid = Util.GetParentOfType<C1FlexGrid>(bdr);
				var pt = e.GetPosition(chk);
				// Only clicks inside the check box bounds toggle the value; clicks elsewhere in
				// the cell take the normal selection path.
				if (grid != null && pt.X > -1 && pt.Y > -1 && pt.X < chk.ActualWidth && pt.Y < chk.ActualHeight)
				{
					// (treat the entire cell click as a checkbox click - must sync selection state with grid)
					var cell = new CellRange(bdr);
					if (grid.StartEditing(false, cell.Row, cell.Column))
					{
						// start editing and get the actual checkbox being used as cell editor
						bdr = grid.ActiveEditor as Border;
						chk = Util.GetFirstChildOfType<CheckBox>(bdr);
						if (chk != null)
						{
							// avoid re-toggling and native editing
							e.Handled = true;
							// Null (indeterminate) counts as unchecked, so a click always sets the
							// value to true.
							bool isChecked = chk.IsChecked ?? false;
							chk.IsChecked = !isChecked;

							// restore focus after update (190463)
							grid.Dispatcher.BeginInvoke( // leave the update process to bind the new value 
								() => chk.Focus()); 
						}
					}
				}
			}
		}

        // CreateEdit content for different cell types
        /// <summary>
        /// Creates an editor for the given cell.
        /// </summary>
        /// <param name="grid">FlexGrid that owns the the cell to be edited.</param>
        /// <param name="bdr">Border that represents the cell.</param>
        /// <param name="rng">CellRange that contains the cell's row and column index.</param>
        public virtual void CreateCellContentEditor(C1FlexGrid grid, Border bdr, CellRange rng)
        {
	        var row = grid.Rows[rng.Row];
	        var col = grid.Columns[rng.Column];
	        var isGroup = row is GroupRow;
            
				// EditingTemplate or Template support
				if (row.DataItem != null)
				{
					// The editing template is preferred; the display template is the fallback;
					// with neither, a built-in editor is created.
					var dt = col.CellEditingTemplate ?? col.CellTemplate;
					if (dt != null)
					{
						bdr.Padding = GetTemplatePadding(bdr.Padding);
						bdr.Child = GetTemplatedCell(dt);
						return;
					}
				}
            
            // editor foreground takes precedence, then cursor and selection foreground
            var brushFg = grid.EditorForeground;
            if (brushFg == null) brushFg = grid.CursorForeground;
            if (brushFg == null) brushFg = grid.SelectionForeground;

            // build cell content
	        var binding = col.GetEditBinding(grid.Rows[rng.Row]);

			// [dependentitems] ignore binding errors when editing sample rows
			var editCollection = grid.CollectionView as IEditableCollectionView;
			// The pending new row uses a cloned binding without validation, so half-filled sample
			// rows do not show errors; the clone leaves the column's own binding unchanged.
			if (editCollection != null && object.Equals(bdr.DataContext, editCollection.CurrentAddItem))
			{
				binding = Util.CloneBinding(binding);
				Util.SetBindingValidation(binding, false);
			}

	        // [tree view] show child items control
			var tree = grid.GetChildItemsPropertyInfo() != null;

	        // build appropriate content
	        var type = col.DataType;
			if (!isGroup || tree)
			{
				if (type == typeof(bool) || type == typeof(bool?))
				{
					var chk = new CheckBox();
					chk.IsThreeState = (type == typeof(bool?));
					chk.HorizontalAlignment = HorizontalAlignment.Center;
					chk.VerticalAlignment = VerticalAlignment.Center;
					if (brushFg != null) chk.Foreground = brushFg;
					bdr.Child = chk;

					// bind content
					if (binding != null)
					{
						chk.SetBinding(CheckBox.IsCheckedProperty, binding);
					}
					ApplyCellStyles(grid, grid.Cells, rng, bdr, true);
					return;
				}
			}

            // create result
            var cmb = new C1FlexComboBox();
			cmb.VerticalAlignment = VerticalAlignment.Center;
            if (brushFg != null) cmb.Foreground = brushFg;
            bdr.Child = cmb;

	        // adjust padding for better matching with cell content
	        bdr.Padding = new Thickness(bdr.Padding.Left - 2, 0, bdr.Padding.Right - 2, 0);

			// set binding or content
			if (binding != null)
	        {
                cmb.SetBinding(TextBox.TextProperty, binding);
            }
	        else
	        {
                // content (default value)
                var val = grid[rng.Row, rng.Column];
                if (val != null)
                {
                    cmb.Text = val.ToString();
                }
            }

	        // associate combobox with a value list
			var converter = col.ValueConverter as IEditValueConverter;
			if (converter != null)
			{
				cmb.DropDownItems = converter.Values;
				// Exclusive value lists make the combo box non-editable, so only listed values can
				// be chosen.
				cmb.IsEditable = !converter.Exclusive;
			}

			// apply styles and adorners
			ApplyCellStyles(grid, grid.Cells, rng, bdr, true);
        }

        /// <summary>
        /// Thickness is a struct, so the caller's padding is not modified. For example, 20 left
        /// padding becomes 16, and the default 4 becomes 0.
        /// </summary>
        private Thickness GetTemplatePadding(Thickness padding)
        {
            // templated cell: adjust padding
            padding.Left -= _padding.Left;
            padding.Right -= _padding.Right;
            return padding;
        }
        private UIElement GetTemplatedCell(DataTemplate dt)
        {
            // Returns null when the template root is not a UIElement.
            return dt.LoadContent() as UIElement;
        }

        /// <summary>
        /// Applies styles to the cell's border.
        /// </summary>
        /// <param name="grid">FlexGrid that owns the cell.</param>
        /// <param name="panel">GridPanel that contains the cell.</param>
        /// <param name="rng">CellRange that contains the cell.</param>
        /// <param name="bdr">Border that represents the cell.</param>
		/// <param name="editing">true if the cell is being edited.</param>
		private void ApplyCellStyles(C1FlexGrid grid, GridPanel panel, CellRange rng, Border bdr, bool editing)
        {
            // get defaults
            var row = panel.Rows[rng.Row];
            var col = panel.Columns[rng.Column];
            
            // get style from row, column, or both
            var rs = row.CellStyle;
			var cs = col.CellStyle;

	        // handle header and footer cells separately
	        switch (panel.CellType)
	        {
		        case CellType.ColumnHeader:
			        cs = col.HeaderCellStyle;
			        break;
		        case CellType.ColumnFooter:
			        cs = col.FooterCellStyle;
			        break;
		        case CellType.RowHeader:
		        case CellType.BottomLeft:
			        rs = row.HeaderCellStyle;
			        break;
		        case CellType.TopLeft:
			        rs = row.HeaderCellStyle;
			        cs = col.HeaderCellStyle;
			        break;
				case CellType.Cell:
					// disregard column style for merged cells on group rows (treeview appearance mode)
					if (row is GroupRow && rng.ColumnSpan > 1)
					{
						cs = null;
					}
					break;
	        }

	        // all cases
            if (rs != null) rs.Apply(bdr);
            if (cs != null) cs.Apply(bdr);

			// fill regular cells and highlight those with errors
			if (panel.CellType == CellType.Cell && !editing && grid.ShowErrors && grid.ErrorStyle != null)
	        {
				var error = row.GetErrors(col);
				if (!string.IsNullOrEmpty(error))
				{
					// apply error style to cell
					grid.ErrorStyle.Apply(bdr);

					// set error tooltip
					SetErrorTip(grid, bdr, error);
				}
	        }
        }

        // return glyph to be used on sort columns
        private static FrameworkElement GetGlyphSort(ListSortDirection dir, Brush brush)
        {
            return (dir == ListSortDirection.Ascending)
				? Util.CreatePolygon(brush, 0, 4, 8, 4, 4, 0)
				: Util.CreatePolygon(brush, 0, 0, 8, 0, 4, 4);
        }

        // return glyph for root of group tree
        private FrameworkElement GetGlyphTree(GroupRow gr, bool collapsed, Brush brush)
        {
			// Group rows with no owning grid count as outline mode, but the next lines read
			// gr.Grid without a null check.
			var outlineMode = gr.Grid == null || gr.Grid.GroupRowPosition == GroupRowPosition.AboveData;

			// create the border to host the glyph
			var bdr = new Border();
            bdr.Background = _brTransparent;
            bdr.MinWidth = gr.Grid.TreeIndent;

			// add click handling code
            if (gr.HasChildren)
            {
                // A collapsed group shows a right-pointing triangle; an expanded group shows a
                // corner shape whose direction depends on whether headers sit above or below their
                // data.
                var plg = collapsed
					? Util.CreatePolygon(brush, 0, 0, 0, 8, 5, 4)
					: outlineMode ? Util.CreatePolygon(brush, 0, 6, 6, 6, 6, 0) : Util.CreatePolygon(brush, 0, 0, 6, 0, 6, 6);
                bdr.Child = plg;

                // [2] hover handling
                bdr.MouseEnter += (s, e) => plg.Fill = _brBlue;
                bdr.MouseLeave += (s, e) => plg.Fill = brush;

                // [3] toggle the 'collapsed' state
                bdr.MouseLeftButtonDown += (s, e) =>
                {
					// don't propagate the event upwards or the cell might start
					// being edited; also, using MouseLeftButtonUp could cause
					// drag & drop failures as reported by Wijmo-specific #836.
					e.Handled = true;
					// The index is captured before FinishEditing, which can refresh the rows.
					var flatIndex = gr.Index;

					// [41972] Toggling without finishing the edit operation can break a bunch of other things in the grid 
					// when a validation error is detected and we don't care about the error. 
					if (gr.Grid.FinishEditing())
					{
						Util.SetFocus(gr.Grid);

						// old grouped appearance
						if (flatIndex > -1 && gr.Grid.Rows.Count > flatIndex)
						{
							// don't reference the captured row, since it might
							// change by the time the click finishes.
							gr = gr.Grid.Rows[flatIndex] as GroupRow;

							// collapse the entire group; (For Ctrl+click the code must act also on the 
							// parent, because its state is toggled after the event ends - bug 11087).
							if (gr != null && Kbd.IsControlPressed())
							{
								// Ctrl+click collapses the whole grid to this group's level. If
								// this group is already collapsed, it uses the next level so the
								// row is expanded.
								gr.Grid.CollapseGroupsToLevel(gr.IsCollapsed ? gr.Level + 1 : gr.Level);
							}

							// just collapse this group
							else if (gr != null)
							{
								gr.IsCollapsed = !gr.IsCollapsed;
							}
						}
					}
				};
            }

            // done
            return bdr;
        }

		// set error tip on cell border 
		// note: if using Silverlight ToolTipService or inheriting from DependencyObject, we run out of memory (see bug 13831)
		protected void SetErrorTip(C1FlexGrid grid, Border cell, string err)
		{
			// An empty error removes any previous tooltip, so a pooled cell does not keep a stale
			// tip.
			if (string.IsNullOrEmpty(err))
			{
				cell.SetValue(ToolTipService.ToolTipProperty, null);
				return;
			}

			// create tooltip
			var tip = new ToolTip();
			tip.Content = err;
			tip.BorderThickness = _bdrN;
			tip.Padding = _bdrError;
			tip.Foreground = _brWhite;
			tip.Background = _brError;

			// apply custom style
			var style = grid.ErrorStyle;
			if (style != null)
			{
				// The error style's border brush becomes the tip background so the tip matches the
				// highlighted cell.
				if (style.BorderBrush != null) tip.Background = style.BorderBrush;
				if (style.FontSize != null) tip.FontSize = (double)style.FontSize;
				if (style.FontFamily != null) tip.FontFamily = style.FontFamily;
			}

			// assign
			cell.SetValue(ToolTipService.ToolTipProperty, tip);
		}
		#endregion
    }
}
