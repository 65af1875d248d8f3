/*
 * Records which menu item an analytics event from a C1Menu concerns, then forwards the event to
 * the imported Log delegate. For the five item events, Track takes the item from the event
 * arguments' source and turns it into text: a C1MenuItem gives its header, null gives "null", and
 * anything else gives its ToString. Any other event name is logged unchanged.
 */
using System;
using Microsoft.WebAnalytics.Contracts;
using System.Windows;
using System.ComponentModel.Composition;
using Microsoft.WebAnalytics;
using System.Windows.Controls;

namespace FennoRa.Analytics
{
    [Tracker(typeof(C1Menu))]
    public class HandleMenu : ITrackHandler
    {
        [Import("Log")]
        public Action<AnalyticsEvent> Log;
        public void Track(System.Windows.FrameworkElement associatedObject, AnalyticsEvent analyticsEvent, System.EventArgs eventArgs)
        {
            C1Menu element = (C1Menu)associatedObject;
            switch (analyticsEvent.Name)
            {
                case "ItemClick":
                case "ItemOpened":
                case "ItemClosed":
                case "ItemChecked":
                case "ItemUnchecked":
                    // All five item events must carry SourcedEventArgs; any other argument type
                    // makes this cast throw InvalidCastException before the event is logged.
                    SourcedEventArgs itemArgs = (SourcedEventArgs)eventArgs;
                    analyticsEvent.ActionValue = ToString(itemArgs.Source);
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
            if (element is C1MenuItem)
            {
                return (element as C1MenuItem).Header.ToString();
            }
            return element.ToString();
        }
    }
}
