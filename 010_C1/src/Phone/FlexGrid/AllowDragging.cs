namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Specifies whether and how items can be dragged in the <see cref="C1FlexGrid"/> control.
    /// </summary>
    public enum AllowDragging
    {
        /// <summary>
        /// No dragging allowed.
        /// </summary>
        None,
        /// <summary>
        /// Columns can be dragged.
        /// </summary>
        Columns,
        /// <summary>
        /// Rows can be dragged.
        /// </summary>
        Rows,
        /// <summary>
        /// Rows and columns can be dragged.
        /// </summary>
        Both,
    }
}
