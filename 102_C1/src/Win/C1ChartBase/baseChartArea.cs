using System.Drawing;
using C1.Win.C1ChartBase;

namespace C1.Win.C1ChartBase
{
	/// <summary>
	/// Defines a class that represents a Chart object.
	/// </summary>

	public abstract class baseChartArea : baseChartRect
	{
		#region ctors and dtors
		internal baseChartArea(baseChartStyle c1Style, iChartRect ctrl) : base(c1Style, ctrl)
		{
			if(Style != null)
				Style.VerticalAlignment = C1.Util.Styles.AlignVertEnum.Top;
			m_compass = CompassEnum.West;
			m_visible = true;

			// Region code 5 is given to every chart area when it is created.
			m_regionCode = 5;
			if(m_ChartStyle != null)
				m_ChartStyle.setAsDefaultStyle();
		}
		#endregion ctors and dtors

		#region AddStyle for baseStyle
		protected C1.Util.Styles.Style AddStyle(string sname)
		{
			C1.Util.Styles.Style s = m_ChartStyle.utilStyle();
			return s.GetContext().AddStyle(sname, m_ChartStyle.utilStyle());
		}
		#endregion AddStyle for baseStyle

		#region overrride of AutoPosition
		public override void AutoPosition(System.Drawing.Graphics g, System.Drawing.Rectangle r)
		{
			int x, y, w, h;
			Size sz = this.SizeDefault;
			w = sz.Width;
			h = this.SizeDefault.Height;
			Point pt = this.LocationDefault;
			x = pt.X;
			y = this.LocationDefault.Y;

			// The margin is worked out from the full rectangle and used on both sides, so a width
			// of 200 with a margin of 10 gives an automatic width of 180.
			int margin = _calculateRectMargin(r.Width, r.Height);
			// if width or height is negative, this means auto-size the area
			// using up all of the space inside the margins.
			if(w < 0 || h < 0)
			{
				if(w < 0)
					w = r.Width - (margin * 2);
				if(h < 0)
					h = r.Height - (margin * 2);
			}
			// if x or y is negative, this means to place the area
			// at the margin in that direction.
			if(x < 0 || y < 0)
			{
				if(x < 0)
					x = r.Left + margin;
				if(y < 0)
					y = r.Top + margin;
			}
			m_location.X = x;
			m_location.Y = y;
			m_size.Width = w;
			m_size.Height = h;
		}
		#endregion overrride of AutoPosition
	}
}
