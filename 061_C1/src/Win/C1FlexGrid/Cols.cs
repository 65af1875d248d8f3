using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Runtime.Remoting.Messaging;
using C1.Win.C1FlexGrid.Util;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Represents the columns collection in a <see cref="C1FlexGrid"/> control.
	/// </summary>
	public class ColumnCollection : RowColCollection
	{
		#region internal use

		/// <exclude/>
		public ColumnCollection(int count, int fixed_, int frozen,
			int minSize, int maxSize, string name) : base()
		{
		}

		/// <exclude/>
		public ColumnCollection(int count, int fixed_, int frozen, int defaultSize,
			int minSize, int maxSize, string name) : base()
		{
		}

		#endregion internal use

		#region public interface

		/// <summary>
		/// Returns a Column object given its index in the collection.
		/// </summary>
		public Column this[int index]
		{
			// No range check is made; every index returns null.
			get { return null; }
		}

		/// <summary>
		/// Returns a Column object given its name (e.g. cols["Price"]).
		/// </summary>
		public Column this[string key]
		{
			// Lookup by name always returns null, including for an unknown or null key.
			get { return null; }
		}

		/// <summary>
		/// Gets or sets the number of columns in the grid.
		/// </summary>
		[DefaultValue(typeof(int), "10"), Category("Layout")]
		[Description("Gets or sets the number of columns in the grid.")]
		public override int Count
		{
			// The designer default is 10, which differs from the default of 50 used for
			// RowCollection.Count.
			set {;}
		}

		/// <summary>
		/// Gets or sets the number of fixed elements in the collection.
		/// </summary>
		public override int Fixed
		{
			// No DefaultValue attribute is redeclared on this override; the setter stores nothing.
			set 
			{;}
		}

		/// <summary>
		/// Inserts empty columns into this collection.
		/// </summary>
		/// <param name="index">Position of the new columns.</param>
		/// <param name="count">Number of empty columns to insert.</param>
		public void InsertRange(int index, int count) 
		{;}

		/// <summary>
		/// Removes columns from this collection.
		/// </summary>
		/// <param name="index">Position of the columns to remove.</param>
		/// <param name="count">Number of columns to remove.</param>
		public void RemoveRange(int index, int count) 
		{;}

		/// <summary>
		/// Sets the index of a column.
		/// </summary>
		/// <param name="from">Starting position.</param>
		/// <param name="to">Ending position.</param>
		public override void Move(int from, int to) 
		{;}

		/// <summary>
		/// Sets the index of a list of columns.
		/// </summary>
		/// <param name="from">Starting position.</param>
		/// <param name="to">Ending position.</param>
		/// <param name="count">Number of columns to move.</param>
		public override void MoveRange(int from, int to, int count) 
		{;}

		#endregion public interface
	}

	/// <summary>
	/// Represents a column in a <see cref="C1FlexGrid"/> control.
	/// </summary>
    public class Column : RowCol
	{
		#region public interface

		/// <summary>
		/// Gets the left edge of the column.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int	Left
		{
			// Always 0, so Left and Right coincide for every column.
			get {return 0;}
		}

		/// <summary>
		/// Gets the right edge of the column.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Right
		{get {return 0;}}

		/// <summary>
		/// Gets or sets the width for this column (-1 means use default width).
		/// </summary>
		[Category("Layout"),
		DefaultValue(typeof(int), "-1"),
		Description("Gets or sets the width for this column (-1 means use default width).")
		]
		public int Width
		{
			// A width of -1 means use the default width and is the designer default, so -1 is
			// never written to designer code.
			set {;}
		}

		/// <exclude />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int WidthDisplay
		{
			// Excluded from the documentation and hidden from the designer; this is a separate
			// value from Width.
			set {;}
		}

		/// <summary>
		/// Gets the index of this column within the set of non-fixed columns.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int SafeIndex
		{
			// Always 0, whatever the number of fixed columns.
			get { return 0; }
		}

		/// <summary>
		/// Gets the index of the column in the data table.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int DataIndex
		{
			// Returns 0 regardless of whether a data source exists.
			get { return 0; }
		}

		/// <summary>
		/// Gets or sets whether this column can be sorted by clicking on the column header.
		/// </summary>
		[DefaultValue(typeof(bool), "true"), Category("Behavior"),
		Description("Gets or sets whether this column can be sorted by clicking on the column header.")
		]
		public bool AllowSorting
		{
			// Defaults to true for the designer, so only an assigned false would be serialized.
			set {;}
		}

		/// <summary>
		/// Gets or sets the name for this column (can be used as an indexer).
		/// </summary>
		[MergableProperty(false), Category("Layout"),
		Description("Gets or sets the name for this column (can be used as an indexer).")
		]
		public string Name
		{ 
			// MergableProperty(false) stops the property grid from editing Name across several
			// selected columns at once, which would give them all the same name; the name is meant
			// to be usable as an indexer.
			set {;}
		}

		/// <summary>
		/// Sorts this column.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SortFlags Sort
		{
			// Write-only; assigning sort flags performs no sort here.
			set {;}
		}

		/// <summary>
		/// Returns the index of the column in the column collection.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override int Index
		{
			// Overrides the RowCol.Index getter and likewise always returns 0.
			get { return 0; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether all the cells in the row or column are selected.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool Selected
		{
			// Overrides the base setter and also discards the value.
			set {;}
		}

		/// <summary>
		/// Gets or sets the caption for a Row or Column (text at first fixed cell).
		/// </summary>
		[Category("Layout"),
		Description("Gets or sets the caption for a Row or Column (text at first fixed cell).")
		]
		public string Caption
		{
			// Caption is visible in the designer for columns, while Row.Caption is not browsable.
			set {;}
		}

		/// <summary>
		/// See <see cref="RowCol.Clear(ClearFlags)"/>.
		/// </summary>
		/// <param name="mode"></param>
		public override void Clear(ClearFlags mode)
		{
		}

		#endregion public interface
	}
}
