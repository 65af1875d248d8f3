using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace C1.C1Schedule
{
	/// <summary>
	/// Represents the sorted collection of appointments.
	/// </summary>
	public class AppointmentList : Collection<Appointment>
	{
		Collection<Appointment> _owner;
		List<Appointment> _items;

		/// <summary>
		/// Orders by hash code only, so BinarySearch finds an instance regardless of its times.
		/// </summary>
		AppointmentUniqueComparer _insertComparer = AppointmentUniqueComparer.Default;

		internal AppointmentList(AppointmentCollection owner)
		{
			this._owner = owner;
			// Relies on the Collection<T> default constructor backing Items with a
			// List<Appointment>; otherwise _items is null and Sort throws.
			this._items = this.Items as List<Appointment>;
		}

		internal Collection<Appointment> ParentCollection
		{
			get
			{
				return _owner;
			}
			set
			{
				_owner = value;
			}
		}

		private static AppointmentComparer _defaultComparer = AppointmentComparer.Default;
		/// <summary>
		/// Sorts the appointments in this collection using AppointmentComparer.
		/// </summary>
		public void Sort()
		{
			this._items.Sort(_defaultComparer);
		}

		/// <summary>
		/// Sorts the appointments in this collection using the specified comparison.
		/// </summary>
		/// <param name="comparison">The System.Comparison
		/// to use to sort the list.</param>
		public void Sort(Comparison<Appointment> comparison)
		{
			this._items.Sort(comparison);
		}

		/// <summary>
		/// Sorts the appointments in this collection using comparer.
		/// </summary>
		/// <param name="comparer">The comparer to use to sort the list.</param>
		public void Sort(IComparer<Appointment> comparer)
		{
			// A null comparer falls back to AppointmentComparer.Default instead of the type's
			// default ordering.
			this._items.Sort(comparer ?? _defaultComparer);
		}

		/// <summary>
		/// Sorts the appointments in this collection using comparer.
		/// </summary>
		/// <param name="index">The index of the start of the range to sort.</param>
		/// <param name="count">The number of elements in the range to sort.</param>
		/// <param name="comparer">The comparer to use to sort the list.</param>
		public void Sort(int index, int count, IComparer<Appointment> comparer)
		{
			this._items.Sort(index, count, comparer ?? _defaultComparer);
		}

		/// <summary>
		/// Clones appointment list.
		/// </summary>
		/// <returns>The cloned AppointmentList.</returns>
		internal AppointmentList Clone()
		{
			// The copy shares the same owner and the same Appointment instances; only the list
			// itself is new.
			AppointmentList list = new AppointmentList(this._owner as AppointmentCollection);
			for (int i = 0; i < this.Count; i++)
			{
				list.Add(this.Items[i]);
			}
			return list;
		}

		internal void SortInternal()
		{
			// Must be called before InsertAppointment whenever the list was sorted another way,
			// since BinarySearch needs hash-code order.
			this._items.Sort(this._insertComparer);
		}

		internal void InsertAppointment(Appointment app)
		{
			// A non-negative result means the appointment, or one with an equal hash code, is
			// already present, so it is not inserted.
			int index = this._items.BinarySearch(app, this._insertComparer);
			if (index < 0)
			{
				// The complement of a negative result is the insertion point; for example -3
				// becomes 2.
				index = ~index;
				this._items.Insert(index, app);
			}
		}
	}

	/// <summary>
	/// Compares two appointments only by their HashCode.
	/// </summary>
	class AppointmentUniqueComparer : Comparer<Appointment>
	{
		private static AppointmentUniqueComparer _default;

		/// <summary>
		/// Gets default AppointmentUniqueComparer.
		/// </summary>
		public static AppointmentUniqueComparer Default
		{
			get
			{
				return _default ?? (_default = new AppointmentUniqueComparer());
			}
		}

		/// <summary>
		/// Compares two appointments.
		/// </summary>
		/// <param name="x">The first object to compare.</param>
		/// <param name="y">The second object to compare.</param>
		/// <returns>A signed integer that indicates the relative values of x and y, as shown in the following table.
		/// Less than zero - x is less than y.
		/// Zero - x equals y
		/// Greater than zero - x is greater than y.</returns>
		public override int Compare(Appointment x, Appointment y)
		{
			// Distinct appointments whose hash codes collide compare as equal, so only one of them
			// can be inserted by InsertAppointment.
			return x.GetHashCode().CompareTo(y.GetHashCode());
		}
	}
}
