/*
 * Presents a flattened set view in which every outer source row expands into the rows of its own
 * inner projection view. It keeps a running count of result rows so it does not recount on each
 * read. The count is adjusted in AddRows and ClearRows during a rebuild, in
 * ProcessCollectionChanged and ProcessRemoved when outer rows change, and in innerView_Changed
 * when an inner view reports a change. Rows created through AddNew live in a separate temporary
 * list. That list is enumerated after all inner rows, added on top of the count, and refreshed and
 * pruned after each maintenance pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Diagnostics;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews.Transformation;

namespace C1.LiveLinq.LiveViews.SelectMany
{
	internal sealed class ExpansionSetView<TSource, TCollection, TResult> : ExpansionView<TSource, TCollection, TResult>
	{
		/// <summary>
		/// Each closed generic type evaluates this once, but the check always uses the open generic
		/// definition, so every instantiation gets the same answer.
		/// </summary>
		private static readonly bool Tracing = Trace.IsEnabledFor(typeof(ExpansionSetView<,,>));
		/// <summary>
		/// Holds the total number of rows across all inner views and excludes the temporary new
		/// rows.
		/// </summary>
		private int _resultCount;
		/// <summary>
		/// Contains new rows, which were added to origin collection by its AddNew command 
		/// </summary>
		private TempNewRows<TResult> _tempNewRows;

		public ExpansionSetView(UnaryViewArguments<TSource> args, Function<TSource, IObservableSource<TCollection>> collectionSelector, BinaryTransformation<TSource, TCollection, TResult> transformation)
			: base(args, collectionSelector, transformation)
		{
			this._tempNewRows = new TempNewRows<TResult>(this);
		}

		protected override UnaryView<TSource, TResult> Clone(UnaryViewArguments<TSource> args)
		{
			return new ExpansionSetView<TSource, TCollection, TResult>(args, CollectionSelector, _transformation.Clone());
		}

		protected override UnaryView<TSource, TResult2> Clone<TResult2>(UnaryTransformation<TSource, TResult2> transformation)
		{
			// Only the argument-based and result-selector clones are supported for this view, so
			// this overload always throws.
			throw new InternalException();
		}

		internal override ViewImpl<TResult2> Clone<TResult2>(LambdaExpression resultSelector)
		{
			// The new lambda must take an outer item and a collection item. The collection
			// selector is kept and the view arguments are cloned.
			var selector = new Function<TSource, TCollection, TResult2>(resultSelector);
			var transformation = _transformation.Clone(selector);
			return new ExpansionSetView<TSource, TCollection, TResult2>(this.ViewArgs.Clone(), this.CollectionSelector, transformation);
		}

		public override ViewType Type
		{
			get { return ViewType.Set; }
		}

		protected override ResultView CreateInnerViewCore(ViewRow<TSource> outer, UnaryViewArguments<TCollection> args, UnaryTransformation<TCollection, TResult> transformation)
		{
			return new ResultView(this, outer, args, transformation);
		}

		protected sealed override void MaintainInnerViews(ChangeMap<TSource> except)
		{
			base.MaintainInnerViews(except);
			// New rows are refreshed only after the inner views have been maintained.
			MaintainNewRows();
		}

		void MaintainNewRows()
		{
			foreach (var row in _tempNewRows)
			{
				// Each pending new row goes through the transformation's UpdateRow with -1 as its
				// position. Afterwards, rows whose sources have detached are dropped.
				_transformation.UpdateRow(row, -1, true, false);
			}

			_tempNewRows.RemoveRowsWithDetachedSources();
		}

		protected override void AddNewCore(ItemAddingOutput output)
		{
			// Maintenance is deferred until the using block ends, so the outer AddNew and the
			// registration of the temporary row complete before a maintenance pass runs.
			using (DeferMaintenance())
			{
				// Takes the first row returned by the source's AddNew as the outer row; First
				// throws if no row comes back.
				var outerSource = Source.View.AddNewOpInternal(output).Cast<ViewRow<TSource>>().First();
				// No inner item exists yet, so the result is built from the default collection
				// value and the row gets a null inner row.
				var result = _transformation.Transform(outerSource.Item, default(TCollection));
				var newResultRow = new ResultRow(outerSource, null, result, this);
				_tempNewRows.Add(newResultRow);
			}
		}

		protected override void ClearRows()
		{
			_resultCount = 0;
		}

		protected override void AddRows(ResultView rows)
		{
			_resultCount += rows.Count;
		}

	    protected override IEnumerator<ViewRow<TResult>> GetEnumeratorCore()
		{
			// Yields inner rows in dictionary order and then the temporary rows, which matches the
			// two parts summed in GetCount.
			foreach (var entry in _views.Values)
			{
				foreach (var row in entry.InnerView)
					yield return row;
			}
			foreach (var row in _tempNewRows)
				yield return row;
		}

		protected override int GetCount()
		{
			return _resultCount + _tempNewRows.Count;
		}

		protected override void ProcessCollectionChanged(Entry entry, IObservableSource<TCollection> collection)
		{
			var oldView = entry.InnerView;
			var outerRow = oldView.OuterRow;
			// The old rows are copied before StopListening disposes the old view, because they are
			// still needed for the Remove events.
			var oldItems = oldView.ToArray();
			// Clones the old view's transformation, which already has this outer row bound into
			// it.
			var newView = CreateInnerView(outerRow, collection, oldView._transformation.Clone());
			StopListening(oldView);
			entry.Collection = collection;
			entry.InnerView = newView;
			entry.Item = outerRow.Item;
			// Adjusts by the difference. For example, 3 old rows and 5 new rows add 2 to the
			// count.
			_resultCount += newView.Count - oldItems.Length;
			StartListening(newView);
			RaiseEvents(oldItems, RowChangeType.Remove, -1);
			RaiseEvents(newView, RowChangeType.Add, -1);
		}

		protected override void ProcessRemoved(ViewRow<TSource> item, int ordinal)
		{
			// GetEntry throws InvalidOperationException if the row was never tracked.
			var view = GetEntry(item).InnerView;
			_views.Remove(item);
			_resultCount -= view.Count;
			StopListening(view);
			RaiseEvents(view, RowChangeType.Remove, -1);
		}

		protected override void innerView_Changed(object sender, RowChange<TResult> change)
		{
			Trace.WriteLineIf(Tracing, "Received inner view change event: Item = {0}, Type = {1}", change.Row, change.Type);
			var innerView = (ResultView)sender;
			// Add and Remove change the count by one, and other change types leave it alone. The
			// incoming change is forwarded afterwards in every case.
			switch (change.Type)
			{
				case RowChangeType.Add: ++_resultCount; break;
				case RowChangeType.Remove: --_resultCount; break;
				case RowChangeType.Reset:
					// RowsBeforeRebuild is set only around a rebuild posted by MaintainInnerViews.
					// In that case each old row is reported as removed and each current row as
					// added. The count moves by the difference, so 4 rows before and 6 after add
					// 2.
					if (innerView.RowsBeforeRebuild != null)
					{
						foreach (var row in innerView.RowsBeforeRebuild) OnChanged(row, RowChangeType.Remove);
						foreach (var row in innerView) OnChanged(row, RowChangeType.Add);
						_resultCount = _resultCount - innerView.RowsBeforeRebuild.Length + innerView.Count;
						// Cleared so that a later Reset from this view does not replay the same
						// snapshot.
						innerView.RowsBeforeRebuild = null;
					}
					else
					{
						// With no snapshot the size change is unknown, so every inner view is
						// recounted.
						_resultCount = _views.Values.Sum(v => v.InnerView.Count);
					}
					break; // This branch means inner view seems to have been forced 
			}
			OnChanged(change);
		}

		protected override void ProcessLog(SourceChanges<TSource> changes)
		{
			base.ProcessLog(changes);
			// New rows are refreshed after the log is processed, so they reflect the outer rows'
			// latest state.
			this.MaintainNewRows();
		}
	}
}
