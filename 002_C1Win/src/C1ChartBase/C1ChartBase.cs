using System;
using System.Drawing;
using System.ComponentModel;
using C1.Util.Licensing;
using C1.Util.Localization;
using C1.Win.C1Chart;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;

using baseCRect = C1.Win.C1ChartBase.baseChartRect;
using baseCMargin = C1.Win.C1ChartBase.baseChartMargin;

using System.Reflection.Emit;

namespace C1.Win.C1ChartBase
{
	public class baseStyleContext : C1.Util.Styles.StyleContext
	{
		public override void SetBaseAttributes()
		{
			base.SetBaseAttributes();
		}
	}

	/// <summary>
	/// Represents the title object for a chart.
	/// </summary>
	[TypeConverter( typeof( c1ChartTypeConverter ) )]
	public class baseChartTitle : baseChartRect
	{
		/// <summary>
		/// Initializes a new instance of the <b>baseChartTitle</b> class.
		/// </summary>
		/// <param name="c1Style"></param>
		/// <param name="ctrl"></param>
		public baseChartTitle(baseChartStyle c1Style,iChartRect ctrl) : base(c1Style, ctrl)
		{
			m_compass = CompassEnum.East;
			m_visible = true;
		}
		/// <summary>
		/// Initializes a new instance of the <b>baseChartTitle</b> class.
		/// </summary>
		/// <param name="c1Style"></param>
		/// <param name="ctrl"></param>
		/// <param name="compass"></param>
		public baseChartTitle(baseChartStyle c1Style,iChartRect ctrl,CompassEnum compass) : base(c1Style, ctrl)
		{
			m_compass = compass;
			m_visible = true;
		}

		/// <summary>
		/// Draws the chart title.
		/// </summary>
		/// <param name="g">Graphics object to draw on.</param>
		/// <param name="r">Area to be drawn; the title is drawn only if it intersects this rectangle.</param>
		public override void Draw(Graphics g , Rectangle r)
		{
			// With both default size values at -1 the title uses the base layout; the code below
			// only runs for an explicit size.
			bool bDefaultSM = (m_sizeDefault.Width == -1) && (m_sizeDefault.Height == -1);
			if (bDefaultSM)
			{
				base.Draw(g,r);
				return;
			}

			// The clip is set here and cleared at the end so drawing stays inside _rect and later
			// drawing is not clipped.
			g.Clip = new Region(_rect);

			if (m_visible && m_ChartStyle != null)
			{
                System.Drawing.Rectangle _r = new Rectangle(m_location.X, m_location.Y, 
							m_size.Width, m_size.Height);

				// Skips drawing when the title lies outside the area being redrawn.
				if (_r.IntersectsWith(r))
				{					
                    m_ChartStyle.DrawNoBorder(g, _r, m_text, null);
                    m_ChartStyle.DrawBorder(g, _r);
				}
			}

			g.ResetClip();

		}
	}
	
	/// <summary>
	/// Represents the event arguments for a c1 chart rect object.  Used when the rect object is added to or removed from a collection owned by a chart.
	/// </summary>
	public class baseChartRectEventArgs : System.EventArgs
	{
		/// <summary>
		/// Specifies the space object that will be added to or removed from the chart.
		/// </summary>
		public readonly baseChartRect rect;
		/// <summary>
		/// Creates a new instance of the <b>baseChartRectEventArgs</b> class.
		/// </summary>
		/// <param name="l">A <see cref="baseChartRect"/> object that represents the new rectangle object that was added to the chart.</param>
		public baseChartRectEventArgs(baseChartRect l)
		{
			this.rect = l;
		}
	}
	/// <summary>
	/// Represents the margin object for a chart.
	/// </summary>
	[ TypeConverter( typeof( c1ChartTypeConverter ) ) ]
internal class baseChartMargin
	{
		/// <summary>
		/// -1 means unset; any value of zero or more is an explicit margin.
		/// </summary>
		private baseChartRect m_owner = null;
		private int m_top = -1;
		private int m_left = -1;
		private int m_bottom = -1;
		private int m_right = -1;

		/// <summary>
		/// Initializes a new instance of the <see cref="baseChartMargin"/> class.
		/// </summary>
		public baseChartMargin()
		{
		}
		/// <summary>
		/// The owner is told about changes through NotifyChanges; with no owner, changes raise no
		/// notice.
		/// </summary>
		internal baseChartMargin(baseChartRect owner)
		{
			m_owner = owner;
		}
			/// <summary>
			/// Initializes a new instance of the <see cref="baseChartMargin"/> class with all margins set to the same
			/// <c>all</c> value.
			/// </summary>
			/// <param name="all">Value for all the margins.</param>
		public baseChartMargin(int all) 
		{
			m_top= all;
			m_left = all;
			m_bottom = all;
			m_right = all;
		}
			/// <summary>
			/// Initializes a new instance of the <see cref="baseChartMargin"/> with values for all
			/// of the margins.
			/// </summary>
			/// <param name="top">Value for the Top Property</param>
			/// <param name="left">Value for the Left property.</param>
			/// <param name="bottom">Value for the Bottom property.</param>
			/// <param name="right">Value for the Right property.</param>
		public baseChartMargin(int top, int left, int bottom, int right)
		{
			m_top = top;
			m_left = left;
			m_bottom = bottom;
			m_right = right;
		}

		internal void setOwner(baseChartRect owner)
		{
			m_owner = owner;
		}
			/// <summary>
			/// Specifies the top margin (in pixels) between the edge of the control and the top of the chart plot area.
			/// </summary>
			/// <value>Top value.</value>
		
		public int Top
		{
			get{ return m_top;}
			set{ m_top = value;NotifyChanges();}
		}
			/// <summary>
			/// Specifies the left margin (in pixels) between the edge of the control and the left of the chart plot area.
			/// </summary>
			/// <value>Left value.</value>
		public int Left
		{
			get{return m_left;}
			set{m_left = value;NotifyChanges();}
		}
			/// <summary>
			/// Specifies the bottom margin (in pixels) between the edge of the control and the bottom of the chart plot area.
			/// </summary>
			/// <value>Bottom value.</value>
		public int Bottom
		{
			get{return m_bottom;}
			set{m_bottom = value;NotifyChanges();}
		}
			/// <summary>
			/// Specifies the right margin (in pixels) between the edge of the control and the right of the chart plot area.
			/// </summary>
			/// <value>Right value.</value>
		public int Right
		{
			get{return m_right;}
			set{m_right = value;NotifyChanges();}
		}
		/// <summary>
		/// Returns true if the margins are set to their default values.
		/// </summary>
		public bool isDefault
		{
			get
			{
				// Default only when all four sides are negative; one side at 0 makes it
				// non-default.
				return (m_top < 0 && m_bottom <0 && m_left < 0 && m_right < 0);
			}
		}

		/// <summary>
		/// merges this object with another margin object.
		/// </summary>
		/// <param name="other"></param>
		public void Merge(baseChartMargin other)
		{
			// Only explicit (zero or more) values overwrite, so unset sides of other keep this
			// object's values.
			if (other.m_top >= 0) m_top = other.m_top;
			if (other.m_bottom >= 0) m_bottom = other.m_bottom;
			if (other.m_left >= 0) m_left = other.m_left;
			if (other.m_right >= 0) m_right = other.m_right;
		}

		/// <summary>
		/// Copies all margin values from another margin object.
		/// </summary>
		/// <param name="other"></param>
		public void fromOther(baseChartMargin other)
		{
			// Copies all four values, unset ones included, and does not notify the owner, unlike
			// Reset.
			m_top = other.m_top ;
			m_left = other.m_left ;
			m_bottom = other.m_bottom;
			m_right = other.m_right;
		}

		/// <summary>
		/// Notify chart that plot area has changed.
		/// </summary>
		public void NotifyChanges()
		{
			if (m_owner != null)
			{
				m_owner.NotifyChanges();
			}
		}
		/// <summary>
		/// Reset all values to default (-1).
		/// </summary>
		public void Reset()
		{
			m_top = -1;
			m_left = -1;
			m_bottom = -1;
			m_right = -1;
			NotifyChanges();
		}
	}
}
