using System;

namespace C1.Win.C1FlexGrid.Util.Styles
{
	/// <summary>
	/// Horizontal alignment of style content.
	/// </summary>
	internal enum AlignHorzEnum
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
	internal enum AlignImageEnum
	{
		LeftTop			= 0,
		LeftCenter		= 1,
		LeftBottom		= 2,
		CenterTop		= 3,
		CenterCenter	= 4,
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
	internal enum AlignVertEnum
	{
		Top			= 0,
		Center		= 1,
		Bottom		= 2
	}

	/// <summary>
	/// Parts of a style to render.
	/// </summary>
	[Flags]
	internal enum RenderFlags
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
	/// Represents the method that handles style notifications.
	/// </summary>
	internal delegate void StyleEventHandler(object sender, StyleEventArgs e);

	/// <summary>
	/// 3D effect applied to text.
	/// </summary>
	internal enum TextEffectEnum
	{
		Flat		= 0,
		Raised		= 1,
		Inset		= 2
	}
}
