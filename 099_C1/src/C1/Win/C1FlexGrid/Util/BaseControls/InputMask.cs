using System;
using System.Windows.Forms;
using System.Globalization;

namespace C1.Win.C1FlexGrid.Util.BaseControls
{
	/// <summary>
	/// Provides edit mask support for a text box control.
	/// </summary>
	internal class InputMask
	{
		/// <summary>
		/// Each mask character maps to a code one above its index here, so '0' becomes 1 (SC_DGT)
		/// and '&amp;' becomes 8 (SC_ANY); the SC_ constants below must keep this order.
		/// </summary>
		private const string _specialChars = "09#L?Aa&";
		private const char SC_DGT = (char)(1);
		private const char SC_DGTSPC = (char)(2);
		private const char SC_DGTSPCSGN = (char)(3);
		private const char SC_LTR = (char)(4);
		private const char SC_LTRSPC = (char)(5);
		private const char SC_LTRDGT =  (char)(6);
		private const char SC_LTRDGTSPC = (char)(7);
		private const char SC_ANY = (char)(8);
		/// <summary>
		/// Codes above SC_ANY are not input positions; the code tests "&lt;= SC_ANY" to find
		/// editable slots and "&gt;= SC_CHARDEC" to find literals.
		/// </summary>
		private const char SC_CHARDEC = (char)(9);
		private const char SC_CHARTHOU = (char)(10);
		private const char SC_CHARTM = (char)(11);
		private const char SC_CHARDT = (char)(12);
		private const char SC_LAST = (char)(13);

		private string _maskString;
		private string _mask;
		private char   _case;
		private char   _space = '_';
		private bool   _backSpace;
		private bool   _updating;
		private int    _first = -1;
		private Control _ctl;

		// ctor
		internal InputMask(Control ctl)
		{
			_ctl = ctl;
		}

		// place holder character shown in empty mask positions
		public char PlaceHolder
		{
			get
			{
				return _space;
			}
			set
			{
				if (value < ' ')
				{
					throw new ArgumentException("PlaceHolder must be a printable character.");
				}
				_space = value;
			}
		}
		// set or get edit mask
		public string Mask
		{
			get
			{
				return _maskString;
			}
			// Setting the mask resets the case rule, placeholder and first editable index, so a
			// placeholder given by an earlier mask does not carry over.
			set
			{
				_maskString = value;
				// reset all stuff
				_first = -1;
				_case = '\0';
				_space = '_';
				_mask = null;
				if (_maskString == null || _maskString.Length == 0)
					return;
				
				NumberFormatInfo nf = NumberFormatInfo.CurrentInfo; // we need this for decimal point and group separator characters	
				DateTimeFormatInfo df = DateTimeFormatInfo.CurrentInfo; // and this too - for date and time separator characters

				// parse mask
				_mask = string.Empty;
				for (int i = 0; i < _maskString.Length; i++)
				{
					char c = _maskString[i];
					if (c == 'C')
					{
						c = '&'; // C means char
					}
			
					int sc = _specialChars.IndexOf(c);
					if (sc > -1)
					{
						// determine the first legal character
						if (_first < 0)
							_first = _mask.Length;

						// The mask is stored as control codes (1 to 8), so a literal typed in the
						// mask string can never be mistaken for an input position.
						_mask += (char)(sc + 1);
					}
					else
					{
						switch (c)
						{
							case '>':
								// for an upper case transformation
								_case = c;
								break;
							case '<':
								// for a lower case transformation
								_case = c;
								break;
							case '.':
								// replace decimal separator
								_mask += nf.CurrencyDecimalSeparator;
								break;
							case ',':
								// replace group separator
								_mask += nf.CurrencyGroupSeparator;
								break;
							case ':':
								// replace time separator
								_mask += df.TimeSeparator;
								break;
							case '/':
								// replace date separator
								_mask += df.DateSeparator;
								break;
							case '\\':
								// escape current symbol - go to next symbol
								if (i < _maskString.Length - 1) i++;
								// take it literally
								_mask += _maskString[i];
								break;
							case ';':
								// include place holder char
								if (_maskString.Length > (i + 1) && _maskString[i + 1] >= ' ')
								{
									PlaceHolder = _maskString[i + 1];
									// can't be a mask string after a place-holder
									i = _maskString.Length; 
								}
								else
								{
									_mask += ';';
								}
								break;
							default:
								_mask += c;
								break;
						}
					}
				}
			}
		}

		// Returns the position to which a certain position in the text needs to be moved to,
		//  in order to be edited (not to be a literal):
		//
        public int EditPosition(int index)
		{
			// Maps the n-th editable slot to its mask offset; with mask "(00)", index 1 returns 2.
			// Past the last slot, or with no mask, it returns the mask length or the index
			// unchanged.
			int length = _mask != null ? _mask.Length : 0;
			if (length == 0) return index;
			int j = 0;
			for (int i = 0; i < length; i++)
			{
				// if not a special character then ignore...
				if (_mask[i] <= SC_ANY)
				{
					if (j == index)
						return i;
					else
						j++;
				}
			}
			return length;
		}
		// applies maskedit formatting to the user input
		internal string ApplyMask()
		{
			string text = string.Empty;						// text was masked
			int k = 0;
			// Re-lays the stripped content over the mask one slot at a time; content characters
			// that fit no slot are skipped, and empty slots get the placeholder.
			string content = GetContent();				// get current content string (literals removed)
			for (int j = 0; j < _mask.Length; j++)
			{
				if (_mask[j] > SC_ANY)
				{
					// concat literals...
					text += _mask[j];
				}
				else
				{   // need to look for next legal char
					bool match= false;
					while (k < content.Length)
					{
						char c = content[k++];
						// A placeholder already in the text is kept as it is, so blank slots keep
						// their position instead of pulling later input forward.
						match = (c == _space || CharMatch(c, _mask[j]));
						if (match)
						{
							if (_case == '>')
								c = char.ToUpper(c);
							else if (_case == '<')
								c = char.ToLower(c);
							text += c;
							break;
						}
					}
					if (!match) // insert a space
					{
						text += _space;
					}
				}
			}
			return text;
		}
		
		
		// are we busy modifying the text ourselves?
		internal bool IsUpdating()
		{
			return _updating;
		}
		// returns the unmasked content as a string
		internal string GetContent()
		{
			string text = string.Empty;
			if (_mask == null || _mask.Length == 0)
				return _ctl.Text; // no mask, return everything...
			string actual = _ctl.Text;
			int caret = SelectionStart;         // caret position may be NEGATIVE - BAD!
			// While an edit is under way the text may be longer or shorter than the mask;
			// characters at or after the caret are lined up by this difference so each one is
			// checked against the right mask slot.
			int maskDelta = _mask.Length - actual.Length;   // this might be negative, for some reason???	
			for (int i = 0; i < actual.Length; i++)
			{
				int j = i;
				if (i >= caret) j += maskDelta;
				// A character with no matching mask slot is kept, so typed input is never lost
				// here.
				if (j < 0 || j >= _mask.Length) // bug out
				{										// then
					text += actual[i];
					continue;
				}
				if (_mask[j] <= SC_ANY)
				{                       // mask char
					text += actual[i];
				}
				else if (!CharMatch(actual[i], _mask[j]))
				{                                               // literal
					text += actual[i];
				}
			}
			return text;
		}
		/// <summary>
		/// Returns the text with placeholders turned into spaces, or null unless every slot matches
		/// and the text is exactly as long as the mask.
		/// </summary>
		internal string GetValidContent()
		{
			string text = _ctl.Text;
			string valid = string.Empty;
			if (_mask == null || _mask.Length == 0)
			{
				return text; // no mask, return anything...
			}
			int index = 0;
			for (int i = 0; i < _mask.Length; i++)
			{
				char maskChar = _mask[i];
				if (index >= text.Length)
				{
					// ran off the end of the typed string prematurely
					return null;
				}
				// A placeholder is accepted only in slots that allow a space, and it is returned
				// as a space.
				if (text[index] == _space)
				{
					// all code chars default value is PlaceHolder char, which is an error
					switch (maskChar)
					{
						case SC_DGTSPC:
						case SC_DGTSPCSGN:
						case SC_LTRSPC:
						case SC_LTRDGTSPC:
						case SC_ANY:
							valid += ' ';		// whitespace default - accept
							break;
						default:
							return null;		// bzzzt! thank you for playing...
					}
					index++;					// bugout
					continue;
				}
				if (!CharMatch(text[index], maskChar))
				{
					return null;				
				}
				valid += text[index];
				index++;
			}
			if (index != text.Length)
			{									// didn't make it all the way through text
				return null;				
			}
			return valid;
		}
		// determines whether a char c matches a char mask
		internal static bool CharMatch(char c, char mask)
		{
			switch (mask)
			{
				case SC_DGT:
					return char.IsDigit(c);
				case SC_DGTSPC:
					return char.IsDigit(c) || c == ' ';
				case SC_DGTSPCSGN:
					return char.IsDigit(c) || c == ' ' || c == '+' || c == '-';
				case SC_LTR:
					return char.IsLetter(c);
				case SC_LTRSPC:
					return char.IsLetter(c) || c == ' ';
				case SC_LTRDGT:
					return char.IsLetterOrDigit(c);
				case SC_LTRDGTSPC:
					return char.IsLetterOrDigit(c) || c == ' ';
				case SC_ANY:
					return true;
				default:
					return c == mask;
			}
		}
		// called when the ,maskedited control has a KeyPress event
		internal bool OnKeyPress(KeyPressEventArgs e)
		{
			if (_mask == null || _mask.Length == 0)
				return true;
			// Backspace is recorded before control characters are let through, so OnTextChanged
			// knows not to skip forward over literals.
			_backSpace = ((int)(e.KeyChar) == (int)Keys.Back);
			if (char.IsControl(e.KeyChar))
				return true; // control characters are allowed...
			
			int i = SelectionStart;
			// A caret before the first editable slot is moved onto it, so the key is checked
			// against that slot.
			if (i < _first)
				i = SelectionStart = _first;
			if (i > -1 && i < _mask.Length && !CharMatch(e.KeyChar, _mask[i]))
			{
				// bad character, don't allow to be entered...
				e.Handled = true;
			}
			// At the end of the mask there is no slot left, so the key is rejected.
			if ((i == _mask.Length)) // at the end...
				e.Handled = true;
			return !e.Handled;
		}
		// called when the ,maskedited control has a TextChanged event
		internal bool OnTextChanged(EventArgs e)
		{
			// Setting _ctl.Text below raises TextChanged again; this flag stops that nested call
			// from applying the mask a second time.
			if (_updating)
				return false;
			
			if (_mask == null || _mask.Length == 0)
				return true;
			
			// update text
			string text = ApplyMask();

			if (text == _ctl.Text)
				return false;

			// always update selection positions...
			int i = SelectionStart;
			
			_updating = true;
			_ctl.Text = text;
			
			if (i > -1)
			{
				// jump to the next editable position
				if (i == 0) _backSpace = false;
				// After typing, the caret moves past literal slots; after a backspace it stays put
				// so deleting can go on backward.
				while (i < _mask.Length - 1 && _mask[i] >= SC_CHARDEC && !_backSpace)
				{
					i++;
				}

				// make sure that we've selected legal text...
				if (i < _first) i = _first;
				Select(i, 0);
			}
			_updating = false;
			
			return true;
		}

		// we need to access the Selection of things being edited, so go ahead and cast the control/wrapper
		// can handle a few specific types of classes
		internal int SelectionStart
		{
			get
			{
				if(_ctl is TextBox)
					return ((TextBoxBase)_ctl).SelectionStart;
				// Controls other than TextBox report -1, which makes caret handling skip the
				// selection updates.
				return -1;
			}
			set
			{
				if (_ctl is TextBox)
					((TextBoxBase)_ctl).SelectionStart = value;
			}
		}

		internal void Select(int start, int length)
		{
			if(_ctl is TextBox)
				((TextBoxBase)_ctl).Select(start, length);
			else
				throw new Exception("Shouldn't happen!");
		}
	
	}
}
