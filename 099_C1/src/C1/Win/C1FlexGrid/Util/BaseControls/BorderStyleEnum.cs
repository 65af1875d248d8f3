using System;

namespace C1.Win.C1FlexGrid.Util.BaseControls
{
	/// <summary>
	/// Specifies the border style for a C1 Extended control.
	/// </summary>
	public enum BorderStyleEnum
	{
		/// <summary>
		/// No border.
		/// </summary>
		None = 0,
		/// <summary>
		/// Single-line flat border.
		/// </summary>
		FixedSingle = 1,
		/// <summary>
		/// Three-dimensional border with both inner and outer edges.
		/// </summary>
		Fixed3D = 2,
		/// <summary>
		/// Three-dimensional border with a short inner rim on top and left
		/// and a thicker outer rim on the bottom and right.
		/// </summary>
		Light3D = 3,
	}
}
