/*
 * Builds live sum aggregates over items or over a selected value, with the arithmetic supplied by
 * the caller. Each class gives its base a seed of default, the caller's add and remove functions,
 * a removal test that always holds, and identity where no projection is needed. As a result every
 * change is applied as a direct add or subtract. The nullable variants replace the seed after
 * construction, so the sum starts at zero instead of null.
 */
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.LiveViews.Aggregation
{
    internal class SumViewImpl<TSource>
        : AggregationViewWithSeed<TSource, TSource, TSource, TSource>
    {
        internal SumViewImpl(ViewArgument<TSource> source, Function<TSource, TSource, TSource> funcAdd, Function<TSource, TSource, TSource> funcRemove)
            : base(source, default(TSource), funcAdd, funcRemove,
                Functions<TSource, TSource>.AlwaysTrue, IdentityFunction<TSource>.Function, IdentityFunction<TSource>.Function)
        {
        }

        protected override UnaryView<TSource, TSource> Clone(ViewArgument<TSource> newSource)
        {
            // Clone reuses the raw functions handed to the constructor, so the copy accumulates
            // with the same arithmetic.
            return new SumViewImpl<TSource>(newSource, RawFuncAdd, RawFuncRemove);
        }
    }

    internal class SumWithSelectorViewImpl<TSource, TResult>
        : AggregationViewWithSeed<TSource, TResult, TResult, TResult>
    {
        internal SumWithSelectorViewImpl(ViewArgument<TSource> source, Function<TResult, TResult, TResult> funcAdd, Function<TResult, TResult, TResult> funcRemove, Function<TSource, TResult> selector)
            : base(source, default(TResult), funcAdd, funcRemove, 
                Functions<TResult, TResult>.AlwaysTrue, selector, IdentityFunction<TResult>.Function)
        {
        }

        protected override UnaryView<TSource, TResult> Clone(ViewArgument<TSource> newSource)
        {
            return new SumWithSelectorViewImpl<TSource, TResult>(newSource, RawFuncAdd, RawFuncRemove, _selector);
        }
    }

    internal class NullableSumViewImpl<TSource>
        : SumViewImpl<TSource?>
        where TSource : struct
    {
        internal NullableSumViewImpl(ViewArgument<TSource?> source, Function<TSource?, TSource?, TSource?> funcAdd, Function<TSource?, TSource?, TSource?> funcRemove)
            : base(source, funcAdd, funcRemove)
        {
            // default(TSource?) is null, so the base's seed is replaced with a zero that has a
            // value; for int? the sum starts at 0, not null.
            _seed = new TSource?(default(TSource));
        }

        protected override UnaryView<TSource?, TSource?> Clone(ViewArgument<TSource?> newSource)
        {
            return new NullableSumViewImpl<TSource>(newSource, RawFuncAdd, RawFuncRemove);
        }
    }

    internal class NullableSumWithSelectorViewImpl<TSource, TResult>
        : SumWithSelectorViewImpl<TSource, TResult?>
        where TResult : struct
    {
        internal NullableSumWithSelectorViewImpl(ViewArgument<TSource> source, 
            Function<TResult?, TResult?, TResult?> funcAdd, 
            Function<TResult?, TResult?, TResult?> funcRemove,
            Function<TSource, TResult?> selector)
            : base(source, funcAdd, funcRemove, selector)
        {
            // The same replacement for the selected type: an empty source sums to a zero value
            // instead of null.
            _seed = new TResult?(default(TResult));
        }

        protected override UnaryView<TSource, TResult?> Clone(ViewArgument<TSource> newSource)
        {
            return new NullableSumWithSelectorViewImpl<TSource, TResult>(newSource, RawFuncAdd, RawFuncRemove, _selector);
        }
    }
}
