namespace C1.Win.C1Chart
{
	using System;
	using System.Drawing;
	using System.Xml.Serialization;
	using C1.Win.C1ChartBase;
	using C1.Util.Localization;
	using System.ComponentModel;
	using Util;

#if NETCF_20
	using C1.Win.C1ChartCF.Util;
	using Util = C1.Win.C1ChartCF.Util;
	using C1.Win.C1ChartCF.Styles;
	using Styles = C1.Win.C1ChartCF.Styles;
#else
	using C1.Win.C1Inputs;
#endif
	/// <summary>
	/// Defines the symbol drawn at data points by its shape, color and size.
	/// </summary>
	[System.ComponentModel.TypeConverterAttribute(typeof(c1ChartTypeConverter))]
	public class ChartSymbolStyle
	{
		internal SymbolShapeEnum m_shape;
		private int m_size = 5;
		internal Color m_color = Color.Empty;
		internal iNotifyChanges m_notify = null;

		internal bool m_colorModified = false;
		internal bool m_shapeModified = false;

		/// <summary>
		/// Initializes a new instance of the ChartSymbolStyle class.
		/// </summary>
		public ChartSymbolStyle()
		{
			// empty constructor required for XML serialization
		}

		internal ChartSymbolStyle(iNotifyChanges notify)
		{
			this.m_notify = notify;
		}
		internal void setNotifyChanges(iNotifyChanges notify)
		{
			this.m_notify = notify;
		}

		internal virtual void NotifyChanges()
		{
			if (this.m_notify != null)
				this.m_notify.NotifyChanges();
		}
		
		/// <summary>
		/// Gets or sets the size of the data point symbol.
		/// </summary>
		[XmlAttribute]
		[C1Description("Gets or sets the size of the data point symbol")]
		[DefaultValue(5)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public int Size
		{
			get 
			{
				return this.m_size;
			}
			set 
			{
				if (this.m_size != value)
				{
					if (value < 0) value = 0;
					this.m_size = value;
					NotifyChanges();
				}
			}
		}


		/// <summary>
		/// Gets or sets the color of the data point symbol.
		/// </summary>
		[XmlAttribute]
		[C1Description("Gets or sets the color of the data point symbol")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public Color Color
		{
			get 
			{
				return this.m_color;
			}
			set 
			{
				this.m_colorModified = true;
				if (this.m_color != value)
				{
					this.m_color = value;
					NotifyChanges();
				}
			}
		}
	

		/// <summary>
		/// Gets or sets the shape of the data point symbol.
		/// </summary>
		[XmlAttribute]
		[C1Description("Gets or sets the shape of the data point symbol")]
		[DefaultValue(SymbolShapeEnum.None)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public SymbolShapeEnum Shape
		{
			get 
			{
				return this.m_shape;
			}
			set 
			{
				this.m_shapeModified = true;
				if (this.m_shape != value)
				{
					this.m_shape = value;
					NotifyChanges();
				}
			}
		}

		/// <summary>
		/// Returns a string that describes the symbol, its color, and it size in pixels.
		/// </summary>
		/// <returns>A System.String value that describes the symbol style.</returns>
		public override string ToString()
		{
			string str = "";
			str += this.m_shape.ToString();
			str += ", ";
			str += this.m_color.ToString();
			str += ", ";
			str += this.m_size.ToString();
			str += " pixel";
			return str;
		}
	}
}
