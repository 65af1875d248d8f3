#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    /// <summary>
    /// Whether a page break comes before or after a block (CSS page-break-before/after).
    /// </summary>
    public enum PageBreak
    {
        /// <summary>
        /// The block breaks across pages where the layout needs it.
        /// </summary>
        Auto,

        /// <summary>
        /// A new page always starts at this side of the block.
        /// </summary>
        Always
    }
}
