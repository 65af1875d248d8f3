/*
 * Draws a text caption at a pixel position in the gauge layout, optionally rotated, and stores its
 * text, font, color, string-format and box settings as XML attributes. The appearance of the text
 * comes from a named common font when one is found, looked up first in the owning gauge and then
 * in the container. Otherwise it comes from the caption's own Color, Font and FontSize, and any
 * that are unset come from the container's font and foreground color. Four of the boolean options
 * are bits in a single formatFlags field. While a common font name is set, the
 * ICustomTypeDescriptor implementation hides Color, Font and FontSize from browsable property
 * lists. Render measures the text when the box size is unset, draws it, and records the rotated
 * box as the hit region.
 */
namespace C1.Win.C1Gauge
{
	#region using

	using System;
	using System.Xml;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing.Drawing2D;

	#endregion

	/// <summary>
	/// Caption element whose box and font size default to NaN, meaning the box is sized from the
	/// measured text and the chosen font keeps its own size.
	/// </summary>
	public class C1GaugeCaption : GaugeShape, ICustomTypeDescriptor
	{
		#region Fields (12)

		/// <summary>
		/// Never null: the Text setter stores null as an empty string, and an empty text makes
		/// Render draw nothing.
		/// </summary>
		private string text = string.Empty;
		private string commonFontName = string.Empty;
		/// <summary>
		/// NaN means the box is sized from the measured text; a negative value is a fraction of the
		/// layout bounds and a non-negative one a multiple of the layout thickness, as converted in
		/// Render.
		/// </summary>
		private double width = double.NaN;
		private double height = double.NaN;
		/// <summary>
		/// NaN keeps the size of the chosen font; a number is multiplied by the layout thickness to
		/// give a pixel size.
		/// </summary>
		private double fontSize = double.NaN;
		private double rotateAngle;
		private Font font;
		/// <summary>
		/// Holds the NoClip, NoWrap, DirectionRightToLeft and DirectionVertical bits, along with
		/// FitBlackBox and LineLimit, which the constructor sets and no property exposes.
		/// </summary>
		private StringFormatFlags formatFlags;
		private Color color = Color.Empty;
		private StringTrimming trimming = StringTrimming.EllipsisCharacter;
		private StringAlignment alignment = StringAlignment.Center;
		private StringAlignment lineAlignment = StringAlignment.Center;

		#endregion

		#region Constructors (1)

		// 构造函数
		public C1GaugeCaption()
		{
			// NoClip starts on, which is why ReadAttributes and WriteAttributes treat true as the
			// default for noClip.
			this.formatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.LineLimit | StringFormatFlags.NoClip;
		}

		#endregion

		#region Element name

		// 返回元素的类名
		internal override string GetElementName()
		{
			return "caption";
		}

		#endregion

		#region Load/Save (2)

		// 从 XML 文档中加载对象数据。
		internal override void ReadAttributes(XmlNode node)
		{
			base.ReadAttributes(node);
			this.Text = XmlAttributeHelper.ReadStringAttribute(node, "text", string.Empty);
			this.CommonFontName = XmlAttributeHelper.ReadStringAttribute(node, "commonFontName", string.Empty);
            // An empty or missing color resets to Color.Empty, which Render replaces with the
            // container's foreground color.
            string attribute = XmlAttributeHelper.ReadStringAttribute(node, "color", string.Empty);
            if (attribute.Length > 0)
			{
                this.Color = GaugeHelper.ParseColor(attribute);
			}
			else
			{
				this.ResetColor();
			}
            attribute = XmlAttributeHelper.ReadStringAttribute(node, "font", string.Empty);
            if (attribute.Length > 0)
			{
				// The font string is converted with the invariant culture, as in WriteAttributes,
				// so it reads back the same way regardless of the machine's locale.
				TypeConverter converter = TypeDescriptor.GetConverter(typeof(Font));
                this.Font = (Font)converter.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, attribute);
			}
			else
			{
				this.Font = null;
			}
			this.FontSize = XmlAttributeHelper.ReadDoubleAttribute(node, "fontSize", double.NaN);
			this.DirectionRightToLeft = XmlAttributeHelper.ReadBoolAttribute(node, "directionRightToLeft", false);
			this.DirectionVertical = XmlAttributeHelper.ReadBoolAttribute(node, "directionVertical", false);
			this.NoClip = XmlAttributeHelper.ReadBoolAttribute(node, "noClip", true);
			this.NoWrap = XmlAttributeHelper.ReadBoolAttribute(node, "noWrap", false);
			// Enum.Parse throws on a name that is not a member of the enum, and a missing
			// attribute restores the EllipsisCharacter default; alignment and lineAlignment below
			// follow the same pattern with Center.
			string enumText = XmlAttributeHelper.ReadStringAttribute(node, "trimming", string.Empty);
			if (enumText.Length > 0)
			{
				this.Trimming = (StringTrimming)Enum.Parse(typeof(StringTrimming), enumText);
			}
			else
			{
				this.Trimming = StringTrimming.EllipsisCharacter;
			}
			enumText = XmlAttributeHelper.ReadStringAttribute(node, "alignment", string.Empty);
			if (enumText.Length > 0)
			{
				this.Alignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), enumText);
			}
			else
			{
				this.Alignment = StringAlignment.Center;
			}
			enumText = XmlAttributeHelper.ReadStringAttribute(node, "lineAlignment", string.Empty);
			if (enumText.Length > 0)
			{
				this.LineAlignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), enumText);
			}
			else
			{
				this.LineAlignment = StringAlignment.Center;
			}
			// Values go through the setters, so each value that changes raises Invalidate; Width
			// and Height accept NaN here because NaN means auto-size.
			this.RotateAngle = XmlAttributeHelper.ReadDoubleAttribute(node, "rotateAngle", 0d);
			this.Width = XmlAttributeHelper.ReadDoubleAttribute(node, "width", double.NaN);
			this.Height = XmlAttributeHelper.ReadDoubleAttribute(node, "height", double.NaN);
		}

		// 将对象的数据保存到 XML 文档。
		internal override void WriteAttributes(XmlWriter writer)
		{
			base.WriteAttributes(writer);
			// Each attribute is skipped when it equals the default that ReadAttributes falls back
			// to, so the saved XML stays minimal and still loads back to the same state.
			XmlAttributeHelper.WriteStringAttribute(writer, "text", this.text, string.Empty);
			XmlAttributeHelper.WriteStringAttribute(writer, "commonFontName", this.commonFontName, string.Empty);
			if (this.HasColor())
			{
				writer.WriteAttributeString("color", GaugeHelper.ColorToString(this.color));
			}
			// The font is written only when the caption has its own Font; without one, Render uses
			// the container's font.
			if (this.font != null)
			{
				TypeConverter converter = TypeDescriptor.GetConverter(typeof(Font));
				string attribute = converter.ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, this.font);
				writer.WriteAttributeString("font", attribute);
			}
			XmlAttributeHelper.WriteDoubleAttribute(writer, "fontSize", this.fontSize, double.NaN);
			XmlAttributeHelper.WriteBoolAttribute(writer, "directionRightToLeft", this.DirectionRightToLeft, false);
			XmlAttributeHelper.WriteBoolAttribute(writer, "directionVertical", this.DirectionVertical, false);
			XmlAttributeHelper.WriteBoolAttribute(writer, "noClip", this.NoClip, true);
			XmlAttributeHelper.WriteBoolAttribute(writer, "noWrap", this.NoWrap, false);
			if (this.trimming != StringTrimming.EllipsisCharacter)
			{
				writer.WriteAttributeString("trimming", this.trimming.ToString());
			}
			if (this.alignment != StringAlignment.Center)
			{
				writer.WriteAttributeString("alignment", this.alignment.ToString());
			}
			if (this.lineAlignment != StringAlignment.Center)
			{
				writer.WriteAttributeString("lineAlignment", this.lineAlignment.ToString());
			}
			XmlAttributeHelper.WriteDoubleAttribute(writer, "rotateAngle", this.rotateAngle, 0d);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "width", this.width, double.NaN);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "height", this.height, double.NaN);
		}

		#endregion

		#region Clone (2)

		// 创建此类型的新实例。
		internal override GaugeShape CreateInstance()
		{
			return new CaptionShape();
		}

		// 将自身的设置转换到目标对象中。
		internal override void CopyFrom(GaugeShape shape)
		{
			base.CopyFrom(shape);
			// The cast expects a shape of the caption's own kind. Most fields are assigned
			// directly without raising Invalidate, while the four flags go through their
			// properties, which invalidate only when a bit changes. The Font reference is shared
			// with the source.
			CaptionShape source = shape as CaptionShape;
			this.text = source.text;
			this.commonFontName = source.commonFontName;
			this.color = source.color;
			this.font = source.font;
			this.fontSize = source.fontSize;
			this.DirectionRightToLeft = source.DirectionRightToLeft;
			this.DirectionVertical = source.DirectionVertical;
			this.NoClip = source.NoClip;
			this.NoWrap = source.NoWrap;
			this.trimming = source.trimming;
			this.alignment = source.alignment;
			this.lineAlignment = source.lineAlignment;
			this.rotateAngle = source.rotateAngle;
			this.height = source.height;
			this.width = source.width;
		}

		#endregion

		#region ICustomTypeDescriptor

		// 返回组件的属性和特性。
		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			// Every member passes true, so TypeDescriptor ignores this custom descriptor and uses
			// the default reflection-based description; this keeps these methods from calling back
			// into themselves.
			return TypeDescriptor.GetAttributes(this, true);
		}

		// 返回组件的类名。
		string ICustomTypeDescriptor.GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}

		// 返回组件的名称。
		string ICustomTypeDescriptor.GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}

		// 返回类型转换器。
		TypeConverter ICustomTypeDescriptor.GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}

		// 返回组件的默认事件。
		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		// 返回组件的默认属性。
		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}

		// 返回指定类型的编辑器作为对象。
		object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			// Filtering happens only when a common font name is set and the request includes a
			// Browsable(true) attribute, as a property grid passes. In that case the list hides
			// the Color, Font and FontSize that the common font overrides, while callers that pass
			// no such attribute still see them.
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this, attributes, true);
			if (this.CommonFontName.Length > 0)
			{
				for (int index = 0; index < attributes.Length; index++)
				{
					BrowsableAttribute browsableAttibute = attributes[index] as BrowsableAttribute;
					if ((browsableAttibute != null) && browsableAttibute.Browsable)
					{
						properties = this.FilterFontProperties(properties);
						break;
					}
				}
			}
			return properties;
		}

		// private
		private PropertyDescriptorCollection FilterFontProperties(PropertyDescriptorCollection properties)
		{
			// Builds a new collection from every descriptor except Color, Font and FontSize,
			// keeping their original order.
			ArrayList list = new ArrayList(properties.Count);
			foreach (PropertyDescriptor descriptor in properties)
			{
				string name = descriptor.Name;
				if ((name != "Color") && (name != "Font") && (name != "FontSize"))
				{
					list.Add(descriptor);
				}
			}
			PropertyDescriptor[] descriptors = new PropertyDescriptor[list.Count];
			list.CopyTo(descriptors, 0);
			return new PropertyDescriptorCollection(descriptors);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			return TypeDescriptor.GetProperties(this, true);
		}

		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			// Property values are read from and written to this caption itself.
			return this;
		}

		#endregion

		#region Public properties (15)

		// 获取和设置文本。
		public string Text
		{
			get
			{
				return this.text;
			}
			set
			{
				if (value == null)
				{
					value = string.Empty;
				}
				if (this.text != value)
				{
					this.text = value;
					this.Invalidate();
				}
			}
		}

		// 获取和设置文本的公共字体的名称。
		public string CommonFontName
		{
			get
			{
				return this.commonFontName;
			}
			set
			{
				if (value == null)
				{
					value = string.Empty;
				}
				if (this.commonFontName != value)
				{
					this.commonFontName = value;
					this.Invalidate();
				}
			}
		}

		// 获取和设置文本的颜色。
		public Color Color
		{
			get
			{
				return this.color;
			}
			set
			{
				if (this.color != value)
				{
					this.color = value;
					this.Invalidate();
				}
			}
		}

		protected bool HasColor()
		{
			return this.Color != Color.Empty;
		}

		protected void ResetColor()
		{
			this.Color = Color.Empty;
		}

		// 获取和设置文本的字体。
		public Font Font
		{
			get
			{
				return this.font;
			}
			set
			{
				if (this.font != value)
				{
					this.font = value;
					this.Invalidate();
				}
			}
		}

		// 获取或设置文本字体的大小。
		public double FontSize
		{
			get
			{
				return this.fontSize;
			}
			set
			{
				if (this.fontSize != value)
				{
					// Only NaN, which means "use the font's own size", or a positive size is
					// stored; zero and negative values are ignored without error.
					if (double.IsNaN(value) || (value > 0.0))
					{
						this.fontSize = value;
						this.Invalidate();
					}
				}
			}
		}

		// 获取或设置一个值，该值指示文本能够显示在该文本所在的区域之外。
		public bool NoClip
		{
			get
			{
				// Each flag property tests and toggles only its own bit in formatFlags, leaving
				// the other bits untouched.
				return (this.formatFlags & StringFormatFlags.NoClip) == StringFormatFlags.NoClip;
			}
			set
			{
				if (this.NoClip != value)
				{
					if (value)
					{
						this.formatFlags |= StringFormatFlags.NoClip;
					}
					else
					{
						this.formatFlags &= ~StringFormatFlags.NoClip;
					}
					this.Invalidate();
				}
			}
		}

		// 获取或设置一个值，该值指示是否禁用自动换行。
		public bool NoWrap
		{
			get
			{
				return (this.formatFlags & StringFormatFlags.NoWrap) == StringFormatFlags.NoWrap;
			}
			set
			{
				if (this.NoWrap != value)
				{
					if (value)
					{
						this.formatFlags |= StringFormatFlags.NoWrap;
					}
					else
					{
						this.formatFlags &= ~StringFormatFlags.NoWrap;
					}
					this.Invalidate();
				}
			}
		}

		// 获取或设置一行文本的剪切行为。
		public StringTrimming Trimming
		{
			get
			{
				return this.trimming;
			}
			set
			{
				if (this.trimming != value)
				{
					this.trimming = value;
					this.Invalidate();
				}
			}
		}

		// 获取或设置一个值，该值指示文本的显示方向自右向左。
		public bool DirectionRightToLeft
		{
			get
			{
				return (this.formatFlags & StringFormatFlags.DirectionRightToLeft) == StringFormatFlags.DirectionRightToLeft;
			}
			set
			{
				if (this.DirectionRightToLeft != value)
				{
					if (value)
					{
						this.formatFlags |= StringFormatFlags.DirectionRightToLeft;
					}
					else
					{
						this.formatFlags &= ~StringFormatFlags.DirectionRightToLeft;
					}
					this.Invalidate();
				}
			}
		}

		// 获取或设置一个值，该值指示文本垂直显示。
		public bool DirectionVertical
		{
			get
			{
				return (this.formatFlags & StringFormatFlags.DirectionVertical) == StringFormatFlags.DirectionVertical;
			}
			set
			{
				if (this.DirectionVertical != value)
				{
					if (value)
					{
						this.formatFlags |= StringFormatFlags.DirectionVertical;
					}
					else
					{
						this.formatFlags &= ~StringFormatFlags.DirectionVertical;
					}
					this.Invalidate();
				}
			}
		}

		// 获取或设置文本的对齐方式。
		public StringAlignment Alignment
		{
			get
			{
				return this.alignment;
			}
			set
			{
				if (this.alignment != value)
				{
					this.alignment = value;
					this.Invalidate();
				}
			}
		}

		// 获取或设置文本的行的对齐方式。
		public StringAlignment LineAlignment
		{
			get
			{
				return this.lineAlignment;
			}
			set
			{
				if (this.lineAlignment != value)
				{
					this.lineAlignment = value;
					this.Invalidate();
				}
			}
		}

		// 获取或设置文本旋转的角度（以度为单位）。
		public double RotateAngle
		{
			get
			{
				return this.rotateAngle;
			}
			set
			{
				if (this.rotateAngle != value && !double.IsNaN(value))
				{
					this.rotateAngle = value;
					this.Invalidate();
				}
			}
		}

		public double Width
		{
			get
			{
				return this.width;
			}
			set
			{
				// NaN is allowed here because it means auto-size. Since NaN != NaN is true,
				// assigning NaN when the width is already NaN still invalidates; Height behaves
				// the same way.
				if (this.width != value)
				{
					this.width = value;
					this.Invalidate();
				}
			}
		}

		public double Height
		{
			get
			{
				return this.height;
			}
			set
			{
				if (this.height != value)
				{
					this.height = value;
					this.Invalidate();
				}
			}
		}

		#endregion

		#region Public methods (1)

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FillCommonFontNames(IList list)
		{
			// The list is cleared, then filled with the gauge's common font names followed by the
			// container's, the same two sources that FindCommonFont searches.
			list.Clear();
			if (this.GetOwnerRef() != null)
			{
				GaugeBase gauge = (this.GetOwnerRef() as IGaugeElement).GetOwner();
				if (gauge != null)
				{
					(gauge.CommonFonts as CommonItemCollection).CopyNamesTo(list);
				}
				GaugeContainer container = (this.GetOwnerRef() as IGaugeElement).GetContainer();
				if (container != null)
				{
					(container.CommonFontsValue() as CommonItemCollection).CopyNamesTo(list);
				}
			}
		}

		#endregion

		#region Draw (2)

		internal override void Render(Graphics graphics, LayoutBounds bounds)
		{
			// 获取标题内容
			string caption = this.Text;
			// An empty caption returns before RenderWithOwner is called and before any hit region
			// is created.
			if (caption.Length == 0)
			{
				// 内容为空则直接退出
				return;
			}
			// 获取标题框的宽度
			double boxWidth = this.Width;
			if (!double.IsNaN(boxWidth))
			{
				// Example: Width -0.25 with bounds.Width 400 gives 100 px, and Width 2 with
				// bounds.Thickness 10 gives 20 px; NaN stays NaN so the text can be measured
				// below.
				boxWidth *= (boxWidth < 0.0) ? -bounds.Width : bounds.Thickness;
			}
			// 获取标题框的高度
			double boxHeight = this.Height;
			if (!double.IsNaN(boxHeight))
			{
				boxHeight *= (boxHeight < 0.0) ? -bounds.Height : bounds.Thickness;
			}
			// 获取文本设置对象
			CommonFont2 commonFont = this.FindCommonFont();
			// 获取文本的颜色
			Color textColor;
			double textSize;
			Font textFont;
			// A resolved common font supplies all three of color, size and font, replacing the
			// caption's own values even when those are set.
			if (commonFont != null)
			{
				textColor = commonFont.GetColor();
				textSize = commonFont.GetFontSize();
				textFont = commonFont.GetFont();
			}
			else
			{
				textColor = this.Color;
				textSize = this.FontSize;
				textFont = this.Font;
			}
			// 未设置文本字体
			if (textFont == null)
			{
				// This requires the caption to have an owner with a container; the container's
				// font is used at its own size unless a size was set.
				textFont = (this.GetOwnerRef() as IGaugeElement).GetContainer().FontValue();
			}
			// 设置了文本字体大小
			if (!double.IsNaN(textSize))
			{
				// A new pixel-sized font is created only when a size is set; for example, textSize
				// 0.5 with bounds.Thickness 30 gives a 15 px font. Only this created font is
				// disposed later, because the other fonts are references the caption did not
				// create.
				textFont = new Font(textFont.FontFamily, (float)(textSize * bounds.Thickness), textFont.Style, GraphicsUnit.Pixel, textFont.GdiCharSet, textFont.GdiVerticalFont);
			}
			// Text smaller than 0.1 in font size units is not drawn, and a font created above is
			// disposed before returning.
			if (textFont.Size < 0.1f)
			{
				if (!double.IsNaN(textSize))
				{
					textFont.Dispose();
				}
				return;
			}
			this.RenderWithOwner(graphics);
			// 未设置文本颜色
			if (textColor.IsEmpty)
			{
				textColor = (this.GetOwnerRef() as IGaugeElement).GetContainer().ForeColorValue();
			}
			SolidBrush brush = new SolidBrush(textColor);
			// 标题的尺寸
			SizeF size;
			// GenericDefault is cloned so that setting flags and alignment does not alter the
			// shared static instance. This format is also used for measuring: with no box width,
			// the text is measured unconstrained and supplies the width, and the height as well if
			// unset. With only the width set, the text is measured wrapped to that width rounded
			// to whole pixels (99.6 becomes 100) to obtain the height. When both are set, nothing
			// is measured.
			StringFormat format = (StringFormat)StringFormat.GenericDefault.Clone();
			format.FormatFlags = this.formatFlags;
			format.Alignment = this.Alignment;
			format.LineAlignment = this.LineAlignment;
			format.Trimming = this.Trimming;
			// 未设置标题框的宽度
			if (double.IsNaN(boxWidth))
			{
				// 计算标题的尺寸
				size = graphics.MeasureString(caption, textFont, PointF.Empty, format);
				// 标题的宽度
				boxWidth = size.Width;
				// 未设置标题框的高度
				if (double.IsNaN(boxHeight))
				{
					// 标题的高度
					boxHeight = size.Height;
				}
			}
			// 未设置标题框的高度
			else if (double.IsNaN(boxHeight))
			{
				// 计算标题的尺寸
				size = graphics.MeasureString(caption, textFont, (int)(boxWidth + 0.5), format);
				// 标题的高度
				boxHeight = size.Height;
			}
			// 保证浮点数相关操作的精度
			boxWidth += 0.0001;
			boxHeight += 0.0001;
			// 构建标题件外接矩形
			DoubleRectangle rectangle = new DoubleRectangle(-boxWidth * 0.5, -boxHeight * 0.5, boxWidth, boxHeight);
			// 计算标题框的位置
			float offsetX = this.ToPixelX(bounds);
			float offsetY = this.ToPixelY(bounds);
			// 获取标题的旋转角度
			float angle = (float)GaugeHelper.NormalizeAngle(this.RotateAngle);
			// 平移绘图区域的坐标系
			graphics.TranslateTransform(offsetX, offsetY);
			// 旋转绘图区域的坐标系
			graphics.RotateTransform(angle);
			// 绘制标题
			graphics.DrawString(caption, textFont, brush, rectangle.ToRectangleF(), format);
			// 重置绘图区域的坐标系
			graphics.ResetTransform();
			// 释放临时对象
			brush.Dispose();
			format.Dispose();
			// The font is disposed only when this method created it in the size step above.
			if (!double.IsNaN(textSize))
			{
				textFont.Dispose();
			}
			// 构建标题件外接形状的变换
			Matrix matrix = new Matrix();
			// The drawing's translate and rotate steps are repeated on a matrix, so the hit region
			// is the rotated layout box rather than the shape of the drawn glyphs.
			matrix.Translate(offsetX, offsetY);
			matrix.Rotate(angle);
			// 获取标题件外接矩形的区域
			Region region = new Region(rectangle.ToRectangleF());
			// 获得标题件实际占据的区域
			region.Transform(matrix);
			// 释放临时对象
			matrix.Dispose();
			// 创建标题件的形状
			HitRegion hitRegion = new HitRegion(this);
			hitRegion.Union(region);
			region.Dispose();
			// Clip is read after ResetTransform, so it is in the same untransformed coordinates
			// that the matrix moved the region into.
			hitRegion.Intersect(graphics.Clip);
			this.ApplyEffects(hitRegion);
			this.PaintOwner(graphics);
		}

		// private
		private CommonFont2 FindCommonFont()
		{
			// Returns null when no name is set or when neither collection has it. The gauge's
			// collection is checked first and wins when both hold the name. The container lookup
			// requires an owner with a container.
			CommonFont2 commonFont = null;
			string name = this.CommonFontName;
			if (name.Length > 0)
			{
				GaugeBase gauge = (this.GetOwnerRef() as IGaugeElement).GetOwner();
				if (gauge != null)
				{
					commonFont = gauge.CommonFonts[name];
				}
				if (commonFont == null)
				{
					commonFont = (this.GetOwnerRef() as IGaugeElement).GetContainer().CommonFontsValue()[name];
				}
			}
			return commonFont;
		}

		#endregion
	}
}
