/*
 * Checks that C1OrderedSet joins touching and overlapping ranges and splits them on removal,
 * reading the result back through Count, enumeration, the position indexer and Contains.
 */
using System.Linq;
using Xunit;

namespace FennoRa.Tests
{
    /// <summary>
    /// The ordered set of indexes that the list selection keeps as ranges.
    /// </summary>
    public class OrderedSetTests
    {
        [Fact]
        public void TouchingAndOverlappingRangesJoin()
        {
            var set = new C1OrderedSet();
            set.AddRange(5, 7);
            set.AddRange(1, 3);
            // Adding 4 closes the gap between 1–3 and 5–7, and 6–9 overlaps, leaving the single
            // range 1–9.
            set.Add(4);
            set.AddRange(6, 9);
            Assert.Equal(9, set.Count);
            Assert.Equal(Enumerable.Range(1, 9), set.ToArray());
        }

        [Fact]
        public void RemovingFromTheMiddleSplitsARange()
        {
            var set = new C1OrderedSet();
            set.AddRange(1, 10);
            set.RemoveRange(4, 6);
            set.Remove(10);
            Assert.Equal(new[] { 1, 2, 3, 7, 8, 9 }, set.ToArray());
            // The indexer counts positions in order: position 3 holds 7, and position 6, past the
            // end, gives −1.
            Assert.Equal(7, set[3]);
            Assert.Equal(-1, set[6]);
            Assert.DoesNotContain(5, set);
            // Removing a range outside the set changes nothing.
            set.RemoveRange(20, 30);
            Assert.Equal(6, set.Count);
        }
    }
}
