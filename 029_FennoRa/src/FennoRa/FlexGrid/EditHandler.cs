namespace FennoRa.FlexGrid
{
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using FennoRa;
    using System;
    using C1.Util;
    using System.Windows;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// Handler class that deals with cell editing, it has methods to begin or finish editing a cell,
    /// store the associated controls and so on.
    /// </summary>
    internal class EditHandler
    {
        private C1FlexGrid _grid;
        private FrameworkElement _editor;
        private CellRange _editRange;
        private bool _fullEdit;
        private ValidationErrorEventArgs _validationErrors;
        private object _editCellOriginalValue;

        /// <summary>
        /// Creates an instance of this class using a C1FlexGrid instance.
        /// </summary>
        /// <param name="grid">The C1FlexGrid instance that owns this instance.</param>
        internal EditHandler(C1FlexGrid grid)
        {
            // Every handler below is wired once, here, for the grid's whole life; none of them is
            // ever detached.
            _grid = grid;
            _editRange = CellRange.Empty;
            _grid.LostFocus += new RoutedEventHandler(_grid_LostFocus);
            _grid.SelectionChanging += new EventHandler<CellRangeEventArgs>(_grid_SelectionChanging);
            _grid.KeyDown += new KeyEventHandler(_grid_KeyDown);
            _grid.KeyUp += new KeyEventHandler(_grid_KeyUp);
            _grid.DoubleClick += OnDoubleTapped;
            // Typed text that arrives through the composition pipeline sets EnterKeyHandled, so
            // the next Enter key-up does not also commit the edit; _grid_KeyUp clears the flag
            // again.
            _grid.AddHandler(TextCompositionManager.TextInputUpdateEvent, new TextCompositionEventHandler((s, e) => { _grid.EnterKeyHandled = true;}), true);
            _grid.ScrollPositionChanging += (s, e) =>
            {
                // An open drop-down would stay where it was while the cells scroll, so any combo
                // editor is closed before the scroll happens.
                var border = grid.ActiveEditor as Border;
                var cmb = border == null ? null : border.Child as C1FlexComboBox;
                if (cmb != null)
                {
                    cmb.IsDroppedDown = false;
                }
            };
            _grid.BindingValidationError += (s, e) =>
            {
                // Only the latest validation event is kept: an Added error is stored and a Removed
                // one clears it, so a non-null value means the last binding update failed.
                _validationErrors = null;
                if (e.Action != ValidationErrorEventAction.Removed)
                {
                    _validationErrors = e;
                }
            };
        }

        /// <summary>
        /// Starts editing a cell.
        /// </summary>
        /// <param name="fullEdit">True to start a full edit operation (using the <b>F2</b> key or a double click),
        /// false to start an <i>edit as you type</i> operation.</param>
        /// <param name="row">The row index of the cell to edit.</param>
        /// <param name="col">The column index of the cell to edit.</param>
        /// <returns><b>True</b> if the editing was successfully started.</returns>
        public bool StartEditing(bool fullEdit, int row, int col)
        {
            // test possible editor, finish editing other cell
            if (!FinishEditing(false))
            {
                return false;
            }

            // test that the cell is in bounds
            var range = new CellRange(row, col);
            if (!_grid.IsRangeValid(range))
            {
                return false;
            }

            // check merged cells, adjust start cell (row,col)
            var merged = _grid.GetMergedRange(_grid.Cells, range);
            row = merged.Row;
            col = merged.Column;

            // make sure the cell accepts edit operations
            if (!AllowEditing(row, col))
            {
                return false;
            }

            // get cell editor to edit it
            var oldRow = _grid.Rows[row];

            // EditCanceled records whether a BeginningEdit handler vetoed the edit; it is reset on
            // every attempt so an old veto does not carry over.
            _grid.EditCanceled = false;
            var args = new CellEditEventArgs(_grid.Cells, merged, null, false);
            _grid.OnBeginningEdit(args);
            if (args.Cancel)
            {
                _grid.EditCanceled = true;
                return false;
            }

            // set selection, scroll cell in view
            // (this will raise events, and the grid may be updated as a result)
            CellRange sel = _grid.Selection;
            // Select is only called when the anchor is not already selected, because selecting
            // raises events that may change the grid.
            if (sel.Row != row || sel.Column != col)
            {
                _grid.Select(row, col, false);
            }
            _grid.ScrollIntoView(row, col);
            sel = _grid.Selection;
            // Editability is checked again because handlers run by Select and ScrollIntoView may
            // have changed the grid or the cell's state.
            if (!AllowEditing(row, col))
            {
                return false;
            }
            // If the row at this index is now a different object, the edit goes on only when that
            // row is the collection view's pending new item.
            if (oldRow != _grid.Rows[row])
            {
                var view = _grid.CollectionView as IEditableCollectionView;
                if (view == null || _grid.Rows[row].DataItem != view.CurrentAddItem)
                {
                    return false;
                }
            }

            // edit the item, if possible
            var newItem = _grid.Rows[row].DataItem;
            // A transactional EditItem is opened only for a single bound cell; a multi-cell edit
            // writes its cells directly in FinishEditing.
            if (newItem != null && merged.IsSingleCell)
            {
                var view = _grid.CollectionView as IEditableCollectionView;
                if (view != null)
                {
                    if (view.CurrentEditItem != newItem)
                    {
                        view.EditItem(newItem);
                        // EditItem can move the selection through currency changes; if it moved,
                        // the editor would be opened on the wrong cell, so the edit is dropped.
                        if (sel != _grid.Selection)
                        {
                            return false;
                        }
                    }
                }
            }

            // generate editor
            var cf = _grid.GetCellFactory();
            _editor = cf.CreateCellEditor(_grid, CellType.Cell, merged);
            // The combo is checked for null because the factory may return no editor, or an editor
            // without a combo.
            if (_grid.AutoComplete)
            {
                // Suggestions are only added to a combo that has no items, so items supplied by
                // the cell factory or a converter take priority.
                var cmb = _editor.GetFirstChildOfType<C1FlexComboBox>();
                if (cmb != null && ! cmb.HasItems())
                {
                    AddAutoCompleteItems(row, col, cmb);
                }
            }
            if (_editor != null)
            {
                // attach editor
                args = new CellEditEventArgs(_grid.Cells, merged, _editor, false);
                _grid.OnPrepareCellForEdit(args);

                // The range and mode are stored before the editor is activated, because activation
                // can trigger focus events that read them.
                _editRange = merged;
                _fullEdit = fullEdit;
                _grid.Cells.ActivateEditor(_editor, _editRange);
                _editor.KeyDown += new KeyEventHandler(_editor_KeyDown);

                // set keyboard focus (we have to wait for the editor
                // to be shown, so we do this on a timer).
                ActivateEditor();
            }
            // The original value is kept so that cancelling a single-cell edit can write it back.
            _editCellOriginalValue = _grid[row, col];
            return _editor != null;
        }

        /// <summary>
        /// Fills the editor's combo with up to 100 distinct values from the same column, compared
        /// without regard to case, for string, object, untyped and enum columns only.
        /// </summary>
        private void AddAutoCompleteItems(int row, int col, C1FlexComboBox cmb)
        {
            var type = _grid.Columns[col].DataType;
            type = C1FlexGrid.GetUnderlyingType(type);
            var isEnum = type != null && type.IsEnum;

            // we support autocomplete all on string columns and chioce columns
            if (type == null || type == typeof(object) || type == typeof(string)||isEnum)
            {
                // scan column for distinct strings
                var count = _grid.Rows.Count;
                var dct = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < count && dct.Count < 100; i++)
                {
                    // The scan starts at the row just above the edited one and wraps upward. For
                    // example, with 5 rows and row 2: i=0 gives index 1, then 0, 4, 3, 2.
                    var index = (count + row - i - 1) % count;
                    var val = _grid[index, col];
                    if (val != null)
                    {
                        dct[val.ToString()] = true;
                    }
                }

                // populate combobox with items
                if (dct.Count > 0)
                {
                    // Suggestions feed autocomplete only; IsDropDownEnabled is false, so the combo
                    // shows no drop-down list for them.
                    cmb.DropDownItems = dct.Keys;
                    cmb.IsDropDownEnabled = false;
                }
            }
        }

        /// <summary>
        /// Ends the editing of a cell, updating the cell grid value.
        /// </summary>
        /// <param name="cancel">True to cancel the editing operation, false to finish normally.</param>
        /// <returns><b>True</b> if the editing was successfully finished.</returns>
        public bool FinishEditing(bool cancel)
        {
            // Errors from an earlier binding update are cleared, so only errors raised by
            // UpdateBindingSource below can stop this commit.
            _validationErrors = null;
            var needRefresh = false;

            // no cell editor, nothing to do
            if (_editor == null)
            {
                return true;
            }

            // check that the cell being edited is valid
            // (if not, remove editor and return)
            if (!_grid.IsRangeValid(_editRange))
            {
                // If rows or columns went away while the editor was open, the edit is forced to
                // cancel instead of writing to a cell that is gone.
                cancel = true;
            }

            // raise CellEditEnding event
            var e = new CellEditEventArgs(
                            _grid.Cells,
                            _editRange,
                            _editor,
                            cancel);
            _grid.OnCellEditEnding(e);
            // A CellEditEnding handler can turn a commit into a cancel, but it cannot turn a
            // cancel back into a commit.
            cancel |= e.Cancel;

            // finish the editing operation
            if (cancel)
            {
                // cancel operation: restore binding on editor (see 104375)
                _editor.CancelBindings();
                if (_grid.IsRangeValid(_editRange))
                {
                    _grid.Rows[e.Row].UpdateErrors();

                    // restore edited cell's original value (changed since 74781)
                    // fixes problem of wrong value being copied
                    if (_editRange.IsSingleCell)
                    {
                        // Only a single cell is restored, because only one original value is
                        // stored.
                        _grid[e.Row, e.Column] = _editCellOriginalValue;
                    }
                }
            }
            else
            {
                if (!_editRange.IsSingleCell)
                {
                    // multi-cell range selected
                    // update all cells to mirror the value in the editor
                    var value = _editor.GetValueFromBindings();
                    // Every cell in the range gets the same text, converted separately for each
                    // target column by StringToNumber.
                    foreach (var rng in _editRange.Cells)
                    {
                        _grid[rng.Row, rng.Column] = _grid.StringToNumber(value, rng.Column);
                    }

                    // since we update all rows at once, groups wont't refresh...
                    // so we do that manually (see 119287)
                    needRefresh = NeedGroupRefresh();
                }
                else
                {
                    // single cell (cell may not be bound)
                    if (_grid.Columns[e.Column].Binding == null || _grid.Rows[e.Row].DataItem == null)
                    {
                        var value = _editor.GetValueFromBindings();
                        _grid[e.Row, e.Column] = _grid.StringToNumber(value, e.Column);
                    }
                    else
                    {
                        // update binding source
                        _editor.UpdateBindingSource();
                        // A failed binding update keeps the editor open and returns false; the
                        // editor is refocused only if the grid still has focus, so focus is not
                        // taken back from outside.
                        if (_validationErrors != null)
                        {
                            if (_grid.ContainsFocus())
                            {
                                ActivateEditor();
                            }
                            return false;
                        }
                        _grid.Rows[e.Row].UpdateErrors();
                    }
                }
            }

            // reset cell props
            _editCellOriginalValue = null;

            // finish editing operation
            _grid.OnCellEditEnded(e);
            // OnCellEditEnded handlers may have started a new edit or cleared the editor, so the
            // field is checked again before unhooking.
            if (_editor != null)
            {
                _editor.KeyDown -= new KeyEventHandler(_editor_KeyDown);
            }
            _editor = null;

            // invalidate cells and clear edit range
            _grid.Cells.Invalidate(_editRange);
            // The range is cleared only after the old range has been invalidated, so the editor's
            // former cells are redrawn.
            _editRange = CellRange.Empty;

            // update aggregates
            var col = e.Column > -1 && e.Column < _grid.Columns.Count
                    ? _grid.Columns[e.Column]
                    : null;
            _grid.UpdateAggregates(col, false);

            // refresh data view if this edit operation requires it (119287)
            var cv = _grid.CollectionView;
            if (needRefresh && cv != null)
            {
                // check whether the CollectionView can act as an Add-New transaction
                // manager itself (see 122427)
                var editable = _grid.CollectionView as IEditableCollectionView;
                // Refresh is skipped while the view has an add or edit transaction open, since
                // refreshing then could fail or drop that transaction.
                if (editable == null || (!editable.IsAddingNew && !editable.IsEditingItem))
                {
                    // no, it does not... 
                    _grid.IsCommitting = true;
                    // Any exception from Refresh is swallowed, and IsCommitting is reset after it
                    // either way.
                    try
                    {
                        cv.Refresh();
                    }
                    catch { }
                    _grid.IsCommitting = false;
                }
            }

            return true;
        }

        // update Group DescriptionBinding path in order to manual refresh the view.
        // 119287
        private bool NeedGroupRefresh()
        {
            var cv = _grid.CollectionView;
            if (cv != null && cv.GroupDescriptions != null)
            {
                foreach (GroupDescription gd in cv.GroupDescriptions)
                {
                    // cannot manually refresh custom group descriptions
                    var pgd = gd as PropertyGroupDescription;
                    // A custom group description cannot be matched to columns, so a refresh is
                    // always assumed to be needed.
                    if (pgd == null)
                    {
                        return true;
                    }

                    // if any of the columns we're just updated are
                    // used to group by, we need to refresh
                    for (int col = _editRange.LeftColumn; col <= _editRange.RightColumn; col++)
                    {
                        var column = _grid.Columns[col];
                        if (string.Equals(column.BoundPropertyName, pgd.PropertyName, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the current editor for the grid, or null if the grid is not in edit mode.
        /// </summary>
        public FrameworkElement ActiveEditor
        {
            get { return _editor; }
        }

        /// <summary>
        /// Gets the range covered by the current editor, or CellRange.Empty when there is no editor active.
        /// </summary>
        public CellRange EditorRange
        {
            get { return _editRange; }
        }

        /// <summary>
        /// Determines whether a cell can be edited.
        /// </summary>
        /// <param name="row">Row that contains the target cell.</param>
        /// <param name="col">Column that contains the target cell.</param>
        /// <returns>True if the cell can be edited, otherwise false.</returns>
        public bool AllowEditing(int row, int col)
        {
            // not if the grid editing is disabled
            if (_grid.IsReadOnly)
            {
                return false;
            }

            // not if the row/col are invalid
            if (row < 0 || col < 0 || row > _grid.Rows.Count - 1 || col > _grid.Columns.Count - 1)
            {
                return false;
            }

            var c = _grid.Columns[col];
            var r = _grid.Rows[row];

            // not if either the row or the column is read-only
            if (c.IsReadOnly || r.IsReadOnly)
            {
                return false;
            }

            // not if the binding mode is One Way or One Time
            var b = c.Binding;
            if (b != null)
            {
                // A binding that cannot write back (OneWay or OneTime) would discard the edit, so
                // such cells are not editable. TwoWay and unset modes are allowed.
                if (b.Mode == BindingMode.OneTime || b.Mode == BindingMode.OneWay)
                {
                    return false;
                }
            }

            // go ahead, edit!
            return true;
        }

        private void ActivateEditor()
        {
            if (_editor != null)
            {
                // Focus is set at once and again through the dispatcher, because the editor may
                // not be in the visual tree yet when this runs.
                var ctl = _editor.GetFirstChildOfType<Control>();
                if (ctl != null)
                {
                    ctl.SetFocus();
                    TextBox tb = ctl.GetFirstChildOfType<TextBox>();
                    if (tb != null)
                    {
                        tb.SelectAll();
                    }
                    _grid.Dispatcher.BeginInvoke(new Action(() => ctl.SetFocus()));
                }
            }
        }

        /// <summary>
        /// Ends the cell edit and then the row's IEditableCollectionView transaction. Returns false
        /// only when a RowEditEnding handler cancels; a failed cell commit also marks the args as
        /// cancelled.
        /// </summary>
        private bool CommitRowChanges(bool cancel)
        {
            // The range is copied because FinishEditing clears _editRange, and it is still needed
            // for the row events and the redraw.
            CellRange oldRange = _editRange;

            if (_grid.IsRangeValid(oldRange))
            {
                var args = new CellEditEventArgs(
                    _grid.Cells,
                    oldRange,
                    _editor,
                    cancel);

                if (!FinishEditing(cancel))
                {
                    args.Cancel = true;
                }
                _grid.OnRowEditEnding(args);
                if (args.Cancel)
                {
                    return false;
                }

                // Cleared again in case FinishEditing returned early after a validation error and
                // left the range set.
                _editRange = CellRange.Empty;

                // handle IEE
                var view = _grid.CollectionView as IEditableCollectionView;
                if (view != null && view.IsEditingItem)
                {
                    // IsCommitting marks the commit or cancel on the view as a change made by the
                    // grid itself while it runs.
                    _grid.IsCommitting = true;
                    if (cancel && view.CanCancelEdit)
                    {
                        view.CancelEdit();
                    }
                    else
                    {
                        view.CommitEdit();
                    }
                    _grid.IsCommitting = false;
                }

                _grid.OnRowEditEnded(args);

                // to force redraw of the error icon
                if (_grid.CollectionView != null && _grid.ShowErrors)
                {
                    // Column -1 with this row covers the whole row, so the error icon in the row
                    // header is redrawn too.
                    _grid.Cells.Invalidate(new CellRange(oldRange.Row, -1));
                    _grid.RowHeaders.Invalidate(new CellRange(oldRange.Row, -1));
                }
            }

            return true;
        }

        // handle KeyDown on grid cells to initiate cell editing
        // 79827, 79116
        void _grid_KeyDown(object sender, KeyEventArgs e)
        {
            CellRange sel = _grid.Selection;

            // handle F2, ESC
            switch (e.Key)
            {
                case Key.F2:
                    if (_grid.IsRangeValid(sel))
                    {
                        e.Handled = true;
                        StartEditing(true, sel.Row, sel.Column);
                        return;
                    }
                    break;

                case Key.Escape:
                    if (_grid.IsRangeValid(_editRange))
                    {
                        e.Handled = true;
                        var view = _grid.CollectionView as System.ComponentModel.IEditableCollectionView;
                        // Escape on a pending new row cancels the whole new item; otherwise the
                        // row edit is cancelled and its changes rolled back.
                        if (view != null && view.IsAddingNew)
                        {
                            view.CancelNew();
                        }
                        else
                        {
                            CommitRowChanges(true);
                        }
                        return;
                    }
                    break;
            }

            // enter into editing mode if a cell is selected and wants an input key 
            // also test whether event comes from the grid itself (to avoid reentrancy), or not (see 109364).
            if (WantsInputKey(e) && ActiveEditor == null && e.OriginalSource == _grid && !Kbd.IsControlPressed())
            {
                // This calls the grid's StartEditing, not this class's method; _editor is used
                // right after without a null check.
                _grid.StartEditing(false);
                var tb = _editor.GetFirstChildOfType<TextBox>();
                if (tb != null)
                {
                    tb.SetFocus();
                    tb.SelectAll();
                    return; // found an editable text box, handled
                }

                // test for editors that just use space to edit the cell (141648)
                if (e.Key == Key.Space)
                {
                    var chk = _editor.GetFirstChildOfType<CheckBox>();
                    if (chk != null)
                    {
                        chk.IsChecked = chk.IsChecked.HasValue ? !chk.IsChecked.Value : true;
                    }
                }
            }
        }

        // handle KeyUp to commit/cancel edits
        void _grid_KeyUp(object sender, KeyEventArgs e)
        {
            // handle ENTER
            switch (e.Key)
            {
                case Key.Enter:
                    // Enter commits on key-up, not key-down, and is skipped when the key came from
                    // text composition.
                    if (!_grid.EnterKeyHandled && FinishEditing(false))
                    {
                        // make sure the CollectionView, SelectedItem and SelectedRow are in synch
                        // (fixes 103129 - synch problem when clicking on first row)
                        if (_grid.CollectionView != null && _grid.CollectionView.CurrentItem != _grid.SelectedItem)
                        {
                            var item = _grid.SelectedItem;
                            // Setting the item to null and back forces the selection to be pushed
                            // again so it matches the view's current item.
                            _grid.SelectedItem = null;
                            _grid.SelectedItem = item;
                        }

                        // handle control keys if the original source was not the grid itself (86687)
                        if (e.OriginalSource != _grid)
                        {
                            var sel = _grid.Selection;
                            _grid.SetFocus();
                            _grid.HandleKeyDown(e);
                            // handle Enter key action is moving down
                            if (_grid.KeyActionEnter != KeyAction.None &&
                                _grid.KeyActionEnter != KeyAction.MoveAcross &&
                                _grid.KeyActionEnter != KeyAction.MoveAcrossOut)
                            {
                                // but only if it didn't move (we're on the last row)
                                if (sel.Row == _grid.Selection.Row)
                                {
                                    // first, commit edits
                                    CommitRowChanges(false);

                                    // then move selection down (see TFS 63385)
                                    sel.Row = Math.Min(sel.Row, _grid.Rows.Count - 1);
                                    _grid.Select(sel, true);
                                    _grid.SetFocus();
                                }
                            }
                        }
                    }
                    _grid.EnterKeyHandled = false;
                    break;
            }
        }

        private static bool WantsInputKey(KeyEventArgs e)
        {
            // alphanumeric
            if ((e.Key >= Key.D0 && e.Key <= Key.Z) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                return true;
            }

            // space, operators
            switch (e.Key)
            {
                case Key.Multiply:
                case Key.Add:
                case Key.Separator:
                case Key.Subtract:
                case Key.Decimal:
                case Key.Space:
                    return true;
            }

            // extended keys: will cover ()-.,/' in US
            switch (e.PlatformKeyCode())
            {
                // Punctuation keys are matched by platform key code, because on some layouts e.Key
                // reports a different key for them.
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
                    // why not just test e.Key? Because of weird Unicode US keyboards
                    // where the key may be SPACE, a number or 2-3 other keys. 
                    return true;
            }

            // no cigar
            return false;
        }

        void OnDoubleTapped(object sender, RoutedEventArgs e)
        {
            // start editing on double click
            HitTestInfo hti = _grid.HitTest(e);

            if (hti.CellType == CellType.Cell)
            {
                CellRange sel = _grid.Selection;
                if (hti.CellRange.Row == sel.Row && hti.CellRange.Column == sel.Column)
                {
                    // if FlexGrid.Selection.Column is covered by merged range, set the range for edit-cell operation.
                    var range = _grid.EditorRange;
                    // Editing restarts only when no edit is open or the clicked cell does not
                    // contain the active editor range, so double-clicking inside an open editor
                    // does not rebuild it.
                    if (!range.IsValid || !hti.CellRange.Contains(_grid.EditorRange))
                    {
                        C1InputEventArgs.SetIsHandled(e, true);
                        StartEditing(true, sel.Row, sel.Column);
                    }                   
                }
            }
        }

        // commit row changes on lost focus (124147)
        void _grid_LostFocus(object sender, RoutedEventArgs e)
        {
            // LostFocus also fires when focus moves between children of the grid, so the row is
            // committed only when focus has really left the grid.
            if (!_grid.ContainsFocus() && _grid.IsRangeValid(_editRange))
            {
                CommitRowChanges(false);
            }
        }

        // commit row changes when moving to a different row
        void _grid_SelectionChanging(object sender, CellRangeEventArgs e)
        {
            // Moving to another row commits the whole row; a refused commit cancels the selection
            // change so the user stays on the invalid row.
            if (_grid.IsRangeValid(_editRange) && _editRange.Row != e.Row)
            {
                // choose our actions on cancellation, based chiefly on whether 
                //    the edit operation was invalid or a user action
                if (!CommitRowChanges(false))
                {
                    e.Cancel = true;
                }
            }
            // commit changes in lookup column editing operations (150475)
            else if (_editor != null)
            {
	            // Moving within the same row still ends the cell edit, so lookup editors write
	            // back their value.
	            FinishEditing(false);
            }
        }

        // apply special key handling in the editor itself
        void _editor_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F2:
                    e.Handled = true;
                    // F2 inside the editor switches between full edit, where arrow keys move the
                    // caret, and quick edit, where arrow keys commit and move.
                    _fullEdit = !_fullEdit;
                    break;

                case Key.Enter:
                    // Enter is only marked handled here; the commit happens in _grid_KeyUp.
                    e.Handled = true;
                    break;

                case Key.Tab:
                    if (FinishEditing(false))
                    {
                        _grid.SetFocus();
                        _grid.HandleKeyDown(e);
                    }
                    else
                    {
                        e.Handled = true;
                    }
                    break;

                case Key.Escape:
                    if (FinishEditing(true))
                    {
                        e.Handled = true;
                        _grid.SetFocus();
                    }
                    break;

                case Key.Up:
                case Key.Down:
                case Key.Left:
                case Key.Right:
                case Key.Home:
                case Key.End:
                case Key.PageUp:
                case Key.PageDown:
                    // handle these keys here because otherwise we get reentrancy problems
                    if (!_fullEdit && FinishEditing(false))
                    {
                        _grid.SetFocus();
                        _grid.HandleKeyDown(e);
                    }
                    e.Handled = true;
                    break;
            }
        }
    }
}
