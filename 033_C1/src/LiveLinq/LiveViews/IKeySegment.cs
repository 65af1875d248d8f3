/*
 * One key segment: its selector lambda, key extraction, and key comparison.
 */
using System.Linq.Expressions;

namespace C1.LiveLinq.LiveViews
{
	internal interface IKeySegment<T>
	{
		LambdaExpression Selector
		{ get; }

		object SelectKey(T item);

		bool KeyEquals(T item, object key);
	}
}
