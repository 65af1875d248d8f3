using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using C1.Data.DataSource;

namespace FennoRa.Data
{
    /// <summary>
    /// The base of the handlers that a data source attaches to grid controls: the rows that show
    /// are worked out from the control's vertical scroll bar.
    /// </summary>
    public abstract class ControlHandler : BaseControlHandler
    {
        /// <summary>
        /// Registers the handlers for the grids they support, by the full type name of the grid.
        /// </summary>
        internal static void RegisterControlHandlerTypes()
        {
            RegisterControlHandlerType(C1FlexGridHandler.ControlTypeName, typeof(C1FlexGridHandler));
            RegisterControlHandlerType(C1DataGridHandler.ControlTypeName, typeof(C1DataGridHandler));
            RegisterControlHandlerType(DataGridHandler.ControlTypeName, typeof(DataGridHandler));
        }

        internal override bool GetVisibleRows(out int first, out int count)
        {
            var control = Control as DependencyObject;
            return GetVisibleRows(control == null ? null : FindVerticalScrollBar(control), out first, out count);
        }

        internal abstract bool GetVisibleRows(ScrollBar verticalScrollBar, out int first, out int count);

        private static ScrollBar FindVerticalScrollBar(DependencyObject element)
        {
            var scrollBar = element as ScrollBar;
            if (scrollBar != null && scrollBar.Orientation == Orientation.Vertical)
                return scrollBar;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var found = FindVerticalScrollBar(VisualTreeHelper.GetChild(element, i));
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
