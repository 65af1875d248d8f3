/*
 * Draws one chart group inside a plot area. It maps data to pixels with scaling and translation
 * matrices, paints alarm zones, and turns polylines into 3D ribbons. A renderer gets the
 * data-to-pixel transform from getNewMatrixD and passes it to calculatePixelLimits, which stores
 * the pixel bounds and direction flags in protected fields. drawLines3D then reads those fields,
 * together with middlebaseline and bp, so they must hold current values before it runs. It clips
 * each segment to the bounds and draws faces, boundary caps and base strips, leaving lpoly and
 * fpoly for the caller. When the chart is inverted, X and Y swap roles throughout.
 */
namespace C1.Win.C1Chart
{
	using System;
	using System.Drawing;

	using C1.Win.C1ChartBase;

	/// <summary>
	/// Shared base for group renderers: it holds the plot area and the group being drawn and offers
	/// matrix, alarm-zone and 3D line helpers to derived classes such as AreaPlot.
	/// </summary>
	internal class c1DataDraw
	{
		internal ChartPlot m_plotarea;
		internal ChartGroup m_group;

		internal c1DataDraw(ChartPlot plotarea, ChartGroup group)
		{
			m_plotarea = plotarea;
			m_group = group;
		}
		/// <summary>
		/// These accessors read through the plot area and group on every call, so they always
		/// return the current chart settings rather than a snapshot.
		/// </summary>
		internal ChartArea _chartarea { get { return m_plotarea._chartarea; } }

		internal C1Chart _chart { get { return m_plotarea._chart; } }

		internal bool _outline { get { return m_group.m_outline; } }

		internal Color _outlineColor { get { return m_plotarea.Style.ForeColor; } }

		internal bool _inverted { get { return _chartarea.Inverted; } }

		/// <summary>
		/// Does nothing here; a derived renderer supplies the actual data drawing.
		/// </summary>
		public virtual void DrawData(Graphics g, Rectangle r)
		{ }

		/// <summary>
		/// Thin wrappers over the shared chart utilities, kept so derived renderers can call them
		/// without a class prefix.
		/// </summary>
		internal int intDiv(int num, int dvr)
		{
			return baseChartUtils.IntDiv(num, dvr);
		}

		internal int half(int num)
		{
			return baseChartUtils.Half(num);
		}

		internal int asInt(float fval)
		{
			return baseChartUtils.AsInt(fval);
		}

		internal int asInt(double fval)
		{
			return baseChartUtils.AsInt(fval);
		}

		/// <summary>
		/// Converts integer rectangles and points to float form for the float-based drawing calls.
		/// </summary>
		internal RectangleF asRectF(Rectangle r)
		{
			return new RectangleF((float)r.X, (float)r.Y, (float)r.Width, (float)r.Height);
		}

		internal PointF asPointF(Point p)
		{
			return new PointF((float)p.X, (float)p.Y);
		}

		/// <summary>
		/// In the inverted case the matrix swaps the axes. GDI+ maps a point as x' = x*m11 + y*m21
		/// + dx and y' = x*m12 + y*m22 + dy, so a data x feeds the screen y. Example: with
		/// axScaling 10 and axTranslation 5, data x = 2 lands at screen y = 25.
		/// </summary>
		internal System.Drawing.Drawing2D.Matrix getNewMatrix(double axScaling, double ayScaling, double axTranslation, double ayTranslation, bool isInverted)
		{
			System.Drawing.Drawing2D.Matrix mat = null;
			if (isInverted)
			{
				mat = new System.Drawing.Drawing2D.Matrix(0f, (float)axScaling, (float)ayScaling, 0f, (float)ayTranslation, (float)axTranslation);
			}
			else
			{
				mat = new System.Drawing.Drawing2D.Matrix((float)axScaling, 0f, 0f, (float)ayScaling, (float)axTranslation, (float)ayTranslation);
			}
			return mat;
		}

		internal System.Drawing.Drawing2D.Matrix getNewMatrix(double axScaling, double ayScaling, double axTranslation, double ayTranslation)
		{
			// Uses the chart area's current Inverted flag.
			return getNewMatrix(axScaling, ayScaling, axTranslation, ayTranslation, _inverted);
		}

		/// <summary>
		/// Same layout as getNewMatrix but built on MatrixD, so coordinates stay in double
		/// precision until they are converted to pixels.
		/// </summary>
		internal MatrixD getNewMatrixD(double axScaling, double ayScaling, double axTranslation, double ayTranslation, bool isInverted)
		{
			MatrixD mat = null;
			if (isInverted)
			{
				mat = new MatrixD(0, axScaling, ayScaling, 0, ayTranslation, axTranslation);
			}
			else
			{
				mat = new MatrixD(axScaling, 0, 0, ayScaling, axTranslation, ayTranslation);
			}
			return mat;
		}

		/// <summary>
		/// A flat group drawn in a 3D view gets its translation moved by the view's depth deltas,
		/// but only when it is not the first group in drawing order. This puts its drawing at the
		/// offset depth rather than on the front plane.
		/// </summary>
		internal MatrixD getNewMatrixD(double axScaling, double ayScaling, double axTranslation, double ayTranslation)
		{
			if (!m_group.Is3DPlot && m_plotarea.m_view3d.Is3D && (_chart.ChartGroups.ChartGroupsCollection._getDrawingOrder(m_group) != 0))
			{
				float tdx = m_plotarea.m_view3d.DeltaX;
				float tdy = m_plotarea.m_view3d.DeltaY;
				// On inverted charts the axes are swapped, so the X and Y depth deltas are swapped
				// to match.
				if (_inverted)
				{
					tdx = tdy;
					tdy = m_plotarea.m_view3d.DeltaX;
				}
				return getNewMatrixD(axScaling, ayScaling, axTranslation + tdx, ayTranslation + tdy, _inverted);
			}
			return getNewMatrixD(axScaling, ayScaling, axTranslation, ayTranslation, _inverted);
		}

		/// <summary>
		/// Paints each visible alarm zone as a filled, outlined rectangle in data coordinates. The
		/// rectangles are clipped to the current axis ranges and to the plot rectangle.
		/// </summary>
		public virtual void DrawAlarmZones(System.Drawing.Graphics g, System.Drawing.Rectangle r)
		{
			ChartAxis ax = _chartarea.AxisX;
			if (!ax._isCartesian) return;
			AlarmZonesCollection zones = m_plotarea.AlarmZones;
			int zcount = zones.Count;
			if (zcount == 0) return;
			ChartAxis ay;
			// The first group in drawing order uses the Y axis; every other group uses Y2.
			if (m_group.DrawingOrder == 0)
				ay = _chartarea.AxisY;
			else
				ay = _chartarea.AxisY2;
			// Any NaN or infinite limit would give a meaningless transform, so no zones are drawn.
			if (double.IsNaN(ax.Min) ||
				double.IsNaN(ax.Max) ||
				double.IsNaN(ay.Min) ||
				double.IsNaN(ay.Max) ||
				double.IsInfinity(ax.Min) ||
				double.IsInfinity(ax.Max) ||
				double.IsInfinity(ay.Min) ||
				double.IsInfinity(ay.Max))
			{
				return;
			}
			MatrixD mat = getNewMatrixD(ax.Scaling, ay.Scaling, ax.Translation, ay.Translation);
			Region clip = g.Clip;
			// The clip starts one pixel larger than the plot rectangle. It is widened further on
			// sides where hasAxis finds no visible axis.
			Rectangle rclip = _chartarea.adjustedRect(m_plotarea._rect);
			rclip.Inflate(1, 1);
			if (!hasAxis(CompassEnum.South))
				rclip.Height += 1;
			if (!hasAxis(CompassEnum.North))
			{
				rclip.Y -= 1;
				rclip.Width += 1;
			}
			if (!hasAxis(CompassEnum.East))
				rclip.Width += 1;
			if (!hasAxis(CompassEnum.West))
			{
				rclip.X -= 1;
				rclip.Width += 1;
			}
			g.Clip = new Region(rclip);
			// Zones are walked from last to first, so zone 0 is painted last and ends up on top.
			for (int i = zcount - 1; i >= 0; i--)
			{
				AlarmZone zone = zones[i];
				if (!zone.Visible)
					continue;
				Brush br = zone._getBrush();
				Pen pen = zone._getPen();
				double tmp = 0;
				// A zone is drawn only when both its brush and pen exist. Whichever of the two was
				// created is still disposed below.
				if ((br != null) && (pen != null))
				{
					// Before conversion, X and Width hold the start and end values on the axis
					// rather than an origin and a size. Likewise Y and Height hold the start and
					// end values.
					RectangleD d = zone._extents;
					// Zero for both start and end means the zone spans the whole X axis range.
					if ((d.Left == 0) && (d.Width == 0))
					{
						d.X = ax.Min;
						d.Width = ax.Max;
					}
					else
					if (d.Left > d.Width)
					{
						tmp = d.Width;
						d.Width = d.X;
						d.X = tmp;
					}
					d.Width -= d.X;
					if ((d.Top == 0) && (d.Height == 0))
					{
						d.Y = ay.Min;
						d.Height = ay.Max;
					}
					else
					if (d.Top > d.Height)
					{
						tmp = d.Height;
						d.Height = d.Y;
						d.Y = tmp;
					}
					d.Height -= d.Y;
					// adjust returns an all-zero rectangle when the zone lies fully outside the
					// axis ranges. IsEmpty then skips drawing it.
					d = adjust(d, ax, ay);
					if (!d.IsEmpty)
					{
						// On a log axis both edges are converted with log10 before the width is
						// recomputed. Example: 10 to 1000 becomes 1 to 3, a width of 2.
						if (ax.IsLogarithmic)
						{
							d.Width = System.Math.Log10(d.Right);
							d.X = System.Math.Log10(d.X);
							d.Width -= d.X;
						}
						if (ay.IsLogarithmic)
						{
							d.Height = System.Math.Log10(d.Bottom);
							d.Y = System.Math.Log10(d.Y);
							d.Height -= d.Y;
						}
						d = mat.TransformRectangleD(d);
						// In a 3D plot the zones are shifted by the depth deltas, rounded to whole
						// pixels.
						if (m_plotarea.Is3DPlot)
						{
							var v3d = m_plotarea.m_view3d;
							int dx = asInt(v3d.DeltaX);
							int dy = asInt(v3d.DeltaY);
							d.X += dx;
							d.Y += dy;
						}
						CFGraphics.FillRectangle(g, br, (float)d.X, (float)d.Y, (float)d.Width, (float)d.Height);
						CFGraphics.DrawRectangle(g, pen, (float)d.X, (float)d.Y, (float)d.Width, (float)d.Height);
					}
				}
				if (br != null)
					br.Dispose();
				if (pen != null)
					pen.Dispose();
			}
			if (mat != null)
				mat.Dispose();
			// Clears the clip region set above, leaving the Graphics with no clipping.
			g.ResetClip();
		}

		/// <summary>
		/// Returns true when any visible X, Y or Y2 axis sits on the given side of the plot.
		/// </summary>
		private bool hasAxis(CompassEnum cmp)
		{
			if (_chartarea.AxisX.Visible)
				if (_chartarea.AxisX.Compass == cmp)
					return true;
			if (_chartarea.AxisY.Visible)
				if (_chartarea.AxisY.Compass == cmp)
					return true;
			if (_chartarea.AxisY2.Visible)
				if (_chartarea.AxisY2.Compass == cmp)
					return true;
			return false;
		}

		/// <summary>
		/// Trims a data rectangle to the axis ranges. Example: with the X axis at 0..10, X = -2 and
		/// Width = 5 becomes X = 0 and Width = 3. If any edge lies fully beyond its limit, the
		/// result is an all-zero rectangle.
		/// </summary>
		private RectangleD adjust(RectangleD rd, ChartAxis ax, ChartAxis ay)
		{
			bool found = true;
			if (rd.Left < ax.Min)
			{
				if (rd.Right < ax.Min)
					found = false;
				else
				{
					rd.Width -= ax.Min - rd.X;
					rd.X = ax.Min;
				}
			}
			if (rd.Right > ax.Max)
			{
				if (rd.Left > ax.Max)
					found = false;
				else
					rd.Width -= rd.Right - ax.Max;
			}
			if (rd.Top < ay.Min)
			{
				if (rd.Bottom < ay.Min)
					found = false;
				else
				{
					rd.Height -= ay.Min - rd.Top;
					rd.Y = ay.Min;
				}
			}
			if (rd.Bottom > ay.Max)
			{
				if (rd.Top > ay.Max)
					found = false;
				else
					rd.Height -= rd.Bottom - ay.Max;
			}
			if (found)
				return rd;
			else
				return new RectangleD(0, 0, 0, 0);
		}

		/// <summary>
		/// Returns true when the depth offset points toward increasing X on screen: dx &gt; 0 with
		/// the X axis normal, or dx &lt; 0 with it reversed. On inverted charts dy is tested
		/// instead, with the signs flipped.
		/// </summary>
		protected bool isReverseDrawing(float dx, float dy)
		{
			bool reversed = _chartarea.AxisX.Reversed;
			bool inverted = _chartarea.Inverted;
			if (inverted)
			{
				if (((dy < 0) && !reversed) || ((dy > 0) && (reversed != false)))
					return true;
			}
			else
			{
				if (((dx > 0) && !reversed) || ((dx < 0) && (reversed != false)))
					return true;
			}
			return false;
		}

		#region drawLines3D

		/// <summary>
		/// Set by calculatePixelLimits. xrev is true when xmin maps to the right of xmax. yrev is
		/// true when ymin maps above ymax on screen.
		/// </summary>
		protected bool xrev = true;
		protected bool yrev = true;
		/// <summary>
		/// Pixel bounds of the plotting limits; drawLines3D clips every segment against them.
		/// </summary>
		protected float pxmin;
		protected float pxmax;
		protected float pymin;
		protected float pymax;
		/// <summary>
		/// When true, drawLines3D also draws a base strip along the baseline pixel point bp for
		/// each segment.
		/// </summary>
		protected bool middlebaseline = false;
		protected PointF bp = PointF.Empty;
		/// <summary>
		/// fpoly is set for area plots. lpoly keeps a copy of the last face or cap polygon drawn.
		/// </summary>
		protected bool fpoly = false;
		protected PointF[] lpoly = null;

		/// <summary>
		/// Works in place on the given array. A valid positive value becomes its log10, so 100
		/// becomes 2. A hole or non-positive value is replaced by the hole marker. A null array is
		/// returned unchanged.
		/// </summary>
		protected PointD[] LogTransform(PointD[] pts, double hole, bool xlog, bool ylog)
		{
			if (pts != null)
			{
				for (int i = 0; i < pts.Length; i++)
				{
					if (xlog)
					{
						if (!m_group.ChartData.IsHole(pts[i].X) && (pts[i].X > 0))
							pts[i].X = Math.Log10(pts[i].X);
						else
							pts[i].X = hole;
					}
					if (ylog)
					{
						if (!m_group.ChartData.IsHole(pts[i].Y) && (pts[i].Y > 0))
							pts[i].Y = Math.Log10(pts[i].Y);
						else
							pts[i].Y = hole;
					}
				}
			}
			return pts;
		}

		/// <summary>
		/// Like LogTransform, but only swaps non-positive values for the hole marker. Valid values
		/// are left linear, for callers that take the log later.
		/// </summary>
		protected PointD[] LogPrepare(PointD[] pts, double hole, bool xlog, bool ylog)
		{
			if (pts != null)
			{
				for (int i = 0; i < pts.Length; i++)
				{
					if (xlog && !m_group.ChartData.IsHole(pts[i].X) && (pts[i].X <= 0))
						pts[i].X = hole;
					if (ylog && !m_group.ChartData.IsHole(pts[i].Y) && (pts[i].Y <= 0))
						pts[i].Y = hole;
				}
			}
			return pts;
		}

		/// <summary>
		/// Maps the two corners of the data limits to pixels. It keeps the min and max of each
		/// pixel coordinate, plus whether each axis runs opposite to the usual screen direction.
		/// </summary>
		protected void calculatePixelLimits(double xmin, double ymin, double xmax, double ymax, MatrixD mat)
		{
			PointD wcsysp1 = new PointD(xmin, ymin);
			PointF scsys1 = mat.TransformDPointToFPoint(wcsysp1);
			PointD wcsysp2 = new PointD(xmax, ymax);
			PointF scsys2 = mat.TransformDPointToFPoint(wcsysp2);

			xrev = (scsys1.X > scsys2.X);
			yrev = (scsys1.Y < scsys2.Y);
			pxmin = Math.Min(scsys1.X, scsys2.X);
			pxmax = Math.Max(scsys1.X, scsys2.X);
			pymin = Math.Min(scsys1.Y, scsys2.Y);
			pymax = Math.Max(scsys1.Y, scsys2.Y);
		}

		/// <summary>
		/// Extrudes the edge poly[0]–poly[1] by (dx, dy) into a quad and fills it with the
		/// horizontal shade. Code 1 draws only the edge at poly[0] and code 2 only the edge at
		/// poly[1]. The shaded color is left on the brush, and on the pen when there is no outline.
		/// </summary>
		private void drawPoly3D(Graphics g, Brush br, SolidBrush sbr, Pen pen, Color clr, 
			PointF[] poly, float dx, float dy, int code)
		{
			poly[2].X = poly[1].X + dx;
			poly[2].Y = poly[1].Y + dy;
			poly[3].X = poly[0].X + dx;
			poly[3].Y = poly[0].Y + dy;
			if (br != null)
			{
				if (sbr != null)
				{
					sbr.Color = m_plotarea.m_view3d.ShadeColor(clr, PlaneEnum.Horizontal);
					if (!_outline)
						pen.Color = sbr.Color;
				}
				CFGraphics.FillPolygon(g, br, poly);
			}
			if (code == 1)
				CFGraphics.DrawLine(g, pen, poly[0], poly[3]);
			else if (code == 2)
				CFGraphics.DrawLine(g, pen, poly[1], poly[2]);
			lpoly = (PointF[])poly.Clone();
		}

		/// <summary>
		/// Clips a segment to the vertical lines at pxmin and pxmax by moving whichever end lies
		/// outside along the line. Example: (0,0)-(10,10) with pxmin 4 becomes (4,4)-(10,10).
		/// Segments lying fully outside are left unchanged for the caller to reject.
		/// </summary>
		private void adjustPolyX(PointF[] poly)
		{
			if (poly[0].X < pxmin && poly[1].X > pxmin)
			{
				poly[0].Y = poly[0].Y + (poly[1].Y - poly[0].Y) / (poly[1].X - poly[0].X) * (pxmin - poly[0].X);
				poly[0].X = pxmin;
			}
			else if (poly[0].X > pxmin && poly[1].X < pxmin)
			{
				poly[1].Y = poly[1].Y + (poly[1].Y - poly[0].Y) / (poly[1].X - poly[0].X) * (pxmin - poly[1].X);
				poly[1].X = pxmin;
			}
			if (poly[0].X < pxmax && poly[1].X > pxmax)
			{
				poly[1].Y = poly[1].Y + (poly[1].Y - poly[0].Y) / (poly[1].X - poly[0].X) * (pxmax - poly[1].X);
				poly[1].X = pxmax;
			}
			else if (poly[0].X > pxmax && poly[1].X < pxmax)
			{
				poly[0].Y = poly[0].Y + (poly[1].Y - poly[0].Y) / (poly[1].X - poly[0].X) * (pxmax - poly[0].X);
				poly[0].X = pxmax;
			}
		}

		/// <summary>
		/// Same clipping as adjustPolyX, against the horizontal lines at pymin and pymax.
		/// </summary>
		private void adjustPolyY(PointF[] poly)
		{
			if (poly[0].Y < pymin && poly[1].Y > pymin)
			{
				poly[0].X = poly[0].X + (poly[1].X - poly[0].X) / (poly[1].Y - poly[0].Y) * (pymin - poly[0].Y);
				poly[0].Y = pymin;
			}
			else if (poly[0].Y > pymin && poly[1].Y < pymin)
			{
				poly[1].X = poly[1].X + (poly[1].X - poly[0].X) / (poly[1].Y - poly[0].Y) * (pymin - poly[1].Y);
				poly[1].Y = pymin;
			}
			if (poly[0].Y < pymax && poly[1].Y > pymax)
			{
				poly[1].X = poly[1].X + (poly[1].X - poly[0].X) / (poly[1].Y - poly[0].Y) * (pymax - poly[1].Y);
				poly[1].Y = pymax;
			}
			else if (poly[0].Y > pymax && poly[1].Y < pymax)
			{
				poly[0].X = poly[0].X + (poly[1].X - poly[0].X) / (poly[1].Y - poly[0].Y) * (pymax - poly[0].Y);
				poly[0].Y = pymax;
			}
		}

		/// <summary>
		/// Extrudes like drawPoly3D, but with a pen it outlines the front and back edges. The sign
		/// of code is ignored: magnitude 1 adds the side edge at poly[0] and magnitude 2 the side
		/// edge at poly[1].
		/// </summary>
		private void drawBasePoly(Graphics g, Brush br, SolidBrush sbr, Pen pen, Color clr, 
			PointF[] poly, float dx, float dy, int code)
		{
			poly[2].X = poly[1].X + dx;
			poly[2].Y = poly[1].Y + dy;
			poly[3].X = poly[0].X + dx;
			poly[3].Y = poly[0].Y + dy;
			if (br != null)
			{
				if (sbr != null)
				{
					sbr.Color = m_plotarea.m_view3d.ShadeColor(clr, PlaneEnum.Horizontal);
					if (!_outline)
						pen.Color = sbr.Color;
				}
				CFGraphics.FillPolygon(g, br, poly);
			}
			if (pen != null)
			{
				CFGraphics.DrawLine(g, pen, poly[0], poly[1]);
				CFGraphics.DrawLine(g, pen, poly[2], poly[3]);
				if (Math.Abs(code) == 1)
					CFGraphics.DrawLine(g, pen, poly[0], poly[3]);
				if (Math.Abs(code) == 2)
					CFGraphics.DrawLine(g, pen, poly[1], poly[2]);
			}
		}

		/// <summary>
		/// Builds the piece of baseline beneath a data segment. Only ret[0] and ret[1] are set;
		/// drawBasePoly fills in the other two corners. It returns null when the segment is outside
		/// the limits, or lies entirely on the side of the baseline that is not drawn for this
		/// depth direction.
		/// </summary>
		private PointF[] createBasePoly(PointF[] poly, float dx, float dy, ref int code)
		{
			PointF[] ret = null;
			bool reversed;
			if (_inverted)
			{
				if (poly[0].Y >= pymax && poly[1].Y >= pymax)
					return null;
				else if (poly[0].Y <= pymin && poly[1].Y <= pymin)
					return null;

				// On inverted charts the baseline is vertical at bp.X, and the sign of dx decides
				// which side of it is kept.
				reversed = (dx > 0);
				if (poly[0].X >= bp.X && poly[1].X >= bp.X && !reversed)
				{
					ret = new PointF[4];
					ret[0].Y = poly[0].Y;
					ret[1].Y = poly[1].Y;
					code = 0;
				}
				else if (poly[0].X <= bp.X && poly[1].X <= bp.X && (reversed != false))
				{
					ret = new PointF[4];
					ret[0].Y = poly[0].Y;
					ret[1].Y = poly[1].Y;
					code = 0;
				}
				else if (poly[0].X < bp.X && poly[1].X > bp.X)
				{
					ret = new PointF[4];
					float tmp = poly[0].Y + (poly[1].Y - poly[0].Y) *
						(bp.X - poly[0].X) / (poly[1].X - poly[0].X);
					if (reversed)
					{
						ret[0].Y = poly[0].Y;
						ret[1].Y = tmp;
						code = 2;
					}
					else
					{
						ret[0].Y = tmp;
						ret[1].Y = poly[1].Y;
						code = 1;
					}
				}
				else if (poly[0].X > bp.X && poly[1].X < bp.X)
				{
					ret = new PointF[4];
					float tmp = poly[0].Y + (poly[1].Y - poly[0].Y) *
						(bp.X - poly[0].X) / (poly[1].X - poly[0].X);
					if (reversed)
					{
						ret[0].Y = tmp;
						ret[1].Y = poly[1].Y;
						code = -1;
					}
					else
					{
						ret[0].Y = poly[0].Y;
						ret[1].Y = tmp;
						code = -2;
					}
				}
				if (ret != null)
				{
					ret[0].Y = baseChartUtils.AdjustToLimits(ret[0].Y, pymin, pymax) + dy;
					ret[1].Y = baseChartUtils.AdjustToLimits(ret[1].Y, pymin, pymax) + dy;
					ret[0].X = bp.X + dx;
					ret[1].X = bp.X + dx;
				}
			}
			else
			{
				if (poly[0].X >= pxmax && poly[1].X >= pxmax)
					return null;
				else if (poly[0].X <= pxmin && poly[1].X <= pxmin)
					return null;

				reversed = (dy > 0);
				// Example: bp.Y = 100, poly (0,80)-(20,120), dy <= 0. The segment crosses at x = 0
				// + 20*(100-80)/40 = 10, so the base runs from x = 10 to 20 with code 1.
				if (poly[0].Y >= bp.Y && poly[1].Y >= bp.Y && !reversed)
				{
					ret = new PointF[4];
					ret[0].X = poly[0].X;
					ret[1].X = poly[1].X;
					code = 0;
				}
				else if (poly[0].Y <= bp.Y && poly[1].Y <= bp.Y && (reversed != false))
				{
					ret = new PointF[4];
					ret[0].X = poly[0].X;
					ret[1].X = poly[1].X;
					code = 0;
				}
				else if (poly[0].Y < bp.Y && poly[1].Y > bp.Y)
				{
					ret = new PointF[4];
					float tmp = poly[0].X + (poly[1].X - poly[0].X) *
						(bp.Y - poly[0].Y) / (poly[1].Y - poly[0].Y);
					if (reversed)
					{
						ret[0].X = poly[0].X;
						ret[1].X = tmp;
						code = 2;
					}
					else
					{
						ret[0].X = tmp;
						ret[1].X = poly[1].X;
						code = 1;
					}
				}
				else if (poly[0].Y > bp.Y && poly[1].Y < bp.Y)
				{
					ret = new PointF[4];
					float tmp = poly[0].X + (poly[1].X - poly[0].X) *
						(bp.Y - poly[0].Y) / (poly[1].Y - poly[0].Y);
					if (reversed)
					{
						ret[0].X = tmp;
						ret[1].X = poly[1].X;
						code = -1;
					}
					else
					{
						ret[0].X = poly[0].X;
						ret[1].X = tmp;
						code = -2;
					}
				}
				// Clamps to the pixel limits, then moves the strip onto the baseline and shifts it
				// by the first depth offset.
				if (ret != null)
				{
					ret[0].X = baseChartUtils.AdjustToLimits(ret[0].X, pxmin, pxmax) + dx;
					ret[1].X = baseChartUtils.AdjustToLimits(ret[1].X, pxmin, pxmax) + dx;
					ret[0].Y = bp.Y + dy;
					ret[1].Y = bp.Y + dy;
				}
			}
			// The sign of code is flipped for reversed depth. drawLines3D treats a negative code
			// as a request to draw the base strip before the face.
			if (reversed)
				code = -code;
			return ret;
		}

		/// <summary>
		/// Draws each segment as a ribbon face: the segment is moved by (dx1, dy1) and then
		/// extruded by (dx2, dy2). Parts outside the pixel limits are clipped. Area plots also draw
		/// caps where the line leaves the limits. Faces are optionally recorded in iplist with the
		/// series and data index.
		/// </summary>
		protected void drawLines3D(Graphics g, Brush br, Pen pen, PointF[] pts,
			float dx1, float dy1, float dx2, float dy2, bool reverse, int ser, int[] indexes, 
			IndexedPolyList iplist, bool back)
		{
			// lpoly is cleared first, so after an early return it stays null.
			lpoly = null;
			if ((pts == null) || (pts.Length < 2))
				return;

			PointF[] poly = new PointF[4];
			PointF[] polyx = null;
			PointF[] polyy = null;
			PointF[] pbase = null;

			bool area = (this is AreaPlot);
			if (area)
			{
				polyx = new PointF[4];
				polyy = new PointF[4];
			}

			SolidBrush sbr = null;
			Color clr = Color.Empty;
			if (br is SolidBrush)
			{
				sbr = (SolidBrush)br;
				clr = sbr.Color;
			}
			bool inverted = _chartarea.Inverted;
			if (area)
				fpoly = true;
			for (int i = 0; i < pts.Length - 1; i++)
			{
				bool back3d = false;
				bool polyxok = false;
				bool polyyok = false;
				bool findpoly = false;
				bool drawpbase = false;
				bool drawxyblock = false;
				int codebase = 0;
				int pointindex = i;
				// With reverse set, segments are walked from last to first. The index still names
				// the left point of each segment.
				if (reverse)
					pointindex = pts.Length - 2 - i;
				poly[0].X = pts[pointindex].X;
				poly[0].Y = pts[pointindex].Y;
				poly[1].X = pts[pointindex + 1].X;
				poly[1].Y = pts[pointindex + 1].Y;

				if (middlebaseline)
				{
					pbase = createBasePoly(poly, dx1, dy1, ref codebase);
					if (reverse)
						codebase = -codebase;
					drawxyblock = (codebase < 0);
					// A base strip is drawn before the face only when its code is negative and
					// there is a horizontal depth offset.
					if (dx1 == 0)
						drawxyblock = false;
				}
				if (inverted)
				{
					adjustPolyY(poly);
					adjustPolyX(poly);
				}
				else
				{
					adjustPolyX(poly);
					adjustPolyY(poly);
				}
				// A segment still fully past a limit after clipping is skipped. Only its base
				// strip is drawn, unless it is an area plot whose fill lies against that limit;
				// then a flat cap is drawn along the limit.
				if ((poly[0].X < pxmin && poly[1].X <= pxmin) || (poly[0].X <= pxmin && poly[1].X < pxmin))
				{
					if (area && _inverted && (xrev || middlebaseline))
					{
						polyx[0].X = pxmin + dx1;
						polyx[0].Y = poly[0].Y + dy1;
						polyx[1].X = polyx[0].X;
						polyx[1].Y = poly[1].Y + dy1;
						polyxok = true;
						drawpbase = true;
					}
					else
					{
						if (pbase != null)
							drawBasePoly(g, br, sbr, pen, clr, pbase, dx2, dy2, codebase);
						continue;
					}
				}
				if ((poly[0].X >= pxmax && poly[1].X > pxmax) || (poly[0].X > pxmax && poly[1].X >= pxmax))
				{
					if (area && _inverted && (!xrev || middlebaseline))
					{
						polyx[0].X = pxmax + dx1;
						polyx[0].Y = poly[0].Y + dy1;
						polyx[1].X = polyx[0].X;
						polyx[1].Y = poly[1].Y + dy1;
						polyxok = true;
						drawpbase = true;
					}
					else
					{
						if (pbase != null)
							drawBasePoly(g, br, sbr, pen, clr, pbase, dx2, dy2, codebase);
						continue;
					}
				}
				if ((poly[0].Y > pymax && poly[1].Y >= pymax) || (poly[0].Y >= pymax && poly[1].Y > pymax))
				{
					if (area && !_inverted && (yrev || middlebaseline))
					{
						polyx[0].X = poly[0].X + dx1;
						polyx[0].Y = pymax + dy1;
						polyx[1].X = poly[1].X + dx1;
						polyx[1].Y = polyx[0].Y;
						polyxok = true;
						drawpbase = true;
					}
					else
					{
						if (pbase != null)
							drawBasePoly(g, br, sbr, pen, clr, pbase, dx2, dy2, codebase);
						continue;
					}
				}
				if ((poly[0].Y <= pymin && poly[1].Y < pymin) || (poly[0].Y < pymin && poly[1].Y <= pymin))
				{
					if (area && !_inverted && (!yrev || middlebaseline))
					{
						polyx[0].X = poly[0].X + dx1;
						polyx[0].Y = pymin + dy1;
						polyx[1].X = poly[1].X + dx1;
						polyx[1].Y = polyx[0].Y;
						polyxok = true;
						drawpbase = true;
					}
					else
					{
						if (pbase != null)
							drawBasePoly(g, br, sbr, pen, clr, pbase, dx2, dy2, codebase);
						continue;
					}
				}

				if (area)
				{
					if (!drawpbase)
					{
						// The end point was clipped, so polyx joins the clipped point to the
						// original point pinned to the limits. This closes the area fill along the
						// boundary.
						if ((poly[1].Y != pts[pointindex + 1].Y) && (poly[1].X <= pxmax))
						{
							polyx[0].X = poly[1].X + dx1;
							polyx[0].Y = poly[1].Y + dy1;
							if (_inverted)
							{
								polyx[1].X = poly[1].X + dx1;
								polyx[1].Y = baseChartUtils.AdjustToLimits(pts[pointindex + 1].Y, pymin, pymax) + dy1;
							}
							else
							{
								polyx[1].X = baseChartUtils.AdjustToLimits(pts[pointindex + 1].X, pxmin, pxmax) + dx1;
								polyx[1].Y = poly[1].Y + dy1;
							}
							polyxok = true;
							// Without a middle baseline, the cap is dropped when the original
							// point left the limits on the side away from the fill.
							if (!middlebaseline)
							{
								if (_inverted)
								{
									if ((pts[pointindex + 1].X > pxmax && xrev) || (pts[pointindex + 1].X < pxmin && !xrev))
										polyxok = false;
								}
								else
								{ 
									if ((pts[pointindex + 1].Y > pymax && !yrev) || (pts[pointindex + 1].Y < pymin && yrev))
										polyxok = false;
								}
							}
						}
						// Same idea at the segment's start: polyy caps the clipped start point
						// against the pinned original.
						if ((poly[0].Y != pts[pointindex].Y) && (poly[0].X >= pxmin))
						{
							if (_inverted)
							{
								polyy[0].X = poly[0].X + dx1;
								polyy[0].Y = baseChartUtils.AdjustToLimits(pts[pointindex].Y, pymin, pymax) + dy1;
							}
							else
							{
								polyy[0].X = baseChartUtils.AdjustToLimits(pts[pointindex].X, pxmin, pxmax) + dx1;
								polyy[0].Y = poly[0].Y + dy1;
							}
							polyy[1].X = poly[0].X + dx1;
							polyy[1].Y = poly[0].Y + dy1;
							polyyok = true;
							if (!middlebaseline)
							{
								if (_inverted)
								{
									if ((pts[pointindex].X > pxmax && xrev) || (pts[pointindex].X < pxmin && !xrev))
										polyyok = false;
								}
								else
								{ 
									if ((pts[pointindex].Y > pymax && !yrev) || (pts[pointindex].Y < pymin && yrev))
										polyyok = false;
								}
							}
						}
					}

				if (polyxok && drawpbase)
				{
						if (drawpbase && (pbase != null))
						{
							if (drawxyblock)
								drawBasePoly(g, br, sbr, pen, clr, pbase, dx2, dy2, codebase);
						}
						drawPoly3D(g, br, sbr, pen, clr, polyx, dx2, dy2, 0);
						if ((pbase != null) && !drawxyblock)
							drawBasePoly(g, br, sbr, pen, clr, pbase, dx2, dy2, codebase);
						continue;
					}
				}

				// Caps are painted so nearer pieces come after farther ones: the start cap before
				// the face when walking forward, the end cap before it when walking in reverse.
				if (reverse)
				{
					if (polyxok)
						drawPoly3D(g, br, sbr, pen, clr, polyx, dx2, dy2, 1);
				}
				else
				{
					if (polyyok)
						drawPoly3D(g, br, sbr, pen, clr, polyy, dx2, dy2, 2);
				}
				if (pbase != null)
				{
					if (drawxyblock)
						drawBasePoly(g, br, sbr, pen, clr, pbase, dx2, dy2, codebase);
				}
				poly[0].X += dx1;
				poly[0].Y += dy1;
				poly[1].X += dx1;
				poly[1].Y += dy1;

				poly[2].X = poly[1].X + dx2;
				poly[2].Y = poly[1].Y + dy2;
				poly[3].X = poly[0].X + dx2;
				poly[3].Y = poly[0].Y + dy2;

				if (br != null)
				{
					if (back)
					{
						back3d = true;
					}
					else
					{
						// ck is twice the signed area of the triangle poly[0], poly[1], poly[2],
						// with the last two swapped when inverted. A negative value after the xrev
						// flip marks a face seen from behind, which gets the vertical shade.
						// Example: (0,0), (10,0), (12,-3) gives ck = -30.
						float ck = 0f;
						if (inverted)
						{
							ck = poly[0].X * poly[2].Y - poly[2].X * poly[0].Y + poly[2].X * poly[1].Y -
								poly[1].X * poly[2].Y + poly[1].X * poly[0].Y - poly[0].X * poly[1].Y;
							if (xrev)
								ck = -ck;
						}
						else
						{
							ck = poly[0].X * poly[1].Y - poly[1].X * poly[0].Y + poly[1].X * poly[2].Y -
								poly[2].X * poly[1].Y + poly[2].X * poly[0].Y - poly[0].X * poly[2].Y;
							if (xrev)
								ck = -ck;
						}
						if (ck < 0)
							back3d = true;
					}
					if (back3d && (sbr != null))
					{
						if (back)
							sbr.Color = m_plotarea.m_view3d.ShadeColor(clr, PlaneEnum.Horizontal);
						else
							sbr.Color = m_plotarea.m_view3d.ShadeColor(clr, PlaneEnum.Vertical);
						if (!_outline)
							pen.Color = sbr.Color;
					}
					CFGraphics.FillPolygon(g, br, poly);
				}
				if (pen != null)
					CFGraphics.DrawPolygon(g, pen, poly);
				if (area)
					lpoly = (PointF[])poly.Clone();
				if ((pbase != null) && !drawxyblock)
					drawBasePoly(g, br, sbr, pen, clr, pbase, dx2, dy2, codebase);
				if (reverse)
				{
					if (polyyok)
						drawPoly3D(g, br, sbr, pen, clr, polyy, dx2, dy2, 2);
				}
				else
				{
					if (polyxok)
						drawPoly3D(g, br, sbr, pen, clr, polyx, dx2, dy2, 1);
				}

				// A face is recorded with the data index taken from indexes, or -1 when indexes is
				// absent or too short. A clone is stored because poly is reused for the next
				// segment.
				if (iplist != null)
				{
					IndexedPoly ip = null;
					if (indexes != null)
						ip = new IndexedPoly(ser, (pointindex < indexes.Length) ? indexes[pointindex] : -1, (PointF[])poly.Clone());
					else
						ip = new IndexedPoly(ser, -1, (PointF[])poly.Clone());
					iplist.Add(ip);
				}
				// Puts the original color back on the shared brush after shading, so the next
				// segment starts unshaded.
				if (back3d && (sbr != null))
				{
					sbr.Color = clr;
					if (!_outline)
						pen.Color = sbr.Color;
				}
			}
		}

		#endregion drawLines3D
	}
}
