using System;
using C1.LiveLinq;
using System.Linq;
using System.Reflection;

namespace C1
{
    internal static class ObjectCloning
    {
        /// <summary>
        /// Picks the copier from the static type T, not the runtime type, so a subclass passed as
        /// its base type is copied as the base.
        /// </summary>
        public static T Clone<T>(this T item)
        {
            return Cloner<T>.Instance.Clone(item);
        }

        internal abstract class Cloner<T>
        {
            // NOTE: any types that are processed with this class should support default contructor
            // ideally we would use dynamic code with expressions but the package should run on both Silverlight and WinRT w/o other dependencies
            public static readonly Cloner<T> Instance = Cloner<T>.Create();

            static Cloner<T> Create()
            {
                Type clonerType;

                // ICloneable is checked before value types, so a struct implementing it uses its
                // own Clone.
                if (typeof(ICloneable).IsAssignableFrom(typeof(T)))
                {
                    clonerType = typeof(ClonableCloner<>);
                }
                else if (typeof(T).IsValueType)
                {
                    clonerType = typeof(ValueTypeCloner<>);
                }
                else if (typeof(T).GetConstructor(Type.EmptyTypes) != null)
                {
                    clonerType = typeof(StateCopyCloner<>);
                }
                else
                {
                    clonerType = typeof(NotSupportedCloner<>);
                }

                // Every branch picks an open generic type, so each is closed over T here.
                if (clonerType.IsGenericTypeDefinition)
                {
                    clonerType = clonerType.MakeGenericType(typeof(T));
                }

                return clonerType.CreateInstance<Cloner<T>>();
            }

            public abstract T Clone(T item);
        }

        internal sealed class ClonableCloner<T> : Cloner<T>
            where T : ICloneable
        {
            public override T Clone(T item)
            {
                return (T)item.Clone();
            }
        }

        internal sealed class ValueTypeCloner<T> : Cloner<T>
        {
            public override T Clone(T item)
            {
                // Returning the struct copies it by value, but any reference-type fields it holds
                // are still shared with the original.
                return item;
            }
        }

        internal class NotSupportedCloner<T> : Cloner<T>
        {
            public override T Clone(T item)
            {
                throw new NotSupportedException();
            }
        }

        internal class StateCopyCloner<T> : Cloner<T>
            where T : new()
        {
            // NOTE: it should be rare that using props and fields for cloning would be adequate
            //       caching is here to make it workable for the most common cases which are properties and index indentifiers (fields)
            private static PropertyInfo[] _props =
                typeof(T).GetProperties()
                         .Where(p => p.CanRead && p.CanWrite)
                         .Where(p => p.GetIndexParameters().Length == 0)
                         .ToArray();

            public override T Clone(T item)
            {
                // Needs the public parameterless constructor that Create checked for.
                T cloned = new T();

                foreach (var property in _props)
                {
                    var propertyValue = property.GetValue(item, null);
                    // Values are assigned as they are, so reference-typed members stay shared
                    // between original and copy.
                    property.SetValue(cloned, propertyValue, null);
                }

                // Public fields only; private state is not copied.
                foreach (var field in typeof(T).GetFields())
                {
                    if (field.IsLiteral)
                    {
                        continue;
                    }
                    var fieldValue = field.GetValue(item);
                    field.SetValue(cloned, fieldValue);
                }

                return cloned;
            }
        }
    }
}
