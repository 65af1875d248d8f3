/*
 * Typed transformation combining outer and inner values into a result. It carries its function, a
 * settable owner, and an inverse function for each side.
 */
using System;
using System.Linq.Expressions;

namespace C1.LiveLinq.LiveViews.Transformation
{
	internal interface IBinaryTransformation<TOuter, TInner, TResult>: IBinaryTransformation<TResult>
	{
		ViewImpl<TResult> Owner
		{ get; set; }

		Expressions.Function<TOuter, TInner, TResult> Function
		{ get; }

		TResult Transform(TOuter outer, TInner inner);

		Func<TResult, TOuter> InversedOuterFunc
		{ get; }

		Func<TResult, TInner> InversedInnerFunc
		{ get; }
	}
}
