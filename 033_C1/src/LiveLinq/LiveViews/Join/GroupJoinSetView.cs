/*
 * Keeps a group-join view in set form, where each outer source row has exactly one result row,
 * held in a dictionary keyed by that outer row. Batched change logs from both sides reach
 * ProcessLogs, which applies them in a fixed order: outer removals, inner removals, outer edits,
 * inner edits, outer additions, then inner additions. Outer additions and removals keep the
 * dictionary and the base class's map in step and raise a change notification. Inner changes and
 * the edit logic go to the inherited ProcessInner and ProcessOuterEdited methods. Rebuilds fill
 * the dictionary only through the AddRowDuringRebuild and ClearRowDuringRebuild hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace C1.LiveLinq.LiveViews.Join
{
	internal sealed class GroupJoinSetView<TOuter, TInner, TKey, TResult> : GroupJoinView<TOuter, TInner, TKey, TResult>
	{
		#region members

		/// <summary>
		/// Keyed by outer row, so there is one result row per outer row; Dictionary.Add throws on a
		/// duplicate outer row.
		/// </summary>
		Dictionary<ViewRow<TOuter>, Row> _rows;

		protected override ICollection<Row> Rows { get { return _rows.Values; } }
		#endregion
		#region properties

		public override ViewType Type
		{
			get
			{
				return ViewType.Set;
			}
		}

		#endregion
		#region ctor

		public GroupJoinSetView(JoinViewArgs<TOuter, TInner, TKey> args, GroupJoinTransformation transformation)
			: base(args, transformation)
		{
		}

		#endregion

		protected override void Initialize()
		{
			// Created before base.Initialize so the dictionary already exists when base code
			// reaches Rows or the rebuild hooks.
			_rows = new Dictionary<ViewRow<TOuter>, Row>();
			base.Initialize();
		}

		#region Clone

		protected override BinaryView<TOuter, TInner, TResult> Clone(JoinViewArgs<TOuter, TInner, TKey> args)
		{
			return new GroupJoinSetView<TOuter, TInner, TKey, TResult>(args, _transformation.Clone());
		}

		/// <summary>
		/// Builds a view with a new result type: the selector is wrapped as a function of (outer
		/// item, inner group), the source result infos are kept, and the view args are cloned so
		/// the new view gets its own join sides.
		/// </summary>
		internal override ViewImpl<T2> Clone<T2>(LambdaExpression resultSelector)
		{
			var function = new C1.LiveLinq.Expressions.Function<TOuter, GroupView<TKey, TInner>, T2>(resultSelector);
			var transformation = new GroupJoinView<TOuter, TInner, TKey, T2>.GroupJoinTransformation(function, _transformation._outerInfo, _transformation._innerInfo);
			return new GroupJoinSetView<TOuter, TInner, TKey, T2>(ViewArgs.Clone(), transformation);
		}

		#endregion
		
		protected override IEnumerator<ViewRow<TResult>> GetEnumeratorCore()
		{
			foreach (var row in _rows.Values)
			{
				yield return row;
			}
		}

		/// <summary>
		/// An outer row missing from the dictionary raises the ItemIsNotAdded exception rather than
		/// returning null.
		/// </summary>
		private Row GetRow(ViewRow<TOuter> row)
		{
			Row result;
			if (_rows.TryGetValue(row, out result))
			{
				return result;
			}
			else
			{
				throw ExceptionBuilder.ItemIsNotAdded(row);
			}
		}

		/// <summary>
		/// The row is registered in the dictionary and the base map before the Add notification, so
		/// listeners see a fully registered row.
		/// </summary>
		private void ProcessOuterAdded(ViewRow<TOuter> outRow)
		{
			var newRow = CreateRow(outRow);
			_rows.Add(outRow, newRow);
			AddRowToMap(newRow);

			OnChanged(newRow, RowChangeType.Add);
		}

		private void ProcessOuterEdited(ViewRow<TOuter> outRow, bool itemIsReplaced, int ordinal)
		{
			ProcessOuterEdited(GetRow(outRow), ordinal, itemIsReplaced);
		}

		/// <summary>
		/// When the outer view keeps deleted-state data and the removal carries a prior edit, that
		/// edit is applied first, with the replaced flag set when it was not a plain modification,
		/// so the result reflects the edit before Remove is raised.
		/// </summary>
		private void ProcessOuterRemoved(ViewRow<TOuter> outRow, EditInfo editBeforeChange)
		{
			var row = GetRow(outRow);
			if (Outer.View.IsDeletedStateAvailable && editBeforeChange != null)
			{
				ProcessOuterEdited(row, -1, !editBeforeChange.IsModification);
			}
			_rows.Remove(outRow);
			RemoveRowFromMap(row);

			OnChanged(row, RowChangeType.Remove);
		}

		/// <summary>
		/// Removals run first so later edits and additions never work on rows about to vanish;
		/// outer additions run before inner additions so new outer rows are already present when
		/// inner additions are handled.
		/// </summary>
		protected override void ProcessLogs(ChangeMap<TOuter> outerChanges, ChangeMap<TInner> innerChanges)
		{
			if (outerChanges != null) foreach (var kvp in outerChanges)
			{
				if (kvp.Value.Type == RowChangeType.Remove)
					ProcessOuterRemoved(kvp.Key, kvp.Value.EditBeforeRemoving);
			}

			if (innerChanges != null) foreach (var kvp in innerChanges)
			{
				// For an inner removal, AdditionalInfo is cast to the inner item type and passed
				// on as the removed item.
				if (kvp.Value.Type == RowChangeType.Remove)
					ProcessInnerRemoved(kvp.Key, (TInner)kvp.Value.AdditionalInfo);
			}

			if (outerChanges != null) foreach (var kvp in outerChanges)
			{
				if (kvp.Value.Type == RowChangeType.Modify)
					ProcessOuterEdited(kvp.Key, false, -1);
				else if (kvp.Value.Type == RowChangeType.Replace)
					ProcessOuterEdited(kvp.Key, true, -1);
			}

			if (innerChanges != null) foreach (var kvp in innerChanges)
			{
				var entry = kvp.Value; var row = kvp.Key;
				// A modification passes the row's current item, a replacement passes the entry's
				// OldItem.
				if (entry.Type == RowChangeType.Modify)
					ProcessInnerEdited(row, true, false, row.Item);
				else if (entry.Type == RowChangeType.Replace)
					ProcessInnerEdited(row, true, true, entry.OldItem);
			}

			if (outerChanges != null) foreach (var kvp in outerChanges)
			{
				if (kvp.Value.Type == RowChangeType.Add)
					ProcessOuterAdded(kvp.Key);
			}

			if (innerChanges != null) foreach (var kvp in innerChanges)
			{
				if (kvp.Value.Type == RowChangeType.Add)
					ProcessInnerAdded(kvp.Key, true);
			}
		}

		/// <summary>
		/// The rebuild hooks touch only the dictionary and raise no change notifications.
		/// </summary>
		protected override void AddRowDuringRebuild(Row entry)
		{
			_rows.Add(entry.Outer, entry);
		}

		protected override void ClearRowDuringRebuild()
		{
			_rows.Clear();
		}
	}
}
