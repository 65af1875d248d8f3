/*
 * Base for views computed from a single source view. When ProducesNewRows is false, the view
 * passes source items through: property collections, deleted-state availability, updater
 * properties and new-item creation are then forwarded to the source. Otherwise its own versions
 * are used. Maintenance pulls the source's change log. A reset triggers a full Rebuild, a null or
 * empty log does nothing, and other changes go to the subclass's ProcessLog. The constructor
 * stores the source argument and initializes it with this view, so the source is known before any
 * other member runs.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews.Transformation;

namespace C1.LiveLinq.LiveViews
{
    // Provides the basis for the "View.Select", "View.Where", "Aggregate" and "GroupBy" methods.
    internal abstract class UnaryView<TSource, TResult> : ViewImpl<TResult>
    {
        #region Definition

        protected abstract UnaryView<TSource, TResult> Clone(UnaryViewArguments<TSource> args);

        protected abstract void ProcessLog(SourceChanges<TSource> changes);

        #endregion

        #region ArgViews

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public ViewArgument<TSource> Source { get; private set; }

        public sealed override IViewArgument ArgView1
        {
            get { return Source; }
        }

        internal UnaryViewArguments<TSource> ViewArgs
        {
            // Builds a new arguments object on each read.
            get { return new UnaryViewArguments<TSource> { Source = Source, IsUpdateTarget = IsUpdateTarget }; }
        }

        #endregion

        #region Properties/Methods that define behavior of the View

        // Similar to CreateRowPropertyCollection
        public override bool ItemsAreEnhanced
        {
            get
            {
                if (!ProducesNewRows)
                    return Source.View.ItemsAreEnhanced;
                return base.ItemsAreEnhanced;
            }
        }

        // When a View just passes its source's items through without new instances to represent those items,
        // this property should return the source's Properties.
        // Otherwise it uses the default behavior (created in its constructor).
        protected override ViewRowPropertyDescriptorCollection CreateRowPropertyCollection()
        {
            if (!ProducesNewRows)
                return Source.View.Properties;
            return base.CreateRowPropertyCollection();
        }

        // Similar to CreateRowPropertyCollection
        protected override PropertyDescriptorCollection CreateItemPropertyCollection()
        {
            if (!ProducesNewRows)
                return Source.View.ItemProperties;
            return base.CreateItemPropertyCollection();
        }

        // Similar to CreateRowPropertyCollection
        public override bool IsDeletedStateAvailable
        {
            get
            {
                if (!ProducesNewRows)
                    return Source.View.IsDeletedStateAvailable;
                return DeletedStateOf<TResult>.IsAvailable();
            }
        }

        internal override bool MaintainFromLogs()
        {
            // Changes are requested in order only when this view preserves order.
            var changes = Source.GetChanges(Order == ViewOrder.Preserved);

            // A null log and an empty log both mean there is nothing to apply; the method returns
            // true only after a rebuild caused by a reset.
            if (changes == null)
                return false;

            if (changes.IsReset)
            {
                Rebuild();
                return true;
            }

            if (changes.Count == 0)
                return false;

            // Returns false even if the subclass rebuilt internally while processing the log.
            ProcessLog(changes);
            return false;
        }

        public override void RebuildRecursive()
        {
            // Sources rebuild first, so this view's own Rebuild, done only under
            // DeferredMaintenance, reads their rebuilt state.
            Source.View.RebuildRecursive();
            if (DeferredMaintenance)
                Rebuild();
        }

        internal override ViewImpl UpdateTarget
        {
            get { return Source.View; }
        }

        public override void InitUpdaterProperties(UpdaterProperty[] properties)
        {
            if (!ProducesNewRows)
            {
                Source.View.InitUpdaterProperties(properties);
                return;
            }
            // A view that produces new rows hands updater setup to its transformation, cast to the
            // unary form.
            var transformation = (UnaryTransformation<TSource, TResult>)Transformation;
            transformation.InitUpdaterProperties(Source.View, properties);
        }

        public override Func<TResult> CreateNewItem
        {
            get
            {
                // When "this" view doesn't change its source's row - just forward all its methods to the source:
                if (!ProducesNewRows)
                {
                    // Not all sources have implemented CreateNewItem
                    var vSrc = Source.View as ViewImpl<TResult>;
                    // The factory is forwarded only from a source of the same item type; otherwise
                    // the base factory is used.
                    if (vSrc != null)
                        return vSrc.CreateNewItem;
                }

                return base.CreateNewItem;
            }
        }

        public override void OnExpectedToBeLoaded()
        {
            Source.View.OnExpectedToBeLoaded();
            base.OnExpectedToBeLoaded();
        }

        #endregion

        #region Transformation/Clone

        internal override ViewImpl<TResult> Clone(bool isUpdateTarget)
        {
            // ViewArgs returns a new object, and it is cloned before the flag is set, so this
            // view's own arguments stay as they are.
            var args = ViewArgs.Clone();
            args.IsUpdateTarget = isUpdateTarget;
            return Clone(args);
        }

        protected virtual UnaryView<TSource, TResult2> Clone<TResult2>(Transformation.UnaryTransformation<TSource, TResult2> transformation)
        {
            // "Aggregate" and "GroupBy" views don't support select operators
            throw new NotSupportedException(EMLiveViews.View_NoResultSelector);
        }

        /// <summary>
        /// Turns the lambda into a typed function, derives a transformation from this view's own,
        /// and passes it to the overload above, which aggregation and grouping views reject.
        /// </summary>
        internal override ViewImpl<TResult2> Clone<TResult2>(LambdaExpression resultSelector)
        {
            var func = new Function<TSource, TResult2>(resultSelector);

            var transformation = ((UnaryTransformation<TSource, TResult>)Transformation).Clone(func, true);
            return Clone(transformation);
        }

        #endregion

        #region Attachement

        /// <summary>
        /// Whether another view can be maintained is decided by the source.
        /// </summary>
        internal override bool CanMaintainView(ViewImpl view, ViewImpl attachedOwner)
        {
            return Source.View.CanMaintainView(view, attachedOwner);
        }

        #endregion

        #region Construction / Initialization
        protected UnaryView(UnaryViewArguments<TSource> args)
            : base(args.IsUpdateTarget)
        {
            Source = args.Source;
            // Init receives this view as the consumer of the source argument.
            Source.Init(this);
        }
        #endregion
    }
}
