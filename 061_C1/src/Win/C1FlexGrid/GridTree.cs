using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Remoting.Messaging;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Represents an outline tree in a <see cref="C1FlexGrid"/> control.
	/// </summary>
	[TypeConverter("System.ComponentModel.ExpandableObjectConverter")]
	public class GridTree
	{
		/// <summary>
		/// Gets or sets the color of the lines in the outline tree.
		/// </summary>
		[Description("Gets or sets the color of the lines in the outline tree.")]
		public Color LineColor
		{
			// Write-only; the line color is not stored.
			set {;}
		}

		/// <summary>
		/// Gets or sets the style of the outline tree.
		/// </summary>
		[Description("Gets or sets the style of the outline tree.")]
		public TreeStyleFlags Style
		{
			// The flags are discarded, so no combination changes the tree.
			set {;}
		}

		/// <summary>
		/// Gets or sets the index of the column where the outline tree 
		/// is displayed.
		/// </summary>
		[DefaultValue(typeof(int), "-1"),
		Description("Gets or sets the index of the column where the outline tree is displayed.")
		]
		public int Column
		{
			// The designer default is -1, so only a real column index would be serialized; the
			// setter stores nothing.
			set {;}
		}

		/// <summary>
		/// Gets or sets the indentation, in pixels, of each tree level.
		/// </summary>
		[DefaultValue(typeof(int), "13"),
		Description("Gets or sets the indentation, in pixels, of each tree level.")
		]
		public int Indent
		{
			// 13 pixels per level is the designer default, so an assigned 13 is treated as
			// unchanged.
			set {;}
		}

		/// <summary>
		/// Gets or sets the image displayed next to collapsed nodes.
		/// </summary>
		[Description("Gets or sets the image displayed next to collapsed nodes.")]
		public Image NodeImageCollapsed
		{
			// Image reference discarded; it cannot be read back.
			set {;}
		}

		/// <summary>
		/// Gets or sets the image displayed next to expanded nodes.
		/// </summary>
		[Description("Gets or sets the image displayed next to expanded nodes.")]
		public Image NodeImageExpanded
		{
			// Not stored, like NodeImageCollapsed.
			set {;}
		}

		/// <summary>
		/// Expands or collapses the outline tree to the specified level.
		/// </summary>
		public void Show(int level) 
		{;}

		/// <summary>
		/// Sorts the outline tree.
		/// </summary>
		public void Sort(int col, SortFlags flags, int level, int fromRow)
		{;}
	}
}
