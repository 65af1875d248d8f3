namespace C1.Phone.FlexGrid
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using C1.Util;
    using GestureEventArgs = C1.Phone.C1TappedEventArgs;

    internal class EditHandler
    {
        private C1FlexGrid _grid;
        private FrameworkElement _editor;
        private CellRange _editRange;
        private bool _fullEdit;
        private ValidationErrorEventArgs _validationErrors;
        private object _editCellOriginalValue;

        internal EditHandler(C1FlexGrid grid)
        {
            _grid = grid;

            // start by clearing editor range
            _editRange = CellRange.Empty;

            // hook up events
            _grid.LostFocus += _grid_LostFocus;
            _grid.SelectionChanging += _grid_SelectionChanging;
            _grid.Gestures().DoubleTapped += _grid_DoubleTap;
        }

        public bool StartEditing(bool fullEdit, int row, int col)
        {
            // finish editing current cell
            if (!FinishEditing(false))
                return false;

            // make sure we're on a valid, non-merged, visible cell
            var rng = new CellRange(row, col);
            if (!_grid.IsRangeValid(rng))
                return false;
            // Editing always targets the top-left cell of a merged range, so row and col are
            // replaced by the merged range origin.
            var rngMerged = _grid.GetMergedRange(_grid.Cells, rng);
            row = rngMerged.Row;
            col = rngMerged.Column;

            // make sure it's editable
            if (!AllowEditing(row, col))
                return false;
            var row0 = _grid.Rows[row];

            // raise the beginning edit event
            _grid.EditCanceled = false;

            var e = new CellEditEventArgs(
                _grid.Cells, rngMerged, null, false);
            // Handlers may cancel the edit or change the selection; EditCanceled records a cancel
            // so callers can tell it apart from other failures.
            _grid.OnBeginningEdit(e);
            if (e.Cancel)
            {
                _grid.EditCanceled = true;
                return false;
            }

            // update current cell (may have changed in the event handler)
            var rngSelection = _grid.Selection;
            if (rngSelection.Row != row || rngSelection.Column != col)
                _grid.Select(row, col, false);

            // change edit range, scroll cell into view
            _grid.ScrollIntoView(row, col);

            // finish setup
            if (!AllowEditing(row, col))
                return false;
            // If the row at this index changed during the handlers, editing proceeds only when the
            // new row is the pending add-new item; any other row change aborts the edit.
            if (!ReferenceEquals(row0, _grid.Rows[row]))
            {
                var cv = _grid.CollectionView as IEditableCollectionView;
                // Without an IEditableCollectionView there is no add-new item, so the edit is
                // aborted.
                if (cv == null || _grid.Rows[row].DataItem != cv.CurrentAddItem)
                    return false;
            }

            // if we are on a bound row, let ICollectionView know
            // this is necessary for correct validation
            var dataItem = _grid.Rows[row].DataItem;
            // EditItem is called only for single-cell edits on bound rows, and only when a
            // different item is not already being edited, so one edit transaction spans all cells
            // of the row.
            if (dataItem != null && rngMerged.IsSingleCell)
            {
                var cv = _grid.CollectionView as IEditableCollectionView;
                if (cv != null && cv.CurrentEditItem != dataItem)
                    cv.EditItem(dataItem);
            }

            // obtain editor element from the cell factory
            var cf = _grid.GetCellFactory();
            // A null editor means the factory refused the cell; the original value is still
            // captured below and the method returns false.
            _editor = cf.CreateCellEditor(_grid, CellType.Cell, rngMerged);
            if (_editor != null)
            {
                // initialize, customize
                e = new CellEditEventArgs(_grid.Cells, rngMerged, _editor, false);
                _grid.OnPrepareCellForEdit(e);

                // save stuff
                _editRange = rngMerged;
                _fullEdit = fullEdit;

                // activate the editor element
                _grid.Cells.ActivateEditor(_editor, _editRange);

                // synchronize with grid events
                _editor.KeyDown += _editor_KeyDown;

                // focus element, select text if possible
                ActivateEditor();
            }

            // save existing value so we can restore it
            _editCellOriginalValue = _grid[row, col];

            // success
            return _editor != null;
        }
        public bool FinishEditing(bool cancel)
        {
            // Errors are cleared on every call so a stale result from a previous commit never
            // blocks this one.
            _validationErrors = null;
            var needsRefresh = false;

            // not editing?
            if (_editor == null)
                return true;

            // editor invalid?
            if (!_grid.IsRangeValid(_editRange))
                cancel = true;

            // raise the cell edit ending event
            var e = new CellEditEventArgs(_grid.Cells, _editRange, _editor, cancel);
            // The event is raised even when the range became invalid, with Cancel preset to true,
            // so handlers always see the end of an edit.
            _grid.OnCellEditEnding(e);

            // update cancel flag
            cancel |= e.Cancel;

            // editing event handler may have cancelled the edit
            if (cancel)
            {
                // cancel the edit
                _editor.CancelBindings();

                // restore editor original value
                if (_grid.IsRangeValid(_editRange) )
                {
                    // Errors are refreshed before the original value is written back so the row no
                    // longer shows errors raised by the discarded input.
                    _grid.Rows[e.Row].UpdateErrors();

                    if (_editRange.IsSingleCell)
                    {
                        _grid[e.Row, e.Column] = _editCellOriginalValue;
                    }
                }
            }
            else
            {
                // update source value
                if (!_editRange.IsSingleCell)
                {
                    // multiple range, copy value over and refresh to show aggregates
                    var value = _editor.GetValueFromBindings();
                    // A multi-cell edit writes the single editor value into every cell of the
                    // range, converting it per column; a refresh may be needed because a grouped
                    // column could be among them.
                    foreach (var rng in _editRange.Cells)
                    {
                        _grid[rng.Row, rng.Column] = _grid.StringToNumber(value, rng.Column);
                    }

                    // let view know that something has changed
                    // the grid doesn't handle this because no cell is in edit mode,
                    // but we make it behave as if it is
                    needsRefresh = NeedGroupRefresh();
                }
                else if (_grid.Columns[e.Column].Binding == null ||
                    _grid.Rows[e.Row].DataItem == null)
                {
                    // no binding: use the value from the editor
                    var value = _editor.GetValueFromBindings();
                    // Unbound cells and rows without a data item receive the editor text converted
                    // by the target column, bypassing binding validation.
                    _grid[e.Row, e.Column] = _grid.StringToNumber(value, e.Column);
                }
                else
                {
                    // update binding from edited element                    
                    _editor.UpdateBindingSource();

                    // check for validation errors
                    if (_validationErrors != null)
                    {
                        // invalid value: re-activate editor so user can correct it
                        if (_grid.ContainsFocus())
                            ActivateEditor();
                        // Returning false leaves the editor, its key handler and the edit range in
                        // place, so the edit stays open until a valid value or a cancel.
                        return false;
                    }
                    else
                    {
                        // valid value: refresh cell to clear any validation errors
                        _grid.Rows[e.Row].UpdateErrors();
                    }
                }
            }

            // stop listening to the editor
            if (_editor != null)
                _editor.KeyDown -= _editor_KeyDown;

            // clear the editor
            _editor = null;

            // invalidate cell so it refreshes its content
            // (this also clears the editor, which may be holding references
            // to the grid and the cells,  causing a memory leak and subtle code 
            // execution after editing is over; details here:
            // http://www.mail-archive.com/silverlight-interest@lists.silverlight.net/msg59069.html)
            _grid.Cells.Invalidate(_editRange);

            // clear original value
            _editCellOriginalValue = null;

            // raise "cell edit ended" event
            _grid.OnCellEditEnded(e);

            // if we modified a column that was involved in grouping, refresh the view
            var col = _grid.Columns[e.Column];

            // update aggregates
            _grid.UpdateAggregates(col, false);

            // refresh view if necessary
            var view = _grid.CollectionView;
            // Refresh only happens once no item is being added or edited, because refreshing
            // mid-transaction would disturb the pending edit.
            if (needsRefresh && view != null)
            {
                var editable = _grid.CollectionView as IEditableCollectionView;
                if (editable == null ||
                    (!editable.IsAddingNew && !editable.IsEditingItem))
                {
                    // IsCommitting is raised around the refresh, and any exception from the view
                    // is swallowed so the edit still ends successfully.
                    _grid.IsCommitting = true;
                    try
                    {
                        view.Refresh();
                    }
                    catch
                    {
                    }
                    _grid.IsCommitting = false;
                }
            }

            // success
            return true;
        }

        // check whether we need to refresh the data source after an editing operation
        // (when we're editing a field that's being used to group the data)
        private bool NeedGroupRefresh()
        {
            var view = _grid.CollectionView;
            if (view != null && view.GroupDescriptions != null)
            {
                foreach (var gd in view.GroupDescriptions)
                {
                    // assume we always need refresh for custom grouping
                    var pgd = gd as PropertyGroupDescription;
                    // Any non-property group description forces a refresh, since its dependence on
                    // the edited columns cannot be checked.
                    if (pgd == null)
                        return true;

                    // check whether the edited columns depend on the group description
                    for (int col = _editRange.LeftColumn; col <= _editRange.RightColumn; col++)
                    {
                        var c = _grid.Columns[col];
                        // Column-to-group matching ignores case, so "Name" and "name" are treated
                        // as the same property.
                        if (string.Equals(c.BoundPropertyName, pgd.PropertyName, System.StringComparison.OrdinalIgnoreCase))
                            return true;
                    }
                }
            }

            // not grouped, no refresh needed
            return false;
        }

        public FrameworkElement ActiveEditor
        {
            get { return _editor; }
        }
        public CellRange EditorRange
        {
            get { return _editRange; }
        }
        public bool AllowEditing(int row, int col)
        {
            // not editable grid?
            if (_grid.IsReadOnly)
                return false;

            // invalid row or col? empty?
            if (row < 0 || col < 0 ||
                row > _grid.Rows.Count - 1 ||
                col > _grid.Columns.Count - 1)
                return false;

            // read-only cell, row, or column?
            var col0 = _grid.Columns[col];
            var row0 = _grid.Rows[row];
            if (col0.IsReadOnly || row0.IsReadOnly)
                return false;

            // bound to one-way property?
            var bnd = col0.Binding;
            // Columns bound with OneWay or OneTime cannot push values back to the source, so they
            // are treated as read-only.
            if (bnd != null)
            {
                if (bnd.Mode == BindingMode.OneWay ||
                    bnd.Mode == BindingMode.OneTime)
                    return false;
            }

            // passed all the tests
            return true;
        }

        // give the editor focus and select its contents
        void ActivateEditor()
        {
            if (_editor != null)
            {
                // give the editor focus
                var ctl = _editor.GetFirstChildOfType<Control>();
                if (ctl != null)
                {
                    ctl.SetFocus();

                    // select the entire contents of the editor
                    var txt = ctl.GetFirstChildOfType<TextBox>();
                    if (txt != null)
                        txt.SelectAll();

                    // just in case we didn't set focus correctly
                    this._grid.Dispatcher.BeginInvoke(() => ctl.SetFocus());
                }
            }
        }
        // commit/cancel changes to the edited row
        bool CommitRowChanges(bool cancel)
        {
            var rng = _editRange;
            if (_grid.IsRangeValid(rng))
            {
                // prepare the event arguments
                var e = new CellEditEventArgs(_grid.Cells, rng, _editor, cancel);

                // end editing the current cell (if any)
                if (!FinishEditing(cancel))
                    e.Cancel = true;

                // raise the row edit ending event
                _grid.OnRowEditEnding(e);
                if (e.Cancel)
                    return false;
                else
                    _editRange = CellRange.Empty; // stop editing any cells in this row

                // commit/cancel any edits to the source data
                var cv = _grid.CollectionView as IEditableCollectionView;
                if (cv != null && cv.IsEditingItem)
                {
                    // IsCommitting marks the source commit; the view commits when cancel is
                    // requested but CancelEdit is not supported.
                    _grid.IsCommitting = true;
                    if (cancel && cv.CanCancelEdit)
                    {
                        cv.CancelEdit();
                    }
                    else
                    {
                        cv.CommitEdit();
                    }
                    _grid.IsCommitting = false;
                }

                // raise row edit ended event
                _grid.OnRowEditEnded(e);

                // in case other pieces of bound data depend on this, refresh
                // (e.g. binding row to one property and column header to a different property)
                if (_grid.CollectionView != null && _grid.ShowErrors)
                {
                    // Column -1 spans the whole row, so every cell and the row header are redrawn
                    // to show current error state.
                    _grid.Cells.Invalidate(new CellRange(rng.Row, -1));
                    _grid.RowHeaders.Invalidate(new CellRange(rng.Row, -1));
                }
            }

            // all done
            return true;
        }

        #region ** event handlers

        private void _grid_KeyDown(object sender, KeyEventArgs e)
        {
            _grid.EnterKeyHandled = false;
            var rng = _grid.Selection;
            switch (e.Key)
            {
                // cancel edits
                case Key.Escape:
                    {
                        var rngEdit = _editRange;
                        if (_grid.IsRangeValid(rngEdit))
                        {
                            e.Handled = true;

                            // cancel add-new first
                            var cv = _grid.CollectionView as IEditableCollectionView;
                            // A pending add-new is removed outright instead of cancelled field by
                            // field, and no row-ending events are raised for it.
                            if (cv != null && cv.IsAddingNew)
                            {
                                cv.CancelNew();
                                return;
                            }

                            // cancel the edits
                            CommitRowChanges(true);
                        }
                    }
                    break;

                // start editing
                case Key.F2:
                    if (_grid.IsRangeValid(rng))
                    {
                        e.Handled = true;
                        StartEditing(true, rng.Row, rng.Column);
                    }
                    break;

                default:
                    // start editing without clearing content 
                    if (WantsInputKey(e) &&
                        ActiveEditor == null &&
                        e.OriginalSource == _grid &&
                        !Kbd.IsControlPressed())
                    {
                        // Starting by typing uses partial edit mode, so arrow keys finish the edit
                        // and move instead of moving the caret.
                        _grid.StartEditing(false);
                        var txt = ActiveEditor.GetFirstChildOfType<TextBox>();
                        if (txt != null)
                        {
                            txt.SetFocus();
                            txt.SelectAll();
                        }
                        else if (e.Key == Key.Space)
                        {
                            var chk = ActiveEditor.GetFirstChildOfType<CheckBox>();
                            if (chk != null)
                                chk.IsChecked = chk.IsChecked.HasValue ? !chk.IsChecked.Value : true;
                        }
                    }
                    break;
            }
        }

        private void _grid_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    // The Enter commit runs on key-up, and only when no other handler already
                    // claimed the key-down.
                    if (!_grid.EnterKeyHandled && FinishEditing(false))
                    {
                        if (_grid.CollectionView != null && _grid.CollectionView.CurrentItem != _grid.SelectedItem)
                        {
                            var item = _grid.SelectedItem;
                            // Setting the selected item to null and back forces the view's current
                            // item to resync with the grid selection.
                            _grid.SelectedItem = null;
                            _grid.SelectedItem = item;
                        }
                        if (e.OriginalSource != _grid)
                        {
                            _grid.SetFocus();
                            // Enter pressed inside an editor is forwarded to the grid so it can
                            // move on as if the grid had received it.
                            _grid.HandleKeyDown(e);
                        }
                    }
                    _grid.EnterKeyHandled = false;
                    break;
            }
        }

        // decide whether we want to intercept a key to start editing
        // this is a bit confusing: we only want input characters, but
        // nothing that has to do with special editing (F2) or with moving
        // around the grid (nav keys)
        private static bool WantsInputKey(KeyEventArgs e)
        {
            // numbers and letters
            if ((e.Key >= Key.A && e.Key <= Key.Z) ||
                (e.Key >= Key.D0 && e.Key <= Key.D9) ||
                (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
                return true;

            // special keys that may represent text
            switch (e.Key)
            {
                case Key.Space:
                case Key.Multiply:
                case Key.Add:
                case Key.Subtract:
                case Key.Decimal:
                case Key.Divide:
                    return true;
            }

            // deal with the stupid fact that the keyboard is locale-depenent:
            // in some locales the code returned by "e.PlatformKeyCode"
            // actually corresponds to the proper char when you "char.ConvertFromUtf32(e.PlatformKeyCode)", 
            // for example:
            // 186 - дн : key that depends on the locale being used
            // 187 - +
            // 188 - ,
            // 189 - -
            // 190 - .
            // 191 - /
            // 219 - щ шщ 
            // 220 - \
            // 221 - еЕ ]}
            // 222 - юЮ '"
            switch (e.PlatformKeyCode())
            {
                // These platform key codes are punctuation keys whose printed character depends on
                // the keyboard locale, so all of them are accepted as text input.
                case 186:
                case 187:
                case 188:
                case 189:
                case 190:
                case 191:
                case 219:
                case 220:
                case 221:
                case 222:
                    return true;
            }

            // all other keys do not produce printable characters
            return false;
        }

        private void _grid_DoubleTap(object sender, GestureEventArgs e)
        {
            var ht = _grid.HitTest(e.OriginalEventArgs);
            if (ht.CellType == CellType.Cell)
            {
                CellRange rngSel = _grid.Selection;
                CellRange rngHit = ht.CellRange;
                // Only a double tap on the already selected cell starts editing; the first tap
                // just selects.
                if (rngHit.Row == rngSel.Row && ht.CellRange.Column == rngSel.Column)
                {
                    e.Handled = true;
                    StartEditing(true, rngSel.Row, rngSel.Column);
                }
            }
        }

        private void _grid_LostFocus(object sender, RoutedEventArgs e)
        {
            // Focus moving to the editor or another child of the grid does not end the edit; only
            // leaving the grid commits the row.
            if (!_grid.ContainsFocus() && _grid.IsRangeValid(_editRange))
            {
                CommitRowChanges(false);
            }
        }

        private void _grid_SelectionChanging(object sender, CellRangeEventArgs e)
        {
            // moving to a different row
            if (_grid.IsRangeValid(_editRange) &&
                _editRange.Row != e.Row)
            {
                // Moving to another row commits the whole row; if the commit fails the selection
                // change is blocked.
                if (!CommitRowChanges(false))
                {
                    e.Cancel = true;
                }
            }
            else if(_editor != null)
            {
                FinishEditing(false);
            }
        }

        private void _editor_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // F2 - toggle full edit
                case Key.F2:
                    e.Handled = true;
                    // In full edit mode navigation keys stay inside the editor; F2 switches
                    // between that and move-on-arrow behavior.
                    _fullEdit = !_fullEdit;
                    break;

                // enter
                case Key.Enter:
                    // Enter is marked handled here and committed on key-up by the grid.
                    e.Handled = true;
                    break;

                // tab: finish edit and let the grid move
                case Key.Tab:
                    if (FinishEditing(false))
                    {
                        _grid.SetFocus();
                        _grid.HandleKeyDown(e);
                        return;
                    }
                    e.Handled = true;
                    break;

                // escape: cancel edit
                case Key.Escape:
                    if (FinishEditing(true))
                    {
                        e.Handled = true;
                        _grid.SetFocus();
                    }
                    break;

                // navigation keys: unless in full edit, finish edit and move
                case Key.PageUp:
                case Key.PageDown:
                case Key.End:
                case Key.Home:
                case Key.Left:
                case Key.Up:
                case Key.Right:
                case Key.Down:
                    // Navigation keys are always marked handled, so in full edit the editor uses
                    // them and the grid never moves.
                    if (!_fullEdit && FinishEditing(false))
                    {
                        _grid.SetFocus();
                        _grid.HandleKeyDown(e);
                    }
                    e.Handled = true;
                    break;
            }
        }

        private void _grid_TextInput(object sender, TextCompositionEventArgs e)
        {
        }
        #endregion
    }
}
