using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing; 

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Contains a set of <see cref="CellStyle"/> objects.
	/// </summary>
	public class CellStyleCollection 
	{
		/// <exclude/>
		public CellStyleCollection(string name)
		{
		}

		/// <summary>
		/// Style used to render scrollable normal cells.
		/// </summary>
		[
		Description("Style used to render scrollable normal cells."),
		Browsable(true), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		] 
		public CellStyle Normal 
		{ 
			// Always returns null; a designer expanding this Content-serialized property gets no
			// object to walk.
			get { return null; } 
		}

		/// <summary>
		/// Style used to render scrollable cells in even-numbered rows.
		/// </summary>
		[
		Description("Style used to render scrollable cells in even-numbered rows."),
		Browsable(true), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		] 
		public CellStyle Alternate 
		{ 
			// Returns null, so members cannot be set on the alternate style through this getter.
			get { return null; } 
		}

		/// <summary>
		/// Style used to render fixed (non-scrollable) cells.
		/// </summary>
		[
		Description("Style used to render fixed (non-scrollable) cells."),
		Browsable(true), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		] 
		public CellStyle Fixed 
		{ 
			// Returns null like the other built-in style getters in this collection.
			get { return null; } 
		}

		/// <summary>
		/// Style used to render cells that are selected and highlighted.
		/// </summary>
		[
		Description("Style used to render cells that are selected and highlighted."),
		Browsable(true), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		] 
		public CellStyle Highlight 
		{ 
			// Null is returned, so code that dereferences the highlight style throws.
			get { return null; } 
		}

		/// <summary>
		/// Style used to render the cell that has the focus.
		/// </summary>
		[
		Description("Style used to render the cell that has the focus."),
		Browsable(true), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		] 
		public CellStyle Focus 
		{ 
			// Returns null; callers must check before setting members on it.
			get { return null; } 
		}

		/// <summary>
		/// Style used to render cells that are being selected as the user types (see the AutoSearch property).
		/// </summary>
		[
		Description("Style used to render cells that are being selected as the user types (see the AutoSearch property)."),
		Browsable(true), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		] 
		public CellStyle Search
		{ 
			// Always null in this build, so the search style cannot be configured.
			get { return null; } 
		}

		/// <summary>
		/// Style used to render cells that are frozen (editable and selectable, but not scrollable).
		/// </summary>
		[
		Description("Style used to render cells that are frozen (editable and selectable, but not scrollable)."),
		Browsable(true), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		] 
		public CellStyle Frozen
		{ 
			// Returns null, so frozen-cell styling cannot be reached through this getter.
			get { return null; } 
		}

		/// <summary>
		/// Style used to render the area of the grid where there are no cells.
		/// </summary>
		[
		Description("Style used to render the area of the grid where there are no cells."),
		Browsable(true), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		] 
		public CellStyle EmptyArea
		{ 
			// Null is returned, so the empty-area style is unavailable here.
			get { return null; } 
		}

		/// <summary>
		/// Returns a style given its index in the collection.
		/// </summary>
		public CellStyle this[int index] 
		{
			// The index is not range-checked, and every index, including a negative one, yields
			// null.
			get { return null; } 
		}

		/// <summary>
		/// Returns a built-in style.
		/// </summary>
		public CellStyle this[CellStyleEnum index] 
		{
			// Any CellStyleEnum value, including undefined ones, yields null.
			get { return null; } 
		}

		/// <summary>
		/// Returns a style given its name.
		/// </summary>
		public CellStyle this[string index] 
		{ 
			// Any name, including null or empty, yields null rather than throwing.
			get { return null; } 
		}
        
		/// <summary>
		/// Gets the number of styles in the collection.
		/// </summary>
		[ 
		Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public int Count 
		{ 
			// Always 0, even though the built-in style getters above exist.
			get { return 0; } 
		}

		/// <summary>
		/// Gets or sets the transparent color to be used for bitmaps stored in this collection.
		/// </summary>
		[ 
		Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public Color TransparentColor 
		{ 
			// write-only (compact) property
			set {;}
		}

		/// <summary>
		/// Removes a style given its index.
		/// </summary>
		public void Remove(int index) {}

		/// <summary>
		/// Removes a style given its name.
		/// </summary>
		public void Remove(string index) {}

		/// <summary>
		/// Removes the given style.
		/// </summary>
		public void Remove(CellStyle value) {}

		/// <summary>
		/// Removes all items from this collection.
		/// </summary>
		public void Clear() {}
	}
}
