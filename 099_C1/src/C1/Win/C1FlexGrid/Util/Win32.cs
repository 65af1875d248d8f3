/*
 * Holds Win32 window-style and message constants, converts between a Point and the packed IntPtr
 * form used in message parameters, and draws 3D borders with system pens. DrawBorder3D draws most
 * styles as an upper-left corner and a lower-right corner, using UpperCorner and LowerCorner,
 * repeated one pixel further in for two-pixel styles.
 */
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid.Util
{
	internal class Win32
	{
		internal const int WS_EX_STATICEDGE = 0x00020000;
		internal const int WS_EX_CLIENTEDGE = 0x00000200;
		internal const int WS_BORDER        = unchecked((int)0x00800000L);
		internal const int WS_VSCROLL       = unchecked((int)0x00200000L);
		internal const int WS_HSCROLL       = unchecked((int)0x00100000L);
		internal const int WS_CLIPSIBLINGS  = unchecked((int)0x04000000L);
		internal const int WS_CLIPCHILDREN  = unchecked((int)0x02000000L);

		internal const int WM_ERASEBKGND = 0x0014;
		internal const int WM_KEYDOWN = 0x0100;
		internal const int WM_CHAR = 0x0102;
		internal const int WM_LBUTTONDOWN = 0x0201;
		internal const int WM_LBUTTONUP = 0x0202;

		internal const int EM_CHARFROMPOS = 0x00D7;
		internal const int EM_LINEFROMCHAR = 0x00C9;
		internal const int EM_GETLINECOUNT = 0x00BA;

		internal static System.IntPtr IntPtrFromPoint(Point pt)
		{
			// X goes in the low 16 bits and Y in the high 16 bits, so (10, 20) packs to 10 | (20
			// << 16) = 1310730.
			return (System.IntPtr)(pt.X | (pt.Y << 16));
		}
		internal static Point PointFromIntPtr(System.IntPtr intPtr)
		{
			// Reverses IntPtrFromPoint: 1310730 masked with 0xFFFF gives X = 10, and shifting
			// right by 16 gives Y = 20.
			return new Point(((int)intPtr) & 0xFFFF, ((int)intPtr) >> 16);
		}
		//------------------------------------------------------------
		//
		//  DrawBorder3D
		//
		//------------------------------------------------------------

		internal static void DrawBorder3D(Graphics g, Rectangle rc, Border3DStyle style)
		{
			Pen darkOuter  = SystemPens.Control;
			Pen lightInner = SystemPens.ControlLightLight;
			Pen darkInner  = SystemPens.ControlDark;
			Pen blackInner = SystemPens.ControlDarkDark;

			// DrawLine and DrawRectangle paint the Right and Bottom pixels, so shrinking by one
			// keeps the border inside rc: a width of 10 at X = 0 ends at x = 9.
			rc.Width  -= 1;
			rc.Height -= 1;

			// NOTE: these styles were determined by trial and error comparing the 
			// result to DrawFrameControl.  We don't what the actual  code
			// that FormPane uses looks like.
			switch (style)
			{
				case Border3DStyle.Bump :
					UpperCorner(g, rc, darkOuter);
					LowerCorner(g, rc, blackInner);
					// The second pass is inset by one pixel so its corners sit just inside the
					// first pass, giving a two-pixel border.
					rc.Inflate(-1, -1);
					UpperCorner(g, rc, blackInner);
					LowerCorner(g, rc, darkOuter);
					break;
				case Border3DStyle.Etched :
					UpperCorner(g, rc, darkInner);
					LowerCorner(g, rc, lightInner);
					rc.Inflate(-1, -1);
					UpperCorner(g, rc, lightInner);
					LowerCorner(g, rc, darkInner);
					break;
				// Flat uses whole rectangles rather than separate upper and lower corners.
				case Border3DStyle.Flat :
					g.DrawRectangle(darkInner, rc);
					rc.Inflate(-1, -1);
					g.DrawRectangle(darkOuter, rc);
					break;
				case Border3DStyle.Raised :
					UpperCorner(g, rc, darkOuter);
					LowerCorner(g, rc, blackInner);
					rc.Inflate(-1, -1);
					UpperCorner(g, rc, lightInner);
					LowerCorner(g, rc, darkInner);
					break;
				// The Inner and Outer variants draw a single one-pixel ring with no inset.
				case Border3DStyle.RaisedInner :
					UpperCorner(g, rc, lightInner);
					LowerCorner(g, rc, darkInner);
					break;
				case Border3DStyle.RaisedOuter :
					UpperCorner(g, rc, darkOuter);
					LowerCorner(g, rc, blackInner);
					break;
				case Border3DStyle.Sunken :
					UpperCorner(g, rc, darkInner);
					LowerCorner(g, rc, lightInner);
					rc.Inflate(-1, -1);
					UpperCorner(g, rc, blackInner);
					LowerCorner(g, rc, darkOuter);
					break;
				case Border3DStyle.SunkenInner :
					UpperCorner(g, rc, blackInner);
					LowerCorner(g, rc, darkOuter);
					break;
				case Border3DStyle.SunkenOuter :
					UpperCorner(g, rc, darkInner);
					LowerCorner(g, rc, lightInner);
					break;
				// Any Border3DStyle value not listed here throws instead of drawing.
				default:
					throw new System.Exception("Unsupported BorderStyle.");
			}
		}

		/// <summary>
		/// Draws the left edge from bottom to top, then the top edge; both lines share the top-left
		/// pixel.
		/// </summary>
		private static void UpperCorner(Graphics g, Rectangle rc, Pen pen)
		{
			g.DrawLine(pen, rc.Left, rc.Bottom, rc.Left, rc.Top);
			g.DrawLine(pen, rc.Left, rc.Top, rc.Right, rc.Top);
		} 

		/// <summary>
		/// Draws the bottom edge, then the right edge; both lines share the bottom-right pixel.
		/// </summary>
		private static void LowerCorner(Graphics g, Rectangle rc, Pen pen)
		{
			g.DrawLine(pen, rc.Left, rc.Bottom, rc.Right, rc.Bottom);
			g.DrawLine(pen, rc.Right, rc.Bottom, rc.Right, rc.Top);
		} 
	}
}
