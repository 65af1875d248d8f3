using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.LiveViews
{
	/// <summary>
	/// A segment of a keyed view's key.
	/// </summary>
	internal class KeySegment<T, TKey> : IKeySegment<T>
	{
		public readonly Function<T, TKey> Selector;

		LambdaExpression IKeySegment<T>.Selector
		{
			get { return Selector.Expression; }
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="keySelector">Selects the segment key for an item.</param>
		public KeySegment(Function<T, TKey> keySelector)
		{
			Selector = keySelector;
		}

		/// <summary>
		/// Selects the segment key for an item.
		/// </summary>
		public object SelectKey(T item)
		{
			return Selector.Invoke(item);
		}

		public bool KeyEquals(T item, object key)
		{
			// The stored key is cast to TKey, so a key of another type throws InvalidCastException
			// rather than comparing unequal.
			return EqualityComparer<TKey>.Default.Equals((TKey)key, Selector.Invoke(item));
		}
	}
}
