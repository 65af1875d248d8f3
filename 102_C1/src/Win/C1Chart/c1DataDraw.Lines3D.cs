/*
 * Draws the 3D ribbon for a line or area series, one segment of the point array at a time.
 * drawLines3D clips each segment to pxmin..pxmax and pymin..pymax with adjustPolyX and
 * adjustPolyY, shifts it to the front by one offset and extrudes it by a second into a
 * quadrilateral face. It fills and outlines that face and can record it in an IndexedPolyList.
 * Area plots also get side faces where clipping cut the segment, and with middlebaseline set,
 * createBasePoly and drawBasePoly add a face along the baseline bp. The pixel limits, xrev, yrev,
 * middlebaseline and bp must be set before drawing.
 */
using System;
using System.Drawing;
using C1.Win.C1ChartBase;

namespace C1.Win.C1Chart
{
	internal	partial class c1DataDraw
	{
		#region common drawing

		/// <summary>
		/// fpoly is set when an area plot is drawn; lpoly keeps a copy of the last face drawn by
		/// drawPoly3D or, for area plots, the last main face, and drawLines3D clears it on entry.
		/// </summary>
		protected bool fpoly = false;
		protected PointF[] lpoly;

		/// <summary>
		/// Completes the quad by shifting poly[1] and poly[0] by (dx, dy) into poly[2] and poly[3],
		/// then fills it in the horizontal-plane shade. It draws only the depth edge chosen by
		/// code: 1 draws poly[0]-poly[3], 2 draws poly[1]-poly[2], and any other value draws
		/// neither. In drawLines3D sbr is br itself, so setting its color changes the fill.
		/// </summary>
		private void drawPoly3D(System.Drawing.Graphics g, System.Drawing.Brush br, SolidBrush sbr,
			System.Drawing.Pen pen, Color clr, PointF[] poly, float dx, float dy, int code)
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
		/// Clips segment poly[0]-poly[1] to pxmin..pxmax by sliding the outside end along the line
		/// to the limit; (0,0)-(10,20) with pxmin 5 moves poly[0] to (5,10). Only strict crossings
		/// are handled, so a segment wholly outside stays unchanged for the caller to reject, and a
		/// vertical segment never divides by zero.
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
		/// The same clipping in Y. The call order in drawLines3D matters because clipping one axis
		/// changes the other coordinate of the moved end.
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

		// dx,dy - shift by z-axe
		// code - draw side from 1: (poly[0],poly[3]), or 2: (poly[1],poly[2]), or 0
		// if code<0 the code in swapped around poly[0],poly[1]
		private void drawBasePoly(System.Drawing.Graphics g, System.Drawing.Brush br, SolidBrush sbr,
			System.Drawing.Pen pen, Color clr, PointF[] poly, float dx, float dy, int code)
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
			// Unlike drawPoly3D, this draws both the front and back edges, then the depth edge
			// picked by the absolute value of code.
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
		/// Returns the front corners of the face along the baseline under the segment, or null when
		/// the segment is wholly past the limits along the baseline or wholly on the side of bp
		/// that does not match the depth direction. A segment wholly on the matching side keeps
		/// both ends with code 0. A crossing segment is cut at the crossing point and keeps the
		/// matching part; (0,10)-(10,30) with bp.Y 20 and dy &lt;= 0 gives ix = 5, keeping X 5..10.
		/// </summary>
		private PointF[] createBasePoly(PointF[] poly, float dx, float dy, ref int code)
		{
			PointF[] poly1 = null;
			bool reverse;
			// Inverted charts run the same cases with the axes swapped: the baseline is X = bp.X
			// and the crossing yields a Y.
			if (_inverted)
			{
				if (poly[0].Y >= pymax && poly[1].Y >= pymax) return null;
				if (poly[0].Y <= pymin && poly[1].Y <= pymin) return null;
				reverse = dx > 0;
				if (poly[0].X >= bp.X && poly[1].X >= bp.X && !reverse)
				{
					poly1 = (PointF[])Array.CreateInstance(typeof(PointF), 4);
					poly1[0].Y = poly[0].Y;
					poly1[1].Y = poly[1].Y;
					code = 0;
				}
				else if (poly[0].X <= bp.X && poly[1].X <= bp.X && reverse)
				{
					poly1 = (PointF[])Array.CreateInstance(typeof(PointF), 4);
					poly1[0].Y = poly[0].Y;
					poly1[1].Y = poly[1].Y;
					code = 0;
				}
				else if (poly[0].X < bp.X && poly[1].X > bp.X)
				{
					poly1 = (PointF[])Array.CreateInstance(typeof(PointF), 4);
					float iy = poly[0].Y + (poly[1].Y - poly[0].Y) * (bp.X - poly[0].X) / (poly[1].X - poly[0].X);
					if (reverse)
					{
						poly1[0].Y = poly[0].Y;
						poly1[1].Y = iy;
						code = 2;
					}
					else
					{
						poly1[0].Y = iy;
						poly1[1].Y = poly[1].Y;
						code = 1;
					}
				}
				else if (poly[0].X > bp.X && poly[1].X < bp.X)
				{
					poly1 = (PointF[])Array.CreateInstance(typeof(PointF), 4);
					float iy = poly[0].Y + (poly[1].Y - poly[0].Y) * (bp.X - poly[0].X) / (poly[1].X - poly[0].X);
					if (reverse)
					{
						poly1[0].Y = iy;
						poly1[1].Y = poly[1].Y;
						code = -1;
					}
					else
					{
						poly1[0].Y = poly[0].Y;
						poly1[1].Y = iy;
						code = -2;
					}
				}
				if (poly1 != null)
				{
					// Kept ends are clamped to the pixel range and shifted by the same front
					// offset as the data face.
					poly1[0].Y = baseChartUtils.AdjustToLimits(poly1[0].Y, pymin, pymax) + dy;
					poly1[1].Y = baseChartUtils.AdjustToLimits(poly1[1].Y, pymin, pymax) + dy;
					poly1[0].X = bp.X + dx;
					poly1[1].X = bp.X + dx;
				}
			}
			else
			{
				if (poly[0].X >= pxmax && poly[1].X >= pxmax) return null;
				if (poly[0].X <= pxmin && poly[1].X <= pxmin) return null;
				reverse = dy > 0;
				if (poly[0].Y >= bp.Y && poly[1].Y >= bp.Y && !reverse)
				{
					poly1 = (PointF[])Array.CreateInstance(typeof(PointF), 4);
					poly1[0].X = poly[0].X;
					poly1[1].X = poly[1].X;
					code = 0;
				}
				else if (poly[0].Y <= bp.Y && poly[1].Y <= bp.Y && reverse)
				{
					poly1 = (PointF[])Array.CreateInstance(typeof(PointF), 4);
					poly1[0].X = poly[0].X;
					poly1[1].X = poly[1].X;
					code = 0;
				}
				else if (poly[0].Y < bp.Y && poly[1].Y > bp.Y)
				{
					poly1 = (PointF[])Array.CreateInstance(typeof(PointF), 4);
					float ix = poly[0].X + (poly[1].X - poly[0].X) * (bp.Y - poly[0].Y) / (poly[1].Y - poly[0].Y);
					if (reverse)
					{
						poly1[0].X = poly[0].X;
						poly1[1].X = ix;
						code = 2;
					}
					else
					{
						poly1[0].X = ix;
						poly1[1].X = poly[1].X;
						code = 1;
					}
				}
				else if (poly[0].Y > bp.Y && poly[1].Y < bp.Y)
				{
					poly1 = (PointF[])Array.CreateInstance(typeof(PointF), 4);
					float ix = poly[0].X + (poly[1].X - poly[0].X) * (bp.Y - poly[0].Y) / (poly[1].Y - poly[0].Y);
					if (reverse)
					{
						poly1[0].X = ix;
						poly1[1].X = poly[1].X;
						code = -1;
					}
					else
					{
						poly1[0].X = poly[0].X;
						poly1[1].X = ix;
						code = -2;
					}
				}
				if (poly1 != null)
				{
					poly1[0].X = baseChartUtils.AdjustToLimits(poly1[0].X, pxmin, pxmax) + dx;
					poly1[1].X = baseChartUtils.AdjustToLimits(poly1[1].X, pxmin, pxmax) + dx;
					poly1[0].Y = bp.Y + dy;
					poly1[1].Y = bp.Y + dy;
				}
			}
			// After this negation the final code is 1 whenever the start was replaced by the
			// crossing and -2 whenever the end was, in either depth direction.
			if (reverse) code = -code;
			return poly1;
		}

		/// <summary>
		/// Walks the segments first to last, or last to first when reverse is set. Fewer than two
		/// points draw nothing. The back flag gives every main face the horizontal-plane shade.
		/// </summary>
		protected void drawLines3D(System.Drawing.Graphics g, System.Drawing.Brush br, System.Drawing.Pen pen,
			PointF[] pts, float dx1, float dy1, float dx2, float dy2,
			bool reverse, int ser, 
			int[] indexes, IndexedPolyList iplist, bool back)
		{
			lpoly = null;
			if (pts == null || pts.Length < 2)
				return;

			PointF[] poly = (PointF[])Array.CreateInstance(typeof(PointF), 4);
			PointF[] ipoly = null;
			PointF[] spts = null;
			PointF[] poly1 = null;
			bool isArea = this is AreaPlot;
			if (isArea)
			{
				ipoly = (PointF[])Array.CreateInstance(typeof(PointF), 4);
				spts = (PointF[])Array.CreateInstance(typeof(PointF), 4);
			}

			SolidBrush sbr = null;
			Color clr = Color.Empty;
			if (br is SolidBrush)
			{
				sbr = (SolidBrush)br;
				clr = sbr.Color;
			}
			
			bool inverted = _chartarea.Inverted;

			if (isArea)
			{
				fpoly = true;
			}

			for(int k=0; k<pts.Length-1; k++)
			{
				bool clipped = false, sidevis = false, vert = false, horz = false;
				bool center = false;	// logical tweak fro bar in middle bar chart
				int code = 0;
				int n = k;
				// With reverse and 5 points, n runs 3, 2, 1, 0.
				if (reverse) 
					n = pts.Length-2-k;
				poly[0].X = pts[n].X;
				poly[0].Y = pts[n].Y;
				poly[1].X = pts[n+1].X;
				poly[1].Y = pts[n+1].Y;

				if (middlebaseline)
				{
					poly1 = createBasePoly(poly, dx1, dy1, ref code);
					// After this second negation, with dx1 nonzero, center is true when the start
					// was cut in reverse order or the end was cut otherwise. A centered base face
					// is painted before the main face instead of after it.
					if (reverse)
						code = -code;
					center = code<0;
					if (dx1 == 0)
						center = false;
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

				// A segment still wholly left of pxmin is skipped, though its base face is still
				// drawn. Inverted area plots with X reversed or a middle baseline instead build
				// the side face spts along the pxmin edge.
				if (poly[0].X < pxmin && poly[1].X <= pxmin || poly[0].X <= pxmin && poly[1].X < pxmin)
				{
					if (isArea && inverted && (xrev || middlebaseline))
					{
						spts[0].X = pxmin + dx1;
						spts[0].Y = poly[0].Y + dy1;
						spts[1].X = spts[0].X;
						spts[1].Y = poly[1].Y + dy1;
						sidevis = true;
						clipped = true;
					}
					else
					{
						if (poly1 != null) drawBasePoly(g, br, sbr, pen, clr, poly1, dx2, dy2, code);
						continue;
					}
				}
				// The other three limits follow the same pattern; which area orientation keeps a
				// side face flips with that axis's reversal flag.
				if (poly[0].X >= pxmax && poly[1].X > pxmax || poly[0].X > pxmax && poly[1].X >= pxmax)
				{
					if (isArea && inverted && (!xrev || middlebaseline))
					{
						spts[0].X = pxmax + dx1;
						spts[0].Y = poly[0].Y + dy1;
						spts[1].X = spts[0].X;
						spts[1].Y = poly[1].Y + dy1;
						sidevis = true;
						clipped = true;
					}
					else
					{
						if (poly1 != null) drawBasePoly(g, br, sbr, pen, clr, poly1, dx2, dy2, code);
						continue;
					}
				}
				if (poly[0].Y > pymax && poly[1].Y >= pymax || poly[0].Y >= pymax && poly[1].Y > pymax)
				{
					if (isArea && !inverted && (yrev || middlebaseline))
					{
						spts[0].X = poly[0].X + dx1;
						spts[0].Y = pymax + dy1;
						spts[1].X = poly[1].X + dx1;
						spts[1].Y = spts[0].Y;
						sidevis = true;
						clipped = true;
					}
					else
					{
						if (poly1 != null) drawBasePoly(g, br, sbr, pen, clr, poly1, dx2, dy2, code);
						continue;
					}
				}
				if (poly[0].Y <= pymin && poly[1].Y < pymin || poly[0].Y < pymin && poly[1].Y <= pymin)
				{
					if (isArea && !inverted && (!yrev || middlebaseline))
					{
						spts[0].X = poly[0].X + dx1;
						spts[0].Y = pymin + dy1;
						spts[1].X = poly[1].X + dx1;
						spts[1].Y = spts[0].Y;
						sidevis = true;
						clipped = true;
					}
					else
					{
						if (poly1 != null) drawBasePoly(g, br, sbr, pen, clr, poly1, dx2, dy2, code);
						continue;
					}
				}

                if (isArea)
				{
					// check if side can be drawn
					if (!clipped)
					{
						// When clipping moved the end, spts spans from the clipped end to the
						// original end clamped to the limits. Without a middle baseline it is
						// dropped when the original point lay beyond the limit on the side given
						// by the axis reversal.
						if (poly[1].Y != pts[n+1].Y && poly[1].X <= pxmax)
						{
							spts[0].X = poly[1].X + dx1;
							spts[0].Y = poly[1].Y + dy1;
							if (inverted)
							{
								spts[1].X = poly[1].X + dx1;
								spts[1].Y = baseChartUtils.AdjustToLimits(pts[n+1].Y, pymin, pymax) + dy1;
							}
							else
							{
								spts[1].X = baseChartUtils.AdjustToLimits(pts[n+1].X, pxmin, pxmax) + dx1;
								spts[1].Y = poly[1].Y + dy1;
							}
							sidevis = true;
							if (!middlebaseline)
							{
								if (inverted)
								{
									if (pts[n+1].X > pxmax && xrev || pts[n+1].X < pxmin && !xrev)
										sidevis = false;
								}
								else
								{
									if (pts[n+1].Y > pymax && !yrev || pts[n+1].Y < pymin && yrev)
										sidevis = false;
								}
							}
						}
						// The start gets the matching face ipoly under the same rule.
						if (poly[0].Y != pts[n].Y && poly[0].X >= pxmin)
						{
							if (inverted)
							{
                                ipoly[0].X = poly[0].X + dx1;
								ipoly[0].Y = baseChartUtils.AdjustToLimits(pts[n].Y, pymin, pymax) + dy1;
							}
							else
							{
								ipoly[0].X = baseChartUtils.AdjustToLimits(pts[n].X, pxmin, pxmax) + dx1;
								ipoly[0].Y = poly[0].Y + dy1;
							}
							ipoly[1].X = poly[0].X + dx1;
							ipoly[1].Y = poly[0].Y + dy1;
							horz = true;
							if (!middlebaseline)
							{
								if (inverted)
								{
									if (pts[n].X > pxmax && xrev || pts[n].X < pxmin && !xrev)
										horz = false;
								}
								else
								{
									if (pts[n].Y > pymax && !yrev || pts[n].Y < pymin && yrev)
										horz = false;
								}
							}
						}
					}
					// A wholly clipped area segment paints only its edge face and its base face.
					if (sidevis && clipped)
					{
						if (poly1 != null)
						{
							if (center) drawBasePoly(g, br, sbr, pen, clr, poly1, dx2, dy2, code);
						}
						drawPoly3D(g, br, sbr, pen, clr, spts, dx2, dy2, 0);
						if (poly1 != null && !center)
							drawBasePoly(g, br, sbr, pen, clr, poly1, dx2, dy2, code);
						continue;
					}
					else if (reverse)
					{
						// Faces are painted in sequence. In reverse order the end face spts
						// precedes the main face and the start face ipoly follows it; forward
						// order swaps them.
						if (sidevis)
							drawPoly3D(g, br, sbr, pen, clr, spts, dx2, dy2, 1);
					}
					else if (horz)
						drawPoly3D(g, br, sbr, pen, clr, ipoly, dx2, dy2, 2);
				}

				if (poly1 != null)
				{
					if (center) drawBasePoly(g, br, sbr, pen, clr, poly1, dx2, dy2, code);
				}
				// The main face is the clipped segment moved to the front by dx1,dy1, with poly[3]
				// and poly[2] lying a further dx2,dy2 deep.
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
						vert = true;
					else
					{
						// lim is twice the signed area of triangle poly[0], poly[1], poly[2], with
						// poly[1] and poly[2] swapped when inverted and the sign flipped for a
						// reversed X axis. A negative lim picks the vertical-plane shade;
						// otherwise the brush keeps its own color. Example: (0,0), (10,0),
						// (12,-3), uninverted, gives lim = -30.
						float lim = 0;
						if (inverted)
						{
							lim = poly[0].X*poly[2].Y - poly[2].X*poly[0].Y + poly[2].X*poly[1].Y - poly[1].X*poly[2].Y + poly[1].X*poly[0].Y - poly[0].X*poly[1].Y;
							if (xrev) lim = -lim;
						}
						else
						{
							lim = poly[0].X*poly[1].Y - poly[1].X*poly[0].Y + poly[1].X*poly[2].Y - poly[2].X*poly[1].Y + poly[2].X*poly[0].Y - poly[0].X*poly[2].Y;
							if (xrev) lim = -lim;
						}
						if (lim < 0) vert = true;
					}

					if (vert && sbr != null)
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

				if (isArea)
				{
					lpoly = (PointF[])poly.Clone();
				}

				if (poly1 != null && !center)
					drawBasePoly(g, br, sbr, pen, clr, poly1, dx2, dy2, code);

				if (reverse)
				{
					if (horz)
						drawPoly3D(g, br, sbr, pen, clr, ipoly, dx2, dy2, 2);
				}
				else if (sidevis)
					drawPoly3D(g, br, sbr, pen, clr, spts, dx2, dy2, 1);

				if (iplist != null)
				{
					IndexedPoly ip = null;
					if (indexes != null)
						ip = new IndexedPoly(ser, (n<indexes.Length)? indexes[n] : -1, (PointF[])poly.Clone());
					else
						ip = new IndexedPoly(ser, -1, (PointF[])poly.Clone());
					iplist.Add(ip);
				}

				// Restores the brush color, and the pen color unless outlines are on, after the
				// shading above; iterations ending in continue do not reach this.
				if (sbr != null)
				{
					sbr.Color = clr;
					if (!_outline && pen != null)
						pen.Color = sbr.Color;
				}
			}
		}
		#endregion
	}
}
