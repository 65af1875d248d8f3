using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using C1.LiveLinq;

namespace C1
{
    /// <summary>
    /// Helpers that inspect and rewrite the expression trees of the queries.
    /// </summary>
    internal static class ExpressionExtensions
    {
        /// <summary>
        /// Returned by a replacer to say that the node stays as it is and its children are
        /// visited.
        /// </summary>
        public static readonly Expression Nothing = Expression.Empty();

        /// <summary>
        /// The expression without the conversions around it, e.g. x for (object)(long)x.
        /// </summary>
        public static Expression StripConversion(this Expression expression)
        {
            while (expression != null && (expression.NodeType == ExpressionType.Convert || expression.NodeType == ExpressionType.ConvertChecked))
                expression = ((UnaryExpression)expression).Operand;
            return expression;
        }

        /// <summary>
        /// Rebuilds the tree top-down: a node for which the replacer returns an expression is
        /// replaced by it (and not visited further); for Nothing or null the node is kept and its
        /// children are visited.
        /// </summary>
        public static Expression Replace(this Expression expression, Func<Expression, Expression> replacer)
        {
            return new Replacer(replacer).Visit(expression);
        }

        /// <summary>
        /// Replaces every occurrence of one node, compared by reference.
        /// </summary>
        public static Expression Replace(this Expression expression, Expression node, Expression replacement)
        {
            return expression.Replace(x => ReferenceEquals(x, node) ? replacement : Nothing);
        }

        /// <summary>
        /// The node and all nodes beneath it, parents before their children.
        /// </summary>
        public static IEnumerable<Expression> Expand(this Expression expression)
        {
            return expression.Expand(x => true);
        }

        /// <summary>
        /// Like Expand, but the children of a node are only visited when descend returns true for
        /// it.
        /// </summary>
        public static IEnumerable<Expression> Expand(this Expression expression, Func<Expression, bool> descend)
        {
            var stack = new Stack<Expression>();
            stack.Push(expression);
            while (stack.Count > 0)
            {
                var node = stack.Pop();
                yield return node;
                if (!descend(node))
                    continue;
                var children = GetChildren(node);
                for (int i = children.Count - 1; i >= 0; i--)
                    stack.Push(children[i]);
            }
        }

        public static bool Contains(this Expression expression, Expression node)
        {
            return expression.Expand().Any(x => ReferenceEquals(x, node));
        }

        public static bool Contains(this Expression expression, ExpressionType nodeType)
        {
            return expression.Expand().Any(x => x.NodeType == nodeType);
        }

        /// <summary>
        /// Computes the value of an expression that does not depend on any parameter.
        /// </summary>
        public static T Eval<T>(this Expression expression)
        {
            if (expression.Type != typeof(T))
                expression = Expression.Convert(expression, typeof(T));
            return Expression.Lambda<Func<T>>(expression).Compile()();
        }

        public static LambdaExpression Function(this Expression body, params ParameterExpression[] parameters)
        {
            return Expression.Lambda(body, parameters);
        }

        /// <summary>
        /// left &amp;&amp; right, or right alone when there is no left side yet.
        /// </summary>
        public static Expression SafeAndAlso(this Expression left, Expression right)
        {
            return left == null ? right : Expression.AndAlso(left, right);
        }

        /// <summary>
        /// The same lambda taking parameters of the given types; each parameter is converted back
        /// to the type that the body expects.
        /// </summary>
        public static LambdaExpression MakeParameterTypes(this LambdaExpression lambda, params Type[] types)
        {
            var parameters = new ParameterExpression[lambda.Parameters.Count];
            var arguments = new Expression[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                var old = lambda.Parameters[i];
                var type = i < types.Length ? types[i] : old.Type;
                parameters[i] = type == old.Type ? old : Expression.Parameter(type, old.Name);
                arguments[i] = type == old.Type ? (Expression)old : Expression.Convert(parameters[i], old.Type);
            }
            return Expression.Lambda(lambda.ExtractBody(arguments), parameters);
        }

        public static LambdaExpression MakeReturnType(this LambdaExpression lambda, Type type)
        {
            if (lambda.Body.Type == type)
                return lambda;
            return Expression.Lambda(Expression.Convert(lambda.Body, type), lambda.Parameters);
        }

        public static LambdaExpression RemoveResultConversion(this LambdaExpression lambda)
        {
            var body = lambda.Body.StripConversion();
            return body == lambda.Body ? lambda : Expression.Lambda(body, lambda.Parameters);
        }

        public static bool IsDependentOnParameters(this LambdaExpression lambda)
        {
            return lambda.Body.Expand().Any(x => x.NodeType == ExpressionType.Parameter && lambda.Parameters.Contains((ParameterExpression)x));
        }

        public static bool DependsOnParameter(this LambdaExpression lambda, int ordinal)
        {
            return lambda.Body.Contains(lambda.Parameters[ordinal]);
        }

        /// <summary>
        /// The direct children of a node, in the order the framework visits them.
        /// </summary>
        internal static IList<Expression> GetChildren(Expression expression)
        {
            var collector = new ChildCollector();
            collector.Collect(expression);
            return collector.Children;
        }

        private sealed class Replacer : ExpressionVisitor
        {
            private readonly Func<Expression, Expression> _replacer;

            public Replacer(Func<Expression, Expression> replacer)
            {
                _replacer = replacer;
            }

            public override Expression Visit(Expression node)
            {
                if (node == null)
                    return null;
                var replacement = _replacer(node);
                if (replacement != null && !ReferenceEquals(replacement, Nothing))
                    return replacement;
                return base.Visit(node);
            }
        }

        private sealed class ChildCollector : ExpressionVisitor
        {
            public readonly List<Expression> Children = new List<Expression>();
            private bool _inRoot;

            public void Collect(Expression root)
            {
                _inRoot = true;
                base.Visit(root);
            }

            public override Expression Visit(Expression node)
            {
                if (node != null && _inRoot)
                    Children.Add(node);
                return node;
            }
        }
    }
}
