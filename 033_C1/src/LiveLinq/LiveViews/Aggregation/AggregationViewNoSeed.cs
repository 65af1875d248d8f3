/*
 * Aggregations without a seed value, where the first non-null image itself becomes the accumulator
 * and later images are folded in with the add function. Two narrower variants fix the selector to
 * the identity function, then also the result selector, so source items feed the add function
 * directly and are returned unchanged. Each Clone builds the same class again over a new source,
 * reusing the stored functions.
 */
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.LiveViews.Aggregation
{
    internal class AggregationViewNoSeed<TSource, TAccumulate, TResult>
        : AggregationViewImpl<TSource, TAccumulate, TAccumulate, TResult>
    {
        internal AggregationViewNoSeed(ViewArgument<TSource> source,
            Function<TAccumulate, TAccumulate, TAccumulate> funcAdd,
            Function<TAccumulate, TAccumulate, TAccumulate> funcRemove,
            Function<TAccumulate, TAccumulate, bool> funcRemoveDefined,
            Function<TSource, TAccumulate> selector,
            Function<TAccumulate, TResult> resultSelector)
            : base(source, funcAdd, funcRemove, funcRemoveDefined, selector, resultSelector)
        {
        }

        protected override UnaryView<TSource, TResult> Clone(ViewArgument<TSource> newSource)
        {
            return new AggregationViewNoSeed<TSource, TAccumulate, TResult>(
                newSource, RawFuncAdd, RawFuncRemove, _funcRemoveDefined, _selector, _resultSelector);
        }

        /// <summary>
        /// Null images are skipped even when CanProcessNulls is true. Example for a sum: images 4
        /// then 6 give accumulator 4 on the first add (empty was true), then the base add gives 10.
        /// </summary>
        protected override TAccumulate FuncAdd(TAccumulate a, TAccumulate x, ref bool empty)
        {
            if (x == null)
                return a;

            if (empty)
            {
                empty = false;
                return x;
            }
            else
            {
                return base.FuncAdd(a, x, ref empty);
            }
        }

        /// <summary>
        /// Without a seed an empty source has no value, so GetValue throws or returns default.
        /// </summary>
        protected override bool IsEmptyAllowed
        {
            get { return false; }
        }
    }

    internal class AggregationViewNoSeedNoSelector<TSource, TResult>
        : AggregationViewNoSeed<TSource, TSource, TResult>
    {
        internal AggregationViewNoSeedNoSelector(ViewArgument<TSource> source,
            Function<TSource, TSource, TSource> funcAdd,
            Function<TSource, TSource, TSource> funcRemove,
            Function<TSource, TSource, bool> funcRemoveDefined,
            Function<TSource, TResult> resultSelector)
            : base(source, funcAdd, funcRemove, funcRemoveDefined, IdentityFunction<TSource>.Function, resultSelector)
        {
        }

        protected override UnaryView<TSource, TResult> Clone(ViewArgument<TSource> newSource)
        {
            return new AggregationViewNoSeedNoSelector<TSource, TResult>(
                newSource, RawFuncAdd, RawFuncRemove, _funcRemoveDefined, _resultSelector);
        }
    }

    internal class AggregationViewSimple<T>
        : AggregationViewNoSeedNoSelector<T, T>
    {
        internal AggregationViewSimple(ViewArgument<T> source,
            Function<T, T, T> funcAdd,
            Function<T, T, T> funcRemove,
            Function<T, T, bool> funcRemoveDefined)
            : base(source, funcAdd, funcRemove, funcRemoveDefined, IdentityFunction<T>.Function)
        {
        }

        protected override UnaryView<T, T> Clone(ViewArgument<T> newSource)
        {
            return new AggregationViewSimple<T>(
                newSource, RawFuncAdd, RawFuncRemove, _funcRemoveDefined);
        }
    }
}
