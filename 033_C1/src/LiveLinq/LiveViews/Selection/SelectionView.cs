/*
 * Base for the filtering views. It holds the predicate, tests items through DoesItemSatisfy, and
 * routes each change in a source log to the subclass's ProcessAddition, ProcessEdit or
 * ProcessRemove, which maintain Rows and raise events. Count and enumeration come straight from
 * Rows. Modify or Replace on a pinned row bypasses the filter: the change is forwarded only if the
 * row is present, with its ordinal corrected. A rebuild refills Rows from the source with event
 * raising switched off where Rows supports it.
 */
namespace C1.LiveLinq.LiveViews.Selection
{
    using C1.LiveLinq.DataStructures;
    using C1.LiveLinq.Optimization.LogicalOperators;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Trace = C1.LiveLinq.Trace;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Linq.Expressions;
    using C1.LiveLinq.Expressions;

    /// <summary>Provides an <b>ILiveView</b> implementation for the <b>C1.LiveLinq.LiveQueryable.Where</b> operator. See also the MSDN documentation for the <b>Where</b> operator.</summary>
    internal abstract class SelectionView<T> : UnaryView<T, T>
    {
        private static readonly bool Tracing = Trace.IsEnabledFor(typeof(SelectionView<>));

        protected readonly Function<T, bool> _predicate;
        /// <summary>
        /// Set to the same function as _predicate; read only to name the predicate in the error
        /// message.
        /// </summary>
        protected readonly Function<T, bool> _originalPredicate;

        public override OperatorType OpType {
            get { return OperatorType.Selection; }
        }

        /// <summary>
        /// Rows pass through from the source unchanged, so this view creates no row objects of its
        /// own.
        /// </summary>
        internal override bool ProducesNewRows {
            get { return false; }
        }

        protected abstract ICollection<ViewRow<T>> Rows { get; }

        /// <summary>
        /// A filtered view holds only source rows, so the source can answer this.
        /// </summary>
        protected override bool HasRowsOfCore(ViewImpl<T> view) {
            return Source.View.HasRowsOf(view);
        }

        protected abstract SelectionView<T> Clone(UnaryViewArguments<T> args, Function<T, bool> predicate);

        protected abstract void ProcessRemove(ViewRow<T> row, T oldItem, int realOrdinal);
        protected abstract void ProcessEdit(RowChange<T> change);
        protected abstract void ProcessAddition(ViewRow<T> row, int ordinal);

        protected sealed override int GetCount() {
            return Rows.Count;
        }

        protected SelectionView(UnaryViewArguments<T> args, Function<T, bool> predicate) : base(args) {
            _originalPredicate = predicate;
            _predicate = predicate;
        }

        /// <summary>
        /// Any exception from the predicate is rethrown as InvalidOperationException naming the
        /// predicate, with the original kept as inner exception.
        /// </summary>
        protected bool DoesItemSatisfy(T item) {
            try {
                return _predicate.Invoke(item);
            } catch(Exception ex) {
                throw new InvalidOperationException(EMCommon.Exception_InPredicate.InvariantFormat(_originalPredicate), ex);
            }
        }

        /// <summary>
        /// Cloning for new arguments keeps the current predicate.
        /// </summary>
        protected sealed override UnaryView<T, T> Clone(UnaryViewArguments<T> args) {
            return Clone(args, _predicate);
        }

        /// <summary>
        /// Events are switched off for the refill and restored in finally, so a throwing predicate
        /// cannot leave Rows with events disabled.
        /// </summary>
        protected override void RebuildCore() {
            var writeable = Rows as IWithEvents;
            if(writeable != null) writeable.DefaultRaiseEvents = false;
            try {
                Rows.Clear();
                foreach(var row in Source.View) {
                    if(DoesItemSatisfy(row.Item))
                        Rows.Add(row);
                }
            } finally {
                if(writeable != null) writeable.DefaultRaiseEvents = true;
            }
        }

        protected sealed override IEnumerator<ViewRow<T>> GetEnumeratorCore() {
            return Rows.GetEnumerator();
        }

        /// <summary>
        /// Modify and Replace are handled alike. A pinned row skips the predicate, so it stays in
        /// or out as before.
        /// </summary>
        private void ProcessChange(RowChange<T> change) {
            ViewRow<T> row = change.Row;
            switch(change.Type) {
                case RowChangeType.Add:
                    ProcessAddition(row, change.Ordinal);
                    break;
                case RowChangeType.Modify:
                case RowChangeType.Replace:
                    if(!change.Row.IsPinned)
                        ProcessEdit(change);
                    else if(Contains(change.Row)) {
                        FixOrdinal(ref change);
                        OnChanged(change);
                    }
                    break;
                case RowChangeType.Remove:
                    ProcessRemove(row, change.AlternativeItem, change.Ordinal);
                    break;
            }
        }

        /// <summary>
        /// With ordinals provided, the row's index in this view replaces the source ordinal, which
        /// counts filtered-out rows too. Example: source [a,b,c] with b filtered out; c at source
        /// ordinal 2 is reported at ordinal 1.
        /// </summary>
        private void FixOrdinal(ref RowChange<T> change) {
            if(!_provideItemOrdinals)
                return;
            int ordinal = IndexOf(change.Row);
            if(ordinal != change.Ordinal)
                change = change.WithOrdinal(ordinal);
        }

        /// <summary>
        /// Changes are applied one at a time in log order.
        /// </summary>
        protected override void ProcessLog(SourceChanges<T> changes) {
            Trace.WriteLineIf(Tracing, "Start processing change log. Change count: {0}", changes.Count);
            Trace.IncrementIndent();
            foreach(var change in changes)
                ProcessChange(change);
            Trace.WriteLineIf(Tracing, "------- Change log processed");
            Trace.DecrementIndent();
        }

        /// <summary>
        /// The predicate's expression is added to the base's list under key 0.
        /// </summary>
        protected override List<KeyValuePair<int?, LambdaExpression>> GetUsedExpressions() {
            var expressions = base.GetUsedExpressions();
            expressions.Add(0, _predicate.Expression);
            return expressions;
        }
    }
}
