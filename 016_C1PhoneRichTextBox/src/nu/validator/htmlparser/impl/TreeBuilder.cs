/*
 * Copies a parsed AngleSharp document into the subclass's own node tree. The tokenizer calls
 * startTokenization, document and then endTokenization. In document, each top-level comment goes
 * to appendCommentToDocument. Each top-level element becomes the root through
 * createHtmlElementSetAsRoot, and its subtree is then appended depth-first by appendChildren. The
 * subclass supplies every node through the abstract callbacks and passes its nodes back as plain
 * objects.
 */
using AngleSharp.Dom;
using nu.validator.htmlparser.common;

namespace nu.validator.htmlparser.impl
{
    /// <summary>
    /// Builds a tree of the subclass's own nodes through its callbacks. The tree is the one that
    /// the HTML5 tree construction makes (implied html, head and body, closed paragraphs and
    /// cells, foster-parented table content), which the parser has already settled; so this
    /// builder walks it and creates and appends each node in document order.
    /// </summary>
    internal abstract class TreeBuilder : TokenHandler
    {
        /// <summary>
        /// Set only between startTokenization and endTokenization; it is null before and after.
        /// </summary>
        private Tokenizer tokenizer;

        public void startTokenization(Tokenizer self)
        {
            tokenizer = self;
        }

        public void document(IDocument document)
        {
            // Top-level nodes other than comments and elements, such as the doctype, match neither
            // branch and are skipped.
            foreach (var node in document.ChildNodes)
            {
                if (node is IComment)
                {
                    var data = ((IComment)node).Data.ToCharArray();
                    appendCommentToDocument(data, 0, data.Length);
                }
                else if (node is IElement)
                {
                    // The root's name and namespace are not passed, only its attributes; the
                    // subclass builds the html root from those alone.
                    var root = createHtmlElementSetAsRoot(getAttributes((IElement)node));
                    appendChildren(node, root);
                }
            }
        }

        public void endTokenization()
        {
            tokenizer = null;
        }

        /// <summary>
        /// Each element is created and appended to its parent before its own children are visited,
        /// so the callbacks see nodes in document order. For example,
        /// &lt;p&gt;a&lt;b&gt;c&lt;/b&gt;&lt;/p&gt; gives createElement(p), then
        /// appendCharacters("a"), then createElement(b), then appendCharacters("c").
        /// </summary>
        private void appendChildren(INode node, object parent)
        {
            foreach (var child in node.ChildNodes)
            {
                var element = child as IElement;
                // Child nodes that are not elements, text or comments are dropped.
                if (element != null)
                {
                    var created = createElement(element.NamespaceUri, element.LocalName, getAttributes(element));
                    appendElement(created, parent);
                    appendChildren(element, created);
                }
                else if (child is IText)
                {
                    var text = ((IText)child).Data.ToCharArray();
                    appendCharacters(parent, text, 0, text.Length);
                }
                else if (child is IComment)
                {
                    var text = ((IComment)child).Data.ToCharArray();
                    appendComment(parent, text, 0, text.Length);
                }
            }
        }

        /// <summary>
        /// Copies each attribute by its local name only, so any prefix and namespace of the
        /// attribute are not kept.
        /// </summary>
        private static HtmlAttributes getAttributes(IElement element)
        {
            var attributes = new HtmlAttributes();
            foreach (var attribute in element.Attributes)
            {
                attributes.addAttribute(attribute.LocalName, attribute.Value);
            }
            return attributes;
        }

        /// <summary>
        /// The namespace URI lets the subclass tell SVG or MathML elements from HTML ones that
        /// share a name.
        /// </summary>
        protected abstract object createElement(string ns, string name, HtmlAttributes attributes);

        protected abstract object createHtmlElementSetAsRoot(HtmlAttributes attributes);

        protected abstract void detachFromParent(object element);

        protected abstract bool hasChildren(object element);

        protected abstract void appendElement(object child, object newParent);

        protected abstract void appendChildrenToNewParent(object oldParent, object newParent);

        protected abstract void insertFosterParentedChild(object child, object table, object stackParent);

        protected abstract void insertFosterParentedCharacters(char[] buf, int start, int length, object table, object stackParent);

        protected abstract void appendCharacters(object parent, char[] buf, int start, int length);

        protected abstract void appendComment(object parent, char[] buf, int start, int length);

        protected abstract void appendCommentToDocument(char[] buf, int start, int length);

        protected abstract void addAttributesToElement(object element, HtmlAttributes attributes);
    }
}
