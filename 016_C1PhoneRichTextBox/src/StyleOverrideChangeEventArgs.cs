namespace C1.Phone.RichTextBox
{
  using System;
  using C1.Phone.RichTextBox.Documents;

  /// <summary>
  /// Carries the text range whose override styles changed, so listeners can refresh just that text.
  /// </summary>
  public class StyleOverrideChangeEventArgs : EventArgs
  {
    /// <summary>
    /// Indicates the range which has changed.
    /// </summary>
    public C1TextRange Range { get; private set; }

    /// <summary>
    /// Creates a new StyleOverrideChagedEventArgs instance.
    /// </summary>
    /// <param name="range"></param>
    public StyleOverrideChangeEventArgs(C1TextRange range)
    {
      this.Range = range;
    }
  }
}
