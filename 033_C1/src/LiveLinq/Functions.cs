/*
 * Holds shared constant functions for one or two parameters, each a Function wrapping an
 * expression tree whose body ignores its parameters. The static constructors build them once per
 * closed generic type.
 */
using System;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq
{
    static class Functions<T1, T2>
    {
        public static Function<T1, T2, bool> AlwaysTrue;
        public static Function<T1, T2, int> AlwaysZero;
        static Functions()
        {
            ParameterExpression x, y;
            // Each lambda declares parameters x and y of types T1 and T2 so the tree has the
            // two-argument delegate signature, although the constant body never reads them.
            AlwaysTrue = new Function<T1, T2, bool>(Expression.Lambda<Func<T1, T2, bool>>(Expression.Constant(true), x = Expression.Parameter(typeof(T1), "x"), y = Expression.Parameter(typeof(T2), "y")));
            AlwaysZero = new Function<T1, T2, int>(Expression.Lambda<Func<T1, T2, int>>(Expression.Constant(0), x = Expression.Parameter(typeof(T1), "x"), y = Expression.Parameter(typeof(T2), "y")));
        }
    }

    static class Functions<T>
    {
        /// <summary>
        /// A do-nothing delegate for places that need an Action&lt;T&gt;.
        /// </summary>
        public static Action<T> NoAction = _ => { };
        public static Function<T, int> AlwaysZero;
        static Functions()
        {
            ParameterExpression x;
            AlwaysZero = new Function<T, int>(Expression.Lambda<Func<T, int>>(Expression.Constant(0), x = Expression.Parameter(typeof(T), "_")));
        }
    }
}
