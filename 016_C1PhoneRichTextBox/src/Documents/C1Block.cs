using System.Windows;

namespace C1.Phone.RichTextBox.Documents
{
    /// <summary>
    /// Baseclass for block elements.
    /// </summary>
    public abstract class C1Block : C1TextElement
    {
        /// <summary>
        /// Initializes a new instance of <see cref="C1Block" />.
        /// </summary>
        protected C1Block()
        {
            
        }

        /// <summary>
        /// Identifies the TextAlignment dependency property.
        /// </summary>
        public static readonly StyleProperty TextAlignmentProperty = new StyleProperty(C1TextAlignment.Left, true);
        /// <summary>
        /// Gets or sets a value that represents the alignment of text within a <see cref="C1Block" />.
        /// </summary>
        public C1TextAlignment TextAlignment
        {
            get
            {
                // Unless a value is set, this yields the Left value passed as the first argument
                // when TextAlignmentProperty was declared.
                return GetValue<C1TextAlignment>(C1Block.TextAlignmentProperty);
            }
            set
            {
                SetValue<C1TextAlignment>(C1Block.TextAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Identifies the TextIndent dependency property.
        /// </summary>
        public static readonly StyleProperty TextIndentProperty = new StyleProperty(0d, true);
        /// <summary>
        /// Gets or sets a value that indicates the indentation of the first line of paragraph text relative to the left side of a <see cref="C1Block" />.
        /// </summary>
        public double TextIndent
        {
            get
            {
                // Defaults to 0, so the first line starts at the same left position as the rest of
                // the block.
                return GetValue<double>(C1Block.TextIndentProperty);
            }
            set
            {
                SetValue<double>(C1Block.TextIndentProperty, value);
            }
        }

        /// <summary>
        /// Identifies the PageBreakBefore dependency property.
        /// </summary>
        public static readonly StyleProperty PageBreakBeforeProperty =
            new StyleProperty(PageBreak.Auto, false);
        /// <summary>
        /// Gets or sets a value that indicates a page breaking rule. This is the dependency property.
        /// </summary>
        public PageBreak PageBreakBefore
        {
            get
            {
                // Defaults to Auto. Both page-break properties pass false as the second
                // StyleProperty argument, while alignment and indent pass true.
                return GetValue<PageBreak>(C1Block.PageBreakBeforeProperty);
            }
            set
            {
                SetValue<PageBreak>(C1Block.PageBreakBeforeProperty, value);
            }
        }

        /// <summary>
        /// Identifies the PageBreakAfter dependency property.
        /// </summary>
        public static readonly StyleProperty PageBreakAfterProperty =
            new StyleProperty(PageBreak.Auto, false);
        /// <summary>
        /// Gets or sets a value that indicates a page breaking rule. This is the dependency property.
        /// </summary>
        public PageBreak PageBreakAfter
        {
            get
            {
                // Independent of PageBreakBefore, so a block can carry rules for both its sides.
                return GetValue<PageBreak>(C1Block.PageBreakAfterProperty);
            }
            set
            {
                SetValue<PageBreak>(C1Block.PageBreakAfterProperty, value);
            }
        }
    }
}
