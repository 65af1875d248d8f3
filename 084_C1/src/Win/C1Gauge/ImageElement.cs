/*
 * Draws a bitmap as a gauge shape, centred on the shape's position and rotated by its own angle,
 * and reads and writes its settings as XML attributes. Width, height and rotation are stored here.
 * Flip, aspect and size handling, hue, saturation, lightness, opacity and the source image are
 * passed to a GaugeImage helper. When a common image name is set and a matching shared image is
 * found on the owning gauge or container, Render draws that shared GaugeImage instead of its own.
 * The ICustomTypeDescriptor members pass through to TypeDescriptor, except that browsable property
 * queries hide the per-image settings while a common image name is set.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Xml;

namespace C1.Win.C1Gauge
{
	#region IMPLEMENT ImageShape
	public class C1GaugeImage : GaugeShape, ICustomTypeDescriptor
	{
		/// <summary>
		/// Sign selects the unit in Render: a negative value is multiplied by the negated layout
		/// width and other values by layout thickness. The default -1 therefore spans the full
		/// layout width.
		/// </summary>
		private double width = -1;
		private double height = -1;
		private double rotateAngle;
		private GaugeImage image;

		public C1GaugeImage()
		{
			image = new GaugeImage((IGaugeElement) this);
		}

		internal override void ReleaseResources()
		{
			image.ResetRendering();
		}

		internal override string GetElementName()
		{
			return "image";
		}

		internal override void ReadAttributes(XmlNode node)
		{
			base.ReadAttributes(node);
			// The default values read here match the defaults given to WriteAttributes, so both
			// directions agree on which values count as unset.
			this.SetWidth(XmlAttributeHelper.ReadDoubleAttribute(node, "width", -1.0d));
			this.SetHeight(XmlAttributeHelper.ReadDoubleAttribute(node, "height", -1.0d));
			this.SetRotateAngle(XmlAttributeHelper.ReadDoubleAttribute(node, "rotateAngle", 0.0d));
			this.SetCommonImageName(XmlAttributeHelper.ReadStringAttribute(node, "commonImageName", string.Empty));
			string flipType = XmlAttributeHelper.ReadStringAttribute(node, "flipType", string.Empty);
			// An empty flipType means FlipNone. A non-empty value must name a C1GaugeFlipType
			// member exactly, because Enum.Parse without an ignoreCase argument is case-sensitive
			// and throws ArgumentException on no match.
			if (flipType.Length > 0)
			{
				this.SetFlipType((C1GaugeFlipType)Enum.Parse(typeof(C1GaugeFlipType), flipType));
			}
			else
			{
				this.SetFlipType(C1GaugeFlipType.FlipNone);
			}
			// SetActive stores the keepAspectRatio value on the image helper.
			this.SetActive(XmlAttributeHelper.ReadBoolAttribute(node, "keepAspectRatio", true));
			SetKeepSize(XmlAttributeHelper.ReadBoolAttribute(node, "keepSize", false));
			SetHue(XmlAttributeHelper.ReadDoubleAttribute(node, "hue", 0.0d));
			this.SetSaturation(XmlAttributeHelper.ReadDoubleAttribute(node, "saturation", 0.0d));
			this.SetLightness(XmlAttributeHelper.ReadDoubleAttribute(node, "lightness", 0.0d));
			this.SetOpacity(XmlAttributeHelper.ReadDoubleAttribute(node, "opacity", 1.0d));
			this.SetImage(XmlAttributeHelper.ReadImageAttribute(node, "image"));
		}

		internal override void WriteAttributes(XmlWriter writer)
		{
			base.WriteAttributes(writer);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "width", this.GetWidth(), -1.0d);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "height", this.GetHeight(), -1.0d);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "rotateAngle", this.GetRotateAngle(), 0.0d);
			XmlAttributeHelper.WriteStringAttribute(writer, "commonImageName", this.GetCommonImageName(), string.Empty);
			// FlipType is written only when it is not FlipNone, which matches ReadAttributes
			// turning a missing attribute into FlipNone.
			if (this.GetFlipType() != C1GaugeFlipType.FlipNone)
			{
				writer.WriteAttributeString("flipType", this.GetFlipType().ToString());
			}
			XmlAttributeHelper.WriteBoolAttribute(writer, "keepAspectRatio", this.GetKeepAspectRatio(), true);
			XmlAttributeHelper.WriteBoolAttribute(writer, "keepSize", this.GetKeepSize(), false);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "hue", this.GetHue(), 0.0d);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "saturation", this.GetSaturation(), 0.0d);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "lightness", this.GetLightness(), 0.0d);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "opacity", this.GetOpacity(), 1.0d);
			// GetBehavior returns the helper's source image.
			XmlAttributeHelper.WriteImageAttribute(writer, "image", this.GetBehavior());
		}

		internal override GaugeShape CreateInstance()
		{
			return new ImageElement();
		}

		internal override void CopyFrom(GaugeShape shape)
		{
			// The cast needs an ImageElement instance; any other shape type throws
			// InvalidCastException. Image settings are copied by the helper's own CopyFrom.
			base.CopyFrom(shape);
			ImageElement source = (ImageElement)(object)shape;
			width = source.width;
			height = source.height;
			rotateAngle = source.rotateAngle;
			image.CopyFrom(source.image);
		}

		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			return TypeDescriptor.GetAttributes((object)this, true);
		}

		string ICustomTypeDescriptor.GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}

		string ICustomTypeDescriptor.GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}

		TypeConverter ICustomTypeDescriptor.GetConverter()
		{
			return TypeDescriptor.GetConverter((object)this, true);
		}

		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}

		object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents((object)this, attributes, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			// Filtering happens only when a common image name is set and one of the attributes is
			// a BrowsableAttribute with Browsable true. In that case attributes must not be null,
			// because the loop reads its Length.
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(
				this, attributes, true);
			if (this.GetCommonImageName().Length > 0)
			{
				for (int index = 0; index < attributes.Length; index++)
				{
					BrowsableAttribute browsable = attributes[index] as BrowsableAttribute;
					if (browsable != null && browsable.Browsable)
					{
						properties = this.FilterProperties(properties);
						break;
					}
				}
			}
			return properties;
		}

		/// <summary>
		/// Builds a new collection that keeps the other descriptors in their original order and
		/// drops the eight image settings.
		/// </summary>
		private PropertyDescriptorCollection FilterProperties(PropertyDescriptorCollection properties)
		{
			ArrayList list = new ArrayList(properties.Count);
			string name;
			foreach (PropertyDescriptor descriptor in properties)
			{
				name = descriptor.Name;
				if (name != "FlipType" && name != "Image" && name != "KeepAspectRatio" &&
					name != "KeepSize" && name != "Hue" && name != "Saturation" && name !=
					"Lightness" && name != "Opacity")
				{
					list.Add(descriptor);
				}
			}
			PropertyDescriptor[] array = new PropertyDescriptor[list.Count];
			list.CopyTo(array, 0);
			return new PropertyDescriptorCollection(array);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			return TypeDescriptor.GetProperties(this, true);
		}

		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			// Every descriptor is answered with this instance as its owner.
			return this;
		}

		public double GetWidth()
		{
			return width;
		}

		public void SetWidth(double value)
		{
			// NaN and unchanged values are ignored, so Invalidate runs only on a real change. The
			// height and rotation setters follow the same rule.
			if (width != value && !double.IsNaN(value))
			{
				width = value;
				this.Invalidate();
			}
		}

		public double GetHeight()
		{
			return height;
		}

		public void SetHeight(double value)
		{
			if (height != value && !double.IsNaN(value))
			{
				height = value;
				this.Invalidate();
			}
		}

		public double GetRotateAngle()
		{
			return rotateAngle;
		}

		public void SetRotateAngle(double value)
		{
			if (rotateAngle != value && !double.IsNaN(value))
			{
				rotateAngle = value;
				this.Invalidate();
			}
		}

		public string GetCommonImageName()
		{
			return image.GetCommonImageName();
		}

		public void SetCommonImageName(string value)
		{
			image.SetCommonImageName(value);
		}

		public C1GaugeFlipType GetFlipType()
		{
			// Only the three rotate-none flips map to a flip value. Any other rotate-flip value
			// reads as FlipNone.
			switch (image.GetRotateFlipType())
			{
			case C1GaugeRotateFlipType.RotateNoneFlipX:
				return C1GaugeFlipType.FlipX;
			case C1GaugeRotateFlipType.RotateNoneFlipXY:
				return C1GaugeFlipType.FlipXY;
			case C1GaugeRotateFlipType.RotateNoneFlipY:
				return C1GaugeFlipType.FlipY;
			case C1GaugeRotateFlipType.RotateNoneFlipNone:
			default:
				return C1GaugeFlipType.FlipNone;
			}
		}

		public void SetFlipType(C1GaugeFlipType value)
		{
			C1GaugeFlipType flipType = value;
			// Reverses GetFlipType. Any value not listed, including FlipNone, stores
			// RotateNoneFlipNone.
			switch (flipType)
			{
			case C1GaugeFlipType.FlipX:
				image.SetRotateFlipType(C1GaugeRotateFlipType.RotateNoneFlipX);
				break;
			case C1GaugeFlipType.FlipXY:
				image.SetRotateFlipType(C1GaugeRotateFlipType.RotateNoneFlipXY);
				break;
			case C1GaugeFlipType.FlipY:
				image.SetRotateFlipType(C1GaugeRotateFlipType.RotateNoneFlipY);
				break;
			default:
				image.SetRotateFlipType(C1GaugeRotateFlipType.RotateNoneFlipNone);
				break;
			}
		}

		public Image GetBehavior()
		{
			return image.GetSourceImage();
		}

		public void SetImage(Image value)
		{
			image.SetSourceImage(value);
		}

		public bool GetKeepAspectRatio()
		{
			return image.GetKeepAspectRatio();
		}

		public void SetActive(bool value)
		{
			image.SetKeepAspectRatio(value);
		}

		public bool GetKeepSize()
		{
			return image.GetKeepSize();
		}

		public void SetKeepSize(bool value)
		{
			image.SetKeepSize(value);
		}

		public double GetHue()
		{
			return image.GetHue();
		}

		public void SetHue(double value)
		{
			image.SetHue(value);
		}

		public double GetSaturation()
		{
			return image.GetSaturation();
		}

		public void SetSaturation(double value)
		{
			image.SetSaturation(value);
		}

		public double GetLightness()
		{
			return image.GetLightness();
		}

		public void SetLightness(double value)
		{
			image.SetLightness(value);
		}

		public double GetOpacity()
		{
			return image.GetOpacity();
		}

		public void SetOpacity(double value)
		{
			image.SetOpacity(value);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FillCommonImageNames(IList list)
		{
			// The list is cleared first, then the names of the gauge's common images are added,
			// followed by the container's. Without an owner reference the list stays empty.
			list.Clear();
			if (this.GetOwnerRef() != null)
			{
				GaugeBase gauge = ((IGaugeElement)this.GetOwnerRef()).GetOwner();
				if (gauge != null)
				{
					((CommonItemCollection)gauge.CommonImages).CopyNamesTo(list);
				}
				GaugeContainer container = ((IGaugeElement)this.GetOwnerRef()).GetContainer();
				if (container != null)
				{
					((CommonItemCollection)container.CommonImagesValue()).CopyNamesTo(list);
				}
			}
		}

		internal override void Render(Graphics graphics, LayoutBounds layout)
		{
			DoubleRectangle bounds = new DoubleRectangle();
			bounds.Width = this.GetWidth();
			// Example: width -0.5 with a layout width of 200 gives -0.5 × -200 = 100. Width 2 with
			// a thickness of 3 gives 6.
			bounds.Width *= ((bounds.Width < 0.0d) ? -layout.Width : layout.Thickness);
			bounds.Height = this.GetHeight();
			bounds.Height *= ((bounds.Height < 0.0d) ? -layout.Height : layout.Thickness);
			GaugeImage gaugeImage;
			CommonImage2 commonImage = this.FindCommonImage();
			// A shared image that is found takes priority, and its own keep-size and aspect flags
			// govern the fit below.
			if (commonImage != null)
			{
				gaugeImage = commonImage.GetGaugeImage();
			}
			else
			{
				gaugeImage = image;
			}
			Image img = gaugeImage.GetRenderedImage();
			if (img != null && img.Width > 0 && img.Height > 0)
			{
				double imageWidth;
				double imageHeight;
				// KeepSize replaces the bounds with the bitmap's pixel size. Otherwise the image
				// is fitted inside the bounds by shrinking one side. Example: a 100×50 image has
				// ratio 0.5, which is below 80/80 = 1 for 80×80 bounds, so the height becomes
				// 50×80/100 = 40 and the bounds become 80×40. A zero width skips the fit to avoid
				// dividing by zero, and the draw check below then rejects it.
				if (gaugeImage.GetKeepSize() || gaugeImage.GetKeepAspectRatio())
				{
					imageWidth = (double)img.Width;
					imageHeight = (double)img.Height;
					if (gaugeImage.GetKeepSize())
					{
						bounds.Width = imageWidth;
						bounds.Height = imageHeight;
					}
					else if (bounds.Width != 0.0d)
					{
						if (imageHeight / imageWidth < bounds.Height / bounds.Width)
						{
							bounds.Height = imageHeight * bounds.Width / imageWidth;
						}
						else
						{
							bounds.Width = imageWidth * bounds.Height / imageHeight;
						}
					}
				}
				if (!(bounds.Width <= 0.0d || bounds.Height <= 0.0d))
				{
					base.RenderWithOwner(graphics);
					// Centring the rectangle on the origin makes the rotation below turn the image
					// about the shape's pixel position.
					bounds.X = -bounds.Width * 0.5d;
					bounds.Y = -bounds.Height * 0.5d;
					float x = this.ToPixelX(layout);
					float y = this.ToPixelY(layout);
					float angle = (float)C1.Shared.Design.C1Gauge.GaugeHelper.NormalizeAngle(this.GetRotateAngle());
					graphics.TranslateTransform(x, y);
					graphics.RotateTransform(angle);
					graphics.DrawImage(img, bounds.ToRectangleF());
					// ResetTransform clears the whole Graphics transform, not only the translate
					// and rotate applied above.
					graphics.ResetTransform();
					// The hit region repeats the drawing's translate and rotate, so it covers the
					// drawn rectangle. It is then clipped to the current Graphics clip before
					// ApplyEffects receives it.
					System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
					matrix.Translate(x, y);
					matrix.Rotate(angle);
					Region region = new Region(bounds.ToRectangleF());
					region.Transform(matrix);
					matrix.Dispose();
					HitRegion hitRegion = new HitRegion(this);
					hitRegion.Union(region);
					region.Dispose();
					hitRegion.Intersect(graphics.Clip);
					base.ApplyEffects(hitRegion);
					base.PaintOwner(graphics);
				}
			}
		}

		private CommonImage2 FindCommonImage()
		{
			// An empty name returns null, which makes Render use this shape's own image. Otherwise
			// the gauge's CommonImages are searched first and the container's only if that finds
			// nothing.
			CommonImage2 result = null;
			string name = this.GetCommonImageName();
			if (name.Length > 0)
			{
				GaugeBase gauge = ((IGaugeElement)this.GetOwnerRef()).GetOwner();
				if (gauge != null)
				{
					result = gauge.CommonImages[name];
				}
				if (result == null)
				{
					// GetContainer is not null-checked here, unlike in FillCommonImageNames.
					result = ((IGaugeElement)this.GetOwnerRef()).GetContainer().CommonImagesValue()[name];
				}
			}
			return result;
		}
	}
	#endregion
}
