/*
 * Takes a snapshot of a chart area's position, size, visibility, inversion, 3D view settings and
 * margin, and holds it in an object whose public properties can be serialized to XML. The
 * DefaultValue attributes and the ShouldSerialize and Reset methods let serializers that honor
 * them leave out values still at their defaults. For location and size, a default means the (-1,
 * -1) "not set" sentinel.
 */
using System.Drawing;
using System.Xml.Serialization;
using System.ComponentModel;

namespace C1.Win.C1Chart
{
	internal class AreaSerializer 
	{
		/// <summary>
		/// The (-1, -1) sentinel means no explicit location. Only ShouldSerializeLocationDefault
		/// and ResetLocationDefault rely on it.
		/// </summary>
		private Point m_location = new Point(-1, -1);
		private Size m_size = new Size(-1, -1);
		private bool m_visible = true;
		private bool m_plotVisible = true;
		private bool m_inverted = false;
		private int m_elevation = 0;
		private int m_rotation = 0;
		private int m_depth = 0;
		private ShadingEnum m_shading = ShadingEnum.ColorDark;
		private C1.Win.C1ChartBase.baseChartMargin m_margin = new C1.Win.C1ChartBase.baseChartMargin();

		public AreaSerializer()
		{
		}
		/// <summary>
		/// Elevation, rotation, depth and shading come from the plot area's 3D view, not from the
		/// area itself.
		/// </summary>
		internal AreaSerializer(ChartArea area)
		{
			m_location = area.LocationDefault;
			m_size = area.SizeDefault;
			m_visible = area.Visible;
			m_plotVisible = area.PlotArea.Visible;
			m_inverted = area.Inverted;
			m_elevation = area.PlotArea.m_view3d.Elevation;
			m_rotation = area.PlotArea.m_view3d.Rotation;
			m_depth = area.PlotArea.m_view3d.Depth;
			m_shading = area.PlotArea.m_view3d.Shading;
			// Copies the values into this object's own margin instance instead of keeping a
			// reference, so later changes to the area's margin do not alter the snapshot.
			m_margin.fromOther(area.m_margin);
		}
		[XmlAttribute]
		public Point LocationDefault { get { return m_location; } set { m_location = value; } }
		public bool ShouldSerializeLocationDefault()
		{
			// Either coordinate differing from -1 is enough; for example (0, -1) is serialized.
			return (m_location.X != -1 || m_location.Y != -1);
		}
		public void ResetLocationDefault()
		{
			m_location = new Point(-1, -1);
		}

		[XmlAttribute]
		public Size SizeDefault { get { return m_size; } set { m_size = value; } }
		public bool ShouldSerializeSizeDefault()
		{
			return (m_size.Width != -1 || m_size.Height != -1);
		}
		public void ResetSizeDefault()
		{
			m_size = new Size(-1, -1);
		}

		[XmlAttribute]
		[DefaultValue(true)]
		public bool Visible { get { return m_visible; } set { m_visible = value; } }

		[DefaultValue(true)]
		[XmlAttribute]
		public bool PlotVisible { get { return m_plotVisible; } set { m_plotVisible = value; } }

		[DefaultValue(false)]
		[XmlAttribute]
		public bool Inverted { get { return m_inverted; } set { m_inverted = value; } }

		[XmlAttribute]
		[DefaultValue(0)]
		public int Depth { get { return m_depth; } set { m_depth = value; } }

		[DefaultValue(0)]
		[XmlAttribute]
		public int Rotation { get { return m_rotation; } set { m_rotation = value; } }

		[XmlAttribute]
		[DefaultValue(0)]
		public int Elevation { get { return m_elevation; } set { m_elevation = value; } }

		[XmlAttribute]
		[DefaultValue(ShadingEnum.ColorDark)]
		public ShadingEnum Shading { get { return m_shading; } set { m_shading = value; } }

		public C1.Win.C1ChartBase.baseChartMargin Margin
		{
			get { return m_margin; }
			set { m_margin = value; }
		}
		public bool ShouldSerializeMargin()
		{
			// The margin is skipped only when all four sides are negative, meaning none was set.
			return !m_margin.isDefault;
		}
	}
}
