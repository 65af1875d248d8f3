using System;
using System.Xml;

namespace C1.Win.C1Gauge
{
	/// <summary>
	/// Holds the geometry of a needle-like shape; every setter ignores out-of-range input, so
	/// loading bad XML keeps the previous value instead of throwing.
	/// </summary>
	public class CommonShape:GaugeElement3
	{
		/// <summary>
		/// The "end swell" accessors read and write the long pointer fields, and the "start swell"
		/// accessors the short pointer fields.
		/// </summary>
		private double _longPointerSwellLength = 0f;
		private double _shortPointerSwellLength = 0f;
		private bool _scaleStartRadius = true;
		private bool _scaleEndRadius = true;
		private double _startAngle = 0f;
		private double _startRadius = 0f;
		private double _startWidth = 5f;
		private double _endAngle = 0f;
		private double _endRadius = 0f;
		private double _endWidth = 5f;
		private double _shortPointerSwellAngle = 0f;
		private double _shortPointerSwellWidth = 0f;
		private double _longPointerSwellAngle = 0f;
		private double _longPointerSwellWidth = 0f;
		/// <summary>
		/// Each attribute falls back to the same default that WriteXml omits, so an attribute left
		/// out on save reads back as that default.
		/// </summary>
		internal override void ReadXml(XmlNode node)
		{
			// Name is read as an attribute here, but WriteXml always opens a "commonShape"
			// element; the caller must pass the node for that element.
			Name(XmlAttributeHelper.ReadStringAttribute(node,"name",String.Empty));
			SetScaleStartRadius(XmlAttributeHelper.ReadBoolAttribute(node,"scaleStartRadius",true));
			SetScaleEndRadius(XmlAttributeHelper.ReadBoolAttribute(node,"scaleEndRadius",true));
			// Angles go through the setters, so a stored value of -90, 90 or beyond leaves the
			// current angle unchanged rather than failing the load.
			SetStartAngle(XmlAttributeHelper.ReadDoubleAttribute(node,"startAngle",0f));
			SetStartRadius(XmlAttributeHelper.ReadDoubleAttribute(node,"startRadius",0f));
			SetStartWidth(XmlAttributeHelper.ReadDoubleAttribute(node,"startWidth",5f));
			SetEndAngle(XmlAttributeHelper.ReadDoubleAttribute(node,"endAngle",0f));
			SetEndRadius(XmlAttributeHelper.ReadDoubleAttribute(node,"endRadius",0f));
			SetEndWidth(XmlAttributeHelper.ReadDoubleAttribute(node,"endWidth",5f));
			// Swell attributes are named start and end in XML but map to the short and long
			// pointer fields.
			SetStartSwellAngle(XmlAttributeHelper.ReadDoubleAttribute(node,"startSwellAngle", 0f));
			SetStartSwellLength(XmlAttributeHelper.ReadDoubleAttribute(node,"startSwellLength",0f));
			SetStartSwellWidth(XmlAttributeHelper.ReadDoubleAttribute(node,"startSwellWidth", 0f));
			SetEndSwellAngle(XmlAttributeHelper.ReadDoubleAttribute(node,"endSwellAngle", 0f));
			SetEndSwellLength(XmlAttributeHelper.ReadDoubleAttribute(node,"endSwellLength",0f));
			SetEndSwellWidth(XmlAttributeHelper.ReadDoubleAttribute(node,"endSwellWidth", 0f));
		}

		/// <summary>
		/// A value equal to its default is not written, which keeps the output small; ReadXml must
		/// keep the same defaults or the round trip changes values.
		/// </summary>
		internal override void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement ("commonShape");
			XmlAttributeHelper.WriteStringAttribute( writer, "name", Name(), String.Empty);
			XmlAttributeHelper.WriteBoolAttribute( writer, "scaleStartRadius", GetScaleStartRadius(), true);
			XmlAttributeHelper.WriteBoolAttribute( writer, "scaleEndRadius", GetScaleEndRadius(), true);
			XmlAttributeHelper.WriteDoubleAttribute( writer, "startAngle", GetStartAngle(), 0f);
			XmlAttributeHelper.WriteDoubleAttribute( writer, "startRadius", GetStartRadius(), 0f);
			XmlAttributeHelper.WriteDoubleAttribute( writer, "startWidth", GetStartWidth(), 5f);
			XmlAttributeHelper.WriteDoubleAttribute( writer, "endAngle", GetEndAngle(), 0f);
			XmlAttributeHelper.WriteDoubleAttribute( writer, "endRadius", GetEndRadius(), 0f);
			XmlAttributeHelper.WriteDoubleAttribute( writer, "endWidth", GetEndWidth(), 5f);
			XmlAttributeHelper.WriteDoubleAttribute( writer, "startSwellAngle", GetStartSwellAngle(), 0f);
			XmlAttributeHelper.WriteDoubleAttribute( writer, "startSwellLength", GetStartSwellLength() , 0f);
			XmlAttributeHelper.WriteDoubleAttribute( writer, "startSwellWidth", GetStartSwellWidth(), 0f);
			XmlAttributeHelper.WriteDoubleAttribute( writer, "endSwellAngle", GetEndSwellAngle(), 0f);
			XmlAttributeHelper.WriteDoubleAttribute( writer, "endSwellLength", GetEndSwellLength() , 0f);
			XmlAttributeHelper.WriteDoubleAttribute( writer, "endSwellWidth", GetEndSwellWidth(), 0f);
			writer.WriteEndElement();
		}
		internal override GaugeElement3 CreateInstance()
		{
			return new CommonShape2();
		}
		/// <summary>
		/// Copies fields directly, skipping the setters, so no range checks run and no change
		/// notification is raised; source must be a CommonShape2 or the cast throws.
		/// </summary>
		internal override void CopyFrom(GaugeElement3 source)
		{
			// Name is not copied here.
			CommonShape2 shape = (CommonShape2)source;
			_shortPointerSwellLength = shape._shortPointerSwellLength;
			_longPointerSwellLength = shape._longPointerSwellLength;
			_endWidth = shape._endWidth;
			_startWidth = shape._startWidth;
			_scaleStartRadius = shape._scaleStartRadius;
			_scaleEndRadius = shape._scaleEndRadius;
			_startAngle = shape._startAngle;
			_endAngle =shape._endAngle;
			_endRadius = shape._endRadius;
			_startRadius = shape._startRadius;
			_shortPointerSwellAngle = shape._shortPointerSwellAngle;
			_shortPointerSwellWidth = shape._shortPointerSwellWidth;
			_longPointerSwellWidth = shape._longPointerSwellWidth;
			_longPointerSwellAngle = shape._longPointerSwellAngle;
		}

		/// <summary>
		/// Gets a value indicating whether the start radius is scaled; the default value is true.
		/// </summary>
		public bool GetScaleStartRadius()
		{
			return _scaleStartRadius;
		}
		/// <summary>
		/// Sets a value indicating whether the start radius is scaled.
		/// </summary>
		public void SetScaleStartRadius(bool value)
		{
			_scaleStartRadius = value;
		}
		/// <summary>
		/// Gets a value indicating whether the end radius is scaled; the default value is true.
		/// </summary>
		public bool GetScaleEndRadius()
		{
			return _scaleEndRadius;
		}
		/// <summary>
		/// Sets a value indicating whether the end radius is scaled.
		/// </summary>
		public void SetScaleEndRadius(bool value)
		{
			_scaleEndRadius = value;
		}
		/// <summary>
		/// Gets the angle in degrees of the start shape position, the default value is 0.
		/// </summary>
		public double GetStartAngle()
		{
			return _startAngle;
		}
		/// <summary>
		/// Sets the angle in degrees of the start shape position; it must lie between -90 and 90.
		/// </summary>
		public void SetStartAngle(double value)
		{
			// Both bounds are exclusive: 89.9 is accepted, 90 is ignored; an equal value is also
			// skipped so NotifyChanged does not fire needlessly.
			if( _startAngle != value && value > -90f && value < 90f)
			{
				_startAngle = value;
				NotifyChanged();
			}
		}
		/// <summary>
		/// Gets the radius at the start of the shape.
		/// </summary>
		public double GetStartRadius()
		{
			return _startRadius;
		}
		/// <summary>
		/// Sets the radius at the start of the shape; NaN is ignored.
		/// </summary>
		public void SetStartRadius(double value)
		{
			// NaN never compares equal, so without the IsNaN test every NaN would be stored and
			// raise a change; negative radii are allowed.
			if( _startRadius != value && !Double.IsNaN(value) )
			{
				_startRadius = value;
				NotifyChanged();
			}
		}
		/// <summary>
		/// Gets the width at the start of the shape, the default value is 5.
		/// </summary>
		public double GetStartWidth()
		{
			return _startWidth;
		}
		/// <summary>
		/// Sets the width at the start of the shape; the value must be 0 or greater.
		/// </summary>
		public void SetStartWidth(double value)
		{
			// Zero is allowed; NaN fails the >= test and is ignored.
			if( _startWidth != value && value >= 0f)
			{
				_startWidth = value;
				NotifyChanged();
			}
		}
		/// <summary>
		/// Gets the angle in degrees of the end shape position, the default value is 0.
		/// </summary>
		public double GetEndAngle()
		{
			return _endAngle;
		}
		/// <summary>
		/// Sets the angle in degrees of the end shape position; it must lie between -90 and 90.
		/// </summary>
		public void SetEndAngle(double value)
		{
			if( _endAngle != value && value > -90f && value < 90f)
			{
				_endAngle = value;
				NotifyChanged();
			}
		}
		/// <summary>
		/// Gets the radius at the end of the shape.
		/// </summary>
		public double GetEndRadius()
		{
			return _endRadius;
		}
		/// <summary>
		/// Sets the radius at the end of the shape; NaN is ignored.
		/// </summary>
		public void SetEndRadius(double value)
		{
			if( _endRadius != value && !Double.IsNaN(value) )
			{
				_endRadius = value;
				NotifyChanged();
			}
		}
		/// <summary>
		/// Gets the width at the end of the shape, the default value is 5.
		/// </summary>
		public double GetEndWidth()
		{
			return _endWidth;
		}
		/// <summary>
		/// Sets the width at the end of the shape; the value must be 0 or greater.
		/// </summary>
		public void SetEndWidth(double value)
		{
			if( _endWidth != value && value >= 0f)
			{
				_endWidth = value;
				NotifyChanged();
			}
		}
		/// <summary>
		/// Gets the angle in degrees of the start swell.
		/// </summary>
		public double GetStartSwellAngle()
		{
			return _shortPointerSwellAngle;
		}
		/// <summary>
		/// Sets the angle in degrees of the start swell; it must lie between -90 and 90.
		/// </summary>
		public void SetStartSwellAngle(double value)
		{
			// Same exclusive -90 to 90 range as the start and end angles.
			if( _shortPointerSwellAngle != value && value > -90f && value < 90f)
			{
				_shortPointerSwellAngle = value;
				NotifyChanged();
			}
		}
		/// <summary>
		/// Gets the angle in degrees of the end swell.
		/// </summary>
		public double GetEndSwellAngle()
		{
			return _longPointerSwellAngle;
		}
		/// <summary>
		/// Sets the angle in degrees of the end swell; it must lie between -90 and 90.
		/// </summary>
		public void SetEndSwellAngle(double value)
		{
			if( _longPointerSwellAngle != value && value > -90f && value < 90f)
			{
				_longPointerSwellAngle = value;
				NotifyChanged();
			}
		}
		/// <summary>
		/// Gets the length of the start swell.
		/// </summary>
		public double GetStartSwellLength()
		{
			return _shortPointerSwellLength;
		}
		/// <summary>
		/// Sets the length of the start swell; the value must be 0 or greater.
		/// </summary>
		public void SetStartSwellLength(double value)
		{
			// A length of 0 is the default and is accepted.
			if( _shortPointerSwellLength != value && value >= 0f)
			{
				_shortPointerSwellLength = value;
				NotifyChanged();
			}
		}
		/// <summary>
		/// Gets the length of the end swell.
		/// </summary>
		public double GetEndSwellLength()
		{
			return _longPointerSwellLength;
		}
		/// <summary>
		/// Sets the length of the end swell; the value must be 0 or greater.
		/// </summary>
		public void SetEndSwellLength(double value)
		{
			if( _longPointerSwellLength != value && value >= 0f)
			{
				_longPointerSwellLength = value;
				NotifyChanged();
			}
		}
		/// <summary>
		/// Gets the width of the start swell.
		/// </summary>
		public double GetStartSwellWidth()
		{
			return _shortPointerSwellWidth;
		}
		/// <summary>
		/// Sets the width of the start swell; the value must be 0 or greater.
		/// </summary>
		public void SetStartSwellWidth(double value)
		{
			if( _shortPointerSwellWidth != value && value >= 0f)
			{
				_shortPointerSwellWidth = value;
				NotifyChanged();
			}
		}
		/// <summary>
		/// Gets the width of the end swell.
		/// </summary>
		public double GetEndSwellWidth()
		{
			return _longPointerSwellWidth;
		}
		/// <summary>
		/// Sets the width of the end swell; the value must be 0 or greater.
		/// </summary>
		public void SetEndSwellWidth(double value)
		{
			if( _longPointerSwellWidth != value && value >= 0f)
			{
				_longPointerSwellWidth = value;
				NotifyChanged();
			}
		}
	}
}
