using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Xunit;

public class ComboEditorMaskTests
{
    [Fact]
    public void AnEditableComboAppliesTheColumnsEditMask()
    {
        using (Form form = new Form())
        {
            C1FlexGrid grid = new C1FlexGrid { Dock = DockStyle.Fill };
            form.Controls.Add(grid);
            grid.Cols.Count = 2;
            grid.Rows.Count = 2;
            grid.Cols[1].ComboList = "|10|20";
            grid.Cols[1].EditMask = "99";
            form.Show();

            Assert.True(grid.StartEditing(1, 1));
            grid.Editor.Text = "4x";
            Assert.Equal("4_", grid.Editor.Text);
        }
    }
}
