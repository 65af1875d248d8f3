using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Linq;
using System.Linq.Expressions;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;
using C1.Data.ClientDb;
using C1.Data.ClientViews;

namespace C1.Data
{
	public class PagingView<T> : ClientView<T>, IPagedCollectionViewEx
	{
		internal new PagingViewOp<T> RootOp
		{
			get { return (PagingViewOp<T>)base.RootOp; }
		}

		internal PagingView(PagingViewOp<T> op)
			: base(op)
		{
		}

		#region Deferred refresh

		int _deferLevel, _deferredPageSize, _deferredPageIndex;

		internal override IDisposable DeferRefresh()
		{
			if (_deferLevel == 0)
			{
				OnBeginDeferRefresh();
			}
			_deferLevel++;

			var handle = base.DeferRefresh();
			return C1.LiveLinq.Utils.Disposable.Create(() =>
			{
				handle.Dispose();
				_deferLevel--;
				if (_deferLevel == 0) // end deferred
				{
					OnEndDeferRefresh();
				}
			});
		}
		bool IsRefreshDeferred { get { return _deferLevel > 0; } }

		void OnBeginDeferRefresh()
		{
			_deferredPageSize = PageSize;
			_deferredPageIndex = PageIndex;
		}

		void OnEndDeferRefresh()
		{
			RootOp.Change(_deferredPageSize, _deferredPageIndex);
		}

		#endregion

		#region Navigation

		public int PageSize
		{
			get { return RootOp.PageSize; }
			set 
			{
				if (IsRefreshDeferred)
				{
					_deferredPageSize = value;
				}
				else
				{
					RootOp.PageSize = value;
				}
			}
		}

		public int PageIndex
		{
			get { return RootOp.PageIndex; }
			set { MoveToPage(value); }
		}

		public int LoadSize
		{
			get { return RootOp.LoadSize; }
			set { RootOp.LoadSize = value; }
		}

		public int TotalItemCount { get { return RootOp.TotalItemCount; } }
		int IPagedCollectionView.ItemCount { get { return TotalItemCount; } }

		public int PageCount { get { return RootOp.PageCount; } }

		#endregion

		#region MoveToPage

		bool MoveToPage(int pageIndex)
		{
			if (IsRefreshDeferred)
			{
				_deferredPageIndex = pageIndex;
				return false;
			}
			if (!TryChangePage(pageIndex))
				return false;
			return RootOp.MoveToPage(pageIndex);
		}

		#endregion

		#region OnLoaded

		internal override void OnLoaded(ClientViewLoadedEventArgs e)
		{
			base.OnLoaded(e);

			IsPageChanging = false;
			var ev = PageChanged;
			if (ev != null)
			{
				ev(this, EventArgs.Empty);
			}
		}

		#endregion

		#region IsPageChanging

		bool System.ComponentModel.IPagedCollectionView.CanChangePage
		{
			get { return PageCount > 1; }
		}

		bool _isPageChanging;
		bool IsPageChanging
		{
			get { return _isPageChanging; }
			set
			{
				if (_isPageChanging == value)
					return;
				_isPageChanging = value;
				OnPropertyChanged("IsPageChanging");
			}
		}

		bool System.ComponentModel.IPagedCollectionView.IsPageChanging
		{
			get { return IsPageChanging; }
		}

		bool TryChangePage(int newPageIndex)
		{
			if (PageIndex == newPageIndex)
				return false;
			var ev = PageChanging;
			if (ev != null)
			{
				var args = new System.ComponentModel.PageChangingEventArgs(newPageIndex);
				ev(this, args);
				if (args.Cancel)
					return false;
			}
			IsPageChanging = true;
			return true;
		}

		#endregion

		#region Events
		
		event EventHandler<EventArgs> PageChanged;
		event EventHandler<EventArgs> IPagedCollectionView.PageChanged
		{
			add { PageChanged += value; }
			remove { PageChanged -= value; }
		}

		event EventHandler<System.ComponentModel.PageChangingEventArgs> PageChanging;
		event EventHandler<System.ComponentModel.PageChangingEventArgs> IPagedCollectionView.PageChanging
		{
			add { PageChanging += value; }
			remove { PageChanging -= value; }
		}
		#endregion

		bool IPagedCollectionView.MoveToPage(int pageIndex) { return MoveToPage(pageIndex); }
		bool IPagedCollectionView.MoveToFirstPage() { return MoveToPage(0); }
		bool IPagedCollectionView.MoveToLastPage() { return MoveToPage(Math.Max(0, PageCount - 1)); }
		bool IPagedCollectionView.MoveToNextPage() { return MoveToPage(PageIndex + 1); }
		bool IPagedCollectionView.MoveToPreviousPage() { return MoveToPage(PageIndex - 1); }

		#region PagingViewRowCollection

		class PagingViewRowCollection : ViewRowCollection<T>, IPagedCollectionViewEx
		{
			IPagedCollectionViewEx _paging;

			public PagingViewRowCollection(ViewFrontEnd<T> frontEnd)
				: base(frontEnd)
			{
				_paging = (IPagedCollectionViewEx)frontEnd.ItemWrapper;
				_paging.PageChanged += (s, e) =>
				{
					var ev = PageChanged;
					if (ev != null)
						ev(this, e);
				};
				_paging.PageChanging += (s, e) =>
				{
					var ev = PageChanging;
					if (ev != null)
						ev(this, e);
				};
			}

			internal override RowCollectionView<T> CreateCollectionView()
			{
				return new PagingCollectionView(this);
			}

			#region IPagedCollectionView

			public int PageCount { get { return _paging.PageCount; } }

			public bool CanChangePage { get { return _paging.CanChangePage; } }

			public bool IsPageChanging { get { return _paging.IsPageChanging; } }

			public int ItemCount { get { return _paging.ItemCount; } }

			public bool MoveToFirstPage()
			{
				return _paging.MoveToFirstPage();
			}

			public bool MoveToLastPage()
			{
				return _paging.MoveToLastPage();
			}

			public bool MoveToNextPage()
			{
				return _paging.MoveToNextPage();
			}

			public bool MoveToPage(int pageIndex)
			{
				return _paging.MoveToPage(pageIndex);
			}

			public bool MoveToPreviousPage()
			{
				return _paging.MoveToPreviousPage();
			}

			public event EventHandler<EventArgs> PageChanged;

			public event EventHandler<System.ComponentModel.PageChangingEventArgs> PageChanging;

			#endregion

			#region IPagedCollectionViewEx

			public int PageIndex { get { return _paging.PageIndex; } }

			public int PageSize
			{
				get { return _paging.PageSize; }
				set { _paging.PageSize = value; }
			}

			public int TotalItemCount { get { return _paging.TotalItemCount; } }

			#endregion
		}

		#endregion
		#region PagingCollectionView

		class PagingCollectionView : RowCollectionView<T>
		{
			public PagingCollectionView(PagingViewRowCollection rows)
				: base(rows)
			{
			}

			public override bool CanFilter { get { return false; } }

			public override Predicate<object> Filter
			{
				get
				{
					return base.Filter;
				}
				set
				{
					#if SILVERLIGHT
					if (value != null)
					#else
					if (value.IsNotNull())
					#endif
					{
						throw new NotSupportedException(EMData.Paging_ClientFilterNotSupported);
					}
				}
			}
		}

		#endregion

		internal override ViewRowCollection<T> CreateRowCollection()
		{
			return new PagingViewRowCollection(base.FrontEnd);
		}
	}
}
