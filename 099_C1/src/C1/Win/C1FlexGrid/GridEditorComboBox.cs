namespace C1.Win.C1FlexGrid
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using Util.BaseControls;
	using System.Collections;

	// drop-down list editor control
	internal class GridEditorComboBox : MaskedComboBox, IGridEditor
	{
		internal GridEditorComboBox(C1FlexGridBase view)
		{
			// -1 marks that no cell is bound yet; InitEditor sets the real coordinates.
			_row = _col = -1;
			_view = view;
			_itemSize = new SizeF(0,0);
			_wasDown = false;
		}

		// IGridEditor implementation:
		#region IGridEditor implementation

		// start editing as result of mouse action
		public void StartEditing(int row, int col, Point pt, bool dblClick)
		{
			// initialize editor
			InitEditor(row, col);

			// try to match cell's value to item in list
			if (_view._grid.GetCellDataMap(row, col) != null)
			{
				object value = _view._grid.GetData(row, col);
				if (value != null)
				{
					// IndexOf returns -1 when the value is not in the list, which leads to the
					// formatted-text path below.
					SelectedIndex = Items.IndexOf(value);
				}
			}

			// otherwise show cell's formatted value without going to list
			if (SelectedIndex < 0)
			{
				Text = _view._grid.GetDataDisplay(row, col);
			}

			// if the mouse button is double-clicked, go to next value
			if (dblClick && Items.Count > 0)
			{
				int	idx = SelectedIndex;
				// A double click selects the next item and wraps to the first after the last. With
				// 3 items and item 2 selected, item 0 is chosen. A finished edit returns without
				// showing the editor.
				if (idx > -1 || !IsCombo())
				{
					// When nothing is selected, idx is -1, so the first item is chosen.
					SelectedIndex = (idx + 1) % Items.Count;
					bool	finish = _view.FinishEditing();
					if (finish)
						return;
				}
			}

			// we're ready: show the editor
			Visible = true;
			Focus();

			// editor has been properly setup, start handling events
			_fireEvents = true;

			// and notify the owner
			_view.OnChangeEdit();
		}

		// start editing as result of keyboard action
		public void StartEditing(int row, int col, System.Char key)
		{
			// initialize editor
			InitEditor(row, col);

			// show editor
			Visible = true;
			// Focus comes before the item search so that key handling that follows goes to this
			// control.
			Focus();

			// locate first item in list that starts with the character
			if (key <= ' ')
			{
				string value = _view._grid.GetDataDisplay(row, col);
				SelectedIndex = FindStringExact(value);
				if (SelectedIndex < 0 && IsCombo())
				{
					Text = _view._grid.GetDataDisplay(row, col);
				}
			}
			else
			{
				SelectedIndex = FindString(key.ToString());
				if (IsCombo())
				{
					int pos = EditPosition(0);
					if (SelectedIndex < 0 && (pos < Text.Length || Text.Length == 0))
					{
						// don't update list, but let the user type something.
						Text = Text.Length > 0
							? Text.Substring(0, pos) + key + Text.Substring(pos+1)
							: key.ToString();
						if (pos < Text.Length && Char.ToLower(Text[pos]) == Char.ToLower(key))
							pos = EditPosition(1);
					}
					else
					{
						pos = EditPosition(1);
					}
				}
				// autosearch feature (from flex7)
				else
				{
					AutoSearch(key);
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
			Rectangle	rc = _view.GetCellRectEditor(_row, _col);
			if (rc.Height < 6 || rc.Width < 6)
			{
				// A cell smaller than 6 pixels in either direction cannot hold the combo box, so
				// it is moved off-screen instead of being hidden.
				Bounds = new Rectangle(-100,-100,10,10);
				return;
			}
			rc.Inflate(2,2); // looks cleaner when the editor doesn't cover the cell's borders
			Bounds = rc;
		}
		#endregion

		// initialize editor
		void InitEditor(int row, int col)
		{
			//  initialize editor size & offset
			_row = row;
			_col = col;

			// make sure current cell is visible
			_view.ShowCell(row, col);

			// initialize editor
			DropDownStyle = ComboBoxStyle.DropDownList;
			// Every editing session starts as a fixed list; only a combo list that begins with '|'
			// turns on free typing below.
			_wasDown = false;
			Items.Clear();

			// assign editor items
			string comboList = _view._grid.GetCellComboList(row, col);
			if (Items.Count == 0 && comboList != null && comboList.Length > 0)
			{
				// allow editing: DropDown instead of DropDownList
				if (comboList[0] == '|')
					DropDownStyle = ComboBoxStyle.DropDown;

				// add items
				foreach (string s in comboList.Split('|'))
				{
					// Empty segments from leading or doubled '|' are skipped, so "|a||b" gives
					// just "a" and "b".
					if (s.Length > 0)
						Items.Add(s);
				}
			}

			// assign editor DataMap
			IDictionary	dm = _view._grid.GetCellDataMap(row, col);
			// A data map is used only when the combo list added no items; the combo list has
			// priority.
			if (Items.Count == 0 && dm != null)
			{
				foreach (object o in dm.Keys)
				{
					// The list shows the map's values; GetContent maps a chosen value back to its
					// key.
					Items.Add(dm[o].ToString());
				}
			}

			// handle enums
			_enumType = null; // default till proven otherwise

			// setup cell style, events
			_cellStyle = _view.GetCellStyleDisplay(row, col);
			// Events stay off during setup so the changes to items, mask and text do not raise
			// OnChangeEdit; StartEditing turns them on when the editor is ready.
			_fireEvents = false;

			// apply editor style
			this.Font = _cellStyle.Font;
			this.BackColor = _cellStyle.BackColor;
			this.ForeColor = _cellStyle.ForeColor;

			// apply mask
			Mask = _view._grid.GetCellEditMask(row, col);
			Text = string.Empty;

			// update position
			UpdatePosition();

			// custom events
			_view.OnSetupEditor(row, col);
		}

		// return content of the cell depending on the current value
		public object GetContent()
		{
			return GetContent(SelectedIndex);
		}

		// return content of the cell depending on the current value
		public object GetContent(int index)
		{
			// With no item selected, the typed content or text is returned.
			if (index < 0)
				return GetValidContent();

			// locate value in items list
			string s = Items[index].ToString();

			// if we have a DataMap, look up key value
			IDictionary	dm = _view._grid.GetCellDataMap(_row, _col);
			if (dm != null)
			{
				foreach (object o in dm.Keys)
				{
					// Keys are matched by comparing each map value to the item text; the first
					// match wins, so duplicate values always resolve to the first key.
					if (dm[o].ToString().Equals(s))
						return o;
				}
			}

			// otherwise return text
			return s;
		}

		// change event handlers
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			if (_fireEvents && !IsUpdating())
			{
				// Events are switched off during the callback so changes made by the handler
				// cannot raise OnChangeEdit again.
				_fireEvents = false;
				_view.OnChangeEdit();
				_fireEvents = true;
			}
		}
		protected override void OnTextChanged(EventArgs e)
		{
			// notify grid about changes
			base.OnTextChanged(e);
			if (_fireEvents && !IsUpdating())
			{
				_fireEvents = false;
				_view.OnChangeEdit();
				_fireEvents = true;
			}
		}

		#region Handle keys for selection and lost focus, drop down
		// moving with arrow keys
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// call view
			e.Handled = _view.OnKeyDownEdit(_row, _col, e);
			if (e.Handled)
				return;

			// do not let keyboard events to the base class so thay dont draw
			// emphasised item in the kist.
			if(e.KeyCode != Keys.Tab && e.KeyCode != Keys.Enter)
				base.OnKeyDown(e);
			
			// cancel handling comboboxes
			if (e.Handled)
				return;

			// grid navigation
			bool	finish = false;
			bool	cancel = false;
			bool	handle = true;
			Keys	key = e.KeyCode;
			switch (key)
			{
				// end editing
				case Keys.Enter:
					if (!e.Shift && !e.Control)
						finish = true;
					break;
				// cancel editing
				case Keys.Escape:
					finish = cancel = true;
					// Escape cancels the edit and is not passed on, so the grid does not move to
					// another cell.
					handle = false;
					break;
				// end editing if left/right on boundary
				case Keys.Left:
					finish = !IsCombo();
					break;
				case Keys.Right:
					finish = !IsCombo();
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
				// The close-up notice is sent before FinishEditing so it still reports the cell
				// that was edited.
				_view.OnComboCloseUp(_row, _col);
				finish = _view.FinishEditing(cancel);

				// synthesize keyboard navigation
				if (finish)
				{
					if (handle)
						_view._kbdHandler.HandleEditorKey(e);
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

		// if typing a printable character, find matching item
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (e.Handled)  // MaskedEdit eating keys...
				return;

			// call view
			e.Handled = _view.OnKeyPressEdit(_row, _col, e);
			if (e.Handled)
				return;

			// handle KeyDown characters
			e.Handled = (e.KeyChar == '\r' || e.KeyChar == '\x1b' || e.KeyChar == '\t');
			if (e.Handled)
				return;

			// autosearch feature (from flex7)
			e.Handled = AutoSearch(e.KeyChar);
		}

		// mouse movements close the drop down
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// Mouse movement after the drop-down list has closed ends the edit.
			if (_wasDown && !DroppedDown)
				OnCloseUp();
		}
		protected override void OnDropDown(EventArgs e)
		{
			base.OnDropDown(e);
			_wasDown = true;
		}

		// close editor after user makes a selection
		protected void OnCloseUp()
		{
			_view.OnComboCloseUp(_row, _col);
			_wasDown = false;
			_view.FinishEditing();
		}

		/// <summary>
		/// The search buffer and timestamp are static, so all combo editors share them.
		/// </summary>
		static string	_buf = string.Empty;
		static DateTime	_lastChar = DateTime.MinValue;
		bool AutoSearch(char chr)
		{
			ComboBoxStyle boxStyle = DropDownStyle;
			return (boxStyle == ComboBoxStyle.DropDownList) ? 
				AutoSearchList(chr) :
				false;
		}
		bool AutoSearchCombo(char chr)
		{
			// no character -- bail
			if (chr < 32)
				return false;

			// find string in list
			string s = this.Text;
			int idx = FindString(s);
			if (idx < 0)
				return false;

			// found it, show it
			SelectedIndex = idx;
			return true;
		}
		bool AutoSearchList(char chr)
		{
			if (AutoSearchListBuffer(chr))
				return true;
			_buf = string.Empty;
			return false;
		}
		bool AutoSearchListBuffer(char chr)
		{
			// no character -- bail
			if (chr < 32)
				return false;

			// if key has expired, clear buffer
			TimeSpan delta;
			if (_buf.Length > 0)
			{
				delta = DateTime.Now - _lastChar;
				// A pause of more than half a second starts a new search; quicker keys add to the
				// same prefix.
				if (delta.TotalSeconds > 0.5)
					_buf = string.Empty;
			}

			// add new character to buffer, init for searching
			// If only one character is typed, it matches the current item
			_buf += chr;
			_lastChar = DateTime.Now;
			int idx = -1;

			// if we have multipe characters, start at current item
			int current = SelectedIndex;
			if (_buf.Length > 1 && current > -1)
				idx = FindString(_buf, Math.Max(current - 1, 0));

			// start further down the list
			if (idx < 0 && current > -1 && current < Items.Count - 1)
				idx = FindString(_buf, current);

			// search again starting at the top
			if (idx < 0)
				idx = FindString(_buf);

			// not found? bail
			if (idx < 0)
				return false;

			// found it, show it
			SelectedIndex = idx;
			return true;
		}
		int FindString(string s)
		{
			return FindString(s, 0);
		}
		int FindString(string s, int start)
		{
			for (int i = start; i < Items.Count; i++)
			{
				// FindString matches items that start with the string, ignoring case, so a buffer
				// "ab" finds "AB" and "abc".
				if (string.Compare(Items[i].ToString(), 0, s, 0, s.Length, true) == 0)
					return i;
			}
			return -1;
		}
		#endregion

		internal C1FlexGridBase			_view;
		internal int					_row, _col;
		internal bool					_fireEvents;
		internal Type					_enumType;
		internal SizeF					_itemSize;
		internal bool					_wasDown;
		internal CellStyle				_cellStyle;
	}
}
