/*
 * Key segment that compares items and serves as a sort-key component, adding direction and a key
 * comparer.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

namespace C1.LiveLinq.LiveViews.Ordering
{
	internal interface IOrderingKeySegment<T>: IKeySegment<T>, IComparer<T>, IKeyComponent<T>
	{
		IComparer<object> KeyComparer
		{ get; }

		bool Ascending
		{ get; }
	}
}
