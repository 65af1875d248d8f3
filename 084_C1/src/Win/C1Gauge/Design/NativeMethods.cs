/*
 * Declares the Win32 interop layer used by the surrounding code: sequential structs that mirror
 * native records such as RECT, POINT, SIZE, MARGINS, TRACKMOUSEEVENT, WINDOWINFO, BLENDFUNCTION
 * and DTTOPTS, plus extern entry points into DWM, GDI, USER and UxTheme. Callers fill these
 * structs on the managed side and pass them by ref or by value into the extern methods. They read
 * results back through helpers such as ToRectangle and Get. The two self-sizing records expose
 * Create so their leading Size field is set before any native call. Returned IntPtr handles carry
 * native ownership that callers release through the matching Delete or Release function, and
 * HighWord and LowWord unpack the signed 16-bit halves of packed 32-bit values.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

namespace C1.Win.C1Gauge.Design
{
    /// <summary>
    /// Skips the runtime stack walk for the unmanaged-code permission on every call into these
    /// entry points; the check happens once, when a caller is linked against them.
    /// </summary>
    [SuppressUnmanagedCodeSecurity()]
    internal static class NativeMethods
    {
		/// <summary>
		/// The four ints follow the native MARGINS field order, so the order of declarations must
		/// not change.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct Margins
		{
			public int LeftWidth;
			public int RightWidth;
			public int TopHeight;
			public int BottomHeight;

			/// <summary>
			/// Margins(-1) sets every side to -1, which DwmExtendFrameIntoClientArea treats as
			/// extending the frame across the whole client area.
			/// </summary>
			public Margins(int all)
			{
				this.LeftWidth = all;
				this.RightWidth = all;
				this.TopHeight = all;
				this.BottomHeight = all;
			}

			public Margins(int leftWidth, int rightWidth, int topHeight, int bottomHeight)
			{
				this.LeftWidth = leftWidth;
				this.RightWidth = rightWidth;
				this.TopHeight = topHeight;
				this.BottomHeight = bottomHeight;
			}
		}

		/// <summary>
		/// Two sequential ints match the native POINT layout, which lets WindowFromPoint take this
		/// struct by value.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct NativePoint
		{
			public int X;
			public int Y;

			public NativePoint(int x, int y)
			{
				this.X = x;
				this.Y = y;
			}

			public NativePoint(Point pt)
			{
				this.X = pt.X;
				this.Y = pt.Y;
			}

			public void Set(Point pt)
			{
				this.X = pt.X;
				this.Y = pt.Y;
			}

			public void Set(NativePoint point) 
			{
				this.X = point.X;
				this.Y = point.Y;
			}

			/// <summary>
			/// Point is a struct, so the result has to go back through ref; returning into a copy
			/// would leave the caller's variable unchanged.
			/// </summary>
			public void Get(ref Point point)
			{
				point.X = this.X;
				point.Y = this.Y;
			}
		}

		/// <summary>
		/// Stores edges rather than a size, as native RECT does, so Width and Height are derived
		/// and Right and Bottom are exclusive.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct NativeRect
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;

			/// <summary>
			/// Bottom is computed as Top + r.Height, which gives the same value as r.Bottom; for
			/// example, Rectangle(5, 10, 20, 30) becomes Left 5, Top 10, Right 25, Bottom 40.
			/// </summary>
			public NativeRect(Rectangle r)
			{
				Left = r.Left;
				Top = r.Top;
				Right = r.Right;
				Bottom = Top + r.Height;
			}

			/// <summary>
			/// Unlike the native RECT order, the last two arguments are a width and a height, not
			/// right and bottom edges; NativeRect(5, 10, 20, 30) gives Right 25 and Bottom 40.
			/// </summary>
			public NativeRect(int left, int top, int width, int height)
			{
				this.Left = left;
				this.Top = top;
				this.Right = this.Left + width;
				this.Bottom = this.Top + height;
			}

			public int Width
			{
				get
				{
					return this.Right - this.Left;
				}
			}

			public int Height
			{
				get
				{
					return this.Bottom - this.Top;
				}
			}

			public Rectangle ToRectangle()
			{
				return new Rectangle(Left, Top, Width, Height);
			}

			/// <summary>
			/// Grows every edge outward, so width rises by 2*cx and height by 2*cy; negative values
			/// shrink the rectangle and are not clamped, unlike Deflate.
			/// </summary>
			public void Inflate(int cx, int cy)
			{
				Left -= cx;
				Top -= cy;
				Right += cx;
				Bottom += cy;
			}

			/// <summary>
			/// Each edge moves inward by its own amount: cx and cy from the left and top, dx and dy
			/// from the right and bottom. Because this mutates a struct, calling it on a property
			/// or on a readonly field changes only a temporary copy.
			/// </summary>
			public void Deflate(int cx, int cy, int dx, int dy)
			{
				Left += cx;
				Top += cy;
				Right -= dx;
				Bottom -= dy;

				// Clamps collapsed edges so Width and Height are never negative. For example, rect
				// (0,0)-(10,10) with Deflate(3, 0, 8, 0) gives Left 3 and Right 2, which is
				// clamped to 3, so the width is 0.
				if (Bottom < Top) Bottom = Top;
				if (Right < Left) Right = Left;
			}

			/// <summary>
			/// Shifts both corners by the same amount, so Width and Height stay unchanged.
			/// </summary>
			public void Offset(int dx, int dy)
			{
				Left += dx;
				Top += dy;
				Right += dx;
				Bottom += dy;
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct NativeSize
		{
			public int Width;
			public int Height;

			/// <summary>
			/// Copies X into Width and Y into Height, so a Point can carry a size for calls such as
			/// UpdateLayeredWindow.
			/// </summary>
			public void Set(Point pt)
			{
				this.Width = pt.X;
				this.Height = pt.Y;
			}
		}

		/// <summary>
		/// Mirrors TRACKMOUSEEVENT; Flags and HoveredWindow are left zero by Create and must be set
		/// by the caller before TrackMouseEvent is called.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct TrackMouseEventArgs
		{
			public int Size;
			public int Flags;
			public IntPtr HoveredWindow;
			public int HoverTime;

			public static TrackMouseEventArgs Create()
			{
				TrackMouseEventArgs info = new TrackMouseEventArgs();
				// The native side reads this size field to recognise the record, so a
				// default-constructed value with Size 0 is rejected; use Create rather than new.
				info.Size = Marshal.SizeOf(typeof(TrackMouseEventArgs));
				// -1 is the all-bits-set value that the API takes as the system default hover
				// time.
				info.HoverTime = -1;
				return info;
			}
		}

		/// <summary>
		/// Mirrors WINDOWINFO, with its two RECTs embedded inline; GetWindowInfo fills every field
		/// except Size, which Create sets beforehand.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct WindowInfo
		{
			public int Size;
			public NativeRect WindowRect;
			public NativeRect ClientRect;
			public int Styles;
			public int ExStyles;
			public int WindowStatus;
			public int BorderX;
			public int BorderY;
			public short WindowType;
			public short CreatorVersion;

			public static WindowInfo Create()
			{
				WindowInfo info = new WindowInfo();
				info.Size = Marshal.SizeOf(typeof(WindowInfo));
				return info;
			}
		}

		/// <summary>
		/// Mirrors NCCALCSIZE_PARAMS: three RECTs inline, followed by a pointer to a
		/// window-position record that is left as a raw IntPtr.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct NcCalcSizeParams
		{
			public NativeRect ProposedRect;
			public NativeRect BeforeRect;
			public NativeRect ClientRectBefore;
			public IntPtr WindowPos;
		}

		[StructLayout(LayoutKind.Sequential)]		
		internal struct BitmapInfo
		{
			public BitmapInfoHeader Header;
			public IntPtr ColorTable;
		}

		/// <summary>
		/// Pack = 1 keeps the struct at exactly four bytes, which AlphaBlend expects when the
		/// struct is passed by value.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct BlendFunction 
		{
			public byte	BlendOp;
			public byte	BlendFlags;
			public byte	SourceConstantAlpha;
			public byte	AlphaFormat;
		}

		/// <summary>
		/// Mirrors DTTOPTS for DrawThemeTextEx; colours are COLORREF ints, and Size has no factory
		/// here, so callers must set it to Marshal.SizeOf of this type themselves.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct ThemeTextOptions
		{
			public int Size;
			public int Flags;
			public int TextColor;
			public int BorderColor;
			public int ShadowColor;
			public int TextShadowType;
			public NativePoint ShadowOffset;
			public int BorderSize;
			public int FontPropId;
			public int ColorPropId;
			public int StateId;
			/// <summary>
			/// Marshals the bool as a 4-byte Win32 BOOL so that GlowSize and the fields after it
			/// stay at their native offsets.
			/// </summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool ApplyOverlay;
			public int GlowSize;
			public IntPtr DrawTextCallback;
			public IntPtr LParam;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct BitmapInfoHeader
		{
			public int Size;
			public int Width;
			public int Height;
			public short Planes;
			public short BitCount;
			public int Compression;
			public int SizeImage;
			public int XPelsPerMeter;
			public int YPelsPerMeter;
			public int ClrUsed;
			public int ClrImportant;  
		}

		/// <summary>
		/// Fields follow the native WINDOWPOS order: the window, the insert-after window, position,
		/// size and flags.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct NativeStateRecord {
			public IntPtr hwnd;
			public IntPtr hwndInsertAfter;
			public int x;
			public int y;
			public int cx;
			public int cy;
			public int flags;
		}

		[DllImport("DWMAPI.DLL", ExactSpelling=true, PreserveSig=false)]
		internal static extern int DwmDefWindowProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
		[DllImport("DWMAPI.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern void DwmExtendFrameIntoClientArea(IntPtr hWnd, ref Margins pMarInset);
		/// <summary>
		/// PreserveSig = true returns the HRESULT as an int, so a failure shows up as a nonzero
		/// return rather than an exception; cbAttribute should be Marshal.SizeOf(NativeRect), which
		/// is 16.
		/// </summary>
		[DllImport("DWMAPI.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern int DwmGetWindowAttribute(IntPtr hWnd, int dwAttribute, ref NativeRect pvAttribute, int cbAttribute);
		/// <summary>
		/// PreserveSig = false turns the native BOOL out-parameter into the return value, and a
		/// failing HRESULT is thrown as an exception.
		/// </summary>
		[DllImport("DWMAPI.DLL", ExactSpelling=true, PreserveSig=false)]
		internal static extern bool DwmIsCompositionEnabled();

		[DllImport("GDI32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern bool AlphaBlend(IntPtr hdcDest, int nXDest, int nYDest, int nWidthDest, int nHeightDest, IntPtr hdcSrc, int nXSrc, int nYSrc, int nWidthSrc, int nHeightSrc, BlendFunction blendFunction);
		[DllImport("GDI32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern bool BitBlt(IntPtr hdc, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, int dwRop);
		[DllImport("GDI32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern int CombineRgn(IntPtr hrgnDest, IntPtr hrgnSrc1, IntPtr hrgnSrc2, int fnCombineMode);
		/// <summary>
		/// The bitmap, DC, pen, brush and region handles created by the following functions belong
		/// to the caller. Each must be freed with DeleteObject, or with DeleteDC for DCs, once it
		/// is no longer selected into a DC.
		/// </summary>
		[DllImport("GDI32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);
		[DllImport("GDI32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr CreateCompatibleDC(IntPtr hdc);
		[DllImport("GDI32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr CreateDIBSection(IntPtr hdc, ref BitmapInfo bmi, uint Usage, IntPtr bits, IntPtr hSection, uint dwOffset);
		/// <summary>
		/// ExactSpelling stops the runtime from probing for A/W suffixes, so the wide entry point
		/// is named explicitly, and CharSet.Unicode marshals the driver string to match it. The
		/// other arguments are IntPtr so callers can pass IntPtr.Zero.
		/// </summary>
		[DllImport("GDI32.DLL", EntryPoint="CreateICW", ExactSpelling=true, PreserveSig=true, CharSet=CharSet.Unicode)]
		internal static extern IntPtr CreateInfoContext(string lpszDriver, IntPtr lpszDevice, IntPtr lpszOutput, IntPtr lpInitData);
		[DllImport("GDI32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr CreatePen(int fnPenStyle, int nWidth, int crColor);
		[DllImport("GDI32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr CreateRectRgnIndirect(ref NativeRect lprc);
		[DllImport("GDI32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr CreateSolidBrush(int crColor);
		[DllImport("GDI32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern bool DeleteDC(IntPtr hdc);
		[DllImport("GDI32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern bool DeleteObject(IntPtr hObject);
		[DllImport("GDI32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern int ExtSelectClipRgn(IntPtr hdc, IntPtr hRgn, int fnMode);
		[DllImport("GDI32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
		[DllImport("GDI32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern int SaveDC(IntPtr hdc);
		[DllImport("GDI32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern int SelectClipRgn(IntPtr hdc, IntPtr hrgn);
		/// <summary>
		/// Returns the object that was previously selected; selecting it back before deleting the
		/// new object keeps the DC from holding a freed handle.
		/// </summary>
		[DllImport("GDI32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);
		/// <summary>
		/// This overload receives the previous brush origin; the IntPtr overload below allows
		/// IntPtr.Zero when the old origin is not needed.
		/// </summary>
		[DllImport("GDI32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern bool SetBrushOrgEx(IntPtr hdc, int nXOrg, int nYOrg, ref NativePoint lppt);
		[DllImport("GDI32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern bool SetBrushOrgEx(IntPtr hdc, int nXOrg, int nYOrg, IntPtr lppt);
		[DllImport("GDI32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern int SetStretchBltMode(IntPtr hdc, int iStretchMode);
		[DllImport("GDI32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern bool StretchBlt(IntPtr DestHDC, int nXOriginDest, int nYOriginDest, int nWidthDest, int nHeightDest, IntPtr SrcHDC, int nXOriginSrc, int nYOriginSrc, int nWidthSrc, int nHeightSrc, int dwRop);
		[DllImport("GDI32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern bool TransparentBlt(IntPtr DestDC, int nPosDestX, int nPosDestY, int mWidthDest, int nHeightDest, IntPtr SrcDC, int nPosSrcX, int nPosSrcY, int nWidthSrc, int nHeightSrc, int dwTransColor);

		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern bool AnimateWindow(IntPtr hWnd, uint dwTime, uint dwFlags);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern void DisableProcessWindowsGhosting();
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern bool DrawIconEx(IntPtr hdc, int xLeft, int yTop, IntPtr hIcon, int cxWidth, int cyWidth, int istepIfAniCur, IntPtr hbrFlickerFreeDraw, int diFlags);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr GetActiveWindow();
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr GetAncestor(IntPtr hwnd, uint gaFlags);
		/// <summary>
		/// The result is negative while the key is down, because the most significant bit of the
		/// short marks the pressed state.
		/// </summary>
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern short GetAsyncKeyState(int vKey);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern bool GetClientRect(IntPtr hWnd, ref NativeRect lpRect);
		/// <summary>
		/// DCs obtained from GetDC, GetDCEx and GetWindowDC are returned with ReleaseDC rather than
		/// deleted.
		/// </summary>
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr GetDC(IntPtr hWnd);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hrgnClip, int flags);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr GetDesktopWindow();
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr GetFocus();
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr GetForegroundWindow();
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr GetParent(IntPtr hWnd);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr GetTopWindow(IntPtr hWnd);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr GetWindow(IntPtr hWnd, int uCmd);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr GetWindowDC(IntPtr hWnd);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern bool GetWindowInfo(IntPtr hwnd, ref WindowInfo pwi);
		/// <summary>
		/// Bound to the wide entry point by name because ExactSpelling disables suffix lookup; the
		/// same pattern applies to PeekMessage, PostMessage, SendMessage and SetWindowLong.
		/// </summary>
		[DllImport("USER32.DLL", EntryPoint="GetWindowLongW", ExactSpelling=true, PreserveSig=true, CharSet=CharSet.Unicode)]
		internal static extern int GetWindowLong(IntPtr hWnd, int nIndex);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern bool GetWindowRect(IntPtr hwnd, ref NativeRect lpRect);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern bool IsChild(IntPtr hWndParent, IntPtr hWnd);
		[DllImport("USER32.DLL", EntryPoint="PeekMessageW", ExactSpelling=true, PreserveSig=true, CharSet=CharSet.Unicode)]
		internal static extern bool PeekMessage(ref Message msg, IntPtr hwnd, int wMsgFilterMin, int wMsgFilterMax, int wRemoveMsg);
		[DllImport("USER32.DLL", EntryPoint="PostMessageW", ExactSpelling=true, PreserveSig=true, CharSet=CharSet.Unicode)]
		internal static extern IntPtr PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
		/// <summary>
		/// The ref overload redraws a given rectangle, while the IntPtr overload below accepts
		/// IntPtr.Zero to leave the rectangle unspecified.
		/// </summary>
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern bool RedrawWindow(IntPtr hWnd, ref NativeRect lprcUpdate, IntPtr hrgnUpdate, uint flags);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern bool RedrawWindow(IntPtr hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, uint flags);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern bool ReleaseCapture();
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
		[DllImport("USER32.DLL", EntryPoint="SendMessageW", ExactSpelling=true, PreserveSig=true, CharSet=CharSet.Unicode)]
		internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
		/// <summary>
		/// These overloads differ only in how lParam is marshaled: a raw value, a pointer to a RECT
		/// that the callee may update, or a Unicode string that is valid only for the duration of
		/// the call.
		/// </summary>
		[DllImport("USER32.DLL", EntryPoint="SendMessageW", ExactSpelling=true, PreserveSig=true, CharSet=CharSet.Unicode)]
		internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref NativeRect lParam);
		[DllImport("USER32.DLL", EntryPoint="SendMessageW", ExactSpelling=true, PreserveSig=true, CharSet=CharSet.Unicode)]
		internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, string lParam);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr SetCapture(IntPtr hWnd);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern bool SetLayeredWindowAttributes(IntPtr hwnd, int crKey, byte bAlpha, int dwFlags);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr SetParent(IntPtr hwndChild, IntPtr hwndNewParent);		
		[DllImport("USER32.DLL", EntryPoint="SetWindowLongW", ExactSpelling=true, PreserveSig=true, CharSet=CharSet.Unicode)]
		internal static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern bool ShowWindow(IntPtr hwnd, int nShow);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern bool TrackMouseEvent(ref TrackMouseEventArgs tme);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr TrackPopupMenu(IntPtr hMenu, uint uFlags, int x, int y, int nReserved, IntPtr hwnd, IntPtr prcRect);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern bool UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref NativePoint pptDst, ref NativeSize psize, IntPtr hdcSrc, ref NativePoint pptSrc, int crKey, ref BlendFunction pblend, int dwFlags);
		[DllImport("USER32.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr WindowFromPoint(NativePoint point);

		// Theming
		[DllImport("UXTHEME.DLL", ExactSpelling=true, PreserveSig=true, CharSet=CharSet.Unicode)]
		internal static extern int DrawThemeText(IntPtr hTheme, IntPtr hdc, int iPartID, int iStateID, string pszText, int iCharCount, int dwTextFlags, int dwTextFlags2, ref NativeRect pRect);
		[DllImport("UXTHEME.DLL", ExactSpelling=true, PreserveSig=true, CharSet=CharSet.Unicode)]
		internal static extern int DrawThemeTextEx(IntPtr hTheme, IntPtr hdc, int iPartId, int iStateId, string pszText, int cchText, int dwTextFlags, ref NativeRect lpRect, ref ThemeTextOptions pOptions);
		/// <summary>
		/// PreserveSig = false maps the native COLORREF out-parameter to the int return, and a
		/// failing HRESULT becomes an exception.
		/// </summary>
		[DllImport("UXTHEME.DLL", ExactSpelling=true, PreserveSig=false)]
		internal static extern int GetThemeColor(IntPtr hTheme, int iPartId, int iStateId, int iPropId);
		[DllImport("UXTHEME.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern int GetThemeSysColor(IntPtr hTheme, int iColorId);
		[DllImport("UXTHEME.DLL", ExactSpelling=true, PreserveSig=true)]
		internal static extern IntPtr GetWindowTheme(IntPtr hWnd);
		[DllImport("UXTHEME.DLL", ExactSpelling=true, PreserveSig=true, CharSet=CharSet.Unicode)]
		internal static extern IntPtr OpenThemeData(IntPtr hWnd, string pszClassList);

		/// <summary>
		/// The arithmetic shift and mask isolate bits 16-31, and the cast to short sign-extends
		/// them. For example, dw = unchecked((int)0xFFFE0003) gives 0xFFFE, which becomes -2, so
		/// packed negative values come back negative.
		/// </summary>
		internal static int HighWord(Int32 dw)
		{
			return (short)((dw >> 16)  & 0xFFFF);
		}

		/// <summary>
		/// Keeps the low 16 bits and sign-extends them through short; for dw = 0x0001FFFF the
		/// result is -1, not 65535.
		/// </summary>
		internal static int LowWord(Int32 dw)
		{
			return (short)(dw  & 0xFFFF);
		}
	}
}
