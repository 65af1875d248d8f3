using System.ComponentModel;
using C1.Win.C1ChartBase;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// Defines the margins of the chart area.
	/// </summary>
	public class Margin 
	{
		internal C1.Win.C1ChartBase.baseChartMargin m_margin;

		/// <summary>
		/// Gives the nested TypeConverter a fresh instance to hand to the base converter.
		/// </summary>
		internal Margin()
		{
		}
		internal Margin (C1.Win.C1ChartBase.baseChartMargin bcm)
		{
			m_margin = bcm;
		}

		/// <summary>
		/// Sets or gets the top border position of the coordinate system.
		/// </summary>
		public int Top
		{
			get { return m_margin.Top; }
			set { m_margin.Top = value; }
		}
		
		/// <summary>
		/// Sets or gets the left border position of the coordinate system.
		/// </summary>
		public int Left
		{
			get { return m_margin.Left; }
			set { m_margin.Left = value; }
		}
		
		/// <summary>
		/// Sets or gets the bottom border position of the coordinate system
		/// </summary>
		public int Bottom
		{
			get { return m_margin.Bottom; }
			set { m_margin.Bottom = value; }
		}

		/// <summary>
		/// Sets or gets the right border position of the coordinate system.
		/// </summary>
		public int Right
		{
			get { return m_margin.Right; }
			set { m_margin.Right = value; }
		}

		internal bool isDefault()
		{
			return m_margin.isDefault;
		}

		internal static Margin newMarginFromBaseChartMargin (C1.Win.C1ChartBase.baseChartMargin bcm)
		{
			if (bcm == null)
				return null;
			else
				return new Margin (bcm);
		}

		/// <summary>
		/// Copies the values into the engine margin this wrapper already holds, without replacing
		/// that object.
		/// </summary>
		internal void fromOther (Margin other)
		{
			m_margin.fromOther (other.m_margin);
		}

		/// <summary>
		/// Converts a margin structure into a language representation.
		/// </summary>
		public class TypeConverter : c1ChartToStringTypeConverter
		{
			/// <summary>
			/// Parses into a new Margin and returns whatever the base converter produces.
			/// </summary>
			protected override object ObjFromString (object obj, string str)
			{
				Margin m = new Margin();
				return base.ObjFromString (m, str);
			}
		}
	}
}
