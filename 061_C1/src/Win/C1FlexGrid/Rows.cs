using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Remoting.Messaging;
using C1.Win.C1FlexGrid.Util;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Represents the rows collection in a <see cref="C1FlexGrid"/> control.
	/// </summary>
	public class RowCollection : RowColCollection
	{
		#region public interface

		/// <summary>
		/// Returns a Row object given its index in the collection.
		/// </summary>
		public Row this[int index]
		{
			// Unchecked index; always returns null.
			get { return null; }
		}

		/// <summary>
		/// Gets or sets the number of rows in the grid.
		/// </summary>
		[DefaultValue(typeof(int), "50"), Category("Layout")]
		[Description("Gets or sets the number of rows in the grid.")]
		public override int Count
		{
			// The designer default here is 50 rows, against 10 for columns.
			set {;}
		}

		/// <summary>
		/// Gets or sets the number of fixed elements in the collection.
		/// </summary>
		public override int Fixed
		{
			// The setter stores nothing, so fixed rows cannot be changed through this property.
			set {;}
		}

		/// <summary>
		/// Inserts empty rows into this collection.
		/// </summary>
		/// <param name="index">Position of the new rows.</param>
		/// <param name="count">Number of empty rows to insert.</param>
		public void InsertRange(int index, int count) 
		{;}

		/// <summary>
		/// Removes rows from this collection.
		/// </summary>
		/// <param name="index">Position of the rows to remove.</param>
		/// <param name="count">Number of rows to remove.</param>
		public void RemoveRange(int index, int count) 
		{;}

		/// <summary>
		/// Sets the index of a row.
		/// </summary>
		/// <param name="from">Starting position.</param>
		/// <param name="to">Ending position.</param>
		public override void Move(int from, int to) 
		{;}

		/// <summary>
		/// Sets the index of a list of rows.
		/// </summary>
		/// <param name="from">Starting position.</param>
		/// <param name="to">Ending position.</param>
		/// <param name="count">Number of rows to move.</param>
		public override void MoveRange(int from, int to, int count) 
		{;}

		#endregion public interface
	}

	/// <summary>
	/// Represents a row in a <see cref="C1FlexGrid"/> control.
	/// </summary>
	public class Row: RowCol
	{
		#region Public interface: properties

		/// <summary>
		/// Gets the top edge of a row.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Top
		{
			// Always 0 whatever the row's position.
			get { return 0; }
		}

		/// <summary>
		/// Gets the bottom edge of a row.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Bottom 
		{
			// Top plus zero, so Bottom always equals Top and a row reports a height of zero.
			get { return Top + 0; }
		}

		/// <summary>
		/// Gets or sets the height of a row.
		/// </summary>
		public int	Height
		{
			// No designer attributes, so Height stays visible in the property grid; the setter
			// discards the value.
			set {;}
		}

		/// <exclude />
		public int	HeightDisplay
		{
			// Excluded from documentation but, unlike WidthDisplay, carries no designer-hiding
			// attribute.
			set {;}
		}

		/// <summary>
		/// Gets the index of a row in the collection.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override int Index
		{
			// Always 0 regardless of the row's place in the collection.
			get { return 0; }
		}
      
		/// <summary>
		/// Gets the index of this row within the set of non-fixed rows.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int SafeIndex
		{
			// Returns 0 whatever the number of fixed rows.
			get {return 0;}
		}

		/// <summary>
		/// Gets the index of the row in the data table.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int DataIndex
		{
			// Always 0 here.
			get { return 0; }
		}

		/// <summary>
		/// Gets or sets the caption for a Row or Column (text at first fixed cell).
		/// </summary>
		[Browsable(false)]
		public string Caption
		{
			// Not browsable, but with no serialization attribute it is not marked Hidden like the
			// other members.
			set {;}
		}

		/// <summary>
		/// Makes this Row a Node.
		/// </summary>
		public bool IsNode
		{
			// Write-only, so whether a row is a node cannot be read back here; use Node instead.
			set {;}
		}

		/// <summary>
		/// Gets the node represented by this Row.
		/// </summary>
		/// <remarks>This property only has a value for Rows that represent
		/// nodes in the outline tree (see the <see cref="IsNode"/> property).</remarks>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Node Node
		{
			// Always null, so even rows set as nodes return no Node object.
			get { return null; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether all the cells in the row or column are selected.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool Selected
		{
			// The override discards the value, the same as the base setter.
			set {;}
		}

		#endregion Public interface: properties

		#region Inherited methods

		/// <summary>
		/// Clears the contents of the row.
		/// </summary>
		/// <param name="mode"></param>
		public override void Clear(ClearFlags mode)
		{
		}

		#endregion Inherited methods
	}

	/// <summary>
	/// Represents a node in the outline tree of a <see cref="C1FlexGrid"/>.
	/// </summary>
	/// <remarks>
	/// Nodes allow you to hide and show rows based on some hierarchical categorization 
	/// of the data. Nodes enable you to expand and collapse the rows beneath a node to 
	/// reveal or hide those rows on the grid.
	/// </remarks>
	public class Node
	{
		#region Public interface: properties

		/// <summary>
		/// Node level. Child nodes are one level deeper than their parent.
		/// </summary>
		public int Level
		{
			// Write-only; the level is not stored, so parent and child depth cannot be derived
			// from it.
			set {;}
		}

		/// <summary>
		/// Determines if the node is collapsed.
		/// </summary>
		public bool Collapsed
		{
			// Collapsed and Expanded are separate setters, and neither updates the other.
			set {;}
		}

		/// <summary>
		/// Determines if the node is expanded.
		/// </summary>
		public bool Expanded
		{
			// Not linked to Collapsed; setting both stores nothing.
			set {;}
		}

		/// <summary>
		/// Returns the number of children (excluding grandchildren) for this node.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Children
		{
			// Always 0, so child counting cannot rely on this getter.
			get { return 0; }
		}

		/// <summary>
		/// Image used to identify the node.
		/// </summary>
		public Image Image
		{
			// The image reference is not kept.
			set {;}
		}

		/// <summary>
		/// Unique value which identifies the node.
		/// </summary>
		public object Key
		{
			// Any object is accepted, including null; uniqueness is not enforced.
			set {;}
		}

		/// <summary>
		/// Data associated with the node.
		/// </summary>
		public object Data
		{
			// The data object is discarded, so it cannot be read back.
			set {;}
		}

		/// <summary>
		/// Row represented by this node.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Row Row
		{
			// Always null, so Row and Node do not point back at each other here.
			get { return null; }
		}
		
		#endregion Public interface: properties

		#region Inherited methods

		/// <summary>
		/// Deletes this node from the grid.
		/// </summary>
		public void RemoveNode()
		{
		}

		/// <summary>
		/// Ensures that the node is visible.
		/// </summary>
		public void EnsureVisible()
		{
		}

		/// <summary>
		/// Selects the node.
		/// </summary>
		public void Select()
		{
		}

		/// <summary>
		/// Sorts sub-tree of the current node with specified flags.
		/// </summary>
		/// <param name="flags"></param>
		/// <param name="col"></param>
		/// <param name="level"></param>
		public void Sort(SortFlags flags, int col, int level)
		{
		}

		/// <summary>
		/// Sorts sub-tree of the current node with specified flags.
		/// </summary>
		/// <param name="flags"></param>
		public void Sort(SortFlags flags)
		{
		}

		#endregion Inherited methods
	}
}
