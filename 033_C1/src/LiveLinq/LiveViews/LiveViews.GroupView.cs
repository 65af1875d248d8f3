using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.LiveViews.Grouping;
using C1.LiveLinq.Metadata;

namespace C1.LiveLinq.LiveViews
{
    /// <summary>
    /// A Group, as returned by <see cref="LiveExtensions.GroupBy"/> .
    /// </summary>
    /// <typeparam name="TKey">Key type.</typeparam>
    /// <typeparam name="TElement">View element type.</typeparam>
    [DebuggerDisplay("\\{ Count= {Count}, Key= {Key} \\}")]
    [DebuggerTypeProxy(typeof(SequenceDebugView))]
    public sealed class GroupView<TKey, TElement> : View<TElement>, IGrouping<TKey, TElement>
    {
        internal GroupView(ViewImpl<TElement> impl) : base(impl)
        {
        }

        /// <summary>
        /// Gets the key for the current view as specified in <see cref="LiveExtensions.GroupBy"/>.
        /// </summary>
        public TKey Key
        {
            // The root view is expected to implement the grouping interface. If it does not, the
            // cast gives null and reading Key throws.
            get
            {
                // The generic type system in Dotnet does not allow to keep track of inner parameter type, 
                // so the grouping interface is obtained at run time.
                var grouping = RootOp as IGrouping<TKey, ViewRow<TElement>>;
                return grouping.Key;
            }
        }

        /// <summary>
        /// Exposed through the ContentProperty descriptor below, so the name "Content" must stay in
        /// step with it.
        /// </summary>
        [SmartAssembly.Attributes.DoNotPrune]
        [SmartAssembly.Attributes.DoNotObfuscate]
        internal IEnumerable<TElement> Content
        {
            [SmartAssembly.Attributes.DoNotPrune]
            get { return this; }
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return string.Format("{0} Count = {1}, Key = {2} {3}", '{', RootOp.Count, Key, '}');
        }

        internal IGroupImpl<TSource, TKey, TElement> GetImpl<TSource>()
        {
            // The generic type system in Dotnet does not allow to keep track of inner parameter type, 
            // so the internal interface is obtained at run time.
            return RootOp as IGroupImpl<TSource, TKey, TElement>;
        }

        /// <summary>
        /// Gets the view on which we call <see cref="LiveExtensions.GroupBy"/>.
        /// </summary>
        public View Parent
        {
            get
            {
                // A group has no maintenance of its own. Every maintenance member below forwards
                // to the view that produced the groups.
                var group = RootOp as IGroupImpl;
                return group.Owner.Wrapper;
            }
        }

        // Delegated Maintenance

        /// <summary>
        /// Gets and sets the maintenance mode.
        /// </summary>
        public override ViewMaintenanceMode MaintenanceMode
        {
            get { return Parent.MaintenanceMode; }
            set { Parent.MaintenanceMode = value; }
        }

        /// <summary>
        /// Gets whether the view has deferred maintenance.
        /// </summary>
        public override bool DeferredMaintenance
        {
            get { return Parent.DeferredMaintenance; }
        }

        /// <summary>
        /// Rebuilds the entire view indexes from the source collection.
        /// </summary>
        /// <remarks>This will call <see cref="LiveExtensions.GroupBy"/> again in parent</remarks>
        public override void Rebuild()
        {
            Parent.Rebuild();
        }

        /// <summary>
        /// Updates the view from the log of changes, delegated to <see cref="LiveExtensions.GroupBy"/> parent.
        /// </summary>
        public override void Maintain()
        {
            Parent.Maintain();
        }

        /// <summary>
        /// Remove the empty group, delegated to <see cref="LiveExtensions.GroupBy"/> parent.
        /// </summary>
        public override void PurgeEmptyGroups()
        {
            Parent.PurgeEmptyGroups();
        }

        #region Properties
        /// <summary>
        /// The name strings must match the Key and Content members, because descriptors are
        /// resolved by name.
        /// </summary>
        internal static readonly PropertyDescriptor KeyProperty = new ClrProperty(typeof(GroupView<TKey, TElement>), "Key");
        internal static readonly PropertyDescriptor ContentProperty = new ClrProperty(typeof(GroupView<TKey, TElement>), "Content");
        #endregion
    }
}
