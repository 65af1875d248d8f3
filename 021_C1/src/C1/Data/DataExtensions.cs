/*
 * Extension helpers that tie query results to a client scope by adding a reference to each
 * returned entity. They also parse and compare property path lists separated by commas or
 * semicolons.
 */
using System.ServiceModel.DomainServices.Client;
using System.Collections.Generic;
using FennoRa.Data.RiaServices;
using System;
using System.Linq;

namespace C1.Data
{
    public static class DataExtensions
    {
        /// <summary>
        /// An iterator, so the argument checks and AddRef run only as the caller enumerates, one
        /// item at a time; items never enumerated are never referenced.
        /// </summary>
        public static IEnumerable<T> ExecuteIn<T>(this IEnumerable<T> query, ClientScope scope)
        {
            Argument.NotNull(query, "query");
            Argument.NotNull(scope, "scope");
            foreach (T item in query)
            {
                scope.AddRef(item);
                yield return item;
            }
        }

        public static LoadOperation<T> ExecuteIn<T>(this EntityQuery<T> query, RiaClientScope scope)
            where T : Entity
        {
            Argument.NotNull(query, "query");
            Argument.NotNull(scope, "scope");

            var load = scope.ClientCache.DomainContext.Load(query);
            // References are added only after a load that finished without cancellation or error,
            // by handing load.AllEntities to the scope.
            load.Completed += delegate
            {
                if (!load.IsCanceled && !load.HasError)
                {
                    scope.AddRef(load.AllEntities);
                }
            };

            return load;
        }

        internal static IEnumerable<string> Split(string text)
        {
            if (text == null)
            {
                return Enumerable.Empty<string>();
            }
            else
            {
                // Empty pieces are dropped and duplicates removed, without trimming: "A,B;;A"
                // gives A and B, but "A, B" gives A and " B".
                return text.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Distinct();
            }
        }

        /// <summary>
        /// Compares as sets, so order and repeats do not matter and null equals an empty string:
        /// "A;B" and "B,A,B" are equal.
        /// </summary>
        internal static bool IncludedPropertiesEqual(string pathList1, string pathList2)
        {
            var set1 = new HashSet<string>(Split(pathList1));
            return set1.SetEquals(Split(pathList2));
        }
    }
}
