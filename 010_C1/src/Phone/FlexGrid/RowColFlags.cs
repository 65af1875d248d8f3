using System;

namespace C1.Phone.FlexGrid
{

    /// <summary>
    /// Flags used to describe rows and columns.
    /// </summary>
    [Flags]
    internal enum RowColFlags : ushort // should be ushort because bits are at 9th (256) position
    {
        Visible         = 0x01,
        AllowResizing   = 0x02,
        AllowDragging   = 0x04,
        AllowMerging    = 0x08,
        AllowSorting    = 0x10,
        Collapsed       = 0x20,
        ParentCollapsed = 0x40,

        Selected        = 0x80,
        /// <summary>
        /// ReadOnly is 0x100, past eight bits, which is why the enum is ushort.
        /// </summary>
        ReadOnly        = 0x100,

        /// <summary>
        /// Rows default without AllowSorting; columns add it.
        /// </summary>
        RowDefault      = Visible | AllowResizing | AllowDragging,
        ColumnDefault   = Visible | AllowResizing | AllowDragging | AllowSorting,
    }
}
