using System;
using System.Windows.Forms;
using System.Drawing;

namespace C1.Win.C1FlexGrid
{
	// handler for keyboard
	internal class GridKbdHandler
	{
		#region ** fields

		/// <summary>
		/// The default delay is in seconds.
		/// </summary>
		internal const double AUTOSEARCHDELAY_DEFAULT = 1.0;
		internal C1FlexGridBase _view;
		internal GridModel _grid;
		internal AutoSearchEnum _autoSearch;
		internal double _autoSearchDelay;
		internal System.Windows.Forms.Timer _autoSearchTimer;
		internal KeyActionEnum _actionEnter;
		internal KeyActionEnum _actionTab;
		internal string _searchBuffer;

		#endregion

		#region ** ctor

		internal GridKbdHandler(C1FlexGridBase view)
		{
			_view = view;
			_grid = view._grid;
			_autoSearchTimer = new System.Windows.Forms.Timer();
			_autoSearchTimer.Tick += TimerTick;
			// By default Enter moves down and Tab is left to the form.
			_actionEnter = KeyActionEnum.MoveDown;
			_actionTab = KeyActionEnum.None;
			AutoSearchDelay = AUTOSEARCHDELAY_DEFAULT;
			ResetSearch();
		}

		#endregion

		#region ** object model

		internal AutoSearchEnum AutoSearch
		{
			get { return _autoSearch; }
			set { _autoSearch = value; }
		}
		internal double AutoSearchDelay
		{
			get { return _autoSearchDelay; }
			set 
			{
				_autoSearchDelay = Math.Max(0.0, value);
				// The timer takes whole milliseconds and at least 1, so 0.5 gives 500 ms, while 0
				// or a negative delay gives 1 ms. The stored delay is clamped at 0 separately.
				_autoSearchTimer.Interval = (int)Math.Max(1.0, value * 1000);
			}
		}

		#endregion

		#region ** delegator from view

		//--------------------------------------------------------------------
		internal bool IsInputKey(System.Windows.Forms.Keys keyData)
		{
			// Modifiers are stripped so Shift+Tab, Ctrl+Arrow and similar keys are claimed exactly
			// like the plain key.
			keyData &= ~(Keys.Shift | Keys.Control | Keys.Alt);
			switch (keyData)
			{
				case Keys.Tab:
					// Tab is only claimed when an action is set; otherwise it stays with the form
					// for focus navigation.
					return (_actionTab != KeyActionEnum.None);
				case Keys.Enter:
					return (_actionEnter != KeyActionEnum.None);
				case Keys.Down:
				case Keys.Up:
				case Keys.Left:
				case Keys.Right:
				case Keys.Next:  //PageDown
				case Keys.Prior: //PageUp
				case Keys.F2:
				case Keys.F4:
					return true;
			}
			return false;
		}

		//--------------------------------------------------------------------
		internal bool OnKeyDown(KeyEventArgs e)
		{
			// With no cursor cell there is nothing to move or edit, so the key is not handled.
			if (!_view.HasCursor())
				return false;

			// clipboard keys
			if (_view.AutoClipboard && HandleClipboardKey(e))
				return true;

			// f2 starts edit
			if (e.KeyCode == Keys.F2)
				return StartEditing((char)Keys.Return);

			// f4 or alt+down starts drop-down of cell editor
			if (e.KeyCode == Keys.F4 || 
				(e.Alt && e.KeyCode == Keys.Down))
			{
				int r = _view.Row, c = _view.Col;
				EditorTypeEnum et = _view._editHandler.GetEditorType(r, c);
				// Only drop-down editors open on F4 or Alt+Down; any other editor ignores the key.
				return et == EditorTypeEnum.DropDown && StartEditing((char)Keys.Return);
			}

			// down arrow key when searching moves to next match
			if (e.KeyCode == Keys.Down && 
				IsSearching() && 
				SearchCharacter('\0'))
			{
				// Down while a search is running jumps to the next row matching the same buffer
				// instead of moving the cursor.
				return true;
			}

			// all other keys move cursor and start selection
			bool extend = e.Shift && _view.SelHandler.CanExtend();
			MoveCursorEnum mc = MoveCursorEnum.None;
			switch (e.KeyCode)
			{
				case Keys.Tab:
					// Tab never extends the selection, even with Shift held.
					extend = false;
					mc = (_actionTab == KeyActionEnum.MoveDown)
						? e.Shift ? MoveCursorEnum.Up : MoveCursorEnum.Down
						: e.Shift ? MoveCursorEnum.Previous : MoveCursorEnum.Next;
					break;
				case Keys.Down:      mc = e.Control ? MoveCursorEnum.EndCol : MoveCursorEnum.Down; break;
				case Keys.Next:      mc = MoveCursorEnum.PageDown; break;
				case Keys.Up:        mc = e.Control ? MoveCursorEnum.HomeCol : MoveCursorEnum.Up; break;
				case Keys.Prior:     mc = MoveCursorEnum.PageUp; break;
				case Keys.Right:     mc = e.Control ? MoveCursorEnum.EndRow : MoveCursorEnum.Right; break;
				case Keys.Left:      mc = e.Control ? MoveCursorEnum.HomeRow : MoveCursorEnum.Left; break;
				case Keys.Home:      mc = e.Control ? MoveCursorEnum.HomeCol : MoveCursorEnum.HomeRow; break;
				case Keys.End:       mc = e.Control ? MoveCursorEnum.EndCol : MoveCursorEnum.EndRow; break;
				case Keys.Back:      break;
			}
			if (mc != MoveCursorEnum.None)
			{
				// Any cursor move ends the search, so the next letter starts a new one.
				ResetSearch();
				_view.MoveSelection(mc, extend);
				return true;
			}

			// nothing to process
			return false;
		}

		//--------------------------------------------------------------------
		// cut, copy and paste the selection (AutoClipboard)
		internal bool HandleClipboardKey(KeyEventArgs e)
		{
			bool cut = e.Control && e.KeyCode == Keys.X;
			if (cut || e.Control && (e.KeyCode == Keys.C || e.KeyCode == Keys.Insert))
			{
				string clip = _view.Clip;
				if (!string.IsNullOrEmpty(clip))
					Clipboard.SetText(clip);
				if (cut && _view.AllowEditing)
					_view.Clear(ClearFlags.Content, _view.Selection);
				return true;
			}
			if (e.Control && e.KeyCode == Keys.V || e.Shift && e.KeyCode == Keys.Insert)
			{
				if (_view.AllowEditing && Clipboard.ContainsText())
					_view.Clip = Clipboard.GetText();
				return true;
			}
			return false;
		}

		//--------------------------------------------------------------------
		internal bool OnKeyPress(KeyPressEventArgs e)
		{
			// append character to drop-down editor, make sure it is visible
			if (_view.Editor != null)
			{
				Control ctl = _view.Editor;
				// The typed character is appended to the editor text, and the caret is moved to
				// the end so later characters also append.
				ctl.Text += e.KeyChar;
				TextBox tb = _view.Editor as TextBox;
				if (tb != null)
					tb.SelectionStart = tb.Text.Length;
				return true;
			}

			// no cell has input focus, just ignore characters...
			// note: this only happens when there is no editor, so the
			// grid itself has the focus.
			if (!_view.HasCursor())
				return false;

			// escape stops searching
			if (e.KeyChar == (char)Keys.Escape)
			{
				ResetSearch();
				return true;
			}

			// search for typed text
			if (SearchCharacter(e.KeyChar))
				return true;

			// anything else starts edit mode
			if (StartEditing(e.KeyChar))
				return true;

			// enter may do something
			if (e.KeyChar == (char)Keys.Enter && _actionEnter != KeyActionEnum.None)
			{
				// Outside the editor, Enter ignores Shift and always moves forward.
				MoveCursorEnum mc = (_actionEnter == KeyActionEnum.MoveAcross)
						? MoveCursorEnum.Next : MoveCursorEnum.Down;
				_view.MoveSelection(mc, false);
				return true;
			}

			// nothing else to do...
			return false;
		}

		//--------------------------------------------------------------------
		internal bool StartEditing(char key)
		{
			// check whether this is an acceptable input key
			if (key != (char)Keys.Return && key < (char)32 && key > (char)0)
				return false;

			// validate...
			if (!_view.AllowEditing || !_view.HasCursor())
				return false;

			// check that cell is editable
			Point pt = _view.SelHandler.GetCursor();
			// Editing is refused when the cursor column disallows it, even if the grid allows
			// editing.
			if (!_view.Cols[pt.X].AllowEditing)
				return false;

			// stop searching
			ResetSearch();

			// start editing
			_view.StartEditing(pt.Y, pt.X, key, false);
			return true;
		}

		//--------------------------------------------------------------------
		internal void HandleEditorKey(KeyEventArgs e)
		{
			// handle enter
			if (e.KeyCode == Keys.Enter)
			{
				// bail if 'enter' not enabled
				if (_actionEnter == KeyActionEnum.None)
					return;

				// 'enter' enabled: move cursor according to 'enter' action
				MoveCursorEnum mc;
				// Inside the editor, Shift reverses the Enter direction.
				if (_actionEnter == KeyActionEnum.MoveAcross)
					mc = e.Shift ? MoveCursorEnum.Previous : MoveCursorEnum.Next;
				else
					mc = e.Shift ? MoveCursorEnum.Up : MoveCursorEnum.Down;
				_view.MoveSelection(mc, false);
				return;
			}

			// other keys pass through to grid first
			this.OnKeyDown(e);
		}

		#endregion

		#region ** private stuff

		internal bool IsSearching()
		{
			return _searchBuffer.Length > 0;
		}

		// search when the user types a character. returns true if we handle the key,
		// false if we should pass in to the row key delegator (to start editing).
		internal bool SearchCharacter(char key)
		{
			// get grid cursor
			Point pt = _view.SelHandler.GetCursor();

			// ignore special keys
			if (_autoSearch == AutoSearchEnum.None || (key > (char)0 && key < (char)32))
			{
				ResetSearch();
				return false;
			}

			// if this is the first letter, reset the buffer
			if (!IsSearching())
				if (key > (char)32)                 // not space...
					ResetSearch();

			// start or reset auto search timer
			_autoSearchTimer.Enabled = false;
			// Disabling and re-enabling restarts the countdown, so the buffer clears only after
			// the delay passes with no typing.
			_autoSearchTimer.Enabled = true;

			// update search text
			if (key == (char)8 && _searchBuffer.Length > 0)
				_searchBuffer = _searchBuffer.Substring(_searchBuffer.Length - 1);
			if (key >= (char)32)
				_searchBuffer += key;

			// start search on cell below
			int rFirst = pt.Y;
			// A fresh one-letter search, or a "next match" request (key 0), starts below the
			// current row so the current match is not found again. A longer buffer starts at the
			// current row because that row may still match.
			if (_searchBuffer.Length == 1 || key == (char)0)
				rFirst++;

			// except if we want to search from top (but ignore spaces)
			if (_autoSearch == AutoSearchEnum.FromTop && key != (char)0)
				rFirst = _view.Rows.Fixed;

			// do the search 
			rFirst = _view.FindRow(_searchBuffer, rFirst, pt.X, false, false, true);
			// FindRow returns a negative value when nothing matches.
			if (rFirst >= 0)
			{
				// found it: select row
				_view.Select(rFirst, pt.X, true);
				return true;
			}

			// not found: stop ignore this if last key was just a space:
			// this lets people enter multi-character entries
			if (key == (char)32) 
				return false;

			// stop searching
			ResetSearch();
			// Returning true after a failed search keeps the character from also starting edit
			// mode.
			return true;
		}

		// stop searching
		internal void ResetSearch()
		{
			_autoSearchTimer.Enabled = false;
			_searchBuffer = String.Empty;
			Point pt = _view.SelHandler.GetCursor();
			// The cursor cell is repainted so any search highlight is cleared.
			_view.Invalidate(pt);
		}

		// auto-search timer expired, reset sarch
		internal void TimerTick(object sender, EventArgs e)
		{
			ResetSearch();
		}

		#endregion
	}
}
