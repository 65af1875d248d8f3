namespace C1.Web.iPhone.C1Calendar
{
	using System;

	/// <summary>
	/// Holds a series of <see cref="C1Date"/> object.
	/// </summary>
	/// <seealso cref="C1.Web.iPhone.C1Calendar.C1Date" />
	public class C1DateCollection : System.Collections.CollectionBase
	{
		#region ** ctor
		/// <summary>
		/// Initializes a new instance of the <see cref="C1DateCollection"/> class.
		/// </summary>
		public C1DateCollection()
		{
		}
		#endregion

		
		#region ** public methods
		/// <summary>
		/// Adds a date to this collection.
		/// </summary>
		/// <param name="date">The <see cref="DateTime"/> to be added.</param>
		/// <returns>
		/// The position into which the new element was inserted.
		/// </returns>
		public virtual int Add(DateTime date)
		{
			return this.Add(new C1Date(date));
		}

		/// <summary>
		/// Adds a date to this collection.
		/// </summary>
		/// <param name="date">The <see cref="C1Date"/> to be added.</param>
		/// <returns>
		/// The position into which the new element was inserted.
		/// </returns>
		public virtual int Add(C1Date date)
		{
			// Duplicates are not added; the index of the existing entry is returned instead.
			if (this.Contains(date))
			{
				return this.IndexOf(date);
			}

			System.Collections.IList list = base.List;
			// Inserts before the first later date, which keeps the list ascending as long as every
			// add goes through this method. For example, adding the 5th to [3rd, 7th] returns 1.
			for (int i = 0; i < list.Count; i++)
			{
				C1Date compare = (C1Date)list[i];
				if (compare.Date > date.Date)
				{
					list.Insert(i, date);
					return i;
				}
			}

			return base.List.Add(date);
		}

		/// <summary>
		/// Adds an array of <see cref="C1Date"/> objects.
		/// </summary>
		/// <param name="dates">The dates to add.</param>
		public virtual void AddRange(C1Date[] dates)
		{
			for (int i = 0; i < dates.Length; i++)
			{
				// This bypasses the sorted, duplicate-free Add, so the result may be out of order
				// or hold repeats; call Sort to restore the order.
				base.List.Add(dates[i]);
			}
		}

		/// <summary>
		/// Adds a peroid from <paramref name="start"/> to <paramref name="end"/> to
		/// this collection.
		/// </summary>
		/// <param name="start">Start <see cref="DateTime"/> of the peroid.</param>
		/// <param name="end">End <see cref="DateTime"/> of the peroid.</param>
		public virtual void AddRange(DateTime start, DateTime end)
		{
			// swap start and end
			if (end < start)
			{
				DateTime temp = end;
				end = start;
				start = temp;
			}

			// Both ends are included; a range from the 1st to the 3rd adds three dates.
			for (DateTime d = start.Date; d <= end.Date; d = d.AddDays(1))
			{
				this.Add(new C1Date(d));
			}
		}

		/// <summary>
		/// Clears all the dates in the collection.
		/// </summary>
		public void Clear()
		{
			base.List.Clear();
		}

		/// <summary>
		/// Clone this object.
		/// </summary>
		/// <returns>cloned object.</returns>
		public virtual C1DateCollection Clone()
		{
			C1DateCollection collection = new C1DateCollection();
			// A shallow copy: both collections share the same C1Date instances.
			collection.InnerList.AddRange(this.InnerList);
			return collection;
		}

		/// <summary>
		/// Determines whether a specified <see cref="DateTime"/> 
		/// is a member of this collection.
		/// </summary>
		/// <param name="date">The <see cref="DateTime"/> to determine.</param>
		/// <returns>
		/// <c>true</c> if this <paramref name="date"/> is contained.
		/// Otherwise <c>false</c>.
		/// </returns>
		public bool Contains(DateTime date)
		{
			for (int i = 0; i < base.List.Count; i++)
			{
				// The argument is compared with its time part, so a DateTime that is not at
				// midnight never matches.
				if (((C1Date)base.List[i]).Date == date)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether a specified <see cref="C1Date"/> 
		/// is a member of this collection.
		/// </summary>
		/// <param name="date">The <see cref="C1Date"/> to determine.</param>
		/// <returns>
		/// <c>true</c> if this <paramref name="date"/> is contained.
		/// Otherwise <c>false</c>.
		/// </returns>
		public bool Contains(C1Date date)
		{
			DateTime d = date.Date;
			for (int i = 0; i < base.List.Count; i++)
			{
				if (((C1Date)base.List[i]).Date == d)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Gets the index of specified <see cref="DateTime"/>.
		/// </summary>
		/// <param name="date">A specified <see cref="DateTime"/>.</param>
		/// <returns>The index of specified <see cref="DateTime"/>.</returns>
		public int IndexOf(DateTime date)
		{
			for (int i = 0; i < base.List.Count; i++)
			{
				if (((C1Date)base.List[i]).Date == date)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Gets the index of the specified <see cref="DateTime"/> or <see cref="C1Date"/>.
		/// </summary>
		/// <param name="date"><see cref="DateTime"/> or <see cref="C1Date"/>.</param>
		/// <returns>The index of specified <paramref name="date"/>.</returns>
		public int IndexOf(object date)
		{
			// MinValue stands for "unrecognised type", so DateTime.MinValue itself, passed as a
			// value, is also rejected.
			DateTime dt = DateTime.MinValue;

			// An integer is returned as an index without a range check.
			if (date is int)
				return (int)date;

			if (date is C1Date)
				dt = ((C1Date)date).Date;
			else if (date is string)
				dt = DateTime.Parse((string)date);
			else if (date is DateTime)
				dt = (DateTime)date;
			if (dt == DateTime.MinValue)
			{
				throw new ArgumentException("Invalid parameter");
			}

			for (int i = 0; i < this.Count; i++)
			{
				if (((C1Date)base.List[i]).Date == dt)
				{
					return i;
				}
			}

			return -1;
		}
		
		/// <summary>
		/// Inserts <paramref name="date"/> into the list.
		/// </summary>
		/// <param name="index">The zero-based index at which <paramref name="date"/> should be inserted.</param>
		/// <param name="date"><see cref="C1Date"/> to insert.</param>
		public virtual void Insert(int index, C1Date date)
		{
			base.List.Insert(index, date);
		}
		
		/// <summary>
		/// Removes <paramref name="date"/> from the collection.
		/// </summary>
		/// <param name="date">The <see cref="C1Date"/> to be removed.</param>
		public virtual void Remove(C1Date date)
		{
			base.List.Remove(date);
		}

		/// <summary>
		/// Removes the date at a specified index from the collection.
		/// </summary>
		/// <param name="index">The index of the date to be removed.</param>
		public void RemoveAt(int index)
		{
			base.List.RemoveAt(index);
		}

		/// <summary>
		/// Sorts dates in this list, using the default comparer.
		/// </summary>
		public virtual void Sort()
		{
			base.InnerList.Sort();
		}

		/// <summary>
		/// Sorts dates in this list, using the specified <see cref="IComparer"/>.
		/// </summary>
		/// <param name="comparer">The <see cref="IComparer"/> to use when comparing elements.</param>
		public virtual void Sort(System.Collections.IComparer comparer)
		{
			base.InnerList.Sort(comparer);
		}

		/// <summary>
		/// Copies all the elements of the current collection to
		/// a new <see cref="DateTime"/> array.
		/// </summary>
		/// <returns>
		/// A new <see cref="DateTime"/> array containing 
		/// copies of the elements of the collection.
		/// </returns>
		public virtual DateTime[] ToArray()
		{
			C1Date[] tmpArray = new C1Date[this.InnerList.Count];
			// Gives a snapshot in the stored order, which is ascending only if every add went
			// through Add.
			tmpArray = (C1Date[])base.InnerList.ToArray(tmpArray.GetType());
			DateTime[] datesArray = new DateTime[tmpArray.Length];
			for (int i = 0; i < tmpArray.Length; i++)
			{
				datesArray[i] = tmpArray[i].Date;
			}

			return datesArray;
		}
		#endregion

		#region ** public properties
		/// <summary>
		/// Indexer for dates.
		/// </summary>
		public virtual C1Date this[object obj]
		{
			get
			{
				if (obj == null || (obj is string && (string)obj == string.Empty))
				{
					return null;
				}
				int index = IndexOf(obj);
				if (index < 0)
				{
					return null;
				}
				return (C1Date)base.List[index];
			}
			set
			{
				// An unknown key makes this setter a no-op; it never inserts.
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
