using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Windows;
using System;
using System.Text;

#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
	/// <summary>
	/// Encapsulates style attributes, including font, alignment, pattern and border.
	/// </summary>
	public class XLStyle : ICloneable
	{
		//--------------------------------------------------------------------
		#region ** constants

		// constants for default system colors
		internal const int CLR_WINDOWFRAME	= 65;
		internal const int CLR_WINDOW		= 64;
		internal const int CLR_WINDOWINFO	= 80;
		internal const int CLR_WINDOWTEXT	= 32767;

		// builtin palette (for writing to BIFF8)
		static int [] _palette = 
		{
			0x00000000, 0x00FFFFFF, 0x000000FF, 0x0000FF00, 0x00FF0000, 0x0000FFFF, 0x00FF00FF, 0x00FFFF00,
			0x00000000, 0x00FFFFFF, 0x000000FF, 0x0000FF00, 0x00FF0000, 0x0000FFFF, 0x00FF00FF, 0x00FFFF00,
			0x00000084, 0x00008600, 0x00840000, 0x00008684, 0x00840084, 0x00848600, 0x00C6C7C6, 0x00848684,
			0x00FF9E9C, 0x0063289C, 0x00CEFFFF, 0x00FFFFCE, 0x00630063, 0x008486FF, 0x00CE6100, 0x00FFCFCE,
			0x00840000, 0x00FF00FF, 0x0000FFFF, 0x00FFFF00, 0x00840084, 0x00000084, 0x00848600, 0x00FF0000,
			0x00FFCF00, 0x00FFFFCE, 0x00CEFFCE, 0x009CFFFF, 0x00FFCF9C, 0x00CE9EFF, 0x00FF9ECE, 0x009CCFFF,
			0x00FF6131, 0x00CECF31, 0x0000CF9C, 0x0000CFFF, 0x00009EFF, 0x000061FF, 0x009C6163, 0x00949694,
			0x00632800, 0x00639E31, 0x00002800, 0x00002831, 0x0001289C, 0x0063289C, 0x009C2831, 0x00312831,
			0x00FFFFFF, 0x00FFFFFF, 0x00000000, 0x00DEEDEF, 0x00000000, 0x00FFFFFF, 0x0099A8AC, 0x00C56A31,
			0x00000000, 0x00C8D0D4, 0x00000000, 0x00FFFFFF, 0x00000000, 0x00000000, 0x00FFFFFF, 0x00000000
		};

		#endregion

		//--------------------------------------------------------------------
		#region ** regex constants

		// datetime characters (if these are in the format, it's probably a date format)
		static char[] _dateTimeChars = new char[] {'d', 'm', 'y', 's', 'D', 'M', 'Y', 'S'};

		// regex for currency formats "[$<currency>-xxx]"
		static Regex _rxCurrency = new Regex(@"\[\$([^\-\]]+)[^\]]*\]", RegexOptions.Singleline);

		// regex for char-digit format "X0-XFF"
		static Regex _rxCharDigits = new Regex("^[A-Za-z][0-9]+$", RegexOptions.Singleline);

		// regex for bracketed in the "XL to .NET" format direction
		// formats like "h:mm [Green]" are not supported, so convert "[Green]" to ""
		static Regex _rxBrackets = new Regex(@"\[[^\]]*\]", RegexOptions.Singleline);

		// regex for fractions in the "XL to .NET" format direction
		// formats like # ?/? are not supported, so convert " ?/?" to decimals
		static Regex _rxFraction = new Regex(@" \?+/[0-9\?]+$", RegexOptions.Singleline);

		// number characters (if these are in the format, don't treat it like a date)
		static char[] _numberChars = new char[] {'0', '#'};

		// chars used to double-check time formats in the XL to .NET direction
		static char[] _timeChars = new char[] {'s', 'a', ':'};

		// chars used to double-check date formats in the XL to .NET direction
		static char[] _dateChars = new char[] {'d', 'y', '/'};

		#endregion
		
		//--------------------------------------------------------------------
		#region ** private

		C1XLBook	_book;
		XLFont		_font;
		Color		_backColor;
		Color		_patternColor;
		string		_format;
		XLAlignHorzEnum _alignHorz;
		XLAlignVertEnum _alignVert;
		bool		_wrap;

		internal bool _isDateFormat;

		// BIFF data
		internal short _ifnt;			// font index
		internal short _ifmt;			// format id
		internal short _flocked;		// locked flag, other flags
		internal byte _alc;				// alignment
		internal byte _rot;				// rotation
		internal byte _indent;			// indentation
		internal byte _used;			// attributes used by this xf
		internal int _icvLeft;			// left/right colors, flags
		internal int _icvTop;			// top/bottom colors, flags
		internal short _icvFore;		// background colors, background pattern

		#endregion

		//--------------------------------------------------------------------
		#region ** static helpers (color conversion)

		// check whether a color is a system color
		internal static bool IsSysColor(Color clr, Color system)
		{
			// Alpha 254 marks a color that stands for a system color. This keeps it apart from an
			// opaque user color that happens to have the same RGB value.
			return (
				clr.A == 254 &&
				clr.R == system.R && clr.G == system.G && clr.B == system.B);
		}
		// get a "sys" color (it stores the system color's components, with alpha = 254)
		internal static Color GetSysColor(Color system)
		{
			// The stored RGB is that of the current system color. IsSysColor compares against the
			// system color at the time of the check.
			return Color.FromArgb(254, system.R, system.G, system.B);
		}
		// converts from index with flags to color
		internal static Color ColorFromIndex(int index)
		{
			// system default colors
			if (index == CLR_WINDOW) return GetSysColor(SystemColors.WindowColor);
			if (index == CLR_WINDOWFRAME) return GetSysColor(SystemColors.WindowFrameColor);
			if (index == CLR_WINDOWTEXT) return GetSysColor(SystemColors.WindowTextColor);
			if (index == CLR_WINDOWINFO) return GetSysColor(SystemColors.InfoColor);

			// transparent
			if (index == 0)
				return Color.FromArgb(0, 255, 255, 255);

			// known colors?
			if (index < _palette.Length)
			{
				int rgb = _palette[index];
				// Palette entries are stored with red in the low byte and blue in the third byte.
				// For example, 0x000000FF gives red 255, and 0x00FF0000 gives blue 255.
				return Color.FromArgb(255, (byte)(rgb & 0xFF), (byte)((rgb & 0xFF00) >> 8), (byte)((rgb & 0xFF0000) >> 16));
			}

			// represent unknown colors (like 7FH) as black:
			// in Excel, this just generates BIFF warnings on save
			return Color.FromArgb(255, 0, 0, 0);
		}
		// converts from color to index
		internal static short IndexFromColor(Color color)
		{
			// check for sytem colors (these don't have an index)
			if (IsSysColor(color, SystemColors.WindowColor)) return CLR_WINDOW;
			if (IsSysColor(color, SystemColors.WindowFrameColor)) return CLR_WINDOWFRAME;
			if (IsSysColor(color, SystemColors.WindowTextColor)) return CLR_WINDOWTEXT;
			if (IsSysColor(color, SystemColors.InfoColor)) return CLR_WINDOWINFO;

			// check for default transparent color
			if (IsTransparent(color)) return CLR_WINDOW;

			// find closest = simple weight on componens
			int found = 0;
			int min = int.MaxValue;
			// Only indices 8 to 64 are searched. Palette entries 0 to 7 repeat entries 8 to 15, so
			// nothing is lost. The loop stops early on an exact match (distance 0). On equal
			// distances, the lower index wins because the comparison is strict.
			for (int i = 8; i <= CLR_WINDOW && min > 0; i++)
			{
				Color p = ColorFromIndex(i);
				int cr = color.R - p.R;
				int cb = color.G - p.G;
				int cg = color.B - p.B;
				int weight = cr * cr + cb * cb + cg * cg;
				if (weight < min)
				{
					min = weight;
					found = i;
				}
			}
			return (short)found;
		}
		
		// get a color as an HTML 32-bit RGBA value
		internal static string GetHexColor(Color clr)
		{
			return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", clr.A, clr.R, clr.G, clr.B);
		}

		// converts color to descriptive text
		internal static string GetColorToText(Color clr)
		{
			int index = IndexFromColor(clr);
			if (clr == ColorFromIndex(index))
			{
				switch (index)
				{
					case CLR_WINDOWFRAME: return "window [65]";
					case CLR_WINDOWTEXT: return "windowText [64]";
					case CLR_WINDOWINFO: return "infoBackground [80]";
				}
			}
			if (IsSysColor(clr, SystemColors.MenuColor))
			{
				return "buttonFace [67]";
			}
			if (clr.A == 0xFF)
			{
				return string.Format("#{0:X2}{1:X2}{2:X2}", clr.R, clr.G, clr.B).ToLower();
			}
			return "infoBackground [80]";
		}

		// converts from descriptive  color to color
		internal static Color GetColorFromText(string text)
		{
			switch (text)
			{
				case "white [9]": return Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF);
				case "window [65]": return GetSysColor(SystemColors.WindowFrameColor);
				case "windowText [64]": return GetSysColor(SystemColors.WindowTextColor);
				case "infoBackground [80]": return GetSysColor(SystemColors.InfoColor);
				case "buttonFace [67]": return GetSysColor(SystemColors.MenuColor);
			}
			if (text.StartsWith("#"))
			{
				int value;
				if (int.TryParse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
				{
					return Color.FromArgb(0xFF, (byte)((value >> 16) & 0xFF), (byte)((value >> 8) & 0xFF), (byte)(value & 0xFF));
				}
			}
			return GetSysColor(SystemColors.InfoColor);
		}

		#endregion

		//--------------------------------------------------------------------
		#region ** ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="XLStyle"/> class.
		/// </summary>
		/// <param name="book">Parent book element.</param>
		public XLStyle(C1XLBook book)
		{
			// validate
			if (book == null) throw new ArgumentException(Strings.BadParamInStyleCtor);
			_book = book;

			// defaults
			_flocked = 1;
			// 0x20 means horizontal 0 in bits 0 to 2, vertical 2 (bottom) in bits 4 and 5, and no
			// wrap (bit 3 clear).
			_alc = 0x20;
			_used = 0x01;
			// These are the same default fill indices as UpdateGDI decodes to transparent back and
			// pattern colors.
			_icvFore = 0x20C0;
			UpdateGDI();
			this.BackColor = Color.FromArgb(0, 255, 255, 255); // transparent
			this.PatternColor = Color.FromArgb(0, 255, 255, 255); // transparent
			this.AlignVert = XLAlignVertEnum.Undefined;
			this.AlignHorz = XLAlignHorzEnum.Undefined;
		}
		// construct a style from BIFF data
		internal XLStyle(C1XLBook book, int ifnt, int ifmt, int flocked, int used)
		{
			_book = book;

			// construct style
			_ifnt = (short)ifnt;
			_ifmt = (short)ifmt;
			_flocked = (short)flocked;
			_alc = 0x20;
			_rot = 0;
			_indent = 0;
			_used = (byte)used;
			_icvLeft = 0;
			_icvTop = 0;
			_icvFore = 0x20C0;
			UpdateGDI();
		}
		// gets the xf for the parent style
		internal XLStyle Parent
		{
			get
			{
				// Bits 4 to 15 of _flocked hold the parent xf index, and 0xFFF means there is no
				// parent. For example, _flocked = 0x0015 gives parent 1, locked. An index past the
				// end of _book._styles also yields null.
				int id = (_flocked >> 4) & 0x0FFF;
				return (id != 0x0FFF && id < _book._styles.Count) ? _book._styles[id] : null;
			}
		}
		// gets whether this xf is a style xf
		internal bool IsStyleXF
		{
			get { return (_flocked & 0x0004) != 0; }
		}
		// sets or clears a bit mask in the attribute flags
		internal void SetAttribute(AttributeFlags att, bool value)
		{
			if (value) _used |= (byte)att;
			else _used &= (byte)~att;
		}
		// checks a bit mask in the attribute flags
		internal bool IsDefined(AttributeFlags att)
		{
			return (_used & (byte)att) != 0;
		}

		// update xf and convert from BIFF
		void UpdateGDI()
		{
			// set backcolor
			int icv;
			if (BackPattern == XLPatternEnum.Solid)
			{
				// _icvFore packs two 7-bit color indices: bits 0 to 6 and bits 7 to 13. With a
				// solid fill, the low index is the back color. With any other pattern, the two are
				// swapped. The default 0x20C0 gives a low index of 0x40 (64, CLR_WINDOW) and a
				// high index of 0x41 (65, CLR_WINDOWFRAME), so both colors come out transparent.
				icv = _icvFore & 0x7F;
				_backColor = (icv != CLR_WINDOW) ? _book.ColorFromIndex(icv) : Color.FromArgb(0, 255, 255, 255);
				icv = (_icvFore & 0x3F80) >> 7;
				_patternColor = (icv != CLR_WINDOWFRAME) ? _book.ColorFromIndex(icv) : Color.FromArgb(0, 255, 255, 255);
			}
			else
			{
				icv = _icvFore & 0x7F;
				_patternColor = (icv != CLR_WINDOW) ? _book.ColorFromIndex(icv) : Color.FromArgb(0, 255, 255, 255);
				icv = (_icvFore & 0x3F80) >> 7;
				_backColor = (icv != CLR_WINDOWFRAME) ? _book.ColorFromIndex(icv) : Color.FromArgb(0, 255, 255, 255);
			}
			
			// xf alignment
			_alignHorz = (XLAlignHorzEnum)(_alc & 0x7);
			_alignVert = (XLAlignVertEnum)((_alc & 0x30) >> 4);
			_wrap = (_alc & 0x08) != 0;

			// font
			XLFont font = (_ifnt < _book._fonts.Count) ? _book._fonts[_ifnt] : _book._defaultFont;
			if (font != null) _font = font;

			// format
			if (_book._formats.ContainsKey(_ifmt))
			{
				_format = _book._formats[_ifmt];
				_isDateFormat = 
					(IndexOfAnyUnquoted(_format, _numberChars) < 0) && 
					(IndexOfAnyUnquoted(_format, _dateTimeChars) > -1);
			}

			// style xfs store the attribute flags inverted
			if (IsStyleXF || _used == 0)
			{
				_used = (byte)(~_used);
			}
			_used &= 0xFC;

			// inherit undefined attributes from parent xf
			XLStyle parent = Parent;
			if (parent != null)
			{
				if (Locked)
				{
					if (Parent != null)
					{
						if (!IsDefined(AttributeFlags.Background) || BackPattern == 0)
						{
							this.BackColor = Parent.BackColor;
							this.PatternColor = Parent.PatternColor;
						}
					}
				}
				else
				{
					if (!IsDefined(AttributeFlags.Background) || BackPattern == 0)
					{
						this.BackColor = Color.FromArgb(0, 255, 255, 255);
						this.PatternColor = Color.FromArgb(0, 255, 255, 255);
					}
					if (!IsDefined(AttributeFlags.Font))
					{
						this.Font = null;
						this.ForeColor = Color.FromArgb(0, 255, 255, 255);
					}
					if (!IsDefined(AttributeFlags.Align))
					{
						this.AlignHorz = XLAlignHorzEnum.Undefined;
						this.AlignVert = XLAlignVertEnum.Undefined;
					}
				}
			}
		}
		// update Biff, modifies xf attributes and convert to BIFF
		internal void UpdateBiff(C1XLBook book)
		{
			// cell protection
			SetAttribute(AttributeFlags.Protection, true);

			// number format
			_ifmt = -1;
			SetAttribute(AttributeFlags.Format, false);
			if (Format != null && Format.Length > 0)
			{
				SetAttribute(AttributeFlags.Format, true);
				string format = Format;
				short firstUserFormatId = 0;
				foreach (short ifmt in book._formats.Keys)
				{
					firstUserFormatId = Math.Max(firstUserFormatId, ifmt);
					// Ids below 0xB0 are reused only under the culture check shown. Otherwise an
					// equal user format gets its own id at 0xB0 or above.
					if (ifmt >= 0xB0 || System.Globalization.CultureInfo.CurrentUICulture.Name.Equals("en-us"))
					{
						string idFormat = book._formats[ifmt];
						if (idFormat.Equals(format))
						{
							_ifmt = ifmt;
							break;
						}
					}
				}
				if (_ifmt < 0)
				{
					// New format ids start at 0xB0, or one past the highest id already in the
					// book, whichever is larger. For example, if the highest existing id is 0xC3,
					// the new id is 0xC4.
					_ifmt = (short)Math.Max(0xB0, firstUserFormatId + 1);
					book._formats[_ifmt] = format;
				}
			}
			// When no format is set, id 0 is written.
			if (_ifmt < 0) _ifmt = 0;

			// font
			_ifnt = -1;
			SetAttribute(AttributeFlags.Font, false);
			if (Font != null || !IsTransparent(this.ForeColor))
			{
				SetAttribute(AttributeFlags.Font, true);

				// get/make color and font
				Color clr = this.ForeColor;
				XLFont font = Font;
				if (font == null) font = book.DefaultFont;
				if (IsTransparent(clr))
				{
					clr = IsTransparent(this.BackColor) ? 
						this.BackColor : GetSysColor(SystemColors.WindowColor);
				}
				short icv = book.IndexFromColor(clr);

				// find matching font
				for (int i = 0; i < book._fonts.Count; i++)
				{
					XLFont ft = book._fonts[i];
					// A font is reused only if both its attributes and its color match. Otherwise
					// a clone with the wanted color is appended, and its index is the last one in
					// the list.
					if (ft.Equals(font))
					{
						if (ft.Color == clr)
						{
							_ifnt = (short)i;
							break;
						}
					}
				}
				if (_ifnt < 0)
				{
					// couldn't find font just like the one requested, create one
					XLFont newFont = font.Clone(clr);
					book._fonts.Add(newFont);
					_ifnt = (short)(book._fonts.Count - 1);
				}
			}
			// When no font is defined, index 0 is written.
			if (_ifnt < 0) _ifnt = 0;

			// alignment
			_alc = 0x20; // default: bottom aligned, no wrap
			SetAttribute(AttributeFlags.Align, false);
			if (this.AlignHorz != XLAlignHorzEnum.Undefined || this.AlignVert != XLAlignVertEnum.Undefined || this.WordWrap != false)
			{
				SetAttribute(AttributeFlags.Align, true);
				// Bit 3 is the wrap flag. The horizontal alignment is masked to 3 bits and the
				// vertical one to 2 bits.
				_alc = (byte)(this.WordWrap ? 0x08 : 0x00);
				XLAlignHorzEnum ali = (this.AlignHorz != XLAlignHorzEnum.Undefined ? this.AlignHorz : 0);
				_alc |= (byte)(((int)ali) & 0x7);
				// An undefined vertical alignment is written as bottom, which matches the 0x20
				// default.
				XLAlignVertEnum ava = (this.AlignVert != XLAlignVertEnum.Undefined ? AlignVert : XLAlignVertEnum.Bottom);
				_alc |= (byte)((((int)ava) << 4) & 0x30);
			}

			// background
			_icvFore = 0x20C0; // default system colors
			SetAttribute(AttributeFlags.Background, false);
			if (!IsTransparent(this.BackColor) || !IsTransparent(this.PatternColor))
			{
				SetAttribute(AttributeFlags.Background, true);
				int bg = book.IndexFromColor(this.BackColor);
				int fg = book.IndexFromColor(this.PatternColor);
				if (this.BackPattern == XLPatternEnum.Solid)
				{
					// This is the same packing as in UpdateGDI, so a round trip keeps the back and
					// pattern colors in their slots. The masks keep each index to 7 bits.
					_icvFore = (short)((bg & 0x7F) | ((fg << 7) & 0x3F80));
				}
				else
				{
					_icvFore = (short)((fg & 0x7F) | ((bg << 7) & 0x3F80));
				}
			}

			// border line color: default to black if not set and style defined
			if (BorderTop != XLLineStyleEnum.None && IsTransparent(this.BorderColorTop))
				this.BorderColorTop = Color.FromArgb(0xff, 0, 0, 0);
			if (BorderBottom != XLLineStyleEnum.None && IsTransparent(this.BorderColorBottom))
				this.BorderColorBottom = Color.FromArgb(0xff, 0, 0, 0);
			if (BorderLeft != XLLineStyleEnum.None && IsTransparent(this.BorderColorLeft))
				this.BorderColorLeft = Color.FromArgb(0xff, 0, 0, 0);
			if (BorderRight != XLLineStyleEnum.None && IsTransparent(this.BorderColorRight))
				this.BorderColorRight = Color.FromArgb(0xff, 0, 0, 0);
			if (Diagonal != XLDiagonalFlags.None && DiagonalStyle != XLLineStyleEnum.None && IsTransparent(this.DiagonalColor))
				this.DiagonalColor = Color.FromArgb(0xff, 0, 0, 0);
		}

		#endregion

		//--------------------------------------------------------------------
		#region ** ICloneable

		object ICloneable.Clone()
		{
			return this.Clone();
		}
		
		/// <summary>
		/// Creates a copy of this object.
		/// </summary>
		/// <returns><see cref="XLStyle"/> that represents a copy of this object.</returns>
		public XLStyle Clone()
		{
			return Clone(_book);
		}

		internal XLStyle Clone(C1XLBook book)
		{
			// This is a shallow copy, so the clone shares the font object until its color changes.
			XLStyle style = (XLStyle)MemberwiseClone();
			style._book = book;
			return style;
		}
		#endregion

		//--------------------------------------------------------------------
		#region ** properties

		/// <summary>
		/// Gets or sets the <see cref="XLFont"/> of displayed text.
		/// </summary>
		public XLFont Font
		{
			get { return _font; }
			set { _font = value; }
		}

		/// <summary>
		/// Gets or sets the color used to paint displayed text.
		/// </summary>
		public Color ForeColor
		{
			get
			{
				// return font's color, or default system color if undefined
				if (_font == null || (_font.Color.A == 0 && _font.Color.B == 0 && _font.Color.R == 0 && _font.Color.G == 0))
					return GetSysColor(SystemColors.WindowTextColor);
				return _font.Color;
			}
			set
			{
				// The font is replaced by a recolored clone only when the color actually changes,
				// so a font shared with clones is not altered.
				if (this.ForeColor != value)
				{
					// create default font if we don't have one
					if (_font == null) _font = _book.DefaultFont;

					// create new font with the specified color
					_font = _font.Clone(value);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the color used to paint background of the cell.
		/// </summary>
		public Color BackColor
		{
			get	{ return _backColor; }
			set
			{
				// cell backcolor is transparent?
				if (IsTransparent(value) || IsSysColor(value, SystemColors.WindowColor))
				{
					_backColor = Color.FromArgb(0, 255, 255, 255);
					BackPattern = XLPatternEnum.None;
				}
				else
				{
					// Any real color forces a solid fill pattern.
					_backColor = value;
					BackPattern = XLPatternEnum.Solid;
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the background pattern for the cell.
		/// </summary>
		public XLPatternEnum BackPattern
		{
			// The fill pattern lives in the top 6 bits of _icvTop (bits 26 to 31). The setter
			// keeps the lower 26 bits, which hold the top, bottom and diagonal border data.
			get { return (XLPatternEnum)(short)(_icvTop >> 26); }
			set
			{
				long patmask = _icvTop & 0x03FFFFFF;
				_icvTop = (int)patmask | ((short)value << 26);
			}
		}

		/// <summary>
		/// Gets or sets the color used to paint the background pattern.
		/// </summary>
		public Color PatternColor
		{
			get	{ return _patternColor; }
			set
			{
				// Every transparent value is normalized to transparent white, so color comparisons
				// stay consistent.
				_patternColor = IsTransparent(value) ? Color.FromArgb(0, 255, 255, 255) : value;
			}
		}

		/// <summary>
		/// Gets or sets the number format for the cell.
		/// </summary>
		public string Format
		{
			// A null format reads as empty, so callers never see null.
			get { return (_format == null) ? string.Empty : _format; }
			set
			{
				// save format value
				_format = value;
				// A format is treated as a date only if it has no unquoted '0' or '#', and has at
				// least one unquoted d, m, y or s.
				_isDateFormat = 
					(IndexOfAnyUnquoted(Format, _numberChars) < 0) && 
					(IndexOfAnyUnquoted(Format, _dateTimeChars) > -1);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="XLAlignHorzEnum"/> value indicating
		/// the horizontal alignment of text in the cell.
		/// </summary>
		public XLAlignHorzEnum AlignHorz
		{
			get { return _alignHorz; }
			set 
			{
				_alignHorz = value;
				SetAttribute(AttributeFlags.Align, value != XLAlignHorzEnum.Undefined);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="XLAlignVertEnum"/> value indicating
		/// the vertical alignment of text in the cell.
		/// </summary>
		public XLAlignVertEnum AlignVert
		{
			get
			{ 
				return _alignVert; 
			}
			set
			{
				_alignVert = value;
				SetAttribute(AttributeFlags.Align, value != XLAlignVertEnum.Undefined);
			}
		}

		/// <summary>
		/// Gets or sets a value determining whether to wrap text inside the cell.
		/// </summary>
		public bool WordWrap
		{
			get { return _wrap; }
			set	
			{
				_wrap = value;
				// Setting WordWrap always marks alignment as used, even when the value is false.
				SetAttribute(AttributeFlags.Align, true);
			}
		}
		
		/// <summary>
		/// Gets or sets the indent for the cell value (default is zero).
		/// </summary>
		public int Indent
		{
			get
			{
				switch (this.AlignHorz)
				{
					case XLAlignHorzEnum.Undefined:
					case XLAlignHorzEnum.Left:
					case XLAlignHorzEnum.Right:
						break;
					default:
						return 0;
				}
				if (_book.CompatibilityMode == CompatibilityMode.Excel2003)
					return Math.Min(15, (int)_indent);
				return _indent;
			}
			set
			{
				// Values outside 0 to 255 silently become 0, because the indent is stored in one
				// byte.
				if (value < 0 || value > 255) value = 0;
				// A nonzero indent needs left or right alignment. The getter returns 0 for other
				// alignments, so an undefined alignment becomes left.
				if (value > 0 && this.AlignHorz == XLAlignHorzEnum.Undefined) 
				{
					this.AlignHorz = XLAlignHorzEnum.Left;
				}
				_indent = (byte)value;
				SetAttribute(AttributeFlags.Align, true);
			}
		}
		
		/// <summary>
		/// Gets or sets the text rotation.
		/// </summary>
		public int Rotation
		{
			get { return _rot; }
			set
			{
				// Only 0 to 180 and 255 are kept. Anything else becomes 0.
				if (value < 0 || (value > 180 && value != 255)) value = 0;
				_rot = (byte)value;
				SetAttribute(AttributeFlags.Align, true);
			}
		}

		/// <summary>
		/// Gets or sets a value determining whether the cell is locked or not.
		/// </summary>
		public bool Locked
		{
			get { return (_flocked & 1) != 0; }
			set 
			{
				// Only bit 0 changes. The style xf flag and the parent index in the other bits are
				// preserved.
				int lock1 = (_flocked & ~0x1);
				if (value) lock1 |= 0x1;
				_flocked = (short)lock1;
			}
		}

		//----------------------------------------------------------------------
		#region ** borders

		/// <summary>
		/// Sets the border style for the cell.
		/// </summary>
		public void SetBorderStyle(XLLineStyleEnum style)
		{
			BorderLeft = style;
			BorderTop = style;
			BorderRight = style;
			BorderBottom = style;
		}
		/// <summary>
		/// Sets the border color for the cell.
		/// </summary>
		public void SetBorderColor(Color color)
		{
			BorderColorLeft = color;
			BorderColorTop = color;
			BorderColorRight = color;
			BorderColorBottom = color;
		}

		/// <summary>
		/// Gets or sets the type of the line used to draw the left border of the cell.
		/// </summary>
		public XLLineStyleEnum BorderLeft
		{
			// _icvLeft layout: bits 0 to 15 hold four 4-bit line styles (left, right, top,
			// bottom). Bits 16 to 22 hold the left color index, bits 23 to 29 the right color
			// index, and bits 30 and 31 the diagonal flags.
			get { return (XLLineStyleEnum)(byte)((_icvLeft & 0x0000000F)); }
			set
			{
				_icvLeft &= ~0x0000000F;
				_icvLeft |= (byte)value;
				SetBorderAttribute();
			}
		}
		/// <summary>
		/// Gets or sets the type of the line used to draw the right border of the cell.
		/// </summary>
		public XLLineStyleEnum BorderRight
		{
			get { return (XLLineStyleEnum)(byte)((_icvLeft & 0x000000F0) >> 4); }
			set
			{
				_icvLeft &= ~0x000000F0;
				_icvLeft |= (byte)((byte)value << 4);
				SetBorderAttribute();
			}
		}
		/// <summary>
		/// Gets or sets the type of the line used to draw the top border of the cell.
		/// </summary>
		public XLLineStyleEnum BorderTop
		{
			get { return (XLLineStyleEnum)(byte)((_icvLeft & 0x00000F00) >> 8); }
			set
			{
				_icvLeft &= ~0x00000F00;
				_icvLeft |= (byte)value << 8;
				SetBorderAttribute();
			}
		}
		/// <summary>
		/// Gets or sets the type of the line used to draw the bottom border of the cell.
		/// </summary>
		public XLLineStyleEnum BorderBottom
		{
			get { return (XLLineStyleEnum)(byte)((_icvLeft & 0x0000F000) >> 12); }
			set
			{
				_icvLeft &= ~0x0000F000;
				_icvLeft |= (byte)value << 12;
				SetBorderAttribute();
			}
		}
		void SetBorderAttribute()
		{
			bool border = true;
			// The border attribute is marked as used only while at least one side has a line
			// style.
			if (this.BorderLeft == 0 && this.BorderRight == 0 && this.BorderTop == 0 && this.BorderBottom == 0)
				border = false;
			SetAttribute(AttributeFlags.Border, border);
		}
		/// <summary>
		/// Gets or sets the color of the left border of the cell.
		/// </summary>
		public Color BorderColorLeft
		{
			get { return _book.ColorFromIndex((_icvLeft & 0x007f0000) >> 16); }
			set
			{
				// A transparent value clears the index to 0, and the getter then returns
				// transparent.
				_icvLeft &= ~0x007f0000;
				if (!IsTransparent(value))
					_icvLeft |= (int)_book.IndexFromColor(value) << 16;
			}
		}
		/// <summary>
		/// Gets or sets the color of the right border of the cell.
		/// </summary>
		public Color BorderColorRight
		{
			get { return _book.ColorFromIndex((_icvLeft & 0x3f800000) >> 23); }
			set
			{
				_icvLeft &= ~0x3f800000;
				if (!IsTransparent(value))
					_icvLeft |= (int)_book.IndexFromColor(value) << 23;
			}
		}
		/// <summary>
		/// Gets or sets the color of the top border of the cell.
		/// </summary>
		public Color BorderColorTop
		{
			// _icvTop layout: bits 0 to 6 hold the top color, bits 7 to 13 the bottom color, bits
			// 14 to 20 the diagonal color, bits 21 to 24 the diagonal style, and bits 26 to 31 the
			// fill pattern.
			get { return _book.ColorFromIndex((_icvTop & 0x007f)); }
			set
			{
				_icvTop &= ~0x007f;
				if (!IsTransparent(value))
					_icvTop |= IndexFromColor(value);
			}
		}
		/// <summary>
		/// Gets or sets the color of the bottom border of the cell.
		/// </summary>
		public Color BorderColorBottom
		{
			get { return _book.ColorFromIndex((_icvTop & 0x3f80) >> 7); }
			set
			{
				_icvTop &= ~0x3f80;
				if (!IsTransparent(value))
					_icvTop |= (int)_book.IndexFromColor(value) << 7;
			}
		}

		/// <summary>
		/// Gets or sets the flags indicating each diagonal border exists or not for the cell.
		/// </summary>
		public XLDiagonalFlags Diagonal
		{
			get { return (XLDiagonalFlags)(byte)((_icvLeft & 0xC0000000L) >> 30); }
			set
			{
				// 0xC0000000 is a uint literal, so an unchecked cast is needed to build the int
				// mask.
				_icvLeft &= unchecked((int)~(0xC0000000));
				_icvLeft |= (int)((byte)value << 30);
			}
		}
		/// <summary>
		/// Gets or sets the line style of the diagonal border(s) for the cell.
		/// </summary>
		public XLLineStyleEnum DiagonalStyle
		{
			get { return (XLLineStyleEnum)(byte)((_icvTop & 0x01e00000) >> 21); }
			set
			{
				_icvTop &= ~0x01e00000;
				_icvTop |= (byte)value << 21;
			}
		}
		/// <summary>
		/// Gets or sets the color of the diagonal border(s) of the cell.
		/// </summary>
		public Color DiagonalColor
		{
			get { return _book.ColorFromIndex((_icvTop & 0x001fc000) >> 14); }
			set
			{
				_icvTop &= ~0x001fc000;
				if (!IsTransparent(value))
					_icvTop |= (int)_book.IndexFromColor(value) << 14;
			}
		}
		#endregion

		#endregion

		//--------------------------------------------------------------------
		#region ** static methods (number/date format conversion)

		/// <summary>
		/// Given a .NET number or date format and type, returns the corresponding XLSX/XLS number format.
		/// </summary>
		/// <param name="fmt">.NET number format.</param>
		/// <param name="dataType">Type of data represented by the format.</param>
		/// <returns>Converted format.</returns>
		public static string FormatDotNetToXL(string fmt, Type dataType)
		{
			return FormatDotNetToXL(fmt, dataType, CultureInfo.CurrentCulture);
		}
		/// <summary>
		/// Given a .NET number or date format, type, and culture, returns the corresponding XLSX/XLS number format.
		/// </summary>
		/// <param name="fmt">.NET number or date format.</param>
		/// <param name="dataType">Type of data represented by the format.</param>
		/// <param name="culture">Culture that defines format.</param>
		/// <returns>Converted format.</returns>
		public static string FormatDotNetToXL(string fmt, Type dataType, CultureInfo culture)
		{
			// translate
			fmt = FormatDotNetToXLInternal(fmt, dataType, culture);

			// all done
			return fmt;
		}
		/// <summary>
		/// Given a .NET number or date format, returns the corresponding XLSX/XLS number format.
		/// </summary>
		/// <param name="fmt">.NET number or date format.</param>
		/// <returns>Converted format.</returns>
		public static string FormatDotNetToXL(string fmt)
		{
			return FormatDotNetToXLInternal(fmt, null, CultureInfo.CurrentCulture);
		}
		/// <summary>
		/// Given a .NET number or date format and culture, returns the corresponding XLSX/XLS number format.
		/// </summary>
		/// <param name="fmt">.NET number or date format.</param>
		/// <param name="culture">Culture that defines format.</param>
		/// <returns>Converted format.</returns>
		public static string FormatDotNetToXL(string fmt, CultureInfo culture)
		{
			return FormatDotNetToXLInternal(fmt, null, culture);
		}
		/// <summary>
		/// Given a XLS/XLSX number format, returns the corresponding .NET number format.
		/// </summary>
		/// <param name="fmt">XLS/XLSX number format.</param>
		/// <returns>The corresponding .NET number format</returns>
		public static string FormatXLToDotNet(string fmt)
		{
			return FormatXLToDotNetInternal(fmt, CultureInfo.CurrentCulture);
		}
		/// <summary>
		/// Given a XLSX/XLS number format and culture, returns the corresponding .NET number format.
		/// </summary>
		/// <param name="fmt">XLS/XLSX number format.</param>
		/// <param name="culture">Culture that defines format.</param>
		/// <returns>The corresponding .NET number format</returns>
		public static string FormatXLToDotNet(string fmt, CultureInfo culture)
		{
			return FormatXLToDotNetInternal(fmt, culture);
		}

		// "escape" literal characters
		static string AddEscapes(string fmt)
		{
			StringBuilder sb = new StringBuilder(fmt);
			sb.Replace(@"\", @"\\");
			sb.Replace("/", @"\/");
			sb.Replace(" ", @"\ ");
			return sb.ToString();
		}

		// translate a given .NET format to an XL format appropriate for a given data type
		static string FormatDotNetToXLInternal(string fmt, Type dataType, CultureInfo culture)
		{
			// if no format provided, return defaults for DataTime and empty for others
			if (fmt == null || fmt.Length == 0)
			{
				// An empty format falls back to short date for DateTime and to no format for any
				// other type.
				return dataType == typeof(DateTime) ? FormatDotNetToXLInternal("d", dataType, culture) : string.Empty;
			}

			// get flag indicating whether format may be a date format
			bool fmtIsDate = (
				dataType == null || 
				dataType == typeof(object) || 
				dataType == typeof(DateTime));

			// get culture-defined number format strings
			NumberFormatInfo nfi = culture.NumberFormat;
			DateTimeFormatInfo dfi = culture.DateTimeFormat;

			// default number of decimals: use default for fmt character
			int decimals = nfi.NumberDecimalDigits;
			if (fmt.StartsWith("c") || fmt.StartsWith("C"))
				decimals = nfi.CurrencyDecimalDigits;

			// format can specify # of decimals explicitly: Nd
			bool hasPrecision = _rxCharDigits.Match(fmt).Success;
			// A letter followed by digits sets the precision explicitly and forces a number
			// format. For example, "N2" gives decimals 2 and strDigits ".00", which produces
			// "#,##0.00".
			if (hasPrecision && int.TryParse(fmt.Substring(1), out decimals))
			{
				fmt = fmt.Substring(0, 1);
				fmtIsDate = false;
			}

			// default format strings take decimals into account
			string strDigits = string.Empty;
			// Zero or negative precision produces no decimal part.
			if (decimals > 0) strDigits = "." + new string('0', decimals);

			// convert format depending on what it is...
			switch (fmt)
			{
				// .NET standard / custom formats
				case "c": case "C":
					return GetCurrencyFormat(nfi, strDigits);
				case "n": case "N":
					return string.Format("#,##0{0}", strDigits);
				case "p": case "P":
					return string.Format("0{0}%", strDigits);
				case "e": case "E":
					// "E0" has no decimals, so it uses a fixed six-digit mantissa.
					return decimals > 0 ? string.Format("0{0}E+000", strDigits) : "000000E+000";
				case "x": case "X":
					return string.Empty;
			}

			// standard number formats that share their letters with date formats
			if (!fmtIsDate)
			{
				switch (fmt)
				{
					case "D": case "d":
						// At least one digit is always produced. For example, "D3" becomes "000"
						// and "D0" becomes "0".
						return new string('0', Math.Max(1, hasPrecision ? decimals : 0));
					case "F": case "f":
						return string.Format("0{0}", strDigits);
					case "G": case "g":
						return string.Empty;
				}
			}

			// "d", "D", "f", "F", "g" and "G" reach this point only when the type allows a date
			// and no precision digits were given.
			if (fmtIsDate)
			{
				// convert culture-specific format strings to culture-independent strings
				// format strings are based on human readable output shown in .NET documentation
				switch (fmt)
				{
					case "D": fmt = culture.DateTimeFormat.LongDatePattern; break;
					case "d": fmt = culture.DateTimeFormat.ShortDatePattern; break;
					case "t": fmt = culture.DateTimeFormat.ShortTimePattern; break;
					case "T": fmt = culture.DateTimeFormat.LongTimePattern; break;
					case "f": fmt = culture.DateTimeFormat.LongDatePattern + " " + culture.DateTimeFormat.ShortTimePattern; break;
					case "F": fmt = culture.DateTimeFormat.LongDatePattern + " " + culture.DateTimeFormat.LongTimePattern; break;
					case "g": fmt = culture.DateTimeFormat.ShortDatePattern + " " + culture.DateTimeFormat.ShortTimePattern; break;
					case "G": fmt = culture.DateTimeFormat.ShortDatePattern + " " + culture.DateTimeFormat.LongTimePattern; break;
					case "m": case "M": fmt = culture.DateTimeFormat.MonthDayPattern; break;
					case "r": case "R": fmt = culture.DateTimeFormat.RFC1123Pattern; break;
					case "s": fmt = culture.DateTimeFormat.SortableDateTimePattern; break;
					case "u": fmt = culture.DateTimeFormat.UniversalSortableDateTimePattern; break;
					case "U": fmt = culture.DateTimeFormat.FullDateTimePattern; break;
					case "y": case "Y": fmt = culture.DateTimeFormat.YearMonthPattern; break;
					default: break;
				}

				// escape literal characters
				fmt = AddEscapes(fmt);
			}

			// convert from .NET to XL date formats
			if (fmtIsDate)
			{
				string fmt2 = fmt.ToLower();
				if (IndexOfAnyUnquoted(fmt2, _timeChars) > -1) 
				{
					// ".ff" must be replaced before ".f". Otherwise ".ff" would become ".0f".
					fmt = ReplaceUnquoted(fmt, ".ff", ".00");
					fmt = ReplaceUnquoted(fmt, ".f", ".0");
					if (fmt.IndexOf('t') > -1)
					{
						fmt = ReplaceUnquoted(fmt, "h", "H");
					}
				}
				if (IndexOfAnyUnquoted(fmt2, _dateChars) > -1)
				{
					fmt = ReplaceUnquoted(fmt, "M", "m");
					fmt = ReplaceUnquoted(fmt, "d", "D");
					fmt = ReplaceUnquoted(fmt, "y", "Y");
				}
				// "tt" must be replaced before "t". Otherwise "tt" would become "A/PA/P".
				fmt = ReplaceUnquoted(fmt, "tt", "AM/PM");
				fmt = ReplaceUnquoted(fmt, "t", "A/P");

				// Japanese needs locale ID appended.
				if (culture.ToString().ToLower().Equals("ja-jp"))
				{
					fmt = "[$-411]" + fmt;
				}
			}

			// convert single quotes to double quotes
			fmt = fmt.Replace("'", "\"");

			// return converted format
			return fmt;
		}
		// get the format string for local currency
		static string GetCurrencyFormat(NumberFormatInfo nfi, string strDigits)
		{
			// pattern for positive numbers
			string fmt = string.Empty;
			// The thousands grouping is used only when the culture defines a nonzero first group
			// size.
			string fmtNum = nfi.CurrencyGroupSizes.Length > 0 && nfi.CurrencyGroupSizes[0] > 0 ? "#,##0" : "0";
			fmtNum += strDigits;
			// CurrencyPositivePattern values map to "$n", "n$", "$ n" and "n $" (0 to 3). Any
			// unknown value falls back to "$n".
			switch (nfi.CurrencyPositivePattern)
			{
				case 1: // "n$"
					fmt = fmtNum + "$;";
					break;
				case 2: // "$ n"
					fmt = "$ " + fmtNum + ";";
					break;
				case 3: // "n $"
					fmt = fmtNum + " $;";
					break;
				default: // "$n";
					fmt = "$" + fmtNum + ";";
					break;
			}

			// pattern for negative numbers
			switch (nfi.CurrencyNegativePattern)
			{
				case 1: // "-$n"
					fmt += "-$" + fmtNum;
					break;
				case 2: // "$-n"
					fmt += "$-" + fmtNum;
					break;
				case 3: // "$n-"
					fmt += "$" + fmtNum + "-";
					break;
				case 4: // "(n$)"
					fmt += "(" + fmtNum + "$)";
					break;
				case 5: // "-n$"
					fmt += "-" + fmtNum + "$";
					break;
				case 6: // "n-$"
					fmt += fmtNum + "-$";
					break;
				case 7: // "n$-"
					fmt += fmtNum + "$-";
					break;
				case 8: // "-n $"
					fmt += "-" + fmtNum + " $";
					break;
				case 9: // "-$ n"
					fmt += "-$ " + fmtNum;
					break;
				case 10: // "n $-"
					fmt += fmtNum + " $-";
					break;
				case 11: // "$ n-"
					fmt += "$ " + fmtNum + "-";
					break;
				case 12: // "$ -n"
					fmt += "$ -" + fmtNum;
					break;
				case 13: // "n- $"
					fmt += fmtNum + "- $";
					break;
				case 14: // "($ n)"
					fmt += "($ " + fmtNum + ")";
					break;
				case 15: // "(n $)"
					fmt += "(" + fmtNum + " $)";
					break;
				default: // "($n)"
					fmt += "($" + fmtNum + ")";
					break;
			}

			// wrap currency symbol with quotes
			if (nfi.CurrencySymbol != "$")
			{
				fmt = fmt.Replace("$", "\"" + nfi.CurrencySymbol + "\"");
			}

			// done
			return fmt;
		}

		// This converts an XL data format to a .NET data format.
		// The data format is simple to convert. All that needs to be done is removing currency formats.
		// 
		// In some cases it is impossible to represent the XL format in a .NET format:
		//		* fractional formats ("# ?/?)
		// Currency formats (i.e. "[$€]#") do not work well for number formats,
		// so we are removing the specific currency if possible.
		// Fractional format is replaced with decimals.
		static string FormatXLToDotNetInternal(string fmt, CultureInfo culture)
		{
			if (string.IsNullOrEmpty(fmt))
				return string.Empty;

			// Currency blocks keep only the symbol, quoted as a literal. For example,
			// "[$€-407]#,##0" becomes "'€'#,##0". Any other bracketed text is dropped on the next
			// line.
			fmt = _rxCurrency.Replace(fmt, "'$1'");		// '$'",[$$-409]"'#,##0
			fmt = _rxBrackets.Replace(fmt, string.Empty);
			// A trailing fraction such as "# ?/?" becomes "#.####", so the value is shown as
			// decimals.
			fmt = _rxFraction.Replace(fmt, ".####");	// MaskTextProvider converts fractional to floating point, but its placeholder is "#" not "?".

			// These strip the padding, fill and text placeholders, which have no .NET equivalent.
			// "_(" and "_)" must be removed before the bare "_", or their bracket would be left
			// behind.
			fmt = ReplaceUnquoted(fmt, "*", string.Empty);
			fmt = ReplaceUnquoted(fmt, "\\", string.Empty);
			fmt = ReplaceUnquoted(fmt, "_(", string.Empty);
			fmt = ReplaceUnquoted(fmt, "_)", string.Empty);
			fmt = ReplaceUnquoted(fmt, "_-", string.Empty);
			fmt = ReplaceUnquoted(fmt, "_", string.Empty);
			fmt = ReplaceUnquoted(fmt, "@", string.Empty);		// format for text value.

			// fix time format
			string f = fmt.ToLower();
			if (IndexOfAnyUnquoted(f, _timeChars) > -1)
			{
				fmt = ReplaceUnquoted(fmt, "h", "H");
				fmt = ReplaceUnquoted(fmt, "S", "s");
				fmt = ReplaceUnquoted(fmt, ".00", ".ff");
				fmt = ReplaceUnquoted(fmt, ".0", ".f");
				if (IndexOfAnyUnquoted(f, _dateChars) > -1)
				{
					fmt = ReplaceUnquoted(fmt, ":MM", ":mm");
					fmt = ReplaceUnquoted(fmt, ":M", ":m");
				}
				else
				{
					fmt = ReplaceUnquoted(fmt, "M", "m");
				}
				// Case is ignored here, so "AM/PM", "am/pm" and "A/P" are all matched.
				fmt = ReplaceUnquoted(fmt, "am/pm", "tt", true);
				fmt = ReplaceUnquoted(fmt, "a/p", "t", true);
				if (fmt.IndexOf('t') > -1)
				{
					fmt = ReplaceUnquoted(fmt, "H", "h");
				}

				// remove [h]:mm
				int nBracket = fmt.IndexOf(';');
				if (nBracket > -1)
					fmt = fmt.Substring(0, nBracket);
			}

			// fix date format
			if (IndexOfAnyUnquoted(f, _dateChars) > -1)
			{
				fmt = ReplaceUnquoted(fmt, "m", "M");
				fmt = ReplaceUnquoted(fmt, "D", "d");
				fmt = ReplaceUnquoted(fmt, "Y", "y");
				if (IndexOfAnyUnquoted(f, _timeChars) > -1)
				{
					fmt = ReplaceUnquoted(fmt, ":MM", ":mm");
					fmt = ReplaceUnquoted(fmt, ":M", ":m");
				}

				// remove [h]:mm
				int nBracket = fmt.IndexOf(';');
				if (nBracket > -1)
					fmt = fmt.Substring(0, nBracket);
			}
			else if (fmt.StartsWith("$"))
			{
				NumberFormatInfo nfi = culture.NumberFormat;
			}

			// just in case
			fmt = fmt.Replace(@"""", "'");

			// done
			return fmt;
		}

		// replace a substring / replace without touching quoted areas
		internal static string ReplaceUnquoted(string s, string find, string replace)
		{
			return ReplaceUnquoted(s, find, replace, false);
		}
		internal static string ReplaceUnquoted(string s, string find, string replace, bool ignoreCase)
		{
			// if not found, return unchanged
			if (!ignoreCase && s.IndexOf(find) < 0)
			{
				return s;
			}

			bool inQuotes = false;
			bool inDblQuotes = false;
			bool inEscaped = false;

			// look for replacements
			StringBuilder sb = new StringBuilder();
			// Text inside single quotes, inside double quotes, or right after a backslash is
			// copied unchanged. Square brackets are not tracked here.
			for (int i = 0; i < s.Length; i++)
			{
				// get current character
				char c = s[i];

				// check whether we're look at text that's outside quotes and not escaped
				bool unquoted = !inDblQuotes && !inQuotes && !inEscaped;

				// found text outside quotes?
				if (unquoted && string.Compare(s, i, find, 0, find.Length, ignoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture) == 0)
				{
					// The whole match is skipped, so replacement text is never scanned again.
					i += find.Length - 1;
					sb.Append(replace);
					continue;
				}

				// copy char normally
				sb.Append(c);

				// keep track of special characters
				inEscaped = !inEscaped && c == '\\';
				if (c == '\'' && !inDblQuotes) inQuotes = !inQuotes;
				if (c == '\"' && !inQuotes) inDblQuotes = !inDblQuotes;
			}

			// done
			return sb.ToString();
		}
		// finds the first occurrence of any character in the given list that's not between quotes
		internal static int IndexOfAnyUnquoted(string s, params char[] chars)
		{
			bool inSquares = false;
			bool inQuotes = false;
			bool inDblQuotes = false;
			bool inEscaped = false;

			// find character
			for (int i = 0; i < s.Length; i++)
			{
				// get current character
				char c = s[i];

				// check whether we're look at text that's in quotes, brackets or escaped
				bool unquoted = !inSquares && !inQuotes && !inDblQuotes && !inEscaped;

				// character outside quotes?
				if (unquoted)
				{
					foreach (char ch in chars)
					{
						if (c == ch) return i;
					}
				}

				// keep track of special characters
				inEscaped = !inEscaped && c == '\\';
				if (c == '\'' && !inDblQuotes) inQuotes = !inQuotes;
				if (c == '\"' && !inQuotes) inDblQuotes = !inDblQuotes;
				// Bracketed text such as "[Red]" or "[$-411]" is skipped, so its letters never
				// make a format count as a date.
				if (c == '[' && !inQuotes && !inDblQuotes) inSquares = true;
				if (c == ']' && !inQuotes && !inDblQuotes) inSquares = false;
			}

			// not found
			return -1;
		}
		#endregion

		//----------------------------------------------------------------------
		#region ** Empty and Transparent handling

		internal static bool IsEmpty(Color clr)
		{
			// This differs from IsTransparent: an empty color also needs zero RGB.
			return (clr.A == 0 && clr.R == 0 && clr.G == 0 && clr.B == 0);
		}
		internal static bool IsTransparent(Color clr)
		{
			// Any color with alpha 0 counts as transparent, whatever its RGB.
			return (clr.A == 0);
		}
		#endregion

		//--------------------------------------------------------------------
		#region ** merging, comparing

		// merges the parameter into a copy of this style
		internal XLStyle Merge(XLStyle style)
		{
			return Merge(style, true);
		}
		internal XLStyle Merge(XLStyle style, bool full)
		{
			if (style == null)
			{
				// nothing to merge, return this xf
				return this;
			}
			else
			{
				// make a copy
				XLStyle styleApp = style.Clone();

				// prefer font from specified style
				if (styleApp.Font == null && Font != null)
					styleApp.Font = this.Font;

				// prefer color from specified style if undefined
				if (full && IsTransparent(styleApp.ForeColor) && styleApp.ForeColor != ForeColor)
					styleApp.ForeColor = ForeColor;
				if (full && IsTransparent(styleApp.BackColor) && styleApp.BackColor != BackColor)
					styleApp.BackColor = BackColor;

				// prefer number format from specified style if undefined
				if (full && styleApp.Format == string.Empty && styleApp.Format != Format)
					styleApp.Format = Format;

				// prefer alignment from specified style if undefined
				if (full && styleApp.AlignHorz == XLAlignHorzEnum.Undefined && styleApp.AlignHorz != AlignHorz)
					styleApp.AlignHorz = AlignHorz;
				if (full && styleApp.AlignVert == XLAlignVertEnum.Undefined && styleApp.AlignVert != AlignVert)
					styleApp.AlignVert = AlignVert;
				if (full && styleApp.WordWrap == false && styleApp.WordWrap != WordWrap)
					styleApp.WordWrap = true;
				if (full && styleApp.Rotation == 0 && styleApp.Rotation != Rotation)
					styleApp.Rotation = Rotation;
				if (full && styleApp.Indent == 0 && styleApp.Indent != Indent)
					styleApp.Indent = Indent;

				// prefer border from specified style if undefined
				if (styleApp.BorderLeft == XLLineStyleEnum.None && styleApp.BorderLeft != BorderLeft)
					styleApp.BorderLeft = BorderLeft;
				if (styleApp.BorderTop == XLLineStyleEnum.None && styleApp.BorderTop != BorderTop)
					styleApp.BorderTop = BorderTop;
				if (styleApp.BorderRight == XLLineStyleEnum.None && styleApp.BorderRight != BorderRight)
					styleApp.BorderRight = BorderRight;
				if (styleApp.BorderBottom == XLLineStyleEnum.None && styleApp.BorderBottom != BorderBottom)
					styleApp.BorderBottom = BorderBottom;
				if (IsTransparent(styleApp.BorderColorLeft) && styleApp.BorderColorLeft != BorderColorLeft)
					styleApp.BorderColorLeft = BorderColorLeft;
				if (IsTransparent(styleApp.BorderColorTop) && styleApp.BorderColorTop != BorderColorTop)
					styleApp.BorderColorTop = BorderColorTop;
				if (IsTransparent(styleApp.BorderColorRight) && styleApp.BorderColorRight != BorderColorRight)
					styleApp.BorderColorRight = BorderColorRight;
				if (IsTransparent(styleApp.BorderColorBottom) && styleApp.BorderColorBottom != BorderColorBottom)
					styleApp.BorderColorBottom = BorderColorBottom;
				if (full && styleApp.Diagonal == XLDiagonalFlags.None && styleApp.Diagonal != Diagonal)
					styleApp.Diagonal = Diagonal;
				if (full && styleApp.DiagonalStyle == XLLineStyleEnum.None && styleApp.DiagonalStyle != DiagonalStyle)
					styleApp.DiagonalStyle = DiagonalStyle;
				if (full && IsTransparent(styleApp.DiagonalColor) && styleApp.DiagonalColor != DiagonalColor)
					styleApp.DiagonalColor = DiagonalColor;

				// prefer fill pattern from specified style if undefined
				if (full && styleApp.BackPattern == XLPatternEnum.None && styleApp.BackPattern != BackPattern)
					styleApp.BackPattern = BackPattern;
				if (full && IsTransparent(styleApp.PatternColor) && styleApp.PatternColor != PatternColor)
					styleApp.PatternColor = PatternColor;

				// locked
				if (full && styleApp.Locked == false && styleApp.Locked != Locked)
					styleApp.Locked = true;

				// done
				return styleApp;
			}
		}
		/// <summary>
		/// Determines whether the specified <see cref="Object"/> is equal to the current object.
		/// </summary>
		/// <param name="obj">Style to compare to.</param>
		/// <returns>True if the item passed in matches this instance.</returns>
		public override bool Equals(object obj)
		{
			// get target object
			XLStyle small = obj as XLStyle;
			// The font, format, colors, alignment, borders, fill and lock are compared. The parent
			// xf and the raw BIFF indices are not.
			if (small == null)
				return false;

			// check font
			if (small.Font == null && this.Font != null) return false;
			if (small.Font != null && this.Font == null) return false;
			if (small.Font != null && !small.Font.Equals(this.Font)) return false;

			// check colors
			if (small.ForeColor != this.ForeColor) return false;
			if (small.BackColor != this.BackColor) return false;

			// check format
			if (small.Format != this.Format) return false;

			// check alignment
			if (small.AlignHorz != this.AlignHorz) return false;
			if (small.AlignVert != this.AlignVert) return false;
			if (small.WordWrap != this.WordWrap) return false;
			if (small.Rotation != this.Rotation) return false;
			if (small.Indent != this.Indent) return false;

			// check borders
			if (small.BorderLeft != this.BorderLeft) return false;
			if (small.BorderTop != this.BorderTop) return false;
			if (small.BorderRight != this.BorderRight) return false;
			if (small.BorderBottom != this.BorderBottom) return false;
			if (small.BorderColorLeft != this.BorderColorLeft) return false;
			if (small.BorderColorTop != this.BorderColorTop) return false;
			if (small.BorderColorRight != this.BorderColorRight) return false;
			if (small.BorderColorBottom != this.BorderColorBottom) return false;
			if (small.Diagonal != this.Diagonal) return false;
			if (small.DiagonalStyle != this.DiagonalStyle) return false;
			if (small.DiagonalColor != this.DiagonalColor) return false;

			// check fill
			if (small.BackPattern != this.BackPattern) return false;
			if (small.PatternColor != this.PatternColor) return false;

			// check protection
			if (small.Locked != this.Locked) return false;

			// style parent is not used: we don't expose it, so we don't check it

			// done: objects are equal
			return true;
		}

		/// <summary>
		/// Gets the hash code for this Style.
		/// </summary>
		/// <returns>Hash code for this Style.</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		#endregion
	}
}
