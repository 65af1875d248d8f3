using System;
using System.Drawing;

namespace C1.Win.C1Ribbon.Design.Properties.Design
{
	/// <summary>
	/// The sprite sheets the preset image pickers cut their images from: one cell per name of
	/// <see cref="LargePresetImage"/> (32x32) and <see cref="SmallPresetImage"/> (16x16), eight cells a
	/// row. No file of the part holds the pictures, so the sheets are blank placeholders.
	/// </summary>
	internal static class Resources
	{
		internal static Image LargeImages
		{
			get { return Sheet(Enum.GetNames(typeof(LargePresetImage)).Length, 32); }
		}

		internal static Image SmallImages
		{
			get { return Sheet(Enum.GetNames(typeof(SmallPresetImage)).Length, 16); }
		}

		private static Image Sheet(int count, int cell)
		{
			return new Bitmap(8 * cell, (count + 7) / 8 * cell);
		}
	}
}
