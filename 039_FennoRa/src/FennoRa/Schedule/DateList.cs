using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using C1.C1Schedule;
using C1.Util.Localization;
using FennoRa.Data;
using System.Windows.Controls.Primitives;
using System.Windows.Resources;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Represents the sorted collection of <see cref="DateTime"/> values.
    /// </summary>
    public class DateList : ReentrantObservableCollection<DateTime>
    {
        List<DateTime> _items;

        /// <summary>
        /// Initializes a new instance of the <see cref="DateList"/> class.
        /// </summary>
        public DateList()
            : base()
        {
            // Collection<T>'s parameterless constructor backs Items with a List<T>, which this
            // cast relies on to get BinarySearch.
            _items = (List<DateTime>)Items;
        }

        /// <summary>
        /// Adds the date into the list if it doesn't exist in the sorted collection.
        /// </summary>
        /// <param name="item">The <see cref="DateTime"/> value.</param>
        public new void Add(DateTime item)
        {
            // BinarySearch returns the complement of the insertion point when the value is
            // missing. For [1, 3, 5], adding 4 gives ~2, so 4 is inserted at index 2. Values
            // already present are ignored.
            int index = _items.BinarySearch(item);
            if (index < 0)
                index = ~index;
            else
                return;

            // Add here hides the base method, so calling Add through a Collection<DateTime> or
            // IList reference appends without sorting or skipping duplicates.
            InsertItem(index, item);
        }

        /// <summary>
        /// Determines whether the sorted collection contains a specific <see cref="DateTime"/> value.
        /// </summary>
        /// <param name="item">The <see cref="DateTime"/> value.</param>
        public bool Contains(DateTime item)
        {
            return _items.BinarySearch(item.Date) >= 0;
        }

        internal bool IsFullWeek(DayOfWeek firstDayOfWeek)
        {
            // A full week needs a multiple of 7 dates starting on the given first day of the week.
            if (this.Count == 0 || this.Count % 7 != 0)
                return false;
            // at least the 1st day of the row should match the first day of the week
            if (this[0].DayOfWeek != firstDayOfWeek)
                return false;
            return true;
        }
    }
}
