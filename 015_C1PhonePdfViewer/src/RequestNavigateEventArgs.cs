using System;

namespace C1.Phone.PdfViewer
{
    /// <summary>
    /// Provides data for the <see cref="C1PdfViewer.RequestNavigate"/> event: a link of the document
    /// was followed to an address outside it.
    /// </summary>
    public class RequestNavigateEventArgs : EventArgs
    {
        public RequestNavigateEventArgs(string target, Uri uri)
        {
            Target = target;
            Uri = uri;
        }

        public string Target { get; private set; }

        public Uri Uri { get; private set; }
    }
}
