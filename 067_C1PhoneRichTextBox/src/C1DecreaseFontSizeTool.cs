using System.Windows;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// Represents a button used for decreasing the font size within <see cref="C1RichTextBox"/>.
    /// </summary>
    public class C1DecreaseFontSizeTool : C1ButtonTool
    {
        /// <summary>
        /// Creates a new instance of <see cref="C1DecreaseFontSizeTool"/>.
        /// </summary>
        public C1DecreaseFontSizeTool()
        {
            this.Text = "decrease font size";
        }

        /// <summary>
        /// Subtracts 2 from its font size in <see cref="C1TextElement.FontSize"/> in all <see cref="C1TextElement"/> 
        /// within <param name="range"/>.
        /// </summary>
        /// <param name="range">The task will be applied to the <see cref="C1TextElement"/> in this range.</param>
        protected override void Do(C1TextRange range)
        {
            // Subtracts 2 from each element's size; the base class trims runs first by default. No
            // lower bound is applied here.
            range.FontSize -= 2;
        }
    }
}
