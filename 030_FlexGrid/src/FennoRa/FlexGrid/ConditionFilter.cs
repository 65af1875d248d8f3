using System;
using System.Globalization;

namespace FennoRa.FlexGrid
{
  /// <summary>
  /// A filter of up to two conditions, joined with "and" or "or".
  /// </summary>
  public class ConditionFilter
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ConditionFilter"/> class for values of a type.
    /// </summary>
    public ConditionFilter(Type dataType)
    {
      DataType = dataType;
      Condition1 = new Condition();
      Condition2 = new Condition();
      AndConditions = true;
    }

    /// <summary>
    /// Gets the type of the values that the filter applies to.
    /// </summary>
    public Type DataType { get; private set; }

    /// <summary>
    /// Gets the first condition.
    /// </summary>
    public Condition Condition1 { get; private set; }

    /// <summary>
    /// Gets the second condition.
    /// </summary>
    public Condition Condition2 { get; private set; }

    /// <summary>
    /// Gets or sets whether a value must meet both active conditions (true) or one of them (false).
    /// </summary>
    public bool AndConditions { get; set; }

    /// <summary>
    /// Gets whether either condition is active.
    /// </summary>
    public bool IsActive
    {
      get { return Condition1.IsActive || Condition2.IsActive; }
    }

    /// <summary>
    /// Makes both conditions inactive and joins them with "and" again.
    /// </summary>
    public void Clear()
    {
      Condition1.Clear();
      Condition2.Clear();
      AndConditions = true;
    }

    /// <summary>
    /// Gets whether a value passes the filter; an inactive condition takes no part.
    /// </summary>
    public bool Apply(object value)
    {
      if (!Condition1.IsActive || !Condition2.IsActive)
      {
        return Condition1.Apply(value) && Condition2.Apply(value);
      }
      return AndConditions
        ? Condition1.Apply(value) && Condition2.Apply(value)
        : Condition1.Apply(value) || Condition2.Apply(value);
    }
  }

  /// <summary>
  /// An operator and the parameter that values are compared with.
  /// </summary>
  public class Condition
  {
    /// <summary>
    /// Gets or sets how values are compared with the <see cref="Parameter"/>.
    /// </summary>
    public ConditionOperator Operator { get; set; }

    /// <summary>
    /// Gets or sets the value that values are compared with.
    /// </summary>
    public object Parameter { get; set; }

    /// <summary>
    /// Gets whether the condition has an operator.
    /// </summary>
    public bool IsActive
    {
      get { return Operator != ConditionOperator.None; }
    }

    /// <summary>
    /// Removes the operator and the parameter.
    /// </summary>
    public void Clear()
    {
      Operator = ConditionOperator.None;
      Parameter = null;
    }

    /// <summary>
    /// Gets whether a value meets the condition (every value meets an inactive one). Text
    /// operators and text comparisons ignore case; a parameter that is not of the value's type
    /// is converted to it first, and compared as text if that fails.
    /// </summary>
    public bool Apply(object value)
    {
      switch (Operator)
      {
        case ConditionOperator.None:
          return true;
        case ConditionOperator.Contains:
          return Text(value).IndexOf(Text(Parameter), StringComparison.CurrentCultureIgnoreCase) > -1;
        case ConditionOperator.DoesNotContain:
          return Text(value).IndexOf(Text(Parameter), StringComparison.CurrentCultureIgnoreCase) < 0;
        case ConditionOperator.BeginsWith:
          return Text(value).StartsWith(Text(Parameter), StringComparison.CurrentCultureIgnoreCase);
        case ConditionOperator.EndsWith:
          return Text(value).EndsWith(Text(Parameter), StringComparison.CurrentCultureIgnoreCase);
      }

      // null equals null only, and is neither greater nor less than anything
      bool valueNull = NullValue.IsNull(value), paramNull = NullValue.IsNull(Parameter);
      if (valueNull || paramNull)
      {
        switch (Operator)
        {
          case ConditionOperator.Equals:
            return valueNull && paramNull;
          case ConditionOperator.DoesNotEqual:
            return valueNull != paramNull;
        }
        return false;
      }

      int cmp = Compare(value, Parameter);
      switch (Operator)
      {
        case ConditionOperator.Equals:
          return cmp == 0;
        case ConditionOperator.DoesNotEqual:
          return cmp != 0;
        case ConditionOperator.IsGreaterThan:
          return cmp > 0;
        case ConditionOperator.IsLessThan:
          return cmp < 0;
        case ConditionOperator.IsGreaterThanOrEqualTo:
          return cmp >= 0;
        case ConditionOperator.IsLessThanOrEqualTo:
          return cmp <= 0;
      }
      return false;
    }

    static string Text(object value)
    {
      return NullValue.IsNull(value) ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
    }

    static int Compare(object value, object parameter)
    {
      if (!(value is string) && value is IComparable)
      {
        var type = value.GetType();
        if (parameter.GetType() != type)
        {
          try
          {
            parameter = type.IsEnum && parameter is string
              ? Enum.Parse(type, (string)parameter, true)
              : Convert.ChangeType(parameter, type, CultureInfo.CurrentCulture);
          }
          catch
          {
            // not of the value's type: compare the texts below
          }
        }
        if (parameter.GetType() == type)
        {
          return ((IComparable)value).CompareTo(parameter);
        }
      }
      return string.Compare(Text(value), Text(parameter), StringComparison.CurrentCultureIgnoreCase);
    }
  }

  /// <summary>
  /// Specifies how a <see cref="Condition"/> compares values with its parameter (in the order of
  /// the filter editor's operator list).
  /// </summary>
  public enum ConditionOperator
  {
    /// <summary>No condition.</summary>
    None,
    /// <summary>The value equals the parameter.</summary>
    Equals,
    /// <summary>The value does not equal the parameter.</summary>
    DoesNotEqual,
    /// <summary>The value is greater than the parameter.</summary>
    IsGreaterThan,
    /// <summary>The value is less than the parameter.</summary>
    IsLessThan,
    /// <summary>The value is greater than or equal to the parameter.</summary>
    IsGreaterThanOrEqualTo,
    /// <summary>The value is less than or equal to the parameter.</summary>
    IsLessThanOrEqualTo,
    /// <summary>The value's text contains the parameter's text.</summary>
    Contains,
    /// <summary>The value's text does not contain the parameter's text.</summary>
    DoesNotContain,
    /// <summary>The value's text begins with the parameter's text.</summary>
    BeginsWith,
    /// <summary>The value's text ends with the parameter's text.</summary>
    EndsWith
  }
}
