using System;
using System.Windows.Forms;
using System.Globalization;
using System.Drawing;
using C1.Util.Win;

namespace C1.Win.C1Ribbon.Design
{
	/// <summary>
	/// HTML textbox with some smart features.
	/// </summary>
	internal class HtmlEditorTextBox : TextBox
	{
		/// <summary>
		/// One monospaced font shared by every instance, so instances never dispose it.
		/// </summary>
		static Font _courier = new Font(FontFamily.GenericMonospace, 8.25f);

		// EM_REPLACESEL
		const int EM_REPLACESEL = 0xC2;

		#region ** fields
		/// <summary>
		/// Set in OnKeyDown when a shortcut was handled, so OnKeyPress and OnKeyUp can suppress the
		/// same keystroke.
		/// </summary>
		bool _handled;
		#endregion

		#region ** ctor

		internal HtmlEditorTextBox()
		{
			Font = _courier;
			WordWrap = false;
		}
		#endregion

		#region ** object model
		public bool WrapText
		{
			get { return WordWrap; }
			set { WordWrap = value; }
		}
		#endregion

		#region ** methods
		/// <summary>
		/// Replaces the selection with "&lt;tag&gt;text&lt;/tag&gt;" and reselects the original
		/// text inside the tags.
		/// </summary>
		internal void WrapSelection(string tag)
		{
			// get text, position, length of new selection
			int nst = SelectionStart;
			string txt = SelectedText;
			// Example: tag "b" and selection "x" give "<b>x</b>"; the inner text starts tag.Length
			// + 2 characters after the old start.
			string formatString = string.Format("<{0}>{1}</{0}>", tag, txt, tag);

			// replace selection
			InsertText(formatString);

			// set new selection (over the old text)
			SelectionStart = nst + tag.Length + 2;
			SelectionLength = txt.Length;
		}

		/// <summary>
		/// Wraps the selection, or the placeholder "item 1" if nothing is selected, in a one-item
		/// list and selects the item text.
		/// </summary>
		internal void InsertList(bool ordered)
		{
			// get HTML for a list
			string tag = ordered ? "ol" : "ul";
			int nst = SelectionStart;
			string txt = SelectedText;
			if (txt.Length == 0)
			{
				txt = "item 1";
			}
			string formatString = string.Format("<{0}>\r\n<li>{1}</li>\r\n</{0}>", tag, txt, tag);

			// replace text
			InsertText(formatString);

			// set new selection
			SelectionStart = nst + tag.Length + 8;
			SelectionLength = txt.Length;
		}

		internal void InsertImage(string imageRelativeUrl)
		{
			string formatString = string.Format("<img src='res://{0}'>", imageRelativeUrl);
			InsertText(formatString);
		}
		#endregion

		#region ** overrides
		/// <summary>
		/// Claiming Return as an input key keeps a multiline box from passing Enter on to the
		/// dialog's default button.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			// var. single or multiple line
			if (keyData == Keys.Return && Multiline)
			{
				return true;
			}

			// otherwise do default
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// reset flag, assume editor will handle event
			_handled = false;

			// call default if we haven't been disposed
			if (e.Handled == false && IsDisposed == false)
			{
				// ctrl
				if (e.Modifiers == Keys.Control)
				{
					switch (e.KeyCode)
					{
						case Keys.A:
							e.Handled = true;
							SelectAll();
							break;
						case Keys.B:
							e.Handled = true;
							WrapSelection("b");
							break;
						case Keys.I:
							e.Handled = true;
							WrapSelection("i");
							break;
						case Keys.U:
							e.Handled = true;
							WrapSelection("u");
							break;
						case Keys.L:
							e.Handled = true;
							InsertList(false);
							break;
						case Keys.N:
							e.Handled = true;
							InsertList(true);
							break;
					}
				}
				// ctrl-nothing
				else if (e.KeyData == Keys.Return && Multiline)
				{
					e.Handled = true;
					switch (SearchTags())
					{
						case ListState.Outside:
							InsertText("<br>\r\n");
							break;
						case ListState.InListItem:
							InsertText("</li>\r\n<li>");
							break;
						case ListState.BetweenItems:
							InsertText("\r\n<li></li>");
							// Moves the caret back over "</li>" so it lands inside the new empty
							// item.
							SelectionStart -= 5;
							break;
					}
				}

				// if we handled the event, don't let it
				// propagate to OnKeyPress or OnKeyUp
				if (e.Handled)
				{
					_handled = true;
				}
			}

			// perform default
			base.OnKeyDown(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// suppress the event if OnKeyDown handled it
			if (e.Handled == false)
			{
				e.Handled = _handled;
			}
			base.OnKeyPress(e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			// suppress the event if OnKeyDown handled it
			if (e.Handled == false)
			{
				e.Handled = _handled;
			}
			base.OnKeyUp(e);
		}
		#endregion

		#region ** implementation
		/// <summary>
		/// Caret position relative to HTML list markup, found by scanning backwards.
		/// </summary>
		enum ListState { Outside, InListItem, BetweenItems };
		/// <summary>
		/// Scans backwards from the caret, ignoring case, and returns at the first list tag it
		/// meets; with no tag before the caret the result is Outside.
		/// </summary>
		ListState SearchTags()
		{
			// get current text
			string str = Text;

			// find tags in the current text
			CultureInfo ci = CultureInfo.CurrentCulture;
			for (int ip = SelectionStart - 1; ip >= 0; ip--)
			{
				// we encountered a </ul> </ol> before a </li>
				if (string.Compare(str, ip, "</ul>", 0, 5, true, ci) == 0 ||
					string.Compare(str, ip, "</ol>", 0, 5, true, ci) == 0)
				{
					return ListState.Outside;
				}
				// we encountered a <li> before a </li>
				if (string.Compare(str, ip, "<li>", 0, 4, true, ci) == 0)
				{
					return ListState.InListItem;
				}
				// we encountered an <ul> <ol> before a <li>
				if (string.Compare(str, ip, "<ul>", 0, 4, true, ci) == 0 || 
					string.Compare(str, ip, "<ol>", 0, 4, true, ci) == 0 || 
					string.Compare(str, ip, "</li>", 0, 5, true, ci) == 0)
				{
					return ListState.BetweenItems;
				}
			}

			// not found...
			return ListState.Outside;
		}
		/// <summary>
		/// EM_REPLACESEL replaces the current selection, or inserts at the caret. A wParam of -1 is
		/// nonzero, so the change can be undone. Before the handle exists, nothing is inserted.
		/// </summary>
		void InsertText(string text)
		{
			if (IsHandleCreated)
			{
				NativeMethods.SendMessage(Handle, EM_REPLACESEL, new IntPtr(-1), text);
			}
		}
		#endregion
	}
}
