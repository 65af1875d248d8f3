using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections;
using System.ComponentModel;
using FennoRa.Data;
using C1.Util.Localization;
using ListChangedEventArgs = global::System.ComponentModel.ListChangedEventArgs;

namespace C1.C1Schedule
{
	/// <summary>
	/// Contains stored C1Schedule objects and serves as a blind for external data objects.
	/// </summary>
	/// <typeparam name="T">Type of C1Schedule object.</typeparam>
	/// <typeparam name="TMappingCollection">Appropriate mapping collection.</typeparam>
	public class BaseStorage<T, TMappingCollection> : C1BindingSource
		where T : BasePersistableObject, new()
		where TMappingCollection : MappingCollectionBase<T>, new()
	{
		private TMappingCollection _mappings;
		private BaseCollection<T> _objects;
		private readonly C1ScheduleStorage _scheduleStorage;
		private readonly SyncBatchInfo _syncBatch = new SyncBatchInfo();
		private readonly SourceToCollectionItemsMap _itemsMap = new SourceToCollectionItemsMap();

		/// <summary>
		/// Creates an instance of the BaseStorage class.
		/// Supposed to be called from derived classes only.
		/// </summary>
		internal BaseStorage(C1ScheduleStorage scheduleStorage)
		{
			// Kept so every change to the objects can be routed back to the source through the
			// shared storage.
			_scheduleStorage = scheduleStorage;
			_mappings = new TMappingCollection();
			// The mapping collection needs the owning storage before it reads or writes any item.
			_mappings.ScheduleStorage = scheduleStorage;
		}

		/// <summary>
		/// Refreshes the underlying data source.
		/// </summary>
		public void RefreshData()
		{
			// BoundMode is not used because we need it either if list not null
			if (!(DataSource is IList))
			{
				// Reassigning DataSource drops DataMember, so both are saved first and restored in
				// this order to rebind the same member.
				string dataMember = DataMember;
				object dataSource = DataSource;
				DataSource = null;
				DataSource = dataSource;
				DataMember = dataMember;
			}
			else
			{
				// An IList source is not rebound; the bindings are only reset, and the resulting
				// Reset notice refills the objects.
				ResetBindings(true);
			}
		}

		/// <summary>
		/// Gets a value determining whether the storage is bound to the data.
		/// </summary>
		public bool BoundMode
		{
			get
			{
				return DataSource != null;
			}
		}

		/// <summary>
		/// Gets mappings for C1Schedule objects, such as Id Mapping, Index Mapping, Subject Mapping, Body Mapping, etc.
		/// </summary>
		[C1Category("Data")]
		[C1Description("Storage.Mappings", "The collection of mappings.")]
		public TMappingCollection Mappings
		{
			get
			{
				return _mappings;
			}
			set
			{
				var previous = _mappings;
				_mappings = value;
				if (_mappings != null)
				{
					// Id and Index mappings are cached on the collection because
					// DataKeyNamesInternal and the sync code read them directly.
					Mappings.IdMapping = _mappings["Id"];
					Mappings.IndexMapping = _mappings["Index"];
				}
				else if (previous != null)
				{
					previous.IdMapping = null;
					previous.IndexMapping = null;
				}
			}
		}

		/// <summary>
		/// Determines whether the Mappings property is of a non-default value
		/// </summary>
		/// <remarks>
		/// To be consumed by serialization code
		/// </remarks>
		protected internal bool ShouldSerializeMappings()
		{
			return BoundMode;
		}

		/// <summary>
		/// Gets the C1ScheduleStorage object.
		/// </summary>
		public C1ScheduleStorage ScheduleStorage
		{
			get { return _scheduleStorage; }
		}

		/// <summary>
		/// Gets a collection of C1Schedule objects stored in the storage.
		/// </summary>
		internal BaseCollection<T> Objects
		{
			get { return _objects; }
			set
			{
				// Handlers are removed only when the value is null. Assigning a second collection
				// over the first leaves the first still subscribed.
				if (_objects != null && value == null)
				{
					_objects.ItemAdded -= _objects_ItemAdded;
					_objects.ItemChanged -= _objects_ItemChanged;
					_objects.ItemRemoved -= _objects_ItemRemoved;
				}

				_objects = value;

				if (_objects != null)
				{
					_objects.ItemAdded += _objects_ItemAdded;
					_objects.ItemChanged += _objects_ItemChanged;
					_objects.ItemRemoved += _objects_ItemRemoved;
				}
			}
		}

		private void _objects_ItemRemoved(object sender, BaseCollectionEventArgs<T> e)
		{
			// While a reset refill is running, the objects are being rebuilt from the source, so
			// they must not be echoed back to it.
			if (SyncBatch.ResetState == SyncBatchInfo.ProcessingStateEnum.Finished)
				ProcessChangeEvent(true, e.Item, e.Item.BaseSourceItemMap, SyncBatchInfo.ActionEnum.Delete);
		}

		private void _objects_ItemChanged(object sender, BaseCollectionEventArgs<T> e)
		{
			if (SyncBatch.ResetState == SyncBatchInfo.ProcessingStateEnum.Finished)
			{
				// Changes made inside an edit session are not synchronized until IsEdit is false
				// again, so one edit becomes one write to the source.
				if (!e.Item.IsEdit)
					ProcessChangeEvent(true, e.Item, e.Item.BaseSourceItemMap, SyncBatchInfo.ActionEnum.Change);
			}
		}

		private void _objects_ItemAdded(object sender, BaseCollectionEventArgs<T> e)
		{
			if (SyncBatch.ResetState == SyncBatchInfo.ProcessingStateEnum.Finished)
				ProcessChangeEvent(true, e.Item, e.Item.BaseSourceItemMap, SyncBatchInfo.ActionEnum.Add);
		}

		private void ReFillObjects()
		{
			// Design surfaces have no live source, so the object list is left alone there.
			if (DesignerProperties.GetIsInDesignMode(new Border()))
				return;

			// The mapping state is reset along with the objects, so every item is read fresh. Row
			// i of the items map pairs with List[i], so the two must stay index-aligned.
			Objects.Clear();
			_mappings.Reset();
			for (int i = 0; i < List.Count; ++i)
			{
				var sourceItem = List[i];
				var mapRow = ItemsMap.GetMapRowAt(i);

				// The source link is set before ReadObject so the new item already knows its map
				// row while its properties are read.
				var collectionItem = _mappings.NewItem();
				SetCollectionItemBaseItem(collectionItem, sourceItem, mapRow);

				// populate properties for new appointment with default values
				_mappings.ReadObject(collectionItem, sourceItem, true);

				Objects.Add(collectionItem);
			}
		}

		// ListChanged event of C1BindingSource/C1BindingList instance is fired
		// only when the source collection is notifying of a change.
		// Actually, inside the OnDataListChanged event handler.
		protected override void OnListChanged(System.ComponentModel.ListChangedEventArgs e)
		{
			switch (e.ListChangedType)
			{
				case ListChangedType.ItemAdded:
					// ItemsMap is updated first so the map row indices match List before any
					// reconciliation looks up source items.
					bool addingHandled;
					var addedMapRow = ItemsMap.UpdateByListChange(e, List, out addingHandled);

					// An add that the map reports as unhandled is treated as a change to an item
					// it already tracks, not as a new item.
					if (addedMapRow != null)
						ProcessChangeEvent(false, (T)addedMapRow.CollectionItem, addedMapRow,
							addingHandled ? SyncBatchInfo.ActionEnum.Add : SyncBatchInfo.ActionEnum.Change);
					break;
				case ListChangedType.ItemChanged:
					var changedMapRow = ItemsMap.UpdateByListChange(e, List);

					if (changedMapRow != null)
						ProcessChangeEvent(false, (T)changedMapRow.CollectionItem, changedMapRow, SyncBatchInfo.ActionEnum.Change);
					break;
				case ListChangedType.Reset:
					// The map is rebuilt from the whole list before the Reset action, which
					// refills objects by map row index.
					ItemsMap.SetSourceItems(List);
					ProcessChangeEvent(false, default(T), null, SyncBatchInfo.ActionEnum.Reset);
					break;
				case ListChangedType.ItemDeleted:
					var deletedMapRow = ItemsMap.UpdateByListChange(e, List);

					if (deletedMapRow != null)
						ProcessChangeEvent(false, (T)deletedMapRow.CollectionItem, deletedMapRow, SyncBatchInfo.ActionEnum.Delete);
					break;
				case ListChangedType.ItemMoved:
					// A move only shifts indices in the map; the collection item and its data are
					// unchanged.
					ItemsMap.UpdateByListChange(e, List);
					break;
			}

			// The base notification is raised last, so listeners see the objects already
			// reconciled.
			base.OnListChanged(e);
		}

		public override void Remove(object value)
		{
			base.Remove(value);
		}

		/// <summary>
		/// Gets the array of names of IEnumerable data source members that are keys. 
		/// Internal inheritors need to override the property.
		/// </summary>
		protected internal override string[] DataKeyNamesInternal
		{
			get
			{
				// Id takes precedence over Index as the key; with neither mapped the key list is
				// empty.
				if (!String.IsNullOrEmpty(Mappings.IdMapping.MappingName))
					return new[] { Mappings.IdMapping.MappingName };
				if (!String.IsNullOrEmpty(Mappings.IndexMapping.MappingName))
					return new[] { Mappings.IndexMapping.MappingName };
				return new string[] { };
			}
			// The keys are always derived from the mappings, so assigned values are ignored.
			set { /* skip */ }
		}

		#region Synchronization with the backend collection

		private DataSourceItemSynchronizedEventHandler _dataSourceItemSynchronized;

		/// <summary>
		/// Occurs in bound mode when a change of an object in the storage has been synchronized with the backend collection.
		/// </summary>
		/// <remarks>
		/// <para>The event is not fired though in standalone mode.</para>
		/// </remarks>
		internal event DataSourceItemSynchronizedEventHandler DataSourceItemSynchronized
		{
			add
			{
				DataSourceItemSynchronizedEventHandler previous;
				DataSourceItemSynchronizedEventHandler current = _dataSourceItemSynchronized;

				// Lock-free add and remove: the swap is retried until no other thread replaced the
				// delegate in between.
				do
				{
					previous = current;
					current = System.Threading.Interlocked.CompareExchange(ref _dataSourceItemSynchronized,
						(DataSourceItemSynchronizedEventHandler)Delegate.Combine(previous, value), previous);
				} while (current != previous);
			}
			remove
			{
				DataSourceItemSynchronizedEventHandler previous;
				DataSourceItemSynchronizedEventHandler current = _dataSourceItemSynchronized;

				do
				{
					previous = current;
					current = System.Threading.Interlocked.CompareExchange(ref _dataSourceItemSynchronized,
						(DataSourceItemSynchronizedEventHandler)Delegate.Remove(previous, value), previous);
				} while (current != previous);
			}
		}

		/// <summary>
		/// Called when an item created in backend data source through the corresponding storage has been synchronized with the backend collection item.
		/// </summary>
		/// <param name="e">An instance of the <see cref="ItemSynchronizedEventArgs"/> class.</param>
		protected virtual void OnDataSourceItemSynchronized(ItemSynchronizedEventArgs e)
		{
			if (_dataSourceItemSynchronized != null)
				_dataSourceItemSynchronized(this, e);
		}

		/// <summary>
		/// Gets the SyncBatchInfo object.
		/// </summary>
		private SyncBatchInfo SyncBatch
		{
			get { return _syncBatch; }
		}

		/// <summary>
		/// Gets the SourceToCollectionItemsMap object.
		/// </summary>
		private SourceToCollectionItemsMap ItemsMap
		{
			get { return _itemsMap; }
		}

		/// <summary>
		/// Check if the item should be persisted.
		/// </summary>
		/// <param name="collectionItem">Item to check.</param>
		/// <returns>True if the item should be persisted, false otherwise.</returns>
		protected virtual bool IsSynchronizable(BasePersistableObject collectionItem)
		{
			return collectionItem != null;
		}

		#region Reconciliation

		private void ProcessChangeEvent(bool initiatorIsCollection, T collectionItem, ItemsMapTableRow mapRow, SyncBatchInfo.ActionEnum action)
		{
			// Reset runs in deferred state, so actions queued during the refill are batched and
			// replayed once it finishes.
			if (action == SyncBatchInfo.ActionEnum.Reset)
			{
				SyncBatch.NotifyReset();
				SyncBatch.StartDeferredState();
				SyncBatch.ResetProcessingStarted();
				ReFillObjects();
				SyncBatch.ResetProcessingFinished();

				// FinishDeferredState reports whether this was the outermost deferral; only then
				// is the queued batch processed.
				if (SyncBatch.FinishDeferredState())
					ProcessSyncBatch();

				return;
			}

			// Items that are not synchronizable should be ignored.
			object sourceItem = null;
			if (initiatorIsCollection)
			{
				// Changes and deletes need an existing source item. A change to an item no longer
				// in Objects is ignored.
				if (collectionItem == null || !IsSynchronizable(collectionItem))
					return;

				sourceItem = GetSourceItem(collectionItem.BaseSourceItemMap);
				if (action == SyncBatchInfo.ActionEnum.Change || action == SyncBatchInfo.ActionEnum.Delete)
				{
					if (sourceItem == null)
						return;
				}
				if (action == SyncBatchInfo.ActionEnum.Change && !Objects.Contains(collectionItem))
					return;
			}
			else
			{
				// A source event with no map row has no collection counterpart to act on.
				if (mapRow == null)
					return;

				sourceItem = GetSourceItem(mapRow);
				collectionItem = (T)mapRow.CollectionItem;
			}

			// Getting the correspondence object in the current sync batch.
			var actionItem = initiatorIsCollection
				? SyncBatch.GetActionItemForCollectionItem(collectionItem)
				: SyncBatch.GetActionItemForSourceItemMap(mapRow);

			bool aiIsNew = false;
			if (actionItem != null)
			{
				// A repeat event from the same side re-queues the action item. An event from the
				// other side while the item is still in flight is an echo of our own write, so it
				// only merges the action.
				if (actionItem.InitiatorIsCollection == initiatorIsCollection)
				{
					switch (actionItem.ProcessingState)
					{
						case SyncBatchInfo.ProcessingStateEnum.Finished:
							aiIsNew = true;
							actionItem.ProcessingState = SyncBatchInfo.ProcessingStateEnum.Pending;
							break;
						case SyncBatchInfo.ProcessingStateEnum.Processing:
							actionItem.ProcessingState = SyncBatchInfo.ProcessingStateEnum.Pending;
							break;
						case SyncBatchInfo.ProcessingStateEnum.Pending:
							aiIsNew = true;
							break;
					}
				}
				else
				{
					if (actionItem.ProcessingState == SyncBatchInfo.ProcessingStateEnum.Finished)
					{
						aiIsNew = true;
						actionItem.ProcessingState = SyncBatchInfo.ProcessingStateEnum.Pending;
						actionItem.InitiatorIsCollection = initiatorIsCollection;
					}
				}
				// A queued action absorbs the new one. For example, Add then Change stays Add, and
				// Delete then Add becomes Add.
				actionItem.Action = GetComposedAction(actionItem.Action, action);
			}
			else
			{
                if (initiatorIsCollection)
					actionItem = SyncBatch.AddCollectionAction(action, collectionItem, mapRow);
				else
					actionItem = SyncBatch.AddSourceAction(action, mapRow, collectionItem);
				aiIsNew = true;
			}

			// While deferred, actions only pile up in the batch; ProcessSyncBatch runs them later.
			if (SyncBatch.IsDeferred)
				return;

			// Okay, there's a new sync batch object, this come from an event of the appropriate object's collection
			// of the storage. If it came from an event handler of opposite object's collection, it's a reaction
			// to the action we've just started. In this case we ignore the second (and following) events.
			if (!aiIsNew)
				return;

			actionItem.ProcessingState = SyncBatchInfo.ProcessingStateEnum.Processing;

			if (initiatorIsCollection)
			{
				switch (actionItem.Action)
				{
					case SyncBatchInfo.ActionEnum.Add:
						// When a source item already exists, the add was already done on the
						// source side and must not create a duplicate.
						if (!AllowNew || sourceItem != null)
							break;

						// AddNew raises source ItemAdded events inside this call; deferring holds
						// those reactions until the new row is linked and written.
						SyncBatch.StartDeferredState();
						try
						{
							sourceItem = AddNew();
							SetCollectionItemBaseItem(collectionItem, sourceItem, null);

							if (sourceItem != null
								&& SyncBatch.ResetState == SyncBatchInfo.ProcessingStateEnum.Finished
								&& collectionItem.BaseSourceItemMap != null)
							{
								// The source row is bound to this collection item so the echoing
								// source Add merges with this action instead of creating a second
								// item.
								SyncBatch.NotifyCorrespondence(collectionItem, collectionItem.BaseSourceItemMap);
							}

							if (AllowNew)
							{
								_mappings.WriteObject(collectionItem, sourceItem);
							}

							FinishAddNew();
						}
						finally
						{
							if (SyncBatch.FinishDeferredState())
								ProcessSyncBatch();
						}
						break;
					case SyncBatchInfo.ActionEnum.Change:
						if (!AllowEdit)
							break;

						// BeginEdit and EndEdit wrap the write, so the source reports one change
						// rather than one per field.
						BeginEdit(sourceItem);
						try
						{
							_mappings.WriteObject(collectionItem, sourceItem);
						}
						finally
						{
							EndEdit(sourceItem);
						}
						break;
					case SyncBatchInfo.ActionEnum.Delete:
						if (!AllowRemove || sourceItem == null)
							break;

                        // The link is cut before removal so the source ItemDeleted echo cannot
                        // find this item and remove it again.
                        SetCollectionItemBaseItem(collectionItem, null, null);
						Remove(sourceItem);
						break;
				}
			}
			else
			{
				switch (actionItem.Action)
				{
					case SyncBatchInfo.ActionEnum.Add:
						if (collectionItem == null)
						{
							collectionItem = _mappings.NewItem();
							SetCollectionItemBaseItem(collectionItem, sourceItem, mapRow);

							actionItem.CollectionItem = collectionItem;

							// Populate the properties of the new appointment with default values
							_mappings.ReadObject(collectionItem, sourceItem, false);
							Objects.Add(collectionItem);
						}
						break;
					case SyncBatchInfo.ActionEnum.Change:
						// A change from the source is applied only when both ends still exist. It
						// is marked dirty only when ReadObject reports a real difference, which
						// avoids needless refreshes.
						if (collectionItem != null && Contains(sourceItem) && Objects.Contains(collectionItem))
						{
							bool changed = _mappings.ReadObject(collectionItem, sourceItem, true);
							if (changed)
							{
								var app = collectionItem as Appointment;
								if (app != null)
								{
									app.BeginEdit();
									app.SetDirty();
									app.EndEdit();
								}
							}
						}
						break;
					case SyncBatchInfo.ActionEnum.Delete:
						if (collectionItem != null)
						{
							int colIndex = Objects.IndexOf(collectionItem);
							if (colIndex >= 0)
								Objects.RemoveAt(colIndex);
						}
						break;
				}
			}

			// If a nested event re-queued this item as Pending, it is left in the batch for
			// ProcessSyncBatch to run again.
			if (actionItem.ProcessingState != SyncBatchInfo.ProcessingStateEnum.Processing)
				return;

			actionItem.ProcessingState = SyncBatchInfo.ProcessingStateEnum.Finished;

            SyncBatch.RemoveActionItem(actionItem);

			// Event to the client code.
			if (actionItem.InitiatorIsCollection && sourceItem != null)
			{
				var syncAction = GetSyncEventAction(actionItem.Action);
				if (syncAction != null)
					OnDataSourceItemSynchronized(new ItemSynchronizedEventArgs(this,
						actionItem.CollectionItem, sourceItem, syncAction.Value));
			}
		}

		private void ProcessSyncBatch()
		{
			// After each processed item the scan restarts from index 0, because processing can add
			// or remove batch items and shift indices.
			bool hasMoreActions = true;
			while (hasMoreActions && !SyncBatch.IsDeferred)
			{
				hasMoreActions = false;
				for (int i = 0; i < SyncBatch.Count && !SyncBatch.IsDeferred && !hasMoreActions; ++i)
				{
					var actionItem = SyncBatch.GetItemAt(i);
					if (actionItem.ProcessingState == SyncBatchInfo.ProcessingStateEnum.Pending)
					{
						ProcessChangeEvent(actionItem.InitiatorIsCollection,
                            (T)actionItem.CollectionItem, actionItem.SourceItemMap, actionItem.Action);
						hasMoreActions = true;
					}
				}
			}
		}

		private static SyncBatchInfo.ActionEnum GetComposedAction(SyncBatchInfo.ActionEnum currentAction,
			SyncBatchInfo.ActionEnum newAction)
		{
			var result = currentAction;
			// None is neutral; otherwise Delete wins, Change keeps the earlier action, and Add
			// overrides only an earlier Delete.
			if (currentAction == SyncBatchInfo.ActionEnum.None)
				return newAction;
			if (newAction == SyncBatchInfo.ActionEnum.None)
				return currentAction;

			switch (newAction)
			{
				case SyncBatchInfo.ActionEnum.Delete:
					result = SyncBatchInfo.ActionEnum.Delete;
					break;
				case SyncBatchInfo.ActionEnum.Change:
					result = currentAction;
					break;
				case SyncBatchInfo.ActionEnum.Add:
					if (currentAction == SyncBatchInfo.ActionEnum.Delete)
						result = SyncBatchInfo.ActionEnum.Add;
					else
						result = currentAction;
					break;
			}

			return result;
		}

		private void SetCollectionItemBaseItem(BasePersistableObject collectionItem, object sourceItem, ItemsMapTableRow mapRow)
		{
			// When no row is given, it is found by the source item's position in the list; an item
			// not in the list leaves the link null.
			if (mapRow == null && sourceItem != null)
			{
				var index = IndexOf(sourceItem);
				if (index >= 0)
					mapRow = ItemsMap.GetMapRowAt(index);
			}

			if (collectionItem != null)
				collectionItem.SetBaseSourceItemMap(mapRow);
			if (mapRow != null)
				mapRow.CollectionItem = collectionItem;
		}

		private object GetSourceItem(ItemsMapTableRow mapRow)
		{
			if (mapRow == null)
				return null;

			int index = mapRow.Index;
			// A stale map row whose index is out of range yields no source item rather than
			// throwing.
			if (index < 0 || index >= List.Count)
				return null;

			return List[index];
		}

		private static SynchronizationActionEnum? GetSyncEventAction(SyncBatchInfo.ActionEnum action)
		{
			// Reset and None have no client-facing action, so no synchronized event is raised for
			// them.
			SynchronizationActionEnum? result = null;
			switch (action)
			{
				case SyncBatchInfo.ActionEnum.Add:
					result = SynchronizationActionEnum.Added;
					break;
				case SyncBatchInfo.ActionEnum.Delete:
					result = SynchronizationActionEnum.Deleted;
					break;
				case SyncBatchInfo.ActionEnum.Change:
					result = SynchronizationActionEnum.Changed;
					break;
			}
			return result;
		}
		#endregion
		#endregion
	}
}
