#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
    /// <summary>
    /// Specifies whether text pasted from the clipboard goes into the cells.
    /// </summary>
    public enum ClipboardPasteMode
    {
        /// <summary>
        /// Pasting is off.
        /// </summary>
        None,
        /// <summary>
        /// The pasted text (cells separated by tabs, rows by new lines) fills the cells from the
        /// top left selected cell.
        /// </summary>
        Cells
    }
}
