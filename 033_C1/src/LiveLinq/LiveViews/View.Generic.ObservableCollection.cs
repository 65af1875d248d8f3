/*
 * Adds overloads of the View<T> query operators that take ObservableCollection arguments, converts
 * each collection to a live source with AsLive, and forwards the call to the matching
 * IObservableSource overload in the other part of the class. For SelectMany, AsLive is not applied
 * to a value. Instead, AddAsLive rewrites the selector expression so that the conversion happens
 * inside the lambda, once for each outer item.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews.SelectMany;

namespace C1.LiveLinq.LiveViews
{
    partial class View<T>
    {
        public View<TResult> Join<TInner, TKey, TResult>(
            ObservableCollection<TInner> inner,
            Expression<Func<T, TKey>> outerKeySelector,
            Expression<Func<TInner, TKey>> innerKeySelector,
            Expression<Func<T, TInner, TResult>> resultSelector)
        {
            // Only inner is checked here because it is dereferenced at once; the key and result
            // selectors are checked by the overload called next.
            Argument.NotNull(inner, "inner");

            // The cast sends the call to the Join overload that takes IObservableSource<TInner>.
            return this.Join((IObservableSource<TInner>)inner.AsLive(), outerKeySelector, innerKeySelector, resultSelector);
        }

        public View<TResult> GroupJoin<TInner, TKey, TResult>(
            ObservableCollection<TInner> inner,
            Expression<Func<T, TKey>> outerKeySelector,
            Expression<Func<TInner, TKey>> innerKeySelector,
            Expression<Func<T, GroupView<TKey, TInner>, TResult>> resultSelector)
        {
            Argument.NotNull(inner, "inner");
            return this.GroupJoin((IObservableSource<TInner>)inner.AsLive(), outerKeySelector, innerKeySelector, resultSelector);
        }

        /// <summary>
        /// Wraps the selector body in a call to LiveViewExtensions.AsLive and casts the result to
        /// IObservableSource&lt;TCollection&gt;. It reuses the original parameter, so c =&gt;
        /// c.Orders becomes c =&gt; (IObservableSource&lt;TCollection&gt;)c.Orders.AsLive().
        /// Because the result is still a lambda, the target SelectMany can tell whether the body
        /// depends on the parameter.
        /// </summary>
        private static Expression<Func<T, IObservableSource<TCollection>>> AddAsLive<TCollection>(Expression<Func<T, ObservableCollection<TCollection>>> func)
        {
            // Convert to IObservableSource<T>

            var withAsLive = Expression.Call(typeof(LiveViewExtensions), "AsLive", new[] { typeof(TCollection) }, func.Body);
            var converted = Expression.Convert(withAsLive, typeof(IObservableSource<TCollection>));

            return Lambda.Function<T, IObservableSource<TCollection>>(converted, func.Parameters[0]);
        }

        public View<TResult> SelectMany<TCollection, TResult>(
            Expression<Func<T, ObservableCollection<TCollection>>> collectionSelector,
            Expression<Func<T, TCollection, TResult>> resultSelector)
        {
            Argument.NotNull(collectionSelector, "collectionSelector");

            // resultSelector is not checked here; the called overload checks it before use.
            var collectionSetSelector = AddAsLive(collectionSelector);
            return SelectMany(collectionSetSelector, resultSelector);
        }

        public View<TResult> SelectMany<TResult>(Expression<Func<T, ObservableCollection<TResult>>> selector)
        {
            Argument.NotNull(selector, "selector");

            var selectorSelector = AddAsLive(selector);
            return SelectMany(selectorSelector);
        }

        public View<T> Concat(ObservableCollection<T> second)
        {
            Argument.NotNull(second, "second");

            // The live wrapper is passed on to Concat(IObservableSource<T>), which chooses a list
            // or set result from the order of both sides.
            var live = second.AsLive();
            return Concat(live);
        }

        public View<T> Union(ObservableCollection<T> second)
        {
            Argument.NotNull(second, "second");

            // The called Union overload always builds a set view, whatever the order of either
            // side.
            var live = second.AsLive();
            return Union(live);
        }
    }
}
