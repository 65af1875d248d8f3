using System;
using System.Drawing;

namespace C1.Win.C1ChartBase
{
	internal class CFGraphics
	{
		#region drawing interface
		/// <summary>
		/// Widths above 1 are filled as a polygon. Dashed lines are drawn pixel by pixel into
		/// pen.Bitmap, not onto g, so they need a Bitmap set or they fall back to solid.
		/// </summary>
		public static void DrawLine(Graphics g, CFPen pen, int x1, int y1, int x2, int y2)
		{
			if (pen == null)
				return;

			if (pen.Width > 1f)
				DrawFatSolidLine(g, pen, null, x1, y1, x2, y2);
			else
			{
				if (pen.DashStyle == DashStyle.Solid || pen.Bitmap == null)
				{
					g.DrawLine(pen.Pen, x1, y1, x2, y2);
					return;
				}

				// A single segment starts its dash pattern at phase zero.
				int cur_pos = 0;
				DrawLine(pen, x1, y1, x2, y2, ref cur_pos);
			}
		}

		public static void DrawLine(Graphics g, CFPen pen, Point pt1, Point pt2)
		{
			DrawLine(g, pen, pt1.X, pt1.Y, pt2.X, pt2.Y);
		}

		public static void DrawLines(Graphics g, Pen pen, Point[] pts)
		{
			for (int i = 0; i < pts.Length-1; i++)
				g.DrawLine(pen, pts[i].X, pts[i].Y, pts[i+1].X, pts[i+1].Y);
		}

		/// <summary>
		/// Draw polyline using given pen. The points in the array must be integers. If the line has a width greater
		/// than one, each segment is filled as a polygon of that width.
		/// </summary>
		/// <param name="g">The Graphics object.</param>
		/// <param name="pen">The pen that draws the line.</param>
		/// <param name="pts">An array of Point structures that represent the points to connect.</param>
		public static void DrawLines(Graphics g, CFPen pen, Point[] pts)
		{
			if (pen == null)
				return;

			// Each segment becomes a filled quad, and a circle of diameter 2*floor(w/2) is placed
			// on each joint so the gaps between quads are covered. For width 5 the circle is 4
			// pixels across.
			if (pen.Width > 1f)
			{
				SolidBrush sb = new SolidBrush(pen.Color);
				int fatCap = (int)Math.Floor(pen.Width / 2.0f);
				for (int i = 0; i < pts.Length - 1; i++)
				{
					DrawFatSolidLine(g, pen, sb, pts[i].X, pts[i].Y, pts[i + 1].X, pts[i + 1].Y);
					g.FillEllipse(sb, pts[i + 1].X - fatCap, pts[i + 1].Y - fatCap, 2*fatCap, 2*fatCap);
				}
				sb.Dispose();
			}
			else
			{
				if (pen.DashStyle == DashStyle.Solid || pen.Bitmap == null)
				{
					DrawLines(g, pen.Pen, pts);
					return;
				}

				// The dash phase carries across segments, so the pattern continues around corners
				// instead of restarting at each vertex.
				int cur_pos = 0;
				for (int i = 0; i < pts.Length - 1; i++)
					DrawLine(pen, pts[i].X, pts[i].Y, pts[i + 1].X, pts[i + 1].Y, ref cur_pos);
			}
		}

		/// <summary>
		/// Draw polyline using given pen. The points in the array can be float.
		/// </summary>
		/// <param name="g">The Graphics object.</param>
		/// <param name="pen">The pen that draws the line.</param>
		/// <param name="ptfs">An array of PointF structures that represent the points to connect.</param>
		public static void DrawLines(Graphics g, Pen pen, PointF[] ptfs)
		{
			DrawLines(g, pen, RoundPoints(ptfs));
		}

		/// <summary>
		/// Draw polyline using given pen. The points in the array can be float. If the line has a width greater
		/// than one, each segment is filled as a polygon of that width.
		/// </summary>
		/// <param name="g">The Graphics object.</param>
		/// <param name="pen">The pen that draws the line.</param>
		/// <param name="ptfs">An array of PointF structures that represent the points to connect.</param>
		public static void DrawLines(Graphics g, CFPen pen, PointF[] ptfs)
		{
			DrawLines(g, pen, RoundPoints(ptfs));
		}

		/// <summary>
		/// Draw line using given pen and the points.
		/// </summary>
		/// <param name="g">The Graphics object.</param>
		/// <param name="pen">The pen that draws the line.</param>
		/// <param name="pt1">The Point structure that represents the starting point.</param>
		/// <param name="pt2">The Point structure that represents the ending point.</param>
		public static void DrawLine(Graphics g, Pen pen, Point pt1, Point pt2)
		{
			g.DrawLine(pen, pt1.X, pt1.Y, pt2.X, pt2.Y);
		}

		/// <summary>
		/// Draw line using given pen and the points. The points can be float.
		/// </summary>
		/// <param name="g">The Graphics object.</param>
		/// <param name="pen">The pen that draws the line.</param>
		/// <param name="pt1">The PointF structure that represents the starting point.</param>
		/// <param name="pt2">The PointF structure that represents the ending point.</param>
		public static void DrawLine(Graphics g, Pen pen, PointF pt1, PointF pt2)
		{
			g.DrawLine(pen, CFTools.Round(pt1.X), CFTools.Round(pt1.Y), CFTools.Round(pt2.X), CFTools.Round(pt2.Y));
		}

		/// <summary>
		/// Draw line using given pen and the coordinates. The coordinates can be float.
		/// </summary>
		/// <param name="g">The Graphics object.</param>
		/// <param name="pen">The pen that draws the line.</param>
		/// <param name="x1">The x-coordinate of the starting point.</param>
		/// <param name="y1">The y-coordinate of the starting point.</param>
		/// <param name="x2">The x-coordinate of the ending point.</param>
		/// <param name="y2">The y-coordinate of the ending point.</param>
		public static void DrawLine(Graphics g, Pen pen, float x1, float y1, float x2, float y2)
		{
			g.DrawLine(pen, CFTools.Round(x1), CFTools.Round(y1), CFTools.Round(x2), CFTools.Round(y2));
		}

		/// <summary>
		/// Draw line using given pen and the points. The points can be float.
		/// </summary>
		/// <param name="g">The Graphics object.</param>
		/// <param name="pen">The pen that draws the line.</param>
		/// <param name="pt1">The PointF structure that represents the starting point.</param>
		/// <param name="pt2">The PointF structure that represents the ending point.</param>
		public static void DrawLine(Graphics g, CFPen pen, PointF pt1, PointF pt2)
		{
			DrawLine(g, pen, CFTools.Round(pt1.X), CFTools.Round(pt1.Y), CFTools.Round(pt2.X), CFTools.Round(pt2.Y));
		}

		/// <summary>
		/// Outlines a path of a line with clipping region of a circle to limit the drawn portion of the line in the region of circle.
		/// </summary>
		/// <param name="g">The Graphics object.</param>
		/// <param name="pen">The pen that draws the line.</param>
		/// <param name="ptfs">An array of PointF structures that represent the points to connect.</param>
		/// <param name="cp">The center of the clipping circle.</param>
		/// <param name="rad">The radius of the clipping circle.</param>
		public static void DrawLinesClippedByCircle(Graphics g, CFPen pen, PointF[] ptfs, Point cp, float rad)
			{ DrawLinesClippedByCircle(g, pen, ptfs, cp, rad, false); }

		/// <summary>
		/// Outlines a path of a line with clipping region of a circle to limit the drawn portion of the line in the region of circle.
		/// </summary>
		/// <param name="g">The Graphics object.</param>
		/// <param name="pen">The pen that draws the line.</param>
		/// <param name="ptfs">An array of PointF structures that represent the points to connect.</param>
		/// <param name="cp">The center of the clipping circle.</param>
		/// <param name="rad">The radius of the clipping circle.</param>
		/// <param name="connect">Whether the first and last end of the polygon will be connected.</param>
		public static void DrawLinesClippedByCircle(Graphics g, CFPen pen, PointF[] ptfs, Point cp, float rad, bool connect)
		{
			// Keeps only the parts of each segment inside the circle. Inside tests use rounded
			// coordinates, while the crossing point uses the raw floats.
			if (ptfs.Length <= 0)
				return;

			float sqrRad = rad*rad;

			float dx = CFTools.Round(ptfs[0].X) - cp.X;
			float dy = CFTools.Round(ptfs[0].Y) - cp.Y;
			bool old = dx*dx + dy*dy <= sqrRad;

			for (int i = 1; i < ptfs.Length; i++)
			{
				dx = CFTools.Round(ptfs[i].X) - cp.X;
				dy = CFTools.Round(ptfs[i].Y) - cp.Y;
				bool cur = dx*dx + dy*dy <= sqrRad;

				if (old && cur)
					DrawLine(g, pen, ptfs[i-1], ptfs[i]);
				else if (old && !cur || !old && cur)
				{
					PointF ptfRoot = FindCrossLineCircle(ptfs[i-1].X, ptfs[i-1].Y,
						ptfs[i].X, ptfs[i].Y, cp.X, cp.Y, rad);
					if (old)
						DrawLine(g, pen, ptfs[i-1], ptfRoot);
					else
						DrawLine(g, pen, ptfRoot, ptfs[i]);
				}

				old = cur;
			}

			// Closes the shape by testing the last-to-first edge the same way. old now holds the
			// inside state of the last point.
			if (connect)
			{
				int n = ptfs.Length;
				dx = CFTools.Round(ptfs[0].X) - cp.X;
				dy = CFTools.Round(ptfs[0].Y) - cp.Y;
				bool first = dx*dx + dy*dy <= sqrRad;

				if (old && first)
					DrawLine(g, pen, ptfs[n-1], ptfs[0]);
				else if (old && !first || !old && first)
				{
					PointF ptfRoot = FindCrossLineCircle(ptfs[n-1].X, ptfs[n-1].Y,
						ptfs[0].X, ptfs[0].Y, cp.X, cp.Y, rad);
					if (old)
						DrawLine(g, pen, ptfs[n-1], ptfRoot);
					else
						DrawLine(g, pen, ptfRoot, ptfs[0]);
				}
			}
		}

		/// <summary>
		/// Returns the crossing of the line through (x1,y1)-(x2,y2) with the circle, choosing the
		/// root that lies within the x range (or y range for a vertical line). If the line misses
		/// the circle it returns PointF.Empty.
		/// </summary>
		private static PointF FindCrossLineCircle(float x1, float y1,
			float x2, float y2, float xc, float yc, float r)
		{
			float r2 = r*r;

			// A vertical line has no slope, so it is solved for y directly.
			if (x2 == x1)
			{
				float dx =  x1 - xc;
				float dy2 = r2 - dx*dx;
				if (dy2 < 0f)
					return PointF.Empty;

				float dy = (float)Math.Sqrt(dy2);
				float yr = yc + dy;
				if (yr > y1 && yr > y2 ||
					yr < y1 && yr < y2)
					yr = yc - dy;

				return new PointF(x1, yr);
			}

			float k = (y2 - y1)/(x2 - x1);
			float p = y1 - k*x1;
			float k2 = k*k;

			// This is the discriminant of (1+k²)x² + 2(kp−xc−k·yc)x + … = 0, found by putting y =
			// kx + p into the circle equation.
			float D = - 2*k*p*xc + 2*xc*k*yc - yc*yc + r2 + 2*p*yc - p*p + k2*r2 - k2*xc*xc;
			if (D < 0f)
				return PointF.Empty;

			float sqrD = (float)Math.Sqrt(D);
			float x = -(k*p - xc - k*yc - sqrD)/(1f + k2);
			if (x > x1 && x > x2 ||
				x < x1 && x < x2)
				x = -(k*p - xc - k*yc + sqrD)/(1f + k2);

			float y = k*x + p;
			return new PointF(x, y);
		}
		#endregion

		#region drawing tools
		public static void DrawImage(Graphics g, Image img, Rectangle r)
		{
			g.DrawImage(img, r, new Rectangle ( 0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
		}

		private static Point[] RoundPoints(PointF[] ptfs)
		{
			int count = ptfs.Length;
			Point[] pts = new Point[count];
			for (int i = 0; i < count; i++)
			{
				pts[i].X = CFTools.Round(ptfs[i].X);
				pts[i].Y = CFTools.Round(ptfs[i].Y);
			}

			return pts;
		}

		/// <summary>
		/// Draws a polygon defined by an array of points.
		/// </summary>
		/// <param name="pen">The pen that draws the polygon.</param>
		/// <param name="ptfs">An array of PointF structures that represent the points for the vertices of the polygon.
		/// The points can be float.</param>
		public static void DrawPolygon(Graphics g, Pen pen, PointF[] ptfs)
		{
			g.DrawPolygon(pen, RoundPoints(ptfs));
		}

		/// <summary>
		/// Draws a polygon defined by an array of points.
		/// </summary>
		/// <param name="pen">The pen that draws the polygon.</param>
		/// <param name="ptfs">An array of PointF structures that represent the points for the vertices of the polygon.
		/// The points can be float.</param>
		public static void DrawPolygon(Graphics g, CFPen pen, PointF[] ptfs)
		{
			// The closing edge is drawn separately, so with a dashed pen its phase restarts at
			// zero. An empty array throws here.
			Point[] pts = RoundPoints(ptfs);
			DrawLines(g, pen, pts);
			
			// connect
			DrawLine(g, pen, pts[pts.Length-1], pts[0]);
		}

		/// <summary>
		/// Fills the interior of a polygon defined by an array of points using given brush.
		/// </summary>
		/// <param name="brush">The Brush that fills the polygon.</param>
		/// <param name="ptfs">An array of PointF structures that represent the points for the vertices of the polygon.
		/// The points can be float.</param>
		public static void FillPolygon(Graphics g, Brush brush, PointF[] ptfs)
		{
			int count = ptfs.Length;
			Point[] pts = new Point[count];
			for (int i = 0; i < count; i++)
			{
				pts[i].X = CFTools.Round(ptfs[i].X);
				pts[i].Y = CFTools.Round(ptfs[i].Y);
			}

			g.FillPolygon(brush, pts);
		}

		public static void DrawRectangle(Graphics g, Pen pen, double x1, double y1, double x2, double y2)
		{
			int x = CFTools.Round(x1);
			int y = CFTools.Round(y1);
			// x2 and y2 are width and height. Rounding the far edge as well keeps adjacent
			// rectangles without gaps, for example x1=0.4 and w=1.2 gives width 2.
			int width = CFTools.Round(x1 + x2) - x;
			int heigth = CFTools.Round(y1 + y2) - y;
			g.DrawRectangle(pen, x, y, width, heigth);
		}

		public static void DrawRectangle(Graphics g, CFPen pen, int x, int y, int w, int h)
		{
			// A thick border is drawn inward, one pixel ring per unit of width, so the outer edge
			// stays at the rectangle. Any width below 1 is treated as 1.
			int pw = CFTools.Round(pen.Width);
			if (pw <= 0) pw = 1;
			Rectangle rect = new Rectangle(x, y, w, h);
			for ( int i=0; i<pw; i++)
			{
				g.DrawRectangle(pen, rect);
				rect.Inflate(-1, -1);
			}
		}

		public static void FillRectangle(Graphics g, Brush brush, double x1, double y1, double x2, double y2)
		{
			int x = CFTools.Round(x1);
			int y = CFTools.Round(y1);
			int width = CFTools.Round(x1 + x2) - x;
			int heigth = CFTools.Round(y1 + y2) - y;
			g.FillRectangle(brush, x, y, width, heigth);
		}

		public static void FillPie(Graphics g, Brush brush, Rectangle r, float an, float sw)
		{
			FillPie(g, brush, r.Left, r.Top, r.Width, r.Height, an, sw);
		}

		public static void FillPie(Graphics g, Brush brush, RectangleF rf, float an, float sw)
		{
			FillPie(g, brush, rf.Left, rf.Top, rf.Width, rf.Height, an, sw);
		}

		/// <summary>
		/// A negative sweep is turned into the equal clockwise arc, and the start is brought back
		/// to a non-negative angle before the pie is built as a polygon.
		/// </summary>
		public static void FillPie(Graphics g, Brush brush, float x, float y, float w, float h, float an, float sw)
		{
            //// use only clockwise arc
			if (sw < 0f)
			{
				an += sw;
				sw = -sw;
			}

			while (an < 0f) an += 360f;
			int cx = CFTools.Round(w / 2f);
			int cy = CFTools.Round(h / 2f);
			Point pc = new Point();
			pc.X = CFTools.Round(x + cx);
			pc.Y = CFTools.Round(y + cy);
			Double start = an;
			Double startSweep = an + sw;
			// The tiny nudge keeps a positive sweep that is lost to float precision from turning
			// into a zero-length arc.
			if (sw > 0f && start == startSweep) startSweep += 0.0000001;
			Point[] pts = baseChartUtils.PieToPolygon( pc,  start,  startSweep,  cx,  cy, 2);
			g.FillPolygon(brush, pts);
		}

		public static void DrawPie(Graphics g, Pen pen, Rectangle r, float an, float sw)
		{
			DrawPie(g, pen, r.Left, r.Top, r.Width, r.Height, an, sw);
		}

		public static void DrawPie(Graphics g, Pen pen, RectangleF rf, float an, float sw)
		{
			DrawPie(g, pen, rf.Left, rf.Top, rf.Width, rf.Height, an, sw);
		}

		public static void DrawPie(Graphics g, Pen pen, float x, float y, float w, float h, float an, float sw)
		{
			//// use only clockwise arc
			if (sw < 0f)
			{
				an += sw;
				sw = -sw;
			}

			while (an < 0f) an += 360f;
			int cx = CFTools.Round(w / 2f);
			int cy = CFTools.Round(h / 2f);
			Point pc = new Point();
			pc.X = CFTools.Round(x + cx);
			pc.Y = CFTools.Round(y + cy);
			Double start = an;
			Double startSweep = an + sw;
			if (sw > 0f && start == startSweep) startSweep += 0.0000001;
			Point[] pts = baseChartUtils.PieToPolygon(pc, start, startSweep, cx, cy, 2);
			g.DrawPolygon(pen, pts);
		}

		public static Region CreateEllipseRegion(Rectangle rect)
		{
			return new Region(rect);
		}

		/// <summary>
		/// Draws width concentric ellipses that start width/2 inside rect and grow outward one
		/// pixel at a time, so the stroke is centred on rect. For width 4 the rings run from 2
		/// pixels inside to 1 pixel outside.
		/// </summary>
		public static void DrawEllipse(Graphics g, Pen pen, Rectangle rect, int width)
		{
			if ( width <= 1)
			{
				g.DrawEllipse(pen, rect);
				return;
			}

			Rectangle r = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
			r.Inflate(-width/2, -width/2);
			for ( int i=0; i<width; i++)
			{
				if ( i!=0 ) r.Inflate(1,1);
				g.DrawEllipse(pen, r);
			}
		}

		public static Point[] ArcToPointsF(Point pc, float r, float start, float sweep)
			{ return ArcToPointsF(pc, r, start, sweep, 1f); }
		public static Point[] ArcToPointsF(Point pc, float rad, float start, float sweep, float minangle)
		{
			// The half-pixel offsets on the radius and centre make the rounding go to nearest
			// pixel centres.
			float rx = rad + 0.5f;
			float ry = rx;
			float cx = pc.X+0.5f; 
			float cy = pc.Y+0.5f;
			
			if (sweep < -360f)
				sweep = -360f;

			if (sweep > 360f)
				sweep = 360f;

			// The sweep is clamped to one full turn and split into points about minangle apart,
			// with at least 2 points. Neighbouring points that round to the same pixel are
			// dropped, so the result can be shorter than steps.
			int steps = (int)Math.Abs(sweep/minangle);
			if (steps <= 1)
				steps = 2;
			
			Point[] pts = new Point[steps];
			float step = sweep/(steps-1);
			int count = 0;
			for (int i = 0; i < steps; i++)
			{
				double rd = ((start + i*step)/180f)*Math.PI;
				pts[count] = new Point();
				pts[count].X = CFTools.Round(cx + (float)(rx*Math.Cos(rd)));
				pts[count].Y = CFTools.Round(cy + (float)(ry*Math.Sin(rd)));

				// skip duplicated points
				if ( i == 0 || pts[count-1].X!=pts[count].X || pts[count-1].Y!=pts[count].Y)
					count++;
			}

			Point[] ret = new Point[count];
			Array.Copy(pts, 0, ret, 0, count);
			return ret;
		}

		/// <summary>
		/// Get N (length of pattern) for dotted value.
		/// </summary>
		/// <param name="ds"></param>
		/// <returns></returns>
		static private int GetNMask(DashStyle ds)
		{
			switch (ds)
			{
				case DashStyle.DashDot: return 10;
				case DashStyle.DashDotDot: return 15;
			}
			return 8;
		}
		/// <summary>
		/// Gets the bit mask of the solid points in the dash pattern.
		/// </summary>
		/// <param name="ds"></param>
		/// <returns></returns>
		static private int GetMask( DashStyle ds)
		{
			switch (ds) 
			{
				case DashStyle.Dash: return 0x000F;
				case DashStyle.Dot:  return 0x0033;
				case DashStyle.DashDot:  return 0x00CF;
				case DashStyle.DashDotDot:  return 0x199F;
			}
			return 0;
		}

		public static void DrawFatSolidLine(Graphics g, CFPen pen, SolidBrush sb, float x1, float y1, float x2, float y2)
		{
			// The four corners are the ends moved by half the width along the unit normal (dy,
			// −dx)/length. A zero-length segment divides by zero.
			double hw = pen.Width / 2;
			double dx = x2 - x1;
			double dy = y2 - y1;
			double aux1 = hw / Math.Sqrt(dx * dx + dy * dy);
			double aux2 = dy * aux1;
			double aux3 = dx * aux1;
			Point[] pts = new Point[4];
			pts[0] = new Point( CFTools.Round(x1 + aux2),CFTools.Round( y1 - aux3));
			pts[1] = new Point( CFTools.Round(x2 + aux2),CFTools.Round( y2 - aux3));
			pts[2] = new Point( CFTools.Round(x2 - aux2),CFTools.Round( y2 + aux3));
			pts[3] = new Point( CFTools.Round(x1 - aux2),CFTools.Round( y1 + aux3));
			bool need_disp = false;
			if (sb == null)
			{
				sb = new SolidBrush(pen.Color);
				need_disp = true;
			}
			g.FillPolygon(sb, pts);
			if (need_disp)
				sb.Dispose();
		}
       
		/// <summary>
		/// Bresenham line drawn straight into pen.Bitmap, clipped to the bitmap and ClipRect. The
		/// Graphics is not used. cur_pos is the dash phase, and it is both read and advanced so
		/// that callers can chain segments.
		/// </summary>
		public static void DrawLine(CFPen pen, int x1, int y1, int x2, int y2, ref int cur_pos)
		{
			int x = x1;
			int y = y1;
			int i;

			int dx, dy, l, s = 1, t = 1, e, inc1, inc2;
			bool ex_ch = false;

			dx = x2 - x1;
			dy = y2 - y1;

			if (dx < 0)
			{
				s = -1;
				dx = -dx;
			}

			if (dy < 0)
			{
				t = -1;
				dy = -dy;
			}

			// When the line is steeper than 45° the axes are swapped, so the loop always steps
			// along the longer axis and draws dx+1 pixels.
			if (dy > dx)
			{
				ex_ch = true;
				l = dx; dx = dy; dy = l;
			}

			inc2 = dx << 1;
			inc1 = dy << 1;
			e = -dx;

			int mask = GetMask(pen.DashStyle);
			int n_mask = GetNMask(pen.DashStyle);

			Bitmap bm = pen.Bitmap;
			Rectangle r = new Rectangle(0, 0, bm.Width, bm.Height);
			if (!pen.ClipRect.IsEmpty)
				r.Intersect(pen.ClipRect);
 
			for (i = 0; i <= dx; i++, cur_pos++)
			{
				if (cur_pos >= n_mask)
					cur_pos = 0;

				int b = 1 << cur_pos;
				b &= mask;
				if (x >= r.Left && y >= r.Top && x < r.Right && y < r.Bottom && b != 0)
					bm.SetPixel(x, y, pen.Color);
 
				if ((e += inc1) > 0 )
				{
					if (ex_ch) x += s;
					else y += t;
					e -= inc2;
				}
      
				if (ex_ch) y += t;
				else x += s;
			}
		}
		#endregion

		#region string drawing functions
		public static SizeF MeasureString(Graphics g, string s, Font f)
			{ return MeasureString(g, s, f, false); }
		/// <summary>
		/// usemargin has no effect; the result is always the plain MeasureString size.
		/// </summary>
		public static SizeF MeasureString(Graphics g, string s, Font f, bool usemargin)
		{
			SizeF sz = g.MeasureString(s, f);

			return sz;
		}
		#endregion
	}
}
