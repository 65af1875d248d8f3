namespace FennoRa.FlexGrid.Resources
{
  /// <summary>
  /// The texts of the column filter editor.
  /// </summary>
  public static class Strings
  {
    /// <summary>Text of the button that shows the conditions.</summary>
    public static string Conditions { get { return "Filter by condition"; } }
    /// <summary>Text of the button that shows the list of values.</summary>
    public static string Values { get { return "Filter by value"; } }
    /// <summary>Operator list entry: no condition.</summary>
    public static string OpNone { get { return "(none)"; } }
    /// <summary>Operator list entry.</summary>
    public static string OpEquals { get { return "Equals"; } }
    /// <summary>Operator list entry.</summary>
    public static string OpDoesNotEqual { get { return "Does not equal"; } }
    /// <summary>Operator list entry.</summary>
    public static string OpIsGreaterThan { get { return "Is greater than"; } }
    /// <summary>Operator list entry.</summary>
    public static string OpIsLessThan { get { return "Is less than"; } }
    /// <summary>Operator list entry.</summary>
    public static string OpIsGreaterThanOrEqualTo { get { return "Is greater than or equal to"; } }
    /// <summary>Operator list entry.</summary>
    public static string OpIsLessThanOrEqualTo { get { return "Is less than or equal to"; } }
    /// <summary>Operator list entry.</summary>
    public static string OpContains { get { return "Contains"; } }
    /// <summary>Operator list entry.</summary>
    public static string OpDoesNotContain { get { return "Does not contain"; } }
    /// <summary>Operator list entry.</summary>
    public static string OpBeginsWith { get { return "Begins with"; } }
    /// <summary>Operator list entry.</summary>
    public static string OpEndsWith { get { return "Ends with"; } }
  }
}
