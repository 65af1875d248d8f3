#if GRAPHECORE
using Border = C1.Win.C1Chart.Border;
using C1.Util.Styles.Borders;
#else
using C1.Win.C1ChartBase;
#endif

using System.Drawing;

namespace C1.Util.Styles.Borders
{
	public class BorderPen: Border
	{		
		#region Fields

		protected internal Pen m_Pen;
		#endregion

		#region Constructor

		protected BorderPen()
		{
		}

		public BorderPen(Pen pen)
		{
			SetPen(pen);
		}
		#endregion

		#region Public Interface
		public void Dispose() 
		{
			base.Dispose ();
			if (m_Pen != null) 
			{
				m_Pen.Dispose();
				m_Pen = null;
			}
		}

		protected void SetPen(Pen pen) 
		{
			if (m_Pen != null)
			{
				m_Pen.Dispose();
			}
			m_Pen = pen;
			int thickness = 1;
			m_Insets = new Margins(thickness,thickness,thickness,thickness);
		}
		#endregion

		#region Public properties
		public override bool IsOpaque()
		{
			return false;
		}

		public override int Thickness 
		{ 
			get 
			{ 
				return 1; 
			} 
			set 
			{
				m_Insets = new Margins(1,1,1,1);
			} 
		}
		public override Color Color 
		{
			get 
			{ 
				return m_Pen.Color;
			}
			
			set
			{
				m_Pen.Color = value;
			}
		}
		#endregion

		#region Drawing
		public override void Render(Graphics g, Rectangle r)
		{
			// because a pen magically adds a 1 pixel width to the right and the bottom,
			// we will shrink the target rectangle by half the width.
			bool adjust = (m_Insets.Left%2 != 0);
			int offset = intDiv(m_Insets.Left,2);
			r.Inflate(-offset,-offset);
			if (adjust) 
			{
				r.Height -=1;
				r.Width -=1;
			}

			if (r.Width <=0 || r.Height<=0) 
			{
				return;
			}
			g.DrawRectangle(m_Pen,r);
		}
		#endregion
	}

    /// <summary>
    /// A BorderDashed is a Border with a Border.Insets value of 1.
    /// It uses the system Pen class internally for drawing a rectangle.
    /// </summary>
    public class BorderDashed :BorderPen
	{
		#region Object Lifecycle
		public BorderDashed(Color color, int thickness) 
		{
			Pen pen = new Pen(color);
			pen.DashStyle = DashStyle.Dash;
			SetPen(pen);
			m_BorderStyle = BorderStyleEnum.Dashed;
		}

		public BorderDashed(Color color, int thickness, DashStyle style) 
		{
			Pen pen = new Pen(color);
			pen.DashStyle = style;
			SetPen(pen);
			m_BorderStyle = BorderStyleEnum.Dashed;
		}
		#endregion
	}
}
