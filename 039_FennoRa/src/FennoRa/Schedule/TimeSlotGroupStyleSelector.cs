/*
 * Chooses the style for a group of time slots from the group's first VisualInterval. It uses the
 * work-hour style when the scheduler's calendar info reports both a working day and a working
 * interval for that slot, and the free-hour style otherwise. Both styles come from Resources on
 * first use and are cached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace FennoRa.Schedule
{
    /// <summary>
    /// Represents the logic to select a FennoRa.Schedule.TimeSlotGroup style based on information for the time slot collection.
    /// </summary>
    public class TimeSlotGroupStyleSelector : C1StyleSelector
    {
        private Style _workStyle;
        private Style _freeStyle;

        private Style WorkStyle
        {
            get
            {
                return _workStyle != null ? _workStyle : _workStyle = (Style)Resources["PART_C1Scheduler_WorkHour_Style"];
            }
        }

        private Style FreeStyle
        {
            get
            {
                return _freeStyle != null ? _freeStyle : _freeStyle = (Style)Resources["PART_C1Scheduler_FreeHour_Style"];
            }
        }

        public override Style SelectStyle( object item, DependencyObject container )
        {
            var visGroup = item as CollectionViewGroup;
            if ( visGroup != null )
            {
                // Only the first item is inspected, so the whole group takes the working status of
                // its first slot. A first item that is not an interval, or an interval without a
                // scheduler, yields the free style.
                var interval = visGroup.Items[ 0 ] as VisualInterval;
                if ( interval != null )
                {
                    var scheduler = interval.Scheduler;
                    if ( scheduler != null )
                    {
                        if ( scheduler.CalendarHelper.Info.IsWorkingDay( interval.StartTime )
                            && scheduler.CalendarHelper.Info.IsWorkingInterval( interval.StartTime, interval.EndTime ) )
                        {
                            return WorkStyle;
                        }
                    }
                }
            }
            return FreeStyle;
        }
    }
}
