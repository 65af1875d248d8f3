using System;
using System.Collections;
using System.Collections.Generic;

namespace FennoRa.FlexGrid
{
  /// <summary>
  /// A filter that accepts the values of a list (null values are listed as the null marker).
  /// </summary>
  public class ValueFilter
  {
    static readonly object[] _none = new object[0];
    HashSet<object> _values;

    /// <summary>
    /// Initializes a new instance of the <see cref="ValueFilter"/> class for values of a type.
    /// </summary>
    public ValueFilter(Type dataType)
    {
      DataType = dataType;
    }

    /// <summary>
    /// Gets the type of the values that the filter applies to.
    /// </summary>
    public Type DataType { get; private set; }

    /// <summary>
    /// Gets or sets the values that pass the filter; null or an empty list lets every value pass.
    /// </summary>
    public IEnumerable Values
    {
      get { return _values != null ? (IEnumerable)_values : _none; }
      set
      {
        _values = null;
        if (value != null)
        {
          _values = new HashSet<object>();
          foreach (var v in value)
          {
            _values.Add(NullValue.IsNull(v) ? NullValue.Value : v);
          }
        }
      }
    }

    /// <summary>
    /// Gets whether the filter lists any value.
    /// </summary>
    public bool IsActive
    {
      get { return _values != null && _values.Count > 0; }
    }

    /// <summary>
    /// Removes all values, so the filter lets every value pass.
    /// </summary>
    public void Clear()
    {
      _values = null;
    }

    /// <summary>
    /// Gets whether a value passes the filter: it is listed, or the filter is not active.
    /// </summary>
    public bool Apply(object value)
    {
      return !IsActive || _values.Contains(NullValue.IsNull(value) ? NullValue.Value : value);
    }
  }
}
