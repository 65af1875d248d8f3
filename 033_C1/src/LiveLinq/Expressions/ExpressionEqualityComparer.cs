/*
 * Matches two expression trees by walking them together. AreEqual checks node kind and type,
 * handles parameters, constants and lambdas directly, checks other nodes' own data through
 * SameNodeData, then recurses into the children from ExpressionExtensions.GetChildren. A
 * dictionary passed through the recursion maps each lambda parameter of x to the node it must
 * match in y, and it is filled as lambdas are entered. Hash walks the same children, carrying a
 * list of enclosing lambda parameters so its results agree with position-based matching.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace C1.LiveLinq.Expressions
{
    /// <summary>
    /// Compares expression trees by their structure: node kinds, types, members, methods and
    /// constant values. With ParametersByIndex the parameters of two lambdas match by position,
    /// so x =&gt; x.A equals y =&gt; y.A; otherwise a parameter only equals itself. With
    /// IgnoreOrder the operands of a commutative operator may come in either order.
    /// </summary>
    internal class ExpressionEqualityComparer : IEqualityComparer<Expression>
    {
        private readonly ExpressionComparisonOptions _options;

        public ExpressionEqualityComparer(ExpressionComparisonOptions options)
        {
            _options = options;
        }

        private bool ParametersByIndex
        {
            get { return (_options & ExpressionComparisonOptions.ParametersByIndex) != 0; }
        }

        public bool Equals(Expression x, Expression y)
        {
            // Starts with an empty map, so a parameter not bound by a lambda inside the tree
            // matches only when both sides are the very same node, through the ReferenceEquals
            // check.
            return AreEqual(x, y, new Dictionary<ParameterExpression, ParameterExpression>());
        }

        /// <summary>
        /// Compares two expressions whose free parameters match when the maps give them the same
        /// position.
        /// </summary>
        public bool Equals(Expression x, Dictionary<ParameterExpression, int> xParameters, Expression y, Dictionary<ParameterExpression, int> yParameters)
        {
            // Pairs each x parameter with the y parameter at the same position. If several y
            // parameters share a position, the first one found wins.
            var parameters = new Dictionary<ParameterExpression, ParameterExpression>();
            foreach (var px in xParameters)
            {
                var py = yParameters.FirstOrDefault(p => p.Value == px.Value).Key;
                // When no y parameter has the position, FirstOrDefault gives a default pair with a
                // null key; that x parameter stays unmapped and then matches only itself.
                if (py != null)
                    parameters[px.Key] = py;
            }
            return AreEqual(x, y, parameters);
        }

        public int GetHashCode(Expression obj)
        {
            // Uses a fresh scope for each call; Hash pushes and pops lambda parameters on it as it
            // descends.
            return Hash(obj, new List<ParameterExpression>());
        }

        private bool AreEqual(Expression x, Expression y, Dictionary<ParameterExpression, ParameterExpression> parameters)
        {
            if (ReferenceEquals(x, y))
                return true;
            // Nodes of different kinds or result types never match, so each case below can cast y
            // to the same node class as x.
            if (x == null || y == null || x.NodeType != y.NodeType || x.Type != y.Type)
                return false;

            switch (x.NodeType)
            {
                case ExpressionType.Parameter:
                    ParameterExpression mapped;
                    // With ParametersByIndex the map holds y's parameter at the same position.
                    // Without it, the map holds x's own parameter, so the two trees must share
                    // that parameter node.
                    return parameters.TryGetValue((ParameterExpression)x, out mapped) && mapped == y;
                case ExpressionType.Constant:
                    // object.Equals is used, so two null constants match and boxed values compare
                    // by value.
                    return Equals(((ConstantExpression)x).Value, ((ConstantExpression)y).Value);
                case ExpressionType.Lambda:
                    var lx = (LambdaExpression)x;
                    var ly = (LambdaExpression)y;
                    // The delegate type was already compared through Type above, so only the
                    // parameter count and the type at each position are checked here.
                    if (lx.Parameters.Count != ly.Parameters.Count)
                        return false;
                    for (int i = 0; i < lx.Parameters.Count; i++)
                    {
                        if (lx.Parameters[i].Type != ly.Parameters[i].Type)
                            return false;
                        // Entries go into the shared map and are not removed after the body, so
                        // they stay in place for later sibling comparisons. A nested lambda
                        // reusing a parameter overwrites its entry.
                        parameters[lx.Parameters[i]] = ParametersByIndex ? ly.Parameters[i] : lx.Parameters[i];
                    }
                    return AreEqual(lx.Body, ly.Body, parameters);
            }

            // Members, methods, type operands and constructors are not among the children from
            // GetChildren, so they must be compared here.
            if (!SameNodeData(x, y))
                return false;

            var cx = ExpressionExtensions.GetChildren(x);
            var cy = ExpressionExtensions.GetChildren(y);
            if (cx.Count != cy.Count)
                return false;
            // Children are first compared pairwise in order; the swapped order is tried only when
            // that fails.
            if (AllEqual(cx, cy, parameters))
                return true;
            // A commutative operator may have its two operands swapped.
            return (_options & ExpressionComparisonOptions.IgnoreOrder) != 0 && IsCommutative(x.NodeType) && cx.Count == 2
                && AreEqual(cx[0], cy[1], parameters) && AreEqual(cx[1], cy[0], parameters);
        }

        private bool AllEqual(IList<Expression> x, IList<Expression> y, Dictionary<ParameterExpression, ParameterExpression> parameters)
        {
            for (int i = 0; i < x.Count; i++)
            {
                if (!AreEqual(x[i], y[i], parameters))
                    return false;
            }
            return true;
        }

        private static bool IsCommutative(ExpressionType type)
        {
            // Equal and NotEqual count as commutative along with the arithmetic, bitwise and
            // logical operators listed. Subtraction, division and ordering comparisons do not.
            switch (type)
            {
                case ExpressionType.Add:
                case ExpressionType.AddChecked:
                case ExpressionType.Multiply:
                case ExpressionType.MultiplyChecked:
                case ExpressionType.And:
                case ExpressionType.Or:
                case ExpressionType.ExclusiveOr:
                case ExpressionType.AndAlso:
                case ExpressionType.OrElse:
                case ExpressionType.Equal:
                case ExpressionType.NotEqual:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// What a node holds besides its child expressions.
        /// </summary>
        private static bool SameNodeData(Expression x, Expression y)
        {
            // Every cast of y below relies on AreEqual having already found the same node type on
            // both sides.
            var mx = x as MemberExpression;
            if (mx != null)
                return mx.Member == ((MemberExpression)y).Member;
            var cx = x as MethodCallExpression;
            if (cx != null)
                return cx.Method == ((MethodCallExpression)y).Method;
            var ux = x as UnaryExpression;
            // For unary and binary nodes only the operator method is compared. It is null for
            // built-in operators, so two built-in operators of one kind match.
            if (ux != null)
                return ux.Method == ((UnaryExpression)y).Method;
            var bx = x as BinaryExpression;
            if (bx != null)
                return bx.Method == ((BinaryExpression)y).Method;
            var tx = x as TypeBinaryExpression;
            if (tx != null)
                return tx.TypeOperand == ((TypeBinaryExpression)y).TypeOperand;
            var nx = x as NewExpression;
            if (nx != null)
                return SameNew(nx, (NewExpression)y);
            var ix = x as MemberInitExpression;
            if (ix != null)
                return SameNew(ix.NewExpression, ((MemberInitExpression)y).NewExpression)
                    && ix.Bindings.Select(b => b.Member).SequenceEqual(((MemberInitExpression)y).Bindings.Select(b => b.Member))
                    && ix.Bindings.Select(b => b.BindingType).SequenceEqual(((MemberInitExpression)y).Bindings.Select(b => b.BindingType));
            // Any other node kind is judged only by its node type, result type and children.
            return true;
        }

        private static bool SameNew(NewExpression x, NewExpression y)
        {
            if (x.Constructor != y.Constructor)
                return false;
            // Members is null when the new expression was built without member information, and
            // then both sides must lack it.
            if (x.Members == null || y.Members == null)
                return x.Members == y.Members;
            return x.Members.SequenceEqual(y.Members);
        }

        /// <summary>
        /// Children are combined without regard to their order, so the hash suits both options.
        /// </summary>
        private int Hash(Expression expression, List<ParameterExpression> scope)
        {
            if (expression == null)
                return 0;
            // Multiplying by 397 spreads the node type before the result type's hash is xored in.
            // For example, a node type value of 2 gives 794 before the xor.
            int hash = (int)expression.NodeType * 397 ^ expression.Type.GetHashCode();
            switch (expression.NodeType)
            {
                case ExpressionType.Parameter:
                    // The position counts from the first parameter of the outermost enclosing
                    // lambda. For example, in x => y => x + y, x gets 0 and y gets 1. A parameter
                    // outside every lambda, or any parameter when ParametersByIndex is off, hashes
                    // by its own identity.
                    var index = scope.IndexOf((ParameterExpression)expression);
                    return hash ^ (ParametersByIndex && index >= 0 ? index : expression.GetHashCode());
                case ExpressionType.Constant:
                    var value = ((ConstantExpression)expression).Value;
                    return hash ^ (value == null ? 0 : value.GetHashCode());
                case ExpressionType.Lambda:
                    var lambda = (LambdaExpression)expression;
                    // Parameters are pushed for the body and popped afterwards, so sibling
                    // expressions see only their own enclosing lambdas.
                    scope.AddRange(lambda.Parameters);
                    hash ^= Hash(lambda.Body, scope);
                    scope.RemoveRange(scope.Count - lambda.Parameters.Count, lambda.Parameters.Count);
                    return hash;
                // Only member and method identity are hashed here. Other node data, such as
                // constructors and operator methods, is left to Equals, and equal trees still get
                // equal hashes.
                case ExpressionType.MemberAccess:
                    hash ^= ((MemberExpression)expression).Member.GetHashCode();
                    break;
                case ExpressionType.Call:
                    hash ^= ((MethodCallExpression)expression).Method.GetHashCode();
                    break;
            }
            // These are the same children AreEqual compares, so equal trees add up the same child
            // hashes.
            foreach (var child in ExpressionExtensions.GetChildren(expression))
                hash += Hash(child, scope);
            return hash;
        }
    }
}
