/*
 * Public face of a chart label: every property forwards to an inner ChartLabel, so change
 * notification, name uniqueness checks and positioning all happen there. The public constructor
 * wraps a new, unowned ChartLabel, while the internal one wraps a label the chart already holds.
 * Style is wrapped in a public Style object on first use and then cached. ShouldSerializeStyle and
 * ResetStyle follow the .NET designer's ShouldSerialize/Reset naming pattern for the Style
 * property, so the designer persists the style only when it has settings of its own and can clear
 * them again.
 */
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Xml.Serialization;
using C1.Win.C1ChartBase;
namespace C1.Win.C1Chart {
    [TypeConverter(typeof(C1.Win.C1ChartBase.c1ChartTypeConverter))]
    public class Label {
    
        private ChartLabel m_label = null;
        /// <summary>
        /// Built from the inner label's style on the first read of Style and reused after that.
        /// </summary>
        private Style l_style = null; // wrapper for m_label.Style
    
        public Label() {
            m_label = new ChartLabel();
        }
        internal Label( ChartLabel label ) {
            m_label = label;
        }
        internal ChartLabel _label {
            get {
                return m_label;
            }
        }
    
        /// <summary>
        /// Forwards to ChartLabel.Dispose, which detaches and drops the label's style.
        /// </summary>
        public void Dispose() {
            if( m_label != null ) {
                m_label.Dispose();
            }
        }
        internal void NotifyChanges() {
            if( m_label != null ) {
                m_label.NotifyChanges();
            }
        }
    
        [
            C1.Util.Localization.C1Description("Gets or sets the attachment data for the label"),
            RefreshProperties(RefreshProperties.Repaint)
        ]
        public AttachMethodData AttachMethodData {
            get {
                return m_label.AttachMethodData;
            }
            set {
                m_label.AttachMethodData = value;
            }
        }
        [
            C1.Util.Localization.C1Description("Gets or sets the label attachment method"),
            XmlAttribute,
            RefreshProperties(RefreshProperties.Repaint)
        ]
        public AttachMethodEnum AttachMethod {
            get {
                return m_label.AttachMethod;
            }
            set {
                m_label.AttachMethod = value;
            }
        }
        [
            C1.Util.Localization.C1Description("Gets or sets whether a connecting line is drawn to an associated data point"),
            XmlAttribute,
            RefreshProperties(RefreshProperties.Repaint)
        ]
        public bool Connected {
            get {
                return m_label.Connected;
            }
            set {
                m_label.Connected = value;
            }
        }
        [
            C1.Util.Localization.C1Description("Gets or sets the offset distance from an associated data point"),
            XmlAttribute,
            RefreshProperties(RefreshProperties.Repaint)
        ]
        public int Offset {
            get {
                return m_label.Offset;
            }
            set {
                m_label.Offset = value;
            }
        }
        [
            C1.Util.Localization.C1Description("Gets or sets the position of the label relative it's specified location"),
            XmlAttribute,
            RefreshProperties(RefreshProperties.Repaint)
        ]
        public LabelCompassEnum Compass {
            get {
                return m_label.Compass;
            }
            set {
                m_label.Compass = value;
            }
        }
    
        internal C1.Win.C1ChartBase.baseChartStyle _style {
            get {
                return m_label.Style;
            }
        }
    
        [
            C1.Util.Localization.C1Description("Gets the Style object of the label.  Inherits from the ChartLabels.DefaultLabelStyle property"),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            RefreshProperties(RefreshProperties.Repaint)
        ]
        public Style Style {
            // The first read wraps whatever style the inner label holds at that moment; later
            // reads return the same wrapper.
            get {
                if( l_style == null ) {
                    l_style = Style.newStyleFromBaseStyle( m_label.Style );
                }
                return l_style;
            }
        }
    
        /// <summary>
        /// The style is written by the designer only when isSpecialized reports true for the
        /// underlying base style.
        /// </summary>
        public bool ShouldSerializeStyle() {
            return this.Style._style.isSpecialized();
        }
        /// <summary>
        /// Specializations are cleared between StartBatchUpdate and EndBatchUpdate when the label
        /// belongs to a chart, so the chart gets the change as one batch; an unowned label clears
        /// them directly.
        /// </summary>
        public void ResetStyle() {
            if( _label._chart != null ) {
                _label._chart.StartBatchUpdate();
            }
            this.Style._style.clearSpecialization();
            if( _label._chart != null ) {
                _label._chart.EndBatchUpdate();
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal string StyleName {
            get {
                return m_label.StyleName;
            }
            set {
                m_label.StyleName = value;
            }
        }
    
        [
            C1.Util.Localization.C1Description("Gets the location of the label in chart control client coordinates."),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            XmlAttribute,
            RefreshProperties(RefreshProperties.Repaint)
        ]
        public Point Location {
            get {
                return m_label.Location;
            }
        }
        [
            C1.Util.Localization.C1Description("Gets or sets the size of the label in chart control client coordinates.  Modifying this value will change SizeDefault."),
            XmlAttribute,
            RefreshProperties(RefreshProperties.Repaint),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public Size Size {
            get {
                return m_label.Size;
            }
        }
    
        [
            C1.Util.Localization.C1Description("Get or sets the text of the label."),
            RefreshProperties(RefreshProperties.Repaint)
        ]
        public string Text {
            get { return m_label.Text; }
            set { m_label.Text = value; }
        }
        [
            C1.Util.Localization.C1Description("Gets or sets the label name"),
            RefreshProperties(RefreshProperties.Repaint)
        ]
        public string Name {
            // Returns null when there is no inner label instead of throwing; otherwise the name
            // falls back to the text or ToString() as ChartLabel decides.
            get { 
                if( m_label == null ) {
                    return null;
                } else {
                    return m_label.Name;
                }
    
            }
            // Forwards the assignment; a name already used by another label of the same chart
            // raises ArgumentException, unless the chart's m_bag is holding data.
            set { m_label.Name = value; }
        }
    
        [
            C1.Util.Localization.C1Description("Gets or sets the label visibility"),
            XmlAttribute,
            RefreshProperties(RefreshProperties.Repaint)
        ]
        public bool Visible {
            get {
                return m_label.Visible;
            }
            set {
                m_label.Visible = value;
            }
        }
    
    }
}
