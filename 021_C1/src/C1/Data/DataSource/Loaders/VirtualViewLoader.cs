/*
 * Loads data into a virtual view that fetches pages of a filtered, ordered database query on
 * demand. LoadCore builds the query, adds the filter, derives the order keys and hands everything
 * to a new VirtualView, whose first loaded page triggers the onLoaded and onLoadedCompletely
 * callbacks; the returned view itself is the handle to dispose.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using C1.LiveLinq.Utils;

namespace C1.Data.DataSource.Loaders
{
    internal class VirtualViewLoader : ClientViewSourceLoader
    {
        /// <summary>
        /// Passed to each VirtualView built here.
        /// </summary>
        private bool _loadPageOnGetItem;

        internal VirtualViewLoader(bool loadPageOnGetItem)
        {
            _loadPageOnGetItem = loadPageOnGetItem;
        }

        public override IDisposable LoadCore<T>(ClientView<T> view, Parameters parameters,
            Action<IClientViewSourceData> onLoaded, Action<ClientViewLoadedEventArgs> onLoadedCompletely, out ClientView<T> clientView, out ClientViewSourceException error)
        {
            // No ClientView is produced here; callers get the data through onLoaded.
            clientView = null;
            error = null;

            ClientDb.ClientQuery<T> query = view.RootOp.GenerateQuery();
            var predicate = ClientViewSourceHelper.ToPredicate<T>(parameters.FilterDescriptors,
                parameters.FilterOperator, parameters.Culture, out error);
            if (error != null)
                return Disposable.Empty;
            if (predicate != null)
                query = query.Where(ItemFilter.Create(predicate));

            // Key properties serve as the default order when no sort is given; with neither,
            // loading fails with a sorting error.
            var orderKeys = ClientViewSourceHelper.ToOrderKeys<T>(parameters.SortDescriptions,
                parameters.Cache.Group.Database, true, out error);
            if (error == null && orderKeys.Count == 0)
                error = new ClientViewSourceException(EMData.VirtualView_SortingMissing);
            if (error != null)
                return Disposable.Empty;

            var baseDescriptor = ClientDb.PageDescriptor<T>.PrepareBaseDescriptor(orderKeys);
            var virtualView = new VirtualView<T>(view.Scope, view.RootOp.Table,
                query, baseDescriptor, parameters.PageSize, parameters.InitialPosition, parameters.MoveToFirstOnLoad,
                _loadPageOnGetItem);

            // Both callbacks run from the first page's result, onLoaded before onLoadedCompletely.
            virtualView.FirstPageLoaded += (res) =>
            {
                var args = ClientViewLoadedEventArgs.FromQueryResult(res);
                onLoaded.Invoke(new LoadedData<T>(parameters, virtualView));
                onLoadedCompletely.Invoke(args);
            };

            return virtualView;
        }

        /// <summary>
        /// Loaded data exposing the virtual view's page size, range loading, release notifications
        /// and cache timeout; a load size doesn't apply and is ignored.
        /// </summary>
        private class LoadedData<T> : LoadedDataBase, IVirtualData
        {
            private VirtualView<T> _view;
            
            public LoadedData(Parameters parameters, VirtualView<T> view)
                : base(parameters, view)
            {
                _view = view;
            }

            public override void SetLoadSize(int value)
            { }
            public void SetPageSize(int value)
            {
                _view.PageSize = value;
            }

            public void LoadRange(int start, int length)
            {
                _view.LoadRange(start, length);
            }

            /// <summary>
            /// Subscriptions go straight to the view's own event.
            /// </summary>
            public event Action<ItemsReleasingEventArgs> ItemsReleasing
            {
                add { _view.ItemsReleasing += value; }
                remove { _view.ItemsReleasing -= value; }
            }

            public void SetCacheTimeout(TimeSpan value)
            {
                _view.CacheTimeout = value;
            }
        }
    }
}
