using System.ComponentModel;
using System.Xml.Serialization;
using C1.Win.C1ChartBase;
using C1.Util.Styles;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// Defines how the legend looks.
	/// </summary>
	public class Legend
	{
		/// <summary>
		/// The engine legend that every property reads and writes; the wrapper keeps no copies of
		/// its own.
		/// </summary>
		internal ChartLegend m_legend;
		private Style l_style;

		internal Legend()
		{
			// Builds a standalone engine legend, passing both constructor arguments as null.
			m_legend = new ChartLegend (null, null);
		}
		internal Legend (ChartLegend legend)
		{
			m_legend = legend;
		}

		/// <summary>
		/// A null engine legend yields null rather than a wrapper around nothing.
		/// </summary>
		internal static Legend newLegendFromChartLegend (ChartLegend legend)
		{
			if (legend == null)
				return null;
			else
				return new Legend (legend);
		}

		/// <summary>
		/// Returns  the series on which  was clicked (NA if nothing was clicked) 
		/// </summary>
		/// <param name="XCoord">x position</param>
		/// <param name="YCoord">y position</param>
		/// <param name="GroupIndex">group index</param>
		/// <param name="SeriesIndex">series index</param>
		public bool SeriesFromCoord(int XCoord, int YCoord, ref int GroupIndex, ref int SeriesIndex)
		{
			return m_legend.SeriesFromCoord(XCoord,YCoord,ref GroupIndex,ref SeriesIndex);
		}

		/// <summary>
		/// Returns  legend rect from group index and series index
		/// </summary>
		/// <param name="GroupIndex">group index</param>
		/// <param name="SeriesIndex">series index</param>
		public System.Drawing.Rectangle RectFromSeries(int GroupIndex, int SeriesIndex)
		{
			return m_legend.RectFromSeries(GroupIndex,SeriesIndex);
		}
	
		/// <summary>
		/// Determines where the legend is located respect to the plot area.
		/// </summary>
		[XmlAttribute]
		public CompassEnum Compass
		{
			get { return (CompassEnum) m_legend.Compass; }
			set { m_legend.Compass = (global::C1.Win.C1ChartBase.CompassEnum) value; }
		}

		/// <summary>
		/// Determines the legend location if Compass = Manual. 
		/// The size of the legend can be read with Legend.Size property, if it is not enough to show 
		/// the legend, the legend will be shrunk.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Drawing.Point Location
		{
			get			
			{ 
				// -1 in LocationDefault means "unset" for that coordinate, and the engine value is
				// used there. For example, a default of (10,-1) with an engine location of (4,7)
				// returns (10,7). If both coordinates are -1, the engine location is returned
				// unchanged.
				int nDefaultX = LocationDefault.X;
				int nDefaultY = LocationDefault.Y;
				if(nDefaultX != -1 || nDefaultY != -1)
				{
					if (nDefaultX == -1) nDefaultX = m_legend.Location.X;
					if (nDefaultY == -1) nDefaultY = m_legend.Location.Y;
					return new System.Drawing.Point(nDefaultX, nDefaultY);
				}
				else 
					return m_legend.Location; 
			}
			set { m_legend.Location = value; }
		}
		/// <summary>
		/// Indicates whether the Location property should be serialized.
		/// </summary>
		/// <returns>True if the value has changed.</returns>
		public bool ShouldSerializeLocation()
		{
			// Location is persisted only when a default is set, because only then does the getter
			// report anything other than the engine's own location.
			return ShouldSerializeLocationDefault();
		}
		public void ResetLocation()
		{
			// (-1,-1) marks the location as unspecified. LocationDefault is untouched, so the
			// getter still returns any default that is set.
			m_legend.Location = new System.Drawing.Point(-1,-1);
		}

		/// <summary>
		/// Determines the legend size if Compass = Manual. 
		/// Using -1 means unspecified.
		/// The size of the legend can be read with Legend.Size property, if it is not enough to show 
		/// the legend, the legend will be shrunk.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Drawing.Size Size
		{
			get 	
			{ 
				// Same rule as Location. For example, a default of (-1,50) with an engine size of
				// 120x80 returns 120x50.
				int nDefaultW = SizeDefault.Width;
				int nDefaultH = SizeDefault.Height;
				if(nDefaultW != -1 || nDefaultH != -1)
				{
					if (nDefaultW == -1) nDefaultW = m_legend.Size.Width;
					if (nDefaultH == -1) nDefaultH = m_legend.Size.Height;
					return new System.Drawing.Size(nDefaultW, nDefaultH);
				}
				else 
					return m_legend.Size; 
			}
			set { m_legend.Size = value; }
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
			// (-1,-1) marks the size as unspecified. SizeDefault is untouched.
			m_legend.Size = new System.Drawing.Size (-1,-1);
		}
		
		/// <summary>
		/// Default value for Legend.Location.
		/// </summary>
		[XmlAttributeAttribute]
		public System.Drawing.Point LocationDefault
		{
			get			
			{ 
				return m_legend.LocationDefault; 
			}
			set { m_legend.LocationDefault = value;	}
		}
		/// <summary>
		/// Indicates whether the LocationDefault property should be serialized.
		/// </summary>
		/// <returns>True if the value has changed.</returns>
		public bool ShouldSerializeLocationDefault()
		{
			// A default counts as set as soon as either coordinate differs from -1.
			return (m_legend.LocationDefault.X != -1 || m_legend.LocationDefault.Y != -1);
		}
		public void ResetLocationDefault()
		{
			m_legend.LocationDefault = new System.Drawing.Point(-1,-1);
		}

		/// <summary>
		/// Default value for Legend.Size.
		/// </summary>
		[XmlAttributeAttribute]
		public System.Drawing.Size SizeDefault
		{
			get 	{ return m_legend.SizeDefault; }
			set { m_legend.SizeDefault = value; }
		}
		/// <summary>
		/// Indicates whether the SizeDefault property should be serialized.
		/// </summary>
		/// <returns>True if the value has changed.</returns>
		public bool ShouldSerializeSizeDefault()
		{
			return (m_legend.SizeDefault.Width != -1 || m_legend.SizeDefault.Height != -1);
		}
		public void ResetSizeDefault()
		{
			m_legend.SizeDefault = new System.Drawing.Size(-1,-1);
		}
		
		
		/// <summary>
		/// Text displayed by the legend.
		/// </summary>
		[XmlAttributeAttribute]
		public string Text
		{
			get	{ return m_legend.Text; }
			set	{ m_legend.Text = value; }
		}

		/// <summary>
		/// Provides style properties for the element.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Style Style
		{
			get
			{
				// Created on first access and then reused, so callers always get the same Style
				// wrapper. ResetStyle clears the engine style in place, so this cached wrapper
				// stays valid.
				if (l_style == null)
					l_style = C1.Win.C1Chart.Style.newStyleFromBaseStyle(m_legend.Style);
				return (l_style);
			}
		}
		/// <summary>
		/// Indicates if the style contains non-inherited properties.
		/// </summary>
		/// <returns>True if a property has been changed.</returns>
		public bool ShouldSerializeStyle()
		{
			return m_legend.Style.isSpecialized();
		}
		/// <summary>
		/// Clears any specialized properties and returns them to their inherited values.
		/// </summary>
		public void ResetStyle()
		{
			m_legend.Style.clearSpecialization();
		}

		[XmlAttributeAttribute]
		public bool Visible
		{
			get	{ return m_legend.Visible; }
			set { m_legend.Visible = value;}
		}

		[XmlAttributeAttribute]
		public LegendOrientationEnum Orientation
		{
			get	{ return (LegendOrientationEnum)m_legend.Orientation; }
			set	{ m_legend.Orientation = (global::C1.Win.C1ChartBase.LegendOrientationEnum)value; }
		}
	}
}
