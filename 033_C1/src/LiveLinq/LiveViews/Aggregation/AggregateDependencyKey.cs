/*
 * Identifies an aggregation over a source view by its kind and an optional array of lambda
 * expressions, so that equal aggregations requested on the same source share one cached view.
 * Equality compares the expressions structurally, matching parameters by position, and the hash
 * code combines the same parts in the same order, so two keys built from separately written but
 * identical lambdas land in the same dictionary slot. FindInSourceOrCreate looks the key up in the
 * dependent-object bag of the source's root operator. It creates and stores a new view only when
 * none is found, and always returns the view's wrapper.
 */
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.LiveViews.Aggregation
{
    internal class AggregationKey
    {
        AggregationKind _kind;
        LambdaExpression[] _expressions;

        /// <summary>
        /// Parameters are compared by index, so x =&gt; x.A and y =&gt; y.A count as equal;
        /// GetHashCode uses the same comparer so that it agrees with Equals.
        /// </summary>
        readonly ExpressionEqualityComparer _comparer = new ExpressionEqualityComparer(ExpressionComparisonOptions.ParametersByIndex);

        /// <summary>
        /// A key with no expressions equals only other keys of the same kind whose expressions are
        /// also null.
        /// </summary>
        internal AggregationKey(AggregationKind kind)
        {
            _kind = kind;
        }

        internal AggregationKey(AggregationKind kind, params LambdaExpression[] expressions)
        {
            _kind = kind;
            _expressions = expressions;
        }

        public override bool Equals(object other)
        {
            var otherKey = other as AggregationKey;
            if (otherKey == null)
                return false;

            return Equals(otherKey);
        }

        private bool Equals(AggregationKey other)
        {
            if (_kind != other._kind)
                return false;
            // A key with null expressions never equals one that has an array, even an empty one.
            if ((_expressions == null) != (other._expressions == null))
                return false;
            if (_expressions == null)
                return true;
            if (_expressions.Length != other._expressions.Length)
                return false;

            for (int i = 0; i < _expressions.Length; i++)
            {
                if (!_comparer.Equals(_expressions[i], other._expressions[i]))
                    return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            int hash = _kind.GetHashCode();

            if (_expressions != null)
            {
                foreach (var expr in _expressions)
                {
                    // Multiply-then-xor mixes each expression hash in turn, so the same
                    // expressions in another order usually hash differently, which fits the
                    // order-sensitive loop in Equals.
                    hash = (hash * 397) ^ _comparer.GetHashCode(expr);
                }
            }

            return hash;
        }

        internal static AggregationView<TSource, TResult> FindInSourceOrCreate<TSource, TResult>(
              View<TSource> source, AggregationKey key, System.Func<AggregationViewImpl<TSource, TResult>> createNewView)
        {
            object cachedValue;
            // TryGetValue leaves cachedValue null on a miss, and the branch below tests exactly
            // that.
            source.RootOp.DependentObjectsBag.TryGetValue(key, out cachedValue);

            Assert.IsNullOrIs<AggregationViewImpl<TSource, TResult>>(cachedValue);

            if (cachedValue == null)
            {
                // create a new one:
                cachedValue = createNewView();

                // The key was just found absent, so Add stores the new view for any later lookup
                // with an equal key.
                source.RootOp.DependentObjectsBag.Add(key, cachedValue);
            }

            return ((AggregationViewImpl<TSource, TResult>)cachedValue).Wrapper;
        }

        internal static AggregationView<TSource, TResult> FindInSourceOrCreate<TSource, TResult>(
              View<TSource> source, AggregationKind kind, System.Func<AggregationViewImpl<TSource, TResult>> createNewView)
        {
            var key = new AggregationKey(kind);
            return AggregationKey.FindInSourceOrCreate(source, key, createNewView);
        }
    }
}
