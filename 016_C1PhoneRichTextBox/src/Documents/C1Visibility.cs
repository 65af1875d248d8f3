using System.Windows;
using u32 = System.UInt32;

#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    /// <summary>
    /// Hidden keeps its space, while Collapsed takes no layout at all.
    /// </summary>
    public enum C1Visibility
    {
        Visible, Hidden, Collapsed
    }
}
