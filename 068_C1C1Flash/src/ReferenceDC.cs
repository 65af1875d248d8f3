using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace C1.C1Flash
{
	/// <summary>
	/// A device context that the metafile engine maps coordinates and builds metafiles
	/// through: the screen's, or a memory one compatible with it.
	/// </summary>
	internal class ReferenceDC : IDisposable
	{
		private Bitmap _bitmap;
		private Graphics _graphics;
		private IntPtr _hdc;

		internal ReferenceDC(bool screen)
		{
			if (screen)
				_graphics = Graphics.FromHwnd(IntPtr.Zero);
			else
			{
				_bitmap = new Bitmap(1, 1);
				_graphics = Graphics.FromImage(_bitmap);
			}
			_hdc = _graphics.GetHdc();
		}

		internal IntPtr Hdc
		{
			get { return _hdc; }
		}

		public void Dispose()
		{
			if (_graphics != null)
			{
				_graphics.ReleaseHdc(_hdc);
				_graphics.Dispose();
				_graphics = null;
				_hdc = IntPtr.Zero;
			}
			if (_bitmap != null)
			{
				_bitmap.Dispose();
				_bitmap = null;
			}
		}
	}

	/// <summary>
	/// The GDI LOGFONT structure, as an EMF font record holds it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal class LOGFONT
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
	}
}
