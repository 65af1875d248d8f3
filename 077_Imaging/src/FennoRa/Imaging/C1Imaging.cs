using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Net;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.ComponentModel;

namespace FennoRa.Imaging
{
    #region AnimationFrame

    internal class AnimationFrame
    {
        public C1Bitmap Bitmap;
        public int Left;
        public int Top;
        public int Width;
        public int Height;
        public int Delay;
        public FrameDisposal FrameDisposal;

        public Stream FrameStream;
        public C1Bitmap FrameImage;
        public AnimationFrame(GifInfo gif, C1Bitmap bmp)
        {
            Bitmap = bmp;
            Left = gif.Left;
            Top = gif.Top;
            Width = gif.ScreenWidth;
            Height = gif.ScreenHeight;
            Delay = gif.Delay;
            FrameDisposal = gif.FrameDisposal;
        }
    }

    #endregion

    #region AnimationFrameCollection

    internal class AnimationFrameCollection : List<AnimationFrame>
    {
        private C1Bitmap _bmp;
        private int _loopCount;
        private int _loopsLeft;
        private int _frameIndex;
        private Storyboard _sb;

        internal AnimationFrameCollection(C1Bitmap bmp)
        {
            _bmp = bmp;
        }

        #region Public

        public int LoopCount
        {
            get { return _loopCount; }
            set { _loopCount = value; }
        }

        public ClockState CurrentState
        {
            get
            {
                if (_sb == null)
                    return ClockState.Stopped;
                return _sb.GetCurrentState();
            }
        }

        public void BeginAnimation()
        {
            // Animation starts only with several frames, a positive LoopCount, and an ImageSource
            // that has already been read.
            if (this.Count > 1 && LoopCount > 0)
            {
                DisplayImage img = _bmp.GetImageSource();
                if (img != null)
                {
                    if (_sb == null)
                    {
                        _sb = new Storyboard();
                        _sb.Completed +=_sb_Completed;
                    }

                    _sb.Stop();
                    _loopsLeft = LoopCount;
                    _frameIndex = 0;
                    ShowCurrentFrame();
                }
            }
        }

        public void Stop()
        {
            if (_sb != null)
                _sb.Stop();
        }

        public void Pause()
        {
            if (_sb != null)
                _sb.Pause();
        }

        public void Resume()
        {
            if (_sb != null)
                _sb.Resume();
        }

        /// <summary>
        /// Clearing also stops playback and resets the loop count, so a new frame set does not
        /// inherit the old state.
        /// </summary>
        public new void Clear()
        {
            Stop();
            LoopCount = 0;
            base.Clear();
        }

        #endregion

        #region Bitmap animation

        /// <summary>
        /// Shows one frame and arms the storyboard for its delay. When the storyboard completes,
        /// the next frame is shown.
        /// </summary>
        private void ShowCurrentFrame()
        {
            DisplayImage img = _bmp.GetImageSource();

            // get current frame
            AnimationFrame frame = this[_frameIndex];

            // get frame stream
            GetFrameStream(frame);

            // show frame
            if (frame.Bitmap.Width > 0 && frame.Bitmap.Height > 0)
                img.SetSource(frame.FrameStream);

            // calculate frame delay
            int delay = frame.Delay == 0 ? 50 : frame.Delay;

            // set up the storyboard timeline
            TimeSpan time = TimeSpan.FromMilliseconds(delay);
            _sb.Duration = new Duration(time);

            // start the storyboard
            _sb.Begin();
        }

        void _sb_Completed(object sender, EventArgs e)
        {
            _frameIndex++;
            // Looping is allowed only while the loops left of LoopCount stay positive. When they reach
            // zero after the last frame, the index stays past the end and playback stops.
            if (_frameIndex >= this.Count && _loopsLeft > 0)
            {
                _loopsLeft--;
                _frameIndex = 0;
            }
            if (_frameIndex < this.Count)
            {
                ShowCurrentFrame();
            }
        }

        /// <summary>
        /// Frames are composited once onto a full-screen canvas and cached as a PNG stream. Later
        /// loops reuse the stream and skip the disposal logic.
        /// </summary>
        private Stream GetFrameStream(AnimationFrame frame)
        {
            if (frame.FrameStream == null)
            {
                // create image buffer
                C1Bitmap img = new C1Bitmap(frame.Width, frame.Height);

                // handle disposal...
                if (_frameIndex > 0)
                {
                    AnimationFrame prev = this[_frameIndex - 1];
                    FrameDisposal disp = prev.FrameDisposal;
                    // Keep stacks this frame over the previous composite, and RestorePrevious uses
                    // the one before that. Any other disposal starts from a blank canvas.
                    switch (disp)
                    {
                        // previous frame wa shown: just stack it
                        case FrameDisposal.Keep:
                            img.DrawBitmap(prev.FrameImage, 0, 0);
                            break;

                        // previous frame wa shown: roll back on it
                        case FrameDisposal.RestorePrevious:
                            // Restoring needs the frame from two steps back; frame 1 has none, so
                            // it starts blank.
                            if (_frameIndex > 1)
                            {
                                prev = this[_frameIndex - 2];
                                img.DrawBitmap(prev.FrameImage, 0, 0);
                            }
                            break;
                    }
                }

                // draw into new image buffer
                img.DrawBitmap(frame.Bitmap, frame.Left, frame.Top);

                // save frame info
                frame.FrameImage = img;
                frame.FrameStream = img.GetStream(false);

                // release memory on already shown frames
                if (_frameIndex == this.Count - 1)
                {
                    foreach (var f in this)
                        f.FrameImage = null;
                }
                else
                {
                    for (int i = 0; i < _frameIndex - 1; i++)
                        this[i].FrameImage = null;
                }
            }

            // done
            return frame.FrameStream;
        }

        #endregion
    }

    #endregion

	/// <summary>
	/// Represents a bitmap.
	/// </summary>
	public class C1Bitmap
	{
		#region fields

		// allocate extra space at the beginning of each row, for filter information
		internal const int _rowExtra = 6;

		int _width;
		int _height;
		int _rowLength;
		byte[] _buffer;
		bool _dirty;
		int _lockUpdate;
		Uri _uriSource;
		DisplayImage _imgSource;
        AnimationFrameCollection _frames;
        InterpolationMode _interpolationMode;

		#endregion

		#region object model

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Bitmap"/> class.
		/// </summary>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		public C1Bitmap(int width, int height)
		{
			SetSize(width, height);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Bitmap"/> class.
		/// </summary>
		public C1Bitmap()
			: this(0, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Bitmap"/> class.
		/// </summary>
		/// <param name="stream">Stream that contains an image.</param>
		public C1Bitmap(Stream stream)
		{
			SetStream(stream);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Bitmap"/> class.
		/// </summary>
		/// <param name="uriSource">URI that contains an image.</param>
		public C1Bitmap(Uri uriSource)
		{
			UriSource = uriSource;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Bitmap"/> class.
		/// </summary>
		/// <param name="bmp">Source image</param>
		public C1Bitmap(C1Bitmap bmp)
		{
			Copy(bmp, false);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Bitmap"/> class.
		/// </summary>
		/// <param name="bmp">Source image</param>
		/// <param name="width">New width</param>
		/// <param name="height">New height</param>
		public C1Bitmap(C1Bitmap bmp, int width, int height)
		{
			SetSize(width, height);
			Copy(bmp, true);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Bitmap"/> class.
		/// </summary>
		/// <param name="writeableBitmap">The source WriteableBitmap object.</param>
		public C1Bitmap(WriteableBitmap writeableBitmap)
		{
			Load(writeableBitmap);
		}

		private void Load(WriteableBitmap writeableBitmap)
		{
			this.SetSize(writeableBitmap.PixelWidth, writeableBitmap.PixelHeight);
			this.BeginUpdate();
			for (int row = 0; row < this.Height; row++)
			{
				for (int col = 0; col < this.Width; col++)
				{
					// WriteableBitmap packs each pixel as ARGB in one int, so the shifts pull
					// alpha from the top byte, then red, green and blue. Updates are suspended so
					// the image is re-encoded once, not per pixel.
					int pixel = writeableBitmap.Pixels()[(row * Width) + col];
					this.SetPixel(col, row, (byte)(pixel >> 16), (byte)(pixel >> 8), (byte)pixel, (byte)(pixel >> 24));
				}
			}
			this.EndUpdate();
		}

		/// <summary>
		/// Returns the format of the image that can be read from a stream.
		/// </summary>
		/// <param name="stream">Stream that contains an image.</param>
		/// <returns>An <see cref="ImageFormat"/> enumeration with the format of the image that can be read from the stream</returns>
		public static ImageFormat GetImageFormat(Stream stream)
		{
			// The stream must be seekable. It is rewound before and after the 8-byte peek so the
			// decoder reads from the start. Any failure is reported as Unknown rather than thrown.
			try
			{
				// get stream
				stream.Position = 0;

				// read 8 bytes from it
				byte[] buf = new byte[8];
				stream.Read(buf, 0, buf.Length);
				stream.Position = 0;

				// analyze bytes
				if (Match(buf, PngCodec.Signature))
					return ImageFormat.Png;
				if (Match(buf, GifCodec.Signature))
					return ImageFormat.Gif;
				if (Match(buf, JpgCodec.Signature))
					return ImageFormat.Jpg;
				return ImageFormat.Unknown;
			}
			catch (Exception)
			{
				return ImageFormat.Unknown;
			}
		}

		/// <summary>
		/// Compares only as many bytes as the shorter array holds, so a short signature matches on
		/// its prefix.
		/// </summary>
		internal static bool Match(byte[] b1, byte[] b2)
		{
			for (int i = 0; i < b1.Length && i < b2.Length; i++)
			{
				if (b1[i] != b2[i])
					return false;
			}
			return true;
		}

		#endregion

		#region public

		/// <summary>
		/// Gets or sets a Uniform Resource Identifier (URI) of an image.
		/// </summary>
		public Uri UriSource
		{
			get
			{
				return _uriSource;
			}
			set
			{
				SetUriSource(value);
			}
		}

		private void SetUriSource(Uri uriSource)
		{
			// Setting the same URI again does nothing, so the image is not reloaded.
			if (uriSource == UriSource) return;
			_uriSource = uriSource;
			if (_uriSource == null)
			{
				SetSize(0, 0);
				return;
			}

			// Local files can be opened directly only out of browser with elevated permissions.
			if (_uriSource.IsAbsoluteUri && _uriSource.Scheme == "file" && Application.Current != null &&
				Application.Current.IsRunningOutOfBrowser() && Application.Current.HasElevatedPermissions())
			{
				// from local with elevated permission
				try
				{
					using (var strm = System.IO.File.OpenRead(_uriSource.LocalPath))
						SetStream(strm);
					return;
				}
					#pragma warning disable 168
				catch (System.Security.SecurityException)
				{
				}
				#pragma warning restore 168
			}

			if (!_uriSource.IsAbsoluteUri)
			{
				Uri uri = _uriSource;
				// A bare relative path is rewritten to a pack URI inside the application assembly.
				// For example, "img.png" in assembly App becomes "/App;component/img.png".
				if (!Regex.Match(uri.ToString(), "^/.*?;component/").Success)
				{
					Assembly asmbl = Application.Current.GetType().Assembly;
					string AsmName = asmbl.FullName.Split(',')[0];
					uri = new Uri(String.Format("/{0};component/{1}", AsmName, _uriSource.ToString()), UriKind.Relative);
				}
				StreamResourceInfo resInfo = Application.GetResourceStream(uri);
				if (resInfo != null)
				{
					// from resources
					SetStream(resInfo.Stream);
					return;
				}
			}

			// try from the web...
			try
			{
				// The download is asynchronous. The image stays as it was until the callback
				// decodes the result, and failures are swallowed in this class.
				WebClient wc = new WebClient();
				wc.OpenReadCompleted += wc_OpenReadCompleted;
				wc.OpenReadAsync(_uriSource);
			}
				#pragma warning disable 168
			catch (Exception)
			{
			}
			#pragma warning restore 168
		}

		void wc_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
		{
			if (!e.Cancelled && e.Error == null)
			{
				// from the web
				SetStream(e.Result);
			}
		}

		/// <summary>
		/// Sets the pixel size of the image.
		/// </summary>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		public void SetSize(int width, int height)
		{
			// clear animation
			if (_frames != null)
				_frames.Clear();

			// initialize buffer size
			_rowLength = (width << 2) + _rowExtra;
			_width = Math.Max(0, width);
			_height = Math.Max(0, height);
			// Uses the requested height, not the clamped _height, so a negative height makes the
			// array size negative and the allocation throws. The extra 4 bytes sit past the last
			// row.
			_buffer = new byte[_rowLength * height + 4];

			// initialize extra bytes in buffer (used for filtering)
			for (int row = 0; row < _height; row++)
			{
				int off = row * _rowLength;
				_buffer[off] = 0;
				// Each row's first six bytes hold a zero byte, a 16-bit length of _rowLength - 5,
				// its ones' complement and a trailing zero. For width 10 the row is 46 bytes and
				// the stored length is 41.
				byte[] len = BitConverter.GetBytes((ushort)(_rowLength - 5));
				_buffer[off + 1] = len[0];
				_buffer[off + 2] = len[1];
				_buffer[off + 3] = (byte)~len[0];
				_buffer[off + 4] = (byte)~len[1];
				_buffer[off + 5] = 0;
			}
		}

		/// <summary>
		/// Gets the width.
		/// </summary>
		public int Width
		{
			get { return _width; }
		}

		/// <summary>
		/// Gets the height.
		/// </summary>
		public int Height
		{
			get { return _height; }
		}

		/// <summary>
		/// Gets the pixel at the specified position.
		/// </summary>
		/// <param name="col">The column.</param>
		/// <param name="row">The row.</param>
		/// <returns>A <see cref="Color"/> object.</returns>
		public Color GetPixel(int col, int row)
		{
			if (col < 0 || col >= _width)
				throw new IndexOutOfRangeException("Column must be greater than 0 and less than the Width");
			if (row < 0 || row >= _height)
				throw new IndexOutOfRangeException("Row must be greater than 0 and less than the Height");

			int index = GetPixelIndex(col, row);
			// The buffer stores R, G, B, A, but Color.FromArgb takes alpha first, hence the
			// reordering.
			return Color.FromArgb(_buffer[index + 3], _buffer[index + 0], _buffer[index + 1], _buffer[index + 2]);
		}

		/// <summary>
		/// Gets an interpolated pixel value at an arbitrary position.
		/// </summary>
		/// <param name="x">Horizontal coordinate.</param>
		/// <param name="y">Vertical coordinate.</param>
		/// <returns>Interpolated value of the pixel.</returns>
		public Color GetInterpolatedPixel(double x, double y)
		{
			// Coordinates are clamped to the image, and neighbours past the right or bottom edge
			// reuse the edge pixel. The bitmap must not be empty.
			int left = Math.Max(0, Math.Min((int)Math.Floor(x), this.Width - 1));
			int top = Math.Max(0, Math.Min((int)Math.Floor(y), this.Height - 1));
			
			int tl = GetPixelIndex(left, top);
			int tr = GetPixelIndex(Math.Min(left + 1, this.Width - 1), top);
			int bl = GetPixelIndex(left, Math.Min(top + 1, this.Height - 1));
			int br = GetPixelIndex(Math.Min(left + 1, this.Width - 1), Math.Min(top + 1, this.Height - 1));

			double dx = x - Math.Floor(x);
			double dy = y - Math.Floor(y);
			double dxdy = dx * dy;

			// Bilinear weights: (1-dx)(1-dy), dx(1-dy), (1-dx)dy and dx*dy, expanded. At dx = dy =
			// 0.5 each corner contributes a quarter.
			Func<byte, byte, byte, byte, byte> interpolate = (ctl, ctr, cbl, cbr) =>
				(byte)(ctl * (1 - dx - dy + dxdy) + ctr * (dx - dxdy) + cbl * (dy - dxdy) + cbr * dxdy);

			return Color.FromArgb(interpolate(_buffer[tl + 3], _buffer[tr + 3], _buffer[bl + 3], _buffer[br + 3]),
				interpolate(_buffer[tl + 0], _buffer[tr + 0], _buffer[bl + 0], _buffer[br + 0]),
				interpolate(_buffer[tl + 1], _buffer[tr + 1], _buffer[bl + 1], _buffer[br + 1]),
				interpolate(_buffer[tl + 2], _buffer[tr + 2], _buffer[bl + 2], _buffer[br + 2]));
		}

		/// <summary>
		/// Sets the pixel at the specified position.
		/// </summary>
		/// <param name="col">The column.</param>
		/// <param name="row">The row.</param>
		/// <param name="color">The color.</param>
		public void SetPixel(int col, int row, Color color)
		{
			SetPixel(col, row, color.R, color.G, color.B, color.A);
		}

		/// <summary>
		/// Sets the pixel at the specified position.
		/// </summary>
		/// <param name="col">The column.</param>
		/// <param name="row">The row.</param>
		/// <param name="red">The red intensity.</param>
		/// <param name="green">The green intensity.</param>
		/// <param name="blue">The blue intensity.</param>
		/// <param name="alpha">The alpha value.</param>
		public void SetPixel(int col, int row, byte red, byte green, byte blue, byte alpha)
		{
			if (col < 0 || col >= _width)
				throw new IndexOutOfRangeException("Column must be greater than 0 and less than the Width");
			if (row < 0 || row >= _height)
				throw new IndexOutOfRangeException("Row must be greater than 0 and less than the Height");

			int index = GetPixelIndex(col, row);
			_buffer[index + 0] = red;
			_buffer[index + 1] = green;
			_buffer[index + 2] = blue;
			_buffer[index + 3] = alpha;
			Invalidate();
		}

		/// <summary>
		/// Draw a bitmap into another bitmap.
		/// </summary>
		/// <param name="bitmap">Source bitmap.</param>
		/// <param name="left">Destination left coordinate.</param>
		/// <param name="top">Destination top coordinate.</param>
		public void DrawBitmap(C1Bitmap bitmap, int left, int top)
		{
			BeginUpdate();
			for (int bitmapRow = 0; bitmapRow < bitmap.Height; bitmapRow++)
			{
				for (int bitmapCol = 0; bitmapCol < bitmap.Width; bitmapCol++)
				{
					int col = bitmapCol + left;
					int row = bitmapRow + top;
					// Pixels past the right or bottom edge are clipped. Negative left or top
					// offsets are not clipped, and SetPixel throws for them.
					if (col < this.Width && row < this.Height)
					{
						Color color = bitmap.GetPixel(bitmapCol, bitmapRow);

						// skip transparent colors
						if (color.A != 0)
						{
							// set the color
							SetPixel(col, row, color);
						}
					}
				}
			}
			EndUpdate();
		}

        /// <summary>
        /// Indicate whether resize should use the nearest pixel (fast), interpolation using pixel values from four nearest pixels (medium), or 
        /// interpolation using pixel values from sixteen nearest pixels (high).
        /// </summary>
        public InterpolationMode InterpolationMode
        {
            get
            {
                return _interpolationMode;
            }
            set
            {
                _interpolationMode = value;
            }

        }

        /// <summary>
        /// Copies the contents of another bitmap.
        /// </summary>
        /// <param name="source">The source bitmap.</param>
        /// <param name="resize">Whether to resize the bitmap to match the source.</param>
		public void Copy(C1Bitmap source, bool resize)
		{
			// A plain copy takes the source's size and buffer as-is. Only a real size change goes
			// through a resize filter, which needs the destination size set first.
			if (!resize || (source.Width == this.Width && source.Height == this.Height))
			{
				// copy meta info and buffer
				this._rowLength = source._rowLength;
				this._width = source._width;
				this._height = source._height;

				// The buffer is reused when it is already the right length, to avoid a new
				// allocation.
				if (_buffer == null || _buffer.Length != source._buffer.Length)
					_buffer = new byte[source._buffer.Length];

				System.Buffer.BlockCopy(source._buffer, 0, _buffer, 0, _buffer.Length);
			}
			else
			{
                // get the needed image resize filter instance
                ImageResizeFilter filter = GetImageResizeFilter();
				filter.Resize(source, this);
			}
			Invalidate();
		}

		/// <summary>
		/// Sets the image using the image data that is read from a stream.
		/// </summary>
		/// <param name="stream">The stream.</param>
		public void SetStream(Stream stream)
		{
			// read bitmap format
			ImageFormat fmt = GetImageFormat(stream);

			// initialize from stream
			switch (fmt)
			{
				case ImageFormat.Png:
					try
					{
						PngCodec.Decode(this, stream);
					}
					catch (Exception)
					{
						throw new BadImageFormatException("PNG image could not be decoded.");
					}
					break;

				case ImageFormat.Jpg:
					try
					{
						JpgCodec.Decode(this, stream);
					}
					catch (Exception)
					{
						throw new BadImageFormatException("JPG image could not be decoded.");
					}
					break;

				case ImageFormat.Gif:
					try
					{
						GifCodec.Decode(this, stream);
					}
					catch (Exception)
					{
						throw new BadImageFormatException("GIF image could not be decoded.");
					}
					break;

				default:
					throw new BadImageFormatException("Image format not recognized.");
			}

			// update the ImageSource object
			Invalidate();
		}

		/// <summary>
		/// Gets a stream containing the image in PNG format.
		/// </summary>
		/// <returns>Stream containing the image data.</returns>
		public Stream GetStream()
		{
			return GetStream(ImageFormat.Png, true);
		}

		/// <summary>
		/// Gets a stream containing the image in PNG format.
		/// </summary>
		/// <param name="compress">Whether the image data in the stream should be compressed.</param>
		/// <returns>Stream containing the image data.</returns>
		public Stream GetStream(bool compress)
		{
			return GetStream(ImageFormat.Png, compress);
		}

		/// <summary>
		/// Gets a stream containing the image in the specified format.
		/// </summary>
		/// <param name="format">The format.</param>
		/// <param name="compress">Whether the image data in the stream should be compressed.</param>
		/// <returns>System.IO.Stream that contains the image data in the specified format.</returns>
		public Stream GetStream(ImageFormat format, bool compress)
		{
			Stream stream = null;
			switch (format)
			{
				case ImageFormat.Png:
					stream = PngCodec.Encode(this, compress);
					break;
				case ImageFormat.Jpg:
					stream = JpgCodec.Encode(this);
					break;
				case ImageFormat.Gif:
					throw new NotImplementedException("GIF encoder is not implemented.");

				default:
					throw new BadImageFormatException("Image format not recognized.");
			}
			return stream;
		}

		/// <summary>
		/// Suspends image updates.
		/// </summary>
		public void BeginUpdate()
		{
			_lockUpdate++;
		}

		/// <summary>
		/// Resumes image updates.
		/// </summary>
		public void EndUpdate()
		{
			// Clamped at zero so an unmatched EndUpdate cannot drive the counter negative. The
			// image refreshes only when the outermost EndUpdate runs and something changed.
			_lockUpdate = Math.Max(0, _lockUpdate - 1);
			if (_lockUpdate <= 0 && _dirty)
				Invalidate();
		}

		/// <summary>
		/// Gets the image source.
		/// </summary>
		public ImageSource ImageSource
		{
			get
			{
				if (_imgSource == null)
				{
					// The BitmapImage is created lazily. Invalidate fills it straight away so the
					// first caller sees current pixels.
					_imgSource = new DisplayImage();
					Invalidate();
				}
				return _imgSource;
			}
		}

		#endregion

		#region Internal

		internal byte[] GetImageData()
		{
			// Callers get the live buffer and may write into it, so the bitmap is marked dirty
			// before the buffer is handed out.
			_dirty = true;
			return _buffer;
		}

		internal int RowExtra
		{
			get { return _rowExtra; }
		}

		internal int GetPixelIndex(int col, int row)
		{
			// Skips whole rows, then 4 bytes per column, then the 6-byte row prefix. With width
			// 10, pixel (2, 1) starts at 46 + 8 + 6 = 60.
			return (_rowLength * row) + (col << 2) + _rowExtra;
		}

		internal DisplayImage GetImageSource()
		{
			return _imgSource;
		}

		internal AnimationFrameCollection Frames
		{
			get
			{
				if (_frames == null)
					_frames = new AnimationFrameCollection(this);
				return _frames;
			}
		}

		#endregion

        #region private

        /// <summary>
        /// Unknown modes fall back to the triangle (bilinear) filter, the same as Medium.
        /// </summary>
        ImageResizeFilter GetImageResizeFilter()
        {
            switch (_interpolationMode)
            {
                case InterpolationMode.Fast:
                    return new ImageResizeFilterBox();
                case InterpolationMode.HighQuality:
                    return new ImageResizeFilterMitchell();
                case InterpolationMode.Medium:
                default:
                    return new ImageResizeFilterTriangle();

            }
        }

		private void Invalidate()
		{
			_dirty = true;
            // Re-encoding is skipped while updates are suspended, before ImageSource is first
            // read, or when the image is empty. _dirty stays true, so a later EndUpdate still
            // refreshes the image.
            if (_lockUpdate == 0 && _imgSource != null && _buffer != null && _buffer.Length > 0 &&
                Width > 0 && Height > 0)
            {
                // Every visible change re-encodes the whole image as PNG and hands it to the
                // BitmapImage, so per-pixel writes should be wrapped in BeginUpdate/EndUpdate.
                _imgSource.SetSource(PngCodec.Encode(this, false, false));
                _dirty = false;

                // re-start animation
                if (_frames != null)
                    _frames.BeginAnimation();
            }
        } 

        #endregion
	}

    #region ImageResizeFilter

    internal abstract class ImageResizeFilter
    {
        public void Resize(C1Bitmap src, C1Bitmap dst)
        {
            // calculate pixel ratio
            double xRatio = (double)dst.Width / (double)src.Width;
            // When shrinking, the sampling radius grows by the inverse ratio, so every source
            // pixel still contributes. Halving with the triangle filter gives radius 2.
            double rx = GetRadius() / xRatio;

            double yRatio = (double)dst.Height / (double)src.Height;
            double ry = GetRadius() / yRatio;

            // Render a new scaled image.
            for (int x = 0; x < dst.Width; x++)
            {
                for (int y = 0; y < dst.Height; y++)
                {
                    // calculate scaled x and y
                    double cx = (x + 0.5) / xRatio;
                    double cy = (y + 0.5) / yRatio;

                    // track sum of all weights
                    double wSum = 0;

                    // track sum of all channels
                    double aSum = 0;
                    double rSum = 0;
                    double gSum = 0;
                    double bSum = 0;

                    // Sample radius of pixels around each x and y
                    for (int i = (int)(cx - rx); i <= (int)(cx + rx); i++)
                    {
                        if (i >= 0 && i < src.Width)
                        {
                            // Weights are measured from the source pixel centre (i + 0.5), not
                            // from its corner.
                            double u = GetWeight(cx - i - 0.5);
                            if (u > 0.0)
                            {
                                for (int j = (int)(cy - ry); j <= (int)(cy + ry); j++)
                                {
                                    if (j >= 0 && j < src.Height)
                                    {
                                        double v = GetWeight(cy - j - 0.5);
                                        if (v > 0.0)
                                        {
                                            // Compute total weight of the new color.
                                            Color c = src.GetPixel(i, j);
                                            double weight = u * v;

                                            // Add new color by weight
                                            wSum += weight;
                                            aSum += c.A * weight;
                                            rSum += c.R * weight;
                                            gSum += c.G * weight;
                                            bSum += c.B * weight;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // adjust weight
                    aSum /= wSum;
                    rSum /= wSum;
                    gSum /= wSum;
                    bSum /= wSum;

                    // Set the pixel
                    Color cn = Color.FromArgb((byte)aSum, (byte)rSum, (byte)gSum, (byte)bSum);
                    dst.SetPixel(x, y, cn);
                }
            }
        }

        protected abstract double GetRadius();
        protected abstract double GetWeight(double x);
    }

    internal class ImageResizeFilterBox : ImageResizeFilter
    {
        protected override double GetRadius()
        {
            return 0.5;
        }
        protected override double GetWeight(double x)
        {
            if (x < 0)
                x = -x;
            // The box filter gives weight 1 within half a pixel, which yields a nearest-pixel or
            // block average.
            if (x <= 0.5)
                return 1.0;
            return 0.0;
        }
    }

    internal class ImageResizeFilterTriangle : ImageResizeFilter
    {
        protected override double GetRadius()
        {
            return 1.0;
        }

        protected override double GetWeight(double x)
        {
            if (x < 0)
                x = -x;
            if (x < 1.0)
                return 1.0 - x;
            return 0.0;
        }
    }

    internal class ImageResizeFilterMitchell : ImageResizeFilter
    {
        protected override double GetRadius()
        {
            return 2.0;
        }

        protected override double GetWeight(double x)
        {
            if (x < 0)
                x = -x;
            double xx = x * x;
            // A piecewise cubic kernel that is non-zero within 2 pixels and negative between 1 and
            // 2. At x = 0 the weight is 16/18, about 0.889.
            if (x < 1.0)
            {
                x = ((7.0 * (x * xx)) + (-12.0 * xx) + (16.0 / 3.0));
                return x / 6.0;
            }
            if (x < 2.0)
            {
                x = (((-7.0 / 3.0) * (x * xx)) + (12.0 * xx) + (-20.0 * x) + (32.0 / 3.0));
                return x / 6.0;
            }
            return 0.0;
        }
    }
    #endregion

    #region C1GifImage

    public class C1GifImage
    {
        C1Bitmap _bmp = new C1Bitmap();
        Uri _uriSource;
        bool _autoPlay = true;
        int _loopCount;

        public C1GifImage() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1GifImage"/> class.
        /// </summary>
        /// <param name="uriSource">URI that contains an image.</param>
        public C1GifImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        /// <summary>
        /// Declare an implicit conversion from C1GifImage to ImageSource
        /// </summary>
        /// <param name="gifImage">C1GifImage to convert</param>
        /// <returns>Gif image</returns>
        public static implicit operator ImageSource(C1GifImage gifImage)
        {
            return gifImage._bmp.ImageSource;
        }

        /// <summary>
        /// Gets or sets a Uniform Resource Identifier (URI) of an image.
        /// </summary>
        public Uri UriSource
        {
            get { return _uriSource; }
            set { SetUriSource(value); }
        }

        /// <summary>
        /// Sets the source of gif image.
        /// </summary>
        /// <param name="stream">Stream that contains an image.</param>
        public void SetSource(Stream stream)
        {
            // Reads the whole stream first, because it may be closed after this call returns, as
            // with the using block in SetUriSource. A null stream throws here.
            byte[] buffer = new byte[stream.Length];
            int count = (int)stream.Length;
            while (count > 0)
            {
                count -= stream.Read(buffer, (int)(stream.Length) - count, count);
            }

            // Decoding runs on a worker thread. The result, either a bitmap or the exception, is
            // applied in RunWorkerCompleted.
            BackgroundWorker bg = new BackgroundWorker();
            bg.DoWork += (s, e) =>
                {
                    e.Result = CreateBitmap(buffer);
                };

            bg.RunWorkerCompleted += (s, e) =>
                { InitialBitmap(e.Result); };


            bg.RunWorkerAsync();
        }

        #region C1GifImage Events

        /// <summary>
        /// Occurs when the GIF content is downloading.
        /// </summary>
        public event EventHandler<System.Net.DownloadProgressChangedEventArgs> DownloadProgress;

        /// <summary>
        /// Occurs when the GIF content download operation is completed.
        /// </summary>
        public event OpenReadCompletedEventHandler DownloadCompleted;

        /// <summary>
        /// Occurs when there is an error associated with image retrieval or format.
        /// </summary>
        public event EventHandler<ImageFailedExceptionEventArgs> ImageFailed;

        #endregion

        #region private functions

        // Initial C1GifImage
        private void InitialBitmap(object result)
        {
            C1Bitmap bmp = result as C1Bitmap;
            Exception err = result as Exception;

            if (bmp != null)
            {
                // Updates are suspended so the copy and the frame swap cause one refresh, which
                // also restarts the animation with the new frames.
                _bmp.BeginUpdate();
                _bmp.Copy(bmp, false);

                // copy animation
                _bmp.Frames.Clear();
                _bmp.Frames.AddRange(bmp.Frames);
                // A LoopCount set by the caller has already been applied in CreateBitmap, so this
                // keeps either that value or the decoded one.
                _bmp.Frames.LoopCount = bmp.Frames.LoopCount;

                _bmp.EndUpdate();
            }
            else if (err != null)
            {
                OnImageFailed(err);
            }

            // stop here if AutoPlay is False
            if (!AutoPlay)
            {
                Stop();
            }
        }

        // Create bitmap from stream
        private object CreateBitmap(byte[] buffer)
        {
            try
            {
                C1Bitmap bmp = new C1Bitmap(new MemoryStream(buffer));
                if (_loopCount > 0)
                    bmp.Frames.LoopCount = _loopCount;

                return bmp;
            }
            catch (Exception err)
            {
                return err;
            }
        }

        #endregion

        #region public functions

        /// <summary>
        /// Gets or sets whether animation have to be activated by default or not.
        /// </summary>
        public bool AutoPlay
        {
            get { return _autoPlay; }
            set { _autoPlay = value; }
        }

        /// <summary>
        /// Starts playing animation.
        /// </summary>
        public void Play()
        {
            if (_bmp != null)
            {
                if (_bmp.Frames.CurrentState == ClockState.Stopped)
                    _bmp.Frames.BeginAnimation();
                else
                    _bmp.Frames.Resume();
            }
        }

        /// <summary>
        /// Pauses animation.
        /// </summary>
        public void Pause()
        {
            if (_bmp != null)
                _bmp.Frames.Pause();
        }

        /// <summary>
        /// Stops animation.
        /// </summary>
        public void Stop()
        {
            if (_bmp != null)
                _bmp.Frames.Stop();
        }

        /// <summary>
        /// Gets or sets the loop count of animation.
        /// </summary>
        public int LoopCount
        {
            get
            {
                // A loop count set by the caller takes precedence over the count read from the
                // file.
                if (_loopCount > 0)
                    return _loopCount;

                if (_bmp == null)
                    return 0;

                return _bmp.Frames.LoopCount;
            }
            set
            {
                _loopCount = value;
                if (_bmp != null)
                    _bmp.Frames.LoopCount = value;
            }
        }

        /// <summary>
        /// Gets number of frames in the animation.
        /// </summary>
        public int FrameCount
        {
            get 
            {
                if (_bmp == null)
                    return 0;

                return _bmp.Frames.Count;
            }
        }

        /// <summary>
        /// Called when there is an error associated with image retrieval or format.
        /// </summary>
        /// <param name="e">The event data for the error.</param>
        void OnImageFailed(Exception e)
        {
            if (ImageFailed != null)
                ImageFailed(this, new ImageFailedExceptionEventArgs(e));
        }

        private void SetUriSource(Uri uriSource)
        {
            if (uriSource == UriSource) return;
            _uriSource = uriSource;
            if (_uriSource == null)
            {
                // A null URI clears the bitmap.
                _bmp.SetSize(0, 0);
                return;
            }

            if (_uriSource.IsAbsoluteUri && _uriSource.Scheme == "file" && Application.Current != null &&
                Application.Current.IsRunningOutOfBrowser() && Application.Current.HasElevatedPermissions())
            {
                // from local with elevated permission
                try
                {
                    using (var strm = System.IO.File.OpenRead(_uriSource.LocalPath))
                        SetSource(strm);
                    return;
                }
                #pragma warning disable 168
                catch (System.Security.SecurityException)
                {
                }
                #pragma warning restore 168
            }

            if (!_uriSource.IsAbsoluteUri)
            {
                Uri uri = _uriSource;
                if (!Regex.Match(uri.ToString(), "^/.*?;component/").Success)
                {
                    Assembly asmbl = Application.Current.GetType().Assembly;
                    string AsmName = asmbl.FullName.Split(',')[0];
                    uri = new Uri(String.Format("/{0};component/{1}", AsmName, _uriSource.ToString()), UriKind.Relative);
                }
                StreamResourceInfo resInfo = Application.GetResourceStream(uri);
                if (resInfo != null)
                {
                    // from resources
                    SetSource(resInfo.Stream);
                    return;
                }
            }

            // try from the web...
            try
            {
                WebClient wc = new WebClient();
                wc.DownloadProgressChanged += wc_DownloadProgressChanged;
                wc.OpenReadCompleted += wc_OpenReadCompleted;
                wc.OpenReadAsync(_uriSource);
            }
            catch (Exception err)
            {
                OnImageFailed(err);
            }
        }

        void wc_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            if (DownloadProgress != null)
                DownloadProgress(this, e);
        }

        void wc_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            // Cancellation is not checked. A cancelled read reports an error, which is passed to
            // ImageFailed.
            if (e.Error == null)
            {
                // from the web
                SetSource(e.Result);

                if (DownloadCompleted != null)
                    DownloadCompleted(this, e);
            }
            else
            {
                OnImageFailed(e.Error);
            }
        }

        #endregion
    }

    public class ImageFailedExceptionEventArgs : System.EventArgs
    {
        public Exception ErrorException { get; private set; }

        /// <summary>
        /// Class Constructor.
        /// </summary>
        /// <param name="error">An exception is thrown.</param>
        public ImageFailedExceptionEventArgs(Exception error)
        {
            ErrorException = error;
        }
    }

    #endregion
}
