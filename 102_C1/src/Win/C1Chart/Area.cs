using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing;
using C1.Util;
using C1.Util.Styles;
using C1.Win.C1ChartBase;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// Defines the chart area.
	/// </summary>
	public class Area
	{
		internal ChartArea m_area;
		private PlotArea l_plotarea;
		private Axis		 l_axisx;
		private Axis		 l_axisy;
		private Axis		 l_axisy2;
		private Style		 l_style;
		private Margin	 l_margin;

		internal Area (ChartArea area)
		{
			m_area = area;
		}
		internal ChartArea _area
		{
			get { return m_area; }
		}
		
		internal static Area newAreaFromChartArea (ChartArea area)
		{
			if (area == null)
				return null;
			else
				return new Area (area);
		}

		/// <summary>
		/// Sets the background color and foreground color of the plot area.
		/// </summary>
		public PlotArea PlotArea
		{
			// Created on first access and cached. If the engine has no plot area, null is returned
			// and creation is retried on the next access.
			get {
				if (l_plotarea == null)
					l_plotarea = C1.Win.C1Chart.PlotArea.newPlotAreaFromChartPlot (m_area.PlotArea);
				return l_plotarea;
			}
		}

		// ---------------------------------
		// For easy access to the axes
		
		public Axis AxisX 
		{
			get {
				// Axis wrappers are cached like PlotArea. They wrap existing engine axes, so
				// setting Compass through them runs the orientation check.
				if (l_axisx == null)
					l_axisx = Axis.newAxisFromChartAxis (m_area.AxisX);
				return l_axisx;
			}
		}
		
		public Axis AxisY
		{
			get {
				if (l_axisy == null)
					l_axisy = Axis.newAxisFromChartAxis (m_area.AxisY);
				return l_axisy;
			}
		}
		
		public Axis AxisY2
		{
			get {
				if (l_axisy2 == null)
					l_axisy2 = Axis.newAxisFromChartAxis (m_area.AxisY2);
				return l_axisy2;
			}
		}

		public AxesCollection Axes
		{
			get {	return m_area.Axes; }
		} 

		// ---------------------------------

		/// <summary>
		/// Determines the upper-left corner position of the plot area.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Drawing.Point Location
		{
			get			
			{ 
				// Same unset rule as Legend.Location. For example, a default of (-1,20) with an
				// engine location of (5,8) returns (5,20).
				int nDefaultX = LocationDefault.X;
				int nDefaultY = LocationDefault.Y;
				if(nDefaultX != -1 || nDefaultY != -1)
				{
					if (nDefaultX == -1) nDefaultX = m_area.Location.X;
					if (nDefaultY == -1) nDefaultY = m_area.Location.Y;
					return new System.Drawing.Point(nDefaultX, nDefaultY);
				}
				else 
					return m_area.Location; 
			}
			set { m_area.Location = value; }
		}
		/// <summary>
		/// Indicates whether the Location property should be serialized.
		/// </summary>
		/// <returns>True if the value has changed.</returns>
		public bool ShouldSerializeLocation()
		{
			// Location is persisted only when a default is set, because the getter reports the
			// default-derived value.
			return ShouldSerializeLocationDefault();
		}
		public void ResetLocation()
		{
			// (-1,-1) marks the location as unspecified. LocationDefault keeps its value.
			m_area.Location = new System.Drawing.Point(-1,-1);
		}

		/// <summary>
		/// Determines the width and height of the plot area.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Drawing.Size Size
		{
			get 	
			{ 
				// Same rule as Location. For example, a default of (300,-1) with an engine size of
				// 200x150 returns 300x150.
				int nDefaultW = SizeDefault.Width;
				int nDefaultH = SizeDefault.Height;
				if(nDefaultW != -1 || nDefaultH != -1)
				{
					if (nDefaultW == -1) nDefaultW = m_area.Size.Width;
					if (nDefaultH == -1) nDefaultH = m_area.Size.Height;
					return new System.Drawing.Size(nDefaultW, nDefaultH);
				}
				else 
					return m_area.Size; 
			}
			set { m_area.Size = value; }
		}
		/// <summary>
		/// Indicates whether the Size property should be serialized.
		/// </summary>
		/// <returns>True if the value has changed.</returns>
		public bool ShouldSerializeSize()
		{
			return ShouldSerializeSizeDefault();
		}
		public void ResetSize()
		{
			m_area.Size = new System.Drawing.Size(-1,-1);
		}
		
		// Scaling Properties

		/// <summary>
		/// Determines the extent (in PERCENTAGE) of the area before the marks of the axes.
		/// </summary>
		public Margin Margins
		{
			get 			
			{ 
				if (l_margin == null)
					l_margin = Margin.newMarginFromBaseChartMargin (m_area.Margins);
				return l_margin;
			}
			set 
			{ 
				// Copies into the existing engine margin rather than swapping it, so the cached
				// Margins wrapper keeps pointing at live values. A null value throws
				// NullReferenceException.
				m_area.Margins.fromOther (value.m_margin);
			}
		}
		/// <summary>
		/// Indicates whether the Margins property should be serialized.
		/// </summary>
		/// <returns>True if the value has changed.</returns>
		public bool ShouldSerializeMargins()
		{
			// Persisted only when any margin differs from the engine default.
			return (false == m_area.Margins.isDefault);
		}
		public void ResetMargins()
		{
			// Resets the engine margin in place, so the cached wrapper remains valid.
			m_area.Margins.Reset();			
		}

		/// <summary>
		/// Default value for Area.Location.
		/// </summary>
		public System.Drawing.Point LocationDefault
		{
			get			
			{ 
				return m_area.LocationDefault; 
			}
			set { m_area.LocationDefault = value;	}
		}
		/// <summary>
		/// Indicates whether the LocationDefault property should be serialized.
		/// </summary>
		/// <returns>True if the value has changed.</returns>
		public bool ShouldSerializeLocationDefault()
		{
			// A default counts as set as soon as either coordinate differs from -1.
			return (m_area.LocationDefault.X != -1 || m_area.LocationDefault.Y != -1);
		}
		public void ResetLocationDefault()
		{
			m_area.LocationDefault = new System.Drawing.Point(-1,-1);
		}

		/// <summary>
		/// Default value for Area.Size.
		/// </summary>
		public System.Drawing.Size SizeDefault
		{
			get 	{ return m_area.SizeDefault; }
			set { m_area.SizeDefault = value; }
		}
		/// <summary>
		/// Indicates whether the SizeDefault property should be serialized.
		/// </summary>
		/// <returns>True if the value has changed.</returns>
		public bool ShouldSerializeSizeDefault()
		{
			return (m_area.SizeDefault.Width != -1 || m_area.SizeDefault.Height != -1);
		}
		public void ResetSizeDefault()
		{
			m_area.SizeDefault = new System.Drawing.Size(-1,-1);
		}
		
		// Appearance Properties

		/// <summary>
		/// Provides style properties for the element.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Style Style
		{
			get
			{
				// Created once and reused. ResetStyle clears specialisation on the engine style,
				// so this wrapper never needs rebuilding.
				if (l_style == null)
					l_style = C1.Win.C1Chart.Style.newStyleFromBaseStyle (m_area.Style);
				return (l_style);
			}
		}
		/// <summary>
		/// Indicates if the style contains non-inherited properties.
		/// </summary>
		/// <returns>True if a property has been changed.</returns>
		public bool ShouldSerializeStyle()
		{
			return m_area.Style.isSpecialized();
		}
		/// <summary>
		/// Clears any specialized properties and returns them to their inherited values.
		/// </summary>
		public void ResetStyle()
		{
			m_area.Style.clearSpecialization();
		}
		

		/// <summary>
		/// Determines whether the chart area is visible.
		/// </summary>
		[DefaultValue(true),
		XmlAttributeAttribute]
		public bool Visible
		{
			get	{	return   m_area.Visible;	}
			set { m_area.Visible = value; }
		}

		/// <summary>
		/// Determines that the coordinates of the series are inverted.
		/// </summary>
		[DefaultValue(false),
		XmlAttributeAttribute]
		public bool Inverted
		{
			get	{	return   m_area.Inverted;	}
			set { m_area.Inverted = value; }
		}
	}
}
