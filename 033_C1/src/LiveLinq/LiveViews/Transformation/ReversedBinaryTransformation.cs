/*
 * Adapts a binary transformation by swapping its outer and inner roles. Each call and property is
 * forwarded to the wrapped transformation with the two arguments, functions and flags exchanged,
 * so a join built one way round can be used the other way. Owner is not copied; it is read and
 * written straight through to the wrapped transformation.
 */
using System;

using C1.LiveLinq.Expressions;

using SysExpr = System.Linq.Expressions;

namespace C1.LiveLinq.LiveViews.Transformation
{
    /// <summary>
    /// Класс для свапнутых трансформаций
    /// </summary>
    internal class ReversedBinaryTransformation<TOuter, TInner, TResult> : IBinaryTransformation<TOuter, TInner, TResult>
    {
        private readonly IBinaryTransformation<TInner, TOuter, TResult> _baseTransformation;

        public ReversedBinaryTransformation(IBinaryTransformation<TInner, TOuter, TResult> baseTransformation)
        {
            _baseTransformation = baseTransformation;
        }

        public ViewImpl<TResult> Owner
        {
            get { return _baseTransformation.Owner; }
            set { _baseTransformation.Owner = value; }
        }

        /// <summary>
        /// The outer value goes into the base's inner slot and the inner value into its outer slot.
        /// </summary>
        public TResult Transform(TOuter outer, TInner inner)
        {
            return _baseTransformation.Transform(inner, outer);
        }

        /// <summary>
        /// An inner-side edit here is an outer-side edit for the base, so the update handlers are
        /// crossed over.
        /// </summary>
        public bool UpdateRowAfterInnerEdit(ViewRow<TResult> row, int ordinal, bool isModification)
        {
            return _baseTransformation.UpdateRowAfterOuterEdit(row, ordinal, isModification);
        }

        public bool UpdateRowAfterOuterEdit(ViewRow<TResult> row, int ordinal, bool isModification)
        {
            return _baseTransformation.UpdateRowAfterInnerEdit(row, ordinal, isModification);
        }

        public bool PreservesRefToInnerArg { get { return _baseTransformation.PreservesRefToOuterArg; } }

        public bool PreservesRefToOuterArg { get { return _baseTransformation.PreservesRefToInnerArg; } }

        public Func<TResult, TOuter> InversedOuterFunc { get { return _baseTransformation.InversedInnerFunc; } }

        public Func<TResult, TInner> InversedInnerFunc { get { return _baseTransformation.InversedOuterFunc; } }

        public Function<TOuter, TInner, TResult> Function
        {
            // The base function is reordered with AsReversed so its parameter order matches the
            // swapped argument order.
            get { return _baseTransformation.Function.AsReversed(); }
        }
    }
}
