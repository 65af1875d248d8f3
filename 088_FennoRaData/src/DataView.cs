using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Data;

namespace FennoRa.Data
{
   public class DataView : ICollectionView, IPagedCollectionView, IEditableCollectionView
   {
      private string[] _columnNames;
      private string _rowFilter;
      private string _sort;

      private DataTable _dt;
      /// <summary>
      /// Starts as an empty view so the delegating members work before a table is assigned.
      /// </summary>
      private PagedCollectionView _collectionView = new PagedCollectionView(new List<object>());

      /// <summary>
      /// Gates only the collection and currency events. Page and property change events are always
      /// forwarded.
      /// </summary>
      private bool _raiseEvents = true;

      /// <summary>
      /// Creates a new instance of DataView with a given DataTable.
      /// </summary>
      /// <param name="table">DataTable to defined the DataView with</param>
      public DataView(DataTable table, params string[] columnNames)
      {
         // Must be set before Table, whose setter builds the source from these column names. When
         // null, the row-view calls receive null.
         _columnNames = columnNames;
         Table = table;
      }

      /// <summary>
      /// Creates a new instance of DataView with a given DataTable.
      /// </summary>
      /// <param name="table">DataTable to defined the DataView with</param>
      public DataView(DataTable table)
         : this(table, null)
      {
      }

      /// <summary>
      /// Gets an item at a given index in the DataView.
      /// </summary>
      /// <param name="index">Index of an item to get</param>
      /// <returns>Item at a given index</returns>
      public DataRowView this[int index]
      {
         get
         {
            // Yields null when the item at that position is not a DataRowView.
            return _collectionView[index] as DataRowView;
         }
      }

      #region ICollectionView Members

      /// <summary>
      /// Occurs when the current item changes.
      /// </summary>
      public event EventHandler CurrentChanged;

      /// <summary>
      /// Occurs when the current item is changing.
      /// </summary>
      public event CurrentChangingEventHandler CurrentChanging;

      /// <summary>
      /// Occurs when the collection changes.
      /// </summary>
      public event NotifyCollectionChangedEventHandler CollectionChanged;

      /// <summary>
      /// Gets a value that indicates whether this view supports filtering.
      /// </summary>
      public virtual bool CanFilter
      {
         get { return _collectionView.CanFilter; }
      }

      /// <summary>
      /// Gets a value that indicates whether this view supports grouping.
      /// </summary>
      public virtual bool CanGroup
      {
         get { return _collectionView.CanGroup; }
      }

      /// <summary>
      /// Gets a value that indicates whether this view supports sorting.
      /// </summary>
      public virtual bool CanSort
      {
         get { return _collectionView.CanSort; }
      }

      /// <summary>
      /// Checks if the specified item belongs to the collection.
      /// </summary>
      /// <param name="item">The item to check.</param>
      /// <returns>True if the item belongs to the collection, 
      /// false otherwise.</returns>
      public virtual bool Contains(object item)
      {
         return _collectionView.Contains(item);
      }

      /// <summary>
      /// Gets or sets the culture information for the view.
      /// </summary>
      public virtual System.Globalization.CultureInfo Culture
      {
         get
         {
            return _collectionView.Culture;
         }
         set
         {
            _collectionView.Culture = value;
         }
      }

      /// <summary>
      /// Gets the current item in the view.
      /// </summary>
      public virtual object CurrentItem
      {
         get { return _collectionView.CurrentItem; }
      }

      /// <summary>
      /// Gets the ordinal position of the CurrentItem within the 
      /// view.
      /// </summary>
      public virtual int CurrentPosition
      {
         get { return _collectionView.CurrentPosition; }
      }

      /// <summary>
      /// Disables automatic refreshes of the view and returns an object that enables refreshes
      /// when it is disposed.
      /// </summary>
      /// <returns>An <see cref="System.IDisposable"/> object that enables
      /// refreshes when disposed.</returns>
      public virtual IDisposable DeferRefresh()
      {
         return _collectionView.DeferRefresh();
      }

      /// <summary>
      /// Gets or sets a callback used to determine whether to include 
      /// an item in the view.
      /// </summary>
      public virtual Predicate<object> Filter
      {
         get
         {
            return _collectionView.Filter;
         }
         set
         {
            _collectionView.Filter = value;
         }
      }

      /// <summary>
      /// Gets the collection of GroupDescription objects that describe
      /// how the items in the collection are grouped in the view.
      /// </summary>
      public virtual ObservableCollection<GroupDescription> GroupDescriptions
      {
         get { return _collectionView.GroupDescriptions; }
      }

      /// <summary>
      /// Gets a read-only collection of the groups resulting from the 
      /// application of the GroupDescriptions to the items in the 
      /// view.
      /// </summary>
      public virtual ReadOnlyObservableCollection<object> Groups
      {
         get { return _collectionView.Groups; }
      }

      /// <summary>
      /// Gets a value that indicates whether the CurrentItem of the 
      /// view is beyond the end of the collection.
      /// </summary>
      public virtual bool IsCurrentAfterLast
      {
         get { return _collectionView.IsCurrentAfterLast; }
      }
      
      /// <summary>
      /// Gets a value that indicates whether the CurrentItem of the 
      /// view is beyond the start of the collection.
      /// </summary>
      public virtual bool IsCurrentBeforeFirst
      {
         get { return _collectionView.IsCurrentBeforeFirst; }
      }

      /// <summary>
      /// Gets a value indicating whether the resulting (filtered) view is empty.
      /// </summary>
      public virtual bool IsEmpty
      {
         get { return _collectionView.IsEmpty; }
      }

      /// <summary>
      /// Sets the specified item to be the CurrentItem in the view.
      /// </summary>
      /// <param name="item">The item to set as CurrentItem.</param>
      /// <returns>True if the resulting CurrentItem is an item in the 
      /// view, false if the CurrentItem is beyond the ends of the 
      /// collection.</returns>
      public virtual bool MoveCurrentTo(object item)
      {
         return _collectionView.MoveCurrentTo(item);
      }

      /// <summary>
      /// Sets the first item in the view as the CurrentItem.
      /// </summary>
      /// <returns>True if the resulting CurrentItem is an item in the 
      /// view, false if the CurrentItem is beyond the ends of the 
      /// collection.</returns>
      public virtual bool MoveCurrentToFirst()
      {
         return _collectionView.MoveCurrentToFirst();
      }

      /// <summary>
      /// Sets the last item in the view as the CurrentItem.
      /// </summary>
      /// <returns>True if the resulting CurrentItem is an item in the 
      /// view, false if the CurrentItem is beyond the ends of the 
      /// collection.</returns>
      public virtual bool MoveCurrentToLast()
      {
         return _collectionView.MoveCurrentToLast();
      }

      /// <summary>
      /// Sets the next item in the view as the CurrentItem.
      /// </summary>
      /// <returns>True if the resulting CurrentItem is an item in the 
      /// view, false if the CurrentItem is beyond the ends of the 
      /// collection.</returns>
      public virtual bool MoveCurrentToNext()
      {
         return _collectionView.MoveCurrentToNext();
      }

      /// <summary>
      /// Sets the item at the specified index to be the CurrentItem 
      /// in the view.
      /// </summary>
      /// <param name="position">The index to set the CurrrentItem 
      /// to.</param>
      /// <returns>True if the resulting CurrentItem is an item in the 
      /// view, false if the CurrentItem is beyond the ends of the 
      /// collection.</returns>
      public virtual bool MoveCurrentToPosition(int position)
      {
         return _collectionView.MoveCurrentToPosition(position);
      }

      /// <summary>
      /// Sets the previous item in the view as the CurrentItem.
      /// </summary>
      /// <returns>True if the resulting CurrentItem is an item in the 
      /// view, false if the CurrentItem is beyond the ends of the 
      /// collection.</returns>
      public virtual bool MoveCurrentToPrevious()
      {
         return _collectionView.MoveCurrentToPrevious();
      }

      /// <summary>
      /// Re-creates the view.
      /// </summary>
      public virtual void Refresh()
      {
         _collectionView.Refresh();
      }

      /// <summary>
      /// Gets the collection of SortDescription objects that describe 
      /// how the items in the collection are sorted in the view.
      /// </summary>
      public virtual SortDescriptionCollection SortDescriptions
      {
         get { return _collectionView.SortDescriptions; }
      }

      /// <summary>
      /// Gets the underlying (unfiltered) collection.
      /// </summary>
      public virtual IEnumerable SourceCollection
      {
         get { return _collectionView.SourceCollection; }
      }

      /// <summary>
      /// Provides for enumeration of the resulting (filtered) collection.
      /// </summary>
      public virtual IEnumerator GetEnumerator()
      {
         return _collectionView.GetEnumerator();
      }

      private void OnCollectionView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         // Re-raised with this view as sender, so listeners never see the inner view.
         if (_raiseEvents && CollectionChanged != null)
            CollectionChanged(this, e);
      }

      private void OnCollectionView_CurrentChanging(object sender, CurrentChangingEventArgs e)
      {
         if (_raiseEvents && CurrentChanging != null)
            CurrentChanging(this, e);
      }

      private void OnCollectionView_CurrentChanged(object sender, EventArgs e)
      {
         if (_raiseEvents && CurrentChanged != null)
            CurrentChanged(this, e);
      }

      #endregion

      #region IPagedCollectionView Members

      /// <summary>
      /// Occurs after a paging operation completes.
      /// </summary>
      public event EventHandler<EventArgs> PageChanged;

      /// <summary>
      /// Occurs before a paging operation completes.
      /// Can be handled to cancel the operation.
      /// </summary>
      public event EventHandler<PageChangingEventArgs> PageChanging;

      /// <summary>
      ///   Gets a value that indicates whether the collection supports paging.
      /// </summary>
      public virtual bool CanChangePage
      {
         get { return _collectionView.CanChangePage; }
      }

      /// <summary>
      /// Gets a value that indicates whether a change to the PageIndex value is in progress.
      /// </summary>
      public virtual bool IsPageChanging
      {
         get { return _collectionView.IsPageChanging; }
      }

      /// <summary>
      /// Gets the number of all the items before paging.
      /// </summary>
      public virtual int ItemCount
      {
         get { return _collectionView.ItemCount; }
      }

      /// <summary>
      /// Moves to the first page.
      /// </summary>
      /// <returns>
      /// true if the operation successful; otherwise, false.
      /// </returns>
      public virtual bool MoveToFirstPage()
      {
         return _collectionView.MoveToFirstPage();
      }

      /// <summary>
      /// Moves to the last page.
      /// </summary>
      /// <returns>
      /// true if the operation successful; otherwise, false.
      /// </returns>
      public virtual bool MoveToLastPage()
      {
         return _collectionView.MoveToLastPage();
      }

      /// <summary>
      /// Moves to the next page.
      /// </summary>
      /// <returns>
      /// true if the operation successful; otherwise, false.
      /// </returns>
      public virtual bool MoveToNextPage()
      {
         return _collectionView.MoveToNextPage();
      }

      /// <summary>
      /// Goes to the specified page.
      /// </summary>
      /// <param name="pageIndex">The page index.</param>
      /// <returns>
      /// true if the operation successful; otherwise, false.
      /// </returns>
      public virtual bool MoveToPage(int pageIndex)
      {
         return _collectionView.MoveToPage(pageIndex);
      }

      /// <summary>
      /// Moves to the previous page.
      /// </summary>
      /// <returns>
      /// true if the operation successful; otherwise, false.
      /// </returns>
      public virtual bool MoveToPreviousPage()
      {
         return _collectionView.MoveToPreviousPage();
      }

      /// <summary>
      /// Gets a zero-based index of a current page.
      /// </summary>
      public virtual int PageIndex
      {
         get { return _collectionView.PageIndex; }
      }

      /// <summary>
      /// Gets or sets a size of a single page of data.
      /// </summary>
      public virtual int PageSize
      {
         get { return _collectionView.PageSize; }
         set { _collectionView.PageSize = value; }
      }

      /// <summary>
      /// Gets the number of items bound to View. If paging, returns the total number of items before paging.
      /// </summary>
      public virtual int TotalItemCount
      {
         get { return _collectionView.TotalItemCount; }
      }

      private void OnPagedCollectionView_PageChanged(object sender, EventArgs e)
      {
         if (PageChanged != null)
            PageChanged(this, e);
      }

      private void OnPagedCollectionView_PageChanging(object sender, PageChangingEventArgs e)
      {
         if (PageChanging != null)
            PageChanging(this, e);
      }
      #endregion

      #region IEditableCollectionView Members

      /// <summary>
      /// Adds a new item to the underlying collection.
      /// </summary>
      public virtual object AddNew()
      {
         return _collectionView.AddNew();
      }

      /// <summary>
      /// Gets a value that indicates whether a new item can be added to the collection.
      /// </summary>
      public virtual bool CanAddNew
      {
         get { return _collectionView.CanAddNew; }
      }

      /// <summary>
      /// Gets a value that indicates whether the edit transaction may be canceled.
      /// </summary>
      public virtual bool CanCancelEdit
      {
         get { return _collectionView.CanCancelEdit; }
      }

      /// <summary>
      /// Gets a value that indicates whether the <see cref="M:System.ComponentModel.IEditableCollectionView.Remove(System.Object)"/> call can successfully remove items.
      /// </summary>
      public virtual bool CanRemove
      {
         get { return _collectionView.CanRemove; }
      }

      /// <summary>
      /// Ends the current edit operation and discards all changes.
      /// </summary>
      public virtual void CancelEdit()
      {
         _collectionView.CancelEdit();
      }

      /// <summary>
      /// Ends the current add operation and discards the pending new item.
      /// </summary>
      public virtual void CancelNew()
      {
         _collectionView.CancelNew();
      }

      /// <summary>
      /// Ends the current edit operation and saves all changes.
      /// </summary>
      public virtual void CommitEdit()
      {
         _collectionView.CommitEdit();
      }

      /// <summary>
      /// Ends the current "add" operation and adds the new item into underlying collection.
      /// </summary>
      public virtual void CommitNew()
      {
         var item = _collectionView.CurrentAddItem as DataRowView;
         if (item != null)
         {
            _raiseEvents = false;
            // Pending-item events are muted while the pending item is dropped from the view and
            // the row is added to the table. Listeners therefore see neither the cancel nor the
            // table insert, and get the hand-made notices below instead.
            _collectionView.CancelNew();
            _dt.Rows.Add(item.GetRow());
            _raiseEvents = true;
            // Last position in the view once the row is in. Example: 5 rows shown plus the pending
            // item makes 6; after the add Count is 6, so count is 5.
            var count = _collectionView.Count - 1;
            // -1 when the view no longer holds this instance, for example because the filter
            // rejects the new row.
            var index = _collectionView.IndexOf(item);
            if (PageSize > 0)
            {
               // The pending item is reported as leaving the last position. Without a filter, or
               // when the row passed the filter, that position is count.
               if (_collectionView.Filter == null || index >= 0)
               {
                  OnCollectionView_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, count));
               }
               else
               {
                  // The filter rejected the row, so Count did not grow and the pending item's old
                  // slot is one past count. Example: 5 rows shown and the pending item at 5; Count
                  // stays 5, count is 4, so the Remove is at 5.
                  OnCollectionView_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, count + 1));
                  MoveCurrentToPosition(count);
               }
               if (index >= 0)
               {
                  // The row is reported as added where the view actually placed it, which after
                  // sorting may differ from the pending item's slot.
                  OnCollectionView_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
                  MoveCurrentToPosition(index);
               }
               else if (_collectionView.Filter == null)
               {
                  // Without a filter, an index of -1 means the view holds a different instance for
                  // the row, so whatever now sits last is reported as the added item.
                  OnCollectionView_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, _collectionView.GetItemAt(count), count));
                  MoveCurrentToPosition(count);
               }
            }
            else
            {
               // Unpaged, the hand-made notices are raised only when sorting, grouping or
               // filtering can move the row away from the pending item's slot.
               if (_collectionView.SortDescriptions.Count > 0 || _collectionView.GroupDescriptions.Count > 0 || _collectionView.Filter != null)
               {
                  if (_collectionView.Filter == null || index >= 0)
                  {
                     OnCollectionView_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, count));
                  }
                  else
                  {
                     OnCollectionView_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, count + 1));
                     MoveCurrentToPosition(count);
                  }
                  if (index >= 0)
                  {
                     OnCollectionView_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
                     MoveCurrentToPosition(index);
                  }
               }
               else
               {
                  // No sort, group or filter is active, so no change notice is raised and only the
                  // current position moves to the new row.
                  if (index >= 0)
                     MoveCurrentToPosition(index);
               }
            }
         }
      }

      /// <summary>
      /// Gets the item that is being added during the current add transaction.
      /// </summary>
      public virtual object CurrentAddItem
      {
         get { return _collectionView.CurrentAddItem; }
      }

      /// <summary>
      /// Gets the item that is being edited during the current edit transaction.
      /// </summary>
      public virtual object CurrentEditItem
      {
         get { return _collectionView.CurrentEditItem; }
      }

      /// <summary>
      /// Makes the given item of underlying collection editable.
      /// </summary>
      /// <param name="item">Item to edit</param>
      public virtual void EditItem(object item)
      {
         _collectionView.EditItem(item);
      }

      /// <summary>
      /// Gets a value that indicates whether an add transaction is in progress.
      /// </summary>
      public virtual bool IsAddingNew
      {
         get { return _collectionView.IsAddingNew; }
      }

      /// <summary>
      /// Gets a value that indicates whether an edit transaction is in progress.
      /// </summary>
      public virtual bool IsEditingItem
      {
         get { return _collectionView.IsEditingItem; }
      }

      /// <summary>
      /// Gets or sets a value that indicates whether an item placeholder is 
      /// displayed for adding a new item.
      /// </summary>
      public virtual NewItemPlaceholderPosition NewItemPlaceholderPosition
      {
         get { return _collectionView.NewItemPlaceholderPosition; }
         set { _collectionView.NewItemPlaceholderPosition = value; }
      }

      /// <summary>
      /// Removes the specified object from the underlying collection.
      /// </summary>
      /// <param name="item">Item to remove</param>
      public virtual void Remove(object item)
      {
         DataRowView drv = item as DataRowView;
         // Items that are not DataRowView are ignored without error.
         if (drv != null)
         {
            DataRow dr = drv.GetRow();
            if (dr != null)
            {
               // The row is marked Deleted before leaving the table. The table's removal event
               // then takes its view out of this view through Rows_CollectionChanged.
               dr.SetRowState(DataRowState.Deleted);
               _dt.Rows.Remove(dr);
            }
         }
      }

      /// <summary>
      /// Removes the specified item from the underlying collection.
      /// </summary>
      /// <param name="index">An index of an item to remove in the underlying collection.</param>
      public virtual void RemoveAt(int index)
      {
         // The index counts positions in the filtered, sorted and paged view, not in the table.
         object item = _collectionView.GetItemAt(index);
         Remove(item);
      }

      /// <summary>
      /// Occurs when a property of a collection changes.
      /// </summary>
      public event PropertyChangedEventHandler PropertyChanged;

      private void OnPagedCollectionView_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (PropertyChanged != null)
            PropertyChanged(this, e);
      }

      #endregion

      /// <summary>
      /// Gets count of the items with filter and sort applied
      /// </summary>
      public int Count
      {
         get { return _collectionView.Count; }
      }

      /// <summary>
      /// Gets or sets a DataTable object.
      /// </summary>
      public DataTable Table
      {
         get { return _dt; }
         set
         {
            // The old table's handlers are removed so that its row and column changes no longer
            // reach this view.
            if (_dt != null && _dt != value)
            {
               _dt.Rows.CollectionChanged -= Rows_CollectionChanged;
               _dt.Columns.CollectionChanged -= Columns_CollectionChanged;
            }

            if (_dt != value)
            {
               _dt = value;
               if (value != null)
               {
                  // The source is built before subscribing, so a row change can only arrive once
                  // the inner view exists.
                  SetSource();
                  _dt.Rows.CollectionChanged += Rows_CollectionChanged;
                  _dt.Columns.CollectionChanged += Columns_CollectionChanged;
               }
            }
         }
      }

      /// <summary>
      /// Gets or sets a string used to filter data rows.
      /// </summary>
      public string RowFilter
      {
         get { return _rowFilter; }
         set
         {
            // Assigning the same string again does nothing.
            if (_rowFilter != value)
            {
               _rowFilter = value;
               // An empty or null filter removes the predicate altogether instead of installing
               // one that accepts every row.
               Filter = string.IsNullOrEmpty(value) ? null : new Predicate<object>(EvaluateFilter);
               Refresh();
            }
         }
      }

      /// <summary>
      /// Gets or sets a string used for data rows sorting.
      /// </summary>
      public string Sort
      {
         get { return _sort; }
         set
         {
            // Assigning the same string again does nothing; null or empty clears all sort
            // descriptions.
            if (_sort != value)
            {
               _sort = value;
               SetSortDescriptions(_sort);
            }
         }
      }

      private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         // Columns define the item type, so any column change rebuilds the whole view.
         SetSource();
      }

      private void Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         // An open edit is closed before the source list changes under it. The edit is cancelled
         // where possible and committed otherwise.
         if (_collectionView.IsEditingItem)
         {
            if (_collectionView.CanCancelEdit)
               _collectionView.CancelEdit();
            else
               _collectionView.CommitEdit();
         }
         // The source list mirrors the table row for row and in the same order, so table indexes
         // can be used on it directly.
         var collection = (IList)_collectionView.SourceCollection;
         switch (e.Action)
         {
            case NotifyCollectionChangedAction.Add:
               {
                  for (int i = 0; i < e.NewItems.Count; i++)
                  {
                     var row = (DataRow)e.NewItems[i];
                     // Each new row view goes in at the table index of its row, keeping both lists
                     // aligned.
                     collection.Insert(i + e.NewStartingIndex, row.GetRowView(_columnNames));
                  }
               }
               break;
            case NotifyCollectionChangedAction.Remove:
               // The same index is removed once per old row because each removal shifts the
               // following items down. Example: 3 rows removed from 2 means index 2 is removed
               // three times.
               for (int i = 0; i < e.OldItems.Count; i++)
               {
                  collection.RemoveAt(e.OldStartingIndex);
               }
               break;
            case NotifyCollectionChangedAction.Replace:
               for (int i = 0; i < e.NewItems.Count; i++)
               {
                  var row = (DataRow)e.NewItems[i];
                  // Replaced rows get fresh row views in place, so positions stay aligned.
                  collection[i + e.NewStartingIndex] = row.GetRowView(_columnNames);
               }
               break;
            default:
               // Reset and any other action rebuild the whole source from the table.
               SetSource();
               break;
         }
      }

      /// <summary>
      /// Builds an ObservableCollection of the given runtime type through reflection. The
      /// collection's element type is then the row view type rather than object, and its change
      /// events let the PagedCollectionView track the inserts and removals made in
      /// Rows_CollectionChanged.
      /// </summary>
      private static IEnumerable MakeObservable(IEnumerable enumerable, Type targetType)
      {
         Type enumerableType = typeof(IEnumerable<>).MakeGenericType(targetType);
         Type observableType = typeof(ObservableCollection<>).MakeGenericType(targetType);

         ConstructorInfo constructor = observableType.GetConstructor(new[] { enumerableType });
         MethodInfo castToGeneric = typeof(Enumerable).GetMethod("Cast").MakeGenericMethod(targetType);
         // Cast is static, so the first argument to Invoke is ignored; the sequence goes in
         // through the argument array.
         object castIterable = castToGeneric.Invoke(enumerable, new object[] { enumerable });
         return (IEnumerable)constructor.Invoke(new[] { castIterable });
      }

      /// <summary>
      /// Replaces the inner view with one built from the current rows and columns. Handlers on the
      /// old view are detached first so it stops forwarding events to this view's listeners.
      /// </summary>
      private void SetSource()
      {
         if (_collectionView != null)
         {
            _collectionView.CollectionChanged -= OnCollectionView_CollectionChanged;
            _collectionView.CurrentChanging -= OnCollectionView_CurrentChanging;
            _collectionView.CurrentChanged -= OnCollectionView_CurrentChanged;
            _collectionView.PageChanging -= OnPagedCollectionView_PageChanging;
            _collectionView.PageChanged -= OnPagedCollectionView_PageChanged;
            _collectionView.PropertyChanged -= OnPagedCollectionView_PropertyChanged;
         }

         // The item type depends on the table's columns and the chosen column names, which is why
         // a column change calls this method.
         Type type = _dt.GetAnonymousType(_columnNames).GetItemType();
         IEnumerable<object> iterable = _dt.Rows.Select(r => r.GetRowView(_columnNames));
         PagedCollectionView oldView = _collectionView;
         _collectionView = new PagedCollectionView(MakeObservable(iterable, type));
         if (oldView != null)
         {
            // Filter, sort, grouping and paging carry over to the rebuilt inner view.
            using (_collectionView.DeferRefresh())
            {
               _collectionView.Filter = oldView.Filter;
               foreach (var sd in oldView.SortDescriptions)
                  _collectionView.SortDescriptions.Add(sd);
               foreach (var gd in oldView.GroupDescriptions)
                  _collectionView.GroupDescriptions.Add(gd);
            }
            _collectionView.PageSize = oldView.PageSize;
         }

         _collectionView.CollectionChanged += OnCollectionView_CollectionChanged;
         _collectionView.CurrentChanging += OnCollectionView_CurrentChanging;
         _collectionView.CurrentChanged += OnCollectionView_CurrentChanged;
         _collectionView.PageChanging += OnPagedCollectionView_PageChanging;
         _collectionView.PageChanged += OnPagedCollectionView_PageChanged;
         _collectionView.PropertyChanged += OnPagedCollectionView_PropertyChanged;

         // Listeners bound to this view must re-read everything, because the inner view they were
         // fed from has been replaced.
         OnCollectionView_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
      }

      private bool EvaluateFilter(object item)
      {
         DataRow row = ((DataRowView)item).GetRow();
         // A row view with no row, or an empty filter, keeps the item in the view.
         if (row == null || string.IsNullOrEmpty(_rowFilter))
            return true;

         // The expression must evaluate to a bool; any other result makes the cast throw.
         return (bool)row.Table.Compute(_rowFilter, row);
      }

      /// <summary>
      /// Parses text such as "Name desc, Age" into Name descending and Age ascending. Entries are
      /// comma-separated, each a property name optionally followed by a direction word.
      /// </summary>
      protected void SetSortDescriptions(string sortString)
      {
         // Clearing and re-adding happen under a single deferral, so the view refreshes once at
         // the end rather than after each change.
         using (DeferRefresh())
         {
            SortDescriptions.Clear();
            if (!string.IsNullOrEmpty(sortString))
            {
               foreach (var i in sortString.Split(','))
               {
                  var sd = new SortDescription();
                  // Splitting on a single space means that with two spaces between name and
                  // direction, the second part is empty and sorts ascending.
                  var strings = i.Trim().Split(' ');
                  if (strings.Length > 0)
                  {
                     var propName = strings[0].Trim();
                     sd.PropertyName = propName;
                     if (strings.Length > 1)
                     {
                        // Any word that starts with "desc", in any case, sorts descending; every
                        // other word sorts ascending.
                        bool isDesc = strings[1].Trim().StartsWith("desc", StringComparison.OrdinalIgnoreCase);
                        sd.Direction = isDesc ? ListSortDirection.Descending : ListSortDirection.Ascending;
                     }

                     SortDescriptions.Add(sd);
                  }
               }
            }
         }
      }
   }
}
