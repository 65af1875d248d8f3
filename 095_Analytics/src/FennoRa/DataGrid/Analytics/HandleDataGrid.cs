/*
 * Fills in analytics events raised on a C1DataGrid and passes them on: for SelectionChanged the
 * selected items become the action value, then every event goes to the Log delegate, which must be
 * imported before Track runs.
 */
using System.Linq;
using FennoRa.DataGrid;
using Microsoft.WebAnalytics;
using Microsoft.WebAnalytics.Contracts;

namespace FennoRa.DataGrid.Analytics
{
    [Tracker(typeof(C1DataGrid))]
    public class HandleDataGrid : ITrackHandler
    {
        public void Track(System.Windows.FrameworkElement associatedObject, AnalyticsEvent analyticsEvent, System.EventArgs eventArgs)
        {
            var dataGrid = (C1DataGrid)associatedObject;

            switch (analyticsEvent.Name)
            {
                case "SelectionChanged":
                    // Items are joined by their ToString text, so selecting A and B gives "A|B".
                    analyticsEvent.ActionValue = string.Join("|", dataGrid.SelectedItems.Select(o => o.ToString()).ToArray());
                    break;
            }

            Log(analyticsEvent);
        }

        [System.ComponentModel.Composition.Import("Log")]
        public System.Action<AnalyticsEvent> Log;
    }
}
