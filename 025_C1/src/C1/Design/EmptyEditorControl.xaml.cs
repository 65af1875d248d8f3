using System.Windows.Controls;

namespace C1.Design
{
  /// <summary>
  /// Represents empty type editor control.
  /// </summary>
  public partial class EmptyEditorControl : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="EmptyEditorControl"/> class.
    /// </summary>
    public EmptyEditorControl()
    {
      // Loads the markup, which declares no content, so the control shows nothing.
      this.InitializeComponent();
    }
  }
}
