/*
 * Enumerates aggregation overloads, one value each. Each name combines the operation, an optional
 * TSource and/or Nullable marker, and a numeric type.
 */
namespace C1.LiveLinq.LiveViews.Aggregation
{
	internal enum AggregationKind
	{
		/// <summary>
		/// Values are implicit positions starting at 0, so AggregateNoSeed is 0 and Sum_int is 4;
		/// inserting a member shifts every later value.
		/// </summary>
		AggregateNoSeed,
		AggregateSeed,
		Count,
		CountWithPredicate,
		/// <summary>
		/// Sum kinds come in groups of four per numeric type, in the order int, decimal, long,
		/// double, float: plain, Nullable, TSource, then TSourceNullable.
		/// </summary>
		Sum_int,
		SumNullable_int,
		SumTSource_int,
		SumTSourceNullable_int,
		Sum_decimal,
		SumNullable_decimal,
		SumTSource_decimal,
		SumTSourceNullable_decimal,
		Sum_long,
		SumNullable_long,
		SumTSource_long,
		SumTSourceNullable_long,
		Sum_double,
		SumNullable_double,
		SumTSource_double,
		SumTSourceNullable_double,
		Sum_float,
		SumNullable_float,
		SumTSource_float,
		SumTSourceNullable_float,


		/// <summary>
		/// Min and Max groups alternate per type in the same type order. Within each group TSource
		/// comes before Nullable, unlike the Sum layout.
		/// </summary>
		Min_int,
		MinTSource_int,
		MinNullable_int,
		MinTSourceNullable_int,
		Max_int,
		MaxTSource_int,
		MaxNullable_int,
		MaxTSourceNullable_int,
		Min_decimal,
		MinTSource_decimal,
		MinNullable_decimal,
		MinTSourceNullable_decimal,
		Max_decimal,
		MaxTSource_decimal,
		MaxNullable_decimal,
		MaxTSourceNullable_decimal,
		Min_long,
		MinTSource_long,
		MinNullable_long,
		MinTSourceNullable_long,
		Max_long,
		MaxTSource_long,
		MaxNullable_long,
		MaxTSourceNullable_long,
		Min_double,
		MinTSource_double,
		MinNullable_double,
		MinTSourceNullable_double,
		Max_double,
		MaxTSource_double,
		MaxNullable_double,
		MaxTSourceNullable_double,
		Min_float,
		MinTSource_float,
		MinNullable_float,
		MinTSourceNullable_float,
		Max_float,
		MaxTSource_float,
		MaxNullable_float,
		MaxTSourceNullable_float,
		/// <summary>
		/// Four Comparable-named Min and Max variants close the Min/Max block.
		/// </summary>
		MinTSourceComparable,
		MinTSourceTResultComparable,
		MaxTSourceComparable,
		MaxTSourceTResultComparable,

		/// <summary>
		/// Average kinds reuse the Sum layout exactly: four per type, with plain, Nullable, TSource
		/// and TSourceNullable in that order.
		/// </summary>
		Avg_int,
		AvgNullable_int,
		AvgTSource_int,
		AvgTSourceNullable_int,
		Avg_decimal,
		AvgNullable_decimal,
		AvgTSource_decimal,
		AvgTSourceNullable_decimal,
		Avg_long,
		AvgNullable_long,
		AvgTSource_long,
		AvgTSourceNullable_long,
		Avg_double,
		AvgNullable_double,
		AvgTSource_double,
		AvgTSourceNullable_double,
		Avg_float,
		AvgNullable_float,
		AvgTSource_float,
		AvgTSourceNullable_float
	}
}
