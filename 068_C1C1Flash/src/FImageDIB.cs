/*
 * Parses a BITMAPINFOHEADER and its color table, then re-encodes the pixel bits as rows ordered
 * from the last stored row to the first. A 1-bit image becomes one byte per bit, and the other
 * depths become four bytes per pixel (zero, red, green, blue). JPEG-compressed bits are passed
 * through unchanged. The constructor reads the header through the supplied reader, but every later
 * pixel read indexes the byte array with the same adjusted offsets. Callers check IsValid before
 * GetImageData, which picks a writer by bit depth. SetMask flags a second, monochrome instance as
 * a mask, and Equals and GetHashCode compare instances by their source ranges and bytes.
 */
using System;
using System.IO;
using System.Drawing;

namespace C1.C1Flash
{
	/// <summary>
	/// Decodes a device-independent bitmap.
	/// </summary>
	/// <remarks>
	/// Only DIBs in the latter and newer Windows formats are supported.  That is, only the BITMAPINFOHEADER format is
	/// supported, not the older BITMAPCOREHEADER format.
	/// </remarks>
	internal class FImageDIB
	{
		const int BI_RGB=0;			// uncompressed format
		const int BI_RLE8=1;		// run-length encoded 8-bit
		const int BI_RLE4=2;		// run-length encoded 4-bit
		const int BI_BITFIELDS=3;	// uncompressed format with color masks
		const int BI_JPEG=4;
		const int BI_PNG=5;

		/// <summary>
		/// Holds the header fields plus the palette; the constructor reads the eleven fields in
		/// order and then reads the color table immediately after them.
		/// </summary>
		class BitmapInfo
		{
			internal int biSize;
			internal int biWidth;
			internal int biHeight;
			internal short biPlanes;
			internal short biBitCount;
			internal int biCompression;
			internal int biSizeImage;
			internal int biXPelsPerMeter;
			internal int biYPelsPerMeter;
			internal int biClrUsed;
			internal int biClrImportant;
			internal int[] bmiColors;

			internal BitmapInfo(BinaryReader br)
			{
				biSize=br.ReadInt32();
				biWidth=br.ReadInt32();
				biHeight=br.ReadInt32();
				biPlanes=br.ReadInt16();
				biBitCount=br.ReadInt16();
				biCompression=br.ReadInt32();
				biSizeImage=br.ReadInt32();
				biXPelsPerMeter=br.ReadInt32();
				biYPelsPerMeter=br.ReadInt32();
				biClrUsed=br.ReadInt32();
				biClrImportant=br.ReadInt32();

				// Rows are padded to a 4-byte boundary, e.g. 4 bpp at width 10 gives (40+31)/32*4
				// = 8 bytes, although only 5 hold pixels.
				int cbRow=((biBitCount*biWidth+31)/32)*4;
				int imgSize=cbRow*Math.Abs(biHeight);
				// Replaces the header's own value with the computed padded size, so BytesPerRow
				// always yields the padded stride; Math.Abs covers negative heights.
				biSizeImage=imgSize;

				// Only depths below 16 get a palette: biClrUsed capped at 256 if set, otherwise 2,
				// 16 or 256 for 1, 4 and 8 bpp; any other depth gets none.
				int cclr=0;
				if(biBitCount<16)
				{
					if(biClrUsed>0)
						cclr=Math.Min(biClrUsed, 256);
					else
						switch(biBitCount)
						{
							case 1:
								cclr=2;
								break;
							case 4:
								cclr=16;
								break;
							case 8:
								cclr=256;
								break;
						}
				}

				bmiColors=new int[cclr];
				// Each RGBQUAD is read as a little-endian int, so blue lands in the low byte and
				// red in bits 16 to 23.
				for(int i=0;i<cclr;i++)
					bmiColors[i]=br.ReadInt32();
			}
		}


		BitmapInfo _bmi;
		int _offBmiSrc,_cbBmiSrc;
		int _offBitsSrc,_cbBitsSrc;
		/// <summary>
		/// Buffer shared by all pixel reads and by Equals; the offsets above index into it.
		/// </summary>
		byte[] _data;
		/// <summary>
		/// Both flags are written only by SetMask, on the instance passed in as the mask.
		/// </summary>
		bool _isMask;
		bool _invertDecode;
		FImageDIB _mask;

		internal FImageDIB(BinaryReader br, byte[] data, int offBmiSrc, int cbBmiSrc, int offBitsSrc, int cbBitsSrc)
		{
			// Offset to 0-based byte array.
			_offBmiSrc = offBmiSrc - 8;
			_cbBmiSrc = cbBmiSrc;
			_offBitsSrc = offBitsSrc - 8;
			_cbBitsSrc = cbBitsSrc;

			// The reader must be positioned at the header before BitmapInfo consumes it.
			br.BaseStream.Position = _offBmiSrc;
			_bmi = new BitmapInfo(br);
			_data = data;
		}

		internal bool IsValid
		{
			get
			{
				if (_bmi == null || _data == null)
					return false;

				// if compressed and not jpeg
				if (_bmi.biCompression != BI_RGB && !IsJPEG)
					return false;

				// more than one color plane
				if (_bmi.biPlanes != 1)
					return false;

				if (IsPNG)
					return false;

				if (_offBitsSrc < 0)
					return false;

				// The sum is done in long so a huge offset plus length cannot wrap past int range
				// and pass the check.
				if (IsJPEG)
					return _cbBitsSrc >= 0 && (long)_offBitsSrc + _cbBitsSrc <= _data.Length;

				// see if the color depth is supported
				switch (_bmi.biBitCount)
				{
					case 1:
					case 4:
					case 8:
					case 16:
					case 24:
					case 32:
						break;
					default:
						return false;
				}

				// the pixel data must lie within the source data
				if (_bmi.biWidth <= 0 || _bmi.biHeight == 0)
					return false;
				// Long arithmetic keeps width times bit depth from overflowing; e.g. 24 bpp, width
				// 3, height 2 needs 12*2 = 24 bytes after the bits offset.
				long cbRow = (((long)_bmi.biBitCount * _bmi.biWidth + 31) / 32) * 4;
				long cbImage = cbRow * Math.Abs((long)_bmi.biHeight);
				if ((long)_offBitsSrc + cbImage > _data.Length)
					return false;

				return true;
			}
		}

		internal bool IsMonochrome
		{
			get { return !IsJPEG && !IsPNG && _bmi.biBitCount == 1; }
		}

		internal bool IsJPEG
		{
			get { return _bmi.biCompression == BI_JPEG; }
		}

		internal bool IsPNG
		{
			get { return _bmi.biCompression == BI_PNG; }
		}

		internal int BitCount
		{
			get { return _bmi.biBitCount; }
		}

		internal Size Size
		{
			get { return new Size(_bmi.biWidth, Math.Abs(_bmi.biHeight)); }
		}

		internal int BytesPerRow
		{
			// Gives the padded row stride because biSizeImage was recomputed; IsValid rejects a
			// zero height, which would divide by zero here.
			get { return _bmi.biSizeImage / Size.Height; }
		}
		
		internal void SetMask(FImageDIB mask)
		{
			SetMask(mask, false);
		}

		/// <summary>
		/// Throws unless the mask is 1 bpp; the invert flag and mask marking are stored on the
		/// mask, not on this image.
		/// </summary>
		internal void SetMask(FImageDIB mask, bool invertDecode)
		{
			if (!mask.IsMonochrome)
				throw new ArgumentException("Mask images must be monochrome.");
			_mask = mask;
			mask._invertDecode = invertDecode;
			mask._isMask = true;
		}

		public override int GetHashCode()
		{
			// Built only from the four range fields, which Equals also requires to match, so equal
			// instances hash alike.
			return _offBmiSrc ^ (_cbBmiSrc << 8) ^ (_offBitsSrc << 16) ^ (_cbBitsSrc << 24);
		}

		public override bool Equals(object value)
		{
			FImageDIB y = value as FImageDIB;
			if (y == null)
				return false;

			if (this._isMask != y._isMask)
				return false;
			
			if (this._cbBmiSrc != y._cbBmiSrc
				|| this._offBmiSrc != y._offBmiSrc
				|| this._cbBitsSrc != y._cbBitsSrc
				|| this._offBitsSrc != y._offBitsSrc)
				return false;

			// Compares header and bit bytes at the same positions in each instance's own buffer.
			for (int i = _offBmiSrc, iEnd = _offBmiSrc + _cbBmiSrc; i < iEnd; i++)
				if (_data[i] != y._data[i])
					return false;

			for (int i = _offBitsSrc, iEnd = _offBitsSrc + _cbBitsSrc; i < iEnd; i++)
				if (_data[i] != y._data[i])
					return false;

			return true;
		}
		
		/// <summary>
		/// Returns a palette (or null) and the converted pixels; for JPEG the compressed bits are
		/// copied as they are and no palette is given.
		/// </summary>
		public void GetImageData(ref byte[] colorTableData, ref byte[] imageData)
		{
			if (_bmi.biCompression == BI_JPEG)
			{
				colorTableData = null;
				imageData = new byte[_cbBitsSrc];
				Array.Copy(_data, _offBitsSrc, imageData, 0, _cbBitsSrc);
				return;
			}

			// write color table
			colorTableData = null;
			if (_bmi.bmiColors.Length > 0)
			{
				// Room for 256 RGB triplets; entries past the palette length stay zero.
				colorTableData = new byte[768];
				for (int i = 0; i < _bmi.bmiColors.Length; i++)
				{
					int clr = _bmi.bmiColors[i];
					colorTableData[i*3+0] = (byte)(((clr >> 16) & 0xFF));
					colorTableData[i*3+1] = (byte)(((clr >>  8) & 0xFF));
					colorTableData[i*3+2] = (byte)(((clr      ) & 0xFF));
				}
			}

			// format image data and write to data stream
			imageData = GetImageData();
		}

		private byte[] GetImageData()
		{
			MemoryStream ms = new MemoryStream();
			
			switch (_bmi.biBitCount)
			{
				case 1:
					WriteImageData1bpp(ms);
					break;
				case 4:
					WriteImageData4bpp(ms);
					break;
				case 8:
					WriteImageData8bpp(ms);
					break;
				case 16:
					WriteImageData16bpp(ms);
					break;
				case 24:
					WriteImageData2432bpp(ms);
					break;
				case 32:
					WriteImageData2432bpp(ms);
					break;
			}
			
			// MemoryStream.ToArray still works after Close. A depth not listed leaves the stream
			// empty.
			ms.Close();

			return ms.ToArray();
		}

		private void WriteImageData1bpp(Stream s)
		{
			int cy = this.Size.Height;
			int cbRow = this.BytesPerRow;
			bool setBottomFirst = false;

			// Pad to byte boundaries.
			int cbRowCopy = this.Size.Width/8;
			if (this.Size.Width % 8 != 0) cbRowCopy++;

			// When entry 0 is nonzero and entry 1 is zero, the bits are flipped so that output 0
			// always refers to the palette entry whose color is zero.
			bool swapBytes = _bmi.bmiColors.Length > 1 && _bmi.bmiColors[0] != 0 && _bmi.bmiColors[1] == 0;

			for (int i = 0; i < cy; i++)
			{
				// Emits the last stored row first, turning a bottom-up DIB into top-down order.
				int y = setBottomFirst ? i : cy - i - 1;
				for (int j = 0; j < cbRowCopy; j++)
				{
					int index = y * cbRow + j;
					byte pix = _data[_offBitsSrc + index];
					if (swapBytes)
						pix = (byte)~pix;

					// Most significant bit first, one output byte per bit; whole bytes are copied,
					// so width 10 yields 16 values per row.
					for (int k = 7; k >= 0; k--)
					{
						byte bit = (byte)((pix >> k) & 0x01);
						s.WriteByte(bit);
					}
				}
			}
		}

		private void WriteImageData4bpp(Stream s)
		{
			int cy = this.Size.Height;
			int cbRow = this.BytesPerRow;
			bool setBottomFirst = false;

			for (int y = 0; y < cy; y++)
			{
				// Each source byte holds two pixels, high nibble first; at width 3, byte 0
				// supplies pixels 0 and 1 and byte 1 only pixel 2 before the break.
				for (int x = 0; x < _bmi.biWidth; x += 2)
				{
					int i = setBottomFirst ? y : cy - y - 1;
					int colorIndex;

					int index = i*cbRow + x/2;

					// High 4 bits.
					colorIndex = ((_data[_offBitsSrc + index] >> 4) & 0x0F);
					// An index past the palette is written as black.
					int clr = colorIndex < _bmi.bmiColors.Length ? _bmi.bmiColors[colorIndex] : 0;
					s.WriteByte(0); // reserved
					s.WriteByte((byte)((clr>>16) & 0xFF));
					s.WriteByte((byte)((clr>> 8) & 0xFF));
					s.WriteByte((byte)((clr    ) & 0xFF));

					if (x + 1 >= _bmi.biWidth)
						break;

					// Low 4 bits.
					colorIndex = (_data[_offBitsSrc + index] & 0x0F);
					clr = colorIndex < _bmi.bmiColors.Length ? _bmi.bmiColors[colorIndex] : 0;
					s.WriteByte(0); // reserved
					s.WriteByte((byte)((clr>>16) & 0xFF));
					s.WriteByte((byte)((clr>> 8) & 0xFF));
					s.WriteByte((byte)((clr    ) & 0xFF));
				}
			}
		}

		private void WriteImageData8bpp(Stream s)
		{
			int cy = this.Size.Height;
			int cbRow = this.BytesPerRow;
			bool setBottomFirst = false;

			for (int y = 0; y < cy; y++)
			{
				for (int x = 0; x < _bmi.biWidth; x++)
				{
					int i = setBottomFirst ? y : cy - y - 1;

					int index = i*cbRow + x;
					byte colorIndex = _data[_offBitsSrc + index];
					int clr = colorIndex < _bmi.bmiColors.Length ? _bmi.bmiColors[colorIndex] : 0;
					s.WriteByte(0);
					s.WriteByte((byte)((clr >> 16) & 0xFF));
					s.WriteByte((byte)((clr >> 8 ) & 0xFF));
					s.WriteByte((byte)((clr      ) & 0xFF));
				}
			}
		}

		private void WriteImageData16bpp(Stream s)
		{
			int cy = this.Size.Height;
			int cbRow = this.BytesPerRow;
			bool setBottomFirst = false;

			for (int y = 0; y < cy; y++)
			{
				for (int x = 0; x < _bmi.biWidth; x++)
				{
					int i = setBottomFirst ? y : cy - y - 1;

					int index = i*cbRow + 2*x;
					// Little-endian 16-bit value in 5-5-5 layout; the top bit is ignored. For
					// example, 0x7FFF becomes 248, 248, 248.
					short color = (short)(_data[_offBitsSrc + index] | (_data[_offBitsSrc + index + 1] << 8));

					// Convert 15-bit (five bits for each color) to 24-bit (eight bits for each color).
					s.WriteByte(0);
					s.WriteByte((byte)((((color >> 10) & 0x1F) << 3)));
					s.WriteByte((byte)((((color >>  5) & 0x1F) << 3)));
					s.WriteByte((byte)((((color      ) & 0x1F) << 3)));
				}
			}
		}

		private void WriteImageData2432bpp(Stream s)
		{
			int cy = this.Size.Height;
			int cbRow = this.BytesPerRow;
			bool setBottomFirst = false;
			// At 32 bpp the fourth byte is skipped. The output's first byte is always 0.
			int inc = _bmi.biBitCount == 24 ? 3 : 4;

			for (int y = 0; y < cy; y++)
			{
				for (int x = 0; x < _bmi.biWidth; x++)
				{
					int i = setBottomFirst ? y : cy - y - 1;

					int index = i*cbRow + x*inc;
					s.WriteByte(0);
					// Source pixels are stored blue, green, red, and they are written back as red,
					// green, blue.
					s.WriteByte(_data[_offBitsSrc + index + 2]);
					s.WriteByte(_data[_offBitsSrc + index + 1]);
					s.WriteByte(_data[_offBitsSrc + index + 0]);
				}
			}
		}
	}
}
