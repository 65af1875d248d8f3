using C1.Win.C1FlexGrid.Util.Styles;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace C1.Win.C1FlexGrid
{
	internal class GridBorderDotted : C1.Win.C1FlexGrid.Util.Styles.Border
	{
		internal Color _color;
		public GridBorderDotted(Color color, int horz, int vert)
		{
			_color = color;
			// Insets only mark which edges are drawn. Render draws 1 pixel in the chosen color,
			// every other pixel set (a 50% hatch), so the line is dotted.
			_insets = new Util.Margins(0, vert, 0, horz);
			_brush = new HatchBrush(HatchStyle.Percent50, color, Color.Transparent);
		}

		public override void Render(Graphics g, System.Drawing.Rectangle r)
		{
			if (_insets.Bottom > 0)
				g.FillRectangle(_brush, r.X, r.Bottom - 1, r.Width, 1);
			if (_insets.Right > 0)
				g.FillRectangle(_brush, r.Right - 1, r.Y, 1, r.Height);
		}
	}
}
