/*
 * Exercises a data grid hosted in a form: cell data coercion, column removal, sorting, subtotal
 * nodes and their tree ranges, in-cell editing, table binding, filtering, text save and load, hit
 * testing, painting, row dragging, column clearing and scroll bars. xUnit creates a new instance
 * for each test, so every test gets a fresh form and grid, and Dispose releases them afterwards.
 * Fill lays out (region, amount) pairs under a header row. CloseMessageBoxes runs an action while
 * a timer closes any modal dialog it raises. Parallel runs are turned off because several tests
 * show forms and poll Application.OpenForms, which the whole process shares.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FlexGridTests : IDisposable
{
    /// <summary>
    /// The grid fills this form. Tests that need an on-screen grid show the form, and disposing the
    /// form also disposes the grid it contains.
    /// </summary>
    readonly Form _form = new Form { Width = 400, Height = 300 };
    readonly C1FlexGrid _grid = new C1FlexGrid { Dock = DockStyle.Fill };

    public FlexGridTests()
    {
        _form.Controls.Add(_grid);
    }

    public void Dispose()
    {
        _form.Dispose();
    }

    // a grid of rows (region, amount) under a header row
    void Fill(params object[] cells)
    {
        // Row 0 and column 0 stay as headers, so values go to columns 1 and 2. For example,
        // Fill("b", 2, "c", 3) makes 1 + 4 / 2 = 3 rows, and cells[2] = "c" lands at row 1 + 2 / 2
        // = 2, column 1 + 2 % 2 = 1.
        _grid.Cols.Count = 3;
        _grid.Rows.Count = 1 + cells.Length / 2;
        // Typing the amount column as int makes text written to it be converted or rejected, as
        // the first test checks.
        _grid.Cols[2].DataType = typeof(int);
        for (int i = 0; i < cells.Length; i++)
        {
            _grid[1 + i / 2, 1 + i % 2] = cells[i];
        }
    }

    static DataTable Table()
    {
        DataTable table = new DataTable();
        table.Columns.Add("Name", typeof(string));
        table.Columns.Add("Amount", typeof(int));
        table.Rows.Add("a", 1);
        table.Rows.Add("b", 2);
        return table;
    }

    // closes the message boxes that open while the action runs and returns their captions
    static List<string> CloseMessageBoxes(Action action)
    {
        List<string> captions = new List<string>();
        // A Windows Forms timer raises Tick on the UI thread, so it can only fire while a modal
        // dialog's message loop is running inside action(). Captions are collected in the order
        // the dialogs were closed.
        using (Timer timer = new Timer { Interval = 200 })
        {
            timer.Tick += delegate
            {
                // The collection is copied first because closing a form removes it from OpenForms
                // during the loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (f.Modal)
                    {
                        captions.Add(f.Text);
                        f.Close();
                    }
                }
            };
            timer.Start();
            action();
        }
        return captions;
    }

    [Fact]
    public void CellsHoldTheirDataCoercedToTheColumnType()
    {
        Fill("North", 5);
        Assert.Equal("North", _grid.GetData(1, 1));
        // "12" is converted to the column's int type; "twelve" cannot be converted, so SetData
        // returns false and the cell keeps 12.
        Assert.True(_grid.SetData(1, 2, "12"));
        Assert.Equal(12, _grid.GetData(1, 2));
        Assert.False(_grid.SetData(1, 2, "twelve"));
        Assert.Equal(12, _grid[1, 2]);
        Assert.Equal("12", _grid.GetDataDisplay(1, 2));
    }

    [Fact]
    public void RemovingAColumnRangeKeepsEachCellWithItsColumn()
    {
        _grid.Cols.Count = 5;
        _grid.Rows.Count = 2;
        for (int c = 1; c < 5; c++)
            _grid[1, c] = "c" + c;

        // Removing columns 1 and 2 shifts c3 and c4 left into columns 1 and 2. The appended column
        // then becomes index 3 and starts empty.
        _grid.Cols.RemoveRange(1, 2);
        Assert.Equal("c3", _grid[1, 1]);
        Assert.Equal("c4", _grid[1, 2]);

        _grid.Cols.Add();
        Assert.Null(_grid[1, 3]);
        _grid[1, 3] = "new";
        Assert.Equal("c3", _grid[1, 1]);
    }

    [Fact]
    public void SortingAColumnOrdersItsRowsBothWays()
    {
        // The rows b, c, a sort ascending on column 1 to a, b, c, and each amount moves with its
        // row, so row 1 now holds 1.
        Fill("b", 2, "c", 3, "a", 1);
        _grid.Sort(SortFlags.Ascending, 1);
        Assert.Equal(new object[] { "a", "b", "c" }, new[] { _grid[1, 1], _grid[2, 1], _grid[3, 1] });
        Assert.Equal(1, _grid[1, 2]);
        _grid.Sort(SortFlags.Descending, 2);
        Assert.Equal(new object[] { 3, 2, 1 }, new[] { _grid[1, 2], _grid[2, 2], _grid[3, 2] });
    }

    [Fact]
    public void SubtotalsInsertANodePerGroupAndAggregatesSkipThem()
    {
        Fill("a", 1, "a", 2, "b", 4);
        _grid.Tree.Column = 1;
        // Grouping on column 1 and summing column 2 puts one node above each group: header, Total
        // a, a, a, Total b, b gives 6 rows. The a node sums 1 + 2 = 3 and the b node at row 4
        // holds 4.
        _grid.Subtotal(AggregateEnum.Sum, 0, 1, 2, "Total {0}");
        Assert.Equal(6, _grid.Rows.Count);
        Assert.True(_grid.Rows[1].IsNode);
        Assert.Equal("Total a", _grid[1, 1]);
        Assert.Equal(3.0, Convert.ToDouble(_grid[1, 2]));
        Assert.Equal(4.0, Convert.ToDouble(_grid[4, 2]));
        // Rows 1 to 5 of column 2 without the node rows add up to 1 + 2 + 4 = 7.
        Assert.Equal(7.0, _grid.Aggregate(AggregateEnum.Sum, 1, 2, 5, 2, AggregateFlags.ExcludeNodes));

        _grid.Subtotal(AggregateEnum.Clear);
        Assert.Equal(4, _grid.Rows.Count);
        // A total column of 9 lies outside the three columns and throws.
        Assert.Throws<ArgumentException>(() => _grid.Subtotal(AggregateEnum.Sum, 0, 1, 9, null));
    }

    [Fact]
    public void CollapsingANodeHidesItsChildrenUntilExpanded()
    {
        Fill("a", 1, "a", 2, "b", 4);
        _grid.Tree.Column = 1;
        _grid.Subtotal(AggregateEnum.Sum, 0, 1, 2, null);
        Node node = _grid.Rows[1].Node;
        // The a node owns rows 2 and 3. Row 4 is the next group's node, so it stays visible.
        node.Collapsed = true;
        Assert.False(_grid.Rows[2].Visible);
        Assert.False(_grid.Rows[3].Visible);
        Assert.True(_grid.Rows[4].Visible);
        node.Expanded = true;
        Assert.True(_grid.Rows[2].Visible);
    }

    [Fact]
    public void ANodesRangeStartsAtTheTreeColumn()
    {
        Fill("a", 1, "a", 2);
        _grid.Subtotal(AggregateEnum.Sum, 0, 1, 2, null);
        // Before Tree.Column is set, the node's range starts at column 0. With Tree.Column set to
        // 1 it covers columns 1 to 2 and rows 1 to 3, the node plus its two children.
        CellRange range = _grid.Rows[1].Node.GetCellRange();
        Assert.True(range.IsValid);
        Assert.Equal(0, range.c1);

        _grid.Tree.Column = 1;
        range = _grid.Rows[1].Node.GetCellRange();
        Assert.Equal(1, range.c1);
        Assert.Equal(2, range.c2);
        Assert.Equal(3, range.r2);
    }

    [Fact]
    public void TheEditorWritesItsTextIntoTheCell()
    {
        Fill("a", 1);
        _form.Show();
        Assert.True(_grid.StartEditing(1, 2));
        Assert.IsAssignableFrom<TextBox>(_grid.Editor);
        _grid.Editor.Text = "42";
        // Committing the edit converts the text "42" to int and removes the editor.
        // FinishEditing(true) below cancels instead, so "7" is discarded.
        Assert.True(_grid.FinishEditing());
        Assert.Null(_grid.Editor);
        Assert.Equal(42, _grid[1, 2]);

        _grid.StartEditing(1, 2);
        _grid.Editor.Text = "7";
        _grid.FinishEditing(true);
        Assert.Equal(42, _grid[1, 2]);
    }

    [Fact]
    public void ATableBindsItsColumnsAndRowsBothWays()
    {
        DataTable table = Table();
        // The grid gets a header row plus the two table rows, and its columns take the field
        // names. Writing to a grid cell goes back to the table converted to int, and a row added
        // to the table shows up in the grid.
        _grid.DataSource = table;
        Assert.Equal(3, _grid.Rows.Count);
        Assert.Equal("Amount", _grid.Cols[2].Name);
        Assert.Equal(2, _grid[2, 2]);
        _grid[1, 2] = "5";
        Assert.Equal(5, table.Rows[0]["Amount"]);
        table.Rows.Add("c", 3);
        Assert.Equal(4, _grid.Rows.Count);
        Assert.Equal("c", _grid[3, 1]);
    }

    [Fact]
    public void ColumnsKeptOffAutoGenerationShowTheFieldsTheyName()
    {
        DataTable table = Table();
        _grid.AutoGenerateColumns = false;
        // With column generation off, only the layout given here is used: the fixed column plus a
        // column bound to Amount, with a default width of 85.
        _grid.ColumnInfo = "2,1,0,0,0,85,Columns:1{Name:\"Amount\";Caption:\"Sum\";DataType:System.Int32;}\t";
        _grid.DataSource = table;
        Assert.Equal(2, _grid.Cols.Count);
        Assert.Equal(85, _grid.Cols.DefaultSize);
        Assert.Equal(1, _grid[1, 1]);
        Assert.Contains("Caption:\"Sum\";DataType:System.Int32;", _grid.ColumnInfo);
    }

    [Fact]
    public void TheFindFilterMatchesTextAndSelectedRowsKnowTheirGrid()
    {
        Fill("North", 1, "South", 2);
        ConditionFilter filter = new ConditionFilter();
        // "ort" matches North but not South. "SOUTH" matching "South" shows that the comparison
        // ignores case.
        filter.Condition1.Operator = ConditionOperator.Contains;
        filter.Condition1.Parameter = "ort";
        Assert.True(filter.Apply(_grid[1, 1]));
        Assert.False(filter.Apply(_grid[2, 1]));
        filter.Condition1.Parameter = "SOUTH";
        Assert.True(filter.Apply(_grid[2, 1]));

        // In ListBox mode a row can be selected by itself, so Rows.Selected holds only row 2.
        _grid.SelectionMode = SelectionModeEnum.ListBox;
        _grid.Rows[2].Selected = true;
        Row row = _grid.Rows.Selected.Cast<Row>().Single();
        Assert.Same(_grid, row.Grid);
        Assert.Equal(2, row[2]);
    }

    [Fact]
    public void SavedTextLoadsBackWithQuotesAndSeparators()
    {
        // The first value contains a comma and quotes, so it only loads back intact if the comma
        // format quotes and escapes it.
        Fill("a, \"b\"", 1, "c", 2);
        string file = Path.GetTempFileName();
        try
        {
            _grid.SaveGrid(file, FileFormatEnum.TextComma);
            C1FlexGrid copy = new C1FlexGrid();
            // The copy is set up like Fill, with an int column 2, so "2" loads back as the number
            // 2.
            copy.Cols.Count = 3;
            copy.Rows.Count = 1;
            copy.Cols[2].DataType = typeof(int);
            copy.LoadGrid(file, FileFormatEnum.TextComma);
            Assert.Equal(3, copy.Rows.Count);
            Assert.Equal("a, \"b\"", copy[1, 1]);
            Assert.Equal(2, copy[2, 2]);
            Assert.Throws<ArgumentException>(() => copy.LoadGrid(file, (FileFormatEnum)9));
        }
        finally
        {
            // Deleting the file in finally removes it even when an assertion fails.
            File.Delete(file);
        }
    }

    [Fact]
    public void HitTestFindsTheCellOrHeaderUnderAPoint()
    {
        Fill("a", 1);
        _form.Show();
        Rectangle rc = _grid.GetCellRect(1, 2, false);
        // A point 3 pixels inside a cell's rectangle resolves to that cell. A point 30 pixels
        // below the last row falls on empty space and gives None.
        HitTestInfo hit = _grid.HitTest(rc.X + 3, rc.Y + 3);
        Assert.Equal(HitTestTypeEnum.Cell, hit.Type);
        Assert.Equal(1, hit.Row);
        Assert.Equal(2, hit.Column);
        rc = _grid.GetCellRect(0, 1, false);
        Assert.Equal(HitTestTypeEnum.ColumnHeader, _grid.HitTest(rc.X + 3, rc.Y + 3).Type);
        Assert.Equal(HitTestTypeEnum.None, _grid.HitTest(rc.X + 3, _grid.Rows[1].Bottom + 30).Type);
    }

    [Fact]
    public void TheDesignerAddsTheAboutVerbAndNagsOnceWithoutALicence()
    {
        using (DesignSurface surface = new DesignSurface(typeof(Form)))
        {
            IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
            C1FlexGrid grid = null;
            // Creating the grid on a design surface opens exactly one About dialog, which is
            // closed so the call can return.
            List<string> boxes = CloseMessageBoxes(() => grid = (C1FlexGrid)host.CreateComponent(typeof(C1FlexGrid)));
            Assert.Equal(new[] { "About C1FlexGrid" }, boxes);
            Assert.Equal(string.Empty, grid.LicensingInformation.LicenseToken);

            DesignerVerb about = host.GetDesigner(grid).Verbs.Cast<DesignerVerb>().Single();
            Assert.Equal("About C1FlexGrid...", about.Text);
            Assert.Equal(new[] { "About C1FlexGrid" }, CloseMessageBoxes(() => about.Invoke()));
        }
    }

    // a grid that paints into a given graphics and takes mouse events from the test
    class InputGrid : C1FlexGrid
    {
        /// <summary>
        /// OnPaint is called directly with the whole client area, so the grid draws into any
        /// Graphics, such as a bitmap, without being shown. Mouse uses kind 0 for down, 1 for move
        /// and 2 for up; any other kind does nothing.
        /// </summary>
        public void PaintTo(Graphics g) { OnPaint(new PaintEventArgs(g, new Rectangle(Point.Empty, Size))); }
        public void Mouse(int kind, int x, int y)
        {
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
            if (kind == 0) OnMouseDown(e);
            if (kind == 1) OnMouseMove(e);
            if (kind == 2) OnMouseUp(e);
        }
    }

    [Fact]
    public void ADottedBorderPaintsInItsOwnColorWithGaps()
    {
        InputGrid grid = new InputGrid { Size = new Size(200, 100) };
        grid.Cols.Count = 2;
        grid.Rows.Count = 2;
        grid.Styles.Normal.Border.Style = BorderStyleEnum.Dotted;
        grid.Styles.Normal.Border.Color = Color.Red;
        Rectangle rc = grid.GetCellRect(1, 1, false);
        using (Bitmap bmp = new Bitmap(200, 100))
        {
            using (Graphics g = Graphics.FromImage(bmp))
                grid.PaintTo(g);
            int red = 0;
            // This walks the cell's right edge. A dotted line has some red pixels but not all, so
            // the count must fall between 2 and the height minus 3.
            for (int y = rc.Top; y < rc.Bottom - 1; y++)
                if (bmp.GetPixel(rc.Right - 1, y).ToArgb() == Color.Red.ToArgb())
                    red++;
            Assert.InRange(red, 2, rc.Height - 3);
        }
    }

    [Fact]
    public void ARowThatHasNowhereToGoStaysWhenReleasedAfterTheDragStarts()
    {
        InputGrid grid = new InputGrid { Dock = DockStyle.Fill };
        _form.Controls.Remove(_grid);
        _form.Controls.Add(grid);
        _form.Show();
        grid.Cols.Count = 2;
        grid.Rows.Count = 4;
        grid.AllowDragging = AllowDraggingEnum.Rows;
        grid[1, 1] = "a";
        grid[2, 1] = "b";
        grid[3, 1] = "c";
        // Only row 2 can be dragged. It is pressed in the fixed column and released 17 pixels
        // lower, over the fixed row 3, so the order must stay a, b, c.
        grid.Rows[1].AllowDragging = false;
        grid.Rows[3].AllowDragging = false;
        Rectangle rc = grid.GetCellRect(2, 0, false);
        grid.Mouse(0, rc.X + 3, rc.Y + 3);
        grid.Capture = true;
        grid.Mouse(1, rc.X + 3, rc.Y + 20);
        grid.Mouse(2, rc.X + 3, rc.Y + 20);
        Assert.Equal(new object[] { "a", "b", "c" }, new[] { grid[1, 1], grid[2, 1], grid[3, 1] });
    }

    [Fact]
    public void ClearingAColumnsDataKeepsItHiddenAndSized()
    {
        Fill("a", 1);
        _grid.Cols[2].Width = 33;
        _grid.Cols[2].Visible = false;
        // Clearing only content and user data keeps the column's visibility and width.
        // ClearFlags.All below also resets visibility.
        _grid.Cols[2].Clear(ClearFlags.Content | ClearFlags.UserData);
        Assert.False(_grid.Cols[2].Visible);
        Assert.Equal(33, _grid.Cols[2].Width);
        _grid.Cols[2].Clear(ClearFlags.All);
        Assert.True(_grid.Cols[2].Visible);
    }

    [Fact]
    public void OnlyTheAllowedScrollBarShows()
    {
        _form.Show();
        // With 30 columns and 50 rows, the grid overflows the 400 by 300 form both ways, so each
        // scroll bar shows only because ScrollBars allows it.
        _grid.Cols.Count = 30;
        _grid.Rows.Count = 50;
        _grid.ScrollBars = ScrollBars.Horizontal;
        Assert.True(_grid.Controls.OfType<HScrollBar>().Single().Visible);
        Assert.False(_grid.Controls.OfType<VScrollBar>().Single().Visible);
        _grid.ScrollBars = ScrollBars.Vertical;
        Assert.False(_grid.Controls.OfType<HScrollBar>().Single().Visible);
        Assert.True(_grid.Controls.OfType<VScrollBar>().Single().Visible);
    }

    [Fact]
    public void AWrongLicenceTokenShowsTheEvaluationMessage()
    {
        // Setting a token that is not a valid key opens one message box, and the test checks its
        // caption.
        List<string> boxes = CloseMessageBoxes(() => _grid.LicensingInformation.LicenseToken = "not a key");
        Assert.Equal(new[] { "C1.Win.C1FlexGrid.2" }, boxes);
    }
}
