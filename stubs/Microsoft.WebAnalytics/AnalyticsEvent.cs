// Stand-in for the web-analytics framework's AnalyticsEvent: one tracked event of a control, which a
// track handler fills in (ActionValue) and hands to the framework's log.
namespace Microsoft.WebAnalytics
{
	public class AnalyticsEvent
	{
		/// <summary>The name of the control's event (for example "SelectedIndexChanged").</summary>
		public string Name { get; set; }

		/// <summary>The name of the element that raised the event.</summary>
		public string ObjectName { get; set; }

		/// <summary>The value the handler records for the action.</summary>
		public string ActionValue { get; set; }
	}
}
