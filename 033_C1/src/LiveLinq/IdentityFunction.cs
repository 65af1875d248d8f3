/*
 * Caches one Function<T, T> per type T, built from the expression x => x and exposed both as a
 * delegate and as its lambda expression.
 */
using System;
using C1.LiveLinq.Expressions;
using System.Linq.Expressions;

namespace C1.LiveLinq
{
    class IdentityFunction<T>
    {
        public static readonly Function<T, T> Function;

        public static Func<T, T> Delegate { get { return Function.AsDelegate(); } }

        public static Expression<Func<T, T>> Lambda { get { return Function.Expression; } }

        static IdentityFunction()
        {
            var x = Expression.Parameter(typeof(T), "x");
            Function = new Function<T, T>(Expression.Lambda<Func<T, T>>(x, x));
        }
    }
}
