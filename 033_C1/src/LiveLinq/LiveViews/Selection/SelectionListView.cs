/*
 * Filters a source view into a list whose order follows arrival, not the source. Matching rows are
 * appended to _rows, which raises events through OnChanged. With orderedRebuild false the
 * arguments lose their order and Order reports NotPreserved. With it true the source order is
 * kept, so a rebuild fills the list in source order; Order reports only PartiallyPreserved,
 * because later additions still append at the end.
 */
namespace C1.LiveLinq.LiveViews.Selection
{
    using C1.LiveLinq.DataStructures;
    using C1.LiveLinq.Expressions;
    using C1.LiveLinq.Optimization.LogicalOperators;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Implements non-ordered <see cref="ILiveView{T}"/> for Selection operator.
    /// </summary>
    internal sealed class SelectionListView<T> : SelectionView<T> {
        private readonly bool _orderedRebuild;

        private RowListWithEvents<T> _rows;
        protected override ICollection<ViewRow<T>> Rows {
            get { return _rows; }
        }

        public override ViewOrder Order {
            get { return _orderedRebuild ? ViewOrder.PartiallyPreserved : ViewOrder.NotPreserved; }
        }
        public override ViewType Type {
            get { return ViewType.List; }
        }

        public SelectionListView(UnaryViewArguments<T> args, Function<T, bool> predicate, bool orderedRebuild) : base(orderedRebuild ? args : args.DestroyOrder(), predicate) {
            _orderedRebuild = orderedRebuild;
        }

        protected override void Initialize() {
            _rows = new RowListWithEvents<T>(OnChanged, Source.View.Count);
            base.Initialize();
        }

        protected override SelectionView<T> Clone(UnaryViewArguments<T> args, Function<T, bool> predicate) {
            return new SelectionListView<T>(args, predicate, _orderedRebuild);
        }

        public override int IndexOf(ViewRow<T> row) {
            return _rows.IndexOf(row);
        }

        /// <summary>
        /// The source ordinal is ignored; the row is appended. A row being added as new is kept
        /// even if it fails the predicate.
        /// </summary>
        protected override void ProcessAddition(ViewRow<T> row, int ordinal) {
            if(IsAddingNew || DoesItemSatisfy(row.Item))
                _rows.Add(row);
        }

        /// <summary>
        /// The row is located by a linear IndexOf. It is then inserted, removed with its current
        /// item as old item, or its change is forwarded with the ordinal replaced by its list
        /// index.
        /// </summary>
        protected override void ProcessEdit(RowChange<T> change) {
            ViewRow<T> row = change.Row;
            int realOrdinal = change.Ordinal;
            int ordinal = _rows.IndexOf(row);
            bool existsOld = ordinal != -1;
            bool existsNew = DoesItemSatisfy(row.Item);
            if(!existsOld && existsNew) {
                ProcessAddition(row, realOrdinal);
            } else if(existsOld && !existsNew) {
                _rows.RemoveAt(ordinal, change.Row.Item);
            } else if(existsNew) {
                change = change.WithOrdinal(ordinal);
                OnChanged(change);
            }
        }

        protected override void ProcessRemove(ViewRow<T> row, T oldItem, int realOrdinal) {
            int ordinal;
            // When SameItem accepts the row at the source ordinal, that index is used directly;
            // otherwise a linear search finds it, and a row not in the list (-1) is ignored.
            if(_rows.SameItem(row, realOrdinal))
                ordinal = realOrdinal;
            else {
                ordinal = _rows.IndexOf(row);
            }

            if(ordinal >= 0)
                _rows.RemoveAt(ordinal, oldItem);
        }

        public override ViewRow<T> this[int ordinal] {
            get { return _rows[ordinal]; }
        }
    }
}
