using System;
using System.Collections.Generic;
using System.ComponentModel;
using C1.Data.ClientDb;
using C1.Data.Transactions;

namespace C1.Data
{
    /// <summary>
    /// The client-side cache of a data context: the database of cached tables, the scopes that
    /// use it, and saving and rejecting the changes made to the cached entities. A derived cache
    /// forwards these to its context.
    /// </summary>
    public abstract class ClientCacheBase : INotifyPropertyChanged
    {
        private ClientDatabase _database;
        private CacheEviction _eviction;
        private readonly List<ClientScope> _scopes = new List<ClientScope>();

        internal abstract object InternalContext { get; }

        internal abstract ClientScope CreateScopeCore();

        public ClientScope CreateScope()
        {
            return CreateScopeCore();
        }

        internal abstract CacheEviction CreateCacheEviction();

        internal abstract ClientDatabase CreateDatabase();

        internal abstract IDisposable SaveChangesCore(Action<Exception> callback);

        internal abstract void RejectChangesCore();

        internal abstract ITransactableSource CreateTransactableSource();

        internal ClientDatabase Database
        {
            get { return _database ?? (_database = CreateDatabase()); }
        }

        internal IEnumerable<ClientScope> Scopes
        {
            get { return _scopes; }
        }

        internal void AddScope(ClientScope scope)
        {
            _scopes.Add(scope);
        }

        /// <summary>
        /// The entities that only the removed scope kept are evicted from the cache.
        /// </summary>
        internal void RemoveScope(ClientScope scope)
        {
            if (!_scopes.Remove(scope))
                return;
            (_eviction ?? (_eviction = CreateCacheEviction())).PerformEviction();
        }

        /// <summary>
        /// While the context accepts or rejects changes, the cached tables are not synchronized
        /// entity by entity; they are repaired once when the returned scope is disposed.
        /// </summary>
        internal IDisposable AcceptingChanges()
        {
            return Database.BulkChanges();
        }

        internal void RejectChanges()
        {
            RejectChangesCore();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, e);
        }
    }
}
