/*
 * Computes live minimum and maximum aggregates, either over items directly or over a selected
 * value, with nullable and comparer-based variants. Each class gives its base a remove step that
 * leaves the accumulator as it is, plus a test for when a removal keeps that result valid: the
 * removed value must differ from the current extreme. The nullable and comparable variants pass
 * null as the base add function and override FuncAdd instead. They skip null values and let the
 * first non-null value replace whatever the accumulator held while the empty flag was set.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Collections;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews;

namespace C1.LiveLinq.LiveViews.Aggregation
{
    internal class MinMaxViewImpl<TSource>
        : AggregationViewNoSeedNoSelector<TSource, TSource>
    {
        static readonly Function<TSource, TSource, TSource> g_funcRemove = new Function<TSource, TSource, TSource>((a, x) => a);
        /// <summary>
        /// Removing a value other than the current extreme keeps the result; e.g. with a maximum of
        /// 9, removing 4 is defined and 9 stays, while removing 9 is not.
        /// </summary>
        static readonly Function<TSource, TSource, bool> g_funcRemoveDefined = new Function<TSource, TSource, bool>((a, x) => x == null || !EqualityComparer<TSource>.Default.Equals(x, a));

        internal MinMaxViewImpl(ViewArgument<TSource> source, Function<TSource, TSource, TSource> funcAdd)
            : base(source, funcAdd, g_funcRemove, g_funcRemoveDefined, IdentityFunction<TSource>.Function)
        {
        }

        protected override UnaryView<TSource, TSource> Clone(ViewArgument<TSource> newSource)
        {
            return new MinMaxViewImpl<TSource>(newSource, RawFuncAdd);
        }
    }

    internal class NullableMinMaxViewImpl<TSource>
        : MinMaxViewImpl<TSource?>
        where TSource : struct
    {
        /// <summary>
        /// The caller's add function is kept here because the base was given null, which is also
        /// why Clone passes this field and not RawFuncAdd.
        /// </summary>
        private readonly Function<TSource, TSource, TSource> _funcAdd;

        internal NullableMinMaxViewImpl(ViewArgument<TSource?> source, Function<TSource, TSource, TSource> funcAdd)
            : base(source, null)
        {
            _funcAdd = funcAdd;
        }

        protected override UnaryView<TSource?, TSource?> Clone(ViewArgument<TSource?> newSource)
        {
            return new NullableMinMaxViewImpl<TSource>(newSource, _funcAdd);
        }

        /// <summary>
        /// If no non-null value was ever added, the result is null rather than whatever the
        /// accumulator held.
        /// </summary>
        protected override void AfterAccumulationSteps(ref TSource? accumulator, bool empty)
        {
            if (empty)
                accumulator = null;
        }

        /// <summary>
        /// Trace for a maximum over null, 3, 7, starting empty: null returns a unchanged and leaves
        /// empty set; 3 clears a to null, turns empty off and returns 3; 7 returns _funcAdd(3, 7),
        /// which is 7.
        /// </summary>
        protected override TSource? FuncAdd(TSource? a, TSource? x, ref bool empty)
        {
            if (!x.HasValue)
                return a;
            if (empty)
                a = null;
            empty = false;
            if (!a.HasValue)
                return x;
            return _funcAdd.Invoke(a.Value, x.Value);
        }

        protected override bool IsEmptyAllowed { get { return true; } }
    }

    internal class MinMaxWithSelectorViewImpl<TSource, TResult>
        : AggregationViewNoSeed<TSource, TResult, TResult>
    {
        static readonly Function<TResult, TResult, TResult> g_funcRemove = new Function<TResult, TResult, TResult>((a, x) => a);
        static readonly Function<TResult, TResult, bool> g_fundRemoveDefined = new Function<TResult, TResult, bool>((a, x) => !EqualityComparer<TResult>.Default.Equals(x, a));

        internal MinMaxWithSelectorViewImpl(ViewArgument<TSource> source, Function<TResult, TResult, TResult> funcAdd, Function<TSource, TResult> selector)
            : base(source, funcAdd, g_funcRemove, g_fundRemoveDefined, selector, IdentityFunction<TResult>.Function)
        {
        }

        protected override UnaryView<TSource, TResult> Clone(ViewArgument<TSource> newSource)
        {
            return new MinMaxWithSelectorViewImpl<TSource, TResult>(newSource, RawFuncAdd, _selector);
        }
    }

    internal class NullableMinMaxWithSelectorViewImpl<TSource, TResult>
        : MinMaxWithSelectorViewImpl<TSource, TResult?>
        where TResult : struct
    {
        private readonly Function<TResult, TResult, TResult> _funcAdd;

        internal NullableMinMaxWithSelectorViewImpl(ViewArgument<TSource> source, Function<TResult, TResult, TResult> funcAdd, Function<TSource, TResult?> selector)
            : base(source, null, selector)
        {
            _funcAdd = funcAdd;
        }

        protected override UnaryView<TSource, TResult?> Clone(ViewArgument<TSource> newSource)
        {
            return new NullableMinMaxWithSelectorViewImpl<TSource, TResult>(newSource, _funcAdd, _selector);
        }

        protected override void AfterAccumulationSteps(ref TResult? accumulator, bool empty)
        {
            if (empty)
                accumulator = null;
        }

        /// <summary>
        /// Same rules as the item-only nullable variant: null selected values are skipped, the
        /// first non-null one replaces the accumulator, and later ones go through _funcAdd.
        /// </summary>
        protected override TResult? FuncAdd(TResult? a, TResult? x, ref bool empty)
        {
            if (!x.HasValue)
                return a;
            if (empty)
                a = null;
            empty = false;
            if (!a.HasValue)
                return x;
            return _funcAdd.Invoke(a.Value, x.Value);
        }

        protected override bool IsEmptyAllowed { get { return true; } }
    }

    internal class ComparableMinMaxWithSelectorViewImpl<TSource, TResult>
        : MinMaxWithSelectorViewImpl<TSource, TResult>
    {
        /// <summary>
        /// True selects the minimum, false the maximum.
        /// </summary>
        private readonly bool _minNotMax;
        private readonly Comparer<TResult> _comparer = Comparer<TResult>.Default;

        internal ComparableMinMaxWithSelectorViewImpl(ViewArgument<TSource> source, Function<TSource, TResult> selector, bool minNotMax)
            : base(source, null, selector)
        {
            _minNotMax = minNotMax;
        }

        protected override UnaryView<TSource, TResult> Clone(ViewArgument<TSource> newSource)
        {
            return new ComparableMinMaxWithSelectorViewImpl<TSource, TResult>(newSource, _selector, _minNotMax);
        }

        /// <summary>
        /// An empty aggregate yields default(TResult), e.g. null for a reference type or 0 for int.
        /// </summary>
        protected override void AfterAccumulationSteps(ref TResult accumulator, bool empty)
        {
            if (empty)
                accumulator = default(TResult);
        }

        /// <summary>
        /// Ties keep the current accumulator, because only a strictly smaller value (minimum) or a
        /// strictly larger one (maximum) replaces it. E.g. for a minimum with a = 5, x = 3 compares
        /// negative and returns 3, while x = 5 returns a.
        /// </summary>
        protected override TResult FuncAdd(TResult a, TResult x, ref bool empty)
        {
            if (x == null)
                return a;
            bool wasEmpty = empty;
            empty = false;
            if (a == null || wasEmpty)
                return x;
            int comparisonResult = _comparer.Compare(x, a);
            if (comparisonResult < 0 && _minNotMax || comparisonResult > 0 && !_minNotMax)
                return x;
            return a;
        }

        /// <summary>
        /// Null items or a null accumulator always count as defined removals; otherwise only a
        /// value comparing different from the current extreme does.
        /// </summary>
        protected override bool FuncRemoveDefined(TResult a, TResult x)
        {
            if (x == null)
                return true;
            if (a == null)
                return true;
            return _comparer.Compare(x, a) != 0;
        }

        protected override bool IsEmptyAllowed { get { return true; } }
    }
}
