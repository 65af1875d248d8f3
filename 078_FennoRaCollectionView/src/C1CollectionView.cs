using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Data;

namespace FennoRa.CollectionView
{
	/// <summary>
	/// Enhanced version of <see cref="ListCollectionView"/>.
	/// </summary>
	/// <remarks>
	/// A features in comparision to <see cref="ListCollectionView"/> are:
	/// <list type="bullet">
	///<item>Supporting <see cref="System.Collections.Generic.IList{T}"/> collections;</item>
	///<item>Using actual synchronization of row collection and property within reasonable performance;</item>
	///<item>Supporting paging functionality through <see cref="IPagedCollectionView"/>;</item>
	/// </list>
	/// </remarks>
	public class C1CollectionView : IList,
		ICollectionView,
		INotifyCollectionChanged,
		IEditableCollectionView,
		IPagedCollectionView,
		INotifyPropertyChanged
	{
		static private readonly CurrentChangingEventArgs _nonCancellableCurrentChangingArgs = new CurrentChangingEventArgs( false );

		static private readonly EventArgs _argsObject = EventArgs.Empty;

		private object _addItemIndexRequest;

		/// <summary>
		/// -1 means no index was recorded.
		/// </summary>
		private int _latestAddExposedIndex = -1;

		private IList _list;

		private ICollectionView _collectionView;

		private IEnumerable _sourceCollection;

		private IList _sourceCache;

		// points to the actual rowset. When no transformation is needed, it is the same as the exposed list.
		private IList _actualSourceList;

		private List<object> _exposedCache;

		private IList _exposedList;

		private SourceCollectionKind _sourceKind;

		private Flags _flags;

		private IComparer<object> _actualComparer;

		private IComparer<object> _customSort;

		private readonly C1CollectionViewGroupRoot _groupRoot;

		private readonly C1CollectionViewGroupPage _groupPage;

		private readonly ObservableCollection<GroupDescription> _groupDescriptions;

		private readonly SortDescriptionCollection _sortDescriptions;

		private CultureInfo _culture;

		private int _refreshDeferred;

		private object _currentItem;

		private int _currentPos = -1;

		private Predicate<object> _filter;

		// currently active new item.
		private object _addingItem;

		private object _editingItem;

		// PAGING START
		private int _pageSize;
		/// <summary>
		/// -1 when not paging.
		/// </summary>
		private int _pageIndex = -1;
		private readonly PagedUpdateTransaction _pagedTrans;
		private int _pagedTransQnt;
		/// <summary>
		/// Added to the paged Count; -1 only while AddNewCore makes room on a full page.
		/// </summary>
		private int _countInqr;

		/// <summary>
		/// Bits combined in _flags. NeedsSourceCache: the source is not an IList and is copied.
		/// ActualSourceIsCache: the actual list is that copy. NeedsRefresh: a refresh was asked for
		/// while deferred. SourceChangeNotifications: the actual list raises CollectionChanged, so
		/// the view's own edits leave processing to that event.
		/// </summary>
		private enum Flags
		{
			NeedsSourceCache = 1,
			ActualSourceIsCache = 2,
			NeedsRefresh = 4,
			SourceChangeNotifications = 8
		}
		private enum SourceCollectionKind
		{
			Enumerable,
			List,
		}
		/// <summary>
		/// Nested uses share one counter. Only the outermost Dispose refreshes, and only if a
		/// refresh was requested meanwhile. The current item taken at creation is then selected
		/// again.
		/// </summary>
		private class DeferNotifications : IDisposable
		{
			private C1CollectionView _view;
			private object _currentItem;
			internal DeferNotifications( C1CollectionView view )
			{
				_view = view;
				_currentItem = _view.CurrentItem;
				_view._refreshDeferred++;
			}

			#region IDisposable Members

			public void Dispose()
			{
				_view._refreshDeferred--;
				if ( _view._refreshDeferred <= 0 )
				{
					if ( _view.NeedsRefresh )
					{
						_view.Refresh();
						if ( _currentItem != null )
						{
							_view.MoveCurrentTo( _currentItem );
						}
					}
				}
			}

			#endregion
		}

		/// <summary>
		/// Records how far the shown page has drifted from its nominal bounds during an update.
		/// StartShift and EndShift are offsets of the first and past-the-last shown global indexes.
		/// Their difference is added to PageSize to give the page's count. PageCount is the page
		/// count frozen at the outermost BeginUpdateTrans; zero means not frozen.
		/// </summary>
		private class PagedUpdateTransaction
		{
			private int _startShift;
			private int _endShift;
			private int _pageCount;

			public void Reset()
			{
				_startShift = 0;
				_endShift = 0;
				_pageCount = 0;
			}

			public int StartShift { get { return _startShift; } }

			public int EndShift { get { return _endShift; } }

			public int CountShift { get { return _endShift - _startShift; } }

			public int PageCount { get { return _pageCount; } }

			public void Shift( int value )
			{
				_startShift += value;
				_endShift += value;
			}

			public void IncrementStart( int value )
			{
				_startShift += value;
			}

			public void IncrementEnd( int value )
			{
				_endShift += value;
			}

			internal void SetPageCount( int pageCount )
			{
				_pageCount = pageCount;
			}
		}
		// PAGING END

		///<summary>
		///Initializes a new instance of the <see cref="C1CollectionView"/> class with no source. 
		///</summary>
		public C1CollectionView() : this( null ){}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1CollectionView"/> class around <paramref name="source"/> collection.
		/// </summary>
		/// <remarks>
		/// A source must be <see cref="System.Collections.IEnumerable"/>. If its an <see cref="System.Collections.IList"/>,
		/// the view uses it directly,
		/// otherwise, the view creates and uses the cache of data items.
		/// </remarks>
		/// <param name="source">
		/// A collection that is the source of data.
		/// </param>
		public C1CollectionView( IEnumerable source )
		{
			_pagedTrans = new PagedUpdateTransaction();

			_groupDescriptions = new ObservableCollection<GroupDescription>();
			_groupDescriptions.CollectionChanged += new NotifyCollectionChangedEventHandler( GroupDescriptions_CollectionChanged );
			_sortDescriptions = new SortDescriptionCollection();
			( (INotifyCollectionChanged)_sortDescriptions ).CollectionChanged += new NotifyCollectionChangedEventHandler( SomeSortDescriptionsChanged );

			_groupRoot = new C1CollectionViewGroupRoot( this );
			_groupPage = new C1CollectionViewGroupPage( _groupRoot );

			InitDataSource( source );
		}

		private void InitDataSource( IEnumerable source )
		{
			// Detach from the previous source first, so its changes no longer reach this view.
			if ( _actualSourceList is INotifyCollectionChanged )
			{
				( (INotifyCollectionChanged)_actualSourceList ).CollectionChanged -= new NotifyCollectionChangedEventHandler( OnSourceCollectionChanged );
			}

			_flags = 0;
			_sourceKind = SourceCollectionKind.Enumerable;
			_list = null;
			_collectionView = null;
			_sourceCache = null;
			_actualSourceList = null;
			_exposedCache = null;
			_exposedList = null;
			_actualComparer = null;
			_refreshDeferred = 0;
			_currentPos = -1;
			_currentItem = null;
			_addingItem = null;
			_editingItem = null;
			_pagedTrans.Reset();
			_groupPage.Reset();
			_pageIndex = -1;
			_pagedTransQnt = 0;
			_countInqr = 0;

			_sourceCollection = source;
			// SourceCollection stays null, while the view works on an empty list.
			if ( source == null )
			{
				source = new List<object>();
			}

			_list = source as IList;
			if ( _list != null || _collectionView != null )
			{
				_sourceKind = SourceCollectionKind.List;
			}

			// A source that is not an IList is copied into a cache. IsEditableSource then makes
			// the view read-only for add, edit and remove.
			if ( _sourceKind == SourceCollectionKind.Enumerable )
			{
				SetFlag( Flags.NeedsSourceCache, true );
				_sourceCache = CreateList( SourceCollection );
				if ( _sourceKind == SourceCollectionKind.Enumerable )
				{
					SetFlag( Flags.ActualSourceIsCache, true );
					_actualSourceList = _sourceCache;
				}
			}
			else if ( _list != null )
			{
				_actualSourceList = _list;
			}

			_exposedList = _actualSourceList;

			// For a cached source this is a List<object>, which raises no notifications.
			INotifyCollectionChanged notifier = _actualSourceList as INotifyCollectionChanged;
			if ( notifier != null )
			{
				SetFlag( Flags.SourceChangeNotifications, true );
				notifier.CollectionChanged += new NotifyCollectionChangedEventHandler( OnSourceCollectionChanged );
			}

			RefreshOrDefer();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Returns an enumerator over the items shown by the view.
		/// </summary>
		public IEnumerator<object> GetEnumerator()
		{
			if ( IsGroupingAvailable )
			{
				return new ItemsInGroupTreeEnumerator(
					( IsPaging ? _groupPage : _groupRoot ).Items,
					true,
					ItemsInGroupTreeEnumerator.EnumerationMode.All );
			}
			if ( !IsPaging )
			{
				return ExposedList.Cast<object>().GetEnumerator();
			}
			return new FlatPageEnumerator( this );
		}

		/// <summary>
		/// Gets the number of items shown by the view (on the current page, if paging).
		/// </summary>
		public int Count
		{
			get
			{
				if ( IsPaging )
				{
					// Example: 23 items at PageSize 10 make 3 pages, and the last one shows 23 - 2
					// * 10 = 3 items. Other pages show PageSize adjusted by the drift of an open
					// update. _countInqr is set to -1 only inside AddNewCore, and is 0 otherwise.
					int count;
					int pageCount = PageCount;
					if ( PageIndex >= pageCount )
					{
						count = 0;
					}
					else if ( PageIndex == pageCount - 1 )
					{
						count = CountCore - ( pageCount - 1 ) * PageSize;
					}
					else
					{
						count = PageSize + _pagedTrans.CountShift;
					}
					return count + _countInqr;
				}
				return CountCore;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the view is read-only.
		/// </summary>
		public bool IsReadOnly { get { return false; } }

		/// <summary>
		/// Adds an item to the source collection.
		/// </summary>
		/// <param name="item">Item to add.</param>
		/// <returns>Index of the added item in the view.</returns>
		public int Add( object item )
		{
			int index = -1;
			// OnCollectionChanged records the view index of this item's Add event. If none is seen
			// or the index is out of range, the index is looked up instead.
			_addItemIndexRequest = item;
			try
			{
				InsertCore( -1, item );
				if ( _latestAddExposedIndex >= 0 && _latestAddExposedIndex < CountCore )
				{
					index = _latestAddExposedIndex;
				}
				else
				{
					index = IndexOfCore( item, true );
				}
			}
			finally
			{
				_latestAddExposedIndex = -1;
				_addItemIndexRequest = null;
			}
			return index;
		}

		bool ICollection.IsSynchronized { get { return false; } }

		object ICollection.SyncRoot { get { return this; } }

		bool IList.IsFixedSize { get { return IsReadOnly; } }

		/// <summary>
		/// Removes all items from the source collection.
		/// </summary>
		public void Clear()
		{
			CheckCanRemove();
			_actualSourceList.Clear();
			// Without source notifications, the view is rebuilt through a Reset; otherwise the
			// source's own event does it.
			if ( !GetFlag( Flags.SourceChangeNotifications ) )
			{
				ProcessCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
			}
		}

		/// <summary>
		/// Determines whether the view contains the specified item.
		/// </summary>
		public bool Contains( object item )
		{
			return IndexOf( item ) >= 0;
		}

		/// <summary>
		/// Copies the view items to an array, starting at the specified index.
		/// </summary>
		public void CopyTo( Array array, int arrayIndex )
		{
			IEnumerator<object> etor = GetEnumerator();
			for ( int len = array.Length, i = arrayIndex; etor.MoveNext() && i < len; i++ )
			{
				array.SetValue( etor.Current, i );
			}
		}

		/// <summary>
		/// Removes the specified item from the source collection.
		/// </summary>
		/// <returns>true if the item was removed, otherwise false.</returns>
		public bool Remove( object item )
		{
			if ( IsPaging )
			{
				// IndexOf is page-relative, so only items on the current page are found; the index
				// is converted back to a global one.
				int idx = IndexOf( item );
				if ( idx >= 0 )
				{
					RemoveAtCore( ExposedToGlobalIdx( idx ) );
					return true;
				}
				return false;
			}
			return RemoveCore( item );
		}

		void IEditableCollectionView.Remove( object item )
		{
			Remove( item );
		}

		void IList.Remove( object item )
		{
			Remove( item );
		}

		/// <summary>
		/// Gets or sets the item at the specified index in the view.
		/// </summary>
		public object this[int index]
		{
			get
			{
				return GetItemAtCore( ExposedToGlobalIdx( index ) );
			}
			set
			{
				CheckCanEdit();
				object oldItem = GetItemAtCore( ExposedToGlobalIdx( index ) );
				if ( oldItem == _addingItem || oldItem == _editingItem )
				{
					throw new InvalidOperationException( "Replacement of editing or adding item." );
				}
				// The view index is mapped to the item, and the item to its source position,
				// because the two orders differ when the view is reordered.
				int actIdx = _actualSourceList.IndexOf( oldItem );
				_actualSourceList[actIdx] = value;
				if ( !GetFlag( Flags.SourceChangeNotifications ) )
				{
					int newIdx = actIdx;
					// If the list placed the value elsewhere, GetMoveOrReplaceArgs reports a
					// Reset.
					if ( _actualSourceList[newIdx] != value )
					{
						newIdx = _actualSourceList.IndexOf( value );
					}
					ProcessCollectionChanged( GetMoveOrReplaceArgs( value, newIdx, actIdx ) );
				}
			}
		}

		/// <summary>
		/// Returns the index of the specified item in the view, or -1 if it is not shown.
		/// </summary>
		public int IndexOf( object item )
		{
			if ( _addingItem != null && item == _addingItem )
			{
				return Count - 1;
			}
			// GlobalToExposedIdx gives -2 for items after the page; both out-of-page codes become
			// -1.
			int idx = GlobalToExposedIdx( IndexOfCore( item, true ) );
			return ( idx >= 0 ) ? idx : -1;
		}

		/// <summary>
		/// Inserts an item to the source collection.
		/// </summary>
		public void Insert( int index, object item )
		{
			InsertCore( index, item );
		}

		/// <summary>
		/// Removes the item at the specified view index.
		/// </summary>
		public void RemoveAt( int index )
		{
			if ( IsPaging )
			{
				// Range-checked because ExposedToGlobalIdx maps any index, so an out-of-page value
				// would remove an item from another page.
				if ( index < 0 || index >= Count )
				{
					throw new IndexOutOfRangeException();
				}
			}
			RemoveAtCore( ExposedToGlobalIdx( index ) );
		}

		/// <summary>
		/// Gets the top-level groups, or null if the view is not grouped.
		/// </summary>
		public ReadOnlyObservableCollection<object> Groups
		{
			get
			{
				if ( !IsGrouping )
				{
					return null;
				}
				return ( IsPaging ? _groupPage : _groupRoot ).ItemsSuppressable;
			}
		}

		/// <summary>
		/// Occurs after the current item has changed.
		/// </summary>
		public event EventHandler CurrentChanged;

		/// <summary>
		/// Occurs when the current item is being changed.
		/// </summary>
		public event CurrentChangingEventHandler CurrentChanging;

		/// <summary>
		/// Occurs when the view has changed.
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		/// <summary>
		/// Gets the current item.
		/// </summary>
		public object CurrentItem { get { return _currentItem; } }

		/// <summary>
		/// Gets the position of the current item.
		/// </summary>
		public int CurrentPosition { get { return _currentPos; } }

		/// <summary>
		/// Gets a value indicating whether the current item is beyond the end of the view.
		/// </summary>
		public bool IsCurrentAfterLast
		{
			get
			{
				int cnt = Count;
				// An empty view is both before the first and after the last item.
				return cnt == 0 || _currentPos >= cnt;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the current item is before the beginning of the view.
		/// </summary>
		public bool IsCurrentBeforeFirst
		{
			get { return _currentPos < 0 || Count == 0; }
		}

		/// <summary>
		/// Sets the specified item to be the current item.
		/// </summary>
		public bool MoveCurrentTo( object item )
		{
			return MoveCurrentToPositionCore( IndexOf( item ) );
		}

		/// <summary>
		/// Sets the first item to be the current item.
		/// </summary>
		public bool MoveCurrentToFirst()
		{
			return MoveCurrentToPositionCore( 0 );
		}

		/// <summary>
		/// Sets the last item to be the current item.
		/// </summary>
		public bool MoveCurrentToLast()
		{
			return MoveCurrentToPositionCore( Count - 1 );
		}

		/// <summary>
		/// Sets the item after the current item to be the current item.
		/// </summary>
		public bool MoveCurrentToNext()
		{
			int pos = CurrentPosition + 1;
			// Moving past the last item is allowed; current ends after the last and false is
			// returned.
			return pos <= Count && MoveCurrentToPositionCore( pos );
		}

		/// <summary>
		/// Sets the item at the specified position to be the current item.
		/// </summary>
		public bool MoveCurrentToPosition( int index )
		{
			return MoveCurrentToPositionCore( index );
		}

		/// <summary>
		/// Sets the item before the current item to be the current item.
		/// </summary>
		public bool MoveCurrentToPrevious()
		{
			int pos = CurrentPosition - 1;
			return pos >= -1 && MoveCurrentToPositionCore( pos );
		}

		/// <summary>
		/// Gets a value indicating whether the view supports grouping.
		/// </summary>
		public bool CanGroup { get { return true; } }

		/// <summary>
		/// Gets a value indicating whether the view supports sorting.
		/// </summary>
		public bool CanSort { get { return true; } }

		/// <summary>
		/// Gets or sets the source collection.
		/// </summary>
		public IEnumerable SourceCollection
		{
			get { return _sourceCollection; }
			set
			{
				if ( _sourceCollection != value )
				{
					InitDataSource( value );
				}
			}
		}

		/// <summary>
		/// Gets the descriptions of how the items are grouped.
		/// </summary>
		public ObservableCollection<GroupDescription> GroupDescriptions { get { return _groupDescriptions; } }

		/// <summary>
		/// Gets the descriptions of how the items are sorted.
		/// </summary>
		public SortDescriptionCollection SortDescriptions { get { return _sortDescriptions; } }

		/// <summary>
		/// Gets a value indicating whether the view supports filtering.
		/// </summary>
		public bool CanFilter { get { return true; } }

		/// <summary>
		/// Gets or sets the predicate used to filter items.
		/// </summary>
		public Predicate<object> Filter
		{
			get { return _filter; }
			set
			{
				if ( _filter != value )
				{
					_filter = value;
					RefreshOrDefer();
				}
			}
		}

		/// <summary>
		/// Enters a defer cycle that delays refreshing until it is disposed.
		/// </summary>
		public IDisposable DeferRefresh()
		{
			return new DeferNotifications( this );
		}

		/// <summary>
		/// Recreates the view.
		/// </summary>
		public void Refresh()
		{
			RefreshInternal();
		}

		/// <summary>
		/// Gets a value indicating whether a new item can be added.
		/// </summary>
		public bool CanAddNew
		{
			get { return IsEditableSource && GetItemType() != null; }
		}

		/// <summary>
		/// Gets a value indicating whether items can be removed.
		/// </summary>
		public bool CanRemove { get { return IsEditableSource; } }

		/// <summary>
		/// Gets a value indicating whether an add transaction is in progress.
		/// </summary>
		public bool IsAddingNew { get { return _addingItem != null; } }

		/// <summary>
		/// Gets the item being added.
		/// </summary>
		public object CurrentAddItem { get { return _addingItem; } }

		/// <summary>
		/// Gets the position of the new item placeholder; the view has none.
		/// </summary>
		public NewItemPlaceholderPosition NewItemPlaceholderPosition
		{
			get { return NewItemPlaceholderPosition.None; }
			set { }
		}

		/// <summary>
		/// Creates and adds a new item to the source collection.
		/// </summary>
		public object AddNew()
		{
			return AddNewCore();
		}

		/// <summary>
		/// Cancels the add transaction and removes the new item.
		/// </summary>
		public void CancelNew()
		{
			if ( _addingItem != null )
			{
				RemoveCore( _addingItem );
			}
		}

		/// <summary>
		/// Commits the add transaction.
		/// </summary>
		public void CommitNew()
		{
			FinalizeNewOrEdit( false, false );
		}

		/// <summary>
		/// Begins an edit transaction of the specified item.
		/// </summary>
		public void EditItem( object item )
		{
			// Null, and the item already under an add or edit transaction, are ignored; while
			// adding, only the new item is compared.
			if ( item == null || item == ( _addingItem ?? _editingItem ) )
			{
				return;
			}
			CheckCanEdit();
			// Only one add or edit transaction is open at a time, so a pending one is committed
			// first.
			CommitPendingChanges();
			_editingItem = item;
			IEditableObject edit = item as IEditableObject;
			if ( edit != null )
			{
				edit.BeginEdit();
			}
		}

		/// <summary>
		/// Commits the edit transaction.
		/// </summary>
		public void CommitEdit()
		{
			FinalizeNewOrEdit( true, false );
		}

		/// <summary>
		/// Cancels the edit transaction.
		/// </summary>
		public void CancelEdit()
		{
			FinalizeNewOrEdit( true, true );
		}

		/// <summary>
		/// Gets a value indicating whether the edited item can restore its original values.
		/// </summary>
		public bool CanCancelEdit { get { return _editingItem is IEditableObject; } }

		/// <summary>
		/// Gets a value indicating whether an edit transaction is in progress.
		/// </summary>
		public bool IsEditingItem { get { return _editingItem != null; } }

		/// <summary>
		/// Gets the item being edited.
		/// </summary>
		public object CurrentEditItem { get { return _editingItem; } }

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Gets a value indicating whether the page index can be changed.
		/// </summary>
		public bool CanChangePage { get { return true; } }

		/// <summary>
		/// Gets a value indicating whether the page index is changing.
		/// </summary>
		public bool IsPageChanging { get { return false; } }

		/// <summary>
		/// Gets the number of items in the view without paging.
		/// </summary>
		public int ItemCount { get { return CountCore; } }

		/// <summary>
		/// Gets the total number of items in the view without paging.
		/// </summary>
		public int TotalItemCount { get { return CountCore; } }

		/// <summary>
		/// Gets the index of the current page.
		/// </summary>
		public int PageIndex { get { return _pageIndex; } }

		/// <summary>
		/// Gets or sets the number of items on a page; zero turns paging off.
		/// </summary>
		public int PageSize
		{
			get { return _pageSize; }
			set
			{
				if ( value < 0 )
				{
					throw new ArgumentException( "Invalid page size" );
				}
				if ( value != _pageSize )
				{
					ViewCurrencyState prevCurr = new ViewCurrencyState( this );
					_pageSize = value;
					if ( !IsRefreshDeferred )
					{
						// Zero turns paging off and sets PageIndex to -1. While refresh is
						// deferred, the refresh that ends the deferral sets the page index.
						RefreshPaging( false, _pageSize > 0 ? 0 : -1, prevCurr );
					}
					else
					{
						SetFlag( Flags.NeedsRefresh, true );
					}
				}
			}
		}

		/// <summary>
		/// Gets the number of pages.
		/// </summary>
		public int PageCount
		{
			get
			{
				if ( IsPaging )
				{
					// Within an update, the count frozen at its start is returned, so pages do not
					// appear or vanish mid-change.
					if ( _pagedTrans.PageCount > 0 )
					{
						return _pagedTrans.PageCount;
					}
					int cnt = CountCore;
					// An empty or single-item view still has one page.
					if ( cnt < 2 )
					{
						return 1;
					}
					// Rounds up: 23 items at PageSize 10 give 2 full pages plus a partial one, so
					// 3.
					int pages = cnt / PageSize;
					if ( cnt % PageSize != 0 )
					{
						pages++;
					}
					return pages;
				}
				return 0;
			}
		}

		private bool IsPaging { get { return PageSize > 0; } }

		private bool IsLastPage
		{
			get { return !IsPaging || PageIndex >= PageCount - 1; }
		}

		/// <summary>
		/// Occurs after the page index has changed.
		/// </summary>
		public event EventHandler<EventArgs> PageChanged;

		/// <summary>
		/// Occurs when the page index is being changed.
		/// </summary>
		public event EventHandler<PageChangingEventArgs> PageChanging;

		/// <summary>
		/// Moves current item in the view to next page.
		/// </summary>
		/// <returns>true - current was moved, false - otherwise.</returns>
		/// <seealso cref="IPagedCollectionView.MoveToPreviousPage"/>
		/// <seealso cref="IPagedCollectionView.MoveToLastPage"/>
		/// <seealso cref="IPagedCollectionView.MoveToFirstPage"/>
		/// <seealso cref="IPagedCollectionView.MoveToPage(int)"/>
		public bool MoveToNextPage()
		{
			return MoveToPage( PageIndex + 1 );
		}

		/// <summary>
		/// Moves current item in the view to the specified page.
		/// </summary>
		/// <param name="pageIndex"></param>
		/// <returns>true - current was moved, false - otherwise.</returns>
		/// <seealso cref="IPagedCollectionView.MoveToPreviousPage"/>
		/// <seealso cref="IPagedCollectionView.MoveToLastPage"/>
		/// <seealso cref="IPagedCollectionView.MoveToFirstPage"/>
		/// <seealso cref="IPagedCollectionView.MoveToNextPage"/>
		public bool MoveToPage( int pageIndex )
		{
			// No page change while refresh is deferred, an add is open, paging is off, or the
			// index is outside 0 to PageCount - 1. Staying on the same page returns true without
			// events.
			if ( !IsPaging || IsRefreshDeferred
				|| ( pageIndex < 0 || pageIndex >= PageCount )
				|| ( _addingItem != null ) )
			{
				return false;
			}

			if ( _pageIndex != pageIndex )
			{
				RefreshPaging(
					true, // can cancel
					pageIndex,
					new ViewCurrencyState( this )
					);
			}
			return true;
		}

		/// <summary>
		/// Moves current item in the view to nthe previous page.
		/// </summary>
		/// <returns>true - current was moved, false - otherwise.</returns>
		/// <seealso cref="IPagedCollectionView.MoveToFirstPage"/>
		/// <seealso cref="IPagedCollectionView.MoveToLastPage"/>
		/// <seealso cref="IPagedCollectionView.MoveToNextPage"/>
		/// <seealso cref="IPagedCollectionView.MoveToPage(int)"/>
		public bool MoveToPreviousPage()
		{
			return this.MoveToPage( PageIndex - 1 );
		}

		/// <summary>
		/// Moves current item in the view to last page.
		/// </summary>
		/// <returns>true - current was moved, false - otherwise.</returns>
		/// <seealso cref="IPagedCollectionView.MoveToNextPage"/>
		/// <seealso cref="IPagedCollectionView.MoveToPreviousPage"/>
		/// <seealso cref="IPagedCollectionView.MoveToFirstPage"/>
		/// <seealso cref="IPagedCollectionView.MoveToPage(int)"/>
		public bool MoveToLastPage()
		{
			return MoveToPage( PageCount - 1 );
		}

		/// <summary>
		/// Moves current item in the view to nthe first page.
		/// </summary>
		/// <returns>true - current was moved, false - otherwise.</returns>
		/// <seealso cref="IPagedCollectionView.MoveToPreviousPage"/>
		/// <seealso cref="IPagedCollectionView.MoveToLastPage"/>
		/// <seealso cref="IPagedCollectionView.MoveToNextPage"/>
		/// <seealso cref="IPagedCollectionView.MoveToPage(int)"/>
		public bool MoveToFirstPage()
		{
			return MoveToPage( 0 );
		}

		/// <summary>
		/// Gets or sets a <see cref="CultureInfo"/> that the view uses in sort descriptions and sort comparisons.
		/// </summary>
		/// <remarks>
		/// If set to <b>null</b>, the view uses the <b>CultureInfo.CurrentCulture</b>.
		/// </remarks>
		/// <value>Locale information about a specific culture.</value>
		public CultureInfo Culture
		{
			get { return _culture ?? CultureInfo.CurrentCulture; }
			set
			{
				if ( _culture != value )
				{
					_culture = value;
					// Culture affects only sorting and grouping, so other views are not rebuilt.
					if ( this.NeedsRowsetTransformation || this.IsGrouping )
					{
						RefreshOrDefer();
					}
				}
			}
		}

		private bool NeedsRefresh { get { return GetFlag( Flags.NeedsRefresh ); } }

		/// <summary>
		/// Returns a value indicating whether a specified item passes the filter test.
		/// This method has no effect when <see cref="ICollectionView.Filter"/> is not overriden.
		/// </summary>
		/// <param name="item">The item to check.</param>
		/// <returns>true - if the item passes the filer test, otherwise - false.</returns>
		public bool PassesFilter( object item )
		{
			return !CanFilter || ( Filter == null ) || ( Filter.Invoke( item ) );
		}

		/// <summary>
		/// Gets or sets customized comparer used to sort collection items.
		/// </summary>
		/// <remarks>
		/// The custom comparer applies instead of SortDescriptions only;
		/// if GroupDescritptions are not empty, they are being sorted with custom comparer while
		/// group items (childs) are ordered by sort descriptions or in source order.
		/// </remarks>
		public IComparer<object> CustomSort
		{
			get { return _customSort; }
			set
			{
				if ( _customSort != value )
				{
					_customSort = value;
					if ( _customSort != null )
					{
						// Clearing SortDescriptions raises SomeSortDescriptionsChanged, which
						// refreshes. A direct refresh is needed only when there was nothing to
						// clear.
						if ( SortDescriptions.Count > 0 )
						{
							SortDescriptions.Clear();
						}
						else
						{
							RefreshOrDefer();
						}
					}
					else
					{
						RefreshOrDefer();
					}
				}
			}
		}

		private IList ActualSourceList { get { return _actualSourceList; } }

		internal IList ExposedList { get { return _exposedList; } }

		private List<object> ExposedCache { get { return _exposedCache; } }

		private SourceCollectionKind SourceKind { get { return _sourceKind; } }

		/// <devdoc>
		/// Returns the synchronization object for the source object.
		/// </devdoc>
		protected object SyncRoot
		{
			[SuppressMessage( "Microsoft.Security", "CA2140:TransparentMethodsMustNotReferenceCriticalCode" )]
			get
			{
				ICollection cltn = SourceCollection as ICollection;
				return ( cltn != null ) ? cltn.SyncRoot : ( this.SourceCollection );
			}
		}

		private bool NeedsRowsetTransformation { get { return HasLocalSort || HasLocalFilter; } }

		private bool IsReordered { get { return NeedsRowsetTransformation || IsGrouping; } }

		private bool GetFlag( Flags flag )
		{
			return ( _flags & flag ) == flag;
		}

		private void SetFlag( Flags flag, bool on )
		{
			if ( on )
			{
				_flags |= flag;
			}
			else
			{
				_flags &= ~flag;
			}
		}

		private static List<object> CreateList( IEnumerable source )
		{
			if ( source == null )
			{
				return new List<object>();
			}
			List<object> ret;
			ICollection cltn = source as ICollection;
			if ( cltn != null )
			{
				// Preallocated when the source's count is known.
				ret = new List<object>( cltn.Count );
			}
			else
			{
				ret = new List<object>();
			}
			IEnumerator etor = source.GetEnumerator();
			while ( etor.MoveNext() )
			{
				ret.Add( etor.Current );
			}
			return ret;
		}

		/// <summary>
		/// Gets a value indicating whether the source collection is empty.
		/// </summary>
		/// <value>
		/// True if the view has no items; otherwise, false.
		/// </value>
		public bool IsEmpty { get { return CountCore == 0; } }

		private bool IsRefreshDeferred { get { return _refreshDeferred > 0; } }

		/// <summary>
		/// Refreshes the view if the refreshing is not deferred, otherwise sets refresh pending.
		/// </summary>
		protected void RefreshOrDefer()
		{
			if ( IsRefreshDeferred )
			{
				SetFlag( Flags.NeedsRefresh, true );
			}
			else
			{
				RefreshInternal();
			}
		}

		internal void RefreshInternal()
		{
			RefreshOverride();
			SetFlag( Flags.NeedsRefresh, false );
		}

		/// <summary>
		/// Recreates the view around source.
		/// </summary>
		protected void RefreshOverride()
		{
			this._actualComparer = null;
			ViewCurrencyState prevCurr = new ViewCurrencyState( this );
			// A refresh always returns a paged view to its first page.
			_pageIndex = IsPaging ? 0 : -1;
			// Listeners are told before the rebuild. The argument is non-cancellable because the
			// refresh goes ahead regardless.
			this.OnCurrentChanging( _nonCancellableCurrentChangingArgs );

			if ( GetFlag( Flags.NeedsSourceCache ) )
			{
				// A non-list source is re-enumerated on every refresh.
				_sourceCache = CreateList( this.SourceCollection );
			}

			if ( GetFlag( Flags.ActualSourceIsCache ) )
			{
				_actualSourceList = _sourceCache;
			}
			else
			{
				_actualSourceList = _list;
			}

			if ( this.NeedsRowsetTransformation )
			{
				_exposedCache = GetTransformedList( _actualSourceList );
				_exposedList = _exposedCache;
			}
			else
			{
				_exposedCache = null;
				_exposedList = _actualSourceList;
			}

			PerformGrouping();

			// A view before its first item stays there, and one after its last moves to the new
			// end. Otherwise the previous current item is kept if still shown, else the first item
			// becomes current.
			if ( prevCurr.IsCurrentBeforeFirst || this.IsEmpty )
			{
				SetCurrent( null, -1 );
			}
			else if ( prevCurr.IsCurrentAfterLast )
			{
				SetCurrent( null, this.Count );
			}
			else
			{
				int curIdx = ( prevCurr.CurrentItem != null ) ? this.IndexOf( prevCurr.CurrentItem ) : -1;
				if ( curIdx >= 0 )
				{
					SetCurrent( prevCurr.CurrentItem, curIdx );
				}
				else if ( !IsEmpty )
				{
					SetCurrent( this[0], 0 );
				}
				else
				{
					SetCurrent( null, -1 );
				}
			}

			OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );

			OnPropertyChanged( "Count" );
			OnCurrentChanged();
			RaiseCurrencyPropertiesChanged( prevCurr, false );
		}

		private void RefreshPaging( bool canCancel, int newIndex, ViewCurrencyState prevCurr )
		{
			// A cancel is honored only when canCancel is true, so a PageSize change always
			// proceeds. PageChanging is not raised if CurrentChanging was cancelled.
			if ( !OnCurrentChanging(
				new CurrentChangingEventArgs( canCancel ) )
				|| !OnPageChanging( new PageChangingEventArgs( newIndex ) )
				)
			{
				if ( canCancel )
				{
					return;
				}
			}

			_pageIndex = newIndex;

			this.RefreshPagedGroups();

			OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );

			OnPropertyChanged( "Count" );

			if ( this.Count > 0 )
			{
				SetCurrent( this[0], 0 );
			}
			else
			{
				SetCurrent( null, -1 );
			}

			this.RaiseCurrencyPropertiesChanged( prevCurr, false );
			this.OnPageChanged();
			this.OnCurrentChanged();
		}

		/// <summary>
		/// Rebuilds the group hierarchy of the current page.
		/// </summary>
		private void RefreshPagedGroups()
		{
			if ( !IsPaging )
				return;

			if ( IsGrouping )
			{
				_groupPage.BuildGroups();
				return;
			}
			if ( _groupPage.IsBuilt )
				_groupPage.Reset();
		}

		/// <summary>
		/// Refresh all views of the collection based on collection changed event arguments.
		/// </summary>
		/// <param name="args">
		/// Describes changes in source cillection.
		/// </param>
		protected void ProcessCollectionChanged( NotifyCollectionChangedEventArgs args )
		{
			// Only the first item of NewItems or OldItems is used, so the source must report
			// single-item changes. The update transaction lets paging reconcile the page once,
			// when the outermost update ends.
			ViewCurrencyState prevCurr = new ViewCurrencyState( this );
			this.BeginUpdateTrans();
			try
			{
				bool needsTransform = this.NeedsRowsetTransformation;
				bool mustGroup = this.IsGrouping;

				// The cache is patched first, so later lookups against the actual list see the
				// change. A Reset rebuilds it during refresh instead.
				if ( args.Action != NotifyCollectionChangedAction.Reset
					&& GetFlag( Flags.NeedsSourceCache ) )
				{
					UpdateNonFilteredCache( _sourceCache, args );
				}

				NotifyCollectionChangedEventArgs newArgs = null;
				NotifyCollectionChangedEventArgs extraArgs = null;

				switch ( args.Action )
				{
					case NotifyCollectionChangedAction.Add:
						{
							object item = args.NewItems[0];

							// The item being added is always shown last. When not paging it is
							// placed at CountCore - 1; when paging, TransToPagedArgs places it. It
							// enters neither the sorted list nor the group tree here.
							if ( _addingItem != null && _addingItem == item )
							{
								if ( IsPaging )
								{
									newArgs = new NotifyCollectionChangedEventArgs(
										NotifyCollectionChangedAction.Add,
										_addingItem,
										args.NewStartingIndex
										);
								}
								else
								{
									newArgs = new NotifyCollectionChangedEventArgs(
										NotifyCollectionChangedAction.Add,
										_addingItem,
										CountCore - 1
										);
								}
							}
							else
							{
								// -1 means not shown. With no sort, filter or grouping, the source
								// args are passed on unchanged, since source and view indexes then
								// agree.
								int newIdx = -1;
								if ( PassesFilter( item ) )
								{
									if ( needsTransform )
									{
										newIdx = AddExposedItem( item, args );
									}
									if ( mustGroup )
									{
										newIdx = AddToGroupTree( item, needsTransform ? newIdx : args.NewStartingIndex );
									}
									newArgs = newIdx >= 0
												  ?
													  new NotifyCollectionChangedEventArgs(
													  NotifyCollectionChangedAction.Add,
													  item,
													  newIdx )
												  :
													  args;

									this.UpdateCurrentAfterAddition( item, GlobalToExposedIdx( newArgs.NewStartingIndex ) );
								}
							}
						}
						break;

					case NotifyCollectionChangedAction.Remove:
						{
							object item = args.OldItems[0];
							// _addingItem is still set, so CountCore still counts it and CountCore
							// - 1 is the position it was shown at.
							if ( this._addingItem != null && this._addingItem == item && this.IsReordered )
							{
								newArgs = new NotifyCollectionChangedEventArgs(
									NotifyCollectionChangedAction.Remove,
									item, CountCore - 1
									);

								if ( !IsPaging )
								{
									this._addingItem = null;
								}
							}
							else
							{
								// -2 means no transformation applied, so the source args are
								// passed on. -1 means the item was not shown, so no event is
								// raised.
								int remIndex = -2;
								if ( needsTransform )
								{
									remIndex = RemoveExposedItem( item, args );
								}
								if ( mustGroup )
								{
									remIndex = RemoveFromGroupTree( item );
								}
								if ( remIndex != -1 )
								{
									newArgs = remIndex >= 0
												  ?
													  new NotifyCollectionChangedEventArgs(
													  NotifyCollectionChangedAction.Remove,
													  item,
													  remIndex )
												  :
													  args;
									this.UpdateCurrentAfterRemoval( GlobalToExposedIdx( newArgs.OldStartingIndex ) );
								}
							}
						}
						break;

					case NotifyCollectionChangedAction.Replace:
						{
							object old = args.OldItems[0];
							object nu = args.NewItems[0];

							object editing = _addingItem ?? _editingItem;

							// A Replace involving the item under an add or edit transaction is
							// ignored; finalizing that item repositions it.
							if ( editing != old && editing != nu )
							{
								int remIndex = -2;
								if ( needsTransform )
								{
									remIndex = RemoveExposedItem( old,
																  new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Remove,
																										args.OldItems[0],
																										args.OldStartingIndex )
										);
								}
								if ( mustGroup )
								{
									remIndex = RemoveFromGroupTree( old );
								}

								int addIndex = -2;
								if ( PassesFilter( nu ) )
								{
									if ( needsTransform )
									{
										addIndex = AddExposedItem( nu,
																   new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Add,
																										 nu,
																										 args.NewStartingIndex )
											);
									}
									if ( mustGroup )
									{
										addIndex = AddToGroupTree( nu, needsTransform ? addIndex : args.NewStartingIndex );
									}
								}
								else
								{
									addIndex = -1;
								}

								bool SameItem = old == nu;

								// Same view position gives a Replace event. Nothing is raised when
								// the item was hidden both before and after, or when the same
								// object came back with no grouping.
								if ( remIndex == addIndex )
								{
									if ( remIndex != -1 && ( mustGroup || !SameItem ) )
									{
										newArgs = remIndex >= 0
													  ?
														  new NotifyCollectionChangedEventArgs(
														  NotifyCollectionChangedAction.Replace,
														  args.NewItems[0],
														  args.OldItems[0],
														  remIndex )
													  :
														  args;

										if ( this.CurrentPosition == newArgs.OldStartingIndex )
										{
											SetCurrent( newArgs.NewItems[0], this.CurrentPosition );
										}
									}
								}
								else
								{
									bool wasRemoved = remIndex >= 0;
									bool wasAdded = addIndex >= 0;

									// The same object moving to another position is reported as a
									// Reset. Different objects give a Remove followed by an Add,
									// raised as a second event.
									if ( wasRemoved && wasAdded && SameItem )
									{
										newArgs = new NotifyCollectionChangedEventArgs(
											NotifyCollectionChangedAction.Reset
											);
									}
									else
									{
										if ( wasRemoved )
										{
											newArgs = new NotifyCollectionChangedEventArgs(
												NotifyCollectionChangedAction.Remove,
												args.OldItems[0],
												remIndex
												);
										}
										if ( wasAdded )
										{
											NotifyCollectionChangedEventArgs extra = new NotifyCollectionChangedEventArgs(
												NotifyCollectionChangedAction.Add,
												args.NewItems[0],
												addIndex
												);
											if ( newArgs != null )
											{
												extraArgs = extra;
											}
											else
											{
												newArgs = extra;
											}
										}
									}

									// Current shifts only when the change crosses it. A removal at
									// or before current with the add after it moves current back.
									// An add at or before current with the removal after it moves
									// current forward.
									if ( wasRemoved )
									{
										if ( wasAdded )
										{
											if ( remIndex <= this.CurrentPosition && addIndex > this.CurrentPosition )
											{
												this.UpdateCurrentAfterRemoval( GlobalToExposedIdx( remIndex ) );
											}
											else if ( addIndex <= this.CurrentPosition && remIndex > this.CurrentPosition )
											{
												this.UpdateCurrentAfterAddition( nu, GlobalToExposedIdx( addIndex ) );
											}
										}
										else
										{
											this.UpdateCurrentAfterRemoval( GlobalToExposedIdx( remIndex ) );
										}
									}
									else
									{
										this.UpdateCurrentAfterAddition( nu, GlobalToExposedIdx( addIndex ) );
									}
								}
							}
						}
						break;

					// Reset and any other action rebuild the view. The return skips the currency
					// events below, which the refresh raises itself; the finally still closes the
					// update.
					default:
						this.RefreshOrDefer();
						return;
				}

				if ( newArgs != null )
				{
					PostProcCCArgs( newArgs );
					PostProcCCArgs( extraArgs );

					// A Replace leaves Count unchanged.
					if ( newArgs.Action != NotifyCollectionChangedAction.Replace )
					{
						OnPropertyChanged( "Count" );
					}
				}

				this.RaiseCurrencyPropertiesChanged( prevCurr, true );
			}
			finally
			{
				this.EndUpdateTrans();
			}
		}

		private void OnCollectionChanged( NotifyCollectionChangedEventArgs args )
		{
			// designate our new item if needed
			if ( args.Action == NotifyCollectionChangedAction.Add
				&& _addItemIndexRequest == args.NewItems[0]
				)
			{
				_latestAddExposedIndex = args.NewStartingIndex;
			}

			if ( CollectionChanged != null )
			{
				CollectionChanged.Invoke( this, args );
			}
		}

		/// <summary>
		/// This event handler is invoked by CollectionChanged events of the source, so that changes are reflected in the view.
		/// </summary>
		/// <param name="sender">Will be the bound collection object.</param>
		/// <param name="args">Contains information about the change.</param>
		[SuppressMessage( "Microsoft.Security", "CA2140:TransparentMethodsMustNotReferenceCriticalCode" )]
		protected void OnSourceCollectionChanged( object sender, NotifyCollectionChangedEventArgs args )
		{
			ProcessCollectionChanged( args );
		}

		private bool OnCurrentChanging( CurrentChangingEventArgs args )
		{
			if ( CurrentChanging != null )
			{
				CurrentChanging( this, args );
			}
			return !args.Cancel;
		}

		private void OnCurrentChanged()
		{
			if ( CurrentChanged != null )
			{
				CurrentChanged( this, _argsObject );
			}
		}

		private bool OnPageChanging( PageChangingEventArgs args )
		{
			if ( PageChanging != null )
			{
				PageChanging( this, args );
			}
			return !args.Cancel;
		}

		private void OnPageChanged()
		{
			if ( PageChanged != null )
			{
				PageChanged( this, _argsObject );
			}
		}

		private List<object> GetTransformedList( IList sourceList )
		{
			//combine filter and sort results in single index list
			List<object> result;
			if ( HasLocalFilter )
			{
				result = new List<object>();
				foreach ( object item in sourceList )
				{
					if ( PassesFilter( item ) )
					{
						result.Add( item );
					}
				}
			}
			else
			{
				// Copied so that sorting never reorders the source list.
				result = CreateList( sourceList );
			}

			if ( HasLocalSort )
			{
				bool hasLocalComparer = CustomSort != null;
				if ( hasLocalComparer )
				{
					_actualComparer = CustomSort;
				}
				else
				{
					_actualComparer = new SourceDescriptionsComparer( this );
				}
				result.Sort( _actualComparer );
				// restore desc comparer state for thread safety
				if ( !hasLocalComparer )
				{
					( (SourceDescriptionsComparer)_actualComparer ).UncachedMode();
				}
			}
			else
			{
				_actualComparer = null;
			}

			return result;
		}

		/// <summary>
		/// (Re)builds grouping, if the view is grouped.
		/// </summary>
		protected void PerformGrouping()
		{
			if ( IsGrouping )
			{
				_groupRoot.BuildGroups();
				if ( IsPaging )
					_groupPage.BuildGroups();
			}
			else
			{
				_groupRoot.Reset();
				// Page groups as well.
				_groupPage.Reset();
			}
		}

		internal bool HasLocalFilter
		{
			get { return CanFilter && Filter != null; }
		}

		internal bool HasLocalSort
		{
			get { return CanSort && ( CustomSort != null || SortDescriptions.Count > 0 ); }
		}

		private bool IsGrouping
		{
			get { return GroupDescriptions.Count > 0; }
		}

		private bool IsGroupingAvailable
		{
			get
			{
				// Until the group tree is built, lookups use the flat list even when group
				// descriptions exist.
				return IsGrouping && _groupRoot.IsBuilt;
			}
		}

		private object GetItemAtCore( int index )
		{
			// NOTE-ADDNEW: check add-new (adding) item index
			if ( _addingItem != null && index == CountCore - 1 )
				return _addingItem;

			return IsGroupingAvailable ?
				_groupRoot.GetItemAt( index ) :
				ExposedList[ index ];
		}

		private int IndexOfCore( object item, bool canOptimize )
		{
			// NOTE-ADDNEW: check add-new (adding) item index
			if ( _addingItem != null && item == _addingItem )
				return CountCore - 1;

			int pos;
			if ( IsGroupingAvailable )
			{
				pos = _groupRoot.IndexOfItem( item, canOptimize );
			}
			else if ( canOptimize && HasLocalSort )
			{
				pos = FindInSortedList( ExposedCache, item, this.ActualComparer );
			}
			else
			{
				pos = ExposedList.IndexOf( item );
			}

			return ( pos >= 0 ) ? pos : -1;
		}

		private int CountCore
		{
			get
			{
				int result;
				if ( IsGroupingAvailable )
				{
					result = _groupRoot.ItemCount;
				}
				else
				{
					// should take into account whether the list is transformed
					result = ExposedList.Count;
					// While adding, the new item is not in the transformed list but is still shown
					// last, so it is counted here. Untransformed, it is already in ExposedList.
					if ( _addingItem != null && NeedsRowsetTransformation )
					{
						result++;
					}
				}
				return result;
			}
		}

		internal IComparer<object> ActualComparer { get { return _actualComparer; } }

		private int AddExposedItem( object item, NotifyCollectionChangedEventArgs addArgs )
		{
			if ( NeedsRowsetTransformation )
			{
				int idx = HasLocalSort ?
					ExposedCache.BinarySearch( addArgs.NewItems[0], this.ActualComparer ) :
					GetIndexInFilteredList( ExposedList, this.ActualSourceList, addArgs.NewStartingIndex, addArgs );
				// A negative result is the complement of an insertion point. A match means an
				// equal item exists, so the new item goes right after it.
				if ( idx < 0 )
				{
					idx = ~idx;
				}
				else
				{
					idx++;
				}
				ExposedList.Insert( idx, addArgs.NewItems[0] );
				return idx;
			}
			else
			{
				return addArgs.NewStartingIndex;
			}
		}

		private int RemoveExposedItem( object item, NotifyCollectionChangedEventArgs removeArgs )
		{
			if ( NeedsRowsetTransformation )
			{
				// With a sort, the item is found in the sorted cache. With a filter only, it is
				// located from its old source index.
				int idx = ( HasLocalSort ) ?
					ExposedCache.IndexOf( removeArgs.OldItems[0] ) :
					GetIndexInFilteredList( ExposedList, this.ActualSourceList, removeArgs.OldStartingIndex, removeArgs );
				if ( idx >= 0 )
				{
					ExposedList.RemoveAt( idx );
					return idx;
				}
				return -1;
			}
			else
			{
				return -1;
			}
		}

		internal static int FindInSortedList( IList< object > list, object item, IComparer< object > comparer )
		{
			// Several items may compare equal, and the search can land anywhere in their run. The
			// run is scanned forward, then backward, for the item itself by Equals. Example: keys
			// 1, 2, 2, 2, 3, where the item is the last 2 and the search lands on index 1; the
			// forward scan finds it at 3. An item outside the run yields the complement of the
			// landing index.
			int idx = MiscHelpers.BinarySearch( list, item, comparer );
			if ( idx >= 0 )
			{
				int oldIdx = idx;
				int lCount = list.Count;
				bool notFound = true;
				while ( ( idx < lCount ) && ( comparer.Compare( item, list[idx] ) == 0 ) )
				{
					if ( item.Equals( list[idx] ) )
					{
						notFound = false;
						break;
					}
					idx++;
				}
				if ( notFound )
				{
					for ( int j = oldIdx - 1; ( j >= 0 ) && ( comparer.Compare( item, list[j] ) == 0 ); j-- )
					{
						if ( item.Equals( list[j] ) )
						{
							notFound = false;
							idx = j;
							break;
						}
					}
				}
				if ( notFound )
				{
					idx = ~idx;
				}
			}
			return idx;
		}

		/// <summary>
		/// Returns a global created item's index.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="exposedListIdx"></param>
		/// <returns></returns>
		private int AddToGroupTree( object item, int exposedListIdx )
		{
			int newIdx;
			_groupRoot.AddItem( item, false, out newIdx, exposedListIdx );
			return newIdx;
		}

		/// <summary>
		/// Returns a global index of the removed item.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		private int RemoveFromGroupTree( object item )
		{
			return _groupRoot.RemoveItem( item );
		}

		private void UpdateNonFilteredCache( IList cacheList, NotifyCollectionChangedEventArgs changeArgs )
		{
			switch ( changeArgs.Action )
			{
				case NotifyCollectionChangedAction.Add:
					cacheList.Insert( changeArgs.NewStartingIndex, changeArgs.NewItems[0] );
					break;
				case NotifyCollectionChangedAction.Remove:
					cacheList.RemoveAt( changeArgs.OldStartingIndex );
					break;
				case NotifyCollectionChangedAction.Replace:
					cacheList[changeArgs.OldStartingIndex] = changeArgs.NewItems[0];
					break;
			}
		}

		private void UpdateCurrentAfterAddition( object addedItem, int index )
		{
			// A negative index means the item is not shown in this view or page.
			if ( index < 0 )
			{
				return;
			}
			if ( index <= CurrentPosition )
			{
				// Added item before or at current position.  Need to shift current to next item
				// in order to stay pointing at the same item.
				int newCurIdx = CurrentPosition + 1;
				int cnt = Count;
				if ( newCurIdx < cnt )
				{
					SetCurrent( this[newCurIdx], newCurIdx );
				}
				else
				{  // added item after last
					SetCurrent( null, cnt );
				}
			}
		}

		private void UpdateCurrentAfterRemoval( int index )
		{
			if ( index < 0 )
			{
				return;
			}
			// Example: current 5 with a removal at 2 becomes 4. The result is clamped to the last
			// item; an empty view gets -1.
			int newCurIdx = CurrentPosition;
			if ( CurrentPosition > index )
			{
				newCurIdx--;
			}
			newCurIdx = Math.Min( newCurIdx, Count - 1 );
			if ( newCurIdx >= 0 )
			{
				SetCurrent( this[newCurIdx], newCurIdx );
			}
			else
			{
				SetCurrent( null, -1 );
			}
		}

		private void UpdateCurrentAfterMove( object movedItem, int oldIndex, int newIndex )
		{
			if ( oldIndex == CurrentPosition )
			{
				SetCurrent( movedItem, newIndex );
			}
			else if ( oldIndex < CurrentPosition && newIndex >= CurrentPosition )
			{
				SetCurrent( CurrentItem, CurrentPosition - 1 );
			}
			else if ( newIndex <= CurrentPosition && oldIndex > CurrentPosition )
			{
				SetCurrent( CurrentItem, CurrentPosition + 1 );
			}
		}

		/// <devdoc>
		/// Finds where to insert an item in the result list, given the index into the non-filtered list where it was inserted.
		/// The lists are scanned from the nearer end; a change passed as an additional argument
		/// (added or removed item) is taken into account while matching items.
		/// </devdoc>
		private static int GetIndexInFilteredList( IList filteredList, IList nonFilteredList, int nonFilteredIndex, NotifyCollectionChangedEventArgs nonFilteredCorrection )
		{
			int lastIndex = nonFilteredList.Count;
			// The scan starts from the end nearer nonFilteredIndex: forward from 0 in the first
			// half, backward from the end otherwise.
			bool firstHalf = ( nonFilteredIndex <= lastIndex / 2 );
			// -2 matches no index the scan visits, so no correction applies unless one is set
			// below.
			int corrIdxAdd = -2; // invalidate correction values
			int corrIdxRemove = -2; // invalidate correction values
			object corrItemRemove = null;
			if ( nonFilteredCorrection != null )
			{
				switch ( nonFilteredCorrection.Action )
				{
					case NotifyCollectionChangedAction.Add:
						corrIdxAdd = nonFilteredCorrection.NewStartingIndex;
						break;
					case NotifyCollectionChangedAction.Remove:
						corrIdxRemove = nonFilteredCorrection.OldStartingIndex;
						corrItemRemove = nonFilteredCorrection.OldItems[0];
						break;
				}
			}

			int increment, i, iEnd, jEnd, j;
			if ( firstHalf )
			{
				increment = 1;
				i = 0;
				iEnd = filteredList.Count;
				j = 0;
				jEnd = nonFilteredIndex + 1;
			}
			else
			{
				increment = -1;
				i = filteredList.Count - 1;
				iEnd = -1;
				j = nonFilteredList.Count - 1;
				jEnd = nonFilteredIndex - 1;
			}
			bool stillFired = false;
			bool matchingStarted = false;
			bool itemJustRemovedAt = true;
			for ( ; i != iEnd && j != jEnd; )
			{
				object filteredItem = filteredList[i];
				stillFired = false;
				while ( j != jEnd && !stillFired )
				{
					object nonFilteredItem;
					// let to view item as if it was removed - use defined one for number adjustment only.
					if ( j == corrIdxRemove )
					{
						if ( itemJustRemovedAt == firstHalf )
						{
							nonFilteredItem = corrItemRemove;
						}
						else
						{
							nonFilteredItem = nonFilteredList[j];
						}
						if ( itemJustRemovedAt )
						{
							j -= increment;
							jEnd -= increment;
						}
						itemJustRemovedAt = false;
					}
					// normal item.
					else
					{
						nonFilteredItem = nonFilteredList[j];
					}
					// An added item is already in the non-filtered list but not in the filtered
					// one. It is skipped for matching, and the end bound moves one step further.
					if ( j == corrIdxAdd )
					{
						jEnd += increment;
					}
					else
					{
						stillFired = filteredItem.Equals( nonFilteredItem );
						matchingStarted = matchingStarted || stillFired;
					}
					j += increment;
				}
				i += increment;
			}
			// Follows the BinarySearch convention of the callers. A non-negative result is the
			// index of the filtered item matched last; a negative one is the complement of an
			// insertion point.
			if ( stillFired )
			{
				return i - increment;
			}
			else
			{
				if ( i == iEnd )
				{
					return matchingStarted ? ~( i - increment ) : ~( firstHalf ? 0 : filteredList.Count );
				}
				else
				{
					return ~( firstHalf ? i - 1 : i + 2 );
				}
			}
		}

		private void RaiseCurrencyPropertiesChanged( ViewCurrencyState prevState, bool raiseCurrentChangeEvents )
		{
			bool curIdxChanged = this.CurrentPosition != prevState.CurrentPosition;
			bool curItemChanged = this.CurrentItem != prevState.CurrentItem;

			if ( raiseCurrentChangeEvents )
			{
				// The change has already happened, so CurrentChanging is raised non-cancellable
				// just before CurrentChanged.
				if ( curIdxChanged || curItemChanged )
				{
					OnCurrentChanging( _nonCancellableCurrentChangingArgs );
					OnCurrentChanged();
				}
			}
			// PAGING
			if ( this.PageSize != prevState.PageSize )
			{
				OnPropertyChanged( "PageSize" );
			}
			if ( this.PageIndex != prevState.PageIndex )
			{
				OnPropertyChanged( "PageIndex" );
			}
			if ( this.PageCount != prevState.PageCount )
			{
				OnPropertyChanged( "PageCount" );
			}
			if ( this.IsCurrentAfterLast != prevState.IsCurrentAfterLast )
			{
				OnPropertyChanged( "IsCurrentAfterLast" );
			}
			if ( this.IsCurrentBeforeFirst != prevState.IsCurrentBeforeFirst )
			{
				OnPropertyChanged( "IsCurrentBeforeFirst" );
			}
			// PAGING END
			if ( curIdxChanged )
			{
				OnPropertyChanged( "CurrentPosition" );
			}
			if ( curItemChanged )
			{
				OnPropertyChanged( "CurrentItem" );
			}
		}

		private void OnPropertyChanged( string propertyName )
		{
			if ( PropertyChanged != null )
			{
				PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
			}
		}

		private bool MoveCurrentToPositionCore( int position )
		{
			int cnt = Count;
			// -1 and Count are legal and mean before the first and after the last item. The result
			// is true only when current ends on an item.
			if ( position < -1 || position > cnt )
			{
				throw new ArgumentOutOfRangeException( "Invalid position" );
			}
			if ( position != CurrentPosition )
			{
				if ( OnCurrentChanging(
					new CurrentChangingEventArgs() ) )
				{
					bool oldIsCurAfterLast = IsCurrentAfterLast;
					bool oldIsCurBeforeFirst = IsCurrentBeforeFirst;

					if ( position < 0 )
					{
						SetCurrent( null, -1 );
					}
					else if ( position >= cnt )
					{
						SetCurrent( null, cnt );
					}
					else
					{
						SetCurrent( this[position], position );
					}
					OnCurrentChanged();
					if ( IsCurrentAfterLast != oldIsCurAfterLast )
					{
						OnPropertyChanged( "IsCurrentAfterLast" );
					}
					if ( IsCurrentBeforeFirst != oldIsCurBeforeFirst )
					{
						OnPropertyChanged( "IsCurrentBeforeFirst" );
					}
					OnPropertyChanged( "CurrentPosition" );
					OnPropertyChanged( "CurrentItem" );
				}
			}
			return ( ( CurrentPosition >= 0 ) && ( CurrentPosition < cnt ) );
		}

		private void SetCurrent( object newItem, int newPosition )
		{
			// An empty view always gets position -1, whatever is requested.
			_currentPos = ( Count == 0 ) ? -1 : newPosition;
			_currentItem = newItem;
		}

		private void SomeSortDescriptionsChanged( object sender, NotifyCollectionChangedEventArgs e )
		{
			// Resolve influence CustomSort and SortDescritions.
			if ( SortDescriptions.Count > 0 )
			{
				this._customSort = null;
			}
			RefreshOrDefer();
		}

		private void GroupDescriptions_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
		{
			bool wasBuilt = _groupRoot.IsBuilt;
			RefreshOrDefer();
			// PropertyChanged reset the group binding. 
			if ( wasBuilt != _groupRoot.IsBuilt )
			{
				OnPropertyChanged( "GroupDescriptions" );
			}
		}
		#region Member access helpers

		private void InsertCore( int index, object item )
		{
			CheckCanAdd();

			// In a sorted, filtered or grouped view, a view index has no matching source position,
			// so the item is appended to the source.
			if ( IsReordered )
			{
				index = -1;
			}

			if ( index < 0 )
			{
				index = _actualSourceList.Add( item );
			}
			else
			{
				_actualSourceList.Insert( index, item );
			}

			if ( !GetFlag( Flags.SourceChangeNotifications ) )
			{
				int evtIdx = index;
				// The list may have placed the item elsewhere, so it is looked up; if it is
				// absent, no event is raised.
				if ( _actualSourceList[index] != item )
				{
					evtIdx = _actualSourceList.IndexOf( item );
				}
				if ( evtIdx >= 0 )
				{
					ProcessCollectionChanged( new NotifyCollectionChangedEventArgs(
												  NotifyCollectionChangedAction.Add,
												  item,
												  evtIdx ) );
				}
			}
		}

		private object AddNewCore()
		{
			CheckCanAddNew();

			CommitPendingChanges();

			BeginUpdateTrans();
			try
			{
				int countBeforeAdd = Count;
				int globalInsertIdx = countBeforeAdd;

				// On a paged view, the new item goes in at the global index just after the page's
				// last item.
				if ( globalInsertIdx > 0 && IsPaging )
				{
					globalInsertIdx = ExposedToGlobalIdx( globalInsertIdx - 1 ) + 1;

					// A full page first loses its last item, so the new item can be shown at the
					// end without exceeding PageSize. The insert then takes that item's global
					// index, pushing it to the next page.
					if ( this.Count >= PageSize )
					{
						// the page is full: take off its last item
						this._pagedTrans.IncrementEnd( -1 );
						globalInsertIdx--;

						object remItem = this[countBeforeAdd - 1];
						// The new item bypasses the normal group-page path, so the displaced item
						// is removed from the group page here.
						if ( IsGroupingAvailable )
						{
							// remove item from grouping
							this._groupPage.RemoveItem( remItem );
						}

						// On the last page, Count comes from CountCore and ignores the end shift.
						// The -1 makes Count drop by one while the Remove event is raised.
						if ( this.IsLastPage )
						{
							_countInqr = -1; // workaround to avoid Count poping-up while new item added
						}

						try
						{
							OnCollectionChanged( new NotifyCollectionChangedEventArgs(
								NotifyCollectionChangedAction.Remove,
								remItem,
								countBeforeAdd - 1
								)
							);
						}
						finally
						{
							_countInqr = 0;
						}
					}
				}

				// we add a new item to the end of page in any cases
				if ( IsPaging && IsLastPage && ( countBeforeAdd == PageSize ) )
				{
					_countInqr = -1; // workaround to avoid Count poping-up while new item added
				}
				try
				{
					// Create the new item and add it to the source collection.
					// The exposed collection is updated by the collection change processing.
					_addingItem = Activator.CreateInstance( GetItemType() );

					// The Add path for the new item never calls AddToGroupTree, and PostProcCCArgs
					// skips the group page for it, so both group trees take it here.
					if ( IsGrouping )
					{
						_groupRoot.AddAddNewItem( _addingItem );
						if ( IsPaging )
						{
							_groupPage.AddAddNewItem( _addingItem );
						}
					}

					InsertCore( globalInsertIdx, _addingItem );
				}
				finally
				{
					_countInqr = 0;
				}

				// Called after the insert, so the item's edit session lasts until CommitNew or
				// CancelNew.
				if ( _addingItem is IEditableObject )
				{
					( (IEditableObject)_addingItem ).BeginEdit();
				}

			}
			finally
			{
				EndUpdateTrans();
			}

			return _addingItem;
		}

		/// <summary>
		/// Removes item at <paramref name="index"/> type the source list.
		/// </summary>
		/// <param name="index">Global index.</param>
		/// <remarks>
		/// In case of paging, teh index is not checked, and incorrect one may cause an exceprion thrown.
		/// The method is used by user-friendly <see cref="C1CollectionView.RemoveAt"/>.
		/// </remarks>
		private void RemoveAtCore( int index )
		{
			CheckCanRemove();

			object item = GetItemAtCore( index );
			// Taken before the removal, since processing the Remove may clear _addingItem.
			bool isAddingToRemove = _addingItem != null && item == _addingItem;
			if ( _editingItem == item )
			{
				_editingItem = null;
			}
			int actIdx = _actualSourceList.IndexOf( item );
			if ( actIdx >= 0 )
			{
				BeginUpdateTrans();
				try
				{
					_actualSourceList.RemoveAt( actIdx );

					// When the source notifies, its own event drives ProcessCollectionChanged;
					// raising it here as well would process the removal twice.
					if ( !GetFlag( Flags.SourceChangeNotifications ) )
					{
						ProcessCollectionChanged( new NotifyCollectionChangedEventArgs(
													  NotifyCollectionChangedAction.Remove,
													  item,
													  actIdx ) );
					}
					// _addingItem could be reset while processing the collection chaning, but we also remove grouping for it.
					if ( isAddingToRemove && IsGrouping )
					{
						_groupRoot.RemoveAddNew( item );
						if ( IsPaging )
							_groupPage.RemoveAddNew( item );
					}
					if ( isAddingToRemove )
					{
						_addingItem = null;
					}
					_countInqr = 0;
				}
				finally
				{
					try
					{
						EndUpdateTrans();
					}
					finally
					{
						_countInqr = 0;
					}
				}
			}
		}

		/// <summary>
		/// Removes an item from C1 data source.
		/// </summary>
		/// <param name="item">Item to remove.</param>
		/// <returns></returns>
		private bool RemoveCore( object item )
		{
			int idx = IndexOfCore( item, true );
			if ( idx >= 0 )
			{
				RemoveAtCore( idx );
				return true;
			}
			return false;
		}

		private void FinalizeNewOrEdit( bool isEdit, bool isCancel )
		{
			BeginUpdateTrans();
			try
			{
				object editItem;
				if ( isEdit )
				{
					if ( _editingItem == null )
					{
						return;
					}
					editItem = _editingItem;
				}
				else
				{
					if ( _addingItem == null )
					{
						return;
					}
					editItem = _addingItem;
				}

				if ( isEdit )
				{
					IEditableObject edit = editItem as IEditableObject;
					if ( edit != null )
					{
						if ( isCancel )
						{
							edit.CancelEdit();
						}
						else
						{
							edit.EndEdit();
						}
					}
					int actIdx = _actualSourceList.IndexOf( editItem );
					// Cleared before processing, so the Replace branch, which ignores the current
					// edit item, handles this change.
					_editingItem = null;
					if ( !IsReordered )
					{
						ProcessCollectionChanged(
							new NotifyCollectionChangedEventArgs(
								NotifyCollectionChangedAction.Replace,
								editItem,
								editItem,
								actIdx )
								);
					}
					else
					{
						// reposition the item immediately, since the edit may have moved it to another place or group
						ProcessCollectionChanged(
							new NotifyCollectionChangedEventArgs(
								NotifyCollectionChangedAction.Remove,
								editItem,
								actIdx )
								);
						ProcessCollectionChanged(
							new NotifyCollectionChangedEventArgs(
								NotifyCollectionChangedAction.Add,
								editItem,
								actIdx )
								);
					}
				}
				else
				{
					if ( editItem is IEditableObject )
					{
						( (IEditableObject)editItem ).EndEdit();
					}
					// The new item was shown last. It is removed from there while _addingItem is
					// still set, then dropped from the group trees' add-new slot. Only then is
					// _addingItem cleared, so the Add places the item by sort, filter and
					// grouping. The steps must stay in this order.
					if ( IsReordered )
					{
						int actIdx = _actualSourceList.IndexOf( editItem );
						ProcessCollectionChanged(
							new NotifyCollectionChangedEventArgs(
								NotifyCollectionChangedAction.Remove,
								editItem,
								actIdx )
								);
						if ( IsGrouping )
						{
							_groupRoot.RemoveAddNew( editItem );
							if ( IsPaging )
								_groupPage.RemoveAddNew( editItem );
						}
						_addingItem = null;
						ProcessCollectionChanged(
							new NotifyCollectionChangedEventArgs(
								NotifyCollectionChangedAction.Add,
								editItem,
								actIdx )
								);
					}
					else
					{
						_addingItem = null;
					}
				}
			}
			finally
			{
				EndUpdateTrans();
			}
		}

		#endregion
		#region Validation

		private void CheckCanAdd()
		{
			if ( !CanAdd )
			{
				throw new InvalidOperationException( "Can't Add." );
			}
		}

		private void CheckCanAddNew()
		{
			CheckCanAdd();
			if ( !CanAddNew )
			{
				throw new InvalidOperationException( "Can't AddNew." );
			}
		}

		private void CheckCanRemove()
		{
			if ( !CanRemove )
			{
				throw new InvalidOperationException( "Can't remove item." );
			}
		}

		private void CheckCanEdit()
		{
			if ( !CanEdit )
			{
				throw new InvalidOperationException( "Can't edit item." );
			}
		}

		#endregion
		#region Utility

		private void CommitPendingChanges()
		{
			CommitNew();
			CommitEdit();
		}

		private void CancelPendingChanges()
		{
			CancelNew();
			CancelEdit();
		}

		private NotifyCollectionChangedEventArgs GetMoveOrReplaceArgs( object item, int newIdx, int oldIdx )
		{
			if ( oldIdx == newIdx )
			{
				//NOTE: in this senario the event args is identical to Replace event args since there is no
				//      way to determine whether the change was caused by a move or replace operation.
				return new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Replace, item, item, oldIdx );
			}
			else
			{
				return new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset );
			}
		}

		private bool IsEditableSource
		{
			get
			{
				return !GetFlag( Flags.NeedsSourceCache )
					&& !_actualSourceList.IsReadOnly
					&& !_actualSourceList.IsFixedSize;
			}
		}

		private bool CanAdd { get { return IsEditableSource; } }

		private bool CanEdit { get { return IsEditableSource; } }

		private Type GetItemType()
		{
			Type itemType = null;
			if ( _actualSourceList != null )
			{
				Type listType = _actualSourceList.GetType();
				// Found by name, so the list type's generic IEnumerable interface gives the item
				// type. A non-generic list uses the first item's runtime type; an empty one gives
				// null.
				Type enumType = listType.GetInterface( typeof( IEnumerable<> ).Name, true );
				if ( enumType != null )
				{
					itemType = enumType.GetGenericArguments()[0];
				}
				else if ( _actualSourceList != null && _actualSourceList.Count > 0 )
				{
					object item = _actualSourceList[0];
					itemType = item.GetType();
				}
				if ( itemType != null )
				{
					// Without a public parameterless constructor, AddNew cannot create the item,
					// so null is returned and CanAddNew is false.
					var ctors = itemType.GetConstructors();
					if ( ctors.Any( ci => ci.GetParameters().Length == 0 ) == false )
					{
						itemType = null;
					}
				}
			}
			return itemType;
		}
		#endregion
		#region Paging helpers

		/// <summary>
		/// Converts index in exposed rowset to index into the source.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		private int ExposedToGlobalIdx( int index )
		{
			// Inverse of GlobalToExposedIdx. Example: PageSize 10, PageIndex 2, start shift 0:
			// page index 3 gives global 23. There is no range check, so an index past the page
			// maps to an item on the next page.
			if ( IsPaging )
			{
				if ( _addingItem != null && index == Count - 1 )
				{
					return CountCore - 1;
				}

				return PageSize * PageIndex + _pagedTrans.StartShift + index;
			}
			else
			{
				return index;
			}
		}

		private void BeginUpdateTrans()
		{
			if ( !IsPaging )
			{
				return;
			}

			// Updates may nest. Only the outermost call freezes PageCount, so Count and IsLastPage
			// keep the page layout from before the change until EndUpdateTrans.
			if ( _pagedTransQnt == 0 )
			{
				_pagedTrans.SetPageCount( this.PageCount );
			}

			_pagedTransQnt++;
		}

		private void EndUpdateTrans()
		{
			if ( !IsPaging )
			{
				return;
			}

			if ( _pagedTransQnt > 0 )
			{
				// The window is reconciled and unfrozen only when the outermost update ends. If
				// removals left PageIndex past the new page count, the view moves to the last
				// page.
				if ( --_pagedTransQnt == 0 )
				{
					FinishUpdateTrans();

					_pagedTrans.Reset();
					if ( this.IsPaging
						&& this.PageIndex >= this.PageCount ) // race condition:last idx
					{
						this.MoveToLastPage();
					}
				}
			}
		}

		/// <summary>
		/// Brings the page window back to its nominal bounds when the outermost update ends, so the
		/// page again starts at global index PageSize * PageIndex. Each correction is raised as its
		/// own single-item Remove or Add event. Example: with PageSize 10 and PageIndex 1, the page
		/// shows global 10 to 19. An insert at global 3 shifts both ends by one. The loops below
		/// then drop the tail item and pull in the item now at global 10.
		/// </summary>
		private void FinishUpdateTrans()
		{
			if ( !IsPaging )
			{
				return;
			}

			// -StartShift - CountShift equals -EndShift, so this holds when the tail grew past its
			// nominal end. On the last page, a tail no longer than PageSize is kept.
			if ( ( -_pagedTrans.StartShift - _pagedTrans.CountShift ) < 0 )
			{
				while ( ( -_pagedTrans.StartShift - _pagedTrans.CountShift < 0 ) && ( !IsLastPage || ( Count > PageSize ) ) )
				{
					// if the tail was prolonged
					int remIdx = Count - 1;
					object remItem = this[remIdx];
					_pagedTrans.IncrementEnd( -1 );
					if ( IsGrouping )
						_groupPage.RemoveItem( remItem );

					UpdateCurrentAfterRemoval( remIdx );
					OnCollectionChanged(
						new NotifyCollectionChangedEventArgs(
							NotifyCollectionChangedAction.Remove,
							remItem,
							remIdx
							)
						);
					OnPropertyChanged( "Count" );
				}
			}

			// A negative start shift means an item before the page was removed, so the first shown
			// item now lies before the nominal start. It is dropped from the head.
			if ( _pagedTrans.StartShift < 0 )
			{
				while ( _pagedTrans.StartShift < 0 )
				{
					// if the head was shifted in
					object remItem = this[0];
					_pagedTrans.IncrementStart( 1 );
					if ( IsGrouping )
						_groupPage.RemoveItem( remItem );
					UpdateCurrentAfterRemoval( 0 );
					OnCollectionChanged(
						new NotifyCollectionChangedEventArgs(
							NotifyCollectionChangedAction.Remove,
							remItem,
							0
							)
						);
					OnPropertyChanged( "Count" );
				}
			}
			// A positive start shift means items were inserted before the page. Items from just
			// before the window are pulled into the head, stopping at global index 0.
			if ( _pagedTrans.StartShift > 0 )
			{
				// if the head was cut
				while ( _pagedTrans.StartShift > 0 )
				{
					int addingGlobalIndex = ExposedToGlobalIdx( 0 ) - 1;
					if ( addingGlobalIndex < 0 )
						break;
					object addItem = GetItemAtCore( addingGlobalIndex );
					_pagedTrans.IncrementStart( -1 );
					if ( IsGrouping )
					{
						int outIdx;
						_groupPage.AddItem( addItem, false, out outIdx, 0 );
					}
					UpdateCurrentAfterAddition( addItem, 0 );
					OnCollectionChanged(
						new NotifyCollectionChangedEventArgs(
							NotifyCollectionChangedAction.Add,
							addItem,
							0
							)
						);
					OnPropertyChanged( "Count" );
				}
			}

			// The tail ended short of its nominal end. Following items are appended until the end
			// shift is back at zero or the view runs out of items.
			if ( -_pagedTrans.StartShift - _pagedTrans.CountShift > 0 )
			{
				while ( -_pagedTrans.StartShift - _pagedTrans.CountShift > 0 )
				{
					// if the tail was shortened
					int cntBeforeAdding = Count;
					int addingGlobalIndex = ExposedToGlobalIdx( cntBeforeAdding - 1 ) + 1;
					if ( addingGlobalIndex >= CountCore )
						break;
					object addItem = GetItemAtCore( addingGlobalIndex );
					_pagedTrans.IncrementEnd( 1 );
					if ( IsGrouping )
					{
						int outIdx;
						_groupPage.AddItem( addItem, false, out outIdx, cntBeforeAdding );
					}
					UpdateCurrentAfterAddition( addItem, cntBeforeAdding );
					OnCollectionChanged(
						new NotifyCollectionChangedEventArgs(
							NotifyCollectionChangedAction.Add,
							addItem,
							cntBeforeAdding
							)
						);
					OnPropertyChanged( "Count" );
				}
			}
		}

		/// <summary>
		/// Maps a global view index to a page index. A negative index, or any index when not
		/// paging, is returned unchanged. Otherwise -1 means the index precedes the page and -2
		/// means it follows it. Example: PageSize 10, PageIndex 2, start shift 0: global 23 gives
		/// 3, global 15 gives -1, global 31 gives -2.
		/// </summary>
		private int GlobalToExposedIdx( int index )
		{
			if ( index < 0 || !IsPaging )
			{
				return index;
			}

			// The item being added is kept as the last global item and is always shown as the last
			// item of the page.
			if ( _addingItem != null && index == CountCore - 1 )
				return Count - 1;

			// the index precedes the current page
			int firstRefIdx = PageSize * PageIndex + _pagedTrans.StartShift;
			if ( index < firstRefIdx )
				return -1;

			// the index follows the current page
			int expIdx = index - firstRefIdx;
			if ( expIdx >= PageSize )
				return -2;

			return expIdx;
		}

		/// <summary>
		/// Converts NCC args from global to actual
		/// </summary>
		/// <param name="gArgs"></param>
		/// <returns><b>null</b>, if the item falls out the paging set.</returns>
		private NotifyCollectionChangedEventArgs TransToPagedArgs( NotifyCollectionChangedEventArgs gArgs )
		{
			if ( gArgs.Action == NotifyCollectionChangedAction.Reset )
			{
				return gArgs;
			}

			int expIdx;
			object item;
			if ( gArgs.Action == NotifyCollectionChangedAction.Remove )
			{
				expIdx = GlobalToExposedIdx( gArgs.OldStartingIndex );
				item = gArgs.OldItems[0];
				// Under paging, removing the item being added ends the add transaction here; the
				// non-paged path clears it in ProcessCollectionChanged.
				if ( _addingItem != null && item == _addingItem )
					_addingItem = null;
			}
			else
			{
				item = gArgs.NewItems[0];
				if ( _addingItem != null && _addingItem == item )
				{
					// On the last page, Count is derived from CountCore, which already includes
					// the new item, so the item's index is Count - 1. On other pages, Count is
					// PageSize plus the count shift and does not include it yet.
					expIdx = Count;
					// be sure to hide items that falls out the last page as the last item
					if ( this.IsLastPage )
						expIdx--;
				}
				else
				{
					expIdx = GlobalToExposedIdx( gArgs.NewStartingIndex );
				}
			}
			NotifyCollectionChangedEventArgs ret = null;
			int shift = 0;
			if ( gArgs.Action == NotifyCollectionChangedAction.Add )
			{
				shift = 1;
			}
			else if ( gArgs.Action == NotifyCollectionChangedAction.Remove )
			{
				shift = -1;
			}
			// An Add or Remove on the page moves only the page's end. One before the page shifts
			// both ends, so the same items stay shown until FinishUpdateTrans realigns the window.
			// A change after the page returns null and moves nothing. Replace has a shift of zero.
			if ( expIdx >= 0 )
			{
				// add item on page
				ret = new NotifyCollectionChangedEventArgs( gArgs.Action, item, expIdx );
				this._pagedTrans.IncrementEnd( shift );
			}
			else if ( expIdx == -1 )
			{
				// out of paging, continue shifting
				this._pagedTrans.Shift( shift );
			}
			return ret;
		}

		#endregion

		/// <summary>
		/// Passes a change to listeners. When paging, indexes become page-relative and changes
		/// outside the page are dropped.
		/// </summary>
		private void PostProcCCArgs( NotifyCollectionChangedEventArgs args )
		{
			if ( args != null )
			{
				if ( this.IsPaging )
				{
					// NOTE-PAGING: find out whether it had to do with adding item on page
					bool isEditing = false;
					if ( _addingItem != null )
					{
						if ( args.Action == NotifyCollectionChangedAction.Add )
						{
							isEditing = _addingItem == args.NewItems[0];
						}
						else if ( args.Action == NotifyCollectionChangedAction.Remove )
						{
							isEditing = _addingItem == args.OldItems[0];
						}
					}

					args = TransToPagedArgs( args );

					if ( args != null )
					{
						// AddNewCore already put the item being added into the group page, so it
						// is skipped here.
						if ( IsGrouping && !isEditing )
						{
							switch ( args.Action )
							{
								case NotifyCollectionChangedAction.Add:
									{
										int addedIdx;
										_groupPage.AddItem( args.NewItems[0], false, out addedIdx, args.NewStartingIndex );
									}
									break;
								case NotifyCollectionChangedAction.Remove:
									_groupPage.RemoveItem( args.OldItems[0] );
									break;
							}
						}
						OnCollectionChanged( args );
					}
				}
				else
				{
					OnCollectionChanged( args );
				}
			}
		}
	}
}
