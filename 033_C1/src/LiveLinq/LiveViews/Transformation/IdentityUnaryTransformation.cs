/*
 * Provides one shared identity UnaryTransformation instance for each element type T.
 */
using C1.LiveLinq.Expressions;
using SysExpr = System.Linq.Expressions;

namespace C1.LiveLinq.LiveViews.Transformation
{
    internal static class IdentityUnaryTransformation<T>
    {
        public static readonly UnaryTransformation<T, T> Instance = new UnaryTransformation<T, T>(IdentityFunction<T>.Function, null);
    }
}
