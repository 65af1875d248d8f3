/*
 * Builds and paints a gauge sector: an annular wedge bounded by an outer circle, an inner circle
 * and two straight edges that run parallel to the start and end rays at a distance of centerRadius
 * from them. The seven geometry values are read from and written to XML attributes through the
 * value setters. Render and BuildRegion scale those values by the layout thickness and share
 * BuildPath, which returns a GraphicsPath centred on the origin. Each caller then moves that path
 * to the pixel position. Render also fills and strokes the path and builds a hit region from it.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Resources;
using System.Xml;

namespace C1.Win.C1Gauge
{
	/// <summary>
	/// Sector element of the gauge. Its geometry lives in the seven double fields below, and every
	/// setter that changes one of them calls Invalidate.
	/// </summary>
	public class C1GaugeSector : FillableShape
	{
		/// <summary>
		/// Rad converts degrees to radians and Deg converts radians back. BuildPath works in
		/// radians, while GraphicsPath.AddArc takes degrees.
		/// </summary>
		private const double Rad = 0.017453292519943295;
		private const double Deg = 57.29577951308232;

		/// <summary>
		/// Lengths are in unscaled shape units; Render and BuildRegion multiply them by
		/// bounds.Thickness before building the path.
		/// </summary>
		double cornerRadius;
		double innerOffset;
		double startAngle;
		double sweepAngle = 45;

		/// <summary>
		/// These initial values match the defaults that ReadAttributes and WriteAttributes pass for
		/// the same attributes. A negative innerRadius selects the reversed inner boundary in
		/// BuildPath.
		/// </summary>
		double outerRadius = 100;
		double centerRadius = 10;
		double innerRadius = -20;

		public C1GaugeSector() : base()
		{
		}

		internal override string GetElementName()
		{
			return "sector";
		}

		/// <summary>
		/// Every value goes through its setter, so an attribute that the setter rejects, such as a
		/// negative outerRadius, leaves the current field value in place.
		/// </summary>
		internal override void ReadAttributes(XmlNode node)
		{
			base.ReadAttributes(node);
			this.OuterRadius(XmlAttributeHelper.ReadDoubleAttribute(node, "outerRadius", 100));
			this.CenterRadius(XmlAttributeHelper.ReadDoubleAttribute(node, "centerRadius", 10));
			this.InnerOffset(XmlAttributeHelper.ReadDoubleAttribute(node, "innerOffset", 0));
			this.InnerRadius(XmlAttributeHelper.ReadDoubleAttribute(node, "innerRadius", -20));
			this.CornerRadius(XmlAttributeHelper.ReadDoubleAttribute(node, "cornerRadius", 0));
			this.StartAngle(XmlAttributeHelper.ReadDoubleAttribute(node, "startAngle", 0));
			this.SweepAngle(XmlAttributeHelper.ReadDoubleAttribute(node, "sweepAngle", 45));
		}

		/// <summary>
		/// centerRadius is written from GetOwner() and cornerRadius from GetBehavior(), because
		/// those two getters return these fields. Each call passes the same default value that
		/// ReadAttributes uses.
		/// </summary>
		internal override void WriteAttributes(XmlWriter writer)
		{
			base.WriteAttributes(writer);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "outerRadius", this.OuterRadius(), 100);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "centerRadius", this.GetOwner(), 10);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "innerOffset", this.InnerOffset(), 0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "innerRadius", this.InnerRadius(), -20);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "cornerRadius", this.GetBehavior(), 0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "startAngle", this.StartAngle(), 0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "sweepAngle", this.SweepAngle(), 45);
		}

		internal override GaugeShape CreateInstance()
		{
			return new SectorShape();
		}

		/// <summary>
		/// source must be a SectorShape; the cast throws InvalidCastException for any other
		/// GaugeShape. The fields are copied directly, so Invalidate is not called.
		/// </summary>
		internal override void CopyFrom(GaugeShape source)
		{
			base.CopyFrom(source);

			SectorShape sector = (SectorShape)source;

			outerRadius = sector.outerRadius;
			centerRadius = sector.centerRadius;
			innerOffset = sector.innerOffset;
			innerRadius = sector.innerRadius;
			cornerRadius = sector.cornerRadius;
			startAngle = sector.startAngle;
			sweepAngle = sector.sweepAngle;
		}

		public double OuterRadius()
		{
			return outerRadius;
		}

		/// <summary>
		/// Rejects negative values and NaN, because NaN &gt;= 0.0 is false. Invalidate runs only
		/// when the stored value actually changes.
		/// </summary>
		public void OuterRadius(double value)
		{
			if (value != outerRadius && value >= 0.0)
			{
				outerRadius = value;
				this.Invalidate();
			}
		}

		public double GetOwner()
		{
			return centerRadius;
		}

		/// <summary>
		/// Same rule as OuterRadius: NaN and negative values are ignored.
		/// </summary>
		public void CenterRadius(double value)
		{
			if (value != centerRadius && value >= 0.0)
			{
				centerRadius = value;
				this.Invalidate();
			}
		}

		public double InnerOffset()
		{
			return innerOffset;
		}

		/// <summary>
		/// Any finite value, including a negative one, is accepted. Only NaN is rejected.
		/// </summary>
		public void InnerOffset(double value)
		{
			if (value != innerOffset && !double.IsNaN(value))
			{
				innerOffset = value;
				this.Invalidate();
			}
		}

		public double InnerRadius()
		{
			return innerRadius;
		}

		/// <summary>
		/// A negative value is allowed and meaningful: BuildPath takes its absolute value and
		/// switches to the reversed inner boundary.
		/// </summary>
		public void InnerRadius(double value)
		{
			if (value != innerRadius && !double.IsNaN(value))
			{
				innerRadius = value;
				this.Invalidate();
			}
		}

		public double GetBehavior()
		{
			return cornerRadius;
		}

		/// <summary>
		/// Negative values and NaN are ignored. BuildPath may still clamp the radius further, so
		/// that the rounded corners fit the actual geometry.
		/// </summary>
		public void CornerRadius(double value)
		{
			if (value != cornerRadius && value >= 0.0)
			{
				cornerRadius = value;
				this.Invalidate();
			}
		}

		public double StartAngle()
		{
			return startAngle;
		}

		public void StartAngle(double value)
		{
			if (value != startAngle && !double.IsNaN(value))
			{
				startAngle = value;
				this.Invalidate();
			}
		}

		public double SweepAngle()
		{
			return sweepAngle;
		}

		/// <summary>
		/// Accepts only values strictly inside (-360, 360); NaN fails both comparisons and is
		/// rejected. A negative sweep runs backwards from StartAngle.
		/// </summary>
		public void SweepAngle(double value)
		{
			if (value != sweepAngle && value > -360.0 && value < 360.0)
			{
				sweepAngle = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Draws nothing when the scaled outer radius does not exceed the scaled centre radius.
		/// That guard also keeps Math.Asin(center / outer) in BuildPath within its domain.
		/// </summary>
		internal override void Render(Graphics g, LayoutBounds bounds)
		{
			double outer = this.OuterRadius() * bounds.Thickness;
			double center = this.GetOwner() * bounds.Thickness;

			if (outer <= center)
				return;

			double offset = this.InnerOffset() * bounds.Thickness;
			double inner = this.InnerRadius() * bounds.Thickness;
			double corner = this.GetBehavior() * bounds.Thickness;
			// GDI+ measures angles clockwise from the +x axis, with y pointing down. Adding 270
			// makes StartAngle 0 point straight up.
			double start = this.StartAngle() + 270;
			double sweep = this.SweepAngle();

			this.RenderWithOwner(g);

			GraphicsPath gp = this.BuildPath(start, sweep, offset, inner, outer, center, corner);

			float x = this.ToPixelX(bounds);
			float y = this.ToPixelY(bounds);

			// The path is built around the origin, so the translation places the sector's centre
			// at the pixel point returned by ToPixelX and ToPixelY.
			g.TranslateTransform(x, y);

			// The brush covers the bounding square of the whole outer circle, not only the wedge.
			// With outer 100, that square runs from -100 to 100 on both axes.
			DoubleRectangle rect = new DoubleRectangle(-outer, -outer, outer + outer, outer + outer);

			Brush br = this.Filling.CreateBrush(rect);
			if (br != null)
			{
				g.FillPath(br, gp);
				br.Dispose();
			}

			Pen pn = this.Border.CreatePen(bounds.Thickness);
			if (pn != null)
			{
				g.DrawPath(pn, gp);
				pn.Dispose();
			}

			// ResetTransform clears the whole transform, so the hit region below applies its own
			// translation through a Matrix instead.
			g.ResetTransform();

			Matrix m = new Matrix();
			m.Translate(x, y);

			Region reg = new Region(gp);
			reg.Transform(m);
			m.Dispose();

			HitRegion v = new HitRegion(this);
			v.Union(reg);
			reg.Dispose();

			// The hit region is cut down to the current clip before it is passed to ApplyEffects.
			v.Intersect(g.Clip);
			this.ApplyEffects(v);

			gp.Dispose();

			this.PaintOwner(g);
		}

		/// <summary>
		/// Builds the same outline as Render, with lengths multiplied by both thickness and scale.
		/// Returns null when the outer radius is not larger than the centre radius, so callers must
		/// handle null.
		/// </summary>
		internal override Region BuildRegion(LayoutBounds bounds, double scale)
		{
			double factor = bounds.Thickness * scale;
			double outer = this.OuterRadius() * factor;
			double center = this.GetOwner() * factor;

			if (outer <= center)
				return null;

			double offset = this.InnerOffset() * factor;
			double inner = this.InnerRadius() * factor;
			double corner = this.GetBehavior() * factor;
			double start = this.StartAngle() + 270;
			double sweep = this.SweepAngle();

			GraphicsPath gp = this.BuildPath(start, sweep, offset, inner, outer, center, corner);

			Region reg = new Region(gp);
			reg.Translate(this.ToPixelX(bounds), this.ToPixelY(bounds));
			gp.Dispose();
			return reg;
		}

		/// <summary>
		/// Takes lengths already scaled to pixels and angles in degrees, and returns an outline
		/// centred on the origin. When an inner offset is set, sweep is below 180 degrees and the
		/// offset inner circle fits, one of the offset branches builds and returns the path.
		/// Otherwise the code falls through to the general outline, which ignores the offset.
		/// </summary>
		private GraphicsPath BuildPath(double start, double sweep, double offset, double inner, double outer, double center, double corner)
		{
			GraphicsPath gp = new GraphicsPath();

			// Normalizes a negative sweep into an equal positive one. For example, start 300 and
			// sweep -45 become start 255 and sweep 45, which is the same arc.
			if (sweep < 0.0)
			{
				start += sweep;
				sweep = Math.Abs(sweep);
			}

			start *= Rad;
			sweep *= Rad;

			double end = start + sweep;
			float outerPos = (float)-outer;
			float outerSize = (float)(outer + outer);
			double temp, len, aux;
			// Angle at the origin between a ray and the point where an edge, offset from that ray
			// by center, meets the outer circle. Example: center 10 and outer 100 give about 5.74
			// degrees.
			double centerAngle = Math.Asin(center / outer);
			bool reversed = false;

			// A negative inner radius selects the side of the inner circle that faces away from
			// the outer arc, so the inner disk is enclosed by the outline instead of cut out of
			// it.
			if (inner < 0.0)
			{
				inner = Math.Abs(inner);
				reversed = true;
			}

			double x1, y1, x2, y2, x3, y3, x4, y4, x5, y5, x6, y6;
			float innerSize, cornerSize, cornerSweep;
			double halfSweep, mid, offsetX, offsetY;
			float innerX, innerY;
			bool fits;

			// The inner circle's centre is moved by offset along the bisector angle mid. offsetX
			// and offsetY are that displaced centre.
			if (offset != 0.0 && sweep < Math.PI)
			{
				halfSweep = sweep * 0.5;
				mid = start + halfSweep;
				temp = Math.Cos(mid);
				len = Math.Sin(mid);
				offsetX = temp * offset;
				offsetY = len * offset;
				x1 = temp * outer;
				y1 = len * outer;

				if (reversed)
				{
					temp = -temp;
					len = -len;
				}

				x2 = temp * inner + offsetX;
				y2 = len * inner + offsetY;

				// Half the distance between the outer and inner points on the bisector. The corner
				// radius is kept just below it so that corners from both ends cannot overlap.
				temp = Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1)) * 0.5;
				if (corner >= temp)
					corner = temp - 1E-11;

				innerX = (float)(offsetX - inner);
				innerY = (float)(offsetY - inner);
				innerSize = (float)(inner + inner);
				fits = true;

				// Zero sweep: the two edges become parallel and form a strip of half-width center
				// along the bisector.
				if (sweep < 1E-11)
				{
					if (inner < center)
					{
						fits = false;
					}
					else
					{
						// The inner circle must reach the strip edges (inner >= center). The
						// points where it meets them must also lie inside the outer end, which
						// lies at outer·cos(centerAngle) along the bisector. Otherwise fits stays
						// false and the general outline is used.
						temp = Math.Sqrt(inner * inner - center * center);
						if (!reversed)
						{
							temp = offset + temp;
						}
						else
						{
							temp = offset - temp;
						}
						if (temp > Math.Cos(halfSweep + centerAngle) * outer)
							fits = false;
					}

					if (fits)
					{
						// In a strip of half-width center, a corner circle must be smaller than
						// center. The 1E-11 margin keeps the Asin argument below positive.
						if (corner >= center)
							corner = center - 1E-11;
						if (corner < 0.0)
							corner = 0.0;

						cornerSize = (float)(corner + corner);

						len = outer - corner;
						// The outer end is either a plain outer arc of ±centerAngle, or two corner
						// arcs with a shorter outer arc between them. x5/y5 and x6/y6 are where
						// these meet the straight edges.
						if (corner < 1E-11)
						{
							x5 = Math.Cos(mid - centerAngle) * len;
							y5 = Math.Sin(mid - centerAngle) * len;
							x6 = Math.Cos(mid + centerAngle) * len;
							y6 = Math.Sin(mid + centerAngle) * len;
							if (centerAngle > 1E-11)
								gp.AddArc(outerPos, outerPos, outerSize, outerSize, (float)((mid - centerAngle) * Deg), (float)((centerAngle + centerAngle) * Deg));
							else
							{
								x6 = x5;
								y6 = y5;
							}
						}
						else
						{
							// The corner circles' centres lie at distance outer − corner from the
							// origin and at distance center − corner from the bisector. temp is
							// their angle on either side of mid.
							temp = Math.Asin((center - corner) / len);
							x1 = Math.Cos(mid - temp) * len;
							y1 = Math.Sin(mid - temp) * len;
							x2 = Math.Cos(mid + temp) * len;
							y2 = Math.Sin(mid + temp) * len;
							x5 = Math.Cos(mid - Math.PI * 0.5) * corner + x1;
							y5 = Math.Sin(mid - Math.PI * 0.5) * corner + y1;
							x6 = Math.Cos(mid + Math.PI * 0.5) * corner + x2;
							y6 = Math.Sin(mid + Math.PI * 0.5) * corner + y2;
							cornerSweep = (float)((Math.PI * 0.5 - temp) * Deg);
							gp.AddArc((float)(x1 - corner), (float)(y1 - corner), cornerSize, cornerSize, (float)((mid - Math.PI * 0.5) * Deg), cornerSweep);
							if (temp > 1E-11)
								gp.AddArc(outerPos, outerPos, outerSize, outerSize, (float)((mid - temp) * Deg), (float)((temp + temp) * Deg));
							gp.AddArc((float)(x2 - corner), (float)(y2 - corner), cornerSize, cornerSize, (float)((mid + temp) * Deg), cornerSweep);
						}

						// Non-reversed inner end: the corner circles touch the inner circle from
						// outside, so their centres lie at distance inner + corner from the offset
						// centre. The inner arc is drawn with negative sweep so that the outline
						// keeps its direction.
						if (!reversed)
						{
							len = inner + corner;
							temp = Math.Asin((center - corner) / len);
							x1 = Math.Cos(mid - temp) * len + offsetX;
							y1 = Math.Sin(mid - temp) * len + offsetY;
							x2 = Math.Cos(mid + temp) * len + offsetX;
							y2 = Math.Sin(mid + temp) * len + offsetY;

							if (corner < 1E-11)
							{
								gp.AddLine((float)x6, (float)y6, (float)x2, (float)y2);
								if (temp > 1E-11)
									gp.AddArc(innerX, innerY, innerSize, innerSize, (float)((mid + temp) * Deg), (float)(-(temp + temp) * Deg));
								else
								{
									x1 = x2;
									y1 = y2;
								}
								gp.AddLine((float)x1, (float)y1, (float)x5, (float)y5);
							}
							else
							{
								x3 = Math.Cos(mid - Math.PI * 0.5) * corner + x1;
								y3 = Math.Sin(mid - Math.PI * 0.5) * corner + y1;
								x4 = Math.Cos(mid + Math.PI * 0.5) * corner + x2;
								y4 = Math.Sin(mid + Math.PI * 0.5) * corner + y2;
								cornerSweep = (float)((Math.PI * 0.5 + temp) * Deg);

								gp.AddLine((float)x6, (float)y6, (float)x4, (float)y4);
								gp.AddArc((float)(x2 - corner), (float)(y2 - corner), cornerSize, cornerSize, (float)((mid + Math.PI * 0.5) * Deg), cornerSweep);
								if (temp > 1E-11)
									gp.AddArc(innerX, innerY, innerSize, innerSize, (float)((mid + temp) * Deg), (float)(-(temp + temp) * Deg));
								gp.AddArc((float)(x1 - corner), (float)(y1 - corner), cornerSize, cornerSize, (float)((mid - temp + Math.PI) * Deg), cornerSweep);
								gp.AddLine((float)x3, (float)y3, (float)x5, (float)y5);
							}
						}
						else
						{
							// Reversed inner end: the corner circles sit inside the inner circle,
							// at distance inner − corner from it. mid is turned by π so that the
							// arc is taken on the far side.
							len = inner - corner;
							temp = Math.Asin((center - corner) / len);
							mid += Math.PI;
							x1 = Math.Cos(mid + temp) * len + offsetX;
							y1 = Math.Sin(mid + temp) * len + offsetY;
							x2 = Math.Cos(mid - temp) * len + offsetX;
							y2 = Math.Sin(mid - temp) * len + offsetY;

							if (corner < 1E-11)
							{
								gp.AddLine((float)x6, (float)y6, (float)x2, (float)y2);
								if (temp > 1E-11)
									gp.AddArc(innerX, innerY, innerSize, innerSize, (float)((mid - temp) * Deg), (float)((temp + temp) * Deg));
								else
								{
									x1 = x2;
									y1 = y2;
								}
								gp.AddLine((float)x1, (float)y1, (float)x5, (float)y5);
							}
							else
							{
								x3 = Math.Cos(mid + Math.PI * 0.5) * corner + x1;
								y3 = Math.Sin(mid + Math.PI * 0.5) * corner + y1;
								x4 = Math.Cos(mid - Math.PI * 0.5) * corner + x2;
								y4 = Math.Sin(mid - Math.PI * 0.5) * corner + y2;
								cornerSweep = (float)((Math.PI * 0.5 - temp) * Deg);

								gp.AddLine((float)x6, (float)y6, (float)x4, (float)y4);
								gp.AddArc((float)(x2 - corner), (float)(y2 - corner), cornerSize, cornerSize, (float)((mid - Math.PI * 0.5) * Deg), cornerSweep);
								if (temp > 1E-11)
									gp.AddArc(innerX, innerY, innerSize, innerSize, (float)((mid - temp) * Deg), (float)((temp + temp) * Deg));
								gp.AddArc((float)(x1 - corner), (float)(y1 - corner), cornerSize, cornerSize, (float)((mid + temp) * Deg), cornerSweep);
								gp.AddLine((float)x3, (float)y3, (float)x5, (float)y5);
							}
						}

						return gp;
					}
				}
				else
				{
					// len is sin(halfSweep) from here on. With center 0, the edges are the rays
					// themselves.
					len = Math.Sin(halfSweep);
					// Largest circle that fits inside the outer circle and touches both edges,
					// (outer·s + center)/(1 + s). With outer 100, center 10 and sweep 60 degrees
					// (s = 0.5), that is 60 / 1.5 = 40.
					temp = (outer * len + center) / (1.0 + len);
					if (temp <= corner)
						corner = temp - 1E-11;

					// The two offset edges cross on the bisector at the signed distance -center/s,
					// which is behind the origin for a positive center. After offset -= temp,
					// offset is measured from that apex.
					temp = -center / len;
					// The distance from the inner circle's centre to each edge is (offset −
					// temp)·s. If inner is smaller than that, the circle does not touch the edges
					// and the offset layout is abandoned.
					if (inner < (offset - temp) * len)
						fits = false;
					else
					{
						// Law of cosines: the squared distance from the offset centre to the point
						// where an edge meets the outer circle, which lies at angle halfSweep +
						// centerAngle from the bisector.
						aux = outer * outer + offset * offset - outer * offset * Math.Cos(halfSweep + centerAngle) * 2.0;
						offset -= temp;

						if (!reversed)
						{
							if (offset < -inner || inner * inner > aux)
								fits = false;
						}
						else
						{
							if (offset < inner)
								fits = false;
							else if (inner * inner < aux)
							{
								aux = Math.Sqrt(outer * outer + temp * temp - outer * temp * Math.Cos(halfSweep + centerAngle) * 2.0);
								if (aux / Math.Cos(halfSweep) < offset)
									fits = false;
							}
						}
					}

					if (fits)
					{
						// Limit for a corner circle that touches one edge and the inner circle:
						// (offset ± inner)·s/(1 − s), measured from the apex. The + form is for an
						// outside touch (non-reversed), and the − form is for an inside touch.
						temp = len / (1.0 - len);
						if (!reversed)
						{
							temp *= offset + inner;
						}
						else
						{
							temp *= offset - inner;
						}
						if (temp <= corner)
							corner = temp - 1E-11;

						if (corner < 0.0)
							corner = 0.0;

						aux = len;
						cornerSize = (float)(corner + corner);

						if (corner < 1E-11)
						{
							len = outer - corner;
							temp = halfSweep + centerAngle;
							x5 = Math.Cos(mid - temp) * len;
							y5 = Math.Sin(mid - temp) * len;
							x6 = Math.Cos(mid + temp) * len;
							y6 = Math.Sin(mid + temp) * len;
							if (temp > 1E-11)
								gp.AddArc(outerPos, outerPos, outerSize, outerSize, (float)((mid - temp) * Deg), (float)((temp + temp) * Deg));
							else
							{
								x6 = x5;
								y6 = y5;
							}
						}
						else
						{
							// x1/y1 and x2/y2 here are the feet of the edges, at distance center
							// perpendicular to the start and end rays.
							temp = start - Math.PI * 0.5;
							x1 = Math.Cos(temp) * center;
							y1 = Math.Sin(temp) * center;
							temp = end + Math.PI * 0.5;
							x2 = Math.Cos(temp) * center;
							y2 = Math.Sin(temp) * center;

							// Distance along the edge to where the outer corner circle touches it,
							// sqrt((outer − corner)² − (center − corner)²), written in expanded
							// form.
							len = Math.Sqrt(outer * outer + (center - outer) * corner * 2.0 - center * center);
							x5 = Math.Cos(start) * len + x1;
							y5 = Math.Sin(start) * len + y1;
							x6 = Math.Cos(end) * len + x2;
							y6 = Math.Sin(end) * len + y2;

							// Rotates start and end inward by the angle of the corner circles'
							// centres. The outer arc between the two corners shrinks by twice that
							// amount.
							temp = Math.Asin((corner - center) / (outer - corner));
							start += temp;
							sweep -= temp + temp;
							end -= temp;
							len = outer - corner;
							x1 = Math.Cos(start) * len;
							y1 = Math.Sin(start) * len;
							x2 = Math.Cos(end) * len;
							y2 = Math.Sin(end) * len;

							start *= Deg;
							sweep *= Deg;
							end *= Deg;
							temp = (Math.PI * 0.5 + temp) * Deg;

							gp.AddArc((float)(x1 - corner), (float)(y1 - corner), cornerSize, cornerSize, (float)(start - temp), (float)temp);
							if (sweep > 1E-11)
								gp.AddArc(outerPos, outerPos, outerSize, outerSize, (float)start, (float)sweep);
							gp.AddArc((float)(x2 - corner), (float)(y2 - corner), cornerSize, cornerSize, (float)end, (float)temp);
						}

						if (!reversed)
						{
							// Law of sines in a triangle with three corners. The first is the
							// inner circle's centre. The second is where the lines parallel to the
							// edges, at distance corner, cross the bisector. The third is a corner
							// circle's centre. aux becomes the half-angle about the inner centre
							// between the two corner centres.
							temp = corner / aux - offset;
							aux = Math.Sin(Math.PI - halfSweep) * temp / (inner + corner);
							aux = halfSweep - Math.Asin(aux);
							len = inner + corner;
							x1 = Math.Cos(mid - aux) * len + offsetX;
							y1 = Math.Sin(mid - aux) * len + offsetY;
							x2 = Math.Cos(mid + aux) * len + offsetX;
							y2 = Math.Sin(mid + aux) * len + offsetY;

							if (corner < 1E-11)
							{
								gp.AddLine((float)x6, (float)y6, (float)x2, (float)y2);
								if (aux > 1E-11)
									gp.AddArc(innerX, innerY, innerSize, innerSize, (float)((mid + aux) * Deg), (float)(-(aux + aux) * Deg));
								else
								{
									x1 = x2;
									y1 = y2;
								}
								gp.AddLine((float)x1, (float)y1, (float)x5, (float)y5);
							}
							else
							{
								temp = halfSweep + Math.PI * 0.5;
								x3 = Math.Cos(mid - temp) * corner + x1;
								y3 = Math.Sin(mid - temp) * corner + y1;
								x4 = Math.Cos(mid + temp) * corner + x2;
								y4 = Math.Sin(mid + temp) * corner + y2;
								cornerSweep = (float)((Math.PI * 0.5 + aux - halfSweep) * Deg);

								gp.AddLine((float)x6, (float)y6, (float)x4, (float)y4);
								gp.AddArc((float)(x2 - corner), (float)(y2 - corner), cornerSize, cornerSize, (float)((mid + temp) * Deg), cornerSweep);
								if (aux > 1E-11)
									gp.AddArc(innerX, innerY, innerSize, innerSize, (float)((mid + aux) * Deg), (float)(-(aux + aux) * Deg));
								gp.AddArc((float)(x1 - corner), (float)(y1 - corner), cornerSize, cornerSize, (float)((mid - aux + Math.PI) * Deg), cornerSweep);
								gp.AddLine((float)x3, (float)y3, (float)x5, (float)y5);
							}
						}
						else
						{
							// Reversed counterpart of the law-of-sines step. It uses inner −
							// corner, because these corner circles sit inside the inner circle.
							temp = offset - corner / aux;
							aux = temp * aux / (inner - corner);
							aux = Math.Asin(aux) - halfSweep;

							mid += Math.PI;
							len = inner - corner;
							x1 = Math.Cos(mid + aux) * len + offsetX;
							y1 = Math.Sin(mid + aux) * len + offsetY;
							x2 = Math.Cos(mid - aux) * len + offsetX;
							y2 = Math.Sin(mid - aux) * len + offsetY;

							if (corner < 1E-11)
							{
								gp.AddLine((float)x6, (float)y6, (float)x2, (float)y2);
								if (aux > 1E-11)
									gp.AddArc(innerX, innerY, innerSize, innerSize, (float)((mid - aux) * Deg), (float)((aux + aux) * Deg));
								else
								{
									x1 = x2;
									y1 = y2;
								}
								gp.AddLine((float)x1, (float)y1, (float)x5, (float)y5);
							}
							else
							{
								temp = Math.PI * 0.5 - halfSweep;
								x3 = Math.Cos(mid + temp) * corner + x1;
								y3 = Math.Sin(mid + temp) * corner + y1;
								x4 = Math.Cos(mid - temp) * corner + x2;
								y4 = Math.Sin(mid - temp) * corner + y2;
								cornerSweep = (float)((Math.PI * 0.5 - aux - halfSweep) * Deg);

								gp.AddLine((float)x6, (float)y6, (float)x4, (float)y4);
								gp.AddArc((float)(x2 - corner), (float)(y2 - corner), cornerSize, cornerSize, (float)((mid - temp) * Deg), cornerSweep);
								if (aux > 1E-11)
									gp.AddArc(innerX, innerY, innerSize, innerSize, (float)((mid - aux) * Deg), (float)((aux + aux) * Deg));
								gp.AddArc((float)(x1 - corner), (float)(y1 - corner), cornerSize, cornerSize, (float)((mid + aux) * Deg), cornerSweep);
								gp.AddLine((float)x3, (float)y3, (float)x5, (float)y5);
							}
						}
						return gp;
					}
				}
			}

			// General outline with no offset: inner is clamped into [center, outer], so the
			// straight edges meet the inner circle and never pass beyond the outer one.
			if (inner < center)
			{
				inner = center;
			}
			if (inner > outer)
			{
				inner = outer;
			}

			// If inner equals outer, the reversed form is the full outer circle. The other form
			// traces the outer arc forward and back, which encloses no area.
			if (inner == outer)
			{
				if (reversed)
				{
					gp.AddEllipse(outerPos, outerPos, outerSize, outerSize);
				}
				else
				{
					start = (start - centerAngle) * Deg;
					sweep = (sweep + centerAngle + centerAngle) * Deg;

					if (sweep > 1E-11)
					{
						gp.AddArc(outerPos, outerPos, outerSize, outerSize, (float)start, (float)sweep);
						gp.AddArc(outerPos, outerPos, outerSize, outerSize, (float)(start + sweep), (float)(-sweep));
					}
				}
				return gp;
			}

			bool hasInner = inner > 0.0;

			if (reversed)
			{
				// With a reversed sweep over 180 degrees, the edges cross behind the origin at
				// distance center / sin((2π − sweep)/2). If the inner circle is smaller, the edges
				// meet at that crossing point and no inner arc is drawn.
				if (sweep > Math.PI && center > 0.0)
				{
					temp = (2 * Math.PI - sweep) * 0.5;
					temp = center / Math.Sin(temp);

					if (inner < temp)
					{
						hasInner = false;
						inner = temp;
					}
				}
			}

			// The corner radius is clamped three ways. The first limit is half the straight edge
			// length: with outer 100, inner 50 and center 0, that is 25. For sweeps under 180
			// degrees, it is also held below the largest circle that fits inside the outer arc,
			// and, for a non-reversed inner arc, below the largest circle that fits outside the
			// inner arc.
			if (corner > 0.0)
			{
				temp = center * center;
				temp = (Math.Sqrt(outer * outer - temp) - Math.Sqrt(inner * inner - temp)) * 0.5;
				if (temp <= corner)
					corner = temp - 1E-11;

				if (sweep < Math.PI)
				{
					len = Math.Sin(sweep * 0.5);
					temp = (outer * len + center) / (1.0 + len);
					if (temp <= corner)
						corner = temp - 1E-11;

					if (hasInner && !reversed)
					{
						temp = (inner * len + center) / (1.0 - len);
						if (temp <= corner)
							corner = temp - 1E-11;
					}
				}
				if (corner < 0.0)
					corner = 0.0;
			}

			// Feet of the two edges, at distance center perpendicular to the start and end
			// directions. Every edge point is one of these feet plus a distance along its ray.
			temp = start - Math.PI * 0.5;
			x1 = Math.Cos(temp) * center;
			y1 = Math.Sin(temp) * center;
			temp = end + Math.PI * 0.5;
			x2 = Math.Cos(temp) * center;
			y2 = Math.Sin(temp) * center;

			// A non-reversed inner arc with rounded corners needs the point where the inner corner
			// circle touches the edge. In every other case, the point is where the edge meets the
			// inner circle itself.
			if (hasInner && !reversed)
			{
				len = Math.Sqrt(inner * inner + (center + inner) * corner * 2.0 - center * center);
			}
			else
			{
				len = Math.Sqrt(inner * inner - center * center);
			}

			x3 = Math.Cos(start) * len + x1;
			y3 = Math.Sin(start) * len + y1;
			x4 = Math.Cos(end) * len + x2;
			y4 = Math.Sin(end) * len + y2;

			len = Math.Sqrt(outer * outer + (center - outer) * corner * 2.0 - center * center);
			x5 = Math.Cos(start) * len + x1;
			y5 = Math.Sin(start) * len + y1;
			x6 = Math.Cos(end) * len + x2;
			y6 = Math.Sin(end) * len + y2;

			float innerPos = (float)(-inner);
			innerSize = (float)(inner + inner);
			cornerSize = (float)(corner + corner);
			double savedStart = start;
			double savedSweep = sweep;
			// The outline runs up the start edge, across the outer end, down the end edge and back
			// along the inner side.
			gp.AddLine((float)x3, (float)y3, (float)x5, (float)y5);

			// With sharp corners, the outer arc spans the sweep plus centerAngle on each side, so
			// that it ends exactly on the edges.
			if (corner < 1E-11)
			{
				start = (start - centerAngle) * Deg;
				sweep = (sweep + centerAngle + centerAngle) * Deg;
				if (sweep > 1E-11)
				{
					gp.AddArc(outerPos, outerPos, outerSize, outerSize, (float)start, (float)sweep);
				}
				else
				{
					// A zero-length outer arc collapses both edges onto the start edge, so the
					// later AddLine calls stay connected.
					x6 = x5;
					y6 = y5;
					x4 = x3;
					y4 = y3;
				}
			}
			else
			{
				// The corner circle's centre lies at distance center − corner from the ray, which
				// is why the corrected angle is asin((corner − center)/(outer − corner)).
				temp = Math.Asin((corner - center) / (outer - corner));
				start += temp;
				sweep -= temp + temp;
				end -= temp;
				len = outer - corner;
				x1 = Math.Cos(start) * len;
				y1 = Math.Sin(start) * len;
				x2 = Math.Cos(end) * len;
				y2 = Math.Sin(end) * len;

				start *= Deg;
				sweep *= Deg;
				end *= Deg;
				temp = (Math.PI * 0.5 + temp) * Deg;
				gp.AddArc((float)(x1 - corner), (float)(y1 - corner), cornerSize, cornerSize, (float)(start - temp), (float)temp);
				if (sweep > 1E-11)
					gp.AddArc(outerPos, outerPos, outerSize, outerSize, (float)start, (float)sweep);
				gp.AddArc((float)(x2 - corner), (float)(y2 - corner), cornerSize, cornerSize, (float)end, (float)temp);
			}

			gp.AddLine((float)x6, (float)y6, (float)x4, (float)y4);

			if (hasInner)
			{
				// Arcs of the inner circle run from the end edge back to the start edge; the angle
				// is widened by asin(center / inner) on each side.
				if (reversed || corner < 1E-11)
				{
					temp = Math.Asin(center / inner);
					start = (savedStart - temp) * Deg;
					sweep = (savedSweep + temp + temp) * Deg;
					start += sweep;
					// Reversed: a positive 360 − sweep traces the complementary part of the inner
					// circle, round the far side of the origin. Non-reversed: a negative sweep
					// returns along the near part.
					if (reversed)
					{
						sweep = 360 - sweep;
					}
					else
					{
						sweep = -sweep;
					}
					if (Math.Abs(sweep) > 1E-11)
						gp.AddArc(innerPos, innerPos, innerSize, innerSize, (float)start, (float)sweep);
				}
				else
				{
					// Rounded inner corners: the corner circles touch the inner circle from
					// outside, so their centres are at inner + corner. The arcs are started 180
					// degrees round, so they curve toward the inner arc.
					start = savedStart;
					sweep = savedSweep;
					end = start + sweep;

					temp = Math.Asin((corner - center) / (inner + corner));
					start += temp;
					sweep -= temp + temp;
					end -= temp;

					len = inner + corner;
					x1 = Math.Cos(start) * len;
					y1 = Math.Sin(start) * len;
					x2 = Math.Cos(end) * len;
					y2 = Math.Sin(end) * len;

					start *= Deg;
					sweep *= Deg;
					end *= Deg;
					temp = (Math.PI * 0.5 - temp) * Deg;
					gp.AddArc((float)(x2 - corner), (float)(y2 - corner), cornerSize, cornerSize, (float)(end + 180 - temp), (float)temp);
					if (sweep > 1E-11)
						gp.AddArc(innerPos, innerPos, innerSize, innerSize, (float)end, (float)(-sweep));
					gp.AddArc((float)(x1 - corner), (float)(y1 - corner), cornerSize, cornerSize, (float)(start + 180), (float)temp);
				}
			}
			return gp;
		}
	}
}
