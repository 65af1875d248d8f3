/*
 * Per-type metadata cache keyed by generic type argument: GenericStore<T> computes the property
 * descriptors, a read-only copy and a comparability flag once per T when first touched. Callers
 * holding only a System.Type reach the same cache by closing a private generic method over that
 * type with reflection and invoking it.
 */
using System;
using C1.LiveLinq.Metadata;
using SmartAssembly.Attributes;

namespace C1.LiveLinq
{
    [DoNotObfuscate]
    static class TypeInfo
    {
        private class GenericStore<T>
        {
            /// <summary>
            /// Checks IComparable&lt;T&gt; first, then for Nullable&lt;U&gt; whether U implements
            /// IComparable&lt;U&gt;, and last the non-generic IComparable; for example, int? counts
            /// as comparable through int's IComparable&lt;int&gt;.
            /// </summary>
            static bool ComputeIsComparable()
            {
                var objectType = typeof(T);
                if (typeof(IComparable<T>).IsAssignableFrom(objectType))
                    return true;
                if (objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    var innerType = objectType.GetGenericArguments()[0];
                    if (typeof(IComparable<>).MakeGenericType(innerType).IsAssignableFrom(innerType))
                        return true;
                }
                return typeof(IComparable).IsAssignableFrom(objectType);
            }

            /// <summary>
            /// Static field initializers run in textual order, so Properties exists before
            /// ReadOnlyProperties is derived from it.
            /// </summary>
            public static readonly PropertyDescriptorCollection Properties =
                typeof(T).CreateProperties();

            public static readonly PropertyDescriptorCollection ReadOnlyProperties =
                Properties.MakeReadOnly();

            public static readonly bool IsComparable = ComputeIsComparable();
        }

        /// <summary>
        /// Located by its string name with NonPublic and Static binding, so the target method's
        /// name and modifiers must stay as they are.
        /// </summary>
        private static readonly System.Reflection.MethodInfo _isComparableMethod =
            typeof(TypeInfo).GetMethod("IsComparableLateBind", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        public static bool IsComparable(Type type)
        {
            // Closing the generic method over type and invoking it reaches GenericStore for that
            // type without a compile-time type argument.
            return (bool)_isComparableMethod.MakeGenericMethod(type).Invoke(null, null);
        }

        [DoNotObfuscate, DoNotPrune]
        private static bool IsComparableLateBind<T>()
        {
            return GenericStore<T>.IsComparable;
        }

        public static bool IsComparable<T>()
        {
            return IsComparableLateBind<T>();
        }

        private static readonly System.Reflection.MethodInfo _getPropertiesMethod =
            typeof(TypeInfo).GetMethod("GetPropertiesLateBound", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

        [DoNotObfuscate, DoNotPrune]
        public static PropertyDescriptorCollection GetProperties(Type type)
        {
            // DateTime is answered directly, types not visible to LiveLinq get the empty
            // collection, and all other types go through the late-bound generic method.
            return type == typeof(DateTime) ? GetProperties<DateTime>() :
                !type.IsVisibleToLiveLinq() ? PropertyDescriptorCollection.Empty :
                _getPropertiesMethod.MakeGenericMethod(type).Invoke(null, null)
                    as PropertyDescriptorCollection;
        }

        [DoNotObfuscate, DoNotPrune]
        public static PropertyDescriptorCollection GetProperties<T>()
        {
            return GetProperties<T>(false);
        }
        public static PropertyDescriptorCollection GetProperties<T>(bool makeReadOnly)
        {
            // Both collections are built once per T, so every call returns the same cached
            // instance.
            var result = makeReadOnly ? GenericStore<T>.ReadOnlyProperties : GenericStore<T>.Properties;
            return result;
        }

        [DoNotObfuscate, DoNotPrune]
        internal static PropertyDescriptorCollection GetPropertiesLateBound<T>()
        {
            return GetProperties<T>();
        }
    }
}
