/*
 * Presents a remote query one page at a time. Each result's items are synced into an observable
 * collection that feeds the view's own base data view. GenerateQuery adds the page index and size
 * to the source query. StartLoading requests that page, or reuses a preloaded one, and corrects an
 * out-of-range index. When LoadSize is positive, it also preloads nearby pages into a ref-counted
 * set before calling OnQueryLoaded. OnQueryLoaded swaps the synced result and rebuilds the base
 * view. Page-size and page-index changes regenerate the query through OnQueryChanged, and a
 * page-size change also discards preloaded pages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using C1.Data.ClientDb;
using C1.LiveLinq;
using C1.LiveLinq.Collections.Adapters;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.LiveViews.Relation;
using C1.LiveLinq.Listeners;
using C1.LiveLinq.Threading;
using C1.LiveLinq.Utils;
using C1.Data.Util;

namespace C1.Data.ClientViews
{
	internal class PagingViewOp<T> : UnaryClientViewOp<T>
	{
		/// <summary>
		/// Page size the constructor assigns before any caller changes it.
		/// </summary>
		internal const int DefaultPageSize = 50;
		private int _pageIndex;
		private int _pageSize;
		private readonly PageDescriptor<T> _basePage;
		private readonly ObservableCollection<T> _currentPageContent;
		private int _totalItemCount;
		private int _loadSize;
		/// <summary>
		/// Handle for the neighbour-page preload in progress; it is disposed before each fresh load
		/// and when LoadSize becomes 0.
		/// </summary>
		private IDisposable _currentPagePreloading;
		private PreloadedPageSet _preloadedPages;
		/// <summary>
		/// Passed into each page descriptor; it stays true until OnQueryLoaded receives a paged
		/// result.
		/// </summary>
		private bool _neverLoadedTotalCount;
		/// <summary>
		/// Detaches the previous result's content sync and count handler; it starts as a no-op so
		/// the first OnQueryLoaded can call it unconditionally.
		/// </summary>
		private Action _unwireCurrentQuery;
		/// <summary>
		/// Latest result bound to the page; AddNew's commit uses it to decide whether a new entity
		/// stays visible.
		/// </summary>
		private ClientQueryResult<T> _currentResult;

		internal override bool CanBeArgumentForClientView
		{
			get { return false; }
		}

		public override ClientViewOperatorType ClientOpType
		{
			get { return ClientViewOperatorType.Paging; }
		}

		internal override View<T> CreateWrapper()
		{
			return new PagingView<T>(this);
		}

		public int PageIndex
		{
			get { return _pageIndex; }
			set
			{
				if (value < 0) throw new ArgumentOutOfRangeException();
				MoveToPage(value);
			}
		}

		internal bool MoveToPage(int value)
		{
			// Rejects an unchanged, negative or, once loaded, too-large index and returns false,
			// so callers such as Change can tell whether a reload was already triggered.
			if (_pageIndex == value || value < 0 || (IsLoaded && value >= PageCount)) return false;
			_pageIndex = value;
			OnQueryChanged();
			OnPropertyChanged("PageIndex");
			return true;
		}

		public int PageSize
		{
			get { return _pageSize; }
			set
			{
				if (value < 0) throw new ArgumentOutOfRangeException();
				if (_pageSize == value) return;
				_pageSize = value;
				OnQueryChanged();
				// Preloaded pages were fetched with the old size and no longer line up with the
				// new page boundaries.
				_preloadedPages.Clear();
				OnPropertyChanged("PageSize");
				OnPropertyChanged("PageCount");
			}
		}

		/// <summary>
		/// Sets size and index together so the query changes only once; a new size alone triggers
		/// OnQueryChanged only when the index move was rejected or unchanged.
		/// </summary>
		public void Change(int pageSize, int pageIndex)
		{
			bool queryChanged = false;
			if (_pageSize != pageSize) {
				_pageSize = pageSize;
				queryChanged = true;
				_preloadedPages.Clear();
				OnPropertyChanged("PageSize");
			}
			if (!MoveToPage(pageIndex)) {
				if (queryChanged) OnQueryChanged();
			}
		}

		public int TotalItemCount
		{
			get { return _totalItemCount; }
			private set
			{
				if (_totalItemCount == value) return;
				_totalItemCount = value;
				OnPropertyChanged("TotalItemCount");
				OnPropertyChanged("PageCount");
			}
		}

		public int PageCount
		{
			get { return Misc.CalcPageCount(TotalItemCount, PageSize); }
		}

		/// <summary>
		/// Edits go straight to the table, while the current page collection is patched so the
		/// change shows before any reload.
		/// </summary>
		private class PagedUpdater : BaseDataView<T>.SourceUpdater
		{
			private PagingViewOp<T> _paging;

			public PagedUpdater(PagingViewOp<T> paging)
				: base((BaseDataView<T>)(object)paging.BaseOp)
			{
				_paging = paging;
			}

			public override bool CanAddNew
			{
				get { return true; }
			}

			public override void AddNew(ViewImpl.ItemAddingOutput output)
			{
				T entity = _owner.ItemFactory.Create();
				// Added to the visible page first and then to the table; Cancel deletes the entity
				// from the table only.
				_paging._currentPageContent.Add(entity);
				_paging.Table.AddEntity(entity);
				output.Cancel = () => _paging.Table.DeleteEntity(entity);

				var synced = new Synced();
				// After commit, a posted check removes the entity from the page unless the current
				// result contains it. The check does nothing while no result has been loaded.
				output.Commit = () => synced.Post(() => {
					if (_paging._currentResult == null || _paging._currentResult.Items.Contains(entity)) return;
					_paging._currentPageContent.Remove(entity);
				}, false);
			}

			public override bool CanDelete
			{
				get { return true; }
			}

			/// <summary>
			/// Removes the item from the visible page and deletes it from the table.
			/// </summary>
			public override void Delete(ViewRow row)
			{
				var item = (T) row.Value;
				_paging._currentPageContent.Remove(item);
				_paging.Table.DeleteEntity(item);
			}

			public override bool CanClear
			{
				get { return false; }
			}

			public override void Clear()
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Passes a null base op, then builds its own base view over the page collection and swaps
		/// in PagedUpdater. Row edits therefore act on the table rather than on a derived source.
		/// </summary>
		public PagingViewOp(ClientViewOperator<T> source, IEnumerable<IRemoteQueryOrderKey<T>> order)
			: base(source, null)
		{
			_pageSize = DefaultPageSize;
			_currentPageContent = new ObservableCollection<T>();
			_currentPagePreloading = Disposable.Empty;
			_neverLoadedTotalCount = true;

			_unwireCurrentQuery = Disposable.Empty.Dispose;

			var sourceForEvents = new NotifyCollectionChangedToObservableAdapter<T>(_currentPageContent, PropertyChangeListener<T>.CreateDefault());
			var baseView = new BaseDataSetView<T>(sourceForEvents, false);
			BaseOp = baseView;
			((BaseDataView<T>)baseView)._updater = new PagedUpdater(this);

			_basePage = PageDescriptor<T>.PrepareBaseDescriptor(order);
			// TotalItemCount is -1 until a paged result reports a count.
			TotalItemCount = -1;

			// Must follow the assignments above, because the preload set captures Table.
			_preloadedPages = new PreloadedPageSet(Table, Scope.CreateEntityRefBag(0));
		}

		/// <summary>
		/// This internal-only class servers to enable removal and cancellation of preloaded pages and is able to track them (a IDisposable for page is
		/// that page, but the page could be used again via other request - or not - so we need to utilize ref-counting. The bag makes this simple
		/// </summary>
		private class PreloadedPageSet
		{
			private Dictionary<int, ClientQueryResult<T>> _pages = new Dictionary<int, ClientQueryResult<T>>();
			private EntityRefBag _bag;
			private ClientTable<T> _table;

			internal PreloadedPageSet(ClientTable<T> table, EntityRefBag bag)
			{
				_table = table;
				_bag = bag;
			}

			/// <summary>
			/// The stored page for that index must be this very instance, so a stale result's
			/// invalidation cannot evict a newer request for the same index.
			/// </summary>
			internal bool IsActual(ClientQueryResult<T> page)
			{
				int index = page.Query.Page.PageIndex;
				ClientQueryResult<T> actual;
				return _pages.TryGetValue(index, out actual) && ReferenceEquals(actual, page);
			}

			internal bool TryGetPage(int pageIndex, out ClientQueryResult<T> page)
			{
				return _pages.TryGetValue(pageIndex, out page);
			}

			internal void Clear()
			{
				foreach (var page in _pages.Values) page.Dispose();

				_bag.Clear();
				_pages.Clear();
			}

			internal void Add(ClientQueryResult<T> page)
			{
				int index = page.Query.Page.PageIndex;
				_bag.Add(_table, page);
				_pages[index] = page;

				// An invalidated page drops itself from the set, through the identity check in
				// Remove.
				page.Invalidated += delegate { Remove(page); };
			}

			internal void Remove(int index)
			{
				ClientQueryResult<T> page;
				if (TryGetPage(index, out page)) {
					_pages.Remove(index);
					_bag.Remove(page.Query);
				}
			}

			internal void Remove(ClientQueryResult<T> page)
			{
				if (IsActual(page)) Remove(page.Query.Page.PageIndex);
			}

			/// <summary>
			/// Keeps pages in the half-open range [startPage, endPage), evicts the others and
			/// requests only the missing ones. The callback runs at once if nothing is new,
			/// otherwise after every new page finishes; failed pages are removed.
			/// </summary>
			internal IDisposable Preload(ClientTableRequest<T> baseRequest, int startPage, int endPage, Action callback)
			{
				ClientQuery<T> baseQuery = baseRequest.Query;
				// The following lines remove pages that were preloaded, but now may not be in new range
				var indexes = _pages.Keys.ToList();
				foreach (int index in indexes)
				if (index < startPage || index >= endPage) Remove(index);

				// Finally find out the new assets to load
				var loadingPages = new List<ClientQueryResult<T>>();

				for (int i = startPage; i < endPage; i++) {
					if (!_pages.ContainsKey(i)) {
						ClientQueryResult<T> page = _table.Request(baseRequest.WithQuery(baseQuery.WithPaging(i)));
						loadingPages.Add(page);
						Add(page);
					}
				}

				if (!loadingPages.Any()) {
					if (callback != null) callback();
				} else {
					int finishedPageCount = 0;
					for (int i = 0; i < loadingPages.Count; i++) {
						ClientQueryResult<T> page = loadingPages[i];
						page.Finished += delegate {
							if (!page.IsSuccess) Remove(page);
							finishedPageCount++;
							if (finishedPageCount >= loadingPages.Count && callback != null) callback();
						};
					}
				}
				// On disposal, each newly requested page whose IsSuccess is false is disposed and
				// evicted; successful ones stay for later reuse.
				return Disposable.Create(delegate {
					// Let only unsuccessful cancelled, let others decide.
					foreach (var page in loadingPages) {
						if (!page.IsSuccess) {
							page.Dispose();
							Remove(page);
						}
					}
				});
			}
		}

		/// <summary>
		/// A page size of 0 turns paging off and returns the unpaged source query.
		/// </summary>
		internal override ClientQuery<T> GenerateQuery()
		{
			var baseQuery = base.GenerateQuery();
			return PageSize <= 0 ? baseQuery : baseQuery.WithPaging(_basePage.With(PageIndex, PageSize, _neverLoadedTotalCount));
		}

		protected override bool RefetchOnInvalidate
		{
			get { return true; }
		}

		/// <summary>
		/// loadSize and loadVersion are captured now, so a callback that arrives after a newer load
		/// began can skip preloading and skip binding its result.
		/// </summary>
		internal override IDisposable StartLoading(ClientTableRequest<T> request, Action<IClientQueryResult<T>> onFinished)
		{
			var page = request.Query.Page;
			int loadSize = LoadSize;
			int loadVersion = _loadVersion;

			ClientQueryResult<T> preloadedPage;
			// A preloaded page for this index is reused: its completion is bound and reported
			// once, after which the handler detaches itself.
			if (page != null && _preloadedPages.TryGetPage(page.PageIndex, out preloadedPage)) {
				Action onPreloadedPageFinished = null;
				onPreloadedPageFinished = delegate {
					preloadedPage.Finished -= onPreloadedPageFinished;
					OnQueryLoaded(preloadedPage);
					onFinished(preloadedPage);
				};
				preloadedPage.Finished += onPreloadedPageFinished;

				return preloadedPage;
			}

			_currentPagePreloading.Dispose();
			// Reports this request as canceled and moves to a valid page. If MoveToPage left
			// _loadVersion unchanged, Load is called explicitly so a reload still happens.
			Action<int> loadAnotherPage = pageIndex => {
				onFinished(ClientQueryResult.CreateCanceled(request.Query));
				int localVersion = _loadVersion;
				MoveToPage(pageIndex);
				if (localVersion == _loadVersion)
					Load(request.IgnoreCache);
			};
			var result = Table.Request(request);

			result.Finished += () => Trampoline.Current.Post(delegate {
				if (!result.IsSuccess || page == null) {
					if (result.IsSuccess) OnQueryLoaded(result);
					onFinished(result);
				} else {
					// Only when the result still matches the current index and size is the index
					// clamped. For example, 120 items at size 50 give 3 pages, so a request for
					// page 5 falls back to page 2; an empty result falls back to page 0.
					TotalItemCount = result.TotalItemCount;
					// Check if we should be displaying a different page - data in this page do not match query instance
					if (page.PageIndex == PageIndex && page.PageSize == PageSize) {
						if (PageCount == 0) {
							if (PageIndex != 0) {
								loadAnotherPage(0);
								return;
							}
						} else if (PageIndex >= PageCount) {
							loadAnotherPage(PageCount - 1);
							return;
						}
					}
					bool isDelayed = false;
					// With preloading, the current result joins the set and binding waits until
					// the neighbour pages finish. Without it, or when no neighbour range exists,
					// the result is bound at once.
					if (loadVersion == _loadVersion && loadSize > 0) {
						int startPage, endPage;
						if (GetPagesAround(page.PageIndex, loadSize, page.PageSize, TotalItemCount, out startPage, out endPage)) {
							_preloadedPages.Add(result);
							_currentPagePreloading = _preloadedPages.Preload(request, startPage, endPage, delegate {
								if (loadVersion == _loadVersion) OnQueryLoaded(result);
								onFinished(result);
							});
							isDelayed = true;
						}
					}
					if (!isDelayed) {
						OnQueryLoaded(result);
						onFinished(result);
					}
				}
			});
			return result;
		}

		public int LoadSize
		{
			get { return _loadSize; }
			set
			{
				if (value < 0) throw new ArgumentOutOfRangeException();
				if (_loadSize == value) return;
				_loadSize = value;
				// A LoadSize of 0 turns preloading off, so both the running preload and the cached
				// pages are dropped.
				if (value == 0) {
					_currentPagePreloading.Dispose();
					_preloadedPages.Clear();
				}
				OnPropertyChanged("LoadSize");
			}
		}

		/// <summary>
		/// Computes a window that covers loadSize items around pageIndex. For example, loadSize 120
		/// and pageSize 50 give 3 pages and an offset of 1. Page 5 with 1000 items (20 pages) then
		/// gives startPage 4 and endPage min(19, 7) = 7. An even window such as 100/50 loses one
		/// page of backward offset.
		/// </summary>
		private static bool GetPagesAround(int pageIndex, int loadSize, int pageSize, int totalCount, out int startPage, out int endPage)
		{
			if (totalCount == 0 || pageSize <= 0) {
				startPage = endPage = -1;
				return false;
			}

			// Let's calc how many pages around have to be loaded:
			int pagesAround = (int)Math.Ceiling(loadSize / (float)pageSize);
			// If it's even, we move it back by 1
			int addOffset = pagesAround / 2;
			if (pagesAround % 2 == 0) addOffset--;
			startPage = Math.Max(0, pageIndex - addOffset);

			int totalPageCount = (int) Math.Ceiling(totalCount / (float) pageSize);

			endPage = Math.Min(totalPageCount - 1, startPage + pagesAround);
			return startPage < endPage;
		}

		/// <summary>
		/// Binds a loaded result as the visible page and replaces whatever was bound before.
		/// </summary>
		private void OnQueryLoaded(ClientQueryResult<T> result)
		{
			// Cancel the old query
			_unwireCurrentQuery();
			// Re-reads the count and pulls PageIndex back to the last page, or 0, when the count
			// shrinks below it.
			Action onTotalItemCountChanged = delegate {
				TotalItemCount = result.TotalItemCount;
				if (PageIndex >= PageCount) PageIndex = PageCount == 0 ? 0 : PageCount - 1;
			};
			if (result.Query.Page != null) {
				_neverLoadedTotalCount = false;
				result.TotalItemCountChanged += onTotalItemCountChanged;
				// Now we update ourselves
				onTotalItemCountChanged();
			}
			// Context applied commits changes in edit row. If it's not applied, user can obtain editor that is out of view!
			var ec = Wrapper.Rows;
			// Pending edits and additions are committed before the content is replaced, so no open
			// editor refers to a row that leaves the view.
			ec.CommitEdit();
			ec.CommitNew();
			var rows = Wrapper.Rows;
			using (BindingHelper.PreserveCurrentItem(rows)) {
				// We need to sync contents (ObservableCollection is part of sync chain providing us with NotifyCollectionChanged source)
				IDisposable contentSync = result.AsNotifyCollectionChanged().SyncOneWay(_currentPageContent, null, true);

				// Now, save current query and use it for cancelation
				_currentResult = result;
				// The unwire delegate captures this result's sync and handler, so the next load
				// detaches exactly these.
				_unwireCurrentQuery = delegate {
					contentSync.Dispose();
					result.TotalItemCountChanged -= onTotalItemCountChanged;
				};

				// Finally, rebuild the base op results
				BaseOp.Rebuild();
			}
		}

		/// <summary>
		/// Builds a fresh paging op from Source and the stored order, not from the supplied baseOp.
		/// </summary>
		protected override ViewImpl<T> Clone(ViewImpl<T> baseOp)
		{
			return new PagingViewOp<T>(Source, _basePage.Order);
		}

		public override bool IsFinal
		{
			get { return true; }
		}
	}
}
