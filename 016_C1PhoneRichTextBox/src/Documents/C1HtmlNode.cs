#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Windows.Browser;
    using System.Text;

    public abstract class C1HtmlNode
    {
        public C1HtmlElement Parent { get; internal set; }
    }

    public class C1HtmlElement : C1HtmlNode
    {
        public C1HtmlElement(string name)
            : this(name, Enumerable.Empty<KeyValuePair<string, string>>())
        {
        }

        public C1HtmlElement(string name, IEnumerable<KeyValuePair<string, string>> attributes)
        {
            Name = name.ToLowerInvariant();
            Attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            ComputedStyle = new Dictionary<CssProperty, object>();
            _children = new List<C1HtmlNode>();
            foreach (var pair in attributes)
            {
                Attributes.Add(pair.Key, pair.Value);
            }
        }

        public string Name { get; set; }
        public IDictionary<string, string> Attributes { get; private set; }
        public IEnumerable<C1HtmlNode> Children { get { return _children; } }
        private List<C1HtmlNode> _children;

        private C1HtmlDocument _document;
        public C1HtmlDocument Document
        {
            get
            {
                return _document;
            }
            internal set
            {
                // Document is pushed down through the whole element subtree so that every
                // element's Document stays in step with the root.
                _document = value;
                foreach (var child in _children.OfType<C1HtmlElement>())
                {
                    child.Document = _document;
                }
            }
        }

        internal Dictionary<CssProperty, object> ComputedStyle { get; private set; }
        /// <summary>
        /// Looks up a property; an explicit inherit value defers to the parent. A property that is
        /// missing is not inherited.
        /// </summary>
        internal bool TryGetStyleValue(CssProperty property, out Object value)
        {
            return
                ComputedStyle.TryGetValue(property, out value) && value != CssProperty.InheritValue ||
                Parent != null && value == CssProperty.InheritValue && Parent.TryGetStyleValue(property, out value);
        }

        public void AddRange(IEnumerable<C1HtmlNode> children)
        {
            foreach (var child in children)
            {
                Add(child);
            }
        }

        public void Add(C1HtmlNode child)
        {
            InitChild(child);
            _children.Add(child);
        }

        /// <summary>
        /// Sets the parent and document but does not remove the child from an earlier parent's
        /// child list.
        /// </summary>
        private void InitChild(C1HtmlNode child)
        {
            child.Parent = this;
            var element = child as C1HtmlElement;
            if (element != null)
            {
                element.Document = Document;
            }
        }

        public void AddBefore(C1HtmlNode reference, C1HtmlNode child)
        {
            InitChild(child);
            // If reference is not a child, the new node is added at the end.
            var index = _children.IndexOf(reference);
            if (index >= 0)
            {
                _children.Insert(index, child);
            }
            else
            {
                _children.Add(child);
            }
        }

        public bool Remove(C1HtmlNode child)
        {
            // The parent is cleared even when the node was not in this element's child list.
            child.Parent = null;
            return _children.Remove(child);
        }

        static readonly string[] EmptyTags = new[] { 
            "area", "base", "basefont", "br", "col", "frame", "hr", "img", "input", "isindex", "link", "meta", "param"
        };

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            // Void tags are written self-closed only when they have no children; any other element
            // always gets an explicit end tag.
            if (_children.Count == 0 && EmptyTags.Contains(Name))
            {
                stringBuilder.Append("<");
                stringBuilder.Append(Name);
                WriteAttributes(stringBuilder);
                stringBuilder.Append("/>");
            }
            else
            {
                stringBuilder.Append("<");
                stringBuilder.Append(Name);
                WriteAttributes(stringBuilder);
                stringBuilder.Append(">");
                foreach (var child in Children)
                {
                    stringBuilder.Append(child);
                }
                stringBuilder.Append("</");
                stringBuilder.Append(Name);
                stringBuilder.Append(">");
            }
            return stringBuilder.ToString();
        }

        private void WriteAttributes(StringBuilder stringBuilder)
        {
            foreach (var pair in Attributes)
            {
                stringBuilder.Append(" ");
                stringBuilder.Append(pair.Key);
                stringBuilder.Append("=\"");
                // Quotes are encoded explicitly so a value cannot end the double-quoted attribute
                // early.
                stringBuilder.Append(HttpUtility.HtmlEncode(pair.Value).Replace("\"", "&quot;"));
                stringBuilder.Append("\"");
            }
        }
    }

    public class C1HtmlText : C1HtmlNode
    {
        public C1HtmlText()
            : this("")
        {
        }

        public C1HtmlText(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public override string ToString()
        {
            // Zero-width space and no-break space are written as entities so they stay visible in
            // the markup.
            return HttpUtility.HtmlEncode(Text).Replace("\u200B", "&#x200b;").Replace("\u00A0", "&nbsp;");
        }
    }
}
