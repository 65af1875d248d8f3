/*
 * Holds a typed, read-only sequence of ViewRowPropertyDescriptor on top of the local
 * PropertyDescriptorCollection. Building one also stamps each descriptor's Ordinal with its
 * position. The typed indexers and enumerator cast the base items back, and the IList<T> members
 * forward to base members. Because the base wraps its list as read-only, the mutating members
 * throw NotSupportedException.
 */
using System.ComponentModel;

namespace C1.LiveLinq.LiveViews
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    [DebuggerTypeProxy(typeof(SequenceDebugView))]
    class ViewRowPropertyDescriptorCollection : PropertyDescriptorCollection, IList<ViewRowPropertyDescriptor>
    {
        /// <summary>
        /// A shared instance with no properties.
        /// </summary>
        internal static readonly ViewRowPropertyDescriptorCollection Empty = new ViewRowPropertyDescriptorCollection(EmptyArray<ViewRowPropertyDescriptor>.Instance);

        internal ViewRowPropertyDescriptorCollection(ViewRowPropertyDescriptor[] properties)
            : base(properties.Cast<PropertyDescriptor>().ToArray(), readOnly: true)
        {
            // For example, the third descriptor gets Ordinal 2. A descriptor placed in two
            // collections keeps the ordinal from whichever was built last.
            for (int i = 0; i < properties.Length; i++)
            {
                ((IViewRowProperty)properties[i]).Ordinal = i;
            }
        }

        /// <summary>
        /// Hides the base's non-generic enumerator so that foreach gets typed items. The base holds
        /// only the descriptors given to the constructor, so each cast succeeds.
        /// </summary>
        public new IEnumerator<ViewRowPropertyDescriptor> GetEnumerator()
        {
            IEnumerator iter = base.GetEnumerator();
            while (iter.MoveNext())
                yield return iter.Current as ViewRowPropertyDescriptor;
        }

        /// <summary>
        /// Yields each wrapped item property in collection order, matching the ordinals.
        /// </summary>
        internal IEnumerable<PropertyDescriptor> EnumerableItemProperties()
        {
            foreach (IViewRowProperty rowProp in this)
                yield return rowProp.ItemProperty;
        }
                
        public new ViewRowPropertyDescriptor this[int index]
        {
            get { return (ViewRowPropertyDescriptor)base[index]; }
        }

        /// <summary>
        /// The base lookup ignores case and uses the invariant culture. It returns null when no
        /// name matches.
        /// </summary>
        public new ViewRowPropertyDescriptor this[string name]
        {
            get { return (ViewRowPropertyDescriptor)base[name]; }
        }

        int IList<ViewRowPropertyDescriptor>.IndexOf(ViewRowPropertyDescriptor item)
        {
            return IndexOf(item);
        }

        void IList<ViewRowPropertyDescriptor>.Insert(int index, ViewRowPropertyDescriptor item)
        {
            Insert(index, item);
        }

        ViewRowPropertyDescriptor IList<ViewRowPropertyDescriptor>.this[int index]
        {
            get { return this[index]; }
            // Items can be read by position but never replaced.
            set { throw new NotSupportedException(); }
        }

        void ICollection<ViewRowPropertyDescriptor>.Add(ViewRowPropertyDescriptor item)
        {
            Add(item);
        }

        bool ICollection<ViewRowPropertyDescriptor>.Contains(ViewRowPropertyDescriptor item)
        {
            return Contains(item);
        }

        void ICollection<ViewRowPropertyDescriptor>.CopyTo(ViewRowPropertyDescriptor[] array, int arrayIndex)
        {
            this.CopyToArray(array, arrayIndex);
        }

        bool ICollection<ViewRowPropertyDescriptor>.IsReadOnly
        {
            get { return ((IList)this).IsReadOnly; }
        }

        bool ICollection<ViewRowPropertyDescriptor>.Remove(ViewRowPropertyDescriptor item)
        {
            // On this read-only collection the base Remove throws NotSupportedException before
            // true is returned.
            Remove(item);
            return true;
        }
    }
}
