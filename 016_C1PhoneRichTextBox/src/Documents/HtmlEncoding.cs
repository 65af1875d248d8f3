#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    /// <summary>
    /// How <see cref="HtmlFilter"/> writes the style of the elements it exports.
    /// </summary>
    public enum HtmlEncoding
    {
        /// <summary>
        /// Styles are gathered into a style sheet (&lt;style&gt;…&lt;/style&gt;) and elements name
        /// their rule by class.
        /// </summary>
        StyleSheet,

        /// <summary>
        /// Each element carries its style in its own style attribute.
        /// </summary>
        Inline,
    }
}
