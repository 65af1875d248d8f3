using System.Windows;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// Represents a toggle button used for changing bold formatting within <see cref="C1RichTextBox"/>.
    /// </summary>
    public class C1BoldTool : C1ApplicationBarToggleButton<FontWeight?>
    {
        /// <summary>
        /// Creates a new instance of <see cref="C1BoldTool"/>.
        /// </summary>
        public C1BoldTool()
        {
            // CheckedText is shown while every edit range is already bold, so the label names what
            // a press would do.
            this.CheckedText = "clear bold";
            this.UncheckedText = "bold";
            // Start on the unchecked label; Update replaces it once a rich text box is attached.
            this.Text = this.UncheckedText;
        }

        /// <summary>
        /// Sets the value of the corresponding format property of <param name="range"/> 
        /// to a specified value.
        /// </summary>
        /// <param name="range">A <see cref="C1TextRange"/> that will have its format property set.</param>
        /// <param name="value">The value to set the corresponding format property in <param name="range"/>.</param>
        protected override void SetValue(C1TextRange range, FontWeight? value)
        {
            range.FontWeight = value;
        }

        /// <summary>
        /// Gets the value of the corresponding format property of <param name="range"/>.
        /// </summary>
        /// <param name="range">A <see cref="C1TextRange"/> which format property is needed to be retrieved.</param>
        /// <returns>The value of the corresponding format property.</returns>
        protected override FontWeight? GetValue(C1TextRange range)
        {
            return range.FontWeight;
        }

        /// <summary>
        /// Gets the value of corresponding format property that should be set when the toggle button is pressed
        /// and its checked state is changed to checked.
        /// </summary>
        protected override FontWeight? CheckedValue
        {
            // Written to every edit range when the button is pressed while unchecked.
            get { return FontWeights.Bold; }
        }

        /// <summary>
        /// Gets the value of corresponding format property that should be set when the toggle button is pressed
        /// and its checked state is changed to unchecked.
        /// </summary>
        protected override FontWeight? UnCheckedValue
        {
            // Pressing while checked writes an explicit Normal weight rather than clearing the
            // property.
            get { return FontWeights.Normal; }
        }
    }
}
