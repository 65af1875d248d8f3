using System;
using System.Windows;
using System.Windows.Controls;
using Documents = C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// Represents range of text in the document with dynamically applied style.
    /// </summary>
    public class C1RangeStyle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1RangeStyle"/> class.
        /// </summary>
        /// <param name="range">Text range.</param>
        public C1RangeStyle(Documents.C1TextRange range)
        {
            this.Range = range;
            // An empty style is created so properties can be set on Style after construction.
            this.Style = new Documents.C1TextElementStyle();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1RangeStyle"/> class.
        /// </summary>
        /// <param name="range">Text range.</param>
        /// <param name="style">Text style.</param>
        public C1RangeStyle(Documents.C1TextRange range, Documents.C1TextElementStyle style)
        {
            this.Range = range;
            // The style is stored as given, so later changes to it affect this range.
            this.Style = style;
        }

        /// <summary>
        /// Gets the text range for the specified <see cref="C1RangeStyle"/>.
        /// </summary>
        public Documents.C1TextRange Range
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the style for the specified <see cref="C1RangeStyle"/>.
        /// </summary>
        public Documents.C1TextElementStyle Style
        {
            get;
            private set;
        }
    }
}
