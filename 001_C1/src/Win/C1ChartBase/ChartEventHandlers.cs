namespace C1.Win.C1ChartBase
{
	/// <summary>
	/// Represents the method that will handle the <see cref="baseChartRectEventArgs"/> events.
	/// </summary>
	public delegate void baseChartRectEventHandler(object sender, baseChartRectEventArgs e);

	/// <summary>
	/// Represents the method that will handle the <see cref="baseChartStyleEventArgs"/> events.
	/// </summary>
	public delegate void baseChartStyleEventHandler(object sender, baseChartStyleEventArgs e);
}

namespace C1.Win.C1Chart
{

	/// <summary>
	/// Represents the method that will handle the <see cref="ChartDataEventArgs"/> events.
	/// </summary>
	public delegate void ChartDataEventHandler(object sender, ChartDataEventArgs e);

	/// <summary>
	/// Represents the method that will handle the <see cref="ChartDataSeriesEventArgs"/> events.
	/// </summary>
	public delegate void ChartDataSeriesEventHandler(object sender, ChartDataSeriesEventArgs e);
}
