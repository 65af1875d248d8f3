/*
 * Holds a start tag's attributes as name and value pairs in the order they were added; they are
 * read back by index, from zero up to getLength() minus one.
 */
using System.Collections.Generic;

namespace nu.validator.htmlparser.impl
{
    /// <summary>
    /// The attributes of a start tag, in document order.
    /// </summary>
    internal class HtmlAttributes
    {
        private readonly List<KeyValuePair<string, string>> attributes = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Appends without looking for an existing name, so a repeated name gives two entries.
        /// </summary>
        internal void addAttribute(string localName, string value)
        {
            attributes.Add(new KeyValuePair<string, string>(localName, value));
        }

        public int getLength()
        {
            return attributes.Count;
        }

        public string getLocalName(int index)
        {
            return attributes[index].Key;
        }

        public string getValue(int index)
        {
            return attributes[index].Value;
        }
    }
}
