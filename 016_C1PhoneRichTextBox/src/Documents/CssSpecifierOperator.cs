#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    /// <summary>
    /// These are the operators used in CSS attribute selectors.
    /// </summary>
    internal enum CssSpecifierOperator
    {
        Exists,
        Equals,
        Includes,
        DashMatch,
        PrefixMatch,
        SuffixMatch,
        SubstringMatch
    }
}
