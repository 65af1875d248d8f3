/*
 * Base descriptor for CLR fields and properties: it takes its name and attributes from the
 * reflected member and its component type from the declaring type. It also supplies equality on
 * the wrapped member, a member-access lambda and the value conversion that subclasses apply before
 * writing.
 */
using System;
using System.Diagnostics.Contracts;
using System.Linq.Expressions;
using System.Reflection;
using System.Globalization;

namespace C1.LiveLinq.Metadata
{
    abstract class ClrMember : PropertyDescriptorBase, IExpressionProvider
    {
        public abstract MemberInfo Member { get; }

        public override Type ComponentType
        {
            get { return Member.DeclaringType; }
        }

        /// <summary>
        /// A PropertyDescriptorAttribute with a non-empty Name overrides the member's own name;
        /// otherwise the CLR name is used.
        /// </summary>
        private static string GetMemberName(MemberInfo member)
        {
            var attribute = Attribute.GetCustomAttribute(member, typeof(PropertyDescriptorAttribute)) as PropertyDescriptorAttribute;
            return attribute != null && !string.IsNullOrEmpty(attribute.Name) ? attribute.Name : member.Name;
        }

        protected ClrMember(MemberInfo member)
            : base(GetMemberName(member), Attribute.GetCustomAttributes(member))
        {
            Contract.Requires(member != null);
        }

        /// <summary>
        /// Builds x =&gt; x.Member with x typed as the declaring type, giving a lambda that reads
        /// this member.
        /// </summary>
        public LambdaExpression AsExpression()
        {
            var param = Expression.Parameter(ComponentType, "x");
            return Expression.Lambda(Expression.MakeMemberAccess(param, Member), param);
        }

        public override bool IsPublic
        {
            get { return Member.GetAccessModifier() == AccessModifier.Public; }
        }

        public virtual bool Equals(ClrMember obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Two members are equal only when the base descriptor considers them equal and both
            // wrap the same MemberInfo.
            return base.Equals(obj) && Equals(obj.Member, Member);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return Equals(obj as ClrMember);
        }

        public override int GetHashCode()
        {
            // Mixes the base hash with the member's hash, consistent with Equals comparing both
            // parts.
            return base.GetHashCode() * 397 ^ Member.GetHashCode();
        }

        protected object TryConvertValue(object value)
        {
            // Only a value the property type rejects is changed: if the string "5" is rejected for
            // an int property, Convert.ChangeType yields 5 under the current culture, and null for
            // a value type becomes that type's default; anything else passes through unchanged.
            if (!PropertyType.IsValidValue(value))
            {
                if (value is IConvertible)
                    value = Convert.ChangeType(value, PropertyType, CultureInfo.CurrentCulture);
                else if (value == null && PropertyType.IsValueType)
                    value = PropertyType.GetDefaultValue();
            }
            return value;
        }
    }
}
