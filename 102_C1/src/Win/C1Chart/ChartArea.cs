using System;
using System.Drawing;
using C1.Win.C1ChartBase;
using C1.Util.Styles;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// The plot area inside the chart area: its background and border, its alarm zones, its 3D
	/// view, and the drawing of the chart groups with the drawer of each group's chart type.
	/// </summary>
	internal class ChartPlot : baseChartRect
	{
		private ChartArea m_area;
		private C1Chart m_chart;
		private AlarmZonesCollection m_zones;
		internal View3D m_view3d;
		// the 3D plane of the group being drawn, counted from 1 at the back
		private int m_pos3D = 1;

		internal ChartPlot(baseChartStyle style, ChartArea area, C1Chart chart) : base(style, chart)
		{
			m_area = area;
			m_chart = chart;
			m_visible = true;
			m_regionCode = (int)ChartRegionEnum.PlotArea;
			m_zones = new AlarmZonesCollection(this);
			m_view3d = new View3D(this);
		}

		internal ChartArea _chartarea { get { return m_area; } }
		internal C1Chart _chart { get { return m_chart; } }
		internal AlarmZonesCollection AlarmZones { get { return m_zones; } }
		internal int Pos3D { get { return m_pos3D; } }
		internal int _left { get { return m_location.X; } }
		internal int _top { get { return m_location.Y; } }
		internal int _right { get { return m_location.X + m_size.Width; } }
		internal int _bottom { get { return m_location.Y + m_size.Height; } }

		/// <summary>
		/// True when a group is drawn in 3D on this plot.
		/// </summary>
		internal bool Is3DPlot
		{
			get
			{
				if (!m_view3d.Is3D || m_chart == null)
					return false;
				foreach (ChartGroup g in m_chart.ChartGroups.ChartGroupsCollection)
					if (g.Use3D && g.Is3DPlot)
						return true;
				return false;
			}
		}

		internal void setRect(Rectangle r)
		{
			m_location = r.Location;
			m_size = r.Size;
		}

		/// <summary>
		/// The drawer of a group's chart type.
		/// </summary>
		private c1DataDraw getDrawer(ChartGroup group)
		{
			switch (group.ChartType)
			{
				case Chart2DTypeEnum.Area: return new AreaPlot(this, group);
				case Chart2DTypeEnum.Polar: return new PolarPlot(this, group);
				case Chart2DTypeEnum.Radar: return new RadarPlot(this, group);
				case Chart2DTypeEnum.Bar: return new BarPlot(this, group);
				case Chart2DTypeEnum.Pie: return new PiePlot(this, group);
				default: return new XYPlot(this, group);
			}
		}

		/// <summary>
		/// Paints the background of the plot area.
		/// </summary>
		internal void DrawBackground(Graphics g)
		{
			if (m_visible && m_ChartStyle != null)
				m_ChartStyle.DrawNoBorder(g, _rect, null, null);
		}

		/// <summary>
		/// Draws each group that has data, the second group first so it stays behind the first,
		/// then the border.
		/// </summary>
		public override void Draw(Graphics g, Rectangle r)
		{
			if (!m_visible || m_ChartStyle == null)
				return;
			ChartGroupsCollection groups = m_chart.ChartGroups.ChartGroupsCollection;
			m_pos3D = 0;
			for (int i = groups.Count - 1; i >= 0; i--)
			{
				ChartGroup group = groups[i];
				group.clearPlotCache();
				if (group.ChartData.SeriesList.Count == 0)
					continue;
				if (group.Use3D && group.Is3DPlot)
					m_pos3D++;
				Region clip = g.Clip;
				c1DataDraw drawer = getDrawer(group);
				if (i == 0)
					drawer.DrawAlarmZones(g, r);
				drawer.DrawData(g, r);
				g.Clip = clip;
			}
			m_pos3D = Math.Max(1, m_pos3D);
			m_ChartStyle.DrawBorder(g, _rect);
		}
	}

	/// <summary>
	/// The chart area: the axes around the plot area, its margins, and the layout that places the
	/// plot and scales the axes before anything is drawn.
	/// </summary>
	internal class ChartArea : baseChartArea, iNotifyChanges
	{
		private C1Chart m_chart;
		private ChartPlot m_plotarea;
		private ChartAxis m_axisX, m_axisY, m_axisY2;
		private AxesCollection m_axes;
		private bool m_inverted;
		internal baseChartMargin m_margin;

		internal ChartArea(baseChartStyle c1Style, C1Chart chart) : base(c1Style, chart)
		{
			m_chart = chart;
			m_margin = new baseChartMargin(this);
			m_plotarea = new ChartPlot(child("PlotArea"), this, chart);
			m_axisX = new ChartAxis(this, child("AxisX"), 0);
			m_axisY = new ChartAxis(this, child("AxisY"), 1);
			m_axisY2 = new ChartAxis(this, child("AxisY2"), 2);
		}

		private baseChartStyle child(string name)
		{
			return new baseChartStyle(AddStyle(name));
		}

		internal C1Chart _chart { get { return m_chart; } }
		internal ChartPlot _plotarea { get { return m_plotarea; } }
		internal ChartPlot PlotArea { get { return m_plotarea; } }
		internal ChartAxis AxisX { get { return m_axisX; } set { m_axisX = value; } }
		internal ChartAxis AxisY { get { return m_axisY; } set { m_axisY = value; } }
		internal ChartAxis AxisY2 { get { return m_axisY2; } set { m_axisY2 = value; } }
		internal baseChartMargin Margins { get { return m_margin; } }

		internal AxesCollection Axes
		{
			get
			{
				if (m_axes == null)
					m_axes = new AxesCollection(this);
				return m_axes;
			}
		}

		/// <summary>
		/// True when X runs up the side and Y across.
		/// </summary>
		internal bool Inverted
		{
			get { return m_inverted; }
			set { m_inverted = value; NotifyChanges(); }
		}

		/// <summary>
		/// The area's settings as saved and loaded with the chart.
		/// </summary>
		internal AreaSerializer areaSerialization
		{
			get { return new AreaSerializer(this); }
			set
			{
				m_locationDefault = value.LocationDefault;
				m_sizeDefault = value.SizeDefault;
				m_visible = value.Visible;
				m_plotarea.m_visible = value.PlotVisible;
				m_inverted = value.Inverted;
				m_plotarea.m_view3d.fromOther(value.Depth, value.Elevation, value.Rotation, value.Shading);
				m_margin.fromOther(value.Margin);
				NotifyChanges();
			}
		}

		/// <summary>
		/// The plot rectangle with room for the 3D depth of the elements.
		/// </summary>
		internal Rectangle adjustedRect(Rectangle r)
		{
			View3D v = m_plotarea.m_view3d;
			if (!m_plotarea.Is3DPlot)
				return r;
			int dx = (int)Math.Ceiling(Math.Abs(v.DeltaX)), dy = (int)Math.Ceiling(Math.Abs(v.DeltaY));
			return new Rectangle(r.X - dx, r.Y - dy, r.Width + 2 * dx, r.Height + 2 * dy);
		}

		/// <summary>
		/// The data range of the groups drawn against an axis of Y: Y for the first group, Y2 for
		/// the second.
		/// </summary>
		private void dataRange(int groupIndex, bool xlog, bool ylog, ref double xmin, ref double xmax, ref double ymin, ref double ymax)
		{
			ChartGroup group = m_chart.ChartGroups.ChartGroupsCollection[groupIndex];
			if (group.ChartData.SeriesList.Count == 0)
				return;
			double gxmax = 0, gxmin = 0, gymax = 0, gymin = 0;
			group.ChartData.getDataExtremesPos(ref gxmax, ref gxmin, ref gymax, ref gymin, xlog, ylog);
			if (gxmin <= gxmax)
			{
				xmin = Math.Min(xmin, gxmin);
				xmax = Math.Max(xmax, gxmax);
			}
			if (gymin <= gymax)
			{
				ymin = Math.Min(ymin, gymin);
				ymax = Math.Max(ymax, gymax);
			}
			// bars and areas stand on the zero line
			if (group.ChartType == Chart2DTypeEnum.Bar || group.ChartType == Chart2DTypeEnum.Area)
			{
				ymin = Math.Min(ymin, 0);
				ymax = Math.Max(ymax, 0);
				if (group.ChartType == Chart2DTypeEnum.Bar && xmin <= xmax)
				{
					xmin -= 0.5;
					xmax += 0.5;
				}
			}
		}

		// the lengths of the axes at the last layout
		private int m_lenX = 300, m_lenY = 200;

		/// <summary>
		/// Sets the automatic ranges and units of the axes from the data of the groups.
		/// </summary>
		internal void calcRanges()
		{
			double xmin = double.MaxValue, xmax = double.MinValue, ymin = double.MaxValue, ymax = double.MinValue;
			double y2min = double.MaxValue, y2max = double.MinValue, x2min = double.MaxValue, x2max = double.MinValue;
			dataRange(0, m_axisX.IsLogarithmic, m_axisY.IsLogarithmic, ref xmin, ref xmax, ref ymin, ref ymax);
			dataRange(1, m_axisX.IsLogarithmic, m_axisY2.IsLogarithmic, ref x2min, ref x2max, ref y2min, ref y2max);
			xmin = Math.Min(xmin, x2min);
			xmax = Math.Max(xmax, x2max);
			if (y2min > y2max) { y2min = ymin; y2max = ymax; }
			if (m_axisX._isCircular && ymin <= ymax)
				ymin = Math.Min(0, ymin);
			m_axisX.calcRange(xmin, xmax, m_lenX);
			m_axisY.calcRange(ymin, ymax, m_lenY);
			m_axisY2.calcRange(y2min, y2max, m_lenY);
		}

		/// <summary>
		/// Lays out the area, then draws the plot with its grids, data and axes.
		/// </summary>
		public override void Draw(Graphics g, Rectangle r)
		{
			if (!m_visible || m_ChartStyle == null)
				return;
			Rectangle rc = _rect;
			m_ChartStyle.DrawNoBorder(g, rc, null, null);
			Rectangle inner = m_ChartStyle.GetInnermostRect(rc);

			ChartGroup g0 = m_chart.ChartGroups.ChartGroupsCollection[0];
			bool pie = g0.ChartType == Chart2DTypeEnum.Pie;
			bool circular = m_axisX._isCircular;
			m_lenX = m_inverted ? inner.Height : inner.Width;
			m_lenY = m_inverted ? inner.Width : inner.Height;
			calcRanges();

			// the plot takes what the margins leave; unset margins make room for the axes
			Rectangle plot = inner;
			if (!pie && !circular)
			{
				int[] space = new int[4]; // north, south, east, west
				foreach (ChartAxis ax in new ChartAxis[] { m_axisX, m_axisY, m_axisY2 })
				{
					int s = ax.getSpace(g);
					int side = ax.Compass == CompassEnum.North ? 0 : ax.Compass == CompassEnum.South ? 1 : ax.Compass == CompassEnum.East ? 2 : 3;
					if (ax.isVertical && side < 2) side = ax._isAxisY2 ? 2 : 3;
					if (!ax.isVertical && side > 1) side = ax._isAxisY2 ? 0 : 1;
					space[side] = Math.Max(space[side], s);
				}
				int gap = _calculateRectMargin(inner.Width, inner.Height) + 4;
				int top = m_margin.Top >= 0 ? m_margin.Top : Math.Max(space[0], gap);
				int bottom = m_margin.Bottom >= 0 ? m_margin.Bottom : Math.Max(space[1], gap);
				int right = m_margin.Right >= 0 ? m_margin.Right : Math.Max(space[2], gap + 6);
				int left = m_margin.Left >= 0 ? m_margin.Left : Math.Max(space[3], gap);
				plot = new Rectangle(inner.X + left, inner.Y + top, Math.Max(1, inner.Width - left - right), Math.Max(1, inner.Height - top - bottom));
				View3D v = m_plotarea.m_view3d;
				if (m_plotarea.Is3DPlot)
				{
					// the back plane of the 3D elements stays inside the area
					int dx = (int)Math.Ceiling(Math.Abs(v.DeltaX)), dy = (int)Math.Ceiling(Math.Abs(v.DeltaY));
					plot = new Rectangle(plot.X + (v.DeltaX < 0 ? dx : 0), plot.Y + (v.DeltaY < 0 ? dy : 0), Math.Max(1, plot.Width - dx), Math.Max(1, plot.Height - dy));
				}
			}
			else
			{
				int m = _calculateRectMargin(inner.Width, inner.Height) + 8;
				plot = Rectangle.Inflate(inner, -m, -m);
			}
			m_plotarea.setRect(plot);

			if (circular)
			{
				m_axisX.setCircle(plot, m_axisY.Min, m_axisY.Max);
				m_axisY.setRadial(m_axisX.Scaling, m_axisX._circularCenterF.Y);
			}
			else if (m_inverted)
			{
				m_axisX.setScaling(plot.Bottom, plot.Top);
				m_axisY.setScaling(plot.Left, plot.Right);
				m_axisY2.setScaling(plot.Left, plot.Right);
			}
			else
			{
				m_axisX.setScaling(plot.Left, plot.Right);
				m_axisY.setScaling(plot.Bottom, plot.Top);
				m_axisY2.setScaling(plot.Bottom, plot.Top);
			}

			m_plotarea.DrawBackground(g);
			if (pie)
			{
				m_plotarea.Draw(g, r);
			}
			else if (circular)
			{
				int spokes = g0.ChartType == Chart2DTypeEnum.Radar ? new barPointList(g0.ChartData).Count : 0;
				m_axisX.DrawCircular(g, m_axisY, spokes);
				m_plotarea.Draw(g, r);
			}
			else
			{
				Region clip = g.Clip;
				g.SetClip(plot);
				m_axisX.DrawGrid(g, plot);
				m_axisY.DrawGrid(g, plot);
				g.Clip = clip;
				m_plotarea.Draw(g, r);
				g.Clip = clip;
				m_axisX.Draw(g, plot);
				m_axisY.Draw(g, plot);
				m_axisY2.Draw(g, plot);
			}
			m_ChartStyle.DrawBorder(g, rc);
		}

		/// <summary>
		/// The plot area or an axis under the point, else the area itself.
		/// </summary>
		public override int getRegionCode(int x, int y)
		{
			if (!m_visible || !_rect.Contains(x, y))
				return 0;
			if (m_plotarea.m_visible && m_plotarea._rect.Contains(x, y))
				return (int)ChartRegionEnum.PlotArea;
			if (m_axisX.Visible && m_axisX._rect.Contains(x, y))
				return (int)ChartRegionEnum.AxisX;
			if (m_axisY.Visible && m_axisY._rect.Contains(x, y))
				return (int)ChartRegionEnum.AxisY;
			if (m_axisY2.Visible && m_axisY2._rect.Contains(x, y))
				return (int)ChartRegionEnum.AxisY2;
			return m_regionCode;
		}
	}
}
