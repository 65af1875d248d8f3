/*
 * Presents a chain of property descriptors as one dotted property, such as Address.City, that
 * reads and writes through every link in order. The constructor flattens nested composites, so the
 * stored array only ever holds plain links. Reads walk the chain from the component. Writes
 * recurse down to the last link and then, on the way back up, write value-type intermediates back
 * into their owners. Equality and hashing are based on the flattened link sequence. GetPath turns
 * the chain into a PropertyPath that remembers this descriptor as its single-property form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using C1.LiveLinq.Metadata;

namespace C1.LiveLinq
{
    internal sealed class CompositePropertyDescriptor : PropertyDescriptorBase, IPropertyPathProvider
    {
        private readonly PropertyDescriptor[] _propertyDescriptors;

        private static IEnumerable<PropertyDescriptor> ExpandMany(IEnumerable<PropertyDescriptor> props)
        {
            // Expands each input descriptor in order, so a composite contributes its own links in
            // place of itself.
            return props.SelectMany(x => Expand(x));
        }

        private static IEnumerable<PropertyDescriptor> Expand(PropertyDescriptor p)
        {
            var composite = p as CompositePropertyDescriptor;
            // Recursion ends at non-composite descriptors. Example: a composite over {A,
            // composite(B, C)} yields {A, B, C}.
            return composite == null ? new[] { p } : ExpandMany(composite._propertyDescriptors);
        }

        public CompositePropertyDescriptor(IEnumerable<PropertyDescriptor> propertyDescriptors)
            : base("CompositePropertyDescriptor", Attribute.GetCustomAttributes(propertyDescriptors.Last().PropertyType))
        {
            _propertyDescriptors = ExpandMany(propertyDescriptors).ToArray();
        }

        PropertyDescriptor Last { get { return _propertyDescriptors[_propertyDescriptors.Length - 1]; } }
        PropertyDescriptor First { get { return _propertyDescriptors[0]; } }

        public override Type ComponentType { get { return First.ComponentType; } }

        public override Type PropertyType { get { return Last.PropertyType; } }

        /// <summary>
        /// Joins link names with dots. For example, links Address and City give "Address.City".
        /// </summary>
        public override string Name
        {
            get
            {
                var name = new StringBuilder();
                for (int i = 0; i < _propertyDescriptors.Length; i++)
                {
                    if (i > 0)
                    {
                        name.Append('.');
                    }
                    name.Append(_propertyDescriptors[i].Name);
                }
                return name.ToString();
            }
        }

        public override bool IsPublic
        {
            get
            {
                // The chain counts as public only if every link reports public through IsPublic().
                return _propertyDescriptors.All(p => p.IsPublic());
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                // The final link is written directly, so it must always be writable.
                if (Last.IsReadOnly)
                    return true;

                for (int i = 0; i < _propertyDescriptors.Length - 1; i++)
                {
                    // Reference-type links are never written back, so only value-type links,
                    // wherever they sit in the chain, must be writable.
                    if (!_propertyDescriptors[i].PropertyType.IsValueType)
                        continue;

                    if (_propertyDescriptors[i].IsReadOnly)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Each link reads from the previous link's result. With links Order and Customer,
        /// component o gives Customer(Order(o)).
        /// </summary>
        protected override object GetValueCore(object component)
        {
            var result = component;
            for (int i = 0; i < _propertyDescriptors.Length; i++)
            {
                result = _propertyDescriptors[i].GetValue(result);
            }
            return result;
        }

        protected override void SetValueCore(object component, object value)
        {
            SetValue(component, 0, value);
        }

        /// <summary>
        /// Recursive write. For example, with Location as a struct in Item.Location.X, Location's
        /// value comes back boxed from GetValue. X is set on that box, and the box is then written
        /// back into Item, because changing a copy of a struct would otherwise be lost.
        /// Reference-type links are not written back, since the object they return is the live one.
        /// </summary>
        void SetValue(object component, int propertyOrdinal, object value)
        {
            var prop = _propertyDescriptors[propertyOrdinal];

            if (propertyOrdinal < _propertyDescriptors.Length - 1)
            {
                var arg = prop.GetValue(component);

                SetValue(arg, propertyOrdinal + 1, value);

                if (prop.PropertyType.IsValueType)
                    prop.SetValue(component, arg);
            }
            else
            {
                prop.SetValue(component, value);
            }
        }

        object GetLastComponent(object component)
        {
            for (int i = 0; i < _propertyDescriptors.Length - 1; i++)
			{
                component = _propertyDescriptors[i].GetValue(component);
            }
            return component;
        }

        PropertyPath IPropertyPathProvider.GetPath()
        {
            // A single link that can describe its own path supplies that path directly, which
            // avoids wrapping it a second time.
            if (_propertyDescriptors.Length == 1)
            {
                var path = _propertyDescriptors[0] as IPropertyPathProvider;
                if (path != null)
                    return path.GetPath();
            }

            // Setting _asSingleProp makes AsProperty on the new path return this same descriptor
            // instead of building an equal composite.
            return new PropertyPath(_propertyDescriptors){_asSingleProp = this};
        }

        public bool Equals(CompositePropertyDescriptor propertyDescriptor)
        {
            if (ReferenceEquals(propertyDescriptor, null))
            {
                return false;
            }
            if (ReferenceEquals(propertyDescriptor, this))
            {
                return true;
            }
            // Two composites are equal when they hold the same links in the same order.
            return _propertyDescriptors.SequenceEqual(propertyDescriptor._propertyDescriptors);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return Equals(obj as CompositePropertyDescriptor);
        }

        public override int GetHashCode()
        {
            int hashCode = 0;
            for (int i = 0; i < _propertyDescriptors.Length; i++)
			{
                // XOR keeps equal link sequences on equal hashes. It ignores order, so {A, B} and
                // {B, A} share a hash without being equal.
                hashCode ^= _propertyDescriptors[i].GetHashCode();
            }
            return hashCode;
        }
    }
}
