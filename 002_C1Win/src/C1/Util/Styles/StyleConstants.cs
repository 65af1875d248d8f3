using System;

namespace C1.Util.Styles
{
	/// <summary>
	/// Horizontal alignment of style content.
	/// </summary>
	public enum AlignHorzEnum
	{
		/// <summary>
		/// General leaves the horizontal placement to the rendering code instead of fixing a side.
		/// </summary>
		General		= 0,
		Near		= 1,
		Center		= 2,
		Far			= 3,
		Justify		= 4
	}

	/// <summary>
	/// Alignment of an image within the style content area.
	/// </summary>
	public enum AlignImageEnum
	{
		LeftTop			= 0,
		LeftCenter		= 1,
		LeftBottom		= 2,
		CenterTop		= 3,
		CenterCenter	= 4,
		Center			= 4,
		CenterBottom	= 5,
		RightTop		= 6,
		RightCenter		= 7,
		RightBottom		= 8,
		/// <summary>
		/// Values from Scale onward no longer place the image at one of the nine fixed positions.
		/// </summary>
		Scale			= 9,
		Stretch			= 10,
		Tile			= 11,
		Hide			= 12
	}

	/// <summary>
	/// Vertical alignment of style content.
	/// </summary>
	public enum AlignVertEnum
	{
		Top			= 0,
		Center		= 1,
		Bottom		= 2
	}

	/// <summary>
	/// Parts of a style to render.
	/// </summary>
	[Flags]
	public enum RenderFlags
	{
		None		= 0,
		Background	= 1,
		Border		= 2,
		Content		= 4,
		/// <summary>
		/// All sets every bit up to 255, so any flag added later below that value is already
		/// included.
		/// </summary>
		All			= 255
	}


	/// <summary>
	/// The style attributes a chart style holds, by name.
	/// </summary>
	public enum StyleAttributesEnum
	{
		AlignHorz, AlignImage, AlignVert, BackColor, BackColor2, Border, Font, ForeColor,
		GradientStyle, HatchStyle, Margins, Opaque, Padding, Rotation, Spacing, Trimming, Wrap
	}

	/// <summary>
	/// Turn of the text within the style content area, in quarter turns.
	/// </summary>
	public enum RotationEnum
	{
		Rotate0		= 0,
		Rotate90	= 1,
		Rotate180	= 2,
		Rotate270	= 3
	}

	/// <summary>
	/// Direction in which the background blends from BackColor into BackColor2.
	/// </summary>
	public enum GradientStyleEnum
	{
		None		= 0,
		Horizontal	= 1,
		Vertical	= 2
	}

	/// <summary>
	/// Hatch drawn in BackColor2 over the BackColor background.
	/// </summary>
	public enum HatchStyleEnum
	{
		None				= 0,
		Horizontal			= 1,
		Vertical			= 2,
		ForwardDiagonal		= 3,
		BackwardDiagonal	= 4,
		Cross				= 5,
		DiagonalCross		= 6
	}
}
