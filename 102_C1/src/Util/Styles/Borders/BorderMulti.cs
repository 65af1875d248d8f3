#if GRAPHECORE
using Border = C1.Win.C1Chart.Border;
using C1.Util.Styles.Borders;
#else
using C1.Win.C1ChartBase;
#endif

using System.Drawing;

namespace C1.Util.Styles.Borders
{
	public class BorderMulti: BorderCompound
	{
		#region Object Lifecycle

		protected BorderMulti()
		{
		}

		public BorderMulti(Color color, int levels, int thickness)
		{
			BuildMultiBorder(color, levels, thickness, thickness);
		}

		public BorderMulti(Color color, int levels, int thickness, int spacing)
		{
			BuildMultiBorder(color, levels, thickness, spacing);
		}

		public BorderMulti(Color color, int[] thickness)
		{
			if (thickness.Length < 3) 
			{
				throw new System.ArgumentException("BorderMulti needs an array with at least three values.");
			}
			m_Outer = new Border(color, thickness[0]);
			for (int i = 1; i < thickness.Length - 1; i += 2) 
			{
				AddInner(new BorderEmpty(thickness[i]));
				AddInner(new Border(color, thickness[i + 1]));
			}
		}

		protected void BuildMultiBorder(Color color, int levels, int thickness, int spacing)
		{
			if (levels < 2) 
			{
				throw new System.ArgumentException("BorderMulti needs at least two levels");
			}
			m_Outer = new Border(color, thickness);
			while(--levels > 0) 
			{
				AddInner(new BorderEmpty(spacing));
				AddInner(new Border(color, thickness));
			}
		}

		public BorderMulti(Border outer, Border inner)
		{
			m_Outer = outer;
			m_Inner = inner;
		}
		#endregion

		#region Appending Borders
		public override void AddOuter(Border b)
		{
			if (m_Outer == null) 
			{
				// first call behaves like the Border class
				m_Outer = b;
			} 
			else 
			{
				// previous outer become the new inner and new border becomes outer.
				m_Outer = new BorderMulti(b, m_Outer);
			}
		}
		
		public override void AddInner(Border b)
		{
			if (m_Inner == null) 
			{
				m_Inner = b;
			} 
			else 
			{
				m_Inner = new BorderMulti(m_Inner, b);
			}
		}
		#endregion

		#region Public properties

		public override System.Drawing.Color Color
		{
			get { return m_Outer.Color; }
			set
			{
				m_Color = value;
				m_Outer.Color = value;
				m_Inner.Color = value;
			}
		}
		#endregion

		#region Drawing


		public override void Render(System.Drawing.Graphics g, System.Drawing.Rectangle r)
		{
			m_Outer.Render(g, r);
			r = m_Outer.InnerRect(r);
			m_Inner.Render(g, r);
		}
		#endregion
	}
}
