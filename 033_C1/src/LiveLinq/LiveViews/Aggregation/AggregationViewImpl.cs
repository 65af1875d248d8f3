/*
 * Base for aggregation views: unary views over one source whose output is a computed value rather
 * than source rows. Each view wraps itself in an AggregationView and publishes one item property,
 * named Value. Value and the non-generic IAggregationView.Value both call the abstract GetValue
 * with exceptions allowed. Cloning goes through a subclass's Clone that takes only the source, and
 * a clone requested as an update target is refused, since this view reports no update target.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using C1.LiveLinq.Metadata;
using C1.LiveLinq.Optimization;
using C1.LiveLinq.Optimization.LogicalOperators;

namespace C1.LiveLinq.LiveViews.Aggregation
{
    // Non-statful equivalent of " C1.LiveLinq.View<TResult>", " GroupBy" and "GroupJoin"
    internal abstract class AggregationViewImpl<TSource, TResult> : UnaryView<TSource, TResult>, IAggregationView<TResult>, IAggregationView
    {
        protected AggregationViewImpl(ViewArgument<TSource> source)
            : base(new UnaryViewArguments<TSource> { Source = source })
        {
        }

        internal override View<TResult> CreateWrapper()
        {
            return new AggregationView<TSource, TResult>(this);
        }

        /// <summary>
        /// Narrows the base wrapper to the AggregationView type that CreateWrapper creates.
        /// </summary>
        new internal AggregationView<TSource, TResult> Wrapper
        {
            get { return (AggregationView<TSource, TResult>)base.Wrapper; }
        }

        #region IAggregationView

        public abstract TResult GetValue(bool allowExceptions = true);

        #region Maintained Value Expectations

        public Func<object, TResult> ExpectedValueFactory { get; set; }

        public object ExpectedValueFactorySource { get; set; }
        
        #endregion  // Maintained Value Expectations

        /// <summary>
        /// See <seealso cref="IAggregationView"/> for explanation.
        /// </summary>
        internal override bool ProducesNewRows
        {
            // True because the result row is a new object; UnaryView therefore builds property
            // collections here instead of borrowing the source's.
            get { return true; }
        }

        public TResult Value
        {
            get { return GetValue(); }
        }

        object IAggregationView.Value
        {
            get { return this.Value; }
        }

        #endregion  // IAggregationView

        #region Logical Optimizations Details
        public override OperatorType OpType
        {
            get { return OperatorType.Aggregation; }
        }
        #endregion  // Logical Optimizations Details

        #region Definition

        protected abstract UnaryView<TSource, TResult> Clone(ViewArgument<TSource> newSource);

        #endregion

        #region Clone Suport

        protected override UnaryView<TSource, TResult> Clone(UnaryViewArguments<TSource> args)
        {
            // An aggregate cannot be edited through, so a clone requested as an update target
            // fails.
            if (args.IsUpdateTarget)
                throw new InvalidOperationException(EMLiveViews.AggregationView_CantBeUpdateTarget);

            return Clone(args.Source);
        } 

        #endregion

        #region Property Collections

        // add "Value" to prop collection:
        protected override PropertyDescriptorCollection CreateItemPropertyCollection()
        {
            // The item property collection holds exactly one descriptor, Value, of type TResult.
            var valueDescriptor = new ThisPropertyDescriptor(typeof(TResult), "Value");
            return new PropertyDescriptorCollection(new PropertyDescriptor[] { valueDescriptor });
        }

        #endregion

        #region UpdateTarget/CreateNewItem/MayConvertNewToOld

        internal override ViewImpl UpdateTarget
        {
            get { return null; }
        }

        internal override bool MarkRowsAsDetachedBeforeRebuild
        {
            get { return false; }
        }

        #endregion
    }
}
