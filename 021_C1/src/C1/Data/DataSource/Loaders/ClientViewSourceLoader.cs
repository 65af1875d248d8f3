using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Controls;
using C1.Data.ClientDb;

namespace C1.Data.DataSource.Loaders
{
    /// <summary>
    /// Builds and loads the view that a view source shows, from the view source's settings.
    /// </summary>
    internal abstract class ClientViewSourceLoader
    {
        /// <summary>
        /// Loads the view built over the base view. onLoaded gets the view as soon as it shows
        /// data, onLoadedCompletely when the load has finished; disposing the result cancels the
        /// load.
        /// </summary>
        public abstract IDisposable LoadCore<T>(ClientView<T> view, Parameters parameters,
            Action<IClientViewSourceData> onLoaded, Action<ClientViewLoadedEventArgs> onLoadedCompletely,
            out ClientView<T> clientView, out ClientViewSourceException error);

        /// <summary>
        /// The settings of a view source that a load uses.
        /// </summary>
        internal class Parameters
        {
            /// <summary>
            /// The cache table of the base view.
            /// </summary>
            public ClientTable Cache;
            public IList<FilterDescriptor> FilterDescriptors;
            public FilterDescriptorLogicalOperator FilterOperator;
            public IEnumerable<SortDescription> SortDescriptions;
            public CultureInfo Culture;
            public int PageSize;
            public int PageIndex;
            public int LoadSize;
            public int InitialPosition;
            public bool MoveToFirstOnLoad;
            public bool IgnoreCache;
        }

        /// <summary>
        /// The view that a load produced, with the settings it was made with.
        /// </summary>
        internal abstract class LoadedDataBase : IClientViewSourceData
        {
            protected LoadedDataBase(Parameters parameters, ICollectionView items)
            {
                LoaderParameters = parameters;
                Items = items;
            }

            public Parameters LoaderParameters { get; private set; }

            public ICollectionView Items { get; private set; }

            public abstract void SetLoadSize(int value);

            public virtual void SetMoveToFirstOnLoad(bool value)
            {
                var view = Items as C1.LiveLinq.LiveViews.View;
                if (view != null)
                    view.MoveToFirstOnReset = value;
            }
        }
    }
}
