/*
 * Text box that edits a Color as uppercase hex digits, optionally with a leading '#' and a leading
 * alpha pair. Typed text goes through the TextChanged filter, which strips non-hex input, caps the
 * length and, once the text is full length, parses it into Color. Color comes back through
 * OnColorChanged and UpdateText, which rewrite the text from FormatColor. Losing focus or changing
 * either display flag also rewrites the text from Color, dropping any partial entry. _alpha keeps
 * the last alpha seen on Color and is handed to the parser along with the text.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FennoRa.Extended
{
    public class C1HexColorBox : C1TextBoxBase
    {
        private byte _alpha = 0xFF;
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color), typeof(C1HexColorBox), new PropertyMetadata(OnColorPropertyChanged));
        private bool _throwColorChanged = true;
        public event EventHandler<PropertyChangedEventArgs<Color>> ColorChanged;
        public static readonly DependencyProperty ShowAlphaChannelProperty =
            DependencyProperty.Register("ShowAlphaChannel", typeof(bool), typeof(C1HexColorBox), new PropertyMetadata(true, OnShowAlphaChannelPropertyChanged));
        public static readonly DependencyProperty ShowSharpPrefixProperty =
            DependencyProperty.Register("ShowSharpPrefix", typeof(bool), typeof(C1HexColorBox), new PropertyMetadata(false, OnShowSharpPrefixPropertyChanged));

        public C1HexColorBox()
        {
            this.DefaultStyleKey = typeof(C1TextBoxBase);
        }

        // FrameworkElement
        public override void OnApplyTemplate()
        {
            string errors = string.Empty;

            base.OnApplyTemplate();

            if (!string.IsNullOrEmpty(errors))
            {
                if (this.Template == null)
                {
                    return;
                }

                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture,
                        "Template cannot be applied to {0}.\nDetails: {1}",
                        "C1HexColorBox", errors));
                }
            }
            else
            {
                OnAfterApplyTemplate();
            }
        }

        private void OnAfterApplyTemplate()
        {
            // Text is formatted before the handlers are attached, so this first write does not run
            // through the filter in C1HexColorBox_TextChanged.
            UpdateText();
            this.TextChanged += new TextChangedEventHandler(C1HexColorBox_TextChanged);
            this.LostFocus += new RoutedEventHandler(C1HexColorBox_LostFocus);
        }

        /// <summary>
        /// Gets or sets the color displayed in the text box.
        /// </summary>
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        private void OnColorChanged(Color oldValue)
        {
            _alpha = Color.A;
            UpdateText();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the alpha channel is displayed in the text box.
        /// </summary>
        public bool ShowAlphaChannel
        {
            get { return (bool)GetValue(ShowAlphaChannelProperty); }
            set { SetValue(ShowAlphaChannelProperty, value); }
        }

        private void OnShowAlphaChannelChanged(bool oldValue)
        {
            UpdateText();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the "#" is displayed in the text box.
        /// </summary>
        public bool ShowSharpPrefix
        {
            get { return (bool)GetValue(ShowSharpPrefixProperty); }
            set { SetValue(ShowSharpPrefixProperty, value); }
        }

        private void OnShowSharpPrefixChanged(bool oldValue)
        {
            UpdateText();
        }

        /// <summary>
        /// An edit usually passes through here twice: writing the filtered text back raises this
        /// handler again, and only when Text already equals its filtered form does the handler go
        /// on to parse.
        /// </summary>
        private void C1HexColorBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var text = this.Text.Trim().ToUpper();

            var newText = "";

            // Any kept character clears prefixNotInserted, so a '#' survives only as the first
            // kept character and every later one is dropped.
            var prefixNotInserted = true;
            foreach (var c in text.ToCharArray())
                if (c >= '0' && c <= '9' || c >= 'A' && c <= 'F' ||
                    (c == '#' && this.ShowSharpPrefix && prefixNotInserted))
                {
                    newText += c;
                    prefixNotInserted = false;
                }

            if (this.ShowSharpPrefix)
                if (!newText.StartsWith("#"))
                    newText = "#" + newText;

            // Example: with prefix and alpha shown, "ff00zz11" filters to "FF0011", gains '#' to
            // become "#FF0011", and stays under the limit of 9; without alpha the limit is 7, so
            // "#12345678" is cut to "#123456".
            var maxLength = (this.ShowSharpPrefix ? 1 : 0) + (this.ShowAlphaChannel ? 8 : 6);
            if (newText.Length > maxLength)
                newText = newText.Substring(0, maxLength);

            if (Text != newText)
            {
                var selectionStart = this.SelectionStart;
                // When the '#' was just prepended, the caret moves one place right so it stays
                // after the same digit, and it is then clamped between the end of the prefix and
                // maxLength.
                if (this.ShowSharpPrefix && !this.Text.StartsWith("#"))
                    selectionStart++;

                Text = newText;
                SelectionStart = Math.Max(this.ShowSharpPrefix ? 1 : 0, Math.Min(maxLength, selectionStart));
            }
            else
            {
                // Only a full-length entry is parsed; a shorter one leaves Color as it was.
                // Because FormatColor also writes uppercase digits, the text produced from the new
                // Color matches what was typed.
                if (this.Text.Length == maxLength)
                    this.Color = WebColor.ToColor(this.Text, _alpha);
            }
        }

        private void UpdateText()
        {
            this.Text = FormatColor(this.Color, this.ShowSharpPrefix, this.ShowAlphaChannel);
        }

        private void C1HexColorBox_LostFocus(object sender, RoutedEventArgs e)
        {
            this.UpdateText();
        }

        /// <summary>
        /// Each channel becomes two uppercase hex digits in A, R, G, B order: A 0x80, R 0x12, G
        /// 0xAB, B 0x00 gives "#8012AB00" with both flags set, or "12AB00" with neither.
        /// </summary>
        private static string FormatColor(Color color, bool showSharpPrefix, bool showAlphaChannel)
        {
            return (showSharpPrefix ? "#" : "") + (showAlphaChannel ? string.Format("{0:X2}", color.A) : "") + string.Format("{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }

        internal override void DoSelectOnFocus()
        {
            // && binds tighter than ||, so text is selected when the condition is Always, or when
            // focus came programmatically with no selection and the caret at 0. Starting at 1 when
            // the prefix shows keeps the '#' out of the selection.
            if (SelectOnFocus == SelectOnFocusCondition.Always ||
                SelectOnFocus == SelectOnFocusCondition.WhenFocusedProgrammatically &&
                SelectionStart == 0 && SelectionLength == 0)
            {
                try
                {
                    Select((ShowSharpPrefix) ? 1 : 0, this.Text.Length);
                }
                catch (Exception)
                {
                    // some text boxes (such as drop-down controls editable boxes) will throw
                    // an exception, we can safely ignore that message
                }
            }
        }

        /// <summary>
        /// OnColorChanged runs before ColorChanged is raised, so handlers already see the rewritten
        /// text.
        /// </summary>
        private static void OnColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1HexColorBox ctl = d as C1HexColorBox;
            Color oldValue = (Color)e.OldValue;
            ctl.OnColorChanged(oldValue);
            if (ctl.ColorChanged != null && ctl._throwColorChanged)
            {
                ctl.ColorChanged(ctl, new PropertyChangedEventArgs<Color>() { OldValue = (Color)e.OldValue, NewValue = (Color)e.NewValue });
            }
        }

        private static void OnShowAlphaChannelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1HexColorBox ctl = d as C1HexColorBox;
            bool oldValue = (bool)e.OldValue;
            ctl.OnShowAlphaChannelChanged(oldValue);
        }

        private static void OnShowSharpPrefixPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1HexColorBox ctl = d as C1HexColorBox;
            bool oldValue = (bool)e.OldValue;
            ctl.OnShowSharpPrefixChanged(oldValue);
        }
    }
}
