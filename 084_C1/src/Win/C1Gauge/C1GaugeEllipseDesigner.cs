/*
 * Defines a fillable base shape that carries border, filling and gradient settings, and an ellipse
 * shape built on it that draws itself centered on its pixel position and rotated. The base class
 * creates its three settings objects once and never replaces them. Its setters, XML load and save,
 * and cloning all pass data into those same objects after the base shape has handled its own data.
 * The ellipse adds width, height and rotation attributes and turns them into a rectangle centered
 * on the origin, both in Render and in BuildRegion. After painting, Render records the rotated
 * outline, limited to the clip, as the shape's hit region.
 */
namespace C1.Win.C1Gauge
{
	#region using

	using System.Xml;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.Drawing.Drawing2D;
	using System.ComponentModel.Design;

	#endregion

	/// <summary>
	/// Abstract shape that owns one border, one filling and one gradient object for its whole
	/// lifetime; each subclass supplies BuildRegion to describe the area it covers at a given
	/// scale.
	/// </summary>
	public abstract class FillableShape : GaugeShape, IGaugeItem
	{
		// fields (3)
		private BorderSettings border;
		private GaugeGradient gradient;
		private GaugeBrush filling;

		// Methods (13)
		// Constructors (1)
		// Public
		public FillableShape()
		{
			// The border receives this shape as IGaugeElement, and the filling and gradient
			// receive it as IGaugeItem; these fields are never reassigned afterwards, so
			// references returned by the getters stay attached to this shape.
			this.border = new BorderSettings(this as IGaugeElement);
			this.filling = new GaugeBrush(this as IGaugeItem);
			this.gradient = new GaugeGradient(this as IGaugeItem);
		}

		// Load/Save (2)
		// 从 XML 文档中加载对象数据。
		internal override void ReadChildren(XmlNode node)
		{
			// Base data is read first. Each child element is looked up by name through
			// SelectNodeOrDummy, and all three settings objects are always asked to load, even
			// when an element is absent from the XML.
			base.ReadChildren(node);
			this.Border.LoadFrom(XmlAttributeHelper.SelectNodeOrDummy(node, "border"));
			this.Filling.ReadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "filling"));
			this.Gradient.ReadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "gradient"));
		}

		// 将对象的数据保存到 XML 文档。
		internal override void WriteChildren(XmlWriter writer)
		{
			base.WriteChildren(writer);
			// A child element is written only when ShouldSerializeProperties reports something to
			// save, so a shape with default settings produces no border, filling or gradient
			// element.
			if (this.HasBorder())
			{
				this.Border.SaveTo(writer, "border");
			}
			if (this.HasFilling())
			{
				this.Filling.WriteXml(writer, "filling");
			}
			if (this.HasGradient())
			{
				this.Gradient.WriteXml(writer, "gradient");
			}
		}

		// Clone (1)
		// 将自身的设置转换到目标对象中。
		internal override void CopyFrom(GaugeShape shape)
		{
			base.CopyFrom(shape);
			// The cast expects shape to be a FillableShape. The source's settings are passed to
			// CopyFrom on this shape's own objects, so no settings instance ends up shared between
			// the two shapes.
			FillableShape source = shape as FillableShape;
			this.border.CopyFrom(source.border);
			this.filling.CopyFrom(source.filling);
			this.gradient.CopyFrom(source.gradient);
		}

		// Interfaces IGaugeItem Members (2)
		// Private
		GaugeBrush IGaugeItem.GetFilling()
		{
			return this.Filling;
		}
		GaugeGradient IGaugeItem.GetGradient()
		{
			return this.Gradient;
		}

		// Draw (1)
		// Internal
		internal abstract Region BuildRegion(LayoutBounds bounds, double scale);

		// Public-fields (3)
		public BorderSettings Border
		{
			get
			{
				return this.border;
			}
			set
			{
				// A null assignment is ignored. Otherwise the value's settings are copied into the
				// existing object and the shape is invalidated, so the getter keeps returning the
				// same instance.
				if (value != null)
				{
					this.border.CopyFrom(value);
					this.Invalidate();
				}
			}
		}

		protected bool HasBorder()
		{
			return GaugeHelper.ShouldSerializeProperties(this.border);
		}

		/// <summary>
		/// Resetting passes an empty name to CommonBorderName; ResetFilling and ResetGradient do
		/// the same for the filling and gradient objects.
		/// </summary>
		protected void ResetBorder()
		{
			this.border.CommonBorderName(string.Empty);
		}

		public GaugeBrush Filling
		{
			get
			{
				return this.filling;
			}
			set
			{
				if (value != null)
				{
					this.filling.CopyFrom(value);
					this.Invalidate();
				}
			}
		}

		protected bool HasFilling()
		{
			return GaugeHelper.ShouldSerializeProperties(this.filling);
		}

		protected void ResetFilling()
		{
			this.filling.SetCommonFillingName(string.Empty);
		}

		public GaugeGradient Gradient
		{
			get
			{
				return this.gradient;
			}
			set
			{
				if (value != null)
				{
					this.gradient.CopyFrom(value);
					this.Invalidate();
				}
			}
		}

		protected bool HasGradient()
		{
			return GaugeHelper.ShouldSerializeProperties(this.gradient);
		}

		protected void ResetGradient()
		{
			this.gradient.SetCommonGradientName(string.Empty);
		}
	}

    /// <summary>
    /// Ellipse shape that can be rotated about its center; with the default width and height of -1
    /// it spans the full layout bounds.
    /// </summary>
    public class C1GaugeEllipse : FillableShape
    {
        private double rotateAngle;
        /// <summary>
        /// A negative size is a fraction of the layout bounds width or height, and a non-negative
        /// size is a multiple of the layout thickness, so -1 means the whole bounds width or
        /// height.
        /// </summary>
        private double width = -1.0;
        private double height = -1.0;

        public C1GaugeEllipse()
        {
        }

        internal override string GetElementName()
        {
            return "ellipse";
        }

        internal override void ReadAttributes(XmlNode node)
        {
            base.ReadAttributes(node);
            // Missing attributes fall back to -1 for width and height and 0 for the angle, the
            // same defaults WriteAttributes omits, so a save followed by a load restores the same
            // values.
            this.Width = XmlAttributeHelper.ReadDoubleAttribute(node, "width", -1.0);
            this.Height = XmlAttributeHelper.ReadDoubleAttribute(node, "height", -1.0);
            this.RotateAngle = XmlAttributeHelper.ReadDoubleAttribute(node, "rotateAngle", 0.0);
        }

        internal override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "width", this.width,  -1.0);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "height", this.height,  -1.0);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "rotateAngle", this.rotateAngle,  0.0);
        }

        internal override GaugeShape CreateInstance()
        {
            return new EllipseShape();
        }

        internal override void CopyFrom(GaugeShape shape)
        {
            base.CopyFrom(shape);
            // Fields are assigned directly rather than through the setters, so copying raises no
            // Invalidate.
            EllipseShape source = shape as EllipseShape;
            this.width = source.width;
            this.height = source.height;
            this.rotateAngle = source.rotateAngle;
        }

        public double Width
        {
            get
            {
                return this.width;
            }
            set
            {
                // NaN is rejected and an unchanged value skips Invalidate; negative and zero
                // values are accepted, and the sign selects the sizing mode that Render uses.
                if (this.width != value && !double.IsNaN(value))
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
                if (this.height != value && !double.IsNaN(value))
                {
                    this.height = value;
                    this.Invalidate();
                }
            }
        }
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

        internal override void Render(Graphics graphics, LayoutBounds bounds)
        {
            DoubleRectangle rectangle = new DoubleRectangle();
            rectangle.Width = this.width;
            // Example: width -0.5 with bounds.Width 200 gives 0.5 * 200 = 100 px, while width 0.3
            // with bounds.Thickness 40 gives 12 px.
            rectangle.Width = rectangle.Width * ((rectangle.Width < 0.0) ? -bounds.Width : bounds.Thickness);
            rectangle.Height = this.height;
            rectangle.Height = rectangle.Height * ((rectangle.Height < 0.0) ? -bounds.Height : bounds.Thickness);
            // The rectangle is centered on the origin so that the translation below puts the
            // ellipse center on the shape's pixel position and the rotation turns it about that
            // center.
            rectangle.X = -rectangle.Width * 0.5;
            rectangle.Y = -rectangle.Height * 0.5;
            // 初始化图形绘制工具
            this.RenderWithOwner(graphics);
            float x = this.ToPixelX(bounds);
            float y = this.ToPixelY(bounds);
            float angle = (float)GaugeHelper.NormalizeAngle(this.RotateAngle);
            // 移动坐标系原点至椭圆的圆心
            graphics.TranslateTransform(x, y);
            // 旋转绘图区域的坐标系
            graphics.RotateTransform(angle);
            // 定义椭圆的填充工具
            Brush brush = this.Filling.CreateBrush(rectangle);
            // A null brush skips the fill, and a null pen skips the outline, so an ellipse may be
            // drawn with only a fill or only a border.
            if (brush != null)
            {
                // 绘制椭圆
                graphics.FillEllipse(brush, rectangle.ToRectangleF());
                // 释放临时对象
                brush.Dispose();
            }
            // 定义椭圆的边框
            Pen pen = this.Border.CreatePen(bounds.Thickness);
            if (pen != null)
            {
                graphics.DrawEllipse(pen, rectangle.ToRectangleF());
                pen.Dispose();
            }
            // The transform is reset before the hit region is built, so graphics.Clip is read in
            // the same untransformed coordinates that the matrix moves the region into.
            graphics.ResetTransform();
            // 构建椭圆外接形状的变换
            Matrix matrix = new Matrix();
            // The matrix repeats the drawing's translate-then-rotate order so the recorded outline
            // matches what was painted.
            matrix.Translate(x, y);
            matrix.Rotate(angle);
            // 获取椭圆件外接矩形的区域
            GraphicsPath graphicsPath = new GraphicsPath();
            graphicsPath.AddEllipse(rectangle.ToRectangleF());
            Region region = new Region(graphicsPath);
            graphicsPath.Dispose();
            // 获得椭圆件实际占据的区域
            region.Transform(matrix);
            matrix.Dispose();
            // 创建椭圆件的形状
            HitRegion hitRegion = new HitRegion(this);
            // The ellipse region is merged into a new hit region for this shape and then limited
            // to the visible clip, before effects are applied and the owner is painted.
            hitRegion.Union(region);
            region.Dispose();
            hitRegion.Intersect(graphics.Clip);
            this.ApplyEffects(hitRegion);
            PaintOwner(graphics);
        }

        /// <summary>
        /// Computes the same outline as Render, but multiplies both sizes by scale after converting
        /// them from the bounds; the position is not scaled. For example, 100 px at scale 0.5
        /// becomes 50 px. The caller receives the Region and must dispose it.
        /// </summary>
        internal override Region BuildRegion(LayoutBounds bounds, double scale)
        {
            DoubleRectangle rectangle = new DoubleRectangle();
            rectangle.Width = this.width;
            rectangle.Width *= (rectangle.Width < 0.0) ? -bounds.Width : bounds.Thickness;
            rectangle.Height = this.height;
            rectangle.Height *= (rectangle.Height < 0.0) ? -bounds.Height : bounds.Thickness;
            rectangle.Width *= scale;
            rectangle.Height *= scale;
            rectangle.X = -rectangle.Width * 0.5;
            rectangle.Y = -rectangle.Height * 0.5;
            // 构建件外接矩形的形状
            GraphicsPath graphicsPath = new GraphicsPath();
            graphicsPath.AddEllipse(rectangle.ToRectangleF());
            // 构建椭圆件外接形状
            Matrix matrix = new Matrix();
            matrix.Translate(this.ToPixelX(bounds), this.ToPixelY(bounds));
            matrix.Rotate((float)GaugeHelper.NormalizeAngle(this.RotateAngle));
            // 获得椭圆实际占据的区域
            Region region = new Region(graphicsPath);
            region.Transform(matrix);
            graphicsPath.Dispose();
            matrix.Dispose();
            return region;
        }
    }
}
