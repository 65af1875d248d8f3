/*
 * Holds one alarm zone of a chart's plot area: a rectangle in axis data coordinates plus colors,
 * visibility and a name that must not match another zone's name in the owning plot area's
 * AlarmZones. The setters for color, visibility and extents forward to the plot area's
 * NotifyChanges so the chart can redraw, while a Name change raises no notification. Colors left
 * empty fall back to the plot area's style, or to fixed defaults before a plot area is attached.
 * The plot area link comes from the internal constructor, from _init or from the _plotarea setter,
 * and drawing code asks for a brush and pen that exist only while the zone is visible.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Permissions;

using C1.Win.C1Chart;
using C1.Win.C1ChartBase;
using C1.Util.Localization;
using System.ComponentModel.Design.Serialization;

namespace C1.Win.C1Chart
{
    /// <summary>
    /// Specifies the AlarmZone of the plot area.
    /// </summary>
    [TypeConverter(typeof(c1ChartTypeConverter))]
    public class AlarmZone
    {
        /// <summary>
        /// Class Construction
        /// </summary>
        public AlarmZone() { }
        /// <summary>
        /// Binds the zone to a plot area at construction; the public constructor leaves the link
        /// null until _init or the _plotarea setter supplies one.
        /// </summary>
        internal AlarmZone(ChartPlot plotarea) { m_plotarea = plotarea; }

        /// <summary>
        /// Copies name, colors, pattern, extents and both visibility flags from another zone, and
        /// ignores a null argument. The plot area link is not copied and no change notification is
        /// raised, so the caller decides when to redraw. The name is assigned directly and skips
        /// the uniqueness check that the Name setter applies.
        /// </summary>
        internal void fromOther(AlarmZone other)
        {
            if (other == null)
                return;
            m_name = other.m_name;
            m_backColor = other.m_backColor;
            m_foreColor = other.m_foreColor;
            m_pattern = other.m_pattern;
            m_extents = other._extents;
            m_patternVisible = other.m_patternVisible;
            m_visible = other.m_visible;
        }

        /// <summary>
        /// Attaches the plot area first, so the name check below compares against that plot area's
        /// AlarmZones. The current name is kept only if it is non-null and matches no listed name;
        /// otherwise the supplied name replaces it.
        /// </summary>
        internal void _init(ChartPlot plotarea, string name)
        {
            m_plotarea = plotarea;
            if (m_name == null || !IsValidName(m_name))
                m_name = name;
        }

        private ChartPlot m_plotarea;
    
        internal ChartPlot _plotarea
        {
            get { return m_plotarea; }
            set { m_plotarea = value; }
        }

        /// <summary>
        /// With no plot area attached this does nothing, so property changes made before attachment
        /// trigger no redraw.
        /// </summary>
        internal void NotifyChanges()
        {
            if (m_plotarea != null)
                m_plotarea.NotifyChanges();
        }

        // brush to use for drawing alarm zone:
        internal Brush _getBrush()
        {
            // Returns null while the zone is hidden, so callers must check for null. When visible,
            // each call creates a new SolidBrush from the resolved BackColor, which the caller
            // owns and should dispose.
            Brush rv = null;
            if (m_visible)
            {
                rv = new SolidBrush(BackColor);
            }
            return rv;
        }
        
        /// <summary>
        /// Same contract as _getBrush: null while hidden, otherwise a new Pen in the resolved
        /// ForeColor that the caller must dispose.
        /// </summary>
        internal Pen _getPen()
        {
            Pen rv = null;
            if (m_visible)
            {
                rv = new Pen(ForeColor);
            }
            return rv;
        }
        
        private string m_name;
        /// <summary>
        /// Gets or sets the name of the AlarmZone.  The name can be used for indexing or simple identification
        /// </summary>
        [C1Description("Gets or sets the name of the AlarmZone.  The name can be used for indexing or simple identification")]
        [XmlAttribute]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string Name
        {
            get { return m_name; }
            // Reassigning the current name returns early. Without this the uniqueness check would
            // reject the assignment whenever this zone is already in the plot area's collection.
            set { 
                if (string.Equals(m_name, value))
                    return;
                if (!IsValidName(value))
                    throw new ArgumentException(C1Localizer.GetString("Alarm zones must have unique names."));
                m_name = value; 
            }
        }

        /// <summary>
        /// A name is valid when no zone in the plot area's AlarmZones has an equal name, using a
        /// case-sensitive ordinal comparison in which two nulls count as equal. With no plot area
        /// or no collection, every name is accepted, null included.
        /// </summary>
        private bool IsValidName(string name)
        {
            if (_plotarea != null && _plotarea.AlarmZones != null)
                foreach (AlarmZone zone in _plotarea.AlarmZones)
                    if (string.Equals(zone.Name, name))
                        return false;
            return true;
        }

        /// <summary>
        /// Color.Empty marks the color as not set, which makes the getter fall back to an inherited
        /// color.
        /// </summary>
        private Color m_backColor = Color.Empty;
        
        /// <summary>
        /// Resolves an unset color to the plot area style's BackColor when a plot area is attached,
        /// and otherwise to defColor. For example, a new zone with no plot area and no BackColor
        /// set reports LightGray.
        /// </summary>
        private Color getBackColor(Color color, Color defColor)
        {
            if (color.IsEmpty)
            {
                if (m_plotarea == null)
                    color = defColor;
                else
                    color = m_plotarea.Style.BackColor;
            }
            return color;
        }
        
        /// <summary>
        /// Works like getBackColor but inherits the style's ForeColor; an unattached zone with no
        /// color set reports Black.
        /// </summary>
        private Color getForeColor(Color color, Color defColor)
        {
            if (color.IsEmpty)
            {
                if (m_plotarea == null)
                    color = defColor;
                else
                    color = m_plotarea.Style.ForeColor;
            }
            return color;
        }
        /// <summary>
        /// Gets or sets the background color of the AlarmZone.  Inherits from PlotArea
        /// </summary>
        [XmlAttribute]
        [C1Description("Gets or sets the background color of the AlarmZone.  Inherits from PlotArea")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color BackColor
        {
            get { return getBackColor(m_backColor, Color.LightGray); }
            set 
            { 
                // Assigning Color.Empty restores inheritance from the plot area style.
                m_backColor = value;
                NotifyChanges();
            }
        }

        private Color m_foreColor = Color.Empty;
        /// <summary>
        /// Gets or sets the foreground color of the AlarmZone.  Inherits from PlotArea
        /// </summary>
        [XmlAttribute]
        [C1Description("Gets or sets the foreground color of the AlarmZone.  Inherits from PlotArea")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color ForeColor
        {
            get { return getForeColor(m_foreColor, Color.Black); }
            set 
            { 
                m_foreColor = value; 
                NotifyChanges();
            }
        }

        private HatchStyle m_pattern = HatchStyle.BackwardDiagonal;

        private bool m_patternVisible;
        private bool m_visible;
        /// <summary>
        /// Gets or sets the visibility of the AlarmZone
        /// </summary>
        [DefaultValue(false)]
        [C1Description("Gets or sets the visibility of the AlarmZone")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [XmlAttribute]
        public bool Visible
        {
            get { return m_visible; }
            set 
            { 
                m_visible = value; 
                NotifyChanges();
            }
        }

        /// <summary>
        /// One RectangleD stores all four extents with non-standard meanings: X is the near X
        /// extent, Width the far X extent, Y the lower Y extent and Height the upper Y extent.
        /// Width and Height therefore hold end positions, not sizes; a zone from 2 to 5 on X has X
        /// = 2 and Width = 5.
        /// </summary>
        private RectangleD m_extents = RectangleD.Empty;
        internal RectangleD _extents 
        {
            get { return m_extents; } 
        }

        /// <summary>
        /// Gets or sets the near extent of the AlarmZone in X axis data coordinates.
        /// </summary>
        [C1Description("Gets or sets the near extent of the AlarmZone in X axis data coordinates.")]
        [XmlAttribute]
        [RefreshProperties(RefreshProperties.Repaint)]
        public double NearExtent
        {
            get { return m_extents.X; }
            set 
            { 
                // Each of the four extent properties writes one field of the stored rectangle and
                // then notifies the plot area.
                m_extents.X = value;
                NotifyChanges();
            }
        }

        /// <summary>
        /// Gets or sets the far extent of the AlarmZone in X axis data coordinates.
        /// </summary>
        [XmlAttribute]
        [C1Description("Gets or sets the far extent of the AlarmZone in X axis data coordinates.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public double FarExtent
        {
            get { return m_extents.Width; }
            set 
            { 
                m_extents.Width = value;
                NotifyChanges();
            }
        }

        /// <summary>
        /// Gets or sets the lower extent of the AlarmZone in Y axis data coordinates.
        /// </summary>
        [RefreshProperties(RefreshProperties.Repaint)]
        [XmlAttribute]
        [C1Description("Gets or sets the lower extent of the AlarmZone in Y axis data coordinates.")]
        public double LowerExtent
        {
            get { return m_extents.Y; }
            set 
            { 
                m_extents.Y = value;
                NotifyChanges();
            }
        }
        /// <summary>
        /// Gets or sets the upper extent of the AlarmZone in Y axis data coordinates.
        /// </summary>
        [C1Description("Gets or sets the upper extent of the AlarmZone in Y axis data coordinates.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [XmlAttribute]
        public double UpperExtent
        {
            get { return m_extents.Height; }
            set 
            { 
                m_extents.Height = value;
                NotifyChanges();
            }
        }

    }

}
