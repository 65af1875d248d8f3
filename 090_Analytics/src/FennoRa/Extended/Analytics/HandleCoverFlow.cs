/*
 * Tags selection-change analytics events from a C1CoverFlow with the selected index, then forwards
 * all events to the composed Log delegate.
 */
using System;
using System.Windows;
using FennoRa;
using Microsoft.WebAnalytics;
using Microsoft.WebAnalytics.Contracts;
using System.ComponentModel.Composition;

namespace FennoRa.Extended.Analytics
{
    [Tracker(typeof(C1CoverFlow))]
    public class HandleCoverFlow : ITrackHandler
    {
#pragma warning disable 0169
        /// <summary>
        /// Filled by composition from an export named "Log"; Track calls it unguarded.
        /// </summary>
        [Import("Log")]
        public Action<AnalyticsEvent> Log;
#pragma warning restore 0169

        public void Track(FrameworkElement associatedObject, AnalyticsEvent analyticsEvent, EventArgs eventArgs)
        {
            C1CoverFlow coverFlow = (C1CoverFlow)associatedObject;
            switch (analyticsEvent.Name)
            {
                case "SelectedIndexChanged":
                    // The index is stored as its decimal string, so 4 becomes "4".
                    analyticsEvent.ActionValue = coverFlow.SelectedIndex.ToString();
                    break;
            }

            // Events with any other name skip the switch and are logged as they arrived.
            Log(analyticsEvent);
        }
    }
}
