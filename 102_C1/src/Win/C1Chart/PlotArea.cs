using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using C1.Win.C1ChartBase;
using C1.Win.C1Chart;
using C1.Util.Styles;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// Allows you to customize the plot area of the chart.
	/// </summary>
	public class PlotArea 
	{
		internal ChartPlot		m_plotarea;

		internal PlotArea ()
		{
			m_plotarea = new ChartPlot (null,null,null);
		}
		internal PlotArea (ChartPlot plotarea)
		{
			m_plotarea = plotarea;
		}

		internal ChartPlot _plotarea
		{
			get { return m_plotarea; }
		}

		internal static PlotArea newPlotAreaFromChartPlot (ChartPlot plotarea)
		{
			if (plotarea == null)
				return null;
			else
				return new PlotArea (plotarea);
		}


		/// <summary>
		/// Returns  the upper-left coordinates of the Plotarea element in relation to its container
		/// </summary>
		public Point Location
		{
			get 
			{
				// When the X axis is circular, the plot position comes from its circular
				// rectangle, consistent with Axis.GetAxisRect.
				if (m_plotarea._chartarea.AxisX._isCircular)
					return m_plotarea._chartarea.AxisX._circularRect.Location;
				return m_plotarea.Location; 
			}
		}

		/// <summary>
		/// Returns  the width and height of the plotarea element
		/// </summary>
		public Size Size
		{
			get 
			{ 
				// Same circular-axis rule as Location.
				if (m_plotarea._chartarea.AxisX._isCircular)
					return m_plotarea._chartarea.AxisX._circularRect.Size;
				return m_plotarea.Size; 
			}
		}
		
		/// <summary>
		/// Gets or sets the back color of the PlotArea.
		/// </summary>
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color BackColor
		{
			get {	return m_plotarea.Style.BackColor; }
			set {	m_plotarea.Style.BackColor = value; }
		}
		/// <summary>
		/// Indicates whether the BackColor property should be serialized.
		/// </summary>
		/// <returns>True if the value has changed.</returns>
		public bool ShouldSerializeBackColor()
		{
			return m_plotarea.Style._BackColorSpecialized();
		}
		public void ResetBackColor()
		{
			m_plotarea.Style._BackColorReset();
		}
		
		// Appearance Properties

		/// <summary>
		/// Gets or sets the foreground color of the PlotArea.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color ForeColor
		{
			get {	return m_plotarea.Style.ForeColor; }
			set {	m_plotarea.Style.ForeColor = value; 
				// The border colour is set along with the foreground, so a boxed plot area keeps
				// its outline in the fore colour.
				m_plotarea.Style.Border.Color = value;}
		}
		/// <summary>
		/// Indicates whether the ForeColor property should be serialized.
		/// </summary>
		/// <returns>True if the value has changed.</returns>
		public bool ShouldSerializeForeColor()
		{
			return m_plotarea.Style._ForeColorSpecialized();
		}
		public void ResetForeColor()
		{
			m_plotarea.Style._ForeColorReset();
			// Re-syncs the border with the fore colour after the reset, since the reset alone
			// leaves the border at the old colour.
			m_plotarea.Style.Border.Color = m_plotarea.Style.ForeColor;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		  
		public bool Opaque
		{
			get {	return m_plotarea.Style.Opaque; }
			set {	m_plotarea.Style.Opaque = value; }
		}
		/// <summary>
		/// Indicates whether the Opaque property should be serialized.
		/// </summary>
		/// <returns>True if the value has changed.</returns>
		public bool ShouldSerializeOpaque()
		{
			return m_plotarea.Style._OpaqueSpecialized();
		}
		public void ResetOpaque()
		{
			m_plotarea.Style._OpaqueReset();
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		  
		public bool Boxed
		{
			// Any border style other than None counts as boxed.
			get	{	return (m_plotarea.Style.Border.BorderStyle != BorderStyleEnum.None);	}
			set
			{
				baseChartBorder border = m_plotarea.Style.Border;
				bool currentBorder = (border.BorderStyle != BorderStyleEnum.None);
				// Acts only on a real change, so setting Boxed to true again keeps a customised
				// thickness and colour. Turning it on applies a 1-pixel solid border in the fore
				// colour. Turning it off sets the style to None but leaves thickness and colour as
				// they were.
				if (value != currentBorder)
				{
					if (value)
					{
						border.Thickness = 1;
						border.BorderStyle = BorderStyleEnum.Solid;
						border.Color = m_plotarea.Style.ForeColor;
					}
					else
					{
						m_plotarea.Style.Border.BorderStyle = BorderStyleEnum.None;
					}
				}
			}
		}
		/// <summary>
		/// Allows you to display or hide the plot area.
		/// </summary>
		[DefaultValue(true),
		XmlAttributeAttribute]
		public bool Visible
		{
			get	{	return   m_plotarea.Visible;	}
			set { m_plotarea.Visible = value; }
		}
		/// <summary>
		/// A collection of alarm zones.
		/// </summary>
		public AlarmZonesCollection AlarmZones
		{
			get	{	return m_plotarea.AlarmZones;	}
		}

		public View3D View3D
		{
			get { return _plotarea.m_view3d; }
		}
	}
}
