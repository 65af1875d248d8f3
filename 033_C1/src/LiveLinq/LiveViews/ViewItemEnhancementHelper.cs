using System;
using System.ComponentModel;
using C1.LiveLinq.LiveViews;

namespace C1.LiveLinq.LiveViews
{
  /// <summary>
  /// The constructor stores both arrays as given, without copying them or checking that their
  /// lengths match.
  /// </summary>
  [CLSCompliant(false), EditorBrowsable(EditorBrowsableState.Never)]
  public class EnhancedObjectAttribute : Attribute
  {
    public string[] PropertyNames { get; private set; }
    public Type[] PropertyTypes { get; private set; }

    public EnhancedObjectAttribute(string[] propertyNames, Type[] propertyTypes)
    {
      PropertyNames = propertyNames;
      PropertyTypes = propertyTypes;
    }
  }

  /// <summary>
  /// Helper used by auto-generated wrapper objects for data binding.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class ViewItemEnhancementHelper
  {
    private IViewRowItem _item;

    private ViewRow _row;
    /// <summary>
    /// Reference to the underlying data,
    /// </summary>
    public ViewRow Row
    {
      get
      {
        return _row;
      }
      // Moves the handler registration from the old row's owner to the new one. Assigning the same
      // row again does nothing.
      set
      {
        if (_row == value)
          return;

        if (_row != null)
          _row.Owner.DecreaseListenerCount(_propertyChanged);

        _row = value;

        if (_row != null)
          _row.Owner.IncreaseListenerCount(_propertyChanged);
      }
    }

    private Type ItemType
    {
      // The wrapper's base type supplies the name shown when there is no row.
      get { return _item.GetType().BaseType; }
    }

    /// <summary>
    /// Cretaes the enhancement helper for a given data item.
    /// </summary>
    /// <param name="item">Data item.</param>
    public ViewItemEnhancementHelper(IViewRowItem item)
    {
      _item = item;
    }

    /// <summary>
    /// Gets the value of the data item property with a given property name.
    /// </summary>
    /// <typeparam name="T">Type of the property value to return.</typeparam>
    /// <param name="propName">Property name to return the value.</param>
    /// <param name="defaultValue">Value to return in case there is no row, or property is absent, or property valus is not of type T.</param>
    /// <returns>Property value.</returns>
    public T Get<T>(string propName, T defaultValue)
    {
      // Uses the row the item itself reports, not the Row property.
      var row = _item.GetRow();
      if (row != null)
      {
        var val = row[propName];
        // A null value or one of another type returns defaultValue, even when the property exists.
        if (val is T)
          return (T)val;
      }
      return defaultValue;
    }

    /// <summary>
    /// Sets the value of the data item property with a given property name.
    /// </summary>
    /// <typeparam name="T">Type of the value passed as a parameter.</typeparam>
    /// <param name="propName">Property name to set.</param>
    /// <param name="value">Value to set.</param>
    /// <returns>True if the property is set, false if the row is not set anywhere, or the property is not found.</returns>
    public bool Set<T>(string propName, T value)
    {
      var row = _item.GetRow();
      if (row == null)
        return false;
      row[propName] = value;
      return true;
    }

    /// <summary>
    /// Produces a string representation of the row.
    /// </summary>
    /// <returns>A string representing the row.</returns>
    public string RowToString()
    {
      var row = _item.GetRow();
      if (row == null)
        return ItemType.Name;
      else
        return row.ToString();
    }


    PropertyChangedEventHandler _propertyChanged;

    public event PropertyChangedEventHandler PropertyChanged
    {
      add
      {
        // Each added handler is counted on the owner of the item's current row. Without a row,
        // nothing is counted at subscription.
        _propertyChanged += value;
        var row = _item.GetRow();
        if (row != null)
          row.Owner.IncreaseListenerCount(value);
      }
      remove
      {
        _propertyChanged -= value;
        var row = _item.GetRow();
        if (row != null)
          row.Owner.DecreaseListenerCount(value);
      }
    }

    /// <summary>
    /// Notifies subscribers that the property with a given name has changes.
    /// </summary>
    /// <param name="propertyName">Property name that has changed.</param>
    public void OnPropertyChanged(String propertyName)
    {
      // The delegate is copied first so a concurrent removal cannot make it null between the check
      // and the call. The sender is the item, not this helper.
      var handlers = _propertyChanged;
      if (handlers != null)
        handlers(_item, new PropertyChangedEventArgs(propertyName));
    }
  }
}
