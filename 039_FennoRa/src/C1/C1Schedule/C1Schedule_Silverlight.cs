/*
 * Keeps a positional map between a source list and collection items, queues pending sync actions
 * between the two sides, and provides an abstract exporter/importer of appointments and their
 * related objects. SourceToCollectionItemsMap holds one ItemsMapTable row per source element.
 * UpdateByListChange keeps those rows in step with list change events and returns the affected
 * row, which callers can hand to SetMapping or to a SyncBatchInfo action. SyncBatchInfo stores
 * those actions together with a nesting counter and a reset state. C1ScheduleExchanger exports by
 * collecting related objects, letting a subclass write the stream, then clearing its lists; it
 * imports by letting a subclass fill those lists, then merging them into the storage.
 */
using System;
using System.ComponentModel;
using FennoRa.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Printing;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Resources;
using System.Windows.Browser;

using FennoRa;
using FennoRa.DateTimeEditors;
namespace C1.C1Schedule
{
	#region ** ItemsMapTable

	/// <summary>
	/// Represents the mapping of the collection items on the corresponded source items.
	/// </summary>
	internal class SourceToCollectionItemsMap
	{
		/// <summary>
		/// Row i of this table stands for source item i, so the table must always have the same
		/// order and length as the source list.
		/// </summary>
		private ItemsMapTable MapTable
		{
			get
			{
				return this._mapTable;
			}
		}

		/// <summary>
		/// Fill the map table according to corresponded source items list.
		/// </summary>
		public void SetSourceItems( IList sourceList )
		{
			// Rows are cleared before the null check, so a null list leaves an empty map rather
			// than stale rows.
			this.MapTable.Rows.Clear();
			if ( sourceList == null )
			{
				return;
			}

			// New rows leave the CollectionItem cell unset, so CollectionItem reads null until
			// SetMapping assigns it.
			for ( int i = 0; i < sourceList.Count; ++i )
			{
				this.MapTable.Rows.Add( this.MapTable.NewRow() );
			}
		}

		/// <summary>
		/// Update source map by the changes in collection.
		/// </summary>
		public ItemsMapTableRow UpdateByListChange( ListChangedEventArgs e, IList sourceList, out bool duplicateAdd )
		{
			// Stays null when the event is null, when its type is not handled here (such as a
			// reset), or when an index is out of range.
			ItemsMapTableRow res = null;
			duplicateAdd = false;

			if ( e == null )
			{
				return res;
			}

			switch ( e.ListChangedType )
			{
				case ListChangedType.ItemAdded:
					// NewIndex may equal the row count, which appends; it must also fall inside
					// the source list. Example: 3 rows, source now 4 items, NewIndex 3 appends a
					// fourth row.
					if ( e.NewIndex >= 0 && e.NewIndex <= this.MapTable.Rows.Count && 
						sourceList != null && e.NewIndex < sourceList.Count )
					{
						// Fewer rows than source items means this add is not mapped yet. Otherwise
						// the row count already matches, so the existing row at NewIndex is
						// returned and flagged instead of inserting a second row.
						if ( this.MapTable.Rows.Count < sourceList.Count )
						{
							res = this.MapTable.NewRow();
							this.MapTable.Rows.Insert( e.NewIndex, res );
						}
						else
						{
							duplicateAdd = true;
							res = ( ItemsMapTableRow )this.MapTable.Rows[e.NewIndex];
						}
					}
					break;
				case ListChangedType.ItemChanged:
					if ( this.IsValidIndex( e.NewIndex ) )
					{
						res = ( ItemsMapTableRow )this.MapTable.Rows[e.NewIndex];
					}
					break;
				case ListChangedType.ItemDeleted:
					if ( this.IsValidIndex( e.NewIndex ) )
					{
						// The removed row's values are copied into a new row that is never
						// inserted, so the caller still gets the deleted item's CollectionItem
						// after the removal.
						res = this.MapTable.NewRow();
                        res.ItemArray = this.MapTable.Rows[e.NewIndex].ItemArray;
						this.MapTable.Rows.RemoveAt( e.NewIndex );
					}
					break;
				case ListChangedType.ItemMoved:
					if ( this.IsValidIndex( e.OldIndex ) && this.IsValidIndex( e.NewIndex ) )
					{
						if ( e.NewIndex != e.OldIndex )
						{
							// A move is done as copy, remove, insert. Example: rows [A,B,C], move
							// 0 to 2: remove A gives [B,C], insert at 2 gives [B,C,A']. The
							// returned row is a new object, so references to the old row no longer
							// point into the table.
							ItemsMapTableRow oldMapRow = ( ItemsMapTableRow )this.MapTable.Rows[e.OldIndex];
							object[] values = oldMapRow.ItemArray;
							this.MapTable.Rows.Remove( oldMapRow );
							res = this.MapTable.NewRow();
							res.ItemArray = values;
							this.MapTable.Rows.Insert( e.NewIndex, res );
						}
						else
						{
							res = ( ItemsMapTableRow )this.MapTable.Rows[e.NewIndex];
						}
					}
					break;
			}
			return res;
		}

		/// <summary>
		/// Update source map by the changes in collection.
		/// </summary>
		public ItemsMapTableRow UpdateByListChange( ListChangedEventArgs e, IList sourceList )
		{
			// The duplicate flag is discarded for callers that do not need it.
			bool dummy;
			return this.UpdateByListChange( e, sourceList, out dummy );
		}

		/// <summary>
		/// Update mapping between collection item and source item.
		/// </summary>
		/// <param name="collectionItem">The collection item.</param>
		/// <param name="mapRow">The map row of the source item.</param>
		public void SetMapping( BasePersistableObject collectionItem, ItemsMapTableRow mapRow )
		{
			if ( mapRow == null )
			{
				return;
			}

			// A row whose Index is negative is not part of the table, so no mapping is stored for
			// it.
			if ( mapRow.Index >= 0 )
			{
				mapRow.CollectionItem = collectionItem;
			}
		}

		/// <summary>
		/// Gets map row by index.
		/// </summary>
		public ItemsMapTableRow GetMapRowAt( int idx )
		{
			if ( this.IsValidIndex( idx ) )
			{
				return ( ItemsMapTableRow )this.MapTable.Rows[idx];
			}
			return null;
		}

		public bool IsValidIndex( int index )
		{
			// Bounds check against the current row count, shared by every index-based lookup in
			// this class.
			return ( index >= 0 ) && ( index < this.MapTable.Rows.Count );
		}

		private readonly ItemsMapTable _mapTable = new ItemsMapTable();
	}

	/// <summary>
	/// Defines the mapping between collection items and source items.
	/// </summary>
	internal class ItemsMapTable : DataTable
	{
		public const string CollectionItemColumnName = "CollectionItem";
		private readonly DataColumn _collectionItemColumn;

		internal ItemsMapTable()
			: base()
		{
			// The table has only this object-typed column, so a row's ItemArray holds just the
			// collection item.
			_collectionItemColumn = new DataColumn( CollectionItemColumnName, typeof( object ) );
			this.Columns.Add( _collectionItemColumn );
		}

		public DataColumn CollectionItemColumn
		{
			get
			{
				return this._collectionItemColumn;
			}
		}

		/// <summary>
		/// Hides the base NewRow to return the typed row; the cast holds because NewRowFromBuilder
		/// below builds ItemsMapTableRow.
		/// </summary>
		public new ItemsMapTableRow NewRow()
		{
			return ( ItemsMapTableRow )base.NewRow();
		}

		protected override DataRow NewRowFromBuilder( DataRowBuilder builder )
		{
			return new ItemsMapTableRow( builder );
		}

	}

	/// <summary>
	/// Defines the row of the MapTable item.
	/// </summary>
	/// <seealso cref="ItemsMapTable"/>
	internal class ItemsMapTableRow : DataRow
	{
		internal ItemsMapTableRow( DataRowBuilder builder )
			: base( builder )
		{
		}

		public new ItemsMapTable Table
		{
			get
			{
				return ( ItemsMapTable )base.Table;
			}
		}

		public BasePersistableObject CollectionItem
		{
			get
			{
				// Falls back to a lookup by column name when the row has no table.
				object res = ( this.Table != null ) ? this[this.Table.CollectionItemColumn] : this[ItemsMapTable.CollectionItemColumnName];
				// An unset cell holds DBNull, which is reported as null.
				if ( res != DBNull.Value )
				{
					return ( BasePersistableObject )res;
				}
				return null;
			}
			set
			{
				if ( this.Table != null )
				{
					this[this.Table.CollectionItemColumn] = value;
				}
				else
				{
					this[ItemsMapTable.CollectionItemColumnName] = value;
				}
			}
		}

		public int Index
		{
			get
			{
				if ( this.Table == null )
				{
					return -1;
				}
				// Searches the rows on each call, so the cost grows with the row count; a row
				// without a table gives -1.
				return this.Table.Rows.IndexOf( this );
			}
		}
	}

	#endregion

	#region ** SyncBatchInfo

	/// <summary>
	/// Defines methods for processing of the batch synchoronization.
	/// </summary>
	internal class SyncBatchInfo
	{
		#region ** SyncBatchInfo.SyncActionItem

		/// <summary>
		/// One pending action, pairing a collection item with its source map row;
		/// InitiatorIsCollection records which side raised it.
		/// </summary>
		public class SyncActionItem
		{
			private BasePersistableObject _collectionItem;

			private ActionEnum _action;

			private ItemsMapTableRow _sourceItemMap;

			private ProcessingStateEnum _processingState;

			private bool _initiatorIsCollection;

			public ActionEnum Action
			{
				get
				{
					return this._action;
				}
				set
				{
					this._action = value;
				}
			}

			public BasePersistableObject CollectionItem
			{
				get
				{
					return this._collectionItem;
				}
				set
				{
					this._collectionItem = value;
				}
			}

			public ItemsMapTableRow SourceItemMap
			{
				get
				{
					return this._sourceItemMap;
				}
				set
				{
					this._sourceItemMap = value;
				}
			}

			public ProcessingStateEnum ProcessingState
			{
				get
				{
					return this._processingState;
				}
				set
				{
					this._processingState = value;
				}
			}

			public bool InitiatorIsCollection
			{
				get
				{
					return this._initiatorIsCollection;
				}
				set
				{
					this._initiatorIsCollection = value;
				}
			}
		}

		#endregion

		#region ** SyncBatchInfo.ActionEnum

		public enum ActionEnum
		{
			None,
			Add,
			Change,
			Delete,
			Reset
		}

		#endregion

		#region ** SyncBatchInfo.ProcessingStateEnum

		public enum ProcessingStateEnum
		{
			/// <summary>
			/// Processing not started yet.
			/// </summary>
			Pending,
			/// <summary>
			/// Start processing has completed.
			/// </summary>
			Processing,
			/// <summary>
			/// Finish processing has completed.
			/// </summary>
			Finished
		}

		#endregion

		#region ** fields

		/// <summary>
		/// Pending actions, kept in the order they were added.
		/// </summary>
		private readonly List<SyncActionItem> _actionItems = new List<SyncActionItem>();

		/// <summary>
		/// Nesting depth of deferred sections; IsDeferred is true while it is above zero.
		/// </summary>
		private int _deferredStateCounter;

		/// <summary>
		/// Starts as Finished, so no reset is pending until NotifyReset is called.
		/// </summary>
		private ProcessingStateEnum _resetState = ProcessingStateEnum.Finished;

		#endregion
		#region ** service

		/// <summary>
		/// Add action item for source collection item.
		/// </summary>
		/// <param name="action"></param>
		/// <param name="sourceItemMap"></param>
		/// <param name="collectionItem"></param>
		public SyncActionItem AddSourceAction( ActionEnum action, ItemsMapTableRow sourceItemMap, BasePersistableObject collectionItem )
		{
			// Reset is never queued; NotifyReset handles it, and null is returned here.
			if ( action == ActionEnum.Reset )
			{
				// The reset operation has to be performed alone.
				return null;
			}

			SyncActionItem actionItem = new SyncActionItem();
			// False marks an action raised by the source list.
			actionItem.InitiatorIsCollection = false;
			actionItem.Action = action;
			actionItem.CollectionItem = collectionItem;
			actionItem.SourceItemMap = sourceItemMap;
			this.ActionItems.Add( actionItem );

			return actionItem;
		}

		/// <summary>
		/// Add action item for collection item.
		/// </summary>
		public SyncActionItem AddCollectionAction( ActionEnum action, BasePersistableObject collectionItem, ItemsMapTableRow sourceItemMap )
		{
			if ( action == ActionEnum.Reset )
			{
				// The reset operation has to be performed alone.
				return null;
			}

			SyncActionItem actionItem = new SyncActionItem();
			// True marks an action raised by the collection.
			actionItem.InitiatorIsCollection = true;
			actionItem.Action = action;
			actionItem.CollectionItem = collectionItem;
			actionItem.SourceItemMap = sourceItemMap;
			this.ActionItems.Add( actionItem );

			return actionItem;
		}

		/// <summary>
		/// Notify correspondence between collection item and source item (CollectionChanged with add for collection after source CollectionChanged with add.
		/// </summary>
		public void NotifyCorrespondence( BasePersistableObject collectionItem, ItemsMapTableRow sourceItemMap )
		{
			if ( collectionItem == null || sourceItemMap == null )
			{
				return;
			}

			// Finds the first action referring to each side; the loop stops once both are found.
			int collectionIndex = -1;
			int sourceIndex = -1;
			for ( int i = 0; i < this.ActionItems.Count && ( collectionIndex < 0 || sourceIndex < 0 ); i++ )
			{
				SyncActionItem item = this.ActionItems[i];
				if ( collectionIndex < 0 && item.CollectionItem == collectionItem )
				{
					collectionIndex = i;
				}
				if ( sourceIndex < 0 && item.SourceItemMap == sourceItemMap )
				{
					sourceIndex = i;
				}
			}
			// Merges two records of the same add. Example: a collection add at 0 and a source add
			// at 2 give action 0 the source row and remove action 2. If only the source action
			// exists, it gets the collection item. Equal indices, both -1 or the same action,
			// leave the list unchanged.
			if ( collectionIndex != sourceIndex )
			{
				if ( collectionIndex >= 0 )
				{
					this.ActionItems[collectionIndex].SourceItemMap = sourceItemMap;
					if ( sourceIndex >= 0 )
					{
						this.ActionItems.RemoveAt( sourceIndex );
					}
				}
				else if ( sourceIndex >= 0 )
				{
					this.ActionItems[sourceIndex].CollectionItem = collectionItem;
				}
			}
		}

		/// <summary>
		/// Gets action item for specified collection item.
		/// </summary>
		public SyncActionItem GetActionItemForCollectionItem( BasePersistableObject collectionItem )
		{
			if ( collectionItem == null )
			{
				return null;
			}

			// Linear scan that returns the first match only.
			for ( int i = 0; i < this.ActionItems.Count; i++ )
			{
				if ( this.ActionItems[i].CollectionItem == collectionItem )
				{
					return this.ActionItems[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Gets action item for specified source item.
		/// </summary>
		public SyncActionItem GetActionItemForSourceItemMap( ItemsMapTableRow sourceItemMap )
		{
			if ( sourceItemMap == null )
			{
				return null;
			}

			for ( int i = 0; i < this.ActionItems.Count; i++ )
			{
				if ( this.ActionItems[i].SourceItemMap == sourceItemMap )
				{
					return this.ActionItems[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Calls may nest; each one needs a matching FinishDeferredState.
		/// </summary>
		public void StartDeferredState()
		{
			this._deferredStateCounter++;
		}

		/// <summary>
		/// The counter never goes below zero. Returns true when the outermost section ends, and
		/// also for an unmatched call made while not deferred.
		/// </summary>
		public bool FinishDeferredState()
		{
			if ( this._deferredStateCounter > 0 )
			{
				this._deferredStateCounter--;
			}
			return this._deferredStateCounter == 0;
		}

		public bool IsDeferred
		{
			get
			{
				return this._deferredStateCounter > 0;
			}
		}

		#endregion

		#region ** ActionItems with check for duplicates

		private List<SyncActionItem> ActionItems
		{
			get
			{
				return this._actionItems;
			}
		}

		public void Clear()
		{
			this.ActionItems.Clear();
		}

		public int Count
		{
			get
			{
				return this.ActionItems.Count;
			}
		}

		/// <summary>
		/// No bounds check here; an index out of range throws from the List indexer.
		/// </summary>
		public SyncActionItem GetItemAt( int index )
		{
			return this.ActionItems[index];
		}

		public bool RemoveActionItem( SyncActionItem item )
		{
			return this.ActionItems.Remove( item );
		}

		#endregion

		#region ** ResetProcessing

		/// <summary>
		/// Gets state for reset performing.
		/// </summary>
		public ProcessingStateEnum ResetState
		{
			get
			{
				return this._resetState;
			}
		}

		/// <summary>
		/// A reset replaces all queued actions, so they are dropped. The state then moves Pending,
		/// Processing, Finished through the two methods below.
		/// </summary>
		public void NotifyReset()
		{
			this._resetState = ProcessingStateEnum.Pending;
			this.ActionItems.Clear();
		}

		public void ResetProcessingStarted()
		{
			this._resetState = ProcessingStateEnum.Processing;
		}

		public void ResetProcessingFinished()
		{
			this._resetState = ProcessingStateEnum.Finished;
		}

		#endregion
	}

	#endregion

	#region ** C1ScheduleExchanger

	/// <summary>
	/// Subclasses implement the format in ExportInternal and ImportInternal, reading or filling the
	/// protected lists and _appointments.
	/// </summary>
	internal abstract class C1ScheduleExchanger
	{
		protected C1ScheduleStorage _storage;
		protected List<Category> _categories;
        protected List<Label> _labels;
        protected List<Resource> _resources;
        protected List<Status> _statuses;
        protected List<Contact> _contacts;
        protected List<Contact> _owners;
		protected IList<Appointment> _appointments;

		public C1ScheduleExchanger( C1ScheduleStorage storage )
		{
			_storage = storage;
			_categories = new List<Category>();
            _labels = new List<Label>();
            _resources = new List<Resource>();
            _statuses = new List<Status>();
            _contacts = new List<Contact>();
            _owners = new List<Contact>();
		}

		public void Export( string path )
		{
			// FileMode.Create overwrites an existing file; the using block disposes the stream
			// even if the export throws.
			using ( FileStream stream = new FileStream( path, FileMode.Create ) )
			{
				Export( stream );
			}
		}

		public void Export( Stream stream )
		{
			// A full export takes every appointment in storage, and Preprocess(true) copies every
			// related storage.
			_appointments = _storage.AppointmentStorage.Appointments;
			Preprocess( true );
			ExportInternal( stream );
			Cleanup();
		}

		public void Export( Stream stream, IList<Appointment> appointments )
		{
			_appointments = appointments;
			// A partial export limits the related lists to objects the given appointments refer
			// to.
			Preprocess( false );
			ExportInternal( stream );
			Cleanup();
		}

		protected abstract void ExportInternal( Stream stream );

		public void Import( Stream stream )
		{
			// Clears what is left of an earlier run, then gives ImportInternal a fresh appointment
			// list to fill alongside the related lists.
			Cleanup();
			_appointments = new List<Appointment>();
			ImportInternal( stream );
			UpdateStorages();
		}

		protected abstract void ImportInternal( Stream stream );

        /// <summary>
        /// The lists are cleared first so that repeated exports do not build up entries.
        /// </summary>
        protected virtual void Preprocess(bool full)
        {
            _categories.Clear();
            _labels.Clear();
            _resources.Clear();
            _statuses.Clear();
            _contacts.Clear();
            _owners.Clear();

            if (full)
            {
				// A storage that is null is skipped, and its list stays empty.
				if (_storage.CategoryStorage != null)
                _categories.AddRange(_storage.CategoryStorage.Categories);
				if (_storage.LabelStorage != null)
                _labels.AddRange(_storage.LabelStorage.Labels);
				if (_storage.ResourceStorage != null)
                _resources.AddRange(_storage.ResourceStorage.Resources);
				if (_storage.StatusStorage != null)
                _statuses.AddRange(_storage.StatusStorage.Statuses);
				if (_storage.ContactStorage != null)
                _contacts.AddRange(_storage.ContactStorage.Contacts);
				if (_storage.OwnerStorage != null)
                _owners.AddRange(_storage.OwnerStorage.Contacts);
            }
            else
            {
                // Contains removes duplicates with a linear check per object; the order is that of
                // first appearance.
                foreach (Appointment appt in _appointments)
                {
                    foreach (Category cat in appt.Categories)
                    {
                        if (!_categories.Contains(cat))
                        {
                            _categories.Add(cat);
                        }
                    }
                    if ((appt.Label != null) && !_labels.Contains(appt.Label))
                    {
                        _labels.Add(appt.Label);
                    }
                    foreach (Resource res in appt.Resources)
                    {
                        if (!_resources.Contains(res))
                        {
                            _resources.Add(res);
                        }
                    }
                    if ((appt.BusyStatus != null) && !_statuses.Contains(appt.BusyStatus))
                    {
                        _statuses.Add(appt.BusyStatus);
                    }
                    foreach (Contact link in appt.Links)
                    {
                        if (!_contacts.Contains(link))
                        {
                            _contacts.Add(link);
                        }
                    }
                    if ((appt.Owner != null) && !_owners.Contains(appt.Owner))
                    {
                        _owners.Add(appt.Owner);
                    }
                }
            }
        }

		private void Cleanup()
		{
			_categories.Clear();
			_labels.Clear();
			_resources.Clear();
			_statuses.Clear();
			_contacts.Clear();
			_owners.Clear();
			_appointments = null;
		}

		#region UpdateStorages and children

		private void UpdateStorages()
		{
			// Related objects are merged into their storages before any appointment is matched or
			// added.
			MergeStorage( _storage.LabelStorage, _labels );
			MergeStorage( _storage.ResourceStorage, _resources );
			MergeStorage( _storage.StatusStorage, _statuses );
			MergeStorage( _storage.ContactStorage, _contacts );
			MergeStorage( _storage.OwnerStorage, _owners );
			MergeStorage( _storage.CategoryStorage, _categories );

			foreach ( Appointment newAppt in _appointments )
			{
				Appointment oldAppt = null;
				// Matches by a non-empty Id found in storage first, then by Index, but only when
				// the index mapping is active and that index exists.
				if ( !newAppt.Id.Equals( Guid.Empty ) && _storage.AppointmentStorage.Appointments.Contains(newAppt.Id))
				{
					oldAppt = _storage.AppointmentStorage.Appointments[newAppt.Id];
				}
				else if ( _storage.AppointmentStorage.Mappings.IndexMapping.IsMapped && newAppt.Index != -1 && _storage.AppointmentStorage.Appointments.Contains( newAppt.Index ) )
				{
					oldAppt = _storage.AppointmentStorage.Appointments.FindByIndex( newAppt.Index );
				}
				if ( oldAppt != null )
				{
					// The imported appointment takes the existing one's ParentCollection, and the
					// existing appointment is updated in place; the imported object itself is not
					// added.
					newAppt.ParentCollection = oldAppt.ParentCollection;
					oldAppt.CopyFrom( newAppt, false );
				}
				else
				{
					// An appointment without an Id gets a new Guid only when the storage maps Id.
					if ( newAppt.Id.Equals( Guid.Empty ) && _storage.AppointmentStorage.Mappings.IdMapping.IsMapped )
					{
						newAppt.Id = Guid.NewGuid();
					}
					_storage.AppointmentStorage.Appointments.Add( newAppt );
				}
			}

			// Raises the loaded notification, then Cleanup releases the imported lists and
			// appointments.
			_storage.OnAppointmentsLoaded();
			Cleanup();
		}

		/// <summary>
		/// Matches each imported object to an existing one by Id, then by Index, then by text
		/// ignoring case, so an imported "work" matches an existing "Work".
		/// </summary>
		private static void MergeStorage<T, TMappingCollection>( BaseStorage<T, TMappingCollection> storage, List<T> list )
			where T : BaseObject, new()
			where TMappingCollection : MappingCollectionBase<T>, new()
		{
			foreach ( T newItem in list )
			{
				T oldItem = null;
				if ( !newItem.Id.Equals( Guid.Empty ) && storage.Objects.Contains( newItem.Id ) )
				{
					oldItem = storage.Objects[newItem.Id];
				}
				else
				{
					TMappingCollection mappings = storage.Mappings;
					if ( mappings.IndexMapping.IsMapped && newItem.Index != -1 && storage.Objects.Contains( newItem.Index ) )
					{
						oldItem = storage.Objects.FindByIndex( newItem.Index );
					}
					else
					{
						foreach ( T obj in storage.Objects )
						{
							if ( obj.Text.ToUpper().Equals( newItem.Text.ToUpper() ) )
							{
								oldItem = obj;
								break;
							}
						}
					}
				}
				if ( oldItem != null )
				{
					// Copies only Color, Brush, MenuCaption and Text inside BeginEdit/EndEdit; the
					// existing object's Id and other values stay as they were.
					oldItem.BeginEdit();
					oldItem.Color = newItem.Color;
					oldItem.Brush = newItem.Brush;
					oldItem.MenuCaption = newItem.MenuCaption;
					oldItem.Text = newItem.Text;
					oldItem.EndEdit();
				}
				else
				{
					// Uses the same rule as for appointments: an empty Id is replaced only when
					// the Id mapping is active.
					if ( newItem.Id.Equals( Guid.Empty ) )
					{
						TMappingCollection mappings = storage.Mappings;
						if ( mappings.IdMapping.IsMapped )
						{
							newItem.Id = Guid.NewGuid();
						}
					}
					storage.Objects.Add( newItem );
				}
			}
		}

		#endregion
	}

	#endregion
}
