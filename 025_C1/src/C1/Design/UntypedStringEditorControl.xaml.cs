using System.Windows.Controls;
namespace C1.Design
{
  /// <summary>
  /// Represents control for editing untyped string type.
  /// </summary>
  public partial class UntypedStringEditorControl : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="UntypedStringEditorControl"/> class.
    /// </summary>
    public UntypedStringEditorControl()
    {
      // Loads the markup, which declares no content, so the control shows nothing of its own.
      this.InitializeComponent();
    }
  }
}
