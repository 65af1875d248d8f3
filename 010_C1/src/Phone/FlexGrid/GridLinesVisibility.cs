using System;

namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Determines whether the grid will display horizontal and vertical gridlines over
    /// cells that contain a data value, when <see cref="SelectionMode"/> is not set to <b>Row</b> or <b>RowRange</b>.
    /// </summary>
    /// <remarks>
    /// When <see cref="SelectionMode"/> is set to <b>Row</b> or <b>RowRange</b>, the grid displays horizontal gridlines over
    /// all rows, regardless of the setting of the <b>GridLinesVisibility</b> property.
    /// </remarks>
    [Flags]
    public enum GridLinesVisibility
    {
        /// <summary>
        /// Neither horizontal nor vertical gridlines are visible.
        /// </summary>
        None = 0,

        /// <summary>
        /// Horizontal gridlines are visible.
        /// </summary>
        Horizontal = 1,

        /// <summary>
        /// Vertical gridlines are visible.
        /// </summary>
        Vertical = 2,

        /// <summary>
        /// Both horizontal gridlines and vertical gridliness are visible.
        /// </summary>
        All = Horizontal | Vertical,
    }
}
