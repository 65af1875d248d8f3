/*
 * List-backed grouping view that keeps its groups in a List in creation order. Groups are found by
 * a linear key or reference search, with a one-entry cache of the last used index. RebuildCore
 * refills everything from the source, and GetRow appends missing groups at the end. RemoveGroup
 * drops a group by ordinal and raises Remove, and FixGroupOrdinal repairs stale ordinals that
 * other operations pass around.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews.Transformation;
using C1.LiveLinq;

namespace C1.LiveLinq.LiveViews.Grouping
{
	/// <summary>
	/// Implementation of a Group operator view.
	/// </summary>
	internal sealed class GroupingListView<TSource, TKey, TElement> : GroupingView<TSource, TKey, TElement>
	{
		/// <summary>
		/// Ordinals reported in change events are indexes into this list; _lastUsedGroup caches the
		/// last matched index and -1 means no cache.
		/// </summary>
		private List<GroupRow<TSource, TKey, TElement>> _rows;

		// Caching:
		private int _lastUsedGroup;

		public GroupingListView(UnaryViewArguments<TSource> args, Function<TSource, TKey> keySelector, UnaryTransformation<TSource, TElement> elementTransformation)
			: base(args, keySelector, elementTransformation) { }

		protected override void Initialize()
		{
			_rows = new List<GroupRow<TSource, TKey, TElement>>();
			base.Initialize();
		}

		protected override GroupingView<TSource, TKey, TElement> Clone(UnaryViewArguments<TSource> args, Function<TSource, TKey> keySelector)
		{
			return new GroupingListView<TSource, TKey, TElement>(args, keySelector, ElementTransformation.Clone());
		}

		public override ViewType Type { get { return ViewType.List; } }

		protected override void RebuildCore()
		{
			_lastUsedGroup = -1; // bad optimization, but safe..

			// While _dontRemoveEmptyGroups is nonzero, the existing group objects are kept and
			// emptied instead of discarded, so anyone holding a group keeps the same instance
			// after the rebuild.
			if (_dontRemoveEmptyGroups == 0)
			{
				_rows.Clear();
			}
			else
			{
				foreach (var group in _rows) // set flag before clearing the groups, which could cause removal otherwise
				{
					group.__raiseReset = true;
					group.Impl.ClearInternal();
				}
			}
			// Every source row is re-added below, so the row-to-group map starts empty.
			_groupMap.Clear();

			foreach (var row in Source.View)
			{
				var key = SelectKey(row);
				// raiseEvents is false, so a rebuild raises no per-group Add notifications; a kept
				// group with a matching key is reused rather than duplicated.
				var group = GetRow(key, true, false);
				group.Impl.AddInternal(row, _dontRemoveEmptyGroups == 0);
				_groupMap.Add(row, group);
			}

			// Resets are raised only after all rows are placed, so each kept group reports its
			// final contents once.
			foreach (GroupRow<TSource, TKey, TElement> group in _rows)
				if (group.__raiseReset)
				{
					group.Impl.RaiseReset();
					group.__raiseReset = false;
				}
		}

		protected override IEnumerator<ViewRow<GroupView<TKey, TElement>>> GetEnumeratorCore()
		{
			foreach (var row in _rows)
				yield return row;
		}

		protected override void FixGroupOrdinal(GroupRow<TSource, TKey, TElement> group, ref int groupOrdinal)
		{
			if (!_provideItemOrdinals) return; // won't need it..

			if (_rows.Count == 0)
			{
				groupOrdinal = -1;
				return;
			}
			// A negative or out-of-range ordinal falls back to a full reference search.
			if (groupOrdinal < 0 || groupOrdinal >= _rows.Count)
			{
				// fallback.. inefficient!
				groupOrdinal = IndexOf(group);
				return;
			}
			if (ReferenceEquals(_rows[groupOrdinal], group)) return; // nothing to do...

			// check the surroundings, searching outwards from the given ordinal
			for (int i = groupOrdinal - 1, j = groupOrdinal + 1; i >= 0 || j < _rows.Count; i--, j++)
			{
				// The search alternates outward, e.g. from 5 it checks 4, 6, 3, 7, so a group
				// shifted by one after a nearby removal is found in one step.
				if (i >= 0 && ReferenceEquals(_rows[i], group))
				{
					groupOrdinal = i;
					return;
				}
				if (j < _rows.Count && ReferenceEquals(_rows[j], group))
				{
					groupOrdinal = j;
					return;
				}
			}
			// The group is no longer in the list.
			groupOrdinal = -1;
		}

		/// <summary>
		/// The cache hits when consecutive lookups use the same key, for example while ProcessLog
		/// handles one key batch.
		/// </summary>
		private int IndexOf(TKey key)
		{
			EqualityComparer<TKey> comparer = EqualityComparer<TKey>.Default;

			// Check cache:
			if (_lastUsedGroup >= 0 && _lastUsedGroup < _rows.Count && comparer.Equals(key, _rows[_lastUsedGroup].Key))
				return _lastUsedGroup;

			for (int i = 0; i < _rows.Count; ++i)
				if (comparer.Equals(_rows[i].Key, key))
					return (_lastUsedGroup = i);
			return -1;
		}
		/// <summary>
		/// Matches the group view instance by reference, not by key.
		/// </summary>
		public override int IndexOf(GroupView<TKey, TElement> group)
		{
			if (group == null) return -1;

			// Check cache:
			if (_lastUsedGroup >= 0 && _lastUsedGroup < _rows.Count && ReferenceEquals(group, _rows[_lastUsedGroup].Item))
				return _lastUsedGroup;

			for (int i = 0; i < _rows.Count; ++i)
				if (ReferenceEquals(group, _rows[i].Item))
					return (_lastUsedGroup = i);
			return -1;
		}

		protected override int GetCount() { return _rows.Count; }
		public override ViewRow<GroupView<TKey, TElement>> this[int ordinal] { get { return _rows[ordinal]; } }

		protected override GroupRow<TSource, TKey, TElement> GetRow(TKey key, bool create, bool raiseEvents, out int ordinal)
		{
			GroupRow<TSource, TKey, TElement> row;
			ordinal = IndexOf(key);
			if (ordinal != -1)
			{
				row = _rows[ordinal];
			}
			else
			{
				// A new group goes at the end, so its ordinal is the old count, e.g. with 3 groups
				// the new one gets ordinal 3.
				ordinal = _rows.Count;
				row = CreateRow(key);
				_rows.Add(row);
				if (raiseEvents) OnChanged(row, RowChangeType.Add, ordinal);
			}
			return row;
		}
		protected override bool RemoveGroup(GroupRow<TSource, TKey, TElement> group, int groupOrdinal)
		{
			Trace.WriteLineIf(Tracing, "Removing: " + group);

			IGroupImpl<TSource, TKey, TElement> impl = group.Impl;
			// The Removed flag makes a second removal of the same group a no-op that returns
			// false.
			if (impl.Removed) return false;

			// -1 means the caller did not know the ordinal.
			if (groupOrdinal == -1) groupOrdinal = IndexOf(group);

			_rows.RemoveAt(groupOrdinal);
			impl.Removed = true;

			OnChanged(group, RowChangeType.Remove, groupOrdinal);
			return true;
		}

		internal override void OnChanged(RowChange<GroupView<TKey, TElement>> change)
		{
			// Pointing the cache at the changed ordinal means the next lookup first checks the
			// group just touched; the cache is rechecked against the key or instance before use,
			// so after a Remove it simply misses.
			if (change.Ordinal != -1)
				_lastUsedGroup = change.Ordinal;
			base.OnChanged(change);
		}
	}
}
