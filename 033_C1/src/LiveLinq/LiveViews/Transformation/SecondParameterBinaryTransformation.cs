/*
 * Supplies one shared transformation per type pair, whose selector (x, y) => y ignores its first
 * argument and returns its second unchanged; it is built once in the static constructor.
 */
using System;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.LiveViews.Transformation
{
	internal static class SecondParameterBinaryTransformation<TSource, TResult>
	{
		public static readonly BinaryTransformation<TSource, TResult, TResult> Instance;

		static SecondParameterBinaryTransformation()
		{
			var x = Expression.Parameter(typeof(TSource), "x");
			var y = Expression.Parameter(typeof(TResult), "y");
			Instance = new BinaryTransformation<TSource, TResult, TResult>(new Function<TSource, TResult, TResult>(Expression.Lambda<Func<TSource, TResult, TResult>>(y, x, y)), null, null);
		}
	}
}
