/*
 * Contract for a collection view backed by a client table. It exposes load start and cancel,
 * loading state, a Loaded event, a source-change subscription that is ended by disposing the
 * returned object, and creation of a further view.
 */
using C1.Data.DataSource;
using C1.Data.DataSource.Loaders;
using C1.Data.ClientDb;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq;

namespace C1.Data
{
	/// <summary>
	/// A simple interface for a C1CollectionView that handles its own loading.
	/// </summary>
	internal interface IClientView : ICollectionView, INotifyCollectionChanged, INotifyPropertyChanged, IControlHandlerSource
	{
		ClientTable Table { get; }
		void Load();
		void CancelLoad();
		bool AutoLoad { get; set; }
		bool IsLoading { get; }
		bool IsLoaded { get; }
		event EventHandler<ClientViewLoadedEventArgs> Loaded;
		IDisposable Bind(Action<SourceChangeEventArgs<object>> handler);
		ICollectionView CreateCollectionView();
	}
}
