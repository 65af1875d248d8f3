using C1.Win.C1FlexGrid;
using Xunit;

public class NodeCellRangeTests
{
    [Fact]
    public void ANodesRangeStartsAtTheTreeColumn()
    {
        C1FlexGrid grid = new C1FlexGrid();
        grid.Cols.Count = 4;
        grid.Rows.Count = 3;
        grid[1, 2] = "a";
        grid[2, 2] = "a";
        grid.Subtotal(AggregateEnum.Sum, 0, 2, 3, null);

        CellRange range = grid.Rows[1].Node.GetCellRange();
        Assert.True(range.IsValid);
        Assert.Equal(0, range.c1);

        grid.Tree.Column = 2;
        range = grid.Rows[1].Node.GetCellRange();
        Assert.Equal(2, range.c1);
        Assert.Equal(3, range.c2);
        Assert.Equal(3, range.r2);
    }
}
