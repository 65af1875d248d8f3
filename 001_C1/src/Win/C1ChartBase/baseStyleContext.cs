namespace C1.Win.C1ChartBase
{
	using System.Drawing.Printing;
	using C1.Util.Styles.Borders;
	using C1.Util.Styles;

	/// <summary>
	/// Summary description for baseStyleContext.
	/// </summary>
	public class baseStyleContext : C1.Util.Styles.StyleContext
	{
		/// <summary>
		/// Zero arg constructor for baseStyle
		/// </summary>
		public baseStyleContext()
		{
		}

		/// <summary>
		/// Sets the attributes for a newly created baseStyle.
		/// </summary>
		public override void SetBaseAttributes()
		{
		}
	}
}
