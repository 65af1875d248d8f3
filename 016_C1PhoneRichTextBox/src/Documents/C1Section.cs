using System.Windows;
using System.Windows.Markup;

namespace C1.Phone.RichTextBox.Documents
{
    /// <summary>
    /// Used to group blocks semantically and provide formatting. Similar to a div element in HTML.
    /// </summary>
    [ContentProperty("Blocks")]
    public class C1Section : C1Block
    {
        /// <summary>
        /// Gets a collection of <see cref="C1Block"/> instances that are the sub-elements of this instance.
        /// </summary>
        public ProxyCollection<C1Block> Blocks
        {
            // A typed view over Children, created anew on each access.
            get { return new ProxyCollection<C1Block>(Children); }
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
            // Any block, including another section, a list or a table, can be nested.
            return typeof(C1Block).IsAssignableFrom(type);
        }

        internal void Add(C1Block block) { Children.Add(block); }
    }
}
