using System;
using System.Windows.Controls;
using System.Windows;

namespace FennoRa.PdfViewer
{
    /// <summary>
    /// Provide the event data for the <see cref="FennoRa.PdfViewer.C1PdfViewer.ParsingError"/> event.
    /// </summary>
    public class ParsingErrorEventArgs : EventArgs
    {
        /// <summary>
        /// The exception raised while parsing is handed to handlers as is, without wrapping.
        /// </summary>
        internal ParsingErrorEventArgs(Exception ex)
        {
            this.ParsingException = ex;
        }

        /// <summary>
        /// Exception thrown during parsing.
        /// </summary>
        public Exception ParsingException { get; internal set; }
    }
}
