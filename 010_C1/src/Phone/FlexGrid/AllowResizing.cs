namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Specifies whether and how columns and rows in the <see cref="C1FlexGrid"/> can be resized.
    /// </summary>
    public enum AllowResizing
    {
        /// <summary>
        /// No resizing allowed.
        /// </summary>
        None,
        /// <summary>
        /// Columns can be resized.
        /// </summary>
        Columns,
        /// <summary>
        /// Rows can be resized.
        /// </summary>
        Rows,
        /// <summary>
        /// Rows and columns can be resized.
        /// </summary>
        Both,
    }
}
