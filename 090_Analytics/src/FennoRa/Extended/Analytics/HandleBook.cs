/*
 * Adds the book's current page to page-change analytics events, then forwards every event, changed
 * or not, to the Log delegate that composition injects.
 */
using System;
using System.Windows;
using FennoRa;
using Microsoft.WebAnalytics;
using Microsoft.WebAnalytics.Contracts;
using System.ComponentModel.Composition;

namespace FennoRa.Extended.Analytics
{
    [Tracker(typeof(C1Book))]
    public class HandleBook : ITrackHandler
    {
#pragma warning disable 0169
        /// <summary>
        /// Filled by composition from an export named "Log"; Track calls it with no null check, so
        /// it must be set first.
        /// </summary>
        [Import("Log")]
        public Action<AnalyticsEvent> Log;
#pragma warning restore 0169

        public void Track(FrameworkElement associatedObject, AnalyticsEvent analyticsEvent, EventArgs eventArgs)
        {
            // Throws InvalidCastException if the tracker is attached to anything other than a
            // C1Book.
            C1Book book = (C1Book)associatedObject;
            switch (analyticsEvent.Name)
            {
                case "CurrentPageChanged":
                    // For example, page 3 is stored as the action value "3".
                    analyticsEvent.ActionValue = book.CurrentPage.ToString();
                    break;
            }

            Log(analyticsEvent);
        }
    }
}
