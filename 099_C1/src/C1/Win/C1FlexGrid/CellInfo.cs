/*
 * Bundles a cell's style, check state, image and user data in one record.
 */
using System.Drawing;
using C1.Win.C1FlexGrid.Util.Styles;

namespace C1.Win.C1FlexGrid
{
	internal class CellInfo
	{
		internal Style		_style;
		internal CheckEnum	_check;
		internal Image		_image;
		internal object		_userData;
	}
}
