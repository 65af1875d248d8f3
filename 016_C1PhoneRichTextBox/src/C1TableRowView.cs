using C1.Phone.RichTextBox.Documents;
using System.Windows;

namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// Serves as a base class for the C1TableRow element framework.
    /// Defines common behaviors, including parenting, and common children. 
    /// </summary>
    public class C1TableRowView : C1TextElementView
    {
        /// <summary>
        /// Instantiates a new instance of the C1TableRowView class.
        /// </summary>
        /// <param name="viewManager">The view manager for the text block.</param>
        /// <param name="element">The element to which this view associates.</param>
        public C1TableRowView(C1RichTextViewManager viewManager, C1TextElement element)
            : base(viewManager, element)
        {
          
        }

        /// <summary>
        /// Helper method that returns the available size for a given child, based on the current
        /// expected height and the allotted width.
        /// </summary>
        internal override Size GetChildAvailableSize(C1TextElementView child, double height)
        {
            // A row with no parent has nothing to ask, so it falls back to the base sizing instead
            // of failing on a null parent.
            if (Parent == null)
            {
                return base.GetChildAvailableSize(child, height);
            }
            else
            {
                // The row adds no size limit of its own. It passes the cell and height straight to
                // its parent, because the parent arranges all cells of the table together.
                return Parent.GetChildAvailableSize( child, height);
            }
        }

        /// <summary>
        /// Helper method that returns the available size for a given child, based on the current
        /// expected height and the allotted width.
        /// </summary>
        internal override Size GetChildContainerSize(C1TextElementView child, double height)
        {
            if (Parent == null)
            {
                return base.GetChildContainerSize(child, height);
            }
            else
            {
                // The container size is also taken from the parent, for the same reason as the
                // available size.
                return Parent.GetChildContainerSize(child, height);
            }
        }

        /// <summary>
        /// Layout operations on the row in a table are controlled by the Table as a whole,
        /// since they affect all cells in the table.
        /// </summary>
        internal override void Layout(LayoutContext context)
        {
        }
        
    }
}
