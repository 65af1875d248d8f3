using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace C1.Phone.RichTextBox.Documents
{
    /// <summary>
    /// Represents an <see cref="C1Block"/> element that holds another <see cref="FrameworkElement"/>.
    /// </summary>
    [ContentProperty("Child")]
    public class C1BlockUIContainer : C1Block
    {
        /// <summary>
        /// Initializes a new instance of <see cref="C1BlockUIContainer" />.
        /// </summary>
        public C1BlockUIContainer()
        {
            // Set in the constructor so every instance, including one created from markup, starts
            // out non-editable.
            InternalSetValue(C1TextElement.IsEditableProperty, false);
        }


        /// <summary>
        /// Gets and sets the inner <see cref="FrameworkElement"/>.
        /// </summary>
        [Obsolete("Use Content instead.")]
        public FrameworkElement Child
        {
            // Returns null when Content is not a FrameworkElement, e.g. a plain data object shown
            // through ContentTemplate.
            get { return Content as FrameworkElement; }
            set { Content = value; }
        }

        /// <summary>
        /// Gets and sets the inner object that is displayed.
        /// </summary>
        public object Content { get; set; }

        /// <summary>
        /// Gets and sets the inner <see cref="DataTemplate"/>.
        /// </summary>
        public DataTemplate ContentTemplate { get; set; }

        /// <summary>
        /// Gets the start position.
        /// </summary>
        public override C1TextPointer ContentStart
        {
            get { return new C1TextPointer(this, 0); }
        }

        /// <summary>
        /// Gets the end position.
        /// </summary>
        public override C1TextPointer ContentEnd
        {
            // The container is one symbol long when it has something to show. When both Content
            // and ContentTemplate are null, it is empty and end equals start.
            get { return new C1TextPointer(this, Content == null && ContentTemplate == null ? 0 : 1); }
        }

        /// <summary>
        /// Clone the current instance.
        /// </summary>
        /// <returns>The cloned instance.</returns>
        public override C1TextElement Clone()
        {
            // Content and ContentTemplate are assigned as references, so the clone and the
            // original point at the same objects.
            var clone = (C1BlockUIContainer)ShallowClone();
            clone.Content = this.Content;
            clone.ContentTemplate = this.ContentTemplate;
            // Copied so the clone keeps the record of whether its margin was set explicitly.
            clone.HasSetMargin = this.HasSetMargin;
            return clone;
        }

        /// <summary>
        /// Joins with the sibling.
        /// </summary>
        public override void JoinSibling()
        {
            // Do not join.
            throw new System.InvalidOperationException("Invalid join: BlockUIContainer cannot be joined");
        }

        /// <summary>
        /// Splits this element.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <returns>The split position.</returns>
        public override C1TextPointer Split(int offset, bool splitEdges)
        {
            // splitEdges is ignored, and false is always passed to the base split.
            return base.Split(offset, false);
        }

        internal override object GetContent(int index)
        {
            // With a template, a new ContentPresenter is built on every call. Without one, the raw
            // Content is returned. The index is not used.
            return ContentTemplate != null
                ? new ContentPresenter() { Content = this.Content, ContentTemplate = this.ContentTemplate }
                : this.Content;
        }

        internal override object GetContent(int start, int count)
        {
            // The whole element is a single symbol, so any range yields the same content as its
            // start.
            return this.GetContent(start);
        }

        internal override void SetContent(int index, object content)
        {
            // Only position 0 holds content; any other index is ignored without error.
            if (index == 0)
            {
                // A ContentPresenter, as built by GetContent, is unpacked into Content and
                // ContentTemplate so a round trip keeps the template. Any other object replaces
                // Content and leaves ContentTemplate unchanged.
                var cp = content as ContentPresenter;
                if (cp != null)
                {
                    this.Content = cp.Content;
                    this.ContentTemplate = cp.ContentTemplate;
                }
                else
                    this.Content = content;
            }
        }
    }
}
