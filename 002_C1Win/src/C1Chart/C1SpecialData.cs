/*
 * Holds the per-chart-type settings of a chart group: pie start angle and offset, bar cluster
 * overlap and width, hi-lo and candle display flags, bubble sizing, and polar/radar start angle
 * and angle unit. Each class derives from C1SpecialData, which keeps the owning ChartGroup and
 * provides the clamp helpers that setters use to bound a new value and learn whether anything
 * changed. A setter calls NotifyChanges only on a real change, and the group hears of it only when
 * its current ChartType is one that this object's isChartType accepts. The parameterless
 * constructors leave the group null until setOwner or _group assigns it. Each nested TypeConverter
 * hands a new, owner-less instance to the base string converter.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using C1.Util.Localization;
using C1.Win.C1ChartBase;

namespace C1.Win.C1Chart
{
	// all C1SpecialData types
	[TypeConverter(typeof(c1ChartTypeConverter))]
	public abstract class C1SpecialData
	{
		// the group to which this data belongs
		protected ChartGroup m_group;

		// concrete type of special data
		abstract internal bool isChartType( Chart2DTypeEnum ct );

		// default ctor for deserialization
		internal C1SpecialData(){}

		// private ctor, constructs object w/ owner
		protected C1SpecialData(ChartGroup group)
		{
			m_group = group;
		}

		/// <summary>
		/// Exposes the same field that setOwner writes; setting it goes straight to the field with
		/// no notification.
		/// </summary>
		internal ChartGroup _group
		{
			get { return m_group; }	
			set { m_group = value; }
		}

		// set the owning group of this structure
		internal C1SpecialData setOwner(ChartGroup group)
		{
			// Returns this so a caller can assign the owner and use the object in the same
			// expression.
			m_group = group;
			return this;
		}

		// shorthand that notifies the owning group of changes
		internal void NotifyChanges()
		{
			// Both checks matter: an owner-less instance has nobody to tell, and settings for a
			// chart type other than the group's current one raise nothing. For example, changing
			// Pie.Start while the group is a Bar chart does not notify the group.
			if( m_group != null && isChartType( m_group.ChartType ) )
			{
				m_group.NotifyChanges();
			}
		}

		// returns true if the val was changed, false otherwise
		internal bool clampInteger( ref int oldValue, int newValue, int lower, int upper )
		{
			// constrain the value
			if( newValue < lower )
				newValue = lower;
			else if( newValue > upper )
				newValue = upper;

			// did it change?
			if( newValue != oldValue )
			{
				// Worked example: oldValue 50, newValue 150 and range 0 to 100 clamp to 100, so
				// oldValue becomes 100 and true is returned. A second call with 150 clamps to 100
				// again, matches the stored value and returns false, so callers notify only once.
				oldValue = newValue;
				return true;
			}

			// nothing changed
			return false;
		}

		// returns true if the val was changed, false otherwise
		internal bool clampDouble( ref double oldValue, double newValue, double lower, double upper )
		{
			// constrain the value
			if( newValue < lower )
				newValue = lower;
			else if( newValue > upper )
				newValue = upper;

			// did it change?
			if( newValue != oldValue )
			{
				// Same rule as clampInteger; Circular.Start uses it for angles in either degrees
				// or radians.
				oldValue = newValue;
				return true;
			}

			// nothing changed
			return false;
		}
	}

	[TypeConverter(typeof(Pie.TypeConverter))]
	public class Pie : C1SpecialData
	{
		// property storage
		internal int	m_start;
		internal int	m_otherOffset;
		static internal int MaxOffset = 200;		// the UI cannot change this

		// construct with owner for serialization
		public	Pie()	:	this(null){}

		// construct with owner
		internal Pie( ChartGroup group )
			: base( group )
		{}

		internal override bool isChartType( Chart2DTypeEnum ct )
		{
			return (ct == Chart2DTypeEnum.Pie);
		}

		// interface
		[DefaultValue(0)]
		[C1Description("Gets or sets the starting angle of the first Pie slice.  The angle is measured in degrees.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public int Start
		{
			get { return m_start; }
			set
			{ 
				// The upper bound is value % 360, so a value of 360 or more is cut to its
				// remainder: 400 gives an upper bound of 40 and stores 40, and 360 stores 0. A
				// negative value falls below the lower bound 0 and stores 0, while 0 to 359 pass
				// through unchanged.
				if( clampInteger( ref m_start, value, 0, value % 360 ) )
				{
					NotifyChanges();
				}
			}
		}

		[DefaultValue(0)]
		[C1Description("Gets or sets the offset value used to vary diameter of the pie within the charting area.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public int OtherOffset
		{
			get { return m_otherOffset; }
			set
			{ 
				// OtherOffset is kept within 0 to MaxOffset, which is 200 unless code changes the
				// static field.
				if( clampInteger( ref m_otherOffset, value, 0, MaxOffset ) )
				{
					NotifyChanges();
				}
			}
		}


		public class TypeConverter : c1ChartToStringTypeConverter
		{
			/// <summary>
			/// Ignores obj and gives the base converter a new Pie with no owning group, returning
			/// its result. An owner must be set before NotifyChanges can reach a group.
			/// </summary>
			protected override object ObjFromString( object obj, string str )
			{
				Pie p = new Pie();
				return base.ObjFromString( p, str ); 
			}
		}
	}


	[TypeConverter(typeof(Bar.TypeConverter))]
	public class Bar : C1SpecialData
	{
		// property storage
		internal int m_overlap;
		/// <summary>
		/// Starts at 50 to match the DefaultValue attribute on ClusterWidth, so an untouched Bar
		/// reads as default in the designer.
		/// </summary>
		internal int m_width = 50;		// default

		// construct with owner for serialization
		public	Bar()	:	this(null){}

		// construct with owner
		internal Bar( ChartGroup group )
			: base( group )
		{}

		internal override bool isChartType( Chart2DTypeEnum ct )
		{
			return (ct == Chart2DTypeEnum.Bar);
		}

		// property interface
		[RefreshProperties(RefreshProperties.Repaint)]
		[C1Description("Gets or sets the percentage that bar elements in the same cluster overlap")]
		[DefaultValue(0)]
		public int ClusterOverlap
		{
			get { return m_overlap; }
			set
			{ 
				// Overlap is a signed percentage from -100 to 100; a value outside that range is
				// pinned to the nearer end.
				if( clampInteger( ref m_overlap, value, -100, 100 ) )
				{
					NotifyChanges();
				}
			}
		}

		[C1Description("Gets or sets the percentage that each bar cluster occupies.  The percentage applies to the closest clusters")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[DefaultValue(50)]
		public int ClusterWidth
		{
			get { return m_width; }
			set
			{ 
				// Width is a percentage from 0 to 100, clamped the same way.
				if( clampInteger( ref m_width, value, 0, 100 ) )
				{
					NotifyChanges();
				}
			}
		}

		public class TypeConverter : c1ChartToStringTypeConverter
		{
			protected override object ObjFromString( object obj, string str )
			{
				Bar b = new Bar();
				return base.ObjFromString( b, str ); 
			}
		}
	}


	[TypeConverter(typeof(HiLoData.TypeConverter))]
	public class HiLoData : C1SpecialData
	{
		/// <summary>
		/// Each initial value matches the DefaultValue attribute on its property.
		/// </summary>
		bool	m_fullWidth;
		bool	m_showOpen = true;
		bool	m_showClose = true;
		bool	m_fillTransparent = true;
		bool	m_fillFalling = true;

		// construct with owner for serialization
		public	HiLoData()	:	this(null){}

		// construct with owner
		internal HiLoData( ChartGroup group )
			: base( group )
		{}

		// concrete type of special data
		internal override bool isChartType( Chart2DTypeEnum ct )
		{
			// One HiLoData serves both Hi-Lo-Open-Close and Candle groups, so a change notifies
			// the group under either chart type.
			return (ct == Chart2DTypeEnum.HiLoOpenClose || ct == Chart2DTypeEnum.Candle);
		}

		// property interface
		[DefaultValue(true)]
		[C1Description("Gets or sets whether the opening value is shown in a Hi-Lo-Open-Close chart")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public bool ShowOpen
		{
			get { return m_showOpen; }
			set
			{
				// Like the other boolean setters here, this notifies only when the value actually
				// flips.
				if( m_showOpen != value )
				{
					m_showOpen = value;
					NotifyChanges();
				}
			}
		}

		[DefaultValue(true)]
		[C1Description("Gets or sets whether the closing value is shown in a Hi-Lo-Open-Close chart")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public bool ShowClose
		{
			get { return m_showClose; }
			set
			{
				if( m_showClose != value )
				{
					m_showClose = value;
					NotifyChanges();
				}
			}
		}


		[DefaultValue(false)]
		[C1Description("Gets or sets whether the opening and closing values of a Hi-Lo-Open-Close chart are represented by a horizontal line on both sides of the Hi-Lo bar")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public bool FullWidth
		{
			get { return m_fullWidth; }
			set
			{
				if( m_fullWidth != value )
				{
					m_fullWidth = value;
					NotifyChanges();
				}
			}
		}

		[DefaultValue(true)]
		[C1Description("Gets or sets whether open candles are transparent (true) or filled with the series symbol color (false).")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public bool FillTransparent
		{
			get { return m_fillTransparent; }
			set
			{
				if( m_fillTransparent != value )
				{
					m_fillTransparent = value;
					NotifyChanges();
				}
			}
		}


		[DefaultValue(true)]
		[C1Description("Gets or sets whether filled candles represent falling values (true) or rising values (false)")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public bool FillFalling
		{
			get { return m_fillFalling; }
			set
			{
				if( m_fillFalling != value )
				{
					m_fillFalling = value;
					NotifyChanges();
				}
			}
		}

		public class TypeConverter : c1ChartToStringTypeConverter
		{
			protected override object ObjFromString( object obj, string str )
			{
				HiLoData hld = new HiLoData();
				return base.ObjFromString( hld, str ); 
			}

			// Overload getproperties to show different properties in the design palette for each type of hilo
			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attrs)
			{
				// Narrows the designer's property list by the owning group's chart type.
				// HiLoOpenClose shows ShowOpen, ShowClose and FullWidth, and Candle shows
				// FillFalling and FillTransparent. With no context, a value that is not a
				// HiLoData, or any other chart type, the base converter's list is returned.
				if( context != null )
				{
					HiLoData hld = null;

					if( value is HiLoData )
					{
						hld = (HiLoData)value;
						if( hld != null )
						{
							string[] whichProps = null;
							Chart2DTypeEnum chartType = hld.m_group.ChartType;
							switch( chartType )
							{
								case Chart2DTypeEnum.HiLoOpenClose:
									whichProps = new string[] {"ShowOpen", "ShowClose", "FullWidth"};
									break;
								case Chart2DTypeEnum.Candle:
									whichProps = new string[] {"FillFalling", "FillTransparent"};
									break;								
							}

							if( whichProps != null )
							{
								PropertyDescriptorCollection retVal = new PropertyDescriptorCollection( null );

								// Starts from the full descriptor set for the value and keeps, in
								// that set's order, each descriptor whose name appears in
								// whichProps.
								PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties( value, attrs );
								foreach( PropertyDescriptor p in pdc )
								{
									foreach( string s in whichProps )
									{
										if( p.Name.Equals( s ) )
										{
											retVal.Add( p );
										}
									}
								}
								return retVal;
							}
						}
					}
				}

				return base.GetProperties(context, value, attrs);
			}
			
			/// <summary>
			/// Returning true makes the property grid ask GetProperties, which lets the filtering
			/// above take effect.
			/// </summary>
			public override bool GetPropertiesSupported(ITypeDescriptorContext context)
			{
				return true;
			}

		};
	};


	[TypeConverter(typeof(Bubble.TypeConverter))]
	public class Bubble : C1SpecialData
	{
		BubbleMethodEnum m_encode;
		/// <summary>
		/// The sizes start at 5 and 20, matching their DefaultValue attributes.
		/// </summary>
		float m_minSize = 5;
		float m_maxSize = 20;
		static float MaxSize = 10000;	// I add an arbitrary one here.

		// construct with owner for serialization
		public	Bubble()	:	this(null){}

		// construct with owner
		internal Bubble( ChartGroup group )
			: base( group )
		{}

		// concrete type of special data
		internal override bool isChartType( Chart2DTypeEnum ct )
		{
			return (ct == Chart2DTypeEnum.Bubble );
		}

		// helpers
		internal float _bubSizeDiff
		{
			// Each size setter clamps only to the range 0 through MaxSize, and neither setter
			// compares one size with the other, so this difference can be zero or negative.
			get { return m_maxSize - m_minSize; }
		}

		// property interface
		[DefaultValue(BubbleMethodEnum.Diameter)]
		[C1Description("Gets or sets the method used for calculating bubble size in a bubble chart.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public BubbleMethodEnum EncodingMethod
		{
			get { return m_encode; }
			set
			{
				if( m_encode != value )
				{
					m_encode = value;
					NotifyChanges();
				}
			}
		}

		[DefaultValue(5f)]
		[C1Description("Gets or sets the minimum bubble size in a bubble chart")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public float MinimumSize
		{
			get { return m_minSize; }
			set
			{
				// The change test uses the requested value before clamping. For example, with
				// MinimumSize already 0, setting -5 stores 0 again and still calls NotifyChanges.
				if( m_minSize != value )
				{
					m_minSize = value;
					// Keeps the size between 0 and MaxSize (10000).
					if( m_minSize < 0 )
						m_minSize = 0;
					else if( m_minSize > MaxSize )
						m_minSize = MaxSize;
					NotifyChanges();
				}
			}
		}

		[DefaultValue(20f)]
		[C1Description("Gets or sets the maximum bubble size in a bubble chart")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public float MaximumSize
		{
			get { return m_maxSize; }
			set
			{
				if( m_maxSize != value )
				{
					m_maxSize = value;
					// Clamps to the same 0 to 10000 range as MinimumSize.
					if( m_maxSize < 0 )
						m_maxSize = 0;
					else if( m_maxSize > MaxSize )
						m_maxSize = MaxSize;
					NotifyChanges();
				}
			}
		}

		public class TypeConverter : c1ChartToStringTypeConverter
		{
			protected override object ObjFromString( object obj, string str )
			{
				Bubble b = new Bubble();
				return base.ObjFromString( b, str ); 
			}
		};
	};


	public class Circular : C1SpecialData
	{
		/// <summary>
		/// Conversion factors: multiply degrees by toRadians, or radians by toDegrees.
		/// </summary>
		const double toRadians = (Math.PI/180.0);
		const double toDegrees = (180.0/Math.PI);

		// property storage
		double m_start;
		/// <summary>
		/// m_start is stored in whichever unit m_degrees selects, so readers that need a fixed unit
		/// go through the helpers below.
		/// </summary>
		bool m_degrees = true;
		
		public	Circular()	:	this(null){}

		// construct with owner
		internal Circular( ChartGroup group )
			: base( group )
		{}

		// concrete type of special data
		internal override bool isChartType( Chart2DTypeEnum ct )
		{
			return (ct == Chart2DTypeEnum.Polar || ct == Chart2DTypeEnum.Radar );
		}

		// helpers
		internal virtual double _circularMax
		{
			// Upper bound used by the Start setter: 360 in degree mode, 2π in radian mode.
			get { return m_degrees ? 360.0 : (Math.PI*2.0); }
		}

		internal virtual double _circularMin
		{
			get { return 0; }
		}

		/// <summary>
		/// Turns a stored value into degrees. It is unchanged in degree mode and multiplied by
		/// 180/π in radian mode, so π/2 gives 90.
		/// </summary>
		internal double _toDegrees( double val )
		{
			if( !m_degrees )
				val *= toDegrees;
			return val;
		}

		internal double _toRadians( double val )
		{
			if( m_degrees )
				val *= toRadians;
			return val;
		}

		/// <summary>
		/// Converts a degree input into the current storage unit: 90 stays 90 in degree mode and
		/// becomes π/2 in radian mode.
		/// </summary>
		internal double _fromDegrees( double val )
		{
			if( m_degrees )
				return val;
			return _radiansFromDegrees( val );
		}

		/// <summary>
		/// Converts a radian input into the current storage unit: π becomes 180 in degree mode.
		/// </summary>
		internal double _fromRadians( double val )
		{
			if( m_degrees )
				return _degreesFromRadians( val );
			return val;
		}

		internal double _radiansFromDegrees( double degrees )
		{
			return degrees * toRadians;
		}

		internal double _degreesFromRadians( double radians )
		{
			return radians * toDegrees;
		}

		public double GetStartDegrees()
		{
			return _toDegrees( m_start );
		}

		/// <summary>
		/// Unlike the Start setter, this writes m_start directly, with no clamping and no
		/// NotifyChanges.
		/// </summary>
		public void SetStartDegrees( double value )
		{
			m_start = _fromDegrees( value );
		}

		public double GetStartRadians()
		{
			return _toRadians( m_start );
		}

		public void SetStartRadians( double value )
		{
			m_start = _fromRadians( value );
		}
		
		// property interface
		[DefaultValue(0.0)]
		[C1Description("Gets or sets the starting angle of Polar and Radar charts.  The angle is measured in degrees if the Degrees property is true, radians otherwise")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public double Start
		{
			get { return m_start; }
			set
			{
				// The upper bound is value % _circularMax. In degree mode, 450 stores 90 and a
				// negative angle stores 0; in radian mode, 7 stores 7 % 2π, about 0.717.
				if( value != m_start &&
					 clampDouble( ref m_start, value, 0, value % _circularMax ) )
				{
					NotifyChanges();
				}
			}
		}

		[DefaultValue(true)]
		[C1Description("Gets or sets whether the X data values and Start value reflect angles in degrees (true) or radians (false) for Polar charts and Radar")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public bool Degrees
		{
			get { return m_degrees; }
			set 
			{
				if( value != m_degrees )
				{
					// Rescales the stored start so it keeps the same angle in the new unit, e.g.
					// 180 degrees becomes π. An instance with no group keeps its number unchanged,
					// and only the unit flag flips.
					if( m_group != null )
					{
						if( m_degrees )
							m_start *= toRadians;
						else
							m_start *= toDegrees;
					}
					
					// The flag changes after the rescale because the branch above reads the old
					// unit.
					m_degrees = value;
					NotifyChanges();
				}
			}
		}
	}

	[TypeConverter(typeof(Polar.TypeConverter))]
	public class Polar : Circular
	{
		bool m_piRatio = true;

		// construct with owner for serialization
		public	Polar()	:	this(null){}

		// construct with owner
		internal Polar( ChartGroup group )
			: base( group )
		{}

		// concrete type of special data
		internal override bool isChartType( Chart2DTypeEnum ct )
		{
			// Narrows the base Polar-or-Radar test so that Polar settings notify only Polar
			// groups.
			return (ct == Chart2DTypeEnum.Polar );
		}

		// property interface
		[DefaultValue(true)]
		[C1Description("Gets or sets whether polar charts measured in radians should be annotated with Pi rations.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public bool PiRatioAnnotations
		{
			get { return m_piRatio; }
			set
			{
				if( m_piRatio != value )
				{
					m_piRatio = value;
					NotifyChanges();
				}
			}
		}

		public class TypeConverter : c1ChartToStringTypeConverter
		{
			protected override object ObjFromString( object obj, string str )
			{
				Polar p = new Polar();
				return base.ObjFromString( p, str ); 
			}
		};
	};

	[TypeConverter(typeof(Radar.TypeConverter))]
	public class Radar : Circular
	{
		bool m_filled;

		// construct with owner for serialization
		public	Radar()	:	this(null){}

		// construct with owner
		internal Radar( ChartGroup group )
			: base( group )
		{}

		// concrete type of special data
		internal override bool isChartType( Chart2DTypeEnum ct )
		{
			// Narrows the base test so that Radar settings notify only Radar groups.
			return (ct == Chart2DTypeEnum.Radar );
		}

		// property interface
		[DefaultValue(false)]
		[C1Description("Gets or sets whether Radar charts should be filled.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public bool Filled
		{
			get { return m_filled; }
			set
			{
				if( m_filled != value )
				{
					m_filled = value;
					NotifyChanges();
				}
			}
		}

		public class TypeConverter : c1ChartToStringTypeConverter
		{
			protected override object ObjFromString( object obj, string str )
			{
				Radar p = new Radar();
				return base.ObjFromString( p, str ); 
			}
		};

	};
}
