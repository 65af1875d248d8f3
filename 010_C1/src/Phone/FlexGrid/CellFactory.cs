using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
namespace C1.Phone.FlexGrid
{
    using C1.Util;

    /// <summary>
    /// Provides logic for creating cells and cell editors.
    /// </summary>
    /// <remarks>
    /// <para>You can modify the visual appearance of the grid cells by handling the
    /// <see cref="C1FlexGrid.LoadingCell"/> event
    /// or by deriving a new class from the <see cref="CellFactory"/> class and injecting an
    /// instance of your derived class into the <see cref="C1FlexGrid.CellFactory"/> property.</para>
    /// <para>By handling the loading event you'll be able to modify the appearance but not
    /// the structure of the cells. By deriving a new cell factory, you're able to
    /// fully customize the panel layout.</para>
    /// </remarks>
    public class CellFactory : ICellFactory
    {
        //--------------------------------------------------------------------------
        #region ** fields

        static Thickness _padding = new Thickness(4, 0, 4, 0);
        static Thickness _bdrError = new Thickness(4);
        static Thickness _bdrFixed = new Thickness(0, 0, 1, 1);
        static Thickness _bdrV = new Thickness(0, 0, 1, 0);
        static Thickness _bdrH = new Thickness(0, 0, 0, 1);
        static Thickness _bdrA = new Thickness(0, 0, 1, 1);
        static Thickness _bdrN = Util.ThicknessEmpty;
        static Brush _brBlack = new SolidColorBrush(Colors.Black);
        static Brush _brWhite = new SolidColorBrush(Colors.White);
        static Brush _brError = new SolidColorBrush(Color.FromArgb(255, 220, 0, 12));
        static Brush _brBlue = new SolidColorBrush(Color.FromArgb(255, 100, 150, 200));
        static Brush _brOpaque = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0));
        static Brush _brTransparent = new SolidColorBrush(Colors.Transparent);
        static BitmapImage _imgError = null;
        static CellStyle _csSelected = new CellStyle();

        #endregion

        //--------------------------------------------------------------------------
        #region ** object model

        /// <summary>
        /// Creates a cell given the grid, cell type, and range.
        /// </summary>
        /// <param name="grid">The <see cref="C1FlexGrid"/> that needs the cell.</param>
        /// <param name="cellType">The type of cell to create (<see cref="CellType.Cell" /> for data cells).</param>
        /// <param name="rng">The range of cells to create (normally a single cell).</param>
        /// <returns>A cell.</returns>
        public virtual FrameworkElement CreateCell(C1FlexGrid grid, CellType cellType, CellRange rng)
        {
            Border b = CreateCellBorder(grid, cellType, rng);
            if (!rng.IsValid)
                return b;

            // customize cell content by cell type
            switch (cellType)
            {
                case CellType.Cell:
                    CreateCellContent(grid, b, rng);
                    break;
                case CellType.ColumnHeader:
                    CreateColumnHeaderContent(grid, b, rng);
                    break;
                case CellType.ColumnFooter:
                    CreateColumnFooterContent(grid, b, rng);
                    break;
                case CellType.RowHeader:
                    CreateRowHeaderContent(grid, b, rng);
                    break;
                case CellType.TopLeft:
                    CreateTopLeftContent(grid, b, rng);
                    break;
                case CellType.BottomLeft:
                    CreateBottomLeftContent(grid, b, rng);
                    break;
            }

            // apply cell styles
            CustomizeCellStyle(grid, cellType, rng, b, false);

            // done
            return b;
        }
        /// <summary>
        /// Creates a cell editor given the grid and the cell range.
        /// </summary>
        /// <param name="grid">The <see cref="C1FlexGrid"/> that owns the cells.</param>
        /// <param name="cellType">The type of cell to create (<see cref="CellType.Cell" /> for data cells).</param>
        /// <param name="rng">The range of cells to create an editor for.</param>
        /// <returns>A cell editor.</returns>
        public virtual FrameworkElement CreateCellEditor(C1FlexGrid grid, CellType cellType, CellRange rng)
        {
            Border b = CreateCellBorder(grid, cellType, rng);

            // use the editor background if one was specified
            if (grid.EditorBackground != null)
            {
                b.Background = grid.EditorBackground;
            }

            // don't create cell content if range is invalid
            if (!grid.IsRangeValid(rng))
                return b;

            // get cells GridPanel and Row
            GridPanel panel = grid.Cells;
            // The row is read from the main row list, so editors are built only for the Cells
            // panel.
            Row r = grid.Rows[rng.Row];
            GroupRow gr = r as GroupRow;

            // customize cell content
            CreateCellContentEditor(grid, b, rng);

            // apply cell styles
            CustomizeCellStyle(grid, cellType, rng, b, true);

            // group row editor
            if (gr != null && rng.Column <= grid.Columns.FirstVisibleIndex)
            {
                Brush brush = GetForegroundBrush(grid, gr, rng, grid.GroupRowForeground);
                FrameworkElement fe = GetGlyphTree(gr, gr.IsCollapsed, brush);
                UIElement fe0 = b.Child;
                SetBorderContent(b, fe, fe0, 0);
            }
            return b;
        }
        /// <summary>
        /// Applies cell styles to a given cell.
        /// </summary>
        public virtual void ApplyCellStyles(C1FlexGrid grid, CellType cellType, CellRange rng, Border bdr)
        {
        }
        /// <summary>
        /// Disposes a given cell by clearing all bindings and references.
        /// </summary>
        /// <remarks>
        /// This method is called automatically when a cell goes out of view and
        /// is recycled or simply disposed. It is important to override this method
        /// in derived classes that may hold onto references of cells through 
        /// bindings, event listeners, or anything else.
        /// 
        /// Failure to override this method may cause memory leaks in your application.
        /// </remarks>
        /// <param name="grid">The <see cref="C1FlexGrid"/> that owns the cell.</param>
        /// <param name="cellType">The <see cref="CellType"/> of this cell.</param>
        /// <param name="cell">The cell to be disposed.</param>
        public virtual void DisposeCell(C1FlexGrid grid, CellType cellType, FrameworkElement cell)
        {
            // Clearing bindings and the Tap handler lets a recycled cell release its data item and
            // the factory.
            Border bdr = cell as Border;
            if (bdr != null)
            {
                if (bdr.Child is TextBlock)
                {
                    bdr.Child.ClearValue(TextBlock.TextProperty);
                }
                else if (bdr.Child is CheckBox)
                {
                    bdr.Child.ClearValue(ToggleButton.IsCheckedProperty);
                }
                else if (bdr.Child is TextBox)
                {
                    bdr.Child.ClearValue(TextBox.TextProperty);
                }
                else
                {
                    Util.CancelBindings(bdr);
                }
                bdr.Gestures().Tapped -= new EventHandler<C1TappedEventArgs>(bdr_Tap);
            }
        }
        /// <summary>
        /// Creates the <see cref="Border"/> that hosts the actual cell content.
        /// This border includes background, padding, and border.
        /// </summary>
        /// <param name="grid">The <see cref="C1FlexGrid"/> that owns the cells.</param>
        /// <param name="cellType">The type of cell to create (<see cref="CellType.Cell" /> for data cells).</param>
        /// <param name="rng">The range of cells to create the content for (normally a single cell).</param>
        /// <returns>A <see cref="Border"/> that will host the actual cell content.</returns>
        public virtual Border CreateCellBorder(C1FlexGrid grid, CellType cellType, CellRange rng)
        {
            Border bdr = new Border();
            switch (cellType)
            {
                // get CELL border, background, and padding
                case CellType.Cell:
                    Row r = grid.Rows[rng.Row];
                    bdr.DataContext = r.DataItem;
                    // Even rows, merged rows (RowSpan above 1) and grids with no alternate brush
                    // use RowBackground; later checks let group and new-row backgrounds override
                    // this.
                    bdr.Background = rng.Row % 2 == 0 || rng.RowSpan > 1 || grid.AlternatingRowBackground == null
                        ? grid.RowBackground
                        : grid.AlternatingRowBackground;
                    if (r is GroupRow && grid.GroupRowBackground != null)
                    {
                        bdr.Background = grid.GroupRowBackground;
                    }

                    // new row at the bottom of the grid
                    if (r is NewRowTemplate && grid.NewRowBackground != null)
                    {
                        bdr.Background = grid.NewRowBackground;
                    }

                    bdr.BorderThickness = GetBorderThickness(grid, rng);
                    bdr.BorderBrush = grid.GridLinesBrush;
                    bdr.Padding = GetCellPadding(grid, grid.Cells, rng);
                    break;

                // get COLUMN HEADER border, background, and padding
                case CellType.ColumnHeader:
                case CellType.ColumnFooter:
                    bdr.BorderThickness = _bdrFixed;
                    bdr.BorderBrush = grid.HeaderGridLinesBrush;
                    bdr.Padding = cellType == CellType.ColumnHeader
                        ? GetCellPadding(grid, grid.ColumnHeaders, rng)
                        : GetCellPadding(grid, grid.ColumnFooters, rng);
                    // Footers never show the selected background; headers show it only when a
                    // brush is set and some cell in the column is selected (row -1 stands for the
                    // whole column).
                    bdr.Background = cellType == CellType.ColumnFooter || 
                        grid.ColumnHeaderSelectedBackground == null ||
                        grid.GetSelectedState(new CellRange(-1, rng.Column)) == SelectedState.None
                        ? grid.ColumnHeaderBackground 
                        : grid.ColumnHeaderSelectedBackground;
                    break;

                // get ROW HEADER border, background, and padding
                case CellType.RowHeader:
                case CellType.BottomLeft:
                    bdr.BorderThickness = _bdrFixed;
                    bdr.BorderBrush = grid.HeaderGridLinesBrush;
                    bdr.Padding = _padding;
                    bdr.Background = cellType == CellType.BottomLeft || 
                        grid.RowHeaderSelectedBackground == null ||
                        grid.GetSelectedState(new CellRange(rng.Row, -1)) == SelectedState.None
                        ? grid.RowHeaderBackground 
                        : grid.RowHeaderSelectedBackground;
                    break;

                // get TOP-LEFT border, background, and padding
                case CellType.TopLeft:
                    bdr.Background = grid.TopLeftCellBackground;
                    bdr.BorderThickness = _bdrFixed;
                    bdr.BorderBrush = grid.HeaderGridLinesBrush;
                    bdr.Padding = _padding;
                    break;

                // get BOTTOM-RIGHT border and background
                case CellType.BottomRight:
                    bdr.Background = grid.BottomRightCellBackground;
                    bdr.BorderThickness = _bdrFixed;
                    bdr.BorderBrush = grid.HeaderGridLinesBrush;
                    break;
            }
            // A null background would make empty parts of the cell ignore hits, so it falls back
            // to a transparent brush.
            if (bdr.Background == null)
            {
                bdr.Background = _brTransparent;
            }
            // Copying the grid Language makes bound numbers and dates in the cell format with the
            // grid's culture.
            bdr.Language = grid.Language;
            return bdr;
        }
        /// <summary>
        /// Gets the <see cref="Thickness"/> of cells of a given type and range.
        /// </summary>
        /// <param name="grid">The <see cref="C1FlexGrid"/> that owns the cells.</param>
        /// <param name="panel">The <see cref="GridPanel"/> that owns the cells.</param>
        /// <param name="rng">The range of cells to get the padding for (normally a single cell).</param>
        /// <returns>The <see cref="Thickness"/> of the cells.</returns>
        public virtual Thickness GetCellPadding(C1FlexGrid grid, GridPanel panel, CellRange rng)
        {
            // Thickness is a struct, so changing this copy leaves the shared static _padding
            // untouched.
            Thickness padding = _padding;
            // MaxGroupLevel is -1 when there are no groups, and then padding stays at the base
            // 4-pixel value.
            if (grid.Rows.MaxGroupLevel > -1)
            {
                GroupRow gr = panel.Rows[rng.Row] as GroupRow;
                if (rng.Column <= panel.Columns.FirstVisibleIndex)
                {
                    // Indent is counted in levels: a group row at Level 1 gets one TreeIndent, and
                    // a data row goes one level below the deepest group (MaxGroupLevel + 1); a
                    // negative group level counts as zero.
                    int level = gr != null ? Math.Max(0, gr.Level) : grid.Rows.MaxGroupLevel + 1;
                    padding.Left += grid.TreeIndent * level;
                }
            }
            return padding;
        }
        /// <summary>
        /// Gets the border thickness of a given cell range.
        /// </summary>
        /// <param name="grid">The <see cref="C1FlexGrid"/> that owns the cells.</param>
        /// <param name="rng">The range of cells to get the border thickness for (normally a single cell).</param>
        /// <returns>A <see cref="Thickness"/> that represents the border around the cells.</returns>
        public virtual Thickness GetBorderThickness(C1FlexGrid grid, CellRange rng)
        {
            switch (grid.GridLinesVisibility)
            {
                case GridLinesVisibility.Horizontal:
                    return _bdrH;
                case GridLinesVisibility.Vertical:
                    // In vertical-only mode, group rows of a non-hierarchical grid also get a
                    // bottom line so each group band stays separate.
                    bool isGroupRow = grid.Rows[rng.Row] is GroupRow
                        && grid.GetChildItemsPropertyInfo() == null;
                    if (!isGroupRow)
                    {
                        return _bdrV;
                    }
                    return _bdrA;
                case GridLinesVisibility.None:
                    return _bdrN;
                default:
                    return _bdrA;
            }
        }
        /// <summary>
        /// Creates the content for column header cells given the grid, border, and range.
        /// </summary>
        /// <param name="grid">The <see cref="C1FlexGrid"/> that owns the cells.</param>
        /// <param name="bdr">The border that represents the cells. The content is attached to this border.</param>
        /// <param name="rng">The range of cells to create the content for (normally a single cell).</param>
        public virtual void CreateColumnHeaderContent(C1FlexGrid grid, Border bdr, CellRange rng)
        {
            // create cell content
            TextBlock tb = new TextBlock();
            tb.VerticalAlignment = VerticalAlignment.Center;
            bdr.Child = tb;
            object header = grid.ColumnHeaders[rng.Row, rng.Column];

            // set cell content
            if (header != null)
            {
                tb.Text = header.ToString();
            }
            // Header text falls back to the column header only on the first header row, so extra
            // header rows stay blank unless filled in.
            if (string.IsNullOrEmpty(tb.Text) && rng.Row == 0)
            {
                tb.Text = grid.Columns[rng.Column].GetHeader() ?? "";
            }
            if (grid.ColumnHeaderForeground != null)
            {
                tb.Foreground = grid.ColumnHeaderForeground;
            }
            if (grid.HeaderFontWeight != null)
            {
                tb.FontWeight = grid.HeaderFontWeight.Value;
            }
            Column c = grid.Columns[rng.Column];
            if (c.HeaderTemplate != null)
            {
                // when templating, don't copy the padding from TB to border
                bdr.Padding = GetTemplatePadding(bdr.Padding);
                bdr.Child = c.HeaderTemplate.LoadContent() as UIElement;
            }

            // apply styles to cell
            ApplyCellStyles(grid, grid.ColumnHeaders, rng, bdr, false);

            // add tooltip to header
            ToolTipService.SetToolTip(bdr, c.ToolTip);

            // add sort symbol when sorting columns
            if (grid.ShowSort && IsSortSymbolRow(grid, rng))
            {
                // Sort state is read from the grid that owns the columns, which can differ from
                // the grid passed in.
                C1FlexGrid g = grid.Columns.Count > 0 ? grid.Columns[0].Grid : grid;
                ListSortDirection? dir = g.GetColumnSort(rng.Column);
                if (dir != null)
                {
                    FrameworkElement glyph = GetGlyphSort(dir.Value, tb.Foreground);
                    SetBorderContent(bdr, bdr.Child, glyph, 1);
                }
            }

            // add outline bar to the last row of column headers
            if (grid.ShowOutlineBar && rng.Row == grid.ColumnHeaders.Rows.Count - 1 &&
                rng.Column <= grid.Columns.FirstVisibleIndex)
            {
                int levels = grid.Rows.MaxGroupLevel + 1;
                bool hierarchical = grid.GetChildItemsPropertyInfo() != null;
                if (hierarchical)
                {
                    levels--;
                }
                if (levels > 0)
                {
                    BuildOutlineBar(bdr, grid, levels);
                }
            }
        }
        /// <summary>
        /// Styles are applied in this order: selection colors, then group alignment, then the
        /// virtual ApplyCellStyles hook. Later steps override earlier ones, so a subclass override
        /// has the final say.
        /// </summary>
        void CustomizeCellStyle(C1FlexGrid grid, CellType cellType, CellRange rng, Border bdr, bool editor)
        {
            // apply styles to cell content
            // cell custom selection; cell is currently selected
            if (cellType == CellType.Cell)
            {
                switch (grid.GetSelectedState(rng))
                {
                    case SelectedState.Cursor:
                        // _csSelected is one shared static instance that is filled and applied at
                        // once; it must not be kept or applied later, because the next cell will
                        // overwrite its brushes.
                        _csSelected.Background =
                            editor && grid.EditorBackground != null
                                ? grid.EditorBackground
                                : grid.CursorBackground;
                        // Foreground falls back from editor to cursor to selection brush; the
                        // editor brush counts only while building an editor.
                        _csSelected.Foreground = editor && grid.EditorForeground != null
                            ? grid.EditorForeground
                            : grid.CursorForeground != null
                                ? grid.CursorForeground
                                : grid.SelectionForeground;
                        _csSelected.Apply(bdr);
                        break;
                    case SelectedState.Selected:
                        _csSelected.Background = grid.SelectionBackground;
                        _csSelected.Foreground = grid.SelectionForeground;
                        _csSelected.Apply(bdr);
                        break;
                }
            }

            // reset alignment for groups
            if (cellType == CellType.Cell &&
                grid.Rows[rng.Row] is GroupRow &&
                rng.Column == 0)
            {
                FrameworkElement fe = bdr.Child as FrameworkElement;
                if (fe != null) fe.HorizontalAlignment = HorizontalAlignment.Left;
            }

            // apply styles to cell range
            ApplyCellStyles(grid, cellType, rng, bdr);
        }
        /// <summary>
        /// The outline bar has one numbered button for each level 0..levels (levels + 1 in total),
        /// then the original content in a last star-sized column at index levels + 1.
        /// </summary>
        void BuildOutlineBar(Border bdr, C1FlexGrid grid, int levels)
        {
            FrameworkElement fe = bdr.Child as FrameworkElement;
            if (fe != null)
            {
                // build new grid and move existing child to it
                bdr.Child = null;
                Grid g = new Grid();

                // add +/- buttons
                for (int col = 0; col <= levels; col++)
                {
                    ColumnDefinition cd = new ColumnDefinition();
                    g.ColumnDefinitions.Add(cd);
                    cd.MinWidth = grid.TreeIndent;
                    cd.Width = new GridLength(1, GridUnitType.Auto);
                    FrameworkElement btn = BuildOutlineButton(grid, col);
                    btn.SetValue(Grid.ColumnProperty, col);
                    g.Children.Add(btn);
                }

                // make last column auto-size
                ColumnDefinition cdAuto = new ColumnDefinition();
                g.ColumnDefinitions.Add(cdAuto);
                fe.SetValue(Grid.ColumnProperty, levels + 1);
                fe.Margin = _padding;
                g.Children.Add(fe);
                bdr.Padding = _padding;
                bdr.Child = g;
            }
        }
        /// <summary>
        /// Tapping button N calls CollapseGroupsToLevel(N) but shows N + 1, so the labels count
        /// from 1.
        /// </summary>
        FrameworkElement BuildOutlineButton(C1FlexGrid grid, int level)
        {
            // create border with transparent background
            // so that it works even when there are no lines
            Border bdr = new Border();
            bdr.Background = _brTransparent;
            bdr.BorderThickness = new Thickness(0, 0, 1, 0);
            bdr.BorderBrush = grid.HeaderGridLinesBrush;
            var th = new C1TapHelper(bdr, false);
            th.Tapped += delegate(object s, C1TappedEventArgs e)
            {
                e.Handled = true;
                grid.CollapseGroupsToLevel(level);
            };
            // Assumes the border's child is still the TextBlock set below; hovering brings the
            // dimmed 0.4 opacity up to full.
            bdr.MouseEnter += (s, e) =>
            {
                TextBlock tb = bdr.Child as TextBlock;
                tb.Opacity = 1;
            };
            bdr.MouseLeave += (s, e) =>
            {
                TextBlock tb = bdr.Child as TextBlock;
                tb.Opacity = .4;
            };
            TextBlock t = new TextBlock();
            t.Opacity = .4;
            t.Foreground = grid.Foreground;
            t.Text = string.Format("{0}", level + 1);
            t.VerticalAlignment = VerticalAlignment.Center;
            t.TextAlignment = TextAlignment.Center;
            t.Margin = new Thickness(6, 0, 6, 0);
            bdr.Child = t;
            return bdr;
        }
        /// <summary>
        /// autoCol picks which of the two columns sizes to its content while the other fills the
        /// rest; e1 always goes in column 0 and e2 in column 1.
        /// </summary>
        void SetBorderContent(Border bdr, UIElement e1, UIElement e2, int autoCol)
        {
            // create grid to host both elements
            Grid g = new Grid();
            g.Background = _brTransparent;
            g.ColumnDefinitions.Add(new ColumnDefinition());
            g.ColumnDefinitions.Add(new ColumnDefinition());
            g.ColumnDefinitions[autoCol].Width = new GridLength(1, GridUnitType.Auto);

            // move contents from border to grid
            bdr.Child = null;
            g.Children.Add(e1);
            g.Children.Add(e2);
            e2.SetValue(Grid.ColumnProperty, 1);
            bdr.Child = g;
        }
        /// <summary>
        /// Determines if a cell shows the sorting triangle normally displayed on 
        /// column headers. By default the sorting glyph is displayed on the
        /// bottom row of the ColumnHeaders panel.
        /// </summary>
        /// <param name="grid">The <see cref="C1FlexGrid"/> that owns the cell.</param>
        /// <param name="rng">The range of cells to examine (normally a single cell).</param>
        /// <returns>True if the cell displays the sorting triangle.</returns>
        public virtual bool IsSortSymbolRow(C1FlexGrid grid, CellRange rng)
        {
            // Checks BottomRow, so a header merged down to the last header row still shows the
            // arrow.
            return rng.BottomRow == grid.ColumnHeaders.Rows.Count - 1;
        }
        /// <summary>
        /// Creates the content for row header cells given the grid, border, and range.
        /// </summary>
        /// <param name="grid">The <see cref="C1FlexGrid"/> that owns the cells.</param>
        /// <param name="bdr">The border that represents the cells. The content is attached to this border.</param>
        /// <param name="rng">The range of cells to create the content for (normally a single cell).</param>
        public virtual void CreateRowHeaderContent(C1FlexGrid grid, Border bdr, CellRange rng)
        {
            // create cell content
            object o = grid.RowHeaders[rng.Row, rng.Column];
            bool isNewRow = false;

            // check for no cell content
            if (o == null)
            {
                // show '*' on the new row template
                if (grid.RowHeaders.Rows[rng.Row] is NewRowTemplate)
                {
                    isNewRow = true;
                    o = "*";
                }
            }

            // create cell with o and set its properties
            if (o != null)
            {
                TextBlock tb = new TextBlock();
                tb.VerticalAlignment = VerticalAlignment.Center;
                tb.Text = o.ToString();
                bdr.Child = tb;
                if (isNewRow)
                {
                    tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    tb.VerticalAlignment = VerticalAlignment.Bottom;
                    tb.FontWeight = FontWeights.Bold;
                }
                if (grid.RowHeaderForeground != null)
                {
                    tb.Foreground = grid.RowHeaderForeground;
                }
                if (grid.HeaderFontWeight != null)
                {
                    tb.FontWeight = grid.HeaderFontWeight.Value;
                }
            }

            // apply styles to cell
            ApplyCellStyles(grid, grid.RowHeaders, rng, bdr, false);
        }
        /// <summary>
        /// Creates the content for <see cref="CellType.TopLeft"/> cells given the grid, border, and range.
        /// </summary>
        /// <param name="grid">The <see cref="C1FlexGrid"/> that owns the cells.</param>
        /// <param name="bdr">The border that represents the cells. The content is attached to this border.</param>
        /// <param name="rng">The range of cells to create the content for (normally a single cell).</param>
        public virtual void CreateTopLeftContent(C1FlexGrid grid, Border bdr, CellRange rng)
        {
            // create cell content
            object o = grid.TopLeftCells[rng.Row, rng.Column];
            if (o != null)
            {
                // create cell with o and set its properties
                TextBlock tb = new TextBlock();
                tb.VerticalAlignment = VerticalAlignment.Center;
                tb.Text = o.ToString();
                bdr.Child = tb;
                if (grid.ColumnHeaderForeground != null)
                {
                    tb.Foreground = grid.ColumnHeaderForeground;
                }
                if (grid.HeaderFontWeight != null)
                {
                    tb.FontWeight = grid.HeaderFontWeight.Value;
                }
            }

            // apply styles to cell
            ApplyCellStyles(grid, grid.TopLeftCells, rng, bdr, false);
        }
        /// <summary>
        /// Creates the content for <see cref="CellType.Cell"/> cells given the grid, border, and range.
        /// </summary>
        /// <param name="grid">The <see cref="C1FlexGrid"/> that owns the cells.</param>
        /// <param name="bdr">The border that represents the cells. The content is attached to this border.</param>
        /// <param name="rng">The range of cells to create the content for (normally a single cell).</param>
        public virtual void CreateCellContent(C1FlexGrid grid, Border bdr, CellRange rng)
        {
            CreateCellContent(grid, grid.Cells, bdr, rng);
        }
        /// <summary>
        /// Creates the content for <see cref="CellType.ColumnFooter"/> cells given the grid, border, and range.
        /// </summary>
        /// <param name="grid">The <see cref="C1FlexGrid"/> that owns the cells.</param>
        /// <param name="bdr">The border that represents the cells. The content is attached to this border.</param>
        /// <param name="rng">The range of cells to create the content for (normally a single cell).</param>
        public virtual void CreateColumnFooterContent(C1FlexGrid grid, Border bdr, CellRange rng)
        {
            CreateCellContent(grid, grid.ColumnFooters, bdr, rng);
        }
        /// <summary>
        /// Creates the content for <see cref="CellType.BottomLeft"/> cells given the grid, border, and range.
        /// </summary>
        /// <param name="grid">The <see cref="C1FlexGrid"/> that owns the cells.</param>
        /// <param name="bdr">The border that represents the cells. The content is attached to this border.</param>
        /// <param name="rng">The range of cells to create the content for (normally a single cell).</param>
        public virtual void CreateBottomLeftContent(C1FlexGrid grid, Border bdr, CellRange rng)
        {
            CreateCellContent(grid, grid.BottomLeftCells, bdr, rng);
        }
        void CreateCellContent(C1FlexGrid grid, GridPanel panel, Border bdr, CellRange rng)
        {
            Row r = panel.Rows[rng.Row];
            Column c = panel.Columns[rng.Column];
            GroupRow gr = r as GroupRow;

            // bind cell to column content, convert with GroupHeaderConverter if needed
            if (r.DataItem != null && c.CellTemplate != null && panel.CellType == CellType.Cell)
            {
                // when templating, don't copy the padding from TB to border
                bdr.Padding = GetTemplatePadding(bdr.Padding);
                bdr.Child = c.CellTemplate.LoadContent() as UIElement;

                // apply styles & treeview icon
                ApplyCellStyles(grid, panel, rng, bdr, false);
                AddTreeIcon(grid, rng, bdr);
                return;
            }

            // get binding and cell content
            // if there is no binding, cells will
            // only show values on the CELL range
            Binding b = r.DataItem != null ? c.Binding : null;
            // A bound row gets its value through the binding; only unbound rows (headers, footers,
            // plain cells) read the value straight from the panel.
            object o = r.DataItem != null ? null : panel[rng.Row, rng.Column];

            // group rows display custom text and fill throughout
            // unless their column contains data (hierarchical grids)
            bool hierarchical = grid.GetChildItemsPropertyInfo() != null;
            // Non-hierarchical group rows show the group header text only in the first visible
            // column, and only when the panel has no value of its own there.
            if (gr != null && gr.Group != null && o == null && !hierarchical &&
                rng.Column <= grid.Columns.FirstVisibleIndex)
            {
                // bind to self, use converter to show group info
                b = new Binding();
                b.Source = gr.Group;
                b.Converter = grid.GroupHeaderConverter;
                b.ConverterParameter = r;
            }

            // create foreground (for TextBlock, CheckBox, etc.)
            Brush fg = GetForegroundBrush(grid, r, rng, grid.Foreground);

            // create appropriate cell control
            Type t = c.DataType;
            TextBlock txt = null;
            CheckBox chk = null;
            // Group rows in a grouped (not hierarchical) grid always show text, even in bool
            // columns, because they hold group summaries rather than data items.
            if (gr == null || hierarchical)
            {
                if (panel.CellType == CellType.Cell)
                {
                    if (t == typeof(bool) || t == typeof(bool?))
                    {
                        // add CheckBox
                        chk = new CheckBox();
                        chk.IsThreeState = t == typeof(bool?);
                        chk.HorizontalAlignment = HorizontalAlignment.Center;
                        chk.VerticalAlignment = VerticalAlignment.Center;
                        // The display check box ignores input; all toggling goes through bdr_Tap,
                        // which opens the editor first so the change reaches the data through the
                        // edit binding.
                        chk.IsHitTestVisible = false;
                        chk.IsTabStop = false;
                        if (fg != null)
                        {
                            chk.Foreground = fg;
                        }
                        // HACK: remove default margin from checkkbox
                        chk.Margin = new Thickness(-14d);
                        // HACK: the CheckBox sits in a Grid, because the parent of its parent
                        // in the visual tree must be the cell Border. (CheckBox.Parent.Parent == Cell as Border) 
                        Grid checkBoxPanel= new Grid() { Background = new SolidColorBrush(Colors.Transparent) };
                        checkBoxPanel.Children.Add(chk);
                        bdr.Child = checkBoxPanel;
                        if (b != null)
                        {
                            chk.SetBinding(ToggleButton.IsCheckedProperty, b);
                        }
                        else
                        {
                            chk.IsChecked = o as bool?;
                        }
                        // DisposeCell removes this handler again; any new Tap subscription must
                        // also be removed there, or recycled cells will keep firing it.
                        bdr.Gestures().Tapped += new EventHandler<C1TappedEventArgs>(bdr_Tap);

                        // apply styles & treeview icon
                        ApplyCellStyles(grid, panel, rng, bdr, false);
                        AddTreeIcon(grid, rng, bdr);
                        return;
                    }
                }
            }

            // add TEXT BLOCK
            txt = new TextBlock();
            txt.VerticalAlignment = VerticalAlignment.Center;
            if (fg != null)
            {
                txt.Foreground = fg;
            }
            bdr.Child = txt;
            if (b != null)
            {
                txt.SetBinding(TextBlock.TextProperty, b);
                if (AlignRight(r, c, c.DataType))
                {
                    txt.HorizontalAlignment = HorizontalAlignment.Right;
                    txt.TextAlignment = System.Windows.TextAlignment.Right;
                }
            }
            else if (o != null)
            {
                txt.Text = r.GetDataFormatted(c);
                if (AlignRight(r, c, o.GetType()))
                {
                    txt.HorizontalAlignment = HorizontalAlignment.Right;
                    txt.TextAlignment = System.Windows.TextAlignment.Right;
                }
            }

            // apply styles to cell
            ApplyCellStyles(grid, panel, rng, bdr, false);

            // add treeview icon
            if (panel.CellType == CellType.Cell)
            {
                AddTreeIcon(grid, rng, bdr);
            }
        }
        /// <summary>
        /// Gets the error image.
        /// </summary>
        /// <returns></returns>
        public virtual BitmapImage GetErrorImage()
        {
            return _imgError;
        }

        /// <summary>
        /// The grid Foreground wins, then the phone theme brush; the group and default brushes are
        /// used only when both of these are null.
        /// </summary>
        Brush GetForegroundBrush(C1FlexGrid grid, Row r, CellRange rng, Brush defBrush)
        {
            Brush fg = grid.Foreground != null ? grid.Foreground : (Brush)Application.Current.Resources["PhoneForegroundBrush"];
            if (r is GroupRow && fg == null)
            {
                fg = grid.GroupRowForeground;
            }
            if (fg == null)
            {
                fg = defBrush;
            }
            return fg;
        }
        void AddTreeIcon(C1FlexGrid grid, CellRange rng, Border bdr)
        {
            GroupRow gr = grid.Rows[rng.Row] as GroupRow;
            if (gr != null && rng.Column <= grid.Columns.FirstVisibleIndex)
            {
                Brush defBrush = grid.GroupRowForeground != null
                    ? grid.GroupRowForeground
                    : grid.Foreground;
                Brush brush = GetForegroundBrush(grid, gr, rng, defBrush);
                FrameworkElement fe = GetGlyphTree(gr, gr.IsCollapsed, brush);
                UIElement fe0 = bdr.Child;
                SetBorderContent(bdr, fe, fe0, 0);
            }
        }
        /// <summary>
        /// Numeric columns are right-aligned unless a ColumnValueConverter with a values list shows
        /// them as names.
        /// </summary>
        bool AlignRight(Row r, Column c, Type t)
        {
            if (C1FlexGrid.IsNumeric(t))
            {
                // only right-align ENUM converter if "exclusive" is on
                var vc = c.ValueConverter as ColumnValueConverter;
                if (vc == null || vc.Values == null)
                    return true;
            }
            return false;
        }
        void bdr_Tap(object sender, C1TappedEventArgs e)
        {
            // user clicked a bool cell
            Border c = sender as Border;
            CheckBox chk = Util.GetFirstChildOfType<CheckBox>(c);
            if (chk != null)
            {
                C1FlexGrid grid = Util.GetParentOfType<C1FlexGrid>(c);
                // Only taps that land inside the check box bounds start an edit; taps elsewhere in
                // the cell go on to normal selection handling.
                Point pt = e.GetPosition(chk);
                if (grid != null &&
                    pt.X > -1 && pt.Y > -1 &&
                    pt.X < chk.ActualWidth && pt.Y < chk.ActualHeight)
                {
                    // start editing
                    var rng = new CellRange(c as UIElement);
                    // StartEditing swaps in a new editor element, so the check box is looked up
                    // again in ActiveEditor; the display check box is not hit-testable and never
                    // changes itself.
                    if (grid.StartEditing(false, rng.Row, rng.Column))
                    {
                        // look for checkbox in editor
                        c = grid.ActiveEditor as Border;
                        chk = Util.GetFirstChildOfType<CheckBox>(c);
                        if (chk != null)
                        {
                            // we're in control
                            e.Handled = true;

                            // update state
                            bool chkValue = chk.IsChecked ?? false;
                            chk.IsChecked = !chkValue;

                            // shift focus away from checkbox so that the single
                            // MouseLeftButtonDown event rasied after the shift would
                            // not result into the control double-toggling of the check values
                            // (we delegated actions to the parent panel).
                            grid.Dispatcher.BeginInvoke(() => chk.Focus());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the content for <see cref="CellType.Cell"/> cell editor given the grid, border, and range.
        /// </summary>
        /// <param name="grid">The <see cref="C1FlexGrid"/> that owns the cells.</param>
        /// <param name="bdr">The border that hosts the cell editor. The editor is attached to this border.</param>
        /// <param name="rng">The range of cells to create the editor for (normally a single cell).</param>
        public virtual void CreateCellContentEditor(C1FlexGrid grid, Border bdr, CellRange rng)
        {
            Row r = grid.Rows[rng.Row];
            Column c = grid.Columns[rng.Column];
            GroupRow gr = r as GroupRow;

            // base editor on custom event args
            Brush fg = grid.EditorForeground ?? grid.CursorForeground ?? grid.SelectionForeground;
            Binding binding = c.GetEditBinding(grid.Rows[rng.Row]);
            var ecv = grid.CollectionView as IEditableCollectionView;
            // The pending AddNew item uses a cloned binding with validation turned off, so an
            // empty new row does not show errors before it is committed.
            if (ecv != null && object.Equals(bdr.DataContext, ecv.CurrentAddItem)) // editing AddNew row
            {
                // modify binding to not create extra notification errors
                binding = Util.CloneBinding(binding);
                Util.SetBindingValidation(binding, false);
            }

            bool hierarchical = grid.GetChildItemsPropertyInfo() != null;

            // create appropriate cell editor
            Type t = c.DataType;
            if (gr == null || hierarchical)
            {
                if (t == typeof(bool) || t == typeof(bool?))
                {
                    CheckBox chk = new CheckBox();
                    chk.Margin = new Thickness(-14d);
                    chk.IsThreeState = t == typeof(bool?);
                    chk.HorizontalAlignment = HorizontalAlignment.Center;
                    chk.VerticalAlignment = VerticalAlignment.Center;
                    if (fg != null)
                    {
                        chk.Foreground = fg;
                    }
                    bdr.Child = chk;
                    if (binding != null)
                    {
                        chk.SetBinding(CheckBox.IsCheckedProperty, binding);
                    }

                    // apply styles to cell
                    ApplyCellStyles(grid, grid.Cells, rng, bdr, true);
                    return;
                }
            }

            // base alignment on data type
            C1FlexGridEditor editor = new C1FlexGridEditor(grid);
            editor.VerticalAlignment = VerticalAlignment.Center;
            editor.Background = _brBlack;
            if (fg != null)
            {
                editor.Foreground = fg;
            }
            bdr.Child = editor;
            // if edit binding is available, bind to the source property
            if (binding != null)
            {
                editor.SetBinding(C1FlexGridEditor.TextProperty, binding);
                editor.DataContext = bdr.DataContext;
                editor.IsEditable = true;
            }
            else
            {
                // no edit binding, populate manually
                object o = grid[rng.Row, rng.Column];
                if (o != null)
                {
                    editor.Text = o.ToString();
                }
            }
            // Numeric columns bring up the currency/number soft keyboard on the phone.
            if (C1FlexGrid.IsNumeric(grid.Columns[rng.Column].DataType))
            {
                editor.SetInputScope(System.Windows.Input.InputScopeNameValue.CurrencyAmountAndSymbol);
            }
            // Converters that list values make the editor a pick list; an exclusive converter
            // allows only those values.
            if (c.ValueConverter is IEditValueConverter)
            {
                var vc = c.ValueConverter as IEditValueConverter;
                editor.ItemsSource = vc.Values;
                editor.IsEditable = !vc.Exclusive;
            }
            editor.OpenPopup();

            // apply styles to cell
            ApplyCellStyles(grid, grid.Cells, rng, bdr, true);
        }
        /// <summary>
        /// Takes only the base 4-pixel left/right padding off; for example Left 4 + 20 indent = 24
        /// becomes 20, so the group indent survives.
        /// </summary>
        Thickness GetTemplatePadding(Thickness padding)
        {
            padding.Left -= _padding.Left;
            padding.Right -= _padding.Right;
            return padding;
        }
        void ApplyCellStyles(C1FlexGrid grid, GridPanel panel, CellRange rng, Border bdr, bool editing)
        {
            // get % apply cell and column styles
            Row r = panel.Rows[rng.Row];
            Column c = panel.Columns[rng.Column];
            CellStyle rs = r.CellStyle; // row cell style
            CellStyle cs = c.CellStyle; // column cell style

            // use header cell style for row and cell headers
            switch (panel.CellType)
            {
                case CellType.ColumnHeader:
                    cs = c.HeaderCellStyle;
                    break;
                case CellType.ColumnFooter:
                    cs = c.FooterCellStyle;
                    break;
                case CellType.RowHeader:
                case CellType.BottomLeft:
                    rs = r.HeaderCellStyle;
                    break;
                case CellType.TopLeft:
                    rs = r.HeaderCellStyle;
                    cs = c.HeaderCellStyle;
                    break;
                case CellType.Cell:
                    // A merged group row header spanning columns skips the column style, so one
                    // column's formatting does not reach across the whole group header.
                    if (r is GroupRow && rng.ColumnSpan > 1)
                    {
                        cs = null;
                    }
                    break;
            }

            // apply cell & row styles
            if (rs != null)
            {
                rs.Apply(bdr);
            }
            if (cs != null)
            {
                cs.Apply(bdr);
            }
        }

        static FrameworkElement GetGlyphSort(ListSortDirection dir, Brush brush)
        {
            if (dir == ListSortDirection.Descending)
            {
                return Util.CreatePolygon(brush,
                    0, 0,
                    12, 0,
                    6, 8);
            }
            else
            {
                return Util.CreatePolygon(brush,
                    0, 8,
                    12, 8,
                    6, 0);
            }
        }
        /// <summary>
        /// Builds the expand/collapse arrow for a group row; rows with no children get only an
        /// empty transparent border of TreeIndent width, so text in sibling rows stays aligned.
        /// </summary>
        FrameworkElement GetGlyphTree(GroupRow gr, bool collapsed, Brush brush)
        {
            // A null Grid counts as top-down, but the next line reads gr.Grid.TreeIndent anyway,
            // so a GroupRow reaching this method must have a Grid.
            bool topDown = gr.Grid == null || gr.Grid.GroupRowPosition == GroupRowPosition.AboveData;
            Border bdr = new Border();
            bdr.Background = _brTransparent;
            bdr.MinWidth = gr.Grid.TreeIndent;
            if (gr.HasChildren)
            {
                Polygon p;
                if (!collapsed)
                {
                    // The expanded arrow points down-right when the group row is below its data
                    // and up-right when above; collapsed rows always show a right-pointing
                    // triangle.
                    if (!topDown)
                    {
                        p = Util.CreatePolygon(brush, 0, 0, 6, 0, 6, 6);
                    }
                    else
                    {
                        p = Util.CreatePolygon(brush, 0, 6, 6, 6, 6, 0);
                    }
                }
                else
                {
                    p = Util.CreatePolygon(brush, 0, 0, 0, 8, 5, 4);
                }

                // add polygon to cell            
                bdr.Child = p;
                bdr.MouseEnter += (s, e) =>
                {
                    p.Fill = _brBlue;
                };
                bdr.MouseLeave += (s, e) =>
                {
                    p.Fill = brush;
                };

                bdr.MouseLeftButtonDown += delegate(object s, MouseButtonEventArgs e)
                {
                    e.Handled = true;
                    // The index is captured before FinishEditing because ending an edit can
                    // rebuild the rows, which would leave the captured GroupRow stale.
                    int gridIndex = gr.Index;
                    if (gr.Grid.FinishEditing())
                    {
                        Util.SetFocus(gr.Grid);
                        // The row is fetched again by index and must still be a GroupRow; if
                        // editing changed the row list, the click is ignored instead of toggling
                        // the wrong row.
                        if (gridIndex > -1 && gr.Grid.Rows.Count > gridIndex)
                        {
                            GroupRow row = gr.Grid.Rows[gridIndex] as GroupRow;
                            if (row == null)
                            {
                                return;
                            }
                            gr = row;
                            // With Control held, every group is collapsed to this row's level; a
                            // collapsed row opens one level deeper (for example level 2 becomes
                            // CollapseGroupsToLevel(3)).
                            if (Kbd.IsControlPressed())
                            {
                                gr.Grid.CollapseGroupsToLevel(gr.IsCollapsed ? gr.Level + 1 : gr.Level);
                            }
                            else
                            {
                                gr.IsCollapsed = !gr.IsCollapsed;
                            }
                        }
                    }
                };
            }
            return bdr;
        }
        #endregion

        //--------------------------------------------------------------------------
        #region ** implementation

        // shows/removes tooltip for error content
        protected void SetErrorTip(C1FlexGrid grid, Border cell, string err)
        {
            // A null or empty error clears the tooltip, so fixing the error removes it.
            if (string.IsNullOrEmpty(err))
            {
                cell.SetValue(ToolTipService.ToolTipProperty, null);
            }
            else
            {
                var tt = new ToolTip();
                tt.Content = err;
                tt.BorderThickness = _bdrN;
                tt.Padding = _bdrError;
                tt.Foreground = _brWhite;
                tt.Background = _brError;
                CellStyle es = grid.ErrorStyle;
                if (es != null)
                {
                    // The error style's BorderBrush becomes the tooltip background, which matches
                    // the error border color around the cell.
                    if (es.BorderBrush != null)
                    {
                        tt.Background = es.BorderBrush;
                    }
                    if (es.FontSize != null)
                    {
                        tt.FontSize = es.FontSize.Value;
                    }
                    if (es.FontFamily != null)
                    {
                        tt.FontFamily = es.FontFamily;
                    }
                }
                cell.SetValue(ToolTipService.ToolTipProperty, tt);
            }
        }

        #endregion
    }
}
