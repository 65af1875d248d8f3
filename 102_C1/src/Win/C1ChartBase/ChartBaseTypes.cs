using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace C1.Win.C1ChartBase
{
	/// <summary>
	/// The side of its space at which a chart rectangle stands.
	/// </summary>
	public enum CompassEnum
	{
		North = 0,
		South = 1,
		East = 2,
		West = 3
	}

	/// <summary>
	/// How the legend lays out its entries.
	/// </summary>
	public enum LegendOrientationEnum
	{
		Auto = 0,
		Horizontal = 1,
		Vertical = 2
	}

	/// <summary>
	/// The kinds of border a chart style can draw.
	/// </summary>
	public enum BorderStyleEnum
	{
		None = 0,
		Empty = 1,
		Solid = 2,
		Raised = 3,
		Inset = 4,
		RaisedBevel = 5,
		InsetBevel = 6,
		Groove = 7,
		Fillet = 8,
		Double = 9,
		Dashed = 10,
		NotSet = 11
	}

	/// <summary>
	/// How the chart's own serializer writes a member: not at all, as a value, or as the
	/// elements of a collection.
	/// </summary>
	public enum DesignerSerializationVisibility
	{
		Hidden = 0,
		Visible = 1,
		Content = 2
	}

	/// <summary>
	/// Tells the chart's serializer how to write a member. It stands apart from the Windows
	/// Forms designer's attribute of the same name, which the serializer does not read.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class DesignerSerializationVisibilityAttribute : Attribute
	{
		private DesignerSerializationVisibility m_visibility;

		public DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility visibility)
		{
			m_visibility = visibility;
		}

		public DesignerSerializationVisibility Visibility
		{
			get { return m_visibility; }
		}
	}

	/// <summary>
	/// How the serializer names the type of a member in the type attribute.
	/// </summary>
	public enum TypeSerialization
	{
		None = 0,
		TypeString = 1,
		FullName = 2,
		AssemblyQualifiedName = 3,
		Custom = 4
	}

	/// <summary>
	/// Shows an object in a property grid as "Name=Value; ..." of its public properties and
	/// reads it back from that text.
	/// </summary>
	public class c1ChartToStringTypeConverter : ExpandableObjectConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType != typeof(string) || value == null)
				return base.ConvertTo(context, culture, value, destinationType);
			StringBuilder sb = new StringBuilder();
			foreach (PropertyInfo pi in value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!pi.CanRead || !pi.CanWrite || pi.GetIndexParameters().Length > 0)
					continue;
				TypeConverter tc = TypeDescriptor.GetConverter(pi.PropertyType);
				if (!tc.CanConvertTo(typeof(string)) || !tc.CanConvertFrom(typeof(string)))
					continue;
				if (sb.Length > 0)
					sb.Append("; ");
				sb.Append(pi.Name).Append('=').Append(tc.ConvertToInvariantString(pi.GetValue(value, null)));
			}
			return sb.ToString();
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
				return ObjFromString(null, (string)value);
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Sets the properties named in "Name=Value; ..." on obj and returns it.
		/// </summary>
		protected virtual object ObjFromString(object obj, string str)
		{
			if (obj == null)
				return null;
			foreach (string part in str.Split(';'))
			{
				int eq = part.IndexOf('=');
				if (eq <= 0)
					continue;
				PropertyInfo pi = obj.GetType().GetProperty(part.Substring(0, eq).Trim(), BindingFlags.Public | BindingFlags.Instance);
				if (pi == null || !pi.CanWrite)
					continue;
				TypeConverter tc = TypeDescriptor.GetConverter(pi.PropertyType);
				pi.SetValue(obj, tc.ConvertFromInvariantString(part.Substring(eq + 1).Trim()), null);
			}
			return obj;
		}
	}
}
