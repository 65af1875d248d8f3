using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// Represents a toggle button used for changing C1TextAlignment.Left format within <see cref="C1RichTextBox"/>.
    /// </summary>
    public class C1LeftAlignTool : C1ApplicationBarToggleButton<C1TextAlignment?>
    {
        /// <summary>
        /// Creates a new instance of <see cref="C1LeftAlignTool"/>.
        /// </summary>
        public C1LeftAlignTool()
        {
            this.CheckedText = "align left";
            this.UncheckedText = "remove alignment";
            // Start on the unchecked label; Update replaces it once a rich text box is attached.
            this.Text = this.UncheckedText;
        }

        /// <summary>
        /// Sets the value of the corresponding format property of <param name="range"/> to a specified value.
        /// </summary>
        /// <param name="range">A <see cref="C1TextRange"/> that will have its format property set.</param>
        /// <param name="value">The value to set the corresponding format property in <param name="range"/>.</param>
        protected override void SetValue(C1TextRange range, C1TextAlignment? value)
        {
            range.TextAlignment = value;
        }

        /// <summary>
        /// Gets the value of the corresponding format property of <param name="range"/>.
        /// </summary>
        /// <param name="range">A <see cref="C1TextRange"/> which format property is needed to be retrieved.</param>
        /// <returns>The value of the corresponding format property.</returns>
        protected override C1TextAlignment? GetValue(C1TextRange range)
        {
            return range.TextAlignment;
        }

        /// <summary>
        /// Gets the value of corresponding format property that should be set when the toggle button is pressed
        /// and its checked state is changed to checked.
        /// </summary>
        protected override C1TextAlignment? CheckedValue
        {
            // Checked state means every edit range already reports Left, compared with Equals.
            get { return C1TextAlignment.Left; }
        }

        /// <summary>
        /// Gets the value of corresponding format property that should be set when the toggle button is pressed
        /// and its checked state is changed to unchecked.
        /// </summary>
        protected override C1TextAlignment? UnCheckedValue
        {
            // Written to every edit range when the button is pressed while all of them are left
            // aligned.
            get { return null; }
        }
    }
}
