/*
 * Keeps a grid's rows, columns, per-cell extras and styles, and routes every cell read and write
 * either to the attached data source or to per-row lists indexed by each column's data index. When
 * the grid is bound, the data source is used only for scrollable, non-node rows; fixed cells and
 * subtotal rows are always stored locally. Each change ends in NotifyViews, which revalidates the
 * selection after structural changes, syncs the data source cursor on AfterSelChange and raises
 * OnGridChanged for the views. Display text is built by GetDataDisplay from data maps, formats and
 * image maps, and find, clipboard copy and subtotal captions all use it. Subtotal turns Redraw
 * off, inserts node rows through InsertSubtotalRow using Aggregate for the values, then restores
 * Redraw.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using C1.Win.C1FlexGrid.Util;
using C1.Win.C1FlexGrid.Util.Styles;

namespace C1.Win.C1FlexGrid
{
	// Implements C1FlexGrid data model
	internal class GridModel
	{
		//----------------------------------------------------------------------
		#region ** fields

		// constructor: save settings, create objects
		internal GridModel(int rows, int cols, int fixedRows, int fixedCols)
		{
			// Redraw starts on, so the first switch to false and back to true revalidates the
			// selection and repaints.
			_redraw = true;
			// GetClipSeparator reads index 0 as the column separator and index 1 as the row
			// separator, so this string needs at least two characters.
			_clipSeparators = "\t\r";
			// The width becomes every column's default width and the height every row's default
			// height.
			_defCellSize = new Size(75,18);
			_dataSource = new GridDataSource();
			_selHandler = new GridSelHandler(this);
			_tree = new GridTree(this);
			_styles = new CellStyleCollection(this);
			_subtotPos = SubtotalPositionEnum.AboveData;
			_cols = new ColumnCollection(this, cols, fixedCols, _defCellSize.Width);
			_rows = new RowCollection(this, rows, fixedRows, _defCellSize.Height);
			// This is raised last so that the LayoutChanged branch, which resets the selection and
			// calls Validate, runs after both collections exist.
			NotifyViews(GridChangedTypeEnum.LayoutChanged);
		}

		/// <summary>
		/// Defaults to 50 rows and 10 columns, with one fixed row and one fixed column among them.
		/// </summary>
		internal GridModel() : this(50, 10, 1, 1)
		{
		}

		// row and column collections
		internal RowCollection		_rows;
		internal ColumnCollection	_cols;

		// selections / current cell
		internal GridSelHandler _selHandler;

		// outline (tree of nodes)
		internal GridTree _tree;

		// styles in data model
		internal CellStyleCollection _styles;

		// bound to data source
		internal GridDataSource _dataSource;

		// defaults
		internal Size _defCellSize;
		internal Image _buttonImage;
		/// <summary>
		/// Changing this through SubtotalPosition first removes every existing subtotal row.
		/// </summary>
		internal SubtotalPositionEnum _subtotPos;

		// misc
		internal Column _mouseSortCol;
		internal bool _redraw;
		/// <summary>
		/// Recomputed by OnStyleChanged each time a style changes.
		/// </summary>
		internal bool _transparent;
		internal string _clipSeparators;
		/// <summary>
		/// Grid-wide fallback that GetCellComboList returns when neither the column nor the row has
		/// a list.
		/// </summary>
		internal string _comboList;
		/// <summary>
		/// Grid-wide fallback that GetCellEditMask returns when neither the column nor the row has
		/// a mask.
		/// </summary>
		internal string _editMask;

		/// <summary>
		/// This flag is not read anywhere in this class.
		/// </summary>
		internal bool _designMode;

		// the grid control that shows this model
		internal C1FlexGridBase _view;

		#endregion

		//----------------------------------------------------------------------
		#region ** events
		// event to notify views of changes
		private GridChangedEventHandler _gridChanged;

		/// <summary>
		/// The accessors are marked Synchronized, so adding and removing handlers take a lock on
		/// this instance.
		/// </summary>
		internal event GridChangedEventHandler OnGridChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add	
			{
				_gridChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove	
			{
				_gridChanged -= value;
			}
		}
		#endregion

		//----------------------------------------------------------------------
		#region ** internal methods

		// event that is triggered when the style changes
		internal void OnStyleChanged(object sender, StyleEventArgs e)
		{
			// update transparency
			_transparent = false;
			// The grid counts as transparent as soon as any style has a back color with alpha
			// below 255, and the loop stops at the first such style.
			foreach (CellStyle cs in _styles)
			{
				if (cs.BackColor.A != 255)
				{
					_transparent = true;
					break;
				}
			}

			NotifyViews(GridChangedTypeEnum.RepaintGrid);
		}

		/// <summary>
		/// Valid indexes run from 0 to Count-1 and include the fixed rows; IsBadCol applies the
		/// same range to columns.
		/// </summary>
		internal bool IsBadRow(int row)
		{
			return (row < 0 || row >= _rows.Count);
		}

		internal bool IsBadCol(int col)
		{
			return (col < 0 || col >= _cols.Count);
		}

		internal bool IsBadRowCol(int row, int col)
		{
			return IsBadRow(row) || IsBadCol(col);
		}

		internal virtual Rectangle GetCellRect(int row, int col)
		{
			// No bounds check is done; the rectangle is built from the column's Left and display
			// width and the row's Top and display height.
			return new Rectangle(_cols[col].Left, _rows[row].Top, _cols[col].WidthDisplay, _rows[row].HeightDisplay);
		}

		internal virtual void NotifyViews(GridChangedTypeEnum action, int r1, int c1, int r2, int c2)
		{
			// Only row or column moves, additions and removals, and LayoutChanged, revalidate the
			// selection. Repaint and selection events skip this step.
			bool validate = false;
			switch (action)
			{
				case GridChangedTypeEnum.RowMoved:
				case GridChangedTypeEnum.RowAdded:
				case GridChangedTypeEnum.RowRemoved:
				case GridChangedTypeEnum.ColMoved:
				case GridChangedTypeEnum.ColAdded:
				case GridChangedTypeEnum.ColRemoved:
					validate = true;
					break;

				case GridChangedTypeEnum.LayoutChanged:
					// A layout change first drops the current selection to (-2,-2) so that
					// Validate can rebuild it for the new layout.
					_selHandler._range = new CellRange(this, -2, -2);
					validate = true;
					break;
			}
			if (validate)
			{
				_selHandler.Validate();
			}

			// Updating the data source cursor while a selection change event
			// is being processed can cause unpredictable results on the UI
			// (e.g. current cell moves somewhere else instead of where user
			// is expecting). So we won't update the data source's cursor position
			// on any selection change event except the AfterSelChange event
			if (IsDataBound() && action == GridChangedTypeEnum.AfterSelChange)
			{
				_dataSource.UpdateCursor();
			}

			if (_gridChanged != null)
			{
				// Handlers get the raw coordinates. The shorter overloads below pass -1 for every
				// coordinate they do not have.
				_gridChanged(this, new GridChangedEventArgs(action, r1,c1,r2,c2));
			}
		}

		internal virtual void NotifyViews(GridChangedTypeEnum action, CellRange rg)
		{
			NotifyViews(action, rg.r1, rg.c1, rg.r2, rg.c2);
		}

		internal virtual void NotifyViews(GridChangedTypeEnum action, int row, int col)
		{
			// Used for single-cell notifications, so the second corner is sent as (-1,-1).
			NotifyViews(action, row, col, -1, -1);
		}

		internal virtual void NotifyViews(GridChangedTypeEnum action)
		{
			NotifyViews(action, -1, -1, -1, -1);
		}

		internal bool Redraw
		{
			get { return _redraw; }
			// Only a change to true does work: it revalidates the selection and raises
			// GridChanged. Setting false only stores the flag, and setting the current value does
			// nothing.
			set 
			{ 
				if (_redraw != value)
				{
					_redraw = value;
					if (_redraw)
					{
						_selHandler.Validate();
						NotifyViews(GridChangedTypeEnum.GridChanged);
					}
				}
			}
		}

		internal virtual int FindRow(string strFind, int rowStart, int col, bool caseSensitive, bool fullMatch, bool wrap)
		{
			// A null or empty search string returns rowStart itself instead of -1.
			if (strFind == null || strFind.Length == 0)
				return rowStart;

			// not-too-elegantly doing the search twice if the first pass fails (it won't happen usually)
			string s;
			int n = strFind.Length;
			bool fIgnoreCase = !caseSensitive;
			// The first pass runs from rowStart to the last row. When wrap is set, the second pass
			// starts at the first scrollable row and stops before rowStart.
			for (int r = rowStart; r < _rows.Count; r++)
			{
				s = GetDataDisplay(r, col);
				// With fullMatch, only texts of the same length are compared. Otherwise the first
				// n characters are compared as a prefix: "ab" matches "Abc" when case is ignored.
				if (s != null && (!fullMatch || s.Length == n))
				{
					if (String.Compare(strFind, 0, s, 0, n, fIgnoreCase) == 0)
					{
						return r;
					}
				}
			}
			if (wrap)
			{
				for (int r = _rows.Fixed; r < rowStart; r++)
				{
					s = GetDataDisplay(r, col);
					if (s != null && (!fullMatch || s.Length == n))
					{
						if (String.Compare(strFind, 0, s, 0, n, fIgnoreCase) == 0)
						{
							return r;
						}
					}
				}
			}
			return -1;
		}

		internal virtual int FindRow(object objFind, int rowStart, int col, bool wrap)
		{
			for (int r = rowStart; r < _rows.Count; r++)
			{
				// Equality is decided by Types.Compare returning 0. There is no early exit for a
				// null value, and the wrap pass mirrors the string overload.
				if (Types.Compare(objFind, GetData(r, col)) == 0)
				{
					return r;
				}
			}
			if (wrap)
			{
				for (int r = _rows.Fixed; r < rowStart; r++)
				{
					if (Types.Compare(objFind, GetData(r, col)) == 0)
					{
						return r;
					}
				}
			}
			return -1;
		}
		
		internal virtual void Sort(int index, int count, IComparer compare)
		{
			// sort by reference
			ArrayList arr = (ArrayList)_rows._items.Clone();
			arr.Sort(index, count, compare);
			_rows._items = arr;

			// update everything
			_rows.SetDirty();
			NotifyViews(GridChangedTypeEnum.RowMoved);
		}

		internal virtual void Sort(SortFlags order, CellRange rg)
		{
			// let data source sort things if we're data-bound
			if (IsDataBound())
			{
				// A bound grid hands sorting to the data source with only the column span; the row
				// span is ignored.
				_dataSource.Sort(order, rg.c1, rg.c2);
				return;
			}

			// save selection
			CellRange rgSel = _selHandler._range;
			// This is compared before Normalize, so the selection is restored only when the caller
			// passed exactly the current selection range.
			bool restoreSel = rg.Equals(_selHandler._range);
			
			// normalize range
			rg.Normalize();
			
			// prepare comparer
			GridRowComparer compare = new GridRowComparer(this, order, rg.c1, rg.c2);

			// save initial order
			for (int r = rg.r1; r <= rg.r2; r++)
			{
				// Stores each row's position before sorting in _index, which the rows carry into
				// the comparison.
				_rows[r]._index = r;
			}

			// sort all node groups
			ArrayList arr = (ArrayList)_rows._items.Clone();
			// Only runs of consecutive data rows are sorted, and node rows stay where they are.
			// Example: range rows 1 to 6 with nodes at 1 and 4 sorts rows 2 to 3, then rows 5 to
			// 6.
			for (int r = rg.r1; r <= rg.r2; )
			{
				// find beginning of group
				for (; r <= rg.r2 && _rows[r].IsNode; r++)
				{
				}

				// find end of group
				int rEnd;
				for (rEnd = r; rEnd <= rg.r2-1; rEnd++)
				{
					if (_rows[rEnd+1].IsNode)
						break;
				}

				// sort group of data rows
				if (r <= rg.r2)
				{
					// A run of a single row needs no sort. After the run, r moves to the row that
					// follows it, which is either a node or past the range.
					if (rEnd > r)
						arr.Sort(r, rEnd-r+1, compare);
					r = rEnd+1;
				}
			}
			_rows._items = arr;

			// restore selections
			if (restoreSel)
				_selHandler.SaveRange(rgSel);

			// update everything
			_rows.SetDirty();
			NotifyViews(GridChangedTypeEnum.RowMoved);
		}

		internal virtual void ShowSortAt(SortFlags order, int col)
		{
			// mouse is over header: force sort-glyph display
			_mouseSortCol = null;
			if (!IsBadCol(col))
			{
				_mouseSortCol = _cols[col];
				if (order != SortFlags.UseColSort)
				{
					_mouseSortCol.Sort = order;
				}
			}
			// Asks for a repaint of row 0, passing -1 for both columns.
			NotifyViews(GridChangedTypeEnum.RepaintRange, 0, -1, 0, -1);
		}
		
		internal bool IsCellFixed(int row, int col)
		{
			return _rows.IsFixed(row) || _cols.IsFixed(col);
		}

		internal bool IsCellFrozen(int row, int col)
		{
			return _rows.IsFrozen(row) || _cols.IsFrozen(col);
		}

		internal bool IsCellSelected(int row, int col)
		{
			return _selHandler.IsCellSelected(row, col);
		}

		internal bool IsCellCursor(int row, int col)
		{
			return _selHandler.IsCellCursor(row, col);
		}

		internal Style GetStyle(CellStyleEnum s)
		{
			return _styles[s]._style;
		}

		// get the style to display a cell
		internal virtual Style GetStyleDisplay(int row, int col)
		{
			// Fixed takes precedence over frozen, and frozen over the alternating styles. Row
			// parity is counted from the first scrollable row: with one fixed row, row 1 gives
			// offset 0 and gets Alternate, and row 2 gets Normal.
			Style sBase = IsCellFixed(row, col)  ? GetStyle(CellStyleEnum.Fixed)
				: IsCellFrozen(row, col) ? GetStyle(CellStyleEnum.Frozen)
				: ((row - _rows.Fixed)%2 == 0 ? GetStyle(CellStyleEnum.Alternate)
				: GetStyle(CellStyleEnum.Normal));
			return ComposeCustomStyle(sBase, row, col);
		}

		// compose custom styles
		internal virtual Style ComposeCustomStyle(Style sBase, int row, int col)
		{
			// The row style is applied first, then the column style, then the cell style. Each
			// non-null style is parented onto the chain built so far, and the result becomes the
			// new chain.
			Style s = GetCellStyle(row, col);
			// Fixed rows use the column's _styleFixed. In the same way, fixed columns use the
			// row's _styleFixed on the next line.
			Style sc = row >= _rows.Fixed ? _cols[col]._style : _cols[col]._styleFixed;
			Style sr = col >= _cols.Fixed ? _rows[row]._style : _rows[row]._styleFixed;
			if (sr != null) sBase = sr.SetParent(sBase, false);
			if (sc != null) sBase = sc.SetParent(sBase, false);
			if (s  != null) sBase = s.SetParent(sBase, false);

			// Returns the most specific style that exists, which now has the less specific ones as
			// parents. If none exists, the base style is returned.
			return (s != null) ? s : (sc != null) ? sc : (sr != null) ? sr : sBase;
		} 

		// gets a cell if it exists, creating the row if necessary
		internal virtual CellInfo GetCellInfo(int row, int col, bool create)
		{
			// Cell extras are stored by the column's _dataIndex, not by the display index col.
			int dataCol = _cols[col]._dataIndex;
			ArrayList arr = _rows[row]._cellInfo;

			// already there?
			if (arr != null)
			{
				if (dataCol < arr.Count)
				{
					if (arr[dataCol] != null)
					{
						return (CellInfo)arr[dataCol];
					}
				}
			}

			// give up?
			if (!create)
			{
				return null;
			}

			// create
			if (arr == null)
			{
				// The list is allocated with room for every column. Example: dataCol 3 in an empty
				// list adds four nulls and then puts the new CellInfo at index 3.
				arr = new ArrayList(_cols.Count);
				_rows[row]._cellInfo = arr;
			}
			if (arr.Capacity < _cols.Count)
			{
				arr.Capacity = _cols.Count;
			}
			while (arr.Count <= dataCol)
			{
 				arr.Add(null);
			}
			CellInfo c = new CellInfo();
			arr[dataCol] = c;
			return c;
		}

		internal virtual Style GetCellStyle(int row, int col)
		{
			CellInfo c = GetCellInfo(row, col, false);
			return (c == null) ? null : c._style;
		}

		internal virtual void SetCellStyle(int row, int col, Style style)
		{
			// A CellInfo is created only when a non-null style is set. Clearing a cell that has
			// none returns early without a repaint; the image, check and user-data setters follow
			// the same pattern.
			CellInfo c = GetCellInfo(row, col, style != null);
			if (c == null)
			{
				return;
			}
			c._style = style;

			NotifyViews(GridChangedTypeEnum.RepaintRange, row, col);
			return;
		}

		internal virtual CheckEnum GetCellCheck(int row, int col)
		{
			if (ShowValueAsCheck(row, col))
			{
				// The cell value is converted to bool. Any non-null result other than false shows
				// as Checked, and a null value shows as Unchecked.
				object cd = Types.Coerce(GetData(row, col), typeof(bool));
				if (cd != null && !cd.Equals(false))
				{
					return CheckEnum.Checked;
				}
				return CheckEnum.Unchecked;
			}
			CellInfo c = GetCellInfo(row, col, false);
			return (c == null) ? CheckEnum.None : c._check;
		}
		
		internal virtual void SetCellCheck(int row, int col, CheckEnum check)
		{
			if (ShowValueAsCheck(row, col))
			{
				// Only Checked and TSChecked store true; every other state, including None, stores
				// false into the cell data.
				bool val = check == CheckEnum.Checked || check == CheckEnum.TSChecked;
				SetData(row, col, val);
				return;
			}
			CellInfo c = GetCellInfo(row, col, check != CheckEnum.None);
			if (c == null)
			{
				return;
			}
			c._check = check;

			NotifyViews(GridChangedTypeEnum.RepaintRange, row, col);
			return;
		}

		/// <summary>
		/// A value shows as a check box only in a scrollable cell of bool type with no data map and
		/// no format.
		/// </summary>
		internal bool ShowValueAsCheck(int row, int col)
		{
			if (IsCellFixed(row, col))
				return false;
			if (GetCellDataType(row, col) != typeof(bool))
				return false;
			if (GetCellDataMap(row, col) != null)
				return false;
			if (GetCellFormat(row, col) != null)
				return false;
			return true;
		}

		internal virtual Image GetCellImage(int row, int col)
		{
			CellInfo c = GetCellInfo(row, col, false);
			return (c == null) ? null : c._image;
		}

		internal virtual void SetCellImage(int row, int col, Image img)
		{
			CellInfo c = GetCellInfo(row, col, img != null);
			if (c == null)
			{
				return;
			}
			c._image = img;

			NotifyViews(GridChangedTypeEnum.RepaintRange, row, col);
			return;
		}

		internal virtual object GetCellUserData(int row, int col)
		{
			CellInfo c = GetCellInfo(row, col, false);
			return (c == null) ? null : c._userData;
		}

		internal virtual void SetCellUserData(int row, int col, object o)
		{
			CellInfo c = GetCellInfo(row, col, o != null);
			if (c == null)
			{
				return;
			}
			// Unlike the other setters, this one raises no repaint notification.
			c._userData = o;
			return;
		}

		internal Image ButtonImage
		{
			get { return _buttonImage; }
			set
			{
				_buttonImage = value;
				NotifyViews(GridChangedTypeEnum.RepaintGrid);
			}
		}

		// gets the contents of a cell
		internal virtual object GetData(int row, int col)
		{
			// Fixed cells and node rows never go to the data source, even when the grid is bound.
			if (IsDataBound() && !IsCellFixed(row, col) && !_rows[row].IsNode)
			{
				return _dataSource.GetData(row, col);
			}

			int i = _cols[col]._dataIndex;
			ArrayList arr = _rows[row]._cellData;
			// A missing list, or one shorter than the data index, reads as null.
			return (arr != null && i < arr.Count) ? arr[i] : null;
		}

		// sets the contents of a cell, possibly growing row as necessary
		internal virtual bool SetData(int row, int col, object data, bool coerce)
		{
			bool fixedCell = IsCellFixed(row, col);

			// pass to data binding if appropriate
			if (IsDataBound() && !fixedCell && !_rows[row].IsNode)
			{
				// A bound write reports the data source's result and skips local coercion.
				if (!_dataSource.SetData(row, col, data))
					return false;
				NotifyViews(GridChangedTypeEnum.RepaintCell, row, col);
				return true;
			}

			// do type conversion from text if not fixed
			if (coerce && !fixedCell && data != null)
			{
				// Fixed cells and null values are never coerced. A value that cannot be converted
				// to the cell's type is refused with false, and nothing is stored.
				data = Types.Coerce(data, GetCellDataType(row, col));
				if (data == null)
					return false;
			}

			// set value
			int i = _cols[col]._dataIndex;
			ArrayList arr = _rows[row]._cellData;
			if (arr == null)
			{
				// The list is padded with nulls up to the data index, in the same way GetCellInfo
				// pads its list.
				arr = new ArrayList(_cols.Count);
				_rows[row]._cellData = arr;
			}
			if (arr.Capacity < _cols.Count)
			{
				arr.Capacity = _cols.Count;
			}
			while (arr.Count <= i)
			{
 				arr.Add(null);
			}
			arr[i] = data;

			NotifyViews(GridChangedTypeEnum.RepaintCell, row, col);
			return true;
		}
		internal virtual bool SetData(int row, int col, object data)
		{
			// Defaults to coercing, so pasted text is converted to each cell's data type.
			return SetData(row, col, data, true);
		}

		// ** getting/setting the text for a cell

		// get the display text for a cell, also set image and alignment
		internal virtual string GetDataDisplay(int row, int col, out Image img, out CheckEnum chk)
		{
			// Precedence: an explicit cell image comes first, then an Image stored as data, which
			// returns null text, then an image-map image.
			chk = GetCellCheck(row, col);
			img = GetCellImage(row, col);

			// return an explicit image if set
			if (img == null)
			{
				if (GetCellDataType(row, col) == typeof(Image))
				{
					img = GetData(row, col) as Image;
					if (img != null)
					{
						return null;
					}
				}
			}

			// return value with overridden display string
			if (img == null)
			{
				img = GetCellImageFromMap(row, col);
				// When the image map gives an image and ImageAndText is off, the text is empty;
				// otherwise the normal text is returned with it.
				if (img != null && !GetCellImageWithText(row, col))
				{
					return string.Empty;
				}
			}
			return GetDataDisplay(row, col);
		}
		
		// get the display text for a cell
		internal virtual string GetDataDisplay(int row, int col)
		{
			object val = GetData(row, col);
			if (val == null)
			{
				return string.Empty;
			}
			bool fixedCell = IsCellFixed(row, col);

			// convert enums: when data-mapping we need the actual value to show the description
			if (IsDataBound() && !fixedCell && !_rows[row].IsNode && val.GetType() != _cols[col].DataType && _cols[col].DataType != null && _cols[col].DataType.IsEnum)
			{
				// When bound, a value whose type differs from the column's enum type is converted
				// to text by the data source.
				return _dataSource.ConvertToString(val, col);
			}

			// return value with overridden display string
			IDictionary map = GetCellDataMap(row, col);
			// A data-map entry overrides both the format and ToString.
			if (map != null && map.Contains(val))
			{
				return map[val].ToString();
			}

			// get format string
			string format = fixedCell ? null : GetCellFormat(row, col);
			if (format == null || format.Length == 0)
			{
				return val.ToString();
			}

			// format using provided string
			try
			{
				// special check for bool values. supports text;text, e.g. "Yes;No" would show No/Yes
				if (val is bool && format.IndexOf(";") > -1)
				{
					string[] s = format.Split(';');
					// The first part is used for true and the second for false: with "Yes;No",
					// true shows Yes.
					return s[(bool)val ? 0 : 1];
				}

				if (val is IFormattable)
				{
					return ((IFormattable)val).ToString(format, CultureInfo.CurrentCulture);
				}
			}
			catch { }
			// Reached when formatting throws, when the value is not IFormattable, or when the
			// value is not bool but the format contains ';'.
			return val.ToString();
		}

		// get column type by row/col
		internal Type GetCellDataType(int row, int col)
		{
			// The column's setting wins, and the row's is used only when the column has none.
			// Format, data map and image map use the same order, and combo list and edit mask add
			// the grid-wide value as a last fallback.
			Type t = _cols[col]._dataType;
			if (t == null)
			{
				t = _rows[row]._dataType;
			}
			return t;
		}

		internal string GetCellFormat(int row, int col)
		{
			string textFormat = _cols[col]._format;
			if (textFormat == null)
			{
				textFormat =  _rows[row]._format;
			}
			return textFormat;
		}
		
		internal string GetCellComboList(int row, int col)
		{
			if (_cols[col]._comboList != null)
			{
				return _cols[col]._comboList;
			}
			if (_rows[row]._comboList != null)
			{
				return _rows[row]._comboList;
			}
			return _comboList;
		}

		internal string GetCellEditMask(int row, int col)
		{
			if (_cols[col]._editMask != null)
			{
				return _cols[col]._editMask;
			}
			if (_rows[row]._editMask != null)
			{
				return _rows[row]._editMask;
			}
			return _editMask;
		}

		internal IDictionary GetCellDataMap(int row, int col)
		{
			if (_cols[col]._dataMap != null)
			{
				return _cols[col]._dataMap;
			}
			if (_rows[row]._dataMap != null)
			{
				return _rows[row]._dataMap;
			}
			return null;
		}

		internal IDictionary GetCellImageMap(int row, int col)
		{
			if (_cols[col]._imageMap != null)
			{
				return _cols[col]._imageMap;
			}
			if (_rows[row]._imageMap != null)
			{
				return _rows[row]._imageMap;
			}
			return null;
		}

		// get cell image from map if provided
		internal Image GetCellImageFromMap(int row, int col)
		{
			// don't get images for fixed cells
			if (row < _rows.Fixed || col < _cols.Fixed)
			{
				return null;
			}

			// check for map
			IDictionary map = GetCellImageMap(row, col);
			if (map == null)
			{
				return null;
			}

			// return image
			object val = GetData(row, col);
			if (val != null && map.Contains(val))
			{
				return (Image)map[val];
			}
			// A null value, or one missing from the map, falls back to the entry keyed by an empty
			// string.
			return (Image)map[string.Empty];
		}
		
		internal bool GetCellImageWithText(int row, int col)
		{
			// When the column has an image map, the column's ImageAndText decides. Otherwise the
			// row's setting applies, but only if the row has an image map.
			if (_cols[col]._imageMap != null)
			{
				return _cols[col].ImageAndText;
			}
			return _rows[row]._imageMap != null && _rows[row].ImageAndText;
		}

		internal void ClearCell(int row, int col, ClearFlags clear)
		{
			if ((clear & ClearFlags.Content) != 0)
			{
				// Content clearing writes null without coercion and then drops the image and
				// check. The check reset also clears a bool value shown as a check.
				SetData(row, col, null, false);
				SetCellImage(row, col, null);
				SetCellCheck(row, col, CheckEnum.None);
			}
			if ((clear & ClearFlags.UserData) != 0)
			{
				SetCellUserData(row, col, null);
			}
			if ((clear & ClearFlags.Style) != 0)
			{
				SetCellStyle(row, col, null);
			}
		}

		internal void Clear(ClearFlags flags, CellRange rg)
		{
			rg.Normalize();
			for (int r = rg.r1; r <= rg.r2; r++)
			{
				for (int c = rg.c1; c <= rg.c2; c++)
				{
					ClearCell(r, c, flags);
				}
			}

			// A single GridChanged is raised after the loop, in addition to the per-cell repaints
			// raised by the setters.
			NotifyViews(GridChangedTypeEnum.GridChanged);
		}

		// return the clip separator to use	
		internal char GetClipSeparator(bool row, bool sysSep)
		{
			// System separators are a carriage return between rows and a tab between columns.
			// Otherwise the characters come from _clipSeparators.
			return sysSep ? (row ? '\r' : '\t') : _clipSeparators[row ? 1 : 0];
		}

		// extract selection from grid using clipboard format
		internal string GetClipSelRows(bool sysSep)
		{
			// get separators to use
			string sepRow = sysSep ? string.Concat("\r", "\n") : GetClipSeparator(true, sysSep).ToString();
			char sepCol = GetClipSeparator(false, sysSep);

			// get selection
			string s = string.Empty;
			// Every row, fixed ones included, is checked for selection, but only the scrollable
			// columns are copied.
			for (int r = 0; r < _rows.Count; r++)
			{
				if (_rows[r].Selected)
				{
					if (s.Length > 0) s += sepRow;
					for (int c = _cols.Fixed; c < _cols.Count; c++)
					{
						if (c > _cols.Fixed) s += sepCol;
						s += GetDataDisplay(r, c);
					}
				}
			}
			return s;
		}
	
		// get a range as a string
		internal string GetClipRange(CellRange rg, bool sysSep)
		{
			// get separators to use
			string sepRow = sysSep ? string.Concat("\r", "\n") : GetClipSeparator(true, sysSep).ToString();
			char sepCol = GetClipSeparator(false, sysSep);

			// get range
			rg.Normalize();
			string s = string.Empty;
			// Every cell of the normalized range is copied, including fixed cells, using display
			// text.
			for (int r = rg.r1; r <= rg.r2; r++)
			{
				if (r > rg.r1) s += sepRow;
				for (int c = rg.c1; c <= rg.c2; c++)
				{
					if (c > rg.c1) s += sepCol;
					s += GetDataDisplay(r, c);
				}
			}
			return s;
		}

		// paste a range from a string
		internal Size SetClipRange(CellRange rg, string s, bool sysSep)
		{
			rg.Normalize();

			// get separators to use
			char sepRow = GetClipSeparator(true, sysSep);
			char sepCol = GetClipSeparator(false, sysSep);

			// paste to range
			Size sz = new Size(0, 0);
			string[] rw = s.Split(sepRow);
			// Rows and columns that fall outside the target range are dropped, and cells in the
			// range with no matching text are left unchanged.
			for (int r = 0; r < rw.Length && rg.r1 + r <= rg.r2; r++)
			{
				string rowText = rw[r];
                // Removes the LF left over from a CR LF pair. Example: "a\tb\r\nc\td\r\n" splits
                // into "a\tb", "\nc\td" and "\n", which become two rows and an empty last piece.
                if (sepRow == '\r' && rowText.Length > 0 && rowText[0] == '\n')
                    rowText = rowText.Substring(1);
                // With system separators, the empty piece after a final row separator is skipped.
                // The example above therefore returns a size of 2 by 2.
                if (sysSep &&
					rowText.Length == 0 && r == rw.Length - 1)
                    break;

				sz.Height++;
				string[] cl = rowText.Split(sepCol);
				for (int c = 0; c < cl.Length && rg.c1 + c <= rg.c2; c++)
				{
					// Each piece goes through SetData with coercion. A failed conversion leaves
					// that cell unchanged but still counts toward the returned size.
					SetData(rg.r1 + r, rg.c1 + c, cl[c]);
					if (c + 1 > sz.Width)
					{
						sz.Width = c + 1;
					}
				}
			}
			return sz;
		}

		// ** data binding (adapters)

		// set data source/member
		internal void SetDataBinding(C1FlexGridBase view, object dataSource, string dataMember)
		{
			// These data-binding members pass straight through to the GridDataSource created in
			// the constructor.
			_dataSource.SetDataBinding(view, dataSource, dataMember);
		}

		internal object GetDataSource()
		{
			return _dataSource.GetDataSource();
		}

		internal void SetDataSource(C1FlexGridBase view, object newVal)
		{
			_dataSource.SetDataSource(view, newVal);
		}

		internal string GetDataMember()
		{
			return _dataSource.GetDataMember().BindingMember;
		}

		internal void SetDataMember(C1FlexGridBase view, string newVal)
		{
			_dataSource.SetDataMember(view, newVal);
		}

		// refresh data
		internal void RefreshData(C1FlexGridBase view, bool force)
		{
			_dataSource.RefreshData(view, force);
		}

		// check whether using data source or manual mode
		internal bool IsDataBound()
		{
			return _dataSource.IsDataBound();
		}

		// are we bound? throw exception if we're bound and are trying to call unbound methods
		internal void AssertNotBound()
		{
			// Unbound-only operations call this so that a bound grid raises the data source's
			// invalid-action error.
			if (IsDataBound())
			{
				_dataSource.ThrowInvalidAction();
			}
		}

		#endregion

		//----------------------------------------------------------------------
		#region ** subtotals
		internal SubtotalPositionEnum SubtotalPosition
		{
			get { return _subtotPos; }
			set
			{
				// Existing subtotal rows are removed while the old position is still stored, and
				// only then is the new position saved.
				if (_subtotPos != value)
				{
					Subtotal(AggregateEnum.Clear, 0, 0, 0, 0, null);
					_subtotPos = value;
				}
			}
		}

		// aggregate over a range
		internal double Aggregate(AggregateEnum function, CellRange rg, AggregateFlags flags)
		{
			switch (function)
			{
				// Only real aggregate functions are accepted. Clear and None have nothing to
				// compute, and Percent is computed by InsertSubtotalRow from two Sum calls.
				case AggregateEnum.None:
				case AggregateEnum.Clear:
				case AggregateEnum.Percent:
					throw new ArgumentException("Invalid function for Aggregate.");
			}
			int rTop, rBottom, cLeft, cRight;
			rTop = rg.TopRow;
			rBottom = rg.BottomRow;
			cLeft = rg.LeftCol;
			cRight = rg.RightCol;

			// corner cases: invalid range
			if (cLeft < 0 || cRight < 0)
				return 0;
			
			// calculate flags
			GridTally t = new GridTally();
			bool selOnly = false;
			// A negative row bound means all scrollable rows, but only those that are selected are
			// counted.
			if (rTop < 0 || rBottom < 0)
			{
				rTop = _rows.Fixed;
				rBottom = _rows.Count - 1;
				selOnly = true;
			}
			bool excludeNodes = ((flags & AggregateFlags.ExcludeNodes) != 0);
			bool aggDates = ((flags & AggregateFlags.AggregateDates) != 0);

			// do agregate
			for (int r = rTop; r <= rBottom; r++)
			{
				if (!selOnly || _rows[r].Selected)
				{
					if (!excludeNodes || !_rows[r].IsNode)
					{
						for (int c = cLeft; c <= cRight; c++)
						{
							// total date columns by converting values to numbers
							if (aggDates)
							{
								object val = GetData(r, c);
								// With AggregateDates, only DateTime values are counted, as their
								// Ticks, and all other values in the range are ignored.
								if (val is DateTime) t.Tally((double)((DateTime)val).Ticks);
							}
							else
							{
								t.Tally(GetData(r, c));
							}
						}
					}
				}
			}
			return t.Value(function);
		}

		// insert subtotal
		internal void Subtotal(AggregateEnum function, int level, int groupFrom, int groupTo, int totalOn, string caption)
		{
			// Redraw is turned off during the work and the previous value is restored in finally.
			// If it was on, the selection is revalidated once and GridChanged is raised once.
			bool redraw = Redraw;
			Redraw = false;
			try
			{
				SubtotalInternal(function, level, groupFrom, groupTo, totalOn, caption);
			}
			finally
			{
				Redraw = redraw;
			}
		}
		internal void SubtotalInternal(AggregateEnum function, int level, int groupFrom, int groupTo, int totalOn, string caption)
		{
			// get rid of subtotals
			if (function == AggregateEnum.Clear)
			{
				// Removes every node row. r is stepped back so the row that moves into the freed
				// index is checked too.
				for (int r = _rows.Fixed; r < _rows.Count; r++)
				{
					if (_rows[r].IsNode)
					{
						_rows.RemoveInternal(r, false);
						r--;
					}
				}
				return;
			}
			
			// validate columns
			if (IsBadCol(groupFrom) || IsBadCol(groupTo) || groupFrom > groupTo)
			{
				// Invalid group columns are allowed only when both are -1, which treats the whole
				// grid as a single group.
				if (groupFrom != -1 || groupTo != -1)
				{
					throw new ArgumentException("Invalid parameters 'groupFrom', 'groupTo' in call to Subtotal method.");
				}
			}
			if (function != AggregateEnum.None)
			{
				if (IsBadCol(totalOn))
				{
					throw new ArgumentException("Invalid parameter 'totalOn' in call to Subtotal method.");
				}
			}
			
			// if percentage, get grand total
			double grandTotal = 0;
			if (function == AggregateEnum.Percent && totalOn >= 0 && totalOn < _cols.Count)
			{
				CellRange rg = new CellRange(this, _rows.Fixed, totalOn, _rows.Count-1, totalOn);
				// The grand total for percentages sums every scrollable data row in the column,
				// leaving out existing node rows.
				grandTotal = Aggregate(AggregateEnum.Sum, rg, AggregateFlags.ExcludeNodes);
			}

			// insert subtotals
			int top = -1, bot = -1;
			for (int r = _rows.Fixed; r < _rows.Count; r++)
			{
				// do not add subtotals to or inside other subtotals
				if (!_rows[r].IsNode)
				{
					// detect change in top-left corner of group
					bool chg = false;
					// With no group columns, the first scrollable row covers the whole grid as one
					// group and inserts its subtotal at once.
					if (groupFrom == -1 && groupTo == -1)
					{
						if (r == _rows.Fixed)
						{
							top = _rows.Fixed;
							bot = _rows.Count - 1;
							chg = true;
						}
					}
					else if (bot > -1 && bot != r)
					{						
						// A group ends when any key column in the current row differs from the
						// group's last row, bot.
						for (int c = groupFrom; c <= groupTo; c++)
						{
							object v1 = GetData(r, c);
							object v2 = GetData(bot, c);
							if (Types.Compare(v1, v2) != 0)
							{
								chg = true;
								break;
							}
						}
					}

					// insert subtotal row
					if (chg)
					{
						// The subtotal row is always inserted before the current row, so r comes
						// back as the index just before the shifted current row. After r++ that
						// row starts the next group. Example: keys A,A,B at rows 1 to 3 with
						// AboveData gives a node at 1 and continues at the B row, now at 4.
						r = InsertSubtotalRow(function, level, groupFrom, groupTo, totalOn, caption, top, bot, grandTotal);
						top = bot = -1;
					}
					else
					{
						if (top < 0) top = r;
						bot = r;
					}
				}
			}

			// insert last row
			if (bot >= 0)
			{
				// The last group never sees a key change inside the loop, so its subtotal is
				// inserted here.
				InsertSubtotalRow(function, level, groupFrom, groupTo, totalOn, caption, top, bot, grandTotal);
			}
		}
		private int InsertSubtotalRow(AggregateEnum function, int level, int groupFrom, int groupTo, int totalOn, string caption, int top, int bot, double grandTotal)
		{
			// get value to aggregate
			object val = null;
			if (function != AggregateEnum.None)
			{
				CellRange rg = new CellRange(this, top, totalOn, bot, totalOn);

				// disable aggregation on nodes; total date columns by converting values to numbers
				bool isDate = _cols[totalOn].DataType == typeof(DateTime);
				AggregateFlags aggFlags = AggregateFlags.ExcludeNodes;
				if (isDate) aggFlags |= AggregateFlags.AggregateDates;

                if (function == AggregateEnum.Percent)
				{
					// Group sum divided by grand total, times 100. Example: 25 of 200 gives 12.5,
					// and a zero grand total gives 0.
					val = (grandTotal != 0) ? Aggregate(AggregateEnum.Sum, rg, aggFlags) / grandTotal * 100.0 : 0;
				}
				else
				{
					val = Aggregate(function, rg, aggFlags);
					if (isDate)
					{
						switch (function)
						{
							case AggregateEnum.Average:
							case AggregateEnum.Max:
							case AggregateEnum.Min:
								val = new DateTime((long)(double)val);
								break;
						}
					}
				}
			}

			// add row at top/bottom
			bool above = (_subtotPos == SubtotalPositionEnum.AboveData);
			int at = 0;
			if (above)
			{
				at = top;
				// Above the data, the new row goes above any adjacent node rows of the same or a
				// deeper level, so outer totals sit above inner ones.
				for (; at > _rows.Fixed && _rows[at-1].IsNode && _rows[at-1]._nodeLevel >= level; at--)
				{
				}
			}
			else
			{
				at = bot + 1;
				// Below the data, the insertion point moves down past following node rows of the
				// same or a deeper level.
				for (; at < _rows.Count-1 && _rows[at+1].IsNode && _rows[at+1]._nodeLevel >= level; at++)
				{
				}
			}

			// if we're at the end and there's already a subtotal row then we're done
			bool done = at < _rows.Count && _rows[at].IsNode && _rows[at]._nodeLevel == level;
			if (!done)
			{
				// create node
				Row row = _rows.InsertInternal(at, false, true);
				row._nodeLevel = (short)level;
				// The level is clamped to the range -1 to 5 when picking a style. Example: level 7
				// uses Subtotal0+5; the node keeps its real level.
				int clampedLevel = level;
				if (clampedLevel < -1) clampedLevel = -1;
				if (clampedLevel > 5) clampedLevel = 5;
				row.Style = _styles[(int)CellStyleEnum.Subtotal0 + clampedLevel];
			}

			if (val != null)
			{
				// add value
				SetData(at, totalOn, val, false);
			}

			// get text from original range
			if (!done)
			{
				int root;
				if (above)
				{
					// get text from first non-node row
					for (root = at+1; root < _rows.Count-1 && _rows[root].IsNode; root++)
					{
					}
				}
				else
				{
					// get text from last non-node row
					for (root = at-1; root > _rows.Fixed && _rows[root].IsNode; root--)
					{
					}
				}
				// set caption to a group-by string
				if (caption == null)
				{
					// default is to copy source values
					if (groupFrom > -1)
					{
						// Without a caption, the node copies the group's key values from that data
						// row, unconverted.
						for (int c = groupFrom; c <= groupTo; c++)
						{
							SetData(at, c, GetData(root, c), false);
						}
					}
				}
				else
				{
					// fill caption
					if (!IsBadCol(_tree.Column))
					{
						// set caption as user wants
						if (groupFrom > -1)
						{
							// "{0}" is filled with the display text of the last group column,
							// while "{0:…}" gets the raw value so its format applies. Example:
							// "Total {0}" with "East" shown gives "Total East".
							if (caption.IndexOf("{0}") > -1)
							{
								caption = string.Format(CultureInfo.CurrentCulture, caption, GetDataDisplay(root, groupTo));
							}
							else if (caption.IndexOf("{0:") > -1)
							{
								caption = string.Format(CultureInfo.CurrentCulture, caption, GetData(root, groupTo));
							}
						}
						// The caption goes only into the tree column and is skipped when that
						// column is invalid.
						SetData(at, _tree.Column, caption, false);
					}
				}
			}
			// Returns the index where the caller resumes scanning: one past the old bot when a row
			// was inserted, or bot itself when an existing node was reused.
			return done ? bot : bot+1;
		}

		// check the type of children
		//  0 = no children
		//  1 = data node
		internal int CheckNodeChildren(int row, int level)
		{
			int res = 0;
			bool above = (_subtotPos == SubtotalPositionEnum.AboveData);
			// Looks at the neighbour on the data side of the node: the row below when subtotals
			// sit above the data, the row above otherwise. A node at the edge of the grid has no
			// children.
			if (above)
			{
				if (row >= _rows.Count-1) return 0;
				if (!_rows[row+1].IsNode) res |= 1;
			}
			else
			{
				if (row <= _rows.Fixed) return 0;
				if (!_rows[row-1].IsNode) res |= 1;
			}

			bool isNode = _rows[row].IsNode;
			return res;
		}
		#endregion
	}
}
