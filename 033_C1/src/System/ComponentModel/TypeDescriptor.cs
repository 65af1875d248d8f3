/*
 * Provides a minimal TypeDescriptor in the System.ComponentModel namespace: GetConverter picks a
 * converter for a type, and GetProperties delegates to TypeInfo. Converter choice goes in order. A
 * TypeConverterAttribute on the type wins, then an IConvertible type gets a private converter
 * built on IConvertible.ToType, and every other type gets a plain TypeConverter.
 */
using System;
using System.Globalization;
using C1;
using C1.LiveLinq;
using SmartAssembly.Attributes;

namespace System.ComponentModel
{
	[DoNotObfuscate, DoNotPrune]
	internal class TypeDescriptor
	{
		private class ConvertibleTypeConverter : TypeConverter
		{
			/// <summary>
			/// Target type that ConvertFrom converts into; set once by the constructor.
			/// </summary>
			private Type _type;

			public ConvertibleTypeConverter(Type type)
			{
				this._type = type;
			}

			/// <summary>
			/// IConvertible.ToType only covers primitives, decimal, string and DateTime, so any other target
			/// type is refused rather than attempted.
			/// </summary>
			private static bool CanIConvertibleConvertTo(Type destinationType)
			{
				return destinationType.IsPrimitive || destinationType == typeof(decimal) || destinationType == typeof(string) || destinationType == typeof(DateTime);
			}

			/// <summary>
			/// Accepts a source only when it is IConvertible and the target type is one ToType
			/// handles. For example, an int source is accepted for a string target but refused for
			/// a Guid target.
			/// </summary>
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				return typeof(IConvertible).IsAssignableFrom(sourceType) && CanIConvertibleConvertTo(this._type);
			}

			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				IConvertible convertible = value as IConvertible;
				// Values that are not IConvertible, including null, fall back to the base
				// converter.
				if (convertible == null)
				{
					return base.ConvertFrom(context, culture, value);
				}
				// The culture is passed to ToType, so converting 1.5 to string gives "1,5" under a
				// culture that uses a comma for decimals.
				return convertible.ToType(this._type, culture);
			}

			/// <summary>
			/// Depends only on the destination type, never on the value that will later be
			/// converted.
			/// </summary>
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				return CanIConvertibleConvertTo(destinationType);
			}

			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				IConvertible convertible = value as IConvertible;
				if (convertible == null)
				{
					return base.ConvertTo(context, culture, value, destinationType);
				}
				// Unlike ConvertFrom, this converts to the requested destinationType, not the
				// stored _type.
				return convertible.ToType(destinationType, culture);
			}
		}

		public static TypeConverter GetConverter(Type type)
		{
			Argument.NotNull(type, "type");
			// The Type overload of GetCustomAttribute also searches inherited attributes, so a
			// converter declared on a base class applies to derived types.
			TypeConverterAttribute typeConverterAttribute = (TypeConverterAttribute)Attribute.GetCustomAttribute(type, typeof(TypeConverterAttribute));
			if (typeConverterAttribute != null)
			{
				// Resolves the converter by name at run time. Type.GetType needs an
				// assembly-qualified name for types outside this assembly and mscorlib.
				return System.Type.GetType(typeConverterAttribute.ConverterTypeName).CreateInstance<TypeConverter>();
			}
			// Checked after the attribute, so an explicit converter overrides this IConvertible
			// fallback.
			if (typeof(IConvertible).IsAssignableFrom(type))
			{
				return new TypeDescriptor.ConvertibleTypeConverter(type);
			}
			return new TypeConverter();
		}

		[DoNotObfuscate, DoNotPrune]
		public static C1.LiveLinq.PropertyDescriptorCollection GetProperties(object instance)
		{
			// Uses the runtime type, so a derived instance held through a base reference yields
			// the derived type's properties.
			return GetProperties(instance.GetType());
		}

		[DoNotObfuscate, DoNotPrune]
		public static C1.LiveLinq.PropertyDescriptorCollection GetProperties(Type type)
		{
			return TypeInfo.GetProperties(type);
		}
	}
}
