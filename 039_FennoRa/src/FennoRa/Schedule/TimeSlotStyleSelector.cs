/*
 * Picks one of four time-slot styles for a VisualInterval from two tests: whether the scheduler's
 * calendar info marks the slot as working time, and whether the slot starts on a whole hour. Slots
 * that start on the hour get the top variant, falling back to the plain work or free style when
 * that top style resource is absent. Styles are resolved from Resources on first use and cached.
 */
using System.Windows;
using System.Windows.Controls;


namespace FennoRa.Schedule
{
    /// <summary>
    /// Represents the logic to select a time slot style based on information for the data collection.
    /// </summary>
    public class TimeSlotStyleSelector : C1StyleSelector
    {
        private Style _workStyle;
        private Style _freeStyle;
        private Style _topWorkStyle;
        private Style _topFreeStyle;

        private Style WorkStyle
        {
            get { return _workStyle != null ? _workStyle : _workStyle = (Style)Resources["C1Scheduler_WorkSlot_Style"]; }
        }

        private Style FreeStyle
        {
            get { return _freeStyle != null ? _freeStyle : _freeStyle = (Style)Resources["C1Scheduler_FreeSlot_Style"]; }
        }

        private Style TopWorkStyle
        {
            get { return _topWorkStyle != null ? _topWorkStyle : _topWorkStyle = (Style)Resources["C1Scheduler_TopWorkSlot_Style"]; }
        }

        private Style TopFreeStyle
        {
            get { return _topFreeStyle != null ? _topFreeStyle : _topFreeStyle = (Style)Resources["C1Scheduler_TopFreeSlot_Style"]; }
        }

        public override Style SelectStyle( object item, DependencyObject container )
        {
            var interval = item as VisualInterval;
            if ( interval != null )
            {
                var scheduler = interval.Scheduler;
                // This holds the full time of day, but only its Minutes component is tested. So
                // 09:00 and 14:00 count as hour starts while 09:30 does not, and seconds are
                // ignored, so 09:00:30 also counts.
                var minutes = interval.StartTime.TimeOfDay;
                if ( scheduler != null )
                {
                    if ( scheduler.CalendarHelper.Info.IsWorkingDay( interval.StartTime )
                        && scheduler.CalendarHelper.Info.IsWorkingInterval( interval.StartTime, interval.EndTime ) )
                    {
                        if ( minutes.Minutes == 0 )
                        {
                            return TopWorkStyle ?? WorkStyle;
                        }
                        return WorkStyle;
                    }
                    else if ( minutes.Minutes == 0 )
                    {
                        return TopFreeStyle ?? FreeStyle;
                    }
                }
            }
            return FreeStyle;
        }
    }
}
