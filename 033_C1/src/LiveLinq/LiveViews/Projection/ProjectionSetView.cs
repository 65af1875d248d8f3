/*
 * Projects an unordered source into a set of result rows, kept in a dictionary keyed by source
 * row, so lookups need no scan and a source row can't map to two result rows. Changes arrive as a
 * change map of source row to change entry and are applied entry by entry. Additions and removals
 * raise OnChanged without an ordinal, and edits re-run the transformation on the existing result
 * row. A Reset rebuilds the dictionary from the source view.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using C1.LiveLinq.LiveViews.Common;
using C1.LiveLinq.LiveViews.Transformation;
using C1.LiveLinq.Optimization.LogicalOperators;
using C1.LiveLinq.Utils;

namespace C1.LiveLinq.LiveViews.Projection
{
	internal class ProjectionSetView<TSource, TResult> : ProjectionView<TSource, TResult>
	{
		private static readonly bool Tracing = Trace.IsEnabledFor(typeof(ProjectionSetView<,>));

		/// <summary>
		/// Key: the source row. Value: the projected row that wraps it. Enumeration follows the
		/// dictionary, which is why this view reports ViewType.Set.
		/// </summary>
		private Dictionary<ViewRow<TSource>, UnaryRow<TSource, TResult>> _rows;

		/// <summary>
		/// The base gets order-destroyed arguments, because a set never uses source order.
		/// </summary>
		public ProjectionSetView(UnaryViewArguments<TSource> args, UnaryTransformation<TSource, TResult> transformation)
			: base(args.DestroyOrder(), transformation)
		{ }

		protected override void Initialize()
		{
			_rows = new Dictionary<ViewRow<TSource>, UnaryRow<TSource, TResult>>();
			base.Initialize();
		}

		#region Cloning
		protected override UnaryView<TSource, TResult> Clone(UnaryViewArguments<TSource> args)
		{
			return new ProjectionSetView<TSource, TResult>(args, _transformation.Clone());
		}

		protected override UnaryView<TSource, TResult2> Clone<TResult2>(UnaryTransformation<TSource, TResult2> transformation)
		{
			return new ProjectionSetView<TSource, TResult2>(ViewArgs.Clone(), transformation);
		}
		#endregion

		#region Set access
		protected override IEnumerator<ViewRow<TResult>> GetEnumeratorCore()
		{
			foreach( var row in _rows.Values )
				yield return row;
		}

		public override ViewType Type
		{
			get { return ViewType.Set; }
		}

		protected override int GetCount()
		{
			return _rows.Count;
		}
		#endregion

		#region Processing Log
		protected override void ProcessLog(SourceChanges<TSource> changes)
		{
			Trace.WriteLineIf(Tracing, "Processing changes");

			Trace.IncrementIndent();
			// The source delivers SetChanges here, whose change map is keyed by source row, so no
			// ordinals are involved.
			var allChanges = ((SourceChanges<TSource>.SetChanges)changes)._changes;

			foreach( var change in allChanges )
			{
				Trace.WriteLineIf(Tracing, "Change: {0}", change.Value);
				ProcessChange(change.Key, change.Value);
			}

			Trace.DecrementIndent();
		}

		private void ProcessChange(ViewRow<TSource> sourceRow, ChangeMap<TSource>.Entry change)
		{
			switch( change.Type )
			{
			case RowChangeType.Add:
				ProcessAddition(sourceRow);
				break;

			case RowChangeType.Modify:
				ProcessEdit(sourceRow, true);
				break;

			case RowChangeType.Replace:
				ProcessEdit(sourceRow, false);
				break;

			case RowChangeType.Remove:
				ProcessRemove(sourceRow, change.EditBeforeRemoving);
				break;

			case RowChangeType.Reset:
				Rebuild();
				break;

			default:
				throw new ArgumentOutOfRangeException("changeType");
			}
		}

		private void ProcessAddition(ViewRow<TSource> sourceRow)
		{
			var result = _transformation.Transform(sourceRow.Item);
			var resultRow = CreateRow(sourceRow, result);

			try
			{
				// Dictionary.Add throws ArgumentException for a key that is already present, so a
				// source row added twice surfaces as a duplicates-not-supported error.
				_rows.Add(sourceRow, resultRow);
			}
			catch(ArgumentException)
			{
				throw new InvalidOperationException(StringExtensions.InvariantFormat(EMLiveViews.LiveViews_DuplicatesNotSupported, sourceRow));
			}

			// Raised only after the row is stored, so a failed add reports nothing.
			OnChanged(resultRow, RowChangeType.Add);
		}

		private void ProcessEdit(ViewRow<TSource> sourceRow, bool isModification)
		{
			UnaryRow<TSource, TResult> resultRow;
			if(!_rows.TryGetValue(sourceRow, out resultRow))
			{
				throw new InvalidOperationException(StringExtensions.InvariantFormat(
					EMCommon.ObservableSource_ItemWasNotAdded, sourceRow));
			}
			// Ordinal -1 is passed because rows in a set have no position.
			UpdateRow(resultRow, -1, isModification);
		}

		private void ProcessRemove(ViewRow<TSource> sourceRow, EditInfo editBeforeRemoving)
		{
			UnaryRow<TSource, TResult> resultRow;
			if(!_rows.TryGetValue(sourceRow, out resultRow))
			{
				throw new InvalidOperationException(StringExtensions.InvariantFormat(
					EMCommon.ObservableSource_ItemWasNotAdded, sourceRow));
			}
			// A removal that carries an edit made just before it first updates the result row, so
			// the row reflects that edit when it is removed.
			if(editBeforeRemoving != null)
				UpdateRow(resultRow, -1, editBeforeRemoving.IsModification);
			_rows.Remove(sourceRow);
			OnChanged(resultRow, RowChangeType.Remove);
		}

		protected override void RebuildCore()
		{
			// Recreates every result row from the source view's current items.
			_rows.Clear();
			foreach( var sourceRow in Source.View)
				_rows.Add(sourceRow, CreateRow(sourceRow));
		}
		#endregion

		#region Processing Transformations
		public override void ProcessResultSelectorChanged()
		{
			// In this cycle repopulate does not do anything (there's nothing to do with result rows), thus
			// it is suppressed to avoid collisions with dictionary enumeration. In List views, repopulate
			// may move row, but there's no row moves in set views.
			_transformation._suppressRaiseModified++;

			try
			{
				foreach( var row in _rows.Values )
					UpdateRow(row, -1, false);
			}
			finally
			{
				_transformation._suppressRaiseModified--;
			}
		}
		#endregion
	}
}
