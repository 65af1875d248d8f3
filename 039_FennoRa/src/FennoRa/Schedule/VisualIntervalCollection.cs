/*
 * Holds time-ordered VisualInterval objects and finds them by time. The time indexers first check
 * that a time lies between the first interval's start and the last interval's end. They then
 * binary-search with Compare, which places an interval before, after or around a time, so the
 * intervals must be sorted and must not overlap. The range indexer turns a start and end pair into
 * an inclusive index range and returns the intervals in it.
 */
using System.Collections.Generic;
using System;


namespace FennoRa.Schedule
{
    /// <summary>
    /// Represents a collection of FennoRa.Schedule.VisualInterval objects.
    /// </summary>
    public class VisualIntervalCollection : DeferrableObservableCollection<VisualInterval>
    {
        /// <summary>
        /// Initializes a new instance of the FennoRa.Schedule.VisualIntervalCollection class.
        /// </summary>
        public VisualIntervalCollection() : base()
        {}

        /// <summary>
        /// Gets the element at the specified index.
        /// </summary>
        /// <param name="index">The index of the element to get.</param>
        /// <returns>A FennoRa.Schedule.VisualInterval object.</returns>
        public VisualInterval this[int index]
        {
            get
            {
                // Only indices at or past Count yield null here; every other index goes to the
                // base indexer.
                if ( index < Count )
                {
                    return base[ index ];
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the element at the specified time.
        /// </summary>
        /// <param name="time">A time.</param>
        /// <returns>A FennoRa.Schedule.VisualInterval object.</returns>
        public VisualInterval this[DateTime time]
        {
            get
            {
                if ( Count > 0 )
                {
                    var first = this[ 0 ].StartTime;
                    var last = this[ Count - 1 ].EndTime;
                    // A time inside the outer span but in a gap between intervals gives a negative
                    // search result, and therefore null.
                    if ( time >= first && time < last )
                    {
                        var result = InternalBinarySearch( Items, time );
                        if ( result >= 0 )
                        {
                            return this[ result ];
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Gets items that start or (and) end within a specified time period.
        /// </summary>
        /// <param name="start">A start of a time period.</param>
        /// <param name="end">An end of a time period.</param>
        /// <returns>A list of FennoRa.Schedule.VisualInterval</returns>
        internal List<VisualInterval> this[DateTime start, DateTime end]
        {
            get
            {
                var intervals = new List<VisualInterval>();
                if ( Count > 0 )
                {
                    if ( end == start )
                    {
                        // With equal ends the list holds exactly one element, which is null when
                        // no interval covers that time.
                        intervals.Add( this[ start ] );
                    }
                    else
                    {
                        if ( end < start )
                        {
                            var temp = end;
                            end = start;
                            start = temp;
                        }
                        // This makes the end inclusive. With 30-minute slots from 09:00, a query
                        // from 09:15 to 10:00 becomes 09:15 to 09:59:59. That hits slot 0
                        // (09:00–09:30) and slot 1 (09:30–10:00) but not the slot starting at
                        // 10:00.
                        end = end.AddSeconds( -1d ); // substract one sec to get inclusive end
                        var first = this[ 0 ].StartTime;
                        var last = this[ Count - 1 ].EndTime;
                        if ( start < last && end >= first )
                        {
                            var startIndex = InternalBinarySearch( Items, start );
                            if ( startIndex < 0 )
                            {
                                // A miss returns the complement of the insertion point, which is
                                // the first interval starting after the time, so a start in a gap
                                // begins at the next interval.
                                startIndex = ~startIndex;
                                if ( startIndex >= Count )
                                {
                                    return intervals;
                                }
                            }
                            var endIndex = InternalBinarySearch( Items, end );
                            if ( endIndex < 0 )
                            {
                                endIndex = ~endIndex;
                                if ( endIndex >= Count )
                                {
                                    endIndex = Count - 1;
                                }
                                else
                                {
                                    // For the end, the insertion point is stepped back to the last
                                    // interval ending before the time, and an insertion point past
                                    // the end clamps to the last interval.
                                    endIndex--;
                                    if ( endIndex < 0 )
                                    {
                                        return intervals;
                                    }
                                }
                            }
                            for ( var i = startIndex; i <= endIndex; i++ )
                            {
                                intervals.Add( this[ i ] );
                            }
                        }
                    }
                }
                return intervals;
            }
        }

        // Binary search on intervals collection
        internal static int InternalBinarySearch( IList<VisualInterval> list, DateTime value )
        {
            var min = 0;
            var max = list.Count - 1;
            while ( min <= max )
            {
                // The midpoint is computed this way so that min plus max cannot overflow.
                var mid = min + ( ( max - min ) >> 1 );
                var compareResult = Compare( list[ mid ], value );
                if ( compareResult == 0 )
                    return mid;
                if ( compareResult < 0 )
                    min = mid + 1;
                else
                    max = mid - 1;
            }
            // As with List<T>.BinarySearch, a miss returns the bitwise complement of the insertion
            // point, which is always negative.
            return ~min;
        }

        /// <summary>
        /// Returns -1 when the interval ends at or before the time and so lies before it, and 1
        /// when it starts after the time. Returns 0 when [StartTime, EndTime) contains the time,
        /// and a null interval counts as lying before.
        /// </summary>
        internal static int Compare( VisualInterval x, DateTime value )
        {
            if ( x == null )
            {
                return -1;
            }

            if ( value >= x.EndTime )
            {
                return -1;
            }
            if ( value < x.StartTime )
            {
                return 1;
            }
            return 0;
        }
    }
}
