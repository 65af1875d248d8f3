using System;

namespace FennoRa.FlexGrid
{
  /// <summary>
  /// Stands for a null cell value where null cannot be used, such as a dictionary key or an item
  /// of a filter's value list; saved filter definitions write it as its text.
  /// </summary>
  internal sealed class NullValue
  {
    /// <summary>
    /// The marker object.
    /// </summary>
    public static readonly NullValue Value = new NullValue();

    NullValue()
    {
    }

    /// <summary>
    /// Gets whether a value is null: null, a database null or the marker itself.
    /// </summary>
    public static bool IsNull(object value)
    {
      return value == null || value is DBNull || value == Value;
    }

    /// <summary>
    /// The marker's text in a filter definition.
    /// </summary>
    public override string ToString()
    {
      return "{NullValue}";
    }
  }
}
