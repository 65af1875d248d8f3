/*
 * Decides whether one filter predicate provably accepts every item another accepts, and whether
 * two filter sets hold the same expressions. The visitor walks the predicate body while a stack
 * holds the sub-predicate node at the same position. Lambda parameters are matched by position
 * through maps built for each lambda. Only structurally equal expressions and comparisons of a
 * shared left operand against constants are recognized. Anything else yields false, so false means
 * "not proven" rather than "disproved".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;

namespace C1.Data
{
    internal static class PredicateAnalysis
    {
        /// <summary>
        /// Returns a Boolean indicating whether <paramref name="predicate"/> definitively returns a non-empty
        /// result every time that <paramref name="subPredicate"/> does. 
        /// </summary>
        public static bool Includes(LambdaExpression predicate, LambdaExpression subPredicate)
        {
            if (predicate == null)
                throw new ArgumentNullException("predicate");

            if (subPredicate == null)
                throw new ArgumentNullException("subPredicate");

            // Parameters are compared by index, so both lambdas must take the same number of them.
            if (predicate.Parameters.Count != subPredicate.Parameters.Count)
                throw new ArgumentException();

            return new PredicateIncludes().Includes(predicate, subPredicate);
        }

        public static bool Includes<T>(IEnumerable<IItemFilter<T>> superFilters, IEnumerable<IItemFilter<T>> subFilters)
        {
            // True when each super filter includes at least one sub filter. It is true for an
            // empty super set. Example: {x > 5} against {x >= 7, y == 1} is true because x > 5
            // includes x >= 7.
            return !superFilters.Any(f1 => !subFilters.Any(f2 => PredicateAnalysis.Includes(f1.Expression, f2.Expression)));
        }

        public static bool Match<T>(IEnumerable<IItemFilter<T>> lhs, IEnumerable<IItemFilter<T>> rhs)
        {
            // Order is ignored and duplicate expressions collapse, because matching is done by set
            // equality.
            var set1 = new HashSet<Expression>(
                              lhs.Select(f => f.Expression), new ExpressionEqualityComparer(ExpressionComparisonOptions.ParametersByIndex));
            var set2 = new HashSet<Expression>((
                              rhs.Select(f => f.Expression)), new ExpressionEqualityComparer(ExpressionComparisonOptions.ParametersByIndex));
            return set1.SetEquals(set2);
        }

        private class PredicateIncludes : ExpressionVisitor<Boolean>
        {
            ExpressionEqualityComparer _equalityComparer = new ExpressionEqualityComparer(ExpressionComparisonOptions.ParametersByIndex);
            Dictionary<ParameterExpression, Int32> _predicateParameterMap;
            Dictionary<ParameterExpression, Int32> _subPredicateParameterMap;
            /// <summary>
            /// Pushed and popped around each dispatch so the binary visit can see its counterpart.
            /// </summary>
            Stack<Expression> _currentSubPredicateExpression = new Stack<Expression>();

            private bool ExpressionsEqual(Expression x, Expression y)
            {
                return _equalityComparer.Equals(x, _predicateParameterMap, y, _subPredicateParameterMap);
            }

            public Boolean Includes(LambdaExpression predicate, LambdaExpression subPredicate)
            {
                // The maps must be rebuilt per call, because ExpressionsEqual depends on them.
                _predicateParameterMap = Lambda.GetParametersMap(predicate);
                _subPredicateParameterMap = Lambda.GetParametersMap(subPredicate);
                return Visit(predicate.Body, subPredicate.Body);
            }

            private Boolean Visit(Expression x, Expression y)
            {
                // Equal subtrees include each other, which covers non-binary and non-constant
                // nodes.
                if (_equalityComparer.Equals(x, _predicateParameterMap, y, _subPredicateParameterMap))
                {
                    return true;
                }
                _currentSubPredicateExpression.Push(y);
                try
                {

                    return Visit(x);
                }
                finally
                {
                    // Popping in finally keeps the stack balanced even when a visit throws.
                    _currentSubPredicateExpression.Pop();
                }
            }

            /// <summary>
            /// Any node kind without a specific rule is never proven to include anything.
            /// </summary>
            protected override Boolean DefaultVisit(Expression x)
            {
                return false;
            }

            protected override Boolean VisitBinary(BinaryExpression x)
            {
                var y = _currentSubPredicateExpression.Peek() as BinaryExpression;
                if (y == null)
                    return false;

                // Normalizing lets 5 < x be compared as x > 5. The result is null when neither
                // side is a constant or the operator can't be reversed.
                x = WithConstantOnRight(x);
                y = WithConstantOnRight(y);

                // Only comparisons over the same left operand, such as the same member, are
                // compared.
                if (x == null || y == null || !ExpressionsEqual(x.Left, y.Left))
                    return false;

                if (ExpressionsEqual(x, y))
                    return true;

                // Only the predicate's operator and constant and the sub-predicate's operator and
                // constant remain to decide the result.
                return BinaryIncludes(x.NodeType, x.Right, y.NodeType, y.Right);
            }

            private BinaryExpression WithConstantOnRight(BinaryExpression expr)
            {
                if (expr.Right.StripConversion().NodeType == ExpressionType.Constant)
                    return expr;

                if (expr.Left.StripConversion().NodeType == ExpressionType.Constant)
                {
                    // Swapping operands mirrors ordering operators, while == and != keep their
                    // meaning.
                    var type = ReverseType(expr.NodeType);
                    if (type != null)
                        return Expression.MakeBinary(type.Value, expr.Right, expr.Left, expr.IsLiftedToNull, expr.Method, expr.Conversion);
                }
                return null;
            }

            private ExpressionType? ReverseType(ExpressionType type)
            {
                switch (type)
                {
                    case ExpressionType.Equal:
                        return ExpressionType.Equal;

                    case ExpressionType.NotEqual:
                        return ExpressionType.NotEqual;

                    case ExpressionType.LessThanOrEqual:
                        return ExpressionType.GreaterThanOrEqual;

                    case ExpressionType.LessThan:
                        return ExpressionType.GreaterThan;

                    case ExpressionType.GreaterThan:
                        return ExpressionType.LessThan;

                    case ExpressionType.GreaterThanOrEqual:
                        return ExpressionType.LessThanOrEqual;

                    default:
                        return null;
                }
            }

            private bool BinaryIncludes(ExpressionType operator1, Expression operand1, ExpressionType operator2, Expression operand2)
            {
                // Only Equal and the greater-than forms on the predicate side can yield true.
                // Every other operator falls through to false.
                switch (operator1)
                {
                    case ExpressionType.Equal:
                        if (operator2 == ExpressionType.Equal)
                            return ExpressionsEqual(operand1, operand2);
                        break;

                    case ExpressionType.GreaterThan:
                    case ExpressionType.GreaterThanOrEqual:
                        switch (operator2)
                        {
                            case ExpressionType.Equal:
                            case ExpressionType.GreaterThan:
                            case ExpressionType.GreaterThanOrEqual:
                                var comparison = Compare(operand1, operand2);
                                // Example: x > 5 includes x >= 7 because 5 < 7, but it does not
                                // include x == 5. By contrast, x >= 5 includes x == 5 because 5 <=
                                // 5. A null comparison makes both tests false.
                                if (operator1 == ExpressionType.GreaterThan && operator2 != ExpressionType.GreaterThan)
                                    return comparison < 0;
                                else
                                    return comparison <= 0;
                        }
                        break;
                }
                return false;
            }

            private Int32? Compare(Expression a, Expression b)
            {
                var lhs = a.StripConversion() as ConstantExpression;
                var rhs = b.StripConversion() as ConstantExpression;
                if (lhs != null && rhs != null)
                {
                    try
                    {
                        // Comparer.Default throws when the values can't be compared. The catch
                        // turns that into null, which makes the inclusion false.
                        return Comparer.Default.Compare(lhs.Value, rhs.Value);
                    }
                    catch
                    {
                    }
                }

                return null;
            }
        }
    }
}
