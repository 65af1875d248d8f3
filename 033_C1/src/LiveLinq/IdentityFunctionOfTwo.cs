using System;
using System.Linq.Expressions;

namespace C1.LiveLinq
{
    /// <summary>
    /// The two projections of a pair: (x, y) =&gt; x and (x, y) =&gt; y, built once per pair of
    /// types.
    /// </summary>
    class IdentityFunction<T1, T2>
    {
        public static readonly Expression<Func<T1, T2, T1>> Lambda1;

        public static readonly Expression<Func<T1, T2, T2>> Lambda2;

        static IdentityFunction()
        {
            var x = Expression.Parameter(typeof(T1), "x");
            var y = Expression.Parameter(typeof(T2), "y");
            Lambda1 = Expression.Lambda<Func<T1, T2, T1>>(x, x, y);
            Lambda2 = Expression.Lambda<Func<T1, T2, T2>>(y, x, y);
        }
    }
}
