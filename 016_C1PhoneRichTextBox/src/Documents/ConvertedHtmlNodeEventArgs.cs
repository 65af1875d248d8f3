using System;
using System.Collections.Generic;

namespace C1.Phone.RichTextBox.Documents
{
    /// <summary>
    /// Provides data for the <see cref="C1RichTextDocument.ConvertingToTextElement"/> event.
    /// </summary>
    public class ConvertingHtmlNodeEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the <see cref="C1TextElement"/> that is the parent of the current text conversion.
        /// </summary>
        public C1TextElement Parent { get; private set; }

        /// <summary>
        /// Gets the <see cref="C1HtmlNode"/> of the current conversion.
        /// </summary>
        public C1HtmlNode HtmlNode { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the event is handled and no
        /// additional processing is necessary.
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// Only the document creates these arguments; handlers read them and can only change
        /// Handled.
        /// </summary>
        internal ConvertingHtmlNodeEventArgs(C1TextElement parent, C1HtmlNode node)
        {
            Parent = parent;
            HtmlNode = node;
        }

    }

    /// <summary>
    /// Provides data for the <see cref="C1RichTextDocument.ConvertedToTextElement"/> event.
    /// </summary>
    public class ConvertedHtmlNodeEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the <see cref="C1HtmlNode"/> that has been converted to a <see cref="C1TextElement"/>.
        /// </summary>
        public C1HtmlNode HtmlNode { get; private set; }

        /// <summary>
        /// Gets the <see cref="C1TextElement"/> that will be part of the <see cref="C1RichTextDocument"/>.
        /// </summary>
        public C1TextElement TextElement { get; private set; }

        /// <summary>
        /// Raised after the conversion, so handlers can inspect the result but cannot replace it or
        /// stop the conversion.
        /// </summary>
        internal ConvertedHtmlNodeEventArgs(C1HtmlNode node, C1TextElement element)
        {
            HtmlNode = node;
            TextElement = element;
        }
    }

    /// <summary>
    /// Provides data for the <see cref="C1RichTextDocument.ConvertingToHtml"/> event.
    /// </summary>
    public class ConvertingTextElementEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the <see cref="C1HtmlElement"/> that is the parent of the current conversion.
        /// </summary>
        public C1HtmlElement Parent { get; private set; }

        /// <summary>
        /// Gets the <see cref="C1TextElement"/> that is part of the <see cref="C1RichTextDocument"/>.
        /// </summary>
        public C1TextElement TextElement { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the event is handled and no
        /// additional processing is necessary.
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// Setting Handled to true lets a handler produce its own markup under Parent and skip the
        /// built-in conversion of this element.
        /// </summary>
        internal ConvertingTextElementEventArgs(C1HtmlElement parent, C1TextElement element)
        {
            Parent = parent;
            TextElement = element;
        }
    }

    /// <summary>
    /// Provides data for the <see cref="C1RichTextDocument.ConvertedToHtml"/> event.
    /// </summary>
    public class ConvertedTextElementEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the <see cref="C1TextElement"/> that is part of the <see cref="C1RichTextDocument"/>.
        /// </summary>
        public C1TextElement TextElement { get; private set; }

        /// <summary>
        /// Gets an <see cref="IEnumerable{T}"/> of the generated HTML nodes.
        /// </summary>
        public IEnumerable<C1HtmlNode> HtmlNodes { get; private set; }

        /// <summary>
        /// More than one node may be produced for a single element, so the result is a sequence
        /// rather than a single node.
        /// </summary>
        internal ConvertedTextElementEventArgs(C1TextElement element, IEnumerable<C1HtmlNode> nodes)
        {
            TextElement = element;
            HtmlNodes = nodes;
        }

    }
}
