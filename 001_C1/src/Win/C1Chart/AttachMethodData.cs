namespace C1.Win.C1Chart
{
	using System.ComponentModel;

	/// <summary>
	/// The AttachMethodData class specifies what data point to attach a <see cref="Label"/> (or <see cref="LabelStyle"/>).
	/// </summary>
	public class AttachMethodData
	{
		/// <summary>
		/// Gets or sets the group index of the data point to attach a label when the label specifies <see cref="LabelAttachMethodEnum.DataIndex"/> attachment.
		/// </summary>
		[
		RefreshProperties(RefreshProperties.Repaint),
		Description("Gets or sets the group index of the data point to attach a label when the label specifies DataIndex attachment"),
		]
		public int GroupIndex { set {} }

		/// <summary>
		/// Gets or sets the series index of the data point to attach a label when the label specifies <see cref="LabelAttachMethodEnum.DataIndex"/> attachment.
		/// </summary>
		[
		RefreshProperties(RefreshProperties.Repaint),
		Description("Gets or sets the series index of the data point to attach a label when the label specifies DataIndex attachment"),
		]
		public int SeriesIndex { set {} }

		/// <summary>
		/// Gets or sets the point index of the data point to attach a label when the label specifies <see cref="LabelAttachMethodEnum.DataIndex"/> attachment.
		/// </summary>
		[
		RefreshProperties(RefreshProperties.Repaint),
		Description("Gets or sets the point index of the data point to attach a label when the label specifies DataIndex attachment"),
		]
		public int PointIndex { set {} }
		
		/// <summary>
		/// Gets or sets the X coordinate (data or client) when the label species <see cref="LabelAttachMethodEnum.Coordinate"/> or <see cref="LabelAttachMethodEnum.DataCoordinate"/> attachment.
		/// </summary>
		[
		RefreshProperties(RefreshProperties.Repaint),
		Description("Gets or sets the X coordinate (data or client) when the label species Coordinate or DataCoordinate attachment"),
		]		
		public double X { set {} }

		/// <summary>
		/// Gets or sets the Y coordinate (data or client) when the label species <see cref="LabelAttachMethodEnum.Coordinate"/> or <see cref="LabelAttachMethodEnum.DataCoordinate"/> attachment.
		/// </summary>
		[
		RefreshProperties(RefreshProperties.Repaint),
		Description("Gets or sets the Y coordinate (data or client) when the label species Coordinate or DataCoordinate attachment"),
		]
		public double Y { set {} }

		/// <summary>
		/// Takes no arguments, so a designer or deserializer can create the object before setting
		/// its attachment values.
		/// </summary>
		public AttachMethodData()
		{
		}

		/// <summary>
		/// The TypeConverter for the <see cref="AttachMethodData"/> class.
		/// For internal use only. Used for property page.
		/// </summary>
		public class TypeConverter : C1.Win.C1ChartBase.c1ChartToStringTypeConverter
		{
			/// <summary>
			/// A public parameterless constructor lets the type be created by name wherever this
			/// converter is named for AttachMethodData.
			/// </summary>
			public TypeConverter() : base()
			{
			}
		}
	}
}
