using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using C1.LiveLinq;

namespace C1
{
    /// <summary>
    /// Reflection helpers that the views use to inspect item types and to build accessors.
    /// </summary>
    internal static class ReflectionExtensions
    {
        public const BindingFlags AllInstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// A type that the compiler generated for a new { ... } expression, or one that carries
        /// the AnonymousAttribute.
        /// </summary>
        public static bool IsAnonymous(this Type type)
        {
            if (type.IsDefined(typeof(AnonymousAttribute), false))
                return true;
            return type.IsDefined(typeof(CompilerGeneratedAttribute), false) && type.Name.Contains("AnonymousType");
        }

        public static bool IsDelegate(this Type type)
        {
            return typeof(Delegate).IsAssignableFrom(type);
        }

        /// <summary>
        /// Values compared and shown as they are rather than through their properties: primitives,
        /// enums, strings, dates, decimals, Guids and their nullable forms.
        /// </summary>
        public static bool IsAtomic(this Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid);
        }

        /// <summary>
        /// True when type is a constructed form of the generic definition, e.g. int? for Nullable&lt;&gt;.
        /// </summary>
        public static bool IsOfGenericType(this Type type, Type genericTypeDefinition)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == genericTypeDefinition;
        }

        /// <summary>
        /// For an open generic interface, true when the type implements any form of it.
        /// </summary>
        public static bool ImplementsInterface(this Type type, Type interfaceType)
        {
            if (interfaceType.IsGenericTypeDefinition)
                return type.IsOfGenericType(interfaceType) || type.GetInterfaces().Any(i => i.IsOfGenericType(interfaceType));
            return interfaceType.IsAssignableFrom(type);
        }

        /// <summary>
        /// The T of the IEnumerable&lt;T&gt; that the type is or implements; null for other types.
        /// </summary>
        public static Type GetSequenceElementType(this Type type)
        {
            if (type.IsArray)
                return type.GetElementType();
            if (type.IsOfGenericType(typeof(IEnumerable<>)))
                return type.GetGenericArguments()[0];
            var sequence = type.GetInterfaces().FirstOrDefault(i => i.IsOfGenericType(typeof(IEnumerable<>)));
            return sequence == null ? null : sequence.GetGenericArguments()[0];
        }

        /// <summary>
        /// Public, and for a nested type public at every level of nesting.
        /// </summary>
        public static bool IsGloballyPublic(this Type type)
        {
            if (type.IsGenericParameter)
                return true;
            if (!(type.IsPublic || type.IsNestedPublic))
                return false;
            if (type.IsNested && !type.DeclaringType.IsGloballyPublic())
                return false;
            return !type.IsGenericType || type.GetGenericArguments().All(IsGloballyPublic);
        }

        public static bool IsGloballyPublic(this MethodBase method)
        {
            return method.IsPublic && method.DeclaringType.IsGloballyPublic();
        }

        /// <summary>
        /// Whether LiveLinq may read the type or member: public ones always, others only when
        /// LiveLinq has access to non-public members.
        /// </summary>
        public static bool IsVisibleToLiveLinq(this Type type)
        {
            return SecurityExtensions.LiveLinqHasNonPublicMembersAccess || type.IsGloballyPublic();
        }

        public static bool IsVisibleToLiveLinq(this MemberInfo member)
        {
            if (SecurityExtensions.LiveLinqHasNonPublicMembersAccess)
                return true;
            return member.GetAccessModifier() == AccessModifier.Public && member.DeclaringType.IsGloballyPublic();
        }

        public static AccessModifier GetAccessModifier(this MemberInfo member)
        {
            MethodBase method;
            var property = member as PropertyInfo;
            var field = member as FieldInfo;
            if (field != null)
            {
                return field.IsPublic ? AccessModifier.Public : field.IsFamily ? AccessModifier.Protected
                    : field.IsAssembly ? AccessModifier.Internal : field.IsFamilyAndAssembly ? AccessModifier.ProtectedAndInternal
                    : field.IsFamilyOrAssembly ? AccessModifier.ProtectedOrInternal : field.IsPrivate ? AccessModifier.Private : AccessModifier.Unknown;
            }
            if (property != null)
                method = property.GetGetMethod(true) ?? property.GetSetMethod(true);
            else if (member is EventInfo)
                method = ((EventInfo)member).GetAddMethod(true);
            else if (member is Type)
                return ((Type)member).IsPublic || ((Type)member).IsNestedPublic ? AccessModifier.Public : AccessModifier.Internal;
            else
                method = member as MethodBase;
            if (method == null)
                return AccessModifier.Unknown;
            return method.IsPublic ? AccessModifier.Public : method.IsFamily ? AccessModifier.Protected
                : method.IsAssembly ? AccessModifier.Internal : method.IsFamilyAndAssembly ? AccessModifier.ProtectedAndInternal
                : method.IsFamilyOrAssembly ? AccessModifier.ProtectedOrInternal : method.IsPrivate ? AccessModifier.Private : AccessModifier.Unknown;
        }

        /// <summary>
        /// The member as its declaring type declares it, so members reached through a derived type
        /// and a property's accessor method both map to the declared property.
        /// </summary>
        public static MemberInfo Normalize(this MemberInfo member)
        {
            var method = member as MethodInfo;
            if (method != null)
                return method.Normalize();
            var declaring = member.DeclaringType;
            if (declaring == null || member.ReflectedType == declaring)
                return member;
            return declaring.GetMember(member.Name, member.MemberType, AllInstanceMembers | BindingFlags.Static | BindingFlags.DeclaredOnly)
                .FirstOrDefault(m => m.MetadataToken == member.MetadataToken) ?? member;
        }

        /// <summary>
        /// An accessor method gives the property it belongs to; other methods are returned as
        /// declared.
        /// </summary>
        public static MemberInfo Normalize(this MethodInfo method)
        {
            var declaring = method.DeclaringType;
            if (declaring != null && method.IsSpecialName)
            {
                var property = declaring.GetProperties(AllInstanceMembers | BindingFlags.Static | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(p => p.GetGetMethod(true) == method || p.GetSetMethod(true) == method
                        || (p.GetGetMethod(true) != null && p.GetGetMethod(true).MetadataToken == method.MetadataToken));
                if (property != null)
                    return property;
            }
            return method;
        }

        public static Type GetValueType(this MemberInfo member)
        {
            var field = member as FieldInfo;
            if (field != null)
                return field.FieldType;
            var property = member as PropertyInfo;
            if (property != null)
                return property.PropertyType;
            var method = member as MethodInfo;
            return method != null ? method.ReturnType : null;
        }

        public static object GetDefaultValue(this Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        /// <summary>
        /// Whether the value can be stored in a variable of the type as it is.
        /// </summary>
        public static bool IsValidValue(this Type type, object value)
        {
            if (value == null)
                return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            return type.IsInstanceOfType(value);
        }

        public static ConstructorInfo GetParameterlessConstructor(Type type, bool publicOnly)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | (publicOnly ? 0 : BindingFlags.NonPublic);
            return type.GetConstructor(flags, null, Type.EmptyTypes, null);
        }

        /// <summary>
        /// Creates an instance through the constructor that fits the arguments, public or not.
        /// </summary>
        public static T CreateInstance<T>(this Type type, params object[] args)
        {
            return (T)Activator.CreateInstance(type, AllInstanceMembers, null, args, null);
        }

        public static TDelegate CreateDelegate<TDelegate>(this MethodInfo method) where TDelegate : class
        {
            return (TDelegate)(object)Delegate.CreateDelegate(typeof(TDelegate), method);
        }

        public static Func<object, object> CreatePropertyGetter(this PropertyInfo property)
        {
            var component = Expression.Parameter(typeof(object), "component");
            var read = Expression.Property(Expression.Convert(component, property.DeclaringType), property);
            return Expression.Lambda<Func<object, object>>(Expression.Convert(read, typeof(object)), component).Compile();
        }

        public static Action<object, object> CreatePropertySetter(this PropertyInfo property)
        {
            var component = Expression.Parameter(typeof(object), "component");
            var value = Expression.Parameter(typeof(object), "value");
            var write = Expression.Call(Expression.Convert(component, property.DeclaringType), property.GetSetMethod(true),
                Expression.Convert(value, property.PropertyType));
            return Expression.Lambda<Action<object, object>>(write, component, value).Compile();
        }

        /// <summary>
        /// The property that shows an item of the type, such as a Name: the one marked with
        /// DefaultBindingProperty, else the first public string property whose name is Name,
        /// Title or ends with Name. An atomic type shows itself and gives true with a null
        /// property; with allowToString so does a type that overrides ToString.
        /// </summary>
        public static bool TryChooseDisplayProperty(this Type type, out PropertyInfo property, bool allowToString)
        {
            property = null;
            if (type.IsAtomic())
                return true;
            var properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToList();
            var attribute = (DefaultBindingPropertyAttribute)Attribute.GetCustomAttribute(type, typeof(DefaultBindingPropertyAttribute));
            if (attribute != null && attribute.Name != null)
                property = properties.FirstOrDefault(p => p.Name == attribute.Name);
            if (property == null)
            {
                var strings = properties.Where(p => p.PropertyType == typeof(string)).ToList();
                property = strings.FirstOrDefault(p => p.Name == "Name") ?? strings.FirstOrDefault(p => p.Name == "Title")
                    ?? strings.FirstOrDefault(p => p.Name.EndsWith("Name"));
            }
            if (property != null)
                return true;
            return allowToString && type.GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object);
        }

        /// <summary>
        /// The methods of the calling frames, the nearest first.
        /// </summary>
        public static IEnumerable<MethodBase> GetCallStack()
        {
            return new StackTrace(1).GetFrames().Select(f => f.GetMethod()).Where(m => m != null);
        }
    }
}
