using System.Linq;
using FennoRa.RichTextBox;
using Xunit;

namespace RichTextBox.Tests
{
    public class AlgorithmsTests
    {
        // lines as (top, height), as C1FlowView.GetLinesBetween asks: a query of one point at the
        // top of the second line finds that line
        [Fact]
        public void FindRangeOfOnePointReturnsTheItemStartingThere()
        {
            var lines = new[] { new[] { 0, 5 }, new[] { 5, 5 }, new[] { 10, 5 } };

            var found = Algorithms.FindRange(lines, l => l[0], l => l[0] + l[1], 5, 5);

            Assert.Equal(new[] { 5 }, found.Select(l => l[0]));
        }
    }
}
