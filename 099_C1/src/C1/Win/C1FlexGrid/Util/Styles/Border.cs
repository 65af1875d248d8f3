/*
 * Paints solid bands of a brush along a rectangle's edges, each band as wide as its inset;
 * InnerRect gives the area left inside the bands, and subclasses change the drawing by overriding
 * GetInsets and Render.
 */
using System.Drawing;

namespace C1.Win.C1FlexGrid.Util.Styles
{
	//--------------------------------------------------------------------------
	internal class Border
	{
		/// <summary>
		/// Leaves _brush null, so the base Render draws nothing.
		/// </summary>
		public Border() {}

		public Border(Brush brush, int thickness)
		{
			_brush = brush; _insets = new Margins(thickness, thickness, thickness, thickness);
		}

		public Border(Brush brush, int left, int right, int top, int bottom)
		{
			_brush = brush; _insets = new Margins(left, right, top, bottom);
		}

		public Border(Color color, int thickness)
		{
			_brush = new SolidBrush(color);
			_insets = new Margins(thickness, thickness, thickness, thickness);
		}

		public Border(Color color, int left, int right, int top, int bottom)
		{
			_brush = new SolidBrush(color);
			_insets = new Margins(left, right, top, bottom);
		}

		public Rectangle InnerRect(Rectangle r)
		{
			Margins m = GetInsets();
			return StyleContext.InnerRect(r, m);
		}

		public virtual Margins GetInsets()
		{
			// Returns a copy so Render can clamp it without altering the stored insets.
			return (Margins)_insets.Clone();
		}

		public virtual void Render(Graphics g, Rectangle r)
		{
			int w = r.Width;
			int h = r.Height;
			if (_brush == null || w <= 0 || h <= 0)
				return;

			Margins m = GetInsets();
			// Clamps each band to the rectangle; an inset of 5 on a width of 3 fills all 3 pixels.
			if (m.Left   > w) m.Left   = w;
			if (m.Right  > w) m.Right  = w;
			if (m.Top    > h) m.Top    = h;
			if (m.Bottom > h) m.Bottom = h;

			if (m.Left > 0)
				g.FillRectangle(_brush, r.X, r.Y, m.Left, r.Height);
			if (m.Top > 0)
				g.FillRectangle(_brush, r.X, r.Y, r.Width, m.Top);
			if (m.Right > 0)
				g.FillRectangle(_brush, r.X + r.Width - m.Right, r.Y, m.Right, r.Height);
			if (m.Bottom > 0)
				g.FillRectangle(_brush, r.X, r.Y + r.Height - m.Bottom, r.Width, m.Bottom);
		}

		// internal members
		internal Brush _brush;
		internal Margins _insets = new Margins(0, 0, 0, 0);
	}
}
