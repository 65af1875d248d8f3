using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// A text box whose text follows a mask: the literals of the mask stand in place, each prompt
    /// takes only the kind of character it allows, and empty prompts show the prompt character.
    /// </summary>
    public class C1MaskedTextBox : C1TextBoxBase
    {
        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register("Mask", typeof(string), typeof(C1MaskedTextBox), new PropertyMetadata(string.Empty, (d, e) => ((C1MaskedTextBox)d).OnMaskChanged()));
        public static readonly DependencyProperty PromptCharProperty = DependencyProperty.Register("PromptChar", typeof(string), typeof(C1MaskedTextBox), new PropertyMetadata("_", (d, e) => ((C1MaskedTextBox)d).OnMaskChanged()));
        public static readonly DependencyProperty TextMaskFormatProperty = DependencyProperty.Register("TextMaskFormat", typeof(MaskFormat), typeof(C1MaskedTextBox), new PropertyMetadata(MaskFormat.IncludeLiterals, (d, e) => ((C1MaskedTextBox)d).UpdateValue()));
        private static readonly DependencyPropertyKey ValuePropertyKey = DependencyProperty.RegisterReadOnly("Value", typeof(string), typeof(C1MaskedTextBox), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty ValueProperty = ValuePropertyKey.DependencyProperty;

        private TokenizedMask _mask = new TokenizedMask();
        private bool _updating;

        public C1MaskedTextBox()
        {
            DefaultStyleKey = typeof(C1MaskedTextBox);
        }

        /// <summary>
        /// Occurs when <see cref="Value"/> changes.
        /// </summary>
        public event MaskedTextChangedEventHandler MaskedTextChanged;

        /// <summary>
        /// Gets or sets the mask (empty for a plain text box).
        /// </summary>
        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        /// <summary>
        /// Gets or sets the character that shows an empty prompt.
        /// </summary>
        public string PromptChar
        {
            get { return (string)GetValue(PromptCharProperty); }
            set { SetValue(PromptCharProperty, value); }
        }

        /// <summary>
        /// Gets or sets what <see cref="Value"/> holds of the text besides what the user typed.
        /// </summary>
        public MaskFormat TextMaskFormat
        {
            get { return (MaskFormat)GetValue(TextMaskFormatProperty); }
            set { SetValue(TextMaskFormatProperty, value); }
        }

        /// <summary>
        /// Gets the text in <see cref="TextMaskFormat"/>.
        /// </summary>
        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
        }

        /// <summary>
        /// Gets whether every required prompt is filled.
        /// </summary>
        public bool IsMaskFull
        {
            get { return _mask.GetIsValid(); }
        }

        private void OnMaskChanged()
        {
            _mask.PromptPresenter = PromptChar;
            _mask.UpdateMask(CompositeTextUtils.ConvertToSymbolList(Mask ?? string.Empty), true);
            ShowMask(CaretIndex);
        }

        protected override void OnTextChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (_updating || _mask.IsEmpty)
            {
                UpdateValue();
                return;
            }
            // the text is laid on an empty mask again: literals stay in place, what does not fit a
            // prompt is dropped
            int caret = CaretIndex;
            var symbols = CompositeTextUtils.ConvertToSymbolList((string)e.NewValue ?? string.Empty);
            var typed = new List<string>();
            foreach (var symbol in symbols)
            {
                if (symbol != _mask.PromptPresenter)
                {
                    typed.Add(symbol);
                }
            }
            _mask.UpdateMask(CompositeTextUtils.ConvertToSymbolList(Mask), false);
            int errorPosition;
            _mask.ProcessTextChange(0, null, typed, 0, false, out errorPosition);
            ShowMask(caret);
        }

        private void ShowMask(int caret)
        {
            if (_mask.IsEmpty)
            {
                UpdateValue();
                return;
            }
            _updating = true;
            try
            {
                Text = CompositeTextUtils.ConvertSymbolListToString(_mask.GetTextSymbols(MaskFormat.IncludePromptAndLiterals));
                CaretIndex = Math.Min(caret, Text.Length);
            }
            finally
            {
                _updating = false;
            }
            UpdateValue();
        }

        private void UpdateValue()
        {
            string old = Value;
            string value = _mask.IsEmpty ? Text : CompositeTextUtils.ConvertSymbolListToString(_mask.GetTextSymbols(TextMaskFormat));
            if (old != value)
            {
                SetValue(ValuePropertyKey, value);
                if (MaskedTextChanged != null)
                {
                    MaskedTextChanged(this, new MaskedTextChangedEventArgs(old, value));
                }
            }
        }
    }
}
