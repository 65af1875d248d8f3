/*
 * Describes a reflected property that is read and written through compiled delegates taking and
 * returning object. The accessors come either from caller-supplied lambdas, retyped to object and
 * compiled, or from helpers built on the PropertyInfo. Without a setter the property is read-only,
 * and writes pass through TryConvertValue before the setter runs.
 */
using System;
using System.Diagnostics.Contracts;
using System.Reflection;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.Metadata
{
    class ClrProperty : ClrMember
    {
        public PropertyInfo Property { get; private set; }

        private Func<object, object> _getter;
        private Action<object, object> _setter;
        /// <summary>
        /// Set only by the constructor that takes custom lambdas; it makes Equals return false.
        /// </summary>
        private bool _customAccessors;


        public override MemberInfo Member { get { return Property; } }

        public override System.Type PropertyType { get { return Property.PropertyType; } }

        public ClrProperty(PropertyInfo property, LambdaExpression getter, LambdaExpression setter)
            : base(property)
        {
            Contract.Requires(getter != null);
            Contract.Requires(typeof(object).IsAssignableFrom(getter.Body.Type), "The getter must return a System.Object or a subtype.");
            Contract.Requires(getter.Parameters.Count == 1 && getter.Parameters[0].Type.IsAssignableFrom(property.DeclaringType), "The getter must receive a parameter of type " + property.DeclaringType + ".");
            Contract.Requires(setter == null
                || setter.Body.Type == typeof(void) && setter.Parameters.Count == 2 && setter.Parameters[0].Type.IsAssignableFrom(property.DeclaringType) && typeof(object).IsAssignableFrom(setter.Parameters[1].Type),
                "The setter must receive two parameters: one of type " + property.DeclaringType + " and one of type System.Object or a subtype.");

            Property = property;
            // The getter lambda is rewritten so its parameter and return type are object, then
            // compiled, matching the Func<object, object> called with an untyped component.
            _getter = (Func<object, object>)getter.MakeReturnType(typeof(object)).MakeParameterTypes(typeof(object)).Compile();
            // The setter's parameters are retyped to object; leaving the setter null makes the
            // property read-only.
            if (setter != null) _setter = (Action<object, object>)setter.MakeParameterTypes(typeof(object)).Compile();
            _customAccessors = true;
        }

        public ClrProperty(PropertyInfo property)
            : base(property)
        {
            Contract.Requires(property != null);

            Property = property;
            _getter = property.CreatePropertyGetter();
            // Only writable properties get a setter delegate, so IsReadOnly follows from whether
            // one exists.
            if (Property.CanWrite) _setter = property.CreatePropertySetter();
        }

        /// <summary>
        /// DeclaredOnly limits the lookup to properties declared on componentType itself, so a name
        /// that is only inherited finds no property.
        /// </summary>
        public ClrProperty(Type componentType, string name)
            : this(componentType.GetProperty(name, ReflectionExtensions.AllInstanceMembers | BindingFlags.DeclaredOnly))
        {
        }

        public override bool IsReadOnly
        {
            get { return _setter == null; }
        }

        protected override object GetValueCore(object component)
        {
            return _getter(component);
        }

        protected override void SetValueCore(object component, object value)
        {
            _setter(component, TryConvertValue(value));
        }

        public override bool Equals(ClrMember obj)
        {
            var prop = obj as ClrProperty;
            // Compares the PropertyInfo alone, skipping the base comparison, and returns false
            // whenever this instance was built with custom accessors.
            return !_customAccessors && prop != null && prop.Property == Property;
        }

        public override int GetHashCode()
        {
            // Hashes only the PropertyInfo, matching what Equals compares.
            return Property.GetHashCode();
        }
    }
}
