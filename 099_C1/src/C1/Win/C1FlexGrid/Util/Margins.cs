using System;

namespace C1.Win.C1FlexGrid.Util
{
	/// <summary>
	/// C1.Win.C1FlexGrid.Util.Margins: group of 4 values.
	/// </summary>
	public class Margins : ICloneable
	{
		/// <summary>
		/// Left margin value.
		/// </summary>
		public int Left;
		/// <summary>
		/// Top margin value.
		/// </summary>
		public int Top;
		/// <summary>
		/// Right margin value.
		/// </summary>
		public int Right;
		/// <summary>
		/// Bottom margin value.
		/// </summary>
		public int Bottom;
		/// <summary>
		/// Initializes a new instance of the Margins class with the specified left, right, top and bottom values.
		/// </summary>
		/// <param name="left">The left margin.</param>
		/// <param name="right">The right margin.</param>
		/// <param name="top">The top margin.</param>
		/// <param name="bottom">The bottom margin.</param>
		public Margins(int left, int right, int top, int bottom)
		{
			// Parameters come in the order left, right, top, bottom, which differs from the field
			// order.
			Left = left; Right = right; Top = top; Bottom = bottom;
		}
		/// <summary>
		/// Constructor with default values.
		/// </summary>
		public Margins() : this(2, 2, 0, 0) { }
		// ICloneable
		/// <summary>
		/// Creates a duplicate Margins instance. 
		/// </summary>
		/// <returns>An object containing a copy of the information held in the Margins class.</returns>
		public object Clone()
		{
			// A new instance, so changing the clone leaves the source unchanged.
			return new Margins(Left, Right, Top, Bottom);
		}
	}
}
