/*
 * Builds expression-tree lambdas from a body and its parameters, first passing the body through
 * ToType so that its type fits the delegate's return type, as Expression.Lambda requires.
 * ExtractBody inlines a lambda by putting argument expressions in place of its parameters, and
 * Substitute uses it to chain two lambdas into one. ToFunc wraps a typed lambda in a Function
 * object and passes null through unchanged.
 */
using System;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq
{
    /// <summary>
    /// Builds typed lambdas and <see cref="Function{T, TResult}"/> objects from expression parts.
    /// </summary>
    internal static class Lambda
    {
        public static Expression<Func<T, TResult>> Function<T, TResult>(Expression body, ParameterExpression parameter)
        {
            // Without ToType, an int body for a TResult of object would make Expression.Lambda
            // throw; ToType turns it into Convert(body, object).
            return Expression.Lambda<Func<T, TResult>>(ToType(body, typeof(TResult)), parameter);
        }

        public static Expression<Func<T1, T2, TResult>> Function<T1, T2, TResult>(Expression body, ParameterExpression parameter1, ParameterExpression parameter2)
        {
            return Expression.Lambda<Func<T1, T2, TResult>>(ToType(body, typeof(TResult)), parameter1, parameter2);
        }

        /// <summary>
        /// The body of the lambda with its parameters replaced, in order, by the given expressions.
        /// </summary>
        public static Expression ExtractBody(this LambdaExpression lambda, params Expression[] arguments)
        {
            var body = lambda.Body;
            // The loop stops at the shorter of the two lists: extra arguments are ignored, and
            // parameters that get no argument stay in the returned body.
            for (int i = 0; i < arguments.Length && i < lambda.Parameters.Count; i++)
            {
                if (!ReferenceEquals(arguments[i], lambda.Parameters[i]))
                    body = body.Replace(lambda.Parameters[i], arguments[i]);
            }
            return body;
        }

        /// <summary>
        /// x =&gt; func1((T1)func2(x)): the composition of the two lambdas as one.
        /// </summary>
        public static Expression<Func<T2, TResult1>> Substitute<T1, TResult1, T2, TResult2>(Expression<Func<T1, TResult1>> func1, Expression<Func<T2, TResult2>> func2)
            where TResult2 : T1
        {
            // Example: func1 = a => a.Length and func2 = b => b.Name give b => b.Name.Length. The
            // result keeps func2's parameter because the inlined body now refers to it.
            var body = func1.ExtractBody(ToType(func2.Body, typeof(T1)));
            return Expression.Lambda<Func<T2, TResult1>>(body, func2.Parameters[0]);
        }

        /// <summary>
        /// The position of each parameter of the lambda.
        /// </summary>
        public static System.Collections.Generic.Dictionary<ParameterExpression, int> GetParametersMap(LambdaExpression lambda)
        {
            var map = new System.Collections.Generic.Dictionary<ParameterExpression, int>();
            for (int i = 0; i < lambda.Parameters.Count; i++)
                map[lambda.Parameters[i]] = i;
            return map;
        }

        public static Function<T, TResult> ToFunc<T, TResult>(this Expression<Func<T, TResult>> expression)
        {
            return expression == null ? null : new Function<T, TResult>(expression);
        }

        public static Function<T1, T2, TResult> ToFunc<T1, T2, TResult>(this Expression<Func<T1, T2, TResult>> expression)
        {
            return expression == null ? null : new Function<T1, T2, TResult>(expression);
        }

        private static Expression ToType(Expression expression, Type type)
        {
            // A reference-type body whose type can be assigned to the target is kept as it is. A
            // value type on either side needs Convert, for example int to long or int to object.
            if (expression.Type == type || (!expression.Type.IsValueType && !type.IsValueType && type.IsAssignableFrom(expression.Type)))
                return expression;
            return Expression.Convert(expression, type);
        }
    }
}
