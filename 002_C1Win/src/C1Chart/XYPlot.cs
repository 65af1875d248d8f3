/*
 * Three drawers turn a chart group's series into GDI+ drawing: XYPlot for lines, symbols, bubbles
 * and high-low bars, BarPlot for clustered or stacked bars, and PiePlot for a grid of pies. Each
 * DrawData first clears the group's plot cache and returns if the plot area is hidden, so no cache
 * from an earlier paint is left behind. XYPlot and BarPlot get an xyCache and a MatrixD from
 * newCache, and PiePlot builds a pieCache. Each cache is handed to the group so positions can be
 * looked up after drawing. Stacked charts feed each series to one DataStacker in series order,
 * calling SavePoints after each one.
 */
using System;
using System.Drawing;
using C1.Win.C1ChartBase;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// Draws the groups plotted point by point on X-Y axes: lines through the points with a
	/// symbol at each (XYPlot, Line), bubbles sized by Y1 (Bubble), and the high-low bars of
	/// HiLo, HiLoOpenClose and Candle charts (Y high, Y1 low, Y2 open, Y3 close).
	/// </summary>
	internal class XYPlot : c1DataDraw
	{
		public XYPlot(ChartPlot plotarea, ChartGroup group) : base(plotarea, group)
		{
		}

		/// <summary>
		/// DrawingOrder 0 uses the primary Y axis, any other value the second one; xyCache picks
		/// the axis the same way.
		/// </summary>
		internal ChartAxis _axisY
		{
			get { return m_group.DrawingOrder == 0 ? _chartarea.AxisY : _chartarea.AxisY2; }
		}

		/// <summary>
		/// The cache that links the group's data and pixels; the scaling works on log10 values
		/// of logarithmic axes.
		/// </summary>
		internal xyCache newCache(out MatrixD transformer)
		{
			// The cache and the matrix get the same scaling and translation, so the positions the
			// cache reports match the pixels drawn.
			ChartAxis ax = _chartarea.AxisX, ay = _axisY;
			xyCache cache = new xyCache(m_plotarea, m_group);
			cache.setScaling(_inverted, ax.Scaling, ay.Scaling, ax.Translation, ay.Translation);
			m_group.setPlotCache(cache);
			transformer = getNewMatrixD(ax.Scaling, ay.Scaling, ax.Translation, ay.Translation);
			return cache;
		}

		public override void DrawData(Graphics g, Rectangle r)
		{
			m_group.clearPlotCache();
			if (!m_plotarea.Visible)
				return;
			MatrixD transformer;
			xyCache cache = newCache(out transformer);
			ChartData cd = m_group.ChartData;
			bool xlog = _chartarea.AxisX.IsLogarithmic, ylog = _axisY.IsLogarithmic;
			// Nothing is drawn outside the plot area as adjusted by the chart area.
			g.SetClip(_chartarea.adjustedRect(m_plotarea._rect));
			Chart2DTypeEnum type = m_group.ChartType;
			// Only stacked XYPlot and Line groups get a stacker; bubbles and high-low bars are
			// never stacked.
			DataStacker stacker = m_group.Stacked && (type == Chart2DTypeEnum.XYPlot || type == Chart2DTypeEnum.Line) ? new DataStacker() : null;

			for (int i = 0; i < cd.SeriesList.Count; i++)
			{
				ChartDataSeries s = cd.SeriesList[i];
				// Only Show and ExcludeHoles series are drawn or stacked, so skipped series add
				// nothing to the stack sums.
				if (s.Length == 0 || (s.Display != SeriesDisplayEnum.Show && s.Display != SeriesDisplayEnum.ExcludeHoles))
					continue;
				if (type == Chart2DTypeEnum.HiLo || type == Chart2DTypeEnum.HiLoOpenClose || type == Chart2DTypeEnum.Candle)
				{
					drawHiLo(g, s, transformer, type);
					continue;
				}
				if (type == Chart2DTypeEnum.Bubble)
				{
					drawBubbles(g, s, transformer);
					continue;
				}
				// This constructor does not cut the runs; ExcludeHoles must be set before
				// makeLists runs.
				PointLists lists = new PointLists(cd.Hole, s.PointData.CopyDataOutPD());
				lists.ExcludeHoles = s.Display == SeriesDisplayEnum.ExcludeHoles;
				if (stacker != null)
				{
					// A hole with a valid X becomes a point with Y zero and is flagged. It keeps
					// its place in the stack and adds nothing. With A=[1,2,3] and B=[1,hole,1] at
					// the same X values, B is stacked to [2,2,4].
					lists.ZeroHolesEx = true;
					lists.makeLists();
					if (lists.Count > 0)
					{
						// The first run is stacked, and every stacked point is recorded so the
						// cache can report a point at its stack height.
						stacker.StacksPoints(lists[0], false, lists.getHoleFlags(0));
						foreach (PointD pd in stacker.PointDs)
							cache.addStackedPoint(i, pd);
					}
					// The stacked points are cut again with default settings, so the lines follow
					// the stack tops.
					lists = new PointLists(cd.Hole, stacker.PointDs);
					stacker.SavePoints();
				}
				lists.makeLists();

				// The pen is null when the pattern is None or the thickness is 0, and then only
				// symbols are drawn.
				using (Pen pen = s.LineStyle._createPen())
				{
					baseSymbolDraw sym = s.SymbolStyle.Shape == SymbolShapeEnum.None ? null
						: new baseSymbolDraw(s.SymbolStyle.Shape, s.SymbolStyle.Color, s.SymbolStyle.Size);
					foreach (PointD[] run in lists)
					{
						// The run is passed through LogTransform when either axis is logarithmic,
						// because the scaling works on log10 values.
						PointD[] pts = (xlog || ylog) ? LogTransform(run, cd.Hole, xlog, ylog) : run;
						PointF[] fpts = transformer.TransformDPointsToFPoints(pts);
						// A line needs at least two points. A spline needs three. Beziers need
						// 3k+1 points: 7 points are drawn as Beziers, but 6 fall back to straight
						// lines.
						if (pen != null && fpts.Length > 1)
						{
							if (s.FitType == FitTypeEnum.Spline && fpts.Length > 2)
								g.DrawCurve(pen, fpts);
							else if (s.FitType == FitTypeEnum.Beziers && (fpts.Length - 1) % 3 == 0)
								g.DrawBeziers(pen, fpts);
							else
								g.DrawLines(pen, fpts);
						}
						// Symbols go on every point of every run, single-point runs included,
						// after the line so they sit on top of it.
						if (sym != null)
							foreach (PointF p in fpts)
								sym.Draw(g, p);
					}
				}
			}
		}

		private void drawBubbles(Graphics g, ChartDataSeries s, MatrixD transformer)
		{
			Bubble b = m_group.Bubble;
			double[] y1 = (double[])s.Y1.CopyDataOut(typeof(double[]));
			// The largest absolute Y1 over all series of the group, holes skipped, so bubble sizes
			// compare across series.
			double maxSize = 0;
			foreach (ChartDataSeries other in m_group.ChartData.SeriesList)
			{
				double[] o = (double[])other.Y1.CopyDataOut(typeof(double[]));
				if (o != null)
					foreach (double d in o)
						if (!other.IsHole(d)) maxSize = Math.Max(maxSize, Math.Abs(d));
			}
			PointD[] pts = s.PointData.CopyDataOutPD();
			using (Brush br = new SolidBrush(s.SymbolStyle.Color.IsEmpty ? s.LineStyle.Color : s.SymbolStyle.Color))
			using (Pen pen = new Pen(_outlineColor))
			{
				// MinimumSize and MaximumSize are percentages of the plot area's shorter side.
				float side = Math.Min(m_plotarea._rect.Width, m_plotarea._rect.Height);
				float minPx = side * b.MinimumSize / 100f, maxPx = side * b.MaximumSize / 100f;
				for (int j = 0; j < pts.Length; j++)
				{
					if (s.IsHole(pts[j].X) || s.IsHole(pts[j].Y) || y1 == null || j >= y1.Length || s.IsHole(y1[j]))
						continue;
					// If every Y1 is zero, every bubble gets the maximum size. With side 400,
					// sizes 5 and 20 give 20 to 80 pixels. A Y1 of 5 against a maximum of 20 gives
					// frac 0.25 and a 35-pixel bubble. Area encoding takes the square root, 0.5,
					// giving 50 pixels.
					double frac = maxSize > 0 ? Math.Abs(y1[j]) / maxSize : 1;
					if (b.EncodingMethod == BubbleMethodEnum.Area)
						frac = Math.Sqrt(frac);
					float d = (float)(minPx + (maxPx - minPx) * frac);
					PointF c = transformer.TransformDPointToFPoint(pts[j]);
					g.FillEllipse(br, c.X - d / 2, c.Y - d / 2, d, d);
					if (_outline)
						g.DrawEllipse(pen, c.X - d / 2, c.Y - d / 2, d, d);
				}
			}
		}

		private void drawHiLo(Graphics g, ChartDataSeries s, MatrixD transformer, Chart2DTypeEnum type)
		{
			double[] x = (double[])s.X.CopyDataOut(typeof(double[]));
			double[][] y = {
				(double[])s.Y.CopyDataOut(typeof(double[])), (double[])s.Y1.CopyDataOut(typeof(double[])),
				(double[])s.Y2.CopyDataOut(typeof(double[])), (double[])s.Y3.CopyDataOut(typeof(double[])) };
			if (x == null || y[0] == null || y[1] == null)
				return;
			// Ticks and candle bodies reach a quarter of one X unit in pixels to each side, at
			// least 2 pixels.
			float halfW = (float)Math.Max(2, Math.Abs(_chartarea.AxisX.Scaling) * 0.25);
			using (Pen pen = new Pen(s.LineStyle.Color, Math.Max(1, s.LineStyle.Thickness)))
			using (Brush fill = new SolidBrush(s.LineStyle.Color))
			{
				// The loop stops at the shortest of the X, high and low arrays.
				for (int j = 0; j < x.Length && j < y[0].Length && j < y[1].Length; j++)
				{
					if (s.IsHole(x[j]) || s.IsHole(y[0][j]) || s.IsHole(y[1][j]))
						continue;
					PointF hi = transformer.TransformDPointToFPoint(new PointD(x[j], y[0][j]));
					PointF lo = transformer.TransformDPointToFPoint(new PointD(x[j], y[1][j]));
					g.DrawLine(pen, hi, lo);
					// Plain HiLo draws only the high-low line. Open and close are also skipped
					// when Y2 or Y3 is missing or too short.
					if (type == Chart2DTypeEnum.HiLo || y[2] == null || y[3] == null || j >= y[2].Length || j >= y[3].Length)
						continue;
					PointF open = transformer.TransformDPointToFPoint(new PointD(x[j], y[2][j]));
					PointF close = transformer.TransformDPointToFPoint(new PointD(x[j], y[3][j]));
					if (type == Chart2DTypeEnum.HiLoOpenClose)
					{
						// The open tick points left of the bar and the close tick points right.
						g.DrawLine(pen, open.X - halfW, open.Y, open.X, open.Y);
						g.DrawLine(pen, close.X, close.Y, close.X + halfW, close.Y);
					}
					else
					{
						// The body runs from the open to the close in pixels, whichever of the two
						// is higher.
						RectangleF body = RectangleF.FromLTRB(open.X - halfW, Math.Min(open.Y, close.Y), open.X + halfW, Math.Max(open.Y, close.Y));
						// a falling candle is filled, a rising one hollow
						if (y[3][j] < y[2][j])
							g.FillRectangle(fill, body);
						else
							g.FillRectangle(Brushes.White, body);
						// A height of at least one pixel keeps a candle whose open equals its
						// close visible as a line.
						g.DrawRectangle(pen, body.X, body.Y, body.Width, Math.Max(1, body.Height));
					}
				}
			}
		}
	}

	/// <summary>
	/// Draws bar charts: for each X a cluster with one bar per series, from the zero line (or the
	/// bottom of the axis) to the value, or the bars stacked on each other.
	/// </summary>
	internal class BarPlot : XYPlot
	{
		public BarPlot(ChartPlot plotarea, ChartGroup group) : base(plotarea, group)
		{
		}

		public override void DrawData(Graphics g, Rectangle r)
		{
			m_group.clearPlotCache();
			if (!m_plotarea.Visible)
				return;
			MatrixD transformer;
			xyCache cache = newCache(out transformer);
			ChartData cd = m_group.ChartData;
			ChartAxis ax = _chartarea.AxisX, ay = _axisY;
			g.SetClip(_chartarea.adjustedRect(m_plotarea._rect));

			// Only series that are non-empty and not Exclude or Hide count towards the cluster.
			int n = 0;
			foreach (ChartDataSeries s in cd.SeriesList)
				if (s.Length > 0 && s.Display != SeriesDisplayEnum.Exclude && s.Display != SeriesDisplayEnum.Hide)
					n++;
			if (n == 0)
				return;
			bool stacked = m_group.Stacked;
			// Bars start at zero when the axis range includes it, otherwise at the axis minimum:
			// on a 10 to 50 axis they rise from 10.
			double baseline = ay.Min <= 0 && ay.Max >= 0 ? 0 : ay.Min;
			// the cluster takes ClusterWidth percent of one unit of X; bars overlap by ClusterOverlap
			double cluster = m_group.Bar.ClusterWidth / 100.0;
			double overlap = m_group.Bar.ClusterOverlap / 100.0;
			// With ClusterWidth 80 and 4 series, each bar is 0.2 wide without overlap. With a 50%
			// overlap each bar is 0.8/(4-1.5)=0.32 wide and steps 0.16, so the last bar still ends
			// at +0.4. Stacked bars take the whole cluster.
			double barW = stacked ? cluster : cluster / (n - (n - 1) * overlap);
			double step = barW * (1 - overlap);
			DataStacker stacker = stacked ? new DataStacker() : null;
			Pen outline = _outline ? new Pen(_outlineColor) : null;
			bool do3D = m_plotarea.m_view3d.Is3D && m_group.Use3D;
			float dx = do3D ? m_plotarea.m_view3d.DeltaXG : 0, dy = do3D ? m_plotarea.m_view3d.DeltaYG : 0;
			// The depth offsets swap axes when the chart is inverted.
			if (_inverted) { float t = dx; dx = dy; dy = t; }
			// k counts only the drawn series, so skipped ones leave no gap in the cluster.
			int k = 0;
			for (int i = 0; i < cd.SeriesList.Count; i++)
			{
				ChartDataSeries s = cd.SeriesList[i];
				if (s.Length == 0 || s.Display == SeriesDisplayEnum.Exclude || s.Display == SeriesDisplayEnum.Hide)
					continue;
				PointD[] pts = s.PointData.CopyDataOutPD();
				PointD[] bottoms = new PointD[pts.Length];
				if (stacker != null)
				{
					PointD[] zeroed = new PointD[pts.Length];
					for (int j = 0; j < pts.Length; j++)
						zeroed[j] = new PointD(pts[j].X, s.IsHole(pts[j].Y) ? 0 : pts[j].Y);
					PointD[] before = (PointD[])zeroed.Clone();
					stacker.StacksPoints(zeroed, false);
					for (int j = 0; j < pts.Length; j++)
					{
						// A bar's bottom is its stacked top minus its own value, the top of the
						// stack below it. If A is 3 and B is 2 at the same X, B runs from 3 to 5.
						// Hole points keep their original values and are skipped when drawing.
						bottoms[j] = new PointD(pts[j].X, stacker.PointDs[j].Y - before[j].Y);
						if (!s.IsHole(pts[j].Y))
							pts[j] = stacker.PointDs[j];
						cache.addStackedPoint(i, pts[j]);
					}
					stacker.SavePoints();
				}
				using (SolidBrush brush = new SolidBrush(s.LineStyle.Color))
				using (SolidBrush side = new SolidBrush(m_plotarea.m_view3d.ShadeColor(s.LineStyle.Color, PlaneEnum.Vertical)))
				using (SolidBrush top = new SolidBrush(m_plotarea.m_view3d.ShadeColor(s.LineStyle.Color, PlaneEnum.Horizontal)))
				{
					// The cluster is centred on the point's X, and each drawn series moves one
					// step to the right.
					double offset = stacked ? -cluster / 2 : -cluster / 2 + k * step;
					for (int j = 0; j < pts.Length; j++)
					{
						if (s.IsHole(pts[j].X) || s.IsHole(pts[j].Y))
							continue;
						double x0 = pts[j].X + offset, x1 = x0 + barW;
						double y0 = stacker != null ? bottoms[j].Y : baseline;
						PointF a = transformer.TransformDPointToFPoint(new PointD(x0, y0));
						PointF b = transformer.TransformDPointToFPoint(new PointD(x1, pts[j].Y));
						// Taking the min and max of the corners gives a positive size for negative
						// values and inverted axes.
						RectangleF bar = RectangleF.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
						if (do3D)
						{
							// the side and top faces towards the back plane
							PointF[] right = { new PointF(bar.Right, bar.Top), new PointF(bar.Right + dx, bar.Top + dy), new PointF(bar.Right + dx, bar.Bottom + dy), new PointF(bar.Right, bar.Bottom) };
							PointF[] upper = { new PointF(bar.Left, bar.Top), new PointF(bar.Left + dx, bar.Top + dy), new PointF(bar.Right + dx, bar.Top + dy), new PointF(bar.Right, bar.Top) };
							// The side and top faces are drawn before the front so the front
							// covers their edges.
							g.FillPolygon(side, right);
							g.FillPolygon(top, upper);
						}
						g.FillRectangle(brush, bar);
						if (outline != null)
							g.DrawRectangle(outline, bar.X, bar.Y, bar.Width, bar.Height);
					}
				}
				k++;
			}
			// The one outline pen serves every series and is disposed after all of them.
			if (outline != null)
				outline.Dispose();
		}
	}

	/// <summary>
	/// Draws pie charts: one pie for each point index, laid out in rows and columns, with one
	/// slice per series sized by its Y value and moved out from the centre by its Offset.
	/// </summary>
	internal class PiePlot : c1DataDraw
	{
		public PiePlot(ChartPlot plotarea, ChartGroup group) : base(plotarea, group)
		{
		}

		public override void DrawData(Graphics g, Rectangle r)
		{
			m_group.clearPlotCache();
			if (!m_plotarea.Visible)
				return;
			ChartData cd = m_group.ChartData;
			int nseries = cd.SeriesList.Count;
			// One pie is drawn for each point index, up to the longest series.
			int npoints = cd._getMaxPointCount();
			if (nseries == 0 || npoints == 0)
				return;
			Rectangle plot = m_plotarea._rect;
			// The columns are chosen so the cells come out about square. For 5 pies in 600 by 300
			// there are ceil(sqrt(10))=4 columns and 2 rows of 150 by 150.
			int cols = (int)Math.Ceiling(Math.Sqrt(npoints * (double)plot.Width / Math.Max(1, plot.Height)));
			cols = Math.Max(1, Math.Min(cols, npoints));
			int rows = (npoints + cols - 1) / cols;
			float cellW = plot.Width / (float)cols, cellH = plot.Height / (float)rows;
			int maxOffset = 0;
			foreach (ChartDataSeries s in cd.SeriesList)
				maxOffset = Math.Max(maxOffset, Math.Abs(s.Offset));
			// The largest slice offset and a 2-pixel margin are kept free so moved slices stay
			// inside their cell: a 150 cell with offset 10 gives radius 63.
			float radius = Math.Max(1, Math.Min(cellW, cellH) / 2 - maxOffset - 2);
			pieCache cache = new pieCache(m_plotarea, m_group, plot, rows, cols, nseries, npoints);
			cache.setRadius(radius);
			m_group.setPlotCache(cache);
			Pen outline = _outline ? new Pen(_outlineColor) : null;
			for (int p = 0; p < npoints; p++)
			{
				double total = 0;
				foreach (ChartDataSeries s in cd.SeriesList)
				{
					double v = value(s, p);
					if (!double.IsNaN(v)) total += Math.Abs(v);
				}
				// A pie whose values are all missing or zero is not drawn, but its cell stays
				// reserved.
				if (total <= 0)
					continue;
				// Pies fill the grid row by row.
				PointF center = new PointF(plot.X + (p % cols + 0.5f) * cellW, plot.Y + (p / cols + 0.5f) * cellH);
				double start = m_group.Pie.Start;
				for (int si = 0; si < nseries; si++)
				{
					ChartDataSeries s = cd.SeriesList[si];
					double v = value(s, p);
					if (double.IsNaN(v) || v == 0)
						continue;
					// Slices are sized by absolute value, so values 1 and 3 get 90 and 270
					// degrees.
					double sweep = 360.0 * Math.Abs(v) / total;
					double mid = (start + sweep / 2) * Math.PI / 180;
					// The slice moves Offset pixels along the line through the middle of its
					// angle.
					PointF c = new PointF(center.X + (float)(s.Offset * Math.Cos(mid)), center.Y + (float)(s.Offset * Math.Sin(mid)));
					using (Brush br = new SolidBrush(s.LineStyle.Color))
						g.FillPie(br, c.X - radius, c.Y - radius, 2 * radius, 2 * radius, (float)start, (float)sweep);
					if (outline != null)
						g.DrawPie(outline, c.X - radius, c.Y - radius, 2 * radius, 2 * radius, (float)start, (float)sweep);
					// The cache records each slice's centre and angles for later lookups.
					cache.setSlice(si, p, c.X, c.Y, start, sweep);
					start += sweep;
				}
			}
			if (outline != null)
				outline.Dispose();
		}

		private static double value(ChartDataSeries s, int p)
		{
			if (s.Display == SeriesDisplayEnum.Exclude || s.Display == SeriesDisplayEnum.Hide || p >= s.Length)
				return double.NaN;
			// Element 1 of the extended point data is the slice value. Excluded or hidden series,
			// points past a series' end and holes all give NaN and are skipped.
			double y = s.getExtendedPointData(p)[1];
			return s.IsHole(y) ? double.NaN : y;
		}
	}
}
