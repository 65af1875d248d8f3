using C1.Data.ClientDb;
using System;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews;

namespace C1.Data.ClientViews
{
	/// <summary>
	/// An operator that filters the view using a predicate function.
	/// </summary>
	internal class PredicateDbView<T> : UnaryClientViewOp<T>
	{
		/// <summary>
		/// The setter is private, so the predicate is fixed at construction.
		/// </summary>
		public Function<T, bool> Predicate
		{
			get
			{
				return _predicate;
			}
			private set
			{
				_predicate = value;
			}
		}

		private IItemFilter<T> _itemFilter;

		private Function<T, bool> _predicate;

		private PredicateDbView(ClientViewOperator<T> source, ViewImpl<T> baseOp, Function<T, bool> predicate)
			: base(source, baseOp)
		{
			Predicate = predicate;
			_itemFilter = ItemFilter.Create(predicate);
		}

		/// <summary>
		/// The items of the source for which the predicate is true, as a live selection over the
		/// source's items; the cache query gets the predicate as a filter.
		/// </summary>
		internal static PredicateDbView<T> Create(ClientViewOperator<T> source, System.Linq.Expressions.Expression<Func<T, bool>> predicate)
		{
			var function = new Function<T, bool>(predicate);
			var selection = new C1.LiveLinq.LiveViews.Selection.SelectionSetView<T>(source.BaseOp.MakeUnaryViewArgs(), function);
			return new PredicateDbView<T>(source, selection, function);
		}

		#region ClientViewOperator Members
		public override ClientViewOperatorType ClientOpType
		{
			get
			{
				return ClientViewOperatorType.Predicate;
			}
		}
		#endregion

		#region UnaryClientViewOp Members
		/// <summary>
		/// Applies the item filter only when the base produced a query; a null query is passed
		/// through.
		/// </summary>
		internal override ClientQuery<T> GenerateQuery()
		{
			ClientQuery<T> result = base.GenerateQuery();
			if (result != null)
			{
				result = result.Where(_itemFilter);
			}

			return result;
		}

		/// <summary>
		/// The clone shares the same predicate instance.
		/// </summary>
		protected override ViewImpl<T> Clone(ViewImpl<T> real)
		{
			return new PredicateDbView<T>(Source, real, _predicate);
		}
		#endregion
	}
}
