using System;

namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Specifies whether headers should be visible or not.
    /// </summary>
    [Flags]
    public enum HeadersVisibility
    {
        /// <summary>
        /// Headers are hidden.
        /// </summary>
        None = 0,
        /// <summary>
        /// Only column header is visible.
        /// </summary>
        Column = 1,
        /// <summary>
        /// Only row header is visible.
        /// </summary>
        Row = 2,
        /// <summary>
        /// Both column and row headers are visible.
        /// </summary>
        All = 3,
    }
}
