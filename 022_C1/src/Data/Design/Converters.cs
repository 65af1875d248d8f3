/*
 * Design-time converters that give property-grid dropdowns their choices.
 * DerivedTypeTypeConverter<T> builds a sorted list of concrete public types assignable to T using
 * the grid's ITypeDiscoveryService. When that service is unavailable, it falls back to the static
 * DerivedTypes array that TaskProvider fills. StrDerivedTypeTypeConverter<T> reuses the same list
 * but as type-name strings. The query-name converters resolve a context type by reflection on the
 * edited object's owner, or else use the static ContextType. They list the methods returning
 * EntityQuery<> whose names end in "Query", with that suffix removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;

namespace C1.Data.Design
{
    public class DerivedTypeTypeConverter<T> : ReferenceConverter
    {
        /// <summary>
        /// Fallback list read only when no discovery service is found. Being a static in a generic
        /// class, there is one array per closed T, and the last assignment wins for every grid.
        /// </summary>
        internal static Type[] DerivedTypes;

        public DerivedTypeTypeConverter()
            : base(typeof(Type))
        {
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Non-exclusive, so the user may also type a value; typed text is resolved by
            // ConvertFrom.
            return false;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            List<Type> types = new List<Type>();
            foreach (Type type in GetDerivedTypes(context))
            {
                types.Add(type);
            }
            // Null is added after the sorted types, so the dropdown always ends with an empty
            // choice that clears the property.
            types.Add(null);
            return new StandardValuesCollection(types);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return (sourceType == typeof(string));
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                List<Type> types = GetDerivedTypes(context);
                foreach (Type type in types)
                {
                    // Matching uses Type.ToString(), the same form ConvertTo produces, so a round
                    // trip of "MyApp.OrdersContext" finds the same Type again.
                    if (type.ToString() == (string)value)
                    {
                        return type;
                    }
                }
                // Unknown names yield null instead of throwing, so a mistyped entry simply clears
                // the value.
                return null;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Type)
            {
                return value.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        internal static List<Type> GetDerivedTypes(ITypeDescriptorContext context)
        {
            List<Type> types = new List<Type>();
            // A null context (no grid host) leaves the service null and sends the lookup to the
            // static fallback.
            ITypeDiscoveryService discoverySvc = context == null ? null : context.GetService(typeof(ITypeDiscoveryService)) as ITypeDiscoveryService;
            if (discoverySvc != null)
            {
                // The true argument excludes types from the global assembly cache.
                foreach (Type derivedType in discoverySvc.GetTypes(typeof(T), true))
                {
                    if (derivedType.IsPublic && derivedType.IsVisible && !derivedType.IsAbstract)
                    {
                        types.Add(derivedType);
                    }
                }
            }
            else if (DerivedTypes != null)
            {
                // Saved types are copied without the public/visible/abstract filter; TaskProvider
                // has already removed abstract types and the base type.
                types.AddRange(DerivedTypes);
            }
            // Both sources are sorted by their ToString() name, so dropdown order is alphabetical
            // either way.
            types.Sort(delegate(Type o1, Type o2)
            {
                return o1.ToString().CompareTo(o2.ToString());
            });
            return types;
        }
    }

    public class StrDerivedTypeTypeConverter<T> : TypeConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return false;
        }

        /// <summary>
        /// Unlike the Type-based converter, no null entry is added, so there is no empty choice
        /// here.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            List<string> types = new List<string>();
            foreach (Type type in DerivedTypeTypeConverter<T>.GetDerivedTypes(context))
            {
                types.Add(type.ToString());
            }
            return new StandardValuesCollection(types);
        }
    }

    public class DomainContextTypeConverter : DerivedTypeTypeConverter<System.ServiceModel.DomainServices.Client.DomainContext> { }

    public class StrDomainContextTypeConverter : StrDerivedTypeTypeConverter<System.ServiceModel.DomainServices.Client.DomainContext> { }

    public abstract class QueryNameTypeConverterBase : TypeConverter
    {
        /// <summary>
        /// Set by TaskProvider; used only when the grid supplies no context or instance.
        /// </summary>
        internal static Type ContextType;

        /// <summary>
        /// Implementations receive null when no context type could be resolved, and must handle it.
        /// </summary>
        protected abstract ICollection GetQueryNames(Type ctxtType);

        protected abstract string ContextTypePropName
        {
            get;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return false;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (context != null && context.Instance != null)
            {
                // When an instance exists, its reflected context type is used even if it is null;
                // ContextType is not consulted in that case.
                return new StandardValuesCollection(GetQueryNames(GetCtxtType(context.Instance)));
            }
            return new StandardValuesCollection(GetQueryNames(ContextType));
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return (sourceType == typeof(string));
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Typed text is accepted as-is, with no check against the listed names.
                return value;
            }
            return base.ConvertFrom(context, culture, value);
        }

        private Type GetCtxtType(object instance)
        {
            object dataSourceOwner = null;
            // Only a non-public instance property named DataSourceOwner is found; a public one
            // would be missed.
            var ownerProp = instance.GetType().GetProperty("DataSourceOwner", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (ownerProp != null)
            {
                dataSourceOwner = ownerProp.GetValue(instance, null);
            }
            Type ctxtType = null;
            if (dataSourceOwner != null)
            {
                var ctxtProp = dataSourceOwner.GetType().GetProperty(ContextTypePropName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (ctxtProp != null)
                {
                    // The `as` cast gives null when the property holds anything other than a Type.
                    ctxtType = ctxtProp.GetValue(dataSourceOwner, null) as Type;
                }
            }
            return ctxtType;
        }
    }

    public class QueryNameTypeConverter : QueryNameTypeConverterBase
    {
        internal static readonly string QueryMethodNameSuffix = "Query";

        protected override ICollection GetQueryNames(Type ctxtType)
        {
            if (ctxtType == null)
            {
                return new string[0];
            }
            List<string> names = new List<string>();
            // GetMethods() returns public methods, including inherited ones.
            foreach (System.Reflection.MethodInfo method in ctxtType.GetMethods())
            {
                Type returnType = method.ReturnType;
                if (returnType.IsOfGenericType(typeof(System.ServiceModel.DomainServices.Client.EntityQuery<>)) && method.Name.EndsWith(QueryMethodNameSuffix))
                {
                    // For example, a method named "GetOrdersQuery" returning EntityQuery<Order>
                    // contributes "GetOrders".
                    names.Add(method.Name.Substring(0, method.Name.Length - QueryMethodNameSuffix.Length));
                }
            }
            return names;
        }

        protected override string ContextTypePropName
        {
            get { return "DomainContextType"; }
        }
    }

}
