/*
 * Records the new bound of a C1RangeSlider in the action value of its change events and forwards
 * each event to the imported Log delegate. The values are read from the control itself rather than
 * from the event arguments, so they show the slider's state at the moment Track runs.
 */
using System;
using Microsoft.WebAnalytics.Contracts;
using System.Windows;
using System.ComponentModel.Composition;
using Microsoft.WebAnalytics;
using System.Windows.Controls;

namespace FennoRa.Analytics
{
    [Tracker(typeof(C1RangeSlider))]
    public class HandleRangeSlider : ITrackHandler
    {
        [Import("Log")]
        public Action<AnalyticsEvent> Log;
        public void Track(System.Windows.FrameworkElement associatedObject, AnalyticsEvent analyticsEvent, System.EventArgs eventArgs)
        {
            C1RangeSlider element = (C1RangeSlider)associatedObject;
            switch (analyticsEvent.Name)
            {
                case "UpperValueChanged":
                    analyticsEvent.ActionValue = element.UpperValue.ToString();
                    break;
                case "LowerValueChanged":
                    analyticsEvent.ActionValue = element.LowerValue.ToString();
                    break;
            }
            Log(analyticsEvent);
        }
    }
}
