using System.Collections.Generic;
using System.Linq;
using nu.validator.htmlparser.common;
using nu.validator.htmlparser.impl;

#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    internal class HtmlDocumentBuilder : TreeBuilder
    {
        public C1HtmlDocument Document { get; private set; }

        private HtmlDocumentBuilder()
        {
            Document = new C1HtmlDocument();
        }

        /// <summary>
        /// Builds a C1HtmlDocument from a whole HTML string in one pass; comments in the input are
        /// dropped.
        /// </summary>
        public static C1HtmlDocument Parse(string input)
        {
            var parser = new HtmlDocumentBuilder();
            var tokenizer = new Tokenizer(parser);
            // start
            tokenizer.start();
            // The end argument is the absolute index one past the last char, not a length; here
            // both equal input.Length because start is 0.
            var buffer = new UTF16Buffer(input.ToCharArray(), 0, input.Length);
            var lastCR = false;
            while (buffer.hasMore())
            {
                // When the previous chunk ended with '\r', this drops a leading '\n' so the pair
                // is not counted twice.
                buffer.adjust(lastCR);
                lastCR = false;
                if (buffer.hasMore())
                {
                    // tokenizeBuffer returns whether the chunk ended on a carriage return, so the
                    // next adjust call can skip a following line feed and a CRLF pair is read as
                    // one line break.
                    lastCR = tokenizer.tokenizeBuffer(buffer);
                }
            }
            // eof must come before end so the tree builder can close any elements still open.
            tokenizer.eof();
            // end
            tokenizer.end();
            return parser.Document;
        }

        private IEnumerable<KeyValuePair<string, string>> ConvertAttributes(HtmlAttributes attributes)
        {
            for (var i = 0; i < attributes.getLength(); i++)
            {
                yield return new KeyValuePair<string, string>(attributes.getLocalName(i), attributes.getValue(i));
            }
        }

        protected override object createElement(string ns, string name, HtmlAttributes attributes)
        {
            return new C1HtmlElement(name, ConvertAttributes(attributes));
        }

        protected override object createHtmlElementSetAsRoot(HtmlAttributes attributes)
        {
            return Document.Root = new C1HtmlElement("html", ConvertAttributes(attributes));
        }

        protected override void detachFromParent(object element)
        {
            var node = (C1HtmlNode)element;
            if (node.Parent != null)
            {
                node.Parent.Remove(node);
            }
        }

        protected override bool hasChildren(object element)
        {
            return ((C1HtmlElement) element).Children.Any();
        }

        protected override void appendElement(object child, object newParent)
        {
            ((C1HtmlElement) newParent).Add((C1HtmlNode) child);
        }

        protected override void appendChildrenToNewParent(object oldParent, object newParent)
        {
            var oldCont = (C1HtmlElement) oldParent;
            var newCont = (C1HtmlElement) newParent;
            // The children are copied to a list first, because removing them from oldCont while
            // enumerating the live collection would break the loop.
            var children = oldCont.Children.ToList();
            foreach (var child in children)
            {
                oldCont.Remove(child);
                newCont.Add(child);
            }
        }

        /// <summary>
        /// Content that the HTML rules move out of a table goes just before the table, or into the
        /// stack parent when the table has no parent yet.
        /// </summary>
        protected override void insertFosterParentedChild(object child, object table, object stackParent)
        {
            if (((C1HtmlElement)table).Parent != null)
            {
                ((C1HtmlElement) table).Parent.AddBefore((C1HtmlNode) table, (C1HtmlNode) child);
            }
            else
            {
                ((C1HtmlElement) stackParent).Add((C1HtmlNode) child);
            }
        }

        protected override void insertFosterParentedCharacters(char[] buf, int start, int length, object table, object stackParent)
        {
            var content = new string(buf, start, length);
            var textNode = new C1HtmlText(content);
            insertFosterParentedChild(textNode, table, stackParent);
        }

        protected override void appendCharacters(object parent, char[] buf, int start, int length)
        {
            var content = new string(buf, start, length);
            ((C1HtmlElement)parent).Add(new C1HtmlText(content));
        }

        /// <summary>
        /// Comments are not kept in the document tree.
        /// </summary>
        protected override void appendComment(object parent, char[] buf, int start, int length)
        {
            //nothing
        }

        protected override void appendCommentToDocument(char[] buf, int start, int length)
        {
            //nothing
        }

        /// <summary>
        /// Later attributes overwrite same-named ones already on the element.
        /// </summary>
        protected override void addAttributesToElement(object element, HtmlAttributes attributes)
        {
            foreach (var pair in ConvertAttributes(attributes))
            {
                ((C1HtmlElement) element).Attributes[pair.Key] = pair.Value;
            }
        }
    }
}
