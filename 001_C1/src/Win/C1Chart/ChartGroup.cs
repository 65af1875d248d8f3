namespace C1.Win.C1Chart
{
	/// <summary>
	/// The ChartGroup class describes a set of chart data and the characteristics of that data.
	/// </summary>
	public class ChartGroup
	{
		/// <summary>
		/// Chains to the two-argument constructor with null groups and null name, which by that
		/// constructor's rule means the group is not added to any collection.
		/// </summary>
		public ChartGroup() : this(null, null)
		{
		}

		/// <summary>
		/// The Group is added to the collection, except if parameter groups = null
		/// </summary>
		/// <param name="groups">Collection reference where to add the Group, if specified</param>
		/// <param name="name">The Group's name</param>
		public ChartGroup(ChartGroups groups, string name)
		{
		}

		/// <summary>
		/// Gets or sets the name for this ChartGroup.
		/// </summary>
		public string Name
		{
			// The property is write-only, so a value set here can't be read back through it.
			set {}
		}

		/// <summary>
		/// Gets or sets a value that determines whether the 2D series in this ChartGroup
		/// are drawn stacked on top of one another, or overlapping in depth.
		/// </summary>
		public bool Stacked
		{
			// Write-only; code that needs to know whether a group is stacked can't get it from
			// this property.
			set {}
		}

		/// <summary>
		/// Gets or sets the chart type of this ChartGroup.
		/// </summary>
		public Chart2DTypeEnum ChartType
		{
			// Write-only, like the other settings on this class.
			set {}
		}
		/// <summary>
		/// Gets an instance of the <see cref="ChartData"/> class that
		/// defines default data values used by this ChartGroup.
		/// </summary>
		public ChartData ChartData
		{
			// Returns null, so code like group.ChartData.SeriesList throws NullReferenceException.
			get{return null;}
		}

		/// <summary>
		/// Gets or sets the set of attributes used when charting pie specific data.
		/// </summary>
		public Pie Pie
		{
			// Write-only; the Pie settings object can't be fetched again to change one field, so a
			// full object has to be assigned.
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets the set of attributes used when charting bar specific data.
		/// </summary>
		public Bar Bar
		{
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets the set of attributes used when charting candle/hilo data.
		/// </summary>
		public HiLoData HiLoData
		{
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets the set of attributes used when charting bubble data.
		/// </summary>
		public Bubble Bubble
		{
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets the set of attributes used when charting polar data.
		/// </summary>
		public Polar Polar
		{
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets the set of attributes used when charting radar data.
		/// </summary>
		public Radar Radar
		{
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether the 2D charts in this ChartGroup display in 3D format.
		/// </summary>
		public bool Use3D
		{
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets an integer that determines the order in which the ChartGroups are drawn.
		/// ChartGroups with higher DrawingOrder values are drawn in front of ChartGroups with lower
		/// drawing orders.
		/// </summary>		
		public int DrawingOrder
		{
			// Higher values draw in front. Because the setter is write-only, the current order
			// can't be read back before changing it.
			set
			{
			}
		}
		
		/// <summary>
		/// Gets or sets whether to show an outline around the chart.
		/// </summary>
		public bool ShowOutline
		{
			set
			{
			}
		}

		

	}
}
