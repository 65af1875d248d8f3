/*
 * Draws a series of marks, one per tick value, on the radial or linear gauge that owns this
 * element. Each mark is either an image or a filled and outlined path built from a PointerSettings
 * shape. The border, filling, gradient, custom image, value images and custom shape are
 * sub-objects created once in the constructor; their setters copy into these objects rather than
 * replacing them, and every setter calls NotifyChanged only when a value actually changes. Two
 * pairs of XML readers and writers store the same attributes: one pair rebuilds the value images,
 * the other only restyles existing ones by id. Draw sets clipping, passes control to the DrawMarks
 * overload for the owner's gauge kind, and registers the combined hit region of the drawn marks
 * with the container.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using C1.Win.C1Gauge;
namespace C1.Win.C1Gauge
{
	/// <summary>
	/// Encapsulates a mark. Objects of this type are hosted
	/// by radial and linear gauges.
	/// </summary>
	public class C1GaugeMarks : GaugeTickSettings, IGaugeFlags, IGaugeItem
	{
		/// <summary>
		/// Conversion factors used by the placement math in both DrawMarks overloads, which works
		/// in degrees for GDI+ rotation and in radians for Math calls.
		/// </summary>
		private const double DegreesToRadians = Math.PI / 180;
		private const double RadiansToDegrees = 180 / Math.PI;

		/// <summary>
		/// Degrees added to each mark's rotation. SetShapeAngle rejects NaN but accepts any other
		/// value; drawing normalizes it.
		/// </summary>
		private double _shapeAngle;
		/// <summary>
		/// Shift along the scale, in units of the pointer thickness (radial) or the pointer length
		/// (linear).
		/// </summary>
		private double _orthogonalOffset;
		private GaugeImage _customImage;
		/// <summary>
		/// Per-value images. Drawing uses them unless the owner gauge has an image map named by
		/// _imageMapName, in which case the map's images are used instead.
		/// </summary>
		private ValueImageCollection _valueImages;
		/// <summary>
		/// Holds the outline for every shape, not only Custom. Preset shapes are written into it by
		/// ApplyMarkShape, and the mark width is stored as its maximum width.
		/// </summary>
		private PointerSettings _customShape;
		private BorderSettings _border;
		private GaugeBrush _filling;
		private GaugeGradient _gradient;
		private bool _flipShape;
		/// <summary>
		/// The defaults 14 and NaN match the defaults passed to the XML readers and writers, so
		/// default values are never written and are restored when an attribute is missing. A NaN
		/// _length2 means the end length equals _length.
		/// </summary>
		private double _length = 14;
		private double _length2 = double.NaN;
		private C1GaugeAlignment _orthogonalAlignment = C1GaugeAlignment.Center;
		/// <summary>
		/// Never null, because SetImageMapName maps null to an empty string.
		/// </summary>
		private string _imageMapName = string.Empty;
		private C1GaugeMarkShape _shape = C1GaugeMarkShape.Rectangle;
		/// <summary>
		/// Read through GetBehavior and written through SetActive. When true, radial marks turn
		/// with their angle on the scale.
		/// </summary>
		private bool _isRotated = true;

		public C1GaugeMarks()
		{
			// The sub-objects are created once and kept for the object's lifetime. Set* methods
			// copy into them, so references handed out by the getters stay valid.
			_border = new BorderSettings((IGaugeElement)this);
			_filling = new GaugeBrush((IGaugeItem)this);
			_gradient = new GaugeGradient((IGaugeItem)this);
			_customImage = new GaugeImage((IGaugeElement)this);
			_valueImages = new ValueImageCollection(this);
			_customShape = new PointerSettings((IGaugeFlags)this);
			// Loads the Rectangle preset so the custom shape matches the default _shape, which
			// GetWidth depends on from the start.
			_customShape.ApplyMarkShape(_shape);
		}

		#region overrides

		internal override void OnDispose()
		{
			// Releases the rendered custom image and detaches every value image before base
			// disposal runs.
			_customImage.ResetRendering();
			_valueImages.DetachAll();
			base.OnDispose();
		}

		internal override string GetElementName()
		{
			return "marks";
		}

		internal override void ReadAttributes(XmlNode node)
		{
			// Each attribute missing from the node is reset to its default rather than left
			// unchanged, so a load fully replaces the previous state.
			base.ReadAttributes(node);

			SetLength(XmlAttributeHelper.ReadDoubleAttribute(node, "length", 14));
			SetLength2(XmlAttributeHelper.ReadDoubleAttribute(node, "length2", double.NaN));

			SetShapeAngle(XmlAttributeHelper.ReadDoubleAttribute(node, "shapeAngle", 0));

			// Enum.Parse throws ArgumentException for a name the enum does not define.
			string s = XmlAttributeHelper.ReadStringAttribute(node, "orthogonalAlignment", string.Empty);
			if (s.Length > 0)
				SetOrthogonalAlignment((C1GaugeAlignment)Enum.Parse(typeof(C1GaugeAlignment), s));
			else
				SetOrthogonalAlignment(C1GaugeAlignment.Center);

			SetOrthogonalOffset(XmlAttributeHelper.ReadDoubleAttribute(node, "orthogonalOffset", 0));

			// The isRotated attribute feeds SetActive, which writes _isRotated.
			SetActive(XmlAttributeHelper.ReadBoolAttribute(node, "isRotated", true));
			SetImageMapName(XmlAttributeHelper.ReadStringAttribute(node, "imageMapName", string.Empty));
			SetFlipShape(XmlAttributeHelper.ReadBoolAttribute(node, "flipShape", false));

			// The shape must be read before width, because SetShape rewrites the custom shape
			// through ApplyMarkShape or ResetToDefaults, and the width is stored inside that
			// shape.
			s = XmlAttributeHelper.ReadStringAttribute(node, "shape", string.Empty);
			if (s.Length > 0)
				SetShape((C1GaugeMarkShape)Enum.Parse(typeof(C1GaugeMarkShape), s));
			else
				SetShape(C1GaugeMarkShape.Rectangle);

			// For a Custom shape the width comes from the customShape child read in ReadChildren,
			// so the width attribute is skipped here.
			if (GetEnabled() != C1GaugeMarkShape.Custom)
				SetWidth(XmlAttributeHelper.ReadDoubleAttribute(node, "width", 5));
		}

		internal override void ReadChildren(XmlNode node)
		{
			base.ReadChildren(node);

			// The custom outline is loaded only when the shape read by ReadAttributes is Custom;
			// preset shapes are rebuilt from the shape name.
			if (GetEnabled() == C1GaugeMarkShape.Custom)
				GetCustomShape().LoadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "customShape"));

			GetBorder().LoadFrom(XmlAttributeHelper.SelectNodeOrDummy(node, "border"));
			GetFilling().ReadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "filling"));
			GetGradient().ReadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "gradient"));
			GetCustomImage().LoadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "customImage"));

			// The value images are replaced wholesale: all current ones are detached, then one new
			// ValueImage is added to the collection per node and reads its own data.
			GetValueImages().DetachAll();
			foreach (XmlNode child in node.SelectNodes("valueImages/valueImage"))
			{
				ValueImage image = new ValueImage();
				GetValueImages().AddImage(image);
				image.ReadXml(child);
			}
		}

		internal override void WriteAttributes(XmlWriter writer)
		{
			base.WriteAttributes(writer);

			// Each value is written only when it differs from the default passed last, mirroring
			// the defaults in ReadAttributes so that a round trip restores the same values.
			XmlAttributeHelper.WriteDoubleAttribute(writer, "length", GetLength(), 14);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "length2", GetLength2(), double.NaN);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "shapeAngle", GetShapeAngle(), 0);

			if (GetOrthogonalAlignment() != C1GaugeAlignment.Center)
				writer.WriteAttributeString("orthogonalAlignment", GetOrthogonalAlignment().ToString());

			XmlAttributeHelper.WriteDoubleAttribute(writer, "orthogonalOffset", GetOrthogonalOffset(), 0);

			// isRotated is written only when it is false on a radial gauge. On a linear gauge it
			// is never saved and reads back as true.
			if (HasRotationSetting())
				writer.WriteAttributeString("isRotated", GetBehavior().ToString());

			XmlAttributeHelper.WriteStringAttribute(writer, "imageMapName", GetImageMapName(), string.Empty);
			XmlAttributeHelper.WriteBoolAttribute(writer, "flipShape", GetFlipShape(), false);

			// GetEnabled returns the mark shape; Rectangle is the default and is omitted.
			if (GetEnabled() != C1GaugeMarkShape.Rectangle)
				writer.WriteAttributeString("shape", GetEnabled().ToString());

			// Width is written only for non-Custom shapes whose width differs from 5; a Custom
			// shape's width travels inside customShape.
			if (HasWidth())
				XmlAttributeHelper.WriteDoubleAttribute(writer, "width", GetWidth(), 5);
		}

		internal override void WriteChildren(XmlWriter writer)
		{
			base.WriteChildren(writer);

			// Each child element is written only when it holds non-default data, or, for
			// customShape, only when the shape is also Custom.
			if (HasCustomShape())
				GetCustomShape().SaveToXml(writer, "customShape");

			if (HasBorder())
				GetBorder().SaveTo(writer, "border");

			if (HasFilling())
				GetFilling().WriteXml(writer, "filling");

			if (HasGradient())
				GetGradient().WriteXml(writer, "gradient");

			if (HasCustomImage())
				GetCustomImage().SaveToXml(writer, "customImage");

			if (HasValueImages())
			{
				writer.WriteStartElement("valueImages");
				foreach (ValueImage image in GetValueImages())
					image.WriteXml(writer);
				writer.WriteEndElement();
			}
		}

		internal override void ReadDecoratorAttributes(XmlNode node)
		{
			// Reads the same attributes, with the same defaults and the same shape-before-width
			// order, as ReadAttributes.
			base.ReadDecoratorAttributes(node);

			SetLength(XmlAttributeHelper.ReadDoubleAttribute(node, "length", 14));
			SetLength2(XmlAttributeHelper.ReadDoubleAttribute(node, "length2", double.NaN));

			SetShapeAngle(XmlAttributeHelper.ReadDoubleAttribute(node, "shapeAngle", 0));

			string s = XmlAttributeHelper.ReadStringAttribute(node, "orthogonalAlignment", string.Empty);
			if (s.Length > 0)
				SetOrthogonalAlignment((C1GaugeAlignment)Enum.Parse(typeof(C1GaugeAlignment), s));
			else
				SetOrthogonalAlignment(C1GaugeAlignment.Center);

			SetOrthogonalOffset(XmlAttributeHelper.ReadDoubleAttribute(node, "orthogonalOffset", 0));

			SetActive(XmlAttributeHelper.ReadBoolAttribute(node, "isRotated", true));
			SetImageMapName(XmlAttributeHelper.ReadStringAttribute(node, "imageMapName", string.Empty));
			SetFlipShape(XmlAttributeHelper.ReadBoolAttribute(node, "flipShape", false));

			s = XmlAttributeHelper.ReadStringAttribute(node, "shape", string.Empty);
			if (s.Length > 0)
				SetShape((C1GaugeMarkShape)Enum.Parse(typeof(C1GaugeMarkShape), s));
			else
				SetShape(C1GaugeMarkShape.Rectangle);

			if (GetEnabled() != C1GaugeMarkShape.Custom)
				SetWidth(XmlAttributeHelper.ReadDoubleAttribute(node, "width", 5));
		}

		internal override void ReadDecoratorChildren(XmlNode node)
		{
			base.ReadDecoratorChildren(node);

			if (GetEnabled() == C1GaugeMarkShape.Custom)
				GetCustomShape().LoadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "customShape"));

			GetBorder().LoadFrom(XmlAttributeHelper.SelectNodeOrDummy(node, "border"));
			GetFilling().ReadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "filling"));
			GetGradient().ReadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "gradient"));
			GetCustomImage().LoadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "customImage"));

			// Unlike ReadChildren, existing value images are kept. Each valueImageView node is
			// matched to an image by its view tag id; ids with no match are ignored, and a matched
			// image reads appearance data only.
			foreach (XmlNode child in node.SelectNodes("valueImages/valueImageView"))
			{
				long id = XmlAttributeHelper.ReadViewTag(child);
				ValueImage image = GetValueImages().FindById(id);
				if (image != null)
					image.ReadAppearance(child);
			}
		}

		internal override void WriteDecoratorAttributes(XmlWriter writer)
		{
			base.WriteDecoratorAttributes(writer);

			// Writes the same attributes as WriteAttributes.
			XmlAttributeHelper.WriteDoubleAttribute(writer, "length", GetLength(), 14);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "length2", GetLength2(), double.NaN);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "shapeAngle", GetShapeAngle(), 0);

			if (GetOrthogonalAlignment() != C1GaugeAlignment.Center)
				writer.WriteAttributeString("orthogonalAlignment", GetOrthogonalAlignment().ToString());

			XmlAttributeHelper.WriteDoubleAttribute(writer, "orthogonalOffset", GetOrthogonalOffset(), 0);

			if (HasRotationSetting())
				writer.WriteAttributeString("isRotated", GetBehavior().ToString());

			XmlAttributeHelper.WriteStringAttribute(writer, "imageMapName", GetImageMapName(), string.Empty);
			XmlAttributeHelper.WriteBoolAttribute(writer, "flipShape", GetFlipShape(), false);

			if (GetEnabled() != C1GaugeMarkShape.Rectangle)
				writer.WriteAttributeString("shape", GetEnabled().ToString());

			if (HasWidth())
				XmlAttributeHelper.WriteDoubleAttribute(writer, "width", GetWidth(), 5);
		}

		internal override void WriteDecoratorChildren(XmlWriter writer)
		{
			base.WriteDecoratorChildren(writer);

			if (HasCustomShape())
				GetCustomShape().SaveToXml(writer, "customShape");

			if (HasBorder())
				GetBorder().SaveTo(writer, "border");

			if (HasFilling())
				GetFilling().WriteXml(writer, "filling");

			if (HasGradient())
				GetGradient().WriteXml(writer, "gradient");

			if (HasCustomImage())
				GetCustomImage().SaveToXml(writer, "customImage");

			// Value images are written as appearance views, which ReadDecoratorChildren matches
			// back by id.
			if (HasValueImages())
			{
				writer.WriteStartElement("valueImages");
				foreach (ValueImage image in GetValueImages())
					image.WriteAppearance(writer);
				writer.WriteEndElement();
			}
		}

		internal override GaugeElement2 CreateInstance()
		{
			return new GaugeMark();
		}

		/// <summary>
		/// Copies all properties from <paramref name="source"/> object.
		/// </summary>
		/// <param name="source">Source object</param>
		internal override void CopyFrom(GaugeElement2 source)
		{
			base.CopyFrom(source);
			GaugeMark m = (GaugeMark)source;
			_length = m._length;
			_length2 = m._length2;
			_shapeAngle = m._shapeAngle;
			_orthogonalAlignment = m._orthogonalAlignment;
			_orthogonalOffset = m._orthogonalOffset;
			_isRotated = m._isRotated;
			_imageMapName = m._imageMapName;
			_flipShape = m._flipShape;
			_shape = m._shape;
			_customShape.CopyFrom(m._customShape);
			_border.CopyFrom(m._border);
			_filling.CopyFrom(m._filling);
			_gradient.CopyFrom(m._gradient);
			_customImage.CopyFrom(m._customImage);
			foreach (ValueImage image in m._valueImages)
				_valueImages.AddImage((ValueImage)((ICloneable)image).Clone());
		}

		internal override bool IsPropertyBrowsable(string propertyName)
		{
			// The rotation flag is hidden on linear gauges because the linear DrawMarks derives
			// the angle from orientation and never reads it. ValueImages is hidden while a map
			// name is set, because drawing takes images from the map of that name when the owner
			// gauge has one.
			if ((propertyName == "IsRotated") && (GetOwnerGauge() is LinearGauge))
				return false;
			if ((_imageMapName.Length > 0) && (propertyName == "ValueImages"))
				return false;
			return base.IsPropertyBrowsable(propertyName);
		}

		#endregion	// overrides

		#region IGaugeFlags interface
		bool IGaugeFlags.GetEnabled()
		{
			// True only for the Custom shape.
			return GetEnabled() == C1GaugeMarkShape.Custom;
		}

		void IGaugeFlags.SetEnabled(bool value)
		{
			// Sets the field directly, whatever value is passed, instead of going through
			// SetShape, so the custom outline is neither reset nor replaced by a preset and no
			// notification is raised.
			_shape = C1GaugeMarkShape.Custom;
		}

		bool IGaugeFlags.GetVisible()
		{
			// Reports the flip flag.
			return GetFlipShape();
		}
		#endregion	// IGaugeFlags interface

		// IGaugeFlags re-lists IGaugeElement; its members mean the owner gauge and its container,
		// as in the base class, not the element name and rotation flag of the marks.
		GaugeBase IGaugeElement.GetOwner()
		{
			return GetOwnerGauge();
		}

		GaugeContainer IGaugeElement.GetContainer()
		{
			// Returns null when the element has no owner gauge.
			return GetOwnerGauge() != null ? GetOwnerGauge().GetContainer() : null;
		}

		#region IGaugeItem interface
		GaugeBrush IGaugeItem.GetFilling()
		{
			return GetFilling();
		}

		GaugeGradient IGaugeItem.GetGradient()
		{
			return GetGradient();
		}
		#endregion	// IGaugeItem interface

		#region public members
		public double GetLength()
		{
			return _length;
		}

		public void SetLength(double value)
		{
			// Negative values are ignored without error.
			if ((_length != value) && (value >= 0))
			{
				_length = value;
				NotifyChanged();
			}
		}

		public double GetLength2()
		{
			return _length2;
		}

		public void SetLength2(double value)
		{
			// Accepts NaN, which means "same as length", or a non-negative value. NaN never equals
			// itself, so setting NaN while the field is already NaN still raises NotifyChanged.
			if (_length2 != value)
			{
				if (double.IsNaN(value) || (value >= 0))
				{
					_length2 = value;
					NotifyChanged();
				}
			}
		}

		public double GetShapeAngle()
		{
			return _shapeAngle;
		}

		public void SetShapeAngle(double value)
		{
			// Any non-NaN angle is stored as given, including negative values or values past 360;
			// DrawMarks normalizes it before use.
			if ((_shapeAngle != value) && !double.IsNaN(value))
			{
				_shapeAngle = value;
				NotifyChanged();
			}
		}

		public C1GaugeAlignment GetOrthogonalAlignment()
		{
			return _orthogonalAlignment;
		}

		public void SetOrthogonalAlignment(C1GaugeAlignment value)
		{
			if (_orthogonalAlignment != value)
			{
				_orthogonalAlignment = value;
				NotifyChanged();
			}
		}

		public double GetOrthogonalOffset()
		{
			return _orthogonalOffset;
		}

		public void SetOrthogonalOffset(double value)
		{
			// NaN is rejected; negative offsets are allowed and shift the marks the other way
			// along the scale.
			if ((_orthogonalOffset != value) && !double.IsNaN(value))
			{
				_orthogonalOffset = value;
				NotifyChanged();
			}
		}

		public bool GetBehavior()
		{
			return _isRotated;
		}

		public void SetActive(bool value)
		{
			if (_isRotated != value)
			{
				_isRotated = value;
				NotifyChanged();
			}
		}

		protected bool HasRotationSetting()
		{
			// Used to decide serialization: true only for a non-rotated mark on a radial gauge,
			// the one case where isRotated differs from its default and matters.
			return !GetBehavior() && (GetOwnerGauge() is RadialGauge);
		}

		protected void ResetIsRotated()
		{
			SetActive(true);
		}

		public bool GetFlipShape()
		{
			return _flipShape;
		}

		public void SetFlipShape(bool value)
		{
			if (_flipShape != value)
			{
				_flipShape = value;
				NotifyChanged();
			}
		}

		public C1GaugeMarkShape GetEnabled()
		{
			return _shape;
		}

		public void SetShape(C1GaugeMarkShape value)
		{
			// Switching to Custom resets the custom outline to its defaults. Any other shape
			// writes its preset outline into the same PointerSettings, so the shape's outline is
			// replaced either way.
			if (_shape != value)
			{
				_shape = value;
				if (value == C1GaugeMarkShape.Custom)
				{
					GetCustomShape().ResetToDefaults();
					NotifyChanged();
					return;
				}

				GetCustomShape().ApplyMarkShape(value);
				NotifyChanged();
			}
		}

		public double GetWidth()
		{
			// The width lives in the custom shape as its maximum width. Drawing multiplies it by
			// the pointer thickness (radial) or the pointer length (linear).
			return GetCustomShape().MaxWidth();
		}

		public void SetWidth(double value)
		{
			GetCustomShape().SetMaxWidth(value);
		}

		protected bool HasWidth()
		{
			// Serialization helper. Custom shapes carry their width inside customShape, and 5 is
			// the default.
			return (GetEnabled() != C1GaugeMarkShape.Custom)
				&& (GetWidth() != 5);
		}

		protected void ResetWidth()
		{
			SetWidth(5);
		}

		public PointerSettings GetCustomShape()
		{
			return _customShape;
		}

		public void SetCustomShape(PointerSettings value)
		{
			// A null value is ignored. Otherwise the shape field is switched to Custom through
			// IGaugeFlags.SetEnabled and the outline is copied in.
			if (value != null)
			{
				((IGaugeFlags)this).SetEnabled(true);
				_customShape.CopyFrom(value);
				NotifyChanged();
			}
		}

		protected bool HasCustomShape()
		{
			// The custom outline is saved only when the shape is Custom and the outline holds
			// non-default properties.
			return (GetEnabled() == C1GaugeMarkShape.Custom) && GaugeHelper.ShouldSerializeProperties(_customShape);
		}

		protected void ClearCustomShape()
		{
			// Clears only the common shape name reference; other outline data stays.
			_customShape.SetCommonShapeName(string.Empty);
		}

		public BorderSettings GetBorder()
		{
			return _border;
		}

		public void SetBorder(BorderSettings value)
		{
			if (value != null)
			{
				_border.CopyFrom(value);
				NotifyChanged();
			}
		}

		protected bool HasBorder()
		{
			return GaugeHelper.ShouldSerializeProperties(_border);
		}

		protected void ClearBorder()
		{
			// Like the other Clear methods, this drops only the reference to a shared, named
			// setting.
			_border.CommonBorderName(string.Empty);
		}

		public GaugeBrush GetFilling()
		{
			return _filling;
		}

		public void SetFilling(GaugeBrush value)
		{
			if (value != null)
			{
				_filling.CopyFrom(value);
				NotifyChanged();
			}
		}

		protected bool HasFilling()
		{
			return GaugeHelper.ShouldSerializeProperties(_filling);
		}

		protected void ClearFilling()
		{
			_filling.SetCommonFillingName(string.Empty);
		}

		public GaugeGradient GetGradient()
		{
			return _gradient;
		}

		public void SetGradient(GaugeGradient value)
		{
			if (value != null)
			{
				_gradient.CopyFrom(value);
				NotifyChanged();
			}
		}

		protected bool HasGradient()
		{
			return GaugeHelper.ShouldSerializeProperties(_gradient);
		}

		protected void ClearGradient()
		{
			_gradient.SetCommonGradientName(string.Empty);
		}

		public GaugeImage GetCustomImage()
		{
			return _customImage;
		}

		public void SetCustomImage(GaugeImage value)
		{
			if (value != null)
			{
				_customImage.CopyFrom(value);
				NotifyChanged();
			}
		}

		protected bool HasCustomImage()
		{
			return GaugeHelper.ShouldSerializeProperties(_customImage);
		}

		protected void ClearCustomImage()
		{
			_customImage.SetCommonImageName(string.Empty);
		}

		public string GetImageMapName()
		{
			return _imageMapName;
		}

		public void SetImageMapName(string value)
		{
			// Null and empty both mean "no image map".
			if (value == null)
				value = string.Empty;

			if (_imageMapName != value)
			{
				_imageMapName = value;
				NotifyChanged();
			}
		}

		public ValueImageCollection GetValueImages()
		{
			return _valueImages;
		}

		protected bool HasValueImages()
		{
			return _valueImages.Count > 0;
		}
		#endregion

		internal override double GetDefaultLocation()
		{
			// Default position of the marks along the gauge's radial or cross axis, in the same
			// units as the other location values.
			return 85;
		}

		internal override void Draw(Graphics g, bool shadowMode)
		{
			GaugeContainer container = GetOwnerGauge().GetContainer();
			// Clipping is applied before drawing and restored afterwards, so marks outside the
			// gauge's clip areas are cut off.
			container.ApplyClipping(g, GetOwnerGauge(), null, GetClippings());
			HitRegion hitRegion = null;
			// A gauge of any other kind draws nothing, and no hit region is created.
			if (GetOwnerGauge() is RadialGauge)
				DrawMarks(g, (RadialPointer)GetOwnerGauge().GetGeometry(), shadowMode, ref hitRegion);
			else if (GetOwnerGauge() is LinearGauge)
				DrawMarks(g, (LinearPointer)GetOwnerGauge().GetGeometry(), shadowMode, ref hitRegion);
			if (hitRegion != null)
			{
				// The hit region is trimmed to the current clip, so hit testing matches what is
				// visible, then added to the container's collection.
				hitRegion.Intersect(g.Clip);
				container.BitmapCacheValue().Add(hitRegion);
			}
			container.RestoreClipping(g);
		}

		internal override bool IsColorMapOverridden()
		{
			ImageMap imageMap = GetOwnerGauge().ImageMaps[_imageMapName];
			// Uses the image map of that name if the owner gauge has one, and this element's own
			// images otherwise.
			ValueImageCollection images = imageMap != null ? imageMap.GetValueImages() : _valueImages;
			if (images.HasPendingValue())
				return true;

			return base.IsColorMapOverridden();
		}

		internal override bool IsLocationOverridden()
		{
			// Same condition that OnLayoutReset checks before building values: a non-negative
			// sequence number, and either a set interval or irregular end ticks without an
			// interval width.
			return (GetSequenceNo() >= 0)
				&& (!double.IsNaN(GetInterval())
				|| ((GetShowIrregularFrom() || GetShowIrregularTo()) && double.IsNaN(GetIntervalWidth())));
		}

		internal override void OnLayoutReset()
		{
			// A negative sequence number leaves the layout untouched.
			if (GetSequenceNo() < 0)
				return;

			bool hasInterval = !double.IsNaN(GetInterval());
			if (!(hasInterval || ((GetShowIrregularFrom() || GetShowIrregularTo()) && double.IsNaN(GetIntervalWidth()))))
				return;

			double vMin, vMax, vRangeMin, vRangeMax;
			if (!TryGetRange(out vMin, out vMax, out vRangeMin, out vRangeMax))
				return;

			List<double> values = GetOwnerGauge().GetGeometry().GetSecondaryValues(GetSequenceNo());
			List<double> markValues = new List<double>();
			// A set interval takes precedence over irregular ticks, the same order the DrawMarks
			// overloads use.
			if (hasInterval)
			{
				GenerateTicks(values, markValues, vMin, vMax, vRangeMin, vRangeMax);
				return;
			}
			AddIrregularTicks(values, markValues, vMin, vMax, vRangeMin, vRangeMax);
		}

		void DrawMarks(Graphics g, RadialPointer pointer, bool shadowMode, ref HitRegion hitRegion)
		{
			double vMin, vMax, vRangeMin, vRangeMax;
			// If no range is available, nothing is drawn and the hit region stays null.
			if (!TryGetRange(out vMin, out vMax, out vRangeMin, out vRangeMax))
				return;

			double startAngle = pointer.StartAngle;
			double sweepAngle = pointer.SweepAngle;

			double from, to;
			// from and to are the radial distances of the marks at the start and end of the value
			// range, scaled by thickness and shifted by the alignment offset.
			GetScaledPointer(out from, out to, pointer.Thickness);
			from += GetAlignmentOffset();
			to += GetAlignmentOffset();

			// Example: length 14, length2 NaN and thickness 2 give 28 for both, so the mark length
			// is constant. With length2 set to 20, the ends are 28 and 40, and a mark halfway
			// through the range gets (40 - 28) * 0.5 + 28 = 34.
			double scaleLength = GetLength(), scaleLength2 = GetLength2();
			if (double.IsNaN(scaleLength2))
				scaleLength2 = scaleLength;

			scaleLength *= pointer.Thickness;
			scaleLength2 *= pointer.Thickness;

			List<double> markValues = new List<double>();
			// The source of mark values follows a fixed priority: a set interval, then an interval
			// width, which is scaled by thickness and spread over the sweep, then irregular ticks
			// from the secondary values.
			if (!double.IsNaN(GetInterval()))
				GenerateTicks(pointer.GetSecondaryValues(GetSequenceNo()), markValues, vMin, vMax, vRangeMin, vRangeMax);
			else if (!double.IsNaN(GetIntervalWidth()))
				AddTicksInRange(markValues, vMin, vMax, vRangeMin, vRangeMax, from, to, GetIntervalWidth() * pointer.Thickness, sweepAngle);
			else
				AddIrregularTicks(pointer.GetSecondaryValues(GetSequenceNo()), markValues, vMin, vMax, vRangeMin, vRangeMax);

			// With no values there is nothing to draw, and no brush or pen is created.
			if (markValues.Count == 0)
				return;

			double szX, szY;
			GaugeImage image;
			// imgIndex and img point to the next image threshold, while image is the one in use.
			// The first image is used from the start, and img waits at images[1]. With a single
			// image, img stays images[0] and never advances, because imgIndex 1 is not below the
			// count.
			int imgIndex = 1;
			ValueImage img = null;
			ImageMap imageMap = GetOwnerGauge().ImageMaps[GetImageMapName()];
			List<ValueImage> images;
			if (imageMap != null)
				images = imageMap.GetValueImages().GetSortedImages(this);
			else
				images = GetValueImages().GetSortedImages(this);
			// fixsz true means the image reports a size in szX and szY and marks are drawn as
			// images; false means marks are drawn as paths from the custom shape.
			bool fixsz;
			if (images.Count > 0)
			{
				img = images[0];
				image = img.RenderImage;
				fixsz = image.TryGetSize(pointer.Thickness, out szX, out szY);
				if (images.Count > 1)
					img = images[1];
			}
			else
			{
				image = GetCustomImage();
				CommonImage2 commonImage = GetOwnerGauge().FindCommonImage(image.GetCommonImageName());
				if (commonImage != null)
					image = commonImage.GetGaugeImage();
				fixsz = image.TryGetSize(pointer.Thickness, out szX, out szY);
				// A fixed-size custom image with zero width or height draws nothing for the whole
				// series.
				if (fixsz && ((szX == 0) || (szY == 0)))
					return;
			}

			// Color stepping mirrors image stepping: color is the band in use, nextColor is the
			// next threshold, and delta holds 1 / (band width) for blending, or 0 when no blending
			// is possible.
			int clrIndex = 0;
			int lastArgb = 0;
			ValueColor color = null, nextColor = null;
			ColorInterpolator interpolator = null, nextInterpolator = null;
			double delta = 0;

			ValueColorCollection valueColors;
			C1GaugeValueColorFalloff falloff = GetEffectiveColorFalloff(out valueColors);
			List<ValueColor> colors = null;
			C1GaugeBrushType brushType = GetFilling().GetBrushType();
			Brush markBrush = null;
			Pen markPen = null;
			// In shadow mode every mark is filled with the shadow color, no pen is created, and
			// value colors are not used.
			if (shadowMode)
				markBrush = new SolidBrush(GetShadow().ComputedColor);
			else
			{
				// Value colors apply only to these brush types; any other filling type draws with
				// its own brush unchanged.
				if ((brushType == C1GaugeBrushType.SolidColor) || (brushType == C1GaugeBrushType.Gradient) || (brushType == C1GaugeBrushType.Hatch))
					colors = valueColors.GetSortedColors(this);
				if ((colors != null) && (colors.Count > 0))
				{
					color = colors[0];
					nextColor = color;
					interpolator = new ColorInterpolator(color.ResolvedColor, 0f);
					nextInterpolator = interpolator;
				}
				else if (brushType != C1GaugeBrushType.Gradient)
					markBrush = GetFilling().CreateBrush(null);
				// The border pen is scaled by thickness. If CreatePen returns null, no outline is
				// drawn.
				markPen = GetBorder().CreatePen(pointer.Thickness);
			}

			GraphicsPath markPath = null;
			C1GaugeAlignment vAlignment = GetAlignment();
			C1GaugeAlignment hAlignment = GetOrthogonalAlignment();
			bool isMarkRotated = GetBehavior();
			// positionChanges includes alignmentChanges, which includes lengthChanges. This
			// ensures that whenever alignment is reapplied for a mark, distance was first
			// recomputed from from and to, so the alignment shift never piles up across marks.
			bool lengthChanges = (scaleLength != scaleLength2);
			bool isAligned = (vAlignment != C1GaugeAlignment.Center) || (hAlignment != C1GaugeAlignment.Center);
			bool alignmentChanges = lengthChanges || (isAligned && isMarkRotated && (from != to));
			bool positionChanges = alignmentChanges || (from != to);
			// Non-rotated marks keep this fixed angle; rotated marks recompute it for each value.
			double shapeAngle = GaugeHelper.NormalizeAngle(GetShapeAngle());
			double angle = shapeAngle;
			bool isNegative = false;
			// On a negative sweep the offset and the In/Out sides of the orthogonal alignment are
			// mirrored, so marks shift the same way relative to the scale direction.
			double offset = GetOrthogonalOffset() * pointer.Thickness;
			if (pointer.SweepAngle < 0)
			{
				offset = -offset;
				isNegative = true;
			}
			double orthogonal = offset;
			DoubleRectangle bounds = new DoubleRectangle();
			double actualOffsetX = 0;
			double actualOffsetY = 0;
			double distance = from;
			double length = scaleLength;
			double originX = pointer.PointerX;
			double originY = pointer.PointerY;
			// The shadow is the same drawing moved by the shadow offset.
			if (shadowMode)
			{
				originX += GetShadow().ComputedOffsetX;
				originY += GetShadow().ComputedOffsetY;
			}
			for (int i = 0; i < markValues.Count; ++i)
			{
				double curValue = markValues[i];
				// Advances through every image whose threshold curValue has reached, then measures
				// the last image passed. Trace with thresholds 0, 50 and 80: at value 60 the
				// second image becomes current and img waits at 80; at 90 the third image becomes
				// current and imgIndex reaches the count, so images stop changing.
				if (img != null)
				{
					if ((imgIndex < images.Count) && (curValue >= img.LayoutOffset))
					{
						do
						{
							imgIndex++;
							image = img.RenderImage;
							if (imgIndex >= images.Count)
								break;
							img = images[imgIndex];
						} while (curValue >= img.LayoutOffset);
						fixsz = image.TryGetSize(pointer.Thickness, out szX, out szY);
					}

					// Zero-size images are skipped for that value only, unlike the early return
					// for the custom image.
					if (fixsz && ((szX == 0) || (szY == 0)))
						continue;
				}
				// Example: start angle 180, sweep 180 and fraction 0.25 give alpha 225. A rotated
				// mark with shape angle 0 then gets angle 225 + 0 + 90 = 315, so it stands across
				// the radius.
				double ratio = GetOwnerGauge().ValueToFraction(curValue);
				double alpha = sweepAngle * ratio + startAngle;
				if (isMarkRotated)
					angle = GaugeHelper.NormalizeAngle(alpha + shapeAngle + 90);
				alpha *= DegreesToRadians;
				if (positionChanges)
				{
					// The distance and length fractions are taken within vRangeMin..vRangeMax, not
					// the whole gauge scale, so from/to and the two lengths span exactly that
					// range.
					ratio = GetOwnerGauge().ValueToFraction(curValue, vRangeMin, vRangeMax);
					distance = (to - from) * ratio + from;
					length = (scaleLength2 - scaleLength) * ratio + scaleLength;
				}
				// Bounds and the path are rebuilt only on the first mark or when the length
				// varies. Otherwise every mark reuses them, including after the image changes.
				if (lengthChanges || (i == 0))
				{
					if (fixsz)
					{
						// Example: with length 28 and an image sized 10 by 20, keep-aspect gives
						// width 28 * 10 / 20 = 14 and bounds (-7, -14, 14, 28), centered on the
						// mark's anchor. Keep-size uses the image size directly and overrides the
						// computed length.
						if (image.GetKeepSize())
						{
							length = szY;
							bounds.Width = szX;
						}
						else if (image.GetKeepAspectRatio())
							bounds.Width = length * szX / szY;
						else
							bounds.Width = GetWidth() * pointer.Thickness;
						bounds.Height = length;
						bounds.X = -bounds.Width * 0.5;
						bounds.Y = -length * 0.5;
					}
					else
					{
						if (markPath != null)
							markPath.Dispose();
						// The path is centered on the anchor along its length, starting at -length
						// / 2.
						markPath = GetCustomShape().BuildPath(bounds, -length * 0.5, length, pointer.Thickness);
					}
				}
				if (isAligned)
				{
					if (alignmentChanges || (i == 0))
					{
						bool rotate = false;
						if (isMarkRotated)
						{
							orthogonal = offset;
							// At 0 and 180 degrees the half width (bounds.X) shifts the mark
							// sideways and the half length (bounds.Y) shifts it radially. Example:
							// bounds.X -7 with Out alignment on a positive sweep adds 7 to
							// orthogonal; vertical Out with bounds.Y -14 adds 14 to distance,
							// moving the mark outward by half its length. At 90 and 270 the roles
							// of X and Y swap.
							if ((shapeAngle == 0) || (shapeAngle == 180))
							{
								if (hAlignment == C1GaugeAlignment.Out)
									orthogonal += isNegative ? bounds.X : -bounds.X;
								else if (hAlignment == C1GaugeAlignment.In)
									orthogonal += isNegative ? -bounds.X : bounds.X;
								if (vAlignment == C1GaugeAlignment.Out)
									distance -= bounds.Y;
								else if (vAlignment == C1GaugeAlignment.In)
									distance += bounds.Y;
							}
							else if ((shapeAngle == 270) || (shapeAngle == 90))
							{
								if (hAlignment == C1GaugeAlignment.Out)
									orthogonal += isNegative ? bounds.Y : -bounds.Y;
								else if (hAlignment == C1GaugeAlignment.In)
									orthogonal += isNegative ? -bounds.Y : bounds.Y;
								if (vAlignment == C1GaugeAlignment.Out)
									distance -= bounds.X;
								else if (vAlignment == C1GaugeAlignment.In)
									distance += bounds.X;
							}
							else
								rotate = true;
						}
						else
							rotate = true;
						// For other angles, or for marks that do not rotate, the corner offset
						// (x1, y1) is turned by the shape angle. Asin plus the x1 < 0 correction
						// recovers the vector's own angle. Example: (7, 0) turned by 45 degrees
						// becomes about (4.95, 4.95).
						if (rotate)
						{
							double x1 = 0, y1 = 0;
							if (hAlignment == C1GaugeAlignment.Out)
								x1 = isNegative ? bounds.X : -bounds.X;
							else if (hAlignment == C1GaugeAlignment.In)
								x1 = isNegative ? -bounds.X : bounds.X;
							if (vAlignment == C1GaugeAlignment.Out)
								y1 = bounds.Y;
							else if (vAlignment == C1GaugeAlignment.In)
								y1 = -bounds.Y;
							double dist = Math.Sqrt(x1 * x1 + y1 * y1);
							if ((shapeAngle != 0) && (dist > 0))
							{
								ratio = Math.Asin(y1 / dist);
								if (x1 < 0)
									ratio = Math.PI - ratio;
								ratio = (ratio * RadiansToDegrees + shapeAngle) * DegreesToRadians;
								x1 = Math.Cos(ratio) * dist;
								y1 = Math.Sin(ratio) * dist;
							}
							// Rotated marks fold the offset into the polar position. Non-rotated
							// marks keep it as a fixed screen offset that is added after the polar
							// placement.
							if (isMarkRotated)
							{
								orthogonal += x1;
								distance -= y1;
							}
							else
							{
								actualOffsetX = x1;
								actualOffsetY = y1;
							}
						}
					}
				}

				// A mark with empty bounds is skipped, and the graphics transform is left
				// untouched for it.
				if ((bounds.Width > 0) && (bounds.Height > 0))
				{
					double actualDistance = distance;
					if (orthogonal != 0)
					{
						// A sideways offset turns into an extra angle and a longer radius.
						// Example: distance 100 and orthogonal 7 add atan2(7, 100), about 4
						// degrees, and give a radius of about 100.24.
						alpha += Math.Atan2(orthogonal, distance);
						actualDistance = Math.Sqrt(distance * distance + orthogonal * orthogonal);
					}
					double x = Math.Cos(alpha) * actualDistance + actualOffsetX + originX;
					double y = Math.Sin(alpha) * actualDistance + actualOffsetY + originY;
					// Translate first, then rotate, so the mark turns about its own anchor at (x,
					// y).
					g.TranslateTransform((float)x, (float)y);
					g.RotateTransform((float)angle);
					if (fixsz)
					{
						if (shadowMode)
							GaugeHelper.DrawWithOpacity(g, image, bounds, GetShadow().ComputedOpacity);
						else
						{
							g.DrawImage(image.GetRenderedImage(), bounds.ToRectangleF());
							// The hit region is built with the same translate and rotate, so it
							// lines up with the drawn image once the graphics transform is reset.
							// Shadow passes add nothing to the hit region.
							Matrix matrix = new Matrix();
							matrix.Translate((float)x, (float)y);
							matrix.Rotate((float)angle);
							Region region = new Region(bounds.ToRectangleF());
							region.Transform(matrix);
							matrix.Dispose();
							if (hitRegion == null)
								hitRegion = new HitRegion(this);
							hitRegion.Union(region);
							region.Dispose();
						}
					}
					else if (shadowMode)
						g.FillPath(markBrush, markPath);
					else
					{
						int argb;
						if (color != null)
						{
							// The same stepping as for images. Trace with bands at 0 and 100: at
							// value 25 the color becomes the 0 band, nextColor the 100 band, and
							// delta 1/100, so the blend factor is (25 - 0) * 0.01 = 0.25. Past the
							// last band, nextColor equals color and delta becomes 0, giving a
							// solid color. Before the first threshold, delta stays 0 and the first
							// color is used.
							if ((clrIndex < colors.Count) && (curValue >= nextColor.LayoutOffset))
							{
								do
								{
									clrIndex++;
									color = nextColor;
									interpolator = nextInterpolator;
									if (clrIndex >= colors.Count)
										break;
									nextColor = colors[clrIndex];
									nextInterpolator = new ColorInterpolator(nextColor.ResolvedColor, 0f);
								} while (curValue >= nextColor.LayoutOffset);
								delta = nextColor.LayoutOffset - color.LayoutOffset;
								if (delta != 0)
									delta = 1 / delta;
							}
							if ((falloff == C1GaugeValueColorFalloff.None) || (delta == 0))
								argb = color.ResolvedColor.ToArgb();
							else
								argb = interpolator.BlendPremultiplied((float)((curValue - color.LayoutOffset) * delta), nextInterpolator, falloff);
							// The brush is rebuilt when the color changes, when none exists yet,
							// or for a gradient whose bounds change from mark to mark. Otherwise
							// one brush is shared across marks.
							if ((argb != lastArgb) || (markBrush == null) || ((brushType == C1GaugeBrushType.Gradient) && lengthChanges))
							{
								if (markBrush != null)
									markBrush.Dispose();
								markBrush = GetFilling().CreateBrushForArgb(bounds, argb);
								lastArgb = argb;
							}
						}
						else if (brushType == C1GaugeBrushType.Gradient)
						{
							// A gradient without value colors depends only on the bounds, so it is
							// rebuilt exactly when they are.
							if (lengthChanges || (i == 0))
							{
								if (markBrush != null)
									markBrush.Dispose();
								markBrush = GetFilling().CreateBrush(bounds);
							}
						}
						if (markBrush != null)
							g.FillPath(markBrush, markPath);
						if (markPen != null)
							g.DrawPath(markPen, markPath);

						// The hit region is taken from the path under the same transform as the
						// drawing, so hit testing follows rotated and offset marks.
						Matrix matrix = new Matrix();
						matrix.Translate((float)x, (float)y);
						matrix.Rotate((float)angle);
						Region region = new Region(markPath);
						region.Transform(matrix);
						matrix.Dispose();
						if (hitRegion == null)
							hitRegion = new HitRegion(this);
						hitRegion.Union(region);
						region.Dispose();
					}

					// The transform is reset after every drawn mark, because each mark sets its
					// own translation and rotation from scratch.
					g.ResetTransform();
				}
			}

			// The path, brush and pen were created in this call and are disposed here.
			if (markPath != null)
				markPath.Dispose();
			if (markBrush != null)
				markBrush.Dispose();
			if (markPen != null)
				markPen.Dispose();
		}

		void DrawMarks(Graphics g, LinearPointer pointer, bool shadowMode, ref HitRegion hitRegion)
		{
			double vMin, vMax, vRangeMin, vRangeMax;
			if (!TryGetRange(out vMin, out vMax, out vRangeMin, out vRangeMax))
				return;

			bool isReversed = false;
			// offset positions the marks along the axis: the orthogonal offset in units of pointer
			// length, mirrored when the pointer is reversed, plus the axis start StartY.
			double offset = GetOrthogonalOffset() * pointer.Length;
			if (pointer.IsReversed)
			{
				offset = -offset;
				isReversed = true;
			}
			offset += pointer.StartY;
			double extent = pointer.Extent;

			double from, to;
			GetScaledPointer(out from, out to, pointer.Thickness);
			bool isNegative = false;
			double alignmentOffset = GetAlignmentOffset();
			// On a negative pointer the alignment offset and the In/Out sides of the cross-axis
			// alignment are mirrored.
			if (pointer.IsNegative)
			{
				alignmentOffset = -alignmentOffset;
				isNegative = true;
			}
			from += pointer.StartX + alignmentOffset;
			to += pointer.StartX + alignmentOffset;

			double scaleLength = GetLength(), scaleLength2 = GetLength2();
			if (double.IsNaN(scaleLength2))
				scaleLength2 = scaleLength;

			// Linear lengths and widths scale by the pointer length, not by thickness as on radial
			// gauges.
			scaleLength *= pointer.Length;
			scaleLength2 *= pointer.Length;

			List<double> markValues = new List<double>();
			// Same source priority as the radial overload, with the interval width spread over the
			// axis extent instead of a sweep angle.
			if (!double.IsNaN(GetInterval()))
				GenerateTicks(pointer.GetSecondaryValues(GetSequenceNo()), markValues, vMin, vMax, vRangeMin, vRangeMax);
			else if (!double.IsNaN(GetIntervalWidth()))
				AddLinearTicksInRange(markValues, vMin, vMax, vRangeMin, vRangeMax, from, to, GetIntervalWidth() * pointer.Length, extent);
			else
				AddIrregularTicks(pointer.GetSecondaryValues(GetSequenceNo()), markValues, vMin, vMax, vRangeMin, vRangeMax);

			if (markValues.Count == 0)
				return;

			double szX, szY;
			GaugeImage image;
			int imgIndex = 1;
			ValueImage img = null;
			ImageMap imageMap = GetOwnerGauge().ImageMaps[GetImageMapName()];
			List<ValueImage> images;
			if (imageMap != null)
				images = imageMap.GetValueImages().GetSortedImages(this);
			else
				images = GetValueImages().GetSortedImages(this);
			bool fixsz;
			if (images.Count > 0)
			{
				img = images[0];
				image = img.RenderImage;
				fixsz = image.TryGetSize(pointer.Length, out szX, out szY);
				if (images.Count > 1)
					img = images[1];
			}
			else
			{
				image = GetCustomImage();
				CommonImage2 commonImage = GetOwnerGauge().FindCommonImage(image.GetCommonImageName());
				if (commonImage != null)
					image = commonImage.GetGaugeImage();
				fixsz = image.TryGetSize(pointer.Length, out szX, out szY);
				if (fixsz && ((szX == 0) || (szY == 0)))
					return;
			}

			int clrIndex = 0;
			int lastArgb = 0;
			ValueColor color = null, nextColor = null;
			ColorInterpolator interpolator = null, nextInterpolator = null;
			List<ValueColor> colors = null;
			C1GaugeBrushType brushType = GetFilling().GetBrushType();
			double delta = 0;

			ValueColorCollection valueColors;
			C1GaugeValueColorFalloff falloff = GetEffectiveColorFalloff(out valueColors);
			Brush markBrush = null;
			Pen markPen = null;
			if (shadowMode)
				markBrush = new SolidBrush(GetShadow().ComputedColor);
			else
			{
				if ((brushType == C1GaugeBrushType.SolidColor) || (brushType == C1GaugeBrushType.Gradient) || (brushType == C1GaugeBrushType.Hatch))
					colors = valueColors.GetSortedColors(this);
				if ((colors != null) && (colors.Count > 0))
				{
					color = colors[0];
					nextColor = color;
					interpolator = new ColorInterpolator(color.ResolvedColor, 0f);
					nextInterpolator = interpolator;
				}
				else if (brushType != C1GaugeBrushType.Gradient)
					markBrush = GetFilling().CreateBrush(null);
				// The pen is scaled by pointer length to match the mark sizes.
				markPen = GetBorder().CreatePen(pointer.Length);
			}

			GraphicsPath markPath = null;
			C1GaugeAlignment vAlignment = GetAlignment();
			C1GaugeAlignment hAlignment = GetOrthogonalAlignment();
			bool lengthChanges = (scaleLength != scaleLength2);
			bool isAligned = (vAlignment != C1GaugeAlignment.Center) || (hAlignment != C1GaugeAlignment.Center);
			bool positionChanges = lengthChanges || (from != to);
			DoubleRectangle bounds = new DoubleRectangle();

			// The mark angle is fixed for the whole series and depends only on orientation: a
			// shape angle of 0 becomes 90 on a vertical pointer, 270 on a negative vertical one,
			// 180 on a horizontal one and 0 on a negative horizontal one.
			double angle = GetShapeAngle();
			if (pointer.IsVertical)
			{
				if (pointer.IsNegative)
					angle += 270;
				else
					angle += 90;
			}
			else if (!pointer.IsNegative)
				angle += 180;
			angle = GaugeHelper.NormalizeAngle(angle);

			// ox and oy are screen offsets from alignment. They are added to the position at draw
			// time rather than folded into it, so reusing them across marks cannot accumulate.
			double ox = 0;
			double oy = 0;
			double position = from;
			double length = scaleLength;
			double originX = 0;
			double originY = 0;
			if (shadowMode)
			{
				originX = GetShadow().ComputedOffsetX;
				originY = GetShadow().ComputedOffsetY;
			}

			for (int i = 0; i < markValues.Count; ++i)
			{
				double curValue = markValues[i];
				if (img != null)
				{
					if ((imgIndex < images.Count) && (curValue >= img.LayoutOffset))
					{
						do
						{
							imgIndex++;
							image = img.RenderImage;
							if (imgIndex >= images.Count)
								break;
							img = images[imgIndex];
						} while (curValue >= img.LayoutOffset);
						fixsz = image.TryGetSize(pointer.Length, out szX, out szY);
					}
					if (fixsz && ((szX == 0) || (szY == 0)))
						continue;
				}
				double d = GetOwnerGauge().ValueToFraction(curValue);
				// Example: extent 200, fraction 0.5 and offset 10 place the mark at 110 along the
				// axis.
				double along = extent * d + offset;
				if (positionChanges)
				{
					d = GetOwnerGauge().ValueToFraction(curValue, vRangeMin, vRangeMax);
					position = (to - from) * d + from;
					length = (scaleLength2 - scaleLength) * d + scaleLength;
				}
				double x;
				double y;
				// along runs with the axis and position runs across it, so their x and y roles
				// swap with orientation.
				if (pointer.IsVertical)
				{
					y = along;
					x = position;
				}
				else
				{
					x = along;
					y = position;
				}
				// Size and alignment are recomputed together, on the first mark or when the length
				// varies, because the alignment offsets come from the bounds.
				if (lengthChanges || (i == 0))
				{
					if (fixsz)
					{
						if (image.GetKeepSize())
						{
							length = szY;
							bounds.Width = szX;
						}
						else if (image.GetKeepAspectRatio())
							bounds.Width = length * szX / szY;
						else
							bounds.Width = GetWidth() * pointer.Length;
						bounds.Height = length;
						bounds.X = -bounds.Width * 0.5;
						bounds.Y = -length * 0.5;
					}
					else
					{
						if (markPath != null)
							markPath.Dispose();
						markPath = GetCustomShape().BuildPath(bounds, -length * 0.5, length, pointer.Length);
					}
					if (isAligned)
					{
						ox = 0;
						oy = 0;
						bool rotate = false;
						if (pointer.IsVertical)
						{
							// Axis-aligned angles use half extents of the bounds directly,
							// choosing which half goes to each screen axis from the angle. Other
							// angles fall through to the rotation below.
							if ((angle == 0) || (angle == 180))
							{
								if (hAlignment == C1GaugeAlignment.Out)
									oy = isReversed ? bounds.Y : -bounds.Y;
								else if (hAlignment == C1GaugeAlignment.In)
									oy = isReversed ? -bounds.Y : bounds.Y;
								if (vAlignment == C1GaugeAlignment.Out)
									ox = isNegative ? bounds.X : -bounds.X;
								else if (vAlignment == C1GaugeAlignment.In)
									ox = isNegative ? -bounds.X : bounds.X;
							}
							else
							{
								if (hAlignment == C1GaugeAlignment.Out)
									oy = isReversed ? bounds.X : -bounds.X;
								else if (hAlignment == C1GaugeAlignment.In)
									oy = isReversed ? -bounds.X : bounds.X;
								if (vAlignment == C1GaugeAlignment.Out)
									ox = isNegative ? bounds.Y : -bounds.Y;
								else if (vAlignment == C1GaugeAlignment.In)
									ox = isNegative ? -bounds.Y : bounds.Y;
								if ((angle != 90) && (angle != 270))
									rotate = true;
							}
						}
						else if ((angle == 90) || (angle == 270))
						{
							if (hAlignment == C1GaugeAlignment.Out)
								ox = isReversed ? bounds.Y : -bounds.Y;
							else if (hAlignment == C1GaugeAlignment.In)
								ox = isReversed ? -bounds.Y : bounds.Y;
							if (vAlignment == C1GaugeAlignment.Out)
								oy = isNegative ? bounds.X : -bounds.X;
							else if (vAlignment == C1GaugeAlignment.In)
								oy = isNegative ? -bounds.X : bounds.X;
						}
						else
						{
							if (hAlignment == C1GaugeAlignment.Out)
								ox = isReversed ? bounds.X : -bounds.X;
							else if (hAlignment == C1GaugeAlignment.In)
								ox = isReversed ? -bounds.X : bounds.X;
							if (vAlignment == C1GaugeAlignment.Out)
								oy = isNegative ? bounds.Y : -bounds.Y;
							else if (vAlignment == C1GaugeAlignment.In)
								oy = isNegative ? -bounds.Y : bounds.Y;
							if ((angle != 0) && (angle != 180))
								rotate = true;
						}
						// The offset vector is turned by the raw shape angle, not by the
						// orientation-adjusted angle, using the same Asin-based recovery as the
						// radial overload.
						if (rotate)
						{
							double val = Math.Sqrt(ox * ox + oy * oy);
							if (val > 0)
							{
								d = Math.Asin(oy / val);
								if (ox < 0)
									d = Math.PI - d;
								d = (d * RadiansToDegrees + GetShapeAngle()) * DegreesToRadians;
								ox = Math.Cos(d) * val;
								oy = Math.Sin(d) * val;
							}
						}
					}
				}

				if ((bounds.Width > 0) && (bounds.Height > 0))
				{
					// Unlike the radial overload, there is no polar step: the mark is placed at
					// origin plus (x, y) plus the alignment offset.
					float tx = (float)(originX + x + ox);
					float ty = (float)(originY + y + oy);
					g.TranslateTransform(tx, ty);
					g.RotateTransform((float)angle);
					if (fixsz)
					{
						if (shadowMode)
							GaugeHelper.DrawWithOpacity(g, image, bounds, GetShadow().ComputedOpacity);
						else
						{
							// Image marks add a hit region transformed like the drawing; shadow
							// passes add none.
							g.DrawImage(image.GetRenderedImage(), bounds.ToRectangleF());
							Matrix matrix = new Matrix();
							matrix.Translate(tx, ty);
							matrix.Rotate((float)angle);
							Region region = new Region(bounds.ToRectangleF());
							region.Transform(matrix);
							matrix.Dispose();
							if (hitRegion == null)
								hitRegion = new HitRegion(this);
							hitRegion.Union(region);
							region.Dispose();
						}
					}
					else if (shadowMode)
						g.FillPath(markBrush, markPath);
					else
					{
						int argb;
						if (color != null)
						{
							if ((clrIndex < colors.Count) && (curValue >= nextColor.LayoutOffset))
							{
								do
								{
									clrIndex++;
									color = nextColor;
									interpolator = nextInterpolator;
									if (clrIndex >= colors.Count)
										break;
									nextColor = colors[clrIndex];
									nextInterpolator = new ColorInterpolator(nextColor.ResolvedColor, 0f);
								} while (curValue >= nextColor.LayoutOffset);
								delta = nextColor.LayoutOffset - color.LayoutOffset;
								if (delta != 0)
									delta = 1 / delta;
							}
							if ((falloff == C1GaugeValueColorFalloff.None) || (delta == 0))
								argb = color.ResolvedColor.ToArgb();
							else
								argb = interpolator.BlendPremultiplied((float)((curValue - color.LayoutOffset) * delta), nextInterpolator, falloff);
							// Same brush reuse rule as the radial overload: rebuild only when the
							// color, the missing brush, or changing gradient bounds require it.
							if ((argb != lastArgb) || (markBrush == null) || ((brushType == C1GaugeBrushType.Gradient) && lengthChanges))
							{
								if (markBrush != null)
									markBrush.Dispose();
								markBrush = GetFilling().CreateBrushForArgb(bounds, argb);
								lastArgb = argb;
							}
						}
						else if (brushType == C1GaugeBrushType.Gradient)
						{
							if (lengthChanges || (i == 0))
							{
								if (markBrush != null)
									markBrush.Dispose();
								markBrush = GetFilling().CreateBrush(bounds);
							}
						}

						if (markBrush != null)
							g.FillPath(markBrush, markPath);
						if (markPen != null)
							g.DrawPath(markPen, markPath);

						// Hit region for path marks, under the same translate and rotate as the
						// drawing.
						Matrix matrix = new Matrix();
						matrix.Translate(tx, ty);
						matrix.Rotate((float)angle);
						Region region = new Region(markPath);
						region.Transform(matrix);
						matrix.Dispose();
						if (hitRegion == null)
							hitRegion = new HitRegion(this);
						hitRegion.Union(region);
						region.Dispose();
					}

					g.ResetTransform();
				}
			}

			// Disposes the path, pen and brush created in this call.
			if (markPath != null)
				markPath.Dispose();
			if (markPen != null)
				markPen.Dispose();
			if (markBrush != null)
				markBrush.Dispose();
		}
	}
}
