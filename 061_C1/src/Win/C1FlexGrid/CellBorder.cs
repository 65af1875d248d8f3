using System.Drawing;
using System.ComponentModel;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Describes the border drawn around a cell.
	/// </summary>
	[TypeConverter("System.ComponentModel.ExpandableObjectConverter")]
	public class CellBorder
	{
		/// <summary>
		/// Border style.
		/// </summary>
		[
		Browsable(true),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public BorderStyleEnum Style
		{
			// write-only (compact) property
			set {;}
		}

		/// <summary>
		/// Border direction.
		/// </summary>
		[
		Browsable(true),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public BorderDirEnum Direction
		{
			// write-only (compact) property
			set {;}
		}

		/// <summary>
		/// Border color.
		/// </summary>
		[
		Browsable(true),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public Color Color
		{
			// write-only (compact) property
			set {;}
		}

		/// <summary>
		/// Border width, in pixels.
		/// </summary>
		[
		Browsable(true),
		RefreshProperties(RefreshProperties.Repaint),
		DefaultValue(typeof(int), "1")
		]
		public int Width
		{
			// write-only (compact) property
			set {;}
		}
	}
}
