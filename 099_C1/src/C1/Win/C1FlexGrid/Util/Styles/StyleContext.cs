using System;
using System.Drawing;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Drawing.Text;

namespace C1.Win.C1FlexGrid.Util.Styles
{
	/// <summary>
	/// StyleEventArgs contains information regarding style changes.
	/// </summary>
	
	internal class StyleEventArgs : EventArgs
	{
		/// <summary>
		/// The style that changed
		/// </summary>
		public readonly Style style;

		/// <summary>
		/// Constructs the StyleEventArgs using the given Style value.
		/// </summary>
		/// <param name="s">The value for the style that changed</param>
		public StyleEventArgs (Style s)
		{
			style = s;
		}
	}

	/// <summary>Container for a set of common public display styles.</summary>
	
	internal class StyleContext
	{
		protected Style _baseStyle;
		protected Hashtable _styles;
		protected StringFormat _format;

		// style
		public event StyleEventHandler StyleChanged;

		// static
		protected static Brush _shadowBrush = new SolidBrush(Color.DarkGray);
		protected static Brush _lightBrush = new SolidBrush(Color.LightGray);
		internal static Font _defaultFont = C1.Util.SystemInformation.DefaultFont;
		protected Color _transparentColor = Color.Transparent;
		/// <summary>
		/// Candidate break points used by FindBreak; a line is broken just after one of these.
		/// </summary>
		private static char[] _breakChars = new char[] {' ', '\t', '-'};
		internal Brush _skipBrush = null; 

		/// <summary>Creates a new StyleContext.</summary>
		public StyleContext()
		{
			_format = new StringFormat();
			_styles = new Hashtable();
			_baseStyle = new Style(this, "Base", null);
			SetBaseAttributes();
		}

		public Color TransparentColor
		{
			get
			{
				return _transparentColor;
			}
			set
			{
				_transparentColor = value;
			}
		}

		public void SetSkipBrush(Brush brush)
		{
			_skipBrush = brush;
		}
		#region Base Style

		/// <summary>Populates the base style with default values.</summary>
		/// <remarks>Override this method to change the default style for a context.</remarks>
		public virtual void SetBaseAttributes()
		{
			// Every key is added to the base style here; Hashtable.Add throws if an override adds
			// a key that is already there.
			Hashtable ht = _baseStyle._atts;
			ht.Add("BackColor", SystemBrushes.Window);
			ht.Add("ForeColor", SystemBrushes.WindowText);
			ht.Add("Opaque", true);
			ht.Add("Font", StyleContext._defaultFont);
			ht.Add("Trimming", StringTrimming.None);
			ht.Add("Wrap", true);
			ht.Add("Margins", new Margins(0, 0, 0, 0));
			ht.Add("Padding", new Margins(0, 0, 0, 0));
			ht.Add("Border", new Border());
			ht.Add("AlignHorz", AlignHorzEnum.General);
			ht.Add("AlignVert", AlignVertEnum.Top);
			ht.Add("TextEffect", TextEffectEnum.Flat);
			ht.Add("AlignImage", AlignImageEnum.LeftCenter);
			ht.Add("Spacing", 2);
		}
		#endregion

		#region Events
		public virtual void OnStyleChanged(StyleEventArgs e)
		{
			if (StyleChanged != null)
				StyleChanged(this, e);
		}

		/// <summary>Notifies nested styles of a base style change.</summary>
		/// <remarks>This method raises the
		/// <b>StyleChanged</b> event. Call this method if you make a change
		/// to a style after it has been added to the context.</remarks>
		public virtual void NotifyChange(Style s)
		{
			StyleEventArgs e = new StyleEventArgs(s);
			OnStyleChanged(e);
		}

		#endregion

		#region Style Management
		/// <summary>Creates a new style and adds it to the context.</summary>
		/// <remarks>
		/// The <b>AddStyle</b> method creates a new style from the properties
		/// of the <i>parent</i> Style passed to it, and adds the new element to
		/// the context's styles hashtable.</remarks>
		/// <param name="name">The name for the new style.</param>
		/// <param name="parent">The parent Style to use when creating the new style.</param>
		/// <returns>A reference to the new Style.</returns>
		public Style AddStyle( string name, Style parent)
		{
			if (name == null)
				name = CreateUniqueStyleName();
			Style s = new Style(this, name, parent);
			// A name already in use makes Hashtable.Add throw; only a null name gets a unique one.
			_styles.Add(name, s);
			return s;
		}


		/// <summary>Creates a new style and adds it to the context.</summary>
		/// <remarks>
		/// The <b>AddStyle</b> method creates a new style from the properties
		/// of the <i>parent</i> Style passed to it, and adds the new element to
		/// the context's styles hashtable.
		/// </remarks>
		/// <param name="name">The name for the new style.</param>
		/// <param name="parent">The name of the parent style.</param>
		/// <returns>A reference to the new Style.</returns>
		public Style AddStyle( string name, string parent)
		{
			return AddStyle(name, GetStyle(parent));
		}

		/// <summary>Creates a new style and adds it to the context.</summary>
		/// <remarks>
		/// The <b>AddStyle</b> method creates a new style without a parent
		/// and adds the new element to the context's styles hashtable.
		/// </remarks>
		/// <param name="name">The name for the new style.</param>
		/// <returns>A reference to the new Style.</returns>
		public Style AddStyle( string name)
		{
			return AddStyle(name, (Style)null);
		}

		/// <summary>Creates a new style and gives it a unique name.</summary>
		/// <remarks>
		/// <para>The <b>AddStyle</b> method creates a new style without a parent
		/// and adds the new element to the context's styles hashtable.</para>
		/// </remarks>
		/// <returns>A reference to the new Style.</returns>
		public Style AddStyle()
		{
			return AddStyle(null, (Style)null);
		}

		/// <summary>Removes a style from the context.</summary>
		/// <param name="name">The name of the Style to remove.</param>
		public void RemoveStyle(string name)
		{
			RemoveStyle(GetStyle(name));
		}

		/// <summary>Removes a style from the context.</summary>
		/// <param name="s">The style to be removed.</param>
		/// <remarks>
		/// <para>All other styles based on this style are reset to base on this
		/// style's parent.</para>
		/// </remarks>
		public void RemoveStyle(Style s)
		{
			// Children of the removed style are moved to its parent so the chain stays unbroken; a
			// null parent makes them roots.
			Style p = s.GetParent();
			foreach (Style t in GetStyles())
			{
				if (t.GetParent() == s)
					t.SetParent(p);
			}
			_styles.Remove(s.GetName());
			NotifyChange(null);
		}

		/// <summary>Renames a style in the context.</summary>
		/// <param name="s">The style to rename.</param>
		/// <param name="newName">The new name for the style.</param>
		/// <returns>
		/// True if the style was renamed successfully; False if a style with
		/// <i>newName</i> already exists.
		/// </returns>
		public bool RenameStyle(Style s, string newName)
		{
			// Renaming to the style's own name is allowed; a name held by another style leaves
			// everything unchanged.
			Style t = (Style)_styles[newName];
			if (t != null && t != s)
				return false;
			_styles.Remove(s.GetName());
			s._name = newName;
			_styles.Add(newName, s);
			return true;
		}

		/// <summary>Removes all styles in the context.</summary>
		public void Clear()
		{
			_styles.Clear();
			NotifyChange(null);
		}
		
		/// <summary>Determines the number of styles in the context.</summary>
		/// <returns>The number of styles in the context.</returns>
		public int Count()
		{
			return _styles.Count;
		}

		/// <summary>Gets the root style of the context.</summary>
		/// <returns>A reference to the context's base style.</returns>
		public Style GetBaseStyle()
		{
			return _baseStyle;
		}

		/// <summary>Retrieves a specific style.</summary>
		/// <param name="name">The name of the style to select.</param>
		/// <returns>A reference to the style; throws if it is not defined.</returns>
		public Style GetStyle(string name)
		{
			// Names are case-sensitive Hashtable keys; the base style is not in this table, so
			// "Base" is not found here.
			Style s = (Style)_styles[name];
			if (s == null)
				throw new ArgumentException("Style '" + name + "' not defined");
			return (Style)_styles[name];
		
		}

		/// <summary>Determines whether a style has been defined in the context.</summary>
		/// <param name="name">The name of the style that you are interested in.</param>
		/// <returns>True if the style exists in the context; False otherwise.</returns>
		public bool HasStyle(string name)
		{
			return _styles.Contains(name);
		}

		/// <summary>Retrieves a collection of all user styles.</summary>
		/// <remarks>
		/// Use this property to iterate over the collection of user styles. 
		/// Note that the collection does not contain the base style.
		/// </remarks>
		/// <returns>A collection of styles.</returns>
		public ICollection GetStyles()
		{
			return _styles.Values;
		}

		#endregion

		#region Rendering
		/// <summary>Renders the background and content of a cell.</summary>
		/// <param name="s">The style to use in rendering.</param>
		/// <param name="g">The Graphics object to use for painting.</param>
		/// <param name="r">The rectangle describing the outer edge of the cell.</param>
		/// <param name="str">The string value representing the cell.</param>
		/// <param name="img">An image to display in the cell.</param>
		/// <param name="flags">Combination of <see cref="RenderFlags"/>.</param>
		public virtual void Render( Style s, Graphics g, Rectangle r, string str, Image img, RenderFlags flags)
		{
			// The background fills the whole outer rectangle; margins, border and padding are then
			// taken away in that order to get the content area.
			if ((flags & RenderFlags.Background) != 0 && (bool) s.GetAttribute("Opaque"))
			{
				Brush brush = (Brush) s.GetAttribute("BackColor");
				// A back brush that is the same object as the skip brush is not painted, leaving
				// the background as it is.
				if(brush != _skipBrush )
					g.FillRectangle(brush, r);
			}

			// Apply Margins and Borders
			Margins m = (Margins) s.GetAttribute("Margins");
			r = InnerRect(r, m);
			Border b = (Border) s.GetAttribute("Border");
			if ((flags & RenderFlags.Border) != 0)
				b.Render(g, r);
			r = b.InnerRect(r);

			// Apply Padding
			m = (Margins) s.GetAttribute("Padding");
			r = InnerRect(r, m);
			// Draw Content
			if ((flags & RenderFlags.Content) != 0)
				RenderContent(s, g, r, str, img);
		}
		#endregion

		#region Metrics
		/// <summary>Determines the width needed to render the cell.</summary>
		/// <param name="s">The style to use in rendering.</param>
		/// <param name="g">The Graphics object to use for painting.</param>
		/// <param name="str">The string value representing the cell.</param>
		/// <param name="img">An image to display in the cell.</param>
		/// <returns>The width in pixels.</returns>
		public virtual int GetWidth(Style s, Graphics g, string str, Image img)
		{
			// Start with first insets
			Rectangle r = Rectangle.Empty;
			r = GetContentRectangle(s, r); // give us our overall margins
			Margins m = (Margins) s.GetAttribute("Padding");
			r = InnerRect(r, m);
			// Starts from an empty rectangle, so the negative width after insets equals the total
			// horizontal insets; the text and image widths are added to that.
			int width = -r.Width;

			// Add in text part
			int textWidth = 0;
			if (str != null && str.Length > 0)
			{
				Font f = (Font) s.GetAttribute("Font");
				// Width is measured on one line with no wrapping.
				textWidth = (int)g.MeasureString(str, f).Width+1;
				width += textWidth;
			}
			
			// And then the img part
			if (img != null)
			{
				AlignImageEnum ai = (AlignImageEnum) s.GetAttribute("AlignImage");
				if (ImageOnLeft(ai) || ImageOnRight(ai))
				{
					// A side image adds its width plus spacing; an image above or below only
					// widens the cell when it is wider than the text.
					width += img.Width + (int)s.GetAttribute("Spacing");
				}
				else if (ImageOnTop(ai) || ImageOnBottom(ai))
				{
					if (img.Width > textWidth)
						width +=  img.Width - textWidth;
				}
			}
			return width;
		}

		/// <summary>Computes the height needed to render the cell.</summary>
		/// <param name="s">The style to use in rendering.</param>
		/// <param name="g">The Graphics object to use for painting.</param>
		/// <param name="wid">The width of the cell.</param>
		/// <param name="str">The string value representing the cell.</param>
		/// <param name="img">An image to display in the cell.</param>
		/// <returns>The height in pixels.</returns>
		public virtual int GetHeight(Style s, Graphics g, int wid, string str, Image img)
		{
			// Start with first insets
			Rectangle r = new Rectangle(0, 0, wid, 0);
			r = GetContentRectangle(s, r); // give us our overall margins
			Margins m = (Margins) s.GetAttribute("Padding");
			r = InnerRect(r, m);
			int height = -r.Height;
			// The wrap width is the given width minus all insets, so text measured here wraps just
			// as it does in RenderContent.
			wid = r.Width;
			// Add in text part
			int textHeight = 0;
			if (str != null && str.Length > 0)
			{
				UpdateStringFormat(s, str, false);
				Font f = (Font) s.GetAttribute("Font");
				textHeight = (int)MeasureString(g, str, f, wid, _format).Height+1;
				height += textHeight;
			}
			
			// And then the img part
			if (img != null)
			{
				AlignImageEnum ai = (AlignImageEnum) s.GetAttribute("AlignImage");
				if (ImageOnTop(ai) || ImageOnBottom(ai))
				{
					height += img.Height + (int)s.GetAttribute("Spacing");
				}
				else if (ImageOnLeft(ai) || ImageOnRight(ai))
				{
					if (img.Height > textHeight)
						height +=  img.Height - textHeight;
				}
			}
			return height;
		}
		#endregion

		#region Rendering
		/// <summary>Computes the inner area of a cell less the margins.</summary>
		/// <param name="s">The style to use in rendering.</param>
		/// <param name="r">The rectangle describing the outer edge of the cell.</param>
		/// <returns>The new rectangle describing the area inside the margins.</returns>
		public virtual Rectangle GetContentRectangle(Style s, Rectangle r)
		{
			Margins m = (Margins) s.GetAttribute("Margins");
			r = InnerRect(r, m);
			Border b = (Border) s.GetAttribute("Border");
			m = b.GetInsets();
			r = InnerRect(r, m);
			return r;
		}

		/// <summary>Renders the content of a cell.</summary>
		/// <param name="s">The style to use in rendering.</param>
		/// <param name="g">The Graphics object to use for painting.</param>
		/// <param name="r">The rectangle describing the inner part of the cell.</param>
		/// <param name="str">The string value representing the cell.</param>
		/// <param name="img">An image to display in the cell.</param>
		public virtual void RenderContent( Style s, Graphics g, Rectangle r, string str, Image img)
		{
			// Zero or negative sizes come from insets larger than the cell.
			if (r.Width <= 0 || r.Height <= 0)
				return; // no room to render string...

			bool fImg = (img != null);
			bool fStr = (str != null && str.Length > 0);
			if (!fImg && !fStr)
				return; // got nothing, so don't do anything...

			if (fImg)
				RenderImage(s, g, r, img);
			if (fImg && fStr)
				r = GetTextRectangle(s, r, img);
			if (fStr)
				RenderString(s, g, r, str);
		}

		/// <summary>Renders the image in a cell.</summary>
		/// <param name="s">The style to use in rendering.</param>
		/// <param name="g">The Graphics object to use for painting.</param>
		/// <param name="r">The rectangle describing the inner part of the cell.</param>
		/// <param name="img">An image to display in the cell.</param>
		public virtual void RenderImage( Style s, Graphics g, Rectangle r, Image img)
		{
			AlignImageEnum ai = (AlignImageEnum) s.GetAttribute("AlignImage");
			switch (ai)
			{
				case AlignImageEnum.Stretch:
					DrawImage(g, img, r);
					break;
				case AlignImageEnum.Hide:
					break;
				default:
					Rectangle rdest = GetImageRectangle(s, r, img);
					if (rdest.Width > 0 && rdest.Height > 0)
					{
						if (ai == AlignImageEnum.Scale)
						{
							DrawImage(g, img, rdest);
						}
						else
						{
							// Unscaled images are clipped: only the top-left part that fits into
							// the destination is drawn.
							Rectangle rsrc = new Rectangle(0, 0, rdest.Width, rdest.Height);
							DrawImage(g, img, rdest, rsrc);
						}
					}
					break;
			}
		}

		/// <summary>Renders the string in a cell.</summary>
		/// <param name="s">The style to use in rendering.</param>
		/// <param name="g">The Graphics object to use for painting.</param>
		/// <param name="r">The rectangle describing the inner part of the cell.</param>
		/// <param name="str">The string value representing the cell.</param>
		public virtual void RenderString( Style s, Graphics g, Rectangle r, string str)
		{
			if (str.Length == 0 || r.Width <= 0 || r.Height <= 0)
				return;

			Font f = (Font) s.GetAttribute("Font");
			Brush b = (Brush) s.GetAttribute("ForeColor");
			// A box no taller than the font size gets top alignment with clipping turned on, so a
			// single line is not drawn off center.
			bool shortBox = r.Height <= f.Size;
			UpdateStringFormat(s, str, shortBox);
			TextEffectEnum te = (TextEffectEnum) s.GetAttribute("TextEffect");
			if (te != TextEffectEnum.Flat)
			{
				// The shadow copy is drawn one pixel down-right for Raised (dark) or up-left for
				// the other effects (light) before the real text.
				int delta = (te == TextEffectEnum.Raised) ? +1: -1;
				Brush bsh = (te == TextEffectEnum.Raised) ? _shadowBrush: _lightBrush;
				r.Offset(delta, delta);
				DrawString(g, str, f, bsh, r, _format);
				r.Offset(-delta, -delta);
			}
			DrawString(g, str, f, b, r, _format);
		}
		#endregion

		#region Helpers
		/// <summary>Determines whether the graphic falls on the left of the string.</summary>
		/// <param name="ai">The alignment of the image--left, right, up, or down.</param>
		/// <returns>True if the image is on the left; False otherwise.</returns>
		protected virtual bool ImageOnLeft(AlignImageEnum ai)
		{
			switch (ai)
			{
				case AlignImageEnum.LeftTop:
				case AlignImageEnum.LeftCenter:
				case AlignImageEnum.LeftBottom:
				{
					return true;
				}
				default:
					return false;
			}
		}

		/// <summary>Determines whether the graphic falls on the right of the string.</summary>
		/// <param name="ai">The alignment of the image--left, right, up, or down.</param>
		/// <returns>True if the image is on the right; False otherwise.</returns>
		protected virtual bool ImageOnRight(AlignImageEnum ai)
		{
			switch (ai)
			{
				case AlignImageEnum.RightTop:
				case AlignImageEnum.RightCenter:
				case AlignImageEnum.RightBottom:
				{
					return true;
				}
				default:
					return false;
			}
		}

		/// <summary>Determines whether the graphic falls above the string.</summary>
		/// <param name="ai">The alignment of the image--left, right, up, or down.</param>
		/// <returns>True if the image is above the string; False otherwise.</returns>
		protected virtual bool ImageOnTop(AlignImageEnum ai)
		{
			return (ai == AlignImageEnum.CenterTop);
		}

		/// <summary>Determines whether the graphic falls below the string.</summary>
		/// <param name="ai">The alignment of the image--left, right, up, or down.</param>
		/// <returns>True if the image is below the string; False otherwise.</returns>
		protected virtual bool ImageOnBottom(AlignImageEnum ai)
		{
			return (ai == AlignImageEnum.CenterBottom);
		}

		/// <summary>Creates a new unique name for the style.</summary>
		/// <returns>The new name.</returns>
		protected virtual string CreateUniqueStyleName()
		{
			int id = 1;
			for (;;)
			{
				string s = "Style" + id.ToString();
				if (!HasStyle(s))
					return s;
				id ++;	
			}
		}

		/// <summary>Computes the size and position of the graphic.</summary>
		/// <param name="s">The style to use in rendering.</param>
		/// <param name="r">The rectangle describing the inner part of the cell.</param>
		/// <param name="img">An image to display in the cell.</param>
		/// <returns>The size and position of the graphic.</returns>
		public virtual Rectangle GetImageRectangle( Style s, Rectangle r, Image img)
		{
			AlignImageEnum ai = (AlignImageEnum) s.GetAttribute("AlignImage");
			if (ai == AlignImageEnum.Hide || ai == AlignImageEnum.Stretch || ai == AlignImageEnum.Tile)
				return r;

			Rectangle rsrc = r;
			Size sizeSrc = img.Size;
			// The image is shrunk to fit the content rectangle; dx and dy are the spare space,
			// halved for centered alignments.
			if (sizeSrc.Width < rsrc.Width)
				rsrc.Width = sizeSrc.Width;
			if (sizeSrc.Height < rsrc.Height)
				rsrc.Height = sizeSrc.Height;

			int dy = r.Height - rsrc.Height;
			int dx = r.Width - rsrc.Width;

			switch (ai)
			{
				case AlignImageEnum.LeftCenter:
					rsrc.Offset(0, dy/2);
					break;
				case AlignImageEnum.LeftBottom:
					rsrc.Offset(0, dy);
					break;
				case AlignImageEnum.RightTop:
					rsrc.Offset(dx, 0);
					break;
				case AlignImageEnum.RightCenter:
					rsrc.Offset(dx, dy/2);
					break;
				case AlignImageEnum.RightBottom:
					rsrc.Offset(dx, dy);
					break;
				case AlignImageEnum.CenterTop:
					rsrc.Offset(dx/2, 0);
					break;
				case AlignImageEnum.CenterCenter:
					rsrc.Offset(dx/2, dy/2);
					break;
				case AlignImageEnum.CenterBottom:
					rsrc.Offset(dx/2, dy);
					break;

				case AlignImageEnum.Scale:
					rsrc = r;
					// Scale keeps the aspect ratio: a 100x50 area with a 20x20 image gives 50x50,
					// centered at x offset 25.
					if (rsrc.Width * sizeSrc.Height > rsrc.Height * sizeSrc.Width)
					{
						rsrc.Width = (rsrc.Height * sizeSrc.Width) / sizeSrc.Height;
					}
					else
					{
						rsrc.Height = (rsrc.Width * sizeSrc.Height) / sizeSrc.Width;
					}
					dy = r.Height - rsrc.Height;
					dx = r.Width - rsrc.Width;
					rsrc.Offset(dx/2, dy/2);
					break;

				case AlignImageEnum.LeftTop:
				default:
					break;
			}
			return rsrc;
		}

		/// <summary>
		/// Return the text rectangle calculated from the graphic position/size.
		/// </summary>
		/// <param name="s">Style for rendering</param>
		/// <param name="r">Content rectangle</param>
		/// <param name="img">Image</param>
		/// <returns>Rectangle for the string.</returns>
		public virtual Rectangle GetTextRectangle(Style s, Rectangle r, Image img)
		{
			// don't move the string around when these styles are selected...
			AlignImageEnum ai = (AlignImageEnum) s.GetAttribute("AlignImage");
			if (ai == AlignImageEnum.Stretch || ai == AlignImageEnum.Tile || img == null)
				return r;

			// get images "size"
			int dx = (int) s.GetAttribute("Spacing");
			int cx = img.Width + dx;
			int cy = img.Height + dx;

			// reduce the rectangle on each side so the string does not touch the graphic
			if (ImageOnLeft(ai))
			{
				// The space taken includes Spacing; for a right or bottom image only the size
				// shrinks, since the origin stays put.
				r.X += cx;
				r.Width -= cx;
			}
			else if (ImageOnRight(ai))
			{
				r.Width -= cx;
			}
			else if (ImageOnTop(ai))
			{
				r.Y += cy;
				r.Height -= cy;
			}
			else if (ImageOnBottom(ai))
			{
				r.Height -= cy;
			}

			return r;
		}

		/// <summary>Computes the formatting commands for the string.</summary>
		/// <param name="s">The style to use in rendering.</param>
		/// <param name="str">The string to format.</param>
		/// <param name="shortBox">indicates when showing a row/col width test.</param>
		protected virtual void UpdateStringFormat(Style s, string str, bool shortBox)
		{
			// Set "NoWrap" using flags
			SetFormatFlag(StringFormatFlags.NoWrap, !((bool)s.GetAttribute("Wrap")));

			AlignHorzEnum ah = (AlignHorzEnum) s.GetAttribute("AlignHorz");
			switch (ah)
			{
				case AlignHorzEnum.Near:
					_format.Alignment = StringAlignment.Near;
					break;
				case AlignHorzEnum.Far:
					_format.Alignment = StringAlignment.Far;
					break;
				case AlignHorzEnum.Center:
					_format.Alignment = StringAlignment.Center;
					break;
				// Justify has no StringAlignment; it is drawn left-aligned.
				case AlignHorzEnum.Justify:
					// Not supported directly, but we use it as a marker
					_format.Alignment = StringAlignment.Near;
					break;
				case AlignHorzEnum.General:
					_format.Alignment = GetGeneralAlignment(str);
					break;
			}

			if (shortBox)
			{
				// clip text in short boxes...
				SetFormatFlag(StringFormatFlags.NoClip, false);
				_format.LineAlignment = StringAlignment.Near;
			}
			else
			{
				AlignVertEnum av = (AlignVertEnum) s.GetAttribute("AlignVert");
				switch (av)
				{
					case AlignVertEnum.Top:
						_format.LineAlignment = StringAlignment.Near;
						break;
					case AlignVertEnum.Center:
						_format.LineAlignment = StringAlignment.Center;
						break;
					case AlignVertEnum.Bottom:
						_format.LineAlignment = StringAlignment.Far;
						break;
					default:
						break;
				}
			}
		}

		/// <summary>Sets the specified format flag to the indicated value.</summary>
		/// <param name="f">The StringFormatFlags flag to change.</param>
		/// <param name="value">The value for the format flag.</param>
		private void SetFormatFlag(StringFormatFlags f, bool value)
		{
			if (value)
				_format.FormatFlags |= f;
			else
				_format.FormatFlags &= ~f;
		}

		/// <summary>Computes the alignment for text if the horizontal alignment is General.</summary>
		/// <remarks>
		/// <p>You may override <b>GetGeneralAlignment</b> to change default behavior.</p>
		/// </remarks>
		/// <returns>If this method returns <b>StringAlignment.Far</b>, the string is right-justified; otherwise, it is left-justified.</returns>
		/// <param name="s">The string that contains the data for the cell.</param>
		protected virtual StringAlignment GetGeneralAlignment( string s)
		{
			if (!Types.IsNumeric(s))
				return StringAlignment.Near;
			return StringAlignment.Far;
		}
		#endregion

		#region Utilities
		/// <summary>Computes the inner area of a rectangle, less the margins.</summary>
		/// <param name="r">The rectangle from which to compute.</param>
		/// <param name="m">The margins to use for computation.</param>
		/// <returns>The new rectangle image.</returns>
		public static Rectangle InnerRect(Rectangle r, Margins m)
		{
			r.X += m.Left;
			r.Y += m.Top;
			r.Width -= (m.Left + m.Right);
			r.Height -= (m.Top + m.Bottom);
			return r;
		}

		/// <summary>
		/// Verifies that a specified color is not equal to 0.
		/// </summary>
		/// <param name="clr">The color to validate.</param>
		/// <returns>
		/// If <i>clr</i> is equal to <b>0</b> then method returns HTML-style
		/// color <b>#000000</b> ; otherwise, it returns the specified color.
		/// </returns>
		internal static Color ValidColor(Color clr)
		{
			return ( (clr.ToArgb() != 0) ) ? clr : Color.Black;
		}
		#endregion

		#region Wrappers
		// wrappers added to simplify disabling direct drawing to screen.
		// (these are not meant to be released)
		private void DrawImage(Graphics g, Image img, Rectangle r)
		{
			C1.Util.CFGraphics.DrawImage(g, img, r, TransparentColor);
		}
		private void DrawImage(Graphics g, Image img, Rectangle rimg, Rectangle rsrc)
		{
			C1.Util.CFGraphics.DrawImage(g, img, rimg, rsrc, TransparentColor);
		}
		private void DrawString(Graphics g, string str, Font f, Brush b, Rectangle r, StringFormat sf)
		{
			// Only text that does not wrap and has no newline is drawn in one call; anything else
			// is broken into lines and drawn one line at a time.
			if (((int)sf.FormatFlags & (int)StringFormatFlags.NoWrap) != 0 && str.IndexOf("\n") < 0)
			{
				C1.Util.CFGraphics.DrawString(g, str, f, b, r, sf);
				return;
			}

			Rectangle rw = r;
			SizeF size = SizeF.Empty;
			StringAlignment alignment = sf.LineAlignment;

			//COMPATIBILITY mode, where LineAlignment affects all lines
			if (sf.LineAlignment != StringAlignment.Near)
			{
				size = MeasureString(g, str, f, rw.Width, sf);
				int delta = (int)(r.Height - size.Height);
				if (delta > 0)
				{
					switch (sf.LineAlignment)
					{
						case StringAlignment.Center:
							rw.Y = r.Y + delta / 2;
							break;
						case StringAlignment.Far:
							rw.Y = r.Y + delta;
							break;
					}
				}
				sf.LineAlignment = StringAlignment.Near;
			}

			// measure the line height
			rw.Height = (int)C1.Util.CFGraphics.MeasureString(g, "A", f, 1000, sf).Height;			
			

			//manual wrapping - takes care of one style sheet setting. Otherwise windows draws the string more nicely.
			size = SizeF.Empty;
			foreach (string line in BreakLines(g, str, f, r, sf))
			{
				C1.Util.CFGraphics.DrawString(g, line, f, b, rw, sf);
				rw.Offset(0, rw.Height); //width already contains last allocated

				// Drawing stops once a line starts below the rectangle; a line that only partly
				// fits is still drawn.
				if (rw.Y > r.Bottom)
					break;
			}
			sf.LineAlignment = alignment;
		}
		
		private static SizeF MeasureString(
			Graphics g, string str, Font f, int wid, StringFormat sf)
		{
			if (((int)sf.FormatFlags & (int)StringFormatFlags.NoWrap) != 0 && str.IndexOf("\n") < 0)
			{
				return C1.Util.CFGraphics.MeasureString(g, str, f, wid, sf);
			}
			SizeF size = new SizeF(0, 0);
			// A very tall rectangle is used so that height never limits the number of lines
			// measured.
			RectangleF rw = new RectangleF(0, 0, wid, 10000);
			foreach (string line in BreakLines(g, str, f, rw, sf))
			{
				SizeF tmpsize = C1.Util.CFGraphics.MeasureString(g, line, f, wid, sf);
				size.Height += tmpsize.Height;
				size.Width = Math.Max(size.Width, tmpsize.Width);
			}
			return size;
		}
		#endregion

		#region
		protected static string[] BreakLines(
			Graphics g, string text, Font font, RectangleF rc, StringFormat sf)
		{
			// Explicit newlines always split the text, even when NoWrap is set.
			string[] initial = text.Split(new char[] { '\n' });
			if (((int)sf.FormatFlags & (int)StringFormatFlags.NoWrap) != 0)
				return initial;

			ArrayList lines = new ArrayList();
			for (int i = 0; i < initial.Length; i++)
			{
				string str = initial[i];
				do
				{
					int iBreak = FindBreak(g, str, font, rc.Width);
					// Trailing break spaces are trimmed from each line; the loop ends because
					// FindBreak returns at least 1 for text that is not empty.
					lines.Add(str.Substring(0, iBreak).TrimEnd());
					str = str.Substring(iBreak);
				}
				while (str.Length != 0);
			}
			return (string[])lines.ToArray(typeof(string));
		}

		protected static int FindBreak(Graphics g, string line, Font font, float width)
		{
			if (line.Length == 0 || g.MeasureString(line, font).Width <= width)
				return line.Length;

			int iBreakCand = -1;
			int i;
			for (;;)
			{
				i = line.IndexOfAny(_breakChars, iBreakCand + 1);
				if (i < 0)
				{
					// When no break character is left, the line breaks after the last one that
					// fitted. Without any, it cuts at the longest prefix that fits, keeping at
					// least one character.
					if (iBreakCand > 0)
						return iBreakCand + 1;

					// acc. to MSDN, TextRenderer.MeasureString adds some margin,
					// so it's better to use Graphics.MeasureString in such loops
					float w = g.MeasureString(line, font).Width;
					if (w <= width)
						return line.Length;
					// we can try to do better...
					for (int i1 = line.Length-1; i1 >= 1; i1--)
					{
						w = g.MeasureString(line.Substring(0, i1), font).Width;
						if (w <= width)
							return i1;
					}
					return line.Length;
				}
				float w1 = g.MeasureString(line.Substring(0, i + 1), font).Width;
				// acc. to MSDN, TextRenderer.MeasureString adds some margin,
				// so it's better to use Graphics.MeasureString in such loops
				if (w1 > width)
					break;

				iBreakCand = i;
			}

			return (iBreakCand > 0) ? iBreakCand + 1 : i + 1;
		}
		#endregion
	}
}
