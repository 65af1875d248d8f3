/*
 * Wraps any ICollectionView and forwards members, events and editing calls to it. A subclass can
 * therefore override only the virtual members: CanFilter, CanGroup, CanSort, Filter and
 * OnCollectionChanged. Setting CollectionView moves the three event subscriptions from the old
 * view to the new one, then raises PropertyChanged and a Reset so listeners reload. While no view
 * is set, the reading members return empty or neutral answers, but the editing methods do not.
 * ICollectionViewFilterExtension is a separate contract a view may implement next to these.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace FennoRa.DataGrid.Data
{
    /// <summary>
    /// A view that filters itself (on a server, for example): the grid hands it the columns'
    /// filters instead of testing the items.
    /// </summary>
    public interface ICollectionViewFilterExtension
    {
        DataGridColumnValue<DataGridFilterState>[] C1FilterDescriptions { get; set; }
    }

    /// <summary>
    /// A view over another view (<see cref="CollectionView"/>): it passes everything on to it, so
    /// a derived view changes only what it does otherwise (what it can filter, for example).
    /// </summary>
    public class BaseCollectionView : ICollectionView, IEditableCollectionView, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by all instances and returned by GroupDescriptions while no view is set, so
        /// callers get an empty collection instead of null.
        /// </summary>
        private static readonly ObservableCollection<GroupDescription> NoGroups = new ObservableCollection<GroupDescription>();
        private ICollectionView _view;

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event EventHandler CurrentChanged;
        public event CurrentChangingEventHandler CurrentChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The view passed on to.</summary>
        public ICollectionView CollectionView
        {
            get { return _view; }
            set
            {
                // Setting the same view again does nothing: no doubled subscriptions and no extra
                // Reset.
                if (_view == value)
                    return;
                // The old view is unhooked first, so its later events no longer reach this
                // wrapper's listeners.
                if (_view != null)
                {
                    _view.CollectionChanged -= OnCollectionChanged;
                    _view.CurrentChanged -= OnCurrentChanged;
                    _view.CurrentChanging -= OnCurrentChanging;
                }
                _view = value;
                if (_view != null)
                {
                    _view.CollectionChanged += OnCollectionChanged;
                    _view.CurrentChanged += OnCurrentChanged;
                    _view.CurrentChanging += OnCurrentChanging;
                }
                OnPropertyChanged("CollectionView");
                // The Reset is raised after PropertyChanged, even when the new value is null, so
                // listeners drop the old items. It goes through the virtual OnCollectionChanged,
                // so a derived view sees it too.
                OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// The inner view's editing side, or null when no view is set or the view is not editable.
        /// </summary>
        private IEditableCollectionView Editable
        {
            get { return _view as IEditableCollectionView; }
        }

        /// <summary>
        /// Virtual so a derived view can alter or hold back changes. The event is re-raised with
        /// this wrapper as sender, not the inner view.
        /// </summary>
        protected virtual void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
                CollectionChanged(this, e);
        }

        private void OnCurrentChanged(object sender, EventArgs e)
        {
            if (CurrentChanged != null)
                CurrentChanged(this, e);
        }

        /// <summary>
        /// The same arguments object is passed on, so a listener that sets Cancel also cancels the
        /// inner view's move.
        /// </summary>
        private void OnCurrentChanging(object sender, CurrentChangingEventArgs e)
        {
            if (CurrentChanging != null)
                CurrentChanging(this, e);
        }

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #region ICollectionView

        /// <summary>
        /// Each virtual capability answers false when no view is set.
        /// </summary>
        public virtual bool CanFilter { get { return _view != null && _view.CanFilter; } }
        public virtual bool CanGroup { get { return _view != null && _view.CanGroup; } }
        public virtual bool CanSort { get { return _view != null && _view.CanSort; } }
        public CultureInfo Culture { get { return _view != null ? _view.Culture : null; } set { if (_view != null) _view.Culture = value; } }
        public virtual Predicate<object> Filter { get { return _view != null ? _view.Filter : null; } set { if (_view != null) _view.Filter = value; } }
        /// <summary>
        /// Without a view, GroupDescriptions and SortDescriptions return empty collections and
        /// SourceCollection an empty sequence; Groups, however, returns null.
        /// </summary>
        public ObservableCollection<GroupDescription> GroupDescriptions { get { return _view != null ? _view.GroupDescriptions : NoGroups; } }
        public ReadOnlyObservableCollection<object> Groups { get { return _view != null ? _view.Groups : null; } }
        public SortDescriptionCollection SortDescriptions { get { return _view != null ? _view.SortDescriptions : SortDescriptionCollection.Empty; } }
        public IEnumerable SourceCollection { get { return _view != null ? _view.SourceCollection : Enumerable.Empty<object>(); } }
        /// <summary>
        /// Without a view the wrapper reads as empty, with CurrentPosition -1 and both
        /// IsCurrentAfterLast and IsCurrentBeforeFirst true.
        /// </summary>
        public bool IsEmpty { get { return _view == null || _view.IsEmpty; } }
        public object CurrentItem { get { return _view != null ? _view.CurrentItem : null; } }
        public int CurrentPosition { get { return _view != null ? _view.CurrentPosition : -1; } }
        public bool IsCurrentAfterLast { get { return _view == null || _view.IsCurrentAfterLast; } }
        public bool IsCurrentBeforeFirst { get { return _view == null || _view.IsCurrentBeforeFirst; } }

        public bool Contains(object item) { return _view != null && _view.Contains(item); }
        /// <summary>
        /// Without a view, DeferRefresh returns a Deferral whose Dispose does nothing, so callers'
        /// using blocks still work.
        /// </summary>
        public IDisposable DeferRefresh() { return _view != null ? _view.DeferRefresh() : new Deferral(); }
        public void Refresh() { if (_view != null) _view.Refresh(); }
        public bool MoveCurrentTo(object item) { return _view != null && _view.MoveCurrentTo(item); }
        public bool MoveCurrentToFirst() { return _view != null && _view.MoveCurrentToFirst(); }
        public bool MoveCurrentToLast() { return _view != null && _view.MoveCurrentToLast(); }
        public bool MoveCurrentToNext() { return _view != null && _view.MoveCurrentToNext(); }
        public bool MoveCurrentToPosition(int position) { return _view != null && _view.MoveCurrentToPosition(position); }
        public bool MoveCurrentToPrevious() { return _view != null && _view.MoveCurrentToPrevious(); }

        public IEnumerator GetEnumerator()
        {
            return _view != null ? _view.GetEnumerator() : Enumerable.Empty<object>().GetEnumerator();
        }

        private sealed class Deferral : IDisposable
        {
            public void Dispose()
            {
            }
        }

        #endregion

        #region IEditableCollectionView

        /// <summary>
        /// Without an editable view, the placeholder position reads None, setting it is ignored,
        /// and the flags read false.
        /// </summary>
        public NewItemPlaceholderPosition NewItemPlaceholderPosition { get { return Editable != null ? Editable.NewItemPlaceholderPosition : NewItemPlaceholderPosition.None; } set { if (Editable != null) Editable.NewItemPlaceholderPosition = value; } }
        public bool CanAddNew { get { return Editable != null && Editable.CanAddNew; } }
        public bool IsAddingNew { get { return Editable != null && Editable.IsAddingNew; } }
        public object CurrentAddItem { get { return Editable != null ? Editable.CurrentAddItem : null; } }
        public bool CanRemove { get { return Editable != null && Editable.CanRemove; } }
        public bool CanCancelEdit { get { return Editable != null && Editable.CanCancelEdit; } }
        public bool IsEditingItem { get { return Editable != null && Editable.IsEditingItem; } }
        public object CurrentEditItem { get { return Editable != null ? Editable.CurrentEditItem : null; } }
        /// <summary>
        /// AddNew through CancelEdit call through Editable without a null check, so they need an
        /// editable view to be set before they are called.
        /// </summary>
        public object AddNew() { return Editable.AddNew(); }
        public void CommitNew() { Editable.CommitNew(); }
        public void CancelNew() { Editable.CancelNew(); }
        public void RemoveAt(int index) { Editable.RemoveAt(index); }
        public void Remove(object item) { Editable.Remove(item); }
        public void EditItem(object item) { Editable.EditItem(item); }
        public void CommitEdit() { Editable.CommitEdit(); }
        public void CancelEdit() { Editable.CancelEdit(); }

        #endregion
    }
}
