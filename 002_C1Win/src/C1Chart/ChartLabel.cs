/*
 * Positions and draws a single chart label. AttachMethod selects how the anchor point is found:
 * fixed client coordinates, data coordinates converted through the plot cache of the chart group
 * named by GroupIndex, the pixel position of a data point given by series and point index, or that
 * position combined with a Y data value. AutoPosition resolves the anchor, sizes the label, aligns
 * and shifts it in the Compass direction by Offset pixels, and records both ends of an optional
 * connector line. Draw runs AutoPosition on every paint and draws nothing when it could not
 * resolve a location. Setters call NotifyChanges so the chart repaints, and the attach data shares
 * this label's chart as its owner.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Xml.Serialization;
using C1.Win.C1ChartBase;
namespace C1.Win.C1Chart {
    [TypeConverter(typeof(C1.Win.C1ChartBase.c1ChartTypeConverter))] 
    internal class ChartLabel : baseChartRect, IDisposable {
        private AttachMethodEnum m_attachMethod;
        private bool m_connected;
        private int m_offset;
        internal string m_name = null;
    
        private void initLabel() {
            m_regionCode = 10;
        }
    
        /// <summary>
        /// Replaced wholesale by the AttachMethodData setter; each replacement must be given this
        /// label's owner again, or edits made to the new object would no longer invalidate the
        /// chart.
        /// </summary>
        private AttachMethodData m_attachData = new AttachMethodData();
        /// <summary>
        /// Start and end of the connector line. Both are reset to nopoint at the start of every
        /// AutoPosition and are only given real values when Offset is non-zero.
        /// </summary>
        private Point[] m_pointConnect = { PointD.nopoint, PointD.nopoint };
        /// <summary>
        /// Set to false when AutoPosition cannot resolve a location; Draw then skips both the label
        /// and its connector.
        /// </summary>
        private bool m_valid = true;
        private LabelCompassEnum m_lcompass = LabelCompassEnum.East;
        /// <summary>
        /// Style name kept for XML; createNewChartLabel passes it to the parent style so the new
        /// label's style is derived by that name.
        /// </summary>
        private string m_styleName = String.Empty;  // used in xml
       
        /// <summary>
        /// Leaves the label with no style and no owner; edits to the attach data do not repaint
        /// anything until _chart is assigned.
        /// </summary>
        public ChartLabel() : base(null) {
            initLabel();
        }
    
        internal ChartLabel(baseChartStyle c1Style, C1Chart chart) : base(c1Style,chart) {
            initLabel();
            m_attachData.setOwner(m_owner);
        }
        internal ChartLabel createNewChartLabel( C1Chart chart, baseChartStyle parentStyle ) {
            baseChartStyle newStyle = parentStyle.createNewStyleFromName( m_styleName );
            return new ChartLabel( newStyle, chart );
        }
    
        /// <summary>
        /// The attach data is copied value by value into this label's own AttachMethodData, so it
        /// keeps pointing at this label's owner rather than at the other label's chart.
        /// </summary>
        internal void fromOther( ChartLabel other ) {
            base.fromOther( other );
            m_attachMethod = other.m_attachMethod;
            m_attachData.fromOther( other.m_attachData );
            m_connected = other.m_connected;
            m_offset = other.m_offset;
            m_pointConnect = other.m_pointConnect;
            m_valid = other.m_valid;
            m_lcompass = other.m_lcompass;
            m_name = other.m_name;
            m_styleName = other.m_styleName;
        }
    
        /// <summary>
        /// An explicitly set name wins; otherwise, once the label has both an owner and a style,
        /// the style's own name is used; failing both, the result is an empty string, never null.
        /// </summary>
        internal string StyleName {
            get {
                string name = String.Empty;
                if( m_styleName != null && m_styleName != String.Empty ) {
                    name = m_styleName;
                } else if( m_owner != null && m_ChartStyle != null ) {
                    name = m_ChartStyle.getStyleName();
                }
                return name;
            }
            set {
                m_styleName = value;
            }
        }
    
        /// <summary>
        /// Assigning the chart also rebinds the attach data's owner, so later edits to GroupIndex,
        /// X and the rest invalidate the new chart.
        /// </summary>
        internal C1Chart _chart {
            get { return (C1Chart)m_owner; }
            set { 
                m_owner = value; 
                m_attachData.setOwner(m_owner);
            }
        }
    
        /// <summary>
        /// Returns the plot cache of the group named by GroupIndex, or null when that index is out
        /// of range. For example, the default GroupIndex of -1 gives null, as does GroupIndex 2 on
        /// a chart with two groups.
        /// </summary>
        internal iPlotCache mCache {
            get {
                int g = m_attachData.GroupIndex;
                if( g >= 0 && g < _chart.ChartGroups.Count ) {
                    return _chart.ChartGroups[g]._plotCache;
                }
                return null;
            }
        }
    
        internal Point nopoint {
            get { return PointD.nopoint; }
        }
        internal PointF nopointf {
            get { return PointD.nopointf; }
        }
        internal bool isPoint( Point p ) {
            return PointD.isPoint( p );
        }
        internal bool isPoint( PointF pf ) {
            return PointD.isPoint( pf );
        }
    
        /// <summary>
        /// Removes the style from its context and drops it; Style returns null afterwards.
        /// </summary>
        public void Dispose() {
            if( m_ChartStyle != null ) {
                m_ChartStyle.RemoveFromContext();
                m_ChartStyle = null;
            }
        }
    
        /// <summary>
        /// With no explicit name, the label's text is used, and when the text is empty as well,
        /// ToString().
        /// </summary>
        public string Name {
            get {
                if( m_name == null ) {
                    if( m_text == null || m_text.Equals(string.Empty) ) {
                        return this.ToString();
                    } else {
                        return m_text;
                    }
                } else {
                    return m_name;
                }
            }
            // Assigning the current name again skips the uniqueness check, so a label can be given
            // its own name without an exception.
            set {
                if( string.Equals( m_name, value ) == false ) {
                    if( IsValidName( value ) == false ) {
                        throw new ArgumentException("Labels must have unique names.");
                    }
                    m_name = value;
                }
            }
        }
    
        internal bool IsValidName() {
            return ( m_name == null || IsValidName( m_name ) );
        }
    
        /// <summary>
        /// Null, empty and the full class name pass at once. While the chart's m_bag holds data,
        /// every name passes, so duplicates are not rejected during that time. Otherwise the name
        /// is compared with every label in the chart's collection, and a label whose Name falls
        /// back to its text counts under that text.
        /// </summary>
        internal bool IsValidName( string name ) {
            if( name == null || name.Length == 0 || name.Equals("C1.Win.C1Chart.ChartLabel") ) {
                return true;
            }
    
            //this is being loaded from a blob
            if( _chart != null && _chart.m_bag != null && _chart.m_bag.Data != null && _chart.m_bag.Data.Length > 0 ) {
                return true;
            }
    
            if( _chart != null && _chart.ChartLabels != null && _chart.ChartLabels.LabelsCollection != null ) {
                foreach( Label existingLabel in _chart.ChartLabels.LabelsCollection ) {
                    if( string.Equals(existingLabel.Name, name) ) {
                        return false;
                    }
                }
            }
            return true;
        }
    
        /// <summary>
        /// An equal value is ignored. Any other value is adopted as the same object rather than
        /// copied, so later edits the caller makes to it affect this label too.
        /// </summary>
        public AttachMethodData AttachMethodData {
            get {
                return m_attachData;
            }
            set {
                if( !m_attachData.isEqual( value ) ) {
                    m_attachData = value;
                    m_attachData.setOwner(m_owner);
                    NotifyChanges();
                }
            }
        }
    
        public AttachMethodEnum AttachMethod {
            get {
                return m_attachMethod;
            }
            set {
                if( value != m_attachMethod ) {
                    m_attachMethod = value;
                    NotifyChanges();
                }
            }
        }
        /// <summary>
        /// Unlike AttachMethod, this setter and the ones below notify even when the value is
        /// unchanged.
        /// </summary>
        public bool Connected {
            get {
                return m_connected;
            }
            set {
                m_connected = value;
                NotifyChanges();
            }
        }
        public int Offset {
            get {
                return m_offset;
            }
            set {
                m_offset = value;
                NotifyChanges();
            }
        }
        public LabelCompassEnum Compass {
            get {
                return m_lcompass;
            }
            set {
                m_lcompass = value;
                NotifyChanges();
            }
        }
    
        public C1.Win.C1ChartBase.baseChartStyle Style {
            get {
                return m_ChartStyle;
            }
        }
    
        /// <summary>
        /// Must run before drawing because every location is derived from the current plot cache
        /// and data; the results are left in m_location, m_size and m_pointConnect.
        /// </summary>
        public override void AutoPosition( Graphics g, Rectangle rc ) {
            // Clearing both ends first means a label that ends up invalid, or that has a zero
            // Offset, carries no stale connector from an earlier paint.
            m_pointConnect[0] = m_pointConnect[1] = nopoint;
            // Coordinate is the only method that needs no plot cache. Any other method, the
            // default branch included, is marked invalid when GroupIndex names no existing group.
            if( mCache == null && m_attachMethod != AttachMethodEnum.Coordinate ) {
                // Without a plot cache there is not enough state info to position the label.
                m_valid = false;
                return;
            }
            m_valid = true;
            switch( m_attachMethod ) {
                case AttachMethodEnum.Coordinate:
                    // X and Y are taken as client pixel coordinates and used directly as the
                    // anchor.
                    m_location = (new PointD(m_attachData.X,m_attachData.Y)).ToPoint();
                    if( m_offset != 0 ) {
                        // With a non-zero offset both connector ends start at the anchor; only the
                        // end point is moved by the offset at the bottom of this method.
                        m_pointConnect[0] = m_pointConnect[1] = m_location;
                    }
                    break;
                case AttachMethodEnum.DataCoordinate:
                    // The plot cache converts the data values to client pixels; a result that is
                    // not a valid point leaves the label invalid at Point.Empty.
                    Point dc = mCache.getCoordFromDataCoord( m_attachData.X, m_attachData.Y );
                    if( ! isPoint( dc ) ) {
                        m_location = Point.Empty;
                        m_valid = false;
                        return;
                    }
                    m_location = dc;
                    if( m_offset != 0 ) {
                        m_pointConnect[0] = m_pointConnect[1] = m_location;
                    }
                    break;
                case AttachMethodEnum.DataIndex:
                    Point pos = nopoint;
                    // Any exception from the lookup is swallowed, so pos stays nopoint and the
                    // label is marked invalid instead of the paint failing.
                    try {
                        pos = mCache.getChartDataPointPosition( m_attachData.SeriesIndex, m_attachData.PointIndex );
                    } catch( Exception ) {
                    }
                    if( ! isPoint( pos ) ) {
                        m_location = Point.Empty;
                        m_valid = false;
                        return;
                    }
                    m_location = pos;
                    if( m_offset != 0 ) {
                        m_pointConnect[0] = m_pointConnect[1] = m_location;
                    }
                    break;
                // Combines the pixel position of the data point named by series and point index
                // with the Y data value from the attach data.
                case AttachMethodEnum.DataIndexY:
                    Point ppos = nopoint;
                    try {
                        ppos = mCache.getChartDataPointPosition( m_attachData.SeriesIndex, m_attachData.PointIndex );
                    } catch( Exception ) {
                    }
                    if( ! isPoint( ppos ) ) {
                        m_location = Point.Empty;
                        m_valid = false;
                        return;
                    }
                    PointF pd = nopointf;
                    // On a circular X axis the point's own data X is paired with the attach Y
                    // before conversion. Otherwise the X passed is the fixed value 1, and the
                    // pixel coordinate it produces is replaced below by the data point's position.
                    if( _chart._chartarea.AxisX._isCircular ) {
                        PointD pos1 = mCache.getChartDataPoint(m_attachData.SeriesIndex, m_attachData.PointIndex);
                        if (! PointD.isPoint(pos1))
                        {
                            m_location = Point.Empty;
                            m_valid = false;
                            return;
                        }
                        pd = asPointF( mCache.getCoordFromDataCoord( pos1.X, m_attachData.Y ) );

                    } else {
                        pd = asPointF( mCache.getCoordFromDataCoord( 1, m_attachData.Y ) );
                    }
                    if( ! isPoint( pd ) ) {
                        m_location = Point.Empty;
                        m_valid = false;
                        return;
                    }
                    // On a Cartesian axis the coordinate along the value axis is kept from the
                    // converted Y, and the other coordinate is taken from the data point's pixel
                    // position. With Inverted, the roles of X and Y swap, so Y is replaced instead
                    // of X.
                    if( _chart._chartarea.AxisX._isCartesian ) {
                        ChartPlot plot = _chart._chartarea._plotarea;
                        // GroupIndex is in range here, because mCache returned a cache above and
                        // mCache only does so for a valid index.
                        ChartGroup group = _chart.ChartGroups[m_attachData.GroupIndex];
                        if( plot.m_view3d.Is3D && group.Use3D == false && m_attachData.GroupIndex != 0 ) {
                            // add in 3D delta for group index 1..n
                            if( _chart._chartarea.Inverted ) {
                                pd.Y = ppos.Y;
                                pd.X += plot.m_view3d.DeltaX;
                            } else {
                                pd.X = ppos.X;
                                pd.Y += plot.m_view3d.DeltaY;
                            }
    
                        } else {
                            if( _chart._chartarea.Inverted ) {
                                pd.Y = ppos.Y;
                            } else {                        
                                pd.X = ppos.X;
                            }
                        }
                    }
    
                    m_location.X = CFTools.Round( pd.X );
                    m_location.Y = CFTools.Round( pd.Y );
                    if( m_offset != 0 ) {
                        m_pointConnect[0] = m_pointConnect[1] = m_location;
                    }
                    break;
                default:
                    m_location = m_locationDefault;
                    break;
            }
            // A width or height of -1 in the default size means the label is measured from its
            // content.
            m_size = m_sizeDefault;
            if( m_size.Height == -1 || m_size.Width == -1 ) {
                m_size = GetContentSize( g, m_size );
            }
            PointF offsets = PointF.Empty;
            // Yields a unit direction in client coordinates, where Y grows downward, so North is
            // (0, -1). The diagonals use sqrt(2)/2, about 0.707, so that the vector still has
            // length 1.
            switch( m_lcompass ) {
                case LabelCompassEnum.Orthogonal:
                    PointD v = PointD.Empty;
                    // With no plot cache, which at this point means Coordinate attachment, the
                    // direction is computed from the attach X/Y relative to the centre of the plot
                    // area.
                    if( mCache != null ) {
                        v = mCache.getUnitOrthogonalOffsets( m_attachData.SeriesIndex, m_attachData.PointIndex );
                    } else {
                        ChartPlot plot = _chart.ChartArea.PlotArea._plotarea;
                        v = noCache.getUnitOffsets(m_attachData.X, m_attachData.Y, (plot._left+plot._right)/2, (plot._top+plot._bottom)/2 );
                    }
                    // If no direction is available, offsets stays (0, 0), which centres the label
                    // on its anchor and applies no shift.
                    if( PointD.isPoint(v) ) {
                        offsets = v.ToPointF();
                    }
                    break;
                case LabelCompassEnum.Radial:
                    PointD r = PointD.Empty;
                    if( mCache != null ) {
                        r = mCache.getUnitRadialOffsets( m_attachData.SeriesIndex, m_attachData.PointIndex );
                    } else {
                        ChartPlot plot = _chart.ChartArea.PlotArea._plotarea;
                        r = noCache.getUnitOffsets(m_attachData.X, m_attachData.Y, (plot._left+plot._right)/2, (plot._top+plot._bottom)/2 );
                    }
                    if( PointD.isPoint(r) ) {
                        offsets = r.ToPointF();
                    }
                    break;
                case LabelCompassEnum.North:
                    offsets.X = 0;
                    offsets.Y = -1;
                    break;
                case LabelCompassEnum.NorthEast:
                    offsets.X = (float) ( Math.Sqrt( 2.0 ) / 2.0 );
                    offsets.Y = (float) -( Math.Sqrt( 2.0 ) / 2.0 );
                    break;
                case LabelCompassEnum.East:
                    offsets.X = 1;
                    offsets.Y = 0;
                    break;
                case LabelCompassEnum.SouthEast:
                    offsets.X = (float) ( Math.Sqrt( 2.0 ) / 2.0 );
                    offsets.Y = (float) ( Math.Sqrt( 2.0 ) / 2.0 );
                    break;
                case LabelCompassEnum.South:
                    offsets.X = 0;
                    offsets.Y = 1;
                    break;
                case LabelCompassEnum.SouthWest:
                    offsets.X = (float) -( Math.Sqrt( 2.0 ) / 2.0 );
                    offsets.Y = (float) ( Math.Sqrt( 2.0 ) / 2.0 );
                    break;
                case LabelCompassEnum.West:
                    offsets.X = -1;
                    offsets.Y = 0;
                    break;
                case LabelCompassEnum.NorthWest:
                    offsets.X = (float) -( Math.Sqrt( 2.0 ) / 2.0 );
                    offsets.Y = (float) -( Math.Sqrt( 2.0 ) / 2.0 );
                    break;
            }
            // Rounding turns the direction into an alignment. For NorthEast, 0.707 rounds to 1 and
            // -0.707 to -1, so a corner of the label, rather than the middle of an edge, sits at
            // the anchor. A negative Offset flips both values because the label is then placed on
            // the opposite side.
            int x = (int) Math.Round( offsets.X );
            int y = (int) Math.Round( offsets.Y );
            if( m_offset < 0 ) {
                x *= -1;
                y *= -1;
            }
    
            // -1 puts the label's right edge at the anchor, 0 centres it on the anchor, and 1
            // keeps its left edge there; the switch on y below treats the bottom, the middle and
            // the top the same way.
            switch( x ) {
                case -1:
                    m_location.X -= m_size.Width;
                    break;
                case 0:
                    m_location.X -= m_size.Width / 2;
                    break;
                case 1:
                    break;
            }
            switch( y ) {
                case -1:
                    m_location.Y -= m_size.Height;
                    break;
                case 0:
                    m_location.Y -= m_size.Height / 2;
                    break;
                case 1:
                    break;
            }
            // The label and the connector's end point are then moved along the direction by Offset
            // pixels. For example, with East and Offset 10, x is 1 and y is 0, so the label is
            // centred vertically with its left edge on the anchor and then moved 10 px right, and
            // the connector runs from the anchor to the middle of its left edge. With Offset -10,
            // x flips to -1, so the right edge sits on the anchor and the label moves 10 px left.
            int t;
            t = asInt( offsets.X * m_offset );
            m_location.X += t;
            m_pointConnect[1].X += t;
            t = asInt( offsets.Y * m_offset );
            m_location.Y += t;
            m_pointConnect[1].Y += t;
        }
    
        /// <summary>
        /// Position is recomputed from the current data on every draw. The connector is drawn in
        /// the style's ForeColor only when Connected is set, Offset is non-zero and both ends lie
        /// inside r, and the pen is disposed right after use.
        /// </summary>
        public override void Draw( Graphics g, Rectangle r ) {
            AutoPosition( g, r );
            if( m_valid ) {
                base.Draw(g,r);
                if( m_connected && m_offset != 0 && 
                    ! m_pointConnect.Equals( Point.Empty ) &&
                    r.Contains( m_pointConnect[0].X, m_pointConnect[0].Y ) &&
                    r.Contains( m_pointConnect[1].X, m_pointConnect[1].Y ) ) {
                    Pen p = new Pen( this.Style.ForeColor );
                    CFGraphics.DrawLine( g, p, m_pointConnect[0], m_pointConnect[1] );
                    p.Dispose();
                }
            }
        }
    }
}
