using System;
using System.Collections.Generic;
using System.Linq;

namespace C1.C1Schedule
{
	/// <summary>
	/// Represents list of dates.
	/// </summary>
	public class DateList
	{
		#region fields
		/// <summary>
		/// Add keeps this list sorted ascending, date-only and without duplicates. Every
		/// BinarySearch lookup below depends on that order.
		/// </summary>
		List<DateTime> _items;

		event EventHandler _handlers;
		#endregion

		#region ctor
		/// <summary>
		/// Creates new instance of the <see cref="DateList"/> class.
		/// </summary>
		public DateList()
		{
			_items = new List<DateTime>();
		}

		internal event EventHandler ListChanged
		{
			add
			{
				_handlers += value;
			}
			remove
			{
				_handlers -= value;
			}
		}

		void OnListChanged()
		{
			// Handlers receive null event args, so they must not read anything from them.
			if (_handlers != null)
				_handlers(this, null);
		}
		#endregion

		#region object model
		/// <summary>
		/// Gets number of elements in the list.
		/// </summary>
		public int Count
		{
			get
			{
				return _items.Count;
			}
		}

		/// <summary>
		/// Adds new element to list.
		/// </summary>
		/// <param name="item">Element to add.</param>
		public void Add(DateTime item)
		{
			// The time of day is dropped, so 9:30 and 17:00 on the same day become one entry.
			item = item.Date;
			int index = _items.BinarySearch(item);
			if (index < 0)
			{
				// A negative result is the complement of the insertion point, e.g. ~(-3) = 2. A
				// date already present is ignored and raises no ListChanged.
				index = ~index;
				_items.Insert(index, item);
				OnListChanged();
			}
		}

		/// <summary>
		/// Removes all elements from the list.
		/// </summary>
		public void Clear()
		{
			_items.Clear();
			// ListChanged is raised even when the list was already empty.
			OnListChanged();
		}

		/// <summary>
		/// Removes the specified date from the list.
		/// </summary>
		/// <param name="item">Element to remove.</param>
		public void Remove(DateTime item)
		{
			_items.Remove(item.Date);
			// ListChanged is raised whether or not the date was present.
			OnListChanged();
		}

		/// <summary>
		/// Removes the element at the specified index of the list.
		/// </summary>
		/// <param name="index">The index of the element to remove.</param>
		public void RemoveAt(int index)
		{
			_items.RemoveAt(index);
			OnListChanged();
		}

		/// <summary>
		/// Determines whether an element is in the list.
		/// </summary>
		/// <param name="item">Searched element.</param>
		public bool Contains(DateTime item)
		{
			return (_items.BinarySearch(item.Date) >= 0);
		}

		/// <summary>
		/// Determines whether any of the specified dates is in the list.
		/// </summary>
		/// <param name="days">Dates to test.</param>
		public bool Contains(DateTime[] days)
		{
			for (int i = 0; i < days.Length; i++ )
			{
				// Unlike Contains(DateTime), these dates are searched as given. A value carrying a
				// time of day therefore never matches a stored date.
				if (_items.BinarySearch(days[i]) >= 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Determines whether any of the specified dates is in the list.
		/// </summary>
		/// <param name="days">Dates to test.</param>
		public bool Contains(IList<DateTime> days)
		{
			foreach (DateTime date in days)
			{
				if (_items.BinarySearch(date) >= 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the date previous to specified date from the list.
		/// </summary>
		/// <param name="item">Specified date.</param>
		/// <returns>Requested date. Operation can fails if there are no requested date in the list; returns DateTime.MinValue in such case.</returns>
		public DateTime GetPreviousDate(DateTime item)
		{
			// A present date finds its own index, so index - 1 is strictly earlier. For example,
			// in {1, 5, 9} a search for 5 gives 1.
			int index = _items.BinarySearch(item.Date);
			if (index < 0)
				index = ~index;
			if (index == 0)
				return DateTime.MinValue;
			return _items[index - 1];
		}

		/// <summary>
		/// Gets the date next to specified date from the list.
		/// </summary>
		/// <param name="item">Specified date.</param>
		/// <returns>Requested date. Operation can fails if there are no requested date in the list; returns DateTime.MaxValue in such case.</returns>
		public DateTime GetNextDate(DateTime item)
		{
			// Searching the following day skips the given date itself. For example, in {1, 5, 9} a
			// search for 5 looks up 6, whose insertion point 2 yields 9.
			int index = _items.BinarySearch(item.Date.AddDays(1));
			if (index < 0)
				index = ~index;
			if (index == _items.Count)
				return DateTime.MaxValue;
			return _items[index];
		}
		#endregion

		/// <summary>
		/// Gets the underlying list of dates.
		/// </summary>
		public List<DateTime> Items
		{
			get
			{
				// This is the live list, not a copy, so changes made through it raise no
				// ListChanged.
				return _items;
			}
		}
	}
}
