using System;

namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Specifies in which parts of the <see cref="C1FlexGrid"/> cells can
    /// be merged, if they have the same content.
    /// </summary>
    [Flags]
    public enum AllowMerging
    {
        /// <summary>
        /// Merging not allowed.
        /// </summary>
        None = 0,
        /// <summary>
        /// Merging allowed in cells area.
        /// </summary>
        Cells = 1,
        /// <summary>
        /// Merging allowed in column headers.
        /// </summary>
        ColumnHeaders = 2,
        /// <summary>
        /// Merging allowed in row headers.
        /// </summary>
        RowHeaders = 4,
        /// <summary>
        /// Merging allowed in column and row headers.
        /// </summary>
        AllHeaders = 6,
        /// <summary>
        /// Merging allowed in all regions.
        /// </summary>
        All = 7,
    }
}
