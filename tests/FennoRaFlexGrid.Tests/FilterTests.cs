/*
 * Tests the grid's column filters. A Condition applies one operator, first converting its
 * parameter to the value's type and falling back to case-insensitive text. ConditionFilter joins
 * two conditions with "and" or "or", and ignores any condition that has no operator. ValueFilter
 * passes only listed values and lets nulls through by listing null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using FennoRa.FlexGrid;
using Xunit;

public class FilterTests
{
    public FilterTests()
    {
        // xUnit runs the constructor before each test, so "2014-01-05" and numbers parse the same
        // on any machine.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
    }

    static Condition Cond(ConditionOperator op, object parameter)
    {
        return new Condition { Operator = op, Parameter = parameter };
    }

    [Fact]
    public void ComparisonsConvertTheParameterToTheValueType()
    {
        // the editor may leave the typed text as it is: "10" still compares as a number
        Assert.True(Cond(ConditionOperator.IsGreaterThan, "10").Apply(11));
        Assert.False(Cond(ConditionOperator.IsGreaterThan, "10").Apply(9));
        Assert.True(Cond(ConditionOperator.IsLessThanOrEqualTo, 10.0).Apply(10));
        // The date text is converted to DateTime before the ≥ comparison.
        Assert.True(Cond(ConditionOperator.IsGreaterThanOrEqualTo, "2014-01-05").Apply(new DateTime(2014, 1, 5)));
        // Enum text is parsed without regard to case.
        Assert.True(Cond(ConditionOperator.Equals, "friday").Apply(DayOfWeek.Friday));
        // The decimal 3 is compared with the int 4 as numbers, so they are unequal.
        Assert.True(Cond(ConditionOperator.DoesNotEqual, 3m).Apply(4));
        // a parameter that can't be converted compares as text
        Assert.True(Cond(ConditionOperator.IsLessThan, "x").Apply(5));
        Assert.True(Cond(ConditionOperator.Equals, "ABC").Apply("abc"));
    }

    [Fact]
    public void TextOperatorsIgnoreCaseAndTreatNullAsEmpty()
    {
        Assert.True(Cond(ConditionOperator.Contains, "ORA").Apply("Fennora"));
        Assert.True(Cond(ConditionOperator.BeginsWith, "fen").Apply("Fennora"));
        Assert.True(Cond(ConditionOperator.EndsWith, "RA").Apply("Fennora"));
        Assert.False(Cond(ConditionOperator.DoesNotContain, "nn").Apply("Fennora"));
        // The number is turned into the text "3125", which contains "12".
        Assert.True(Cond(ConditionOperator.Contains, "12").Apply(3125));
        // Null reads as "", which does not contain "a".
        Assert.True(Cond(ConditionOperator.DoesNotContain, "a").Apply(null));
    }

    [Fact]
    public void NullEqualsOnlyNullAndIsNeverOrdered()
    {
        Assert.True(Cond(ConditionOperator.Equals, null).Apply(null));
        // DBNull counts as null.
        Assert.True(Cond(ConditionOperator.Equals, null).Apply(DBNull.Value));
        Assert.False(Cond(ConditionOperator.Equals, null).Apply(0));
        Assert.True(Cond(ConditionOperator.DoesNotEqual, 5).Apply(null));
        // Ordering is false whenever either side is null.
        Assert.False(Cond(ConditionOperator.IsLessThan, 5).Apply(null));
        Assert.False(Cond(ConditionOperator.IsGreaterThan, null).Apply(5));
    }

    [Fact]
    public void ConditionsJoinWithAndOrOrAndInactiveOnesTakeNoPart()
    {
        // A filter with no operators set is inactive and passes every value.
        var f = new ConditionFilter(typeof(int));
        Assert.False(f.IsActive);
        Assert.True(f.Apply(-100));

        f.Condition1.Operator = ConditionOperator.IsGreaterThan;
        f.Condition1.Parameter = 10;
        f.AndConditions = false; // one active condition decides alone, even joined with "or"
        Assert.False(f.Apply(5));
        Assert.True(f.Apply(15));

        f.Condition2.Operator = ConditionOperator.IsLessThan;
        f.Condition2.Parameter = 20;
        f.AndConditions = true;
        // "And" keeps only 10 < v < 20, while "or" keeps all three values, since each is above 10
        // or below 20.
        Assert.Equal(new[] { 15 }, new[] { 5, 15, 25 }.Where(v => f.Apply(v)));
        f.AndConditions = false;
        Assert.Equal(new[] { 5, 15, 25 }, new[] { 5, 15, 25 }.Where(v => f.Apply(v)));

        f.Clear();
        Assert.False(f.IsActive);
        // Clear also resets the join to "and".
        Assert.True(f.AndConditions);
        Assert.True(f.Apply(-100));
    }

    [Fact]
    public void ValueListPassesListedValuesAndNullsThroughTheMarker()
    {
        var f = new ValueFilter(typeof(string));
        Assert.True(f.Apply("anything"));
        Assert.Empty(f.Values.Cast<object>()); // the editor enumerates it unchecked

        // Listing null lets both null and DBNull through, while matching of strings is
        // case-sensitive.
        f.Values = new object[] { "red", null };
        Assert.True(f.IsActive);
        Assert.True(f.Apply("red"));
        Assert.False(f.Apply("Red"));
        Assert.True(f.Apply(null));
        Assert.True(f.Apply(DBNull.Value));

        f.Values = new object[0]; // nothing ticked filters nothing
        Assert.False(f.IsActive);
        Assert.True(f.Apply("blue"));

        f.Values = new object[] { 1, 2 };
        // Clear drops the listed values, so 3 passes.
        f.Clear();
        Assert.True(f.Apply(3));
    }
}
