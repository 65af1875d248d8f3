/*
 * Records the newly selected color as the action value of color-change analytics events, then
 * hands every event on to the injected Log delegate.
 */
using System;
using System.Windows;
using FennoRa;
using Microsoft.WebAnalytics;
using Microsoft.WebAnalytics.Contracts;
using System.ComponentModel.Composition;

namespace FennoRa.Extended.Analytics
{
    [Tracker(typeof(C1ColorPicker))]
    public class HandleColorPicker : ITrackHandler
    {
#pragma warning disable 0169
        /// <summary>
        /// Filled by composition from an export named "Log"; Track invokes it with no null check.
        /// </summary>
        [Import("Log")]
        public Action<AnalyticsEvent> Log;
#pragma warning restore 0169

        public void Track(FrameworkElement associatedObject, AnalyticsEvent analyticsEvent, EventArgs eventArgs)
        {
            // A control of any other type makes this cast throw InvalidCastException.
            C1ColorPicker colorPicker = (C1ColorPicker)associatedObject;
            switch (analyticsEvent.Name)
            {
                case "SelectedColorChanged":
                    // The action value holds the text form of the color rather than the color
                    // itself.
                    analyticsEvent.ActionValue = colorPicker.SelectedColor.ToString();
                    break;
            }

            Log(analyticsEvent);
        }
    }
}
