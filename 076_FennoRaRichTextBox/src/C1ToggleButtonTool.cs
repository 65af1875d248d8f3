using FennoRa.Toolbar;
using System.Linq;
using System.Windows;
using FennoRa.RichTextBox.Documents;
using System;

namespace FennoRa.RichTextBox
{
    /// <summary>
    /// Abstract class for all toggle button based tools for the <see cref="C1Toolbar"/> control.
    /// </summary>
    public abstract class C1ToggleButtonTool<T> : C1ToolbarToggleButton, IUpdateableTool
    {
        #region Methods
        /// <summary>
        /// Gets the value of this tool over the given range.
        /// </summary>
        /// <param name="range">Specified <see cref="C1TextRange"/>.</param>
        /// <returns>Returned value.</returns>
        protected abstract T GetValue(C1TextRange range);
        /// <summary>
        /// Sets the value of this tool over the given range.
        /// </summary>
        /// <param name="range">Specified <see cref="C1TextRange"/>.</param>
        /// <param name="value">Specified value.</param>
        protected abstract void SetValue(C1TextRange range, T value);
        /// <summary>
        /// Gets the value that this tool represents in a checked state.
        /// </summary>
        protected abstract T CheckedValue { get; }
        /// <summary>
        /// Gets the value that this tool represents in an unchecked state.
        /// </summary>
        protected abstract T UnCheckedValue { get; }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the <see cref="C1RichTextBox"/> instance that associated with this tool.
        /// </summary>
        public C1RichTextBox RichTextBox
        {
            get { return (C1RichTextBox)GetValue(RichTextBoxProperty); }
            set { SetValue(RichTextBoxProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="RichTextBox"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RichTextBoxProperty = C1RichTextTool.RegisterProperty(typeof(C1ToggleButtonTool<T>));
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="C1ToggleButtonTool&lt;T&gt;"/> class.
        /// </summary>
        public C1ToggleButtonTool()
            : base()
        {
            C1RichTextTool.Initialize(this, RichTextBoxProperty);
        }
        #endregion

        /// <summary>
        /// Occurs when the <see cref="C1ToggleButtonTool&lt;T&gt;"/> has been clicked. Applies the tool's effect based on the new state of the button.
        /// </summary>
        protected override void OnClick()
        {
            // The base click toggles IsChecked first, so the value read below reflects the new
            // state.
            base.OnClick();

            if (RichTextBox != null)
            {
                // All edits from one click become a single undo step.
                using (new DocumentHistoryGroup(RichTextBox.DocumentHistory))
                {
                    C1TextRange range = RichTextBox.Selection;
                    T value = IsChecked.Value ? CheckedValue : UnCheckedValue;

                    // Trims the range's runs before editing, then assigns the range back to the
                    // editor's selection so the selection matches the trimmed range.
                    range.TrimRuns();
                    RichTextBox.Selection = range;
                    // The value is applied to each edit range separately.
                    foreach (C1TextRange r in range.EditRanges)
                    {
                        SetValue(r, value);
                    }

                    RichTextBox.Focus();
                }
            }
        }

        /// <summary>
        /// Updates this tool.
        /// </summary>
        public virtual void Update()
        {
            if (RichTextBox != null)
            {
                // The button is checked only when every edit range holds CheckedValue. All returns
                // true for no ranges at all, so an empty set shows as checked.
                IsChecked = RichTextBox.EditRanges.All(r =>
                {
                    // CheckedValue is the receiver of Equals, so a null GetValue result simply
                    // compares unequal.
                    return CheckedValue.Equals(GetValue(r));
                });
            }
        }
    }
}
