/*
 * Keeps the grid's new-row template in place and turns edits on it into new data items through the
 * collection view's IEditableCollectionView. The constructor subscribes to BeginningEdit, which
 * starts an add when the template row begins editing, and to RowEditEnded, which commits it. With
 * the template at the top, edits go to a default item held by the template and are copied into a
 * real new item on commit. At the bottom, a real item is added at once and the template is moved
 * below it. UpdateNewRowTemplate inserts, moves or removes the template depending on whether
 * adding is allowed.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Reflection;
using C1.Util;
using System.ComponentModel;
using System.Windows.Threading;

namespace FennoRa.FlexGrid
{
    /// <summary>
    /// Handles the special behavior of the new-item templates before NewItemPosition proeprty existed.
    /// When NewItemPosition is not set (the default), the template appears at the bottom
    /// of the grid.  When a new item's editing is completed, a new NewItemTemplate appears,
    /// ready for inserting the next row.
    /// </summary>
    internal class AddNewHandler
    {
        private C1FlexGrid _grid;
        private NewRowTemplate _nrt = new NewRowTemplate();

        public AddNewHandler(C1FlexGrid grid)
        {
            _grid = grid;

            // The order matters, because BeginningEdit starts the add that RowEditEnded later
            // commits.
            _grid.BeginningEdit += new EventHandler<CellEditEventArgs>(_grid_BeginningEdit);
            _grid.RowEditEnded += new EventHandler<CellEditEventArgs>(_grid_RowEditEnded);
        }

        void _grid_BeginningEdit(object sender, CellEditEventArgs e)
        {
            if (!e.Cancel)
            {
                Row row = _grid.Rows[e.Row];
                if (row is NewRowTemplate)
                {
                    IEditableCollectionView cv = _grid.CollectionView as IEditableCollectionView;
                    if (cv != null && cv.CanAddNew)
                    {
                        if (_grid.NewRowPosition == NewRowPosition.Top)
                        {
                            // setup new item with default values
                            if (_nrt.DataItem == null)
                            {
                                // AddNew followed by CancelNew gives an item with default values
                                // that the view does not keep, so the template can be edited
                                // without adding anything yet.
                                _nrt.DataItem = cv.AddNew();
                                cv.CancelNew();
                            }
                        }
                        else
                        {
                            // start new row
                            var dataItem = cv.IsAddingNew ? cv.CurrentAddItem : cv.AddNew();
                            // An add already in progress is reused rather than starting a second
                            // one, and re-placing the template afterwards keeps it as the last
                            // row, below the item being added.
                            _grid.SelectedItem = dataItem;// not replace the newRowTemplet as selected item
                            UpdateNewRowTemplate();
                        }
                    }
                }
            }
        }

        void _grid_RowEditEnded(object sender, CellEditEventArgs e)
        {
            var cv = _grid.CollectionView;
            var ccv = cv as IEditableCollectionView;
            if (ccv != null)
            {
                // This path applies only when the ended row is the template itself; a row that is
                // being added elsewhere goes to the second branch and is committed directly.
                if (_grid.NewRowPosition == NewRowPosition.Top 
                    && _grid.IsRangeValid(e.CellRange)
                    && _grid.Rows[e.Row] == _nrt)
                {
                    var newItem = _nrt.DataItem;
                    // The template's item is detached first, so the next edit of the template
                    // begins again from fresh defaults.
                    _nrt.DataItem = null;

                    if (!e.CancelEdits && newItem != null)
                    {
                        // commit new template
                        var item = ccv.AddNew();
                        // The values typed into the template are copied onto the item the view
                        // actually adds.
                        CopyItem(newItem, item);

                        //also commit new item
                        _grid.IsCommitting = true;
                        ccv.CommitNew();

                        //refresh the grid
                        try
                        {
                            // Exceptions from Refresh are swallowed, so a failed refresh does not
                            // stop IsCommitting from being cleared.
                            cv.Refresh();
                        }
                        catch
                        {
                        }

                        _grid.IsCommitting = false;

                        // The template is reselected only when the mouse is not down.
                        if (!_grid.IsMouseDown)
                        {
                            SelectNewRowTemplate();
                        }
                    }
                }
                else if (ccv.IsAddingNew 
                    && _grid.Rows[e.Row].DataItem == ccv.CurrentAddItem)
                {
                    _grid.IsCommitting = true;
                    ccv.CommitNew();

                    //refresh the grid
                    try
                    {
                        cv.Refresh();
                    }
                    catch
                    {
                    }

                    _grid.IsCommitting = false;
                }
            }
        }

        private void CopyItem(object src, object dst)
        {
            foreach (PropertyInfo prop in src.GetType().GetProperties())
            {
                if (prop.CanRead && prop.CanWrite)
                {
                    //066809 index parameters
                    var ps = prop.GetIndexParameters();
                    // Indexers have index parameters and are skipped, because they cannot be read
                    // without an index.
                    if (ps == null || ps.Length == 0)
                    {
                        var val = prop.GetValue(src, null);
                        prop.SetValue(dst, val, null);
                    }
                }
            }
        }

        private void SelectNewRowTemplate()
        {
            var index = _nrt != null ? _nrt.Index : -1;
            if (index > -1)
            {
                // Selection and focus are posted to the dispatcher so that they run after the
                // current commit and refresh have finished.
                _grid.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _grid.Select(index, 0, true);

                    _grid.SetFocus();//set focus to the grid manually.
                }));
            }
        }

        public void UpdateNewRowTemplate()
        {
            var cv = _grid.CollectionView;
            var ccv = cv as IEditableCollectionView;
            bool canAdd = (ccv != null && ccv.CanAddNew && _grid.AllowAddNew);
            bool newRowAtTop = _grid.NewRowPosition == NewRowPosition.Top;

            if (cv != null && cv.CanGroup && cv.GroupDescriptions != null && cv.GroupDescriptions.Count > 0
                && cv.CanSort && cv.SortDescriptions != null && cv.SortDescriptions.Count > 0)
            {
                // A view that is both grouped and sorted turns adding off, which removes the
                // template row.
                canAdd = false; //disallow addnew if both grouped and sorted
            }

            // swap template
            int oldPos = _grid.Rows.IndexOf(_nrt);
            // This is where the template should sit now: row 0 at the top, or the last row at the
            // bottom.
            int newPos = newRowAtTop ? 0 : _grid.Rows.Count - 1;
            if (!canAdd && oldPos > -1) { _grid.Rows.RemoveAt(oldPos); }
            else if (canAdd)
            {
                if (oldPos < 0)
                {
                    // The template is not in the list yet, so the bottom position is Rows.Count,
                    // one past the end.
                    newPos = newRowAtTop ? 0 : _grid.Rows.Count;
                    _grid.Rows.Insert(newPos, _nrt);
                }
                else if (oldPos != newPos)
                {
                    _grid.Rows.RemoveAt(oldPos);
                    // After the removal the count has dropped by one, so with 5 rows and the
                    // template at index 2, it is reinserted at 4, the last row.
                    newPos = newRowAtTop ? 0 : _grid.Rows.Count;
                    _grid.Rows.Insert(newPos, _nrt);
                }

                if (_nrt != null)
                {
                    _nrt.SetFlag(RowColFlags.ParentCollapsed, false);
                }
            }
        }
    }
}
