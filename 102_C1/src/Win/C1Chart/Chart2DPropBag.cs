/*
 * Chart2DPropBag is the XML snapshot of a 2D chart's settings. A bag built with an owner chart
 * returns the live chart's header, footer, legend, area, axes, groups, alarm zones, labels and
 * styles from its getters, so saving writes the current chart. A bag built without an owner keeps
 * those parts in private fields, which the setters fill. Loading deserializes a bag of this type,
 * and initChart then copies its fields into the owner chart piece by piece. LoadChartGroups takes
 * the same path but copies only the two chart groups.
 */
using System;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Resources;

namespace C1.Win.C1Chart
{
	[Serializable]
	internal class Chart2DPropBag : C1.Win.C1ChartBase.baseChartPropBag
	{
        /// <summary>
        /// Null in bags made with the parameterless constructor. initChart and initChartGroups
        /// dereference it, so they must run on a bag built with an owner.
        /// </summary>
        private C1Chart m_owner;

		public Chart2DPropBag( C1Chart owner)
		{
			m_owner = owner;
            // Only the style collection is created here, because StyleCollection reads
            // m_namedStyles whether or not there is an owner. Every other getter goes to the owner
            // instead of its field.
            m_namedStyles = new NamedStyleCollection(owner);
		}
		/// <summary>
		/// Creates empty containers so that setters, and initChart's direct field reads on a loaded
		/// bag, always find an object.
		/// </summary>
		public Chart2DPropBag()
		{
            m_header = new Title();
            m_footer = new Title();
            m_legend = new Legend();
            m_chartArea = new AreaSerializer();
            m_alarmZones = new AlarmZonesCollection();
            m_axes = new AxesCollectionForSerialization();
            m_groups = new ChartGroupsCollectionForSerialization();
            m_labels = new LabelsCollection();
            m_namedStyles = new NamedStyleCollection();
		}

        /// <summary>
        /// Called by both Save and Load, so writing and reading use the same serializer settings.
        /// </summary>
        public override void adjustSerializer(C1.Win.C1ChartBase.Serializer sz)
        {
            // to serialize private fields
            sz.NonPublic = true;
        }

		private string m_version = string.Empty;
		[XmlAttribute]
		public string Version	// need to serialize as an attribute
		{
			// When there is an owner, its version wins. Any exception from getVersion is
			// swallowed, and the stored value is returned instead.
			get
			{
				try
				{
					if (m_owner != null)
						return m_owner.getVersion();
				}
				catch {}

				return m_version;
			}
			set
			{
				m_version = value;
			}
		}

		[ C1.Win.C1ChartBase.DesignerSerializationVisibility(C1.Win.C1ChartBase.DesignerSerializationVisibility.Content)]
		[ C1.Win.C1ChartBase.CollectionElementType(typeof(NamedStyle))]
		public NamedStyleCollection StyleCollection
		{
			// Every read clears the collection and refills it from the current style context, so
			// entries added to it by hand are lost on the next read. There is no setter.
			get{
				m_namedStyles.SetStyles();
				return(m_namedStyles);
			}
		}

		[ C1.Win.C1ChartBase.DesignerSerializationVisibility(C1.Win.C1ChartBase.DesignerSerializationVisibility.Content)]
		[ C1.Win.C1ChartBase.CollectionElementType(typeof(ChartGroup))]
		public ChartGroupsCollectionForSerialization ChartGroupsCollection
		{
			get
			{
				// Writes the result of serialGroups() instead of the live groups collection.
				if (m_owner != null)
					return m_owner.ChartGroups.ChartGroupsCollection.serialGroups();	// simplified export of public collections
				else
					return m_groups;
			}
			set	
			{
				m_groups = value;
			}
		}
        [ C1.Win.C1ChartBase.DesignerSerializationVisibility(C1.Win.C1ChartBase.DesignerSerializationVisibility.Visible)]
		public Title Header
		{
			get
			{
				if (m_owner != null)
					return m_owner.Header;
				else
					return m_header;
			}
			set
			{
				m_header = value;
			}
		}
        [ C1.Win.C1ChartBase.DesignerSerializationVisibility(C1.Win.C1ChartBase.DesignerSerializationVisibility.Visible)]
		public Title Footer
		{
			get
			{
				if (m_owner != null)
					return m_owner.Footer;
				else
					return m_footer;
			}
			set
			{
				m_footer = value;
			}
		}
        [ C1.Win.C1ChartBase.DesignerSerializationVisibility(C1.Win.C1ChartBase.DesignerSerializationVisibility.Visible)]
		public Legend Legend
		{
			get
			{
				if (m_owner != null)
					return m_owner.Legend;
				else
					return m_legend;
			}
			set
			{
				m_legend = value;
			}
		}
        [ C1.Win.C1ChartBase.DesignerSerializationVisibility(C1.Win.C1ChartBase.DesignerSerializationVisibility.Visible)]
		public AreaSerializer ChartArea
		{
			get
			{
				// Returns the area's serialization proxy instead of the area itself.
				if (m_owner != null)
					return m_owner.ChartArea._area.areaSerialization; // use serialization proxy
				else
					return m_chartArea;
			}
			set
			{
				m_chartArea = value;
			}
		}
		[ C1.Win.C1ChartBase.DesignerSerializationVisibility (C1.Win.C1ChartBase.DesignerSerializationVisibility.Content)]
		[ C1.Win.C1ChartBase.CollectionElementType(typeof(Axis))]
		public AxesCollectionForSerialization Axes
		{
			get
			{
				if (m_owner != null)
					return m_owner.ChartArea.Axes.serialAxes();	// use serial proxy
				else
					return m_axes;
			}
			set
			{
				Axis axis = m_axes[0];
				axis = m_axes[1];
				axis = m_axes[2];
				m_axes = value;
			}
		}
		[ C1.Win.C1ChartBase.DesignerSerializationVisibility (C1.Win.C1ChartBase.DesignerSerializationVisibility.Content)]
		[ C1.Win.C1ChartBase.CollectionElementType(typeof(AlarmZone))]
		public AlarmZonesCollection AlarmZones
		{
			get
			{
				if (m_owner != null)
					return m_owner.ChartArea._area.PlotArea.AlarmZones;
				else
					return m_alarmZones;
			}
			set
			{
				m_alarmZones = value;
			}
		}
		[ C1.Win.C1ChartBase.DesignerSerializationVisibility (C1.Win.C1ChartBase.DesignerSerializationVisibility.Content)]
		[  C1.Win.C1ChartBase.CollectionElementType(typeof(Label))]
		public LabelsCollection LabelsCollection
		{
			get
			{
				if (m_owner != null)
					return m_owner.ChartLabels.LabelsCollection;
				else
					return m_labels;
			}
			set
			{
				m_labels = value;
			}
		}

		/// <summary>
		/// Returns silently if b is not a Chart2DPropBag. With reset set, the owner is reset first.
		/// Most parts are copied with fromOther into the owner's existing objects, so references to
		/// them stay valid. Entries 0, 1 and 2 of temp's axes map to AxisX, AxisY and AxisY2, and
		/// entries 0 and 1 of its groups map to the two chart groups. temp must therefore hold at
		/// least three axes and two groups.
		/// </summary>
		protected override void initChart(C1.Win.C1ChartBase.baseChartPropBag b, bool reset)
		{
			Chart2DPropBag temp = null;
			if( b is Chart2DPropBag )
				temp = (Chart2DPropBag)b;
			else
				return;

			if (reset)
				m_owner.Reset();
			m_owner.Header.m_title.fromOther(temp.m_header.m_title);
			m_owner.Footer.m_title.fromOther(temp.m_footer.m_title);
			m_owner.Legend.m_legend.fromOther(temp.m_legend.m_legend);
            // initialize directly in the Area
            m_owner.ChartArea._area.areaSerialization = temp.ChartArea;
            m_owner.ChartArea._area.PlotArea.AlarmZones.fromOther(temp.m_alarmZones);
            // copy axes in existing
            m_owner.ChartArea._area.AxisX.fromOther(temp.m_axes[0]._axis);
            m_owner.ChartArea._area.AxisY.fromOther(temp.m_axes[1]._axis);
            m_owner.ChartArea._area.AxisY2.fromOther(temp.m_axes[2]._axis);
			m_owner.ChartGroups.m_groups[0].fromOther(temp.m_groups[0]);
			m_owner.ChartGroups.m_groups[1].fromOther(temp.m_groups[1]);
			// temp's private collection is read directly, not through StyleCollection, so it is
			// not refilled before GetStyles rebuilds the styles from it. The resulting context
			// replaces the owner's.
			m_owner.StyleContext = temp.m_namedStyles.GetStyles();
			m_owner.ChartLabels.LabelsCollection.fromOther(temp.m_labels);
		}

		/// <summary>
		/// Same type check and group copy as initChart, with no reset and nothing else applied.
		/// </summary>
		protected void initChartGroups(C1.Win.C1ChartBase.baseChartPropBag b)
		{
			Chart2DPropBag temp = null;
			if( b is Chart2DPropBag )
				temp = (Chart2DPropBag)b;
			else
				return;

			m_owner.ChartGroups.m_groups[0].fromOther(temp.m_groups[0]);
			m_owner.ChartGroups.m_groups[1].fromOther(temp.m_groups[1]);
		}

		/// <summary>
		/// Null or empty text is ignored. The text is parsed as a whole bag of this runtime type,
		/// but only its chart groups are applied. Both streams are closed before the groups are
		/// copied.
		/// </summary>
		public void LoadChartGroups(string s)
		{

			if (s == null || s.Length == 0)
				return;

			MemoryStream stream=null;
			StreamWriter sw=null;
			C1.Win.C1ChartBase.baseChartPropBag temp = null;
			stream = new MemoryStream();
			sw = new StreamWriter(stream);
			sw.Write(s);
			sw.Flush();
			stream.Seek(0, SeekOrigin.Begin);

			C1.Win.C1ChartBase.Serializer ss = new C1.Win.C1ChartBase.Serializer();
			this.adjustSerializer(ss);
			temp = (C1ChartBase.baseChartPropBag)ss.Deserialize(stream, this.GetType());

			if(sw != null)
				sw.Close();
			if(stream != null)
				stream.Close();

			if(temp != null)
				initChartGroups(temp);

		}

		private NamedStyleCollection m_namedStyles;
		private Title m_header;
		private Title m_footer;
		private Legend m_legend;
        private AreaSerializer m_chartArea;
		private AlarmZonesCollection m_alarmZones;
		private AxesCollectionForSerialization m_axes;
		private ChartGroupsCollectionForSerialization m_groups;
		private LabelsCollection m_labels;
	}
}
