using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Collections;
using C1.C1Flash.Base;
using C1.Util.Localization;
using C1.Util.Licensing;
using C1.Util.Design;

namespace C1.C1Flash
{
	#region C1FlashCanvas
	/// <summary>
	/// This object is used as a sink to render flash content through vector graphics API.
	/// </summary>
	[ToolboxItem(true), Designer("C1.C1Flash.Design.C1FlashDesigner, C1.C1Flash.4.Design")]
	[LicenseProvider(typeof(LicenseProvider))]
	[ToolboxBitmap(typeof(C1FlashCanvas), "C1FlashCanvas.png")]
	public class C1FlashCanvas : FPage, IWebFlashSink
	{
		static C1FlashCanvas()
		{
			// register designer provider to get smart tag glyph through the DynamicDesignerProvider
			TypeDescriptor.AddProvider(new DynamicDesignerProvider(typeof(C1FlashCanvas), TypeDescriptor.GetProvider(typeof(object))), typeof(object));
		}
		/// <summary>
		/// Initializes a new instance of C1FlashCanvas object and specifies the initial size of the flash canvas.
		/// </summary>
		public C1FlashCanvas() : this(550, 400)
		{
		}

		int _width = 550;
		int _height = 400;

		/// <summary>
		/// Initializes a new instance of C1FlashCanvas object and specifies the size of the flash canvas.
		/// </summary>
		public C1FlashCanvas(int width, int height)
		{
			ProviderInfo.Validate(typeof(C1FlashCanvas), this);
			if (width <= 0 || width > 2880 || height <= 0 || height > 2880)
			{
				throw new ArgumentOutOfRangeException(C1Localizer.GetString("Please use value between 1 and 2880 for Width and Height."));
			}
			_width = width;
			_height = height;
			// The movie is sized in twentieths of a pixel (twips), so the canvas limit of 2880
			// pixels maps to the movie limit of 57600; a 550 x 400 canvas becomes an 11000 x 8000
			// movie.
			_movie = new C1FlashMovie(width * 20, height * 20, true);
			_index = 0;
		}


		/// <summary>
		/// Returns the hash code for this instance.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// The canvas hashes by its movie's content, so the canvas size does not affect the
			// result.
			return _movie.GetHashCode();
		}

		#region Public Functions
		/// <summary>
		/// Gets or sets the width of the canvas.
		/// </summary>
		[DefaultValue(550), C1Description("Gets or sets the width of the canvas."), C1Category("Size")]
		public int Width
		{
			get
			{
				return _width;
			}
			set
			{
				if (value <= 0 || value > 2880)
				{
					throw new ArgumentOutOfRangeException(C1Localizer.GetString("Please use value between 1 and 2880 for Width and Height."));
				}
				_width = value;
			}
		}
		/// <summary>
		/// Gets or sets the height of the canvas.
		/// </summary>
		[DefaultValue(400), C1Description("Gets or sets the height of the canvas."), C1Category("Size")]
		public int Height
		{
			get
			{
				return _height;
			}
			set
			{
				if (value <= 0 || value > 2880)
				{
					throw new ArgumentOutOfRangeException(C1Localizer.GetString("Please use value between 1 and 2880 for Width and Height."));
				}
				_height = value;
			}
		}

		/// <summary>
		/// Clears all the content of the canvas.
		/// </summary>
		[C1Description("Clears all the content of the canvas.")]
		public void Clear(Color color)
		{
			// Removes all content, then stores the colour on the movie; the colour is emitted only
			// if it is neither empty nor white.
			this.ClearAll();
			_movie.BackgroundColor = color;
		}

		/// <summary>
		/// Renders the flash content to a SWF file.
		/// </summary>
		/// <param name="fileName">The file name of the flash file.</param>
		[C1Description("Renders the flash content to a SWF file.")]
		public void RenderToFile(string fileName)
		{
			// The canvas Width and Height setters only store pixels, so the movie size is
			// refreshed from them here just before rendering; without this a size changed after
			// construction would be ignored.
			_movie.Width = _width * 20;
			_movie.Height = _height * 20;
			_movie.RenderToFile(fileName);
		}

		/// <summary>
		/// Renders the flash content to a memory stream.
		/// </summary>
		/// <param name="memStream">The memory stream.</param>
		[C1Description("Renders the flash content to a memory stream.")]
		public void RenderToStream(MemoryStream memStream)
		{
			// Same as RenderToFile: copy the current pixel size into the movie in twips before
			// writing the stream.
			_movie.Width = _width * 20;
			_movie.Height = _height * 20;
			_movie.RenderToStream(memStream);
		}
		#endregion
	} 
	#endregion

	#region C1FlashMovie

    /// <summary>
    /// The C1FlashMovie object contains series of frame. Each frame contains series of flash objects 
    /// like shape, text, image, movie. A movie can be rendered to a .swf file and saved or streamed 
    /// to the server so that the content can be displayed by a web browser.
	/// <code repo="true" lang="CS" region="Common">
	/// 	// C1FlashMovie object can be created in the following way: 
	/// 	//
	/// 	// Initializes a new instance of C1FlashMovie object with default settings.
	/// 	C1FlashMovie m1 = new C1FlashMovie();
	/// 	//
	/// 	//	Initializes a new instance of C1FlashMovie object with specified width and height.
	/// 	C1FlashMovie m2 = new C1FlashMovie(width: 11000, height: 8000);
	/// 	//
	/// 	//	Initializes a new instance of C1FlashMovie object with specified width, height 
	/// 	//	and playing rate.
	/// 	C1FlashMovie m3 = new C1FlashMovie(width: 11000, height: 8000, frameRate: 12);
    ///
	/// 	//	Redering the flash content to a SWF file.
	/// 	m1.RenderToFile(fileName: @"d:\2.swf");
	/// 	//
	/// 	//	In ASP.net application, the following routine can be called.
	/// 	Response.ClearHeaders();
	/// 	Response.ContentType = &quot;application/x-shockwave-flash&quot;;
	/// 	MemoryStream mem = new MemoryStream();
	/// 	m1.RenderToStream(mem);
	/// 	Response.BinaryWrite(mem.ToArray());
	/// 	Response.Flush();
	/// 	Response.End();
	/// 	mem.Close();
	/// </code>
    /// </summary>
	[ToolboxItem(true), Designer("C1.C1Flash.Design.C1FlashDesigner, C1.C1Flash.4.Design")]
	[LicenseProvider(typeof(LicenseProvider))]
	[ToolboxBitmap(typeof(C1FlashMovie), "C1FlashMovie.png")]
	public class C1FlashMovie : Component, IWebFlashSink
	{
		static C1FlashMovie()
		{
			// register designer provider to get smart tag glyph
			TypeDescriptor.AddProvider(new DynamicDesignerProvider(typeof(C1FlashMovie), TypeDescriptor.GetProvider(typeof(object))), typeof(object));
		}
		internal FrameList _frames = new FrameList();
		private float _frameRate = 12.0f;
		private int _width = 11000;
		private int _height = 8000;
		private Color _backColor = Color.Empty;
		internal Hashtable _displayList = new Hashtable();
		private static int s_lastInternalID;
		internal int _internalID = System.Threading.Interlocked.Increment(ref s_lastInternalID);
		private int _framesInUse;
		#region Constructors
		internal C1FlashMovie(bool internalUse)
		{
		}
		internal C1FlashMovie(int width, int height, bool internalUse)
		{
			// Width and height are in twips and must be between 1 and 57600.
			if (width <= 0 || width > 57600 || height <= 0 || height > 57600)
			{
				throw new ArgumentOutOfRangeException(C1Localizer.GetString("Please use value between 1 and 57600 for Width and Height."));
			}
			_width = width;
			_height = height;
		}

        /// <summary>
        /// Initializes a new instance of C1FlashMovie object.
        /// </summary>
		[C1Description("Initialize a new instance of C1FlashMovie object.")]
		public C1FlashMovie()
		{
			ProviderInfo.Validate(typeof(C1FlashMovie), this);
		}

        /// <summary>
        /// Initializes a new instance of C1FlashMovie object with the specified width and height. 
        /// </summary>
        /// <param name="width">The width of the movie.</param>
        /// <param name="height">The height of the movie.</param>
		[C1Description("Initialize a new instance of C1FlashMovie object with the specified width and height.")]
		public C1FlashMovie(int width, int height)
			: this()
		{
			if (width <= 0 || width > 57600 || height <= 0 || height > 57600)
			{
				throw new ArgumentOutOfRangeException(C1Localizer.GetString("Please use value between 1 and 57600 for Width and Height."));
			}
			_width = width;
			_height = height;
		}

        /// <summary>
        /// Initializes a new instance of C1FlashMovie object with specified width, height 
        /// and playing rate.
        /// </summary>
        /// <param name="width">The width of the movie.</param>
        /// <param name="height">The height of the movie.</param>
        /// <param name="frameRate">The frame rate of the movie.</param>
		[C1Description("Initialize a new instance of C1FlashMovie object with the specified width, height and frame rate.")]
		public C1FlashMovie(int width, int height, float frameRate)
			: this(width, height)
		{
			if (frameRate <= 0 || frameRate > 120)
			{
				throw new ArgumentOutOfRangeException();
			}
			_frameRate = frameRate;
		}
		#endregion

		/// <summary>
		/// Returns the hash code for this instance.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Sums the hash codes of every object in the frames in use, so two movies with the
			// same content in any frame order hash equal; the movie size, rate and colour take no
			// part.
			int result = 0;
			for (int i = 0; i < _framesInUse; i++)
			{
				FFrame frame = _frames[i];
				ObjList list = frame.GetObjList();
				foreach (FObj obj in list)
				{
					result += obj.GetHashCode();
				}
			}
			return result;
		}

		#region Properties and Methods
		/// <summary>
		/// Gets or sets the frame rate of the movie.
		/// </summary>
		[C1Description("Gets or sets the frame rate of the movie."), DefaultValue(12.0f)]
		public float FrameRate
		{
			get
			{
				return _frameRate;
			}
			set
			{
				// The setter accepts rates down to 0.01, while the three-argument constructor
				// accepts any rate above zero; both cap at 120.
				if (value < .01f || value > 120)
				{
					throw new ArgumentOutOfRangeException();
				}
				_frameRate = value;
			}
		}


		/// <summary>
		/// Gets or sets the width of the movie.
		/// </summary>
		[DefaultValue(11000), C1Description("Gets or sets the width of the movie."), C1Category("Size")]
		public int Width
		{
			get
			{
				return _width;
			}
			set
			{
				if (value <= 0 || value > 57600)
				{
					throw new ArgumentOutOfRangeException(C1Localizer.GetString("Please use value between 1 and 57600 for Width and Height."));
				}
				_width = value;
			}
		}
		/// <summary>
		/// Gets or sets the height of the movie.
		/// </summary>
		[DefaultValue(8000), C1Description("Gets or sets the height of the movie."), C1Category("Size")]
		public int Height
		{
			get
			{
				return _height;
			}
			set
			{
				if (value <= 0 || value > 57600)
				{
					throw new ArgumentOutOfRangeException(C1Localizer.GetString("Please use value between 1 and 57600 for Width and Height."));
				}
				_height = value;
			}
		}

		/// <summary>
		/// Gets or sets the back ground color.
		/// </summary>
		[DefaultValue(typeof(Color), "Empty")]
		[C1Description("Gets or sets the back ground color.")]
		[C1Category("Appearance")]
		public Color BackgroundColor
		{
			get
			{
				return _backColor;
			}
			set
			{
				// Transparent is rejected because the background is written as an opaque colour;
				// Color.Empty is still allowed and means no background tag.
				if (value == Color.Transparent)
				{
					throw new ArgumentException(C1Localizer.GetString("Transparent back ground color is not supported."));
				}
				_backColor = value;
			}
		}
		/// <summary>
		/// Gets a frame object from the index.
		/// </summary>
		[C1Description("Gets a frame object from the index.")]
		public FFrame Frames(int index)
		{
			// Touching a frame index marks every frame up to it as in use, even if nothing is
			// placed in it; Frames(9) on an empty movie makes ten frames render.
			if (index + 1 > _framesInUse)
			{
				_framesInUse = index + 1;
			}
			int frameCount = _frames.Count;
			if (index >= frameCount)
			{
				// Grow the frame list past the requested index by a margin of seven extra frames,
				// so frameCount 0 and index 9 adds 17 frames; the spare frames are not rendered
				// unless a later call marks them in use.
				int count = index - frameCount + 8;
				for (int i = 0; i < count; i++)
				{
					_frames.Add(new FFrame(this));
				}
			}
			return _frames[index];
		}
		/// <summary>
		/// Gets a frame object from the index.
		/// </summary>
		[C1Description("Gets a frame object from the index.")]
		public FFrame this[int index]
		{
			get
			{
				return this.Frames(index);
			}
		}

		/// <summary>
		/// Cleans the movie.
		/// </summary>
		[C1Description("Cleans the movie.")]
		public void Clean()
		{
			// Replaces the list rather than clearing it, so FFrame objects handed out earlier no
			// longer belong to this movie.
			_frames = new FrameList();
			_framesInUse = 0;
			// A new ID on every Clean, as for every new movie, so holders of the ID can tell the
			// movie content was reset.
			_internalID = System.Threading.Interlocked.Increment(ref s_lastInternalID);
		}
		#endregion

		#region Private Function

		private FObjCollection PreparePlayList()
		{
			FObjCollection playerList = new FObjCollection();
			// Only emit a background tag when a colour was set and differs from white; an empty
			// colour or white leaves the player on its default white background.
			if (!_backColor.IsEmpty && !_backColor.Equals(Color.White))
			{
				CTSetBackgroundColor setBGColor = new CTSetBackgroundColor(new FColor(BackgroundColor, false));
				playerList.AddFObj(setBGColor);
			}
			// Frames are emitted in index order, each followed by a show-frame tag, so frame i's
			// objects are displayed as frame i.
			for (int i = 0; i < _framesInUse; i++)
			{
				FFrame frame = _frames[i];
				ObjList list = frame.GetObjList();
				foreach (FObj obj in list)
				{
					CTPlaceObject2 p = obj as CTPlaceObject2;
					if (p != null)
					{
						// Each placement takes the colour transform of the frame it belongs to at
						// render time, so changes to a frame's ColorMatrix made before rendering
						// apply to its objects.
						p.ApplyColorTransform(frame.ColorMatrix);
					}
					playerList.AddFObj(obj);
				}
				playerList.AddFObj(new CTShowFrame());
			}
			return playerList;
		}
		#endregion

		#region Public Functions
		/// <summary>
		/// Renders the flash content to a SWF file.
		/// </summary>
		/// <param name="fileName">The file name of the flash file.</param>
		[C1Description("Renders the flash content to a SWF file.")]
		public void RenderToFile(string fileName)
		{
			FObjCollection playerList = PreparePlayList();
            playerList.CreateMovie(fileName, _width, _height, _frameRate);
		}

		/// <summary>
		/// Renders the flash content to a memory stream.
		/// </summary>
		/// <param name="memStream">The memory stream.</param>
		[C1Description("Renders the flash content to a memory stream.")]
		public void RenderToStream(MemoryStream memStream)
		{
			FObjCollection playerList = PreparePlayList();
			playerList.CreateMovie(memStream, _width, _height, _frameRate);
		}

		#endregion
	} 
	#endregion
}
