/*
 * Kinds of logical operator, from base relation to union and concatenation.
 */
namespace C1.LiveLinq.Optimization.LogicalOperators
{
	internal enum OperatorType
	{
		Relation,
		Selection,
		Projection,
		Join,
		CartesianProduct,
		Expansion,
		Ordering,
		Grouping,
		GroupJoin,
		Aggregation,
		Other,
		Union,
		Concat
	}
}
