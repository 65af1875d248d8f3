using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Xml;

using C1.Win.C1Gauge;

namespace C1.Win.C1Gauge
{
	/// <summary>
	/// A range that works either as a plain element or as a decorator: both XML paths read and
	/// write the same width, width2, adjustAngle and antiAliasing attributes and the same border,
	/// filling and gradient children.
	/// </summary>
	public class C1GaugeRange : GaugeRange2, IGaugeItem
	{
		/// <summary>
		/// Number of slices per 45-degree octant in the angle tables. The Draw methods use the
		/// literal 450 for the same value, so the two must change together.
		/// </summary>
		private const int c_bmpSize = 900 / 2;
		/// <summary>
		/// Small margin the octant methods use to keep a pixel row or column off the center axis,
		/// where the tangent lookup would divide by zero.
		/// </summary>
		private const float c_eps = 0.0001f;
		private const float c_pi_2 = (float)(Math.PI) / 2.0f;
		private const float c_pi_4 = (float)(Math.PI) / 4.0f;
		private const float c_pi = (float)(Math.PI);
		private const float c_pi3_2 = 3.0f * (float)(Math.PI) / 2.0f;
		private const float c_pi2 = 2.0f * (float)(Math.PI);
		/// <summary>
		/// Degrees-to-radians factor (pi/180); c_kToDEG below is its inverse (180/pi).
		/// </summary>
		private const double c_kToRAD = 0.017453292519943295;
		private const double c_kToDEG = 57.29577951308232;
		/// <summary>
		/// Default width, used for new ranges, as the XML read default and as the XML write
		/// default.
		/// </summary>
		private const double c_defW = 12.0;

		/// <summary>
		/// Builds the shared angle tables once. Entry i of m_at90 is the angle whose tangent is (i
		/// + 0.5) / 450, the middle of slice i, so the table climbs from just above 0 to just under
		/// pi/4; for example i = 225 gives atan(0.5011), about 0.4645 rad. m_angles45 holds nine
		/// octant boundaries from 0 to 2pi, so octant 7 can still read its end at index 8.
		/// </summary>
		static C1GaugeRange()
		{
			m_at90 = new float[c_bmpSize];
			for (int i = 0; i < c_bmpSize; i++)
			{
				m_at90[i] = (float)Math.Atan((i + 0.5) / c_bmpSize);
			}
			m_angles45 = new float[9] { 0.0f, c_pi_4, c_pi_2, 2.3561945f, c_pi, 3.9269907f, c_pi3_2, 5.497787f, c_pi2 };
		}

		#region Data

		/// <summary>
		/// Created once in the constructor and kept for the range's lifetime; the setters copy into
		/// these objects rather than replacing them.
		/// </summary>
		private BorderSettings m_border;
		private GaugeBrush m_filling;
		private GaugeGradient m_gradient;
		/// <summary>
		/// Chooses how PaintByColors renders: None draws straight to the target, LowQuality renders
		/// at 2x into an off-screen bitmap, and any other value renders at 4x.
		/// </summary>
		private C1GaugeRangeAntiAliasing m_antiAliasing;
		/// <summary>
		/// Refreshed from GetEffectiveColorFalloff just before each PaintByColors call and read by
		/// the rasterizers and GetFromTo.
		/// </summary>
		private C1GaugeValueColorFalloff m_colorFalloff;
		private bool m_adjustAngle;
		/// <summary>
		/// Polar description of the band for the radial rasterizer, in radians: radius = start +
		/// slope * (angle - m_angleStart), once for the inner edge and once for the outer edge.
		/// </summary>
		private float m_angleStart;
		private float m_innerStart;
		private float m_innerSlope;
		private float m_outerStart;
		private float m_outerSlope;
		/// <summary>
		/// Pointer center in the coordinates of the current target: the gauge's own when drawing
		/// directly, shifted and scaled bitmap coordinates when anti-aliasing.
		/// </summary>
		private PointF m_center;
		/// <summary>
		/// Color stops of the current radial paint, in the order of the sorted value colors, with
		/// positions in radians.
		/// </summary>
		private ColorInterpolator[] m_colors;
		/// <summary>
		/// One entry per slice of the current octant; each GetFromTo call rewrites it and the Draw
		/// method that follows reads it.
		/// </summary>
		private PixelSample[] m_samples;
		/// <summary>
		/// True when the sweep runs toward smaller angles; GetFromTo then walks slices and stops in
		/// the opposite direction.
		/// </summary>
		private bool m_reverse;
		private static float[] m_at90;
		private static float[] m_angles45;
		private double m_width = c_defW;
		/// <summary>
		/// NaN means the second width is unset, and the painters use m_width for both ends.
		/// </summary>
		private double m_width2 = double.NaN;

		#endregion

		/// <summary>
		/// Each owned settings object receives this range as its owner.
		/// </summary>
		public C1GaugeRange()
		{
			m_border = new BorderSettings((IGaugeElement)this);
			m_filling = new GaugeBrush((IGaugeItem)this);
			m_gradient = new GaugeGradient((IGaugeItem)this);
		}

		#region Serialization

		internal override string GetElementName()
		{
			return "range";
		}

		/// <summary>
		/// Base attributes are read first and the range's own attributes second; the write methods
		/// keep the same order.
		/// </summary>
		internal override void ReadAttributes(XmlNode node)
		{
			base.ReadAttributes(node);
			this.ReadRangeAttributes(node);
		}

		internal override void ReadChildren(XmlNode node)
		{
			base.ReadChildren(node);
			this.ReadRangeChildren(node);
		}

		internal override void WriteAttributes(XmlWriter writer)
		{
			base.WriteAttributes(writer);
			this.WriteRangeAttributes(writer);
		}

		internal override void WriteChildren(XmlWriter writer)
		{
			base.WriteChildren(writer);
			this.WriteRangeChildren(writer);
		}

		/// <summary>
		/// The decorator path reuses exactly the range attributes and children of the element path.
		/// </summary>
		internal override void ReadDecoratorAttributes(XmlNode node)
		{
			base.ReadDecoratorAttributes(node);
			this.ReadRangeAttributes(node);
		}

		internal override void ReadDecoratorChildren(XmlNode node)
		{
			base.ReadDecoratorChildren(node);
			this.ReadRangeChildren(node);
		}

		internal override void WriteDecoratorAttributes(XmlWriter writer)
		{
			base.WriteDecoratorAttributes(writer);
			this.WriteRangeAttributes(writer);
		}

		internal override void WriteDecoratorChildren(XmlWriter writer)
		{
			base.WriteDecoratorChildren(writer);
			this.WriteRangeChildren(writer);
		}

		/// <summary>
		/// Missing attributes fall back to width 12, width2 NaN and adjustAngle false. Every value
		/// goes through its setter, so a negative width in the XML is ignored and the current width
		/// is kept.
		/// </summary>
		private void ReadRangeAttributes(XmlNode node)
		{
			this.SetWidth(XmlAttributeHelper.ReadDoubleAttribute(node, "width", c_defW));
			this.SetWidth2(XmlAttributeHelper.ReadDoubleAttribute(node, "width2", double.NaN));
			// SetActive is the setter for the adjustAngle flag.
			this.SetActive(XmlAttributeHelper.ReadBoolAttribute(node, "adjustAngle", false));
			// An absent or empty antiAliasing attribute means None. Any other text must parse as
			// the enum, as a member name or a number, or Enum.Parse throws ArgumentException.
			string antiAliasing = XmlAttributeHelper.ReadStringAttribute(node, "antiAliasing", string.Empty);
			if (antiAliasing.Length > 0)
			{
				this.SetAntiAliasing((C1GaugeRangeAntiAliasing)Enum.Parse(typeof(C1GaugeRangeAntiAliasing), antiAliasing));
				return;
			}
			this.SetAntiAliasing(C1GaugeRangeAntiAliasing.None);
		}

		/// <summary>
		/// All three child loads run on every read, whether or not the child element was written,
		/// each using the node SelectNodeOrDummy returns for its name.
		/// </summary>
		private void ReadRangeChildren(XmlNode node)
		{
			this.GetBorder().LoadFrom(XmlAttributeHelper.SelectNodeOrDummy(node, "border"));
			this.GetFilling().ReadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "filling"));
			this.GetGradient().ReadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "gradient"));
		}

		/// <summary>
		/// Uses the same defaults the reader uses; GetBehavior returns the second width.
		/// antiAliasing is written only when it is not None, matching the reader's rule that an
		/// absent attribute means None.
		/// </summary>
		private void WriteRangeAttributes(XmlWriter writer)
		{
			XmlAttributeHelper.WriteDoubleAttribute(writer, "width", this.GetWidth(), c_defW);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "width2", this.GetBehavior(), double.NaN);
			XmlAttributeHelper.WriteBoolAttribute(writer, "adjustAngle", this.GetAdjustAngle(), false);
			if (this.GetAntiAliasing() != C1GaugeRangeAntiAliasing.None)
			{
				writer.WriteAttributeString("antiAliasing", this.GetAntiAliasing().ToString());
			}
		}

		/// <summary>
		/// A child is written only when its Has method reports something to save; the reader still
		/// loads all three either way.
		/// </summary>
		private void WriteRangeChildren(XmlWriter writer)
		{
			if (this.HasBorder())
			{
				this.GetBorder().SaveTo(writer, "border");
			}
			if (this.HasFilling())
			{
				this.GetFilling().WriteXml(writer, "filling");
			}
			if (this.HasGradient())
			{
				this.GetGradient().WriteXml(writer, "gradient");
			}
		}

		internal override GaugeElement2 CreateInstance()
		{
			return new GaugeRange();
		}

		/// <summary>
		/// Copies the settings that are written to XML and copies the border, filling and gradient
		/// into this range's own instances; per-paint fields are left untouched. A source that is
		/// not a GaugeRange throws InvalidCastException at the cast.
		/// </summary>
		internal override void CopyFrom(GaugeElement2 source)
		{
			base.CopyFrom(source);
			GaugeRange range = (GaugeRange)source;
			m_width = range.m_width;
			m_width2 = range.m_width2;
			m_adjustAngle = range.m_adjustAngle;
			m_antiAliasing = range.m_antiAliasing;
			m_border.CopyFrom(range.m_border);
			m_filling.CopyFrom(range.m_filling);
			m_gradient.CopyFrom(range.m_gradient);
		}

		/// <summary>
		/// AdjustAngle is hidden on radial gauges because only PaintLinearRange reads it.
		/// </summary>
		internal override bool IsPropertyBrowsable(string name)
		{
			if (name == "AdjustAngle" && this.GetOwnerGauge() is RadialGauge)
			{
				return false;
			}
			return base.IsPropertyBrowsable(name);
		}

		#endregion

		#region Properties

		GaugeBrush IGaugeItem.GetFilling()
		{
			return this.GetFilling();
		}

		GaugeGradient IGaugeItem.GetGradient()
		{
			return this.GetGradient();
		}

		public bool GetAdjustAngle()
		{
			return m_adjustAngle;
		}

		/// <summary>
		/// Stores the adjustAngle flag. It notifies only when a second location exists and differs
		/// from the first, since PaintLinearRange only rotates a range whose two ends sit at
		/// different locations; otherwise the value is stored without a notification.
		/// </summary>
		public void SetActive(bool value)
		{
			if (m_adjustAngle != value)
			{
				m_adjustAngle = value;
				if (!double.IsNaN(this.GetLocation2()) && this.GetLocation() != this.GetLocation2())
				{
					this.NotifyChanged();
				}
			}
		}

		public C1GaugeRangeAntiAliasing GetAntiAliasing()
		{
			return m_antiAliasing;
		}

		public void SetAntiAliasing(C1GaugeRangeAntiAliasing value)
		{
			if (m_antiAliasing != value)
			{
				m_antiAliasing = value;
				this.NotifyChanged();
			}
		}

		public double GetWidth()
		{
			return m_width;
		}

		/// <summary>
		/// Negative or unchanged values are ignored and raise no notification.
		/// </summary>
		public void SetWidth(double value)
		{
			if (m_width != value && value >= 0)
			{
				m_width = value;
				this.NotifyChanged();
			}
		}

		/// <summary>
		/// Returns the second width, or NaN when it is unset.
		/// </summary>
		public double GetBehavior()
		{
			return m_width2;
		}

		/// <summary>
		/// Accepts NaN (unset) or any non-negative value. Because NaN never equals itself, setting
		/// NaN while the field is already NaN still passes the check and notifies.
		/// </summary>
		public void SetWidth2(double value)
		{
			if (m_width2 != value && (double.IsNaN(value) || value >= 0))
			{
				m_width2 = value;
				this.NotifyChanged();
			}
		}

		public BorderSettings GetBorder()
		{
			return m_border;
		}

		/// <summary>
		/// A null argument is ignored; otherwise the values are copied into the owned border, so
		/// the caller keeps its own object.
		/// </summary>
		public void SetBorder(BorderSettings value)
		{
			if (value != null)
			{
				m_border.CopyFrom(value);
				this.NotifyChanged();
			}
		}

		/// <summary>
		/// Decides whether the border is written as an XML child.
		/// </summary>
		protected bool HasBorder()
		{
			return GaugeHelper.ShouldSerializeProperties(m_border);
		}

		protected void ResetBorder()
		{
			m_border.CommonBorderName(string.Empty);
		}

		public GaugeBrush GetFilling()
		{
			return m_filling;
		}

		/// <summary>
		/// Same copy-in rule as SetBorder: null is ignored and the owned filling object is kept.
		/// </summary>
		public void SetFilling(GaugeBrush value)
		{
			if (value != null)
			{
				m_filling.CopyFrom(value);
				this.NotifyChanged();
			}
		}

		protected bool HasFilling()
		{
			return GaugeHelper.ShouldSerializeProperties(m_filling);
		}

		protected void ResetFilling()
		{
			m_filling.SetCommonFillingName(string.Empty);
		}

		public GaugeGradient GetGradient()
		{
			return m_gradient;
		}

		/// <summary>
		/// Same copy-in rule as SetBorder, applied to the owned gradient.
		/// </summary>
		public void SetGradient(GaugeGradient value)
		{
			if (value != null)
			{
				m_gradient.CopyFrom(value);
				this.NotifyChanged();
			}
		}

		protected bool HasGradient()
		{
			return GaugeHelper.ShouldSerializeProperties(m_gradient);
		}

		protected void ResetGradient()
		{
			m_gradient.SetCommonGradientName(string.Empty);
		}

		#endregion

		#region Overridable

		internal override double GetDefaultLocation()
		{
			return 45;
		}

		/// <summary>
		/// Applies the range's clipping, paints according to the gauge type, then adds the painted
		/// shape, cut to the current clip, to the container's hit-region cache. Gauges that are
		/// neither radial nor linear draw nothing. Shadow passes leave region null, so only the
		/// main pass registers a hit area.
		/// </summary>
		internal override void Draw(Graphics graphics, bool isShadow)
		{
			GaugeContainer container = this.GetOwnerGauge().GetContainer();
			container.ApplyClipping(graphics, this.GetOwnerGauge(), null, this.GetClippings());

			HitRegion region = null;
			if (this.GetOwnerGauge() is RadialGauge)
			{
				this.PaintCircularRange(graphics, (RadialPointer)this.GetOwnerGauge().GetGeometry(), isShadow, ref region);
			}
			else if (this.GetOwnerGauge() is LinearGauge)
			{
				this.PaintLinearRange(graphics, (LinearPointer)this.GetOwnerGauge().GetGeometry(), isShadow, ref region);
			}

			if (region != null)
			{
				region.Intersect(graphics.Clip);
				container.BitmapCacheValue().Add(region);
			}

			// Clipping is restored on every call, including calls that painted nothing.
			container.RestoreClipping(graphics);
		}

		/// <summary>
		/// Builds a four-point polygon in a local frame whose first axis runs along the scale and
		/// whose second runs across it, then moves that frame into place and rotates it when
		/// needed. Nothing is drawn when the range values are unavailable, the range is empty or
		/// the scale has zero span.
		/// </summary>
		private void PaintLinearRange(Graphics graphics, LinearPointer pointer, bool isShadow, ref HitRegion region)
		{
			double startVal;
			double endVal;
			double minVal;
			double maxVal;
			if (!this.TryGetRange(out startVal, out endVal, out minVal, out maxVal) || startVal == endVal || minVal == maxVal)
			{
				return;
			}

			double from;
			double to;
			// from and to are the range's locations at the scale's minimum and maximum, scaled to
			// the pointer thickness; the widths are scaled to the pointer length.
			this.GetScaledPointer(out from, out to, pointer.Thickness);
			double width = this.GetWidth();
			double width2 = this.GetBehavior();
			if (double.IsNaN(width2))
			{
				width2 = width;
			}

			width *= pointer.Length;
			width2 *= pointer.Length;
			// Location and width vary linearly over the whole scale, so their values at the
			// range's end and start are picked here. to must be computed before from moves,
			// because both use the original from. Example: from 10, to 30, end at fraction 0.75
			// and start at 0.25 give to = 25 and from = 15.
			double ratio = this.GetOwnerGauge().ValueToFraction(endVal, minVal, maxVal);
			double locationDiff = to - from;
			double widthDiff = width2 - width;
			to = locationDiff * ratio + from;
			width2 = widthDiff * ratio + width;
			ratio = this.GetOwnerGauge().ValueToFraction(startVal, minVal, maxVal);
			from += locationDiff * ratio;
			width += widthDiff * ratio;
			// Along the axis the band starts at StartY + Extent * startFrac and spans Extent *
			// (endFrac - startFrac). Example: StartY 20, Extent 200 and fractions 0.25 and 0.75
			// give start 70 and extent 100.
			startVal = this.GetOwnerGauge().ValueToFraction(startVal);
			endVal = this.GetOwnerGauge().ValueToFraction(endVal);
			double start = pointer.StartY;
			double extent = pointer.Extent;
			start += extent * startVal;
			extent *= endVal - startVal;
			// Shifts positions across the axis so that from is 0; origin is added back through the
			// translation below.
			double origin = from;
			from -= origin;
			to -= origin;
			double angle = 0.0;
			double factor = 1.0;
			// With AdjustAngle the slanted band is drawn as a straight band rotated to the slant:
			// the angle is atan2(to, extent), and extent is stretched by the ratio of hypotenuse
			// to extent. Example: extent 100 and to 20 give about 11.31 degrees and a factor of
			// about 1.0198. Vertical scales flip the sign and reversed scales add 180 degrees.
			if (this.GetAdjustAngle() && extent != 0.0 && from != to)
			{
				factor = Math.Abs(Math.Sqrt(extent * extent + to * to) / extent);
				angle = Math.Atan2(to, extent) * c_kToDEG;
				if (pointer.IsVertical)
				{
					angle = -angle;
				}

				if (pointer.IsReversed)
				{
					angle += 180.0;
				}

				to = from;
				extent *= factor;
			}

			// Center alignment puts the location in the middle of the band. In on a positive
			// pointer, or Out on a negative one, moves the band to the side below the location.
			// All other cases keep the band above the location.
			if (this.GetAlignment() == C1GaugeAlignment.Center)
			{
				from -= width * 0.5;
				to -= width2 * 0.5;
			}
			else if (pointer.IsNegative && this.GetAlignment() == C1GaugeAlignment.Out || !pointer.IsNegative && this.GetAlignment() == C1GaugeAlignment.In)
			{
				from -= width;
				to -= width2;
			}

			// The alignment offset changes sign on negative pointers, following the same pointer
			// flag as the In/Out choice above.
			double offset = this.GetAlignmentOffset();
			if (pointer.IsNegative)
			{
				offset = -offset;
			}

			origin += pointer.StartX + offset;
			double dx;
			double dy;
			PointF[] points = new PointF[4];
			// The points run along the location edge from 0 to extent, then back along the far
			// edge at location plus width. The vertical case swaps the roles of X and Y.
			if (pointer.IsVertical)
			{
				points[0].X = (float)from;
				points[0].Y = 0f;
				points[1].X = (float)to;
				points[1].Y = (float)extent;
				points[2].X = (float)(to + width2);
				points[2].Y = points[1].Y;
				points[3].X = (float)(from + width);
				points[3].Y = points[0].Y;
				dx = origin;
				dy = start;
			}
			else
			{
				points[0].X = 0f;
				points[0].Y = (float)from;
				points[1].X = (float)extent;
				points[1].Y = (float)to;
				points[2].X = points[1].X;
				points[2].Y = (float)(to + width2);
				points[3].X = points[0].X;
				points[3].Y = (float)(from + width);
				dx = start;
				dy = origin;
			}

			if (isShadow)
			{
				dx += this.GetShadow().ComputedOffsetX;
				dy += this.GetShadow().ComputedOffsetY;
			}

			// TranslateTransform followed by RotateTransform prepends by default, so the polygon
			// is rotated about its local origin and then moved to (dx, dy).
			GraphicsPath gp = new GraphicsPath();
			gp.AddPolygon(points);
			graphics.TranslateTransform((float)dx, (float)dy);
			graphics.RotateTransform((float)angle);
			if (isShadow)
			{
				Brush brush = new SolidBrush(this.GetShadow().ComputedColor);
				graphics.FillPath(brush, gp);
				brush.Dispose();
			}
			else
			{
				List<ValueColor> colors = null;
				ValueColorCollection valueColors;
				// Value colors are used only with a solid-color filling; every other brush type
				// fills the polygon with the filling brush laid over its bounding box.
				if (this.GetFilling().GetBrushType() == C1GaugeBrushType.SolidColor)
				{
					this.m_colorFalloff = this.GetEffectiveColorFalloff(out valueColors);
					colors = valueColors.GetSortedColors(this);
				}

				float minX = Math.Min(Math.Min(points[0].X, points[1].X), Math.Min(points[2].X, points[3].X));
				float minY = Math.Min(Math.Min(points[0].Y, points[1].Y), Math.Min(points[2].Y, points[3].Y));
				float maxX = Math.Max(Math.Max(points[0].X, points[1].X), Math.Max(points[2].X, points[3].X));
				float maxY = Math.Max(Math.Max(points[0].Y, points[1].Y), Math.Max(points[2].Y, points[3].Y));
				if (colors != null && colors.Count > 0)
				{
					// The rasterizer receives local bounds and coordinates; the graphics transform
					// set above still applies to what it draws.
					this.PaintByColors(
						graphics, pointer, colors, start, factor, extent, from, to, width, width2,
						new RectangleF(minX, minY, maxX - minX, maxY - minY));
				}
				else
				{
					DoubleRectangle rect = new DoubleRectangle((double)minX, (double)minY, (double)(maxX - minX), (double)(maxY - minY));
					Brush fillBrush = this.GetFilling().CreateBrush(rect);
					if (fillBrush != null)
					{
						graphics.FillPath(fillBrush, gp);
						fillBrush.Dispose();
					}
				}

				// The border is stroked after the fill so it stays on top; when CreatePen returns
				// null, no border is drawn.
				Pen pen = this.GetBorder().CreatePen(pointer.Length);
				if (pen != null)
				{
					graphics.DrawPath(pen, gp);
					pen.Dispose();
				}

				// A Region built from the path does not pick up the graphics transform, so the hit
				// region receives the same translation and rotation explicitly.
				Matrix matrix = new Matrix();
				matrix.Translate((float)dx, (float)dy);
				matrix.Rotate((float)angle);
				Region pathRegion = new Region(gp);
				pathRegion.Transform(matrix);
				matrix.Dispose();
				region = new HitRegion(this);
				region.Union(pathRegion);
				pathRegion.Dispose();
			}

			// ResetTransform clears the whole transform, not only the changes made in this method.
			graphics.ResetTransform();
			gp.Dispose();
		}

		/// <summary>
		/// Fills the band one pixel row at a time on a vertical scale, or one column at a time on a
		/// horizontal scale. For each line along the axis it advances through the sorted color
		/// stops, picks or blends a color, and fills the span between the two band edges, which
		/// move linearly with slope1 and slope2. The four branches cover vertical or horizontal
		/// scales with positive or negative extent.
		/// </summary>
		private void PaintByColors(
			Graphics graphics, LinearPointer pointer, List<ValueColor> colors, double start,
			double factor, double extent, double from, double to, double width, double width2, RectangleF rect)
		{
			// Extent and widths grow by half a pixel away from zero (width 10 becomes 10.5, -4
			// becomes -4.5), and the bitmap rectangle grows by one pixel on each side.
			rect.Inflate(1f, 1f);
			double startPos = 0.0;
			// Stop positions are measured from the band's start: valueStart is where the scale's
			// start falls, in the same stretched units as extent.
			double valueStart = (pointer.StartY - start) * factor;
			double valueExtent = pointer.Extent * factor;
			extent += Math.Sign(extent) * 0.5;
			valueExtent += Math.Sign(valueExtent) * 0.5;
			width += Math.Sign(width) * 0.5;
			width2 += Math.Sign(width2) * 0.5;
			Bitmap image = null;
			Graphics targetGraphics = graphics;
			// Anti-aliasing renders into a bitmap covering rect at 2x for LowQuality and 4x
			// otherwise, with every coordinate shifted to the rect's corner and scaled. Example: a
			// 40 x 12 rect at 4x gives a 160 x 48 bitmap.
			if (this.m_antiAliasing != C1GaugeRangeAntiAliasing.None)
			{
				float scale = (this.m_antiAliasing == C1GaugeRangeAntiAliasing.LowQuality) ? 2f : 4f;
				if (pointer.IsVertical)
				{
					startPos -= rect.Y;
					valueStart -= rect.Y;
					from -= rect.X;
					to -= rect.X;
				}
				else
				{
					startPos -= rect.X;
					valueStart -= rect.X;
					from -= rect.Y;
					to -= rect.Y;
				}
				startPos *= scale;
				extent *= scale;
				valueStart *= scale;
				valueExtent *= scale;
				width *= scale;
				from *= scale;
				width2 *= scale;
				to *= scale;
				image = new Bitmap((int)(rect.Width * scale + 0.5f), (int)(rect.Height * scale + 0.5f), PixelFormat.Format32bppPArgb);
				image.SetResolution(graphics.DpiX, graphics.DpiY);
				targetGraphics = Graphics.FromImage(image);
			}

			// Each stop's position is its value's fraction along the scale times valueExtent, plus
			// valueStart.
			ColorInterpolator[] stops = new ColorInterpolator[colors.Count];
			for (int i = 0; i < colors.Count; i++)
			{
				ValueColor valueColor = colors[i];
				float pos = (float)(this.GetOwnerGauge().ValueToFraction(valueColor.LayoutOffset) * valueExtent + valueStart);
				stops[i] = new ColorInterpolator(valueColor.ResolvedColor, pos);
			}

			// width and width2 become far-edge positions. For a distance pos along the band, the
			// near edge is pos * slope1 + edge1 and the far edge is pos * slope2 + edge2. Example:
			// from 0, to 10 and extent 100 give slope1 = 0.1, so 50 pixels in the near edge lies
			// at 5.5.
			width += from;
			width2 += to;
			float posFrom = (float)startPos;
			float posTo = (float)(startPos + extent);
			float edge1 = (float)(from + 0.5);
			float edge2 = (float)(width + 0.5);
			float slope1 = 0f;
			float slope2 = 0f;
			if (extent != 0.0)
			{
				slope1 = (float)((to - from) / extent);
				slope2 = (float)((width2 - width) / extent);
			}

			// Stop-walk state shared by all lines: the current and next stops, the index of next,
			// and the reciprocal of their gap for blending. It starts with both stops on the first
			// one.
			int index = 0;
			int count = stops.Length;
			ColorInterpolator current = stops[0];
			ColorInterpolator next = current;
			C1GaugeValueColorFalloff falloff = this.m_colorFalloff;
			float span = 0f;
			if (pointer.IsVertical)
			{
				if (extent > 0.0)
				{
					// Bounding box of the band in whole pixels; the edge offsets are then made
					// relative to its left column.
					int left = (int)((from <= to ? from : to) - 0.5);
					int right = (int)((width2 >= width ? width2 : width) + 1.0);
					int top = (int)(startPos - 0.5);
					int bottom = (int)(startPos + extent + 0.5);
					int w = right - left;
					int h = bottom - top;
					if (w > 0 && h > 0)
					{
						int[] pixels = new int[w * h];
						int rowStart = 0;
						edge1 -= left;
						edge2 -= left;
						for (int row = 0; row < h; row++)
						{
							float pos = top + row;
							if (pos >= posFrom && pos <= posTo)
							{
								// When a line passes the next stop, the walk advances until next
								// lies beyond it, and current becomes the last stop passed. Lines
								// before the first stop use its color. Past the final stop, next
								// equals current, span is 0 and the last color is used.
								if (index < count && pos >= next.Position)
								{
									do
									{
										index++;
										current = next;
										if (index >= count)
										{
											break;
										}
										next = stops[index];
									}
									while (pos >= next.Position);
									span = next.Position - current.Position;
									if (span != 0f)
									{
										span = 1f / span;
									}
								}

								int argb;
								// Blend receives the 0-to-1 fraction between current and next;
								// with no falloff, or when both stops share a position, current's
								// color is used unchanged.
								if (falloff == C1GaugeValueColorFalloff.None || span == 0f)
								{
									argb = current.Argb;
								}
								else
								{
									argb = current.Blend((pos - current.Position) * span, next, falloff);
								}

								// pos is made relative to the band start before the two edges are
								// evaluated.
								pos -= posFrom;
								for (int k = (int)(pos * slope1 + edge1) + rowStart, end = (int)(pos * slope2 + edge2) + rowStart; k < end; k++)
								{
									pixels[k] = argb;
								}
							}
							rowStart += w;
						}
						GaugeHelper.DrawPixels(targetGraphics, pixels, left, top, w, h);
					}
				}
				else
				{
					// Negative extent: rows are visited from bottom to top so pos falls, matching
					// stops whose positions fall as the value rises; rowStart counts down from the
					// end of the buffer.
					int left = (int)((from <= to ? from : to) - 0.5);
					int right = (int)((width2 >= width ? width2 : width) + 1.0);
					int top = (int)(startPos + extent - 0.5);
					int bottom = (int)(startPos + 0.5);
					int w = right - left;
					int h = bottom - top;
					if (w > 0 && h > 0)
					{
						int[] pixels = new int[w * h];
						int rowStart = h * w;
						edge1 -= left;
						edge2 -= left;
						for (int row = h - 1; row >= 0; row--)
						{
							float pos = top + row;
							rowStart -= w;
							if (pos >= posTo && pos <= posFrom)
							{
								if (index < count && pos <= next.Position)
								{
									do
									{
										index++;
										current = next;
										if (index >= count)
										{
											break;
										}
										next = stops[index];
									}
									while (pos <= next.Position);
									span = next.Position - current.Position;
									if (span != 0f)
									{
										span = 1f / span;
									}
								}

								int argb;
								if (falloff == C1GaugeValueColorFalloff.None || span == 0f)
								{
									argb = current.Argb;
								}
								else
								{
									argb = current.Blend((pos - current.Position) * span, next, falloff);
								}

								pos -= posFrom;
								for (int k = (int)(pos * slope1 + edge1) + rowStart, end = (int)(pos * slope2 + edge2) + rowStart; k < end; k++)
								{
									pixels[k] = argb;
								}
							}
						}
						GaugeHelper.DrawPixels(targetGraphics, pixels, left, top, w, h);
					}
				}
			}
			else if (extent > 0.0)
			{
				// Horizontal scale: one column per position along the axis. The span runs down the
				// column, so each write steps by w.
				int left = (int)(startPos - 0.5);
				int right = (int)(startPos + extent + 0.5);
				int top = (int)((from <= to ? from : to) - 0.5);
				int bottom = (int)((width2 >= width ? width2 : width) + 1.0);
				int w = right - left;
				int h = bottom - top;
				if (w > 0 && h > 0)
				{
					int[] pixels = new int[w * h];
					edge1 -= top;
					edge2 -= top;
					for (int col = 0; col < w; col++)
					{
						float pos = left + col;
						if (pos >= posFrom && pos <= posTo)
						{
							if (index < count && pos >= next.Position)
							{
								do
								{
									index++;
									current = next;
									if (index >= count)
									{
										break;
									}
									next = stops[index];
								}
								while (pos >= next.Position);
								span = next.Position - current.Position;
								if (span != 0f)
								{
									span = 1f / span;
								}
							}

							int argb;
							if (falloff == C1GaugeValueColorFalloff.None || span == 0f)
							{
								argb = current.Argb;
							}
							else
							{
								argb = current.Blend((pos - current.Position) * span, next, falloff);
							}

							pos -= posFrom;
							int k = (int)(pos * slope1 + edge1);
							int end = (int)(pos * slope2 + edge2);
							int offset = k * w + col;
							while (k < end)
							{
								k++;
								pixels[offset] = argb;
								offset += w;
							}
						}
					}
					GaugeHelper.DrawPixels(targetGraphics, pixels, left, top, w, h);
				}
			}
			else
			{
				// Negative horizontal extent: columns are visited from right to left, for the same
				// stop-order reason as the reversed vertical case.
				int left = (int)(startPos + extent - 0.5);
				int right = (int)(startPos + 0.5);
				int top = (int)((from <= to ? from : to) - 0.5);
				int bottom = (int)((width2 >= width ? width2 : width) + 1.0);
				int w = right - left;
				int h = bottom - top;
				if (w > 0 && h > 0)
				{
					int[] pixels = new int[w * h];
					edge1 -= top;
					edge2 -= top;
					for (int col = w - 1; col >= 0; col--)
					{
						float pos = left + col;
						if (pos >= posTo && pos <= posFrom)
						{
							if (index < count && pos <= next.Position)
							{
								do
								{
									index++;
									current = next;
									if (index >= count)
									{
										break;
									}
									next = stops[index];
								}
								while (pos <= next.Position);
								span = next.Position - current.Position;
								if (span != 0f)
								{
									span = 1f / span;
								}
							}

							int argb;
							if (falloff == C1GaugeValueColorFalloff.None || span == 0f)
							{
								argb = current.Argb;
							}
							else
							{
								argb = current.Blend((pos - current.Position) * span, next, falloff);
							}

							pos -= posFrom;
							int k = (int)(pos * slope1 + edge1);
							int end = (int)(pos * slope2 + edge2);
							int offset = k * w + col;
							while (k < end)
							{
								k++;
								pixels[offset] = argb;
								offset += w;
							}
						}
					}
					GaugeHelper.DrawPixels(targetGraphics, pixels, left, top, w, h);
				}
			}

			// Draws the high-resolution image back into rect with bilinear filtering, then
			// restores the caller's interpolation mode.
			if (image != null)
			{
				targetGraphics.Dispose();
				RectangleF srcRect = new RectangleF(0f, 0f, (float)image.Width, (float)image.Height);
				InterpolationMode interpolationMode = graphics.InterpolationMode;
				graphics.InterpolationMode = (this.m_antiAliasing == C1GaugeRangeAntiAliasing.LowQuality) ? InterpolationMode.Bilinear : InterpolationMode.HighQualityBilinear;
				graphics.DrawImage(image, rect, srcRect, GraphicsUnit.Pixel);
				graphics.InterpolationMode = interpolationMode;
				image.Dispose();
			}
			// This overload keeps its stops in a local array; clearing m_colors means no stops
			// stay held between paints.
			this.m_colors = null;
		}

		/// <summary>
		/// Builds a ring-shaped band from GetOutsidePoints curves around the pointer center, with
		/// inner and outer radii varying linearly across the range's sweep. Returns early when the
		/// range values are unavailable, the range is empty or the scale has zero span.
		/// </summary>
		private void PaintCircularRange(Graphics graphics, RadialPointer pointer, bool isShadow, ref HitRegion region)
		{
			double startVal;
			double endVal;
			double minVal;
			double maxVal;
			if (!this.TryGetRange(out startVal, out endVal, out minVal, out maxVal) || startVal == endVal || minVal == maxVal)
			{
				return;
			}
			double from;
			double to;
			this.GetScaledPointer(out from, out to, pointer.Thickness);
			double width = this.GetWidth();
			double width2 = this.GetBehavior();
			if (double.IsNaN(width2))
			{
				width2 = width;
			}
			// Radial widths scale with the pointer thickness, not its length.
			width *= pointer.Thickness;
			width2 *= pointer.Thickness;
			// Same end interpolation as the linear painter: to is taken from the original from
			// before from moves.
			double ratio = this.GetOwnerGauge().ValueToFraction(endVal, minVal, maxVal);
			double locationDiff = to - from;
			double widthDiff = width2 - width;
			to = (locationDiff * ratio) + from;
			width2 = (widthDiff * ratio) + width;
			ratio = this.GetOwnerGauge().ValueToFraction(startVal, minVal, maxVal);
			from += locationDiff * ratio;
			width += widthDiff * ratio;
			// In moves the band inward by its full width and Center by half its width; any other
			// alignment leaves the location as the band's inner edge.
			if (this.GetAlignment() == C1GaugeAlignment.In)
			{
				from -= width;
				to -= width2;
			}
			else if (this.GetAlignment() == C1GaugeAlignment.Center)
			{
				from -= width * 0.5;
				to -= width2 * 0.5;
			}
			from += this.GetAlignmentOffset();
			to += this.GetAlignmentOffset();
			// A band that reaches past the center is trimmed: the part below radius 0 is taken off
			// the width. Example: from -5 with width 12 gives from 0 and width 7; from -15 gives
			// width 0.
			if (from < 0.0)
			{
				width += from;
				from = 0.0;
				if (width < 0.0)
				{
					width = 0.0;
				}
			}
			if (to < 0.0)
			{
				width2 += to;
				to = 0.0;
				if (width2 < 0.0)
				{
					width2 = 0.0;
				}
			}
			startVal = this.GetOwnerGauge().ValueToFraction(startVal);
			endVal = this.GetOwnerGauge().ValueToFraction(endVal);
			// Angles are in degrees: the range starts startFrac of the way along the sweep and
			// covers (endFrac - startFrac) of it. Example: start 135, sweep 270 and fractions 0.2
			// and 0.5 give start 189 and sweep 81.
			double startAngle = pointer.StartAngle;
			double sweepAngle = pointer.SweepAngle;
			startAngle += sweepAngle * startVal;
			sweepAngle *= (endVal - startVal);
			PointF[] outsidePoints = GetOutsidePoints(pointer, startAngle, sweepAngle, from, to);
			PointF[] insidePoints = null;
			// The inner-edge curve is built only when some width is positive. It runs one pixel
			// beyond from + width and is reversed so the path continues back toward the start.
			// Radial lines join the two curves only at ends that have width.
			bool hasWidth = width > 0.0;
			bool hasWidth2 = width2 > 0.0;
			if (hasWidth || hasWidth2)
			{
				insidePoints = GetOutsidePoints(pointer, startAngle, sweepAngle, ((from + width) + 1.0), ((to + width2) + 1.0));
				Array.Reverse(insidePoints);
			}
			GraphicsPath gp = new GraphicsPath();
			gp.AddCurve(outsidePoints);
			if (hasWidth2)
			{
				gp.AddLine(outsidePoints[outsidePoints.Length - 1], insidePoints[0]);
			}
			if (insidePoints != null)
			{
				gp.AddCurve(insidePoints);
			}
			if (hasWidth)
			{
				gp.AddLine(insidePoints[insidePoints.Length - 1], outsidePoints[0]);
			}
			// The shadow is the same path filled in the shadow color at the shadow offset; it
			// records no hit region.
			if (isShadow)
			{
				Brush brush = new SolidBrush(this.GetShadow().ComputedColor);
				graphics.TranslateTransform((float)this.GetShadow().ComputedOffsetX, (float)this.GetShadow().ComputedOffsetY);
				graphics.FillPath(brush, gp);
				graphics.ResetTransform();
				brush.Dispose();
			}
			else
			{
				List<ValueColor> colors = null;
				ValueColorCollection valueColors;
				if (this.GetFilling().GetBrushType() == C1GaugeBrushType.SolidColor)
				{
					this.m_colorFalloff = this.GetEffectiveColorFalloff(out valueColors);
					colors = valueColors.GetSortedColors(this);
				}
				if (colors != null && colors.Count > 0)
				{
					this.PaintByColors(graphics, pointer, colors, startAngle, sweepAngle, from, to, width, width2, gp.GetBounds());
				}
				else
				{
					// Other fills use a square brush rectangle centered on the pointer, with the
					// larger outer radius as its half-size.
					DoubleRectangle rect = new DoubleRectangle();
					double outerRadius = Math.Max((from + width), (to + width2));
					rect.X = pointer.PointerX - outerRadius;
					rect.Y = pointer.PointerY - outerRadius;
					rect.Width = outerRadius + outerRadius;
					rect.Height = rect.Width;
					Brush fillBrush = this.GetFilling().CreateBrush(rect);
					if (fillBrush != null)
					{
						graphics.FillPath(fillBrush, gp);
						fillBrush.Dispose();
					}
				}
				// The border pen is sized from the pointer thickness; when CreatePen returns null,
				// no border is drawn.
				Pen pen = this.GetBorder().CreatePen(pointer.Thickness);
				if (pen != null)
				{
					graphics.DrawPath(pen, gp);
					pen.Dispose();
				}
				Region pathRegion = new Region(gp);
				region = new HitRegion(this);
				region.Union(pathRegion);
				pathRegion.Dispose();
			}
			gp.Dispose();
		}

		/// <summary>
		/// Returns count + 1 points along a spiral from startAngle to startAngle + diffAngle
		/// (degrees), with the radius moving linearly from startRadius to endRadius. count is three
		/// per whole 15 degrees of sweep, at least 9. The int cast happens before the division, so
		/// 100 degrees gives 100 / 15 = 6, count 18 and 19 points.
		/// </summary>
		private static PointF[] GetOutsidePoints(RadialPointer pointer, double startAngle, 
			double diffAngle, double startRadius, double endRadius)
		{
			List<PointF> points = new List<PointF>();
			int count = (int)diffAngle / 15 * 3;
			if (count < 0)
			{
				count *= -1; //reverse case
			}
			if (count < 9)
			{
				count = 9;
			}
			double x = (Math.Cos(startAngle * c_kToRAD) * startRadius) + pointer.PointerX;
			double y = (Math.Sin(startAngle * c_kToRAD) * startRadius) + pointer.PointerY;
			points.Add(new PointF((float)x, (float)y));
			for (int i = 0; i < count; i++)
			{
				double part = ((double)(i + 1)) / ((double)count);
				double radius = ((endRadius - startRadius) * part) + startRadius;
				double angle = ((diffAngle * part) + startAngle) * c_kToRAD;
				x = (Math.Cos(angle) * radius) + pointer.PointerX;
				y = (Math.Sin(angle) * radius) + pointer.PointerY;
				points.Add(new PointF((float)x, (float)y));
			}
			return points.ToArray();
		}

		/// <summary>
		/// Rasterizes the ring-shaped band for value colors. It turns the band into polar form,
		/// splits its angle interval into octants and, for each octant, has GetFromTo fill the
		/// slice table and the matching Draw method paint the pixels of that octant's bounding box.
		/// </summary>
		private void PaintByColors(
			Graphics graphics, RadialPointer pointer, List<ValueColor> colors, 
			double startAngle, double sweepAngle, double from, double to, double width, double width2, RectangleF rect)
		{
			rect.Inflate(1f, 1f);
			// The scale's start and sweep, in radians, place the color stops.
			double scaleStart = pointer.StartAngle * c_kToRAD;
			double scaleSweep = pointer.SweepAngle * c_kToRAD;
			width += Math.Sign(width) * 0.5;
			width2 += Math.Sign(width2) * 0.5;
			Bitmap image = null;
			Graphics targetGraphics = graphics;
			// Without anti-aliasing the center is the pointer's own; with it, radii and the center
			// are shifted and scaled into bitmap coordinates, as in the linear overload.
			if (this.m_antiAliasing == C1GaugeRangeAntiAliasing.None)
			{
				this.m_center = new PointF((float)pointer.PointerX, (float)pointer.PointerY);
			}
			else
			{
				float scale = (this.m_antiAliasing == C1GaugeRangeAntiAliasing.LowQuality) ? 2f : 4f;
				width *= scale;
				from *= scale;
				width2 *= scale;
				to *= scale;
				this.m_center = new PointF((((float)pointer.PointerX) - rect.X) * scale, (((float)pointer.PointerY) - rect.Y) * scale);
				image = new Bitmap((int)((rect.Width * scale) + 0.5f), (int)((rect.Height * scale) + 0.5f), PixelFormat.Format32bppPArgb);
				image.SetResolution(graphics.DpiX, graphics.DpiY);
				targetGraphics = Graphics.FromImage(image);
			}
			this.m_colors = new ColorInterpolator[colors.Count];
			for (int i = 0; i < colors.Count; i++)
			{
				ValueColor color = colors[i];
				float pos = (float)(this.GetOwnerGauge().ValueToFraction(color.LayoutOffset) * scaleSweep + scaleStart);
				this.m_colors[i] = new ColorInterpolator(color.ResolvedColor, pos);
			}

			this.m_samples = new PixelSample[c_bmpSize];
			// width and width2 become the outer radii at the two ends of the band.
			width += from;
			width2 += to;
			float angleA = (float)(startAngle * c_kToRAD);
			float angleB = (float)((startAngle + sweepAngle) * c_kToRAD);

			this.m_angleStart = angleA;
			this.m_innerStart = (float)from;
			this.m_outerStart = (float)width;
			this.m_innerSlope = 0f;
			// m_outerSlope holds the angle span only briefly; dividing by it turns both slopes
			// into radius change per radian. Example: from 100 and to 120 across pi/2 give
			// m_innerSlope = 20 / 1.5708, about 12.73. A zero span leaves both slopes at 0.
			this.m_outerSlope = angleB - angleA;
			if (this.m_outerSlope != 0f)
			{
				this.m_innerSlope = (float)(to - from) / this.m_outerSlope;
				this.m_outerSlope = (float)(width2 - width) / this.m_outerSlope;
			}
			// Octants are always visited in order of increasing angle, so a negative sweep swaps
			// the two ends and sets m_reverse.
			if (angleA < angleB)
			{
				this.m_reverse = false;
			}
			else
			{
				this.m_reverse = true;
				float tmp = angleA;
				angleA = angleB;
				angleB = tmp;
			}

			// Octant numbers of the two ends. The int cast truncates toward zero, so negative
			// angles are moved down one octant; for example angleA = -0.5 rad first gives 0, then
			// -1.
			int first = (int)(angleA / c_pi_4);
			int last = (int)(angleB / c_pi_4);
			if (angleA - c_pi_4 * first < 0f) first--;
			if (angleB - c_pi_4 * last < 0f) last--;

			// Splits the first octant number into whole turns (angleK, a multiple of 2pi) and an
			// octant from 0 to 7. For first = -1, first / 8 is 0 and first % 8 is -1, so angleK
			// becomes -2pi and octant becomes 7, the 315 to 360 degree octant one turn back.
			int octant = first / 8;
			float angleK = c_pi2 * octant;
			octant = first % 8;
			if (octant < 0) { angleK -= c_pi2; octant += 8; }

			for (int i = first; i <= last; i++)
			{
				// Clips the octant's own 45-degree interval to the band's angles.
				float angleF = m_angles45[octant] + angleK;
				float angleT = m_angles45[octant + 1] + angleK;
				if (angleF < angleA) angleF = angleA;
				if (angleT > angleB) angleT = angleB;
				// Each octant has its own pixel walk because the tangent lookup uses y/x in some
				// octants and x/y in others, with different signs.
				switch (octant)
				{
					case 0: this.Draw00(targetGraphics, angleK, angleF, angleT); break;
					case 1: this.Draw45(targetGraphics, angleK, angleF, angleT); break;
					case 2: this.Draw90(targetGraphics, angleK, angleF, angleT); break;
					case 3: this.Draw135(targetGraphics, angleK, angleF, angleT); break;
					case 4: this.Draw180(targetGraphics, angleK, angleF, angleT); break;
					case 5: this.Draw225(targetGraphics, angleK, angleF, angleT); break;
					case 6: this.Draw270(targetGraphics, angleK, angleF, angleT); break;
					case 7: this.Draw315(targetGraphics, angleK, angleF, angleT); break;
				}
				octant++;
				if (octant == 8)
				{
					angleK += c_pi2;
					octant = 0;
				}
			}
			if (image != null)
			{
				targetGraphics.Dispose();
				RectangleF srcRect = new RectangleF(0f, 0f, (float)image.Width, (float)image.Height);
				InterpolationMode interpolationMode = graphics.InterpolationMode;
				graphics.InterpolationMode = (this.m_antiAliasing == C1GaugeRangeAntiAliasing.LowQuality) ? InterpolationMode.Bilinear : InterpolationMode.HighQualityBilinear;
				graphics.DrawImage(image, rect, srcRect, GraphicsUnit.Pixel);
				graphics.InterpolationMode = interpolationMode;
				image.Dispose();
			}
			this.m_colors = null;
			this.m_samples = null;
		}

		/// <summary>
		/// Paints the pixels between 0 and 45 degrees, where dx &gt;= dy &gt;= 0 from the center
		/// with y pointing down. After GetFromTo, t and b are the smallest inner and largest outer
		/// radius, which bound the sector's box. Each pixel's slice is floor(450 * dy / dx),
		/// matching m_at90's midpoints (dx 10 and dy 3 give slice 135), and the pixel takes the
		/// slice color when its squared distance lies between the slice's squared radii.
		/// </summary>
		private void Draw00(Graphics graphics, float angleK, float angleF, float angleT)
		{
			float t;
			float b;
			if (!this.GetFromTo(true, angleK, angleF, angleT, out t, out b))
			{
				return;
			}

			// The left edge uses the far angle with the inner radius and the right edge the near
			// angle with the outer radius, padded out to whole pixels; the box is then kept on the
			// octant's side of the center.
			int x = (int)(System.Math.Cos(angleT) * t + this.m_center.X - 0.5);
			int y = (int)(System.Math.Sin(angleF) * t + this.m_center.Y - 0.5);
			int p = (int)(System.Math.Cos(angleF) * b + this.m_center.X + 1);
			int q = (int)(System.Math.Sin(angleT) * b + this.m_center.Y + 1);

			while (x - this.m_center.X < c_eps) x++;
			while (y - this.m_center.Y < 0f) y++;

			// p and q change from right and bottom coordinates into the box's width and height.
			p -= (x - 1);
			q -= (y - 1);
			if (p <= 0 || q <= 0)
				return;

			int length = p * q;
			PixelSample[] samples = this.m_samples;
			int[] pixels = new int[length];
			float tmpX = (float)(x - this.m_center.X);
			float tmpY = (float)(y - this.m_center.Y);
			int i = 0;
			int k = 0;
			while (i < length)
			{
				k += p;
				float mY = tmpY * 450f;
				float mX = tmpX;
				float rY2 = tmpY * tmpY;
				while (i < k)
				{
					// A slice of 450 or more means the pixel lies beyond 45 degrees and belongs to
					// the next octant.
					int tg = (int)(mY / mX);
					if (tg < 450)
					{
						PixelSample sample = samples[tg];
						float v2 = (mX * mX) + rY2;
						// Reset slices hold -1, so they never match and their pixels stay 0.
						if (v2 <= sample.outerRadiusSquared && v2 >= sample.innerRadiusSquared)
						{
							pixels[i] = sample.color;
						}
					}
					i++;
					mX += 1f;
				}
				tmpY += 1f;
			}
			GaugeHelper.DrawPixels(graphics, pixels, x, y, p, q);
		}

		/// <summary>
		/// Paints 45 to 90 degrees, where dy &gt;= dx. GetFromTo reads m_at90 backwards from pi/2,
		/// and a pixel's slice is 450 - 450 * dx / dy. Pixels with dx &gt; dy belong to Draw00 and
		/// are skipped.
		/// </summary>
		private void Draw45(Graphics graphics, float angleK, float angleF, float angleT)
		{
			float t;
			float b;
			if (!this.GetFromTo(false, angleK + c_pi_2, angleF, angleT, out t, out b))
			{
				return;
			}

			int x = (int)(System.Math.Cos(angleT) * t + this.m_center.X - 0.5);
			int y = (int)(System.Math.Sin(angleF) * t + this.m_center.Y - 0.5);
			int p = (int)(System.Math.Cos(angleF) * b + this.m_center.X + 1);
			int q = (int)(System.Math.Sin(angleT) * b + this.m_center.Y + 1);

			while (x - this.m_center.X < 0f) x++;
			while (y - this.m_center.Y < c_eps) y++;

			p -= (x - 1);
			q -= (y - 1);
			if (p <= 0 || q <= 0)
				return;

			int length = p * q;
			PixelSample[] samples = this.m_samples;
			int[] pixels = new int[length];
			float tmpX = (float)(x - this.m_center.X);
			float tmpY = (float)(y - this.m_center.Y);
			int i = 0;
			int k = 0;
			while (i < length)
			{
				k += p;
				float mY = 450f / tmpY;
				float mX = tmpX;
				float rY2 = tmpY * tmpY;
				while (i < k)
				{
					if (mX <= tmpY)
					{
						int tg = (int)(450f - mX * mY);
						if (tg < 450)
						{
							PixelSample sample = samples[tg];
							float v2 = (mX * mX) + rY2;
							if (v2 <= sample.outerRadiusSquared && v2 >= sample.innerRadiusSquared)
							{
								pixels[i] = sample.color;
							}
						}
					}
					i++;
					mX += 1f;
				}
				tmpY += 1f;
			}
			GaugeHelper.DrawPixels(graphics, pixels, x, y, p, q);
		}

		/// <summary>
		/// Paints 90 to 135 degrees. dx is negative here, so distances are measured leftward
		/// (center.X - x) and shrink as the column moves right; the slice is 450 * |dx| / dy.
		/// </summary>
		private void Draw90(Graphics graphics, float angleK, float angleF, float angleT)
		{
			float t;
			float b;
			if (!this.GetFromTo(true, angleK + c_pi_2, angleF, angleT, out t, out b))
			{
				return;
			}

			int x = (int)(System.Math.Cos(angleT) * b + this.m_center.X - 0.5);
			int y = (int)(System.Math.Sin(angleT) * t + this.m_center.Y - 0.5);
			int p = (int)(System.Math.Cos(angleF) * t + this.m_center.X + 1);
			int q = (int)(System.Math.Sin(angleF) * b + this.m_center.Y + 1);

			while (this.m_center.X - p < 0f) p--;
			while (y - this.m_center.Y < c_eps) y++;

			p -= (x - 1);
			q -= (y - 1);
			if (p <= 0 || q <= 0)
				return;

			int length = p * q;
			PixelSample[] samples = this.m_samples;
			int[] pixels = new int[length];
			float tmpX = (float)(this.m_center.X - x);
			float tmpY = (float)(y - this.m_center.Y);
			int i = 0;
			int k = 0;
			while (i < length)
			{
				k += p;
				float mY = 450f / tmpY;
				float mX = tmpX;
				float rY2 = tmpY * tmpY;
				while (i < k)
				{
					int tg = (int)(mX * mY);
					if (tg < 450)
					{
						PixelSample sample = samples[tg];
						float v2 = (mX * mX) + rY2;
						if (v2 <= sample.outerRadiusSquared && v2 >= sample.innerRadiusSquared)
						{
							pixels[i] = sample.color;
						}
					}
					i++;
					mX -= 1f;
				}
				tmpY += 1f;
			}
			GaugeHelper.DrawPixels(graphics, pixels, x, y, p, q);
		}

		/// <summary>
		/// Paints 135 to 180 degrees, where |dx| &gt;= dy; the slice counts back from 450 using dy
		/// / |dx|, and pixels nearer the vertical are skipped.
		/// </summary>
		private void Draw135(Graphics graphics, float angleK, float angleF, float angleT)
		{
			float t;
			float b;
			if (!this.GetFromTo(false, angleK + c_pi, angleF, angleT, out t, out b))
			{
				return;
			}

			int x = (int)(System.Math.Cos(angleT) * b + this.m_center.X - 0.5);
			int y = (int)(System.Math.Sin(angleT) * t + this.m_center.Y - 0.5);
			int p = (int)(System.Math.Cos(angleF) * t + this.m_center.X + 1);
			int q = (int)(System.Math.Sin(angleF) * b + this.m_center.Y + 1);

			while (this.m_center.X - p < c_eps) p--;
			while (y - this.m_center.Y < 0f) y++;

			p -= (x - 1);
			q -= (y - 1);
			if (p <= 0 || q <= 0)
				return;

			int length = p * q;
			PixelSample[] samples = this.m_samples;
			int[] pixels = new int[length];
			float tmpX = (float)(this.m_center.X - x);
			float tmpY = (float)(y - this.m_center.Y);
			int i = 0;
			int k = 0;
			while (i < length)
			{
				k += p;
				float mY = tmpY * 450f;
				float mX = tmpX;
				float rY2 = tmpY * tmpY;
				while (i < k)
				{
					if (tmpY <= mX)
					{
						int tg = (int)(450f - mY / mX);
						if (tg < 450)
						{
							PixelSample sample = samples[tg];
							float v2 = (mX * mX) + rY2;
							if (v2 <= sample.outerRadiusSquared && v2 >= sample.innerRadiusSquared)
							{
								pixels[i] = sample.color;
							}
						}
					}
					i++;
					mX -= 1f;
				}
				tmpY += 1f;
			}
			GaugeHelper.DrawPixels(graphics, pixels, x, y, p, q);
		}

		/// <summary>
		/// Paints 180 to 225 degrees, above and left of the center. Both distances are measured
		/// from the center and shrink across the box; the slice is 450 * |dy| / |dx|.
		/// </summary>
		private void Draw180(Graphics graphics, float angleK, float angleF, float angleT)
		{
			float t;
			float b;
			if (!this.GetFromTo(true, angleK + c_pi, angleF, angleT, out t, out b))
			{
				return;
			}

			int x = (int)(System.Math.Cos(angleF) * b + this.m_center.X - 0.5);
			int y = (int)(System.Math.Sin(angleT) * b + this.m_center.Y - 0.5);
			int p = (int)(System.Math.Cos(angleT) * t + this.m_center.X + 1);
			int q = (int)(System.Math.Sin(angleF) * t + this.m_center.Y + 1);

			while (this.m_center.X - p < c_eps) p--;
			while (this.m_center.Y - q < 0.0f) q--;

			p -= (x - 1);
			q -= (y - 1);
			if (p <= 0 || q <= 0)
				return;

			int length = p * q;
			PixelSample[] samples = this.m_samples;
			int[] pixels = new int[length];
			float tmpX = (float)(this.m_center.X - x);
			float tmpY = (float)(this.m_center.Y - y);
			int i = 0;
			int k = 0;
			while (i < length)
			{
				k += p;
				float mY = tmpY * 450f;
				float mX = tmpX;
				float rY2 = tmpY * tmpY;
				while (i < k)
				{
					int tg = (int)(mY / mX);
					if (tg < 450)
					{
						PixelSample sample = samples[tg];
						float v2 = (mX * mX) + rY2;
						if (v2 <= sample.outerRadiusSquared && v2 >= sample.innerRadiusSquared)
						{
							pixels[i] = sample.color;
						}
					}
					i++;
					mX -= 1f;
				}
				tmpY -= 1f;
			}
			GaugeHelper.DrawPixels(graphics, pixels, x, y, p, q);
		}

		/// <summary>
		/// Paints 225 to 270 degrees, above and left of the center and nearer the vertical. The
		/// slice is 450 - 450 * |dx| / |dy|, and pixels with |dx| &gt; |dy| are skipped.
		/// </summary>
		private void Draw225(Graphics graphics, float angleK, float angleF, float angleT)
		{
			float t;
			float b;
			if (!this.GetFromTo(false, angleK + c_pi3_2, angleF, angleT, out t, out b))
			{
				return;
			}

			int x = (int)(System.Math.Cos(angleF) * b + this.m_center.X - 0.5);
			int y = (int)(System.Math.Sin(angleT) * b + this.m_center.Y - 0.5);
			int p = (int)(System.Math.Cos(angleT) * t + this.m_center.X + 1);
			int q = (int)(System.Math.Sin(angleF) * t + this.m_center.Y + 1);

			while (this.m_center.X - p < 0f) p--;
			while (this.m_center.Y - q < c_eps) q--;

			p -= (x - 1);
			q -= (y - 1);
			if (p <= 0 || q <= 0)
				return;

			int length = p * q;
			PixelSample[] samples = this.m_samples;
			int[] pixels = new int[length];
			float tmpX = (float)(this.m_center.X - x);
			float tmpY = (float)(this.m_center.Y - y);
			int i = 0;
			int k = 0;
			while (i < length)
			{
				k += p;
				float mY = 450f / tmpY;
				float mX = tmpX;
				float rY2 = tmpY * tmpY;
				while (i < k)
				{
					if (mX <= tmpY)
					{
						int tg = (int)(450f - mX * mY);
						if (tg < 450)
						{
							PixelSample sample = samples[tg];
							float v2 = (mX * mX) + rY2;
							if (v2 <= sample.outerRadiusSquared && v2 >= sample.innerRadiusSquared)
							{
								pixels[i] = sample.color;
							}
						}
					}
					i++;
					mX -= 1f;
				}
				tmpY -= 1f;
			}

			GaugeHelper.DrawPixels(graphics, pixels, x, y, p, q);
		}

		/// <summary>
		/// Paints 270 to 315 degrees, above and right of the center, with the slice angle measured
		/// from the vertical: 450 * dx / |dy|.
		/// </summary>
		private void Draw270(Graphics graphics, float angleK, float angleF, float angleT)
		{
			float t;
			float b;
			if (!this.GetFromTo(true, angleK + c_pi3_2, angleF, angleT, out t, out b))
			{
				return;
			}

			int x = (int)(System.Math.Cos(angleF) * t + this.m_center.X - 0.5);
			int y = (int)(System.Math.Sin(angleF) * b + this.m_center.Y - 0.5);
			int p = (int)(System.Math.Cos(angleT) * b + this.m_center.X + 1);
			int q = (int)(System.Math.Sin(angleT) * t + this.m_center.Y + 1);

			while (x - this.m_center.X < 0f) x++;
			while (this.m_center.Y - q < c_eps) q--;

			p -= (x - 1);
			q -= (y - 1);
			if (p <= 0 || q <= 0)
				return;

			int length = p * q;
			PixelSample[] samples = this.m_samples;
			int[] pixels = new int[length];
			float tmpX = (float)(x - this.m_center.X);
			float tmpY = (float)(this.m_center.Y - y);
			int i = 0;
			int k = 0;
			while (i < length)
			{
				k += p;
				float mY = 450f / tmpY;
				float mX = tmpX;
				float rY2 = tmpY * tmpY;
				while (i < k)
				{
					int tg = (int)(mX * mY);
					if (tg < 450)
					{
						PixelSample sample = samples[tg];
						float v2 = (mX * mX) + rY2;
						if (v2 <= sample.outerRadiusSquared && v2 >= sample.innerRadiusSquared)
						{
							pixels[i] = sample.color;
						}
					}
					i++;
					mX += 1f;
				}
				tmpY -= 1f;
			}
			GaugeHelper.DrawPixels(graphics, pixels, x, y, p, q);
		}

		/// <summary>
		/// Paints 315 to 360 degrees, where dx &gt;= |dy|; the slice is 450 - 450 * |dy| / dx, and
		/// pixels nearer the vertical are skipped.
		/// </summary>
		private void Draw315(Graphics graphics, float angleK, float angleF, float angleT)
		{
			float t;
			float b;
			if (!this.GetFromTo(false, angleK + c_pi2, angleF, angleT, out t, out b))
			{
				return;
			}

			int x = (int)(System.Math.Cos(angleF) * t + this.m_center.X - 0.5);
			int y = (int)(System.Math.Sin(angleF) * b + this.m_center.Y - 0.5);
			int p = (int)(System.Math.Cos(angleT) * b + this.m_center.X + 1);
			int q = (int)(System.Math.Sin(angleT) * t + this.m_center.Y + 1);

			while (x - this.m_center.X < c_eps) x++;
			while (this.m_center.Y - q < 0f) q--;

			p -= (x - 1);
			q -= (y - 1);
			if (p <= 0 || q <= 0)
				return;

			int length = p * q;
			PixelSample[] samples = this.m_samples;
			int[] pixels = new int[length];
			float tmpX = (float)(x - this.m_center.X);
			float tmpY = (float)(this.m_center.Y - y);
			int i = 0;
			int k = 0;
			while (i < length)
			{
				k += p;
				float mY = tmpY * 450f;
				float mX = tmpX;
				float rY2 = tmpY * tmpY;
				while (i < k)
				{
					if (tmpY <= mX)
					{
						int tg = (int)(450f - mY / mX);
						if (tg < 450)
						{
							PixelSample sample = samples[tg];
							float v2 = (mX * mX) + rY2;
							if (v2 <= sample.outerRadiusSquared && v2 >= sample.innerRadiusSquared)
							{
								pixels[i] = sample.color;
							}
						}
					}
					i++;
					mX += 1f;
				}
				tmpY -= 1f;
			}
			GaugeHelper.DrawPixels(graphics, pixels, x, y, p, q);
		}

		/// <summary>
		/// Fills m_samples for one octant. Slice i's angle is angleAt + m_at90[i] when getAngle is
		/// true, or angleAt - m_at90[449 - i] otherwise. Slices outside [from, to] are reset; the
		/// rest get a color from the stop walk and squared radii from the polar band fields.
		/// Returns whether any slice was in range, with from1 and to1 the extreme radii at the
		/// first and last in-range slices; the radii are linear in angle, so the extremes lie
		/// there.
		/// </summary>
		private bool GetFromTo(bool getAngle, float angleAt, float from, float to, out float from1, out float to1)
		{
			float firstInner = 0f;
			float lastInner = 0f;
			float firstOuter = 0f;
			float lastOuter = 0f;
			int colorIndex = 0;
			int length = this.m_colors.Length;
			ColorInterpolator color = this.m_colors[0];
			ColorInterpolator color2 = color;
			PixelSample sample;
			sample = default(PixelSample);
			float span = 0f;
			bool reverse = this.m_reverse;
			bool found = false;
			int index;
			int step;
			// Slices are visited in the direction the stops run: increasing angle normally and
			// decreasing when m_reverse is set, so the stop walk only ever moves forward.
			if (!reverse)
			{
				index = 0;
				step = 1;
			}
			else
			{
				index = c_bmpSize - 1;
				step = -1;
			}
			C1GaugeValueColorFalloff colorFalloff = this.m_colorFalloff;
			while ((index >= 0) && (index < c_bmpSize))
			{
				float angle = getAngle ? (angleAt + m_at90[index]) : (angleAt - m_at90[c_bmpSize - 1 - index]);
				if ((angle < from) || (angle > to))
				{
					sample.Reset();
				}
				else
				{
					// Stop state restarts at the first stop on every call, so each octant walks
					// the stops from the beginning.
					if (colorIndex < length)
					{
						if (!reverse)
						{
							if (angle >= color2.Position)
							{
								do
								{
									colorIndex++;
									color = color2;
									if (colorIndex >= length)
									{
										break;
									}
									color2 = this.m_colors[colorIndex];
								}
								while (angle >= color2.Position);
								span = color2.Position - color.Position;
								if (span != 0f)
								{
									span = 1f / span;
								}
							}
						}
						else if (angle <= color2.Position)
						{
							do
							{
								colorIndex++;
								color = color2;
								if (colorIndex >= length)
								{
									break;
								}
								color2 = this.m_colors[colorIndex];
							}
							while (angle <= color2.Position);
							span = color2.Position - color.Position;
							if (span != 0f)
							{
								span = 1f / span;
							}
						}
					}
					if ((colorFalloff == C1GaugeValueColorFalloff.None) || (span == 0f))
					{
						sample.color = color.Argb;
					}
					else
					{
						sample.color = color.Blend((angle - color.Position) * span, color2, colorFalloff);
					}
					// Radii come from the band's polar form, measured from m_angleStart.
					angle -= this.m_angleStart;
					float inner = (this.m_innerSlope * angle) + this.m_innerStart;
					float outer = (this.m_outerSlope * angle) + this.m_outerStart;
					sample.innerRadiusSquared = inner * inner;
					sample.outerRadiusSquared = outer * outer;
					if (!found)
					{
						found = true;
						firstInner = inner;
						firstOuter = outer;
					}
					lastInner = inner;
					lastOuter = outer;
				}
				// Every slice is written, so no entry from a previous octant survives.
				this.m_samples[index] = sample;
				index += step;
			}
			from1 = (lastInner < firstInner) ? lastInner : firstInner;
			to1 = (firstOuter > lastOuter) ? firstOuter : lastOuter;
			return found;
		}
		#endregion

		/// <summary>
		/// Per-slice entry: the color of the slice and the squared radii a pixel's distance must
		/// fall between to take that color.
		/// </summary>
		private struct PixelSample
		{
			internal float innerRadiusSquared;
			internal float outerRadiusSquared;
			internal int color;

			/// <summary>
			/// Radii of -1 let no pixel match, since squared distances are never negative, and the
			/// color is cleared to 0.
			/// </summary>
			internal void Reset()
			{
				innerRadiusSquared = -1f;
				outerRadiusSquared = -1f;
				color = 0;
			}
		}
	}
}
