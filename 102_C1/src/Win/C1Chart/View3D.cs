using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using C1.Win.C1ChartBase;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// The 3D view of the plot area: how deep the elements are and from which angles they are
	/// seen. With a depth and an angle the elements get side faces shifted by DeltaX and DeltaY.
	/// </summary>
	[TypeConverter(typeof(c1ChartTypeConverter))]
	public class View3D
	{
		private ChartPlot m_plot;
		private int m_depth;
		private int m_elevation;
		private int m_rotation;
		private ShadingEnum m_shading = ShadingEnum.ColorDark;

		internal View3D(ChartPlot plot)
		{
			m_plot = plot;
		}

		private void NotifyChanges()
		{
			if (m_plot != null)
				m_plot.NotifyChanges();
		}

		[DefaultValue(0), XmlAttribute]
		public int Depth
		{
			get { return m_depth; }
			set { m_depth = Math.Max(0, value); NotifyChanges(); }
		}

		[DefaultValue(0), XmlAttribute]
		public int Elevation
		{
			get { return m_elevation; }
			set { m_elevation = Math.Max(-45, Math.Min(45, value)); NotifyChanges(); }
		}

		[DefaultValue(0), XmlAttribute]
		public int Rotation
		{
			get { return m_rotation; }
			set { m_rotation = Math.Max(-45, Math.Min(45, value)); NotifyChanges(); }
		}

		[DefaultValue(ShadingEnum.ColorDark), XmlAttribute]
		public ShadingEnum Shading
		{
			get { return m_shading; }
			set { m_shading = value; NotifyChanges(); }
		}

		internal bool Is3D
		{
			get { return m_depth > 0 && (m_elevation != 0 || m_rotation != 0); }
		}

		/// <summary>
		/// The shift of the back of the elements, in pixels.
		/// </summary>
		internal float DeltaX
		{
			get { return Is3D ? (float)(m_depth * Math.Sin(m_rotation * Math.PI / 180)) : 0f; }
		}

		internal float DeltaY
		{
			get { return Is3D ? (float)(-m_depth * Math.Sin(m_elevation * Math.PI / 180)) : 0f; }
		}

		/// <summary>
		/// The number of groups drawn in 3D, each of which takes its own slice of the depth.
		/// </summary>
		internal int Num3DGroups
		{
			get
			{
				int n = 0;
				if (m_plot != null && m_plot._chart != null)
					foreach (ChartGroup g in m_plot._chart.ChartGroups.ChartGroupsCollection)
						if (g.Use3D && g.Is3DPlot)
							n++;
				return Math.Max(1, n);
			}
		}

		internal float DeltaXG
		{
			get { return DeltaX / Num3DGroups; }
		}

		internal float DeltaYG
		{
			get { return DeltaY / Num3DGroups; }
		}

		/// <summary>
		/// The color of a side face: darker or lighter by the plane it faces, as Shading asks.
		/// </summary>
		internal Color ShadeColor(Color c, PlaneEnum plane)
		{
			float f = plane == PlaneEnum.Horizontal ? 0.2f : 0.35f;
			switch (m_shading)
			{
				case ShadingEnum.ColorDark:
					return Color.FromArgb(c.A, (int)(c.R * (1 - f)), (int)(c.G * (1 - f)), (int)(c.B * (1 - f)));
				case ShadingEnum.ColorLight:
					return Color.FromArgb(c.A, c.R + (int)((255 - c.R) * f), c.G + (int)((255 - c.G) * f), c.B + (int)((255 - c.B) * f));
				default:
					return c;
			}
		}

		internal void fromOther(int depth, int elevation, int rotation, ShadingEnum shading)
		{
			m_depth = depth;
			m_elevation = elevation;
			m_rotation = rotation;
			m_shading = shading;
		}
	}

	/// <summary>
	/// The lines drawn across the plot area at the major or minor ticks of an axis.
	/// </summary>
	[TypeConverter(typeof(c1ChartTypeConverter))]
	public class ChartGridStyle
	{
		private bool m_visible;
		private Color m_color = Color.LightGray;
		private LinePatternEnum m_pattern = LinePatternEnum.Dash;
		private int m_thickness = 1;
		internal iNotifyChanges m_notify;

		public ChartGridStyle()
		{
		}

		internal ChartGridStyle(iNotifyChanges notify)
		{
			m_notify = notify;
		}

		private void NotifyChanges()
		{
			if (m_notify != null)
				m_notify.NotifyChanges();
		}

		[DefaultValue(false), XmlAttribute]
		public bool Visible
		{
			get { return m_visible; }
			set { m_visible = value; NotifyChanges(); }
		}

		[XmlAttribute]
		public Color Color
		{
			get { return m_color; }
			set { m_color = value; NotifyChanges(); }
		}

		[DefaultValue(LinePatternEnum.Dash), XmlAttribute]
		public LinePatternEnum Pattern
		{
			get { return m_pattern; }
			set { m_pattern = value; NotifyChanges(); }
		}

		[DefaultValue(1), XmlAttribute]
		public int Thickness
		{
			get { return m_thickness; }
			set { m_thickness = Math.Max(0, value); NotifyChanges(); }
		}

		internal bool IsDefault()
		{
			return !m_visible && m_color == Color.LightGray && m_pattern == LinePatternEnum.Dash && m_thickness == 1;
		}

		internal Pen _createPen()
		{
			if (!m_visible || m_pattern == LinePatternEnum.None || m_thickness == 0)
				return null;
			ChartLineStyle ls = new ChartLineStyle();
			ls.Pattern = m_pattern;
			Pen pen = new Pen(m_color, m_thickness);
			pen.DashStyle = ls._dashStyle;
			return pen;
		}

		public override string ToString()
		{
			return m_visible ? m_color.Name + ", " + m_pattern : "(none)";
		}
	}
}
