using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews.Ordering;

namespace C1.LiveLinq.LiveViews
{
    /// <summary>
    /// A <see cref="View{T}"/> that has been sorted.
    /// </summary>
    /// <typeparam name="T">Element type of the sorted <see cref="View{T}"/>.</typeparam>
    public class OrderedView<T> : View<T>
    {
        internal OrderedView(OrderingViewImpl<T> impl) : base(impl) {}

        /// <summary>
        /// Performs a subsequent ordering of the elements in a <see cref="OrderedView{TElement}"/> key in ascending order.
        /// </summary>
        public OrderedView<T> ThenBy<TKey>(Expression<Func<T, TKey>> keySelector)
        {
            return ThenBy(keySelector, true);
        }

        /// <summary>
        /// Performs a subsequent ordering of the elements in a <see cref="OrderedView{TElement}"/> key in descending order.
        /// </summary>
        public OrderedView<T> ThenByDescending<TKey>(Expression<Func<T, TKey>> keySelector)
        {
            return ThenBy(keySelector, false);
        }

        /// <summary>
        /// Earlier key segments are copied and the new key is appended as the least significant
        /// one. The result is a new view over cloned arguments, and this view is left unchanged.
        /// </summary>
        internal OrderedView<T> ThenBy<TKey>(Expression<Func<T, TKey>> keySelector, bool ascending)
        {
            var impl = RootOp as OrderingViewImpl<T>;

            var keySegments = new IOrderingKeySegment<T>[impl._keySegments.Length + 1];
            Array.Copy(impl._keySegments, keySegments, impl._keySegments.Length);

            keySegments[keySegments.Length - 1] = new OrderingKeySegment<T, TKey>(keySelector.ToFunc(), ascending);
            var columns = new OrderingViewImpl<T>(impl.ViewArgs.Clone(), keySegments);
            return columns.Wrapper;
        }
    }
}
