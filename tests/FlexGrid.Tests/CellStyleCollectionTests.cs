using C1.Win.C1FlexGrid;
using Xunit;

public class CellStyleCollectionTests
{
    [Fact]
    public void ACollectionWithoutAGridRemovesAndClearsItsOwnStyles()
    {
        CellStyleCollection styles = new CellStyleCollection("");
        int builtIn = styles.Count;
        styles.Add("Red");
        styles.Remove("Red");
        Assert.False(styles.Contains("Red"));

        styles.Add("Blue");
        styles.Clear();
        Assert.Equal(builtIn, styles.Count);
    }
}
