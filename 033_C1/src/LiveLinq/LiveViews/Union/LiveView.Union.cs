using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using C1.LiveLinq.Optimization.LogicalOperators;

namespace C1.LiveLinq.LiveViews.Union
{
    /// <summary>
    /// ViewBase for Concat or Union for Lists.
    /// </summary>
    /// <typeparam name="T">The type of the view elements.</typeparam>
    internal class ConcatListView<T> : ConcatView<T>
    {
        /// <summary>
        /// Fixed at construction; Clone passes it on, so a cloned view keeps the same ordering
        /// mode.
        /// </summary>
        private readonly bool _preserveOriginalOrder;
        private RowListWithEvents<ViewRow<T>, T> _rows;
        /// <summary>
        /// Number of leading entries in _rows that come from the outer view. Inner rows start at
        /// this index, so it must track every outer add and remove.
        /// </summary>
        private int _outerRowCount;

        /// <summary>
        /// Order is preserved only when both sources preserve order and both can report item
        /// ordinals; if either fails, the view falls back to appending.
        /// </summary>
        private static bool ShouldPreserveOrder(ViewImpl<T> first, ViewImpl<T> second)
        {
            return first.OrderForNewOperators == ViewOrder.Preserved
                && second.OrderForNewOperators == ViewOrder.Preserved
                && first.SupportsItemOrdinals
                && second.SupportsItemOrdinals;
        }

        public ConcatListView(BinaryViewArgs<T, T> args)
            : this(args, ShouldPreserveOrder(args.Outer.View, args.Inner.View))
        {
        }

        public ConcatListView(BinaryViewArgs<T, T> args, bool preserveOrder) : base(args)
        {
            _preserveOriginalOrder = preserveOrder;

            // We need id's matching only if we are enumerating the in source order,
            // so we do this test before initializing _rows.
            if (preserveOrder)
            {
                PrepareForOriginalOrder(args.Outer.View);
                PrepareForOriginalOrder(args.Inner.View);
            }
        }

        /// <summary>
        /// Prepares the specified view for allowing the concatenated view to preserve the order from
        /// the original views.
        /// </summary>
        /// <param name="view">The view where we need to enable item ordinals.</param>
        private static void PrepareForOriginalOrder(ViewImpl<T> view)
        {
            view.EnableItemOrdinals();
        }

        /// <summary>
        /// _rows is sized for both sources up front and raises its events through OnChanged.
        /// </summary>
        protected override void Initialize()
        {
            _rows = new RowListWithEvents<ViewRow<T>, T>(
                OnChanged, Outer.View.Count + Inner.View.Count);

            // Let the source views maintain their item ordinal lists.
            if (_first.SupportsItemOrdinals)
                _first.EnableItemOrdinals();
            if(_second.SupportsItemOrdinals)
                _second.EnableItemOrdinals();
            
            // Base initialization runs last, after _rows exists, because it may rebuild the view.
            base.Initialize();
        }

        /// <summary>
        /// An order-preserving view recomputes the choice from the new sources, so a clone over
        /// unordered sources drops to appending. A non-preserving view always stays non-preserving.
        /// </summary>
        protected override BinaryView<T, T, T> Clone(BinaryViewArgs<T, T> args)
        {
            return _preserveOriginalOrder
                       ? new ConcatListView<T>(args)
                       : new ConcatListView<T>(args, false);
        }

        public override ViewType Type
        {
            get { return ViewType.List; }
        }

        public override ViewOrder Order
        {
            get { return _preserveOriginalOrder ? ViewOrder.Preserved : ViewOrder.NotPreserved; }
        }

        /// <summary>
        /// Outer rows are loaded first and then inner rows, so that indexes [0, _outerRowCount) are
        /// outer rows and the rest are inner rows. No events are raised during a rebuild.
        /// </summary>
        protected override void RebuildCore()
        {
            _rows.Clear(false);
            _rows.EnsureCapacity(Outer.View.Count + Inner.View.Count);

            // Setup initial row count from outer view.
            _outerRowCount = Outer.View.Count;

            foreach (var row in Outer.View)
                _rows.Add(row, raiseEvents: false);

            foreach (var row in Inner.View)
                _rows.Add(row, raiseEvents: false);
        }

        protected override IEnumerator<ViewRow<T>> GetEnumeratorCore()
        {
            return _rows.GetRowEnumerator();
        }

        public override ViewRow<T> this[int ordinal]
        {
            get { return _rows[ordinal]; }
        }

        protected override int GetCount()
        {
            return _rows.Count;
        }

        private void ProcessChange(RowChange<T> change)
        {
            var row = change.Row;
            
            // Source ordinals can differ from the position in the backing list, for example when
            // order is not preserved. For anything other than an add, the ordinal is realigned by
            // looking the row up.
            if (change.Type != RowChangeType.Add)
            {
                // Update the ordinal of the change in case it does not point to the row
                // in the backing list.
                if (!_rows.SameItem(row, change.Ordinal))
                    change = change.WithOrdinal(_rows.IndexOf(row));
            }

            switch (change.Type)
            {
                case RowChangeType.Add:
                    _rows.Insert(change.Ordinal, row, true);
                    break;
                case RowChangeType.Modify:
                case RowChangeType.Replace:
                    OnChanged(change);
                    break;
                case RowChangeType.Remove:
                    _rows.RemoveAt(change.Ordinal, change.AlternativeItem);
                    break;
                default:
                    // Reset is not handled here; MaintainFromLogs turns a reset into a full
                    // Rebuild before any change reaches this method.
                    throw new ArgumentOutOfRangeException("changeType");
            }
        }

        /// <summary>
        /// When order is preserved, the source ordinal is used as is, since outer rows sit at the
        /// front. Otherwise an add goes to the end of the outer block.
        /// </summary>
        private void ProcessOuterChanged(RowChange<T> change)
        {
            if (_preserveOriginalOrder)
                ValidateSourceOrdinal(change.Ordinal, _outerRowCount, change);
            else
                if (change.Type == RowChangeType.Add)
                    change = change.WithOrdinal(_outerRowCount);

            // The count is updated after the change is applied, because inner ordinals are offset
            // by the count as it was before this change.
            ProcessChange(change);

            // Keep track of the source count for the _outer_ only.
            if (change.Type == RowChangeType.Add)
                ++_outerRowCount;
            else
                if (change.Type == RowChangeType.Remove)
                    --_outerRowCount;
        }

        /// <summary>
        /// Inner changes are shifted by the outer count. For example, with 3 outer rows, inner
        /// ordinal 2 becomes backing index 5.
        /// </summary>
        private void ProcessInnerChanged(RowChange<T> change)
        {
            // Given the row indexes of the changes for the inner row, calculate the 
            // row indexes that they will have when they are concatenated.
            if (_preserveOriginalOrder)
            {
                var sourceOrdinal = change.Ordinal;

                // When we are keeping the original order only, we change the ordinals to reflect the 
                // position they have in the concatenated source stream.
                change = change.WithOrdinal(change.Ordinal + _outerRowCount);

                // Ensure that the inner view has not changed out of sync with this view. 
                var sourceRowCount = _rows.Count - _outerRowCount;
                // The inner row count is derived as the total minus the outer rows, because inner
                // changes are not counted separately.
                ValidateSourceOrdinal(sourceOrdinal, sourceRowCount, change);
            }
            else 
                if (change.Type == RowChangeType.Add)
                // When we are not preserving the original order, it does not make sense 
                // to emit changes with rows indexes which it does not truly have. 
                // Instead we just give the elements their physical positions in the resulting
                // backing list.
                change = change.WithOrdinal(_rows.Count);
            else 
                change = change.WithOrdinal(-1);


            ProcessChange(change);
        }  

        /// <summary>
        /// An add may use an ordinal equal to the count, meaning append at the end. A modify or
        /// remove needs an ordinal below the count, and the row at that position must match. A
        /// negative ordinal always fails.
        /// </summary>
        private void ValidateSourceOrdinal(int sourceOrdinal, int sourceRowCount, RowChange<T> change)
        {
            // For add, ordinal might be out of bounds, if the index is the end because the source lost the last element
            // for modify/remove, both backing index and index in the view must be valid lists.
            bool isOk = sourceOrdinal >= 0;
            if (isOk) // Verify for negative first since explicitly arranged negative ordinals are in use.
            {
                if (change.Type == RowChangeType.Add)
                    isOk = sourceOrdinal <= sourceRowCount;
                else isOk = sourceOrdinal < sourceRowCount
                            && _rows[change.Ordinal] == change.Row;
            }
            if (!isOk)
                throw new InvalidOperationException(EMLiveViews.View_InvalidOrdinalInOrderedView.InvariantFormat(this, sourceOrdinal, change, change.Type));
        }

        /// <summary>
        /// Logs are requested with ordering only when order is preserved. Outer changes must be
        /// applied before inner ones, because inner offsets depend on _outerRowCount.
        /// </summary>
        internal override bool MaintainFromLogs()
        {
            // Request source logs for source being maintained in original order.
            var outerLogs = Outer.GetChanges(_preserveOriginalOrder);
            var innerLogs = Inner.GetChanges(_preserveOriginalOrder);

            // First check if we need to rebuild since source sets sometimes are difficult to apply event outside a rebuild.
            if ((outerLogs != null && outerLogs.IsReset)
                || (innerLogs != null && innerLogs.IsReset))
            {
                Rebuild();
                return true;
            }

            // Brute-force approach, just apply change to the outer and then the inner view
            if (outerLogs != null)
                foreach (var change in outerLogs)
                    ProcessOuterChanged(change);

            if (innerLogs != null)
                foreach (var change in innerLogs)
                    ProcessInnerChanged(change);

            // Returning true reports that the view was rebuilt; false means the changes were
            // applied incrementally.
            return false;
        }

        protected override void ProcessLogs(ChangeMap<T> outerChanges, ChangeMap<T> innerChanges)
        {
            // N/A - We override MaintainFromLogs and use a different model
        }
    }


    /// <summary>
    /// ViewBase for Concat.
    /// </summary>
    /// <typeparam name="T">The type of the view elements.</typeparam>
    internal class ConcatSetView<T> : ConcatView<T>
    {
        /// <summary>
        /// Ordering is dropped from the arguments, because this view only streams the outer rows
        /// and then the inner rows, without keeping its own list.
        /// </summary>
        public ConcatSetView(BinaryViewArgs<T, T> args)
            : base(args.DestroyOrder())
        {
        }

        protected override BinaryView<T, T, T> Clone(BinaryViewArgs<T, T> args)
        {
            return new ConcatSetView<T>(args);
        }

        public override ViewType Type
        {
            get { return ViewType.Set; }
        }

        internal override bool KeepsOwnRowCollection
        {
            get { return false; }
        }

        /// <summary>
        /// Nothing to rebuild: this view stores no rows and enumerates the sources directly.
        /// </summary>
        protected override void RebuildCore()
        {
        }

        protected override IEnumerator<ViewRow<T>> GetEnumeratorCore()
        {
            foreach (var row in Outer.View)
                yield return row;

            foreach (var row in Inner.View)
                yield return row;
        }

        /// <summary>
        /// Changes are forwarded without ordinal adjustment, because a set view has no positions.
        /// </summary>
        protected override void ProcessLogs(ChangeMap<T> outerChanges, ChangeMap<T> innerChanges)
        {
            if (outerChanges != null)
                foreach (var change in outerChanges.AsRowChanges())
                    OnChanged((RowChange<T>)change);

            if (innerChanges != null)
                foreach (var change in innerChanges.AsRowChanges())
                    OnChanged((RowChange<T>)change);
        }
    }
}
