/*
 * Aggregation that starts from a fixed seed: every rebuild resets the accumulator to the seed
 * before folding rows. The result for an empty source is therefore the result selector applied to
 * the seed.
 */
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.LiveViews.Aggregation
{
    internal class AggregationViewWithSeed<TSource, TSourceImage, TAccumulate, TResult>
        : AggregationViewImpl<TSource, TSourceImage, TAccumulate, TResult>
    {
        protected TAccumulate _seed;

        internal AggregationViewWithSeed(ViewArgument<TSource> source,
            TAccumulate seed,
            Function<TAccumulate, TSourceImage, TAccumulate> funcAdd,
            Function<TAccumulate, TSourceImage, TAccumulate> funcRemove,
            Function<TAccumulate, TSourceImage, bool> funcRemoveDefined,
            Function<TSource, TSourceImage> selector,
            Function<TAccumulate, TResult> resultSelector)
            : base(source, funcAdd, funcRemove, funcRemoveDefined, selector, resultSelector)
        {
            _seed = seed;
        }

        protected override UnaryView<TSource, TResult> Clone(ViewArgument<TSource> newSource)
        {
            return new AggregationViewWithSeed<TSource, TSourceImage, TAccumulate, TResult>(
                newSource, _seed, RawFuncAdd, RawFuncRemove, _funcRemoveDefined, _selector, _resultSelector);
        }

        protected override void BeforeAccumulationSteps(ref TAccumulate accumulator)
        {
            // Assigned on every rebuild, so a previous accumulation never carries over into the
            // new fold.
            accumulator = _seed;
        }
    }
}
