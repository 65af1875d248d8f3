using System;

namespace C1.Phone.RichTextBox.Documents
{
    /// <summary>
    /// Clipboard event args.
    /// </summary>
    public class ClipboardEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets if event is handled.
        /// </summary>
        public bool Handled { get; set; }
    }
}
