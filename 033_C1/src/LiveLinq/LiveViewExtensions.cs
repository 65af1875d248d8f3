namespace C1.LiveLinq
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Linq.Expressions;

    using C1.LiveLinq.Collections;
    using C1.LiveLinq.Collections.Adapters;
    using C1.LiveLinq.Expressions;
    using C1.LiveLinq.LiveViews;
    using C1.LiveLinq.LiveViews.Aggregation;
    using C1.LiveLinq.LiveViews.Grouping;
    using C1.LiveLinq.LiveViews.Relation;
    using C1.LiveLinq.LiveViews.Transformation;

    /// <summary>
    /// Provides extension methods for live views and Trackable Live LINQ.
    /// </summary>
    /// <remarks>
    /// This class extends types like <see cref="IEnumerable{T}"/> and <see cref="INotifyCollectionChanged"/>
    /// with useful methods for views and Trackable Live LINQ.
    /// </remarks>
    public static class LiveViewExtensions
    {
        /// <summary>
        /// Views built by AsLive without an explicit order do not keep the source order, so callers
        /// that need positions must ask for a preserving order.
        /// </summary>
        internal const ViewOrder DefaultViewOrder = ViewOrder.NotPreserved;

        #region Internal functions

        /// <summary>
        /// Binary transformations work on plain items, so this unwraps both rows before delegating;
        /// the rows themselves are not passed on.
        /// </summary>
        internal static TResult Transform<TOuter, TInner, TResult>(
            this IBinaryTransformation<TOuter, TInner, TResult> transformation,
            ViewRow<TOuter> outRow,
            ViewRow<TInner> inRow)
        {
            return transformation.Transform(outRow.Item, inRow.Item);
        }

        /// <summary>
        /// Picks which side's reference flag to report: true asks about the inner argument, false
        /// about the outer.
        /// </summary>
        internal static bool IsLinkedToArg<TOuter, TInner, TResult>(this IBinaryTransformation<TOuter, TInner, TResult> transformation, bool innerArg)
        {
            return innerArg ? transformation.PreservesRefToInnerArg : transformation.PreservesRefToOuterArg;
        }

        /// <summary>
        /// Sends the edit to the handler for the side that changed, so the caller only has to say
        /// whether the inner or the outer source moved.
        /// </summary>
        internal static bool UpdateRow<TOuter, TInner, TResult>(
            this IBinaryTransformation<TOuter, TInner, TResult> transformation, ViewRow<TResult> row, int ordinal, bool isModification, bool isInnerChange)
        {
            return isInnerChange
                       ? transformation.UpdateRowAfterInnerEdit(row, ordinal, isModification)
                       : transformation.UpdateRowAfterOuterEdit(row, ordinal, isModification);
        }

        /// <summary>
        /// Swaps the outer and inner roles, so code written for one side can be reused for the
        /// other.
        /// </summary>
        internal static IBinaryTransformation<TInner, TOuter, TResult> Reverse<TOuter, TInner, TResult>(
            this IBinaryTransformation<TOuter, TInner, TResult> transformation)
        {
            return new ReversedBinaryTransformation<TInner, TOuter, TResult>(transformation);
        }

        /// <summary>
        /// Tells an in-place replacement of a row's item apart from any other kind of modification.
        /// </summary>
        internal static bool IsItemReplacement<T>(
            this SourceChangeEventArgs<ViewRow<T>> change, out T altItem)
        {
            // altItem is default(T) on every false return, so callers must check the result before
            // using it.
            altItem = default(T);

            // Adds, removes and resets are never replacements, even when they carry details.
            if (change.ChangeType != SourceChangeType.Modify)
            {
                return false;
            }

            // Details of any other type, or null, count as an ordinary modification.
            if (change.Details is RowChange<T>)
            {
                var changeDetails = (RowChange<T>)change.Details;

                if (changeDetails.Type == RowChangeType.Replace)
                {
                    // The alternative item is the value the replacement involves; the row in the
                    // event is not changed here.
                    altItem = changeDetails.AlternativeItem;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Drops the row wrapper so listeners that know only items can get the event. Ordinal and
        /// change type are kept as they are.
        /// </summary>
        internal static SourceChangeEventArgs<T> ToItemEventArgs<T>(this SourceChangeEventArgs<ViewRow<T>> change)
        {
            // A change without a row, such as a reset, yields default(T) instead of failing on a
            // null row.
            return new SourceChangeEventArgs<T>(change.Item == null ? default(T) : change.Item.Item, change.ChangeType, change.Ordinal);
        }

        /// <summary>
        /// Use this overload when the position is not needed.
        /// </summary>
        internal static ViewRow<T> FindRow<T>(this IEnumerable<ViewRow<T>> rows, T item)
        {
            int ordinal;
            return rows.FindRow(item, out ordinal);
        }

        /// <summary>
        /// Linear search, so the cost grows with the number of rows. With duplicates the first
        /// matching row wins.
        /// </summary>
        internal static ViewRow<T> FindRow<T>(this IEnumerable<ViewRow<T>> rows, T item, out int ordinal)
        {
            // The ordinal counts the rows skipped, so it is the zero-based position of the match
            // in enumeration order.
            ordinal = 0;

            foreach (ViewRow<T> row in rows)
            {
                if (row.ItemIs(item))
                {
                    return row;
                }

                ordinal++;
            }

            // Not found gives ordinal -1 and a null row; callers must check for null before using
            // the row.
            ordinal = -1;
            return null;
        }

        #endregion

        #region Aggregation

        /// <summary>
        /// Performs a live aggregation of the source view.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="funcAdd">Aggregation function. Must be associative.</param>
        /// <param name="funcRemove">The opposite of <paramref name="funcAdd"/>.</param>
        /// <param name="funcRemoveDefined">
        /// Function used to determine whether aggregated value is defined for given element.
        /// For example, for 
        /// <code>
        /// TaggedNumber.Aggregate((acc, x) => acc > x ? acc : x, (acc, x) => acc < x ? acc : x, (acc, x) => acc == null || x == acc.value)
        /// </code>
        /// all but maximum integers are defined.
        /// </param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, TSource> LiveAggregate<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, TSource, TSource>> funcAdd,
            Expression<Func<TSource, TSource, TSource>> funcRemove,
            Expression<Func<TSource, TSource, bool>> funcRemoveDefined)
        {
            // An equal key on the same source returns the existing view. The factory runs only
            // when no such view exists, so repeated calls share one live aggregate.
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.AggregateNoSeed, funcAdd, funcRemove, funcRemoveDefined),
                () => new AggregationViewSimple<TSource>(
                        source.ToArg(),
                        funcAdd.ToFunc(),
                        funcRemove.ToFunc(),
                        funcRemoveDefined.ToFunc()));
        }
        
        /// <summary>
        /// Performs a live aggregation of the source view.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <typeparam name="TAccumulate">The accumulator type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="seed">Initial accumulator value.</param>
        /// <param name="funcAdd">Aggregation funcition.</param>
        /// <param name="funcRemove">The opposite of <paramref name="funcAdd"/>.</param>
        /// <param name="funcRemoveDefined">
        /// Function used to determine whether aggregated value is defined for given element.
        /// For example, for 
        /// <code>
        /// TaggedNumber.Aggregate((acc, x) => acc > x ? acc : x, (acc, x) => acc < x ? acc : x, (acc, x) => acc == null || x == acc.value)
        /// </code>
        /// all but maximum integers are defined.
        /// </param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, TAccumulate> LiveAggregate<TSource, TAccumulate>(
            this View<TSource> source,
            TAccumulate seed,
            Expression<Func<TAccumulate, TSource, TAccumulate>> funcAdd,
            Expression<Func<TAccumulate, TSource, TAccumulate>> funcRemove,
            Expression<Func<TAccumulate, TSource, bool>> funcRemoveDefined)
        {
            // With no result selector the accumulator is the result, so this builds the identity
            // lambda a => a and uses the general overload.
            ParameterExpression tExp = Expression.Parameter(typeof(TAccumulate), "a");
            // A new parameter expression is made per call; key equality therefore has to compare
            // lambdas by structure for caching to hit.
            return LiveAggregate(source, seed, funcAdd, funcRemove, funcRemoveDefined, Expression.Lambda<Func<TAccumulate, TAccumulate>>(tExp, tExp));
        }

        /// <summary>
        /// Performs a live aggregation of the source view.
        /// </summary>
        /// <typeparam name="TSource">The view element type.</typeparam>
        /// <typeparam name="TAccumulate">Then intermediate value type.</typeparam>
        /// <typeparam name="TResult">The result value type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="seed">The initial accumulator value.</param>
        /// <param name="funcAdd">Aggregation function.</param>
        /// <param name="funcRemove">The opposite of <paramref name="funcAdd"/>.</param>
        /// <param name="funcRemoveDefined">
        /// Function used to determine whether aggregated value is defined for given element.
        /// For example, for 
        /// <code>
        /// TaggedNumber.Aggregate((acc, x) => acc > x ? acc : x, (acc, x) => acc < x ? acc : x, (acc, x) => acc == null || x == acc.value)
        /// </code>
        /// all but maximum integers are defined.
        /// </param>
        /// <param name="resultSelector">Function to compute aggregation result.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, TResult> LiveAggregate<TSource, TAccumulate, TResult>(
            this View<TSource> source,
            TAccumulate seed,
            Expression<Func<TAccumulate, TSource, TAccumulate>> funcAdd,
            Expression<Func<TAccumulate, TSource, TAccumulate>> funcRemove,
            Expression<Func<TAccumulate, TSource, bool>> funcRemoveDefined,
            Expression<Func<TAccumulate, TResult>> resultSelector)
        {
            // The key holds all four functions and the seed, so a different seed makes a
            // different key. Elements pass through unchanged by way of the identity selector.
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.AggregateSeed, funcAdd, funcRemove, funcRemoveDefined, resultSelector, Expression.Lambda(Expression.Constant(seed, typeof(TAccumulate)))),
                () => new AggregationViewWithSeed<TSource, TSource, TAccumulate, TResult>(source.ToArg(), seed, funcAdd.ToFunc(), funcRemove.ToFunc(), funcRemoveDefined.ToFunc(), IdentityFunction<TSource>.Function, resultSelector.ToFunc()));
        }

        #endregion
        #region Average
        
        /// <summary>
        /// Performs a live average calculation of a sequence of Int32s.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<int, double> LiveAverage(this View<int> source)
        {
            // Average keeps a running sum, added to and subtracted from as rows come and go, and
            // divides only when the value is read.
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.Avg_int,
                () =>
                    {
                        // Each lambda gets its own parameter expressions; the names "a" and "x"
                        // only help when reading the tree.
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(int), "a");
                        ParameterExpression x = Expression.Parameter(typeof(int), "x");
                        // Expression.Add is unchecked, so an int sum that passes int.MaxValue
                        // wraps around instead of throwing.
                        var addFunc = new Function<int, int, int>(
                                Expression.Lambda<Func<int, int, int>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(int), "a");
                        ParameterExpression y = Expression.Parameter(typeof(int), "x");
                        // Removal must undo addition exactly. For example, a sum of 10 with a 3
                        // removed gives 7, with no rescan of the source.
                        var removeFunc = new Function<int, int, int>(
                                Expression.Lambda<Func<int, int, int>>(
                                    Expression.Subtract(c, y), c, y));
                        
                        ParameterExpression g = Expression.Parameter(typeof(int), "a");
                        ParameterExpression h = Expression.Parameter(typeof(int), "x");
                        // Both operands are turned into double before dividing, so a sum of 7 over
                        // 2 gives 3.5 rather than the integer 3. A zero divisor gives NaN
                        // (0.0/0.0) or infinity, never an exception.
                        return new AverageViewImpl<int, int, double>(
                            sourceArg,
                            addFunc,
                            removeFunc,
                            new Function<int, int, double>(
                                Expression.Lambda<Func<int, int, double>>(
                                    Expression.Divide(
                                     Expression.Convert(g, typeof(double)), 
                                     Expression.Convert(h, typeof(double))), g, h)), IdentityFunction<int>.Function);
                            
                });
        }
        /// <summary>
        /// Performs a live average calculation of a sequence of nullable Int32 nullables.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<int?, double?> LiveAverage(this View<int?> source)
        {
            // The nullable form keeps the sum as int? and the divisor as plain int.
            return AggregationKey.FindInSourceOrCreate<int?, double?>(
                source,
                AggregationKind.AvgNullable_int,
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(int?), "a");
                        ParameterExpression x = Expression.Parameter(typeof(int?), "x");
                        // Lifted nullable addition gives null if either operand is null.
                        var addFunc = new Function<int?, int?, int?>(
                                Expression.Lambda<Func<int?, int?, int?>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(int?), "a");
                        ParameterExpression y = Expression.Parameter(typeof(int?), "x");
                        var removeFunc =
                            new Function<int?, int?, int?>(
                                Expression.Lambda<Func<int?, int?, int?>>(Expression.Subtract(c, y), c, y));

                        ParameterExpression g = Expression.Parameter(typeof(int?), "a");
                        ParameterExpression h = Expression.Parameter(typeof(int), "x");
                        // A zero divisor returns null instead of dividing, so an empty source
                        // averages to null. Otherwise, for example, a sum of 9 over 2 gives 4.5.
                        return new NullableAverageViewImpl<int?, int, double>(
                            sourceArg,
                            addFunc,
                            removeFunc,
                            new Function<int?, int, double?>(
                                Expression.Lambda<Func<int?, int, double?>>(
                                    Expression.Condition(
                                        Expression.Equal(h, Expression.Constant(0)), 
                                        Expression.Constant(null, typeof(double?)), 
                                        Expression.Divide(
                                            Expression.Convert(g, typeof(double?)), 
                                            Expression.Convert(Expression.Convert(h, typeof(double)), typeof(double?)))), g, h)), IdentityFunction<int?>.Function);
                    });
        }
        
        /// <summary>
        /// Performs a live average calculation of a sequence of Int32s that is obtained by invoking a transform function on each element of the input sequence.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, double> LiveAverage<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, int>> selector)
        {
            // Same scheme as the int overload, but values come from the selector. The selector is
            // part of the cache key.
            return AggregationKey.FindInSourceOrCreate<TSource, double>(
                source,
                new AggregationKey(AggregationKind.AvgTSource_int, selector),
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(int), "a");
                        ParameterExpression x = Expression.Parameter(typeof(int), "x");
                        var addFunc = new Function<int, int, int>(
                                Expression.Lambda<Func<int, int, int>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(int), "a");
                        ParameterExpression y = Expression.Parameter(typeof(int), "x");
                        var removeFunc = new Function<int, int, int>(
                                Expression.Lambda<Func<int, int, int>>(
                                    Expression.Subtract(c, y), c, y));
                        
                        ParameterExpression g = Expression.Parameter(typeof(int), "a");
                        ParameterExpression h = Expression.Parameter(typeof(int), "x");
                        // The selector feeds values into the running sum in place of the identity
                        // used by the plain overload.
                        return new AverageViewImpl<TSource, int, double>(
                            sourceArg,
                            addFunc,
                            removeFunc,
                            new Function<int, int, double>(
                                Expression.Lambda<Func<int, int, double>>(
                                    Expression.Divide(
                                     Expression.Convert(g, typeof(double)), 
                                     Expression.Convert(h, typeof(double))), g, h)), selector.ToFunc());
                            
                });
        }
        /// <summary>
        /// Performs a live average calculation of a sequence of nullable Int32s that is obtained by invoking a transform function on each element of the input sequence.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, double?> LiveAverage<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, int?>> selector)
        {
            // Nullable int average of selected values: sum as int?, divisor as int, null result
            // when the divisor is 0.
            return AggregationKey.FindInSourceOrCreate<TSource, double?>(
                source,
                new AggregationKey(AggregationKind.AvgTSourceNullable_int, selector),
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(int?), "a");
                        ParameterExpression x = Expression.Parameter(typeof(int?), "x");
                        var addFunc = new Function<int?, int?, int?>(
                                Expression.Lambda<Func<int?, int?, int?>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(int?), "a");
                        ParameterExpression y = Expression.Parameter(typeof(int?), "x");
                        var removeFunc =
                            new Function<int?, int?, int?>(
                                Expression.Lambda<Func<int?, int?, int?>>(Expression.Subtract(c, y), c, y));

                        ParameterExpression g = Expression.Parameter(typeof(int?), "a");
                        ParameterExpression h = Expression.Parameter(typeof(int), "x");
                        // The selector's int? values feed the lifted add and subtract.
                        return new NullableAverageViewImpl<TSource, int, double>(
                            sourceArg,
                            addFunc,
                            removeFunc,
                            new Function<int?, int, double?>(
                                Expression.Lambda<Func<int?, int, double?>>(
                                    Expression.Condition(
                                        Expression.Equal(h, Expression.Constant(0)), 
                                        Expression.Constant(null, typeof(double?)), 
                                        Expression.Divide(
                                            Expression.Convert(g, typeof(double?)), 
                                            Expression.Convert(Expression.Convert(h, typeof(double)), typeof(double?)))), g, h)), selector.ToFunc());
                    });
        }
        
        /// <summary>
        /// Performs a live average calculation of a sequence of Int64s.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<long, double> LiveAverage(this View<long> source)
        {
            // Long sums use long arithmetic, unchecked like int, while the divisor is an int.
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.Avg_long,
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(long), "a");
                        ParameterExpression x = Expression.Parameter(typeof(long), "x");
                        var addFunc = new Function<long, long, long>(
                                Expression.Lambda<Func<long, long, long>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(long), "a");
                        ParameterExpression y = Expression.Parameter(typeof(long), "x");
                        var removeFunc = new Function<long, long, long>(
                                Expression.Lambda<Func<long, long, long>>(
                                    Expression.Subtract(c, y), c, y));
                        
                        ParameterExpression g = Expression.Parameter(typeof(long), "a");
                        ParameterExpression h = Expression.Parameter(typeof(int), "x");
                        // Both sides become double before dividing, so a long sum of 5 over 2
                        // gives 2.5.
                        return new AverageViewImpl<long, long, double>(
                            sourceArg,
                            addFunc,
                            removeFunc,
                            new Function<long, int, double>(
                                Expression.Lambda<Func<long, int, double>>(
                                    Expression.Divide(
                                     Expression.Convert(g, typeof(double)), 
                                     Expression.Convert(h, typeof(double))), g, h)), IdentityFunction<long>.Function);
                            
                });
        }
        /// <summary>
        /// Performs a live average calculation of a sequence of nullable Int64 nullables.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<long?, double?> LiveAverage(this View<long?> source)
        {
            // Nullable long average: null when the divisor is 0, otherwise the sum over the
            // divisor as double?.
            return AggregationKey.FindInSourceOrCreate<long?, double?>(
                source,
                AggregationKind.AvgNullable_long,
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(long?), "a");
                        ParameterExpression x = Expression.Parameter(typeof(long?), "x");
                        var addFunc = new Function<long?, long?, long?>(
                                Expression.Lambda<Func<long?, long?, long?>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(long?), "a");
                        ParameterExpression y = Expression.Parameter(typeof(long?), "x");
                        var removeFunc =
                            new Function<long?, long?, long?>(
                                Expression.Lambda<Func<long?, long?, long?>>(Expression.Subtract(c, y), c, y));

                        ParameterExpression g = Expression.Parameter(typeof(long?), "a");
                        ParameterExpression h = Expression.Parameter(typeof(int), "x");
                        // The double conversions happen inside the tree, so no long-to-double work
                        // is done until the value is read.
                        return new NullableAverageViewImpl<long?, long, double>(
                            sourceArg,
                            addFunc,
                            removeFunc,
                            new Function<long?, int, double?>(
                                Expression.Lambda<Func<long?, int, double?>>(
                                    Expression.Condition(
                                        Expression.Equal(h, Expression.Constant(0)), 
                                        Expression.Constant(null, typeof(double?)), 
                                        Expression.Divide(
                                            Expression.Convert(g, typeof(double?)), 
                                            Expression.Convert(Expression.Convert(h, typeof(double)), typeof(double?)))), g, h)), IdentityFunction<long?>.Function);
                    });
        }
        
        /// <summary>
        /// Performs a live average calculation of a sequence of Int64s that is obtained by invoking a transform function on each element of the input sequence.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, double> LiveAverage<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, long>> selector)
        {
            // Long average over selected values; the selector is part of the cache key.
            return AggregationKey.FindInSourceOrCreate<TSource, double>(
                source,
                new AggregationKey(AggregationKind.AvgTSource_long, selector),
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(long), "a");
                        ParameterExpression x = Expression.Parameter(typeof(long), "x");
                        var addFunc = new Function<long, long, long>(
                                Expression.Lambda<Func<long, long, long>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(long), "a");
                        ParameterExpression y = Expression.Parameter(typeof(long), "x");
                        var removeFunc = new Function<long, long, long>(
                                Expression.Lambda<Func<long, long, long>>(
                                    Expression.Subtract(c, y), c, y));
                        
                        ParameterExpression g = Expression.Parameter(typeof(long), "a");
                        ParameterExpression h = Expression.Parameter(typeof(int), "x");
                        return new AverageViewImpl<TSource, long, double>(
                            sourceArg,
                            addFunc,
                            removeFunc,
                            new Function<long, int, double>(
                                Expression.Lambda<Func<long, int, double>>(
                                    Expression.Divide(
                                     Expression.Convert(g, typeof(double)), 
                                     Expression.Convert(h, typeof(double))), g, h)), selector.ToFunc());
                            
                });
        }
        /// <summary>
        /// Performs a live average calculation of a sequence of nullable Int64s that is obtained by invoking a transform function on each element of the input sequence.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, double?> LiveAverage<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, long?>> selector)
        {
            // Nullable long average over selected values, guarded against a zero divisor like the
            // other nullable forms.
            return AggregationKey.FindInSourceOrCreate<TSource, double?>(
                source,
                new AggregationKey(AggregationKind.AvgTSourceNullable_long, selector),
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(long?), "a");
                        ParameterExpression x = Expression.Parameter(typeof(long?), "x");
                        var addFunc = new Function<long?, long?, long?>(
                                Expression.Lambda<Func<long?, long?, long?>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(long?), "a");
                        ParameterExpression y = Expression.Parameter(typeof(long?), "x");
                        var removeFunc =
                            new Function<long?, long?, long?>(
                                Expression.Lambda<Func<long?, long?, long?>>(Expression.Subtract(c, y), c, y));

                        ParameterExpression g = Expression.Parameter(typeof(long?), "a");
                        ParameterExpression h = Expression.Parameter(typeof(int), "x");
                        return new NullableAverageViewImpl<TSource, long, double>(
                            sourceArg,
                            addFunc,
                            removeFunc,
                            new Function<long?, int, double?>(
                                Expression.Lambda<Func<long?, int, double?>>(
                                    Expression.Condition(
                                        Expression.Equal(h, Expression.Constant(0)), 
                                        Expression.Constant(null, typeof(double?)), 
                                        Expression.Divide(
                                            Expression.Convert(g, typeof(double?)), 
                                            Expression.Convert(Expression.Convert(h, typeof(double)), typeof(double?)))), g, h)), selector.ToFunc());
                    });
        }
        
        /// <summary>
        /// Performs a live average calculation of a sequence of Decimals.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<decimal, decimal> LiveAverage(this View<decimal> source)
        {
            // Decimal average stays in decimal, so the result keeps decimal precision rather than
            // going through double.
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.Avg_decimal,
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(decimal), "a");
                        ParameterExpression x = Expression.Parameter(typeof(decimal), "x");
                        var addFunc = new Function<decimal, decimal, decimal>(
                                Expression.Lambda<Func<decimal, decimal, decimal>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(decimal), "a");
                        ParameterExpression y = Expression.Parameter(typeof(decimal), "x");
                        var removeFunc = new Function<decimal, decimal, decimal>(
                                Expression.Lambda<Func<decimal, decimal, decimal>>(
                                    Expression.Subtract(c, y), c, y));
                        
                        ParameterExpression g = Expression.Parameter(typeof(decimal), "a");
                        ParameterExpression h = Expression.Parameter(typeof(int), "x");
                        // Only the divisor is converted; a decimal sum of 10 over 4 gives 2.5m.
                        return new AverageViewImpl<decimal, decimal, decimal>(
                            sourceArg,
                            addFunc,
                            removeFunc,
                            new Function<decimal, int, decimal>(
                                Expression.Lambda<Func<decimal, int, decimal>>(
                                    Expression.Divide(
                                     g, 
                                     Expression.Convert(h, typeof(decimal))), g, h)), IdentityFunction<decimal>.Function);
                            
                });
        }
        /// <summary>
        /// Performs a live average calculation of a sequence of Decimal nullables.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<decimal?, decimal?> LiveAverage(this View<decimal?> source)
        {
            // Nullable decimal average returns a null decimal? when the divisor is 0.
            return AggregationKey.FindInSourceOrCreate<decimal?, decimal?>(
                source,
                AggregationKind.AvgNullable_decimal,
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(decimal?), "a");
                        ParameterExpression x = Expression.Parameter(typeof(decimal?), "x");
                        var addFunc = new Function<decimal?, decimal?, decimal?>(
                                Expression.Lambda<Func<decimal?, decimal?, decimal?>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(decimal?), "a");
                        ParameterExpression y = Expression.Parameter(typeof(decimal?), "x");
                        var removeFunc =
                            new Function<decimal?, decimal?, decimal?>(
                                Expression.Lambda<Func<decimal?, decimal?, decimal?>>(Expression.Subtract(c, y), c, y));

                        ParameterExpression g = Expression.Parameter(typeof(decimal?), "a");
                        ParameterExpression h = Expression.Parameter(typeof(int), "x");
                        // Decimal division by zero throws rather than giving NaN, so this guard is
                        // what lets an empty source give null.
                        return new NullableAverageViewImpl<decimal?, decimal, decimal>(
                            sourceArg,
                            addFunc,
                            removeFunc,
                            new Function<decimal?, int, decimal?>(
                                Expression.Lambda<Func<decimal?, int, decimal?>>(
                                    Expression.Condition(
                                        Expression.Equal(h, Expression.Constant(0)), 
                                        Expression.Constant(null, typeof(decimal?)), 
                                        Expression.Divide(
                                            g, 
                                            Expression.Convert(Expression.Convert(h, typeof(decimal)), typeof(decimal?)))), g, h)), IdentityFunction<decimal?>.Function);
                    });
        }
        
        /// <summary>
        /// Performs a live average calculation of a sequence of Decimals that is obtained by invoking a transform function on each element of the input sequence.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, decimal> LiveAverage<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, decimal>> selector)
        {
            // Decimal average over selected values, computed in decimal.
            return AggregationKey.FindInSourceOrCreate<TSource, decimal>(
                source,
                new AggregationKey(AggregationKind.AvgTSource_decimal, selector),
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(decimal), "a");
                        ParameterExpression x = Expression.Parameter(typeof(decimal), "x");
                        var addFunc = new Function<decimal, decimal, decimal>(
                                Expression.Lambda<Func<decimal, decimal, decimal>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(decimal), "a");
                        ParameterExpression y = Expression.Parameter(typeof(decimal), "x");
                        var removeFunc = new Function<decimal, decimal, decimal>(
                                Expression.Lambda<Func<decimal, decimal, decimal>>(
                                    Expression.Subtract(c, y), c, y));
                        
                        ParameterExpression g = Expression.Parameter(typeof(decimal), "a");
                        ParameterExpression h = Expression.Parameter(typeof(int), "x");
                        return new AverageViewImpl<TSource, decimal, decimal>(
                            sourceArg,
                            addFunc,
                            removeFunc,
                            new Function<decimal, int, decimal>(
                                Expression.Lambda<Func<decimal, int, decimal>>(
                                    Expression.Divide(
                                     g, 
                                     Expression.Convert(h, typeof(decimal))), g, h)), selector.ToFunc());

                });
        }
        /// <summary>
        /// Performs a live average calculation of a sequence of nullable Decimals that is obtained by invoking a transform function on each element of the input sequence.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, decimal?> LiveAverage<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, decimal?>> selector)
        {
            // Nullable decimal average over selected values, with the zero-divisor guard.
            return AggregationKey.FindInSourceOrCreate<TSource, decimal?>(
                source,
                new AggregationKey(AggregationKind.AvgTSourceNullable_decimal, selector),
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(decimal?), "a");
                        ParameterExpression x = Expression.Parameter(typeof(decimal?), "x");
                        var addFunc = new Function<decimal?, decimal?, decimal?>(
                                Expression.Lambda<Func<decimal?, decimal?, decimal?>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(decimal?), "a");
                        ParameterExpression y = Expression.Parameter(typeof(decimal?), "x");
                        var removeFunc =
                            new Function<decimal?, decimal?, decimal?>(
                                Expression.Lambda<Func<decimal?, decimal?, decimal?>>(Expression.Subtract(c, y), c, y));

                        ParameterExpression g = Expression.Parameter(typeof(decimal?), "a");
                        ParameterExpression h = Expression.Parameter(typeof(int), "x");
                        return new NullableAverageViewImpl<TSource, decimal, decimal>(
                            sourceArg,
                            addFunc,
                            removeFunc,
                            new Function<decimal?, int, decimal?>(
                                Expression.Lambda<Func<decimal?, int, decimal?>>(
                                    Expression.Condition(
                                        Expression.Equal(h, Expression.Constant(0)), 
                                        Expression.Constant(null, typeof(decimal?)), 
                                        Expression.Divide(
                                            g, 
                                            Expression.Convert(Expression.Convert(h, typeof(decimal)), typeof(decimal?)))), g, h)), selector.ToFunc());
                    });
        }
        
        /// <summary>
        /// Performs a live average calculation of a sequence of Doubles.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<double, double> LiveAverage(this View<double> source)
        {
            // The double average divides the double sum by the int divisor turned into double. The
            // conversion of g to double changes nothing.
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.Avg_double,
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(double), "a");
                        ParameterExpression x = Expression.Parameter(typeof(double), "x");
                        var addFunc = new Function<double, double, double>(
                                Expression.Lambda<Func<double, double, double>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(double), "a");
                        ParameterExpression y = Expression.Parameter(typeof(double), "x");
                        var removeFunc = new Function<double, double, double>(
                                Expression.Lambda<Func<double, double, double>>(
                                    Expression.Subtract(c, y), c, y));
                        
                        ParameterExpression g = Expression.Parameter(typeof(double), "a");
                        ParameterExpression h = Expression.Parameter(typeof(int), "x");
                        return new AverageViewImpl<double, double, double>(
                            sourceArg,
                            addFunc,
                            removeFunc,
                            new Function<double, int, double>(
                                Expression.Lambda<Func<double, int, double>>(
                                    Expression.Divide(
                                     Expression.Convert(g, typeof(double)), 
                                     Expression.Convert(h, typeof(double))), g, h)), IdentityFunction<double>.Function);
                            
                });
        }
        /// <summary>
        /// Performs a live average calculation of a sequence of nullable Doubles.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<double?, double?> LiveAverage(this View<double?> source)
        {
            // Nullable double average: null on a zero divisor.
            return AggregationKey.FindInSourceOrCreate<double?, double?>(
                source,
                AggregationKind.AvgNullable_double,
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(double?), "a");
                        ParameterExpression x = Expression.Parameter(typeof(double?), "x");
                        var addFunc = new Function<double?, double?, double?>(
                                Expression.Lambda<Func<double?, double?, double?>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(double?), "a");
                        ParameterExpression y = Expression.Parameter(typeof(double?), "x");
                        var removeFunc =
                            new Function<double?, double?, double?>(
                                Expression.Lambda<Func<double?, double?, double?>>(Expression.Subtract(c, y), c, y));

                        ParameterExpression g = Expression.Parameter(typeof(double?), "a");
                        ParameterExpression h = Expression.Parameter(typeof(int), "x");
                        return new NullableAverageViewImpl<double?, double, double>(
                            sourceArg,
                            addFunc,
                            removeFunc,
                            new Function<double?, int, double?>(
                                Expression.Lambda<Func<double?, int, double?>>(
                                    Expression.Condition(
                                        Expression.Equal(h, Expression.Constant(0)), 
                                        Expression.Constant(null, typeof(double?)), 
                                        Expression.Divide(
                                            Expression.Convert(g, typeof(double?)), 
                                            Expression.Convert(Expression.Convert(h, typeof(double)), typeof(double?)))), g, h)), IdentityFunction<double?>.Function);
                    });
        }
        
        /// <summary>
        /// Performs a live average calculation of a sequence of Doubles that is obtained by invoking a transform function on each element of the input sequence.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, double> LiveAverage<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, double>> selector)
        {
            // Double average over selected values.
            return AggregationKey.FindInSourceOrCreate<TSource, double>(
                source,
                new AggregationKey(AggregationKind.AvgTSource_double, selector),
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(double), "a");
                        ParameterExpression x = Expression.Parameter(typeof(double), "x");
                        var addFunc = new Function<double, double, double>(
                                Expression.Lambda<Func<double, double, double>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(double), "a");
                        ParameterExpression y = Expression.Parameter(typeof(double), "x");
                        var removeFunc = new Function<double, double, double>(
                                Expression.Lambda<Func<double, double, double>>(
                                    Expression.Subtract(c, y), c, y));
                        
                        ParameterExpression g = Expression.Parameter(typeof(double), "a");
                        ParameterExpression h = Expression.Parameter(typeof(int), "x");
                        return new AverageViewImpl<TSource, double, double>(
                            sourceArg,
                            addFunc,
                            removeFunc,
                            new Function<double, int, double>(
                                Expression.Lambda<Func<double, int, double>>(
                                    Expression.Divide(
                                     Expression.Convert(g, typeof(double)), 
                                     Expression.Convert(h, typeof(double))), g, h)), selector.ToFunc());
                            
                });
        }
        /// <summary>
        /// Performs a live average calculation of a sequence of nullable Doubles that is obtained by invoking a transform function on each element of the input sequence.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, double?> LiveAverage<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, double?>> selector)
        {
            // Nullable double average over selected values.
            return AggregationKey.FindInSourceOrCreate<TSource, double?>(
                source,
                new AggregationKey(AggregationKind.AvgTSourceNullable_double, selector),
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(double?), "a");
                        ParameterExpression x = Expression.Parameter(typeof(double?), "x");
                        var addFunc = new Function<double?, double?, double?>(
                                Expression.Lambda<Func<double?, double?, double?>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(double?), "a");
                        ParameterExpression y = Expression.Parameter(typeof(double?), "x");
                        var removeFunc =
                            new Function<double?, double?, double?>(
                                Expression.Lambda<Func<double?, double?, double?>>(Expression.Subtract(c, y), c, y));

                        ParameterExpression g = Expression.Parameter(typeof(double?), "a");
                        ParameterExpression h = Expression.Parameter(typeof(int), "x");
                        return new NullableAverageViewImpl<TSource, double, double>(
                            sourceArg,
                            addFunc,
                            removeFunc,
                            new Function<double?, int, double?>(
                                Expression.Lambda<Func<double?, int, double?>>(
                                    Expression.Condition(
                                        Expression.Equal(h, Expression.Constant(0)), 
                                        Expression.Constant(null, typeof(double?)), 
                                        Expression.Divide(
                                            Expression.Convert(g, typeof(double?)), 
                                            Expression.Convert(Expression.Convert(h, typeof(double)), typeof(double?)))), g, h)), selector.ToFunc());
                    });
        }
        
        /// <summary>
        /// Performs a live average calculation of a sequence of Singles.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<float, double> LiveAverage(this View<float> source)
        {
            // The float sum is kept as float but divided in double, so the result type is double.
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.Avg_float,
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(float), "a");
                        ParameterExpression x = Expression.Parameter(typeof(float), "x");
                        // Summing in float loses precision on large totals before the division to
                        // double.
                        var addFunc = new Function<float, float, float>(
                                Expression.Lambda<Func<float, float, float>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(float), "a");
                        ParameterExpression y = Expression.Parameter(typeof(float), "x");
                        var removeFunc = new Function<float, float, float>(
                                Expression.Lambda<Func<float, float, float>>(
                                    Expression.Subtract(c, y), c, y));
                        
                        ParameterExpression g = Expression.Parameter(typeof(float), "a");
                        ParameterExpression h = Expression.Parameter(typeof(int), "x");
                        return new AverageViewImpl<float, float, double>(
                            sourceArg,
                            addFunc,
                            removeFunc,
                            new Function<float, int, double>(
                                Expression.Lambda<Func<float, int, double>>(
                                    Expression.Divide(
                                     Expression.Convert(g, typeof(double)), 
                                     Expression.Convert(h, typeof(double))), g, h)), IdentityFunction<float>.Function);
                            
                });
        }
        /// <summary>
        /// Performs a live average calculation of a sequence of nullable Singles.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<float?, double?> LiveAverage(this View<float?> source)
        {
            // Nullable float average: the sum is float?, the result double?, and null on a zero
            // divisor.
            return AggregationKey.FindInSourceOrCreate<float?, double?>(
                source,
                AggregationKind.AvgNullable_float,
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(float?), "a");
                        ParameterExpression x = Expression.Parameter(typeof(float?), "x");
                        var addFunc = new Function<float?, float?, float?>(
                                Expression.Lambda<Func<float?, float?, float?>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(float?), "a");
                        ParameterExpression y = Expression.Parameter(typeof(float?), "x");
                        var removeFunc =
                            new Function<float?, float?, float?>(
                                Expression.Lambda<Func<float?, float?, float?>>(Expression.Subtract(c, y), c, y));

                        ParameterExpression g = Expression.Parameter(typeof(float?), "a");
                        ParameterExpression h = Expression.Parameter(typeof(int), "x");
                        return new NullableAverageViewImpl<float?, float, double>(
                            sourceArg,
                            addFunc,
                            removeFunc,
                            new Function<float?, int, double?>(
                                Expression.Lambda<Func<float?, int, double?>>(
                                    Expression.Condition(
                                        Expression.Equal(h, Expression.Constant(0)), 
                                        Expression.Constant(null, typeof(double?)), 
                                        Expression.Divide(
                                            Expression.Convert(g, typeof(double?)), 
                                            Expression.Convert(Expression.Convert(h, typeof(double)), typeof(double?)))), g, h)), IdentityFunction<float?>.Function);
                    });
        }
        
        /// <summary>
        /// Performs a live average calculation of a sequence of Singles that is obtained by invoking a transform function on each element of the input sequence.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, double> LiveAverage<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, float>> selector)
        {
            // Float average over selected values, with the result widened to double.
            return AggregationKey.FindInSourceOrCreate<TSource, double>(
                source,
                new AggregationKey(AggregationKind.AvgTSource_float, selector),
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(float), "a");
                        ParameterExpression x = Expression.Parameter(typeof(float), "x");
                        var addFunc = new Function<float, float, float>(
                                Expression.Lambda<Func<float, float, float>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(float), "a");
                        ParameterExpression y = Expression.Parameter(typeof(float), "x");
                        var removeFunc = new Function<float, float, float>(
                                Expression.Lambda<Func<float, float, float>>(
                                    Expression.Subtract(c, y), c, y));
                        
                        ParameterExpression g = Expression.Parameter(typeof(float), "a");
                        ParameterExpression h = Expression.Parameter(typeof(int), "x");
                        return new AverageViewImpl<TSource, float, double>(
                            sourceArg,
                            addFunc,
                            removeFunc,
                            new Function<float, int, double>(
                                Expression.Lambda<Func<float, int, double>>(
                                    Expression.Divide(
                                     Expression.Convert(g, typeof(double)), 
                                     Expression.Convert(h, typeof(double))), g, h)), selector.ToFunc());
                            
                });
        }
        /// <summary>
        /// Performs a live average calculation of a sequence of nullable Singles that is obtained by invoking a transform function on each element of the input sequence.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, double?> LiveAverage<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, float?>> selector)
        {
            // Nullable float average over selected values.
            return AggregationKey.FindInSourceOrCreate<TSource, double?>(
                source,
                new AggregationKey(AggregationKind.AvgTSourceNullable_float, selector),
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(float?), "a");
                        ParameterExpression x = Expression.Parameter(typeof(float?), "x");
                        var addFunc = new Function<float?, float?, float?>(
                                Expression.Lambda<Func<float?, float?, float?>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(float?), "a");
                        ParameterExpression y = Expression.Parameter(typeof(float?), "x");
                        var removeFunc =
                            new Function<float?, float?, float?>(
                                Expression.Lambda<Func<float?, float?, float?>>(Expression.Subtract(c, y), c, y));

                        ParameterExpression g = Expression.Parameter(typeof(float?), "a");
                        ParameterExpression h = Expression.Parameter(typeof(int), "x");
                        return new NullableAverageViewImpl<TSource, float, double>(
                            sourceArg,
                            addFunc,
                            removeFunc,
                            new Function<float?, int, double?>(
                                Expression.Lambda<Func<float?, int, double?>>(
                                    Expression.Condition(
                                        Expression.Equal(h, Expression.Constant(0)), 
                                        Expression.Constant(null, typeof(double?)), 
                                        Expression.Divide(
                                            Expression.Convert(g, typeof(double?)), 
                                            Expression.Convert(Expression.Convert(h, typeof(double)), typeof(double?)))), g, h)), selector.ToFunc());
                    });
        }
        
        #endregion
        #region Count

        /// <summary>
        /// Performs live count the number of elements in the source view.
        /// </summary>
        /// <typeparam name="T">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<T, int> LiveCount<T>(
            this View<T> source)
        {
            // Count needs no functions, so the aggregation kind alone is the cache key.
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.Count,
                () => new CountView<T>(source.ToArg()));
        }

        /// <summary>
        /// Performs live count the number of elements in the source view that satisfy <paramref name="predicate"/>.
        /// </summary>
        /// <typeparam name="T">The element type of the <paramref name="source"/> sequence.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="predicate">A function to test each element for a condition.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<T, int> LiveCount<T>(
            this View<T> source,
            Expression<Func<T, bool>> predicate)
        {
            // The predicate is part of the cache key.
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.CountWithPredicate, predicate),
                () => new CountViewWithPredicate<T>(source.ToArg(), predicate.ToFunc()));
        }

        #endregion

        #region Min and Max
        
        /// <summary>
        /// Performs a live min value calculation of a sequence of Int32s.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<int, int> LiveMin(this View<int> source)
        {
            // Min and max are given as a combining function. Removal is left to the view
            // implementation because min has no inverse.
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.Min_int,
                () => new MinMaxViewImpl<int>(
                    source.ToArg(),
                    new Function<int, int, int>((a, x) => Math.Min(a, x))));
        }
        
        /// <summary>
        /// Performs a live min value calculation of a sequence of Int32 nullables.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<int?, int?> LiveMin(this View<int?> source)
        {
            // The nullable form takes a non-nullable combining function; how nulls are handled is
            // up to the nullable implementation.
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.MinNullable_int,
                () => new NullableMinMaxViewImpl<int>(
                    source.ToArg(),
                    new Function<int, int, int>((a, x) => Math.Min(a, x))));
        }
        
        /// <summary>
        /// Performs a live min value calculation of a projection of a sequence of Int32s.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, int> LiveMin<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, int>> selector)
        {
            // The selector projects each element before combining.
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.MinTSource_int, selector),
                () => new MinMaxWithSelectorViewImpl<TSource, int>(
                    source.ToArg(),
                    new Function<int, int, int>((a, x) => Math.Min(a, x)),
                    selector.ToFunc()));
        }
        /// <summary>
        /// Performs a live min value calculation of a projection of a sequence of Int32 nullables.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, int?> LiveMin<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, int?>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.MinTSourceNullable_int, selector),
                () => new NullableMinMaxWithSelectorViewImpl<TSource, int>(
                    source.ToArg(),
                    new Function<int, int, int>((a, x) => Math.Min(a, x)),
                    selector.ToFunc()));
        }
        
        /// <summary>
        /// Performs a live max value calculation of a sequence of Int32s.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<int, int> LiveMax(this View<int> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.Max_int,
                () => new MinMaxViewImpl<int>(
                    source.ToArg(),
                    new Function<int, int, int>((a, x) => Math.Max(a, x))));
        }
        
        /// <summary>
        /// Performs a live max value calculation of a sequence of Int32 nullables.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<int?, int?> LiveMax(this View<int?> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.MaxNullable_int,
                () => new NullableMinMaxViewImpl<int>(
                    source.ToArg(),
                    new Function<int, int, int>((a, x) => Math.Max(a, x))));
        }
        
        /// <summary>
        /// Performs a live max value calculation of a projection of a sequence of Int32s.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, int> LiveMax<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, int>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.MaxTSource_int, selector),
                () => new MinMaxWithSelectorViewImpl<TSource, int>(
                    source.ToArg(),
                    new Function<int, int, int>((a, x) => Math.Max(a, x)),
                    selector.ToFunc()));
        }
        /// <summary>
        /// Performs a live max value calculation of a projection of a sequence of Int32 nullables.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, int?> LiveMax<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, int?>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.MaxTSourceNullable_int, selector),
                () => new NullableMinMaxWithSelectorViewImpl<TSource, int>(
                    source.ToArg(),
                    new Function<int, int, int>((a, x) => Math.Max(a, x)),
                    selector.ToFunc()));
        }
        
        /// <summary>
        /// Performs a live min value calculation of a sequence of Decimals.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<decimal, decimal> LiveMin(this View<decimal> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.Min_decimal,
                () => new MinMaxViewImpl<decimal>(
                    source.ToArg(),
                    new Function<decimal, decimal, decimal>((a, x) => Math.Min(a, x))));
        }
        
        /// <summary>
        /// Performs a live min value calculation of a sequence of Decimal nullables.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<decimal?, decimal?> LiveMin(this View<decimal?> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.MinNullable_decimal,
                () => new NullableMinMaxViewImpl<decimal>(
                    source.ToArg(),
                    new Function<decimal, decimal, decimal>((a, x) => Math.Min(a, x))));
        }
        
        /// <summary>
        /// Performs a live min value calculation of a projection of a sequence of Decimals.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, decimal> LiveMin<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, decimal>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.MinTSource_decimal, selector),
                () => new MinMaxWithSelectorViewImpl<TSource, decimal>(
                    source.ToArg(),
                    new Function<decimal, decimal, decimal>((a, x) => Math.Min(a, x)),
                    selector.ToFunc()));
        }
        /// <summary>
        /// Performs a live min value calculation of a projection of a sequence of Decimal nullables.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, decimal?> LiveMin<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, decimal?>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.MinTSourceNullable_decimal, selector),
                () => new NullableMinMaxWithSelectorViewImpl<TSource, decimal>(
                    source.ToArg(),
                    new Function<decimal, decimal, decimal>((a, x) => Math.Min(a, x)),
                    selector.ToFunc()));
        }
        
        /// <summary>
        /// Performs a live max value calculation of a sequence of Decimals.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<decimal, decimal> LiveMax(this View<decimal> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.Max_decimal,
                () => new MinMaxViewImpl<decimal>(
                    source.ToArg(),
                    new Function<decimal, decimal, decimal>((a, x) => Math.Max(a, x))));
        }
        
        /// <summary>
        /// Performs a live max value calculation of a sequence of Decimal nullables.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<decimal?, decimal?> LiveMax(this View<decimal?> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.MaxNullable_decimal,
                () => new NullableMinMaxViewImpl<decimal>(
                    source.ToArg(),
                    new Function<decimal, decimal, decimal>((a, x) => Math.Max(a, x))));
        }
        
        /// <summary>
        /// Performs a live max value calculation of a projection of a sequence of Decimals.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, decimal> LiveMax<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, decimal>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.MaxTSource_decimal, selector),
                () => new MinMaxWithSelectorViewImpl<TSource, decimal>(
                    source.ToArg(),
                    new Function<decimal, decimal, decimal>((a, x) => Math.Max(a, x)),
                    selector.ToFunc()));
        }
        /// <summary>
        /// Performs a live max value calculation of a projection of a sequence of Decimal nullables.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, decimal?> LiveMax<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, decimal?>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.MaxTSourceNullable_decimal, selector),
                () => new NullableMinMaxWithSelectorViewImpl<TSource, decimal>(
                    source.ToArg(),
                    new Function<decimal, decimal, decimal>((a, x) => Math.Max(a, x)),
                    selector.ToFunc()));
        }
        
        /// <summary>
        /// Performs a live min value calculation of a sequence of Int64s.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<long, long> LiveMin(this View<long> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.Min_long,
                () => new MinMaxViewImpl<long>(
                    source.ToArg(),
                    new Function<long, long, long>((a, x) => Math.Min(a, x))));
        }
        
        /// <summary>
        /// Performs a live min value calculation of a sequence of Int64 nullables.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<long?, long?> LiveMin(this View<long?> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.MinNullable_long,
                () => new NullableMinMaxViewImpl<long>(
                    source.ToArg(),
                    new Function<long, long, long>((a, x) => Math.Min(a, x))));
        }
        
        /// <summary>
        /// Performs a live min value calculation of a projection of a sequence of Int64s.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, long> LiveMin<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, long>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.MinTSource_long, selector),
                () => new MinMaxWithSelectorViewImpl<TSource, long>(
                    source.ToArg(),
                    new Function<long, long, long>((a, x) => Math.Min(a, x)),
                    selector.ToFunc()));
        }
        /// <summary>
        /// Performs a live min value calculation of a projection of a sequence of Int64 nullables.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, long?> LiveMin<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, long?>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.MinTSourceNullable_long, selector),
                () => new NullableMinMaxWithSelectorViewImpl<TSource, long>(
                    source.ToArg(),
                    new Function<long, long, long>((a, x) => Math.Min(a, x)),
                    selector.ToFunc()));
        }
        
        /// <summary>
        /// Performs a live max value calculation of a sequence of Int64s.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<long, long> LiveMax(this View<long> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.Max_long,
                () => new MinMaxViewImpl<long>(
                    source.ToArg(),
                    new Function<long, long, long>((a, x) => Math.Max(a, x))));
        }
        
        /// <summary>
        /// Performs a live max value calculation of a sequence of Int64 nullables.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<long?, long?> LiveMax(this View<long?> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.MaxNullable_long,
                () => new NullableMinMaxViewImpl<long>(
                    source.ToArg(),
                    new Function<long, long, long>((a, x) => Math.Max(a, x))));
        }
        
        /// <summary>
        /// Performs a live max value calculation of a projection of a sequence of Int64s.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, long> LiveMax<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, long>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.MaxTSource_long, selector),
                () => new MinMaxWithSelectorViewImpl<TSource, long>(
                    source.ToArg(),
                    new Function<long, long, long>((a, x) => Math.Max(a, x)),
                    selector.ToFunc()));
        }
        /// <summary>
        /// Performs a live max value calculation of a projection of a sequence of Int64 nullables.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, long?> LiveMax<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, long?>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.MaxTSourceNullable_long, selector),
                () => new NullableMinMaxWithSelectorViewImpl<TSource, long>(
                    source.ToArg(),
                    new Function<long, long, long>((a, x) => Math.Max(a, x)),
                    selector.ToFunc()));
        }
        
        /// <summary>
        /// Performs a live min value calculation of a sequence of Doubles.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<double, double> LiveMin(this View<double> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.Min_double,
                () => new MinMaxViewImpl<double>(
                    source.ToArg(),
                    new Function<double, double, double>((a, x) => Math.Min(a, x))));
        }
        
        /// <summary>
        /// Performs a live min value calculation of a sequence of Double nullables.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<double?, double?> LiveMin(this View<double?> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.MinNullable_double,
                () => new NullableMinMaxViewImpl<double>(
                    source.ToArg(),
                    new Function<double, double, double>((a, x) => Math.Min(a, x))));
        }
        
        /// <summary>
        /// Performs a live min value calculation of a projection of a sequence of Doubles.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, double> LiveMin<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, double>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.MinTSource_double, selector),
                () => new MinMaxWithSelectorViewImpl<TSource, double>(
                    source.ToArg(),
                    new Function<double, double, double>((a, x) => Math.Min(a, x)),
                    selector.ToFunc()));
        }
        /// <summary>
        /// Performs a live min value calculation of a projection of a sequence of Double nullables.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, double?> LiveMin<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, double?>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.MinTSourceNullable_double, selector),
                () => new NullableMinMaxWithSelectorViewImpl<TSource, double>(
                    source.ToArg(),
                    new Function<double, double, double>((a, x) => Math.Min(a, x)),
                    selector.ToFunc()));
        }
        
        /// <summary>
        /// Performs a live max value calculation of a sequence of Doubles.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<double, double> LiveMax(this View<double> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.Max_double,
                () => new MinMaxViewImpl<double>(
                    source.ToArg(),
                    new Function<double, double, double>((a, x) => Math.Max(a, x))));
        }
        
        /// <summary>
        /// Performs a live max value calculation of a sequence of Double nullables.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<double?, double?> LiveMax(this View<double?> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.MaxNullable_double,
                () => new NullableMinMaxViewImpl<double>(
                    source.ToArg(),
                    new Function<double, double, double>((a, x) => Math.Max(a, x))));
        }
        
        /// <summary>
        /// Performs a live max value calculation of a projection of a sequence of Doubles.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, double> LiveMax<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, double>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.MaxTSource_double, selector),
                () => new MinMaxWithSelectorViewImpl<TSource, double>(
                    source.ToArg(),
                    new Function<double, double, double>((a, x) => Math.Max(a, x)),
                    selector.ToFunc()));
        }
        /// <summary>
        /// Performs a live max value calculation of a projection of a sequence of Double nullables.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, double?> LiveMax<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, double?>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.MaxTSourceNullable_double, selector),
                () => new NullableMinMaxWithSelectorViewImpl<TSource, double>(
                    source.ToArg(),
                    new Function<double, double, double>((a, x) => Math.Max(a, x)),
                    selector.ToFunc()));
        }
        
        /// <summary>
        /// Performs a live min value calculation of a sequence of Singles.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<float, float> LiveMin(this View<float> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.Min_float,
                () => new MinMaxViewImpl<float>(
                    source.ToArg(),
                    new Function<float, float, float>((a, x) => Math.Min(a, x))));
        }
        
        /// <summary>
        /// Performs a live min value calculation of a sequence of Single nullables.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<float?, float?> LiveMin(this View<float?> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.MinNullable_float,
                () => new NullableMinMaxViewImpl<float>(
                    source.ToArg(),
                    new Function<float, float, float>((a, x) => Math.Min(a, x))));
        }
        
        /// <summary>
        /// Performs a live min value calculation of a projection of a sequence of Singles.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, float> LiveMin<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, float>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.MinTSource_float, selector),
                () => new MinMaxWithSelectorViewImpl<TSource, float>(
                    source.ToArg(),
                    new Function<float, float, float>((a, x) => Math.Min(a, x)),
                    selector.ToFunc()));
        }
        /// <summary>
        /// Performs a live min value calculation of a projection of a sequence of Single nullables.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, float?> LiveMin<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, float?>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.MinTSourceNullable_float, selector),
                () => new NullableMinMaxWithSelectorViewImpl<TSource, float>(
                    source.ToArg(),
                    new Function<float, float, float>((a, x) => Math.Min(a, x)),
                    selector.ToFunc()));
        }
        
        /// <summary>
        /// Performs a live max value calculation of a sequence of Singles.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<float, float> LiveMax(this View<float> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.Max_float,
                () => new MinMaxViewImpl<float>(
                    source.ToArg(),
                    new Function<float, float, float>((a, x) => Math.Max(a, x))));
        }
        
        /// <summary>
        /// Performs a live max value calculation of a sequence of Single nullables.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<float?, float?> LiveMax(this View<float?> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.MaxNullable_float,
                () => new NullableMinMaxViewImpl<float>(
                    source.ToArg(),
                    new Function<float, float, float>((a, x) => Math.Max(a, x))));
        }
        
        /// <summary>
        /// Performs a live max value calculation of a projection of a sequence of Singles.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, float> LiveMax<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, float>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.MaxTSource_float, selector),
                () => new MinMaxWithSelectorViewImpl<TSource, float>(
                    source.ToArg(),
                    new Function<float, float, float>((a, x) => Math.Max(a, x)),
                    selector.ToFunc()));
        }
        /// <summary>
        /// Performs a live max value calculation of a projection of a sequence of Single nullables.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, float?> LiveMax<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, float?>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.MaxTSourceNullable_float, selector),
                () => new NullableMinMaxWithSelectorViewImpl<TSource, float>(
                    source.ToArg(),
                    new Function<float, float, float>((a, x) => Math.Max(a, x)),
                    selector.ToFunc()));
        }

        /// <summary>
        /// Performs a live min value calculation of a sequence of <see cref="IComparable"/>s.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <typeparam name="TResult">The comparable type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, TResult> LiveMin<TSource, TResult>(
            this View<TSource> source,
            Expression<Func<TSource, TResult>> selector)
        {
            // The last argument picks the direction: true gives the minimum, false the maximum.
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.MinTSourceTResultComparable, selector),
                () => new ComparableMinMaxWithSelectorViewImpl<TSource, TResult>(
                        source.ToArg(),
                        selector.ToFunc(),
                        true));
        }

        /// <summary>
        /// Performs a live min value calculation of a sequence of <see cref="IComparable"/>s.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, TSource> LiveMin<TSource>(
            this View<TSource> source)
        {
            // With no selector, the elements themselves are compared, using the identity function.
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.MinTSourceComparable,
                () => new ComparableMinMaxWithSelectorViewImpl<TSource, TSource>(
                        source.ToArg(),
                        IdentityFunction<TSource>.Function,
                        true));
        }

        /// <summary>
        /// Performs a live max value calculation of a sequence of <see cref="IComparable"/>s.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <typeparam name="TResult">The comparable type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, TResult> LiveMax<TSource, TResult>(
            this View<TSource> source,
            Expression<Func<TSource, TResult>> selector)
        {
            // false selects the maximum.
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.MaxTSourceTResultComparable, selector),
                () => new ComparableMinMaxWithSelectorViewImpl<TSource, TResult>(
                        source.ToArg(),
                        selector.ToFunc(),
                        false));
        }

        /// <summary>
        /// Performs a live max value calculation of a sequence of <see cref="IComparable"/>s.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, TSource> LiveMax<TSource>(
            this View<TSource> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.MaxTSourceComparable,
                () => new ComparableMinMaxWithSelectorViewImpl<TSource, TSource>(
                        source.ToArg(),
                        IdentityFunction<TSource>.Function,
                        false));
        }
        #endregion
        
        #region Sum

        /// <summary>
        /// Performs a live sum of a sequence of Int32s.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<int, int> LiveSum(this View<int> source)
        {
            // Sums keep a running total: add on insert, subtract on delete. Both are unchecked, so
            // int overflow wraps.
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.Sum_int,
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(int), "a");
                        ParameterExpression x = Expression.Parameter(typeof(int), "x");
                        var addFunc = new Function<int, int, int>(
                                Expression.Lambda<Func<int, int, int>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(int), "a");
                        ParameterExpression y = Expression.Parameter(typeof(int), "x");
                        var removeFunc = new Function<int, int, int>(
                            Expression.Lambda<Func<int, int, int>>(Expression.Subtract(c, y), c, y));

                        return new SumViewImpl<int>(sourceArg, addFunc, removeFunc);
                    });
        }
        
        /// <summary>
        /// Performs a live sum of a sequence of Int32 nullables.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<int?, int?> LiveSum(this View<int?> source)
        {
            // Lifted nullable arithmetic gives null when either operand is null; how null elements
            // are treated is up to the nullable sum view.
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.SumNullable_int,
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(int?), "a");
                        ParameterExpression x = Expression.Parameter(typeof(int?), "x");
                        var addFunc = new Function<int?, int?, int?>(
                                Expression.Lambda<Func<int?, int?, int?>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(int?), "a");
                        ParameterExpression y = Expression.Parameter(typeof(int?), "x");
                        var removeFunc = new Function<int?, int?, int?>(
                            Expression.Lambda<Func<int?, int?, int?>>(Expression.Subtract(c, y), c, y));

                        return new NullableSumViewImpl<int>(sourceArg, addFunc, removeFunc);
                    });
        }
        
        /// <summary>
        /// Performs a live sum of a projection of a sequence of Int32s.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, int> LiveSum<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, int>> selector)
        {
            // The selector projects each element to the value being summed.
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.SumTSource_int, selector),
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(int), "a");
                        ParameterExpression x = Expression.Parameter(typeof(int), "x");
                        var addFunc = new Function<int, int, int>(
                                Expression.Lambda<Func<int, int, int>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(int), "a");
                        ParameterExpression y = Expression.Parameter(typeof(int), "x");
                        var removeFunc = new Function<int, int, int>(
                            Expression.Lambda<Func<int, int, int>>(Expression.Subtract(c, y), c, y));

                        return new SumWithSelectorViewImpl<TSource, int>(sourceArg, addFunc, removeFunc, selector.ToFunc());
                    });
        }
        /// <summary>
        /// Performs a live sum of a projection of a sequence of Int32 nullables.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, int?> LiveSum<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, int?>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.SumTSourceNullable_int, selector),
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(int?), "a");
                        ParameterExpression x = Expression.Parameter(typeof(int?), "x");
                        var addFunc = new Function<int?, int?, int?>(
                                Expression.Lambda<Func<int?, int?, int?>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(int?), "a");
                        ParameterExpression y = Expression.Parameter(typeof(int?), "x");
                        var removeFunc = new Function<int?, int?, int?>(
                            Expression.Lambda<Func<int?, int?, int?>>(Expression.Subtract(c, y), c, y));

                        return new NullableSumWithSelectorViewImpl<TSource, int>(sourceArg, addFunc, removeFunc, selector.ToFunc());
                    });
        }
        
        /// <summary>
        /// Performs a live sum of a sequence of Decimals.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<decimal, decimal> LiveSum(this View<decimal> source)
        {
            // Decimal Add and Subtract throw OverflowException past the decimal range instead of
            // wrapping.
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.Sum_decimal,
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(decimal), "a");
                        ParameterExpression x = Expression.Parameter(typeof(decimal), "x");
                        var addFunc = new Function<decimal, decimal, decimal>(
                                Expression.Lambda<Func<decimal, decimal, decimal>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(decimal), "a");
                        ParameterExpression y = Expression.Parameter(typeof(decimal), "x");
                        var removeFunc = new Function<decimal, decimal, decimal>(
                            Expression.Lambda<Func<decimal, decimal, decimal>>(Expression.Subtract(c, y), c, y));

                        return new SumViewImpl<decimal>(sourceArg, addFunc, removeFunc);
                    });
        }
        
        /// <summary>
        /// Performs a live sum of a sequence of Decimal nullables.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<decimal?, decimal?> LiveSum(this View<decimal?> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.SumNullable_decimal,
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(decimal?), "a");
                        ParameterExpression x = Expression.Parameter(typeof(decimal?), "x");
                        var addFunc = new Function<decimal?, decimal?, decimal?>(
                                Expression.Lambda<Func<decimal?, decimal?, decimal?>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(decimal?), "a");
                        ParameterExpression y = Expression.Parameter(typeof(decimal?), "x");
                        var removeFunc = new Function<decimal?, decimal?, decimal?>(
                            Expression.Lambda<Func<decimal?, decimal?, decimal?>>(Expression.Subtract(c, y), c, y));

                        return new NullableSumViewImpl<decimal>(sourceArg, addFunc, removeFunc);
                    });
        }
        
        /// <summary>
        /// Performs a live sum of a projection of a sequence of Decimals.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, decimal> LiveSum<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, decimal>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.SumTSource_decimal, selector),
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(decimal), "a");
                        ParameterExpression x = Expression.Parameter(typeof(decimal), "x");
                        var addFunc = new Function<decimal, decimal, decimal>(
                                Expression.Lambda<Func<decimal, decimal, decimal>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(decimal), "a");
                        ParameterExpression y = Expression.Parameter(typeof(decimal), "x");
                        var removeFunc = new Function<decimal, decimal, decimal>(
                            Expression.Lambda<Func<decimal, decimal, decimal>>(Expression.Subtract(c, y), c, y));

                        return new SumWithSelectorViewImpl<TSource, decimal>(sourceArg, addFunc, removeFunc, selector.ToFunc());
                    });
        }
        /// <summary>
        /// Performs a live sum of a projection of a sequence of Decimal nullables.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, decimal?> LiveSum<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, decimal?>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.SumTSourceNullable_decimal, selector),
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(decimal?), "a");
                        ParameterExpression x = Expression.Parameter(typeof(decimal?), "x");
                        var addFunc = new Function<decimal?, decimal?, decimal?>(
                                Expression.Lambda<Func<decimal?, decimal?, decimal?>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(decimal?), "a");
                        ParameterExpression y = Expression.Parameter(typeof(decimal?), "x");
                        var removeFunc = new Function<decimal?, decimal?, decimal?>(
                            Expression.Lambda<Func<decimal?, decimal?, decimal?>>(Expression.Subtract(c, y), c, y));

                        return new NullableSumWithSelectorViewImpl<TSource, decimal>(sourceArg, addFunc, removeFunc, selector.ToFunc());
                    });
        }
        
        /// <summary>
        /// Performs a live sum of a sequence of Int64s.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<long, long> LiveSum(this View<long> source)
        {
            // Long sums are unchecked and wrap on overflow.
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.Sum_long,
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(long), "a");
                        ParameterExpression x = Expression.Parameter(typeof(long), "x");
                        var addFunc = new Function<long, long, long>(
                                Expression.Lambda<Func<long, long, long>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(long), "a");
                        ParameterExpression y = Expression.Parameter(typeof(long), "x");
                        var removeFunc = new Function<long, long, long>(
                            Expression.Lambda<Func<long, long, long>>(Expression.Subtract(c, y), c, y));

                        return new SumViewImpl<long>(sourceArg, addFunc, removeFunc);
                    });
        }
        
        /// <summary>
        /// Performs a live sum of a sequence of Int64 nullables.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<long?, long?> LiveSum(this View<long?> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.SumNullable_long,
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(long?), "a");
                        ParameterExpression x = Expression.Parameter(typeof(long?), "x");
                        var addFunc = new Function<long?, long?, long?>(
                                Expression.Lambda<Func<long?, long?, long?>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(long?), "a");
                        ParameterExpression y = Expression.Parameter(typeof(long?), "x");
                        var removeFunc = new Function<long?, long?, long?>(
                            Expression.Lambda<Func<long?, long?, long?>>(Expression.Subtract(c, y), c, y));

                        return new NullableSumViewImpl<long>(sourceArg, addFunc, removeFunc);
                    });
        }
        
        /// <summary>
        /// Performs a live sum of a projection of a sequence of Int64s.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, long> LiveSum<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, long>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.SumTSource_long, selector),
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(long), "a");
                        ParameterExpression x = Expression.Parameter(typeof(long), "x");
                        var addFunc = new Function<long, long, long>(
                                Expression.Lambda<Func<long, long, long>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(long), "a");
                        ParameterExpression y = Expression.Parameter(typeof(long), "x");
                        var removeFunc = new Function<long, long, long>(
                            Expression.Lambda<Func<long, long, long>>(Expression.Subtract(c, y), c, y));

                        return new SumWithSelectorViewImpl<TSource, long>(sourceArg, addFunc, removeFunc, selector.ToFunc());
                    });
        }
        /// <summary>
        /// Performs a live sum of a projection of a sequence of Int64 nullables.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, long?> LiveSum<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, long?>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.SumTSourceNullable_long, selector),
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(long?), "a");
                        ParameterExpression x = Expression.Parameter(typeof(long?), "x");
                        var addFunc = new Function<long?, long?, long?>(
                                Expression.Lambda<Func<long?, long?, long?>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(long?), "a");
                        ParameterExpression y = Expression.Parameter(typeof(long?), "x");
                        var removeFunc = new Function<long?, long?, long?>(
                            Expression.Lambda<Func<long?, long?, long?>>(Expression.Subtract(c, y), c, y));

                        return new NullableSumWithSelectorViewImpl<TSource, long>(sourceArg, addFunc, removeFunc, selector.ToFunc());
                    });
        }
        
        /// <summary>
        /// Performs a live sum of a sequence of Doubles.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<double, double> LiveSum(this View<double> source)
        {
            // Double sums build up rounding error over many add and subtract steps, so the running
            // value may differ slightly from a fresh sum.
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.Sum_double,
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(double), "a");
                        ParameterExpression x = Expression.Parameter(typeof(double), "x");
                        var addFunc = new Function<double, double, double>(
                                Expression.Lambda<Func<double, double, double>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(double), "a");
                        ParameterExpression y = Expression.Parameter(typeof(double), "x");
                        var removeFunc = new Function<double, double, double>(
                            Expression.Lambda<Func<double, double, double>>(Expression.Subtract(c, y), c, y));

                        return new SumViewImpl<double>(sourceArg, addFunc, removeFunc);
                    });
        }
        
        /// <summary>
        /// Performs a live sum of a sequence of Double nullables.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<double?, double?> LiveSum(this View<double?> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.SumNullable_double,
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(double?), "a");
                        ParameterExpression x = Expression.Parameter(typeof(double?), "x");
                        var addFunc = new Function<double?, double?, double?>(
                                Expression.Lambda<Func<double?, double?, double?>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(double?), "a");
                        ParameterExpression y = Expression.Parameter(typeof(double?), "x");
                        var removeFunc = new Function<double?, double?, double?>(
                            Expression.Lambda<Func<double?, double?, double?>>(Expression.Subtract(c, y), c, y));

                        return new NullableSumViewImpl<double>(sourceArg, addFunc, removeFunc);
                    });
        }
        
        /// <summary>
        /// Performs a live sum of a projection of a sequence of Doubles.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, double> LiveSum<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, double>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.SumTSource_double, selector),
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(double), "a");
                        ParameterExpression x = Expression.Parameter(typeof(double), "x");
                        var addFunc = new Function<double, double, double>(
                                Expression.Lambda<Func<double, double, double>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(double), "a");
                        ParameterExpression y = Expression.Parameter(typeof(double), "x");
                        var removeFunc = new Function<double, double, double>(
                            Expression.Lambda<Func<double, double, double>>(Expression.Subtract(c, y), c, y));

                        return new SumWithSelectorViewImpl<TSource, double>(sourceArg, addFunc, removeFunc, selector.ToFunc());
                    });
        }
        /// <summary>
        /// Performs a live sum of a projection of a sequence of Double nullables.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, double?> LiveSum<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, double?>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.SumTSourceNullable_double, selector),
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(double?), "a");
                        ParameterExpression x = Expression.Parameter(typeof(double?), "x");
                        var addFunc = new Function<double?, double?, double?>(
                                Expression.Lambda<Func<double?, double?, double?>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(double?), "a");
                        ParameterExpression y = Expression.Parameter(typeof(double?), "x");
                        var removeFunc = new Function<double?, double?, double?>(
                            Expression.Lambda<Func<double?, double?, double?>>(Expression.Subtract(c, y), c, y));

                        return new NullableSumWithSelectorViewImpl<TSource, double>(sourceArg, addFunc, removeFunc, selector.ToFunc());
                    });
        }
        
        /// <summary>
        /// Performs a live sum of a sequence of Singles.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<float, float> LiveSum(this View<float> source)
        {
            // Float sums lose precision faster than double under repeated add and subtract.
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.Sum_float,
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(float), "a");
                        ParameterExpression x = Expression.Parameter(typeof(float), "x");
                        var addFunc = new Function<float, float, float>(
                                Expression.Lambda<Func<float, float, float>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(float), "a");
                        ParameterExpression y = Expression.Parameter(typeof(float), "x");
                        var removeFunc = new Function<float, float, float>(
                            Expression.Lambda<Func<float, float, float>>(Expression.Subtract(c, y), c, y));

                        return new SumViewImpl<float>(sourceArg, addFunc, removeFunc);
                    });
        }
        
        /// <summary>
        /// Performs a live sum of a sequence of Single nullables.
        /// </summary>
        /// <param name="source">View to aggregate.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<float?, float?> LiveSum(this View<float?> source)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                AggregationKind.SumNullable_float,
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(float?), "a");
                        ParameterExpression x = Expression.Parameter(typeof(float?), "x");
                        var addFunc = new Function<float?, float?, float?>(
                                Expression.Lambda<Func<float?, float?, float?>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(float?), "a");
                        ParameterExpression y = Expression.Parameter(typeof(float?), "x");
                        var removeFunc = new Function<float?, float?, float?>(
                            Expression.Lambda<Func<float?, float?, float?>>(Expression.Subtract(c, y), c, y));

                        return new NullableSumViewImpl<float>(sourceArg, addFunc, removeFunc);
                    });
        }
        
        /// <summary>
        /// Performs a live sum of a projection of a sequence of Singles.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, float> LiveSum<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, float>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.SumTSource_float, selector),
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(float), "a");
                        ParameterExpression x = Expression.Parameter(typeof(float), "x");
                        var addFunc = new Function<float, float, float>(
                                Expression.Lambda<Func<float, float, float>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(float), "a");
                        ParameterExpression y = Expression.Parameter(typeof(float), "x");
                        var removeFunc = new Function<float, float, float>(
                            Expression.Lambda<Func<float, float, float>>(Expression.Subtract(c, y), c, y));

                        return new SumWithSelectorViewImpl<TSource, float>(sourceArg, addFunc, removeFunc, selector.ToFunc());
                    });
        }
        /// <summary>
        /// Performs a live sum of a projection of a sequence of Single nullables.
        /// </summary>
        /// <typeparam name="TSource">The element type.</typeparam>
        /// <param name="source">View to aggregate.</param>
        /// <param name="selector">The value selector.</param>
        /// <returns>The aggregation view.</returns>
        public static AggregationView<TSource, float?> LiveSum<TSource>(
            this View<TSource> source,
            Expression<Func<TSource, float?>> selector)
        {
            return AggregationKey.FindInSourceOrCreate(
                source,
                new AggregationKey(AggregationKind.SumTSourceNullable_float, selector),
                () =>
                    {
                        var sourceArg = source.ToArg();
                        ParameterExpression a = Expression.Parameter(typeof(float?), "a");
                        ParameterExpression x = Expression.Parameter(typeof(float?), "x");
                        var addFunc = new Function<float?, float?, float?>(
                                Expression.Lambda<Func<float?, float?, float?>>(Expression.Add(a, x), a, x));
                        ParameterExpression c = Expression.Parameter(typeof(float?), "a");
                        ParameterExpression y = Expression.Parameter(typeof(float?), "x");
                        var removeFunc = new Function<float?, float?, float?>(
                            Expression.Lambda<Func<float?, float?, float?>>(Expression.Subtract(c, y), c, y));

                        return new NullableSumWithSelectorViewImpl<TSource, float>(sourceArg, addFunc, removeFunc, selector.ToFunc());
                    });
        }
        #endregion
        
        /// <summary>
        /// Returns the set implementation: for a View its root, for an implementation itself,
        /// otherwise a new unordered wrapper of the source.
        /// </summary>
        internal static ViewImpl<T> AsSetView<T>(this IObservableSource<T> source)
        {
            { var v = source as View<T>; if (v != null) return v.RootOp; }
            { var v = source as ViewImpl<T>; if (v != null) return v; }
            // A new wrapper is built on every call for plain sources, so repeated calls do not
            // share one.
            return new BaseDataSetView<T>(source, false);
        }

        /// <summary>
        /// Converts the observable source to a live view that represents it.
        /// </summary>
        /// <typeparam name="T">The type of elements in the source.</typeparam>
        /// <param name="source">The observable source.</param>
        /// <returns>A view that represents the source.</returns>
        public static View<T> AsLive<T>(this IObservableSource<T> source)
        {
            // Uses the default order, which does not keep the source order.
            return AsLive(source, DefaultViewOrder);
        }

        /// <summary>
        /// Converts the observable source to a live view that represents it.
        /// </summary>
        /// <typeparam name="T">The type of elements in the source.</typeparam>
        /// <param name="source">The observable source.</param>
        /// <param name="order">The order of elements.</param>
        /// <returns>A view that represents the source.</returns>
        public static View<T> AsLive<T>(this IObservableSource<T> source, ViewOrder order)
        {
            // A source that is already a View is returned unchanged, and the requested order is
            // then ignored.
            Argument.NotNull(source, "source");
            { var v = source as View<T>; if (v != null) return v; }
            // NotPreserved uses the cheaper set view. Any other order needs the list view, which
            // tracks positions.
            return order == ViewOrder.NotPreserved
                       ? new BaseDataSetView<T>(source, false).Wrapper
                       : new BaseDataListView<T>(source, order, false).Wrapper;
        }

        /// <summary>
        /// Creates a new <see cref="View{T}"/> that is a clone of this view except that rows of the cloned view can be edited (the source of new values comes from underlying sequence).
        /// For example, editing target view changes the underlying source sequence too.
        /// </summary>
        /// <typeparam name="T">The type of elements in the view.</typeparam>
        /// <param name="view">The source view.</param>
        /// <returns>A new view that is the clone of this view except that rows of the cloned view can be edited.</returns>
        public static View<T> AsUpdatable<T>(this View<T> view)
        {
            Argument.NotNull(view, "view");
            // A view that is already an update target is returned as is, not cloned.
            if (view.IsUpdateTarget)
            {
                return view;
            }
            // Grouping views cannot pass edits back to their source, so asking for one is an
            // error.
            if (view.RootOp is IGroupImpl)
            {
                throw new InvalidOperationException(EMLiveViews.Group_CantBeUpdateTarget);
            }
            // true asks the clone to write edits through to the underlying source.
            return view.RootOp.Clone(true).Wrapper;
        }

        /// <summary>
        /// Creates a new <see cref="View{T}"/> that is a clone of this view except that rows of the cloned view can't be edited (the source of new values is this view).
        /// For example, editing target view doesn't change the underlying source sequence.
        /// </summary>
        /// <typeparam name="T">The type of elements in the view.</typeparam>
        /// <param name="view">The source view.</param>
        /// <returns>A new view that is the clone of this view except that rows of the cloned view can't be edited.</returns>
        public static View<T> AsNonUpdatable<T>(this View<T> view)
        {
            Argument.NotNull(view, "view");
            // Only update targets are cloned; a view that is already read-only is returned as the
            // same instance.
            if (view.IsUpdateTarget)
            {
                view = view.RootOp.Clone(false).Wrapper;
            }
            return view;
        }

        /// <summary>
        /// Builds a throwaway transformation only to ask whether the function's result keeps a
        /// reference to its argument.
        /// </summary>
        internal static bool DoesFuncPreserveRefToArg<TSource, TResult>(this Function<TSource, TResult> func, IViewResultInfo sourceInfo)
        {
            return new UnaryTransformation<TSource, TResult>(func, sourceInfo, false).IsResultPreservesArgRef;
        }

        /// <summary>
        /// Converts the source collection to a live view that represents it..
        /// </summary>
        /// <typeparam name="T">The item type.</typeparam>
        /// <param name="source">The source collection.</param>
        /// <returns><see cref="View{T}"/> that represents the source collection.</returns>
        public static View<T> AsLive<T>(this INotifyCollectionChanged source)
        {
            return AsLive<T>(source, DefaultViewOrder);
        }

        /// <summary>
        /// Converts the source collection to a live view that represents it..
        /// </summary>
        /// <typeparam name="T">The item type.</typeparam>
        /// <param name="source">The source collection.</param>
        /// <param name="order">The order of items in the resulting view.</param>
        /// <returns>Tracking view that represents the source collection.</returns>
        public static View<T> AsLive<T>(this INotifyCollectionChanged source, ViewOrder order)
        {
            IObservableSource<T> src;
            // Sources that are also lists, generic or not, get the adapter that can use list
            // positions; others get the general adapter.
            var list = source as System.Collections.IList;
            var genericList = source as IList<T>;
            if (list != null || genericList != null)
            {
                src = new NotifyCollectionChangedToObservableAdapter<T>(source, null);
            }
            else
            {
                src = new ObservableAdapter<T>(source, null);
            }
            // The adapter is new and so never a View, so the overload below always builds a new
            // view.
            return AsLive<T>(src, order);
        }
        
        /// <summary>
        /// Converts the source collection to a live view that represents it..
        /// </summary>
        /// <typeparam name="T">The item type.</typeparam>
        /// <param name="source">The source collection.</param>
        /// <returns>Tracking view that represents the source collection.</returns>
        public static View<T> AsLive<T>(this System.Collections.ObjectModel.ObservableCollection<T> source)
        {
            // Order is given explicitly as NotPreserved, the same as the default.
            return AsLive<T>(source, ViewOrder.NotPreserved);
        }

        /// <summary>
        /// Converts the source collection to a live view that represents it..
        /// </summary>
        /// <typeparam name="T">The item type.</typeparam>
        /// <param name="source">The source collection.</param>
        /// <param name="order">The order of items in the resulting view.</param>
        /// <returns>Tracking view that represents the source collection.</returns>
        public static View<T> AsLive<T>(this System.Collections.ObjectModel.ObservableCollection<T> source, ViewOrder order)
        {
            // The cast is needed: without it, overload resolution picks this same, more specific
            // method and recurses without end.
            return AsLive<T>((INotifyCollectionChanged)source, order);
        }

        /// <summary>
        /// Converts the source collection to a live view that represents it..
        /// </summary>
        /// <typeparam name="T">The item type.</typeparam>
        /// <param name="source">The source collection.</param>
        /// <returns>Tracking view that represents the source collection.</returns>
        public static View<T> AsLive<T>(this System.Collections.ObjectModel.ReadOnlyObservableCollection<T> source)
        {
            // The cast sends the call to the INotifyCollectionChanged overload instead of back to
            // this one.
            return AsLive<T>((INotifyCollectionChanged)source);
        }

        /// <summary>
        /// Converts the source collection to a live view that represents it..
        /// </summary>
        /// <typeparam name="T">The item type.</typeparam>
        /// <param name="source">The source collection.</param>
        /// <param name="order">The order of items in the resulting view.</param>
        /// <returns>Tracking view that represents the source collection.</returns>
        public static View<T> AsLive<T>(this System.Collections.ObjectModel.ReadOnlyObservableCollection<T> source, ViewOrder order)
        {
            // The cast avoids self-recursion here too, and the order is passed through unchanged.
            return AsLive<T>((INotifyCollectionChanged)source, order);
        }
    }
}
