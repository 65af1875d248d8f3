using System.Collections.Generic;

namespace C1.Phone.RichTextBox.Documents {
    /// <summary>
    /// Provides data for the event raised when an HTML node
    /// is about to be converted to a rich text element.
    /// </summary>
    public class ConvertingHtmlNodeEventArgs : System.EventArgs {
        /// <summary>
        /// Gets the element that is being filled.
        /// </summary>
        public C1TextElement Parent { get; private set; }
        /// <summary>
        /// Gets the HTML node that will be converted.
        /// </summary>
        public C1HtmlNode HtmlNode { get; private set; }
        /// <summary>
        /// Gets or sets whether this conversion event has been handled.
        /// If true, the element will not be added to the parent and all
        /// child nodes will be dropped. This value is initially false.
        /// </summary>
        public bool Handled { get; set; }
        /// <summary>
        /// Handled starts false; a handler sets it to keep the node and its children out of the
        /// parent.
        /// </summary>
        internal ConvertingHtmlNodeEventArgs(C1TextElement parent, C1HtmlNode node) {
            this.Parent = parent;
            this.HtmlNode = node;
        }
    }

    /// <summary>
    /// Provides data for the event raised when an HTML node
    /// has been converted to a rich text element.
    /// </summary>
    public class ConvertedHtmlNodeEventArgs : System.EventArgs {
        /// <summary>
        /// Gets the HTML node that was converted.
        /// </summary>
        public C1HtmlNode HtmlNode { get; private set; }
        /// <summary>
        /// Gets the element created from the HTML node.
        /// </summary>
        public C1TextElement TextElement { get; private set; }
        /// <summary>
        /// Raised after conversion, so TextElement is the element built from HtmlNode.
        /// </summary>
        internal ConvertedHtmlNodeEventArgs(C1HtmlNode node, C1TextElement element) {
            this.HtmlNode = node;
            this.TextElement = element;
        }
    }

    /// <summary>
    /// Provides data for the event raised when a rich text element
    /// is about to be converted to an HTML node.
    /// </summary>
    public class ConvertingTextElementEventArgs : System.EventArgs {
        /// <summary>
        /// Gets the node that is being filled.
        /// </summary>
        public C1HtmlElement Parent { get; private set; }
        /// <summary>
        /// Gets the text element that will be converted.
        /// </summary>
        public C1TextElement TextElement { get; private set; }
        /// <summary>
        /// Gets or sets whether this conversion event has been handled.
        /// If true, the element will not be added to the parent and all
        /// child elements will be dropped. This value is initially false.
        /// </summary>
        public bool Handled { get; set; }
        /// <summary>
        /// Handled starts false; a handler sets it to keep the element and its children out of the
        /// HTML parent.
        /// </summary>
        internal ConvertingTextElementEventArgs(C1HtmlElement parent, C1TextElement element) {
            this.Parent = parent;
            this.TextElement = element;
        }
    }

    /// <summary>
    /// Provides data for the event raised when a rich text element
    /// has been converted to an HTML node.
    /// </summary>
    public class ConvertedTextElementEventArgs : System.EventArgs {
        /// <summary>
        /// Gets the text element that was converted.
        /// </summary>
        public C1TextElement TextElement { get; private set; }
        /// <summary>
        /// Gets the HTML node created from the element.
        /// </summary>
        public IEnumerable<C1HtmlNode> HtmlNodes { get; private set; }
        /// <summary>
        /// One text element may give several HTML nodes, so they come as a sequence.
        /// </summary>
        internal ConvertedTextElementEventArgs(C1TextElement element, IEnumerable<C1HtmlNode> nodes) {
            this.TextElement = element;
            this.HtmlNodes = nodes;
        }
    }
}
