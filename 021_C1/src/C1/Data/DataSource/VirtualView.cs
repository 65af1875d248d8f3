/*
 * Holds one slot per item of a paged query and fills the slots page by page from requests to a
 * client table. The constructor requests the page that holds the initial position. That first
 * request is flagged, and its completion grows the slot list to the result's total count before
 * copying the items in. Later pages come from LoadRange or, when enabled, from reading an item
 * through IList. Each request stays in a page dictionary until it is released or the view is
 * disposed, while a second dictionary records when each page was last asked for, so stale pages
 * can be cleared back to default values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using C1.Data.ClientDb;
using C1.LiveLinq.Collections.Adapters;
using C1.LiveLinq.Listeners;
using C1.LiveLinq.Utils.DataBinding;

namespace C1.Data.DataSource
{
	/// <summary>
	/// A view with a slot for every item of the query, of which only the pages that were asked for
	/// are loaded; the other slots hold no item. Pages not used for longer than CacheTimeout are
	/// released again, except the ranges that ItemsReleasing handlers mark in use.
	/// </summary>
	internal class VirtualView<T> : C1CollectionView<T>, IList, IDisposable
	{
		/// <summary>
		/// The collection handed to the base view through the adapter; replacing a slot is how
		/// loaded or released items reach the view.
		/// </summary>
		private readonly ObservableCollection<T> _slots;
		private readonly ClientTable<T> _table;
		private readonly ClientQuery<T> _query;
		private readonly PageDescriptor<T> _baseDescriptor;
		private readonly bool _loadPageOnGetItem;
		/// <summary>
		/// Requests keyed by page index, added as soon as a request starts, so a page that is still
		/// loading is not requested again.
		/// </summary>
		private readonly Dictionary<int, ClientQueryResult<T>> _pages = new Dictionary<int, ClientQueryResult<T>>();
		/// <summary>
		/// Last request time per page index, stamped even when the request itself is skipped;
		/// ReleaseUnused picks stale pages from this dictionary only.
		/// </summary>
		private readonly Dictionary<int, DateTime> _pageLastUsed = new Dictionary<int, DateTime>();
		private int _pageSize;
		private bool _firstPageLoaded;
		private bool _disposed;

		public VirtualView(ClientScope scope, ClientTable<T> table, ClientQuery<T> query, PageDescriptor<T> baseDescriptor,
			int pageSize, int initialPosition, bool moveToFirstOnLoad, bool loadPageOnGetItem)
			: this(new ObservableCollection<T>(), table, query, baseDescriptor, pageSize, loadPageOnGetItem)
		{
			Scope = scope;
			MoveToFirstOnReset = moveToFirstOnLoad;
			CacheTimeout = TimeSpan.FromMinutes(1);
			// Example: initial position 250 with page size 100 loads page 2; a negative position
			// is clamped to page 0.
			LoadPage(Math.Max(0, initialPosition) / PageSize);
		}

		private VirtualView(ObservableCollection<T> slots, ClientTable<T> table, ClientQuery<T> query, PageDescriptor<T> baseDescriptor, int pageSize, bool loadPageOnGetItem)
			: base(new NotifyCollectionChangedToObservableAdapter<T>(slots, PropertyChangeListener<T>.CreateDefault()))
		{
			_slots = slots;
			_table = table;
			_query = query;
			_baseDescriptor = baseDescriptor;
			// A non-positive size falls back to the paging default, so the page arithmetic never
			// divides by zero.
			_pageSize = pageSize > 0 ? pageSize : C1.Data.ClientViews.PagingViewOp<T>.DefaultPageSize;
			_loadPageOnGetItem = loadPageOnGetItem;
		}

		public ClientScope Scope { get; private set; }

		public bool MoveToFirstOnReset { get; set; }

		public TimeSpan CacheTimeout { get; set; }

		/// <summary>
		/// Raised once, when the first page has loaded and the count of all items is known.
		/// </summary>
		public event Action<IQueryResult<T>> FirstPageLoaded;

		public event Action<ItemsReleasingEventArgs> ItemsReleasing;

		/// <summary>
		/// A new page size drops the loaded pages; the range asked for next loads with it.
		/// </summary>
		public int PageSize
		{
			get { return _pageSize; }
			set
			{
				if (value <= 0 || value == _pageSize)
					return;
				_pageSize = value;
				// Page indexes change meaning with the size, so every page is released; ToList
				// copies the keys because ReleasePage removes entries from the dictionary.
				foreach (var index in _pages.Keys.ToList())
					ReleasePage(index);
			}
		}

		/// <summary>
		/// Loads the pages that hold the items from start on, and releases the pages unused for
		/// longer than CacheTimeout.
		/// </summary>
		public void LoadRange(int start, int length)
		{
			if (length <= 0)
				return;
			// Example: start 150, length 120 and page size 100 give pages 1 through 2, covering
			// items 150 to 269.
			int first = Math.Max(0, start) / PageSize, last = (Math.Max(0, start) + length - 1) / PageSize;
			// Releasing runs before loading, and pages inside the requested span are exempt from
			// release whatever their age.
			ReleaseUnused(first, last);
			for (int page = first; page <= last; page++)
				LoadPage(page);
		}

		private void LoadPage(int pageIndex)
		{
			_pageLastUsed[pageIndex] = DateTime.Now;
			// Once the total is known, pages that would start past the last slot are skipped.
			if (_disposed || _pages.ContainsKey(pageIndex) || (_firstPageLoaded && pageIndex * PageSize >= _slots.Count))
				return;
			// Flagged as first only while no page has been requested and none has finished.
			bool isFirst = !_firstPageLoaded && _pages.Count == 0;
			var result = _table.Request(_query.WithPaging(_baseDescriptor.With(pageIndex, PageSize, isFirst)));
			_pages[pageIndex] = result;
			result.Finished += () => OnPageFinished(pageIndex, result, isFirst);
		}

		private void OnPageFinished(int pageIndex, ClientQueryResult<T> result, bool isFirst)
		{
			if (_disposed)
				return;
			if (!result.IsSuccess)
			{
				// A failed page is forgotten, so a later request retries it.
				_pages.Remove(pageIndex);
			}
			else
			{
				if (isFirst)
				{
					// Slots exist only after the first result, so the list is grown before that
					// page's items are copied; the copy loop's bound stops at the last slot.
					while (_slots.Count < result.TotalItemCount)
						_slots.Add(default(T));
				}
				int start = pageIndex * PageSize;
				for (int i = 0; i < result.Items.Count && start + i < _slots.Count; i++)
					_slots[start + i] = result.Items[i];
			}
			// Runs on failure too, so FirstPageLoaded handlers also receive a failed result and
			// must check its state.
			if (isFirst)
			{
				_firstPageLoaded = true;
				var handler = FirstPageLoaded;
				if (handler != null)
					handler(result);
			}
		}

		private void ReleaseUnused(int firstKept, int lastKept)
		{
			// Handlers mark ranges first; then pages older than CacheTimeout are checked against
			// both the kept span and the marked indices.
			var args = new ItemsReleasingEventArgs();
			var handler = ItemsReleasing;
			if (handler != null)
				handler(args);
			var now = DateTime.Now;
			foreach (var page in _pageLastUsed.Where(p => now - p.Value > CacheTimeout).Select(p => p.Key).ToList())
			{
				int start = page * PageSize;
				// A page survives when any of its indices falls in a marked range; for example,
				// range (120, 5) keeps page 1 at page size 100.
				bool inUse = Enumerable.Range(start, PageSize).Any(args.IsInUse);
				if ((page < firstKept || page > lastKept) && !inUse)
					ReleasePage(page);
			}
		}

		private void ReleasePage(int pageIndex)
		{
			ClientQueryResult<T> result;
			if (_pages.TryGetValue(pageIndex, out result))
			{
				result.Dispose();
				_pages.Remove(pageIndex);
			}
			_pageLastUsed.Remove(pageIndex);
			int start = pageIndex * PageSize;
			// Clears the page's slots back to default while the slot count stays the same.
			for (int i = start; i < start + PageSize && i < _slots.Count; i++)
				_slots[i] = default(T);
		}

		public void Dispose()
		{
			// The flag makes pending completions and later LoadPage calls return early.
			_disposed = true;
			foreach (var result in _pages.Values)
				result.Dispose();
			_pages.Clear();
		}

		#region IList: reading an item loads its page when items load as they are read

		object IList.this[int index]
		{
			get
			{
				// When items load as they are read, reading an item through IList requests its
				// page first.
				if (_loadPageOnGetItem)
					LoadPage(index / PageSize);
				return this[index];
			}
			set { throw new NotSupportedException(); }
		}

		int IList.Add(object value) { throw new NotSupportedException(); }

		void IList.Clear() { throw new NotSupportedException(); }

		bool IList.Contains(object value) { return value is T && Contains((T)value); }

		int IList.IndexOf(object value) { return value is T ? IndexOf((T)value) : -1; }

		void IList.Insert(int index, object value) { throw new NotSupportedException(); }

		void IList.Remove(object value) { throw new NotSupportedException(); }

		void IList.RemoveAt(int index) { throw new NotSupportedException(); }

		bool IList.IsFixedSize { get { return true; } }

		bool IList.IsReadOnly { get { return true; } }

		int ICollection.Count { get { return Count; } }

		void ICollection.CopyTo(Array array, int index) { ((ICollection)_slots).CopyTo(array, index); }

		object ICollection.SyncRoot { get { return this; } }

		bool ICollection.IsSynchronized { get { return false; } }

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		#endregion
	}
}
