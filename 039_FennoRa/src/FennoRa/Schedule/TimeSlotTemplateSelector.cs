/*
 * Returns the work-slot or free-slot data template for a VisualInterval, using the same
 * working-day and working-interval test on the scheduler's calendar info as the slot style
 * selectors. Non-interval items, intervals without a scheduler, and a resource that is not a
 * DataTemplate all yield null. Resources is read on every call, with no caching.
 */
using System.Windows;
using System.Windows.Controls;


namespace FennoRa.Schedule
{
    /// <summary>
    /// Represents the logic to select a time slot template based on information for the data collection.
    /// </summary>
    public class TimeSlotTemplateSelector : C1DataTemplateSelector
    {
        public override DataTemplate SelectTemplate( object item, DependencyObject container )
        {
            var interval = item as VisualInterval;
            object template = null;
            if ( interval != null )
            {
                var scheduler = interval.Scheduler;
                if ( scheduler != null )
                {
                    template = scheduler.CalendarHelper.Info.IsWorkingDay( interval.StartTime )
                                && scheduler.CalendarHelper.Info.IsWorkingInterval( interval.StartTime, interval.EndTime )
                                ? Resources["PART_C1Scheduler_WorkSlot_Template"]
                                : Resources["PART_C1Scheduler_FreeSlot_Template"];
                }
            }
            return template as DataTemplate;
        }
    }
}
