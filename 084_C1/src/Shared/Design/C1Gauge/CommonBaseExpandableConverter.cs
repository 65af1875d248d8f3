using System;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Collections;
using System.Drawing;
using C1.Win.C1Gauge;

namespace C1.Shared.Design.C1Gauge
{
	/// <summary>
	/// Property-grid converter for a shared styling setting. The drop-down lists the owner class
	/// name and then the common item names of the owning gauge and its container. Picking a name
	/// produces a copy of the current setting linked to that name. Subclasses supply the typed
	/// access.
	/// </summary>
	internal abstract class CommonBaseExpandableConverter : TypeConverter
	{
		// Virtual methods.
		internal abstract IGaugeElement GetElementOwner(object obj);
		internal abstract string GetCommonItemName(object obj);
		internal abstract object CreateInstance(object obj, string commonItemName);
		internal abstract CommonItemCollection GetGaugeItems(GaugeBase gauge);
		internal abstract CommonItemCollection GetContainerItems(GaugeContainer container);
		internal abstract string GetOwnerClassName();

		#region Overrides

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			if (context != null && context.Instance != null && context.PropertyDescriptor != null)
			{
				object obj = context.PropertyDescriptor.GetValue(context.Instance);
				// Sub-properties are offered only while the setting is not linked to a common
				// item, that is, while its common name is empty. A linked setting shows no
				// expandable properties. GetCommonItemName must return a non-null string here.
				return GetCommonItemName(obj).Length == 0;
			}
			return false;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return TypeDescriptor.GetProperties(value, attributes);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// An exclusive list means the drop-down offers only the listed names. Free text is not
			// accepted.
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (context != null && context.Instance != null && context.PropertyDescriptor != null)
			{
				ArrayList items = new ArrayList();
				// The owner class name is always the first choice and stands for "not linked".
				// ConvertFrom maps it back to an empty name.
				items.Add(GetOwnerClassName());
				object obj = context.PropertyDescriptor.GetValue(context.Instance);
				IGaugeElement owner = GetElementOwner(obj);
				if (owner != null)
				{
					// Gauge names are added before container names. Either source may be null, and
					// then its names are left out.
					GaugeBase gauge = owner.GetOwner();
					if (gauge != null)
					{
						CommonItemCollection coll = GetGaugeItems(gauge);
						coll.CopyNamesTo(items);
					}
					GaugeContainer container = owner.GetContainer();
					if (container != null)
					{
						CommonItemCollection coll = GetContainerItems(container);
						coll.CopyNamesTo(items);
					}
				}

				// With no owner, the list holds only the owner class name.
				return new StandardValuesCollection(items);
			}
			return base.GetStandardValues(context);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType.Equals(typeof(string)))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				string strValue = (string)value;
				// Choosing the owner class name unlinks the setting by storing an empty common
				// name, which GetPropertiesSupported treats as unlinked.
				if (strValue == GetOwnerClassName())
				{
					strValue = string.Empty;
				}
				// Without a full context no instance can be built, so the string goes to the base
				// converter.
				if (context != null && context.Instance != null && context.PropertyDescriptor != null)
				{
					// The current value is copied into a new instance and only the common name is
					// changed, so its other settings carry over and the grid assigns a fresh
					// object to the property.
					return CreateInstance(context.PropertyDescriptor.GetValue(context.Instance), strValue);
				}
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Converts the specified value object to the specified destination type. 
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> object that provides 
		/// a format context that can be used to extract additional information about the environment from
		/// which  this converter is being invoked.</param>
		/// <param name="culture">A <see cref="CultureInfo"/>. that indicates the culture to use 
		/// when performing the conversion.</param>
		/// <param name="value">The object to convert.</param>
		/// <param name="destinationType">The type to convert the object to.</param>
		/// <returns>If successful, the converted representation of the input object; otherwise, an exception is thrown.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, 
			Type destinationType)
		{
			if (destinationType.Equals(typeof(string)) && value != null)
			{
				if (value is string)
				{
					return value;
				}
				string name = GetCommonItemName(value);
				// A linked setting shows its common item name. An unlinked one shows the owner
				// class name, which matches the first standard value.
				if (name.Length > 0)
				{
					return name;
				}
				return GetOwnerClassName();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		#endregion
	}

	/// <summary>
	/// Border settings. "C1GaugeBorder" is the owner class name and stands for an unlinked border.
	/// </summary>
	internal class BorderExpandableConverter : CommonBaseExpandableConverter
	{
		internal override IGaugeElement GetElementOwner(object obj)
		{
			return ((BorderSettings)obj).Owner();
		}

		internal override string GetCommonItemName(object obj)
		{
			return ((BorderSettings)obj).CommonBorderName();
		}

		internal override object CreateInstance(object obj, string commonItemName)
		{
			BorderSettings border = new BorderSettings();
			border.CopyFrom((BorderSettings)obj);
			border.CommonBorderName(commonItemName);
			return border;
		}

		internal override CommonItemCollection GetGaugeItems(GaugeBase gauge)
		{
			return gauge.CommonBorders;
		}

		internal override CommonItemCollection GetContainerItems(GaugeContainer container)
		{
			return container.CommonBordersValue();
		}

		internal override string GetOwnerClassName()
		{
			return "C1GaugeBorder";
		}
	}

	/// <summary>
	/// Fill settings held in GaugeBrush. "C1GaugeFilling" stands for an unlinked fill.
	/// </summary>
	internal class FillingExpandableConverter : CommonBaseExpandableConverter
	{
		internal override IGaugeElement GetElementOwner(object obj)
		{
			return ((GaugeBrush)obj).GetOwnerSurface();
		}

		internal override string GetCommonItemName(object obj)
		{
			return ((GaugeBrush)obj).GetCommonFillingName();
		}

		internal override object CreateInstance(object obj, string commonItemName)
		{
			GaugeBrush filling = new GaugeBrush();
			filling.CopyFrom((GaugeBrush)obj);
			filling.SetCommonFillingName(commonItemName);
			return filling;
		}

		internal override CommonItemCollection GetGaugeItems(GaugeBase gauge)
		{
			return gauge.CommonFillings;
		}

		internal override CommonItemCollection GetContainerItems(GaugeContainer container)
		{
			return container.CommonFillingsValue();
		}

		internal override string GetOwnerClassName()
		{
			return "C1GaugeFilling";
		}
	}

	internal class GradientExpandableConverter : CommonBaseExpandableConverter
	{
		internal override IGaugeElement  GetElementOwner(object obj)
		{
			return ((GaugeGradient)obj).GetOwnerSurface();
		}

		internal override string GetCommonItemName(object obj)
		{
			return ((GaugeGradient)obj).GetCommonGradientName();
		}

		internal override object CreateInstance(object obj, string commonItemName)
		{
			GaugeGradient grad = new GaugeGradient();
			grad.CopyFrom((GaugeGradient)obj);
			grad.SetCommonGradientName(commonItemName);
			return grad;
		}

		internal override CommonItemCollection GetGaugeItems(GaugeBase gauge)
		{
			return gauge.CommonGradients;
		}

		internal override CommonItemCollection GetContainerItems(GaugeContainer container)
		{
			return container.CommonGradientsValue();
		}

		internal override string GetOwnerClassName()
		{
			return "C1GaugeGradient";
		}
	}

	internal class CustomImageExpandableConverter : CommonBaseExpandableConverter
	{
		internal override IGaugeElement GetElementOwner(object obj)
		{
			return ((GaugeImage)obj).GetHost();
		}

		internal override string GetCommonItemName(object obj)
		{
			return ((GaugeImage)obj).GetCommonImageName();
		}

		internal override object CreateInstance(object obj, string commonItemName)
		{
			GaugeImage img = new GaugeImage();
			img.CopyFrom((GaugeImage)obj);
			img.SetCommonImageName(commonItemName);
			return img;
		}

		internal override CommonItemCollection GetGaugeItems(GaugeBase gauge)
		{
			return gauge.CommonImages;
		}

		internal override CommonItemCollection GetContainerItems(GaugeContainer container)
		{
			return container.CommonImagesValue();
		}

		internal override string GetOwnerClassName()
		{
			return "C1GaugeCustomImage";
		}
	}

	internal class ShadowExpandableConverter: CommonBaseExpandableConverter
	{
		internal override IGaugeElement GetElementOwner(object obj)
		{
			return ((ShadowSettings)obj).Owner;
		}

		internal override string GetCommonItemName(object obj)
		{
			return ((ShadowSettings)obj).ShadowName;
		}

		internal override object CreateInstance(object obj, string commonItemName)
		{
			ShadowSettings shadow = new ShadowSettings();
			shadow.CopyFrom((ShadowSettings)obj);
			shadow.ShadowName = commonItemName;
			return shadow;
		}

		internal override CommonItemCollection GetGaugeItems(GaugeBase gauge)
		{
			return gauge.CommonShadows;
		}

		internal override CommonItemCollection GetContainerItems(GaugeContainer container)
		{
			return container.CommonShadowsValue();
		}

		internal override string GetOwnerClassName()
		{
			return "C1GaugeShadow";
		}
	}

	internal class CustomShapeExpandableConverter: CommonBaseExpandableConverter
	{
		internal override IGaugeElement GetElementOwner(object obj)
		{
			// Custom shapes are held in PointerSettings, so this converter casts to that type.
			return ((PointerSettings)obj).GetOwner();
		}

		internal override string GetCommonItemName(object obj)
		{
			return ((PointerSettings)obj).CommonShapeName();
		}

		internal override object CreateInstance(object obj, string commonItemName)
		{
			PointerSettings cshape = new PointerSettings();
			cshape.CopyFrom((PointerSettings)obj);
			cshape.SetCommonShapeName(commonItemName);
			return cshape;
		}

		internal override CommonItemCollection GetGaugeItems(GaugeBase gauge)
		{
			return gauge.CommonShapes;
		}

		internal override CommonItemCollection GetContainerItems(GaugeContainer container)
		{
			return container.CommonShapesValue();
		}

		internal override string GetOwnerClassName()
		{
			return "C1GaugeCustomShape";
		}
	}

    /// <summary>
    /// Enables the user to select a Clipping object within the <see cref="PropertyGrid"/> control at design time.
    /// </summary>
	internal class ClippingConverter : TypeConverter
	{
		/// <summary>
		/// Determines whether this converter can convert an object to the specified type.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> object that provides 
		/// a format context that can be used to extract additional information  about the environment from which the converter
		/// is being invoked.</param>
		/// <param name="type">A <see cref="Type"/> representing the type you want to convert to.</param>
		/// <returns><b>true</b> if this converter can perform the conversion; otherwise, <b>false</b>.</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type type)
		{
			if (type == typeof(string) || type == typeof(InstanceDescriptor))
			{
				return true;
			}
            return base.CanConvertTo(context, type);
		}

		/// <summary>
		/// Converts the specified value object to the specified destination type. 
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> object that provides 
		/// a format context that can be used to extract additional information about the environment from
		/// which  this converter is being invoked.</param>
		/// <param name="culture">A <see cref="CultureInfo"/>. that indicates the culture to use 
		/// when performing the conversion.</param>
		/// <param name="value">The object to convert.</param>
		/// <param name="destinationType">The type to convert the object to.</param>
		/// <returns>If successful, the converted representation of the input object; otherwise, an exception is thrown.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, 
			Type destinationType)
		{
			if (destinationType == null)
			{
				throw new ArgumentNullException("destinationType");
			}
			if (destinationType == typeof(string))
			{
				return value.ToString();
			}
			if (destinationType == typeof(InstanceDescriptor))
			{
				Type type = value.GetType();
				// Code serialization emits a call to Clipping(string, C1GaugeClipOperation,
				// double). The argument array below must follow that order: ShapeName, Operation,
				// ScaleFactor.
				ConstructorInfo ctor = typeof(Clipping).GetConstructor(new Type[] { typeof(string), typeof(C1GaugeClipOperation), typeof(double) });
				// Properties are looked up on the runtime type, so any value passed in must expose
				// these exact property names.
				PropertyInfo pi1 = type.GetProperty("ShapeName");
				PropertyInfo pi2 = type.GetProperty("Operation");
                PropertyInfo pi3 = type.GetProperty("ScaleFactor");
				return new InstanceDescriptor(ctor, new object[] { pi1.GetValue(value, null), pi2.GetValue(value, null), pi3.GetValue(value, null) });
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>
	/// Implements a custom converter for GaugeItem.Opacity. It converts invalid values 
	/// like NaN to system NaN.
	/// </summary>
	internal class OpacityWithNaNConverter : System.Windows.Forms.OpacityConverter
	{
		/// <summary>
		/// Converts the specified value object to the specified destination type. 
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> object that provides 
		/// a format context that can be used to extract additional information about the environment from
		/// which  this converter is being invoked.</param>
		/// <param name="culture">A <see cref="CultureInfo"/>. that indicates the culture to use 
		/// when performing the conversion.</param>
		/// <param name="value">The object to convert.</param>
		/// <returns>If successful, the converted representation of the input object; otherwise, an exception is thrown.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				string text = (string)value;
				// The NaN symbol is accepted in either the current or the invariant culture, so
				// both forms map to NaN instead of reaching the base percentage parsing.
				if (text == CultureInfo.CurrentCulture.NumberFormat.NaNSymbol || text == CultureInfo.InvariantCulture.NumberFormat.NaNSymbol)
				{
					return double.NaN;
				}
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Converts the specified value object to the specified destination type. 
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> object that provides 
		/// a format context that can be used to extract additional information about the environment from
		/// which  this converter is being invoked.</param>
		/// <param name="culture">A <see cref="CultureInfo"/>. that indicates the culture to use 
		/// when performing the conversion.</param>
		/// <param name="value">The object to convert.</param>
		/// <param name="destinationType">The type to convert the object to.</param>
		/// <returns>If successful, the converted representation of the input object; otherwise, an exception is thrown.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
			Type destinationType)
		{
			// The value must be a boxed double; any other type makes this cast throw.
			double num = (double)value;
			if (double.IsNaN(num) && (destinationType == typeof(string)))
			{
				// NaN is shown as the current culture's NaN symbol, which ConvertFrom accepts
				// back. Other values keep the base percentage format.
				return num.ToString(CultureInfo.CurrentCulture);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>
	/// Lets ValueColor items be written into designer code through a constructor call and shown as
	/// text.
	/// </summary>
	internal class ValueColorConverter : TypeConverter
	{
		/// <summary>
		/// Determines whether this converter can convert an object to the specified type.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> object that provides 
		/// a format context that can be used to extract additional information  about the environment from which the converter
		/// is being invoked.</param>
		/// <param name="type">A <see cref="Type"/> representing the type you want to convert to.</param>
		/// <returns><b>true</b> if this converter can perform the conversion; otherwise, <b>false</b>.</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type type)
		{
			if (type == typeof(string) || type == typeof(InstanceDescriptor))
			{
				return true;
			}
            return base.CanConvertTo(context, type);
		}

		/// <summary>
		/// Converts the specified value object to the specified destination type. 
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> object that provides 
		/// a format context that can be used to extract additional information about the environment from
		/// which  this converter is being invoked.</param>
		/// <param name="culture">A <see cref="CultureInfo"/>. that indicates the culture to use 
		/// when performing the conversion.</param>
		/// <param name="value">The object to convert.</param>
		/// <param name="destinationType">The type to convert the object to.</param>
		/// <returns>If successful, the converted representation of the input object; otherwise, an exception is thrown.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, 
			Type destinationType)
		{
			if (destinationType == null)
			{
				throw new ArgumentNullException("destinationType");
			}
			if (destinationType == typeof(string))
			{
				return value.ToString();
			}
			if (destinationType == typeof(InstanceDescriptor))
			{
				Type type = value.GetType();
				// Code is emitted as a call to ValueColor(double, int, Color, double, long). The
				// arguments are Value, PointerIndex, Color, Opacity and ViewTag, in that order.
				ConstructorInfo ctor = typeof(ValueColor).GetConstructor(new Type[] { typeof(double), typeof(int),
					typeof(Color), typeof(double), typeof(long) });
				PropertyInfo pi1 = type.GetProperty("Value");
				PropertyInfo pi2 = type.GetProperty("PointerIndex");
				PropertyInfo pi3 = type.GetProperty("Color");
				PropertyInfo pi4 = type.GetProperty("Opacity");
				PropertyInfo pi5 = type.GetProperty("ViewTag");
				return new InstanceDescriptor(ctor, new object[] { pi1.GetValue(value, null), pi2.GetValue(value, null),
					pi3.GetValue(value, null), pi4.GetValue(value, null), pi5.GetValue(value, null) });
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>
	/// Enables the user to select a Image object within the <see cref="PropertyGrid"/> control at design time.
	/// </summary>
	internal class ValueImageConverter : TypeConverter
	{
		/// <summary>
		/// Determines whether this converter can convert an object to the specified type.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> object that provides 
		/// a format context that can be used to extract additional information  about the environment from which the converter
		/// is being invoked.</param>
		/// <param name="type">A <see cref="Type"/> representing the type you want to convert to.</param>
		/// <returns><b>true</b> if this converter can perform the conversion; otherwise, <b>false</b>.</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type type)
		{
			if (type == typeof(string) || type == typeof(InstanceDescriptor))
			{
				return true;
			}
            return base.CanConvertTo(context, type);
		}

		/// <summary>
		/// Converts the specified value object to the specified destination type. 
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> object that provides 
		/// a format context that can be used to extract additional information about the environment from
		/// which  this converter is being invoked.</param>
		/// <param name="culture">A <see cref="CultureInfo"/>. that indicates the culture to use 
		/// when performing the conversion.</param>
		/// <param name="value">The object to convert.</param>
		/// <param name="destinationType">The type to convert the object to.</param>
		/// <returns>If successful, the converted representation of the input object; otherwise, an exception is thrown.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
			{
				throw new ArgumentNullException("destinationType");
			}
			if (destinationType == typeof(string))
			{
				return value.ToString();
			}
			if (destinationType == typeof(InstanceDescriptor))
			{
				ConstructorInfo ctor = typeof(ValueImage).GetConstructor(Type.EmptyTypes);
				// Emits a parameterless constructor call. isComplete is false, so the serializer
				// still writes the item's properties separately.
				return new InstanceDescriptor(ctor, null, false);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
