namespace FennoRa.RichTextBox
{
    using FennoRa.RichTextBox.Documents;

    /// <summary>
    /// Represents a style for a range (that may not affect the document).
    /// </summary>
    public class C1RangeStyle
    {
        /// <summary>
        /// Gets the range of the override.
        /// </summary>
        public C1TextRange Range { get; private set; }

        /// <summary>
        /// Gets the styles of the override.
        /// </summary>
        public C1TextElementStyle Style { get; private set; }

        /// <summary>
        /// Initializes a new instance of the C1RangeStyle class.
        /// </summary>
        /// <param name="range">Range.</param>
        public C1RangeStyle(C1TextRange range)
        {
            // Starts with an empty style that callers fill in later.
            Range = range;
            Style = new C1TextElementStyle();
        }

        /// <summary>
        /// Initializes a new instance of the C1RangeStyle class.
        /// </summary>
        /// <param name="range">Range.</param>
        /// <param name="style">Style.</param>
        public C1RangeStyle(C1TextRange range, C1TextElementStyle style)
        {
            Range = range;
            Style = style;
        }
    }
}
