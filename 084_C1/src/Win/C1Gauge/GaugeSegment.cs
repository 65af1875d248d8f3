/*
 * Describes a ring- or chord-shaped gauge segment held as five doubles. The values are read from
 * and written to XML attributes, copied between shapes and turned into a GDI+ path for drawing and
 * hit testing. The setters reject unchanged or out-of-range values and call Invalidate only on a
 * real change. Render and BuildRegion both scale the radii by bounds.Thickness and add 270 to the
 * start angle. Both then call CreatePath, which works around the origin, and shift its result to
 * the pixel centre. The namespace also declares the enums, delegates and internal interfaces
 * shared by gauge elements.
 */
namespace C1.Win.C1Gauge
{
	using System;

	using System.Drawing;



	using System.Xml;

	using System.Drawing.Drawing2D;

	/// <summary>
	/// Shape whose outline comes from CreatePath; angles are in degrees and radii are multiplied by
	/// the layout thickness before use.
	/// </summary>
	public class C1GaugeSegment : FillableShape
	{
		/// <summary>
		/// Outer arc radius before scaling; the setter keeps it at zero or above, and a scaled
		/// value of at most 1E-11 produces nothing.
		/// </summary>
		private double outerRadius;
		/// <summary>
		/// Radius of the inner boundary circle; the sign is kept, and CreatePath uses a negative
		/// value to place that circle's centre on the other side of the chord.
		/// </summary>
		private double innerRadius;
		/// <summary>
		/// Rounded-corner radius, zero or above; CreatePath shrinks it when it would not fit.
		/// </summary>
		private double cornerRadius;
		/// <summary>
		/// Start angle in degrees; 270 is added before drawing, so 0 points straight up on screen,
		/// where GDI+ angle 270 is the top.
		/// </summary>
		private double startAngle;
		/// <summary>
		/// Sweep in degrees, strictly inside -360 to 360. With the defaults, start -120 becomes
		/// GDI+ 150, and a 240 sweep ends at 30, passing through the top.
		/// </summary>
		private double sweepAngle;
		/// <summary>
		/// Uses the same defaults that ReadAttributes and WriteAttributes pass to the attribute
		/// helpers.
		/// </summary>
		public C1GaugeSegment()
		{
			this.outerRadius = 100d;
			this.innerRadius = 0;
			this.cornerRadius = 0;
			this.startAngle = -120d;
			this.sweepAngle = 240d;
		}

		internal override string GetElementName()
		{
			return "segment";
		}

		/// <summary>
		/// Each value goes through its setter, so one the setter rejects, such as a negative
		/// outerRadius or a sweep of 360, leaves the current value in place and raises no
		/// Invalidate.
		/// </summary>
		internal override void ReadAttributes(XmlNode node)
		{
			base.ReadAttributes(node);
			this.SetOuterRadius(XmlAttributeHelper.ReadDoubleAttribute(node, "outerRadius", 100d));
			this.SetInnerRadius(XmlAttributeHelper.ReadDoubleAttribute(node, "innerRadius", 0d));
			this.SetCornerRadius(XmlAttributeHelper.ReadDoubleAttribute(node, "cornerRadius", 0d));
			this.SetStartAngle(XmlAttributeHelper.ReadDoubleAttribute(node, "startAngle", -120d));
			this.SetSweepAngle(XmlAttributeHelper.ReadDoubleAttribute(node, "sweepAngle", 240d));
		}

		/// <summary>
		/// Each call's last argument is the same default the constructor and ReadAttributes use;
		/// innerRadius is read through GetOwner and sweepAngle through GetBehavior, which return
		/// those fields.
		/// </summary>
		internal override void WriteAttributes(XmlWriter writer)
		{
			base.WriteAttributes(writer);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "outerRadius", this.GetOuterRadius(), 100d);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "innerRadius", this.GetOwner(), 0d);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "cornerRadius", this.GetCornerRadius(), 0d);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "startAngle", this.GetStartAngle(), -120d);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "sweepAngle", this.GetBehavior(), 240d);
		}

		internal override GaugeShape CreateInstance()
		{
			return new GaugeSegment();
		}

		/// <summary>
		/// Assigns the fields directly, bypassing the setters' range checks and Invalidate; the
		/// cast throws InvalidCastException when shape is not of that type.
		/// </summary>
		internal override void CopyFrom(GaugeShape shape)
		{
			base.CopyFrom(shape);
			GaugeSegment other = (GaugeSegment)shape;
			this.outerRadius = other.outerRadius;
			this.innerRadius = other.innerRadius;
			this.cornerRadius = other.cornerRadius;
			this.startAngle = other.startAngle;
			this.sweepAngle = other.sweepAngle;
		}

		public double GetOuterRadius()
		{
			return this.outerRadius;
		}

		/// <summary>
		/// Only a changed value of zero or more is stored; negatives and NaN fail the test and are
		/// ignored.
		/// </summary>
		public void SetOuterRadius(double value)
		{
			if (this.outerRadius != value && value >= 0)
			{
				this.outerRadius = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Returns the inner radius field.
		/// </summary>
		public double GetOwner()
		{
			return this.innerRadius;
		}

		/// <summary>
		/// Accepts anything but NaN, including negatives and infinities; the sign matters to
		/// CreatePath.
		/// </summary>
		public void SetInnerRadius(double value)
		{
			if (this.innerRadius != value && Double.IsNaN(value) == false)
			{
				this.innerRadius = value;
				this.Invalidate();
			}
		}

		public double GetCornerRadius()
		{
			return this.cornerRadius;
		}

		/// <summary>
		/// Same rule as the outer radius: zero or more, never NaN.
		/// </summary>
		public void SetCornerRadius(double value)
		{
			if (this.cornerRadius != value && value >= 0)
			{
				this.cornerRadius = value;
				this.Invalidate();
			}
		}

		public double GetStartAngle()
		{
			return this.startAngle;
		}

		/// <summary>
		/// Any value but NaN is stored; angles outside 0 to 360 are not wrapped.
		/// </summary>
		public void SetStartAngle(double value)
		{
			if (this.startAngle != value && Double.IsNaN(value) == false)
			{
				this.startAngle = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Returns the sweep angle field.
		/// </summary>
		public double GetBehavior()
		{
			return this.sweepAngle;
		}

		/// <summary>
		/// Both bounds are exclusive, so a full 360 or -360 is refused; NaN fails both comparisons
		/// and is refused too.
		/// </summary>
		public void SetSweepAngle(double value)
		{
			if (this.sweepAngle != value && value > -360 && value < 360)
			{
				this.sweepAngle = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Draws the segment and records its hit region; the origin-centred path is filled and
		/// stroked under a translation, and the hit region gets the same shift through a matrix.
		/// </summary>
		internal override void Render(Graphics g, LayoutBounds bounds)
		{
			// Only radii scale: an outer radius of 100 with thickness 0.5 gives 50.
			double outer = this.GetOuterRadius() * bounds.Thickness;
			// A vanishing radius draws nothing and adds no hit region.
			if (outer <= 1E-11)
			{
				return;
			}
			double inner = this.GetOwner() * bounds.Thickness;
			double corner = this.GetCornerRadius() * bounds.Thickness;
			// Converts to GDI+ angles, where 0 is the positive x axis and angles grow clockwise on
			// screen.
			double start = this.GetStartAngle() + 270;
			double sweep = this.GetBehavior();
			this.RenderWithOwner(g);
			GraphicsPath path = this.CreatePath(start, sweep, outer, inner, corner);
			Single x = this.ToPixelX(bounds);
			Single y = this.ToPixelY(bounds);
			g.TranslateTransform(x, y);
			// The brush spans the square around the full outer circle, not just the segment; with
			// outer 50 it is (-50, -50, 100, 100).
			DoubleRectangle rect = new DoubleRectangle(-outer, -outer, outer + outer, outer + outer);
			Brush brush = this.Filling.CreateBrush(rect);
			// A null brush or pen means no fill or no border; each created one is disposed right
			// after use.
			if (brush != null)
			{
				g.FillPath(brush, path);
				brush.Dispose();
			}
			Pen pen = this.Border.CreatePen(bounds.Thickness);
			if (pen != null)
			{
				g.DrawPath(pen, path);
				pen.Dispose();
			}
			// Clears the whole transform, not only the translation added above.
			g.ResetTransform();
			Matrix matrix = new Matrix();
			matrix.Translate(x, y);
			// The region comes from the untranslated path, is moved to the pixel centre, merged
			// into the hit region and clipped to the current clip before ApplyEffects gets it.
			Region region = new Region(path);
			region.Transform(matrix);
			matrix.Dispose();
			HitRegion hitRegion = new HitRegion(this);
			hitRegion.Union(region);
			region.Dispose();
			hitRegion.Intersect(g.Clip);
			this.ApplyEffects(hitRegion);
			path.Dispose();
			PaintOwner(g);
		}

		/// <summary>
		/// Builds the same outline as Render with an extra scale factor, as a region already at the
		/// pixel centre, or null when the scaled outer radius is about zero; the caller owns the
		/// returned region.
		/// </summary>
		internal override Region BuildRegion(LayoutBounds bounds, double scale)
		{
			double factor = bounds.Thickness * scale;
			double outer = this.GetOuterRadius() * factor;
			if (outer <= 1E-11)
			{
				return null;
			}
			double inner = this.GetOwner() * factor;
			double corner = this.GetCornerRadius() * factor;
			double start = this.GetStartAngle() + 270;
			double sweep = this.GetBehavior();
			GraphicsPath path = this.CreatePath(start, sweep, outer, inner, corner);
			Region region = new Region(path);
			region.Translate(ToPixelX(bounds), this.ToPixelY(bounds));
			path.Dispose();
			return region;
		}

		/// <summary>
		/// Builds the outline around the origin from scaled radii and a GDI+ start angle. With an
		/// inner arc, the outer arc is joined to an arc of a second circle through both outer end
		/// points. Without one, the outer arc is closed by its chord, with rounded ends when a
		/// corner radius is set.
		/// </summary>
		private GraphicsPath CreatePath(double startAngle, double sweepAngle, double outerRadius, double innerRadius, double cornerRadius)
		{
			GraphicsPath path = new GraphicsPath();
			// A negative sweep is flipped to start from the other end: start -30 with sweep -60
			// becomes start -90 with sweep 60, the same arc.
			if (sweepAngle < 0)
			{
				startAngle += sweepAngle;
				sweepAngle = Math.Abs(sweepAngle);
			}
			startAngle *= Math.PI / 180d;
			sweepAngle *= Math.PI / 180d;
			double endAngle = startAngle + sweepAngle;
			double startX = Math.Cos(startAngle) * outerRadius;
			double startY = Math.Sin(startAngle) * outerRadius;
			double endX = Math.Cos(endAngle) * outerRadius;
			double endY = Math.Sin(endAngle) * outerRadius;
			double temp;
			double distance = 0;
			bool hasInnerArc = false;
			bool isReversed = false;
			// The inner circle must pass through both outer end points, so its radius must be at
			// least half the chord; distance first holds the squared half chord. With outer 100
			// and sweep 240 the chord is about 173.2, giving 7500. Inner 100 passes (10000 ≥ 7500)
			// and leaves distance √2500 = 50, while inner 50 fails and the chord shape is used.
			if (innerRadius != 0)
			{
				temp = innerRadius * innerRadius;
				distance = ((endX - startX) * (endX - startX) + (endY - startY) * (endY - startY)) * 0.25d;
				if (temp >= distance)
				{
					hasInnerArc = true;
					distance = Math.Sqrt(temp - distance);
					// The sign only picks the side of the chord for the centre; the radius is used
					// as positive.
					if (innerRadius < 0)
					{
						innerRadius = Math.Abs(innerRadius);
						isReversed = true;
					}
				}
			}
			double innerHalf;
			double midAngle;
			double x1;
			double y1;
			double x2;
			double y2;
			double centerX;
			double centerY;
			double outerHalf = sweepAngle * 0.5d;
			Single outerOrigin = (Single)(-outerRadius);
			Single outerSize = (Single)(outerRadius + outerRadius);
			Single cornerSize;
			if (hasInnerArc)
			{
				// midAngle bisects the outer arc and (x1, y1) is the chord midpoint; the inner
				// centre lies on that bisector, distance away.
				midAngle = startAngle + outerHalf;
				x1 = (startX + endX) * 0.5d;
				y1 = (startY + endY) * 0.5d;
				if (!isReversed)
				{
					// For the example above, midAngle is 270 and the chord midpoint is (0, 50), so
					// the centre lands at (0, 100).
					centerX = Math.Cos(midAngle + Math.PI) * distance + x1;
					centerY = Math.Sin(midAngle + Math.PI) * distance + y1;
				}
				else
				{
					centerX = Math.Cos(midAngle) * distance + x1;
					centerY = Math.Sin(midAngle) * distance + y1;
				}
				// temp is the origin-to-inner-centre distance; near zero the circles are
				// concentric and corners are dropped, since the corner formulas below divide by
				// it.
				temp = Math.Sqrt(centerX * centerX + centerY * centerY);
				if (temp < 1E-11)
				{
					cornerRadius = 0;
				}
				Single innerLeft = (Single)(centerX - innerRadius);
				Single innerTop = (Single)(centerY - innerRadius);
				Single innerSize = (Single)(innerRadius + innerRadius);
				// Without corners the path is the outer arc, then the inner arc; consecutive arcs
				// in one GraphicsPath figure are joined by straight lines. innerHalf is half the
				// angle the chord subtends at the inner centre: distance 50 and radius 100 give
				// 60, an inner arc of 120 degrees.
				if (cornerRadius < 1E-11)
				{
					innerHalf = Math.Acos(distance / innerRadius);
					if (!isReversed)
					{
						innerHalf = -innerHalf;
					}
					else
					{
						midAngle += Math.PI;
					}
					startAngle *= 180d / Math.PI;
					sweepAngle *= 180d / Math.PI;
					midAngle *= 180d / Math.PI;
					innerHalf *= 180d / Math.PI;
					path.AddArc(outerOrigin, outerOrigin, outerSize, outerSize, (Single)startAngle, (Single)sweepAngle);
					path.AddArc(innerLeft, innerTop, innerSize, innerSize, (Single)(midAngle - innerHalf), (Single)(innerHalf + innerHalf));
				}
				else
				{
					// From here distance is centre to centre. Each branch finds corner circles
					// tangent to both boundary circles, then applies the law of cosines to the
					// triangle of origin, inner centre and corner centre. outerHalf is the angle
					// at the origin from midAngle to a corner centre, and innerHalf the matching
					// angle at the inner centre. The path runs outer arc, end corner, inner arc
					// backwards, start corner.
					distance = temp;
					if (!isReversed)
					{
						// Corner centres sit at outerRadius - cornerRadius from the origin and
						// innerRadius + cornerRadius from the inner centre; that centre lies
						// beyond the origin from midAngle, hence π minus the angle below.
						if (innerRadius >= outerRadius || sweepAngle > Math.PI)
						{
							temp = (distance + outerRadius - innerRadius) * 0.5d;
							// A corner of at least temp cannot fit between the arcs; it is
							// clamped, both half angles become zero, and only the two corner arcs
							// are drawn.
							if (cornerRadius >= temp)
							{
								outerHalf = 0;
								innerHalf = 0;
								cornerRadius = temp;
							}
							else
							{
								temp = (outerRadius - cornerRadius) * (outerRadius - cornerRadius) - (innerRadius + cornerRadius) * (innerRadius + cornerRadius);
								outerHalf = Math.PI - Math.Acos((distance * distance + temp) / ((distance + distance) * (outerRadius - cornerRadius)));
								innerHalf = Math.Acos((distance * distance - temp) / ((distance + distance) * (innerRadius + cornerRadius)));
							}
							temp = outerRadius - cornerRadius;
							x1 = Math.Cos(midAngle - outerHalf) * temp;
							y1 = Math.Sin(midAngle - outerHalf) * temp;
							x2 = Math.Cos(midAngle + outerHalf) * temp;
							y2 = Math.Sin(midAngle + outerHalf) * temp;
							cornerSize = (Single)(cornerRadius + cornerRadius);
							midAngle *= 180d / Math.PI;
							innerHalf *= 180d / Math.PI;
							outerHalf *= 180d / Math.PI;
							// temp becomes each corner arc's sweep in degrees.
							temp = innerHalf - outerHalf + 180d;
							if (outerHalf > 1E-11)
							{
								path.AddArc(outerOrigin, outerOrigin, outerSize, outerSize, (Single)(midAngle - outerHalf), (Single)(outerHalf + outerHalf));
							}
							path.AddArc((Single)(x2 - cornerRadius), (Single)(y2 - cornerRadius), cornerSize, cornerSize, (Single)(midAngle + outerHalf), (Single)(temp));
							if (innerHalf > 1E-11)
							{
								path.AddArc(innerLeft, innerTop, innerSize, innerSize, (Single)(midAngle + innerHalf), (Single)(-(innerHalf + innerHalf)));
							}
							path.AddArc((Single)(x1 - cornerRadius), (Single)(y1 - cornerRadius), cornerSize, cornerSize, (Single)(midAngle - innerHalf + 180d), (Single)(temp));
						}
						else
						{
							// Corner centres sit at outerRadius + cornerRadius from the origin and
							// innerRadius - cornerRadius from the inner centre.
							temp = (distance + innerRadius - outerRadius) * 0.5d;
							if (cornerRadius >= temp)
							{
								outerHalf = 0;
								innerHalf = 0;
								cornerRadius = temp;
							}
							else
							{
								temp = (outerRadius + cornerRadius) * (outerRadius + cornerRadius) - (innerRadius - cornerRadius) * (innerRadius - cornerRadius);
								outerHalf = Math.Acos((distance * distance + temp) / ((distance + distance) * (outerRadius + cornerRadius)));
								innerHalf = Math.PI - Math.Acos((distance * distance - temp) / ((distance + distance) * (innerRadius - cornerRadius)));
							}
							temp = outerRadius + cornerRadius;
							x1 = Math.Cos(midAngle - outerHalf) * temp;
							y1 = Math.Sin(midAngle - outerHalf) * temp;
							x2 = Math.Cos(midAngle + outerHalf) * temp;
							y2 = Math.Sin(midAngle + outerHalf) * temp;
							cornerSize = (Single)(cornerRadius + cornerRadius);
							midAngle *= 180d / Math.PI;
							innerHalf *= 180d / Math.PI;
							outerHalf *= 180d / Math.PI;
							temp = innerHalf - outerHalf - 180d;
							if (outerHalf > 1E-11)
							{
								path.AddArc(outerOrigin, outerOrigin, outerSize, outerSize, (Single)(midAngle - outerHalf), (Single)(outerHalf + outerHalf));
							}
							path.AddArc((Single)(x2 - cornerRadius), (Single)(y2 - cornerRadius), cornerSize, cornerSize, (Single)(midAngle + outerHalf + 180d), (Single)(temp));
							if (innerHalf > 1E-11)
							{
								path.AddArc(innerLeft, innerTop, innerSize, innerSize, (Single)(midAngle + innerHalf), (Single)(-(innerHalf + innerHalf)));
							}
							path.AddArc((Single)(x1 - cornerRadius), (Single)(y1 - cornerRadius), cornerSize, cornerSize, (Single)(midAngle - innerHalf), (Single)(temp));
						}
					}
					else
					{
						// For a negative inner radius, corner centres sit at outerRadius -
						// cornerRadius and innerRadius - cornerRadius.
						if (innerRadius >= outerRadius || sweepAngle < Math.PI)
						{
							temp = (outerRadius + innerRadius - distance) * 0.5d;
							if (cornerRadius >= temp)
							{
								outerHalf = 0;
								innerHalf = 0;
								cornerRadius = temp;
							}
							else
							{
								temp = (outerRadius - cornerRadius) * (outerRadius - cornerRadius) - (innerRadius - cornerRadius) * (innerRadius - cornerRadius);
								outerHalf = Math.Acos((distance * distance + temp) / ((distance + distance) * (outerRadius - cornerRadius)));
								innerHalf = Math.Acos((distance * distance - temp) / ((distance + distance) * (innerRadius - cornerRadius)));
							}
							temp = outerRadius - cornerRadius;
							x1 = Math.Cos(midAngle - outerHalf) * temp;
							y1 = Math.Sin(midAngle - outerHalf) * temp;
							x2 = Math.Cos(midAngle + outerHalf) * temp;
							y2 = Math.Sin(midAngle + outerHalf) * temp;
							cornerSize = (Single)(cornerRadius + cornerRadius);
							midAngle *= 180d / Math.PI;
							innerHalf *= 180d / Math.PI;
							outerHalf *= 180d / Math.PI;
							temp = 180d - innerHalf - outerHalf;
							if (outerHalf > 1E-11)
							{
								path.AddArc(outerOrigin, outerOrigin, outerSize, outerSize, (Single)(midAngle - outerHalf), (Single)(outerHalf + outerHalf));
							}
							path.AddArc((Single)(x2 - cornerRadius), (Single)(y2 - cornerRadius), cornerSize, cornerSize, (Single)(midAngle + outerHalf), (Single)(temp));
							if (innerHalf > 1E-11)
							{
								path.AddArc(innerLeft, innerTop, innerSize, innerSize, (Single)(midAngle - innerHalf + 180d), (Single)(innerHalf + innerHalf));
							}
							path.AddArc((Single)(x1 - cornerRadius), (Single)(y1 - cornerRadius), cornerSize, cornerSize, (Single)(midAngle + innerHalf + 180d), (Single)(temp));
						}
						else
						{
							// Corner centres sit at outerRadius + cornerRadius and innerRadius +
							// cornerRadius, outside both circles.
							temp = (outerRadius + cornerRadius) * (outerRadius + cornerRadius) - (innerRadius + cornerRadius) * (innerRadius + cornerRadius);
							outerHalf = Math.PI - Math.Acos((distance * distance + temp) / ((distance + distance) * (outerRadius + cornerRadius)));
							innerHalf = Math.PI - Math.Acos((distance * distance - temp) / ((distance + distance) * (innerRadius + cornerRadius)));
							temp = outerRadius + cornerRadius;
							x1 = Math.Cos(midAngle - outerHalf) * temp;
							y1 = Math.Sin(midAngle - outerHalf) * temp;
							x2 = Math.Cos(midAngle + outerHalf) * temp;
							y2 = Math.Sin(midAngle + outerHalf) * temp;
							cornerSize = (Single)(cornerRadius + cornerRadius);
							midAngle *= 180d / Math.PI;
							innerHalf *= 180d / Math.PI;
							outerHalf *= 180d / Math.PI;
							temp = 180d - innerHalf - outerHalf;
							if (outerHalf > 1E-11)
							{
								path.AddArc(outerOrigin, outerOrigin, outerSize, outerSize, (Single)(midAngle - outerHalf), (Single)(outerHalf + outerHalf));
							}
							path.AddArc((Single)(x2 - cornerRadius), (Single)(y2 - cornerRadius), cornerSize, cornerSize, (Single)(midAngle + outerHalf - 180d), (Single)(temp));
							if (innerHalf > 1E-11)
							{
								path.AddArc(innerLeft, innerTop, innerSize, innerSize, (Single)(midAngle - innerHalf + 180d), (Single)(innerHalf + innerHalf));
							}
							path.AddArc((Single)(x1 - cornerRadius), (Single)(y1 - cornerRadius), cornerSize, cornerSize, (Single)(midAngle + innerHalf), (Single)(temp));
						}
					}
				}
			}
			else if (cornerRadius < 1E-11)
			{
				// A sweep of about zero leaves the path empty; otherwise a straight line closes
				// the arc back to its start, so an inner radius of 0, or one too small to span the
				// chord, gives a chord-bounded shape, not a pie.
				if (sweepAngle > 1E-11)
				{
					startAngle *= 180d / Math.PI;
					sweepAngle *= 180d / Math.PI;
					path.AddArc(outerOrigin, outerOrigin, outerSize, outerSize, (Single)startAngle, (Single)sweepAngle);
					path.AddLine((Single)endX, (Single)endY, (Single)startX, (Single)startY);
				}
			}
			else
			{
				// Each corner touches the outer circle from inside and the chord. The segment's
				// height is outerRadius × (1 - cos outerHalf), and temp, half of it, is the
				// largest corner that fits: outer 100 with sweep 90 gives about 14.6, with sweep
				// 240 it gives 75.
				midAngle = Math.PI * 0.5d - outerHalf;
				temp = (1 - Math.Cos(outerHalf)) * outerRadius * 0.5d;
				// At the limit innerHalf equals outerHalf, so the outer sweep drops to zero and
				// that arc is skipped; otherwise innerHalf is the angle trimmed from each end of
				// the outer arc.
				if (cornerRadius >= temp)
				{
					innerHalf = outerHalf;
					cornerRadius = temp;
				}
				else
				{
					innerHalf = Math.Asin((Math.Sin(midAngle) * outerRadius + cornerRadius) / (outerRadius - cornerRadius)) - midAngle;
				}
				startAngle += innerHalf;
				sweepAngle -= innerHalf + innerHalf;
				endAngle -= innerHalf;
				// x1, y1 and x2, y2 are the corner centres; startX, startY and endX, endY become
				// the points where the corners touch the chord, which the closing line joins.
				temp = outerRadius - cornerRadius;
				x1 = Math.Cos(startAngle) * temp;
				y1 = Math.Sin(startAngle) * temp;
				x2 = Math.Cos(endAngle) * temp;
				y2 = Math.Sin(endAngle) * temp;
				temp = Math.PI * 0.5d + midAngle + innerHalf;
				startX = Math.Cos(startAngle - temp) * cornerRadius + x1;
				startY = Math.Sin(startAngle - temp) * cornerRadius + y1;
				endX = Math.Cos(endAngle + temp) * cornerRadius + x2;
				endY = Math.Sin(endAngle + temp) * cornerRadius + y2;
				startAngle *= 180d / Math.PI;
				sweepAngle *= 180d / Math.PI;
				endAngle *= 180d / Math.PI;
				temp *= 180d / Math.PI;
				cornerSize = (Single)(cornerRadius + cornerRadius);
				path.AddArc((Single)(x1 - cornerRadius), (Single)(y1 - cornerRadius), cornerSize, cornerSize, (Single)(startAngle - temp), (Single)(temp));
				if (sweepAngle > 1E-11)
				{
					path.AddArc(outerOrigin, outerOrigin, outerSize, outerSize, (Single)startAngle, (Single)sweepAngle);
				}
				path.AddArc((Single)(x2 - cornerRadius), (Single)(y2 - cornerRadius), cornerSize, cornerSize, (Single)endAngle, (Single)temp);
				path.AddLine((Single)endX, (Single)endY, (Single)startX, (Single)startY);
			}
			return path;
		}
	}
	public enum C1GaugeAlignment
	{
		In = 0,
		Out = 1,
		Center = 2
	}
	public enum C1GaugeBorderStyle
	{
		None = 0,
		Solid = 1,
		Dash = 2,
		Dot = 3,
		DashDot = 4,
		DashDotDot = 5
	}
	public enum C1GaugeBrushType
	{
		None = 0,
		SolidColor = 1,
		Gradient = 2,
		Hatch = 3,
		Texture = 4
	}
	public enum C1GaugeClipOperation
	{
		None = 0,
		Replace = 1,
		Intersect = 2,
		Union = 3,
		Xor = 4,
		Exclude = 5,
		Complement = 6
	}
	/// <summary>
	/// The values work as two bits: FlipX is 1, FlipY is 2 and FlipXY is both, 3.
	/// </summary>
	public enum C1GaugeFlipType
	{
		FlipNone = 0,
		FlipX = 1,
		FlipY = 2,
		FlipXY = 3
	}
	public enum C1GaugeGradientDirection
	{
		Horizontal = 0,
		Vertical = 1,
		ForwardDiagonal = 2,
		BackwardDiagonal = 3,
		RadialInner = 4,
		RadialOuter = 5,
		CornerRay = 6
	}
	public enum C1GaugeGradientFalloff
	{
		Plain = 0,
		Triangular = 1,
		SigmaBell = 2
	}
	/// <summary>
	/// Hatch patterns, with the values of System.Drawing.Drawing2D.HatchStyle.
	/// </summary>
	public enum C1GaugeHatchStyle
	{
		Horizontal = 0,
		Vertical = 1,
		ForwardDiagonal = 2,
		BackwardDiagonal = 3,
		Cross = 4,
		DiagonalCross = 5,
		Percent05 = 6,
		Percent10 = 7,
		Percent20 = 8,
		Percent25 = 9,
		Percent30 = 10,
		Percent40 = 11,
		Percent50 = 12,
		Percent60 = 13,
		Percent70 = 14,
		Percent75 = 15,
		Percent80 = 16,
		Percent90 = 17,
		LightDownwardDiagonal = 18,
		LightUpwardDiagonal = 19,
		DarkDownwardDiagonal = 20,
		DarkUpwardDiagonal = 21,
		WideDownwardDiagonal = 22,
		WideUpwardDiagonal = 23,
		LightVertical = 24,
		LightHorizontal = 25,
		NarrowVertical = 26,
		NarrowHorizontal = 27,
		DarkVertical = 28,
		DarkHorizontal = 29,
		DashedDownwardDiagonal = 30,
		DashedUpwardDiagonal = 31,
		DashedHorizontal = 32,
		DashedVertical = 33,
		SmallConfetti = 34,
		LargeConfetti = 35,
		ZigZag = 36,
		Wave = 37,
		DiagonalBrick = 38,
		HorizontalBrick = 39,
		Weave = 40,
		Plaid = 41,
		Divot = 42,
		DottedGrid = 43,
		DottedDiamond = 44,
		Shingle = 45,
		Trellis = 46,
		Sphere = 47,
		SmallGrid = 48,
		SmallCheckerBoard = 49,
		LargeCheckerBoard = 50,
		OutlinedDiamond = 51,
		SolidDiamond = 52
	}
	public enum C1GaugeImageLayout
	{
		None = 0,
		Tile = 1,
		Center = 2,
		Stretch = 3,
		Zoom = 4
	}
	public enum C1GaugeMarkShape
	{
		Custom = 0,
		Rectangle = 1,
		Round = 2,
		Triangle = 3
	}
	public enum C1GaugeOrientation
	{
		Horizontal = 0,
		Vertical = 1
	}
	public enum C1GaugePointerShape
	{
		Custom = 0,
		Arrow1 = 1,
		Arrow2 = 2,
		Arrow3 = 3,
		Rectangle = 4,
		Round = 5,
		Thumb = 6,
		Triangle = 7
	}
	public enum C1GaugeRangeAntiAliasing
	{
		None = 0,
		LowQuality = 1,
		HighQuality = 2
	}
	/// <summary>
	/// Each value is a rotation index (0 to 3 for 0, 90, 180, 270) plus 4 times a flip index
	/// ordered as in C1GaugeFlipType; Rotate90FlipY is 1 + 4 × 2 = 9.
	/// </summary>
	public enum C1GaugeRotateFlipType
	{
		RotateNoneFlipNone = 0,
		Rotate90FlipNone = 1,
		Rotate180FlipNone = 2,
		Rotate270FlipNone = 3,
		RotateNoneFlipX = 4,
		Rotate90FlipX = 5,
		Rotate180FlipX = 6,
		Rotate270FlipX = 7,
		RotateNoneFlipY = 8,
		Rotate90FlipY = 9,
		Rotate180FlipY = 10,
		Rotate270FlipY = 11,
		RotateNoneFlipXY = 12,
		Rotate90FlipXY = 13,
		Rotate180FlipXY = 14,
		Rotate270FlipXY = 15
	}
	public enum C1GaugeValueColorFalloff
	{
		None = 0,
		Linear = 1,
		Smooth = 2,
		Sharp = 3
	}
	public delegate void GaugeChangedHandler(object sender, GaugeRenderEventArgs e);
	internal interface IGaugeItem : IGaugeElement
	{
		GaugeBrush GetFilling();
		GaugeGradient GetGradient();
	}
	public delegate void GaugeStateChangedHandler(object sender, ElementHitEventArgs e);
	/// <summary>
	/// The mouse methods have the Windows Forms MouseEventHandler signature, so they can be
	/// attached directly to a control's MouseDown, MouseMove and MouseUp events.
	/// </summary>
	internal interface IGaugeRenderer : IGaugeElement
	{
		void Render(System.Drawing.Graphics g, BaseShapeCollection shapes);
		System.Drawing.Region GetRegion(FillableShape shape, double scale);
		FillableShape FindElement(string name);
		void NotifyEnter(object sender);
		void NotifyLeave(object sender);
		void NotifyClick(object sender);
		void NotifyReset(object sender);
		void HandleMouseDown(object sender, System.Windows.Forms.MouseEventArgs e);
		void HandleMouseMove(object sender, System.Windows.Forms.MouseEventArgs e);
		void HandleMouseUp(object sender, System.Windows.Forms.MouseEventArgs e);
		void NotifyDispose(object sender);
	}
	internal enum ElementSide
	{
		Start = 0,
		Middle = 1,
		End = 2,
		Fill = 3
	}
	internal interface IGaugeDrawable
	{
		void Draw(System.Drawing.Graphics g, bool shadow);
		bool IsShadowVisible();
	}
	public delegate void GaugeSelectedHandler(object sender, HitElementEventArgs e);
	public delegate void GaugeMouseHandler(object sender, ElementMouseEventArgs e);
	/// <summary>
	/// Base of IGaugeItem, IGaugeRenderer and IGaugeFlags.
	/// </summary>
	internal interface IGaugeElement
	{
		GaugeBase GetOwner();
		GaugeContainer GetContainer();
		void NotifyChanged(bool value);
	}
	internal interface IGaugeFlags : IGaugeElement
	{
		bool GetEnabled();
		void SetEnabled(bool value);
		bool GetVisible();
	}
	public delegate void GaugeValueHandler(object sender, GaugeValueEventArgs e);
	internal interface IGaugeHost
	{
		bool GetHitTestable();
		void SetHitTestable(bool value);
		bool IsHitTestEnabled();
		IGaugeRenderer GetRenderer();
	}
	/// <summary>
	/// Its members match public members of System.Windows.Forms.Control by name and type, so a
	/// control subclass satisfies it without new code.
	/// </summary>
	internal interface IStyledControl
	{
		System.Drawing.Font Font
		{
			get;
		}
		System.Drawing.Color ForeColor
		{
			get;
		}
		System.Drawing.Color BackColor
		{
			get;
		}
		void Invalidate();
	}
	public delegate void GaugeHoverHandler(object sender, RangeMouseEventArgs e);
	internal enum ElementMode
	{
		Low = 0,
		Medium = 1,
		High = 2,
		Peak = 3
	}
}
