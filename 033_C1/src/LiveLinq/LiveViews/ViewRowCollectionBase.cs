/*
 * Presents the rows of a view as a list and as an editable collection view by handing each member
 * to the C1CollectionView that the derived class returns from _rows. The reading members of the
 * list interfaces call Maintain before they touch _rows, so a deferred view is brought up to date
 * when it is read. The writing, currency, sorting, grouping and editing members go to _rows
 * directly. The Allow* properties come from the root operator, while the Can* ones come from
 * _rows. CreateRow adds a row through the root operator and then raises ViewRowAdding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using C1.LiveLinq.Utils.DataBinding;

namespace C1.LiveLinq.LiveViews
{
    /// <summary>
    /// The rows of a view as a bindable collection view: every list, collection-view and editing
    /// member goes to the typed collection view that the derived class builds over the view's
    /// root operator.
    /// </summary>
    public abstract class ViewRowCollection : IList<ViewRow>, IList, ICollectionView, IEditableCollectionView, IObservableSource<ViewRow>, INotifyPropertyChanged
    {
        /// <summary>
        /// The constructor is internal, so only types in this assembly can derive from this class.
        /// </summary>
        internal ViewRowCollection(ViewImpl rootOp)
        {
            // RootOp is set only here in this class and stays fixed afterwards.
            RootOp = rootOp;
        }

        internal ViewImpl RootOp { get; private set; }

        /// <summary>
        /// The view whose rows these are.
        /// </summary>
        internal View ItemView { get { return RootOp.Wrapper; } }

        /// <summary>
        /// Nearly every member dereferences this, so a derived class must have it ready before the
        /// collection is used. The Allow* properties, CreateRow and Maintain reach RootOp instead.
        /// </summary>
        internal abstract C1CollectionView<ViewRow> _rows { get; }

        internal abstract void Rebuild();

        internal abstract ViewRow GenerateDynamic(ViewRow row);

        internal abstract ViewRow ExtractReal(ViewRow row);

        /// <summary>
        /// Occurs when a row is added to the view through this collection.
        /// </summary>
        public event EventHandler<ViewRowAddingEventArgs> ViewRowAdding;

        internal void InvokeViewRowAdding(ViewRow row)
        {
            // The handler is copied to a local first, so a handler removed between the null check
            // and the call cannot leave a null delegate to invoke.
            var handler = ViewRowAdding;
            if (handler != null)
                handler(this, new ViewRowAddingEventArgs(row));
        }

        /// <summary>
        /// Adds a new row to the view and tells the ViewRowAdding listeners about it.
        /// </summary>
        internal ViewRow CreateRow()
        {
            // The row is made before the event is raised, so ViewRowAdding handlers receive the
            // new row, with this collection as sender.
            var row = RootOp.AddNew();
            InvokeViewRowAdding(row);
            return row;
        }

        /// <summary>
        /// Brings a view whose maintenance is deferred up to date, as View.Maintain does; the
        /// reading members call it first, so a view without listeners is updated (and a view that
        /// loads its data is loaded) when it is read.
        /// </summary>
        internal void Maintain() { ItemView.Maintain(); }

        /// <summary>
        /// These values come from the root operator, whereas CanAddNew and CanRemove further down
        /// are asked of _rows; the two sets are read separately.
        /// </summary>
        public bool AllowNew { get { return RootOp.CanAddNew; } }

        public bool AllowEdit { get { return RootOp.CanEdit; } }

        public bool AllowRemove { get { return RootOp.CanDelete; } }

        /// <summary>
        /// Group descriptions live on _rows, so changes made to this collection act on it directly.
        /// </summary>
        public ObservableCollection<GroupDescription> GroupDescriptions { get { return _rows.GroupDescriptions; } }

        #region IList<ViewRow>

        public int Count { get { Maintain(); return _rows.Count; } }

        public ViewRow this[int index] { get { Maintain(); return _rows[index]; } }

        /// <summary>
        /// The getter goes through the public indexer and so calls Maintain; the setter goes
        /// straight to _rows.
        /// </summary>
        ViewRow IList<ViewRow>.this[int index] { get { return this[index]; } set { ((IList<ViewRow>)_rows)[index] = value; } }

        public int IndexOf(ViewRow row) { Maintain(); return _rows.IndexOf(row); }

        public bool Contains(ViewRow row) { Maintain(); return _rows.Contains(row); }

        /// <summary>
        /// Writes, here and in the members that follow, go to _rows without calling Maintain.
        /// </summary>
        public bool Remove(ViewRow row) { return _rows.Remove(row); }

        public void RemoveAt(int index) { _rows.RemoveAt(index); }

        public void Clear() { _rows.Clear(); }

        public void CopyTo(ViewRow[] array, int arrayIndex) { Maintain(); _rows.CopyTo(array, arrayIndex); }

        public bool IsReadOnly { get { return _rows.IsReadOnly; } }

        void IList<ViewRow>.Insert(int index, ViewRow item) { ((IList<ViewRow>)_rows).Insert(index, item); }

        void ICollection<ViewRow>.Add(ViewRow item) { ((ICollection<ViewRow>)_rows).Add(item); }

        /// <summary>
        /// Maintain runs once, when the enumerator is made, not on each step of the enumeration.
        /// </summary>
        public IEnumerator<ViewRow> GetEnumerator() { Maintain(); return _rows.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        #endregion

        #region IList

        /// <summary>
        /// As with the typed indexer, only the getter calls Maintain, through this[index].
        /// </summary>
        object IList.this[int index] { get { return this[index]; } set { ((IList)_rows)[index] = value; } }

        int IList.Add(object value) { return ((IList)_rows).Add(value); }

        bool IList.Contains(object value) { Maintain(); return ((IList)_rows).Contains(value); }

        int IList.IndexOf(object value) { Maintain(); return ((IList)_rows).IndexOf(value); }

        void IList.Insert(int index, object value) { ((IList)_rows).Insert(index, value); }

        void IList.Remove(object value) { ((IList)_rows).Remove(value); }

        bool IList.IsFixedSize { get { return ((IList)_rows).IsFixedSize; } }

        void ICollection.CopyTo(Array array, int index) { Maintain(); ((ICollection)_rows).CopyTo(array, index); }

        object ICollection.SyncRoot { get { return ((ICollection)_rows).SyncRoot; } }

        bool ICollection.IsSynchronized { get { return ((ICollection)_rows).IsSynchronized; } }

        #endregion

        #region ICollectionView

        /// <summary>
        /// Handlers are attached to the object that _rows returns at that moment. Removal takes
        /// effect only if _rows returns that same object when it is called.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged { add { _rows.CollectionChanged += value; } remove { _rows.CollectionChanged -= value; } }

        public event PropertyChangedEventHandler PropertyChanged { add { _rows.PropertyChanged += value; } remove { _rows.PropertyChanged -= value; } }

        public event CurrentChangingEventHandler CurrentChanging { add { _rows.CurrentChanging += value; } remove { _rows.CurrentChanging -= value; } }

        public event EventHandler CurrentChanged { add { _rows.CurrentChanged += value; } remove { _rows.CurrentChanged -= value; } }

        public bool CanFilter { get { return _rows.CanFilter; } }

        /// <summary>
        /// The predicate is kept on _rows; this class stores no filter of its own.
        /// </summary>
        public Predicate<object> Filter { get { return _rows.Filter; } set { _rows.Filter = value; } }

        public bool CanSort { get { return _rows.CanSort; } }

        public SortDescriptionCollection SortDescriptions { get { return _rows.SortDescriptions; } }

        public bool CanGroup { get { return _rows.CanGroup; } }

        public ReadOnlyObservableCollection<object> Groups { get { return _rows.Groups; } }

        public CultureInfo Culture { get { return _rows.Culture; } set { _rows.Culture = value; } }

        /// <summary>
        /// This reads _rows directly, without calling Maintain as Count does.
        /// </summary>
        public bool IsEmpty { get { return _rows.IsEmpty; } }

        public IEnumerable SourceCollection { get { return _rows.SourceCollection; } }

        public object CurrentItem { get { return _rows.CurrentItem; } }

        public int CurrentPosition { get { return _rows.CurrentPosition; } }

        public bool IsCurrentAfterLast { get { return _rows.IsCurrentAfterLast; } }

        public bool IsCurrentBeforeFirst { get { return _rows.IsCurrentBeforeFirst; } }

        /// <summary>
        /// Unlike Contains(ViewRow) and IList.Contains, this goes to _rows without calling Maintain
        /// first.
        /// </summary>
        bool ICollectionView.Contains(object item) { return ((ICollectionView)_rows).Contains(item); }

        /// <summary>
        /// The returned object comes from _rows, so disposing it acts on _rows.
        /// </summary>
        public IDisposable DeferRefresh() { return _rows.DeferRefresh(); }

        public bool MoveCurrentTo(object item) { return _rows.MoveCurrentTo(item); }

        public bool MoveCurrentToFirst() { return _rows.MoveCurrentToFirst(); }

        public bool MoveCurrentToLast() { return _rows.MoveCurrentToLast(); }

        public bool MoveCurrentToNext() { return _rows.MoveCurrentToNext(); }

        public bool MoveCurrentToPrevious() { return _rows.MoveCurrentToPrevious(); }

        public bool MoveCurrentToPosition(int position) { return _rows.MoveCurrentToPosition(position); }

        public void Refresh() { _rows.Refresh(); }

        #endregion

        #region IEditableCollectionView

        public bool CanAddNew { get { return _rows.CanAddNew; } }

        public bool CanCancelEdit { get { return _rows.CanCancelEdit; } }

        public bool CanRemove { get { return _rows.CanRemove; } }

        public object CurrentAddItem { get { return _rows.CurrentAddItem; } }

        public object CurrentEditItem { get { return _rows.CurrentEditItem; } }

        public bool IsAddingNew { get { return _rows.IsAddingNew; } }

        public bool IsEditingItem { get { return _rows.IsEditingItem; } }

        public NewItemPlaceholderPosition NewItemPlaceholderPosition { get { return _rows.NewItemPlaceholderPosition; } set { _rows.NewItemPlaceholderPosition = value; } }

        /// <summary>
        /// This goes to _rows.AddNew rather than CreateRow, so the method does not itself raise
        /// ViewRowAdding.
        /// </summary>
        public object AddNew() { return _rows.AddNew(); }

        public void CancelEdit() { _rows.CancelEdit(); }

        public void CancelNew() { _rows.CancelNew(); }

        public void CommitEdit() { _rows.CommitEdit(); }

        public void CommitNew() { _rows.CommitNew(); }

        public void EditItem(object item) { _rows.EditItem(item); }

        void IEditableCollectionView.Remove(object item) { ((IEditableCollectionView)_rows).Remove(item); }

        #endregion

        #region IObservableSource<ViewRow>

        /// <summary>
        /// The same rule holds as for the other events: the subscription lives on the object that
        /// _rows returns.
        /// </summary>
        public event EventHandler<SourceChangeEventArgs<ViewRow>> Changed { add { _rows.Changed += value; } remove { _rows.Changed -= value; } }

        /// <summary>
        /// Ordinals are enabled on _rows, the object that raises Changed.
        /// </summary>
        void IObservableSource<ViewRow>.EnableItemOrdinals() { ((IObservableSource<ViewRow>)_rows).EnableItemOrdinals(); }

        bool IObservableSource<ViewRow>.SupportsItemOrdinals { get { return ((IObservableSource<ViewRow>)_rows).SupportsItemOrdinals; } }

        bool IObservableSource<ViewRow>.IsDeletedStateAvailable { get { return ((IObservableSource<ViewRow>)_rows).IsDeletedStateAvailable; } }

        /// <summary>
        /// This hands out the factory of _rows, not CreateRow.
        /// </summary>
        Func<ViewRow> IObservableSource<ViewRow>.CreateNew { get { return ((IObservableSource<ViewRow>)_rows).CreateNew; } }

        #endregion
    }
}
