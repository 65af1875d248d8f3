/*
 * Builds action values for analytics events from a C1TreeView and forwards every event to the
 * imported Log delegate. Drag events record the drag effect and the dragged source, selection
 * changes record the newly added items, and item clicks record the clicked source. Items are named
 * by their header when they are C1TreeViewItem, and by ToString otherwise.
 */
using System;
using Microsoft.WebAnalytics.Contracts;
using System.Windows;
using System.ComponentModel.Composition;
using Microsoft.WebAnalytics;
using System.Windows.Controls;
using System.Linq;

namespace FennoRa.Analytics
{
    [Tracker(typeof(C1TreeView))]
    public class HandleRadTreeView : ITrackHandler
    {
        [Import("Log")]
        public Action<AnalyticsEvent> Log;
        public void Track(System.Windows.FrameworkElement associatedObject, AnalyticsEvent analyticsEvent, System.EventArgs eventArgs)
        {
            C1TreeView element = (C1TreeView)associatedObject;
            switch (analyticsEvent.Name)
            {
                case "DragStart":
                case "DragOver":
                case "DragDrop":
                    DragDropEventArgs dragArgs = (DragDropEventArgs)eventArgs;
                    // Effect and source are joined by a pipe; for example, an effect that prints
                    // as Move and a source item with header Docs give "Move|Docs".
                    analyticsEvent.ActionValue = dragArgs.Effect + "|" + ToString(dragArgs.DragSource);
                    break;
                case "SelectionChanged":
                    SelectionChangedEventArgs selectionArgs = (SelectionChangedEventArgs)eventArgs;
                    // Only added items are recorded and removed ones are ignored, so an empty
                    // AddedItems list gives an empty string.
                    analyticsEvent.ActionValue = string.Join("|", selectionArgs.AddedItems.Cast<object>().Select(o => ToString(o)).ToArray());
                    break;
                case "ItemClick":
                    SourcedEventArgs clickArgs = (SourcedEventArgs)eventArgs;
                    analyticsEvent.ActionValue = ToString(clickArgs.Source);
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
            if (element is C1TreeViewItem)
            {
                return (element as C1TreeViewItem).Header.ToString();
            }
            return element.ToString();
        }
    }
}
