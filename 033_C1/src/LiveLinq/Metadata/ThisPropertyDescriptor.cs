/*
 * A read-only property descriptor whose value is the component itself, typed as the component type
 * it was built for. Setting a value throws NotSupportedException. Two instances are equal, and
 * hash alike, when their component type and name match.
 */
using System.Windows.Controls;

namespace C1.LiveLinq.Metadata
{
    using System;

    class ThisPropertyDescriptor : PropertyDescriptorBase
    {
        private readonly Type _componentType;

        public override Type PropertyType
        {
            get { return _componentType; }
        }

        public override Type ComponentType
        {
            get { return _componentType; }
        }
        
        public ThisPropertyDescriptor(Type componentType, string name)
            : base(name, EmptyArray<Attribute>.Instance)
        {
            _componentType = componentType;
        }

        protected override void SetValueCore(object component, object value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// For example, reading this property of a Customer instance returns that same instance.
        /// </summary>
        protected override object GetValueCore(object component)
        {
            return component;
        }

        public override bool IsReadOnly
        {
            get { return true; }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ThisPropertyDescriptor);
        }
        
        /// <summary>
        /// Null gives false. Otherwise the component type and name are compared, so separately
        /// built instances for the same type and name are interchangeable.
        /// </summary>
        public bool Equals(ThisPropertyDescriptor that)
        {
            if (that == null)
                return false;
            return that.ComponentType == ComponentType
                && that.Name == Name;
        }

        public override int GetHashCode()
        {
            return ComponentType.GetHashCode() ^ Name.GetHashCode();
        }
    }
}
