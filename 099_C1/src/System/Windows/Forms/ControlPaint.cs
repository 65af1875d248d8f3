/*
 * Paints flat buttons, combo drop-down buttons and focus frames with system-colored pens and
 * brushes. SystemPens and SystemBrushes keep one Pen or SolidBrush per Color in a static
 * dictionary, create it on the first request, and return that same instance on later requests.
 * DrawComboButton draws the button first, then a downward triangle whose size comes from
 * C1.Util.SystemInformation.ComboButtonSize.
 */
using System.Collections.Generic;
using System.Drawing;

namespace System.Windows.Forms
{
    internal class ControlPaint
    {
        #region original

		internal static void DrawButton(Graphics g, Rectangle rc, ButtonState state)
		{
			// button: white edges, black frame
			g.FillRectangle(SystemBrushes.Control, rc);
			// DrawRectangle draws one pixel past Width and Height, so shrinking keeps the frame
			// inside rc; a 20x20 button gets its right edge at X+19 and its bottom edge at Y+18.
			rc.Width -= 1;
			rc.Height -= 2;
			g.DrawRectangle(SystemPens.WindowFrame, rc);
		}

		internal static void DrawComboButton(Graphics g, Rectangle rc, ButtonState state)
		{
			// combo button: button plus triangle
			DrawButton(g, rc, state);
			// rc is a struct copy, so the shrinking inside DrawButton does not reach here and the
			// triangle is centered on the full rectangle.
			int midX = rc.X + rc.Width / 2;
			int midY = rc.Y + rc.Height / 2;
			int sz = C1.Util.SystemInformation.ComboButtonSize;
			Pen p = SystemPens.WindowFrame;
			int y = midY - sz / 2;
			// Draws sz+1 rows, each one pixel narrower on each side; sz 3 gives half-widths 3, 2,
			// 1, 0 on rows midY-1 to midY+2.
			for (int i = sz; i >= 0; i--)
			{
				g.DrawLine(p, midX - i, y, midX + i, y);
				++y;
			}
			// After the loop y is one past the last row, so this line runs from the center down to
			// the tip.
			g.DrawLine(p, midX, midY, midX, y - 1);
		}

		internal static void DrawFocusRectangle(Graphics g, Rectangle rc)
		{
			g.DrawRectangle(SystemPens.ControlDarkDark, rc.X, rc.Y, rc.Width - 1, rc.Height - 1);
		}

		internal static void FillReversibleRectangle(Rectangle rc, Color color)
		{
			// used only for row/col moving animation (FL)
			// not needed, ignore...
		}

		#endregion
    }
}

namespace System.Drawing
{
    internal class SystemPens
    {
        private static Dictionary<Color, Pen> _pens = new Dictionary<Color, Pen>();

        private static Pen GetPen(Color color)
        {
            // Cached pens are shared by every caller and are never removed, so a caller must not
            // dispose one.
            if (!_pens.ContainsKey(color))
            {
                _pens.Add(color, new Pen(color));
            }
            return _pens[color];
        }

        internal static Pen Control
        {
            get
            {
                return GetPen(SystemColors.Control);
            }
        }

        internal static Pen ControlLightLight
        {
            get
            {
                return GetPen(SystemColors.ControlLightLight);
            }
        }

        internal static Pen ControlDark
        {
            get
            {
                return GetPen(SystemColors.ControlDark);
            }
        }

        internal static Pen ControlDarkDark
        {
            get
            {
                return GetPen(SystemColors.ControlDarkDark);
            }
        }

        internal static Pen WindowFrame
        {
            get
            {
                return GetPen(SystemColors.WindowFrame);
            }
        }
    }

    internal class SystemBrushes
    {
        private static Dictionary<Color, Brush> _brushes = new Dictionary<Color, Brush>();

        private static Brush GetBrush(Color color)
        {
            // Uses the same rule as SystemPens.GetPen: one shared SolidBrush per Color, which this
            // class never disposes.
            if (!_brushes.ContainsKey(color))
            {
                _brushes.Add(color, new SolidBrush(color));
            }
            return _brushes[color];
        }

        internal static Brush Control
        {
            get
            {
                return GetBrush(SystemColors.Control);
            }
        }

        internal static Brush ControlLightLight
        {
            get
            {
                return GetBrush(SystemColors.ControlLightLight);
            }
        }

        internal static Brush ControlDark
        {
            get
            {
                return GetBrush(SystemColors.ControlDark);
            }
        }

        internal static Brush ControlDarkDark
        {
            get
            {
                return GetBrush(SystemColors.ControlDarkDark);
            }
        }

        internal static Brush Window
        {
            get
            {
                return GetBrush(SystemColors.Window);
            }
        }

        internal static Brush WindowText
        {
            get
            {
                return GetBrush(SystemColors.WindowText);
            }
        }
    }
}
