using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
    /// <summary>
    /// Represents the base class for <see cref="RowCollection"/> and <see cref="ColumnCollection"/> classes. 
    /// </summary>
    /// <typeparam name="T">The type of objects in the collection (<see cref="Row"/> or <see cref="Column"/>).</typeparam>
    public abstract class RowColCollection<T> : ObservableCollection<T> where T : RowCol
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RowColCollection&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="panel">Parent <see cref="GridPanel"/> object.</param>
        /// <param name="defaultSize">Default row/column size.</param>
        internal RowColCollection(GridPanel panel, int defaultSize)
        {
            _panel = panel;
            _defSize = defaultSize; 
        }

        //-------------------------------------------------------------------------------------------------------------
        #region ** object model

        /// <summary>
        /// Gets or sets default size for new rows/columns.
        /// </summary>
        public double DefaultSize
        {
            get { return _defSize; }
            // Setting DefaultSize resets the collection, so rows or columns with a negative Size
            // pick up the new value on the next Update. Zero is allowed and makes those items take
            // no space.
            set { if (value != _defSize) { if (value < 0) { throw new Exception("Default size cannot be negative."); } _defSize = value; OnCollectionChanged(); } } 
        }
        
        /// <summary>
        /// Gets or sets minimum size for rows/columns.
        /// </summary>
        public double MinSize
        {
            get { return _minSize; }
            // There is no check against MaxSize here. In GetItemSize the minimum is applied before
            // the maximum, so when MinSize is larger than a positive MaxSize, MaxSize wins.
            set { if (value != _minSize) { _minSize = value; OnCollectionChanged(); } }
        }

        /// <summary>
        /// Specifies the maximum subtotal tree level in the collection.
        /// </summary>
        public int MaxGroupLevel
        {
            // This is recomputed lazily and stays -1 when the collection holds no GroupRow.
            get { Update(); return _maxLevel; }
        }

        /// <summary>
        /// Gets or sets maximum size for rows/columns.
        /// </summary>
        public double MaxSize
        {
            get { return _maxSize; }
            set { if (value != _maxSize) { _maxSize = value; OnCollectionChanged(); } }
        }

        /// <summary>
        /// Gets or sets the number of frozen rows and columns.
        /// </summary>
        public int Frozen
        {
            get { return _frozen; }
            // The value is not clamped to Count. Readers such as GetFrozenSize and
            // EnumerateVisibleElements apply their own limits.
            set { if (value != _frozen) { _frozen = value; OnCollectionChanged(); } }
        }

        /// <summary>
        /// Temporarily disables collection changed notifications.
        /// </summary>
        /// <returns>Object used to resume notification (don't forget to use a "using" scope).</returns>
        public IDisposable DeferNotifications()
        {
            // The count is incremented so that scopes can be nested. Only the Dispose that brings
            // it back to zero marks the layout dirty and raises a single Reset.
            return new DeferNotification(this);
        }
        //-------------------------------------------------------------------------------------------------------------
        private class DeferNotification : IDisposable
        {
            private RowColCollection<T> _parent;
            public DeferNotification(RowColCollection<T> parent)
            {
                _parent = parent;
                _parent.Updating++;
            }

            #region IDisposable Members

            public void Dispose()
            {
                _parent.Updating--;
            }

            #endregion
        }
        #endregion

        //-------------------------------------------------------------------------------------------------------------
        #region ** implementation

        internal GridPanel GridPanel
        {
            get { return _panel; }
        }
        internal C1FlexGrid Grid
        {
            get { return _panel.Grid; }
        }
        internal CellType CellType
        {
            get { return _panel.CellType; }
        }
        internal double Indent
        {
            get { return _indent; }
            // Negative values are stored as zero. The indent is added only to the size of the
            // first visible item.
            set { if (value != _indent) { _indent = Math.Max(value, 0); OnCollectionChanged(); } }
        }

        //-------------------------------------------------------------------------------------------------------------
        internal int FindVisibleCell(int index, SelMove move, double pageSize)
        {
            // Returns the index passed in when no visible item lies in that direction. Hidden
            // items and items of zero size are skipped.
            switch (move)
            {
                case SelMove.Next:
                    for (int i = index + 1; i < Count; i++)
                    {
                        if (GetItemSize(i) > 0)
                            return i;
                    }
                    break;
                case SelMove.Previous:
                    for (int i = index - 1; i >= 0; i--)
                    {
                        if (GetItemSize(i) > 0)
                            return i;
                    }
                    break;
                case SelMove.End:
                    for (int i = Count - 1; i >= 0; i--)
                    {
                        if (GetItemSize(i) > 0)
                            return i;
                    }
                    break;
                case SelMove.Home:
                    for (var i = 0; i < Count; i++)
                    {
                        if (GetItemSize(i) > 0)
                            return i;
                    }
                    break;
                case SelMove.NextPage:
                    // The page target is the visible item that contains the position one page past
                    // the current item. For example, with 40-pixel rows, row 3 at position 120 and
                    // a page of 400, the target is the row at 520, which is row 13.
                    var p = GetItemPosition(index);
                    var r = GetItemAt(p + pageSize);
                    if (r >= 0)
                        return r;
                    // The position fell past the last item, so move to the last visible item
                    // instead.
                    return FindVisibleCell(index, SelMove.End, pageSize);
                case SelMove.PreviousPage:
                    var s = GetItemPosition(index);
                    // A negative position makes GetItemAt return -1. In that case the move falls
                    // back to Home.
                    var t = GetItemAt(s - pageSize);
                    if (t >= 0)
                        return t;
                    return FindVisibleCell(index, SelMove.Home, pageSize);
            }
            return index; // nothing to do
        }

        //-------------------------------------------------------------------------------------------------------------
        internal IEnumerable<int> EnumerateVisibleElements(int first, int last)
        {
            // enumerate the frozen cells that are visible
            for (int i = 0; i < Frozen && i < Count; i++)
            {
                // Frozen items are yielded first and are always yielded, whatever the scroll
                // range, because they stay on screen.
                if (GetItemSize(i) > 0d)
                {
                    yield return i;
                }
            }

            // enumerate the unfrozen cells that are visible
            if (Frozen > first)
            { 
                // The scrolled range is clipped so that frozen items are not yielded twice.
                first = Frozen; 
            }
            for (int i = first; i <= last && i < Count; i++)
            {
                if (GetItemSize(i) > 0d)
                {
                    yield return i;
                }
            }
        }
        internal bool IsFrozen(int index)
        {
            return index < Frozen;
        }
        internal double GetFrozenSize()
        {
            // The position of the first item after the frozen block equals the total size of the
            // frozen items. Clamping to Count - 1 stops indexing past the end, so when every item
            // is frozen, the size of the last item is left out.
            var frozen = Math.Min(Frozen, Count - 1);
            return frozen > 0 ? GetItemPosition(frozen) : 0;
        }
        internal double GetItemPosition(int index)
        {
            // Positions are stale until Update runs after any change.
            Update();
            var item = this[index];
            return item.Position;
        }
        internal double GetItemSize(int index)
        {
            return GetItemSize(index, true);
        }
        internal int FirstVisibleIndex {
            get { 
                return _firstVisible; 
            }
        }
        internal double GetItemSize(int index, bool includeIndent)
        {
            var item = this[index];
            if (!item.IsVisible)
            {
                return 0;
            }

            var size = item.Size;
            // A negative Size means no explicit size has been set, so the default size is used.
            if (size < 0)
            {
                size = _defSize;
            }
            if (size < _minSize)
            {
                size = _minSize;
            }
            // A MaxSize of zero or less means there is no upper limit.
            if (_maxSize > 0 && size > _maxSize)
            {
                size = _maxSize;
            }
            if (index == _firstVisible)
            {
                if (includeIndent)
                {
                    // The indent is counted as part of the first visible item, so all later
                    // positions shift by it.
                    size += _indent;    // this may lead to weird rendering results... VSFLEXGRID-177
                }
            }
            return size;
        }
        internal int GetItemAt(double position)
        {
            Update();
            // binary search to get the cell that contains this position
            int index = BinarySearch(position);
            // When there is no exact match, ~index is the insertion point, and the item that
            // contains the position is the one just before it. A position before the first item
            // gives -1.
            index = index < 0 ? ~index - 1 : index;

            // skip hidden cells
            while (index > -1)
            {
                var item = this[index];
                if (item.IsVisible)
                    break;
                index--;
            }

            // done
            return index;
        }
        internal double GetTotalSize()
        {
            var count = this.Count;
            if (count <= 0)
            {
                return 0;
            }
            // This relies on Position being cumulative, so the total is where the last item ends,
            // including hidden items of zero size.
            return GetItemPosition(count - 1) + GetItemSize(count - 1);
        }
        internal bool IsDirty
        {
            get { return _dirty; }
        }
        internal bool IsSelected(int index)
        {
            if (index > -1 && index < Count)
            {
                var row = this[index];
                return row.Selected;
            }
            return false;
        }

        //-------------------------------------------------------------------------------------------------------------
        internal void MoveElement(int src, int dst)
        {
            if (src != dst)
            {
                var item = this[src];
                // The base calls raise Remove and then Add, and each of these marks the layout
                // dirty.
                base.RemoveAt(src);
                base.Insert(dst, item);
            }
        }
        internal void OnCollectionChanged()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        internal virtual void Update()
        {
            // Update makes a single pass that assigns ItemIndex, DataIndex, the first visible
            // index, the maximum group level and the cumulative positions. It must run before any
            // of these values is read.
            if (_dirty)
            {
                _firstVisible = -1;
                _maxLevel = -1;
                var dataIndex = 0;
#if FENNORA
                var visibleIndex = 0;
#endif
                var position = 0.0;
                // When there is child items info, only level-0 group rows map to top-level data
                // items. Otherwise each bound row maps to one, except the new-row template.
                var childInfo = Grid.GetChildItemsPropertyInfo();    // used to increment the data index only if needed
                for (int i = 0; i < Count; i++)
                {
                    // get row properties
                    var item = this[i];
                    var row = item as Row;
                    var subRow = item as GroupRow;

                    // update item index
                    item.ItemIndex = i;

                    // update data index (used when grouping)
                    if (row != null)
                    {
                        if (childInfo != null)
                        {
                            item.DataIndex = subRow != null && subRow.Level == 0
                                ? dataIndex++
                                : -1;
                        }
                        else
                        {
                            item.DataIndex = row is BoundRow && !(row is NewRowTemplate) 
                                ? dataIndex++
                                : -1;
                        }
                    }

#if FENNORA
                    // update visible index (FennoRa's rows alternate their backgrounds by it)
                    item.VisibleIndex = item.IsVisible ? visibleIndex++ : -1;
#endif

                    // update first visible index
                    if (_firstVisible < 0)
                    {
                        if (item.IsVisible)
                            _firstVisible = i;
                    }

                    //update max level
                    if (subRow != null && subRow.Level > _maxLevel)
                    {
                        _maxLevel = subRow.Level;
                    }

                    // update item position
                    item.Position = position;
                    position += GetItemSize(i);
                }
                _dirty = false;
            }
        }
        //-------------------------------------------------------------------------------------------------------------
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // add event handler for each new item
            if (e.NewItems != null)
            {
                foreach (RowCol item in e.NewItems)
                {
                    // Each new item is linked back to this collection so that its property changes
                    // reach OnPropertyChanged.
                    item.List = this;
                }
            }

            // update (sets _dirty)
            _dirty = true;

            // and forward notification
            if (_updating <= 0)
            {
                base.OnCollectionChanged(e);
            }
        }
        internal void OnPropertyChanged(object sender, string propName)
        {
            if (_updating > 0)
            {
                // While notifications are deferred, the change is only recorded. Ending the
                // deferral raises a single Reset.
                _dirty = true;
                return;
            }

            // handle some property changes locally
            switch (propName)
            {
                case "Selected":
                    var rc = sender as RowCol;
                    if (rc != null)
                    {
                        // A selection change only repaints the affected item, with no layout
                        // reset.
                        rc.UpdateBrushes();
                    }
                    break;

                // other property changes trigger notifications
                default:
                    OnCollectionChanged();
                    break;
            }
        }
        /// <summary>
        /// Searches Position values in ascending order, which holds after Update. Returns the index
        /// of an exact match or the bitwise complement of the insertion point.
        /// </summary>
        private int BinarySearch(double position)
        {
            int lo = 0;
            int hi = Count - 1;
            while (lo <= hi)
            {
                int mid = (lo + hi) / 2;
                var item = this[mid];
                var voffset = Math.Sign(item.Position - position);
                if (voffset == 0)
                {
                    return mid;
                }
                else if (voffset < 0)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid - 1;
                }
            }
            return ~lo;
        }
        internal int Updating
        {
            get { return _updating; }
            set {
                _updating = value;
                // The value can drop below zero if Dispose is called more times than scopes were
                // opened. After that, notifications stay suppressed until the count returns to
                // zero.
                if (_updating == 0)
                {
                    _dirty = true;
                    OnCollectionChanged();
                }
            }
        }
        #endregion

        //--------------------------------------------------------------------------
        #region ** fields
        int _firstVisible;
        double _defSize;                        // size for newly-created or resized rows/columns (if not set directly)
        double _minSize;                        // minimum size for this row/column
        double _maxSize;                        // maximum size for this row/column
        double _indent;                         // indent size for left-most, un-frozen column
        int _updating;                          // don't react to collection changed events (bulk updates)
        int _frozen;                            // number of frozen rows/columns
        bool _dirty;                            // update layout when collection changes
        GridPanel _panel;                       // comprised of top, bottom, left, right, and center panels
        int _maxLevel = -1;                     // max level in hierarchy
        #endregion
    }
}
