namespace C1.Phone.RichTextBox.Documents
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
