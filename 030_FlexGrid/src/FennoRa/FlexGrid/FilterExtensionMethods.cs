using System.Windows;
using FennoRa.FlexGrid;

namespace FennoRa.FlexGrid
{
  /// <summary>
  /// Provides extension methods for attaching <see cref="C1FlexGridFilter"/> objects to <see cref="C1FlexGrid"/>.
  /// </summary>
  public static class FilterExtensionMethods
  {
    /// <summary>
    /// Enables filtering or disables filtering for <see cref="C1FlexGrid"/>.
    /// </summary>
    /// <param name="flex">The grid to enable (or disable) filtering for.</param>
    /// <param name="enable">True to enable filtering; false to disable it.</param>
    public static void EnableFiltering(this C1FlexGrid flex, bool enable)
    {
      var gf = C1FlexGridFilterService.GetFlexGridFilter(flex);
      // Enabling a grid that already has a filter, or disabling one that has none, does nothing.
      if (enable && gf == null)
      {
        // The new filter is created without an owner. The service is expected to attach it when
        // SetFlexGridFilter is called.
        gf = new C1FlexGridFilter();
        C1FlexGridFilterService.SetFlexGridFilter(flex, gf);
      }
      else if (!enable && gf != null)
      {
        C1FlexGridFilterService.SetFlexGridFilter(flex, null);
      }
    }

    /// <summary>
    /// Gets the <see cref="ColumnFilter"/> object for the specified column.
    /// </summary>
    /// <param name="column">The column to get the filter for.</param>
    /// <returns>The <see cref="ColumnFilter"/> object for the column, or null if the grid isn't filterable.</returns>
    public static ColumnFilter GetColumnFilter(this Column column)
    {
      var gf = C1FlexGridFilterService.GetFlexGridFilter(column.Grid);
      if (gf == null)
      {
        return null;
      }
      return gf.GetColumnFilter(column);
    }

    /// <summary>
    /// Indicates whether the specified value is an instance of LightSwitch entity.
    /// </summary>
    /// <param name="value">The value to check.</param>
    /// <returns>True if the value is LightSwitch entity, false otherwise.</returns>
    public static bool IsLightSwitchEntity(this object value)
    {
      if (value == null)
      {
        return false;
      }
      // Only the namespace of the runtime type is checked, so any class declared in that namespace
      // counts as a match.
      return value.GetType().Namespace == "LightSwitchApplication";
    }
  }
}
