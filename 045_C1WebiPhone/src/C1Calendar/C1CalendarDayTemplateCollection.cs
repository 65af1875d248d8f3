namespace C1.Web.iPhone.C1Calendar
{
	using System;
	using System.Collections;
	using System.ComponentModel;

	/// <summary>
	/// Defines the collection of <see cref="C1CalendarDayTemplate"/>.
	/// </summary>
	/// <seealso cref="C1CalendarDayTemplate"/>
	[ToolboxItem(false)]
	public class C1CalendarDayTemplateCollection : CollectionBase
	{
		#region ** ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="C1CalendarDayTemplateCollection"/> class.
		/// </summary>
		public C1CalendarDayTemplateCollection()
		{
			
		}

		#endregion

		#region ** public methods

		/// <summary>
		/// Adds a <see cref="C1CalendarDayTemplate"/> to this collection.
		/// </summary>
		/// <param name="temp"><see cref="C1CalendarDayTemplate"/> to add.</param>
		public void Add(C1CalendarDayTemplate temp)
		{
			this.List.Add(temp);
		}

		/// <summary>
		/// Adds a range of <see cref="C1CalendarDayTemplate"/>s.
		/// </summary>
		/// <param name="temps">Arrary holds the <see cref="C1CalendarDayTemplate"/>s to add.</param>
		public void AddRange(C1CalendarDayTemplate[] temps)
		{
			// A null array throws NullReferenceException here, unlike the day collection, which
			// checks for null.
			foreach (C1CalendarDayTemplate t in temps)
			{
				this.List.Add(t);
			}
		}

		/// <summary>
		/// Removes all the elements in the collection.
		/// </summary>
		public void Clear()
		{
			this.List.Clear();
		}

		/// <summary>
		/// Determines whether this collection contains specified <see cref="C1CalendarDayTemplate"/>.
		/// </summary>
		/// <param name="temp">The <see cref="C1CalendarDayTemplate"/> to search in this collection.</param>
		/// <returns><c>true</c> if contains given <see cref="C1CalendarDayTemplate"/>; otherwise <c>false</c>.</returns>
		public bool Contains(C1CalendarDayTemplate temp)
		{
			return (List.IndexOf(temp) >= 0);
		}

		/// <summary>
		/// An integer is taken as an index with no range check; a string is matched against the
		/// control ID, case-sensitively.
		/// </summary>
		internal int IndexOfTemplate(object PropertyValue)
		{
			// search by ID
			if (PropertyValue is int)
			{
				return (int)PropertyValue;
			}

			if (!(PropertyValue is string))
			{
				throw new ArgumentException("Only template ID can be as indexer.");
			}

			for (int i = 0; i < List.Count; i++)
			{
				if (((C1CalendarDayTemplate)List[i]).ID == PropertyValue.ToString())
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Removes the specified <see cref="C1CalendarDayTemplate"/> from this collection.
		/// </summary>
		/// <param name="temp"><see cref="C1CalendarDayTemplate"/> to remove.</param>
		public void Remove(C1CalendarDayTemplate temp)
		{
			this.List.Remove(temp);
		}

		/// <summary>
		/// Removes the <see cref="C1CalendarDayTemplate"/> at a specified index from the collection.
		/// </summary>
		/// <param name="index">The zero-based index of the <see cref="C1CalendarDayTemplate"/> to be removed.</param>
		public void RemoveAt(int index)
		{
			this.List.RemoveAt(index);
		}
		
		#endregion

		#region ** public properties

		/// <summary>
		/// Gets the number of <see cref="C1CalendarDayTemplate"/> in the collection.
		/// </summary>
		public int Count
		{
			get
			{
				return this.List.Count;
			}
		}

		/// <summary>
		/// Gets the <see cref="C1CalendarDayTemplate"/> at the specified index or with the specified ID.
		/// The index is from 0 to <see cref="C1CalendarDayTemplateCollection.Count"/> -1
		/// </summary>
		/// <seealso cref="C1CalendarDayTemplateCollection"/>
		public C1CalendarDayTemplate this[object obj]
		{
			get
			{
				int index = this.IndexOfTemplate(obj);
				if (index < 0)
				{
					// Unlike the day collection, an unknown ID throws here instead of returning
					// null.
					throw new ArgumentException("Invalid Indexer.");
				}

				return (C1CalendarDayTemplate)List[index];
			}
			set
			{
				int index = this.IndexOfTemplate(obj);
				if (index < 0)
				{
					throw new ArgumentException("Invalid Indexer.");
				}
				List[index] = value;
			}
		}
		#endregion

	}
}
