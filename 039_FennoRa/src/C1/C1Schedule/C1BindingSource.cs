using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Collections.Generic;
using C1.Util.Localization;
using FennoRa.Data;
using System.Collections.Specialized;

namespace C1.C1Schedule
{
	/// <summary>
	/// Encapsulates the currency management functionality.
	/// </summary>
	public class C1BindingSource : IList, ISupportInitializeNotification
	{
		#region Fields

		private object _addingNew;	
		private bool _allowNewExplicit = true;
		private bool _degradedSource = true;
		private string[] _dataKeyNamesInternal = new string[0];
		private IEnumerable _initialSource;
		private Type _itemType;
		private ConstructorInfo _itemCtor;
		private string _dataMember = "";
		private bool _initializing;
		private bool _isAddingNew;
		private bool _sourceLoadDeferred;
		private IList _listInternal;
		private object _dataSource;
		private bool _raiseListChangedEvents = true;
		private INotifyCollectionChanged _sourceCollectionChanged;
		private IList _resolvedDeferredList;
		private bool _suppressOnListChanged;

		#endregion Fields 

		#region Constructors

		/// <summary>
		/// Default parameterless constructor.
		/// </summary>
		public C1BindingSource() : this(null, "")
		{
		}

		/// <summary>
		/// Creates a connector bound to the given data source and data member.
		/// </summary>
		/// <param name="dataSource">The data source to bind to.</param>
		/// <param name="dataMember">The specific list in the data source to bind to.</param>
		public C1BindingSource(object dataSource, string dataMember)
		{
			// Notifications are held back during construction, so the first list assignment raises
			// no ListChanged.
			_dataSource = dataSource;
			_dataMember = dataMember;
			_suppressOnListChanged = true;
			try
			{
				ReDetermineSourceRequest();
			}
			finally
			{
				_suppressOnListChanged = false;
			}
		}

		#endregion Constructors 

		#region Properties

		
		/// <summary>
		/// Gets a value indicating whether the connector
		/// can modify items in its List.
		/// </summary>
		public virtual bool AllowEdit
		{
			get
			{
				return !_listInternal.IsReadOnly;
			}
		}
		
		/// <summary>
		/// Gets whether you can add items to the list using AddNew.
		/// </summary>
		[C1Description("C1BindingSource.AllowNew", "Indicates whether the AddNew method can be used to add items to the list.")]
		public virtual bool AllowNew
		{
			get
			{
				// Explicitly disallowed is the easy answer
				if (!_allowNewExplicit || !AllowAddItem)
				{
					return false;
				}

				// See whether we have been overridden
				if (AddingNew != null)
				{
					return true;
				}

				// If DataSource is a DataTable, this supports adding new items
				if (DataSource is DataTable)
				{
					return true;
				}

				// Next best thing: if the IList/T implementation
				// has a default ctor, we can create new ones
				// (Array doesn't, IList<T> does)
				if (_degradedSource)
				{
					if (_itemCtor == null || _itemCtor.DeclaringType == typeof(object))
					{
						return false;
					}
				}

				return (_itemCtor != null);
			}
		}

		/// <summary>
		/// Gets a value indicating whether items can be removed from the List.
		/// </summary>
		public virtual bool AllowRemove
		{
			get
			{
				return !_listInternal.IsReadOnly && !_listInternal.IsFixedSize;
			}
		}

		/// <summary>
		/// Number of records in the list.
		/// </summary>
		public virtual int Count
		{
			get
			{
				return _listInternal.Count;
			}
		}

		/// <summary>
		/// The specific list in the data source to which the connector currently binds to.
		/// </summary>
		[C1Description("C1BindingSource.DataMember", "The specific list in the data source to which the connector currently binds to.")]
		[DefaultValue("")]
		public string DataMember
		{
			get
			{
				return _dataMember;
			}
			set
			{
				// Null becomes an empty string and whitespace is trimmed, so " Rows " and "Rows"
				// count as the same member.
				var newDataMember = value == null ? "" : value.Trim();
				if (_dataMember != newDataMember)
				{
					_dataMember = newDataMember;
					ReDetermineSourceRequest();
					OnDataMemberChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// The data source that the connector binds to. 
		/// In other words, a data source to which this object is currently mapped.
		/// </summary>
		[C1Description("C1BindingSource.DataSource", "The data source that the connector binds to.")]
		[DefaultValue(null)]
		public object DataSource
		{
			get
			{
				return _dataSource;
			}
			set
			{
				if (_dataSource != value)
				{
					_dataSource = value;
					// The data member is checked against the new source only after initialization.
					// During BeginInit/EndInit, the properties may be set in any order.
					if (IsInitialized)
					{
						var actualDataSource = GetResolvedSource(_dataSource, null);
						// Reset DataMember if it doesn't apply to the new DataSource
						if (GetListOrTypeItemProperty(actualDataSource, _dataMember) == null)
						{
							_dataMember = "";
						}
					}

					ReDetermineSourceRequest();
					OnDataSourceChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets whether records can be added to, or removed from, the list.
		/// </summary>
		public virtual bool IsFixedSize
		{
			get
			{
				return _listInternal.IsFixedSize;
			}
		}

		/// <summary>
		/// Gets whether the records in the list are read-only.
		/// </summary>
		public virtual bool IsReadOnly
		{
			get
			{
				return _listInternal.IsReadOnly;
			}
		}

		/// <summary>
		/// Gets whether access to the list is synchronized (thread-safe).
		/// </summary>
		public virtual bool IsSynchronized
		{
			get
			{
				return _listInternal.IsSynchronized;
			}
		}

		/// <summary>
		/// Indexer into the internal list.
		/// </summary>
		public virtual object this[int index]
		{
			get
			{
				return _listInternal[index];
			}
			set
			{
				_listInternal[index] = value;
				if (!SourceRaiseNotifications)
				{
					OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index));
				}
			}
		}
		
		/// <summary>
		/// Gets the list that this connector is bound to.
		/// </summary>
		public IList List
		{
			get
			{
				return _listInternal;
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether ListChange events are raised.
		/// </summary>
		[DefaultValue(true)]
		internal bool RaiseListChangedEvents
		{
			get
			{
				return _raiseListChangedEvents;
			}
			set
			{
				_raiseListChangedEvents = value;
			}
		}

		/// <summary>
		/// Gets whether the source supports change notifications.
		/// </summary>
		public virtual bool SupportsChangeNotification
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the list.
		/// </summary>
		public virtual object SyncRoot
		{
			get
			{
				return _listInternal.SyncRoot;
			}
		}

		/// <summary>
		/// Returns a list of key names.
		/// </summary>
		protected internal virtual string[] DataKeyNamesInternal
		{
			get
			{
				return _dataKeyNamesInternal;
			}
			set
			{
				_dataKeyNamesInternal = value ?? new string[0];
			}
		}

		#endregion Properties 

		#region Events

		
		/// <summary>
		/// Occurs before an item is added to the list by AddNew.
		/// </summary>
		public event AddingNewEventHandler AddingNew;

		/// <summary>
		/// Occurs when the DataMember property value changes.
		/// </summary>
		public event EventHandler DataMemberChanged;

		/// <summary>
		/// Occurs when the DataSource property value changes.
		/// </summary>
		public event EventHandler DataSourceChanged;

		/// <summary>
		/// Occurs when the list or an item in the list changes.
		/// </summary>
		public event ListChangedEventHandler ListChanged;

		#endregion Events 

		#region Methods

		// Public Methods

		/// <summary>
		/// Adds an item to the collection.
		/// </summary>
		/// <param name="value">An System.Object to be added to the end of the System.Collections.IList.</param>
		/// <returns>The position into which the new element was inserted.</returns>
		public virtual int Add(object value)
		{
			// quick check for item existing in list, if so return index
			int index = _listInternal.IndexOf(value);
			// An item that is already present is not added twice; its current index is returned.
			if (index < 0)
			{
				// add to end
				index = _listInternal.Count;
				Insert(index, value);
			}
			return index;
		}

		/// <summary>
		/// Adds a new item to the underlying list.
		/// </summary>
		/// <returns>The item added to the list.</returns>
		public virtual object AddNew()
		{
			// Must be AllowAdd because we need to call Add (which forces the new item to be in the list)
			if (!AllowAddItem)
			{
				throw new InvalidOperationException("AddNew");
			}

			// This flag tells the CollectionChanged handler that an add in progress is not an
			// outside change, so it patches the list instead of rebuilding it.
			_isAddingNew = true;
			try
			{
				// See whether we can find a handler
				AddingNewEventArgs addingNew = new AddingNewEventArgs();
				OnAddingNew(addingNew);
				if (addingNew.NewObject != null)
				{
					// An item supplied by an AddingNew handler goes through Add, so the Add/Insert
					// checks and notifications apply to it. It is not tracked as a pending new
					// item.
					Add(addingNew.NewObject);
					return addingNew.NewObject;
				}

				// Nope, we're stuck with what we've got
				if (!AllowNew)
				{
					throw new InvalidOperationException("AddNew");
				}

				// Ensure that any previous new item is ended.
				FinishAddNew();

				// Process #1: We have an instance we can create new instances of
				if (_itemCtor != null)
				{
					// The new item is kept in _addingNew until FinishAddNew, another AddNew or an
					// Insert ends its edit.
					_addingNew = _itemCtor.Invoke(null);
					int pos = _listInternal.Add(_addingNew);
					if (!SourceRaiseNotifications)
					{
						OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, pos));
					}
				}
				else if (DataSource is DataTable)
				{
					// Non-nullable Guid columns get an empty Guid, and non-nullable string columns
					// get its text form. This way the new row can satisfy the column constraints
					// before the user fills it in. Other non-nullable column types are left unset.
					var dtAddingNewDataRow = ((DataTable)DataSource).NewRow();
					foreach (var col in ((DataTable)DataSource).Columns)
					{
						if (!col.AllowDBNull)
						{
							if (col.DataType == typeof (Guid))
								dtAddingNewDataRow[col.Name] = default(Guid);
							else if (col.DataType == typeof (string))
								dtAddingNewDataRow[col.Name] = default(Guid).ToString();
						}
					}
					_addingNew = dtAddingNewDataRow;
					var pos = _listInternal.Add(_addingNew);
					if (!SourceRaiseNotifications)
					{
						OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, pos));
					}
				}
				else
				{
					// We shouldn't have been able to get here
					// (There are no other creational constructs)
					throw new InvalidOperationException("AddNew");
				}
				return _addingNew;
			}
			finally
			{
				_isAddingNew = false;
			}
		}

		/// <summary>
		/// Ends editing of the item most recently added, if any.
		/// </summary>
		public void FinishAddNew()
		{
			// Keep track, such that if there's an exception in EndEdit(),
			// we still are able to restart from a clean slate.
			if (_addingNew == null) { return; }
			// The field is cleared before EndEdit runs, so that an exception from EndEdit still
			// leaves no pending new item.
			var addingNewInterim = _addingNew;
			_addingNew = null;

			var edo = addingNewInterim as IEditableObject;
			try
			{
				if (edo != null)
				{
					edo.EndEdit();
				}
			}
			catch
			{
				var drv = edo as DataRowView;
				if (drv != null)
				{
					var table = drv.GetRow().Table;
					var newRows = new DataRow[table.Rows.Count];
					table.Rows.CopyTo(newRows, 0);
				}
				throw;
			}
		}

		/// <summary>
		/// Begins edit on given item.
		/// </summary>
		/// <param name="item"></param>
		public void BeginEdit(object item)
		{
			if (item == null)
			{
				return;
			}
			var dataItem = item as IEditableObject;
			if (dataItem != null)
			{
				dataItem.BeginEdit();
			}
		}

		/// <summary>
		/// Ends edit on given item.
		/// </summary>
		/// <param name="item"></param>
		public void EndEdit(object item)
		{
			if (item == null)
			{
				return;
			}
			var dataItem = item as IEditableObject;
			if (dataItem != null)
			{
				dataItem.EndEdit();
			}
		}

		/// <summary>
		/// Clears records from list.  If DataSource is a dependent on another data source, then records are cleared from
		/// that sources as well.
		/// </summary>
		public virtual void Clear()
		{
			_listInternal.Clear();

			if (!SourceRaiseNotifications)
			{
				OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
			}
		}

		/// <summary>
		/// Contains an item value. Delegates all functionality to internal list.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public virtual bool Contains(object value)
		{
			try
			{
				return _listInternal.Contains(value);
			}
			catch (NotImplementedException)
			{
				// We need to emulate the functionality
				int count = Count;
				for (int i = 0; i < count; ++i)
				{
					if (value == _listInternal[i])
					{
						return true;
					}
				}

				// No joy
				return false;
			}
		}

		/// <summary>
		/// Copy operation to a specific index in another array.  As usual, defers to above collection.
		/// </summary>
		/// <param name="array"></param>
		/// <param name="index"></param>
		public virtual void CopyTo(Array array, int index)
		{
			_listInternal.CopyTo(array, index);
		}

		/// <summary>
		/// IEnumerable compliance
		/// </summary>
		/// <returns></returns>
		public virtual IEnumerator GetEnumerator()
		{
			return _listInternal.GetEnumerator();
		}

		/// <summary>
		/// Possible source item index, or -1 if not present
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public virtual int IndexOf(object value)
		{
			try
			{
				return _listInternal.IndexOf(value);
			}
			catch (NotImplementedException)
			{
				// We need to emulate the functionality
				int count = Count;
				for (int i = 0; i < count; ++i)
				{
					// Reference equality will do
					if (value == _listInternal[i])
					{
						return i;
					}
				}

				// No joy
				return -1;
			}
		}

		/// <summary>
		/// Inserts a record into the list.
		/// </summary>
		/// <param name="index">Position where value should be inserted at.</param>
		/// <param name="value">Value to insert.</param>
		public virtual void Insert(int index, object value)
		{
			// Insert() ends with the same result as Add does, so we might as well
			// make sure that Add() stands for something in the scheme of things
			if (!AllowAddItem)
			{
				throw new InvalidOperationException("Add");
			}

			// We could be inserting at (Count+1) after calling AddNew
			FinishAddNew();

			// If ActualDataSource is irrelevant, we want to switch to
			// the DataSource info
			if (AutoAdjustItemType && (_listInternal.Count == 0))
			{
				// With no data source, the first item inserted into an empty list fixes the item
				// type, and the list is recreated as a typed list. A null item gives a list of
				// object.
				_itemType = (value != null) ? value.GetType() : typeof(object);
				AssignListInternal(CreateBindingList(_itemType));
			}

			// Now we add the item
			if (index == _listInternal.Count)
			{
				_listInternal.Add(value);
			}
			else
			{
				_listInternal.Insert(index, value);
			}

			// Raise events if we're allowed to
			if (!SourceRaiseNotifications)
			{
				OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
			}

			// We need to accommodate calling FinishAddNew if we're still dealing
			// with the item we inserted.
			_addingNew = value;
			FinishAddNew();
		}

		/// <summary>
		/// Event invocator.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnAddingNew(AddingNewEventArgs e)
		{
			if (AddingNew != null)
			{
				AddingNew(this, e);
			}
		}

		/// <summary>
		/// Raise the event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnDataMemberChanged(EventArgs e)
		{
			if (DataMemberChanged != null)
			{
				DataMemberChanged(this, e);
			}
		}

		/// <summary>
		/// Raise the event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnDataSourceChanged(EventArgs e)
		{
			if (DataSourceChanged != null)
			{
				DataSourceChanged(this, e);
			}
		}

		/// <summary>
		/// Raises ListChanged event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnListChanged(ListChangedEventArgs e)
		{
			if (RaiseListChangedEvents && ListChanged != null)
			{
				ListChanged(this, e);
			}
		}

		/// <summary>
		/// Remove searches internal list and removes first record that matches parameter value.
		/// </summary>
		/// <param name="value">Value of item to be 'found' and removed from C1BindingSource.</param>
		public virtual void Remove(object value)
		{
			if (!AllowRemove)
			{
				throw new InvalidOperationException("Remove");
			}

			int itemIndex = -1;
			// Considerations for void overhead call to IndexOf(object)
			if (!SourceRaiseNotifications || (_initialSource != null))
			{
				// Item could be on the local copy or the original
				itemIndex = IndexOf(value);
			}

			_listInternal.Remove(value);

			if (itemIndex >= 0)
			{
				OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, itemIndex));
			}
		}

		/// <summary>
		/// Removes item at given index.  Domain is zero to Count - 1.
		/// </summary>
		/// <param name="index">Item index to remove.</param>
		public virtual void RemoveAt(int index)
		{
			if (!AllowRemove)
			{
				throw new InvalidOperationException("RemoveAt");
			}

			_listInternal.RemoveAt(index);

			// A source that raises its own notifications is handled
			// by the CollectionChanged handler.
			if (!SourceRaiseNotifications)
			{
				OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
			}
		}

		/// <summary>
		/// Resets internal value that informs C1BindingSource.AddNew whether
		/// it should delegate back to the AddingNew event.
		/// </summary>
		private void ResetAllowNew()
		{
			_allowNewExplicit = true;
		}

		/// <summary>
		/// Resets whole list bindings and optionally, if metadataChanged
		/// is true, fires an PropertyDescriptorChanged event.
		/// </summary>
		/// <param name="metadataChanged"></param>
		public void ResetBindings(bool metadataChanged)
		{
			// This API level tends to be used when a property
			// of the source changes, but the whole list does not.
			// (Read: the index passed to Reset can be -1.)
			if (metadataChanged)
			{
				OnListChanged(new ListChangedEventArgs(
					ListChangedType.PropertyDescriptorChanged, (PropertyDescriptor)null));
			}
			OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		/// <summary>
		/// Raises an ItemChanged notification for the item at the given index.
		/// </summary>
		/// <param name="itemIndex"></param>
		public void ResetItem(int itemIndex)
		{
			// Note that there isn't any exception on itemIndex being
			// out of bounds.
			OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, itemIndex));
		}

		// Private Methods

		/// <summary>
		/// Know whether the internal list implementation will raise notifications.
		/// </summary>
		private bool SourceRaiseNotifications
		{
			get
			{
				return (_sourceCollectionChanged != null);
			}
		}

		/// <summary>
		/// We adjust item type automatically whenever there is no data source.
		/// </summary>
		private bool AutoAdjustItemType
		{
			get
			{
				return (ActualDataSource == null);
			}
		}

		/// <summary>
		/// Item in BindingSource cannot be added to _listInternal because the list in 
		/// use is a ReadOnly or FixedSize collection.
		/// </summary>
		private bool AllowAddItem
		{
			get
			{
				return !IsReadOnly && !IsFixedSize;
			}
		}

		private object ActualDataSource
		{
			get
			{
				return DataSource;
			}
		}

		private string DataMemberOfActualDataSource
		{
			get
			{
				return DataMember;
			}
		}

		/// <summary>
		/// Determine whether we need to source the internal list
		/// now, or whether we can wait. (In the latter case, the
		/// decision will be revisited at a later point.)
		/// </summary>
		private void ReDetermineSourceRequest()
		{
			if (!IsInitialized)
			{
				// Init process might change more information, so wait
				_sourceLoadDeferred = true;
				return;
			}

			ReDetermineSource();
		}

		/// <summary>
		/// Execute a sourcing of internal list (happens if _listInternal
		/// is null at initial search, or DataSource, or DataMember property changes.)
		/// </summary>
		private void ReDetermineSource()
		{
			// Set up defaults first
			ISupportInitializeNotification sourceNotification = ActualDataSource as ISupportInitializeNotification;
			// The previous list is detached, and these are cleared, before the early return
			// below, so a source that is still initializing leaves no notifier and no original
			// enumerable from the previous binding.
			DetachFromList();
			_sourceCollectionChanged = null;
			_initialSource = null;

			// not relevant until the source has been initialized
			if (sourceNotification != null && !sourceNotification.IsInitialized)
			{
				// Sourcing is retried once the data source reports that it is initialized. The
				// handler unsubscribes itself when it runs.
				sourceNotification.Initialized += Source_Initialized;
				return;
			}

			// Defaults relative to the scenario processing below
			bool degradedSource = true;
			// If this resolves to null, the item type comes from the raw data source and data
			// member, so an empty typed list is still ready for AddNew.
			var actualSource = GetResolvedSource(ActualDataSource, DataMemberOfActualDataSource);
			_itemType = null;

			IList list;

			if (actualSource == null)
			{
				// Have a half-way,half-baked list available
				_itemType = DetermineItemTypeForDataSource(ActualDataSource, DataMemberOfActualDataSource);
				list = CreateBindingList(_itemType);
			}
			else if (actualSource is IEnumerable)
			{
				// The source is always treated as degraded. So AllowNew refuses an item type whose
				// only constructor is declared on object.
				degradedSource = true;
				if (degradedSource)
				{
					_itemType = DetermineItemTypeForDataSource(actualSource, null);
				}
				if (actualSource is IList)
				{
					list = (IList)actualSource;
				}
				else
				{
					// we're going to have to degrade ourselves
					list = CreateBindingList(_itemType);

					// A plain enumerable is copied into a typed local list, and the enumerable is
					// kept as the original source. Its collection change notifications are followed
					// when it raises them.
					IEnumerable enumerableSource = _initialSource = (IEnumerable)actualSource;
					_sourceCollectionChanged = actualSource as INotifyCollectionChanged;

					foreach (var item in enumerableSource)
					{
						list.Add(item);
					}
				}
			}
			else
			{
				// Attempt to bind to first Item property
				_itemType = actualSource.GetType();
				list = CreateBindingList(_itemType);
			}

			_degradedSource = degradedSource;

			// Finally: After all broken tries at checking source types,
			// we have no choice but to assign list as is.
			AssignListInternal(list);
		}

		/// <summary>
		/// Create a list with a certain type item (T), of course.
		/// </summary>
		/// <param name="itemType"></param>
		/// <returns></returns>
		private static IList CreateBindingList(Type itemType)
		{
			var genericType = typeof(List<>).MakeGenericType(itemType);
			return (IList)Activator.CreateInstance(genericType);
		}

		/// <summary>
		/// Uses a swizzle to achieve the desired end goal.  This method does the
		/// preparation work before the assignment.
		/// </summary>
		/// <param name="list"></param>
		private void AssignListInternal(IList list)
		{
			if (list == null)
			{
				return;
			}

			// To guarantee we work on a completely formed list, we recognize the possible
			// necessity of tracking the initialization of this sourced list if the list
			// implements ISI.
			var listSupportInitNotification = list as ISupportInitializeNotification;
			// A list that is still initializing is parked, and only assigned once it raises
			// Initialized. Until then the previous internal list stays in use.
			if (listSupportInitNotification != null && !listSupportInitNotification.IsInitialized)
			{
				_resolvedDeferredList = list;
				listSupportInitNotification.Initialized += ResolvedSourceInitialized_Initialized;
				return;
			}

			// The old list is detached before the field is replaced. Otherwise the
			// CollectionChanged and PropertyChanged handlers would stay hooked to items that are
			// no longer bound.
			DetachFromList();
			_listInternal = list;
			// A notifier set while sourcing from a plain enumerable takes priority. Otherwise the
			// list itself is used when it raises collection change events.
			_sourceCollectionChanged = _sourceCollectionChanged ?? _listInternal as INotifyCollectionChanged;

			_itemType = DetermineItemTypeForDataSource(list, null);
			_itemCtor = GetDefaultPublicCtor(_itemType);

			AttachToList();
			// The constructor sets this flag, so no events are raised for the first binding.
			if (!_suppressOnListChanged)
			{
				OnListChanged(new ListChangedEventArgs(ListChangedType.PropertyDescriptorChanged, null));
				OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
			}
		}

		/// <summary>
		/// Resumes sourcing once the data source has been initialized.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Source_Initialized(object sender, EventArgs e)
		{
			var parentListSupportInitNotification = sender as ISupportInitializeNotification;
			if (parentListSupportInitNotification != null)
			{
				parentListSupportInitNotification.Initialized -= Source_Initialized;
			}

			ReDetermineSourceRequest();
		}

		/// <summary>
		/// Assigns the deferred list once it has been initialized.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ResolvedSourceInitialized_Initialized(object sender, EventArgs e)
		{
			var childListSupportInitNotification = sender as ISupportInitializeNotification;
			if (childListSupportInitNotification != null)
			{
				childListSupportInitNotification.Initialized -= ResolvedSourceInitialized_Initialized;
			}

			if (_resolvedDeferredList != null)
			{
				var list = _resolvedDeferredList;
				_resolvedDeferredList = null;
				AssignListInternal(list);
			}
		}

		/// <summary>
		/// Binds CollectionChanged event and any items that may
		/// implement INotifyPropertyChanged
		/// </summary>
		private void AttachToList()
		{
			if (_sourceCollectionChanged != null)
			{
				_sourceCollectionChanged.CollectionChanged += _sourceCollectionChanged_CollectionChanged;
				foreach (object item in _listInternal)
				{
					AttachItem(item as INotifyPropertyChanged);
				}
			}
		}

		/// <summary>
		/// Detaches from both CollectionChanged and items that may implement
		/// INotifyPropertyChanged
		/// </summary>
		private void DetachFromList()
		{
			if (_sourceCollectionChanged != null)
			{
				foreach (object item in _listInternal)
				{
					DetachItem(item as INotifyPropertyChanged);
				}
				_sourceCollectionChanged.CollectionChanged -= _sourceCollectionChanged_CollectionChanged;
			}
		}

		/// <summary>
		/// Handles notifications from the source itself, or from the list when it raises them. The
		/// events are re-raised as ListChanged with matching indexes. When the source is a non-list
		/// enumerable and the change does not come from AddNew, the local copy is rebuilt from the
		/// source instead of being patched item by item.
		/// </summary>
		private void _sourceCollectionChanged_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (_initialSource != null && !_isAddingNew)
			{
				// At least at this level, we can't rationalize these
				// notifications.
				DetachFromList();
				// Without a concrete item type there is no typed list to copy into, so the full
				// sourcing pass runs again. That pass can infer the type from the first item that
				// is now present.
				if (_itemType == null || _itemType == typeof(object))
				{
					ReDetermineSource();
					return;
				}
				// Rebuilds the local copy from the current contents of the enumerable, since the
				// event data cannot be applied to the copy directly.
				_listInternal = CreateBindingList(_itemType);
				foreach (object item in _initialSource)
				{
					_listInternal.Add(item);
				}

				AttachToList();

				// Client in effect has their own list
				if (!_suppressOnListChanged)
				{
					OnListChanged(new ListChangedEventArgs(ListChangedType.PropertyDescriptorChanged, null));
					OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
				}
				return;
			}

			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					// Need to create a special list if we only had the enumerable (no Add master copy) to work with
					if (_initialSource != null)
					{
						// An empty enumerable source leaves the item type as object. The first
						// added item fixes the type, and the local copy is swapped for a typed
						// list so that AddNew can find a constructor.
						if (_itemType == null || _itemType == typeof(object))
						{
							_itemType = e.NewItems[0].GetType();
							var list = CreateBindingList(_itemType);
							DetachFromList();
							_listInternal = list;
							_sourceCollectionChanged = _sourceCollectionChanged ?? _listInternal as INotifyCollectionChanged;
							_itemType = DetermineItemTypeForDataSource(list, null);
							_itemCtor = GetDefaultPublicCtor(_itemType);

							AttachToList();
						}
					}

					int index = e.NewStartingIndex;
					foreach (object item in e.NewItems)
					{
						// While AddNew is running, the new item may not be in the local copy yet.
						// It is added only once, so that a second notification for the same item
						// does not make a duplicate.
						if (_initialSource != null && _isAddingNew && !_listInternal.Contains(item))
						{
							_listInternal.Add(item);
						}
						AttachItem(item as INotifyPropertyChanged);
						var args = new ListChangedEventArgs(ListChangedType.ItemAdded, index);
						OnListChanged(args);
						index++;
					}
					break;

				case NotifyCollectionChangedAction.Replace:

					// Replace is reported as a delete for each old item followed by an add for
					// each new one. The indexes count up from the starting index of each set, so
					// replacing 2 items at index 3 gives deletes at 3 and 4, then adds at 3 and 4.
					index = e.OldStartingIndex;
					foreach (object item in e.OldItems)
					{
						DetachItem(item as INotifyPropertyChanged);

						var args = new ListChangedEventArgs(ListChangedType.ItemDeleted, index);
						OnListChanged(args);
						index++;
					}

					index = e.NewStartingIndex;
					foreach (object item in e.NewItems)
					{
						AttachItem(item as INotifyPropertyChanged);

						var args = new ListChangedEventArgs(ListChangedType.ItemAdded, index);
						OnListChanged(args);
						index++;
					}
					break;

				case NotifyCollectionChangedAction.Remove:

					index = e.OldStartingIndex;
					foreach (object item in e.OldItems)
					{
						DetachItem(item as INotifyPropertyChanged);

						var args = new ListChangedEventArgs(ListChangedType.ItemDeleted, index);
						OnListChanged(args);
						index++;
					}
					break;

				case NotifyCollectionChangedAction.Reset:

					var eventArgs = new ListChangedEventArgs(ListChangedType.Reset, -1);
					OnListChanged(eventArgs);
					break;
			}
		}

		/// <summary>
		/// Helper method.
		/// </summary>
		/// <param name="item"></param>
		private void AttachItem(INotifyPropertyChanged item)
		{
			if (item == null)
			{
				return;
			}

			item.PropertyChanged += item_PropertyChanged;
		}

		/// <summary>
		/// Helper method.
		/// </summary>
		/// <param name="item"></param>
		private void DetachItem(INotifyPropertyChanged item)
		{
			if (item == null)
			{
				return;
			}

			item.PropertyChanged -= item_PropertyChanged;
		}

		/// <summary>
		/// Handler for items that implement INotifyPropertyChanged and are bound
		/// to CollectionChanged event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// When the sender is not in the current list, the index is -1.
			var eventArgs = new ListChangedEventArgs(ListChangedType.ItemChanged, _listInternal.IndexOf(sender));
			OnListChanged(eventArgs);
		}

		/// <summary>
		/// Resolves a data source (an instance or a type) and data member into the actual source.
		/// </summary>
		/// <param name="dataSource"></param>
		/// <param name="dataMember"></param>
		/// <returns></returns>
		internal static object GetResolvedSource(object dataSource, string dataMember)
		{
			object actualDataSource = dataSource;

			// If it turns out to be a type, we need to resolve it to an instance
			if (actualDataSource is Type)
			{
				actualDataSource = CreateListFromType((Type)actualDataSource);
			}

			return GetActualSourceFromInstance(actualDataSource, dataMember);
		}

		/// <summary>
		/// Helper method.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		private static IList CreateListFromType(Type type)
		{
			Type desiredItemType = DetermineItemTypeForDataSource(type, null);
			return CreateBindingList(desiredItemType);
		}

		/// <summary>
		/// Resolves an object into its putative IList/IEmumerable/IListSource list.
		/// </summary>
		/// <param name="instance">An object that supports complex or list data-binding.</param>
		/// <param name="dataMember">A data member to resolve</param>
		/// <returns></returns>
		internal static object GetActualSourceFromInstance(object instance, string dataMember)
		{
			// Parameter checks, validations
			if (instance == null || instance is Type)
			{
				return null;
			}

			// A DataTable is bound through its Rows collection.
			var dataList = (instance is DataTable) ? ((DataTable)instance).Rows : instance;


			// We don't have any other choice but to use what we're given
			if (String.IsNullOrEmpty(dataMember))
			{
				return dataList;
			}

			PropertyInfo pi = GetListOrTypeItemProperty(dataList, dataMember);

			// Property name does not appear to match anything we have
			if (pi == null)
			{
				return dataList;
			}

			// Process down to what we will actually call pi on
			IEnumerable enumerableList = dataList as IEnumerable;
			if (enumerableList != null)
			{
				// The data member is read from the first item of the list. An empty list resolves
				// to null.
				dataList = GetFirstItem(enumerableList);
			}

			// Attempt to get a value using the recipe above
			if (dataList != null)
			{
				// Result is (finally) whatever item or instance we wind up creating on
				// below call to Value (Object instance)
				return pi.GetValue(dataList, null);
			}

			return null;
		}

		/// <summary>
		/// Get the searched for property information.
		/// </summary>
		/// <param name="list">A list, type or instance whose item type is searched.</param>
		/// <param name="propertyName">Name of the property to find (case insensitive).</param>
		/// <returns>The matching property, or null if none was found.</returns>
		internal static PropertyInfo GetListOrTypeItemProperty(object list, string propertyName)
		{
			if (list == null || String.IsNullOrEmpty(propertyName))
			{
				return null;
			}

			var listType = list.GetType();

			// Post our need to determine actual type to work with.  Example:
			// (IList<T> + (types)T).GetType() = System.Type as its own Type
			if (list is Type || list is IEnumerable)
			{
				listType = DetermineItemTypeForDataSource(list, null);
			}

			var listProperties = listType.GetProperties();

			// Not the most efficient search on the properties of the found type...
			foreach (var p in listProperties)
			{
				// compare to case insensitive comparison, pending investigation if needed at all
				if (p.Name.ToLower().Equals(propertyName.ToLower()))
				{
					return p;
				}
			}

			return null;
		}

		/// <summary>
		/// Helper method.
		/// </summary>
		/// <param name="enumerable"></param>
		/// <returns></returns>
		private static object GetFirstItem(IEnumerable enumerable)
		{
			if (enumerable == null)
			{
				return null;
			}

			IEnumerator numerator = enumerable.GetEnumerator();
			if (numerator.MoveNext())
			{
				// For bound lists like StringCollection to work the same as list<T>.
				return numerator.Current;
			}
			return null;
		}

		/// <summary>
		/// Determines the item type for a potential data source.  The return value type
		/// is used in determining the right constructor to use when creating new items.
		/// </summary>
		/// <param name="source">original data source for investigation</param>
		/// <param name="dataMember">particular property within source allowing narrow search of index parameters</param>
		/// <returns>narrow to overly broad understanding of main returned type, be it array,enumerable,listsource, or object</returns>
		internal static Type DetermineItemTypeForDataSource(object source, string dataMember)
		{
			if (source == null)
			{
				return typeof(Object);
			}

			// Start on the source
			var sourceObject = source;

			// If there's a data member, get the property
			PropertyInfo pi;
			if (!String.IsNullOrEmpty(dataMember))
			{
				pi = GetListOrTypeItemProperty(source, dataMember);
				// Property decays to Object if it doesn't exist
				if (pi == null)
				{
					return typeof(Object);
				}
				// The property is read from the item the source resolves to; a null value (as with an
				// empty list) falls back to the property's declared type.
				sourceObject = GetResolvedSource(source, dataMember) ?? pi.PropertyType;
			}

			// Check for instance or type
			// If it's a type, the Item type will be Object because
			// it's trying to find out where that type came from
			// (as in where is the instance).
			Type type = sourceObject as Type;
			// A Type passed as the source has no instance to enumerate, so only its array element
			// type or typed indexer can say what the item type is.
			if (type != null)
			{
				sourceObject = null;
			}
			else
			{
				type = sourceObject.GetType();
			}

			// Array checking needs to occur
			if (typeof(Array).IsAssignableFrom(type))
			{
				return type.GetElementType();
			}

			// Accommodate plain IEnumerable values
			var enumerable = sourceObject as IEnumerable;
			if (enumerable != null)
			{
				// The first non-null item wins over the declared indexer type, so a list whose
				// element type is declared as a base class reports the concrete type of its first
				// item.
				var first = GetFirstItem(enumerable);
				if (first != null)
				{
					return first.GetType();
				}
			}

			// get indexed property
			if (typeof(IList).IsAssignableFrom(type))
			{
				var candidateProperties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
				if (candidateProperties != null)
				{
					foreach (var cp in candidateProperties)
					{
						// The first typed public indexer named Item is used. An indexer that
						// returns object is skipped, since it says nothing about the items.
						if (cp.Name == "Item" && cp.PropertyType != typeof(Object) && cp.GetIndexParameters().Length > 0)
						{
							return cp.PropertyType;
						}
					}
				}
			}

			// Trying to tell us that the best we have is
			// a bunch of uncast Objects
			return typeof(Object);
		}

		/// <summary>
		/// Helper method. Retrieves the default public ctor explicitly stipulating the parameterless overload.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		private static ConstructorInfo GetDefaultPublicCtor(Type type)
		{
			if (type == null)
			{
				return null;
			}

			return type.GetConstructor(Type.EmptyTypes);
		}

		void System.ComponentModel.ISupportInitialize.BeginInit()
		{
			_initializing = true;
		}

        void System.ComponentModel.ISupportInitialize.EndInit()
		{
			// Only the first EndInit after BeginInit resumes deferred sourcing and raises
			// Initialized. Further calls do nothing.
			if (_initializing)
			{
				_initializing = false;
				// And resume there
				if (_sourceLoadDeferred)
				{
					_sourceLoadDeferred = false;
					ReDetermineSourceRequest();
				}

				if (Initialized != null)
				{
					Initialized(this, EventArgs.Empty);
				}
			}
		}

		event EventHandler ISupportInitializeNotification.Initialized
		{
			add
			{
				Initialized += value;
			}
			remove
			{
				Initialized -= value;
			}
		}

		// True unless between BeginInit() and EndInit().
		private bool IsInitialized
		{
			get
			{
				return !_initializing;
			}
		}
		bool ISupportInitializeNotification.IsInitialized
		{
			get
			{
				return IsInitialized;
			}
		}

		/// <summary>
		/// Serialization hint for the BindingSource.AllowNew property.
		/// </summary>
		/// <returns>True if the designer should serialize the property, false otherwise.</returns>
		private bool ShouldSerializeAllowNew()
		{
			// Note that ResetAllowNew completely resets the state.
			return !_allowNewExplicit;
		}

		internal void Dispose()
		{
			DetachFromList();
		}

		#endregion Methods 

		private event EventHandler Initialized;
	}
}
