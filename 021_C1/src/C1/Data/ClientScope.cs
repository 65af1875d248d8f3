/*
 * Scopes a consumer's use of a client cache. The scope registers with the cache on construction
 * and unregisters on Dispose, tracks referenced entities and entity types, and caches one client
 * view per base query. AddRef and GetItems call CheckDisposed first, so a disposed scope throws
 * instead of adding references or views. The non-generic GetItems reaches the generic one through
 * a method found by reflection. RefreshNeeded collects handlers that Refresh invokes.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using C1.Data.ClientDb;
using C1.Data.ClientViews;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews.Relation;
#endregion
using SmartAssembly.Attributes;

namespace C1.Data
{
    public class ClientScope : IDisposable, IItemFactoryProvider
    {
        private bool _disposed;

        public ClientCacheBase ClientCache { get; private set; }

        private EntityReferenceTracker _entityTracker = new EntityReferenceTracker();
        /// <summary>
        /// Looked up by name once per instance; if GetItemsLateBound is renamed this becomes null
        /// and the non-generic GetItems fails.
        /// </summary>
        private MethodInfo _getItemsMethod = typeof(ClientScope).GetMethod("GetItemsLateBound", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Holds one view per base query, keyed by BaseQuery equality, so repeated requests for an
        /// equal query return the same view object.
        /// </summary>
        private Dictionary<BaseQuery, object> _views = new Dictionary<BaseQuery, object>();

        public ClientScope(ClientCacheBase clientCache)
        {
            Argument.NotNull(clientCache, "clientCache");

            ClientCache = clientCache;
            clientCache.AddScope(this);
        }

        public void Dispose()
        {
            _disposed = true;
            ClientCache.RemoveScope(this);
        }

        internal void CheckDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        internal EntityReferenceTracker EntityTracker
        {
            get { return _entityTracker; }
        }

        public void AddRef(object entity)
        {
            CheckDisposed();
            _entityTracker.AddRef(entity);
        }

        /// <summary>
        /// Unlike AddRef, this does not check disposal, so references can still be released after
        /// Dispose.
        /// </summary>
        public bool Release(object entity)
        {
            return _entityTracker.Release(entity);
        }

        public void AddRef(System.Type entityType)
        {
            CheckDisposed();
            _entityTracker.AddRef(entityType);
        }

        public bool Release(System.Type entityType)
        {
            return _entityTracker.Release(entityType);
        }

        internal virtual EntityRefBag CreateEntityRefBag(int maxPinCount = 5)
        {
            return new EntityRefBag(this, maxPinCount);
        }

        /// <summary>
        /// On a cache miss, builds a data-set view over the table's entities and then attaches the
        /// updater the table creates for that view. The updater needs the view, hence the separate
        /// assignment. The view is wrapped in a client view and the wrapper is cached. Later calls
        /// return the cached wrapper cast to ClientView&lt;T&gt;.
        /// </summary>
        internal ClientView<T> GetItems<T>(BaseQuery<T> baseQuery)
        {
            CheckDisposed();
            object rawView;
            if (!_views.TryGetValue(baseQuery, out rawView))
            {
                var table = ClientCache.Database.GetTable(baseQuery);
                var dataSetView = new BaseDataSetView<T>(table.Entities, false);
                dataSetView._updater = table.CreateViewUpdater(dataSetView);
                _views[baseQuery] = rawView = new BaseDataClientView<T>(this, table, dataSetView).Wrapper;
            }
            return (ClientView<T>)rawView;
        }

        [DoNotPrune, DoNotObfuscate]
        internal ClientView<T> GetItemsLateBound<T>(BaseQuery<T> baseQuery)
        {
            return GetItems(baseQuery);
        }

        /// <summary>
        /// Closes GetItemsLateBound over the query's runtime entity type and invokes it, so callers
        /// holding only an untyped BaseQuery reach the same view cache.
        /// </summary>
        internal IClientView GetItems(BaseQuery baseQuery)
        {
            var typedMethod = _getItemsMethod.MakeGenericMethod(baseQuery.EntityType);
            return (IClientView)typedMethod.Invoke(this, new object[] { baseQuery });
        }

        ItemFactory<T> IItemFactoryProvider.Provide<T>()
        {
            return ProvideItemFactory<T>();
        }

        /// <summary>
        /// Returns null here; the method is virtual, so a derived scope can supply a factory.
        /// </summary>
        internal virtual ItemFactory<T> ProvideItemFactory<T>()
        {
            return null;
        }

        internal void Refresh()
        {
            _refreshNeededHandler();
        }

        /// <summary>
        /// Handlers are combined and removed with a compare-exchange loop. Each pass builds a new
        /// delegate from the value it read and retries if another thread changed the field
        /// meanwhile, so concurrent subscriptions are not lost.
        /// </summary>
        internal event Action RefreshNeeded
        {
            add
            {
                Action oldHandler, newHandler;
                var handler = _refreshNeededHandler;
                do
                {
                    oldHandler = handler;
                    newHandler = (Action)Delegate.Combine(oldHandler, value);
                    handler = Interlocked.CompareExchange(ref _refreshNeededHandler, newHandler, oldHandler);
                }
                while (handler != oldHandler);
            }
            remove
            {
                Action oldHandler, newHandler;
                var handler = _refreshNeededHandler;
                do
                {
                    oldHandler = handler;
                    newHandler = (Action)Delegate.Remove(oldHandler, value);
                    handler = Interlocked.CompareExchange(ref _refreshNeededHandler, newHandler, oldHandler);
                }
                while (handler != oldHandler);
            }
        }
        /// <summary>
        /// Starts as a no-op delegate that no subscriber can remove, so Refresh can invoke the
        /// field without a null check.
        /// </summary>
        private Action _refreshNeededHandler = () => { };
    }
}
