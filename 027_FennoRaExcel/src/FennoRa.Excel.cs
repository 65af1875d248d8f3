using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
	#region ** class XLColumnCollection

	/// <summary>
	/// Represents a collection of columns in an <see cref="XLSheet"/>.
	/// </summary>
	public class XLColumnCollection : IEnumerable
	{
		private XLSheet _sheet;
		private List<XLColumn> _list;
		private int _frozen;

		internal XLColumnCollection(XLSheet sheet)
		{
			_sheet = sheet;
			_list = new List<XLColumn>();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		//--------------------------------------------------------------------------
		#region ** object model

		/// <summary>
		/// Gets the number of columns in the collection.
		/// </summary>
		public int Count
		{
			get { return _list.Count; }
		}
		/// <summary>
		/// Gets the <see cref="C1XLBook"/> that owns the parent <see cref="XLSheet"/>.
		/// </summary>
		public C1XLBook Book
		{
			get { return _sheet.Book; }
		}
		/// <summary>
		/// Gets the <see cref="XLSheet"/> that owns the collection.
		/// </summary>
		public XLSheet Sheet
		{
			get { return _sheet; }
		}
		/// <summary>
		/// Clears the collection.
		/// </summary>
		public void Clear()
		{
			// clear cell references
			foreach (XLRow row in _sheet.Rows)
			{
				// Dropping each row's cell list discards every cell, since cells are stored per
				// row by column index.
				row._cells = null;
			}

			// clear columns
			_list.Clear();
			_frozen = 0;
		}
		/// <summary>
		/// Adds a new <see cref="XLColumn"/>.
		/// </summary>
		/// <returns>The new <see cref="XLColumn"/>.</returns>
		public XLColumn Add()
		{
			return Insert(Count);
		}
		/// <summary>
		/// Adds an existing <see cref="XLColumn"/>.
		/// </summary>
		/// <param name="col">The <see cref="XLColumn"/> to add.</param>
		/// <returns>The <see cref="XLColumn"/> that was added.</returns>
		/// <exception cref="ArgumentException">
		/// The column exists in another sheet.
		/// </exception>
		public XLColumn Add(XLColumn col)
		{
			return Insert(Count, col);
		}
		/// <summary>
		/// Inserts a new <see cref="XLColumn"/>.
		/// </summary>
		/// <param name="index">Position where the column will be inserted.</param>
		/// <returns>The new <see cref="XLColumn"/>.</returns>
		/// <exception cref="ArgumentException">
		/// The number of columns in the sheet exceeds the maximum value.
		/// This can be configured by changing the <see cref="C1XLBook.MaxColumns"/> property.
		/// </exception>
		public XLColumn Insert(int index)
		{
			return Insert(index, new XLColumn());
		}
		/// <summary>
		/// Determines whether a <see cref="XLColumn"/> is in the collection.
		/// </summary>
		/// <param name="col">The <see cref="XLColumn"/> to locate.</param>
		/// <returns>True if the column is in the collection.</returns>
		public bool Contains(XLColumn col)
		{
			return _list.Contains(col);
		}
		/// <summary>
		/// Searches for the specified <see cref="XLColumn"/> and returns the zero-based
		/// index of the first occurrence within the collection.
		/// </summary>
		/// <param name="col">The <see cref="XLColumn"/> to locate.</param>
		/// <returns>
		/// The zero-based index of the first occurrence of the column within the collection,
		/// if found; otherwise, -1.</returns>
		public int IndexOf(XLColumn col)
		{
			return _list.IndexOf(col);
		}
		/// <summary>
		/// Removes the column at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the column to remove.</param>
		/// <returns>The <see cref="XLColumn"/> that was removed.</returns>
		public XLColumn RemoveAt(int index)
		{
			// An out-of-range index is passed to the list so it throws the list's own
			// ArgumentOutOfRangeException; without this, the indexer below would grow the
			// collection up to the index instead.
			if(index < 0 || index >= Count)
				_list.RemoveAt(index); //force exception
			return Remove(this[index]);
		}
		/// <summary>
		/// Inserts an existing <see cref="XLColumn"/> into the collection at the specified location.
		/// </summary>
		/// <param name="index">The zero-based index where the column should be inserted.</param>
		/// <param name="col">The <see cref="XLColumn"/> to insert.</param>
		/// <returns>The column that was inserted.</returns>
		/// <exception cref="ArgumentException">
		/// The column exists in another sheet.
		/// </exception>
		public XLColumn Insert(int index, XLColumn col)
		{
			// check that we can add this column
			var book = Book;
			// Without an owning book the limit falls back to 256 columns.
			int max = (book != null) ? book.MaxColumns : 256;
			string err;
			if (Count >= max)
			{
				err = Strings.TooManyColsFmt;
				err = string.Format(err, max);
				throw new ArgumentException(err);
			}
			// A column still listed in some sheet's collection, this one included, is rejected so
			// one instance never has two owners; a column whose _sheet is set but that was already
			// removed can be reused.
			if (col._sheet != null && col._sheet.Columns.Contains(col))
			{
				throw new ArgumentException(Strings.ColumnFromOtherSheet);
			}
			// add column and update missing cells
			if (book != null && !book._loading)
			{
				// update named ranges
				book.NamedRanges.ColumnCorrect(_sheet, index, +1);

				// update cell ranges
				foreach (XLCellRange rng in _sheet.MergedCells)
				{
					rng.ColumnCorrect(_sheet, index, +1);
				}

				// update formulas
				book._formulas.ColumnCorrect(_sheet, index, +1);
			}

			// update row cells
			foreach (var row in _sheet.Rows)
			{
				// keep sparse cell arrays sparse
				var cells = row._cells;
				if (cells != null)
				{
					// A cell list shorter than the insert point already treats the new column as
					// empty, so it stays short; longer lists get a null slot so later cells keep
					// their column.
					if (index < cells.Count)
					{
						cells.Insert(index, null);
					}
				}
			}

			// insert new column
			col._sheet = _sheet;
			_list.Insert(index, col);
			return col;
		}
		/// <summary>
		/// Removes a specific <see cref="XLColumn"/> from the collection.
		/// </summary>
		/// <param name="col">The <see cref="XLColumn"/> to remove.</param>
		/// <returns>The col that was removed.</returns>
		public XLColumn Remove(XLColumn col)
		{
			var book = Book;
			// The index must be read before the column leaves the list; if col is not in the
			// collection it is -1, and the corrections then start at column 0.
			int index = IndexOf(col);
			if (book != null)
			{
				// update named ranges
				book.NamedRanges.ColumnCorrect(_sheet, index + 1, -1);
			}

			var remove = new List<XLCellRange>();
			foreach (XLCellRange rng in _sheet.MergedCells)
			{
				// A merge that lies only in the removed column on this one sheet has nothing left
				// to cover, so it is dropped; all others are shifted or shrunk by ColumnCorrect.
				if (rng.SheetCount == 1 && rng.ColumnFrom == index && rng.ColumnTo == index)
				{
					remove.Add(rng);
				}
				else
				{
					rng.ColumnCorrect(_sheet, index + 1, -1);
				}
			}
			// Merges are removed after the loop because removing from MergedCells while
			// enumerating it would invalidate the enumerator.
			foreach(var rng in remove)
			{
				_sheet.MergedCells.Remove(rng);
			}

			// update formulas
			if (book != null)
			{
				book._formulas.ColumnCorrect(_sheet, index + 1, -1);
			}
			
			// remove cells
			foreach (var row in _sheet.Rows)
			{
				var cells = row._cells;
				// Rows whose sparse cell list ends before the removed column have nothing to
				// shift.
				if (cells != null && index < cells.Count)
				{
					cells.RemoveAt(index);
				}
			}

			// remove column
			_list.Remove(col);
			return col;
		}
		/// <summary>
		/// Gets the column at the specified index, adding columns as needed.
		/// </summary>
		/// <param name="index">Index of the column to get.</param>
		/// <returns>The <see cref="XLColumn"/> at the specified index.</returns>
		public XLColumn this[int index]
		{
			get
			{
				// Reading past the end appends default columns, so this[5] on an empty collection
				// creates six columns; each Add can throw once MaxColumns is reached.
				while (Count <= index)
				{
					Add();
				}
				return _list[index];
			}
		}
		/// <summary>
		/// Gets or sets the number of columns that remain fixed when the worksheet is scrolled.
		/// </summary>
		public int Frozen
		{
			get { return _frozen; }
			// Negative values are stored as 0.
			set { _frozen = Math.Max(0, value); }
		}
		#endregion

		// ** implementation

		// clone
		internal XLColumnCollection Clone(XLSheet sheet)
		{
			// create new collection
			var cc = new XLColumnCollection(sheet);
			// Columns are added straight to the list, skipping Insert, so the clone neither checks
			// MaxColumns nor shifts references that the cloned sheet already carries.
			cc.Frozen = this.Frozen;

			// add new columns
			for (int i = 0; i < this.Count; i++)
			{
				var col = this[i].Clone();
				col._sheet = sheet;
				cc._list.Add(col);
			}

			// done
			return cc;
		}
	}

	#endregion

	#region ** class XLRow

	/// <summary>
	/// Represents a row in a <see cref="XLSheet"/>.
	/// </summary>
	public class XLRow : ICloneable
	{
		internal XLSheet _sheet;
		internal bool _hidden;
		internal bool _collapsed;
		internal bool _pageBreak;
		internal XLStyle _style;
		internal int _ixfe;
		/// <summary>
		/// -1 means no explicit height; 0 is a height the Visible setter treats specially.
		/// </summary>
		internal int _height = -1;
		internal int _outlineLevel;
		internal List<XLCell> _cells;

		/// <summary>
		/// Initializes a new instance of an <see cref="XLRow"/>.
		/// </summary>
		public XLRow()
		{
		}

		object ICloneable.Clone()
		{
			return Clone();
		}
		/// <summary>
		/// Clones the <see cref="XLRow"/>.
		/// </summary>
		/// <returns>An unparented clone of the original <see cref="XLRow"/>.</returns>
		public XLRow Clone()
		{
			XLRow row = Clone(_sheet);
			row._sheet = null;
			return row;
		}
		internal XLRow Clone(XLSheet sheet)
		{
			// clone basic properties
			XLRow row = (XLRow)MemberwiseClone();
			row._sheet = sheet;

			// clone cells
			if (_cells != null)
			{
				row._cells = new List<XLCell>();
				foreach (XLCell cell in _cells)
				{
					// Null entries are kept so every cloned cell stays at the same column index.
					if (cell == null)
					{
						row._cells.Add(null);
					}
					else
					{
						XLCell newCell = cell.Clone(sheet);
						row._cells.Add(newCell);
					}
				}
			}

			// done
			return row;
		}

		/// <summary>
		/// Gets or sets a value that indicates whether the row is visible.
		/// </summary>
		public bool Visible
		{
			get { return !_hidden; }
			set 
			{
				// A row made visible while its height is 0 would still not show, so the height
				// goes back to the default.
				if (value && _height == 0)
				{
					_height = -1;
				}
				_hidden = !value;
			}
		}
		/// <summary>
		/// Gets or sets a value that indicates whether there is a page break immediately
		/// before this row when the sheet is printed.
		/// </summary>
		public bool PageBreak
		{
			get { return _pageBreak; }
			set { _pageBreak = value; }
		}
		/// <summary>
		/// Gets or sets the height of the row, or -1 if the row has no explicit height.
		/// </summary>
		public int Height 
		{
			// Any negative stored height reads as -1.
			get { return _height >= 0 ? _height : -1; }
			set { _height = (value >= 0 ? value : -1); }
		}
		/// <summary>
		/// Gets or sets a value that determines the style of all the cells in the row.
		/// </summary>
		/// <remarks>
		/// <para>If you need to clear the style of the cells in a row, just assign a <b>null</b> value
		/// to the row's <see cref="Style"/> property.</para>
		/// </remarks>
		public XLStyle Style
		{
			get { return _style; }
			set { _style = value; }
		}
		/// <summary>
		/// Gets the <see cref="XLSheet"/> that owns the <see cref="XLRow"/>.
		/// </summary>
		public XLSheet Sheet
		{
			get { return _sheet; }
		}
		/// <summary>
		/// Gets the <see cref="C1XLBook"/> that owns the <see cref="XLSheet"/> that owns the <see cref="XLRow"/>.
		/// </summary>
		public C1XLBook Book
		{
			get
			{
				if (_sheet == null) return null;
				return _sheet.Book;
			}
		}
		/// <summary>
		/// Gets a value that indicates whether this <see cref="XLRow"/> displays subtotals.
		/// </summary>
		public bool IsSubtotal
		{
			// Any outline level above 0 counts as a subtotal row.
			get { return _outlineLevel > 0; }
		}
		/// <summary>
		/// Gets or sets the outline level for this <see cref="XLRow"/>.
		/// </summary>
		public int OutlineLevel
		{
			get { return _outlineLevel; }
			set { _outlineLevel = value; }
		}
		/// <summary>
		/// Gets or set a value that indicates whether the <see cref="XLRow"/> is collapsed.
		/// </summary>
		public bool Collapsed
		{
			get { return _collapsed; }
			set { _collapsed = value; }
		}
	}

	#endregion

	#region ** class XLColumn

	/// <summary>
	/// Represents a column in a <see cref="XLSheet"/>.
	/// </summary>
	public class XLColumn : ICloneable
	{
		internal XLSheet _sheet;
		internal int _width;
		internal bool _hidden;
		internal bool _collapsed;
		internal bool _pageBreak;
		internal XLStyle _style;
		internal int _ixfe;
		internal int _outlineLevel;

		/// <summary>
		/// Initializes a new instance of an <see cref="XLColumn"/>.
		/// </summary>
		public XLColumn()
		{
			// -1 marks a column with no explicit width.
			_width = -1;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}
		/// <summary>
		/// Clones the <see cref="XLColumn"/>.
		/// </summary>
		/// <returns>An unparented clone of the original <see cref="XLColumn"/>.</returns>
		public XLColumn Clone()
		{
			XLColumn col = (XLColumn)MemberwiseClone();
			col._sheet = null;
			return col;
		}

		/// <summary>
		/// Gets or sets a value that indicates whether the column is visible.
		/// </summary>
		public bool Visible
		{
			get { return !_hidden; }
			set 
			{
				// As with rows, a zero width would keep a visible column hidden, so it reverts to
				// the default.
				if (value && _width == 0)
				{
					_width = -1;
				}
				_hidden = !value; 
			}
		}
		/// <summary>
		/// Gets or sets a value that indicates whether there is a page break immediately
		/// before this column when the sheet is printed.
		/// </summary>
		public bool PageBreak
		{
			get { return _pageBreak; }
			set { _pageBreak = value; }
		}
		/// <summary>
		/// Gets or sets the width of a column in twips, or -1 if the column has no explicit width.
		/// </summary>
		public int Width 
		{
			get
			{
				// The stored width is in 1/256 of a character; with TwipsPerChar 120, a stored 512
				// reads as 512 * 120 / 256 = 240 twips.
				if (_width >= 0 && Book != null)
				{
					return (int)Math.Round(_width * Book.TwipsPerChar / 256.0f, 0);
				}
				return -1;
			}
			set
			{
				// The reverse conversion: with TwipsPerChar 120, setting 240 stores 240 * 256 /
				// 120 = 512. Without an owning book there is no TwipsPerChar, so the width is
				// stored as unset.
				_width = value < 0 || Book == null ? -1 : (int)Math.Round(value * 256.0f / Book.TwipsPerChar, 0);
			}
		}
		/// <summary>
		/// Gets or sets a value that determines the style of all the cells in the column.
		/// </summary>
		/// <remarks>
		/// <para>If you need to clear the style of the cells in a column, just assign a <b>null</b> value
		/// to the column's <see cref="Style"/> property.</para>
		/// </remarks>
		public XLStyle Style
		{
			get { return _style; }
			set { _style = value; }
		}
		/// <summary>
		/// Gets the <see cref="XLSheet"/> that owns the <see cref="XLColumn"/>.
		/// </summary>
		public XLSheet Sheet
		{
			get { return _sheet; }
		}
		/// <summary>
		/// Gets the <see cref="C1XLBook"/> that owns the <see cref="XLSheet"/> that owns the <see cref="XLColumn"/>.
		/// </summary>
		public C1XLBook Book
		{
			get
			{
				if (_sheet == null) return null;
				return _sheet.Book;
			}
		}
		/// <summary>
		/// Gets a value that indicates whether this <see cref="XLColumn"/> displays subtotals.
		/// </summary>
		public bool IsSubtotal
		{
			get { return _outlineLevel > 0; }
		}
		/// <summary>
		/// Gets or sets the outline level for this <see cref="XLColumn"/>.
		/// </summary>
		public int OutlineLevel
		{
			get { return _outlineLevel; }
			set { _outlineLevel = value; }
		}
		/// <summary>
		/// Gets or set a value that indicates whether the <see cref="XLColumn"/> is collapsed.
		/// </summary>
		public bool Collapsed
		{
			get { return _collapsed; }
			set { _collapsed = value; }
		}
	}

	#endregion

	#region ** XLSheetCollection

	/// <summary>
	/// Represents a collection of <see cref="XLSheet"/> objects.
	/// </summary>
	public class XLSheetCollection : IEnumerable
	{
		#region ** fields

		private C1XLBook _book;
		private List<XLSheet> _list;
		private int _firstIndex;
		private int _selectedIndex;

		#endregion

		#region ** ctor

		internal XLSheetCollection(C1XLBook book)
		{
			_book = book;
			_list = new List<XLSheet>();
			// Index 0 is kept even while the collection is empty; UpdateSelectedIndex resets
			// out-of-range values to 0.
			_selectedIndex = 0; // select first sheet by default
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}
		#endregion

		//--------------------------------------------------------------------------
		#region ** object model

		/// <summary>
		/// Gets the number of <see cref="XLSheet"/> objects in the collection.
		/// </summary>
		public int Count
		{
			get { return _list.Count; }
		}
		/// <summary>
		/// Gets the <see cref="C1XLBook"/> that owns the collection.
		/// </summary>
		public C1XLBook Book
		{
			get { return _book; }
		}
		/// <summary>
		/// Creates a new <see cref="XLSheet"/> and adds it to the end of the collection.
		/// </summary>
		/// <returns>The new <see cref="XLSheet"/>.</returns>
		public XLSheet Add()
		{
			return Insert(Count);
		}
		/// <summary>
		/// Adds an existing <see cref="XLSheet"/> to end the collection.
		/// </summary>
		/// <param name="sheet">The <see cref="XLSheet"/> to add.</param>
		/// <returns>The <see cref="XLSheet"/> that was added.</returns>
		/// <exception cref="ArgumentException">
		/// The sheet already exists in a different book, or the name of an existing sheet
		/// is being used.
		/// </exception>
		public XLSheet Add(XLSheet sheet)
		{
			return Insert(Count, sheet);
		}
		/// <summary>
		/// Inserts a new <see cref="XLSheet"/> into the collection at the specified index.
		/// </summary>
		/// <param name="index">Location where the sheet will be inserted.</param>
		/// <returns>The worksheet that was added.</returns>
		public XLSheet Insert(int index)
		{
			return Insert(index, new XLSheet(Book));
		}
		/// <summary>
		/// Determines whether an <see cref="XLSheet"/> is in the collection.
		/// </summary>
		/// <param name="sheet">The sheet.</param>
		/// <returns>True if the sheet is in the collection.</returns>
		public bool Contains(XLSheet sheet)
		{
			return _list.Contains(sheet);
		}
		/// <summary>
		/// Determines whether a worksheet with a given name is in the collection.
		/// </summary>
		/// <param name="sheetName">Name of the <see cref="XLSheet"/> to find.</param>
		/// <returns>
		/// True if a worksheet exists with the given name, otherwise, returns false.
		/// </returns>
		public bool Contains(String sheetName)
		{
			return IndexOf(sheetName) > -1;
		}
		/// <summary>
		/// Searches for the specified <see cref="XLSheet"/> and returns the zero-based
		/// index of the first occurrence within the collection.
		/// </summary>
		/// <param name="sheet">The <see cref="XLSheet"/> to locate.</param>
		/// <returns>The zero-based index of the first occurrence of the sheet within the collection.</returns>
		public int IndexOf(XLSheet sheet)
		{
			return _list.IndexOf(sheet);
		}
		/// <summary>
		/// Removes the specified <see cref="XLSheet"/> from the collection.
		/// </summary>
		/// <param name="sheet">The <see cref="XLSheet"/> to remove.</param>
		public void Remove(XLSheet sheet)
		{
			// References are corrected while the sheet is still in the book, since corrections
			// need to know which sheet is going away.
			UpdateBeforeRemove(sheet);
			_list.Remove(sheet);
			UpdateSelectedIndex();
		}
		/// <summary>
		/// Removes the <see cref="XLSheet"/> the specified index.
		/// </summary>
		/// <param name="index">Index of the worksheet to remove.</param>
		public void RemoveAt(int index)
		{
			UpdateBeforeRemove(_list[index]);
			_list.RemoveAt(index);
			UpdateSelectedIndex();
		}
		/// <summary>
		/// Clears the collection.
		/// </summary>
		public void Clear()
		{
			// update book
			foreach (var sheet in _list)
			{
				UpdateBeforeRemove(sheet);
			}

			// clear sheets
			_list.Clear();
			UpdateSelectedIndex();
		}
		/// <summary>
		/// Creates a new <see cref="XLSheet"/> with the specified name name and adds it to the collection.
		/// </summary>
		/// <param name="name">Name of the new <see cref="XLSheet"/>.</param>
		/// <returns>The new <see cref="XLSheet"/>.</returns>
		public XLSheet Add(string name)
		{
			var sheet = new XLSheet(_book);
			// Name is set after construction because, as noted, the name logic needs the Sheets
			// collection in place.
			sheet.Name = name; // can't do this in ctor! (needs Sheets collection in place)
			return Add(sheet);
		}
		/// <summary>
		/// Removes a sheet with a given name from the collection.
		/// </summary>
		/// <param name="name">Name of the sheet to remove.</param>
		public void Remove(string name)
		{
			int index = IndexOf(name);
			if (index < 0)
			{
				string err = Strings.SheetNotFoundFmt;
				throw new IndexOutOfRangeException(string.Format(err, name));
			}
			else
			{
				RemoveAt(index);
				// RemoveAt already ran this update; calling it again leaves the indices unchanged.
				UpdateSelectedIndex();
			}
		}
		/// <summary>
		/// Inserts an existing <see cref="XLSheet"/> into the collection at a specified location.
		/// </summary>
		/// <param name="index">Location at which to insert the <see cref="XLSheet"/>.</param>
		/// <param name="sheet">The <see cref="XLSheet"/> to insert.</param>
		/// <returns>Returns <see cref="XLSheet"/>.</returns>
		public XLSheet Insert(int index, XLSheet sheet)
		{
			// prevent add if sheets belong to different book objects
			if (sheet.Book != this.Book && sheet.Book != null && sheet.Book.Sheets.Contains(sheet))
			{
				string err = Strings.SheetFromOtherBook;
				throw new ArgumentException(err);
			}

			// prevent add if sheet is already in collection
			if (this.Contains(sheet))
			{
				string err = Strings.SheetAlreadyInBook;
				throw new ArgumentException(err);
			}

			// prevent add if a sheet with the same name already exists
			if (Contains(sheet.Name))
			{
				string err = Strings.DuplicateSheetName;
				throw new ArgumentException(err);
			}

			// adding to collection: set book to this one
			sheet._book = this.Book;

			// add sheet
			_list.Insert(index, sheet);
			UpdateSelectedIndex();
			return sheet;
		}
		/// <summary>
		/// Searches for the specified worksheet name and returns the zero-based
		/// index of the first occurrence within the collection.
		/// </summary>
		/// <param name="name">Name of the <see cref="XLSheet"/> to locate.</param>
		/// <returns>
		/// The zero-based index of the first occurrence of the sheet within
		/// the collection, or -1 if no worksheet exists with that name.
		/// </returns>
		public int IndexOf(String name)
		{
			int index = -1;
			foreach (var sheet in _list)
			{
				// Ordinal, case-insensitive matching; the first match wins.
				if (string.Compare(sheet.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
				{
					index = _list.IndexOf(sheet);
					break;
				}
			}
			return index;
		}
		/// <summary>
		/// Gets or sets the index of the first sheet to show when the workbook is displayed.
		/// </summary>
		public int FirstIndex 
		{
			get { return _firstIndex; }
			set 
			{ 
				_firstIndex = value;
				UpdateSelectedIndex();
			}
		}
		/// <summary>
		/// Gets or sets the index of the selected sheet.
		/// </summary>
		public int SelectedIndex
		{
			get { return _selectedIndex; }
			set 
			{
				_selectedIndex = value;
				UpdateSelectedIndex();
			}
		}
		/// <summary>
		/// Gets the <see cref="XLSheet"/> at the specified index.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1043:UseIntegralOrStringArgumentForIndexers")] 
		public XLSheet this[int index]
		{
			get { return _list[index]; }
		}
		/// <summary>
		/// Gets the <see cref="XLSheet"/> with the specified name.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1043:UseIntegralOrStringArgumentForIndexers")]
		public XLSheet this[string name]
		{
			get
			{
				int index = IndexOf(name);
				if (index < 0)
				{
					string err = Strings.SheetNotFoundFmt;
					throw new IndexOutOfRangeException(String.Format(err, name));
				}
				return _list[index];
			}
		}
		#endregion

		// ** implementation

		/// <summary>
		/// Clones this collection for a new <see cref="C1XLBook"/>.
		/// </summary>
		/// <param name="book">The new <see cref="C1XLBook"/> that will own the collection.</param>
		/// <returns>A copy of this collection.</returns>
		internal XLSheetCollection Clone(C1XLBook book)
		{
			// create new collection
			var sc = new XLSheetCollection(book);
			// The selected index is copied but FirstIndex is not, so the clone starts with
			// FirstIndex 0.
			sc._selectedIndex = this._selectedIndex;

			// add new worksheets
			for (int i = 0; i < this.Count; i++)
			{
				var sheet = this[i].Clone(book);
				// Sheets are added directly to the list, skipping Insert's ownership and name
				// checks, as the cloned sheets come from a collection that already passed them.
				sc._list.Add(sheet);
			}

			// done
			return sc;
		}
		private void UpdateBeforeRemove(XLSheet sheet)
		{
			// ignore sheets not in the Book
			if (sheet == null
				|| sheet.Book == null)
				return;

			// fix named ranges
			for (int i = 0; i < sheet.Book.NamedRanges.Count; i++)
			{
				var rng = sheet.Book.NamedRanges[i];
				// OnRemovingSheet returning true means the range is dropped; i is stepped back so
				// the range that moves into this slot is not skipped.
				if (rng.OnRemovingSheet(sheet))
				{
					// named range should be removed.
					// next range will fit in the current position.
					sheet.Book.NamedRanges.Remove(rng);
					i--;
				}
			}

			// fix formulas referencing this sheet
			sheet.Book._formulas.SheetCorrect(sheet, -1);
		}
		private void UpdateSelectedIndex()
		{
			// FirstIndex is clamped to the sheet range; with no sheets Count - 1 is -1, so it
			// becomes -1.
			if (_firstIndex < 0)
			{
				_firstIndex = 0;
			}
			else if (_firstIndex > Count - 1)
			{
				_firstIndex = Count - 1;
			}
			// A selection before the first shown sheet or past the end falls back to 0, not to
			// FirstIndex, so with FirstIndex 2 and an out-of-range selection, the selected sheet
			// is 0.
			if (_selectedIndex < _firstIndex || _selectedIndex > Count - 1)
			{
				_selectedIndex = 0;
			}
		}
	}

	#endregion
}
