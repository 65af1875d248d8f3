using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using SmartAssembly.Attributes;

namespace C1.LiveLinq.DataStructures
{
	/// <summary>
	/// Collection that stores items in <see cref="WeakReference"/>'s internally so that they don't prevent garbage collection of the item.
	/// Adding new items or enumering collection will remove items which were garbage collected.
	/// </summary>
	[DebuggerTypeProxy(typeof(SequenceDebugView))]
	[DoNotObfuscate]
	sealed class WeakCollection<T> : IList<T>, ICollection<T>, ICollection
		where T : class
	{
		[DoNotPrune]
		[DoNotObfuscate]
		public Func<T, bool> AlternativeCollectionPredicate { get; set; }
		/// <summary>
		/// Dead references stay in this list until Collect, Remove or enumeration drops them, so
		/// Count can include collected items.
		/// </summary>
		private readonly IList<WeakReference> _items;
		private readonly bool _trackRessuraction;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="WeakCollection{T}"/> class.
		/// Initial capacity is 4 and <see cref="WeakReference.TrackResurrection"/> is false.
		/// </summary>
		public WeakCollection() : this(false, 4)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WeakCollection{T}"/> class.
		/// </summary>
		/// <param name="trackRessuraction">A System.Boolean indicating when to stop tracking the object. If this flag is true, tracking continues until the object is actually reclaimed by the garbage collector. If this flag is false, tracking while the object is in the finalization queue.</param>
		/// <param name="capacity">Initial capacity of collection.</param>
		public WeakCollection(bool trackRessuraction, int capacity) : this(trackRessuraction, new List<WeakReference>(capacity))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WeakCollection{T}"/> class.
		/// </summary>
		/// <param name="trackRessuraction">A System.Boolean indicating when to stop tracking the object. If this flag is true, tracking continues until the object is actually reclaimed by the garbage collector. If this flag is false, tracking while the object is in the finalization queue.</param>
		/// <param name="list">Initial list to store <see cref="WeakReference"/>'s.</param>
		public WeakCollection(bool trackRessuraction, IList<WeakReference> list)
		{
			this._trackRessuraction = trackRessuraction;
			this._items = list;
		}

		/// <summary>
		/// Removes items which were garbage collected.
		/// </summary>
		[DoNotObfuscate]
		[DoNotPrune]
		public void Collect()
		{
			var ShouldCollect = this.AlternativeCollectionPredicate;
			for (int i = _items.Count - 1; i >= 0; i--)
			{
				var item = _items[i];
				// An item is also dropped when the optional predicate says so, even while it is
				// still alive.
				if (item.Target == null || (ShouldCollect != null && ShouldCollect((T)item.Target)))
				{
					_items.RemoveAt(i);
				}
			}
		}

		#region IList<T> Members

		public int IndexOf(T item)
		{
			Argument.NotNull(item, "item");

			for (int i = 0; i < Count; i++)
			{
				var target = _items[i].Target as T;
				// Compares by reference only, so the item's own Equals is ignored.
				if ((object)item == (object)target)
				{
					return i;
				}
			}
			return -1;
		}

		public void Insert(int index, T item)
		{
			Argument.NotNull(item, "item");

			if (index > _items.Count)
			{
				// An index past the end is clamped to Count-1 rather than Count. Only Add, which
				// passes exactly Count, appends.
				index = (_items.Count == 0) ? 0 : _items.Count - 1;
			}
			_items.Insert(index, new WeakReference(item, _trackRessuraction));
			// Collect runs after the insert, so removing dead entries can move the new item to a
			// lower index than the one requested.
			Collect();
		}

		public void RemoveAt(int index)
		{
			this._items.RemoveAt(index);
			Collect();
		}

		public T this[int index]
		{
			get
			{
				return _items[index].Target as T;
			}
			set
			{
				Argument.NotNull(value, "value");
				// Retargets the existing weak reference in place instead of allocating a new one.
				_items[index].Target = value;
			}
		}

		#endregion

		#region ICollection<T> Members

		public void Add(T item)
		{
			Insert(_items.Count, item);
		}

		public void Clear()
		{
			_items.Clear();
		}

		public bool Contains(T item)
		{
			foreach (WeakReference @ref in _items)
			{
				if ((object)(@ref.Target as T) == (object)item)
				{
					return true;
				}
			}
			return false;
		}
		
		public void CopyTo(T[] array, int arrayIndex)
		{
			CollectionExtensions.CheckCopyToArgs(array, arrayIndex, _items.Count);

			if (_items.Count == 0)
			{
				return;
			}

			for (int i = 0; i < Count; i++)
			{
				array[arrayIndex++] = _items[i].Target as T;
			}
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		private object syncRoot;
		object ICollection.SyncRoot
		{
			get
			{
				if (syncRoot == null)
				{
					// Publishes a single lock object even if two threads race on first access.
					Interlocked.CompareExchange(ref syncRoot, new object(), null);
				}
				return syncRoot;
			}
		}

		public void CopyTo(Array array, int arrayIndex)
		{
			var typedArray = array as T[];
			if (typedArray != null)
			{
				CopyTo(typedArray, arrayIndex);
				return;
			}
			Argument.NotNull(array, "array");
			Argument.NotLess(arrayIndex, 0, "arrayIndex");

			if (array.Length - arrayIndex < _items.Count)
			{
				throw new OverflowException(EMCommon.Argument_ArrayIsTooSmall);
			}

			if (_items.Count == 0)
			{
				return;
			}

			if (array.Length > 0)
			{
				Argument.NotGreater(arrayIndex, array.Length - 1, "arrayIndex");
			}

			for (int i = 0; i < Count; i++)
			{
				array.SetValue(_items[i].Target as T, arrayIndex++);
			}
		}

		/// <summary>
		/// Gets count of items added in collection. Note that removed objects may have added because of internal caching in <see cref="WeakReference"/>'s.
		/// </summary>
		/// <value>
		/// The count.
		/// </value>
		public int Count
		{
			get
			{
				return _items.Count;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Removes first matching item from the collection.
		/// </summary>
		/// <param name="item">The item to remove.</param>
		/// <returns><c>true</c> if the specified item was found and removed; otherwise, <c>false</c>.</returns>
		public bool Remove(T item)
		{
			for (int i = 0; i < _items.Count; )
			{
				if (!_items[i].IsAlive)
				{
					_items.RemoveAt(i);
				}
				else if ((object)(_items[i].Target as T) == (object)item)
				{
					_items.RemoveAt(i);
					return true;
				}
				else
				{
					i++;
				}
			}
			return false;
		}

		#endregion

		#region IEnumerable<T> and IEnumerable Members

		public IEnumerator<T> GetEnumerator()
		{
			// Dead entries are removed while enumerating. The index advances only past live items,
			// so removals do not skip anything.
			for (int i = 0; i < _items.Count; )
			{
				if (!_items[i].IsAlive)
				{
					_items.RemoveAt(i);
				}
				else
				{
					yield return _items[i].Target as T;
					i++;
				}
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
	}
}
