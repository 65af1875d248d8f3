#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
    /// <summary>
    /// Specifies behavior of Tab and Enter keys when pressed while editing a cell.
    /// </summary>
    public enum KeyAction
    {
        /// <summary>
        /// The edited value is committed, the cell exits edit mode and selection moves to
        /// an adjacent cell based on the <see cref="C1FlexGrid.AllowAutoEditMode"/> property.
        /// </summary>
        Default,
        /// <summary>
        /// The current cell exits edit mode and selection moves to the cell below if an Enter key
        /// is pressed or to the next cell to the right (wrapping back to the first column when
        /// reaching the end of a row) if a Tab key is pressed.
        /// </summary>
        MoveDown,
        /// <summary>
        /// The current cell exits edit mode and selection moves to the cell to the right (wrapping
        /// back to the first column when reaching the end of a row) if an Enter key is pressed or to
        /// the cell below if a Tab key is pressed.
        /// </summary>
        MoveAcross,
        /// <summary>
        /// The current cell exits edit mode and selection moves to the cell to the right, but doesn't wrap
        /// when reaching the edge of the table.
        /// </summary>
        MoveAcrossOut,
        /// <summary>
        /// The current cell exists edit mode if the TAB key is pressed.
        /// The edited value is committed if the Enter key is pressed, and the cell exits edit mode.
        /// Selection will move either according to <see cref="C1FlexGrid.KeyActionEnter"/> property or <see cref="C1FlexGrid.KeyActionTab"/>.
        /// In this setting if the TAB key is pressed while editing a cell it will move the selection
        /// based on its <see cref="C1FlexGrid.KeyActionTab"/> setting (moving left, for example).
        /// </summary>
        None
    }

    /// <summary>
    /// Specifies whether to add new rows at the top or bottom of the grid.
    /// </summary>
    public enum NewRowPosition
    {
        /// <summary>
        /// Add rows at the bottom.
        /// </summary>
        Bottom,
        /// <summary>
        /// Add rows at the top.
        /// </summary>
        Top,
    }
}
