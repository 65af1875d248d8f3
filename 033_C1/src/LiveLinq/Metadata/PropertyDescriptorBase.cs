/*
 * Gives derived descriptors a single read path and a single write path, GetValueCore and
 * SetValueCore. Both sit behind sealed GetValue and SetValue, so no subclass can skip the change
 * notice that follows every write. Reset does nothing, and values are never serialized.
 */
using System;
using System.ComponentModel;
using C1.LiveLinq.Listeners;

namespace C1.LiveLinq.Metadata
{
    /// <summary>
    /// Base of LiveLinq's own property descriptors: reads and writes go through GetValueCore and
    /// SetValueCore, a write raises the value-changed notice, and values are never reset or
    /// serialized.
    /// </summary>
    internal abstract class PropertyDescriptorBase : PropertyDescriptor, IPropertyDescriptor
    {
        protected PropertyDescriptorBase(string name, Attribute[] attributes)
            : base(name, attributes)
        {
        }

        protected PropertyDescriptorBase(MemberDescriptor descriptor)
            : base(descriptor)
        {
        }

        public virtual bool IsPublic
        {
            get { return true; }
        }

        public virtual PropertyChangeListener<object> CreateListener()
        {
            return PropertyChangeListener.CreateDefault(ComponentType);
        }

        public override bool IsReadOnly
        {
            // Writable unless a derived descriptor overrides this.
            get { return false; }
        }

        protected abstract object GetValueCore(object component);

        protected abstract void SetValueCore(object component, object value);

        public sealed override object GetValue(object component)
        {
            return GetValueCore(component);
        }

        public sealed override void SetValue(object component, object value)
        {
            // The value is stored before OnValueChanged runs, so handlers read the new value; if
            // SetValueCore throws, no notice is raised.
            SetValueCore(component, value);
            OnValueChanged(component, EventArgs.Empty);
        }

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
    }
}
