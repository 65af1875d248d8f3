using System;

namespace FennoRa.DataGrid
{
    /// <summary>The kind of a row of the grid.</summary>
    public enum DataGridRowType
    {
        /// <summary>A row of a data item.</summary>
        Item,
        /// <summary>The header row of a group of items.</summary>
        Group,
        /// <summary>The row that adds a new item.</summary>
        New,
        /// <summary>A row of the grid's TopRows (a summary or filter row, for example).</summary>
        Top,
        /// <summary>A row of the grid's BottomRows.</summary>
        Bottom
    }

    /// <summary>What a click selects, and whether more than one item can be selected.</summary>
    public enum DataGridSelectionMode
    {
        None,
        SingleCell,
        SingleRow,
        SingleColumn,
        SingleRange,
        MultiRow,
        MultiColumn,
        MultiRange
    }

    /// <summary>Which headers the grid shows.</summary>
    [Flags]
    public enum DataGridHeadersVisibility
    {
        None = 0,
        Column = 1,
        Row = 2,
        All = Column | Row
    }

    /// <summary>Which grid lines the grid draws between the cells.</summary>
    [Flags]
    public enum DataGridGridLinesVisibility
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2,
        All = Horizontal | Vertical
    }

    /// <summary>How a filter condition is joined to the condition before it.</summary>
    public enum DataGridFilterCombination
    {
        None,
        And,
        Or
    }

    /// <summary>
    /// The comparison of a filter condition. The RIA view names several of them otherwise
    /// (EqualTo, BeginsWith, GreaterThan, IsOneOf, ...): those names are the same values.
    /// </summary>
    public enum DataGridFilterOperation
    {
        /// <summary>No operation chosen; a text filter then takes Contains.</summary>
        Undefined,
        /// <summary>The value as typed: the text filter row's default, matched as Contains.</summary>
        None,
        Equals,
        NotEquals,
        Contains,
        NotContains,
        StartsWith,
        EndsWith,
        More,
        MoreOrEquals,
        Less,
        LessOrEquals,
        /// <summary>The cell value is one of the values of the condition's list.</summary>
        ContainsDistinct,
        Null,
        NotNull,
        EmptyString,

        EqualsTo = Equals,
        EqualTo = Equals,
        NotEqualTo = NotEquals,
        BeginsWith = StartsWith,
        GreaterThan = More,
        GreaterThanOrEqualTo = MoreOrEquals,
        LessThan = Less,
        LessThanOrEqualTo = LessOrEquals,
        IsOneOf = ContainsDistinct,
    }

    /// <summary>The kind of value a filter condition compares. String, Numeric and MultiValue are
    /// the RIA view's names of Text, Number and Values.</summary>
    public enum DataGridFilterType
    {
        Text,
        Number,
        DateTime,
        /// <summary>A list of values (multi-value and combo box filters).</summary>
        Values,
        /// <summary>A plain value compared for equality (a check box or an enumeration).</summary>
        Attributes,
        /// <summary>A condition of a filter written by the application.</summary>
        Custom,

        String = Text,
        Numeric = Number,
        MultiValue = Values,
    }

    /// <summary>The direction of a column's sort or group.</summary>
    public enum DataGridSortDirection
    {
        None,
        Ascending,
        Descending
    }

    /// <summary>Whether the user can freeze columns by dragging the freezing separator.</summary>
    public enum DataGridColumnFreezing
    {
        None,
        Left
    }

    /// <summary>What a click on a column header does.</summary>
    public enum DataGridColumnHeaderClickAction
    {
        Sort,
        Select
    }

    /// <summary>Where the new row stands.</summary>
    [Flags]
    public enum DataGridNewRowVisibility
    {
        Top = 1,
        Bottom = 2
    }

    /// <summary>When the details of a row are shown.</summary>
    public enum DataGridRowDetailsVisibilityMode
    {
        Collapsed,
        Visible,
        VisibleWhenSelected
    }

    /// <summary>Whether the rows follow the scroll bar while it is dragged or when it is released.</summary>
    public enum DataGridScrollMode
    {
        RealTime,
        Deferred
    }

    /// <summary>What a date-time column edits.</summary>
    public enum DataGridDateTimeColumnEditMode
    {
        Date,
        Time,
        DateTime
    }

    /// <summary>The unit of a <see cref="DataGridLength"/>.</summary>
    public enum DataGridUnitType
    {
        Auto,
        Pixel,
        Star
    }
}
