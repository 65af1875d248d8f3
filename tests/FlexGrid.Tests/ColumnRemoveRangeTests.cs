using C1.Win.C1FlexGrid;
using Xunit;

public class ColumnRemoveRangeTests
{
    [Fact]
    public void RemovingAColumnRangeKeepsEachCellWithItsColumn()
    {
        C1FlexGrid grid = new C1FlexGrid();
        grid.Cols.Count = 5;
        grid.Rows.Count = 2;
        for (int c = 1; c < 5; c++)
            grid[1, c] = "c" + c;

        grid.Cols.RemoveRange(1, 2);
        Assert.Equal("c3", grid[1, 1]);
        Assert.Equal("c4", grid[1, 2]);

        grid.Cols.Add();
        Assert.Null(grid[1, 3]);
        grid[1, 3] = "new";
        Assert.Equal("c3", grid[1, 1]);
    }
}
