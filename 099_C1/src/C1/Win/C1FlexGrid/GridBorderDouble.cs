/*
 * Builds a double border from an empty outer gap of at most one pixel and a solid colored inner
 * border.
 */
using System.Drawing;
using C1.Win.C1FlexGrid.Util.Styles;

namespace C1.Win.C1FlexGrid
{
	internal class GridBorderDouble : C1.Win.C1FlexGrid.Util.Styles.BorderCompound
	{
		public GridBorderDouble(Color color, int horz, int vert)
		{
			int h = horz > 0 ? 1 : 0;
			int v = vert > 0 ? 1 : 0;
			_outer = new BorderEmpty(0, v, 0, h);
			// Inner insets are vert on left and right, horz on top and bottom; (2, 3) gives 3, 3,
			// 2, 2.
			AddInner(new C1.Win.C1FlexGrid.Util.Styles.Border(color, vert, vert, horz, horz));
		}
	}
}
