/*
 * Declares enumerations for CSS length units, length unit kinds, text alignment and text
 * decoration positions.
 */
using System.Windows;
using System.Windows.Documents;


namespace FennoRa.RichTextBox.Documents
{
	internal enum C1CssUnit
	{
		Em,
		Ex,
		Px,
		In,
		Cm,
		Mm,
		Pt,
		Pc,
		Percent,
		Number
	}
	public enum C1LengthUnitType
	{
		Auto,
		Pixel,
		Percent,
		/// <summary>
		/// Px is an alias of Pixel, so both names share one value and compare equal.
		/// </summary>
		Px = Pixel,
	}

	public enum C1TextAlignment
	{
		Center,
		Left,
		Right,
		Justify
	}
	public enum C1TextDecorationLocation
	{
		Underline,
		OverLine,
		Strikethrough,
		Baseline,
		Line
	}
}
