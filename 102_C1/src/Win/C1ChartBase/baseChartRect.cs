using System;
using System.Drawing;
using System.ComponentModel;

namespace C1.Win.C1ChartBase
{
	/// <summary>
	/// A rectangle of the chart (title, legend, area, label): where it stands, its size, text
	/// and style, how it places itself and the room it takes from the rest.
	/// A location or size of -1 means "worked out when drawn".
	/// </summary>
	[TypeConverter(typeof(c1ChartTypeConverter))]
	public class baseChartRect
	{
		protected internal iChartRect m_owner;
		protected internal baseChartStyle m_ChartStyle;
		protected internal string m_text = "";
		protected internal Point m_location = new Point(-1, -1);
		protected internal Size m_size = new Size(-1, -1);
		protected internal Point m_locationDefault = new Point(-1, -1);
		protected internal Size m_sizeDefault = new Size(-1, -1);
		protected internal bool m_visible;
		protected internal CompassEnum m_compass = CompassEnum.North;
		// the code that ChartRegionFromCoord reports for a point inside this rectangle
		protected internal int m_regionCode;

		public baseChartRect(baseChartStyle c1Style)
		{
			m_ChartStyle = c1Style;
		}

		public baseChartRect(baseChartStyle c1Style, iChartRect ctrl)
		{
			m_ChartStyle = c1Style;
			m_owner = ctrl;
		}

		public baseChartStyle Style
		{
			get { return m_ChartStyle; }
		}

		public string Text
		{
			get { return m_text; }
			set
			{
				m_text = value == null ? "" : value;
				NotifyChanges();
			}
		}

		public bool Visible
		{
			get { return m_visible; }
			set
			{
				m_visible = value;
				NotifyChanges();
			}
		}

		public CompassEnum Compass
		{
			get { return m_compass; }
			set
			{
				m_compass = value;
				NotifyChanges();
			}
		}

		/// <summary>
		/// The place where the rectangle was last laid out; setting it fixes the place.
		/// </summary>
		public Point Location
		{
			get { return m_location; }
			set
			{
				m_locationDefault = value;
				m_location = value;
				NotifyChanges();
			}
		}

		public Size Size
		{
			get { return m_size; }
			set
			{
				m_sizeDefault = value;
				m_size = value;
				NotifyChanges();
			}
		}

		public Point LocationDefault
		{
			get { return m_locationDefault; }
			set
			{
				m_locationDefault = value;
				NotifyChanges();
			}
		}

		public Size SizeDefault
		{
			get { return m_sizeDefault; }
			set
			{
				m_sizeDefault = value;
				NotifyChanges();
			}
		}

		internal void setStyle(baseChartStyle style)
		{
			m_ChartStyle = style;
		}

		protected PointF asPointF(Point p)
		{
			return new PointF(p.X, p.Y);
		}

		protected int asInt(double d)
		{
			return baseChartUtils.AsInt(d);
		}

		internal Rectangle _rect
		{
			get { return new Rectangle(m_location, m_size); }
		}

		public void NotifyChanges()
		{
			if (m_owner != null)
				m_owner.Invalidate();
		}

		internal void fromOther(baseChartRect other)
		{
			m_text = other.m_text;
			m_locationDefault = other.m_locationDefault;
			m_sizeDefault = other.m_sizeDefault;
			m_visible = other.m_visible;
			m_compass = other.m_compass;
		}

		/// <summary>
		/// Points the style at the style of the same name in the context that holds the given one.
		/// </summary>
		public void replaceContext(baseChartStyle styleInNewContext)
		{
			if (m_ChartStyle != null)
				m_ChartStyle.replaceStyle(styleInNewContext.utilStyle());
		}

		public virtual int getRegionCode(int x, int y)
		{
			return m_visible && _rect.Contains(x, y) ? m_regionCode : 0;
		}

		/// <summary>
		/// The gap kept between the rectangle and the edge of the space given to it.
		/// </summary>
		protected int _calculateRectMargin(int width, int height)
		{
			return Math.Max(2, Math.Min(width, height) / 40);
		}

		/// <summary>
		/// The size that the text takes with the style's frame, for each dimension given as -1.
		/// </summary>
		protected virtual Size GetContentSize(Graphics g, Size sz)
		{
			C1.Util.Styles.Style s = m_ChartStyle.utilStyle();
			string text = m_text == null || m_text.Length == 0 ? " " : m_text;
			bool vertical = m_ChartStyle.Rotation == C1.Util.Styles.RotationEnum.Rotate90 || m_ChartStyle.Rotation == C1.Util.Styles.RotationEnum.Rotate270;
			Size frame = m_ChartStyle.GetFrameSize();
			SizeF ts = g.MeasureString(text, m_ChartStyle.Font);
			int w = (int)Math.Ceiling(vertical ? ts.Height : ts.Width) + frame.Width + 2;
			int h = (int)Math.Ceiling(vertical ? ts.Width : ts.Height) + frame.Height + 2;
			return new Size(sz.Width < 0 ? w : sz.Width, sz.Height < 0 ? h : sz.Height);
		}

		/// <summary>
		/// Sizes the rectangle and places it at its compass side of r, unless a place is fixed.
		/// </summary>
		public virtual void AutoPosition(Graphics g, Rectangle r)
		{
			m_size = GetContentSize(g, m_sizeDefault);
			int margin = _calculateRectMargin(r.Width, r.Height);
			int x, y;
			switch (m_compass)
			{
				case CompassEnum.South:
					x = r.X + (r.Width - m_size.Width) / 2;
					y = r.Bottom - m_size.Height - margin;
					break;
				case CompassEnum.East:
					x = r.Right - m_size.Width - margin;
					y = r.Y + (r.Height - m_size.Height) / 2;
					break;
				case CompassEnum.West:
					x = r.X + margin;
					y = r.Y + (r.Height - m_size.Height) / 2;
					break;
				default:
					x = r.X + (r.Width - m_size.Width) / 2;
					y = r.Y + margin;
					break;
			}
			m_location = new Point(m_locationDefault.X >= 0 ? m_locationDefault.X : x, m_locationDefault.Y >= 0 ? m_locationDefault.Y : y);
		}

		/// <summary>
		/// Takes the strip that the rectangle stands in out of r, so the next ones lay out in the rest.
		/// </summary>
		public void AdjustContainingRect(ref Rectangle r)
		{
			if (m_locationDefault.X >= 0 || m_locationDefault.Y >= 0)
				return;
			int margin = _calculateRectMargin(r.Width, r.Height);
			switch (m_compass)
			{
				case CompassEnum.South:
					r.Height = Math.Max(0, m_location.Y - margin - r.Y);
					break;
				case CompassEnum.East:
					r.Width = Math.Max(0, m_location.X - margin - r.X);
					break;
				case CompassEnum.West:
					int right = m_location.X + m_size.Width;
					r.Width = Math.Max(0, r.Right - right);
					r.X = right;
					break;
				default:
					int bottom = m_location.Y + m_size.Height;
					r.Height = Math.Max(0, r.Bottom - bottom);
					r.Y = bottom;
					break;
			}
		}

		public virtual void Draw(Graphics g, Rectangle r)
		{
			if (!m_visible || m_ChartStyle == null)
				return;
			Rectangle rc = _rect;
			if (rc.Width <= 0 || rc.Height <= 0 || !rc.IntersectsWith(r))
				return;
			m_ChartStyle.DrawNoBorder(g, rc, m_text, null);
			m_ChartStyle.DrawBorder(g, rc);
		}
	}

	/// <summary>
	/// The legend's rectangle; the chart fills in its entries.
	/// </summary>
	public class baseChartLegend : baseChartRect
	{
		public baseChartLegend(baseChartStyle c1Style, iChartRect ctrl) : base(c1Style, ctrl)
		{
			m_compass = CompassEnum.East;
			m_regionCode = 4;
		}
	}
}
