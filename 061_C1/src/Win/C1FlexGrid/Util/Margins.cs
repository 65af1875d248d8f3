namespace C1.Win.C1FlexGrid.Util
{
	/// <summary>
	/// Describes the spacing between cell content and its edges.
	/// </summary>
	public class Margins
	{
		/// <summary>
		/// Creates a new instance of the <see cref="Margins"/> class with the given values.
		/// </summary>
		/// <param name="left">Left margin.</param>
		/// <param name="right">Right margin.</param>
		/// <param name="top">Top margin.</param>
		/// <param name="bottom">Bottom margin.</param>
		public Margins(int left, int right, int top, int bottom)
		{
		}

		/// <summary>
		/// Creates a new instance of the <see cref="Margins"/> class.
		/// </summary>
		public Margins()
		{
		}
	}
}
