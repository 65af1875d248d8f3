using System.Windows;
using System.Windows.Controls.Primitives;

namespace FennoRa.FlexGrid
{
  public partial class ColumnFilterEditor
  {
    /// <summary>
    /// Hooks a click handler to a button of the template (a template without the part gets none).
    /// </summary>
    void ConnectButton(string name, RoutedEventHandler click)
    {
      var btn = GetTemplateChild(name) as ButtonBase;
      if (btn != null)
      {
        btn.Click -= click;
        btn.Click += click;
      }
    }
  }
}
