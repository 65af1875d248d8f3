/*
 * Replays an enhanced metafile record by record onto an FPage, turning GDI drawing records into
 * FPage calls. Render converts the input to a plain EMF if needed, derives a point-based scale
 * from the destination rectangle, then enumerates the records through MetafileCallback. A GDI
 * device context held during rendering mirrors the metafile's mapping mode, window, viewport,
 * world transform and saved state, so most coordinates pass through LPtoDP, then from pixels to
 * points by the metafile resolution, then through the optional scale. Pens, brushes and fonts
 * created by records live in a handle table, and the selected ones, along with text colour,
 * alignment, current point and path state, sit in fields the drawing records read.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace C1.C1Flash
{
	/// <summary>
	/// Enhanced metafile rendering engine.
	/// </summary>
	internal class FMetafile
	{
		#region Decl
		// constants
		const int ETO_OPAQUE     = 0x0002;
        const int ETO_CLIPPED    = 0x0004;
        const int TRANSPARENT    = 1;
        const int OPAQUE         = 2;
        /// <summary>
        /// TA_BASELINE (24) contains the TA_BOTTOM bit (8), and TA_CENTER (6) contains the TA_RIGHT
        /// bit (2), so any test against these values must compare whole bit groups, as the
        /// alignment checks in EmfExtTextOut do.
        /// </summary>
        const int TA_BASELINE    = 24;
        const int TA_BOTTOM      = 8;
        const int TA_TOP         = 0;
        const int TA_CENTER      = 6;
        const int TA_LEFT        = 0;
        const int TA_RIGHT       = 2;
        const int PS_STYLE_MASK  = 0x0000000f; /* Style mask */
        const int PS_SOLID       = 0;
        const int PS_DASH        = 1;          /* -------  */
        const int PS_DOT         = 2;          /* .......  */
        const int PS_DASHDOT     = 3;          /* _._._._  */
        const int PS_DASHDOTDOT  =	4;         /* _.._.._  */
        const int PS_NULL        = 5;
        const int BS_NULL        = 1;
        const int FW_BOLD        = 700;
        const int GM_COMPATIBLE  =	1;
        const int GM_ADVANCED    =	2;
        const int AD_COUNTERCLOCKWISE    = 1;
        const int AD_CLOCKWISE			 = 2;
        const int ALTERNATE      =   1;
        const int WINDING        =   2;
        const int MM_TEXT        =	1;
        const int MM_LOMETRIC    =	2;
        const int MM_HIMETRIC    =	3;
        const int MM_LOENGLISH   =	4;
        const int MM_HIENGLISH   =	5;
        const int MM_TWIPS       =	6;
        const int MM_ISOTROPIC   =	7;
        const int MM_ANISOTROPIC =	8;
        // BitBlt codes 
        const int SRCCOPY            = 0x00CC0020; // dest = source  
        const int SRCPAINT           = 0x00EE0086; // dest = source OR dest 
        const int SRCAND             = 0x008800C6; // dest = source AND dest  
        const int SRCINVERT          = 0x00660046; // dest = source XOR dest  
        const int SRCERASE           = 0x00440328; // dest = source AND (NOT dest )  
        const int NOTSRCCOPY         = 0x00330008; // dest = (NOT source)  
        const int NOTSRCERASE        = 0x001100A6; // dest = (NOT src) AND (NOT dest)  
        const int MERGECOPY          = 0x00C000CA; // dest = (source AND pattern)  
        const int MERGEPAINT         = 0x00BB0226; // dest = (NOT source) OR dest  
        const int PATCOPY            = 0x00F00021; // dest = pattern  
        const int PATPAINT           = 0x00FB0A09; // dest = DPSnoo
        const int PATINVERT          = 0x005A0049; // dest = pattern XOR dest  
        const int DSTINVERT          = 0x00550009; // dest = (NOT dest)  
        const int BLACKNESS          = 0x00000042; // dest = BLACK  
        const int WHITENESS          = 0x00FF0062; // dest = WHITE  

        // dll
		[DllImport("GDI32.DLL")]
		static extern IntPtr SaveDC(IntPtr hdc);
		[DllImport("GDI32.DLL")]
		static extern IntPtr RestoreDC(IntPtr hdc, int nSavedDC);
		[DllImport("GDI32.DLL")]
		static extern int GetTextAlign(IntPtr hdc);
		[DllImport("GDI32.DLL")]
		static extern int GetTextColor(IntPtr hdc);
		[DllImport("GDI32.DLL")]
		static extern int GetBkColor(IntPtr hdc);
        [DllImport("GDI32.DLL")]
        static extern int GetBkMode(IntPtr hdc);

		[DllImport("GDI32.DLL")]
		static extern int SetTextAlign(IntPtr hdc, int ta);
		[DllImport("GDI32.DLL")]
		static extern int SetTextColor(IntPtr hdc, int color);
		[DllImport("GDI32.DLL")]
		static extern int SetBkColor(IntPtr hdc, int color);
        [DllImport("GDI32.DLL")]
        static extern int SetBkMode(IntPtr hdc, int color);
		/// <summary>
		/// The float array is marshalled as a GDI XFORM: six singles eM11, eM12, eM21, eM22, eDx,
		/// eDy, the same order ReadTransform fills. GDI honours world transforms only in
		/// GM_ADVANCED mode.
		/// </summary>
		[DllImport("GDI32.DLL")]
		static extern int SetWorldTransform (IntPtr hdc, float [] xform);
		[DllImport("GDI32.DLL")]
		static extern int ModifyWorldTransform (IntPtr hdc, float [] xform, int iMode);
		[DllImport("GDI32.DLL")]
		static extern int SetGraphicsMode    (IntPtr hdc, int    iMode);
		[DllImport("GDI32.DLL")]
		static extern int GetGraphicsMode    (IntPtr hdc);
        [DllImport("GDI32.DLL")]
        static extern int ScaleViewportExtEx(IntPtr hdc, int nXnum, int nXdenom, int nYnum, int nYdenom, IntPtr lpZero);
        [DllImport("GDI32.DLL")]
        static extern int ScaleWindowExtEx(IntPtr hdc, int nXnum, int nXdenom, int nYnum, int nYdenom, IntPtr lpZero);
        [DllImport("GDI32.DLL")]
        static extern int SetViewportExtEx(IntPtr hdc, int nX, int nY, IntPtr lpZero);
        [DllImport("GDI32.DLL")]
        static extern int SetWindowExtEx(IntPtr hdc, int nX, int nY, IntPtr lpZero);
        [DllImport("GDI32.DLL")]
        static extern int SetViewportOrgEx(IntPtr hdc, int nX, int nY, IntPtr lpZero);
        [DllImport("GDI32.DLL")]
        static extern int SetWindowOrgEx(IntPtr hdc, int nX, int nY, IntPtr lpZero);
        [DllImport("GDI32.DLL")]
        static extern IntPtr SetMapMode(IntPtr hdc, int nMapMode);

		/// <summary>
		/// Converts points in place through the DC's current world, window and viewport mapping;
		/// ConvertPoint relies on it so that replayed mapping records shape each coordinate read
		/// from a record.
		/// </summary>
		[DllImport("GDI32.DLL")]
		static extern IntPtr LPtoDP(IntPtr hdc, ref Point lpPoint, int nCount);

		#endregion
		#region Fields
		/// <summary>
		/// Reference DC whose handle becomes _hdcXform for the duration of a render; it is created
		/// together with the object.
		/// </summary>
		protected ReferenceDC _refDC = new ReferenceDC(false);
		private	FPage								_graphics;
		/// <summary>
		/// Maps a metafile object index to the Brush, Pen or MetaFont its creation record built; a
		/// new table is made for every Render and cleared at its end.
		/// </summary>
		private	Hashtable _gdiHandles;

		/// <summary>
		/// Metafile resolution in dots per inch, with 96 substituted for a zero axis; every
		/// pixel-to-point conversion divides by it.
		/// </summary>
		private	PointF								_dpi;
		private	Metafile							_meta;

		/// <summary>
		/// Either null (no extra scaling) or {scaleX, scaleY, offsetX, offsetY}, applied after the
		/// pixel-to-point step so the picture fills the requested destination rectangle.
		/// </summary>
		private	float[]								_xform;
		/// <summary>
		/// Built once in the constructor and passed to EnumerateMetafile on each Render.
		/// </summary>
		private	Graphics.EnumerateMetafileProc		_callBack;

		/// <summary>
		/// Type of the last record that reached the end of MetafileCallback; text output checks
		/// whether it was an intersect-clip record.
		/// </summary>
		private	EmfPlusRecordType					_previousRecord;
		/// <summary>
		/// Rectangle from the most recent EmfIntersectClipRect; EmfExtTextOut uses it only when
		/// that record came immediately before the text, then empties it.
		/// </summary>
		private	RectangleF							_clipRect;
		/// <summary>
		/// When set, every unclipped text record is clipped to a rectangle taken from the record
		/// itself.
		/// </summary>
		private	bool								_clipAllStrings;

		// private 
		class MetaFont : IDisposable
		{
			/// <summary>
			/// GDI+ font sized in points after mapping the logical height through the current DC
			/// transform.
			/// </summary>
			private Font								_font;
			/// <summary>
			/// Text rotation in whole degrees, with its sign adjusted so that it reads the same
			/// whichever way the logical Y axis runs.
			/// </summary>
			private float								_angle;

			/// <summary>
			/// Must be built while a render is active, because sizing and the rotation sign both
			/// call fmeta.ConvertPoint, which uses the current DC mapping.
			/// </summary>
			internal MetaFont(FMetafile fmeta, BinaryReader br)
			{
                // Fields are read in LOGFONT binary order: five 32-bit integers, eight single
                // bytes, then a 64-byte face name holding 32 UTF-16 characters.
                LOGFONT lf = new LOGFONT();
                lf.lfHeight = br.ReadInt32();
                lf.lfWidth = br.ReadInt32();
                lf.lfEscapement = br.ReadInt32();
                lf.lfOrientation = br.ReadInt32();
                lf.lfWeight = br.ReadInt32();
                lf.lfItalic = br.ReadByte();
                lf.lfUnderline = br.ReadByte();
                lf.lfStrikeOut = br.ReadByte();
                lf.lfCharSet = br.ReadByte();
                lf.lfOutPrecision = br.ReadByte();
                lf.lfClipPrecision = br.ReadByte();
                lf.lfQuality = br.ReadByte();
                lf.lfPitchAndFamily = br.ReadByte();
                byte[] bytes = br.ReadBytes(64);
                lf.lfFaceName = Encoding.Unicode.GetString(bytes, 0, bytes.Length);

                // create font
                FontStyle style = FontStyle.Regular;
                // Only a weight of 700 or more maps to bold, so a 600 weight stays regular; GDI+
                // has no intermediate weights.
                if (lf.lfWeight >= FW_BOLD) style |= FontStyle.Bold;
                if (lf.lfItalic != 0) style |= FontStyle.Italic;
                if (lf.lfUnderline != 0) style |= FontStyle.Underline;
                if (lf.lfStrikeOut != 0) style |= FontStyle.Strikeout;

                // "A logical unit is a device-independent unit of measure that is 1/20th of a point or 1/1440 of an inch."
                // http://msdn.microsoft.com/en-us/library/cc428170.aspx
				Font lffont = Font.FromLogFont(lf);
				// The temporary font serves only to turn the LOGFONT height into points;
				// ConvertSize then maps that value through the DC so a font in a scaled mapping
				// mode comes out at drawing size.
				float size = fmeta.ConvertSize(lffont.SizeInPoints);
                lffont.Dispose();
                
                // A zero or negative converted size would make the Font constructor throw, so it
                // is raised to one point.
                if (size <= 0)
					size = 1;

				_font = new Font(lf.lfFaceName, size, style);

                // font rotation
                if (lf.lfEscapement != 0)
                {
                	// Escapement is in tenths of a degree and is divided by 10 with integer
                	// division, so 900 gives 90 and 455 gives 45. If converting (0,100) lands
                	// above the converted origin, the logical Y axis points up, and the sign is
                	// flipped so that 900 becomes -90.
                	PointF ptf = fmeta.ConvertPoint(PointF.Empty);
                	if (fmeta.ConvertPoint(new PointF(0, 100)).Y < ptf.Y)
                        lf.lfEscapement = -lf.lfEscapement;
                }
                // NOTE: Rotation implemented only for simple strings with no ClipRect.
                _angle = lf.lfEscapement / 10;
			}

			// dispose
			void IDisposable.Dispose()
			{
				// Releases the GDI+ font; the MetaFont must not be drawn with after this.
				_font.Dispose();
				_font = null;
			}

			// implicit conversions...

			public static implicit operator Font(MetaFont mf)
			{ return mf.Font; }

			// friends...
			internal Font Font { get { return _font; } }
			/// <summary>
			/// Zero means horizontal text; any other value makes EmfExtTextOut rotate the drawing
			/// transform or the path around the text position.
			/// </summary>
			internal float FontAngle { get { return _angle; } }

		}

		// properties...
		private MetaFont _font;
		private Pen _pen = null;
		private Brush _brush = null;
		/// <summary>
		/// Raw GDI TA_* bits from the latest SetTextAlign record or RestoreDC.
		/// </summary>
		private int _textAlign = TA_LEFT;
		/// <summary>
		/// Colour used for text; replaced by a new brush on each text-colour record and after
		/// RestoreDC.
		/// </summary>
		private SolidBrush _textBrush;
		/// <summary>
		/// Fills the bounds behind text only when a text record carries ETO_OPAQUE.
		/// </summary>
		private SolidBrush _bkBrush;
		/// <summary>
		/// Position shared by MoveTo, LineTo and the "to" variants of polyline and polybezier, each
		/// of which leaves it at its last point.
		/// </summary>
		private PointF _currPoint = new PointF();
		/// <summary>
		/// True draws arcs with negative sweeps; set by EmfSetArcDirection.
		/// </summary>
		private	bool								_clockWiseArcs = true;
		/// <summary>
		/// Fill mode from the latest SetPolyFillMode record; copied into each new path at
		/// BeginPath.
		/// </summary>
		private	FillMode							_fillMode;
		/// <summary>
		/// Non-null from BeginPath until AbortPath or the next BeginPath, so after EndPath it is
		/// still there for FillPath and StrokePath.
		/// </summary>
		private	GraphicsPath						_path;
		/// <summary>
		/// True only between BeginPath and EndPath; while set, shape records append to _path
		/// instead of drawing.
		/// </summary>
		private	bool								_recordPath;

		// objects
		private static Hashtable _sysObjects;
		/// <summary>
		/// Handle of the reference DC in advanced graphics mode, valid only inside Render; all
		/// mapping records and LPtoDP calls go through it.
		/// </summary>
		private	IntPtr								_hdcXform;
		/// <summary>
		/// Monochrome image held from a SRCAND blit until the next image record is drawn.
		/// </summary>
		private	FImageDIB							_mask;
		#endregion

		#region ** object model
		/// <summary>
		/// Initializes a new instance of the FMetafile class.
		/// </summary>
		/// <param name="graphics">Associated <see cref="FPage"/> object.</param>
		public FMetafile(FPage graphics)
		{
			// A null page is rejected at once, because every drawing record draws onto it.
			if (graphics == null) throw new ArgumentNullException();
			_graphics						= graphics;
			_callBack						= new Graphics.EnumerateMetafileProc(MetafileCallback);
		}
		/// <summary>
		/// Used for InitForm, when FPage has no Graphics.
		/// </summary>
		/// <param name="meta"></param>
		internal void Render(Metafile meta)
		{
			// An empty rectangle leaves _xform null, so the metafile is drawn at its own point
			// size, and strings are clipped only when the metafile itself asks.
			Render(meta, false, Rectangle.Empty);
		}
		/// <summary>
		/// Renders a metafile on the associated page.
		/// </summary>
		/// <param name="meta">
		/// <see cref="Metafile"/> to be rendered.
		/// Any valid metafile supported by GDI+ may be used. 
		/// <see cref="Metafile"/>s may contain raster information, vector 
		/// information or a combination of both. 128 BPP, 96 BPP, 64 BPP, 48 BPP, 
		/// 32 BPP, 24 BPP, 16 BPP, 8 BPP, 4 BPP, and 1 BPP images are all supported. 
		/// </param>
		/// <param name="clipAllStrings">Whether all strings are clipped.</param>
		/// <param name="rect">A <see cref="RectangleF"/> structure specifying Destination rectangle.</param>
		internal void Render(Metafile meta, bool clipAllStrings, RectangleF rect)
		{
            if (_refDC != null)
            {
                Render(meta, clipAllStrings, rect, _refDC);
                return;
            }
            using (new ReferenceDC(false))
                Render(meta, clipAllStrings, rect, _refDC);
		}

        // Rendering engine.
        internal void Render(Metafile meta, bool clipAllStrings, RectangleF rect, ReferenceDC refDC)
        {
            // convert to enhanced metafile if necessary
            _meta = ConvertToEmf(meta);

            // get device resolution
            _dpi = PointF.Empty;
            // Any exception while reading the resolution is replaced by an ApplicationException; a
            // zero reading falls back to 96 dpi just below.
            try
            {
                _dpi = new PointF(meta.HorizontalResolution, meta.VerticalResolution);
            }
            catch
            {
                throw new ApplicationException("Cannot get metafile resolution.");
            }
            if (_dpi.X == 0) _dpi.X = 96.0F;
            if (_dpi.Y == 0) _dpi.Y = 96.0F;

            // get transformation to scale metafile to given size
            _xform = null;
            // Example: a 720x540-point picture drawn into rect (10, 20, 360, 270) gives scale 0.5
            // on both axes with offsets 10 and 20; a rectangle equal to the picture size at the
            // origin leaves _xform null.
            if (!rect.IsEmpty)
            {
                SizeF img = GetImageSizeInPoints(_meta);
                float scaleX = rect.Width / img.Width;
                float scaleY = rect.Height / img.Height;
                float offsetX = rect.X;
                float offsetY = rect.Y;
                if (scaleX != 1.0F || scaleY != 1.0F || offsetX != 0.0F || offsetY != 0.0F)
                    _xform = new float[4] { scaleX, scaleY, offsetX, offsetY };
            }

            // initialize GDI object cache
            _gdiHandles = new Hashtable();

            // these are always there
            _textBrush = (SolidBrush)Brushes.Black;
            // Resets the drawing defaults GDI uses in a new DC: black text, transparent
            // background, black brush and pen, clockwise arcs and alternate fill.
            _bkBrush = (SolidBrush)Brushes.Transparent;
            _brush = Brushes.Black;
            _pen = Pens.Black;
            _clockWiseArcs = true;
            _fillMode = FillMode.Alternate;
            _clipAllStrings = clipAllStrings;
            
            // get a DC in advanced graphics mode
            _hdcXform = refDC.Hdc;
            // World-transform records succeed only in GM_ADVANCED mode, so the DC is switched
            // before any record arrives.
            SetGraphicsMode(_hdcXform, GM_ADVANCED);

            // The 5x5 bitmap only hosts the enumeration; the callback never plays records back, so
            // it stays blank and all output goes to _graphics.
            using (Bitmap bmp = new Bitmap(5, 5))
			using (Graphics gg = Graphics.FromImage(bmp))
			{
                gg.EnumerateMetafile(_meta, PointF.Empty, _callBack);
            }

            // cleanup
            _hdcXform = IntPtr.Zero;
            // The handle is cleared so that coordinate conversion cannot use the DC after the
            // render ends.
            _gdiHandles.Clear();
        }

        /// <summary>
        /// Returns size of image in points.
        /// </summary>
        internal static SizeF GetImageSizeInPoints(Image img)
        {
            // Despite the names these hold dots per inch; pixel size times 72 over dpi gives
            // points, so 960 pixels at 96 dpi is 720 points.
            float ptPerDotX = img.HorizontalResolution;
            float ptPerDotY = img.VerticalResolution;
            if (ptPerDotX == 0) ptPerDotX = 96.0f;
            if (ptPerDotY == 0) ptPerDotY = 96.0f;
            // round calculated dimensions for some safety
            float x = (float)Math.Round(img.Width * 72.0f / ptPerDotX, 4);
            // Both results are rounded to four decimals.
            float y = (float)Math.Round(img.Height * 72.0f / ptPerDotY, 4);
            return new SizeF(x, y);
        }

        /// <summary>
        /// Converts WMF to High Resolution EMF (Win32 APIs).
        /// </summary>
        private Metafile ConvertToEmf(Metafile meta)
        {
            // Uses the instance reference DC when present, otherwise a temporary one that is
            // disposed after the conversion.
            if (_refDC != null)
                return ConvertToEmf(meta, _refDC);
            using (ReferenceDC refDC = new ReferenceDC(false))
                return ConvertToEmf(meta, refDC);
        }
        private Metafile ConvertToEmf(Metafile meta, ReferenceDC refDC)
        {
            // Any type other than Emf, including WMF and EMF+ metafiles, is re-recorded as a plain
            // EMF so the callback sees only the classic EMF records it parses.
            if (meta.GetMetafileHeader().Type != MetafileType.Emf)
            {
                SizeF pt = GetImageSizeInPoints(meta);
                RectangleF rc = new RectangleF(PointF.Empty, pt);
                // The new metafile's frame is set in points to the source's point size and
                // recorded against the reference DC; EmfType.EmfOnly makes GDI+ write classic
                // records only.
                Metafile emf = new Metafile(refDC.Hdc, rc, MetafileFrameUnit.Point, EmfType.EmfOnly);
                using (Graphics g = Graphics.FromImage(emf))
                {
                    rc = new RectangleF(PointF.Empty, meta.Size);
                    // Drawing the source into the recording Graphics is what fills the new
                    // metafile; it is disposed when the using block ends.
                    g.DrawImage(meta, rc);
                }
                meta = emf;
            }
            return meta;
        }
		#endregion

		#region ** metafile callback

		/// <summary>
		/// Called once per record by EnumerateMetafile. It copies the record data into a reader,
		/// offers it first to the page's custom callback, then parses the record types it knows,
		/// updating state or drawing on the page; unknown types are ignored. The reader starts at
		/// the first byte after the record header.
		/// </summary>
		private bool MetafileCallback(EmfPlusRecordType recordType, int flags, int dataSize, IntPtr data, PlayRecordCallback callbackData)
		{
			// get byte array from records that pass data
			BinaryReader br = null;
			byte[] brBuffer = null;
			// Records with no data leave br null, so only cases that read nothing may be reached
			// with such records.
			if (data != IntPtr.Zero && dataSize > 0)
			{
				brBuffer = new byte[dataSize];
				Marshal.Copy(data, brBuffer, 0, dataSize);
				br = new BinaryReader(new MemoryStream(brBuffer));
			}

			// external callback gets every record... 
			if (_graphics._customCallback != null)
			{
				// The custom callback receives the same reader; its position is rewound afterwards
				// so parsing below still starts at byte zero.
				bool draw = _graphics._customCallback(_graphics, this, recordType, flags, br);
				if (br != null) br.BaseStream.Position = 0;
				// A false answer skips the record entirely, including the _previousRecord update
				// at the end.
				if (!draw) return true;
			}

			// parse metafile records
			int handle = -1;
			RectangleF rc,rcImage,rcClip;
			PointF ptf;
			int offBmiSrc,cbBmiSrc,offBitsSrc,cbBitsSrc,dwRop;
			SizeF szf;
            SizeF sz;
    
			switch (recordType)
			{
                // Only remembered here; the clip takes effect on the next text record, and only if
                // it immediately follows.
                case EmfPlusRecordType.EmfIntersectClipRect:
                    _clipRect = ReadRectangle(br);
                    break;
                case EmfPlusRecordType.EmfSetBkMode:
                    EmfSetBkMode(br);
                    break;
				case EmfPlusRecordType.EmfExtTextOutA: 
					EmfExtTextOut(br, false); 
					break;
				case EmfPlusRecordType.EmfExtTextOutW: 
					EmfExtTextOut(br, true );
					break;

				// STRETCHDIBITS record
				case EmfPlusRecordType.EmfStretchDIBits : 
					// EMR_STRETCHDIBITS layout: bounds, destination x/y, source x/y (skipped),
					// source extent, bitmap header offset and size, bits offset and size, colour
					// usage, raster op, destination extent.
					rcClip				= ReadDeviceRect(br);
					ptf					= ReadPoint(br); // ptf
					br.ReadInt32();
					br.ReadInt32();
					// This read takes the source extent and is replaced a few lines below by the
					// destination extent, which is what the image rectangle uses.
					szf					= ReadSize(br);
					offBmiSrc			= br.ReadInt32();
					cbBmiSrc			= br.ReadInt32();
					offBitsSrc			= br.ReadInt32();
					cbBitsSrc			= br.ReadInt32();
					br.ReadInt32(); // dwColorUse
					dwRop				= br.ReadInt32();
					szf					= ReadSize(br);			// cxDest, cyDest
					rcImage				= new RectangleF(ptf, szf);
					// draw image
					EmfStretchDIBBits(br, brBuffer, rcImage, rcClip, dwRop,
						offBmiSrc, cbBmiSrc, offBitsSrc, cbBitsSrc);
					break;

				// STRETCHBLT record
				case EmfPlusRecordType.EmfStretchBlt : 
					// EMR_STRETCHBLT layout: bounds, destination x/y and extent, raster op, source
					// x/y, source transform, background colour and colour usage (skipped), bitmap
					// offsets and sizes, then source extent.
					rcClip				= ReadDeviceRect(br);
					ptf					= ReadPoint(br);
					szf					= ReadSize(br);
					dwRop				= br.ReadInt32();
					ReadPoint(br); 
					ReadTransform(br); 
					br.ReadInt32();
					br.ReadInt32();
					offBmiSrc			= br.ReadInt32();
					cbBmiSrc			= br.ReadInt32();
					offBitsSrc			= br.ReadInt32();
					cbBitsSrc			= br.ReadInt32();
					ReadSize(br);
					// Of all raster ops, only a PATCOPY with no bitmap is painted with the current
					// brush, and only SRCCOPY or SRCPAINT with a bitmap header draws the image;
					// other ops draw nothing.
					rcImage				= new RectangleF(ptf, szf);
					// patcopy
					if (dwRop == PATCOPY && cbBmiSrc == 0)
						_graphics.FillRectangle(_brush, rcImage);
					// srccopy or srcpaint
					if (dwRop == SRCCOPY || dwRop == SRCPAINT)
					{
						// draw image
						if (offBmiSrc != 0)
							EmfStretchDIBBits(br, brBuffer, rcImage, rcClip, dwRop,
								offBmiSrc, cbBmiSrc, offBitsSrc, cbBitsSrc);
					}
					break;

				// BITBLT record
				case EmfPlusRecordType.EmfBitBlt :
					// EMR_BITBLT is read for its destination and raster op only; its bitmap is
					// never drawn, so only a pattern fill with no bitmap has any effect.
					rcClip				= ReadDeviceRect(br);
					ptf					= ReadPoint(br);
					szf					= ReadSize(br);
					dwRop				= br.ReadInt32();
					ReadPoint(br); 
					ReadTransform(br); 
					br.ReadInt32();
					br.ReadInt32();
					br.ReadInt32(); // offBmiSrc
					cbBmiSrc			= br.ReadInt32();
					br.ReadInt32();
					br.ReadInt32();
					rcImage				= new RectangleF(ptf, szf);
					// patcopy
					if (dwRop == PATCOPY && cbBmiSrc == 0)
						_graphics.FillRectangle(_brush, rcImage);
					break;

				// object management
				case EmfPlusRecordType.EmfCreateBrushIndirect : 
					// The first field is the object index the metafile later selects or deletes;
					// Hashtable.Add throws if that index is still in the table.
					handle				= br.ReadInt32();
					_gdiHandles.Add(handle, ReadBrush(br));
					break;
				case EmfPlusRecordType.EmfCreatePen : 
					handle				= br.ReadInt32();
					_gdiHandles.Add(handle, ReadPen(br));
					break;
                case EmfPlusRecordType.EmfExtCreatePen:
                    handle              = br.ReadInt32();
                    _gdiHandles.Add(handle, ReadExtPen(br));
                    break;
				case EmfPlusRecordType.EmfExtCreateFontIndirect : 
					handle				= br.ReadInt32();
					_gdiHandles.Add(handle, ReadFont(br));
					break;
				case EmfPlusRecordType.EmfCreateMonoBrush : 
				case EmfPlusRecordType.EmfCreateDibPatternBrushPt : 
					// Pattern and monochrome brushes are not decoded; the index is bound to
					// whatever brush is selected at this moment, so later fills use a solid
					// colour.
					handle				= br.ReadInt32();
					_gdiHandles.Add(handle, _brush);
					break;
				case EmfPlusRecordType.EmfSelectObject : 
					handle				= br.ReadInt32();
					object obj;
					// A set high bit marks a stock object; GetStockObject strips it and looks up
					// the built-in table. An unknown index yields null, which matches none of the
					// checks below and changes nothing.
					if ((handle & 0x80000000) != 0)
						obj = GetStockObject(handle);	// system object
					else
						obj = _gdiHandles[handle];		// object from our list
					// Each type check updates only its own selection, so selecting a pen leaves
					// the brush and font untouched. Stock fonts are plain Font objects, not
					// MetaFont, so selecting one keeps the current font.
					if (obj is MetaFont)
						_font			= (MetaFont)obj;
					if (obj is Brush)
						_brush			= (Brush)obj;
					if (obj is Pen)
						_pen			= (Pen)obj;
					break;
				case EmfPlusRecordType.EmfDeleteObject : 
					handle				= br.ReadInt32();
                    // Only the table entry goes; a pen, brush or font currently selected stays in
                    // its field and keeps drawing until something else is selected.
                    if (_gdiHandles.Contains(handle))
                        _gdiHandles.Remove(handle);
					break;
                case EmfPlusRecordType.EmfSetTextColor:
                    // The record holds a Win32 COLORREF; ColorTranslator.FromWin32 reads it as
                    // 0x00BBGGRR, so 0x000000FF is red.
                    _textBrush = new SolidBrush(ColorTranslator.FromWin32(br.ReadInt32()));
                    break;
                case EmfPlusRecordType.EmfSetBkColor:
                    _bkBrush = new SolidBrush(ColorTranslator.FromWin32(br.ReadInt32()));
                    break;
				case EmfPlusRecordType.EmfSetTextAlign :
					// Stored as raw TA_* bits and decoded only when text is drawn.
					_textAlign			= br.ReadInt32();
					break;
				
				// simple shapes: move-to and line-to and arc
				case EmfPlusRecordType.EmfMoveToEx :
					// Converted at once, so the stored current point is already in page points.
					_currPoint			= ReadPoint(br);
					break;
				case EmfPlusRecordType.EmfLineTo :
					ptf					= ReadPoint(br);
					// Inside a path bracket the segment is added to the path; otherwise it is
					// stroked immediately. Either way the end point becomes the new current point.
					if (_path != null && _recordPath)
						_path.AddLine(_currPoint, ptf);
					else
						_graphics.DrawLine(_pen, _currPoint, ptf);
					_currPoint			= ptf;
					break;
				case EmfPlusRecordType.EmfRectangle :
					rc					= ReadRectangle(br);
					// Outside a path the interior is filled with the current brush first, then
					// outlined with the current pen, matching GDI's order.
					if (_path != null && _recordPath)
						_path.AddRectangle(rc);
					else
					{
						_graphics.FillRectangle(_brush, rc);
						_graphics.DrawRectangle(_pen, rc);
					}
					break;
				case EmfPlusRecordType.EmfEllipse :
					rc					= ReadRectangle(br);
					if (_path != null && _recordPath)
						_path.AddEllipse(rc);
					else
					{
						_graphics.FillEllipse(_brush, rc);
						_graphics.DrawEllipse(_pen, rc);
					}
					break;
				case EmfPlusRecordType.EmfRoundRect :
					rc					= ReadRectangle(br);
					sz					= ReadSize(br);
					// The record gives the full width and height of the corner ellipse, so a 20x10
					// corner is passed on as 10x5.
					sz.Width			/= 2;
					sz.Height			/= 2;
					if (_path != null && _recordPath)
						_path.AddRectangle(rc);
					else
					{
						_graphics.FillRectangle(_brush, rc, sz);
						_graphics.DrawRectangle(_pen, rc, sz);
					}
					break;
				case EmfPlusRecordType.EmfPie :
					EmfPieArc(br, true);
					break;
				case EmfPlusRecordType.EmfRoundArc :
				case EmfPlusRecordType.EmfChord :
				case EmfPlusRecordType.EmfArcTo :
					EmfPieArc(br, false);
					break;
				case EmfPlusRecordType.EmfSetArcDirection :
					// Any value other than AD_CLOCKWISE counts as counter-clockwise.
					_clockWiseArcs		= (br.ReadInt32() == AD_CLOCKWISE);
					break;

				// close, stroke, fill actions
				case EmfPlusRecordType.EmfBeginPath :
				case EmfPlusRecordType.EmfEndPath :
				case EmfPlusRecordType.EmfCloseFigure :
				case EmfPlusRecordType.EmfFillPath :
				case EmfPlusRecordType.EmfStrokeAndFillPath :
				case EmfPlusRecordType.EmfStrokePath :
				case EmfPlusRecordType.EmfAbortPath :
					// Path brackets and fill or stroke actions carry no data worth reading and are
					// handled by record type alone.
					EmfPathCommand(recordType);
					break;

				// polygon, polyline stuff
				case EmfPlusRecordType.EmfPolygon :
					// Arguments are: 16-bit points, close and fill the shape, and start from the
					// current point.
					EmfPolygon(br, false, true, false);
					break;
				case EmfPlusRecordType.EmfPolyline :
					EmfPolygon(br, false, false, false);
					break;
				case EmfPlusRecordType.EmfPolyLineTo:
					EmfPolygon(br, false, false, true);
					break;
				case EmfPlusRecordType.EmfPolygon16 :
					EmfPolygon(br, true, true, false);
					break;
				case EmfPlusRecordType.EmfPolyline16 :
					EmfPolygon(br, true, false, false);
					break;
				case EmfPlusRecordType.EmfPolylineTo16 :
					EmfPolygon(br, true, false, true);
					break;
				case EmfPlusRecordType.EmfPolyPolygon :
					EmfPolyPolygon(br, false, true);
					break;
				case EmfPlusRecordType.EmfPolyPolyline :
					EmfPolyPolygon(br, false, false);
					break;
				case EmfPlusRecordType.EmfPolyPolygon16 :
					EmfPolyPolygon(br, true, true);
					break;
				case EmfPlusRecordType.EmfPolyPolyline16 :
					EmfPolyPolygon(br, true, false);
					break;

				// bezier curves
				case EmfPlusRecordType.EmfPolyBezier:
					EmfPolyBezier(br, false, false);
					break;
				case EmfPlusRecordType.EmfPolyBezierTo:
					EmfPolyBezier(br, false, true);
					break;
				case EmfPlusRecordType.EmfPolyBezier16:
					EmfPolyBezier(br, true, false);
					break;
				case EmfPlusRecordType.EmfPolyBezierTo16:
					EmfPolyBezier(br, true, true);
					break;

				// fill mode
				case EmfPlusRecordType.EmfSetPolyFillMode :
					// Any value other than ALTERNATE selects winding; an open path picks up the
					// change at once, as a later BeginPath does.
					FillMode fill		= (br.ReadInt32() == ALTERNATE)
											? FillMode.Alternate
											: FillMode.Winding;
					_fillMode			= fill;
					if (_path != null)
						_path.FillMode	= fill;
					break;

				// save/restore state
				case EmfPlusRecordType.EmfSaveDC :
				case EmfPlusRecordType.EmfRestoreDC :
					// Save and restore record types go to one handler, which also syncs text state
					// with the DC.
					EmfPlusSaveRestoreDC(recordType, br);
					break;
				case EmfPlusRecordType.EmfSetWorldTransform :
				case EmfPlusRecordType.EmfModifyWorldTransform :
					// Both transform records are applied to the reference DC so later LPtoDP calls
					// include them.
					EmfPlusWorldTransform(recordType, br);
					break;
				case EmfPlusRecordType.EmfSetWindowExtEx :
				case EmfPlusRecordType.EmfSetWindowOrgEx :
				case EmfPlusRecordType.EmfSetViewportExtEx :
				case EmfPlusRecordType.EmfSetViewportOrgEx :
				case EmfPlusRecordType.EmfScaleViewportExtEx :
				case EmfPlusRecordType.EmfScaleWindowExtEx :
					// Window and viewport changes only alter the DC mapping; their effect shows up
					// when later points are converted.
					EmfPlusSetWindowViewPort(recordType, br);
                    break;

                case EmfPlusRecordType.EmfSetMapMode:
                    EmfSetMapMode(br);
                    break;
            }
			// Recorded after handling so the next text record can tell whether an intersect-clip
			// record came right before it.
			_previousRecord = recordType; 
			// Returning true keeps the enumeration going; false would stop it at this record.
			return true; // this is what GDI+ likes...
		}
		#endregion

		#region ** private
		private void EmfSetBkMode(BinaryReader br)
		{
			// The mode goes to the DC only; text drawing here paints a background solely when a
			// record carries ETO_OPAQUE.
			int bkMode = br.ReadInt32();

			SetBkMode(_hdcXform, bkMode);
		}
		// EMR_CLOSEFIGURE, EMR_ENDPATH, EMR_BEGINPATH, etc
		private void EmfPathCommand(EmfPlusRecordType recordType)
		{
			switch (recordType)
			{
				case EmfPlusRecordType.EmfBeginPath : 
					// A new BeginPath throws away any unfinished or unused earlier path.
					if (_path != null)
					{
						_path.Dispose();
						_path			= null;
					}
					_path				= new GraphicsPath();
					_recordPath			= true;
					_path.FillMode		= _fillMode;
					break;
				case EmfPlusRecordType.EmfEndPath : 
					// The path is kept so that a following FillPath, StrokePath or
					// StrokeAndFillPath can use it; shapes after this draw directly again.
					_recordPath			= false;
					break;
				case EmfPlusRecordType.EmfAbortPath : 
					if (_path != null)
					{
						_path.Dispose();
						_path			= null;
					}
					_recordPath			= false;
					break;
				case EmfPlusRecordType.EmfCloseFigure : 
					// Figure and flatten operations silently do nothing when no path exists.
					if (_path != null) _path.CloseFigure();
					break;
				case EmfPlusRecordType.EmfFlattenPath : 
					if (_path != null) _path.Flatten();
					break;
				case EmfPlusRecordType.EmfWidenPath : 
					if (_path != null) _path.Widen( _pen != null ? _pen : Pens.Black);
					break;
				case EmfPlusRecordType.EmfStrokePath : 
					_graphics.DrawPath(_pen, _path);
					break;
				case EmfPlusRecordType.EmfFillPath : 
					_graphics.FillPath(_brush, _path);
					break;
				case EmfPlusRecordType.EmfStrokeAndFillPath : 
					// The fill comes before the outline so the pen stroke stays visible on top.
					_graphics.FillPath(_brush, _path);
					_graphics.DrawPath(_pen, _path);
					break;
				case EmfPlusRecordType.EmfSelectClipPath : 
					break;
			}
		}
		// EMR_EXTTEXTOUT{A,W}
		private void EmfExtTextOut(BinaryReader br, bool unicode)
		{
			// EMR_EXTTEXTOUT layout: bounds, graphics mode, x and y scale, then the EMRTEXT part:
			// reference point, character count, string offset, options, clip rectangle and offset
			// to the spacing array.
			RectangleF rcClip		= ReadDeviceRect(br);
			br.ReadInt32();			// int			iGraphicsMode;
			br.ReadSingle();		// float		exScale;
			br.ReadSingle();		// float		eyScale;
			PointF ptsReference		= ReadPoint(br); // ptsReference
			int nstring				= br.ReadInt32(); // nstring;
			int offstring			= br.ReadInt32(); // offstring;
			int options				= br.ReadInt32(); // options;
			RectangleF rc			= ReadRectangle(br);
			br.ReadInt32(); // offDx;

			// A zero-length string draws nothing, not even an opaque background.
			if (nstring == 0) return;

			// clip all strings
			if ((options & ETO_CLIPPED) == 0)
			if (_clipAllStrings || _previousRecord == EmfPlusRecordType.EmfIntersectClipRect)
			{
				// With no options the clip is taken from the record bounds; an intersect-clip
				// record just before this one wins over that, and is used up so it cannot clip
				// later text.
				if (options == 0) rc = rcClip;
                if (_previousRecord == EmfPlusRecordType.EmfIntersectClipRect)
                {
                    rc = _clipRect;
                    _clipRect = RectangleF.Empty;
                }
                options |= ETO_CLIPPED;
			}

			// read bytes
			br.BaseStream.Position	= offstring - 8;
			string txt = string.Empty;
			if (unicode)
			{
				// The byte count is limited to what is left in the record, so a count larger than
				// the data yields a shorter string instead of reading past it.
				byte[] data = br.ReadBytes(ClampToRecord(br, 2L * nstring));
				for (int i = 1; i < data.Length; i += 2)
				{
					// Odd bytes are the high bytes of UTF-16 characters; clearing a high byte of
					// 0xF0 maps symbol-font characters down to the Latin range, so U+F041 becomes
					// 'A'.
					if (data[i] == 0xf0)
						data[i] = 0x0;
				}
				txt = System.Text.Encoding.Unicode.GetString(data);
			}
			else
			{
				byte[] data = br.ReadBytes(ClampToRecord(br, nstring));
				// ANSI text is decoded with the system default code page.
				txt = System.Text.Encoding.Default.GetString(data);
			}

			// draw the string!
			if (txt.Trim().Length == 0 || _font == null) return;
			// The text is offset upward by 80% of the height of a "System" font of the same size
			// and style; the temporary font exists only to measure that height.
			Font fnotes = new Font("System", _font.Font.Size, _font.Font.Style);
			int notesHeight = (int)(fnotes.Height * 0.8f);
			fnotes.Dispose();

			// The test is true for both TA_BASELINE and TA_BOTTOM, because they share bit 8.
			bool drawFromBaselinePointF = ((_textAlign & TA_BASELINE) != 0);
			if (drawFromBaselinePointF)
				ptsReference.Y += ptsReference.Y - rcClip.Bottom;

            float txty;
            // Baseline text is raised by the measured height; otherwise the offset is 3 minus 3
            // logical units converted to points, and the cast below drops its fraction, so a
            // result of 0.75 moves the text by nothing.
            if (drawFromBaselinePointF)
                txty = notesHeight;
            else
			    txty = 3 - ConvertSize(3);
			
            int txtx = 0;
			int wtxty = (int)txty;

			// Centre alignment is checked on both bits, since the TA_RIGHT bit alone would also
			// match. Centred text is shifted left by its distance from the bounds' left edge, but
			// only when the bounds are non-empty.
			if ((_textAlign & TA_CENTER) == TA_CENTER) // horizontal
			{
				if (rcClip.Width > 0 && rcClip.Height > 0)
					txtx = ((int)(ptsReference.X - rcClip.X));
			}

			// For rotated text the offset becomes a vector along the rotated vertical: at 90
			// degrees the full offset moves to X and none stays on Y.
			if (_font.FontAngle != 0)
			{
				double angle = _font.FontAngle * System.Math.PI/180;
				txtx = (int)(txty * Math.Sin(angle));
				wtxty = (int)(txty * Math.Cos(angle));
			}

			ptsReference.X -= txtx;
			ptsReference.Y -= wtxty;

            //the code only works with result to rotate 90 degree
            PointF ptRotate = ptsReference;
            // The pivot for rotating the page transform sits half the bounds' height below the
            // text position.
            ptRotate.Y += rcClip.Height / 2;

            bool clipped = ((options & ETO_CLIPPED) != 0);

			// The original transform is kept so that the rotation can be undone after drawing.
			Matrix mx = _graphics.Transform;
			if (_font.FontAngle != 0)
			{
				if (_path != null && _recordPath)
				{
					// Inside a path the whole path so far is rotated about the text position and
					// rotated back once the text is added, so only the new string ends up turned.
					Matrix m = new Matrix();
					m.RotateAt(-_font.FontAngle, ptsReference);
					_path.Transform(m);
				}
				else
				{   
					Matrix m = _graphics.Transform;
					m.RotateAt(-_font.FontAngle, ptRotate);
					_graphics.Transform = m;
				}
			}

			if (txt.Length > 0)
			{
				StringAlignment alignm = StringAlignment.Near;
				// Centre is tested before right because TA_CENTER includes the TA_RIGHT bit.
				if ((_textAlign & TA_CENTER) == TA_CENTER)
						alignm				= StringAlignment.Center;
				else if ((_textAlign & TA_RIGHT) == TA_RIGHT)
						alignm				= StringAlignment.Far;

				// ETO_OPAQUE paints the record bounds with the background colour before the text;
				// inside a path the bounds become a path rectangle instead.
				if ((options & ETO_OPAQUE) != 0)
				{
					if (_path != null && _recordPath)
						_path.AddRectangle(rcClip);
					else
						_graphics.FillRectangle(_bkBrush, rcClip);
				}
				StringFormat format		= new StringFormat(StringFormat.GenericDefault);
				format.Alignment		= alignm;
                // Clipping is applied only to unrotated text; rotated text is drawn at its point
                // with no clip.
                if (clipped && _font.FontAngle == 0)
                {
                    // A layout rectangle from the text position with huge extents, intersected
                    // with the clip, starts at the text and ends at the clip's right and bottom
                    // edges; nothing is drawn if the intersection is empty.
                    RectangleF rcText = new RectangleF(ptsReference, new SizeF(Int32.MaxValue, Int32.MaxValue));
                    rcText.Intersect(rc);
                    if (rcText.Width > 0 && rcText.Height > 0)
                    {
                        if (_path != null && _recordPath)
                            _path.AddString(txt, _font.Font.FontFamily, (int)_font.Font.Style, (float)_font.Font.SizeInPoints, rcText, format);
                        else
                            _graphics.DrawString(txt, _font, _textBrush, rcText, format);
                    }
                }
                else
                {
                    // Unclipped text is laid out from a single point, with the alignment set in
                    // the format.
                    PointF pf = ptsReference;
                    if (_path != null && _recordPath)
                        _path.AddString(txt, _font.Font.FontFamily, (int)_font.Font.Style, (float)_font.Font.SizeInPoints, pf, format);
                    else
                        _graphics.DrawString(txt, _font, _textBrush, pf, format);
                }
			}

            // Puts back the transform or path orientation changed before drawing, so later records
            // are unaffected by this rotation.
            if (_font.FontAngle != 0)
            {
                if (_path != null && _recordPath)
                {
                    Matrix m = new Matrix();
                    m.RotateAt(_font.FontAngle, ptsReference);
                    _path.Transform(m);
                }
                else _graphics.Transform = mx;
            }
        }

        // look up system default objects
        private object GetStockObject(int handle)
        {
            // The stock table is static and filled on first use, so all instances share it. Keys
            // are stock object indices with the high bit removed; index 9 has no entry, and all
            // font slots map to Control.DefaultFont.
            if (_sysObjects == null)
            {
                _sysObjects = new Hashtable();
                _sysObjects.Add(0, Brushes.White);		//WHITE_BRUSH
                _sysObjects.Add(1, Brushes.LightGray);	//LTGRAY_BRUSH
                _sysObjects.Add(2, Brushes.Gray);		//GRAY_BRUSH
                _sysObjects.Add(3, Brushes.DarkGray);	//DKGRAY_BRUSH
                _sysObjects.Add(4, Brushes.Black);	//BLACK_BRUSH
                _sysObjects.Add(5, Brushes.Transparent);	//NULL_BRUSH
                _sysObjects.Add(6, Pens.White);	//WHITE_PEN
                _sysObjects.Add(7, Pens.Black);	//BLACK_PEN
                _sysObjects.Add(8, Pens.Transparent);	//NULL_PEN
                _sysObjects.Add(10, Control.DefaultFont);	//OEM_FIXED_FONT
                _sysObjects.Add(11, Control.DefaultFont);	//ANSI_FIXED_FONT
                _sysObjects.Add(12, Control.DefaultFont);	//ANSI_VAR_FONT
                _sysObjects.Add(13, Control.DefaultFont);	//SYSTEM_FONT
                _sysObjects.Add(14, Control.DefaultFont);	//DEVICE_DEFAULT_FONT
                _sysObjects.Add(15, Control.DefaultFont);	//DEFAULT_PALETTE
                _sysObjects.Add(16, Control.DefaultFont);	//SYSTEM_FIXED_FONT
                _sysObjects.Add(17, Control.DefaultFont);	//DEFAULT_GUI_FONT
                _sysObjects.Add(18, Brushes.White);		//DC_BRUSH
                _sysObjects.Add(19, Pens.White);		//DC_PEN
            }
            // Example: 0x80000007 masks to 7 and returns Pens.Black. A handle without the high bit
            // returns null.
            if ((handle & 0x80000000L) != 0)
			{
				handle &= 0x7FFFFFFF;
				return _sysObjects[handle];
			}
			return null;
		}

		// EMR_SAVEDC, EMR_RESTOREDC
		private void EmfPlusSaveRestoreDC(EmfPlusRecordType recordType, BinaryReader br)
		{
			// Colours and alignment live in fields, so they are written into the DC before SaveDC
			// to be part of the saved state.
			IntPtr hdc = _hdcXform;
			switch (recordType)
			{
				case EmfPlusRecordType.EmfSaveDC : 
					SetTextAlign(hdc, _textAlign);
					SetTextColor(hdc, ColorTranslator.ToWin32(_textBrush.Color));
					SetBkColor(hdc, ColorTranslator.ToWin32(_bkBrush.Color));
					SaveDC(hdc);
					break;
				case EmfPlusRecordType.EmfRestoreDC : 
					// GDI takes a negative argument as a count back from the latest save, so -1
					// restores the most recent one. The text state is read back from the DC
					// afterwards; pen, brush, font and path fields are not part of this and keep
					// their values.
					RestoreDC(hdc, br.ReadInt32());
					_textAlign = GetTextAlign(hdc);
					_textBrush = new SolidBrush(ColorTranslator.FromWin32(GetTextColor(hdc)));
					_bkBrush = new SolidBrush(ColorTranslator.FromWin32(GetBkColor(hdc)));
					break;
			}
		}

		// EMR_SETWORLDTRANSFORM, EMR_MODIFYWORLDTRANSFORM
		private void EmfPlusWorldTransform(EmfPlusRecordType recordType, BinaryReader br)
		{
			IntPtr hdc = _hdcXform;

			// The six transform floats always come first; ModifyWorldTransform's mode follows them
			// in the record.
			float[] xform = ReadTransform(br);
			int ret = 0;
			switch (recordType)
			{
				case EmfPlusRecordType.EmfSetWorldTransform : 
					ret = SetWorldTransform(hdc, xform);
					break;
				case EmfPlusRecordType.EmfModifyWorldTransform : 
					int mode = br.ReadInt32();
					ret = ModifyWorldTransform(hdc, xform, mode);
					break;
			}
			// A failed GDI call is only written to the console; rendering continues with the DC
			// unchanged.
			if (ret == 0)
				Console.WriteLine("EmfPlusWorldTransform failed.");

			// Runs only if the DC is not in advanced mode: the page transform is then set to the
			// translation part alone, converted to points, so eDx 96 at 96 dpi becomes a 72-point
			// shift.
			if (GetGraphicsMode(_hdcXform) != GM_ADVANCED)
			{
				float x = xform[4] * 72 / _dpi.X;
				float y = xform[5] * 72 / _dpi.Y;
				Matrix tmp = new Matrix(1, 0, 0, 1, x, y);
				_graphics.Transform = tmp;
			}
		}

		// EMR_SETWINDOWEXTEX, ETC.
		private void EmfPlusSetWindowViewPort(EmfPlusRecordType recordType, BinaryReader br)
		{
			// Each case forwards the record's integers to the matching GDI call on the reference
			// DC, so the window and viewport mapping follows the metafile.
			IntPtr hdc = _hdcXform;

			int ret = 0;
			switch (recordType)
			{
				case EmfPlusRecordType.EmfScaleViewportExtEx : 
				case EmfPlusRecordType.EmfScaleWindowExtEx : 
					// Scale records carry numerator and denominator pairs; x numerator 2 with
					// denominator 1 doubles that extent.
					int xn = br.ReadInt32();
					int xd = br.ReadInt32();
					int yn = br.ReadInt32();
					int yd = br.ReadInt32();
					if (recordType == EmfPlusRecordType.EmfScaleViewportExtEx)
						ret = ScaleViewportExtEx(hdc, xn, xd, yn, yd, IntPtr.Zero);
					else 
						ret = ScaleWindowExtEx(hdc, xn, xd, yn, yd, IntPtr.Zero);
					break;
				case EmfPlusRecordType.EmfSetWindowExtEx : 
				case EmfPlusRecordType.EmfSetViewportExtEx : 
					int x = br.ReadInt32();
					int y = br.ReadInt32();
					if (recordType == EmfPlusRecordType.EmfSetViewportExtEx)
						ret = SetViewportExtEx(hdc, x, y, IntPtr.Zero);
					else
						ret = SetWindowExtEx(hdc, x, y, IntPtr.Zero);
					break;
				case EmfPlusRecordType.EmfSetWindowOrgEx : 
				case EmfPlusRecordType.EmfSetViewportOrgEx : 
					int dx = br.ReadInt32();
					int dy = br.ReadInt32();
					if (recordType == EmfPlusRecordType.EmfSetViewportOrgEx)
						ret = SetViewportOrgEx(hdc, dx, dy, IntPtr.Zero);
					else
						ret = SetWindowOrgEx(hdc, dx, dy, IntPtr.Zero);
					break;
			}
			// Failures are only logged; the record is otherwise ignored.
			if (ret == 0)
				Console.WriteLine("EmfPlusSetWindowViewPort failed");
		}

        // EMR_SETMAPMODE
        private void EmfSetMapMode(BinaryReader br)
        {
            // Changing the mapping mode changes how LPtoDP, and so every later point and size, is
            // converted.
            int iMode = br.ReadInt32();
            SetMapMode(_hdcXform, iMode);
        }

        // Logical to device, scaled by resolution
		internal PointF ConvertPoint(PointF ptf)
		{
			// The fraction is dropped before LPtoDP because GDI maps integer points only.
			Point point = Point.Truncate(ptf);
			LPtoDP(_hdcXform, ref point, 1);
			ptf = point;

			// Device pixels become points at 72 per inch, then the destination scale and offset
			// apply: 96 pixels at 96 dpi gives 72 points, and with scale 0.5 and offset 10 the
			// result is 46.
			ptf.X = ptf.X * 72 / _dpi.X;
			ptf.Y = ptf.Y * 72 / _dpi.Y;
			if (_xform != null)
			{
				ptf.X = ptf.X * _xform[0] + _xform[2];
				ptf.Y = ptf.Y * _xform[1] + _xform[3];
			}
			return ptf;
		}

        // Converts a logical number along Y, scaled by resolution
        internal float ConvertNumber(float num)
        {
            // Only the Y result is used, so the number is scaled as a vertical length and also
            // carries the mapping's Y origin.
            PointF ptf = new PointF(num, num);
            Point point = Point.Truncate(ptf);
            LPtoDP(_hdcXform, ref point, 1);
            num = point.Y * 72 / _dpi.Y;
            return num;
        }

		// Same for SizeF...
		internal SizeF ConvertSize(SizeF szf)
		{
            // Sizes are taken as the distance between the converted origin and the converted end
            // point, so mapping offsets cancel out; the absolute value keeps sizes positive under
            // a flipped axis.
            PointF ptf1 = ConvertPoint(PointF.Empty); 
			PointF ptf2 = ConvertPoint(new PointF(szf.Width, szf.Height));
            return new SizeF(Math.Abs(ptf2.X - ptf1.X), Math.Abs(ptf2.Y - ptf1.Y));
		}

        // Convert scalar for anti-aliased fonts
        internal float ConvertSize(float size)
        {
            // Only the vertical difference is returned, matching GDI's use of logical height for
            // fonts and pen widths.
            PointF ptf1 = ConvertPoint(PointF.Empty);
            PointF ptf = ConvertPoint(new PointF(size, size));

            return Math.Abs(ptf.Y - ptf1.Y);
        }

		// and RectangleF
		internal RectangleF ConvertRectangle(RectangleF rc)
		{
			// Location and size are converted separately, so a flipped mapping gives a positive
			// size anchored at the converted first corner.
			rc.Location			= ConvertPoint(rc.Location);
			rc.Size				= ConvertSize(rc.Size);
			return rc;
		}

		// EMR_STRETCHDIBITS
		private void EmfStretchDIBBits(BinaryReader br, byte[] data, RectangleF rcImage, RectangleF rcClip, 
			int dwRop, int offBmiSrc, int cbBmiSrc, int offBitsSrc, int cbBitsSrc)
		{
			// The image is parsed from the record's buffer using the offsets and sizes from the
			// record; an invalid image draws nothing and leaves any stored mask alone.
			FImageDIB img = new FImageDIB(br, data, offBmiSrc, cbBmiSrc, offBitsSrc, cbBitsSrc);
			if (!img.IsValid) return;

			// get xor mask
			if (dwRop == SRCAND && img.IsMonochrome)
			{
				// A monochrome SRCAND image is kept as a mask instead of being drawn, waiting for
				// the image that completes the pair.
				_mask = img;
				return;
			}
			else
			// apply xor mask
			if (_mask != null && img.Size == _mask.Size)
			{
				// The mask is combined only with an image of the same size. Drawing any image
				// clears the stored mask, so a mask pairs only with the next image drawn.
				if (dwRop == SRCINVERT) img.SetMask(_mask);
				if (dwRop == SRCPAINT && img.IsMonochrome) img = _mask;
			}

			// draw the image
			_graphics.DrawImage(img, rcImage);
			_mask = null;
		}

		// EMR_PIE, EMR_ARC, EMR_CHORD
		private void EmfPieArc(BinaryReader br, bool pie)
		{
			// The two points are the radial start and end points; angles come from the ellipse
			// centre to each of them.
			RectangleF rc	= ReadRectangle(br);
			PointF pt1		= ReadPoint(br);
			PointF pt2		= ReadPoint(br);
			// elipse center
			float rx		= rc.Width / 2;
			float ry		= rc.Height / 2;
            float cx = rc.X + rx;
            float cy = rc.Y + ry;
			// start- and end- angles
            float ratio = ry > 0 ? ry / rx : 1;
            float ang1 = (float)Math.Atan2(pt1.Y - cy, ratio * (pt1.X - cx));
            float ang2 = (float)Math.Atan2(pt2.Y - cy, ratio * (pt2.X - cx));
			// convert to Graphics.Arc args
			ang1 = (float)Math.Round(ang1 * 180.0F / Math.PI, 4);
			ang2 = (float)Math.Round(ang2 * 180.0F / Math.PI, 4);
			// Forces the sweep direction: clockwise with start 0 and end 90 turns the end into
			// -270, a sweep of -270; counter-clockwise with start 90 and end 0 turns the end into
			// 360, a sweep of 270.
			if (_clockWiseArcs)
			{ while (ang2 > ang1) { ang2 -= 360; } }
			else
				{ while (ang2 < ang1) { ang2 += 360; } }
			// draw the arc
            if (_path != null && _recordPath)
            {
                // Path arcs use the rectangle rounded to whole units, while direct drawing keeps
                // fractions.
                if (pie)
                    _path.AddPie(Rectangle.Round(rc), ang1, ang2 - ang1);
                else
                    _path.AddArc(Rectangle.Round(rc), ang1, ang2 - ang1);
            }
            else
            {
                if (pie)
                {
                    // Pies are filled then outlined; chords and arc-to records draw only the open
                    // arc.
                    _graphics.FillPie(_brush, rc, ang1, ang2 - ang1);
                    _graphics.DrawPie(_pen, rc, ang1, ang2 - ang1);
                }
                else
                    _graphics.DrawArc(_pen, rc, ang1, ang2 - ang1);
            }
		}

		// whether a record holds count items of itemSize bytes after the current position
		private static bool FitsInRecord(BinaryReader br, int count, int itemSize)
		{
			// Example: three 8-byte points need 24 bytes after the current position. A negative
			// count never fits, and the long product cannot overflow.
			long remaining = br.BaseStream.Length - br.BaseStream.Position;
			return count >= 0 && (long)count * itemSize <= remaining;
		}

		// limits a byte count to what is left in the record
		private static int ClampToRecord(BinaryReader br, long count)
		{
			// Returns a count between zero and the bytes left, so a count past the end is cut down
			// to what remains.
			long remaining = Math.Max(0, br.BaseStream.Length - br.BaseStream.Position);
			return (int)Math.Max(0, Math.Min(count, remaining));
		}

		// EMR_POLYGON(16), EMR_POLYLINE(16), EMR_POLYLINETO(16)
		private void EmfPolygon(BinaryReader br, bool shortPoints, bool close, bool useCurrent)
		{
			// read params
			RectangleF rc	= ReadRectangle(br);
			// The count is checked against the bytes left before any array is allocated, so an
			// oversized or negative count skips the record.
			int cpts		= br.ReadInt32();
			if (!FitsInRecord(br, cpts, shortPoints ? 4 : 8))
				return;
			// The "to" variants start from the current point, which is not in the record: a count
			// of 3 becomes 4 points with the current point first.
			if (useCurrent) 
                cpts++;
			// read points
			PointF[] pts	= new PointF[cpts];
            int first = 0;
			if (useCurrent) pts[first++] = _currPoint;
			for (int i = first; i < cpts; i++)
				pts[i]		= shortPoints ? ReadPointShort(br) : ReadPoint(br);
			// render
            if (_path != null && _recordPath)
            {
                if (close)
                    _path.AddPolygon(pts);
                else
                    _path.AddLines(pts);
            }
            else
            {
                if (close)
                {
                    // Closed shapes are filled with the current brush and fill mode handling of
                    // the page, then outlined.
                    _graphics.FillPolygon(_brush, pts);
                    _graphics.DrawPolygon(_pen, pts);
                }
                else
                    _graphics.DrawLines(_pen, pts);
            }
            // After a "to" record the current point moves to the last point drawn.
            if (useCurrent) _currPoint = pts[cpts - 1];
		}

		// EMR_POLYPOLYGON(16)
		private void EmfPolyPolygon(BinaryReader br, bool shortPoints, bool close)
		{
			// read header
			RectangleF rc	= ReadRectangle(br);
			int npoly		= br.ReadInt32();
			int cpolys		= br.ReadInt32();
			// The per-polygon counts are validated as 4-byte values before reading; each polygon's
			// points are checked again before it is read.
			if (!FitsInRecord(br, npoly, 4))
				return;
            int[] poly      = new int[npoly];
            int i, j;
			// read poly counts
			for (i = 0; i < npoly; i++)
                poly[i]       = br.ReadInt32();
			// read individual polygons
			for (i = 0; i < npoly; i++)
			{
                int cpts        = poly[i];
                // A polygon whose points do not fit ends the record; polygons already drawn stay
                // drawn.
                if (!FitsInRecord(br, cpts, shortPoints ? 4 : 8))
                    return;
                PointF[] pts    = new PointF[cpts];
				for (j = 0; j < cpts; j++)
                    pts[j] = shortPoints ? ReadPointShort(br) : ReadPoint(br);
				// render
                if (_path != null && _recordPath)
                {
                    if (close)
                        _path.AddPolygon(pts);
                    else
                        _path.AddLines(pts);
                }
                else
                {
                    if (close)
                    {
                        _graphics.FillPolygon(_brush, pts);
                        _graphics.DrawPolygon(_pen, pts);
                    }
                    else
                        _graphics.DrawLines(_pen, pts);
                }
			}
		}

		// EMR_POLYBEZIER(16), EMR_POLYBEZIERTO(16)
		private void EmfPolyBezier(BinaryReader br, bool shortPoints, bool useCurrent)
		{
			// read params
			RectangleF rc	= ReadRectangle(br);
			int cpts		= br.ReadInt32();
			// Validation uses the count stored in the record, before the current point is added.
			if (!FitsInRecord(br, cpts, shortPoints ? 4 : 8))
				return;
            // The "to" form leaves out its start point; adding the current point gives the 1 + 3n
            // points that DrawBeziers and AddBeziers need.
            if (useCurrent) 
                cpts++;
			// read points
			PointF[] pts	= new PointF[cpts];
            int first = 0;
			if (useCurrent) pts[first++] = _currPoint;
            for (int i = first; i < pts.Length; i++)
				pts[i]		= shortPoints ? ReadPointShort(br) : ReadPoint(br);
			// draw bezier
            if (_path != null && _recordPath)
                _path.AddBeziers(pts);
            else
                _graphics.DrawBeziers(_pen, pts);
			// The last point of the final curve becomes the current point.
			if (useCurrent) _currPoint = pts[pts.Length-1];
		}

		// basic primitives

		internal RectangleF ReadDeviceRect(BinaryReader br)
		{
			// Bounds rectangles are in device pixels, so they skip LPtoDP and go straight from
			// pixels to points, then through the destination scale.
			float x1			= br.ReadInt32() * 72 / _dpi.X;
			float y1			= br.ReadInt32() * 72 / _dpi.Y;
			float x2			= br.ReadInt32() * 72 / _dpi.X;
			float y2			= br.ReadInt32() * 72 / _dpi.Y;
			if (_xform != null)
			{
				x1 = x1 * _xform[0] + _xform[2];
				y1 = y1 * _xform[1] + _xform[3];
				x2 = x2 * _xform[0] + _xform[2];
				y2 = y2 * _xform[1] + _xform[3];
            }
            // Bounds are inclusive, hence the +1: pixels 0 to 95 at 96 dpi give X2 of 71.25 and a
            // width of 72.25.
            return new RectangleF(x1, y1, x2 - x1 + 1, y2 - y1 + 1);
        }

        /// <summary>
        /// Reads left, top, right, bottom as two converted points; right and bottom are inclusive,
        /// so one unit is added to width and height.
        /// </summary>
        internal RectangleF ReadRectangle(BinaryReader br)
		{
			PointF pt1		= ReadPoint(br);
			PointF pt2		= ReadPoint(br);
			return new RectangleF(pt1.X, pt1.Y, pt2.X - pt1.X + 1, pt2.Y - pt1.Y + 1);
		}

		internal PointF ReadPoint(BinaryReader br)
		{
			// Reads two 32-bit logical coordinates and converts them to page points.
			Point ptf	= new Point();
			ptf.X		= br.ReadInt32();
			ptf.Y		= br.ReadInt32();
			return ConvertPoint(ptf);
		}

		internal PointF ReadPointShort(BinaryReader br)
		{
			// Same as ReadPoint but for the 16-bit point records; the values are sign-extended.
			Point ptf	= new Point();
			ptf.X		= br.ReadInt16();
			ptf.Y		= br.ReadInt16();
			return ConvertPoint(ptf);
		}

		internal SizeF ReadSize(BinaryReader br)
		{
            // A size stored as a point is measured from the converted origin, so mapping offsets
            // do not leak into the result; unlike ConvertSize, the sign is kept.
            PointF ptf1 = ConvertPoint(PointF.Empty);
            PointF ptf2 = ReadPoint(br);
            return new SizeF(ptf2.X - ptf1.X, ptf2.Y - ptf1.Y);
        }
    
		// records

		private Brush ReadBrush(BinaryReader br)
		{
			// LOGBRUSH fields: style, colour, hatch. A null brush style gives a transparent brush,
			// and every other style, hatched ones included, becomes a solid brush of the colour.
			int brStyle		= br.ReadInt32();
            int brClr		=           br.ReadInt32();
                            br.ReadInt32();
			Color clr		= (brStyle == BS_NULL) ? Color.Transparent : ColorTranslator.FromWin32(brClr);
			return new SolidBrush(clr);
		}

		private Pen ReadPen(BinaryReader br)
		{
			// LOGPEN fields: style, width stored as a point whose X is used, and colour. The width
			// goes through the mapping, and a zero width becomes 1.
			int penStyle	= br.ReadInt32();
			SizeF szfWidth   = ReadSize(br);
			int penClr		= br.ReadInt32();
			return CreatePen(penClr, szfWidth.Width != 0 ? szfWidth.Width : 1, penStyle);
		}

        private Pen ReadExtPen(BinaryReader br)
        {
            // The first four values are the pattern bitmap offsets and sizes, which are not used.
            br.ReadInt32();
            br.ReadInt32();
            br.ReadInt32();
            br.ReadInt32();
            // The value read after the four skipped fields is used as the pen style, and the next
            // one as the width in logical units.
            int brStyle = br.ReadInt32();
            int szfWidth = br.ReadInt32();
            br.ReadInt32();
            int penClrBrush = br.ReadInt32();
            br.ReadInt32();
            br.ReadInt32();
            // The width is mapped through the DC's vertical scale, as for font heights.
            return CreatePen(penClrBrush, ConvertSize(szfWidth), brStyle);
        }

        private Pen CreatePen(int color, float width, int style)
		{
			// Only the bits inside the style mask are compared, so extra flag bits above it do
			// not affect PS_NULL transparency or the dash pattern.
			style			&= PS_STYLE_MASK;
			// A null pen gets a transparent colour, so its strokes are invisible while code that
			// strokes unconditionally still has a pen.
			Color clr		= (style == PS_NULL) ? Color.Transparent : ColorTranslator.FromWin32(color);
			Pen pen			= new Pen(clr, (width == 0) ? 1 : width);
			// Styles without a case here, solid and null included, keep the default solid dash
			// style.
			switch (style)
			{
				case PS_DASH:
					pen.DashStyle = DashStyle.Dash;
					break;
				case PS_DOT:
					pen.DashStyle = DashStyle.Dot;
					break;
				case PS_DASHDOT:
					pen.DashStyle = DashStyle.DashDot;
					break;
				case PS_DASHDOTDOT:
					pen.DashStyle = DashStyle.DashDotDot;
					break;
			}
			return pen;
		}

		private MetaFont ReadFont(BinaryReader br)
		{
			// The font is built immediately, so its size reflects the mapping in effect when the
			// creation record is played, not when it is selected.
			return new MetaFont(this, br);
		}

		private float[] ReadTransform(BinaryReader br)
		{
			// Reads the six XFORM singles in the order the GDI transform calls expect.
			float[] xform = new float[6];
			for (int i = 0; i < xform.Length; i++)
				xform[i] = br.ReadSingle();
			return xform;
		}
		#endregion
	}
}
