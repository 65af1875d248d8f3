namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Specifies the type of a <see cref="C1FlexGrid"/> cell.
    /// </summary>
    public enum CellType
    {
        /// <summary>
        /// Undefined cell... should never actually be used.
        /// </summary>
        None,
        /// <summary>
        /// Regular cell.
        /// </summary>
        Cell,
        /// <summary>
        /// Column headers.
        /// </summary>
        ColumnHeader,
        /// <summary>
        /// Row headers.
        /// </summary>
        RowHeader,
        /// <summary>
        /// Topleft blank area when both column and row headers are present.
        /// </summary>
        TopLeft,
        /// <summary>
        /// Bottomright blank area when both data labels and row headers are present.
        /// </summary>
        BottomRight,
        /// <summary>
        /// Column footers.
        /// </summary>
        ColumnFooter,
        /// <summary>
        /// Bottomleft blank area when both row footers and column footers are present.
        /// </summary>
        BottomLeft,
    }
}
