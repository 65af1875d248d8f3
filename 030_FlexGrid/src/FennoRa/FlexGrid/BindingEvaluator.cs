using System.Windows;
using System.Windows.Data;

#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
  /// <summary>
  /// Gets the value that a column's binding yields for a data item that is not shown in a cell.
  /// </summary>
  internal class BindingEvaluator : FrameworkElement
  {
    static readonly DependencyProperty ValueProperty =
      DependencyProperty.Register("Value", typeof(object), typeof(BindingEvaluator));

    static BindingEvaluator _evaluator;

    /// <summary>
    /// Evaluates a copy of the binding with the item as its source (the binding's converter and
    /// format apply).
    /// </summary>
    public static object Evaluate(Binding binding, object item)
    {
      if (_evaluator == null)
      {
        _evaluator = new BindingEvaluator();
      }
      var b = C1.Util.Util.CloneBinding(binding);
      b.Source = item;
      b.Mode = BindingMode.OneTime;
      _evaluator.SetBinding(ValueProperty, b);
      var value = _evaluator.GetValue(ValueProperty);
      _evaluator.ClearValue(ValueProperty);
      return value;
    }
  }
}
