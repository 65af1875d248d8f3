#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    /// <summary>
    /// Gives the units a decoration's thickness or offset is measured in.
    /// </summary>
    public enum C1TextDecorationUnit
    {
        Pixel,
        Font,
        Line
    }
}
