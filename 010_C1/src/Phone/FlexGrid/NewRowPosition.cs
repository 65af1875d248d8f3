namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Specifies the position of the "New Row" template in the grid.
    /// </summary>
    public enum NewRowPosition
    {
        /// <summary>
        /// Bottom position.
        /// </summary>
        Bottom,
        /// <summary>
        /// Top position.
        /// </summary>
        Top
    }
}
