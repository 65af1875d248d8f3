using System;
using System.Collections.ObjectModel;
using C1.Util.Localization;

namespace C1.C1Schedule
{
	/// <summary>
	/// Base class for MappingXXX classes.
	/// </summary>
	public class MappingCollectionBase<T> : KeyedCollection<string, MappingInfo>
		where T : BasePersistableObject, new()
	{
		private MappingInfo _idMapping;
		private MappingInfo _indexMapping;

		/// <summary>
		/// Initializes a new instance of the MappingCollectionBase class.
		/// </summary>
		public MappingCollectionBase()
			: base()
		{
			// Every collection starts with the Id and Index mappings. Because items are keyed by
			// property name, adding either name again throws.
			_idMapping = Add(typeof(BasePersistableObject), "Id", false, Guid.Empty);
			_indexMapping = Add(typeof(BasePersistableObject), "Index", false, -1);
		}

		/// <summary>
		/// Allows the Id property of <see cref="BasePersistableObject"/> to be bound to appropriate field in the data source.
		/// </summary>
		[C1Description("Mapping.Id", "Allows the Id property of BasePersistableObject to be bound to appropriate field in the data source.")]
		[C1Category("Mapping")]
		public MappingInfo IdMapping
		{
			get
			{
				return _idMapping;
			}
			set
			{
				_idMapping = value;
			}
		}

		/// <summary>
		/// Allows the Index property of <see cref="BasePersistableObject"/> to be bound to appropriate field in the data source.
		/// </summary>
		[C1Description("Mapping.Index", "Allows the Index property of BasePersistableObject to be bound to appropriate field in the data source.")]
		[C1Category("Mapping")]
		public MappingInfo IndexMapping
		{
			get
			{
				return _indexMapping;
			}
			set
			{
				_indexMapping = value;
			}
		}

		#region [] internal methods

		internal MappingInfo Add(Type type, string propName, bool required, object defaulValue)
		{
			MappingInfo info = new MappingInfo(type, propName, required, defaulValue);
			Add(info);
			return info;
		}

		internal MappingInfo Add(Type type, Type dataType, string propName, bool required, object defaulValue)
		{
			MappingInfo info = new MappingInfo(type, dataType, propName, required, defaulValue);
			Add(info);
			return info;
		}

		internal void Reset()
		{
			foreach (var item in Items)
			{
				item.Reset();
			}
		}

		#endregion

		#region ** KeyedCollection impl

		/// <summary>
		/// Returns a key for indicated <see cref="MappingInfo"/>.
		/// </summary>
		protected override string GetKeyForItem(MappingInfo item)
		{
			// The key is PropertyName, so two mappings for the same property cannot coexist.
			return item.PropertyName;
		}

		internal virtual bool ReadObject(T internalObject, object boundObject, bool raiseChanged)
		{
			return ReadObject(internalObject, boundObject, raiseChanged, false);
		}

		/// <summary>
		/// Read the data from data source to <paramref name="internalObject"/>.
		/// </summary>
		/// <returns>Returns true if any data in internalObject has changed, false otherwise.</returns>
		/// <param name="dirty">Suggest value of <see cref="BasePersistableObject.IsDirty"/> property for the object.</param>
		/// <param name="raiseChanged">if set to <c>true</c> and resulting <see cref="BasePersistableObject.IsDirty"/> property is also <c>true</c>  then raise the <see cref="BasePersistableObject.Changed"/> event; otherwise suppress it.</param>
		internal virtual bool ReadObject(T internalObject, object boundObject, bool raiseChanged, bool dirty)
		{
			// The Id mapping takes precedence. Index is read only when Id is not mapped.
			if (_idMapping.IsMapped)
			{
				object oId = _idMapping.GetPropertyValue(boundObject);
				// A value that is not a Guid is cast to string and parsed. Any other type, or a
				// badly formed string, throws.
				if ((oId != null) && (!(oId is Guid)))
					oId = new Guid((string)oId);

				// Null in the source keeps the current id and does not mark the object dirty.
				if (oId == null)
					oId = internalObject.Id;
				else
				{
					if (!oId.Equals(internalObject.Id))
					{
						internalObject.SetId((Guid)oId);
						dirty = true;
					}
				}
			}
			else if (_indexMapping.IsMapped)
			{
				object oIdx = _indexMapping.GetPropertyValue(boundObject);
				if (oIdx == null)
					oIdx = internalObject.Index;
				else
				{
					// Equals on boxed values also compares types, so a long 5 against an int 5
					// counts as a change and sets dirty.
					if (!oIdx.Equals(internalObject.Index))
					{
						internalObject.SetIndex(Convert.ToInt32(oIdx));
						dirty = true;
					}
				}
			}

			// A dirty flag passed in is kept even if nothing was read. Changed fires only when
			// raiseChanged is also true.
			if (dirty && raiseChanged)
				internalObject.OnChanged();

			return dirty;
		}

		/// <summary>
		/// Write the data from <paramref name="internalObject"/> to data source. Object data is not changed.
		/// </summary>
		internal virtual void WriteObject(T internalObject, object boundObject)
		{
			// The id is written on every call, whether or not it is mapped.
			_idMapping.SetPropertyValue(boundObject, internalObject.Id);
			if (_indexMapping.IsMapped)
			{
				// An object without an index (-1) adopts the one already stored in the source.
				// That stored value is converted to int before the comparison.
				if (internalObject.Index == -1)
				{
					object oIdx = _indexMapping.GetPropertyValue(boundObject);
					if (oIdx != null && Convert.ToInt32(oIdx) != -1)
						internalObject.SetIndex(Convert.ToInt32(oIdx));
				}
			}
			_indexMapping.SetPropertyValue(boundObject, internalObject.Index);
		}

		internal virtual T NewItem()
		{
			return new T();
		}

		#endregion

		#region public members

		/// <summary>
		/// Gets the number of elements actually contained in the collection. 
		/// </summary>
		public new Int32 Count
		{
			get
			{
				return base.Count;
			}
		}

		/// <summary>
		/// Gets the equality comparer that is used to determine whether two keys are equal. 
		/// </summary>
		public new System.Collections.Generic.IEqualityComparer<string> Comparer
		{
			get
			{
				return base.Comparer;
			}
		}

		/// <summary>
		/// Inserts an element into the <see cref="System.Collections.ObjectModel.KeyedCollection&lt;TKey,TItem&gt;"/> at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="item">The object to insert.</param>
		protected override void InsertItem(int index, MappingInfo item)
		{
			base.InsertItem(index, item);
		}

		#endregion

		#region " IDisposable Support "

		/// <summary>
		/// Occurs when IDisposable.Dispose is called.
		/// </summary>
		public event EventHandler Disposed;

		/// <summary>
		/// Disposes the <see cref="MappingCollectionBase&lt;T&gt;"/> object. Raises the <see cref="Disposed"/> event.
		/// </summary>
		public virtual void Dispose()
		{
			// Dispose releases nothing itself; it only raises Disposed.
			if (null != Disposed)
				Disposed(this, System.EventArgs.Empty);
		}

		#endregion

		internal C1ScheduleStorage ScheduleStorage
		{
			get
			{
				return _scheduleStorage;
			}
			set
			{
				_scheduleStorage = value;
				// Only mappings present now receive the storage. Mappings added later need the
				// property to be set again.
				foreach (var item in Items)
				{
					item.ScheduleStorage = _scheduleStorage;
				}
			}
		}
		private C1ScheduleStorage _scheduleStorage;
	}
}
