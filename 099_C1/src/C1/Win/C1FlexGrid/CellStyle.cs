using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1FlexGrid.Util.Styles;
using C1.Win.C1FlexGrid.Util;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Class that describes the visual style of a cell, row or column.
	/// </summary>
	public class CellStyle
	{
		// internal ctor
		internal CellStyle(C1.Win.C1FlexGrid.Util.Styles.Style style)
		{
			_style = style;
		}

		/// <summary>
		/// Name of this style; you can use this name to retrieve this CellStyle
		/// from the <see cref="C1FlexGrid.Styles"/> collection, which allows you
		/// to use it from different locations in the <see cref="C1FlexGrid.Cols"/>, <see cref="C1FlexGrid.Rows"/>, 
		/// and <see cref="C1FlexGrid.SubTotal"/> collections.
		/// </summary>
		public string Name
		{
			get { return _style.GetName(); }
			set
			{
				// Names are checked for validity before SetName is tried; either failure,
				// including a name already taken, raises the same ArgumentException.
				if (!CellStyleCollection.NameIsValid(value) ||
					!_style.SetName(value))
				{
					throw new System.ArgumentException("Invalid or duplicate style names.");
				}
			}
		}

		/// <summary>
		/// Color used to render the background of the cell (or None to leave
		/// the background unchanged).
		/// </summary>
		public Color BackColor
		{
			// Colors are stored as brushes; GetColor casts the stored brush to SolidBrush, so a
			// non-solid brush stored under this key would throw here.
			get { return GetColor("BackColor"); }
			set { SetColor("BackColor", value); }
		}

		/// <summary>
		/// Color used to render the foreground of the cell (or None to leave
		/// the foreground unchanged).
		/// </summary>
		public Color ForeColor
		{
			get { return GetColor("ForeColor"); }
			set { SetColor("ForeColor", value); }
		}

		/// <summary>
		/// Font used to render the cell, or to leave the <see cref="Font"/> unchanged (Null).
		/// </summary>
		public Font Font
		{
			get { return (Font)_style.GetAttribute("Font"); }
			set { _style.SetAttributeIfNeeded("Font", value); }
		}

        /// <summary>
        /// Get or set the inner margins of the cell.
        /// </summary>
        public Margins Margins
        {
            // The public Margins property is kept under the attribute key "Padding", and
            // DefinedElements and Clear use that same key.
            get { return (Margins)_style.GetAttribute("Padding"); }
            set { _style.SetAttributeIfNeeded("Padding", value); }
        }

		/// <summary>
		/// True to cause the text in the cell to wrap within the cell, or to leave
		/// the <see cref="WordWrap"/> unchanged if Null.
		/// </summary>
		[DefaultValue(false)]
		public bool WordWrap
		{
			get { return (bool)_style.GetAttribute("Wrap"); }
			set { _style.SetAttributeIfNeeded("Wrap", value); }
		}

		/// <summary>
		/// Trimming to use when text does not fit in cell.
		/// </summary>
		[DefaultValue(StringTrimming.None)]
		public StringTrimming Trimming
		{
			get { return (StringTrimming)_style.GetAttribute("Trimming"); }
			set { _style.SetAttributeIfNeeded("Trimming", value); }
		}

		/// <summary>
		/// Combination of horizontal and vertical alignment of the text within the cell.
		/// </summary>
		[DefaultValue(TextAlignEnum.GeneralCenter)]
		public TextAlignEnum TextAlign
		{
			// Maps the stored horizontal and vertical pair back to one TextAlignEnum; a pair not
			// found in _taMap reads as GeneralCenter.
			get
			{
				AlignHorzEnum ah = (AlignHorzEnum)_style.GetAttribute("AlignHorz");
				AlignVertEnum av = (AlignVertEnum)_style.GetAttribute("AlignVert");
				for (int i = 0; i < _taMap.Length; i++)
				{
					if (_taMap[i]._ah == ah && _taMap[i]._av == av)
						return _taMap[i]._ta;
				}
				return TextAlignEnum.GeneralCenter;
			}
			set
			{
				// A value not listed in _taMap leaves both alignment attributes unchanged, with no
				// exception.
				for (int i = 0; i < _taMap.Length; i++)
				{
					if (_taMap[i]._ta == value)
					{
						_style.SetAttributeIfNeeded("AlignHorz", _taMap[i]._ah);
						_style.SetAttributeIfNeeded("AlignVert", _taMap[i]._av);
						return;
					}
				}
			}
		}

        /// <summary>
        /// Effect that should be applied when rendering the text.
        /// </summary>
        [DefaultValue(TextEffectEnum.Flat)]
        public TextEffectEnum TextEffect
        {
            // The public and internal TextEffectEnum types are converted through their numeric
            // values, so the two enums must keep matching numbers.
            get { return (TextEffectEnum)(int)_style.GetAttribute("TextEffect"); }
            set { _style.SetAttributeIfNeeded("TextEffect", (C1.Win.C1FlexGrid.Util.Styles.TextEffectEnum)value); }
        }

		/// <summary>
		/// Combination of horizontal and vertical alignment of the image within the cell.
		/// </summary>
		[DefaultValue(ImageAlignEnum.LeftCenter)]
		public ImageAlignEnum ImageAlign
		{
			// ImageAlignEnum and AlignImageEnum are likewise matched by number, so their members
			// must stay in the same order.
			get { return (ImageAlignEnum)(int)_style.GetAttribute("AlignImage"); }
			set { _style.SetAttributeIfNeeded("AlignImage", (C1.Win.C1FlexGrid.Util.Styles.AlignImageEnum)value); }
		}

        /// <summary>
        /// Number of pixels to place between images and text in cells that contain both.
        /// </summary>
        [DefaultValue(2)]
        public int ImageSpacing
        {
            get { return (int)_style.GetAttribute("Spacing"); }
            set { _style.SetAttributeIfNeeded("Spacing", value); }
        }

		/// <summary>
		/// The border surrounding the cell.
		/// </summary>
		public CellBorder Border
		{
			// Each read builds a new CellBorder snapshot; changing one of its properties writes a
			// whole new Border back into the style.
			get { return new CellBorder(_style); }
		}

		//------------------------------------------------------------
		#region ** Appearance serialization

		/// <summary>
		/// Get/set storage of modified elements in style.
		/// </summary>
		public StyleElementFlags DefinedElements
		{
			get
			{
				StyleElementFlags elements = StyleElementFlags.None;
				if (_style.HasAttribute("Font")) elements |= StyleElementFlags.Font;
				if (_style.HasAttribute("BackColor")) elements |= StyleElementFlags.BackColor;
				if (_style.HasAttribute("ForeColor")) elements |= StyleElementFlags.ForeColor;
				if (_style.HasAttribute("Padding")) elements |= StyleElementFlags.Margins;
				if (_style.HasAttribute("Border")) elements |= StyleElementFlags.Border;
				// AlignHorz and AlignVert share the TextAlign flag, so either one alone marks
				// TextAlign as defined.
				if (_style.HasAttribute("AlignHorz")) elements |= StyleElementFlags.TextAlign;
				if (_style.HasAttribute("AlignVert")) elements |= StyleElementFlags.TextAlign;
				if (_style.HasAttribute("TextEffect")) elements |= StyleElementFlags.TextEffect;
				if (_style.HasAttribute("AlignImage")) elements |= StyleElementFlags.ImageAlign;
				if (_style.HasAttribute("Spacing")) elements |= StyleElementFlags.ImageSpacing;
				if (_style.HasAttribute("Trimming")) elements |= StyleElementFlags.Trimming;
				if (_style.HasAttribute("Wrap")) elements |= StyleElementFlags.WordWrap;
				return elements;
			}
			set
			{
				// Setting keeps only the given flags and clears every other element; it never adds
				// attributes. For example, setting Font | BackColor removes all others.
				Clear((StyleElementFlags)(~(int)value));
			}
		}

		/// <summary>
		/// Removes settings from the current <see cref="CellStyle"/>.
		/// </summary>
		/// <param name="flags">Contains one or more of the <see cref="C1.Win.C1FlexGrid.StyleElementFlags"/> that specify
		/// which settings to wipe out.</param>
		public void Clear(StyleElementFlags flags)
		{
			if ((flags & StyleElementFlags.Font) != 0) _style.RemoveAttribute("Font");
			if ((flags & StyleElementFlags.BackColor) != 0) _style.RemoveAttribute("BackColor");
			if ((flags & StyleElementFlags.ForeColor) != 0) _style.RemoveAttribute("ForeColor");
			if ((flags & StyleElementFlags.Margins) != 0) _style.RemoveAttribute("Padding");
			if ((flags & StyleElementFlags.Border) != 0) _style.RemoveAttribute("Border");
			if ((flags & StyleElementFlags.TextEffect) != 0) _style.RemoveAttribute("TextEffect");
			if ((flags & StyleElementFlags.ImageAlign) != 0) _style.RemoveAttribute("AlignImage");
			if ((flags & StyleElementFlags.ImageSpacing) != 0) _style.RemoveAttribute("Spacing");
			if ((flags & StyleElementFlags.Trimming) != 0) _style.RemoveAttribute("Trimming");
			if ((flags & StyleElementFlags.WordWrap) != 0) _style.RemoveAttribute("Wrap");
			// TextAlign is held as two attributes, so both are removed together.
			if ((flags & StyleElementFlags.TextAlign) != 0)
			{
				_style.RemoveAttribute("AlignHorz");
				_style.RemoveAttribute("AlignVert");
			}
		}

		/// <summary>
		/// Removes all settings from the current <see cref="CellStyle"/> object.
		/// </summary>
		public void Clear()
		{
			Clear(StyleElementFlags.All);
		}

		/// <summary>
		/// Returns a string that represents all the relevant settings of this
		/// <see cref="CellStyle"/> object.
		/// </summary>
		/// <returns>A string that represents all the relevant settings of this <see cref="CellStyle"/>.</returns>
		public string BuildString()
		{
			string str = string.Empty;
			// Only elements defined on this style are written; inherited values are left out, so
			// ParseString on the result restores only those.
			StyleElementFlags set = this.DefinedElements;

			if ((set & StyleElementFlags.Font) != 0)
				str += string.Format("Font:{0};", Types.ToString(Font));

			if ((set & StyleElementFlags.BackColor) != 0)
				str += string.Format("BackColor:{0};", Types.ToString(BackColor));

			if ((set & StyleElementFlags.ForeColor) != 0)
				str += string.Format("ForeColor:{0};", Types.ToString(ForeColor));

			if ((set & StyleElementFlags.Margins) != 0)
				str += string.Format("Margins:{0};", Types.ToString(Margins));

			if ((set & StyleElementFlags.TextAlign) != 0)
				str += string.Format("TextAlign:{0};", Types.ToString(TextAlign));

			if ((set & StyleElementFlags.TextEffect) != 0)
				str += string.Format("TextEffect:{0};", Types.ToString(TextEffect));

			if ((set & StyleElementFlags.ImageAlign) != 0)
				str += string.Format("ImageAlign:{0};", Types.ToString(ImageAlign));

			if ((set & StyleElementFlags.ImageSpacing) != 0)
				str += string.Format("ImageSpacing:{0};", Types.ToString(ImageSpacing));

			if ((set & StyleElementFlags.Trimming) != 0)
				str += string.Format("Trimming:{0};", Types.ToString(Trimming));

			if ((set & StyleElementFlags.WordWrap) != 0)
				str += string.Format("WordWrap:{0};", Types.ToString(WordWrap));

			if ((set & StyleElementFlags.Border) != 0)
			{
				CellBorder cb = this.Border;
				// Border is written as style,width,color,direction. A color that is written with
				// commas makes six parts, which ParseString handles.
				str += string.Format("Border:{0},{1},{2},{3};",
					Types.ToString(cb.Style), cb.Width, Types.ToString(cb.Color), Types.ToString(cb.Direction));
			}

			return str;
		}

		/// <summary>
		/// Initializes <see cref="CellStyle"/> settings based on the elements stored
		/// in the specified string. The string should be in the same format as the one used
		/// by the <see cref="BuildString"/> method.
		/// </summary>
		/// <param name="str">String containing style options to be applied to this <see cref="CellStyle"/>.</param>
		/// <returns>True if the operation was successful.</returns>
		public bool ParseString(string str)
		{
			try
			{
				// Tags are searched as plain substrings, and the first match wins.
				string se = GetStyleElement(str, "Font");
				if (se != null)
					Font = (Font)Types.FromString(se, typeof(Font));

				se = GetStyleElement(str, "BackColor");
				if (se != null)
					BackColor = (Color)Types.FromString(se, typeof(Color));

				se = GetStyleElement(str, "ForeColor");
				if (se != null)
					ForeColor = (Color)Types.FromString(se, typeof(Color));

				se = GetStyleElement(str, "Margins");
				if (se != null)
					Margins = (Margins)Types.FromString(se, typeof(Margins));

				se = GetStyleElement(str, "ImageAlign");
				if (se != null)
					ImageAlign = (ImageAlignEnum)Types.FromString(se, typeof(ImageAlignEnum));

				se = GetStyleElement(str, "ImageSpacing");
				if (se != null)
					ImageSpacing = (int)Types.FromString(se, typeof(int));

				se = GetStyleElement(str, "TextEffect");
				if (se != null)
					TextEffect = (TextEffectEnum)Types.FromString(se, typeof(TextEffectEnum));

				se = GetStyleElement(str, "TextAlign");
				if (se != null)
					TextAlign = (TextAlignEnum)Types.FromString(se, typeof(TextAlignEnum));

				se = GetStyleElement(str, "Trimming");
				if (se != null)
					Trimming = (StringTrimming)Types.FromString(se, typeof(StringTrimming));

				// This looks for the tag "Wrap", which also matches the "WordWrap:" text that
				// BuildString writes.
				se = GetStyleElement(str, "Wrap");
				if (se != null)
					WordWrap = (bool)Types.FromString(se, typeof(bool));

				se = GetStyleElement(str, "Border");
				if (se != null)
				{
					// Four parts means a plain color token; six means the color itself held two
					// commas, so parts 2 to 4 are joined again. Direction is always the last part.
					string[] arr = se.Split(',');
					string color = string.Empty;
					if (arr.Length == 4)
						color = arr[2];
					if (arr.Length == 6)
						color = arr[2] + "," + arr[3] + "," + arr[4];
					// Each property set writes back through SetBorder, so one parse can replace
					// the Border attribute several times.
					CellBorder cb = Border;
					cb.Style = (BorderStyleEnum)Types.FromString(arr[0], typeof(BorderStyleEnum));
					cb.Width = (int)Types.FromString(arr[1], typeof(int));
					cb.Color = (Color)Types.FromString(color, typeof(Color));
					cb.Direction = (BorderDirEnum)Types.FromString(arr[arr.Length - 1], typeof(BorderDirEnum));
				}
			}
			catch (Exception) { return false; }

			return true;
		}

		internal string GetStyleElement(string str, string tag)
		{
			// locate element within string
			int p = str.IndexOf(tag + ":");
			if (p < 0) return null;
			p += tag.Length;
			int pe = str.IndexOf(";", p);
			if (pe < 0) return null;

			// return element value
			return str.Substring(p + 1, pe - p - 1);
		}
		#endregion

		/// <summary>
		/// Returns whether or not this instance is indentical to another object,
		/// and returns true if the objects are equal.
		/// </summary>
		/// <param name="o">The object to compare with the current instance.</param>
		/// <returns>True if the two objects are equal.</returns>
		public override bool Equals(object o)
		{
			CellStyle style = o as CellStyle;
			// Two CellStyle wrappers are equal when they wrap the same internal Style instance,
			// whatever their values are.
			return style != null && style._style == _style;
		}

		/// <summary>
		/// Returns a hash code for this instance, so that you can use this object
		/// in collections.
		/// </summary>
		/// <returns>A hash code for this instance.</returns>
		public override int GetHashCode()
		{
			return _style.GetHashCode();
		}

		//------------------------------------------------------------
		// internal implementation
		// internal fields
		internal C1.Win.C1FlexGrid.Util.Styles.Style _style;

		// aligmnent stuff
		struct TextAlignMap
		{
			internal TextAlignEnum _ta;
			internal AlignHorzEnum _ah;
			internal AlignVertEnum _av;
			internal TextAlignMap(TextAlignEnum ta, AlignHorzEnum ah, AlignVertEnum av)
			{
				_ta = ta; _ah = ah; _av = av;
			}
		}
		/// <summary>
		/// Each TextAlignEnum value must appear only once here, because both lookups stop at the
		/// first match.
		/// </summary>
		static TextAlignMap[] _taMap = new TextAlignMap[]
		{
			 new TextAlignMap(TextAlignEnum.LeftTop, AlignHorzEnum.Near, AlignVertEnum.Top),
			 new TextAlignMap(TextAlignEnum.LeftCenter, AlignHorzEnum.Near, AlignVertEnum.Center),
			 new TextAlignMap(TextAlignEnum.LeftBottom, AlignHorzEnum.Near, AlignVertEnum.Bottom),
			 new TextAlignMap(TextAlignEnum.CenterTop, AlignHorzEnum.Center, AlignVertEnum.Top),
			 new TextAlignMap(TextAlignEnum.CenterCenter, AlignHorzEnum.Center, AlignVertEnum.Center),
			 new TextAlignMap(TextAlignEnum.CenterBottom, AlignHorzEnum.Center, AlignVertEnum.Bottom),
			 new TextAlignMap(TextAlignEnum.RightTop, AlignHorzEnum.Far, AlignVertEnum.Top),
			 new TextAlignMap(TextAlignEnum.RightCenter, AlignHorzEnum.Far, AlignVertEnum.Center),
			 new TextAlignMap(TextAlignEnum.RightBottom, AlignHorzEnum.Far, AlignVertEnum.Bottom),
			 new TextAlignMap(TextAlignEnum.GeneralTop, AlignHorzEnum.General, AlignVertEnum.Top),
			 new TextAlignMap(TextAlignEnum.GeneralCenter, AlignHorzEnum.General, AlignVertEnum.Center),
			 new TextAlignMap(TextAlignEnum.GeneralBottom, AlignHorzEnum.General, AlignVertEnum.Bottom),
		};

		/// <summary>
		/// Get editor text alignment for cell with this style.
		/// </summary>
		internal HorizontalAlignment GetEditorAlign(string s)
		{
			switch ((AlignHorzEnum)_style.GetAttribute("AlignHorz"))
			{
				case AlignHorzEnum.Near:
					return HorizontalAlignment.Left;
				case AlignHorzEnum.Far:
					return HorizontalAlignment.Right;
				case AlignHorzEnum.Center:
					return HorizontalAlignment.Center;
				// General alignment goes right for numeric text and left for anything else, to
				// match how the cell is rendered.
				case AlignHorzEnum.General:
					return Types.IsNumeric(s)
						? HorizontalAlignment.Right
						: HorizontalAlignment.Left;

			}
			return HorizontalAlignment.Left;
		}

        internal Rectangle GetContentRectangle(Rectangle rc)
        {
            return _style.GetContentRectangle(rc);
        }

		internal System.Drawing.Brush BackColorBrush
		{
			// This returns null when the stored BackColor is not a Brush.
			get { return _style.GetAttribute("BackColor") as Brush; }
		}
		internal System.Drawing.Brush BorderBrush
		{
			get
			{
				C1.Win.C1FlexGrid.Util.Styles.Border b = (C1.Win.C1FlexGrid.Util.Styles.Border)_style.GetAttribute("Border");
				return b._brush;
			}
		}
		private Color GetColor(string sAtt)
		{
			Brush br = (Brush)_style.GetAttribute(sAtt);
			return ((SolidBrush)br).Color;
		}
		private void SetColor(string sAtt, Color newColor)
		{
			// Reading the current color first avoids setting a new brush when the color has not
			// changed.
			if (newColor == GetColor(sAtt))
				return;
			_style.SetAttributeIfNeeded(sAtt, new SolidBrush(newColor));
		}
	}
	//----------------------------------------------------------------
	/// <summary>
	/// Class that describes a border around a cell.
	/// </summary>
	public class CellBorder
	{
		internal CellBorder(C1.Win.C1FlexGrid.Util.Styles.Style style)
		{
			_style = style;
			// The snapshot is filled in once at construction; later changes made directly to the
			// style are not seen by this object.
			GetCellBorder();
		}
		// internal fields
		internal C1.Win.C1FlexGrid.Util.Styles.Style _style;
		internal BorderStyleEnum _borderStyle;
		internal BorderDirEnum _dir;
		internal Color _color;
		internal int _width;

		/// <summary>
		/// Gets or sets the style for the border around a cell.
		/// </summary>
		[DefaultValue(BorderStyleEnum.Flat)]
		public BorderStyleEnum Style
		{
			get { return _borderStyle; }
			set
			{
				if (_borderStyle == value) return;
				_borderStyle = value;
				SetBorder();
			}
		}

		/// <summary>
		/// Gets or sets the border direction for a cell.
		/// </summary>
		[DefaultValue(BorderDirEnum.Both)]
		public BorderDirEnum Direction
		{
			get { return _dir; }
			set
			{
				if (_dir == value) return;
				_dir = value;
				SetBorder();
			}
		}

		/// <summary>
		/// Gets or sets the border color for a cell.
		/// </summary>
		public Color Color
		{
			get { return _color; }
			set
			{
				if (_color == value) return;
				_color = value;
				SetBorder();
			}
		}

		/// <summary>
		/// Gets or sets the border width for a cell.
		/// </summary>
		[DefaultValue(1)]
		public int Width
		{
			get { return _width; }
			set
			{
				if (_width == value) return;
				_width = value;
				SetBorder();
			}
		}

		internal void GetCellBorder()
		{
			C1.Win.C1FlexGrid.Util.Styles.Border b = (C1.Win.C1FlexGrid.Util.Styles.Border)_style.GetAttribute("Border");

			// Black and 1 are the fallbacks for border kinds that store no color or width.
			_color = Color.Black;
			_width = 1;
			// The order of these checks matters. GridBorderDouble derives from BorderCompound, and
			// a Border that matches no subclass is treated as Flat.
			if (b is BorderEmpty)
				_borderStyle = BorderStyleEnum.None;
			else if (b is BorderRaised)
				_borderStyle = BorderStyleEnum.Raised;
			else if (b is BorderInset)
				_borderStyle = BorderStyleEnum.Inset;
			else if (b is BorderGroove)
				_borderStyle = BorderStyleEnum.Groove;
			else if (b is BorderFillet)
				_borderStyle = BorderStyleEnum.Fillet;
			else if (b is GridBorderDotted)
			{
				_borderStyle = BorderStyleEnum.Dotted;
				_color = ((GridBorderDotted)b)._color;
			}
			else if (b is GridBorderDouble)
			{
				_borderStyle = BorderStyleEnum.Double;
				// Color and width come from the inner border, because the outer part is a 1-pixel
				// empty spacer.
				b = ((GridBorderDouble)b)._inner;
				SolidBrush sb = (SolidBrush)b._brush;
				_color = sb != null ? sb.Color : Color.Black;
				_width = Math.Max(b._insets.Right, b._insets.Bottom);
			}
			else
			{
				_borderStyle = BorderStyleEnum.Flat;
				_color = ((SolidBrush)b._brush).Color;
				_width = Math.Max(b._insets.Right, b._insets.Bottom);
			}
			_dir = BorderDirEnum.Both;
			Util.Margins mg = b.GetInsets();
			// If neither the right nor the bottom inset is zero, or both are, Direction stays
			// Both.
			if (mg.Right > 0 && mg.Bottom == 0)
				_dir = BorderDirEnum.Vertical;
			if (mg.Right == 0 && mg.Bottom > 0)
				_dir = BorderDirEnum.Horizontal;
		}
		internal void SetBorder()
		{
			// For example, with Width 2 and Direction Vertical, bh is 0 and bv is 2, so only the
			// right edge is drawn.
			int bh = _dir == BorderDirEnum.Vertical ? 0 : _width;
			int bv = _dir == BorderDirEnum.Horizontal ? 0 : _width;
			// Raised, Inset, Groove, Fillet and Dotted borders only get on/off flags, so their
			// Width is not kept.
			int h = bh > 0 ? 1 : 0;
			int v = bv > 0 ? 1 : 0;

			C1.Win.C1FlexGrid.Util.Styles.Border b = null;
			switch (_borderStyle)
			{
				case BorderStyleEnum.None:
					b = new BorderEmpty();
					break;
				case BorderStyleEnum.Flat:
					// Flat borders draw only the right (bv) and bottom (bh) edges, so neighbouring
					// cells do not draw the same grid line twice.
					b = new C1.Win.C1FlexGrid.Util.Styles.Border(_color, 0, bv, 0, bh);
					break;
				case BorderStyleEnum.Raised:
					b = new BorderRaised(h, v);
					break;
				case BorderStyleEnum.Inset:
					b = new BorderInset(h, v);
					break;
				case BorderStyleEnum.Groove:
					b = new BorderGroove(h, v);
					break;
				case BorderStyleEnum.Fillet:
					b = new BorderFillet(h, v);
					break;
				case BorderStyleEnum.Double:
					b = new GridBorderDouble(_color, bh, bv);
					break;
				case BorderStyleEnum.Dotted:
					b = new GridBorderDotted(_color, h, v);
					break;
			}
			_style.SetAttributeIfNeeded("Border", b);
		}
	}
}
