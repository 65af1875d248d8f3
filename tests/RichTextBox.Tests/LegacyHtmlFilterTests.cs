using System.Collections.Generic;
using System.Xml;
using FennoRa.RichTextBox.LegacyHtmlFilter;
using Xunit;

namespace RichTextBox.Tests
{
    public class LegacyHtmlReaderTests
    {
        // the older filter's reader: a comment holding a lone quote is still a comment, not text
        [Fact]
        public void CommentWithALoneQuoteIsNotText()
        {
            var reader = new HtmlReader("<p>a</p><!-- it's --><p>b</p>");
            var nodes = new List<string>();
            while (reader.Read())
                nodes.Add(reader.NodeType + " " + (reader.NodeType == XmlNodeType.Text ? reader.Value : reader.Name));

            Assert.Equal(new[] { "Element p", "Text a", "EndElement p", "Comment ", "Element p", "Text b", "EndElement p" }, nodes);
        }
    }
}
