/*
 * Wraps a RIA EntityQuery and keeps a copy of its parameters, so changes made to the query after
 * wrapping can be detected. Where, Skip, Take and OrderBy first check for changes, then wrap the
 * newly composed query. Load checks again, starts the query through a DomainClient, and hands back
 * a cancel delegate. The callback receives (result, error, isCanceled) for three outcomes:
 * success, failure or cancellation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.ServiceModel.DomainServices.Client;
using C1.Data;
using C1.Data.RiaServices;
using C1;

namespace FennoRa.Data.RiaServices
{
    internal class SafeEntityQuery<T> where T : Entity
    {
        public EntityQuery<T> Query { get; private set; }
        private Dictionary<string, object> _origParameters;

        public SafeEntityQuery(EntityQuery<T> query)
        {
            Argument.NotNull(query, "query");

            Query = query;
            // The copy is taken only when Parameters is non-null. Without one, CheckMutation
            // performs no check.
            if (query.Parameters != null)
                _origParameters = new Dictionary<string, object>(query.Parameters);
        }

        public bool HasParameters
        {
            // False when Parameters is null or empty.
            get { return Query.Parameters != null && Query.Parameters.Any(); }
        }

        Exception OnMutated()
        {
            return new InvalidOperationException(EMData.Ria_EntityQueryWasMutated);
        }

        // Not sure if this is needed, but there were some reports that entities were mutating queries which resulted
        // in SRM detecting queries as different when it shouldn't. It needs to bail if it detects a mutation.
        internal void CheckMutation()
        {
            if (_origParameters != null)
            {
                // The count test catches added or removed parameters, and the loop catches changed
                // values. For example, an original {id: 5} against a current {id: 6} fails Equals
                // and throws.
                if (_origParameters.Count != Query.Parameters.Count)
                    throw OnMutated();

                foreach (var kvp in Query.Parameters)
                {
                    object orig;
                    if (!_origParameters.TryGetValue(kvp.Key, out orig) || !Equals(orig, kvp.Value))
                        throw OnMutated();
                }
            }
        }

        public void Load(DomainClient client, bool includeTotalCount, RiaClientQueryCallback callback, out Action cancel)
        {
            CheckMutation();

            // Captured by both lambdas. Once cancel sets it, a late completion is ignored,
            // since cancel has already reported cancellation.
            var isCanceled = false;
            var isFinished = false;
            var sync = new object();

            // This sets the flag on the wrapped query itself, before BeginQuery sends it.
            this.Query.IncludeTotalCount = includeTotalCount;

            var asyncResult = client.BeginQuery(this.Query, (r) =>
            {                
                // The lock decides the race with cancel. Whichever side takes it first wins:
                // completion sets isFinished, cancel sets isCanceled.
                lock (sync)
                {
                    if (isCanceled)
                        return;
                    isFinished = true;
                }

                QueryCompletedResult result;
                try
                {
                    // Errors from EndQuery reach the callback as an error with isCanceled false.
                    // Exceptions thrown by the callback itself are not caught here.
                    result = client.EndQuery(r);
                }
                catch (Exception e)
                {
                    callback(null, e, false);
                    return;
                }

                callback(result, null, false);

            }, null);

            cancel = () =>
            {
                lock (sync)
                {
                    // Once the query has finished, cancel does nothing and reports nothing.
                    if (isFinished || asyncResult.IsCompleted)
                        return;

                    isCanceled = true;
                }
                // CancelQuery and the cancellation callback run outside the lock.
                client.CancelQuery(asyncResult);
                callback(null, null, true);
            };
        }

        SafeEntityQuery<T> Op(Func<EntityQuery<T>, EntityQuery<T>> func)
        {
            CheckMutation();

            // The new wrapper takes its own parameter copy from the composed query.
            return new SafeEntityQuery<T>(func(this.Query));
        }

        public SafeEntityQuery<T> Skip(int count) { return Op(q => q.Skip(count)); }
        public SafeEntityQuery<T> Take(int count) { return Op(q => q.Take(count)); }
        public SafeEntityQuery<T> Where(Expression<Func<T, bool>> predicate) { return Op(q => q.Where(predicate)); }

        internal SafeEntityQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector, bool ascending, bool useThenBy)
        {
            // useThenBy adds a secondary key after an existing ordering via ThenBy. Otherwise
            // OrderBy starts a new ordering.
            return Op(q =>
                useThenBy
                    ? (ascending ? q.ThenBy(keySelector) : q.ThenByDescending(keySelector))
                    : (ascending ? q.OrderBy(keySelector) : q.OrderByDescending(keySelector)));
        }
    }
}
