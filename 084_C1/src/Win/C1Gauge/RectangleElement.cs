/*
 * Draws a gauge shape as a rectangle, parallelogram or trapezoid with optional rounded corners,
 * centred on the shape's position and rotated by its own angle. Width and height follow a sign
 * rule: negative values are multiplied by the negated layout width or height, and other values by
 * layout thickness. Render and BuildRegion size the shape this way and share CreatePath, which
 * builds the outline around the origin. Render fills and strokes the outline and records a hit
 * region, while BuildRegion returns the transformed region with every length scaled by a factor. A
 * NaN slantAngle2 falls back to slantAngle, and a NaN corner radius falls back to cornerRadius.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Drawing.Design;

namespace C1.Win.C1Gauge
{
	#region IMPLEMENT Rectangle
	public class C1GaugeRectangle : FillableShape
	{
		private double width = -1;
		private double height = -1;
		/// <summary>
		/// Left-side slant in degrees, limited by its setter to the open range -90 to 90, which
		/// keeps Math.Tan in CreatePath finite.
		/// </summary>
		private double slantAngle;
		/// <summary>
		/// Right-side slant. NaN makes CreatePath use slantAngle, and equal slants give a
		/// parallelogram.
		/// </summary>
		private double slantAngle2 = double.NaN;
		/// <summary>
		/// Corner radii are in thickness units. CreatePath multiplies them by its scale argument,
		/// which callers pass as layout.Thickness (times the region scale in BuildRegion).
		/// </summary>
		private double cornerRadius;
		private double rotateAngle;
		/// <summary>
		/// Per-corner radius overrides. NaN means use cornerRadius, and other values must be at
		/// least zero.
		/// </summary>
		private double leftTop = double.NaN;
		private double leftBottom = double.NaN;
		private double rightTop = double.NaN;
		private double rightBottom = double.NaN;

		public C1GaugeRectangle()
		{
		}

		internal override string GetElementName()
		{
			return "rectangle";
		}

		internal override void ReadAttributes(XmlNode node)
		{
			base.ReadAttributes(node);
			this.SetWidth(XmlAttributeHelper.ReadDoubleAttribute(node, "width", -1.0d));
			this.SetHeight(XmlAttributeHelper.ReadDoubleAttribute(node, "height", -1.0d));
			this.SetSlantAngle(XmlAttributeHelper.ReadDoubleAttribute(node, "slantAngle", 0.0d));
			this.SetSlantAngle2(XmlAttributeHelper.ReadDoubleAttribute(node, "slantAngle2", double.NaN));
			this.SetCornerRadius(XmlAttributeHelper.ReadDoubleAttribute(node, "cornerRadius", 0.0d));
			this.SetRotateAngle(XmlAttributeHelper.ReadDoubleAttribute(node, "rotateAngle", 0.0d));
			this.SetLeftTop(XmlAttributeHelper.ReadDoubleAttribute(node, "leftTop", double.NaN));
			this.SetLeftBottom(XmlAttributeHelper.ReadDoubleAttribute(node, "leftBottom", double.NaN));
			this.SetRightTop(XmlAttributeHelper.ReadDoubleAttribute(node, "rightTop", double.NaN));
			this.SetRightBottom(XmlAttributeHelper.ReadDoubleAttribute(node, "rightBottom", double.NaN));
		}

		internal override void WriteAttributes(XmlWriter writer)
		{
			base.WriteAttributes(writer);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "width", this.GetWidth(), -1.0d);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "height", this.GetHeight(), -1.0d);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "slantAngle", this.GetSlantAngle(), 0.0d);
			// GetOwner returns slantAngle2.
			XmlAttributeHelper.WriteDoubleAttribute(writer, "slantAngle2", this.GetOwner(), double.NaN);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "cornerRadius", this.GetCornerRadius(), 0.0d);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "rotateAngle", this.GetRotateAngle(), 0.0d);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "leftTop", this.GetLeftTop(), double.NaN);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "leftBottom", this.GetLeftBottom(), double.NaN);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "rightTop", this.GetRightTop(), double.NaN);
			// GetBehavior returns the right-bottom radius.
			XmlAttributeHelper.WriteDoubleAttribute(writer, "rightBottom", this.GetBehavior(), double.NaN);
		}

		internal override GaugeShape CreateInstance()
		{
			return new RectangleElement();
		}

		internal override void CopyFrom(GaugeShape shape)
		{
			base.CopyFrom(shape);
			// The cast needs a RectangleElement instance, or it throws InvalidCastException.
			RectangleElement source = (RectangleElement)(object)shape;
			width = source.width;
			height = source.height;
			slantAngle = source.slantAngle;
			slantAngle2 = source.slantAngle2;
			cornerRadius = source.cornerRadius;
			rotateAngle = source.rotateAngle;
			leftTop = source.leftTop;
			leftBottom = source.leftBottom;
			rightTop = source.rightTop;
			rightBottom = source.rightBottom;
		}

		public double GetWidth()
		{
			return width;
		}

		public void SetWidth(double value)
		{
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

		public double GetSlantAngle()
		{
			return slantAngle;
		}

		public void SetSlantAngle(double value)
		{
			// Values outside -90 to 90 are ignored, and so is NaN, because every comparison with
			// NaN is false.
			if (slantAngle != value && value > -90.0d && value < 90.0d)
			{
				slantAngle = value;
				this.Invalidate();
			}
		}

		public double GetOwner()
		{
			return slantAngle2;
		}

		public void SetSlantAngle2(double value)
		{
			// NaN is accepted here to restore the fallback. Because NaN != NaN is true, setting
			// NaN when the field is already NaN still calls Invalidate.
			if (slantAngle2 != value && (double.IsNaN(value) || (value > -90.0d && value < 90.0d)))
			{
				slantAngle2 = value;
				this.Invalidate();
			}
		}

		public double GetCornerRadius()
		{
			return cornerRadius;
		}

		public void SetCornerRadius(double value)
		{
			// A negative radius is ignored. NaN is also ignored, since value >= 0 is false for it.
			if (cornerRadius != value && value >= 0.0d)
			{
				cornerRadius = value;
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

		public double GetLeftTop()
		{
			return leftTop;
		}

		public void SetLeftTop(double value)
		{
			// Accepts NaN, which restores the fallback to cornerRadius, or any non-negative
			// radius. The other three corner setters use the same rule.
			if (leftTop != value && (double.IsNaN(value) || value >= 0.0d))
			{
				leftTop = value;
				this.Invalidate();
			}
		}

		public double GetLeftBottom()
		{
			return leftBottom;
		}

		public void SetLeftBottom(double value)
		{
			if (leftBottom != value && (double.IsNaN(value) || value >= 0.0d))
			{
				leftBottom = value;
				this.Invalidate();
			}
		}

		public double GetRightTop()
		{
			return rightTop;
		}

		public void SetRightTop(double value)
		{
			if (rightTop != value && (double.IsNaN(value) || value >= 0.0d))
			{
				rightTop = value;
				this.Invalidate();
			}
		}

		public double GetBehavior()
		{
			return rightBottom;
		}

		public void SetRightBottom(double value)
		{
			if (rightBottom != value && (double.IsNaN(value) || value >= 0.0d))
			{
				rightBottom = value;
				this.Invalidate();
			}
		}

		internal override void Render(Graphics graphics, LayoutBounds layout)
		{
			double shapeWidth = this.GetWidth();
			// Example: width -1 with a layout width of 120 gives 120 pixels. Width 4 with a
			// thickness of 2.5 gives 10.
			shapeWidth *= ((shapeWidth < 0.0d) ? -layout.Width : layout.Thickness);
			double shapeHeight = this.GetHeight();
			shapeHeight *= ((shapeHeight < 0.0d) ? -layout.Height : layout.Thickness);
			if (!(shapeWidth == 0.0d || shapeHeight == 0.0d))
			{
				this.RenderWithOwner(graphics);
				System.Drawing.Drawing2D.GraphicsPath path = this.CreatePath(shapeWidth, shapeHeight, layout.Thickness);
				float x = this.ToPixelX(layout);
				float y = this.ToPixelY(layout);
				float angle = (float)C1.Shared.Design.C1Gauge.GaugeHelper.NormalizeAngle(this.GetRotateAngle());
				graphics.TranslateTransform(x, y);
				graphics.RotateTransform(angle);
				// The brush bounds match the path, both centred on the origin under the translate
				// and rotate.
				DoubleRectangle bounds = new DoubleRectangle(-shapeWidth * 0.5d, -shapeHeight * 0.5d, shapeWidth, shapeHeight);
				System.Drawing.Brush brush = this.Filling.CreateBrush(bounds);
				if (brush != null)
				{
					graphics.FillPath(brush, path);
					brush.Dispose();
				}
				// A null pen means no border is drawn.
				System.Drawing.Pen pen = this.Border.CreatePen(layout.Thickness);
				if (pen != null)
				{
					graphics.DrawPath(pen, path);
					pen.Dispose();
				}
				// The transform is cleared before the hit region is built, so the region gets the
				// same translate and rotate from its own matrix.
				graphics.ResetTransform();
				System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
				matrix.Translate(x, y);
				matrix.Rotate(angle);
				Region region = new Region(path);
				region.Transform(matrix);
				matrix.Dispose();
				HitRegion hitRegion = new HitRegion(this);
				hitRegion.Union(region);
				region.Dispose();
				hitRegion.Intersect(graphics.Clip);
				this.ApplyEffects(hitRegion);
				path.Dispose();
				PaintOwner(graphics);
			}
		}

		internal override Region BuildRegion(LayoutBounds layout, double scale)
		{
			// Sizing matches Render, and then both sides and the thickness used for the radii are
			// multiplied by scale. A zero size returns null. Otherwise the Region is returned
			// undisposed to the caller.
			double shapeWidth = this.GetWidth();
			shapeWidth *= ((shapeWidth < 0.0d) ? -layout.Width : layout.Thickness);
			double shapeHeight = this.GetHeight();
			shapeHeight *= ((shapeHeight < 0.0d) ? -layout.Height : layout.Thickness);
			shapeWidth *= scale;
			shapeHeight *= scale;
			if (shapeWidth == 0.0d || shapeHeight == 0.0d)
			{
				return null;
			}
			System.Drawing.Drawing2D.GraphicsPath path = this.CreatePath(shapeWidth, shapeHeight, layout.Thickness * scale);
			System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
			matrix.Translate(this.ToPixelX(layout), this.ToPixelY(layout));
			matrix.Rotate((float)C1.Shared.Design.C1Gauge.GaugeHelper.NormalizeAngle(this.GetRotateAngle()));
			Region region = new Region(path);
			region.Transform(matrix);
			path.Dispose();
			matrix.Dispose();
			return region;
		}

		/// <summary>
		/// pathWidth and pathHeight are already in pixels, while scale multiplies only the corner
		/// radii.
		/// </summary>
		private System.Drawing.Drawing2D.GraphicsPath CreatePath(double pathWidth, double pathHeight, double  scale)
		{
			double slant = this.GetSlantAngle();
			double slant2 = this.GetOwner();
			if (double.IsNaN(slant2))
			{
				slant2 = slant;
			}
			double leftTopRadius = this.GetLeftTop();
			if (double.IsNaN(leftTopRadius))
			{
				leftTopRadius = this.GetCornerRadius();
			}
			leftTopRadius *= scale;
			double rightTopRadius = this.GetRightTop();
			if (double.IsNaN(rightTopRadius))
			{
				rightTopRadius = this.GetCornerRadius();
			}
			rightTopRadius *= scale;
			double leftBottomRadius = this.GetLeftBottom();
			if (double.IsNaN(leftBottomRadius))
			{
				leftBottomRadius = this.GetCornerRadius();
			}
			leftBottomRadius *= scale;
			double rightBottomRadius = this.GetBehavior();
			if (double.IsNaN(rightBottomRadius))
			{
				rightBottomRadius = this.GetCornerRadius();
			}
			rightBottomRadius *= scale;
			double temp;
			double x1;
			double y1;
			double x2;
			double y2;
			double x3;
			double x4;
			double halfWidth = pathWidth * 0.5d;
			double halfHeight = pathHeight * 0.5d;
			System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
			// Unslanted case. Each radius is clamped to half the smaller side; for example, 100×40
			// with radius 30 clamps to 20. The outline runs clockwise from the top-left: top edge,
			// top-right arc from 270° through 90°, right edge, bottom-right arc from 0°, bottom
			// edge, bottom-left arc from 90°, left edge, and top-left arc from 180°. Each arc's
			// 2r-square box sits inside its corner.
			if (slant == 0.0d && slant2 == 0.0d)
			{
				temp = Math.Min(halfWidth, halfHeight);
				leftTopRadius = Math.Min(leftTopRadius, temp);
				rightTopRadius = Math.Min(rightTopRadius, temp);
				leftBottomRadius = Math.Min(leftBottomRadius, temp);
				rightBottomRadius = Math.Min(rightBottomRadius, temp);
				x1 = leftTopRadius - halfWidth;
				y1 = -halfHeight;
				x2 = halfWidth - rightTopRadius;
				y2 = -halfHeight;
				path.AddLine((float) x1, (float) y1, (float) x2, (float) y2);
				if (rightTopRadius > 0.0d)
				{
					path.AddArc((float) (halfWidth - rightTopRadius - rightTopRadius), (float) (-halfHeight), (float) (rightTopRadius + rightTopRadius),
						(float) (rightTopRadius + rightTopRadius), 270f, 90f);
					x2 = halfWidth;
					y2 += rightTopRadius;
				}
				x1 = halfWidth;
				y1 = halfHeight - rightBottomRadius;
				path.AddLine((float) x2, (float) y2, (float) x1, (float) y1);
				if (rightBottomRadius > 0.0d)
				{
					path.AddArc((float) (halfWidth - rightBottomRadius - rightBottomRadius), (float) (halfHeight - rightBottomRadius - rightBottomRadius), (float) (rightBottomRadius + rightBottomRadius),
						(float) (rightBottomRadius + rightBottomRadius), 0f, 90f);
					x1 -= rightBottomRadius;
					y1 = halfHeight;
				}
				x2 = leftBottomRadius - halfWidth;
				y2 = halfHeight;
				path.AddLine((float) x1, (float) y1, (float) x2, (float) y2);
				if (leftBottomRadius > 0.0d)
				{
					path.AddArc((float) (-halfWidth), (float) (halfHeight - leftBottomRadius - leftBottomRadius), (float) (leftBottomRadius + leftBottomRadius),
						(float) (leftBottomRadius + leftBottomRadius), 90f, 90f);
					x2 = -halfWidth;
					y2 -= leftBottomRadius;
				}
				x1 = -halfWidth;
				y1 = leftTopRadius - halfHeight;
				path.AddLine((float) x2, (float) y2, (float) x1, (float) y1);
				if (leftTopRadius > 0.0d)
				{
					path.AddArc((float) (-halfWidth), (float) (-halfHeight), (float) (leftTopRadius + leftTopRadius),
						(float) (leftTopRadius + leftTopRadius), 180f, 90f);
				}
			}
			else
			{
				// Corners: (x1, y1) is bottom-left, (x2, y2) top-left, (x3, y2) top-right and (x4,
				// y1) bottom-right, with y growing downward. The slants are converted to radians
				// for Math.Tan.
				x1 = -halfWidth;
				y1 = halfHeight;
				x2 = x1;
				y2 = -halfHeight;
				x3 = halfWidth;
				x4 = halfWidth;
				slant *= 0.017453292519943295d;
				slant2 *= 0.017453292519943295d;
				double bottomLeftAngle;
				double topLeftAngle;
				// A positive slant moves the top-left corner right by tan(slant)×height, capped at
				// the top-right corner. A negative slant moves the bottom-left corner right
				// instead. Example: a 45° slant with height 100 moves x2 by 100.
				if (slant > 0.0d)
				{
					x2 += Math.Tan(slant) * pathHeight;
					if (x2 > x3)
					{
						x2 = x3;
					}
					// Interior corner angles in radians. With a 100 shift over a height of 100,
					// the bottom-left angle is π/2 − atan(1) = π/4, and the top-left angle is the
					// supplement, 3π/4.
					bottomLeftAngle = 1.5707963267948966d - Math.Atan((x2 - x1) / pathHeight);
					topLeftAngle = 3.141592653589793d - bottomLeftAngle;
				}
				else
				{
					x1 -= Math.Tan(slant) * pathHeight;
					if (x1 > x4)
					{
						x1 = x4;
					}
					topLeftAngle = 1.5707963267948966d - Math.Atan((x1 - x2) / pathHeight);
					bottomLeftAngle = 3.141592653589793d - topLeftAngle;
				}
				double topRightAngle;
				double bottomRightAngle;
				// This mirrors the left side. A positive slant2 moves the bottom-right corner
				// left, capped at x1. A negative slant2 moves the top-right corner left, capped at
				// x2. A zero slant leaves right angles.
				if (slant2 > 0.0d)
				{
					x4 -= Math.Tan(slant2) * pathHeight;
					if (x4 < x1)
					{
						x4 = x1;
					}
					bottomRightAngle = 1.5707963267948966d + Math.Atan((x3 - x4) / pathHeight);
					topRightAngle = 3.141592653589793d - bottomRightAngle;
				}
				else
				{
					x3 += Math.Tan(slant2) * pathHeight;
					if (x3 < x2)
					{
						x3 = x2;
					}
					topRightAngle = 1.5707963267948966d + Math.Atan((x4 - x3) / pathHeight);
					bottomRightAngle = 3.141592653589793d - topRightAngle;
				}
				// temp holds the height squared, so the slanted sides' half lengths come from
				// Pythagoras.
				temp = (y1 - y2) * (y1 - y2);
				double leftHalf = Math.Sqrt((x2 - x1) * (x2 - x1) + temp) * 0.5d;
				double topHalf = (x3 - x2) * 0.5d;
				double rightHalf = Math.Sqrt((x4 - x3) * (x4 - x3) + temp) * 0.5d;
				double bottomHalf = (x4 - x1) * 0.5d;
				// A fillet of radius r in a corner with interior angle θ touches both sides at r /
				// tan(θ/2) from the corner. Capping r at tan(θ/2) times the shorter adjacent half
				// side keeps both touch points within half of each side. For a 90° corner tan(45°)
				// = 1, so r is at most the shorter half side. The offset then becomes the actual
				// touch distance.
				double bottomLeftOffset = Math.Tan(bottomLeftAngle * 0.5d);
				temp = bottomLeftOffset * Math.Min(leftHalf, bottomHalf);
				if (leftBottomRadius > temp)
				{
					leftBottomRadius = temp;
				}
				bottomLeftOffset = leftBottomRadius / bottomLeftOffset;
				double topLeftOffset = Math.Tan(topLeftAngle * 0.5d);
				temp = topLeftOffset * Math.Min(leftHalf, topHalf);
				if (leftTopRadius > temp)
				{
					leftTopRadius = temp;
				}
				topLeftOffset = leftTopRadius / topLeftOffset;
				double topRightOffset = Math.Tan(topRightAngle * 0.5d);
				temp = topRightOffset * Math.Min(rightHalf, topHalf);
				if (rightTopRadius > temp)
				{
					rightTopRadius = temp;
				}
				topRightOffset = rightTopRadius / topRightOffset;
				double bottomRightOffset = Math.Tan(bottomRightAngle * 0.5d);
				temp = bottomRightOffset * Math.Min(rightHalf, bottomHalf);
				if (rightBottomRadius > temp)
				{
					rightBottomRadius = temp;
				}
				bottomRightOffset = rightBottomRadius / bottomRightOffset;
				// The side segments start and end at the fillet touch points. For a rounded
				// corner, its angle is replaced by the arc sweep in degrees, 180 minus the
				// interior angle; for example, a 45° corner gets a 135° sweep.
				double leftStartX = x1;
				double leftStartY = y1;
				double leftEndX = x2;
				double leftEndY = y2;
				double rightStartX = x3;
				double rightStartY = y2;
				double rightEndX = x4;
				double rightEndY = y1;
				if (leftBottomRadius > 0.0d)
				{
					leftStartX += Math.Cos(bottomLeftAngle) * bottomLeftOffset;
					leftStartY -= Math.Sin(bottomLeftAngle) * bottomLeftOffset;
					bottomLeftAngle = (3.141592653589793d - bottomLeftAngle) * 57.29577951308232d;
				}
				if (leftTopRadius > 0.0d)
				{
					leftEndX += Math.Cos(topLeftAngle) * topLeftOffset;
					leftEndY += Math.Sin(topLeftAngle) * topLeftOffset;
					topLeftAngle = (3.141592653589793d - topLeftAngle) * 57.29577951308232d;
				}
				if (rightTopRadius > 0.0d)
				{
					rightStartX -= Math.Cos(topRightAngle) * topRightOffset;
					rightStartY += Math.Sin(topRightAngle) * topRightOffset;
					topRightAngle = (3.141592653589793d - topRightAngle) * 57.29577951308232d;
				}
				if (rightBottomRadius > 0.0d)
				{
					rightEndX -= Math.Cos(bottomRightAngle) * bottomRightOffset;
					rightEndY -= Math.Sin(bottomRightAngle) * bottomRightOffset;
					bottomRightAngle = (3.141592653589793d - bottomRightAngle) * 57.29577951308232d;
				}
				// The outline is added clockwise: the left side upward, the top-left arc, the top
				// edge, the top-right arc, the right side downward, the bottom-right arc, the
				// bottom edge leftward and the bottom-left arc.
				path.AddLine((float) leftStartX, (float) leftStartY, (float) leftEndX, (float) leftEndY);
				if (leftTopRadius > 0.0d)
				{
					temp = leftTopRadius + leftTopRadius;
					// The circle's box touches the top edge at y2, and its centre lies above the
					// touch point x2 + topLeftOffset. The sweep ends at 270°, the top of the
					// circle.
					path.AddArc((float) (x2 + topLeftOffset - leftTopRadius), (float) y2, (float) temp, (float) temp, (float) (270.0d -
						topLeftAngle), (float) topLeftAngle);
				}
				path.AddLine((float) (x2 + topLeftOffset), (float) y2, (float) (x3 - topRightOffset), (float) y2);
				if (rightTopRadius > 0.0d)
				{
					temp = rightTopRadius + rightTopRadius;
					// The arc starts at 270° at the top-edge touch point and sweeps clockwise down
					// toward the right side.
					path.AddArc((float) (x3 - topRightOffset - rightTopRadius), (float) y2, (float) temp, (float) temp, 270f, (float) topRightAngle);
				}
				path.AddLine((float) rightStartX, (float) rightStartY, (float) rightEndX, (float) rightEndY);
				if (rightBottomRadius > 0.0d)
				{
					temp = rightBottomRadius + rightBottomRadius;
					// The box's bottom lies on the bottom edge y1. The sweep ends at 90°, the
					// bottom of the circle, where the bottom edge begins.
					path.AddArc((float) (x4 - bottomRightOffset - rightBottomRadius), (float) (y1 - temp), (float) temp, (float) temp, (float) (90.0d
						- bottomRightAngle), (float) bottomRightAngle);
				}
				path.AddLine((float) (x4 - bottomRightOffset), (float) y1, (float) (x1 + bottomLeftOffset), (float) y1);
				if (leftBottomRadius > 0.0d)
				{
					temp = leftBottomRadius + leftBottomRadius;
					// The arc starts at 90° on the bottom edge and sweeps up to the left side's
					// starting touch point, which closes the outline.
					path.AddArc((float) (x1 + bottomLeftOffset - leftBottomRadius), (float) (y1 - temp), (float) temp,
						(float) temp, 90f, (float) bottomLeftAngle);
				}
			}
			return path;
		}
	}
	#endregion
}
