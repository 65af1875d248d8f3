using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using C1.Win.C1FlexGrid.Util.Styles;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Represents a row or column in a grid.
	/// </summary>
	public abstract class RowCol
	{
		#region quoting
		internal const string QUOTE = "\"";
		internal const string DOUBLEQUOTE = "\"\"";
		#endregion

		#region internal state
		// state
		internal int _size;
		/// <summary>
		/// _offset is the pixel position cached by the collection; it is valid only after
		/// _coll.Update clears the dirty flag, which Beg ensures.
		/// </summary>
		internal int _offset;
		internal int _dataIndex;
		internal RowColFlags _flags;

		internal RowColCollection _coll;

		// styling information (null reflect defaults, saves memory)
		internal Type _dataType;
		/// <summary>
		/// A null style means the collection default applies, so no style object is made until
		/// StyleNew or StyleFixedNew asks for one.
		/// </summary>
		internal Style _style, _styleFixed;
		internal string _format;
		internal string _editMask;
		internal string _comboList;
		internal IDictionary _imageMap;
		internal IDictionary _dataMap;
		internal object _userData;
		#endregion

		protected internal RowCol()
		{
			// A _size of -1 means the collection's default size is used.
			_size = -1;
		}

		// public interface:
		#region public interface

		/// <summary>
		/// Gets or sets whether a row or column is visible.
		/// </summary>
		[
		DefaultValue(true)
		]
		public virtual bool Visible
		{
			get 
			{
				return (_flags & RowColFlags.Hidden) == 0; 
			}
			set
			{
				if (Visible == value)
					return;
				// Visibility changes row and column offsets, so the layout is marked dirty before
				// views are told.
				SetFlags(RowColFlags.Hidden, !value);
				SetDirty();
				if (_coll != null)
					_coll.NotifyViews(GridChangedTypeEnum.GridChanged);
			}
		}
		/// <summary>
		/// Gets or sets whether a row or column is selected.
		/// </summary>
		/// <remarks><para>
		/// Selecting a row or column is equivalent to selecting
		/// all non-fixed cells in the row or column.  Note that
		/// when rows and columns are selected, the cell that retains
		/// input focus has a different highlight color.
		/// </para></remarks>
		public virtual bool Selected
		{
			get 
			{ 
				return (_flags & RowColFlags.Selected) != 0; 
			}
			set
			{
				if (Selected == value)
					return;
				SetFlags(RowColFlags.Selected, value);
				if (_coll != null)
					_coll.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}
		/// <summary>
		/// Gets or sets an object with user-defined information associated with the <see cref="RowCol"/> item.
		/// </summary>
		public virtual object UserData 
		{ 
			get { return _userData; }
			set { _userData = value; }
		}
		/// <summary>
		/// Gets or sets whether the user can drag a row or column into another position.
		/// </summary>
		[
		DefaultValue(true)
		]
		public virtual bool AllowDragging
		{
			get 
			{ 
				return (_flags & RowColFlags.NoDrag) == 0; 
			}
			set
			{
				if (AllowDragging == value)
					return;
				SetFlags(RowColFlags.NoDrag, !value);
			}
		}
		/// <summary>
		/// Gets or sets whether the user can resize a row or column.
		/// </summary>
		[
		DefaultValue(true)
		]
		public virtual bool AllowResizing
		{
			get 
			{ 
				return (_flags & RowColFlags.NoResize) == 0; 
			}
			set
			{
				if (AllowResizing == value)
					return;
				SetFlags(RowColFlags.NoResize, !value);
			}
		}
		/// <summary>
		/// Gets or sets whether the control should merge cells in a column
		/// with identical content.
		/// </summary>
		[
		DefaultValue(false)
		]
		public virtual bool AllowMerging
		{
			get 
			{ 
				return (_flags & RowColFlags.Merge) != 0; 
			}
			set
			{
				if (AllowMerging == value)
					return;
				SetFlags(RowColFlags.Merge, value);
				if (_coll != null)
					_coll.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}
		/// <summary>
		/// Gets or sets whether the user can edit the row or column, or do other UI interactions. 
		/// </summary>
		[
		DefaultValue(true)
		]
		public virtual bool AllowEditing
		{
			get 
			{ 
				return (_flags & RowColFlags.NoEdit) == 0; 
			}
			set
			{
				if (AllowEditing == value)
					return;
				SetFlags(RowColFlags.NoEdit, !value);
			}
		}
		/// <summary>
		/// Gets or sets the expected data type of the items in the row or column.
		/// If data type is set to non-default value, the <see cref="RowCol.Format"/>
		/// is set to default for this data type.
		/// </summary>
		public virtual Type DataType
		{
			get 
			{ 
				return _dataType;
			}
			set
			{
				// typeof(object) is stored as null, so "no specific type" has one representation
				// and equality checks match.
				if (value == typeof(object))
					value = null;
				if (_dataType == value)
					return; // avoid changing the alignment if no change
				_dataType = value;

				// set display to default for type, shortcut using isassignable
				if (_coll != null && (value == typeof(bool) || value == typeof(Image)))
					this.ImageAlign = ImageAlignEnum.CenterCenter;
				else if (_coll != null && value == typeof(string))
					this.TextAlign = TextAlignEnum.LeftCenter;
				else if (value == typeof(DateTime))
				{
					if (_coll != null)
						TextAlign = TextAlignEnum.LeftCenter;
					this.Format = "d";
				}
				else if (_coll != null && value != null && value.IsAssignableFrom(typeof(int)))
					this.TextAlign = TextAlignEnum.RightCenter;
				// A "d" format is applied only with DateTime, so it is dropped when the type moves
				// away from DateTime.
				if (this.Format == "d" && value != typeof(DateTime))
					Format = null;

				// update anyway in case of number type (group format, sign, etc)
				if (_coll != null)
					_coll.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}
		/// <summary>
		/// Gets or sets a format string to be used when displaying the items in the row or column.
		/// </summary>
		/// <remarks><para>
		/// The format string is applied to the cell content
		/// only when that content is numeric.  The format string
		/// may be any format string understood by the
		/// <see cref="T:System.Number">Number</see> object.  In
		/// addition, the following special values may be used:
		/// </para>
		/// <list type="table">
		/// <item>
		///		<term><b>General</b></term>
		///		<description>
		///		Default.  An intelligent format that displays
		///		integers with no decimal places, and floating-point
		///		numbers with at least one decimal place.
		///		</description>
		///	</item>
		///	<item>
		///		<term><b>Percent</b></term>
		///		<description>
		///		Displays numbers as percent values.
		///		</description>
		///	</item>
		///	<item>
		///		<term><b>Date</b></term>
		///		<description>
		///		Displays numbers as dates.  This works for numbers
		///		created by converting a date/time value using the
		///		<see cref="T:System.DateTime.ToOADate">ToOADate</see>
		///		method, which is the standard way to transfer date/time
		///		data to COM clients such as Visual Basic.
		///		</description>
		///	</item>
		///	</list>
		///	<para>
		///	Note that addition of the special value <b>Date</b> for this property is
		///	an addition to STD <see cref="T:System.Number">Number</see>
		///	formatting and is provided for the sake of completeness, as you may find handy to
		///	represent dates in this way.
		///	</para>
		/// </remarks>
		[
		DefaultValue(null)
		]
		public string Format
		{
			get 
			{ 
				return _format;
			}
			set
			{
				if (_format != value)
				{
				    _format = value;
				    if (_coll != null)
					    _coll.NotifyViews(GridChangedTypeEnum.RepaintGrid);
				}
			}
		}
		/// <summary>
		/// Gets or sets a format string to be used when editing the cells in the row or column.
		/// </summary>
		/// <remarks><para>
		/// At this time, the available edit mask
		/// structures include:
		/// </para>
		/// <list type="bullet">
		///		<item><term>Numeric formats (including the thousands separators and straight numbers)</term></item>
		///		<item><term>Date/Time formats (knows how to work with the Calendar, and in general it's a rather complex format)</term></item>
		///		<item><term>Selection strictness (automatic uppercase/lowercase)</term></item>
		///		<item><term>Phone number entries (English language specific)</term></item>
		///		<item><term>SSN (United States specific)</term></item>
		///		<item><term>Zip codes (US and Canada specific)</term></item>
		/// </list>
		/// </remarks>
		[
		DefaultValue(null)
		]
		public string EditMask
		{
			get 
			{ 
				return _editMask;
			}
			set
			{
				if (_editMask == value)
					return;
				_editMask = value;
			}
		}
		/// <summary>
		/// Gets the position of the row or column in the list of rows or columns.
		/// </summary>
		public virtual int Index 
		{
			get 
			{ 
				if(_coll != null)
				{
					// IndexOf is a linear search, so Index costs time in proportion to the
					// collection's size on each read.
					return _coll._items.IndexOf(this);
				}
				return -1; 
			}
		}
		/// <summary>
		/// Gets or sets the style that defines the appearance of non-fixed cells in the row or column.
		/// </summary>
		public virtual CellStyle Style
		{
			get 
			{
				if(_style == null)
				{
					return null;
				}
				// A new CellStyle wrapper is returned on each read, so callers should not compare
				// the results by reference.
				return new CellStyle(_style);
			}
			set 
			{
				Style newStyle = (value == null ? null : value._style);
				// Styles are compared by their inner Style object, so assigning a different
				// wrapper around the same style does nothing.
				if (newStyle == _style)
					return;
				_style = newStyle;
				// Notify any views (once).
				if (_coll != null)
					_coll.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}
		/// <summary>
		/// Ensures that the row or column has a defined style that you can modify.
		/// </summary>
		/// <returns>The <see cref="CellStyle"/> object.</returns>
		public virtual CellStyle StyleNew 
		{
			get 
			{
				// Without a collection no style can be made and null is returned, so callers such
				// as TextAlign will throw on a detached object.
				if (_style == null && _coll != null)
				_style = _coll.AddStyle();
				if (_style != null)
					return new CellStyle(_style);
				return null;
			}
		}
		/// <summary>
		/// Gets the style currently used to format non-fixed cells in the row or column.
		/// </summary>
		/// <remarks>
		/// The difference between Style and StyleDisplay is that Style can be null (the
		/// default), so no members from it can be modified (which will throw an exception),
		/// while this property always returns a non-null valid <see cref="CellStyle"/> object.
		/// </remarks>
		public virtual CellStyle StyleDisplay
		{
			get 
			{
				Style newStyle = _style;
				// Falls back to the collection's Normal style; it is non-null only while the
				// object is attached to a collection.
				if(newStyle == null && _coll != null)
				{
					newStyle = _coll.GetStyle(CellStyleEnum.Normal);
				}
				if(newStyle != null)
				{
					return new CellStyle(newStyle);
				}
				return null;
			}
		}
		/// <summary>
		/// Gets or sets the style that defines the appearance of fixed cells in the row or column.
		/// </summary>
		public virtual CellStyle StyleFixed 
		{
			get 
			{
				if(_styleFixed == null)
				{
					return null;
				}
				return new CellStyle(_styleFixed);
			}
			set 
			{
				// This treats wrappers around the same inner style as equal, like the Style
				// setter.
				if ((_styleFixed == null && value == null) || (value != null && _styleFixed == value._style))
					return;
				_styleFixed = (value == null ? null : value._style);
				// Notify any views (once).
				if (_coll != null)
					_coll.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}
		/// <summary>
		/// Gets a new style to be used by fixed cells in the row or column.
		/// </summary>
		/// <returns>The <see cref="CellStyle"/> object.</returns>
		public virtual CellStyle StyleFixedNew 
		{
			get 
			{
				if (_styleFixed == null && _coll != null)
				_styleFixed = _coll.AddStyle();
				if (_styleFixed != null)
					return new CellStyle(_styleFixed);
				return null;
			}
		}
		/// <summary>
		/// Gets the style currently used to format fixed cells in the row or column.
		/// </summary>
		/// <remarks>
		/// The difference between StyleFixed and StyleFixedDisplay is that StyleFixed can be null (the
		/// default), so no members from it can be modified (which will throw an exception),
		/// while this property always returns a non-null valid <see cref="CellStyle"/> object.
		/// </remarks>
		public virtual CellStyle StyleFixedDisplay
		{
			get 
			{
				Style newStyle = _styleFixed;
				if(newStyle == null && _coll != null)
				{
					newStyle = _coll.GetStyle(CellStyleEnum.Fixed);
				}
				if(newStyle != null)
				{
					return new CellStyle(newStyle);
				}
				return null;
			}
		}
		/// <summary>
		/// Gets or sets the text alignment within cells.
		/// </summary>
		/// <remarks><para>
		/// <see cref="C1FlexGrid.TextAlign"/> may be one of the <see cref="C1.Win.C1FlexGrid.TextAlignEnum"/> values.
		/// Using a "General" value (GeneralLeft, GeneralCenter, or GeneralRight) causes
		/// the cell to align its contents based on the type of the contents - numbers
		/// appear right-aligned, text left-aligned, and so on.
		/// </para>
		/// </remarks>
		[
		DefaultValue(TextAlignEnum.GeneralCenter)
		]
		public TextAlignEnum TextAlign
		{
			get 
			{ 
				// The value read comes from the effective style, while the setter always creates a
				// private style; setting it never changes the shared default.
				return StyleDisplay.TextAlign;
			}
			set
			{
				StyleNew.TextAlign = value;
			}
		}
		/// <summary>
		/// Gets or sets the text alignment within fixed cells.
		/// </summary>
		/// <remarks><para>
		/// <see cref="C1FlexGrid.TextAlignFixed"/> may be one of the <see cref="C1.Win.C1FlexGrid.TextAlignEnum"/> values.
		/// Using a "General" value (GeneralLeft, GeneralCenter, or GeneralRight) causes
		/// the cell to align its contents based on the type of the contents - numbers
		/// appear right-aligned, text left-aligned, and so on.
		/// </para></remarks>
		[
		DefaultValue(TextAlignEnum.GeneralCenter)
		]
		public TextAlignEnum TextAlignFixed
		{
			get 
			{ 
				return StyleFixedDisplay.TextAlign;
			}
			set
			{
				StyleFixedNew.TextAlign = value;
			}
		}
		/// <summary>
		/// Gets or sets the image alignment within cells.
		/// </summary>
		/// <remarks><para>
		/// <see cref="C1FlexGrid.ImageAlign"/> may be one of the <see cref="C1.Win.C1FlexGrid.ImageAlignEnum"/> values.
		/// </para></remarks>
		[
		DefaultValue(ImageAlignEnum.LeftCenter)
		]
		public ImageAlignEnum ImageAlign
		{
			get 
			{ 
				return StyleDisplay.ImageAlign;
			}
			set
			{
				StyleNew.ImageAlign = value;
			}
		}
		/// <summary>
		/// Gets or sets an object that maps contents of non-fixed cells onto image lists.
		/// </summary>
		public IDictionary ImageMap 
		{
			get 
			{ 
				return _imageMap;
			}
			set
			{
				if (_imageMap == value)
					return;
				_imageMap = value;
				if (_coll != null)
					_coll.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether cell text is displayed next to the image.
		/// </summary>
		public bool ImageAndText
		{
			get 
			{ 
				return (_flags & RowColFlags.ImageAndText) != 0; 
			}
			set
			{
				if (ImageAndText == value)
					return;
				SetFlags(RowColFlags.ImageAndText, value);
				if (_coll != null)
					_coll.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}
		/// <summary>
		/// Gets or sets an object that maps the contents of non-fixed cells
		/// onto strings to be displayed inside the cells.
		/// </summary>
		/// <remarks><para>
		/// The <b>Column.DataMap</b> property sets an object that maps contents onto display strings.
		/// One common use of this property is to implement combo columns. For more on combo columns,
		/// and to see how to use this property, see <see cref="T:ComboList">ComboList</see>.
		/// </para><para>
		/// The <see cref="C1FlexGrid.GetDataDisplay"/> method uses the DataMap also, if such map exist, searching
		/// for the data indicated as parameter, to return the corresponding display string.
		/// </para></remarks>
		public IDictionary DataMap 
		{ 
			get 
			{
				return _dataMap;
			}
			set
			{
				if (_dataMap == value)
				return;
				_dataMap = value;
				if (_coll != null)
					_coll.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}
		/// <summary>
		/// Gets or sets the items used in dropdown lists in the grid.
		/// </summary>
		/// <remarks><para>
		/// Dropdown, or combo lists, appear in cells that use the Combo
		/// editing structure. Combo lists may be defined in two ways by the
		/// <b>ComboList</b> property:
		/// </para>
		/// <list type="table">
		/// <item>
		///		<term><b>Column to use for contents.</b></term>
		///		<description>
		///		Expressed as a single number, for example the string "2", in which
		///		case the contents of that column (without repeats) will be displayed
		///		in the dropdown list.
		///		</description>
		/// </item>
		/// <item>
		///		<term><b>Our own list.</b></term>
		///		<description>
		///		Displayed by separating entries with a pipe delimiter and putting
		///		the entire string in quotes. Including an empty field will display
		///		an empty string within the list as well as in the cell (once
		///		selected). Example: ComboList = "|A|B" displays an empty string, A
		///		and B. If you need to include straight quotes in a string, include
		///		two in a row.
		///		</description>
		/// </item>
		/// </list>
		/// <para>
		/// When the dropdown list is displayed, the edit control will work as a
		/// drop-list combo-box if no list item has "|" in it, otherwise the
		/// first cell in each dropdown item will be used by the edit control,
		/// and a combo-list drop-down will appear and later officiate as the
		/// source of display items for the cell.
		/// </para></remarks>
		[
		DefaultValue(null)
		]
		public string ComboList
		{ 
			get 
			{ 
				return(_comboList);
			}
			set
			{
				if (_comboList == value)
					return;
				_comboList = value;
				if (_coll != null)
					_coll.NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}
		
		/// <summary>
		/// Clears some part or all of the contents of the row or column.
		/// </summary>
		/// <param name="clear"><see cref="ClearFlags"/> representing the part of the
		/// <see cref="C1FlexGrid"/> to clear. The default is ClearFlags.Both.</param>
		/// <remarks><para>
		/// The <b>Clear</b> method clears the portions of the grid specified by the
		/// <i>clearflags</i> parameter, and either all rows or columns that are
		/// defined in the column collection, or currently selected cells.
		/// </para></remarks>
		public virtual void Clear(ClearFlags clear)
		{
			if ((clear & ClearFlags.UserData) != 0)
			{
				_userData = null;
			}
			// content
			if ((clear & ClearFlags.Content) != 0)
			{
				// edit mask is part of the content
				_dataType = null;
				// The DataType field is cleared directly, so the alignment and format side effects
				// of the DataType setter do not run.
				_editMask = _comboList = null;
				_imageMap = _dataMap = null;
			}
			// styling
			if ((clear & ClearFlags.Style) != 0)
			{
				_format = null;
				_style = _styleFixed = null;
			}
			// Clearing everything also reverts the hidden, selected, merge and edit settings and
			// returns the size to the default.
			if (clear == ClearFlags.All)
			{
				_flags = RowColFlags.None;
				_size = -1;
			}
			SetDirty();
		}
		#endregion

		// internal interface:
		/// <summary>
		/// Gets or sets the size of the row or column (-1 for the default size).
		/// </summary>
		internal int Size
		{
			get { return _size; }
			set
			{
				if (_size == value)
					return;
				_size = value;
				SetDirty();
				if (_coll != null)
					_coll.NotifyViews(GridChangedTypeEnum.GridChanged);
			}
		}
		
		internal int SizeDisplay
		{
			get 
			{
				// Hidden entries have a display size of 0. Otherwise the size is clamped to
				// minSize and, when positive, maxSize; for example min 10, max 100 and size 150
				// give 100.
				if (!Visible)
					return 0;
				if (_coll == null)
					return Math.Max(0, _size);
				// use the default size if not set, then apply minsize/maxsize
				int size = (_size < 0 ? _coll._defaultSize : _size);
				if (size < _coll._minSize) size = _coll._minSize;
				if (_coll._maxSize > 0 && size > _coll._maxSize) size = _coll._maxSize;
				return size;
			}
			set 
			{
				// Setting a display size always makes the entry visible.
				Visible = true;
				Size = value;
			}
		}

		internal int Beg
		{
			get 
			{
				if (_coll == null)
					return 0;
				// Reading Beg may trigger a full layout pass when the collection is dirty.
				if (_coll._dirty) 
					_coll.Update();
				return _offset;
			}
		}
		
		internal int End
		{
			get { return Beg + SizeDisplay; }
		}

		internal void SetFlags(RowColFlags flags, bool flagsOn)
		{
			if (flagsOn)
				_flags |= flags;
			else
				_flags &= ~flags;
		}

		// returns true if flags changed
		internal bool ChangeFlags(RowColFlags flags, bool flagsOn)
		{
			RowColFlags old = _flags;
			if (flagsOn)
				_flags |= flags;
			else
				_flags &= ~flags;
			// Unlike SetFlags, this reports whether any bit changed, so callers can skip
			// notifications that are not needed.
			return (_flags != old);
		}

		internal void SetDirty()
		{
			if (_coll != null)
				_coll.SetDirty();
		}

		/// <summary>
		/// Disconnects the object from  the grid.
		/// </summary>
		internal RowCol Detach() 
		{
			// Only the back reference is cleared, and the object is not removed from the
			// collection's list; afterwards it reports Index -1 and sends no notifications.
			_coll = null;
			return this;
		}
	}
}
