using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using C1.Win.C1FlexGrid.Util.Styles;
using C1.Win.C1FlexGrid.Util;

namespace C1.Win.C1FlexGrid
{
    // the data we need from the data source is separated in a class
	// for easier coding
	internal class GridDataSource
	{
		internal C1FlexGridBase _view;
		/// <summary>
		/// The data source object as given by the caller; binding goes through BindingContext with
		/// _bindingMember.
		/// </summary>
		internal object _dataSource;				// main data source we grab data
		internal CurrencyManager _currencyManager;	// lets us know about position changes
		internal BindingMemberInfo _bindingMember;	// hierachy into data source
		internal IBindingList _bindingList;			// lets us know about data source changes
		internal PropertyDescriptorCollection _props;

		// true after a value was written to the data source and not yet committed
		private bool _editing;

		#region internal DataBinding

		internal object GetDataSource()
		{
			return _dataSource;
		}

		internal void SetDataSource(C1FlexGridBase view, object newVal)
		{
			_view = view;
			SetDataSource(newVal, _bindingMember, false);
		}

		internal BindingMemberInfo GetDataMember()
		{
			return _bindingMember;
		}

		internal void SetDataMember(C1FlexGridBase view, string newVal)
		{
			_view = view;
			BindingMemberInfo old = _bindingMember;
			try
			{	// binding can throw exception
				// SetDataSource can assign _bindingMember before it throws, so the old member is
				// restored below to undo that partial change.
				SetDataSource(_dataSource, new BindingMemberInfo(newVal), false);
			}
			catch(Exception e)
			{
				_view.OnGridError(-1, -1, e, true);
				                    
				// restore old state if exception occurs
				_bindingMember = old;
			}
		}

		internal void SetDataBinding(C1FlexGridBase view, object dataSource, string dataMember)
		{
			_view = view;
			object oldDataSource = _dataSource;
			BindingMemberInfo old = _bindingMember;
			try
			{	// binding can throw exception
				SetDataSource(dataSource, new BindingMemberInfo(dataMember), false);
			}
			catch(Exception e)
			{
				_view.OnGridError(-1, -1, e, true);

				// restore old state if exception occurs
				_dataSource = oldDataSource;
				_bindingMember = old;
			}
		}

		internal void RefreshData(C1FlexGridBase view, bool force)
		{
			_view = view;
			SetDataSource(_dataSource, _bindingMember, force);
		}

		protected void SetDataSource(object ds, BindingMemberInfo bm, bool force)
		{
			// Reference comparison: an equal but different data source object counts as a change.
			bool chDS = (ds != _dataSource);
			bool chBM = !_bindingMember.Equals(bm);
			if (!chDS && !chBM && !force)
			{
				return;
			}

			if (_view != null)
			{
				// Pending edits are committed against the old source before the binding is torn
				// down.
				_view.FinishEditing(true);
			}
			
			// The Disposed handler is moved to the new source so disposing an old source no longer
			// unbinds the grid.
			if (_dataSource is System.ComponentModel.IComponent)
			{
				((System.ComponentModel.IComponent)_dataSource).Disposed -= new EventHandler(DataSourceDisposed);
			}

			_dataSource = ds;
			_bindingMember = bm;

			if (_dataSource is System.ComponentModel.IComponent)
			{
				((System.ComponentModel.IComponent)_dataSource).Disposed += new EventHandler(DataSourceDisposed);
			}

			CurrencyManager currencyManager = null;
			IBindingList bl = null;

			// DBNull and a missing BindingContext both leave the grid unbound with a null currency
			// manager.
			if (ds != null && _view.BindingContext != null && ds != System.Convert.DBNull)
			{	// bind to data source through binding manager
				currencyManager = (CurrencyManager)_view.BindingContext[ds, bm.BindingMember];
				bl = currencyManager.List as IBindingList;
			}
			// Handlers are only swapped when the manager or list object actually changes, so a
			// forced refresh keeps the subscriptions it already has.
			if (_currencyManager != currencyManager || _bindingList != bl)
			{	// shutdown previous binding manager and binding list
				// ListChanged is only subscribed when SupportsChangeNotification is true, so it is
				// only unsubscribed under the same condition.
				if (_bindingList != null && _bindingList.SupportsChangeNotification)
				{
					_bindingList.ListChanged -= new ListChangedEventHandler(BindingListChanged);
				}
				if (_currencyManager != null)
				{
					_currencyManager.PositionChanged -= new EventHandler(PositionChanged);
					_currencyManager.ItemChanged -= new ItemChangedEventHandler(CurrencyItemChanged);
				}

				// hook up new binding manager and binding list
				_currencyManager = currencyManager;
				_bindingList = bl;
				if (_currencyManager != null)
				{
					_currencyManager.PositionChanged += new EventHandler(PositionChanged);
					_currencyManager.ItemChanged += new ItemChangedEventHandler(CurrencyItemChanged);
				}
				if (_bindingList != null && _bindingList.SupportsChangeNotification)
				{
					_bindingList.ListChanged += new ListChangedEventHandler(BindingListChanged);
				}
			}
			if (_currencyManager != null)
			{
				if (chBM || chDS || force)
				{	// fill in stuff when things really change
					_props = _currencyManager.GetItemProperties();
					BindGrid();
				}
			}
			else if (_view != null)
			{
				// Unbound case: the grid is told to repaint, since no BindGrid runs.
				_view._grid.NotifyViews(GridChangedTypeEnum.GridChanged);
			}
		}
		protected void BindGrid()
		{
			bool redraw = _view._grid.Redraw;
			_view._grid.Redraw = false;
			try
			{
				// Rows are first cut back to the fixed rows so that no old data rows survive, then
				// grown to one row per record.
				_view.Rows.SetCount(_view.Rows.Fixed, false);
				_view.Rows.SetCount(_view.Rows.Fixed + _currencyManager.Count, false);	// add fixed!
				// Only the fixed columns are kept; every bound column is re-added from _props
				// below.
				if (_view.AutoGenerateColumns)
				{
					_view.Cols.Count = _view.Cols.Fixed;

					foreach (PropertyDescriptor pd in _props)
					{
						AddColumn(pd);
					}
				}
				// when a data source is bound, no row is selected by default
				_view.Row = -1;
				PositionChanged(this, null);
				_view.LeftCol = 0;
				UpdateSortGlyph();
				if (_view.AutoResize)
				{
					_view.AutoSizeCols(20);	// C1FlexGrid.RESIZE_MINWIDTH
				}
			}
			finally
			{
				// Redraw is restored and OnDataRefresh raised even if binding throws.
				_view._grid.Redraw = redraw;
				_view.OnDataRefresh(new ListChangedEventArgs(ListChangedType.Reset, -1, -1));
			}
		}

		internal void AddColumn(PropertyDescriptor pd)
		{
			Column c = _view.Cols.Add();
			c.Caption = pd.DisplayName;
			c.Name = pd.Name;
			c.AllowEditing = !pd.IsReadOnly;
			c.DataType = pd.PropertyType;

			// disable byte[], array/collection, picture editing
			if (c.DataType == typeof(byte[]))
			{
				// Binary and list-valued properties get hidden, read-only columns, but the columns
				// are still added, so column order still follows _props.
				c.Visible = c.AllowEditing = false;
			}

			// check if property is a collection or other list
			if (typeof(IList).IsAssignableFrom(c.DataType))
			{
				c.Visible = c.AllowEditing = false;
			}

			// images are not editable
			if (typeof(Image).IsAssignableFrom(c.DataType))
			{
				c.AllowEditing = false;
			}

			if (_currencyManager != null)
			{
				DataView dv = _currencyManager.List as DataView;
				// For a DataView, the DataColumn caption replaces the descriptor's display name.
				if (dv != null && dv.Table.Columns.Contains(pd.Name))
				{
					DataColumn dc = dv.Table.Columns[pd.Name];
					c.Caption = dc.Caption;
				}
			}
		}

		internal bool IsDataBound()
		{
			return (_currencyManager != null);
		}

		// update the sort glyph on the appropriate column
		internal bool UpdateSortGlyph()
		{
			GridModel gm = _view._grid;
			// The sort glyph is cleared first so every false return leaves no glyph showing.
			gm._mouseSortCol = null;

			if (_bindingList == null ||
				!_bindingList.SupportsSorting ||
				!_bindingList.IsSorted)
			{
				return false;
			}
			PropertyDescriptor pd = _bindingList.SortProperty;
			if (pd == null)
			{
				return false;
			}
			Column col = _view.Cols[pd.Name];
			if (col == null)
			{
				return false;
			}
			SortFlags order = (_bindingList.SortDirection == ListSortDirection.Ascending) ?
				SortFlags.Ascending : SortFlags.Descending;
			gm.ShowSortAt(order, col.Index);
			return true;
		}

		#region value conversion

		// convert the specified object to its string representation
		internal string ConvertToString(object data, int col)
		{
			return data.ToString();
		}
        
        #endregion

		#endregion

		#region internal data editing methods

		// get the data value from the data source (actual value)
		internal object GetData(int row, int col)
		{
			object val = null;
			try
			{	// user can grab data from multiple thread and cause exception...so just ignore!
				row = RecordIndex(row);
				object oRow = _currencyManager.List[row];
				PropertyDescriptor pd = _props[_view.Cols[col].Name];
				val = pd.GetValue(oRow);
			}
			catch (Exception e)
			{
				_view.OnGridError(row, col, e, true);
			}
			return val;
		}

		// set the new data value in the data source
		internal bool SetData(int row, int col, object data)
		{
			bool ok = false;

			// Unlike GetData, lookup failures here are not caught and reach the caller.
			row = RecordIndex(row);
			object oRow = _currencyManager.List[row];
			PropertyDescriptor pd = _props[_view.Cols[col].Name];

			try
			{	// try to set it exactly as requested
				pd.SetValue(oRow, data);
				ok = true;
			}
			catch {}

			// tough luck, maybe type conversion will help
			if (!ok)
			{
				object v = Types.Coerce(data, pd.PropertyType);
				// A null coercion result only counts as success when null was asked for; otherwise
				// the conversion failed and nothing is written.
				if (v != null || data == null)
				{
					try
					{
						_props[_view.Cols[col].Name].SetValue(oRow, v);
						ok = true;
					}
					catch {}
				}
			}
			if (ok)
			{
				IEditableObject o = oRow as IEditableObject;
				if (o != null)
				{
					// BeginEdit is called after the value is already written, and again on every
					// successful write.
					o.BeginEdit();
				}
				_editing = true;
			}
			return ok;
		}

		// forces unsaved changes to be saved, break out of edit state
		internal void OnLostFocus()
		{
			try
			{
				if (_editing)
				{
					// Commits through the currency manager only if SetData succeeded since the
					// last commit.
					_currencyManager.EndCurrentEdit();
				}
			}
			catch {}
			_editing = false;
		}

		// Add a new record and insert it in its proper place in the grid
		internal void InsertAt(int indexNew)
		{
			_currencyManager.AddNew();
			// AddNew is taken to append, so the new item is at the end of the list and is then
			// moved to indexNew.
			int ndx = _currencyManager.List.Count - 1;
			Move(ndx, indexNew);
		}

		// Move an item in the data source
		internal void Move(int indexOld, int indexNew)
		{
			if (indexOld == indexNew)
			{
				return;
			}
			object o = _currencyManager.List[indexOld];
			// Remove then insert: indexNew is read against the list after the removal.
			_currencyManager.List.RemoveAt(indexOld);
			_currencyManager.List.Insert(indexNew, o);
		}

		// remove data item from source
		internal void RemoveAt(int index)
		{
			_currencyManager.RemoveAt(index);
		}

		// sort rows by representative values: specify sorting order; the
		// sort order only applies to column sorting and must be Ascending
		// or Descending and we only should reference from these columns 
		internal bool Sort(SortFlags order, int c1, int c2)
		{
			// are we sorting a DataView?
			DataView dv = _bindingList as DataView;
			int c;
			if (dv != null)
			{
				// An empty sort string, when no column qualifies, clears any sort on the view.
				string strSort = string.Empty;
				for (c = c1; c <= c2; c++)
				{
					Column col = _view.Cols[c];
					// skip binary columns and columns without a matching property
					if (col.DataType == typeof(byte[]) ||
						col.Name == null || _props[col.Name] == null)
					{
						continue;
					}

					// use column sorting if requested
					SortFlags o = (order == SortFlags.UseColSort) ? col.Sort : order;

					// nothing to do (unsorted or alphanumeric sort)
					if ((o & (SortFlags.Ascending | SortFlags.Descending)) == 0)
					{
						continue;
					}

					if (strSort.Length > 0)
					{
						strSort += ", ";
					}
					// Column names are bracketed, and closing brackets inside them are escaped for
					// DataView sort syntax.
					strSort += "[" + col.Name.Replace("]", "\\]") + "]";
					if ((o & SortFlags.Descending) != 0)
					{
						strSort += " DESC";
					}
				}
				dv.Sort = strSort;
				return true;
			}

			// sort using the IBindingList - at most one column!
			if (_bindingList == null || !_bindingList.SupportsSorting)
			{
				return false;
			}
			// Iterate the columns backwards when sorting so the RemoveSort 
			// method that resets the List effectively does nothing. Having RemoveSort
			// right means that there can be only one column sorted at a time No 
			// need to iterate all the columns that'll never get sorted because of 
			// the reset
			bool sorted = false;
			// ApplySort keeps only one column, so the loop walks backwards and c1, the lowest
			// eligible column, is applied last and wins.
			for (c = c2; c >= c1; c--)
			{
				Column col = _view._grid._cols[c];
				// skip binary columns and columns without a matching property
				if (col.DataType == typeof(byte[]) ||
					col.Name == null || _props[col.Name]== null)
				{
					continue;
				}

				// use column sorting if requested
				SortFlags o = (order == SortFlags.UseColSort) ? col.Sort : order;

				// nothing to do (unsorted or alphanumeric sort)
				if ((o & (SortFlags.Ascending | SortFlags.Descending)) == 0)
				{
					continue;
				}

				// apply the sort
				ListSortDirection sortDir = 
					(o & SortFlags.Ascending) != 0 ?
					ListSortDirection.Ascending : ListSortDirection.Descending;
				_bindingList.ApplySort(_props[col.Name], sortDir);
				sorted = true;
			}

			// allow no sorting at all
			if (!sorted)
			{
				_bindingList.RemoveSort();
			}
			return true;
		}

		// use the column default sorting, equivalent to the above
		internal bool Sort(int c1, int c2)
		{
			return Sort(SortFlags.UseColSort, c1, c2);
		}

		#endregion

		#region internal utilities
		
		// called when data source is disposed
		private void DataSourceDisposed(object sender, EventArgs e)
		{
			// Forced unbind: the grid drops its rows and handlers when the source goes away.
			SetDataSource(null, new BindingMemberInfo(string.Empty), true);
		}

		// called when the row list in our data source changes
		private void BindingListChanged(object sender, ListChangedEventArgs e)
		{
			RowCollection rows;
			int index;

			int r = -1, c = -1;	// index of cell to update
			bool refreshed = false;

			switch (e.ListChangedType)
			{
				case ListChangedType.ItemChanged: // one row's data changed
					r = GridRowIndex(e.NewIndex);
					if (r < 0)
					{	// row isn't visible, refresh all rows when reposition occurs
						// An item changed outside the rows currently mapped to the grid causes a
						// full rebuild.
						goto case ListChangedType.Reset;
					}
					// c is still -1 here, so the repaint covers the row rather than one cell.
					_view._grid.NotifyViews(GridChangedTypeEnum.RepaintCell, r, c);
					refreshed = true;
					break;

				case ListChangedType.ItemAdded:   // a row was added
					rows = _view.Rows;
					index = GridRowIndex(e.NewIndex);
					if (index < 0)
					{
						index = rows.Count;		// append row
					}
					rows.InsertInternal(index, false, false);
					// After the insert, the last row's Index must equal the record count (fixed
					// rows included in Index); any mismatch means the mapping is off, so
					// everything is rebuilt.
					if (rows[rows.Count - 1].Index !=
						_currencyManager.Count)
					{	// can't determine index, refresh all
						goto case ListChangedType.Reset;
					}
					refreshed = true;
					break;

				case ListChangedType.ItemDeleted: // a row was deleted
					index = GridRowIndex(e.NewIndex);
					if (index < 0)
					{	// can't determine index, or record wasn't visible to start with
						// this will also be true when updating a filter
						goto case ListChangedType.Reset;
					}
					_view.Rows.RemoveInternal(index, false);	// remove old slot from grid
					PositionChanged(this, null);
					refreshed = true;
					break;

				case ListChangedType.ItemMoved:	  // row was moved from OldIndex to NewIndex
					int oldindex = GridRowIndex(e.OldIndex);
					int newindex = GridRowIndex(e.NewIndex);
					if (newindex < 0 || oldindex < 0)
					{	// don't know how to move records, or they weren't visible
						goto case ListChangedType.Reset;
					}
					_view.Rows.MoveInternal(oldindex, newindex, false);
					PositionChanged(this, null);
					refreshed = true;
					break;

				case ListChangedType.Reset:
					rows = _view.Rows;
					bool redraw = _view.Redraw;
					// empty is taken before rebuilding so column autosizing runs only when the
					// first records arrive.
					bool empty = (rows.Count <= rows.Fixed);
					try
					{
						_view.Redraw = false;
						rows.SetCount(rows.Fixed, false);
						rows.SetCount(rows.Fixed + _currencyManager.Count, false);
					}
					finally
					{
						_view.Redraw = redraw;
					}
					PositionChanged(this, null);
					bool notEmpty = (rows.Count > rows.Fixed);
					if (empty && notEmpty)
					{
						if (_view.AutoResize)
						{
							_view.AutoSizeCols(20);	// C1FlexGrid.RESIZE_MINWIDTH
						}
					}
					refreshed = true;
					break;

				case ListChangedType.PropertyDescriptorAdded:
					_props = _currencyManager.GetItemProperties();
					// This assumes the new property is the last descriptor in the list.
					AddColumn(_props[_props.Count - 1]);
					refreshed = true;
					break;

				case ListChangedType.PropertyDescriptorDeleted:
					PropertyDescriptorCollection propsNew = _currencyManager.GetItemProperties();
					int ndx;
					// Finds the first position where the old and new descriptor lists differ,
					// which is taken to be the removed property.
					for (ndx = 0; ndx < propsNew.Count; ndx ++)
					{
						if (!_props[ndx].Equals(propsNew[ndx]))
						{
							break;
						}
					}
					Column col = _view.Cols[_props[ndx].Name];
					if (col != null)
					{
						_view.Cols.Remove(col.Index);
						_props = propsNew;
						refreshed = true;
					}
					break;
			}
			UpdateSortGlyph();
			// Unhandled change types, and a deletion whose column is not found, end in a forced
			// full rebind.
			if (!refreshed)
			{
				RefreshData(_view, true);
				return;
			}
			_view.OnDataRefresh(e);
		}

		// called when the CurrencyManager item list has changed
		private void CurrencyItemChanged(object sender, ItemChangedEventArgs e)
		{
			if (e.Index < 0)
			{	// entire list was changed
				// If the list object is unchanged, ListChanged already covers it and a reset here
				// would rebuild twice.
				if (_bindingList == _currencyManager.List)
				{
					return;
				}
				if (_bindingList != null && _bindingList.SupportsChangeNotification)
				{
					_bindingList.ListChanged -= new ListChangedEventHandler(BindingListChanged);
				}

				// hook up new binding list
				_bindingList = _currencyManager.List as IBindingList;
				if (_bindingList != null && _bindingList.SupportsChangeNotification)
				{
					_bindingList.ListChanged += new ListChangedEventHandler(BindingListChanged);
				}
				ListChangedEventArgs ec = new ListChangedEventArgs(ListChangedType.Reset, -1, -1);
				BindingListChanged(this, ec);
			}
			else
			{
				// Per-item changes are only forwarded when the list raises no ListChanged events
				// of its own, so one edit is not handled twice.
				if (_bindingList == null || !_bindingList.SupportsChangeNotification)
				{	// even though the datasource doesn't support the binding list, we know
					// we got a change on the current row anyway...
					ListChangedEventArgs ec = new ListChangedEventArgs(ListChangedType.ItemChanged,
						e.Index, e.Index);
					BindingListChanged(this, ec);

				}
			}
		}

		// called when the CurrencyManager.Position has changed
		private void PositionChanged(object sender, EventArgs e)
		{
			int originRow = _view.Row;
			int dataIndex = _currencyManager.Position;
			int rowIndex = GridRowIndex(dataIndex);
			// The select only happens when the row actually changes, which prevents a loop with
			// UpdateCursor.
			if (rowIndex >= 0 && originRow != rowIndex)
			{
				_view.Select(rowIndex, _view.Col, true);
			}
		}

		// update the underlying data source to match our position
		internal void UpdateCursor()
		{
			int dataIndex = _currencyManager.Position;
			int newDataIndex = RecordIndex(_view.Row);
			if (newDataIndex >= 0 && dataIndex != newDataIndex)
			{
				// call will fail if !_editing, ignore...
				try
				{
					_currencyManager.EndCurrentEdit();
					// EndCurrentEdit goes first so the current record is validated before the
					// position moves away from it.
					_currencyManager.Position = newDataIndex;
				}
				catch (Exception e)
				{	// last validation failed
					// On failure the grid selection snaps back to the currency manager's position.
					PositionChanged(this, null);
					_view.OnGridError(_view.Row, _view.Col, e, true);
				}
			}
		}

		// convert the row data index from our data source to the
		// equivalent row index in the grid
		internal int GridRowIndex(int dataIndex)
		{
			if (dataIndex < 0)
			{
				return -1;
			}
			RowCollection rows = _view.Rows;
			rows.Update();
			// A record cannot appear above row dataIndex + Fixed, so the search starts there:
			// record 3 with 1 fixed row starts at row 4.
			for (int r = dataIndex + rows.Fixed; r < rows.Count; r++)
			{
				if (rows[r]._dataIndex == dataIndex)
				{
					return r;
				}
			}
			return -1;
		}

		// convert the row index to its equivalent row data index
		// to reference records within our data source
		internal int RecordIndex(int rowIndex)
		{
			return (rowIndex >= 0) ? _view.Rows[rowIndex].DataIndex : -1;
		}

		internal int ColumnIndex(string name)
		{
			if (name == null)
			{
				return -1;
			}
			PropertyDescriptor pd = _props[name];
			if (pd == null)
			{
				return -1;
			}
			return _props.IndexOf(pd);
		}

		internal void ThrowInvalidAction()
		{	// user was trying to do something that doesn't really work
			// when the grid is bound!
			throw new Exception("Invalid action when bound.");
		}

        #endregion

		#region public
		/// <summary>
		/// Gets the index of the row that appears as the first in a bound <see cref="C1FlexGrid"/> control.
		/// </summary>
		/// <returns>The index of the row that appears as the first in the bound grid.
		/// If the grid isn't set, the return value is -1.</returns>
		public int GetFirstVisibleRow()
		{
			return RecordIndex(_view.TopRow);
		}

		/// <summary>
		/// Gets the number of rows in a bound grid that are part of the top row and bottom row.
		/// </summary>
		/// <returns>The number of rows displayed in the grid. If the grid isn't set, the return value is -1.</returns>
		public int GetVisibleRowCount()
		{
			// Counts the records from the top to the bottom visible row, both included.
			return RecordIndex(_view.BottomRow) - RecordIndex(_view.TopRow) + 1;
		}

		/// <summary>
		/// Causes a bound grid to scroll to the position indicated by the specified relationship.
		/// </summary>
		/// <param name="firstVisibleRow">Index of the data source row to scroll to the top of the grid.</param>
		/// <param name="rowCount">The number of row in the data source.</param>
		/// <remarks>
		/// This method scrolls the <see cref="C1FlexGrid"/> control so that an item in the data source appears at the top
		/// and updates the vertical scrollbar to reflect the new view. The <paramref name="firstVisibleRow"/>
		/// argument is the index of the data source item to be placed at the top of the grid. The <paramref name="rowCount"/>
		/// argument is the total number of rows available in the data source. The grid adjusts the position and size of the 
		/// thumb on the vertical scroll bar relative to the number of row and item position specified.
		/// </remarks>
		public void ScrollToRow(int firstVisibleRow, int rowCount)
		{
			int rows = _currencyManager.List.Count;
			if (rowCount != rows)
			{
				// Rescales a position given against another row count: 50 of 200 with 100 records
				// gives 25. A rowCount of zero would throw here.
				firstVisibleRow = firstVisibleRow * rows / rowCount;
			}
			if (firstVisibleRow >= rows)
			{
				// Clamped to the last record; an empty list gives -1, and GridRowIndex returns -1
				// for it.
				firstVisibleRow = rows - 1;
			}
			_view.TopRow = GridRowIndex(firstVisibleRow);
			int index = RecordIndex(_view.TopRow);
			if (index != _currencyManager.Position)
			{
				_currencyManager.Position = index;
			}
		}
		#endregion
	}
}
