using System;
using C1.LiveLinq.LiveViews;

namespace C1.LiveLinq.LiveViews
{
    /// <summary>
    /// Provides data for the <b>RowAdding</b> event.
    /// </summary>
    public class ViewRowAddingEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the <see cref="ViewRow"/> that is added to the view.
        /// </summary>
        public ViewRow Row { get; private set; }

        // Hide the contructor
        internal ViewRowAddingEventArgs(ViewRow row)
        {
            // A null row is rejected here, so Row is never null.
            Argument.NotNull(row, "row");
            Row = row;
        }
    }
}
