/*
 * Exposes a reflected field as a ClrMember descriptor, reading and writing its value through
 * FieldInfo.
 */
using System.Reflection;

namespace C1.LiveLinq.Metadata
{
    class ClrField : ClrMember
    {
        public readonly FieldInfo _field;

        public override System.Type PropertyType
        {
            get { return _field.FieldType; }
        }

        public override MemberInfo Member
        {
            get { return _field; }
        }

        public ClrField(FieldInfo field)
            : base(field)
        {
            _field = field;
        }

        protected override object GetValueCore(object component)
        {
            return _field.GetValue(component);
        }

        protected override void SetValueCore(object component, object value)
        {
            // The value goes through TryConvertValue first, so an IConvertible of another type is
            // converted to the field type before assignment.
            _field.SetValue(component, TryConvertValue(value));
        }
    }
}
