using System;
using FennoRa.RichTextBox.Documents;

namespace FennoRa.RichTextBox
{
  /// <summary>
  /// Provides data for the <see cref="IRichTextPainter.PainterChanged"/> event.
  /// </summary>
  public class RichTextPainterChangeEventArgs : EventArgs
  {
    /// <summary>
    /// Gets the range that changes.
    /// </summary>
    public C1TextRange Range { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="RichTextPainterChangeEventArgs"/> class.
    /// </summary>
    /// <param name="range">The range that changes.</param>
    public RichTextPainterChangeEventArgs(C1TextRange range)
    {
      // Painters use this range to say which part of the document must be repainted.
      Range = range;
    }
  }
}
