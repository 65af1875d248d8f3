using System;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// The kinds of 2D chart a chart group draws. The wizard's chart types share these values.
	/// </summary>
	public enum Chart2DTypeEnum
	{
		XYPlot = 0,
		Pie = 1,
		Bar = 2,
		HiLo = 3,
		HiLoOpenClose = 4,
		Candle = 5,
		Area = 6,
		Polar = 7,
		Radar = 8,
		Bubble = 9,
		Line = 10
	}

	/// <summary>
	/// The 16 symbol shapes, None first.
	/// </summary>
	public enum SymbolShapeEnum
	{
		None = 0, Dot, Box, Tri, Diamond, Star, VerticalLine, HorizontalLine, Cross, Circle,
		Square, InvertedTri, DiagCross, OpenTri, OpenDiamond, OpenInvertedTri
	}

	/// <summary>
	/// The side at which a title, legend or axis stands; the values match the base compass.
	/// </summary>
	public enum CompassEnum
	{
		North = 0,
		South = 1,
		East = 2,
		West = 3
	}

	public enum LegendOrientationEnum
	{
		Auto = 0,
		Horizontal = 1,
		Vertical = 2
	}

	/// <summary>
	/// Which coordinates count when the nearest data point is looked for.
	/// </summary>
	public enum CoordinateFocusEnum
	{
		XandYCoord = 0,
		XCoord = 1,
		YCoord = 2
	}

	public enum Chart2DLayoutEnum
	{
		ArrayLayout = 0
	}

	public enum TickMarksEnum
	{
		None = 0,
		Cross = 1,
		Inside = 2,
		Outside = 3
	}

	public enum TickLabelsEnum
	{
		None = 0,
		High = 1,
		Low = 2,
		NextToAxis = 3
	}

	/// <summary>
	/// Whether a series is drawn; Show, DisplayAll and Draw are one value under three names.
	/// </summary>
	public enum SeriesDisplayEnum
	{
		Show = 0,
		DisplayAll = 0,
		Draw = 0,
		Hide = 1,
		Exclude = 2,
		ExcludeHoles = 3
	}

	/// <summary>
	/// Where a label stands from the point it is attached to.
	/// </summary>
	public enum LabelCompassEnum
	{
		East = 0, North, NorthEast, NorthWest, South, SouthEast, SouthWest, West, Orthogonal, Radial
	}

	public enum FitTypeEnum
	{
		Line = 0,
		Spline = 1,
		Beziers = 2
	}

	public enum BubbleMethodEnum
	{
		Diameter = 0,
		Area = 1
	}

	/// <summary>
	/// How a label is attached: to client pixels, to data coordinates or to a data point.
	/// </summary>
	public enum AttachMethodEnum
	{
		Coordinate = 0,
		DataCoordinate = 1,
		DataIndex = 2,
		DataIndexY = 3
	}

	/// <summary>
	/// How axis annotations are formatted.
	/// </summary>
	public enum FormatEnum
	{
		NumericGeneral = 0,
		NumericManual = 1,
		NumericCurrency = 2,
		NumericPercentage = 3,
		DateShort = 4,
		DateLong = 5,
		DateManual = 6
	}

	public enum AnnotationFormatEnum
	{
		NumericGeneral = 0,
		NumericManual = 1,
		DateManual = 2
	}

	/// <summary>
	/// Whether an axis is annotated with its values or with its value labels.
	/// </summary>
	public enum AnnotationMethodEnum
	{
		Values = 0,
		ValueLabels = 1,
		Mixed = 2
	}

	/// <summary>
	/// The part of the chart that a point of the control falls in.
	/// </summary>
	public enum ChartRegionEnum
	{
		Nowhere = 0,
		PlotRegion = 1,
		Header = 2,
		Footer = 3,
		Legend = 4,
		ChartArea = 5,
		PlotArea = 6,
		AxisX = 7,
		AxisY = 8,
		AxisY2 = 9,
		Label = 10
	}

	public enum LinePatternEnum
	{
		None = 0,
		Solid = 1,
		Dash = 2,
		Dot = 3,
		DashDot = 4,
		DashDotDot = 5
	}

	/// <summary>
	/// The face of a 3D element that a shade is for.
	/// </summary>
	public enum PlaneEnum
	{
		Horizontal = 0,
		Vertical = 1
	}

	/// <summary>
	/// How the side faces of 3D elements are shaded.
	/// </summary>
	public enum ShadingEnum
	{
		None = 0,
		ColorDark = 1,
		ColorLight = 2
	}
}

namespace C1.Win.C1Chart.Designer
{
	/// <summary>
	/// The wizard's chart types; the values match Chart2DTypeEnum.
	/// </summary>
	public enum ChartType
	{
		XYPlot = 0, Pie = 1, Bar = 2, HiLo = 3, HiLoOpenClose = 4, Candle = 5, Area = 6, Polar = 7, Radar = 8, Bubble = 9
	}

	/// <summary>
	/// The wizard's line fits; the values match FitTypeEnum.
	/// </summary>
	public enum FitType
	{
		Line = 0, Spline = 1, Beziers = 2
	}
}
