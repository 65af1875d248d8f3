/*
 * Provides the common machinery for views that combine an outer and an inner source into one
 * result. BinaryViewArgs bundles both source arguments with the view's own update-target flag; it
 * can be copied as a whole, copied with order dropped, or rebound to new source views. The
 * BinaryView constructor decides which side updates pass through, then initializes both arguments
 * against itself. On maintenance it reads both sides' changes, rebuilds on any reset, and
 * otherwise passes the change maps to the subclass's ProcessLogs. Rebuilds, loading notices and
 * view checks are forwarded to both sources.
 */
using System;
using C1.LiveLinq.LiveViews.Transformation;

namespace C1.LiveLinq.LiveViews
{
    internal struct BinaryViewArgs<TOuter, TInner>
    {
        internal ViewArgument<TOuter> Outer;
        internal ViewArgument<TInner> Inner;
        internal bool IsUpdateTarget;

        internal BinaryViewArgs<TOuter, TInner> Clone()
        {
            return new BinaryViewArgs<TOuter, TInner>
            {
                Outer = Outer.Clone(),
                Inner = Inner.Clone(),
                IsUpdateTarget = IsUpdateTarget
            };
        }

        internal BinaryViewArgs<TOuter, TInner> DestroyOrder()
        {
            return new BinaryViewArgs<TOuter, TInner>()
            {
                Outer = Outer.DestroyOrder(),
                Inner = Inner.DestroyOrder(),
                IsUpdateTarget = IsUpdateTarget
            };
        }

        internal BinaryViewArgs<TOuter, TInner> Clone(ViewImpl<TOuter> newOuter, ViewImpl<TInner> newInner)
        {
            return new BinaryViewArgs<TOuter, TInner>
            {
                Outer = Outer.Clone(newOuter),
                Inner = Inner.Clone(newInner),
                IsUpdateTarget = IsUpdateTarget
            };
        }
    }

    internal abstract class BinaryView<TOuter, TInner, TResult>
        : ViewImpl<TResult>
    {
        protected abstract BinaryView<TOuter, TInner, TResult> Clone(BinaryViewArgs<TOuter, TInner> args);
        protected abstract void ProcessLogs(ChangeMap<TOuter> outerChanges, ChangeMap<TInner> innerChanges);

        public ViewArgument<TOuter> Outer { get; private set; }
        public ViewArgument<TInner> Inner { get; private set; }

        public override IViewArgument ArgView1
        {
            get { return Outer; }
        }

        public override IViewArgument ArgView2
        {
            get { return Inner; }
        }

        /// <summary>
        /// Both source views must be able to maintain the view; the inner one is asked first, and a
        /// refusal there ends the check.
        /// </summary>
        internal override bool CanMaintainView(ViewImpl view, ViewImpl attachedOwner)
        {
            if (!Inner.View.CanMaintainView(view, attachedOwner))
            {
                return false;
            }
            return Outer.View.CanMaintainView(view, attachedOwner);
        }

        public UpdateSide UpdateSide { get; protected set; }

        internal BinaryViewArgs<TOuter, TInner> ViewArgs
        {
            get
            {
                return new BinaryViewArgs<TOuter, TInner>
                {
                    Outer = Outer,
                    Inner = Inner,
                    IsUpdateTarget = IsUpdateTarget
                };
            }
        }

        /// <summary>
        /// The copied arguments keep their own update flags; only the new view's flag is replaced
        /// by the one given.
        /// </summary>
        internal override ViewImpl<TResult> Clone(bool isUpdateTarget)
        {
            var args = ViewArgs.Clone();
            args.IsUpdateTarget = isUpdateTarget;
            return Clone(args);
        }

        /// <summary>
        /// Subclasses that can swap their result selector override this; the default rejects it
        /// with NotSupportedException, which the selector-based Clone below reaches when this is
        /// not overridden.
        /// </summary>
        protected virtual BinaryView<TOuter, TInner, TResult2> Clone<TResult2>(BinaryTransformation<TOuter, TInner, TResult2> transformation)
        {
            throw new NotSupportedException(EMLiveViews.View_NoResultSelector);
        }

        /// <summary>
        /// The lambda is wrapped as a two-argument Function and the current transformation is
        /// cloned with it, so the cast requires Transformation to be a BinaryTransformation of the
        /// same outer and inner types.
        /// </summary>
        internal override ViewImpl<T2> Clone<T2>(System.Linq.Expressions.LambdaExpression resultSelector)
        {
            Expressions.Function<TOuter, TInner, T2> newFunc = new Expressions.Function<TOuter, TInner, T2>(resultSelector);
            BinaryTransformation<TOuter, TInner, T2> newTransformation = ((BinaryTransformation<TOuter, TInner, TResult>)Transformation).Clone(newFunc);
            return Clone(newTransformation);
        }

        internal virtual bool MayHaveTwoUpdateTargets
        {
            get { return false; }
        }

        protected BinaryView(BinaryViewArgs<TOuter, TInner> args)
            : base(args.IsUpdateTarget)
        {
            Outer = args.Outer;
            Inner = args.Inner;
            bool outerShouldUpdate = Outer.IsUpdateTarget;
            bool innerShouldUpdate = Inner.IsUpdateTarget;
            // Two update targets are rejected unless a subclass allows them; when they are
            // allowed, the outer side wins, so UpdateSide never records both.
            if (outerShouldUpdate)
            {
                if (innerShouldUpdate && !MayHaveTwoUpdateTargets)
                {
                    throw new InvalidOperationException(EMLiveViews.BinaryView_BothArgumentsAreUpdateTargets);
                }
            }
            if (outerShouldUpdate)
            {
                UpdateSide = UpdateSide.Outer;
            }
            else if (innerShouldUpdate)
            {
                UpdateSide = UpdateSide.Inner;
            }
            else
            {
                UpdateSide = UpdateSide.None;
            }
            // Each argument is initialized with this view only after Outer, Inner and UpdateSide
            // have been set.
            Outer.Init(this);
            Inner.Init(this);
        }

        internal override bool ProducesNewRows
        {
            get { return true; }
        }

        public override bool IsDeletedStateAvailable
        {
            get
            {
                IBinaryTransformation<TResult> binaryTransformation = (IBinaryTransformation<TResult>)Transformation;
                // A side's deleted state matters only if the transformation keeps a reference to
                // that side's item; e.g. if only the outer reference is kept, the inner view's
                // availability is ignored.
                return (!binaryTransformation.PreservesRefToOuterArg || Outer.View.IsDeletedStateAvailable)
                    && (!binaryTransformation.PreservesRefToInnerArg || Inner.View.IsDeletedStateAvailable);
            }
        }

        /// <summary>
        /// Returns true only when a reset forced a full Rebuild; incremental processing and the
        /// no-change case both return false.
        /// </summary>
        internal override bool MaintainFromLogs()
        {
            SourceChanges<TOuter> outerSourceChanges = Outer.GetChanges(false);
            SourceChanges<TInner> innerSourceChanges = Inner.GetChanges(false);
            
            if (outerSourceChanges == null && innerSourceChanges == null)
            {
                return false;
            }

            if ((outerSourceChanges != null && outerSourceChanges.IsReset)
                || (innerSourceChanges != null && innerSourceChanges.IsReset))
            {
                Rebuild();
                return true;
            }
            else
            {
                ChangeMap<TOuter> outerChanges = null;
                if (outerSourceChanges != null)
                {
                    // Any change set that is not a reset is cast to SetChanges, and a side without
                    // changes reaches ProcessLogs as null, so ProcessLogs must accept a null map
                    // on either side.
                    outerChanges = ((SourceChanges<TOuter>.SetChanges)outerSourceChanges)._changes;
                }
                ChangeMap<TInner> innerChanges = null;
                if (innerSourceChanges != null)
                {
                    innerChanges = ((SourceChanges<TInner>.SetChanges)innerSourceChanges)._changes;
                }
                ProcessLogs(outerChanges, innerChanges);
            }

            return false;
        }

        /// <summary>
        /// Maintenance is deferred while both sources rebuild, so this view then rebuilds once
        /// afterwards, and only if DeferredMaintenance is set when the scope ends.
        /// </summary>
        public override void RebuildRecursive()
        {
            using (DeferMaintenance())
            {
                Outer.View.RebuildRecursive();
                Inner.View.RebuildRecursive();
            }
            if (DeferredMaintenance)
            {
                Rebuild();
            }
        }

        public override void InitUpdaterProperties(UpdaterProperty[] properties)
        {
            // With no update side, the properties are passed to MakeNonUpdatable; otherwise the
            // transformation sets them up against the chosen side's view.
            if (UpdateSide == UpdateSide.None)
            {
                MakeNonUpdatable(properties);
                return;
            }
            BinaryTransformation<TOuter, TInner, TResult> transformation = (BinaryTransformation<TOuter, TInner, TResult>)Transformation;
            transformation.InitUpdaterProperties(UpdateTarget, UpdateSide, properties);
        }

        internal override ViewImpl UpdateTarget
        {
            get
            {
                IViewArgument updateSideViewArg = UpdateSideViewArg;
                if (updateSideViewArg == null) return null;
                return updateSideViewArg.View;
            }
        }

        protected IViewArgument UpdateSideViewArg
        {
            get
            {
                switch (UpdateSide)
                {
                    case UpdateSide.None:
                        return null;
                    case UpdateSide.Outer:
                        return Outer;
                    case UpdateSide.Inner:
                        return Inner;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Both source views are notified before this view's own base handling.
        /// </summary>
        public override void OnExpectedToBeLoaded()
        {
            Outer.View.OnExpectedToBeLoaded();
            Inner.View.OnExpectedToBeLoaded();
            base.OnExpectedToBeLoaded();
        }
   }
}
