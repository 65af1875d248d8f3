using System;
using System.Windows;
using System.Windows.Markup;

namespace C1.Phone.RichTextBox.Documents
{
    /// <summary>
    /// Represents an item of a C1List element.
    /// </summary>
    [ContentProperty("Blocks")]
    public class C1ListItem : C1Block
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
            // Any block is accepted, so a nested list can sit inside an item as well as directly
            // in C1List.
            return typeof(C1Block).IsAssignableFrom(type);
        }

        internal void Add(C1Block block)
        {
            Children.Add(block);
        }
    }
}
