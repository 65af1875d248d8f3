/*
 * Exposes a drag state's area as one Region and as rectangles.
 */
using System.Drawing;

namespace C1.Util.Design.Floaties
{
	internal interface FloatieDragState
	{
		Region GetRegion();

		Rectangle[] GetRectangles2();
	}
}
