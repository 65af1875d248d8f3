using System;
using System.Drawing;
using C1.Util.Styles;

namespace C1.Win.C1ChartBase
{
	/// <summary>
	/// The chart's view of one style of the style context: typed access to its attributes,
	/// whether each is set here or inherited, and drawing with it.
	/// </summary>
	public class baseChartStyle
	{
		private Style m_style;
		private baseChartBorder m_border;

		public baseChartStyle(Style style)
		{
			setStyle(style);
		}

		/// <summary>
		/// Raised when an attribute of this style, or of a style it inherits from, changes.
		/// </summary>
		public event baseChartStyleEventHandler StyleChanged;

		public Style utilStyle()
		{
			return m_style;
		}

		public string getStyleName()
		{
			return m_style.GetName();
		}

		/// <summary>
		/// Points this wrapper at another style, listening to the context that holds it.
		/// </summary>
		public void setStyle(Style style)
		{
			if (m_style != null)
				m_style.GetContext().StyleChanged -= new StyleEventHandler(onContextStyleChanged);
			m_style = style;
			m_style.GetContext().StyleChanged += new StyleEventHandler(onContextStyleChanged);
		}

		public void setStyle(baseChartStyle style)
		{
			setStyle(style.utilStyle());
		}

		/// <summary>
		/// Takes the style of the same name from the context that holds the given style.
		/// </summary>
		public void replaceStyle(Style styleInNewContext)
		{
			StyleContext ctx = styleInNewContext.GetContext();
			if (ctx.HasStyle(getStyleName()))
				setStyle(ctx.GetStyle(getStyleName()));
		}

		/// <summary>
		/// Gives the style of that name in this style's context, made as a child of this style
		/// when there is none yet; a null or empty name gets a new unique name.
		/// </summary>
		public baseChartStyle createNewStyleFromName(string name)
		{
			StyleContext ctx = m_style.GetContext();
			if (name != null && name.Length > 0 && ctx.HasStyle(name))
				return new baseChartStyle(ctx.GetStyle(name));
			return new baseChartStyle(ctx.AddStyle(name != null && name.Length > 0 ? name : null, m_style));
		}

		public void RemoveFromContext()
		{
			m_style.GetContext().StyleChanged -= new StyleEventHandler(onContextStyleChanged);
			if (m_style.GetContext().HasStyle(getStyleName()))
				m_style.GetContext().RemoveStyle(m_style);
		}

		/// <summary>
		/// Moves the attributes set so far into a "name.default" parent, so they become this
		/// style's defaults and the style itself counts as not specialized.
		/// </summary>
		public void setAsDefaultStyle()
		{
			StyleContext ctx = m_style.GetContext();
			string defName = getStyleName() + ".default";
			Style def = ctx.HasStyle(defName) ? ctx.GetStyle(defName) : ctx.AddStyle(defName, m_style.GetParent());
			foreach (System.Collections.DictionaryEntry de in m_style.m_Atts)
				def.m_Atts[de.Key] = de.Value;
			m_style.m_Atts.Clear();
			m_style.SetParent(def, false);
		}

		public bool isSpecialized()
		{
			return !m_style.IsEmpty();
		}

		public void clearSpecialization()
		{
			m_style.Clear();
		}

		private void onContextStyleChanged(object sender, StyleEventArgs e)
		{
			if (StyleChanged == null)
				return;
			for (Style s = m_style; s != null; s = s.GetParent())
			{
				if (e.style == null || e.style == s)
				{
					StyleChanged(this, e.style == null ? new baseChartStyleEventArgs(this) : new baseChartStyleEventArgs(this, e));
					return;
				}
			}
		}

		#region attributes
		private object get(StyleAttributesEnum att)
		{
			return m_style.GetAttribute(att);
		}

		private void set(StyleAttributesEnum att, object value)
		{
			if (!value.Equals(get(att)) || !m_style.HasAttribute(att.ToString()))
				m_style.SetAttribute(att, value);
		}

		private bool specialized(StyleAttributesEnum att)
		{
			return m_style.HasAttribute(att.ToString());
		}

		private void reset(StyleAttributesEnum att)
		{
			if (specialized(att))
				m_style.RemoveAttribute(att.ToString());
		}

		public Color BackColor
		{
			get { return ((SolidBrush)get(StyleAttributesEnum.BackColor)).Color; }
			set
			{
				if (value != BackColor || !specialized(StyleAttributesEnum.BackColor))
					m_style.SetAttribute(StyleAttributesEnum.BackColor, new SolidBrush(value));
			}
		}

		public Color ForeColor
		{
			get { return ((SolidBrush)get(StyleAttributesEnum.ForeColor)).Color; }
			set
			{
				if (value != ForeColor || !specialized(StyleAttributesEnum.ForeColor))
					m_style.SetAttribute(StyleAttributesEnum.ForeColor, new SolidBrush(value));
			}
		}

		public Font Font
		{
			get { return (Font)get(StyleAttributesEnum.Font); }
			set { if (value != null) set(StyleAttributesEnum.Font, value); }
		}

		public bool Opaque
		{
			get { return (bool)get(StyleAttributesEnum.Opaque); }
			set { set(StyleAttributesEnum.Opaque, value); }
		}

		public AlignHorzEnum HorizontalAlignment
		{
			get { return (AlignHorzEnum)get(StyleAttributesEnum.AlignHorz); }
			set { set(StyleAttributesEnum.AlignHorz, value); }
		}

		public AlignVertEnum VerticalAlignment
		{
			get { return (AlignVertEnum)get(StyleAttributesEnum.AlignVert); }
			set { set(StyleAttributesEnum.AlignVert, value); }
		}

		public AlignImageEnum ImageAlignment
		{
			get { return (AlignImageEnum)get(StyleAttributesEnum.AlignImage); }
			set { set(StyleAttributesEnum.AlignImage, value); }
		}

		public RotationEnum Rotation
		{
			get { return (RotationEnum)get(StyleAttributesEnum.Rotation); }
			set { set(StyleAttributesEnum.Rotation, value); }
		}

		public baseChartBorder Border
		{
			get
			{
				if (m_border == null)
					m_border = new baseChartBorder(this, true);
				return m_border;
			}
		}

		public bool _BackColorSpecialized() { return specialized(StyleAttributesEnum.BackColor); }
		public void _BackColorReset() { reset(StyleAttributesEnum.BackColor); }
		public bool _ForeColorSpecialized() { return specialized(StyleAttributesEnum.ForeColor); }
		public void _ForeColorReset() { reset(StyleAttributesEnum.ForeColor); }
		public bool _FontSpecialized() { return specialized(StyleAttributesEnum.Font); }
		public void _FontReset() { reset(StyleAttributesEnum.Font); }
		public bool _OpaqueSpecialized() { return specialized(StyleAttributesEnum.Opaque); }
		public void _OpaqueReset() { reset(StyleAttributesEnum.Opaque); }
		public bool _HorizontalAlignmentSpecialized() { return specialized(StyleAttributesEnum.AlignHorz); }
		public void _HorizontalAlignmentReset() { reset(StyleAttributesEnum.AlignHorz); }
		public bool _VerticalAlignmentSpecialized() { return specialized(StyleAttributesEnum.AlignVert); }
		public void _VerticalAlignmentReset() { reset(StyleAttributesEnum.AlignVert); }
		public bool _BorderSpecialized() { return specialized(StyleAttributesEnum.Border); }

		/// <summary>
		/// Drops this style's own border so the inherited one applies again.
		/// </summary>
		public void ResetDefaultBorder()
		{
			reset(StyleAttributesEnum.Border);
		}
		#endregion

		#region drawing
		/// <summary>
		/// Paints the background and the text or image, leaving the border out.
		/// </summary>
		public void DrawNoBorder(Graphics g, Rectangle r, string text, Image img)
		{
			m_style.Render(g, r, text, img, RenderFlags.Background | RenderFlags.Content);
		}

		public void DrawBorder(Graphics g, Rectangle r)
		{
			m_style.Render(g, r, null, null, RenderFlags.Border);
		}

		/// <summary>
		/// The rectangle left for content inside margins, border and padding.
		/// </summary>
		public Rectangle GetInnermostRect(Rectangle r)
		{
			r = m_style.GetContentRectangle(r);
			return StyleContext.InnerRect(r, (Margins)get(StyleAttributesEnum.Padding));
		}

		/// <summary>
		/// The room that margins, border and padding take around the content, in total.
		/// </summary>
		internal Size GetFrameSize()
		{
			Rectangle r = GetInnermostRect(new Rectangle(0, 0, 1000, 1000));
			return new Size(1000 - r.Width, 1000 - r.Height);
		}
		#endregion
	}
}
