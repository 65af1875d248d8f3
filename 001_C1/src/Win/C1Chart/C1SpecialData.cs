namespace C1.Win.C1Chart
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design.Serialization;

	/// <summary>
	/// The C1SpecialData class holds a set of attributes specific to a single type of chart.
	/// </summary>
	public abstract class C1SpecialData
	{
		/// <summary>
		/// Abstract base with a public constructor; only derived classes such as Pie and Bar can
		/// call it.
		/// </summary>
		public C1SpecialData()
		{
		}
	}

	/// <summary>
	/// The Pie class holds a set of attributes specific to pie charts.
	/// </summary>
	public class Pie : C1SpecialData
	{

		/// <summary>
		/// Default pie settings; properties are assigned afterwards.
		/// </summary>
		public Pie()
		{
		}

		/// <summary>
		/// Gets or sets the origin of the first slice of a pie 
		/// counter clockwise from horizontal.
		/// </summary>
		public int Start
		{
			// The angle is measured counter-clockwise from horizontal. This is an int, unlike
			// Circular.Start, which is a double in radians.
			set{}
		}

		/// <summary>
		/// Write-only offset. Its units and meaning are not defined by this class.
		/// </summary>
		public int OtherOffset
		{
			set
			{
			}
		}

		/// <summary>
		/// The TypeConverter for the <see cref="Pie"/> class.
		/// For internal use only. Used for property page.
		/// </summary>
		public class TypeConverter : C1.Win.C1ChartBase.c1ChartToStringTypeConverter
		{
			/// <summary>
			/// Parameterless so that the converter can be created by type name for the property
			/// page.
			/// </summary>
			public TypeConverter() : base()
			{
			}
		}
	}


	/// <summary>
	/// The Bar class holds settings specific to bar charts.
	/// </summary>
	public class Bar : C1SpecialData
	{

		/// <summary>
		/// Default bar settings.
		/// </summary>
		public Bar()
		{
		}

		/// <summary>
		/// Gets or sets the degree of bar overlap between 0 and 100 (-100% to 100%).
		/// Positive is a percentage of overlap, negative is spacing.
		/// </summary>
		public int ClusterOverlap
		{
			// The summary gives the range as -100 to 100: positive values are overlap, negative
			// values are spacing. The setter does not clamp, so out-of-range values pass through
			// unchecked.
			set
			{
			}
			
		}

		/// <summary>
		/// Gets or sets the width of the cluster from 0 and 100.
		/// </summary>
		public int ClusterWidth
		{
			// Expected range is 0 to 100; nothing here enforces it.
			set
			{
			}
		}

		/// <summary>
		/// The TypeConverter for the <see cref="Bar"/> class.
		/// For internal use only. Used for property page.
		/// </summary>
		public class TypeConverter : C1.Win.C1ChartBase.c1ChartToStringTypeConverter
		{
			/// <summary>
			/// Parameterless so that it can be created for the property page.
			/// </summary>
			public TypeConverter () : base()
			{

			}
		}
	}

	/// <summary>
	/// The HiLoData class holds settings specific to Candle and Bar charts.
	/// </summary>
	public class HiLoData : C1SpecialData
	{

		/// <summary>
		/// Default candle and hi-lo settings.
		/// </summary>
		public HiLoData()
		{
		}

		/// <summary>
		/// Gets or sets whether to show a tick on the left for the open price.
		/// </summary>
		public bool ShowOpen
		{
			// Write-only.
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets whether to show a tick on the right for the open price.
		/// </summary>
		public bool ShowClose
		{
			// Write-only; the summary describes the close tick with the open price, and the name
			// is what identifies it as the close.
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets whether the bars will fill the entire width.
		/// </summary>
		public bool FullWidth
		{
			// Write-only.
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets whether to fill the top of a Candle Chart.
		/// </summary>
		public bool FillTransparent
		{
			// Write-only.
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets whether unfilled Candle charts are of the color of the foreground or the background.
		/// </summary>
		public bool FillFalling
		{
			// Write-only.
			set
			{
			}
		}

		/// <summary>
		/// The TypeConverter for the <see cref="HiLoData"/> class.
		/// For internal use only. Used for property page.
		/// </summary>
		public class TypeConverter : C1.Win.C1ChartBase.c1ChartToStringTypeConverter
		{
			/// <summary>
			/// Parameterless so that it can be created for the property page.
			/// </summary>
			public TypeConverter () : base()
			{

			}
		}
	}

	/// <summary>
	/// The Bubble class holds settings specific to bubble charts.
	/// </summary>
	public class Bubble : C1SpecialData
	{
		/// <summary>
		/// Default bubble settings.
		/// </summary>
		public Bubble()
		{
		}

		/// <summary>
		/// Gets or sets how to map the 3rd Data argument to a size.
		/// </summary>
		public BubbleMethodEnum EncodingMethod
		{
			// Chooses how the third data value maps to bubble size.
			set{}
		}

		/// <summary>
		/// Gets or sets the minimum bubble size (as a percentage of the cluster width) to be used
		/// when thresholding the bubble-small sized bubbles up to a reasonable limit.
		/// </summary>
		public float MinimumSize
		{
			// A percentage of the cluster width. Keeping it at or below MaximumSize is the
			// caller's job, because nothing here compares the two.
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets the maximum bubble size (as a percentage of the cluster width).
		/// </summary>
		public float MaximumSize
		{
			// A percentage of the cluster width; no range check is made.
			set
			{
			}
		}

		/// <summary>
		/// The TypeConverter for the <see cref="Bubble"/> class.
		/// For internal use only. Used for property page.
		/// </summary>
		public class TypeConverter : C1.Win.C1ChartBase.c1ChartToStringTypeConverter
		{
			/// <summary>
			/// Parameterless so that it can be created for the property page.
			/// </summary>
			public TypeConverter() : base()
			{

			}
		}

	}
	
	/// <summary>
	/// The Circular class holds settings generic to Polar and Radar charts.
	/// </summary>
	public class Circular : C1SpecialData
	{
		/// <summary>
		/// Shared base for Polar and Radar, so that the start-angle setters behave the same for
		/// both.
		/// </summary>
		public Circular()
		{
		}
		
		/// <summary>
		/// Gets or sets the start angle for the circular plot, specified in radians.
		/// </summary>
		public double Start
		{
			// Write-only and in radians. For example, a quarter turn is about 1.5708 here and 90
			// through SetStartDegrees.
			set{}
		}

		/// <summary>
		/// Gets or sets whether the sweep (degrees) or radian (Double.MaxValue) spans 
		/// around the plot are defined in Degrees or Radians.
		/// </summary>
		public bool Degrees
		{
			// Write-only flag that chooses degree or radian spans.
			set
			{
			}
		}

		/// <summary>
		/// Sets the start angle for the circular plot, specified in degrees.
		/// </summary>
		public void SetStartDegrees(double Degrees)
		{		
		}

		/// <summary>
		/// Sets the start angle for the circular plot, specified in radians.
		/// </summary>
		public void SetStartRadians(double Radians)
		{
		}
	}


	/// <summary>
	/// The Polar class holds settings specific to polar charts.
	/// </summary>
	public class Polar : Circular
	{
		/// <summary>
		/// Inherits the start-angle settings from Circular.
		/// </summary>
		public Polar()
		{			
		}

		/// <summary>
		/// Gets or sets whether to have Pi radians annotations around the plot.
		/// </summary>
		public bool PiRatioAnnotations
		{
			// Write-only.
			set{}
		}


		/// <summary>
		/// The TypeConverter for the <see cref="Polar"/> class.
		/// For internal use only. Used for property page.
		/// </summary>
		public class TypeConverter : C1.Win.C1ChartBase.c1ChartToStringTypeConverter
		{
			/// <summary>
			/// Parameterless so that it can be created for the property page.
			/// </summary>
			public TypeConverter() : base()
			{

			}
		}

	}

	/// <summary>
	/// The Radar class holds settings specific to radar charts.
	/// </summary>
	public class Radar : Circular
	{
		/// <summary>
		/// Inherits the start-angle settings from Circular.
		/// </summary>
		public Radar()
		{			
		}

		/// <summary>
		/// Gets or sets whether there is a fill at line intersections on a radar chart.
		/// </summary>
		public bool Filled
		{
			// Write-only.
			set{}
		}

		/// <summary>
		/// The TypeConverter for the <see cref="Radar"/> class.
		/// For internal use only. Used for property page.
		/// </summary>
		public class TypeConverter : C1.Win.C1ChartBase.c1ChartToStringTypeConverter
		{
			/// <summary>
			/// Parameterless so that it can be created for the property page.
			/// </summary>
			public TypeConverter() : base()
			{

			}
		}

	}
}
