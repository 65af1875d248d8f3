using System;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// Provides data for the event that occurs while text is dragged.
    /// </summary>
    public class TextDragMoveEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets text position.
        /// </summary>
        public C1TextPointer Position { get; set; }
    }
}
