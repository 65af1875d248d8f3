// Stand-in for the RIA services client: the domain client that runs queries (see Entity.cs).
// There is no web service here: InMemoryDomainClient answers from entity lists held in memory.
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;

namespace System.ServiceModel.DomainServices.Client
{
    public sealed class QueryCompletedResult
    {
        public QueryCompletedResult(IEnumerable<Entity> entities, IEnumerable<Entity> includedEntities, int totalCount, IEnumerable<ValidationResult> validationErrors)
        {
            Entities = entities;
            IncludedEntities = includedEntities;
            TotalCount = totalCount;
            ValidationErrors = validationErrors;
        }

        public IEnumerable<Entity> Entities { get; private set; }

        public IEnumerable<Entity> IncludedEntities { get; private set; }

        /// <summary>
        /// The count without Skip and Take when the query asked for it; -1 otherwise.
        /// </summary>
        public int TotalCount { get; private set; }

        public IEnumerable<ValidationResult> ValidationErrors { get; private set; }
    }

    /// <summary>
    /// Runs the queries of a domain context. A query completes through the synchronization
    /// context of the thread that began it, as a web call would; without one, before BeginQuery
    /// returns.
    /// </summary>
    public abstract class DomainClient
    {
        public IAsyncResult BeginQuery(EntityQuery query, AsyncCallback callback, object userState)
        {
            var result = new QueryAsyncResult(userState);
            SendOrPostCallback complete = _ =>
            {
                if (result.IsCanceled)
                    return;
                try
                {
                    result.Result = Query(query);
                }
                catch (Exception e)
                {
                    result.Error = e;
                }
                result.IsCompleted = true;
                if (callback != null)
                    callback(result);
            };
            var context = SynchronizationContext.Current;
            if (context != null)
                context.Post(complete, null);
            else
                complete(null);
            return result;
        }

        public QueryCompletedResult EndQuery(IAsyncResult asyncResult)
        {
            var result = (QueryAsyncResult)asyncResult;
            if (result.Error != null)
                throw result.Error;
            return result.Result;
        }

        public void CancelQuery(IAsyncResult asyncResult)
        {
            ((QueryAsyncResult)asyncResult).IsCanceled = true;
        }

        /// <summary>
        /// Gives the result of a query: its entities, detached.
        /// </summary>
        protected abstract QueryCompletedResult Query(EntityQuery query);

        private sealed class QueryAsyncResult : IAsyncResult
        {
            public QueryAsyncResult(object state)
            {
                AsyncState = state;
            }

            public QueryCompletedResult Result;
            public Exception Error;
            public bool IsCanceled;

            public object AsyncState { get; private set; }

            public WaitHandle AsyncWaitHandle
            {
                get { return null; }
            }

            public bool CompletedSynchronously
            {
                get { return false; }
            }

            public bool IsCompleted { get; set; }
        }
    }

    /// <summary>
    /// A domain client over entity lists in memory, the data of the service: the source function
    /// gives the entities of a query by its name and parameters; the query's own operators are
    /// applied to them, and copies of the entities are returned, as a service sends them.
    /// </summary>
    public class InMemoryDomainClient : DomainClient
    {
        private readonly Func<string, IDictionary<string, object>, IEnumerable<Entity>> _source;

        public InMemoryDomainClient(Func<string, IDictionary<string, object>, IEnumerable<Entity>> source)
        {
            _source = source;
        }

        protected override QueryCompletedResult Query(EntityQuery query)
        {
            var method = typeof(InMemoryDomainClient).GetMethod("QueryOf", Reflection.BindingFlags.NonPublic | Reflection.BindingFlags.Instance).MakeGenericMethod(query.EntityType);
            return (QueryCompletedResult)method.Invoke(this, new object[] { query });
        }

        private QueryCompletedResult QueryOf<TEntity>(EntityQuery<TEntity> query) where TEntity : Entity
        {
            var entities = _source(query.QueryName, query.Parameters).Cast<TEntity>().ToList();
            var page = query.ApplyTo(entities, true).ToList();
            int total = query.IncludeTotalCount ? query.ApplyTo(entities, false).Count() : -1;
            return new QueryCompletedResult(page.Select(e => e.CloneDetached()).ToList(), new Entity[0], total, new ValidationResult[0]);
        }
    }
}
