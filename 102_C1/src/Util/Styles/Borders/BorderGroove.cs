#if GRAPHECORE
using Border = C1.Win.C1Chart.Border;
using C1.Util.Styles.Borders;
#else
using C1.Win.C1ChartBase;
#endif

namespace C1.Util.Styles.Borders
{
	public class BorderGroove : BorderMulti
	{
		#region Object Lifecycle
		public BorderGroove()
		{
			m_Outer = new BorderInsetBevel();
			m_Inner = new BorderRaisedBevel();
			m_BorderStyle = BorderStyleEnum.Groove;
		}

		public BorderGroove(System.Drawing.Color color, int thickness)
		{
			m_Outer = new BorderInsetBevel(color, thickness);
			m_Inner = new BorderRaisedBevel(color, thickness);
			m_BorderStyle = BorderStyleEnum.Groove;
		}
		#endregion
	}
}
