namespace C1.Win.C1ChartBase
{
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// The interface exposed by a C1 Chart rectangle. These rectangles are
	/// the logical components that represent the visual apperance of C1Chart.
	/// </summary>
	public interface iChartRect
	{				
		/// <summary>
		/// The Location of the iChartRect.
		/// </summary>
		Point Location { get; set; }

		/// <summary>
		/// The Size of the iChartRect.
		/// </summary>
		Size Size { get; set; }

		/// <summary>
		/// The text to be rendered on this iChartRect.
		/// </summary>
		string Text { get; set; }

		/// <summary>
		/// True if this iChartRect is visible.
		/// </summary>
		bool Visible { get; set; }

		/// <summary>
		/// Invalidates the client bounds of this iChartRect.
		/// </summary>
		void Invalidate();
		
		/// <summary>
		/// Invalidates the passed bounds in this iChartRect.
		/// </summary>
		/// <param name="r">The bounds to invalidate.</param>
		void Invalidate(Rectangle r);

		/// <summary>
		/// Draws this iChartRect on the passed Graphics object in the given rectangle coordinates.
		/// </summary>
		/// <param name="g">Graphics parameter, same usage as parameter to Control.OnPaint</param>
		/// <param name="r">Rectangle parameter, same usage as parameter to Control.OnPaint</param>
		void Draw(Graphics g, Rectangle r);
	}
}
