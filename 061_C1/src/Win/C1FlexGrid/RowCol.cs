using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Remoting.Messaging;
using C1.Win.C1FlexGrid.Util;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Abstract base class for <see cref="RowCollection"/> and <see cref="ColumnCollection"/>.
	/// </summary>
	public abstract class RowColCollection
	{
		/// <summary>
		/// Gets or sets the number of elements in the collection.
		/// </summary>
		public virtual int Count
		{
			// Only a setter is declared, so code that reads Count through this type will not
			// compile against it; assignments are accepted and discarded.
			set {;}
		}

		/// <summary>
		/// Gets or sets the number of fixed elements in the collection.
		/// </summary>
		[Category("Layout")]
		[Description("Gets or sets the number of fixed elements in the collection.")]
		[DefaultValue(typeof(int), "1")]
		public virtual int Fixed
		{
			// The designer default of 1 means a property grid shows the value in bold only when it
			// differs from one; the setter itself stores nothing.
			set {;}
		}

		/// <summary>
		/// Gets or sets the number of frozen elements in the collection.
		/// </summary>
		[Category("Layout")]
		[Description("Gets or sets the number of frozen elements in the collection.")]
		[DefaultValue(typeof(int), "0")]
		public virtual int Frozen
		{
			// The designer default of 0 marks zero frozen elements as the unchanged value, so
			// designer code is generated only for other values.
			set {;}
		}

		/// <summary>
		/// Gets or sets the minimum size for element in the collection.
		/// </summary>
		[Category("Layout")]
		[Description("Gets or sets the minimum size for element in the collection.")]
		[DefaultValue(typeof(int), "0")]
		public int  MinSize
		{
			// Zero is the designer default, so a value of 0 is not written to designer code; the
			// setter ignores whatever is assigned.
			set {;}
		}

		/// <summary>
		/// Gets or sets the maximum size for element in the collection.
		/// </summary>
		[Category("Layout")]
		[Description("Gets or sets the maximum size for element in the collection.")]
		[DefaultValue(typeof(int), "0")]
		public int  MaxSize
		{
			// Zero is the designer default here too, so the property grid treats 0 as unchanged;
			// the setter ignores the value.
			set {;}
		}

		/// <summary>
		/// Gets or sets the default size for element in the collection.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int DefaultSize
		{
			// Hidden from the property grid and from designer serialization, so a value set here
			// is never written into generated form code.
			set {;}
		}

		/// <summary>
		/// Moves an element to a new position.
		/// </summary>
		/// <param name="from">Starting position.</param>
		/// <param name="to">Ending position.</param>
		/// <exclude/>
		public virtual void Move(int from, int to)
		{
		}

		/// <summary>
		/// Moves a range of elements to a new position.
		/// </summary>
		/// <param name="from">Starting position.</param>
		/// <param name="to">Ending position.</param>
		/// <param name="count">Number of elements to move.</param>
		/// <exclude/>
		public virtual void MoveRange(int from, int to, int count)
		{
		}

	}

	/// <summary>
	/// Provides members common to both <see cref="Row"/> and <see cref="Column"/> classes.
	/// </summary>
	public abstract class RowCol
	{
		#region public interface

		/// <summary>
		/// Gets or sets a value that indicates whether the row or column is visible.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool Visible
		{
			// Hidden from the designer, so visibility can only be changed from code, and the
			// setter stores nothing.
			set {;}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether all the cells in the row or column are selected.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool Selected
		{
			// Write-only and hidden from the designer; assignments have no effect and the value
			// cannot be read back.
			set {;}
		}

		/// <summary>
		/// Gets or sets a unique number that identifies the row (column).
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual object UserData
		{
			// Declared as object, so any value, including null, is accepted by the signature; the
			// setter discards it.
			set {;}
		}

		/// <summary>
		/// Gets or sets a value that determines if the row (column) can be dragged at run time.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool AllowDragging
		{
			// Hidden from the designer, so this is set only from code; the empty setter keeps no
			// state.
			set {;}
		}

		/// <summary>
		/// Gets or sets a value that determines if the row (column) can be resized at run time.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool AllowResizing
		{
			// Hidden from serialization, so a value assigned at design time would not survive into
			// generated code.
			set {;}
		}

		/// <summary>
		/// Gets or sets a value that determines if cells in the row (column) can be merged.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool AllowMerging
		{
			// Per-row or per-column merge flag, separate from the grid-wide AllowMerging enum; the
			// setter stores nothing.
			set {;}
		}

		/// <summary>
		/// Gets or sets a value that determines if cells in the row (column) can be edited.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool AllowEditing
		{
			// Write-only; code cannot read the editing flag back through this type.
			set {;}
		}

		/// <summary>
		/// Gets or sets the type of data stored in this row (column).
		/// </summary>
		public virtual Type DataType
		{
			// Carries no designer attributes, so it stays visible and serializable in the property
			// grid, unlike most members here.
			set {;}
		}

		/// <summary>
		/// Gets or sets the format used to display values in a Row or Column.
		/// </summary>
		/// <remarks>
		/// <para>The Format property takes values like "C" (currency) or "D2" (two decimal places),
		/// or any of the formats defined by the <see cref="string.Format(string,object)"/> method.</para>
		/// </remarks>
		[Category("Appearance")]
		[Description("Gets or sets the format used to display values in a Row or Column.")]
		public string  Format
		{
			// The setter ignores the assigned format string, so a format like "C" or "D2" has no
			// effect on display.
			set {;}
		}

		/// <summary>
		/// Gets or sets the edit mask to be used when editing entries in a Row or Column.
		/// </summary>
		/// <remarks>
		/// <para>The edit mask consists of a string of characters used to determine
		/// what the user can enter in each position of the cells in this Row or Column.
		/// For example, the "(999)-000-0000" mask accepts optional digits in the first three
		/// positions, forces digits in the next three, and accepts optional digits in the last four.</para>
		/// <para>The edit mask character string can contain literal characters and mask characters.
		/// Literal characters are required characters that are displayed as they are in
		/// the control; for example, "(___)___-____" is the edit mask to display a telephone
		/// number. The parenthetical characters "(" and ")" and the dash "-" are
		/// literal characters, and are part of the mask.</para>
		/// <para>You can define your own custom masks by using the following special characters:
		/// <list type="bullet">
		/// <item><description><b>0</b> Digit (required).</description></item>
		/// <item><description><b>9</b> Digit or space (optional).</description></item>
		/// <item><description><b>#</b> Digit, sign, or space (optional).</description></item>
		/// <item><description><b>L</b> Letter (required).</description></item>
		/// <item><description><b>?</b> Letter or space (optional).</description></item>
		/// <item><description><b>A</b> Alphanumeric (required).</description></item>
		/// <item><description><b>C</b> Alphanumeric or space (optional).</description></item>
		/// <item><description><b>*</b> Any printable characters (optional).</description></item>
		/// </list></para>
		/// </remarks>
		[Category("Behavior")]
		[Description("Gets or sets the edit mask to be used when editing entries in a Row or Column.")]
		public string  EditMask
		{
			// Accepts any string, including null or empty; nothing checks it against the mask
			// characters listed above.
			set {;}
		}

		/// <summary>
		/// Gets the index of the row (column) in the collection.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int Index
		{
			// Always returns 0 here, whatever the element's real position in its collection.
			get { return 0; }
		}

		/// <summary>
		/// Gets or sets the style used to render cells in this row (column).
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual CellStyle Style
		{
			// Hidden from the designer; the setter keeps no reference to the style passed in.
			set {;}
		}

		/// <summary>
		/// Gets the cell style for this row (column) in 'New' mode.
		/// </summary>
		/// <exclude/>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual CellStyle StyleNew { get { return null; } }

		/// <summary>
		/// Gets the cell style for this row (column) in 'display' mode.
		/// </summary>
		/// <exclude/>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual CellStyle StyleDisplay { get { return null; } }

		/// <summary>
		/// Sets the cell style for this row (column) in Header mode.
		/// </summary>
		/// <exclude/>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual CellStyle StyleFixed
		{
			// Only a setter is declared, although the summary says Header mode; reading back is
			// not possible through this type.
			set {;}
		}

		/// <summary>
		/// Gets the cell style for this row (column) in Header and New mode.
		/// </summary>
		/// <exclude/>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual CellStyle StyleFixedNew { get { return null; } }

		/// <summary>
		/// Gets the cell style for this row (column) in Header and Display mode.
		/// </summary>
		/// <exclude/>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual CellStyle StyleFixedDisplay  { get { return null; } }
		
		/// <summary>
		/// Gets or sets the text alignment for cells in this row (column).
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TextAlignEnum TextAlign
		{
			// Write-only alignment for normal cells; fixed cells use TextAlignFixed instead.
			set {;}
		}

		/// <summary>
		/// Gets or sets the text alignment for fixed cells in this row (column).
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TextAlignEnum TextAlignFixed
		{
			// Applies to fixed cells only, as a counterpart to TextAlign; the setter ignores the
			// value.
			set {;}
		}

		/// <summary>
		/// Gets or sets the image alignment for cells in this row (column).
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ImageAlignEnum ImageAlign
		{
			// The setter discards the value, so image alignment cannot be read back.
			set {;}
		}

		/// <summary>
		/// Gets or sets the list of <see cref="Image">Image</see> objects associated with this column.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Collections.IDictionary ImageMap
		{
			// Typed as the non-generic IDictionary, so keys and image values are not type-checked
			// at compile time.
			set {;}
		}

		/// <summary>
		/// Determines whether to show images and text at the same time.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ImageAndText
		{
			// Write-only flag; nothing is stored, so setting it changes nothing here.
			set {;}
		}

		/// <summary>
		/// Gets or sets the dictionary used to map cell values to display values.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Collections.IDictionary  DataMap
		{
			// Non-generic dictionary, so key and display-value types are not checked by the
			// compiler.
			set {;}
		}

		/// <summary>
		/// Sets the <see cref="DataMap"/> property from a <i>choice list</i>.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string  ComboList
		{
			// Documented as feeding DataMap, but the setter here neither parses the list nor
			// touches DataMap.
			set {;}
		}

		/// <summary>
		/// Clears data stored in the row or column.
		/// </summary>
		/// <param name="mode"></param>
		public virtual void Clear(ClearFlags mode) {}

		#endregion public interface
	}

}
