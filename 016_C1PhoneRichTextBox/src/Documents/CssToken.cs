#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    /// <summary>
    /// The CSS 2.1 tokens that <see cref="CssTokenizer"/> recognizes.
    /// </summary>
    internal enum CssToken
    {
        Ident,
        AtKeyword,
        String,
        Hash,
        Number,
        Uri,
        UnicodeRange,
        Function,
        Cdo,
        Cdc,
        S,
        Comment,
        Includes,
        DashMatch,
        PrefixMatch,
        SuffixMatch,
        SubstringMatch,
        Char,
        Eof
    }
}
