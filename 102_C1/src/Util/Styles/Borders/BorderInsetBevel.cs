#if GRAPHECORE
using Border = C1.Win.C1Chart.Border;
using C1.Util.Styles.Borders;
#else
using C1.Win.C1ChartBase;
#endif

namespace C1.Util.Styles.Borders
{
	public class BorderInsetBevel: BorderCompound
	{
		#region Private methods

		private void _init(System.Drawing.Color c, int thickness)
		{
			System.Drawing.Color lc, dc;
			getLightAndDark(c, out lc, out dc);
			
			m_Color = c;
			m_beveled = true;

			m_Outer = new Border(lc, 0, 1, 0, 1);
			m_Inner = new Border(dc, 1, 0, 1, 0);
			
			Thickness = thickness;
			m_BorderStyle = BorderStyleEnum.InsetBevel;
		}

		#endregion

		#region Object Lifecycle

		public BorderInsetBevel() 
		{
			_init(System.Drawing.Color.Empty, 1);
		}	

		public BorderInsetBevel(int thickness) 
		{
			_init(System.Drawing.Color.Empty, thickness);
		}	

		public BorderInsetBevel(System.Drawing.Color color, int thickness) 
		{
			_init(color, thickness);
		}	
			
		#endregion

		#region Public properties

		public override System.Drawing.Color Color
		{
			get 
			{ 
				return m_Color;
			}

			set
			{
				System.Drawing.Color lc, dc;

				getLightAndDark(value, out lc, out dc);

				m_Outer.Color = lc;
				m_Inner.Color = dc;

				m_Color = value;
			}
		}
		#endregion
	}	
}
