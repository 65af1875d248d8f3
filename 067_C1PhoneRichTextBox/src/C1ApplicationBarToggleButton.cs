using System;
using System.Windows;
using C1.Phone.RichTextBox.Documents;
using Microsoft.Phone.Shell;
using System.Linq;

namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// Represents a reusable toggle button that enables a mutually exclusive 
    /// formatting for text selections within <see cref="C1RichTextBox"/>. 
    /// This toggle button is associated closely with <see cref="C1RichTextBox"/> as the target to 
    /// track <see cref="C1RichTextBox.Selection"/> property changes and to get the format value 
    /// on corresponding <see cref="Documents.C1TextRange"/> and to set the format value 
    /// on the current <see cref="C1RichTextBox.Selection"/> corresponding <see cref="Documents.C1TextRange"/>.
    /// Derived classes can override the methods and properties defined in this toggle button 
    /// to create different mutually exclusive toggle buttons which can be 
    /// associated with <see cref="C1RichTextBox"/> control for different mutually 
    /// exclusive formatting operations.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the checked and uncheck value.
    /// </typeparam>
    public abstract class C1ApplicationBarToggleButton<T> : ApplicationBarIconButton, IUpdateableTool
    {
        #region Fields

        private C1RichTextBox _rtb;

        #endregion

        #region Ctor & Init

        /// <summary>
        /// Creates a new instance of <see cref="C1ApplicationBarToggleButton&lt;T&gt;"/>.
        /// </summary>
        public C1ApplicationBarToggleButton()
        {
            // Both constructors hook the click handler, so every derived button toggles regardless
            // of which one is used.
            this.Click += this.ToogleApplicationBarIconButton_Click;
        }

        /// <summary>
        /// Creates a new instance of <see cref="C1ApplicationBarToggleButton&lt;T&gt;"/> with the specified icon.
        /// </summary>
        public C1ApplicationBarToggleButton(Uri uri) : base(uri)
        {
            this.Click += this.ToogleApplicationBarIconButton_Click;
        }
        #endregion

        #region Public

        /// <summary>
        /// Update the state of whether the bound toggle button's IsChecked property is true or not.
        /// Derived classes can override this method to set a different logic to judge.
        /// </summary>
        public virtual void Update()
        {
            if (this.RichTextBox != null)
            {
                // All returns true for an empty set of edit ranges, so a selection without ranges
                // shows as checked. CheckedValue.Equals is used, so CheckedValue must never be
                // null for this check.
                IsChecked = this.RichTextBox.Selection.EditRanges.All(r => CheckedValue.Equals(GetValue(r)));
                // The label follows the checked state, so it always names the action a press will
                // perform.
                this.Text = IsChecked ? CheckedText : UncheckedText;
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets a value that determines whether the toggle button is checked.
        /// </summary>
        public bool IsChecked
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the text when the toggle button is not in the checked state.
        /// </summary>
        public string UncheckedText
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the text when the toggle button is in the checked state.
        /// </summary>
        public string CheckedText
        {
            get;
            set;
        }

        /// <summary>
        /// Get or sets this tool's <see cref="C1RichTextBox"/> that this tool is inited with.
        /// </summary>
        public C1RichTextBox RichTextBox
        {
            get
            {
                return _rtb;
            }

            set
            {
                // Assigning the same editor again does nothing, which avoids subscribing the
                // handlers twice.
                if (_rtb != value)
                {
                    if (_rtb != null)
                    {
                        // Detach from the previous editor first so it no longer refreshes this
                        // button.
                        _rtb.TextChanged -= this.rtb_TextChanged;
                        _rtb.SelectionChanged -= this.rtb_SelectionChanged;
                        _rtb.DocumentChanged -= this.rtb_DocumentChanged;
                        _rtb.ViewModeChanged -= this.rtb_ViewModeChanged;
                    }

                    _rtb = value;
                    if (value != null)
                    {
                        _rtb.TextChanged += this.rtb_TextChanged;
                        _rtb.SelectionChanged += this.rtb_SelectionChanged;
                        _rtb.DocumentChanged += this.rtb_DocumentChanged;
                        _rtb.ViewModeChanged += this.rtb_ViewModeChanged;
                    }
                    // Refresh right away so the checked state and label match the new editor; with
                    // null, Update leaves the state as it was.
                    Update();
                }
            }
        }

        #endregion

        #region Handlers

        // toggle IsChecked status and update Text property and apply value to the task destination.
        private void ToogleApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            if (this.RichTextBox == null)
            {
                // Unlike C1ButtonTool, a click without an attached editor is treated as an error
                // rather than ignored.
                throw new InvalidOperationException("C1RichTextBox should be set.");
            }

            // Grouping makes all per-range changes of one click a single undo step.
            using (DocumentHistoryGroup group = new DocumentHistoryGroup(this.RichTextBox.DocumentHistory))
            {
                var range = RichTextBox.Selection;
                // The value is chosen from the state before the click: checked writes
                // UnCheckedValue, unchecked writes CheckedValue.
                var value = IsChecked ? this.UnCheckedValue : this.CheckedValue;
                // Trimming splits runs at the selection edges so formatting reaches only the
                // selected text; the selection is reassigned so the editor picks up the trimmed
                // range.
                range.TrimRuns();
                RichTextBox.Selection = range;
                foreach (var r in range.EditRanges)
                {
                    this.SetValue(r, value);
                }

                // Return focus to the editor, since tapping the application bar takes it away.
                RichTextBox.Focus();
            }
        }

        private void rtb_ViewModeChanged(object sender, PropertyChangedEventArgs<TextViewMode> e)
        {
            this.Update();
        }

        private void rtb_DocumentChanged(object sender, EventArgs e)
        {
            this.Update();
        }

        private void rtb_SelectionChanged(object sender, EventArgs e)
        {
            this.Update();
        }

        private void rtb_TextChanged(object sender, C1TextChangedEventArgs e)
        {
            this.Update();
        }
        #endregion

        #region protected abstract
        /// <summary>
        /// Sets the value of the corresponding format property of <param name="range"/> 
        /// to a specified value.
        /// </summary>
        /// <param name="range">A <see cref="C1TextRange"/> that will have its format property set.</param>
        /// <param name="value">The value to set the corresponding format property in <param name="range"/>.</param>
        protected abstract void SetValue(C1TextRange range, T value);

        /// <summary>
        /// Gets the value of the corresponding format property of <param name="range"/>.
        /// </summary>
        /// <param name="range">A <see cref="C1TextRange"/> which format property is needed to be retrieved.</param>
        /// <returns>The value of the corresponding format property.</returns>
        protected abstract T GetValue(C1TextRange range);

        /// <summary>
        /// Gets the value of corresponding format property that should be set when the toggle button is pressed
        /// and its checked state is changed to checked.
        /// </summary>
        protected abstract T CheckedValue { get; }

        /// <summary>
        /// Gets the value of corresponding format property that should be set when the toggle button is pressed
        /// and its checked state is changed to unchecked.
        /// </summary>
        protected abstract T UnCheckedValue { get; }

        #endregion
    }

}
