/*
 * Wraps whichever collection view the view source loaded last behind one object that does not
 * change, so bindings stay attached while the view underneath is replaced. Reads and commands pass
 * straight to the inner view, and its collection and current-item events are raised again with
 * this object as the sender. Swapping the inner view moves the event subscriptions, then raises a
 * reset and a change of all properties. Until a view is set, or after null is set, an empty list
 * view shared by all instances is used, so _inner is never null.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace C1.Data.DataSource
{
	/// <summary>
	/// The collection view that a view source gives to bindings. It shows the items of the view
	/// that the view source loaded last and keeps its identity when the view source loads
	/// another one; the bound controls then see a reset.
	/// </summary>
	public class ClientCollectionView : ICollectionView, IEditableCollectionView, IEnumerable, INotifyPropertyChanged
	{
		/// <summary>
		/// Shared by all instances: each instance that currently shows it has its handlers attached
		/// to this same object, and removes them when it moves to another view.
		/// </summary>
		private static readonly ICollectionView Empty = new System.Windows.Data.ListCollectionView(new ArrayList());
		/// <summary>
		/// Starts as Empty with no handlers attached. The first set removes handlers that were
		/// never added, and C# events ignore that.
		/// </summary>
		private ICollectionView _inner = Empty;

		internal ClientCollectionView(IControlHandlerSource owner)
		{
			Owner = owner;
		}

		/// <summary>
		/// The view source whose view this is.
		/// </summary>
		internal IControlHandlerSource Owner { get; private set; }

		internal ICollectionView Inner
		{
			get { return _inner; }
			set
			{
				// Null means no view and maps to Empty. Setting the same instance again raises
				// nothing.
				value = value ?? Empty;
				if (_inner == value)
					return;
				// Handlers leave the old view before the swap, so its later events no longer reach
				// the bindings.
				_inner.CollectionChanged -= OnInnerCollectionChanged;
				_inner.CurrentChanged -= OnInnerCurrentChanged;
				_inner.CurrentChanging -= OnInnerCurrentChanging;
				_inner = value;
				_inner.CollectionChanged += OnInnerCollectionChanged;
				_inner.CurrentChanged += OnInnerCurrentChanged;
				_inner.CurrentChanging += OnInnerCurrentChanging;
				// The reset makes bound controls read all items again from the new view.
				OnInnerCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
				// A null property name tells listeners that every property may have changed, since
				// each one now reads from another view.
				OnPropertyChanged(null);
			}
		}

		/// <summary>
		/// Null when the inner view is not editable. It is read on each use, so it follows the
		/// current inner view.
		/// </summary>
		private IEditableCollectionView Editable
		{
			get { return _inner as IEditableCollectionView; }
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		public event EventHandler CurrentChanged;

		public event CurrentChangingEventHandler CurrentChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnInnerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			var handler = CollectionChanged;
			if (handler != null)
				handler(this, e);
		}

		private void OnInnerCurrentChanged(object sender, EventArgs e)
		{
			var handler = CurrentChanged;
			if (handler != null)
				handler(this, e);
		}

		private void OnInnerCurrentChanging(object sender, CurrentChangingEventArgs e)
		{
			var handler = CurrentChanging;
			if (handler != null)
				handler(this, e);
		}

		private void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		public IEnumerator GetEnumerator() { return _inner.GetEnumerator(); }

		#region ICollectionView

		public bool CanFilter { get { return _inner.CanFilter; } }

		/// <summary>
		/// Filter and Culture are set on the current inner view only. A view set later through
		/// Inner does not receive them.
		/// </summary>
		public Predicate<object> Filter { get { return _inner.Filter; } set { _inner.Filter = value; } }

		public bool CanSort { get { return _inner.CanSort; } }

		/// <summary>
		/// Sort and group descriptions are the inner view's own collections, so changes made to
		/// them stay with that view.
		/// </summary>
		public SortDescriptionCollection SortDescriptions { get { return _inner.SortDescriptions; } }

		public bool CanGroup { get { return _inner.CanGroup; } }

		public ObservableCollection<GroupDescription> GroupDescriptions { get { return _inner.GroupDescriptions; } }

		public ReadOnlyObservableCollection<object> Groups { get { return _inner.Groups; } }

		public CultureInfo Culture { get { return _inner.Culture; } set { _inner.Culture = value; } }

		public bool IsEmpty { get { return _inner.IsEmpty; } }

		public IEnumerable SourceCollection { get { return _inner.SourceCollection; } }

		public object CurrentItem { get { return _inner.CurrentItem; } }

		public int CurrentPosition { get { return _inner.CurrentPosition; } }

		public bool IsCurrentAfterLast { get { return _inner.IsCurrentAfterLast; } }

		public bool IsCurrentBeforeFirst { get { return _inner.IsCurrentBeforeFirst; } }

		public bool Contains(object item) { return _inner.Contains(item); }

		public IDisposable DeferRefresh() { return _inner.DeferRefresh(); }

		public bool MoveCurrentTo(object item) { return _inner.MoveCurrentTo(item); }

		public bool MoveCurrentToFirst() { return _inner.MoveCurrentToFirst(); }

		public bool MoveCurrentToLast() { return _inner.MoveCurrentToLast(); }

		public bool MoveCurrentToNext() { return _inner.MoveCurrentToNext(); }

		public bool MoveCurrentToPrevious() { return _inner.MoveCurrentToPrevious(); }

		public bool MoveCurrentToPosition(int position) { return _inner.MoveCurrentToPosition(position); }

		public void Refresh() { _inner.Refresh(); }

		#endregion

		#region IEditableCollectionView (a view that is not editable reads as such)

		/// <summary>
		/// When the inner view is not editable, the capability properties read false, null or None,
		/// and the placeholder setter and both commit methods do nothing.
		/// </summary>
		public bool CanAddNew { get { return Editable != null && Editable.CanAddNew; } }

		public bool CanCancelEdit { get { return Editable != null && Editable.CanCancelEdit; } }

		public bool CanRemove { get { return Editable != null && Editable.CanRemove; } }

		public object CurrentAddItem { get { return Editable == null ? null : Editable.CurrentAddItem; } }

		public object CurrentEditItem { get { return Editable == null ? null : Editable.CurrentEditItem; } }

		public bool IsAddingNew { get { return Editable != null && Editable.IsAddingNew; } }

		public bool IsEditingItem { get { return Editable != null && Editable.IsEditingItem; } }

		public NewItemPlaceholderPosition NewItemPlaceholderPosition
		{
			get { return Editable == null ? NewItemPlaceholderPosition.None : Editable.NewItemPlaceholderPosition; }
			set { if (Editable != null) Editable.NewItemPlaceholderPosition = value; }
		}

		/// <summary>
		/// These call the inner view with no check, so they need an inner view that implements
		/// IEditableCollectionView. Otherwise CanAddNew, CanCancelEdit and CanRemove read false.
		/// </summary>
		public object AddNew() { return Editable.AddNew(); }

		public void CancelEdit() { Editable.CancelEdit(); }

		public void CancelNew() { Editable.CancelNew(); }

		public void CommitEdit() { if (Editable != null) Editable.CommitEdit(); }

		public void CommitNew() { if (Editable != null) Editable.CommitNew(); }

		public void EditItem(object item) { Editable.EditItem(item); }

		public void Remove(object item) { Editable.Remove(item); }

		public void RemoveAt(int index) { Editable.RemoveAt(index); }

		#endregion
	}
}
