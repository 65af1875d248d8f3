using System;
using System.Windows;
using System.Windows.Navigation;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// Navigation eventargs.
    /// </summary>
    public class RequestNavigateEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of <see cref="RequestNavigateEventArgs"/>
        /// </summary>
        /// <param name="hyperlink">Hyperlink being navigated.</param>
        public RequestNavigateEventArgs(C1Hyperlink hyperlink)
        {
            // The hyperlink is stored as given and never replaced afterwards. Handlers read the
            // link to navigate from this property.
            this.Hyperlink = hyperlink;
        }

        /// <summary>
        /// Gets the target element.
        /// </summary>
        public C1Hyperlink Hyperlink { get; private set; }
    }
}
