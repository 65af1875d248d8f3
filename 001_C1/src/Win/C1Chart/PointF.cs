namespace C1.Win.C1Chart
{
	using System.Drawing;
	using System.Drawing.Printing;
	
	/// <summary>
	/// An PointF based on floats.
	/// </summary>
	/// <remarks>C1Chart usually uses this instead of the built in System.Drawing.PointF.</remarks>
	public struct PointF
	{
		/// <summary>
		/// Takes ints as well, so that a call with whole numbers does not have to cast.
		/// </summary>
		public PointF(int x, int y)
		{
		}

		/// <summary>
		/// Stores nothing.
		/// </summary>
		public PointF(float x, float y)
		{
		}

		/// <summary>
		/// Converts from System.Drawing.Point.
		/// </summary>
		public PointF(Point p)
		{
		}

		/// <summary>
		/// A copy constructor; in practice assignment already copies a struct.
		/// </summary>
		public PointF(PointF p)
		{
		}

		/// <summary>
		/// Builds a new (0, 0) point on every get instead of returning a cached one.
		/// </summary>
		public static PointF Empty
		{
			// Calls the int overload.
			get {return new PointF(0, 0);}
		}

		/// <summary>
		/// The x coordinate.
		/// </summary>
		public float X
		{
			// Write-only.
			set{}
		}

		/// <summary>
		/// The y coordinate
		/// </summary>
		public float Y
		{
			// Write-only.
			set{}
		}
	
		/// <summary>
		/// Returns true if this point contains no information.
		/// </summary>
		public bool IsEmpty
		{
			// Always false, even for Empty.
			get {return false;}
		}
	}
}
