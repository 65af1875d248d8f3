using System;

namespace FennoRa.PdfViewer
{
    /// <summary>
    /// Provide the event data for the <see cref="FennoRa.PdfViewer.C1PdfViewer.PreparingPage"/> event.
    /// </summary>
    public class PreparingPageEventArgs : EventArgs
    {
        /// <summary>
        /// Carries no data; the internal constructor keeps creation inside the library.
        /// </summary>
        internal PreparingPageEventArgs()
        { 
        }
    }
}
