using System;
using System.Linq;

using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.LiveViews.Aggregation;

namespace C1.LiveLinq.LiveViews.Aggregation
{
    /// <summary>
    /// Average over a nullable selector: null values are skipped for the sum but still counted, and
    /// an all-null or empty source yields null.
    /// </summary>
    internal class NullableAverageViewImpl<TSource, TResult, TAvgResult>
        : AverageViewImpl<TSource, TResult?, TAvgResult?>
        where TResult : struct
        where TAvgResult : struct
    {
        internal NullableAverageViewImpl(
                ViewArgument<TSource> source,
                Function<TResult?, TResult?, TResult?> funcAdd,
                Function<TResult?, TResult?, TResult?> funcRemove,
                Function<TResult?, int, TAvgResult?> division,
                Function<TSource, TResult?> selector
            )
            : base(source, funcAdd, funcRemove, division, selector)
        {
        }

        protected override UnaryView<TSource, TAvgResult?> Clone(ViewArgument<TSource> newSource)
        {
            return new NullableAverageViewImpl<TSource, TResult, TAvgResult>(newSource, _funcAdd, _funcRemove, _division, _selector);
        }

        protected override void AfterAccumulationSteps(ref AverageAccumulator<TResult?> accumulator, bool empty)
        {
            if (empty)
            {
                accumulator.Sum = null;
            }
        }

        protected override void BeforeAccumulationSteps(ref AverageAccumulator<TResult?> accumulator)
        {
            // Sum starts as null rather than zero so that a source with no non-null values can be
            // told apart from one summing to zero.
            accumulator.Sum = null;
            accumulator.Count = 0;
        }

        protected override AverageAccumulator<TResult?> FuncAdd(AverageAccumulator<TResult?> a, TResult? x, ref bool empty)
        {
            // Only a non-null value marks the accumulator as non-empty; a run of nulls leaves it
            // empty.
            if (x.HasValue)
            {
                empty = false;
            }
            return new AverageAccumulator<TResult?>
            {
                Sum = x.HasValue ? _funcAdd.Invoke(a.Sum ?? default(TResult), x) : a.Sum,
                Count = a.Count + 1
            };
        }

        protected override AverageAccumulator<TResult?> FuncRemove(AverageAccumulator<TResult?> a, TResult? x)
        {
            int newCount = a.Count - 1;
            return new AverageAccumulator<TResult?>
            {
                Sum = newCount != 0 ? (x.HasValue ? _funcRemove.Invoke(a.Sum, x) : a.Sum): null,
                Count = newCount
            };
        }

        protected override TAvgResult? ResultSelector(AverageAccumulator<TResult?> a)
        {
            // A null sum short-circuits the division, so the divider is never called with a null
            // sum.
            return a.Sum.HasValue ? _division.Invoke(a.Sum, a.Count) : (TAvgResult?)null;
        }

        protected override bool IsEmptyAllowed
        {
            get { return true; }
        }
    }
}
