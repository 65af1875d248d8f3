/*
 * Filters a source view while keeping the source's order. _rows holds the matching rows in source
 * order, and _simultaneousList mirrors every source row, matching or not, so a source ordinal can
 * be mapped to a position in _rows. Initialize enables source item ordinals and sizes both lists.
 * Each addition, edit and removal from the source log updates the mirror first and then changes
 * _rows, whose RowListWithEvents raises the events through OnChanged. A rebuild refills both lists
 * without raising events.
 */
namespace C1.LiveLinq.LiveViews.Selection
{
    using C1.LiveLinq.DataStructures;
    using C1.LiveLinq.Expressions;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Trace = C1.LiveLinq.Trace;
    using System.Diagnostics.CodeAnalysis;

    /// <remarks>
    /// 	<para>
    /// 		<b>PreservedOrder</b> is a strict notion of ordering: for example <c>numbers.Where(x =&gt; x % 2 == 0)</c> will find
    /// 		0 at ordinal 0, 2 at ordinal 1, 4 at ordinal 2 and 6 at ordinal 3, while
    /// 		<c>numbers.Take(8).Where(x =&gt; x % 2 == 0)</c> will find 2 at ordinal 0 and 4 at
    /// 		ordinal 1 (if <c><i>numbers</i>[0]</c> is 0).
    /// 	</para>
    /// 	<para>Note also that the ordered index has no room for duplicates: <c>Enumerable.Range(0, 10).Where(x =&gt; x / 2 == 0)</c>
    /// 		will only yield 0 once. This is because of implementation limitations.
    /// 	</para>
    /// </remarks>
    internal sealed class OrderedSelectionListView<T> : SelectionView<T>
    {
        /// <summary>
        /// Being a constant false, every trace call in this class writes nothing.
        /// </summary>
        private const bool Tracing = false;

        /// <summary>
        /// Matching rows in source order; inserting into or removing from this list raises the
        /// RowChange events.
        /// </summary>
        private RowListWithEvents<T> _rows;
        private readonly bool _orderedMaintenance;

        protected override ICollection<ViewRow<T>> Rows {
            get { return _rows; }
        }

        public override ViewOrder Order {
            get { return ViewOrder.Preserved; }
        }

        /// <summary>
        /// Dropping order turns this view into the hash-set selection with the same predicate.
        /// </summary>
        internal override ViewImpl<T> DestroyOrder() {
            return new SelectionSetView<T>(ViewArgs.DestroyOrder(), _predicate);
        }

        public override ViewType Type {
            get { return ViewType.List; }
        }

        public OrderedSelectionListView(UnaryViewArguments<T> args, Function<T, bool> predicate, bool orderedMaintenance) : base(args, predicate) {
            if(!orderedMaintenance)
                throw new NotImplementedException();
            _orderedMaintenance = orderedMaintenance;
        }

        protected override void Initialize() {
            // Source ordinals must be on first, because every handler here positions rows by the
            // ordinal carried in the source change.
            Source.View.EnableItemOrdinals();
            _rows = new RowListWithEvents<T>(OnChanged, Source.View.Count);
            // The mirror starts as a copy of all source rows in enumeration order.
            _simultaneousList = new List<ViewRow<T>>(Source.View);
            base.Initialize();
        }

        protected override SelectionView<T> Clone(UnaryViewArguments<T> args, Function<T, bool> predicate) {
            return new OrderedSelectionListView<T>(args, predicate, _orderedMaintenance);
        }

        public override int IndexOf(ViewRow<T> row) {
            return _rows.IndexOf(row);
        }

        /// <summary>
        /// Clear(false) and Add(row, false) refill without per-row events; the mirror's capacity
        /// only grows, so its storage is reused across rebuilds.
        /// </summary>
        protected override void RebuildCore() {
            _rows.Clear(false);
            _simultaneousList.Clear();
            _simultaneousList.Capacity = System.Math.Max(_simultaneousList.Capacity, Source.View.Count);
            foreach(var row in Source.View) {
                if(DoesItemSatisfy(row.Item))
                    _rows.Add(row, false);
                _simultaneousList.Add(row);
            }
        }

        /// <summary>
        /// One entry per source row, in source order, kept in step with source additions and
        /// removals; used to find which matching row precedes a given source position.
        /// </summary>
        List<ViewRow<T>> _simultaneousList;

        /// <summary>
        /// Source additions always update the mirror; edits call the private overload with false
        /// because the edited row is already in it.
        /// </summary>
        protected override void ProcessAddition(ViewRow<T> row, int realOrdinal) {
            ProcessAddition(row, realOrdinal, true);
        }

        private void ProcessAddition(ViewRow<T> row, int realOrdinal, bool syncSimultaneousList) {
            if(syncSimultaneousList) {
                Trace.WriteLineIf(Tracing, "Sync _simultaneousList. Adding: {0}", row);
                _simultaneousList.Insert(realOrdinal, row);
            }
            // A row failing the predicate stays in the mirror but is not inserted, unless the view
            // is adding a new item, which is kept regardless.
            if(!IsAddingNew && !DoesItemSatisfy(row.Item))
                return;

            Trace.WriteLineIf(Tracing, "Item = {0}, Ordinal = {1}", row, realOrdinal);
            if(!DeferredMaintenance && realOrdinal < 0 || realOrdinal > _simultaneousList.Count)
                throw new InvalidOperationException(EMLiveViews.View_InvalidOrdinalInOrderedView.InvariantFormat(this, realOrdinal, row, RowChangeType.Add));

            // Target index in _rows: 0 when the row is first in the source or nothing matches yet;
            // the end when it is last in the mirror; otherwise just after the nearest earlier
            // matching row. Example: mirror [a,b,c,d] with rows [a,c]; x added at source ordinal 2
            // makes the mirror [a,b,x,c,d], the search skips b and finds a at 0, so x is inserted
            // at 1, giving [a,x,c].
            int ordinal;
            if(realOrdinal == 0 || _rows._size == 0) {
                Trace.WriteLineIf(Tracing, "First item");
                ordinal = 0;
            } else if(realOrdinal >= _simultaneousList.Count - 1) {
                Trace.WriteLineIf(Tracing, "Last item");
                ordinal = Count;
            } else {
                Trace.WriteLineIf(Tracing, "Searching for correct position...");
                ordinal = GetPrevNotFilteredRow(realOrdinal) + 1;
            }

            _rows.Insert(ordinal, row);
        }

        /// <summary>
        /// Walks the mirror backward from just before realOrdinal and returns the _rows index of
        /// the first earlier source row found in _rows, or -1 if none is. Each lookup starts at
        /// most at i, because _rows is a subsequence of the source, so a row's index there never
        /// exceeds its source index.
        /// </summary>
        private int GetPrevNotFilteredRow(int realOrdinal) {
            Trace.WriteLineIf(Tracing, "Searching for previous filtered item starting from realOrdinal {0}", realOrdinal);
            for(int i = realOrdinal - 1; i >= 0; i--) {
                var row = _rows.LastIndexOf(_simultaneousList[i], System.Math.Min(i, _rows.Count - 1));
                if(row != -1)
                    return row;
            }
            return -1;
        }

        /// <summary>
        /// An edit can move a row into or out of the filter: entering inserts it without touching
        /// the mirror, leaving removes it with its current item as old item, and staying forwards
        /// the change with the ordinal rewritten to the row's index in _rows.
        /// </summary>
        protected override void ProcessEdit(RowChange<T> change) {
            int realOrdinal = change.Ordinal;
            ViewRow<T> row = change.Row;
            int ordinal = FindModifiedRow(row, realOrdinal);
            bool existsOld = ordinal != -1;
            bool existsNew = DoesItemSatisfy(row.Item);
            if(!existsOld && existsNew) {
                ProcessAddition(row, realOrdinal, false);
            } else if(existsOld && !existsNew) {
                if(ordinal == -1)
                    ordinal = FindModifiedRow(row, realOrdinal);
                _rows.RemoveAt(ordinal, change.Row.Item);
            } else if(existsNew) {
                // Without item ordinals the change is forwarded with its source ordinal untouched.
                if(!_provideItemOrdinals) {
                    OnChanged(change);
                    return;
                }
                if(ordinal == -1) {
                    if(!DeferredMaintenance && (realOrdinal < 0 || realOrdinal >= Source.View.Count))
                        throw new InvalidOperationException(EMLiveViews.View_InvalidOrdinalInOrderedView.InvariantFormat(this, realOrdinal, change, RowChangeType.Modify));

                    if(realOrdinal >= _rows.Count)
                        realOrdinal = _rows.Count - 1;
                    ordinal = _rows.LastIndexOf(row, realOrdinal);
                    if(ordinal == -1)
                        throw new InvalidOperationException(EMCommon.ObservableSource_ItemWasNotAdded.InvariantFormat(change));
                }
                change = change.WithOrdinal(ordinal);
                OnChanged(change);
            }
        }

        /// <summary>
        /// Searches _rows backward from the source ordinal, capped at the last index, over ordinal
        /// + 1 entries, which covers the whole prefix by the subsequence rule. Returns -1 when
        /// _rows is empty or the row is absent.
        /// </summary>
        private int FindModifiedRow(ViewRow<T> row, int realOrdinal) {
            if(_rows._size == 0)
                return -1;
            if(!DeferredMaintenance && (realOrdinal < 0 || realOrdinal >= Source.View.Count))
                throw new InvalidOperationException(EMLiveViews.View_InvalidOrdinalInOrderedView.InvariantFormat(this, realOrdinal, row, RowChangeType.Remove));
            var ordinal = realOrdinal;
            if(ordinal >= _rows.Count)
                ordinal = _rows.Count - 1;
            return _rows.LastIndexOf(row, ordinal, ordinal + 1);
        }

        /// <summary>
        /// The mirror entry goes first, at the source ordinal. The row is then found in _rows by
        /// the same capped backward search and removed with oldItem, so the Remove event carries
        /// it.
        /// </summary>
        protected override void ProcessRemove(ViewRow<T> row, T oldItem, int realOrdinal) {
            Trace.WriteLineIf(Tracing, "Removing {0} @ {1} from simultaneousList", row, realOrdinal);
            _simultaneousList.RemoveAt(realOrdinal);

            Trace.WriteLineIf(Tracing, "Item = {0}, Ordinal = {1}", row, realOrdinal);
            if(!DeferredMaintenance && (realOrdinal < 0 || realOrdinal > _simultaneousList.Count))
                throw new InvalidOperationException(EMLiveViews.View_InvalidOrdinalInOrderedView.InvariantFormat(this, realOrdinal, row, RowChangeType.Remove));

            // With nothing matching there is nothing to remove, but the mirror update above still
            // had to happen.
            if(_rows._size == 0)
                return;
            if(realOrdinal >= _rows._size)
                realOrdinal = _rows._size - 1;
            int ordinal = _rows.LastIndexOf(row, realOrdinal);
            if(ordinal >= 0)
                _rows.RemoveAt(ordinal, oldItem);
        }

        public override ViewRow<T> this[int ordinal] {
            get { return _rows[ordinal]; }
        }
    }
}
