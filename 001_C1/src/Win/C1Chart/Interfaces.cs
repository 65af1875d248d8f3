using System;
using System.Drawing;
namespace C1.Win.C1Chart
{	
	/// <summary>
	/// Interface implemented by objects that can notify any interested
	/// object that they've been changed.
	/// </summary>
	public interface iNotifyChanges
	{
		/// <summary>
		/// Signals listeners that the object has changed; ChartDataSeries implements a method with
		/// the same shape.
		/// </summary>
		void NotifyChanges();
	}
}

namespace C1.Win.C1ChartBase
{
	using System;

	/// <summary>
    /// Implemented by objects providing member-type encoding and decoding
	/// services.
	/// </summary>
	public interface IMemberTypeEncoder
	{
		/// <summary>
		/// Get a String representation of a Type.
		/// </summary>
		string TypeToString(object obj);

		/// <summary>
		/// Generate a Type from its string representation.
		/// </summary>
		Type StringToType(string str);
	}
}

namespace C1.Win.C1ChartBase
{
	using System;

	/// <summary>
	/// Because the use of Increments in chart data does not always provide
	/// the most meaningful labels, this interface is created to allow the
	/// chart to query other data sources for legend and axis labels.
	/// </summary>
	public interface IChartSeriesInfo
	{
		/// <summary>
		/// Returns the number of items in the collection.
		/// </summary>
		int Count { get; }
		/// <summary>
		/// Returns a list of the Labels that are appropriate for the Legend.
		/// </summary>
		/// <returns>A list of the Labels that are appropriate for the Legend.</returns>
		string[] GetLabels();

		/// <summary>
		/// Returns a list of the unique Labels that are appropriate for the Axis (similar to AxisTeam).
		/// </summary>
		/// <returns>A list of the unique Labels that are appropriate for the Axis (similar to AxisTeam).</returns>
		string[] GetLabelsUnique();

		/// <summary>
		/// Used by the Chart to determine the boundaries of the
		/// Pie Chart, Bubble, Bar and such.
		/// </summary>
		/// <param name="iSeries">Which series, from 0 to Count-1</param>
		/// <param name="r">The series data rectangle.</param>
		void SetSeriesRect(int iSeries, Rectangle r);
	}
}

namespace C1.Win.C1ChartBase
{
	using System;
	/// <summary>
	/// The interface implemented by the C1.Win.C1Chart.ChartBase
	/// to handle long operation in progress.
	/// </summary>
	public interface IOnLongOpInProgressProvider
	{
		/// <summary>
		/// Called in the middle of a long operation.
		/// </summary>
		void OnLongOpInProgress(ref bool Continue);
		/// <summary>
		/// Called in the middle of a long operation.
		/// </summary>
		void OnLongOpInProgress();
	}
}
