#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    /// <summary>
    /// Super and Sub shift the text relative to the baseline.
    /// </summary>
    public enum C1VerticalAlignment
    {
        Baseline,
        Top,
        Bottom,
        Middle,
        Super,
        Sub,
        Center = Middle,
        Superscript = Super,
        Subscript = Sub
    }
}
