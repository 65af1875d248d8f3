/*
 * Checks the grid's aggregates by building rows in the grid's flat layout and computing over
 * either all grid rows or one group's rows, through a column bound to Sale.Amount. Amount is an
 * object so that a row can hold text or NaN, which the numeric aggregates must skip. xUnit builds
 * the fixture afresh for every test.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using FennoRa.DataGrid;
using FennoRa.DataGrid.Summaries;
using Xunit;

namespace FennoRaDataGrid.Tests
{
    /// <summary>
    /// The aggregate functions of part 024 over rows laid out as the grid lays them: a group row
    /// followed by its rows (a sub-group's too), and the grid's rows holding everything.
    /// </summary>
    public class AggregateTests
    {
        public class Sale
        {
            public string Region { get; set; }
            public object Amount { get; set; }
        }

        private static DataGridRow Item(string region, object amount)
        {
            return new DataGridRow { Type = DataGridRowType.Item, DataItem = new Sale { Region = region, Amount = amount } };
        }

        /// <summary>
        /// A sub-group's rows follow the sub-group row, so a group's Rows hold its whole subtree
        /// flattened.
        /// </summary>
        private static DataGridGroupRow Group(object key, params DataGridRow[] rows)
        {
            var group = new DataGridGroupRow { DataItem = key };
            var all = new List<DataGridRow>();
            foreach (var row in rows)
            {
                all.Add(row);
                var sub = row as DataGridGroupRow;
                if (sub != null)
                    all.AddRange(sub.Rows);
            }
            group.Rows.Reset(all);
            return group;
        }

        // North: 10, 20 and (sub-group North/x) 5, "n/a"; South: 7.5, NaN
        private readonly DataGridGroupRow _north;
        private readonly DataGridRowCollection _gridRows = new DataGridRowCollection();
        private readonly DataGridTextColumn _amount = new DataGridTextColumn { Binding = new Binding("Amount") };

        public AggregateTests()
        {
            var sub = Group("x", Item("North", 5), Item("North", "n/a"));
            _north = Group("North", Item("North", 10), Item("North", 20), sub);
            var south = Group("South", Item("South", 7.5), Item("South", double.NaN));
            var rows = new List<DataGridRow> { new DataGridRow { Type = DataGridRowType.Top } };
            foreach (var group in new[] { _north, south })
            {
                rows.Add(group);
                // North's Rows already hold sub-group x and its rows, so each row lands once,
                // right after its group.
                rows.AddRange(group.Rows);
            }
            _gridRows.Reset(rows);
        }

        [Fact]
        public void SumAndAverageSkipValuesThatAreNoNumbers()
        {
            // 10 + 20 + 5 + 7.5 = 42.5, with "n/a" and NaN skipped; North alone gives 35.
            Assert.Equal(42.5, new DataGridAggregateSum().Compute(_gridRows, _amount, true));
            Assert.Equal(35.0, new DataGridAggregateSum().Compute(_north.Rows, _amount, true));
            // The average divides by the four numeric values, not the six items, and with no
            // values it is NaN.
            Assert.Equal(42.5 / 4, new DataGridAggregateAvg().Compute(_gridRows, _amount, true));
            Assert.Equal(double.NaN, new DataGridAggregateAvg().Compute(new DataGridRowCollection(), _amount, true));
        }

        [Fact]
        public void NotRecursiveLeavesTheSubGroupsOut()
        {
            // Without recursion North loses x's 5, leaving 30 from two items. Every grid item sits
            // inside a group, so none is counted at top level.
            Assert.Equal(30.0, new DataGridAggregateSum().Compute(_north.Rows, _amount, false));
            Assert.Equal(2, new DataGridAggregateCount().Compute(_north.Rows, _amount, false));
            Assert.Equal(0, new DataGridAggregateCount().Compute(_gridRows, _amount, false));
        }

        [Fact]
        public void CountMinMaxAndDistinctOverItemRowsOnly()
        {
            // Count takes all six item rows, "n/a" and NaN included. Max and Min skip the text,
            // and Distinct finds North and South.
            Assert.Equal(6, new DataGridAggregateCount().Compute(_gridRows, _amount, true));
            Assert.Equal(20, new DataGridAggregateMax().Compute(_north.Rows, _amount, true));
            Assert.Equal(5, new DataGridAggregateMin().Compute(_north.Rows, _amount, true));
            var regions = new DataGridTextColumn { Binding = new Binding("Region") };
            Assert.Equal(2, new DataGridAggregateDistinct().Compute(_gridRows, regions, true));
        }

        [Fact]
        public void ResultTextFollowsTheFormatAndIsEmptyForABadOne()
        {
            var sum = new DataGridAggregateSum { ResultFormat = "Total: {0}" };
            Assert.Equal("Total: 35", sum.GetResultText(_north.Rows, _amount, true));
            sum.ResultFormat = "{1}";
            // "{1}" names an argument that is not passed, and the text comes back empty instead of
            // an error.
            Assert.Equal("", sum.GetResultText(_north.Rows, _amount, true));
        }
    }
}
