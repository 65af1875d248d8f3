namespace C1.Web.iPhone.C1Calendar
{
	using System;
	using System.Collections;

	/// <summary>
	/// Defines a collection that holds <see cref="C1CalendarDay"/> objects.
	/// </summary>
	public class C1CalendarDayCollection : System.Collections.CollectionBase
	{
		internal C1Calendar _calendar;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1CalendarDayCollection"/> class.
		/// </summary>
		/// <param name="calendar">Parent calendar.</param>
		public C1CalendarDayCollection(C1Calendar calendar)
		{
			this._calendar = calendar;
		}

		/// <summary>
		/// Performs additional custom processes after inserting a new element into the <see cref="C1CalendarDayCollection"/> instance.
		/// </summary>
		/// <param name="index">The zero-based index at which to insert value. </param>
		/// <param name="value">The new value of the element at index.</param>
		protected override void OnInsertComplete(int index, object value)
		{
			// Only inserts set the owner; replacing an item through the indexer setter leaves the
			// new day without an owner.
			C1CalendarDay temp = value as C1CalendarDay;
			if (temp != null)
			{
				temp._owner = this;
			}
		}

		#region ** public method
		/// <summary>
		/// Adds a new day to this collection.
		/// </summary>
		/// <param name="day">Day to be added.</param>
		/// <returns>
		/// The position into which the new element was inserted.
		/// </returns>
		public virtual int Add(C1CalendarDay day)
		{
			return base.List.Add(day);
		}

		/// <summary>
		/// Adds a range of <see cref="C1CalendarDay"/>.
		/// </summary>
		/// <param name="days">Days to add.</param>
		public virtual void AddRange(C1CalendarDay[] days)
		{
			if (days == null)
			{
				throw new ArgumentNullException();
			}

			if (days.Length > 0)
			{
				for (int i = 0; i < days.Length; i++)
				{
					// Items are added one by one through List, so each one passes OnInsertComplete
					// and gets its owner set.
					base.List.Add(days[i]);
				}
			}
		}

		/// <summary>
		/// Removes all the <see cref="C1CalendarDay"/>s.
		/// </summary>
		public void Clear()
		{
			base.List.Clear();
		}
		
		/// <summary>
		/// Determines whether the collection contains the specified <see cref="C1CalendarDay"/>.
		/// </summary>
		/// <param name="day"><see cref="C1CalendarDay"/> to check.</param>
		/// <returns>True if the <paramref name="day"/> contained; otherwise false.</returns>
		public virtual bool Contains(C1CalendarDay day)
		{
			return base.List.Contains(day);
		}

		/// <summary>
		/// Determines the index of a specified <see cref="C1CalendarDay"/> in 
		/// the collection.
		/// </summary>
		/// <param name="day">
		/// This parameter can be:
		/// The <see cref="C1CalendarDay.Date"/> in form of <see cref="System.DateTime"/> object and string,
		/// The index integer number,
		/// or a <see cref="C1CalendarDay"/> object.
		/// </param>
		/// <returns>The index of the <see cref="C1CalendarDay"/>, if found; otherwise, -1.</returns>
		/// <seealso cref="C1CalendarDay"/>
		/// <seealso cref="System.DateTime"/>
		public virtual int IndexOf(object day)
		{
			if (day is C1CalendarDay)
				return base.List.IndexOf(day);

			if (day is string)
			{
				// Parse uses the current culture and throws FormatException on text it cannot
				// read; the match is exact, time included.
				DateTime date = DateTime.Parse((string)day);

				for (int i = 0; i < base.List.Count; i++)
				{
					if (((C1CalendarDay)base.List[i]).Date == date)
					{
						return i;
					}
				}
				return -1;
			}

			if (day is DateTime)
			{
				for (int i = 0; i < base.List.Count; i++)
				{
					if (((C1CalendarDay)base.List[i]).Date == (DateTime)day)
					{
						return i;
					}
				}
				return -1;
			}

			// An integer is returned as given without a range check, so the indexer may throw for
			// an out-of-range number.
			if (day is int)
			{
				return (int)day;
			}

			// Null and any other type end here; the indexer getter screens out null and empty
			// strings before calling this.
			throw new ArgumentException("Invalid parameter type.");
		}

		/// <summary>
		/// Inserts <paramref name="day"/> into the list.
		/// </summary>
		/// <param name="index">The zero-based index at which <paramref name="day"/> should be inserted.</param>
		/// <param name="day"><see cref="C1CalendarDay"/> to insert.</param>
		public virtual void Insert(int index, C1CalendarDay day)
		{
			base.List.Insert(index, day);
		}
		
		/// <summary>
		/// Removes specified <see cref="C1CalendarDay"/> from the collection.
		/// </summary>
		/// <param name="day"><see cref="C1CalendarDay"/> to be removed.</param>
		public virtual void Remove(C1CalendarDay day)
		{
			base.List.Remove(day);
		}

		/// <summary>
		/// Removes the element that at a specified index from the collection.
		/// </summary>
		/// <param name="index">The index of the element to remove.</param>
		public void RemoveAt(int index)
		{
			base.List.RemoveAt(index);
		}

		/// <summary>
		/// Removes a range of <see cref="C1CalendarDay"/>s from the collection.
		/// </summary>
		/// <param name="index">The zero-based starting index of the days to remove.</param>
		/// <param name="count">The number of days to be removed.</param>
		/// <exception cref="ArgumentOutOfRangeException">index not zero - based</exception>
		/// <exception cref="ArgumentOutOfRangeException">count not zero - based</exception>
		/// <exception cref="ArgumentException">Invalid range of elements</exception>
		public virtual void RemoveRange(int index, int count)
		{
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException("index", index, "Argument cannot be negative.");
			}
			else if (count < 0)
			{
				throw new ArgumentOutOfRangeException("count", count, "Argument cannot be negative.");
			}
			else if (index + count > List.Count)
			{
				throw new ArgumentException("Arguments denote invalid range of elements.");
			}
			else if (count > 0)
			{
				// Removing at the same index repeatedly works because each removal shifts the
				// following items down by one.
				for (int i = 0; i < count; i++)
				{
					List.RemoveAt(index);
				}
			}
		}

		/// <summary>
		/// Reverses the order of all the days in the collection.
		/// </summary>
		public virtual void Reverse()
		{
			// InnerList bypasses the CollectionBase notification hooks; order changes need none.
			base.InnerList.Reverse();
		}

		/// <summary>
		/// Sorts all the days in the list, using the default comparer.
		/// </summary>
		public virtual void Sort()
		{
			// The default comparer needs items that implement IComparable, so this throws for
			// C1CalendarDay items.
			base.InnerList.Sort();
		}

		/// <summary>
		/// Sorts all the days in the list, using the specified <see cref="IComparer"/>.
		/// </summary>
		/// <param name="comparer">The <see cref="IComparer"/> to use when comparing elements.</param>
		public virtual void Sort(System.Collections.IComparer comparer)
		{
			base.InnerList.Sort(comparer);
		}
		
		/// <summary>
		/// Copies all the elements of the current collection to a new <see cref="C1CalendarDay"/> array.
		/// </summary>
		public virtual C1CalendarDay[] ToArray()
		{
			C1CalendarDay[] strObjectArray = new C1CalendarDay[0];
			return (C1CalendarDay[])base.InnerList.ToArray(strObjectArray.GetType());
		}
		#endregion

		#region ** public indexers
		/// <summary>
		/// Indexer by days. 
		/// </summary>
		/// <seealso cref="IndexOf"/>
		public virtual C1CalendarDay this[object obj]
		{
			get
			{
				// Null or an empty string returns null rather than letting IndexOf throw.
				if (obj == null || (obj is string && (string)obj == string.Empty))
				{
					return null;
				}
				int index = IndexOf(obj);
				if (index < 0)
				{
					return null;
				}
				return (C1CalendarDay)base.List[index];
			}
			set
			{
				// An unknown key makes the setter do nothing; it never adds a new day.
				int index = IndexOf(obj);
				if (index < 0)
				{
					return;
				}
				base.List[index] = value;
			}
		}
		#endregion
	}
}
