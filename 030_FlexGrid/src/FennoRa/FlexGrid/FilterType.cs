namespace FennoRa.FlexGrid
{
  /// <summary>
  /// Specifies which kinds of filter the <see cref="ColumnFilterEditor"/> offers for a column.
  /// </summary>
  public enum FilterType
  {
    /// <summary>
    /// The column cannot be filtered (its header shows no filter glyph).
    /// </summary>
    None,
    /// <summary>
    /// A value list for bool and enum columns; values and conditions for the others.
    /// </summary>
    Automatic,
    /// <summary>
    /// Only the list of values.
    /// </summary>
    Value,
    /// <summary>
    /// Only the conditions.
    /// </summary>
    Condition,
    /// <summary>
    /// The list of values and the conditions.
    /// </summary>
    ValueAndCondition
  }
}
