/*
 * Models one gauge pointer: its raw value with a linear factor and offset, its layout (offset,
 * length, alignment, angle), its shape and the appearance subobjects it owns, plus XML reading and
 * writing of all of these. A pointer can exist without a gauge; while detached, Value only stores
 * the number and length and offset stay NaN until SetGauge, the attaching constructor or a load
 * with a gauge calls InitializeDefaults, which picks radial or linear defaults. Value changes are
 * marshalled to the owner control's thread when needed, then UpdateAnimation records a start
 * position and delta in gauge fraction units, which TryAnimate interpolates into displayedValue
 * over SweepTime seconds. Step helpers snap or increment values on a linear or logarithmic scale
 * and clamp them to the gauge range.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Xml;
using C1.Util.Localization;

namespace C1.Win.C1Gauge
{
	/// <summary>
	/// Explicit interface members mostly forward to the public accessor methods below, so the gauge
	/// and the designer reach the same state as code that calls those methods directly.
	/// </summary>
	public class C1GaugePointer : ICloneable, IDisposable, ICustomTypeDescriptor, IGaugeHost, IGaugeFlags, IGaugeItem, IGaugeDrawable
	{
		/// <summary>
		/// Owning gauge, or null while detached; most members check it before calling into the
		/// gauge, but IGaugeDrawable.Draw does not.
		/// </summary>
		private GaugeBase gauge;
		/// <summary>
		/// Taken from GaugeHelper.NextId in the constructor; XML replaces it from the view tag only
		/// when the pointer is not the gauge's main pointer.
		/// </summary>
		private long id;

		/// <summary>
		/// currentValue is the raw value; the gauge sees currentValue * valueFactor + valueOffset.
		/// sweepTime is in seconds, matching the tick-to-second conversion in UpdateAnimation.
		/// </summary>
		private double currentValue, valueFactor = 1, valueOffset = 0, sweepTime;
		/// <summary>
		/// animationStart is a timestamp in seconds; animationPosition and animationDelta are in
		/// gauge fraction units; displayedValue is what TryAnimate last produced. NaN in length or
		/// offset means "not set yet, fill in from InitializeDefaults"; for length2 and offset2,
		/// NaN is an ordinary stored value and the XML default.
		/// </summary>
		private double animationStart, displayedValue, animationDelta, animationPosition, length = double.NaN, length2 = double.NaN, offset = double.NaN, offset2 = double.NaN;
		private C1GaugeAlignment alignment = C1GaugeAlignment.Out;
		private double shapeAngle, orthogonalOffset;

		/// <summary>
		/// The constructor applies this preset to customShape, so the shape settings match the
		/// shape field from the start.
		/// </summary>
		private C1GaugePointerShape shape = C1GaugePointerShape.Thumb;
		private GaugeImage image;
		private PointerSettings customShape;
		private BorderSettings border;
		private ClippingCollection clippings;
		private string name = string.Empty;
		private GaugeBrush filling;
		private GaugeGradient gradient;
		private ShadowSettings shadow;
		/// <summary>
		/// widthSet stops InitializeDefaults from overwriting a width that was assigned or loaded;
		/// isRadial is cached by InitializeDefaults and selects the default length and offset.
		/// </summary>
		private bool widthSet, flipShape = false, visible = true, hitTestable = true, isRadial;

		#region ctors

		/// <summary>
		/// Each subobject gets this pointer as its host. ResetLayout leaves length and offset NaN
		/// because, with no gauge yet, radial and linear defaults cannot be chosen.
		/// </summary>
		public C1GaugePointer()
		{
			id = GaugeHelper.NextId();
			border = new BorderSettings(this);
			clippings = new ClippingCollection(this);
			filling = new GaugeBrush(this);
			gradient = new GaugeGradient(this);
			image = new GaugeImage(this);
			customShape = new PointerSettings(this);
			customShape.ApplyPointerShape(shape);
			shadow = new ShadowSettings(this, false);
			ResetLayout();
		}

		/// <summary>
		/// Attaches to the parent before InitializeDefaults so the radial test and the animation
		/// start see the gauge.
		/// </summary>
		internal C1GaugePointer(GaugeBase parent)
			: this()
		{
			gauge = parent;
			InitializeDefaults();
		}

		#endregion ctors

		#region serializing

		/// <summary>
		/// Also the whole of Dispose; only the image's rendering is released.
		/// </summary>
		internal void ReleaseImage()
		{
			image.ResetRendering();
		}

		/// <summary>
		/// Loads only from an element named "pointer" directly under the document; any other
		/// document leaves the pointer unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void LoadXmlDocument(XmlDocument doc)
		{
			XmlNode pointerNode = doc.SelectSingleNode("pointer");
			if (pointerNode != null) LoadFromNode(pointerNode);
		}

		/// <summary>
		/// ResetLayout runs first so offset, length and width that are missing from the node stay
		/// unset and receive the gauge-kind defaults from InitializeDefaults; on a detached pointer
		/// they stay NaN until SetGauge.
		/// </summary>
		internal void LoadFromNode(XmlNode node)
		{
			ResetLayout();
			ReadAttributes(node);
			ReadChildren(node);
			if (GetGauge() != null) InitializeDefaults();
		}

		/// <summary>
		/// Attributes absent from the node fall back to their defaults, except offset, length and
		/// width, which are only assigned when present. Enum.Parse throws on an alignment or shape
		/// name that is not a member of its enum. ValueFactor and ValueOffset ignore NaN, and
		/// SweepTime ignores negative numbers.
		/// </summary>
		private void ReadAttributes(XmlNode node)
		{
			Name(XmlAttributeHelper.ReadStringAttribute(node, "name", string.Empty));
			if (!IsAttached()) Id(XmlAttributeHelper.ReadViewTag(node));
			Visible(XmlAttributeHelper.ReadBoolAttribute(node, "visible", true));
			SetHitTestable(XmlAttributeHelper.ReadBoolAttribute(node, "hitTestable", true));
			// On an attached pointer this goes through the thread check in Value and may be posted
			// rather than applied at once.
			Value(XmlAttributeHelper.ReadDoubleAttribute(node, "value", 0.0));
			ValueFactor(XmlAttributeHelper.ReadDoubleAttribute(node, "valueFactor", 1.0));
			ValueOffset(XmlAttributeHelper.ReadDoubleAttribute(node, "valueOffset", 0.0));
			SweepTime(XmlAttributeHelper.ReadDoubleAttribute(node, "sweepTime", 0.0));

			XmlAttribute attr;
			attr = node.Attributes["offset"];
			// The attribute presence test keeps the NaN set by ResetLayout, so an omitted offset
			// or length gets the default later instead of zero.
			if (attr != null) Offset(XmlAttributeHelper.ReadDoubleAttribute(node, "offset", 0.0));
			attr = node.Attributes["length"];
			if (attr != null) Length(XmlAttributeHelper.ReadDoubleAttribute(node, "length", 0.0));

			Offset2(XmlAttributeHelper.ReadDoubleAttribute(node, "offset2", double.NaN));
			Length2(XmlAttributeHelper.ReadDoubleAttribute(node, "length2", double.NaN));

			string value = XmlAttributeHelper.ReadStringAttribute(node, "alignment", string.Empty);
			// An empty alignment restores Out, the same default the writer omits.
			if (value.Length > 0)
				Alignment((C1GaugeAlignment)Enum.Parse(typeof(C1GaugeAlignment), value));
			else Alignment(C1GaugeAlignment.Out);

			ShapeAngle(XmlAttributeHelper.ReadDoubleAttribute(node, "shapeAngle", 0.0));
			OrthogonalOffset(XmlAttributeHelper.ReadDoubleAttribute(node, "orthogonalOffset", 0.0));
			// SetEnabled here is the flipShape setter.
			SetEnabled(XmlAttributeHelper.ReadBoolAttribute(node, "flipShape", false));

			value = XmlAttributeHelper.ReadStringAttribute(node, "shape", string.Empty);
			// Shape is set before width because applying a preset or resetting the custom shape
			// rewrites customShape, which also holds the maximum width.
			if (value.Length > 0)
				Shape((C1GaugePointerShape)Enum.Parse(typeof(C1GaugePointerShape), value));
			else Shape(C1GaugePointerShape.Thumb);

			// Width also sets widthSet, so InitializeDefaults will not replace the loaded width
			// with 9.
			attr = node.Attributes["width"];
			if (attr != null) Width(XmlAttributeHelper.ReadDoubleAttribute(node, "width", 0.0));
		}

		/// <summary>
		/// The custom shape is read only for the Custom shape; every other subobject is read on
		/// each load, from SelectNodeOrDummy when its element is absent. Clippings are cleared and
		/// rebuilt in document order, each added to the collection before it loads its own node.
		/// </summary>
		private void ReadChildren(XmlNode node)
		{
			if (Shape() == C1GaugePointerShape.Custom)
				CustomShape().LoadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "customShape"));
			Border().LoadFrom(XmlAttributeHelper.SelectNodeOrDummy(node, "border"));
			Filling().ReadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "filling"));
			Gradient().ReadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "gradient"));
			GetBehavior().LoadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "customImage"));
			Shadow().ReadXml(XmlAttributeHelper.SelectNodeOrDummy(node, "shadow"));

			Clippings().Clear();
			foreach (XmlNode clippingNode in node.SelectNodes("clippings/clipping"))
			{
				Clipping clipping = new Clipping();
				Clippings().Add(clipping);
				clipping.LoadFrom(clippingNode);
			}
		}

		/// <summary>
		/// Writes a "pointer" element, the form LoadXmlDocument and LoadFromNode read back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("pointer");
			WriteAttributes(writer);
			WriteChildren(writer);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Numbers are written with the invariant culture so the text reads back the same under any
		/// locale. valueOffset is obtained through GetEnabled and length through GetVisible.
		/// Alignment and shape are written only when not Out and Thumb, which the reader restores
		/// when the attribute is absent.
		/// </summary>
		private void WriteAttributes(XmlWriter writer)
		{
			XmlAttributeHelper.WriteStringAttribute(writer, "name", Name(), string.Empty);
			if (!IsAttached()) XmlAttributeHelper.WriteViewTag(writer, Id());
			XmlAttributeHelper.WriteBoolAttribute(writer, "visible", Visible(), true);
			XmlAttributeHelper.WriteBoolAttribute(writer, "hitTestable", IsHitTestable(), true);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "value", Value(), 0.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "valueFactor", ValueFactor(), 1.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "valueOffset", GetEnabled(), 0.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "sweepTime", SweepTime(), 0.0);
			// HasOffset compares with the radial or linear default, so an offset equal to it is
			// omitted and is restored on load through InitializeDefaults.
			if (HasOffset()) writer.WriteAttributeString("offset", Offset().ToString(CultureInfo.InvariantCulture));
			XmlAttributeHelper.WriteDoubleAttribute(writer, "offset2", Offset2(), double.NaN);
			if (HasLength()) writer.WriteAttributeString("length", GetVisible().ToString(CultureInfo.InvariantCulture));
			XmlAttributeHelper.WriteDoubleAttribute(writer, "length2", Length2(), double.NaN);
			if (Alignment() != C1GaugeAlignment.Out)
				writer.WriteAttributeString("alignment", Alignment().ToString());
			XmlAttributeHelper.WriteDoubleAttribute(writer, "shapeAngle", ShapeAngle(), 0.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "orthogonalOffset", OrthogonalOffset(), 0.0);
			XmlAttributeHelper.WriteBoolAttribute(writer, "flipShape", FlipShape(), false);
			if (Shape() != C1GaugePointerShape.Thumb)
				writer.WriteAttributeString("shape", Shape().ToString());
			// HasWidth is false for Custom shapes; their width travels inside the customShape
			// element.
			if (HasWidth()) writer.WriteAttributeString("width", Width().ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Each subobject is written only when its Has method reports it should be serialized, and
		/// the clippings element only when the collection is not empty.
		/// </summary>
		private void WriteChildren(XmlWriter writer)
		{
			if (HasCustomShape()) customShape.SaveToXml(writer, "customShape");
			if (HasBorder()) Border().SaveTo(writer, "border");
			if (HasFilling()) Filling().WriteXml(writer, "filling");
			if (HasGradient()) Gradient().WriteXml(writer, "gradient");
			if (HasImage()) GetBehavior().SaveToXml(writer, "customImage");
			if (HasShadow()) Shadow().WriteXml(writer, "shadow");
			if (HasClippings())
			{
				writer.WriteStartElement("clippings");
				foreach (Clipping clipping in Clippings())
				{
					clipping.SaveTo(writer);
				}
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Same sequence as LoadFromNode, but the view form leaves name, hit-testing, value, value
		/// factor and value offset untouched.
		/// </summary>
		internal void LoadViewFromNode(XmlNode node)
		{
			ResetLayout();
			ReadViewAttributes(node);
			ReadViewChildren(node);
			if (GetGauge() != null) InitializeDefaults();
		}

		/// <summary>
		/// Reads the layout and appearance attributes under the same rules as ReadAttributes; no id
		/// is read here.
		/// </summary>
		private void ReadViewAttributes(XmlNode node)
		{
			Visible(XmlAttributeHelper.ReadBoolAttribute(node, "visible", true));
			SweepTime(XmlAttributeHelper.ReadDoubleAttribute(node, "sweepTime", 0.0));

			XmlAttribute attr;
			attr = node.Attributes["offset"];
			if (attr != null) Offset(XmlAttributeHelper.ReadDoubleAttribute(node, "offset", 0.0));
			attr = node.Attributes["length"];
			if (attr != null) Length(XmlAttributeHelper.ReadDoubleAttribute(node, "length", 0.0));

			Offset2(XmlAttributeHelper.ReadDoubleAttribute(node, "offset2", double.NaN));
			Length2(XmlAttributeHelper.ReadDoubleAttribute(node, "length2", double.NaN));

			string value = XmlAttributeHelper.ReadStringAttribute(node, "alignment", string.Empty);
			if (value.Length > 0)
				Alignment((C1GaugeAlignment)Enum.Parse(typeof(C1GaugeAlignment), value));
			else Alignment(C1GaugeAlignment.Out);

			ShapeAngle(XmlAttributeHelper.ReadDoubleAttribute(node, "shapeAngle", 0.0));
			OrthogonalOffset(XmlAttributeHelper.ReadDoubleAttribute(node, "orthogonalOffset", 0.0));
			SetEnabled(XmlAttributeHelper.ReadBoolAttribute(node, "flipShape", false));

			value = XmlAttributeHelper.ReadStringAttribute(node, "shape", string.Empty);
			if (value.Length > 0)
				Shape((C1GaugePointerShape)Enum.Parse(typeof(C1GaugePointerShape), value));
			else Shape(C1GaugePointerShape.Thumb);

			attr = node.Attributes["width"];
			if (attr != null) Width(XmlAttributeHelper.ReadDoubleAttribute(node, "width", 0.0));
		}

		/// <summary>
		/// Identical to ReadChildren: custom shape only for Custom, the other subobjects always,
		/// clippings rebuilt from scratch.
		/// </summary>
		private void ReadViewChildren(XmlNode node)
		{
			if (Shape() == C1GaugePointerShape.Custom)
				CustomShape().LoadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "customShape"));
			Border().LoadFrom(XmlAttributeHelper.SelectNodeOrDummy(node, "border"));
			Filling().ReadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "filling"));
			Gradient().ReadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "gradient"));
			GetBehavior().LoadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "customImage"));
			Shadow().ReadXml(XmlAttributeHelper.SelectNodeOrDummy(node, "shadow"));

			Clippings().Clear();
			foreach (XmlNode clippingNode in node.SelectNodes("clippings/clipping"))
			{
				Clipping clipping = new Clipping();
				Clippings().Add(clipping);
				clipping.LoadFrom(clippingNode);
			}
		}

		/// <summary>
		/// Writes a "pointerView" element, the form LoadViewFromNode reads.
		/// </summary>
		internal void WriteView(XmlWriter writer)
		{
			writer.WriteStartElement("pointerView");
			WriteViewAttributes(writer);
			WriteViewChildren(writer);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes the view tag only for a pointer that is not the gauge's main pointer, then the
		/// same layout attributes as WriteAttributes.
		/// </summary>
		private void WriteViewAttributes(XmlWriter writer)
		{
			if (!IsAttached()) XmlAttributeHelper.WriteViewTag(writer, Id());
			XmlAttributeHelper.WriteBoolAttribute(writer, "visible", Visible(), true);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "sweepTime", SweepTime(), 0.0);
			if (HasOffset()) writer.WriteAttributeString("offset", Offset().ToString(CultureInfo.InvariantCulture));
			XmlAttributeHelper.WriteDoubleAttribute(writer, "offset2", Offset2(), double.NaN);
			if (HasLength()) writer.WriteAttributeString("length", GetVisible().ToString(CultureInfo.InvariantCulture));
			XmlAttributeHelper.WriteDoubleAttribute(writer, "length2", Length2(), double.NaN);
			if (Alignment() != C1GaugeAlignment.Out)
				writer.WriteAttributeString("alignment", Alignment().ToString());
			XmlAttributeHelper.WriteDoubleAttribute(writer, "shapeAngle", ShapeAngle(), 0.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "orthogonalOffset", OrthogonalOffset(), 0.0);
			XmlAttributeHelper.WriteBoolAttribute(writer, "flipShape", FlipShape(), false);
			if (Shape() != C1GaugePointerShape.Thumb)
				writer.WriteAttributeString("shape", Shape().ToString());
			if (HasWidth()) writer.WriteAttributeString("width", Width().ToString(CultureInfo.InvariantCulture));
		}

		private void WriteViewChildren(XmlWriter writer)
		{
			if (HasCustomShape()) customShape.SaveToXml(writer, "customShape");
			if (HasBorder()) Border().SaveTo(writer, "border");
			if (HasFilling()) Filling().WriteXml(writer, "filling");
			if (HasGradient()) Gradient().WriteXml(writer, "gradient");
			if (HasImage()) GetBehavior().SaveToXml(writer, "customImage");
			if (HasShadow()) Shadow().WriteXml(writer, "shadow");
			if (HasClippings())
			{
				writer.WriteStartElement("clippings");
				foreach (Clipping clipping in Clippings())
				{
					clipping.SaveTo(writer);
				}
				writer.WriteEndElement();
			}
		}

		#endregion serializing

		#region ICloneable Members

		/// <summary>
		/// The copy gets its state through CopyFrom, which does not copy the gauge, name, id,
		/// widthSet or animation fields.
		/// </summary>
		object System.ICloneable.Clone()
		{
			GaugePointer pt = new GaugePointer();
			pt.CopyFrom(this);
			return pt;
		}

		/// <summary>
		/// Scalar fields are assigned directly, bypassing the setters, so no repaint, animation
		/// update or validation happens. Subobjects copy their content in place. Clippings are
		/// cloned one by one and appended, so clippings already in this pointer are kept and no
		/// clipping is shared with the source.
		/// </summary>
		internal void CopyFrom(GaugePointer source)
		{
			hitTestable = source.hitTestable;
			visible = source.visible;
			currentValue = source.currentValue;
			valueFactor = source.valueFactor;
			valueOffset = source.valueOffset;
			sweepTime = source.sweepTime;
			offset = source.offset;
			offset2 = source.offset2;
			length = source.length;
			length2 = source.length2;
			alignment = source.alignment;
			shapeAngle = source.shapeAngle;
			orthogonalOffset = source.orthogonalOffset;
			flipShape = source.flipShape;
			shape = source.shape;
			customShape.CopyFrom(source.customShape);
			border.CopyFrom(source.border);
			filling.CopyFrom(source.filling);
			gradient.CopyFrom(source.gradient);
			image.CopyFrom(source.image);
			shadow.CopyFrom(source.shadow);
			foreach (Clipping clipping in source.clippings)
			{
				clippings.Add((Clipping) ((System.ICloneable) clipping).Clone());
			}
		}

		#endregion ICloneable Members

		#region IDisposable Members

		void System.IDisposable.Dispose()
		{
			ReleaseImage();
		}

		#endregion IDisposable Members

		#region ICustomTypeDescriptor Members

		/// <summary>
		/// Each descriptor member passes true as noCustomTypeDesc, so TypeDescriptor uses
		/// reflection instead of calling back into this implementation.
		/// </summary>
		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			return System.ComponentModel.TypeDescriptor.GetAttributes(this, true);
		}

		string ICustomTypeDescriptor.GetClassName()
		{
			return System.ComponentModel.TypeDescriptor.GetClassName(this, true);
		}

		string ICustomTypeDescriptor.GetComponentName()
		{
			return System.ComponentModel.TypeDescriptor.GetComponentName(this, true);
		}

		TypeConverter ICustomTypeDescriptor.GetConverter()
		{
			return System.ComponentModel.TypeDescriptor.GetConverter(this, true);
		}

		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
		{
			return System.ComponentModel.TypeDescriptor.GetDefaultEvent(this, true);
		}

		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
		{
			return System.ComponentModel.TypeDescriptor.GetDefaultProperty(this, true);
		}

		object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
		{
			return System.ComponentModel.TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
		{
			return System.ComponentModel.TypeDescriptor.GetEvents(this, attributes, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			return System.ComponentModel.TypeDescriptor.GetEvents(this, true);
		}

		/// <summary>
		/// On the gauge's main pointer, a request that includes Browsable(true) gets the list
		/// without Name; other requests and detached pointers get the full reflected list.
		/// </summary>
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			PropertyDescriptorCollection collection =
				System.ComponentModel.TypeDescriptor.GetProperties(this, attributes, true);
			if (IsAttached())
			{
				// only a request for browsable members gets the reduced selection
				for (int i = 0; i < attributes.Length; ++i)
				{
					BrowsableAttribute attr
						= attributes[i] as BrowsableAttribute;
					if (attr != null && attr.Browsable)
					{
						collection = FilterProperties(collection);
						break;
					}
				}
			}
			return collection;
		}

		/// <summary>
		/// Copies every descriptor except the one named "Name", keeping the original order.
		/// </summary>
		private PropertyDescriptorCollection FilterProperties(PropertyDescriptorCollection pdc)
		{
			System.Collections.ArrayList selection
				= new System.Collections.ArrayList(pdc.Count);
			foreach (PropertyDescriptor descriptor in pdc)
			{
				if (descriptor.Name != "Name")
				{
					selection.Add(descriptor);
				}
			}
			PropertyDescriptor[] selDescriptors
				= new PropertyDescriptor[selection.Count];
			selection.CopyTo(selDescriptors, 0);
			return new PropertyDescriptorCollection(selDescriptors);
		}


		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			return System.ComponentModel.TypeDescriptor.GetProperties(this, true);
		}

		/// <summary>
		/// Tells editors that this pointer owns every property, including those of nested settings
		/// objects.
		/// </summary>
		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		#endregion ICustomTypeDescriptor Members

		/// <summary>
		/// Hit-testing needs the pointer's own flag, an owning gauge and the gauge's HitTestable at
		/// once.
		/// </summary>
		bool IGaugeHost.IsHitTestEnabled()
		{
			return hitTestable && gauge != null && gauge.HitTestable;
		}

		/// <summary>
		/// The owning gauge renders the pointer; null while detached.
		/// </summary>
		IGaugeRenderer IGaugeHost.GetRenderer()
		{
			return gauge;
		}

		#region Properties of subobjects

		/// <summary>
		/// True exactly when the shape is Custom.
		/// </summary>
		bool IGaugeFlags.GetEnabled()
		{
			return Shape() == C1GaugePointerShape.Custom;
		}

		/// <summary>
		/// Sets the shape field to Custom directly, bypassing Shape(value), so customShape keeps
		/// its current content and nothing is repainted; CustomShape(value) relies on this before
		/// copying.
		/// </summary>
		void IGaugeFlags.SetEnabled(bool value)
		{
			shape = C1GaugePointerShape.Custom;
		}

		/// <summary>
		/// Reports the flipShape flag.
		/// </summary>
		bool IGaugeFlags.GetVisible()
		{
			return FlipShape();
		}

		GaugeBrush IGaugeItem.GetFilling()
		{
			return Filling();
		}

		GaugeGradient IGaugeItem.GetGradient()
		{
			return Gradient();
		}

		#endregion Properties of subobjects

		#region IGaugeHost Members

		bool IGaugeHost.GetHitTestable()
		{
			return IsHitTestable();
		}

		void IGaugeHost.SetHitTestable(bool value)
		{
			SetHitTestable(value);
		}

		#endregion IGaugeHost Members

		#region IGaugeElement Members

		GaugeBase IGaugeElement.GetOwner()
		{
			return gauge;
		}

		/// <summary>
		/// Forwards to the gauge's container, or null when detached.
		/// </summary>
		GaugeContainer IGaugeElement.GetContainer()
		{
			if (gauge == null)
				return null;
			return ((IGaugeElement) gauge).GetContainer();
		}

		/// <summary>
		/// The argument is not used; Invalidate already does nothing for a hidden or detached
		/// pointer.
		/// </summary>
		void IGaugeElement.NotifyChanged(bool value)
		{
			Invalidate();
		}

		#endregion IGaugeElement Members

		#region IGaugeDrawable Members

		/// <summary>
		/// The shadow pass is skipped when the shadow's computed opacity is zero or below; the
		/// gauge does the actual drawing of this pointer.
		/// </summary>
		void IGaugeDrawable.Draw(Graphics graphics, bool drawShadow)
		{
			if (!drawShadow || (shadow.ComputedOpacity > 0))
				gauge.Draw(graphics, this, drawShadow);
		}

		bool IGaugeDrawable.IsShadowVisible()
		{
			return shadow.ResolveAppearance();
		}

		#endregion IGaugeDrawable Members

		#region Miscellaneous properties

		public GaugeBase GetGauge()
		{
			return gauge;
		}

		/// <summary>
		/// True only for the gauge's main Pointer; pointers the gauge owns through MorePointers
		/// report false, which ToString2 and the XML writers depend on.
		/// </summary>
		public bool IsAttached()
		{
			return gauge != null && ReferenceEquals(gauge.Pointer, this);
		}

		public bool IsHitTestable()
		{
			return hitTestable;
		}

		/// <summary>
		/// Changes are posted to the container only when the gauge itself is hit-testable and the
		/// owner control is enabled; otherwise the flag changes silently.
		/// </summary>
		public void SetHitTestable(bool value)
		{
			if (hitTestable != value)
			{
				hitTestable = value;
				if (gauge != null && gauge.HitTestable)
				{
					GaugeContainer graph = gauge.GetContainer();
					Enabler model = graph != null ? (Enabler) graph.OwnerControl() : null;
					if (model != null && model.Enabled)
					{
						graph.PostNotification(gauge, this, false);
					}
				}
			}
		}

		public string Name()
		{
			return name;
		}

		/// <summary>
		/// Null is stored as an empty string, so Name() never returns null.
		/// </summary>
		public void Name(string value)
		{
			if (value == null) value = string.Empty;
			name = value;
		}

		public long Id()
		{
			return id;
		}

		public void Id(long value)
		{
			id = value;
		}

		protected bool IsNotAttached()
		{
			return !IsAttached();
		}

		#endregion Miscellaneous properties

		#region Value, ValueFactor, ValueOffset, SweepTime

		/// <summary>
		/// Example: currentValue 5, valueFactor 2, valueOffset 10 give 5 * 2 + 10 = 20.
		/// </summary>
		public double ScaledValue()
		{
			return currentValue * valueFactor + valueOffset;
		}

		public double Value()
		{
			return currentValue;
		}

		/// <summary>
		/// A detached pointer just stores the value, with no events or animation. When the owner
		/// control needs invoking, SetValueCore is posted with BeginInvoke and this returns before
		/// the value changes. Any exception while finding the owner control is swallowed and the
		/// value is set on the calling thread.
		/// </summary>
		public void Value(double value)
		{
			GaugeBase parent = gauge;
			if (parent == null)
			{
				currentValue = value;
				return;
			}
			else
			{
				ISynchronizeInvoke host = null;
				try
				{
					if (parent.GetContainer() != null)
						host = parent.GetContainer().OwnerControl() as ISynchronizeInvoke;
				}
				catch
				{
				}
				if (host != null && host.InvokeRequired)
				{
					host.BeginInvoke(new ValueSetter(SetValueCore), new Object[] { value });
					return;
				}

				SetValueCore(value);
			}
		}

		private delegate void ValueSetter(double newValue);

		/// <summary>
		/// Does nothing if the gauge was removed or disposed meanwhile, or if the value is
		/// unchanged; Equals treats NaN as equal to NaN, unlike ==. Every change notifies
		/// OnPointerValueChanged, and only the main pointer also raises OnValueChanged.
		/// </summary>
		private void SetValueCore(double newValue)
		{
			GaugeBase parent = gauge;
			if (parent != null && !parent.IsDisposed && !currentValue.Equals(newValue))
			{
				currentValue = newValue;
				// Animation is skipped, so the pointer jumps, when there is no container or while
				// the container's painting is locked during initialization.
				UpdateAnimation(parent.GetContainer() == null || parent.GetContainer().PaintEnabledValue());
				parent.Invalidate(false);
				parent.OnPointerValueChanged(this);
				if (IsAttached())
					parent.OnValueChanged();
			}
		}

		public double ValueFactor()
		{
			return valueFactor;
		}

		/// <summary>
		/// Unchanged and NaN values are ignored. The mandatory UpdateAnimation makes the pointer
		/// jump to the rescaled position rather than sweep. Zero is accepted, but GetValueAt then
		/// returns NaN and the step methods leave the value alone.
		/// </summary>
		public void ValueFactor(double value)
		{
			if (valueFactor != value && !double.IsNaN(value))
			{
				valueFactor = value;
				if (gauge != null)
				{
					UpdateAnimation(true);
					gauge.Invalidate(false);
				}
			}
		}

		/// <summary>
		/// Returns valueOffset; WriteAttributes uses it for the "valueOffset" attribute.
		/// </summary>
		public double GetEnabled()
		{
			return valueOffset;
		}

		public void ValueOffset(double value)
		{
			if (valueOffset != value && !double.IsNaN(value))
			{
				valueOffset = value;
				if (gauge != null)
				{
					UpdateAnimation(true);
					gauge.Invalidate(false);
				}
			}
		}

		public double SweepTime()
		{
			return sweepTime;
		}

		/// <summary>
		/// Negative and NaN times are ignored. The mandatory restart ends any sweep in progress at
		/// the current target.
		/// </summary>
		public void SweepTime(double value)
		{
			if (sweepTime != value && value >= 0)
			{
				sweepTime = value;
				if (gauge != null)
				{
					UpdateAnimation(true);
				}
			}
		}

		#endregion Value, ValueFactor, ValueOffset, SweepTime

		#region Offset, Offset2 and inernal

		public double Offset()
		{
			return offset;
		}

		/// <summary>
		/// NaN is rejected, so once an offset is set only ResetLayout makes it NaN again.
		/// </summary>
		public void Offset(double value)
		{
			if (offset != value && !double.IsNaN(value))
			{
				offset = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Example on a radial gauge: an offset of -20 equals the default, so this is false. A NaN
		/// offset compares unequal to any default, so this is true.
		/// </summary>
		protected bool HasOffset()
		{
			return !(Offset() == DefaultOffset());
		}

		protected void ResetOffset()
		{
			Offset(DefaultOffset());
		}

		public double Offset2()
		{
			return offset2;
		}

		/// <summary>
		/// Accepts any value, NaN included, which is also its default.
		/// </summary>
		public void Offset2(double value)
		{
			if (offset2 != value)
			{
				offset2 = value;
				Invalidate();
			}
		}

		#endregion Offset, Offset2 and inernal

		#region Length, Length2 and internal

		/// <summary>
		/// Returns the length field.
		/// </summary>
		public double GetVisible()
		{
			return length;
		}

		/// <summary>
		/// Negative values are ignored, and so is NaN, since NaN &gt;= 0 is false.
		/// </summary>
		public void Length(double value)
		{
			if (length != value && value >= 0)
			{
				length = value;
				Invalidate();
			}
		}

		protected bool HasLength()
		{
			return !(GetVisible() == DefaultLength());
		}

		/// <summary>
		/// Restores the length default for the gauge kind recorded in isRadial.
		/// </summary>
		protected void GetOwner()
		{
			Length(DefaultLength());
		}

		public double Length2()
		{
			return length2;
		}

		/// <summary>
		/// Accepts NaN, the default, or any non-negative number.
		/// </summary>
		public void Length2(double value)
		{
			if (length2 != value)
			{
				if (double.IsNaN(value) || value >= 0)
				{
					length2 = value;
					Invalidate();
				}
			}
		}

		#endregion Length, Length2 and internal

		#region Alignment

		public C1GaugeAlignment Alignment()
		{
			return alignment;
		}

		/// <summary>
		/// Besides the repaint, the alignment decides in GetValueAt how far a radial pointer
		/// reaches inward.
		/// </summary>
		public void Alignment(C1GaugeAlignment value)
		{
			if (alignment != value)
			{
				alignment = value;
				Invalidate();
			}
		}

		#endregion Alignment

		#region ShapeAngle, OrthogonalOffset, FlipShape, Thumb/LongShapeStyle

		public double ShapeAngle()
		{
			return shapeAngle;
		}

		public void ShapeAngle(double value)
		{
			if (shapeAngle != value && !double.IsNaN(value))
			{
				shapeAngle = value;
				Invalidate();
			}
		}

		public double OrthogonalOffset()
		{
			return orthogonalOffset;
		}

		public void OrthogonalOffset(double value)
		{
			if (orthogonalOffset != value && !double.IsNaN(value))
			{
				orthogonalOffset = value;
				Invalidate();
			}
		}

		public bool FlipShape()
		{
			return flipShape;
		}

		/// <summary>
		/// Sets flipShape; the readers call it for the "flipShape" attribute.
		/// </summary>
		public void SetEnabled(bool value)
		{
			if (flipShape != value)
			{
				flipShape = value;
				Invalidate();
			}
		}

		public C1GaugePointerShape Shape()
		{
			return shape;
		}

		/// <summary>
		/// Switching to Custom resets customShape to its defaults without a repaint here; any other
		/// shape loads its preset into customShape and repaints.
		/// </summary>
		public void Shape(C1GaugePointerShape value)
		{
			if (shape != value)
			{
				shape = value;
				if (value == C1GaugePointerShape.Custom)
				{
					CustomShape().ResetToDefaults();
				}
				else
				{
					CustomShape().ApplyPointerShape(value);
					Invalidate();
				}
			}
		}

		/// <summary>
		/// The width lives in customShape as its maximum width, whatever the shape.
		/// </summary>
		public double Width()
		{
			return CustomShape().MaxWidth();
		}

		/// <summary>
		/// Negative and NaN values are ignored. widthSet is raised so InitializeDefaults keeps this
		/// width; no repaint is requested here.
		/// </summary>
		public void Width(double value)
		{
			if (value >= 0)
			{
				widthSet = true;
				CustomShape().SetMaxWidth(value);
			}
		}

		/// <summary>
		/// 9 is the width InitializeDefaults gives non-Custom shapes, so only other widths are
		/// written.
		/// </summary>
		protected bool HasWidth()
		{
			return (Shape() != C1GaugePointerShape.Custom) &&
				(Width() != 9);
		}

		protected void ResetWidth()
		{
			Width(9);
		}

		#endregion ShapeAngle, OrthogonalOffset, FlipShape, Thumb/LongShapeStyle

		#region CustomShape, Border, Filling, Gradient, Image and Clippings

		public PointerSettings CustomShape()
		{
			return customShape;
		}

		/// <summary>
		/// Null is ignored. The shape is switched to Custom first, so the copied settings are used
		/// as a custom shape.
		/// </summary>
		public void CustomShape(PointerSettings value)
		{
			if (value != null)
			{
				((IGaugeFlags)this).SetEnabled(true);
				customShape.CopyFrom(value);
				Invalidate();
			}
		}

		/// <summary>
		/// Custom shape settings are written only while the shape is Custom.
		/// </summary>
		protected bool HasCustomShape()
		{
			return Shape() == C1GaugePointerShape.Custom &&
				GaugeHelper.ShouldSerializeProperties(customShape);
		}

		/// <summary>
		/// Clears the common shape name on customShape.
		/// </summary>
		protected void ResetCustomShape()
		{
			customShape.SetCommonShapeName(string.Empty);
		}

		public BorderSettings Border()
		{
			return border;
		}

		/// <summary>
		/// Null is ignored; otherwise the settings are copied into the existing border object.
		/// </summary>
		public void Border(BorderSettings value)
		{
			if (value != null)
			{
				border.CopyFrom(value);
				Invalidate();
			}
		}

		protected bool HasBorder()
		{
			return GaugeHelper.ShouldSerializeProperties(border);
		}

		protected void ResetBorder()
		{
			border.CommonBorderName(string.Empty);
		}

		/// <summary>
		/// The returned collection is the live one; changes to it act on this pointer directly.
		/// </summary>
		public ClippingCollection Clippings()
		{
			return clippings;
		}

		protected bool HasClippings()
		{
			return clippings.Count > 0;
		}

		public GaugeBrush Filling()
		{
			return filling;
		}

		/// <summary>
		/// Copies into the existing brush; null is ignored.
		/// </summary>
		public void Filling(GaugeBrush value)
		{
			if (value != null)
			{
				filling.CopyFrom(value);
				Invalidate();
			}
		}

		protected bool HasFilling()
		{
			return GaugeHelper.ShouldSerializeProperties(filling);
		}

		protected void ResetFilling()
		{
			filling.SetCommonFillingName(string.Empty);
		}

		public GaugeGradient Gradient()
		{
			return gradient;
		}

		/// <summary>
		/// Copies into the existing gradient; null is ignored.
		/// </summary>
		public void Gradient(GaugeGradient value)
		{
			if (value != null)
			{
				gradient.CopyFrom(value);
				Invalidate();
			}
		}

		protected bool HasGradient()
		{
			return GaugeHelper.ShouldSerializeProperties(gradient);
		}

		/// <summary>
		/// Clears the common gradient name on the gradient.
		/// </summary>
		protected void GaugeUtils()
		{
			gradient.SetCommonGradientName(string.Empty);
		}

		/// <summary>
		/// Returns the pointer's image settings.
		/// </summary>
		public GaugeImage GetBehavior()
		{
			return image;
		}

		/// <summary>
		/// Copies into the existing image settings; null is ignored.
		/// </summary>
		public void Image(GaugeImage value)
		{
			if (value != null)
			{
				image.CopyFrom(value);
				Invalidate();
			}
		}

		protected bool HasImage()
		{
			return GaugeHelper.ShouldSerializeProperties(image);
		}

		protected void ResetImage()
		{
			image.SetCommonImageName(string.Empty);
		}

		public ShadowSettings Shadow()
		{
			return shadow;
		}

		/// <summary>
		/// Copies into the existing shadow settings; null is ignored.
		/// </summary>
		public void Shadow(ShadowSettings value)
		{
			if (value != null)
			{
				shadow.CopyFrom(value);
				Invalidate();
			}
		}

		protected bool HasShadow()
		{
			return GaugeHelper.ShouldSerializeProperties(shadow);
		}

		protected void ResetShadow()
		{
			shadow.ShadowName = string.Empty;
		}

		public bool Visible()
		{
			return visible;
		}

		/// <summary>
		/// Calls the gauge directly instead of Invalidate, because Invalidate skips hidden pointers
		/// and hiding one still needs a repaint.
		/// </summary>
		public void Visible(bool value)
		{
			if (visible != value)
			{
				visible = value;
				if (gauge != null)
				{
					gauge.Invalidate(false);
				}
			}
		}
		#endregion CustomShape, Border, Filling, Gradient, Image and Clippings

		#region Calculate, SnapToValue

		/// <summary>
		/// Calculates value for XYMode.
		/// </summary>
		/// <param name="pixelX">The x coordinate (usually of mouse event).</param>
		/// <param name="pixelY">The y coordinate (usually of mouse event).</param>
		public double GetValueAt(int pixelX, int pixelY)
		{
			return GetValueAt(pixelX, pixelY, false);
		}

		/// <summary>
		/// NaN when detached or when valueFactor is zero. With adjust, the gauge clamps relative to
		/// the current position; on a radial gauge clipPositive is set when the pointer's inner end
		/// lies more than a tenth of its length inside the centre. Example: offset -20, length 90,
		/// Out gives -20 / 90 = -0.22, so true; offset -5 gives -0.06, so false. The fraction is
		/// then turned back into a raw value: a gauge value of 30 with offset 10 and factor 2 gives
		/// 10.
		/// </summary>
		public double GetValueAt(int pixelX, int pixelY, bool adjust)
		{
			double val = double.NaN;
			GaugeBase parent = gauge;
			if (parent != null && valueFactor != 0)
			{
				if (!adjust)
					val = parent.PointToValue(pixelX, pixelY);
				else
				{
					double vFrom = currentValue;
					if (!double.IsNaN(vFrom))
						vFrom = parent.ValueToFraction(valueFactor * vFrom + valueOffset);
					bool clipPositive = false;
					if (parent is RadialGauge)
					{
						double finOffset = offset;
						switch (alignment)
						{
							case C1GaugeAlignment.Center:
								finOffset -= length * 0.5;
								break;
							case C1GaugeAlignment.In:
								finOffset -= length;
								break;
						}
						if (finOffset < 0)
						{
							clipPositive = true;
							if (length > 0 && finOffset / length > -0.1)
								clipPositive = false;
						}
					}
					val = parent.PointToValueClamped(pixelX, pixelY, vFrom, clipPositive);
				}
			}
			if (!double.IsNaN(val))
				val = (parent.FractionToValue(val) - valueOffset) / valueFactor;
			return val;
		}

		/// <summary>
		/// Snaps the value to the step grid, clamps it to the gauge range and sets it as the Value of the pointer.
		/// </summary>
		/// <param name="val">The new value.</param>
		/// <param name="stepDivisor">Non-zero align increment.</param>
		public void UpdateValue(double val, double stepDivisor)
		{
			UpdateValueWithin(val, stepDivisor, 0);
		}

		/// <summary>
		/// A NaN value is passed straight to Value; a detached pointer throws. A non-positive step,
		/// a NaN base or a zero factor leaves the value untouched. On a linear gauge the value is
		/// rounded in raw units and the gauge range is converted to raw units, swapped when the
		/// factor is negative: range 0 to 100 with factor 2 and offset 10 becomes -5 to 45. On a
		/// logarithmic gauge the exponent of the scaled value is rounded, so with base 10 and step
		/// 1 a value of 250 becomes 100.
		/// </summary>
		public void UpdateValueWithin(double val, double stepDivisor, double stepBase)
		{
			if (double.IsNaN(val))
			{
				Value(val);
				return;
			}

			GaugeBase parent = gauge;
			if (parent == null)
				throw new ArgumentException(ControlLocalizer.GetText("Can't update Value of an orphan C1GaugePointer."));

			if (stepDivisor > 0 && !double.IsNaN(stepBase) && valueFactor != 0)
			{
				double minValue = parent.Minimum, maxValue = parent.Maximum;
				if (!parent.IsLogarithmic)
				{
					val = RoundToStep(val, stepDivisor, stepBase);

					minValue = (minValue - valueOffset) / valueFactor;
					maxValue = (maxValue - valueOffset) / valueFactor;
					if (minValue > maxValue)
					{
						double tmp = minValue; minValue = maxValue; maxValue = tmp;
					}
					if (val < minValue)
						val = minValue;
					else if (val > maxValue)
						val = maxValue;
				}
				else
				{
					val = val * valueFactor + valueOffset;
					if (val <= 0) val = -1e33;

					double logBase = Math.Log(parent.LogarithmicBase);
					val = Math.Log(val) / logBase;
					val = RoundToStep(val, stepDivisor, stepBase);
					val = Math.Exp(val * logBase);

					if (minValue > maxValue)
					{
						double tmp = minValue; minValue = maxValue; maxValue = tmp;
					}
					if (val < minValue)
						val = minValue;
					else if (val > maxValue)
						val = maxValue;
					val = (val - valueOffset) / valueFactor;
				}

				Value(val);
			}
		}

		/// <summary>
		/// Increments value of the pointer.
		/// </summary>
		/// <param name="stepCount">Increment/decrement count.</param>
		/// <param name="stepDivisor">Non-zero align increment.</param>
		public void IncrementValue(int stepCount, double stepDivisor)
		{
			this.IncrementValueWithin(stepCount, stepDivisor, 0);
		}

		/// <summary>
		/// Increments value of the pointer.
		/// </summary>
		/// <param name="stepCount">Increment/decrement count.</param>
		/// <param name="stepDivisor">Non-zero align increment.</param>
		public void IncrementValueWithin(int stepCount, double stepDivisor, double stepBase)
		{
			double val = currentValue;
			if (double.IsNaN(val))
				return;

			GaugeBase parent = gauge;
			if (parent == null)
				throw new ArgumentException(ControlLocalizer.GetText("Can't increment Value of an orphan C1GaugePointer."));
			if (stepCount != 0 &&
				stepDivisor > 0 && !double.IsNaN(stepBase) && valueFactor != 0)
			{
				double minValue = parent.Minimum, maxValue = parent.Maximum;
				if (!parent.IsLogarithmic)
				{
					val = AdjustStep(val, stepCount, stepDivisor, stepBase);

					minValue = (minValue - valueOffset) / valueFactor;
					maxValue = (maxValue - valueOffset) / valueFactor;
					if (minValue > maxValue)
					{
						double aux = minValue; minValue = maxValue; maxValue = aux;
					}
					if (val < minValue)
						val = minValue;
					else if (val > maxValue)
						val = maxValue;
				}
				else
				{
					val = val * valueFactor + valueOffset;
					if (val <= 0)
						val = -1e33;

					double logBase = Math.Log(parent.LogarithmicBase);
					val = Math.Log(val) / logBase;
					val = AdjustStep(val, stepCount, stepDivisor, stepBase);
					val = Math.Exp(val * logBase);

					if (minValue > maxValue)
					{
						double aux = minValue; minValue = maxValue; maxValue = aux;
					}
					if (val < minValue)
						val = minValue;
					else if (val > maxValue)
						val = maxValue;
					val = (val - valueOffset) / valueFactor;
				}

				Value(val);
			}
		}

		#endregion Calculate, SnapToValue

		/// <summary>
		/// Examples: "C1GaugePointer [gauge1.Pointer]" for the main pointer, "C1GaugePointer [p,
		/// gauge1.MorePointers(2)]" for a named extra pointer, "C1GaugePointer [p]" when there is
		/// no gauge name.
		/// </summary>
		public string ToString2()
		{
			string tn = GetType().ToString();
			tn = tn.Substring(tn.LastIndexOf('.') + 1);
			string pointerName = Name();
			string gaugeName = gauge != null ? gauge.Name : string.Empty;
			if (gaugeName.Length > 0)
			{
				if (IsAttached())
					tn = string.Format("{0} [{1}.Pointer]", tn, gaugeName);
				else
				{
					// This branch runs only when the gauge has a name, which implies the pointer
					// has a gauge.
					int pIndex = gauge.MorePointers.IndexOfPointer(this);
					if (pointerName.Length > 0)
						tn = string.Format("{0} [{1}, {2}.MorePointers({3})]", tn, pointerName, gaugeName, pIndex);
					else tn = string.Format("{0} [{1}.MorePointers({2})]", tn, gaugeName, pIndex);
				}
			}
			else if (pointerName.Length > 0)
				tn = string.Format("{0} [{1}]", tn, pointerName);
			return tn;
		}

		#region util

		/// <summary>
		/// Radial gauges default to length 90 and offset -20; other gauges to length 20 and offset
		/// 10.
		/// </summary>
		private double DefaultLength()
		{
			return isRadial ? 90 : 20;
		}

		private double DefaultOffset()
		{
			return isRadial ? -20 : 10;
		}

		/// <summary>
		/// Leaves length2, offset2 and isRadial untouched.
		/// </summary>
		internal void ResetLayout()
		{
			length = double.NaN; // length (to be fixed in InitializeDefaults())
			offset = double.NaN; // offset (to be fixed in InitializeDefaults())
			widthSet = false; // shape size (to be fixed in InitializeDefaults())
		}

		/// <summary>
		/// isRadial is recomputed on each call, but only fields still unset receive defaults, so
		/// values that were already set survive a change of gauge kind.
		/// </summary>
		internal void InitializeDefaults()
		{
			isRadial = gauge is RadialGauge; // radial or not
			if (double.IsNaN(length))
				length = DefaultLength(); // default length when not loaded
			if (double.IsNaN(offset))
				offset = DefaultOffset(); // default offset when not loaded
			if (!widthSet && Shape() != C1GaugePointerShape.Custom)
				Width(9); // default shape size when not loaded
			UpdateAnimation(true); // restart the animation calculation
		}

		/// <summary>
		/// Null detaches the pointer without resetting its layout.
		/// </summary>
		internal void SetGauge(GaugeBase value)
		{
			gauge = value;
			if (value != null) InitializeDefaults();
		}

		/// <summary>
		/// Detached and hidden pointers request no repaint.
		/// </summary>
		internal void Invalidate()
		{
			if (gauge != null && this.Visible())
				gauge.Invalidate(false);
		}

		internal double GetDisplayedValue()
		{
			return displayedValue;
		}

		/// <summary>
		/// A mandatory call, a sweep time under 1e-11 seconds or a missing gauge makes the pointer
		/// jump: delta 0, position at the target fraction, or at 1 or 0 for a NaN value depending
		/// on IsOffScale. Otherwise the position moves along the old delta by the fraction of a
		/// sweep already elapsed, and a new delta toward the new target starts now. Example: sweep
		/// 2 s, delta 0.5, 0.4 s elapsed gives progress 0.2, so the position advances 0.2 before
		/// the new delta is taken.
		/// </summary>
		internal void UpdateAnimation(bool mandatory)
		{
			if (mandatory || SweepTime() < 1e-011 || gauge == null)
			{
				animationStart = 0;
				animationDelta = 0;
				if (gauge == null)
					animationPosition = 0;
				else if (!double.IsNaN(Value()))
					animationPosition = gauge.ValueToFraction(ScaledValue());
				else
					animationPosition = gauge.IsOffScale() ? 1 : 0;
			}
			else
			{
				// Ticks are 100-nanosecond units, so dividing by 1e7 gives seconds.
				double now = Convert.ToDouble(DateTime.UtcNow.Ticks) / 1e7; // in seconds
				double span = now;
				now = (now - animationStart) / SweepTime();
				if (Math.Abs(animationDelta) > now)
					animationPosition += Math.Sign(animationDelta) * now;
				else animationPosition += animationDelta;

				if (!double.IsNaN(Value()))
					animationDelta = gauge.ValueToFraction(ScaledValue()) - animationPosition;
				else
					animationDelta = (gauge.IsOffScale() ? 1 : 0) - animationPosition;

				animationStart = span; // taken in the beginning!
			}
		}

		/// <summary>
		/// span must be a time in the same seconds as animationStart. Example: start 100, span
		/// 100.5, sweep 2 give progress 0.25; with delta 0.6 the displayed value is at position +
		/// 0.25. When the sweep time has passed, the delta is covered or span is NaN, this returns
		/// false and displays ScaledValue.
		/// </summary>
		internal bool TryAnimate(double span)
		{
			bool ok = false;

			if (!double.IsNaN(span))
			{
				span -= animationStart;
				if (SweepTime() > span)
				{
					span /= SweepTime();
					if (Math.Abs(animationDelta) > span)
					{
						displayedValue = gauge.FractionToValue(Math.Sign(animationDelta) * span + animationPosition);
						ok = true;
					}
				}
			}

			if (!ok)
				displayedValue = ScaledValue();

			return ok;
		}

		/// <summary>
		/// Rounds half away from zero on the grid origin + k * step: value 7, step 5 gives 1.4, so
		/// 5; 7.5 gives 10; -7.5 gives -10.
		/// </summary>
		internal static double RoundToStep(double value, double step, double origin)
		{
			value = (value - origin) / step;
			value = Math.Truncate(value >= 0 ? value + 0.5 : value - 0.5);
			return value * step + origin;
		}

		/// <summary>
		/// A value within step/10000 of a grid point counts as on it. Otherwise the first step
		/// toward the rounding direction only reaches the nearest grid point: value 8, step 5, +1
		/// rounds to 10, which lies above, so the result is 10, not 15; value 7, +1 rounds to 5, so
		/// the result is 10.
		/// </summary>
		internal static double AdjustStep(double value, int stepIndex, double step, double origin)
		{
			double delta = step / 10000;
			double aligned = RoundToStep(value, step, origin);

			if (stepIndex > 0)
			{
				if (aligned > value + delta)
					--stepIndex;
			}
			else
			{
				if (aligned < value - delta)
					++stepIndex;
			}

			return step * stepIndex + aligned;
		}

		#endregion
	}
}
