using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using C1.Util.Localization;
using C1.Win.C1ChartBase;
using C1.Util.Styles;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// Defines the simple color, style, and thickness values for borders around axes, legends, and backgrounds.
	/// </summary>
	[TypeConverter(typeof(c1ChartTypeConverter))]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Instantiated by C1Chart2DStyle.")]
    public class Border
	{
        /// <summary>
        /// Shared with the owning Style, so changes show up there directly.
        /// </summary>
        private global::C1.Win.C1ChartBase.baseChartStyle m_style;

        internal Border(global::C1.Win.C1ChartBase.baseChartStyle style)
		{ m_style = style; }

		/// <summary>
        /// Gets or sets the border style. If the BorderStyle is set to something other than None, the border thickness is changed to 1.
		/// This is only available in C1Chart2D.
		/// </summary>
		[DefaultValue(BorderStyleEnum.None)]
		[RefreshProperties(RefreshProperties.Repaint)]
        [C1Description("Gets or sets the border style")]
        public BorderStyleEnum BorderStyle
        {
            get { return (BorderStyleEnum)m_style.Border.BorderStyle; }
            set { m_style.Border.BorderStyle = (global::C1.Win.C1ChartBase.BorderStyleEnum)value; }
        }

		/// <summary>
		/// Gets or sets the border color.
		/// </summary>
		[RefreshProperties(RefreshProperties.Repaint)]
        [C1Description("Gets or sets the border color")]
        public Color Color
        {
            get { return m_style.Border.Color; }
            // The value is stored on the shared base style, so every view of that style sees it.
            set { m_style.Border.Color = value; }
        }
		/// <summary>
		/// Indicates whether to serialize Color property
		/// </summary>
		/// <returns></returns>
		public bool ShouldSerializeColor()
		{
			// if the color is solid non-transparent, serialize
			return ! m_style.Border.Color.Equals(Color.Transparent);
		}
		/// <summary>
		/// Resets any border color setting.
		/// </summary>
		public void ResetColor()
		{
			m_style.Border.Color  =  Color.Transparent;
		}

		/// <summary>
		/// Gets or sets the border thickness. If the Border.BorderStyle is set to something other than None, the border thickness is changed to 1.
		/// </summary>
        [C1Description("Gets or sets the border thickness")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[DefaultValue(1)]
        public int Thickness
        {
            get { return m_style.Border.Thickness; }
            // Setting a non-None BorderStyle may change this value, as the summary notes.
            set { m_style.Border.Thickness = value; }
        }
    }

	/// <summary>
	/// Defines font, alignment, and color styles for chart elements 
	/// such as axes, labels, legends, and data groups.
	/// </summary>
	[TypeConverter(typeof(c1ChartTypeConverter))]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Instantiated by AlarmZone/C1Chart2DSeries.")]
	public class Style
	{
        private C1.Win.C1ChartBase.baseChartStyle m_style;
		private Border m_border;

		internal Style(global::C1.Win.C1ChartBase.baseChartStyle style)
		{
			m_style = style;
			// The Border wraps the same base style, so its settings write straight into this
			// style.
			m_border = new Border(m_style);
		}

        internal global::C1.Win.C1ChartBase.baseChartStyle _style { get { return m_style; } }

        internal static Style newStyleFromBaseStyle(global::C1.Win.C1ChartBase.baseChartStyle style)
        {
            // A null base style yields null instead of a wrapper around nothing.
            if (style == null) return null;
            return new Style(style);
        }

		/// <summary>
        /// Gets or sets the background color of the object.
		/// </summary>
		[RefreshProperties(RefreshProperties.Repaint)]
        [C1Description("Gets or sets the backcolor")]
        public Color BackColor
        {
            get { return m_style.BackColor; }
            set
            {
                // An empty colour is ignored, so the designer cannot clear the colour this way.
                // Use ResetBackColor instead.
                if (value.IsEmpty) return;
                m_style.BackColor = value;
            }
        }
		/// <summary>
		/// Indicates whether to serialize BackColor.
		/// </summary>
		/// <returns></returns>
		public bool ShouldSerializeBackColor()
		{
			return m_style._BackColorSpecialized();
		}
		/// <summary>
		/// Clears any BackColor settings inherited from recipe.
		/// </summary>
		public void ResetBackColor()
		{
			m_style._BackColorReset();
		}
		/// <summary>
		/// Gets or sets the foreground color of the object.
		/// </summary>
		[RefreshProperties(RefreshProperties.Repaint)]
        [C1Description("Gets or sets the forecolor")]
        public Color ForeColor
        {
            get { return m_style.ForeColor; }
            set
            {
                // An empty colour is ignored, as with BackColor.
                if (value.IsEmpty) return;
                m_style.ForeColor = value;
            }
        }
		/// <summary>
		/// Indicates whether to serialize ForeColor.
		/// </summary>
		/// <returns></returns>
		public bool ShouldSerializeForeColor()
		{
			return m_style._ForeColorSpecialized();
		}
		/// <summary>
		/// Clears any ForeColor settings inherited from recipe.
		/// </summary>
		public void ResetForeColor()
		{
			m_style._ForeColorReset();
		}
        /// <summary>
        /// Gets or sets the font of the object.
        /// </summary>
        [C1Description("Gets or sets the font object")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Font Font
        {
            get
            {
                return m_style.Font;
            }
            set
            {
                m_style.Font = value;
            }
        }
		/// <summary>
		/// Indicates whether to serialize Font property.
		/// </summary>
		/// <returns></returns>
		public bool ShouldSerializeFont()
		{
			return m_style._FontSpecialized();
		}
		/// <summary>
		/// Clears any Font settings inherited from recipe.
		/// </summary>
		public void ResetFont()
		{
			m_style._FontReset();
		}

		/// <summary>
		/// Gets or sets whether the background is drawn transparent. 
		/// If this property is set to True, all background fills for this object are suppressed.
		/// </summary>
		[C1Description("Gets or sets the whether the background is opaque")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public bool Opaque
		{
			get { return m_style.Opaque; }
			set { m_style.Opaque = value; }
		}
		/// <summary>
		/// Indicates whether to serialize Opaque.
		/// </summary>
		/// <returns></returns>
		public bool ShouldSerializeOpaque()
		{
			return m_style._OpaqueSpecialized();
		}
		/// <summary>
		/// Clears any Opaque settings inherited from recipe.
		/// </summary>
		public void ResetOpaque()
		{
			m_style._OpaqueReset();
		}

		/// <summary>
		/// Gets or sets the horizontal alignment of the text inside the object. 
		/// </summary>
		[C1Description("Gets or sets the text horizontal alignment")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public AlignHorzEnum HorizontalAlignment
		{
			get { return (AlignHorzEnum)m_style.HorizontalAlignment; }
			set { m_style.HorizontalAlignment = (C1.Util.Styles.AlignHorzEnum)value; }
		}
		/// <summary>
		/// Indicates whether to serialize HorizontalAlignment.
		/// </summary>
		/// <returns></returns>
		public bool ShouldSerializeHorizontalAlignment()
		{
			return m_style._HorizontalAlignmentSpecialized();
		}
		/// <summary>
		/// Clears any HorizontalAlignment settings inherited from recipe.
		/// </summary>
		public void ResetHorizontalAlignment()
		{
			m_style._HorizontalAlignmentReset();
		}

		/// <summary>
		/// Gets or sets the vertical alignment of the text inside the object. 
		/// </summary>
		[RefreshProperties(RefreshProperties.Repaint)]
		[C1Description("Gets or sets the text vertical alignment")]
		public AlignVertEnum VerticalAlignment
		{
			get { return (AlignVertEnum)m_style.VerticalAlignment; }
			set { m_style.VerticalAlignment = (C1.Util.Styles.AlignVertEnum)value; }
		}
		/// <summary>
		/// Indicates whether to serialize the VerticalAlignment.
		/// </summary>
		/// <returns></returns>
		public bool ShouldSerializeVerticalAlignment()
		{
			return m_style._VerticalAlignmentSpecialized();
		}
		/// <summary>
		/// Clears any VerticalAlignment settings inherited from recipe.
		/// </summary>
		public void ResetVerticalAlignment()
		{
			m_style._VerticalAlignmentReset();
		}

		/// <summary>
		/// Gets or sets the alignment of the image inside the object. 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal AlignImageEnum ImageAlignment
		{
			get { return (AlignImageEnum)m_style.ImageAlignment; }
			set { m_style.ImageAlignment = (C1.Util.Styles.AlignImageEnum)value; }
		}

		/// <summary>
		/// Gets or sets the rotation of the text alignment inside the object. 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal RotationEnum Rotation
		{
			get { return (RotationEnum)m_style.Rotation; }
			set { m_style.Rotation = (C1.Util.Styles.RotationEnum)value; }
		}

		/// <summary>
		/// Gets the border definition for this object. 
		/// </summary>
		[RefreshProperties(RefreshProperties.Repaint)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [C1Description("Gets the border object")]
        public Border Border { get { return m_border; } }
		/// <summary>
		/// Indicates whether to serialize Border.
		/// </summary>
		/// <returns></returns>
		public bool ShouldSerializeBorder()
		{
			return m_style._BorderSpecialized();
		}
		/// <summary>
		/// Clears any Border settings inherited from recipe.
		/// </summary>
		public void ResetBorder()
		{
            // Restores the same defaults as Border: transparent colour, no style, thickness 1. It
            // is done silently, without the normal property-change path.
            m_style.Border.SetPropsSilent(Color.Transparent, global::C1.Win.C1ChartBase.BorderStyleEnum.None, 1);
		}
	}
}
