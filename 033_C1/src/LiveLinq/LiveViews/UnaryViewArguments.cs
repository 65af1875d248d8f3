/*
 * Bundles a unary view's source argument with its update-target flag. Being a struct, it is copied
 * on assignment. Each method returns a new value and leaves the original unchanged.
 */
using System.Linq.Expressions;

namespace C1.LiveLinq.LiveViews
{
    internal struct UnaryViewArguments<TSource>
    {
        internal ViewArgument<TSource> Source;

        internal bool IsUpdateTarget;

        internal UnaryViewArguments<TSource> Clone()
        {
            return new UnaryViewArguments<TSource>
            {
                IsUpdateTarget = this.IsUpdateTarget,
                Source = this.Source.Clone()
            };
        }

        /// <summary>
        /// Keeps the flag but points the cloned source argument at newSource.
        /// </summary>
        internal UnaryViewArguments<TSource> Clone(ViewImpl<TSource> newSource)
        {
            return new UnaryViewArguments<TSource>
            {
                IsUpdateTarget = this.IsUpdateTarget,
                Source = this.Source.Clone(newSource)
            };
        }

        /// <summary>
        /// Same as Clone, except the source goes through DestroyOrder.
        /// </summary>
        internal UnaryViewArguments<TSource> DestroyOrder()
        {
            return new UnaryViewArguments<TSource>
                       {
                           Source = this.Source.DestroyOrder(),
                           IsUpdateTarget = this.IsUpdateTarget
                       };
        }
    }
}
