using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using C1.Data;
using C1.Data.ClientDb;
using C1.Data.ClientDb.Metadata;
using C1.Data.ClientViews;
using System.ServiceModel.DomainServices.Client;
using System.ComponentModel.DataAnnotations;
using C1.Data.RiaServices;

namespace FennoRa.Data.RiaServices
{
    /// <summary>
    /// Used to "pin" (keep from being collected) entities in the query cache. If entities with one of these
    /// types are included in the query (result or includes), then the query cache entity will not be collected
    /// as long as the query stays in the cache.  This collection does not go across queries. It only retains entities
    /// relative to the query cache.  This is critical to keep track of query cache size, as well as for the
    /// resource manager to be able to collect entities.
    /// </summary>
    internal class RiaEntityRefBag : EntityRefBag
    {
        public RiaEntityRefBag(RiaClientScope scope, int maxPinCount)
            : base(scope, maxPinCount)
        {
        }

        /// <summary>
        /// Adds to dest every entity reachable from entities along the included property paths,
        /// recursing into child paths. Duplicates collapse because dest is a set.
        /// </summary>
        void Include(IEnumerable<IncludedProperty> props, IEnumerable<object> entities, HashSet<object> dest)
        {
            foreach (var prop in props)
            {
                foreach (var entity in entities)
                {
                    var value = prop.ClientProperty.GetValue(entity);
                    IEnumerable<object> resultEntities;

                    if (prop.ClientProperty.IsCollection)
                    {
                        var en = (IEnumerable)value;
                        // An empty collection adds nothing, and its child paths are not walked.
                        if (en.GetEnumerator().MoveNext() == false)
                            continue;
                        // The Cast is lazy, so the collection is enumerated again when child paths
                        // recurse.
                        resultEntities = en.Cast<object>();
                        dest.UnionWith(resultEntities);
                    }
                    else
                    {
                        if (value == null)
                            continue;
                        dest.Add(value);
                        // A reference with no child paths stops here once added, without building
                        // a one-item sequence.
                        if (prop.Children.Count == 0)
                            continue;
                        resultEntities = new[] { value };
                    }

                    if (prop.Children.Count > 0)
                        Include(prop.Children.Values, resultEntities, dest);
                }
            }
        }

        public override void Add(ClientTable table, ClientQuery clientQuery, IEnumerable<object> items)
        {
            // Seeded with the query result itself, so result entities are retained along with
            // everything reached through includes.
            var entities = new HashSet<object>(items);

            var itable = (IRiaTable)table;
            var graph = itable.IncludedProperties;

            // Include all paths that can be included in addition to the query result set, so that
            // the entities they reference are retained as well.
            Include(graph, items, entities);

            base.Add(table, clientQuery, entities);
        }
    }

    /// <summary>
    /// All includes must be included in first query. You cannot add child queries.
    /// </summary>
    internal class RiaRemoteQuery<T> : IRemoteQuery<T> where T : Entity
    {
        readonly SafeEntityQuery<T> _query;
        RiaBaseQuery<T> _baseQuery;
        public bool IncludeTotalCount { get; set; }

        readonly C1.LiveLinq.Threading.Synced _synced = new C1.LiveLinq.Threading.Synced();

        public RiaRemoteQuery(SafeEntityQuery<T> query, RiaBaseQuery<T> baseQuery)
        {
            _query = query;
            _baseQuery = baseQuery;
        }

        public void Execute(QueryCallback<T> callback, out Action cancel)
        {
            Action cancelQuery = null;
            var db = _baseQuery.Database;
            IDisposable fetch = C1.LiveLinq.Utils.Disposable.Empty;

            // Runs through _synced, so the fetch mark is released and the cancel hook cleared on
            // one thread on every outcome: success, failure or cancel.
            RiaClientQueryCallback queryCallback = (result, error, isCanceled) =>
                _synced.Post(() =>
                {
                    fetch.Dispose();
                    cancelQuery = null;

                    // Canceled or failed. With no callback, an error is rethrown from the posted
                    // action, and a plain cancel is ignored.
                    if (isCanceled || error != null)
                    {
                        if (callback != null)
                        {
                            var ves = result != null ? result.ValidationErrors : null;
                            callback(QueryResult.CreateFailed<T>(error, ves, isCanceled));
                        }
                        else if (error != null)
                            throw error;

                        return;
                    }

                    var container = db.Context.EntityContainer;
                    var table = (RiaDatabase.RiaTable<T>)db.GetTable(_baseQuery);

                    // Detect paths BEFORE, since load behaviour will change.
                    table.DetectIncludedPropertyPaths(result.Entities, result.IncludedEntities);

                    // KeepCurrent keeps entities already in the container as they are, so local
                    // edits are not overwritten. Included entities below load with the container's
                    // default behavior.
                    var entities = container.LoadEntities(result.Entities, LoadBehavior.KeepCurrent)
                        .Cast<T>()
                        .ToList();

                    container.LoadEntities(result.IncludedEntities);

                    table.OnQueryLoaded(entities);

                    if (callback != null)
                        callback(QueryResult.CreateCompleted(entities, result.TotalCount, result.ValidationErrors));

                }, false);

            // The fetch mark is taken before the load starts, so a completion that arrives before
            // Load returns still releases it. cancelQuery is assigned through the out parameter.
            fetch = db.MarkFetch();
            try
            {
                _query.Load(db.Context.DomainClient, IncludeTotalCount, queryCallback, out cancelQuery);
            }
            catch
            {
                fetch.Dispose();
                throw;
            }

            cancel = () =>
            {
                fetch.Dispose();

                if (cancelQuery != null)
                {
                    // Cleared before invoking, so a second cancel, or the posted completion,
                    // cannot call the query's cancel twice.
                    var c = cancelQuery;
                    cancelQuery = null;
                    c();
                }
            };
        }

        /// <summary>
        /// Derived queries share the base query. A new instance starts with IncludeTotalCount
        /// false.
        /// </summary>
        IRemoteQuery<T> Create(SafeEntityQuery<T> query) { return new RiaRemoteQuery<T>(query, _baseQuery); }

        public IRemoteQuery<T> Where(System.Linq.Expressions.Expression<Func<T, Boolean>> predicate)
        {
            return Create(_query.Where(predicate));
        }

        public IRemoteQuery<T> Include(string path)
        {
            throw new NotSupportedException();
        }

        public IRemoteQuery<T> OrderBy<TKey>(System.Linq.Expressions.Expression<Func<T, TKey>> keySelector, bool ascending, bool useThenBy)
        {
            return Create(_query.OrderBy(keySelector, ascending, useThenBy));
        }

        public IRemoteQuery<T> Skip(int count)
        {
            return Create(_query.Skip(count));
        }

        public IRemoteQuery<T> Take(int count)
        {
            return Create(_query.Take(count));
        }
    }
}
