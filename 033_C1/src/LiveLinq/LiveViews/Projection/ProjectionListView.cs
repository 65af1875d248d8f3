/*
 * Keeps a list of projected rows, one UnaryRow per source row, each holding the transformed item.
 * Source change logs are replayed one change at a time. With Preserved order, additions go in at
 * the source ordinal; otherwise they are appended. Edits and removals find their row by ordinal,
 * or, when order is not preserved, by scanning for the row's source row. A Reset rebuilds
 * everything. Initialize creates the list, and RebuildCore fills it from the source view.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using C1.LiveLinq.Collections;
using C1.LiveLinq.DataStructures;
using C1.LiveLinq.LiveViews.Transformation;
using C1.LiveLinq.Utils;

namespace C1.LiveLinq.LiveViews.Projection
{
	internal class ProjectionListView<TSource, TResult> : ProjectionView<TSource, TResult>
	{
		private RowListWithEvents<UnaryRow<TSource, TResult>, TResult> _rows;
		private readonly ViewOrder _order;

		public override ViewOrder Order
		{
			get { return _order; }
		}

		/// <summary>
		/// Drops ordering by switching to a set projection over an order-free source. The
		/// transformation is cloned because the ProjectionView constructor makes each new view the
		/// Owner of the transformation it gets.
		/// </summary>
		internal override ViewImpl<TResult> DestroyOrder()
		{
			return new ProjectionSetView<TSource, TResult>(ViewArgs.DestroyOrder(), _transformation.Clone());
		}

		public override ViewType Type
		{
			get { return ViewType.List; }
		}

		// If order does not matter, the order of the source does not matter either.
		internal static UnaryViewArguments<TSource> ConvertSourceForList(
			UnaryViewArguments<TSource> args, ViewOrder order)
		{
			// With NotPreserved, the source's own order is dropped too, because additions are then
			// appended and source ordinals are never used to place rows.
			if( order == ViewOrder.NotPreserved )
				args = args.DestroyOrder();
			return args;
		}

		public ProjectionListView(UnaryViewArguments<TSource> args, UnaryTransformation<TSource, TResult> transformation, ViewOrder order)
			: base(ConvertSourceForList(args, order), transformation)
		{
			_order = order;
		}

		#region Logic
		protected override void Initialize()
		{
			// Capacity starts at the source's current count, since each source row yields one
			// result row.
			_rows = new RowListWithEvents<UnaryRow<TSource, TResult>, TResult>(OnChanged, Source.View.Count);
			base.Initialize();
		}

		protected override UnaryView<TSource, TResult> Clone(UnaryViewArguments<TSource> args)
		{
			return new ProjectionListView<TSource, TResult>(args, _transformation.Clone(), _order);
		}

		protected override UnaryView<TSource, TResult2> Clone<TResult2>(UnaryTransformation<TSource, TResult2> transformation)
		{
			// Keeps this view's source arguments and order, but applies a transformation with
			// another result type.
			return new ProjectionListView<TSource, TResult2>(ViewArgs.Clone(), transformation, this.Order);
		}

		private int IndexOf(ViewRow<TSource> row)
		{
			// Tries the cached last-found position first, then scans linearly. A hit is cached in
			// _lastUsedItem for the next lookup, and -1 means the source row is not in the list.
			if( _rows._lastUsedItem >= 0 && _rows._lastUsedItem < Count
			    && row == _rows[_rows._lastUsedItem].Source )
				return _rows._lastUsedItem;

			for( var i = 0 ; i < _rows.Count ; i++ )
			{
				if( row == _rows[i].Source )
					return _rows._lastUsedItem = i;
			}
			return -1;
		}
		#endregion

		#region List access
		public override int IndexOf(ViewRow<TResult> row)
		{
			var unaryRow = row as UnaryRow<TSource, TResult>;
			// Rows of any other type can't belong to this view, so they give -1 without a search.
			return unaryRow != null ? _rows.IndexOf(unaryRow) : -1;
		}

		protected override IEnumerator<ViewRow<TResult>> GetEnumeratorCore()
		{
			return _rows.GetRowEnumerator();
		}

		protected override int GetCount()
		{
			return _rows.Count;
		}

		public override ViewRow<TResult> this[int ordinal]
		{
			get { return _rows[ordinal]; }
		}
		#endregion

		#region Processing Log
		protected override void ProcessLog(SourceChanges<TSource> changes)
		{
			var allChanges = changes;

			foreach( var change in allChanges )
				ProcessChange(change.Row, change.Type, change.Ordinal);
		}

		private void ProcessChange(ViewRow<TSource> row, RowChangeType changeType, int ordinal)
		{
			switch( changeType )
			{
			case RowChangeType.Add:
				ProcessAddition(row, ordinal);
				break;

			case RowChangeType.Modify:
				ProcessEdit(row, ordinal, true);
				break;

			case RowChangeType.Replace:
				ProcessEdit(row, ordinal, false);
				break;

			case RowChangeType.Remove:
				ProcessRemove(row, ordinal);
				break;

			case RowChangeType.Reset:
				Rebuild();
				break;

			default:
				throw new ArgumentOutOfRangeException("changeType");
			}
		}

		private void ProcessAddition(ViewRow<TSource> sourceRow, int ordinal)
		{
			// Ordinal is only checked when the order is preserved; with
			// NotPreserved it is ignored, because the row is appended.
			if( _order == ViewOrder.Preserved && (ordinal < 0 || ordinal > Count) )
			{
				throw new InvalidOperationException(StringExtensions.InvariantFormat(
					EMLiveViews.View_InvalidOrdinalInOrderedView, this, ordinal, sourceRow,
					RowChangeType.Add));
			}

			// The transformation runs once here, and the new row keeps a reference to its source
			// row, which FixOrdinal later compares against.
			var resultRow = CreateRow(
				sourceRow, _transformation.Transform(sourceRow.Item));

			// Example: with Count 3, ordinal 3 inserts at the end, while ordinal 4 was already
			// rejected above.
			if( _order == ViewOrder.Preserved )
				_rows.Insert(ordinal, resultRow);
			else
				_rows.Add(resultRow);
		}

		private void ProcessEdit(ViewRow<TSource> sourceRow, int ordinal, bool sourceItemModified)
		{
			ordinal = FixOrdinal(sourceRow, ordinal);
			UpdateRow(_rows[ordinal], ordinal, sourceItemModified);
		}

		private int FixOrdinal(ViewRow<TSource> sourceRow, int ordinal)
		{
			// When order is not preserved, the given ordinal says nothing about this list, so the
			// row is found by its source row, and an absent row throws.
			if( _order != ViewOrder.Preserved )
			{
				ordinal = IndexOf(sourceRow);
				if( ordinal == -1 )
					throw ExceptionBuilder.ItemIsNotAdded(sourceRow);
			}
			else if( ordinal < 0 || ordinal >= Count )
				throw new InvalidOperationException(StringExtensions.InvariantFormat(
					EMLiveViews.View_InvalidOrdinalInOrderedView, this, ordinal, sourceRow,
					RowChangeType.Modify));
			// Even an in-range ordinal must point at the same source row by reference. For
			// example, with Count 3, ordinal 3 already failed above, and ordinal 1 holding another
			// source row fails here.
			if( !ReferenceEquals(_rows[ordinal].Source, sourceRow) )
				throw new InvalidOperationException(StringExtensions.InvariantFormat(
					EMLiveViews.View_InvalidOrdinalInOrderedView, this, ordinal, sourceRow,
					RowChangeType.Modify));
			return ordinal;
		}

		private void ProcessRemove(ViewRow<TSource> sourceRow, int ordinal)
		{
			Trace.WriteLineIf(Tracing, "Source row removed: {0}", sourceRow);
			ordinal = FixOrdinal(sourceRow, ordinal);
			ViewRow<TResult> row = _rows[ordinal];
			Trace.WriteLineIf(Tracing, "Removing result row {0}", row);
			((ListWithEventsBase<UnaryRow<TSource, TResult>, RowChange<TResult>>)_rows).RemoveAt(ordinal, false);
			// The removal is reported here with the row and the index it had before it was
			// removed.
			OnChanged(row, RowChangeType.Remove, ordinal);
		}

		protected override void RebuildCore()
		{
			// Every result row is recreated from the source's current items, in the source's
			// enumeration order.
			_rows.Clear(false);
			foreach( var row in Source.View )
				_rows.Add(CreateRow(row), false);
		}
		#endregion

		#region Transformations
		public override void ProcessResultSelectorChanged()
		{
			// Reapplies the changed selector to each row, passing the row's current index as its
			// ordinal and false, since the source item itself did not change.
			for( var i = 0 ; i < this._rows.Count ; i++ )
			{
				UpdateRow(_rows[i], i, false);
			}
		}
		#endregion

		private static readonly bool Tracing = Trace.IsEnabledFor(typeof(ProjectionListView<,>));
	}
}
