/*
 * Turns filled and outlined vector shapes into shape-definition tags for a Flash movie, with FArc
 * and FBeziers as concrete shapes that emit edge records. FShape holds the shared state: bounds,
 * line style, fill settings, and a transform stored as fixed-point integers. Setters for geometry,
 * line and fill clear _defineWritten, so the next AddToObjectList call builds a fresh
 * DTDefineShape3, adds fill and line styles through FillShapeHeader, appends edge records, and
 * then places the object unless it is embedded. Image fills encode pixels either losslessly or as
 * JPEG, and the resulting bitmap tag is kept for FillShapeHeader to add to the object list ahead
 * of the shape.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using C1.C1Flash.Base;
using C1.Util.Localization;

namespace C1.C1Flash {
	public abstract class FShape : FObject {
		/// <summary>
		/// Shape bounds, used for the shape tag, the centre of rotation and scaling, the gradient
		/// matrix and the bitmap fill matrix.
		/// </summary>
		internal FRect _bounds;
		internal int _lineWidth = 20;
		internal Color _lineColor = Color.Black;
		/// <summary>
		/// Index returned by AddLineStyle in FillShapeHeader, referenced by the first
		/// ShapeRecChange that FArc and FBeziers emit.
		/// </summary>
		internal uint _lineStyleID = 1;

		/// <summary>
		/// Fill style indices written into the first ShapeRecChange. FillShapeHeader sets
		/// _fillStyleID0 and copies it to _fillStyleID1 only in Winding mode; otherwise
		/// _fillStyleID1 keeps its value, 0 by default.
		/// </summary>
		internal uint _fillStyleID0 = 1;

		internal uint _fillStyleID1;

		/// <summary>
		/// Transform values are kept as 16.16 fixed point, so 0x10000 is a scale of 1.0. HasMatrix
		/// treats these defaults as no transform.
		/// </summary>
		internal int _scaleX = 0x10000;
		internal int _scaleY = 0x10000;
		internal int _translateX;
		internal int _translateY;
		/// <summary>
		/// Rotation in degrees times 0x10000; for example, 90 degrees is stored as 5898240.
		/// </summary>
		internal int _rotation;
		/// <summary>
		/// Kept between 0 and 1 by the Opacity setter; any value below 1 makes HasColorMatrix
		/// report a colour transform.
		/// </summary>
		internal double _opacity = 1;

		internal FFillType _fillType = FFillType.SOLID_FILL;
		internal Color _solidFillColor = Color.White;
		/// <summary>
		/// Holds the bitmap tag, size and tile flag from the latest FillJpeg or FillBitmap call.
		/// </summary>
		internal BmpData _bitmapFill = new BmpData();
		internal FImageFillType _imageFillType = FImageFillType.Fill;

		/// <summary>
		/// Set by SetGradientFillMatrix from the bounds at that moment.
		/// </summary>
		internal FMatrix _fillMatrix = new FMatrix();
		internal FGradient _fillGradient = new FGradient();

		internal FillMode _fillMode;
		internal ushort _tiledFillBitmapID;
		internal FMatrix _tiledFillBitmapMatrix;
		internal ushort _clippedFillBitmapID;
		internal FMatrix _clippedFillBitmapMatrix;

		protected FShape(int xmin, int ymin, int xmax, int ymax)
		{
			_bounds = new FRect(xmin, ymin, xmax, ymax);
		}

		protected FShape(System.Drawing.Rectangle rectangle):this(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom)
		{
		}

		public FillMode FillMode 
		{ 
			get
			{
				return _fillMode;
			}
			set
			{
				// Only a real change invalidates the written definition, so assigning the same
				// value does not force the shape tag to be rebuilt; the other setters follow the
				// same pattern.
				if(value != _fillMode)
				{
					_fillMode = value;
					_defineWritten = false;
				}
			}
		}

		public FImageFillType ImageFillType
		{
			get
			{
				return _imageFillType;
			}
			set
			{
				if(value != _imageFillType)
				{
					_imageFillType = value;
					_defineWritten = false;
				}
			}
		}

		public Rectangle Bounds
		{
			get
			{
				return _bounds.ToRectangle();
			}
			set
			{
				if(value != this.Bounds)
				{
					_bounds = new FRect(value);
					_defineWritten = false;
				}
			}
		}

		public System.Drawing.Color LineColor
		{
			get
			{
				return _lineColor;
			}
			set
			{
				if(value != _lineColor)
				{
					_lineColor = value;
					_defineWritten = false;
				}
			}
		}

		public int LineWidth
		{
			get
			{
				return _lineWidth;
			}
			set
			{
				// Negative widths are clamped to 0, and a width of 0 makes FillShapeHeader add no
				// line style.
				if(value < 0)
					value = 0;
				if(value != _lineWidth)
				{
					_lineWidth = value;
					_defineWritten = false;
				}
			}
		}

		public void Rotate(float degree)
		{
			// Replaces any earlier rotation rather than adding to it, as Scale and Translate do
			// for their values. These methods only store fields read by HasMatrix and CreateMatrix
			// and leave _defineWritten untouched; the shape tag built here does not read them.
			_rotation = (int)(degree * 0x10000);
			return;
		}

		public void Scale(float scaleX, float scaleY)
		{
			// For example, Scale(1.5f, 0.5f) stores 98304 and 32768.
			_scaleX = (int)(scaleX * 0x10000);
			_scaleY = (int)(scaleY * 0x10000);
			return;
		}

		public void Translate(int offsetX, int offsetY)
		{
			// Offsets are in bounds units and are added after the centre correction in
			// CreateMatrix.
			_translateX = offsetX;
			_translateY = offsetY;
			return;
		}

		[C1Description("Resets the coordinate transformation caused by previous call on Translate, Rotate or Scale methods.")]
		public void ResetTransform()
		{
			_translateX = 0;
			_translateY = 0;
			_rotation = 0;
			_scaleX = 0x10000;
			_scaleY = 0x10000;
			return;
		}

		public double Opacity
		{
			get
			{
				return _opacity;
			}
			set
			{
				// Out-of-range values throw instead of being clamped. No _defineWritten change
				// follows, because opacity is read by CreateColorMatrix.
				if(value < 0d || value > 1d)
					throw new ArgumentOutOfRangeException("Opacity", C1Localizer.GetString("Value should between 0.00 and 1.00."));
				_opacity = value;
			}
		}

		/// <summary>
		/// Clear filling.
		/// </summary>
		public void ClearFilling()
		{
			// Leaves the stored colour, gradient and bitmap in place; FillShapeHeader then adds no
			// fill style.
			_fillType = FFillType.NO_FILL;
			_defineWritten = false;
		}


		/// <summary>
		/// Use solid color to fill the shape.
		/// </summary>
		/// <param name="color">Color used to fill</param>
		public void FillSolidColor(Color color)
		{
			_fillType = FFillType.SOLID_FILL;
			_solidFillColor = color;
			_defineWritten = false;
		}

		/// <summary>
		/// Clears the gradient color and sets new gradient fill color. 
		/// </summary>
		/// <param name="blend">Specifies a multicolored linear or radial gradient.</param>
		/// <param name="linear">If the value of this parameter is true, it clears and resets the fill colors of linear gradient; otherwise, it clears and resets the fill colors of radial gradient.</param>
		public void FillGradientColor(ColorBlend blend, bool linear)
		{
			// SetGradientFillMatrix sets the fill type and matrix. Nulling _fillGradient makes the
			// first AddGradientFillColor create a new gradient instead of appending to the old
			// one.
			SetGradientFillMatrix(linear);
			_fillGradient = null; //Clear xxxFill's colors
			// Positions from 0 to 1 are scaled to a byte ratio with truncation, so 0.5 gives 127.
			// Positions must have at least as many entries as Colors, or indexing throws.
			for (int i = 0; i < blend.Colors.Length; i++)
				AddGradientFillColor((byte)(blend.Positions[i] * 255), blend.Colors[i], linear);
			_defineWritten = false;
		}

		/// <summary>
		/// Clears the gradient color and sets new gradient fill style.
		/// </summary>
		/// <param name="a">Color get at the center for radial gradient fill or at one side for linear gradient fill.</param>
		/// <param name="b">Color get at the surrounding for radial gradient fill or at the other side for linear gradient fill.</param>
		/// <param name="linear">If the value of this parameter is true, it clears and resets the fill colors of linear gradient; otherwise, it clears and resets the fill colors of radial gradient.</param>
		public void FillGradientColor(Color a, Color b, bool linear)
		{
			SetGradientFillMatrix(linear);
			_fillGradient = null; //Clear xxxFill's colors
			// Two stops at ratios 0 and 255, so colour a runs to colour b across the full
			// gradient.
			AddGradientFillColor(0, a, linear);
			AddGradientFillColor(0xff, b, linear);
			_defineWritten = false;
		}

		internal virtual void SetGradientFillMatrix(bool linear)
		{
			_fillType = linear ? FFillType.LINEAR_GRADIENT_FILL : FFillType.RADIAL_GRADIENT_FILL;
			// Centre of the bounds, used as the gradient matrix translation.
			int x = (_bounds.XMin + _bounds.XMax) / 2;
			int y = (_bounds.YMin + _bounds.YMax) / 2;
			int scalex, scaley;
			if (!linear) //radial
			{
				// The radial scale uses the bounds diagonal for both axes; for example, 3000 by
				// 4000 gives 5000/0x8000 ≈ 0.1526. The linear scale uses each axis's own size. The
				// matrix is taken from the bounds at call time, and a later Bounds change leaves
				// it as it is.
				float rx = (float)Math.Sqrt((double)(_bounds.Width * _bounds.Width + _bounds.Height * _bounds.Height)) / (0x8000);
				scalex = Constants.FloatToFixed(rx);
				scaley = Constants.FloatToFixed(rx);
			}
			else //linear
			{
				float rx = (float)_bounds.Width / (0x8000);
				float ry = (float)_bounds.Height / (0x8000);
				scalex = Constants.FloatToFixed(rx);
				scaley = Constants.FloatToFixed(ry);
			}
			_fillMatrix = new FMatrix(scalex, scaley, 0, 0, x, y);
			_defineWritten = false;
		}

		private void AddGradientFillColor(byte ratio, Color linearFillColor, bool linear)
		{
			_fillType = linear ? FFillType.LINEAR_GRADIENT_FILL : FFillType.RADIAL_GRADIENT_FILL;
			FColor colorRef = new FColor(linearFillColor);

			// Lazily recreates the gradient after FillGradientColor cleared it; records are
			// appended in call order.
			if (_fillGradient == null)
				_fillGradient = new FGradient();
			FGradRecord record = new FGradRecord(ratio, colorRef);
			_fillGradient.Add(record);
			_defineWritten = false;
		}

		private void GetBmpData(Bitmap bmp, ref byte[] bmpdata, ref byte[] palette, ref BMPFormat format)
		{
			Rectangle rect = new Rectangle(Point.Empty, bmp.Size);
			// Locked with the bitmap's own pixel format, so the raw bytes match the format switch
			// below.
			BitmapData bmpData = bmp.LockBits(rect, ImageLockMode.ReadOnly, bmp.PixelFormat);
			// For alpha formats, each palette entry gets four bytes with alpha forced to 0xff;
			// otherwise it gets three bytes, R, G and B.
			bool ishavealpha = Image.IsAlphaPixelFormat(bmp.PixelFormat);
			palette = null;
			if (bmp.Palette != null)
				if (bmp.Palette.Entries.Length <= 256)
				{
					int bytesperpixel = ishavealpha ? 4 : 3;
					palette = new byte[bmp.Palette.Entries.Length * bytesperpixel];
					for (int i = 0; i < bmp.Palette.Entries.Length; i++)
					{
						Color color = bmp.Palette.Entries[i];
						palette[i * bytesperpixel + 0] = color.R;
						palette[i * bytesperpixel + 1] = color.G;
						palette[i * bytesperpixel + 2] = color.B;
						if (ishavealpha)
							palette[i * bytesperpixel + 3] = 0xff;
					}
				}
			bmpdata = null;
			// The 16-bit formats set bmp16Bit but leave bmpdata null. The 24- and 32-bit inputs
			// are all expanded to four bytes per pixel, and 8-bit indexed keeps the raw indices
			// alongside the palette.
			switch (bmp.PixelFormat)
			{
				case PixelFormat.Format16bppRgb555:
				case PixelFormat.Format16bppRgb565:
				case PixelFormat.Format16bppArgb1555:
					format = BMPFormat.bmp16Bit;
					break;
				case PixelFormat.Format24bppRgb:
					format = BMPFormat.bmp32Bit;
					bmpdata = GetBmpData(bmpData, 3, false);
					break;
				case PixelFormat.Format32bppRgb:
					format = BMPFormat.bmp32Bit;
					bmpdata = GetBmpData(bmpData, 4, false);
					break;
				case PixelFormat.Format32bppArgb:
					format = BMPFormat.bmp32Bit;
					bmpdata = GetBmpData(bmpData, 4, true);
					break;
				case PixelFormat.Format32bppPArgb:
					format = BMPFormat.bmp32Bit;
					bmpdata = GetBmpData(bmpData, 4, true);
					break;
				case PixelFormat.Format8bppIndexed:
					format = BMPFormat.bmp8Bit;
					bmpdata = GetIndexedBmpData(bmpData);
					break;
			}
			// Unlocking only after the copy keeps Scan0 valid while the unsafe readers run.
			bmp.UnlockBits(bmpData);
		}

		private unsafe byte[] GetBmpData(BitmapData bmpData, int bytesPerPixel, bool hasAlpha)
		{
			MemoryStream ms = new MemoryStream();
			// Offsets use Stride, so row padding is skipped, and the output is Width * Height * 4
			// bytes. For example, a 2 by 1 24bpp image reads pixels at offsets 0 and 3 and yields
			// 8 bytes.
			byte * scan = (byte*)bmpData.Scan0.ToPointer();
			for (int i = 0; i < bmpData.Height; i++)
			{
				for (int j = 0; j < bmpData.Width; j++)
				{
					int ii = i * bmpData.Stride + j * bytesPerPixel;
					// Pixels are read in memory order B,G,R(,A) and written out as alpha or a
					// zero pad byte, then R,G,B per pixel.
					if (hasAlpha)
						ms.WriteByte(scan[ii + 3]);//ALPHA
					else ms.WriteByte(0);
					ms.WriteByte(scan[ii + 2]);//RED
					ms.WriteByte(scan[ii + 1]);//GREEN
					ms.WriteByte(scan[ii + 0]);//BLUE
				}
			}
			ms.Close();
			return ms.ToArray();
		}

		private unsafe byte[] GetIndexedBmpData(BitmapData bmpData)
		{
			// Copies whole rows including their padding, so the result is Height * Stride bytes
			// rather than Height * Width.
			int streamsize = bmpData.Height * bmpData.Stride;
			byte[] bits = new byte[streamsize];
			byte * scan = (byte *)bmpData.Scan0.ToPointer();
			for(int i = 0; i < streamsize; i ++) 
				bits[i] = scan[i];
			return bits;
		}

		public int FillImage(Image img)
		{
			// Returns -1 when no fill was set; otherwise it returns the ID of the new bitmap tag.
			if (img == null)
				return -1;
			if (img.RawFormat.Equals(ImageFormat.Bmp) || img.RawFormat.Equals(ImageFormat.MemoryBmp))
			{
				Bitmap bmp = img as Bitmap;
				if (bmp != null)
				{
					BMPFormat format = BMPFormat.bmp32Bit;
					byte[] bitmap = null;
					byte[] palette = null;
					bool canGet = true;
					// Only these formats take the lossless route. Other formats, and any exception
					// while reading pixels, fall through to the JPEG encoding below.
					switch (bmp.PixelFormat)
					{
						case PixelFormat.Format16bppRgb555:
						case PixelFormat.Format16bppRgb565:
						case PixelFormat.Format16bppArgb1555:
						case PixelFormat.Format24bppRgb:
						case PixelFormat.Format32bppRgb:
						case PixelFormat.Format32bppArgb:
						case PixelFormat.Format32bppPArgb:
						case PixelFormat.Format8bppIndexed:
							break;
						default:
							canGet = false;
							break;
					}
					if (canGet)
					{
						try
						{
							bool ishas = Image.IsAlphaPixelFormat(bmp.PixelFormat);
							GetBmpData(bmp, ref bitmap, ref palette, ref format);
							return FillBitmap(format, bmp.Width, bmp.Height, ishas, bitmap, palette);
						}
						catch (Exception) { }
					} 
				}
			}
			try
			{
				MemoryStream ms = new MemoryStream();
				// Every image not handled losslessly, metafiles included, is re-encoded as JPEG;
				// any failure here ends in -1.
				img.Save(ms, ImageFormat.Jpeg);
				byte[] data = ms.ToArray();
				ms.Close();
				if (img.RawFormat.Equals(ImageFormat.Emf) || img.RawFormat.Equals(ImageFormat.Wmf))
				{
					// Metafile sizes are converted through their resolution instead of using the
					// raw Width and Height.
					SizeF size = GetImageSizeInPoints(img);
					return FillJpeg(size.ToSize().Width, size.ToSize().Height, data);
				}
				else
				{
					return FillJpeg(img.Width, img.Height, data);
				}
			}
			catch (Exception) { }
			return -1;
		}

		private SizeF GetImageSizeInPoints(Image img)
		{
			// A zero resolution falls back to 96, and each size is rescaled to 96 per inch; for
			// example, 300 pixels at 72 dpi gives 400.
			float dpiX = img.HorizontalResolution;
			float dpiY = img.VerticalResolution;
			if (dpiX == 0f)
				dpiX = 96f;
			if (dpiY == 0f)
				dpiY = 96f;
			float width = (float)Math.Round((double)(img.Width * 96f / dpiX), 4);
			float height = (float)Math.Round((double)(img.Height * 96f / dpiY), 4);
			return new SizeF(width, height);
		}

		public int FillImage(string filename)
		{
			// The image is disposed once FillImage has built its byte arrays. An exception from
			// loading the file is not caught here.
			Image img = Image.FromFile(filename);
			int imageID = FillImage(img);
			img.Dispose();
			return imageID;
		}

		public int FillJpeg(int width, int height, string jpegFilename)
		{
			FileStream fs = File.Open(jpegFilename, FileMode.Open, FileAccess.Read, FileShare.Read);
			// The file length is found by seeking to the end, and the whole file is read into one
			// array that is passed on unchanged.
			int length = (int)fs.Seek(0, SeekOrigin.End);
			fs.Seek(0, SeekOrigin.Begin);
			byte[] data = new byte[length];
			fs.Read(data, 0, length);
			fs.Close();
			return FillJpeg(width, height, data);
		}
		internal int FillJpeg(int bitmap_X, int bitmap_Y, byte [] data)
		{
			// The tile mode is taken from ImageFillType at this moment. A later ImageFillType
			// change clears _defineWritten but does not update this flag.
			_defineWritten = false;
			_fillType = FFillType.BITMAP_FILL;
			this._bitmapFill.type = FBitmapType.JPEG;
			_bitmapFill.bitmap_X = bitmap_X;
			_bitmapFill.bitmap_Y = bitmap_Y;
			_bitmapFill.JPEG_size = data.Length;
			this._bitmapFill.tile = this._imageFillType == FImageFillType.Tile;
			_bitmapFill.fdt = new DTDefineBitsJPEG2(data);
			return _bitmapFill.fdt.ID;
		}
		internal int FillBitmap(BMPFormat format, int bitmap_X, int bitmap_Y, bool alpha, byte [] bitmap, byte [] palette)
		{
			_defineWritten = false;
			_fillType = FFillType.BITMAP_FILL;
			this._bitmapFill.type = FBitmapType.LOSSLESS;
			this._bitmapFill.bitmap_X = bitmap_X;
			this._bitmapFill.bitmap_Y = bitmap_Y;
			this._bitmapFill.tile = this._imageFillType == FImageFillType.Tile;
			// Width and height are cast to ushort for the lossless tag.
			this._bitmapFill.fdt = new DTDefineBitsLosslessBase(format, (ushort)bitmap_X, (ushort)bitmap_Y, palette, bitmap, alpha);
			return _bitmapFill.fdt.ID;
		}

		internal override bool HasMatrix()
		{
			// Any non-default transform value means a matrix is needed. The defaults are zero
			// offsets, zero rotation and 0x10000 scales.
			if (_translateX != 0 || _translateY != 0 || _rotation != 0 || _scaleX != 0x10000 || _scaleY != 0x10000)
				return true;
			return false;
		}

		internal override FMatrix CreateMatrix()
		{
			//Transform origin: Change to center
			int centerx = (_bounds.XMin + _bounds.XMax) / 2;
			int centery = (_bounds.YMin + _bounds.YMax) / 2;
			// Fixed values are converted back to float degrees and scales before the trigonometry.
			// For example, a centre of (1000,1000) with 90 degrees and scale 1 gives rx = -2000
			// and ry = 0, so the translation becomes (2000, 0) plus the user offset.
			float scalex = Constants.FixedToFloat(_scaleX);
			float scaley = Constants.FixedToFloat(_scaleY);
			float rotation = Constants.FixedToFloat(_rotation);

			float rx = (float)(centerx * Math.Cos(Math.PI / 180 * rotation) * scalex - centery * Math.Sin(Math.PI / 180 * rotation) * scaley - centerx);
			float ry = (float)(centerx * Math.Sin(Math.PI / 180 * rotation) * scalex + centery * Math.Cos(Math.PI / 180 * rotation) * scaley - centery);

			float m11 = (float)Math.Cos(Math.PI /180 * rotation) * scalex;
			float m12 = (float)Math.Sin(Math.PI / 180 * rotation) * scalex;
			float m21 = (float)(-Math.Sin(Math.PI / 180 * rotation)) * scaley;
			float m22 = (float)Math.Cos(Math.PI / 180 * rotation) * scaley;

			// Rotation and scale apply around the bounds' center: rx/ry are how far rotating and
			// scaling move the center, and subtracting them keeps the center in place before the
			// user translation is added.
			FMatrix matrix = new FMatrix(Constants.FloatToFixed(m11), Constants.FloatToFixed(m22), Constants.FloatToFixed(m12), Constants.FloatToFixed(m21), _translateX - (int)rx, _translateY - (int)ry);
			return matrix;
		}

		internal override bool HasColorMatrix()
		{
			return _opacity < 1;
		}
		
		internal override FCXFormWithAlpha CreateColorMatrix()
		{
			// Paired with HasColorMatrix, which is true only when opacity is below 1.
			return FCXFormWithAlpha.CreateTransparentMatrix(_opacity);
		}

		internal void FillShapeHeader(ObjList objList, DTDefineShape3 shapeTag)
		{
			FillStyle fillStyle = null;
			switch (_fillType)
			{
				case FFillType.BITMAP_FILL:
				{

					// The bitmap tag goes into the object list before the shape tag that refers to
					// its ID.
					objList.Add(_bitmapFill.fdt);
					FMatrix fill_mx;
					// A tiled fill uses a fixed-scale matrix anchored just outside the top-left
					// corner of the bounds. A clipped fill scales the image to the bounds,
					// anchored just inside; for example, a width of 3000 over a 200-pixel bitmap
					// gives 65536 * 3000 / 200 = 983040.
					if (_bitmapFill.tile)
						fill_mx = new FMatrix(1310720, 1310720, 0, 0, _bounds.XMin - 20, _bounds.YMin - 20);
					else
						fill_mx = new FMatrix(65536 * _bounds.Width / _bitmapFill.bitmap_X, 65536 * _bounds.Height / _bitmapFill.bitmap_Y, 0, 0, _bounds.XMin + 20, _bounds.YMin + 20);
					
					fillStyle = new FillStyleBitmap(_bitmapFill.tile, true, _bitmapFill.fdt.ID, fill_mx);
					// This extra bitmap style is added to the shape first, ahead of the main fill
					// style.
					FMatrix mx = new FMatrix(655360, 655360, 0, 0x1, 0, 0);
					FillStyle fillStyle2 =  new FillStyleBitmap(false, ushort.MaxValue, mx);
					shapeTag.Shapes.AddFillStyle(fillStyle2);
					break;
				}
				case FFillType.SOLID_FILL:
					fillStyle = new FillStyleSolid(new FColor(_solidFillColor));
					break;
				case FFillType.LINEAR_GRADIENT_FILL:
					fillStyle = new FillStyleGradient(true, _fillMatrix, _fillGradient);
					break;
				case FFillType.RADIAL_GRADIENT_FILL:
					fillStyle = new FillStyleGradient(false, _fillMatrix, _fillGradient);
					break;
			}
			// NO_FILL leaves fillStyle null, so the fill style indices keep their earlier values.
			if (fillStyle != null)
			{
				_fillStyleID0 = (uint)shapeTag.Shapes.AddFillStyle(fillStyle);
				// Winding mode assigns the same style index to both fill slots; other modes leave
				// _fillStyleID1 as it was.
				if (_fillMode == FillMode.Winding)
					_fillStyleID1 = _fillStyleID0;
			}

			if (_lineWidth > 0)
				_lineStyleID = (uint)shapeTag.Shapes.AddLineStyle(_lineWidth, new FColor(_lineColor));

		}
	}

	public class FArc : FShape
	{
		private float _startAngle;
		private float _sweepAngle;
		private bool _pie;
		private bool _chord;

		public FArc(Rectangle rectangle, float startAngle, float sweepAngle):base(rectangle)
		{
			_startAngle = startAngle;
			_sweepAngle = sweepAngle;
		}

		public FArc(Rectangle rectangle, float startAngle, float sweepAngle, bool pie, bool chord):this(rectangle, startAngle, sweepAngle)
		{
			// Pie and chord are mutually exclusive; either one alone, or neither, is accepted.
			if(pie)
				if(chord)
					throw new ArgumentException(C1Localizer.GetString("At most only one can be True among the parameters pie and chord."));

			_pie = pie;
			_chord = chord;
		}


		/// <summary>
		/// Angles arrive in radians: sa is the start and ea the signed sweep. rx and ry are the
		/// ellipse radii about (cx, cy).
		/// </summary>
		private void FillShapeRec(ObjList objList, DTDefineShape3 shapeTag, int cx, int cy, int rx, int ry, float sa, float ea)
		{

			float erot = ea; // angle of ellipse rotation in radians
			// For example, a full 2π sweep gives 1 + 7 = 8 segments of π/4, and a 90-degree sweep
			// gives 1 + floor(1.75) = 2 segments of 45 degrees.
			int numSegs = (int)(1+Math.Floor(7*Math.Abs(erot)/(2*Math.PI))); // Choose the number of Segments such that each BEZ_ARC2 will be < 45'
			float segMul = erot/numSegs;
			float theta = sa; // Starting angle (in radians)
				
			//Initial point
			int px = (int)(cx + rx*Math.Cos(theta));
			int py = (int)(cy + ry*Math.Sin(theta));

			// Only a closed outline (pie, chord or full ellipse) carries fill style indices; an
			// open arc is drawn with the line style alone.
			if (_pie || _chord || Math.Abs(ea) >= 2 * Math.PI)
				shapeTag.Shapes.AddShapeRec(new ShapeRecChange(false, true, true, false, true, px, py, _fillStyleID0, _fillStyleID1, _lineStyleID, null, null));
			else
				shapeTag.Shapes.AddShapeRec(new ShapeRecChange(false, true, true, false, true, px, py, 0, 0, _lineStyleID, null, null));
			// cpx and cpy track the current pen position, because every edge record stores deltas
			// rather than absolute points.
			int cpx = px, cpy = py;
			for(int i = 0; i < numSegs; ++i) 
			{
				theta += segMul/2;
				// Dividing by the cosine of half the segment angle pushes the mid-angle point out
				// to where the tangents at both segment ends meet, which is the control point of
				// the quadratic segment.
				int control_x = (int)(cx + rx*Math.Cos(theta)/Math.Cos(segMul/2));  //Control point
				int control_y = (int)(cy + ry*Math.Sin(theta)/Math.Cos(segMul/2));

				theta += segMul/2;
				px = (int)(cx + rx*Math.Cos(theta));    //Final Point
				py = (int)(cy + ry*Math.Sin(theta));
				shapeTag.Shapes.AddShapeRec(new ShapeRecEdgeCurved(control_x - cpx, control_y - cpy, px - control_x, py - control_y));
				cpx = px;
				cpy = py;
			}
			if (_pie)
			{
				// A pie closes with a line to the centre and then back out to the start point; a
				// chord joins the end to the start directly.
				shapeTag.Shapes.AddShapeRec(new ShapeRecEdgeStraight(cx - cpx, cy - cpy));
				shapeTag.Shapes.AddShapeRec(new ShapeRecEdgeStraight((int)(cx + rx*Math.Cos(sa)) - cx, (int)(cy + ry*Math.Sin(sa)) - cy));
			}
			else if (_chord) 
				shapeTag.Shapes.AddShapeRec(new ShapeRecEdgeStraight((int)(cx + rx*Math.Cos(sa)) - cpx, (int)(cy + ry*Math.Sin(sa)) - cpy));
			// The end record finishes the shape after the last edge.
			shapeTag.Shapes.AddShapeRec(new ShapeRecEnd());
		}

		internal override void AddToObjectList(ObjList objList, C1FlashMovie movie)
		{
			if(!this.IsDefineWritten(movie))
			{
				// The define tag is built only while IsDefineWritten is false for this movie,
				// whereas the placement below runs on every call.
				DTDefineShape3 shapeTag = new DTDefineShape3(_bounds);
				this.SetID(shapeTag.ID);
				FillShapeHeader(objList, shapeTag);

				int centerX = _bounds.XMin + _bounds.Width / 2;
				int centerY = _bounds.YMin + _bounds.Height / 2;

				// The start angle keeps its sign after %. The sweep is reduced to one turn with
				// its sign kept, and exact multiples of 360 become ±360 so they still draw a full
				// ellipse: 450 gives 90, 720 gives 360, -720 gives -360, and 0 stays 0.
				float startAngle = _startAngle % 360;
				float sweepAngle = _sweepAngle;
				if (sweepAngle > 0)
				{
					sweepAngle = sweepAngle % 360;
					if (sweepAngle == 0)
						sweepAngle = 360;
				}
				else if (sweepAngle < 0)
				{
					sweepAngle = sweepAngle % 360;
					if (sweepAngle == 0)
						sweepAngle = -360;
				}
				float sa_r = (float)(startAngle * (Math.PI / 180));
				float ea_r = (float)(sweepAngle * (Math.PI / 180));
				// The radii are half the bounds size, using integer division.
				FillShapeRec(objList, shapeTag, centerX, centerY, _bounds.Width / 2, _bounds.Height / 2, sa_r, ea_r);

				objList.Add(shapeTag);
				this._defineWritten = true;
			}
			if(!_embedded) AddPlaceObject2(objList, movie);
		}


	}

	public class FBeziers : FShape
	{
		private Point[] _points;
		/// <summary>
		/// Requires an odd count of at least 3: a start point followed by control/end pairs, one
		/// pair per quadratic segment.
		/// </summary>
		public FBeziers(Point[] points) : base(-1073741724, -1073741724, 1073741723, 1073741723)
		{
			if ((points.Length < 3) || ((points.Length - 1) % 2 != 0))
				throw new ArgumentException(C1Localizer.GetString("Invalid number of Points"));
			_points = points;
		}
		internal override void AddToObjectList(ObjList objList, C1FlashMovie movie)
		{
			if (!IsDefineWritten(movie))
			{
				DTDefineShape3 shapeTag = new DTDefineShape3(_bounds);
				this.SetID(shapeTag.ID);

				this.FillShapeHeader(objList, shapeTag);
				// A path whose last point equals its first is treated as closed and gets the fill
				// styles; otherwise it gets only the line style.
				if (_points[0].Equals(_points[_points.Length - 1]))
					shapeTag.Shapes.AddShapeRec(new ShapeRecChange(false, true, true, false, true, _points[0].X, _points[0].Y, _fillStyleID0, _fillStyleID1, _lineStyleID, null, null));
				else
					shapeTag.Shapes.AddShapeRec(new ShapeRecChange(false, true, true, false, true, _points[0].X, _points[0].Y, 0, 0, _lineStyleID, null, null));
				Point cpt = _points[0];
				for (int i = 1; i < _points.Length; i += 2)
				{
					int delta_control_x = _points[i].X - cpt.X;
					int delta_control_y = _points[i].Y - cpt.Y;
					int px = _points[i + 1].X - _points[i].X;
					int py = _points[i + 1].Y - _points[i].Y;
					// Segments whose control and end deltas are all zero are dropped, but cpt
					// still advances, so later deltas stay correct.
					if (delta_control_x != 0 || delta_control_y != 0 ||px != 0 || py != 0)
						shapeTag.Shapes.AddShapeRec(new ShapeRecEdgeCurved(delta_control_x, delta_control_y, px, py));
					cpt = _points[i + 1];
				}			
				shapeTag.Shapes.AddShapeRec(new ShapeRecEnd());
				objList.Add(shapeTag);
				_defineWritten = true;
			}
			if (!_embedded) AddPlaceObject2(objList, movie);
		}

		internal static Point GetPointOnSegment(Point pt0, Point pt1, float ratio)
		{
			Point result = Point.Empty;
			// The int cast truncates toward zero; for example, from (0,0) to (3,5) at 0.5 gives
			// (1,2).
			result.X = (int)(pt0.X + (pt1.X - pt0.X) * ratio);
			result.Y = (int)(pt0.Y + (pt1.Y - pt0.Y) * ratio);
			return result;
		}
		internal static Point GetMiddle(Point pt0, Point pt1)
		{
			return GetPointOnSegment(pt0, pt1, 0.5f);
		}
		internal static Point[] GetQuadraticPoints(Point[] points)
		{
			// The input is cubic Bezier points, 3n + 1 of them. Each cubic becomes four quadratic
			// segments, giving 8n + 1 points, a count the FBeziers constructor accepts.
			if ((points.Length < 4) || ((points.Length - 1) % 3 != 0))
				throw new ArgumentException(C1Localizer.GetString("Invalid number of Points"));
			int segs = (points.Length - 1) / 3;
			Point[] result = new Point[segs * 4 * 2 + 1];
			for (int i = 0; i < segs; i++)
			{
				Point p0 = points[i * 3];
				Point p1 = points[i * 3 + 1];
				Point p2 = points[i * 3 + 2];
				Point p3 = points[i * 3 + 3];
				Point c1 = GetPointOnSegment(p0, p1, 0.75F);
				Point c2 = GetPointOnSegment(p3, p2, 0.75F);
				// One sixteenth of the chord from p0 to p3, used to pull ax2 back and push ax3
				// forward along that direction.
				int dx3 = (p3.X - p0.X) / 16;
				int dy3 = (p3.Y - p0.Y) / 16;
				Point ax1 = GetPointOnSegment(p0, p1, 0.375F);
				Point ax2 = GetPointOnSegment(c1, c2, 0.375F);
				ax2.X -= dx3;
				ax2.Y -= dy3;
				Point ax3 = GetPointOnSegment(c2, c1, 0.375F);
				ax3.X += dx3;
				ax3.Y += dy3;
				Point ax4 = GetPointOnSegment(p3, p2, 0.375F);
				// The on-curve joins are midpoints between neighbouring control points, so the
				// four quadratics are p0-ax1-b12, b12-ax2-b23, b23-ax3-b34 and b34-ax4-p3.
				Point b12 = GetMiddle(ax1, ax2);
				Point b23 = GetMiddle(c1, c2);
				Point b34 = GetMiddle(ax3, ax4);
				// Each cubic writes nine entries starting at i*8, so its p3 lands in the slot of
				// the next cubic's p0, which holds the same point.
				int index = i * 4 * 2;
				result[index++] = p0;
				result[index++] = ax1;
				result[index++] = b12;
				result[index++] = ax2;
				result[index++] = b23;
				result[index++] = ax3;
				result[index++] = b34;
				result[index++] = ax4;
				result[index++] = p3;
			}
			return result;
		}
	}
}
