/*
 * Collects the property chains that a lambda reads from its own parameters, by walking the
 * lambda's body recursively.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace C1.Data.ClientDb
{
    internal static class ExpressionDependencies
    {
        /// <summary>
        /// The property paths that the lambda reads from its parameters: for x =&gt; x.A.B &gt; 1
        /// &amp;&amp; x.C the paths A.B and C.
        /// </summary>
        public static IEnumerable<PropertyInfo[]> FindPropertyDependencies(this LambdaExpression lambda)
        {
            var paths = new List<PropertyInfo[]>();
            Collect(lambda.Body, lambda.Parameters, paths);
            return paths;
        }

        private static void Collect(Expression expression, IList<ParameterExpression> parameters, List<PropertyInfo[]> paths)
        {
            var path = new List<PropertyInfo>();
            var node = expression;
            // Climbs from the outermost access inward, inserting each property at the front, so
            // x.A.B gives [A, B]. A field or a method call ends the chain.
            while (node is MemberExpression && ((MemberExpression)node).Member is PropertyInfo)
            {
                path.Insert(0, (PropertyInfo)((MemberExpression)node).Member);
                node = ((MemberExpression)node).Expression;
            }
            if (path.Count > 0 && node is ParameterExpression && parameters.Contains((ParameterExpression)node))
            {
                // A recorded chain is not searched any further, so x.A.B does not also add A on
                // its own. Repeats such as x.C || x.C are each added.
                paths.Add(path.ToArray());
                return;
            }
            foreach (var child in C1.ExpressionExtensions.GetChildren(expression))
                Collect(child, parameters, paths);
        }
    }
}
