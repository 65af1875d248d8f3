using System;
using System.Windows;
using System.Windows.Markup;

namespace C1.Phone.RichTextBox.Documents
{
    /// <summary>
    /// Represents a single row in a <see cref="C1TableRowGroup" /> element.
    /// </summary>
    [ContentProperty("Cells")]
    public class C1TableRow : C1Block
    {
        /// <summary>
        /// Gets a collection of <see cref="C1TableCell" /> instances that are the sub-elements of this instance.
        /// </summary>
        public ProxyCollection<C1TableCell> Cells
        {
            // A typed view over Children, created anew on each access.
            get { return new ProxyCollection<C1TableCell>(Children); }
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
            // A row accepts only cells; unlike C1Table and C1TableRowGroup, it does not accept
            // rows.
            return typeof(C1TableCell).IsAssignableFrom(type);
        }

        internal void Add(C1TableCell cell)
        {
            Children.Add(cell);
        }
    }
}
