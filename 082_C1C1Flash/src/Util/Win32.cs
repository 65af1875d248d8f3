/*
 * Collects the window-style, message, scroll and hit-test constants used with user32, the
 * SCROLLINFO and RECT layouts that those calls marshal, and private P/Invoke declarations wrapped
 * by internal helpers. The Control-based wrappers pass ctl.Handle, which makes Windows Forms
 * create the native window if it does not exist yet. The scroll helpers take a raw handle plus a
 * bar selector such as SB_VERT or SB_CTL. DrawBorder3D is separate managed drawing: it paints one
 * or two bevel rings with system pens through UpperCorner and LowerCorner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security;
using System.Runtime.InteropServices;
using System.Resources;
using System.Drawing.Text;

namespace C1.C1Flash.Util
{
	/// <summary>
	/// Contains static Win32 functions, constants, and structures used in the package.
	/// </summary>
	[SuppressUnmanagedCodeSecurityAttribute]
	internal class Win32
	{
		// window styles
		internal const int WS_BORDER = 0x00800000;
		internal const int WS_VSCROLL = 0x00200000;
		internal const int WS_HSCROLL = 0x00100000;
		internal const int WS_CLIPSIBLINGS = 0x04000000;
		internal const int WS_CLIPCHILDREN = 0x02000000;

		// extended window styles
		internal const int WS_EX_TOPMOST = 0x00000008;
		internal const int WS_EX_TRANSPARENT = 0x00000020;
		internal const int WS_EX_TOOLWINDOW = 0x00000080;
		internal const int WS_EX_CLIENTEDGE = 0x00000200;
		internal const int WS_EX_LEFTSCROLLBAR = 0x00004000;
		internal const int WS_EX_STATICEDGE = 0x00020000;
		internal const int WS_EX_NOINHERITLAYOUT = 0x00100000;		// to align text to the left (DON'T USE UNLESS NEEDED!!!)
		internal const int WS_EX_LAYOUTRTL = 0x00400000;			// to align edit text box to the left

		// /extra window styles
		internal const uint WS_POPUP = 0x80000000;

		// window messages
		internal const int WM_ERASEBKGND = 0x0014;
		internal const int WM_KEYDOWN = 0x0100;
		internal const int WM_KEYUP = 0x0101;
		internal const int WM_CHAR = 0x0102;
		internal const int WM_LBUTTONDOWN = 0x0201;
		internal const int WM_LBUTTONUP = 0x0202;
		internal const int WM_LBUTTONDBLCLK = 0x0203;
		internal const int WM_RBUTTONDOWN = 0x0204;
		internal const int WM_RBUTTONUP = 0x0205;
		internal const int WM_RBUTTONDBLCLK = 0x0206;
		internal const int WM_MBUTTONDOWN = 0x0207;
		internal const int WM_MBUTTONUP = 0x0208;
		internal const int WM_MBUTTONDBLCLK = 0x0209;
		internal const int WM_HSCROLL = 0x0114;
		internal const int WM_VSCROLL = 0x0115;
		internal const int WM_MOUSEWHEEL = 0x020A;
		internal const int WM_MOUSEMOVE = 0x0200;
		internal const int WM_NCLBUTTONDOWN = 0xa1;
		internal const int WM_NCLBUTTONUP = 0xa2;
		internal const int WM_IME_STARTCOMPOSITION = 0x010d;
		internal const int WM_THEMECHANGED = 0x031a;

		// edit control messages
		internal const int EM_CHARFROMPOS = 0x00d7;
		internal const int EM_LINEFROMCHAR = 0x00c9;
		internal const int EM_GETLINECOUNT = 0x00ba;
		internal const int EM_GETRECT = 0x00b2;
		internal const int EM_SETRECT = 0x00B3;

		// hit-testing
		internal const int WM_NCHITTEST = 0x84;
		/// <summary>
		/// Returned from a WM_NCHITTEST handler, this value makes Windows pass the mouse hit on to
		/// the window underneath.
		/// </summary>
		internal const int HTTRANSPARENT = (-1);

		// keyboard constants
		internal const int VK_CAPITAL = 20;
		internal const int VK_NUMLOCK = 144;
		internal const int VK_SCROLL = 145;

		// mouse wheel constants
		internal const int WHEEL_DELTA = 120;

		// scrollbar constants
		internal const int SB_HORZ = 0;
		internal const int SB_VERT = 1;
		internal const int SB_CTL = 2;
		internal const int SB_BOTH = 3;

		// scroll notifications
		internal const int SB_LINEUP = 0;
		internal const int SB_LINEDOWN = 1;
		internal const int SB_PAGEUP = 2;
		internal const int SB_PAGEDOWN = 3;
		internal const int SB_THUMBPOSITION = 4;
		internal const int SB_THUMBTRACK = 5;
		internal const int SB_TOP = 6;
		internal const int SB_BOTTOM = 7;
		internal const int SB_ENDSCROLL = 8;

		// scrollbar info
		internal struct SCROLLINFO
		{
			internal uint cbSize;
			internal uint fMask;
			internal int nMin,nMax;
			internal uint nPage;
			internal int nPos;
			internal int nTrackPos;
			/// <summary>
			/// A struct constructor must assign every field, so all fields are zeroed; fMask tells
			/// GetScrollInfo which fields to fill and SetScrollInfo which fields to read.
			/// </summary>
			internal SCROLLINFO(uint mask)
			{
				this.fMask = mask;
				// 28 is the struct size in bytes: seven 4-byte fields (cbSize, fMask, nMin, nMax,
				// nPage, nPos, nTrackPos).
				this.cbSize = 28;
				this.nMin = this.nMax = this.nPos = this.nTrackPos = 0;
				this.nPage = 0;
			}
		}
		internal const int SIF_RANGE = 0x0001;
		internal const int SIF_PAGE = 0x0002;
		internal const int SIF_POS = 0x0004;
		internal const int SIF_DISABLENOSCROLL = 0x0008;
		internal const int SIF_TRACKPOS = 0x0010;
		/// <summary>
		/// Equals 0x17, which leaves out SIF_DISABLENOSCROLL.
		/// </summary>
		internal const int SIF_ALL = 0x0001 + 0x0002 + 0x0004 + 0x0010;

		// scroll window flags
		internal const int SW_SCROLLCHILDREN = 0x0001;
		internal const int SW_INVALIDATE = 0x0002;
		internal const int SW_ERASE = 0x0004;
		internal const int SW_SMOOTHSCROLL = 0x0010;

		// rectangle helper
		internal struct RECT
		{
			internal int left;
			internal int top;
			internal int right;
			internal int bottom;
			/// <summary>
			/// RECT stores the right and bottom edges rather than a size: Rectangle(10, 20, 30, 40)
			/// becomes left 10, top 20, right 40, bottom 60.
			/// </summary>
			internal RECT(Rectangle rc)
			{
				left = rc.X;
				top = rc.Y;
				right = rc.Right;
				bottom = rc.Bottom;
			}
			internal int height
			{
				get { return bottom-top; }
			}
			internal int width
			{
				get { return right-left; }
			}
			internal void Offset(int dx, int dy)
			{
				left += dx;
				right += dx;
				top += dy;
				bottom += dy;
			}
			/// <summary>
			/// Converts back through width and height, so a round trip returns the original
			/// Rectangle(10, 20, 30, 40).
			/// </summary>
			static public implicit operator Rectangle(RECT rc)
			{
				return new Rectangle(rc.left, rc.top, rc.width, rc.height);
			}
			static public implicit operator RECT(Rectangle rc)
			{
				return new RECT(rc);
			}
		}

		// external functions
		[DllImport("USER32.DLL")]
        static extern int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);

        [DllImport("USER32.DLL")]
        static extern int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, ref RECT lParam);

        [DllImport("USER32.DLL")]
        static extern int PostMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);

		[DllImport("USER32.DLL")]
		static extern int GetKeyState(int key);

		[DllImport("USER32.DLL")]
		static extern int ScrollWindowEx(IntPtr hWnd, int dx, int dy, ref RECT rcScroll, ref RECT rcClip, IntPtr hrgnUpdate, IntPtr rcUpdate, uint flags);

		[DllImport("USER32.DLL")]
		static extern bool GetScrollInfo(IntPtr hWnd, int nBar, ref SCROLLINFO lParam);

		[DllImport("USER32.DLL")]
		static extern int SetScrollInfo(IntPtr hWnd, int nBar, ref SCROLLINFO lParam, int redraw);

		// wrappers
		internal static int SendMessage(Control ctl, int msg, int wParam, int lParam)
		{
			return SendMessage(ctl.Handle, msg, (IntPtr)wParam, (IntPtr)lParam);
		}
		/// <summary>
		/// The point is packed into lParam by IntPtrFromPoint, with X in the low word and Y in the
		/// high word.
		/// </summary>
		internal static int SendMessage(Control ctl, int msg, int wParam, Point pt)
		{
			return SendMessage(ctl.Handle, msg, (IntPtr)wParam, IntPtrFromPoint(pt));
		}
		internal static int SendMessage(Control ctl, int msg, int wParam)
		{
			return Win32.SendMessage(ctl.Handle, msg, (IntPtr)wParam, IntPtr.Zero);
		}
		internal static int SendMessage(Control ctl, int msg)
		{
			return Win32.SendMessage(ctl.Handle, msg, IntPtr.Zero, IntPtr.Zero);
		}
		/// <summary>
		/// RECT goes by reference because the native message takes a pointer to the structure.
		/// </summary>
		internal static int SendMessage(Control ctl, int msg, RECT rc)
		{
			return Win32.SendMessage(ctl.Handle, msg, IntPtr.Zero, ref rc);
		}

		/// <summary>
		/// PostMessage puts the message in the window's queue and returns at once, while
		/// SendMessage waits until the window has handled it.
		/// </summary>
		internal static int PostMessage(Control ctl, int msg, int wParam, int lParam)
		{
			return PostMessage(ctl.Handle, msg, (IntPtr)wParam, (IntPtr)lParam);
		}
		internal static int PostMessage(Control ctl, int msg, int wParam, Point pt)
		{
			return PostMessage(ctl.Handle, msg, (IntPtr)wParam, IntPtrFromPoint(pt));
		}
		internal static int PostMessage(Control ctl, int msg, int wParam)
		{
			return PostMessage(ctl.Handle, msg, (IntPtr)wParam, IntPtr.Zero);
		}
		internal static int PostMessage(Control ctl, int msg)
		{
			return PostMessage(ctl.Handle, msg, IntPtr.Zero, IntPtr.Zero);
		}

		internal static bool GetCapsLock()
		{
			// The low-order bit of GetKeyState is the toggle state, so the result is true while
			// Caps Lock is switched on.
			return (GetKeyState(VK_CAPITAL) & 0x0001) != 0;
		}

		internal static int GetTrackPos(IntPtr handle, int nBar)
		{
			// nTrackPos holds the thumb position during a drag, before nPos is updated; if
			// GetScrollInfo fails, this returns the 0 set by the constructor.
			SCROLLINFO info = new SCROLLINFO((uint)Win32.SIF_POS | (uint)Win32.SIF_TRACKPOS);
			bool retValue = GetScrollInfo(handle, nBar, ref info);
			return info.nTrackPos;
		}
		internal static int GetScrollPos(IntPtr handle, int nBar)
		{
			SCROLLINFO info = new SCROLLINFO((uint)Win32.SIF_POS | (uint)Win32.SIF_TRACKPOS);
			bool retValue = GetScrollInfo(handle, nBar, ref info);
			return info.nPos;
		}
		internal static int GetScrollRange(IntPtr handle, int nBar)
		{
			SCROLLINFO info = new SCROLLINFO((uint)Win32.SIF_RANGE);
			bool retValue = GetScrollInfo(handle, nBar, ref info);
			// Gives the span and not the count of positions: a range of 0 to 100 returns 100.
			return info.nMax - info.nMin;
		}
		internal static int SetScrollPos(IntPtr handle, int nBar, int pos)
		{
			SCROLLINFO info = new SCROLLINFO((uint)Win32.SIF_POS);
			info.nPos = pos;
			// The final argument 1 asks Windows to redraw the bar with the new position.
			return Win32.SetScrollInfo(handle, nBar, ref info, 1);
		}
		internal static int UpdateScrollSize(IntPtr handle, int nBar, int size, int pageSize)
		{
			// nMin stays 0 from the constructor, so the range is 0 to size; with size 500 and
			// pageSize 100 the highest position Windows allows is 500 - 100 + 1 = 401.
			SCROLLINFO info = new SCROLLINFO((uint)Win32.SIF_RANGE | (uint)Win32.SIF_PAGE);
			info.nMax = size;
			info.nPage = (uint)pageSize;
			return Win32.SetScrollInfo(handle, nBar, ref info, 1);
		}

		internal static int ScrollWindow(IntPtr handle, ref RECT rc, int dx, int dy)
		{
			// Only SW_INVALIDATE is set, so the uncovered strip is invalidated and repainted
			// later, and child windows are not moved; rc is both the scroll area and the clip
			// area.
			uint flags = SW_INVALIDATE;
			return ScrollWindowEx(handle, dx, dy, ref rc, ref rc, IntPtr.Zero, IntPtr.Zero, flags);
		}

		internal static IntPtr IntPtrFromPoint(Point pt)
		{
			// X fills the low 16 bits and Y is shifted into the high 16 bits: Point(5, 3) becomes
			// 0x00030005.
			return (IntPtr)(pt.X | (pt.Y << 16));
		}

		// produce 3D effects
		internal static void DrawBorder3D(Graphics g, Rectangle rc, Border3DStyle style)
		{
			Pen light = SystemPens.Control;
			Pen lightLight = SystemPens.ControlLightLight;
			Pen dark = SystemPens.ControlDark;
			Pen darkDark = SystemPens.ControlDarkDark;

			// Shrinking by one puts Right and Bottom on the last pixel inside the area: X 0 with
			// Width 10 gives Right 9, so the right-hand line stays inside the rectangle.
			rc.Width -= 1;
			rc.Height -= 1;

			switch (style)
			{
				// Two-ring styles draw the outer ring first, then Inflate(-1, -1) moves one pixel
				// inward for the inner ring.
				case Border3DStyle.Bump:
					UpperCorner(g, rc, light);
					LowerCorner(g, rc, darkDark);
					rc.Inflate(-1, -1);
					UpperCorner(g, rc, darkDark);
					LowerCorner(g, rc, light);
					break;
				case Border3DStyle.Etched:
					UpperCorner(g, rc, dark);
					LowerCorner(g, rc, lightLight);
					rc.Inflate(-1, -1);
					UpperCorner(g, rc, lightLight);
					LowerCorner(g, rc, dark);
					break;
				// Flat draws full outlines in one pen per ring instead of two-tone corners.
				case Border3DStyle.Flat:
					g.DrawRectangle(dark, rc);
					rc.Inflate(-1, -1);
					g.DrawRectangle(light, rc);
					break;
				case Border3DStyle.Raised:
					UpperCorner(g, rc, light);
					LowerCorner(g, rc, darkDark);
					rc.Inflate(-1, -1);
					UpperCorner(g, rc, lightLight);
					LowerCorner(g, rc, dark);
					break;
				// The Inner and Outer variants draw a single ring on the unshrunk edge.
				case Border3DStyle.RaisedInner:
					UpperCorner(g, rc, lightLight);
					LowerCorner(g, rc, dark);
					break;
				case Border3DStyle.RaisedOuter:
					UpperCorner(g, rc, light);
					LowerCorner(g, rc, darkDark);
					break;
				case Border3DStyle.Sunken:
					UpperCorner(g, rc, dark);
					LowerCorner(g, rc, lightLight);
					rc.Inflate(-1, -1);
					UpperCorner(g, rc, darkDark);
					LowerCorner(g, rc, light);
					break;
				case Border3DStyle.SunkenInner:
					UpperCorner(g, rc, darkDark);
					LowerCorner(g, rc, light);
					break;
				case Border3DStyle.SunkenOuter:
					UpperCorner(g, rc, dark);
					LowerCorner(g, rc, lightLight);
					break;
				// Any other value, such as Border3DStyle.Adjust, is rejected here, which is why
				// DrawHeader checks for Adjust before calling.
				default:
					throw new ArgumentException("Unsupported border style.", "style");
			}
		}
		/// <summary>
		/// Draws the left edge and the top edge; LowerCorner draws the bottom and right edges, and
		/// the pair together closes one ring.
		/// </summary>
		static void UpperCorner(Graphics g, Rectangle rc, Pen pen)
		{
			g.DrawLine(pen, rc.Left, rc.Bottom, rc.Left, rc.Top);
			g.DrawLine(pen, rc.Left, rc.Top, rc.Right, rc.Top);
		}
		static void LowerCorner(Graphics g, Rectangle rc, Pen pen)
		{
			g.DrawLine(pen, rc.Left, rc.Bottom, rc.Right, rc.Bottom);
			g.DrawLine(pen, rc.Right, rc.Bottom, rc.Right, rc.Top);
		}
	}
}
