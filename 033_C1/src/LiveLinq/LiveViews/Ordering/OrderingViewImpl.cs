using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using C1.LiveLinq.Comparers;
using C1.LiveLinq.Optimization.LogicalOperators;

namespace C1.LiveLinq.LiveViews.Ordering
{
	// The _rows list contains entries ordered according to their keys. Each entry holds exactly one row
	// and the keys extracted from that row, one key per key segment.
	// _rows are ordered according to keys, so that the keys of one entry are less or equal than the keys
	// of the next entry.
	internal sealed class OrderingViewImpl<T> : UnaryView<T, T>
	{
		internal readonly IOrderingKeySegment<T>[] _keySegments;

		public OrderingViewImpl(UnaryViewArguments<T> args, IEnumerable<IOrderingKeySegment<T>> keySegments)
			: base(args.DestroyOrder())
		{
			_keySegments = keySegments.ToArray();
			Init();
		}

		public OrderingViewImpl(UnaryViewArguments<T> args, IOrderingKeySegment<T> keySegment)
			: base(args.DestroyOrder())
		{
			_keySegments = new[] { keySegment };
			Init();
		}

		private void Init()
		{
			// Each key comparer is negated for descending segments, so one ascending comparison
			// over the key array gives the whole mixed-direction order.
			_keySetComparer = new KeySetComparer(
				_keySegments
				.Select(ks =>
				{
					var comparer = ks.KeyComparer;
					if( !ks.Ascending )
						comparer = comparer.Negate();
					return comparer;
				}).ToArray());

			// Entries are compared only by their cached keys, never by re-reading the row, so a
			// row whose item changed still sorts by its old keys until the keys are refreshed.
			_entryComparer = _keySetComparer.Project((Entry e) => e.Keys);

			// The row list is sized up front to the source count, because every source row ends up
			// in this view.
			_rows = new RowListWithEventsBase<Entry, T>(
				e => e.Row, OnChanged, Source.View.Count);
		}

		protected override UnaryView<T, T> Clone(UnaryViewArguments<T> args)
		{
			return new OrderingViewImpl<T>(args, _keySegments);
		}

		internal override View<T> CreateWrapper()
		{
			return new OrderedView<T>(this);
		}

		// hide the base wrapper
		internal new OrderedView<T> Wrapper
		{
			get { return (OrderedView<T>)base.Wrapper; }
		}

		public override ViewOrder Order
		{
			get { return ViewOrder.NotPreserved; }
		}

		// "Older" ordering operator have no effect in case of successive set OrderBy() calls. So,
		// OrderBy(f1).OrderBy(f2) is a view, that is just like OrderBy(f2).
		internal override ViewImpl<T> DestroyOrder()
		{
			// The source is returned without this ordering, so a later OrderBy replaces this one
			// rather than sorting on top of it; it is cloned only when the update-target flag
			// differs.
			var view = Source.View;
			if( view.IsUpdateTarget != IsUpdateTarget )
				view = view.Clone(IsUpdateTarget);

			return view;
		}

		public override OperatorType OpType
		{
			get { return OperatorType.Ordering; }
		}

		public override ViewOrder OrderForNewOperators
		{
			// Preserved means that OrderBy(f1).OrderBy(f2) is both
			// <=>OrderBy(f2) and <=>OrderBy(f1).OrderBy(f2)
			get { return ViewOrder.Preserved; }
		}

		public override ViewType Type
		{
			get { return ViewType.List; }
		}

		internal override bool ProducesNewRows
		{
			get { return false; }
		}

		protected override bool HasRowsOfCore(ViewImpl<T> view)
		{
			return Source.View.HasRowsOf(view);
		}

		[Conditional("DEBUG")]
		private void ValidateItemsIfDebug()
		{
			ValidateItems();
		}

		private void ValidateItems()
		{
			if( _rows.Count < 0 || _rows.Count > _rows.Count )
				Ensure.Fail("Invalid count");

			if( _rows.Count == 0 )
				return;

			var previous = _rows[0];
			for( var i = 0 ; i < _rows.Count ; i++ )
			{
				var entry = _rows[i];

				if( i >= _rows.Count )
				{
					if( !Equals(entry.Row, null) )
						Ensure.Fail("Default value expected");
				}
				else
				{
					if( entry.Row == null )
						Ensure.Fail("Row expected");
					else if( entry.Row.IsPinned )
						continue; // pinned unmodified rows does not obey the order as they are not modified yet

					for( var ki = 0 ; ki < _keySegments.Length ; ki++ )
					{
						if( _keySegments[ki].KeyEquals(entry.Row.Item, entry.Keys[ki]) == false )
							Ensure.Fail("Invalid keys");
					}

					if( _entryComparer.Compare(previous, entry) > 0 )
						Ensure.Fail("Invalid order");

					previous = entry;
				}
			}
		}

		private Entry MakeEntry(ViewRow<T> row)
		{
			return new Entry { Row = row, Keys = ExtractKeys(row.Item) };
		}

		private object[] ExtractKeys(T item)
		{
			var keys = new object[_keySegments.Length];
			ExtractKeys(item, keys);
			return keys;
		}
		
		private void ExtractKeys(T item, object[] target)
		{
			for( var i = 0 ; i < _keySegments.Length ; i++ )
				target[i] = _keySegments[i].SelectKey(item);
		}

		protected override void ProcessLog(SourceChanges<T> changes)
		{
			Trace.WriteLineIf(Tracing, "------------------- MAINTAIN LOG----------------------");

			// This cast assumes the changes come as a set change map; any other kind of
			// SourceChanges throws here.
			var changeMap = ((SourceChanges<T>.SetChanges)changes)._changes;

			Trace.WriteLineIf(Tracing, "Start adding items");
			// Removals run first and take out every moved or removed row, so AddItems works on a
			// list that is fully ordered.
			RemoveItems(changeMap);
			Trace.WriteLineIf(Tracing, "removed");
			AddItems(changeMap);

			Trace.WriteLineIf(Tracing, "added");

			Trace.WriteLineIf(Tracing, "Log is processed-------------------------");
		}

		private void AddItems(ChangeMap<T> changeMap)
		{
			var newRows = new Entry[changeMap.Count];
			var ptr = 0;

			// Add, Modify and Replace entries are all inserted here; RemoveItems has already taken
			// rows that kept their place out of the map, so only rows that must move are left.
			foreach( var kv in changeMap )
			{
				var row = kv.Key;
				var type = kv.Value.Type;

				if( type != RowChangeType.Remove )
					newRows[ptr++] = MakeEntry(row);
			}

			if( ptr == 0 )
				return;

			// Sorting the new rows first lets each block of them be placed with one array shift
			// and one binary search, not one per row.
			Array.Sort(newRows, 0, ptr, _entryComparer);
			_rows.EnsureCapacity(_rows.Count + ptr);

			// if there is one new row only, just insert it
			if( ptr == 1 )
			{
				InsertOrdered(newRows[0], 0);
				return;
			}

			// new rows are sorted, so they are inserted in blocks: each block holds successive new rows
			// that go before the same existing row
			var insertAt = 0;
			var blockStart = 0;
			var blockSize = 0;

			if( _rows.Count == 0 )
				blockSize = ptr;
			else
			{
				for( var i = 0 ; i < ptr ; i++ )
				{
					var entry = newRows[i];
					// A new row goes into the current block while it sorts at or before the
					// existing row at insertAt. Example: existing keys [10, 20] and new keys [5,
					// 7, 25] give a block [5, 7] at 0, then [25] at the end.
					if( _entryComparer.Compare(entry, _rows[insertAt]) <= 0 )
						blockSize++;
					else
					{
						AddBlock(newRows, insertAt, blockSize, blockStart);
						blockStart = i;
						blockSize = 1;
						// The search starts at insertAt, because sorted new rows can never go
						// before an earlier block.
						insertAt = Algorithms.BinarySearchForInsert(
							_rows._items,
							insertAt, _rows.Count - insertAt,
							_entryComparer,
							entry);

						// all remaining new rows go to the end
						if( insertAt >= _rows.Count )
						{
							AddBlock(newRows, insertAt, ptr - i, blockStart);
							return;
						}
					}
				}
			}

			AddBlock(newRows, insertAt, blockSize, blockStart);
		}

		private void AddBlock(Entry[] newRows, int leftBorder, int blockSize, int blockStart)
		{
			if( blockSize == 0 )
				return;

			// moving to have new rows inserted
			Array.Copy(_rows._items, leftBorder, _rows._items, leftBorder + blockSize, _rows.Count - leftBorder);

			// writing new rows into the freed place
			Array.Copy(newRows, blockStart, _rows._items, leftBorder, blockSize);

			_rows._size += blockSize;

			for( var i = 0 ; i < blockSize ; i++ )
				OnChanged(newRows[blockStart + i].Row, RowChangeType.Add, leftBorder + i);
		}

		private void RemoveItems(ChangeMap<T> changeMap)
		{
			// The loop runs backwards so RemoveAt does not shift the indices of entries not yet
			// visited.
			for( var i = _rows.Count - 1 ; i >= 0 ; i-- )
			{
				var entry = _rows[i];
				var oldItem = default(T);
				var found = false;

				ChangeMap<T>.Entry change;
				if( changeMap.TryGetValue(entry.Row, out change) )
				{
					found = true;
					switch( change.Type )
					{
					case RowChangeType.Add:
						// A row already in this view that is reported as added is not removed
						// here.
						found = false;
						break;

					case RowChangeType.Replace:
					case RowChangeType.Modify:
						if( change.Type == RowChangeType.Replace )
							oldItem = change.OldItem;

						// The modify or replace notice is raised at the row's current index,
						// before the row is moved.
						OnChanged(new RowChange<T>(_rows[i].Row, change.Type, i, change.AdditionalInfo));

						// Optimization: a pinned row, or a row whose new keys still fit between
						// its neighbours, keeps its place.
						var keyChanged = entry.Row.IsPinned;
						if( !keyChanged )
						{
							var keys = new object[entry.Keys.Length];
							
							ExtractKeys(entry.Row.Item, keys);

							// When the keys did not change, or the new keys still fit between both
							// neighbours, the row keeps its place; keyChanged then means "keep in
							// place" and the row is dropped from the change map so AddItems does
							// not add it again.
							if( entry.Keys.SequenceEqual(keys) )
								keyChanged = true;
							else if( (i == 0 || _keySetComparer.Compare(keys, _rows[i - 1].Keys) >= 0) &&
							         (i == _rows.Count - 1 || _keySetComparer.Compare(keys, _rows[i + 1].Keys) <= 0) )
							{
								keyChanged = true;
								// The cached keys must be updated in place, or later comparisons
								// would use the stale keys.
								_rows._items[i].Keys = keys;
							}
						}

						if( keyChanged )
						{
							changeMap.Remove(entry.Row);
							found = false;
						}
						else if( change.Type == RowChangeType.Modify ) // preserve modified item - it is needed in modification event
							oldItem = entry.Row.Item;
						break;

					case RowChangeType.Remove:
						if( change.EditBeforeRemoving != null )
						{
							OnChanged(new RowChange<T>(entry.Row,
								change.EditBeforeRemoving.IsReplacement
									? RowChangeType.Replace
									: RowChangeType.Modify,
								i, change.AdditionalInfo));
						}

						oldItem = change.OldItem;
						break;
					}
				}

				if( found ) // not removed yet
				{
					_rows.RemoveAt(i, oldItem);
				}
			}
		}

		protected override void RebuildCore()
		{
			_rows.Clear(false);
			var count = Source.View.Count;

			_rows.EnsureCapacity(count);

			foreach( var src in Source.View )
				_rows.Add(MakeEntry(src), false);

			// One sort after loading everything is cheaper than keeping the order on each insert;
			// the list's own notifications are suppressed with false.
			Array.Sort(_rows._items, 0, _rows._size, _entryComparer);
		}

		private void InsertOrdered(Entry entry, int startAt)
		{
			var range = _rows._items;

			var insertAt = Algorithms.BinarySearchForInsert(
				range,
				startAt, _rows.Count - startAt,
				_entryComparer,
				entry);
			_rows.Insert(insertAt, entry);
		}

		private int FindBinary(object[] keys, Predicate<Entry> predicate)
		{
			// The last hit is checked first, so repeated lookups of the same item skip the search.
			if( _rows._lastUsedItem >= 0 && _rows._lastUsedItem < _rows.Count && predicate(_rows[_rows._lastUsedItem]) )
				return _rows._lastUsedItem;

			if( _rows.Count == 0 )
				return -1;

			// do a binary search, then do linear scan to eliminate all cases with the same key
			var low = 0;
			var high = _rows.Count - 1;

			do
			{
				var mid = low + ((high - low) >> 1);

				var compare = _keySetComparer.Compare(keys, _rows[mid].Keys);
				// Several entries can share the same keys, so the match found by the binary search
				// may not be the wanted row; FindNear scans the whole run of equal keys.
				if( compare == 0 )
				{
					// run in search of exact match on both sides of mid entry
					return FindNear(keys, mid, predicate);
				}
				if( compare > 0 )
					low = mid + 1;
				else
					high = mid - 1;
			}
			while( low <= high );

			return -1;
		}

		private int FindNear(object[] keys, int mid, Predicate<Entry> predicate)
		{
			// search to the right of mid entry
			var i = mid;
			do
			{
				if( predicate(_rows[i]) )
					return _rows._lastUsedItem = i;
				i++;
			}
			while( i < _rows.Count && _keySetComparer.Compare(keys, _rows[i].Keys) == 0 );

			// search to the left of mid
			i = mid - 1;
			while( i >= 0 && _keySetComparer.Compare(keys, _rows[i].Keys) == 0 )
			{
				if( predicate(_rows[i]) )
					return _rows._lastUsedItem = i;

				i--;
			}
			return -1;
		}

		protected override IEnumerator<ViewRow<T>> GetEnumeratorCore()
		{
			foreach( var entry in _rows )
				yield return entry.Row;
		}

		protected override int GetCount()
		{
			return _rows.Count;
		}

		public override bool SupportsItemOrdinals
		{
			get { return true; }
		}

		public override int IndexOf(T item)
		{
			var keys = ExtractKeys(item);
			// The item's current keys must still equal its cached keys; otherwise the binary
			// search looks in the wrong place and returns -1.
			return FindBinary(keys, e => EqualityComparer<T>.Default.Equals(item, e.Row.Item));
		}

		public override ViewRow<T> this[int ordinal]
		{
			get { return _rows[ordinal].Row; }
		}

		protected override List<KeyValuePair<int?, System.Linq.Expressions.LambdaExpression>> GetUsedExpressions()
		{
			var usedExpressions = base.GetUsedExpressions();
			foreach( var segment in _keySegments )
				usedExpressions.Add(0, segment.KeySelector);

			return usedExpressions;
		}

		private struct Entry
		{
			public ViewRow<T> Row;
			public object[] Keys;

			public override string ToString()
			{
				return Convert.ToString(Row);
			}
		}

		private class KeySetComparer : IComparer<object[]>
		{
			private readonly IComparer<object>[] _keyComparers;

			public KeySetComparer(IComparer<object>[] keyComparers)
			{
				_keyComparers = keyComparers;
			}

			public int Compare(object[] x, object[] y)
			{
				for( int i = 0 ; i < _keyComparers.Length ; i++ )
				{
					int compare = _keyComparers[i].Compare(x[i], y[i]);
					if( compare != 0 )
						return compare;
				}
				return 0;
			}
		}

		private static readonly bool Tracing = Trace.IsEnabledFor(typeof(OrderingViewImpl<>));

		private IComparer<object[]> _keySetComparer;
		private IComparer<Entry> _entryComparer;
		private RowListWithEventsBase<Entry, T> _rows;
	}
}
