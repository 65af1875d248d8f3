namespace C1.Win.C1FlexGrid
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;

	/// <summary>
	/// Class used by <see cref="C1FlexGridBase"/> to handle cell editors.
	/// </summary>
	internal class GridEditHandler
	{
		/// <summary>
		/// Only one editor is live at a time; _editor is null whenever no cell is being edited, and
		/// IsActive relies on that.
		/// </summary>
		internal C1FlexGridBase					_view;					// view associated with this edit handler
		internal int							_row, _col;				// row and column being edited
		internal IGridEditor					_editor;				// the current editor
		internal IGridEditor					_textBox;				// editor used for normal text editing
		/// <summary>
		/// Both editor controls are created on first use, then cached and reused for every later
		/// edit, so they are added to the view's Controls only once.
		/// </summary>
		internal IGridEditor					_comboBox;				// editor used for combolist editing

		internal GridEditHandler(C1FlexGridBase view)
		{
			_view = view;
		}

		//--------------------------------------------------------------------
		internal bool StartEditing(int row, int col, char key)
		{
			return StartEditing(row, col, key, false);
		}

		// start editing as a reaction to keyboard input
		internal bool StartEditing(int row, int col, char key, bool force)
		{
			// check editability
			bool canEdit = _view.CanStartEdit(row, col);
			// With force set, the CanStartEdit result is ignored, but every path below still gives
			// OnStartEdit a chance to cancel.
			if (!force && !canEdit)
				return false;

			// ensure cell is updated
			if (_view._showButtons == ShowButtonsEnum.WhenEditing)
				_view.Invalidate(row, col);

			// get proper editor
			EditorTypeEnum	nEditorType = GetEditorType(row, col);

			// toggle checkbox
			if (nEditorType == EditorTypeEnum.Checkbox)
			{
				// Check boxes toggle only on space or Enter; any other key leaves the cell
				// untouched and reports that editing did not start.
				if (key != ' ' && key != '\r')
					return false;
				// A true return from OnStartEdit or OnValidateEdit cancels the action, so the cell
				// is toggled only after both have passed.
				if (_view.OnStartEdit(row, col))
					return false;
				if (_view.OnValidateEdit(row, col))
					return false;
				_view.ToggleCellCheck(row, col, true);
				_view.OnAfterEdit(row, col);
				return true;
			}

			// only Enter allowed on editable cell buttons
			if (nEditorType == EditorTypeEnum.PopUp && key <= ' ')
			{
				// Pop-up cells react only to control keys and space; a printable key falls through
				// to the text editor path below.
				if (_view.OnStartEdit(row, col))
					return false;
				_view.OnCellButtonClick(row, col);
				_view.OnAfterEdit(row, col);
				return true;
			}

			// togglable text
			if (nEditorType == EditorTypeEnum.ToggleText)
			{
				return ToggleText(row, col, key);
			}

			// create editor
			if (_view.OnStartEdit(row, col))
				return false;
			// CreateEditor first ends any current edit, so the previous cell is committed before
			// _editor is pointed at the new one.
			if (!CreateEditor(row, col))
				return false;

			// start editing
			_editor.StartEditing(row, col, key);
			return true;
		}

		// start editing as a reaction to mouse input
		internal bool StartEditing(int row, int col, Point ptMouse, bool dblClick)
		{
			// A mouse press while an editor is open never starts a second edit.
			if (_view.Editor != null)
				return false;

			// check editability
			if (!_view.CanStartEdit(row, col))
				return false;

			// ensure cell is updated
			if (_view._showButtons == ShowButtonsEnum.WhenEditing)
				_view.Invalidate(row, col);

			// ensure cell is selected
			if (!_view.Selection.Contains(row, col))
				_view.Select(row,col, false);

			// get proper editor
			Rectangle	rc;
			// The cell rectangle is read after the Select call above, so it matches the cell as it
			// is drawn now.
			EditorTypeEnum	nEditorType = GetEditorType(row, col);

			// if editor is entered, we may not have a cell rect
			rc = _view.GetCellRectDisplay(row, col);

			// handle mouse single click: only open pop editors
			if (!dblClick)
			{
				// A single click acts only when it lands inside the button or check box area;
				// anywhere else the method returns false and no editor opens.
				switch (nEditorType)
				{
					// click on cell buttons
					case EditorTypeEnum.PopUp:
					// PopEdit behaves like PopUp when the button is clicked; clicking the text
					// part needs a double click to reach the text editor.
					case EditorTypeEnum.PopEdit:
						rc = GetButtonRect(rc);
						if (!rc.Contains(ptMouse.X, ptMouse.Y))
							return false;
						if (_view.OnStartEdit(row, col))
							return false;
						_view.OnCellButtonClick(row, col);
						_view.OnAfterEdit(row, col);
						return true;

					// click on drop buttons
					case EditorTypeEnum.DropDown:
						rc = GetButtonRect(rc);
						if (!rc.Contains(ptMouse.X, ptMouse.Y))
							return false;
						if (_view.OnStartEdit(row, col))
							return false;
						if (!CreateEditor(row, col))
							return false;
						_editor.StartEditing(row, col, ptMouse, dblClick);
						return true;

					// click in check box
					case EditorTypeEnum.Checkbox:
						// calc rectangle for drawing the control
						Util.Styles.Style	cs = _view.GetStyleDisplay(row, col);
						rc = _view.GetCheckRect(row, col, cs, rc);
						if (!rc.Contains(ptMouse.X, ptMouse.Y))
							return false;
						if (_view.OnStartEdit(row, col))
							return false;
						if (_view.OnValidateEdit(row, col))
							return false;
						_view.ToggleCellCheck(row, col, true);
						_view.OnAfterEdit(row, col);
						return true;
				}
				// Plain text cells never start editing on a single click.
				return false;
			}

			// handle mouse double-click: all but checkboxes
			if (nEditorType == EditorTypeEnum.Checkbox)
				return false;

			// togglabe text
			if (nEditorType == EditorTypeEnum.ToggleText)
			{
				// A double click counts as a space, so it passes the key test in ToggleText.
				return ToggleText(row, col, ' ');
			}

			// create editor
			if (_view.OnStartEdit(row, col))
				return false;
			if (!CreateEditor(row, col))
				return false;

			// start editing
			_editor.StartEditing(row, col, ptMouse, dblClick);
			return true;
		}

		// toggle Boolean text recognized by cell's format
		internal bool ToggleText(int row, int col, char key)
		{
			if (key != ' ' && key != '\r')
				return false;
			if (_view.OnStartEdit(row, col))
				return false;
			if (_view.OnValidateEdit(row, col))
				return false;
			//toggle value
			object val = _view.GetData(row, col);
			// A missing or non-Boolean value counts as false, so the first toggle writes true.
			if (val == null || !(val is bool))
				val = false;
			_view.SetData(row, col, !(bool)val);
			_view.OnAfterEdit(row, col);
			return true;
		}

		// update current editor's position
		internal void UpdatePosition()
		{
			if (_editor != null)
				_editor.UpdatePosition();
		}

		// returns whether an editor is active
		internal bool IsActive()
		{
			return (_editor != null);
		}

		// end editing
		internal bool FinishEditing(bool cancel)
		{
			if (!IsActive())
				return true;

			// mark edit as cancel if the cell was removed by the user
			if (_view._grid.IsBadRowCol(_row, _col))
				cancel = true;

			// The cast assumes every IGridEditor held here is also a Control, which holds for the
			// two editor classes created in CreateEditor.
			Control editor = (Control)_editor;

			// validate new content
			if (!cancel)
			{
				// A true result from OnValidateEdit rejects the value: the editor stays open and
				// takes back focus, and the method returns false so callers do not navigate away.
				bool setValue = _view.OnValidateEdit(_row, _col, _editor.IsValid());
				if (setValue)
				{
					_view.ShowCell(_row, _col);
					editor.Focus();
					return false;
				}
			}

			// get new editor value
			object content = _editor.GetContent();
			// _editor is cleared before the focus moves, so the LostFocus handler that hiding and
			// refocusing may raise sees no active editor and does not re-enter FinishEditing.
			_editor = null;

			// set new editor value and hide editor
			if (editor.Focused)
			{
				editor.Visible = false;
				_view.Focus();
			}

			// tell source that we lost focus when in edit mode
			if (!_view.Focused && _view._grid.IsDataBound())
				_view._grid._dataSource.OnLostFocus();

			// hide editor
			editor.Visible = false;

			// finish up
			if (!cancel)
			{
				// The value is written only after the editor is hidden, and OnAfterEdit fires only
				// when the edit was not cancelled.
				_view.SetData(_row, _col, content, true);
				_view.OnAfterEdit(_row, _col);
			}
			return true;
		}

		// get editor type for a cell
		internal EditorTypeEnum GetEditorType(int row, int col)
		{
			// check valid cell
			if (_view.IsCellFixed(row, col))
				return EditorTypeEnum.TextBox;

			// check for checkbox
			if (_view.GetCellCheck(row, col) != CheckEnum.None)
				return EditorTypeEnum.Checkbox;

			// check combo list
			string	comboList = _view._grid.GetCellComboList(row, col);
			// A null or empty combo list is treated as no list, and the later checks decide the
			// type.
			if (comboList != null && comboList.Length > 0)
			{
				// if list is "...", ust show a popup button
				if (comboList == "...")
					return EditorTypeEnum.PopUp;

				// if list is "|...", show a drop button followed by a popup button
				if (comboList ==  "|...")
					return EditorTypeEnum.PopEdit;

				// otherwise show dropdown editor
				return EditorTypeEnum.DropDown;
			}

			// check cell data map
			if (_view._grid.GetCellDataMap(row, col) != null)
			{
				// Data maps and enum types both use the drop-down editor; the combo list above
				// takes precedence over either.
				return EditorTypeEnum.DropDown;
			}

			// check enums
			Type	t = _view._grid.GetCellDataType(row, col);
			if (t != null && t.IsEnum)
			{
				return EditorTypeEnum.DropDown;
			}

			// check bool with format
			if (_view._grid.GetCellDataType(row, col) == typeof(bool) && _view._grid.GetCellFormat(row, col) != null)
			{
				// A Boolean cell without a format falls through to the text box.
				return EditorTypeEnum.ToggleText;
			}

			// otherwise assume it's type is simple and can be edited in a textbox
			return EditorTypeEnum.TextBox;
		}

		// helper:get location of button from rectangle of client cell
		internal virtual Rectangle GetButtonRect(Rectangle rc)
		{
			// The button is as wide as a vertical scroll bar and sits at the right edge of the
			// cell. With a width of 13 and a cell 80 wide starting at 10, it spans X 77 to 90.
			int	width = C1.Util.SystemInformation.VerticalScrollBarWidth;
			Rectangle	rcBtn = new Rectangle(0, rc.Y, 0, rc.Height);
			// In a cell too narrow or too short for the button, the returned rectangle has zero
			// width, so it contains no point and clicks never hit it.
			if (rc.Width > width && rc.Height > 5)
			{
				rcBtn.Width = width;
				rcBtn.X = rc.Right - rcBtn.Width;
			}
			return rcBtn;
		}

		// create an editor
		internal virtual bool CreateEditor(int row, int col)
		{
			// get the editor type (0 means don't edit)
			EditorTypeEnum	nEditorType = GetEditorType(row, col);
			// GetEditorType never returns None, so this check never fires.
			if (nEditorType == EditorTypeEnum.None)
				return false;

			// end current editor if any
			FinishEditing(false);
			_view._mouseHandler.ResetMouse();

			// create new editor if we don't have one cached
			Control		ctl;
			// PopUp and Checkbox get no editor, so _editor stays null after FinishEditing and the
			// method returns false.
			switch (nEditorType)
			{
				case EditorTypeEnum.TextBox:
				// PopEdit shares the text box; its UpdatePosition narrows the box so the pop-up
				// button stays visible.
				case EditorTypeEnum.PopEdit:
					if (_textBox == null)
					{
						ctl = new GridEditorTextBox(_view);
						ctl.Visible = false;
						_view.Controls.Add(ctl);
						ctl.LostFocus += new EventHandler(Editor_LostFocus);
						_textBox = (IGridEditor)ctl;
					}
					_editor = _textBox;
					break;
				case EditorTypeEnum.DropDown:
					if (_comboBox == null)
					{
						ctl = new GridEditorComboBox(_view);
						ctl.Visible = false;
						_view.Controls.Add(ctl);
						ctl.LostFocus += new EventHandler(Editor_LostFocus);
						_comboBox = (IGridEditor)ctl;
					}
					_editor = _comboBox;
					break;
			}

			// save coordinates for later use
			_row = row;
			_col = col;

			// no editor?
			return (_editor != null);
		}

		/// <summary>
		/// Losing focus to something other than the editor itself commits the edit. Validation can
		/// pull the focus back through FinishEditing.
		/// </summary>
		internal void  Editor_LostFocus(object sender, EventArgs e)
		{
			Control ctl = _editor as Control;
			if (ctl != null && !ctl.Focused)
				 FinishEditing(false);
		}
	}
}
