/*
 * Wraps user32 message, key-state and scroll-bar calls in static helpers that take a WinForms
 * Control or a window handle, packing int and Point arguments into the IntPtr parameters the
 * imports expect. Each scroll helper builds a SCROLLINFO whose mask names the fields to read or
 * write, then returns one field or the API result. RECT converts to and from Rectangle.
 * DrawBorder3D draws 3D border styles with plain GDI lines through two corner helpers, moving in
 * one pixel for each ring.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace C1.C1Flash.Util
{
	/// <summary>
	/// This attribute skips the runtime's unmanaged-code permission stack walk on each call into
	/// the imports below.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal class Win32
	{
		// Window styles
		internal const int WS_BORDER           = 0x00800000;
		internal const int WS_VSCROLL          = 0x00200000;
		internal const int WS_HSCROLL          = 0x00100000;
		internal const int WS_CLIPSIBLINGS     = 0x04000000;
		internal const int WS_CLIPCHILDREN     = 0x02000000;
		internal const int WS_EX_TOPMOST       = 0x00000008;
		internal const int WS_EX_TRANSPARENT   = 0x00000020;
		internal const int WS_EX_TOOLWINDOW    = 0x00000080;
		internal const int WS_EX_CLIENTEDGE    = 0x00000200;
		internal const int WS_EX_LEFTSCROLLBAR = 0x00004000; 
		internal const int WS_EX_STATICEDGE    = 0x00020000;
		internal const int WS_EX_NOINHERITLAYOUT = 0x00100000;
		internal const int WS_EX_LAYOUTRTL       = 0x00400000;
		/// <summary>
		/// Declared as uint because 0x80000000 is larger than int.MaxValue.
		/// </summary>
		internal const uint WS_POPUP             = 0x80000000;

        // Messages.
        internal const int WM_ERASEBKGND                                    = 0x0014;
        internal const int WM_KEYDOWN                                       = 0x0100;
        internal const int WM_KEYUP                                         = 0x0101;
        internal const int WM_CHAR                                          = 0x0102;
        internal const int WM_LBUTTONDOWN			= 0x0201;
        internal const int WM_LBUTTONUP				= 0x0202;
        internal const int WM_LBUTTONDBLCLK			= 0x0203;
        internal const int WM_RBUTTONDOWN			= 0x0204;
        internal const int WM_RBUTTONUP				= 0x0205;
        internal const int WM_RBUTTONDBLCLK			= 0x0206;
        internal const int WM_MBUTTONDOWN			= 0x0207;
        internal const int WM_MBUTTONUP				= 0x0208;
        internal const int WM_MBUTTONDBLCLK			= 0x0209;
        internal const int WM_HSCROLL               = 0x0114;
        internal const int WM_VSCROLL               = 0x0115;
        internal const int WM_MOUSEWHEEL            = 0x020A;
        internal const int WM_MOUSEMOVE             = 0x0200;
        internal const int WM_NCLBUTTONDOWN			= 0x00A1;
        internal const int WM_NCLBUTTONUP			= 0x00A2;
        internal const int WM_IME_STARTCOMPOSITION	= 0x010D;
        internal const int WM_THEMECHANGED          = 0x031A;

		// EditBox messages
		internal const int EM_CHARFROMPOS			= 0x00D7;
		internal const int EM_LINEFROMCHAR			= 0x00C9;
		internal const int EM_GETLINECOUNT			= 0x00BA;
		internal const int EM_GETRECT				= 0x00B2;
		internal const int EM_SETRECT				= 0x00B3;

		internal const int WM_NCHITTEST = 0x0084;
		/// <summary>
		/// Returning this from WM_NCHITTEST passes the mouse hit to the window underneath.
		/// </summary>
		internal const int HTTRANSPARENT = (-1);

		// GetKeyState constants
		internal const int VK_CAPITAL					= 0x14;
		internal const int VK_NUMLOCK					= 0x90;
		internal const int VK_SCROLL					= 0x91;

		/// <summary>
		/// One wheel notch reports a delta of 120, so a delta of 360 means three notches.
		/// </summary>
		internal const int WHEEL_DELTA					= 120;

		// ScrollBars

		internal const int SB_HORZ              = 0;
		internal const int SB_VERT              = 1;
		internal const int SB_CTL               = 2;
		internal const int SB_BOTH              = 3;

		/// <summary>
		/// These request codes arrive in the low word of WM_HSCROLL and WM_VSCROLL. They reuse 0 to
		/// 3, which are also SB_HORZ to SB_BOTH, but the two sets mean different things.
		/// </summary>
		internal const int SB_LINEUP            = 0;
		internal const int SB_LINEDOWN          = 1;
		internal const int SB_PAGEUP            = 2;
		internal const int SB_PAGEDOWN          = 3;
		internal const int SB_THUMBPOSITION     = 4;
		internal const int SB_THUMBTRACK        = 5;
		internal const int SB_TOP               = 6;
		internal const int SB_BOTTOM            = 7;
		internal const int SB_ENDSCROLL         = 8;

		internal const int SIF_RANGE            = 0x0001;
		internal const int SIF_PAGE             = 0x0002;
		internal const int SIF_POS              = 0x0004;
		internal const int SIF_DISABLENOSCROLL  = 0x0008;
		internal const int SIF_TRACKPOS         = 0x0010;
		/// <summary>
		/// Equals 0x01|0x02|0x04|0x10, that is range, page, position and track position, without
		/// SIF_DISABLENOSCROLL.
		/// </summary>
		internal const int SIF_ALL				= 0x0017;

		internal const int SW_SCROLLCHILDREN			= 1;
		internal const int SW_INVALIDATE				= 2;
		internal const int SW_ERASE						= 4;
		internal const int SW_SMOOTHSCROLL				= 16;

		[DllImport("USER32.DLL")]
		private static extern int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// Same entry point, but the rectangle is passed by address, as EM_GETRECT and EM_SETRECT
		/// require.
		/// </summary>
		[DllImport("USER32.DLL", EntryPoint="SendMessage")]
		private static extern int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, ref RECT lParam);

		/// <summary>
		/// PostMessage queues the message and returns without waiting for it to be handled; the
		/// return is nonzero on success.
		/// </summary>
		[DllImport("USER32.DLL", EntryPoint="PostMessage")]
		private static extern int PostMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// The high bit of the result is set while the key is down, and the low bit is set while a
		/// toggle key is on.
		/// </summary>
		[DllImport("USER32.DLL")]
		private static extern int GetKeyState(int key);

		[DllImport("USER32.DLL")]
		private static extern int ScrollWindowEx(
			IntPtr hWnd, int dx, int dy,
			ref RECT rcScroll, ref RECT rcClip,
			IntPtr hrgnUpdate, IntPtr rcUpdate, uint flags);

		[DllImport("USER32.DLL")]
		private static extern bool GetScrollInfo(IntPtr hWnd, int nBar, ref SCROLLINFO lParam);

		[DllImport("USER32.DLL")]
		private static extern int SetScrollInfo(IntPtr hWnd, int nBar, ref SCROLLINFO lParam, int redraw);

		/// <summary>
		/// Reading ctl.Handle creates the window handle if it does not exist yet. The int arguments
		/// are widened to IntPtr with their sign kept.
		/// </summary>
		internal static int SendMessage(System.Windows.Forms.Control ctl, int msg, int wParam, int lParam)
		{
			return SendMessage(ctl.Handle, msg, (IntPtr) wParam, (IntPtr) lParam);
		}

		internal static int SendMessage(System.Windows.Forms.Control ctl, int msg, int wParam, Point pt)
		{
			return SendMessage(ctl.Handle, msg, (IntPtr) wParam, IntPtrFromPoint(pt));
		}

		internal static int SendMessage(System.Windows.Forms.Control ctl, int msg, int wParam)
		{
			return SendMessage(ctl.Handle, msg, (IntPtr) wParam, IntPtr.Zero);
		}

		internal static int SendMessage(System.Windows.Forms.Control ctl, int msg)
		{
			return SendMessage(ctl.Handle, msg, IntPtr.Zero, IntPtr.Zero);
		}

		/// <summary>
		/// rc is a copy, so a message that fills the rectangle does not change the caller's value;
		/// only the return code comes back.
		/// </summary>
		internal static int SendMessage(System.Windows.Forms.Control ctl, int msg, RECT rc)
		{
			return SendMessage(ctl.Handle, msg, IntPtr.Zero, ref rc);
		}

		internal static int PostMessage(System.Windows.Forms.Control ctl, int msg, int wParam, int lParam)
		{
			return PostMessage(ctl.Handle, msg, (IntPtr) wParam, (IntPtr) lParam);
		}

		internal static int PostMessage(System.Windows.Forms.Control ctl, int msg, int wParam, Point pt)
		{
			return PostMessage(ctl.Handle, msg, (IntPtr) wParam, IntPtrFromPoint(pt));
		}

		internal static int PostMessage(System.Windows.Forms.Control ctl, int msg, int wParam)
		{
			return PostMessage(ctl.Handle, msg, (IntPtr) wParam, IntPtr.Zero);
		}

		internal static int PostMessage(System.Windows.Forms.Control ctl, int msg)
		{
			return PostMessage(ctl.Handle, msg, IntPtr.Zero, IntPtr.Zero);
		}

		internal static bool GetCapsLock()
		{
			// Tests only the low toggle bit, so the result shows whether Caps Lock is on, not
			// whether the key is held.
			return ((GetKeyState(VK_CAPITAL) & 1) != 0);
		}

		internal static int GetTrackPos(IntPtr handle, int nBar)
		{
			// The return of GetScrollInfo is ignored. If the call fails, nTrackPos keeps the 0 set
			// by the constructor, so 0 is returned. nTrackPos is the thumb position during a drag.
			SCROLLINFO si = new SCROLLINFO((uint)(SIF_TRACKPOS|SIF_POS));
			GetScrollInfo(handle, nBar, ref si);
			return si.nTrackPos;
		}

		internal static int GetScrollPos(IntPtr handle, int nBar)
		{
			// Returns the committed position rather than the drag position, and 0 if the call
			// fails.
			SCROLLINFO si = new SCROLLINFO((uint)(SIF_TRACKPOS|SIF_POS));
			GetScrollInfo(handle, nBar, ref si);
			return si.nPos;
		}

		internal static int GetScrollRange(IntPtr handle, int nBar)
		{
			SCROLLINFO si = new SCROLLINFO((uint)SIF_RANGE);
			GetScrollInfo(handle, nBar, ref si);
			// Range is the span between the ends; for example, nMin 0 and nMax 100 give 100.
			return si.nMax - si.nMin;
		}

		internal static int SetScrollPos(IntPtr handle, int nBar, int pos)
		{
			// Only the position is written. Redraw 1 repaints the bar, and SetScrollInfo returns
			// the resulting position.
			SCROLLINFO si = new SCROLLINFO((uint)SIF_POS);
			si.nPos = pos;
			return SetScrollInfo(handle, nBar, ref si, 1);
		}

		internal static int UpdateScrollSize(IntPtr handle, int nBar, int size, int pageSize)
		{
			// nMin stays 0 from the constructor, so the range is 0 to size. With a page set, the
			// position can reach nMax - nPage + 1; for example, size 500 and page 100 stop at 401.
			SCROLLINFO si = new SCROLLINFO((uint)(SIF_RANGE|SIF_PAGE));
			si.nMax = size;
			si.nPage = (uint)pageSize;
			return SetScrollInfo(handle, nBar, ref si, 1);
		}

		internal static int ScrollWindow(IntPtr handle, ref RECT rc, int dx, int dy)
		{
			// SW_INVALIDATE marks the uncovered strip for repaint. No update region or rectangle
			// is returned, because both are passed as IntPtr.Zero.
			uint flags = (uint)SW_INVALIDATE;
			// The same rectangle serves as both scroll area and clip area, so content moved
			// outside rc is not drawn.
			return ScrollWindowEx(handle, dx, dy, ref rc, ref rc, IntPtr.Zero, IntPtr.Zero, flags);
		}

		static internal IntPtr IntPtrFromPoint(Point pt)
		{
			// Puts X in the low 16 bits and Y in the high 16; for example, (10, 20) gives
			// 0x0014000A. X must be in the range 0 to 65535, or its bits overwrite Y.
			return new System.IntPtr(pt.X | (pt.Y << 16));
		}

        internal struct SCROLLINFO
        {
            /// <summary>
            /// Field order and sizes follow the Win32 SCROLLINFO layout, because the struct is
            /// marshalled by address.
            /// </summary>
            internal uint cbSize;                 // size of this structure
            internal uint fMask;                  // parameters to set
            internal int nMin;                    // minimum scrolling position
            internal int nMax;                    // maximum scrolling position
            internal uint nPage;                  // the page size of a scroll box
            internal int nPos;                    // current position of scroll box
            internal int nTrackPos;               // position to which the scroll box is tracking

            internal SCROLLINFO(uint mask)
            {
                this.fMask = mask;
                // The API checks cbSize, which is 28 here (seven four-byte fields), to know which
                // layout it received.
                this.cbSize = (uint)Marshal.SizeOf(typeof(Win32.SCROLLINFO));
                // Zeroing means fields left unfilled by a failed or partial Get read as 0.
                this.nMin = this.nMax = this.nPos = this.nTrackPos = 0;
                this.nPage = 0;
            }
        }

		/// <summary>
		/// Win32 rectangle as original RECT structure is sometimes not enough as
		/// it may not have a constructor from .Net Rectangle or getter from RECT to .Net Rectangle
		/// </summary>
		internal struct RECT
		{
			/// <summary>
			/// Fields are in Win32 order. right and bottom are exclusive edges, matching
			/// Rectangle.Right and Rectangle.Bottom.
			/// </summary>
			internal int left, top, right, bottom;

			internal RECT(Rectangle rc)
			{
				left		= rc.X;
				top			= rc.Y;
				right		= rc.Right;
				bottom		= rc.Bottom;
			}
			
			internal int height
			{
				// For example, top 10 and bottom 30 give 20.
				get { return bottom-top; }
			}

			internal int width
			{
				get { return right-left; }
			}

			/// <summary>
			/// All four edges move together, so width and height stay the same.
			/// </summary>
			internal void Offset(int dx, int dy)
			{
				left	+= dx;
				right	+= dx;
				top		+= dy;
				bottom	+= dy;
			}

			/// <summary>
			/// The two conversions round-trip: Rectangle(5,5,10,10) becomes RECT(5,5,15,15) and
			/// back again.
			/// </summary>
			public static implicit operator Rectangle(RECT rc)
			{
				return new Rectangle(rc.left, rc.top, rc.width, rc.height);
			}

			public static implicit operator RECT(Rectangle rc)
			{
				return new RECT(rc);
			}
		}

		// Emulation of Win98 controls using plain GDI because we
		// cannot draw native Win98 controls

		internal static void DrawBorder3D(Graphics g, Rectangle rc, System.Windows.Forms.Border3DStyle style)
		{
			// Use the pens by the names given here: light holds the Control pen and gray holds
			// ControlLightLight.
			Pen	light	= SystemPens.Control;
			Pen	gray	= SystemPens.ControlLightLight;
			Pen	dark	= SystemPens.ControlDark;
			Pen	black	= SystemPens.ControlDarkDark;

			// Right and Bottom are exclusive, so without this the bottom and right lines would
			// land one pixel outside. For example, X 0 and Width 10 give Right 10, and after the
			// decrement Right is 9.
			rc.Width--; rc.Height--;

			// Two-ring styles draw the outer ring, move in one pixel with Inflate(-1, -1), then
			// draw the inner ring. rc is a local copy, so the caller's rectangle does not change.
			switch (style) {
				case System.Windows.Forms.Border3DStyle.Bump:
					UpperCorner(g, rc, light);
					LowerCorner(g, rc, black);
					rc.Inflate(-1, -1);
					UpperCorner(g, rc, black);
					LowerCorner(g, rc, light);
				break;
				case System.Windows.Forms.Border3DStyle.Etched:
					UpperCorner(g, rc, dark);
					LowerCorner(g, rc, gray);
					rc.Inflate(-1, -1);
					UpperCorner(g, rc, gray);
					LowerCorner(g, rc, dark);
				break;
				case System.Windows.Forms.Border3DStyle.Flat:
					g.DrawRectangle(dark, rc);
					rc.Inflate(-1, -1);
					g.DrawRectangle(light, rc);
					break;
				case System.Windows.Forms.Border3DStyle.Raised:
					UpperCorner(g, rc, light);
					LowerCorner(g, rc, black);
					rc.Inflate(-1, -1);
					UpperCorner(g, rc, gray);
					LowerCorner(g, rc, dark);
				break;
				case System.Windows.Forms.Border3DStyle.RaisedInner:
					UpperCorner(g, rc, gray);
					LowerCorner(g, rc, dark);
				break;
				case System.Windows.Forms.Border3DStyle.RaisedOuter:
					UpperCorner(g, rc, light);
					LowerCorner(g, rc, black);
				break;
				case System.Windows.Forms.Border3DStyle.Sunken:
					UpperCorner(g, rc, dark);
					LowerCorner(g, rc, gray);
					rc.Inflate(-1, -1);
					UpperCorner(g, rc, black);
					LowerCorner(g, rc, light);
				break;
				case System.Windows.Forms.Border3DStyle.SunkenInner:
					UpperCorner(g, rc, black);
					LowerCorner(g, rc, light);
				break;
				case System.Windows.Forms.Border3DStyle.SunkenOuter:
					UpperCorner(g, rc, dark);
					LowerCorner(g, rc, gray);
				break;
				// Styles without a case, such as Adjust, throw here, which is why callers must
				// screen them out first.
				default: 
					throw new ArgumentException("Unsupported border style.", "style");
			}
		}

		/// <summary>
		/// Draws the left edge upward and then the top edge. Both ends are shared with LowerCorner.
		/// </summary>
		static private void UpperCorner(Graphics g, Rectangle rc, Pen pen)
		{
			g.DrawLine(pen, rc.Left, rc.Bottom, rc.Left, rc.Top);
			g.DrawLine(pen, rc.Left, rc.Top, rc.Right, rc.Top);
		}

		static private void LowerCorner(Graphics g, Rectangle rc, Pen pen)
		{
			// Drawn after UpperCorner, this pen wins at the bottom-left and top-right pixels where
			// the two corners meet.
			g.DrawLine(pen, rc.Left, rc.Bottom, rc.Right, rc.Bottom);
			g.DrawLine(pen, rc.Right, rc.Bottom, rc.Right, rc.Top);
		}
	}
}
