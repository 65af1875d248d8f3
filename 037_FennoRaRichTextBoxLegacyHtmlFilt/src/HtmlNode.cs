namespace FennoRa.RichTextBox.LegacyHtmlFilter
{
    using System.Collections.Specialized;
    using System.Xml;

    /// <summary>
    /// Represents a node found in an HTML document.
    /// </summary>
    public class HtmlNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlNode"/> class.
        /// </summary>
        public HtmlNode()
        {
            this.Attributes = new NameValueCollection();
            this.NodeType = XmlNodeType.None;
        }

        /// <summary>
        /// Gets or sets the node name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the node namespace.
        /// </summary>
        public string Namespace { get; set; }

        /// <summary>
        /// Gets or sets the node value.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets the node attributes.
        /// </summary>
        public NameValueCollection Attributes { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="XmlNode"/> corresponding to the node type of the current node.
        /// </summary>
        public XmlNodeType NodeType { get; set; }

        /// <summary>
        /// Gets a value indicating whether the node is a row-level element.
        /// </summary>
        public bool IsDiv
        {
            get { return IsDivTag(this.Name); }
        }

        /// <summary>
        /// Gets the fully qualified node name.
        /// </summary>
        public string CompleteName
        {
            get
            {
                if (!string.IsNullOrEmpty(Namespace))
                {
                    return Namespace + ":" + Name;
                }
                return Name;
            }
        }

        /// <summary>
        /// Creates a new <see cref="HtmlNode"/> that is a copy of the current instance.
        /// </summary>
        /// <returns>A new <see cref="HtmlNode"/> that is a copy of this instance.</returns>
        public HtmlNode Clone()
        {
            HtmlNode clone = (HtmlNode)this.MemberwiseClone();
            // The attribute collection is copied so a clone does not share it with the reader,
            // which clears and refills it for every tag. An empty collection stays shared, but the
            // reader replaces it on the next tag.
            if (this.Attributes.Count > 0)
            {
                clone.Attributes = new NameValueCollection();
                foreach (string key in this.Attributes.Keys)
                {
                    clone.Attributes[key] = this.Attributes[key];
                }
            }
            return clone;
        }

        /// <summary>
        /// The names must already be lowercase, which ParseTag guarantees. Block-level tags, table
        /// tags and list tags all count as "div" tags here.
        /// </summary>
        static bool IsDivTag(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                switch (name)
                {
                    // block tags
                    case "div":
                    case "hr":
                    case "body":
                    case "p":
                    case "center":
                    case "pre":
                    case "blockquote":
                    case "h1":
                    case "h2":
                    case "h3":
                    case "h4":
                    case "h5":
                    case "h6":

                    // table tags
                    case "table":
                    case "tr":
                    case "td":
                    case "tbody":
                    case "tfoot":
                    case "thead":

                    // list tags
                    case "dl":
                    case "dd":
                    case "dt":
                    case "ul":
                    case "ol":
                    case "li":
                        return true;
                }
            }
            return false;
        }
    }
}
