/*
 * Describes tab selection and tab closing in analytics events from a C1TabControl, then forwards
 * each event to the imported Log delegate. A C1TabItem is named by its header, any other object by
 * its ToString, and null becomes the text "null".
 */
using System;
using Microsoft.WebAnalytics.Contracts;
using System.Windows;
using System.ComponentModel.Composition;
using Microsoft.WebAnalytics;
using System.Linq;
using System.Windows.Controls;

namespace FennoRa.Analytics
{
    [Tracker(typeof(C1TabControl))]
    public class HandleTabControl : ITrackHandler
    {
        [Import("Log")]
        public Action<AnalyticsEvent> Log;
        public void Track(System.Windows.FrameworkElement associatedObject, AnalyticsEvent analyticsEvent, System.EventArgs eventArgs)
        {
            C1TabControl element = (C1TabControl)associatedObject;
            switch (analyticsEvent.Name)
            {
                case "SelectionChanged":
                    SelectionChangedEventArgs selectionArgs = (SelectionChangedEventArgs)eventArgs;
                    // Several newly selected tabs are joined with pipes; for example, headers Home
                    // and Edit give "Home|Edit".
                    analyticsEvent.ActionValue = string.Join("|", selectionArgs.AddedItems.Cast<object>().Select(o => ToString(o)).ToArray());
                    break;
                case "TabItemClosed":
                    SourcedEventArgs closeArgs = (SourcedEventArgs)eventArgs;
                    // The closed tab is taken from the event's Source, so the arguments must be
                    // SourcedEventArgs for this cast to succeed.
                    analyticsEvent.ActionValue = ToString(closeArgs.Source);
                    break;
            }
            Log(analyticsEvent);
        }

        private string ToString(object element)
        {
            if (element == null)
            {
                return "null";
            }
            if (element is C1TabItem)
            {
                return (element as C1TabItem).Header.ToString();
            }
            return element.ToString();
        }
    }
}
