using System;
using System.Linq.Expressions;

namespace C1.LiveLinq.Expressions
{
    /// <summary>
    /// A lambda kept both as an expression tree, which the views analyse, and as a delegate, which
    /// is compiled on first use and then reused.
    /// </summary>
    internal class Function<T, TResult>
    {
        private Func<T, TResult> _compiled;

        public Function(Expression<Func<T, TResult>> expression)
        {
            Argument.NotNull(expression, "expression");
            Expression = expression;
        }

        public Function(LambdaExpression expression)
            : this((Expression<Func<T, TResult>>)expression)
        {
        }

        public Expression<Func<T, TResult>> Expression { get; private set; }

        public ParameterExpression Parameter { get { return Expression.Parameters[0]; } }

        public Expression Body { get { return Expression.Body; } }

        public Func<T, TResult> AsDelegate()
        {
            return _compiled ?? (_compiled = Compile());
        }

        protected virtual Func<T, TResult> Compile()
        {
            return Expression.Compile();
        }

        public TResult Invoke(T arg)
        {
            return AsDelegate()(arg);
        }

        /// <summary>
        /// True for x =&gt; x, and with allowConversion also for x =&gt; (TResult)x.
        /// </summary>
        public virtual bool IsIdentityFunction(bool allowConversion = false)
        {
            var body = allowConversion ? Body.StripConversion() : Body;
            return body == Parameter;
        }

        /// <summary>
        /// The delegate that maps a result back to its argument, a Func&lt;TResult, T&gt;; null
        /// when the function cannot be inverted, which is so for all but identities and
        /// conversions of the argument.
        /// </summary>
        public Delegate Invert()
        {
            if (!IsIdentityFunction(true))
                return null;
            var result = System.Linq.Expressions.Expression.Parameter(typeof(TResult), "r");
            return Lambda.Function<TResult, T>(result, result).Compile();
        }

        public override string ToString()
        {
            return Expression.ToString();
        }
    }

    /// <summary>
    /// The two-argument form of <see cref="Function{T, TResult}"/>.
    /// </summary>
    internal class Function<T1, T2, TResult>
    {
        private Func<T1, T2, TResult> _compiled;

        public Function(Expression<Func<T1, T2, TResult>> expression)
        {
            Argument.NotNull(expression, "expression");
            Expression = expression;
        }

        public Function(LambdaExpression expression)
            : this((Expression<Func<T1, T2, TResult>>)expression)
        {
        }

        public Expression<Func<T1, T2, TResult>> Expression { get; private set; }

        public ParameterExpression Parameter1 { get { return Expression.Parameters[0]; } }

        public ParameterExpression Parameter2 { get { return Expression.Parameters[1]; } }

        public Expression Body { get { return Expression.Body; } }

        public Func<T1, T2, TResult> AsDelegate()
        {
            return _compiled ?? (_compiled = Compile());
        }

        protected virtual Func<T1, T2, TResult> Compile()
        {
            return Expression.Compile();
        }

        public TResult Invoke(T1 arg1, T2 arg2)
        {
            return AsDelegate()(arg1, arg2);
        }

        /// <summary>
        /// The same function taking its arguments in the other order.
        /// </summary>
        public Function<T2, T1, TResult> AsReversed()
        {
            return new Function<T2, T1, TResult>(System.Linq.Expressions.Expression.Lambda<Func<T2, T1, TResult>>(Body, Parameter2, Parameter1));
        }

        public bool ReturnsParameter1(bool allowConversion)
        {
            return (allowConversion ? Body.StripConversion() : Body) == Parameter1;
        }

        public bool ReturnsParameter2(bool allowConversion)
        {
            return (allowConversion ? Body.StripConversion() : Body) == Parameter2;
        }

        /// <summary>
        /// The function that gives the first argument back from a result; null unless the result
        /// is that argument, possibly converted.
        /// </summary>
        public Function<TResult, T1> InvertParameter1()
        {
            return ReturnsParameter1(true) ? new Function<TResult, T1>(Inverse<T1>()) : null;
        }

        public Function<TResult, T2> InvertParameter2()
        {
            return ReturnsParameter2(true) ? new Function<TResult, T2>(Inverse<T2>()) : null;
        }

        private static Expression<Func<TResult, TArg>> Inverse<TArg>()
        {
            var result = System.Linq.Expressions.Expression.Parameter(typeof(TResult), "r");
            return Lambda.Function<TResult, TArg>(result, result);
        }

        public override string ToString()
        {
            return Expression.ToString();
        }
    }
}
