using System.Windows;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// Represents a button used for increasing the font size within <see cref="C1RichTextBox"/>.
    /// </summary>
    public class C1IncreaseFontSizeTool : C1ButtonTool
    {
        /// <summary>
        /// Creates a new instance of <see cref="C1IncreaseFontSizeTool"/>.
        /// </summary>
        public C1IncreaseFontSizeTool()
        {
            this.Text = "increment font size";
        }

        /// <summary>
        /// Adds 2 to its font size in <see cref="C1TextElement.FontSize"/> in all <see cref="C1TextElement"/> 
        /// within <param name="range"/>.
        /// </summary>
        /// <param name="range">The task will be applied to the <see cref="C1TextElement"/> in this range.</param>
        protected override void Do(C1TextRange range)
        {
            // Adds 2 to each element's size; the base class trims runs first by default, so only
            // the selected text changes. No upper bound is applied here.
            range.FontSize += 2;
        }
    }
}
