using System.Windows;
using System.Windows.Markup;

namespace C1.Phone.RichTextBox.Documents
{
    /// <summary>
    /// Represents a structuring element that defines a set of rows grouped together as part of a C1Table element.
    /// </summary>
    [ContentProperty("Rows")]
    public class C1TableRowGroup : C1Block
    {
        /// <summary>
        /// Initializes a new instance of <see cref="C1TableRowGroup" />.
        /// </summary>
        public C1TableRowGroup()
        {
            // New row groups start with Middle vertical alignment instead of the property's
            // declared default.
            this.InternalSetValue(C1TableRowGroup.VerticalAlignmentProperty, C1VerticalAlignment.Middle);
        }

        /// <summary>
        /// Gets a collection of <see cref="C1TableRow"/> instances that are the sub-elements of this instance.
        /// </summary>
        public ProxyCollection<C1TableRow> Rows
        {
            get { return new ProxyCollection<C1TableRow>(Children); }
        }

        /// <summary>
        /// Determines whether the specified type is a valid child.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>
        ///   <c>true</c> if the specified type is valid child; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsValidChild(System.Type type)
        {
            // Cells are accepted directly, as well as rows.
            return typeof(C1TableRow).IsAssignableFrom(type)
                || typeof(C1TableCell).IsAssignableFrom(type);
        }

        internal void Add(C1TableRow row)
        {
            Children.Add(row);
        }
    }
}
