#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    /// <summary>
    /// These are the CSS selector combinators.
    /// </summary>
    internal enum CssSelectorCombinator
    {
        Descendant,
        Child,
        Sibling,
        GeneralSibling
    }
}
