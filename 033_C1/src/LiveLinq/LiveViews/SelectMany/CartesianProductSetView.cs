using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using C1.LiveLinq.DataStructures;
using C1.LiveLinq.LiveViews.Transformation;

namespace C1.LiveLinq.LiveViews.SelectMany
{
	internal partial class CartesianProductSetView<TOuter, TInner, TResult> : CartesianProductView<TOuter, TInner, TResult>
	{
		private OuterItems _outerItems;
		private CartesianProductSetView<TInner, TOuter, TResult>.OuterItems _innerItems;
		private TempNewRows<TResult> _tempNewRows;

		public CartesianProductSetView(BinaryViewArgs<TOuter, TInner> args, BinaryTransformation<TOuter, TInner, TResult> transformation)
			: base(args, transformation)
		{
		}

		protected override void Initialize()
		{
			_tempNewRows = new TempNewRows<TResult>(this);
			_outerItems = new OuterItems(true);
			// The inner side is the same class with the type arguments swapped, so it holds its
			// maps keyed by inner rows and sees the transformation through a reversed wrapper.
			_innerItems = new CartesianProductSetView<TInner, TOuter, TResult>.OuterItems(false);

			// Each side is given the other so that adds and removes on one side can update the
			// pairs stored on the other.
			_outerItems.Init(this, Outer, Inner, _transformation, _innerItems);
			_innerItems.Init(this, Inner, Outer, new ReversedBinaryTransformation<TInner, TOuter, TResult>(_transformation), _outerItems);

			// Both sides must be initialized first, since the base initialization may rebuild and
			// fill them.
			base.Initialize();
		}

		protected override BinaryView<TOuter, TInner, TResult> Clone(BinaryViewArgs<TOuter, TInner> args)
		{
			return new CartesianProductSetView<TOuter, TInner, TResult>(args, _transformation.Clone());
		}

		protected override BinaryView<TOuter, TInner, TResult2> Clone<TResult2>(BinaryTransformation<TOuter, TInner, TResult2> transformation)
		{
			return new CartesianProductSetView<TOuter, TInner, TResult2>(ViewArgs.Clone(), transformation);
		}

		private readonly static bool Tracing = Trace.IsEnabledFor(typeof(CartesianProductSetView<,,>));

		public override ViewType Type
		{
			get { return ViewType.Set; }
		}

		protected override void ProcessLogs(ChangeMap<TOuter> outerChanges, ChangeMap<TInner> innerChanges)
		{
			if (outerChanges != null)
			{
				// Outer changes are applied before inner ones, so items added on the outer side
				// pair only with inner rows already present.
				_outerItems.ProcessLog(outerChanges);
			}

			if (innerChanges != null)
			{
				_innerItems.ProcessLog(innerChanges);
			}
		}

		#region Making changes

		internal override bool MaintainFromLogs()
		{
			var result = base.MaintainFromLogs();
			// This runs after the base maintenance so that rows created through the view are
			// re-added once their real sources have been logged.
			MaintainNewRows();
			return result;
		}

		/// <summary>
		/// Maintains _tempNewRows (by re-adding (the results of) the items which we attempted to remove
		/// before, but could not, because they were new.
		/// </summary>
		private void MaintainNewRows()
		{
			foreach (var newRow in _tempNewRows)
			{
				// The transform and the AddNewCore methods make sure that one
				// of the sources is a fake item. As a result, calling UpdateRow
				// with 'item [-1] is modified' automatically replaces the fake one
				// and adds the real one. Therefore a single call is safe here:
				_transformation.UpdateRow(newRow, -1, true, UpdateSide == UpdateSide.Inner);
			}

			// Rows whose sources have been detached are dropped; the others stay pending and are
			// enumerated after the regular results.
			_tempNewRows.RemoveRowsWithDetachedSources();
		}

		protected override void AddNewCore(ViewImpl.ItemAddingOutput output)
		{
			// Maintenance is deferred so the new primary item and its pending result row are
			// registered before any log processing.
			using (DeferMaintenance())
			{
				// Add the primary to the proper side, and a fake item to the other
				// side to signal that the result set is new, i.e. all items must
				// be added to maintain the result.
				ViewRow<TOuter> outerItem;
				ViewRow<TInner> innerItem;
				if (UpdateSide == UpdateSide.Outer)
				{
					outerItem = Outer.AddNewTakePrimary(output);
					innerItem = Inner.FakeRow();
				}
				else
				{
					outerItem = Outer.FakeRow();
					innerItem = Inner.AddNewTakePrimary(output);
				}
				// The row pairs a real item with a fake one, so it is kept in _tempNewRows rather
				// than in the pair maps.
				_tempNewRows.Add(CreateRow(outerItem, innerItem));
			}
		}

		#endregion

		protected override void RebuildCore()
		{
			_outerItems.ClearWithoutNotification(true);
			_innerItems.ClearWithoutNotification(true);

			// Add all rows of both sides. This is necessary to handle empty collections properly.
			if (Outer.View.Count > 0)
			{
				foreach (var row in Outer.View)
				{
					var dic = _outerItems.AddMap(row);
					// The count is added once per outer row because the loop below fills every
					// inner pair for it; for example, 3 outer and 4 inner rows give 12.
					_outerItems.ResultCount += Inner.View.Count;

					// add the pairs into the initialized structure of _outerItems
					foreach (var innerRow in Inner.View)
					{
						var item = CreateRow(row, innerRow);
						dic.Add(innerRow, item);
						// The same result row is stored on both sides, so removals from either
						// side find it.
						_innerItems.AddPair(innerRow, row, item);
					}
				}
			}
			else if (Inner.View.Count > 0)
			{
				foreach (var innerRow in Inner.View)
				{
					_innerItems.AddMap(innerRow);
				}
			}
		}

		protected override IEnumerator<ViewRow<TResult>> GetEnumeratorCore()
		{
			return Enumerable.Concat<ViewRow<TResult>>(_outerItems, _tempNewRows).GetEnumerator();
		}

		protected override int GetCount()
		{
			// Pending new rows count toward the total until they are re-added as real pairs.
			return _outerItems.ResultCount + _tempNewRows.Count;
		}
	}
}
