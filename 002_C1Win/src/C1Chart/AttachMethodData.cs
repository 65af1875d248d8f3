/*
 * Holds the parameters that tie a chart label to a position: group, series and point indices for
 * index-based attachment, and X/Y values for coordinate-based attachment. Every setter stores its
 * value and then calls NotifyChanges, which asks the owning chart rectangle to invalidate so the
 * chart repaints. An instance made by the public constructor has no owner until setOwner is
 * called, so edits made before then only change the fields. The nested converter parses text into
 * a freshly constructed instance.
 */
using System.ComponentModel;
using C1.Win.C1ChartBase;
namespace C1.Win.C1Chart {
    [TypeConverter(typeof(AttachMethodData.TypeConverter))]
    public class AttachMethodData {
        iChartRect m_owner;
    
        /// <summary>
        /// Called by every setter after the field is stored; with no owner set this does nothing,
        /// so an unowned instance can be edited freely without repainting anything.
        /// </summary>
        internal void NotifyChanges() {
            if( m_owner != null ) { 
                m_owner.Invalidate();
            }
        }
    
        /// <summary>
        /// -1 marks an index that has not been chosen; ChartLabel.mCache treats any negative group
        /// index as having no plot cache, so a label left at this default cannot use data-based
        /// attachment.
        /// </summary>
        private int m_group = -1;
        private int m_series = -1;
        private int m_index = -1;
        private double m_X = -1;
        private double m_Y = -1;
    
        public AttachMethodData() {
        }
        internal AttachMethodData(iChartRect owner) {
            m_owner = owner;
        }
    
        internal void setOwner(iChartRect owner) {
            m_owner = owner;
        }
        
        /// <summary>
        /// Copies only the five values; the owner of this instance is left unchanged, so copying
        /// data from another label does not redirect this label's invalidation to the other chart.
        /// </summary>
        internal void fromOther( AttachMethodData other ) {
            m_group = other.m_group;
            m_series = other.m_series;
            m_index = other.m_index;
            m_X = other.m_X;
            m_Y = other.m_Y;
        }
    
        [
            C1.Util.Localization.C1Description("Gets or sets the group index of the data point to attach a label when the label specifies DataIndex attachment"),
            RefreshProperties(RefreshProperties.Repaint)
        ]
        public int GroupIndex {
            get {
                return m_group;
            }
            set {
                m_group = value;
                NotifyChanges();
            }
        }
        [
            C1.Util.Localization.C1Description("Gets or sets the series index of the data point to attach a label when the label specifies DataIndex attachment"),
            RefreshProperties(RefreshProperties.Repaint)
        ]
        public int SeriesIndex {
            get {
                return m_series;
            }
            set {
                m_series = value;
                NotifyChanges();
            }
        }
        [
            C1.Util.Localization.C1Description("Gets or sets the point index of the data point to attach a label when the label specifies DataIndex attachment"),
            RefreshProperties(RefreshProperties.Repaint)
        ]
        public int PointIndex {
            get {
                return m_index;
            }
            set {
                m_index = value;
                NotifyChanges();
            }
        }
        [
            C1.Util.Localization.C1Description("Gets or sets the X coordinate (data or client) when the label species Coordinate or DataCoordinate attachment"),
            RefreshProperties(RefreshProperties.Repaint)
        ]
        public double X {
            get {
                return m_X;
            }
            set {
                m_X = value;
                NotifyChanges();
            }
        }
        [
            C1.Util.Localization.C1Description("Gets or sets the Y coordinate (data or client) when the label species Coordinate or DataCoordinate attachment"),
            RefreshProperties(RefreshProperties.Repaint)
        ]
        public double Y {
            get {
                return m_Y;
            }
            set {
                m_Y = value;
                NotifyChanges();
            }
        }
    
        /// <summary>
        /// All five fields must match exactly, the doubles included, compared with ==; the owner is
        /// not compared. ChartLabel's AttachMethodData setter uses this to skip assignments that
        /// would change nothing.
        /// </summary>
        internal bool isEqual( AttachMethodData dc ) {
            return ( dc.m_X == m_X && dc.m_Y == m_Y && dc.m_index == m_index && dc.m_series == m_series && dc.m_group == m_group );
        }
    
        /// <summary>
        /// ObjFromString gives the base converter a new instance, so the values parsed from the
        /// string land on an object whose unparsed fields keep the -1 defaults and which has no
        /// owner.
        /// </summary>
        public class TypeConverter : c1ChartToStringTypeConverter {
            protected override object ObjFromString( object obj, string str ) {
                AttachMethodData newData = new AttachMethodData();
                return base.ObjFromString( newData, str );
            }
        }
    }
}
