/*
 * Checks that a style text written by BuildString parses back to the same font size and style
 * under another culture. Also checks that a CellStyleCollection without a grid removes and clears
 * the styles added to it.
 */
using System.Drawing;
using System.Globalization;
using System.Threading;
using C1.Win.C1FlexGrid;
using Xunit;

public class CellStyleTests
{
    [Fact]
    public void AStyleStringGivesBackTheFontsSizeAndEveryStyleFlag()
    {
        C1FlexGrid grid = new C1FlexGrid();
        CellStyle style = grid.Styles.Add("Saved");
        style.Font = new Font(grid.Font.FontFamily, 9.75f, FontStyle.Bold | FontStyle.Italic);
        string text = style.BuildString();

        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // de-DE uses a comma as its decimal separator, so parsing must read the size regardless of
        // the current culture; the finally restores the thread's culture for the tests that
        // follow.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            CellStyle loaded = grid.Styles.Add("Loaded");
            loaded.ParseString(text);
            Assert.Equal(9.75f, loaded.Font.Size);
            Assert.Equal(FontStyle.Bold | FontStyle.Italic, loaded.Font.Style);
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ACollectionWithoutAGridRemovesAndClearsItsOwnStyles()
    {
        CellStyleCollection styles = new CellStyleCollection("");
        // The count right after construction is taken as the built-in styles, which Clear must
        // leave in place.
        int builtIn = styles.Count;
        styles.Add("Red");
        styles.Remove("Red");
        Assert.False(styles.Contains("Red"));

        styles.Add("Blue");
        styles.Clear();
        Assert.Equal(builtIn, styles.Count);
    }
}
