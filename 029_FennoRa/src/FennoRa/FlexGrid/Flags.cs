/*
 * Defines per-row and per-column bit flags held in a ushort, plus the selection-move steps. Each
 * flag uses one of bits 0 to 8.
 */
using System;
using System.Windows;

namespace FennoRa.FlexGrid
{
    [Flags]
    internal enum RowColFlags : ushort
    {
        Visible = (1 << 0),
        AllowResizing = (1 << 1),
        AllowDragging = (1 << 2),
        AllowMerging = (1 << 3),
        AllowSorting = (1 << 4),
        Collapsed = (1 << 5),
        ParentCollapsed = (1 << 6),
        Selected = (1 << 7),
        ReadOnly = (1 << 8),

        /// <summary>
        /// RowDefault works out to 0x7 (bits 1, 2 and 4). ColumnDefault adds AllowSorting, giving
        /// 0x17.
        /// </summary>
        RowDefault = Visible | AllowResizing | AllowDragging,
        ColumnDefault = Visible | AllowResizing | AllowSorting | AllowDragging,
    }

    enum SelMove
    {
        None,
        Next,
        Previous,
        NextPage,
        PreviousPage,
        Home,
        End,
        NextCell,
        PreviousCell,
    }
}
