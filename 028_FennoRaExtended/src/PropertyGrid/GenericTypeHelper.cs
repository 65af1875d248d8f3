/*
 * Reflection helpers that search a type for a closed form of a generic interface or base class,
 * such as IEnumerable<T> or ICollection<T>, to find a collection's item type and read-only flag.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace FennoRa.Extended.PropertyGrid
{
	internal static class GenericTypeHelper
	{

		// Gets the enumerable item type (e.g. Component for a List<Component>)
		public static Type GetEnumerableGenericType(IEnumerable enumerable)
		{
			if (enumerable == null) return null;

			var type = enumerable.GetType();

			Type elementType = null;

			if (IsEnumerableType(type))
			{
				elementType = GetItemType(type).GetNonNullableType();
			}

			if (elementType != null && elementType != typeof(object))
			{
				return elementType;
			}

			// Falls back to the runtime type of the first item, e.g. strings in a non-generic list
			// give string; an empty list or a null first item gives elementType.
			return (from object item in enumerable
					select item == null ? null : item.GetType()).FirstOrDefault() ?? elementType;
		}

		public static bool IsEnumerableType(Type enumerableType)
		{
			return FindGenericType(typeof(IEnumerable<>), enumerableType) != null;
		}

		public static bool IsReadOnlyCollection(object instance)
		{
			var type = FindGenericType(typeof(ICollection<>), instance.GetType());
			// Types that do not implement ICollection<T> count as not read-only.
			return type != null && (bool)type.GetProperty("IsReadOnly").GetValue(instance, null);
		}

		public static Type GetItemType(Type enumerableType)
		{
			var type = FindGenericType(typeof(IEnumerable<>), enumerableType);
			// For List<int> this is int; a type that is not IEnumerable<T> comes back unchanged.
			return type != null ? type.GetGenericArguments()[0] : enumerableType;
		}

		public static Type FindGenericType(Type definition, Type type)
		{
			// Walks up the base chain and stops before object. At each level it searches that
			// level's interfaces depth-first and returns the first match.
			while (type != null && type != typeof(object))
			{
				if (type.IsGenericType && type.GetGenericTypeDefinition() == definition)
				{
					return type;
				}

				if (definition.IsInterface)
				{
					foreach (var interfaceType in type.GetInterfaces())
					{ 
						var result = FindGenericType(definition, interfaceType);
						if (result != null)
							return result;
					}
				}

				type = type.BaseType;
			}

			return null;
		} 
	}
}
