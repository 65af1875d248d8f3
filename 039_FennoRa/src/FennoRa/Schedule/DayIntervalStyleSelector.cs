using System;
using System.Windows;
using System.Windows.Controls;


namespace FennoRa.Schedule
{
    /// <summary>
    /// Represents the logic to select a VisualInterval kind FennoRa.Schedule.Style based on information for the data collection.
    /// </summary>
    public class DayIntervalStyleSelector : C1StyleSelector
    {
        /// <summary>
        /// These resource keys lack the PART_ prefix used by DayGroupStyleSelector.
        /// </summary>
        private Style _today;
        private Style _day;

        // determine the style is Today or generic Day
        private Style Day
        {
            get { return _day != null ? _day : _day = (Style)Resources["C1Scheduler_Day_Style"]; }
        }

        private Style Today
        {
            get { return _today != null ? _today : _today = (Style)Resources["C1Scheduler_Today_Style"]; }
        }

        public override Style SelectStyle( object item, DependencyObject container )
        {
            var interval = item as VisualInterval;
            if ( interval != null )
            {
                // Compares the start date with the machine's local current date.
                if ( interval.StartTime.Date == DateTime.Today )
                {
                    return Today ?? Day;
                }
            }
            return Day;
        }
    }
}
