/*
 * Binds the client database to a RIA Services domain context: each entity type gets a group over
 * the context's entity set, and each entity query gets a table tracking which entities belong to
 * it. At construction every public parameterless method of the context that returns an
 * EntityQuery<T> is invoked by reflection to create a table. A group listens to collection changes
 * on its entity set and forwards adds and removes to its tables, which keep current, added and
 * deleted entity sets; repair rebuilds those from the entity set and the container's change set. A
 * fetch counter raises IsFetchingChanged only when fetching starts or stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel.DomainServices.Client;
using C1.Data.ClientDb;
using C1.Data.ClientDb.Metadata;
using C1.LiveLinq.Threading;
using C1.LiveLinq.Utils;
using SmartAssembly.Attributes;
using EntityState = System.ServiceModel.DomainServices.Client.EntityState;
using C1;

namespace FennoRa.Data.RiaServices
{
    internal class RiaDatabase : ClientDatabase
    {
        public DomainContext Context { get; private set; }

        /// <summary>
        /// Context must be set before discovery, because each discovered query method is invoked on
        /// it.
        /// </summary>
        public RiaDatabase(DomainContext context)
        {
            Context = context;

            DiscoverParameterlessQueries();
        }

        /// <summary>
        /// AddTableFromEntityQueryMethod is found by name because its type argument is known only
        /// at runtime, from each method's return type. Example: a parameterless method returning
        /// EntityQuery&lt;Order&gt; leads to a call of AddTableFromEntityQueryMethod&lt;Order&gt;.
        /// </summary>
        void DiscoverParameterlessQueries()
        {
            var addQueryMethod = GetType().GetMethod("AddTableFromEntityQueryMethod",
                BindingFlags.NonPublic | BindingFlags.Instance);

            var methods = Context.GetType().GetMethods();
            foreach (var method in methods)
            {
                // Abstract methods and methods with parameters are skipped, because the query is
                // produced by invoking the method with no arguments.
                if (
                    method.ReturnType.IsOfGenericType(typeof(EntityQuery<>)) &&
                    !method.GetParameters().Any() &&
                    !method.IsAbstract
                    )
                {
                    var entityType = method.ReturnType.GetGenericArguments().Single();
                    var mt = addQueryMethod.MakeGenericMethod(entityType);
                    mt.Invoke(this, new object[] { method });
                }
            }
        }

        /// <summary>
        /// The query is wrapped in SafeEntityQuery and RiaBaseQuery, and GetTable then returns the
        /// existing table for it or creates one.
        /// </summary>
        [DoNotPrune, DoNotObfuscate]
        internal ClientTable<T> AddTableFromEntityQueryMethod<T>(MethodInfo method)
            where T : Entity
        {
            var query = (EntityQuery<T>)method.Invoke(Context, null);
            var baseQuery = new RiaBaseQuery<T>(this, new SafeEntityQuery<T>(query));
            return GetTable(baseQuery);
        }


        /// <summary>
        /// After the base class disposes the groups, each table is disposed as well.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            foreach (IDisposable tableGroup in Tables)
                tableGroup.Dispose();
        }

        EntitySet<T> GetEntitySet<T>() where T : Entity
        {
            return Context.EntityContainer.GetEntitySet<T>();
        }

        /// <summary>
        /// Replaces the base rule entirely: only subclasses of Entity qualify, so Entity itself is
        /// rejected.
        /// </summary>
        public override bool IsValidEntityType(Type clrType)
        {
            return clrType.IsSubclassOf(typeof(Entity));
        }

        protected override ClientTableGroup<T> CreateTableGroupCore<T>()
        {
            // Single throws if the container holds no entity set for exactly T, or more than one.
            var entitySet = Context.EntityContainer.EntitySets.Single(es => es.EntityType == typeof(T));
            // The group type is closed over T at runtime because RiaTableGroup requires T :
            // Entity, a constraint the base hook's T does not carry.
            var tableGroupType = typeof(RiaTableGroup<>).MakeGenericType(typeof(T));
            return tableGroupType.CreateInstance<ClientTableGroup<T>>(this, new RiaEntityType(typeof(T), this), entitySet);
        }

        protected override ClientTable<T> CreateTable<T>(ClientTableGroup<T> tableGroup, BaseQuery<T> baseQuery)
        {
            // Closed at runtime for the same reason; the group and base query passed in have to be
            // a RiaTableGroup and a RiaBaseQuery for the RiaTable constructor to accept them.
            var cacheType = typeof(RiaTable<>).MakeGenericType(typeof(T));
            return cacheType.CreateInstance<ClientTable<T>>(tableGroup, baseQuery);
        }

        /// <summary>
        /// Base repair refreshes every table; the group repair that follows restarts change
        /// listening and repairs the group's tables again.
        /// </summary>
        public override void Repair()
        {
            base.Repair();
            foreach (IRepairable tableGroup in TableGroups)
                tableGroup.Repair();
        }

        /// <summary>
        /// A group join pairs every table with the entities whose exact runtime type equals its
        /// entity type, so a table with no match still receives an empty sequence. Example: two
        /// Order entities and one Customer give each Order table a sequence of two and each table
        /// of another type an empty one.
        /// </summary>
        public override void InvalidateQueriesFor(IList<object> entities)
        {
            if (IsDisposed)
                return;

            var cacheGroups =
                from cache in Tables
                join entity in entities on cache.EntityType.ClrType equals entity.GetType()
                    into g
                select new { cache, items = g.AsEnumerable() };

            foreach (var x in cacheGroups)
                x.cache.InvalidateQueriesFor(x.items);
        }

        /// <summary>
        /// Number of open MarkFetch scopes.
        /// </summary>
        private int _fetchCount;

        /// <summary>
        /// Gets a value indicating whether the LiveLinq engine is currently issuing
        /// API calls to the server.
        /// </summary>
        public bool IsFetching
        {
            get { return _fetchCount > 0; }
        }

        /// <summary>
        /// Indicates that the value of IsFetching has changed.
        /// </summary>
        public event Action IsFetchingChanged = () => { };

        /// <summary>
        /// The event fires only when the count moves between 0 and 1; nested fetches just change
        /// the count. Example: for two overlapping fetches it fires when the first starts and when
        /// the last one ends.
        /// </summary>
        internal IDisposable MarkFetch()
        {
            var wasFetching = IsFetching;
            _fetchCount++;
            if (wasFetching != IsFetching)
                IsFetchingChanged();

            return Disposable.Create(() =>
                {
                    wasFetching = IsFetching;
                    _fetchCount--;
                    if (wasFetching != IsFetching)
                        IsFetchingChanged();
                    return;
                });
        }

        #region RiaCache RiaTable RiaTableGroup

        /// <summary>
        /// Tracks which entities of the group's entity set belong to one query and keeps the
        /// current, added and deleted sets in step with changes forwarded by the group.
        /// </summary>
        internal class RiaTable<T> : ClientTable<T>, IRiaTable where T : Entity
        {
            public new RiaTableGroup<T> Group
            {
                get { return (RiaTableGroup<T>)base.Group; }
            }

            private EntitySet<T> EntitySet
            {
                get { return Group.EntitySet; }
            }

            /// <summary>
            /// Root of the tree built by DetectIncludedPropertyPaths; its own property is null and
            /// only its children are exposed.
            /// </summary>
            private IncludedProperty _includedPropertiesRoot = new IncludedProperty(null);

            public RiaTable(RiaTableGroup<T> group, RiaBaseQuery<T> baseQuery)
                : base(group, baseQuery)
            {
                // Aligns the tracked sets with the entity set and its pending changes as soon as
                // the table exists.
                Repair();
            }

            /// <summary>
            /// Only results that are neither current nor deleted are added, so an entity deleted
            /// locally is not brought back by a load and existing ones are not added twice.
            /// </summary>
            internal void OnQueryLoaded(IEnumerable<T> result)
            {
                if (IsDisposed)
                    return;

                foreach (var item in result.Except(_currentEntities.Concat(_deletedEntities)))
                    _currentEntities.Add(item);
            }

            /// <summary>
            /// Add of a New entity marks it current and added; add of any other entity restores it
            /// only if it was tracked as deleted, so an unrelated attach does not join this query.
            /// On remove, an entity that was not added here is recorded as deleted when its state
            /// is Deleted, while a removed new entity simply drops out. Other actions are ignored
            /// here.
            /// </summary>
            internal void ProcessChange(System.Collections.Specialized.NotifyCollectionChangedEventArgs change)
            {
                // a change can only result in more entities being included, or less entities being included

                if (change.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                    foreach (T entity in change.NewItems)
                        if (entity.EntityState == EntityState.New)
                        {
                            _currentEntities.Add(entity);
                            _addedEntities.Add(entity);
                        }
                        else
                        {
                            if (_deletedEntities.Remove(entity))
                                _currentEntities.Add(entity);
                        }
                else if (change.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
                    foreach (T entity in change.OldItems)
                    {
                        _currentEntities.Remove(entity);
                        if (!_addedEntities.Remove(entity))
                            if (GetEntityState(entity) == C1.Data.ClientDb.EntityState.Deleted)
                                _deletedEntities.Add(entity);
                    }
            }

            /// <summary>
            /// Runs on the trampoline: current entities are narrowed to those still in the entity
            /// set, and the deleted and added sets are synced with the container's change set
            /// filtered to T.
            /// </summary>
            public override void Repair()
            {
                CheckDisposed();

                Trampoline.Current.EnsureRunning(() =>
                {
                    // changes at EntitySet level can be picked up by enumerating
                    _currentEntities.IntersectWith(EntitySet);

                    // obtain changes for this entity type
                    var changes = EntitySet.EntityContainer.GetChanges();

                    _deletedEntities.SyncOnce(changes.RemovedEntities.OfType<T>());

                    _addedEntities.SyncOnce(changes.AddedEntities.OfType<T>());
                });
            }

            /// <summary>
            /// When the entity is absent, adding it raises a collection change that the group
            /// passes to ProcessChange; when it is already present no change is raised, so both
            /// sets are updated directly.
            /// </summary>
            protected override void AddEntityCore(T entity)
            {
                // for RIA, entity will only be in the context when attached
                // but Load will always remove duplicates, we need to check explicitly here.

                if (!EntitySet.Contains(entity))
                    EntitySet.Add(entity);
                else
                {
                    _currentEntities.Add(entity);
                    _addedEntities.Add(entity);
                }
            }

            protected override void DeleteEntityCore(T entity)
            {
                EntitySet.Remove(entity);
            }

            /// <summary>
            /// Iterates a copy because each Remove can alter _currentEntities through the change
            /// handler during the loop.
            /// </summary>
            protected override void ClearEntitiesCore()
            {
                foreach (var entity in _currentEntities.ToList())
                    EntitySet.Remove(entity);
            }

            /// <summary>
            /// Maps RIA states one to one, with New becoming Added and Unmodified becoming
            /// Unchanged; any other value throws.
            /// </summary>
            internal override C1.Data.ClientDb.EntityState GetEntityState(T entity)
            {
                switch (entity.EntityState)
                {
                    case EntityState.Deleted:
                        return C1.Data.ClientDb.EntityState.Deleted;
                    case EntityState.Detached:
                        return C1.Data.ClientDb.EntityState.Detached;
                    case EntityState.Modified:
                        return C1.Data.ClientDb.EntityState.Modified;
                    case EntityState.New:
                        return C1.Data.ClientDb.EntityState.Added;
                    case EntityState.Unmodified:
                        return C1.Data.ClientDb.EntityState.Unchanged;
                    default:
                        throw new InternalException();
                }
            }

            internal override void Attach(T entity)
            {
                Group.Attach(entity);
            }

            internal override void Detach(T entity)
            {
                Group.Detach(entity);
            }

            /// <summary>
            /// Indexes the included entities by type and identity, then walks the navigation
            /// properties from each root entity and adds to the IncludedProperty tree every
            /// property whose value resolves to an included entity. A reference is matched by
            /// looking up its key value in the index; a collection gathers the included entities
            /// whose key value equals the owner's identity. The processed set visits each entity
            /// once, which stops cycles.
            /// </summary>
            internal void DetectIncludedPropertyPaths(IEnumerable<Entity> entities, IEnumerable<Entity> includedEntities)
            {
                var includedIndex = new C1.LiveLinq.DataStructures.Dictionary<Type, object, Entity>();
                foreach (var e in includedEntities)
                    includedIndex[e.GetType(), e.GetIdentity()] = e;

                // With nothing included, no path can be found.
                if (includedIndex.Count == 0)
                    return;

                var processed = new HashSet<Entity>();

                // Declared as null first so that the two lambdas can call each other recursively.
                Action<Entity, ClientEntityType, IncludedProperty> process = null;

                Action<IEnumerable<Entity>, ClientEntityType, IncludedProperty> processMany = null;

                process = (entity, type, index) =>
                {
                    if (entity == null || !processed.Add(entity))
                        return;

                    foreach (RiaEntityProperty ep in type.NavigationProperties)
                    {
                        var navPropKey = ep.NavigationPropertyKey;
                        // A collection property is looked up under its element type, and a
                        // reference property under its property type.
                        var closedType = !ep.IsCollection ? ep.ClrPropertyType : ep.ClrElementType;

                        Dictionary<object, Entity> includedPerType;
                        if (!includedIndex.TryGetValue(closedType, out includedPerType))
                            continue;

                        object value;
                        if (!ep.IsCollection)
                        {
                            var key = navPropKey.GetValue(entity);
                            Entity found;
                            if (!includedPerType.TryGetValue(key, out found))
                                continue;

                            value = found;
                        }
                        else
                        {
                            var key = entity.GetIdentity();
                            // Scans every included entity of the element type, so n owners and m
                            // included children cost n times m key comparisons.
                            var found = includedPerType.Values.Where(x => Equals(navPropKey.GetValue(x), key)).ToArray();
                            if (found.Length == 0)
                                continue;

                            value = found;
                        }

                        IncludedProperty childIndex;
                        // Children are keyed by property, so the same path reached from many
                        // entities shares one node.
                        if (!index.Children.TryGetValue(ep, out childIndex))
                            index.Children[ep] = childIndex = new IncludedProperty(ep);

                        var childTableType = Database.GetEntityType(closedType);
                        if (value is Entity)
                            process((Entity)value, childTableType, childIndex);
                        else
                            processMany((IEnumerable<Entity>)value, childTableType, childIndex);
                    }
                };

                processMany = (entites, type, index) =>
                {
                    // A type without navigation properties is skipped as a whole, since process
                    // would find nothing to follow.
                    if (type.NavigationProperties.Any())
                        foreach (var entity in entites)
                            process(entity, type, index);
                };

                processMany(entities, Group.EntityType, _includedPropertiesRoot);
            }

            /// <summary>
            /// Only top-level paths; deeper levels hang off each node's Children.
            /// </summary>
            public IEnumerable<IncludedProperty> IncludedProperties
            {
                get { return _includedPropertiesRoot.Children.Select(x => x.Value); }
            }
        }

        /// <summary>
        /// Owns the CollectionChanged subscription on its entity set and the listener on each
        /// entity, and passes set changes on to its tables.
        /// </summary>
        internal class RiaTableGroup<T> : ClientTableGroup<T>, IRepairable where T : Entity
        {
            /// <summary>
            /// Unsubscribes before base disposal so the entity set no longer calls into a disposed
            /// group.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                System.Collections.Specialized.INotifyCollectionChanged collection = EntitySet;
                collection.CollectionChanged -= OnEntityChanged;

                base.Dispose(disposing);
            }

            public EntitySet<T> EntitySet { get; private set; }

            public RiaTableGroup(RiaDatabase db, RiaEntityType type, EntitySet<T> eset) : base(db, type)
            {
                EntitySet = eset;

                // subscribe to entity collection changes
                ((System.Collections.Specialized.INotifyCollectionChanged)EntitySet).CollectionChanged += OnEntityChanged;
                Repair();
            }

            /// <summary>
            /// Clears the listener and rebuilds it from the current set contents, then repairs each
            /// table; also used for Reset notifications, which carry no item lists.
            /// </summary>
            public void Repair()
            {
                // start listening to existing items
                Listener.Clear();
                foreach (var entity in EntitySet)
                    Listener.StartListening(entity);

                foreach (var cache in Tables)
                    cache.Repair();
            }

            void OnEntityChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                // Changes made inside a bulk scope are ignored here; closing the outermost scope
                // repairs everything through the database.
                if (Database.IsSyncSuspended || IsDisposed)
                    return;

                Trampoline.Current.EnsureRunning(() =>
                {
                    // sync existing items

                    if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                        foreach (T entity in e.NewItems)
                            Listener.StartListening(entity);
                    else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
                        foreach (T entity in e.OldItems)
                            Listener.StopListening(entity);
                    else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
                    {
                        // Reset gives no items, so the group rebuilds from scratch and
                        // ProcessChange is skipped.
                        Repair();
                        return;
                    }

                    // sync added/removed collections
                    foreach (RiaTable<T> table in Tables)
                        table.ProcessChange(e);
                });
            }

            protected override IEnumerable<T> EnumerateAll()
            {
                return EntitySet.Cast<T>();
            }

            /// <summary>
            /// Only a table whose query takes no parameters can serve as the default table for this
            /// type.
            /// </summary>
            internal override bool CanBeDefaultTable(ClientTable<T> table)
            {
                var riaCache = (RiaBaseQuery<T>)table.BaseQuery;
                return !riaCache.HasParameters;
            }

            internal void Attach(T entity)
            {
                EntitySet.Attach(entity);
            }

            internal void Detach(T entity)
            {
                EntitySet.Detach(entity);
            }
        }

        #endregion
    }
}
