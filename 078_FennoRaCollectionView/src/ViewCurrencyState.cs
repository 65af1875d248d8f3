/*
 * Immutable snapshot of a view's currency and paging values, copied once in the constructor.
 */
namespace FennoRa.CollectionView
{
    internal class ViewCurrencyState
    {
        private readonly bool _isCurrentBeforeFirst, _isCurrentAfterLast;
        private readonly int _currentPosition;
        private readonly object _currentItem;
        private readonly int _pageSize, _pageIndex, _pageCount;

        /// <summary>
        /// Reads all seven values from the view at this moment; later changes to the view do not
        /// show up in this object, so it can be compared with the view's state after an operation.
        /// </summary>
        public ViewCurrencyState(C1CollectionView view)
        {
            _isCurrentBeforeFirst = view.IsCurrentBeforeFirst;
            _isCurrentAfterLast = view.IsCurrentAfterLast;
            _currentPosition = view.CurrentPosition;
            _currentItem = view.CurrentItem;
            _pageSize = view.PageSize;
            _pageIndex = view.PageIndex;
            _pageCount = view.PageCount;
        }

        public bool IsCurrentBeforeFirst
        {
            get { return _isCurrentBeforeFirst; }
        }

        public bool IsCurrentAfterLast
        {
            get { return _isCurrentAfterLast; }
        }

        public int CurrentPosition
        {
            get { return _currentPosition; }
        }

        public object CurrentItem
        {
            get { return _currentItem; }
        }

        public int PageSize
        {
            get { return _pageSize; }
        }

        public int PageIndex
        {
            get { return _pageIndex; }
        }

        public int PageCount
        {
            get { return _pageCount; }
        }
    }
}
