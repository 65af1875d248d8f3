/*
 * Defines a linear gauge that keeps an orientation plus axis and base placement ratios, saves them
 * to XML attributes and loads them back, and draws value pointers along a straight scale. The
 * geometry comes from a LinearPointer built in CreateGeometry. PointToValue and
 * PointToValueClamped turn mouse positions into fractions along that geometry. Draw turns a
 * pointer's displayed value, or its off position, into a spot on the axis. It renders the pointer
 * either as an image map or as a custom path under a translate-and-rotate transform, then adds the
 * drawn area to the container's bitmap cache as a hit region. Every public setter invalidates only
 * when the stored value actually changes.
 */
using System;
using System.Xml;
using C1.Win.C1Gauge;

namespace C1.Win.C1Gauge
{
	/// <summary>
	/// A linear gauge's axis runs from AxisStart over AxisLength, given as ratios, and an optional
	/// off position can sit beyond the scale.
	/// </summary>
	[System.ComponentModel.Designer(typeof(Design.LinearGaugeDesigner))]
	public class C1LinearGauge : GaugeBase 
	{
		private C1GaugeOrientation orientation;
		private double axisLength = 0.9;
		private double axisStart = 0.05;
		private double baseOrigin = 0.09;
		private double baseFactor = 0.82;
		/// <summary>
		/// NaN means no off position is set, and a pointer without a displayed value is then
		/// hidden.
		/// </summary>
		private double offPosition = double.NaN;

		public C1LinearGauge()
		{
		}

		internal override string GetElementName()
		{
			return "linearGauge";
		}

		internal override void DeserializeXml(XmlNode parentNode)
		{
			base.DeserializeXml(parentNode);
			// If the orientation attribute is missing, it falls back to Horizontal. Enum.Parse
			// throws on a name that is not a C1GaugeOrientation member.
			string tmpOrientation = XmlAttributeHelper.ReadStringAttribute(parentNode, "orientation", string.Empty);
			if (tmpOrientation.Length > 0)
				this.Orientation = (C1GaugeOrientation)Enum.Parse(typeof(C1GaugeOrientation), tmpOrientation);
			else
				this.Orientation = C1GaugeOrientation.Horizontal;
			// The fallback values match the field initializers. Because the setters ignore NaN, a
			// NaN read here leaves the ratio unchanged, except for OffPosition.
			this.AxisStart = XmlAttributeHelper.ReadDoubleAttribute(parentNode, "axisStart", 0.05);
			this.AxisLength = XmlAttributeHelper.ReadDoubleAttribute(parentNode, "axisLength", 0.9);
			this.OffPosition = XmlAttributeHelper.ReadDoubleAttribute(parentNode, "offPosition", double.NaN);
			this.BaseOrigin = XmlAttributeHelper.ReadDoubleAttribute(parentNode, "baseOrigin", 0.09);
			this.BaseFactor = XmlAttributeHelper.ReadDoubleAttribute(parentNode, "baseFactor", 0.82);
		}

		internal override void WriteXml(XmlWriter writer)
		{
			base.WriteXml(writer);
			// Orientation is written only when it is not Horizontal, which matches the reader's
			// fallback for a missing attribute.
			if (Orientation != C1GaugeOrientation.Horizontal)
				writer.WriteAttributeString("orientation", Orientation.ToString());
			// Each call passes the same default value that the readers use for that attribute.
			XmlAttributeHelper.WriteDoubleAttribute(writer, "axisStart", AxisStart, 0.05);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "axisLength", AxisLength, 0.9);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "offPosition", OffPosition, double.NaN);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "baseOrigin", BaseOrigin, 0.09);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "baseFactor", BaseFactor, 0.82);
		}

		internal override void ReadXml(XmlNode parentNode)
		{
			base.ReadXml(parentNode);
			// This reads the same attributes, with the same defaults, as DeserializeXml.
			string tmpOrientation = XmlAttributeHelper.ReadStringAttribute(parentNode, "orientation", string.Empty);
			if (tmpOrientation.Length > 0)
				this.Orientation = (C1GaugeOrientation)Enum.Parse(typeof(C1GaugeOrientation), tmpOrientation);
			else
				this.Orientation = C1GaugeOrientation.Horizontal;
			this.AxisStart = XmlAttributeHelper.ReadDoubleAttribute(parentNode, "axisStart", 0.05);
			this.AxisLength = XmlAttributeHelper.ReadDoubleAttribute(parentNode, "axisLength", 0.9);
			this.OffPosition = XmlAttributeHelper.ReadDoubleAttribute(parentNode, "offPosition", double.NaN);
			this.BaseOrigin = XmlAttributeHelper.ReadDoubleAttribute(parentNode, "baseOrigin", 0.09);
			this.BaseFactor = XmlAttributeHelper.ReadDoubleAttribute(parentNode, "baseFactor", 0.82);
		}

		internal override void SerializeXml(XmlWriter writer)
		{
			base.SerializeXml(writer);
			if (Orientation != C1GaugeOrientation.Horizontal)
				writer.WriteAttributeString("orientation", Orientation.ToString());
			XmlAttributeHelper.WriteDoubleAttribute(writer, "axisStart", AxisStart, 0.05);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "axisLength", AxisLength, 0.9);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "offPosition", OffPosition, double.NaN);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "baseOrigin", BaseOrigin, 0.09);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "baseFactor", BaseFactor, 0.82);
		}

		internal override GaugeBase CreateInstance()
		{
			// When the gauge is sited, the instance is created through the designer host, so the
			// designer creates the new component. Otherwise it is constructed directly.
			if (Site != null)
			{
				System.ComponentModel.Design.IDesignerHost host =
					(System.ComponentModel.Design.IDesignerHost)Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost));
				if (host != null)
					return (LinearGauge)host.CreateComponent(typeof(LinearGauge));
			}
			return new LinearGauge();
		}

		internal override void CopyFrom(GaugeBase source)
		{
			base.CopyFrom(source);
			LinearGauge copySource = (LinearGauge)source;
			// The backing fields are assigned directly, skipping the setters, so copying does not
			// call Invalidate.
			this.orientation = copySource.orientation;
			this.axisStart = copySource.axisStart;
			this.axisLength = copySource.axisLength;
			this.offPosition = copySource.offPosition;
			this.baseOrigin = copySource.baseOrigin;
			this.baseFactor = copySource.baseFactor;
		}

		#region Version1-properties-with-Ratios

		public int Origin
		{
			get
			{
				// This value and the other Version1 properties are rounded from the current
				// geometry rather than stored.
				return (int)Math.Round(((LinearPointer)GetGeometry()).StartY);
			}
		}

		public int Length
		{
			get
			{
				return (int)Math.Round(((LinearPointer)GetGeometry()).Extent);
			}
		}

		public int Size
		{
			get
			{
				return (int)Math.Round(((LinearPointer)GetGeometry()).StartX);
			}
		}

		public int ScalePercent
		{
			get
			{
				// Thickness is scaled to a percentage, so a thickness of 0.25 gives 25.
				return (int)Math.Round(((LinearPointer)GetGeometry()).Thickness * 100);
			}
		}

		#endregion

		#region Version2-new-properties

		public C1GaugeOrientation Orientation
		{
			get
			{
				return orientation;
			}
			set
			{
				// The equality check avoids a repaint when the same orientation is assigned again.
				if (orientation != value)
				{
					orientation = value;
					Invalidate(true);
				}
			}
		}

		public double AxisStart
		{
			get
			{
				return axisStart;
			}
			set
			{
				// NaN is rejected, so this ratio always stays a number.
				if (axisStart != value && !double.IsNaN(value))
				{
					axisStart = value;
					Invalidate(true);
				}
			}
		}

		public double AxisLength
		{
			get
			{
				return axisLength;
			}
			set
			{
				if (axisLength != value && !double.IsNaN(value))
				{
					axisLength = value;
					Invalidate(true);
				}
			}
		}

		public double OffPosition
		{
			get
			{
				return offPosition;
			}
			set
			{
				// Unlike the other ratios, NaN is accepted here, and it clears the off position.
				if (offPosition != value)
				{
					offPosition = value;
					Invalidate(true);
				}
			}
		}

		public double BaseOrigin
		{
			get
			{
				return baseOrigin;
			}
			set
			{
				if (baseOrigin != value && !double.IsNaN(value))
				{
					baseOrigin = value;
					Invalidate(true);
				}
			}
		}

		public double BaseFactor
		{
			get
			{
				return baseFactor;
			}
			set
			{
				if (baseFactor != value && !double.IsNaN(value))
				{
					baseFactor = value;
					Invalidate(true);
				}
			}
		}

		#endregion

		internal override GaugeElement CreateGeometry()
		{
			return new LinearPointer(this);
		}

		// determine if the off-position is specified
		internal override bool IsOffScale()
		{
			bool offSet = false;
			if (!double.IsNaN(offPosition))
			{
				double min = axisStart;
				double width = axisLength;
				// When the axis is reversed, the scale is walked from its far end with a negative
				// width. For example, start 0.05 and length 0.9 become min 0.95 and width -0.9.
				if (IsReversed)
				{
					min += width;
					width = -width;
				}
				// For a forward axis with the defaults, the off position counts as off-scale when
				// it is at least 0.95. For a reversed axis it counts when it is at most 0.05.
				if (width >= 0)
					offSet = offPosition >= min + width;
				else
					offSet = offPosition <= min + width;
			}
			return offSet;
		}

		// convert mouse position to value of 0..1
		internal override double PointToValue(int PosX, int PosY)
		{
			LinearPointer gauge = (LinearPointer)GetGeometry();
			double result = 0;
			// A zero extent would divide by zero, so the result then stays 0.
			if (gauge.Extent != 0)
			{
				result = gauge.IsVertical ? PosY : PosX;
				// For example, with StartY 10 and Extent 200, a horizontal point at X 110 gives
				// (110-10)/200 = 0.5. The result is then clamped to 0..1.
				result = (result - gauge.StartY) / gauge.Extent;
				if (result < 0)
					result = 0;
				else if (result > 1)
					result = 1;
			}
			return result;
		}

		// convert mouse position and angle to value
		// returns NaN when out of gauge and off position not within the pointer bounds
		internal override double PointToValueClamped(int PosX, int PosY, double Angle, bool Render)
		{
			LinearPointer gauge = (LinearPointer)GetGeometry();
			double result = 0;
			double mousePos = gauge.IsVertical ? PosY : PosX;
			bool outside = false;
			// A zero extent counts as outside, so only the off-position test below can change the
			// result.
			if (gauge.Extent == 0)
			{
				outside = true;
			}
			else
			{
				result = (mousePos - gauge.StartY) / gauge.Extent;
				if (result < 0)
				{
					outside = true;
					result = 0;
				}
				else if (result > 1)
				{
					outside = true;
					result = 1;
				}
			}
			// A point outside the scale returns NaN when it lies on the same side as the off
			// position and is closer to it than to the scale's end. For example, with a scale of
			// 10..210, ValuePosition 0 and a mouse at 4, the distances are 6 and 4, so the result
			// is NaN.
			if (outside && !double.IsNaN(gauge.ValuePosition))
			{
				double start = gauge.StartY;
				double end = start + gauge.Extent;
				// A negative extent places the end before the start, so the two are ordered before
				// the side tests.
				if (start > end)		// swap if needed
				{
					double tmp = start;
					start = end;
					end = tmp;
				}
				if (mousePos < start && gauge.ValuePosition < start)
				{
					// to left and off to left
					if (Math.Abs(start - mousePos) > Math.Abs(mousePos - gauge.ValuePosition))
						result = double.NaN;
				}
				else if (mousePos > end && gauge.ValuePosition > end)
				{
					// to right and off to right
					if (Math.Abs(mousePos - end) > Math.Abs(gauge.ValuePosition - mousePos))
						result = double.NaN;
				}
			}
			return result;
		}

		// draw the pointer part
		internal override void Draw(System.Drawing.Graphics g, GaugePointer P, bool FillOnly)
		{
			LinearPointer gauge = (LinearPointer)GetGeometry();
			double width = P.GetVisible();
			double width2 = P.Length2();
			if (double.IsNaN(width2))
				width2 = width;
			double offset = P.Offset();
			double offset2 = P.Offset2();
			if (double.IsNaN(offset2))
				offset2 = offset;
			double start;
			double len;
			if (!double.IsNaN(P.GetDisplayedValue()))
			{
				// Width and offset are interpolated linearly between their first and second values
				// by the value's fraction. For example, width 0.1, width2 0.3 and fraction 0.5
				// give 0.2.
				len = ValueToFraction(P.GetDisplayedValue());
				start = gauge.Extent * len + gauge.StartY;
				width = (width2 - width) * len + width;
				offset = (offset2 - offset) * len + offset;
			}
			else
			{
				start = gauge.ValuePosition;
				if (double.IsNaN(start))
					return;			// no off position -> don't show
				// When the pointer is parked beyond the scale, it uses its second width and
				// offset.
				if (IsOffScale())
				{
					width = width2;
					offset = offset2;
				}
			}

			double imgWidth;
			double imgHeight;
			GaugeImage iMap = P.GetBehavior();
			CommonImage2 commonImage = FindCommonImage(iMap.GetCommonImageName());
			if (commonImage != null)
				iMap = commonImage.GetGaugeImage();
			// only use image when is available
			bool useImgMap = iMap.TryGetSize(gauge.Length, out imgWidth, out imgHeight);
			if (useImgMap)
			{
				// if width or height are 0 -> nothing to draw
				if (imgWidth == 0 || imgHeight == 0)
					return;
			}
			GetContainer().ApplyClipping(g, this, null, P.Clippings());

			double angle = P.ShapeAngle();
			// The base rotation points the shape across the axis. A vertical axis adds 270 or 90
			// degrees depending on IsNegative, and a horizontal one adds 0 or 180.
			if (gauge.IsVertical)
			{
				if (gauge.IsNegative)
					angle += 270;
				else
					angle += 90;
			}
			else if (gauge.IsNegative)
				angle += 0;
			else
				angle += 180;
			angle = GaugeHelper.NormalizeAngle(angle);

			// The shift along the axis is scaled by the geometry length and flipped on a reversed
			// axis.
			double shift = P.OrthogonalOffset() * gauge.Length;
			if (gauge.IsReversed)
				shift = -shift;
			start += shift;
			// The offset across the axis is scaled by thickness and measured from StartX.
			offset = offset * gauge.Thickness + gauge.StartX;
			width *= gauge.Length;

			double theX = 0;
			double theY = 0;
			// For the shadow pass, the whole shape is moved by the shadow's computed offset.
			if (FillOnly)
			{
				theX = P.Shadow().ComputedOffsetX;
				theY = P.Shadow().ComputedOffsetY;
			}
			if (gauge.IsVertical)
			{
				theY += start;
				theX += offset;
			}
			else
			{
				theX += start;
				theY += offset;
			}

			HitRegion imgMapClip = null;
			DoubleRectangle shapeInfo = new DoubleRectangle();
			g.TranslateTransform((float)theX, (float)theY);
			g.RotateTransform((float)angle);
			if (useImgMap)
			{
				// KeepSize uses the image's own size. KeepAspectRatio derives the width from the
				// scaled height. Otherwise the pointer's Width ratio is scaled by the geometry
				// length.
				if (iMap.GetKeepSize())
				{
					width = imgHeight;
					shapeInfo.Width = imgWidth;
				}
				else if (iMap.GetKeepAspectRatio())
				{
					shapeInfo.Width = width * imgWidth / imgHeight;
				}
				else
				{
					shapeInfo.Width = P.Width() * gauge.Length;
				}
				shapeInfo.Height = width;
				if (shapeInfo.Width > 0 && shapeInfo.Height > 0)
				{
					// The image is centered on the pointer position along the axis. The alignment
					// chooses whether it extends outward, is centered, or extends inward across
					// the axis.
					shapeInfo.X = -shapeInfo.Width * 0.5;
					switch (P.Alignment())
					{
						case C1GaugeAlignment.Out:
							shapeInfo.Y = -width;
							break;
						case C1GaugeAlignment.Center:
							shapeInfo.Y = -width * 0.5;
							break;
						case C1GaugeAlignment.In:
							shapeInfo.Y = 0;
							break;
					}
					if (FillOnly)
					{
						GaugeHelper.DrawWithOpacity(g, iMap, shapeInfo, P.Shadow().ComputedOpacity);
					}
					else
					{
						// by hand, to be able to set the hit region
						g.DrawImage(iMap.GetRenderedImage(), shapeInfo.ToRectangleF());
						// The graphics transform is reset before the hit region is stored, so the
						// same translate and rotate are rebuilt on a matrix to put the region in
						// untransformed coordinates.
						System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
						matrix.Translate((float)theX, (float)theY);
						matrix.Rotate((float)angle);
						System.Drawing.Region reg = new System.Drawing.Region(shapeInfo.ToRectangleF());
						reg.Transform(matrix);
						matrix.Dispose();
						imgMapClip = new HitRegion(P);
						imgMapClip.Union(reg);
						reg.Dispose();
					}
				}
			}
			else
			{
				// For the path, the offset is reused as the shape's cross-axis start. It uses the
				// same Out, Center and In choice as the image branch.
				switch (P.Alignment())
				{
					case C1GaugeAlignment.Out:
						offset = 0;
						break;
					case C1GaugeAlignment.Center:
						offset = -width * 0.5;
						break;
					case C1GaugeAlignment.In:
						offset = -width;
						break;
				}
				System.Drawing.Drawing2D.GraphicsPath path = P.CustomShape().BuildPath(shapeInfo, offset, width, gauge.Length);

				if (FillOnly)
				{
					System.Drawing.Brush br = new System.Drawing.SolidBrush(P.Shadow().ComputedColor);
					g.FillPath(br, path);
					br.Dispose();
				}
				else
				{
					// A null brush or pen skips that step, so a shape can have only a fill or only
					// a border.
					System.Drawing.Brush brush = P.Filling().CreateBrush(shapeInfo);
					if (brush != null)
					{
						g.FillPath(brush, path);
						brush.Dispose();
					}
					System.Drawing.Pen pen = P.Border().CreatePen(gauge.Length);
					if (pen != null)
					{
						g.DrawPath(pen, path);
						pen.Dispose();
					}
					System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
					matrix.Translate((float)theX, (float)theY);
					matrix.Rotate((float)angle);
					System.Drawing.Region reg = new System.Drawing.Region(path);
					reg.Transform(matrix);
					matrix.Dispose();
					imgMapClip = new HitRegion(P);
					imgMapClip.Union(reg);
					reg.Dispose();
				}
				path.Dispose();
			}	// end of else for image
			// The transform is reset first, so the hit region is clipped against the untransformed
			// clip before it is added to the container's bitmap cache.
			g.ResetTransform();
			if (imgMapClip != null)
			{
				imgMapClip.Intersect(g.Clip);
				GetContainer().BitmapCacheValue().Add(imgMapClip);
			}
			// This restores the clipping set up by ApplyClipping earlier in this method.
			GetContainer().RestoreClipping(g);
		}
	}
}
