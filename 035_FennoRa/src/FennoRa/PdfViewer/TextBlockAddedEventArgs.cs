using System;
using System.Windows.Controls;

namespace FennoRa.PdfViewer
{
    /// <summary>
    /// Provide the event data for the <see cref="FennoRa.DocumentSource.TextBlockAdded"/> event.
    /// </summary>
    public class TextBlockAddedEventArgs : EventArgs
    {
        /// <summary>
        /// Only the library creates these; the TextBlock is filled in after construction through
        /// the internal setter.
        /// </summary>
        internal TextBlockAddedEventArgs()
        { 
        }

        /// <summary>
        /// Controller's TextBlock
        /// </summary>
        public TextBlock TextBlock { get; internal set; }
    }
}
