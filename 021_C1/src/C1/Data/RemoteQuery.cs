/*
 * Extension helpers over remote queries: running them with or without a caller-supplied callback,
 * applying a sequence of order keys, and paging. They also rewrite order keys on non-comparable
 * types so that sorting uses the type's display property instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;

namespace C1.Data
{
    internal static class RemoteQuery
    {
        internal static void Execute<T>(this IRemoteQuery<T> query, QueryCallback<T> callback)
        {
            // The cancel action is discarded, so the caller has no way to cancel this run.
            Action cancel;
            query.Execute(callback, out cancel);
        }

        internal static IQueryResult<T> Execute<T>(this IRemoteQuery<T> query)
        {
            // The lambda given to QueryResult captures this variable, not its value. Once
            // query.Execute assigns the real cancel action, cancelling the result reaches the
            // query; before that, cancelling does nothing.
            Action cancel = () => { };

            QueryCallback<T> callback;
            var queryResult = QueryResult.Create<T>(() => cancel(), out callback);

            query.Execute(callback, out cancel);
            return queryResult;
        }

        internal static IRemoteQuery<T> OrderBy<T>(this IRemoteQuery<T> query, IEnumerable<IRemoteQueryOrderKey<T>> order)
        {
            bool first = true;
            foreach (var key in order)
            {
                // The flag is false for the first key and true for each later one.
                query = key.OrderBy(query, !first);
                first = false;
            }
            return query;
        }

        internal static IRemoteQuery<T> Page<T>(this IRemoteQuery<T> query, IEnumerable<IRemoteQueryOrderKey<T>> order, int index, int size)
        {
            // It doesn't seem possible to implement 'Skip/Take' capability without ordering.
            query = query.OrderBy(order);

            // index is a page number: index 2 with size 20 skips 40 items and takes 20, and index
            // 0 or below skips nothing.
            if (index > 0)
                query = query.Skip(index * size);

            return query.Take(size);
        }

        internal static IRemoteQueryOrderKey<T> CreateOrderKey<T>(LambdaExpression keySelector, bool ascending)
        {
            // Closes RemoteQueryOrderKey over T and the selector's result type, for example string
            // for x => x.Name, and constructs it by reflection.
            var type = typeof(RemoteQueryOrderKey<,>).MakeGenericType(typeof(T), keySelector.Body.Type);
            return type.CreateInstance<IRemoteQueryOrderKey<T>>(keySelector, ascending);
        }

        internal static IRemoteQueryOrderKey<T> PrepareOrderKey<T>(IRemoteQueryOrderKey<T> key)
        {
            var type = key.KeySelector.Body.Type;
            // Keys on comparable types are kept as they are. Otherwise a key such as x =>
            // x.Customer becomes x.Customer.<display property> with the same direction. A type
            // without a display property keeps its original key.
            if (type.ImplementsInterface(typeof(IComparable)) || type.ImplementsInterface(typeof(IComparable<>).MakeGenericType(type)))
            {
                return key;
            }
            else
            {
                PropertyInfo displayProp;
                if (!type.TryChooseDisplayProperty(out displayProp, true) || displayProp == null)
                {   // NOTE: We can improve things a little by using GetHashCode instead of returning the key itself.
                    return key;
                }
                var displayKeySelector = Expression.Lambda(
                    Expression.Property(key.KeySelector.Body, displayProp),
                    key.KeySelector.Parameters.Single());
                return CreateOrderKey<T>(displayKeySelector, key.Order == Order.Ascending);
            }
        }

        internal static IEnumerable<IRemoteQueryOrderKey<T>> PrepareOrderKeys<T>(this IEnumerable<IRemoteQueryOrderKey<T>> keys)
        {
            return keys.Select(PrepareOrderKey<T>);
        }
    }
}
