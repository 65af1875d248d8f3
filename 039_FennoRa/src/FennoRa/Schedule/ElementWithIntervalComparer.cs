/*
 * Orders framework elements by the start time of whatever their DataContext holds: a
 * VisualInterval's StartTime or an appointment's Start. Elements with any other context sort first
 * as DateTime.MinValue, and Default offers a shared instance.
 */
using System;
using System.Collections.Generic;
using System.Windows;


namespace FennoRa.Schedule
{
    internal class ElementWithIntervalComparer : IComparer<FrameworkElement>
    {
        // Static Fields
        public static readonly ElementWithIntervalComparer Default = new ElementWithIntervalComparer();

        // Methods
        public int Compare( FrameworkElement x, FrameworkElement y )
        {
            var time1 = GetStart( x );
            var time2 = GetStart( y );
            return DateTime.Compare( time1, time2 );
        }

        private static DateTime GetStart( FrameworkElement element )
        {
            var interval = element.DataContext as VisualInterval;
            if ( interval != null )
                return interval.StartTime;

            var app = element.DataContext as C1.C1Schedule.Appointment;
            if ( app != null )
                return app.Start;

            // Two elements with a null or unrelated context therefore compare as equal.
            return DateTime.MinValue;
        }
    }
}
