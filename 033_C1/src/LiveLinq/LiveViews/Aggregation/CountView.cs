/*
 * Counts source items as a live aggregate, optionally only those matching a predicate. CountView
 * gives its base a starting value of 0, an add step that adds one and a remove step that subtracts
 * one, and it maps every item to 1, so the count follows the source. CountViewWithPredicate keeps
 * that arithmetic but runs each accumulation, add and row-registration step only for items that
 * pass the predicate. Removal instead checks whether the row was registered.
 */
using System.Linq.Expressions;

using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.LiveViews.Aggregation
{
    internal class CountView<TSource>
        : AggregationViewWithSeed<TSource, int, int, int>
    {
        static readonly Function<int, int, int> g_funcAdd = new Function<int, int, int>((a, x) => a + 1);
        static readonly Function<int, int, int> g_funcRemove = new Function<int, int, int>((a, x) => a - 1);
        static readonly Function<TSource, int> g_selector = new Function<TSource, int>(x => 1);

        /// <summary>
        /// Null items are counted like any other, since the selector never reads the item.
        /// </summary>
        internal override bool CanProcessNulls { get { return true; } }

        internal CountView(ViewArgument<TSource> source)
            : base(source, 0, g_funcAdd, g_funcRemove, Functions<int, int>.AlwaysTrue, g_selector, IdentityFunction<int>.Function)
        {
        }

        protected override UnaryView<TSource, int> Clone(ViewArgument<TSource> newSource)
        {
            return new CountView<TSource>(newSource);
        }
    }

    internal class CountViewWithPredicate<TSource>
        : CountView<TSource>
    {
        private readonly Function<TSource, bool> _predicate;

        internal CountViewWithPredicate(ViewArgument<TSource> source, Function<TSource, bool> predicate)
            : base(source)
        {
            _predicate = predicate;
        }

        protected override UnaryView<TSource, int> Clone(ViewArgument<TSource> newSource)
        {
            return new CountViewWithPredicate<TSource>(newSource, _predicate);
        }

        /// <summary>
        /// Items that fail the predicate leave the accumulator unchanged; e.g. with the predicate x
        /// &gt; 2 over 1, 3, 5, only 3 and 5 reach the base step, giving 2.
        /// </summary>
        protected override void AccumulationStep(ref int accumulator, TSource sourceItem, ref bool empty)
        {
            if (_predicate.Invoke(sourceItem))
                base.AccumulationStep(ref accumulator, sourceItem, ref empty);
        }

        protected override int FuncAddSource(int a, TSource sourceItem, ref bool empty)
        {
            if (!_predicate.Invoke(sourceItem))
                return a;
            return base.FuncAddSource(a, sourceItem, ref empty);
        }

        protected override void AddAccumulatedRow(ViewRow<TSource> row)
        {
            if (_predicate.Invoke(row.Item))
                base.AddAccumulatedRow(row);
        }

        /// <summary>
        /// Rows whose item failed the predicate were never handed to base.AddAccumulatedRow, so
        /// registration decides here rather than a new predicate test. An unknown row yields false
        /// with x = 0.
        /// </summary>
        protected override bool RemoveAccumulatedRow(ViewRow<TSource> row, out int x)
        {
            if (!_accumulatedRows.ContainsKey(row))
            {
                x = 0;
                return false;
            }
            return base.RemoveAccumulatedRow(row, out x);
        }
    }
}
