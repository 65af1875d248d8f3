using System;
using System.ComponentModel;


using Resources=C1.Util.Localization.C1Localizer;

namespace C1.Win.C1Chart 
{
	using C1.Util;

	public abstract class C1SpecialData
	{
		protected ChartGroup m_group;

		internal abstract bool isChartType(Chart2DTypeEnum ct);

        /// <summary>
        /// C1SpecialData instances may be owned by at most one ChartGroup
        /// </summary>
        internal C1SpecialData()
		{
		}

		protected C1SpecialData(ChartGroup group)
		{
			m_group = group;
		}

		internal ChartGroup _group 
		{
			get
			{
				return m_group;
			}
			set
			{
				m_group = value;
			}
		}

		/// <summary>
		/// Returns the same instance so ownership can be set inside an expression.
		/// </summary>
		internal C1SpecialData setOwner(ChartGroup group)
		{
			m_group = group;
			return this;
		}

		internal void NotifyChanges()
		{
			// A change is forwarded only while a group owns this object and that group's chart
			// type matches this data. Otherwise the new value is stored without notice.
			if (m_group != null && isChartType(m_group.ChartType))
				m_group.NotifyChanges();
		}

		// ignore Multithreading issues
		internal bool clampInteger(ref int oldValue, int newValue, int lower, int upper)
		{
			// Lower is tested first. Returns true only when the stored value actually changed, so
			// callers notify only on a real change.
			if (newValue < lower)
				newValue = lower;
			else if (newValue > upper)
				newValue = upper;

			if (newValue != oldValue)
			{
				oldValue = newValue;
				return true;
			}
			return false;
		}

		internal bool clampDouble(ref double oldValue, double newValue, double lower, double upper)
		{
			// Same rule as clampInteger. The != test is exact floating point equality.
			if (newValue < lower)
				newValue = lower;
			else if (newValue > upper)
				newValue = upper;

			if (newValue != oldValue)
			{
				oldValue = newValue;
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Specifies startangle and "width" for pie drawing
	/// </summary>
	public class Pie :C1SpecialData
	{
		/// <summary>
		/// Upper bound for OtherOffset. It is static and writable, so changing it affects later
		/// sets on every Pie.
		/// </summary>
		internal static int MaxOffset = 200;
#region instance variables
		internal int m_start;
		internal int m_otherOffset;
#endregion

#region Construction, destruction
		public Pie()
		{
		}

		internal Pie(ChartGroup group):base(group)
		{
		}
		internal override bool isChartType(Chart2DTypeEnum ct)
		{
			return ct == Chart2DTypeEnum.Pie;
		}
#endregion
#region Public Interfacex

		
		/// <summary>
		/// Starting offset of the first point from twelve o'clock 
		/// centered slice, in degrees.
		/// </summary>
        [System.ComponentModel.DefaultValue(0)]
		public int Start
		{
			get
			{
				return m_start;
			}
			set
			{
				// The upper bound is value%360, so a set wraps into 0..359. For example, 400 gives
				// an upper bound of 40 and stores 40, and 360 stores 0. A negative value such as
				// -30 falls below the lower bound and stores 0.
				if (clampInteger(ref m_start, value, 0, value%360))
				{
					NotifyChanges();
				}
			}
		}
		/// <summary>
		/// Percent of slice to offset from center.
		/// </summary>
        [System.ComponentModel.DefaultValue(0)]
		public int OtherOffset
		{
			get
			{
				return m_otherOffset;
			}
			set
			{
				// Clamped to 0..MaxOffset, 200 by default.
				if (clampInteger(ref m_otherOffset, value, 0, MaxOffset))
				{
					NotifyChanges();
				}
			}
		}
#endregion
		/// <summary>
		/// TypeConverter for Pie
		/// </summary>
		public class TypeConverter: Win.C1ChartBase.c1ChartToStringTypeConverter 
		{
			protected override object ObjFromString(object obj, string str)
			{
				// The incoming object is not used. A new, unowned instance is parsed into, so it
				// raises no change notice until it is given an owner.
				Pie pie = new Pie();
				return base.ObjFromString(pie, str);
			}
		}

	} // end of Pie

	/// <summary>
	/// Specifies the relative widths of columns in a cluster and
	/// the overlap percentage  of those columns
	/// </summary>
	public class Bar :C1SpecialData
	{
#region Instance variables
		internal int m_overlap;
		/// <summary>
		/// Must match DefaultValue(50). The designer skips serializing a property whose value
		/// equals its DefaultValue, so a mismatch would lose a setting.
		/// </summary>
		internal int m_width = 50;
#endregion

#region Construction, Destruction
		public Bar()
		{
		}

		internal Bar(ChartGroup group):base(group)
		{
		}

		internal override bool isChartType(Chart2DTypeEnum ct)
		{
			return ct == Chart2DTypeEnum.Bar;
		}
#endregion

#region Public Interface

		/// <summary>
		/// The percentage of overlap between clustered bars.
		/// </summary>
        [System.ComponentModel.DefaultValue(0)]
		public int ClusterOverlap
		{
			get 
			{
				return m_overlap;
			}
			set
			{
				// Clamped to -100..100.
				if (clampInteger(ref m_overlap, value, -100,100))
				{
					NotifyChanges();
				}
			}
		}

		/// <summary>
		/// The width of the clustered bars relative to a single bar. 
		/// When bars do not perfectly fit into a cluster, the extra white space 
		/// will be added between clusters, never between a cluster's maximum and a 
		/// minimum span. This setting is ignored when bars are not clustered.
		/// </summary>
        [System.ComponentModel.DefaultValue(50)]
		public int ClusterWidth
		{
			get
			{
				return m_width;
			}
			set
			{
				// Clamped to 0..100.
				if (clampInteger(ref m_width, value, 0, 100))
				{
					NotifyChanges();
				}
			}
		}

		#endregion 

		/// <summary>
		/// TypeConverter for Bar
		/// </summary>
		public class TypeConverter: Win.C1ChartBase.c1ChartToStringTypeConverter 
		{
			protected override object ObjFromString(object obj, string str)
			{
				// As with Pie, the parse target is a fresh, unowned instance.
				Bar bar = new Bar();
				return base.ObjFromString(bar, str);
			}
		}
	}

	/// <summary>
	/// Specifies the behaviour of High/Low and Candle charts
	/// </summary>
	public class HiLoData :C1SpecialData 
	{
		private bool m_fullWidth;
		/// <summary>
		/// These initializers must match their DefaultValue(true) attributes for the same
		/// serialization reason.
		/// </summary>
		private bool m_showOpen = true;
		private bool m_showClose = true;
		private bool m_fillTransparent = true;
		private bool m_fillFalling = true;

		public HiLoData()
		{
		}

		internal HiLoData(ChartGroup group):base(group)
		{
		}
		internal override bool isChartType(Chart2DTypeEnum ct)
		{
			// One settings object serves both HiLoOpenClose and Candle groups.
			return ct == Chart2DTypeEnum.HiLoOpenClose || ct == Chart2DTypeEnum.Candle;
		}

		/// <summary>
		/// When true, will show opening value per date on the chart.
		/// </summary>
		[System.ComponentModel.DefaultValue(true)]
		public bool ShowOpen
		{
			get
			{
				return m_showOpen;
			}
			set 
			{
				if (m_showOpen != value)
				{
					m_showOpen = value;
					NotifyChanges();
				}
			}
		}


		/// <summary>
		/// When true, will show closing value per date on the chart.
		/// </summary>
		[System.ComponentModel.DefaultValue(true)]
		public bool ShowClose
		{
			get
			{
				return m_showClose;
			}
			set 
			{
				if (m_showClose != value)
				{
					m_showClose = value;
					NotifyChanges();
				}
			}
		}

		[System.ComponentModel.DefaultValue(false)]
		public bool FullWidth
		{
			get
			{
				return m_fullWidth;
			}
			set 
			{
				if (m_fullWidth != value)
				{
					m_fullWidth = value;
					NotifyChanges();
				}
			}
		}

		/// <summary>
		/// Advanced property for a Candle chart. When false, 
		/// a closing value that is smaller than the opening 
		/// value will be filled; when true, all candles will 
		/// be filled (if the chart type is Candle).
		/// </summary>
		[System.ComponentModel.DefaultValue(true)]
		public bool FillTransparent
		{
			get
			{
				return m_fillTransparent;
			}
			set 
			{
				if (m_fillTransparent != value)
				{
					m_fillTransparent = value;
					NotifyChanges();
				}
			}
		}

		/// <summary>
		/// Advanced property for a Candle chart. When false, a
		/// closing value that is greater than or equals zero will
		/// cause the candle to be filled with the opening value;
		/// when true, a closing value that is smaller than the opening value will cause
		/// the candle to be filled with the closing value
		/// </summary>
		[System.ComponentModel.DefaultValue(true)]
		public bool FillFalling
		{
			get
			{
				return m_fillFalling;
			}
			set 
			{
				if (m_fillFalling != value)
				{
					m_fillFalling = value;
					NotifyChanges();
				}
			}
		}

		/// <summary>
		/// TypeConverter for HiLoData
		/// </summary>
		public class TypeConverter: Win.C1ChartBase.c1ChartToStringTypeConverter 
		{
			protected override object ObjFromString(object obj, string str)
			{
				// The parse target is a fresh, unowned instance.
				HiLoData hilo = new HiLoData();
				return base.ObjFromString(hilo, str);
			}
		}

	} // end of class HiLoData

	/// <summary>
	/// Specifies the behaviour of Bubble charts
	/// </summary>
	public class Bubble :C1SpecialData 
	{
#region static variables
		/// <summary>
		/// Both bubble sizes are clamped to 0..10000.
		/// </summary>
		static float MaxSize = 10000f;
#endregion
#region instance variables
		private BubbleMethodEnum m_encode;
		/// <summary>
		/// Must match DefaultValue(5f) and DefaultValue(20f) below.
		/// </summary>
		private float m_minSize = 5f;
		private float m_maxSize = 20f;
#endregion
#region constructors/destructor
		public Bubble()
		{
		}

		internal Bubble(ChartGroup group):base(group)
		{
		}
		internal override bool isChartType(Chart2DTypeEnum ct)
		{
			return ct==Chart2DTypeEnum.Bubble;
		}
		
		/// <summary>
		/// With the defaults this is 20 - 5 = 15.
		/// </summary>
		internal float _bubSizeDiff
		{
			get
			{
				return m_maxSize-m_minSize;
			}
		}
#endregion

		#region Public Properties
		/// <summary>
		/// The method that should be applied when encoding size against 
		/// point values, either diameter or area.
		/// </summary>
		[System.ComponentModel.DefaultValue(BubbleMethodEnum.Diameter)]
		public BubbleMethodEnum EncodingMethod
		{
			get
			{
				return m_encode;
			}
			set 
			{
				if (m_encode != value)
				{
					m_encode = value;
					NotifyChanges();
				}
			}
		}


		/// <summary>
		/// Minimum size of the bubble, in pixels
		/// </summary>
        [System.ComponentModel.DefaultValue(5f)]
		public float MinimumSize
		{
			get
			{
				return m_minSize;
			}
            set
            {
                // The change test uses the raw value, so a value that clamps back to the current
                // size still raises a notice. No ordering against MaximumSize is applied.
                if (m_minSize != value)
                {
                    m_minSize = value;

                    if (m_minSize < 0)
                        m_minSize = 0;
                    else if (m_minSize > MaxSize)
                        m_minSize = MaxSize;

                    NotifyChanges();
                }
            }
		}

		/// <summary>
		/// Maximum size of a bubble, in pixels
		/// </summary>
        [System.ComponentModel.DefaultValue(20f)]
		public float MaximumSize
		{
			get
			{
				return m_maxSize;
			}
            set
            {
                // The value is clamped to 0..MaxSize after the change test, the same as
                // MinimumSize.
                if (m_maxSize != value)
                {
                    m_maxSize = value;

                    if (m_maxSize < 0)
                        m_maxSize = 0;
                    else if (m_maxSize > MaxSize)
                        m_maxSize = MaxSize;

                    NotifyChanges();
                }
            }
		}
		#endregion

		/// <summary>
		/// TypeConverter for Bubble
		/// </summary>
		public class TypeConverter: Win.C1ChartBase.c1ChartToStringTypeConverter 
		{
			protected override object ObjFromString(object obj, string str)
			{
				// The parse target is a fresh, unowned instance.
				Bubble bubble = new Bubble();
				return base.ObjFromString(bubble, str);
			}
		}
	} // end of class Bubble

	/// <summary>
	/// Data that has special treatment for Polar and Radar charts
	/// </summary>
	public class Circular :C1SpecialData 
	{
		/// <summary>
		/// For example, 180 * toRadians = π, and π * toDegrees = 180.
		/// </summary>
		const double toRadians = Math.PI/180.0;
		const double toDegrees = 180.0/Math.PI;
#region Instance variables
		private double m_start; // invariant 0 .. maxCircular
		private bool m_degrees = true;
#endregion

#region Constructor/destructor
		public Circular()
		{
		}

		internal Circular(ChartGroup group):base(group)
		{
		}
		internal override bool isChartType(Chart2DTypeEnum ct)
		{
			// Polar and Radar override this to match only their own type.
			return ct==Chart2DTypeEnum.Polar || ct==Chart2DTypeEnum.Radar;
		}
		# endregion
		# region Conversion funcs

		internal virtual double _circularMax
		{
			get
			{
				// One full revolution in the unit chosen by Degrees, so 360 or about 6.2832.
				return (m_degrees ? 360.0 : 2.0 * Math.PI);
			}
		}
		internal virtual double _circularMin
		{
			get
			{
				return 0;
			}
		}
		/// <summary>
		/// Convert to degrees
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		internal double _toDegrees(double val)
		{
			// The stored start is in degrees when m_degrees is true, otherwise in radians. It is
			// converted only when the units differ.
			if (!m_degrees)
			{
				val *= toDegrees;
			}
			return val;
		}
		/// <summary>
		/// From whatever revolution to radians
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		internal double _toRadians(double val)
		{
			if (m_degrees)
			{
				val *= toRadians;
			}
			return val;
		}
		/// <summary>
		/// from degrees to whatever revolution
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		internal double _fromDegrees(double val)
		{
			// 180 stays 180 in degree mode and becomes about 3.1416 in radian mode.
			if (m_degrees)
			{
				return val;
			}
			return _radiansFromDegrees(val);
		}
		/// <summary>
		/// from radiants to whatever revolution
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		internal double _fromRadians(double val)
		{
			if (m_degrees)
			{
				return _degreesFromRadians(val);
			}
			return val;
		}
 
		# endregion
		#region Conversion internals

		internal double _radiansFromDegrees(double degrees)
		{
			return degrees * toRadians;
		}

		internal double _degreesFromRadians(double radians)
		{
			return radians * toDegrees;
		}
		#endregion

		#region public interface
		/// <summary>
		/// Get start angle in degrees
		/// </summary>
		/// <returns></returns>
		public double GetStartDegrees()
		{
			double val = m_start;
			return _toDegrees(val);
		}

		/// <summary>
		/// Set start angle in degrees, invariant internally
		/// </summary>
		/// <returns></returns>
		public void SetStartDegrees(double value)
		{
			// Unlike Start, this stores the converted value without wrapping into one revolution
			// and without a change notice.
			m_start = _fromDegrees(value);
		}

		/// <summary>
		/// Get start angle in radians
		/// </summary>
		/// <returns></returns>
		public double GetStartRadians()
		{
			double val = m_start;
			return _toRadians(val);
		}

		/// <summary>
		/// Set the start angle in radians, may be invariant
		/// </summary>
		/// <param name="value"></param>
		public void SetStartRadians(double value)
		{
			// Like SetStartDegrees, this skips the wrapping and notification done by Start.
			m_start = _fromRadians(value);
		}

		
		/// <summary>
		/// Revolution of the first point, when drawing onto a circle.
		/// </summary>
		public double Start
		{
			get
			{
				return m_start;
			}
			set
			{
				// The upper bound is value modulo one revolution in the current unit. In degrees,
				// 370 stores 10. In radians, 7.0 stores about 0.717 (7 - 2π). Negative values
				// store 0. Setting a value that wraps to the current start raises no notice.
				if (value != m_start && clampDouble(ref m_start, value, 0, value%_circularMax))
				{
					NotifyChanges();
				}
			}
		}

		/// <summary>
		/// If true, make get start angle return angles in degrees, 
		/// otherwise, it will return values in radians.
		/// </summary>
		[System.ComponentModel.DefaultValue(true)]
		public bool Degrees
		{
			get
			{
				return m_degrees;
			}
			set
			{
				if (value != m_degrees)
				{
					// When the unit changes, the stored start is rescaled only if a group owns
					// this object, so the same angle is kept. For example, 90 degrees becomes
					// about 1.5708 radians. An unowned instance keeps the raw number, which is
					// then read in the new unit.
					if (m_group != null)
					{
						if (m_degrees == true)
							m_start *= toRadians;
						else
							m_start *= toDegrees;
					}
					m_degrees = value;
					NotifyChanges();
				}
			}
		}
		#endregion public interface
	 } // end of class Circular

	/// <summary>
	/// Specialized inheritance for Polar chart
	/// </summary>
	public class Polar :Circular 
	{
		private bool m_piRatio = true;

		public Polar()
		{
		}

		internal Polar(ChartGroup group):base(group)
		{
		}

		internal override bool isChartType(Chart2DTypeEnum ct)
		{
			return ct==Chart2DTypeEnum.Polar;
		}

		/// <summary>
		/// When true, radial axes in a Degrees=False state will 
		/// be annotated with their values, relative to Pi. When in 
		/// the Degrees=True state, the annotations will be always 
		/// in degrees, despite the state of this property.
		/// </summary>
		[System.ComponentModel.DefaultValue(true)]
		public bool PiRatioAnnotations
		{
			get
			{
				return m_piRatio;
			}
			set 
			{
				if (m_piRatio != value)
				{
					m_piRatio = value;
					NotifyChanges();
				}
			}
		}

		/// <summary>
		/// TypeConverter for Polar
		/// </summary>
		public class TypeConverter: Win.C1ChartBase.c1ChartToStringTypeConverter 
		{
			protected override object ObjFromString(object obj, string str)
			{
				// The parse target is a fresh, unowned Polar.
				Polar pol = new Polar();
				return base.ObjFromString(pol, str);
			}
		}
	}

	/// <summary>
	/// Specialized Circular inheritance for Radar chart
	/// </summary>
	public class Radar :Circular 
	{
		private bool m_filled;

		public Radar()
		{
		}

		internal Radar(ChartGroup group):base(group)
		{
		}

		internal override bool isChartType(Chart2DTypeEnum ct)
		{
			return ct==Chart2DTypeEnum.Radar;
		}

		/// <summary>
		/// When true, the radar spokes will be filled.
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		public bool Filled
		{
			get
			{
				return m_filled;
			}
			set 
			{
				if (m_filled != value)
				{
					m_filled = value;
					NotifyChanges();
				}
			}
		}
		/// <summary>
		/// TypeConverter for Radar
		/// </summary>
		public class TypeConverter: Win.C1ChartBase.c1ChartToStringTypeConverter 
		{
			protected override object ObjFromString(object obj, string str)
			{
				// The parse target is a fresh, unowned Radar.
				Radar rad= new Radar();
				return base.ObjFromString(rad, str);
			}
		}
	}
}
