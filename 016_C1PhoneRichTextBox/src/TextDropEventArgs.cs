using System;
using System.Windows;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// Represents the event that is triggered when text is dropped.
    /// </summary>
    public class TextDropEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the drop position.
        /// </summary>
        public C1TextPointer Position { get; private set; }
        
        /// <summary>
        /// Gets or sets a value indicating how the drop operation should be processed.
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// Initializes new instance of <see cref="TextDropEventArgs"/>
        /// </summary>
        /// <param name="position">Drop position</param>
        internal TextDropEventArgs(C1TextPointer position)
        {
            // Position has a private setter, so the drop point stays fixed for the event. Handlers
            // can only set Handled to show they have processed the drop.
            Position = position;
        }
    }
}
