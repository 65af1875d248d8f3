namespace C1.Win.C1FlexGrid
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using Util.BaseControls;

	#region GridEditorTextBox

	// text editor control
	internal class GridEditorTextBox : Util.BaseControls.MaskedTextBox , IGridEditor
	{
		#region Construction

		internal GridEditorTextBox(C1FlexGridBase view)
		{
			_view = view;
			// -1 marks that no cell is bound until InitEditor runs.
			_row = _col = -1;
			_offset = new Point(0,0);
		}
		#endregion

		#region IGridEditor Implementation

		// start editing as result of mouse action
		public void StartEditing(int row, int col, Point pt, bool dblClick)
		{
			// initialize editor
			InitEditor(row, col);

			// show current value
			object val = _view._grid.GetData(row, col);
			Text = (val == null) ? string.Empty : val.ToString();
			Visible = true;
			Focus();

			// editor has been properly setup, start handling events
			_fireEvents = true;

			// and notify the owner
			_view.OnChangeEdit();
		}

		// start editing as result of keyboard action
		public void StartEditing(int row, int col, char key)
		{
			// initialize editor
			InitEditor(row, col);

			// show editor
			Visible = true;
			Focus();

			// reset content, get ready to receive typing
			if (key <= ' ')
			{
				object val = _view._grid.GetData(row, col);
				string s = (val == null) ? string.Empty : val.ToString();
				Text = s;
				int len = s.Length;
				if (key == ' ')
					Select(len, 0); // right to left: caret at end
				else
					Select(0, len); // left to right: caret at start
			}
			else
			{
				// If the view handles the first key, editing ends at once and cancel is passed as
				// true, so the cell value is not written.
				bool handled = _view.OnKeyPressEdit(_row, _col, new KeyPressEventArgs(key));
				if (handled)
				{
					// not Canceled
					_view.FinishEditing(true);
					return;
				}
				// replace char at edit position with current char
				int pos = EditPosition(0);
				// EditPosition may return a value past the end of Text; then no character is
				// placed and the text stays empty.
				if (pos < Text.Length || (pos == 0 && Text.Length == 0))
				{
					// The typed key replaces the character at the edit position. For "123" with
					// '9' at position 0, the result is "923".
					Text = Text.Length > 0
						? Text.Substring(0, pos) + key +  Text.Substring(pos+1)
						: key.ToString();

					// if next position is a char of the same case, move there
					if (pos < Text.Length && Char.ToLower(Text[pos]) == Char.ToLower(key))
						pos = EditPosition(1);

					Select(pos, 0);
				}
			}

			// editor has been properly setup, start handling events
			_fireEvents = true;

			// and notify the owner
			_view.OnChangeEdit();
		}

		// update editor size and position
		public void UpdatePosition()
		{
			// set bounds
			Rectangle rc = _view.GetCellRectEditor(_row, _col);
			if (rc.Width <= 0 || rc.Height <= 0)
				rc.X = 32000;
			// The right edge is taken before the content rectangle is applied, so a PopEdit box
			// ends one scroll-bar width before the full cell edge.
			int right = rc.Right;
			CellStyle	cs = _view.GetCellStyleDisplay(_row, _col);
			rc = cs.GetContentRectangle(rc);

			// stretch to the right for PopEdit editors
			EditorTypeEnum	nEditorType = _view.EditHandler.GetEditorType(_row, _col);
			if (nEditorType == EditorTypeEnum.PopEdit)
			{
				int width = right - rc.X - C1.Util.SystemInformation.VerticalScrollBarWidth;
				rc.Width = width;
			}

			// done
			Bounds = rc;
			_offset.X = Bounds.X + cs.Margins.Left;
			_offset.Y = Bounds.Y + cs.Margins.Top;
		}

		// return content of the cell depending on the current value
		public object GetContent()
		{
			return GetValidContent();
		}
		#endregion

		// initialize editor
		void InitEditor(int row, int col)
		{
			// cache coordinates
			_row = row;
			_col = col;

			// make sure current cell is visible
			_view.ShowCell(row, col);

			// get cell style, init
			_fireEvents = false;
			CellStyle	cs = _view.GetCellStyleDisplay(row, col);

			// apply editor style
			this.Font = cs.Font;
			this.BackColor = cs.BackColor;
			this.ForeColor = cs.ForeColor;
			this.BorderStyle = BorderStyle.None;
			// Word-wrapped cells edit over several lines and take Enter as a new line.
			this.WordWrap = this.Multiline = this.AcceptsReturn = cs.WordWrap;
			string s = _view._grid.GetDataDisplay(row, col);
			this.TextAlign = cs.GetEditorAlign(s);

			// apply mask
			Mask = _view._grid.GetCellEditMask(row, col);
			// Tab goes into the text only when the grid has an action bound to the Tab key.
			AcceptsTab = (_view.KeyActionTab != KeyActionEnum.None);

			// set initial value
			Text = String.Empty;

			// get editor position before it becomes visible
			// this avoids painting bogus content over the grid
			UpdatePosition();

			// custom events
			_view.OnSetupEditor(row, col);
		}


		// change event handler
		protected override void OnTextChanged(EventArgs e)
		{
			// notify grid about changes
			base.OnTextChanged(e);
			if (_fireEvents && !IsUpdating())
			{
				// Events are switched off during the callback so text changes made by the handler
				// cannot raise OnChangeEdit again.
				_fireEvents = false;
				_view.OnChangeEdit();
				_fireEvents = true;
			}
		}

		#region Handle keys for selection and lost focus

		// moving with arrow keys
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// call view
			e.Handled = _view.OnKeyDownEdit(_row, _col, e);
			if (e.Handled)
				return;

			//give handling to base class
			base.OnKeyDown(e);
			if (e.Handled)
				return;

			// decide what to do
			bool finish = false;
			bool cancel = false;
			bool handle = true;
			Keys key = e.KeyCode;
			switch (key)
			{
				// end editing if the cursor is at the beginning of the string
				case Keys.Left:
					// Left ends the edit only when the caret is at the start with nothing
					// selected.
					if (SelectionStart == 0 && SelectionLength == 0)
						finish = true;
					break;
				// end editing if the cursor is at the end of the string
				case Keys.Right:
					// Right ends the edit once the caret is at or past the end of the text.
					if (SelectionStart > TextLength - 1)
						finish = true;
					break;
				// end editing
				case Keys.Enter:
					if (!e.Shift && !e.Control)
						finish = true;
					break;
				// cancel editing
				case Keys.Escape:
					finish = cancel = true;
					// Escape cancels the edit and is not passed on as a navigation key.
					handle = false;
					break;
				// end editing on up/down
				case Keys.Down:
					finish = true;
					break;
				case Keys.Up:
					finish = true;
					break;
				// always end editing
				case Keys.Tab:
				case Keys.PageUp:
				case Keys.PageDown:
					finish = true;
					break;
			}

			// stop editing
			if (finish)
			{
				e.Handled = true;
				finish = _view.FinishEditing(cancel);
				if (finish)
				{
					// synthesize keyboard navigation
					if (handle)
					{
						// The grid handles the key for navigation only after the edit has been
						// committed; a rejected value keeps the editor open.
						_view._kbdHandler.HandleEditorKey(e);
					}
				}
			}
		}
		protected override void OnKeyUp(KeyEventArgs e)
		{
			// call view
			e.Handled = _view.OnKeyUpEdit(_row, _col, e);
			if (e.Handled)
				return;

			// give handling to base class
			base.OnKeyUp(e);
		}
		// keys are handled as they become available
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// call view
			e.Handled = _view.OnKeyPressEdit(_row, _col, e);
			if (e.Handled)
				return;

			//give handling to base class
			base.OnKeyPress(e);
			if (e.Handled)
				return;

			// handle KeyDown characters
			bool handle = (e.KeyChar == '\r' || e.KeyChar == '\x1b' || e.KeyChar == '\t');
			if (handle)
				e.Handled = true;

			// we get this character when the keyboard language is russian
			if (e.KeyChar == '\u263B')
				e.Handled = true;
		}
		#endregion

		internal C1FlexGridBase			_view;
		internal Point					_offset;
		internal int					_row, _col;
		internal bool					_fireEvents;
	}
	#endregion
}
