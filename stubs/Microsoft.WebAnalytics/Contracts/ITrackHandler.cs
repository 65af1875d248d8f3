// Stand-in for the web-analytics framework's contract of a track handler: the framework hands the
// handler of an element's type each event of the element it tracks.
using System;
using System.Windows;

namespace Microsoft.WebAnalytics.Contracts
{
    public interface ITrackHandler
    {
        void Track(FrameworkElement associatedObject, AnalyticsEvent analyticsEvent, EventArgs eventArgs);
    }
}
