namespace C1.Win.C1Chart
{
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;
	using System.Drawing;

	/// <summary>
	/// The ChartDataSeries class describes a data series to be graphed.
	/// </summary>
	public class ChartDataSeries : iNotifyChanges
	{
		// the values, and one array view for each of them
		internal ChartPointData m_cpdata;
		internal ChartDataArray m_cdaX, m_cdaY, m_cdaY1, m_cdaY2, m_cdaY3, m_cdaPoints;
		internal ChartData m_parent;
		internal string m_label = "";
		// true once the label was set, so that a label cleared on purpose is not renamed
		internal bool m_labelchanged;
		internal int m_offset;
		internal FitTypeEnum m_fitType = FitTypeEnum.Line;
		internal ChartLineStyle m_lstyle;
		internal ChartSymbolStyle m_sstyle;
		internal SeriesDisplayEnum m_seriesDisplay = SeriesDisplayEnum.Show;
		internal bool m_legendEntry = true;

		/// <summary>
		/// Creates a series not tied to any ChartData.
		/// </summary>
		public ChartDataSeries()
		{
			m_cpdata = new ChartPointData(this);
			m_cdaX = new ChartDataArray(this, ChartPointData._arrayIndexEnum.X);
			m_cdaY = new ChartDataArray(this, ChartPointData._arrayIndexEnum.Y);
			m_cdaY1 = new ChartDataArray(this, ChartPointData._arrayIndexEnum.Y1);
			m_cdaY2 = new ChartDataArray(this, ChartPointData._arrayIndexEnum.Y2);
			m_cdaY3 = new ChartDataArray(this, ChartPointData._arrayIndexEnum.Y3);
			m_cdaPoints = new ChartDataArray(this, ChartPointData._arrayIndexEnum.PointData);
			m_lstyle = new ChartLineStyle(this);
			m_sstyle = new ChartSymbolStyle(this);
		}
			
		/// <summary>
		/// Creates a series held by the given ChartData.
		/// </summary>
		public ChartDataSeries(ChartData data) : this()
		{
			m_parent = data;
		}

		/// <summary>
		/// The chart data that holds the series, and its group.
		/// </summary>
		internal ChartData _parent
		{
			get { return m_parent; }
			set { m_parent = value; }
		}

		internal ChartGroup _group
		{
			get { return m_parent == null ? null : m_parent._group; }
		}

		internal void SetChartData(ChartData data)
		{
			m_parent = data;
		}

		/// <summary>
		/// True for the value that marks a missing point in this series' chart data.
		/// </summary>
		public bool IsHole(double value)
		{
			return double.IsNaN(value) || double.IsInfinity(value) || (m_parent != null && m_parent.IsHole(value));
		}

		/// <summary>
		/// The x value, then the y values of one point, with the hole value where an array is
		/// shorter than the series.
		/// </summary>
		internal double[] getExtendedPointData(int index)
		{
			double hole = m_parent != null ? m_parent.Hole : double.MaxValue;
			double[] d = new double[1 + m_cpdata._seriesCount];
			double[][] arrays = { m_cpdata.m_xData, m_cpdata.m_yData, m_cpdata.m_y1Data, m_cpdata.m_y2Data, m_cpdata.m_y3Data };
			for (int i = 0; i < d.Length; i++)
				d[i] = ChartPointData._getElement(arrays[i], index, hole);
			return d;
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
			get { return m_label; }
			set
			{
				m_label = value == null ? "" : value;
				m_labelchanged = true;
				NotifyChanges();
			}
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
			get { return m_offset; }
			set
			{
				m_offset = value;
				NotifyChanges();
			}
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
			get{return m_cpdata.Count;}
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
			get{return this;}
		}

		/// <summary>
		/// Gets the ChartDataArray object for the PointF data
		/// </summary>
		[
		Description("Gets the ChartDataArray object for the PointF data"),
		]
		public ChartDataArray PointData
		{
			get{return m_cdaPoints;}
		}
		
		/// <summary>
		/// Gets the ChartDataArray object for the X data
		/// </summary>
		[
		Description("Gets the ChartDataArray object for the X data"),
		]
		public ChartDataArray X
		{
			get{return m_cdaX;}
		}

		/// <summary>
		/// Gets the ChartDataArray object for the Y data
		/// </summary>
		[
		Description("Gets the ChartDataArray object for the Y data"),
		]
		public ChartDataArray Y
		{
			get{return m_cdaY;}
		}

		/// <summary>
		/// Gets the ChartDataArray object for the Y1 data
		/// </summary>
		[
		Description("Gets the ChartDataArray object for the Y1 data"),
		]
		public ChartDataArray Y1
		{
			get{return m_cdaY1;}
		}

		/// <summary>
		/// Gets the ChartDataArray object for the Y2 data
		/// </summary>
		[
		Description("Gets the ChartDataArray object for the Y2 data"),
		]
		public ChartDataArray Y2
		{
			get{return m_cdaY2;}
		}

		/// <summary>
		/// Gets the ChartDataArray object for the Y3 data
		/// </summary>
		[
		Description("Gets the ChartDataArray object for the Y3 data"),
		]
		public ChartDataArray Y3
		{
			get{return m_cdaY3;}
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
			// than stored.
			get{return m_cpdata._maxVal(m_cpdata.m_xData, null);}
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
			get{return m_cpdata._minVal(m_cpdata.m_xData, null);}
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
			get{return m_cpdata._maxVal(m_cpdata.m_yData, null);}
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
			get{return m_cpdata._minVal(m_cpdata.m_yData, null);}
		}

		[
		RefreshProperties(RefreshProperties.Repaint),
		Description("Gets or sets how the line is fitted through the points")
		]
		public FitTypeEnum FitType
		{
			get { return m_fitType; }
			set
			{
				m_fitType = value;
				NotifyChanges();
			}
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
			get { return m_lstyle; }
			set
			{
				m_lstyle = value;
				m_lstyle.m_notify = this;
				NotifyChanges();
			}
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
			get { return m_sstyle; }
			set
			{
				m_sstyle = value;
				m_sstyle.m_notify = this;
				NotifyChanges();
			}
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
			get { return m_seriesDisplay; }
			set
			{
				m_seriesDisplay = value;
				NotifyChanges();
			}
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
			get { return m_legendEntry; }
			set
			{
				m_legendEntry = value;
				NotifyChanges();
			}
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
			if (DataSeriesChanged != null)
				DataSeriesChanged(this, e);
		}

		#endregion

		#region **** iNotifyChanges implementation
		/// <summary>
		/// Call this method to notify "interested parties" that this 
		/// object has been changed.
		/// </summary>
		public virtual void NotifyChanges()
		{
			OnDataSeriesChanged(new ChartDataSeriesEventArgs(this));
			if (m_parent != null)
				m_parent.NotifyChanges();
		}
		#endregion
	}
}
