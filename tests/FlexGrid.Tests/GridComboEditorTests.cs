/*
 * Tests of the grid's combo editor. Each test gets a shown form holding a docked 3x3 grid, which
 * Dispose releases. The tests start and finish edits directly. They send key presses through
 * KeyGrid, and they raise mouse moves on the editor through reflection.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Xunit;

public class GridComboEditorTests : IDisposable
{
    class KeyGrid : C1FlexGrid
    {
        /// <summary>
        /// OnKeyPress is protected, so this subclass exposes it to deliver a typed character as the
        /// keyboard would.
        /// </summary>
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

    // a mouse move over the editor, as the framework raises it
    static void MoveMouseOver(Control editor)
    {
        // OnMouseMove is protected on Control, so it is called through reflection, with no button
        // pressed, at the editor's centre.
        typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(editor, new object[] { new MouseEventArgs(MouseButtons.None, 0, editor.Width / 2, editor.Height / 2, 0) });
    }

    [Fact]
    public void APickFromADataMapOfNonStringValuesStoresItsKey()
    {
        Hashtable map = new Hashtable();
        map.Add(1, DayOfWeek.Monday);
        map.Add(2, DayOfWeek.Tuesday);
        _grid.Cols[2].DataType = typeof(int);
        // The map's keys are ints and its values are DayOfWeek, so the list shows names while the
        // cell must hold keys.
        _grid.Cols[2].DataMap = map;
        _grid[1, 2] = 1;
        _grid.StartEditing(1, 2);
        ComboBox editor = (ComboBox)_grid.Editor;
        editor.SelectedIndex = editor.Items.IndexOf("Tuesday");
        Assert.True(_grid.FinishEditing());
        // Picking "Tuesday" must store its key, 2, and not the shown text.
        Assert.Equal(2, _grid[1, 2]);
    }

    [Fact]
    public void TheListEditorStaysOpenUnderTheMouseAndClosesAfterAPick()
    {
        _grid.Cols[1].ComboList = "one|two";
        _grid.StartEditing(1, 1);
        ComboBox editor = (ComboBox)_grid.Editor;
        MoveMouseOver(editor);
        // A move while the list is open keeps the same editor active.
        Assert.Same(editor, _grid.Editor);

        editor.DroppedDown = true;
        editor.SelectedIndex = 1;
        editor.DroppedDown = false;
        MoveMouseOver(editor);
        // After a pick and the list closing, the next move ends the edit and commits "two".
        Assert.Null(_grid.Editor);
        Assert.Equal("two", _grid[1, 1]);
    }

    [Fact]
    public void ATypedLetterPicksTheFirstItemStartingWithItAndAnEditKeepsTheWholeValue()
    {
        // Both items start with 't', so the typed letter must pick "twoo", the first one, even
        // though "two" is shorter.
        _grid.Cols[1].ComboList = "twoo|two";
        _grid[2, 1] = "two";
        _grid.Select(1, 1);
        _grid.Type('t');
        Assert.True(_grid.FinishEditing());
        Assert.Equal("twoo", _grid[1, 1]);

        _grid.StartEditing(2, 1);
        // Row 2 already holds "two"; finishing without a change must keep it whole rather than
        // complete it to "twoo".
        Assert.True(_grid.FinishEditing());
        Assert.Equal("two", _grid[2, 1]);
    }

    [Fact]
    public void AnEditableComboAppliesTheColumnsEditMask()
    {
        // The leading '|' gives an empty first item, which the test name treats as an editable
        // combo.
        _grid.Cols[1].ComboList = "|10|20";
        _grid.Cols[1].EditMask = "99";
        Assert.True(_grid.StartEditing(1, 1));
        _grid.Editor.Text = "4x";
        // Mask "99" accepts digits only, so 'x' is refused and its slot shows as '_'.
        Assert.Equal("4_", _grid.Editor.Text);
    }
}
