/*
 * Lists horizontal text alignments, with Center as the default value.
 */
namespace C1.Phone.RichTextBox.Documents
{
    public enum C1TextAlignment
    {
        Center,
        Left,
        Right,
        Justify
    }
}
