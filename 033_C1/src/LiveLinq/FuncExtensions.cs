/*
 * Wraps delegates so that repeated calls reuse an earlier result. The zero-argument form computes
 * once. The one- and two-argument forms remember only the most recent arguments and recompute when
 * default equality says they differ. Reverse swaps the argument order.
 */
using System;
using System.Collections.Generic;

namespace C1.LiveLinq
{
	static class FuncExtensions
	{
		public static Func<TResult> WithCaching<TResult>(this Func<TResult> func)
		{
			Argument.NotNull(func, "func");

			TResult value = default(TResult);
			bool _cached = false;
			return delegate()
			{
				if (!_cached)
				{
					value = func();
					_cached = true;
				}
				return value;
			};
		}

		public static Func<T, TResult> WithCaching<T, TResult>(this Func<T, TResult> func)
		{
			Argument.NotNull(func, "func");

			TResult value = default(TResult);
			T arg = default(T);
			bool _cached = false;
			return delegate(T x)
			{
				// Only the last argument is kept: calls f(1), f(1) invoke func once, while f(1),
				// f(2), f(1) invoke it three times.
				if (!_cached || !EqualityComparer<T>.Default.Equals(x, arg))
				{
					value = func(x);
					arg = x;
					_cached = true;
				}
				return value;
			};
		}

		public static Func<T, T2, TResult> WithCaching<T, T2, TResult>(this Func<T, T2, TResult> func)
		{
			Argument.NotNull(func, "func");

			TResult value = default(TResult);
			T arg = default(T);
			T2 arg2 = default(T2);
			bool _cached = false;
			return delegate(T x, T2 y)
			{
				if (!_cached || !EqualityComparer<T>.Default.Equals(x, arg) || !EqualityComparer<T2>.Default.Equals(y, arg2))
				{
					value = func(x, y);
					arg = x;
					arg2 = y;
					_cached = true;
				}
				return value;
			};
		}

		public static Func<T2, T1, TResult> Reverse<T1, T2, TResult>(this Func<T1, T2, TResult> func)
		{
			return (T2 x, T1 y) => func(y, x);
		}
	}
}
