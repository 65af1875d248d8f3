using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using C1.Data.ClientDb;
using C1.Data.ClientViews;
using C1.Data.DataSource;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Utils;

namespace C1.Data
{
	/// <summary>
	/// A live view of entities that the client cache loads: it loads its query when it is first
	/// read or when Load is called, and further client views filter or page it.
	/// </summary>
	public class ClientView<T> : View<T>, IClientView
	{
		private readonly List<BaseControlHandler> _controlHandlers = new List<BaseControlHandler>();

		internal ClientView(ClientViewOperator<T> rootOp)
			: base(rootOp)
		{
			AutoLoad = true;
		}

		internal new ClientViewOperator<T> RootOp
		{
			get { return (ClientViewOperator<T>)base.RootOp; }
		}

		public ClientScope Scope
		{
			get { return RootOp.Scope; }
		}

		ClientTable IClientView.Table
		{
			get { return RootOp.Table; }
		}

		/// <summary>
		/// Whether the view loads itself when it is first read.
		/// </summary>
		public bool AutoLoad { get; set; }

		public bool IsLoading
		{
			get { return RootOp.IsLoading; }
		}

		public bool IsLoaded
		{
			get { return RootOp.IsLoaded; }
		}

		public event EventHandler<ClientViewLoadedEventArgs> Loaded;

		internal virtual void OnLoaded(ClientViewLoadedEventArgs e)
		{
			var handler = Loaded;
			if (handler != null)
				handler(this, e);
		}

		public void Load()
		{
			Load(false);
		}

		public void Load(bool ignoreCache)
		{
			RootOp.Load(ignoreCache);
		}

		public void CancelLoad()
		{
			RootOp.CancelLoad();
		}

		/// <summary>
		/// The entities of this view for which the predicate is true; the cache loads only those.
		/// </summary>
		public ClientView<T> AsFiltered(Expression<Func<T, bool>> predicate)
		{
			Argument.NotNull(predicate, "predicate");
			return (ClientView<T>)PredicateDbView<T>.Create(RootOp, predicate).Wrapper;
		}

		/// <summary>
		/// The entities whose key, given by the selector, passes the filter key of the result.
		/// </summary>
		public FilteredView<T> AsFilteredBy<TKey>(Expression<Func<T, TKey>> keySelector)
		{
			Argument.NotNull(keySelector, "keySelector");
			var compiled = keySelector.Compile();
			return (FilteredView<T>)new FilteredViewOp<T>(RootOp, keySelector, x => compiled(x)).Wrapper;
		}

		internal PagingView<T> Paging(IEnumerable<IRemoteQueryOrderKey<T>> orderKeys, int pageSize)
		{
			var paging = (PagingView<T>)new PagingViewOp<T>(RootOp, orderKeys).Wrapper;
			paging.PageSize = pageSize;
			return paging;
		}

		/// <summary>
		/// The view one page at a time, in the order of the key.
		/// </summary>
		public PagingView<T> Paging<TKey>(Expression<Func<T, TKey>> keySelector, bool ascending, int pageSize)
		{
			Argument.NotNull(keySelector, "keySelector");
			return Paging(new IRemoteQueryOrderKey<T>[] { new RemoteQueryOrderKey<T, TKey>(keySelector, ascending) }, pageSize);
		}

		internal ProgressiveView<T> ProgressiveLoading(IEnumerable<IRemoteQueryOrderKey<T>> orderKeys, int loadSize)
		{
			return (ProgressiveView<T>)new ProgressiveViewOp<T>(RootOp, orderKeys, loadSize).Wrapper;
		}

		#region IControlHandlerSource

		LookupInfo IControlHandlerSource.GetLookupInfo(string propertyName)
		{
			var entity = Scope.ClientCache.Database.GetEntityType(typeof(T));
			if (entity == null || entity.Properties[propertyName] == null)
				return null;
			return LookupInfo.GetFrom(Scope, typeof(T), propertyName);
		}

		IDisposable IControlHandlerSource.AttachControlHandler(object control, BaseControlHandler handler)
		{
			_controlHandlers.Add(handler);
			return Disposable.Create(() => _controlHandlers.Remove(handler));
		}

		ICollectionView IControlHandlerSource.View
		{
			get { return this; }
		}

		#endregion

		IDisposable IClientView.Bind(Action<SourceChangeEventArgs<object>> handler)
		{
			return Bind(handler);
		}

		ICollectionView IClientView.CreateCollectionView()
		{
			return CreateCollectionView();
		}
	}
}
