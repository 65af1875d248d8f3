using System.Windows;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// Represents a toggle button used for changing italic format within <see cref="C1RichTextBox"/>.
    /// </summary>
    public class C1ItalicTool : C1ApplicationBarToggleButton<FontStyle?>
    {
        /// <summary>
        /// Creates a new instance of <see cref="C1ItalicTool"/>.
        /// </summary>
        public C1ItalicTool()
        {
            // CheckedText is shown while every edit range is already italic, so the label names
            // what a press would do.
            this.CheckedText = "clear italic";
            this.UncheckedText = "italic";
            // Start on the unchecked label; Update replaces it once a rich text box is attached.
            this.Text = this.UncheckedText;
        }

        /// <summary>
        /// Sets the value of the corresponding format property of <param name="range"/> 
        /// to a specified value.
        /// </summary>
        /// <param name="range">A <see cref="C1TextRange"/> that will have its format property set.</param>
        /// <param name="value">The value to set the corresponding format property in <param name="range"/>.</param>
        protected override void SetValue(C1TextRange range, FontStyle? value)
        {
            range.FontStyle = value;
        }

        /// <summary>
        /// Gets the value of the corresponding format property of <param name="range"/>.
        /// </summary>
        /// <param name="range">A <see cref="C1TextRange"/> which format property is needed to be retrieved.</param>
        /// <returns>The value of the corresponding format property.</returns>
        protected override FontStyle? GetValue(C1TextRange range)
        {
            return range.FontStyle;
        }

        /// <summary>
        /// Gets the value of corresponding format property that should be set when the toggle button is pressed
        /// and its checked state is changed to checked.
        /// </summary>
        protected override FontStyle? CheckedValue
        {
            // Written to every edit range when the button is pressed while unchecked.
            get { return FontStyles.Italic; }
        }

        /// <summary>
        /// Gets the value of corresponding format property that should be set when the toggle button is pressed
        /// and its checked state is changed to unchecked.
        /// </summary>
        protected override FontStyle? UnCheckedValue
        {
            // Pressing while checked writes an explicit Normal style rather than clearing the
            // property.
            get { return FontStyles.Normal; }
        }
    }
}
