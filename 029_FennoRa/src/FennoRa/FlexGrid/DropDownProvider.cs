using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using C1.Util;

namespace FennoRa.FlexGrid
{
	/// <summary>
	/// Adds autocomplete and a popup ListBox to an existing TextBox. _updatingText and
	/// _updatingSelection suppress the handlers' reaction to changes this class makes itself.
	/// </summary>
	internal class DropDownProvider
	{
        TextBox _tb;
        Popup _popup;
        ListBox _lb;
        static Brush _ddBrush = new SolidColorBrush(Color.FromArgb(255, 192, 192, 192));

        bool _updatingText;
        bool _updatingSelection;

		#region ** ctor

		public DropDownProvider(TextBox tb)
		{
            IsEditable = true;
            IsDropDownEnabled = true;
            MaxDropDownHeight = 150;

            _tb = tb;
            tb.TextChanged += new TextChangedEventHandler(_tbTextChanged);
            tb.LostFocus += new RoutedEventHandler(_tbLostFocus);
            tb.KeyDown += new KeyEventHandler(_tbKeyDown);
		}

		#endregion

		#region ** object model

		/// <summary>
		/// Gets or sets a collection that is used to display the drop-down.
		/// </summary>
		public ICollection DropDownItems
		{
			// The ListBox is created on first access, so reading DropDownItems or SelectedIndex
			// builds it.
			get { return (ICollection)ListBox.Items; }
			set { ListBox.ItemsSource = value; }
		}

		/// <summary>
		/// Gets or set the index of the selected item in the drop-down.
		/// </summary>
		public int SelectedIndex
		{
			get { return ListBox.SelectedIndex; }
			set { Select(value); }
		}

		/// <summary>
		/// Gets or sets whether the drop-down is visible
		/// </summary>
		public bool IsDroppedDown
		{
			get { return _popup != null && _popup.IsOpen; }
			set
			{
				// Holds the state before the change; the event fires only when the popup state
				// really changed.
				bool changed = IsDroppedDown;
				if (IsDroppedDown && !value)
				{
					// Exceptions from closing are swallowed so the property setter never throws.
					try
					{
						_tb.SelectAll();
						CloseDropDown();
					}
					catch { }
				}
				else if (value)
				{
					ShowDropDown();
				}
				if (changed != IsDroppedDown)
				{
					OnIsDroppedDownChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Event raised when the <see cref="IsDroppedDown"/> property changes.
		/// </summary>
		public event EventHandler IsDroppedDownChanged;

		/// <summary>
		/// Raises the <see cref="IsDroppedDownChanged"/> event.
		/// </summary>
		protected virtual void OnIsDroppedDownChanged(EventArgs e)
		{
			if (IsDroppedDownChanged != null)
			{
				IsDroppedDownChanged(this, e);
			}
		}

        /// <summary>
        /// Gets or sets a max height of a drop-down list.
        /// </summary>
        public double MaxDropDownHeight { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether an editor is editable.
        /// </summary>
        public bool IsEditable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether an editor has a drop-down button.
        /// </summary>
        public bool IsDropDownEnabled { get; set; }

        /// <summary>
        /// Gets an instance of <see cref="ListBox"/> that is used for the drop-down part.
        /// </summary>
        public ListBox ListBox
        {
            get 
            { 
                // Horizontal scrolling is disabled so the popup width is set by ShowDropDown
                // rather than scrolled.
                if (_lb == null)
                {
                    _lb = new ListBox();
                    _lb.BorderBrush = _ddBrush;
                    _lb.IsTabStop = false;
                    _lb.SelectionChanged += _lbSelChanged;
                    _lb.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
                }
                return _lb;
            }
        }

        internal bool HasItems()
        {
            return (_lb != null) && (_lb.Items != null) && (_lb.Items.Count > 0);
        }

		#endregion

		#region ** event handling

		private void _lbSelChanged(object sender, SelectionChangedEventArgs e)
		{
            if (ListBox.SelectedItem != null)
            {
                ListBox.ScrollIntoView(ListBox.SelectedItem);
            }
		    
			// The SelectedIndex can be updated from the drop-down (chosing an
			// item in the drop-down), or from outside the drop-down (setting 
			// the SelectedIndex property).
			if (_updatingSelection)
			{
				_updatingSelection = false;
			}
            else
            {
				// We are updating the text here because the selection is coming from the drop-down, so
				// the textbox should keep the value/item index binding updated.
				if (ListBox.SelectedItem != null)
				{
					SetText(ListBox.SelectedItem.ToString());
					_tb.SelectAll();
				}

				// Close the drop-down, when results from the SelectedIndex change was done through the list box
				IsDroppedDown = false;
            }
		}

		/// <summary>
		/// Set by key presses other than Back and Delete, and consumed once per text change, so
		/// deleting characters never triggers autocomplete.
		/// </summary>
		bool _keyDown = true;
		private void _tbTextChanged(object sender, TextChangedEventArgs e)
		{
			// This method should not execute, when the text has been set by this class.
			if (_updatingText)
			{
				_updatingText = false;
				return;
			}

            if (!HasItems()) return;

			// Only use the search behavior when typing into the editor (avoid breaking by mouse wheel events, or other situations when the text changes).
			bool keyDown = _keyDown;
			_keyDown = false;
            // Editable boxes only autocomplete after typing; non-editable boxes always snap to an
            // item.
            if (IsEditable && !keyDown)
                return;

			// based on the current string, find the best matching item in the list
			int ss = _tb.Text.Length;

			// find the exact matching item
			int index = SearchItem();

			// if the editor behind cannot to free text input, select the shown item and
			// set back the current edited text
			if (index < 0 && !IsEditable)
			{
				// With no match a non-editable box keeps the current item, or the first one, and
				// selects its whole text (ss = 0).
				ss = 0;

				if ((ListBox.Items.Count) > 0)
				{
					index = Math.Max(0, SelectedIndex);
				}
				else
				{
					SetText(string.Empty);
				}
			}

			Select(index);

			// if match found, select extra characters and drop down
			if (index > -1)
			{
				// Selects the completed tail, e.g. typed "ab" matching "abc" selects "c" so
				// further typing replaces it.
				_tb.Select(ss, _tb.Text.Length - ss);
			}
		}

		private void _tbKeyDown(object sender, KeyEventArgs e)
		{
            if (e.Key != Key.Back && e.Key != Key.Delete) _keyDown = true;
            if (IsDropDownEnabled && _lb != null && _lb.Items != null && _lb.Items.Count > 0)
            {
                switch (e.Key)
                {
                    case Key.Up:
                        {
                            // Up wraps from the first item to the last; with no selection it picks
                            // item 0.
                            int nIndex = SelectedIndex;
                            if (nIndex < 0) Select(0);
                            else if (nIndex > 0) Select(nIndex - 1);
                            else Select(ListBox.Items.Count - 1);
                            e.Handled = true;
                        }
                        break;
                    case Key.Down:
                    {
                        // Ctrl+Down or Shift+Down opens the list instead of moving the selection.
                        if (!IsDroppedDown && (Kbd.IsControlPressed() || Kbd.IsShiftPressed()))
                        {
                            IsDroppedDown = true;
                        }
                        else
                        {
                            int nIndex = SelectedIndex;
                            // Down wraps from the last item back to 0; from -1 it selects item 0.
                            if (nIndex < ListBox.Items.Count - 1) Select(nIndex + 1);
                            else Select(0);
                        }
                        e.Handled = true;
                    }
                        break;
                    case Key.Enter:
                    case Key.Escape:
                            // Moves the caret to the end, removing the autocompleted selection.
                            _tb.Select(int.MaxValue, 0);
                        if (IsDroppedDown == true)
                        {
                            IsDroppedDown = false;
                            e.Handled = true;
                        }
                        break;
                    case Key.Tab:
                        {
                        	IsDroppedDown = false;
                        }
                        break;
                    default:break;
                }
            }
		}

		private void _tbLostFocus(object sender, EventArgs e)
		{
			// Focus moving into the popup itself does not close it.
			if (IsDroppedDown && !C1.Util.Util.ContainsFocus(_tb))
			{

                IsDroppedDown = false;
			}
		}

        void DropDownProvider_SizeChanged(object sender, EventArgs e)
        {
            CloseDropDown();
        }
		#endregion

		#region ** implementation
		void ShowDropDown()
		{
            // An empty list never opens a popup.
            if (ListBox.Items.Count == 0)
            {
                return;
            }
			FrameworkElement root = C1.Util.Util.GetRootVisual(_tb) as FrameworkElement;
			if (root != null)
			{
                if (_popup == null)
                {
                    _popup = new Popup();
                    _popup.Child = ListBox;
                    // The popup is created once and closed whenever the root resizes, since its
                    // position would be stale.
                    root.SizeChanged += new SizeChangedEventHandler(DropDownProvider_SizeChanged);
                }
				TextBox ctl = _tb;

                // select current item
                ListBox.SelectedItem = _tb.Text;

				// position popup on top of control
				ListBox.FontFamily	= _tb.FontFamily;
				ListBox.FontSize	= _tb.FontSize;
				ListBox.MinWidth	= ctl.ActualWidth;
				ListBox.MaxHeight	= MaxDropDownHeight;
				ListBox.Width		= double.NaN;
				ListBox.Foreground	= _tb.Foreground;
				if (_tb.Background != null) ListBox.Background = _tb.Background;
				try
				{
                    C1.Util.Util.PositionPopup(_popup, ctl);
				}

				// positioning may fail; don't show the drop-down then
				catch
				{
					return;
				}

				// size popup to largest item
                _popup.IsOpen = true;
				ListBox.UpdateLayout();
				ListBox.Width = Math.Max(_tb.ActualWidth, ListBox.ActualWidth);

				// position again
                C1.Util.Util.PositionPopup(_popup, ctl);

                // update selection
                if (ListBox.SelectedItem != null)
                {
                    ListBox.ScrollIntoView(ListBox.SelectedItem);
                }
			}
		}

        void CloseDropDown()
        {
            if (_popup != null)
            {
                if (_popup.IsOpen)
                {
                    _popup.IsOpen = false;
                    // Focus goes back to the TextBox after the popup closes.
                    C1.Util.Util.SetFocus(_tb);
                }
            }
        }

        int SearchItem()
        {
            // Search starts at the current selection and wraps, case-insensitive prefix match;
            // returns -1 if none match.
            int start = Math.Max(0, SelectedIndex);
            for (int i = 0; i < ListBox.Items.Count; i++)
            {
				// start looking at the current position;
				// if you reach the bottom, go to the first one 
				// comparison is not case-sensitive
				int index = (start + i) % ListBox.Items.Count;
                string txt = ListBox.Items[index].ToString();
                if (txt.StartsWith(_tb.Text, StringComparison.OrdinalIgnoreCase))
                {
                    return index;
                }
            }
            return -1;
        }

        void Select(int index)
        {
			if (ListBox.Items.Count > 0)
            {
					// The flag keeps _lbSelChanged from treating this change as a user pick and
					// closing the popup.
					_updatingSelection = true;				
					ListBox.SelectedIndex = index;
					_updatingSelection = false;
			}
				
            if (ListBox.SelectedItem != null)
            {
                SetText(ListBox.SelectedItem.ToString());
                _tb.SelectAll();
            }
        }

		private void SetText(string text)
		{
			if (_tb.Text != text)
			{
                // Flag makes _tbTextChanged ignore the next change; it is set only when the text
                // actually differs, because an equal value raises no event to clear it.
                _updatingText = true;
				_tb.Text = text;
			}
		}

		#endregion

	}
}
