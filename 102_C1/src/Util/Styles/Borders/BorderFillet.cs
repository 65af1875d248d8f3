#if GRAPHECORE
using Border = C1.Win.C1Chart.Border;
using C1.Util.Styles.Borders;
#else
using C1.Win.C1ChartBase;
#endif

namespace C1.Util.Styles.Borders
{
	public class BorderFillet: BorderMulti
	{
		#region Object Lifecycle
		public BorderFillet()
		{
			m_Outer = new BorderRaisedBevel();
			m_Inner = new BorderInsetBevel();		
			m_BorderStyle = BorderStyleEnum.Fillet;
		}

		public BorderFillet(System.Drawing.Color color, int thickness)
		{
			m_Color = color;
			m_Outer = new BorderRaisedBevel(color, thickness);
			m_Inner = new BorderInsetBevel(color, thickness);		
			m_BorderStyle = BorderStyleEnum.Fillet;
		}
		#endregion
	}
}
