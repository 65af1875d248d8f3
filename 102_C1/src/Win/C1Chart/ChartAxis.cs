using System;
using System.Collections;
using System.Drawing;
using C1.Win.C1ChartBase;
using C1.Util.Styles;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// One axis of the chart area: its range (worked out from the data unless set), its units and
	/// ticks, its annotations and title, and the scaling that turns its values into pixels:
	/// pixel = value * Scaling + Translation (on log10 values when logarithmic). On a polar or
	/// radar chart the X axis is the circle and Scaling is the pixels per unit of the radius.
	/// </summary>
	internal class ChartAxis : iNotifyChanges
	{
		private ChartArea m_owner;
		private baseChartStyle m_style;
		// 0 for X, 1 for Y, 2 for Y2
		private int m_role;
		private string m_name = "";

		private double m_min, m_max = 1, m_unitMajor = 1, m_unitMinor;
		private bool m_autoMin = true, m_autoMax = true, m_autoMajor = true, m_autoMinor = true;
		private bool m_log, m_reversed, m_visible = true;
		private string m_text = "";
		private int m_thickness = 2;
		private TickMarksEnum m_tickMajor = TickMarksEnum.Outside, m_tickMinor = TickMarksEnum.Outside;
		private TickLabelsEnum m_tickLabels = TickLabelsEnum.NextToAxis;
		private ChartGridStyle m_gridMajor, m_gridMinor;
		private AnnotationMethodEnum m_annoMethod = AnnotationMethodEnum.Values;
		private FormatEnum m_annoFormat = FormatEnum.NumericGeneral;
		private string m_annoFormatString = "";
		private int m_annoRotation;
		private ValueLabelsCollection m_valueLabels;
		private CompassEnum m_compass;
		// true while the compass is the one the axis role gives
		internal bool m_defCompass = true;
		internal int _onTop;
		internal StringAlignment _alignment = StringAlignment.Center;

		// results of the last layout
		private double m_scaling = 1, m_translation;
		private Rectangle m_rect;
		private Rectangle m_circularRect;
		private PointF m_circularCenter;

		public ChartAxis()
		{
			m_gridMajor = new ChartGridStyle(this);
			m_gridMinor = new ChartGridStyle(this);
			m_valueLabels = new ValueLabelsCollection(this);
		}

		internal ChartAxis(ChartArea owner, baseChartStyle style, int role) : this()
		{
			m_owner = owner;
			m_style = style;
			m_role = role;
			m_name = role == 0 ? "AxisX" : role == 1 ? "AxisY" : "AxisY2";
			m_compass = role == 2 ? CompassEnum.East : role == 1 ? CompassEnum.West : CompassEnum.South;
			if (role == 2)
				m_visible = false;
		}

		internal void _setOwner(ChartArea owner)
		{
			m_owner = owner;
		}

		public void NotifyChanges()
		{
			if (m_owner != null)
				m_owner.NotifyChanges();
		}

		/// <summary>
		/// Copies the settings of an axis read from a saved chart.
		/// </summary>
		internal void fromOther(ChartAxis o)
		{
			m_min = o.m_min; m_max = o.m_max; m_unitMajor = o.m_unitMajor; m_unitMinor = o.m_unitMinor;
			m_autoMin = o.m_autoMin; m_autoMax = o.m_autoMax; m_autoMajor = o.m_autoMajor; m_autoMinor = o.m_autoMinor;
			m_log = o.m_log; m_reversed = o.m_reversed; m_visible = o.m_visible; m_text = o.m_text;
			m_thickness = o.m_thickness; m_tickMajor = o.m_tickMajor; m_tickMinor = o.m_tickMinor; m_tickLabels = o.m_tickLabels;
			m_gridMajor = o.m_gridMajor; m_gridMajor.m_notify = this;
			m_gridMinor = o.m_gridMinor; m_gridMinor.m_notify = this;
			m_annoMethod = o.m_annoMethod; m_annoFormat = o.m_annoFormat; m_annoFormatString = o.m_annoFormatString;
			m_annoRotation = o.m_annoRotation; _onTop = o._onTop; _alignment = o._alignment;
			if (!o.m_defCompass)
			{
				m_compass = o.m_compass;
				m_defCompass = false;
			}
			m_valueLabels.Clear();
			foreach (ValueLabel vl in o.m_valueLabels)
				m_valueLabels.Add(vl);
		}

		#region properties
		public baseChartStyle Style { get { return m_style; } }
		public string Name { get { return m_name; } }

		public double Min
		{
			get { return m_min; }
			set { m_min = value; m_autoMin = false; NotifyChanges(); }
		}

		public double Max
		{
			get { return m_max; }
			set { m_max = value; m_autoMax = false; NotifyChanges(); }
		}

		public double UnitMajor
		{
			get { return m_unitMajor; }
			set { m_unitMajor = value; m_autoMajor = false; NotifyChanges(); }
		}

		public double UnitMinor
		{
			get { return m_unitMinor; }
			set { m_unitMinor = value; m_autoMinor = false; NotifyChanges(); }
		}

		public bool AutoMin { get { return m_autoMin; } set { m_autoMin = value; NotifyChanges(); } }
		public bool AutoMax { get { return m_autoMax; } set { m_autoMax = value; NotifyChanges(); } }
		public bool AutoMajor { get { return m_autoMajor; } set { m_autoMajor = value; NotifyChanges(); } }
		public bool AutoMinor { get { return m_autoMinor; } set { m_autoMinor = value; NotifyChanges(); } }
		public bool IsLogarithmic { get { return m_log; } set { m_log = value; NotifyChanges(); } }
		public bool Reversed { get { return m_reversed; } set { m_reversed = value; NotifyChanges(); } }
		public bool Visible { get { return m_visible; } set { m_visible = value; NotifyChanges(); } }
		public string Text { get { return m_text; } set { m_text = value == null ? "" : value; NotifyChanges(); } }
		public int Thickness { get { return m_thickness; } set { m_thickness = Math.Max(0, value); NotifyChanges(); } }
		public TickMarksEnum TickMajor { get { return m_tickMajor; } set { m_tickMajor = value; NotifyChanges(); } }
		public TickMarksEnum TickMinor { get { return m_tickMinor; } set { m_tickMinor = value; NotifyChanges(); } }
		public TickLabelsEnum TickLabels { get { return m_tickLabels; } set { m_tickLabels = value; NotifyChanges(); } }
		public AnnotationMethodEnum AnnoMethod { get { return m_annoMethod; } set { m_annoMethod = value; NotifyChanges(); } }
		public FormatEnum AnnoFormat { get { return m_annoFormat; } set { m_annoFormat = value; NotifyChanges(); } }
		public string AnnoFormatString { get { return m_annoFormatString; } set { m_annoFormatString = value == null ? "" : value; NotifyChanges(); } }
		public int AnnotationRotation { get { return m_annoRotation; } set { m_annoRotation = value; NotifyChanges(); } }
		public ValueLabelsCollection ValueLabels { get { return m_valueLabels; } }

		public ChartGridStyle GridMajor
		{
			get { return m_gridMajor; }
			set { m_gridMajor = value; m_gridMajor.m_notify = this; NotifyChanges(); }
		}

		public ChartGridStyle GridMinor
		{
			get { return m_gridMinor; }
			set { m_gridMinor = value; m_gridMinor.m_notify = this; NotifyChanges(); }
		}

		public CompassEnum Compass
		{
			get { return m_compass; }
			set { m_compass = value; m_defCompass = false; NotifyChanges(); }
		}

		/// <summary>
		/// Whether the axis is drawn over the data instead of under it.
		/// </summary>
		public bool OnTop
		{
			get { return _onTop > 0; }
			set { _onTop = value ? 1 : -1; NotifyChanges(); }
		}

		public double Scaling { get { return m_scaling; } }
		public double Translation { get { return m_translation; } }
		internal Rectangle _rect { get { return m_rect; } }

		internal bool _isAxisX { get { return m_role == 0; } }
		internal bool _isAxisY { get { return m_role == 1; } }
		internal bool _isAxisY2 { get { return m_role == 2; } }

		/// <summary>
		/// The X axis runs up the side when the chart is inverted, the Y axes then run across.
		/// </summary>
		internal bool isVertical
		{
			get
			{
				bool inverted = m_owner != null && m_owner.Inverted;
				return _isAxisX ? inverted : !inverted;
			}
		}

		private ChartGroup _group0
		{
			get { return m_owner == null || m_owner._chart == null ? null : m_owner._chart.ChartGroups.ChartGroupsCollection[0]; }
		}

		internal bool _isPolar { get { return _group0 != null && _group0.ChartType == Chart2DTypeEnum.Polar; } }
		internal bool _isCircular { get { return _group0 != null && (_group0.ChartType == Chart2DTypeEnum.Polar || _group0.ChartType == Chart2DTypeEnum.Radar); } }
		internal bool _isCartesian { get { return !_isCircular; } }

		/// <summary>
		/// The circular settings of the group drawn around this axis: its Polar or Radar data.
		/// </summary>
		internal Circular _circular
		{
			get
			{
				ChartGroup g = _group0;
				if (g == null) return new Polar();
				return g.ChartType == Chart2DTypeEnum.Radar ? (Circular)g.Radar : (Circular)g.Polar;
			}
		}

		internal double _circularMax { get { return _circular._circularMax; } }
		internal double _circularStart { get { return _circular.Start; } }
		internal bool _circularDegrees { get { return _circular.Degrees; } }
		internal Rectangle _circularRect { get { return m_circularRect; } }
		internal PointF _circularCenterF { get { return m_circularCenter; } }
		internal Point _circularCenter { get { return new Point(CFTools.Round(m_circularCenter.X), CFTools.Round(m_circularCenter.Y)); } }
		#endregion

		#region range
		private double toAxis(double v)
		{
			return m_log ? Math.Log10(v) : v;
		}

		/// <summary>
		/// Sets the automatic ends and units from the data range: nice numbers around it, about
		/// one major unit for every 50 pixels of axis length.
		/// </summary>
		internal void calcRange(double dataMin, double dataMax, int pixels)
		{
			if (double.IsNaN(dataMin) || double.IsNaN(dataMax) || dataMin > dataMax)
			{
				dataMin = 0;
				dataMax = 1;
			}
			if (m_log)
			{
				if (m_autoMin) m_min = Math.Pow(10, Math.Floor(Math.Log10(dataMin > 0 ? dataMin : 1)));
				if (m_autoMax) m_max = Math.Pow(10, Math.Ceiling(Math.Log10(dataMax > 0 ? dataMax : 10)));
				if (m_max <= m_min) m_max = m_min * 10;
				if (m_autoMajor) m_unitMajor = 1;
				if (m_autoMinor) m_unitMinor = 1;
				return;
			}
			double lo = m_autoMin ? dataMin : m_min, hi = m_autoMax ? dataMax : m_max;
			if (hi == lo)
			{
				hi += lo == 0 ? 1 : Math.Abs(lo) * 0.1;
				lo -= lo == 0 ? 0 : Math.Abs(lo) * 0.1;
			}
			int ticks = Math.Max(2, pixels / 50);
			double range = hi - lo;
			int exp = (int)Math.Floor(Math.Log10(range));
			double unit = m_autoMajor ? baseChartUtils.NiceNumber(range / ticks, (int)Math.Floor(Math.Log10(range / ticks)), true) : m_unitMajor;
			if (unit <= 0 || double.IsNaN(unit)) unit = Math.Pow(10, exp);
			if (m_autoMin) m_min = Math.Floor(lo / unit) * unit;
			if (m_autoMax) m_max = Math.Ceiling(hi / unit) * unit;
			if (m_max <= m_min) m_max = m_min + unit;
			if (m_autoMajor) m_unitMajor = unit;
			if (m_autoMinor) m_unitMinor = unit / 2;
		}

		/// <summary>
		/// Works the automatic range and units out again from the data.
		/// </summary>
		internal void calculateParameters(Graphics g)
		{
			if (m_owner != null)
				m_owner.calcRanges();
		}

		/// <summary>
		/// Sets the scaling that maps Min..Max onto the pixels from..to.
		/// </summary>
		internal void setScaling(double from, double to)
		{
			double lo = toAxis(m_min), hi = toAxis(m_max);
			if (m_reversed)
			{
				double t = from; from = to; to = t;
			}
			m_scaling = hi == lo ? 1 : (to - from) / (hi - lo);
			m_translation = from - lo * m_scaling;
		}

		internal double toPixel(double v)
		{
			return toAxis(v) * m_scaling + m_translation;
		}

		/// <summary>
		/// The values at the major ticks, from Min to Max.
		/// </summary>
		internal double[] getMajorTickValues()
		{
			return getTickValues(m_unitMajor);
		}

		private double[] getTickValues(double unit)
		{
			ArrayList vals = new ArrayList();
			if (m_log)
			{
				for (double v = m_min; v <= m_max * 1.0000001 && vals.Count < 100; v *= 10)
					vals.Add(v);
			}
			else if (unit > 0)
			{
				double first = Math.Ceiling(m_min / unit - 1e-9) * unit;
				for (double v = first; v <= m_max + unit * 1e-9 && vals.Count < 1000; v += unit)
					vals.Add(Math.Abs(v) < unit * 1e-9 ? 0.0 : v);
			}
			return (double[])vals.ToArray(typeof(double));
		}
		#endregion

		#region annotation
		/// <summary>
		/// The text at a value: its value label when the axis uses them, else the number or date
		/// formatted as AnnoFormat says.
		/// </summary>
		internal string annotation(double v)
		{
			if (m_annoMethod != AnnotationMethodEnum.Values)
			{
				foreach (ValueLabel vl in m_valueLabels)
					if (vl.NumericValue == v)
						return vl.Text;
				if (m_annoMethod == AnnotationMethodEnum.ValueLabels)
					return null;
			}
			switch (m_annoFormat)
			{
				case FormatEnum.NumericManual:
					return v.ToString(m_annoFormatString);
				case FormatEnum.NumericCurrency:
					return v.ToString("C");
				case FormatEnum.NumericPercentage:
					return v.ToString("P0");
				case FormatEnum.DateShort:
					return new C1ChartDataConverter(v).DateVal.ToShortDateString();
				case FormatEnum.DateLong:
					return new C1ChartDataConverter(v).DateVal.ToLongDateString();
				case FormatEnum.DateManual:
					return new C1ChartDataConverter(v).DateVal.ToString(m_annoFormatString);
				default:
					return v.ToString("G");
			}
		}

		private double[] annotatedValues()
		{
			if (m_annoMethod == AnnotationMethodEnum.ValueLabels)
			{
				ArrayList vals = new ArrayList();
				foreach (ValueLabel vl in m_valueLabels)
					if (vl.NumericValue >= m_min && vl.NumericValue <= m_max)
						vals.Add(vl.NumericValue);
				return (double[])vals.ToArray(typeof(double));
			}
			return getMajorTickValues();
		}

		/// <summary>
		/// The room the axis takes beside the plot: ticks, annotations and its title.
		/// </summary>
		internal int getSpace(Graphics g)
		{
			if (!m_visible || m_style == null)
				return 0;
			Font f = m_style.Font;
			int space = m_thickness + 6;
			if (m_tickLabels != TickLabelsEnum.None)
			{
				float extent = 0;
				foreach (double v in annotatedValues())
				{
					string s = annotation(v);
					if (s == null) continue;
					SizeF sz = g.MeasureString(s, f);
					extent = Math.Max(extent, isVertical ? sz.Width : sz.Height);
				}
				space += (int)Math.Ceiling(extent) + 2;
			}
			if (m_text.Length > 0)
				space += (int)Math.Ceiling(g.MeasureString(m_text, f).Height) + 4;
			return space;
		}
		#endregion

		#region drawing
		private bool farSide
		{
			get { return m_compass == CompassEnum.North || m_compass == CompassEnum.East; }
		}

		/// <summary>
		/// Draws the grid lines of the axis across the plot rectangle.
		/// </summary>
		internal void DrawGrid(Graphics g, Rectangle plot)
		{
			if (!m_visible)
				return;
			drawGridLines(g, plot, m_gridMinor, m_log ? new double[0] : getTickValues(m_unitMinor));
			drawGridLines(g, plot, m_gridMajor, getMajorTickValues());
		}

		private void drawGridLines(Graphics g, Rectangle plot, ChartGridStyle grid, double[] vals)
		{
			using (Pen pen = grid._createPen())
			{
				if (pen == null)
					return;
				foreach (double v in vals)
				{
					float p = (float)toPixel(v);
					if (isVertical)
						g.DrawLine(pen, plot.Left, p, plot.Right, p);
					else
						g.DrawLine(pen, p, plot.Top, p, plot.Bottom);
				}
			}
		}

		/// <summary>
		/// Draws the axis line at the side of the plot given by its compass, with its ticks,
		/// annotations and title, and keeps the rectangle that it covers.
		/// </summary>
		internal void Draw(Graphics g, Rectangle plot)
		{
			m_rect = Rectangle.Empty;
			if (!m_visible || m_style == null)
				return;
			Font f = m_style.Font;
			Color fore = m_style.ForeColor;
			bool far = farSide;
			int sign = far ? -1 : 1;
			float axisPos = isVertical ? (far ? plot.Right : plot.Left) : (far ? plot.Top : plot.Bottom);
			using (Pen pen = new Pen(fore, Math.Max(1, m_thickness)))
			using (Pen tick = new Pen(fore))
			using (Brush brush = new SolidBrush(fore))
			{
				if (m_thickness > 0)
				{
					if (isVertical)
						g.DrawLine(pen, axisPos, plot.Top, axisPos, plot.Bottom);
					else
						g.DrawLine(pen, plot.Left, axisPos, plot.Right, axisPos);
				}
				drawTicks(g, tick, axisPos, sign, m_tickMinor, 3, m_log ? new double[0] : getTickValues(m_unitMinor));
				drawTicks(g, tick, axisPos, sign, m_tickMajor, 6, getMajorTickValues());

				// annotations beside the ticks, on the outer side of the axis
				float offset = m_thickness + 6;
				float extent = 0;
				StringFormat sf = new StringFormat();
				if (m_tickLabels != TickLabelsEnum.None)
				{
					foreach (double v in annotatedValues())
					{
						string s = annotation(v);
						if (s == null) continue;
						SizeF sz = g.MeasureString(s, f);
						float p = (float)toPixel(v);
						PointF at;
						if (isVertical)
						{
							at = new PointF(far ? axisPos + offset : axisPos - offset - sz.Width, p - sz.Height / 2);
							extent = Math.Max(extent, sz.Width);
						}
						else
						{
							at = new PointF(p - sz.Width / 2, far ? axisPos - offset - sz.Height : axisPos + offset);
							extent = Math.Max(extent, sz.Height);
						}
						g.DrawString(s, f, brush, at, sf);
					}
				}

				// the title beyond the annotations, turned up the side on a vertical axis
				float titleAt = offset + extent + 2;
				float titleSize = 0;
				if (m_text.Length > 0)
				{
					SizeF ts = g.MeasureString(m_text, f);
					titleSize = ts.Height + 2;
					if (isVertical)
					{
						float x = far ? axisPos + titleAt : axisPos - titleAt - ts.Height;
						System.Drawing.Drawing2D.GraphicsState st = g.Save();
						g.TranslateTransform(x + ts.Height / 2, plot.Top + plot.Height / 2f);
						g.RotateTransform(far ? 90f : 270f);
						g.DrawString(m_text, f, brush, -ts.Width / 2, -ts.Height / 2);
						g.Restore(st);
					}
					else
					{
						float y = far ? axisPos - titleAt - ts.Height : axisPos + titleAt;
						g.DrawString(m_text, f, brush, plot.Left + (plot.Width - ts.Width) / 2, y);
					}
				}
				int depth = (int)Math.Ceiling(titleAt + titleSize);
				if (isVertical)
					m_rect = new Rectangle(far ? (int)axisPos : (int)axisPos - depth, plot.Top, depth, plot.Height);
				else
					m_rect = new Rectangle(plot.Left, far ? (int)axisPos - depth : (int)axisPos, plot.Width, depth);
			}
		}

		private void drawTicks(Graphics g, Pen pen, float axisPos, int sign, TickMarksEnum kind, int len, double[] vals)
		{
			if (kind == TickMarksEnum.None)
				return;
			float a = kind == TickMarksEnum.Inside ? 0 : len, b = kind == TickMarksEnum.Outside ? 0 : len;
			foreach (double v in vals)
			{
				float p = (float)toPixel(v);
				if (isVertical)
					g.DrawLine(pen, axisPos - sign * a, p, axisPos + sign * b, p);
				else
					g.DrawLine(pen, p, axisPos + sign * a, p, axisPos - sign * b);
			}
		}

		/// <summary>
		/// Lays out the circle of a polar or radar chart in the plot rectangle: its centre, its
		/// rectangle and the pixels per unit of the radius.
		/// </summary>
		internal void setCircle(Rectangle plot, double radiusMin, double radiusMax)
		{
			int d = Math.Min(plot.Width, plot.Height);
			m_circularRect = new Rectangle(plot.X + (plot.Width - d) / 2, plot.Y + (plot.Height - d) / 2, d, d);
			m_circularCenter = new PointF(m_circularRect.X + d / 2f, m_circularRect.Y + d / 2f);
			m_scaling = radiusMax > radiusMin ? (d / 2.0) / (radiusMax - radiusMin) : 1;
			m_translation = m_circularCenter.X;
			m_rect = m_circularRect;
		}

		/// <summary>
		/// The radial axis of a polar or radar chart: the circle's pixels per unit, from its
		/// centre.
		/// </summary>
		internal void setRadial(double scaling, double center)
		{
			m_scaling = scaling;
			m_translation = center;
		}

		/// <summary>
		/// Draws the circle of a polar or radar chart: rings at the radial axis's major ticks and
		/// spokes at the angle steps, or at the categories of a radar chart.
		/// </summary>
		internal void DrawCircular(Graphics g, ChartAxis radial, int spokes)
		{
			if (!m_visible || m_style == null)
				return;
			Color fore = m_style.ForeColor;
			using (Pen pen = new Pen(fore))
			using (Pen gridPen = radial.m_gridMajor._createPen() ?? new Pen(Color.LightGray))
			using (Brush brush = new SolidBrush(fore))
			{
				PointF c = m_circularCenter;
				foreach (double v in radial.getMajorTickValues())
				{
					float r = (float)((radial.m_reversed ? radial.m_max - v : v - radial.m_min) * m_scaling);
					if (r > 0)
						g.DrawEllipse(gridPen, c.X - r, c.Y - r, 2 * r, 2 * r);
					g.DrawString(radial.annotation(v), m_style.Font, brush, c.X + 2, c.Y - r);
				}
				float R = m_circularRect.Width / 2f;
				g.DrawEllipse(pen, m_circularRect);
				int n = spokes > 0 ? spokes : 8;
				double start = _circular.GetStartRadians();
				for (int i = 0; i < n; i++)
				{
					double a = start + (m_reversed ? 1 : -1) * 2 * Math.PI * i / n;
					PointF e = new PointF(c.X + (float)(R * Math.Cos(a)), c.Y + (float)(R * Math.Sin(a)));
					g.DrawLine(gridPen, c, e);
				}
			}
		}
		#endregion
	}
}
