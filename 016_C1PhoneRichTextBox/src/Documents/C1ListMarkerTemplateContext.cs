using System;

namespace C1.Phone.RichTextBox.Documents
{
    /// <summary>
    /// Provides a data context for <see cref="C1List.MarkerTemplateProperty"/>.
    /// </summary>
    public class C1ListMarkerTemplateContext
    {
        /// <summary>
        /// Only this assembly can create it. Templates can read Index and ListItem but cannot
        /// change them.
        /// </summary>
        internal C1ListMarkerTemplateContext(int index, C1ListItem listItem)
        {
            this.Index = index;
            this.ListItem = listItem;
        }

        /// <summary>
        /// Gets the index.
        /// </summary>
        /// <value>The index.</value>
        public int Index { get; private set; }
        /// <summary>
        /// Gets the list item.
        /// </summary>
        /// <value>The list item.</value>
        public C1ListItem ListItem { get; private set; }
    }
}
