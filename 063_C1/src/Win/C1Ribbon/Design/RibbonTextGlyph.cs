/*
 * Draws a small caption box under the ribbon control on the design surface and reports its bounds
 * to the adorner layer. Callers set the text through SetText. The measurement is cached in
 * measuredText, so MeasureText runs only when the text has changed. It is called either from
 * UpdateBounds, with a graphics object made for the root control, or during Paint. The glyph
 * registers itself with the design context when it is built, and its hit test returns no cursor.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using System.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using C1.Win.C1Ribbon.Design;

namespace C1.Win.C1Ribbon.Design
{
	internal class RibbonTextGlyph : Glyph
	{
		private RibbonDesignContext designer;
		private string text;
		/// <summary>
		/// textBounds is where the box is painted. bounds is what Bounds reports, and it only
		/// grows, because each measure keeps the larger of the old and new width and height.
		/// </summary>
		private Rectangle textBounds = Rectangle.Empty;
		private Rectangle bounds = Rectangle.Empty;

		private static readonly StringFormat stringFormat;
		static RibbonTextGlyph()
		{
			stringFormat = new StringFormat();
			stringFormat.Alignment = StringAlignment.Center;
			stringFormat.LineAlignment = StringAlignment.Center;
		}

		private string measuredText = string.Empty;

		public RibbonTextGlyph(RibbonDesignContext context)
			: base(null)
		{
			designer = context;
			designer.SetRibbonMediator(this);
		}

		internal string GetText()
		{
			return text;
		}

		internal void SetText(string value)
		{
			text = value;
		}

		public override Rectangle Bounds
		{
			get
			{
				return bounds;
			}
		}

		/// <summary>
		/// Example: text measuring 80 by 14 gives an 82 by 16 box at x 2 and y equal to the root
		/// height plus 3, with both shifted by the adorner offset. For a status bar, x starts at 0
		/// instead.
		/// </summary>
		private void MeasureText(Graphics graphics)
		{
			SizeF size = graphics.MeasureString(text, SystemFonts.MessageBoxFont, PointF.Empty, stringFormat);
			size.Width += 2;
			size.Height += 2;
			textBounds = new Rectangle(
				2,
				designer.GetRootControl().Height + 3,
				(int)size.Width,
				(int)size.Height
			);
			Point offset = designer.GetAdornerOffset();
			textBounds.X += offset.X;
			textBounds.Y += offset.Y;

			if (designer.GetRibbonControl() is C1StatusBar)
			{
				textBounds.X -= 2;
			}

			bounds = new Rectangle(textBounds.X, textBounds.Y, Math.Max(textBounds.Width, bounds.Width), Math.Max(textBounds.Height, bounds.Height));
			measuredText = text;
		}

		internal Rectangle UpdateBounds()
		{
			if (text != null && text != measuredText)
			{
				using (Graphics graphics = designer.GetRootControl().CreateGraphics())
				{
					this.MeasureText(graphics);
				}
			}
			return bounds;
		}

		public override void Paint(PaintEventArgs args)
		{
			IRibbonDesignHost itemDesignerUtil = designer.GetDesignHost();
			// Draws nothing when there is no text, when help is not suppressed and the cursor is
			// off the control, outside design time, or while a floatie form, drop-down or in-place
			// form is open.
			if (
				text == null ||
				(!designer.IsSuppressed() && !designer.IsCursorOverControl()) ||
				(!RibbonDesignContext.IsDesignTimeActive() || itemDesignerUtil.IsFloatieFormShown() || itemDesignerUtil.IsDropDownVisible() || itemDesignerUtil.IsInplaceFormVisible())
			)
			{
				return;
			}
			Graphics graphics = args.Graphics;
			if (text != measuredText)
			{
				this.MeasureText(graphics);
			}
			RibbonTextGlyph.DrawRoundedRectangle(graphics, SystemBrushes.Info, SystemPens.Highlight, textBounds, 2);
			graphics.DrawString(text, SystemFonts.MessageBoxFont, SystemBrushes.ControlText, textBounds, stringFormat);
		}

		/// <summary>
		/// Traces the outline clockwise from the top-left corner with four quarter arcs, each of
		/// diameter twice the radius, joined by straight edges. With radius 2, each corner arc fits
		/// a 4 by 4 square. The previous smoothing mode is restored afterwards.
		/// </summary>
		private static void DrawRoundedRectangle(Graphics graphics, Brush brush, Pen pen, Rectangle rect, int radius)
		{
			using (GraphicsPath path = new GraphicsPath())
			{
				int diameter = radius * 2;
				path.AddArc(rect.Left, rect.Top, diameter, diameter, 180, 90);
				path.AddLine(rect.Left + radius, rect.Top, rect.Right - radius, rect.Top);
				path.AddArc(rect.Right - diameter, rect.Top, diameter, diameter, 270, 90);

				path.AddLine(rect.Right, rect.Top + radius, rect.Right, rect.Bottom - radius);
				path.AddArc(rect.Right - diameter, rect.Bottom - diameter, diameter, diameter, 0, 90);

				path.AddLine(rect.Right - radius, rect.Bottom, rect.Left + radius, rect.Bottom);
				path.AddArc(rect.Left, rect.Bottom - diameter, diameter, diameter, 90, 90);

				path.AddLine(rect.Left, rect.Bottom - radius, rect.Left, rect.Top + radius);

				SmoothingMode old = graphics.SmoothingMode;
				graphics.SmoothingMode = SmoothingMode.AntiAlias;
				if (brush != null)
				{
					graphics.FillPath(brush, path);
				}
				if (pen != null)
				{
					graphics.DrawPath(pen, path);
				}
				graphics.SmoothingMode = old;
			}
		}

		public override Cursor GetHitTest(Point p)
		{
			return null;
		}
	}
}
