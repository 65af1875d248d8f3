using System;


namespace C1.Web.iPhone
{
	/// <summary>
	/// Used by layout XmlTemplateSerializer to ignore value object during serialization(if SerializeAll serialization mode is ignored).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false)]
	public class LayoutAttribute : Attribute
	{
		/// <summary>
		/// Defaults to LayoutType.All, so the parameterless constructor marks the target for every
		/// layout type.
		/// </summary>
		private LayoutType _layoutType = LayoutType.All;

		/// <summary>
		/// Creates a new instance of LayoutAttribute.
		/// </summary>
		internal LayoutAttribute()
		{
		}

		/// <summary>
		/// Creates a new instance of LayoutAttribute.
		/// </summary>
		public LayoutAttribute(LayoutType layoutTypes)
		{
			_layoutType = layoutTypes;
		}

		/// <summary>
		/// Gets LayoutType.
		/// </summary>
		public LayoutType LayoutType
		{
			get
			{
				return _layoutType;
			}
		}
	}

	/// <summary>
	/// Used to override layout serialization mode.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class SerializeAllAttribute : Attribute
	{
		/// <summary>
		/// Defaults to true, so the parameterless constructor switches SerializeAll on for the
		/// class.
		/// </summary>
		private bool _value = true;

		/// <summary>
		/// Creates a new instance of SerializeAllAttribute
		/// </summary>
		internal SerializeAllAttribute()
		{
		}

		/// <summary>
		/// Creates a new instance of SerializeAllAttribute
		/// </summary>
		public SerializeAllAttribute(bool value)
		{
			_value = value;
		}

		/// <summary>
		/// Gets SerializeAll state.
		/// </summary>
		public bool Value
		{
			get
			{
				return _value;
			}
		}
	}
}
