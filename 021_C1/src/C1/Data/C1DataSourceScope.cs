/*
 * Coordinates a data source's initialization, its client cache and scope, and its save, reject,
 * load and refresh operations across every view source. The context is created lazily, by the
 * outermost EndInit or by any read of ObjectContext, ClientCache or ClientScope. That step
 * resolves the context type, from the Type or else by name in the application assembly, and asks
 * the subclass for that type's global cache. Assigning ClientCache swaps the scope, detaches and
 * re-attaches the view sources' base views, and routes the scope's refresh notifications to
 * Refresh. SaveChanges commits pending edits, raises SavingChanges, then tracks the save until its
 * callback raises SavedChanges.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using C1.Data.DataSource;
using C1.LiveLinq.Threading;
using C1.LiveLinq.Utils;
using System.Reflection;
using C1.Data.Util;
using SmartAssembly.Attributes;

namespace C1.Data
{
    [DoNotObfuscate]
    internal abstract class C1DataSourceScope
    {
        [DoNotObfuscate]
        protected abstract object GetContext(ClientCacheBase cache);

        [DoNotObfuscate]
        protected abstract ClientCacheBase GetGlobalContext(Type ctxtType);

        /// <summary>
        /// Consulted only while _ctxtType is null; setting a non-null type resets it to empty so
        /// the Type takes precedence.
        /// </summary>
        private string _ctxtTypeName = String.Empty;
        private IC1DataSource _dataSource;
        private Type _ctxtType;
        private object _ctxt;
        private ClientCacheBase _cache;
        private ClientScope _scope;
        /// <summary>
        /// Nesting count of BeginInit calls; the one-time setup runs only in the EndInit that sees
        /// a depth of 1.
        /// </summary>
        private int _beginInitDepth;
        /// <summary>
        /// Holds what SaveChangesCore returned while a save is still running; null otherwise, which
        /// is what IsSavingChanges reports.
        /// </summary>
        private IDisposable _savingChanges;

        protected C1DataSourceScope(IC1DataSource dataSource)
        {
            _dataSource = dataSource;
        }

        internal int BeginInitDepth
        {
            get { return _beginInitDepth; }
        }

        [DoNotObfuscate]
        internal bool BeginInit()
        {
            // Read before the increment, so only the outermost call returns true; every call
            // forwards BeginInit to each view source, so their init nests the same way.
            var firstInit = _beginInitDepth == 0;

            foreach (ISupportInitialize viewSource in _dataSource.ViewSources)
            {
                viewSource.BeginInit();
            }
            _beginInitDepth++;

            // Return whether we have just started initializing
            return firstInit;
        }

        [DoNotObfuscate]
        internal bool EndInit()
        {
            // The outermost EndInit loads the property bag and creates the context before the view
            // sources get their EndInit calls.
            if (_beginInitDepth == 1)
            {
                _dataSource.InitFromPropertyBag();
                CreateContextIfNeeded();
            }

            foreach (ISupportInitialize viewSource in _dataSource.ViewSources)
            {
                viewSource.EndInit();
            }
            _beginInitDepth--;

            // Return whether we're done initializing
            return _beginInitDepth == 0;
        }

        [DoNotObfuscate]
        protected virtual void InitFromPropertyBag() {}

        internal Type ObjectContextType
        {
            get
            {
                return _ctxtType;
            }
            set
            {
                // Changing the type drops the cached context object. Setting null keeps any stored
                // name, so the name can be resolved again later.
                if (value != _ctxtType)
                {
                    _ctxt = null;
                    _ctxtType = value;
                    if (value != null)
                    {
                        _ctxtTypeName = String.Empty;
                    }
                };
            }
        }
        
        internal string ObjectContextTypeName
        {
            get
            {
                return _ctxtTypeName;
            }
            set
            {
                // Null is normalized to empty so the comparison uses one representation; only a
                // non-empty name drops the cached context.
                if (value == null)
                {
                    value = String.Empty;
                }
                if (value != _ctxtTypeName)
                {
                    _ctxtTypeName = value;
                    if (value != String.Empty)
                    {
                        _ctxt = null;
                    }
                }
            }
        }

        internal object ObjectContext
        {
            get
            {
                CreateContextIfNeeded();
                return _ctxt;
            }
        }

        private void CreateContextIfNeeded()
        {
            // Does nothing in design mode or once a cache exists, so a cache whose GetContext
            // result was null is not rebuilt on every access.
            if (_ctxt == null && _cache == null && !DesignTime.IsInDesignMode)
            {
                // GetType with throwOnError true throws if the name is missing from the assembly
                // of the running Application subclass; the found type is stored so the lookup
                // happens once.
                if (_ctxtType == null && !String.IsNullOrEmpty(_ctxtTypeName) && Application.Current != null)
                {
                    // Type not found, look for it in the application assembly:
                    _ctxtType = Application.Current.GetType().Assembly.GetType(_ctxtTypeName, true);
                }
                if (_ctxtType != null)
                {
                    // Assigned through the ClientCache setter so the scope and view sources are
                    // rewired exactly as for an explicit assignment.
                    ClientCache = GetGlobalContext(_ctxtType);
                }
            }
        }

        internal ClientCacheBase ClientCache
        {
            get
            {
                CreateContextIfNeeded();
                return _cache;
            }

            set
            {
                // Reassigning the same instance is a no-op; assigning null clears the context and
                // leaves no scope.
                if (value != _cache)
                {
                    _cache = value;
                    _ctxt = value != null ? GetContext(value) : null;

                    // Unhook/cleanup previous context/BaseView association
                    foreach (ClientViewSource viewSource in _dataSource.ViewSources)
                    {
                        if (viewSource.BaseView != null)
                        {
                            viewSource.BaseView = null;
                        }
                    }

                    // Unhooked before disposal so the old scope can no longer trigger Refresh on
                    // this data source.
                    if (_scope != null)
                    {
                        _scope.RefreshNeeded -= OnRefreshNeeded;
                        _scope.Dispose();
                    }

                    _scope = value != null ? value.CreateScope() : null;

                    if (_scope != null)
                    {
                        _scope.RefreshNeeded += OnRefreshNeeded;
                    }

                    // Re-hook context/BaseView association
                    foreach (ClientViewSource viewSource in _dataSource.ViewSources)
                    {
                        // Runs after the new scope exists so each view source rebuilds its base
                        // view against the new cache.
                        viewSource.UpdateBaseView(false);
                    }
                }
            }
        }

        private void OnRefreshNeeded()
        {
            // Scope-driven refreshes use the default isExplicit of true, unlike the timer, which
            // passes false.
            Refresh();
        }

        internal ClientScope ClientScope
        {
            get
            {
                CreateContextIfNeeded();
                return _scope;
            }
        }

        public void RejectChanges()
        {
            // Design mode returns silently; a missing cache throws instead.
            if (DesignTime.IsInDesignMode)
                return;

            if (ClientCache == null)
                throw new InvalidOperationException(EMData.C1DataSourceBase_NoClientCache);

            var disposables = new List<IDisposable>();
            try
            {
                foreach (ClientViewSource viewSource in _dataSource.ViewSources)
                {
                    var dataView = viewSource.DataView;
                    if (dataView.IsAddingNew)
                        dataView.CancelNew();
                    if (dataView.IsEditingItem)
                        dataView.CancelEdit();

                    // Each view's refresh is deferred until the finally block, so each view
                    // refreshes once after the cache has rejected its changes, even if something
                    // throws along the way.
                    var deferRefresh = viewSource.DataView.DeferRefresh();
                    disposables.Add(deferRefresh);
                }
                ClientCache.RejectChanges();
            }
            finally
            {
                foreach (var disposable in disposables)
                    disposable.Dispose();
            }
        }

        public bool IsSavingChanges
        {
            get
            {
                return _savingChanges != null;
            }
        }

        public void SaveChanges()
        {
            if (DesignTime.IsInDesignMode)
                return;

            // A second save while one is still tracked throws a plain InvalidOperationException.
            if (_savingChanges != null)
                throw new InvalidOperationException();

            if (ClientCache == null)
                throw new InvalidOperationException(EMData.C1DataSourceBase_NoClientCache);

            // Pending adds and edits are committed before SavingChanges, so handlers see them; a
            // cancelled save leaves these commits in place.
            foreach (ClientViewSource viewSource in _dataSource.ViewSources)
            {
                var dataView = viewSource.DataView;
                if (dataView.IsAddingNew)
                    dataView.CommitNew();
                if (dataView.IsEditingItem)
                    dataView.CommitEdit();
            }

            var e = new CancelEventArgs();
            OnSavingChanges(e);
            if (e.Cancel)
                return;

            // The callback may run before SaveChangesCore returns; the flag then keeps
            // _savingChanges null instead of storing a save that has already finished.
            var finished = false;
            Action<Exception> callback = ex =>
            {
                finished = true;
                _savingChanges = null;
                OnSavedChanges(ex);
            };

            try
            {
                var synced = ClientCache.SaveChangesCore(callback);
                if (!finished)
                    _savingChanges = synced;
            }
            catch (Exception ex)
            {
                // A synchronous failure is reported through the same callback, so SavedChanges
                // still fires with the error.
                callback(ex);
            }
        }

        public event EventHandler<CancelEventArgs> SavingChanges;

        private void OnSavingChanges(CancelEventArgs e)
        {
            var handler = SavingChanges;
            if (handler != null)
            {
                // The sender is the data source, not this scope object.
                handler(_dataSource, e);
            }
        }

        public event EventHandler<SavedChangesEventArgs> SavedChanges;

        private void OnSavedChanges(SavedChangesEventArgs e)
        {
            var handler = SavedChanges;
            if (handler != null)
            {
                handler(_dataSource, e);
            }
        }

        private void OnSavedChanges(Exception ex)
        {
            var e = new SavedChangesEventArgs(ex);
            OnSavedChanges(e);
            // Unless a handler calls MarkErrorAsHandled, the error is rethrown wrapped in
            // TargetInvocationException from wherever the callback runs.
            if (e.HasError && !e.IsErrorHandled)
            {
                throw new TargetInvocationException(e.Error);
            }
        }

        internal void Load()
        {
            foreach (ClientViewSource viewSource in _dataSource.ViewSources)
            {
                viewSource.Load();
            }
        }
        
        /// <summary>
        /// isExplicit is forwarded to every view source; the refresh timer passes false.
        /// </summary>
        internal void Refresh(bool isExplicit = true)
        {
            foreach (ClientViewSource viewSource in _dataSource.ViewSources)
            {
                viewSource.Refresh(isExplicit);
            }
        }

        internal TimeSpan RefreshInterval
        {
            get
            {
                return _refreshInterval;
            }
            set
            {
                // Any change disposes the old timer first; TimeSpan.Zero leaves none running. For
                // example, going from 30 to 10 seconds disposes the 30-second timer and starts a
                // 10-second one that calls Refresh(false).
                if (_refreshInterval == value)
                    return;
                if (_refreshTimer != null)
                {
                    _refreshTimer.Dispose();
                    _refreshTimer = null;
                }
                _refreshInterval = value;
                if (value != TimeSpan.Zero)
                {
                    _refreshTimer = new Synced().StartTimer(value, () => Refresh(false), false);
                }
            }
        }

        private TimeSpan _refreshInterval;
        private IDisposable _refreshTimer;
    }
}
