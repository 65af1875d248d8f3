using System;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Data;
using C1.Util;

namespace C1.Phone.FlexGrid
{
	// faked add-new row grid position.
	// - should not interfere with underlying addNew/addNewItem mechanism!
	// - should not add another new item while this one is being edited
	// - should not add a faked row if CollectionView can't add items

	/// <summary>
	/// Supports NewRowPosition, without interfering with underlying add-new-item mechanism.
	/// </summary>
	internal class AddNewHandler
	{
		C1FlexGrid _grid;
		NewRowTemplate _nrt = new NewRowTemplate();

		// ** ctor
		/// <summary>
		/// Initializes a new instance of an <see cref="AddNewHandler"/> class.
		/// </summary>
		/// <param name="grid">Owner grid.</param>
		public AddNewHandler(C1FlexGrid grid)
		{
			_grid = grid;
			_grid.BeginningEdit += new EventHandler<CellEditEventArgs>(_grid_BeginningEdit);
			_grid.RowEditEnded += new EventHandler<CellEditEventArgs>(_grid_RowEditEnded);
		}

		// start editing: create a new item and bind row template to it
		void _grid_BeginningEdit(object sender, CellEditEventArgs e)
		{
			if (e.Cancel)
				return;

			// adding new?
			var row = _grid.Rows[e.Row];
			if (row is NewRowTemplate)
			{
				// can't add? bail...
				var view = _grid.CollectionView as IEditableCollectionView;
				if (view == null || !view.CanAddNew)
					return;

				// top position?
				if (_grid.NewRowPosition == NewRowPosition.Top)
				{
					// if new item exists, continue editing it
					if (_nrt.DataItem == null)
					{
						// allocate new item and bind template to it
						_nrt.DataItem = view.AddNew();
						// The item is only kept as a detached scratch object for the top
						// placeholder; cancelling right away leaves the collection unchanged until
						// the row edit ends.
						view.CancelNew();
					}
				}
				// bottom position
				else
				{
					// use CurrentAddItem if we're already in the middle of an edit
					var item = view.IsAddingNew ? view.CurrentAddItem : view.AddNew();
					_grid.SelectedItem = item;
					UpdateNewRowTemplate();
				}
			}
		}

		// done with editing, copy item to underlying list
		void _grid_RowEditEnded(object sender, CellEditEventArgs e)
		{
			var cv = _grid.CollectionView;
			var view = cv as IEditableCollectionView;
			if (view != null)
			{
				// top placeholder?
				if (_grid.NewRowPosition == NewRowPosition.Top
					&& _grid.IsRangeValid(e.CellRange)
					&& _grid.Rows[e.Row] == _nrt)
				{
					// move data out
					var item = _nrt.DataItem;
					// Cleared before committing so the next edit on the placeholder allocates a
					// new scratch item.
					_nrt.DataItem = null;

					// if not cancelling, put it into the collection and commit the add-new
					if (!e.CancelEdits && item != null)
					{
						// A fresh add-new item receives the edited values, so the collection only
						// ever sees a completed item.
						var src = view.AddNew();
						CopyItem(item, src);
						// IsCommitting stays true across CommitNew and Refresh; an exception from
						// CommitNew would leave it set.
						_grid.IsCommitting = true;
						view.CommitNew();
						try
						{
							cv.Refresh();
						}
						catch { } // refresh fails for odata
						_grid.IsCommitting = false;

						// select the placeholder again
						if (!_grid.IsMouseDown)
							SelectNewRowTemplate();
					}
				}

				// user is committing add-new via UI
				else if (view.IsAddingNew && _grid.Rows[e.Row].DataItem == view.CurrentAddItem)
				{
					_grid.IsCommitting = true;
					view.CommitNew();
					try
					{
						cv.Refresh();
					}
					catch { } // refresh fails for odata
					_grid.IsCommitting = false;
				}
			}
		}

		// copy item values
		void CopyItem(object src, object dst)
		{
			// Only readable, writable, non-indexed public properties are copied; fields and
			// read-only values stay at the new item's defaults.
			foreach (var pi in src.GetType().GetProperties())
			{
				if (pi.CanRead && pi.CanWrite)
				{
					var pis = pi.GetIndexParameters();
					if (pis == null || pis.Length == 0)
					{
						var val = pi.GetValue(src, null);
						pi.SetValue(dst, val, null);
					}
				}
			}
		}

		// select top (placeholder) row if it is present
		void SelectNewRowTemplate()
		{
			int index = _nrt != null ? _nrt.Index : -1;
			if (index > -1)
			{
				// Deferred so the selection runs after the refresh has rebuilt the rows and the
				// placeholder has its new index.
				_grid.Dispatcher.BeginInvoke(() =>
				{
					_grid.Select(index, 0, true);
					C1.Util.Util.SetFocus(_grid);
				});
			}
		}

		/// <summary>
		/// Add or remove new row template row from the grid.
		/// </summary>
		public void UpdateNewRowTemplate()
		{
			var cv = _grid.CollectionView;
			var view = cv as IEditableCollectionView;

			// do we have to add a new row?
			bool flag = (view != null && view.CanAddNew && _grid.AllowAddNew);
			bool top = _grid.NewRowPosition == NewRowPosition.Top;

			// no placeholder if we are grouping and sorting
			if (cv != null && cv.CanGroup && cv.GroupDescriptions != null && cv.GroupDescriptions.Count > 0
				&& cv.CanSort && cv.SortDescriptions != null && cv.SortDescriptions.Count > 0)
			{
				flag = false;
			}

			// always try to remove it first
			int index = _grid.Rows.IndexOf(_nrt);
			// Expected slot for an existing placeholder: first row at top, last row at bottom.
			int ti = top ? 0 : _grid.Rows.Count - 1;
			if (!flag && index > -1)
			{
				_grid.Rows.RemoveAt(index);
				return;
			}

			// add it if we need to
			if (flag)
			{
				// it is not present, add it
				if (index < 0)
				{
					ti = top ? 0 : _grid.Rows.Count;
					_grid.Rows.Insert(ti, _nrt);
				}
				// it is present but in the wrong position, move it
				else if (index != ti)
				{
					_grid.Rows.RemoveAt(index);
					// Recomputed after removal, since the bottom slot is the count without the
					// placeholder.
					ti = top ? 0 : _grid.Rows.Count;
					_grid.Rows.Insert(ti, _nrt);
				}

				// NewRowTemplate may be off-screen when the list is initialized,
				// so make sure it is expanded.
				if (_nrt != null)
				{
					// Without this a placeholder inserted while collapsed would stay hidden.
					_nrt.SetFlag(RowColFlags.ParentCollapsed, false);
				}
			}
		}
	}
}
