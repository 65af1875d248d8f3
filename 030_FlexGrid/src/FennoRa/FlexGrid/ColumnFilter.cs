using System;
using FennoRa.FlexGrid;

namespace FennoRa.FlexGrid
{
  /// <summary>
  /// Contains filter settings for a column.
  /// </summary>
  public class ColumnFilter
  {
    internal ColumnFilter(C1FlexGridFilter owner, Column column)
    {
      Owner = owner;
      Column = column;
      // The data type is copied from the column when the filter is created, so a later change to
      // Column.DataType does not reach this filter.
      DataType = column.DataType;
      ConditionFilter = new ConditionFilter(DataType);
      ValueFilter = new ValueFilter(DataType);
      FilterType = FilterType.Automatic;
    }

    /// <summary>
    /// Gets the <see cref="C1FlexGridFilter" /> the filter belongs to.
    /// </summary>
    public C1FlexGridFilter Owner { get; internal set; }

    /// <summary>
    /// Gets the <see cref="FennoRa.FlexGrid.Column" /> the filter applies to.
    /// </summary>
    public Column Column { get; internal set; }

    /// <summary>
    /// Gets or sets the filter type for the column.
    /// </summary>
    public FilterType FilterType { get; set; }

    /// <summary>
    /// Gets the datatype of the column.
    /// </summary>
    public Type DataType { get; internal set; }

    /// <summary>
    /// Gets the Condition filter for the column.
    /// </summary>
    public ConditionFilter ConditionFilter { get; internal set; }

    /// <summary>
    /// Gets the Value filter for the column.
    /// </summary>
    public ValueFilter ValueFilter { get; internal set; }

    /// <summary>
    /// Gets a value indicating whether the filter is currently active.
    /// </summary>
    public bool IsActive
    {
      get
      {
        return ValueFilter.IsActive || ConditionFilter.IsActive;
      }
    }

    /// <summary>
    /// Clears the filter.
    /// </summary>
    public void Clear()
    {
      ValueFilter.Clear();
      ConditionFilter.Clear();
    }

    /// <summary>
    /// Determines whether the specified value matches the current value and condition filters.
    /// </summary>
    /// <param name="value">The value to evaluate.</param>
    /// <returns>True if the value matches the filter, or if the filter is not active; false otherwise.</returns>
    public bool Apply(object value)
    {
      // Both parts must accept the value. The doc comment states that an inactive part lets every
      // value through.
      return ValueFilter.Apply(value) && ConditionFilter.Apply(value);
    }
  }
}
