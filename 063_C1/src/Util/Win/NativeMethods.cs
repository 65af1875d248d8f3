/*
 * Declares P/Invoke bindings for Win32 GDI, USER, kernel, shell, OLE, print-spooler, C-runtime and
 * GDI+ functions, along with the constants, structures and delegates their signatures need. Most
 * members are direct extern bindings. A few managed helpers fill in default arguments
 * (CreateWindow, CreateRectRgnIndirect, ChangeDisplaySettings), pack values (ColorToRgb,
 * PackTenBitPair, PackWords) or guard a call (GdiPlusFontCollection.DeletePrivateFontCollection
 * checks for a process-named atom first). Structures use sequential layout, so field order sets
 * native byte offsets, and several copy to and from System.Drawing types through Set and Get.
 * Handles returned by the natives belong to the caller, who must pair each create or get with its
 * matching release.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace C1.Util.Win {

	/// <summary>
	/// Holds only static members and nested types, so it is used without an instance. Each extern
	/// runs native code directly: arguments are marshaled according to their declared types, and
	/// nothing on the managed side checks that a handle is valid or that a buffer is as large as
	/// the size passed with it.
	/// </summary>
	internal class NativeMethods
	{
		/// <summary>
		/// PathToRegion turns the path most recently closed with EndPath on this DC into a region
		/// handle. The order is BeginPath, drawing calls such as Arc or ArcTo with CloseFigure,
		/// EndPath, then this call. The returned region belongs to the caller and is freed with
		/// DeleteObject, and the conversion discards the path from the DC.
		/// </summary>
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr PathToRegion(IntPtr hdc);
		/// <summary>
		/// Arc draws only the curve and leaves the current position alone. ArcTo below also draws a
		/// line from the current position to the arc's start and moves the current position to the
		/// arc's end. Both take the bounding box first, then the start and end radial points.
		/// </summary>
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern bool Arc(IntPtr hdc, int left, int top, int right, int bottom, int xStart, int yStart, int xEnd, int yEnd);
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern bool ArcTo(IntPtr hdc, int left, int top, int right, int bottom, int xStart, int yStart, int xEnd, int yEnd);
		/// <summary>
		/// BeginPath starts recording later drawing calls into a path instead of painting them, and
		/// EndPath closes that bracket. CloseFigure, called between the two, joins the current
		/// figure's end back to its start. Drawing calls outside such a bracket paint the DC
		/// immediately.
		/// </summary>
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern bool BeginPath(IntPtr hdc);
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern bool EndPath(IntPtr hdc);
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern bool CloseFigure(IntPtr hdc);
		/// <summary>
		/// GetWindowLong reads a 32-bit window value selected by one of the negative offsets in
		/// WindowLongIndexes, such as Style (-16) or ExStyle (-20). The return type is int, so it
		/// carries only 32 bits of whatever is stored at that offset.
		/// </summary>
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern int GetWindowLong(IntPtr hWnd, int index);
		/// <summary>
		/// FindFirstFile fills findData with the first match and returns a search handle, or
		/// InvalidHandle when nothing matches or the call fails. With SetLastError=true, the cause
		/// can be read through Marshal.GetLastWin32Error. The handle is passed to FindNextFile
		/// until that returns false, and it must then be released with FindClose.
		/// </summary>
		[DllImport("kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern IntPtr FindFirstFile(string fileName, [In, Out] FindData findData);
		[DllImport("kernel32.dll")]
		public static extern bool FindClose(IntPtr handle);
		/// <summary>
		/// FindNextFile overwrites the same FindData instance on each successful call, so values
		/// from the previous match must be copied out first. Because FindData is a class, it
		/// crosses the boundary as a pointer, and [In, Out] copies the native results back into the
		/// managed object.
		/// </summary>
		[DllImport("kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern bool FindNextFile(IntPtr handle, [In, Out, MarshalAs(UnmanagedType.LPStruct)] FindData findData);
		/// <summary>
		/// FrameRect draws a one-unit border around rect with the given brush and leaves the inside
		/// unfilled. The brush is only borrowed, so the caller still deletes it.
		/// </summary>
		[DllImport("User32.dll", CharSet=CharSet.Auto)]
		public static extern int FrameRect(IntPtr hdc, ref RectL rect, IntPtr brush);
		/// <summary>
		/// GetMenuString copies at most maxCount characters, terminator included, into text, so the
		/// StringBuilder needs a capacity of at least maxCount. It returns the number of characters
		/// copied without the terminator. flags chooses whether item is a command identifier or a
		/// zero-based position.
		/// </summary>
		[DllImport("User32.dll", CharSet=CharSet.Auto)]
		public static extern int GetMenuString(IntPtr menu, uint item, StringBuilder text, int maxCount, uint flags);
		/// <summary>
		/// AnimateWindow shows or hides hWnd over time milliseconds. The flags come from
		/// AnimateWindowFlags, whose int constants need a cast to uint at the call.
		/// </summary>
		[DllImport("User32.dll", CharSet=CharSet.Auto)]
		public static extern bool AnimateWindow(IntPtr hWnd, int time, uint flags);
		/// <summary>
		/// GetKeyboardLayout returns the input-locale handle of the thread whose identifier is
		/// passed, where zero means the calling thread. The handle suits the layout argument of
		/// ToUnicodeEx.
		/// </summary>
		[DllImport("User32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr GetKeyboardLayout(IntPtr threadId);
		/// <summary>
		/// ToUnicodeEx turns a virtual key and scan code into characters, reading modifier state
		/// from keyState, a 256-byte array indexed by virtual-key code. It returns the number of
		/// characters written to buffer, 0 when the key produces none, and a negative value for a
		/// dead key. bufferSize counts characters, not bytes.
		/// </summary>
		[DllImport("User32.dll", CharSet=CharSet.Auto)]
		public static extern int ToUnicodeEx(uint virtualKey, uint scanCode, byte[] keyState, StringBuilder buffer, int bufferSize, uint flags, IntPtr layout);
		/// <summary>
		/// bitmapName is an IntPtr rather than a string, so an integer resource identifier can be
		/// passed as a pointer-sized value. The returned bitmap handle belongs to the caller and is
		/// freed with DeleteObject.
		/// </summary>
		[DllImport("User32.dll")]
		public static extern IntPtr LoadBitmap(IntPtr instance, IntPtr bitmapName);
		/// <summary>
		/// GetKeyState reports the key's state as of the last message this thread read from its
		/// queue, not the live hardware state. Bit 0x8000 of the result is set while the key is
		/// down. Bit 1 is set while a toggle key such as VirtualKeys.Capital or NumLock is on.
		/// </summary>
		[DllImport("User32.dll")]
		public static extern int GetKeyState(int virtualKey);
		/// <summary>
		/// CreateMenu returns an empty menu-bar handle. After SetMenu attaches a menu to a window,
		/// DrawMenuBar must be called to repaint the bar. A menu attached to a window is destroyed
		/// with that window, while a detached menu must be freed with DestroyMenu.
		/// </summary>
		[DllImport("User32.dll")]
		public static extern IntPtr CreateMenu();
		[DllImport("User32.dll")]
		public static extern bool SetMenu(IntPtr hWnd, IntPtr menu);
		[DllImport("User32.dll")]
		public static extern bool DrawMenuBar(IntPtr hWnd);
		[DllImport("User32.dll")]
		public static extern IntPtr GetMenu(IntPtr hWnd);
		[DllImport("User32.dll")]
		public static extern IntPtr DestroyMenu(IntPtr menu);
		/// <summary>
		/// With revert false, GetSystemMenu returns a copy of the window menu that the caller may
		/// change. With revert true, it restores the default menu and returns zero.
		/// </summary>
		[DllImport("User32.dll")]
		public static extern IntPtr GetSystemMenu(IntPtr hWnd, bool revert);
		/// <summary>
		/// The values in BorderFlags match the side bits DrawEdge accepts in flags: Left 1, Top 2,
		/// Right 4, Bottom 8. These can be ORed to draw several sides, and edge selects the raised
		/// or sunken style.
		/// </summary>
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern int DrawEdge(IntPtr hdc, ref RectL rect, uint edge, uint flags);
		/// <summary>
		/// GetSysColor returns red in the low byte, green in the next byte and blue in the third,
		/// the same layout ColorToRgb produces. The index selects the screen element, for example
		/// SystemColorIndexes.ButtonFace (15).
		/// </summary>
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern int GetSysColor(int index);
		/// <summary>
		/// FrameRgn draws the region's outline with the brush, where width is the thickness of
		/// vertical strokes and height the thickness of horizontal ones, in logical units.
		/// </summary>
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern bool FrameRgn(IntPtr hdc, IntPtr region, IntPtr brush, int width, int height);
		/// <summary>
		/// CombineRgn writes its result into destination, which must already be a valid region
		/// handle, for example one made with CreateRectRgn(0, 0, 0, 0). mode is one of
		/// RegionCombineModes. The return value gives the result's complexity, and 0 means the call
		/// failed.
		/// </summary>
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern int CombineRgn(IntPtr destination, IntPtr source1, IntPtr source2, int mode);
		/// <summary>
		/// FindAtom searches the calling process's local atom table and returns 0 when no atom has
		/// that name. GdiPlusFontCollection.IsShutDown relies on that zero.
		/// </summary>
		[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
		public static extern ushort FindAtom(string name);
		[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
		public static extern int GetCurrentProcessId();
		/// <summary>
		/// GetGuiResources returns the number of GDI or USER objects a process holds, chosen by
		/// flags. Passing the pseudo-handle from GetCurrentProcess gives the count for this
		/// process.
		/// </summary>
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern int GetGuiResources(IntPtr process, int flags);
		/// <summary>
		/// GetCurrentProcess returns a pseudo-handle that means "this process" only inside the
		/// calling process and never needs closing.
		/// </summary>
		[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr GetCurrentProcess();
		/// <summary>
		/// SaveDC pushes the DC's selected objects, clip region and modes and returns a positive
		/// level. RestoreDC with that level returns to it, and a negative savedDC counts back from
		/// the most recent save, so -1 restores the last one. Restoring an earlier level also
		/// discards every later save.
		/// </summary>
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern int SaveDC(IntPtr hdc);
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern bool RestoreDC(IntPtr hdc, int savedDC);
		/// <summary>
		/// ShowWindow takes a command from ShowWindowCommands. Its result tells whether the window
		/// was visible before the call, not whether the call succeeded.
		/// </summary>
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern bool ShowWindow(IntPtr hWnd, int command);
		/// <summary>
		/// SetWindowPos takes insertAfter as one of the WindowInsertAfter handles or a sibling
		/// window. Flag bits can make it ignore position, size or z-order, so arguments the call
		/// ignores may be zero.
		/// </summary>
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern bool SetWindowPos(IntPtr hWnd, IntPtr insertAfter, int x, int y, int cx, int cy, uint flags);
		/// <summary>
		/// IntersectClipRect shrinks the DC's clip region to its overlap with the rectangle, in
		/// logical units, while ExcludeClipRect removes the rectangle instead. Both return the
		/// complexity of the resulting region, and 0 means failure.
		/// </summary>
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern int IntersectClipRect(IntPtr hdc, int left, int top, int right, int bottom);
		/// <summary>
		/// GetClipRgn copies the DC's application-set clip region into region, which must already
		/// be a valid region handle. It returns 1 after copying, 0 when the DC has no such clip
		/// region, and -1 on failure.
		/// </summary>
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern int GetClipRgn(IntPtr hdc, IntPtr region);
		/// <summary>
		/// CreateRectRgnIndirect returns a new region handle owned by the caller, who frees it with
		/// DeleteObject unless ownership passes elsewhere, as it does with SetWindowRgn. The
		/// rectangle's right and bottom edges are not part of the region.
		/// </summary>
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr CreateRectRgnIndirect(ref RectL rect);
		/// <summary>
		/// This overload takes the rectangle by value and passes it on by reference through the
		/// overload above.
		/// </summary>
		public static IntPtr CreateRectRgnIndirect(RectL rect)
		{
			return CreateRectRgnIndirect(ref rect);
		}
		/// <summary>
		/// CreatePen takes its color in the red-low byte order that ColorToRgb produces. The
		/// returned pen must be deselected from any DC before DeleteObject can free it.
		/// </summary>
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr CreatePen(int style, int width, int color);
		/// <summary>
		/// Polygon reads count points from the array and closes the shape by joining the last point
		/// to the first. count must not exceed points.Length, because the native side reads that
		/// many entries.
		/// </summary>
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern bool Polygon(IntPtr hdc, PointL[] points, int count);
		/// <summary>
		/// DrawFocusRect draws with XOR, so a second call with the same rectangle erases the first.
		/// </summary>
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern bool DrawFocusRect(IntPtr hdc, ref RectL rect);
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern bool DrawFrameControl(IntPtr hdc, ref RectL rect, uint type, uint state);
		/// <summary>
		/// LoadLibrary returns a module handle, or IntPtr.Zero on failure. Each successful call
		/// raises the module's load count by one.
		/// </summary>
		[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr LoadLibrary(string fileName);
		/// <summary>
		/// Follows the Win32 CreateWindow form by forwarding to CreateWindowEx with an extended
		/// style of 0. Every other argument passes through unchanged, IntPtr.Zero for parent, menu
		/// or param included. A result of IntPtr.Zero means the window was not created.
		/// </summary>
		public static IntPtr CreateWindow(string className, string windowName, uint style, int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param)
		{
			return CreateWindowEx(0, className, windowName, style, x, y, width, height, parent, menu, instance, param);
		}
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr CreateWindowEx(uint exStyle, string className, string windowName, uint style, int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);
		/// <summary>
		/// DestroyWindow must be called from the thread that created the window. It also destroys
		/// the window's children and any attached menu.
		/// </summary>
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern bool DestroyWindow(IntPtr hWnd);
		[DllImport("gdi32.dll")]
		public static extern bool Ellipse(IntPtr hdc, int left, int top, int right, int bottom);
		[DllImport("gdi32.dll")]
		public static extern bool Rectangle(IntPtr hdc, int left, int top, int right, int bottom);
		/// <summary>
		/// PlayEnhMetaFile draws the metafile's picture on hdc, scaled to fit rect.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern bool PlayEnhMetaFile(IntPtr hdc, IntPtr metafile, ref RectL rect);
		/// <summary>
		/// EnumEnhMetaFile calls callback once per record, in order, passing handle-table and
		/// record pointers that the callback can hand to PlayEnhMetaFileRecord. data reaches the
		/// callback unchanged, and enumeration continues while the callback returns nonzero. The
		/// delegate must stay referenced for the whole call, because the function pointer given to
		/// native code does not keep it alive.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern bool EnumEnhMetaFile(IntPtr hdc, IntPtr metafile, EnumMetaFileProc callback, IntPtr data, ref RectL rect);
		/// <summary>
		/// PlayEnhMetaFileRecord replays a single record. Its handleTable, record and handleCount
		/// are the values the EnumEnhMetaFile callback received, so it only has meaning inside that
		/// callback.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern bool PlayEnhMetaFileRecord(IntPtr hdc, IntPtr handleTable, IntPtr record, int handleCount);
		/// <summary>
		/// SetTextColor, like SetBkColor below, returns the previous color in the same red-low
		/// layout, so the DC can be restored once drawing is done.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern int SetTextColor(IntPtr hdc, int color);
		/// <summary>
		/// BitBlt copies a width by height block from (xSource, ySource) on hdcSource to (x, y) on
		/// hdc, combining pixels by rop; RasterOperations holds uint values for it. StretchBlt
		/// below also rescales when source and destination sizes differ, following the mode set
		/// with SetStretchBltMode.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern bool BitBlt(IntPtr hdc, int x, int y, int width, int height, IntPtr hdcSource, int xSource, int ySource, uint rop);
		/// <summary>
		/// InvertRect inverts the pixels in rect, so inverting the same rectangle twice restores
		/// them.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern bool InvertRect(IntPtr hdc, ref RectL rect);
		[DllImport("gdi32.dll")]
		public static extern bool InvertRgn(IntPtr hdc, IntPtr region);
		[DllImport("gdi32.dll")]
		public static extern bool StretchBlt(IntPtr hdc, int x, int y, int width, int height, IntPtr hdcSource, int xSource, int ySource, int widthSource, int heightSource, uint rop);
		/// <summary>
		/// The SendMessage overloads differ only in how lParam is marshaled: as plain ints,
		/// pointer-sized values, a string, a struct by reference, or a class passed as a pointer.
		/// This first overload sets no CharSet, so it binds to the ANSI entry point. The
		/// CharSet.Auto overloads bind to the wide entry point on Unicode Windows.
		/// </summary>
		[DllImport("User32.dll")]
		public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
		[DllImport("USER32.DLL", CharSet=CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
		/// <summary>
		/// The string is marshaled as a pointer to a temporary null-terminated copy that lives only
		/// for the call. It suits messages that read text, such as WindowMessages.SetText; text
		/// written by the receiver is not copied back.
		/// </summary>
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, string lParam);
		/// <summary>
		/// The MessagePayload is copied to native memory and its address is passed as lParam. Any
		/// change the receiver makes is copied back into the caller's variable when SendMessage
		/// returns.
		/// </summary>
		[DllImport("USER32.DLL", CharSet=CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, ref MessagePayload lParam);
		/// <summary>
		/// MessageBuffer is a class, so it travels as a pointer to a marshaled copy of its fields.
		/// Without [In, Out], changes the receiver makes to those fields are not copied back. Its
		/// callback delegate becomes a function pointer that stays valid only while the delegate
		/// object is referenced.
		/// </summary>
		[DllImport("USER32.DLL", CharSet=CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, MessageBuffer lParam);
		/// <summary>
		/// PostMessage queues the message and returns at once. wParam and lParam must therefore not
		/// point at memory that could be freed or moved before the target window handles the
		/// message.
		/// </summary>
		[DllImport("USER32.DLL", CharSet=CharSet.Auto)]
		public static extern IntPtr PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
		/// <summary>
		/// DPtoLP converts device coordinates to logical ones in place, using the DC's current
		/// mapping. The ref parameter addresses a single NativePoint, so count is meant to be 1.
		/// </summary>
		[DllImport("Gdi32.DLL", CharSet=CharSet.Auto)]
		public static extern bool DPtoLP(IntPtr hdc, ref NativePoint points, int count);
		/// <summary>
		/// SetTextAlign returns the previous alignment flags, so they can be restored after
		/// drawing. GetTextAlign reads the flags without changing them.
		/// </summary>
		[DllImport("Gdi32.DLL", CharSet=CharSet.Auto)]
		public static extern uint GetTextAlign(IntPtr hdc);
		[DllImport("Gdi32.DLL", CharSet=CharSet.Auto)]
		public static extern uint SetTextAlign(IntPtr hdc, uint align);
		/// <summary>
		/// GetObjectType returns 0 when obj is not a valid GDI object handle; otherwise it returns
		/// a code for the object's kind.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern uint GetObjectType(IntPtr obj);
		/// <summary>
		/// A DC from GetDCEx is released with ReleaseDC for the same window. With some flags the
		/// system takes over clipRegion, and the caller must then not delete it.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr clipRegion, uint flags);
		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);
		/// <summary>
		/// LockWindowUpdate disables drawing in one window at a time. Calling it with IntPtr.Zero
		/// unlocks that window and lets the pending repaint happen.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern bool LockWindowUpdate(IntPtr hWnd);
		/// <summary>
		/// MoveToEx sets the DC's current position and writes the former position into previous.
		/// LineTo draws from the current position up to, but not including, the end point and then
		/// moves the current position there.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern bool MoveToEx(IntPtr hdc, int x, int y, ref PointL previous);
		[DllImport("gdi32.dll")]
		public static extern bool LineTo(IntPtr hdc, int x, int y);
		[DllImport("gdi32.dll")]
		public static extern int ExcludeClipRect(IntPtr hdc, int left, int top, int right, int bottom);
		/// <summary>
		/// ExtSelectClipRgn combines region with the existing clip region according to mode, while
		/// SelectClipRgn replaces the clip region. Both select a copy, so the caller still owns and
		/// deletes its handle. Passing IntPtr.Zero to SelectClipRgn removes clipping.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern int ExtSelectClipRgn(IntPtr hdc, IntPtr region, int mode);
		[DllImport("gdi32.dll")]
		public static extern int SelectClipRgn(IntPtr hdc, IntPtr region);
		[DllImport("user32.dll")]
		public static extern IntPtr GetForegroundWindow();
		/// <summary>
		/// GetWindowThreadProcessId writes the identifier of the owning process into processId and
		/// returns the identifier of the thread that created the window.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern IntPtr GetWindowThreadProcessId(IntPtr hWnd, ref int processId);
		/// <summary>
		/// WindowFromPoint takes a point in screen coordinates by value. Both overloads marshal the
		/// same two 32-bit integers, because Point and PointL each hold an x and a y int.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern IntPtr WindowFromPoint(Point point);
		[DllImport("user32.dll")]
		public static extern IntPtr WindowFromPoint(PointL point);
		[DllImport("user32.dll")]
		public static extern IntPtr GetWindow(IntPtr hWnd, uint command);
		/// <summary>
		/// GetWindowRect gives the whole window in screen coordinates. GetClientRect below gives
		/// only the client area, relative to itself, so its left and top are always 0, and
		/// RectL.Width and Height then give the client size.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern bool GetWindowRect(IntPtr hWnd, ref RectL rect);
		[DllImport("user32.dll")]
		public static extern bool GetClientRect(IntPtr hWnd, ref RectL rect);
		[DllImport("user32.dll")]
		public static extern IntPtr GetParent(IntPtr hWnd);
		[DllImport("user32.dll")]
		public static extern IntPtr GetAncestor(IntPtr hWnd, uint flags);
		[DllImport("user32.dll")]
		public static extern IntPtr GetActiveWindow();
		[DllImport("user32.dll")]
		public static extern IntPtr GetFocus();
		[DllImport("user32.dll")]
		public static extern IntPtr SetParent(IntPtr child, IntPtr newParent);
		/// <summary>
		/// ClientToScreen and ScreenToClient convert one point in place between a window's client
		/// coordinates and the screen. They are inverses, so applying one and then the other
		/// returns the original point.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern bool ClientToScreen(IntPtr hWnd, ref PointL point);
		[DllImport("user32.dll")]
		public static extern bool ScreenToClient(IntPtr hWnd, ref PointL point);
		[DllImport("user32.dll")]
		public static extern bool IsWindowVisible(IntPtr hWnd);
		[DllImport("user32.dll")]
		public static extern IntPtr GetDesktopWindow();
		/// <summary>
		/// ShellExecute returns a value greater than 32 on success and an error code of 32 or less
		/// on failure. showCommand takes a value from ShowWindowCommands.
		/// </summary>
		[DllImport("shell32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr ShellExecute(IntPtr hWnd, string operation, string file, string parameters, string directory, int showCommand);
		/// <summary>
		/// DrawText accepts -1 for count to read text up to its terminator. When format includes
		/// DrawTextFlags.CalcRect, it draws nothing and instead adjusts rect to the size the text
		/// needs.
		/// </summary>
		[DllImport("User32.dll", CharSet=CharSet.Auto)]
		public static extern bool DrawText(IntPtr hdc, string text, int count, ref RectL rect, uint format);
		/// <summary>
		/// TextOut draws count characters, normally text.Length. How (x, y) anchors the text
		/// depends on the alignment set with SetTextAlign.
		/// </summary>
		[DllImport("Gdi32.DLL", CharSet=CharSet.Auto)]
		public static extern bool TextOut(IntPtr hdc, int x, int y, string text, int count);
		/// <summary>
		/// GetTextExtentPoint32 measures the first count characters in the font selected into hdc.
		/// It writes width and height into size, which uses the two-int layout of
		/// System.Drawing.Size.
		/// </summary>
		[DllImport("Gdi32.DLL", CharSet=CharSet.Auto)]
		public static extern bool GetTextExtentPoint32(IntPtr hdc, string text, int count, ref Size size);
		/// <summary>
		/// GdiComment embeds size bytes of private data into a metafile being recorded on hdc. The
		/// IntPtr overload reads unmanaged memory, while the byte[] overload passes the managed
		/// array directly.
		/// </summary>
		[DllImport("Gdi32.DLL", CharSet=CharSet.Auto)]
		public static extern bool GdiComment(IntPtr hdc, uint size, IntPtr data);
		[DllImport("Gdi32.DLL", CharSet=CharSet.Auto)]
		public static extern bool GdiComment(IntPtr hdc, uint size, byte[] data);
		[DllImport("gdi32.dll")]
		public static extern int GetTextColor(IntPtr hdc);
		[DllImport("gdi32.dll")]
		public static extern int SetBkColor(IntPtr hdc, int color);
		[DllImport("gdi32.dll")]
		public static extern int GetBkColor(IntPtr hdc);
		/// <summary>
		/// FillRect paints rect with the brush but leaves out its right and bottom edges. The brush
		/// stays owned by the caller; a brush from CreateSolidBrush needs DeleteObject once drawing
		/// is done.
		/// </summary>
		[DllImport("user32.DLL", CharSet=CharSet.Auto)]
		public static extern int FillRect(IntPtr hdc, ref RectL rect, IntPtr brush);
		[DllImport("Gdi32.DLL", CharSet=CharSet.Auto)]
		public static extern IntPtr CreateSolidBrush(int color);
		/// <summary>
		/// GetObject writes a description of a GDI object into the buffer and returns the number of
		/// bytes written; size should be Marshal.SizeOf of the receiving type. The LogFontW
		/// overload passes a class as a pointer, with [In, Out] copying the result back. The
		/// LogFontA overload does the same through ref.
		/// </summary>
		[DllImport("Gdi32.DLL", CharSet=CharSet.Auto)]
		public static extern int GetObject(IntPtr obj, int size, IntPtr buffer);
		[DllImport("Gdi32.DLL", CharSet=CharSet.Auto)]
		public static extern int GetObject(IntPtr obj, int size, [In, Out] LogFontW logFont);
		[DllImport("Gdi32.DLL", CharSet=CharSet.Auto)]
		public static extern int GetObject(IntPtr obj, int size, ref LogFontA logFont);
		/// <summary>
		/// Both CreateFontIndirect overloads build a logical font and return a font handle owned by
		/// the caller. The LogFontW overload further down needs no ref, because a class already
		/// travels as a pointer.
		/// </summary>
		[DllImport("Gdi32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr CreateFontIndirect(ref LogFontA logFont);
		[DllImport("Gdi32.DLL", CharSet=CharSet.Auto)]
		public static extern bool PtInRegion(IntPtr region, int x, int y);
		[DllImport("Gdi32.DLL", CharSet=CharSet.Auto)]
		public static extern int GetBkMode(IntPtr hdc);
		/// <summary>
		/// SetBkMode returns the previous mode. The color set with SetBkColor is painted behind
		/// text only in opaque mode.
		/// </summary>
		[DllImport("Gdi32.DLL", CharSet=CharSet.Auto)]
		public static extern int SetBkMode(IntPtr hdc, int mode);
		/// <summary>
		/// SelectObject returns the object of the same kind that was selected before. That object
		/// should be selected back before the DC is released, and before the new object is deleted,
		/// because a GDI object still selected into a DC cannot be freed.
		/// </summary>
		[DllImport("Gdi32.DLL", CharSet=CharSet.Auto)]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr obj);
		[DllImport("Gdi32.DLL", CharSet=CharSet.Auto)]
		public static extern IntPtr GetCurrentObject(IntPtr hdc, uint objectType);
		/// <summary>
		/// These two overloads name SendMessage through EntryPoint, so they bind to the same native
		/// function as the others. They marshal a MessageInfo or CharFormat by reference, with
		/// changes copied back after the call.
		/// </summary>
		[DllImport("USER32.DLL", EntryPoint="SendMessage", CharSet=CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, ref MessageInfo lParam);
		[DllImport("USER32.DLL", EntryPoint="SendMessage", CharSet=CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, ref CharFormat lParam);
		/// <summary>
		/// Each DC obtained from GetDC must be returned with ReleaseDC for the same window, not
		/// freed with DeleteDC. A finally block keeps the pairing when drawing throws.
		/// </summary>
		[DllImport("user32.DLL", CharSet=CharSet.Auto)]
		public static extern IntPtr GetDC(IntPtr hWnd);
		[DllImport("user32.DLL", CharSet=CharSet.Auto)]
		public static extern int ReleaseDC(IntPtr hWnd, IntPtr hdc);
		/// <summary>
		/// GetTextMetrics fills metrics for the font currently selected into hdc, so the font must
		/// be selected first.
		/// </summary>
		[DllImport("Gdi32.dll", CharSet=CharSet.Auto)]
		public static extern bool GetTextMetrics(IntPtr hdc, ref TextMetric metrics);
		[DllImport("gdi32.DLL", CharSet=CharSet.Auto)]
		public static extern uint GetOutlineTextMetrics(IntPtr hdc, uint size, ref OutlineTextMetric metrics);
		/// <summary>
		/// IsValidURL returns an HRESULT. HResults.Ok (0) means the string is a valid URL, and any
		/// other value means it is not.
		/// </summary>
		[DllImport("Urlmon.dll", CharSet=CharSet.Auto)]
		public static extern int IsValidURL(IntPtr bindContext, string url, uint reserved);
		/// <summary>
		/// With a null fileName, CopyEnhMetaFile returns a memory-based copy. In either case the
		/// new handle is separate from metafile and needs its own DeleteEnhMetaFile.
		/// </summary>
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr CopyEnhMetaFile(IntPtr metafile, string fileName);
		/// <summary>
		/// SetWindowLong writes a value at an offset from WindowLongIndexes and returns the value
		/// that was there before. The int, IntPtr and WndProc overloads differ only in how the new
		/// value is marshaled.
		/// </summary>
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern int SetWindowLong(IntPtr hWnd, int index, int value);
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr SetWindowLong(IntPtr hWnd, int index, IntPtr value);
		/// <summary>
		/// When a WndProc delegate is installed at WindowLongIndexes.WndProc (-4), the window
		/// receives a function pointer that stays callable only while the delegate object is
		/// referenced from managed code. The returned previous pointer is what CallWindowProc needs
		/// to pass on unhandled messages.
		/// </summary>
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr SetWindowLong(IntPtr hWnd, int index, WndProc value);
		/// <summary>
		/// After SetWindowRgn succeeds, the system owns region, so the caller must not use or
		/// delete it afterwards. Passing IntPtr.Zero removes the window region.
		/// </summary>
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern int SetWindowRgn(IntPtr hWnd, IntPtr region, bool redraw);
		/// <summary>
		/// CallWindowProc forwards a message to the procedure pointer that SetWindowLong returned
		/// when a replacement was installed. This lets the replacement pass on the messages it does
		/// not handle.
		/// </summary>
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern int CallWindowProc(IntPtr previous, IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
		/// <summary>
		/// CreateILockBytesOnHGlobal returns an HRESULT and writes an ILockBytes pointer into
		/// lockBytes; with global set to IntPtr.Zero, it allocates new memory. That pointer is the
		/// lockBytes input of StgCreateDocfileOnILockBytes, which writes a storage pointer the same
		/// way, so the two run in that order.
		/// </summary>
		[DllImport("ole32.dll", CharSet=CharSet.Auto)]
		public static extern int CreateILockBytesOnHGlobal(IntPtr global, bool deleteOnRelease, ref IntPtr lockBytes);
		[DllImport("ole32.dll", CharSet=CharSet.Auto)]
		public static extern int StgCreateDocfileOnILockBytes(IntPtr lockBytes, uint mode, uint reserved, ref IntPtr storage);
		/// <summary>
		/// DragAcceptFiles(hWnd, true) makes the window receive WindowMessages.DropFiles (563) when
		/// files are dropped on it, and false turns that off.
		/// </summary>
		[DllImport("shell32.dll", CharSet=CharSet.Auto)]
		public static extern void DragAcceptFiles(IntPtr hWnd, bool accept);
		/// <summary>
		/// ScrollWindowEx shifts the client contents by dx and dy. scroll limits the area that
		/// moves, clip limits where pixels may land, and update receives the bounds of the area the
		/// move uncovers.
		/// </summary>
		[DllImport("User32.dll")]
		public static extern int ScrollWindowEx(IntPtr hWnd, int dx, int dy, ref RectL scroll, ref RectL clip, IntPtr updateRegion, ref RectL update, int flags);
		/// <summary>
		/// SetROP2 sets how pens and brush interiors combine with existing pixels and returns the
		/// previous mode, so it can be restored.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern int SetROP2(IntPtr hdc, int mode);
		[DllImport("gdi32.dll")]
		public static extern bool FillRgn(IntPtr hdc, IntPtr region, IntPtr brush);
		/// <summary>
		/// AddFontMemResourceEx installs fonts from length bytes at font for this process only and
		/// writes the number installed into fontCount. The returned handle is what
		/// RemoveFontMemResourceEx takes, and IntPtr.Zero means failure.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern IntPtr AddFontMemResourceEx(IntPtr font, int length, IntPtr reserved, ref int fontCount);
		[DllImport("gdi32.dll")]
		public static extern bool RemoveFontMemResourceEx(IntPtr handle);
		/// <summary>
		/// AddFontResource registers the fonts in a file and returns how many were added, or 0 on
		/// failure. Each call is balanced by RemoveFontResource with the same file name.
		/// </summary>
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern int AddFontResource(string fileName);
		[DllImport("gdi32.dll")]
		public static extern bool RemoveFontResource(string fileName);
		/// <summary>
		/// Exposes a ref DevMode signature but hands the reference on by value to
		/// ChangeDisplaySettingsByRecord. Because DevMode is a class, the private binding marshals
		/// it as a pointer to its fields, whereas a ref class parameter would become a pointer to a
		/// pointer. A null devMode is passed as a null pointer.
		/// </summary>
		public static int ChangeDisplaySettings(ref DevMode devMode, uint flags)
		{
			return ChangeDisplaySettingsByRecord(devMode, flags);
		}
		/// <summary>
		/// Binds the native ChangeDisplaySettings under a private name so the public wrapper above
		/// can keep its own signature. The DevMode parameter has no [Out], so any changes made on
		/// the native side are not copied back.
		/// </summary>
		[DllImport("user32.dll", EntryPoint="ChangeDisplaySettings", CharSet=CharSet.Auto)]
		private static extern int ChangeDisplaySettingsByRecord(DevMode devMode, uint flags);
		/// <summary>
		/// CreateCompatibleDC makes a memory DC that matches hdc, or the screen when hdc is
		/// IntPtr.Zero. It is freed with DeleteDC, and bitmaps selected into it must be deselected
		/// before they are deleted.
		/// </summary>
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr CreateCompatibleDC(IntPtr hdc);
		/// <summary>
		/// UpdateLayeredWindow works only on a window with ExtendedWindowStyles.Layered.
		/// destination and size give the new screen position and extent, hdcSource and source give
		/// the pixels to show, and blend controls constant or per-pixel alpha.
		/// </summary>
		[DllImport("User32.dll", CharSet=CharSet.Auto)]
		public static extern bool UpdateLayeredWindow(IntPtr hWnd, IntPtr hdcDestination, ref PointL destination, ref PointOffset size, IntPtr hdcSource, ref PointL source, int colorKey, ref BlendFunction blend, int flags);
		/// <summary>
		/// Before this overload reads into metrics, cbSize must hold the marshaled size of
		/// NonClientMetrics. The integer overload below covers actions whose argument fits in plain
		/// ints.
		/// </summary>
		[DllImport("User32.dll", CharSet=CharSet.Auto)]
		public static extern bool SystemParametersInfo(uint action, uint param, ref NonClientMetrics metrics, uint winIni);
		[DllImport("User32.dll")]
		public static extern bool SystemParametersInfo(int action, int param, int value, int winIni);
		/// <summary>
		/// SetStretchBltMode returns the previous mode. The mode affects how StretchBlt and
		/// StretchDIBits merge or drop pixels when they shrink an image.
		/// </summary>
		[DllImport("GDI32.DLL")]
		public static extern int SetStretchBltMode(IntPtr hdc, int mode);
		/// <summary>
		/// StretchDIBits draws a device-independent bitmap whose header is at bitmapInfo and whose
		/// pixel bytes are at bits. Unlike BitBlt and StretchBlt, it takes rop as an int, so uint
		/// values from RasterOperations need a cast here.
		/// </summary>
		[DllImport("GDI32.DLL")]
		public static extern int StretchDIBits(IntPtr hdc, int xDest, int yDest, int widthDest, int heightDest, int xSource, int ySource, int widthSource, int heightSource, IntPtr bits, IntPtr bitmapInfo, uint usage, int rop);
		/// <summary>
		/// AssocQueryString writes at most outputLength characters into output and updates
		/// outputLength with the number of characters needed. A first call with a null output
		/// returns that length, so a second call can pass a StringBuilder large enough.
		/// </summary>
		[DllImport("shlwapi.dll", CharSet=CharSet.Auto)]
		public static extern uint AssocQueryString(int flags, int str, string association, string extra, StringBuilder output, ref uint outputLength);
		/// <summary>
		/// DeviceCapabilities with output set to IntPtr.Zero returns how many entries the
		/// capability has, so the caller can allocate output for a second call. -1 means failure.
		/// </summary>
		[DllImport("winspool.drv", CharSet=CharSet.Auto)]
		public static extern int DeviceCapabilities(string device, string port, int capability, IntPtr output, IntPtr devMode);
		/// <summary>
		/// OpenPrinter writes a printer handle into printer on success. GetPrinter and
		/// DocumentProperties below take that handle, and every opened handle is released with
		/// ClosePrinter.
		/// </summary>
		[DllImport("winspool.drv", CharSet=CharSet.Auto)]
		public static extern bool OpenPrinter(string printerName, ref IntPtr printer, IntPtr defaults);
		[DllImport("winspool.drv", CharSet=CharSet.Auto)]
		public static extern bool ClosePrinter(IntPtr printer);
		/// <summary>
		/// GetPrinter follows a size-query pattern. Given too small a buffer, it fails and writes
		/// the required byte count into needed; the caller then allocates that many bytes and calls
		/// again with the same level.
		/// </summary>
		[DllImport("winspool.drv", CharSet=CharSet.Auto)]
		public static extern bool GetPrinter(IntPtr printer, int level, IntPtr buffer, int bufferSize, ref int needed);
		/// <summary>
		/// DocumentProperties with mode 0 returns the number of bytes a DEVMODE buffer needs for
		/// deviceName. With output and input buffers and mode flags, it reads or merges printer
		/// settings.
		/// </summary>
		[DllImport("winspool.drv", CharSet=CharSet.Auto)]
		public static extern int DocumentProperties(IntPtr hWnd, IntPtr printer, string deviceName, IntPtr output, IntPtr input, int mode);
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr DeleteDC(IntPtr hdc);
		/// <summary>
		/// CreateIC returns an information context that can be queried, for example with
		/// GetDeviceCaps, but not drawn on. Like a memory DC, it is freed with DeleteDC.
		/// </summary>
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr CreateIC(string driver, string device, IntPtr output, IntPtr devMode);
		/// <summary>
		/// GetDeviceCaps returns one integer capability of the DC's device, chosen by index, such
		/// as a resolution or the pixels per logical inch.
		/// </summary>
		[DllImport("Gdi32.DLL", CharSet=CharSet.Auto)]
		public static extern int GetDeviceCaps(IntPtr hdc, int index);
		[DllImport("gdi32.dll")]
		public static extern bool DeleteEnhMetaFile(IntPtr metafile);
		/// <summary>
		/// With a null buffer, GetEnhMetaFileBits returns the metafile's size in bytes, so the
		/// caller can size a byte array and call again to copy the data. The IntPtr overload writes
		/// into unmanaged memory instead.
		/// </summary>
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern uint GetEnhMetaFileBits(IntPtr metafile, uint size, byte[] buffer);
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern uint GetEnhMetaFileBits(IntPtr metafile, uint size, IntPtr buffer);
		/// <summary>
		/// SetEnhMetaFileBits builds a new enhanced metafile from size bytes of data and returns
		/// its handle, which needs DeleteEnhMetaFile. The byte array is not needed after the call
		/// returns.
		/// </summary>
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr SetEnhMetaFileBits(uint size, byte[] data);
		[DllImport("gdi32.dll")]
		public static extern bool DeleteMetaFile(IntPtr metafile);
		/// <summary>
		/// GetMetaFileBitsEx and SetMetaFileBitsEx follow the same query-then-copy pattern for
		/// Windows-format metafiles, whose handles are freed with DeleteMetaFile.
		/// </summary>
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern uint GetMetaFileBitsEx(IntPtr metafile, uint size, byte[] buffer);
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern uint GetMetaFileBitsEx(IntPtr metafile, uint size, IntPtr buffer);
		[DllImport("gdi32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr SetMetaFileBitsEx(uint size, byte[] data);
		/// <summary>
		/// _controlfp from the C runtime sets the bits selected by mask in the calling thread's
		/// floating-point control word to those bits of newValue, and returns the resulting word.
		/// It is private and reached only through DisableFloatExceptions.
		/// </summary>
		[DllImport("msvcrt.dll")]
		private static extern int _controlfp(int newValue, int mask);
		/// <summary>
		/// DeleteObject frees a pen, brush, font, bitmap, region or palette handle. It fails for an
		/// object that is still selected into a DC.
		/// </summary>
		[DllImport("Gdi32.DLL", CharSet=CharSet.Auto)]
		public static extern IntPtr DeleteObject(IntPtr obj);
		[DllImport("Gdi32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr CreateFontIndirect(LogFontW logFont);
		/// <summary>
		/// With length 0, GetLocaleInfo returns how many characters the value needs, terminator
		/// included, so a second call can pass a StringBuilder of that capacity. A return of 0
		/// means failure.
		/// </summary>
		[DllImport("Kernel32.dll", CharSet=CharSet.Auto)]
		public static extern int GetLocaleInfo(uint locale, uint type, StringBuilder data, int length);
		/// <summary>
		/// EnumPrinters uses the same size-query pattern as GetPrinter: a first call with a small
		/// or empty buffer reports the bytes required in needed. A successful call reports in
		/// returned how many entries of the chosen level the buffer holds.
		/// </summary>
		[DllImport("winspool.drv", CharSet=CharSet.Auto)]
		public static extern bool EnumPrinters(int flags, string name, int level, IntPtr buffer, int bufferSize, out int needed, out int returned);
		/// <summary>
		/// For functions declared with SetLastError=true, such as FindFirstFile, the marshaler
		/// saves the error code right after the call, and Marshal.GetLastWin32Error returns that
		/// saved value. This binding instead reads the thread's current value at the moment it is
		/// called.
		/// </summary>
		[DllImport("Kernel32.dll")]
		public static extern uint GetLastError();

		/// <summary>
		/// Passes the marshaled size of OutlineTextMetric as the buffer length, so only the
		/// fixed-size part is requested. The native return value is not inspected, and the method
		/// returns true in every case. Afterwards, metrics holds whatever GDI wrote into the copy
		/// that came back through ref.
		/// </summary>
		public static bool FillOutlineTextMetrics(IntPtr hdc, ref OutlineTextMetric metrics)
		{
			GetOutlineTextMetrics(hdc, (uint)Marshal.SizeOf(metrics), ref metrics);
			return true;
		}

		/// <summary>
		/// Packs red into bits 0–7, green into 8–15 and blue into 16–23, the byte order that
		/// CreatePen, CreateSolidBrush and SetTextColor expect; alpha is dropped. For example, R
		/// 255, G 128, B 0 gives 255 | 32768 = 33023, which is 0x0080FF.
		/// </summary>
		public static int ColorToRgb(Color color)
		{
			return color.R | color.G << 8 | color.B << 16;
		}

		/// <summary>
		/// Truncates both inputs to 16 bits, shifts high left by 10 and ORs in low. For example,
		/// low 0 and high 2 give 2 &lt;&lt; 10 = 2048, the value RecordCodes.PackedPrimary holds.
		/// The two parts stay apart only while low is below 1024, since a larger low overlaps the
		/// shifted high bits.
		/// </summary>
		public static uint PackTenBitPair(uint low, uint high)
		{
			return (uint)(ushort)high << 10 | (ushort)low;
		}

		/// <summary>
		/// Places the low 16 bits of high in the upper half and the low 16 bits of low in the lower
		/// half, so the result always fits in a uint. For example, low 5 and high 3 give 3 × 65536
		/// + 5 = 196613, and low 2048 with high 0 gives 2048.
		/// </summary>
		public static uint PackWords(uint low, uint high)
		{
			return (uint)(ushort)high << 16 | (ushort)low;
		}

		/// <summary>
		/// Applies a fixed new value and mask through _controlfp, so only the masked bits of the
		/// calling thread's floating-point control word change. The returned word is discarded.
		/// </summary>
		internal static void DisableFloatExceptions()
		{
			_controlfp(524319, 16);
		}

		/// <summary>
		/// Equals the value that Win32 functions such as FindFirstFile return on failure. It is
		/// static readonly rather than const because IntPtr cannot be a compile-time constant.
		/// </summary>
		public static readonly IntPtr InvalidHandle = (IntPtr)(-1);

		public class MiscConstants
		{
			/// <summary>
			/// Equals WindowMessages.User (1024) plus 256, so it falls in the private message range
			/// that starts at User.
			/// </summary>
			public const uint CustomMessage = 1280u;
		}

		//=============================================================================
		// WIN32 API Structures and Constants
		//=============================================================================

		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto), BestFitMapping(false)]
		public class FindData
		{
			/// <summary>
			/// Matches the native find-data record field for field, with each FILETIME split into a
			/// low int and a high int. CharSet.Auto makes the strings two-byte characters on
			/// Unicode Windows. BestFitMapping(false) matters only when strings are converted to
			/// ANSI, where it stops unmappable characters from being replaced by look-alikes.
			/// </summary>
			public int		nFileAttributes;
			public int		ftCreationTime_dwLowDateTime;
			public int		ftCreationTime_dwHighDateTime;
			public int		ftLastAccessTime_dwLowDateTime;
			public int		ftLastAccessTime_dwHighDateTime;
			public int		ftLastWriteTime_dwLowDateTime;
			public int		ftLastWriteTime_dwHighDateTime;
			/// <summary>
			/// The file size is split across two ints. The full value is ((long)(uint)nFileSizeHigh
			/// &lt;&lt; 32) | (uint)nFileSizeLow, and casting through uint keeps a low part with
			/// its top bit set from being sign-extended. For example, high 1 and low 0 give
			/// 4294967296 bytes.
			/// </summary>
			public int		nFileSizeHigh;
			public int		nFileSizeLow;
			public int		dwReserved0;
			public int		dwReserved1;
			/// <summary>
			/// ByValTStr with SizeConst 260 reserves 260 characters inline, terminator included.
			/// When reading back, the marshaler ends the managed string at the first null.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr,SizeConst=260)]
			public string	cFileName;
			[MarshalAs(UnmanagedType.ByValTStr,SizeConst=14)]
			public string	cAlternateFileName;
		}

		/// <summary>
		/// NativePoint, NativeSize and PointOffset are two-int structs whose Set and Get copy to
		/// and from System.Drawing values. Because they are value types, Set changes the variable
		/// it is called on; called on a copy, such as a value returned by a property, the change is
		/// lost.
		/// </summary>
		public struct NativePoint
		{
			public int x;
			public int y;

			public void Set(Point p) {
				this.x = p.X;
				this.y = p.Y;
			}

			public void Get(ref Point p) {
				p.X = this.x;
				p.Y = this.y;
			}
		}

		/// <summary>
		/// cx and cy correspond to System.Drawing.Size.Width and Height. Set and Get copy both
		/// fields in one direction or the other.
		/// </summary>
		public struct NativeSize
		{ 
			public int cx;
			public int cy;

			public void Set(Size sz)
			{
				this.cx = sz.Width;
				this.cy = sz.Height;
			}
			
			public void Get(ref Size sz)
			{
				sz.Width = this.cx;
				sz.Height = this.cy;
			}
		}
		
		/// <summary>
		/// PointOffset has only Set, so values are read back from x and y directly.
		/// UpdateLayeredWindow takes it as its size argument.
		/// </summary>
		public struct PointOffset
		{
			public int x;
			public int y;

			public void Set(Point p) 
			{
				this.x = p.X;
				this.y = p.Y;
			}
		}

		/// <summary>
		/// PointL is the point type most externs here take by reference. Set(PointL) copies another
		/// PointL field by field, which OutlineTextMetric.Set uses for its nested points.
		/// </summary>
		public struct PointL 
		{
			public int x;
			public int y;

			public void Set(Point point) 
			{
				x = point.X;
				y = point.Y;
			}
			public void Set(PointL point) 
			{
				x = point.x;
				y = point.y;
			}
			public void Get(ref Point point)
			{
				point.X = x;
				point.Y = y;
			}
		}

		/// <summary>
		/// NativeRectangle stores edges, not a size. Set turns a Rectangle's X, Y, Width and Height
		/// into left, top, right and bottom, and Get turns them back by subtracting. A Rectangle at
		/// (10, 20) sized 30 × 40 gives left 10, top 20, right 40 and bottom 60, and Get returns
		/// the same rectangle.
		/// </summary>
		public struct NativeRectangle
		{
			public int left;
			public int top;
			public int right;
			public int bottom;

			public void Set(System.Drawing.Rectangle p)
			{
				this.left = p.Left;
				this.top = p.Top;
				this.right = p.Right;
				this.bottom = p.Bottom;
			}

			public void Get(ref System.Drawing.Rectangle p)
			{
				p.X = this.left;
				p.Y = this.top;
				p.Width = this.right - this.left;
				p.Height = this.bottom - this.top;
			}

			/// <summary>
			/// Returns a new Rectangle filled by the ref overload above, for callers that want a
			/// return value instead of a ref argument.
			/// </summary>
			public System.Drawing.Rectangle Get()
			{ 
				System.Drawing.Rectangle p = new System.Drawing.Rectangle();
				Get(ref p);
				return p;
			}
		}

		/// <summary>
		/// RectL has the same four-edge layout as NativeRectangle and adds constructors, size
		/// properties and in-place adjustment; most externs here take it by reference. Width and
		/// Height are computed from the edges, so they turn negative when right lies left of left
		/// or bottom lies above top.
		/// </summary>
		public struct RectL
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
			
			public RectL(System.Drawing.Rectangle r)
			{
				left = r.Left;
				top = r.Top;
				right = r.Right;
				bottom = r.Bottom;
			}

			/// <summary>
			/// Takes a position and a size, unlike the Rectangle constructor above, which copies
			/// edges. RectL(5, 5, 10, 20) gives left 5, top 5, right 15 and bottom 25.
			/// </summary>
			public RectL(int x, int y, int width, int height)
			{
				left = x;
				top = y;
				right = left + width;
				bottom = top + height;
			}

			public int Width
			{
				get { return right - left; }
			}

			public int Height
			{
				get { return bottom - top; }
			}

			public void Set(System.Drawing.Rectangle p)
			{
				this.left = p.Left;
				this.top = p.Top;
				this.right = p.Right;
				this.bottom = p.Bottom;
			}
			
			public void Set(RectL p)
			{
				this.left = p.left;
				this.top = p.top;
				this.right = p.right;
				this.bottom = p.bottom;
			}
			
			public void Get(ref System.Drawing.Rectangle p)
			{
				p.X = this.left;
				p.Y = this.top;
				p.Width = this.right - this.left;
				p.Height = this.bottom - this.top;
			}
					
			/// <summary>
			/// Moves each edge outward, so width grows by twice horzSize and height by twice
			/// vertSize, and negative values shrink the rectangle. A rectangle 20 wide becomes 26
			/// wide after Grow(3, 0), with left moving 3 to the left and right 3 to the right.
			/// </summary>
			public void Grow(int horzSize, int vertSize)
			{
				left -= horzSize;
				top -= vertSize;
				right += horzSize;
				bottom += vertSize;
			}

			/// <summary>
			/// Shifts all four edges by the same offsets, so Width and Height do not change.
			/// </summary>
			public void Move(int x, int y)
			{
				left += x;
				top += y;
				right += x;
				bottom += y;
			}

			/// <summary>
			/// Builds a Rectangle from left, top and the computed Width and Height, undoing
			/// Set(Rectangle).
			/// </summary>
			public System.Drawing.Rectangle ToRectangle()
			{
				return new System.Drawing.Rectangle(left, top, Width, Height);
			}

			/// <summary>
			/// Gives the same result as the RectL(Rectangle) constructor: it starts from an
			/// all-zero RectL and overwrites every field through Set.
			/// </summary>
			public static RectL FromRectangle(System.Drawing.Rectangle r)
			{
				RectL t = new RectL();
				t.Set(r);
				return t;
			}
		}

		/// <summary>
		/// Ten one-byte classification values, stored inline in OutlineTextMetric, ExtLogFont and
		/// ExtLogFontW. Set copies all ten bytes from another Panose.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct Panose
		{
			public byte bFamilyType;
			public byte bSerifStyle;
			public byte bWeight;
			public byte bProportion;
			public byte bContrast;
			public byte bStrokeVariation;
			public byte bArmStyle;
			public byte bLetterform;
			public byte bMidline;
			public byte bXHeight;
			public void Set(Panose value)
			{
				this.bFamilyType = value.bFamilyType;
				this.bSerifStyle = value.bSerifStyle;
				this.bWeight = value.bWeight;
				this.bProportion = value.bProportion;
				this.bContrast = value.bContrast;
				this.bStrokeVariation = value.bStrokeVariation;
				this.bArmStyle = value.bArmStyle;
				this.bLetterform = value.bLetterform;
				this.bMidline = value.bMidline;
				this.bXHeight = value.bXHeight;
			}
		}

		/// <summary>
		/// The sequential layout must match the native text-metric record exactly, because
		/// GetTextMetrics and GetOutlineTextMetrics write into the marshaled copy by offset. Under
		/// CharSet.Auto, the four char fields are two bytes each on Unicode Windows, so the
		/// struct's size follows the platform's character width.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct TextMetric 
		{
			public int tmHeight; 
			public int tmAscent; 
			public int tmDescent; 
			public int tmInternalLeading; 
			public int tmExternalLeading; 
			public int tmAveCharWidth; 
			public int tmMaxCharWidth; 
			public int tmWeight; 
			public int tmOverhang; 
			public int tmDigitizedAspectX; 
			public int tmDigitizedAspectY;
			public char tmFirstChar;
			public char tmLastChar;
			public char tmDefaultChar;
			public char tmBreakChar; 
			public byte tmItalic; 
			public byte tmUnderlined; 
			public byte tmStruckOut; 
			public byte tmPitchAndFamily;
			public byte tmCharSet;
			/// <summary>
			/// Copies every field from value. OutlineTextMetric.Set calls it on its nested
			/// otmTextMetrics field, which works in place because a field access is a variable, not
			/// a copy.
			/// </summary>
			public void Set(TextMetric value)
			{ 
				this.tmHeight = value.tmHeight; 
				this.tmAscent = value.tmAscent; 
				this.tmDescent = value.tmDescent; 
				this.tmInternalLeading = value.tmInternalLeading; 
				this.tmExternalLeading = value.tmExternalLeading; 
				this.tmAveCharWidth = value.tmAveCharWidth; 
				this.tmMaxCharWidth = value.tmMaxCharWidth; 
				this.tmWeight = value.tmWeight; 
				this.tmOverhang = value.tmOverhang; 
				this.tmDigitizedAspectX = value.tmDigitizedAspectX; 
				this.tmDigitizedAspectY = value.tmDigitizedAspectY; 
				this.tmFirstChar = value.tmFirstChar; 
				this.tmLastChar = value.tmLastChar; 
				this.tmDefaultChar = value.tmDefaultChar; 
				this.tmBreakChar = value.tmBreakChar; 
				this.tmItalic = value.tmItalic; 
				this.tmUnderlined = value.tmUnderlined; 
				this.tmStruckOut = value.tmStruckOut; 
				this.tmPitchAndFamily = value.tmPitchAndFamily; 
				this.tmCharSet = value.tmCharSet; 
			} 
		} 

		// OUTLINETEXTMETRIC
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct OutlineTextMetric
		{
			/// <summary>
			/// OutlineTextMetric embeds TextMetric, Panose, RectL and PointL by value, so its
			/// layout depends on theirs staying as they are. FillOutlineTextMetrics passes
			/// Marshal.SizeOf of this struct as the buffer size.
			/// </summary>
			public uint			otmSize;
			public TextMetric	otmTextMetrics;
			public byte			otmFiller;
			public Panose		otmPanoseNumber;
			public uint			otmfsSelection;
			public uint			otmfsType;
			public int			otmsCharSlopeRise;
			public int			otmsCharSlopeRun;
			public int			otmItalicAngle;
			public uint			otmEMSquare;
			public int			otmAscent;
			public int			otmDescent;
			public uint			otmLineGap;
			public uint			otmsCapEmHeight;
			public uint			otmsXHeight;
			public RectL		otmrcFontBox;
			public int			otmMacAscent;
			public int			otmMacDescent;
			public uint			otmMacLineGap;
			public uint			otmusMinimumPPEM;
			public PointL		otmptSubscriptSize;
			public PointL		otmptSubscriptOffset;
			public PointL		otmptSuperscriptSize;
			public PointL		otmptSuperscriptOffset;
			public uint			otmsStrikeoutSize;
			public int			otmsStrikeoutPosition;
			public int			otmsUnderscoreSize;
			public int			otmsUnderscorePosition;
			/// <summary>
			/// These four IntPtr fields take four bytes in a 32-bit process and eight in a 64-bit
			/// one, which also changes the size passed as the buffer length. Set copies them as raw
			/// values without reading what they point to.
			/// </summary>
			public IntPtr		otmpFontName;
			public IntPtr		otmpFullName;
			public IntPtr		otmpStyleName;
			public IntPtr		otmpFamilyName;
			/// <summary>
			/// Copies every field from value and hands nested structs to their own Set methods, so
			/// the copy is field by field at every level.
			/// </summary>
			public void Set(OutlineTextMetric value)
			{ 
				this.otmSize = value.otmSize; 
				this.otmTextMetrics.Set(value.otmTextMetrics); 
				this.otmFiller = value.otmFiller; 
				this.otmPanoseNumber.Set(value.otmPanoseNumber); 
				this.otmfsSelection = value.otmfsSelection; 
				this.otmfsType = value.otmfsType; 
				this.otmsCharSlopeRise = value.otmsCharSlopeRise; 
				this.otmsCharSlopeRun = value.otmsCharSlopeRun; 
				this.otmItalicAngle = value.otmItalicAngle; 
				this.otmEMSquare = value.otmEMSquare; 
				this.otmAscent = value.otmAscent; 
				this.otmDescent = value.otmDescent; 
				this.otmLineGap = value.otmLineGap; 
				this.otmsCapEmHeight = value.otmsCapEmHeight; 
				this.otmsXHeight = value.otmsXHeight; 
				this.otmrcFontBox.Set(value.otmrcFontBox); 
				this.otmMacAscent = value.otmMacAscent; 
				this.otmMacDescent = value.otmMacDescent; 
				this.otmMacLineGap = value.otmMacLineGap; 
				this.otmusMinimumPPEM = value.otmusMinimumPPEM; 
				this.otmptSubscriptSize.Set(value.otmptSubscriptSize); 
				this.otmptSubscriptOffset.Set(value.otmptSubscriptOffset); 
				this.otmptSuperscriptSize.Set(value.otmptSuperscriptSize); 
				this.otmptSuperscriptOffset.Set(value.otmptSuperscriptOffset); 
				this.otmsStrikeoutSize = value.otmsStrikeoutSize; 
				this.otmsStrikeoutPosition = value.otmsStrikeoutPosition; 
				this.otmsUnderscoreSize = value.otmsUnderscoreSize; 
				this.otmsUnderscorePosition = value.otmsUnderscorePosition; 
				this.otmpFontName = value.otmpFontName; 
				this.otmpFullName = value.otmpFullName; 
				this.otmpStyleName = value.otmpStyleName; 
				this.otmpFamilyName = value.otmpFamilyName; 
			} 
		} 

		/// <summary>
		/// A class with Pack=4, so it reaches SendMessage as a pointer to a block whose fields are
		/// aligned to at most four bytes. buffer starts as IntPtr.Zero and size as 0 until the
		/// caller fills them. callback is marshaled as a function pointer, or null when unset.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=4)]
		public class MessageBuffer 
		{
			public IntPtr buffer = IntPtr.Zero;
			public uint size;
			public MessageCallback callback;
		}

		/// <summary>
		/// Single-bit values meant to be combined with | and tested with &amp;; for example, Flag1
		/// | Flag4 is 5, and (value &amp; Flag4) != 0 tests the third bit.
		/// </summary>
		public class StateFlags
		{
			public const int Flag1 = 1;
			public const int Flag2 = 2;
			public const int Flag4 = 4;
			public const int Flag16 = 16;
			public const int Flag32 = 32;
			public const int Flag128 = 128;
			public const int Flag256 = 256;
			public const int Flag2048 = 2048;
			public const int Flag4096 = 4096;
		}

		/// <summary>
		/// Several names share a value: GrowBox and Size are 4, Reduce equals MinButton (8) and
		/// Zoom equals MaxButton (9). SizeFirst (10) and SizeLast (17) bracket the eight border
		/// codes from Left to BottomRight, so one range check between them detects any border hit.
		/// </summary>
		public class HitTestCodes
		{
			public const int Error = -2;
			public const int Transparent = -1;
			public const int Nowhere = 0;
			public const int Client = 1;
			public const int Caption = 2;
			public const int SysMenu = 3;
			public const int GrowBox = 4;
			public const int Size = 4;
			public const int Menu = 5;
			public const int HScroll = 6;
			public const int VScroll = 7;
			public const int MinButton = 8;
			public const int MaxButton = 9;
			public const int Left = 10;
			public const int Right = 11;
			public const int Top = 12;
			public const int TopLeft = 13;
			public const int TopRight = 14;
			public const int Bottom = 15;
			public const int BottomLeft = 16;
			public const int BottomRight = 17;
			public const int Border = 18;
			public const int Reduce = 8;
			public const int Zoom = 9;
			public const int SizeFirst = 10;
			public const int SizeLast = 17;
		}

		/// <summary>
		/// Bit values meant to be ORed together; for example, Slide | HorizontalPositive is 262144
		/// + 1 = 262145. They are int while AnimateWindow takes uint flags, so the combined value
		/// needs a cast at the call.
		/// </summary>
		public class AnimateWindowFlags
		{
			public const int HorizontalPositive = 1;
			public const int HorizontalNegative = 2;
			public const int VerticalPositive = 4;
			public const int VerticalNegative = 8;
			public const int Center = 16;
			public const int Hide = 65536;
			public const int Activate = 131072;
			public const int Slide = 262144;
			public const int Blend = 524288;
		}

		/// <summary>
		/// Virtual-key codes that fit the int virtualKey parameter of GetKeyState. The numbering
		/// has gaps; the gap between Help (47) and LWin (91) holds the digit keys 48–57 and the
		/// letter keys 65–90, which use their ASCII codes and have no constants here.
		/// </summary>
		public class VirtualKeys
		{
			public const int LButton = 1;
			public const int RButton = 2;
			public const int Cancel = 3;
			public const int MButton = 4;
			public const int XButton1 = 5;
			public const int XButton2 = 6;
			public const int Back = 8;
			public const int Tab = 9;
			public const int Clear = 12;
			public const int Return = 13;
			public const int Shift = 16;
			public const int Control = 17;
			public const int Menu = 18;
			public const int Pause = 19;
			public const int Capital = 20;
			/// <summary>
			/// Kana, Hangeul and Hangul share 21, Hanja and Kanji share 25, and OemNecEqual shares
			/// 146 with OemFjJisho further down. A switch over these constants can use only one
			/// name from each group, because duplicate case labels are rejected.
			/// </summary>
			public const int Kana = 21;
			public const int Hangeul = 21;
			public const int Hangul = 21;
			public const int Junja = 23;
			public const int Final = 24;
			public const int Hanja = 25;
			public const int Kanji = 25;
			public const int Escape = 27;
			public const int Convert = 28;
			public const int NonConvert = 29;
			public const int Accept = 30;
			public const int ModeChange = 31;
			public const int Space = 32;
			public const int Prior = 33;
			public const int Next = 34;
			public const int End = 35;
			public const int Home = 36;
			public const int Left = 37;
			public const int Up = 38;
			public const int Right = 39;
			public const int Down = 40;
			public const int Select = 41;
			public const int Print = 42;
			public const int Execute = 43;
			public const int Snapshot = 44;
			public const int Insert = 45;
			public const int Delete = 46;
			public const int Help = 47;
			public const int LWin = 91;
			public const int RWin = 92;
			public const int Apps = 93;
			public const int Sleep = 95;
			public const int NumPad0 = 96;
			public const int NumPad1 = 97;
			public const int NumPad2 = 98;
			public const int NumPad3 = 99;
			public const int NumPad4 = 100;
			public const int NumPad5 = 101;
			public const int NumPad6 = 102;
			public const int NumPad7 = 103;
			public const int NumPad8 = 104;
			public const int NumPad9 = 105;
			public const int Multiply = 106;
			public const int Add = 107;
			public const int Separator = 108;
			public const int Subtract = 109;
			public const int Decimal = 110;
			public const int Divide = 111;
			public const int F1 = 112;
			public const int F2 = 113;
			public const int F3 = 114;
			public const int F4 = 115;
			public const int F5 = 116;
			public const int F6 = 117;
			public const int F7 = 118;
			public const int F8 = 119;
			public const int F9 = 120;
			public const int F10 = 121;
			public const int F11 = 122;
			public const int F12 = 123;
			public const int F13 = 124;
			public const int F14 = 125;
			public const int F15 = 126;
			public const int F16 = 127;
			public const int F17 = 128;
			public const int F18 = 129;
			public const int F19 = 130;
			public const int F20 = 131;
			public const int F21 = 132;
			public const int F22 = 133;
			public const int F23 = 134;
			public const int F24 = 135;
			public const int NumLock = 144;
			public const int Scroll = 145;
			public const int OemNecEqual = 146;
			public const int OemFjJisho = 146;
			public const int OemFjMasshou = 147;
			public const int OemFjTouroku = 148;
			public const int OemFjLoya = 149;
			public const int OemFjRoya = 150;
			public const int LShift = 160;
			public const int RShift = 161;
			public const int LControl = 162;
			public const int RControl = 163;
			public const int LMenu = 164;
			public const int RMenu = 165;
			public const int BrowserBack = 166;
			public const int BrowserForward = 167;
			public const int BrowserRefresh = 168;
			public const int BrowserStop = 169;
			public const int BrowserSearch = 170;
			public const int BrowserFavorites = 171;
			public const int BrowserHome = 172;
			public const int VolumeMute = 173;
			public const int VolumeDown = 174;
			public const int VolumeUp = 175;
			public const int MediaNextTrack = 176;
			public const int MediaPrevTrack = 177;
			public const int MediaStop = 178;
			public const int MediaPlayPause = 179;
			public const int LaunchMail = 180;
			public const int LaunchMediaSelect = 181;
			public const int LaunchApp1 = 182;
			public const int LaunchApp2 = 183;
			public const int Oem1 = 186;
			public const int OemPlus = 187;
			public const int OemComma = 188;
			public const int OemMinus = 189;
			public const int OemPeriod = 190;
			public const int Oem2 = 191;
			public const int Oem3 = 192;
			public const int Oem4 = 219;
			public const int Oem5 = 220;
			public const int Oem6 = 221;
			public const int Oem7 = 222;
			public const int Oem8 = 223;
			public const int OemAx = 225;
			public const int Oem102 = 226;
			public const int IcoHelp = 227;
			public const int Ico00 = 228;
			public const int ProcessKey = 229;
			public const int IcoClear = 230;
			public const int Packet = 231;
			public const int OemReset = 233;
			public const int OemJump = 234;
			public const int OemPa1 = 235;
			public const int OemPa2 = 236;
			public const int OemPa3 = 237;
			public const int OemWsCtrl = 238;
			public const int OemCuSel = 239;
			public const int OemAttn = 240;
			public const int OemFinish = 241;
			public const int OemCopy = 242;
			public const int OemAuto = 243;
			public const int OemEnlw = 244;
			public const int OemBackTab = 245;
			public const int Attn = 246;
			public const int CrSel = 247;
			public const int ExSel = 248;
			public const int ErEof = 249;
			public const int Play = 250;
			public const int Zoom = 251;
			public const int NoName = 252;
			public const int Pa1 = 253;
			public const int OemClear = 254;
		}

		public class FlagConstants
		{
			public const int Flag2048 = 2048;
		}

		public class ResourceIds
		{
			public const long Id32738 = 32738L;
			public const long Id32739 = 32739L;
			public const long Id32760 = 32760L;
		}

		/// <summary>
		/// WindowMessages.SysCommand carries one of these values in wParam. The system uses the low
		/// four bits of that value, so wParam is masked with 0xFFF0 before comparing. For example,
		/// Close is 61536, which is 0xF060.
		/// </summary>
		public class SystemCommands
		{
			public const int Size = 61440;
			public const int Move = 61456;
			public const int Minimize = 61472;
			public const int Maximize = 61488;
			public const int NextWindow = 61504;
			public const int PrevWindow = 61520;
			public const int Close = 61536;
			public const int Restore = 61728;
		}

		/// <summary>
		/// Top and Left are 0, so they only name the default and change nothing when ORed in. The
		/// other values are separate bits for DrawText's format argument, which is a uint, so a
		/// combined int needs a cast.
		/// </summary>
		public class DrawTextFlags
		{
			public const int Top = 0;
			public const int Left = 0;
			public const int Center = 1;
			public const int Right = 2;
			public const int VCenter = 4;
			public const int Bottom = 8;
			public const int WordBreak = 16;
			public const int SingleLine = 32;
			public const int ExpandTabs = 64;
			public const int TabStop = 128;
			public const int NoClip = 256;
			public const int ExternalLeading = 512;
			public const int CalcRect = 1024;
			public const int NoPrefix = 2048;
			public const int Internal = 4096;
			public const int HidePrefix = 1048576;
			public const int PrefixOnly = 2097152;
			public const int EditControl = 8192;
			public const int PathEllipsis = 16384;
			public const int EndEllipsis = 32768;
			public const int ModifyString = 65536;
			public const int RtlReading = 131072;
			public const int WordEllipsis = 262144;
		}

		/// <summary>
		/// Index values for GetSysColor. The set is sparse and holds only the elements listed here.
		/// </summary>
		public class SystemColorIndexes
		{
			public const int ButtonFace = 15;
			public const int ButtonShadow = 16;
			public const int ButtonText = 18;
			public const int ButtonHighlight = 20;
			public const int DarkShadow3D = 21;
			public const int MenuBar = 30;
			public const int Light3D = 22;
		}

		public class SingleOption
		{
			public const int Value1 = 1;
		}

		/// <summary>
		/// Mask0F00 and MaskF000 cover bits 8–11 and 12–15 (0x0F00 and 0xF000), so (value &amp;
		/// MaskF000) &gt;&gt; 12 extracts the top four bits of a 16-bit field.
		/// </summary>
		public class MaskedFlags
		{
			public const uint Bit1 = 1u;
			public const uint Bit2 = 2u;
			public const uint Bit4 = 4u;
			public const uint Bit8 = 8u;
			public const uint Bit32 = 32u;
			public const uint Mask0F00 = 3840u;
			public const uint MaskF000 = 61440u;
		}

		public class BorderFlags
		{
			public const uint Left = 1u;
			public const uint Top = 2u;
			public const uint Right = 4u;
			public const uint Bottom = 8u;
			public const uint Diagonal = 16u;
			public const uint Middle = 2048u;
		}

		public class SystemParameterIds
		{
			public const uint Id4096 = 4096u;
			public const uint Id4156 = 4156u;
			public const uint Id4139 = 4139u;
		}

		public class BinaryOptions
		{
			public const uint Value0 = 0u;
			public const uint Value1 = 1u;
		}

		public class TripleFlags
		{
			public const uint Flag1 = 1u;
			public const uint Flag2 = 2u;
			public const uint Flag4 = 4u;
		}

		public class ExtendedFlags
		{
			public const uint Flag1 = 1u;
			public const uint Flag2 = 2u;
			public const uint Flag4 = 4u;
			public const uint Flag8 = 8u;
			public const uint Flag16 = 16u;
			public const uint Flag32 = 32u;
			public const uint Flag64 = 64u;
			public const uint Flag128 = 128u;
			public const uint Flag256 = 256u;
			public const uint Flag512 = 512u;
			public const uint Flag1024 = 1024u;
			public const uint Flag32B = 32u;
			public const uint Flag512B = 512u;
			public const uint Flag8192 = 8192u;
			public const uint Flag16384 = 16384u;
		}

		/// <summary>
		/// Special insertAfter values for SetWindowPos. They are static readonly because IntPtr
		/// cannot be const, so they cannot serve as case labels or default parameter values.
		/// </summary>
		public class WindowInsertAfter
		{
			public static readonly IntPtr Top		= (IntPtr)0;
			public static readonly IntPtr Bottom	= (IntPtr)1;
			public static readonly IntPtr TopMost	= (IntPtr)(-1);
			public static readonly IntPtr NoTopMost	= (IntPtr)(-2);
		}

		public class ModeFlags
		{
			public const uint Mode0 = 0u;
			public const uint Mode1 = 1u;
			public const uint Mode2 = 2u;
			public const uint Mode4 = 4u;
			public const uint Mode8 = 8u;
			public const uint Mode16 = 16u;
			public const uint Bit30 = 1073741824u;
			public const uint Bit29 = 536870912u;
			public const uint Bit28 = 268435456u;
		}

		public class SignedCodes
		{
			public const int Code0 = 0;
			public const int Code1 = 1;
			public const int CodeMinus1 = -1;
			public const int CodeMinus2 = -2;
			public const int CodeMinus3 = -3;
			public const int CodeMinus4 = -4;
			public const int CodeMinus5 = -5;
		}

		/// <summary>
		/// Message numbers for SendMessage, PostMessage and WndProc. Some share a value, such as
		/// WinIniChange and SettingChange (26) or ImeComposition and ImeKeyLast (271). First and
		/// Last pairs bound ranges that a pair of comparisons can test.
		/// </summary>
		public class WindowMessages
		{
			public const int Null = 0;
			public const int Create = 1;
			public const int Destroy = 2;
			public const int Move = 3;
			public const int Size = 5;
			public const int Activate = 6;
			public const int SetFocus = 7;
			public const int KillFocus = 8;
			public const int Enable = 10;
			public const int SetRedraw = 11;
			public const int SetText = 12;
			public const int GetText = 13;
			public const int GetTextLength = 14;
			public const int Paint = 15;
			public const int Close = 16;
			public const int QueryEndSession = 17;
			public const int QueryOpen = 19;
			public const int EndSession = 22;
			public const int Quit = 18;
			public const int EraseBackground = 20;
			public const int SysColorChange = 21;
			public const int ShowWindow = 24;
			public const int WinIniChange = 26;
			public const int SettingChange = 26;
			public const int DevModeChange = 27;
			public const int ActivateApp = 28;
			public const int FontChange = 29;
			public const int TimeChange = 30;
			public const int CancelMode = 31;
			public const int SetCursor = 32;
			public const int MouseActivate = 33;
			public const int ChildActivate = 34;
			public const int QueueSync = 35;
			public const int GetMinMaxInfo = 36;
			public const int PaintIcon = 38;
			public const int IconEraseBackground = 39;
			public const int NextDlgCtl = 40;
			public const int SpoolerStatus = 42;
			public const int DrawItem = 43;
			public const int MeasureItem = 44;
			public const int DeleteItem = 45;
			public const int VKeyToItem = 46;
			public const int CharToItem = 47;
			public const int SetFont = 48;
			public const int GetFont = 49;
			public const int SetHotKey = 50;
			public const int GetHotKey = 51;
			public const int QueryDragIcon = 55;
			public const int CompareItem = 57;
			public const int GetObject = 61;
			public const int Compacting = 65;
			public const int CommNotify = 68;
			public const int WindowPosChanging = 70;
			public const int WindowPosChanged = 71;
			public const int Power = 72;
			public const int CopyData = 74;
			public const int CancelJournal = 75;
			public const int Notify = 78;
			public const int InputLangChangeRequest = 80;
			public const int InputLangChange = 81;
			public const int TCard = 82;
			public const int Help = 83;
			public const int UserChanged = 84;
			public const int NotifyFormat = 85;
			public const int ContextMenu = 123;
			public const int StyleChanging = 124;
			public const int StyleChanged = 125;
			public const int DisplayChange = 126;
			public const int GetIcon = 127;
			public const int SetIcon = 128;
			public const int NcCreate = 129;
			public const int NcDestroy = 130;
			public const int NcCalcSize = 131;
			public const int NcHitTest = 132;
			public const int NcPaint = 133;
			public const int NcActivate = 134;
			public const int GetDlgCode = 135;
			public const int SyncPaint = 136;
			public const int NcMouseMove = 160;
			public const int NcLButtonDown = 161;
			public const int NcLButtonUp = 162;
			public const int NcLButtonDblClk = 163;
			public const int NcRButtonDown = 164;
			public const int NcRButtonUp = 165;
			public const int NcRButtonDblClk = 166;
			public const int NcMButtonDown = 167;
			public const int NcMButtonUp = 168;
			public const int NcMButtonDblClk = 169;
			public const int NcXButtonDown = 171;
			public const int NcXButtonUp = 172;
			public const int NcXButtonDblClk = 173;
			public const int Input = 255;
			/// <summary>
			/// KeyFirst through KeyLast (256–264) span every keyboard message from KeyDown to
			/// SysDeadChar, so msg &gt;= KeyFirst &amp;&amp; msg &lt;= KeyLast identifies one.
			/// </summary>
			public const int KeyFirst = 256;
			public const int KeyDown = 256;
			public const int KeyUp = 257;
			public const int Char = 258;
			public const int DeadChar = 259;
			public const int SysKeyDown = 260;
			public const int SysKeyUp = 261;
			public const int SysChar = 262;
			public const int SysDeadChar = 263;
			public const int KeyLast = 264;
			public const int ImeStartComposition = 269;
			public const int ImeEndComposition = 270;
			public const int ImeComposition = 271;
			public const int ImeKeyLast = 271;
			public const int InitDialog = 272;
			public const int Command = 273;
			public const int SysCommand = 274;
			public const int Timer = 275;
			public const int HScroll = 276;
			public const int VScroll = 277;
			public const int InitMenu = 278;
			public const int InitMenuPopup = 279;
			public const int MenuSelect = 287;
			public const int MenuChar = 288;
			public const int EnterIdle = 289;
			public const int MenuRButtonUp = 290;
			public const int MenuDrag = 291;
			public const int MenuGetObject = 292;
			public const int UninitMenuPopup = 293;
			public const int MenuCommand = 294;
			public const int ChangeUIState = 295;
			public const int UpdateUIState = 296;
			public const int QueryUIState = 297;
			public const int CtlColorMsgBox = 306;
			public const int CtlColorEdit = 307;
			public const int CtlColorListBox = 308;
			public const int CtlColorButton = 309;
			public const int CtlColorDialog = 310;
			public const int CtlColorScrollBar = 311;
			public const int CtlColorStatic = 312;
			/// <summary>
			/// MouseFirst (512) equals MouseMove and MouseLast (525) equals XButtonDblClk, so the
			/// range covers every client-area mouse message listed. The non-client mouse messages,
			/// 160–173, fall outside it.
			/// </summary>
			public const int MouseFirst = 512;
			public const int MouseMove = 512;
			public const int LButtonDown = 513;
			public const int LButtonUp = 514;
			public const int LButtonDblClk = 515;
			public const int RButtonDown = 516;
			public const int RButtonUp = 517;
			public const int RButtonDblClk = 518;
			public const int MButtonDown = 519;
			public const int MButtonUp = 520;
			public const int MButtonDblClk = 521;
			public const int MouseWheel = 522;
			public const int XButtonDown = 523;
			public const int XButtonUp = 524;
			public const int XButtonDblClk = 525;
			public const int MouseLast = 525;
			public const int ParentNotify = 528;
			public const int EnterMenuLoop = 529;
			public const int ExitMenuLoop = 530;
			public const int NextMenu = 531;
			public const int Sizing = 532;
			public const int CaptureChanged = 533;
			public const int Moving = 534;
			public const int PowerBroadcast = 536;
			public const int DeviceChange = 537;
			public const int MdiCreate = 544;
			public const int MdiDestroy = 545;
			public const int MdiActivate = 546;
			public const int MdiRestore = 547;
			public const int MdiNext = 548;
			public const int MdiMaximize = 549;
			public const int MdiTile = 550;
			public const int MdiCascade = 551;
			public const int MdiIconArrange = 552;
			public const int MdiGetActive = 553;
			public const int MdiSetMenu = 560;
			public const int EnterSizeMove = 561;
			public const int ExitSizeMove = 562;
			public const int DropFiles = 563;
			public const int MdiRefreshMenu = 564;
			public const int ImeSetContext = 641;
			public const int ImeNotify = 642;
			public const int ImeControl = 643;
			public const int ImeCompositionFull = 644;
			public const int ImeSelect = 645;
			public const int ImeChar = 646;
			public const int ImeRequest = 648;
			public const int ImeKeyDown = 656;
			public const int ImeKeyUp = 657;
			public const int MouseHover = 673;
			public const int MouseLeave = 675;
			public const int NcMouseHover = 672;
			public const int NcMouseLeave = 674;
			public const int WtsSessionChange = 689;
			public const int Value2 = 2;
			public const int Value2B = 2;
			public const int Cut = 768;
			public const int Copy = 769;
			public const int Paste = 770;
			public const int Clear = 771;
			public const int Undo = 772;
			public const int RenderFormat = 773;
			public const int RenderAllFormats = 774;
			public const int DestroyClipboard = 775;
			public const int DrawClipboard = 776;
			public const int PaintClipboard = 777;
			public const int VScrollClipboard = 778;
			public const int SizeClipboard = 779;
			public const int AskCbFormatName = 780;
			public const int ChangeCbChain = 781;
			public const int HScrollClipboard = 782;
			public const int QueryNewPalette = 783;
			public const int PaletteIsChanging = 784;
			public const int PaletteChanged = 785;
			public const int HotKey = 786;
			public const int Print = 791;
			public const int PrintClient = 792;
			public const int AppCommand = 793;
			public const int ThemeChanged = 794;
			public const int Message795 = 795;
			public const int HandheldFirst = 856;
			public const int HandheldLast = 863;
			public const int AfxFirst = 864;
			public const int AfxLast = 895;
			public const int PenWinFirst = 896;
			public const int PenWinLast = 911;
			/// <summary>
			/// User (1024) starts the range for a window class's own messages, and App (32768)
			/// starts the range for application-wide ones. RichEditMessages and
			/// MiscConstants.CustomMessage fall above User.
			/// </summary>
			public const int App = 32768;
			public const int User = 1024;
		}

		/// <summary>
		/// Most values lie above WindowMessages.User; for example, SetCharFormat is 1092 = 1024 +
		/// 68. The SendMessage overload taking a CharFormat by reference carries the format record
		/// for SetCharFormat and GetCharFormat.
		/// </summary>
		public class RichEditMessages
		{
			public const int FormatRange = 1081;
			public const int StreamIn = 1097;
			public const int StreamOut = 1098;
			public const int SetCharFormat = 1092;
			public const int GetCharFormat = 1082;
			public const int AutoUrlDetect = 1115;
			public const int GetAutoUrlDetect = 1116;
			public const int SetOleCallback = 1094;
			public const int SetBackgroundColor = 1091;
			public const int SetTypographyOptions = 1226;
			public const int ExLimitText = 1077;
			/// <summary>
			/// SetPasswordChar (204) and SetSel (177) fall below WindowMessages.User, in the range
			/// shared with plain edit controls.
			/// </summary>
			public const int SetPasswordChar = 204;
			public const int SetSel = 177;
		}

		public class PairedModes
		{
			public const uint Mode0 = 0u;
			public const uint Mode0B = 0u;
			public const uint Mode1 = 1u;
			public const uint Mode1B = 1u;
			public const uint Mode2 = 2u;
			public const uint Mode2B = 2u;
			public const uint Mode3 = 3u;
			public const uint Mode3B = 3u;
			public const uint Mode4 = 4u;
			public const uint Mode5 = 5u;
			public const uint Mode6 = 6u;
			public const uint Mode6B = 6u;
			public const uint Mode7 = 7u;
			public const uint Mode7B = 7u;
			public const uint Mode8 = 8u;
		}

		public class OptionFlags
		{
			public const uint Flag1 = 1u;
			public const uint Flag8 = 8u;
			public const uint Flag2 = 2u;
			public const uint Flag4 = 4u;
			public const uint None = 0u;
		}

		public class RangeCodes
		{
			public const uint Code240 = 240u;
			public const uint Code241 = 241u;
			public const uint Code242 = 242u;
			public const uint Code243 = 243u;
			public const uint Code244 = 244u;
			public const uint Code245 = 245u;
			public const uint Code246 = 246u;
			public const uint Code247 = 247u;
		}

		public class LevelCodes
		{
			public const uint Level4 = 4u;
			public const uint Level3 = 3u;
			public const uint Level2 = 2u;
			public const uint Level1 = 1u;
			public const uint Level5 = 5u;
		}

		public class ShortFlags
		{
			public const uint Flag1 = 1u;
			public const uint Flag4 = 4u;
			public const uint Flag2 = 2u;
		}

		public class LayoutFlags
		{
			public const uint Flag8 = 8u;
			public const uint Flag4096 = 4096u;
			public const uint Flag32 = 32u;
			public const uint Flag4 = 4u;
			public const uint Flag16 = 16u;
			public const uint Flag2 = 2u;
			public const uint Flag64 = 64u;
			public const uint Flag128 = 128u;
			public const uint Flag1 = 1u;
		}

		public class RecordTags
		{
			public const uint Tag1 = 2290614273u;
			public const uint Tag2 = 2290614274u;
			public const uint Tag3 = 2290614275u;
			public const uint Tag4 = 2290614276u;
			public const uint Tag5 = 2290614277u;
			public const int Length = 20;
		}

		/// <summary>
		/// Raster-operation codes whose uint type matches the rop parameters of BitBlt and
		/// StretchBlt. Blackness and Whiteness fill the destination without reading the source.
		/// </summary>
		public class RasterOperations
		{
			public const uint SourceCopy = 13369376u;
			public const uint SourcePaint = 15597702u;
			public const uint SourceAnd = 8913094u;
			public const uint SourceInvert = 6684742u;
			public const uint SourceErase = 4457256u;
			public const uint NotSourceCopy = 3342344u;
			public const uint NotSourceErase = 1114278u;
			public const uint MergeCopy = 12583114u;
			public const uint MergePaint = 12255782u;
			public const uint PatternCopy = 15728673u;
			public const uint PatternPaint = 16452105u;
			public const uint PatternInvert = 5898313u;
			public const uint DestinationInvert = 5570569u;
			public const uint Blackness = 66u;
			public const uint Whiteness = 16711778u;
		}

		/// <summary>
		/// Several names are aliases: Normal equals ShowNormal, Maximize equals ShowMaximized, and
		/// Max equals ShowDefault (10), the highest command.
		/// </summary>
		public class ShowWindowCommands
		{
			public const int Hide = 0;
			public const int ShowNormal = 1;
			public const int Normal = 1;
			public const int ShowMinimized = 2;
			public const int ShowMaximized = 3;
			public const int Maximize = 3;
			public const int ShowNoActivate = 4;
			public const int Show = 5;
			public const int Minimize = 6;
			public const int ShowMinNoActive = 7;
			public const int ShowNA = 8;
			public const int Restore = 9;
			public const int ShowDefault = 10;
			public const int Max = 10;
		}

		public class SixFlags
		{
			public const uint Flag1 = 1u;
			public const uint Flag2 = 2u;
			public const uint Flag4 = 4u;
			public const uint Flag8 = 8u;
			public const uint Flag16 = 16u;
			public const uint Flag32 = 32u;
		}

		public class RelationCodes
		{
			public const uint Code1 = 1u;
			public const uint Code2 = 2u;
			public const uint Code3 = 3u;
			public const uint Code4 = 4u;
			public const uint Code5 = 5u;
		}

		public class HighBitFlag
		{
			public const uint Flag32768 = 32768u;
		}

		public class SmallFlags
		{
			public const uint Flag1 = 1u;
			public const uint Flag2 = 2u;
			public const uint None = 0u;
			public const uint Flag4 = 4u;
		}

		public class StyleBits
		{
			public const uint Flag1 = 1u;
			public const uint Flag2 = 2u;
			public const uint Flag4 = 4u;
			public const uint Flag8 = 8u;
			public const uint Flag16 = 16u;
			public const uint Flag32 = 32u;
			public const uint Bit31 = 2147483648u;
			public const uint Bit30 = 1073741824u;
			public const uint Bit29 = 536870912u;
			public const uint Bit28 = 268435456u;
			public const uint Bit27 = 134217728u;
		}

		public class StateBits
		{
			public const uint Flag1 = 1u;
			public const uint Flag2 = 2u;
			public const uint Flag4 = 4u;
			public const uint Flag8 = 8u;
			public const uint Flag16 = 16u;
			public const uint Flag32 = 32u;
			public const uint Bit30 = 1073741824u;
		}

		public class UnitFlag
		{
			public const uint Flag1 = 1u;
		}

		public class ComboModes
		{
			public const uint Mode0 = 0u;
			public const uint Mode1 = 1u;
			public const uint Mode0B = 0u;
			public const uint Mode2 = 2u;
			public const uint Mode6 = 6u;
			public const uint Mode0C = 0u;
			public const uint Mode8 = 8u;
			public const uint Mode24 = 24u;
		}

		public class FeatureFlags
		{
			public const uint Flag1 = 1u;
			public const uint Flag2 = 2u;
			public const uint Flag4 = 4u;
			public const uint Flag8 = 8u;
			public const uint Flag16 = 16u;
			public const uint Flag32 = 32u;
			public const uint Flag64 = 64u;
			public const uint Flag128 = 128u;
			public const uint Flag256 = 256u;
			public const uint Flag512 = 512u;
			public const uint Flag1024 = 1024u;
			public const uint Flag2097152 = 2097152u;
		}

		public class SevenCodes
		{
			public const uint Code0 = 0u;
			public const uint Code1 = 1u;
			public const uint Code2 = 2u;
			public const uint Code3 = 3u;
			public const uint Code4 = 4u;
			public const uint Code5 = 5u;
			public const uint Code6 = 6u;
		}

		public class ThreeCodes
		{
			public const uint Code1 = 1u;
			public const uint Code2 = 2u;
			public const uint Code3 = 3u;
		}

		public class EightFlags
		{
			public const uint Flag2 = 2u;
			public const uint Flag4 = 4u;
			public const uint Flag16 = 16u;
			public const uint Flag128 = 128u;
			public const uint Flag1024 = 1024u;
			public const uint Flag2048 = 2048u;
			public const uint Flag4096 = 4096u;
			public const uint Flag8192 = 8192u;
		}

		public class TwoCodes
		{
			public const int Code2 = 2;
			public const int Code1 = 1;
		}

		public class ThirteenCodes
		{
			public const uint Code1 = 1u;
			public const uint Code2 = 2u;
			public const uint Code3 = 3u;
			public const uint Code4 = 4u;
			public const uint Code5 = 5u;
			public const uint Code6 = 6u;
			public const uint Code7 = 7u;
			public const uint Code8 = 8u;
			public const uint Code9 = 9u;
			public const uint Code10 = 10u;
			public const uint Code11 = 11u;
			public const uint Code12 = 12u;
			public const uint Code13 = 13u;
		}

		public class FourFlags
		{
			public const uint Flag1 = 1u;
			public const uint Flag2 = 2u;
			public const uint Flag8 = 8u;
			public const uint Flag4 = 4u;
		}

		/// <summary>
		/// HRESULT values stored as uint. Values from 2147483648 up have the top bit set and signal
		/// failure. The natives here return int, so a comparison needs an unchecked cast; for
		/// example, unchecked((int)NotImplemented) is -2147467263.
		/// </summary>
		public class HResults
		{
			public const uint Ok = 0u;
			public const uint False = 1u;
			public const uint NotImplemented = 2147500033u;
			public const uint Pointer = 2147500035u;
			public const uint OutOfMemory = 2147942414u;
			public const uint InvalidArgument = 2147942487u;
			public const uint Unexpected = 2147549183u;
		}

		public class WindowStyles
		{
			/// <summary>
			/// Caption equals Border | DlgFrame: 8388608 + 4194304 = 12582912. Testing (style &amp;
			/// Caption) == Caption therefore checks both bits, while testing &amp; Border alone
			/// also matches a plain border.
			/// </summary>
			public const int Caption = 12582912;
			public const int HScroll = 1048576;
			public const int VScroll = 2097152;
			public const int Border = 8388608;
			public const int DlgFrame = 4194304;
			public const int ThickFrame = 262144;
			public const int Value512 = 512;
			public const int MaximizeBox = 65536;
			/// <summary>
			/// MaximizeBox and TabStop share 65536; top-level windows and child controls read the
			/// same bit differently.
			/// </summary>
			public const int TabStop = 65536;
			public const int Value1 = 1;
			public const int MinimizeBox = 131072;
			public const int Child = 1073741824;
			public const int Visible = 268435456;
			/// <summary>
			/// Popup is bit 31, which as a signed int is -2147483648. Comparing it with a uint
			/// style value needs an unchecked cast.
			/// </summary>
			public const int Popup = -2147483648;
		}

		/// <summary>
		/// OverlappedWindow (768) is WindowEdge | ClientEdge (256 + 512), and PaletteWindow (392)
		/// is WindowEdge | ToolWindow | TopMost (256 + 128 + 8). Left, LtrReading and
		/// RightScrollBar are 0, so they only name defaults.
		/// </summary>
		public class ExtendedWindowStyles
		{
			public const int DlgModalFrame = 1;
			public const int NoParentNotify = 4;
			public const int TopMost = 8;
			public const int AcceptFiles = 16;
			public const int Transparent = 32;
			public const int MdiChild = 64;
			public const int ToolWindow = 128;
			public const int WindowEdge = 256;
			public const int ClientEdge = 512;
			public const int ContextHelp = 1024;
			public const int Right = 4096;
			public const int Left = 0;
			public const int RtlReading = 8192;
			public const int LtrReading = 0;
			public const int LeftScrollBar = 16384;
			public const int RightScrollBar = 0;
			public const int ControlParent = 65536;
			public const int StaticEdge = 131072;
			public const int AppWindow = 262144;
			public const int OverlappedWindow = 768;
			public const int PaletteWindow = 392;
			public const int Layered = 524288;
			public const int NoInheritLayout = 1048576;
			public const int LayoutRtl = 4194304;
			public const int Composited = 33554432;
			public const int NoActivate = 134217728;
		}

		public class ClassFlags
		{
			public const int Flag256 = 256;
			public const int Flag64 = 64;
			public const int Flag4 = 4;
			public const int Flag32768 = 32768;
		}

		public class FiveCodes
		{
			public const uint Code1 = 1u;
			public const uint Code2 = 2u;
			public const uint Code3 = 3u;
			public const uint Code4 = 4u;
			public const uint Code5 = 5u;
		}

		public class IndexedCodes
		{
			public const uint Value01 = 6u;
			public const uint Value02 = 1u;
			public const uint Value03 = 2u;
			public const uint Value04 = 3u;
			public const uint Value05 = 4u;
			public const uint Value06 = 0u;
			public const uint Value07 = 1u;
			public const uint Value08 = 2u;
			public const uint Value09 = 4u;
			public const uint Value10 = 0u;
			public const uint Value11 = 1u;
			public const uint Value12 = 2u;
			public const uint Value13 = 3u;
			public const uint Value14 = 5u;
			public const uint Value15 = 8u;
			public const uint Value16 = 16u;
			public const uint Value17 = 0u;
			public const uint Value18 = 1u;
			public const uint Value19 = 2u;
			public const uint Value20 = 4u;
			public const uint Value21 = 8u;
			public const uint Value22 = 16u;
			public const uint Value23 = 256u;
			public const uint Value24 = 512u;
			public const uint Value25 = 1024u;
			public const uint Value26 = 2048u;
			public const uint Value27 = 4096u;
			public const uint Value28 = 8192u;
			public const uint Value29 = 16384u;
			public const uint Value30 = 32768u;
		}

		public class SevenIndexes
		{
			public const int Index0 = 0;
			public const int Index1 = 1;
			public const int Index2 = 2;
			public const int Index3 = 3;
			public const int Index4 = 4;
			public const int Index5 = 5;
			public const int Index6 = 6;
		}

		/// <summary>
		/// Negative offsets for GetWindowLong and SetWindowLong that select values the system keeps
		/// for every window; a class's extra window bytes use offsets from 0 up instead.
		/// </summary>
		public class WindowLongIndexes
		{
			public const int WndProc = -4;
			public const int HInstance = -6;
			public const int HwndParent = -8;
			public const int Style = -16;
			public const int ExStyle = -20;
			public const int UserData = -21;
			public const int Id = -12;
		}

		public class TwoIndexes
		{
			public const int Index0 = 0;
			public const int Index1 = 1;
		}

		/// <summary>
		/// mode values for CombineRgn. Min and Max bound the valid range 1–5, so a value outside it
		/// can be rejected before the call.
		/// </summary>
		public class RegionCombineModes
		{
			public const int And = 1;
			public const int Or = 2;
			public const int Xor = 3;
			public const int Diff = 4;
			public const int Copy = 5;
			public const int Min = 1;
			public const int Max = 5;
		}

		public class FourBits
		{
			public const int Flag1 = 1;
			public const int Flag2 = 2;
			public const int Flag4 = 4;
			public const int Flag16 = 16;
		}

		public class FourIndexes
		{
			public const int Index1 = 1;
			public const int Index2 = 2;
			public const int Index3 = 3;
			public const int Index4 = 4;
		}

		public class SixteenCodes
		{
			public const int Code1 = 1;
			public const int Code2 = 2;
			public const int Code3 = 3;
			public const int Code4 = 4;
			public const int Code5 = 5;
			public const int Code6 = 6;
			public const int Code7 = 7;
			public const int Code8 = 8;
			public const int Code9 = 9;
			public const int Code10 = 10;
			public const int Code11 = 11;
			public const int Code12 = 12;
			public const int Code13 = 13;
			public const int Code14 = 14;
			public const int Code15 = 15;
			public const int Code16 = 16;
			public const int Code16B = 16;
		}

		/// <summary>
		/// Each combined value is the OR of two single bits: Flags1And2 = 1 | 2 = 3, Flags4And8 = 4
		/// | 8 = 12, Flags1And4 = 1 | 4 = 5 and Flags2And8 = 2 | 8 = 10.
		/// </summary>
		public class CombinedFlags
		{
			public const int Flag1 = 1;
			public const int Flag2 = 2;
			public const int Flag4 = 4;
			public const int Flag8 = 8;
			public const int Flags1And2 = 3;
			public const int Flags4And8 = 12;
			public const int Flags1And4 = 5;
			public const int Flags2And8 = 10;
		}

		/// <summary>
		/// The four values equal the combined values in CombinedFlags: 5, 10, 3 and 12.
		/// </summary>
		public class PairCodes
		{
			public const int Code5 = 5;
			public const int Code10 = 10;
			public const int Code3 = 3;
			public const int Code12 = 12;
		}

		public class ScaleCodes
		{
			public const int Code1 = 1;
			public const int Code2 = 2;
			public const int Code4 = 4;
			public const int Code8 = 8;
			public const int Code3 = 3;
			public const int Code6 = 6;
			public const int Code9 = 9;
			public const int Code12 = 12;
			public const int Code15 = 15;
			public const int Code16 = 16;
			public const int Code22 = 22;
			public const int Code19 = 19;
			public const int Code25 = 25;
			public const int Code28 = 28;
			public const int Code2048 = 2048;
			public const int Code4096 = 4096;
			public const int Code8192 = 8192;
			public const int Code16384 = 16384;
			public const int Code32768 = 32768;
		}

		public class PowerFlags
		{
			public const int Flag1 = 1;
			public const int Flag2 = 2;
			public const int Flag2B = 2;
			public const int Flag4 = 4;
			public const int Flag8 = 8;
			public const int Flag16 = 16;
			public const int Flag32 = 32;
			public const int Flag64 = 64;
			public const int Flag128 = 128;
			public const int Flag256 = 256;
			public const int Flag512 = 512;
			public const int Flag1024 = 1024;
		}

		public class SixteenModes
		{
			public const int Mode1 = 1;
			public const int Mode2 = 2;
			public const int Mode3 = 3;
			public const int Mode4 = 4;
			public const int Mode5 = 5;
			public const int Mode6 = 6;
			public const int Mode7 = 7;
			public const int Mode8 = 8;
			public const int Mode9 = 9;
			public const int Mode10 = 10;
			public const int Mode11 = 11;
			public const int Mode12 = 12;
			public const int Mode13 = 13;
			public const int Mode14 = 14;
			public const int Mode15 = 15;
			public const int Mode16 = 16;
		}

		/// <summary>
		/// Binds GDI+ private-font-collection functions and guards deletion with an atom check.
		/// ExactSpelling means each entry point name must match exactly, with no A or W suffix
		/// tried. The HandleRef parameters keep their owning managed object reachable until each
		/// call returns.
		/// </summary>
		public class GdiPlusFontCollection
		{
			/// <summary>
			/// Null until AtomName is first read, then reused for the rest of the process.
			/// </summary>
			private static string atomName;

			/// <summary>
			/// Kept private so callers go through DeletePrivateFontCollection, which checks
			/// IsShutDown before reaching GDI+.
			/// </summary>
			[DllImport("gdiplus.dll", EntryPoint="GdipDeletePrivateFontCollection", CharSet=CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
			private static extern int GdipDeletePrivateFontCollection(out IntPtr collection);
			[DllImport("gdiplus.dll", CharSet=CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
			public static extern int GdipNewPrivateFontCollection(out IntPtr collection);
			/// <summary>
			/// The GDI+ functions here return a status code in which 0 means success.
			/// GdipPrivateAddMemoryFont reads length bytes from memory into the collection.
			/// </summary>
			[DllImport("gdiplus.dll", CharSet=CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
			public static extern int GdipPrivateAddMemoryFont(HandleRef fontCollection, HandleRef memory, int length);
			[DllImport("gdiplus.dll", CharSet=CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
			public static extern int GdipGetFontCollectionFamilyCount(HandleRef fontCollection, out int numFound);
			/// <summary>
			/// GdipGetFontCollectionFamilyList fills list with up to numSought family pointers and
			/// writes how many it found. GdipGetFontCollectionFamilyCount gives the count used to
			/// size list first.
			/// </summary>
			[DllImport("gdiplus.dll", CharSet=CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
			public static extern int GdipGetFontCollectionFamilyList(HandleRef fontCollection, int numSought, IntPtr[] list, out int numFound);
			/// <summary>
			/// GdipCloneFontFamily writes a new family pointer into clonedFontFamily, separate from
			/// the fontFamily passed in.
			/// </summary>
			[DllImport("gdiplus.dll", CharSet=CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
			public static extern int GdipCloneFontFamily(HandleRef fontFamily, out IntPtr clonedFontFamily);
			[DllImport("gdiplus.dll", CharSet=CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
			public static extern int GdipPrivateAddFontFile(HandleRef fontCollection, string fileName);

			/// <summary>
			/// Builds the name by appending this process's identifier, formatted with invariant
			/// culture, to a fixed prefix, so each process looks up its own atom. For process
			/// identifier 4120, the name is "GDI+Atom4120". The result is cached in atomName after
			/// the first read.
			/// </summary>
			private static string AtomName
			{
				get
				{
					if (atomName == null) {
						atomName = "GDI+Atom" + NativeMethods.GetCurrentProcessId().ToString(CultureInfo.InvariantCulture);
					}
					return atomName;
				}
			}

			/// <summary>
			/// True exactly when FindAtom returns 0, that is, when the process's local atom table
			/// holds no atom named AtomName.
			/// </summary>
			private static bool IsShutDown
			{
				get { return NativeMethods.FindAtom(AtomName) == 0; }
			}

			/// <summary>
			/// When IsShutDown is true, it skips GDI+, sets collection to IntPtr.Zero and returns
			/// 0, the success code. Otherwise it returns the native status and whatever collection
			/// value GDI+ writes. An out parameter must be assigned on every path, which is why the
			/// early branch sets it.
			/// </summary>
			public static int DeletePrivateFontCollection(out IntPtr collection)
			{
				if (IsShutDown) {
					collection = IntPtr.Zero;
					return 0;
				}
				return GdipDeletePrivateFontCollection(out collection);
			}
		}

		/// <summary>
		/// A class, so the GDI externs receive it as a pointer. CharSet.Auto gives lfFaceName 32
		/// characters, two bytes each on Unicode Windows. Set(LogFontA) converts LogFontA's
		/// one-char-per-field layout into the string form used here.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public class LogFontW
		{
			public int lfHeight;
			public int lfWidth;
			public int lfEscapement;
			public int lfOrientation;
			public int lfWeight;
			public byte lfItalic;
			public byte lfUnderline;
			public byte lfStrikeOut;
			public byte lfCharSet;
			public byte lfOutPrecision;
			public byte lfClipPrecision;
			public byte lfQuality;
			public byte lfPitchAndFamily;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] 
			public string lfFaceName;
			/// <summary>
			/// Copies every field, including the reference to the face-name string; strings are
			/// immutable, so sharing the reference behaves like a copy.
			/// </summary>
			public void Set(LogFontW value)
			{
				this.lfHeight = value.lfHeight; 
				this.lfWidth = value.lfWidth; 
				this.lfEscapement = value.lfEscapement; 
				this.lfOrientation = value.lfOrientation; 
				this.lfWeight = value.lfWeight; 
				this.lfItalic = value.lfItalic; 
				this.lfUnderline = value.lfUnderline; 
				this.lfStrikeOut = value.lfStrikeOut; 
				this.lfCharSet = value.lfCharSet; 
				this.lfOutPrecision = value.lfOutPrecision; 
				this.lfClipPrecision = value.lfClipPrecision; 
				this.lfQuality = value.lfQuality; 
				this.lfPitchAndFamily = value.lfPitchAndFamily; 
				this.lfFaceName = value.lfFaceName; 
			} 
			/// <summary>
			/// Copies the numeric fields directly, then gathers the 32 separate lfFaceName chars of
			/// value into an array from which lfFaceName is built.
			/// </summary>
			public void Set(LogFontA value)
			{
				this.lfHeight = value.lfHeight;
				this.lfWidth = value.lfWidth;
				this.lfEscapement = value.lfEscapement;
				this.lfOrientation = value.lfOrientation;
				this.lfWeight = value.lfWeight;
				this.lfItalic = value.lfItalic;
				this.lfUnderline = value.lfUnderline;
				this.lfStrikeOut = value.lfStrikeOut;
				this.lfCharSet = value.lfCharSet;
				this.lfOutPrecision = value.lfOutPrecision;
				this.lfClipPrecision = value.lfClipPrecision;
				this.lfQuality = value.lfQuality;
				this.lfPitchAndFamily = value.lfPitchAndFamily;
				char[] arr = new char[32];
				arr[0] = value.lfFaceName1;
				arr[1] = value.lfFaceName2;
				arr[2] = value.lfFaceName3;
				arr[3] = value.lfFaceName4;
				arr[4] = value.lfFaceName5;
				arr[5] = value.lfFaceName6;
				arr[6] = value.lfFaceName7;
				arr[7] = value.lfFaceName8;
				arr[8] = value.lfFaceName9;
				arr[9] = value.lfFaceName10;
				arr[10] = value.lfFaceName11;
				arr[11] = value.lfFaceName12;
				arr[12] = value.lfFaceName13;
				arr[13] = value.lfFaceName14;
				arr[14] = value.lfFaceName15;
				arr[15] = value.lfFaceName16;
				arr[16] = value.lfFaceName17;
				arr[17] = value.lfFaceName18;
				arr[18] = value.lfFaceName19;
				arr[19] = value.lfFaceName20;
				arr[20] = value.lfFaceName21;
				arr[21] = value.lfFaceName22;
				arr[22] = value.lfFaceName23;
				arr[23] = value.lfFaceName24;
				arr[24] = value.lfFaceName25;
				arr[25] = value.lfFaceName26;
				arr[26] = value.lfFaceName27;
				arr[27] = value.lfFaceName28;
				arr[28] = value.lfFaceName29;
				arr[29] = value.lfFaceName30;
				arr[30] = value.lfFaceName31;
				arr[31] = value.lfFaceName32;
				// new String(char[]) keeps all 32 characters, so a five-character face name
				// becomes a 32-character string ending in 27 '\0' characters. When the string is
				// marshaled back as ByValTStr, the native name ends at the first null.
				this.lfFaceName = new String(arr);
			}
		}

		internal class MagicNumbers
		{
			public const uint Signature = 2596720087u;
		}

		internal class ElevenIndexes
		{
			public const int Index0 = 0;
			public const int Index1 = 1;
			public const int Index2 = 2;
			public const int Index3 = 3;
			public const int Index4 = 4;
			public const int Index5 = 5;
			public const int Index6 = 6;
			public const int Index7 = 7;
			public const int Index8 = 8;
			public const int Index9 = 9;
			public const int Index10 = 10;
		}

		internal class SparseCodes
		{
			public const int Code0 = 0;
			public const int Code1 = 1;
			public const int Code2 = 2;
			public const int Code15 = 15;
			public const int Code16 = 16;
			public const int Code32 = 32;
			public const int Code128 = 128;
		}

		internal class SixteenFlags
		{
			public const int Flag1 = 1;
			public const int Flag2 = 2;
			public const int Flag4 = 4;
			public const int Flag8 = 8;
			public const int Flag16 = 16;
			public const int Flag32 = 32;
			public const int Flag64 = 64;
			public const int Flag128 = 128;
			public const int Flag256 = 256;
			public const int Flag512 = 512;
			public const int Flag1024 = 1024;
			public const int Flag2048 = 2048;
			public const int Flag4096 = 4096;
			public const int Flag8192 = 8192;
			public const int Flag16384 = 16384;
			public const int Flag32768 = 32768;
		}

		internal class SixIndexes
		{
			public const int Index0 = 0;
			public const int Index1 = 1;
			public const int Index2 = 2;
			public const int Index3 = 3;
			public const int Index4 = 4;
			public const int Index5 = 5;
		}

		internal class ShortCodesA
		{
			public const short Code1 = 1;
			public const short Code2 = 2;
		}

		internal class ShortCodesB
		{
			public const short Code1 = 1;
			public const short Code2 = 2;
		}

		internal class SequenceCodes
		{
			public const int Code1 = 1;
			public const int Code2 = 2;
			public const int Code3 = 3;
			public const int Code4 = 4;
			public const int Code5 = 5;
			public const int Code6 = 6;
			public const int Code7 = 7;
			public const int Code8 = 8;
			public const int Code9 = 9;
			public const int Code10 = 10;
			public const int Code11 = 11;
			public const int Code12 = 12;
			public const int Code13 = 13;
			public const int Code14 = 14;
			public const int Code15 = 15;
			public const int Code16 = 16;
			public const int Code17 = 17;
			public const int Code18 = 18;
			public const int Code19 = 19;
			public const int Code20 = 20;
			public const int Code21 = 21;
			public const int Code22 = 22;
			public const int Code23 = 23;
			public const int Code24 = 24;
			public const int Code23B = 23;
			public const int Code24B = 24;
			public const int Code25 = 25;
			public const int Code26 = 26;
			public const int Code27 = 27;
			public const int Code28 = 28;
			public const int Code29 = 29;
		}

		internal class WideFlags
		{
			public const int Flag1 = 1;
			public const int Flag2 = 2;
			public const int Flag4 = 4;
			public const int Flag8 = 8;
			public const int Flag2048 = 2048;
			public const int Flag262144 = 262144;
			public const int Flag524288 = 524288;
			public const int Flag1048576 = 1048576;
			public const int Flag4194304 = 4194304;
		}

		internal class DescendingFlags
		{
			public const int Flag8 = 8;
			public const int Flag4 = 4;
			public const int Flag2 = 2;
			public const int Flag1 = 1;
		}

		internal class MixedFlags
		{
			public const int Flag2 = 2;
			public const int Flag8 = 8;
			public const int Flag32 = 32;
			public const int Flag1 = 1;
			public const int Flag4 = 4;
			public const int Flag64 = 64;
			public const int Flag16 = 16;
		}

		internal class EvenOffsets
		{
			public const int Offset0 = 0;
			public const int Offset2 = 2;
			public const int Offset4 = 4;
			public const int Offset6 = 6;
			public const int Offset8 = 8;
			public const int Offset10 = 10;
			public const int Offset12 = 12;
			public const int Offset14 = 14;
			public const int Offset16 = 16;
			public const int Offset18 = 18;
			public const int Offset20 = 20;
			public const int Offset22 = 22;
			public const int Offset24 = 24;
			public const int Offset26 = 26;
			public const int Offset28 = 28;
			public const int Offset30 = 30;
			public const int Offset32 = 32;
			public const int Offset34 = 34;
			public const int Offset36 = 36;
			public const int Offset38 = 38;
			public const int Offset40 = 40;
			public const int Offset42 = 42;
			public const int Offset44 = 44;
			public const int Offset88 = 88;
			public const int Offset90 = 90;
			public const int Offset110 = 110;
			public const int Offset111 = 111;
			public const int Offset112 = 112;
			public const int Offset113 = 113;
			public const int Offset114 = 114;
			public const int Offset115 = 115;
			public const int Offset116 = 116;
		}

		internal class BinaryCodes
		{
			public const uint Value01 = 0u;
			public const uint Value02 = 0u;
			public const uint Value03 = 1u;
			public const uint Value04 = 0u;
			public const uint Value05 = 0u;
			public const uint Value06 = 1u;
			public const uint Value07 = 2u;
			public const uint Value08 = 3u;
			public const uint Value09 = 0u;
			public const uint Value10 = 1u;
			public const uint Value11 = 1u;
			public const uint Value12 = 0u;
			public const uint Value13 = 1u;
			public const uint Value14 = 0u;
			public const uint Value15 = 1u;
		}

		internal class CursorCodes
		{
			public const uint Code0 = 0u;
			public const uint Code127 = 127u;
			public const uint Code54 = 54u;
			public const uint Code28 = 28u;
			public const uint Code1 = 1u;
			public const uint Code43 = 43u;
			public const uint Code77 = 77u;
			public const uint Code44 = 44u;
			public const uint Code45 = 45u;
			public const uint Code35 = 35u;
			public const uint Code69 = 69u;
			public const uint Code2 = 2u;
			public const uint Code3 = 3u;
			public const uint Code4 = 4u;
			public const uint Code26 = 26u;
			public const uint Code5 = 5u;
			public const uint Code6 = 6u;
			public const uint Code101 = 101u;
			public const uint Code19 = 19u;
			public const uint Code9 = 9u;
			public const uint Code37 = 37u;
			public const uint Code56 = 56u;
			public const uint Code41 = 41u;
			public const uint Code11 = 11u;
			public const uint Code12 = 12u;
			public const uint Code86 = 86u;
			public const uint Code55 = 55u;
			public const uint Code7 = 7u;
			public const uint Code8 = 8u;
			public const uint Code71 = 71u;
			public const uint Code13 = 13u;
			public const uint Code57 = 57u;
			public const uint Code14 = 14u;
			public const uint Code15 = 15u;
			public const uint Code33 = 33u;
			public const uint Code16 = 16u;
			public const uint Code17 = 17u;
			public const uint Code75 = 75u;
			public const uint Code96 = 96u;
			public const uint Code63 = 63u;
			public const uint Code87 = 87u;
			public const uint Code18 = 18u;
			public const uint Code64 = 64u;
			public const uint Code38 = 38u;
			public const uint Code39 = 39u;
			public const uint Code47 = 47u;
			public const uint Code62 = 62u;
			public const uint Code76 = 76u;
			public const uint Code88 = 88u;
			public const uint Code78 = 78u;
			public const uint Code80 = 80u;
			public const uint Code97 = 97u;
			public const uint Code20 = 20u;
			public const uint Code72 = 72u;
			public const uint Code21 = 21u;
			public const uint Code22 = 22u;
			public const uint Code70 = 70u;
			public const uint Code24 = 24u;
			public const uint Code25 = 25u;
			public const uint Code79 = 79u;
			public const uint Code26B = 26u;
			public const uint Code89 = 89u;
			public const uint Code27 = 27u;
			public const uint Code36 = 36u;
			public const uint Code10 = 10u;
			public const uint Code65 = 65u;
			public const uint Code29 = 29u;
			public const uint Code90 = 90u;
			public const uint Code73 = 73u;
			public const uint Code68 = 68u;
			public const uint Code74 = 74u;
			public const uint Code30 = 30u;
			public const uint Code31 = 31u;
			public const uint Code34 = 34u;
			public const uint Code32 = 32u;
			public const uint Code67 = 67u;
			public const uint Code42 = 42u;
		}

		internal class PositionCodes
		{
			public const uint Code01 = 0u;
			public const uint Code02 = 1u;
			public const uint Code03 = 2u;
			public const uint Code04 = 1u;
			public const uint Code05 = 2u;
			public const uint Code06 = 3u;
			public const uint Code07 = 4u;
			public const uint Code08 = 5u;
			public const uint Code09 = 6u;
			public const uint Code10 = 7u;
			public const uint Code11 = 8u;
			public const uint Code12 = 9u;
			public const uint Code13 = 10u;
			public const uint Code14 = 11u;
			public const uint Code15 = 12u;
			public const uint Code16 = 13u;
			public const uint Code17 = 14u;
			public const uint Code18 = 15u;
			public const uint Code19 = 16u;
			public const uint Code20 = 1u;
			public const uint Code21 = 2u;
			public const uint Code22 = 1u;
			public const uint Code23 = 2u;
			public const uint Code24 = 3u;
			public const uint Code25 = 4u;
			public const uint Code26 = 5u;
			public const uint Code27 = 1u;
			public const uint Code28 = 2u;
			public const uint Code29 = 1u;
			public const uint Code30 = 2u;
			public const uint Code31 = 3u;
			public const uint Code32 = 4u;
			public const uint Code33 = 5u;
			public const uint Code34 = 6u;
			public const uint Code35 = 7u;
			public const uint Code36 = 8u;
			public const uint Code37 = 9u;
			public const uint Code38 = 10u;
			public const uint Code39 = 11u;
			public const uint Code40 = 12u;
			public const uint Code41 = 13u;
			public const uint Code42 = 1u;
			public const uint Code43 = 2u;
			public const uint Code44 = 3u;
			public const uint Code45 = 4u;
			public const uint Code46 = 5u;
			public const uint Code47 = 6u;
			public const uint Code48 = 1u;
			public const uint Code49 = 2u;
			public const uint Code50 = 3u;
			public const uint Code51 = 4u;
			public const uint Code52 = 5u;
			public const uint Code53 = 1u;
			public const uint Code54 = 2u;
			public const uint Code55 = 2u;
			public const uint Code56 = 2u;
			public const uint Code57 = 1u;
			public const uint Code58 = 1u;
			public const uint Code59 = 1u;
			public const uint Code60 = 2u;
			public const uint Code61 = 2u;
			public const uint Code62 = 1u;
			public const uint Code63 = 2u;
			public const uint Code64 = 2u;
			public const uint Code65 = 1u;
			public const uint Code66 = 2u;
			public const uint Code67 = 3u;
			public const uint Code68 = 1u;
			public const uint Code69 = 2u;
			public const uint Code70 = 3u;
			public const uint Code71 = 4u;
			public const uint Code72 = 5u;
			public const uint Code73 = 6u;
			public const uint Code74 = 7u;
			public const uint Code75 = 8u;
			public const uint Code76 = 9u;
			public const uint Code77 = 10u;
			public const uint Code78 = 11u;
			public const uint Code79 = 12u;
			public const uint Code80 = 13u;
			public const uint Code81 = 14u;
			public const uint Code82 = 15u;
			public const uint Code83 = 16u;
			public const uint Code84 = 17u;
			public const uint Code85 = 18u;
			public const uint Code86 = 19u;
			public const uint Code87 = 20u;
			public const uint Code88 = 1u;
			public const uint Code89 = 2u;
			public const uint Code90 = 1u;
			public const uint Code91 = 2u;
			public const uint Code92 = 1u;
			public const uint Code93 = 2u;
		}

		internal class RecordCodes
		{
			public const uint Bit31 = 2147483648u;
			public const uint Bit30 = 1073741824u;
			public const uint Bit29 = 536870912u;
			public const uint Code1 = 1u;
			public const uint Code2 = 2u;
			public const uint Code4097 = 4097u;
			public const uint Code3 = 3u;
			public const uint Code4 = 4u;
			public const uint Code5 = 5u;
			public const uint Code6 = 6u;
			public const uint Code4098 = 4098u;
			public const uint Code7 = 7u;
			public const uint Code8 = 8u;
			public const uint Code9 = 9u;
			public const uint Code10 = 10u;
			public const uint Code11 = 11u;
			public const uint Code4100 = 4100u;
			public const uint Code4113 = 4113u;
			public const uint Code12 = 12u;
			public const uint Code13 = 13u;
			public const uint Code14 = 14u;
			public const uint Code15 = 15u;
			public const uint Code16 = 16u;
			public const uint Code17 = 17u;
			public const uint Code18 = 18u;
			public const uint Code4112 = 4112u;
			public const uint Code19 = 19u;
			public const uint Code20 = 20u;
			public const uint Code21 = 21u;
			public const uint Code22 = 22u;
			public const uint Code23 = 23u;
			public const uint Code24 = 24u;
			public const uint Code25 = 25u;
			public const uint Code26 = 26u;
			public const uint Code27 = 27u;
			public const uint Code28 = 28u;
			public const uint Code29 = 29u;
			public const uint Code30 = 30u;
			public const uint Code31 = 31u;
			public const uint Code32 = 32u;
			public const uint Code4099 = 4099u;
			public const uint Code33 = 33u;
			public const uint Code34 = 34u;
			public const uint Code35 = 35u;
			public const uint Code4101 = 4101u;
			public const uint Code36 = 36u;
			public const uint Code37 = 37u;
			public const uint Code38 = 38u;
			public const uint Code39 = 39u;
			public const uint Code40 = 40u;
			public const uint Code41 = 41u;
			public const uint Code4105 = 4105u;
			public const uint Code4107 = 4107u;
			public const uint Code4108 = 4108u;
			public const uint Code4109 = 4109u;
			public const uint Code42 = 42u;
			public const uint Code43 = 43u;
			public const uint Code44 = 44u;
			public const uint Code45 = 45u;
			public const uint Code46 = 46u;
			public const uint Code47 = 47u;
			public const uint Code48 = 48u;
			public const uint Code49 = 49u;
			public const uint Code50 = 50u;
			public const uint Code51 = 51u;
			public const uint Code52 = 52u;
			public const uint Code53 = 53u;
			public const uint Code54 = 54u;
			public const uint Code55 = 55u;
			public const uint Code56 = 56u;
			public const uint Code57 = 57u;
			public const uint Code58 = 58u;
			public const uint Code59 = 59u;
			public const uint Code60 = 60u;
			public const uint Code61 = 61u;
			public const uint Code62 = 62u;
			public const uint Code63 = 63u;
			public const uint Code64 = 64u;
			public const uint Code65 = 65u;
			public const uint Code66 = 66u;
			public const uint Code67 = 67u;
			public const uint Code4110 = 4110u;
			public const uint Code68 = 68u;
			public const uint Code69 = 69u;
			public const uint Code70 = 70u;
			public const uint Code71 = 71u;
			public const uint Code72 = 72u;
			public const uint Code73 = 73u;
			public const uint Code74 = 74u;
			public const uint Code75 = 75u;
			public const uint Code76 = 76u;
			public const uint Code77 = 77u;
			public const uint Code78 = 78u;
			public const uint Code79 = 79u;
			public const uint Code4111 = 4111u;
			public const uint Code80 = 80u;
			public const uint Code81 = 81u;
			public const uint Code82 = 82u;
			public const uint Code83 = 83u;
			public const uint Code84 = 84u;
			public const uint Code85 = 85u;
			public const uint Code86 = 86u;
			public const uint Code87 = 87u;
			public const uint Code88 = 88u;
			public const uint Code89 = 89u;
			public const uint Code90 = 90u;
			public const uint Code4114 = 4114u;
			public const uint Code4106 = 4106u;
			public const uint Code4103 = 4103u;
			public const uint Code4104 = 4104u;
			public const uint Code4102 = 4102u;
			public const uint Code4115 = 4115u;
			public const uint Code4116 = 4116u;

			/// <summary>
			/// Computed when the type is initialized: PackTenBitPair(0, 2) is 2048 and
			/// PackTenBitPair(0, 1) is 1024, and PackWords with a high word of 0 leaves each
			/// unchanged, so WidePrimary is 2048 and WideSecondary is 1024. Static initializers run
			/// in textual order, which is why the Packed fields come first.
			/// </summary>
			public static readonly uint PackedPrimary = NativeMethods.PackTenBitPair(0u, 2u);
			public static readonly uint PackedSecondary = NativeMethods.PackTenBitPair(0u, 1u);
			public static readonly uint WidePrimary = NativeMethods.PackWords(PackedPrimary, 0u);
			public static readonly uint WideSecondary = NativeMethods.PackWords(PackedSecondary, 0u);
		}

		/// <summary>
		/// Thirteen IntPtr fields followed by eight uints, in order. Its size depends on the
		/// process: 13 × 4 + 8 × 4 = 84 bytes in a 32-bit process, and 13 × 8 + 8 × 4 = 136 in a
		/// 64-bit one.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public class HandleBlock
		{
			public IntPtr	Handle1;
			public IntPtr	Handle2;
			public IntPtr	Handle3;
			public IntPtr	Handle4;
			public IntPtr	Handle5;
			public IntPtr	Handle6;
			public IntPtr	Handle7;
			public IntPtr	Handle8;
			public IntPtr	Handle9;
			public IntPtr	Handle10;
			public IntPtr	Handle11;
			public IntPtr	Handle12;
			public IntPtr	Handle13;
			public uint		Value1;
			public uint		Value2;
			public uint		Value3;
			public uint		Value4;
			public uint		Value5;
			public uint		Value6;
			public uint		Value7;
			public uint		Value8;
		}

		// DEVMODE
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public class DevMode 
		{
			/// <summary>
			/// A class, so it reaches ChangeDisplaySettingsByRecord as a pointer. CharSet.Auto
			/// gives dmDeviceName and dmFormName 32 characters each, two bytes per character on
			/// Unicode Windows, which moves every later field's offset to match.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] 
			public string dmDeviceName;
			public short dmSpecVersion;
			public short dmDriverVersion;
			/// <summary>
			/// dmSize should hold the marshaled size of this class before it is passed to the
			/// system, which reads it to learn the layout it was given. dmFields marks which of the
			/// following fields are meaningful.
			/// </summary>
			public short dmSize;
			public short dmDriverExtra;
			public int dmFields;
			public short dmOrientation;
			public short dmPaperSize;
			public short dmPaperLength;
			public short dmPaperWidth;
			public short dmScale;
			public short dmCopies;
			public short dmDefaultSource;
			public short dmPrintQuality;
			public short dmColor;
			public short dmDuplex;
			public short dmYResolution;
			public short dmTTOption;
			public short dmCollate;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] 
			public string dmFormName;
			public short dmLogPixels;
			public int dmBitsPerPel;
			public int dmPelsWidth;
			public int dmPelsHeight;
			public int dmDisplayFlags;
			public int dmDisplayFrequency;
			public int dmICMMethod;
			public int dmICMIntent;
			public int dmMediaType;
			public int dmDitherType;
			public int dmReserved1;
			public int dmReserved2;
			public int dmPanningWidth;
			public int dmPanningHeight;
		}

		/// <summary>
		/// The constructor does nothing, so the control-word change runs only when Dispose is
		/// called at the end of a using block, not when the block starts. The static
		/// DisableFloatExceptions forwards to the NativeMethods method of the same name.
		/// </summary>
		internal class ControlFloatScope : IDisposable
		{
			public static void DisableFloatExceptions()
			{
				NativeMethods.DisableFloatExceptions();
			}

			public void Dispose()
			{
				DisableFloatExceptions();
			}
		}

		/// <summary>
		/// The record structs pair a RecordHeader (Type, Size) with a typed body and use default
		/// sequential layout, so the header fills the first eight bytes and the body follows.
		/// Bodies holding IntPtr fields change size between 32- and 64-bit processes.
		/// </summary>
		public struct CountedPointsRecord
		{
			public RecordHeader		Header;
			public CountedPointsData	Data;
		}

		/// <summary>
		/// Delegate shape for MessageBuffer.callback. When marshaled it becomes a function pointer,
		/// and buffer is passed as a pointer to an int that the native side can update.
		/// </summary>
		public delegate uint MessageCallback(IntPtr first, IntPtr second, int count, ref int buffer);

		public struct BoundsBufferRecord
		{
			public RecordHeader		Header;
			public BoundsBufferData	Data;
		}

		public struct BoundsPayloadData 
		{
			public NativeRectangle	Bounds;
			public uint				Size;
			public IntPtr			Offset;
			public IntPtr			Handle;
		}

		public struct ObjectCountRecord
		{
			public RecordHeader		Header;
			public ObjectCountData	Data;
		}

		public struct ColoredBoundsData
		{
			public NativeRectangle	Bounds;
			public uint				First;
			public uint				Second;
			public IntPtr			FirstPointer;
			public IntPtr			SecondPointer;
		}

		public enum Kinds : int
		{
			Kind0 = 0,
			Kind1 = 1,
			Kind2 = 2,
			Kind3 = 3,
			Kind4 = 4,
			Kind5 = 5,
			Kind6 = 6
		}

		public struct CountedPointsData
		{
			public NativeRectangle	Bounds;
			public uint				FirstCount;
			public uint				SecondCount;
			public IntPtr			FirstArray;
			public IntPtr			SecondArray;
		}

		public struct SingleValue
		{
			public uint Value;
		}

		public struct ColoredBoundsRecord
		{
			public RecordHeader			Header;
			public ColoredBoundsData	Data;
		}

		/// <summary>
		/// Spells out its 32 face-name characters as separate char fields. CharSet.Unicode makes
		/// each char two bytes, so the name takes 64 bytes after 28 bytes of numeric fields, 92
		/// bytes in all. As a struct, it can be embedded by value in ExtLogFont and ExtLogFontW.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
		internal struct LogFontA
		{
			public int lfHeight;
			public int lfWidth;
			public int lfEscapement;
			public int lfOrientation;
			public int lfWeight;
			public byte lfItalic;
			public byte lfUnderline;
			public byte lfStrikeOut;
			public byte lfCharSet;
			public byte lfOutPrecision;
			public byte lfClipPrecision;
			public byte lfQuality;
			public byte lfPitchAndFamily;
			public char lfFaceName1;
			public char lfFaceName2;
			public char lfFaceName3;
			public char lfFaceName4;
			public char lfFaceName5;
			public char lfFaceName6;
			public char lfFaceName7;
			public char lfFaceName8;
			public char lfFaceName9;
			public char lfFaceName10;
			public char lfFaceName11;
			public char lfFaceName12;
			public char lfFaceName13;
			public char lfFaceName14;
			public char lfFaceName15;
			public char lfFaceName16;
			public char lfFaceName17;
			public char lfFaceName18;
			public char lfFaceName19;
			public char lfFaceName20;
			public char lfFaceName21;
			public char lfFaceName22;
			public char lfFaceName23;
			public char lfFaceName24;
			public char lfFaceName25;
			public char lfFaceName26;
			public char lfFaceName27;
			public char lfFaceName28;
			public char lfFaceName29;
			public char lfFaceName30;
			public char lfFaceName31;
			public char lfFaceName32;
		}

		public struct LengthPrefixedValue 
		{
			public uint			Length;
			public ValueHolder	Value;
		}

		public struct ArcData 
		{
			public NativeRectangle	Box;
			public NativePoint		Start;
			public NativePoint		End;
		}

		public struct ClippedArea
		{
			public int X;
			public int Y;
			public int Width;
			public int Height;
			public RectL Clip;
		}

		public struct StrokeRecord
		{ 
			public RecordHeader	Header;
			public StrokeData	Data; 
		}

		public struct PolyPolylineData
		{
			public NativeRectangle	Bounds;
			public uint				PolygonCount;
			public uint				PointCount;
			public IntPtr			PolygonCounts;
		}

		public struct VersionData
		{
			public uint Version;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct ExtCreateFontRecord
		{
			public RecordHeader			Header;
			public ExtCreateFontData	Data;
		}

		public struct SizeL 
		{
			public int cx;
			public int cy;
		}

		public struct ObjectCountData
		{
			public uint Count;
		}

		public struct IndexRecord
		{
			public RecordHeader	Header;
			public uint			Index;
		}

		public struct PolylineData 
		{ 
			public NativeRectangle	Bounds; 
			public uint				PointCount; 
			public IntPtr			Points; 
		} 

		public struct StretchDIBitsRecord
		{
			public RecordHeader			Header;
			public StretchDIBitsData	Data;
		}

		public struct BitBltRecord 
		{
			public RecordHeader	Header;
			public BitBltData	Data;
		}

		/// <summary>
		/// XForm, MatrixElements and FloatTransform share the same six-float layout: a 2 × 2 matrix
		/// plus a translation. A point maps as x' = x·eM11 + y·eM21 + eDx and y' = x·eM12 + y·eM22
		/// + eDy.
		/// </summary>
		public struct XForm
		{
			public float eM11;
			public float eM12;
			public float eM21;
			public float eM22;
			public float eDx;
			public float eDy;
		}

		public struct MatrixElements
		{
			public float eM11;
			public float eM12;
			public float eM21;
			public float eM22;
			public float eDx;
			public float eDy;
		}

		/// <summary>
		/// Embeds LogFontA by value, followed by two ByValTStr strings of 64 and 32 characters
		/// sized by CharSet.Auto. FontIndexData stores it after a uint index.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct ExtLogFont
		{
			public LogFontA elfLogFont;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] 
			public string elfFullName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] 
			public string elfStyle;
			public uint elfVersion;
			public uint elfStyleSize;
			public uint elfMatch;
			public uint elfReserved;
			public byte elfVendorId1;
			public byte elfVendorId2;
			public byte elfVendorId3;
			public byte elfVendorId4;
			public uint elfCulture;
			public Panose elfPanose;
		}

		public struct CommentRecord
		{
			public RecordHeader	Header;
			public CommentData	Data;
		}

		public struct ScaleFactor
		{
			public float Value;
		}

		public struct BoundsSizeData 
		{
			public NativeRectangle	Bounds;
			public NativeSize		Size;
		}

		public struct BitBltData
		{
			public NativeRectangle	Bounds;
			public int		xDest;
			public int		yDest;
			public int		cxDest;
			public int		cyDest;
			public uint		dwRop;
			public int		xSrc;
			public int		ySrc;
			public XForm	xformSrc;
			public uint		crBkColorSrc;
			public uint		iUsageSrc;
			public uint		offBmiSrc;
			public uint		cbBmiSrc;
			public uint		offBitsSrc;
			public uint		cbBitsSrc;
		}

		public struct BoundsSizeRecord 
		{ 
			public RecordHeader		Header;
			public BoundsSizeData	Data;
		}

		public struct CountData 
		{
			public uint Count;
		}

		/// <summary>
		/// Every field is four bytes or one byte, and each twelve-byte run leaves the next uint
		/// aligned, so there is no padding. First sits at 0, Second to Fifth at 4–16, A1–A12 at
		/// 20–31, Middle at 32, B1–B12 at 36–47 and Last at 48, 52 bytes in all.
		/// </summary>
		public struct ByteBlockData
		{
			public int First;
			public uint Second;
			public uint Third;
			public uint Fourth;
			public uint Fifth;
			public byte A1;
			public byte A2;
			public byte A3;
			public byte A4;
			public byte A5;
			public byte A6;
			public byte A7;
			public byte A8;
			public byte A9;
			public byte A10;
			public byte A11;
			public byte A12;
			public uint Middle;
			public byte B1;
			public byte B2;
			public byte B3;
			public byte B4;
			public byte B5;
			public byte B6;
			public byte B7;
			public byte B8;
			public byte B9;
			public byte B10;
			public byte B11;
			public byte B12;
			public uint Last;
		}

		public struct ArcRecord
		{
			public RecordHeader	Header;
			public ArcData		Data;
		}

		public struct FillPathRecord
		{
			public RecordHeader	Header;
			public BoundsData	Data;
		}

		public struct TextData
		{
			public NativePoint		Reference;
			public uint				CharCount;
			public uint				StringOffset;
			public uint				Options;
			public NativeRectangle	ClipRectangle;
			public uint				DxOffset;
		}

		public struct PlgBltData
		{
			public NativeRectangle	Bounds;
			public NativePoint		DestinationPoint1;
			public NativePoint		DestinationPoint2;
			public NativePoint		DestinationPoint3;
			public int		xSrc;
			public int		ySrc;
			public int		cxSrc;
			public int		cySrc;
			public XForm	xformSrc;
			public int		crBkColorSrc;
			public uint		iUsageSrc;
			public uint		offBmiSrc;
			public uint		cbBmiSrc;
			public uint		offBitsSrc;
			public uint		cbBitsSrc;
			public int		xMask;
			public int		yMask;
			public uint		iUsageMask;
			public uint		offBmiMask;
			public uint		cbBmiMask;
			public uint		offBitsMask;
			public uint		cbBitsMask;
		}

		public struct ImageRecord
		{
			public uint			Type;
			public ImageData	Data;
		}

		public struct ImageData
		{
			public uint				Type;
			public NativeRectangle	Bounds;
			public int				Value1;
			public int				Value2;
			public int				Value3;
			public int				Value4;
			public int				Value5;
			public int				Value6;
			public IntPtr			Pointer1;
			public float			Scale;
			public int				Value7;
			public int				Value8;
			public int				Value9;
			public uint				Size1;
			public IntPtr			Pointer2;
			public uint				Size2;
			public IntPtr			Pointer3;
			public uint				Size3;
			public IntPtr			Pointer4;
		}

		/// <summary>
		/// The fields end at byte 22 with no interior padding: Key at 0, Handle at 4, the four
		/// edges at 6–13, Inch at 14, Reserved at 16 and Checksum at 20. The uint fields give the
		/// struct four-byte alignment, so Marshal.SizeOf reports 24.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct PlaceableMetafileHeader
		{
			public uint Key;
			public ushort Handle;
			public short Left;
			public short Top;
			public short Right;
			public short Bottom;
			public ushort Inch;
			public uint Reserved;
			public ushort Checksum;
		}

		public struct ValueHolder
		{
			public uint Value;
		}

		public struct ExtTextOutData
		{
			public NativeRectangle	Bounds;
			public uint				GraphicsMode;
			public float			XScale;
			public float			YScale;
			public TextData			Text;
		}

		public struct TypedBoundsData
		{
			public uint				Type;
			public NativeRectangle	Bounds;
			public uint				Size;
			public IntPtr			Data;
		}

		public struct StretchDIBitsData
		{
			public NativeRectangle	Bounds;
			public int		xDest;
			public int		yDest;
			public int		xSrc;
			public int		ySrc;
			public int		cxSrc;
			public int		cySrc;
			public uint		offBmiSrc;
			public uint		cbBmiSrc;
			public uint		offBitsSrc;
			public uint		cbBitsSrc;
			public uint		iUsageSrc;
			public uint		dwRop;
			public int		cxDest;
			public int		cyDest;
		}

		public struct CommentData
		{
			public uint DataSize;
		}

		public struct VersionRecord
		{
			public RecordHeader	Header;
			public VersionData	Data;
		}

		public struct StyleParameters
		{
			public int		Width;
			public float	Scale;
			public uint		Flags;
			public uint		Color;
			public int		Count;
			public int		Offset;
			public IntPtr	Data;
		}

		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct ExtCreateFontData
		{
			public uint			FontIndex;
			public ExtLogFontW	LogFont;
		}

		public struct PositionParameters
		{
			public int		X;
			public int		Y;
			public float	Value1;
			public float	Value2;
			public float	Value3;
			public float	Value4;
			public int		Count;
			public float	Value5;
		}

		public struct ColorParameters
		{
			public byte		Byte1;
			public byte		Byte2;
			public byte		Byte3;
			public byte		Byte4;
			public int		Value1;
			public int		Value2;
			public float	Float1;
			public float	Float2;
			public float	Float3;
			public float	Float4;
			public IntPtr	Data;
		}

		public struct ExtTextOutRecord
		{
			public RecordHeader		Header;
			public ExtTextOutData	Data;
		}

		public struct MappedBoundsData
		{
			public NativeRectangle	Bounds;
			public uint				Mode;
			public uint				Flags;
			public NativeSize		Size;
			public IntPtr			Data;
		}

		/// <summary>
		/// Two uint fields, Type then Size, filling the first eight bytes of each record struct
		/// that embeds it.
		/// </summary>
		public struct RecordHeader
		{
			public uint Type;
			public uint Size;
		}

		public struct ArrayDescriptor
		{
			public uint		Count;
			public uint		Size;
			public IntPtr	Data;
		}

		public struct TypedBounds
		{
			public uint				Type;
			public NativeRectangle	Bounds;
		}

		public struct PlgBltRecord
		{
			public RecordHeader	Header;
			public PlgBltData	Data;
		}

		public struct PolylineRecord
		{
			public RecordHeader	Header;
			public PolylineData	Data;
		}

		public struct TypedPayload
		{
			public uint				Type;
			public NativeRectangle	Bounds;
			public uint				Size;
			public IntPtr			Data;
		}

		/// <summary>
		/// cbSize must be set to the marshaled size of this struct before SystemParametersInfo
		/// fills it. The five font fields are LogFontW, which is a class.
		/// </summary>
		public struct NonClientMetrics
		{
			public uint cbSize;
			public int iBorderWidth;
			public int iScrollWidth;
			public int iScrollHeight;
			public int iCaptionWidth;
			public int iCaptionHeight;
			public LogFontW lfCaptionFont;
			public int iSmCaptionWidth;
			public int iSmCaptionHeight;
			public LogFontW lfSmCaptionFont;
			public int iMenuWidth;
			public int iMenuHeight;
			public LogFontW lfMenuFont;
			public LogFontW lfStatusFont;
			public LogFontW lfMessageFont;
		}

		public struct ClippedAreaHolder
		{
			public ClippedArea Area;
		}

		public struct TypedBoundsHolder
		{
			public uint			Type;
			public TypedBounds	Data;
		}

		public struct FlagData
		{
			public uint Flags;
		}

		public struct TypedBoundsRecord
		{
			public uint				Type;
			public TypedBoundsData	Data;
		}

		public struct FloatTransform
		{
			public float eM11;
			public float eM12;
			public float eM21;
			public float eM22;
			public float eDx;
			public float eDy;
		}

		/// <summary>
		/// cbSize must hold the struct's marshaled size before it is sent with
		/// RichEditMessages.SetCharFormat or GetCharFormat. dwMask selects which other fields the
		/// control reads or fills, and CharSet.Auto sizes szFaceName at 32 characters.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct CharFormat
		{
			public uint cbSize;
			public uint dwMask;
			public uint dwEffects;
			public int yHeight;
			public int yOffset;
			public uint crTextColor;
			public byte bCharSet;
			public byte bPitchAndFamily;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string szFaceName;
		}

		public struct LightingParameters
		{
			public int		X;
			public int		Y;
			public float	Value1;
			public float	Value2;
			public float	Value3;
			public float	Value4;
			public float	Value5;
			public float	Value6;
			public float	Value7;
			public float	Value8;
		}

		public struct BoundsData
		{
			public NativeRectangle Bounds;
		}

		public struct TypedPayloadHolder
		{
			public uint			Type;
			public TypedPayload	Data;
		}

		public struct BoundsPayloadRecord
		{
			public RecordHeader			Header;
			public BoundsPayloadData	Data;
		}

		/// <summary>
		/// Pack=1 keeps the four bytes contiguous, the exact four-byte layout UpdateLayeredWindow
		/// reads through its ref argument. SourceConstantAlpha 255 draws fully opaque and 0 fully
		/// transparent.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public struct BlendFunction
		{
			public byte	BlendOp;
			public byte	BlendFlags;
			public byte	SourceConstantAlpha;
			public byte	AlphaFormat;
		}

		public struct FontIndexData
		{
			public uint			Index; 
			public ExtLogFont	Font; 
		} 

		public struct MappedBoundsRecord
		{
			public RecordHeader		Header;
			public MappedBoundsData	Data;
		}

		public struct FeatureData
		{
			public uint Features;
		}

		/// <summary>
		/// Passed by reference through the SendMessage overload that takes a MessageInfo. Its two
		/// leading handles are pointer-sized, so the offsets of the later RectL and SizeL fields
		/// differ between 32- and 64-bit processes.
		/// </summary>
		public struct MessageInfo
		{
			public IntPtr	First;
			public IntPtr	Second;
			public RectL	FirstArea;
			public RectL	SecondArea;
			public SizeL	Extent;
		}

		public struct StrokeData 
		{
			public NativeRectangle	Bounds;
			public uint				Value;
			public float			First;
			public float			Second;
			public int				Count;
			public IntPtr			Data;
		}

		public struct BitmapDescriptor
		{
			public uint Value1;
			public uint Value2;
			public uint Value3;
			public uint Value4;
			public uint Value5;
			public IntPtr Pointer1;
			public IntPtr Pointer2;
			public RectL Area;
			public IntPtr Pointer3;
		}

		public struct CountRecord
		{
			public RecordHeader	Header;
			public CountData	Data;
		}

		/// <summary>
		/// Starts with Size, a uint; Pointer1 and Pointer2 are pointer-sized, so later offsets
		/// depend on the process bitness. It travels by ref through its SendMessage overload, so
		/// the receiver's changes come back to the caller.
		/// </summary>
		public struct MessagePayload
		{
			public uint Size;
			public int X;
			public int Y;
			public uint Width;
			public uint Height;
			public IntPtr Pointer1;
			public int Value1;
			public int Value2;
			public IntPtr Pointer2;
			public int Value3;
		}

		public struct ArrayHolder
		{
			public uint				Count;
			public ArrayDescriptor	Descriptor;
		}

		public struct PolyPolylineRecord
		{
			public RecordHeader		Header;
			public PolyPolylineData	Data;
		}

		public struct StretchBltData
		{
			public NativeRectangle	Bounds;
			public int		xDest;
			public int		yDest;
			public int		cxDest;
			public int		cyDest;
			public uint		dwRop;
			public int		xSrc;
			public int		ySrc;
			public XForm	xformSrc;
			public int		crBkColorSrc;
			public uint		iUsageSrc;
			public uint		offBmiSrc;
			public uint		cbBmiSrc;
			public uint		offBitsSrc;
			public uint		cbBitsSrc;
			public int		cxSrc;
			public int		cySrc;
		}

		/// <summary>
		/// [Flags] makes ToString list combined names; for example, Option1 | Option4 prints
		/// "Option1, Option4". None is 0, so HasFlag(None) is true for every value, and a test for
		/// no options compares with == None instead.
		/// </summary>
		[Flags]
		public enum ExtraOptions : int
		{
			None = 0,
			Option1 = 1,
			Option2 = 2,
			Option4 = 4,
			Option4096 = 4096,
			Option8192 = 8192,
			Option16384 = 16384,
			Option32768 = 32768,
			Option65536 = 65536,
			Option131072 = 131072,
			Option262144 = 262144,
			Option1048576 = 1048576,
			Option2097152 = 2097152,
			Option4194304 = 4194304,
			Option8388608 = 8388608,
			Option16777216 = 16777216,
			Option33554432 = 33554432
		}

		public struct FlagRecord
		{
			public RecordHeader	Header;
			public FlagData		Data;
		}

		public struct PointArrayRecord
		{
			public RecordHeader		Header;
			public PointArrayData	Data;
		}

		public struct PointArrayData
		{
			public uint		Count;
			public IntPtr	Points;
		}

		public struct LightParameters
		{
			public int X;
			public int Y;
			public float Value1;
			public float Value2;
			public float Value3;
			public float Value4;
			public short Flag1;
			public short Flag2;
			public short Flag3;
			public short Flag4;
		}

		public struct BoundsBufferData
		{
			public NativeRectangle	Bounds;
			public uint				Flags;
			public IntPtr			Data;
			public IntPtr			Extra;
		}

		public struct DirectionParameters
		{
			public int		X;
			public int		Y;
			public float	Value1;
			public float	Value2;
			public float	Value3;
			public float	Value4;
			public int		Length;
			public short	Thickness;
		}

		/// <summary>
		/// Callback shape for EnumEnhMetaFile. It receives the DC, the handle table, the current
		/// record, the object count and the caller's data pointer, and returns nonzero to continue
		/// enumerating or 0 to stop.
		/// </summary>
		public delegate int EnumMetaFileProc(IntPtr hdc, IntPtr handleTable, IntPtr record, int objectCount, IntPtr data);

		/// <summary>
		/// Window procedure shape installed through the SetWindowLong overload that takes it.
		/// Messages it does not handle are passed on with CallWindowProc, which takes the same
		/// hWnd, msg, wParam and lParam together with the previous procedure pointer.
		/// </summary>
		public delegate int WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

		public struct StretchBltRecord
		{
			public RecordHeader		Header;
			public StretchBltData	Data;
		}

		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct FontIndexRecord
		{
			public RecordHeader		Header;
			public FontIndexData	Data;
		}

		/// <summary>
		/// Like LogFontA, it spells out its strings as individual two-byte chars under
		/// CharSet.Unicode. After the embedded 92-byte LogFontA come 64 full-name chars (128 bytes)
		/// and 32 style chars (64 bytes), so elfVersion starts at byte 92 + 128 + 64 = 284.
		/// ExtCreateFontData embeds it after a uint.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
		public struct ExtLogFontW
		{
			public LogFontA elfLogFont;
			public char elfFullName1;
			public char elfFullName2;
			public char elfFullName3;
			public char elfFullName4;
			public char elfFullName5;
			public char elfFullName6;
			public char elfFullName7;
			public char elfFullName8;
			public char elfFullName9;
			public char elfFullName10;
			public char elfFullName11;
			public char elfFullName12;
			public char elfFullName13;
			public char elfFullName14;
			public char elfFullName15;
			public char elfFullName16;
			public char elfFullName17;
			public char elfFullName18;
			public char elfFullName19;
			public char elfFullName20;
			public char elfFullName21;
			public char elfFullName22;
			public char elfFullName23;
			public char elfFullName24;
			public char elfFullName25;
			public char elfFullName26;
			public char elfFullName27;
			public char elfFullName28;
			public char elfFullName29;
			public char elfFullName30;
			public char elfFullName31;
			public char elfFullName32;
			public char elfFullName33;
			public char elfFullName34;
			public char elfFullName35;
			public char elfFullName36;
			public char elfFullName37;
			public char elfFullName38;
			public char elfFullName39;
			public char elfFullName40;
			public char elfFullName41;
			public char elfFullName42;
			public char elfFullName43;
			public char elfFullName44;
			public char elfFullName45;
			public char elfFullName46;
			public char elfFullName47;
			public char elfFullName48;
			public char elfFullName49;
			public char elfFullName50;
			public char elfFullName51;
			public char elfFullName52;
			public char elfFullName53;
			public char elfFullName54;
			public char elfFullName55;
			public char elfFullName56;
			public char elfFullName57;
			public char elfFullName58;
			public char elfFullName59;
			public char elfFullName60;
			public char elfFullName61;
			public char elfFullName62;
			public char elfFullName63;
			public char elfFullName64;
			public char elfStyle1;
			public char elfStyle2;
			public char elfStyle3;
			public char elfStyle4;
			public char elfStyle5;
			public char elfStyle6;
			public char elfStyle7;
			public char elfStyle8;
			public char elfStyle9;
			public char elfStyle10;
			public char elfStyle11;
			public char elfStyle12;
			public char elfStyle13;
			public char elfStyle14;
			public char elfStyle15;
			public char elfStyle16;
			public char elfStyle17;
			public char elfStyle18;
			public char elfStyle19;
			public char elfStyle20;
			public char elfStyle21;
			public char elfStyle22;
			public char elfStyle23;
			public char elfStyle24;
			public char elfStyle25;
			public char elfStyle26;
			public char elfStyle27;
			public char elfStyle28;
			public char elfStyle29;
			public char elfStyle30;
			public char elfStyle31;
			public char elfStyle32;
			public uint elfVersion;
			public uint elfStyleSize;
			public uint elfMatch;
			public uint elfReserved;
			public byte elfVendorId1;
			public byte elfVendorId2;
			public byte elfVendorId3;
			public byte elfVendorId4;
			public uint elfCulture;
			public Panose elfPanose;
		}
	}
}
