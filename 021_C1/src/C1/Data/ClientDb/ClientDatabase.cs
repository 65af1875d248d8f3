/*
 * Keeps a registry of entity types and of the query-bound tables over them, and creates each one
 * on first request through abstract factory hooks that a derived database supplies. Each entity
 * type, after proxy stripping, maps to one table group, and each base query maps to one table,
 * which is also added to its type's group. GetTable goes through GetTableGroup, which reaches the
 * generic CreateTableGroup by reflection so that a runtime Type can drive the generic factory. A
 * nesting counter shared with BulkChanges suspends synchronization, and closing the outermost
 * scope runs Repair over all tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using C1.Data.ClientDb.Events;
using C1.Data.ClientDb.Metadata;
using C1.LiveLinq.Utils;
using SmartAssembly.Attributes;

namespace C1.Data.ClientDb
{
    /// <summary>
    /// Derived databases implement three hooks: create a group for T, create a table for a group
    /// and base query, and invalidate cached query results for given entities.
    /// </summary>
    internal abstract class ClientDatabase : IDisposable, IRepairable, IClientMetadataWorkspace
    {
        protected abstract ClientTableGroup<T> CreateTableGroupCore<T>();
        protected abstract ClientTable<T> CreateTable<T>(ClientTableGroup<T> tableGroup, BaseQuery<T> baseQuery);
        public abstract void InvalidateQueriesFor(IList<object> entities);

        protected IEnumerable<ClientTableGroup> TableGroups
        {
            get { return _tableGroups.Values; }
        }

        /// <summary>
        /// Keyed by the type returned from StripProxyType, so a proxy subclass shares its entity's
        /// group; only GetTableGroup writes here.
        /// </summary>
        private Dictionary<Type, ClientTableGroup> _tableGroups = new Dictionary<Type, ClientTableGroup>();
        /// <summary>
        /// Keyed by base query, so equal queries resolve to the same table; GetTable reads this map
        /// but does not write to it directly.
        /// </summary>
        internal Dictionary<BaseQuery, ClientTable> _tables = new Dictionary<BaseQuery, ClientTable>();

        public IEnumerable<ClientTable> Tables
        {
            get { return _tables.Values; }
        }

        public bool IsDisposed
        {
            get; private set;
        }

        /// <summary>
        /// The flag is set before the groups are torn down, so any call that checks it during
        /// teardown already sees the database as disposed.
        /// </summary>
        public virtual void Dispose()
        {
            IsDisposed = true;
            foreach (ClientTableGroup tableGroup in TableGroups)
                tableGroup.Dispose();
        }

        internal void CheckDisposed()
        {
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().Name);
        }

        /// <summary>
        /// Nesting depth of open BulkChanges scopes; IsSyncSuspended is true while it is above
        /// zero.
        /// </summary>
        private int _suspendSync;

        /// <summary>
        /// GetTableGroup reaches this through _methodCreateTableGroup, which looks it up by name
        /// with non-public instance binding, so its name and visibility must stay as they are.
        /// </summary>
        [DoNotPrune]
        [DoNotObfuscate]
        internal ClientTableGroup<T> CreateTableGroup<T>()
        {
            return CreateTableGroupCore<T>();
        }

        /// <summary>
        /// Looked up once; MakeGenericMethod closes it over a runtime Type so the generic factory
        /// can be called without knowing T at compile time.
        /// </summary>
        static readonly MethodInfo _methodCreateTableGroup = typeof(ClientDatabase).GetMethod("CreateTableGroup", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// Returns null for a type that is not a valid entity, and also when no group exists yet
        /// and create is false.
        /// </summary>
        internal ClientTableGroup GetTableGroup(Type clrType, bool create = true)
        {
            // Strip proxy type
            clrType = StripProxyType(clrType);

            // Exit if this server type is not a valid poco entity type
            if (!IsValidEntityType(clrType))
                return null;

            // Lookup or create table grups
            ClientTableGroup tableGroup;
            if (!_tableGroups.TryGetValue(clrType, out tableGroup))
                if (create)
                {
                    // Reflection Invoke wraps any exception thrown by the factory in a
                    // TargetInvocationException.
                    tableGroup = (ClientTableGroup)_methodCreateTableGroup.MakeGenericMethod(clrType).Invoke(this, null);
                    _tableGroups[clrType] = tableGroup;
                }
            return tableGroup;
        }

        /// <summary>
        /// Gets a value indicating whether the specified type is a valid entity type.
        /// </summary>
        /// <param name="clrType"></param>
        /// <returns></returns>
        public virtual bool IsValidEntityType(Type clrType)
        {
            // An int, a struct or a class from this library's own assembly is rejected, while a
            // user class from another assembly passes.
            return !clrType.IsPrimitive 
                && !clrType.IsValueType
                && clrType.Assembly != typeof(ClientDatabase).Assembly;
        }

        /// <summary>
        /// Allows derived types to substitute any type for type of the entity.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        protected virtual Type StripProxyType(Type type)
        {
            return type;
        }

        [DoNotPrune, DoNotObfuscate]
        public ClientEntityType GetEntityType(Type clrType)
        {
            // The type is validated here first, so an invalid type yields null instead of a
            // dereference of the null group that GetTableGroup would return.
            clrType = StripProxyType(clrType);
            if (!IsValidEntityType(clrType))
                return null;
            return GetTableGroup(clrType).EntityType;
        }

        /// <summary>
        /// Returns the table cached for baseQuery and on first use creates the type's group and
        /// then the table; throws if disposed or if T is not a valid entity type.
        /// </summary>
        public ClientTable<T> GetTable<T>(BaseQuery<T> baseQuery)
        {
            CheckDisposed();

            if (!IsValidEntityType(typeof(T)))
                throw new InvalidOperationException(EMData.ClientDb_InvalidEntityType.InvariantFormat(typeof(T)));

            ClientTable cache;
            if (!_tables.TryGetValue(baseQuery, out cache))
            {
                // Lookup table group
                var tableGroup = (ClientTableGroup<T>)GetTableGroup(typeof(T));

                // Lookup cache again - derived methods can call GetTable
                if (!_tables.TryGetValue(baseQuery, out cache))
                {
                    // Create new cache
                    cache = CreateTable(tableGroup, baseQuery);
                    tableGroup.AddTable(cache);
                }
            }
            // The cast holds because a table stored under a BaseQuery<T> is created for T.
            return (ClientTable<T>)cache;
        }

        public IEnumerable<ClientTable> FindTables(Type entityType)
        {
            // Strips proxies the same way as GetTableGroup but never creates a group, so a type
            // never seen before yields an empty sequence.
            entityType = StripProxyType(entityType);
            ClientTableGroup tableGroup;
            if (_tableGroups.TryGetValue(entityType, out tableGroup))
                return tableGroup.Tables;
            return Enumerable.Empty<ClientTable>();
        }

        internal bool IsSyncSuspended
        {
            get { return _suspendSync > 0; }
        }

        /// <summary>
        /// The returned disposable runs Repair only when it closes the outermost scope, then
        /// decrements in finally so a failing Repair still unwinds the count. Example: two nested
        /// scopes bring the depth to 2; closing the inner one drops it to 1, and closing the outer
        /// one repairs and drops it to 0.
        /// </summary>
        internal IDisposable BulkChanges()
        {
            _suspendSync++;

            return Disposable.Create(() =>
                {
                    try
                    {
                        // Repair runs while the counter is still 1, so change handlers that check
                        // IsSyncSuspended stay quiet during it.
                        if (_suspendSync == 1)
                            Repair();
                    }
                    finally 
                    {
                        _suspendSync--;
                    }
                    return;
                });
        }

        /// <summary>
        /// Throws after disposal, unlike InvalidateAllQueries, which silently returns.
        /// </summary>
        public virtual void Repair()
        {
            CheckDisposed();
            foreach (var table in Tables)
                table.Repair();
        }

        internal void InvalidateAllQueries()
        {
            if (IsDisposed)
                return;

            foreach (var cache in Tables)
                cache.InvalidateAllQueries();
        }

        /// <summary>
        /// Registers a callback on the group of the next property's declaring type and recurses one
        /// step further while more properties remain. Example: for path A.B then B.C with startAt
        /// 0, the callback registered for C on the B group receives an object and reports every
        /// loaded A whose B equals or contains it. Disposing the result removes every registered
        /// dependency.
        /// </summary>
        public IDisposable RegisterDependent(ClientEntityProperty[] propertyPath, Action<object> onChanged, int startAt = 0)
        {
            var prop = propertyPath[startAt];
            var tableGroup = GetTableGroup(prop.ClrDeclaringType);

            // Entities whose property is not loaded are skipped; a collection value is searched
            // for x, and any other value is compared with Equals.
            Action<object> managePrimitiveSeq = x =>
            {
                foreach (var item in (IEnumerable)tableGroup)
                    if (prop.IsLoaded(item))
                    {
                        var value = prop.GetValue(item);
                        var seq = value as IEnumerable;
                        if (prop.IsCollection && seq != null)
                        {
                            if (seq.Cast<object>().Contains(x))
                                onChanged(item);
                        }
                        else if (Equals(x, value))
                            onChanged(item);
                    }
            };

            var prop2 = propertyPath[startAt + 1];
            IDisposable disposable = GetTableGroup(prop2.ClrDeclaringType).AddDependency(prop2.Name,
                managePrimitiveSeq);
            // Recursion passes this level's callback as onChanged, so a change found deeper is
            // turned back into owners at this level.
            if (startAt + 2 < propertyPath.Length)
                disposable = Disposable.Concat(disposable, RegisterDependent(propertyPath, managePrimitiveSeq, startAt + 1));
            return disposable;
        }
    }
}
