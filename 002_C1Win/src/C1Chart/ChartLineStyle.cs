using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using C1.Win.C1ChartBase;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// Defines the color, pattern and thickness of a series' line.
	/// </summary>
	[TypeConverter(typeof(c1ChartTypeConverter))]
	public class ChartLineStyle
	{
		internal Color m_color = Color.Empty;
		private LinePatternEnum m_pattern = LinePatternEnum.Solid;
		private int m_thickness = 1;
		internal iNotifyChanges m_notify;
		// set once a color is given, so that the series collection does not pick one
		internal bool m_colorModified;

		public ChartLineStyle()
		{
		}

		internal ChartLineStyle(iNotifyChanges notify)
		{
			m_notify = notify;
		}

		internal void NotifyChanges()
		{
			if (m_notify != null)
				m_notify.NotifyChanges();
		}

		[XmlAttribute]
		public Color Color
		{
			get { return m_color; }
			set
			{
				m_colorModified = true;
				if (m_color != value)
				{
					m_color = value;
					NotifyChanges();
				}
			}
		}

		[XmlAttribute, DefaultValue(LinePatternEnum.Solid)]
		public LinePatternEnum Pattern
		{
			get { return m_pattern; }
			set
			{
				m_pattern = value;
				NotifyChanges();
			}
		}

		[XmlAttribute, DefaultValue(1)]
		public int Thickness
		{
			get { return m_thickness; }
			set
			{
				m_thickness = value < 0 ? 0 : value;
				NotifyChanges();
			}
		}

		internal DashStyle _dashStyle
		{
			get
			{
				switch (m_pattern)
				{
					case LinePatternEnum.Dash: return DashStyle.Dash;
					case LinePatternEnum.Dot: return DashStyle.Dot;
					case LinePatternEnum.DashDot: return DashStyle.DashDot;
					case LinePatternEnum.DashDotDot: return DashStyle.DashDotDot;
					default: return DashStyle.Solid;
				}
			}
		}

		/// <summary>
		/// A pen for the line, or null when the line is not drawn.
		/// </summary>
		internal Pen _createPen()
		{
			if (m_pattern == LinePatternEnum.None || m_thickness == 0)
				return null;
			Pen pen = new Pen(m_color, m_thickness);
			pen.DashStyle = _dashStyle;
			return pen;
		}

		/// <summary>
		/// The compact-framework pen for the line; dashes are drawn into the given bitmap.
		/// </summary>
		internal CFPen _createCFPen(Bitmap bmp)
		{
			if (m_pattern == LinePatternEnum.None || m_thickness == 0)
				return null;
			CFPen pen = new CFPen(m_color, m_thickness);
			pen.DashStyle = _dashStyle;
			pen.Bitmap = bmp;
			return pen;
		}

		public override string ToString()
		{
			return m_color.Name + ", " + m_pattern + ", " + m_thickness;
		}
	}

	/// <summary>
	/// Holds the series that changed.
	/// </summary>
	public class ChartDataSeriesEventArgs : System.EventArgs
	{
		public readonly ChartDataSeries Series;

		public ChartDataSeriesEventArgs(ChartDataSeries series)
		{
			Series = series;
		}
	}
}
