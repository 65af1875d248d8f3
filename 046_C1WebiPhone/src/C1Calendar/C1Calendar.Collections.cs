using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


namespace C1.Web.iPhone.C1Calendar
{
    /// <summary>
    /// Presents a <see cref="C1CalendarDay"/> collection.
    /// </summary>
	public class C1CalendarDayCollection : System.Collections.CollectionBase
	{
		internal C1Calendar _calendar;
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="calendar"></param>
		public C1CalendarDayCollection(C1Calendar calendar)
		{
			_calendar = calendar;
		}

		/// <summary>
		/// OnInsertComplete event.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		protected override void OnInsertComplete(int index, Object value)
		{
			// Gives each inserted day a back-reference to this collection. This runs only on
			// insert, not when an item is replaced through the indexer.
			C1CalendarDay day = value as C1CalendarDay;
			if(day != null)
			{
				day.cz = this;
			}
		}
		/// <summary>
		/// Add day.
		/// </summary>
		/// <param name="day"></param>
		/// <returns></returns>
		public virtual int Add(C1CalendarDay day)
		{
			return List.Add(day);
		}
		/// <summary>
		/// Add days.
		/// </summary>
		/// <param name="days"></param>
		public virtual void AddRange(C1CalendarDay[] days)
		{
			if(days == null)
			{
				throw new ArgumentNullException();
			}
			if(days.Length != 0)
			{
				for( int i = 0; i < days.Length; i++)
				{
					List.Add(days[i]);
				}
			}
		}
		/// <summary>
		/// Clear days.
		/// </summary>
		public void Clear()
		{
			List.Clear();
		}
		/// <summary>
		/// Return true if the collection contains the day.
		/// </summary>
		/// <param name="day"></param>
		/// <returns></returns>
		public virtual bool Contains(C1CalendarDay day)
		{
			return List.Contains(day);
		}
		/// <summary>
		/// Searches for day.
		/// If the day is a C1CalendarDay object then returns its index value.
		/// If the day is a parsable string value then returns the String value's corresponding index value.
		/// </summary>
		/// <param name="day"></param>
		/// <returns></returns>
		public virtual int IndexOf(Object day)
		{
			if(day is C1CalendarDay)
			{
				return List.IndexOf(day);
			}

			if(day is string)
			{
				// DateTime.Parse throws FormatException on unparsable text. The match below is
				// exact, including the time part.
				DateTime cDate = DateTime.Parse((string)day);
				for(int i = 0;i < List.Count; i++)
				{
					if( ((C1CalendarDay)List[i]).Date == cDate)
					{
						return i;
					}
				}
				return -1;
			}

			if(day is DateTime)
			{
				for(int i = 0;i < List.Count; i++)
				{
					if(((C1CalendarDay)List[i]).Date == (DateTime)day)
					{
						return i;
					}
				}
				return -1;
			}
			
			// An int is returned as given, without a range check. Any type not handled above
			// throws.
			if(!(day is int))
			{
				throw new ArgumentException("Invalid parameter type.");
			}
			return (int)day;
		}
		/// <summary>
		/// Insert a day into specified position.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="day"></param>
		public virtual void Insert(int index, C1CalendarDay day)
		{
			List.Insert(index, day);
		}

		/// <summary>
		/// Remove a day.
		/// </summary>
		/// <param name="day"></param>
		public virtual void Remove(C1CalendarDay day)
		{
			List.Remove(day);
		}
		/// <summary>
		/// Remove a day.
		/// </summary>
		/// <param name="index"></param>
		public void RemoveAt(int index)
		{
			List.RemoveAt(index);
		}
		/// <summary>
		/// Remove a range of days.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="count"></param>
		public virtual void RemoveRange(int index, int count)
		{
			if(index < 0)
			{
				throw new ArgumentOutOfRangeException("index", index, "Argument cannot be negative.");
			}
			if(count < 0)
			{
				throw new ArgumentOutOfRangeException("count", count, "Argument cannot be negative.");

			}
			// Checks that the whole range lies inside the list before anything is removed, so a
			// bad range removes nothing.
			if(index + count > List.Count)
			{
				throw new ArgumentException("Arguments denote invalid range of elements.");
			}

			if(count != 0)
			{
				// Removes at the same index each time because later items shift down after every
				// removal. With index 2 and count 3, the items originally at 2, 3 and 4 are
				// removed.
				for(int i = 0; i < count; i++)
				{
					List.RemoveAt(index);
				}
			}
		}
		public virtual void Reverse()
		{
			this.InnerList.Reverse();
		}
		public virtual void Sort()
		{
			this.InnerList.Sort();	
		}
		public virtual void Sort(System.Collections.IComparer comparer)
		{
			this.InnerList.Sort(comparer);	
		}
		/// <summary>
		/// Return array.
		/// </summary>
		/// <returns></returns>
		public virtual C1CalendarDay[] ToArray()
		{
			C1CalendarDay[] days = new C1CalendarDay[0];
			// Passing the array type makes ArrayList return a typed C1CalendarDay[] rather than
			// object[].
			return (C1CalendarDay[])this.InnerList.ToArray(days.GetType());
			
		}
		/// <summary>
		/// Gets a <see cref="C1CalendarDay"/> object at specified index.
		/// </summary>
		public virtual C1CalendarDay this[Object obj]
		{
			get
			{
				// A null key or empty text yields null instead of throwing.
				if(obj == null || (obj is string && (string)obj == string.Empty) )
				{
					return null;
				}

				int index = IndexOf(obj);
				if(index < 0)
				{
					return null;
				}

				return (C1CalendarDay)List[index];
			}
			set
			{
				// Setting through a key that is not found is silently ignored.
				int index = this.IndexOf(obj);
				if(index < 0)
				{
					return;
				}
				List[index] = value;
			}
		}
	}


	/// <summary>
    /// Presents a <see cref="C1CalendarDayTemplate"/> collection.
    /// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	public class C1CalendarDayTemplateCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// Constructor.
		/// </summary>
        public C1CalendarDayTemplateCollection()
		{
		}

        /// <summary>
        /// Add a <see cref="C1CalendarDayTemplate"/> object.
        /// </summary>
        /// <param name="temp"></param>
        public void Add(C1CalendarDayTemplate temp)
		{
			this.List.Add(temp);
		}
        /// <summary>
        /// Adds an array of <see cref="C1CalendarDayTemplate"/> object to the collection.
        /// </summary>
        /// <param name="temps"></param>
		public void AddRange(C1CalendarDayTemplate[] temps)
		{
			// Throws NullReferenceException when temps is null.
			foreach(C1CalendarDayTemplate temp in temps)
			{
				this.List.Add(temp);
			}
		}
        /// <summary>
        /// Clear all items from the collection.
        /// </summary>
		public void Clear()
		{
			this.List.Clear();
		}
        /// <summary>
        /// Return true if the value is within the collection.
        /// </summary>
        /// <param name="temp"></param>
        /// <returns></returns>
        public bool Contains(C1CalendarDayTemplate temp)
		{
			return (this.List.IndexOf(temp) >= 0);
		}

		internal int GetIndex(Object obj)
		{
			// An int is used directly as the index, without a range check.
			if(obj is int)
			{
				return (int)obj;
			}
			if(!(obj is String))
			{
				throw new ArgumentException("Only template ID can be as indexer.");
			}
			
			for(int i = 0; i < this.List.Count; i++)
			{
				// Template IDs are compared with string equality, which is ordinal and
				// case-sensitive.
				if(((C1CalendarDayTemplate)this.List[i]).ID == obj.ToString())
				{
					return i;
				}
			}
			return -1;
		}
        /// <summary>
        /// Remove a <see cref="C1CalendarDayTemplate"/> object from the collection.
        /// </summary>
        /// <param name="temp"></param>
        public void Remove(C1CalendarDayTemplate temp)
		{
			this.List.Remove(temp);
		}
		/// <summary>
		/// Remove item from the collection at specified position.
		/// </summary>
		/// <param name="index"></param>
        public void RemoveAt(int index)
		{
			this.List.RemoveAt(index);
		}
        /// <summary>
        /// Return the item count within the collection.
        /// </summary>
        public int Count
		{
			get
			{
				return this.List.Count;
			}
		}
        /// <summary>
        /// Return or set a <see cref="C1CalendarDayTemplate"/> object value using its ID or index.
        /// </summary>
        public C1CalendarDayTemplate this[Object obj]
		{
			get
			{
				int index = this.GetIndex(obj);
				// Unlike the other collections, a missing key here throws instead of returning
				// null.
				if(index < 0)
				{
					throw new ArgumentException("Invalid Indexer.");
				}
				return (C1CalendarDayTemplate)this.List[index];
			}
			set
			{
				int index = this.GetIndex(obj);
				if(index < 0)
				{
					throw new ArgumentException("Invalid Indexer.");
				}
				this.List[index] = value;
			}
		}
	}


	/// <summary>
    /// Presents a <see cref="C1Date"/> collection.
    /// </summary>
	public class C1DateCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public C1DateCollection()
		{
		}

		/// <summary>
		/// Add a date.
		/// </summary>
		/// <param name="date"></param>
		/// <returns></returns>
		public virtual int Add(DateTime date)
		{
			return this.Add(new C1Date(date));
		}

		/// <summary>
		/// Add a <see cref="C1Date"/> object.
		/// </summary>
		/// <param name="date"> <see cref="C1Date"/> object.</param>
		/// <returns></returns>
		public virtual int Add(C1Date date)
		{
			// Keeps the list ascending by Date with no duplicates. A date that is already present
			// is not inserted again, and the index of the existing entry is returned.
			if(this.Contains(date))
			{
				return this.IndexOf(date);
			}

			System.Collections.IList list = this.List;
			for(int i = 0; i < list.Count; i++)
			{
				C1Date d = list[i] as C1Date;
				// The new date goes before the first later entry. For example, adding Jan 4 to Jan
				// 1, 3, 5 inserts it at index 2. If no entry is later, the date is appended at the
				// end.
				if(d.Date > date.Date)
				{
					list.Insert(i, date);
					return i;
				}
			}
			return this.List.Add(date);
		}

		/// <summary>
		/// Adds an array of <see cref="C1Date"/> object to the collection.
		/// <param name="dates">An array of <see cref="C1Date"/> object.</param>
		/// </summary>
		public virtual void AddRange(C1Date[] dates)
		{
			// Appends the dates in the given order. It does not apply the sorting or duplicate
			// check that Add(C1Date) performs.
			for(int i = 0; i < dates.Length; i++)
			{
				this.List.Add(dates[i]);
			}
		}

		/// <summary>
		/// Add dates between start DateTime and end DateTime.
		/// </summary>
		/// <param name="start"></param>
		/// <param name="end"></param>
		public virtual void AddRange(DateTime start, DateTime end)
		{
			// A reversed range is swapped, so (Jan 3, Jan 1) adds the same dates as (Jan 1, Jan
			// 3).
			if(end < start)
			{
				DateTime temp = end;
				end = start;
				start = temp;
			}

			// Steps through whole days from midnight and ignores the time of day. Jan 1 18:00 to
			// Jan 3 06:00 adds Jan 1, Jan 2 and Jan 3. Each date goes through Add, so the order
			// and no-duplicate rules still hold.
			for(DateTime d = start.Date; d <= end.Date; d = d.AddDays(1) )
			{
				Add(new C1Date(d));
			}
		}

		/// <summary>
		/// Clear collection.
		/// </summary>
		public void Clear()
		{
			this.List.Clear();
		}

		/// <summary>
		/// Return new collection.
		/// </summary>
		/// <returns></returns>
		public virtual C1DateCollection Clone()
		{
			C1DateCollection clone = new C1DateCollection();
			// Copies the references in the inner list, so the clone shares the same C1Date objects
			// as this collection.
			clone.InnerList.AddRange(this.InnerList);
			return clone;
		}
		/// <summary>
		/// Return true if the specified date is within the collection.
		/// </summary>
		/// <param name="date"></param>
		/// <returns></returns>
		public bool Contains(DateTime date)
		{
			for(int i = 0; i < this.List.Count; i++)
			{
				if(((C1Date)this.List[i]).Date == date)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Return true if the specified C1Date object is within the collection.
		/// </summary>
		/// <param name="date"></param>
		/// <returns></returns>
		public bool Contains(C1Date date)
		{
			DateTime d = date.Date;
			for(int i = 0; i < this.List.Count; i++)
			{
				if(((C1Date)this.List[i]).Date == d)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Return index value by date.
		/// </summary>
		/// <param name="date"></param>
		/// <returns></returns>
		public int IndexOf(DateTime date)
		{
			return this.List.IndexOf(date);
		}

        /// <summary>
        /// Returns index value base on <see cref="C1Date"/> object or DateTime or date string value.
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public int IndexOf(Object date)
		{
			// MinValue marks "no usable date". A type that is not handled ends up here and throws.
			// A date equal to MinValue also throws.
			DateTime vDate = DateTime.MinValue;
			// An int is returned as given, without a range check.
			if(date is int)
			{
				return (int)date;
			}

			if(date is C1Date)
			{
				vDate = ((C1Date)date).Date;
			}
			else if(date is string)
			{
				// DateTime.Parse throws FormatException on text it cannot parse.
				vDate = DateTime.Parse((string)date);
			}
			else if(date is DateTime)
			{
				vDate = (DateTime)date;
			}
			if(vDate == DateTime.MinValue)
			{
				throw new ArgumentException("Invalid parameter");
			}

			for(int i = 0; i < List.Count; i++)
			{
				// Matching uses exact DateTime equality, so a time part must match too.
				if(((C1Date)List[i]).Date == vDate)
				{
					return i;
				}
			}
			return -1;
		}

        /// <summary>
        /// Insert data to specified position.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="date"></param>
        public virtual void Insert(int index, C1Date date)
        {
            List.Insert(index, date);
        }

        /// <summary>
        /// Remove a <see cref="C1Date"/> object from the collection.
        /// </summary>
        /// <param name="date"></param>
		public virtual void Remove(C1Date date)
		{
			this.List.Remove(date);
		}

        /// <summary>
        /// Remove a C1Date object via its index.
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt(int index)
		{
			this.List.RemoveAt(index);
		}

        /// <summary>
        /// Sort the collection.
        /// </summary>
        public virtual void Sort()
		{
			this.InnerList.Sort();	
		}

        /// <summary>
        /// Sort the collection via specified comparer.
        /// </summary>
        /// <param name="comparer"></param>
        public virtual void Sort(System.Collections.IComparer comparer)
		{
			this.InnerList.Sort(comparer);	
		}

        /// <summary>
        /// Returns an array containing the same dates within the collection.
        /// </summary>
        /// <returns></returns>
        public virtual DateTime[] ToArray()
		{
			// ToArray with the array type returns a typed C1Date[]. Each entry is then converted
			// to its Date.
			C1Date[] list = new C1Date[InnerList.Count];
			list =(C1Date[])this.InnerList.ToArray(list.GetType());
			DateTime[] dates = new DateTime[list.Length];
			for(int i = 0; i < list.Length; i++)
			{
				dates[i] = list[i].Date;
			}
			return dates;
		}
		/// <summary>
		/// Gets or sets the <see cref="C1Date"/> object at specified index.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public virtual C1Date this[Object obj]
		{
			get
			{
				// A null key or empty text yields null instead of throwing.
				if(obj == null || (obj is string && (string)obj == string.Empty) )
				{
					return null;
				}

				int index = IndexOf(obj);
				if(index < 0)
				{
					return null;
				}

				return (C1Date)List[index];
			}
			set
			{
				// Setting through a key that is not found is silently ignored.
				int index = this.IndexOf(obj);
				if(index < 0)
				{
					return;
				}
				List[index] = value;
			}
		}
	}
}
