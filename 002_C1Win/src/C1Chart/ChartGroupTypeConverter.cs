using System;
using System.Reflection;
using System.ComponentModel;
using C1.Util.Localization;
using C1.Win.C1ChartBase;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// This class is only used in designer-activity projects. It allows us to overload the display of each 
	/// chart type property within the ChartGroup page, as well as select the method used to display the selection
	/// list for each of the data series.
	/// </summary>
	internal class ChartGroupTypeConverter : c1ChartTypeConverter 
	{
		// as opposed to properties that are ALWAYS relevant
		static private string i_bar				= "Bar";
		/// <summary>
		/// These strings must match the ChartGroup property names exactly, because GetProperties
		/// compares them with descriptor names.
		/// </summary>
		static private string i_bubble			= "Bubble";
		static private string i_hiloopenclose	= "HiLoData";
		static private string i_pie				= "Pie";
		static private string i_polar			= "Polar";
		static private string i_radar			= "Radar";
		static private string[] ChartTypeProperties = new string[] 
		{
			 i_bar
			,i_bubble
			,i_hiloopenclose
			,i_pie
			,i_polar
			,i_radar
		};

		// is this property a chart-specific property?
		private bool IsChartTypeProperty( string name )
		{	
			// xlat name to prop type
			foreach( string s in ChartTypeProperties )
			{
				// The comparison is exact and case-sensitive.
				if( s.Equals( name ) )
					return true;
			}
			return false;
		}

		// xlat chart type to prop
		private string GetChartTypeProperty( Chart2DTypeEnum ct )
		{
			switch( ct )
			{
				case Chart2DTypeEnum.Bar:
					return i_bar;
				case Chart2DTypeEnum.Bubble:
					return i_bubble;
				// Candle and HiLoOpenClose share the HiLoData property.
				case Chart2DTypeEnum.Candle:
				case Chart2DTypeEnum.HiLoOpenClose:
					return i_hiloopenclose;
 				case Chart2DTypeEnum.Pie:
					return i_pie;
				case Chart2DTypeEnum.Polar:
					return i_polar;
				case Chart2DTypeEnum.Radar:
					return i_radar;
			}
			// An empty result matches no property, so for chart types without their own settings
			// every chart-specific property is hidden.
			return string.Empty;
		}

		// get display properties for the chart group
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attrs)
		{	
			// With no context or no attributes, the full unfiltered list comes from the base
			// converter.
			if( context != null && attrs != null )
			{
				// determine if we should just show sub-properties
				bool showSub = false;
				// Filtering is applied only when the request asks for browsable properties, which
				// is the case when the grid expands the group.
				foreach( Attribute a in attrs )
				{
					if( a is BrowsableAttribute )
					{
						BrowsableAttribute ba = (BrowsableAttribute)a;
						if( ba.Browsable )
						{
							showSub = true;
							break;
						}
					}
				}
				if( showSub )
				{
					// if just showing sub-properties, show only the type-specific property from the list
					if( value is ChartGroup )
					{
						ChartGroup cg = (ChartGroup)value;
						if( cg != null )
						{
							string whichProp = GetChartTypeProperty( cg.ChartType );
							PropertyDescriptorCollection propsCol = new PropertyDescriptorCollection( null );
							PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties( value, attrs );
							foreach( PropertyDescriptor p in pdc )
							{
								// The list keeps the one property for the current chart type plus
								// everything that is not chart-specific. The settings properties
								// for other chart types are dropped.
								if( p.Name.Equals( whichProp ) ||	// this would be okay, add the type-specific property
									!IsChartTypeProperty( p.Name ) )	// any non-chart-specific property is okay
								{
									propsCol.Add( p );
								}
							}
							return propsCol;
						}
					}
				}			
			}	

			// let the base converter handle it
			return base.GetProperties(context, value, attrs);
		}
			
		/// <summary>
		/// This must return true for the grid to use the filtered property list.
		/// </summary>
		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
