using System;
using System.Windows.Input;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Arguments for a text edited event.
    /// </summary>
    public class TextEditedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Indicates the last key processed by input string.
        /// </summary>
        public Key LastKey { get; set; }

        /// <summary>
        /// Indicates the input string before processed.
        /// </summary>
        public string CurrentText { get; set; }

        /// <summary>
        /// Indicates the cursor position in CurrentText;
        /// </summary>
        public int CurrentSelectionStart { get; set; }

        /// <summary>
        /// Indicates the input string after processed.
        /// </summary>
        public string NewText { get; set; }

        /// <summary>
        /// Indicates the cursor position in NewText;
        /// </summary>
        public int NewSelectionStart { get; set; }

        /// <summary>
        /// Indicates whether discard the input string.
        /// </summary>
        public bool Cancel { get; set; }
    }
}
