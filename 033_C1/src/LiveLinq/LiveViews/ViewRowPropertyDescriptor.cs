/*
 * Adapts a PropertyDescriptor of the source item type into a property of ViewRow. Reads and writes
 * go through the ViewRow indexer, keyed by this descriptor, while PropertyType and IsPublic come
 * from the wrapped item property. Whether the property can be written depends on the optional
 * UpdaterProperty: with none, or with one whose CanBeUpdated is false, it is read-only. The owning
 * collection assigns Ordinal, and Clone(true) makes a read-only copy by dropping the updater.
 */
using System.ComponentModel;

namespace C1.LiveLinq.LiveViews
{
    using System;
    using Listeners;
    using Metadata;

    interface IViewRowProperty : IPropertyDescriptor
    {
        PropertyDescriptor ItemProperty { get; }
        UpdaterProperty UpdaterProperty { get; }
        bool IsReadOnly { get; }
        bool ImmediateUpdate { get; set; }
        int Ordinal { get; set; }
        IViewRowProperty Clone(bool readOnly);
    }

    sealed class ViewRowPropertyDescriptor : PropertyDescriptor, IViewRowProperty
    {
        private readonly PropertyDescriptor _itemProperty;
        private readonly UpdaterProperty _updaterProperty;
        /// <summary>
        /// Starts as the opposite of IsReadOnly, and the setter throws while the property is
        /// read-only, so a descriptor built without an updater reports false.
        /// </summary>
        private bool _immediateUpdate;

        internal ViewRowPropertyDescriptor(PropertyDescriptor itemProperty, UpdaterProperty updaterProperty)
            : base(itemProperty)
        {
            _itemProperty = itemProperty;
            _updaterProperty = updaterProperty;
            _immediateUpdate = !this.IsReadOnly;
        }

        /// <summary>
        /// Any component that is not a ViewRow, including null, yields null. Otherwise the row's
        /// indexer, keyed by this descriptor, supplies the value.
        /// </summary>
        public override object GetValue(object component)
        {
            var viewRow = component as ViewRow;
            return viewRow == null ? null : viewRow[this];
        }

        /// <summary>
        /// Writes to components that are not a ViewRow are ignored instead of throwing.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            var viewRow = component as ViewRow;
            if (viewRow != null)
                viewRow[this] = value;
        }

        /// <summary>
        /// Reset and serialization are not supported: CanResetValue and ShouldSerializeValue return
        /// false, and ResetValue does nothing.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        PropertyDescriptor IViewRowProperty.ItemProperty
        {
            get { return _itemProperty; }
        }

        UpdaterProperty IViewRowProperty.UpdaterProperty
        {
            get { return _updaterProperty; }
        }

        public bool ImmediateUpdate
        {
            get { return _immediateUpdate; }
            set
            {
                // Throws InvalidOperationException when there is no updater or the updater cannot
                // be updated.
                if (IsReadOnly) throw new InvalidOperationException();
                _immediateUpdate = value;
            }
        }

        public override Type ComponentType
        {
            get { return typeof(ViewRow); }
        }

        public override Type PropertyType
        {
            get { return _itemProperty.PropertyType; }
        }

        public override bool IsReadOnly
        {
            get
            {
                // For example, a descriptor cloned with readOnly true has a null updater, so it is
                // read-only whatever the item property allows.
                return _updaterProperty == null || !_updaterProperty.CanBeUpdated;
            }
        }

        /// <summary>
        /// Set to the descriptor's position by ViewRowPropertyDescriptorCollection's constructor.
        /// It is not part of Equals or GetHashCode.
        /// </summary>
        int IViewRowProperty.Ordinal { get; set; }
        
        public override bool Equals(object obj)
        {
            var viewRowPropertyDescriptor = obj as ViewRowPropertyDescriptor;
            // Two descriptors are equal only when they wrap the very same item property and
            // updater objects, or both have a null updater.
            return viewRowPropertyDescriptor != null &&
               ReferenceEquals(_updaterProperty, viewRowPropertyDescriptor._updaterProperty)
               && ReferenceEquals(_itemProperty, viewRowPropertyDescriptor._itemProperty);
        }

        public override int GetHashCode()
        {
            int hash = _itemProperty.GetHashCode();
            // A null updater adds nothing to the hash, which fits Equals, where two null updaters
            // match.
            if (_updaterProperty != null)
                hash ^= _updaterProperty.GetHashCode();
            return hash;
        }

        /// <summary>
        /// With readOnly false the copy keeps the same updater and so equals this descriptor.
        /// Ordinal is not copied, so the copy starts at 0.
        /// </summary>
        IViewRowProperty IViewRowProperty.Clone(bool readOnly)
        {
            var updaterProperty = _updaterProperty;
            if (readOnly)
                updaterProperty = null;

            return new ViewRowPropertyDescriptor(_itemProperty, updaterProperty);
        }

        bool IPropertyDescriptor.IsPublic
        {
            get { return _itemProperty.IsPublic(); }
        }

        /// <summary>
        /// The listener is the default one for the ViewRow type, not one taken from the wrapped
        /// item property.
        /// </summary>
        PropertyChangeListener<object> IPropertyDescriptor.CreateListener()
        {
            return PropertyChangeListener.CreateDefault(typeof(ViewRow));
        }
    }
}
