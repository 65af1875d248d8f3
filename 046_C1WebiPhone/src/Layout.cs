namespace C1.Web.iPhone
{
  /// <summary>
  /// Determines layout type.
  /// </summary>
  public enum LayoutType
  {
    /// <summary>
    /// Property related to content.
    /// </summary>
    Content,
    /// <summary>
    /// Property related to appearance.
    /// </summary>
    Appearance,
    /// <summary>
    /// Property relatetd to behavior.
    /// </summary>
    Behavior
  }

  internal class LayoutHelper
  {
    internal static string GetCategoryName(LayoutType layoutType)
    {
      // Any value outside the three named members falls through the switch and yields null.
      string str = (string) null;
      switch (layoutType)
      {
        case LayoutType.Content:
          return "Content";
        case LayoutType.Appearance:
          return "Appearance";
        case LayoutType.Behavior:
          str = "Behavior";
          break;
      }
      return str;
    }
  }
}
