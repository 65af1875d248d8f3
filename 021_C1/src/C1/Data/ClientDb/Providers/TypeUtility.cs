using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace C1.Data.ClientDb.Providers
{
    /// <summary>
    /// The kinds of property types that an entity of a domain service can carry.
    /// </summary>
    internal static class TypeUtility
    {
        private static readonly Type[] _predefined =
        {
            typeof(string), typeof(decimal), typeof(DateTime), typeof(DateTimeOffset), typeof(TimeSpan), typeof(Guid), typeof(Uri), typeof(byte[])
        };

        /// <summary>
        /// Primitive values, strings, dates, decimals, Guids, URIs, byte arrays, enums, their
        /// nullable forms, and sequences of them.
        /// </summary>
        public static bool IsPredefinedType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsPrimitive || type.IsEnum || _predefined.Contains(type))
                return true;
            var element = type.IsArray ? type.GetElementType() : type.GetSequenceElementType();
            return element != null && element != type && IsPredefinedType(element);
        }

        /// <summary>
        /// A class or structure that is no entity and no sequence and whose public properties are
        /// all of predefined or such complex types.
        /// </summary>
        public static bool IsSupportedComplexType(Type type)
        {
            return IsComplex(type, new HashSet<Type>());
        }

        private static bool IsComplex(Type type, HashSet<Type> visiting)
        {
            if (IsPredefinedType(type) || typeof(System.ServiceModel.DomainServices.Client.Entity).IsAssignableFrom(type)
                || typeof(System.Collections.IEnumerable).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract)
                return false;
            if (!visiting.Add(type))
                return false;
            var properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            return properties.Length > 0 && properties.All(p => IsPredefinedType(p.PropertyType) || IsComplex(p.PropertyType, visiting));
        }
    }
}
