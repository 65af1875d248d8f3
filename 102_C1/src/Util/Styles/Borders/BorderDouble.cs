#if GRAPHECORE
using C1.Util.Styles.Borders;
#endif

#if GRAPHECORE
using Border = C1.Win.C1Chart.Border;
#else
using C1.Win.C1ChartBase;
#endif

using System.Drawing;

namespace C1.Util.Styles.Borders
{
	public class BorderDouble: BorderMulti
	{
		#region Object Lifecycle
		public BorderDouble(Color color, int thickness)
		{
			BuildMultiBorder(color, 2, thickness, thickness);		
			m_BorderStyle = BorderStyleEnum.Double;
		}

		public BorderDouble(Color color, int thickness, int spacing)
		{
			BuildMultiBorder(color, 2, thickness, spacing);		
			m_BorderStyle = BorderStyleEnum.Double;
		}
		#endregion
	}
}
