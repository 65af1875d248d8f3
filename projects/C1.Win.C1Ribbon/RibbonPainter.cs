/*
 * Draws the ribbon's backgrounds, tab headers, groups, items, text boxes, status bar and hover
 * highlight with GDI+, using five colors picked once in the constructor from the visual style and
 * the font passed in. RibbonHost.OnPaint builds a new painter for each paint from the host's
 * current style and font, fills the client area with DrawBackground and hands the painter to the
 * view tree. Each draw method creates and disposes its own brushes and pens, so a painter holds no
 * GDI objects between calls.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace C1.Win.C1Ribbon
{
	/// <summary>
	/// Draws the ribbon's parts in the colors of a visual style.
	/// </summary>
	public sealed class RibbonPainter
	{
		/// <summary>
		/// back fills backgrounds and caption strips, light tops the gradients and fills the
		/// selected tab, border draws lines, text colors text, check marks and arrows, and accent
		/// fills the application menu button and the bars.
		/// </summary>
		private readonly Color _back, _light, _border, _text, _accent;
		private readonly Font _font;

		/// <summary>
		/// The Black and Silver styles share one palette across 2007 and 2010; System reads
		/// SystemColors, so it follows the Windows theme; default covers both Blue styles and any
		/// other value.
		/// </summary>
		internal RibbonPainter(VisualStyle style, Font font)
		{
			_font = font;
			switch (style)
			{
				case VisualStyle.Office2007Black:
				case VisualStyle.Office2010Black:
					_back = Color.FromArgb(83, 83, 83); _light = Color.FromArgb(235, 235, 235); _border = Color.FromArgb(60, 60, 60); _text = Color.Black; _accent = Color.FromArgb(40, 40, 40);
					break;
				case VisualStyle.Office2007Silver:
				case VisualStyle.Office2010Silver:
					_back = Color.FromArgb(208, 212, 221); _light = Color.FromArgb(244, 245, 247); _border = Color.FromArgb(165, 172, 181); _text = Color.FromArgb(76, 83, 92); _accent = Color.FromArgb(120, 130, 145);
					break;
				case VisualStyle.System:
					_back = SystemColors.Control; _light = SystemColors.ControlLightLight; _border = SystemColors.ControlDark; _text = SystemColors.ControlText; _accent = SystemColors.Highlight;
					break;
				default:
					_back = Color.FromArgb(191, 219, 255); _light = Color.FromArgb(226, 238, 255); _border = Color.FromArgb(141, 178, 227); _text = Color.FromArgb(21, 66, 139); _accent = Color.FromArgb(47, 94, 168);
					break;
			}
		}

		public void DrawBackground(Graphics g, Rectangle bounds)
		{
			using (Brush b = new SolidBrush(_back))
				g.FillRectangle(b, bounds);
		}

		public void DrawGroupsPanel(Graphics g, Rectangle bounds)
		{
			// The gradient runs from light at the top to back at the bottom; the outline uses
			// Width - 1 and Height - 1 so its right and bottom edges stay inside bounds, since
			// DrawRectangle draws one pixel past the size it is given.
			using (Brush b = new LinearGradientBrush(bounds, _light, _back, LinearGradientMode.Vertical))
				g.FillRectangle(b, bounds);
			using (Pen p = new Pen(_border))
				g.DrawRectangle(p, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
		}

		public void DrawTabHeader(Graphics g, Rectangle bounds, string text, bool selected)
		{
			// A selected tab is outlined on its left, top and right only, leaving the bottom open
			// so it joins the groups panel beneath it.
			if (selected)
			{
				using (Brush b = new SolidBrush(_light))
					g.FillRectangle(b, bounds);
				using (Pen p = new Pen(_border))
				{
					g.DrawLine(p, bounds.Left, bounds.Bottom, bounds.Left, bounds.Top);
					g.DrawLine(p, bounds.Left, bounds.Top, bounds.Right - 1, bounds.Top);
					g.DrawLine(p, bounds.Right - 1, bounds.Top, bounds.Right - 1, bounds.Bottom);
				}
			}
			DrawText(g, text, bounds, StringAlignment.Center);
		}

		public void DrawGroup(Graphics g, Rectangle bounds, string caption, bool launcher)
		{
			using (Pen p = new Pen(_border))
				g.DrawRectangle(p, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
			// The caption strip is the bottom GroupCaptionHeight pixels inside the outline, inset
			// one pixel on each side; with bounds (0, 0, 100, 90) and a height of 15 it is (1, 75,
			// 98, 14).
			Rectangle c = new Rectangle(bounds.X + 1, bounds.Bottom - RibbonMetrics.GroupCaptionHeight, bounds.Width - 2, RibbonMetrics.GroupCaptionHeight - 1);
			using (Brush b = new SolidBrush(_back))
				g.FillRectangle(b, c);
			DrawText(g, caption, c, StringAlignment.Center);
			// The launcher is an 8 by 8 outline, 12 pixels in from the caption's right edge and 3
			// down.
			if (launcher)
			{
				using (Pen p = new Pen(_text))
					g.DrawRectangle(p, c.Right - 12, c.Y + 3, 8, 8);
			}
		}

		/// <summary>
		/// Separators, the application menu and progress or track bars are drawn whole and return;
		/// a pressed toggle button gets its background and then falls through to the image and
		/// text. A text rectangle with no width means the caller left no room for text.
		/// </summary>
		public void DrawItem(Graphics g, Rectangle bounds, RibbonItem item, bool large, Rectangle text)
		{
			if (item is RibbonSeparator)
			{
				using (Pen p = new Pen(_border))
					g.DrawLine(p, bounds.X + bounds.Width / 2, bounds.Y + 2, bounds.X + bounds.Width / 2, bounds.Bottom - 2);
				return;
			}
			if (item is RibbonApplicationMenu)
			{
				using (Brush b = new SolidBrush(_accent))
					g.FillRectangle(b, bounds.X, bounds.Y + 2, bounds.Width, bounds.Height - 2);
				using (Brush b = new SolidBrush(Color.White))
				using (StringFormat f = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
					g.DrawString(item.Text, _font, b, bounds, f);
				return;
			}
			RibbonProgressBar progress = item as RibbonProgressBar;
			RibbonTrackBar track = item as RibbonTrackBar;
			if (progress != null || track != null)
			{
				// The bar is 8 pixels high, centered vertically and inset 2 pixels; for bounds at
				// Y 0 and 22 high its top is at 7.
				Rectangle bar = new Rectangle(bounds.X + 2, bounds.Y + bounds.Height / 2 - 4, bounds.Width - 4, 8);
				using (Brush b = new SolidBrush(Color.White))
					g.FillRectangle(b, bar);
				// the fill or the thumb stands at (Value - Minimum) / (Maximum - Minimum) of the bar
				float part = progress != null ? Part(progress.Minimum, progress.Maximum, progress.Value) : Part(track.Minimum, track.Maximum, track.Value);
				using (Brush b = new SolidBrush(_accent))
				{
					// A progress bar fills part of the width from the left; a track bar draws a 6
					// pixel thumb whose left edge moves over Width - 6, so at part 1 it ends flush
					// with the bar; with a width of 100 and part 0.5 the thumb starts 47 pixels
					// in.
					if (progress != null)
						g.FillRectangle(b, bar.X, bar.Y, (int)(part * bar.Width), bar.Height);
					else
						g.FillRectangle(b, bar.X + (int)(part * (bar.Width - 6)), bounds.Y + 3, 6, bounds.Height - 6);
				}
				using (Pen p = new Pen(_border))
					g.DrawRectangle(p, bar);
				return;
			}
			RibbonToggleButton toggle = item as RibbonToggleButton;
			if (toggle != null && toggle.Pressed)
			{
				using (Brush b = new SolidBrush(Color.FromArgb(255, 200, 120)))
					g.FillRectangle(b, bounds);
				using (Pen p = new Pen(Color.FromArgb(194, 138, 48)))
					g.DrawRectangle(p, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
			}
			// ?? binds tighter than ?:, so small mode falls back to the large image, drawn scaled
			// to 16 by 16, while large mode never falls back to the small one.
			Image image = large ? item.LargeImage : item.SmallImage ?? item.LargeImage;
			if (image == null && !large && text.Width <= 0 && !string.IsNullOrEmpty(item.Text))
			{
				// an entry too narrow for its text, such as on the Quick Access Toolbar, shows its initial
				DrawText(g, item.Text.Substring(0, 1), bounds, StringAlignment.Center, item.Enabled);
				return;
			}
			if (image != null)
			{
				// Large images are drawn 32 by 32, centered across and 3 pixels from the top;
				// small ones 16 by 16, 2 pixels in and centered down.
				if (large)
					g.DrawImage(image, bounds.X + (bounds.Width - 32) / 2, bounds.Y + 3, 32, 32);
				else
					g.DrawImage(image, bounds.X + 2, bounds.Y + (bounds.Height - 16) / 2, 16, 16);
			}
			RibbonCheckBox check = item as RibbonCheckBox;
			if (check != null)
			{
				// The box is 12 by 12 at 4, 4; the check is a two-segment line drawn 2 pixels wide
				// in the text color.
				Rectangle box = new Rectangle(bounds.X + 4, bounds.Y + 4, 12, 12);
				g.FillRectangle(Brushes.White, box);
				using (Pen p = new Pen(_border))
					g.DrawRectangle(p, box);
				if (check.Checked)
				{
					using (Pen p = new Pen(_text, 2))
						g.DrawLines(p, new Point[] { new Point(box.X + 2, box.Y + 6), new Point(box.X + 5, box.Y + 9), new Point(box.X + 10, box.Y + 3) });
				}
			}
			// Large items center their text under the image; small ones align it left in the given
			// rectangle; disabled items use GrayText.
			DrawText(g, item.Text, text, large ? StringAlignment.Center : StringAlignment.Near, item.Enabled);
		}

		public void DrawTextItem(Graphics g, Rectangle label, string labelText, Rectangle box, string text, bool dropDown)
		{
			DrawText(g, labelText, label, StringAlignment.Near);
			g.FillRectangle(Brushes.White, box);
			using (Pen p = new Pen(_border))
				g.DrawRectangle(p, box.X, box.Y, box.Width - 1, box.Height - 1);
			if (dropDown)
			{
				// The drop-down arrow takes the 12 pixels inside the box's right border and holds
				// a small triangle pointing down.
				Rectangle arrow = new Rectangle(box.Right - 13, box.Y + 1, 12, box.Height - 2);
				using (Brush b = new SolidBrush(_light))
					g.FillRectangle(b, arrow);
				using (Brush b = new SolidBrush(_text))
					g.FillPolygon(b, new Point[] { new Point(arrow.X + 3, arrow.Y + arrow.Height / 2 - 1), new Point(arrow.X + 9, arrow.Y + arrow.Height / 2 - 1), new Point(arrow.X + 6, arrow.Y + arrow.Height / 2 + 2) });
			}
			DrawText(g, text, new Rectangle(box.X + 2, box.Y, box.Width - 4, box.Height), StringAlignment.Near);
		}

		public void DrawContainer(Graphics g, Rectangle bounds)
		{
			using (Pen p = new Pen(_border))
				g.DrawRectangle(p, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
		}

		public void DrawStatusBar(Graphics g, Rectangle bounds, Rectangle rightPane)
		{
			// The status bar reuses the groups panel gradient and adds a divider at the right
			// pane's left edge, inset 3 pixels top and bottom.
			DrawGroupsPanel(g, bounds);
			using (Pen p = new Pen(_border))
				g.DrawLine(p, rightPane.X, bounds.Y + 3, rightPane.X, bounds.Bottom - 3);
		}

		public void DrawHot(Graphics g, Rectangle bounds)
		{
			// The fill has alpha 60 so the item under it still shows through the highlight.
			using (Brush b = new SolidBrush(Color.FromArgb(60, 255, 200, 60)))
				g.FillRectangle(b, bounds);
			using (Pen p = new Pen(Color.FromArgb(230, 170, 40)))
				g.DrawRectangle(p, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
		}

		/// <summary>
		/// Clamps (value - minimum) / (maximum - minimum) to 0..1 and returns 0 when the range is
		/// empty or reversed, so no division by zero; for 0..200, 50 gives 0.25 and 250 gives 1.
		/// </summary>
		private static float Part(int minimum, int maximum, int value)
		{
			return maximum > minimum ? System.Math.Max(0f, System.Math.Min(1f, (float)(value - minimum) / (maximum - minimum))) : 0f;
		}

		/// <summary>
		/// Skips empty text and rectangles with no width; text is one line, vertically centered and
		/// cut with an ellipsis when it does not fit.
		/// </summary>
		private void DrawText(Graphics g, string text, Rectangle bounds, StringAlignment alignment, bool enabled = true)
		{
			if (string.IsNullOrEmpty(text) || bounds.Width <= 0)
				return;
			using (Brush b = new SolidBrush(enabled ? _text : SystemColors.GrayText))
			using (StringFormat f = new StringFormat { Alignment = alignment, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap })
				g.DrawString(text, _font, b, bounds, f);
		}
	}
}
