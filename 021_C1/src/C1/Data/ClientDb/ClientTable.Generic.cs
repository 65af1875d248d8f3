/*
 * Keeps a table's entities in memory and caches the results of queries run against the table on
 * the remote side, so that a repeated or narrower query can be served without another round trip.
 * A request enters through ClientTable<T>.Request and goes to RootNode. RootNode either reuses a
 * cached PropertyNode (directly or through a locally filtered and paged SubQueryResult) or creates
 * a Fetcher or PagedFetcher that runs a remote query and fills a MutableQueryResult. Cached
 * results live in a tree: filter nodes hold an unpaged LoadingNode and an optional PagingTree of
 * page-size nodes, which hold per-index page nodes. Local adds, deletes, restores and property
 * edits on the table's added, deleted and current collections are pushed down this tree. Each
 * change either patches loaded result lists in place or invalidates them so the next request
 * refetches.
 */
namespace C1.Data.ClientDb {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel.DataAnnotations;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using C1.Data.ClientDb.Metadata;
    using C1.Data.Util;
    using C1.LiveLinq;
    using C1.LiveLinq.Comparers;
    using C1.LiveLinq.Expressions;
    using C1.LiveLinq.LiveViews;
    using C1.LiveLinq.LiveViews.Relation;
    using static C1.LiveLinq.LiveViews.ViewImpl;
    using C1.LiveLinq.Threading;
    /// <summary>
    /// Subclasses supply entity state tracking and the mechanics of attaching, detaching, adding,
    /// deleting and clearing; this class keeps the entity collections in step with the query cache.
    /// </summary>
    internal abstract class ClientTable<T> : ClientTable, IRepairable, IEnumerable<T>, IEnumerable {
        public BaseQuery<T> BaseQuery {
            get {
                // The base class stores the query untyped; the cast assumes the constructor
                // received a BaseQuery<T>, which is the only type it accepts.
                return ((BaseQuery<T>)(base.BaseQuery));
            }
        }
        /// <summary>
        /// Entities added locally and not yet on the server; RootNode reacts to its collection
        /// changes, and each new PagingTree seeds IncludedEntities from it.
        /// </summary>
        protected readonly ClientTable<T>.NewItemCollection _addedEntities;
        /// <summary>
        /// Entities currently in the table; enumeration of the table and Entities both go through
        /// this set.
        /// </summary>
        protected readonly ClientTable<T>.CurrentEntitySet _currentEntities;
        /// <summary>
        /// Entities marked deleted locally; RootNode handles only its Added and Removed changes,
        /// and each new PagingTree seeds ExcludedEntities from it.
        /// </summary>
        protected readonly C1.Data.Util.ObservableSet<T> _deletedEntities;
        /// <summary>
        /// Root of the cache tree of query results; every request, invalidation and entity change
        /// is routed through it.
        /// </summary>
        private ClientTable<T>.RootNode _queryTree;
        public ClientTable(ClientTableGroup<T> group, BaseQuery<T> baseQuery) : 
                base(group, baseQuery) {
            // The three collections must exist before RootNode is built, because its constructor
            // subscribes to the added and deleted collections.
            this._currentEntities = new ClientTable<T>.CurrentEntitySet();
            this._addedEntities = new ClientTable<T>.NewItemCollection();
            this._deletedEntities = new C1.Data.Util.ObservableSet<T>(false);
            this._deletedEntities._allowRaiseReset = false;
            this._queryTree = new ClientTable<T>.RootNode(this);
        }
        public C1.LiveLinq.IObservableSource<T> Entities {
            get {
                return this._currentEntities;
            }
        }
        public IEnumerator<T> GetEnumerator() {
            return ((IEnumerable<T>)(this.Entities)).GetEnumerator();
        }
        protected override System.Collections.IEnumerator GetEnumeratorCore() {
            return ((IEnumerable<T>)(this.Entities)).GetEnumerator();
        }
        internal abstract EntityState GetEntityState(T entity);
        /// <summary>
        /// Entities not in the current set are ignored. Otherwise observers of the set see a
        /// Replaced change, and filter nodes depending on the properties re-evaluate the entity.
        /// </summary>
        internal void OnEntityModified(T entity, string[] modifiedProps) {
            if ((this._currentEntities.Contains(entity) == false)) {
                return;
            }
            // SingleOrDefault passes the one property name, or null for an empty array; an array
            // with more than one name makes it throw.
            this._currentEntities.TriggerModified(entity, modifiedProps.SingleOrDefault<string>());
            this._queryTree.OnEntityModified(entity, modifiedProps);
        }
        /// <summary>
        /// Wraps whatever the tree returns (a cached consumer, a sub-query result or a fresh fetch)
        /// in a ClientQueryResult.
        /// </summary>
        public ClientQueryResult<T> Request(ClientTableRequest<T> request) {
            return new ClientQueryResult<T>(this._queryTree.Request(request));
        }
        /// <summary>
        /// Objects that are not T are dropped by OfType. Only cached results whose items overlap
        /// the set are invalidated, because LoadingNode.Invalidate checks overlap when a set is
        /// given.
        /// </summary>
        internal override void InvalidateQueriesFor(IEnumerable<object> entities) {
            var set = new HashSet<T>(entities.OfType<T>());
            this._queryTree.Invalidate(set, null);
        }
        /// <summary>
        /// Passing null items makes every loading node drop its loaded result regardless of
        /// content.
        /// </summary>
        internal override void InvalidateAllQueries() {
            this._queryTree.Invalidate(null, null);
        }
        /// <summary>
        /// Gives a data view an Updater so that adding, deleting and clearing rows in the view turn
        /// into table operations.
        /// </summary>
        internal BaseDataView<T>.SourceUpdater CreateViewUpdater(BaseDataView<T> view) {
            return new ClientTable<T>.Updater(view, this);
        }
        public override void AddEntity(object entity) {
            this.AddEntity(((T)(entity)));
        }
        /// <summary>
        /// Null throws through Argument.NotNull; an entity already in the current set is ignored,
        /// so AddEntityCore sees each entity once.
        /// </summary>
        internal virtual void AddEntity(T entity) {
            Argument.NotNull(entity, "entity");
            if (this._currentEntities.Contains(entity)) {
                return;
            }
            this.AddEntityCore(entity);
        }
        protected abstract void AddEntityCore(T entity);
        /// <summary>
        /// Deleting a detached or already deleted entity does nothing; only other states reach
        /// DeleteEntityCore.
        /// </summary>
        internal void DeleteEntity(T entity) {
            var state = this.GetEntityState(entity);
            if (((state == EntityState.Detached) 
                        || (state == EntityState.Deleted))) {
                return;
            }
            this.DeleteEntityCore(entity);
        }
        protected abstract void DeleteEntityCore(T entity);
        internal void ClearEntities() {
            this.ClearEntitiesCore();
        }
        protected abstract void ClearEntitiesCore();
        internal abstract void Attach(T entity);
        internal abstract void Detach(T entity);
        /// <summary>
        /// Runs one unpaged remote query for a filter node and completes Result. Fetch starts the
        /// work at most once; FetchCore may be overridden for paged queries.
        /// </summary>
        private class Fetcher {
            protected readonly ClientTable<T>.RootNode _root;
            protected readonly ClientTable<T>.FilterNode _filterNode;
            protected readonly ClientQuery<T> _query;
            /// <summary>
            /// Obtained from QueryResult.Create; calling it completes Result with a completed or
            /// failed result.
            /// </summary>
            private readonly QueryCallback<T> _finalize;
            /// <summary>
            /// The remote query in flight; replaced by each ExecuteRemoteQuery call, so a paged
            /// fetch that needs several rounds cancels only its latest round.
            /// </summary>
            private IQueryResult<T> _currentFetch;
            private bool _started;
            public IQueryResult<T> Result {
                get;
                private set;
            }
            protected void FinalizeSuccessfully(IEnumerable<T> items, int totalItemCount, IEnumerable<ValidationResult> validationErrors) {
                this._finalize(QueryResult.CreateCompleted(items, totalItemCount, validationErrors));
            }
            /// <summary>
            /// The delegate passed to QueryResult.Create cancels the current remote fetch, if one
            /// has started; _finalize is received through the out parameter.
            /// </summary>
            internal Fetcher(ClientQuery<T> query, ClientTable<T>.RootNode root, ClientTable<T>.FilterNode filterNode) {
                this._root = root;
                this._query = query;
                this._filterNode = filterNode;
                this.Result = QueryResult.Create<T>(() => {
                    if ((this._currentFetch != null)) {
                        this._currentFetch.Cancel();
                    }
                }, out this._finalize);
            }
            /// <summary>
            /// Starts the remote query and, when it finishes, reports success to onSuccess or fails
            /// Result. The optional finally action runs after every finish, including when the
            /// table is already disposed.
            /// </summary>
            protected virtual void ExecuteRemoteQuery(IRemoteQuery<T> query, SuccessCallback onSuccess, Action @finally = null) {
                this._currentFetch = RemoteQuery.Execute(query);
                this._currentFetch.Finished += () => {
                    if ((this._root.Table.IsDisposed == false)) {
                        // When the table is disposed, neither success nor failure is reported, so
                        // Result stays waiting.
                        if ((this._currentFetch.State == QueryResultState.Success)) {
                            onSuccess(this._currentFetch.Items, this._currentFetch.TotalItemCount, this._currentFetch.ValidationErrors);
                        }
                        else {
                            // Only a still waiting Result is failed, so a result already finalized
                            // by an earlier round is not completed twice; a canceled remote fetch
                            // is reported with the canceled flag.
                            if ((this.Result.State == QueryResultState.Waiting)) {
                                this._finalize(QueryResult.CreateFailed<T>(this._currentFetch.Error, this._currentFetch.ValidationErrors, (this._currentFetch.State == QueryResultState.Canceled)));
                            }
                        }
                    }
                    if ((@finally != null)) {
                        @finally();
                    }
                };
            }

            [Conditional("DEBUG")]
            protected virtual void ValidateNodes() {
            }
            /// <summary>
            /// Entities returned by the server that the table has detached are attached again, so
            /// the cache lists and the table refer to the same tracked objects.
            /// </summary>
            protected void ReAttach(IEnumerable<T> items) {
                foreach (var entity in items) {
                    if ((this._root.Table.GetEntityState(entity) == EntityState.Detached)) {
                        this._root.Table.Attach(entity);
                    }
                }
            }
            /// <summary>
            /// _started makes repeated calls harmless; the remote query runs only on the first
            /// call.
            /// </summary>
            public void Fetch() {
                if ((this._started == false)) {
                    this._started = true;
                    this.FetchCore();
                }
            }
            /// <summary>
            /// Applies the client query to the base query, fetches everything that matches, and
            /// then builds the result from the table's own current entities that pass the filter.
            /// Local additions and edits stay visible, not only the server's rows.
            /// </summary>
            protected virtual void FetchCore() {
                var tbl = this._root.Table;
                var subQuery = this._query.Apply(tbl.BaseQuery.Query, true);
                ExecuteRemoteQuery(subQuery, (fetchedItems, totalItemCount, validationErrors) => {
                    this.ReAttach(fetchedItems);
                    // Taken after ReAttach, so fetched entities that were detached are part of the
                    // current set again.
                    var items = tbl._currentEntities.Where(this._filterNode.PassesFilter).ToList();
                    var fetchedItemsSet = new HashSet<T>(fetchedItems);
                    // Walks backwards so RemoveAt does not shift items still to be visited.
                    // Unchanged local entities the server did not return are detached; modified or
                    // added ones are kept.
                    for (var i = (items.Count - 1); (i >= 0); i--) {
                        var item = items[i];
                        if (((this._root.Table.GetEntityState(item) == EntityState.Unchanged) 
                                    && (fetchedItemsSet.Contains(item) == false))) {
                            this._root.Table.Detach(item);
                            items.RemoveAt(i);
                        }
                    }
                    // An unpaged result reports 0 as total count. Paged results under this filter
                    // node are then dropped, because entities may have been attached or detached
                    // since they were loaded.
                    this.FinalizeSuccessfully(items, 0, validationErrors);
                    this._filterNode.InvalidatePaging();
                });
            }
            protected delegate void SuccessCallback(IList<T> fetchedItems, int totalItemCount, IEnumerable<ValidationResult> validationErrors);
        }
        /// <summary>
        /// Fetches one page in server order, skipping items excluded locally and refetching until
        /// the page is full or the server runs out. It also keeps the paging tree's server total
        /// item count current.
        /// </summary>
        private class PagedFetcher : ClientTable<T>.Fetcher {
            private readonly ClientTable<T>.PagingTree _pagingTree;
            private readonly ClientTable<T>.PageSizeNode _pageSizeNode;
            private readonly ClientTable<T>.PageIndexNode _pageIndexNode;
            public PagedFetcher(ClientQuery<T> query, ClientTable<T>.RootNode root, ClientTable<T>.FilterNode filterNode, ClientTable<T>.PageSizeNode pageSizeNode, ClientTable<T>.PageIndexNode pageIndexNode) : 
                    base(query, root, filterNode) {
                this._pagingTree = filterNode.Paging;
                this._pageSizeNode = pageSizeNode;
                this._pageIndexNode = pageIndexNode;
            }
            protected override void FetchCore() {
                var page = this._query.Page;
                var table = this._root.Table;
                var baseQuery = RemoteQuery.OrderBy(this._query.Apply(table.BaseQuery.Query, false), page.Order);
                // Server offset of the page, shifted by items excluded from earlier cached pages.
                // Example: PageSize 10, PageIndex 2, with 1 item excluded on page 0 and 2 on page
                // 1, gives 20 + 3 = 23.
                var serverPageStart = ((page.PageSize * page.PageIndex) 
                            + this._pageSizeNode.GetDeletedItemCountBefore(page.PageIndex));
                var resultItems = new List<T>();
                var validationErrors = default(List<ValidationResult>);
                var excludedItemCount = 0;
                var finalize = new Action(() => {
                    this.FinalizeSuccessfully(resultItems, this._pagingTree.TotalClientItemCount.Value, validationErrors);
                });
                // Asks the server for a total count on the first round only when none is known
                // yet; later checks can set it again, and the finally action then runs a
                // count-only query.
                var updateTotalItemCount = (this._pagingTree.TotalServerItemCount.HasValue == false);
                var fetchTheRest = default(Action);
                fetchTheRest = () => {
                    // Fetches extra rows to make up for items of this page already known to be
                    // excluded. The count is re-read on every round because the loop below raises
                    // it.
                    var fetchSize = (page.PageSize + this._pageIndexNode.ExcludedItemCount);
                    var remoteQuery = baseQuery.Skip(serverPageStart).Take(fetchSize);
                    if (updateTotalItemCount) {
                        remoteQuery.IncludeTotalCount = true;
                    }
                    this.ExecuteRemoteQuery(remoteQuery, (fetchedItems, totalItemCount, pageValidationErrors) => {
                        // Validation errors of all rounds are collected into one list, created
                        // only when some round returns errors.
                        if (((pageValidationErrors != null) 
                                    && pageValidationErrors.Any())) {
                            if ((validationErrors == null)) {
                                validationErrors = new List<ValidationResult>();
                            }
                            validationErrors.AddRange(pageValidationErrors);
                        }
                        if (remoteQuery.IncludeTotalCount) {
                            this._pagingTree.UpdateTotalServerItemCount(totalItemCount);
                            updateTotalItemCount = false;
                        }
                        else {
                            if ((updateTotalItemCount == false)) {
                                // A fetch that reaches beyond the known total, or one that comes
                                // back short while the known total says more rows exist, shows the
                                // known total is stale. Either case sets a recount.
                                var fetchedToOrAfterEnd = (((serverPageStart + fetchedItems.Count) 
                                            > this._pagingTree.TotalServerItemCount.GetValueOrDefault()) 
                                            && (this._pagingTree.TotalServerItemCount.HasValue == true));
                                var fetchBeforeEnd = (((serverPageStart + fetchSize) 
                                                < this._pagingTree.TotalServerItemCount.GetValueOrDefault()) 
                                                && ((this._pagingTree.TotalServerItemCount.HasValue == true) 
                                                && (fetchedItems.Count < fetchSize)));
                                if ((fetchedToOrAfterEnd || fetchBeforeEnd)) {
                                    updateTotalItemCount = true;
                                }
                            }
                        }
                        this.ReAttach(fetchedItems);
                        foreach (var item in fetchedItems) {
                            // Items deleted locally or failing the filter count as excluded for
                            // this page, which raises both the page's ExcludedItemCount and the
                            // fetch size of the next round.
                            if ((table._deletedEntities.Contains(item) || (this._filterNode.PassesFilter(item) == false))) {
                                this._pagingTree.ExcludedEntities.Add(item);
                                this._pageIndexNode.ExcludedItemCount = ++excludedItemCount;
                            }
                            else {
                                // An item now returned by the server is taken out of the locally
                                // included list, so it is not counted twice in the client total.
                                this._pagingTree.TryExcludeIncluded(item);
                                if ((resultItems.Count < page.PageSize)) {
                                    resultItems.Add(item);
                                }
                            }
                        }

                        // A short fetch means the server ended at serverPageStart + count; a
                        // larger known total is lowered to that.
                        if ((fetchedItems.Count < fetchSize)) {
                            var serverTotalItemCount = (serverPageStart + fetchedItems.Count);
                            if (((this._pagingTree.TotalServerItemCount.GetValueOrDefault() > serverTotalItemCount) 
                                        && (this._pagingTree.TotalServerItemCount.HasValue == true))) {
                                this._pagingTree.UpdateTotalServerItemCount(serverTotalItemCount);
                            }
                        }

                        //
                        // Finish when the page is full
                        //
                        if ((resultItems.Count == page.PageSize)) {
                            finalize();
                            return;
                        }

                        //
                        // If there are no more items to fetch (we're done)
                        //
                        if ((fetchedItems.Count < fetchSize)) {
                            // Locally added items are appended after the server's last row.
                            // Example: server total 25, PageSize 10. Page 2 starts at 20, gets 5
                            // rows, gives -5 here and takes 5 added items. Page 3 starts at 30 and
                            // gets none; the value 5 skips the 5 added items already shown on page
                            // 2.
                            var serverResultsEnd = (serverPageStart - this._pagingTree.TotalServerItemCount.Value);
                            var result = this._pagingTree.IncludedEntities.AsEnumerable();
                            if ((serverResultsEnd > 0)) {
                                result = result.Skip(serverResultsEnd);
                            }
                            resultItems.AddRange(result.Take((page.PageSize - resultItems.Count)));
                            finalize();
                            return;
                        }

                        //
                        // If we have to keep on fetching
                        //
                        serverPageStart += fetchedItems.Count;
                        fetchTheRest();
                    }, () => {
                        //
                        // Invalidate other pages that hold any of this page's items
                        //
                        if (this._pageSizeNode.Invalidate(new HashSet<T>(resultItems), null, page.PageIndex)) {
                            updateTotalItemCount = true;
                        }
                        if (updateTotalItemCount) {
                            // A count-only query: Take(0) with IncludeTotalCount returns no rows,
                            // only the server total, which is stored on success when not canceled.
                            var updateItemCountQuery = baseQuery.Take(0);
                            updateItemCountQuery.IncludeTotalCount = true;
                            RemoteQuery.Execute(updateItemCountQuery, res => {
                                if (((res.Error == null) 
                                            && (res.State != QueryResultState.Canceled))) {
                                    this._pagingTree.UpdateTotalServerItemCount(res.TotalItemCount);
                                    updateTotalItemCount = false;
                                }
                            });
                        }
                    });
                };
                fetchTheRest();
            }
            protected override void ValidateNodes() {
            }
        }
        #region Filter Node
        /// <summary>
        /// Groups cached results for one set of item filters: unpaged results in NonFilteringChild
        /// and paged results in a lazily created PagingTree. It also tracks which entity properties
        /// the filters depend on.
        /// </summary>
        private class FilterNode {
            internal readonly ClientTable<T>.RootNode Parent;
            public readonly ReadOnlyCollection<IItemFilter<T>> Filters;
            /// <summary>
            /// Holds unpaged results for this filter set, despite its name; it is never null.
            /// </summary>
            public readonly ClientTable<T>.LoadingNode NonFilteringChild = new ClientTable<T>.LoadingNode();
            private ClientEntityProperty[][] _dependencyProperties;
            private HashSet<string> _dependencyTopPropertiesNames;
            private List<IDisposable> _dependencies;
            /// <summary>
            /// Null until a paged query asks for it; reset to null when all its page-size nodes are
            /// gone or it holds local changes that were invalidated.
            /// </summary>
            internal ClientTable<T>.PagingTree Paging;

            public FilterNode(ClientTable<T>.RootNode parent, IEnumerable<IItemFilter<T>> filters) {
                this.Parent = parent;
                this.Filters = filters.ToList().AsReadOnly();
            }
            public bool PassesFilter(T item) {
                foreach (var filter in this.Filters) {
                    if ((filter.PassesFilter(item) == false)) {
                        return false;
                    }
                }
                return true;
            }
            /// <summary>
            /// Maps a reflected property path to the database's client properties; any step whose
            /// declaring type or property is unknown to the database yields null for the whole
            /// path.
            /// </summary>
            private ClientEntityProperty[] ConvertPropertyPath(PropertyInfo[] propertyPath) {
                var result = new ClientEntityProperty[propertyPath.Length];
                for (var i = 0; (i < propertyPath.Length); i++) {
                    var parentType = this.Parent.Table.Database.GetEntityType(propertyPath[i].DeclaringType);
                    if ((parentType == null)) {
                        return null;
                    }
                    result[i] = parentType.Properties[propertyPath[i].Name];
                    if ((result[i] == null)) {
                        return null;
                    }
                }
                return result;
            }
            /// <summary>
            /// Computed once from the filters' expressions; paths that cannot be mapped are left
            /// out.
            /// </summary>
            public ClientEntityProperty[][] DependencyProperties {
                get {
                    if ((this._dependencyProperties == null)) {
                        this._dependencyProperties = this.Filters.SelectMany(f => from path in f.Expression.FindPropertyDependencies()
                                                                                  let clientPath = this.ConvertPropertyPath(path)
                                                                                  where (clientPath != null)
                                                                                  select clientPath).ToArray();
                    }
                    return this._dependencyProperties;
                }
            }
            /// <summary>
            /// Names of one-step dependencies; RootNode notifies this node of a modification only
            /// when all the modified property names are in this set.
            /// </summary>
            public HashSet<string> DependencyTopPropertiesNames {
                get {
                    if ((this._dependencyTopPropertiesNames == null)) {
                        this._dependencyTopPropertiesNames = new HashSet<string>(from ps in this.DependencyProperties
                                                                                 where (ps.Length == 1)
                                                                                 select ps[0].Name);
                    }
                    return this._dependencyTopPropertiesNames;
                }
            }
            /// <summary>
            /// Paths of two or more steps are watched through the database, so a change on a
            /// related entity re-evaluates the owning T entity in the paging tree. One-step paths
            /// are handled by RootNode instead.
            /// </summary>
            public void RegisterDependencies() {
                this._dependencies = (this._dependencies ?? new List<IDisposable>());
                foreach (var path in this.DependencyProperties) {
                    if ((path.Length >= 2)) {
                        this._dependencies.Add(this.Parent.Table.Database.RegisterDependent(path, x => {
                            this.OnEntityModified(((T)(x)));
                        }));
                    }
                }
            }
            /// <summary>
            /// Only nodes created by RootNode.GetChild, which registers first, are passed here; the
            /// root's own unfiltered node is never removed, so _dependencies is set by then.
            /// </summary>
            public void UnregisterDepenedencies() {
                foreach (var dep in this._dependencies) {
                    dep.Dispose();
                }
                this._dependencies.Clear();
            }
            /// <summary>
            /// True when nothing is loaded or loading unpaged and no paging tree exists; RootNode
            /// removes such nodes from its list.
            /// </summary>
            public bool IsEmpty {
                get {
                    return (this.NonFilteringChild.IsEmpty 
                                && (this.Paging == null));
                }
            }
            /// <summary>
            /// With create false, a missing tree or page-size node yields null; this lets
            /// CheckCache probe without growing the tree.
            /// </summary>
            public PageSizeNode GetPage(int pageSize, ReadOnlyCollection<IRemoteQueryOrderKey<T>> order, bool create = true) {
                if ((this.Paging == null)) {
                    if (create) {
                        this.Paging = new PagingTree(this);
                    }
                    else {
                        return null;
                    }
                }
                return this.Paging.GetChild(pageSize, order, create);
            }
            /// <summary>
            /// With pagingOnly set, the unpaged result is kept. A paging tree left with no
            /// page-size nodes is discarded.
            /// </summary>
            internal void Invalidate(HashSet<T> items = null, bool pagingOnly = false) {
                if ((pagingOnly == false)) {
                    this.NonFilteringChild.Invalidate(items);
                }
                if ((this.Paging != null)) {
                    this.Paging.Invalidate(items);
                    if (this.Paging.IsEmpty) {
                        this.Paging = null;
                    }
                }
            }
            internal void OnEntityModified(T entity) {
                if ((this.Paging != null)) {
                    this.Paging.OnEntityModified(entity);
                }
            }
            /// <summary>
            /// The deleted entity is removed from the loaded unpaged list in place; the paging tree
            /// decides for itself whether the entity matters to it.
            /// </summary>
            internal void OnEntityDeleted(T entity) {
                // Invalidate cache
                this.NonFilteringChild.Exclude(entity);

                // Invalidate paging
                if ((this.Paging != null)) {
                    this.Paging.OnEntityDeleted(entity);
                }
            }
            /// <summary>
            /// A restored entity passing the filter is appended to the unpaged list. If the paging
            /// tree cannot place it in any page-size node, all paged results are dropped.
            /// </summary>
            internal void OnDeletedEntityRestored(T entity) {
                // Invalidate cache
                if (this.PassesFilter(entity)) {
                    this.NonFilteringChild.Include(entity);
                }

                // Invalidate paging
                if (((this.Paging != null) 
                            && (this.Paging.OnDeletedEntityRestored(entity) == false))) {
                    this.InvalidatePaging();
                }
            }
            /// <summary>
            /// Only entities passing this node's filters are considered; if none pass, nothing
            /// changes.
            /// </summary>
            internal void OnNewEntitiesAdded(IEnumerable<T> newEntities) {
                var filtered = newEntities.Where(this.PassesFilter).ToArray();
                if ((filtered.Any() == false)) {
                    return;
                }

                //
                // Invalidate cache
                //
                foreach (var entity in filtered) {
                    this.NonFilteringChild.Include(entity);
                }

                //
                // Invalidate paging
                //
                if ((this.Paging != null)) {
                    this.Paging.Include(filtered);
                }
            }
            /// <summary>
            /// Entities removed from the added collection are taken out of the unpaged list and out
            /// of the paging tree's included list and pages, with no filter check.
            /// </summary>
            internal void OnNewEntitiesCanceled(IEnumerable<T> entities) {
                //
                // Invalidate cache
                //
                foreach (var entity in entities) {
                    this.NonFilteringChild.Exclude(entity);
                }

                //
                // Invalidate paging
                //
                if ((this.Paging != null)) {
                    foreach (var entity in entities) {
                        this.Paging.TryExcludeIncluded(entity);
                    }
                }
            }
            internal void InvalidatePaging() {
                this.Invalidate(null, true);
            }
        }
        #endregion
        #region Mutable Query Result
        /// <summary>
        /// Result handed to consumers. On success its items are copied into MutableItems, which
        /// cache maintenance then edits in place. Change, invalidation and total-count events are
        /// posted through _synced rather than raised inline.
        /// </summary>
        private class MutableQueryResult : QueryResult.Proxy<T>, IClientQueryResult<T>, IQueryResult<T> {
            private ReadOnlyCollection<T> _readOnlyItems;
            public override ReadOnlyCollection<T> Items {
                get {
                    // A read-only wrapper created once over MutableItems, so later in-place edits
                    // show through it.
                    return (this._readOnlyItems = (this._readOnlyItems ?? new ReadOnlyCollection<T>(this.MutableItems)));
                }
            }
            public event NotifyCollectionChangedEventHandler ItemsChanged;
            public bool IsValid {
                get;
                private set;
            }
            public event Action Invalidated;
            /// <summary>
            /// Runs once; later calls return at once. The Invalidated handlers read when it is
            /// called are posted.
            /// </summary>
            public void Invalidate() {
                if ((this.IsValid == false)) {
                    return;
                }
                this.IsValid = false;
                var invalidated = this.Invalidated;
                if ((invalidated != null)) {
                    this._synced.Post(invalidated);
                }
            }
            public override int TotalItemCount {
                get {
                    return this._totalItemCount;
                }
            }
            public event Action TotalItemCountChanged;
            /// <summary>
            /// Posts TotalItemCountChanged only when the value differs; PageSizeNode uses this to
            /// follow the client total.
            /// </summary>
            public void SetTotalItemCount(int value) {
                if ((this._totalItemCount == value)) {
                    return;
                }
                this._totalItemCount = value;
                var totalItemCountChanged = this.TotalItemCountChanged;
                if ((totalItemCountChanged != null)) {
                    this._synced.Post(totalItemCountChanged);
                }
            }
            private int _totalItemCount;
            public ClientQuery<T> Query {
                get;
                private set;
            }
            public readonly ObservableCollection<T> MutableItems = new ObservableCollection<T>();
            private Synced _synced = new Synced();
            /// <summary>
            /// Every change to MutableItems is forwarded as an ItemsChanged event with this result
            /// as sender, posted through _synced.
            /// </summary>
            public MutableQueryResult(ClientQuery<T> query, IQueryResult<T> result) : 
                    base(result) {
                this.IsValid = true;
                this.Query = query;
                this.MutableItems.CollectionChanged += (s, e) => {
                    var handler = this.ItemsChanged;
                    if ((handler != null)) {
                        this._synced.Post(() => {
                            handler(this, e);
                        });
                    }
                };
            }
            /// <summary>
            /// Only a successful underlying result fills MutableItems and the total count; a failed
            /// or canceled one leaves them empty.
            /// </summary>
            protected override void OnFinished() {
                if ((this.State == QueryResultState.Success)) {
                    foreach (var item in this.Real.Items) {
                        this.MutableItems.Add(item);
                    }
                    this.SetTotalItemCount(this.Real.TotalItemCount);
                }
                base.OnFinished();
            }
        }
        #endregion
        #region Paging Tree
        /// <summary>
        /// Holds the page-size nodes for one filter node and keeps a client total item count. It
        /// combines the server's total with local inclusions (added entities passing the filter)
        /// and exclusions (deleted or newly failing ones).
        /// </summary>
        private class PagingTree {
            public readonly ClientTable<T>.FilterNode Parent;
            /// <summary>
            /// Null until a query requests the count or a short fetch reveals it; pages that need
            /// the client total cannot report one before that.
            /// </summary>
            public int? _totalServerItemCount;
            /// <summary>
            /// IncludedEntities.Count minus ExcludedEntities.Count, kept current by the collection
            /// change handlers set up in the constructor.
            /// </summary>
            private int _clientItemCountChange;
            public readonly C1.Data.Util.ObservableSet<T> ExcludedEntities;
            public readonly ObservableCollection<T> IncludedEntities;
            private bool PassesFilter(T item) {
                return this.Parent.PassesFilter(item);
            }
            private ClientTable<T> Table {
                get {
                    return this.Parent.Parent.Table;
                }
            }
            private readonly Dictionary<ChildKey, ClientTable<T>.PageSizeNode> Children = new Dictionary<ChildKey, ClientTable<T>.PageSizeNode>();
            /// <summary>
            /// Page-size nodes are keyed by page size together with the sort order; two keys match
            /// only when their order keys are equal one by one.
            /// </summary>
            private struct ChildKey : IEquatable<ChildKey> {
                public int PageSize;
                public ReadOnlyCollection<IRemoteQueryOrderKey<T>> Order;
                public bool Equals(ChildKey other) {
                    return ((this.PageSize == other.PageSize) 
                                && this.Order.SequenceEqual(other.Order));
                }
                public override bool Equals(Object obj) {
                    return ((obj is ChildKey) 
                                && this.Equals(((ChildKey)(obj))));
                }
                public override int GetHashCode() {
                    return (this.PageSize 
                                ^ this.Order.GetSequenceHashCode());
                }
            }
            /// <summary>
            /// Seeds the included list with added entities and the excluded set with deleted
            /// entities, both limited to those passing the filter. It then subscribes so the count
            /// change follows every later edit.
            /// </summary>
            public PagingTree(ClientTable<T>.FilterNode parent) {
                this.Parent = parent;

                //
                // Init consistent values
                //
                this.IncludedEntities = new ObservableCollection<T>();
                foreach (var a in this.Table._addedEntities) {
                    if (this.PassesFilter(a)) {
                        this.IncludedEntities.Add(a);
                    }
                }
                this.ExcludedEntities = new C1.Data.Util.ObservableSet<T>(false);
                this.ExcludedEntities.UnionWith(this.Table._deletedEntities.Where(this.PassesFilter));

                //
                // Track changes
                //
                this.IncludedEntities.CollectionChanged += (_, __) => {
                    this.UpdateClientItemCountChange();
                };
                this.ExcludedEntities.Changed += delegate (object _, SourceChangeEventArgs<T> __) {
                    this.UpdateClientItemCountChange();
                };
                this.UpdateClientItemCountChange();
            }
            public bool IsEmpty {
                get {
                    return (this.Children.Count == 0);
                }
            }
            /// <summary>
            /// With create false, a missing key returns null instead of adding a node.
            /// </summary>
            public ClientTable<T>.PageSizeNode GetChild(int pageSize, ReadOnlyCollection<IRemoteQueryOrderKey<T>> order, bool create = true) {
                var key = default(ChildKey);
                key.PageSize = pageSize;
                key.Order = order;
                ClientTable<T>.PageSizeNode child;
                if ((this.Children.TryGetValue(key, out child) == false)) {
                    if (create == true) {
                        this.Children[key] = child = new ClientTable<T>.PageSizeNode(pageSize, order);
                    }
                }
                return child;
            }
            /// <summary>
            /// Iterates over a copy so empty page-size nodes can be removed during the loop. A
            /// predicate limits which nodes are invalidated, and it may have side effects, as in
            /// OnDeletedEntityRestored.
            /// </summary>
            internal void Invalidate(HashSet<T> items = null, Func<ClientTable<T>.PageSizeNode, bool> predicate = null) {
                foreach (var child in this.Children.ToList()) {
                    if (((predicate == null) 
                                || predicate(child.Value))) {
                        child.Value.Invalidate(items);
                        if (child.Value.IsEmpty) {
                            this.Children.Remove(child.Key);
                        }
                    }
                }
            }
            public int? TotalServerItemCount {
                get {
                    return this._totalServerItemCount;
                }
            }
            /// <summary>
            /// Equal values return early. Otherwise each page-size node drops pages past the new
            /// end and pushes the new client total to its loaded pages; TotalClientItemCount is
            /// non-null here because the server total was just set.
            /// </summary>
            public void UpdateTotalServerItemCount(int newValue) {
                var oldValue = this._totalServerItemCount;
                if ((this._totalServerItemCount == newValue)) {
                    return;
                }
                this._totalServerItemCount = newValue;
                foreach (var current in this.Children.Values) {
                    current.OnTotalServerItemCountChanged(oldValue, newValue);
                    current.OnTotalClientItemCountChanged(this.TotalClientItemCount.Value);
                }
            }
            /// <summary>
            /// Changing it pushes the new client total to every loaded page, but only once the
            /// server total is known.
            /// </summary>
            public int ClientItemCountChange {
                get {
                    return this._clientItemCountChange;
                }
                private set {
                    if ((this._clientItemCountChange == value)) {
                        return;
                    }
                    this._clientItemCountChange = value;
                    if ((this.TotalClientItemCount.HasValue == true)) {
                        foreach (var current in this.Children.Values) {
                            current.OnTotalClientItemCountChanged(this.TotalClientItemCount.Value);
                        }
                    }
                }
            }
            /// <summary>
            /// Example: server total 100, 2 added entities passing the filter and 1 deleted one
            /// give 100 + (2 - 1) = 101. An unknown server total gives null.
            /// </summary>
            public int? TotalClientItemCount {
                get {
                    var total = this.TotalServerItemCount;
                    var change = this.ClientItemCountChange;
                    if ((total.HasValue == false)) {
                        return default(int?);
                    }
                    return (total.GetValueOrDefault() + change);
                }
            }
            private void UpdateClientItemCountChange() {
                this.ClientItemCountChange = (this.IncludedEntities.Count - this.ExcludedEntities.Count);
            }
            /// <summary>
            /// Scans every loaded page of every page-size node; pages still loading are not
            /// checked.
            /// </summary>
            private bool Contains(T entity) {
                foreach (var child in this.Children.Values) {
                    foreach (var page in child.AllChildren()) {
                        if (((page.Loaded != null) 
                                    && page.Loaded.Result.Items.Contains(entity))) {
                            return true;
                        }
                    }
                }
                return false;
            }
            /// <summary>
            /// An entity that now passes is first taken back from the excluded set, and otherwise
            /// inserted into the pages unless a loaded page already holds it. One that now fails is
            /// dropped from the included list if it is there, and otherwise excluded from pages.
            /// </summary>
            internal void OnEntityModified(T entity) {
                if (this.PassesFilter(entity)) {
                    if (((this.TryIncludeExcluded(entity) == false) 
                                && (this.Contains(entity) == false))) {
                        this.Include(new[] {
                            entity
                        });
                    }
                }
                else {
                    if ((this.TryExcludeIncluded(entity) == false)) {
                        this.Exclude(entity);
                    }
                }
            }
            /// <summary>
            /// Excluded if a loaded page shows it or it would pass the filter; an entity neither
            /// shown nor matching does not affect the counts.
            /// </summary>
            internal void OnEntityDeleted(T entity) {
                if ((this.Contains(entity) 
                            || this.PassesFilter(entity))) {
                    this.Exclude(entity);
                }
            }
            /// <summary>
            /// Removes the entity from every page-size node and adds it to the excluded set;
            /// returns false when it was already excluded.
            /// </summary>
            internal bool Exclude(T entity) {
                foreach (var child in this.Children.Values) {
                    child.Exclude(entity);
                }
                return this.ExcludedEntities.Add(entity);
            }
            /// <summary>
            /// Returns false when the entity was not excluded; otherwise it is put back into each
            /// page-size node.
            /// </summary>
            internal bool TryIncludeExcluded(T entity) {
                if ((this.ExcludedEntities.Remove(entity) == false)) {
                    return false;
                }
                foreach (var child in this.Children.Values) {
                    child.Include(entity);
                }
                return true;
            }
            /// <summary>
            /// Calls Include on each page-size node and invalidates those that could not place the
            /// entity; returns whether any page-size node is left.
            /// </summary>
            internal bool OnDeletedEntityRestored(T entity) {
                this.Invalidate(null, p => (p.Include(entity) == false));
                return (this.IsEmpty == false);
            }
            /// <summary>
            /// The client total is read before the new entities are added to IncludedEntities,
            /// because page-size nodes need the old total to find the last page.
            /// </summary>
            internal void Include(T[] newEntities) {
                var totalClientItemCount = this.TotalClientItemCount;
                foreach (var entity in newEntities) {
                    this.IncludedEntities.Add(entity);
                }
                foreach (var child in this.Children.Values) {
                    child.OnNewEntitiesAdded(newEntities, totalClientItemCount);
                }
            }
            /// <summary>
            /// Returns false when the entity was not locally included; otherwise it is also removed
            /// from every page-size node's pages.
            /// </summary>
            internal bool TryExcludeIncluded(T entity) {
                if ((this.IncludedEntities.Remove(entity) == false)) {
                    return false;
                }
                foreach (var child in this.Children.Values) {
                    child.Exclude(entity);
                }
                return true;
            }
        }
        #endregion
        #region Page Size Node
        /// <summary>
        /// Caches pages of one size and sort order. Children are page nodes sorted by PageIndex;
        /// consecutive loaded pages are patched in place when entities come and go.
        /// </summary>
        private class PageSizeNode {
            public readonly int PageSize;
            public readonly ReadOnlyCollection<IRemoteQueryOrderKey<T>> Order;
            public bool IsEmpty {
                get {
                    return (this.Children.Count == 0);
                }
            }
            /// <summary>
            /// Kept sorted by PageIndex, since GetChild inserts at the binary-search position;
            /// Invalidate and GetDeletedItemCountBefore rely on that order.
            /// </summary>
            private readonly List<ClientTable<T>.PageIndexNode> Children = new List<ClientTable<T>.PageIndexNode>();
            public PageSizeNode(int pageSize, ReadOnlyCollection<IRemoteQueryOrderKey<T>> order) {
                this.PageSize = pageSize;
                this.Order = order;
            }
            /// <summary>
            /// A negative search result is the bitwise complement of the insertion point; a new
            /// page node is inserted there unless create is false.
            /// </summary>
            internal ClientTable<T>.PageIndexNode GetChild(int pageIndex, bool create = true) {
                var index = C1.LiveLinq.Algorithms.BinarySearch(this.Children, pageIndex, p => p.PageIndex);
                if ((index < 0)) {
                    if (create == false) {
                        return null;
                    }
                    index = ~index;
                    this.Children.Insert(index, new ClientTable<T>.PageIndexNode(pageIndex));
                }
                return this.Children[index];
            }
            internal IEnumerable<ClientTable<T>.PageIndexNode> AllChildren() {
                return this.Children;
            }
            internal void Invalidate(HashSet<T> items = null) {
                this.Invalidate(items, null, null);
            }
            /// <summary>
            /// Sums the excluded counts of cached pages with a lower index; PagedFetcher adds this
            /// to the page's server offset.
            /// </summary>
            internal int GetDeletedItemCountBefore(int pageIndex) {
                return this.Children.TakeWhile(p => (p.PageIndex < pageIndex)).Sum(p => p.ExcludedItemCount);
            }
            /// <summary>
            /// With an unknown old count nothing is cached against it. Otherwise pages from index
            /// min(old page count, new page count) - 1 onward are invalidated, since the end of the
            /// data moved.
            /// </summary>
            internal void OnTotalServerItemCountChanged(int? oldItemCount, int newItemCount) {
                //
                // If total server item count is not know, there is nothing to update
                //
                if ((oldItemCount.HasValue == false)) {
                    return;
                }

                var oldPageCount = Misc.CalcPageCount(oldItemCount.Value, this.PageSize);
                var newPageCount = Misc.CalcPageCount(newItemCount, this.PageSize);
                var pageIndex = (Math.Min(oldPageCount, newPageCount) - 1);
                this.Invalidate(null, pageIndex);
            }
            /// <summary>
            /// Only loaded pages get the new total; pages still loading receive it from
            /// PagedFetcher when they finish.
            /// </summary>
            internal void OnTotalClientItemCountChanged(int newValue) {
                foreach (var child in this.Children) {
                    if ((child.Loaded != null)) {
                        var result = child.Loaded.Result;
                        result.SetTotalItemCount(newValue);
                    }
                }
            }
            /// <summary>
            /// Finds, in sort order, the loaded page the entity belongs on and inserts it there,
            /// pushing overflow into following pages. Returns false when no loaded page can take
            /// it.
            /// </summary>
            internal bool Include(T entity) {
                //
                // Find last page the item may fit in
                //
                var comparer = new ComparerExtensions.CompositeComparer<T>(this.Order.Select(o => o.CreateComparer(CultureInfo.CurrentCulture)).ToArray());
                // Only pages with a loaded, non-empty result take part; each candidate keeps its
                // position in Children so the chosen page can be addressed there.
                var candidates = (from c in this.Children.Select((c, i) => new {
                    c = c,
                    i = i
                })
                                  where ((c.c.Loaded != null) 
                                              && c.c.Loaded.Result.Items.Any())
                                  select c).ToArray();
                var index = -1;
                var low = 0;
                var high = (candidates.Length - 1);
                while ((low <= high)) {
                    var pivot = ((low + high) / 2);
                    var items = candidates[pivot].c.Loaded.Result.Items;
                    var cmpFirst = comparer.Compare(entity, items.First());
                    var cmpLast = comparer.Compare(entity, items.Last());
                    // The entity fits a page when it sorts at or after the first item and before
                    // the last, or equal to the last while the page still has room.
                    if ((cmpFirst >= 0)) {
                        if (((cmpLast < 0) 
                                    || ((cmpLast == 0) 
                                    && (items.Count < this.PageSize)))) {
                            index = candidates[pivot].i;
                            break;
                        }
                    }
                    if ((low == high)) {
                        break;
                    }
                    // Searching left when the entity sorts before the pivot's first item; at the
                    // left end the first child is chosen, so items sorting before everything go to
                    // the first page.
                    if ((cmpFirst < 0)) {
                        if ((low == 0)) {
                            index = 0;
                            break;
                        }
                        high = pivot;
                    }
                    else {
                        low = (pivot + 1);
                    }
                }
                // No page brackets the entity, so the caller treats it as not placed.
                if ((index == -1)) {
                    return false;
                }

                //
                // Insert item and pass on excess items to the next pages
                //
                this.Children[index].ExcludedItemCount -= 1;
                do {
                    var items = this.Children[index].Loaded.Result.MutableItems;
                    var insertAt = C1.LiveLinq.Algorithms.BinarySearchForInsert(items, comparer, entity);
                    items.Insert(insertAt, entity);
                    index += 1;
                    if ((items.Count <= this.PageSize)) {
                        break;
                    }
                    entity = items[(items.Count - 1)];
                    items.RemoveAt((items.Count - 1));
                } while (((index < this.Children.Count) 
                            && ((this.Children[index].Loaded != null) 
                            && (this.Children[index].PageIndex == (this.Children[(index - 1)].PageIndex + 1)))));

                //
                // We will "lose" the last page, so we must refetch the last page
                //
                this.Invalidate(null, index);
                return true;
            }
            /// <summary>
            /// Removes the entity from the first page holding it and counts one exclusion there. It
            /// then refills the gap by shifting the first item of the next consecutive loaded page
            /// back, repeating down the chain. Returns whether any page held it.
            /// </summary>
            internal bool Exclude(T entity) {
                var exclusionFound = false;
                for (var i = 0; (i < this.Children.Count); i++) {
                    var child = this.Children[i];
                    if (child.Exclude(entity)) {
                        if ((exclusionFound == false)) {
                            child.ExcludedItemCount += 1;
                            exclusionFound = true;
                        }

                        //
                        // Move entity from the next page to fill empty spot
                        // in this node (if not last page)
                        //
                        var start = i;
                        if (((i + 1) < this.Children.Count)) {
                            var next = this.Children[(i + 1)];
                            if ((((next.PageIndex == (child.PageIndex + 1)) 
                                        && (next.Loaded != null)) 
                                        && next.Loaded.Result.Items.Any())) {
                                // The moved item becomes the entity to remove on the next
                                // iteration, so the following page loses it and in turn borrows
                                // from its successor.
                                entity = next.Loaded.Result.Items.First();
                                child.Loaded.Result.MutableItems.Add(entity);
                                continue;
                            }
                        }
                        else {
                            // On the last cached page, a page already short before the removal
                            // marks the end of the data and is not invalidated; only pages after
                            // it are.
                            if ((child.Loaded.Result.MutableItems.Count < (this.PageSize - 1))) {
                                start += 1;
                            }
                        }
                        this.Invalidate(null, start);
                        break;
                    }
                }
                return exclusionFound;
            }
            /// <summary>
            /// Appends new entities to the page that held the end of the old client total, until it
            /// is full; pages after it are left for refetching or other invalidation.
            /// </summary>
            internal void OnNewEntitiesAdded(T[] newItems, int? oldTotalClientItemCount) {
                //
                // If total server item count is not know, there is nothing to update
                //
                if ((oldTotalClientItemCount.HasValue == false)) {
                    return;
                }
                // The index of the page containing the last item under the old total.
                var fullPageCount = (Misc.CalcPageCount(oldTotalClientItemCount.Value, this.PageSize) - 1);

                //
                // Find and update last non-empty page
                //
                var last = default(ClientTable<T>.PageIndexNode);
                int i;
                for (i = (this.Children.Count - 1); (i >= 0); i--) {
                    var child = this.Children[i];
                    if ((child.PageIndex > fullPageCount)) {
                        continue;
                    }
                    else {
                        if ((child.PageIndex != fullPageCount)) {
                            break;
                        }
                        last = child;
                        break;
                    }
                }
                if (((last == null) 
                            || (last.Loaded == null))) {
                    return;
                }
                var lastItems = last.Loaded.Result.MutableItems;
                for (var j = 0; ((lastItems.Count < this.PageSize) && (j < newItems.Length)); j++) {
                    lastItems.Add(newItems[j]);
                }
            }
            /// <summary>
            /// Walks pages from the highest index down and stops below startPageIndex; the page at
            /// exceptPageIndex is skipped. Empty page nodes are removed. Returns true if any page
            /// dropped a loaded result.
            /// </summary>
            internal bool Invalidate(HashSet<T> items = null, int? startPageIndex = default(int?), int? exceptPageIndex = default(int?)) {
                var result = false;
                for (var i = (this.Children.Count - 1); (i >= 0); i--) {
                    var childNode = this.Children[i];
                    if ((childNode.PageIndex < startPageIndex.GetValueOrDefault()) 
                                && (startPageIndex.HasValue == true))
                                 {
                        break;
                    }
                    if (((childNode.PageIndex != exceptPageIndex.GetValueOrDefault()) 
                                || (exceptPageIndex.HasValue == false)))
                                 {
                        result |= childNode.Invalidate(items);
                        if (childNode.IsEmpty) {
                            this.Children.RemoveAt(i);
                        }
                    }
                }
                return result;
            }
        }
        #endregion
        #region Loading Node
        /// <summary>
        /// Keeps the one loaded result used for cache hits and the results still loading;
        /// PageIndexNode reuses it for a single page.
        /// </summary>
        private class LoadingNode {
            public ClientTable<T>.PropertyNode Loaded;
            public readonly LinkedList<ClientTable<T>.PropertyNode> Loading = new LinkedList<ClientTable<T>.PropertyNode>();
            public bool IsEmpty {
                get {
                    return ((this.Loaded == null) 
                                && (this.Loading.Count == 0));
                }
            }
            /// <summary>
            /// Each new result starts as a loading property node at the front of the list and is
            /// returned as a new consumer of that node.
            /// </summary>
            internal IClientQueryResult<T> AddResult(ClientTable<T>.MutableQueryResult result) {
                var node = this.Loading.AddFirst(new ClientTable<T>.PropertyNode(result.Query.IncludedProperties, result));
                // LinkedListNode.List is null once the node is removed, so calling free again is
                // harmless.
                Action free = () => {
                    if ((node.List != null)) {
                        node.List.Remove(node);
                    }
                };
                node.Value.Consumers.Canceled += free;
                // On success the result becomes the loaded one. If another was loaded, the
                // property sets are merged, with the newer result's items kept.
                result.Finished += () => {
                    free();
                    if ((result.State != QueryResultState.Success)) {
                        return;
                    }
                    var loaded = node.Value;
                    if ((this.Loaded == null)) {
                        this.Loaded = loaded;
                        return;
                    }
                    this.Loaded = new ClientTable<T>.PropertyNode(this.Loaded.Properties.Union(loaded.Properties), result);
                };
                return node.Value.Consumers.CreateConsumer();
            }
            /// <summary>
            /// Returns false when nothing is loaded, or when items are given and none of them is in
            /// the loaded list. Otherwise the loaded result is dropped and marked invalid; results
            /// still loading are untouched.
            /// </summary>
            internal bool Invalidate(HashSet<T> items) {
                if ((this.Loaded == null)) {
                    return false;
                }
                var loaded = this.Loaded.Result;
                if (((items != null) 
                            && (items.Overlaps(loaded.Items) == false))) {
                    return false;
                }

                this.Loaded = null;
                loaded.Invalidate();
                return true;
            }
            /// <summary>
            /// Edits the loaded result's list in place; with nothing loaded, Exclude returns false
            /// and Include does nothing.
            /// </summary>
            internal bool Exclude(T item) {
                return ((this.Loaded != null) 
                            && this.Loaded.Result.MutableItems.Remove(item));
            }
            internal void Include(T item) {
                if ((this.Loaded != null)) {
                    this.Loaded.Result.MutableItems.Add(item);
                }
            }
        }
        #endregion
        #region Page Index Node
        private class PageIndexNode : ClientTable<T>.LoadingNode {
            public readonly int PageIndex;
            /// <summary>
            /// Items of this page excluded locally. It rises on fetched exclusions and on removals
            /// and falls when Include inserts into the page; PagedFetcher and
            /// GetDeletedItemCountBefore read it.
            /// </summary>
            public int ExcludedItemCount;
            public PageIndexNode(int pageIndex) {
                this.PageIndex = pageIndex;
            }
        }
        #endregion
        #region Property Node
        /// <summary>
        /// A result together with the set of entity properties it was loaded with. Consumers lets
        /// several callers share one result.
        /// </summary>
        private class PropertyNode {
            public readonly ClientTable<T>.MutableQueryResult Result;
            public readonly ClientQueryResult.ManyConsumers<T> Consumers;
            public readonly HashSet<string> Properties;
            public PropertyNode(IEnumerable<string> properties, ClientTable<T>.MutableQueryResult result) {
                this.Result = result;
                this.Consumers = new ClientQueryResult.ManyConsumers<T>(this.Result);
                this.Properties = new HashSet<string>(properties);
            }
            /// <summary>
            /// A cached result serves a query only if it was loaded with at least every property
            /// the query includes.
            /// </summary>
            public bool Includes(IEnumerable<string> properties) {
                return this.Properties.IsSupersetOf(properties);
            }
        }
        #endregion
        #region Root Node
        /// <summary>
        /// Entry point of the cache tree. It owns the filter nodes, picks or creates nodes for
        /// requests, and routes changes of the added and deleted collections to every filter node.
        /// </summary>
        private class RootNode {
            public readonly ClientTable<T> Table;
            public readonly ClientTable<T>.FilterNode NonFilteringChild;
            /// <summary>
            /// New filter nodes are added at the front; the root's own unfiltered node is added
            /// first and stays at the end.
            /// </summary>
            private LinkedList<ClientTable<T>.FilterNode> _filters = new LinkedList<ClientTable<T>.FilterNode>();
            public RootNode(ClientTable<T> table) {
                this.Table = table;
                this.NonFilteringChild = this.CreateChild(Enumerable.Empty<IItemFilter<T>>());
                this._filters.AddLast(this.NonFilteringChild);
                this.Table._addedEntities.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnAddedEntitiesChanged);
                this.Table._deletedEntities.Changed += new EventHandler<SourceChangeEventArgs<T>>(this.OnDeletedEntitiesChanged);
            }
            /// <summary>
            /// A null query is treated as ClientQuery&lt;T&gt;.Empty. IgnoreCache skips the cache
            /// lookup but still records the new result in the tree.
            /// </summary>
            public IClientQueryResult<T> Request(ClientTableRequest<T> request) {
                var query = request.Query;
                if ((query == null)) {
                    query = ClientQuery<T>.Empty;
                }

                //
                // Maybe use cache?
                //
                IClientQueryResult<T> result = null;
                if ((request.IgnoreCache == false)) {
                    result = this.CheckCache(query);
                }

                //
                // Not cached; create new
                //
                if ((result == null)) {
                    result = this.ExecuteQuery(query);
                }
                return result;
            }
            /// <summary>
            /// Looks for a loaded or loading result that can answer the query, possibly after local
            /// filtering and paging, and derives a result from the first one found.
            /// </summary>
            private IClientQueryResult<T> CheckCache(ClientQuery<T> query) {
                var page = query.Page;

                //
                // Prepare list of possible filter nodes
                //
                IEnumerable<ClientTable<T>.FilterNode> filterNodes = ((query.Filters.Any() == false) && (page == null)) ? Sequence.Once(this.NonFilteringChild) : this._filters.Where(f => ((page == null) 
                            ? PredicateAnalysis.Includes(f.Filters, query.Filters) 
                            : PredicateAnalysis.Match(f.Filters, query.Filters)));
                // For a paged query, the matching page node is taken when it exists, without
                // creating one, alongside each node's unpaged results, which can be paged locally.
                // Missing page nodes leave null entries that are filtered out.
                var loadingNodes = filterNodes.SelectMany(f => {
                    var nodes = new ClientTable<T>.LoadingNode[2];
                    if (((page != null) 
                                && (page.PageSize > 0))) {
                        var pageSizeNode = f.GetPage(page.PageSize, page.Order, false);
                        if ((pageSizeNode != null)) {
                            nodes[0] = pageSizeNode.GetChild(page.PageIndex, false);
                        }
                    }
                    nodes[1] = f.NonFilteringChild;
                    return nodes;
                }).Where(p => (p != null)).ToList();
                // Loaded results are listed before loading ones; any of them must have been loaded
                // with every property the query includes.
                var possibleProperties = loadingNodes.Select(p => p.Loaded).Where(p => (p != null)).Union(loadingNodes.SelectMany(p => p.Loading)).Where(p => p.Includes(query.IncludedProperties));
                var match = possibleProperties.FirstOrDefault();
                if ((match == null)) {
                    return null;
                }
                return this.Derive(match, query);
            }
            /// <summary>
            /// Creates the filter node if needed and starts a plain or paged fetcher. The new
            /// result is registered as loading on the unpaged node or the page node.
            /// </summary>
            private IClientQueryResult<T> ExecuteQuery(ClientQuery<T> query) {
                var filterNode = this.GetChild(query.Filters);

                //
                // Use filter node to fetch
                //
                var loadingNode = default(ClientTable<T>.LoadingNode);
                var page = query.Page;
                ClientTable<T>.Fetcher fetcher;
                if ((page == null)) {
                    fetcher = new ClientTable<T>.Fetcher(query, this, filterNode);
                    loadingNode = filterNode.NonFilteringChild;
                }
                else {
                    var pageSizeNode = filterNode.GetPage(page.PageSize, page.Order);
                    var pageIndexNode = pageSizeNode.GetChild(page.PageIndex);

                    //
                    // Paged query
                    //
                    fetcher = new ClientTable<T>.PagedFetcher(query, this, filterNode, pageSizeNode, pageIndexNode);
                    loadingNode = pageIndexNode;
                }
                fetcher.Fetch();
                return loadingNode.AddResult(new ClientTable<T>.MutableQueryResult(query, fetcher.Result));
            }
            /// <summary>
            /// A cached result with the same filters and page is shared directly; otherwise a
            /// SubQueryResult filters and pages the cached items locally.
            /// </summary>
            private IClientQueryResult<T> Derive(ClientTable<T>.PropertyNode cache, ClientQuery<T> query) {
                //
                // Simple consumer?
                //
                var cachedQuery = cache.Result.Query;
                if ((cachedQuery.FiltersEqualTo(query.Filters) 
                            && object.Equals(cachedQuery.Page, query.Page))) {
                    return cache.Consumers.CreateConsumer();
                }

                //
                // Create sub query
                //
                return new ClientTable<T>.SubQueryResult(query, cache.Result, this);
            }
            /// <summary>
            /// An empty array is a subset of every set, so every filter node is notified; paths of
            /// two or more steps arrive through FilterNode.RegisterDependencies instead.
            /// </summary>
            internal void OnEntityModified(T entity, string[] modifiedProps) {
                foreach (var f in this._filters) {
                    if (f.DependencyTopPropertiesNames.IsSupersetOf(modifiedProps)) {
                        f.OnEntityModified(entity);
                    }
                }
            }
            /// <summary>
            /// An entity marked deleted is removed from results; one taken out of the deleted set
            /// is restored into them.
            /// </summary>
            private void OnDeletedEntitiesChanged(object sender, SourceChangeEventArgs<T> e) {
                //
                // Invalidate nodes
                //
                if ((e.ChangeType == SourceChangeType.Added)) {
                    foreach (var filterNode in this._filters) {
                        filterNode.OnEntityDeleted(e.Item);
                    }
                    return;
                }

                if ((e.ChangeType == SourceChangeType.Removed)) {
                    //
                    // If entity is detached it was just added before being
                    // marked 'deleted'. Thus, it may have been to some results
                    // set before beeing marked 'deleted', which makes it correct
                    // to show since it's unsubmitted.
                    //
                    if ((this.Table.GetEntityState(e.Item) == EntityState.Detached)) {
                        this.InvalidateNodesWithClientChanges();
                        return;
                    }
                    foreach (var filterNode in this._filters) {
                        filterNode.OnDeletedEntityRestored(e.Item);
                    }
                }
            }
            /// <summary>
            /// New entities are offered to every filter node. Removals and clears are handled
            /// below, with a clear reading the items saved in BeforeClearing.
            /// </summary>
            private void OnAddedEntitiesChanged(object sender, NotifyCollectionChangedEventArgs e) {
                //
                // New added
                //
                if ((e.Action == NotifyCollectionChangedAction.Add)) {
                    var newEntities = e.NewItems.Cast<T>();
                    foreach (var filterNode in this._filters) {
                        filterNode.OnNewEntitiesAdded(newEntities);
                    }
                    return;
                }
                var removedEntities = ((e.Action == NotifyCollectionChangedAction.Remove) 
                            ? e.OldItems.Cast<T>() 
                            : this.Table._addedEntities.BeforeClearing);
                // When any removed entity is now Unchanged, the cached paging figures cannot be
                // patched, so nodes with local changes are dropped instead of canceling each
                // entity.
                if ((removedEntities.Any(x => (this.Table.GetEntityState(x) == EntityState.Unchanged)) == true)) {
                    this.InvalidateNodesWithClientChanges();
                    return;
                }
                foreach (var filterNode in this._filters) {
                    filterNode.OnNewEntitiesCanceled(removedEntities);
                }
            }
            /// <summary>
            /// Paging trees with local inclusions or exclusions are detached from their filter
            /// node. The predicate then selects only filter nodes left empty, which Invalidate
            /// removes from the list.
            /// </summary>
            internal void InvalidateNodesWithClientChanges() {
                this.Invalidate(null, f => {
                    if ((f.Paging != null)) {
                        if (((f.Paging.IncludedEntities.Any() == true) 
                                    || (f.Paging.ExcludedEntities.Any() == true))) {
                            f.Paging = null;
                        }
                    }
                    return f.IsEmpty;
                });
            }
            /// <summary>
            /// Next is read before a node can be removed, so the walk continues after removal.
            /// Empty nodes other than the root's own are removed and their dependency registrations
            /// disposed.
            /// </summary>
            internal void Invalidate(HashSet<T> items = null, Func<ClientTable<T>.FilterNode, bool> predicate = null) {
                for (var filterNode = this._filters.First; (filterNode != null); ) {
                    var next = filterNode.Next;
                    if (((predicate == null) 
                                || predicate(filterNode.Value))) {
                        filterNode.Value.Invalidate(items);
                        if ((filterNode.Value.IsEmpty 
                                    && (filterNode.Value != this.NonFilteringChild))) {
                            this._filters.Remove(filterNode);
                            filterNode.Value.UnregisterDepenedencies();
                        }
                    }
                    filterNode = next;
                }
            }
            private ClientTable<T>.FilterNode CreateChild(IEnumerable<IItemFilter<T>> filters) {
                return new ClientTable<T>.FilterNode(this, filters);
            }
            /// <summary>
            /// Empty filters map to the root's own node. Otherwise an existing node whose filters
            /// match is reused, or a new one is added at the front with its dependencies
            /// registered.
            /// </summary>
            internal ClientTable<T>.FilterNode GetChild(IEnumerable<IItemFilter<T>> filters, bool create = true) {
                //
                // Use non-filtering child for empty query
                //
                if ((filters.Any() == false)) {
                    return this.NonFilteringChild;
                }
                var child = this._filters.FirstOrDefault(f => PredicateAnalysis.Match(filters, f.Filters));
                if ((child == null)) {
                    if (create) {
                        child = this.CreateChild(filters);
                        this._filters.AddFirst(child);
                        child.RegisterDependencies();
                    }
                }
                return child;
            }
        }
        #endregion
        #region Sub Query Result
        /// <summary>
        /// Result for a query answered from a cached result. If the cached result ends up canceled
        /// while this result is not itself canceling, the request is re-issued through the query
        /// tree and that result takes over.
        /// </summary>
        private class SubQueryResult : ClientQueryResult.Proxy<T> {
            private ClientTable<T>.RootNode _queryTree;
            private bool _isCanceling;
            public SubQueryResult(ClientQuery<T> query, IClientQueryResult<T> baseResult, ClientTable<T>.RootNode queryTree) : 
                    base(new SubQueryBehavior(query, baseResult)) {
                this._queryTree = queryTree;
            }
            protected override void OnFinished() {
                if (((this.Real.State == QueryResultState.Canceled) 
                            && (this._isCanceling == false))) {
                    // Replacing Real switches this proxy to a fresh request, so a consumer whose
                    // cached source went away still gets an answer.
                    this.Real = this._queryTree.Request(((ClientTableRequest<T>)(this.Query)));
                }
                else {
                    base.OnFinished();
                }
            }
            /// <summary>
            /// The flag lets OnFinished tell a cancel asked for by this result's consumer from one
            /// coming from the cached source; finally resets it even if the base cancel throws.
            /// </summary>
            public override void Cancel() {
                this._isCanceling = true;
                try {
                    base.Cancel();
                }
                finally {
                    this._isCanceling = false;
                }
            }
            /// <summary>
            /// Presents the cached result's items through a live view: filtered when the query's
            /// filters differ, and paged when the query has a page.
            /// </summary>
            private class SubQueryBehavior : ClientQueryResult.Proxy<T> {
                private int _totalItemCount;
                private ReadOnlyObservableCollection<T> _items;
                private ClientQuery<T> _query;
                public override int TotalItemCount {
                    get {
                        return this._totalItemCount;
                    }
                }
                public override ReadOnlyCollection<T> Items {
                    get {
                        return this._items;
                    }
                }
                public override event NotifyCollectionChangedEventHandler ItemsChanged {
                    add {
                        ((INotifyCollectionChanged)(this._items)).CollectionChanged += value;
                    }
                    remove {
                        ((INotifyCollectionChanged)(this._items)).CollectionChanged -= value;
                    }
                }
                public override ClientQuery<T> Query {
                    get {
                        return this._query;
                    }
                }
                /// <summary>
                /// The live view reflects later edits to the cached list. If the cached result has
                /// already finished, OnFinished runs now, since no later finish will arrive.
                /// </summary>
                public SubQueryBehavior(ClientQuery<T> query, IClientQueryResult<T> baseResult) : 
                        base(baseResult) {
                    this._query = query;
                    INotifyCollectionChanged filtered = ClientQueryResult.AsNotifyCollectionChanged(baseResult);
                    if ((query.FiltersEqualTo(baseResult.Query.Filters) == false)) {
                        filtered = CollectionExtensions.LiveWhere<T>(filtered, query.PassesFilter);
                    }
                    if ((query.Page != null)) {
                        filtered = CollectionExtensions.LivePage<T>(filtered, query.Page.PageSize, query.Page.PageIndex);
                    }
                    this._items = ((ReadOnlyObservableCollection<T>)(filtered));
                    if ((this.State != QueryResultState.Waiting)) {
                        this.OnFinished();
                    }
                }
                /// <summary>
                /// Returns early while _items is unassigned. On success the total counts what
                /// Query.Apply with false yields over the base items.
                /// </summary>
                protected override void OnFinished() {
                    if ((this._items == null)) {
                        return;
                    }
                    if ((this.State == QueryResultState.Success)) {
                        this._totalItemCount = this.Query.Apply(this.Real.Items, false).Count();
                    }
                    base.OnFinished();
                }
                /// <summary>
                /// Only a waiting result can be canceled; it is replaced by a canceled result for
                /// the same query.
                /// </summary>
                public override void Cancel() {
                    if ((this.State != QueryResultState.Waiting)) {
                        return;
                    }
                    this.Real = ClientQueryResult.CreateCanceled(this.Query);
                }
            }
        }
        #endregion
        /// <summary>
        /// Adds a way to announce a property change on a member as a Replaced change of the set.
        /// </summary>
        protected class CurrentEntitySet : C1.Data.Util.ObservableSet<T> {
            public CurrentEntitySet() : 
                    base(false) {
            }
            internal void TriggerModified(T entity, string propertyName) {
                this.OnChanged(entity, C1.LiveLinq.SourceChangeType.Replaced, propertyName);
            }
        }
        /// <summary>
        /// While Clear runs, BeforeClearing holds the removed items, so the Reset notification
        /// handler can see what was removed; clearing an empty collection raises nothing.
        /// </summary>
        protected class NewItemCollection : ObservableCollection<T> {
            public T[] BeforeClearing;
            protected override void ClearItems() {
                if ((this.Count == 0)) {
                    return;
                }
                // Captured before base.ClearItems raises its Reset notification, and set back to
                // null right after.
                this.BeforeClearing = this.Items.ToArray();
                base.ClearItems();
                this.BeforeClearing = null;
            }
        }
        /// <summary>
        /// Adapts a data view's add, delete and clear requests to table operations; new items come
        /// from the view's item factory, and ItemAddingOutput is not used.
        /// </summary>
        private class Updater : BaseDataView<T>.SourceUpdater {
            private ClientTable<T> _table;
            public Updater(BaseDataView<T> owner, ClientTable<T> table) : 
                    base(owner) {
                this._table = table;
            }
            public override bool CanAddNew {
                get {
                    return this._owner.ItemFactory.CanCreate;
                }
            }
            public override void AddNew(ItemAddingOutput output) {
                var item = this._owner.ItemFactory.Create();
                this._table.AddEntity(item);
            }
            public override bool CanDelete {
                get {
                    return true;
                }
            }
            public override void Delete(ViewRow row) {
                this._table.DeleteEntity(((T)(row.Value)));
            }
            public override bool CanClear {
                get {
                    return true;
                }
            }
            public override void Clear() {
                this._table.ClearEntities();
            }
        }
    }
}
