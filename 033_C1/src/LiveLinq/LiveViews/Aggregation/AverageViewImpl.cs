/*
 * Computes an average incrementally. It keeps a running sum and a count in an AverageAccumulator
 * and divides only when the result is read. The add, remove and division functions are kept in
 * this class. The base receives nulls for its own function slots, because FuncAdd, FuncRemove,
 * FuncRemoveDefined and ResultSelector are all overridden here.
 */
using System;
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.LiveViews.Aggregation
{
    // Accumulator of the equivalent of Enumerable.Average
    // TResult: the type of sum result
    internal struct AverageAccumulator<TResult>
    {
        public TResult Sum;
        public int Count;

        public override string ToString()
        {
            return "{ Sum = " + Sum + ", Count = " + Count + " }";
        }
    }

    internal class AverageViewImpl<TSource, TResult, TAvgResult>
        : AggregationViewImpl<TSource, TResult, AverageAccumulator<TResult>, TAvgResult>
    {
        protected readonly Function<TResult, TResult, TResult> _funcAdd;
        protected readonly Function<TResult, TResult, TResult> _funcRemove;
        protected readonly Function<TResult, int, TAvgResult> _division;

        internal AverageViewImpl(ViewArgument<TSource> source,
            Function<TResult, TResult, TResult> funcAdd,
            Function<TResult, TResult, TResult> funcRemove,
            Function<TResult, int, TAvgResult> division,
            Function<TSource, TResult> selector)
            : base(source, null, null, null, selector, null)
        {
            _funcAdd = funcAdd;
            _funcRemove = funcRemove;
            _division = division;
        }

        protected override UnaryView<TSource, TAvgResult> Clone(ViewArgument<TSource> newSource)
        {
            return new AverageViewImpl<TSource, TResult, TAvgResult>(
                newSource, _funcAdd, _funcRemove, _division, _selector);
        }

        protected override AverageAccumulator<TResult> FuncAdd(AverageAccumulator<TResult> a, TResult x, ref bool empty)
        {
            // The first non-null image starts the sum directly instead of adding to a default sum,
            // and the count restarts at 1 while empty. Example: images 2 then 4 give {2,1} then
            // {6,2}, and the result is division(6, 2).
            var res = new AverageAccumulator<TResult>
            {
                Sum = x == null ? a.Sum : (empty ? x : _funcAdd.Invoke(a.Sum, x)),
                Count = empty ? 1 : a.Count + 1
            };
            if (x != null)
                empty = false;
            return res;
        }

        protected override AverageAccumulator<TResult> FuncRemove(AverageAccumulator<TResult> a, TResult x)
        {
            return new AverageAccumulator<TResult>
            {
                Sum = x == null ? a.Sum : _funcRemove.Invoke(a.Sum, x),
                Count = a.Count - 1
            };
        }

        /// <summary>
        /// Removal is always undone by subtraction, so removes never force a rebuild.
        /// </summary>
        protected override bool FuncRemoveDefined(AverageAccumulator<TResult> a, TResult x)
        {
            return true;
        }

        protected override TAvgResult ResultSelector(AverageAccumulator<TResult> a)
        {
            return _division.Invoke(a.Sum, a.Count);
        }

        /// <summary>
        /// An empty source has no average, so GetValue throws or returns default.
        /// </summary>
        protected override bool IsEmptyAllowed
        {
            get { return false; }
        }
    }
}
