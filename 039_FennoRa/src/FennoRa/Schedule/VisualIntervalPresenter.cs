using System.Windows;

namespace FennoRa.Schedule
{
    /// <summary>
    /// The container of a <see cref="VisualInterval"/> in a <see cref="VisualIntervalsPresenter"/>.
    /// </summary>
    public class VisualIntervalPresenter : GroupedListBoxItem
    {
        /// <summary>
        /// Creates an interval container.
        /// </summary>
        public VisualIntervalPresenter()
        {
            DefaultStyleKey = typeof(VisualIntervalPresenter);
        }

        /// <summary>
        /// Gets the interval the container shows.
        /// </summary>
        public VisualInterval Interval
        {
            get { return Content as VisualInterval ?? DataContext as VisualInterval; }
        }
    }
}
