using System;
using C1.Data.ClientDb;
using C1.LiveLinq.Listeners.Weak;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Utils;

namespace C1.Data.ClientViews
{
	/// <summary>
	/// An operator of a client view: a live view (the base op) whose items come from the client
	/// cache. It generates the client query of the view, loads it through the cache table and
	/// reloads when the query changes once the view has been loaded.
	/// </summary>
	internal abstract class ClientViewOperator<T> : ProxyViewImpl<T>
	{
		private IDisposable _loading = Disposable.Empty;
		private IClientQueryResult<T> _loadedResult;
		private bool _isLoading;
		private bool _isLoaded;

		/// <summary>
		/// Counts the loads started, so that a finished load that a newer one replaced is ignored.
		/// </summary>
		protected int _loadVersion;

		protected ClientViewOperator(ViewImpl<T> baseOp)
			: base(baseOp)
		{
			QueryChanged = new Event();
		}

		/// <summary>
		/// The live view that holds the items of this operator.
		/// </summary>
		public ViewImpl<T> BaseOp
		{
			get { return Real; }
			protected set { Real = value; }
		}

		public abstract ClientViewOperatorType ClientOpType { get; }

		internal abstract ClientTable<T> Table { get; }

		public abstract ClientScope Scope { get; }

		internal abstract ClientQuery<T> GenerateQuery();

		/// <summary>
		/// Whether another client operator may be applied to this one.
		/// </summary>
		internal virtual bool CanBeArgumentForClientView
		{
			get { return true; }
		}

		/// <summary>
		/// A final operator, such as paging, decides how the query is fetched; nothing can be
		/// applied after it.
		/// </summary>
		public virtual bool IsFinal
		{
			get { return false; }
		}

		internal void CheckIfCanApplyClientOp()
		{
			if (IsFinal)
				throw new InvalidOperationException(EMData.ClientView_IsFinal);
		}

		/// <summary>
		/// Raised when the query of the view changes; operators applied to this one pass it on.
		/// </summary>
		public Event QueryChanged { get; private set; }

		/// <summary>
		/// Whether the view loads its query again when the cache invalidates the loaded result.
		/// </summary>
		protected virtual bool RefetchOnInvalidate
		{
			get { return false; }
		}

		/// <summary>
		/// Called by the derived constructors when the operator is complete: a refresh of the
		/// scope reloads the view.
		/// </summary>
		protected void FinalizeConstruction()
		{
			Scope.RefreshNeeded += OnRefreshNeeded;
		}

		private void OnRefreshNeeded()
		{
			if (WasAttemptedToLoad)
				Load(true);
		}

		protected void OnQueryChanged()
		{
			QueryChanged.Trigger();
			if (WasAttemptedToLoad)
				Load(false);
		}

		protected void OnPropertyChanged(string propertyName)
		{
			Wrapper.OnPropertyChanged(propertyName);
		}

		internal new ClientView<T> Wrapper
		{
			get { return (ClientView<T>)base.Wrapper; }
		}

		internal override View<T> CreateWrapper()
		{
			return new ClientView<T>(this);
		}

		/// <summary>
		/// A view that is read loads itself unless its AutoLoad is off. The proxy base only
		/// forwards to the inner view, so the load of this operator is started here.
		/// </summary>
		public override void OnExpectedToBeLoaded()
		{
			if (Wrapper.AutoLoad)
				EnsureLoaded();
		}

		public bool IsLoading
		{
			get { return _isLoading; }
			private set
			{
				if (_isLoading == value)
					return;
				_isLoading = value;
				OnPropertyChanged("IsLoading");
			}
		}

		public bool IsLoaded
		{
			get { return _isLoaded; }
		}

		/// <summary>
		/// Loads the query of the view into the cache; the items appear in the view as the cache
		/// table gets them. A load still running is canceled.
		/// </summary>
		public override void Load(bool ignoreCache)
		{
			base.Load(ignoreCache);
			_loading.Dispose();
			int version = ++_loadVersion;
			IsLoading = true;
			_loading = StartLoading(new ClientTableRequest<T>(GenerateQuery(), ignoreCache), result =>
			{
				if (version == _loadVersion)
					OnLoadFinished(result);
			});
		}

		/// <summary>
		/// Requests the query from the cache table and calls onFinished with the result; disposing
		/// the returned object cancels the request.
		/// </summary>
		internal virtual IDisposable StartLoading(ClientTableRequest<T> request, Action<IClientQueryResult<T>> onFinished)
		{
			var result = Table.Request(request);
			result.Finished += () => onFinished(result);
			return result;
		}

		private void OnLoadFinished(IClientQueryResult<T> result)
		{
			if (_loadedResult != null)
				_loadedResult.Invalidated -= OnLoadedResultInvalidated;
			_loadedResult = result;
			result.Invalidated += OnLoadedResultInvalidated;
			_isLoaded = result.State == QueryResultState.Success;
			IsLoading = false;
			Wrapper.OnLoaded(new ClientViewLoadedEventArgs(result.Error, result.State == QueryResultState.Canceled, result.ValidationErrors));
		}

		private void OnLoadedResultInvalidated()
		{
			if (RefetchOnInvalidate)
				Load(true);
		}

		public void CancelLoad()
		{
			_loadVersion++;
			_loading.Dispose();
			_loading = Disposable.Empty;
			IsLoading = false;
		}

		protected override void Dispose(bool disposing)
		{
			CancelLoad();
			Scope.RefreshNeeded -= OnRefreshNeeded;
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// The first operator of a client view: all entities of a cache table.
	/// </summary>
	internal class BaseDataClientView<T> : ClientViewOperator<T>
	{
		private readonly ClientScope _scope;
		private readonly ClientTable<T> _table;

		public BaseDataClientView(ClientScope scope, ClientTable<T> table, ViewImpl<T> baseOp)
			: base(baseOp)
		{
			_scope = scope;
			_table = table;
			FinalizeConstruction();
		}

		public override ClientViewOperatorType ClientOpType
		{
			get { return ClientViewOperatorType.BaseData; }
		}

		internal override ClientTable<T> Table
		{
			get { return _table; }
		}

		public override ClientScope Scope
		{
			get { return _scope; }
		}

		internal override ClientQuery<T> GenerateQuery()
		{
			return ClientQuery<T>.Empty;
		}

		protected override ViewImpl<T> Clone(ViewImpl<T> real)
		{
			return new BaseDataClientView<T>(_scope, _table, real);
		}
	}
}
