/*
 * Tests C1DataGridFilterHelper.Matches, which decides whether one value passes a filter state, and
 * DataGridTextFilterHelper.BuildFilterState, which turns typed filter-row text into a state. The
 * filter type decides how a condition compares: as text, number, date, set of values or attribute,
 * so the same operation can match differently. The last two tests show that a combo column's state
 * holds the keys of the matching display names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using FennoRa.DataGrid;
using FennoRa.DataGrid.Filters;
using Xunit;

namespace FennoRaDataGrid.Tests
{
    /// <summary>
    /// The filters' value tests: whether a value passes a column's filter state, as the grid tests
    /// its items, and the states that part 072's filter row builds from typed text.
    /// </summary>
    public class FilterTests
    {
        /// <summary>
        /// Takes a flat list of operation–value pairs, where a combination may come before an
        /// operation; a pair without one is joined by And. For example, (More, 10, Less, 20, Or,
        /// Equals, 99) yields three conditions: And &gt;10, And &lt;20, Or =99.
        /// </summary>
        private static DataGridFilterState State(DataGridFilterType type, params object[] operationsAndValues)
        {
            var infos = new List<DataGridFilterInfo>();
            for (int i = 0; i < operationsAndValues.Length; i += 2)
            {
                var combination = DataGridFilterCombination.And;
                var operation = operationsAndValues[i];
                if (operation is DataGridFilterCombination)
                {
                    combination = (DataGridFilterCombination)operation;
                    // Skips past the combination so that i points at the operation and i + 1 at
                    // its value.
                    operation = operationsAndValues[++i];
                }
                infos.Add(new DataGridFilterInfo { FilterType = type, FilterOperation = (DataGridFilterOperation)operation, Value = operationsAndValues[i + 1], FilterCombination = combination });
            }
            return new DataGridFilterState { FilterInfo = infos };
        }

        private static bool Passes(object value, DataGridFilterState state)
        {
            return C1DataGridFilterHelper.Matches(value, state);
        }

        [Fact]
        public void TextConditionsIgnoreCase()
        {
            Assert.True(Passes("Hamburg", State(DataGridFilterType.Text, DataGridFilterOperation.Contains, "BURG")));
            Assert.True(Passes("Hamburg", State(DataGridFilterType.Text, DataGridFilterOperation.StartsWith, "ham")));
            Assert.False(Passes("Hamburg", State(DataGridFilterType.Text, DataGridFilterOperation.EndsWith, "ham")));
            Assert.True(Passes("Hamburg", State(DataGridFilterType.Text, DataGridFilterOperation.NotEquals, "Bremen")));
            // The number 1234 is tested as its text, and Undefined passes it because it contains
            // "23".
            Assert.True(Passes(1234, State(DataGridFilterType.Text, DataGridFilterOperation.Undefined, "23")));
            // A null value fails Equals.
            Assert.False(Passes(null, State(DataGridFilterType.Text, DataGridFilterOperation.Equals, "x")));
        }

        [Fact]
        public void NumberAndDateConditionsCompareAsNumbersAndDates()
        {
            Assert.True(Passes(12, State(DataGridFilterType.Number, DataGridFilterOperation.More, 9.5)));
            // A decimal 9 compares numerically against the double 9.5 and falls short.
            Assert.False(Passes(9m, State(DataGridFilterType.Number, DataGridFilterOperation.MoreOrEquals, 9.5)));
            Assert.True(Passes(10, State(DataGridFilterType.Number, DataGridFilterOperation.Equals, 10.0)));
            // Text that is no number fails Less yet passes NotEquals.
            Assert.False(Passes("abc", State(DataGridFilterType.Number, DataGridFilterOperation.Less, 3)));
            Assert.True(Passes("abc", State(DataGridFilterType.Number, DataGridFilterOperation.NotEquals, 3)));
            Assert.True(Passes(new DateTime(2014, 3, 1), State(DataGridFilterType.DateTime, DataGridFilterOperation.Less, new DateTime(2014, 3, 2))));
        }

        [Fact]
        public void ConditionsJoinInOrderByTheirCombination()
        {
            // > 10 and < 20, or = 99
            var state = State(DataGridFilterType.Number, DataGridFilterOperation.More, 10, DataGridFilterOperation.Less, 20, DataGridFilterCombination.Or, DataGridFilterOperation.Equals, 99);
            // Conditions join left to right: 15 passes both bounds, 99 passes through the Or, and
            // 25 fails all. A null state lets everything pass.
            Assert.True(Passes(15, state));
            Assert.True(Passes(99, state));
            Assert.False(Passes(25, state));
            Assert.True(Passes(25, null));
        }

        [Fact]
        public void AListValueIsASetOfValues()
        {
            var values = new List<object> { 1, "two", null };
            // Set membership ignores integer types, so 1L matches 1, and a null in the list
            // matches a null value.
            Assert.True(Passes(1L, State(DataGridFilterType.Values, DataGridFilterOperation.ContainsDistinct, values)));
            Assert.True(Passes(null, State(DataGridFilterType.Values, DataGridFilterOperation.IsOneOf, values)));
            // A list under a Text filter does not make EqualsTo a set test, while Values with
            // NotEquals passes anything outside the set.
            Assert.False(Passes("three", State(DataGridFilterType.Text, DataGridFilterOperation.EqualsTo, values)));
            Assert.True(Passes("three", State(DataGridFilterType.Values, DataGridFilterOperation.NotEquals, values)));
            // DBNull counts as Null for the attribute filter.
            Assert.True(Passes(DBNull.Value, State(DataGridFilterType.Attributes, DataGridFilterOperation.Null, null)));
            Assert.True(Passes("", State(DataGridFilterType.Attributes, DataGridFilterOperation.EmptyString, null)));
        }

        public class Color
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        [Fact]
        public void TheFilterRowFiltersATextColumnByItsTextAndAComboColumnByTheKeysOfMatchingNames()
        {
            var text = new DataGridTextColumn { Binding = new Binding("Name") };
            // Empty text builds no state.
            Assert.Null(DataGridTextFilterHelper.BuildFilterState(text, ""));
            // The operation is attached to the column, and BuildFilterState reads it from there;
            // the typed text is kept as the state's Tag.
            DataGridFilterRow.SetFilterOperation(text, DataGridFilterOperation.StartsWith);
            var state = DataGridTextFilterHelper.BuildFilterState(text, "re");
            Assert.Equal("re", state.Tag);
            Assert.True(Passes("Red", state));
            Assert.False(Passes("Green", state));

            var colors = new[] { new Color { Id = 1, Name = "Red" }, new Color { Id = 2, Name = "Green" }, new Color { Id = 3, Name = "Dark red" } };
            var combo = new DataGridComboBoxColumn { Binding = new Binding("ColorId"), ItemsSource = colors, DisplayMemberPath = "Name", SelectedValuePath = "Id" };
            // The text is matched case-insensitively against each color's Name, and the state
            // keeps the Ids of the matches: Red and Dark red give 1 and 3.
            state = DataGridTextFilterHelper.BuildFilterState(combo, "RED");
            Assert.Equal(new object[] { 1, 3 }, ((IEnumerable<object>)state.FilterInfo[0].Value).ToArray());
            Assert.True(Passes(3, state));
            Assert.False(Passes(2, state));
        }

        [Fact]
        public void AComboColumnFilteredForNamesNotContainingTheTextKeepsOnlyTheOthers()
        {
            var colors = new[] { new Color { Id = 1, Name = "Red" }, new Color { Id = 2, Name = "Green" }, new Color { Id = 3, Name = "Dark red" } };
            var combo = new DataGridComboBoxColumn { Binding = new Binding("ColorId"), ItemsSource = colors, DisplayMemberPath = "Name", SelectedValuePath = "Id" };
            DataGridFilterRow.SetFilterOperation(combo, DataGridFilterOperation.NotContains);

            // NotContains picks the keys of names without "red", so only Green's 2 remains, as a
            // list of kept keys.
            var state = DataGridTextFilterHelper.BuildFilterState(combo, "red");

            Assert.Equal(new object[] { 2 }, ((IEnumerable<object>)state.FilterInfo[0].Value).ToArray());
        }
    }
}
