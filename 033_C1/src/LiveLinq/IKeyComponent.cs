/*
 * Describes one sort-key component as a lambda selector plus an Order, which can be cloned with
 * new values. The generic form applies the component to sequences: OrderBy starts an ordering and
 * ThenBy extends one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SmartAssembly.Attributes;

namespace C1.LiveLinq
{
    [DoNotObfuscateType, DoNotPruneType]
	internal interface IKeyComponent
	{
		LambdaExpression KeySelector
		{
			get;
		}

		Order Order
		{
			get;
		}

		IKeyComponent Clone(LambdaExpression keySelector, Order order);

		object ToOrderKey();
	}

    [DoNotObfuscateType, DoNotPruneType]
	internal interface IKeyComponent<T> : IKeyComponent
	{
		IOrderedEnumerable<T> OrderBy(IEnumerable<T> source);

		IOrderedEnumerable<T> ThenBy(IOrderedEnumerable<T> source);
	}
}
