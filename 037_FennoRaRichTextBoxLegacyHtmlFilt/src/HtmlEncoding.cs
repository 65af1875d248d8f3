namespace FennoRa.RichTextBox.LegacyHtmlFilter
{
    /// <summary>
    /// Encodings for HTML tags rewriting (read/write).
    /// </summary>
    public enum HtmlEncoding
    {
        /// <summary>
        /// Tag formatting is represented inside of stylesheet (&lt;STYLE&gt;...&lt;/STYLE&gt;).
        /// </summary>
        StyleSheet,

        /// <summary>
        /// Tag formatting is presented as attach attribute value.
        /// </summary>
        Inline,
    }
}
