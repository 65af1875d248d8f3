/*
 * Abstract base for block-level document elements that adds four block formatting settings:
 * alignment, first-line indent, and page breaks before and after. Each setting is declared once as
 * a static StyleProperty with its initial value and exposed as an instance property. That property
 * reads and writes through the GetValue and SetValue members inherited from C1TextElement, so none
 * of these settings keeps a field of its own in this class.
 */
using System.Windows.Controls;

namespace FennoRa.RichTextBox.Documents
{
    /// <summary>
    /// <see cref="C1Block"/>包含一系列段落级别的内容，并可以使用块格式作为其子对象的默认值。任何基于这个类的对象，用作<see cref="C1RichTextBox.Document"/>属性的值。
    /// </summary>
    /// <remarks>
    /// 所使用度量单位是像素。
    /// </remarks>
    public abstract class C1Block : C1TextElement
    {
        #region Static members

        /// <summary>
        /// 块内对象的对齐属性的标识。
        /// </summary>
        public static readonly StyleProperty TextAlignmentProperty = new StyleProperty(
            C1TextAlignment.Left, true);

        /// <summary>
        /// 块的第一行文本的段落属性的标识。
        /// </summary>
        public static readonly StyleProperty TextIndentProperty = new StyleProperty(
            0d, true);

        /// <summary>
        /// 标识<see cref="PageBreakBefore"/>元素的属性。
        /// </summary>
        public static readonly StyleProperty PageBreakBeforeProperty = new StyleProperty(
            PageBreak.Auto, false);

        /// <summary>
        /// 标识  <see cref="PageBreakAfter"/>元素的属性。
        /// </summary>
        public static readonly StyleProperty PageBreakAfterProperty = new StyleProperty(
            PageBreak.Auto, false);

        #endregion

        #region Construction

        /// <summary>
        /// 初始化<see cref="C1Block"/>类的新实例。
        /// </summary>
        protected C1Block()
        {
        }

        #endregion

        #region ** public properties

        /// <summary>
        /// 获取或设置一个值，该值表示块内对象的对齐属性。
        /// </summary>
        public C1TextAlignment TextAlignment
        {
            get
            {
                // The value comes from the shared style-property store rather than a backing
                // field; TextAlignmentProperty is declared with C1TextAlignment.Left as its
                // initial value.
                return GetValue<C1TextAlignment>(TextAlignmentProperty);
            }
            set
            {
                SetValue<C1TextAlignment>(TextAlignmentProperty, value);
            }
        }

        /// <summary>
        /// 获取或设置一个值，该值表示块的第一行文本的段落属性。
        /// </summary>
        public double TextIndent
        {
            get
            {
                return GetValue<double>(TextIndentProperty);
            }
            set
            {
                // The indent is a plain double with no range check at this level;
                // TextIndentProperty is declared with 0 as its initial value.
                SetValue<double>(TextIndentProperty, value);
            }
        }
        
        /// <summary>
        /// 获取或设置一个值，该值表示在打印过程中，文本段落之前的分页设置。
        /// </summary>
        public PageBreak PageBreakBefore
        {
            get
            {
                // PageBreakBeforeProperty and PageBreakAfterProperty are separate identifiers, so
                // the two page-break settings are stored and changed independently, even though
                // both start at PageBreak.Auto.
                return GetValue<PageBreak>(PageBreakBeforeProperty);
            }
            set
            {
                SetValue<PageBreak>(PageBreakBeforeProperty, value);
            }
        }

        /// <summary>
        /// 获取或设置一个值，该值表示在打印过程中，文本段落之后的分页设置。
        /// </summary>
        public PageBreak PageBreakAfter
        {
            get
            {
                return GetValue<PageBreak>(PageBreakAfterProperty);
            }
            set
            {
                SetValue<PageBreak>(PageBreakAfterProperty, value);
            }
        }

        #endregion
    }
}
