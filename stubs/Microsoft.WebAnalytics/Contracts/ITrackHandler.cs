// Stand-in for the web-analytics framework's track-handler contract: a plug-in that fills in the
// events of one control type before they are logged.
using System;
using System.Windows;

namespace Microsoft.WebAnalytics.Contracts
{
	public interface ITrackHandler
	{
		void Track(FrameworkElement associatedObject, AnalyticsEvent analyticsEvent, EventArgs eventArgs);
	}
}
