namespace C1.Web.iPhone.C1ViewScroller
{
	/// <summary>
	/// Defines the scrolling directions of the C1ViewScroller.
	/// </summary>
	public enum ScrollMode
	{
		/// <summary>
		/// The container will scroll only vertically.
		/// </summary>
		Top,
		/// <summary>
		/// The container will scroll only horizontally.
		/// </summary>
		Left,
		/// <summary>
		/// The container will scroll horizontally and vertically.
		/// </summary>
		TopLeft
	}
}
