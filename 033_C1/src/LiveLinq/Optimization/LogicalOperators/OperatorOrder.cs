/*
 * Describes how far an operator keeps the order of its input. Original and WeakOriginal are shared
 * singletons, null means no order, and PreferredOrder carries sort keys. Merge combines this order
 * with a second one: Original yields the second, WeakOriginal survives only against Original, and
 * PreferredOrder keeps itself. For and ToViewOrder translate to and from the public ViewOrder
 * enum.
 */
namespace C1.LiveLinq.Optimization.LogicalOperators
{
    using System;
    using LiveViews;

    abstract class OperatorOrder
    {
        private sealed class OriginalOrder : OperatorOrder
        {
            public override OperatorOrder Merge(OperatorOrder second)
            {
                return second;
            }
        }

        private sealed class WeakOriginalOrder : OperatorOrder
        {
            public override OperatorOrder Merge(OperatorOrder second)
            {
                // For example, WeakOriginal merged with WeakOriginal, or with a PreferredOrder,
                // gives null, meaning no order.
                return second == Original ? this : null;
            }
        }

        public abstract OperatorOrder Merge(OperatorOrder second);

        /// <summary>
        /// The singletons are compared by reference in Merge and ToViewOrder, so they must not be
        /// replaced by other instances.
        /// </summary>
        public static OperatorOrder Original = new OriginalOrder();

        public static OperatorOrder WeakOriginal = new WeakOriginalOrder();

        public static OperatorOrder For(ViewOrder order)
        {
            switch (order)
            {
                case ViewOrder.Preserved:
                    return Original;

                case ViewOrder.PartiallyPreserved:
                    return WeakOriginal;

                case ViewOrder.NotPreserved:
                    return null;
            }

            // Any value outside the three handled cases throws ArgumentOutOfRangeException.
            throw new ArgumentOutOfRangeException("order");
        }

        public static ViewOrder ToViewOrder(OperatorOrder order)
        {
            if (order == null)
                return ViewOrder.NotPreserved;
            
            if (order == Original)
                return ViewOrder.Preserved;
            
            if (order == WeakOriginal)
                return ViewOrder.PartiallyPreserved;
            
            // A PreferredOrder is neither singleton, so it maps to NotPreserved.
            return ViewOrder.NotPreserved;
        }
    }

    sealed class PreferredOrder : OperatorOrder
    {
        public System.Collections.Generic.IList<IKeyComponent> Keys { get; private set; }

        public PreferredOrder(System.Collections.Generic.IList<IKeyComponent> keys)
        {
            this.Keys = keys;
        }

        /// <summary>
        /// Copies the keys with ToList, so later changes to the source sequence do not reach Keys.
        /// </summary>
        public PreferredOrder(System.Collections.Generic.IEnumerable<IKeyComponent> keys) : this(System.Linq.Enumerable.ToList(keys))
        {
        }

        public override OperatorOrder Merge(OperatorOrder second)
        {
            // Keeps its own keys whatever order it is merged with.
            return this;
        }
    }
}
