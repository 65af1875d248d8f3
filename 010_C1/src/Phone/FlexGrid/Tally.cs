using System;
using System.Xml.Serialization;

#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
	static class Tally
	{
		// get decimal value for current cell range based on aggregate
		internal static decimal GetValue(C1FlexGrid grid, Aggregate agg, CellRange rng)
		{
			if (agg == Aggregate.Custom)
			{
				CustomAggregateEventArgs e = new CustomAggregateEventArgs(grid.Cells, rng);
				grid.OnCustomAggregate(e);
				return e.Result;
			}
			else
			{
				// initialize
				decimal c, min, max, sum, sum2;
				min = max = sum = sum2 = c = 0;
				bool useSum2 = false;
				bool first = true;
				switch (agg)
				{
					case Aggregate.Std:
					case Aggregate.Var:
					case Aggregate.VarPop:
					case Aggregate.StdPop:
						useSum2 = true;
						break;
				}

				// aggregate cell contents
				foreach (var r in rng.Cells)
				{
					if (grid.IsRangeValid(r))
					{
						var row = grid.Rows[r.Row];
						var col = grid.Columns[r.Column];
						if (grid.IncludeInAggregate(row, col))
						{
							// treat empty strings as null
							object val = row.GetDataRaw(col);
							// Empty strings are skipped as values but still counted below.
							if (object.Equals(val, string.Empty)) val = null;

							// tally booleans as 0 or 1
							if (val is bool)
							{
								// A true/false column sums to the number of true cells, e.g. three
								// true cells give Sum 3.
								val = ((bool)val) ? 1 : 0;
							}

							// don't tally dates
							if (val is DateTime)
							{
								// Dates are counted but never enter min, max or sum.
								val = null;
							}

							// try to convert val to decimal
							if (val != null && grid.TryChangeType(ref val, typeof(decimal)))
							{
								decimal vv = (decimal)val;
								if (first)
								{
									// Seeding from the first numeric value keeps min and max
									// correct for all-negative or all-positive ranges; with no
									// numeric values both remain 0.
									min = max = vv;
									first = false;
								}
								if (vv < min)
								{
									min = vv;
								}
								if (vv > max)
								{
									max = vv;
								}
								sum += vv;
								if (useSum2)
								{
									sum2 += vv * vv;
								}
							}

							// count items
							c++;
						}
					}
				}

				// calculate return value
				decimal avg = (c == 0) ? 0 : sum / c;
				switch (agg)
				{
					case Aggregate.Average:
						return avg;
					case Aggregate.Count:
						return c;
					case Aggregate.Maximum:
						return max;
					case Aggregate.Minimum:
						return min;
					case Aggregate.Range:
						return max - min;
					case Aggregate.Sum:
						return sum;
					case Aggregate.VarPop:
						if (c > 1)
						{
							// Population variance as mean of squares minus squared mean: values 2
							// and 4 give 20/2 - 9 = 1.
							return sum2 / c - avg * avg;
						}
						return 0;
					case Aggregate.StdPop:
						if (c > 1)
						{
							decimal vpd = sum2 / c - avg * avg;
							// Square root goes through double, so the result can lose decimal
							// precision.
							return (decimal)Math.Sqrt((double)vpd);
						}
						return 0;
					case Aggregate.Var:
						if (c > 1)
						{
							// Sample variance scales by c/(c-1): values 2 and 4 give 1 * 2 / 1 =
							// 2.
							return (sum2 / c - avg * avg) * c / (c - 1);
						}
						return 0;
					case Aggregate.Std:
						if (c > 1)
						{
							decimal sd = (sum2 / c - avg * avg) * c / (c - 1);
							return (decimal)Math.Sqrt((double)sd);
						}
						return 0;
				}
				return 0;
			}
		}
	}
}
