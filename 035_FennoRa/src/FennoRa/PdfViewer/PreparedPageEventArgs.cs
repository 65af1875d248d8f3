using System;

namespace FennoRa.PdfViewer
{
    /// <summary>
    /// Provide the event data for the <see cref="FennoRa.PdfViewer.C1PdfViewer.PreparedPage"/> event.
    /// </summary>
    public class PreparedPageEventArgs :EventArgs
    {

        /// <summary>
        /// No payload; the event signals completion only.
        /// </summary>
        internal PreparedPageEventArgs()
        {
        }
    }
}
