// Stand-in for the browser plug-in's paged collection view (System.ComponentModel and
// System.Windows.Data), which WPF lacks: the paging interface and its event arguments, and a
// PagedCollectionView that adds paging to WPF's ListCollectionView (sorting, filtering, grouping,
// currency and editing are WPF's own).
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace System.ComponentModel
{
	/// <summary>A collection view that shows its items a page at a time.</summary>
	public interface IPagedCollectionView
	{
		bool CanChangePage { get; }

		bool IsPageChanging { get; }

		int ItemCount { get; }

		int PageIndex { get; }

		int PageSize { get; set; }

		int TotalItemCount { get; }

		event EventHandler<EventArgs> PageChanged;

		event EventHandler<PageChangingEventArgs> PageChanging;

		bool MoveToFirstPage();

		bool MoveToLastPage();

		bool MoveToNextPage();

		bool MoveToPage(int pageIndex);

		bool MoveToPreviousPage();
	}

	/// <summary>A page change that a handler may cancel.</summary>
	public sealed class PageChangingEventArgs : CancelEventArgs
	{
		public PageChangingEventArgs(int newPageIndex)
		{
			NewPageIndex = newPageIndex;
		}

		public int NewPageIndex { get; private set; }
	}
}

namespace System.Windows.Data
{
	/// <summary>A list view that can show its (sorted, filtered) items a page of <see cref="PageSize"/> at a time.</summary>
	public class PagedCollectionView : ListCollectionView, IPagedCollectionView, IEnumerable
	{
		private int _pageSize;
		private int _pageIndex;
		private bool _isPageChanging;

		/// <summary>A source that is no list is copied into one.</summary>
		public PagedCollectionView(IEnumerable source)
			: base(source as IList ?? source.Cast<object>().ToList())
		{
		}

		public new event PropertyChangedEventHandler PropertyChanged
		{
			add { base.PropertyChanged += value; }
			remove { base.PropertyChanged -= value; }
		}

		public new event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add { base.CollectionChanged += value; }
			remove { base.CollectionChanged -= value; }
		}

		public event EventHandler<EventArgs> PageChanged;

		public event EventHandler<PageChangingEventArgs> PageChanging;

		public bool CanChangePage
		{
			get { return _pageSize > 0; }
		}

		public bool IsPageChanging
		{
			get { return _isPageChanging; }
		}

		/// <summary>The number of items of all pages.</summary>
		public int ItemCount
		{
			get { return InternalCount; }
		}

		public int TotalItemCount
		{
			get { return InternalCount; }
		}

		public int PageIndex
		{
			get { return _pageIndex; }
		}

		/// <summary>Items a page; 0 shows all items at once. Setting it goes back to the first page.</summary>
		public int PageSize
		{
			get { return _pageSize; }
			set
			{
				if (value < 0) throw new ArgumentOutOfRangeException("value");
				if (value == _pageSize) return;
				_pageSize = value;
				_pageIndex = 0;
				OnPropertyChanged(new PropertyChangedEventArgs("PageSize"));
				OnPropertyChanged(new PropertyChangedEventArgs("PageIndex"));
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}
		}

		private int PageCount
		{
			get { return _pageSize == 0 ? 1 : Math.Max(1, (InternalCount + _pageSize - 1) / _pageSize); }
		}

		private int Offset
		{
			get { return _pageSize == 0 ? 0 : _pageIndex * _pageSize; }
		}

		/// <summary>The number of items on the current page.</summary>
		public override int Count
		{
			get { return _pageSize == 0 ? base.Count : Math.Max(0, Math.Min(_pageSize, InternalCount - Offset)); }
		}

		public override object GetItemAt(int index)
		{
			if (_pageSize == 0)
				return base.GetItemAt(index);
			if (index < 0 || index >= Count)
				throw new ArgumentOutOfRangeException("index");
			return InternalItemAt(Offset + index);
		}

		public override int IndexOf(object item)
		{
			if (_pageSize == 0)
				return base.IndexOf(item);
			int index = InternalIndexOf(item) - Offset;
			return index >= 0 && index < Count ? index : -1;
		}

		public object this[int index]
		{
			get { return GetItemAt(index); }
		}

		/// <summary>The items of the current page.</summary>
		public new IEnumerator GetEnumerator()
		{
			if (_pageSize == 0)
				return base.GetEnumerator();
			return Enumerable.Range(Offset, Count).Select(InternalItemAt).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public bool MoveToFirstPage()
		{
			return MoveToPage(0);
		}

		public bool MoveToLastPage()
		{
			return MoveToPage(PageCount - 1);
		}

		public bool MoveToNextPage()
		{
			return MoveToPage(_pageIndex + 1);
		}

		public bool MoveToPreviousPage()
		{
			return MoveToPage(_pageIndex - 1);
		}

		/// <summary>Shows another page unless paging is off, the page does not exist or a handler cancels.</summary>
		public bool MoveToPage(int pageIndex)
		{
			if (pageIndex == _pageIndex)
				return true;
			if (!CanChangePage || pageIndex < 0 || pageIndex >= PageCount)
				return false;
			var args = new PageChangingEventArgs(pageIndex);
			_isPageChanging = true;
			if (PageChanging != null)
				PageChanging(this, args);
			_isPageChanging = false;
			if (args.Cancel)
				return false;
			_pageIndex = pageIndex;
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			MoveCurrentToFirst();
			OnPropertyChanged(new PropertyChangedEventArgs("PageIndex"));
			if (PageChanged != null)
				PageChanged(this, EventArgs.Empty);
			return true;
		}
	}
}
