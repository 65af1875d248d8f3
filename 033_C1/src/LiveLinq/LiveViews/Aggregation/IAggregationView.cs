/*
 * Gives untyped access to an aggregation view's current value, as object.
 */
namespace C1.LiveLinq.LiveViews.Aggregation
{
	internal interface IAggregationView
	{
		object Value
		{
			get;
		}
	}
}
