/*
 * Keeps one aggregate value current over a live source view. Each row is passed through a
 * selector, and the selected image is folded into an accumulator with an add function; a remove
 * function undoes rows when it can. Each source row's image is kept in a dictionary, so that a
 * later Remove or Modify subtracts exactly the image that was added. Changes arrive through
 * ProcessLog. Adds and undoable removes adjust the accumulator incrementally, while a reset or a
 * remove that cannot be undone triggers RebuildCore. RebuildCore re-seeds through
 * BeforeAccumulationSteps and folds every row again. The result is exposed as a single
 * AggregationRow whose Item is the result selector applied to the accumulator.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.LiveViews.Aggregation
{
    internal abstract class AggregationViewImpl<TSource, TSourceImage, TAccumulate, TResult>
        : AggregationViewImpl<TSource, TResult>
    {
        /// <summary>
        /// Held only until Initialize checks that the source can be maintained; it is then set to
        /// null.
        /// </summary>
        ViewImpl<TSource> _originalSource;
        TAccumulate _accumulator;
        /// <summary>
        /// Maps each accumulated source row to the image that was added for it. It is used to undo
        /// that row, and its Add rejects a row that is already present.
        /// </summary>
        protected Dictionary<ViewRow<TSource>, TSourceImage> _accumulatedRows;
        AggregationRow _row;

        private readonly Function<TAccumulate, TSourceImage, TAccumulate> _funcAdd;
        private readonly Function<TAccumulate, TSourceImage, TAccumulate> _funcRemove;
        protected readonly Function<TAccumulate, TSourceImage, bool> _funcRemoveDefined;
        protected readonly Function<TSource, TSourceImage> _selector;
        protected readonly Function<TAccumulate, TResult> _resultSelector;

        protected Function<TAccumulate, TSourceImage, TAccumulate> RawFuncAdd
        {
            get { return _funcAdd; }
        }

        protected Function<TAccumulate, TSourceImage, TAccumulate> RawFuncRemove
        {
            get { return _funcRemove; }
        }

        /// <summary>
        /// True until a non-null image has been added, and true again once the last accumulated row
        /// is removed.
        /// </summary>
        bool _empty = true;
        /// <summary>
        /// Makes UpdateResult store and report the next result even if it equals the current one.
        /// It is set at construction, after a rebuild that changes emptiness, and on an add into an
        /// empty aggregate.
        /// </summary>
        bool _forceUpdateResult = true;

        protected AggregationViewImpl(ViewArgument<TSource> source,
            Function<TAccumulate, TSourceImage, TAccumulate> funcAdd,
            Function<TAccumulate, TSourceImage, TAccumulate> funcRemove,
            Function<TAccumulate, TSourceImage, bool> funcRemoveDefined,
            Function<TSource, TSourceImage> selector,
            Function<TAccumulate, TResult> resultSelector)
            : base(source)
        {
            _originalSource = source.View;

            _funcAdd = funcAdd;
            _funcRemove = funcRemove;
            _funcRemoveDefined = funcRemoveDefined;
            _selector = selector;
            _resultSelector = resultSelector;
        }

        protected override void Initialize()
        {
            // Aggregation needs its source to be maintainable so the value can be kept current;
            // otherwise initialization fails with an exception.
            if (_originalSource.CanMaintain())
            {
                _originalSource = null;

                _row = new AggregationRow(this);

                _accumulatedRows = new Dictionary<ViewRow<TSource>, TSourceImage>();
                base.Initialize();
                return;
            }
            else
                throw new InvalidOperationException(
                    EMLiveViews.AggregationView_CantBeMaintainedWithoutAttachView.InvariantFormat(this));
        }

        #region Logical Optimizations Details

        public override ViewOrder Order
        {
            get { return ViewOrder.NotPreserved; }
        }

        public override ViewOrder OrderForNewOperators
        {
            get { return ViewOrder.NotPreserved; }
        }

        public override ViewType Type
        {
            get { return ViewType.List; }
        }

        #endregion  // Logical Optimizations Details

        /// <summary>
        /// An aggregation view always has exactly one row, the result, whatever the size of the
        /// source.
        /// </summary>
        protected override int GetCount()
        {
            return 1;
        }

        /// <summary>
        /// Every ordinal returns the single result row; no range check is made.
        /// </summary>
        public override ViewRow<TResult> this[int ordinal]
        {
            get { return _row; }
        }

        protected override IEnumerator<ViewRow<TResult>> GetEnumeratorCore()
        {
            yield return _row;
        }

        /// <summary>
        /// The result row exposes no updatable item properties.
        /// </summary>
        public override void InitUpdaterProperties(UpdaterProperty[] properties)
        {
            MakeNonUpdatable(properties);
        }

        public override bool IsDeletedStateAvailable
        {
            get { return true; }
        }

        protected override ViewRowPropertyDescriptorCollection CreateRowPropertyCollection()
        {
            return CreatePropertyCollection(ItemProperties);
        }

        // Called after Init, overriden in specialized classes to search for more expressions (ResultSelector).
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "No.")]
        protected override List<KeyValuePair<int?, LambdaExpression>> GetUsedExpressions()
        {
            // The result selector, when present, is added under key 0 next to the expressions the
            // base reports.
            var res = base.GetUsedExpressions();
            if (_resultSelector != null)
                res.Add(0, _resultSelector.Expression);

            return res;
        }

        /// <summary>
        /// While this is false, every add and remove helper and the rebuild loop skip null items
        /// and null images, so nulls never reach the accumulator.
        /// </summary>
        internal virtual bool CanProcessNulls
        {
            get { return false; }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "No.")]
        public override TResult GetValue(bool allowExceptions = true)
        {
            Maintain(false);

            // Kinds that have no value for an empty source (IsEmptyAllowed false, as with no-seed
            // aggregation and average) throw here, or return default when the caller disallows
            // exceptions.
            if (_empty && !IsEmptyAllowed)
            {
                if (allowExceptions)
                    throw new InvalidOperationException(EMLiveViews.AggregationView_EmptySource.InvariantFormat(this));
                else
                    return default(TResult);

            }
            return _row.Item;
        }

        protected override void RebuildCore()
        {
            // reset accumulation
            _accumulatedRows.Clear();

            // Seeded views reset the accumulator to their seed here; no-seed views instead rely on
            // the first add replacing the accumulator while _empty is true.
            BeforeAccumulationSteps(ref _accumulator);
            // Remembering the old emptiness lets a rebuild that goes from empty to non-empty, or
            // back, force a result update even if the new value equals the old one.
            bool oldEmpty = _empty;
            _empty = true;

            // accumulate every row in source
            foreach (var row in Source.View)
            {
                // Every row is recorded in the row dictionary, but null rows are accumulated only
                // when nulls are processed.
                AddAccumulatedRow(row);
                if (row.Item != null || CanProcessNulls)
                {
                    AccumulationStep(ref _accumulator, row.Item, ref _empty);
                }
            }

            AfterAccumulationSteps(ref _accumulator, _empty);
            if (_empty != oldEmpty)
                _forceUpdateResult = true;

            // No event is raised here; after a rebuild, ProcessLog raises the replace event
            // itself.
            UpdateResult(false);
        }

        protected virtual bool IsEmptyAllowed
        {
            get { return true; }
        }

        protected virtual void BeforeAccumulationSteps(ref TAccumulate accumulator)
        {
        }

        protected virtual void AccumulationStep(ref TAccumulate accumulator, TSource sourceItem, ref bool empty)
        {
            accumulator = FuncAddSource(accumulator, sourceItem, ref empty);
        }

        protected virtual void AfterAccumulationSteps(ref TAccumulate accumulator, bool empty)
        {
        }

        /// <summary>
        /// Nulls are filtered at two levels: the source item before selection, and the selected
        /// image inside FuncAdd.
        /// </summary>
        protected virtual TAccumulate FuncAddSource(TAccumulate a, TSource sourceItem, ref bool empty)
        {
            if (sourceItem == null && !CanProcessNulls)
                return a;
            var x = _selector.Invoke(sourceItem);
            return FuncAdd(a, x, ref empty);
        }

        protected virtual TAccumulate FuncRemoveSource(TAccumulate a, TSource sourceItem)
        {
            if (sourceItem == null && !CanProcessNulls)
                return a;
            var x = _selector.Invoke(sourceItem);
            return FuncRemove(a, x);
        }

        /// <summary>
        /// A skipped null counts as removable, since nothing was added for it.
        /// </summary>
        protected virtual bool FuncRemoveDefinedSource(TAccumulate a, TSource sourceItem)
        {
            if (sourceItem == null && !CanProcessNulls)
                return true;
            var x = _selector.Invoke(sourceItem);
            return FuncRemoveDefined(a, x);
        }

        protected virtual TAccumulate FuncAdd(TAccumulate a, TSourceImage x, ref bool empty)
        {
            if (x == null && !CanProcessNulls)
                return a;
            
            // Only an image that is not skipped marks the accumulator as non-empty.
            empty = false;
            return _funcAdd.Invoke(a, x);
        }

        protected virtual TAccumulate FuncRemove(TAccumulate a, TSourceImage x)
        {
            if (x == null && !CanProcessNulls)
                return a;
            return _funcRemove.Invoke(a, x);
        }

        protected virtual bool FuncRemoveDefined(TAccumulate a, TSourceImage x)
        {
            if (x == null && !CanProcessNulls)
                return true;
            return _funcRemoveDefined.Invoke(a, x);
        }

        protected virtual TResult ResultSelector(TAccumulate a)
        {
            return _resultSelector.Invoke(a);
        }

        protected override void ProcessLog(SourceChanges<TSource> changes)
        {
            // Changes are applied in order. The first one that needs a rebuild recomputes from
            // scratch and ends the loop, because RebuildCore folds all rows of Source.View again.
            foreach (var change in changes)
            {
                if (ProcessChange(change))
                {
                    var oldItem = _row.Item;
                    RebuildCore();
                    // The UpdateResult inside RebuildCore ran without events, so the replace event
                    // is raised here when the value changed or the aggregate is now empty.
                    if (_empty || !_row.ItemIs(oldItem))
                        OnReplaced(_row, oldItem, 0);
                    return;
                }
            }

            // Incremental path: the result is recomputed once after all changes, and an event is
            // raised only if the value differs.
            UpdateResult();
        }

        // Returns true when rebuild is required:
        private bool ProcessChange(RowChange<TSource> change)
        {
            // Add never needs a rebuild; Modify and Replace are handled as a remove followed by an
            // add.
            switch (change.Type)
            {
                case RowChangeType.Reset:
                    return true;
                case RowChangeType.Add:
                    ProcessAdd(change.Row);
                    break;
                case RowChangeType.Modify:
                case RowChangeType.Replace:
                    return ProcessModify(change.Row);
                case RowChangeType.Remove:
                    return ProcessRemove(change.Row);
                default:
                    throw new ArgumentOutOfRangeException("changeType");
            }
            return false;
        }

        protected void UpdateResult()
        {
            UpdateResult(true);
        }

        protected void UpdateResult(bool raiseEvents)
        {
            var newVal = ResultSelector(_accumulator);
            // Unchanged values are not stored again unless the aggregate is empty or an update is
            // forced. Example for a sum: 5, then add 3 and remove 3, gives 5 again, so no event is
            // raised.
            if (!_empty && !_forceUpdateResult && _row.ItemIs(newVal))
                return;

            _forceUpdateResult = false;

            var oldItem = _row.Item;
            _row.Item = newVal;

            if (raiseEvents)
                OnReplaced(_row, oldItem, 0);
        }

        protected virtual void AddAccumulatedRow(ViewRow<TSource> row)
        {
            // When TSourceImage is TSource and a reference type, the selected image is passed
            // through ObjectCloning.Clone before it is stored; other images are stored as
            // selected.
            var clone = _selector.Invoke(row.Item);
            if (typeof(TSourceImage) == typeof(TSource) && !typeof(TSource).IsValueType)
                clone = ObjectCloning.Clone(clone);

            // Dictionary.Add throws ArgumentException for a row already present, and ProcessAdd
            // turns that into a duplicates-not-supported error.
            _accumulatedRows.Add(row, clone);
        }

        protected virtual bool RemoveAccumulatedRow(ViewRow<TSource> row, out TSourceImage x)
        {
            // Removing a row that was never added is an error, not a no-op.
            if (!_accumulatedRows.TryGetValue(row, out x))
                throw new InvalidOperationException(
                    EMCommon.ObservableSource_ItemWasNotAdded.InvariantFormat(row));

            _accumulatedRows.Remove(row);

            // Removing the last row returns the aggregate to the empty state, which GetValue and
            // UpdateResult then act on.
            if (_accumulatedRows.Count == 0)
                _empty = true;

            return true;
        }

        private void ProcessAdd(ViewRow<TSource> row)
        {
            // Adding into an empty aggregate forces the next UpdateResult to store and report the
            // value even if it looks unchanged.
            if (_empty)
                _forceUpdateResult = true;

            _accumulator = FuncAddSource(_accumulator, row.Item, ref _empty);
            try
            {
                AddAccumulatedRow(row);
            }
            catch (ArgumentException)
            {
                throw new InvalidOperationException(
                    EMLiveViews.LiveViews_DuplicatesNotSupported.InvariantFormat(row));
            }
        }

        private bool ProcessRemove(ViewRow<TSource> row)
        {
            TSourceImage x;
            // In this class RemoveAccumulatedRow either returns true or throws; the false branch
            // serves overrides.
            if (!RemoveAccumulatedRow(row, out x))
                return false;

            return ProcessRemove(x);
        }

        private bool ProcessRemove(TSourceImage x)
        {
            // A null image was never added to the accumulator unless nulls are processed, so there
            // is nothing to undo.
            if (x == null && !CanProcessNulls)
                return false;

            //Remove from accumulator - try undo
            bool defined = FuncRemoveDefined(_accumulator, x);
            if (!defined)
                return true; //Requires recalculation from scratch

            _accumulator = FuncRemove(_accumulator, x);
            return false;
        }

        private bool ProcessModify(ViewRow<TSource> row)
        {
            // Modify is undo then redo: the stored old image is removed, then the row's current
            // item is added and stored again. If the undo is not possible, a rebuild takes the
            // place of both steps.
            if (ProcessRemove(row))
                return true;

            ProcessAdd(row);
            return false;
        }

        /// <summary>
        /// The single result row; it has no update target and rejects deletion and editing.
        /// </summary>
        private class AggregationRow : ViewRow<TResult>
        {
            public AggregationRow(AggregationViewImpl<TSource, TSourceImage, TAccumulate, TResult> owner)
                : base(default(TResult), owner)
            {
            }

            internal override ViewRow GetUpdateTarget()
            {
                return null;
            }

            public override void Delete()
            {
                throw new NotSupportedException();
            }

            public override void EndEdit()
            {
                throw new NotSupportedException();
            }

            public override void CancelEdit()
            {
                throw new NotSupportedException();
            }
        }
    }
}
