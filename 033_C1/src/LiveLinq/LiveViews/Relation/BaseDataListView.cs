/*
 * List view over an observable source that keeps the given order and gives access by ordinal
 * through the base's row store, cast to a materialized list. Dropping order yields a set view over
 * the same source. Cloning keeps the source and the order and changes only the update-target flag.
 */
using System;
using System.Collections.Generic;
using C1.LiveLinq.Collections;

namespace C1.LiveLinq.LiveViews.Relation
{
	internal class BaseDataListView<T> : BaseDataView<T>
	{
		private readonly ViewOrder _order;
		private readonly MaterializedList<T, ViewRow<T>> _rowList;

		internal BaseDataListView(IObservableSource<T> source, ViewOrder order, bool isUpdateTarget)
			: base(source, order, isUpdateTarget)
		{
			_rowList = (MaterializedList<T, ViewRow<T>>)_rows;
			_order = order;
		}

		public override ViewType Type
		{
			get { return ViewType.List; }
		}

		public override ViewOrder Order
		{
			get { return _order; }
		}

		internal override ViewImpl<T> DestroyOrder()
		{
			return new BaseDataSetView<T>(_source, IsUpdateTarget);
		}

		internal override ViewImpl<T> Clone(bool isUpdateTarget)
		{
			return new BaseDataListView<T>(_source, _order, isUpdateTarget);
		}

		public override void EnableItemOrdinals()
		{
			// The row store must be initialized before ordinals can be enabled on it.
			this.EnsureInitialized();
			this._rows.EnableItemOrdinals();
			base.EnableItemOrdinals();
		}

		public override bool SupportsItemOrdinals
		{
			get { return true; }
		}

		public override ViewRow<T> this[int ordinal]
		{
			get { return _rowList[ordinal]; }
		}
	}
}
