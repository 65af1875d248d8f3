/*
 * Checks that in ListBox selection mode, a row picked with Ctrl+click remains the cursor row after
 * a sort moves it to a new index.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Xunit;

public class GridSelectionTests : IDisposable
{
    class ClickGrid : C1FlexGrid
    {
        public void CtrlClick(int row, int col)
        {
            // The click lands 3 pixels inside the cell's rectangle, so it hits that cell and not a
            // border.
            Rectangle rc = GetCellRect(row, col, false);
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, rc.X + 3, rc.Y + 3, 0);
            // The Control key goes down before the mouse events, so the grid treats the click as a
            // Ctrl+click.
            OnKeyDown(new KeyEventArgs(Keys.ControlKey | Keys.Control));
            OnMouseDown(e);
            OnMouseUp(e);
        }
    }

    readonly Form _form = new Form { Width = 400, Height = 300 };
    readonly ClickGrid _grid = new ClickGrid { Dock = DockStyle.Fill };

    public GridSelectionTests()
    {
        _form.Controls.Add(_grid);
        _form.Show();
    }

    public void Dispose()
    {
        _form.Dispose();
    }

    [Fact]
    public void ARowPickedWithCtrlInListBoxModeStaysTheCursorRowWhenSorted()
    {
        _grid.Cols.Count = 2;
        _grid.Rows.Count = 5;
        _grid[1, 1] = "d";
        _grid[2, 1] = "c";
        _grid[3, 1] = "b";
        _grid[4, 1] = "a";
        _grid.SelectionMode = SelectionModeEnum.ListBox;
        _grid.CtrlClick(3, 1);
        Assert.Equal(3, _grid.Row);

        _grid.Sort(SortFlags.Ascending, 1);
        // "b" starts at row 3; after an ascending sort it sits elsewhere, so Row must follow the
        // data and not the index.
        Assert.Equal("b", _grid[_grid.Row, 1]);
    }
}
