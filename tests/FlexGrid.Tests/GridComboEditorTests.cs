using System;
using System.Collections;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Xunit;

public class GridComboEditorTests : IDisposable
{
    class KeyGrid : C1FlexGrid
    {
        public void Type(char key) { OnKeyPress(new KeyPressEventArgs(key)); }
    }

    readonly Form _form = new Form { Width = 400, Height = 300 };
    readonly KeyGrid _grid = new KeyGrid { Dock = DockStyle.Fill };

    public GridComboEditorTests()
    {
        _form.Controls.Add(_grid);
        _grid.Cols.Count = 3;
        _grid.Rows.Count = 3;
        _form.Show();
    }

    public void Dispose()
    {
        _form.Dispose();
    }

    [Fact]
    public void APickFromADataMapOfNonStringValuesStoresItsKey()
    {
        Hashtable map = new Hashtable();
        map.Add(1, DayOfWeek.Monday);
        map.Add(2, DayOfWeek.Tuesday);
        _grid.Cols[2].DataType = typeof(int);
        _grid.Cols[2].DataMap = map;
        _grid[1, 2] = 1;
        _grid.StartEditing(1, 2);
        ComboBox editor = (ComboBox)_grid.Editor;
        editor.SelectedIndex = editor.Items.IndexOf("Tuesday");
        Assert.True(_grid.FinishEditing());
        Assert.Equal(2, _grid[1, 2]);
    }
}
