/*
 * Paints explorer-bar style theme parts (page backgrounds, page borders, page titles with an
 * expand or collapse glyph) onto a control's Graphics through the UxTheme API, and supplies
 * matching text and title colors. The constructor probes once per process whether UxTheme.dll can
 * be loaded and keeps the answer in a static field; CheckEnabled then sets _enabled only if that
 * probe succeeded, the control has a handle and a visual style is active. Each drawing method
 * returns false without drawing when disabled, so callers can paint by other means; otherwise it
 * opens the theme data lazily through EnsureOpen, borrows the Graphics' device context and
 * releases it in a finally block. Close drops the theme handle and re-reads the enabled state, and
 * the next draw reopens the data.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;
using C1.Win.C1TopicBar;

#endregion

namespace C1.Win.C1TopicBar.Util
{
	/// <summary>
	/// Provides access to Windows XP and Vista themes.
	/// </summary>
	internal class C1TopicBarXpTheme : IDisposable
	{
		#region Win32 constant values

		/// <summary>
		/// DrawText format flags; DT_TOP and DT_LEFT are zero, so they are the defaults and add no
		/// bits when OR-ed with other flags.
		/// </summary>
		internal const int DT_TOP = 0x00000000;
		internal const int DT_LEFT = 0x00000000;
		internal const int DT_CENTER = 0x00000001;
		internal const int DT_RIGHT = 0x00000002;
		internal const int DT_VCENTER = 0x00000004;
		internal const int DT_BOTTOM = 0x00000008;
		internal const int DT_WORDBREAK = 0x00000010;
		internal const int DT_SINGLELINE = 0x00000020;
		internal const int DT_EXPANDTABS = 0x00000040;
		internal const int DT_TABSTOP = 0x00000080;
		internal const int DT_NOCLIP = 0x00000100;
		internal const int DT_EXTERNALLEADING = 0x00000200;
		internal const int DT_CALCRECT = 0x00000400;
		internal const int DT_NOPREFIX = 0x00000800;
		internal const int DT_INTERNAL = 0x00001000;
		internal const int DT_EDITCONTROL = 0x00002000;
		internal const int DT_PATH_ELLIPSIS = 0x00004000;
		internal const int DT_END_ELLIPSIS = 0x00008000;
		internal const int DT_MODIFYSTRING = 0x00010000;
		internal const int DT_RTLREADING = 0x00020000;
		internal const int DT_WORD_ELLIPSIS = 0x00040000;
		internal const int DT_NOFULLWIDTHCHARBREAK = 0x00080000;
		internal const int DT_HIDEPREFIX = 0x00100000;
		internal const int DT_PREFIXONLY = 0x00200000;

		internal const int DTT_GRAYED = 0x1;           // Draw a grayed-out string

		// parts and states
		internal const int EBP_HEADERBACKGROUND = 1;
		/// <summary>
		/// Part ids for the explorer-bar theme class opened in EnsureOpen; the background, head,
		/// expand and collapse parts come in normal and special variants, picked by the special
		/// argument of the drawing methods.
		/// </summary>
		internal const int EBP_HEADERCLOSE = 2;
		internal const int EBP_HEADERPIN = 3;
		internal const int EBP_IEBARMENU = 4;

		internal const int EBP_NORMALGROUPBACKGROUND = 5;
		internal const int EBP_NORMALGROUPCOLLAPSE = 6;
		internal const int EBP_NORMALGROUPEXPAND = 7;
		internal const int EBP_NORMALGROUPHEAD = 8;

		internal const int EBP_SPECIALGROUPBACKGROUND = 9;
		internal const int EBP_SPECIALGROUPCOLLAPSE = 10;
		internal const int EBP_SPECIALGROUPEXPAND = 11;
		internal const int EBP_SPECIALGROUPHEAD = 12;


		/// <summary>
		/// State ids; DrawPageTitle passes EBCH_HOT when hover is true and EBCH_NORMAL otherwise,
		/// and the color getters do the same with hot.
		/// </summary>
		internal const int EBCH_NORMAL = 1;
		internal const int EBCH_HOT = 2;
		internal const int EBCH_PRESSED = 3;

		// border flags
		internal const int BDR_RAISEDOUTER = 0x0001;
		internal const int BDR_SUNKENOUTER = 0x0002;
		internal const int BDR_RAISEDINNER = 0x0004;
		internal const int BDR_SUNKENINNER = 0x0008;

		/// <summary>
		/// Edge values are OR-ed from the single border bits, e.g. EDGE_ETCHED = 0x2 | 0x4 = 0x6.
		/// </summary>
		internal const int BDR_OUTER = (BDR_RAISEDOUTER | BDR_SUNKENOUTER);
		internal const int BDR_INNER = (BDR_RAISEDINNER | BDR_SUNKENINNER);
		internal const int BDR_RAISED = (BDR_RAISEDOUTER | BDR_RAISEDINNER);
		internal const int BDR_SUNKEN = (BDR_SUNKENOUTER | BDR_SUNKENINNER);

		internal const int EDGE_RAISED = (BDR_RAISEDOUTER | BDR_RAISEDINNER);
		internal const int EDGE_SUNKEN = (BDR_SUNKENOUTER | BDR_SUNKENINNER);
		internal const int EDGE_ETCHED = (BDR_SUNKENOUTER | BDR_RAISEDINNER);
		internal const int EDGE_BUMP = (BDR_RAISEDOUTER | BDR_SUNKENINNER);

		internal const int BF_LEFT = 0x0001;
		internal const int BF_TOP = 0x0002;
		internal const int BF_RIGHT = 0x0004;
		internal const int BF_BOTTOM = 0x0008;

		/// <summary>
		/// 0x1 | 0x8 | 0x4 = 0xD; DrawPageBorder passes this, so the top edge is left undrawn.
		/// </summary>
		internal const int BF_LEFTBOTTOMRIGHT = (BF_LEFT | BF_BOTTOM | BF_RIGHT);

		#endregion

		#region unmanaged interface

		/// <summary>
		/// Used only by the constructor to test whether UxTheme.dll can be loaded.
		/// </summary>
		[DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern IntPtr LoadLibrary(string pszFileName);
		[DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern bool FreeLibrary(IntPtr hLibrary);

		/// <summary>
		/// A DllImport entry point is bound on its first call, so a missing UxTheme.dll surfaces
		/// only when one of these is called; the constructor's probe keeps CheckEnabled from
		/// calling IsThemeActive in that case.
		/// </summary>
		[DllImport("UxTheme.dll", CharSet = CharSet.Unicode)]
		static extern IntPtr OpenThemeData(IntPtr hwnd,
		   String pszClassList);

		[DllImport("UxTheme.dll", CharSet = CharSet.Unicode)]
		static extern IntPtr CloseThemeData(IntPtr hTheme);

		[DllImport("UxTheme.dll", CharSet = CharSet.Unicode)]
		static extern IntPtr DrawThemeBackground(IntPtr hTheme, IntPtr hdc,
			int part, int state, ref C1TopicBarWin32.RECT pRect, ref C1TopicBarWin32.RECT pClipRect);

		[DllImport("UxTheme.dll", CharSet = CharSet.Unicode)]
		static extern IntPtr DrawThemeParentBackground(IntPtr hwnd, IntPtr hdc, ref C1TopicBarWin32.RECT pRect);

		[DllImport("UxTheme.dll", CharSet = CharSet.Unicode)]
		static extern bool IsThemeBackgroundPartiallyTransparent(IntPtr hTheme,
			int part, int state);

		[DllImport("UxTheme.dll", CharSet = CharSet.Unicode)]
		static extern IntPtr GetWindowTheme(IntPtr hWnd);

		[DllImport("UxTheme.dll", CharSet = CharSet.Unicode)]
		static extern bool IsThemeActive();

		[DllImport("UxTheme.dll", CharSet = CharSet.Unicode)]
		static extern int GetThemeAppProperties();



		[DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
		static extern int DrawThemeText(IntPtr hTheme, IntPtr hDC, int iPartId, int iStateId,
			string pszText, int iCharCount, int dwTextFlag, int dwTextFlags2,
			ref C1TopicBarWin32.RECT pRect);

		[DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
		static extern		int GetThemeBackgroundContentRect(IntPtr hTheme, IntPtr hDC,
			int iPartId, int iStateId, ref C1TopicBarWin32.RECT pBoundingRect, ref C1TopicBarWin32.RECT pContentRect);

		[DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
		static extern int	DrawThemeEdge(IntPtr hTheme, IntPtr hDC, int iPartId, int iStateId,
			ref C1TopicBarWin32.RECT pBoundingRect, int iEdge, int iFlags, int zero);

		[DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
		static extern		int GetThemeColor(IntPtr hTheme, int iPartId,
			int iStateId, int iPropId, ref int ColorRef);

		/// <summary>
		/// Fills caller-supplied buffers; each length argument is the buffer's capacity in
		/// characters.
		/// </summary>
		[DllImport("uxtheme.dll", ExactSpelling = true, CharSet = CharSet.Unicode), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1401:PInvokesShouldNotBeVisible", Justification = "Unbelievable, but it's true. Everybody talks, nobody fixes.")]
		public static extern int GetCurrentThemeName(StringBuilder stringThemeName, int lengthThemeName, StringBuilder stringColorName, int lengthColorName, StringBuilder stringSizeName, int lengthSizeName);
		

		#endregion

		/// <summary>
		/// Supplies the window handle for OpenThemeData and, in DrawPageTitle, the client rectangle
		/// used as clip.
		/// </summary>
		ScrollableControl _ctl;
		/// <summary>
		/// Theme data handle; IntPtr.Zero means not open, which EnsureOpen and Close both test.
		/// </summary>
		IntPtr _hBar;
		bool _enabled;
		/// <summary>
		/// Holds a device context only between GetHdc and ReleaseHdc within one draw call.
		/// </summary>
		IntPtr _hdc = IntPtr.Zero;

		enum UxThemeDllState
		{
			Unknown,
			Present,
			Absent
		}

		/// <summary>
		/// Static, so the probe result is shared by every instance; it starts as Unknown, the
		/// enum's default value.
		/// </summary>
		static UxThemeDllState _uxThemeDllState;

		internal C1TopicBarXpTheme(ScrollableControl control)
		{
			_ctl = control;
			_enabled = false;

			switch (_uxThemeDllState)
			{
				case UxThemeDllState.Absent:
					// no need to do anything
					return;
				case UxThemeDllState.Unknown:
					// not tested for presence of UxTheme.dll
					_uxThemeDllState = UxThemeDllState.Absent;
					IntPtr hUxThemeDll = IntPtr.Zero;
					try
					{
						hUxThemeDll = LoadLibrary("UxTheme.dll");
					}
					catch
					{
					}

					if (hUxThemeDll == IntPtr.Zero)
					{
						return;
					}

					_uxThemeDllState = UxThemeDllState.Present;
					// Only presence matters, so the library is freed right after the probe.
					FreeLibrary(hUxThemeDll);

					break;
				default:
					// already known to be present
					break;
			}

			// Reached only when the DLL is known to be present, whether found just now or by an
			// earlier instance.
			CheckEnabled();
		}

		/// <summary>
		/// Clearing _ctl before Close makes the CheckEnabled call inside Close leave _enabled
		/// false.
		/// </summary>
		void IDisposable.Dispose()
		{
			_ctl = null;
			Close();
		}

		internal bool Enabled
		{
			get
			{
				return _enabled;
			}
		}

		/// <summary>
		/// Opens the theme data at most once and reuses the handle until Close resets it.
		/// </summary>
		internal void EnsureOpen()
		{
			if (_hBar == IntPtr.Zero)
				_hBar = OpenThemeData(_ctl.Handle, "EXPLORERBAR");
		}

		internal void Close()
		{
			if (_hBar != IntPtr.Zero)
			{
				CloseThemeData(_hBar);
				_hBar = IntPtr.Zero;
			}

			CheckEnabled();
		}

		/// <summary>
		/// _enabled is cleared first, so each early return leaves theming off.
		/// </summary>
		private void CheckEnabled()
		{
			_enabled = false;

			if (_uxThemeDllState == UxThemeDllState.Absent)
				return;

			if (_ctl == null || _ctl.Handle == IntPtr.Zero)
				/* too early :) */
				return;

			_enabled = IsThemeActive();

		}

		internal bool DrawPageBackground(Graphics g, Rectangle rc, Rectangle clip, bool special)
		{
			if (_enabled)
			{
				EnsureOpen();

				// draw background
				int Part = special ? EBP_SPECIALGROUPBACKGROUND : EBP_NORMALGROUPBACKGROUND;
				return DrawBackground(g, rc, clip, Part);
			}

			return false;
		}

		/// <summary>
		/// Draws the left, bottom and right edges of the page rectangle with state 0 on the page
		/// background part.
		/// </summary>
		internal bool DrawPageBorder(Graphics g, Rectangle rc, Rectangle clip, bool special)
		{
			int nPart = special ? EBP_SPECIALGROUPBACKGROUND : EBP_NORMALGROUPBACKGROUND;
			if (_enabled)
			{
				EnsureOpen();

				_hdc = g.GetHdc();

				try
				{
					C1TopicBarWin32.RECT OuterRect = new C1TopicBarWin32.RECT(rc);
					C1TopicBarWin32.RECT ClipRect = new C1TopicBarWin32.RECT(clip);
					DrawThemeEdge(_hBar, _hdc, nPart, 0, ref OuterRect, 0, BF_LEFTBOTTOMRIGHT, 0);
				}
				finally
				{
					g.ReleaseHdc(_hdc);
				}

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Uses part 0 with the whole rectangle as its own clip.
		/// </summary>
		internal bool DrawControlBackground(Graphics g, Rectangle rc)
		{
			if (_enabled)
			{
				EnsureOpen();

				return DrawBackground(g, rc, rc, 0);
			}

			return false;
		}

		/// <summary>
		/// While the device context is held, the Graphics object cannot be drawn on, so it is
		/// released in finally even if the native call throws.
		/// </summary>
		internal bool DrawBackground(Graphics g, Rectangle rc, Rectangle clip, int part)
		{
			if (_enabled)
			{
				EnsureOpen();

				_hdc = g.GetHdc();

				try
				{
					C1TopicBarWin32.RECT OuterRect = new C1TopicBarWin32.RECT(rc);
					C1TopicBarWin32.RECT ClipRect = new C1TopicBarWin32.RECT(clip);
					DrawThemeBackground(_hBar, _hdc, part, 0, ref OuterRect, ref ClipRect);
				}
				finally
				{
					g.ReleaseHdc(_hdc);
				}

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// The native call fills rgb as a Win32 COLORREF, which ColorTranslator.FromWin32 turns
		/// into a Color; when disabled the result is Color.Empty, which callers can test with
		/// IsEmpty.
		/// </summary>
		internal Color GetThemeColor(int part, int state, int prop)
		{
			if (_enabled)
			{
				EnsureOpen();
				int rgb = 0;

				GetThemeColor(_hBar, part, state, prop, ref rgb);

				return ColorTranslator.FromWin32(rgb);
			}

			return Color.Empty;

		}

		/// <summary>
		/// Three scheme names map to fixed hot and normal link colors; any other name, including
		/// the result when the name query throws, falls to the theme color lookup with the state
		/// chosen by hot.
		/// </summary>
		internal Color GetThemeLinkTextColor(bool hot)
		{
			string themeColor = GetCurrentThemeColorName();
			switch (themeColor)
			{
				case "NormalColor":
					if (hot)
					{
						return Color.FromArgb(66, 142, 255);
					}
					return Color.FromArgb(33, 93, 198);
				case "Metallic":
					if (hot)
					{
						return Color.FromArgb(126, 124, 124);
					}
					return Color.FromArgb(63, 61, 61);
				case "HomeStead":
					if (hot)
					{
						return Color.FromArgb(114, 145, 29);
					}
					return Color.FromArgb(86, 102, 45);

				default:
					return GetThemeColor(EBP_NORMALGROUPBACKGROUND, hot ? EBCH_HOT : EBCH_NORMAL, 3803);
			}
		}

		/// <summary>
		/// For NormalColor, hot is tested before special, so a hot special title gets the same
		/// color as a hot normal one; Metallic and HomeStead give hot special titles their own
		/// color.
		/// </summary>
		internal Color GetThemeTitleTextColor(bool hot, bool special)
		{
			string themeColor = GetCurrentThemeColorName();
			switch (themeColor)
			{
				case "NormalColor":
					if (hot)
					{
						return Color.FromArgb(66, 142, 255);
					}
					if (special)
					{
						return Color.White;
					}
					return Color.FromArgb(33, 93, 198);
				case "Metallic":
					if (hot)
					{
						if (special)
						{
							return Color.FromArgb(230, 230, 230);
						}
						return Color.FromArgb(126, 124, 124);
					}
					if (special)
					{
						return Color.White;
					}
					return Color.FromArgb(63, 61, 61);
				case "HomeStead":
					if (hot)
					{
						if (special)
						{
							return Color.FromArgb(224, 231, 184);
						}
						return Color.FromArgb(114, 146, 29);
					}
					if (special)
					{
						return Color.White;
					}
					return Color.FromArgb(86, 102, 45);

				default:
					return GetThemeColor(special ? EBP_SPECIALGROUPHEAD : EBP_NORMALGROUPHEAD, hot ? EBCH_HOT : EBCH_NORMAL, 3803);
			}
		}

		/// <summary>
		/// index 1 selects the gradient's left color and any other index the right one;
		/// DrawSpecialBackGround passes 1 and 2, and special does not affect the result.
		/// </summary>
		internal Color GetTitleColor(bool special, int index)
		{
			string themeColor = GetCurrentThemeColorName();
			switch (themeColor)
			{
				case "NormalColor":
					if (index == 1)
						return Color.FromArgb(0, 73, 181);
					return Color.FromArgb(41, 93, 206);
				case "Metallic":
					if (index == 1)
						return Color.FromArgb(119, 119, 146);
					return Color.FromArgb(97, 95, 117);
				case "HomeStead":
					if (index == 1)
						return Color.FromArgb(119, 140, 64);
					return Color.FromArgb(129, 152, 85);

				default:
					return GetThemeColor(EBP_NORMALGROUPHEAD, 1, 3803);
			}
		}

		/// <summary>
		/// Clips out small top-corner pieces before filling: with rc.Left 10 and width 100, columns
		/// 10 and 11 and column 109 lose their top two rows, and column 108 loses its top row; the
		/// clip stays set on g after the method returns.
		/// </summary>
		internal void DrawSpecialBackGround(Graphics g, Rectangle rc, bool special)
		{
			Region rcClip = new Region(rc);
			rcClip.Exclude(new Rectangle(rc.Left, rc.Top, 1, 2));
			rcClip.Exclude(new Rectangle(rc.Left + 1, rc.Top, 1, 2));
			rcClip.Exclude(new Rectangle(rc.Right - 1, rc.Top, 1, 2));
			rcClip.Exclude(new Rectangle(rc.Right - 2, rc.Top, 1, 1));
			g.Clip = rcClip;

			using (Brush br = new System.Drawing.Drawing2D.LinearGradientBrush(rc, GetTitleColor(special, 1), GetTitleColor(special, 2), System.Drawing.Drawing2D.LinearGradientMode.Horizontal))
			{
				g.FillRectangle(br, rc);
			}
		}

		/// <summary>
		/// For special titles the gradient is painted with GDI+ before GetHdc, because GDI+ cannot
		/// draw on g while the device context is held; normal titles instead get the themed head
		/// background inside the HDC block.
		/// </summary>
		internal bool DrawPageTitle(Graphics g, Rectangle rc, bool collapsed, bool special, bool hover, string text, Point pos)
		{
			if (_enabled)
			{
				if (NeedSpecialBackground(special))
				{
					DrawSpecialBackGround(g, rc, special);
				}

				EnsureOpen();

				_hdc = g.GetHdc();

				try
				{
					C1TopicBarWin32.RECT rcHeader = new C1TopicBarWin32.RECT(rc);
					C1TopicBarWin32.RECT clip = new C1TopicBarWin32.RECT(_ctl.ClientRectangle);

					int nPart = special ? EBP_SPECIALGROUPHEAD : EBP_NORMALGROUPHEAD;
					int nState = hover ? EBCH_HOT : EBCH_NORMAL;

					if (!NeedSpecialBackground(special))
					{
						DrawThemeBackground(_hBar, _hdc, nPart, nState, ref rcHeader, ref clip);
					}

					GetThemeBackgroundContentRect(_hBar, _hdc, nPart, nState, ref rcHeader, ref clip);

					// A collapsed page gets the EXPAND part and an expanded page the COLLAPSE
					// part.
					if (special)
					{
						nPart = collapsed ? EBP_SPECIALGROUPEXPAND : EBP_SPECIALGROUPCOLLAPSE;
					}
					else
					{
						nPart = collapsed ? EBP_NORMALGROUPEXPAND : EBP_NORMALGROUPCOLLAPSE;
					}

					// The glyph sits in a square as tall as the title at its right end: rc (0, 0,
					// 200, 25) gives (175, 0, 25, 25).
					rcHeader = new C1TopicBarWin32.RECT(new Rectangle(
						rc.Right - rc.Height,
						rc.Top,
						rc.Height, rc.Height
					));
					DrawThemeBackground(_hBar, _hdc, nPart, nState, ref rcHeader, ref rcHeader);

					return true;
				}
				finally
				{
					g.ReleaseHdc(_hdc);
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Reads the current color scheme name into a 260-character buffer; the size buffer is
		/// passed as null with length 0, and any exception, such as the DLL failing to load, yields
		/// an empty string.
		/// </summary>
		internal static string GetCurrentThemeColorName()
		{
			StringBuilder themeFile = new StringBuilder(260);
			StringBuilder color = new StringBuilder(260);
			StringBuilder size = new StringBuilder(260); ;
			try
			{
				GetCurrentThemeName(themeFile, 260, color, 260, null, 0);
				return color.ToString();
			}
			catch
			{
			}
			return "";
		}

		private bool NeedSpecialBackground(bool special)
		{
			return special;
		}
	}
}
