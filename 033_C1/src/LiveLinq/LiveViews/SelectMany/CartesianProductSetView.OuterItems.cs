/*
 * Keeps one side of a live cartesian product: for each source row on this side it maps every row
 * of the other source to the shared result row. Two instances are paired through Init, one per
 * side, and each indexes the same result objects from its own side, so every add or remove must
 * touch both indices and both counts. ProcessLog applies a change map in three passes (remove,
 * edit, add) and reports added and removed results to the owner view. Enumeration walks all nested
 * maps, and ValidateAnyway rechecks the whole structure against a fresh Transform.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using C1.LiveLinq.LiveViews.Transformation;
using C1.LiveLinq.DataStructures;

namespace C1.LiveLinq.LiveViews.SelectMany
{
	internal partial class CartesianProductSetView<TOuter, TInner, TResult>
	{
		private class OuterItems : IEnumerable<ViewRow<TResult>>
		{
			private const bool Tracing = false;

			private ViewArgument<TOuter> _outer;
			private ViewArgument<TInner> _inner;
			/// <summary>
			/// Mirror index for the other source; its keys are this side's partner rows and its
			/// values hold the same result rows as _rows.
			/// </summary>
			private CartesianProductSetView<TInner, TOuter, TResult>.OuterItems _innerItems;

			private IBinaryTransformation<TOuter, TInner, TResult> _transformation;

			private ViewImpl<TResult> _owner;
			private readonly bool _isOuterSide;

			/// <summary>
			/// Two-level map: this side's row, then partner row, then result. A key with an empty
			/// inner map is a row that has no partners yet.
			/// </summary>
			internal readonly Dictionary<ViewRow<TOuter>, ViewRow<TInner>, ViewRow<TResult>> _rows =
				new Dictionary<ViewRow<TOuter>, ViewRow<TInner>, ViewRow<TResult>>();

			public OuterItems(bool isOuterSide)
			{
				_isOuterSide = isOuterSide;
			}

			public void Init(ViewImpl<TResult> owner, ViewArgument<TOuter> outer, ViewArgument<TInner> inner,
				IBinaryTransformation<TOuter, TInner, TResult> transformation, CartesianProductSetView<TInner, TOuter, TResult>.OuterItems innerItems)
			{
				_owner = owner;
				_outer = outer;
				_inner = inner;
				_innerItems = innerItems;

				_transformation = transformation;
			}

			/// <summary>
			/// Throws when the row was never indexed, so callers may only pass rows that were added
			/// before.
			/// </summary>
			private Dictionary<ViewRow<TInner>, ViewRow<TResult>> GetInnerMap(ViewRow<TOuter> row)
			{
				Dictionary<ViewRow<TInner>, ViewRow<TResult>> innerResult;
				if (!_rows.TryGetValue(row, out innerResult))
				{
					throw new InvalidOperationException(EMCommon.ObservableSource_ItemWasNotAdded.InvariantFormat(row));
				}
				return innerResult;
			}

			/// <summary>
			/// Maintained by hand rather than counted; with both sides in step it equals outer
			/// count times inner count, e.g. 2 × 3 = 6.
			/// </summary>
			public int ResultCount { get; set; }

			#region IEnumerable methods

			public IEnumerator<ViewRow<TResult>> GetEnumerator()
			{
				foreach (var innerMap in _rows.Values)
				{
					foreach (ViewRow<TResult> row in innerMap.Values)
					{
						yield return row;
					}
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			#endregion

			#region Adding and removing items

			/// <summary>
			/// A second result for the same inner row under one outer row makes Add throw
			/// ArgumentException, which is rethrown as InvalidOperationException; the count rises
			/// only after a successful insert.
			/// </summary>
			public void AddPair(ViewRow<TOuter> outRow, ViewRow<TInner> inRow, ViewRow<TResult> result)
			{
				var innerResult = _rows.SafeGetInnerDictionary(outRow);
				try
				{
					innerResult.Add(inRow, result);
					ResultCount++;
				}
				catch (ArgumentException)
				{
					throw new InvalidOperationException(
						EMLiveViews.LiveViews_DuplicatesNotSupported.InvariantFormat(inRow));
				}
			}

			/// <summary>
			/// Called by the partner while it removes a row; it lowers only this side's count, and
			/// the partner lowers its own.
			/// </summary>
			private void RemovePair(ViewRow<TOuter> outRow, ViewRow<TInner> inRow)
			{
				_rows.Remove(outRow, inRow);
				ResultCount--;
			}

			#endregion

			#region Making changes from logs

			/// <summary>
			/// Removals go first so the later passes see only surviving rows. The edit pass is
			/// skipped when nothing is indexed. Additions run last and build fresh results for new
			/// rows.
			/// </summary>
			internal void ProcessLog(ChangeMap<TOuter> changes)
			{
				RemoveItems(changes);

				if (_rows.Count > 0)
				{
					ProcessEditedItems(changes);
				}

				AddItems(changes);
			}

			private void RemoveItems(ChangeMap<TOuter> changes)
			{
				// An empty index cannot contain the removed rows, so there is nothing to undo.
				if (_rows.Count == 0) return;

				foreach (var kvp in changes)
				{
					var change = kvp.Value;
					if (change.Type != RowChangeType.Remove) continue;
					var row = kvp.Key;

					// update the items before removining
					// if we are changing the outer item, it is not possible to add the same
					// outer item back from the inner item.
					var innerResult = GetInnerMap(row);
					if (innerResult.Count > 0)
					{
						foreach (var item in innerResult)
						{
							var result = item.Value;

							// this should happen before removal from inner (_innerItems.RemovePair) to keep the right order of the indices of the arguments of Transform
							if (change.EditBeforeRemoving != null)
							{
								_transformation.UpdateRowAfterOuterEdit(result, -1, change.EditBeforeRemoving.IsModification);
							}
							_innerItems.RemovePair(item.Key, row);
						}
					}

					// Example: removing an outer row that has 3 partners takes 3 off here, and the
					// partner's RemovePair calls above took 1 each, so both counts drop by 3.
					ResultCount -= innerResult.Count;
					_rows.Remove(row);

					// Notifications are sent only after both indices and counts are updated, so
					// handlers see a consistent view.
					foreach (var innerItem in innerResult.Values)
					{
						_owner.OnChanged(innerItem, RowChangeType.Remove);
					}
				}
			}

			/// <summary>
			/// Edits update existing results in place; no rows are added or removed and no
			/// notification is raised here.
			/// </summary>
			private void ProcessEditedItems(ChangeMap<TOuter> outerChanges)
			{
				foreach (var kvp in outerChanges)
				{
					var change = kvp.Value;
					if (change.Type != RowChangeType.Modify && change.Type != RowChangeType.Replace) continue;
					var row = kvp.Key;
					var isModification = change.Type == RowChangeType.Modify;

					// apply transformation to all inner collections
					var innerResult = GetInnerMap(row);
					foreach (var result in innerResult.Values)
					{
						_transformation.UpdateRowAfterOuterEdit(result, -1, isModification);
					}
				}
			}

			/// <summary>
			/// Each new row is paired with every key of the partner index, including partner rows
			/// whose maps are empty.
			/// </summary>
			private void AddItems(ChangeMap<TOuter> changes)
			{
				Trace.IncrementIndent();
				foreach (var kvp in changes)
				{
					var change = kvp.Value;
					if (change.Type != RowChangeType.Add) continue;
					var row = kvp.Key;

					// AddMap throws if the row is already indexed.
					var dic = AddMap(row);

					// add the pairs into the initialized structure of _innerItems
					foreach (var pair in _innerItems._rows)
					{
						var innerRow = pair.Key;
						var item = CreateRow(row, innerRow);
						Trace.WriteLineIf(Tracing, "Adding {0}", item);
						dic.Add(innerRow, item);
						// The partner's map for this inner row gets the same result object, keyed
						// by the new row.
						pair.Value.Add(row, item);
						_innerItems.ResultCount++;
						ResultCount++;
						_owner.OnChanged(item, RowChangeType.Add);
					}
				}
				Trace.DecrementIndent();
			}

			#endregion

			#region Rebuilding structure

			/// <summary>
			/// With clearItems false the row keys stay and only their pair maps are emptied.
			/// </summary>
			public void ClearWithoutNotification(bool clearItems)
			{
				ResultCount = 0;
				if (clearItems)
				{
					_rows.Clear();
				}
				else
				{
					foreach (var innerDic in _rows.Values)
					{
						// clear values
						innerDic.Clear();
					}
				}
			}

			public Dictionary<ViewRow<TInner>, ViewRow<TResult>> AddMap(ViewRow<TOuter> row)
			{
				var dic = new Dictionary<ViewRow<TInner>, ViewRow<TResult>>();
				_rows.Add(row, dic);
				return dic;
			}

			/// <summary>
			/// Checks that the count equals the product of both view counts and that every cell
			/// matches a fresh Transform of its two items.
			/// </summary>
			public void ValidateAnyway()
			{
				// Validate result count
				if (ResultCount != _outer.View.Count * _inner.View.Count)
				{
					Ensure.Fail("Invalid result count");
				}

				// Validate items
				foreach (var item in _outer)
				{
					Dictionary<ViewRow<TInner>, ViewRow<TResult>> innerResult;
					Ensure.That(_rows.TryGetValue(item, out innerResult));

					if (innerResult.Count != _inner.View.Count)
					{
						Ensure.Fail("Invalid item count in inner map. Outer item = " + item);
					}

					foreach (var inner in _inner.View)
					{
						var expected = _transformation.Transform(item, inner);
						if (!innerResult[inner].ItemIs(expected))
						{
							Ensure.Fail("Invalid result. Items: {0} and {1}. Expected result: {2}, actual result: {3}".InvariantFormat(
								item, inner, expected, innerResult[inner]));
						}
					}
				}
			}

			#endregion

			/// <summary>
			/// On the inner-side instance the type arguments are swapped relative to the owner, so
			/// the rows are passed to ResultRow in the owner's outer/inner order. Transform still
			/// uses this instance's own transformation, which on that side is the reversed one.
			/// </summary>
			private ViewRow<TResult> CreateRow(ViewRow<TOuter> outRow, ViewRow<TInner> inRow)
			{
				return _isOuterSide
					? (ViewRow<TResult>)(new CartesianProductView<TOuter, TInner, TResult>.ResultRow(outRow, inRow, _transformation.Transform(outRow.Item, inRow.Item), (CartesianProductView<TOuter, TInner, TResult>)_owner))
					: (ViewRow<TResult>)(new CartesianProductView<TInner, TOuter, TResult>.ResultRow(inRow, outRow, _transformation.Transform(outRow.Item, inRow.Item), (CartesianProductView<TInner, TOuter, TResult>)_owner));
			}
		}
	}
}
