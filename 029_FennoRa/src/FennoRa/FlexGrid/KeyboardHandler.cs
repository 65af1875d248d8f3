using System.Windows;
using System.Windows.Input;
using C1.Util;

#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
	internal class KeyboardHandler
	{
		C1FlexGrid _grid;

		// initializations
		internal KeyboardHandler(C1FlexGrid grid)
		{
			_grid = grid;
		}

		// handle key events
		internal void HandleKeyDown(KeyEventArgs e)
		{
            // get selection
            CellRange rng = _grid.Selection;
            // Nothing happens for an invalid selection or an event already handled elsewhere.
            if (_grid.IsRangeValid(rng) && !e.Handled)
            {
                // get selection and control state
                bool ctrl = Kbd.IsControlPressed();
                bool shift = Kbd.IsShiftPressed();

                // Alt alone marks the event handled so Alt+PageUp reaches the scroll bar.
                if (Keyboard.Modifiers == ModifierKeys.Alt)
                    e.Handled = true; // ALT+PageUp on Scroll-bar does not work otherwise

                // get the row associated with this cell range
                GroupRow gr = _grid.Rows[rng.Row] as GroupRow;
                // On an expandable group row navigation uses the merged group range.
                if (gr != null && gr.HasChildren)
                {
                    rng = _grid.GetMergedRange(_grid.Cells, rng);
                }

                switch (e.Key)
                {
                    // ignored keys
                    case Key.LeftShift: case Key.RightShift:
                    case Key.LeftCtrl: case Key.RightCtrl:
                    case Key.LeftAlt: case Key.RightAlt:
                    case Key.CapsLock:
					case Key.Escape:
					case Key.Space:
					case Key.B:
					case Key.W:
                    break;
                        
                    // cursor keys: navigate or handle tree structures
                    case Key.Left:
                        // Left on an expanded group whose range starts at the first visible column
                        // collapses it instead of moving; Right expands a collapsed one.
                        if (gr != null && !gr.IsCollapsed && gr.HasChildren && rng.LeftColumn <= _grid.Columns.FirstVisibleIndex)
                        {
                            gr.IsCollapsed = true;
                        }
                        else
                        {
                            if (ctrl == true)
                            {
                                MoveSelection(SelMove.None, SelMove.Home, shift, 0);
                            }
                            else
                            {
                                MoveSelection(SelMove.None, SelMove.Previous, shift, 0);
                            }
                        }
                        e.Handled = true;
                        break;
                    case Key.Right:
                        if (gr != null && gr.IsCollapsed && gr.HasChildren && rng.LeftColumn <= _grid.Columns.FirstVisibleIndex)
                        {
                            gr.IsCollapsed = false;
                        }
                        else
                        {
                            if (ctrl == true)
                            {
                                MoveSelection(SelMove.None, SelMove.End, shift, 0);
                            }
                            else
                            {
                                MoveSelection(SelMove.None, SelMove.Next, shift, 0);
                            }
                        }
                        e.Handled = true;
                        break;
                    case Key.Up:
                        if (ctrl == true)
                        {
                            MoveSelection(SelMove.Home, SelMove.None, shift, 0);
                        }
                        else
                        {
                            MoveSelection(SelMove.Previous, SelMove.None, shift, 0);
                        }
                        e.Handled = true;
                        break;
                    case Key.Down:
                        if (ctrl == true)
                        {
                            MoveSelection(SelMove.End, SelMove.None, shift, 0);
                        }
                        else
                        {
                            MoveSelection(SelMove.Next, SelMove.None, shift, 0);
                        }
                        e.Handled = true;
                        break;
                    case Key.PageUp:
                        MoveSelection(SelMove.PreviousPage, SelMove.None, shift, _grid.ScrollBarVertical.LargeChange);
                        e.Handled = true;
                        break;
                    case Key.PageDown:
                        MoveSelection(SelMove.NextPage, SelMove.None, shift, _grid.ScrollBarVertical.LargeChange);
                        e.Handled = true;
                        break;
                    case Key.Home:
                        MoveSelection(SelMove.None, SelMove.Home, shift, 0);
                        e.Handled = true;
                        break;
                    case Key.End:
                        MoveSelection(SelMove.None, SelMove.End, shift, 0);
                        e.Handled = true;
                        break;

                    // enter
                    case Key.Enter:
                        if (_grid.KeyActionEnter != KeyAction.None)
                        {
                            MoveSelection(_grid.KeyActionEnter == KeyAction.None ? KeyAction.MoveDown : _grid.KeyActionEnter);
                            e.Handled = true;
                        }
                        break;

                    // tab
                    case Key.Tab:
                        if (_grid.KeyActionTab != KeyAction.None && _grid.KeyActionTab != KeyAction.None)
                        {
                            MoveSelection(_grid.KeyActionTab);
                            e.Handled = true;
                            // With MoveAcrossOut, if the selection did not move (last cell) the
                            // event is left unhandled so Tab leaves the grid.
                            if (_grid.KeyActionTab == KeyAction.MoveAcrossOut &&
                                _grid.Selection.Equals(rng))
                            {
                                e.Handled = false;
                            }
                        }
                        break;

                    // A
                    case Key.A:
                        if (ctrl == true)
                        {
                            _grid.SelectAll();
                            e.Handled = true;
                        }
                        break;

                    // Copy/Paste
                    case Key.Insert:
                    // Ctrl+C, Ctrl+X, Ctrl+Insert and Ctrl+Delete all copy; Shift+Insert pastes.
                    // Each is ignored when the clipboard mode is None.
                    case Key.C:      // special case: C = Copy
                    case Key.X:      // special case: X = Copy
                        if ( ctrl == true )
                        {
                            Copy(e);
                        }
						else if ( shift == true && e.Key == Key.Insert )
						{
							Paste(e);
						}
                        break;
                    case Key.Delete:
						if ( ctrl == true )
						{
							Copy(e);
						}
						break;
                    case Key.V:
                        if (ctrl == true)
                        {
                            Paste(e);
                        }
                        break;
                }
            }
		}


        void Copy(KeyEventArgs e)
        {
            if (_grid.ClipboardCopyMode != ClipboardCopyMode.None)
            {
                _grid.Copy();
                e.Handled = true;
            }
        }

        void Paste(KeyEventArgs e)
        {
            if (_grid.ClipboardPasteMode != ClipboardPasteMode.None)
            {
                _grid.Paste();
                e.Handled = true;
            }
        }

		// move selection using KeyAction
		void MoveSelection(KeyAction action)
		{
			// specific action
			switch (action)
			{
				// special case: enter can also move across the control...
				case KeyAction.MoveAcross:
				// Shift reverses the move across cells, wrapping through rows via the selection
				// handler.
				case KeyAction.MoveAcrossOut:
					if (Kbd.IsShiftPressed() == true)
					{
						MoveSelection(SelMove.None, SelMove.PreviousCell, false, 0);
					}
					else
					{
						MoveSelection(SelMove.None, SelMove.NextCell, false, 0);
					}
					break;

				// other keys
                case KeyAction.MoveDown:
					MoveSelection(SelMove.Next, SelMove.None, false, 0);
					break;
			}
		}

        // move selection using SelMove constants
        void MoveSelection(SelMove rowMove, SelMove colMove, bool extend, double pageSize)
		{
			_grid.SelectionHandler.MoveSelection(rowMove, colMove, extend, pageSize);
		}
	}
}
