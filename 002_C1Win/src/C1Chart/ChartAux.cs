/*
 * Wraps a chart title and a chart legend from the base chart library as public objects for the
 * Windows Forms chart, reading and writing every value through the wrapped base object. Enum
 * properties are cast between the public enums and the base enums. A component of -1 marks a
 * location or size part as unset. The Location and Size getters take each part of LocationDefault
 * or SizeDefault that is not -1 and fill any -1 part from the live base value. The ShouldSerialize
 * and Reset pairs follow the component-model naming convention, so Location and Size are persisted
 * only when their default counterparts are set. Style wrappers are built once, on first read, and
 * then reused.
 */
namespace C1.Win.C1Chart
{
    using C1.Win.C1ChartBase;
    using C1.Util.Localization;
    using System.ComponentModel;
    using DesignerSerializationVisibility = C1.Win.C1ChartBase.DesignerSerializationVisibility;
    using DesignerSerializationVisibilityAttribute = C1.Win.C1ChartBase.DesignerSerializationVisibilityAttribute;
    using System.Xml.Serialization;
    using System.Xml;
    using System.Drawing;
    using System.Drawing.Design;

    /// <summary>
    /// Public face of a baseChartTitle; it holds no title data of its own beyond a cached Style
    /// wrapper, so two Title wrappers over the same base title read and change the same values.
    /// </summary>
    [TypeConverter(typeof(c1ChartTypeConverter))]
    public class Title
    {
        /// <summary>
        /// The wrapped base title. Every property below reads or writes it, so it must not be null
        /// once any property is used.
        /// </summary>
        internal baseChartTitle m_title;

        internal Title()
        {
            // Builds a standalone base title, passing null for both constructor arguments. The
            // wrapper then owns it, whereas the other constructor shares a base title created
            // elsewhere.
            m_title = new baseChartTitle(null, null);
        }

        internal Title(baseChartTitle title)
        {
            m_title = title;
        }

        /// <summary>
        /// Null in gives null out, so a caller can map a missing base title to a missing wrapper
        /// without its own check. Each non-null call creates a new wrapper, so repeated calls do
        /// not return the same reference.
        /// </summary>
        internal static Title newTitleFromBaseTitle(baseChartTitle title)
        {
            if (title == null)
                return null;
            return new Title(title);
        }

        /// <summary>
        /// Gets or sets the general positioning of the object
        /// </summary>
        [C1Description("Gets or sets the general positioning of the object")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [XmlAttribute]
        public CompassEnum Compass
        {
            get
            {
                // The casts assume the public CompassEnum and the base CompassEnum share numeric
                // values. If a member is added to one enum only, its value maps silently to a
                // different or undefined member of the other.
                return (CompassEnum)m_title.Compass;
            }
            set
            {
                m_title.Compass = (C1.Win.C1ChartBase.CompassEnum)value;
            }
        }

        /// <summary>
        /// Gets or sets the location of the object in chart control client coordinates.  Modifying this value will change LocationDefault
        /// </summary>
        [C1Description("Gets or sets the location of the object in chart control client coordinates.  Modifying this value will change LocationDefault")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Point Location
        {
            get
            {
                // Parts of LocationDefault that are not -1 take precedence, and -1 parts fall back
                // to the live Location. Example: LocationDefault (-1, 40) with live Location (12,
                // 8) gives (12, 40). If both parts are -1, the live Location is returned
                // unchanged.
                int x = m_title.LocationDefault.X;
                int y = m_title.LocationDefault.Y;
                if (x != -1 || y != -1)
                {
                    if (x == -1)
                        x = m_title.Location.X;
                    if (y == -1)
                        y = m_title.Location.Y;
                    return new Point(x, y);
                }

                return m_title.Location;
            }
            set
            {
                // Only the base Location is written here. Whatever the base object does with the
                // value, the getter above still reports any LocationDefault part that is not -1.
                m_title.Location = value;
            }
        }
        /// <summary>
        /// Location is considered worth persisting exactly when LocationDefault is. A fully
        /// autopositioned title, with LocationDefault (-1, -1), therefore persists neither value.
        /// </summary>
        public bool ShouldSerializeLocation()
        {
            return ShouldSerializeLocationDefault();
        }
        public void ResetLocation()
        {
            // Reset writes (-1, -1) to the live Location, not to LocationDefault. Any
            // LocationDefault part that is not -1 keeps showing through the getter after a reset.
            m_title.Location = new Point(-1, -1);
        }

        /// <summary>
        /// Gets or sets the default location of the object.  Negative values will allow autopositioning.
        /// </summary>
        [C1Description("Gets or sets the default location of the object.  Negative values will allow autopositioning.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [XmlAttribute]
        public Point LocationDefault
        {
            get
            {
                return m_title.LocationDefault;
            }
            set
            {
                m_title.LocationDefault = value;
            }
        }
        public bool ShouldSerializeLocationDefault()
        {
            // Only the exact value -1 counts as unset. (-5, -1) returns true because X is not -1,
            // even though the description says negative values allow autopositioning.
            if (m_title.LocationDefault.X != -1)
                return true;
            if (m_title.LocationDefault.Y != -1)
                return true;
            return false;
        }
        public void ResetLocationDefault()
        {
            m_title.LocationDefault = new Point(-1, -1);
        }

        /// <summary>
        /// Gets or sets the size of the object in chart control client coordinates.  Modifying this value will change SizeDefault.
        /// </summary>
        [C1Description("Gets or sets the size of the object in chart control client coordinates.  Modifying this value will change SizeDefault.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Size Size
        {
            get
            {
                // Same merge as Location. Example: SizeDefault (200, -1) with live Size (150, 30)
                // gives (200, 30). With SizeDefault (-1, -1), the live Size is returned unchanged.
                int width = m_title.SizeDefault.Width;
                int height = m_title.SizeDefault.Height;
                if (width != -1 || height != -1)
                {
                    if (width == -1)
                        width = m_title.Size.Width;
                    if (height == -1)
                        height = m_title.Size.Height;
                    return new Size(width, height);
                }
                return m_title.Size;
            }
            set
            {
                m_title.Size = value;
            }
        }
        public bool ShouldSerializeSize()
        {
            // Size is persisted only when SizeDefault has a Width or Height other than -1.
            return ShouldSerializeSizeDefault();
        }
        public void ResetSize()
        {
            // Clears only the live Size. SizeDefault parts that are not -1 still take precedence
            // in the getter.
            m_title.Size = new Size(-1, -1);
        }

        /// <summary>
        /// Gets or sets the default size of the object.  Negative values will allow autopositioning.
        /// </summary>
        [C1Description("Gets or sets the default size of the object.  Negative values will allow autopositioning.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [XmlAttribute]
        public Size SizeDefault
        {
            get
            {
                return m_title.SizeDefault;
            }
            set
            {
                m_title.SizeDefault = value;
            }
        }
        public bool ShouldSerializeSizeDefault()
        {
            // A true result for either dimension alone is enough. Example: (-1, 60) is persisted,
            // and only (-1, -1) is not.
            if (m_title.SizeDefault.Width != -1)
                return true;
            if (m_title.SizeDefault.Height != -1)
                return true;
            return false;
        }
        public void ResetSizeDefault()
        {
            m_title.SizeDefault = new Size(-1, -1);
        }

        /// <summary>
        /// Gets or sets the primary text of the object
        /// </summary>
        [C1Description("Gets or sets the primary text of the object")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string Text
        {
            get
            {
                return m_title.Text;
            }
            set
            {
                m_title.Text = value;
            }
        }

        /// <summary>
        /// Cache for the Style wrapper, left null until Style is first read.
        /// </summary>
        Style l_style = null;

        /// <summary>
        /// Gets the object style.  A object's style usually inherits from its parent object 
        /// </summary>
        [C1Description("Gets the object style.  A object's style usually inherits from its parent object ")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Style Style
        {
            get
            {
                // The wrapper is built on first read and reused afterwards. It stays bound to the
                // base style that m_title held at that moment, even if m_title is later pointed
                // elsewhere.
                if (l_style == null)
                    l_style = Style.newStyleFromBaseStyle(m_title.Style);
                return l_style;
            }
        }
        public bool ShouldSerializeStyle()
        {
            // The style is persisted only when the base style reports its own specialized
            // settings, so a purely inherited style writes nothing.
            return m_title.Style.isSpecialized();
        }
        public void ResetStyle()
        {
            // Clears the specialization on the existing base style instead of replacing it, so the
            // cached l_style wrapper remains bound to the same object.
            m_title.Style.clearSpecialization();
        }

        /// <summary>
        /// Gets or sets the object visibility
        /// </summary>
        [C1Description("Gets or sets the object visibility")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [XmlAttribute]
        [DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return m_title.Visible;
            }
            set
            {
                m_title.Visible = value;
            }
        }
    }

    /// <summary>
    /// Public face of a ChartLegend, with the same forwarding and -1 conventions as Title. It adds
    /// hit-testing between client coordinates and legend entries, plus orientation.
    /// </summary>
    [TypeConverter(typeof(c1ChartTypeConverter))]
    public class Legend
    {
        /// <summary>
        /// The wrapped base legend. Every member reads or writes through it, so it must not be null
        /// once any of them is used.
        /// </summary>
        internal ChartLegend m_legend;

        internal Legend()
        {
            m_legend = new ChartLegend(null, null);
        }

        internal Legend(ChartLegend legend)
        {
            m_legend = legend;
        }

        /// <summary>
        /// Null in gives null out. Otherwise a new wrapper is created on each call around the given
        /// legend, so wrappers made from the same legend share its state.
        /// </summary>
        internal static Legend newLegendFromChartLegend(ChartLegend legend)
        {
            if (legend == null)
                return null;
            return new Legend(legend);
        }

        /// <summary>
        /// Hit test forwarded to the base legend. GroupIndex and SeriesIndex are ref parameters
        /// passed straight through, so the caller's variables receive whatever the base method
        /// writes. The bool result is returned as is.
        /// </summary>
        public bool SeriesFromCoord(int XCoord, int YCoord, ref int GroupIndex, ref int SeriesIndex)
        {
            return m_legend.SeriesFromCoord(XCoord, YCoord, ref GroupIndex, ref SeriesIndex);
        }

        /// <summary>
        /// Reverse of SeriesFromCoord: maps a group and series index pair to the rectangle the base
        /// legend reports for that entry.
        /// </summary>
        public Rectangle RectFromSeries(int GroupIndex, int SeriesIndex)
        {
            return m_legend.RectFromSeries(GroupIndex, SeriesIndex);
        }

        /// <summary>
        /// Gets or sets the general positioning of the legend
        /// </summary>
        [C1Description("Gets or sets the general positioning of the legend")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [XmlAttribute]
        public CompassEnum Compass
        {
            get
            {
                // Relies on matching numeric values between the public and base CompassEnum, as in
                // Title.
                return (CompassEnum)m_legend.Compass;
            }
            set
            {
                m_legend.Compass = (C1.Win.C1ChartBase.CompassEnum)value;
            }
        }

        /// <summary>
        /// Gets or sets the location of the legend in chart control client coordinates.  Modifying this value will change LocationDefault
        /// </summary>
        [C1Description("Gets or sets the location of the legend in chart control client coordinates.  Modifying this value will change LocationDefault")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Point Location
        {
            get
            {
                // Parts of LocationDefault that are not -1 win, and -1 parts come from the live
                // Location. Example: LocationDefault (30, -1) with live Location (5, 70) gives
                // (30, 70).
                int x = m_legend.LocationDefault.X;
                int y = m_legend.LocationDefault.Y;
                if (x != -1 || y != -1)
                {
                    if (x == -1)
                        x = m_legend.Location.X;
                    if (y == -1)
                        y = m_legend.Location.Y;
                    return new Point(x, y);
                }

                return m_legend.Location;
            }
            set
            {
                // Writes only the base Location. The getter still prefers any LocationDefault part
                // that is not -1.
                m_legend.Location = value;
            }
        }
        public bool ShouldSerializeLocation()
        {
            return ShouldSerializeLocationDefault();
        }
        public void ResetLocation()
        {
            // Writes (-1, -1) to the live Location only. LocationDefault is left as it was.
            m_legend.Location = new Point(-1, -1);
        }

        /// <summary>
        /// Gets or sets the size of the legend in chart control client coordinates.  Modifying this value will change SizeDefault.
        /// </summary>
        [C1Description("Gets or sets the size of the legend in chart control client coordinates.  Modifying this value will change SizeDefault.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Size Size
        {
            get
            {
                // Same merge as Location. Example: SizeDefault (-1, 90) with live Size (120, 40)
                // gives (120, 90).
                int width = m_legend.SizeDefault.Width;
                int height = m_legend.SizeDefault.Height;
                if (width != -1 || height != -1)
                {
                    if (width == -1)
                        width = m_legend.Size.Width;
                    if (height == -1)
                        height = m_legend.Size.Height;
                    return new Size(width, height);
                }
                return m_legend.Size;
            }
            set
            {
                m_legend.Size = value;
            }
        }
        public bool ShouldSerializeSize()
        {
            return ShouldSerializeSizeDefault();
        }
        public void ResetSize()
        {
            // Clears only the live Size. SizeDefault is cleared separately by ResetSizeDefault.
            m_legend.Size = new Size(-1, -1);
        }

        /// <summary>
        /// Gets or sets the default location of the legend.  Negative values will allow autopositioning.
        /// </summary>
        [C1Description("Gets or sets the default location of the legend.  Negative values will allow autopositioning.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [XmlAttribute]
        public Point LocationDefault
        {
            get
            {
                return m_legend.LocationDefault;
            }
            set
            {
                m_legend.LocationDefault = value;
            }
        }
        public bool ShouldSerializeLocationDefault()
        {
            // True when either coordinate is anything other than exactly -1. Only (-1, -1) counts
            // as unset.
            if (m_legend.LocationDefault.X != -1)
                return true;
            if (m_legend.LocationDefault.Y != -1)
                return true;
            return false;
        }
        public void ResetLocationDefault()
        {
            m_legend.LocationDefault = new Point(-1, -1);
        }

        /// <summary>
        /// Gets or sets the default size of the legend.  Negative values will allow autopositioning.
        /// </summary>
        [C1Description("Gets or sets the default size of the legend.  Negative values will allow autopositioning.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [XmlAttribute]
        public Size SizeDefault
        {
            get
            {
                return m_legend.SizeDefault;
            }
            set
            {
                m_legend.SizeDefault = value;
            }
        }
        public bool ShouldSerializeSizeDefault()
        {
            // True when either dimension differs from -1, so (80, -1) is persisted.
            if (m_legend.SizeDefault.Width != -1)
                return true;
            if (m_legend.SizeDefault.Height != -1)
                return true;
            return false;
        }
        public void ResetSizeDefault()
        {
            m_legend.SizeDefault = new Size(-1, -1);
        }

        /// <summary>
        /// Gets or sets the primary text of the legend
        /// </summary>
        [C1Description("Gets or sets the primary text of the legend")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [XmlAttribute]
        public string Text
        {
            get
            {
                return m_legend.Text;
            }
            set
            {
                m_legend.Text = value;
            }
        }

        Style l_style = null;

        /// <summary>
        /// Gets the legend style. The legend style inherits from the C1Chart style
        /// </summary>
        [C1Description("Gets the legend style. The legend style inherits from the C1Chart style")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Style Style
        {
            get
            {
                // Built lazily on first read and reused afterwards, bound to the base legend style
                // present at that time.
                if (l_style == null)
                    l_style = Style.newStyleFromBaseStyle(m_legend.Style);
                return l_style;
            }
        }
        public bool ShouldSerializeStyle()
        {
            // Persists the legend style only when it holds specialized settings of its own rather
            // than just inherited ones.
            return m_legend.Style.isSpecialized();
        }
        public void ResetStyle()
        {
            // Clears the specialization in place, so the cached l_style wrapper stays valid.
            m_legend.Style.clearSpecialization();
        }

        /// <summary>
        /// Gets or sets the legend visibility
        /// </summary>
        [C1Description("Gets or sets the legend visibility")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [XmlAttribute]
        public bool Visible
        {
            get
            {
                return m_legend.Visible;
            }
            set
            {
                m_legend.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets the legend orientation
        /// </summary>
        [C1Description("Gets or sets the legend orientation")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [XmlAttribute]
        public LegendOrientationEnum Orientation
        {
            get
            {
                // Cast between the public and base LegendOrientationEnum. This depends on both
                // enums keeping the same numeric values for each orientation.
                return (LegendOrientationEnum)m_legend.Orientation;
            }
            set
            {
                m_legend.Orientation = (C1.Win.C1ChartBase.LegendOrientationEnum)value;
            }
        }
    }
}
