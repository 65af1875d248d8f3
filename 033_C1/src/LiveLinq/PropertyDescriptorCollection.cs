/*
 * Gives a list of PropertyDescriptor with lookup by name, through both typed members and the
 * non-generic IList. The constructor copies the given array, and when readOnly is true it wraps
 * the copy with AsReadOnly, so Add, Insert, Remove, RemoveAt and Clear throw
 * NotSupportedException. The IList members cast their object argument and forward to the typed
 * members.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace C1.LiveLinq
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    class PropertyDescriptorCollection : IList
    {
        private IList<PropertyDescriptor> _props;

        public PropertyDescriptorCollection(PropertyDescriptor[] properties, bool readOnly)
        {
            // Copying means later changes to the caller's array do not affect this collection.
            var list = properties.ToList();
            if (readOnly)
                _props = list.AsReadOnly();
            else
                _props = list;
        }

        public PropertyDescriptorCollection(PropertyDescriptor[] properties)
            : this(properties, false)
        {
        }

        public PropertyDescriptor this[string name]
        {
            // The name indexer always ignores case. For example, "name" finds a descriptor named
            // "Name".
            get { return Find(name, ignoreCase: true); }
        }

        public PropertyDescriptor Find(string name, bool ignoreCase)
        {
            StringComparison comparison = ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture;
            // The invariant culture is used, and when names repeat, the first descriptor in list
            // order wins. It returns null when nothing matches.
            return _props.FirstOrDefault(c => string.Compare(c.Name, name, comparison) == 0);
        }

        int IList.Add(object value)
        {
            Add((PropertyDescriptor)value);
            // The appended item is last, so its index is Count - 1.
            return Count - 1;
        }

        public void Add(PropertyDescriptor property)
        {
            _props.Add(property);
        }

        public void Clear()
        {
            _props.Clear();
        }

        bool IList.Contains(object value)
        {
            // A non-null argument that is not a PropertyDescriptor throws InvalidCastException
            // from the cast, while null passes through to the list.
            return Contains((PropertyDescriptor)value);
        }

        public bool Contains(PropertyDescriptor property)
        {
            return _props.Contains(property);
        }

        int IList.IndexOf(object value)
        {
            return IndexOf((PropertyDescriptor)value);
        }

        public int IndexOf(PropertyDescriptor property)
        {
            return _props.IndexOf(property);
        }

        void IList.Insert(int index, object value)
        {
            Insert(index, (PropertyDescriptor)value);
        }

        public void Insert(int index, PropertyDescriptor property)
        {
            _props.Insert(index, property);
        }

        bool IList.IsFixedSize
        {
            // Reports a fixed size exactly when the list is read-only.
            get { return _props.IsReadOnly; }
        }
        public bool IsReadOnly
        {
            get { return _props.IsReadOnly; }
        }

        public bool Remove(PropertyDescriptor property)
        {
            return _props.Remove(property);
        }

        void IList.Remove(object value)
        {
            Remove((PropertyDescriptor)value);
        }

        public void RemoveAt(int index)
        {
            _props.RemoveAt(index);
        }

        public PropertyDescriptor this[int index]
        {
            get { return _props[index]; }
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            // Items cannot be replaced by index through either indexer.
            set { throw new NotSupportedException(); }
        }

        public void CopyTo(Array array, int index)
        {
            ((IList)_props).CopyTo(array, index);
        }

        public int Count
        {
            get { return _props.Count; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Returns this collection itself, and IsSynchronized is false, so callers supply their own
        /// locking.
        /// </summary>
        public object SyncRoot
        {
            get { return this; }
        }

        public IEnumerator GetEnumerator()
        {
            return _props.GetEnumerator();
        }

        /// <summary>
        /// A shared instance with no descriptors, built with readOnly false.
        /// </summary>
        public static PropertyDescriptorCollection Empty = new PropertyDescriptorCollection(EmptyArray<PropertyDescriptor>.Instance);
    }
}
