using System;
using System.Windows;
using System.Windows.Markup;

namespace C1.Phone.RichTextBox.Documents
{
    /// <summary>
    /// Represents a <see cref="C1Block" /> element that can contain <see cref="C1Inline"/> elements.
    /// </summary>
    [ContentProperty("Inlines")]
    public class C1Paragraph : C1Block
    {
        /// <summary>
        /// Initializes a new instance of <see cref="C1Paragraph" />.
        /// </summary>
        public C1Paragraph()
        {
            // WinRT: In Silverlight, paragraphs have no margins by default.
            this.InternalSetValue(C1Paragraph.MarginProperty, new Thickness(0d, 0d, 0d, 10d));
            // The 10 bottom margin counts as a default, not a chosen value. Clearing the flag lets
            // C1Document replace it with the rich text box's DefaultParagraphMargin.
            this.HasSetMargin = false;
        }

        /// <summary>
        /// Gets a collection of <see cref="C1Inline"/> instances that are the sub-elements of this instance.
        /// </summary>
        public ProxyCollection<C1Inline> Inlines
        {
            get { return new ProxyCollection<C1Inline>(Children); }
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
            // Only inlines are accepted, so blocks cannot be nested inside a paragraph.
            return typeof(C1Inline).IsAssignableFrom(type);
        }

        internal void Add(C1Inline inline)
        {
            base.Children.Add(inline);
        }
    }
}
