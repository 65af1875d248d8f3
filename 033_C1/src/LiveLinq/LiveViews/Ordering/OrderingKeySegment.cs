/*
 * Orders items by one key component in a fixed direction, reading keys through the base KeySegment
 * selector. OrderBy and ThenBy sort whole sequences through LINQ, while Compare orders a single
 * pair with a default comparer fetched once at construction for the culture current at that
 * moment.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using C1.LiveLinq.Comparers;
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.LiveViews.Ordering
{
	/// <summary>
	/// A segment of a keyed view's sorting key.
	/// </summary>
	internal sealed class OrderingKeySegment<T, TKey> : KeySegment<T, TKey>, IOrderingKeySegment<T>
	{
		/// <summary>
		/// Compares two key segment keys.
		/// </summary>
		private readonly IComparer<TKey> _baseComparer;

		private readonly bool _ascending;

		private IComparer<object> _untypedKeyComparer;

		IComparer<object> IOrderingKeySegment<T>.KeyComparer
		{
			get
			{
				// The typed comparer is wrapped once, and each object key is cast to TKey before
				// comparing. A key of any other type throws InvalidCastException.
				return _untypedKeyComparer ?? (_untypedKeyComparer = _baseComparer.Project((object k) => (TKey)k));
			}
		}

		public bool Ascending { get { return _ascending; } }

		public Order Order
		{
			get { return Ascending ? Order.Ascending : Order.Descending; }
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public OrderingKeySegment(Function<T, TKey> keySelector, bool ascending)
			: base(keySelector)
		{
			_ascending = ascending;
			_baseComparer = ComparerExtensions.GetDefaultComparer<TKey>(true, CultureInfo.CurrentCulture);
		}

		public IOrderedEnumerable<T> OrderBy(IEnumerable<T> source)
		{
			return
				Ascending
					? source.OrderBy(Selector.AsDelegate())
					: source.OrderByDescending(Selector.AsDelegate());
		}

		public IOrderedEnumerable<T> ThenBy(IOrderedEnumerable<T> source)
		{
			return
				Ascending
					? source.ThenBy(Selector.AsDelegate())
					: source.ThenByDescending(Selector.AsDelegate());
		}

		/// <summary>
		/// Compares two items.
		/// </summary>
		public int Compare(T x, T y)
		{
			// For descending order the comparer result is negated. If key x is 3 and key y is 7,
			// the comparer gives a negative value, which descending turns positive, so y sorts
			// first.
			int result = _baseComparer.Compare(Selector.Invoke(x), Selector.Invoke(y));
			if (!Ascending)
				result = -result;
			return result;
		}

		IKeyComponent IKeyComponent.Clone(LambdaExpression keySelector, Order order)
		{
			// The segment already fixes its own selector and direction, so it returns itself and
			// ignores both arguments.
			return this;
		}

		LambdaExpression IKeyComponent.KeySelector { get { return Selector.Expression; } }

		object IKeyComponent.ToOrderKey()
		{
			return this;
		}
	}
}
