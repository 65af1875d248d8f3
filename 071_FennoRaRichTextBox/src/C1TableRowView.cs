using System.Windows;
using FennoRa.RichTextBox.Documents;

namespace FennoRa.RichTextBox
{
    /// <summary>
    /// Represents a rich text element that defines the content for a table row.
    /// </summary>
    public class C1TableRowView : C1TextElementView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1TableRowView" /> class.
        /// </summary>
        public C1TableRowView(C1RichTextViewManager viewManager, C1TextElement element)
            : base(viewManager, element)
        {
        }

        internal override Size GetChildAvailableSize(C1TextElementView child, double height)
        {
            // The row has no sizing of its own, so cells are sized by the table, or by the base
            // rule when the row has no parent.
            return (Parent == null ? base.GetChildAvailableSize(child, height) : Parent.GetChildAvailableSize(child, height));
        }

        internal override Size GetChildContainerSize(C1TextElementView child, double height)
        {
            return (Parent == null ? base.GetChildContainerSize(child, height) : Parent.GetChildContainerSize(child, height));
        }

        /// <summary>
        /// Intentionally empty; cells are laid out and positioned by the table, not by the row.
        /// </summary>
        internal override void Layout(LayoutContext context)
        {
        }
    }
}
