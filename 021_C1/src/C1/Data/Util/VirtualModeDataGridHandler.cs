using System;
using System.Windows.Controls.Primitives;
using C1.Data.DataSource;

namespace C1.Data.Util
{
    /// <summary>
    /// Tells which rows of a data grid with virtualized rows show: the vertical scroll bar counts
    /// rows, so its value is the first visible row and its viewport the number of rows that show.
    /// </summary>
    internal class VirtualModeDataGridHandler
    {
        public bool GetVisibleRows(ClientViewSource source, object control, ScrollBar verticalScrollBar, out int first, out int count)
        {
            first = count = 0;
            if (verticalScrollBar == null || !source.IsDataLoaded)
                return false;
            first = (int)Math.Floor(verticalScrollBar.Value);
            count = (int)Math.Ceiling(verticalScrollBar.ViewportSize);
            return count > 0;
        }
    }
}
