namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Specifies the behavior of the <see cref="C1FlexGrid"/> control when copying
    /// to the clipboard.
    /// </summary>
    public enum ClipboardCopyMode
    {
        /// <summary>
        /// Disable clipboard copy operations.
        /// </summary>
        None,
        /// <summary>
        /// Cells are copied without headers.
        /// </summary>
        ExcludeHeader,
        /// <summary>
        /// Column and row headers are copied when copying rows or columns.
        /// </summary>
        IncludeAllHeaders,
        /// <summary>
        /// Column headers are copied when copying rows or columns.
        /// </summary>
        IncludeColumnHeaders,
        /// <summary>
        /// Row headers are copied when copying rows or columns.
        /// </summary>
        IncludeRowHeaders,
    }
}
