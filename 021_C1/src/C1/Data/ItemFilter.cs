/*
 * Builds item filters that pair a LINQ expression with a delegate. It also combines several
 * filters into one predicate expression by substituting a shared parameter into each filter's body
 * and joining the bodies with AndAlso.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;

namespace C1.Data
{
    internal static class ItemFilter
    {
        public static IItemFilter<T> Create<T>(Expression<Func<T, bool>> expression, Func<T, bool> passesFilter)
        {
            // PassesFilter runs the delegate while Expression is what gets combined, so callers
            // passing both must keep them equivalent.
            return new ItemFilterImpl<T> { _expression = expression, _passesFilter = passesFilter };
        }

        public static IItemFilter<T> Create<T>(Function<T, bool> predicate)
        {
            return Create(predicate.Expression, predicate.AsDelegate());
        }

        public static IItemFilter<T> Create<T>(Expression<Func<T, bool>> expression)
        {
            return Create(new Function<T, bool>(expression));
        }

        /// <summary>
        /// Returns a factory; each call builds the expression and the delegate for the given
        /// parameter and pairs them in a new filter.
        /// </summary>
        public static Func<TParam, IItemFilter<T>> CreateFactory<TParam, T>(Func<TParam, Expression<Func<T, bool>>> expression, Func<TParam, Func<T, bool>> passesFilter)
        {
            return param => Create(expression(param), passesFilter(param));
        }

        /// <summary>
        /// Replaces each filter's lambda parameter with item and joins the bodies with AndAlso in
        /// input order. For example, x =&gt; x.A &gt; 1 and x =&gt; x.B become item.A &gt; 1
        /// AndAlso item.B. Returns null when filters is empty.
        /// </summary>
        public static Expression ToPredicateExpression<T>(Expression item, IEnumerable<IItemFilter<T>> filters)
        {
            Expression body = null;
            foreach (var filter in filters)
            {
                var filterBody = ((LambdaExpression)filter.Expression).Body.Replace(((LambdaExpression)filter.Expression).Parameters[0], item);
                if (body == null)
                {
                    body = filterBody;
                }
                else
                {
                    body = Expression.AndAlso(body, filterBody);
                }
            }
            return body;
        }

        public static Expression<Func<T, bool>> ToPredicateExpression<T>(IEnumerable<IItemFilter<T>> filters)
        {
            // Creates a fresh parameter named x and wraps the combined body in a lambda over it.
            var param = Expression.Parameter(typeof(T), "x");
            return Expression.Lambda<Func<T, bool>>(ToPredicateExpression(param, filters), param);
        }

        private class ItemFilterImpl<T> : IItemFilter<T>
        {
            internal Expression<Func<T, bool>> _expression;
            internal Func<T, bool> _passesFilter;

            public Expression<Func<T, bool>> Expression { get { return _expression; } }
            public bool PassesFilter(T item) { return _passesFilter(item); }
        }
    }
}
