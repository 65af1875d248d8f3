// Stand-in for the web-analytics framework's event: what a tracked element did, named after the
// element's event, with the value that the element's track handler reads from it.
namespace Microsoft.WebAnalytics
{
    public class AnalyticsEvent
    {
        /// <summary>The name of the element's event (e.g. SelectionChanged).</summary>
        public string Name { get; set; }

        /// <summary>The value of the action, written by the track handler (e.g. the selected item).</summary>
        public string ActionValue { get; set; }
    }
}
