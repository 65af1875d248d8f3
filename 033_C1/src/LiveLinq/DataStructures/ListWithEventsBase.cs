/*
 * A growable array-backed list that reports each change to a single handler, building every
 * payload through the abstract CreateEventData so derived types choose the event type. Each
 * mutator has an overload taking raiseEvents, and the shorter overloads pass DefaultRaiseEvents.
 * Range operations build event data separately from the array changes and raise the events only
 * after the list has been updated. While SetItem raises its Remove event, _replacingItem hides the
 * replaced slot from Count, the indexer, CopyTo, IndexOf and the Enumerator. _lastUsedItem caches
 * the last index touched so lookups can try it first, and _version lets the Enumerator detect
 * changes.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace C1.LiveLinq.DataStructures
{
	[DebuggerTypeProxy(typeof(SequenceDebugView))]
	internal abstract class ListWithEventsBase<T, TEventData> :IList<T>, IWithEvents
	{
		#region Base-copy (mostly), could be factored out

		private const bool Tracing = false;
		/// <summary>
		/// Only the first _size slots hold items; the removal paths reset vacated slots to
		/// default(T).
		/// </summary>
		internal T[] _items;
		internal int _size;
		internal int _version;

		/// <summary>
		/// When true, LastIndexOf skips its _lastUsedItem shortcut, because a cached hit need not
		/// be the last occurrence when equal items repeat.
		/// </summary>
		public bool MayContainDuplicates;

		/// <summary>
		/// Override this to create event-data for your needs
		/// </summary>
		/// <param name="item"></param>
		/// <param name="changeType"></param>
		/// <param name="ordinal"></param>
		/// <returns></returns>
		internal abstract TEventData CreateEventData(T item, SourceChangeType changeType, int ordinal);

		/// <summary>
		/// Maps the interface property onto the public DefaultRaiseEvents field.
		/// </summary>
		bool IWithEvents.DefaultRaiseEvents
		{
			get
			{
				return DefaultRaiseEvents;
			}
			set
			{
				DefaultRaiseEvents = value;
			}
		}


		/// <summary>
		/// Set by the constructor or InitHandler; OnChanged invokes it without a null check, so
		/// raising an event before it is set throws NullReferenceException.
		/// </summary>
		private Action<TEventData> _onChanged;

		protected void OnChanged(TEventData e)
		{
			_onChanged(e);
		}

		/// <summary>
		/// Allow setting the handler-function after the constructor
		/// </summary>
		/// <param name="onChanged"></param>
		public void InitHandler(Action<TEventData> onChanged)
		{
			_onChanged = onChanged;
		}

		/// <summary>
		/// Builds the payload through the derived CreateEventData and passes it to the single
		/// handler.
		/// </summary>
		protected void OnChanged(T item, SourceChangeType changeType, int ordinal)
		{
			OnChanged(CreateEventData(item, changeType, ordinal));
		}
		
		/// <summary>
		/// Create a list
		/// </summary>
		/// <param name="onChanged">handler to be called with events</param>
		public ListWithEventsBase(Action<TEventData> onChanged)
			:this(onChanged, 4)
		{}

		/// <summary>
		/// Create a list
		/// </summary>
		/// <param name="onChanged">handler to be called with events</param>
		/// <param name="capacity">Initial capacity</param>
		public ListWithEventsBase(Action<TEventData> onChanged, int capacity)
			:this(capacity)
		{
			InitHandler(onChanged);
		}

		/// <summary>
		/// Stays -1 except during the Remove event raised by SetItem, when it holds the replaced
		/// index; that slot already holds the new value, so readers skip it.
		/// </summary>
		private int _replacingItem = -1;
		/// <summary>
		/// Index of the most recently read or written slot, or -1; removals of that slot reset it
		/// so a stale index is not offered to IndexOf.
		/// </summary>
		internal int _lastUsedItem = -1;
		
		// strangely enough set to true by default, i.e. a list always fires events by default
		// could be changed if you don't work with events a lot
		public bool DefaultRaiseEvents = true;

		/// <summary>
		/// A capacity of 0 gives an empty array; the first EnsureCapacity then grows it to 4.
		/// </summary>
		private ListWithEventsBase(int capacity)
		{
			_items = new T[capacity];
		}

		#endregion

		#region Add
		
		public void Add(T item)
		{
			Add(item, DefaultRaiseEvents);
		}

		public void Add(T item, bool raiseEvents)
		{
			// Grows only when full; EnsureCapacity at least doubles, so appends stay amortised
			// constant time.
			if (_size == _items.Length) EnsureCapacity(_size + 1);

			Trace.WriteLineIf(Tracing, "{0}", item);
			_lastUsedItem = _size;
			_items[_size++] = item;
			_version++;

			if (raiseEvents)
			{
				OnChanged(item, SourceChangeType.Add, _size - 1);
			}
		}

		public void Insert(int index, T item)
		{
			Insert(index, item, DefaultRaiseEvents);
		}

		public void Insert(int index, T item, bool raiseEvent)
		{
			if (_size == _items.Length) EnsureCapacity(_size + 1);
			// Shifts the tail right by one; with index == _size nothing moves and this appends,
			// while an index above _size gives Array.Copy a negative length and it throws.
			Array.Copy(_items, index, _items, index + 1, _size - index);
			_items[index] = item;
			_size++;
			_version++;
			_lastUsedItem = index;

			if (raiseEvent)
			{
				OnChanged(item, SourceChangeType.Add, index);
			}
		}

		#endregion
		
		#region AddRange / InsertRange

		public void AddRange(IEnumerable<T> items)
		{
			AddRange(items, DefaultRaiseEvents);
		}

		public void AddRange(IEnumerable<T> items, bool raiseEvents)
		{
			InsertRange(_size, items, raiseEvents);
		}

		public void InsertRange(int index, IEnumerable<T> items)
		{
			InsertRange(index, items, DefaultRaiseEvents);
		}

		public void InsertRange(int index, IEnumerable<T> items, bool raiseEvents)
		{
			// Collections take the bulk path; a plain sequence is inserted item by item, each
			// raising its own Add at its final ordinal, so ordinals arrive in ascending order.
			if (items is ICollection<T>)
			{
				InsertRange(index, (ICollection<T>)items, raiseEvents);
				return;
			}
			// important when only an IEnumerable is supplied to collect the items and events first (correct order of ordinals!)
			using (var en = items.GetEnumerator())
				while (en.MoveNext()) Insert(index++, en.Current, raiseEvents);

			_lastUsedItem = index;
		}

		// would es much slower (and not much harder) to implement with Insert in a loop...
		// copied and modified from the List-class
		public void InsertRange(int index, ICollection<T> collection, bool raiseEvents)
		{
			int col
				= collection.Count;
			// An empty collection changes nothing: no version bump and no events.
			if (col <= 0) return;

			TEventData[] eventData = null;
			// Payloads are built before any item moves, with ordinals index+k in collection order;
			// when the collection is this list, enumerating it after the shift would yield the
			// wrong items.
			if (raiseEvents)
			{
				// can't use count here...
				eventData = new TEventData[col];
				int k = 0;
				foreach (var item in collection)
				{
					eventData[k] = CreateEventData(item, SourceChangeType.Add, index + k);
					k++;
				}
			}

			EnsureCapacity(_size + col);
			if (index < _size)
			{
				// Opens a gap of col slots at index by moving the tail to index+col.
				Array.Copy(_items, index, _items, index + col, _size - index);
			}

			// Inserting the list into itself: after the shift the old head still sits at
			// 0..index-1 and the old tail at index+col. Example [a,b,c] at 1: shift gives
			// a,b,c,_,b,c; copying a to 1 and b,c to 2 gives a,a,b,c,b,c.
			if (this == collection)
			{
				Array.Copy(_items, 0, _items, index, index);
				Array.Copy(_items, index + col, _items, index * 2, _size - index);
			}
			else
			{
				// Copies through a temporary array, so only CopyTo(T[], int) is required of the
				// collection.
				var obj
					= new T[col];
				collection.CopyTo(obj, 0);
				obj.CopyTo(_items, index);
			}

			_size += col;
			_version++;
			_lastUsedItem = index;

			// Events fire after _size and _version are final, so handlers see the finished list.
			if (raiseEvents)
			{
				for (int i = 0; i < eventData.Length; i++)
				{
					OnChanged(eventData[i]);
				}
			}
		}
		#endregion

		#region Base-functionality (mostly copied although could be functions of _base)

		internal void EnsureCapacity(int min)
		{
			if (_items.Length >= min)
				return;
			// Doubles, or jumps straight to min if that is larger: length 4 with min 5 gives 8,
			// with min 20 gives 20.
			int newCapacity = _items.Length == 0 ? 4 : _items.Length * 2;
			if (newCapacity < min)
				newCapacity = min;
			SetCapacity(newCapacity);
		}


		private void SetCapacity(int value)
		{
			if (value == _items.Length)
				return;
			// A non-positive capacity switches to EmptyArray<T>.Instance instead of allocating.
			if (value <= 0)
			{
				_items = EmptyArray<T>.Instance;
			}
			else
			{
				var objArray = new T[value];
				if (_size > 0)
					Array.Copy(_items, 0, objArray, 0, _size);
				_items = objArray;
			}
		}


		public int Count
		{
			get
			{
				// While a replacement is in progress the hidden slot is not counted.
				if (_replacingItem == -1) return _size;
				return _size - 1;
			}
		}

		public int RemoveAll(Predicate<int> match)
		{
			return RemoveAll(match, DefaultRaiseEvents);
		}

		public int RemoveAll(Predicate<int> match, bool raiseEvents)
		{
			return RemoveAll(match, 0, raiseEvents);
		}

		public int RemoveAll(Predicate<int> match, int startWith, bool raiseEvents)
		{
			return RemoveAll(match, startWith, null, raiseEvents);
		}

		// returns number of removed instances
		// (the matchIndex is relative to _items (not including the existing skipped items)
		public int RemoveAll(Predicate<int> match, int startWith, Action<int> processSkipped, bool raiseEvents)
		{
			// The predicate receives indices, not items; positions at or beyond currentIndex are
			// never overwritten before match sees them, so match always reads the original
			// contents. processSkipped receives the new index of each kept item from startWith on.
			Trace.WriteLineIf(Tracing, "Start removing");
			Trace.IncrementIndent();
			int matchIndex = startWith;
			while (matchIndex < _size && !match(matchIndex))
			{
				if (processSkipped != null) processSkipped(matchIndex);
				matchIndex++;
			}

			// No match: returns 0 with no version bump and no events.
			if (matchIndex >= _size)
			{
				Trace.WriteLineIf(Tracing, "Nothing to remove");
				Trace.DecrementIndent();
				return 0;
			}

			// used for to be able to refresh items in sort-operations
			if (matchIndex == _lastUsedItem) _lastUsedItem = -1;

			// we need to collect after...
			var evts = new List<TEventData>();
			// Payloads keep the original ordinals and are raised after compaction from last to
			// first, so each ordinal is still valid when a handler applies the removals one at a
			// time.
			if (raiseEvents)
			{
				evts.Add(CreateEventData(_items[matchIndex], SourceChangeType.Remove, matchIndex));
			}

			// Single-pass compaction with matchIndex as write cursor and currentIndex as read
			// cursor. Example: size 5 with matches at 1 and 3 moves item 2 to 1 and item 4 to 2,
			// leaving size 3 and returning 2.
			int currentIndex = matchIndex + 1;
			while (true)
			{
				while (currentIndex < _size && match(currentIndex))
				{
					if (raiseEvents)
					{
						evts.Add(CreateEventData(_items[currentIndex], SourceChangeType.Remove, currentIndex));
					}

					Trace.WriteLineIf(Tracing, "{0}", _items[currentIndex]);
					if (_lastUsedItem == currentIndex) _lastUsedItem = -1;
					currentIndex++;
				}
				if (currentIndex < _size)
				{
					_items[matchIndex] = _items[currentIndex++];
					if (processSkipped != null) processSkipped(matchIndex);
					matchIndex++;
				}
				else
				{
					break;
				}
			}
			// Clears the now-unused tail so the array no longer references removed items.
			Array.Clear(_items, matchIndex, _size - matchIndex);
			var removed
				= _size - matchIndex;
			_size = matchIndex;
			_version++;
			Trace.DecrementIndent();

			// (from last to first)
			for (int i = evts.Count - 1; i >= 0; i--)
			{
				OnChanged(evts[i]);
			}

			return removed;
		}

		public bool RemoveFirst(Predicate<T> match)
		{
			return RemoveFirst(match, DefaultRaiseEvents);
		}

		public bool RemoveFirst(Predicate<T> match, bool raiseEvents)
		{
			// Removes only the first matching item and stops.
			for (var i = 0; i < _size; i++)
			{
				if (match(_items[i]))
				{
					if (raiseEvents)
						RemoveAt(i);
					else
						RemoveAt(i, false);

					return true;
				}
			}
			return false;
		}

		public bool Remove(T entry)
		{
			return Remove(entry, DefaultRaiseEvents);
		}

		public bool Remove(T entry, bool raiseEvents)
		{
			var index = IndexOf(entry);
			if (index == -1) return false;

			if (raiseEvents)
				RemoveAt(index);
			else
				RemoveAt(index, false);

			return true;
		}

		public void RemoveAt(int ordinal)
		{
			RemoveAt(ordinal, DefaultRaiseEvents);
		}

		public void RemoveAt(int ordinal, bool raiseEvents)
		{
			// since this is an OutOfRangeException, there's no need to raise Exception elsewhere
			var removed = _items[ordinal];

			// Shifts later items left; an invalid ordinal has already thrown on the read above, so
			// the list is unchanged in that case.
			Array.Copy(_items, ordinal + 1, _items, ordinal, _size - ordinal - 1);
			_items[--_size] = default(T);

			if (ordinal == _lastUsedItem) _lastUsedItem = -1;

			_version++;
			// The event carries the removed item and the ordinal it had.
			if (raiseEvents) OnChanged(removed, SourceChangeType.Remove, ordinal);
		}

		// copied from List(non-listening)...
		public void RemoveRange(int index, int count)
		{
			RemoveRange(index, count, DefaultRaiseEvents);
		}

		public void RemoveRange(int index, int count, bool raiseEvents)
		{
			// A zero count is a no-op with no events.
			if (count == 0) return;

			TEventData[] eventData = null;

			// Payloads must be built before the shift overwrites the items; they are raised
			// afterwards in ascending ordinal order.
			if (raiseEvents)
			{
				eventData = new TEventData[count];

				for (int i = 0; i < count; i++)
				{
					eventData[i] = CreateEventData(_items[index + i], SourceChangeType.Remove, index + i);
				}
			}

			Array.Copy(_items, index + count, _items, index, _size - count - index);
			Array.Clear(_items, _size - count, count);
			_size -= count;
			_version++;
			// Clears the cache only when it points inside the removed range.
			if (_lastUsedItem >= index && _lastUsedItem < index + count) _lastUsedItem = -1;

			if (raiseEvents)
				for (var i = 0; i < eventData.Length; i++)
					OnChanged(eventData[i]);
		}



		public void Clear()
		{
			Clear(DefaultRaiseEvents);
		}

		public void Clear(bool raiseEvents)
		{
			// An empty list raises nothing.
			if (_size == 0) return;
			Array.Clear(_items, 0, _size);
			_size = 0;
			_lastUsedItem = -1;

			// A single Reset with a default item and ordinal -1 replaces per-item Remove events.
			if (raiseEvents) OnChanged(default(T), SourceChangeType.Reset, -1);
		}

		public Enumerator GetEnumerator()
		{
			return new Enumerator(this);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		IEnumerator<T> IEnumerable<T>.GetEnumerator()
		{
			return GetEnumerator();
		}

		public T this[int index]
		{
			get
			{
				// alter index if an item is being replaced
				if (_replacingItem != -1 && index >= _replacingItem) index++;
				// The shift above maps visible indices onto the array: with slot 2 hidden, index 2
				// reads slot 3.
				if (index < 0 || index >= _size) throw new IndexOutOfRangeException();

				_lastUsedItem = index;
				return _items[index];
			}
			set
			{
				SetItem(index, value, DefaultRaiseEvents);
			}
		}

		public void SetItem(int index, T value, bool raiseEvents)
		{
			// Bounds are checked against the raw array, not the reduced Count.
			if (index < 0 || index >= _size) throw new IndexOutOfRangeException();
			_lastUsedItem = index;
			var oldItem = _items[index];
			_items[index] = value;
			_version++;
			if (raiseEvents)
			{
				// During the Remove event the slot is hidden and Count is one less; finally
				// unhides it even if the handler throws, before the Add event for the new value.
				_replacingItem = index;
				try
				{
					// (this is really required. Otherwise setting myList[42] = otherList[42] doesn't work
					OnChanged(oldItem, SourceChangeType.Remove, index);
				}
				finally
				{
					_replacingItem = -1;
				}

				OnChanged(value, SourceChangeType.Add, index);
			}
		}

		public bool Contains(T item)
		{
			return !(IndexOf(item) == -1);
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// With a slot hidden only _size-1 items are written: for size 5 and slot 2 hidden, items
		/// 0-1 go to arrayIndex and items 3-4 to arrayIndex+2.
		/// </summary>
		public void CopyTo(T[] array, int arrayIndex)
		{
			// ignore replaced item if present
			if (_replacingItem == -1)
			{
				Array.Copy(_items, 0, array, arrayIndex, _size);
				return;
			}
			// copy items before item to replace
			Array.Copy(_items, 0, array, arrayIndex, _replacingItem);
			// copy items after item to replace
			if (_replacingItem < _size - 1) Array.Copy(_items, _replacingItem + 1, array, arrayIndex + _replacingItem, _size - _replacingItem - 1);
		}


		public int IndexOf(T item)
		{
			return IndexOf(item, null);
		}

		public int IndexOf(T item, IEqualityComparer<T> comparer)
		{
			return IndexOf(item, 0, _size, comparer);
		}

		public int IndexOf(T item, int index, int count)
		{
			return IndexOf(item, index, count, null);
		}

		public int IndexOf(T item, int index, int count, IEqualityComparer<T> comparer)
		{
			// Default equality comparer when none is given; a zero count returns -1 at once.
			if (comparer == null) comparer = EqualityComparer<T>.Default;

			if (count == 0) return -1;

			// optimization: test if item can be found by _lastUsedItem
			var end = index + count - 1;
			// Tries the cached index first, within [index, end] and not the hidden slot, then
			// falls back to a linear scan that updates the cache on a hit.
			if (_lastUsedItem >= index && _lastUsedItem <= end && _lastUsedItem != _replacingItem && comparer.Equals(item, _items[_lastUsedItem]))
			{
				return _lastUsedItem;
			}

			if (_replacingItem < index || _replacingItem > end)
			{
				for (var i = index; i <= end; i++)
				{
					if (comparer.Equals(item, _items[i]))
						return _lastUsedItem = i;
				}
			}
			else
			{
				// The hidden slot lies in range, so the scan runs on both sides of it.
				for (var i = index; i < _replacingItem; i++)
				{
					if (comparer.Equals(_items[i], item))
						return _lastUsedItem = i;
				}
				for (var i = _replacingItem + 1; i <= end; i++)
				{
					if (comparer.Equals(_items[i], item))
						return _lastUsedItem = i;
				}
			}
			return -1;
		}

		public int IndexOf(Func<T, bool> match)
		{
			return IndexOf(match, 0);
		}

		public int IndexOf(Func<T, bool> match, int startAt)
		{
			for (var i = startAt; i < _size; i++)
			{
				if (match(_items[i]))
						return _lastUsedItem = i;
				}
			return -1;
		}


		public int LastIndexOf(T item)
		{
			// Searches backwards across the whole list.
			return LastIndexOf(item, _size - 1, _size, null);
		}

		public int LastIndexOf(T item, int index)
		{
			// Searches the index+1 items from index down to 0.
			return LastIndexOf(item, index, index + 1, null);
		}

		public int LastIndexOf(T item, int index, int count)
		{
			return LastIndexOf(item, index, count, null);
		}

		public int LastIndexOf(T item, int index, int count, IEqualityComparer<T> comparer)
		{
			if (_size == 0) return -1;
			if (count == 0) return -1;
			if (comparer == null) comparer = EqualityComparer<T>.Default;

			// largely copied from IndexOf...
			if (!MayContainDuplicates && _lastUsedItem > index - count && _lastUsedItem <= index && comparer.Equals(item, _items[_lastUsedItem]))
			{
				return _lastUsedItem;
			}

			for (var i = 0; i < count; i++)
			{
				if (comparer.Equals(item, _items[index - i]))
					return _lastUsedItem = (index - i);
			}

			return -1;
		}
		#endregion

		#region CreateEvents

		/// <summary>
		/// Builds payloads for matching items at their current ordinals without raising them, for
		/// callers that dispatch later.
		/// </summary>
		public TEventData[] CreateEvents(Func<T, bool> match, SourceChangeType changeType)
		{
			var s = new List<TEventData>();
			for (var i = 0; i < _size; i++)
			{
				if (match(_items[i]))
					s.Add(CreateEventData(_items[i], changeType, i));
			}
			return s.ToArray();
		}

		/// <summary>
		/// Raises each match at once, in ascending ordinal order.
		/// </summary>
		public void RaiseEvents(Func<T, bool> match, SourceChangeType changeType)
		{
			for (var i = 0; i < _size; i++)
			{
				var item = CreateEventData(_items[i], changeType, i);
				if (match(_items[i]))
				{
					OnChanged(item);
				}
			}
		}

		#endregion

		// Enumerator from List, but extended so that notify events can be handled
		public class Enumerator :IEnumerator<T>, IDisposable, IEnumerator
		{
			private readonly ListWithEventsBase<T, TEventData> _list;
			private int _index;
			private int _version;
			private T _current;

			internal Enumerator(ListWithEventsBase<T, TEventData> list)
			{
				_list = list;
				_index = 0;
				// Snapshot of the list version; MoveNext throws once the list has changed since
				// this snapshot or the last Reset.
				_version = list._version;
				_current = default(T);
			}

			public void Dispose()
			{ }

			public bool MoveNext()
			{
				if (_version != _list._version)
				{
					throw new InvalidOperationException(EMDataStructures.EnumFailedVersion);
				}

				// addition to Current/MoveNext from original List's Enumerator
				if (_index == _list._replacingItem) _index++;

				// The check above skips the hidden slot during a replacement.
				if (_index < _list._size)
				{
					_current = _list._items[_index];
					_index++;
					return true;
				}
				// Parks the index past the end so further calls keep returning false.
				_index = _list._size + 1;
				_current = default(T);
				return false;
			}

			public T Current
			{
				get
				{
					return _current;
				}
			}

			object IEnumerator.Current
			{
				get
				{
					return Current;
				}
			}

			public void Reset()
			{
				_index = 0;
				_current = default(T);
				// Resynchronises the version, so a reset enumerator works again after the list
				// changes.
				_version = _list._version;
			}
		}
	}
}
