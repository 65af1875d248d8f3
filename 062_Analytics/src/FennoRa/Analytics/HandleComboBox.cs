/*
 * Sets the action value of analytics events raised by a C1ComboBox, then passes each event to the
 * imported Log delegate. Track reads the value from the control's current selection, chosen by
 * event name, and turns it into text. A C1ComboBoxItem gives its content, no selection gives the
 * text "null", and anything else gives its ToString. Events with other names are logged unchanged.
 */
using System;
using Microsoft.WebAnalytics.Contracts;
using System.Windows;
using System.ComponentModel.Composition;
using Microsoft.WebAnalytics;

namespace FennoRa.Analytics
{
    [Tracker(typeof(C1ComboBox))]
    public class HandleComboBox : ITrackHandler
    {
        /// <summary>
        /// Filled by composition under the contract name "Log"; Track invokes it without a null
        /// check, so it must be set before any event arrives.
        /// </summary>
        [Import("Log")]
        public Action<AnalyticsEvent> Log;
        public void Track(System.Windows.FrameworkElement associatedObject, AnalyticsEvent analyticsEvent, System.EventArgs eventArgs)
        {
            C1ComboBox element = (C1ComboBox)associatedObject;
            switch (analyticsEvent.Name)
            {
                case "SelectedValueChanged":
                    analyticsEvent.ActionValue = ToString(element.SelectedValue);
                    break;
                case "SelectedItemChanged":
                    analyticsEvent.ActionValue = ToString(element.SelectedItem);
                    break;
                case "SelectedIndexChanged":
                    analyticsEvent.ActionValue = element.SelectedIndex.ToString();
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
            if (element is C1ComboBoxItem)
            {
                return (element as C1ComboBoxItem).Content.ToString();
            }
            return element.ToString();
        }
    }
}
