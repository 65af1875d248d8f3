/*
 * Adapts a WPF DataGrid for virtual mode, letting a helper work out the visible rows when the
 * bound source is a ClientViewSource.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace FennoRa.Data
{
    internal class DataGridHandler : ControlHandler
    {
        internal const string ControlTypeName = "System.Windows.Controls.DataGrid";

        public new DataGrid Control
        {
            get { return (DataGrid)base.Control; }
        }

        public override bool SupportsVirtualMode
        {
            get { return true; }
        }

        internal override bool GetVisibleRows(ScrollBar verticalScrollBar, out int first, out int count)
        {
            // Outputs start at zero, so callers get 0 and 0 whenever this returns false.
            first = count = 0;

            var cvs = Source as C1.Data.DataSource.ClientViewSource;
            // With no source, or any other source type, no rows are reported.
            if (cvs == null)
                return false;

            var helper = new C1.Data.Util.VirtualModeDataGridHandler();

            return helper.GetVisibleRows(cvs, Control, verticalScrollBar, out first, out count);
        }
    }
}
