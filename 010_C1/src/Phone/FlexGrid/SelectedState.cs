namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Specifies the selection state of <see cref="Row"/>, <see cref="Column"/> or cells
    /// in the <see cref="C1FlexGrid"/> control.
    /// </summary>
    public enum SelectedState
    {
        /// <summary>
        /// Item is in a normal state (not selected).
        /// </summary>
        None,
        /// <summary>
        /// Item is selected.
        /// </summary>
        Selected,
        /// <summary>
        /// Item is the cursor (the current selected cell).
        /// </summary>
        Cursor,
    }
}
