namespace C1.Phone.RichTextBox.Documents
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
