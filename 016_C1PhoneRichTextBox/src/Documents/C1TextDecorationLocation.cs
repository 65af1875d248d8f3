/*
 * Lists where a text decoration line is drawn relative to text.
 */
namespace C1.Phone.RichTextBox.Documents
{
    public enum C1TextDecorationLocation
    {
        Underline,
        OverLine,
        Strikethrough,
        Baseline,
        Line
    }
}
