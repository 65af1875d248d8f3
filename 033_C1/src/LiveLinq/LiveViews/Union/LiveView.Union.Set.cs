/*
 * Implements a set union of two source views: each distinct item value appears once, shown through
 * the first source row that carries it, and further equal rows are only counted. Source logs are
 * applied outer first, then inner, and events are raised only when the visible row for an item
 * changes. Pinned rows that leave the set are held in a second map and stay enumerable until they
 * are unpinned or added again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using C1.LiveLinq.DataStructures;
using C1.LiveLinq.Optimization.LogicalOperators;

namespace C1.LiveLinq.LiveViews.Union
{
    /// <summary>
    /// Base class for merging and subtracting enumerables into a new list.
    /// </summary>
    /// <typeparam name="T">The element type for the enumerable, must implement IEquatable&lt;T&gt;. </typeparam>
    internal abstract class UnionView<T> : UnionBaseView<T>
    {
        protected UnionView(BinaryViewArgs<T, T> args)
            : base(args.DestroyOrder())
        {
        }

        public override OperatorType OpType
        {
            get { return OperatorType.Union; }
        }
    }

    /// <summary>
    /// Merges two enumerables into a new list
    /// </summary>
    /// <remarks>This operator reference counts each instance of an individual value.</remarks>
    /// <typeparam name="T">Element type for the collection.</typeparam>
    /// <exclude />
    internal sealed class UnionSetView<T> : UnionView<T>
    {
        /// <summary>
        /// Refs holds every source row whose item equals the key, in arrival order. The first one
        /// is the visible row. The struct is copied on lookup but the LinkedList is shared, so Refs
        /// changes made through a copy reach the dictionary.
        /// </summary>
        [DebuggerDisplay(@"\{ Row = {Row}, RefCount= {RefCount} \}")]
        private struct UnionEntry
        {
            internal LinkedList<ViewRow<T>> Refs;
            internal ViewRow<T> Row { get { return Refs.Count == 0 ? null : Refs.First.Value; } }
            internal int RefCount { get { return Refs.Count; } }
            public UnionEntry(ViewRow<T> row)
            {
                Refs = new LinkedList<ViewRow<T>>();
                Refs.AddLast(row);
            }
        }

        /// <summary>
        /// Maps each distinct item to its entry.
        /// </summary>
        private IDictionary<T, UnionEntry> _rowRefs;
        /// <summary>
        /// Maps pinned rows that were stashed to the item recorded when they were stashed.
        /// </summary>
        private Dictionary<ViewRow<T>, T> _pinnedRows;
        /// <summary>
        /// While this is above zero, OnChanged skips its pinned-row rewriting. AddNewCore raises
        /// and lowers it.
        /// </summary>
        private short _skipPinnedRowsMaintenance;

        public UnionSetView(BinaryViewArgs<T, T> args) : base(args)
        {}

        /// <inheritdoc/>
        protected override void Initialize()
        {
            _rowRefs = new DictionaryWithNullKeySupport<T, UnionEntry>();
            _pinnedRows = new Dictionary<ViewRow<T>, T>();

            base.Initialize();
        }

        protected override BinaryView<T, T, T> Clone(BinaryViewArgs<T, T> args)
        {
            return new UnionSetView<T>(args);
        }

        public override ViewType Type
        {
            get { return ViewType.Set; }
        }

        protected override IEnumerator<ViewRow<T>> GetEnumeratorCore()
        {
            foreach (var kv in _rowRefs.Values)
                yield return kv.Row;

            foreach (var pinnedRow in _pinnedRows.Keys)
                yield return pinnedRow;
        }

        protected override int GetCount()
        {
            // Distinct items plus stashed pinned rows, matching the enumerator's two loops.
            return _rowRefs.Count + _pinnedRows.Count;
        }

        protected override void RebuildCore()
        {
            _rowRefs.Clear();
            _pinnedRows.Clear();

            // Outer rows go in before inner rows, so an item present on both sides is shown
            // through the outer row. No events are raised during a rebuild.
            foreach (var row in Outer.View)
                AddRow(row, false);

            foreach (var row in Inner.View)
                AddRow(row, false);
        }

        /// <summary>
        /// Returns true only for a new item. A duplicate is appended to the existing Refs without
        /// an event, because the visible set does not change.
        /// </summary>
        private bool AddRow(ViewRow<T> row, bool raiseEvents)
        {
            UnionEntry entry;
            if (!_rowRefs.TryGetValue(row.Item, out entry))
            {
                AddNewRow(row, raiseEvents);
                return true;
            }

            entry.Refs.AddLast(row);
            return false;
        }

        private void AddNewRow(ViewRow<T> row, bool raiseEvents)
        {
            _rowRefs.Add(row.Item, new UnionEntry(row));

            if (raiseEvents)
                OnChanged(row, RowChangeType.Add);
        }

        /// <summary>
        /// Events fire only if the removed row was the visible one: Remove for that row, then Add
        /// for the next ref if one remains. With refs [r1, r2], removing r1 raises Remove(r1) and
        /// then Add(r2), while removing r2 raises nothing. The entry is dropped when its last ref
        /// goes.
        /// </summary>
        private bool RemoveOneRow(ViewRow<T> row, T oldItem, UnionEntry entry)
        {
            var shouldRaiseChanged = entry.Row == row;
            var shouldRemove = entry.RefCount == 1;

            if (shouldRemove)
                _rowRefs.Remove(oldItem);
            else
                entry.Refs.Remove(row);

            if (shouldRaiseChanged)
            {
                var change = new RowChange<T>(row, RowChangeType.Remove, -1, oldItem);
                OnChanged(change);

                // In case of a set union alwasy rise a new Add notification
                if (!shouldRemove)
                    OnChanged(entry.Refs.First.Value, RowChangeType.Add);
            }
            return true;
        }

        private UnionEntry GetExistingEntry(T item)
        {
            var entry = TryFindEntry(item);
            if (entry != null)
                return entry.Value;

            // A change for an item with no entry stops processing with ItemIsNotAdded.
            throw ExceptionBuilder.ItemIsNotAdded(item);
        }

        private UnionEntry? TryFindEntry(T item)
        {
            UnionEntry entry;
            if (!_rowRefs.TryGetValue(item, out entry))
                return null;

            return entry;
        }

        private void ProcessChange(ViewRow<T> row, ChangeMap<T>.Entry change)
        {
            // Only Replace and Remove carry an old item. The variable is reused below as the out
            // target of the pinned lookup.
            var oldItem = change.Type == RowChangeType.Replace || change.Type == RowChangeType.Remove
                              ? change.OldItem
                              : default(T);

            switch (change.Type)
            {
                case RowChangeType.Add:
                    AddRow(row, true);
                    break;

                case RowChangeType.Remove:
                    ProcessRemoved(row, oldItem);
                    break;

                case RowChangeType.Modify:
                    // Modify is forwarded only for the visible row; duplicate rows stay hidden.
                    if (row == GetExistingEntry(row.Item).Row)
                        OnChanged(row, RowChangeType.Modify);
                    break;

                case RowChangeType.Replace:
                    ProcessReplaced(row, oldItem);
                    break;

                default:
                    throw new ArgumentOutOfRangeException("changeType");
            }

            // We should not remove pinned row immediately if we are in add new state
            // The original row (will be discarded) MUST be removed only after the final event come.
            if (!IsAddingNew && _pinnedRows.TryGetValue(row, out oldItem))
            {
                // A stashed row that is no longer pinned is finally removed, reported with its
                // stashed item. While it is still pinned, a Modify is forwarded, and a Replace
                // stores the new item and raises a replace against the previous one.
                if (!row.IsPinned)
                {
                    _pinnedRows.Remove(row);
                    OnChanged(new RowChange<T>(row, RowChangeType.Remove, -1, oldItem));
                }
                else
                    if (change.Type == RowChangeType.Modify)
                        OnChanged(row, change.Type);
                else
                        if (change.Type == RowChangeType.Replace)
                        {
                            // Only to be safe that modify is raised...
                            _pinnedRows[row] = row.Item;
                            OnReplaced(row, oldItem);
                        }
            }
        }

        /// <summary>
        /// If the row still holds the old item, only a Modify for the visible row is needed. If the
        /// row is the sole ref and no entry exists for the new item, for example A:[r1] becoming B,
        /// the entry is rekeyed and one Replace is raised. Otherwise, for example when B:[r3]
        /// already exists, r1 leaves A (raising Remove) and joins B's refs without an event.
        /// </summary>
        private void ProcessReplaced(ViewRow<T> row, T oldItem)
        {
            var entry = GetExistingEntry(oldItem);

            if (row.ItemIs(oldItem))
            {
                if (entry.Row == row)
                    OnChanged(row, RowChangeType.Modify);
                return;
            }

            var newItem = row.Item;

            if (entry.RefCount == 1)
            {
                // If we are the only row referencing this key, then we could use 
                // a replace, if there are no references to the new key
                if (!TryFindEntry(newItem).HasValue)
                {
                    _rowRefs.Remove(oldItem);
                    _rowRefs.Add(newItem, entry);
                    OnReplaced(row, oldItem);
                    return;
                }
            }

            RemoveOneRow(row, oldItem, entry);
            AddRow(row, true);
        }

        private void ProcessRemoved(ViewRow<T> row, T item)
        {
            UnionEntry entry;

            if (!_rowRefs.TryGetValue(item, out entry))
                throw ExceptionBuilder.ItemIsNotAdded(item);

            RemoveOneRow(row, item, entry);
        }

        /// <summary>
        /// Outer changes are applied before inner ones. A null map means that side has no changes.
        /// </summary>
        protected override void ProcessLogs(ChangeMap<T> outerChanges, ChangeMap<T> innerChanges)
        {
            if (outerChanges != null)
                foreach (var change in outerChanges)
                    ProcessChange(change.Key, change.Value);

            if (innerChanges != null)
                foreach (var change in innerChanges)
                    ProcessChange(change.Key, change.Value);
        }

        /// <inheritdoc/>
        // Detects the correct type of pinned row backing for UnionSetView
        internal override void OnChanged(RowChange<T> change)
        {
            // It is a hot spot, contolled by a local flag to avoid checking each method input 
            if (_skipPinnedRowsMaintenance <= 0)
            {
                // Removing a pinned row is swallowed and the row is stashed with its current item,
                // so it stays visible. A later Add of a stashed row becomes a Replace against the
                // stashed item, and Reset drops every stashed row.
                switch (change.Type)
                {
                    case RowChangeType.Remove:
                        if (change.Row.IsPinned)
                        {
                            _pinnedRows.Add(change.Row, change.Row.Item);
                            return;
                        }
                        break;
                    case RowChangeType.Add:
                        T oldItem;
                        if (_pinnedRows.TryGetValue(change.Row, out oldItem))
                        {
                            _pinnedRows.Remove(change.Row);
                            change = new RowChange<T>(change.Row, RowChangeType.Replace, -1, oldItem);
                        }
                        break;
                    case RowChangeType.Reset:
                        _pinnedRows.Clear();
                        break;
                }
            }
            base.OnChanged(change);
        }

        /// <summary>
        /// The new rows come only from the outer source. They go straight into _pinnedRows, and the
        /// raised counter lets their Add events pass OnChanged unchanged. The finally block
        /// restores the counter even if adding throws.
        /// </summary>
        protected override void AddNewCore(ViewImpl.ItemAddingOutput output)
        {
            using (DeferMaintenance())
            {
                // Disable maitaining pinned rows to avoid replace events
                _skipPinnedRowsMaintenance++;
                try
                {
                    foreach (var row in Outer.View.AddNewOpInternal(output))
                    {
                        var r = (ViewRow<T>) row;
                        _pinnedRows.Add(r, r.Item);
                        OnChanged(r, RowChangeType.Add);
                    }
                }
                finally
                {
                    _skipPinnedRowsMaintenance--;
                }
            }
        }
    }
}
