/*
 * Chooses the style for a day group in a grouped collection view from the first VisualInterval in
 * the group. When the group's first item is itself a group, it looks one nesting level deeper. It
 * returns the today style when that interval starts on the current date and the day style
 * otherwise. Both styles are looked up in Resources on first use and then cached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace FennoRa.Schedule
{
    /// <summary>
    /// Represents the logic to select a FennoRa.Schedule.DayGroup kind style based on information for the time slot collection.
    /// </summary>
    public class DayGroupStyleSelector : C1StyleSelector
    {
        private Style _today;
        private Style _day;

        // determine the style is Today or generic Day
        private Style Day
        {
            // The cached value only sticks once the lookup returns non-null, so a missing resource
            // is looked up again on every call.
            get { return _day != null ? _day : _day = (Style)Resources["PART_C1Scheduler_Day_Style"]; }
        }

        private Style Today
        {
            get { return _today != null ? _today : _today = (Style)Resources["PART_C1Scheduler_Today_Style"]; }
        }

        public override Style SelectStyle( object item, DependencyObject container )
        {
            VisualInterval interval = null;
            var group = item as CollectionViewGroup;
            if ( group != null && group.ItemCount >0)
            {
                var g = group.Items[0];
                if ( g is VisualInterval )
                {
                    interval = g as VisualInterval;
                }
                else if(g is CollectionViewGroup)
                {
                    interval = (g as CollectionViewGroup).Items[0] as VisualInterval;
                }
            }
            if ( interval != null )
            {
                if ( interval.StartTime.Date == DateTime.Today )
                {
                    return Today ?? Day;
                }
            }
            return Day;
        }
    }
}
