/*
 * Loads a client view with the caller's filter and sort settings plus optional paging or
 * progressive loading, reporting progress through two callbacks. Gen builds the configured view
 * from Parameters, and LoadCore subscribes to that view's events before starting the load, so
 * onLoaded fires once, at the first fetch, reset or completion, ahead of onLoadedCompletely.
 */
using System;
using System.Linq;
using C1.LiveLinq;
using C1.LiveLinq.Utils;

namespace C1.Data.DataSource.Loaders
{
    internal class ClientViewLoader : ClientViewSourceLoader
    {
        public ClientView<T> Gen<T>(ClientView<T> view, Parameters parameters, out ClientViewSourceException error)
        {
            error = null;

            // Paging or progressive loading needs an order, so sort keys then fall back to the
            // entity's key properties, and finding none is an error.
            bool isPaging = parameters.PageSize > 0 || parameters.LoadSize > 0;
            var orderKeys = ClientViewSourceHelper.ToOrderKeys<T>(parameters.SortDescriptions,
                parameters.Cache.Group.Database, isPaging, out error);
            if (error != null)
                return null;
            if (isPaging && !orderKeys.Any())
            {
                error = new ClientViewSourceException(EMData.ClientViewSource_SortsAreMissing);
                return null;
            }

            var predicate = ClientViewSourceHelper.ToPredicate<T>(
                parameters.FilterDescriptors, parameters.FilterOperator, parameters.Culture, out error);
            if (error != null)
                return null;
            if (predicate != null)
                view = view.AsFiltered(predicate);

            // Sorting without paging, with both sizes zero, still goes through ProgressiveLoading
            // with a load size of zero.
            if (orderKeys.Any())
            {
                if (parameters.PageSize > 0)
                {
                    PagingView<T> pagingView = view.Paging(orderKeys, parameters.PageSize);
                    pagingView.LoadSize = parameters.LoadSize;
                    pagingView.PageIndex = parameters.PageIndex;
                    view = pagingView;
                }
                else
                    view = view.ProgressiveLoading(orderKeys, parameters.LoadSize);
            }

            // Set on the final view, which may be the paging or progressive wrapper.
            view.MoveToFirstOnReset = parameters.MoveToFirstOnLoad;
            return view;
        }

        public override IDisposable LoadCore<T>(ClientView<T> baseView, Parameters parameters,
            Action<IClientViewSourceData> onLoaded, Action<ClientViewLoadedEventArgs> onLoadedCompletely,
            out ClientView<T> view, out ClientViewSourceException error)
        {
            // On error no load is started and the returned handle does nothing.
            view = Gen(baseView, parameters, out error);
            if (error != null)
                return Disposable.Empty;

            ClientView<T> thisView = view;

            // subscribe to loading in two ways to be sure to catch start of the load query
            // (the second way is to detect fetching when loading from the local database synchronously)
            bool raisedLoaded = false;
            // Declared before assignment so the handlers can unsubscribe themselves.
            EventHandler<SourceChangeEventArgs<T>> onViewChanged = null;
            // Raises onLoaded at most once, whichever signal comes first, then drops the Changed
            // subscription.
            Action onViewLoaded = () =>
            {
                if (!raisedLoaded)
                {
                    thisView.Changed -= onViewChanged;
                    raisedLoaded = true;
                    onLoaded.Invoke(new ViewLoadedData<T>(parameters, thisView));
                }
            };
            onViewChanged = (s, e) =>
            {
                if (e.ChangeType == SourceChangeType.FetchingStarted
                    || e.ChangeType == SourceChangeType.Reset)
                    onViewLoaded();
            };
            view.Changed += onViewChanged;

            // subscribe to async loading completion
            EventHandler<ClientViewLoadedEventArgs> onViewLoadedCompletely = null;
            onViewLoadedCompletely = (s, e) =>
            {
                // Calls onViewLoaded first so onLoaded precedes onLoadedCompletely even if no
                // Changed event was seen.
                onViewLoaded();
                thisView.Loaded -= onViewLoadedCompletely;
                onLoadedCompletely.Invoke(e);
            };
            view.Loaded += onViewLoadedCompletely;

            view.Load(parameters.IgnoreCache);
            // Disposing the returned handle cancels the load.
            return Disposable.Create(view.CancelLoad);
        }

        /// <summary>
        /// Loaded data that lets the caller adjust the view afterwards; a new load size applies
        /// only when the view is an IProgressiveView and is ignored otherwise.
        /// </summary>
        private class ViewLoadedData<T> : LoadedDataBase
        {
            private readonly ClientView<T> _view;

            public ViewLoadedData(Parameters parameters, ClientView<T> view)
                : base(parameters, view)
            {
                _view = view;
            }

            public override void SetLoadSize(int value)
            {
                if (_view is IProgressiveView)
                    ((IProgressiveView)_view).LoadSize = value;
            }

            public override void SetMoveToFirstOnLoad(bool value)
            {
                _view.MoveToFirstOnReset = value;
            }
        }
    }
}
