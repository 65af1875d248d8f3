namespace C1.Win.C1Chart
{
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;
	using System.Drawing;

	/// <summary>
	/// The ChartDataSeries class describes a data series to be graphed.
	/// </summary>
	public class ChartDataSeries
	{
		/// <summary>
		/// Creates a series not tied to any ChartData.
		/// </summary>
		public ChartDataSeries()
		{
		}
			
		/// <summary>
		/// The owning data argument is not stored.
		/// </summary>
		public ChartDataSeries(ChartData data)
		{
		}

		#region ** Series data properties

		/// <summary>
		/// Gets or sets the series label.
		/// </summary>
		[
		RefreshProperties(RefreshProperties.Repaint),
		Description("Gets or sets the series label.")
		]
		public string Label
		{
			// Write-only; the label set here can't be read back.
			set {}
		}

		/// <summary>
		/// Gets or sets the series offset for appropriate charts
		/// </summary>
		[
		RefreshProperties(RefreshProperties.Repaint),
		Description("Gets or sets the series offset for appropriate charts")
		]
		public int Offset
		{
			// Write-only; which chart types use the offset is not decided in this class.
			set {}
		}

		/// <summary>
		/// Gets the number of points in the series
		/// </summary>
		[
		RefreshProperties(RefreshProperties.Repaint),
		Description("Gets the number of points in the series")
		]		
		public int Length
		{
			// Always zero, whatever has been assigned to the arrays.
			get{return 0;}
		}

		/// <summary>
		/// Gets the current series.
		/// </summary>
		[
		EditorBrowsable(EditorBrowsableState.Never),
		TypeConverterAttribute("System.ComponentModel.TypeConverter"),
		Description("Gets the current series"),
		]
		public ChartDataSeries SeriesData
		{
			// Hidden from editors and given the base TypeConverter so that property grids don't
			// expand it. It returns null, not this.
			get{return null;}
		}

		/// <summary>
		/// Gets the ChartDataArray object for the PointF data
		/// </summary>
		[
		Description("Gets the ChartDataArray object for the PointF data"),
		]
		public ChartDataArray PointData
		{
			// Returns null, so series.PointData[i] = value throws NullReferenceException. The same
			// holds for X, Y and Y1 through Y3.
			get{return null;}
		}
		
		/// <summary>
		/// Gets the ChartDataArray object for the X data
		/// </summary>
		[
		Description("Gets the ChartDataArray object for the X data"),
		]
		public ChartDataArray X
		{
			// Null; check before indexing.
			get{return null;}
		}

		/// <summary>
		/// Gets the ChartDataArray object for the Y data
		/// </summary>
		[
		Description("Gets the ChartDataArray object for the Y data"),
		]
		public ChartDataArray Y
		{
			// Null; check before indexing.
			get{return null;}
		}

		/// <summary>
		/// Gets the ChartDataArray object for the Y1 data
		/// </summary>
		[
		Description("Gets the ChartDataArray object for the Y1 data"),
		]
		public ChartDataArray Y1
		{
			// Null; check before indexing.
			get{return null;}
		}

		/// <summary>
		/// Gets the ChartDataArray object for the Y2 data
		/// </summary>
		[
		Description("Gets the ChartDataArray object for the Y2 data"),
		]
		public ChartDataArray Y2
		{
			// Null; check before indexing.
			get{return null;}
		}

		/// <summary>
		/// Gets the ChartDataArray object for the Y3 data
		/// </summary>
		[
		Description("Gets the ChartDataArray object for the Y3 data"),
		]
		public ChartDataArray Y3
		{
			// Null; check before indexing.
			get{return null;}
		}	
	
		/// <summary>
		/// Returns the maximum X value of the series point data array
		/// </summary>
		[
		Description("Returns the maximum X value of the series point data array"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public double MaxX
		{
			// Hidden from designer serialization because the value is derived from the data rather
			// than stored. It always reads zero.
			get{return 0d;}
		}

		/// <summary>
		/// Returns the minimum X value of the series point data array
		/// </summary>
		[		
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Description("Returns the minimum X value of the series point data array")
		]
		public double MinX
		{
			// Always zero, and hidden from the designer for the same reason as MaxX.
			get{return 0d;}
		}

		/// <summary>
		/// Returns the maximum Y value of the series point data array
		/// </summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Description("Returns the maximum Y value of the series point data array"),
		]
		public double MaxY
		{
			// Always zero.
			get{return 0d;}
		}

		/// <summary>
		/// Returns the minimum Y value of the series point data array
		/// </summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Description("Returns the minimum Y value of the series point data array"),
		]
		public double MinY
		{
			// Always zero.
			get{return 0d;}
		}

		#endregion

		#region ** Style properties

		/// <summary>
		/// Gets or sets the line style
		/// </summary>		
		[
		RefreshProperties(RefreshProperties.Repaint),
		Description("Gets or sets the line style"),
		]
		public ChartLineStyle LineStyle
		{
			// Write-only.
			set {}
		}

		/// <summary>
		/// Gets or sets the symbol style
		/// </summary>
		[
		RefreshProperties(RefreshProperties.Repaint),
		Description("Gets or sets the symbol style"),
		]
		public ChartSymbolStyle SymbolStyle
		{
			set {}
		}

		/// <summary>
		/// Get or sets the display of the series
		/// </summary>
		[
		RefreshProperties(RefreshProperties.Repaint),
		Description("Get or sets the display of the series"),
		]
		public SeriesDisplayEnum Display
		{
			// Write-only; the current display mode can't be read back.
			set {}
		}

		/// <summary>
		/// Gets or sets whether the series appears in the legend
		/// </summary>
		[
		RefreshProperties(RefreshProperties.Repaint),
		Description("Gets or sets whether the series appears in the legend")
		]
		public bool LegendEntry
		{
			// Write-only.
			set {}
		}

		#endregion
		
		#region Events
		
		/// <summary>
		/// An event that the will be raised whenever any important change is made to this ChartDataSeries.
		/// </summary>
		public event ChartDataSeriesEventHandler DataSeriesChanged;

		/// <summary>
		/// Raises the DataSeriesChanged event.
		/// You will only need to override this method if you derive a new class from ChartDataSeriesEventArgs.
		/// In that case, you will want to call this version of the method at the start of the
		/// OnDataSeriesChanged() method in the derived class.
		/// </summary>
		/// <param name="e">A ChartDataSeriesEventArgs that contains the event data.</param>
		public virtual void OnDataSeriesChanged(ChartDataSeriesEventArgs e)
		{
		}

		#endregion

		#region **** iNotifyChanges implementation
		/// <summary>
		/// Call this method to notify "interested parties" that this 
		/// object has been changed.
		/// </summary>
		public virtual void NotifyChanges()
		{
		}
		#endregion
	}
}
