/*
 * Adapts a row-based collection, Rows, whose entries are ViewRow wrappers, to ICollectionView,
 * IEditableCollectionView and IList so that consumers see the underlying item values rather than
 * rows. Most members forward to Rows cast to the collection-view interfaces. Results are unwrapped
 * through ViewRow.ValueInternal on the way out, and incoming items are matched to a row with
 * Equals on the way in. Filters and group descriptions written against item values are wrapped so
 * they are evaluated on each row's value. Ordering, transaction, maintenance and disposal delegate
 * to RootOp, the ViewImpl given to the constructor. Subscribing to CollectionChanged or
 * PropertyChanged forces materialization and reports listener changes to the derived class unless
 * listener tracking is suspended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using C1.LiveLinq.Listeners;
using C1.LiveLinq.Utils;
using C1.LiveLinq.Utils.DataBinding;
using C1.LiveLinq.Utils.Logging;
using SmartAssembly.Attributes;

namespace C1.LiveLinq.LiveViews
{
    /// <summary>
    /// This class is the base-class for <see cref="View{T}"/>.
    /// </summary>
    public abstract class View: 
        ICollectionView, IEditableCollectionView, IList, IDisposable, INotifyCollectionChanged, INotifyPropertyChanged, IWithDeferredMode
    {
        /// <summary>
        /// Returns an object that implements the ICollectionViewFactory interface and creates
        /// ICollectionView based on this <see cref="View"/>.
        /// </summary>
        /// <returns>An <see cref="ICollectionViewFactory"/> to create an ICollectionView on top of the View.</returns>
        public ICollectionViewFactory AsCollectionViewFactory()
        {
            // The factory is built around this View as its source, so collection views it creates
            // sit on top of this object rather than on Rows directly.
            return CollectionViewFactory.Create(this);
        }

        internal abstract ICollectionView CreateCollectionView();

        /// <summary>
        /// Both properties return the same Rows object through GetRows on every access, so Rows
        /// itself must implement both collection-view interfaces.
        /// </summary>
        ICollectionView CollectionView { get { return Rows; } }
        IEditableCollectionView EditableCollectionView { get { return Rows; } }
        #region ICollectionView

        bool ICollectionView.CanFilter { get { return CollectionView.CanFilter; } }
        /// <summary>
        /// _filter is the item-level predicate the caller supplied; _rowFilter is the wrapper
        /// actually installed on Rows, and it is kept so the getter can detect whether Rows' filter
        /// was replaced elsewhere.
        /// </summary>
        System.Predicate<object> _filter, _rowFilter;
        Predicate<object> ICollectionView.Filter
        {
            get
            {
                // If Rows' filter no longer is the wrapper installed here, the cached item
                // predicate no longer describes what is applied, so both caches are cleared and
                // null is returned.
                if (_rowFilter != CollectionView.Filter) _rowFilter = _filter = null;
                return _filter;
            }
            set
            {
                _filter = value;
                // The wrapper reads the _filter field when it runs and passes the row's underlying
                // value to it; a null value removes filtering from Rows entirely.
                _rowFilter = _filter == null ? null : r => _filter(((ViewRow)r).ValueInternal);
                CollectionView.Filter = _rowFilter;
            }
        }

        bool ICollectionView.CanSort { get { return CollectionView.CanSort; } }
        SortDescriptionCollection ICollectionView.SortDescriptions { get { return CollectionView.SortDescriptions; } }

        /// <summary>
        /// Grouping is always reported as available because group descriptions are translated here
        /// instead of relying on Rows' own CanGroup.
        /// </summary>
        bool ICollectionView.CanGroup { get { return true; } }
        /// <summary>
        /// Created on first access; from then on every change to this collection is mirrored into
        /// Rows' group descriptions as RowGroupDescription wrappers.
        /// </summary>
        ObservableCollection<GroupDescription> _groupDescriptions;
        ObservableCollection<GroupDescription> ICollectionView.GroupDescriptions
        {
            get
            {
                if (_groupDescriptions == null)
                {
                    _groupDescriptions = new ObservableCollection<GroupDescription>();
                    _groupDescriptions.CollectionChanged += delegate(object s, NotifyCollectionChangedEventArgs e)
                    {
                        switch (e.Action)
                        {
                            case NotifyCollectionChangedAction.Add:
                            case NotifyCollectionChangedAction.Remove:
                            case NotifyCollectionChangedAction.Replace:
                                // New items are inserted at matching positions starting at
                                // NewStartingIndex, e.g. adding two descriptions at index 1
                                // inserts their wrappers at 1 and 2; a Replace therefore inserts
                                // the new wrappers first and removes the old ones afterwards.
                                if (e.NewItems != null)
                                {
                                    int i = e.NewStartingIndex;
                                    foreach (GroupDescription item in e.NewItems)
                                        CollectionView.GroupDescriptions.Insert(i++, new RowGroupDescription {_base = item});
                                }
                                if (e.OldItems != null)
                                    CollectionView.GroupDescriptions.RemoveAll(rgd => e.OldItems.Contains(
                                        ((RowGroupDescription) rgd)._base));
                                break;
                            // Reset and Move rebuild Rows' list from scratch, giving one wrapper
                            // per entry in _groupDescriptions, in the same order.
                            default:
                                CollectionView.GroupDescriptions.Clear();
                                foreach (var rgd in _groupDescriptions)
                                    CollectionView.GroupDescriptions.Add(new RowGroupDescription {_base = rgd});
                                break;
                        }
                    };
                }
                return _groupDescriptions;
            }
        }
        /// <summary>
        /// Lets an item-level GroupDescription work on rows: the group name is computed from a
        /// ViewRow's underlying value, other items are passed through unchanged, and name matching
        /// is left entirely to the wrapped description.
        /// </summary>
        class RowGroupDescription: GroupDescription
        {
            internal GroupDescription _base;
            public override object GroupNameFromItem(object item, int level, CultureInfo culture)
            {
                var row = item as ViewRow;
                if (row != null) item = row.ValueInternal;
                return _base.GroupNameFromItem(item, level, culture);
            }

            public override bool NamesMatch(object groupName, object itemName)
            {
                return _base.NamesMatch(groupName, itemName);
            }
        }
        /// <summary>
        /// Groups come from the derived class rather than from Rows, because the group structure
        /// depends on the concrete view type.
        /// </summary>
        ReadOnlyObservableCollection<object> ICollectionView.Groups { get { return GetGroups(); } }
        internal abstract ReadOnlyObservableCollection<object> GetGroups();

        /// <summary>
        /// Gets the item that is the current item in the view.
        /// </summary>
        public object CurrentItem { get { return ((ICollectionView)this).CurrentItem; } }
        /// <summary>
        /// Returns the current row's underlying value, or null when Rows has no current item.
        /// </summary>
        object ICollectionView.CurrentItem
        {
            get { 
                var row =  (ViewRow)CollectionView.CurrentItem;
                if (row == null) return null;
                return row.ValueInternal;
            }
        }

        int ICollectionView.CurrentPosition { get { return CollectionView.CurrentPosition; } }

        event CurrentChangingEventHandler ICollectionView.CurrentChanging
        {
            add { CollectionView.CurrentChanging += value; }
            remove { CollectionView.CurrentChanging -= value; }
        }
        event EventHandler ICollectionView.CurrentChanged
        {
            add { CollectionView.CurrentChanged += value; }
            remove { CollectionView.CurrentChanged -= value; }
        }

        bool ICollectionView.IsCurrentAfterLast { get { return CollectionView.IsCurrentAfterLast; } }

        bool ICollectionView.IsCurrentBeforeFirst { get { return CollectionView.IsCurrentBeforeFirst; } }

        bool ICollectionView.MoveCurrentTo(object item)
        {
            // Finds the first row whose value equals item, so with duplicate values the earliest
            // row becomes current; when nothing matches, null is passed on to Rows' MoveCurrentTo.
            return CollectionView.MoveCurrentTo(Rows.FirstOrDefault(r => Equals(r.ValueInternal, item)));
        }

        bool ICollectionView.MoveCurrentToFirst() { return CollectionView.MoveCurrentToFirst(); }

        bool ICollectionView.MoveCurrentToLast() { return CollectionView.MoveCurrentToLast(); }

        bool ICollectionView.MoveCurrentToNext() { return CollectionView.MoveCurrentToNext(); }

        bool ICollectionView.MoveCurrentToPosition(int position) { return CollectionView.MoveCurrentToPosition(position); }

        bool ICollectionView.MoveCurrentToPrevious() { return CollectionView.MoveCurrentToPrevious(); }

        #endregion ICollectionView

        #region IEditableCollectionView

        /// <summary>
        /// Rows creates the new ViewRow; the caller receives its underlying value, the same object
        /// CurrentAddItem reports while the add is pending.
        /// </summary>
        object IEditableCollectionView.AddNew()
        {
            var row = (ViewRow)EditableCollectionView.AddNew();
            return row.ValueInternal;
        }

        bool IEditableCollectionView.CanAddNew { get { return EditableCollectionView.CanAddNew; } }

        void IEditableCollectionView.CancelNew() { EditableCollectionView.CancelNew(); }

        void IEditableCollectionView.CommitNew() { EditableCollectionView.CommitNew(); }

        object IEditableCollectionView.CurrentAddItem
        {
            get
            {
                var row = (ViewRow)EditableCollectionView.CurrentAddItem;
                if (row == null) return null;
                return row.ValueInternal;
            }
        }

        bool IEditableCollectionView.IsAddingNew { get { return EditableCollectionView.IsAddingNew; } }

        NewItemPlaceholderPosition IEditableCollectionView.NewItemPlaceholderPosition
        {
            get { return EditableCollectionView.NewItemPlaceholderPosition; }
            set { EditableCollectionView.NewItemPlaceholderPosition = value; }
        }



        bool IEditableCollectionView.CanCancelEdit { get { return EditableCollectionView.CanCancelEdit; } }

        void IEditableCollectionView.CancelEdit() { EditableCollectionView.CancelEdit(); }

        void IEditableCollectionView.CommitEdit() { EditableCollectionView.CommitEdit(); }

        object IEditableCollectionView.CurrentEditItem
        {
            get
            {
                var row = (ViewRow)EditableCollectionView.CurrentEditItem;
                if (row == null) return null;
                return row.ValueInternal;
            }
        }

        /// <summary>
        /// The item is located by value equality; an item with no matching row is ignored and no
        /// edit starts.
        /// </summary>
        void IEditableCollectionView.EditItem(object item)
        {
            var row = FindRow(item);
            if (row != null) EditableCollectionView.EditItem(row);
        }

        bool IEditableCollectionView.IsEditingItem { get { return EditableCollectionView.IsEditingItem; } }



        bool IEditableCollectionView.CanRemove { get { return EditableCollectionView.CanRemove; } }

        /// <summary>
        /// As with EditItem, an item that matches no row leaves the view unchanged.
        /// </summary>
        void IEditableCollectionView.Remove(object item)
        {
            var row = FindRow(item);
            if (row != null) EditableCollectionView.Remove(row);
        }

        /// <summary>
        /// The index is passed through unchanged; it lines up with this view's positions because
        /// indexing and enumeration here also go through Rows.
        /// </summary>
        void IEditableCollectionView.RemoveAt(int index)
        {
            EditableCollectionView.RemoveAt(index);
        }

        #endregion IEditableCollectionView

        /// <summary>
        /// Uses the same Equals-based row lookup as IList.Contains, so both answer identically for
        /// the same item.
        /// </summary>
        bool ICollectionView.Contains(object item) { return ((IList)this).Contains(item); }

        CultureInfo ICollectionView.Culture { get { return CollectionView.Culture; } set { CollectionView.Culture = value; } }

        bool ICollectionView.IsEmpty { get { return CollectionView.IsEmpty; } }

        IDisposable ICollectionView.DeferRefresh() { return DeferRefresh(); }

        /// <summary>
        /// Refresh deferral on Rows is opened first, then maintenance deferral on RootOp; the
        /// returned disposable closes them in reverse order, so maintenance resumes before Rows
        /// refreshes.
        /// </summary>
        internal virtual IDisposable DeferRefresh()
        {
            var deferRefresh = CollectionView.DeferRefresh();
            var deferMaintenance = DeferMaintenance();
            return Disposable.Create(() =>
                                         {
                                             deferMaintenance.Dispose();
                                             deferRefresh.Dispose();
                                         });
        }

        void ICollectionView.Refresh() { CollectionView.Refresh(); }

        IEnumerable ICollectionView.SourceCollection
        {
            get
            {
                // The projection is lazy: row values are read each time the result is enumerated,
                // not captured when the property is read.
                var src = CollectionView.SourceCollection.Cast<ViewRow>().Select(r => r.ValueInternal);
                return src;
            }
        }

        /// <summary>
        /// Set once by the constructor; ordering, transaction, maintenance, listener-independent
        /// lifecycle calls and disposal all go through this object.
        /// </summary>
        [DoNotPrune, DoNotObfuscate]
        internal ViewImpl RootOp { get; private set; }

        /// <summary>
        /// Gets the row-collection of the View.
        /// </summary>
        /// <remarks>
        /// The Rows collection represents the view content as a collection
        /// of <see cref="ViewRow"/>s.
        /// </remarks>
        public ViewRowCollection Rows { get { return GetRows(); } }
        internal abstract ViewRowCollection GetRows();

        [DoNotObfuscate, DoNotPrune]
        internal Type ItemType { get { return RootOp.ItemType; } }
        internal bool IsUpdateTarget { get { return RootOp.IsUpdateTarget; } }
        [DoNotObfuscate]
        internal string GetImplTypeName() { return RootOp.GetType().Name; }

        internal void OnExpectedToBeLoaded() { RootOp.OnExpectedToBeLoaded(); }

        /// <summary>
        /// Gets the order of the resulting Rows.
        /// </summary>
        public ViewOrder Order
        {
            get {
                // Combines RootOp's own order with the orders of its argument views: NotPreserved
                // stays NotPreserved, PartiallyPreserved is combined with the sources through
                // GetWorstOrder, Preserved takes the sources' combined order or RootOp's own order
                // when there are no argument views, and any other value maps to NotPreserved.
                switch (RootOp.Order)
                {
                    case ViewOrder.NotPreserved: return ViewOrder.NotPreserved;
                    case ViewOrder.PartiallyPreserved:
                        ViewOrder? sourceOrder = GetSourcesOrder();
                        if (sourceOrder == null) return ViewOrder.PartiallyPreserved;
                        return GetWorstOrder(sourceOrder.Value, ViewOrder.PartiallyPreserved); 
                    case ViewOrder.Preserved:
                        sourceOrder = GetSourcesOrder();
                        if (sourceOrder == null) return RootOp.Order;
                        return sourceOrder.GetValueOrDefault();
                    default:
                        return ViewOrder.NotPreserved;
                }
            }
        }

        /// <summary>
        /// Each argument view's Order is computed in the same way, so this walks the whole tree of
        /// argument views; it yields null when RootOp has no first argument and the first
        /// argument's order alone when there is no second.
        /// </summary>
        private ViewOrder? GetSourcesOrder()
        {
            if (RootOp.ArgView1 == null) return null;
            if (RootOp.ArgView2 == null) return RootOp.ArgView1.View.Wrapper.Order;
            return GetWorstOrder(RootOp.ArgView1.View.Wrapper.Order, RootOp.ArgView2.View.Wrapper.Order);
        }

        ViewOrder GetWorstOrder(ViewOrder order1, ViewOrder order2)
        {
            // The result is whichever of the two has the smaller underlying integer value.
            return (ViewOrder)Math.Min((int)order1, (int)order2);
        }

        internal ViewType Type { get { return RootOp.Type; } }

        /// <summary>
        /// MoveToFirstOnReset starts as true for every view.
        /// </summary>
        internal View(ViewImpl rootOp)
        {
            RootOp = rootOp;
            MoveToFirstOnReset = true;
        }

        #region IEnumerable

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Rows.AsEnumerable().Select(r => r.ValueInternal).GetEnumerator();
        }

        /// <summary>
        /// Copies item values, not rows, starting at index. Example: an array of length 5 with
        /// index 3 accepts Count 2 (writes positions 3 and 4), while Count 3 throws
        /// OverflowException because 5 - 3 &lt; 3.
        /// </summary>
        void ICollection.CopyTo(Array array, int index)
        {
            Argument.NotNull(array, "array");
            Argument.NotLess(index, 0, "index");
            if (array.Length - index < Count)
                throw new OverflowException(EMCommon.Argument_ArrayIsTooSmall);
            // An empty view returns before the upper-bound check, so index equal to array.Length
            // is accepted when nothing would be copied.
            if (Count == 0) return;
            if (array.Length > 0) Argument.NotGreater(index, array.Length - 1, "index");

            foreach (ViewRow r in Rows)
                array.SetValue(r.ValueInternal, index++);
        }

        /// <summary>
        /// Gets the number of elements actually contained in this view.
        /// </summary>
        /// <value>Count is the same as the Rows.Count property.</value>
        public int Count
        {
            get { return Rows.Count; }
        }

        object ICollection.SyncRoot
        {

            get { return ((ICollection)Rows).SyncRoot; }
        }

        bool ICollection.IsSynchronized
        {
            get { return ((ICollection)Rows).IsSynchronized; }
        }

        /// <summary>
        /// Add, Insert and the indexer setter always throw NotSupportedException, whereas Remove,
        /// RemoveAt and Clear forward to Rows and succeed or fail as Rows allows.
        /// </summary>
        int IList.Add(object value) { throw AttemptUpdate(); }

        bool IList.Contains(object value) { return FindRow(value) != null; }

        /// <summary>
        /// Returns the position of the first row whose value equals value, using the same equality
        /// as FindRow.
        /// </summary>
        int IList.IndexOf(object value) { return Rows.IndexOf(r => Equals(r.ValueInternal, value)); }

        void IList.Insert(int index, object value) { throw AttemptUpdate(); }

        /// <summary>
        /// When no row matches, FindRow yields null and that null is what Rows' IList.Remove
        /// receives.
        /// </summary>
        void IList.Remove(object value) { ((IList)Rows).Remove(FindRow(value)); }

        void IList.RemoveAt(int index)
        {
            Rows.RemoveAt(index);
        }

        object IList.this[int index]
        {
            get { return Rows[index].ValueInternal; }
            set { throw AttemptUpdate(); }
        }

        bool IList.IsFixedSize
        {
            get { return ((IList)Rows).IsFixedSize; }

        }
        void IList.Clear() { Rows.Clear(); }


        /// <summary>
        /// Returns rather than throws the exception so callers can write throw AttemptUpdate() and
        /// keep control flow visible to the compiler.
        /// </summary>
        internal static Exception AttemptUpdate() { return new NotSupportedException(); }

        /// <summary>
        /// Gets a value indicating whether the <see cref="View"/> is read-only.
        /// </summary>
        /// <value>
        /// <b>true</b> if the collection view is read-only; otherwise, <b>false</b>. The same as for the Rows collection.
        /// </value>
        public bool IsReadOnly { get { return ((IList)Rows).IsReadOnly; } }

        #endregion

        internal abstract View<object> AsDynamicCore();

        /// <summary>
        /// Synchronized accessors lock on this instance. Subscribing materializes the view without
        /// requiring it to be loaded and enables item ordinals before the handler is attached and
        /// the listener count raised.
        /// </summary>
        event NotifyCollectionChangedEventHandler INotifyCollectionChanged.CollectionChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                EnsureMaterialized(ensureLoaded: false);
                EnableItemOrdinals();
                _collectionChanged += value;
                OnListenersChanged(value, true);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _collectionChanged -= value;
                OnListenersChanged(value, false);
            }
        }

        /// <summary>
        /// Starts null, unlike _propertyChanged, so any code that raises it has to check for null
        /// first.
        /// </summary>
        internal NotifyCollectionChangedEventHandler _collectionChanged;

        #region INotifyPropertyChanged Members

        [DoNotObfuscate]
        internal PropertyChangedEventHandler _propertyChanged = (sender, e) => { };

        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                EnsureMaterialized(ensureLoaded: false);
                _propertyChanged += value;
                OnListenersChanged(value, true);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _propertyChanged -= value;
                OnListenersChanged(value, false);
            }
        }

        internal void OnPropertyChanged(string propertyName)
        {
            _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        internal static int _allowAnonymousType;

        /// <summary>
        /// Registers a type whose values are used in views without virtual properties.
        /// This is normally done at the start of the application. No cleanup is necessary.
        /// </summary>
        /// <param name="type">Type that should be allowed in a value in the View.</param>
        public static void AllowInResult(Type type)
        {
            Argument.NotNull(type, "type");
            // Registration goes into a static set shared by all views; a null type throws before
            // anything is added.
            ViewItemEnhancement.TypesWithoutVirtualProperties.Add(type);
        }

        /// <summary>
        /// Returns this view as a view of objects.
        /// </summary>
        public View<object> AsDynamic()
        {
            return AsDynamicCore();
        }

        /// <summary>
        /// The transaction of the view. It can be changed - however, that will cause all view and subview data to be recalculated.
        /// If allowPropertyPaths was true in SetTransaction property paths may be used in the view (default is false).
        /// </summary>
        public ITransaction Transaction { get { return RootOp.Transaction; } }

        /// <summary>
        /// Changes the Transaction of the view and all its subviews.
        /// All stored data will be recalculated.
        /// </summary>
        /// <param name="transaction">Transaction to be set.</param>
        /// <param name="allowPropertyPaths">If true, PropertyPaths may occur in the View. Default is false.</param>
        public void SetTransaction(ITransaction transaction, bool allowPropertyPaths = false)
        {
            // RootOp switches transactions first, and only then are PropertyChanged subscribers
            // told that Transaction changed.
            RootOp.SetTransaction(transaction, allowPropertyPaths);
            OnPropertyChanged("Transaction");
        }

        
        /// <summary>
        /// A counter rather than a flag, so suspend and resume calls may nest; tracking resumes
        /// only once every suspend has been matched by a resume.
        /// </summary>
        internal int _dontTrackListeners;
        void IWithDeferredMode.SuspendListenerTracking() { _dontTrackListeners++; }

        void IWithDeferredMode.ResumeListenerTracking() { _dontTrackListeners--; }

        internal abstract void IncreaseListenerCount(Delegate handler);

        internal abstract void DecreaseListenerCount(Delegate handler);

        /// <summary>
        /// While tracking is suspended, adding or removing handlers does not change the listener
        /// counts kept by the derived class.
        /// </summary>
        internal void OnListenersChanged(Delegate handler, bool addNotRemove)
        {
            if (_dontTrackListeners > 0) return;
            if (addNotRemove) IncreaseListenerCount(handler);
            else DecreaseListenerCount(handler);
        }
        /// <summary>
        /// Indicates whether View.MoveCurrentToFirst should be called during Reset.
        /// </summary>
        public bool MoveToFirstOnReset   { get; set; }

        /// <summary>
        /// Moves to the first row only when the current position is before the first or after the
        /// last row; an existing current item is left in place.
        /// </summary>
        internal void MoveToFirst()
        {
            var cv = (ICollectionView) this;
            if (cv.IsCurrentAfterLast || cv.IsCurrentBeforeFirst)
                cv.MoveCurrentToFirst();
        }

        /// <summary>
        /// Controls how view-maintenance should be done.
        /// See also <see cref="Rebuild"/>.
        /// </summary>
        public virtual ViewMaintenanceMode MaintenanceMode
        {
            get { return RootOp.MaintenanceMode; }
            set{ RootOp.MaintenanceMode = value; }
        }

        public virtual bool DeferredMaintenance { get { return RootOp.DeferredMaintenance; } }

        /// <summary>
        /// Both Rebuild and Maintain first tell RootOp the view is expected to be loaded; Rebuild
        /// then rebuilds recursively, while Maintain asks RootOp to maintain with false.
        /// </summary>
        public virtual void Rebuild()
        {
            OnExpectedToBeLoaded();
            RootOp.RebuildRecursive();
        }
        public virtual void Maintain()
        {
            OnExpectedToBeLoaded();
            RootOp.Maintain(false);
        }

        public virtual void PurgeEmptyGroups()
        {
            RootOp.PurgeEmptyGroups();
        }

        /// <summary>
        /// The comparison is made between the RootOp objects, not between the View wrappers.
        /// </summary>
        internal bool HasRowsOf(View view) { return RootOp.HasRowsOf(view.RootOp); }

        /// <summary>
        /// Routes to the virtual internal Dispose so derived views can extend disposal; the base
        /// version only disposes RootOp.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose();
        }

        internal virtual void Dispose()
        {
            RootOp.Dispose();
        }

        /// <summary>
        /// Linear scan using static Equals on each row's value: the first match wins with
        /// duplicates, null comes back when nothing matches, and a null item matches a row whose
        /// value is null.
        /// </summary>
        ViewRow FindRow(object item) { return Rows.FirstOrDefault(r => Equals(r.ValueInternal, item)); }

        internal abstract void EnsureMaterialized(bool ensureLoaded = true);

        internal virtual void OnViewInitialized() 
        {
        }

        /// <summary>
        /// Disposing the returned object ends the deferral; DeferRefresh combines this with refresh
        /// deferral on Rows.
        /// </summary>
        public IDisposable DeferMaintenance()
        {
            return RootOp.DeferMaintenance();
        }

        [DoNotPrune, DoNotObfuscate]
        internal abstract IDisposable Bind(Action<SourceChangeEventArgs<object>> handler);

        internal abstract void EnableItemOrdinals();
    }
}
