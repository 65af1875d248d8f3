/*
 * Tests CellRange as a value type. The constructor takes two corners in any order and exposes the
 * normalised top, bottom, left and right, while equality compares the corners as given. The tests
 * also cover containment of cells and ranges, row-by-row cell enumeration, intersection that falls
 * back to Empty, and validity rules for header ranges and Empty.
 */
using System.Collections.Generic;
using System.Linq;
using FennoRa.FlexGrid;
using Xunit;

public class CellRangeTests
{
    [Fact]
    public void CornersInAnyOrderGiveTheSameBounds()
    {
        // the current cell may be the bottom right corner of an extended selection
        var rng = new CellRange(5, 4, 2, 1);
        // The corners (5, 4) and (2, 1) normalise to rows 2–5 and columns 1–4, which gives spans
        // of 4 and 4 × 4 = 16 cells.
        Assert.Equal(2, rng.TopRow);
        Assert.Equal(5, rng.BottomRow);
        Assert.Equal(1, rng.LeftColumn);
        Assert.Equal(4, rng.RightColumn);
        Assert.Equal(4, rng.RowSpan);
        Assert.Equal(4, rng.ColumnSpan);
        Assert.True(rng.Contains(3, 2));
        Assert.False(rng.Contains(6, 2));
        Assert.True(rng.Contains(new CellRange(2, 1, 3, 4)));
        // Column 0 lies left of column 1, so this range reaches outside.
        Assert.False(rng.Contains(new CellRange(2, 0, 3, 4)));
        Assert.Equal(16, rng.Cells.Count());
        Assert.Equal(new CellRange(2, 1), rng.Cells.First());
        Assert.Equal(new CellRange(2, 2), rng.Cells.Skip(1).First()); // row by row
    }

    [Fact]
    public void IntersectionIsTheOverlapOrEmpty()
    {
        var a = new CellRange(0, 0, 4, 4);
        // b covers rows 3–6 and columns 3–8, so its overlap with a is rows 3–4 and columns 3–4,
        // whichever range is asked.
        var b = new CellRange(6, 3, 3, 8);
        Assert.True(a.Intersects(b));
        Assert.Equal(new CellRange(3, 3, 4, 4), a.Intersection(b));
        Assert.Equal(a.Intersection(b), b.Intersection(a));

        var c = new CellRange(5, 0, 6, 0); // touches a's bottom edge without overlapping
        Assert.False(a.Intersects(c));
        // With no shared row, the result is Empty, whose Cells hold no valid cell.
        Assert.Equal(CellRange.Empty, a.Intersection(c));
        Assert.DoesNotContain(CellRange.Empty.Cells, cell => cell.IsValid);
    }

    [Fact]
    public void WholeRowsAndColumnsAndEmptyAreNotValidCells()
    {
        Assert.False(new CellRange(-1, 2).IsValid); // a column header range
        Assert.False(CellRange.Empty.IsValid);
        Assert.True(new CellRange(0, 0).IsValid);
        Assert.True(new CellRange(3, 3).IsSingleCell);
        // The range spans rows 3–4, so it is not a single cell.
        Assert.False(new CellRange(3, 3, 4, 3).IsSingleCell);

        var rng = new CellRange(1, 1, 4, 4);
        // SetRange with two arguments collapses the range to that one cell and drops its old
        // bounds.
        rng.SetRange(2, 5);
        Assert.Equal(new CellRange(2, 5, 2, 5), rng);
    }

    [Fact]
    public void RangesAreDictionaryKeysByValue()
    {
        // the panels keep their cell elements in a dictionary keyed by merged range
        var cells = new Dictionary<CellRange, string>();
        // Keys compare by corner order rather than by the cells covered, so a reversed range finds
        // nothing.
        cells[new CellRange(1, 2, 3, 2)] = "merged";
        Assert.True(cells.ContainsKey(new CellRange(1, 2, 3, 2)));
        Assert.False(cells.ContainsKey(new CellRange(3, 2, 1, 2))); // same cells, other anchor
        // The two-argument form equals a range whose two corners are the same cell.
        Assert.True(new CellRange(1, 2) == new CellRange(1, 2, 1, 2));
        Assert.True(new CellRange(1, 2) != new CellRange(2, 1));
    }
}
