namespace C1.Web.iPhone.C1Calendar
{
	using System;

	/// <summary>
	/// Defines a date of the calendar.
	/// </summary>
	public class C1Date : IComparable
	{
		#region ** fields

		private DateTime _date;

		#endregion

		#region ** ctor
		/// <summary>
		/// Initializes a new instance of the <see cref="C1Date"/> class.
		/// </summary>
		public C1Date()
			: this(DateTime.Now)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Date"/> class.
		/// </summary>
		/// <param name="date">The <see cref="DateTime"/> value represents this date.</param>
		public C1Date(DateTime date)
			: this(date.Year, date.Month, date.Day)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Date"/> class.
		/// </summary>
		/// <param name="year">The year.</param>
		/// <param name="month">The month.</param>
		/// <param name="day">The day.</param>
		public C1Date(int year, int month, int day)
		{
			// Fields only: the time part is dropped, so every C1Date holds midnight of its day.
			this._date = new DateTime(year, month, day);
		}
		#endregion

		#region ** public properties
		/// <summary>
		/// Gets or sets the <see cref="DateTime"/> value represents this date.
		/// </summary>
		[Json(true, true, null)]
		[C1Description("C1Date.Date")]
		public DateTime Date
		{
			get { return _date; }
			// Truncated here too, so dates always compare as whole days.
			set { _date = value.Date; }
		}
		#endregion

		/// <summary>
		/// A non-C1Date argument, null included, sorts as greater, giving -1 from this side.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			C1Date t = obj as C1Date;
			if (t == null)
			{
				return -1;
			}
			return this.Date.CompareTo(t.Date);
		}
	}
}
