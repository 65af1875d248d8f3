#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    /// <summary>
    /// The kinds of token that <see cref="RtfParser"/> reads: a brace opening or closing a group,
    /// a control word (\b, \fs24), a control symbol (\', \~), plain text, and the end of input.
    /// </summary>
    internal enum RtfTokenType
    {
        Eof,
        GroupStart,
        GroupEnd,
        Keyword,
        Control,
        Text
    }
}
