namespace C1.C1Flash
{
	using System;
	using System.Collections;

	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using Drawing = System.Drawing;
	using C1.C1Flash.Base;

	/// <summary>
	/// Represents a button in the Flash.
	/// </summary>
	public class FButton : FObject
	{
		private enum ButtonStatus
		{
			UP = 0,
			OVER = 1,
			DOWN = 2,
			HIT = 3
		}

		//****************************************
		// Private fields
		//****************************************
		internal ArrayList _shapes	= new ArrayList();
		private Hashtable	_buttonConditions = new Hashtable();

        /// <summary>
        /// Initializes a new instance of the <see cref="FButton"/> class.
        /// </summary>
        /// <param name="shapeUp">The shape displayed when the mouse is up and not over the button.</param>
        /// <param name="shapeOver">The shape displayed when the mouse is up and over the button.</param>
        /// <param name="shapeDown">The shape displayed when the mouse is down.</param>
        /// <param name="shapeHit">The shape displayed to define the clickable area of the button.</param>
		public FButton(FShape shapeUp, FShape shapeOver, FShape shapeDown, FShape shapeHit)
		{
			_shapes.Add(shapeUp);
			_shapes.Add(shapeOver);
			_shapes.Add(shapeDown);
			_shapes.Add(shapeHit);
		}

		#region override methods
		//****************************************
		// internal methods
		//****************************************
		internal override void AddToObjectList(ObjList objList, C1FlashMovie movie)
		{
			if(!IsDefineWritten(movie))
			{
				foreach(FShape shape in this._shapes)
				{
					// Marking the shapes as embedded writes only their definitions; they get no
					// placement of their own.
					shape.IsEmbedded = true;
					shape.AddToObjectList(objList, movie);
				}

				// The four child shapes are written as embedded definitions before the button tag,
				// so their IDs exist when the button records refer to them.
				DTDefineButton defineButtonTag = new DTDefineButton(false);

				SetID(defineButtonTag.ID);

				// Record i marks the button state matching its position in _shapes, so the
				// constructor's order of up, over, down and hit must not change.
				for(int i = 0; i < this._shapes.Count; i++ )
				{
					FShape shape = (FShape)_shapes[i];
					
					FMatrix matrix = new FMatrix();
					FCXFormWithAlpha colorMatrix =  new FCXFormWithAlpha(false, false, 0, 0, 0, 0, 0, 0, 0,0);

					FButtonRecord buttonRec = new FButtonRecord(i == 0, 
						                                        i == 1,
						                                        i == 2,
						                                        i == 3,
					                                            shape.ID, 
					                                            1,
						                                        matrix,
						                                        colorMatrix);

					defineButtonTag.AddButtonRecord(buttonRec);
				}

				// Each condition key holds one FButtonCondition, so several actions added for the
				// same event share one condition record.
				foreach(FButtonCondition condition in this._buttonConditions.Values)
				{
					defineButtonTag.AddButtonCondition(condition);
				}
				
				objList.Add(defineButtonTag);
			}

			AddPlaceObject2(objList, movie);
		}
		#endregion
		#region public memebers
		//****************************************
		// public functions
		//****************************************

        /// <summary>
        /// Adds an action to take when an event on the button is triggered.
        /// </summary>
        /// <param name="ev">Event which triggers the action.</param>
        /// <param name="record">Action to take.</param>
		public void AddAction(FButtonEvent ev,FActionRecord record)
		{
			FCondition condition = this.MapCondition(ev);
			FButtonCondition btnCon = this.CreateButtonCondition(condition);
			btnCon.AddActionRecord(record);
		}
		#endregion
		#region Private methods
		private FButtonCondition CreateButtonCondition(FCondition condition)
		{
			// A condition is created only once per FCondition key, and later actions for that key
			// are appended to it.
			FButtonCondition btnCon = (FButtonCondition)this._buttonConditions[condition];
			if(null == btnCon)
			{
				btnCon = new FButtonCondition();
				btnCon.AddCondition(condition);		
				this._buttonConditions.Add(condition, btnCon);
			}

			return btnCon;
		}

		private FCondition MapCondition(FButtonEvent ev)
		{
			switch(ev)
			{
				case FButtonEvent.MENU_DRAG_OUT:
					return FCondition.OverDownToIdle;

				case FButtonEvent.MENU_DRAG_OVER:
					return FCondition.IdleToOverDown;

				case FButtonEvent.PUSH_RELEASE_OUTSIDE:
					return FCondition.OutDownToIdle;

				case FButtonEvent.PUSH_DRAG_OVER:
					return FCondition.OutDownToOverDown;

				case FButtonEvent.PUSH_DRAG_OUT:
					return FCondition.OverDownToOutDown;

				case FButtonEvent.RELEASE:
					return FCondition.OverDownToOverUp;

				case FButtonEvent.PRESS:
					return FCondition.OverUpToOverDown;

				case FButtonEvent.ROLL_OUT:
					return FCondition.OverUpToIdle;

				case FButtonEvent.ROLL_OVER:
					return FCondition.IdleToOverUp;
			}

			// Any event value not listed falls back to the release transition.
			return FCondition.OverDownToOverUp;
		}
		#endregion
	}

	/// <summary>
	/// Represents an oval in the Flash.
	/// </summary>
	/// <remarks>
	/// This class implements the transition of gradient fill from linear fill to radial fill. 
	/// </remarks>
	public class FOval : FShape
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="FOval"/> class.
        /// </summary>
        /// <param name="rect">The bounding rectangle of the FOval.</param>
		public FOval(Rectangle rect) : base(rect)
		{
		}

		#region Override methods
		//****************************************
		//	internal 
		//****************************************
		internal override void SetGradientFillMatrix(bool linear)
		{
			base.SetGradientFillMatrix(linear);

			//For oval, The SWF player doesn't support gradientfill from linear to radial.
			//In order to make the effect more nature,
			//we make the radial gradient fill is between 70% of the linear gradient fill . 
			//To do that, we can decrease the gradient matrix by 30%
			if(!linear && _fillMatrix != null)
			{
				// Shrinking the gradient matrix to 70% scale squeezes the radial gradient into the
				// inner part of the oval. The cast truncates, so a scale of 1000 becomes 700.
				_fillMatrix._scaleX = (int)(_fillMatrix._scaleX * 0.7);
				_fillMatrix._scaleY = (int)(_fillMatrix._scaleY * 0.7);
			}
		}
		#endregion

		internal override void AddToObjectList(ObjList objList, C1FlashMovie movie)
		{
            if (!IsDefineWritten(movie))
            {
                DTDefineShape3 defineShapeTag = new DTDefineShape3(_bounds);

                SetID(defineShapeTag.ID);

                this.FillShapeHeader(objList, defineShapeTag);

                // These fractions trace an oval with eight quadratic curves. 0.8535 ≈ 0.5 +
                // 0.5·cos45°, which puts the start point at the lower-right 45° point of the
                // ellipse.
                double col = 0.1465d;
                double lin = 0.207d;

                int width = _bounds.Width;
                int height = _bounds.Height;
                double colOffsetFactor = 0.8535d;
                // Because XMin is added here, _bounds must already hold the shape's absolute
                // coordinates.
                int xMin = (int)(_bounds.XMin + colOffsetFactor * width);
                int yMin = (int)(_bounds.YMin + colOffsetFactor * height);
                // Starting at (XMin + 0.8535w, YMin + 0.8535h), the eight curves below go round
                // the ellipse in 45° steps and return to the start. Each anchor and control delta
                // is truncated to an int on its own, so the outline can close a unit or two short.
                defineShapeTag.Shapes.AddShapeRec(new ShapeRecChange(false, true, true, false, true, xMin, yMin, _fillStyleID0, _fillStyleID1, _lineStyleID, null, null));

                defineShapeTag.Shapes.AddShapeRec(new ShapeRecEdgeCurved(-(int)(col * width), (int)(col * height), -(int)(lin * width), 0));
                defineShapeTag.Shapes.AddShapeRec(new ShapeRecEdgeCurved(-(int)(lin * width), 0, -(int)(col * width), -(int)(col * height)));
                defineShapeTag.Shapes.AddShapeRec(new ShapeRecEdgeCurved(-(int)(col * width), -(int)(col * height), 0, -(int)(lin * height)));
                defineShapeTag.Shapes.AddShapeRec(new ShapeRecEdgeCurved(0, -(int)(lin * height), (int)(col * width), -(int)(col * height)));
                defineShapeTag.Shapes.AddShapeRec(new ShapeRecEdgeCurved((int)(col * width), -(int)(col * height), (int)(lin * width), 0));
                defineShapeTag.Shapes.AddShapeRec(new ShapeRecEdgeCurved((int)(lin * width), 0, (int)(col * width), (int)(col * height)));
                defineShapeTag.Shapes.AddShapeRec(new ShapeRecEdgeCurved((int)(col * width), (int)(col * height), 0, (int)(lin * height)));
                defineShapeTag.Shapes.AddShapeRec(new ShapeRecEdgeCurved(0, (int)(lin * height), -(int)(col * width), (int)(col * height)));

                defineShapeTag.Shapes.AddShapeRec(new ShapeRecEnd());

                objList.Add(defineShapeTag);

                this._defineWritten = true;
            }

            if (!this._embedded)
            {
                this.AddPlaceObject2(objList, movie);
            }
		}
	}

	/// <summary>
	/// Represents a circle in the Flash.
	/// </summary>
	public class FCircle : FOval
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="FCircle"/> class using specific centerX, centery and radius.
        /// </summary>
        /// <param name="centerX">The x-coordinate of the center of the FCircle.</param>
        /// <param name="centeryY">The y-coordinate of the center of the FCircle.</param>
        /// <param name="radius">The radius of the FCircle.</param>
		public FCircle(int centerX, int centeryY, int radius)
			: base(new Rectangle(centerX - radius, centeryY - radius, radius * 2, radius * 2))
		{			
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="FCircle"/> class using specific center and radius.
        /// </summary>
        /// <param name="center">The center of the FCircle.</param>
        /// <param name="radius">The radius of the FCircle.</param>
		public FCircle(Point center, int radius)
		: this(center.X, center.Y, radius)
		{
		}
	}

	/// <summary>
	/// Represents a edit text in the Flash.
	/// </summary>
	public class FEditText : FShape
	{
		#region Private Fields
		private FFont2 _font;
		private FString _text;
		private bool _readOnly;
		private bool _html	;
		private bool _autoSize;
		private bool _passWord;
		private bool _multiLine;
		private bool _border;
		private int _maxLength;
		private bool _noSelect;
		private FAlignment _align;
		private int _leftMargin;
		private int _rightMargin;
		private int _indent;
		private int _leading;
		#endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="FEditText"/> class using specifc bounding rectangle and text.
        /// </summary>
        /// <param name="rect">The bounding rectangle of the edit text.</param>
        /// <param name="text">The text to be displayed in the edit text.</param>
		public FEditText(Rectangle rect, string text):this(rect,text,"Arial")
		{			
		}
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FEditText"/> class using specifc bounding rectangle, text and font name.
        /// </summary>
        /// <param name="rect">The bounding rectangle of the edit text.</param>
        /// <param name="text">The text to be displayed in the edit text.</param>
        /// <param name="fontName">The font name.</param>
		public FEditText(Rectangle rect,string text,string fontName)
			:this(rect,text,fontName,false,false)
		{
		}

		private FColor _textColor = new FColor(Color.Black);

		/// <summary>
		/// The text height defaults to 240, which is 12 × 20, at the same 20-to-1 scale the group
		/// applies to metafile rectangles.
		/// </summary>
		private int _height = 20 * 12;
		private bool _wordWrap= true;//default value of word wrap

        /// <summary>
        /// Initializes a new instance of the <see cref="FEditText"/> class using specifc bounding rectangle, rtext, font name, font style.
        /// </summary>
        /// <param name="rect">The bounding rectangle of the edit text.</param>
        /// <param name="text">The text to be displayed in the edit text.</param>
        /// <param name="fontName">The font name.</param>
        /// <param name="italic">The italic style of the font.</param>
        /// <param name="bold">The bold style of the font.</param>
        public FEditText(Rectangle rect, string text, string fontName, bool italic, bool bold)
            : base(rect)
        {
            if (text == null)
            {
                text = string.Empty;
            }

            // A null, empty or whitespace-only font name falls back to Arial.
            if (fontName == null || fontName.Trim().Length == 0)
            {
                fontName = "Arial";
            }
            
            this._text = new FString(text);
            this._font = new FFont2(fontName, italic, bold);
        }

		#region public functions
		//****************************************
		// public functions
		//****************************************

        /// <summary>
        /// Gets or sets the font.
        /// </summary>
		public FFont2 Font
		{
			get
			{
				return this._font;
			}
			set
			{
				if(value == null)
				{
					throw new ArgumentNullException();
				}
				this._font = value;
				// Any change clears _defineWritten so the definition tag is written again the next
				// time the object is added.
				this._defineWritten = false;
			}
		}

        /// <summary>
        /// Gets or sets the text color of the edit text.
        /// </summary>
		public Color ForeColor
		{
			get
			{
				return _textColor.Color;
			}
			set
			{
				if(value != _textColor.Color)
				{
					_textColor = new FColor(value);
                    this._defineWritten = false;
				}
			}
		}

        /// <summary>
        /// Gets or sets the text contents of the edit text.
        /// </summary>
		public string Text
		{
            get
            {
                return this._text.InternalText;
            }
			set
			{
                if (value == null)
                {
                    value = string.Empty;
                }
                
                // This compares the new string with the FString object rather than with its text,
                // so the definition is marked for rewriting on every assignment.
                if (!value.Equals(this._text))
                {
                    this._text = new FString(value);
                    this._defineWritten = false;
                }
			}
		}

        /// <summary>
        /// Gets or sets the height of text in edit text.
        /// </summary>
		public int Height
		{
			get
			{
				return this._height;
			}
			set
			{
				// Zero is rejected as well as negatives, even though the message mentions only
				// values below zero.
				if(value <= 0)
				{
					throw new ArgumentOutOfRangeException("Height",C1.Util.Localization.C1Localizer.GetString("Value can not be less than zero."));
				}

				if(value != this._height)
				{
					this._height = value;
					this._defineWritten = false;
				}
			}
		}

        /// <summary>
        /// Gets or sets a value that indicates whether the edit text is automatically resized to fit the size of the text.
        /// </summary>
		public bool AutoSize
		{
			get
			{
				return _autoSize;
			}
			set
			{
				if(value != _autoSize)
				{
					this._autoSize = value;
					this._defineWritten = false;
				}
			}
		}

        /// <summary>
        /// Gets or sets a value that indicate whether the edit text's content is read-only and not editable.
        /// </summary>
		public bool ReadOnly
		{
			get
			{
				return this._readOnly;
			}
			set
			{
				if(value != this._readOnly)
				{
					this._readOnly = value;
					this._defineWritten = false;
				}
			}
		}

        /// <summary>
        /// Gets or sets a value that indicates whethere the edit text supports word wrap.
        /// </summary>
		public bool WordWrap
		{
			get
			{
				return this._wordWrap;
			}
			set
			{
				if(value != this._wordWrap)
				{
					this._wordWrap = value;
					this._defineWritten = false;
				}
			}
		}

        /// <summary>
        /// Gets or sets a value that indicates whethere the edit text is a password text.
        /// </summary>
		public bool PassWord
		{
			get
			{
				return this._passWord;
			}
			set
			{
				if(value != this._passWord)
				{
					this._passWord = value;
					this._defineWritten = false;
				}
			}
		}

        /// <summary>
        /// Gets or sets a value that indicates whether the edit text is a multi-line text.
        /// </summary>
		public bool MultiLine
		{
			get
			{
				return this._multiLine;
			}
			set
			{
				if(value != this._multiLine)
				{
					this._multiLine = value;
					this._defineWritten = false;
				}
			}
		}

        /// <summary>
        /// Gets or sets a value that indicates whether the edit text exhibite a border.
        /// </summary>
		public bool Border
		{
			get
			{
				return this._border;
			}
			set
			{
				if(value != this._border)
				{
					this._border = value;
					this._defineWritten = false;
				}
			}
		}

        /// <summary>
        /// Gets or sets the maximum of text characters of the edit text.
        /// </summary>
		public int MaxLength
		{
			get
			{
				return this._maxLength;
			}
			set
			{
				// Zero means no maximum length, because the has-max-length flag is set only when
				// the value is greater than zero.
				if(value < 0)
				{
					throw new ArgumentOutOfRangeException();
				}

				if(value != this._maxLength)
				{
					this._maxLength = value;
					this._defineWritten = false;
				}
			}
		}

        /// <summary>
        /// Gets or sets a value that indicates whether the selection of its contents is disabled.
        /// </summary>
		public bool NoSelect
		{
			get
			{
				return this._noSelect;
			}
			set
			{
				if(value != this._noSelect)
				{
					this._noSelect = value;
					this._defineWritten = false;
				}
			}
		}

        /// <summary>
        /// Gets or sets the alignment of text in the edit text.
        /// </summary>
		public FAlignment Align
		{
			get
			{
				return this._align;
			}
			set
			{
				if(value != _align)
				{
					this._align = value;
					this._defineWritten = false;
				}
			}
		}

        /// <summary>
        /// Gets or sets the left margin size of the edit text.
        /// </summary>
		public int LeftMargin
		{
			get
			{
				return this._leftMargin;
			}
			set
			{
				if(value < 0)
				{
					throw new ArgumentOutOfRangeException();
				}

				if(value != this._leftMargin)
				{
					this._leftMargin = value;
					this._defineWritten = false;
				}
			}
		}

        /// <summary>
        /// Gets or sets the right margin size of the edit text.
        /// </summary>
		public int RightMargin
		{
			get
			{
				return this._rightMargin;
			}
			set
			{
				if(value < 0)
				{
					throw new ArgumentOutOfRangeException();
				}

				if(value != this._rightMargin)
				{
					this._rightMargin = value;
					this._defineWritten = false;
				}
			}
		}

        /// <summary>
        /// Gets or sets the indentation size of text in the edit text.
        /// </summary>
		public int Indent
		{
			get
			{
				return this._indent;
			}
			set
			{
				if(value < 0)
				{
					throw new ArgumentOutOfRangeException();
				}

				if(value != this._indent)
				{
					this._indent = value;
					this._defineWritten = false;
				}
			}
		}

        /// <summary>
        /// Gets or sets the space between two adjacent lines of text in the edit text.
        /// </summary>
		public int Leading
		{
			get
			{
				return this._leading;
			}
			set
			{
				if(value < 0)
				{
					throw new ArgumentOutOfRangeException();
				}

				if(value != this._leading)
				{
					this._leading = value;
					this._defineWritten = false;
				}
			}
		}

        /// <summary>
        /// Gets or sets a value that indicates whether the text of edit text is treated as a fragment of HTML.
        /// </summary>
		public bool Html
		{
			get
			{
				return this._html;
			}
			set
			{
				if(value != _html)
				{
					this._html = value;
					this._defineWritten = false;
				}
			}
		}
		#endregion

		#region override functions

		//****************************************
		// Private methods
		//****************************************
		internal override void AddToObjectList(ObjList objList, C1FlashMovie movie)
		{
			// The font is written before the text field definition so the field's font ID refers
			// to a tag that is already in the object list.
			this._font.AddToObjectList(objList, movie);

            if (!this.IsDefineWritten(movie))
            {
                // A new GUID is generated as the text field's variable name every time the
                // definition is written.
                FString variableName = new FString(Guid.NewGuid().ToString());

                // The has-text flag follows AutoSize, so the text is marked as present only when
                // AutoSize is true.
                DTDefineEditText defineEditTextTag = new DTDefineEditText(this._bounds, //RECT bounds,
                                                                            _autoSize, //bool hasText,
                                                                            true,   //bool hasTextColor,
                                                                            this._maxLength > 0,    //bool hasMaxLength,
                                                                            true,   //bool hasFont,
                                                                            this._readOnly, //bool readOnly,
                                                                            this._passWord, //bool password,
                                                                            this._multiLine,    //bool multiline,
                                                                            this._wordWrap, //bool wordWrap,
                                                                            true, //bool hasLayout,
                                                                            this._html,//bool html,
                                                                            false, //bool useOutlines,
                                                                            this._border, //bool border,
                                                                            this._noSelect, //bool noSelect,
                                                                            true, //bool useDevice,
                                                                            this._font.ID, //u16 fontIdentifier,
                                                                            (ushort)this._height, //u16 fontHeight,
                                                                            this._textColor, //FColor textColor,
                                                                            (ushort)this._maxLength, //u16 maxLength,
                                                                            (byte)this._align, //alingnment
                                                                            (ushort)this._leftMargin, // u16 leftMargin
                                                                            (ushort)this._rightMargin, //u16 right margain
                                                                            (ushort)this._indent,  //u16 indent,
                                                                            (ushort)this._leading,  //u16 leading,
                                                                            variableName,
                                                                            this._text);

                this.SetID(defineEditTextTag.ID);

                objList.Add(defineEditTextTag);

                this._defineWritten = true;

            }

            if (!this._embedded)
			{
				this.AddPlaceObject2(objList, movie);
			}
		}
		#endregion
	}

	/// <summary>
	/// Represents a embedded font with edge character in the Flash.
	/// </summary>
	/// <remarks>
	/// Edge character can not be animation character, that make some limit when export a movie.
	/// </remarks>
	public class FFont : FObject
	{
		private string _fontName;
		private DTDefineFont _font;
		private ArrayList _glyphList = new ArrayList();

        /// <summary>
        /// Initializes a new instance of the <see cref="FFont"/> class using specific font name.
        /// </summary>
        /// <param name="fontName">The font name.</param>
		public FFont(string fontName)
		{
			this._fontName		= fontName;
			this._font	  = new DTDefineFont();

			SetID(this._font.ID);
		}

        /// <summary>
        /// Adds a character shape,character code and character advancement to the font.
        /// </summary>
        /// <param name="polygon">The shape of the character.</param>
        /// <param name="code">The character code.</param>
        /// <param name="advance">The advance value of the character.</param>
		public void AddGlyph(FPolygon polygon, ushort code, short advance)
		{
			Glyph glyph		= new Glyph();
			glyph.shape 	= polygon.CreateShape();
			glyph.code		= code;
			glyph.advance	= advance;

			this._glyphList.Add(glyph);
		}

        /// <summary>
        /// Gets the number of characters in the font.
        /// </summary>
		public int GlyphCount
		{
			get
			{
				return this._glyphList.Count;
			}
		}

        /// <summary>
        /// Gets the index of the character code in the font.
        /// </summary>
        /// <param name="code">The character code.</param>
        /// <returns>
        /// <c>-1</c>if the character code is not in the font.
        /// <c>Index</c>if the character code is in the font.
        /// </returns>
		public int GetGlyphIndexFromAscii(ushort code)
		{
			int i = 0;
			foreach(Glyph glyph in this._glyphList)
			{
				// This is a linear search that returns the first matching code, so a duplicate
				// code added later is never found.
				if(glyph.code == code)
				{
					return i;
				}

				i++;
			}

			return -1;
		}

        /// <summary>
        /// Gets the advance value of a character.
        /// </summary>
        /// <param name="index">The index of the character.</param>
        /// <returns>The advance value of the character.</returns>
		public short GetAdvance(int index)
		{
			// An index outside the glyph list throws from the ArrayList, and -1 from a failed
			// lookup does the same.
			Glyph glyph = (Glyph)this._glyphList[index];

			return glyph.advance;
		}

		//****************************************
		//internal 
		//****************************************
		#region internal override method
		internal override void AddToObjectList(ObjList objList, C1FlashMovie movie)
		{
            if (!this.IsDefineWritten(movie))
            {
                // Glyph shapes are pushed into the font tag only when it is first written. Glyphs
                // added afterwards reach the tag only if the definition is written again.
                foreach (Glyph glyph in this._glyphList)
                {
                    this._font.AddShapeGlyph(glyph.shape);
                }

                objList.Add(this._font);

                this._defineWritten = true;
            }
		}
		#endregion
	}

	/// <summary>
	/// Represents a embedded font with edge character in the Flash.
	/// </summary>
	/// <remarks>
	/// <see cref="FFont2"/> can not be animation character, that make some limit when export a movie.
	/// </remarks>
	public class FFont2 : FObject
	{
		//****************************************
		//	Private fields
		//****************************************
		private DTDefineFont2 _font;

        /// <summary>
        /// Initializes a new instance of the <see cref="FFont2"/> class using the specific font name.
        /// </summary>
        /// <param name="fontName">The font name.</param>
		public FFont2(string fontName):this(fontName, false, false)
		{
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="FFont2"/> class using the specific font name, italic value and bold value.
        /// </summary>
        /// <param name="fontName">The font name.</param>
        /// <param name="italic">The italic value</param>
        /// <param name="bold">The bold value</param>
		public FFont2(string fontName, bool italic, bool bold)
		{
			this._font = new DTDefineFont2(fontName);
			this._font.Italic = italic;
			this._font.Bold = bold;

			SetID(this._font.ID);
		}

        /// <summary>
        /// Gets the font name.
        /// </summary>
		public string Name
		{
			get
			{
                return this._font.Name;
			}
		}

        /// <summary>
        /// Gets the italic value.
        /// </summary>
		public bool Italic
		{
			get
			{
				return this._font.Italic;
			}
		}

        /// <summary>
        /// Gets the bold value.
        /// </summary>
		public bool Bold
		{
			get
			{
				return this._font.Bold;
			}
		}

		#region internal method

		internal override void AddToObjectList(ObjList objList, C1FlashMovie movie)
		{
            if (!this.IsDefineWritten(movie))
            {
                objList.Add(this._font);

                this._defineWritten = true;
            }
		}
		#endregion
	}

	/// <summary>
	/// Represents a frame of the Flash.
	/// </summary>
	/// <remarks>
	/// A movie can has one more frame.
	/// </remarks>
	///	<example>
	/// <code>[Visual Basic]
	///		'Create an output stream.C:\flashtest.swf is the path that the file exported.
	///		Dim stream As System.IO.Stream = System.IO.File.Create("C:\\flashtest.swf")
	///		'Create a C1FlashMovie instance
	///		Dim movie As C1FlashMovie = New C1.C1Flash.C1FlashMovie()
	///		'Create a frame object belong to the movie
	///		Dim frame As FFrame = movie.CreateFrame()
	///		'Create a rectangle
	///		Dim rect As FRectangle = New C1.C1Flash.FRectangle(New Drawing.Rectangle(0, 0, 100, 100))
	///		'Set the rectangle's corner roundness is 10 pixels both horizontal and vertical
	///		rect.Corner = New Drawing.Size(10, 10)
	///		'Add the rectangle to the frame
	///		frame.AddObject(rect)
	///		'Add a action stop to the frame
	///		frame.AddAction(New FStop())
	///		'Save the movie to the path
	///		movie.Save(stream)
	///	</code>
	///	<code>[C#]
	///		//Create an output stream.C:\flashtest.swf is the path that the file exported.
	///		System.IO.Stream stream = System.IO.File.Create("C:\\flashtest.swf");
	///		//Create a C1FlashMovie instance
	///		C1FlashMovie movie = new C1.C1Flash.C1FlashMovie();
	///		//Create a frame object belong to the movie
	///		FFrame frame = movie.CreateFrame();
	///		//Create a rectangle
	///		FRectangle rect = new C1.C1Flash.FRectangle(new Drawing.Rectangle(0,0,100,100));
	///		//Set the rectangle's corner roundness is 10 pixels both horizontal and vertical
	///		rect.Corner = new Drawing.Size(10,10);
	///		//Add the rectangle to the frame
	///		frame.AddObject(rect);
	///		//Add a action stop to the frame
	///		frame.AddAction(new FStop());
	///		//Save the movie to the path
	///		movie.Save(stream);
	///	</code>
	/// </example>
	public class FFrame
	{
		internal C1FlashMovie _ownerMovie;
		internal ObjList _objList;

		internal int _depth = 0;

		internal FGroup _activeGroup;
		private FCXFormWithAlpha	_colorMatrix;
		private FMatrix				_matrix = new FMatrix();
		private double				_opacity		= 1.0;

		internal FFrame(C1FlashMovie owner)
		{
			this._ownerMovie = owner;
			this._objList = new ObjList(this);
		}

        /// <summary>
        /// Gets or sets the opacity of the frame.
        /// </summary>
		public double Opacity
		{
			get
			{
				return _opacity;
			}
			set
			{
				if(value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("Opacity",C1.Util.Localization.C1Localizer.GetString("Value should between 0.00 and 1.00."));
				}

				_opacity = value;
				// The cached color transform is dropped so that the ColorMatrix getter rebuilds it
				// from the new opacity.
				_colorMatrix = null;
			}
		}

		internal FCXFormWithAlpha ColorMatrix
		{
			get
			{
				if(_colorMatrix == null)
				{
					// The transform is built lazily and then cached until Opacity changes.
					_colorMatrix = FCXFormWithAlpha.CreateTransparentMatrix(_opacity);
				}

				return _colorMatrix;
			}
		}

		internal FMatrix Transform
		{
			get
			{
				return this._matrix;
			}
			set
			{
				if(value == null)
				{
					throw new ArgumentNullException();
				}
				this._matrix = value;
			}
		}

		#region public method
		//****************************************
		// public method
		//****************************************

        /// <summary>
        /// Sets the background color for the Flash movie.
        /// </summary>
        /// <param name="color">The background color.</param>
		[Obsolete("This method will be deleted in next release. To change the background color of the movie, please use the C1FlashMovie.BackroundColor property.")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.ComponentModel.Browsable(false)]
		public void SetBackgroundColor(Color color)
		{
		    _ownerMovie.BackgroundColor = color;
        }
		
        /// <summary>
        /// Gets the maximum depth of the frame.
        /// </summary>
        /// <remarks>Any object or character which added to a frame has a depth property.Frame uses the depth property to manage each other.
        /// By default,frame add a object on top of the older one,but you can change the object's depth in the frame.
        /// A simple scene: Every legal depth grid is numbered: 1,2,3,4,5,6,7... A rectangle's depth is 1;
        /// An edit text's depth is i, the other rectangle/circle/edit text's depth is 3. If you add the edit text
        /// to the frame, then the edit text will be displayed on top of the rectangle/circle. 
        /// </remarks>
		public int MaxDepth
		{
			get
			{
				return this._depth;
			}
		}
		#endregion

		#region internal methods
		//****************************************
		// internal functions
		//****************************************
		internal ObjList GetObjList()
		{
			return this._objList;
		}
		#endregion

		#region public methods
		//****************************************
		// public functions
		//****************************************

        /// <summary>
        /// Adds a object to the frame.
        /// </summary>
        /// <param name="obj">The object which added to the frame.</param>
		public void AddObject(FObject obj)
		{
			obj.AddToObjectList(this._objList, this._ownerMovie);

			// MaxDepth tracks the highest depth among objects added so far, and PlayMetafile uses
			// it as the starting depth for replayed metafile content.
			if(this._depth < obj.Depth)
			{
				this._depth = obj.Depth;
			}

			// While a group is replaying metafiles, each object the replay adds is also recorded
			// in that group.
			if(this._activeGroup != null)
			{
				this._activeGroup.AddObject(obj);
			}
		}

        /// <summary>
        /// Removes the object to the frame.
        /// </summary>
        /// <param name="obj">The object which removed from the frame.</param>
		public void RemoveObject(FObject obj)
		{
			obj.RemoveFromFrame(this._objList, this._ownerMovie);
		}

        /// <summary>
        /// Adds a group to the frame.
        /// </summary>
        /// <param name="group">The group which added to the frame.</param>
		public void AddGroup(FGroup group)
		{
			group.AddToFrame(this);
		}

        /// <summary>
        /// Removes a group to the frame.
        /// </summary>
        /// <param name="group">The group which removed from the frame.</param>
		public void RemoveGroup(FGroup group)
		{
			group.RemoveFromFrame(this);
		}

        /// <summary>
        /// Adds an action to the frame.
        /// </summary>
        /// <param name="action">The action which added to the frame.</param>
		public void AddAction(FActionRecord action)
		{
			CTDoAction doActionTag = new CTDoAction();
			doActionTag.AddAction(action);

			this._objList.Add(doActionTag);
		}
		#endregion
	}

	/// <summary>
	/// Represents a metafile and its rectangle.
	/// </summary>
	internal class MetaRecord
	{
		public readonly Metafile Meta;
		public readonly RectangleF Rect;
		public MetaRecord(Metafile meta, RectangleF rect)
		{
			this.Meta = meta;
			this.Rect = rect;
		}
	}

	/// <summary>
	/// Represents a group of FObjects in the Flash.
	/// </summary>
	public class FGroup
	{
		#region Private Fields
		//****************************************
		// internal fields
		//****************************************
		internal bool			_metaHandled;
		internal ArrayList		_objList = new ArrayList();
		internal ArrayList		_metas	= new ArrayList();		
		#endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="FGroup"/> class.
        /// </summary>
		public FGroup()
		{
			
		}
		
		#region public memebers
		//****************************************
		// public methods
		//****************************************

        /// <summary>
        /// Adds a FObject to the group.
        /// </summary>
        /// <param name="obj">The FOject which added to the group.</param>
        /// <seealso cref="FObject"/>
		public void AddObject(FObject obj)
		{
            _objList.Add(obj);
		}

        /// <summary>
        /// Removes a FObject from the group.
        /// </summary>
        /// <param name="obj">The FOject which removed from the group.</param>
		public void RemoveObject(FObject obj)
		{
			_objList.Remove(obj);
		}

        /// <summary>
        /// Overload [] operator
        /// </summary>
		public FObject this[int index]
		{
			get
			{
				return (FObject)_objList[index];
			}
			set
			{
				this._objList[index] = value;
			}
		}

        /// <summary>
        /// Gets the number of FObjects in the group.
        /// </summary>
		public int Count
		{
			get
			{
				return this._objList.Count;
			}
		}

        /// <summary>
        /// Adds a metafile and its outer-bound to group.
        /// </summary>
        /// <param name="meta">A metafile can be exported.</param>
        /// <param name="point">The out bound rectangle of the metafile,from the top left corner. 
        /// Can not be empty.</param>
		public void AddMetafile(Metafile meta, Point point)
		{
			this.AddMetafile(meta, (PointF)point);
		}

        /// <summary>
        /// Adds a metafile and its outer-bound to group.
        /// </summary>
        /// <param name="meta">A metafile can be exported.</param>
        /// <param name="point">The out bound rectangle of the metafile,from the top left corner.
        /// Can not be empty.</param>
		public void AddMetafile( Metafile meta, PointF point)
		{
			// The metafile's own width and height are used as the rectangle size. This
			// dereferences meta before the null check in the RectangleF overload.
			RectangleF rect = new RectangleF(point.X, point.Y, meta.Width, meta.Height);
			this.AddMetafile(meta, rect);
		}

        /// <summary>
        /// Adds a metafile and its outer-bound to group.
        /// </summary>
        /// <param name="meta">A metafile can be exported.</param>
        /// <param name="rect">The out bound rectangle of the metafile.
        /// Can not be empty.</param>
		public void AddMetafile( Metafile meta, Rectangle rect)
		{
			this.AddMetafile(meta, (RectangleF)rect);

		}

        /// <summary>
        /// Adds a metafile and its outer-bound to group.
        /// </summary>
        /// <param name="meta">A metafile can be exported.</param>
        /// <param name="rect">The out bound rectangle of the metafile.
        /// Can not be empty.</param>
		public void AddMetafile(Metafile meta, RectangleF rect)
		{
			// A zero-size rectangle or a null metafile is ignored without any error.
			if(rect.Width == 0 || rect.Height == 0 || meta == null)
				return;

			// The rectangle is divided by 20, so it is kept at one twentieth of the value the
			// caller passed. For example, a width of 2000 becomes 100.
			rect = new RectangleF(rect.Left / 20.0f, rect.Top / 20.0f, rect.Width / 20.0f, rect.Height / 20.0f);

			MetaRecord rec = new MetaRecord(meta, rect);

			this._metas.Add(rec);
		}
		#endregion
		//****************************************
		// internal method
		//****************************************
		#region internal method
		internal void AddToFrame(FFrame frame)
		{
			foreach(FObject obj in this._objList)
			{
				frame.AddObject(obj);
			}

			this.PlayMetafile(frame);
		}

		internal void RemoveFromFrame(FFrame frame)
		{
			foreach(FObject obj in this._objList)
			{
				frame.RemoveObject(obj);
			}
		}

		internal void PlayMetafile(FFrame frame)
		{
			// Metafiles are replayed only once per group. Adding the same group to a second frame
			// adds its objects again but no metafile content.
			if(this._metaHandled)
				return;

			if(this._metas.Count == 0)
				return;

			C1FlashMovie movie = frame._ownerMovie;
			// The page is tied to the frame's position in the movie's frame list.
			int frameIndex = movie._frames.IndexOf(frame);
            
			FPage page = new FPage(movie, frameIndex);
			
			// Setting _activeGroup routes every object created by the replay back into this
			// group's object list through FFrame.AddObject. It must be cleared afterwards, or
			// later objects added to the frame would also join this group.
			frame._activeGroup = this;
			foreach(MetaRecord metaRec in this._metas)
			{
				// Each metafile continues stacking from the frame's current top depth, so later
				// metafiles are drawn above earlier ones.
				page._depth = (ushort)(frame.MaxDepth);
			
				FMetafile metafile = new FMetafile(page);
				metafile.Render(metaRec.Meta, false, metaRec.Rect);
			}
			frame._activeGroup = null;
			this._metaHandled = true;
		}
		#endregion 
	}

	/// <summary>
	/// Represents a rectangle in the Flash.
	/// </summary>
	public class FRectangle : FShape
	{
		//****************************************
		// Private fields
		//****************************************
		private Size _corner = Size.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="FRectangle"/> class using specific bounding rectangle.
        /// </summary>
        /// <param name="rect">The bounding rectangle of the FRectangle.</param>
        public FRectangle(Rectangle rect) : base(rect)
		{
			// Zero or negative width or height is rejected here. The corner-size constructor does
			// not check the rectangle.
			if(rect.Width <= 0 || rect.Height <= 0)
			{
				throw new ArgumentException(C1.Util.Localization.C1Localizer.GetString("Value can not be less than zero."));
			}
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="FRectangle"/> class using specific bounding x-coordinate,y-coordinate,width and height.
        /// </summary>
        /// <param name="x">The x-coordinate of the upper-left corner of the bounding rectangle.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the bounding rectangle.</param>
        /// <param name="width">The width of the bounding rectangle.</param>
        /// <param name="height">The height of the bounding rectangle.</param>
		public FRectangle(int x, int y, int width, int height)
			: this(new Rectangle(x, y, width, height))
		{
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="FRectangle"/> class using specific upper-left corner point and size.
        /// </summary>
        /// <param name="location">The point corresponds to the upper-left corner of the rectangle.</param>
        /// <param name="size">The width and height of the rectangle.</param>
		public FRectangle(Point location, Size size)
			: this(new Rectangle(location, size))
		{			
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="FRectangle"/> class using specific bounding rectangle and size of the corner.
        /// </summary>
        /// <param name="rect">The bounding rectangle.</param>
        /// <param name="corner">The size of the corner of the rectangle.</param>
		public FRectangle(Rectangle rect, Size corner):base(rect)
		{
			this._corner = corner;

			// A corner must be positive and smaller than half the rectangle in each direction, or
			// the straight edges between corners would have zero or negative length. Invalid sizes
			// quietly fall back to square corners.
			if(corner.Width <= 0 || corner.Height <= 0 || corner.Width >= rect.Width / 2
				|| corner.Height >= rect.Height / 2)
			{
				//Doesn't throw a exception
				this._corner = Size.Empty;
			}
		}
        
		/// <summary>
		/// Create curve
		/// </summary>
		private void FillCornerShapeRec(ObjList objList, DTDefineShape3 shapeTag, int cornerIndex)
		{
			int cornerWidth = this._corner.Width;
			int cornerHeight = this._corner.Height;

			int cx = 0;
			int cy = 0;
			float sa = 0;
			float ea = 0;

			Point sp = Point.Empty;
			Point ep = Point.Empty;

			switch (cornerIndex)
			{
				case 0:
					cx = this._bounds.XMin + cornerWidth;
					cy = this._bounds.YMin + cornerHeight;
					sa = (float)Math.PI * 1;
					ea = (float)Math.PI / 2;
					sp = new Point(this._bounds.XMin + 10, this._bounds.YMin + cornerHeight);
					ep = new Point(this._bounds.XMin + cornerWidth, this._bounds.YMin);
					break;
				case 1:
					cx = this._bounds.XMax - cornerWidth;
					cy = this._bounds.YMin + cornerHeight;
					sa = (float)Math.PI * 3 / 2;
					ea = (float)Math.PI / 2;
					sp = new Point(this._bounds.XMax - cornerWidth, this._bounds.YMin);
					ep = new Point(this._bounds.XMax, this._bounds.YMin + cornerHeight);
					break;
				case 2:
					cx = this._bounds.XMax - cornerWidth;
					cy = this._bounds.YMax - cornerHeight;
					sa = 0;
					ea = (float)Math.PI / 2;
					sp = new Point(this._bounds.XMax, this._bounds.YMax - cornerHeight);
					ep = new Point(this._bounds.XMax - cornerWidth, this._bounds.YMax);
					break;
				case 3:
					cx = this._bounds.XMin + cornerWidth;
					cy = this._bounds.YMax - cornerHeight;
					sa = (float)Math.PI / 2;
					ea = (float)Math.PI / 2;
					sp = new Point(this._bounds.XMin + cornerWidth, this._bounds.YMax);
					ep = new Point(this._bounds.XMin, this._bounds.YMax - cornerHeight);
					break;
			}


			sa = (float)(sa % (2 * Math.PI));
			ea = (float)(ea % (2 * Math.PI));

			float angle = ea;
			// The quarter arc is split into 1 + floor(7 * angle / 2π) pieces. For ea = π/2 that is
			// 1 + floor(1.75) = 2 curves per corner.
			int steps = 1 + (int)Math.Floor(7 * Math.Abs(angle) / (2 * Math.PI));
			float angleStep = angle / steps;
			float a = sa;

			int ax = sp.X;
			int ay = sp.Y;
			int ix = ax;
			int iy = ay;
			for (int k = 0; k < steps; k++)
			{						
				a += angleStep / 2;

				// The control point lies on the bisecting angle, scaled out by 1 / cos(half step),
				// which is where the tangents at both ends of the piece meet. For a π/4 step the
				// factor is about 1.082.
				int cax = (int)(cx + cornerWidth * Math.Cos(a) / Math.Cos(angleStep / 2));
				int cay = (int)(cy + cornerHeight * Math.Sin(a) / Math.Cos(angleStep / 2));

				a += angleStep / 2;

				int anx = (int)(cx + cornerWidth * Math.Cos(a));
				int any = (int)(cy + cornerHeight * Math.Sin(a));

				// The last piece ends exactly on the straight-edge endpoint, so rounding in the
				// trigonometry cannot leave a gap before the next straight edge.
				if (k == steps - 1)
				{
					anx = ep.X;
					any = ep.Y;
				}
				shapeTag.Shapes.AddShapeRec(new ShapeRecEdgeCurved(cax - ix, cay - iy, anx - cax, any - cay));

				ix = anx;
				iy = any;
			}
		}
		
        /// <summary>
        /// Draw curve seg
        /// </summary>
		private void FillCornerShapeRec(ObjList objList, DTDefineShape3 shapeTag, int cx, int cy, int rx, int ry, float sa, float ea)
		{
			sa = (float)(sa % (2 * Math.PI));
			ea = (float)(ea % (2 * Math.PI));
			
			float angle = ea;
			int steps = 1 + (int)Math.Floor(7 * Math.Abs(angle) / (2 * Math.PI));
			float angleStep = angle / steps;
			float a = sa;

			// The start point is taken from the arc itself. The straight edges drawn between
			// corners assume that this point matches where the previous edge ended.
			int ax = (int)(cx + rx * Math.Cos(a));
			int ay = (int)(cy + ry * Math.Sin(a));
			int ix = ax;
			int iy = ay;
			for(int k = 0; k < steps; k++)
			{						
				a += angleStep/2;

				int cax = (int)(cx + rx * Math.Cos(a) / Math.Cos(angleStep/2));
				int cay = (int)(cy + ry * Math.Sin(a) / Math.Cos(angleStep/2));

				a += angleStep/2;

				int anx = (int)(cx + rx * Math.Cos(a));
				int any  = (int)(cy + ry * Math.Sin(a));
				shapeTag.Shapes.AddShapeRec(new ShapeRecEdgeCurved(cax - ix, cay - iy, anx - cax, any - cay));

				ix = anx;
				iy = any;
			}
		}

		#region override function
		internal override void AddToObjectList(ObjList objList, C1FlashMovie movie)
		{
			if(!this.IsDefineWritten(movie))
			{
				DTDefineShape3 defineShapeTag = new DTDefineShape3(this._bounds);

				SetID(defineShapeTag.ID);

				this.FillShapeHeader(objList, defineShapeTag);

				ShapeRec[] recs;

				// An empty corner size means plain square corners. The constructor resets bad
				// corner sizes to empty, so any of those also take this path.
				if(_corner.IsEmpty)
				{
					recs	= new ShapeRec[6];
					recs[0]	= new ShapeRecChange( false, true, true, false, true,
						_bounds.XMin, _bounds.YMin, _fillStyleID0, _fillStyleID1, _lineStyleID, null, null);
					recs[1]	= new ShapeRecEdgeStraight(_bounds.Width, 0);
					recs[2] = new ShapeRecEdgeStraight(0, _bounds.Height);
					recs[3]	= new ShapeRecEdgeStraight(-_bounds.Width, 0); //右下 --> 左下
					recs[4]	= new ShapeRecEdgeStraight(0, -_bounds.Height);
					recs[5]	= new ShapeRecEnd();

					for(int i = 0; i < recs.Length; i++)
					{
						defineShapeTag.Shapes.AddShapeRec(recs[i]);
					}
				}
				else if(this._corner.Width == this._corner.Height)
				{
					recs	= new ShapeRec[10];
					// The outline starts on the left edge just below the top-left corner, then
					// runs clockwise through corners 0 to 3 and back to the start.
					recs[0]	= new ShapeRecChange( false, true, true, false, true,
						_bounds.XMin, _bounds.YMin + _corner.Height, _fillStyleID0, _fillStyleID1, _lineStyleID, null, null);
					recs[1]	= new ShapeRecEdgeCurved(0, -_corner.Width, _corner.Width, 0);
					recs[2]	= new ShapeRecEdgeStraight(_bounds.Width - _corner.Width * 2, 0);
					recs[3]	= new ShapeRecEdgeCurved(_corner.Width, 0, 0, _corner.Width);
					recs[4] = new ShapeRecEdgeStraight(0, _bounds.Height - _corner.Height * 2);
					recs[5]	= new ShapeRecEdgeCurved(0, _corner.Width, -_corner.Width, 0);
					recs[6]	= new ShapeRecEdgeStraight(_corner.Width * 2 - _bounds.Width, 0);//右下 --> 左下
					recs[7]	= new ShapeRecEdgeCurved(-_corner.Width, 0, 0, -_corner.Width);
					recs[8]	= new ShapeRecEdgeStraight(0, _corner.Width * 2 - _bounds.Height);
					recs[9]	= new ShapeRecEnd();

					for(int i = 0; i < recs.Length; i++)
					{
						defineShapeTag.Shapes.AddShapeRec(recs[i]);
					}
				}
				else
				{
					defineShapeTag.Shapes.AddShapeRec(new ShapeRecChange(false, true, true, false, true,
							_bounds.XMin, _bounds.YMin + _corner.Height, _fillStyleID0, _fillStyleID1, _lineStyleID, null, null));
					
					int cornerWidth = _corner.Width;
					int cornerHeight = _corner.Height;

					int cx = _bounds.XMin + cornerWidth;
					int cy = _bounds.YMin + cornerHeight;

					float sa = (float)Math.PI * 1;
					float ea = (float)Math.PI / 2;
					this.FillCornerShapeRec(objList, defineShapeTag, cx, cy, cornerWidth, cornerHeight, sa, ea);

					defineShapeTag.Shapes.AddShapeRec(new ShapeRecEdgeStraight(_bounds.Width - cornerWidth * 2, 0));

					cx = _bounds.XMax - cornerWidth;
					cy = _bounds.YMin + cornerHeight;
					sa = (float)Math.PI *3 / 2;
					ea = (float)Math.PI / 2;
					this.FillCornerShapeRec(objList, defineShapeTag, cx, cy, cornerWidth, cornerHeight, sa, ea);

					defineShapeTag.Shapes.AddShapeRec(new ShapeRecEdgeStraight(0, _bounds.Height - cornerHeight * 2));


					cx = _bounds.XMax - cornerWidth;
					cy = _bounds.YMax - cornerHeight;
					sa = 0;
					ea = (float)Math.PI /2;
					this.FillCornerShapeRec(objList, defineShapeTag, cx, cy, cornerWidth, cornerHeight, sa, ea);

					defineShapeTag.Shapes.AddShapeRec(new ShapeRecEdgeStraight(cornerWidth * 2 - _bounds.Width, 0));//右下 --> 左下

					cx = _bounds.XMin + cornerWidth;
					cy = _bounds.YMax - cornerHeight;
					sa = (float)Math.PI / 2;
					ea = (float)Math.PI / 2;
					this.FillCornerShapeRec(objList, defineShapeTag, cx, cy, cornerWidth, cornerHeight, sa, ea);

					defineShapeTag.Shapes.AddShapeRec(new ShapeRecEdgeStraight(0, cornerHeight * 2 - _bounds.Height));

					defineShapeTag.Shapes.AddShapeRec(new ShapeRecEnd());

				}
                
				objList.Add(defineShapeTag);

				this._defineWritten = true;
			}

			if(!this._embedded)
			{
				this.AddPlaceObject2(objList, movie);
			}
		}
		#endregion
	}
}
