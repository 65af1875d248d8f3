/*
 * For value-change analytics events from a C1PropertyGrid, stores the grid's selected object as
 * text in the event, then logs every event through the injected delegate.
 */
using System;
using System.Windows;
using FennoRa;
using Microsoft.WebAnalytics;
using Microsoft.WebAnalytics.Contracts;
using System.ComponentModel.Composition;

namespace FennoRa.Extended.Analytics
{
    [Tracker(typeof(C1PropertyGrid))]
    public class HandlePropertyGrid : ITrackHandler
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
            C1PropertyGrid propertyGrid = (C1PropertyGrid)associatedObject;
            switch (analyticsEvent.Name)
            {
                case "ValueChanged":
                    // The action value is the selected object's ToString result; SelectedObject
                    // must be non-null here or the call throws.
                    analyticsEvent.ActionValue = propertyGrid.SelectedObject.ToString();
                    break;
            }

            Log(analyticsEvent);
        }
    }
}
